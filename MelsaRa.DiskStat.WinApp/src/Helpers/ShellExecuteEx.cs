/*
 * Opens the shell Properties dialog for a path by calling ShellExecuteEx with the "properties"
 * verb and the SEE_MASK_INVOKEIDLIST flag. The returned boolean is whatever the native call
 * reports, so failures show up only as false.
 */
using System.Runtime.InteropServices;

namespace MelsaRa.DiskStat.WinApp.Helpers
{
    /// <summary>
    /// Implement runas & property dialogs of various types
    /// PInvoke declarations for properties
    /// https://learn.microsoft.com/en-us/windows/win32/api/shellapi/ns-shellapi-shellexecuteinfoa
    /// </summary>
    public static class ShellExecuteEx
    {
        public static bool ShowFileProperties(string Filename)
        {
            NativeMethods.SHELLEXECUTEINFO info = new();
            info.cbSize = Marshal.SizeOf(info);
            info.lpVerb = "properties";
            info.lpFile = Filename;
            info.nShow = NativeMethods.SW_SHOW;
            info.fMask = NativeMethods.SEE_MASK_INVOKEIDLIST;

            return NativeMethods.ShellExecuteEx(ref info);
        }
    }
}
