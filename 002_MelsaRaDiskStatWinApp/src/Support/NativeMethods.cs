using System;
using System.Runtime.InteropServices;

namespace MelsaRa.DiskStat.WinApp.Support
{
    #region NativeMethods

    /// <summary>
    /// Win32 imports used to find Notepad's edit control and set its text.
    /// </summary>
    internal class NativeMethods
    {
        [DllImport("user32.dll")]
        internal static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, string lpszWindow);

        [DllImport("User32.dll")]
        internal static extern Int32 SendMessage(IntPtr hWnd, int uMsg, int wParam, string lParam);

        [DllImport("user32.dll")]
        internal static extern bool DestroyIcon(IntPtr handle);
    }

    #endregion NativeMethods
}
