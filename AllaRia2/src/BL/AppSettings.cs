/*
 * Stores two on/off print options as integer values under the HKCU key StartProc.RegKey. The key
 * is opened or created for each read and write, and closed straight after.
 */
using System;
using Microsoft.Win32;

namespace AllaRia2.BL
{
    /// <summary>
    /// Настройки программы, хранятся в реестре.
    /// </summary>
    public static class AppSettings
    {
        public static bool PrintPhoto
        {
            get { return Get("PrintPhoto"); }
            set { Set("PrintPhoto", value); }
        }

        public static bool PrintAlcCode
        {
            get { return Get("PrintAlcCode"); }
            set { Set("PrintAlcCode", value); }
        }

        private static bool Get(string name)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Infrastructure.StartProc.RegKey))
            {
                // A value that was never written reads as 0, so both options default to false. Any
                // nonzero stored number reads as true.
                return Convert.ToInt32(key.GetValue(name, 0)) != 0;
            }
        }

        private static void Set(string name, bool value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Infrastructure.StartProc.RegKey))
            {
                key.SetValue(name, value ? 1 : 0);
            }
        }
    }
}
