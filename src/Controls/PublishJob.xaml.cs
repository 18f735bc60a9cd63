using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Services;
using Google.Apis.Upload;
using Google.Apis.YouTube.v3;
using Google.Apis.YouTube.v3.Data;
using SymeTra.Controls.Data;

namespace SymeTra.Controls
{
    /// <summary>
    /// Page 2 of the Jobs tab: uploads the selected video to YouTube and saves its watch link
    /// beside the file and into the job's report.
    /// </summary>
    public partial class PublishJob : UserControl
    {
        #region variable declarations
        MainWindow _main;

        /// <summary>
        /// Raised while a link or notes are written into the report, so a failed PDF save sets
        /// Report.needUpdateLink instead of showing a dialog.
        /// </summary>
        public bool isSaveInPublishJob = false;

        #endregion

        public PublishJob()
        {
            InitializeComponent();
            _main = Application.Current.MainWindow as MainWindow;
        }

        #region Event Handlers
        private async void BtnUpload_Click(object sender, RoutedEventArgs e)
        {
            // The paths are taken now, as the selected file may change while the upload runs.
            string itemPath = _main.jobsTab.selectedJob.itemPath;
            string linkPath = _main.jobsTab.selectedJob.itemLinkPath;
            string title = txtTitle.Text;
            string description = txtDescription.Text;
            mediaElement.Stop();
            btnUpload.IsEnabled = false;
            progressUpload.Value = 0;
            string id = await Task.Run(() => uploadVideo(itemPath, title, description));
            btnUpload.IsEnabled = true;
            if (id == null)
            {
                MsgBox msgBox = new MsgBox();
                msgBox.SetHintText((string)Application.Current.FindResource("txtYoutubeUploadFailed"), true, false);
                msgBox.ShowDialog();
                return;
            }
            string link = "https://www.youtube.com/watch?v=" + id;
            AddNotesToJob.SaveComments(linkPath, link);
            saveLinkToReport(itemPath, link);
            _main.jobsTab.navigate.PageIndex = 1;
            _main.jobsTab.selectedJob.setSelectedjobStatus();
        }
        #endregion

        /// <summary>
        /// Signs in with the user's OAuth client file client_secrets.json beside the program and
        /// uploads the video unlisted. Returns the new video's id, or null when anything fails.
        /// </summary>
        private async Task<string> uploadVideo(string path, string title, string description)
        {
            try
            {
                UserCredential credential;
                using (FileStream secrets = new FileStream(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "client_secrets.json"), FileMode.Open, FileAccess.Read))
                {
                    credential = await GoogleWebAuthorizationBroker.AuthorizeAsync(GoogleClientSecrets.FromStream(secrets).Secrets,
                        new[] { YouTubeService.Scope.YoutubeUpload }, "user", CancellationToken.None);
                }
                YouTubeService youtube = new YouTubeService(new BaseClientService.Initializer
                {
                    HttpClientInitializer = credential,
                    ApplicationName = typeof(App).Assembly.GetName().Name
                });
                Video video = new Video();
                video.Snippet = new VideoSnippet { Title = title, Description = description };
                video.Status = new VideoStatus { PrivacyStatus = "unlisted" };

                string id = null;
                using (FileStream file = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    long length = file.Length;
                    VideosResource.InsertMediaUpload insert = youtube.Videos.Insert(video, "snippet,status", file, "video/*");
                    // Both events come on a worker thread.
                    insert.ProgressChanged += progress =>
                    {
                        this.Dispatcher.BeginInvoke(new Action(() => progressUpload.Value = progress.BytesSent * 100.0 / length));
                    };
                    insert.ResponseReceived += v => id = v.Id;
                    IUploadProgress result = await insert.UploadAsync();
                    if (result.Exception != null)
                    {
                        AppLogger.LogException(result.Exception);
                    }
                }
                return id;
            }
            catch (Exception err)
            {
                AppLogger.LogException(err);
                return null;
            }
        }

        /// <summary>
        /// Puts the link into the job's report XML, and its PDF when one exists, for the file whose
        /// path matches (case-insensitively), as AddNotesToJob.saveCommentToReport does for notes.
        /// </summary>
        private void saveLinkToReport(string itemPath, string link)
        {
            string titleName = _main.jobsTab.selectedJob.titleName;
            var xmlPath = _main.defaultPath + titleName + "/" + titleName + ".xml";
            var pdfPath = _main.defaultPath + titleName + "/" + titleName + ".pdf";
            if (File.Exists(xmlPath))
            {
                isSaveInPublishJob = true;
                Report report = _main.reportsTab.report;
                report.loadXML(xmlPath);
                foreach (FilesInfo fi in report.reportInfo.FileLst)
                {
                    if (fi.Path.ToLower() == itemPath.ToLower())
                    {
                        fi.LinkPath = link;
                        break;
                    }
                }
                report.reportPath = xmlPath;
                report.SaveXMLReport();
                if (File.Exists(pdfPath))
                {
                    report.reportPdfPath = pdfPath;
                    report.SavePdfReport();
                }
                isSaveInPublishJob = false;
            }
        }
    }
}
