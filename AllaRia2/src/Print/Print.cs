/*
 * Renders the protocol for one stored mark check into a PDF file through the PrintCENET PrintCE
 * library. PrintReq fills Program.Org from registration info when it is still null and hands off
 * to PrintCheck. PrintCheck builds the report path, initialises the library and runs either silent
 * setup or the setup dialog. It then loads the check as a MarkRequest and either lays out the
 * formatted protocol itself, with an optional photo page, or calls PrintControl for the compact
 * layout. Every drawing step returns the next vertical position (yPos), which the following step
 * takes. The one PrintCE object carries font size, bold, alignment and line settings from helper
 * to helper between StartDoc and EndDoc/UnInit, so each change is undone by hand. WordWrap and
 * BreakLine are standalone string wrappers that do not touch the printer.
 */
using System;
using System.Linq;
using System.Text;
using AllaRia2.BL;
using System.Drawing;
using System.IO;
using System.Windows.Forms; 

namespace AllaRia2.Print
{
    public static class Print
    {
        #region memebers
        /// <summary>
        /// WordWrap both searches for this separator and appends it, so input lines are split on
        /// "\n" and output lines end with "\n".
        /// </summary>
        private const string _newline = "\n";

        // флаг тихой печати или нет
        static bool silent = !Program.ti.ov;
        #endregion

        #region PrintRequest
        public static void Configure()
        {
        }

        /// <summary>
        /// Handle is the owner window passed to the setup calls. securityPar is the detector result
        /// code that GetDetectorRes maps to text.
        /// </summary>
        public static void PrintReq(int Req_id, IntPtr Handle, int securityPar)
        {
            var orgInfo = AllaRia2.Infrastructure.StartProc.GetRegInfo();

            // Org is created only on the first call. Later calls reuse the existing object even if
            // the registration info has changed since.
            if (Program.Org == null)
            {
                Program.Org = new Organisation
                {
                    ShortName = orgInfo.OrgName,
                    INN = orgInfo.OrgINN
                };
            }

            PrintCheck(Req_id, Handle, Program.Org, securityPar);
        }
        #endregion

        #region PrintCheck
        /// <summary>
        /// печать результата поиска
        /// </summary>
        /// <param name="CheckId"></param>
        public static void PrintCheck(int CheckId, IntPtr Handle, Organisation Org, int SecurPar)
        {
            // Photos are looked up in storePath under names built from the check id. The PDF goes
            // into the Reports folder beside it.
            string storePath = AllaRia2.Infrastructure.StartProc.GetStoragePath() + "/AllaRiaPhoto";
            string FolderName = AllaRia2.Infrastructure.StartProc.GetStoragePath() + "/Reports";
            string imei = Program.Info.GetIMEI();
            // The IMEI must be at least 3 characters or Substring throws. Example: INN "123", IMEI
            // ending in "456", CheckId 42 gives "/rep_123_456_42.pdf". The leading slash joins it
            // to FolderName.
            string FileName = string.Format("/rep_{0}_{1}_{2}.pdf", Org.INN, imei.Substring(imei.Length - 3), CheckId);

            // The folder is created before its path is given to PDFFile, so the library has a
            // directory to write into.
            if (!Directory.Exists(FolderName))
                Directory.CreateDirectory(FolderName);


            #region pdf.print
            string RegKey = "XXXX-XXXX-XXXX-XXXX";

            // начальные параметры печати
            double FontSize = 7.5;   // размер шрифта
            // x and y are the left and right margins in millimetres, not coordinates. They stay 0
            // unless silent mode sets 30/25 or a wide formatted page sets 10/10.
            int x = 0;   // отступы
            int y = 0;

            // If the constructor throws, a message is shown and the method returns before Init, so
            // there is nothing to UnInit.
            PrintCENET.PrintCE print1 = null;
            double yPos = 0;

            try
            {
                print1   =new PrintCENET.PrintCE();
            }
            catch(Exception ex)
            {
                MessageBox.Show("Ошибка инициализации библиотеки печати.\nПерезапустите программу.\nЕсли программа сохранится, обратитесь в LansaFen.\n" + ex.Message, "Ошибка");
                return;
            }
            // Init runs before any property is set. Every later return in this method calls UnInit
            // first.
            print1.Init(RegKey);

            print1.Language = 1;
            // From here on, every coordinate, width, yPos step and font size is in points. Margins
            // are converted explicitly from mm/cm.
            print1.MeasureUnit = PrintCENET.MeasureUnit.kPoints;
            print1.PDFFile = FolderName + FileName;

            if (silent)
            {
                // Silent setup takes a filled PrintInfo struct instead of a dialog. The field
                // values are passed through unchanged.
                PrintCENET.PrintInfo pi = default(PrintCENET.PrintInfo);
                pi.printer = 9;
                pi.port = 9;
                pi.portrait = true;

                pi.color_mode = 2;
                pi.draft_mode = false;
                pi.paper = 0;
                pi.paper_width = 0;
                pi.paper_height = 0;
                pi.start_page = pi.end_page = -1;
                x = 30;
                y = 25;

                // The "FilePath" value is written under the current user's hive before
                // SilentPrintSetup. Registry.SetValue creates the key if it is missing.
                string appKey = @"HKEY_CURRENT_USER\Software\IneSoft\PrintCE";
                Microsoft.Win32.Registry.SetValue(appKey, "FilePath", "\\Silent.pdf");

                // If silent setup fails, the library is released and the method returns without
                // drawing anything.
                if (!print1.SilentPrintSetup(Handle, pi))
                {
                    print1.UnInit();
                    
                    print1.UnInit();
                    MessageBox.Show("SilentPrintSetup failed !", "Error");
                    return;
                }
                print1.SilentMode = false;  

            }
            else
            {
                // If the dialog is cancelled or fails, SetupDlg returns false and nothing is
                // drawn.
                if (!print1.SetupDlg(Handle))
                {
                    print1.UnInit();
                    return;
                }
            }

            // The cast truncates: 7.5 becomes 7, plus 2 gives a 9-point line step used for every
            // advance in the formatted layout.
            int interv =  ((int)FontSize + 2);
            string str = string.Empty;

            // объект для печати результата поиска
            MarkRequest mr = new MarkRequest(Program.db.getCheck(CheckId));

            // mr holds the check loaded by id. The formatted layout requires mr.Mark; when it is
            // null, PrintControl runs and prints a "not found" line instead.
            bool printFormatedReport = false;
            // The layout question is asked only in the interactive mode and only for pages wider
            // than 400 points. Silent output uses the formatted layout. Either needs the
            // registry's answer.
            if (!silent && mr.Mark != null && print1.PageWidth > 400)
                if (MessageBox.Show("Печатать протокол как на сайте?", "Тип протокола", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                    printFormatedReport = true;

            // That layout is the registry's answer laid out, so without an answer the other is printed.
            if ((silent || printFormatedReport) && mr.Mark != null)
            {
                // Only pages wider than 400 points get the narrow 10 mm side margins. A silent
                // print on a narrower page keeps 30/25 mm. The interactive formatted layout always
                // lands here, because it is offered only above 400 points.
                if (print1.PageWidth > 400)
                {
                    x = 10;
                    y = 10;
                }
                // RightMargin takes y, the second side margin. Top and bottom are fixed at 1 cm
                // each.
                print1.LeftMargin = print1.ConvertValue(x, PrintCENET.MeasureUnit.kMillimeters, PrintCENET.MeasureUnit.kPoints);
                print1.RightMargin = print1.ConvertValue(y, PrintCENET.MeasureUnit.kMillimeters, PrintCENET.MeasureUnit.kPoints);
                print1.TopMargin = print1.ConvertValue(1, PrintCENET.MeasureUnit.kCentimeters, PrintCENET.MeasureUnit.kPoints);
                print1.BottomMargin = print1.ConvertValue(1, PrintCENET.MeasureUnit.kCentimeters, PrintCENET.MeasureUnit.kPoints);

                // StartDoc and StartPage must come before the first draw. The photo page later
                // calls only StartPage inside the same document.
                print1.StartDoc();
                print1.StartPage();
                print1.FontSize = FontSize;

                print1.LineColor = Color.Black;
                print1.LineWidth = 1;
                // pageWidth is read after the margins are set, so column fractions split the
                // printable width. 0.7 + 0.3 fills it exactly.
                double pageWidth = print1.PageWidth;
                // Titles use the base size plus one, in bold and centred. The decrement, bold off
                // and left align after them restore the body style for the tables.
                print1.FontSize++;
                print1.FontBold = true;
                print1.TextHorAlign = PrintCENET.TextHorAlign.hCenter;
                // Each title gets a flow box interv + 2 = 11 points high. yPos then moves by 18
                // points.
                print1.DrawTextFlow("ЕДИНАЯ ГОСУДАРСТВЕННАЯ АВТОМАТИЗИРОВАННАЯ ИНФОРМАЦИОННАЯ СИСТЕМА", 0, yPos, pageWidth, interv + 2);
                yPos += interv * 2;
                print1.DrawTextFlow("ПРОТОКОЛ ЗАПРОСА", 0, yPos, pageWidth, interv + 2);
                yPos += interv * 2;
                print1.FontSize--;
                print1.FontBold = false;
                print1.TextHorAlign = PrintCENET.TextHorAlign.hLeft;
                // TextTable.Print draws the rows starting at the given y and returns the y below
                // them, which becomes the new yPos.
                TextTable tt = new TextTable(0, yPos, pageWidth);
                tt.Columns.Add(new TextColumn(pageWidth * 0.7));
                tt.Columns.Add(new TextColumn(pageWidth * 0.3));
                tt.AddRow(new string[] { "Дата", mr.ResultDate.ToString("dd.MM.yyyy") });
                tt.AddRow(new string[] { "Время", mr.ResultDate.ToString("HH:mm:ss") });
                tt.AddRow(new string[] { "Наименование организации, осуществившей запрос", Org.ShortName });
                yPos = tt.Print(print1);
                yPos += interv;
                print1.FontSize++;
                print1.TextHorAlign = PrintCENET.TextHorAlign.hCenter;
                print1.FontBold = true;
                print1.DrawTextFlow("ФЕДЕРАЛЬНАЯ СПЕЦИАЛЬНАЯ/АКЦИЗНАЯ МАРКА", 0, yPos, pageWidth, interv + 2);
                yPos += interv * 2;
                print1.FontSize--;
                print1.FontBold = false;
                print1.TextHorAlign = PrintCENET.TextHorAlign.hLeft;

                // The comparison rows that slice the DataMatrix are shown only when a DataMatrix
                // was scanned that is long enough to hold the series and number.
                bool DMvalid = mr.DM != null && mr.DM.Length >= 7 + (mr.DM.StartsWith("1") ? 9 : 8);
                // Three columns of 12%, 77% and 11% hold the label, the value from the mark record
                // and the match verdict.
                tt = new TextTable(0, yPos, pageWidth);
                tt.Columns.Add(new TextColumn(pageWidth * 0.12));
                tt.Columns.Add(new TextColumn(pageWidth * 0.77));
                tt.Columns.Add(new TextColumn(pageWidth * 0.11));

                if (DMvalid)
                {
                    // The type matches when the DataMatrix begins with the text of gzcode. For
                    // example, gzcode 101 matches a DataMatrix starting "101".
                    tt.AddRow(new string[] { "Тип марки", mr.Mark.Тип_марки, mr.DM.StartsWith(mr.Mark.gzcode.ToString()) ? "Совпадает" : "Не совпадает" });
                    str = mr.DM.Substring(4, 3);
                    tt.AddRow(new string[] { "Серия марки", mr.Mark.Серия, mr.Mark.Серия == str ? "Совпадает" : "Не совпадает" });
                    // DataMatrix layout as read here: characters 4-6 are the series, and the
                    // number starts at index 7. It is 9 characters long when the code starts with
                    // "1" and 8 otherwise, so the string needs at least 16 or 15 characters.
                    str = mr.DM.Substring(7, mr.DM.StartsWith("1")? 9 : 8); // так как в первом сиволе Страна = 0, а не Китай, то серия длиннее на 1 и номер начинается с 2
                    tt.AddRow(new string[] { "Номер марки", mr.Mark.Номер, mr.Mark.Номер == str ? "Совпадает" : "Не совпадает" });

                }
                // Here the barcode verdict depends only on whether Mark.Штрихкод is empty. The
                // scanned Pdf417 is shown but not compared.
                tt.AddRow(new string[] { "Штрихкод", mr.Pdf417, string.IsNullOrEmpty(mr.Mark.Штрихкод) ? "Совпадает" : "Не совпадает" });
                
                yPos = tt.Print(print1);
                yPos += interv;
                // The half-point increase applies only to the first heading line. Bold stays on
                // through the second line until it is turned off before the table.
                print1.FontSize += 0.5;
                print1.FontBold = true;
                print1.DrawAlignedText("ИНФОРМАЦИЯ ОБ АЛКОГОЛЬНОЙ ПРОДУКЦИИ,", print1.PageWidth / 2, yPos, PrintCENET.TextHorAlign.hCenter, PrintCENET.TextVertAlign.vTop);
                yPos += interv;
                print1.FontSize -= 0.5;
                print1.DrawAlignedText("оклееной федеральной специальной/акцизной маркой зафиксированная в ЕГАИС", print1.PageWidth / 2, yPos, PrintCENET.TextHorAlign.hCenter, PrintCENET.TextVertAlign.vTop);
                yPos += interv * 2;
                print1.FontBold = false;
                // Four columns of 4%, 30%, 57% and 9% add up to the full page width.
                tt = new TextTable(0, yPos, pageWidth);
                tt.Columns.Add(new TextColumn(pageWidth * 0.04));
                tt.Columns.Add(new TextColumn(pageWidth * 0.30));
                tt.Columns.Add(new TextColumn(pageWidth * 0.57));
                tt.Columns.Add(new TextColumn(pageWidth * 0.09));
                tt.Columns[0].TextHorizonalAlign = PrintCENET.TextHorAlign.hCenter;
                // Rows with three cells use AddMerge(3, 4) and section rows with one cell use
                // AddMerge(1, 4), so the last given cell spans to the fourth column. Only the
                // type, series, number and barcode rows in section 4 fill the verdict column.
                TextRow tr = tt.AddRow(new string[] { "№ п/п", "Наименование сведений", "Показатель" });
                tr.AddMerge(3, 4);
                tr.Columns[1].TextHorizonalAlign = PrintCENET.TextHorAlign.hCenter;
                tr.Columns[1].TextVerticalAlign = PrintCENET.TextVertAlign.vCenter;
                tr.Columns [2].TextHorizonalAlign = PrintCENET.TextHorAlign.hCenter;
                tr.Columns [2].TextVerticalAlign = PrintCENET.TextVertAlign.vCenter;
                tt.AddRow(new string[] { "1. ОБЩАЯ ИНФОРМАЦИЯ" }).AddMerge(1, 4);
                tt.AddRow(new string[] { "1.1", "организация, получившая марку", mr.Mark.Организация }).AddMerge(3, 4);
                tt.AddRow(new string[] { "1.2", "регион организации, получившей марку", mr.Mark.Регион }).AddMerge(3, 4);
                tt.AddRow(new string[] { "1.3", "ИНН/КПП организации, получившей марку", string.Format("{0}/{1}", mr.Mark.ИНН,mr.Mark.КПП) }).AddMerge(3, 4);
                tt.AddRow(new string[] { "2. СВЕДЕНИЯ ИЗ КОНТРОЛЬНО-УЧЕТНОЙ ИНФОРМАЦИИ" }).AddMerge(1, 4);
                tt.AddRow(new string[] { "2.1", "№ заявки на штрихкодирование (нанесение контрольно учетной информации (КУИ)", mr.Mark.Номер_заявки }).AddMerge(3, 4);
                tt.AddRow(new string[] { "2.2", "Дата нанесения КУИ на марку", mr.Mark.Дата_печати.ToShortDateString() }).AddMerge(3, 4);
                tt.AddRow(new string[] { "2.3", "Наименование алкогольной продукции", mr.Mark.Продукция }).AddMerge(3, 4);
                // Three decimals are always printed, so a strength of 40 shows as 40.000, with the
                // current culture's decimal separator.
                tt.AddRow(new string[] { "2.4", "Содержание спирта в продукции (%)", mr.Mark.крепость.ToString("0.000") }).AddMerge(3, 4);
                tt.AddRow(new string[] { "2.5", "Емкость потребительской тары", mr.Mark.Емкость.ToString() }).AddMerge(3, 4);
                tt.AddRow(new string[] { "2.6", "Производитель продукции", mr.Mark.Производитель }).AddMerge(3, 4);
                tt.AddRow(new string[] { "2.7", "Страна производителя продукции", mr.Mark.Страна }).AddMerge(3, 4);
                tt.AddRow(new string[] { "2.8", "Организация, производившая нанесение КУИ", mr.Mark.Печатал }).AddMerge(3, 4);
                tt.AddRow(new string[] { "2.9", "Код вида продукции", mr.Mark.вид_продукции.ToString() }).AddMerge(3, 4);
                tt.AddRow(new string[] { "3. СВЕДЕНИЯ О БРАКЕ" }).AddMerge(1, 4);
                tt.AddRow(new string[] { "3.1", "№ Акта о браке федеральной специальной/акцизной марки", mr.Mark.Номер_акта_о_браке }).AddMerge(3, 4);
                // A date with zero ticks is the default DateTime, shown as "--" instead of the
                // year-one date.
                tt.AddRow(new string[] { "3.2", "Дата акта о браке", mr.Mark.Дата_акта.Ticks == 0? "--" : mr.Mark.Дата_акта.ToShortDateString() }).AddMerge(3, 4);
                tt.AddRow(new string[] { "3.3", "Тип брака", mr.Mark.Причина_списания }).AddMerge(3, 4);
                tt.AddRow(new string[] { "4. СВЕРКА СО ШТРИХКОДОМ" }).AddMerge(1, 4);
                // bool.Parse accepts only "True" or "False" (any case, surrounding whitespace
                // ignored). Other text or null throws, and nothing here catches it.
                tt.AddRow(new string[] { "4.1", "Тип марки", mr.Mark.Тип_марки, bool.Parse(mr.Mark.mark_type_valid) ? "Совпадает" : "Не совпадает" });
                // The series and number rows slice the DataMatrix, so they too need one.
                if (DMvalid)
                {
                    str = mr.DM.Substring(4, 3);
                    tt.AddRow(new string[] { "4.2", "Серия марки", mr.Mark.Серия, mr.Mark.Серия == str ? "Совпадает" : "Не совпадает" });
                    str = mr.DM.Substring(7, mr.DM.StartsWith("1") ? 9 : 8); // так как в первом сиволе Страна = 0, а не Китай, то серия длиннее на 1 и номер начинается с 2
                    tt.AddRow(new string[] { "4.3", "Номер марки", mr.Mark.Номер, mr.Mark.Номер == str ? "Совпадает" : "Не совпадает" });
                }
                // When Mark.Штрихкод is empty, the scanned Pdf417 is shown with "Совпадает".
                // Otherwise the record's barcode is shown with "Не совпадает".
                tt.AddRow(new string[] { "4.4", "Штрих код", string.IsNullOrEmpty(mr.Mark.Штрихкод) ? mr.Pdf417 : mr.Mark.Штрихкод, string.IsNullOrEmpty(mr.Mark.Штрихкод) ? "Совпадает" : "Не совпадает" });
                yPos = tt.Print(print1);
                yPos += interv;
                yPos = PrintTextLine(print1, yPos, interv, "Результат проверки детектором спецзащиты: ", GetDetectorRes(SecurPar));
                yPos += interv * 3;
                print1.FontBold = true;

                string footText = "Сервис позволяет проверить факт фиксации информации в системе ЕГАИС. Подлинность федеральной специальной марки возможно определить специализированными приборами, рекомендованными ФГУП \"Гознак\"";
                // The footer height is measured at the current bold size for the full width, so
                // the flow box fits the wrapped text before yPos moves past it.
                double footTextHeight = print1.GetTextFlowHeight(footText, pageWidth);
                print1.TextHorAlign = PrintCENET.TextHorAlign.hCenter;
                print1.DrawTextFlow(footText, 0, yPos, pageWidth, footTextHeight);
                yPos += footTextHeight + interv;
                print1.TextHorAlign = PrintCENET.TextHorAlign.hLeft;
                yPos += 100;

                // With photos on, a second page repeats the header and the DataMatrix comparison,
                // then adds the two photos. yPos restarts at 0 on that page.
                if (BL.AppSettings.PrintPhoto)
                {
                    // The photo width in inches. PrintImage scales the height to keep the
                    // picture's aspect ratio.
                    double imgSize = 4.75;
                    print1.StartPage();
                    yPos = 0;
                    print1.FontSize++;
                    print1.FontBold = true;
                    print1.TextHorAlign = PrintCENET.TextHorAlign.hCenter;
                    print1.DrawTextFlow("ЕДИНАЯ ГОСУДАРСТВЕННАЯ АВТОМАТИЗИРОВАННАЯ ИНФОРМАЦИОННАЯ СИСТЕМА", 0, yPos, pageWidth, interv + 2);
                    yPos += interv * 2;
                    print1.DrawTextFlow("ФОТОГРАФИИ К ПРОТОКОЛУ ЗАПРОСА", 0, yPos, pageWidth, interv + 2);
                    yPos += interv * 2;
                    print1.FontSize--;
                    print1.FontBold = false;
                    print1.TextHorAlign = PrintCENET.TextHorAlign.hLeft;
                    tt = new TextTable(0, yPos, pageWidth);
                    tt.Columns.Add(new TextColumn(pageWidth * 0.7));
                    tt.Columns.Add(new TextColumn(pageWidth * 0.3));
                    tt.AddRow(new string[] { "Дата", mr.ResultDate.ToString("dd.MM.yyyy") });
                    tt.AddRow(new string[] { "Время", mr.ResultDate.ToString("HH:mm:ss") });
                    tt.AddRow(new string[] { "Наименование организации, осуществившей запрос", Org.ShortName });
                    yPos = tt.Print(print1);
                    yPos += interv;
                    print1.FontSize++;
                    print1.TextHorAlign = PrintCENET.TextHorAlign.hCenter;
                    print1.FontBold = true;
                    print1.DrawTextFlow("ФЕДЕРАЛЬНАЯ СПЕЦИАЛЬНАЯ/АКЦИЗНАЯ МАРКА", 0, yPos, pageWidth, interv + 2);
                    yPos += interv * 2;
                    print1.FontSize--;
                    print1.FontBold = false;
                    print1.TextHorAlign = PrintCENET.TextHorAlign.hLeft;

                    tt = new TextTable(0, yPos, pageWidth);
                    tt.Columns.Add(new TextColumn(pageWidth * 0.12));
                    tt.Columns.Add(new TextColumn(pageWidth * 0.77));
                    tt.Columns.Add(new TextColumn(pageWidth * 0.11));

                    if (DMvalid)
                    {
                        tt.AddRow(new string[] { "Тип марки", mr.Mark.Тип_марки, mr.DM.StartsWith(mr.Mark.gzcode.ToString()) ? "Совпадает" : "Не совпадает" });
                        str = mr.DM.Substring(4, 3);
                        tt.AddRow(new string[] { "Серия марки", mr.Mark.Серия, mr.Mark.Серия == str ? "Совпадает" : "Не совпадает" });
                        str = mr.DM.Substring(7, mr.DM.StartsWith("1") ? 9 : 8); // так как в первом сиволе Страна = 0, а не Китай, то серия длиннее на 1 и номер начинается с 2
                        tt.AddRow(new string[] { "Номер марки", mr.Mark.Номер, mr.Mark.Номер == str ? "Совпадает" : "Не совпадает" });
                    }
                    tt.AddRow(new string[] { "Штрихкод", mr.Pdf417, string.IsNullOrEmpty(mr.Mark.Штрихкод) ? "Совпадает" : "Не совпадает" });
                    
                    yPos = tt.Print(print1);
                    yPos += interv * 2;

                    // A missing or unreadable file makes PrintImage skip that photo and return the
                    // position unchanged.
                    yPos = PrintImage("Фото этикетки", storePath + string.Format("/Capture_{0}_front.jpg", mr.CheckId), print1, yPos, interv, imgSize);
                    // The first Bitmap has already been disposed by PrintImage. Collecting and
                    // pumping window messages before loading the second one frees its memory and
                    // keeps the UI responsive.
                    GC.Collect();
                    Application.DoEvents();
                    yPos = PrintImage("Фото марки", storePath + string.Format("/Capture_{0}_mark.jpg", mr.CheckId), print1, yPos, interv, imgSize);
                }
            }
            else
            {
                // PrintControl sets its own margins and calls StartDoc and StartPage itself. It
                // leaves EndDoc to the code below.
                PrintControl(mr, print1, SecurPar);
            }

            // Both layouts end here. EndDoc closes the document, then UnInit releases the library.
            print1.EndDoc();
            print1.UnInit();

            // In silent mode, the full path of the written PDF is shown to the user.
            if (silent)
                MessageBox.Show(FolderName + FileName, "Имя файла");

            #endregion
        }

        // Отрисовка таблицы
        private static void drawTable(double x, double y, double width, int rows, int rowInterval, double[] colPos, PrintCENET.PrintCE print)
        {
            // width is used as the right edge, not an offset from x. Example: y 50, rowInterval
            // 10, rows 3 draws a frame down to 80 with inner rule lines at 60 and 70. Each colPos
            // value adds a full-height vertical line.
            print.DrawRect(x, y, width, y + rowInterval * rows);
            for (int i = 1; i < rows; i++)
            {
                double yy = y + rowInterval * i;
                print.DrawLine(x, yy, width, yy);
            }

            foreach (double colPosition in colPos)
            {
                print.DrawLine(colPosition, y, colPosition, y + rowInterval * rows);
            }

        }
        #endregion

        #region PrintControl
        /// <summary>
        /// печать результата поиска
        /// </summary>
        /// <param name="mr"></param>
        public static void PrintControl(MarkRequest mr, PrintCENET.PrintCE print1, int SecurPar)
        {
            // The compact layout starts from a PrintCE that is set up but not yet started. It uses
            // its own font size 8 and 12-point line step, with 0 mm side margins and 1 cm top and
            // bottom.
            string storePath = AllaRia2.Infrastructure.StartProc.GetStoragePath() + "/AllaRiaPhoto";

            string imei = Program.Info.GetIMEI();
            double FontSize = 8;   // размер шрифта
            int x = 0;   // отступы
            int y = 0;
            double yPos = 0;     // позиция поля для печати
            int interv = 12;     // межстрочный интервал


            print1.LeftMargin = print1.ConvertValue(x, PrintCENET.MeasureUnit.kMillimeters, PrintCENET.MeasureUnit.kPoints);
            print1.RightMargin = print1.ConvertValue(y, PrintCENET.MeasureUnit.kMillimeters, PrintCENET.MeasureUnit.kPoints);
            print1.TopMargin = print1.ConvertValue(1, PrintCENET.MeasureUnit.kCentimeters, PrintCENET.MeasureUnit.kPoints);
            print1.BottomMargin = print1.ConvertValue(1, PrintCENET.MeasureUnit.kCentimeters, PrintCENET.MeasureUnit.kPoints);

            print1.StartDoc();
            print1.StartPage();
            print1.FontSize = FontSize;

            print1.DrawAlignedText("ПРИЛОЖЕНИЕ К ПРОТОКОЛУ ПРОВЕРКИ № ___________", print1.PageWidth / 2, yPos, PrintCENET.TextHorAlign.hCenter, PrintCENET.TextVertAlign.vTop);
            yPos += interv;

            // Substring(11) needs an IMEI of at least 11 characters. A 15-character IMEI leaves
            // its last four.
            string H2 = string.Format("{0} | {1} | {2}", Program.ti.Fio, DateTime.Now.ToString(), imei.Substring(11));
            print1.DrawAlignedText(H2, print1.PageWidth / 2, yPos, PrintCENET.TextHorAlign.hCenter, PrintCENET.TextVertAlign.vTop);
            yPos += interv;
            // The measured height of a sample word serves as a one-line gap at the current font.
            yPos += print1.GetTextHeight("header");

            if (Program.CheckedOrg != null)
            {
                // The multi-line helper advances by the measured flow height only, without adding
                // interv.
                yPos = PrintTextMultiLine(string.Format("Проверяемая организация: {0}",Program.CheckedOrg.ShortName), print1, 0, yPos, interv);
                yPos = PrintTextLine(print1, yPos, interv, string.Format("ИНН/КПП: {0}/{1}",Program.CheckedOrg.INN, Program.CheckedOrg.KPP));
            }

            yPos += print1.GetTextHeight("header");
            print1.LineColor = Color.Black;
            print1.LineWidth = 1;
            print1.DrawLine(0, yPos, print1.PageWidth, yPos);
            yPos += 2;

            print1.DrawText(string.Format("Запрос № {0} от {1}", mr.CheckId, mr.CheckDate.ToString("dd.MM.yyyy HH:mm:ss")), 0, yPos);
            yPos += interv;

            print1.DrawText("Операция: Сканирование", 0, yPos);
            yPos += interv;
            
            string str = "";

            print1.DrawText("PDF417", 0, yPos);
            yPos += interv;
            print1.FontBold = true;
            // The PDF417 text can be long, so it is flowed in bold across as many lines as it
            // needs.
            yPos = PrintTextMultiLine(mr.Pdf417, print1, 0, yPos, interv);
            print1.FontBold = false;

            double width = 0;
            yPos += interv;
            str = "DataMatrix ";
            print1.DrawText(str, width, yPos);
            // The DataMatrix value starts right after the label's measured width, on the same
            // line.
            width += print1.GetTextWidth(str);
            print1.FontBold = true;
            print1.DrawText(mr.DM, width, yPos);
            print1.FontBold = false;
            
            yPos += interv;
            print1.LineColor = Color.Black;
            print1.LineWidth = 1;
            print1.DrawLine(0, yPos, print1.PageWidth, yPos);
            yPos += 2;
            // The answer time and its rule line appear only when the check status is Получен.
            if (mr.Status == DBWork.checkStatus.Получен)
            {
                print1.DrawText(string.Format("Ответ получен: {0}", mr.ResultDate.ToString("dd.MM.yyyy HH:mm:ss")), 0, yPos);
                yPos += interv;
                print1.LineColor = Color.Black;
                print1.LineWidth = 1;
                print1.DrawLine(0, yPos, print1.PageWidth, yPos);
                yPos += 2;
            }


            if (mr.Mark != null)
            {
                print1.FontSize = 16;
                print1.FontBold = true;
                // The number is zero-padded to 9 digits when the country is "россия" (any case)
                // and to 8 otherwise, so "12345" becomes "000012345". It is centred on the left
                // quarter, while the mark type flows from the page middle.
                print1.DrawAlignedText(string.Format("{0} {1}", mr.Mark.Серия, mr.Mark.Номер.PadLeft((mr.Mark.Страна.ToLower() == "россия"? 9 : 8),'0')), print1.PageWidth / 4 - 5, yPos, PrintCENET.TextHorAlign.hCenter, PrintCENET.TextVertAlign.vTop);
                print1.FontBold = false;
                print1.FontSize = FontSize;
                yPos = PrintTextMultiLine(mr.Mark.Тип_марки, print1, print1.PageWidth / 2, yPos, interv);
                yPos += interv * 2;
                print1.LineColor = Color.Black;
                print1.LineWidth = 1;
                print1.DrawLine(0, yPos, print1.PageWidth, yPos);
                yPos += 2;

                yPos = PrintTextLine(print1, yPos, interv, "Марка выдана: ", mr.Mark.Организация);
                yPos = PrintTextLine(print1, yPos, interv, "ИНН/КПП: ", string.Format(" {0}/{1}", mr.Mark.ИНН, mr.Mark.КПП));

                print1.LineColor = Color.Black;
                print1.LineWidth = 1;
                print1.DrawLine(0, yPos, print1.PageWidth, yPos);
                yPos += 2;

                yPos = PrintTextLine(print1, yPos, interv, "Номер заявки на штрихкодирование: ", mr.Mark.Номер_заявки);
                yPos = PrintTextLine(print1, yPos, interv, "Дата нанесения информации на марку: ", mr.Mark.Дата_печати.ToString("dd.MM.yyyy"));
                yPos = PrintTextLine(print1, yPos, interv, "Код вида алкогольной продукции: ", mr.Mark.вид_продукции.ToString());
                yPos = PrintTextLine(print1, yPos, interv, "Наименование алкогольной продукции:");
                print1.FontBold = true;
                print1.FontSize = 12;
                // The format order is name, strength, volume, so a product gives "Name, 40%,
                // 0.5л." The "#0.###" pattern drops trailing zeros.
                yPos = PrintTextMultiLine(string.Format("{0}, {2}%, {1}л.", mr.Mark.Продукция, mr.Mark.Емкость.ToString("#0.###"), mr.Mark.крепость.ToString("#0.###")), print1, 0, yPos, 15);
                print1.FontSize = FontSize;
                print1.FontBold = false;
                yPos += 4;
                yPos = PrintTextLine(print1, yPos, interv, "Производитель: ", mr.Mark.Производитель);
                // Neither result is stored, so the region sits on the same line, 10 points after
                // the country text. A single interv then advances past both.
                PrintTextLine(print1, yPos, interv, "Страна происхождения: ", mr.Mark.Страна);
                if (mr.Mark.Страна.ToLower() == "россия")
                    PrintTextLine(print1, print1.GetTextWidth(string.Format("{0} {1}", "Страна происхождения: ", mr.Mark.Страна)) + 10, yPos, interv, "Регион: ", mr.Mark.Регион);
                yPos += interv;
                yPos = PrintTextLine(print1, yPos, interv, "Организация, производившая штрихкодирование:");
                print1.FontBold = true;
                yPos = PrintTextLine(print1, yPos, interv, mr.Mark.Печатал);
                print1.FontBold = false;

                print1.LineColor = Color.Black;
                print1.LineWidth = 1;
                print1.DrawLine(0, yPos, print1.PageWidth, yPos);
                yPos += 2;

                // "--" in the defect-act number means no defect record. Both branches then advance
                // four line steps, so the section keeps the same height.
                yPos = PrintTextLine(print1, yPos, interv, string.Format("Информация о браке: {0}", mr.Mark.Номер_акта_о_браке == "--" ? "не найдена" : ""));
                if (mr.Mark.Номер_акта_о_браке != "--")
                { 
                    yPos = PrintTextLine(print1, yPos, interv, "Номер акта об браке: ", mr.Mark.Номер_акта_о_браке);
                    yPos = PrintTextLine(print1, yPos, interv, "Дата акта о браке: ", mr.Mark.Дата_акта.ToShortDateString());
                    yPos = PrintTextLine(print1, yPos, interv, "Причина списания: ", mr.Mark.Причина_списания);
                    yPos += interv;
                }
                else
                    yPos += interv * 4;
            }
            else 
            {
                // With no mark record, one bold line replaces the whole mark section, and a fixed
                // 32 points are skipped after it.
                print1.FontSize = 12;
                print1.FontBold = true;
                print1.DrawAlignedText("ИНФОРМАЦИЯ О МАРКЕ НЕ НАЙДЕНА", print1.PageWidth / 2, yPos, PrintCENET.TextHorAlign.hCenter, PrintCENET.TextVertAlign.vTop);
                print1.FontBold = false;
                print1.FontSize = FontSize;
                yPos += 32;
            }

            print1.LineColor = Color.Black;
            print1.LineWidth = 1;
            print1.DrawLine(0, yPos, print1.PageWidth, yPos);
            yPos += 2;

            // Photos here are 3.75 inches wide, smaller than the 4.75 inches of the formatted
            // photo page.
            float imgSize = 3.75F;

            yPos = PrintImage("Фото этикетки", storePath + string.Format("/Capture_{0}_front.jpg", mr.CheckId), print1, yPos, interv, imgSize);
            GC.Collect();
            Application.DoEvents();
            yPos = PrintImage("Фото марки", storePath + string.Format("/Capture_{0}_mark.jpg", mr.CheckId), print1, yPos, interv, imgSize);

            yPos += interv;
            yPos = PrintTextLine(print1, yPos, interv, "Результат проверки детектором спецзащиты: ", GetDetectorRes(SecurPar));
            // The && checks short-circuit, so null fields are never dereferenced. "1" or "true"
            // (any case) prints "Прошла", any other value prints "Ошибка", and a missing value
            // prints "Не проводилась".
            yPos = PrintTextLine(print1, yPos, interv, "Проверка контрольной суммы марки: ", mr.ResultCount == 0 || mr.Mark == null || mr.Mark.Валидность_контрольной_суммы == null ? "Не проводилась" : mr.Mark.Валидность_контрольной_суммы == "1" || mr.Mark.Валидность_контрольной_суммы.ToLower() == "true" ? "Прошла" : "Ошибка" );

            // The header line is always present, so whether the box is drawn depends on the three
            // flags below, not on the message text.
            string errMsg = "Данные на марке не соответствуют данным штрихкода:\n";
            // Each check counts as passed when Mark is null or no DataMatrix was scanned, so the
            // error box below only appears for a mark found in the registry and a DataMatrix to
            // compare it with. One too short for the series and number is a mismatch.
            bool noDM = string.IsNullOrEmpty(mr.DM);
            // Example: "1" followed by 14 characters is 15 long, one short of the 16 needed, so
            // shortDM is true. An empty DataMatrix counts as absent, not short.
            bool shortDM = !noDM && mr.DM.Length < 7 + (mr.DM.StartsWith("1") ? 9 : 8);
            bool typeOk = mr.Mark == null || noDM || mr.DM.StartsWith(mr.Mark.gzcode.ToString());
            if (!typeOk)
                errMsg += string.Format("Тип марки (DM){0} не соответствует (PDF){1}\n", shortDM ? mr.DM : mr.DM.Substring(0, 3), mr.Mark.gzcode);
            // && binds tighter than ||, so a short DataMatrix fails the series check whenever a
            // mark record and a DataMatrix are both present.
            bool seriesOk = mr.Mark == null || noDM || !shortDM && mr.Mark.Серия == mr.DM.Substring(4, 3);
            if (!seriesOk)
                errMsg += string.Format("Серия марки (DM){0} не соответствует (PDF){1}\n", shortDM ? mr.DM : mr.DM.Substring(4, 3),mr.Mark.Серия);
            bool numOk = mr.Mark == null || noDM || !shortDM && mr.Mark.Номер == mr.DM.Substring(7, mr.DM.StartsWith("1") ? 9 : 8);
            if (!numOk)
                errMsg += string.Format("Номер марки (DM){0} не соответствует (PDF){1}\n", shortDM ? mr.DM : mr.DM.Substring(7,mr.DM.StartsWith("1") ? 9 : 8),mr.Mark.Номер);
            // This barcode line alone does not open the box. Only a failed type, series or number
            // check does.
            if (mr.Mark != null && !string.IsNullOrEmpty(mr.Mark.Штрихкод))
                errMsg += "Штрих код не верен \n";

            // Any false flag requires mr.Mark to be non-null, so reading Mark.Штрихкод inside this
            // block is reached only with a record.
            if(!typeOk || !seriesOk || !numOk)
            {
                string marksVal = string.Format("{0}\n{1}",mr.Pdf417,mr.Mark.Штрихкод);
                double errHeight = print1.GetTextFlowHeight(errMsg, print1.PageWidth - 4);
                if(errMsg.Contains("Штрих код"))
                {
                    // The barcode values are measured and drawn at the same half-point smaller
                    // size, and the size is restored each time.
                    print1.FontSize -= 0.5;
                    errHeight += print1.GetTextFlowHeight(marksVal, print1.PageWidth - 4); 
                    print1.FontSize += 0.5;
                }
                print1.LineWidth = 2;
                // The frame is drawn at line width 2 before its text. Line width returns to 1
                // below.
                print1.DrawRect(0, yPos, print1.PageWidth, yPos + errHeight + 4);
                yPos = PrintTextMultiLine(errMsg,print1,4, yPos + 2, interv, print1.PageWidth - 8) ;
                if(errMsg.Contains("Штрих код"))
                {
                    print1.FontSize -= 0.5;
                    yPos = PrintTextMultiLine(marksVal,print1,4, yPos, interv, print1.PageWidth - 8);
                    print1.FontSize += 0.5; 
                }
                yPos += 4;
            }

            print1.LineColor = Color.Black;
            print1.LineWidth = 1;
            print1.DrawLine(0, yPos, print1.PageWidth, yPos);
            yPos += 2;

            yPos = PrintTextLine(print1, yPos, interv, "Подписи сторон:");
            // The two-line form is kept only when it exceeds 68 characters. Shorter names print on
            // one line after "Сотрудник … : ".
            string headText1 = string.Format("Сотрудник {0}:\n{1}", Program.ti.OrgName, Program.ti.Fio).Length > 68 ?
                                string.Format("Сотрудник {0}:\n{1}", Program.ti.OrgName, Program.ti.Fio) : string.Format("Сотрудник {0}: {1}", Program.ti.OrgName, Program.ti.Fio);
            yPos = PrintTextLine(print1, yPos, interv, headText1);

            yPos += interv * 2;

            // Signature rules start 10 points in and run to the right edge. Each one follows two
            // blank line steps.
            print1.DrawLine(10, yPos, print1.PageWidth, yPos);

            yPos = PrintTextLine(print1, yPos, interv, "Представитель организации: ");

            yPos += interv * 2;
            print1.DrawLine(10, yPos, print1.PageWidth, yPos);

            yPos += interv * 2;

            print1.LineColor = Color.Black;
            print1.LineWidth = 1;
            print1.DrawLine(0, yPos, print1.PageWidth, yPos);
            yPos += 2;

            // The footer shows the full IMEI, while the header shows only its characters from
            // index 11. The returned position is not needed after this last line.
            string footText = string.Format("Отпечатано с терминала №{0} {1}", Program.Info.GetIMEI(), DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"));
            PrintTextMultiLine(footText, print1, 0, yPos, interv);
        }

        /// <summary>
        /// The pixel size is converted to points and scaled to imgSize inches wide, keeping the
        /// aspect ratio. For example, 640×480 px at 4.75 in gives 342 pt by 256.5 pt. Any exception
        /// is swallowed, and y is returned as far as it had advanced.
        /// </summary>
        private static double PrintImage(string title, string fileName, PrintCENET.PrintCE print1, double y, int interv, double imgSize)
        {

            try
            {
                using (Stream f = File.OpenRead(fileName))
                {
                    if (f != null)
                    {
                        using (Bitmap b = new Bitmap(f))
                        {
                            double imgHeight = print1.ConvertValue(b.Height, PrintCENET.MeasureUnit.kPixels, PrintCENET.MeasureUnit.kPoints);
                            double imgWidth = print1.ConvertValue(b.Width, PrintCENET.MeasureUnit.kPixels, PrintCENET.MeasureUnit.kPoints);

                            double imgZoomW = print1.ConvertValue(imgSize, PrintCENET.MeasureUnit.kInches, PrintCENET.MeasureUnit.kPoints);
                            double imgZoomH = imgZoomW / imgWidth * imgHeight;

                            // If the image would cross PageHeight, a new page is started and
                            // drawing resumes 20 points down. The title's own height is not part
                            // of this check.
                            if ((y + imgZoomH) > print1.PageHeight)
                            {
                                print1.StartPage();
                                y = 20;
                            }

                            y = PrintTextLine(print1, y, interv, title);
                            y += interv;

                            // The position advances by the image height plus 10 only when
                            // DrawBitmap reports success.
                            if (print1.DrawBitmap(b, 10, y, imgZoomW, 0f, true))
                                y += imgZoomH + 10;
                        }
                    }
                }
            }
            catch (Exception) { }

            return y;
        }

        /// <summary>
        /// Codes 0, 1 and 2 map to positive, negative and not performed. Any other code returns an
        /// empty string, so the printed line ends after its label.
        /// </summary>
        private static string GetDetectorRes(int SecurPar)
        {
            string res = string.Empty;
            switch (SecurPar)
            {
                case 0:
                    res = "Положительное";
                    break;
                case 1:
                    res = "Отрицательное";
                    break;
                case 2:
                    res = "Не проводилось";
                    break;
            }
            return res;
        }

        private static decimal dec(object value)
        {
            // A null value throws here before any conversion.
            string str = value.ToString();

            decimal dotsample = 123456.123m;
            // Formatting a sample decimal shows whether the current culture writes a comma. If so,
            // "12.5" becomes "12,5" and converts to 12.5 under that culture.
            if (dotsample.ToString().IndexOf(',') > 0)
                str = str.Replace('.', ',');

            return Convert.ToDecimal(str);
        }

        internal static double PrintTextMultiLine(string str, PrintCENET.PrintCE print1, double x, double y, int interv)
        {
         return PrintTextMultiLine(str, print1, x, y, interv, print1.PageWidth);
        }
        
        internal static double PrintTextMultiLine(string str, PrintCENET.PrintCE print1, double x, double y, int interv, double width)
        {
            // interv is not used. The text is inset 2 points left and 1 point down in a box 4
            // points narrower, and the method returns y plus the measured flow height.
            double height = print1.GetTextFlowHeight(str, width - 4);
            print1.DrawTextFlow(str, x + 2, y + 1, width - 4, height);
            return y + height;
        }

        private static double PrintTextLine(PrintCENET.PrintCE print1, double y, int interv, string str1)
        {
            return PrintTextLine(print1, 0, y, interv, str1);
        }

        private static double PrintTextLine(PrintCENET.PrintCE print1, double x, double y, int interv, string str1)
        {
            print1.DrawText(str1, x, y);
            y += interv;
            return y;
        }

        /// <summary>
        /// The label is drawn plain and the value bold right after the label's measured width. Bold
        /// is switched off again, and the position moves one interv down.
        /// </summary>
        private static double PrintTextLine(PrintCENET.PrintCE print1, double y, int interv, string str1, string str2)
        {
            print1.DrawText(str1, 0, y);
            double x = print1.GetTextWidth(str1);
            print1.FontBold = true;
            print1.DrawText(str2, x, y);
            print1.FontBold = false;
            y += interv;
            return y;
        }

        /// <summary>
        /// Same as the two-string overload, but starting at x, so a second label and value can
        /// share a line with earlier text.
        /// </summary>
        private static double PrintTextLine(PrintCENET.PrintCE print1, double x, double y, int interv, string str1, string str2)
        {
            print1.DrawText(str1, x, y);
            double offset = print1.GetTextWidth(str1);
            print1.FontBold = true;
            print1.DrawText(str2, x + offset, y);
            print1.FontBold = false;
            y += interv;
            return y;
        }

        /// <summary>
        /// Each "\n"-separated input line is cut into pieces of at most width characters at the
        /// last whitespace, and leading spaces of each continuation are skipped. For example, "aaa
        /// bbb ccc" at width 5 gives "aaa\nbbb\nccc\n". A width below 1 returns the text unchanged.
        /// </summary>
        public static string WordWrap(string text, int width)
        {
            int pos, next;
            StringBuilder sb = new StringBuilder();

            if (width < 1)
                return text;

            for (pos = 0; pos < text.Length; pos = next)
            {
                // eol marks the end of the current input line and next the start of the following
                // one. A final line without "\n" ends at the text's length.
                int eol = text.IndexOf(_newline, pos);
                if (eol == -1)
                    next = eol = text.Length;
                else
                    next = eol + _newline.Length;

                // An empty input line (eol == pos) emits a bare newline, so blank lines survive.
                if (eol > pos)
                {
                    do
                    {
                        int len = eol - pos;
                        if (len > width)
                            len = BreakLine(text, pos, width);
                        sb.Append(text, pos, len);
                        sb.Append(_newline);

                        pos += len;

                        // Whitespace at a break is dropped, so the next piece starts on a
                        // non-space character.
                        while (pos < eol && char.IsWhiteSpace(text[pos]))
                            ++pos;
                    }
                    while (eol > pos);
                }
                else sb.Append(_newline);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Tracing "aaa bbb ccc" at pos 0 with max 5: the backward scan stops at the space at index
        /// 3, steps back over it, and returns 3, so "aaa" is emitted without the space.
        /// </summary>
        public static int BreakLine(string text, int pos, int max)
        {
            // find last whitespace in line
            int i = max - 1;
            while (i >= 0 && !char.IsWhiteSpace(text[pos + i]))
                --i;
            if (i < 0)
                return max; // no whitespace found; break at maximum length
            // find start of whitespace
            while (i >= 0 && char.IsWhiteSpace(text[pos + i]))
                --i;
            // return length of text before whitespace
            return i + 1;
        }

        #endregion

    }
}
