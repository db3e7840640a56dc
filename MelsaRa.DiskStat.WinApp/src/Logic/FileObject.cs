// Many views, dialogs and MainWindow use FileObject and FileObjectCollection without importing
// their namespace.
global using MelsaRa.DiskStat.WinApp.Logic;

using MelsaRa.DiskStat.FileSystem;
using MelsaRa.DiskStat.LibEngine.Configuration;
using MelsaRa.DiskStat.WinApp.Helpers;
using MelsaRa.DiskStat.WinApp.Properties;
using MelsaRa.Shared.Lib.Base.FileEx;
using MelsaRa.Shared.Lib.UI.MicroMVVM;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using static MelsaRa.Shared.Lib.Base.Logging.Internals;

namespace MelsaRa.DiskStat.WinApp.Logic
{
    /// <summary>
    /// A node of the browse tree: Root, the Computer and its groups of drives (sub-roots), volumes,
    /// folders and files. Folders are listed when first read (Children, SubFolders, IsExpanded) or
    /// by a scan, which also totals sizes up the tree.
    /// </summary>
    public partial class FileObject : ObservableObject
    {
        #region Tree

        private static FileObject _root, _computer, _localDrives, _networkDrives, _loadedDrives, _diskImageDrives;

        public static FileObject Root
        {
            get
            {
                EnsureTree();
                return _root;
            }
        }

        public static FileObject Computer
        {
            get
            {
                EnsureTree();
                return _computer;
            }
        }

        public static FileObject LocalDrives
        {
            get
            {
                EnsureTree();
                return _localDrives;
            }
        }

        public static FileObject NetworkDrives
        {
            get
            {
                EnsureTree();
                return _networkDrives;
            }
        }

        public static FileObject LoadedDrives
        {
            get
            {
                EnsureTree();
                return _loadedDrives;
            }
        }

        public static FileObject DiskImageDrives
        {
            get
            {
                EnsureTree();
                return _diskImageDrives;
            }
        }

        /// <summary>
        /// The volumes of all groups, in tree order.
        /// </summary>
        public static IEnumerable<FileObject> AllDrives => Computer.Children.Where(p => p.IsSubRoot).SelectMany(p => p.Children).ToList();

        private static void EnsureTree()
        {
            if (_root != null)
            {
                return;
            }

            _root = Group(AbstractObjectType.Root, string.Empty, null);
            _computer = Group(AbstractObjectType.Computer, Resources.Computer, _root);
            _localDrives = Group(AbstractObjectType.LocalDrives, Resources.LocalDrives, _computer);
            _networkDrives = Group(AbstractObjectType.NetworkDrives, Resources.NetworkDrives, _computer);
            _loadedDrives = Group(AbstractObjectType.LoadedDrives, Resources.LoadedDrives, _computer);
            _diskImageDrives = Group(AbstractObjectType.DiskImageDrives, Resources.DiskImageDrives, _computer);
            RefreshDrives(null);
        }

        private static FileObject Group(AbstractObjectType type, string name, FileObject parent)
        {
            var group = new FileObject(new AbstractFile(type, parent?.AbstractObject) { Name = name }, parent)
            {
                _children = new FileObjectCollection(),
                _subFolders = new FileObjectCollection(),
            };
            parent?.AddChild(group);
            return group;
        }

        /// <summary>
        /// Re-reads the drives (removable ones and drives not ready as the settings say) and the
        /// analysis files of the loaded drives, keeps the nodes of drives still present, and
        /// re-lists the selected folder. True when the selected folder left the tree or no longer
        /// exists.
        /// </summary>
        public static bool RefreshDrives(FileObject selectedFolder)
        {
            EnsureTree();
            var settings = AppConfig.UserSettings;
            var volumes = new AbstractVolumes(settings.ShowRemovableDrives, settings.HideDrivesNotReady);
            // Analysis files are loaded at start only with automatic loading; a load by the user
            // always shows them.
            if (settings.LoadVirtualDrivesByUser || (settings.LoadedDrivesEnabled && settings.LoadedDrivesAutomaticLoadEnabled))
            {
                volumes.InitVirtualDrives(AppConfig.Settings.AnalysisFiles);
            }

            bool selectedGone = false;
            foreach (var group in new[] { _localDrives, _networkDrives, _loadedDrives, _diskImageDrives })
            {
                var wanted = volumes.Where(v => (v.IsVirtual ? _loadedDrives : v.IsDiskImage ? _diskImageDrives : v.IsNetwork ? _networkDrives : _localDrives) == group).ToList();
                foreach (var drive in group._children.ToArray())
                {
                    var volume = (AbstractVolume)drive.AbstractObject;
                    var same = wanted.FirstOrDefault(v => volume.IsSameDevice(v));
                    if (same == null)
                    {
                        selectedGone |= selectedFolder?.IsWithin(drive) == true;
                        drive.RemoveVolume();
                        continue;
                    }

                    wanted.Remove(same);
                    if (!volume.IsVirtual && !volume.IsDiskImage)
                    {
                        drive.UpdateVolume(same);
                    }
                }

                foreach (var volume in wanted)
                {
                    var drive = new FileObject(volume, group) { Marked = group.Marked == true };
                    group.AddChild(drive);
                    drive.StartWatcher();
                }
            }

            foreach (var group in new[] { _localDrives, _networkDrives, _loadedDrives, _diskImageDrives, _computer, _root })
            {
                group.RaiseTotals();
            }

            if (selectedGone || selectedFolder == null || !selectedFolder.CanList || !selectedFolder.IsWithin(_root))
            {
                return selectedGone;
            }

            // F5 on a folder deleted meanwhile takes it out of the tree.
            if (!selectedFolder.IsVolume && !selectedFolder.AbstractObject.IsVirtual && !selectedFolder.AbstractObject.IsDiskImage && !Directory.Exists(FileOps.PrependMaxPathPrefix(selectedFolder.FullPath)))
            {
                selectedFolder.GetVolume.RemoveDeleted(selectedFolder.FullPath);
                return true;
            }

            if (selectedFolder._children == null)
            {
                return false;
            }

            var children = selectedFolder.ListChildren();
            if (selectedFolder._hasData)
            {
                selectedFolder.TotalFromChildren(children);
            }

            return false;
        }

        /// <summary>
        /// Label, sizes and readiness from a fresh read of the same drive; a drive that became
        /// ready or not ready is listed anew.
        /// </summary>
        private void UpdateVolume(AbstractVolume fresh)
        {
            var volume = (AbstractVolume)AbstractObject;
            bool readyChanged = volume.IsReady != fresh.IsReady;
            volume.IsReady = fresh.IsReady;
            volume.VolumeLabel = fresh.VolumeLabel;
            volume.TotalSize = fresh.TotalSize;
            volume.AvailableFreeSpace = fresh.AvailableFreeSpace;
            if (readyChanged)
            {
                Watcher?.Dispose();
                Watcher = null;
                if (_children != null)
                {
                    foreach (var child in _children.ToArray())
                    {
                        RemoveChild(child);
                    }

                    _children = null;
                    _subFolders = null;
                }

                ResetAll();
                StartWatcher();
            }

            _iconPath = null;
            RaisePropertyChanged(string.Empty);
        }

        /// <summary>
        /// Takes a volume out of the tree, for example a loaded analysis that the user removes.
        /// </summary>
        public void RemoveVolume()
        {
            if (!IsVolume)
            {
                return;
            }

            Watcher?.Dispose();
            Watcher = null;
            if (IsAttached)
            {
                Parent.RemoveChild(this);
            }

            if (AbstractObject.IsVirtual)
            {
                VirtualFiles.ReleaseMemoryDatabase((AbstractVolume)AbstractObject);
            }

            for (var group = Parent; group != null; group = group.Parent)
            {
                group.RaiseTotals();
            }
        }

        /// <summary>
        /// Raises the change of every shown percentage, after the setting for it changed.
        /// </summary>
        public static void RefreshView()
        {
            foreach (var fileObject in Root.Descendants())
            {
                fileObject.RaisePropertyChanged(nameof(PercentageOfUsedSpace));
            }
        }

        /// <summary>
        /// The listed node with this path below this node (or this node itself), looking through
        /// groups and volumes; nothing is listed to find it, so null for a path not yet in the tree.
        /// </summary>
        public FileObject Find(string path)
        {
            var target = FileOps.RemoveLastDirectorySeperator(path);
            if (string.IsNullOrEmpty(target))
            {
                return null;
            }

            if (!IsGroup && string.Equals(FileOps.RemoveLastDirectorySeperator(FullName), target, StringComparison.OrdinalIgnoreCase))
            {
                return this;
            }

            foreach (var child in _children ?? Enumerable.Empty<FileObject>())
            {
                if (child.IsSubRoot)
                {
                    var found = child.Find(path);
                    if (found != null)
                    {
                        return found;
                    }

                    continue;
                }

                var childPath = FileOps.RemoveLastDirectorySeperator(child.FullName);
                if (string.Equals(childPath, target, StringComparison.OrdinalIgnoreCase))
                {
                    return child;
                }

                if (!child.IsFile && target.StartsWith(childPath + "\\", StringComparison.OrdinalIgnoreCase))
                {
                    return child.Find(path);
                }
            }

            return null;
        }

        /// <summary>
        /// Every listed node below this one, depth first; nothing is listed on the way.
        /// </summary>
        internal IEnumerable<FileObject> Descendants()
        {
            var stack = new Stack<FileObject>();
            stack.Push(this);
            while (stack.Count > 0)
            {
                var children = stack.Pop()._children;
                if (children == null)
                {
                    continue;
                }

                foreach (var child in children)
                {
                    yield return child;
                    stack.Push(child);
                }
            }
        }

        private bool IsWithin(FileObject ancestor)
        {
            for (var f = this; f != null; f = f.Parent)
            {
                if (f == ancestor)
                {
                    return true;
                }
            }

            return false;
        }

        #endregion

        #region Node

        public FileObject(AbstractObject abstractObject, FileObject parent)
        {
            AbstractObject = abstractObject;
            Parent = parent;
        }

        public AbstractObject AbstractObject { get; private set; }
        public FileObject Parent { get; }

        /// <summary>
        /// Volumes show label and drive, loaded ones also the time of the analysis.
        /// </summary>
        public string Name
        {
            get
            {
                if (!(AbstractObject is AbstractVolume volume))
                {
                    return AbstractObject.Name;
                }

                var drive = FileOps.RemoveLastDirectorySeperator(volume.Name);
                var name = string.IsNullOrEmpty(volume.VolumeLabel) ? drive : $"{volume.VolumeLabel} ({drive})";
                return volume.DateCreated.HasValue && (volume.IsVirtual || volume.IsDiskImage) ? $"{name} {volume.DateCreated.Value:g}" : name;
            }
        }

        /// <summary>
        /// The path as recorded, "C:\" for a volume and the group's name for a group.
        /// </summary>
        public string FullName => AbstractObject.FullPath;

        /// <summary>
        /// The file-system path; null for Root and the groups.
        /// </summary>
        public string FullPath => IsRoot || IsSubRoot ? null : AbstractObject.FullPath;

        public string FullPathEnclosed => FullPath == null ? null : $"\"{FullPath}\"";
        public string ParentPath => IsRoot || IsSubRoot || IsVolume ? null : AbstractObject.ParentPath;
        public string Drive => AbstractRootVolume?.LogicalDiskVolume;

        /// <summary>
        /// With the dot, as Path.GetExtension gives it; null for anything but files, so no folder
        /// matches a file type.
        /// </summary>
        public string Extension => IsFile ? System.IO.Path.GetExtension(AbstractObject.Name) : null;

        private static readonly ConcurrentDictionary<string, string> FileTypeNames = new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public string FileTypeName
        {
            get
            {
                if (IsVolume)
                {
                    return Resources.Drive;
                }

                if (!IsFile)
                {
                    return Resources.Folder;
                }

                return string.IsNullOrEmpty(Extension) ? Resources.Extension_None : FileTypeNames.GetOrAdd(Extension, IconReader.GetTypeName);
            }
        }

        private static readonly ConcurrentDictionary<string, ImageSource> FileIcons = new ConcurrentDictionary<string, ImageSource>(StringComparer.OrdinalIgnoreCase);
        private ImageSource _iconPath;

        /// <summary>
        /// Read on the UI thread; icons of files are shared per extension.
        /// </summary>
        public ImageSource IconPath => _iconPath ??= Freeze(GetIcon());

        private ImageSource GetIcon()
        {
            bool onDisk = !AbstractObject.IsVirtual && !AbstractObject.IsDiskImage;
            if (IsRoot)
            {
                return null;
            }

            if (IsComputer)
            {
                return IconHelper.GetComputerIcon();
            }

            if (AbstractObject.IsNetworkDrives)
            {
                return IconHelper.GetNetworkIcon();
            }

            if (IsSubRoot)
            {
                return IconHelper.GetDrivesIcon();
            }

            if (IsVolume)
            {
                return (onDisk ? IconHelper.FindIconForFolder(FullName, IconReader.IconSize.Small, false) : null) ?? IconHelper.GetDefaultDriveIcon();
            }

            if (!IsFile)
            {
                return (onDisk ? IconHelper.FindIconForFolder(FullName, IconReader.IconSize.Small, false) : null) ?? IconHelper.GetDefaultFolderIcon();
            }

            return FileIcons.GetOrAdd(Extension, p => Freeze(IconHelper.FindIconForFilename(AbstractObject.Name, IconReader.IconSize.Small) ?? IconHelper.GetDefaultFileIcon()));
        }

        private static ImageSource Freeze(ImageSource imageSource)
        {
            if (imageSource?.CanFreeze == true)
            {
                imageSource.Freeze();
            }

            return imageSource;
        }

        public bool IsRoot => AbstractObject.IsRoot;
        public bool IsComputer => AbstractObject.IsComputer;

        /// <summary>
        /// The Computer and the groups of drives.
        /// </summary>
        public bool IsSubRoot => AbstractObject.IsSubRoot;
        public bool IsVolume => AbstractObject.IsVolume;
        public bool IsFile => AbstractObject.IsFile;

        /// <summary>
        /// Anything that holds items: folders, volumes, the groups and Root.
        /// </summary>
        public bool IsFolder => !IsFile;
        public bool IsVolumeOrSubRoot => IsVolume || IsSubRoot;
        public bool IsVirtualAndRootVolume => IsVolume && AbstractObject.IsVirtual;

        private bool IsGroup => IsRoot || IsSubRoot;
        private bool IsOnDisk => !IsGroup && AbstractObject.AbstractType == AbstractType.Native;
        public bool IsNewFolderAllowed => IsOnDisk && !IsFile;
        public bool IsRenameAllowed => IsOnDisk && !IsVolume;
        public bool IsPropertiesAllowed => IsOnDisk;

        public FileObject GetVolume
        {
            get
            {
                var f = this;
                while (f != null && !f.IsVolume)
                {
                    f = f.Parent;
                }

                return f;
            }
        }

        public FileObject GetVolumeOrSubRoot
        {
            get
            {
                var f = this;
                while (f != null && !f.IsVolumeOrSubRoot)
                {
                    f = f.Parent;
                }

                return f;
            }
        }

        public AbstractVolume AbstractRootVolume => AbstractObject.RootVolume;

        /// <summary>
        /// Used and total space of the volume, or of all volumes of a group.
        /// </summary>
        public long DriveUsedSpace => IsGroup ? SummedChildren.Sum(p => p.DriveUsedSpace) : AbstractRootVolume?.UsedSpace ?? 0;
        public long DriveTotalSize => IsGroup ? SummedChildren.Sum(p => p.DriveTotalSize) : AbstractRootVolume?.TotalSize ?? 0;

        /// <summary>
        /// Share of the size on disk in the parent's (UserSettings.ShowPercentageOfUsedSpaceRelativeToParent)
        /// or in the drive's used space, in whole percent. A parent not analyzed counts what its
        /// listed items have.
        /// </summary>
        public long PercentageOfUsedSpace
        {
            get
            {
                long total = AppConfig.UserSettings.ShowPercentageOfUsedSpaceRelativeToParent ? Parent?.SizeOnDisk ?? Parent?.ChildList.Sum(p => p.SizeOnDisk ?? 0) ?? 0 : DriveUsedSpace;
                return total > 0 ? 100 * (SizeOnDisk ?? 0) / total : 0;
            }
        }

        public override string ToString() => Name;

        #endregion

        #region Children

        private volatile FileObjectCollection _children;
        private FileObjectCollection _subFolders;
        private static readonly object ListLock = new object();

        /// <summary>
        /// Set while the node is in its parent's Children, so that its mark counts there.
        /// </summary>
        private bool IsAttached;

        /// <summary>
        /// Lists the folder on first read; null for files and for drives not ready.
        /// </summary>
        public FileObjectCollection Children
        {
            get
            {
                EnsureListed();
                return _children;
            }
        }

        public FileObjectCollection SubFolders
        {
            get
            {
                EnsureListed();
                return _subFolders;
            }
        }

        public bool HasChildren => _children?.Count > 0;
        public bool HasSubFolders => _subFolders?.Count > 0;
        public int ChildrenCount => _children?.Count ?? 0;

        private IEnumerable<FileObject> ChildList => _children ?? Enumerable.Empty<FileObject>();

        /// <summary>
        /// The items a group totals; the Computer leaves out the loaded analyses and disk images,
        /// which would count drives twice.
        /// </summary>
        private IEnumerable<FileObject> SummedChildren => this == _computer ? ChildList.Where(p => p != _loadedDrives && p != _diskImageDrives) : ChildList;

        private bool _isExpanded;

        /// <summary>
        /// Bound to the tree item; expanding lists the folder.
        /// </summary>
        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                if (_isExpanded == value)
                {
                    return;
                }

                _isExpanded = value;
                RaisePropertyChanged(nameof(IsExpanded));
                if (value)
                {
                    EnsureListed();
                }
            }
        }

        private bool CanList => !IsFile && !IsGroup && (!(AbstractObject is AbstractVolume volume) || volume.IsReady || volume.IsVirtual || volume.IsDiskImage);

        private void EnsureListed()
        {
            if (_children == null && CanList)
            {
                ListChildren();
            }
        }

        /// <summary>
        /// Lists the folder through FileObjectCollection.FindFiles, excluded objects too. A folder
        /// listed before keeps the nodes of entries still there (with their marks and analysis);
        /// files take their fresh sizes. Changes to a listed folder are made on the UI thread.
        /// </summary>
        private List<FileObject> ListChildren()
        {
            var found = new FileObjectCollection();
            try
            {
                found.FindFiles(this);
            }
            catch (Exception ex)
            {
                Log?.Debug("FindFiles {0}: {1}", FullName, ex.Message);
            }

            var items = found.ToList();
            bool listed;
            lock (ListLock)
            {
                listed = _children != null;
                if (!listed)
                {
                    foreach (var item in items)
                    {
                        item.IsAttached = true;
                    }

                    _subFolders = new FileObjectCollection(items.Where(p => !p.IsFile));
                    _children = new FileObjectCollection(items);
                    CountMarks();
                }
            }

            if (listed)
            {
                return Merge(items);
            }

            RaiseChildrenChanged();
            return items;
        }

        private List<FileObject> Merge(List<FileObject> items)
        {
            var current = new Dictionary<string, FileObject>(StringComparer.OrdinalIgnoreCase);
            foreach (var child in _children)
            {
                if (!current.ContainsKey(child.AbstractObject.Name))
                {
                    current.Add(child.AbstractObject.Name, child);
                }
            }

            var result = new List<FileObject>(items.Count);
            foreach (var item in items)
            {
                if (current.TryGetValue(item.AbstractObject.Name, out var old) && old.IsFile == item.IsFile)
                {
                    current.Remove(item.AbstractObject.Name);
                    if (old.IsFile)
                    {
                        old.AbstractObject = item.AbstractObject;
                        old.RaiseTotals();
                    }

                    result.Add(old);
                }
                else
                {
                    result.Add(item);
                }
            }

            if (current.Count > 0 || result.Any(p => !p.IsAttached))
            {
                OnUI(() =>
                {
                    foreach (var gone in current.Values.Where(p => p.IsAttached))
                    {
                        RemoveChild(gone, false);
                    }

                    foreach (var item in result.Where(p => !p.IsAttached))
                    {
                        AddChild(item, false);
                    }

                    CountMarks();
                });
            }

            return result;
        }

        private void AddChild(FileObject child, bool countMarks = true)
        {
            _children.Add(child);
            if (!child.IsFile)
            {
                _subFolders.Add(child);
            }

            child.IsAttached = true;
            if (countMarks)
            {
                CountMarks();
            }

            RaiseChildrenChanged();
        }

        private void RemoveChild(FileObject child, bool countMarks = true)
        {
            _children.Remove(child);
            _subFolders?.Remove(child);
            child.IsAttached = false;
            if (countMarks)
            {
                CountMarks();
            }

            RaiseChildrenChanged();
        }

        private void RaiseChildrenChanged()
        {
            Interlocked.Increment(ref MarkVersion);
            for (var node = this; node != null; node = node.Parent)
            {
                Interlocked.Increment(ref node._changesBelow);
            }

            RaisePropertyChanged(nameof(Children));
            RaisePropertyChanged(nameof(SubFolders));
            RaisePropertyChanged(nameof(HasChildren));
            RaisePropertyChanged(nameof(HasSubFolders));
            RaisePropertyChanged(nameof(ChildrenCount));
        }

        private static void OnUI(Action action)
        {
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.Invoke(action);
            }
        }

        private static void OnUIAsync(Action action)
        {
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null)
            {
                action();
            }
            else
            {
                dispatcher.BeginInvoke(DispatcherPriority.Background, action);
            }
        }

        #endregion

        #region Marking

        private bool? _marked = false;
        private int _markedChildren, _partialChildren;

        /// <summary>
        /// Changed with every mark and every change of the tree; MarkedFileObjects is collected
        /// again when it moved.
        /// </summary>
        private static int MarkVersion;
        private static int MarkedVersion = -1;
        private static FileObjectCollection _markedFileObjects;

        /// <summary>
        /// True or false applies to all items below; a folder whose items are marked only in part
        /// is null. A folder follows its items: all marked makes it true, none false.
        /// </summary>
        public bool? Marked
        {
            get => _marked;
            set
            {
                if (value == _marked)
                {
                    return;
                }

                var old = _marked;
                var stack = new Stack<FileObject>();
                stack.Push(this);
                while (stack.Count > 0)
                {
                    var node = stack.Pop();
                    node._marked = value;
                    node.RaisePropertyChanged(nameof(Marked));
                    var children = node._children?.ToArray();
                    if (value == null || children == null)
                    {
                        continue;
                    }

                    node._markedChildren = value == true ? children.Length : 0;
                    node._partialChildren = 0;
                    // Items already in this state have everything below them in it too.
                    foreach (var child in children.Where(p => p._marked != value))
                    {
                        stack.Push(child);
                    }
                }

                Interlocked.Increment(ref MarkVersion);
                if (IsAttached)
                {
                    Parent?.ChildMarkChanged(old, value);
                }
            }
        }

        public bool IsItemMarked => _marked == true;

        private void CountMarks()
        {
            _markedChildren = _children.Count(p => p._marked == true);
            _partialChildren = _children.Count(p => p._marked == null);
            UpdateMarkFromChildren();
        }

        private void ChildMarkChanged(bool? oldValue, bool? newValue)
        {
            if (oldValue == true)
            {
                _markedChildren--;
            }
            else if (oldValue == null)
            {
                _partialChildren--;
            }

            if (newValue == true)
            {
                _markedChildren++;
            }
            else if (newValue == null)
            {
                _partialChildren++;
            }

            UpdateMarkFromChildren();
        }

        private void UpdateMarkFromChildren()
        {
            int count = _children?.Count ?? 0;
            if (count == 0)
            {
                return;
            }

            bool? state = _markedChildren == count ? true : _markedChildren == 0 && _partialChildren == 0 ? false : (bool?)null;
            if (state == _marked)
            {
                return;
            }

            var old = _marked;
            _marked = state;
            Interlocked.Increment(ref MarkVersion);
            RaisePropertyChanged(nameof(Marked));
            if (IsAttached)
            {
                Parent?.ChildMarkChanged(old, state);
            }
        }

        /// <summary>
        /// The topmost marked volumes, folders and files (the items inside a marked folder are not
        /// listed again); groups are passed through, never listed.
        /// </summary>
        public static FileObjectCollection MarkedFileObjects
        {
            get
            {
                int version = MarkVersion;
                if (_markedFileObjects != null && version == MarkedVersion)
                {
                    return _markedFileObjects;
                }

                var marked = new FileObjectCollection();
                var stack = new Stack<FileObject>();
                stack.Push(Root);
                while (stack.Count > 0)
                {
                    foreach (var child in stack.Pop().ChildList)
                    {
                        if (child._marked == false)
                        {
                            continue;
                        }

                        if (child._marked == true && !child.IsGroup)
                        {
                            marked.Add(child);
                        }
                        else
                        {
                            stack.Push(child);
                        }
                    }
                }

                _markedFileObjects = marked;
                MarkedVersion = version;
                return marked;
            }
        }

        public static int MarkedCount => MarkedFileObjects.Count;
        public static int MarkedFilesCount => MarkedFileObjects.Count(p => p.IsFile);
        public static int MarkedFoldersCount => MarkedFileObjects.Count(p => !p.IsFile && !p.IsVolume);
        public static int MarkedVolumesCount => MarkedFileObjects.Count(p => p.IsVolume);
        public static long MarkedFilesSize => MarkedFileObjects.Sum(p => p.Size ?? p.FilesBelow.Sum(f => f.Size ?? 0));

        /// <summary>
        /// Some marked folder or volume is not fully analyzed, so MarkedFilesSize is a minimum.
        /// </summary>
        public static bool MarkedStatsOnlyMinimum => MarkedFileObjects.Any(p => !p.IsFile && !p.IsFolderAnalyzed);
        public static bool IsAnyItemMarked => MarkedCount > 0;

        #endregion
    }
}
