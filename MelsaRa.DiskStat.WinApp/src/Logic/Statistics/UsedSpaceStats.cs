/*
 * Plain data holders. Each FileCategoryStats records the size on disk and the count for one
 * category and cloud flag. UsedSpaceStats groups them under a creation date.
 */
using System;
using System.Collections.Generic;
using MelsaRa.DiskStat.LibEngine.DataStructures;

namespace MelsaRa.DiskStat.WinApp.Logic.Statistics
{
    public class FileCategoryStats
    {
        public FileCategory Category { get; set; }
        public bool IsCloud { get; set; }
        public long SizeOnDisk { get; set; }
        public long Count { get; set; }
    }

    public class UsedSpaceStats
    {
        public DateTime CreationDate { get; set; }
        /// <summary>
        /// Starts as an empty list, so a new instance never has a null list.
        /// </summary>
        public List<FileCategoryStats> FileCategoryStatsList { get; set; } = new List<FileCategoryStats>();

    }
}
