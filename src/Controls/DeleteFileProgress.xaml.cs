/*
 * Deletes a set of folders under the main window's default path on a background worker while this
 * modal dialog shows how many files are gone. showProgress starts the worker and then blocks in
 * ShowDialog. DeleteDir walks each folder recursively, deletes its files, removes the folder if it
 * ended up empty, and posts each count to the UI through the dispatcher. When every folder has
 * been visited, or the cancel button is pressed, the worker is cancelled and the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace SymeTra.Controls
{
    /// <summary>
    /// DeleteFileProgress.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class DeleteFileProgress : DialogBase
    {
        /// <summary>
        /// Each entry is joined to the default path by plain concatenation, so it is a name
        /// relative to that path; the caller fills this and fileCount before calling showProgress.
        /// </summary>
        public List<string> lstPath = new List<string>();
        public string fileName = String.Empty;

        /// <summary>
        /// fileCount is the total the caller expects and the divisor for the bar; fileIndex counts
        /// files actually deleted, so with 3 of 12 done the text shows 3/12 and the bar 25.
        /// </summary>
        public int fileCount = 0;
        public int fileIndex = 0;

        BackgroundWorker bg;
        MainWindow _main;

        public DeleteFileProgress()
        {
            InitializeComponent();
            
            _main = Application.Current.MainWindow as MainWindow;
        }

        public void showProgress()
        {
            // The worker has to be started before ShowDialog, because ShowDialog does not return
            // until the dialog is closed.
            bg = new BackgroundWorker();
            bg.WorkerReportsProgress = true;
            bg.WorkerSupportsCancellation = true;
            bg.DoWork += Bg_DoWork;
            bg.RunWorkerAsync();

            this.ShowDialog();
        }

        private void Bg_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            string path = _main.defaultPath;
            foreach (string sub in lstPath)
                DeleteDir(path + sub);
            // Closing has to run on the UI thread, so it is queued there once every folder in the
            // list has been visited.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                bg.CancelAsync();
                this.Close();
            }), DispatcherPriority.Normal);
        }

        public void DeleteDir(string file)
        {
            try
            {
                DirectoryInfo DeleteDirectoryInfo = new DirectoryInfo(file);
                DeleteDirectoryInfo.Attributes = FileAttributes.Normal & FileAttributes.Directory;

                File.SetAttributes(file, FileAttributes.Normal);

                //해당파일이 존재한다면 True 존재하지않는다면 False
                if (Directory.Exists(file))
                {
                    //폴더내에 있는 파일 및 서브폴더 검색
                    foreach (string f in Directory.GetFileSystemEntries(file))
                    {
                        // A cancel stops the deletion before the next entry.
                        if (bg.CancellationPending)
                            return;
                        //temp, pdf, xml 항목은 건너뜀
                        // Only the entry's own name is matched: the temp folder and .pdf or .xml files.
                        string name = Path.GetFileName(f);
                        if (name == "temp" || Path.GetExtension(name) == ".pdf" || Path.GetExtension(name) == ".xml")
                            continue;
                        if (File.Exists(f))
                        {
                            //파일삭제
                            File.Delete(f);
                            fileIndex += 1;

                            // The queued update reads fileIndex when it runs, not when it is
                            // queued, so the text may already show a later count.
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                progressTotalValue.Text = fileIndex.ToString() + "/" + fileCount.ToString();
                                progressTotal.Value = fileIndex * 100 / fileCount;
                            }), DispatcherPriority.Normal);
                        }
                        else
                        {
                            //서브폴더를 만났을때 재귀호출을 통하여 하위폴더를 삭제한다.
                            DeleteDir(f);
                        }
                    }

                    //폴더삭제
                    //폴더내에 파일 및 서브폴더가 없다면 폴더를 삭제한다.
                    if (Directory.GetFileSystemEntries(file).Length == 0)
                    {
                        // A folder holding a skipped temp, .pdf or .xml entry is never empty here,
                        // so it stays on disk, and so does each of its parents.
                        Directory.Delete(file);
                    }
                }
            }
            catch (System.Exception e)
            {
                // An exception ends only the current call; the parent level that made the
                // recursive call goes on with its next entry.
                MessageBox.Show(e.Message);
            }
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            bg.CancelAsync();
            this.Close();
        }
    }
}
