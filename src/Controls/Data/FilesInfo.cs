/*
 * Holds one report entry's file data as strings for data binding. Each setter stores its field and
 * then calls NotifyChanged with the property's own name. IsVedio, VedioPath and ImagePath have no
 * fields of their own and are computed from path on each read.
 */
using System;
using System.ComponentModel;

namespace SymeTra.Controls.Data
{
    /// <summary>
    /// One media file listed in a report. Every setter raises PropertyChanged, so a file refreshed
    /// in place shows its new values.
    /// </summary>
    public class FilesInfo : INotifyPropertyChanged
    {
        private string path;
        private string name;
        private string duration;
        private string size;
        private string comments;
        private string linkPath;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Public, so code outside the class can also announce a change. With no subscriber
        /// attached it does nothing, and a binding refreshes only when the name passed matches the
        /// property name exactly.
        /// </summary>
        public void NotifyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Setting Path also changes what IsVedio, VedioPath and ImagePath return, yet only "Path"
        /// is announced, so bindings to those three re-read only when they are next evaluated.
        /// </summary>
        public string Path
        {
            get { return path; }
            set { path = value; NotifyChanged("Path"); }
        }

        public string Name
        {
            get { return name; }
            set { name = value; NotifyChanged("Name"); }
        }

        public string Duration
        {
            get { return duration; }
            set { duration = value; NotifyChanged("Duration"); }
        }

        public string Size
        {
            get { return size; }
            set { size = value; NotifyChanged("Size"); }
        }

        public string Comments
        {
            get { return comments; }
            set { comments = value; NotifyChanged("Comments"); }
        }

        public string LinkPath
        {
            get { return linkPath; }
            set { linkPath = value; NotifyChanged("LinkPath"); }
        }

        /// <summary>
        /// True when the path ends with ".mp4", matched case-sensitively like JobFile.isVideo.
        /// </summary>
        public bool IsVedio
        {
            // A null path gives false instead of throwing; for example "clip.mp4" gives true and
            // "clip.mov" gives false.
            get { return path != null && path.EndsWith(".mp4"); }
        }

        /// <summary>
        /// Returns the same field as ImagePath; the two names differ only for the bindings that use
        /// them.
        /// </summary>
        public string VedioPath
        {
            get { return path; }
        }

        public string ImagePath
        {
            get { return path; }
        }
    }
}
