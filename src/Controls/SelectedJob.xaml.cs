using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using SymeTra.Data;
using SymeTra.Classes;

namespace SymeTra.Controls
{
    /// <summary>
    /// Page 1 of the Jobs tab: the job's files, the selected video or picture with its notes and
    /// YouTube link, and the way to its memo, its YouTube upload and the job's report.
    /// </summary>
    public partial class SelectedJob : UserControl
    {
        #region variable declarations
        MainWindow _main;

        public bool isVideo = false;
        public string itemPath = String.Empty;
        public string itemCommentsPath = String.Empty;
        public string itemLinkPath = String.Empty;
        public string titleName = String.Empty;

        #endregion

        public SelectedJob()
        {
            InitializeComponent();
            _main = Application.Current.MainWindow as MainWindow;
        }

        #region Event Handlers
        /// <summary>
        /// Shows the selected file. itemPath is built as Report.ReadReport builds FilesInfo.Path, so
        /// the memo and upload pages find the file in the report by it.
        /// </summary>
        private void FileList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Marked handled so that the tab control above does not take it for a tab change.
            e.Handled = true;
            // Replacing ItemsSource clears the selection first, which raises this with no item.
            JobFile file = fileList.SelectedItem as JobFile;
            if (file == null)
                return;

            isVideo = file.isVideo();
            itemPath = (_main.defaultPath + titleName + (isVideo ? "\\video\\" : "\\Images\\") + file.FileName).Replace("/", "\\");
            int last = itemPath.LastIndexOf('.');
            itemCommentsPath = itemPath.Remove(last) + ".txt";
            itemLinkPath = itemPath.Remove(last) + "_lin.txt";

            videoPlayInSelectedJob.Visibility = isVideo ? Visibility.Visible : Visibility.Collapsed;
            image.Visibility = isVideo ? Visibility.Collapsed : Visibility.Visible;
            btnYoutube.Visibility = isVideo ? Visibility.Visible : Visibility.Collapsed;
            if (isVideo)
            {
                image.Source = null;
                videoPlayInSelectedJob.mediaElement.Source = new Uri(itemPath);
                // With LoadedBehavior Manual, pausing opens the clip and shows its first frame.
                videoPlayInSelectedJob.mediaElement.Pause();
            }
            else
            {
                videoPlayInSelectedJob.mediaElement.Source = null;
                // OnLoad reads the whole file now, so the picture does not keep it open.
                BitmapImage bmp = new BitmapImage();
                bmp.BeginInit();
                bmp.UriSource = new Uri(itemPath);
                bmp.CacheOption = BitmapCacheOption.OnLoad;
                bmp.EndInit();
                image.Source = bmp;
            }
            setSelectedjobStatus();
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            if (!String.IsNullOrEmpty(txtLink.Text))
            {
                Process.Start(txtLink.Text);
            }
        }

        /// <summary>
        /// Opens the memo page (3) on this file and its notes.
        /// </summary>
        private void BtnMemo_Click(object sender, RoutedEventArgs e)
        {
            videoPlayInSelectedJob.mediaElement.Stop();
            AddNotesToJob notes = _main.jobsTab.addNotesToJob;
            notes.txtJobName.Text = titleName;
            notes.txtComments.Text = getCommentsContent(itemCommentsPath);
            notes.videoPlayInAAddNotes.Visibility = isVideo ? Visibility.Visible : Visibility.Collapsed;
            notes.image.Visibility = isVideo ? Visibility.Collapsed : Visibility.Visible;
            notes.image.Source = image.Source;
            notes.videoPlayInAAddNotes.mediaElement.Source = isVideo ? new Uri(itemPath) : null;
            if (isVideo)
            {
                notes.videoPlayInAAddNotes.mediaElement.Pause();
            }
            _main.jobsTab.navigate.PageIndex = 3;
        }

        /// <summary>
        /// Opens the YouTube upload page (2) on this video, its title box holding the file name.
        /// </summary>
        private void BtnYoutube_Click(object sender, RoutedEventArgs e)
        {
            videoPlayInSelectedJob.mediaElement.Stop();
            PublishJob publish = _main.jobsTab.publishJob;
            publish.txtTitle.Text = Path.GetFileNameWithoutExtension(itemPath);
            publish.txtDescription.Text = String.Empty;
            publish.mediaElement.Source = new Uri(itemPath);
            publish.mediaElement.Play();
            _main.jobsTab.navigate.PageIndex = 2;
        }

        /// <summary>
        /// Opens the job's report, named after the job, on the Reports tab's editor page.
        /// Report.ReadReport builds a new one when its XML does not exist yet.
        /// </summary>
        private void BtnReport_Click(object sender, RoutedEventArgs e)
        {
            videoPlayInSelectedJob.mediaElement.Stop();
            Report report = _main.reportsTab.report;
            report.reportName = titleName;
            report.xmlName = titleName;
            report.reportJob = titleName;
            // goSecondPage keeps the tab change from sending the Reports tab back to its list.
            _main.goSecondPage = true;
            _main.tabContrl.SelectedIndex = (int)AppTabItems.Reports;
            _main.reportsTab.setJobReportIndex(1);
            _main.reportsTab.navigate.PageIndex = 1;
            report.SetJobReport();
            _main.txtAction.Text = Application.Current.FindResource("txtJobReport") as string;
        }
        #endregion

        /// <summary>
        /// Re-reads the selected file's notes and link and resets the play toggle.
        /// </summary>
        public void setSelectedjobStatus()
        {
            txtComments.Text = getCommentsContent(itemCommentsPath);
            txtLink.Text = getCommentsContent(itemLinkPath);
            videoPlayInSelectedJob.btnPlay.IsChecked = false;
        }

        /// <summary>
        /// Reads a notes or link file as AddNotesToJob.SaveComments writes it (system ANSI code
        /// page); empty when the file does not exist.
        /// </summary>
        public static string getCommentsContent(string path)
        {
            if (File.Exists(path))
            {
                return File.ReadAllText(path, Encoding.Default);
            }
            return String.Empty;
        }
    }
}
