/*
 * Drives the hub connection screen: it lists nearby Wi-Fi networks, joins the one the user picks,
 * opens a TCP link to the hub and turns the hub's JSON replies into download and settings data. A
 * timer and the WLAN notifications keep the network list fresh. A click on a network first
 * connects the Wi-Fi, and the MSM Connected notification then starts ConnectHub. The TCP connect,
 * disconnect and incoming-string events update the status panel, the download tab and the settings
 * tab, and a background loop sends keep-alives while connected. Separately, up to six saved
 * history entries are checked against the disk and shown as shortcut buttons that open the Jobs or
 * Reports tab.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NativeWifi;
using Wlan = NativeWifi.Wlan;
using System.Threading;
using SymeTra.Controls.Data;
using SolarGames.Networking;
using System.Timers;
using Timer = System.Timers.Timer;
using System.Windows;
using System.Windows.Media.Animation;
using Newtonsoft.Json;
using SymeTra.Data;
using System.Net;
using System.IO;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Data;
using SymeTra.Properties;
using SymeTra.Classes;

namespace SymeTra.Controls
{
    /// <summary>
    /// Interaction logic for Connect.xaml
    /// </summary>
    public partial class Connect
    {
        #region === Variables ===

        /// <summary>
        /// Raises OnConnect, OnDisconnect and OnIncomingString, which the constructor wires to the
        /// handlers in this class; every command to the hub goes through sendCommand on this
        /// client.
        /// </summary>
        public TcpClient _client;

        /// <summary>
        /// Set true in _client_OnConnect and false in _client_OnDisconnect; the heartbeat loop and
        /// the click handler check it together with _client.Connected.
        /// </summary>
        bool _isConnected;
        public bool IsConnected
        {
            get { return _isConnected; }
            set { _isConnected = value; }
        }
       
        /// <summary>
        /// Cached from Application.Current.MainWindow; almost every method reads paths, tabs or
        /// shared lists from it, so it must be set before anything below runs.
        /// </summary>
        private MainWindow _main;

        /// <summary>
        /// The standard Win32 WM_CLOSE message, posted to the download progress window when the hub
        /// link drops.
        /// </summary>
        private const int WM_CLOSE = 0x0010;

        #endregion
        //my variables
        private Timer scanTimer;
        /// <summary>
        /// The first wireless interface, or null when the WLAN client did not initialise or there
        /// is no adapter; the timer, Loaded and Unloaded handlers check for null before using it.
        /// </summary>
        WlanClient.WlanInterface WlanIface;
        /// <summary>
        /// Bound as wifiLstbox.ItemsSource and replaced by each Scan call; SetStatus and the
        /// notification handler mark entries through their reserved field.
        /// </summary>
        List<Wlan.WlanAvailableNetwork> NetWorkList = new List<Wlan.WlanAvailableNetwork>();
        /// <summary>
        /// The SSID the user last clicked; the connection notification compares it with the profile
        /// that connected, and SetStatus shows it under the status text.
        /// </summary>
        string wifiName = string.Empty;
        /// <summary>
        /// The last JobInfo reply from the hub; updateDownloadUI rebuilds the download list from
        /// it, and a disconnect sets it back to null.
        /// </summary>
        public SymeTra.Data.RootObject hublistCopy = null;
        Thread keepThread;
        public Connect()
        {
            InitializeComponent();

            _client = new TcpClient(false);
            //hookup some handlers
            _client.OnConnect += _client_OnConnect;
            _client.OnDisconnect += _client_OnDisconnect;
            _client.OnIncomingString += _client_OnIncomingString;

            // _main must be assigned before keepThread starts, because heartBeatThread reads
            // _main.isExit on its first pass.
            _main = Application.Current.MainWindow as MainWindow;
            // The heartbeat loop runs for the whole life of the control and only stops when
            // _main.isExit becomes true.
            keepThread = new Thread(heartBeatThread);
            keepThread.Start();
            this.Loaded += new RoutedEventHandler(Connect_Loaded);
            this.Unloaded += new RoutedEventHandler(Connect_Unloaded);

            //my code
            WlanClient client = new WlanClient();
            if (client.wlanInit && client.Interfaces.Length > 0)
            {
                WlanIface = client.Interfaces[0];
              
            }

            // Every 8000 ms a scan is requested; its completion arrives as an ACM ScanComplete
            // notification, which WlanIface_WlanNotification turns into a new list.
            scanTimer = new Timer(8000);
            scanTimer.AutoReset = true;
            scanTimer.Elapsed += ScanTimer_Elapsed;
            scanTimer.Start();
        }

        /// <summary>
        /// Runs on a timer thread. Once the app is exiting the timer is stopped, but the scan on
        /// that tick still runs.
        /// </summary>
        private void ScanTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (_main.isExit)
            {
                scanTimer.Stop();
            }
            if (WlanIface != null)
            {
                WlanIface.Scan();
            }
        }

        /// <summary>
        /// Pairs with Connect_Loaded so the WLAN handlers are attached only while the control is
        /// loaded and are not attached twice when it is loaded again.
        /// </summary>
        private void Connect_Unloaded(object sender, RoutedEventArgs e)
        {
            if (WlanIface != null)
            {
                WlanIface.WlanConnectionNotification -= WlanIface_WlanConnectionNotification;
                WlanIface.WlanNotification -= WlanIface_WlanNotification;
            }
            
        }

        /// <summary>
        /// WLAN notifications can arrive off the UI thread, so the ListBox is touched only inside
        /// Dispatcher.Invoke. After each completed scan, only SSIDs starting with "caltavan" are
        /// listed (Scan(0)).
        /// </summary>
        private void WlanIface_WlanNotification(Wlan.WlanNotificationData notifyData)
        {
            if (notifyData.notificationSource == Wlan.WlanNotificationSource.ACM && notifyData.notificationCode == (int)Wlan.WlanNotificationCodeAcm.ScanComplete)
            {
                try
                {
                    // Scan runs on the notification thread and also replaces NetWorkList; only the
                    // list binding and the marks below are done on the UI thread.
                    NetWorkList = Scan(0);
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        // reserved is used as a marker: the entry for the Wi-Fi Windows is
                        // connected to gets 1 only while the hub link is also up, and every other
                        // entry gets 0.
                        foreach (var network in NetWorkList)
                            if (WlanHelper.GetStringForSSID(network.dot11Ssid) == getCurrentWifiName())
                            {
                                if (IsConnected && _client.Connected)
                                    network.reserved = 1;
                            }
                            else
                                network.reserved = 0;
                        // Rebinding to the new list object makes the ListBox show the fresh scan,
                        // and the spinner is hidden once a scan has finished.
                        wifiLstbox.ItemsSource = NetWorkList;
                        spinner.Visibility = Visibility.Collapsed;
                    }));
                }
                catch (Exception err)
                {
                    AppLogger.LogException(err);
                }
            }
        }

        /// <summary>
        /// Cuts the string at the last ".pdf" and drops everything from there on, e.g.
        /// "summary.pdf" becomes "summary"; a string without ".pdf" is returned unchanged.
        /// </summary>
        public string getContent(String str)
        {
            int index = str.LastIndexOf(".pdf");
            if(index!=-1)
            {
                return str.Remove(index);
            }
            return str;
        }
        /// <summary>
        /// Entries are stored as "Kind:name" or "Report:name:job". Entries whose files are gone are
        /// pruned and the setting is saved, then the first six entries fill the six title, content
        /// and Tag slots.
        /// </summary>
        public void loadHistoryList()
        {
            var hl = SymeTra.Properties.Settings.Default["HistoryList"];
            List<string> HistoryList = new List<string>();

            if (hl != null)
            {
                HistoryList = SymeTra.Properties.Settings.Default["HistoryList"] as List<string>;
                // The loop walks a copy so that entries can be removed from HistoryList while it
                // is iterated.
                List<string> hlCopy = new List<string>();
                foreach (var s in HistoryList)
                {
                    hlCopy.Add(s);
                }

                foreach (var s in hlCopy)
                {
                    // Index 1 is read without a length check, so each entry is expected to have at
                    // least one ':' separator.
                    var tmpArr = s.Split(':');
                    if (tmpArr[0] == "Jobs")
                    {
                        // A job entry stays only if its folder under defaultPath has a "video" or
                        // "Images" subfolder holding at least one .mp4 or .jpg file; a folder with
                        // only other files is dropped.
                        string path = _main.defaultPath + tmpArr[1];
                        if (!Directory.Exists(path))
                            HistoryList.Remove(s);
                        else
                        {
                            DirectoryInfo info = new DirectoryInfo(path);
                            DirectoryInfo[] dirInfo = info.GetDirectories();
                            bool fileExist = false;
                            foreach (var d in dirInfo)
                            {
                                if (d.Name == "video" || d.Name == "Images")
                                {
                                    foreach (var f in d.GetFiles())
                                    {
                                        if (f.Extension == ".mp4" || f.Extension == ".jpg")
                                        {
                                            fileExist = true;
                                            break;
                                        }
                                    }
                                }
                                if (fileExist)
                                    break;
                            }
                            if (!fileExist)
                            {
                                HistoryList.Remove(s);
                            }
                        }
                    }
                    // For "Report:summary:JobA" the report name is "summary" and the job folder is
                    // "JobA"; with only two parts the name doubles as the folder.
                    if (tmpArr[0] == "Report")
                    {
                        var reportName = tmpArr[1];
                        var job = tmpArr[1];

                        if (tmpArr.Length > 2)
                        {
                            job = tmpArr[2];
                        }

                        // defaultPath is joined by plain concatenation here and elsewhere, so it
                        // is expected to end with a separator, e.g. defaultPath +
                        // "JobA/summary.pdf".
                        if (!File.Exists(_main.defaultPath + job + "/" + reportName + ".pdf"))
                        {
                            HistoryList.Remove(s);
                        }
                    }
                }

                // The pruned list is written back at once, so stale entries are gone from the next
                // load too.
                SymeTra.Properties.Settings.Default["HistoryList"] = HistoryList;
                SymeTra.Properties.Settings.Default.Save();
            }
            
            // Slots past the list length are left as they are. For "Report:summary:JobA" the slot
            // shows the localized report title, the report prefix plus "summary", and the Tag
            // "JobA" that gotoHistoryLink receives as the folder.
            if (HistoryList.Count >= 1)
            {
                var hl_arr = HistoryList[0].Split(':');
                txtTitle0.Text = getLocalString(hl_arr[0]);
                txtContent0.Text = getPrefix(hl_arr[0]) + getContent(hl_arr[1]);
                // Tag always holds the job folder: the third field when it exists, otherwise the
                // second, passed through getContent.
                if (hl_arr.Length > 2)
                {
                    txtContent0.Tag = getContent(hl_arr[2]);
                }
                else
                    txtContent0.Tag = getContent(hl_arr[1]);
             

                if(HistoryList.Count>=2)
                {
                    hl_arr= HistoryList[1].Split(':');
                    txtTitle1.Text = getLocalString(hl_arr[0]);
                    txtContent1.Text = getPrefix(hl_arr[0]) + getContent(hl_arr[1]);
                    if (hl_arr.Length > 2)
                    {
                        txtContent1.Tag = getContent(hl_arr[2]);
                    }
                    else
                        txtContent1.Tag = getContent(hl_arr[1]);

                    if (HistoryList.Count >= 3)
                    {
                        hl_arr = HistoryList[2].Split(':');
                        txtTitle2.Text = getLocalString(hl_arr[0]);
                        txtContent2.Text = getPrefix(hl_arr[0]) + getContent(hl_arr[1]);
                        if (hl_arr.Length > 2)
                        {
                            txtContent2.Tag = getContent(hl_arr[2]);
                        }
                        else
                            txtContent2.Tag = getContent(hl_arr[1]);

                        if (HistoryList.Count >= 4)
                        {
                            hl_arr = HistoryList[3].Split(':');
                            txtTitle3.Text = getLocalString(hl_arr[0]);
                            txtContent3.Text = getPrefix(hl_arr[0]) + getContent(hl_arr[1]);
                            if (hl_arr.Length > 2)
                            {
                                txtContent3.Tag = getContent(hl_arr[2]);
                            }
                            else
                                txtContent3.Tag = getContent(hl_arr[1]);

                            if (HistoryList.Count >= 5)
                            {
                                hl_arr = HistoryList[4].Split(':');
                                txtTitle4.Text = getLocalString(hl_arr[0]);
                                txtContent4.Text = getPrefix(hl_arr[0]) + getContent(hl_arr[1]);
                                if (hl_arr.Length > 2)
                                {
                                    txtContent4.Tag = getContent(hl_arr[2]);
                                }
                                else
                                    txtContent4.Tag = getContent(hl_arr[1]);

                                if (HistoryList.Count >= 6)
                                {
                                    hl_arr = HistoryList[5].Split(':');
                                    txtTitle5.Text = getLocalString(hl_arr[0]);
                                    txtContent5.Text = getPrefix(hl_arr[0]) + getContent(hl_arr[1]);
                                    if (hl_arr.Length > 2)
                                    {
                                        txtContent5.Tag = getContent(hl_arr[2]);
                                    }
                                    else
                                        txtContent5.Tag = getContent(hl_arr[1]);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// gotoHistoryLink strips this prefix again to find the name. A "Job" resource gives
        /// "job: ". An empty one falls back to the key and gives "jobs: ". Unknown kinds are
        /// returned as they are, with no separator.
        /// </summary>
        public string getPrefix(string str)
        {
            if (str == "Jobs")
            {
                string sprefix = (string)Application.Current.FindResource("txtJob1");
                if (string.IsNullOrEmpty(sprefix))
                    sprefix = str;

                return sprefix[0].ToString().ToLower()+sprefix.Substring(1) + ": ";
            }
            else if (str == "Report")
                return (string)Application.Current.FindResource("txtFile") + " ";
            else
                return str;
        }

        /// <summary>
        /// Builds the button title in the current language. gotoHistoryLink compares the displayed
        /// title with this text to tell the kind of link.
        /// </summary>
        public string getLocalString(String str)
        {
            if (str == "Jobs")
            {
                return (string)Application.Current.FindResource("txtJobs");
            }
            else if (str == "Report")
            {
                string sreport = (string)Application.Current.FindResource("txtReport1");
                if (string.IsNullOrEmpty(sreport))
                    sreport = str;

                // With a resource value of "report" this returns "Report"; an empty resource falls
                // back to "Report" from the key.
                return sreport[0].ToString().ToUpper() + sreport.Substring(1);
            }else
                return str;
        }
        /// <summary>
        /// Attaches the WLAN handlers and asks for a scan at once, so the list does not wait for
        /// the first timer tick.
        /// </summary>
        private void Connect_Loaded(object sender, RoutedEventArgs e)
        {         
            if (WlanIface != null)
            {
                WlanIface.WlanConnectionNotification += WlanIface_WlanConnectionNotification;
                WlanIface.WlanNotification += WlanIface_WlanNotification;
                WlanIface.Scan();
            }

            loadHistoryList();
            // The spinner stays visible until the first completed scan fills the list.
            if (wifiLstbox.Items.Count > 0)
                spinner.Visibility = Visibility.Hidden;
            else
                spinner.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// type 0 keeps only SSIDs starting with "caltavan" (case-insensitive). type 1 keeps only the
        /// others, and any other value keeps all. Repeated SSIDs keep only their first entry. This
        /// also replaces the NetWorkList field, not just the returned list.
        /// </summary>
        public List<Wlan.WlanAvailableNetwork> Scan(int type)
        {
            // The field is replaced with a new list rather than cleared, so a list already bound
            // to the ListBox is not changed in place.
            NetWorkList = new List<Wlan.WlanAvailableNetwork>();
            var networks = WlanIface.GetAvailableNetworkList(0);
            foreach (Wlan.WlanAvailableNetwork n in networks)
            {
                string s = WlanHelper.GetStringForSSID(n.dot11Ssid);
                if (s.ToLower().StartsWith("caltavan"))
                {
                    if (type == 1)
                        continue;
                }
                else if(type==0) continue;
                bool exist = false;
                foreach (var net in NetWorkList)
                {
                    if (WlanHelper.GetStringForSSID(net.dot11Ssid) == s)
                        exist = true;
                }
                if(!exist)
                    NetWorkList.Add(n);
            }
            return NetWorkList;
        }

        /// <summary>
        /// Returns the SSID of the first available network flagged Connected, or an empty string
        /// when there is none; WlanIface must not be null here.
        /// </summary>
        private string getCurrentWifiName()
        {
            var networks = WlanIface.GetAvailableNetworkList(0);
            foreach (Wlan.WlanAvailableNetwork n in networks)
            {
                string s = WlanHelper.GetStringForSSID(n.dot11Ssid);
                if (n.flags.HasFlag(Wlan.WlanAvailableNetworkFlags.Connected))
                    return s;
            }
            return string.Empty;
        }

        /// <summary>
        /// Same lookup as getCurrentWifiName but returns the whole entry, or null when no network
        /// is flagged Connected.
        /// </summary>
        private Wlan.WlanAvailableNetwork getCurrentWifi()
        {
            var networks = WlanIface.GetAvailableNetworkList(0);
            foreach (Wlan.WlanAvailableNetwork n in networks)
            {
                if (n.flags.HasFlag(Wlan.WlanAvailableNetworkFlags.Connected))
                    return n;
            }
            return null;
        }

        /// <summary>
        /// The hub link is attempted only when the profile that just connected has the SSID chosen
        /// in the list and starts with "caltavan". The 3 s pause blocks this notification thread
        /// before ConnectHub.
        /// </summary>
        private void WlanIface_WlanConnectionNotification(Wlan.WlanNotificationData notifyData, Wlan.WlanConnectionNotificationData connNotifyData)
        {
            if (notifyData.notificationSource == Wlan.WlanNotificationSource.MSM)
            {
                if (((Wlan.WlanNotificationCodeMsm)notifyData.NotificationCode) == Wlan.WlanNotificationCodeMsm.Connected)
                {
                    // Connections to other profiles, such as the user's own network, do not start
                    // a hub link.
                    if (wifiName == connNotifyData.profileName && wifiName.ToLower().StartsWith("caltavan"))
                    {
                        // Gives the new Wi-Fi link time to settle before the TCP connect is
                        // attempted.
                        Thread.Sleep(3000);
                        ConnectHub(Properties.Settings.Default.HubAddress, 7000);
                    }
                }
            }
            else if (notifyData.notificationSource == Wlan.WlanNotificationSource.ACM)
            {
                // A failed attempt hides the spinner, marks the status as not connected and asks
                // for a new scan so the list shows the current state.
                if ((Wlan.WlanNotificationCodeAcm)notifyData.NotificationCode == Wlan.WlanNotificationCodeAcm.ConnectionAttemptFail)
                {
                    setSpinningPanel(false);
                   
                    // Deleting the failed profile of the network chosen in the list makes HasProfile
                    // false on the next click, so the connect goes through the password path again.
                    // Another network's profile, such as the user's own, is kept.
                    if (connNotifyData.profileName == wifiName)
                        WlanIface.DeleteProfile(connNotifyData.profileName);

                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        connectedImage.Visibility = Visibility.Hidden;
                        notConnectedImage.Visibility = Visibility.Visible;
                        txtConStatus.Text = (string)Application.Current.FindResource("txtNotConnected");
                        WlanIface.Scan();
                    }));
                }
                else if ((Wlan.WlanNotificationCodeAcm)notifyData.NotificationCode == Wlan.WlanNotificationCodeAcm.ConnectionComplete)
                {
                    // ConnectionComplete hides the spinner for any profile; the status panel is
                    // changed only by SetStatus or the failure branch.
                    setSpinningPanel(false);
                }
            }
        }

        /// <summary>
        /// The spinning panel and the status panel are always shown one at a time. BeginInvoke lets
        /// WLAN, TCP and UI code call this from any thread.
        /// </summary>
        public void setSpinningPanel(bool show)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                spinningStackpanel.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
                statusStackpanel.Visibility = show ? Visibility.Collapsed : Visibility.Visible;
            }));
        }

        /// <summary>
        /// Rebuilds the hub file list from the last JobInfo reply so thumbnails downloaded since
        /// then appear. It is called after every thumbnail download, whether it succeeded or not.
        /// </summary>
        public void updateDownloadUI()
        {
            try
            {
                // getHubList also replaces _main.jobLstOnHub and leaves out files already on disk,
                // so the marks set below show each remaining file as not yet downloaded.
                var jobLst = getHubList(hublistCopy);
                foreach (var job in jobLst)
                {
                    foreach (var item in job.FilesList)
                    {
                        // GetThumbnail is read again so a thumbnail file that now exists is picked
                        // up.
                        item.Thumbnail = item.GetThumbnail();
                        bool exist = File.Exists(_main.defaultPath + job.Name + (item.Ext == "mp4" ? "/video/" : "/Images/") + item.FileName);
                        if (exist)
                            item.IsNewDownloaded = Visibility.Collapsed;
                        else
                            item.IsNewDownloaded = Visibility.Visible;
                    }
                }
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Clearing ItemsSource before assigning the new list makes the ListBox drop
                    // its old items and rebind.
                    _main.downloadTab.fileListCtrl.hubFileListBox.ItemsSource = null;
                    _main.downloadTab.fileListCtrl.hubFileListBox.ItemsSource = jobLst;
                    _main.downloadTab.fileListCtrl.UpdateLayout();
                }));
            }
            catch (Exception ex2)
            {
                AppLogger.LogException(ex2);
            }
        }
        /// <summary>
        /// Each call starts its own thread, so several thumbnails download at the same time;
        /// URLAndPath carries both paths to the thread.
        /// </summary>
        public void DownloadFileThread(string ftpUri, string saveFile)
        {
            FTPHelper.URLAndPath up = new FTPHelper.URLAndPath();
            up.ftpUri = ftpUri;
            up.saveFile = saveFile;
            Thread trd = new Thread(DownloadFile);
            trd.Start(up);
        }
        /// <summary>
        /// Binary, passive FTP with no keep-alive, using the FTP helper's credentials. Errors are
        /// logged and not passed on; a thumbnail cut off midway is removed. The finally block closes
        /// whatever was opened and always refreshes the download UI, even after a failure.
        /// </summary>
        public void DownloadFile(object obj)
        {
            Stream ftpStream = null;
            FtpWebResponse response = null;
            FileStream outputStream = null;

            // obj must be a URLAndPath; DownloadFileThread is the caller that packs it.
            FTPHelper.URLAndPath up = obj as FTPHelper.URLAndPath;
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(new Uri(up.ftpUri));
            request.UseBinary = true;
            request.Method = WebRequestMethods.Ftp.DownloadFile;
            request.KeepAlive = false;
            request.UsePassive = true;
            request.Credentials = new NetworkCredential(_main._ftpHelper.FTPUsername, _main._ftpHelper.FTPPwd);

            try
            {
                response = (FtpWebResponse)(request.GetResponse());
                if (response == null)
                    return;

                ftpStream = response.GetResponseStream();
                if (ftpStream == null)
                    return;

                int bufferSize = 2048;
                int readCount;
                long total_download = 0;
                byte[] buffer = new byte[bufferSize];

                // The first block is read before the output file is created, so a failure on the
                // response or on the first read leaves no file behind.
                readCount = ftpStream.Read(buffer, 0, bufferSize);

                // FileMode.Create overwrites any existing file. Blocks of up to 2048 bytes are
                // copied until Read returns 0.
                outputStream = new FileStream(up.saveFile, FileMode.Create);
                while (readCount > 0)
                {
                    outputStream.Write(buffer, 0, readCount);
                    total_download += readCount;
                    readCount = ftpStream.Read(buffer, 0, bufferSize);
                }
                outputStream.Close();
                // Nulling the stream after a successful close stops the catch block from deleting
                // the finished file and the finally block from closing it again.
                outputStream = null;
                ftpStream.Close();
                response.Close();
            }
            catch (Exception ex)
            {
                AppLogger.LogException(ex);
                // A thumbnail cut off midway is removed, so the next listing fetches it again.
                if (outputStream != null)
                {
                    try { outputStream.Close(); File.Delete(up.saveFile); }
                    catch (Exception ex6) { AppLogger.LogException(ex6); }
                }
            }
            finally
            {
                // Each close in the finally block is wrapped in its own try, so one failing close
                // neither skips the others nor the UI refresh.
                request.Abort();
                request = null;
                if (ftpStream != null)
                {
                    try { ftpStream.Close(); }
                    catch (Exception ex4) { AppLogger.LogException(ex4); }
                    finally { ftpStream = null; }
                }
                if (outputStream != null)
                {
                    try { outputStream.Close(); }
                    catch (Exception ex5) { AppLogger.LogException(ex5); }
                    finally { outputStream = null; }
                }
                if (response != null)
                {
                    try { response.Close(); }
                    catch (Exception ex) { AppLogger.LogException(ex); }
                    finally { response = null; }
                }
                updateDownloadUI();
            }
        }

        /// <summary>
        /// Turns a hub JobInfo reply into Job objects holding only files not yet saved locally;
        /// jobs left with no files are dropped. A null reply or missing JobInfo gives an empty
        /// list, which still replaces _main.jobLstOnHub.
        /// </summary>
        public List<Job> getHubList(SymeTra.Data.RootObject rb)
        {
            // The list is filled before it replaces _main.jobLstOnHub, so threads that rebuild it
            // at once never share one.
            List<Job> jobLst = new List<Job>();
            if (rb != null)
            {
                if (rb.JobInfo != null)
                {
                    if (rb.JobInfo.Jobs != null && rb.JobInfo.Jobs.Count > 0)
                    {
                        foreach (var jb in rb.JobInfo.Jobs)
                        {
                            var job = new Job();
                            job.IsHubFile = true;
                            job.FilesList = new List<JobFile>();
                            job.Name = jb.JobName;
                            // The first ten characters of the job name become Date, with
                            // underscores turned into slashes; job names shorter than ten
                            // characters would make Substring throw.
                            job.Date = jb.JobName.Substring(0, 10).Replace('_', '/');
                            foreach (var file in jb.Files)
                            {
                                var jf = new JobFile();
                                if (!string.IsNullOrEmpty(file.DiscName))
                                {
                                    // Keeps the last "/" and what follows, e.g. "a/b/disc1"
                                    // becomes "/disc1", which updateHubListToDownloadList appends
                                    // to the FTP address.
                                    var index = file.DiscName.LastIndexOf("/");
                                    jf.DiscName = file.DiscName.Remove(0, index);
                                }
                                jf.JobName = jb.JobName;
                                jf.FileName = file.FileName;
                                jf.Ext = file.Extension;
                                jf.StartTime = file.StartTime;
                                jf.EndTime = file.EndTime;
                                jf.Thumbnail = jf.GetThumbnail();
                                jf.IsHubFile = true;
                                // For job "J1" and file "a.mp4" with Ext "mp4" this checks
                                // defaultPath + "J1/video/a.mp4"; any other extension is looked
                                // for under "/Images/".
                                bool exist = File.Exists(_main.defaultPath + job.Name + (jf.Ext == "mp4" ? "/video/" : "/Images/") + jf.FileName);
                                if (exist)
                                    jf.IsNewDownloaded = Visibility.Collapsed;
                                else
                                    jf.IsNewDownloaded = Visibility.Visible;
                                if (!exist)
                                    job.FilesList.Add(jf);
                            }
                            job.IsHubFile = true;
                            if (job.FilesList.Count > 0)
                                jobLst.Add(job);
                        }
                    }
                }
            }
            _main.jobLstOnHub = jobLst;
            return jobLst;
        }
        /// <summary>
        /// For each hub file it queues a download of the missing thumbnail into the job's temp
        /// folder and refreshes IsNewDownloaded; a null list does nothing.
        /// </summary>
        public void updateHubListToDownloadList(List<Job> jobLst)
        {            
            if (jobLst != null)
            {
                foreach (var jb in jobLst)
                {
                    foreach (var stFile in jb.FilesList)
                    {
                        string url = _main._ftpHelper.FTPAddress + stFile.DiscName + "/" + jb.Name + "/" + stFile.Ext + "/.tmp/" + stFile.getName() + "/" + stFile.getName() + ".bmp";
                        string thumbNailSaveDir = _main.defaultPath + jb.Name + "/temp";
                        string thumbNailSaveFile = thumbNailSaveDir + "/" + stFile.getName() + ".bmp";
                        // Job and file names come from the hub's JSON, so both resolved paths must
                        // stay under defaultPath before any folder is created or file written.
                        if (isUnderDefaultPath(thumbNailSaveDir) && isUnderDefaultPath(thumbNailSaveFile))
                        {
                            if (!Directory.Exists(thumbNailSaveDir))
                                Directory.CreateDirectory(thumbNailSaveDir);
                            // Thumbnails already on disk are not fetched again; DownloadFile
                            // deletes a partly written one, so it is retried on the next listing.
                            if (!File.Exists(thumbNailSaveFile))
                            {
                                DownloadFileThread(url, thumbNailSaveFile);
                            }
                        }
                        //update IsNewDownload for downloadfilelist
                        bool exist = File.Exists(_main.defaultPath + jb.Name + (stFile.Ext == "mp4" ? "/video/" : "/Images/") + stFile.FileName);
                        if (exist)
                            stFile.IsNewDownloaded = Visibility.Collapsed;
                        else
                            stFile.IsNewDownloaded = Visibility.Visible;
                    }
                }
            }
        }

        /// <summary>
        /// Resolves both paths to full form and checks the prefix case-insensitively. E.g. with
        /// defaultPath "C:\jobs\", "C:\jobs\A\temp" passes and "C:\jobs\..\x" (which resolves to
        /// "C:\x") fails.
        /// </summary>
        private bool isUnderDefaultPath(string path)
        {
            try
            {
                // An empty defaultPath resolves to the current directory.
                string basePath = Path.GetFullPath(string.IsNullOrEmpty(_main.defaultPath) ? "." + Path.DirectorySeparatorChar : _main.defaultPath);
                string fullPath = Path.GetFullPath(path);
                return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                // A path GetFullPath cannot resolve counts as outside, so nothing is written for
                // it.
                return false;
            }
        }

        #region === Handlers ===
        private void _client_OnIncomingString(string packet)
        {
            if (!string.IsNullOrEmpty(packet))
            {
                // Packets are told apart by substring, so a packet containing both "JobInfo" and
                // "SystemInfo" is handled by both branches.
                if (packet.Contains("JobInfo"))
                {
                    var rootBject = JsonConvert.DeserializeObject<SymeTra.Data.RootObject>(packet);
                    hublistCopy = rootBject;

                    // The return value is not used; getHubList stores the filtered list in
                    // _main.jobLstOnHub, which the next two steps read.
                    getHubList(rootBject);
                    updateHubListToDownloadList(_main.jobLstOnHub);
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        _main.downloadTab.fileListCtrl.hubFileListBox.ItemsSource = _main.jobLstOnHub;
                    }));
                    AppLogger.LogInfo("finished get download jobs");
                }
                if (packet.Contains("SystemInfo"))
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // The SystemInfo packet is parsed on the UI thread right before its
                        // version and serial number are shown in the settings tab.
                        SymeTra.Data.SystemInfoObject sysInfo = JsonConvert.DeserializeObject<SymeTra.Data.SystemInfoObject>(packet);
                        _main.settingsTab.settingItems.txtHubVer.Text = sysInfo.SystemInfo.Version;
                        _main.settingsTab.settingItems.txtSN.Text = sysInfo.SystemInfo.SerialNo;
                    }));
                }
            }
        }

        /// <summary>
        /// Runs on the client's thread. The status is reset even while exiting, but the tab switch
        /// and the clearing of hub data only happen when the app is not closing.
        /// </summary>
        private void _client_OnDisconnect(TcpClient tcpClient)
        {
            IsConnected = false;
            SetStatus(false);

            // Closes the download progress window, found by its title, by posting WM_CLOSE; if no
            // such window exists nothing is sent.
            IntPtr FPtr = MainWindow.FindWindow(null, "DownloadProgress");
            if (FPtr != IntPtr.Zero)
                MainWindow.PostMessage(FPtr, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
            if (!_main.isExit)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    _main.tabContrl.SelectedIndex = (int)AppTabItems.Connect;
                    wifiLstbox.ItemsSource = null;
                }));
                // Clearing the stored reply and the job list makes later updateDownloadUI calls
                // show nothing until the next JobInfo reply.
                hublistCopy = null;
                _main.jobLstOnHub = new List<Job>();
            }
        }
        /* keep alive 2s*/
        void heartBeatThread()
        {
            while (!_main.isExit)
            {
                // Keep-alives go out every 2 s only while the flag and the socket both report
                // connected; the loop keeps sleeping while disconnected and ends only when the app
                // exits.
                if (IsConnected && _client.Connected)
                {
                    string command = "{\"KeepAlive\":\"1\"}";
                    sendCommand(command);
                }
                Thread.Sleep(2000);
            }
        }
        

        /// <summary>
        /// IsConnected is set before the first commands, so the heartbeat starts on its next pass;
        /// the job list and system info replies are handled in _client_OnIncomingString.
        /// </summary>
        private void _client_OnConnect(TcpClient tcpClient)
        {
            IsConnected = true;
            SetStatus(true);
            sendCommand(_main.searchAllCmd);
            sendCommand(_main.sysInfoCmd);
        }

        /// <summary>
        /// The hub answers with JSON containing "JobInfo", which _client_OnIncomingString turns
        /// into the download list.
        /// </summary>
        public void jobListCommand()
        {
            string command = "{\"JobInfo\":\"SearchAll\"}";
            sendCommand(command);
        }
        /// <summary>
        /// The reply contains "SystemInfo" and fills the hub version and serial number in the
        /// settings tab.
        /// </summary>
        public void systemInfoCommand()
        {
            string command = "{\"SystemInfo\":\"Get\"}";
            sendCommand(command);
        }
        /// <summary>
        /// When the socket is not connected the command is dropped without an error.
        /// </summary>
        public void sendCommand(string command)
        {
            if (_client.Connected)
            {
                _client.Send(command);
            }
        }
        /// <summary>
        /// All changes run on the UI thread, so the TCP handlers can call this from their own
        /// thread.
        /// </summary>
        private void SetStatus(bool value)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (value)
                    setSpinningPanel(false);
                connectedImage.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                notConnectedImage.Visibility = value ? Visibility.Collapsed : Visibility.Visible;
                // When connected, the status shows the connected text with the chosen SSID on a
                // second line; otherwise the not-connected text.
                txtConStatus.Text = value ? (string)Application.Current.FindResource("txtConnected") + "\n" + wifiName : (string)Application.Current.FindResource("txtNotConnected");
                _main.connectTabItem.Tag = value ? "Connected" : "Disconnected";
                if(!value)
                {
                    _main.settingsTab.settingItems.txtSN.Text=(string)Application.Current.FindResource("txtNotConnected");
                    _main.settingsTab.settingItems.txtHubVer.Text = (string)Application.Current.FindResource("txtNotConnected");
                }
                // Only the entry matching wifiName can be marked 1, and only while connected; all
                // others are reset to 0.
                foreach (var item in NetWorkList)
                    if (WlanHelper.GetStringForSSID(item.dot11Ssid) == wifiName)
                    {
                        if (value)
                            item.reserved = 1;
                        else
                            item.reserved = 0;
                    }
                    else
                        item.reserved = 0;
                // Refresh re-renders the items so their templates pick up the changed reserved
                // values.
                wifiLstbox.Items.Refresh();
            }));
        }

        /// <summary>
        /// Returns at once; the result arrives through _client_OnConnect or _client_OnDisconnect.
        /// Callers pass the saved HubAddress and port 7000.
        /// </summary>
        public void ConnectHub(string ip, int port)
        {
            _client.ConnectAsync(ip, port);
        }
        #endregion
        /// <summary>
        /// Marking the event handled stops SelectionChanged from bubbling up to ancestor selector
        /// controls, whose own SelectionChanged handlers would otherwise receive it.
        /// </summary>
        private void WifiLstbox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Reacts only on the Connect tab and only when the click lands inside a list item.
        /// </summary>
        private void StackPanel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_main.tabContrl.SelectedIndex == (int)AppTabItems.Connect)
            {
                // Walks up the visual tree from the clicked element; reaching null means the click
                // was outside any ListBoxItem.
                DependencyObject dep = (DependencyObject)e.OriginalSource;
                while ((dep != null) && !(dep is ListBoxItem))
                {
                    dep = VisualTreeHelper.GetParent(dep);
                }
                if (dep is ListBoxItem)
                {
                    Wlan.WlanAvailableNetwork w = wifiLstbox.SelectedItem as Wlan.WlanAvailableNetwork;
                    if (w == null)
                        return;

                    // isContinue is cleared first so the Wi-Fi switch below only runs if the
                    // dialog or the disconnect branch sets it back to true.
                    _main.isContinue = false;
                    wifiName = WlanHelper.GetStringForSSID(w.dot11Ssid);
                    // The chosen network is already the active Wi-Fi, so only the hub link is
                    // opened, and only if it is not open yet.
                    if (getCurrentWifiName() == wifiName)
                    {
                        if (!IsConnected && !_client.Connected)
                        {
                            setSpinningPanel(true);
                             ConnectHub(Properties.Settings.Default.HubAddress, 7000); // the wifi already connected
                        }
                    }
                    else
                    {
                        if (!IsConnected && !_client.Connected)
                        {
                            // The current network is stored on the main window before the modal
                            // dialog opens, and the code reads isContinue only after the dialog
                            // closes.
                            _main.localNetworkName = getCurrentWifi();
                            MsgBox msgBox = new MsgBox();
                            msgBox.ShowDialog();
                        }
                        else
                        {
                            // An open hub link is closed before switching networks, which raises
                            // _client_OnDisconnect.
                            _main.isContinue = true;
                            _client.Close();
                        }
                        if (_main.isContinue)
                        {
                            // A secured network with no saved profile is joined with a key; an
                            // open network or a saved profile is joined without one. In both cases
                            // the hub link starts later from the MSM Connected notification.
                            if (w.securityEnabled && !WlanHelper.HasProfile(WlanIface, wifiName))
                            {
                                setSpinningPanel(true);
                                WlanHelper.ConnectWifi(WlanIface, w, "HUB_WIFI_PASSWORD");
                            }
                            else
                            {
                                setSpinningPanel(true);
                                WlanHelper.ConnectWifi(WlanIface, w);
                            }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// job is the button's Tag: the job folder. The text after the getPrefix prefix is the
        /// name.
        /// </summary>
        private void gotoHistoryLink(string title, string content, string job)
        {
            // title and content come from a history button, so an empty slot does nothing.
            if (!string.IsNullOrEmpty(content) && !string.IsNullOrEmpty(title))
            {
                string jobPrefix = getPrefix("Jobs");
                string reportPrefix = getPrefix("Report");
                // The title must match the localized kind and the content must have the prefix
                // plus at least one more character; e.g. with prefix "job: " the content "job:
                // JobA" yields "JobA".
                if (title == getLocalString("Jobs") && content.StartsWith(jobPrefix) && content.Length > jobPrefix.Length)
                {
                    var jobname = content.Substring(jobPrefix.Length);
                    _main.tabContrl.SelectedIndex = (int)AppTabItems.Jobs;
                    bool exist = false;
                    foreach (var job1 in _main.jobLstOnLocal)
                    {
                        if (job1.Name == jobname)
                        {
                            exist = true;
                            _main.jobsTab.navigate.PageIndex = 1;
                            _main.goSecondPage = true;
                            _main.jobsTab.selectedJob.isVideo = false;
                            _main.jobsTab.selectedJob.itemPath = "";
                            _main.jobsTab.selectedJob.itemLinkPath = "";
                            _main.jobsTab.selectedJob.titleName = jobname;
                            _main.txtAction.Text = jobname;
                            // The job's files are copied into a new list, so the sort set on its
                            // view does not reorder the job's own list.
                            List<JobFile> jobFileList = new List<JobFile>();
                            foreach (var jf in job1.FilesList)
                            {
                                jobFileList.Add(jf);
                            }
                            _main.jobsTab.selectedJob.fileList.ItemsSource = jobFileList;
                            ListCollectionView view = (ListCollectionView)CollectionViewSource.GetDefaultView(_main.jobsTab.selectedJob.fileList.ItemsSource);
                            view.CustomSort = new NaturalComparer();
                            view.Refresh();
                            _main.jobsTab.selectedJob.fileList.SelectedIndex = 0;
                            break;
                        }
                    }
                    // An unknown job opens only the first page of the Jobs tab.
                    if (!exist)
                    {
                        _main.goSecondPage = false;
                        _main.jobsTab.navigate.PageIndex = 0;
                    }
                }
                if (title == getLocalString("Report") && content.StartsWith(reportPrefix) && content.Length > reportPrefix.Length)
                {
                    var filename = content.Substring(reportPrefix.Length);
                    _main.tabContrl.SelectedIndex = (int)AppTabItems.Reports;
                    // The job folder from the button's Tag selects the report data; the report
                    // file name comes from the displayed content.
                    var lrd = _main.reportsTab.getLocalReportData(job);

                    // Only when the report data has a name and an XML name, and both the .pdf and
                    // the .xml exist, does the second page open on that report; with the data
                    // present but a file missing, only the tab changes.
                    if (!string.IsNullOrEmpty(lrd.Name) && !string.IsNullOrEmpty(lrd.XmlName))
                    {
                        string fn = _main.defaultPath + job + "/" + filename + ".pdf";
                        string ffn = _main.defaultPath + job + "/" + lrd.XmlName + ".xml";
                        if (File.Exists(fn) && File.Exists(ffn))
                        {
                            _main.reportsTab.setJobReportIndex(1);
                            _main.reportsTab.navigate.PageIndex = 1;
                            _main.goSecondPage = true;
                            _main.reportsTab.report.reportName = filename;
                            _main.reportsTab.report.reportJob = job;
                            _main.reportsTab.report.xmlName = lrd.XmlName;
                        }
                    }
                    else
                    {
                        // Without report data the Reports tab falls back to its first page.
                        _main.reportsTab.setJobReportIndex(0);
                        _main.reportsTab.navigate.PageIndex = 0;
                        _main.goSecondPage = false;
                    }
                }
               
            }


        }

        /// <summary>
        /// A slot never filled by loadHistoryList has a null Tag, which is passed on as an empty
        /// job folder.
        /// </summary>
        private void Btn0_Click(object sender, RoutedEventArgs e)
        {
                gotoHistoryLink(txtTitle0.Text, txtContent0.Text,( txtContent0.Tag == null) ? "" : txtContent0.Tag.ToString());
        }

        private void Btn1_Click(object sender, RoutedEventArgs e)
        {
                gotoHistoryLink(txtTitle1.Text, txtContent1.Text, (txtContent1.Tag == null) ? "" : txtContent1.Tag.ToString());
        }

        private void Btn2_Click(object sender, RoutedEventArgs e)
        {
                gotoHistoryLink(txtTitle2.Text, txtContent2.Text,( txtContent2.Tag == null )? "" : txtContent2.Tag.ToString());
        }

        private void Btn3_Click(object sender, RoutedEventArgs e)
        {
            gotoHistoryLink(txtTitle3.Text, txtContent3.Text, (txtContent3.Tag == null) ? "" : txtContent3.Tag.ToString());
        }

        private void Btn4_Click(object sender, RoutedEventArgs e)
        {
            gotoHistoryLink(txtTitle4.Text, txtContent4.Text, (txtContent4.Tag == null) ? "" : txtContent4.Tag.ToString());
        }

        private void Btn5_Click(object sender, RoutedEventArgs e)
        {
            gotoHistoryLink(txtTitle5.Text, txtContent5.Text, (txtContent5.Tag == null) ? "" : txtContent5.Tag.ToString());
        }
    }
}
