using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace MelsaRa.DiskStat.WinApp.Logic.Miscellaneous
{
    /// <summary>
    /// Copy, move and delete through SHFileOperation, so the shell shows its own progress,
    /// overwrite and error dialogs, and the operations can be undone in Explorer.
    /// </summary>
    public static class ShellFileOperation
    {
        private const uint FO_MOVE = 0x1;
        private const uint FO_COPY = 0x2;
        private const uint FO_DELETE = 0x3;
        private const ushort FOF_NOCONFIRMATION = 0x10;
        private const ushort FOF_ALLOWUNDO = 0x40;
        private const ushort FOF_WANTNUKEWARNING = 0x4000;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SHFILEOPSTRUCT
        {
            public IntPtr hwnd;
            public uint wFunc;
            public string pFrom;
            public string pTo;
            public ushort fFlags;
            public bool fAnyOperationsAborted;
            public IntPtr hNameMappings;
            public string lpszProgressTitle;
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern int SHFileOperation(ref SHFILEOPSTRUCT lpFileOp);

        public static void Copy(IEnumerable<string> paths, string targetPath)
        {
            Execute(FO_COPY, paths, targetPath, FOF_ALLOWUNDO);
        }

        public static void Move(IEnumerable<string> paths, string targetPath)
        {
            Execute(FO_MOVE, paths, targetPath, FOF_ALLOWUNDO);
        }

        /// <summary>
        /// The program asks before deleting (when the user wants it), so the shell does not ask
        /// again; it still warns when an item is too large for the Recycle Bin and would be
        /// deleted for good.
        /// </summary>
        public static void MoveToRecycleBin(IEnumerable<string> paths)
        {
            Execute(FO_DELETE, paths, null, FOF_ALLOWUNDO | FOF_NOCONFIRMATION | FOF_WANTNUKEWARNING);
        }

        /// <summary>
        /// Path lists are separated by a null character and end with two; the marshaller adds the
        /// last one.
        /// </summary>
        private static void Execute(uint operation, IEnumerable<string> paths, string targetPath, ushort flags)
        {
            var fileOp = new SHFILEOPSTRUCT
            {
                hwnd = Application.Current?.MainWindow != null ? new WindowInteropHelper(Application.Current.MainWindow).Handle : IntPtr.Zero,
                wFunc = operation,
                pFrom = string.Join("\0", paths) + "\0",
                pTo = targetPath == null ? null : targetPath + "\0",
                fFlags = flags
            };

            SHFileOperation(ref fileOp);
        }
    }
}
