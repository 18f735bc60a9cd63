// Replacement for the page rendering of Spire.Pdf and of IXNERIA_CUSTOM_CONTROLS.PdfViewer,
// shared by both: PDF pages drawn by the served Docnet.Core (pdfium).
using Docnet.Core;
using Docnet.Core.Converters;
using Docnet.Core.Models;
using Docnet.Core.Readers;

namespace Stubs
{
    internal static class PdfPages
    {
        /// <summary>
        /// Opens a PDF held in memory, so the file stays free to be rewritten; pages are drawn at
        /// the given dots per inch.
        /// </summary>
        public static IDocReader Open(byte[] pdf, double dpi)
        {
            return DocLib.Instance.GetDocReader(pdf, new PageDimensions(dpi / 72));
        }

        /// <summary>
        /// Page index's pixels as B-G-R-A bytes, four per pixel, row by row, on white paper.
        /// </summary>
        public static byte[] Render(IDocReader doc, int index, out int width, out int height)
        {
            using (IPageReader page = doc.GetPageReader(index))
            {
                width = page.GetPageWidth();
                height = page.GetPageHeight();
                return page.GetImage(new NaiveTransparencyRemover());
            }
        }
    }
}
