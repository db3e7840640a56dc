/*
 * Holds exclusion patterns and tests paths against them with the IsMatch string extension.
 * AddFolder turns a folder into a pattern by appending \* with Path.Combine.
 */
using MelsaRa.Shared.Lib.Base.FileEx;
using MelsaRa.Shared.Lib.Base.Support;

using System;
using System.Collections.Generic;
using System.IO;

namespace MelsaRa.DiskStat.LibEngine.DataStructures
{
    [Serializable]
    public class ExcludedFileObjectCollection : List<string>
    {
        /// <summary>
        /// A null or empty path never matches. Otherwise the first pattern for which IsMatch
        /// succeeds returns true, and an empty collection returns false.
        /// </summary>
        public bool Exists(string filePath)
        {
            if (!String.IsNullOrEmpty(filePath))
            {
                foreach (string folder in this)
                {
                    if (filePath != null && filePath.IsMatch(folder))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// A null element in the list throws from AddFolder after the earlier entries were already
        /// added.
        /// </summary>
        public void AddFolderRange(List<string> folders)
        {
            if (folders == null)
            {
                throw new ArgumentNullException(nameof(folders));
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
                throw new ArgumentNullException(nameof(folder));
            }

            Add(Path.Combine(folder, "*"));
        }
    }
}
