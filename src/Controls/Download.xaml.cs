/*
 * Shows the job list and turns the checked jobs into a download batch for DownloadProgress. Only
 * files whose NewDownloaded flag is set are queued, and a checked job with none of them is
 * dropped. Before the transfer the user can keep or replace the destination folder, and a new one
 * is saved in the settings. setButtonStatus swaps the select and download buttons depending on
 * whether any job is checked.
 */
using SymeTra.Data;
using SymeTra.Properties;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace SymeTra.Controls
{
    /// <summary>
    /// Download.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class Download : UserControl
    {
        MainWindow _main;

        public Download()
        {
            InitializeComponent();

            _main = Application.Current.MainWindow as MainWindow;

            fileListCtrl.hubFileListBox.Tag = (string)Application.Current.FindResource("txtSelectDownload");
            this.Loaded += Download_Loaded;
        }

        private void Download_Loaded(object sender, RoutedEventArgs e)
        {
            // On every load the connect tab refreshes the download list, and the download button
            // stays hidden until a job is checked.
            _main.connectTab.updateDownloadUI();
            btnDownload.Visibility = Visibility.Collapsed;
            btnSelect.Visibility = Visibility.Visible;
        }

        private void BtnDownload_Click(object sender, RoutedEventArgs e)
        {
            List<Job> selJobs = new List<Job>();
            int dueCount = 0;
            foreach (Job job in fileListCtrl.hubFileListBox.ItemsSource)
            {
                if (job.IsJobChecked)
                {
                    // A new Job carries only the name and the filtered files, so the list box's
                    // own job is left unchanged, while the JobFile objects themselves are shared.
                    Job sel = new Job();
                    sel.Name = job.Name;
                    sel.FilesList = new List<JobFile>();
                    foreach (JobFile file in job.FilesList)
                    {
                        if (!file.NewDownloaded)
                            continue;
                        sel.FilesList.Add(file);
                        dueCount += 1;
                    }
                    if (sel.FilesList.Count > 0)
                        selJobs.Add(sel);
                }
            }

            if (selJobs.Count > 0) {
                MsgBox msg = new MsgBox();
                msg.SetHintText((string)Application.Current.FindResource("txtChangeFilePath") + " " + _main.defaultPath, false, false);
                msg.ShowDialog();

                // When isContinue is false after the message box, a folder picker offers another
                // destination; cancelling the picker keeps the old path, and the download still
                // goes ahead.
                if (!_main.isContinue)
                {
                    System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
                    dialog.SelectedPath = _main.defaultPath;
                    if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        // The path is stored with forward slashes and a trailing slash because
                        // later code joins names to it by concatenation; C:\Data becomes C:/Data/.
                        _main.defaultPath = dialog.SelectedPath.Replace("\\", "/") + "/";
                        Properties.Settings.Default.FilePath = _main.defaultPath;
                        Properties.Settings.Default.Save();
                    }
                }

                DownloadProgress progress = new DownloadProgress();
                progress.lstFiles = new System.Collections.ObjectModel.ObservableCollection<Job>(selJobs);
                // dueCount, the number of queued files across all jobs, is the divisor for the
                // dialog's overall progress.
                progress.fileCount = dueCount;
                progress.showProgress();
            }
        }
    
        public void setButtonStatus()
        {
            bool flag = false;
            foreach (Job job in fileListCtrl.hubFileListBox.ItemsSource)
            {
                if (job.IsJobChecked)
                {
                    flag = true;

                    btnDownload.Visibility = Visibility.Visible;
                    btnSelect.Visibility = Visibility.Collapsed;
                    break;
                }
            }
            if (!flag)
            {
                btnDownload.Visibility = Visibility.Collapsed;
                btnSelect.Visibility = Visibility.Visible;
            }
        }
    }
}
