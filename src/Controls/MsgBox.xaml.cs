using System.Windows;

namespace SymeTra.Controls
{
    /// <summary>
    /// Interaction logic for MsgBox.xaml
    /// </summary>
    public partial class MsgBox : DialogBase
    {
        private MainWindow _main;

        /// <summary>
        /// Shown without SetHintText, the box asks whether the PC may leave the network it is on,
        /// MainWindow.localNetworkName, for the hub's network.
        /// </summary>
        public MsgBox()
        {
            InitializeComponent();
            _main = Application.Current.MainWindow as MainWindow;
            _main.isContinue = false;

            if (_main.localNetworkName != null)
            {
                string name = NativeWifi.WlanHelper.GetStringForSSID(_main.localNetworkName.dot11Ssid);
                txtHint.Text = string.Format((string)Application.Current.FindResource("txtLeaveNetwork"), name);
            }
            else
            {
                txtHint.Text = (string)Application.Current.FindResource("txtJoinHubNetwork");
            }
        }

        /// <summary>
        /// isNotice true gives one OK button; false asks a question whose answer goes to
        /// MainWindow.isContinue. noButton true shows no button: the notice stays until its
        /// window is closed.
        /// </summary>
        public void SetHintText(string text, bool isNotice, bool noButton)
        {
            txtHint.Text = text;
            questionPanel.Visibility = (isNotice || noButton) ? Visibility.Collapsed : Visibility.Visible;
            btnOK.Visibility = (isNotice && !noButton) ? Visibility.Visible : Visibility.Collapsed;
        }

        private void BtnYes_Click(object sender, RoutedEventArgs e)
        {
            _main.isContinue = true;
            Close();
        }

        private void BtnNo_Click(object sender, RoutedEventArgs e)
        {
            _main.isContinue = false;
            Close();
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
