/*
 * Runs an update for a device: the update button starts a web download through UpdateLdr, whose
 * progress drives the progress bar, and downloadLdr reads an image file, binary or text, into
 * LdrImage and passes it to the Downloader background worker. The worker's progress and completion
 * events update the UI, marshalled onto the dispatcher when raised on another thread. Busy is set
 * while the worker runs and cleared by finishUp or by the error path, which re-enables the button
 * so the update can be tried again.
 */
using SymeTra.Common;
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SymeTra.Controls
{
	/// <summary>
	/// Interaction logic for locator.xaml
	/// </summary>
	public partial class Locator : UserControl
	{
		/// <summary>
		/// Its parent is set to this control, and its web client's progress feeds
		/// WebDownloadProgress.
		/// </summary>
		public UpdateLdr ldrUpdate;
		private LdrImage BlackfinImage;
		private Downloader DownloadController;
		/// <summary>
		/// Backing field shared by Busy and the read-only IsBusy.
		/// </summary>
		private bool busy = false;

		public Locator()
		{
			this.InitializeComponent();

			this.DownloadController = new Downloader();
			this.DownloadController.RunWorkerCompleted += download_RunWorkerCompleted;
			this.DownloadController.ProgressChanged += download_ProgressChanged;

			this.BlackfinImage = new LdrImage();
			ldrUpdate = new UpdateLdr();
			ldrUpdate.parent = this;
			ldrUpdate.webClient.DownloadProgressChanged += new System.Net.DownloadProgressChangedEventHandler(WebDownloadProgress);
		}

		protected bool Busy
		{
			get { return this.busy; }
			set
			{
				if (this.busy != value)
				{
					this.busy = value;
				}
			}
		}

		public bool IsBusy
		{
			get { return this.busy; }
		}

		private void BtnUpdate_Click(object sender, RoutedEventArgs e)
		{
			this.progressbar.Value = 0;
			Mouse.OverrideCursor = Cursors.Wait;
			btnUpdate.IsEnabled = false;
			progressbar.Visibility = Visibility.Visible;
			// Wait cursor, disabled button and progress bar stay until finishUp or the error path
			// resets them.
			ldrUpdate.WebDownloadFileStart();
		}

		private void WebDownloadProgress(object sender, System.Net.DownloadProgressChangedEventArgs e)
		{
			// Sets the bar directly, with no dispatcher check.
			progressbar.Value = e.ProgressPercentage;
		}

		private void download_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			// Worker events may arrive off the UI thread, and the progress bar can only be touched
			// on it.
			if (!this.Dispatcher.CheckAccess())
			{
				Application.Current.Dispatcher.BeginInvoke(new Action(() =>
				{
					this.progressbar.Value = e.ProgressPercentage;
				}));
			}
			else
			{
				this.progressbar.Value = e.ProgressPercentage;
			}
		}

		/// <summary>
		/// A write that failed is told as such and leaves the update offered; only a whole write
		/// asks for the reboot.
		/// </summary>
		void download_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (e.Error == null)
			{
				downloadFinished();
				return;
			}
			SymeTra.Controls.Data.AppLogger.LogException(e.Error);
			Application.Current.Dispatcher.BeginInvoke(new Action(() =>
			{
				MsgBox dlg = new MsgBox();
				dlg.SetHintText(Application.Current.FindResource("txtDownloadFailed") as string, true, false);
				dlg.ShowDialog();
				this.progressbar.Value = 0;
				Mouse.OverrideCursor = null;
				btnUpdate.IsEnabled = true;
				progressbar.Visibility = Visibility.Hidden;
				this.Busy = false;
			}));
		}

		/// <summary>
		/// The file is opened and read completely before the write starts; only a successful read
		/// sets Busy and starts the background write.
		/// </summary>
		public void downloadLdr(string filePath, bool doBootloader, bool binaryFile)
		{
			bool result = false;
			if (binaryFile)
			{
				using (BinaryReader input = new BinaryReader(new FileStream(filePath, FileMode.Open)))
					result = this.BlackfinImage.ReadBinary(input);
			}
			else
			{
				FileInfo fi = new FileInfo(filePath);
				using (StreamReader reader = fi.OpenText())
					result = this.BlackfinImage.ReadFromStream(reader);
			}

			if (result)
			{
				this.Busy = true;
				this.DownloadController.Download(this.BlackfinImage, doBootloader);
			}
			else
			{
				MsgBox dlg = new MsgBox();
				dlg.SetHintText(Application.Current.FindResource("txtFileMayBeCorrupted") as string, true, false);
				dlg.ShowDialog();

				// A failed read goes through the same finish path as a completed write.
				downloadFinished();
			}
		}

		private void downloadFinished()
		{
			if (!this.Dispatcher.CheckAccess())
			{
				Application.Current.Dispatcher.BeginInvoke(new Action(() =>
				{
					finishUp();
				}));
			}
			else
				finishUp();
		}

		private void finishUp()
		{
			MsgBox dlg = new MsgBox() { Title = "Reboot" };
			dlg.SetHintText(Application.Current.FindResource("txtRebootLocator") as string, true, true);
			dlg.ShowDialog();
			this.progressbar.Value = 0;
			Mouse.OverrideCursor = null;
			// Unlike the error path, the button stays disabled and the "no new version" text is
			// shown.
			btnUpdate.IsEnabled = false;
			progressbar.Visibility = Visibility.Hidden;
			newVersionStackpanel.Visibility = Visibility.Hidden;
			txtNoNewVer.Visibility = Visibility.Visible;
			this.Busy = false;
		}

		/// <summary>
		/// Always queued on the dispatcher, so it may be called from any thread; the spinner and
		/// the image are shown one at a time.
		/// </summary>
		public void setSpinningPanel(bool show)
		{
			this.Dispatcher.BeginInvoke((System.Action)(() =>
			{
				spinningStackpanel.Visibility = (show) ? Visibility.Visible : Visibility.Collapsed;
				image.Visibility = (show) ? Visibility.Collapsed : Visibility.Visible;
			}));
		}
	}
}
