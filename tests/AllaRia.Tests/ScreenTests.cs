/*
 * Drives the program's own forms through ShowDialog while a Dialogs instance answers their message
 * boxes and runs an action on each named form, then checks the database, exported files, printed
 * PDFs and the server's reports. Reads reach the scan screen by appending lines to the fixture's
 * imager file, and Received makes a received check through MarkRequest as the scan screen does.
 * All tests share Program.db and static settings such as AppSettings.PrintAlcCode and PrintPhoto,
 * so tests that change a setting set it back afterwards. Nested screens work because Dialogs keeps
 * ticking inside each modal loop and serves the innermost open form.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using AllaRia2;
using AllaRia2.BL;
using AllaRia2.Infrastructure;
using AllaRia2.Infrastructure.Messaging;
using AllaRia2.UI;
using Xunit;

namespace AllaRia.Tests
{
    /// <summary>The program's functions through its screens, on the registered terminal 352000000000017 (ov on).</summary>
    [Collection("Program")]
    public class ScreenTests
    {
        /// <summary>
        /// Pdf and Dm are the domestic stamp's pair used together by Received; Unknown and Old are
        /// single codes passed to MarkRequest alone.
        /// </summary>
        const string Pdf = "22NK9P34Y6N3WD25RQ4F5ZR37E3P3E2Z8IQ9Y7JZB6CN6Z43DVYRKTTNJFBF5JXVLSI4", Dm = "101-100000012345";
        const string Unknown = "22NKWWCHSWYUWFXGZCS8Q7PSK4FR4DJ79N9G8TE6PVAEARWPLQCMK5N1LZTS1OLXIW47";
        const string Old = "18NM9ZZ8106X8RCD1GDIWFKGYQ83MTXQW8Y9XW1SB09B9U7Z3KXXZU6Z3FCH26WSZ14S"; // code version 18, no DataMatrix
        readonly ProgramFixture fx;

        public ScreenTests(ProgramFixture fx)
        {
            this.fx = fx;
            // xunit makes a new instance per test, so this runs before each test.
            Terminal.Ready();
        }

        void Feed(params string[] lines)
        {
            // Appending keeps reads already queued by earlier lines of the same test in order.
            File.AppendAllLines(fx.ImagerInput, lines);
        }

        /// <summary>A received check of the domestic stamp, made as frmScan makes it.</summary>
        static int Received()
        {
            var request = new MarkRequest { Pdf417 = Pdf, DM = Dm };
            request.GetMarkInfo();
            // Failing here shows the service did not answer the stamp as received, before any
            // screen is involved.
            Assert.Equal(DBWork.checkStatus.Получен, request.Status);
            return request.CheckId;
        }

        static int Count()
        {
            // Counts every check in the database, not only this test's.
            return Convert.ToInt32(Program.db.GetScalar("select count(*) from [check]"));
        }

        [Fact]
        public void Scan_reads_again_after_a_wrong_format_then_stores_the_received_check()
        {
            int before = Program.db.getMaxCheckId();
            // Each wrong read, a 60-character PDF417 and a 15-character DataMatrix, comes before
            // its correct one; each yields one format message and the screen reads again.
            Feed("PDF417\t" + Pdf.Substring(0, 60), "PDF417\t" + Pdf, "DataMatrix\t" + Dm.Substring(0, 15), "DataMatrix\t" + Dm);
            using (var d = new Dialogs())
            {
                // With auto set, the screen returns from ShowDialog on its own once the reads are
                // stored; no form action is registered.
                using (var frm = new frmScan { auto = true })
                    frm.ShowDialog();
                d.Check();
                Assert.Equal(new[] { "Формат штрихкода неверен", "Формат штрихкода неверен" }, d.Texts);
            }
            int id = Program.db.getMaxCheckId();
            // Exactly one new check, stored as received with the DataMatrix read.
            Assert.Equal(before + 1, id);
            Assert.Equal((int)DBWork.checkStatus.Получен, Program.db.getStatus(id));
            Assert.Equal(Dm, Program.db.getCheck(id)["dm"]);
        }

        [Fact]
        public void Archive_lists_the_last_50_checks_in_their_colours_opens_one_and_Back_closes_it()
        {
            // Tops the database up to at least 50 checks so the list is full before the checks
            // under test are added.
            while (Count() < 50)
                Program.db.addCheck(Pdf, Dm, DBWork.checkStatus.Новый);
            // One check of each kind: received, unknown to the service, an old code without
            // DataMatrix, and an offline one added last, so it has the highest id.
            int got = Received();
            var bad = new MarkRequest(Unknown);
            bad.GetMarkInfo();
            var old = new MarkRequest(Old);
            old.GetMarkInfo();
            int off = Program.db.addCheck(Pdf, Dm, DBWork.checkStatus.Автоном);
            ListView list = null;
            string shown = null;
            bool archive = false;
            using (var d = new Dialogs())
            using (var frm = new frmArchive())
            {
                // Selects the received check, opens it with menuItem1 (the frmMarkInfo action
                // below answers that nested screen), then closes the archive with menuItem2,
                // giving Cancel.
                d.Forms["frmArchive"] = f =>
                {
                    list = Dialogs.Get<ListView>(f, "listView1");
                    list.Items.Cast<ListViewItem>().Single(i => (int)i.Tag == got).Selected = true;
                    Dialogs.Click(f, "menuItem1");
                    Dialogs.Click(f, "menuItem2");
                };
                d.Forms["frmMarkInfo"] = f =>
                {
                    shown = Dialogs.Get<Label>(f, "lblMark").Text;
                    archive = ((frmMarkInfo)f).archive;
                    Dialogs.Click(f, "menuItem2");
                };
                Assert.Equal(DialogResult.Cancel, frm.ShowDialog());
                d.Check();
                Assert.Equal(50, list.Items.Count);
                // Newest first: the offline check added last is at the top.
                Assert.Equal(off, (int)list.Items[0].Tag);
                Func<int, Color> colour = id => list.Items.Cast<ListViewItem>().Single(i => (int)i.Tag == id).BackColor;
                Assert.Equal(Color.LightGray, colour(off));
                Assert.Equal(Color.Pink, colour(bad.CheckId));
                Assert.Equal(list.BackColor, colour(got));
                Assert.Equal("101-100000011111", list.Items.Cast<ListViewItem>().Single(i => (int)i.Tag == old.CheckId).SubItems[1].Text);
                Assert.Equal("100-000012345", shown);
                Assert.True(archive);
            }
        }

        [Fact]
        public void Export_writes_the_checks_of_the_range_either_order_and_says_when_there_are_none()
        {
            int got = Received();
            string file = null;
            var culture = Thread.CurrentThread.CurrentCulture;
            // Restored after the screen closes.
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US"); // short dates with slashes
            using (var d = new Dialogs())
            using (var frm = new frmExport())
            {
                d.Forms["frmExport"] = f =>
                {
                    DateTimePicker from = Dialogs.Get<DateTimePicker>(f, "dtp"), to = Dialogs.Get<DateTimePicker>(f, "dtp1");
                    // From today back to yesterday: the reversed range must still cover today's
                    // checks.
                    from.Value = DateTime.Today;
                    to.Value = DateTime.Today.AddDays(-1);
                    // The name the export is expected to write, built from the pickers' values;
                    // deleted first so the file read later is this run's.
                    file = Path.Combine(StartProc.GetStoragePath(), string.Format("{0}_{1}_{2}_LOG.csv", Program.Info.GetIMEI(),
                        from.Value.ToString("dd.MM.yyyy"), to.Value.ToString("dd.MM.yyyy")));
                    File.Delete(file);
                    Dialogs.Click(f, "menuItem2");
                    // A range with no checks gives the second message.
                    from.Value = new DateTime(2001, 1, 1);
                    to.Value = new DateTime(2001, 1, 2);
                    Dialogs.Click(f, "menuItem2");
                    Dialogs.Click(f, "menuItem1");
                };
                frm.ShowDialog();
                d.Check();
                Assert.Equal(2, d.Texts.Count);
                // Every check in the database was made in this run, so today's export holds them
                // all and the message gives their count.
                Assert.StartsWith("Выгружено " + Count() + " позиций", d.Texts[0]);
                Assert.Equal("Не найдено проверок за этот период", d.Texts[1]);
            }
            Thread.CurrentThread.CurrentCulture = culture;
            string[] lines = File.ReadAllLines(file, Encoding.Default);
            // Twenty semicolons in the header mean 21 columns.
            Assert.Equal(20, lines[0].Count(c => c == ';'));
            // A header line plus one line per check.
            Assert.Equal(1 + Count(), lines.Length);
            Assert.Contains(lines, l => l.StartsWith(got + ";") && l.Contains(";" + Pdf + ";" + Dm + ";"));
        }

        [Fact]
        public void Options_open_by_the_typed_code_and_the_alc_code_setting_shows_on_the_result()
        {
            // Starting from false lets the assertion show that the Options screen changed it.
            AppSettings.PrintAlcCode = false;
            using (var d = new Dialogs())
            {
                d.Forms["frmExport"] = f =>
                {
                    // The code typed into the date picker opens the Options screen from the export
                    // screen; menuItem1 then closes the export.
                    Dialogs.Press(Dialogs.Get<DateTimePicker>(f, "dtp"), "*7889374*");
                    Dialogs.Click(f, "menuItem1");
                };
                d.Forms["Options"] = f =>
                {
                    Dialogs.Get<CheckBox>(f, "chkAlcCode").Checked = true;
                    // PrintAlcCode is asserted true afterwards, so menuItem2 must keep the checked
                    // setting.
                    Dialogs.Click(f, "menuItem2");
                };
                using (var frm = new frmExport())
                    frm.ShowDialog();
                Assert.True(AppSettings.PrintAlcCode);

                string type = null;
                d.Forms["frmMarkInfo"] = f =>
                {
                    type = Dialogs.Get<Label>(f, "lblMarkType").Text;
                    Dialogs.Click(f, "menuItem2");
                };
                using (var frm = new frmMarkInfo(new MarkRequest(Program.db.getCheck(Received()))))
                    frm.ShowDialog();
                d.Check();
                // The type label ends with the alcohol code that Barcode computes for the same
                // stamp.
                Assert.EndsWith("\nКод АП: " + new Barcode(Pdf).AlcCode, type);
            }
            AppSettings.PrintAlcCode = false;
        }

        [Fact]
        public void Protocol_asks_security_and_organisation_takes_photos_writes_both_layouts_a_reprint_asks_nothing_and_a_new_check_asks_again()
        {
            // Two received checks: id is printed twice, next once, to show a new check asks again.
            int id = Received(), next = Received();
            AppSettings.PrintPhoto = true;
            string pdf = Path.Combine(StartProc.GetStoragePath(), "Reports", "rep_7816543212_017_" + id + ".pdf"), site = null, control = null;
            int asked = 0;
            using (var d = new Dialogs())
            {
                // Yes only to the first layout question, while site is still null; every later one
                // gets No.
                d.Answer = text => text == "Печатать протокол как на сайте?" && site == null ? DialogResult.Yes : DialogResult.No;
                d.Forms["frmMarkInfo"] = f =>
                {
                    // The first print answers Yes and writes the site layout; the file is deleted
                    // so the second print, answered No, writes the other layout fresh.
                    Dialogs.Click(f, "menuItem1");
                    site = PdfText(pdf);
                    File.Delete(pdf);
                    Dialogs.Click(f, "menuItem1");
                    control = PdfText(pdf);
                    Dialogs.Click(f, "menuItem2");
                };
                d.Forms["securityForm"] = f =>
                {
                    // Security and organisation are asked once for id (the reprint asks nothing)
                    // and once for next: 2 + 2 = 4.
                    asked++;
                    Dialogs.Get<RadioButton>(f, "rbPositive").Checked = true;
                    Dialogs.Click(f, "menuItem2");
                };
                d.Forms["GetOrg"] = f =>
                {
                    asked++;
                    Control org = Dialogs.Get<Control>(f, "getOrgByINN1");
                    // Enter after the INN starts the lookup, typing into the list box picks an
                    // entry, and button1 confirms it.
                    Dialogs.Press(Dialogs.Get<TextBox>(org, "textBox1"), "7812456784\r");
                    Dialogs.Press(Dialogs.Get<ListBox>(org, "listBox1"), "7813\r");
                    Dialogs.Click(org, "button1");
                };
                using (var frm = new frmMarkInfo(new MarkRequest(Program.db.getCheck(id))))
                    frm.ShowDialog();
                d.Forms["frmMarkInfo"] = f =>
                {
                    Dialogs.Click(f, "menuItem1");
                    Dialogs.Click(f, "menuItem2");
                };
                using (var frm = new frmMarkInfo(new MarkRequest(Program.db.getCheck(next))))
                    frm.ShowDialog();
                d.Check();
                Assert.Equal(4, asked);
                // Three layout questions: two prints of id and one of next.
                Assert.Equal(3, d.Texts.Count(t => t == "Печатать протокол как на сайте?"));
            }
            AppSettings.PrintPhoto = false;
            foreach (string side in new[] { "front", "mark" })
                Assert.True(File.Exists(Path.Combine(StartProc.GetStoragePath(), "AllaRiaPhoto", "Capture_" + id + "_" + side + ".jpg")));
            Assert.Contains("Положительное", site);
            Assert.Contains("Невские погреба", control);
            // One protocol row per check, even though id was printed twice.
            foreach (int check in new[] { id, next })
                Assert.Equal(1, Program.db.GetScalar("select count(*) from [protocol] where ReqId = @id", new[] { Program.db.pa("id", check) }));
        }

        [Fact]
        public void Protocol_without_DataMatrix_in_both_layouts_and_without_an_answer_on_a_silent_terminal()
        {
            // Old has no DataMatrix and Unknown gets no stamp information, giving the two layouts
            // and the not-found text checked below.
            var old = new MarkRequest(Old);
            old.GetMarkInfo();
            var unknown = new MarkRequest(Unknown);
            unknown.GetMarkInfo();
            string site = null, control, silent;
            // A private static flag of Print, set through reflection for the third print only and
            // reset in finally.
            FieldInfo silentMode = typeof(AllaRia2.Print.Print).GetField("silent", BindingFlags.NonPublic | BindingFlags.Static);
            using (var d = new Dialogs())
            {
                d.Answer = text => text == "Печатать протокол как на сайте?" && site == null ? DialogResult.Yes : DialogResult.No;
                site = Protocol(old.CheckId);
                control = Protocol(old.CheckId);
                silentMode.SetValue(null, true); // as on a terminal with ov off (352000000000025)
                try
                {
                    silent = Protocol(unknown.CheckId);
                }
                finally
                {
                    silentMode.SetValue(null, false);
                }
                d.Check();
                // Only two questions: the print in silent mode asks none.
                Assert.Equal(2, d.Texts.Count(t => t == "Печатать протокол как на сайте?"));
            }
            Assert.Contains("ПРОТОКОЛ ЗАПРОСА", site);
            Assert.DoesNotContain("Серия марки", site);
            Assert.Contains("ПРИЛОЖЕНИЕ К ПРОТОКОЛУ", control);
            Assert.DoesNotContain("не соответствует", control);
            Assert.Contains("ИНФОРМАЦИЯ О МАРКЕ НЕ НАЙДЕНА", silent);
        }

        /// <summary>Prints the check's protocol as frmMarkInfo does and returns the text of the PDF written.</summary>
        static string Protocol(int id)
        {
            string pdf = Path.Combine(StartProc.GetStoragePath(), "Reports", "rep_7816543212_017_" + id + ".pdf");
            // Deleted first so the text read is from this print.
            File.Delete(pdf);
            AllaRia2.Print.Print.PrintReq(id, IntPtr.Zero, 2);
            string text = PdfText(pdf);
            File.Delete(pdf);
            return text;
        }

        static string PdfText(string pdf)
        {
            // With "-" as output, pdftotext writes the text to standard output.
            var p = Process.Start(new ProcessStartInfo("pdftotext", "\"" + pdf + "\" -") { UseShellExecute = false, RedirectStandardOutput = true });
            // Read to the end before waiting, so a full pipe cannot stall the process.
            string text = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return text;
        }

        [Fact]
        public void Information_shows_the_terminal_version_scanner_and_organisation()
        {
            using (var d = new Dialogs())
            using (var frm = new frmStart())
            {
                d.Forms["frmStart"] = f =>
                {
                    Dialogs.Click(f, "btnInfo");
                    Dialogs.Click(f, "menuItem1");
                };
                frm.ShowDialog();
                // The single message box must match exactly, with both version numbers read from
                // the assemblies themselves.
                Assert.Equal(string.Format("Model: M3 Black\r\nIMEI: 352000000000017\r\nSN: M3B0001234\r\nВерсия ПО: {0}\r\nScanner: {1}\r\n" +
                    "Зарегистрирована на:\r\nМРУ Росалкогольрегулирования по Северо-Западному федеральному округу\r\nИНН: 7816543212\r\nКПП: 781601001",
                    typeof(Program).Assembly.GetName().Version, AssemblyName.GetAssemblyName(Path.Combine(ProgramFixture.Bin, "Scanner.dll")).Version),
                    d.Texts.Single());
            }
        }

        [Fact]
        public void Scan_one_for_another_program_opens_the_scan_in_auto_mode_and_answers_completed()
        {
            AllaRiaCommandQueue caller;
            using (new AllaRiaCommandQueue(true))
            {
                // Made while the queue opened with true is still open, so both drain the shared
                // queues before it is disposed.
                caller = new AllaRiaCommandQueue(false);
                Thread.Sleep(700); // both drain what earlier runs left in the system-wide queues
            }
            string answer = null;
            bool auto = false;
            using (caller)
            using (var d = new Dialogs())
            using (var frm = new frmStart())
            {
                caller.CommandRecieved += cmd =>
                {
                    answer = cmd.Command;
                    // Closing through BeginInvoke runs on the screen's thread and makes ShowDialog
                    // return.
                    frm.BeginInvoke((Action)frm.Close);
                };
                d.Forms["frmStart"] = f =>
                {
                    // The reads are fed before the request is sent, so the scan screen finds them
                    // when it opens.
                    Feed("PDF417\t" + Pdf, "DataMatrix\t" + Dm);
                    caller.SendScanOneRequest();
                };
                // Records whether the scan screen was opened in auto mode.
                d.Forms["frmScan"] = f => auto = ((frmScan)f).auto;
                frm.ShowDialog();
                d.Check();
            }
            Assert.True(auto);
            Assert.Equal(AllaRiaCommandQueue.CMD_SCANONE_COMPLETED, answer);
        }

        [Fact]
        public void An_error_in_a_screen_is_shown_and_reported_with_a_screenshot()
        {
            // The server writes error reports into this folder under its working directory; the
            // files present before are kept out of the count.
            string reports = Path.Combine(fx.ServerDir, "reports");
            Directory.CreateDirectory(reports);
            string[] before = Directory.GetFiles(reports);
            DBWork db = Program.db;
            string shown;
            // Restored in finally so the other tests get the database back.
            Program.db = null; // the export's query then fails inside the screen
            try
            {
                using (var d = new Dialogs())
                using (var frm = new frmExport())
                {
                    d.Forms["frmExport"] = f =>
                    {
                        Dialogs.Click(f, "menuItem2");
                        Dialogs.Click(f, "menuItem1");
                    };
                    frm.ShowDialog();
                    d.Check();
                    // Exactly one message box: the one showing the error.
                    shown = d.Texts.Single();
                }
            }
            finally
            {
                Program.db = db;
            }
            // The error adds one text report and one screenshot.
            string[] added = Directory.GetFiles(reports).Except(before).ToArray();
            string report = File.ReadAllText(added.Single(f => f.EndsWith(".txt")));
            Assert.Contains("NullReferenceException: " + shown, report);
            using (var shot = new Bitmap(added.Single(f => f.EndsWith(".png"))))
            {
                Color first = shot.GetPixel(0, 0);
                // The screenshot must not be one uniform colour: at least one pixel differs from
                // the top-left one.
                Assert.Contains(Enumerable.Range(0, shot.Width * shot.Height), i => shot.GetPixel(i % shot.Width, i / shot.Width) != first);
            }
        }
    }
}
