using System;
using System.Windows;
using System.Windows.Interop;

namespace SymeTra
{
    /// <summary>
    /// Window whose WndProc receives the messages of its HWND, hooked in as soon as the source
    /// is created, so a derived window sees messages such as WM_DEVICECHANGE.
    /// </summary>
    public class WindowBase : Window
    {
        public WindowBase()
        {
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            SourceInitialized += WindowBase_SourceInitialized;
        }

        private void WindowBase_SourceInitialized(object sender, EventArgs e)
        {
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            if (source != null)
            {
                source.AddHook(WndProc);
            }
        }

        /// <summary>
        /// Leaves every message to the default handling.
        /// </summary>
        public virtual IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            return IntPtr.Zero;
        }
    }
}
