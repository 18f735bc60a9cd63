/*
 * Builds the settings detail pane. On load it fills the version label, the language list, the mail
 * label, the logo and the address, and each handler then edits one of these. Choices are persisted
 * through Properties.Settings.Default, and Save is called only after a value has been accepted.
 * The language list is kept both as a field and as the list box's ItemsSource, so a selected index
 * maps straight to a culture key. setLogo reads the logo path setting, and the upload handler also
 * calls it to test a new file before saving.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;

using Microsoft.Win32;
using System.Diagnostics;

namespace SymeTra.Controls {
    public partial class SettingItems : UserControl {
        /// <summary>
        /// This is the same list object as languageList.ItemsSource and is rebuilt by
        /// initLanguageList, so list box indices and entries here stay aligned.
        /// </summary>
        private List<KeyValuePair<string, string>> LanguageList;

        public string address = "100 Sample Street, Springfield 00000, US";
        /// <summary>
        /// The cast in the constructor leaves this null when the application's main window is not a
        /// MainWindow.
        /// </summary>
        private MainWindow _main;

        public SettingItems() {
            InitializeComponent();
            _main = Application.Current.MainWindow as MainWindow;

            // Filling the controls waits for Loaded so the named child controls and application
            // resources are available. Loaded can fire again if the control is re-added to the
            // visual tree, and the work then repeats.
            Loaded += SettingItems_Loaded;
        }

        void SettingItems_Loaded(object sender, RoutedEventArgs e) {
            var ver = Assembly.GetExecutingAssembly().GetName().Version;
            txtappVer.Text = new Version(ver.Major, ver.Minor).ToString();
            languageList.ItemsSource = initLanguageList();
            txtMail.Text = (string)Application.Current.FindResource("txtEmail1") + ":";
            setLogo();
            // A non-empty saved address wins; otherwise the text of the address field is shown.
            if (!string.IsNullOrEmpty(Properties.Settings.Default.Address))
                txtAddress.Text = Properties.Settings.Default.Address;
            else
                txtAddress.Text = address;
        }

        private List<KeyValuePair<string, string>> initLanguageList() {
            // Each pair maps a culture key to a display name looked up in the current resources,
            // so calling this again after a language switch yields names in the new language. The
            // order here is the display order and decides which key an index selects. FindResource
            // throws if a resource key is missing.
            LanguageList = new List<KeyValuePair<string, string>>(){
                new KeyValuePair<string, string>("ar", (string)Application.Current.FindResource("txtArabic")),
                new KeyValuePair<string, string>("bg-bg", (string)Application.Current.FindResource("txtBulgarian")),
                new KeyValuePair<string, string>("cs-cz", (string)Application.Current.FindResource("txtCzech")),
                new KeyValuePair<string, string>("da-dk", (string)Application.Current.FindResource("txtDanish")),
                new KeyValuePair<string, string>("de-de", (string)Application.Current.FindResource("txtGerman")),
                new KeyValuePair<string, string>("et-ee", (string)Application.Current.FindResource("txtEstonian")),
                new KeyValuePair<string, string>("en-us", (string)Application.Current.FindResource("txtEnglish")),
                new KeyValuePair<string, string>("es-es", (string)Application.Current.FindResource("txtSpanish")),
                new KeyValuePair<string, string>("el-gr", (string)Application.Current.FindResource("txtGreek")),
                new KeyValuePair<string, string>("fr-fr", (string)Application.Current.FindResource("txtFrench")),
                new KeyValuePair<string, string>("hr-hr", (string)Application.Current.FindResource("txtCroatian")),
                new KeyValuePair<string, string>("it-it", (string)Application.Current.FindResource("txtItalian")),
                new KeyValuePair<string, string>("lv-lv", (string)Application.Current.FindResource("txtLatvian")),
                new KeyValuePair<string, string>("lt-lt", (string)Application.Current.FindResource("txtLithuanian")),
                new KeyValuePair<string, string>("hu-hu", (string)Application.Current.FindResource("txtHungarian")),
                new KeyValuePair<string, string>("mk-mk", (string)Application.Current.FindResource("txtMacedonian")),
                new KeyValuePair<string, string>("nl-nl", (string)Application.Current.FindResource("txtDutch")),
                new KeyValuePair<string, string>("nn-no", (string)Application.Current.FindResource("txtNorwegian")),
                new KeyValuePair<string, string>("pl-pl", (string)Application.Current.FindResource("txtPolish")),
                new KeyValuePair<string, string>("pt-pt", (string)Application.Current.FindResource("txtPortuguese")),
                new KeyValuePair<string, string>("ru-ru", (string)Application.Current.FindResource("txtRussian")),
                new KeyValuePair<string, string>("ro-ro", (string)Application.Current.FindResource("txtRomanian")),
                new KeyValuePair<string, string>("sl-sl", (string)Application.Current.FindResource("txtSlovenian")),
                new KeyValuePair<string, string>("sk-sk", (string)Application.Current.FindResource("txtSlovak")),
                new KeyValuePair<string, string>("fi-fi", (string)Application.Current.FindResource("txtFinnish")),
                new KeyValuePair<string, string>("sv-se", (string)Application.Current.FindResource("txtSwedish")),
                new KeyValuePair<string, string>("tr-tr", (string)Application.Current.FindResource("txtTurkish")),
                new KeyValuePair<string, string>("uk-ua", (string)Application.Current.FindResource("txtUkrainian"))
            };

            return LanguageList;
        }

        private void BtnUploadPicture_Click(object sender, RoutedEventArgs e) {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "Image Files(*.png, *.jpg, *.bmp, *.jpeg)|*.png; *.jpg; *.bmp; *.jpeg";
            if (dlg.ShowDialog() == true) {
                // Only the path is stored, not the file. If the file later disappears, setLogo
                // falls back to the built-in logo. A file that does not decode as an image is
                // not stored, and the logo stays as it was.
                string logoPath = Properties.Settings.Default.LogoImagePath;
                // The path is set before setLogo so setLogo reads the new one. It is restored on
                // failure so the in-memory setting again matches the saved one.
                Properties.Settings.Default.LogoImagePath = dlg.FileName;
                try {
                    setLogo();
                } catch (Exception err) {
                    Data.AppLogger.LogException(err);
                    Properties.Settings.Default.LogoImagePath = logoPath;
                    return;
                }
                Properties.Settings.Default.Save();
            }
        }

        private void setLogo() {
            string path = Properties.Settings.Default.LogoImagePath;
            if (String.IsNullOrEmpty(path)) {
                // An empty setting means no custom logo was chosen. The pack URI points at the
                // image compiled into the application as a resource.
                path = @"pack://application:,,,/Fenrivio Pipeline Reporting Inspection Software;component/Image/logo.png";
            } else {
                // A stored path whose file no longer exists uses the same built-in image.
                if (File.Exists(path) == false) {
                    path = @"pack://application:,,,/Fenrivio Pipeline Reporting Inspection Software;component/Image/logo.png";
                }
            }

            var image = new BitmapImage();
            image.BeginInit();
            // RelativeOrAbsolute accepts both the pack URI and a plain file path such as
            // C:\logo.png, which parses as an absolute file URI.
            image.UriSource = new Uri(path, UriKind.RelativeOrAbsolute);
            // OnLoad decodes the whole image during EndInit and releases the file. A file that is
            // not an image therefore throws here, inside the upload handler's try, and the chosen
            // file is not held open afterwards.
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.EndInit();

            logoImage.Source = image;
        }

        private void BtnChangeAddress_Click(object sender, RoutedEventArgs e) {
            // Entering edit mode starts the editor with the current address and swaps the display
            // text and change button for the editor and its save and cancel panel.
            txtNewAddr.Text = txtAddress.Text;
            changePanel.Visibility = Visibility.Visible;
            btnChangeAddress.Visibility = Visibility.Collapsed;
            txtNewAddr.Visibility = Visibility.Visible;
            txtAddress.Visibility = Visibility.Collapsed;
        }

        private void WebsiteHyperLink_Click(object sender, RoutedEventArgs e) {
            Process.Start(websiteHyperLink.NavigateUri.ToString());
        }

        private void BtnSave_Click(object sender, RoutedEventArgs e) {
            // Only an empty string is rejected; whitespace-only text is saved as is.
            if (string.IsNullOrEmpty(txtNewAddr.Text)) {
                MsgBox prompt = new MsgBox();
                prompt.SetHintText((string)Application.Current.FindResource("txtAddrWarning"), true, false);
                prompt.ShowDialog();
                return;
            }
            // The address is persisted first, then the display is updated and the pane returns to
            // view mode in the same way as BtnCancel_Click.
            Properties.Settings.Default.Address = txtNewAddr.Text;
            Properties.Settings.Default.Save();
            txtAddress.Text = txtNewAddr.Text;
            changePanel.Visibility = Visibility.Collapsed;
            btnChangeAddress.Visibility = Visibility.Visible;
            txtNewAddr.Visibility = Visibility.Collapsed;
            txtAddress.Visibility = Visibility.Visible;
        }

        private void LanguageList_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
            // A double-click with no item selected leaves SelectedIndex at -1.
            if (languageList.SelectedIndex < 0)
                return;
            // The index lookup is valid because LanguageList is the same list the box displays.
            string selectedLanguage = LanguageList[languageList.SelectedIndex].Key;
            Properties.Settings.Default.DisplayLanguage = selectedLanguage;
            Properties.Settings.Default.Save();
            _main.updateLanguage(selectedLanguage);
            // These labels were filled from FindResource rather than bound, so they are refreshed
            // by hand after the switch.
            txtMail.Text = (string)Application.Current.FindResource("txtEmail1") + ":";
           _main.txtAction.Text = (string)Application.Current.FindResource("txtLanguage1");
            // Rebuilding ItemsSource re-reads the display names after the switch. Invoke runs
            // synchronously when called on the UI thread.
            Dispatcher.Invoke(new Action(() => {
                languageList.ItemsSource = initLanguageList();
            }));
        }

        private void LanguageList_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // This stops the bubbling routed event here so ancestor selectors do not react to
            // selection changes in the list.
            e.Handled = true;
        }

        private void MailLink_Click(object sender, RoutedEventArgs e) {
            MAPI mail = new MAPI();
            // The link's NavigateUri text becomes the recipient, and empty strings are passed to
            // SendMailPopup.
            mail.AddRecipientTo(mailLink.NavigateUri.ToString());
            mail.SendMailPopup("", "");
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e) {
            // Leaves edit mode without saving. txtNewAddr keeps its text but is refilled on the
            // next change click.
            changePanel.Visibility = Visibility.Collapsed;
            btnChangeAddress.Visibility = Visibility.Visible;
            txtNewAddr.Visibility = Visibility.Collapsed;
            txtAddress.Visibility = Visibility.Visible;
        }
    }
}
