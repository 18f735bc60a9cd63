/*
 * Lists the PDF reports kept one per job folder under the main window's default path, shows the
 * selected one in the embedded PDF viewer, and keeps the report editor's current name, job and XML
 * name in step with the grid selection. loadReport rebuilds the list from disk, regenerates every
 * PDF from its XML when report.needUpdateLink is set, and then picks a row through setReportList.
 * A new selection reaches setReportContent, which loads that PDF. Dates are stored as short date
 * strings, so sorting the Date column compares parsed dates through DateStringComparer rather than
 * text.
 */
using SymeTra.Controls.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using IXNERIA_CUSTOM_CONTROLS;

namespace SymeTra.Controls
{
    /// <summary>
    /// Interaction logic for JobReport.xaml
    /// </summary>
    public partial class JobReport : UserControl
    {
        
        private MainWindow _main;
        /// <summary>
        /// Grid rows; replaced by a new collection on every getLocalReportList call, so hold no
        /// reference to an older instance.
        /// </summary>
        public ReportInfo reportInfo = new ReportInfo();
        internal Navigate navigate = new Navigate();
        public ObservableCollection<LocalReportInfo> lstReport = new ObservableCollection<LocalReportInfo>();

        public JobReport()
        {
            InitializeComponent();
            _main = Application.Current.MainWindow as MainWindow;
        }

        public void loadReport()
        {
            getLocalReportList();
            // With no reports left on disk, the editor must not keep pointing at one that is gone.
            if (lstReport.Count == 0)
            {
                report.reportJob = "";
                report.reportName = "";
            }

            if(report.needUpdateLink)
            {
                AppLogger.LogInfo("update link in loadReprot()");
                // Cleared before the loop, so one request regenerates each report once even if a
                // save fails part way.
                report.needUpdateLink = false;
                foreach (LocalReportInfo item in lstReport)
                {
                    // Joined by plain concatenation: defaultPath "D:/jobs/", job "A" and name "R"
                    // give "D:/jobs/A/R.pdf".
                    string path = _main.defaultPath + item.Job + "/" + item.Name + ".pdf";
                    string xmlPath = _main.defaultPath + item.Job + "/" + item.XmlName + ".xml";
                    // A report whose XML is missing is skipped and keeps its old PDF.
                    if (!File.Exists(xmlPath))
                        continue;

                    report.loadXML(xmlPath);
                    _main.reportsTab.report.reportPdfPath = path;
                    // The flag is raised only around the save call and lowered straight after it.
                    _main.jobsTab.publishJob.isSaveInPublishJob = true;
                    _main.reportsTab.report.SavePdfReport();
                    _main.jobsTab.publishJob.isSaveInPublishJob = false;
                }
            }
            
            setReportList();
        }

        public void unloadReport()
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                pdfBrowser.PdfPath = "";
            }));
        }

        /// <summary>
        /// Keeps the current report selected if its name is still listed, otherwise falls back to
        /// the first row and copies that row's fields into the editor. Rows are matched by Name
        /// alone, so the first row with that name wins even when it belongs to another job. Setting
        /// the selection raises SelectionChanged when it changes, which leads to setReportContent.
        /// </summary>
        public void setReportList()
        {
            if (String.IsNullOrEmpty(report.reportName))
            {
                if (lstReport.Count > 0)
                {
                    report.reportName = lstReport[0].Name;
                    report.reportJob = lstReport[0].Job;
                    report.xmlName = lstReport[0].XmlName;
                    reportDataGrid.SelectedIndex = 0;
                }
            }
            else
            {
                bool bFound = false;
                foreach (var item in lstReport)
                {
                    if(item.Name == report.reportName)
                    {
                        reportDataGrid.SelectedItem = item;
                        bFound = true;
                        break;
                    }
                }
                if(bFound == false && lstReport.Count > 0)
                {
                    report.reportName = lstReport[0].Name;
                    report.reportJob = lstReport[0].Job;
                    report.xmlName = lstReport[0].XmlName;
                    reportDataGrid.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Looks inside one job folder and returns its PDF and XML base names; Job and Date stay
        /// unset, and a missing folder gives an empty object. If a folder holds several PDFs or
        /// XMLs, the last one enumerated wins. Extension checks are case-sensitive, so ".PDF" is
        /// not matched.
        /// </summary>
        public LocalReportInfo getLocalReportData(string job)
        {
            string jobDirPath = _main.defaultPath + "/" + job;
            LocalReportInfo reportInfo = new LocalReportInfo();
            if (Directory.Exists(jobDirPath))
            {
                DirectoryInfo jobDirInfo = new DirectoryInfo(jobDirPath);
                foreach (var file in jobDirInfo.GetFiles())
                {
                    if (file.Extension == ".pdf")
                    {
                        // Cuts at the last ".pdf", so "a.pdf.pdf" becomes "a.pdf".
                        reportInfo.Name = file.Name.Remove(file.Name.LastIndexOf(".pdf"));
                    }

                    if (file.Extension == ".xml")
                    {
                        reportInfo.XmlName = file.Name.Remove(file.Name.LastIndexOf(".xml"));
                    }
                }
            }

            return reportInfo;
        }

        public void getLocalReportList()
        {
            // A fresh collection is made here, which is why ItemsSource is reassigned at the end.
            lstReport = new ObservableCollection<LocalReportInfo>();
            string dir_path = _main.defaultPath;
            if(Directory.Exists(dir_path))
            {
                DirectoryInfo dirInfo = new DirectoryInfo(dir_path);
                foreach (var jobDir in dirInfo.GetDirectories())
                {
                    LocalReportInfo info = new LocalReportInfo();
                    foreach (var file in jobDir.GetFiles())
                    {
                        if (file.Extension == ".pdf")
                        {
                            info.Name = file.Name.Remove(file.Name.LastIndexOf(".pdf"));
                            info.Job = file.Directory.Name;
                            // Creation date as a culture-dependent short date string;
                            // DateStringComparer parses it back with the same culture.
                            info.Date = file.CreationTime.Date.ToShortDateString();
                        }

                        if (file.Extension == ".xml")
                        {
                            info.XmlName = file.Name.Remove(file.Name.LastIndexOf(".xml"));
                        }
                    }
                    // Only folders holding both a PDF and an XML are listed, since loadReport and
                    // the editor need both.
                    if(!String.IsNullOrEmpty(info.Name) && !String.IsNullOrEmpty(info.XmlName))
                        lstReport.Add(info);
                }
            }

            reportDataGrid.ItemsSource = lstReport;
            // Sets only the arrow shown on the first column; the rows themselves are not re-sorted
            // by this.
            reportDataGrid.Columns[0].SortDirection = ListSortDirection.Ascending;
        }

        /// <summary>
        /// Encodes the bitmap as PNG into memory and decodes it as a WPF image.
        /// </summary>
        public ImageSource imageSourceForImageControl(System.Drawing.Bitmap bitmap)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                stream.Position = 0;

                BitmapImage result = new BitmapImage();
                result.BeginInit();
                result.StreamSource = stream;
                // OnLoad decodes the whole image during EndInit, so the image stays usable after
                // the using block disposes the stream.
                result.CacheOption = BitmapCacheOption.OnLoad;
                result.EndInit();

                return result;
            }
        }

        public void setReportContent()
        {
            // The index is -1 when nothing is selected, for example right after ItemsSource is
            // replaced.
            if (reportDataGrid.SelectedIndex != -1)
            {
                LocalReportInfo info = reportDataGrid.SelectedItem as LocalReportInfo;
                report.reportName = info.Name;
                report.reportJob = info.Job;
                report.xmlName = info.XmlName;
                string path = _main.defaultPath + info.Job + "/" + info.Name + ".pdf";
                pdfBrowser.PdfPath = path;
                // A newly opened document starts at its top rather than at the previous scroll
                // offset.
                pdfBrowser.pdfScrollViewer.ScrollToHome();
            }
        }

        private void ReportDataGrid_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            setReportContent();
            // Marked handled so the selection change does not bubble further up the visual tree.
            e.Handled = true;
        }

        private void BtnOpen_Click(object sender, RoutedEventArgs e)
        {
            if (reportDataGrid.SelectedIndex < 0)
            {
                MsgBox dlg = new MsgBox();
                dlg.SetHintText(Application.Current.FindResource("txtExportReportFirst") as string, true, false);
                dlg.ShowDialog();
                return;
            }
            // Hands the selected report to the editor and moves the reports tab to its second
            // page.
            report.SetJobReport();
            _main.reportsTab.navigate.PageIndex = 1;
            _main.txtAction.Text = Application.Current.FindResource("txtJobReport") as string;
        }

        /// <summary>
        /// Index 0 shows the file list with the PDF preview; any other index shows the report
        /// editor and clears the preview path, so the file is released from the viewer.
        /// </summary>
        public void setJobReportIndex(int index)
        {
            report.Visibility = index == 0 ? Visibility.Collapsed : Visibility.Visible;
            fileGrid.Visibility = index == 0 ? Visibility.Visible : Visibility.Collapsed;

            if (index == 0)
                setReportContent();
            else
                pdfBrowser.PdfPath = "";
        }


        //sort by the value of cell(column is Date, filed type is string)
        private void ReportDataGrid_Sorting(object sender, DataGridSortingEventArgs e)
        {
            DataGridColumn column = e.Column;
            // Only the column at display position 2, the Date column, is sorted here; every other
            // column keeps the grid's built-in text sort.
            if (e.Column.DisplayIndex != 2)
            {
                return;
            }
            // Prevent the built-in sort from sorting. 
            e.Handled = true;
            // Toggles: an unsorted or descending column becomes ascending, an ascending one
            // becomes descending.
            ListSortDirection direction =
                (column.SortDirection != ListSortDirection.Ascending)
                ? ListSortDirection.Ascending : ListSortDirection.Descending;
            column.SortDirection = direction;
            // The cast holds because an ObservableCollection source gets a ListCollectionView as
            // its default view.
            ListCollectionView lcv =
                (ListCollectionView) CollectionViewSource.GetDefaultView(reportDataGrid.ItemsSource);

            lcv.SortDescriptions.Add(new SortDescription("Date", direction));
            // Apply a sort to the ListCollectionView. 
            // This example does not use the SortDescription that is added in the previous line.
            lcv.CustomSort = new DateStringComparer(direction);
        }

        /// <summary>
        /// Orders rows by parsing their Date strings, with sortSign flipping the result for
        /// descending order. Rows whose date is null or unparsable go first when ascending and last
        /// when descending: a null date against a parsable one returns -1 ascending and +1
        /// descending.
        /// </summary>
        public class DateStringComparer : IComparer
        {
            /// <summary>
            /// +1 for ascending, -1 for descending; each comparison result is multiplied by it.
            /// </summary>
            private int sortSign;

            public DateStringComparer(ListSortDirection direction)
            {
                if (direction == ListSortDirection.Ascending)
                {
                    sortSign = 1;
                }
                else
                {
                    sortSign = -1;
                }
            }
            int IComparer.Compare(Object a, Object b)
            {
                string dateAStr = ((LocalReportInfo) a).Date;
                string dateBStr = ((LocalReportInfo) b).Date;

                if (dateAStr == null && dateBStr == null)
                {
                    return 0;
                }

                if (dateAStr == null)
                {
                    return -1 * sortSign;
                }

                if (dateBStr == null)
                {
                    return sortSign;
                }
                DateTime da;
                // An unparsable first date decides the result without looking at the second.
                if (!DateTime.TryParse(dateAStr, out da))
                {
                    return -1 * sortSign;
                }
                DateTime db;
                if (!DateTime.TryParse(dateBStr, out db))
                {
                    return sortSign;
                }

                return da.CompareTo(db) * sortSign;
            }
        }
    }
}
