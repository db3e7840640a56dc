/*
 * Interop declarations for the shell's ShellExecuteEx: a caller fills a SHELLEXECUTEINFO, sets
 * cbSize to its marshalled size, and passes the structure by reference.
 */
using System;
using System.Runtime.InteropServices;

namespace MelsaRa.DiskStat.WinApp.Helpers
{
    /// <summary>
    /// ShellExecuteEx and its SHELLEXECUTEINFO, for the shell verbs of ShellExecuteEx.cs.
    /// </summary>
    internal static class NativeMethods
    {
        internal const int SW_SHOW = 5;
        internal const uint SEE_MASK_INVOKEIDLIST = 0x0000000C;

        /// <summary>
        /// Field order and Unicode strings must match the native wide structure; moving or dropping
        /// a field breaks the marshalling.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct SHELLEXECUTEINFO
        {
            public int cbSize;
            public uint fMask;
            public IntPtr hwnd;
            public string lpVerb;
            public string lpFile;
            public string lpParameters;
            public string lpDirectory;
            public int nShow;
            public IntPtr hInstApp;
            public IntPtr lpIDList;
            public string lpClass;
            public IntPtr hkeyClass;
            public uint dwHotKey;
            public IntPtr hIcon;
            public IntPtr hProcess;
        }

        /// <summary>
        /// SetLastError keeps the error code of a false return for Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern bool ShellExecuteEx(ref SHELLEXECUTEINFO lpExecInfo);
    }
}
