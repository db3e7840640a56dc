/*
 * Exports the marked file objects as a text file. It shows the export dialog, then a save dialog,
 * then writes a header line followed by one enclosed path per line. The user sees a success or
 * error message box.
 */
using MelsaRa.DiskStat.WinApp.Support;
using MelsaRa.DiskStat.WinApp.UI;
using MelsaRa.DiskStat.WinApp.UI.Controls;
using MelsaRa.Shared.Lib.UI.Dialogs;
using System;
using System.Linq;
using System.Windows;

namespace MelsaRa.DiskStat.WinApp.Logic.ScrExport
{
    class ScrExport
    {
        public static void ExportMarkedFiles()
        {
            // The export dialog asks first; only its OK goes on to the file dialog.
            if (new Dialogs.ScrExportDialog().ShowDialog() != true) return;

            Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog
            {
                Title = Properties.Resources.ScrExport_FileDialog_Title,
                FileName = Properties.Resources.ScrExport_FileDialog_DefaultFilename,
                DefaultExt = Properties.Resources.ScrExport_FileDialog_DefaultExtension,
                Filter = Properties.Resources.ScrExport_FileDialog_Filter
            };

            // Show save file dialog box
            Nullable<bool> result = saveFileDialog.ShowDialog();
            if (result == true)
            {
                // Uses FileObject.MarkedFileObjects directly, not the tree walk in
                // FileObjectCollection.GetMarkedFiles.
                if (Save(FileObject.MarkedFileObjects, saveFileDialog.FileName, Properties.Resources.ScrExport_File_Header))
                    MessageBoxEx.Show(string.Format(Properties.Resources.ScrExport_FileDialog_Success, saveFileDialog.FileName), Properties.Resources.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                else
                    MessageBoxEx.Show(string.Format(Properties.Resources.ScrExport_FileDialog_Error, saveFileDialog.FileName), Properties.Resources.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }

        /// <summary>
        /// Returns false on any exception and otherwise passes on the result of
        /// ClipboardEx.SendTextToFile. That call appends the notice by default when the text is
        /// non-empty. For example, header "H" with files b and a gives "H", then a, then b, each on
        /// its own line.
        /// </summary>
        private static bool Save(FileObjectCollection fileObjects, String filePath, String header)
        {
            try
            {
                String text = header;
                // Sorted by FullName, not FullPath, so items from different folders are ordered by
                // their names.
                var sortedFileObjects = fileObjects.OrderBy(p => p.FullName);

                foreach (FileObject fileObject in sortedFileObjects)
                {
                    // The header is the first line; the lines after it are separated by newlines.
                    if (text.Length > 0)
                        text += Environment.NewLine;

                    text += fileObject.FullPathEnclosed;
                }

                return ClipboardEx.SendTextToFile(text, filePath);
            }
            catch
            {
                return false;
            }
        }
    }
}
