using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using SymeTra.Data;
using SymeTra.Classes;

namespace SymeTra.Controls
{
    [ValueConversion(typeof(bool), typeof(Brushes))]
    public class BoolToForegroundColor : IValueConverter
    {
        /// <summary>
        /// Convert data from source to binding data.
        /// </summary>
        /// <param name="value">The value that comes from the binding source. (source)</param>
        /// <param name="targetType">The Type of binding target property. (target)</param>
        /// <param name="para">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>The value to be passed to the binding target.</returns>
        public object Convert(object value, Type targetType, object para, System.Globalization.CultureInfo culture)
        {
            // value must be a bool; any other type throws on the cast.
            return (bool)value ? Brushes.Green : Brushes.Black;
        }

        /// <summary>
        /// From binding target property to binding source
        /// </summary>
        /// <param name="value">The value that comes from the binding target. (target)</param>
        /// <param name="targetType">The Type to convert to. (source)</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>The value to be passed to the binding source.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    [ValueConversion(typeof(NativeWifi.Wlan.Dot11Ssid), typeof(string))]
    public class SSIDToString : IValueConverter
    {
        /// <summary>
        /// Convert data from source to binding data.
        /// </summary>
        /// <param name="value">The value that comes from the binding source. (source)</param>
        /// <param name="targetType">The Type of binding target property. (target)</param>
        /// <param name="para">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>The value to be passed to the binding target.</returns>
        public object Convert(object value, Type targetType, object para, System.Globalization.CultureInfo culture)
        {
            // Any value that is not a Dot11Ssid, including null, shows as an empty string.
            if (value is NativeWifi.Wlan.Dot11Ssid)
                return NativeWifi.WlanHelper.GetStringForSSID((NativeWifi.Wlan.Dot11Ssid)value);
            else
                return string.Empty;
        }

        /// <summary>
        /// From binding target property to binding source
        /// </summary>
        /// <param name="value">The value that comes from the binding target. (target)</param>
        /// <param name="targetType">The Type to convert to. (source)</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>The value to be passed to the binding source.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    [ValueConversion(typeof(uint), typeof(Brushes))]
    public class UintToBrushes : IValueConverter
    {
        /// <summary>
        /// Convert data from source to binding data.
        /// </summary>
        /// <param name="value">The value that comes from the binding source. (source)</param>
        /// <param name="targetType">The Type of binding target property. (target)</param>
        /// <param name="para">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>The value to be passed to the binding target.</returns>
        public object Convert(object value, Type targetType, object para, System.Globalization.CultureInfo culture)
        {
            uint mode = (uint)value;
            // Only mode 1 gives black; every other value gives white.
            if (mode == 1)
                return Brushes.Black;
            else
                return Brushes.White;
        }

        /// <summary>
        /// From binding target property to binding source
        /// </summary>
        /// <param name="value">The value that comes from the binding target. (target)</param>
        /// <param name="targetType">The Type to convert to. (source)</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>The value to be passed to the binding source.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

	/// <summary>
    /// Interaction logic for FileListCtrl.xaml
    /// </summary>
    public partial class FileListCtrl : UserControl
    {
        /// <summary>
        /// -1 means no job has been opened from this list.
        /// </summary>
        public int listIndex = -1;
        public int videoIndex = -1;
        private MainWindow _main;

        public FileListCtrl()
        {
            InitializeComponent();
            _main = Application.Current.MainWindow as MainWindow;
        }

        #region Events

        private void HubFileListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles up from the inner fileListBox. Marking it handled here
            // keeps it from reaching ancestor selectors such as the tab control.
            e.Handled = true;
        }

        /// <summary>
        /// Returns null for index -1 or when no container has been generated for that index yet.
        /// </summary>
        public ListBox findListBoxInDataTemplate(int index)
        {
            if (index == -1)
                return null;
            var myListBoxItem = hubFileListBox.ItemContainerGenerator.ContainerFromIndex(index);
            if (myListBoxItem != null)
            {
                // Takes the ContentPresenter found under the container, then looks up
                // "fileListBox" in the template it applied.
                var myContentPresenter = _main.jobsTab.FindVisualChild<ContentPresenter>(myListBoxItem);
                var dataTemplate = myContentPresenter.ContentTemplate;
                return (ListBox)dataTemplate.FindName("fileListBox", myContentPresenter);
            }
            else
                return null;
        }

        #endregion

        /// <summary>
        /// Each tab refreshes its own buttons when a checkbox changes, so the refresh goes to
        /// whichever tab is showing this control.
        /// </summary>
        private void ChkAll_Click(object sender, RoutedEventArgs e)
        {
            if (_main.tabContrl.SelectedIndex == (int)AppTabItems.Download)
            {
                _main.downloadTab.setButtonStatus();
            }
			else if (_main.tabContrl.SelectedIndex == (int)AppTabItems.Jobs)
           {
               _main.jobsTab.setButtonStatus();
           }
			
        }

        private void HubFileListBox_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
            // This is the click event of each job.
            if (_main.tabContrl.SelectedIndex == (int)AppTabItems.Jobs)
            {
                ListBox lb = sender as ListBox;
                if (lb != null && lb.SelectedItem != null)
                {
                    // A click whose original source is the ScrollViewer itself does not open the
                    // job, even though the ListBox still has a selected item.
                    if (e.OriginalSource.GetType() != typeof(ScrollViewer))
                    {
                        Job job = lb.SelectedItem as Job;
                        this.listIndex = lb.SelectedIndex;
                        _main.jobsTab.navigate.PageIndex = 1;
                        _main.jobsTab.selectedJob.isVideo = false;
                        _main.jobsTab.selectedJob.itemPath = "";
                        _main.jobsTab.selectedJob.itemLinkPath = "";
                        _main.jobsTab.selectedJob.titleName = job.Name;
                        _main.txtAction.Text = job.Name;

                        // The files are copied into a new list, and the sort is set on that list's
                        // default view. This leaves job.FilesList in its own order.
                        List<JobFile> fileList = new List<JobFile>();
                        foreach (JobFile f in job.FilesList)
                        {
                            fileList.Add(f);
                        }
                        _main.jobsTab.selectedJob.fileList.ItemsSource = fileList;

                        // The cast holds because a List<T> source gets a ListCollectionView as its
                        // default view. CustomSort needs that view type.
                        ListCollectionView collectionView = (ListCollectionView)CollectionViewSource.GetDefaultView(_main.jobsTab.selectedJob.fileList.ItemsSource);
                        collectionView.CustomSort = new NaturalComparer();
                        collectionView.Refresh();

                        // Index 0 refers to the sorted view, so the naturally first file is
                        // selected.
                        _main.jobsTab.selectedJob.fileList.SelectedIndex = 0;

                        object items = Properties.Settings.Default["HistoryList"];
                        List<string> history = new List<string>();
                        if (items != null)
                        {
                            history = Properties.Settings.Default["HistoryList"] as List<string>;
                        }

                        // History holds at most six entries, newest at index 0, each prefixed
                        // "Jobs:". A job already in the list is moved to the front. Otherwise,
                        // when the list is full, the oldest entry at index 5 is dropped before
                        // inserting.
                        if (history.Contains("Jobs:" + job.Name))
                        {
                            history.Remove("Jobs:" + job.Name);
                        }
                        else if (history.Count >= 6)
                        {
                            history.RemoveAt(5);
                        }
                        history.Insert(0, "Jobs:" + job.Name);
                        Properties.Settings.Default["HistoryList"] = history;
                        Properties.Settings.Default.Save();
                    }
                }
            }
		}

        private void ContentPresenter_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            // Stops the outer ListBox from scrolling an item into view when an element inside it
            // asks to be shown, such as a clicked checkbox.
            e.Handled = true;
        }
    }

    #region Helpers

    /// <summary>
    /// Orders JobFile items by FileName, treating each run of digits as one number, so "file2"
    /// sorts before "file10". A null name sorts before any non-null name, and two null names are
    /// equal.
    /// </summary>
    public class NaturalComparer : System.Collections.IComparer
    {
        int System.Collections.IComparer.Compare(object x, object y)
        {
            string s1 = ((JobFile)x).FileName;
            string s2 = ((JobFile)y).FileName;
            if (s1 == null && s2 == null)
            {
                return 0;
            }
            else if (s1 == null)
            {
                return -1;
            }
            else if (s2 == null)
            {
                return 1;
            }

            int len1 = s1.Length;
            int len2 = s2.Length;

            // Walk through the two strings with two markers.
            for (int marker1 = 0, marker2 = 0; marker1 < len1 && marker2 < len2; marker1++, marker2++)
            {
                // If both markers are on digits, compare the whole numbers numerically.
                if (char.IsDigit(s1[marker1]) && char.IsDigit(s2[marker2]))
                {
                    long thisNumericChunk = 0;
                    long thatNumericChunk = 0;

                    // Each run is read to its end. Afterwards both markers sit on the first
                    // non-digit, which the character check below compares before the loop steps
                    // past it.
                    while (marker1 < len1 && char.IsDigit(s1[marker1]))
                    {
                        thisNumericChunk = thisNumericChunk * 10 + s1[marker1] - '0';
                        marker1++;
                    }

                    while (marker2 < len2 && char.IsDigit(s2[marker2]))
                    {
                        thatNumericChunk = thatNumericChunk * 10 + s2[marker2] - '0';
                        marker2++;
                    }

                    // Equal values with different digit counts, such as "a01" and "a1", are not
                    // decided here; comparison goes on with the text after the numbers.
                    if (thisNumericChunk != thatNumericChunk)
                    {
                        return thisNumericChunk > thatNumericChunk ? 1 : -1;
                    }
                }

                // Otherwise compare the characters one by one.
                if (marker1 < len1 && marker2 < len2 && s1[marker1] != s2[marker2])
                {
                    return s1[marker1] > s2[marker2] ? 1 : -1;
                }
            }
            // Reached when every compared position matched, so the shorter name sorts first. For
            // example, "cam1" against "cam1a" gives 4 - 5 = -1.
            return len1 - len2;
        }
    }
    #endregion
}
