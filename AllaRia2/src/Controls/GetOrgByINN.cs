/*
 * Walks the user through finding an organisation by its ИНН in four steps: enter and check the
 * number, fetch the organisation's records from the network service and pick one by KPP, review
 * its details, then raise OrgSelected and dispose itself. The field step drives the flow. button1
 * and Enter move it forward once Validate passes, and the parent menu item moves it back. After
 * every change Step redraws the controls for the new value. Org holds the chosen organisation, and
 * OrgSelected handlers read it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using AllaRia2.Infrastructure;

namespace AllaRia2.Controls
{
    /// <summary>
    /// Запрос по сети реквизитов организации по ИНН
    /// </summary>
    public partial class GetOrgByINN : UserControl
    {
        /// <summary>
        /// Вызываемая куда-то наружу функция
        /// </summary>
        public Action BackAction { get; set; }

        /// <summary>
        /// Что выбрали при в результате поиска
        /// </summary>
        public event EventHandler OrgSelected;

        /// <summary>
        /// Вызовим, когда прощаемся
        /// </summary>
        public event EventHandler OnClosing;

        /// <summary>
        /// Indexed by step, as is buttonTexts, so each needs an entry for steps 0 to 3.
        /// </summary>
        private string[] caption = new string[] { "Введите ИНН организации",
                                                  "Выберите организацию по КПП",
                                                  "Проверьте реквизиты",
                                                  "Проверьте реквизиты"};

        /// <summary>
        /// button1_Click only increments step while it is below Length - 1, so step stops at 3,
        /// where Step raises OrgSelected and disposes the control.
        /// </summary>
        private string[] buttonTexts  = new string[] {"Продолжить","Продолжить","Готово","Готово"};
  
        private int step = 0;
        /// <summary>
        /// Holds the step before the last move; Step case 1 compares it with step to tell moving
        /// forward from coming back.
        /// </summary>
        private int prevstep = 0;
        /// <summary>
        /// Set in step 2 from the chosen row, or to a "НЕ ВЫБРАНО" placeholder when the user
        /// cancels after a server error.
        /// </summary>
        public Organisation Org;
        private DataTable _orglist = new DataTable();
        private MenuItem parentMenu;
        
        /// <summary>
        /// Static, so all instances and the static GetOrgByInn share this one service client.
        /// </summary>
        public static iOrgLicClient oc = new iOrgLicClient();

        public GetOrgByINN()
        {
            this.InitializeComponent();

            // Processes pending messages so the new controls can paint before the first Step call.
            Application.DoEvents();

            listBox1.Visible = false;
            textBox1.Focus();

            this.Step();
        }

        // Очистим поля выбора и данных
        public void Redraw()
        {
            Step();
        }

        public MenuItem ParentMenu
        {
            get
            {
                return this.parentMenu;
            }
            set
            {
                this.parentMenu = value;
                // Each assignment subscribes BackMenu_Click to the given item, so that menu item
                // acts as Back.
                this.ParentMenu.Click += new System.EventHandler(this.BackMenu_Click);
            }
        }

        private void BackMenu_Click(object sender, EventArgs e)
        {
            // Above step 0 Back only moves one step down and redraws; at step 0 it notifies
            // BackAction and OnClosing, then disposes and returns without redrawing.
            if (step > 0)
            {
                prevstep = step;               
                step--;
            }
            else
            {
                if (BackAction != null)
                {
                    BackAction();
                }

                if (this.OnClosing != null)
                {
                    OnClosing(this, new EventArgs());
                }

                this.Dispose();
                return;
            }

            Step();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // A failed check beeps and leaves step unchanged.
            if (!Validate())
            {
                Sound.Beep();
                return;
            }

            if (step < buttonTexts.Length - 1)
            {
                prevstep = step;

                step++;               
            }

            Step();
        }

        private bool Validate()
        {
            switch (step)
            {
                case 0:
                    // A trimmed text of exactly 12 characters is refused as an individual's ИНН
                    // before the checksum runs.
                    if (textBox1.Text.Trim().Length == 12)
                    {
                        MessageBox.Show("Вы ввели ИНН физического лица.");
                        return false;
                    }

                    if (!ИНН(textBox1.Text.Trim()))
                    {
                        MessageBox.Show("Неверный ИНН");
                        return false;
                    }

                    break;

                // Pressing Done on the review screen needs a list selection; step 1 has no case
                // and always passes.
                case 2:
                    if (listBox1.SelectedItem == null)
                    {
                        return false;
                    }
                    break;
            }

            return true;
        }

        /// <summary>
        /// Check a string for valid ИНН format
        /// </summary>
        /// <param name="code">ИНН to check</param>
        /// <returns>True if ИНН format valid, false otherwise</returns>
        internal static Boolean ИНН(String code)
        {
            // Weights for the control digits; check(x) takes the slice starting at index 11 - x.
            int[] markkoeff1 = { 3, 7, 2, 4, 10, 3, 5, 9, 4, 6, 8 };

            //
            // ИНН - любые 10 или 12 символов
            // У юр. лиц 10 разрядный код, у физ. лиц — 12 разрядный
            //
            var digits = new List<int>
                (from x in code.ToCharArray() where Char.IsDigit(x) select x - '0').ToArray();
            //
            // Для юридического лица проверку следует проводить с помощью одной или более 
            // функций обрабатывающих 10-разрядный цифровой код
            //
            Func<int, bool> check = x =>
            {
                var sum = 0;
                var i = 0;
                // For x = 9, j = 2 and the weights are 2,4,10,3,5,9,4,6,8 on the first 9 digits; x
                // = 10 starts at 7, and x = 11 uses all 11 weights.
                var j = 11 - x;

                while (i < x) sum += markkoeff1[j + i] * digits[i++];

                // The expected digit is the weighted sum mod 11 mod 10; for "1000000002" the sum
                // is 2·1 = 2, which matches digits[9] = 2.
                return (sum % 11) % 10 == digits[x];
            };

            switch (digits.Length)
            {
                case 10: return check(9);
                // A 12-digit code must match both the 11th and the 12th digits.
                case 12: return check(10) && check(11);

                default: return false;
            }
        }

        private void Step()
        {
            switch (this.step)
            {
                case 0:
                    // Compact layout for entering the number; the KPP filter box is hidden and
                    // cleared.
                    this.Size = new Size(430,138);
                    Location = new Point(25, 26);
                    this.button1.Location = new Point(143, 88);
                    this.listBox1.Visible = false;
                    this.textBox1.Enabled = true;
                    this.textBox2.Visible = true;
                    this.textBox2.Visible = false;
                    this.textBox2.Text = String.Empty;
                    this.textBox1.Focus();

                    break;
                case 1:
                    // Ищем и рисуем результаты
                    this.button1.Enabled = false;

                    // The button is disabled and messages pumped so its state repaints before the
                    // blocking network call.
                    System.Windows.Forms.Application.DoEvents();
                    System.Windows.Forms.Application.DoEvents();

                    var licences = GetOrgListByINN(this.textBox1.Text);
                    this.button1.Enabled = true;

                    // Null means the service call threw; Retry only returns to step 0, so the user
                    // has to press Continue again.
                    if (licences == null)
                    {
                        var result = MessageBox.Show("Ошибка получения данных с сервера!", "Ошибка",
                                            MessageBoxButtons.RetryCancel,
                                            MessageBoxIcon.Question,
                                            MessageBoxDefaultButton.Button1);
                        
                        // On Cancel a placeholder Org is published through OrgSelected so handlers
                        // receive a result.
                        if (result == DialogResult.Cancel)
                        {
                            // Ничего не выбрали
                            Org = new Organisation
                            {
                                ShortName = "НЕ ВЫБРАНО",
                                INN = "---",
                                KPP = "---",
                                OrgId = 0,
                                FullName = "НЕ ВЫБРАНО",         
                            };

                            if (OrgSelected != null)
                            {
                                OrgSelected(this, new EventArgs());
                            }
                        }

                        // Both the Retry and the Cancel answer step back to 0 and redraw through a
                        // recursive Step call.
                        this.prevstep = step;
                        this.step--;
                        this.Step();
                        return;
                    }

                    if (licences.Rows.Count == 0)
                    {
                        MessageBox.Show("Данная организация не имеет действующих лицензий");
                        this.prevstep = step;
                        this.step--;
                        this.Step();
                        return;
                    }
               
                    // Удалим дубликаты по КПП, так как ФСРАР клал в таблицу то, что нужно не ему, а нам
                    var byKpp = new Dictionary<string, DataRow>();

                    // Rows are keyed by KPP so the list holds one entry per KPP.
                    foreach (DataRow r in licences.Rows)
                    {
                        var key = r["kpp"].ToString();
                        var vid = r["vid"].ToString();

                        if (key == null || key == string.Empty)
                        {
                            // Rows with an empty KPP are grouped under the key "--".
                            key = "--";
                        }
                        
                        if (!byKpp.ContainsKey(key))
                        {
                            byKpp.Add(key, r);    
                        }
                        else
                        {
                            // The first row for a KPP stays unless it is inactive and a later one
                            // is active; rows A(IsActiveLic 0) then A(1) keep the second.
                            if (byKpp[key]["IsActiveLic"].ToString() == "0" &&
                                r["IsActiveLic"].ToString() == "1")
                            {
                                byKpp[key] = r;
                            }
                        }
                    }

                    // Раскидываем в листбокс
                    this.Size = new Size(430, 484);
                    this.button1.Location = new Point(143, 436);

                    this.textBox1.Enabled = false;
                    this.textBox1.Visible = true;
                    this.label2.Visible = false;

                    listBox1.Font = new Font("Tahoma", 7F, FontStyle.Regular);
                    listBox1.Location = new Point(17, 79);
                    listBox1.Name = "listBox1";
                    listBox1.Size = new Size(396, 370);
                    listBox1.TabIndex = 5;
                    listBox1.Visible = true;

                    System.Windows.Forms.Application.DoEvents();

                    // The list is rebound only when moving forward or when nothing is selected, so
                    // coming back from step 2 keeps the previous list and selection, though the
                    // service is queried again.
                    if (listBox1.SelectedItem == null || prevstep < step)
                    {
                        this.listBox1.DataSource = new BindingSource(byKpp, null) ;
                    }
                    // Items are KeyValuePair entries from byKpp: the KPP key is shown and the
                    // DataRow is the value.
                    this.listBox1.ValueMember = "Value";
                    this.listBox1.DisplayMember = "Key";
                   
                    // textBox2_GotFocus passes focus on to the list, so typed keys reach
                    // FindByKppPressKey.
                    this.textBox2.Focus();
                    this.button1.Enabled = true;

                    break;
                case 2:
                    this.textBox1.Visible = false;
                    this.textBox2.Visible = false;
                    this.listBox1.Visible = false;

                    this.label2.Text = "";
                    // The selected pair's DataRow builds Org, and label2 shows its summary.
                    var row = (KeyValuePair<string, DataRow>) listBox1.SelectedItem;
                    Org = new Organisation(row.Value);

                    this.label2.Text = Org.ShortInfo();
                    this.label2.Visible = true;
                    // label2BackColor holds label2's original back colour. It is captured at the end
                    // of the first Step call (step 0), so it is already set whenever step 2 runs. An
                    // inactive licence gets pink and disables Done.
                    label2.BackColor = Org.LicActive ? label2BackColor : Color.LightPink;

                    // Done stays disabled for an organisation without an active licence, so the
                    // flow cannot reach step 3 with it.
                    button1.Enabled = Org.LicActive;
                    button1.Focus();

                    break;

                case 3:
                    // Handlers run before disposal, so they can still read Org; the return skips
                    // the caption update for the disposed control.
                    if (OrgSelected != null)
                    {
                        OrgSelected(this, new EventArgs());
                    }

                    this.Hide();
                    this.Dispose();

                    return;
            }

            // The colour is captured once, on the first Step call.
            if(label2BackColor == default(Color))
            {
                label2BackColor = label2.BackColor;
            }

            // Only steps 0 to 2 get here, because step 3 returns earlier.
            this.button1.Text = this.buttonTexts[this.step];
            this.label1.Text = caption[step];
        }

        // Получим реквизиты организаций по ИНН
       internal static DataTable GetOrgByInn(string INN)
        {
            // A null KPP requests all of the organisation's records.
            return GetOrgByInn(INN, null);
        }

        // Получим реквизиты организаций по ИНН и КПП
        internal static DataTable GetOrgByInn(string INN, string KPP)
        {
            // Any exception becomes null, which Step case 1 turns into the Retry/Cancel prompt.
            try
            {
                return oc.GetOrgList(Program.Info.GetIMEI(), Tools.GetKey(), INN, KPP);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public DataTable GetOrgByINNKPP(string Inn, string Kpp)
        {
            return GetOrgByInn(Inn, Kpp);
        }

        // Запросим список
        internal DataTable GetOrgListByINN(string INN)
        {
            return GetOrgByInn(INN);
        }
      
        /// <summary>
        /// Stays equal to default(Color) until Step captures label2's colour.
        /// </summary>
        private Color label2BackColor = new Color();

        private void FindByKppPressKey(object sender, KeyPressEventArgs e)
        {
            // Enter with a selected item acts like pressing the button.
            if (e.KeyChar == 0xD && listBox1.SelectedValue != null)
            {
                button1_Click(this, new EventArgs());
                return;
            }

            // Изменим параметры поиска
            if (e.KeyChar == 8)
            {
                // Backspace
                if (this.textBox2.Text.Length > 0)
                {
                    this.textBox2.Text = this.textBox2.Text.Remove(this.textBox2.Text.Length - 1, 1);
                }
            }
            else
            {
                this.textBox2.Text += e.KeyChar;
            }

            // While the filter is shown, the list moves down to 125 and shrinks so both fit.
            this.textBox2.Visible = this.textBox2.Text.Length > 0;

            // Перерисуем лист
            listBox1.Top = this.textBox2.Visible ? 125 : 79;
            listBox1.Height = this.textBox2.Visible ? 323 : 365;
            int i;

            // Поиск по началу совпадения ключа КПП
            for (i = 0; i < this.listBox1.Items.Count; i++)
            {
                // Matches the prefix against the raw kpp column rather than the display key, and
                // selects the first match.
                if (((KeyValuePair<string, DataRow>)listBox1.Items[i]).Value["kpp"].ToString().StartsWith(this.textBox2.Text.Trim()))
                {
                    listBox1.SelectedIndex = i;
                    break;
                }
            }

            // If the loop ran to the end, nothing matched and the last typed character is undone;
            // "77" then "779" with no match falls back to "77".
            if (i >= this.listBox1.Items.Count)
            {
                // Без фанатизма...
                if (this.textBox2.Text.Length > 0)
                {
                    this.textBox2.Text = this.textBox2.Text.Remove(this.textBox2.Text.Length - 1, 1);
                }
            }
        }

        private void textBox2_GotFocus(object sender, EventArgs e)
        {
            // Focus is redirected so the list keeps receiving keystrokes.
            listBox1.Focus();
        }

        private void textBox1_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Only digits and Backspace reach the text box.
            e.Handled = !(e.KeyChar >= 0x30 && e.KeyChar <= 0x39 || e.KeyChar == 8);

            // Enter is swallowed like other non-digits but still submits the step.
            if (e.KeyChar == 0xD)
            {
                button1_Click(this, new EventArgs());
            }
        }
    }
}
