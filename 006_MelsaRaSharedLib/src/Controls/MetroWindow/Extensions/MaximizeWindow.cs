using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace MelsaRa.Shared.Lib.Controls.MetroWindow.Extensions;

public static class MaximizeWindow
{
    /// <summary>
    /// Call once the window has its handle (OnSourceInitialized). A window that draws its own
    /// frame (WindowStyle None) would cover the taskbar when maximised; it is kept to the work
    /// area of its monitor. Windows with a system frame are left to the system.
    /// </summary>
    public static void Initialize(Window window)
    {
        HwndSource.FromHwnd(new WindowInteropHelper(window).Handle)?.AddHook((IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled) =>
        {
            if (msg == NativeMethods.WM_GETMINMAXINFO && window.WindowStyle == WindowStyle.None)
            {
                const int MONITOR_DEFAULTTONEAREST = 2;
                var monitorInfo = new NativeMethods.MONITORINFO { cbSize = Marshal.SizeOf<NativeMethods.MONITORINFO>() };
                IntPtr monitor = NativeMethods.MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST);
                if (monitor != IntPtr.Zero && NativeMethods.GetMonitorInfo(monitor, ref monitorInfo))
                {
                    var info = Marshal.PtrToStructure<NativeMethods.MINMAXINFO>(lParam);
                    NativeMethods.RECT work = monitorInfo.rcWork, area = monitorInfo.rcMonitor;
                    info.ptMaxPosition.X = work.Left - area.Left;
                    info.ptMaxPosition.Y = work.Top - area.Top;
                    info.ptMaxSize.X = work.Right - work.Left;
                    info.ptMaxSize.Y = work.Bottom - work.Top;
                    Marshal.StructureToPtr(info, lParam, false);
                }
            }

            return IntPtr.Zero;
        });
    }
}
