/*
 * A WPF user control edits and saves the notes for the job selected in the main window's jobs tab.
 * Saving writes the text to the job's comments file. If the job's XML report exists, it loads that
 * report through the reports tab, puts the text on the matching file entry, and rewrites the XML,
 * and the PDF when one exists. Save and cancel then both return to page 1 of the jobs navigator
 * and refresh the selected job's status. The save button is enabled only while the text box holds
 * text.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using SymeTra.Controls.Data;


namespace SymeTra.Controls
{
    public partial class AddNotesToJob : UserControl
    {
        #region variable declarations
        /// <summary>
        /// Taken from Application.Current at construction; it is null if the main window is not a
        /// MainWindow, and every handler reaches the job and report through it.
        /// </summary>
        MainWindow _main;
        
        public string titleName = String.Empty;

        #endregion

        public AddNotesToJob()
        {
            InitializeComponent();
            _main = Application.Current.MainWindow as MainWindow;
            // Sets the save button state once the control loads, so it matches any text already
            // present.
            this.Loaded += new RoutedEventHandler(AddNotesToJob_Loaded);
        }

        #region Event Handlers
        private void AddNotesToJob_Loaded(object sender, RoutedEventArgs e)
        {
            setSaveBtnStatus();            
        }
        
        /// <summary>
        /// Save the Notes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            // The guard checks itemPath, but the notes are written to itemCommentsPath; with an
            // empty itemPath nothing is saved and the view stays put.
            if (!String.IsNullOrEmpty(_main.jobsTab.selectedJob.itemPath))
            {
                // The comments file is written before the report, so it is updated even when no
                // XML report exists.
                SaveComments(_main.jobsTab.selectedJob.itemCommentsPath, txtComments.Text);
                saveCommentToReport(txtComments.Text);               

                SetToolbarStatus();
                _main.jobsTab.selectedJob.setSelectedjobStatus();
            }
        }

        public void saveCommentToReport(string comments)
        {
            // Plain concatenation, so defaultPath must end with a separator; for example,
            // "C:/Jobs/" with title "A" gives "C:/Jobs/A/A.xml".
            var xmlPath = _main.defaultPath + _main.jobsTab.selectedJob.titleName + "/" + _main.jobsTab.selectedJob.titleName + ".xml";
            var pdfPath = _main.defaultPath + _main.jobsTab.selectedJob.titleName + "/" + _main.jobsTab.selectedJob.titleName + ".pdf";
            if (File.Exists(xmlPath))
            {
                // This flag is raised only while the report is rewritten and is cleared again
                // after the PDF step.
                _main.jobsTab.publishJob.isSaveInPublishJob = true;
                _main.reportsTab.report.loadXML(xmlPath);
                foreach(FilesInfo fi in _main.reportsTab.report.reportInfo.FileLst)
                {
                    // Case-insensitive path match; only the first match is updated. If none
                    // matches, the XML is still saved with no change.
                    if(fi.Path.ToLower() == _main.jobsTab.selectedJob.itemPath.ToLower())
                    {
                        fi.Comments = comments;
                        break;
                    }
                }
                _main.reportsTab.report.reportPath = xmlPath;
                SymeTra.Controls.Data.AppLogger.LogInfo("start SaveXMLReport() in Comments page: xmlPath = " + xmlPath);
                _main.reportsTab.report.SaveXMLReport();
                SymeTra.Controls.Data.AppLogger.LogInfo("finish SaveXMLReport()");

                // A PDF is regenerated only if one already exists; none is created here.
                if (File.Exists(pdfPath))
                {
                    _main.reportsTab.report.reportPdfPath = pdfPath;
                    SymeTra.Controls.Data.AppLogger.LogInfo("start SavePdfReport() in Comments page: pdfPath = " + pdfPath);
                    _main.reportsTab.report.SavePdfReport();
                    SymeTra.Controls.Data.AppLogger.LogInfo("finish SavePdfReport() in Comments page");
                }
                _main.jobsTab.publishJob.isSaveInPublishJob = false;
            }
        }
        
        /// <summary>
        /// Saves the comments.
        /// </summary>
        /// <param name="path">The full path.</param>
        /// <param name="text">The text.</param>
        /// <returns></returns>
        public static void SaveComments(string path, string text)
        {            
            // FileMode.Create replaces any existing file. The text is encoded with the system
            // default encoding and no byte order mark.
            using (FileStream file1 = new FileStream(path, FileMode.Create))
            {
                byte[] bytes = Encoding.Default.GetBytes(text);
                file1.Write(bytes, 0, bytes.Length);
            }
        }

        /// <summary>
        /// Sets the toolbar status.
        /// </summary>
        private void SetToolbarStatus()
        {
            _main.jobsTab.navigate.PageIndex = 1;
            _main.txtAction.Text = _main.jobsTab.selectedJob.titleName;            
        }
        
        /// <summary>
        /// Handles the Click event of the btnCancel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Leaves without writing anything, but returns to the same view as a save does.
            SetToolbarStatus();            
            _main.jobsTab.selectedJob.setSelectedjobStatus();
        }

        /// <summary>
        /// Handles the TextChanged event of the txtComments control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="TextChangedEventArgs"/> instance containing the event data.</param>
        private void TxtComments_TextChanged(object sender, TextChangedEventArgs e)
        {
            setSaveBtnStatus();
        }

        /// <summary>
        /// Sets the save BTN status.
        /// </summary>
        private void setSaveBtnStatus()
        {
            // Any character, including whitespace, enables saving.
            if (txtComments.Text.Length > 0)
            {
                btnSave.IsEnabled = true;
            }
            else
            {
                btnSave.IsEnabled = false;
            }
        }
        #endregion

            
    }
}
