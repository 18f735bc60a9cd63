/*
 * Describes one recorded file of a job and turns its stored fields into display values for
 * binding. The extension decides whether the file counts as video, which picks the thumbnail URI
 * and whether a duration is read through the Windows shell. Record text comes from StartTime and
 * EndTime, read as seconds since 1970, or, when StartTime is empty, from the shell duration and
 * the start of the file name. File paths are built from MainWindow.defaultPath plus JobName or
 * DiscName, so the main window must be a MainWindow with that path set.
 */
using System;
using System.Windows;

namespace SymeTra.Data
{
    public class JobFile : System.ComponentModel.INotifyPropertyChanged
    {
        private string fileName;
        private string ext;
        private string startTime;
        private string endTime;
        private string thumbnail;
        private long fileSize = 0;
        private bool isHubFile = false;
        private bool isNewDownloaded = false;
        public string DiscName;
        public string JobName;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public void NotifyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        public long FileSize
        {
            get { return fileSize; }
            set { fileSize = value; }
        }

        public Boolean NewDownloaded
        {
            get { return isNewDownloaded; }
        }

        public Visibility IsNewDownloaded
        {
            get
            {
                // Maps the flag to Visible when set and Collapsed otherwise.
                if (isNewDownloaded==true)
                    return Visibility.Visible;

                return Visibility.Collapsed;
            }
            set
            {
                isNewDownloaded = true;
                this.isNewDownloaded =  value != Visibility.Visible ? false: true;
                NotifyChanged("IsNewDownloaded");
            }
        }

        public Boolean IsHubFile
        {
            get { return isHubFile; }
            set { isHubFile = value; }
        }

        public string FileName
        {
            // Reading gives the name with its extension, while the setter stores the bare name
            // that getName returns, so writing back a value read here would add the extension
            // twice.
            get { return getFullName(); }
            set { fileName = value; }
        }

        public string getName()
        {
            return fileName;
        }

        public string Ext
        {
            get { return ext; }
            set { ext = value; }
        }

        public string StartTime
        {
            get { return startTime; }
            set { startTime = value; }
        }

        public string EndTime
        {
            get { return endTime; }
            set { endTime = value; }
        }

        public string StartTimeText
        {
            get { return getRecordTimeText(); }
        }

        public string Thumbnail
        {
            // The getter is computed from the extension alone; a value assigned through the setter
            // is stored and announced but never returned here.
            get { return GetThumbnail(); }
            set
            {
                thumbnail = value;
                NotifyChanged("Thumbnail");
            }
        }

        public string GetThumbnail()
        {
            if (isVideo())
            {
                return "pack://application:,,,/Fenrivio Pipeline Reporting Inspection Software;component/Image/movie_200_200.png";
            }

            return "pack://application:,,,/Fenrivio Pipeline Reporting Inspection Software;component/Image/image_200_200.png";
        }

        public System.Windows.Media.ImageSource ThumbnailIcon
        {
            get
            {
                string uri = isVideo() ?
                    "pack://application:,,,/Fenrivio Pipeline Reporting Inspection Software;component/Image/movie_200_200.png"
                    : "pack://application:,,,/Fenrivio Pipeline Reporting Inspection Software;component/Image/image_200_200.png";
                // A new BitmapImage is built on every read.
                System.Windows.Media.Imaging.BitmapImage bmp = new System.Windows.Media.Imaging.BitmapImage();
                bmp.BeginInit();
                bmp.UriSource = new Uri(uri, UriKind.RelativeOrAbsolute);
                bmp.EndInit();
                return bmp;
            }
        }

        public System.Windows.Media.ImageSource ThumbNailImage
        {
            get
            {
                MainWindow main = (System.Windows.Application.Current.MainWindow as MainWindow);
                // The path uses JobName, while getFileDuration uses DiscName; a job "J1" and file
                // "clip" give defaultPath + "J1/temp/clip.bmp".
                string thumb = main.defaultPath + JobName + "/temp/" + this.getName() + ".bmp";
                if (System.IO.File.Exists(thumb) == false)
                    return null;

                System.Windows.Media.Imaging.BitmapImage bmp = new System.Windows.Media.Imaging.BitmapImage();
                bmp.BeginInit();
                bmp.UriSource = new Uri(thumb, UriKind.RelativeOrAbsolute);
                // OnLoad reads the whole image during EndInit, so the file is not held open after
                // this getter returns.
                bmp.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                bmp.EndInit();

                return bmp;
            }
        }

        public string getFileDuration()//return file length
        {
            string ret = string.Empty;
            if (isVideo())
            {
                // Any failure in the shell calls, such as a missing folder, is swallowed and
                // leaves the empty result.
                try {
                    string videoDir = (System.Windows.Application.Current.MainWindow as MainWindow).defaultPath + DiscName + "/" + "video" + "/";
                    // Forward slashes become backslashes so the last backslash splits the path
                    // into the folder and the file name passed to the shell.
                    string file = (videoDir + getFullName()).Replace("/", @"\");

                    Shell32.Shell shell = (Shell32.Shell)Activator.CreateInstance(
                        System.Runtime.InteropServices.Marshal.GetTypeFromCLSID(new Guid("13709620-C279-11CE-A49E-444553540000")));
                    Shell32.Folder folder = shell.NameSpace(file.Substring(0, file.LastIndexOf(@"\")));


                    Shell32.FolderItem folderitem = folder.ParseName(file.Substring(file.LastIndexOf(@"\") + 1));

                    ret = folder.GetDetailsOf(folderitem, 27);

                    // Strips a zero hour, so "00:01:30" becomes "01:30"; longer strings and
                    // nonzero hours are kept.
                    if (ret.Length == (8) && ret.StartsWith("00:") == true)
                    {
                        ret = ret.Substring(3);
                    }
                }
                catch
                {
                }
            }

            return ret;
        }

        public String getRecordTimeText()
        {
            // Records without a start time fall back to the shell duration plus the start of the
            // file name.
            if (string.IsNullOrEmpty(startTime) == true)
            {//old version , not contains start time and end time
             // return file time
                string ret = getFileDuration() + "\r\n";
                if (fileName.Length > 10)
                {
                    // The first ten characters become a slash-separated date, so a name beginning
                    // "aaaa_bb_cc" gives "aaaa/bb/cc".
                    ret += fileName.Substring(0, 10).Replace('_', '/');
                }
                else
                {
                    // Names of ten characters or fewer give only the converted name, without the
                    // duration line.
                    ret = fileName.Replace('_', '/');
                }
                return ret;
            }
            long nLongTime, nEndTime;
            // A value that fails to parse leaves zero, which shows as 1970/01/01 after conversion.
            Int64.TryParse(this.startTime, out nLongTime);
            // The start instant is turned to local time with the offset in force on its own date.
            DateTime baseDate = new DateTime(1970, 1, 1);
            DateTime new_time = TimeZone.CurrentTimeZone.ToLocalTime(baseDate.AddSeconds(nLongTime));

            Int64.TryParse(this.endTime, out nEndTime);
            string sDuration = string.Empty;
            // The duration line stays empty unless the end is after the start, which also keeps
            // formatDuration from seeing zero or negative values.
            if (nEndTime > nLongTime)
                sDuration = formatDuration(nEndTime - nLongTime);

            return sDuration + "\r\n" + new_time.Year.ToString("D4") + "/" + new_time.Month.ToString("D2") + "/" + new_time.Day.ToString("D2");
        }

        public string formatDuration(long dur)
        {
            string ret = string.Empty;
            if (dur >= 3600)
            {//hour: 
                // Hours are not capped, so 360000 seconds gives "100:" as the first part.
                ret += (dur / 3600).ToString("D2") + ":";
                dur = dur % 3600;
            }
            // Minutes are written whenever hours were, so 3605 gives "01:00:05" and 3725 gives
            // "01:02:05".
            if (dur >= 60 || !string.IsNullOrEmpty(ret))
            {//min
                ret += (dur / 60).ToString("D2") + ":";
                dur = dur % 60;
            }
            // Durations under a minute get a zero minute part, so 45 gives "00:45".
            if (string.IsNullOrEmpty(ret) == true)
                ret += "00:";
            ret += dur.ToString("D2");
            return ret;
        }

        public Boolean isVideo()
        {
            // The comparison is exact and case-sensitive, so "MP4" is not treated as video.
            if (ext == "mp4")
                return true;
            return false;
        }

        public Boolean isImage()
        {
            if (ext == "jpg")
                return true;
            return false;
        }

        public string getFullName()
        {
            // A null or empty extension still adds the dot, giving "name.".
            return fileName + "." + ext;
        }

        public JobFile()
        {
        }
    }
}
