/*
 * Hosts the settings menu and the shared SettingItems pane and switches between them by page
 * index. Each menu button calls setPanel with a fixed index. setPanel then shows either the menu
 * grid or one section of the pane, records the index in navigate, and sets the main window's
 * action caption to that section's title.
 */
using System.Windows;
using System.Windows.Controls;


namespace SymeTra.Controls {
    public partial class Settings : UserControl {
        private const int NUMBER_OF_LANGUAGES = 26;

        public string title;
        private MainWindow _main;
        internal Navigate navigate = new Navigate();

        public Settings() {
            InitializeComponent();
            // setPanel relies on this being non-null for indices 0 to 5, because those cases write
            // the main window's caption.
            _main = Application.Current.MainWindow as MainWindow;
        }

        /// <summary>
        /// Index 0 shows the menu grid only. Indices 1 to 5 show the pane with exactly one section:
        /// language, logo, address, about or support. Any other value, e.g. 6, shows the pane with
        /// no section visible and leaves the caption unchanged.
        /// </summary>
        public void setPanel(int index) {
            settingGrid.Visibility = (index == 0) ? Visibility.Visible : Visibility.Collapsed;
            settingItems.Visibility = (index != 0) ? Visibility.Visible : Visibility.Collapsed;
            settingItems.languageStackPanel.Visibility = (index == 1) ? Visibility.Visible : Visibility.Collapsed;
            settingItems.logoStackPanel.Visibility = (index == 2) ? Visibility.Visible : Visibility.Collapsed;
            settingItems.addressStackPanel.Visibility = (index == 3) ? Visibility.Visible : Visibility.Collapsed;
            settingItems.aboutStackPanel.Visibility = (index == 4) ? Visibility.Visible : Visibility.Collapsed;
            settingItems.supportStackPanel.Visibility = (index == 5) ? Visibility.Visible : Visibility.Collapsed;
            // The index is recorded for every value, including ones outside 0 to 5.
            navigate.PageIndex = index;
            switch (index) {
                case 0:
                    _main.txtAction.Text = (string)Application.Current.FindResource("txtSettings");
                    break;
                case 1:
                    _main.txtAction.Text = (string)Application.Current.FindResource("txtLanguage1");
                    break;
                case 2:
                    _main.txtAction.Text = (string)Application.Current.FindResource("txtLogo");
                    break;
                case 3:
                    _main.txtAction.Text = (string)Application.Current.FindResource("txtAddress");
                    break;
                case 4:
                    _main.txtAction.Text = (string)Application.Current.FindResource("txtAbout");
                    break;
                case 5:
                    _main.txtAction.Text = (string)Application.Current.FindResource("txtSupport");
                    break;
                default:
                    break;
            }
        }

        private void BtnLanguage_Click(object sender, RoutedEventArgs e) {
            // The section buttons pass the fixed indices that setPanel maps to pane sections.
            setPanel(1);
        }

        private void BtnLogo_Click(object sender, RoutedEventArgs e) {
            setPanel(2);
        }

        private void BtnAddress_Click(object sender, RoutedEventArgs e) {
            setPanel(3);
        }

        private void BtnAbout_Click(object sender, RoutedEventArgs e) {
            setPanel(4);
        }

        private void BtnSupport_Click(object sender, RoutedEventArgs e) {
            setPanel(5);
        }

    }
}
