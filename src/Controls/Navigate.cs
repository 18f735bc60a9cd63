using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace SymeTra.Controls
{
    public class Navigate : UserControl
    {
        public static int DefaultNum = 100;
    
        public static readonly DependencyProperty PageIndexProperty =
            DependencyProperty.Register("PageIndex", typeof(int), typeof(Navigate),
                    new FrameworkPropertyMetadata(0, PageIndexChangedCallback));

        public int PageIndex
        {
            get { return (int)GetValue(PageIndexProperty); }
            set { SetValue(PageIndexProperty, value); }
        }

        public static void PageIndexChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            int newPageIndex = (int)e.NewValue;
            int prevPageIndex = (int)e.OldValue;
          
            // DefaultNum acts as a sentinel: it switches no panel and records no history. Because
            // the callback fires only when the value changes, setting it first lets the same page
            // be set again and re-trigger.
            if (newPageIndex == Navigate.DefaultNum)
                return;

            MainWindow mainWindow = Application.Current.MainWindow as MainWindow;

            if (mainWindow.tabContrl.SelectedIndex == 2)
            {
                mainWindow.jobsTab.setPanel(newPageIndex);

                if (newPageIndex == 1)
                {
                    mainWindow.jobsTab.selectedJob.videoPlayInSelectedJob.btnPlay.IsChecked = false;
                }
            }
            if (mainWindow.tabContrl.SelectedIndex == 5)
            {
                mainWindow.settingsTab.setPanel(newPageIndex);
            }
            if (mainWindow.tabContrl.SelectedIndex == 3)
            {
                if (newPageIndex == 1)
                {
                    mainWindow.reportsTab.report.scrollReport.ScrollToHome();
                }
                mainWindow.reportsTab.setJobReportIndex(newPageIndex);
            }

            // Going back sets isBack so the page left is not pushed onto the history. It is
            // cleared after every other change, so only one change is skipped.
            if (!mainWindow.isBack)
            {
                KeyValuePair<int, int>? tmpIndex = mainWindow.currentIndex;

                // currentIndex stays null until a page is recorded, so the first change pushes
                // nothing.
                if (tmpIndex != null)
                    mainWindow.lstLastIndex.Add((KeyValuePair<int, int>)tmpIndex);
            }

            mainWindow.isBack = false;
            
            // History entries pair the tab index with the page shown on it.
            if (mainWindow.tabContrl.SelectedIndex == 2)
            {
                mainWindow.currentIndex = new KeyValuePair<int, int>(2, newPageIndex);
            }
            if (mainWindow.tabContrl.SelectedIndex == 5)
            {
                mainWindow.currentIndex = new KeyValuePair<int, int>(5, newPageIndex);
            }
            if (mainWindow.tabContrl.SelectedIndex == 3)
            {
                mainWindow.currentIndex = new KeyValuePair<int, int>(3, newPageIndex);
            }
        }
    }
}
