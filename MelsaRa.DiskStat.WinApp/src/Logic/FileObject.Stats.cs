using MelsaRa.DiskStat.FileSystem;
using MelsaRa.DiskStat.LibEngine.Configuration;
using MelsaRa.DiskStat.LibEngine.DataStructures;
using MelsaRa.DiskStat.WinApp.Logic.Statistics;
using MelsaRa.DiskStat.WinApp.Main;
using MelsaRa.Shared.Lib.Base.FileEx;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using static MelsaRa.Shared.Lib.Base.Logging.Internals;

namespace MelsaRa.DiskStat.WinApp.Logic
{
    public partial class FileObject
    {
        #region Statistics

        /// <summary>
        /// Rows of the largest files and largest folders lists; the compact views take the first ten.
        /// </summary>
        private const int LargestStatsCount = 1000;

        private (long?, long?, long, int, bool, int) _statsKey;
        private FileObjectCollection _largestFilesStats, _largestFolderStats;
        private FileObjectTypeCollection _fileTypeStats;
        private List<FileCategoryStats> _fileCategoryStats;

        /// <summary>
        /// Changed with every item added below the node or removed from below it.
        /// </summary>
        private int _changesBelow;

        /// <summary>
        /// The lists below are computed from the listed tree on first read and kept (so rows keep
        /// their marks and the grids their sort) until the node's totals or listing change, or an
        /// item below it is added or removed.
        /// </summary>
        private void CheckStats()
        {
            var key = (Size, SizeOnDisk, FileCount, ChildrenCount, _analyzed, _changesBelow);
            if (key.Equals(_statsKey))
            {
                return;
            }

            _statsKey = key;
            _largestFilesStats = _largestFolderStats = null;
            _fileTypeStats = null;
            _fileCategoryStats = null;
        }

        private IEnumerable<FileObject> FilesBelow => Descendants().Where(p => p.IsFile);

        /// <summary>
        /// The files below the node with the most size on disk.
        /// </summary>
        public FileObjectCollection LargestFilesStats
        {
            get
            {
                CheckStats();
                return _largestFilesStats ??= new FileObjectCollection(FilesBelow.OrderByDescending(p => p.SizeOnDisk ?? 0).Take(LargestStatsCount));
            }
        }

        /// <summary>
        /// The folders (and volumes) below the node with the most size on disk in their own files.
        /// </summary>
        public FileObjectCollection LargestFolderStats
        {
            get
            {
                CheckStats();
                return _largestFolderStats ??= new FileObjectCollection(Descendants().Where(p => !p.IsFile && !p.IsGroup).OrderByDescending(p => p.FolderSizeOnDiskWithoutSubfolders).Take(LargestStatsCount));
            }
        }

        /// <summary>
        /// Size on disk of the files directly in the folder.
        /// </summary>
        public long FolderSizeOnDiskWithoutSubfolders => ChildList.Where(p => p.IsFile).Sum(p => p.SizeOnDisk ?? 0);

        /// <summary>
        /// One row per extension (with the dot, lower case; empty for none) of the files below.
        /// </summary>
        public FileObjectTypeCollection FileTypeStats
        {
            get
            {
                CheckStats();
                return _fileTypeStats ??= new FileObjectTypeCollection(FilesBelow.GroupBy(p => p.Extension.ToLowerInvariant()).Select(g => new FileObjectType
                {
                    Extension = g.Key,
                    ReferenceFileObject = g.First(),
                    ExtensionsFileCount = g.LongCount(),
                    ExtensionsSize = g.Sum(p => p.Size ?? 0),
                    ExtensionsSizeOnDisk = g.Sum(p => p.SizeOnDisk ?? 0),
                }));
            }
        }

        /// <summary>
        /// Count and size on disk of the files below per category of the settings (files of no
        /// category count as Files), those in cloud folders apart; totalled as for the used space
        /// chart (CategoryTotals).
        /// </summary>
        public List<FileCategoryStats> FileCategoryStats
        {
            get
            {
                CheckStats();
                return _fileCategoryStats ??= CategoryTotals(FilesBelow.Select(p => (p.FullName, p.SizeOnDisk ?? 0)));
            }
        }

        /// <summary>
        /// After a change of the settings: categories of every node, and the totals of saved
        /// analyses, are counted anew when next read, and the shown statistics follow. The file
        /// types do not depend on the settings and keep their rows and marks.
        /// </summary>
        public void UpdateCategoryWithFileTypeVisibility()
        {
            foreach (var fileObject in Root.Descendants())
            {
                fileObject._fileCategoryStats = null;
            }

            SavedAnalysisTotals.Clear();
            RaisePropertyChanged(nameof(FileCategoryStats));
            MainWindow.ThisMainWindow?.UpdateStatistics();
        }

        #endregion

        #region Duplicates

        private const int DuplicateBlockSize = 64 * 1024;

        /// <summary>
        /// The node whose duplicates are being searched; one search runs at a time.
        /// </summary>
        private static FileObject DuplicatesSearchNode;

        /// <summary>
        /// Result of the last search of this node: the original of each group of files with the
        /// same content, and every file of a group to its group (original first).
        /// </summary>
        private FileObjectCollection _duplicates;
        private Dictionary<FileObject, List<FileObject>> _duplicateGroups;

        /// <summary>
        /// Setting true searches the files below for duplicates in the background, with progress
        /// in the scan progress control of the duplicates list; true while the search runs.
        /// </summary>
        public bool AnalyzeDuplicates
        {
            get => DuplicatesSearchNode == this;
            set
            {
                if (!value || IsFile || DuplicatesSearchNode != null)
                {
                    return;
                }

                DuplicatesSearchNode = this;
                var control = MainWindow.ThisMainWindow?.DiskStatContent.DuplicatesListControl.ScanProgressControl;
                var progress = new ProgressState();
                if (control != null)
                {
                    control.IsProcessing = true;
                    progress.Init(control);
                }

                new Thread(() =>
                {
                    List<List<FileObject>> groups = null;
                    try
                    {
                        groups = FindDuplicates(progress);
                    }
                    catch (Exception ex)
                    {
                        Log?.Error("Duplicates " + FullName, ex);
                    }

                    OnUI(() =>
                    {
                        if (groups != null)
                        {
                            _duplicateGroups = groups.SelectMany(g => g.Select(p => (File: p, Group: g))).ToDictionary(p => p.File, p => p.Group);
                            _duplicates = new FileObjectCollection(groups.Select(g => g[0]));
                        }

                        DuplicatesSearchNode = null;
                        if (control != null)
                        {
                            control.IsProcessing = false;
                            control.HasData = _duplicates != null;
                            control.DataCount = _duplicates?.Count ?? 0;
                        }

                        RaisePropertyChanged(nameof(Duplicates));
                        RaisePropertyChanged(nameof(HasDuplicates));
                        MainWindow.ThisMainWindow?.UpdateStatistics();
                    });
                }) { IsBackground = true, Name = "Duplicates" }.Start();
            }
        }

        /// <summary>
        /// Groups of files with the same content, null when cancelled. Checked are files on disk
        /// that are not hidden, not only online, not in UserSettings.ExcludedFileObjects and at
        /// least UserSettings.MinimumFileSizeForDuplicateCheckInBytes (-1 checks none); empty
        /// files are not compared. Files of equal size are compared by a hash of their first
        /// block, and those still alike by a hash of their whole content. The oldest file (by
        /// creation time) of a group is the original.
        /// </summary>
        private List<List<FileObject>> FindDuplicates(ProgressState progress)
        {
            long minimum = AppConfig.UserSettings.MinimumFileSizeForDuplicateCheckInBytes;
            var groups = new List<List<FileObject>>();
            if (minimum < 0)
            {
                return groups;
            }

            var sameSizes = FilesBelow.Where(p => p.IsOnDisk && p.Size > 0 && p.Size >= minimum && p.AbstractObject is AbstractFile { IsHidden: false, IsAvailableOnlineOnly: false } && !p.IsExcluded)
                .GroupBy(p => p.Size.Value).Where(g => g.Skip(1).Any()).ToList();
            progress.SetMaxValue(sameSizes.Sum(g => g.LongCount()));
            long done = 0;
            foreach (var sameSize in sameSizes)
            {
                var sameStart = sameSize.GroupBy(p => ContentHash(p, DuplicateBlockSize, progress)).Where(g => g.Key != null && g.Skip(1).Any());
                var sameContent = sameSize.Key <= DuplicateBlockSize ? sameStart
                    : sameStart.SelectMany(g => g.GroupBy(p => ContentHash(p, long.MaxValue, progress)).Where(h => h.Key != null && h.Skip(1).Any()));
                groups.AddRange(sameContent.Select(g => g.OrderBy(p => ((AbstractFile)p.AbstractObject).CreationTime).ThenBy(p => p.FullPath, StringComparer.OrdinalIgnoreCase).ToList()).ToList());
                if (progress.IsCancelled)
                {
                    return null;
                }

                done += sameSize.LongCount();
                progress.SetCurrentValue(done);
            }

            return groups;
        }

        /// <summary>
        /// SHA-256 of the first length bytes of the file; null when it cannot be read or the search
        /// was cancelled.
        /// </summary>
        private static string ContentHash(FileObject file, long length, ProgressState progress)
        {
            try
            {
                using (var stream = new FileStream(FileOps.PrependMaxPathPrefix(file.FullPath), FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete, DuplicateBlockSize, FileOptions.SequentialScan))
                using (var sha = SHA256.Create())
                {
                    var buffer = new byte[DuplicateBlockSize];
                    int read;
                    while (length > 0 && (read = stream.Read(buffer, 0, (int)Math.Min(buffer.Length, length))) > 0)
                    {
                        if (progress.IsCancelled)
                        {
                            return null;
                        }

                        sha.TransformBlock(buffer, 0, read, null, 0);
                        length -= read;
                    }

                    sha.TransformFinalBlock(buffer, 0, 0);
                    return Convert.ToBase64String(sha.Hash);
                }
            }
            catch (Exception ex)
            {
                Log?.Debug("Duplicates {0}: {1}", file.FullPath, ex.Message);
                return null;
            }
        }

        /// <summary>
        /// The original of each group of duplicates found by the last search of this node; null
        /// before a search.
        /// </summary>
        public FileObjectCollection Duplicates => _duplicates;
        public bool HasDuplicates => _duplicates?.Count > 0;

        /// <summary>
        /// The group of the file, from the last search of the nearest folder above that found it.
        /// </summary>
        private List<FileObject> DuplicateGroup
        {
            get
            {
                for (var folder = Parent; folder != null; folder = folder.Parent)
                {
                    if (folder._duplicateGroups != null && folder._duplicateGroups.TryGetValue(this, out var group))
                    {
                        return group;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// The other files with the same content as this file.
        /// </summary>
        public FileObjectCollection DuplicatesOfThisFile => DuplicateGroup is List<FileObject> group ? new FileObjectCollection(group.Where(p => p != this)) : null;
        public int DuplicatesOfThisFileCount => (DuplicateGroup?.Count ?? 1) - 1;

        /// <summary>
        /// Marks or unmarks the originals and the duplicates of the last search; null leaves them as
        /// they are.
        /// </summary>
        public void MarkAllDuplicates(bool? originals, bool? duplicates)
        {
            foreach (var group in (_duplicates ?? new FileObjectCollection()).Select(p => _duplicateGroups[p]))
            {
                if (originals.HasValue)
                {
                    group[0].Marked = originals;
                }

                if (!duplicates.HasValue)
                {
                    continue;
                }

                foreach (var duplicate in group.Skip(1))
                {
                    duplicate.Marked = duplicates;
                }
            }

            MainWindow.ThisMainWindow?.UpdateStatusBar();
        }

        #endregion

        #region Filter

        /// <summary>
        /// A copy of the filter last set, as the filter bar keeps editing its own; without criteria
        /// (or null) it lets everything through.
        /// </summary>
        internal static Filter CurrentFilter { get; private set; }
        private static FileObject CurrentFilterFolder;
        private static bool IsFilterActive => CurrentFilter?.HasData == true;

        /// <summary>
        /// Makes the filter the current one for this folder and lets the lists filter anew; false
        /// when the same filter is already set for it.
        /// </summary>
        public bool SetFilter(Filter filter)
        {
            if (CurrentFilter?.Equals(filter) == true && CurrentFilterFolder == this)
            {
                return false;
            }

            CurrentFilter = (Filter)filter?.Clone();
            CurrentFilterFolder = this;
            MainWindow.ThisMainWindow?.DiskStatContent.RefreshFilter();
            return true;
        }

        private bool IsFilterMatching => CurrentFilter.IsMatching(FullName, AbstractObject.Name, Extension, IsFile, Size ?? 0, (AbstractObject as AbstractFile)?.LastWriteTime ?? DateTime.MinValue);

        /// <summary>
        /// The item itself meets the current filter.
        /// </summary>
        public bool CheckFilterCurrentFolderOnly => !IsFilterActive || IsFilterMatching;

        /// <summary>
        /// The item meets the current filter; with the scope of all subfolders a folder also when a
        /// file below it does.
        /// </summary>
        public bool CheckFilter => CheckFilterCurrentFolderOnly || (CurrentFilter.CheckSubFolders && !IsFile && FilesBelow.Any(p => p.IsFilterMatching));

        /// <summary>
        /// The filter looks into all subfolders, which this folder has not been analyzed for.
        /// </summary>
        public bool FilterRequiresScan => CurrentFilter?.CheckSubFolders == true && !IsFolderAnalyzed;

        /// <summary>
        /// The files in the folder (or, with the scope of all subfolders, below it) that meet the
        /// current filter; null without a filter.
        /// </summary>
        public FileObjectCollection FilteredFiles => !IsFilterActive ? null
            : new FileObjectCollection((CurrentFilter.CheckSubFolders ? Descendants() : Children ?? Enumerable.Empty<FileObject>()).Where(p => p.IsFile && p.IsFilterMatching));

        #endregion
    }
}
