// Stand-in for PrintCENET (IneSoft PrintCE for .NET CF), the printing library that Print and TextTable drive.
// There is no printer here: the setup dialogs answer OK and the document is written to PDFFile as an A4 PDF
// by PDFsharp, in the DejaVu Sans fonts (Cyrillic). Coordinates and sizes are in MeasureUnit, relative to the
// margins; PageWidth/PageHeight are the size inside them; y is the top of the text.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace PrintCENET
{
    public enum MeasureUnit { kPoints, kMillimeters, kCentimeters, kInches, kPixels }
    public enum TextHorAlign { hLeft, hCenter }
    public enum TextVertAlign { vTop, vCenter }

    public struct PrintInfo
    {
        public int printer, port, color_mode, paper, paper_width, paper_height, start_page, end_page;
        public bool portrait, draft_mode;
    }

    public class PrintCE
    {
        PdfDocument doc;
        XGraphics gfx;
        bool portrait = true;

        public int Language { get; set; }
        public bool SilentMode { get; set; }
        public MeasureUnit MeasureUnit { get; set; } = MeasureUnit.kPoints;
        public string PDFFile { get; set; }
        public double LeftMargin { get; set; }
        public double RightMargin { get; set; }
        public double TopMargin { get; set; }
        public double BottomMargin { get; set; }
        public double FontSize { get; set; } = 10;
        public bool FontBold { get; set; }
        public Color LineColor { get; set; } = Color.Black;
        public double LineWidth { get; set; } = 1;
        public TextHorAlign TextHorAlign { get; set; }
        public TextVertAlign TextVertAlign { get; set; }

        static PrintCE()
        {
            if (GlobalFontSettings.FontResolver == null)
                GlobalFontSettings.FontResolver = new DejaVuResolver();
        }

        public void Init(string regKey) { }

        public void UnInit()
        {
            gfx?.Dispose();
            gfx = null;
            doc = null;
        }

        public bool SetupDlg(IntPtr owner) { return true; }

        public bool SilentPrintSetup(IntPtr owner, PrintInfo pi)
        {
            portrait = pi.portrait;
            return true;
        }

        // A4 is 595 x 842 points.
        double PaperW { get { return portrait ? 595 : 842; } }
        double PaperH { get { return portrait ? 842 : 595; } }
        public double PageWidth { get { return FromPt(PaperW) - LeftMargin - RightMargin; } }
        public double PageHeight { get { return FromPt(PaperH) - TopMargin - BottomMargin; } }

        static double PointsPer(MeasureUnit u)
        {
            switch (u)
            {
                case MeasureUnit.kMillimeters: return 72 / 25.4;
                case MeasureUnit.kCentimeters: return 72 / 2.54;
                case MeasureUnit.kInches: return 72;
                case MeasureUnit.kPixels: return 72.0 / 96;
                default: return 1;
            }
        }

        public double ConvertValue(double value, MeasureUnit from, MeasureUnit to)
        {
            return value * PointsPer(from) / PointsPer(to);
        }

        double Pt(double v) { return v * PointsPer(MeasureUnit); }
        double FromPt(double v) { return v / PointsPer(MeasureUnit); }
        double X(double x) { return Pt(LeftMargin + x); }
        double Y(double y) { return Pt(TopMargin + y); }

        public void StartDoc()
        {
            doc = new PdfDocument();
        }

        // Each call begins a new page.
        public void StartPage()
        {
            gfx?.Dispose();
            PdfPage page = doc.AddPage();
            page.Size = PageSize.A4;
            page.Orientation = portrait ? PageOrientation.Portrait : PageOrientation.Landscape;
            gfx = XGraphics.FromPdfPage(page);
        }

        public void EndDoc()
        {
            gfx?.Dispose();
            gfx = null;
            doc.Save(PDFFile.Replace('\\', '/'));
            doc = null;
        }

        XFont Font { get { return new XFont("DejaVu Sans", FontSize, FontBold ? XFontStyleEx.Bold : XFontStyleEx.Regular); } }

        XGraphics Measurer { get { return gfx ?? XGraphics.CreateMeasureContext(new XSize(PaperW, PaperH), XGraphicsUnit.Point, XPageDirection.Downwards); } }

        double WidthPt(string s, XFont f) { return Measurer.MeasureString(s, f).Width; }

        public double GetTextWidth(string text) { return FromPt(WidthPt(text, Font)); }

        public double GetTextHeight(string text) { return FromPt(Font.GetHeight()); }

        // Words are wrapped to the width; '\n' starts a new line; a word wider than the box is cut.
        List<string> Wrap(string text, double widthPt, XFont f)
        {
            var lines = new List<string>();
            foreach (string para in (text ?? "").TrimEnd('\n').Split('\n'))
            {
                string line = "";
                foreach (string word in para.Split(' '))
                {
                    string w = word;
                    string next = line.Length == 0 ? w : line + " " + w;
                    if (WidthPt(next, f) <= widthPt) { line = next; continue; }
                    if (line.Length > 0) lines.Add(line);
                    while (w.Length > 1 && WidthPt(w, f) > widthPt)
                    {
                        int n = w.Length - 1;
                        while (n > 1 && WidthPt(w.Substring(0, n), f) > widthPt) n--;
                        lines.Add(w.Substring(0, n));
                        w = w.Substring(n);
                    }
                    line = w;
                }
                lines.Add(line);
            }
            return lines;
        }

        public double GetTextFlowHeight(string text, double width)
        {
            XFont f = Font;
            return FromPt(Wrap(text, Pt(width), f).Count * f.GetHeight());
        }

        public void DrawTextFlow(string text, double x, double y, double width, double height)
        {
            XFont f = Font;
            List<string> lines = Wrap(text, Pt(width), f);
            double lh = f.GetHeight();
            double top = Y(y);
            if (TextVertAlign == TextVertAlign.vCenter)
                top += (Pt(height) - lines.Count * lh) / 2;
            foreach (string line in lines)
            {
                double left = X(x);
                if (TextHorAlign == TextHorAlign.hCenter)
                    left += (Pt(width) - WidthPt(line, f)) / 2;
                gfx.DrawString(line, f, XBrushes.Black, left, top, XStringFormats.TopLeft);
                top += lh;
            }
        }

        // Draws at (x, y) as the top-left; '\n' starts a new line.
        public void DrawText(string text, double x, double y)
        {
            DrawAlignedText(text, x, y, TextHorAlign.hLeft, TextVertAlign.vTop);
        }

        // (x, y) is the anchor: hCenter centres the text on x, vCenter on y.
        public void DrawAlignedText(string text, double x, double y, TextHorAlign hor, TextVertAlign vert)
        {
            XFont f = Font;
            string[] lines = (text ?? "").Split('\n');
            double lh = f.GetHeight();
            double top = Y(y) - (vert == TextVertAlign.vCenter ? lines.Length * lh / 2 : 0);
            foreach (string line in lines)
            {
                double left = X(x) - (hor == TextHorAlign.hCenter ? WidthPt(line, f) / 2 : 0);
                gfx.DrawString(line, f, XBrushes.Black, left, top, XStringFormats.TopLeft);
                top += lh;
            }
        }

        XPen Pen { get { return new XPen(XColor.FromArgb(LineColor.A, LineColor.R, LineColor.G, LineColor.B), Pt(LineWidth)); } }

        public void DrawLine(double x1, double y1, double x2, double y2)
        {
            gfx.DrawLine(Pen, X(x1), Y(y1), X(x2), Y(y2));
        }

        public void DrawRect(double x1, double y1, double x2, double y2)
        {
            gfx.DrawRectangle(Pen, X(Math.Min(x1, x2)), Y(Math.Min(y1, y2)), Pt(Math.Abs(x2 - x1)), Pt(Math.Abs(y2 - y1)));
        }

        // With scale the image fills width x height (height 0 keeps its aspect); without, it keeps
        // its own size at 96 pixels per inch. False when the image cannot be drawn.
        public bool DrawBitmap(Bitmap bmp, double x, double y, double width, double height, bool scale)
        {
            try
            {
                using (var ms = new MemoryStream())
                {
                    bmp.Save(ms, ImageFormat.Jpeg);
                    ms.Position = 0;
                    using (XImage img = XImage.FromStream(ms))
                    {
                        double w = scale ? Pt(width) : bmp.Width * 0.75;
                        double h = scale && height > 0 ? Pt(height) : w * bmp.Height / bmp.Width;
                        gfx.DrawImage(img, X(x), Y(y), w, h);
                    }
                }
                return true;
            }
            catch (Exception) { return false; }
        }

        // Every family maps to DejaVu Sans (regular or bold), which has Cyrillic.
        class DejaVuResolver : IFontResolver
        {
            const string Dir = "/usr/share/fonts/truetype/dejavu/";

            public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
            {
                return new FontResolverInfo(isBold ? "DejaVuSans-Bold" : "DejaVuSans");
            }

            public byte[] GetFont(string faceName)
            {
                return File.ReadAllBytes(Dir + faceName + ".ttf");
            }
        }
    }
}
