/*
 * Turns a FileObjectCollection into plain paths with GetPaths and hands them to ShellFileOperation
 * to recycle, copy or move them. The Marked variants first collect the marked items with
 * GetMarkedFiles.
 */
using System;
using System.Collections.Generic;
using MelsaRa.DiskStat.WinApp.Logic;
using MelsaRa.Shared.Lib.UI.Dialogs;
using MelsaRa.DiskStat.WinApp.Logic.Miscellaneous;
using System.Timers;

namespace MelsaRa.DiskStat.WinApp.Logic
{
    #region FileOperations

    public class FileOperations
    {
        /// <summary>
        /// Returns true only when at least one path was handed to the recycle bin call. The call's
        /// own outcome is not reported.
        /// </summary>
        public static bool Delete(FileObjectCollection fileObjects)
        {
            if (fileObjects == null) return false;

            List<String> selectedPaths = FileObjectCollection.GetPaths(fileObjects);
            if (selectedPaths.Count > 0)
            {
                // http://pinvoke.net/default.aspx/shell32/SHFileOperation.html
                // http://support.microsoft.com/?scid=kb%3Ben-us%3B316380&x=13&y=16
                ShellFileOperation.MoveToRecycleBin(selectedPaths);
                return true;
            }

            return false;
        }

        public static void Copy(FileObjectCollection fileObjects, String targetPath)
        {
            if (fileObjects == null || targetPath == null) return;

            List<String> selectedPaths = FileObjectCollection.GetPaths(fileObjects);
            // An empty target string or an empty path list does nothing, and no error is raised.
            if (selectedPaths.Count > 0 && targetPath.Length > 0)
            {
                ShellFileOperation.Copy(selectedPaths, targetPath);
            }
        }

        public static void Move(FileObjectCollection fileObjects, String targetPath)
        {
            if (fileObjects == null || targetPath == null) return;

            List<String> selectedPaths = FileObjectCollection.GetPaths(fileObjects);
            if (selectedPaths.Count > 0 && targetPath.Length > 0)
            {
                ShellFileOperation.Move(selectedPaths, targetPath);
            }
        }

        public static void CopyMarked(FileObject targetFileObject)
        {
            // A null target yields a null path, so Copy returns at once without acting. MoveMarked
            // below behaves the same way.
            Copy(FileObjectCollection.GetMarkedFiles(), targetFileObject?.FullPath);
        }

        public static void MoveMarked(FileObject targetFileObject)
        {
            Move(FileObjectCollection.GetMarkedFiles(), targetFileObject?.FullPath);
        }

    }
    #endregion
}
