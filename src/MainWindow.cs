/*
 * Main window of the WPF application. It keeps a back-navigation history of tab and page pairs,
 * shows a title for the current page, and watches for a USB locator device. The constructor
 * applies the saved language and file folder and subscribes to device events. Loaded registers the
 * window handle for device notifications, and WndProc turns WM_DEVICECHANGE messages into a device
 * search or a detach followed by UpdateLocatorStatus. Navigation state lives in currentIndex,
 * lstLastIndex and the flags isBack, goSecondPage and IsInnerChange, which
 * TabContrl_SelectionChanged and BtnBack_Click both read and write.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Windows.Input;
using System.Linq;
using System.Net;
using System.Xml.Serialization;
using System.Windows.Resources;
using System.Windows.Interop;
using SymeTra.Classes;

namespace SymeTra
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : WindowBase
    {
        #region Dll imports

        /// <summary>
        /// Win32 imports. FindWindow, SendMessage and PostMessage let UpdateLocatorStatus find
        /// dialog windows by their title and close them from code.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("wininet")]
        public extern static bool InternetGetConnectedState(out int conState, int reserved);
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        public static extern IntPtr FindWindow(string className, string windowName);
        [System.Runtime.InteropServices.DllImport("user32.dll")]  //窗口类的名称 窗口标题的名称
        public static extern IntPtr FindWindowEx(IntPtr parentHandle, IntPtr childAfter, string className, string windowTitle); //找到子窗口

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        //发送指定消息到一个或多个窗口。PostMessage是异步消息发送函数 hwnd=》要发送的窗口标识 msg=》发送的消息
        public static extern int PostMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam);

        [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        //发送指定消息到一个或多个窗口。SendMessage是同步消息发送函数
        public static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, int wParam, IntPtr lParam);

        /// <summary>
        /// Sent to dialogs found by title, so they close as if the user had closed them.
        /// </summary>
        public const int WM_CLOSE = 0x0010; //窗口中关闭消息
        #endregion

        /// <summary>
        /// Read when the Download tab is entered, to flag files of each job that are not yet on
        /// disk.
        /// </summary>
        public List<Data.Job> jobLstOnHub = new List<Data.Job>();
        public List<Data.Job> jobLstOnLocal = new List<Data.Job>();


        /// <summary>
        /// Key is the tab index and Value is the page index inside that tab, for what is shown now.
        /// It is null until the first selection change, so that first change pushes nothing onto
        /// the history.
        /// </summary>
        public KeyValuePair<int, int>? currentIndex = null;
        /// <summary>
        /// Read just after the save prompt in checkIfReportChanged closes. When true, the report is
        /// saved as both XML and PDF.
        /// </summary>
        public bool isContinue = false;

        public string searchAllCmd = "{\"JobInfo\":\"SearchAll\"}";
        public string sysInfoCmd = "{\"SystemInfo\":\"Get\"}";
        public bool isSLConnected = false;

        /// <summary>
        /// Back history used as a stack. TabContrl_SelectionChanged pushes the outgoing
        /// currentIndex, and BtnBack_Click reads the last entry and trims the list from there.
        /// btnBack is visible while the list holds entries.
        /// </summary>
        public List<KeyValuePair<int, int>> lstLastIndex = new List<KeyValuePair<int, int>>();



        public NativeWifi.Wlan.WlanAvailableNetwork localNetworkName;

        /// <summary>
        /// Root folder for job files. The Download tab builds paths by plain concatenation with the
        /// job name, so the value needs a trailing separator, as the fallback folder has.
        /// </summary>
        public string defaultPath;
        public Data.FTPHelper _ftpHelper = new Data.FTPHelper();

        public bool isExit = false;
        /// <summary>
        /// Set by BtnBack_Click for the span of its own tab change. TabContrl_SelectionChanged
        /// clears it after reading it.
        /// </summary>
        public bool isBack = false;

        public MainWindow()
        {
            InitializeComponent();
            // Applies the WindowBase style from the application resources to the application's
            // main window.
            Style style = Application.Current.FindResource(typeof(WindowBase)) as System.Windows.Style;
            Application.Current.MainWindow.Style = style;

            // An empty setting keeps whatever language dictionary the application started with.
            string language = Properties.Settings.Default.DisplayLanguage;
            if (!string.IsNullOrEmpty(language))
            {
                updateLanguage(language);
            }

            defaultPath = Properties.Settings.Default.FilePath;
            // If no folder is saved, or the saved folder no longer exists, a fixed fallback folder
            // is used and written back to the settings.
            if(string.IsNullOrEmpty(defaultPath) || !Directory.Exists(defaultPath))
            {
                defaultPath = "c:/MT Files/";
                Properties.Settings.Default.FilePath = defaultPath;
                Properties.Settings.Default.Save();
            }
                        

            // usbEvent runs the full status update. usbRecognizeEvent only refreshes the locator
            // indicator.
            AppManager.CallatoDeviceInstance.usbEvent += CallatoDeviceInstance_usbEvent;
            AppManager.CallatoDeviceInstance.usbRecognizeEvent += CallatoDeviceInstance_usbRecognizeEvent;
            this.Closing += MainWindow_Closing;
            this.Loaded += MainWindow_Loaded;
            
        }

        private void CallatoDeviceInstance_usbRecognizeEvent(object sender, EventArgs e)
        {
            // Only the Tag string changes here. There is no connect, tab switch or info refresh,
            // unlike the usbEvent handler.
            locator.Tag = AppManager.CallatoDeviceInstance.isDeviceFound ? "Connected" : "Disconnected";
        }

        private void CallatoDeviceInstance_usbEvent(object sender, EventArgs e)
        {
            try
            {
                // Exceptions from device handling are logged so they do not propagate out of the
                // event.
                UpdateLocatorStatus();
            }
            catch(Exception ex)
            {
                Controls.Data.AppLogger.LogException(ex);
            }
        }

        //change and kept pervous language
        public void updateLanguage(string name)
        {
            ResourceDictionary resource = null;
            try
            {
                // Loads the compiled resource Languages\<name>.xaml. A missing or invalid file
                // throws, the exception is logged, and the current language stays.
                resource = Application.LoadComponent(new Uri(@"Languages\" + name + ".xaml", UriKind.Relative)) as ResourceDictionary;
                if (resource != null)
                {
                    //remove the language
                    if (Application.Current.Resources.MergedDictionaries.Count > 1)
                    {
                        // The language dictionary always sits at index 1 of MergedDictionaries.
                        // Index 0 is never touched, so replacing index 1 swaps only the language.
                        Application.Current.Resources.MergedDictionaries.RemoveAt(1);
                    }
                    //reaplce
                    Application.Current.Resources.MergedDictionaries.Insert(1, resource);
                }
            }
            catch(Exception ex)
            {
                Controls.Data.AppLogger.LogException(ex);
            }
        }


        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(Properties.Settings.Default.LogoImagePath))
            {
                // When no logo path is saved, a pack URI to a logo image compiled into the
                // application is stored as the default.
                Properties.Settings.Default.LogoImagePath = "pack://application:,,,/Fenrivio Pipeline Reporting Inspection Software;component/Image/logo.png";
                Properties.Settings.Default.Save();
            }            

            // Bindings in the XAML resolve against this window.
            DataContext = this;
            Controls.Data.AppLogger.SetConfiguration(true, true);

            SetTabTitle();
            // The window handle exists once the window is loaded, which is why device notification
            // registration happens here and not in the constructor.
            var handle = (new System.Windows.Interop.WindowInteropHelper(this)).Handle;
            AppManager.CallatoDeviceInstance.registerForDeviceNotifications(handle);
            AppManager.CallatoDeviceInstance.findTargetDevice();
            // Reports the state found by the initial device search. The event handlers use
            // isDeviceFound instead.
            locator.Tag = AppManager.CallatoDeviceInstance.isDeviceAttached ? "Connected" : "Disconnected";
        }

        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            isExit = true;
            // Closes the connect tab's client only if a connection is open.
            if (connectTab.IsConnected) connectTab._client.Close();
        }

        /// <summary>
        /// Whether the Internet is connected
        /// </summary>
        /// <returns></returns>
        public static bool isConnected()
        {
            try
            {
                if (Dns.GetHostAddresses("www.baidu.com")[0].ToString().Length > 6)
                {
                    return true;
                }
                else
                    return false;
            }
            catch
            {
                return false;
            }
        }

        private void BtnSettings_Click(object sender, RoutedEventArgs e)
        {
            // Selecting the tab raises SelectionChanged, which resets Settings to page 0. The next
            // two lines do the same when Settings is already selected, because then no
            // SelectionChanged is raised.
            tabContrl.SelectedIndex = (int)AppTabItems.Settings;
            settingsTab.navigate.PageIndex = 0;
            settingsTab.setPanel(0);
        }

        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Pressing the mouse on this border lets the user drag the whole window.
            this.DragMove();
        }

        /// <summary>
        /// When set before a tab change into Jobs or Reports, that tab keeps the page it already
        /// has instead of resetting to page 0. Every branch of TabContrl_SelectionChanged clears
        /// it.
        /// </summary>
        public bool goSecondPage = false;
        bool IsInnerChange = false;

        //check the m_Report whether changed
        public void checkIfReportChanged()
        {
            if (reportsTab.report.isChanged)
            {
                // isChanged is cleared before the prompt, so each edit triggers at most one prompt
                // even when several navigation paths call this method.
                reportsTab.report.isChanged = false;
                // IsInnerChange stands only while the prompt is open, so no later tab change is
                // taken for one the prompt raised.
                IsInnerChange = true;
                Controls.MsgBox msgCtrl = new Controls.MsgBox();
                msgCtrl.SetHintText(Application.Current.FindResource("txtSaveReport") as string, false, false);
                // ShowDialog blocks until the prompt closes, so isContinue is read only after the
                // user has answered.
                msgCtrl.ShowDialog();
                IsInnerChange = false;
                if (isContinue)
                {
                    reportsTab.report.SaveXMLReport();
                    reportsTab.report.SavePdfReport();

                }
            }
        }

        /// <summary>
        /// back to the last page
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnBack_Click(object sender, RoutedEventArgs e)
        {
            // isBack tells TabContrl_SelectionChanged and Navigate not to push the page being left.
            // Back navigation pops the history instead of growing it.
            isBack = true;
            // Worked example: with history [(Connect,0),(Jobs,1)], size is 2 and back is (Jobs,1).
            // The tab is set to Jobs at page 1, RemoveRange(1, 1) leaves [(Connect,0)], and
            // currentIndex becomes (Jobs,1).
            int size = lstLastIndex.Count;

            if (size > 0)
            {
                //if a video is playing, stop it
                if(jobsTab.navigate.PageIndex == 1 && jobsTab.selectedJob.videoPlayInSelectedJob.mediaElement != null)
                {
                    jobsTab.selectedJob.videoPlayInSelectedJob.mediaElement.Stop();
                }
                if(jobsTab.navigate.PageIndex == 2 && jobsTab.publishJob.mediaElement != null)
                {
                    jobsTab.publishJob.mediaElement.Stop();
                }
                if (jobsTab.navigate.PageIndex == 3 && jobsTab.addNotesToJob.videoPlayInAAddNotes.mediaElement != null)
                {
                    jobsTab.addNotesToJob.videoPlayInAAddNotes.mediaElement.Stop();
                }
                //If it is the m_Report pages, the determine if m_Report whether need to update 
                if (tabContrl.SelectedIndex == (int)AppTabItems.Reports && reportsTab.navigate.PageIndex == 1)
                {
                    checkIfReportChanged();
                }

                // The last entry is the page to return to.
                KeyValuePair<int, int> back = lstLastIndex.ElementAt(size - 1);
                
                //Determine whether locator is connected
                if(back.Key == (int)AppTabItems.Locator && !AppManager.CallatoDeviceInstance.isDeviceAttached)
                {
                    lstLastIndex.RemoveAt(size - 1);
                    size = lstLastIndex.Count;
                    if (size == 0)
                    {
                        btnBack.Visibility = Visibility.Hidden;
                        isBack = false;
                        return;
                    }
                    back = lstLastIndex.ElementAt(size - 1);
                }

                // If this changes the tab, SelectionChanged runs with isBack set: it pushes
                // nothing, and its branch may reset the page. The lines below reapply the stored
                // page.
                tabContrl.SelectedIndex = back.Key;
                //Here you don't have to go to the tab event, so develop the rules for each case

                if (back.Key == (int)AppTabItems.Jobs)
                {
                
                    jobsTab.navigate.PageIndex = back.Value;
                    if (jobsTab.navigate.PageIndex == 0)
                    {
                        // Restores the local file list selection to the index the Jobs tab
                        // remembered.
                        jobsTab.fileListCtrlOnLocal.hubFileListBox.SelectedIndex = jobsTab.fileListCtrlOnLocal.listIndex;
                    }
                    if(jobsTab.navigate.PageIndex == 1)
                    {
                        // Page 1 of Jobs needs its selected job's status refreshed when returned
                        // to.
                        jobsTab.selectedJob.setSelectedjobStatus();
                    }
                }

                if (back.Key == (int)AppTabItems.Settings)
                {
                    settingsTab.setPanel(back.Value);
                }

                if(back.Key == (int)AppTabItems.Reports)
                {
                    reportsTab.navigate.PageIndex = back.Value;
                }

                // A tab change resets the page it enters, which can push again: the entry returned
                // to goes with everything pushed after it.
                lstLastIndex.RemoveRange(size - 1, lstLastIndex.Count - size + 1);
                // Overrides whatever currentIndex SelectionChanged set, so the restored page, not
                // page 0, is pushed on the next tab change.
                currentIndex = back;
                if (lstLastIndex.Count == 0)
                {
                    btnBack.Visibility = Visibility.Hidden;
                }
            }
            // Cleared here too, because when back.Key equals the current tab no SelectionChanged
            // fires to clear it.
            isBack = false;

            SetTabTitle();
        }

        /// <summary>
        /// Sets the title text from the selected tab and, for Jobs, Reports and Settings, from the
        /// page inside it. Text comes from resource keys, so it follows the language loaded by
        /// updateLanguage. Jobs page 1 shows the selected job's own title, and a Jobs page outside
        /// 0 to 3 leaves the previous text in place.
        /// </summary>
        private void SetTabTitle()
        {
            int index = tabContrl.SelectedIndex;
            switch (index)
            {
                case (int)AppTabItems.Connect:
                    txtAction.Text = Application.Current.FindResource("txtConnect") as string;
                    break;
                case (int)AppTabItems.Download:
                    txtAction.Text = Application.Current.FindResource("txtDownloadJobs") as string;
                    break;
                case (int)AppTabItems.Jobs:
                    switch (jobsTab.navigate.PageIndex)
                    {
                        case 0:
                            txtAction.Text = Application.Current.FindResource("txtJobs") as string;
                            break;
                        case 1:
                            txtAction.Text = jobsTab.selectedJob.titleName;
                            break;
                        case 2:
                            txtAction.Text = Application.Current.FindResource("txtYoutubeUpload") as string;
                            break;
                        case 3:
                            // The memo resource string is shown in title case.
                            txtAction.Text = stringToTitleCase(Application.Current.FindResource("txtMemo") as string);
                            break;
                    }
                    break;
                case (int)AppTabItems.Reports:
                    txtAction.Text = Application.Current.FindResource("txtJobReport") as string;
                    switch (reportsTab.navigate.PageIndex)
                    {
                        case 0:
                            txtAction.Text = Application.Current.FindResource("txtReports") as string;
                            break;
                        case 1:
                            txtAction.Text = Application.Current.FindResource("txtJobReport") as string;
                            break;
                    }

                    break;
                case (int)AppTabItems.Locator:
                    txtAction.Text = Application.Current.FindResource("txtSondeLocator") as string;
                    break;
                case (int)AppTabItems.Settings:
                    txtAction.Text = Application.Current.FindResource("txtSettings") as string;
                    switch (settingsTab.navigate.PageIndex)
                    {
                        case 0:
                            txtAction.Text = Application.Current.FindResource("txtSettings") as string;
                            break;
                        // Settings page 1 shows the title the settings tab holds for its open
                        // panel.
                        case 1: txtAction.Text = settingsTab.title;
                            break;
                        default: txtAction.Text = Application.Current.FindResource("txtSettings") as string;
                            break;
                    }
                    break;
            }
        }

        private void TabContrl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // While the save prompt of checkIfReportChanged is open, IsInnerChange is set, so a
            // SelectionChanged raised then returns here without pushing history, updating
            // currentIndex or refreshing the title. The flag is consumed by that one event only.
            if (IsInnerChange)
            {
                IsInnerChange = false;
                return;
            }
            // Read before anything else, because the prompt from checkIfReportChanged can change
            // what is shown.
            Int32 selectedTabIndex = tabContrl.SelectedIndex;

            //If you click the forward and back buttons, you will not store the last tab
            if (!isBack)
            {
                if (currentIndex != null)
                {
                    // The outgoing page is pushed before currentIndex is replaced below.
                    lstLastIndex.Add((KeyValuePair<int, int>)currentIndex);

                    // Leaving report page 1 by a tab change gives the user the chance to save
                    // edits.
                    if (((KeyValuePair<int, int>)currentIndex).Key == (int)AppTabItems.Reports)
                    {
                        if (((KeyValuePair<int, int>)currentIndex).Value == 1)
                        {
                            checkIfReportChanged();
                        }
                    }
                }
            }
            isBack = false;

            // The report is unloaded on every selection change. The Reports branch reloads it
            // unless goSecondPage keeps the current page.
            reportsTab.unloadReport();


            switch (selectedTabIndex)
            {
                case (int)AppTabItems.Connect:
                    currentIndex = new KeyValuePair<int, int>((int)AppTabItems.Connect, 0);
                    goSecondPage = false;
                    break;
                case (int)AppTabItems.Download:
                    if (jobLstOnHub.Count > 0)
                    {
                        Controls.Data.AppLogger.LogInfo("enter download tab");
                        foreach (Data.Job j in jobLstOnHub)
                        {
                            foreach (Data.JobFile f in j.FilesList)
                            {
                                // Worked example: with defaultPath "c:/MT Files/", job "Pipe1",
                                // Ext "mp4" and FileName "v1.mp4", the path checked is "c:/MT
                                // Files/Pipe1/video/v1.mp4". Any other Ext is looked for under
                                // "/Images/". The flag is only ever set to Visible here, never
                                // hidden.
                                if (f.NewDownloaded == false)
                                {
                                    //if it does't exist locally, mark as NEW
                                    if (!System.IO.File.Exists(defaultPath + j.Name + (f.Ext == "mp4" ? "/video/" : "/Images/") + f.FileName))
                                    {
                                        f.IsNewDownloaded = Visibility.Visible;
                                    }
                                }

                            }
                        }
                    }

                    currentIndex = new KeyValuePair<int, int>((int)AppTabItems.Download, 0);
                    goSecondPage = false;
                    break;
                case (int)AppTabItems.Jobs:
                    // Job files are reloaded every time the Jobs tab is entered.
                    jobsTab.loadJobFiles();
                    if (goSecondPage)
                    {
                        currentIndex = new KeyValuePair<int, int>((int)AppTabItems.Jobs, jobsTab.navigate.PageIndex);
                    }
                    else
                    {
                        jobsTab.navigate.PageIndex = 0;
                        currentIndex = new KeyValuePair<int, int>((int)AppTabItems.Jobs, 0);
                    }
                    goSecondPage = false;
                    // Shows the panel for whichever page was kept or reset above.
                    jobsTab.setPanel(jobsTab.navigate.PageIndex);
                    break;
                case (int)AppTabItems.Reports:
                    if (goSecondPage)
                    {
                        currentIndex = new KeyValuePair<int, int>((int)AppTabItems.Reports, reportsTab.navigate.PageIndex);
                    }
                    else
                    {
                        reportsTab.loadReport();
                        reportsTab.navigate.PageIndex = 0;
                        reportsTab.setJobReportIndex(0);
                        currentIndex = new KeyValuePair<int, int>((int)AppTabItems.Reports, 0);
                    }

                    goSecondPage = false;
                    break;
                case (int)AppTabItems.Locator:
                    currentIndex = new KeyValuePair<int, int>((int)AppTabItems.Locator, 0);
                    goSecondPage = false;
                    break;
                case (int)AppTabItems.Settings:
                    // Settings always opens at its first page. goSecondPage has no effect here.
                    settingsTab.navigate.PageIndex = 0;
                    settingsTab.setPanel(0);

                    currentIndex = new KeyValuePair<int, int>((int)AppTabItems.Settings, 0);
                    goSecondPage = false;
                    break;
            }

            if (lstLastIndex.Count > 0)
            {
                btnBack.Visibility = Visibility.Visible;
            }
            else
            {
                btnBack.Visibility = Visibility.Hidden;
            }
            SetTabTitle();
            // Marks the routed event handled so it stops bubbling to ancestors of the tab control.
            e.Handled = true;
        }

        private void TabItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Only clicks on a Grid act. Clicking while Reports is selected returns it to its list
            // after the save prompt, and clicking while Jobs is selected returns it to page 0. No
            // selection change happens, so the history is not touched.
            if (sender is System.Windows.Controls.Grid)
            {
                if (tabContrl.SelectedIndex == (int)AppTabItems.Reports)
                {
                    checkIfReportChanged();
                    reportsTab.loadReport();
                    reportsTab.navigate.PageIndex = 0;
                    reportsTab.setJobReportIndex(0);
                }

                if (tabContrl.SelectedIndex == (int)AppTabItems.Jobs)
                {
                    jobsTab.navigate.PageIndex = 0;
                }
                e.Handled = true;
            }
            else
                e.Handled = false;
        }


        public static string stringToTitleCase(string text)
        {
            // Title case in the current culture, e.g. "job memo" gives "Job Memo". Words already
            // in capitals stay unchanged.
            return System.Threading.Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(text);
        }

        private void Locator_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Handling the preview event stops the click from selecting the Locator tab. The
            // "Warning" title is what UpdateLocatorStatus later searches for to close this box
            // once a device attaches.
            if(!AppManager.CallatoDeviceInstance.isDeviceFound)
            {
                Controls.MsgBox msg = new Controls.MsgBox() { Title = "Warning" };
                msg.SetHintText(Application.Current.FindResource("txtConnectLocatorHint") as string, true, false);
                msg.ShowDialog();
                e.Handled = true;
                return;
            }
            e.Handled = false;

        }

        private void UpdateLocatorStatus()
        {
            // Updates the indicator, then either connects the locator and switches to its tab, or
            // disconnects it and leaves its tab. In both cases it may start a firmware update
            // check and then refreshes the info shown on the Locator and Settings tabs.
            locator.Tag = AppManager.CallatoDeviceInstance.isDeviceFound ? "Connected" : "Disconnected";

            if (AppManager.CallatoDeviceInstance.isDeviceAttached)
            {
                // The device's product id is cast to ProductID to select which locator product to
                // connect.
                AppManager.locatorInstance.Connect((ProductID)AppManager.CallatoDeviceInstance.ourPid);
                //ignore  the USB reconnecting dialog
                IntPtr ptr = FindWindow(null, "Warning");
                if (ptr != IntPtr.Zero)
                {
                    // SendMessage waits until the window has handled WM_CLOSE, so the warning box
                    // is gone before the tab switch below.
                    SendMessage(ptr, WM_CLOSE, 0, IntPtr.Zero);
                }
                // Invoke runs the tab switch on the window's dispatcher and waits for it to
                // finish.
                Dispatcher.Invoke(() =>
                {
                    //go to locator page when find locator
                    tabContrl.SelectedIndex = (int)AppTabItems.Locator; // use dispatehrt invoke else get error 
                });
                
            }
            else
            {
                AppManager.locatorInstance.Disconnect();
                // The variant is reset so a later attach starts from Unknown.
                AppManager.locatorInstance.Variant = LocatorVariant.Unknown;
                //close the dialog
                IntPtr findPtr = FindWindow(null, "Reboot");
                if (findPtr != IntPtr.Zero)
                {
                    // PostMessage queues WM_CLOSE and returns without waiting for the dialog to
                    // close.
                    PostMessage(findPtr, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
                }
                //goto connect page when locator is disconnected
                if (tabContrl.SelectedIndex == (int)AppTabItems.Locator) tabContrl.SelectedIndex = (int)AppTabItems.Connect;
            }
            // Starts an update check once the locator type is known, unless one is already
            // running.
            if (AppManager.locatorInstance.Value != LocatorType.None && !locatorTab.ldrUpdate.inProgress)
            {
                locatorTab.ldrUpdate.WebLdrUpdateStart();
            }

            updateInfo();
            
        }
        public void updateInfo()
        {
            // A null firmware number shows as empty text on both tabs.
            locatorTab.txtVer.Text = AppManager.CallatoDeviceInstance.firmwareNo != null ? AppManager.CallatoDeviceInstance.firmwareNo.ToString() : "";
            locatorTab.txtSN.Text = AppManager.CallatoDeviceInstance.serialNo;
            // The update availability flag drives three controls together: the new-version panel,
            // the no-update text and the update button.
            locatorTab.newVersionStackpanel.Visibility = locatorTab.ldrUpdate.updateAvailable ? Visibility.Visible : Visibility.Collapsed;
            locatorTab.txtNoNewVer.Visibility = locatorTab.ldrUpdate.updateAvailable ? Visibility.Collapsed : Visibility.Visible;
            locatorTab.btnUpdate.IsEnabled = locatorTab.ldrUpdate.updateAvailable;
            if (locatorTab.ldrUpdate.updateAvailable)
            {
                locatorTab.txtNewVer.Text = locatorTab.ldrUpdate.updateVersion.ToString();
            }
            // The locator section in Settings is visible only while a device is attached.
            settingsTab.settingItems.locatorAboutPanel.Visibility = AppManager.CallatoDeviceInstance.isDeviceAttached ? Visibility.Visible : Visibility.Collapsed;
            settingsTab.settingItems.txtLocatorSN.Text = AppManager.CallatoDeviceInstance.serialNo;
            settingsTab.settingItems.txtLocatorVer.Text = AppManager.CallatoDeviceInstance.firmwareNo != null ? AppManager.CallatoDeviceInstance.firmwareNo.ToString() : "";
        }

        public override IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // The base class handles the message first. This override never sets handled and
            // always returns zero.
            base.WndProc(hwnd, msg, wParam, lParam, ref handled);
            const int WM_DEVICECHANGE = 0x0219;
            switch (msg)
            {
                case WM_DEVICECHANGE:
                     System.Windows.Forms.Message m;
                     // The raw message is wrapped as a Windows Forms Message because
                     // isNotificationForTargetDevice takes that type.
                     m =  System.Windows.Forms.Message.Create(hwnd, msg, wParam, lParam);
                    switch (wParam.ToInt64()) // EventType
                    {
                        case 0x8000:    // device arrival
                            {
                                // On arrival, a search runs only when no target device is attached
                                // yet, so a second device plugging in does not replace the current
                                // one.
                                if (!AppManager.CallatoDeviceInstance.isDeviceAttached)
                                {
                                    AppManager.CallatoDeviceInstance.findTargetDevice();
                                }
                            }
                            break;
                        case 0x8004: // device remove
                            {
                                // On removal, the device is detached and the status updated only
                                // if the notification concerns the target device.
                                if (AppManager.CallatoDeviceInstance.isNotificationForTargetDevice(m))
                                {
                                    AppManager.CallatoDeviceInstance.detachUsbDevice();
                                    UpdateLocatorStatus();
                                }
                            }
                            break;
                    }
                    break;
            }

            return IntPtr.Zero;
        }

    }


}
