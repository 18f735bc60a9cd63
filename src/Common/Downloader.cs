using System;
using System.ComponentModel;

namespace SymeTra.Common
{
    /// <summary>
    /// Writes an LDR image to the locator through AppManager.locatorInstance on a worker thread;
    /// a failed write ends in RunWorkerCompleted's e.Error.
    /// </summary>
    public class Downloader : BackgroundWorker
    {
        public Downloader()
        {
            WorkerReportsProgress = true;
        }

        public void Download(LdrImage image, bool doBootloader)
        {
            RunWorkerAsync(Tuple.Create(image, doBootloader ? DOWNLOAD_TARGET.Bootloader : DOWNLOAD_TARGET.Code));
        }

        protected override void OnDoWork(DoWorkEventArgs e)
        {
            Tuple<LdrImage, DOWNLOAD_TARGET> job = (Tuple<LdrImage, DOWNLOAD_TARGET>)e.Argument;
            AppManager.locatorInstance.Download(job.Item1, job.Item2, ReportProgress);
        }
    }
}
