/*
 * Static helpers that read device identity from Program.Info to give the app folder, a key built
 * from IMEI and serial number, and a splash text with model, IDs, versions and registration
 * details.
 */
using System;
using System.Reflection;
using System.Data.SqlServerCe;

using AllaRia.ScanLib;

namespace AllaRia2
{
    public static class Tools
    {
        public static string GetCurrentDirectory()
        {
            // Takes the folder of the executing assembly's first module file, not the process
            // working directory.
            return System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
        }

        public static string GetKey()
        {
            Secure.ident i = new Secure.ident(Program.Info.GetIMEI(),
                Program.Info.GetSerialNumber());
            // The key changes if the IMEI, the serial number or Program.vector differs.
            return i.Encode(Program.vector);
        }

        public static string IMEI = string.Empty;
        public static string SN = string.Empty;

        internal static string GetSplashInfo()
        {
            iTerminalInfo Info = Program.Info;
            // Side effect: caches IMEI and SN in the public static fields.
            IMEI = Program.Info.GetIMEI();
            SN = Program.Info.GetSerialNumber();
            DeviceInfo regInfo = Infrastructure.StartProc.GetRegInfo();
            Assembly a =
            Assembly.LoadFrom("\\Windows\\Scanner\\Scanner.dll");
            string scVer = a.GetName().Version.ToString();
            // The scanner version is passed last, so it fills {7} even though it appears earlier
            // in the text.
            return string.Format("Model: {0}\r\nIMEI: {1}\r\nSN: {2}\r\nВерсия ПО: {3}\r\nScanner: {7}\r\nЗарегистрирована на:\r\n{4}\r\nИНН: {5}\r\nКПП: {6}",
                Info.GetModel(), Info.GetIMEI(), Info.GetSerialNumber(), 
                Assembly.GetExecutingAssembly().GetName().Version.ToString(),
                regInfo.OrgName, regInfo.OrgINN, regInfo.OrgKPP, scVer);
        }


    }
}
