/*
 * Lists the 50 most recent checks from Program.db each time the form is activated, one line per
 * check with its id and a short label, coloured by status. Selecting a line enables the view
 * command. That command loads the check by the id kept in the item's Tag, opens frmMarkInfo in
 * archive mode and reloads the list when the dialog closes. The back command closes the form with
 * DialogResult.Cancel.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace AllaRia2.UI
{
    public partial class frmArchive : Form
    {
        public frmArchive()
        {
            InitializeComponent();

            listView1.View = View.Details;
            //Инициализируем список.
            listView1.Columns.Add("Запрос", 40, HorizontalAlignment.Left);
            // -2 is the list view's autosize width, which for the last column fills the remaining
            // width.
            listView1.Columns.Add("Информация", -2, HorizontalAlignment.Left);
        }

        private void frmArchive_Load(object sender, EventArgs e) { }

        private void frmArchive_Activated(object sender, EventArgs e)
        {
            HistoryView();
        }

        public void HistoryView()
        {
            // The list is hidden while it is cleared and refilled, so it is not redrawn item by
            // item.
            listView1.Visible = false;
            var data = Program.db.getLastRecords(50);
            FillListView(data);
            listView1.Visible = true;
            Application.DoEvents();
        }

        internal void FillListView(DataTable data)
        {
            listView1.Items.Clear(); 
            foreach (DataRow row in data.Rows)
            {
                var sitem = new string[]{
                    row["id"].ToString(),
				    DisplayReq(row)
                    };
                ListViewItem item = listView1.Items.Add(new ListViewItem(sitem));
                // Tag holds the id as an int; menuItem1_Click casts it back to load the check
                // again.
                item.Tag = (int)row["id"];
                // Errors show pink, new, offline and unsent checks light gray, and all others keep the
                // default colour.
                switch (Convert.ToInt32(row["status"]))
                {
                    case (int)DBWork.checkStatus.ОшибкаПроверки:
                    case (int)DBWork.checkStatus.Ошибка:
                        item.BackColor = System.Drawing.Color.Pink;
                        break;
                    case (int)DBWork.checkStatus.Новый:
                    case (int)DBWork.checkStatus.Автоном:
                    case (int)DBWork.checkStatus.Неполучен:
                        item.BackColor =  System.Drawing.Color.LightGray;
                        break;        
                }
            }
        }

        /// <summary>
        /// Shows the first 16 characters of dm when it starts with "1", otherwise the first 15.
        /// With no dm, status Получен shows the mark number and anything else shows the 26 characters of
        /// pdf starting at index 20. Any failure, such as a string that is too short, yields
        /// "---?---".
        /// </summary>
        private static string DisplayReq(DataRow row)
        {
            try
            {
                var dm = row["dm"].ToString();
                return dm != string.Empty
                           ? dm.Substring(0, 7 + (dm.StartsWith("1") ? 9 : 8))
                           : Convert.ToInt32(row["status"]) == (int)DBWork.checkStatus.Получен
                                 ? getMarkNumToString(Convert.ToInt32(row["nid"]))
                                 : row["pdf"].ToString().Substring(20,26);
            }
            catch (Exception)
            {
            }
            return "---?---";
        }

        private static string getMarkNumToString(int nid)
        {
            DataRow r = Program.db.getMarkNumById(nid);
            // A row from getMarkNumById that is still in Added state is treated as a failed
            // lookup.
            if (r.RowState == DataRowState.Added)
                return "Ошибка БД";
            // The type is right-aligned in three characters: type 12, series AB and number 123
            // give " 12-AB123".
            return string.Format("{0,3}-{1}{2}", r["marktype"], r["series"], r["number"]);
        }

        private void menuItem2_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        private void listView1_SelectedIndexChanged(object sender, EventArgs e)
        {
            menuItem1.Enabled = (listView1.SelectedIndices.Count > 0);
        }

        private void menuItem1_Click(object sender, EventArgs e)
        {
            // This runs with a selection, because menuItem1 is enabled only while an item is
            // selected; the first selected item is used.
            var item = listView1.Items[listView1.SelectedIndices[0]];
            var request = new BL.MarkRequest(Program.db.getCheck((int)item.Tag));
            ShowResult(request);
        }

        private void ShowResult(AllaRia2.BL.MarkRequest request)
        {
            // The dialog is modal; once it closes it is disposed and the list is reloaded, so the
            // list shows the database as it stands after the dialog.
            frmMarkInfo form = new frmMarkInfo(request) {archive=true};
            form.ShowDialog();
            form.Dispose();
            HistoryView();
        }
    }
}
