// Stands in for the M3 terminal's ImagerNet SDK (the barcode imager): only what the scanner plug-in calls.
// The barcode in front of the imager is the first line of the text file named by IMAGER_INPUT,
// "<symbology>\t<text>" with the symbology as the driver names it (PDF417, DataMatrix, QR Code, EAN-13, EAN-8).
using System;
using System.IO;
using System.Text;
using System.Threading;

namespace ImagerNet
{
    public struct DECODER
    {
        public bool bAZTEC, bCODABAR, bCODE11, bCODE128, bCODE39, bCODE49, bCODE93, bCOMPOSITE, bDATAMATRIX, bEAN8,
            bEAN13, bINT25, bMAXICODE, bMICROPDF, bOCR, bPDF417, bPOSTNET, bQR, bRSS, bUPCA, bUPCE, bISBT, bBPO,
            bCANPOST, bAUSPOST, bIATA25, bCODABLOCK, bJAPOST, bPLANET, bDUTCHPOST, bMSI, bTLCODE39, bSTRT25,
            bMATRIX25, bPLESSEY, bCHINAPOST, bKOREAPOST, bTELEPEN, bCODE16K, bPOSICODE, bCOUPONCODE, bUSPS4CB,
            bIDTAG, bLABEL, bGS1_128, bHANXIN, bGRIDMATRIX;
    }

    /// <summary>Decoder options; nTimeOut is the read timeout in seconds.</summary>
    public struct DECODER_PARAMS
    {
        public bool bContinueMode;
        public int nTimeOut;
    }

    public struct DATAMATRIX_PARAMS { public int nMinLen, nMaxLen; }
    public struct PDF417_PARAMS { public int nMinLen, nMaxLen; }
    public struct QR_PARAMS { public int nMinLen, nMaxLen; }

    public class ImagerDataArgs : EventArgs
    {
        public ImagerDataArgs(string scanData, string scanType)
        {
            ScanData = scanData;
            ScanType = scanType;
        }
        public string ScanData { get; private set; }
        public string ScanType { get; private set; }
    }

    public delegate void ImagerDataDelegate(object sender, ImagerDataArgs e);

    public class Imager
    {
        private readonly object sync = new object();
        private readonly SynchronizationContext context = SynchronizationContext.Current;
        private DECODER decoder;
        private DECODER_PARAMS options = new DECODER_PARAMS { nTimeOut = 60 };
        private DATAMATRIX_PARAMS dataMatrix = new DATAMATRIX_PARAMS { nMinLen = 1, nMaxLen = 3116 };
        private PDF417_PARAMS pdf417 = new PDF417_PARAMS { nMinLen = 1, nMaxLen = 2710 };
        private QR_PARAMS qr = new QR_PARAMS { nMinLen = 1, nMaxLen = 7089 };
        private bool opened;
        private int readId;

        /// <summary>Raised on the thread that created the Imager (its SynchronizationContext), else on the reader.</summary>
        public event ImagerDataDelegate ImagerDataEvent;

        public bool Open() { lock (sync) return opened = true; }
        public bool Close() { lock (sync) { ReadCancel(); opened = false; return true; } }
        public bool RegHotKey(int id, int key, bool enable) { return true; }
        public bool UnRegHotKey(int id) { return true; }

        public bool GetSymbology(ref DECODER d) { lock (sync) d = decoder; return true; }
        public bool SetSymbology(ref DECODER d) { lock (sync) decoder = d; return true; }
        public bool GetOption(ref DECODER_PARAMS p) { lock (sync) p = options; return true; }
        public bool SetOption(ref DECODER_PARAMS p) { lock (sync) options = p; return true; }
        public bool GetDATAMATRIX(ref DATAMATRIX_PARAMS p) { lock (sync) p = dataMatrix; return true; }
        public bool SetDATAMATRIX(ref DATAMATRIX_PARAMS p) { lock (sync) dataMatrix = p; return true; }
        public bool GetPDF417(ref PDF417_PARAMS p) { lock (sync) p = pdf417; return true; }
        public bool SetPDF417(ref PDF417_PARAMS p) { lock (sync) pdf417 = p; return true; }
        public bool GetQR(ref QR_PARAMS p) { lock (sync) p = qr; return true; }
        public bool SetQR(ref QR_PARAMS p) { lock (sync) qr = p; return true; }

        /// <summary>Starts a read on an open imager (cancelling one still pending) and returns at once.</summary>
        public bool Read()
        {
            int id;
            DateTime end;
            lock (sync)
            {
                if (!opened) return false;
                id = ++readId;
                end = DateTime.UtcNow.AddSeconds(options.nTimeOut);
            }
            string file = Environment.GetEnvironmentVariable("IMAGER_INPUT");
            new Thread(() => Wait(id, file, end)) { IsBackground = true }.Start();
            return true;
        }

        public bool ReadCancel() { lock (sync) readId++; return true; }

        private bool Pending(int id) { lock (sync) return id == readId; }

        private void Wait(int id, string file, DateTime end)
        {
            while (Pending(id) && DateTime.UtcNow < end)
            {
                string[] line = TakeLine(file);
                if (line == null) { Thread.Sleep(100); continue; }
                if (line.Length < 2 || !Decodes(line[0], line[1].Length)) continue;
                lock (sync) { if (id != readId) return; readId++; }
                var args = new ImagerDataArgs(line[1], line[0]);
                if (context != null) context.Post(_ => Raise(args), null);
                else Raise(args);
                return;
            }
        }

        private void Raise(ImagerDataArgs args)
        {
            ImagerDataDelegate handler = ImagerDataEvent;
            if (handler != null) handler(this, args);
        }

        /// <summary>Removes and returns the first line of the input file split at its tab; null when there is none.</summary>
        private static string[] TakeLine(string file)
        {
            try
            {
                if (string.IsNullOrEmpty(file) || !File.Exists(file)) return null;
                using (var fs = new FileStream(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                    string text = new StreamReader(fs, Encoding.UTF8).ReadToEnd();
                    if (text.Length == 0) return null;
                    int nl = text.IndexOf('\n');
                    byte[] rest = Encoding.UTF8.GetBytes(nl < 0 ? "" : text.Substring(nl + 1));
                    fs.SetLength(0);
                    fs.Write(rest, 0, rest.Length);
                    return (nl < 0 ? text : text.Substring(0, nl)).TrimEnd('\r').Split(new[] { '\t' }, 2);
                }
            }
            catch (IOException) { return null; }
        }

        /// <summary>True when the symbology is enabled and the length is within its bounds (where it has them).</summary>
        private bool Decodes(string symbology, int length)
        {
            lock (sync)
            {
                switch (symbology)
                {
                    case "PDF417": return decoder.bPDF417 && length >= pdf417.nMinLen && length <= pdf417.nMaxLen;
                    case "DataMatrix": return decoder.bDATAMATRIX && length >= dataMatrix.nMinLen && length <= dataMatrix.nMaxLen;
                    case "QR Code": return decoder.bQR && length >= qr.nMinLen && length <= qr.nMaxLen;
                    case "EAN-13": return decoder.bEAN13;
                    case "EAN-8": return decoder.bEAN8;
                    default: return false;
                }
            }
        }
    }
}
