using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using MelsaRa.Shared.Lib.UI.Support;

namespace MelsaRa.Shared.Lib.Controls.MetroWindow.Extensions;

public static class SnapLayout
{
    /// <summary>
    /// Call once the window has its handle (OnSourceInitialized). Windows 11 opens the snap
    /// layouts when the pointer rests on the maximise button, which it finds by hit-testing; a
    /// window that draws its own caption reports its button (the one bound to
    /// SystemCommands.MaximizeWindowCommand or RestoreWindowCommand) as that button and then
    /// handles its click. Windows with a system caption are not touched.
    /// </summary>
    public static void Initialize(Window window)
    {
        if (!SystemInfo.IsWindows11)
        {
            return;
        }

        HwndSource.FromHwnd(new WindowInteropHelper(window).Handle)?.AddHook((IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled) =>
        {
            switch (msg)
            {
                case NativeMethods.WM_NCHITTEST when IsOverMaximizeButton(window, lParam):
                    handled = true;
                    return new IntPtr(NativeMethods.HTMAXBUTTON);
                case NativeMethods.WM_NCLBUTTONDOWN when wParam.ToInt32() == NativeMethods.HTMAXBUTTON && IsOverMaximizeButton(window, lParam):
                    handled = true;
                    break;
                case NativeMethods.WM_NCLBUTTONUP when wParam.ToInt32() == NativeMethods.HTMAXBUTTON && IsOverMaximizeButton(window, lParam):
                    window.WindowState = window.WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
                    handled = true;
                    break;
            }

            return IntPtr.Zero;
        });
    }

    private static bool IsOverMaximizeButton(Window window, IntPtr lParam)
    {
        // Screen position in device pixels, packed as two signed 16-bit values.
        long packed = lParam.ToInt64();
        Point point = window.PointFromScreen(new Point((short)(packed & 0xFFFF), (short)((packed >> 16) & 0xFFFF)));

        for (var element = window.InputHitTest(point) as DependencyObject; element != null;
             element = element is Visual ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element))
        {
            if (element is ButtonBase button)
            {
                return button.Command == SystemCommands.MaximizeWindowCommand || button.Command == SystemCommands.RestoreWindowCommand;
            }
        }

        return false;
    }
}
