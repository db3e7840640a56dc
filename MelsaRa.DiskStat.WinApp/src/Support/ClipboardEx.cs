using MelsaRa.Shared.Lib.Base.Logging;
using MelsaRa.Shared.Lib.UI.Support;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;
using static MelsaRa.Shared.Lib.Base.Logging.Internals;

namespace MelsaRa.DiskStat.WinApp.Support
{
    /// <summary>
    /// Class to simplify sending text to the clipboard, to notepad or to a file.
    /// </summary>
    public class ClipboardEx
    {
        /// <summary>
        /// Replaces whatever is on the clipboard with the text. The notice is only appended when
        /// the text is not empty, so an empty copy stays empty.
        /// </summary>
        public static void CopyTo(string text, bool addCopyrightNotice = true)
        {
            if (addCopyrightNotice && text.Length > 0) text += CopyrightNotice;
            Clipboard.Clear();
            Clipboard.SetText(text);
        }

        /// <summary>
        /// Opens an instance of notepad and copies there the passed text.
        /// </summary>
        /// <param name="text"></param>
        public static void SendTextToNotepad(string text, bool addCopyrightNotice = true)
        {
            try
            {
                // The notice is appended before Notepad starts, so the text sent in one message
                // already includes it.
                if (addCopyrightNotice && text.Length > 0) text += CopyrightNotice;
                using (Process notepad = Process.Start("notepad.exe"))
                {
                    if (notepad != null)
                    {
                        // Polls every 500 ms until the started notepad shows its main window, so
                        // the text goes to this instance and never to one that was already open.
                        // There is no timeout; if the started process exits, MainWindowHandle
                        // throws and the error is logged below.
                        while (notepad.MainWindowHandle == IntPtr.Zero)
                        {
                            Thread.Sleep(500);
                            notepad.Refresh();
                        }

                        // Notepad's edit control has a different window class on Windows 11, so the
                        // class name is chosen per OS.
                        var editWindowsName = SystemInfo.IsWindows11 ? "RichEditD2DPT" : "Edit";
                        var editControl = NativeMethods.FindWindowEx(notepad.MainWindowHandle, IntPtr.Zero, editWindowsName, null);
                        if (editControl != IntPtr.Zero)
                        {
                            const int WM_SETTEXT = 0x000C;
                            // WM_SETTEXT replaces the whole content of the edit control of the new,
                            // empty window. If the control was not found, nothing is sent and no
                            // error is logged.
                            NativeMethods.SendMessage(editControl, WM_SETTEXT, 0, text);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log?.Error("Could not start notepad", ex);
            }
        }

        /// <summary>
        /// Writes the passed text into the passed file, ecoding the text
        /// always as UTF-8, regardless of the encoding specified in the file.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="filePath"></param>
        public static bool SendTextToFile(string text, string filePath, bool addCopyrightNotice = true)
        {
            // Any failure to create or write the file is reported as false, and no exception
            // reaches the caller.
            try
            {
                if (addCopyrightNotice && text.Length > 0) text += CopyrightNotice;
                // File.CreateText overwrites an existing file and writes UTF-8 without a byte
                // order mark.
                using (StreamWriter streamWriter = File.CreateText(filePath))
                {
                    Log?.Debug($"Saving to file '{filePath}'");
                    // WriteLine adds a trailing newline after the text.
                    streamWriter.WriteLine(text);
                    streamWriter.Close();
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Two blank lines separate the notice from the text. The notice is formatted with the
        /// current time and the product version, so it changes on every call.
        /// </summary>
        private static string CopyrightNotice
        {
            get
            {
                return Environment.NewLine + Environment.NewLine + string.Format(Properties.Resources.Clipboard_Notice, DateTime.Now.ToString(), Shared.Lib.Base.Config.Product.VersionString);
            }
        }
    }
}
