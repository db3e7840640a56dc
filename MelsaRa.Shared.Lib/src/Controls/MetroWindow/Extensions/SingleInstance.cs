using System;
using System.Windows;
using System.Windows.Interop;

namespace MelsaRa.Shared.Lib.Controls.MetroWindow.Extensions;

public static class SingleInstance
{
    /// <summary>
    /// Call once the window has its handle (OnSourceInitialized). When a second start of the
    /// application finds this one running (Base.Support.SingleInstance), the window is shown,
    /// restored and brought to the front.
    /// </summary>
    public static void Initialize(Window window)
    {
        HwndSource.FromHwnd(new WindowInteropHelper(window).Handle)?.AddHook((IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled) =>
        {
            if (msg != 0 && msg == Base.Support.SingleInstance.ShowFirstInstanceMessage)
            {
                window.Show();
                if (window.WindowState == WindowState.Minimized)
                {
                    window.WindowState = WindowState.Normal;
                }

                window.Activate();
                handled = true;
            }

            return IntPtr.Zero;
        });
    }
}
