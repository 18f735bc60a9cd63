/*
 * Groups a report's header strings with its file collection for two-way binding. Each setter
 * stores the value and then raises PropertyChanged with the property's name. Date is kept as text
 * and is never parsed here.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace SymeTra.Controls.Data
{
    /// <summary>
    /// The report being edited: its header values and its files. Every setter raises
    /// PropertyChanged for the two-way bindings of the report page.
    /// </summary>
    public class ReportInfo : INotifyPropertyChanged
    {
        private string address;
        private string logoPath;
        private string date;
        private string summary;
        /// <summary>
        /// Starts null until FileLst is assigned, so readers must set it before iterating.
        /// </summary>
        private ObservableCollection<FilesInfo> fileLst;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when no handler is attached; the name must match a property name for a
        /// binding to refresh.
        /// </summary>
        public void NotifyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public string Address
        {
            get { return address; }
            set { address = value; NotifyChanged("Address"); }
        }

        public string LogoPath
        {
            get { return logoPath; }
            set { logoPath = value; NotifyChanged("LogoPath"); }
        }

        public string Date
        {
            get { return date; }
            set { date = value; NotifyChanged("Date"); }
        }

        public string Summary
        {
            get { return summary; }
            set { summary = value; NotifyChanged("Summary"); }
        }

        /// <summary>
        /// Replacing the collection raises "FileLst". Adding or removing items is reported by the
        /// ObservableCollection itself, and edits to one file by that FilesInfo's own event.
        /// </summary>
        public ObservableCollection<FilesInfo> FileLst
        {
            get { return fileLst; }
            set { fileLst = value; NotifyChanged("FileLst"); }
        }
    }
}
