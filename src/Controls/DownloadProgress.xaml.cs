/*
 * Downloads the queued job files over FTP on a background worker while this modal dialog shows the
 * progress of the current file and of the whole batch. For each file the worker builds local paths
 * under the default folder and skips any that resolve outside it. It then downloads a .bmp
 * thumbnail into the job's temp folder unless one is already there, and then the file itself.
 * DownloadFile streams the bytes, and SetDownloadStatus queues the progress, the failure message
 * and the final close on the UI thread. The worker and the UI thread share fileIndex, cancel,
 * failed and isFinished; closing the dialog sets cancel, which stops the transfer and the loop.
 */
using SymeTra.Data;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Controls;

namespace SymeTra.Controls
{
    /// <summary>
    /// DownloadProgress.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class DownloadProgress : DialogBase
    {
        public ObservableCollection<Job> lstFiles = new ObservableCollection<Job>();
        public string fileName = String.Empty;

        public int fileCount = 0;
        public int fileIndex = 0;

        System.ComponentModel.BackgroundWorker bg;
        MainWindow _main;
        /// <summary>
        /// isFinished is rewritten by every DownloadFile call, so after a file's two calls it tells
        /// whether the file itself reached 100%.
        /// </summary>
        public bool isFinished;
        /// <summary>
        /// first keeps the dialog from closing twice; cancel stops the worker and any transfer;
        /// failed tells a real error apart from the user's cancel.
        /// </summary>
        bool first = false;
        bool cancel = false;
        bool failed = false;

        public DownloadProgress()
        {
            InitializeComponent();
            
            _main = Application.Current.MainWindow as MainWindow;

            lstFiles.CollectionChanged += LstFiles_CollectionChanged;
        }

        /// <summary>
        /// Starts another worker whenever the collection this handler is attached to changes while
        /// it still holds items.
        /// </summary>
        private void LstFiles_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (lstFiles.Count > 0)
            {
                bg = new System.ComponentModel.BackgroundWorker();
                bg.WorkerReportsProgress = true;
                bg.DoWork += Bg_DoWork;
                bg.RunWorkerAsync();
            }
        }

        public void showProgress()
        {
            bg = new System.ComponentModel.BackgroundWorker();
            bg.WorkerReportsProgress = true;
            bg.WorkerSupportsCancellation = true;
            bg.DoWork += Bg_DoWork;
            bg.RunWorkerAsync();

            this.ShowDialog();
        }

        private void Bg_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            foreach(Job job in lstFiles)
            {
                foreach(var file in job.FilesList)
                {
                    // The connection is checked before each file; when it is gone, the batch is
                    // cleared and the dialog is closed synchronously before the worker ends.
                    if (!_main.connectTab._client.Connected)
                    {
                        lstFiles.Clear();
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            this.Close();
                        }));
                        return;
                    }
                    if (cancel)
                    {
                        return;
                    }

                    // Files whose Ext is mp4 go to <job>/video and all others to <job>/Images; the
                    // thumbnail always goes to <job>/temp.
                    string path = _main.defaultPath + job.Name + (file.Ext == "mp4" ? "/video" : "/Images");
                    string tempPath = _main.defaultPath + job.Name + "/temp";

                    string filePath = path + "/" + file.FileName;
                    string tempFilePath = tempPath + "/" + file.getName() + ".bmp";

                    // A path outside the download folder is skipped but still counted, and its
                    // stop report at 0% shows the failure message unless the user cancelled; for
                    // example, a job name of ../x resolves above the root.
                    if (!IsInsideDownloadFolder(filePath) || !IsInsideDownloadFolder(tempFilePath))
                    {
                        fileIndex++;
                        SetDownloadStatus(0, true);
                        continue;
                    }
                    
                    if (!Directory.Exists(path))
                        Directory.CreateDirectory(path);
                    if (!Directory.Exists(tempPath))
                        Directory.CreateDirectory(tempPath);

                    fileIndex++;
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        progressValue.Text = "0%";
                        progressTotalValue.Text = fileIndex.ToString() + "/" + fileCount.ToString();
                    }), System.Windows.Threading.DispatcherPriority.Normal);
                    
                    string ftpUri = _main._ftpHelper.FTPAddress + file.DiscName + "/" + job.Name + "/" + file.Ext + "/" + file.FileName;
                    // The thumbnail is fetched from a .tmp folder beside the file on the server,
                    // in a subfolder named by file.getName().
                    string ftpTempUri = _main._ftpHelper.FTPAddress + file.DiscName + "/" + job.Name + "/" + file.Ext + "/.tmp/" + file.getName() + "/" + file.getName() + ".bmp";
                    
                    isFinished = false;
                    // The thumbnail is fetched without progress, so its failure neither reports
                    // nor cancels; the next call then sets isFinished for the file itself.
                    if (!File.Exists(tempFilePath)) DownloadFile(ftpTempUri, tempFilePath, false);
                    DownloadFile(ftpUri, filePath, true);
                    
                    // The main window's list is refreshed only when the file exists and its own
                    // transfer reached 100%.
                    if (File.Exists(filePath) && isFinished)
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            _main.connectTab.updateDownloadUI();
                        }));
                }
            }
        }

        private bool IsInsideDownloadFolder(string target)
        {
            try
            {
                // An empty default path is taken as the current directory; both sides go through
                // GetFullPath, so parts such as .. are resolved before the case-insensitive prefix
                // check.
                string root = Path.GetFullPath(String.IsNullOrEmpty(_main.defaultPath) ? "./" : _main.defaultPath);
                return Path.GetFullPath(target).StartsWith(root, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                // A path that GetFullPath cannot handle counts as outside, so that file is
                // skipped.
                return false;
            }
        }

        /// <summary>
        /// Streams one FTP file to saveFile. The size is fetched by a separate request to turn
        /// bytes into a percentage. An error in a job's file (showPercent) sets cancel, which also
        /// stops the rest of the batch, and failed unless the user's cancel caused it; a thumbnail
        /// that cannot be fetched stops nothing.
        /// </summary>
        public void DownloadFile(string ftpUri, string saveFile, bool showPercent)
        {
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(new Uri(ftpUri));
            request.UseBinary = true;
            request.Method = WebRequestMethods.Ftp.DownloadFile;
            request.KeepAlive = false;
            request.UsePassive = true;
            // Timeout is in milliseconds, so the request waits up to 30 seconds; the lease and
            // idle times limit how long a pooled connection is kept.
            request.Timeout = 30000;
            request.ServicePoint.ConnectionLeaseTimeout = 5000;
            request.ServicePoint.MaxIdleTime = 5000;


            request.Credentials = new NetworkCredential(_main._ftpHelper.FTPUsername, _main._ftpHelper.FTPPwd);

            int percentage = 0;
            try
            {
                using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
                using (Stream stream = response.GetResponseStream())
                {
                    int cnt = 2048;
                    int readCount;
                    long totalBytesRead = 0;
                    // The size comes from a separate request and is the divisor for the
                    // percentage: 1024 of 4096 bytes gives 25.
                    long size = _main._ftpHelper.GetFileSize(ftpUri);
                    byte[] buffer = new byte[cnt];
                    readCount = stream.Read(buffer, 0, cnt);
                    using (FileStream outputStream = new FileStream(saveFile, FileMode.Create))
                    {
                        // The loop ends at the end of the stream or as soon as cancel is set, so
                        // readCount stays above zero only when cancel stopped it.
                        while (readCount > 0 && !cancel)
                        {
                            outputStream.Write(buffer, 0, readCount);

                            totalBytesRead += readCount;

                            percentage = (int)((totalBytesRead * 100) / size);
                            SetDownloadStatus(percentage, false);

                            stream.Flush();

                            readCount = stream.Read(buffer, 0, cnt);
                        }
                    }
                    // A transfer stopped by cancel leaves no part of the file behind, so the file
                    // is offered for download again.
                    if (readCount > 0)
                        File.Delete(saveFile);
                }

            }
            catch (Exception ex)
            {
                SymeTra.Controls.Data.AppLogger.LogException(ex);
                failed = showPercent && !cancel;
                if (showPercent)
                    cancel = true;
            }
            finally
            {
                // The connection group is closed and the request aborted on every path, after
                // success or failure alike.
                request.ServicePoint.CloseConnectionGroup(request.ConnectionGroupName);
                request.Abort();
                request = null;

                if(showPercent)
                    SetDownloadStatus(percentage, true);
                isFinished = percentage == 100;
            }
        }

        
        /// <summary>
        /// Overall progress combines finished files and the current one. For example, file 3 of 4
        /// at 50% gives (200 + 50) / 4 = 62. With stop set, a value below 100 shows the failure
        /// message unless the user cancelled.
        /// </summary>
        private void SetDownloadStatus(int value, bool stop)
        {
            // The file's index is taken now: the worker may move on to the next file before the
            // queued update runs.
            int index = fileIndex;
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                progressValue.Text = value.ToString() + "%";
                progress.Value = value;

                progressTotal.Value = ((index - 1) * 100 + value) / fileCount;

                if (stop)
                {
                    // Cancel alone hides the message; failed brings it back, because an error in a
                    // job's file also sets cancel.
                    if (value < 100 && (!cancel || failed))
                    {
                        MsgBox msg = new MsgBox();
                        msg.SetHintText((string)Application.Current.FindResource("txtDownloadFailed"), true, false);
                        msg.ShowDialog();

                        _main.downloadTab.setButtonStatus();
                    }
                    // Only the last file's stop report at 100% closes the dialog, after the
                    // download tab's buttons are reset.
                    if(index == fileCount && value ==100 && !first)
                    {
                        first = true;
                        _main.downloadTab.setButtonStatus();
                        this.Close();
                    }
                }
            }), System.Windows.Threading.DispatcherPriority.Normal);
        }
        
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void DialogBase_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Every close, whether from the cancel button or from the finished batch, passes
            // through here and sets cancel, so the worker and any running transfer stop.
            cancel = true;
            bg.CancelAsync();
        }
    }
}
