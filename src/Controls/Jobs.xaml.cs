/*
 * Builds the local job list from the folders under the main window's default path and shows it in
 * a list box, where jobs can be checked and deleted. loadJobFiles fills _main.jobLstOnLocal with
 * one Job per folder, collecting only mp4 and jpg files from its "video" and "Images" subfolders;
 * jobs without such files are left out. setButtonStatus swaps the delete and select buttons by
 * checked state, BtnDelete_Click removes the checked jobs and rescans, and setPanel switches among
 * the four panels of the tab and sets the window title.
 */
using SymeTra.Common;
using SymeTra.Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SymeTra.Controls
{
	/// <summary>
	/// Interaction logic for Jobs.xaml
	/// </summary>
	public partial class Jobs : UserControl
	{
		private MainWindow _main;
		internal Navigate navigate = new Navigate();

		public Jobs()
		{
			this.InitializeComponent();
			_main = Application.Current.MainWindow as MainWindow;
			fileListCtrlOnLocal.hubFileListBox.Tag = Application.Current.FindResource("txtSelectJob") as string;
		}

		private void Jobs_Loaded(object sender, RoutedEventArgs e)
		{
			loadJobFiles();
		}

		public void setButtonStatus()
		{
			bool bStatus = false;
			// The delete button appears as soon as one checked job is found; otherwise the select
			// button is shown.
			foreach (var job in fileListCtrlOnLocal.hubFileListBox.ItemsSource)
			{
				if (((Job)job).IsJobChecked == true)
				{
					bStatus = true;
					btnDelete.Visibility = Visibility.Visible;
					btnSelect.Visibility = Visibility.Hidden;
					break;
				}
			}
			if (!bStatus)
			{
				btnDelete.Visibility = Visibility.Hidden;
				btnSelect.Visibility = Visibility.Visible;
			}
		}

		/// <summary>
		/// Index 0 to 3 picks the job list, selected job, upload or memo panel; any other index
		/// hides all four and leaves the title as it was.
		/// </summary>
		public void setPanel(int index)
		{
			jobsGrid.Visibility = index == 0 ? Visibility.Visible : Visibility.Collapsed;
			selectedJob.Visibility = index == 1 ? Visibility.Visible : Visibility.Collapsed;
			publishJob.Visibility = index == 2 ? Visibility.Visible : Visibility.Collapsed;
			addNotesToJob.Visibility = index == 3 ? Visibility.Visible : Visibility.Collapsed;
			navigate.PageIndex = index;
			switch (index)
			{
				case 0:
					_main.txtAction.Text = Application.Current.FindResource("txtJobs") as string;
					break;
				case 1:
					_main.txtAction.Text = selectedJob.titleName;
					break;
				case 2:
					_main.txtAction.Text = Application.Current.FindResource("txtYoutubeUpload") as string;
					break;
				case 3:
					_main.txtAction.Text = MainWindow.stringToTitleCase(Application.Current.FindResource("txtMemo") as string);
					break;
			}
		}

		public void loadJobFiles()
		{
			// The shared list is replaced before scanning; if defaultPath does not exist, the list
			// box keeps its previous ItemsSource.
			this._main.jobLstOnLocal = new List<Job>();
			string path = this._main.defaultPath;
			btnDelete.Visibility = Visibility.Hidden;
			btnSelect.Visibility = Visibility.Visible;
			if (Directory.Exists(path))
			{
				DirectoryInfo root = new DirectoryInfo(path);

				foreach (var jobDir in root.GetDirectories())
				{
					DirectoryInfo[] childDirs = jobDir.GetDirectories();
					Job job = new Job();
					job.Name = jobDir.Name;
					job.FilesList = new List<JobFile>();
					job.IsHubFile = false;
					// A name of the form yyyy_MM_dd_rest yields yyyy/MM/dd; names of 11 characters
					// or fewer get no date.
					if (job.Name.Length > 11)
						job.Date = job.Name.Substring(0, 10).Replace('_', '/');

					//list some folders in homes job
					foreach (DirectoryInfo childDir in childDirs)
					{
						if (childDir.Name == "video" || childDir.Name == "Images")
						{
							foreach (FileInfo file in childDir.GetFiles())
							{
								SymeTra.Data.JobFile jobFile = new SymeTra.Data.JobFile();
								jobFile.DiscName = job.Name;
								jobFile.JobName = job.Name;
								// For "clip.mp4", 8 - 4 = 4 gives "clip"; a name that is only an
								// extension, such as ".jpg", leaves FileName unset.
								int len = file.Name.Length - file.Extension.Length;
								if (len > 0)
								{
									jobFile.FileName = file.Name.Substring(0, len);
								}
								// A name without an extension gets an empty Ext and is not listed.
								jobFile.Ext = file.Extension.TrimStart('.');
								// The comparison is case-sensitive, so "JPG" or "MP4" files are
								// not listed.
								if (jobFile.Ext == "mp4" || jobFile.Ext == "jpg")
								{
									jobFile.Thumbnail = jobFile.GetThumbnail();
									jobFile.IsHubFile = true;
									jobFile.IsNewDownloaded = Visibility.Visible;
									job.FilesList.Add(jobFile);
								}
							}
						}
					}

					job.IsHubFile = false;
					if (job.FilesList.Count > 0)
					{
						_main.jobLstOnLocal.Add(job);
					}
				}

				// A non-empty list is bound later through the dispatcher queue; an empty result
				// clears the list box at once.
				if (_main.jobLstOnLocal.Count > 0)
				{
					this.Dispatcher.BeginInvoke(new Action(() =>
					{
						_main.jobsTab.fileListCtrlOnLocal.hubFileListBox.ItemsSource = _main.jobLstOnLocal;
						_main.jobsTab.fileListCtrlOnLocal.hubFileListBox.UpdateLayout();
					}));
				}
				else
				{
					_main.jobsTab.fileListCtrlOnLocal.hubFileListBox.ItemsSource = null;
					_main.jobsTab.fileListCtrlOnLocal.hubFileListBox.UpdateLayout();
				}
			}
		}

		/// <summary>
		/// Depth-first search that tests each child before its descendants and returns the first
		/// match in child order, or null if none is found.
		/// </summary>
		public childItem FindVisualChild<childItem>(DependencyObject obj) where childItem : DependencyObject
		{
			for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
			{
				DependencyObject child = VisualTreeHelper.GetChild(obj, i);
				if (child != null && child is childItem)
					return (childItem)child;

				childItem childOfChild = FindVisualChild<childItem>(child);
				if (childOfChild != null)
					return childOfChild;
			}
			return null;
		}

		private void BtnDelete_Click(object sender, RoutedEventArgs e)
		{
			// Total file count of the checked jobs, passed to the progress window.
			int num = 0;
			List<string> deleted = new List<string>();
			if (fileListCtrlOnLocal.hubFileListBox.ItemsSource != null)
			{
				foreach (Job job in fileListCtrlOnLocal.hubFileListBox.ItemsSource)
				{
					if (job.IsJobChecked)
					{
						deleted.Add(job.Name);
						num += job.FilesList.Count;
					}
				}

				if (deleted.Count > 0)
				{
					MsgBox dlg = new MsgBox();
					dlg.SetHintText(Application.Current.FindResource("txtDeleteFilesHint") as string, false, false);
					dlg.ShowDialog();
					// The dialog's answer is read back from _main.isContinue.
					if (_main.isContinue == false)
						return;

					new DeleteFileProgress
					{
						// Job folder names, not full paths, are passed to the progress window.
						lstPath = deleted,
						fileCount = num
					}.showProgress();

					// Rescans the disk so the list and the shared job list drop the deleted jobs.
					loadJobFiles();
				}
			}
		}

		/// <summary>
		/// Empties srcPath, deleting its files and whole subfolders, while the folder itself is
		/// kept; any failure is rethrown unchanged.
		/// </summary>
		private void DelectDir(string srcPath)
		{
			try
			{
				DirectoryInfo dir = new DirectoryInfo(srcPath);
				FileSystemInfo[] fileinfo = dir.GetFileSystemInfos();  //返回目录中所有文件和子目录
				foreach (FileSystemInfo i in fileinfo)
				{

					if (i is DirectoryInfo)
					{
						DirectoryInfo subdir = new DirectoryInfo(i.FullName);
						subdir.Delete(true);  //删除子目录和文件
					}
					else
					{
						File.Delete(i.FullName);      //删除指定文件
					}
				}
			}
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Deletes only the files directly in path; subfolders and their contents stay.
		/// </summary>
		public void Clear_Files(string path)
		{
			if (Directory.Exists(path))
			{
				foreach (var child in Directory.GetFiles(path))
				{
					File.Delete(child);
				}
			}
		}

		/// <summary>
		/// Deletes every subfolder of path with its contents; files directly in path stay.
		/// </summary>
		public void Clear_Directors(string path)
		{
			if (Directory.Exists(path))
			{
				foreach (var child in Directory.GetDirectories(path))
				{
					Directory.Delete(child, true);
				}
			}
		}

		/// <summary>
		/// Deletes the file or subfolder whose full path equals fileName exactly as the listing
		/// returns it; the listing is fetched again on every loop pass.
		/// </summary>
		public static void DeleteDirectory(string directoryPath, string fileName)
		{
			for (int i = 0; i < Directory.GetFiles(directoryPath).ToList().Count; i++)
			{
				if (Directory.GetFiles(directoryPath)[i] == fileName)
				{
					File.Delete(fileName);
				}
			}
			for (int j = 0; j < Directory.GetDirectories(directoryPath).ToList().Count; j++)
			{
				if (Directory.GetDirectories(directoryPath)[j] == fileName)
				{
					Directory.Delete(fileName, true);
				}
			}
		}
	}
}
