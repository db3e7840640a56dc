/*
 * Declares the kernel32 MoveFile function with Unicode paths, keeping the last Win32 error for
 * Marshal.GetLastWin32Error on failure.
 */
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;

namespace MelsaRa.DiskStat.WinApp.Main
{
    public class NativeMethods
    {
        [DllImport("kernel32", EntryPoint = "MoveFile", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool MoveFile(string lpExistingFileName, string lpNewFileName);
    }
}
