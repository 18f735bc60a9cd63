using SymeTra.Controls;
using SymeTra.Controls.Data;
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace SymeTra.Common
{
    /// <summary>
    /// The firmware feed at the FirmwareUrl setting: version.txt holds the latest version and
    /// firmware.ldr its image. Checks it against the locator and fetches the image for the page.
    /// </summary>
    public class UpdateLdr
    {
        public Locator parent;
        public WebClient webClient = new WebClient();
        public bool inProgress = false;
        public bool updateAvailable = false;
        public Version updateVersion;
        private string tempFile;

        public UpdateLdr()
        {
            webClient.DownloadFileCompleted += WebDownloadFileCompleted;
        }

        /// <summary>
        /// Reads the feed's version off the UI thread; until it answers, no update is offered. A
        /// locator without a known firmware version is offered the update; a feed that cannot be
        /// read offers none.
        /// </summary>
        public void WebLdrUpdateStart()
        {
            inProgress = true;
            updateAvailable = false;
            parent.setSpinningPanel(true);
            Task.Run(() =>
            {
                try
                {
                    updateVersion = new Version(webClient.DownloadString(Properties.Settings.Default.FirmwareUrl + "version.txt").Trim());
                    updateAvailable = updateVersion.CompareTo(AppManager.CallatoDeviceInstance.firmwareNo) > 0;
                }
                catch (Exception ex)
                {
                    updateAvailable = false;
                    AppLogger.LogException(ex);
                }
                inProgress = false;
                parent.setSpinningPanel(false);
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    (Application.Current.MainWindow as MainWindow).updateInfo();
                }));
            });
        }

        public void WebDownloadFileStart()
        {
            inProgress = true;
            tempFile = Path.GetTempFileName();
            webClient.DownloadFileAsync(new Uri(Properties.Settings.Default.FirmwareUrl + "firmware.ldr"), tempFile);
        }

        /// <summary>
        /// Raised on the UI thread, which started the download. The image is read in downloadLdr
        /// before it returns, so the temp file can go.
        /// </summary>
        private void WebDownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            inProgress = false;
            if (e.Error == null)
            {
                parent.downloadLdr(tempFile, false, true);
            }
            else
            {
                AppLogger.LogException(e.Error);
                MsgBox dlg = new MsgBox();
                dlg.SetHintText(Application.Current.FindResource("txtDownloadFailed") as string, true, false);
                dlg.ShowDialog();
                parent.btnUpdate.IsEnabled = true;
                Mouse.OverrideCursor = null;
                parent.progressbar.Visibility = Visibility.Hidden;
            }
            File.Delete(tempFile);
        }
    }
}
