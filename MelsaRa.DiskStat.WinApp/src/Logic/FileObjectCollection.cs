/*
 * Builds observable lists of FileObject items, either by enumerating one folder's entries or by
 * walking the loaded tree from FileObject.Root to collect marked items. Entries excluded by the
 * cloud-folder settings never become FileObjects here. GetMarkedFiles gathers the marked items,
 * and GetPaths turns any collection into a sorted list of path strings. FileOperations and other
 * callers chain the two, and GetPathsOfMarkedFiles does the same with enclosed paths.
 */
using CCSWE.Collections.ObjectModel;
using MelsaRa.DiskStat.FileSystem;
using MelsaRa.DiskStat.LibEngine.Configuration;
using MelsaRa.DiskStat.WinApp.Logic;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelsaRa.DiskStat.WinApp.Logic
{
    /// <summary>
    /// List of files
    /// </summary>
    #region FileObjectCollection
    public class FileObjectCollection : SynchronizedObservableCollection<FileObject>
    {
        public FileObjectCollection()
        {
        }

        public FileObjectCollection(IEnumerable<FileObject> collection) : base(collection)
        {
        }

        /// <summary>
        /// Appends one FileObject for every entry found directly in the folder, with the folder as
        /// its parent. Each new child is marked only when the folder's Marked is exactly true.
        /// </summary>
        public void FindFiles(FileObject folder)
        {
            // The using block disposes the enumerator, even when a cloud check or constructor
            // throws partway through the loop.
            using (AbstractFiles files = new AbstractFiles(folder.AbstractObject, false, FileObject.IsAnyScanRunningOrScheduled))
            {
                AbstractFile abstractFile;
                // Find returns null once no entries are left, which ends the loop.
                while ((abstractFile = files.Find()) != null)
                {
                    if (AppConfig.UserSettings.CloudFolders.IsCloudObjectExcluded(abstractFile.FullPath, abstractFile.IsDirectory)) continue;
                    Add(new FileObject(abstractFile, folder) { Marked = folder.Marked==true });
                }
            }
        }

        /// <summary>
        /// Returns null when the path is not found under the parent or is excluded as a cloud
        /// object, so callers must check for null before adding.
        /// </summary>
        public static FileObject CreateNewFileObjectFromPath(string fullPath, FileObject parentFolder)
        {
            var abstractFile = AbstractFiles.FindOneFile(fullPath, parentFolder.AbstractObject, false);
            if (abstractFile == null) return null;
            if (AppConfig.UserSettings.CloudFolders.IsCloudObjectExcluded(fullPath, abstractFile.IsDirectory))
                return null;

            return new FileObject(abstractFile, parentFolder);
        }

        /// <summary>
        /// Returns the full paths of the entries directly in the given folder. A null path or any
        /// exception while enumerating gives null, while a folder with no entries gives an empty
        /// list.
        /// </summary>
        public static List<String> FindFiles(String path)
        {
            try
            {
                if (path == null) return null;
                List<String> fullPaths = new List<string>();
                using (NativeFiles nativeFiles = new NativeFiles(path, false))
                {
                    NativeFile nativeFile;
                    while ((nativeFile = nativeFiles.Find()) != null)
                        fullPaths.Add(nativeFile.FullPath);
                }
                return fullPaths;
            }
            catch
            {
                return null;
            }
        }

        public Int64 FileCount => this.Sum(p => p.FileCount);

        /// <summary>
        /// A null size counts as 0 in the total.
        /// </summary>
        public Int64 Size => this.Sum(p => p.Size.GetValueOrDefault());

        /// <summary>
        /// Walks the tree from Root depth-first. With skipMarkedChildren, a marked folder is
        /// returned but not descended into, so its contents are not listed twice. For example, with
        /// marked D:\A and marked D:\A\b.txt, only D:\A is returned. A group of drives, marked once
        /// all its drives are, is passed through to them.
        /// </summary>
        public static FileObjectCollection GetMarkedFiles(bool skipMarkedChildren = true)
        {
            FileObjectCollection fileObjects = new FileObjectCollection();

            if (FileObject.Root != null)
            {
                // Root seeds the stack but is never added itself, because only children are
                // examined.
                var folders = new Stack<FileObject>(new FileObject[] { FileObject.Root });
                while (folders.Any())
                {
                    var folder = folders.Pop();
                    // A folder whose HasChildren is false or whose Children is null adds nothing
                    // and is not descended into.
                    if (folder != null && folder.HasChildren && folder.Children != null)
                    {
                        foreach (var child in folder.Children)
                        {
                            if (child.IsVolume || child.IsFolder)
                            {
                                // A sub-root is never added, even when marked, but it is always
                                // pushed so its marked descendants are still found.
                                if (child.IsItemMarked && !child.IsSubRoot)
                                {
                                    fileObjects.Add(child);
                                }

                                // Unmarked folders are always descended into. With
                                // skipMarkedChildren false, a marked folder is both added and
                                // descended into, so its marked contents appear as well.
                                if (!child.IsItemMarked || child.IsSubRoot || !skipMarkedChildren)
                                {
                                    folders.Push(child);
                                }
                            }
                            else if (child.IsFile)
                            {
                                if (child.IsItemMarked)
                                {
                                    fileObjects.Add(child);
                                }
                            }
                        }
                    }
                }
            }

            return fileObjects;
        }

        /// <summary>
        /// Drops sub-root, computer and root entries, sorts the rest by FullPath with the default
        /// string comparer, and skips null paths. An empty collection gives an empty list.
        /// </summary>
        public static List<String> GetPaths(FileObjectCollection fileObjects, bool pathEnclosed = false)
        {
            List<String> selectedPaths = new List<string>();

            var sortedFileObjects = fileObjects.Where(p => p.IsSubRoot == false && p.IsComputer == false && p.IsRoot == false).OrderBy(p => p.FullPath);

            foreach (var fileObject in sortedFileObjects)
            {
                var fullPath = pathEnclosed ? fileObject.FullPathEnclosed : fileObject.FullPath;
                if (fullPath != null)
                    selectedPaths.Add(fullPath);
            }

            return selectedPaths;
        }

        /// <summary>
        /// Returns the enclosed paths of the marked files and folders.
        /// </summary>
        /// <param name="skipMarkedChildren"></param>
        public static List<String> GetPathsOfMarkedFiles(bool skipMarkedChildren = true)
        {
            return GetPaths(GetMarkedFiles(skipMarkedChildren), true);
        }

    }
    #endregion
}
