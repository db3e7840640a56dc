using MelsaRa.DiskStat.FileSystem;
using MelsaRa.DiskStat.FileSystem.Database;
using MelsaRa.DiskStat.LibEngine.DataStructures;
using MelsaRa.DiskStat.WinApp.Logic.Statistics;
using MelsaRa.Shared.Lib.Base.FileEx;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static MelsaRa.Shared.Lib.Base.Logging.Internals;

namespace MelsaRa.DiskStat.WinApp.Logic
{
    public partial class FileObject
    {
        #region Tree map

        /// <summary>
        /// A folder, volume or group with analysis data; TreeMapNodeControl lays out its children
        /// by size on disk.
        /// </summary>
        public bool HasTreeMap => !IsFile && HasFolderAnalysisData;

        private bool _isTreeMapProcessing;

        /// <summary>
        /// Set by TreeMapChartControl while it lays out the tree map of this node.
        /// </summary>
        public bool IsTreeMapProcessing
        {
            get => _isTreeMapProcessing;
            set
            {
                _isTreeMapProcessing = value;
                RaisePropertyChanged(nameof(IsTreeMapProcessing));
            }
        }

        #endregion

        #region Used space

        /// <summary>
        /// Category totals of saved analyses that were not scanned in the tree, read once in the
        /// background from the database file, by path and date of the analysis.
        /// </summary>
        private static readonly ConcurrentDictionary<string, Task<List<FileCategoryStats>>> SavedAnalysisTotals = new ConcurrentDictionary<string, Task<List<FileCategoryStats>>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Size on disk per category of each analysis of this volume, oldest first: the analysis of
        /// the drive (dated now) and the loaded analyses of the same volume (at their dates). A
        /// saved analysis still being read is left out; the statistics are refreshed once it is
        /// read. A group gives its own analysis only.
        /// </summary>
        public List<UsedSpaceStats> UsedSpaceStats
        {
            get
            {
                var result = new List<UsedSpaceStats>();
                var volume = AbstractObject as AbstractVolume;
                var analyses = volume == null ? new[] { this } : AllDrives.Where(p => p == this || (!p.AbstractObject.IsDiskImage && IsSameVolume(volume, (AbstractVolume)p.AbstractObject)));
                foreach (var analysis in analyses)
                {
                    var saved = analysis.AbstractObject.IsVirtual ? (AbstractVolume)analysis.AbstractObject : null;
                    var date = saved == null ? DateTime.Now : saved.DateCreated;
                    if (date == null)
                    {
                        continue;
                    }

                    if (analysis.HasFolderAnalysisData)
                    {
                        result.Add(new UsedSpaceStats { CreationDate = date.Value, FileCategoryStatsList = analysis.FileCategoryStats });
                    }
                    else if (saved != null)
                    {
                        var key = $"{saved.DatabasePath}|{date.Value:O}";
                        if (!SavedAnalysisTotals.TryGetValue(key, out var totals))
                        {
                            SavedAnalysisTotals[key] = totals = Task.Run(() => ReadSavedTotals(saved));
                            totals.ContinueWith(t =>
                            {
                                if (t.IsFaulted)
                                {
                                    Log?.Error("UsedSpaceStats " + saved.DatabasePath, t.Exception);
                                }

                                OnUIAsync(() => Main.MainWindow.ThisMainWindow?.UpdateStatistics());
                            });
                        }

                        if (totals.Status == TaskStatus.RanToCompletion)
                        {
                            result.Add(new UsedSpaceStats { CreationDate = date.Value, FileCategoryStatsList = totals.Result });
                        }
                    }
                }

                return result.OrderBy(p => p.CreationDate).ToList();
            }
        }

        /// <summary>
        /// The same volume by its serial number, or by drive name and computer when neither has one.
        /// </summary>
        private static bool IsSameVolume(AbstractVolume a, AbstractVolume b)
        {
            if (!string.IsNullOrEmpty(a.SerialNo) || !string.IsNullOrEmpty(b.SerialNo))
            {
                return string.Equals(a.SerialNo, b.SerialNo, StringComparison.OrdinalIgnoreCase);
            }

            return string.Equals(a.Name, b.Name, StringComparison.OrdinalIgnoreCase) && string.Equals(a.MachineName, b.MachineName, StringComparison.OrdinalIgnoreCase);
        }

        private static List<FileCategoryStats> CategoryTotals(IEnumerable<(string Path, long SizeOnDisk)> files)
        {
            var totals = new Dictionary<(FileCategory, bool), FileCategoryStats>();
            foreach (var (path, sizeOnDisk) in files)
            {
                var key = (FileCategoryCollection.GetFileCategory(path, System.IO.Path.GetExtension(path), true), FileCategory.IsCloudMatch(path, false));
                if (!totals.TryGetValue(key, out var stats))
                {
                    totals.Add(key, stats = new FileCategoryStats { Category = key.Item1, IsCloud = key.Item2 });
                }

                stats.SizeOnDisk += sizeOnDisk;
                stats.Count++;
            }

            return totals.Values.ToList();
        }

        /// <summary>
        /// Totals the files of a saved analysis, walking its folders from the volume root.
        /// </summary>
        private static List<FileCategoryStats> ReadSavedTotals(AbstractVolume saved)
        {
            using var database = new MemoryDatabase(saved);
            database.ReadToMemory();
            return CategoryTotals(SavedFiles(database, FileOps.RemoveLastDirectorySeperator(saved.Name)));
        }

        private static IEnumerable<(string Path, long SizeOnDisk)> SavedFiles(MemoryDatabase database, string root)
        {
            var folders = new Stack<string>();
            folders.Push(root);
            while (folders.Count > 0)
            {
                var folder = folders.Pop();
                var folderID = database.ReadFolderID(folder);
                VirtualFile entry;
                for (int index = 0; (entry = database.ReadFile(folderID, index)) != null; index++)
                {
                    var path = folder + "\\" + entry.Name;
                    if (entry.IsDirectory)
                    {
                        folders.Push(path);
                    }
                    else
                    {
                        yield return (path, entry.SizeOnDisk);
                    }
                }
            }
        }

        #endregion
    }
}
