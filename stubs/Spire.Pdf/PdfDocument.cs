// Replacement for Spire.PDF's PdfDocument (library not served): loads a PDF and prints every page
// on the default printer, the pages drawn by Docnet.Core.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Runtime.InteropServices;
using Docnet.Core.Readers;
using Stubs;

namespace Spire.Pdf
{
    public class PdfDocument
    {
        private const double PrintDpi = 300;
        private byte[] pdf;

        public void LoadFromFile(string path)
        {
            pdf = File.ReadAllBytes(path);
        }

        /// <summary>
        /// Each page is drawn one at a time, fitted to the paper with its proportions kept, from the
        /// paper's corner rather than the printable area's.
        /// </summary>
        public void Print()
        {
            using (IDocReader doc = PdfPages.Open(pdf, PrintDpi))
            using (PrintDocument printDocument = new PrintDocument())
            {
                int next = 0;
                printDocument.PrintPage += (sender, e) =>
                {
                    using (Bitmap page = toBitmap(doc, next++))
                    {
                        float scale = Math.Min(e.PageBounds.Width / (float)page.Width, e.PageBounds.Height / (float)page.Height);
                        e.Graphics.TranslateTransform(-e.PageSettings.HardMarginX, -e.PageSettings.HardMarginY);
                        e.Graphics.DrawImage(page, 0, 0, page.Width * scale, page.Height * scale);
                    }
                    e.HasMorePages = next < doc.GetPageCount();
                };
                printDocument.Print();
            }
        }

        private static Bitmap toBitmap(IDocReader doc, int index)
        {
            int width, height;
            byte[] bgra = PdfPages.Render(doc, index, out width, out height);
            Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            Marshal.Copy(bgra, 0, data.Scan0, bgra.Length);
            bitmap.UnlockBits(data);
            return bitmap;
        }
    }
}
