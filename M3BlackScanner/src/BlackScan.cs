/*
 * Wraps one shared Imager device behind the iBarScan interface and delivers decoded barcodes as
 * ScanData. The constructor replaces any earlier Scanner's imager with a fresh static one, opens
 * it, registers hot key id 1, turns every symbology off and subscribes to ImagerDataEvent, so
 * callers must enable decoders before anything decodes. Scan starts a read whose result arrives
 * later through the imager event and is raised on OnScan. ScanWait runs Scan on a joined thread,
 * then blocks on waitHandle, which the event handler sets after storing the result in currentData.
 * TerminalInfo reads the device serial number, and Logger.LogMessage has an empty body, so the log
 * calls write nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;

using AllaRia.ScanLib;

using ImagerNet;

using SystemNet;

namespace M3BlackScanner
{
    class TerminalInfo : iTerminalInfo
    {
        string sn = string.Empty;

        /// <summary>
        /// A new SystemNet object is created on every call, and its result overwrites sn each time.
        /// </summary>
        public override string GetSerialNumber()
        {
            SystemNet.SystemNet sys = new SystemNet.SystemNet();

            sn = sys.GetSerialNumber();

            return sn;
        }

        /// <summary>
        /// Takes the directory part of the full path of the executing assembly's first module.
        /// </summary>
        private static string GetCurrentDirectory()
        {
            return System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName); // this will NOT change
        }
    }

    public class Logger
    {
        private static string LogFilePath = "\\Program Files\\AllaRia 2\\M3BlackScanner.log";

        /// <summary>
        /// The body is empty, so each call made by Scanner returns at once and nothing reaches
        /// LogFilePath.
        /// </summary>
        public static void LogMessage(string strMsg)
        {
        }

    }

   public class Scanner : AllaRia.ScanLib.iBarScan, IDisposable
    {
        private const int m_nHotKeyCE = 0x85;
       /// <summary>
       /// Registered under hot key id 1 in the constructor and on every Scan. Stop and Dispose
       /// unregister id 1.
       /// </summary>
       private const int m_nHotKeyWM = 0x7D;

        /// <summary>
        /// Set by the data event handler only while isWaitingEvents is true. ScanWait resets it
        /// before each wait.
        /// </summary>
        private System.Threading.ManualResetEvent waitHandle = new System.Threading.ManualResetEvent(false);
       /// <summary>
       /// Raised by ScanWait before the read starts, so the handler knows to signal. The handler
       /// lowers it after signalling.
       /// </summary>
       private bool isWaitingEvents = false;
        /// <summary>
        /// The imager is static and shared by all instances; only the newest Scanner owns it, as
        /// tracked by _owner.
        /// </summary>
        private static Imager _scanner = null;
        private static Scanner _owner = null;
        private static Scanner FirstObject = null;
        private bool _isOpened;
        private int _timeout;
        /// <summary>
        /// Raised by each constructor and lowered by each finalizer. The finalizer calls Dispose
        /// once it reaches zero or below.
        /// </summary>
        private static int ObjectCounter = 0;
        /// <summary>
        /// Set by Open and Enable, and cleared by Close and Disable. IsEnabled reports it only
        /// while _isOpened is also true.
        /// </summary>
        private bool _enabled = false;

        /// <summary>
        /// Write-only access to the value that ScanWait returns.
        /// </summary>
        public AllaRia.ScanLib.ScanData setCurrentData
        {
            set { currentData = value; }
        }
        
        /// <summary>
        /// Runs on the finalizer thread. With two live instances the counter goes from 2 to 1 and
        /// nothing is disposed. Dispose also returns early unless this object is still _owner.
        /// </summary>
        ~Scanner()
        {
            ObjectCounter--;

            Logger.LogMessage("~Scanner()" + Convert.ToString(ObjectCounter));

            if (ObjectCounter <= 0)
            {
                Dispose();
            }
        }

        public Scanner()
        {
            ObjectCounter++;

            Logger.LogMessage("Scanner()" + Convert.ToString(ObjectCounter));

            // The old owner is disposed while _owner still points to it, because Dispose only
            // cleans up when _owner is the caller. That call also sets _scanner to null before the
            // new imager is created.
            if (_scanner != null && _owner != null)
            {
                _owner.Dispose();
                _owner = null;
            }
            
            _scanner = new Imager();

            _owner = this;

            Open();

            _scanner.RegHotKey(1, m_nHotKeyWM, true);

            // Every symbology starts off, so nothing decodes until EnableDecoder is called.
            DisableAll();

            _scanner.ImagerDataEvent += new ImagerDataDelegate(_scanner_ImagerDataEvent);
        }

        /// <summary>
        /// Wraps the single decode in a one-element collection with SUCCESS and a type mapped by
        /// TypeConvert. currentData is stored before OnScan is raised and before the handle is set,
        /// so ScanWait sees the data as soon as it wakes.
        /// </summary>
        private void _scanner_ImagerDataEvent(object sender, ImagerDataArgs e)
        {
            List<ScanData> dataResult = new List<ScanData>();

            ScanData data = new ScanData(e.ScanData, Results.SUCCESS, TypeConvert(e.ScanType));

            dataResult.Add(data);

            currentData = data;

            ScanDataCollection scanCollection = new ScanDataCollection(dataResult.ToArray());

            ScanEvent(new ScanEventArgs(scanCollection));

            if (isWaitingEvents)
            {
                waitHandle.Set();

                isWaitingEvents = false;
            }
        }

        /// <summary>
        /// Reads the current configuration first so that DECODER fields not listed here keep their
        /// values. It then clears each listed flag and writes the result back. It returns
        /// SetSymbology's result, or false when there is no imager.
        /// </summary>
        private bool DisableAll()
        {
            if (_scanner == null)
            {
                return false;
            }

            DECODER decoder = new DECODER() ;

            _scanner.GetSymbology(ref decoder);

            decoder.bAZTEC = false;
            decoder.bCODABAR = false;
            decoder.bCODE11 = false;
            decoder.bCODE128 = false;
            decoder.bCODE39 = false;
            decoder.bCODE49 = false;
            decoder.bCODE93 = false;
            decoder.bCOMPOSITE = false;
            decoder.bDATAMATRIX = false;
            decoder.bEAN8 = false;
            decoder.bEAN13 = false;
            decoder.bINT25 = false;
            decoder.bMAXICODE = false;
            decoder.bMICROPDF = false;
            decoder.bOCR = false;
            decoder.bPDF417 = false;
            decoder.bPOSTNET = false;
            decoder.bQR = false;
            decoder.bRSS = false;
            decoder.bUPCA = false;
            decoder.bUPCE = false;
            decoder.bISBT = false;
            decoder.bBPO = false;
            decoder.bCANPOST = false;
            decoder.bAUSPOST = false;
            decoder.bIATA25 = false;
            decoder.bCODABLOCK = false;
            decoder.bJAPOST = false;
            decoder.bPLANET = false;
            decoder.bDUTCHPOST = false;
            decoder.bMSI = false;
            decoder.bTLCODE39 = false;
            decoder.bSTRT25 = false;
            decoder.bMATRIX25 = false;
            decoder.bPLESSEY = false;
            decoder.bCHINAPOST = false;
            decoder.bKOREAPOST = false;
            decoder.bTELEPEN = false;
            decoder.bCODE16K = false;
            decoder.bPOSICODE = false;
            decoder.bCOUPONCODE = false;
            decoder.bUSPS4CB = false;
            decoder.bIDTAG = false;
            decoder.bLABEL = false;
            decoder.bGS1_128 = false;
            decoder.bHANXIN = false;
            decoder.bGRIDMATRIX = false;

            return _scanner.SetSymbology(ref decoder);
        }

        /// <summary>
        /// Matching ignores case, so "EAN-13" and "ean13" both give EAN13. An empty name gives
        /// UNKNOWN. A null name throws at ToLower.
        /// </summary>
        protected SCANTYPES TypeConvert(string symbologyName)
        {
            symbologyName = symbologyName.ToLower();

            switch (symbologyName)
            {
                case "datamatrix":
                    return SCANTYPES.DATAMATRIX;
                case "ean13":
                case "ean-13":
                    return SCANTYPES.EAN13;
                case "ean-8":
                case "ean8":
                    return SCANTYPES.EAN8;
                case "pdf417":
                    return SCANTYPES.PDF417;
                case "pdf-417":
                    return SCANTYPES.PDF417;
                default:
                    // Any name containing "qr", such as "qrcode", maps to QRCODE. Other unmatched
                    // names fall through to UNKNOWN.
                    if (symbologyName.Contains("qr"))
                    {
                        return SCANTYPES.QRCODE;
                    }
                    break;
            }

            return SCANTYPES.UNKNOWN;
        }

        public void EnableDecoder(AllaRia.ScanLib.SCANTYPES type)
        {
            if (_scanner == null)
            {
                return;
            }

            // The open state is remembered so the device can be put back to closed afterwards.
            // That Close also clears _enabled.
            bool wasOpen = _isOpened;
            if (!_isOpened)
            {
                Open();    // enable module;
            }

            DECODER decoder = new DECODER();

            _scanner.GetSymbology(ref decoder);

            // Types without a case leave the flags unchanged, but the configuration is still
            // written back.
            switch (type)
            {
                case AllaRia.ScanLib.SCANTYPES.EAN8:
                    decoder.bEAN8 = true;
                    break;
                case AllaRia.ScanLib.SCANTYPES.EAN13:
                    decoder.bEAN13 = true;
                    break;
                case AllaRia.ScanLib.SCANTYPES.DATAMATRIX:
                    decoder.bDATAMATRIX = true;
                    break;
                case AllaRia.ScanLib.SCANTYPES.PDF417:
                    decoder.bPDF417 = true;
                    break;
                case AllaRia.ScanLib.SCANTYPES.QRCODE:
                    decoder.bQR = true;
                    break;
            }

            _scanner.SetSymbology(ref decoder);

            if (!wasOpen)
            {
                Close();
            }
        }

        /// <summary>
        /// Unlike EnableDecoder, this does not open the device first. It writes the configuration
        /// back in whatever state the device is in.
        /// </summary>
        public void DisableDecoder(AllaRia.ScanLib.SCANTYPES type)
        {
            if (_scanner == null)
            {
                return;
            }

            DECODER decoder = new DECODER();

            _scanner.GetSymbology(ref decoder);

            switch (type)
            {
                case AllaRia.ScanLib.SCANTYPES.EAN8:
                    decoder.bEAN8 = false;
                    break;
                case AllaRia.ScanLib.SCANTYPES.EAN13:
                    decoder.bEAN13 = false;
                    break;
                case AllaRia.ScanLib.SCANTYPES.DATAMATRIX:
                    decoder.bDATAMATRIX = false;
                    break;
                case AllaRia.ScanLib.SCANTYPES.PDF417:
                    decoder.bPDF417 = false;
                    break;
                case AllaRia.ScanLib.SCANTYPES.QRCODE:
                    decoder.bQR = false;
                    break;
            }

            _scanner.SetSymbology(ref decoder);
        }

        public void DisableAllDecoders()
        {
            DisableAll();
        }


        /// <summary>
        /// Only DATAMATRIX, PDF417 and QRCODE are handled, each by a read-modify-write of its
        /// parameter block. Other types are ignored. The uint is cast to int unchecked, so
        /// 4294967295 becomes -1.
        /// </summary>
        public void SetMinLength(AllaRia.ScanLib.SCANTYPES type, uint length)
        {
            if (_scanner == null)
            {
                return;
            }

            switch (type)
            {
                case AllaRia.ScanLib.SCANTYPES.DATAMATRIX:
                    DATAMATRIX_PARAMS dataMatrix = new DATAMATRIX_PARAMS();
                    _scanner.GetDATAMATRIX(ref dataMatrix);
                    dataMatrix.nMinLen = (int)length;
                    _scanner.SetDATAMATRIX(ref dataMatrix);
                    break;
                case AllaRia.ScanLib.SCANTYPES.PDF417:
                    PDF417_PARAMS pdf417 = new PDF417_PARAMS();
                    _scanner.GetPDF417(ref pdf417);
                    pdf417.nMinLen = (int)length;
                    _scanner.SetPDF417(ref pdf417);
                    break;
                case AllaRia.ScanLib.SCANTYPES.QRCODE:
                    QR_PARAMS qr = new QR_PARAMS();
                    _scanner.GetQR(ref qr);
                    qr.nMinLen = (int)length;
                    _scanner.SetQR(ref qr);
                    break;
            }
        }

        /// <summary>
        /// Mirrors SetMinLength for nMaxLen, with the same three types and the same unchecked cast.
        /// </summary>
        public void SetMaxLength(AllaRia.ScanLib.SCANTYPES type, uint length)
        {
            if (_scanner == null)
            {
                return;
            }

            switch (type)
            {
                case AllaRia.ScanLib.SCANTYPES.DATAMATRIX:
                    DATAMATRIX_PARAMS dataMatrix = new DATAMATRIX_PARAMS();
                    _scanner.GetDATAMATRIX(ref dataMatrix);
                    dataMatrix.nMaxLen = (int)length;
                    _scanner.SetDATAMATRIX(ref dataMatrix);
                    break;
                case AllaRia.ScanLib.SCANTYPES.PDF417:
                    PDF417_PARAMS pdf417 = new PDF417_PARAMS();
                    _scanner.GetPDF417(ref pdf417);
                    pdf417.nMaxLen = (int)length;
                    _scanner.SetPDF417(ref pdf417);
                    break;
                case AllaRia.ScanLib.SCANTYPES.QRCODE:
                    QR_PARAMS qr = new QR_PARAMS();
                    _scanner.GetQR(ref qr);
                    qr.nMaxLen = (int)length;
                    _scanner.SetQR(ref qr);
                    break;
            }
        }
            /// <summary>
            /// Returns at once when there is no imager or the device is already open.
            /// </summary>
            private void Open()
            {
            if (_scanner == null)
            {
                return;
            }

            // A second Open is skipped, so _enabled stays as last set until Close.
            if(_isOpened)
            {
                return;
            }
            
            // _enabled becomes true even if Open fails; IsEnabled still reports false because it
            // also checks _isOpened.
            _isOpened = _scanner.Open();
                _enabled = true;
            }

        /// <summary>
        /// Only sets the flag. It does not open the device, so IsEnabled stays false while
        /// _isOpened is false.
        /// </summary>
        public void Enable()
        {
            _enabled = true;
        }

        /// <summary>
        /// _isOpened becomes false only when the device reports a successful close. _enabled is
        /// cleared either way.
        /// </summary>
        private void Close()
            {
                Logger.LogMessage("Close.started");

            if (_scanner == null)
                {
                Logger.LogMessage("_scanner = null");
                return;
            }

            if (_isOpened)
            {
                _isOpened = !_scanner.Close();
            }

                _enabled = false;

                Logger.LogMessage("Close.finished");
        }

        /// <summary>
        /// Cancels any pending read and clears the flag. The device stays open.
        /// </summary>
        public void Disable()
            {
                Logger.LogMessage("Disable.started");

            if (_scanner == null)
                {
                Logger.LogMessage("_scanner = null");
                return;
            }

            _scanner.ReadCancel();

                _enabled = false;

                Logger.LogMessage("Disable.finished");
            }
            
        /// <summary>
        /// Re-registers the hot key on every call. When the scanner is not enabled it raises OnScan
        /// synchronously with a "Scanner Disabled" result and does not read. Otherwise Read starts
        /// a read whose data comes back through ImagerDataEvent.
        /// </summary>
        public void Scan()
        {
            Logger.LogMessage("Scan.started");

            if (_scanner == null)
            {
                Logger.LogMessage("_scanner = null");
                return;
            }

            _scanner.RegHotKey(1, m_nHotKeyWM, true);

            if (!IsEnabled)
            {
                Logger.LogMessage("Scan.not enabled.return");

                List<ScanData> dataResult = new List<ScanData>();

                ScanData data = new ScanData("Scanner Disabled", Results.SDK_REGISTER_EVENT_ERROR, SCANTYPES.UNKNOWN);

                dataResult.Add(data);

                ScanDataCollection scanCollection = new ScanDataCollection(dataResult.ToArray());

                ScanEvent(new ScanEventArgs(scanCollection));

                return;
            }
            _scanner.Read();
            Logger.LogMessage("Scan.finished");
        }

        /// <summary>
        /// Wait for event.
        /// </summary>
        [MTAThread]
        public AllaRia.ScanLib.ScanData ScanWait(int timeout)
            {
            // Raised before the read starts so that the handler signals waitHandle when data
            // arrives.
            isWaitingEvents = true;

            // Cleared so a result left over from an earlier scan is not returned; null after the
            // wait means nothing arrived in time. The handle is reset for the same reason.
            currentData = null;
            waitHandle.Reset();

                // Read-modify-write of the decoder options. If GetOption fails, the options stay
                // as they were and the scan still proceeds.
                DECODER_PARAMS dec_params = new DECODER_PARAMS();

                // Read the options
                if (_scanner.GetOption(ref dec_params)) 
                {
                // Set various decoder options

                dec_params.bContinueMode = false;  // Back to trigger state after 1 decode

                // Integer division turns milliseconds into seconds, so 2500 becomes 2 and anything
                // under 1000 becomes 0.
                dec_params.nTimeOut = timeout/1000;    // Decoder timeout in seconds

                    // Write the new options
                _scanner.SetOption(ref dec_params);

                }

                // Join blocks until Scan returns, and only then does the wait begin. In the
                // disabled path, OnScan fires on that thread but currentData stays null.
                Thread scanThread = new Thread(Scan);

                scanThread.Start();

                scanThread.Join();

                // Returns when the handle is set or after timeout milliseconds. The return value
                // is ignored, and the outcome is judged by currentData.
                waitHandle.WaitOne(timeout, false);

            if(currentData == null)
            {
                // TypeConvert("") yields UNKNOWN, so a timeout or a disabled scanner returns an
                // empty E_COMM_ERROR result.
                currentData = new ScanData("", Results.E_COMM_ERROR, TypeConvert(""));
            }
            
            return currentData;
        }

        /// <summary>
        /// Cancels the read and unregisters hot key id 1, but leaves the device open and _enabled
        /// unchanged. The next Scan registers the hot key again.
        /// </summary>
        public void Stop()
        {
            Logger.LogMessage("Stop.started");

            if (_scanner == null)
            {
                Logger.LogMessage("_scanner = null");
                return;
        }

            _scanner.ReadCancel();

            _scanner.UnRegHotKey(1);

            Logger.LogMessage("Stop.finished");
        }

        /// <summary>
        /// Cancels any read and turns every symbology off. The device stays open.
        /// </summary>
        public void Clear()
        {
            Logger.LogMessage("Clear.started");
            
            if (_scanner == null)
            {
                Logger.LogMessage("_scanner = null. return");
                return;
            }

           _scanner.ReadCancel();

           DisableAll();
                    
            Logger.LogMessage("Clear.finished");
        }

        public barScanStatus Status  
        {
            get {
                    // A new default status object is built on each get.
                    return new barScanStatus();
            }
        }

        /// <summary>
        /// True only when an imager exists, the device is open and _enabled is set.
        /// </summary>
        public bool IsEnabled 
        {
            get
            {
                if (_scanner == null)
                {
                    return false;
                }

                if (!_isOpened)
                {
                    return false;
                }
                
                return _enabled;
            }
         }

        public bool IsScanPending
        {
            get
            {
                return false;
            }
        }
        
        public event EventHandler<ScanEventArgs> OnScan;
        
        /// <summary>
        /// Copying the delegate to a local keeps it from becoming null between the check and the
        /// call. Handlers run on whichever thread raises the event: the imager's event thread or
        /// the thread running Scan.
        /// </summary>
        private void ScanEvent(ScanEventArgs e)
            {
            EventHandler<ScanEventArgs> handler = OnScan;

            if (handler != null)
            {
                    handler(this, e);
            }
            }

        /// <summary>
        /// Written by the imager event thread and read by the thread blocked in ScanWait.
        /// </summary>
        protected volatile ScanData currentData;

        /// <summary>
        /// Cleanup order is: Clear, unregister the hot key, close the device, unsubscribe, then
        /// null the shared imager. _owner is not cleared here. The constructor clears it.
        /// </summary>
        public void Dispose()
        {
            Logger.LogMessage("Dispose.Started");
            // Only the newest Scanner owns the shared imager; an older one leaves it alone.
            if (_scanner == null || _owner != this)
            {
                Logger.LogMessage("_scanner = null");
                return;
            }

            Clear();
            
            _scanner.UnRegHotKey(1);
            bool closed = false;
            // Up to three close attempts, with a 300 ms pause after each one, including a
            // successful one. If all three fail, about 900 ms pass and the imager is still
            // released.
            for (int i = 0; i < 3; i++)
            {
                closed = _scanner.Close();
                Thread.Sleep(300);
                if (closed)
                {
                    Logger.LogMessage("Dispose.true");
                    break;
                }
            }

            // A new delegate for the same target and method compares equal to the one added, so
            // this removes the original subscription.
            _scanner.ImagerDataEvent -= new ImagerDataDelegate(_scanner_ImagerDataEvent);
            _scanner = null;

            Logger.LogMessage("Dispose.finished");
        }
    }
}
