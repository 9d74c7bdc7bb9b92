/*
 * Creates the hardware access objects and the device's library list. The two factory methods each
 * ask Utils.LoadClassFromLib for a named class from the same library path. A load failure is shown
 * in a message box and returned as null rather than thrown, so callers must check for null. The
 * property maps the model string the device reports to pairs of a server key and a library file
 * name.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AllaRia.ScanLib;

namespace AllaRia2.Hardware
{
    public static class LibUtils
    {
        public static iBarScan GetScanner()
        {
            iBarScan Scanner = null;
            try
            {
                // The scanner and terminal-info factories pass the same library path and differ
                // only in the class name.
                Scanner = (iBarScan)Utils.LoadClassFromLib("\\Windows\\Scanner\\Scanner.dll", "Scanner");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            return Scanner;
        }

        public static iTerminalInfo GetTerminalInfo()
        {
            iTerminalInfo Info = null;
            try
            {
                Info = (iTerminalInfo)Utils.LoadClassFromLib("\\Windows\\Scanner\\Scanner.dll", "TerminalInfo");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            return Info;
        }

        /// <summary>
        /// Получает список библиотек для загрузки под данное устройство.
        /// Формат: [ключ на сервере, имя библиотеки]
        /// </summary>
        internal static Dictionary<string, string> GetLibList
        {
            // An unrecognised model, or any exception raised while reading the model string or
            // filling the list, gives an empty dictionary, never null.
            get
            {
                var list = new Dictionary<string, string>();
                try
                {
                    // A string switch matches exactly and is case-sensitive, so the reported model
                    // must equal the case label character for character.
                    switch (iTerminalInfo.GetOemInfo())
                    {
                        case "Motorola MC65":
                            list.Add("f6", "Symbol.Barcode2.dll");
                            list.Add("f7", "Symbol.ResourceCoordination.dll");
                            list.Add("Motorola.1", "Scanner.dll");
                            break;
                    }
                }
                catch (Exception) { 
                }
                return list;
            }
        }
    }
}
