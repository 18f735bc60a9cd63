/*
 * A WPF control whose PageIndex dependency property drives page switching: each change is routed
 * to the panel of whichever main-window tab is selected (Jobs, Settings or Reports), and
 * navigation history is then updated. The previous position is pushed onto the history list before
 * being replaced, unless the window's back flag is set.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using SymeTra.Classes;

namespace SymeTra.Controls
{
    public class Navigate : UserControl
    {
        /// <summary>
        /// If PageIndex is set to this value, the callback returns at once, so no panel changes and
        /// no history is recorded.
        /// </summary>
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
          
            if (newPageIndex == Navigate.DefaultNum)
                return;

            MainWindow mainWindow = Application.Current.MainWindow as MainWindow;

            if (mainWindow.tabContrl.SelectedIndex == (int)AppTabItems.Jobs)
            {
                mainWindow.jobsTab.setPanel(newPageIndex);

                // Page 1 of Jobs also unchecks the selected job's play button.
                if (newPageIndex == 1)
                {
                    mainWindow.jobsTab.selectedJob.videoPlayInSelectedJob.btnPlay.IsChecked = false;
                }
            }
            if (mainWindow.tabContrl.SelectedIndex == (int)AppTabItems.Settings)
            {
                mainWindow.settingsTab.setPanel(newPageIndex);
            }
            if (mainWindow.tabContrl.SelectedIndex == (int)AppTabItems.Reports)
            {
                // On Reports, page 1 first scrolls the report back to the top.
                if (newPageIndex == 1)
                {
                    mainWindow.reportsTab.report.scrollReport.ScrollToHome();
                }
                mainWindow.reportsTab.setJobReportIndex(newPageIndex);
            }

            // The old position must be saved before currentIndex is overwritten below. When isBack
            // is set, the push is skipped, and the flag is then cleared so only this one change is
            // exempt.
            if (!mainWindow.isBack)
            {
                if (mainWindow.currentIndex != null)
                    mainWindow.lstLastIndex.Add((KeyValuePair<int, int>)mainWindow.currentIndex);
            }

            mainWindow.isBack = false;
            
            // Stores the tab and page as a pair, e.g. Reports page 3 gives (Reports, 3). If no
            // listed tab is selected, currentIndex keeps its old value.
            if (mainWindow.tabContrl.SelectedIndex == (int)AppTabItems.Jobs)
            {
                mainWindow.currentIndex = new KeyValuePair<int, int>((int)AppTabItems.Jobs, newPageIndex);
            }
            if (mainWindow.tabContrl.SelectedIndex == (int)AppTabItems.Settings)
            {
                mainWindow.currentIndex = new KeyValuePair<int, int>((int)AppTabItems.Settings, newPageIndex);
            }
            if (mainWindow.tabContrl.SelectedIndex == (int)AppTabItems.Reports)
            {
                mainWindow.currentIndex = new KeyValuePair<int, int>((int)AppTabItems.Reports, newPageIndex);
            }
        }
    }
}
