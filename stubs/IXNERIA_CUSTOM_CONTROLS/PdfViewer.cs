// Replacement for the IXNERIA_CUSTOM_CONTROLS PDF viewer control (library not served): shows a
// PDF's pages, drawn by Docnet.Core, one under another in a scroll viewer.
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Docnet.Core.Readers;
using Stubs;

namespace IXNERIA_CUSTOM_CONTROLS
{
    public class PdfViewer : UserControl
    {
        private const double ViewDpi = 144;
        public readonly ScrollViewer pdfScrollViewer = new ScrollViewer();
        private StackPanel pages = new StackPanel();
        private string pdfPath = "";

        public PdfViewer()
        {
            pdfScrollViewer.Content = pages;
            Content = pdfScrollViewer;
        }

        /// <summary>
        /// Setting a path shows that PDF's pages, each fitted to the viewer's width; "" or a
        /// missing file leaves the viewer empty.
        /// </summary>
        public string PdfPath
        {
            get { return pdfPath; }
            set
            {
                pdfPath = value;
                pages.Children.Clear();
                if (!File.Exists(value))
                    return;
                using (IDocReader doc = PdfPages.Open(File.ReadAllBytes(value), ViewDpi))
                {
                    for (int i = 0; i < doc.GetPageCount(); i++)
                    {
                        int width, height;
                        byte[] bgra = PdfPages.Render(doc, i, out width, out height);
                        BitmapSource page = BitmapSource.Create(width, height, ViewDpi, ViewDpi, PixelFormats.Bgra32, null, bgra, width * 4);
                        pages.Children.Add(new Image { Source = page, Margin = new Thickness(0, 0, 0, 10) });
                    }
                }
            }
        }
    }
}
