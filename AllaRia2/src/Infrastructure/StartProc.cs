/*
 * Startup steps that each receive the Loading splash screen: folder checks, server reachability
 * with an offline choice, library and version downloads, the access check or registration, saving
 * terminal data, opening the database and resending pending checks. They share state through
 * Program's static fields (offline, Exit, NeedReboot, ti, vector, db, Info) and through the HKCU
 * key RegKey. That key keeps the registration vector and organization data so the program can
 * start offline. Service calls go through MCM_UpClient with the terminal's IMEI and
 * Tools.GetKey(), and plain downloads use Download. GetOfflineData and GoOnline read Program.db,
 * so ActivateDB must have run before them.
 */
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using AllaRia2.BL;
using AllaRia2.Hardware;
using AllaRia2.UI;

namespace AllaRia2.Infrastructure
{
    /// <summary>
    /// Шаги запуска программы и работа с регистрацией терминала.
    /// Регистрация хранится в реестре в ключе RegKey.
    /// </summary>
    public static class StartProc
    {
        /// <summary>
        /// The same key is used by AppSettings and is handed to Program.Info.RegKey, so print
        /// settings, registration and organization data all sit together under HKCU.
        /// </summary>
        internal const string RegKey = @"Software\AllaRia2";
        /// <summary>
        /// A device path with no drive letter. Downloaded libraries are written here, and
        /// CheckCorrect creates the folder when it is absent.
        /// </summary>
        private const string ScannerFolder = "\\Windows\\Scanner";

        /// <summary>
        /// Вектор ключа, выданный терминалу при регистрации (Base64); до регистрации пустая строка.
        /// </summary>
        public static string getVector()
        {
            // CreateSubKey opens the key or creates an empty one, so a first run returns the
            // empty-string default instead of failing.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RegKey))
            {
                return key.GetValue("vector", string.Empty).ToString();
            }
        }

        /// <summary>
        /// Проверяет наличие папок, в которые пишет программа, и создает недостающие.
        /// </summary>
        public static void CheckCorrect(Loading splash)
        {
            // GetStoragePath is resolved here, so the folder checked is the storage card when one
            // is present and the program directory otherwise.
            foreach (string folder in new string[] { GetStoragePath(), ScannerFolder })
            {
                if (!Directory.Exists(folder))
                {
                    splash.SetStatus("Создание папки " + folder);
                    Directory.CreateDirectory(folder);
                }
            }
        }

        public static void CheckInternet(Loading splash)
        {
            // A reachable server returns at once and leaves the mode flags untouched. Otherwise
            // the user picks offline work (Yes, the default button) or sets Program.Exit.
            if (ServiceAvailable())
                return;
            if (MessageBox.Show("Сервер недоступен.\nРаботать в автономном режиме?", "Нет связи",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                Program.offline = true;
            else
                Program.Exit = true;
        }

        /// <summary>
        /// Загружает библиотеки, требуемые для данного устройства, в папку сканера.
        /// </summary>
        public static void LoadRequiredLibrary(Loading splash)
        {
            // An offline start skips downloading, so libraries already in the folder stay as they
            // are.
            if (Program.offline)
                return;
            var libs = LibUtils.GetLibList;
            if (libs.Count == 0)
                return;
            ProgressBar pb = splash.AddProgressBar();
            pb.Maximum = libs.Count;
            pb.Value = 0;
            MCM_UpClient client = new MCM_UpClient();
            foreach (var lib in libs)
            {
                splash.SetStatus("Загрузка " + lib.Value);
                // lib.Key goes to the service as the Version argument, and lib.Value is the file
                // name. Each file overwrites any file of the same name, and a failed request
                // throws out of the loop.
                string url = client.GetLibURL(Program.Info.GetIMEI(), Tools.GetKey(), lib.Key);
                File.WriteAllBytes(ScannerFolder + "\\" + lib.Value, Download(url));
                pb.Value++;
            }
            splash.DeleteProgressBar();
        }

        /// <summary>
        /// Если на сервере есть версия новее, загружает пакет в папку хранения и требует перезапуска.
        /// </summary>
        public static void CheckNewVersion(Loading splash)
        {
            if (Program.offline)
                return;
            MCM_UpClient client = new MCM_UpClient();
            Version own = Assembly.GetExecutingAssembly().GetName().Version;
            ProductInfo info = client.GetVersionInfo(Program.Info.GetIMEI(), Tools.GetKey(), own.ToString(), Program.Info.GetModel());
            if (info == null || String.IsNullOrEmpty(info.Version) || new Version(info.Version) <= own)
                return;

            splash.SetStatus("Загрузка версии " + info.Version);
            // The package is saved under the server's file name in the storage path, replacing any
            // earlier copy. Installation is left to the user, and NeedReboot is set for the caller
            // to act on.
            byte[] package = client.GetVersion(Program.Info.GetIMEI(), Tools.GetKey(), info.Version, info.FileName);
            string file = GetStoragePath() + "\\" + info.FileName;
            File.WriteAllBytes(file, package);
            MessageBox.Show("Загружена новая версия " + info.Version + ".\nУстановите ее из файла\n" + file, "Обновление");
            Program.NeedReboot = true;
        }

        /// <summary>
        /// В он-лайне проверяет доступ на сервере, в автономном режиме отдает сохраненную регистрацию
        /// (null, если терминал не регистрировался).
        /// </summary>
        public static DeviceInfo CheckAccess(Loading splash)
        {
            // Offline, a stored vector is the only sign of an earlier registration. Without one
            // the result is null.
            if (Program.offline)
                return getVector() == string.Empty ? null : GetRegInfo();
            return new MCM_UpClient().StartCheck(Program.Info.GetIMEI(), Tools.GetKey());
        }

        public static DeviceInfo RegisterTerminal(Loading splash)
        {
            // The model is sent as the Info argument. If the reply carries an error message, it is
            // shown and nothing is stored. Otherwise a non-empty AuthKey is saved as "vector" and
            // in Program.vector, which lets CheckAccess accept an offline start later.
            DeviceInfo device = new MCM_UpClient().RegisterDevice(Program.Info.GetIMEI(), Program.Info.GetSerialNumber(), Program.Info.GetModel());
            if (device == null)
                return null;
            if (!String.IsNullOrEmpty(device.ErrorMessage))
            {
                splash.SetStatus(device.ErrorMessage);
                MessageBox.Show(device.ErrorMessage, "Регистрация");
            }
            else if (!String.IsNullOrEmpty(device.AuthKey))
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RegKey))
                {
                    key.SetValue("vector", device.AuthKey);
                }
                Program.vector = device.AuthKey;
            }
            return device;
        }

        /// <summary>
        /// Запоминает данные терминала и организации в ключе, который читает iTerminalInfo.
        /// </summary>
        public static void GetTerminalInfo(Loading splash, DeviceInfo device)
        {
            // Program.ti and Program.Info.RegKey are set even for a null device, so the info
            // reader already points at RegKey when the method returns early.
            Program.ti = device;
            Program.Info.RegKey = RegKey;
            if (device == null)
                return;
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RegKey))
            {
                // Null fields are stored as empty strings because RegistryKey.SetValue rejects
                // null. ov is kept as 1 or 0, and GetRegInfo reads it back as a bool.
                key.SetValue("orgname", device.OrgName ?? string.Empty);
                key.SetValue("orginn", device.OrgINN ?? string.Empty);
                key.SetValue("orgkpp", device.OrgKPP ?? string.Empty);
                key.SetValue("fio", device.Fio ?? string.Empty);
                key.SetValue("serial", device.SerialNumber ?? string.Empty);
                key.SetValue("ov", device.ov ? 1 : 0);
            }
        }

        /// <summary>
        /// Сохраненная регистрация терминала.
        /// </summary>
        public static DeviceInfo GetRegInfo()
        {
            // Program.Info must point at RegKey before its organization getters read from it.
            Program.Info.RegKey = RegKey;
            // getVector и GetOrgName/GetInn/GetKpp открывают и закрывают тот же ключ; под Mono закрытие
            // делает недействительным и открытый ранее, поэтому они читаются до открытия key.
            DeviceInfo info = new DeviceInfo
            {
                AuthKey = getVector(),
                ErrorMessage = string.Empty,
                OrgName = Program.Info.GetOrgName(),
                OrgINN = Program.Info.GetInn(),
                OrgKPP = Program.Info.GetKpp()
            };
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RegKey))
            {
                info.Fio = key.GetValue("fio", string.Empty).ToString();
                info.SerialNumber = key.GetValue("serial", string.Empty).ToString();
                // A missing ov value reads as 0, which gives false.
                info.ov = Convert.ToInt32(key.GetValue("ov", 0)) != 0;
            }
            return info;
        }

        public static void ActivateDB(Loading splash)
        {
            Program.db = new DBWork();
        }

        /// <summary>
        /// Отправляет проверки, сделанные в автономном режиме или оставшиеся без ответа.
        /// </summary>
        public static void GetOfflineData(Loading splash)
        {
            // When offline, the records stay in the database until GoOnline or the next online
            // start sends them.
            if (Program.offline)
                return;
            ProgressBar pb = splash.AddProgressBar();
            SendOfflineData(pb);
            splash.DeleteProgressBar();
        }

        /// <summary>
        /// Переключает режим: в он-лайн только при доступном сервере (с отправкой накопленных проверок),
        /// в автономный сразу.
        /// </summary>
        public static void GoOnline()
        {
            if (!Program.offline)
            {
                Program.offline = true;
                return;
            }
            if (!ServiceAvailable())
            {
                MessageBox.Show("Сервер недоступен", "Нет связи");
                return;
            }
            // The flag is cleared before the queued checks are sent, after the server has answered
            // the probe.
            Program.offline = false;
            SendOfflineData(null);
        }

        private static void SendOfflineData(ProgressBar pb)
        {
            // Each stored row is resent by building a MarkRequest from it. pb is null when called
            // from GoOnline, which has no splash screen. DoEvents lets the form process its
            // messages between requests.
            DataTable checks = Program.db.getOfflineRecords();
            if (pb != null)
            {
                pb.Maximum = checks.Rows.Count;
                pb.Value = 0;
            }
            foreach (DataRow row in checks.Rows)
            {
                new MarkRequest(row).GetMarkInfo();
                if (pb != null)
                    pb.Value++;
                Application.DoEvents();
            }
        }

        public static void SendError(Exception ex)
        {
            SendError(ex, false);
        }

        /// <summary>
        /// Показывает ошибку и в он-лайне отправляет отчет о ней на сервер.
        /// </summary>
        public static void SendError(Exception ex, bool screenshot)
        {
            // The screenshot is taken before the message box opens, so it shows the form as the
            // error left it.
            byte[] shot = screenshot ? GetScreenshot() : null;
            MessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
            if (Program.offline)
                return;
            try
            {
                // ex.ToString() sends the exception type, message and stack trace, and the
                // screenshot may be null.
                new MCM_UpClient().UploadInfo(Program.Info.GetIMEI(), ex.ToString(), Tools.GetSplashInfo(), shot);
            }
            catch (Exception)
            {
                // отчет не отправлен, ошибка уже показана
            }
        }

        private static byte[] GetScreenshot()
        {
            Form form = Form.ActiveForm;
            // With no active form there is no screenshot, and null is passed on.
            if (form == null)
                return null;
            // The bitmap uses the form's outer size, border and caption included, and is copied
            // from the form's screen position.
            using (Bitmap bmp = new Bitmap(form.Width, form.Height))
            using (Graphics g = Graphics.FromImage(bmp))
            using (MemoryStream ms = new MemoryStream())
            {
                // Область формы берется с экрана: под Mono DrawToBitmap рисует только фон.
                g.CopyFromScreen(form.Location, Point.Empty, form.Size);
                bmp.Save(ms, ImageFormat.Png);
                return ms.ToArray();
            }
        }

        public static string GetStoragePath()
        {
            // A storage card, when present, takes priority over the program directory for saved
            // files.
            return Directory.Exists("\\Storage Card") ? "\\Storage Card" : Tools.GetCurrentDirectory();
        }

        private static bool ServiceAvailable()
        {
            // Only a WebException counts as unreachable. Any other exception passes to the caller.
            try
            {
                Download(Program.inetCheckAddr);
                return true;
            }
            catch (WebException)
            {
                return false;
            }
        }

        private static byte[] Download(string url)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            // 10000 ms bounds the wait. A timeout surfaces as a WebException, which
            // ServiceAvailable treats as no connection.
            request.Timeout = 10000;
            using (WebResponse response = request.GetResponse())
            using (MemoryStream ms = new MemoryStream())
            {
                response.GetResponseStream().CopyTo(ms);
                return ms.ToArray();
            }
        }
    }
}
