/*
 * Exports the checks between two picked dates to a semicolon-separated file in the storage path,
 * one line per check after a header. The export command's handler runs the whole export on the UI
 * thread. It calls Application.DoEvents after each row so the progress bar updates and the cancel
 * command can be handled, and the start and cancel fields carry that request between the two
 * handlers. The first date picker also watches keystrokes for a fixed sequence that opens the
 * Options dialog.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Data;

namespace AllaRia2.UI
{
    public partial class frmExport : Form
    {
        /// <summary>
        /// Holds the keys typed in dtp so far that match the start of the sequence checked in
        /// dtp_KeyPress.
        /// </summary>
        private string buff = "";

        public frmExport()
        {
            InitializeComponent();
        }

        private void menuItem2_Click(object sender, EventArgs e)
        {
            cancel = false;
            start = true;
            // The pickers may be set in either order; the earlier date becomes the start of the
            // range, and when both dates are equal both bounds are the same day.
            int i = dtp.Value.CompareTo(dtp1.Value);
            DateTime tm = System.DateTime.Now;
            DataTable data = null;
            try
            {
                data = Program.db.getRecordsByDateRange((i < 0 ? dtp : dtp1).Value.ToString("yyyyMMdd"), (i < 0 ? dtp1 : dtp).Value.ToString("yyyyMMdd"));
                if (data.Rows.Count > 0)
                {
                    menuItem2.Enabled = false;
                    pb.Maximum = data.Rows.Count;
                    pb.Visible = true;
                    var j = 0;
                    // The name is IMEI_from_to_LOG, using the picker dates as entered, not sorted, in
                    // the terminal's dd.MM.yyyy whatever the culture (slashes would split the path).
                    string title = string.Format("{3}_{0}_{1}_{2}",
                        dtp.Value.ToString("dd.MM.yyyy"),
                        dtp1.Value.ToString("dd.MM.yyyy"),
                        "LOG",
                        Program.Info.GetIMEI()
                        );
                    var file = String.Format(@"{0}\{1}.csv",AllaRia2.Infrastructure.StartProc.GetStoragePath(),title);
                    try
                    { // выгрузка
                        // The file is opened for appending, so exporting the same dates again on
                        // the same device adds new lines and a second header to the existing file.
                        using (
                        var writer = new System.IO.StreamWriter(file, true,
                                                                           System.Text.Encoding.Default)
                        ) 
                        {
                            Application.DoEvents();
                            // The header has 21 columns, and every complete data line keeps that
                            // count.
                            writer.WriteLine("ID;Дата;PDF417;DM;Дата результата;Серия;Номер;Тип марки;Код вида алкогольной продукции;Номер заявки на ШК;Дата нанесения информации на марку;Марка выдана;ИНН;КПП;Продукция;Производитель;Страна;Печатал;Номер акта о браке;Дата акта;Причина списания");
                            foreach (DataRow row in data.Rows)
                            {
                                // The flag is checked once per row; the cancel command can only
                                // set it during the DoEvents call after the previous row, and
                                // lines already written stay in the file.
                                if (cancel) break;
                                var sb = new StringBuilder();
                                AllaRia2.BL.MarkRequest mark = null;
                                try
                                {
                                    mark = new AllaRia2.BL.MarkRequest(row);
                                    sb.AppendFormat("{0};", mark.CheckId);
                                    sb.AppendFormat("{0};", mark.CheckDate);
                                    sb.AppendFormat("{0};", mark.Pdf417);
                                    sb.AppendFormat("{0};", mark.DM);
                                    // With no mark data, these 16 semicolons leave the 17 result
                                    // columns empty and keep 21 columns, because the DM field
                                    // already ends with its own separator.
                                    if (mark.Mark == null) sb.Append(";;;;;;;;;;;;;;;;");
                                    else
                                    {
                                        sb.AppendFormat("{0};", mark.ResultDate);
                                        sb.AppendFormat("{0};", mark.Mark.Серия);
                                        sb.AppendFormat("{0};", mark.Mark.Номер);
                                        sb.AppendFormat("{0};", mark.Mark.Тип_марки);
                                        sb.AppendFormat("{0};", mark.Mark.вид_продукции);
                                        sb.AppendFormat("{0};", mark.Mark.Номер_заявки);
                                        sb.AppendFormat("{0};", mark.Mark.Дата_печати);
                                        sb.AppendFormat("{0};", mark.Mark.Организация);
                                        sb.AppendFormat("{0};", mark.Mark.ИНН);
                                        sb.AppendFormat("{0};", mark.Mark.КПП);
                                        sb.AppendFormat("{0};", mark.Mark.Продукция);
                                        sb.AppendFormat("{0};", mark.Mark.Производитель);
                                        sb.AppendFormat("{0};", mark.Mark.Страна);
                                        sb.AppendFormat("{0};", mark.Mark.Печатал);
                                        sb.AppendFormat("{0};", mark.Mark.Номер_акта_о_браке);
                                        // DateTime.MinValue marks a missing act date and is
                                        // written as "--".
                                        sb.AppendFormat("{0};", mark.Mark.Дата_акта == DateTime.MinValue ? "--" : mark.Mark.Дата_акта.ToShortDateString());
                                        sb.AppendFormat("{0}", mark.Mark.Причина_списания);
                                    }
                                }
                                catch
                                {
                                    // If building a row fails, the fields appended so far are
                                    // still written as a shorter line, and the cancel command is
                                    // enabled.
                                    menuItem1.Enabled = true;
                                }

                                writer.WriteLine(sb.ToString());
                                j++;
                                pb.Value = j;
                                Application.DoEvents();
                            }
                            // The rate divides the rows written by seconds since the click. For
                            // example, 200 rows in 10 s gives 20.
                            MessageBox.Show(String.Format("Выгружено {0} позиций. {1} п/с", j.ToString(), j / System.DateTime.Now.Subtract(tm).TotalSeconds));
                        }
                    }
                    catch (System.IO.IOException mex)
                    {
                        // Only write failures land here; other errors go to SendError in the outer
                        // catch, and both paths hide the progress bar and re-enable export through
                        // finally.
                        MessageBox.Show("Ошибка записи! Проверьте наличие свободного места в пути " + AllaRia2.Infrastructure.StartProc.GetStoragePath() + "\n" + mex.Message);
                    }
                }
                else
                    MessageBox.Show("Не найдено проверок за этот период");
            }
            catch (Exception ex)
            {
                Infrastructure.StartProc.SendError(ex, true);
            }
            finally
            {
                pb.Visible = false;
                menuItem2.Enabled = true;
            }
            start = false;
        }

        private bool start, cancel;

        /// <summary>
        /// While an export runs, this only asks the loop to stop; otherwise it closes the form.
        /// </summary>
        private void menuItem1_Click(object sender, EventArgs e)
        {
            if (start) cancel = true;
            else Close();
        }

        /// <summary>
        /// Each key found in the sequence is appended, and the buffer is cleared on any other key
        /// or as soon as it stops being a prefix of the sequence; when it equals the whole
        /// sequence, the Options dialog opens modally.
        /// </summary>
        private void dtp_KeyPress(object sender, KeyPressEventArgs e)
        {
            if ("*7889374*".Contains(e.KeyChar)) buff += e.KeyChar;
            else buff = "";
            if ("*7889374*".StartsWith(buff) == false) buff = "";
            if ("*7889374*" == buff)
            {
                var o = new Options();
                o.ShowDialog();
            }
        }
    }
}
