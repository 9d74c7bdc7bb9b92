/*
 * Shows the result of one mark check held in a MarkRequest, and prints its protocol on demand.
 * Each time the form gains focus, FillMarkInfo refills the labels according to the check status
 * and calls dmValid to compare the DM string with the mark fields. On the first focus it also
 * warns if getFirstId reports an earlier check of the same mark. The protocol menu item finds or
 * creates a protocol row for CheckId, getting a security value and an organisation from dialogs
 * when needed. It can then take two photos through GetPhoto into the AllaRiaPhoto storage folder
 * and calls PrintReq. State shared between these steps lives in the fields markInfo, securityPar,
 * the static org, dmInfo and first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using AllaRia2.BL;
using System.Data.SqlServerCe;
using System.Drawing;
using AllaRia2.Print;
using System.IO;
using AllaRia2.Infrastructure;
using Microsoft.Win32;
using Microsoft.WindowsMobile.Forms;
using System.Threading;

namespace AllaRia2.UI
{
    /// <summary>
    /// Описание информации марки
    /// </summary>
    public class frmMarkInfo : Form
    {
        /// <summary>
        /// markInfo stays null with this constructor, and every handler below reads it.
        /// </summary>
        public frmMarkInfo()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only stores the request; nothing is drawn until GotFocus calls FillMarkInfo.
        /// </summary>
        public frmMarkInfo(MarkRequest mark)
        {
            InitializeComponent();
            markInfo = mark;
        }

        #region Events

        private void menuItem2_Click(object sender, EventArgs e)
        {
            // Setting DialogResult on a modal form closes it and returns OK to the ShowDialog
            // caller.
            DialogResult = DialogResult.OK;
        }

        private void frmMarkInfo_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Hides a label with no text; otherwise estimates the wrapped line count from the measured
        /// text width and sets the height to that many text lines. It never makes a label visible
        /// again, so once hidden it stays hidden unless FillMarkInfo shows it.
        /// </summary>
        private void AdjustTextHeight(Label label)
        {
            if (String.IsNullOrEmpty(label.Text))
            {
                label.Visible = false;
                return;
            }
            // The bitmap is only a surface for measuring; the font is one point larger than the
            // label's, so the estimate leans towards more height.
            using (Bitmap canvas = new Bitmap(100, 200))
            using (Graphics g = Graphics.FromImage(canvas))
            using (Font font = new Font(label.Font.Name, label.Font.Size + 1, label.Font.Style))
            {
                SizeF size = g.MeasureString(label.Text, font);
                int cnt = (int)Math.Round(Convert.ToDecimal(size.Width) / Convert.ToDecimal(label.Width));
                // Math.Round can round down, so a line is added when the rounded count does not
                // cover the width. At width 240, measured 500 gives 2.08, which rounds to 2; 480
                // <= 500 makes it 3. Measured 400 gives 1.67, which rounds to 2; 480 > 400 keeps
                // 2.
                if (cnt * label.Width <= size.Width) cnt++;
                label.Height = cnt * (int)size.Height;
            }
        }
        
        #endregion

        /// <summary>
        /// When true, GotFocus skips the repeat-check lookup.
        /// </summary>
        public bool archive = false;
        /// <summary>
        /// When true, FillMarkInfo closes the form after a one-second pause and the repeat-check
        /// message is not shown.
        /// </summary>
        public bool auto = false;

        private MarkRequest markInfo;
        /// <summary>
        /// Stays -1 until menuItem1_Click reads it from securityForm or from the protocol row. It
        /// is then passed to the protocol insert and to PrintReq.
        /// </summary>
        private int securityPar=-1;
        /// <summary>
        /// Static, so it is shared by every instance of this form. menuItem1_Click resets or
        /// reloads it on each call.
        /// </summary>
        private static Organisation org;
        /// <summary>
        /// Filled by dmValid and shown by btnWrongDm_Click.
        /// </summary>
        private string dmInfo = String.Empty;

        /// <summary>
        /// Cleared once a repeat check is found or the check is skipped, so getFirstId is queried
        /// on later focus events only while this is true.
        /// </summary>
        private bool first = true;
        private string photo_front = String.Empty;
        private string photo_mark = String.Empty;
        /// <summary>
        /// Saved camera Resolution registry value; -1 means there was none.
        /// </summary>
        private int oldResolution = -1;

        /// <summary>
        /// The DM prefix must equal gzcode, characters 4 to 6 must equal the series, and the number
        /// starts at index 7. The number is 9 characters when DM starts with "1" and 8 otherwise.
        /// An empty or null DM passes, because there is nothing to compare.
        /// </summary>
        private bool dmValid()
        {
            // Reset on every call so mismatch lines from earlier refreshes do not pile up. The
            // header is set even when the check passes, but the button that shows it stays hidden
            // then.
            dmInfo = "Данные на марке не соответствуют данным штрихкода:\n";

            if (markInfo.DM == null || markInfo.DM==String.Empty)
                return true;
            
            bool com = markInfo.DM.StartsWith(markInfo.Mark.gzcode.ToString());
            if (!com) dmInfo += String.Format("Тип марки (DM){0} <> (PDF){1}\n", markInfo.DM.Substring(0, 3), markInfo.Mark.gzcode);

            bool ser = (markInfo.Mark.Серия == markInfo.DM.Substring(4, 3));
            if (!ser) dmInfo += String.Format("Серия марки (DM){0} <> (PDF){1}\n", markInfo.DM.Substring(4, 3), markInfo.Mark.Серия);

            // For example, a DM beginning with "1" compares Номер with DM.Substring(7, 9).
            bool num = (markInfo.Mark.Номер == markInfo.DM.Substring(7, markInfo.DM.StartsWith("1") ? 9 : 8));
            if (!num) dmInfo += String.Format("Номер марки (DM){0} <> (PDF){1}\n", markInfo.DM.Substring(7, markInfo.DM.StartsWith("1") ? 9 : 8), markInfo.Mark.Номер);

            // All three checks run before this line, so dmInfo lists every mismatch, not just the
            // first.
            return com && ser && num;
        }
        
        /// <summary>
        /// Runs on every focus gain, including the return from dialogs and the camera, so the
        /// labels are refilled each time.
        /// </summary>
        private void frmMarkInfo_GotFocus(object sender, EventArgs e)
        {
            FillMarkInfo();
            // Archived checks, and checks without mark data, skip the lookup and clear first
            // straight away.
            if (markInfo.Mark != null && !archive)
            {
                if (first)
                    if (Program.db.getFirstId(markInfo.Mark.Серия, markInfo.Mark.Номер, markInfo.Mark.gzcode) != markInfo.CheckId)
                    {
                        first = false;
                        if (!auto)
                            MessageBox.Show("Марка уже проверялась!");
                    }
            }
            else {
                first = false;
            }
        }

        private void menuItem1_Click(object sender, EventArgs e)
        {
            List<SqlCeParameter> par = new List<SqlCeParameter>();
            par.Add(Program.db.pa("ReqId", markInfo.CheckId));
            // An existing protocol row for this check decides whether dialogs are needed.
            DataTable t = Program.db.GetDataTable("select * from [protocol] where ReqId = @ReqId", par.ToArray());
            // With no protocol row, org is cleared so the organisation dialog below runs. When
            // Program.ti.ov is false, no dialog runs and securityPar keeps its previous value.
            if (t.Rows.Count <= 0)
            {
                // A check without a protocol row gets its organisation chosen for it.
                org = null;
                if (Program.ti.ov)
                {
                    securityForm frm = new securityForm();

                    // Cancelling the security dialog abandons the whole protocol print.
                    if (frm.ShowDialog() == DialogResult.Cancel)
                    {
                        frm.Dispose();
                        Application.DoEvents();
                        return;
                    }

                    securityPar = frm.securPar;
                    Application.DoEvents();
                    frm.Dispose();
                    Application.DoEvents();
                    frm = null;
                }
            }
            else
            {
                // With an existing row, the organisation comes from org_id. A missing security
                // column or a DBNull value gives 2.
                org=new Organisation()[int.Parse(t.Rows[0]["org_id"].ToString())];
                Program.CheckedOrg = org;
                if (t.Columns.Contains("security"))
                {
                    securityPar = int.Parse(t.Rows[0]["security"] == DBNull.Value ? "2" : t.Rows[0]["security"].ToString());
                }
                else
                {
                    securityPar = 2;
                }
            }

            // Marks that the organisation was picked in this call; only then is a new protocol row
            // inserted, so an existing row is not written again.
            bool orgChosenHere = false;
            if (org == null)
            {
                // When Program.ti.ov is false, org stays null and no protocol row is inserted.
                if (Program.ti.ov)
                {
                    GetOrg go = new GetOrg();
                    if (go.ShowDialog() == DialogResult.Cancel)
                    {
                        go.Dispose();
                        return;
                    }
                    org = go.Org;
                    Program.CheckedOrg = org;
                    go.Dispose();
                    Application.DoEvents();
                    go = null;
                    orgChosenHere = true;
                }
            }

            Application.DoEvents();

            // Takes the label photo, then the mark photo. A side whose file already exists is not
            // shot again, so a repeated print reuses earlier photos.
            if (AllaRia2.BL.AppSettings.PrintPhoto)
            {
                // Storage path and folder name must match those GetPhoto uses, or the existence
                // checks below never succeed.
                string stor = StartProc.GetStoragePath() + "/AllaRiaPhoto";
                while (true)
                {
                    GC.Collect();
                    Thread.Sleep(500);
                    // For CheckId 42 this is <storage>/AllaRiaPhoto/Capture_42_front.jpg, the same
                    // name GetPhoto offers the camera as its default.
                    string fname = String.Format("{2}/Capture_{0}_{1}.jpg", markInfo.CheckId, "front", stor);
                    if (File.Exists(fname))
                        break;
                    else
                    {
                        photo_front = GetPhoto("Снимок этикетки", "front");
                        // A null result, from a declined retry or a shown exception, ends the
                        // handler without printing.
                        if (photo_front == null)
                            return;

                        if (!File.Exists(photo_front))
                        {
                            DialogResult res = MessageBox.Show("Файл изображения не найден. Повторить?", "Файл не найден", MessageBoxButtons.RetryCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                            // Retry shoots again; Cancel leaves the loop without a photo and
                            // printing goes on.
                            if (res == DialogResult.Retry) continue;
                            break;
                        }
                        else
                        {
                            // Slashes are normalised before comparing, so a file saved under the
                            // expected name in either separator style is not moved onto itself.
                            if (photo_front.Replace('\\', '/') != fname.Replace('\\', '/'))
                                File.Move(photo_front, fname);
                            break;
                        }
                    }
                }
                while (true)
                {
                    GC.Collect();
                    Thread.Sleep(500);
                    // Same scheme as the front photo, with "mark" as the side.
                    string fname = String.Format("{2}/Capture_{0}_{1}.jpg", markInfo.CheckId, "mark", stor);
                    if (File.Exists(fname))
                        break;
                    else
                    {
                        photo_mark = GetPhoto("Снимок марки", "mark");
                        if (photo_mark == null)
                            return;

                        if (!File.Exists(photo_mark))
                        {
                            DialogResult res = MessageBox.Show("Файл изображения не найден. Повторить?", "Файл не найден", MessageBoxButtons.RetryCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                            if (res == DialogResult.Retry) continue;
                            break;
                        }
                        else
                        {

                            if (photo_mark.Replace('\\', '/') != fname.Replace('\\', '/'))
                                File.Move(photo_mark, fname);
                            break;
                        }
                    }
                }
            }

            // The insert goes through GetDataTable and stamps the row with getdate(); t is not
            // read afterwards.
            if (orgChosenHere)
            {
                par = new List<SqlCeParameter>();
                par.Add(Program.db.pa("ReqId", markInfo.CheckId));
                par.Add(Program.db.pa("org_id", org.id));
                par.Add(Program.db.pa("secure", securityPar));
                t = Program.db.GetDataTable("insert into [protocol] ([ReqId],[date] ,org_id,security) values (@ReqId, getdate(), @org_id,@secure)", par.ToArray());
            }

            Application.DoEvents();
            GC.Collect();
            Thread.Sleep(500);
            // PrintReq receives the check id, this form's window handle and the current
            // securityPar.
            Print.Print.PrintReq(markInfo.CheckId, this.Handle, securityPar);
        }

        /// <summary>
        /// Opens the camera and returns the saved file path, or null when the user declines a retry
        /// or an exception was shown. The camera's Resolution registry value is set to 6 for the
        /// shot and restored afterwards (removed again when there was none).
        /// </summary>
        private string GetPhoto(string Title, string side)
        {
            // Must match the folder menuItem1_Click checks, and the default file name uses the
            // same Capture_<CheckId>_<side>.jpg pattern.
            string stor=StartProc.GetStoragePath() + "/AllaRiaPhoto";
            if (!Directory.Exists(stor))
                Directory.CreateDirectory(stor);

            // Each pass saves, overrides and restores the registry value. A retry re-enters the
            // loop through continue, after the finally block has run.
            while (true)
            {
                GC.Collect();
                Application.DoEvents();

                // Reads the current value before overwriting it, so the finally block can restore
                // it.
                using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Microsoft\Pictures\Camera\USER"))
                {
                    // -1 marks a missing value, which is removed again afterwards.
                    oldResolution = (int)rk.GetValue("Resolution", -1);
                    rk.Close();
                }
                using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Microsoft\Pictures\Camera\USER"))
                {
                    rk.SetValue("Resolution",6);
                    rk.Close();
                }

                using (CameraCaptureDialog cameraCaptureDialog = new CameraCaptureDialog())
                {
                    cameraCaptureDialog.StillQuality = CameraCaptureStillQuality.High;
                    cameraCaptureDialog.Owner = this;
                    cameraCaptureDialog.Title = Title;
                    // The dialog asks for 1280×1024 stills at high quality, named by check id and
                    // side in the storage folder.
                    cameraCaptureDialog.Resolution = new Size(1280, 1024);
                    cameraCaptureDialog.Mode = CameraCaptureMode.Still;
                    cameraCaptureDialog.DefaultFileName = String.Format("Capture_{0}_{1}.jpg", markInfo.CheckId, side);
                    cameraCaptureDialog.InitialDirectory = stor;

                    try
                    {
                        DialogResult res = cameraCaptureDialog.ShowDialog();
                        // Any result other than OK asks whether to retry. A return inside try
                        // still runs the finally block, so the registry is restored on every exit
                        // path.
                        if (res != DialogResult.OK)
                        {
                            res = MessageBox.Show("Изображение не получено. Повторить?", "Ошибка", MessageBoxButtons.RetryCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button3);
                            if (res == DialogResult.Retry)
                                continue;
                            return null;
                        }
                        else
                            return cameraCaptureDialog.FileName;
                    }
                    catch (ArgumentException ex)
                    {
                        // Exceptions are shown in a message box and not rethrown; control then
                        // reaches the break and the method returns null.
                        MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                    }
                    catch (OutOfMemoryException ex)
                    {
                        MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
                    }
                    catch (InvalidOperationException ex)
                    {
                        MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
                    }
                    catch (Exception ex2)
                    {
                        MessageBox.Show(ex2.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
                    }
                    finally
                    {
                        // Restores the saved value, or deletes the value when none existed; false
                        // tells DeleteValue not to throw when it is already absent.
                        using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Microsoft\Pictures\Camera\USER"))
                        {
                            if (oldResolution != -1)
                                rk.SetValue("Resolution", oldResolution);
                            else
                                rk.DeleteValue("Resolution", false);
                            rk.Close();
                        }
                    }
                }
                break;
            }
            return null;
        }

        private void btnWrongDm_Click(object sender, EventArgs e)
        {
            // Shows the mismatch list built by dmValid during the last FillMarkInfo.
            MessageBox.Show(dmInfo);
        }
        
        /// <summary>
        /// Picks which labels to fill from the check status. Only Получен and ОшибкаПроверки read
        /// markInfo.Mark; the other statuses show placeholders or the error text.
        /// </summary>
        private void FillMarkInfo()
        {
            lblTitle.Text = String.Format("Проверка №{0} от {1}", markInfo.CheckId, markInfo.CheckDate);

            switch (markInfo.Status)
            { 
                case DBWork.checkStatus.Новый:
                case DBWork.checkStatus.Автоном:
                case DBWork.checkStatus.Неполучен:
                    // Without mark data the number comes from DM, using the same offsets as
                    // dmValid, or else from characters 20 to 45 of Pdf417.
                    lblMark.Text = markInfo.DM != null && markInfo.DM != String.Empty
                        ? markInfo.DM.Substring(4, 3) + "-" + markInfo.DM.Substring(7, markInfo.DM.StartsWith("1") ? 9 : 8)
                        : markInfo.Pdf417.Substring(20, 26);

                    lblMarkType.Text = "Данные еще не получены";
                    lblProduct.Text = "Данные еще не получены";
                    lblProducer.Text = "Данные еще не получены";
                    lblImporter.Text = Program.offline ? "Автономный режим" : "";
                    lblImporter.Visible = true;

                    stCert.BackColor = Color.LightGray;
                    stChecksum.BackColor = Color.LightGray;
                    stVersion.BackColor = Color.LightGray;
                    break;
                case DBWork.checkStatus.Получен:
                case DBWork.checkStatus.ОшибкаПроверки:
                    lblMarkType.Text = markInfo.Mark.Тип_марки;
                    lblMark.Text = String.Format("{0}-{1}", markInfo.Mark.Серия, markInfo.Mark.Номер);

                    lblProduct.Text = String.Format("{0} {1}% {2}л", markInfo.Mark.Продукция, markInfo.Mark.крепость, markInfo.Mark.Емкость.ToString("0.000"));

                    // The alcohol code is parsed from the PDF417 string by Barcode, not taken from
                    // Mark.
                    if (AppSettings.PrintAlcCode)
                    {
                        Barcode bc = new Barcode(markInfo.Pdf417);
                        lblMarkType.Text += "\nКод АП: "+bc.AlcCode;
                    }

                    // For Россия the producer is prefixed with region and ИНН/КПП; for any other
                    // country only the country name is prefixed.
                    lblProducer.Text = String.Format("{1} {0}",
                        markInfo.Mark.Производитель,
                        (markInfo.Mark.Страна.ToLower() == "россия" ?
                            String.Format("{0} {1}/{2}", markInfo.Mark.Регион.ToString(), markInfo.Mark.ИНН, markInfo.Mark.КПП) : markInfo.Mark.Страна));

                    // For a non-Russian country the ИНН/КПП and Организация are shown as the
                    // importer instead.
                    if (markInfo.Mark.Страна.ToLower() != "россия")
                    {
                        titlImp.Visible = true;
                        lblImporter.Visible = true;
                        lblImporter.Text = String.Format("{2} {0}/{1}", markInfo.Mark.ИНН, markInfo.Mark.КПП, markInfo.Mark.Организация);
                    }

                    // "--" in the act number means no defect act; anything else adds a line with
                    // the number, date and reason.
                    lblMore.Text = String.Format("{0}", markInfo.Mark.Номер_акта_о_браке != "--" ? String.Format("Брак: Акт №{0} от {1}\n{2}", markInfo.Mark.Номер_акта_о_браке, markInfo.Mark.Дата_акта, markInfo.Mark.Причина_списания) : "");

                    // A DM mismatch shows the details link and colours the mark number red.
                    if (!dmValid())
                    {
                        btnWrongDm.Visible = true;
                        lblMark.BackColor = System.Drawing.Color.IndianRed;
                    }

                    // Each status strip is grey for an empty value, green for "true" in any case,
                    // and red for anything else.
                    stCert.BackColor = markInfo.Mark.Валидность_сертификата == string.Empty ? Color.LightGray : (markInfo.Mark.Валидность_сертификата.ToLower() == "true" ? Color.ForestGreen : Color.Red);
                    stChecksum.BackColor = markInfo.Mark.Валидность_контрольной_суммы == string.Empty ? Color.LightGray : (markInfo.Mark.Валидность_контрольной_суммы.ToLower() == "true" ? Color.ForestGreen : Color.Red);
                    stVersion.BackColor = markInfo.Mark.Корректность_версии_ШК == string.Empty ? Color.LightGray : (markInfo.Mark.Корректность_версии_ШК.ToLower() == "true" ? Color.ForestGreen : Color.Red);
                    break;
                case DBWork.checkStatus.Ошибка:
                    lblMark.Text = markInfo.DM != null && markInfo.DM != String.Empty
                    ? markInfo.DM.Substring(4, 3) + "-" + markInfo.DM.Substring(7, markInfo.DM.StartsWith("1") ? 9 : 8)
                    : markInfo.Pdf417.Substring(20, 26);

                    // The "Access Denied" error gets a fixed message; any other error text is
                    // shown as it is.
                    String err = markInfo.Error == "Access Denied" ? "Доступ запрещен. Обратитесь в ФСРАР." : markInfo.Error;
                    lblMarkType.Text = err;
                    lblProduct.Text = err;
                    lblProducer.Text = err;
                    lblImporter.Text = Program.offline ? "Автономный режим" : "";
                    lblImporter.Visible = true;

                    stCert.BackColor = Color.LightGray;
                    stChecksum.BackColor = Color.LightGray;
                    stVersion.BackColor = Color.LightGray;
                    break;
            }

            // Heights are set after all texts, so labels left empty in this status are hidden.
            AdjustTextHeight(lblProduct);
            AdjustTextHeight(lblMarkType);
            AdjustTextHeight(lblProducer);
            AdjustTextHeight(lblImporter);
            AdjustTextHeight(lblMore);

            // Lets the screen paint, then shows the result for one second before closing with OK.
            if (auto)
            {
                Application.DoEvents();
                Thread.Sleep(1000);
                DialogResult = DialogResult.OK;
            }
        }

        #region Designer

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.Label lblMarkType;
        private System.Windows.Forms.Label lblProduct;
        private System.Windows.Forms.Label lblMark;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label lblProducer;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label lblImporter;
        /// <summary>
        /// The three status strips sit side by side in panel1 at the bottom; FillMarkInfo recolours
        /// them.
        /// </summary>
        private System.Windows.Forms.Label stCert;
        private System.Windows.Forms.Label stChecksum;
        private System.Windows.Forms.Label stVersion;
        private System.Windows.Forms.LinkLabel btnWrongDm;
        private System.Windows.Forms.Label lblMore;
        private System.Windows.Forms.Label titlImp;

        /// <summary>
        /// components is never assigned here, so only the base form disposal does any work.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Controls docked to the top stack in reverse of their Controls.Add order, so lblTitle,
        /// added last, sits at the top, as the Location values show. Adding a new label needs the
        /// same reversed order.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.lblTitle = new System.Windows.Forms.Label();
            this.lblMarkType = new System.Windows.Forms.Label();
            this.lblProduct = new System.Windows.Forms.Label();
            this.lblMark = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.lblProducer = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.stCert = new System.Windows.Forms.Label();
            this.stChecksum = new System.Windows.Forms.Label();
            this.stVersion = new System.Windows.Forms.Label();
            this.lblImporter = new System.Windows.Forms.Label();
            this.btnWrongDm = new System.Windows.Forms.LinkLabel();
            this.lblMore = new System.Windows.Forms.Label();
            this.titlImp = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItem1);
            this.mainMenu1.MenuItems.Add(this.menuItem2);
            // 
            // menuItem1
            // 
            this.menuItem1.Text = "Протокол";
            this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Text = "Назад";
            this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
            // 
            // lblTitle
            // 
            this.lblTitle.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblTitle.Location = new System.Drawing.Point(0, 0);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(240, 20);
            this.lblTitle.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // lblMarkType
            // 
            this.lblMarkType.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblMarkType.Location = new System.Drawing.Point(0, 65);
            this.lblMarkType.Name = "lblMarkType";
            this.lblMarkType.Size = new System.Drawing.Size(240, 29);
            // 
            // lblProduct
            // 
            this.lblProduct.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblProduct.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.lblProduct.Location = new System.Drawing.Point(0, 94);
            this.lblProduct.Name = "lblProduct";
            this.lblProduct.Size = new System.Drawing.Size(240, 30);
            // 
            // lblMark
            // 
            this.lblMark.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblMark.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
            this.lblMark.Location = new System.Drawing.Point(0, 20);
            this.lblMark.Name = "lblMark";
            this.lblMark.Size = new System.Drawing.Size(240, 25);
            this.lblMark.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // label4
            // 
            this.label4.Dock = System.Windows.Forms.DockStyle.Top;
            this.label4.Location = new System.Drawing.Point(0, 124);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(240, 18);
            this.label4.Text = "Производитель";
            // 
            // lblProducer
            // 
            this.lblProducer.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblProducer.Location = new System.Drawing.Point(0, 142);
            this.lblProducer.Name = "lblProducer";
            this.lblProducer.Size = new System.Drawing.Size(240, 18);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.stCert);
            this.panel1.Controls.Add(this.stChecksum);
            this.panel1.Controls.Add(this.stVersion);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 254);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(240, 14);
            // 
            // stCert
            // 
            this.stCert.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.stCert.BackColor = System.Drawing.Color.Red;
            this.stCert.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Regular);
            this.stCert.Location = new System.Drawing.Point(160, 0);
            this.stCert.Name = "stCert";
            this.stCert.Size = new System.Drawing.Size(80, 14);
            this.stCert.Text = "Серт";
            this.stCert.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // stChecksum
            // 
            this.stChecksum.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.stChecksum.BackColor = System.Drawing.Color.ForestGreen;
            this.stChecksum.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Regular);
            this.stChecksum.Location = new System.Drawing.Point(80, 0);
            this.stChecksum.Name = "stChecksum";
            this.stChecksum.Size = new System.Drawing.Size(80, 14);
            this.stChecksum.Text = "Конт Сум";
            this.stChecksum.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // stVersion
            // 
            this.stVersion.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.stVersion.BackColor = System.Drawing.Color.ForestGreen;
            this.stVersion.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Regular);
            this.stVersion.Location = new System.Drawing.Point(0, 0);
            this.stVersion.Name = "stVersion";
            this.stVersion.Size = new System.Drawing.Size(80, 14);
            this.stVersion.Text = "Версия ШК";
            this.stVersion.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // lblImporter
            // 
            this.lblImporter.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblImporter.Location = new System.Drawing.Point(0, 178);
            this.lblImporter.Name = "lblImporter";
            this.lblImporter.Size = new System.Drawing.Size(240, 20);
            this.lblImporter.Visible = false;
            // 
            // btnWrongDm
            // 
            this.btnWrongDm.Dock = System.Windows.Forms.DockStyle.Top;
            this.btnWrongDm.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Regular);
            this.btnWrongDm.Location = new System.Drawing.Point(0, 45);
            this.btnWrongDm.Name = "btnWrongDm";
            this.btnWrongDm.Size = new System.Drawing.Size(240, 20);
            this.btnWrongDm.TabIndex = 8;
            this.btnWrongDm.Text = "Несоответствие ШК номеру марки";
            this.btnWrongDm.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.btnWrongDm.Visible = false;
            this.btnWrongDm.Click += new System.EventHandler(this.btnWrongDm_Click);
            // 
            // lblMore
            // 
            this.lblMore.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblMore.Location = new System.Drawing.Point(0, 198);
            this.lblMore.Name = "lblMore";
            this.lblMore.Size = new System.Drawing.Size(240, 20);
            // 
            // titlImp
            // 
            this.titlImp.Dock = System.Windows.Forms.DockStyle.Top;
            this.titlImp.Location = new System.Drawing.Point(0, 160);
            this.titlImp.Name = "titlImp";
            this.titlImp.Size = new System.Drawing.Size(240, 18);
            this.titlImp.Text = "Импортер";
            this.titlImp.Visible = false;
            // 
            // frmMarkInfo
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.ControlBox = false;
            this.Controls.Add(this.lblMore);
            this.Controls.Add(this.lblImporter);
            this.Controls.Add(this.titlImp);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.lblProducer);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.lblProduct);
            this.Controls.Add(this.lblMarkType);
            this.Controls.Add(this.btnWrongDm);
            this.Controls.Add(this.lblMark);
            this.Controls.Add(this.lblTitle);
            this.Menu = this.mainMenu1;
            this.Name = "frmMarkInfo";
            this.Text = "Результат проверки";
            this.Load += new System.EventHandler(this.frmMarkInfo_Load);
            this.GotFocus += new System.EventHandler(this.frmMarkInfo_GotFocus);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
