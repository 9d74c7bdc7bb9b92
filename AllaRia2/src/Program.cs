/*
 * Program entry point: shows a loading splash, then runs a fixed sequence of startup steps, each
 * preceded by a progress update. It returns as soon as a step fails, and only after every step
 * succeeds does it close the splash and run the start form. Static fields hold the state these
 * steps share: the service URL, an optional override read from an environment variable, the Exit
 * and NeedReboot flags that Main checks after the internet and version checks, and the
 * organisation, device and database objects. Any exception not handled locally goes to
 * StartProc.SendError, and the program then ends.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using AllaRia.ScanLib;
using AllaRia2.Hardware;
using AllaRia2.Infrastructure;
using AllaRia2.UI;

namespace AllaRia2
{
    static class Program
    {

        internal static Organisation Org = null;
        internal static Organisation CheckedOrg = null;
        internal static iTerminalInfo Info = new iTerminalInfo();
        internal static bool Exit = false;
        internal static bool offline = false;
        internal static readonly string serviceUrl = Environment.GetEnvironmentVariable("ALLARIA_SERVICE_URL") ?? "http://203.0.113.10:7076";
        internal static readonly string inetCheckAddr = serviceUrl + "/speedtest";
        /// <summary>
        /// Computed at type initialisation, so an exception from getVector surfaces as a
        /// TypeInitializationException on the first use of Program.
        /// </summary>
        internal static String vector = StartProc.getVector();
        internal static bool NeedReboot = false;
        internal static DeviceInfo ti=null;
        public static DBWork db;

        [MTAThread]
        static void Main()
        {
            try
            {
                // Creates the folder the hardware library is loaded from; CreateDirectory does
                // nothing if the folder already exists.
                Directory.CreateDirectory("\\Windows\\Scanner");
                

                var splash = new Loading();
                splash.Show();

                #region Splash

                splash.SetProgress(10, "Проверка целостности");
                StartProc.CheckCorrect(splash);

                splash.SetProgress(20, "Проверка доступа в интернет");
                StartProc.CheckInternet(splash);

                // Exit is checked only here, after the integrity and internet checks; later steps
                // do not consult it.
                if (Exit) return;

                Thread.Sleep(500);

                splash.SetProgress(30, "Загрузка требуемых библиотек");
                StartProc.LoadRequiredLibrary(splash);

                // Replaces the default-constructed Info with the instance loaded from the library.
                // If loading failed, Info becomes null, and the error has already been shown in a
                // message box.
                Info = LibUtils.GetTerminalInfo();

                DeviceInfo device;
                // After a successful registration the loop runs the version check and CheckAccess
                // again, so a newly registered terminal is verified before startup continues. The
                // loop ends with break when CheckAccess returns a device whose ErrorMessage is not
                // "NotFound", and with return on reboot, on a refusal, or on a failed
                // registration.
                while (true)
                {
                    splash.SetProgress(40, "Проверка наличия новой версии");

                    StartProc.CheckNewVersion(splash);

                    if (NeedReboot)
                        return;



                    splash.SetProgress(50, "Проверка регистрации");
                    device = StartProc.CheckAccess(splash);

                    // A device with some other error message also leaves the loop; that case is
                    // handled right after it.
                    if ((device != null) && (device.ErrorMessage != "NotFound")) 
                        break;

                    if (MessageBox.Show("Данный терминал не зарегистрирован.\nПопытаться пройти регистрацию?", "Не зарегистрированн",
                                         MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1)
                        == DialogResult.Yes)
                    {
                        try
                        {
                            splash.SetStatus("Попытка регистрации...");
                            device = StartProc.RegisterTerminal(splash);
                            // Registration counts as failed when no device is returned, when its
                            // AuthKey equals the empty string, or when it carries any error
                            // message.
                            if ((device == null) || (device.AuthKey == String.Empty) || (!String.IsNullOrEmpty(device.ErrorMessage)))
                                return;
                        }
                        catch (Exception ex)
                        {
                            StartProc.SendError(ex);
                            return;
                        }
                    }
                    else 
                        return;
                } 
                // Reached for error messages other than "NotFound". The text is shown on the
                // splash and in a dialog before the program exits.
                if (!String.IsNullOrEmpty(device.ErrorMessage))
                {
                    splash.SetStatus(device.ErrorMessage);
                    MessageBox.Show(device.ErrorMessage);
                    Thread.Sleep(800);
                    return;
                }

                splash.SetProgress(60, "Получение данных об организации");
                StartProc.GetTerminalInfo(splash, device);

                splash.SetProgress(80, "Активизация БД");

                // Three exception types map to two messages: IOException reports a locked database
                // file, while MissingMethodException and TypeLoadException both report a missing
                // database engine. Any other exception falls through to the outer handler.
                try
                {
                    StartProc.ActivateDB(splash);
                }
                catch (IOException)
                {
                    splash.SetProgress(80, "ЗАПУСК НЕВОЗМОЖЕН");
                    splash.SetStatus("Файл базы данных блокирован другой программой");
                    Thread.Sleep(1500);
                    return;
                }
                catch (MissingMethodException)
                {
                    splash.SetProgress(80, "ЗАПУСК НЕВОЗМОЖЕН");
                    splash.SetStatus("Не установлен SQL CE");
                    Thread.Sleep(1500);
                    return;
                }
                catch (TypeLoadException)
                {
                    splash.SetProgress(80, "ЗАПУСК НЕВОЗМОЖЕН");
                    splash.SetStatus("Не установлен SQL CE");
                    Thread.Sleep(1500);
                    return;
                }


                splash.SetProgress(90, "Получение ранее не загруженных данных");
                StartProc.GetOfflineData(splash);

                splash.SetProgress(100, "Все готово!\nЗапуск!");

                #endregion

                var frmStart = new frmStart();
                Thread.Sleep(500);
                splash.Close();
                
                // Application.Run blocks until frmStart closes. The splash is closed just before,
                // so it does not stay on screen behind the form.
                Application.Run(frmStart);
              
            }
            catch (Exception ex) {
                StartProc.SendError(ex);
            }
        }


        /// <summary>
        /// Control.Invoke runs SplashHide on the thread that owns the splash form, passing the form
        /// as sender, and waits for it to finish before Hide is called.
        /// </summary>
        static void splashClose(object state)
        {
            var sp = (Loading)state;
            sp.Invoke(new EventHandler(SplashHide), new object[] { sp });
            sp.Hide();
        }

        private static void SplashHide(object sender, EventArgs e)
        {
            var sp = (Loading)sender;

            sp.Close();
        }
    }
}
