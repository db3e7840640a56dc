/*
 * Keeps the most recently used filters, newest first, capped at MaxFiltersCount from the global
 * user settings.
 */
using MelsaRa.DiskStat.LibEngine.Configuration;

using System;
using System.Collections.Generic;

namespace MelsaRa.DiskStat.LibEngine.DataStructures
{
    [Serializable]
    public class FilterList : List<Filter>
    {
        public void AddFilter(Filter newFilter)
        {
            // If an equal filter exists, the stored instance moves to the front and newFilter
            // itself is dropped.
            var item = this.Find(p => p.Equals(newFilter));

            if (item != null)
            {
                this.Remove(item);
                this.Insert(0, item);
            }
            else
            {
                this.Insert(0, newFilter);
            }

            Purge();
        }

        public void DeleteFilter(Filter filterToDelete)
        {
            var item = this.Find(p => p.Equals(filterToDelete));
            if(item != null)
            {
                this.Remove(item);
            }
        }

        private void Purge()
        {
            // Removes the oldest entries from the end; a cap of zero or less empties the list.
            while (Count > AppConfig.UserSettings.MaxFiltersCount)
            {
                RemoveAt(Count - 1);
            }
        }
    }
}
