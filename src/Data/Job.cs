/*
 * Holds one job for display: its name, date, hub flag, checked state and its list of JobFile
 * entries. Only IsJobChecked raises PropertyChanged, so a bound view updates for that property
 * alone while the other setters change values silently. FileCounts reads FilesList, so the list
 * must be assigned before that property is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace SymeTra.Data
{
    public class Job : System.ComponentModel.INotifyPropertyChanged
    {
        private string name;
        private string date;
        private Boolean isHubFile = false;
        private List<JobFile> filesList;
        private string discName;
        private Boolean isJobChecked;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public void NotifyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        public Boolean IsJobChecked
        {
            get { return this.isJobChecked; }
            set { isJobChecked = value;
            NotifyChanged("IsJobChecked");
            }
        }    

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string Date
        {
            get { return date; }
            set { date = value; }
        }


        public string FileCounts
        {
            // Joins the count to a word looked up in the application resources: a count of 0 or 1
            // uses txtFile1 and 2 or more uses txtFiles, so three files give "3 " followed by the
            // txtFiles text. A null FilesList throws here.
            get { return filesList.Count.ToString() + (filesList.Count <= 1 ? " " + System.Windows.Application.Current.FindResource("txtFile1").ToString() : " " + System.Windows.Application.Current.FindResource("txtFiles").ToString()); }
        }

        public Boolean IsHubFile
        {
            get { return isHubFile; }
            set { isHubFile = value; }
        }

        public Visibility IsVisible
        {
            // Always Visible; no field of the job affects it.
            get { return Visibility.Visible; }
        }

        public List<JobFile> FilesList
        {
            get { return this.filesList; }
            set { this.filesList = value; }
        }

        public Job()
        {
        }
    }
}
