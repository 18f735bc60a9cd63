/*
 * Lets the user edit, save, print and mail an inspection report for one job, kept as an XML file
 * and a PDF file in that job's folder. The caller sets reportName, xmlName and reportJob; on
 * Loaded, SetJobReport builds both paths and ReadReport either loads the existing XML or builds a
 * new report from settings and the job's media files. The result sits in reportInfo, which becomes
 * the DataContext for the bound editor. The print, mail and done buttons each call SaveXMLReport
 * and then SavePdfReport, so the PDF they use is rebuilt from the current state of reportInfo.
 */
using Google.Apis.Auth.OAuth2;
using Google.Apis.Services;
using Google.Apis.Upload;
using Google.Apis.YouTube.v3;
using Google.Apis.YouTube.v3.Data;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Microsoft.Win32;
using SymeTra.Controls.Data;
using SymeTra.Data;
using SymeTra.Properties;
using Shell32;
using Spire.Pdf;
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml;
using System.Drawing;
using System.Security.Cryptography;
using System.Net.Mail;
using System.Net.Mime;
using System.Xml.Serialization;
using System.Collections.ObjectModel;

namespace SymeTra.Controls
{
    /// <summary>
    /// Report.xaml 的交互逻辑
    /// </summary>
    public partial class Report : UserControl
    {
        /// <summary>
        /// Main window, cached in the constructor; it supplies defaultPath, the job list, the
        /// settings tab and the reports tab used throughout.
        /// </summary>
        MainWindow _main;
        /// <summary>
        /// Base name of the PDF file, and part of the history entry; the report is only built on
        /// load when this and reportJob are both non-empty.
        /// </summary>
        public string reportName = string.Empty;
        /// <summary>
        /// Base name of the XML file, kept apart from reportName so the two files can be named
        /// differently.
        /// </summary>
        public string xmlName = string.Empty;
        public string reportJob = string.Empty;
        /// <summary>
        /// The report model. ReadReport and loadXML replace it, so bindings only see a new instance
        /// once ReadReport assigns it to DataContext.
        /// </summary>
        public ReportInfo reportInfo = new ReportInfo();
        public string reportPath = string.Empty;
        public string reportPdfPath = string.Empty;
        /// <summary>
        /// Set by any bound text edit, cleared after loading an existing XML file, and set on a new
        /// report only when the reports tab is on page 1.
        /// </summary>
        public bool isChanged = false;
        /// <summary>
        /// Raised when building the PDF fails during a publish-job save, where no dialog is shown.
        /// </summary>
        public bool needUpdateLink = false;
        public Report()
        {
            InitializeComponent();
            _main = Application.Current.MainWindow as MainWindow;
            Loaded += Report_Loaded;
        }

        /// <summary>
        /// The report is built here rather than in the constructor, because the caller fills in
        /// reportName and reportJob after construction.
        /// </summary>
        private void Report_Loaded(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(reportName) && !string.IsNullOrEmpty(reportJob))
            {
                SetJobReport();
            }
            this.txtDate.Text = (string)Application.Current.FindResource("txtDate1") + ":";
        }

        /// <summary>
        /// Paths are joined with forward slashes. For example, defaultPath "D:/Jobs/", job "J1",
        /// xmlName "r" and reportName "R1" give "D:/Jobs/J1/r.xml" and "D:/Jobs/J1/R1.pdf".
        /// </summary>
        public void SetJobReport()
        {
            this.reportPath = _main.defaultPath + this.reportJob + "/" + this.xmlName + ".xml";
            this.reportPdfPath = _main.defaultPath + this.reportJob + "/" + this.reportName + ".pdf";
            ReadReport();
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Hyperlink)
            {
                Hyperlink h = sender as Hyperlink;
                if (!string.IsNullOrEmpty(h.NavigateUri.ToString()))
                {
                    // Hands the link to the shell, which opens it with the default handler for its
                    // scheme.
                    Process.Start(h.NavigateUri.ToString());
                }
            }
        }

        private void BtnPrint_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Both files are written first, so the printout matches the current edits rather
                // than an older PDF.
                SaveXMLReport();
                SavePdfReport();
                if (!string.IsNullOrEmpty(reportName) && File.Exists(reportPdfPath))
                {
                    // Spire.Pdf is used only for printing; the PDF itself is written with
                    // iTextSharp in SavePdfReport.
                    Spire.Pdf.PdfDocument doc = new Spire.Pdf.PdfDocument();
                    doc.LoadFromFile(reportPdfPath);
                    doc.Print();
                }
                else
                {
                    MsgBox msgBox = new MsgBox();
                    msgBox.SetHintText((string)Application.Current.FindResource("txtExportReportFirst"), true, false);
                    msgBox.ShowDialog();
                }
            }
            catch (Exception err)
            {
                MsgBox msgBox = new MsgBox();
                msgBox.SetHintText((string)Application.Current.FindResource("txtPrinterError"), true, false);
                msgBox.ShowDialog();
                AppLogger.LogException(err);
            }
        }

        private void BtnAddMediaFiles_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "vedio files (*.mp4; *.jpg)|*.mp4; *.jpg";
            openFileDialog.InitialDirectory = (_main.defaultPath + reportJob).Replace("/", "\\");
            // Only .mp4 and .jpg files can be picked. The dialog opens in the job folder, with its
            // slashes turned into backslashes.
            if (openFileDialog.ShowDialog() == true)
            {
                FilesInfo filesInfo = new FilesInfo();
                filesInfo.Path = openFileDialog.FileName;
                filesInfo.Name = openFileDialog.SafeFileName;
                string path = openFileDialog.FileName.Replace("/", "\\");
                // Asks the Windows Shell for the chosen file's folder, so that the details shown
                // in Explorer can be read for that file.
                Folder objFolder = ((Shell)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("13709620-C279-11CE-A49E-444553540000")))).NameSpace(path.Substring(0, path.LastIndexOf("\\")));
                FolderItem folderItem = objFolder.ParseName(path.Substring(path.LastIndexOf("\\") + 1));
                // Shell detail column 27 is stored as Duration and column 1 as Size, both as the
                // display strings the Shell returns.
                filesInfo.Duration = objFolder.GetDetailsOf(folderItem, 27);
                filesInfo.Size = objFolder.GetDetailsOf(folderItem, 1);

                int last = openFileDialog.FileName.LastIndexOf('.');
                // Sidecar text files share the media file's base name. For example,
                // "C:\J\video\a.mp4" reads its comments from "C:\J\video\a.txt" and its link from
                // "C:\J\video\a_lin.txt".
                string commentPath = openFileDialog.FileName.Remove(last) + ".txt";
                filesInfo.Comments = SelectedJob.getCommentsContent(commentPath);
                string linkPath = openFileDialog.FileName.Remove(last) + "_lin.txt";
                filesInfo.LinkPath = SelectedJob.getCommentsContent(linkPath);
                bool isExist = false;
                foreach (FilesInfo i in reportInfo.FileLst)
                {
                    // Paths are compared without regard to case, against both the raw dialog path
                    // and its backslash form. Re-adding a file refreshes the existing entry's
                    // details instead of adding a duplicate.
                    if (i.Path.ToLower() == filesInfo.Path.ToLower() || i.Path.ToLower() == path.ToLower())
                    {
                        isExist = true;
                        i.Name = filesInfo.Name;
                        i.Duration = filesInfo.Duration;
                        i.Size = filesInfo.Size;
                        i.Comments = filesInfo.Comments;
                        i.LinkPath = filesInfo.LinkPath;
                        break;
                    }
                    else
                    {
                        continue;
                    }
                }
                if (!isExist)
                {
                    // FileLst is an ObservableCollection, so the bound list shows the new row
                    // right away.
                    reportInfo.FileLst.Add(filesInfo);
                }
            }
        }

        private void BtnMail_Click(object sender, RoutedEventArgs e)
        {
            SaveXMLReport();
            SavePdfReport();
            if (!string.IsNullOrEmpty(reportPdfPath) && File.Exists(reportPdfPath))
            {
                // The PDF is attached and the send popup is opened with "Report" and an empty
                // string.
                MAPI mapi = new MAPI();
                mapi.AddAttachment(reportPdfPath);
                mapi.SendMailPopup("Report", "");
            }
            else
            {
                MessageBox.Show((string)Application.Current.FindResource("txtExportReportFirst"));
            }
        }

        private void BtnDone_Click(object sender, RoutedEventArgs e)
        {
            SaveXMLReport();
            SavePdfReport();

            // Drops the last entry of the main window's lstLastIndex; RemoveAt throws if that list
            // is empty.
            _main.lstLastIndex.RemoveAt(_main.lstLastIndex.Count - 1);
            _main.txtAction.Text = (string)Application.Current.FindResource("txtReports");
            // Reloads the reports list so it shows the report just saved, then returns it to page
            // 0.
            _main.reportsTab.loadReport();
            _main.reportsTab.navigate.PageIndex = 0;
        }

        private void BtnRemoveFile_Click(object sender, RoutedEventArgs e)
        {
            // Each row's remove button has that row's FilesInfo as its DataContext, so the entry
            // is removed by reference.
            if(sender is Button && ((Button)sender).DataContext is FilesInfo)
            {
                FilesInfo n = (FilesInfo)((Button)sender).DataContext;
                reportInfo.FileLst.Remove(n);
            }
        }

        private void WebsiteHyperLink_Click(object sender, RoutedEventArgs e)
        {
            
        }

        public void setDoneStatus(bool value)
        {
            // Dispatcher.Invoke lets callers on other threads change the button state; the call
            // blocks until the UI thread has run it.
            Dispatcher.Invoke(new Action(() =>
            {
                this.btnDone.IsEnabled = value;
            }));
        }

        /// <summary>
        /// Reads the XML as a flat stream and matches elements by name, whatever their nesting. A
        /// file entry is committed only when its Comments element is read, so Comments must come
        /// after the other fields of each file, as SaveXMLReport writes them.
        /// </summary>
        public void loadXML(string reportPath)
        {
            XmlTextReader reader = new XmlTextReader(reportPath);
            // With no resolver, external entities and DTDs in the file are not fetched.
            reader.XmlResolver = null;
            try
            {
                this.reportInfo = new ReportInfo();
                this.reportInfo.FileLst = new ObservableCollection<FilesInfo>();
                FilesInfo filesInfo = new FilesInfo();
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        if (reader.Name == "Summary")
                        {
                            this.reportInfo.Summary = reader.ReadElementString().Trim();
                        }
                        if (reader.Name == "Address")
                        {
                            this.reportInfo.Address = reader.ReadElementString().Trim();
                        }
                        if (reader.Name == "LogoPath")
                        {
                            string logoPath = reader.ReadElementString().Trim();
                            // A logo path that is empty or points to a missing file falls back to
                            // the logo path in settings.
                            if(string.IsNullOrEmpty(logoPath) || !File.Exists(logoPath))
                            {
                                logoPath = Properties.Settings.Default.LogoImagePath;
                            }
                            this.reportInfo.LogoPath = logoPath;
                        }
                        if (reader.Name == "Date")
                        {
                            this.reportInfo.Date = reader.ReadElementString().Trim();
                        }
                        if (reader.Name == "Path")
                        {
                            filesInfo.Path = reader.ReadElementString().Trim();
                        }
                        if (reader.Name == "Name")
                        {
                            filesInfo.Name = reader.ReadElementString().Trim();
                        }
                        if (reader.Name == "Duration")
                        {
                            filesInfo.Duration = reader.ReadElementString().Trim();
                        }
                        if (reader.Name == "Size")
                        {
                            filesInfo.Size = reader.ReadElementString().Trim();
                        }
                        if (reader.Name == "Link")
                        {
                            filesInfo.LinkPath = reader.ReadElementString().Trim();
                        }
                        if (reader.Name == "Comments")
                        {
                            filesInfo.Comments = reader.ReadElementString().Trim();
                            this.reportInfo.FileLst.Add(filesInfo);
                            // A new object starts the next entry, so the one just added is not
                            // changed by later elements.
                            filesInfo = new FilesInfo();
                        }
                    }
                }
            }
            catch (Exception err)
            {
                AppLogger.LogException(err);
            }
            finally
            {
                reader.Close();
            }
        }

        /// <summary>
        /// Handles two cases: an existing XML file is loaded and recorded in the history, and
        /// otherwise a new report is made from settings, today's date and the job's files.
        /// </summary>
        public void ReadReport()
        {
            this.reportInfo = new ReportInfo();
            this.reportInfo.FileLst = new ObservableCollection<FilesInfo>();
            if (File.Exists(this.reportPath))
            {
                SaveReportToHistory();
                this.loadXML(this.reportPath);
            }
            else
            {
                // setLogo also shows the logo, writes the chosen path back to settings and sets it
                // on reportInfo.
                setLogo();
                if (!string.IsNullOrEmpty(Properties.Settings.Default.Address))
                {
                    this.txtAddress.Text = Properties.Settings.Default.Address;
                }
                else
                {
                    // When no address is saved in settings, the address from the settings tab is
                    // used.
                    this.txtAddress.Text = _main.settingsTab.settingItems.address;
                }
                this.reportInfo.Address = this.txtAddress.Text;
                // Only the date part of the current time is used, formatted with the current
                // culture's short date pattern.
                this.txtdate.Text = DateTime.Now.Date.ToShortDateString();
                this.reportInfo.Date = this.txtdate.Text;
                foreach (Job i in _main.jobLstOnLocal)
                {
                    // Only the first job whose name matches reportJob is used, and the loop stops
                    // after it.
                    if (i.Name == this.reportJob)
                    {
                        foreach (JobFile j in i.FilesList)
                        {
                            FilesInfo filesInfo = new FilesInfo();
                            if (j.isVideo())
                            {
                                // Videos are looked up in the job's "video" subfolder and all
                                // other files in "Images". For example, job "J1" with "a.mp4"
                                // gives defaultPath + "J1\video\a.mp4", with slashes turned into
                                // backslashes.
                                filesInfo.Path = (_main.defaultPath + i.Name + "\\video\\" + j.FileName).Replace("/", "\\");
                            }
                            else
                            {
                                filesInfo.Path = (_main.defaultPath + i.Name + "\\Images\\" + j.FileName).Replace("/", "\\");
                            }
                            
                            filesInfo.Name = j.FileName;
                            string path = filesInfo.Path.Replace("/", "\\");
                            Folder objFolder = ((Shell)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("13709620-C279-11CE-A49E-444553540000")))).NameSpace(path.Substring(0, path.LastIndexOf("\\")));
                            // When the Shell cannot resolve the folder, the file is left out of
                            // the report entirely.
                            if (objFolder != null)
                            {
                                FolderItem folderItem = objFolder.ParseName(path.Substring(path.LastIndexOf("\\") + 1));
                                filesInfo.Duration = objFolder.GetDetailsOf(folderItem, 27);
                                filesInfo.Size = objFolder.GetDetailsOf(folderItem, 1);
                                int last = filesInfo.Path.LastIndexOf('.');
                                string commentPath = filesInfo.Path.Remove(last) + ".txt";
                                filesInfo.Comments = SelectedJob.getCommentsContent(commentPath);
                                string linkPath = filesInfo.Path.Remove(last) + "_lin.txt";
                                filesInfo.LinkPath = SelectedJob.getCommentsContent(linkPath);
                                this.reportInfo.FileLst.Add(filesInfo);
                            }
                        }
                        break;
                    }
                }
            }
            // Covers XML files that have no logo, so the PDF and the view always have a logo
            // source.
            if (string.IsNullOrEmpty(this.reportInfo.LogoPath))
            {
                this.reportInfo.LogoPath = "pack://application:,,,/Fenrivio Pipeline Reporting Inspection Software;component/Image/logo.png";
            }
            this.DataContext = this.reportInfo;
            // Loading an existing report counts as unchanged. A new report is marked changed only
            // when the reports tab is on page 1, and otherwise the flag is left as it was.
            if (File.Exists(this.reportPath))
            {
                isChanged = false;
            }
            else
            {
                if (_main.reportsTab.navigate.PageIndex == 1)
                {
                    isChanged = true;
                }
            }
        }

        /// <summary>
        /// Picks the logo from settings and falls back to the embedded application logo when that
        /// setting is empty or names a missing file.
        /// </summary>
        private void setLogo()
        {
            string logoPath = Properties.Settings.Default.LogoImagePath;
            if (string.IsNullOrEmpty(logoPath))
            {
                logoPath = "pack://application:,,,/Fenrivio Pipeline Reporting Inspection Software;component/Image/logo.png";
            }
            else if (!File.Exists(logoPath))
            {
                logoPath = "pack://application:,,,/Fenrivio Pipeline Reporting Inspection Software;component/Image/logo.png";
            }
            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.UriSource = new Uri(logoPath, UriKind.RelativeOrAbsolute);
            // OnLoad decodes the whole image at EndInit, so the logo file is not held open
            // afterwards.
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.EndInit();
            this.mtLogo.Source = bitmap;
            // The chosen path, including the fallback, is saved to settings; SaveXMLReport later
            // writes it from there.
            Properties.Settings.Default.LogoImagePath = logoPath;
            Properties.Settings.Default.Save();
            this.reportInfo.LogoPath = logoPath;
        }

        /// <summary>
        /// Keeps a most-recent-first list of entries of the form
        /// "Report:&lt;reportName&gt;:&lt;reportJob&gt;". An entry already in the list is moved to
        /// the front. When a new entry is added to a list of 6, the sixth is removed first, so the
        /// list stays at 6.
        /// </summary>
        public void SaveReportToHistory()
        {
            //save the report into history
            object obj = Properties.Settings.Default["HistoryList"];
            List<string> hisList = new List<string>();
            if (obj != null)
            {
                hisList = Properties.Settings.Default["HistoryList"] as List<string>;
            }
            if (hisList.Contains("Report:" + reportName + ":" + reportJob))
            {
                hisList.Remove("Report:" + reportName + ":" + reportJob);
            }
            else
            {
                if (hisList.Count >= 6)
                {
                    hisList.RemoveAt(5);
                }
            }
            hisList.Insert(0, "Report:" + reportName + ":" + reportJob);
            Properties.Settings.Default["HistoryList"] = hisList;
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Builds the PDF in three parts: a header row with the address, logo and date; the summary
        /// at 16 pt between blank rows; and a two-column table with one row per file, holding its
        /// thumbnail and name, then its details and comments. FileMode.Create overwrites any
        /// earlier PDF.
        /// </summary>
        public void SavePdfReport()
        {
            Document doc = new Document(iTextSharp.text.PageSize.A4, 50, 50, 50, 50);
            FileStream fs = null;
            try
            {
                fs = new FileStream(this.reportPdfPath, FileMode.Create);
                PdfWriter.GetInstance(doc, fs);
                doc.Open();
                PdfPTable table = new PdfPTable(3);
                float[] widths = new float[] { 40f, 30f, 30f };
                table.SetWidths(widths);
                table.WidthPercentage = 100;
                table.DefaultCell.Padding = 5;
                table.DefaultCell.BorderWidth = 0;
                table.DefaultCell.HorizontalAlignment = Element.ALIGN_CENTER;
                table.DefaultCell.VerticalAlignment = Element.ALIGN_MIDDLE;

                string lan = Properties.Settings.Default.DisplayLanguage;
                bool isNonLatinScript = false;
                // For these display languages the text is set in Arial, embedded with Identity-H
                // encoding so the glyphs of non-Latin scripts can be drawn. All other languages
                // use FontFactory's "SF Pro".
                if (lan == "ar" || lan == "bg-bg" || lan == "el-gr" || lan == "mk-mk" || lan == "ru-ru" || lan == "uk-ua")
                {
                    isNonLatinScript = true;
                }
                BaseFont bfArial = BaseFont.CreateFont(@"c:\windows\fonts\arial.ttf", BaseFont.IDENTITY_H, BaseFont.EMBEDDED);
                var address = new Chunk(this.reportInfo.Address, isNonLatinScript? new iTextSharp.text.Font(bfArial, 12) : FontFactory.GetFont("SF Pro", 12));

                PdfPCell cell = new PdfPCell();
                cell.BorderWidth = 0;
                cell.AddElement(address);
                table.AddCell(cell);

                iTextSharp.text.Paragraph paragraph = new iTextSharp.text.Paragraph();
                cell = new PdfPCell();
                cell.BorderWidth = 0;

                try
                {
                    // The logo is first decoded by WPF so that both file paths and pack URIs load.
                    // It is then re-encoded as BMP for SkiaSharp, and transparent pixels are
                    // filled with white.
                    using (var stream = new MemoryStream())
                    {
                        var encoder = new BmpBitmapEncoder();
                        encoder.Frames.Add(BitmapFrame.Create(new Uri(this.reportInfo.LogoPath, UriKind.RelativeOrAbsolute), BitmapCreateOptions.None, BitmapCacheOption.Default));
                        encoder.Save(stream);
                        stream.Flush();
                        // White is given as the background colour when building the iTextSharp
                        // image.
                        var logoimg = iTextSharp.text.Image.GetInstance(SkiaSharp.SKBitmap.Decode(stream.ToArray()), iTextSharp.text.BaseColor.White);
                        // The logo is scaled to 20% of its pixel size.
                        logoimg.ScalePercent(20);
                        logoimg.Alignment = Element.ALIGN_MIDDLE;
                        cell.AddElement(logoimg);
                    }
                }
                catch (Exception err)
                {
                    AppLogger.LogException(err);
                }
                table.AddCell(cell);
                cell = new PdfPCell();
                cell.BorderWidth = 0;
                cell.VerticalAlignment = Element.ALIGN_MIDDLE;
                var date = new Chunk((string)Application.Current.FindResource("txtDate1") + ": " + this.reportInfo.Date,
                    isNonLatinScript ? new iTextSharp.text.Font(bfArial, 12) : FontFactory.GetFont("SF Pro", 12));
                cell.AddElement(date);
                table.AddCell(cell);
                doc.Add(table);
                AddEmptyRow(doc, 4);
                paragraph = new iTextSharp.text.Paragraph();
                var summary = new Chunk(this.reportInfo.Summary, isNonLatinScript? new iTextSharp.text.Font(bfArial, 16) : FontFactory.GetFont("SF Pro", 16));
                paragraph.Add(summary);
                doc.Add(paragraph);
                AddEmptyRow(doc, 4);
                PdfPTable table2 = new PdfPTable(2);
                float[] widths2 = new float[] { 40f, 60f };
                table2.SetWidths(widths2);
                table2.WidthPercentage = 100;
                table2.DefaultCell.Padding = 5;
                table2.DefaultCell.BorderWidth = 2;
                table2.DefaultCell.BorderColor = iTextSharp.text.BaseColor.Gray;
                table2.DefaultCell.BackgroundColor = new iTextSharp.text.BaseColor(216, 216, 216);
                table2.DefaultCell.HorizontalAlignment = Element.ALIGN_LEFT;

                foreach (FilesInfo i in reportInfo.FileLst)
                {
                    cell = new PdfPCell();
                    cell.Padding = 10;
                    using (var stream = new MemoryStream())
                    {
                        var encoder = new BmpBitmapEncoder();
                        string filePath;
                        if (i.IsVedio)
                        {
                            // The thumbnail is a .bmp in the job's "temp" folder. For example,
                            // ".../J1/video/a.mp4" maps to ".../J1/temp/a.bmp", and
                            // ".../J1/Images/b.jpg" maps to ".../J1/temp/b.bmp".
                            filePath = i.VedioPath.Replace("video", "temp");
                            filePath = filePath.Replace(".mp4", ".bmp");
                        }
                        else
                        {
                            filePath = i.ImagePath.Replace("Images", "temp");
                            filePath = filePath.Replace(".jpg", ".bmp");
                        }

                        // A file without a thumbnail still gets its row, showing only the name.
                        if (File.Exists(filePath))
                        {
                            try
                            {
                                encoder.Frames.Add(BitmapFrame.Create(new Uri(filePath, UriKind.RelativeOrAbsolute), BitmapCreateOptions.None, BitmapCacheOption.Default));
                                encoder.Save(stream);
                                stream.Flush();
                                var img = iTextSharp.text.Image.GetInstance(SkiaSharp.SKBitmap.Decode(stream.ToArray()), iTextSharp.text.BaseColor.White);
                                img.SetAbsolutePosition(100, 600);
                                cell.AddElement(img);
                            }
                            catch (Exception err)
                            {
                                AppLogger.LogException(err);
                            }
                        }
                        var name = new Chunk(i.Name, isNonLatinScript ? new iTextSharp.text.Font(bfArial, 12) : FontFactory.GetFont("SF Pro", 12));
                        cell.AddElement(name);
                        cell.BorderWidthRight = 0;
                    }
                    table2.AddCell(cell);
                    cell = new PdfPCell();
                    cell.Padding = 10;
                    cell.BorderWidthLeft = 0;
                    // Videos show duration, size and link; images show only size. Comments follow
                    // after a blank line.
                    var duration = new Chunk((i.IsVedio ? ((string)Application.Current.FindResource("txtDuration")+ i.Duration +"      ") : "")
                        + ((string)Application.Current.FindResource("txtSize"))+ i.Size +"      "
                        + (i.IsVedio ? ((string)Application.Current.FindResource("txtLink")+ i.LinkPath) : "")
                        +"\n\n"
                        +i.Comments, isNonLatinScript ? new iTextSharp.text.Font(bfArial, 12) : FontFactory.GetFont("SF Pro", 12));
                    cell.AddElement(duration);
                    table2.AddCell(cell);
                }
                doc.Add(table2);
            }
            catch (Exception err)
            {
                AppLogger.LogException(err);
                // During a publish-job save no dialog is shown; needUpdateLink is set so the
                // caller can react. Dispatcher.Invoke shows the dialog on the UI thread when this
                // runs on another thread.
                if (!_main.jobsTab.publishJob.isSaveInPublishJob)
                {
                    this.Dispatcher.Invoke(new System.Action(() =>
                    {
                        MsgBox msgBox = new MsgBox();
                        msgBox.SetHintText((string)Application.Current.FindResource("txtSaveError"), true, false);
                        msgBox.ShowDialog();
                    }));
                }
                else
                {
                    AppLogger.LogInfo("Save link to pdf failed in PublishJob");
                    this.needUpdateLink = true;
                }
            }
            finally
            {
                // Closing the document leaves its stream open (and throws for a document with no
                // pages), so the stream is disposed whatever Close does.
                using (fs)
                {
                    if (doc != null)
                    {
                        doc.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Adds num paragraphs of two spaces as vertical spacing; zero or a negative count adds
        /// nothing.
        /// </summary>
        public void AddEmptyRow(Document doc, int num)
        {
            for (int i = 0; i < num; i++)
            {
                doc.Add(new iTextSharp.text.Paragraph("  ", FontFactory.GetFont("SF Pro", 12)));
            }
        }

        /// <summary>
        /// Writes the Report root with Address, LogoPath, Date and Summary, then one File element
        /// per entry. Inside each File, Comments comes last, because loadXML commits an entry when
        /// it reads Comments.
        /// </summary>
        public void SaveXMLReport()
        {
            XmlDocument doc = new XmlDocument();
            try
            {
                XmlDeclaration xmldecl;
                xmldecl = doc.CreateXmlDeclaration("1.0", "UTF-8", "");
                doc.AppendChild(xmldecl);

                XmlElement root = doc.CreateElement("Report");
                doc.AppendChild(root);

                XmlElement address = doc.CreateElement("Address");
                address.InnerText = this.reportInfo.Address;
                root.AppendChild(address);

                XmlElement logoPath = doc.CreateElement("LogoPath");
                // The logo path is taken from settings, not from reportInfo; setLogo keeps the two
                // equal for new reports.
                logoPath.InnerText = Properties.Settings.Default.LogoImagePath;
                root.AppendChild(logoPath);

                XmlElement date = doc.CreateElement("Date");
                date.InnerText = this.reportInfo.Date;
                root.AppendChild(date);

                XmlElement summary = doc.CreateElement("Summary");
                summary.InnerText = this.reportInfo.Summary;
                root.AppendChild(summary);

                XmlElement fileList = doc.CreateElement("FileList");
                root.AppendChild(fileList);

                foreach (FilesInfo i in reportInfo.FileLst)
                {
                    XmlElement file = doc.CreateElement("File");
                    XmlElement path = doc.CreateElement("Path");
                    path.InnerText = i.Path;
                    file.AppendChild(path);
                    XmlElement name = doc.CreateElement("Name");
                    name.InnerText = i.Name;
                    file.AppendChild(name);
                    XmlElement duration = doc.CreateElement("Duration");
                    duration.InnerText = i.Duration;
                    file.AppendChild(duration);
                    XmlElement size = doc.CreateElement("Size");
                    size.InnerText = i.Size;
                    file.AppendChild(size);
                    XmlElement link = doc.CreateElement("Link");
                    link.InnerText = i.LinkPath;
                    file.AppendChild(link);
                    XmlElement comments = doc.CreateElement("Comments");
                    comments.InnerText = i.Comments;
                    file.AppendChild(comments);
                    fileList.AppendChild(file);
                }

                // Overwrites reportPath, which must have been set by SetJobReport beforehand.
                doc.Save(reportPath);
            }
            catch (Exception ex)
            {
               AppLogger.LogException(ex);
               // The user is told, so the report is not taken as saved.
               MsgBox msgBox = new MsgBox();
               msgBox.SetHintText((string)Application.Current.FindResource("txtSaveError"), true, false);
               msgBox.ShowDialog();
            }
        }

        private void LstReport_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Marking the event handled stops the list's selection change from bubbling to parent
            // selectors.
            e.Handled = true;
        }

        private void LstReport_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // A copy of the wheel event is raised from lstReport as a bubbling MouseWheel event,
            // so the list's ancestors receive the wheel input.
            MouseWheelEventArgs e2 = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
            e2.RoutedEvent = MouseWheelEvent;
            e2.Source = sender;
            lstReport.RaiseEvent(e2);
        }

        /// <summary>
        /// Bound to the editable text boxes, so any typed change marks the report as modified.
        /// </summary>
        private void Report_TextChanged(object sender, TextChangedEventArgs e)
        {
            isChanged = true;
        }
    }
}
