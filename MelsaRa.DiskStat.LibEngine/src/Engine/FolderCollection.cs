/*
 * List of folder patterns tested with the IsMatch string extension. AddFolder stores a folder as
 * folder\* through Path.Combine, so C:\Data becomes C:\Data\*.
 */
using MelsaRa.Shared.Lib.Base.Support;

using System;
using System.Collections.Generic;
using System.IO;

namespace MelsaRa.DiskStat.LibEngine.Engine
{
    [Serializable]
    public class FolderCollection : List<string>
    {
        /// <summary>
        /// Returns on the first pattern that matches; an empty collection matches nothing.
        /// </summary>
        public bool Exists(string filePath)
        {
            foreach (string folder in this)
            {
                if (filePath.IsMatch(folder))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Folders are added one at a time, so a null element throws after the earlier ones were
        /// stored.
        /// </summary>
        public void AddFolderRange(List<string> folders)
        {
            if (folders == null)
            {
                throw new ArgumentNullException("folders");
            }

            foreach (string folder in folders)
            {
                AddFolder(folder);
            }
        }

        public void AddFolder(string folder)
        {
            if (folder == null)
            {
                throw new ArgumentNullException("folder");
            }

            Add(Path.Combine(folder, "*"));
        }
    }
}
