using System.Collections.Generic;

namespace MelsaRa.DiskStat.LibEngine.Engine
{
    class FolderSet : List<string>
    {
        private readonly object ListLock = new object();

        /// <summary>
        /// Returns the folder's index and adds the folder only when it is absent, so each folder
        /// keeps one index.
        /// </summary>
        public int AddFolder(string folder)
        {
            // The check and the add run under one lock, so two threads cannot add the same folder.
            lock (ListLock)
            {
                if (!Contains(folder))
                {
                    Add(folder);
                    return Count - 1;
                }
                else
                {
                    return IndexOf(folder);
                }
            }
        }

        public string GetFolder(int index)
        {
            lock (ListLock)
            {
                return this[index];
            }
        }
    }
}
