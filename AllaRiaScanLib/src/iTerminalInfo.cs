/*
 * Reports terminal identity on a platform exposing coredll. The OEM string comes from
 * SystemParametersInfoW, and the IMEI and subscriber number come from TAPI line calls.
 * Organisation values come from a registry subkey under HKEY_CURRENT_USER named by RegKey.
 * GetDeviceInfo runs the TAPI sequence initialize, negotiate version, open line, query general
 * info twice, close and shut down, caching the strings it finds in fields. Only GetIMEI triggers
 * that sequence. When the OEM string marks an emulator, fixed placeholder values replace the
 * device data.
 */
using System;
using System.Text;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace AllaRia.ScanLib
{
    public class iTerminalInfo
    {
        #region WinApi Types & Methods

        /// <summary>
        /// These are passed as uiAction; only SPI_GETOEMINFO is used here.
        /// </summary>
        public enum SystemParametersInfoActions : uint
        {
            SPI_GETPLATFORMTYPE = 0x0101,
            SPI_GETOEMINFO = 0x0102
        }

        /// <summary>
        /// The W entry point fills the StringBuilder with UTF-16 text and returns zero on failure.
        /// </summary>
        [DllImport("Coredll.dll", EntryPoint = "SystemParametersInfoW",
            CharSet = CharSet.Unicode)]
        private static extern Int32
            SystemParametersInfo4Strings(uint uiAction, uint uiParam, StringBuilder pvParam, uint fWinIni);
        #endregion

        /// <summary>
        /// P/Invoke wrappers for the TAPI calls; lineGetGeneralInfo comes from cellcore, the rest
        /// from coredll, and callers treat 0 as success.
        /// </summary>
        private class NativeTapi
        {
            [DllImport("coredll", EntryPoint = "lineClose")]
            public static extern int lineClose(IntPtr hLine);

            /// <summary>
            /// The byte array holds a LINEGENERALINFO header followed by variable string data, and
            /// its first four bytes must carry the buffer's total size.
            /// </summary>
            [DllImport("cellcore", EntryPoint = "lineGetGeneralInfo")]
            public static extern int lineGetGeneralInfo(IntPtr hLine, Byte[] bytes);

            [DllImport("coredll", EntryPoint = "lineGetAddressCaps")]
            public static extern int lineGetAddressCaps(IntPtr hLineApp, int dwDeviceID, int dwAddressID, int dwAPIVersion, int dwExtVersion, byte[] lpAddressCaps);
           
            [DllImport("coredll", EntryPoint = "lineInitializeEx")]
            public static extern int lineInitializeEx(out IntPtr lpm_hLineApp, IntPtr hInstance, IntPtr lpfnCallback, String lpszFriendlyAppName, out int lpdwNumDevs, ref int lpdwAPIVersion, ref LINEINITIALIZEEXPARAMS lpLineInitializeExParams);

            [DllImport("coredll", EntryPoint = "lineNegotiateAPIVersion")]
            public static extern int lineNegotiateAPIVersion(IntPtr m_hLineApp, int dwDeviceID, int dwAPILowVersion, int dwAPIHighVersion, out int lpdwAPIVersion, out LINEEXTENSIONID lpExtensionID);

            [DllImport("coredll", EntryPoint = "lineOpen")]
            public static extern int lineOpen(IntPtr m_hLineApp, int dwDeviceID, out IntPtr lphLine, int dwAPIVersion, int dwExtVersion, IntPtr dwCallbackInstance, int dwPrivileges, int dwMediaModes, IntPtr lpCallParams);

            [DllImport("coredll", EntryPoint = "lineShutdown")]
            public static extern int lineShutdown(IntPtr m_hLineApp);
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct LINEEXTENSIONID
        {
            public IntPtr dwExtensionID0;
            public IntPtr dwExtensionID1;
            public IntPtr dwExtensionID2;
            public IntPtr dwExtensionID3;
        }

        /// <summary>
        /// This is used only for Marshal.SizeOf: thirteen Int32 fields give 52 bytes. Field n
        /// starts at byte 4n, which is where the reads at offsets 12 to 48 below come from.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct LINEGENERALINFO
        {
            public Int32 dwTotalSize;
            public Int32 dwNeededSize;
            public Int32 dwUsedSize;
            public Int32 dwManufacturerSize;
            public Int32 dwManufacturerOffset;
            public Int32 dwModelSize;
            public Int32 dwModelOffset;
            public Int32 dwRevisionSize;
            public Int32 dwRevisionOffset;
            public Int32 dwSerialNumberSize;
            public Int32 dwSerialNumberOffset;
            public Int32 dwSubscriberNumberSize;
            public Int32 dwSubscriberNumberOffset;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct LINEINITIALIZEEXPARAMS
        {
            public UInt32 dwTotalSize;
            public UInt32 dwNeededSize;
            public UInt32 dwUsedSize;
            public UInt32 dwOptions;
            public IntPtr hEvent;
            public IntPtr hCompletionPort;
            public UInt32 dwCompletionKey;
        }

        /// <summary>
        /// This is the subkey path under HKEY_CURRENT_USER used by the registry getters.
        /// </summary>
        private string _regkey;
        /// <summary>
        /// These are cached by GetDeviceInfo and stay null until it succeeds or when TAPI reports a
        /// field as absent.
        /// </summary>
        private string _manufacture;
        private string _model;
        private string _revision;
        private string _imei;
        private string _subscriberID;


        /// <summary>
        /// This leaves _regkey null, so RegKey must be set before GetOrgName, GetInn or GetKpp,
        /// because CreateSubKey(null) throws.
        /// </summary>
        public iTerminalInfo()
        {
        }

        public iTerminalInfo(string regkey)
        {
            _regkey = regkey;
        }

        public string RegKey
        {
            get { return _regkey; }
            set
            {
                _regkey = value;
            }
        }

        /// <summary>
        /// Rebuilding from the version string returns a new Version with the same components.
        /// </summary>
        virtual public Version AppVersion { get { return (new Version(Assembly.GetExecutingAssembly().GetName().Version.ToString())); } }

        /// <summary>
        /// This queries the OEM string on every access, so it throws when GetOemInfo() fails.
        /// </summary>
        virtual public bool isEmulator { get { return (GetOemInfo() == "Microsoft DeviceEmulator"); } }

        /// <summary>
        /// _subscriberID is filled only by GetDeviceInfo, which only GetIMEI calls, so on real
        /// hardware this returns null until GetIMEI has run.
        /// </summary>
        virtual public string GetSerialNumber()
        {
            if (!isEmulator)
            {
                return _subscriberID;
            }
            return "123456789";
        }

        virtual public string GetIMEI()
        {
            // If GetDeviceInfo exits early, _imei stays null and the next call tries TAPI again.
            if (_imei == null)
            {
                GetDeviceInfo();
            }
            if (isEmulator)
            {
                // On the emulator, a missing IMEI or "000" becomes a fixed 15-digit value.
                if ((_imei == null) || (_imei == "000"))
                {
                    _imei = "012345678901234";
                }
            }
            return _imei;
        }

        virtual public string GetModel()
        {
            return GetOemInfo();
        }

        virtual public string GetOrgName()
        {
            // CreateSubKey opens the key or creates it if absent, so a read can leave an empty key
            // behind; a missing value yields an empty string.
            using (RegistryKey regKey = Registry.CurrentUser.CreateSubKey(_regkey))
            {
                return regKey.GetValue("orgname", string.Empty).ToString();
            }
        }

        virtual public string GetInn()
        {
            using (RegistryKey regKey = Registry.CurrentUser.CreateSubKey(_regkey))
            {
                return regKey.GetValue("orginn", string.Empty).ToString();
            }
        }

        virtual public string GetKpp()
        {
            using (RegistryKey regKey = Registry.CurrentUser.CreateSubKey(_regkey))
            {
                return regKey.GetValue("orgkpp", string.Empty).ToString();
            }
        }

        public static string GetOemInfo(string onError)
        {
            // The buffer holds 250 characters, and its capacity is passed as uiParam so the call
            // knows the limit.
            StringBuilder pOemInfo = new StringBuilder(250);
            if (SystemParametersInfo4Strings((uint)SystemParametersInfoActions.SPI_GETOEMINFO, (uint)pOemInfo.Capacity, pOemInfo, 0) == 0)
            {
                return (onError);
            }
            return (pOemInfo.ToString());
        }

        public static string GetOemInfo()
        {
            // StringBuilder.ToString never returns null, so null can only mean the native call
            // failed.
            string OEM = GetOemInfo(null);
            if (OEM == null)
            {
                throw new Exception("Error getting OEM info.");
            }
            return (OEM);
        }

        private void GetDeviceInfo()
        {
            //LineInitializeEx
            IntPtr hLineApp;
            int dwDevNum;
            // The major version goes in the high word and the minor in the low word: (2 << 16) + 0
            // = 0x00020000, which is 2.0.
            int dwAPI_VERSION = (2 << 16) + 0;

            LINEINITIALIZEEXPARAMS li_param = new LINEINITIALIZEEXPARAMS();
            li_param.dwTotalSize = (UInt32)Marshal.SizeOf(li_param);
            li_param.dwNeededSize = li_param.dwTotalSize;
            li_param.dwOptions = 2; /* LINEINITIALIZEEXOPTION_USEEVENT */
            li_param.hEvent = IntPtr.Zero;
            li_param.hCompletionPort = IntPtr.Zero;
            // A failure here returns directly because there is nothing to release yet.
            int ret = NativeTapi.lineInitializeEx(out hLineApp, IntPtr.Zero, IntPtr.Zero, null, out dwDevNum, ref dwAPI_VERSION, ref li_param);

            // Early returns after this point first close what was opened.
            if (ret != 0)
                return;

            //LineNegotiateAPIVersion
            int lpdwAPIVersion;
            // This gives 0x00010004, which is 1.4; negotiation picks a version between 1.4 and 2.0
            // for line device 0.
            int dwAPILowVersion = (1 << 16) + 4;
            int dwAPIHighVersion = (2 << 16) + 0;
            LINEEXTENSIONID lpExtensionID;
            ret = NativeTapi.lineNegotiateAPIVersion(hLineApp, 0, dwAPILowVersion, dwAPIHighVersion, out lpdwAPIVersion, out lpExtensionID);
            if (ret != 0)
            {
                NativeTapi.lineShutdown(hLineApp);
                return;
            }

            //LineOpen
            IntPtr hLine = IntPtr.Zero;
            // This opens line device 0 with the negotiated version; hLine is the handle the info
            // query needs.
            ret = NativeTapi.lineOpen(hLineApp, 0, out hLine,
                lpdwAPIVersion, 0,
                IntPtr.Zero,
                0x00000002,
                0x00000004,
                IntPtr.Zero);
            if (ret != 0)
            {
                NativeTapi.lineShutdown(hLineApp);
                return;
            }

            //LineGetGeneralInfo
            //При первом вызове заполняется информация о необходимом размере.
            int LINEGENERALINFOsize = Marshal.SizeOf(new LINEGENERALINFO());
            // The buffer is exactly the 52-byte header, with its size written into bytes 0–3 as
            // dwTotalSize in the machine's byte order.
            byte[] tempByteArray = new byte[LINEGENERALINFOsize];
            Byte[] sizeBytes = BitConverter.GetBytes(LINEGENERALINFOsize);
            int i;
            for (i = 0; i < sizeBytes.Length; i++)
            {
                tempByteArray[i] = sizeBytes[i];
            }
            ret = NativeTapi.lineGetGeneralInfo(hLine, tempByteArray);
            // dwNeededSize is at offset 4 and gives the full size including string data.
            int TAPIbufferSize = BitConverter.ToInt32(tempByteArray, 4);

            //При втором вызове запрашивается уже корректный размер.
            tempByteArray = new byte[TAPIbufferSize];
            // The same sizing is repeated, so if 200 bytes are needed, the buffer is 200 bytes and
            // starts with 200.
            sizeBytes = BitConverter.GetBytes(TAPIbufferSize);
            for (i = 0; i < sizeBytes.Length; i++)
            {
                tempByteArray[i] = sizeBytes[i];
            }
            ret = NativeTapi.lineGetGeneralInfo(hLine, tempByteArray);

            // On failure, the line is closed before the line app is shut down, matching the order
            // at the end of this method.
            if (ret != 0)
            {
                NativeTapi.lineClose(hLine);
                NativeTapi.lineShutdown(hLineApp);
                return;
            }

            Int32 tempSize;
            Int32 tempOffset;

            //READ Manufacture
            tempSize = BitConverter.ToInt32(tempByteArray, 12);
            // Each string is described by a byte size and a byte offset from the start of the
            // buffer. A zero for either skips the field, leaving its previous value.
            tempOffset = BitConverter.ToInt32(tempByteArray, 16);
            if ((tempSize > 0) && (tempOffset > 0))
            {
                // The text is UTF-16, so a size of 20 at offset 52 decodes 10 characters; the cut
                // at the first NUL drops the terminator and anything after it.
                _manufacture = System.Text.Encoding.Unicode.GetString(tempByteArray, tempOffset, tempSize);
                _manufacture = _manufacture.Substring(0, _manufacture.IndexOf('\0'));
            }

            //READ Model
            tempSize = BitConverter.ToInt32(tempByteArray, 20);
            // The model uses the size and offset pair at 20 and 24.
            tempOffset = BitConverter.ToInt32(tempByteArray, 24);
            if ((tempSize > 0) && (tempOffset > 0))
            {
                _model = System.Text.Encoding.Unicode.GetString(tempByteArray, tempOffset, tempSize);
                _model = _model.Substring(0, _model.IndexOf('\0'));
            }

            //READ Revision
            tempSize = BitConverter.ToInt32(tempByteArray, 28);
            // The revision uses the size and offset pair at 28 and 32.
            tempOffset = BitConverter.ToInt32(tempByteArray, 32);
            if ((tempSize > 0) && (tempOffset > 0))
            {
                _revision = System.Text.Encoding.Unicode.GetString(tempByteArray, tempOffset, tempSize);
                _revision = _revision.Substring(0, _revision.IndexOf('\0'));
            }
            //READ IMEI
            tempSize = BitConverter.ToInt32(tempByteArray, 36);
            // The IMEI is taken from the serial number pair at 36 and 40.
            tempOffset = BitConverter.ToInt32(tempByteArray, 40);
            if ((tempSize > 0) && (tempOffset > 0))
            {
                _imei = System.Text.Encoding.Unicode.GetString(tempByteArray, tempOffset, tempSize);
                _imei = _imei.Substring(0, _imei.IndexOf('\0'));
            }
            //READ Subscriber ID
            tempSize = BitConverter.ToInt32(tempByteArray, 44);
            // The subscriber ID is taken from the subscriber number pair at 44 and 48;
            // GetSerialNumber returns it.
            tempOffset = BitConverter.ToInt32(tempByteArray, 48);
            if ((tempSize > 0) && (tempOffset > 0))
            {
                _subscriberID = System.Text.Encoding.Unicode.GetString(tempByteArray, tempOffset, tempSize);
                _subscriberID = _subscriberID.Substring(0, _subscriberID.IndexOf('\0'));
            }
            //closing line
            NativeTapi.lineClose(hLine);
            //closing lineApp
            NativeTapi.lineShutdown(hLineApp);
        }
    }
}
