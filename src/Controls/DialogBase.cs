/*
 * Sets shared window defaults in the constructor, so every derived dialog starts fixed-size, sized
 * to its content, at least 360 wide and kept off the taskbar.
 */
using System.Windows;

namespace SymeTra.Controls
{
    /// <summary>
    /// Modal dialog owned by the main window and centred on it.
    /// </summary>
    public class DialogBase : Window
    {
        public DialogBase()
        {
            Window owner = Application.Current.MainWindow;
            // WPF refuses an Owner that has not been shown yet and cannot own itself; in either
            // case the dialog is centred on the screen instead.
            if (owner != null && owner != this && owner.IsLoaded)
            {
                Owner = owner;
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            SizeToContent = SizeToContent.WidthAndHeight;
            MinWidth = 360;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
        }
    }
}
