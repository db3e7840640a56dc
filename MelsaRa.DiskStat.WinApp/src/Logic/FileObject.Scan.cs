using MelsaRa.DiskStat.FileSystem;
using MelsaRa.DiskStat.LibEngine.Configuration;
using MelsaRa.Shared.Lib.Base.FileEx;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using static MelsaRa.Shared.Lib.Base.Logging.Internals;

namespace MelsaRa.DiskStat.WinApp.Logic
{
    public partial class FileObject
    {
        #region Analysis data

        private long? _size, _sizeOnDisk;
        private long _fileCount;

        /// <summary>
        /// Set when a scan went through the folder, also one that was cancelled.
        /// </summary>
        private bool _hasData;

        /// <summary>
        /// Set when a scan of the node (or of a node above it) completed.
        /// </summary>
        private bool _analyzed;

        /// <summary>
        /// Sizes of a folder are known once it was scanned (null before); a group sums its items.
        /// </summary>
        public long? Size => IsFile ? ((AbstractFile)AbstractObject).Size : IsGroup ? Sum(p => p.Size) : _size;
        public long? SizeOnDisk => IsFile ? ((AbstractFile)AbstractObject).SizeOnDisk : IsGroup ? Sum(p => p.SizeOnDisk) : _sizeOnDisk;

        /// <summary>
        /// Files below the node; 1 for a file.
        /// </summary>
        public long FileCount => IsFile ? 1 : IsGroup ? SummedChildren.Sum(p => p.FileCount) : _fileCount;

        private long? Sum(Func<FileObject, long?> value)
        {
            long? sum = null;
            foreach (var child in SummedChildren)
            {
                var childValue = value(child);
                if (childValue.HasValue)
                {
                    sum = (sum ?? 0) + childValue;
                }
            }

            return sum;
        }

        public bool IsFolderAnalyzed => _analyzed;
        public bool HasFolderAnalysisData => IsGroup ? ChildList.Any(p => p.HasFolderAnalysisData) : _hasData;

        /// <summary>
        /// Clears the analysis of the node and of everything listed below it; the listings stay.
        /// </summary>
        public void ResetAll()
        {
            foreach (var fileObject in Descendants().Concat(new[] { this }).Where(p => !p.IsFile))
            {
                fileObject._size = fileObject._sizeOnDisk = null;
                fileObject._fileCount = 0;
                fileObject._hasData = fileObject._analyzed = false;
                fileObject.RaiseTotals();
            }

            for (var group = Parent; group != null; group = group.Parent)
            {
                group.RaiseTotals();
            }
        }

        private void RaiseTotals()
        {
            RaisePropertyChanged(nameof(Size));
            RaisePropertyChanged(nameof(SizeOnDisk));
            RaisePropertyChanged(nameof(FileCount));
            RaisePropertyChanged(nameof(PercentageOfUsedSpace));
            RaisePropertyChanged(nameof(IsFolderAnalyzed));
            RaisePropertyChanged(nameof(HasFolderAnalysisData));
        }

        /// <summary>
        /// Adds a change of this node's totals to the folders above it that have totals.
        /// </summary>
        private void AdjustAncestors(long size, long sizeOnDisk, long fileCount)
        {
            if (size == 0 && sizeOnDisk == 0 && fileCount == 0)
            {
                return;
            }

            for (var folder = Parent; folder != null; folder = folder.Parent)
            {
                if (!folder.IsGroup)
                {
                    if (folder._size == null)
                    {
                        continue;
                    }

                    folder._size += size;
                    folder._sizeOnDisk += sizeOnDisk;
                    folder._fileCount += fileCount;
                }

                folder.RaiseTotals();
            }
        }

        /// <summary>
        /// Totals an analyzed folder anew from its items after it was listed again, and passes the
        /// difference to the folders above it.
        /// </summary>
        private void TotalFromChildren(List<FileObject> children)
        {
            long size = children.Sum(p => p.Size ?? 0), sizeOnDisk = children.Sum(p => p.SizeOnDisk ?? 0), fileCount = children.Sum(p => p.FileCount);
            AdjustAncestors(size - (_size ?? 0), sizeOnDisk - (_sizeOnDisk ?? 0), fileCount - _fileCount);
            _size = size;
            _sizeOnDisk = sizeOnDisk;
            _fileCount = fileCount;
            RaiseTotals();
        }

        /// <summary>
        /// Excluded from the duplicate search in the user settings; a folder is matched with a
        /// trailing separator, so "C:\Windows\*" excludes C:\Windows itself.
        /// </summary>
        private bool IsExcluded => AppConfig.UserSettings.ExcludedFileObjects?.Exists(IsFile ? FullName : FileOps.AddMissingDirectorySeperator(FullName)) == true;

        /// <summary>
        /// Junctions, links and mount points are not followed (they would count data twice or
        /// loop); folders of the cloud folders are.
        /// </summary>
        private bool IsSkippedReparsePoint => AbstractObject is AbstractFile { IsReparsePoint: true } && !AppConfig.UserSettings.CloudFolders.IsCloudObject(FullName, true);

        #endregion

        #region Scan

        /// <summary>
        /// Set up by MainWindow before each StartScan; a scan keeps the progress that was set when
        /// it was queued and takes the token that is set when it starts.
        /// </summary>
        public static class ScanProgressState
        {
            public enum StateType
            {
                Started,
                Cancelled,
                Finished,
            }

            public static CancellationTokenSource CancellationToken { get; set; }
            public static IProgress<StateType> Progress { get; set; }
        }

        private sealed class ScanJob
        {
            public FileObject FileObject;
            public IProgress<ScanProgressState.StateType> Progress;
        }

        /// <summary>
        /// Scans run one after the other on one background thread; the running one stays first in
        /// the queue.
        /// </summary>
        private static readonly Queue<ScanJob> ScanQueue = new Queue<ScanJob>();
        private static readonly object ScanLock = new object();

        public static bool IsAnyScanRunningOrScheduled
        {
            get
            {
                lock (ScanLock)
                {
                    return ScanQueue.Count > 0;
                }
            }
        }

        /// <summary>
        /// True while this node or a node above it is being scanned or waits for it.
        /// </summary>
        public bool IsScanRunningOrScheduled
        {
            get
            {
                lock (ScanLock)
                {
                    return ScanQueue.Any(p => IsWithin(p.FileObject));
                }
            }
        }

        /// <summary>
        /// Queues a scan of the folder, volume, group or Computer; reports Started, then Finished
        /// or Cancelled through ScanProgressState.Progress.
        /// </summary>
        public void StartScan()
        {
            if (IsFile)
            {
                return;
            }

            var job = new ScanJob { FileObject = this, Progress = ScanProgressState.Progress };
            bool startThread;
            lock (ScanLock)
            {
                ScanQueue.Enqueue(job);
                startThread = ScanQueue.Count == 1;
            }

            RaisePropertyChanged(nameof(IsScanRunningOrScheduled));
            // Deep folder trees are scanned recursively, hence the larger stack.
            if (startThread)
            {
                new Thread(RunScans, 64 * 1024 * 1024) { IsBackground = true, Name = "Scan" }.Start();
            }
        }

        private static void RunScans()
        {
            while (true)
            {
                ScanJob job;
                lock (ScanLock)
                {
                    job = ScanQueue.Peek();
                }

                var token = ScanProgressState.CancellationToken?.Token ?? CancellationToken.None;
                job.Progress?.Report(ScanProgressState.StateType.Started);
                bool finished = false;
                try
                {
                    job.FileObject.Scan(token);
                    finished = !token.IsCancellationRequested;
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception ex)
                {
                    Log?.Error("Scan " + job.FileObject.FullName, ex);
                }

                job.FileObject.OnScanFinished(finished);

                bool more;
                lock (ScanLock)
                {
                    ScanQueue.Dequeue();
                    more = ScanQueue.Count > 0;
                }

                job.FileObject.RaisePropertyChanged(nameof(IsScanRunningOrScheduled));
                job.Progress?.Report(finished ? ScanProgressState.StateType.Finished : ScanProgressState.StateType.Cancelled);
                if (!more)
                {
                    return;
                }
            }
        }

        private void Scan(CancellationToken token)
        {
            if (IsGroup)
            {
                _analyzed = false;
                foreach (var child in ChildList)
                {
                    child.Scan(token);
                }

                _analyzed = true;
                RaiseTotals();
                return;
            }

            if (!CanList)
            {
                return;
            }

            long size = _size ?? 0, sizeOnDisk = _sizeOnDisk ?? 0, fileCount = _fileCount;
            try
            {
                ScanFolder(token);
            }
            finally
            {
                // Folders above a scanned folder follow its new totals.
                AdjustAncestors((_size ?? 0) - size, (_sizeOnDisk ?? 0) - sizeOnDisk, _fileCount - fileCount);
                if (AbstractObject.IsVirtual)
                {
                    VirtualFiles.ReleaseMemoryDatabase(AbstractRootVolume);
                }
            }
        }

        /// <summary>
        /// Lists the folder anew and totals it from its files and its scanned subfolders. A
        /// cancelled scan leaves the totals found so far.
        /// </summary>
        private void ScanFolder(CancellationToken token)
        {
            token.ThrowIfCancellationRequested();

            long size = 0, sizeOnDisk = 0, fileCount = 0;
            bool completed = false;
            _hasData = true;
            _analyzed = false;
            try
            {
                foreach (var child in ListChildren())
                {
                    if (child.IsFile)
                    {
                        size += child.Size ?? 0;
                        sizeOnDisk += child.SizeOnDisk ?? 0;
                        fileCount++;
                    }
                    else if (!child.IsSkippedReparsePoint)
                    {
                        try
                        {
                            child.ScanFolder(token);
                        }
                        finally
                        {
                            size += child._size ?? 0;
                            sizeOnDisk += child._sizeOnDisk ?? 0;
                            fileCount += child._fileCount;
                        }
                    }
                }

                completed = true;
            }
            finally
            {
                _size = size;
                _sizeOnDisk = sizeOnDisk;
                _fileCount = fileCount;
                _analyzed = completed;
                RaiseTotals();
                foreach (var child in ChildList)
                {
                    child.RaisePropertyChanged(nameof(PercentageOfUsedSpace));
                }
            }
        }

        #endregion

        #region Changes on disk

        private FileSystemWatcher Watcher;
        private static string PendingSelectionPath;
        private static Action<FileObject> PendingSelectionCallback;
        private static bool IsViewsRefreshQueued;

        /// <summary>
        /// Keeps the listed folders of a drive on disk in step with files and folders created,
        /// deleted and renamed, for example by the file operations.
        /// </summary>
        private void StartWatcher()
        {
            if (!IsVolume || !IsOnDisk || !((AbstractVolume)AbstractObject).IsReady)
            {
                return;
            }

            try
            {
                Watcher = new FileSystemWatcher(FullName) { IncludeSubdirectories = true, NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName };
                Watcher.Created += (sender, e) => OnDiskChange(() => AddCreated(e.FullPath));
                Watcher.Deleted += (sender, e) => OnDiskChange(() => RemoveDeleted(e.FullPath));
                Watcher.Renamed += (sender, e) => OnDiskChange(() => Rename(e.OldFullPath, e.FullPath));
                Watcher.EnableRaisingEvents = true;
            }
            catch (Exception ex)
            {
                Log?.Debug("FileSystemWatcher {0}: {1}", FullName, ex.Message);
                Watcher?.Dispose();
                Watcher = null;
            }
        }

        /// <summary>
        /// Applies a change reported by the watcher on the UI thread; the tree and the lists follow
        /// it. The views are refreshed only when the change is shown in them (see IsShownInViews),
        /// and once for a burst: one refresh waits behind the pending changes.
        /// </summary>
        private static void OnDiskChange(Func<bool> change)
        {
            OnUIAsync(() =>
            {
                if (!change() || IsViewsRefreshQueued)
                {
                    return;
                }

                IsViewsRefreshQueued = true;
                OnUIAsync(() =>
                {
                    IsViewsRefreshQueued = false;
                    Main.MainWindow.ThisMainWindow?.UpdateStatistics();
                });
            });
        }

        /// <summary>
        /// The item is marked (as is every item in a marked folder), its folder is marked, it lies
        /// directly in the selected folder, or the menus and keys act on it: a selected row of the
        /// shown list, the tree's selected item or the tree map's selected node.
        /// </summary>
        private static bool IsShownInViews(FileObject item)
        {
            var content = Main.MainWindow.ThisMainWindow?.DiskStatContent;
            return item.Marked == true || item.Parent?.Marked == true || item.Parent == Main.MainWindow.ThisMainWindow?.SelectedFolder
                || content?.SelectedDataGrid?.SelectedItems.Contains(item) == true || content?.DiskStatTree.SelectedItem == item || content?.TreeMapControl.SelectedItem == item;
        }

        /// <summary>
        /// Calls selectFolder with the node of the folder as soon as the tree has it: right away
        /// when its parent folder is listed, else when the drive reports the folder.
        /// </summary>
        public static void RegisterFolderForSelectionWhenCreated(string path, Action<FileObject> selectFolder)
        {
            PendingSelectionPath = path;
            PendingSelectionCallback = selectFolder;
            AllDrives.FirstOrDefault(p => p.IsOnDisk && p.IsWithinPath(path))?.AddCreated(path);
        }

        private bool IsWithinPath(string path) => path.StartsWith(FileOps.AddMissingDirectorySeperator(FullName), StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// This handler, RemoveDeleted and Rename return true when they changed the tree at an
        /// item that IsShownInViews.
        /// </summary>
        private bool AddCreated(string fullPath)
        {
            var created = Find(fullPath);
            var parent = created == null ? Find(FileOps.GetParent(fullPath)) : null;
            bool shown = false;
            if (parent?._children != null && !parent.IsFile)
            {
                created = FileObjectCollection.CreateNewFileObjectFromPath(fullPath, parent);
                if (created == null)
                {
                    return false;
                }

                created.Marked = parent.Marked == true;
                parent.AddChild(created);
                if (created.IsFile)
                {
                    created.AdjustAncestors(created.Size ?? 0, created.SizeOnDisk ?? 0, 1);
                }

                shown = IsShownInViews(created);
            }

            if (created != null && PendingSelectionPath != null && string.Equals(FileOps.RemoveLastDirectorySeperator(PendingSelectionPath), FileOps.RemoveLastDirectorySeperator(fullPath), StringComparison.OrdinalIgnoreCase))
            {
                var selectFolder = PendingSelectionCallback;
                PendingSelectionPath = null;
                PendingSelectionCallback = null;
                selectFolder?.Invoke(created);
            }

            return shown;
        }

        private bool RemoveDeleted(string fullPath)
        {
            var deleted = Find(fullPath);
            if (deleted == null || deleted == this || !deleted.IsAttached)
            {
                return false;
            }

            // Asked before the removal, after which the tree selects the item's folder instead.
            bool shown = IsShownInViews(deleted);
            deleted.Parent.RemoveChild(deleted);
            deleted.AdjustAncestors(-(deleted.Size ?? 0), -(deleted.SizeOnDisk ?? 0), -deleted.FileCount);
            return shown;
        }

        private bool Rename(string oldPath, string newPath)
        {
            var renamed = Find(oldPath);
            // A move to another folder of the drive (a paste after cut, a delete into the Recycle
            // Bin) is reported as a rename too.
            if (renamed == null || renamed == this || !string.Equals(FileOps.GetParent(oldPath), FileOps.GetParent(newPath), StringComparison.OrdinalIgnoreCase))
            {
                return RemoveDeleted(oldPath) | AddCreated(newPath);
            }

            renamed.AbstractObject.Name = System.IO.Path.GetFileName(newPath);
            renamed._iconPath = null;
            renamed.RaisePropertyChanged(string.Empty);
            return IsShownInViews(renamed);
        }

        #endregion
    }
}
