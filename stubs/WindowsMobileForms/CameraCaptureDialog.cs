// Stand-in for Microsoft.WindowsMobile.Forms.CameraCaptureDialog, the Windows Mobile camera dialog (a device).
// There is no camera here: ShowDialog writes a blank (white) JPEG of Resolution as
// InitialDirectory/DefaultFileName, sets FileName to it and answers OK.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace Microsoft.WindowsMobile.Forms
{
    public enum CameraCaptureStillQuality { High }
    public enum CameraCaptureMode { Still }

    public class CameraCaptureDialog : IDisposable
    {
        public CameraCaptureStillQuality StillQuality { get; set; }
        public CameraCaptureMode Mode { get; set; }
        public Form Owner { get; set; }
        public string Title { get; set; }
        public Size Resolution { get; set; }
        public string DefaultFileName { get; set; }
        public string InitialDirectory { get; set; }
        public string FileName { get; set; }

        public DialogResult ShowDialog()
        {
            string file = InitialDirectory + "/" + DefaultFileName;
            using (var bmp = new Bitmap(Resolution.Width, Resolution.Height))
            {
                using (Graphics g = Graphics.FromImage(bmp))
                    g.Clear(Color.White);
                bmp.Save(file.Replace('\\', '/'), ImageFormat.Jpeg);
            }
            FileName = file;
            return DialogResult.OK;
        }

        public void Dispose() { }
    }
}
