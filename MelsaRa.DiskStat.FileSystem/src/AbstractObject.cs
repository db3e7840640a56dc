/*
 * Base node of a tree of computers, drive groups, volumes, folders and files linked by Parent.
 * Paths are built recursively up the Parent chain. The root and group nodes above volumes add
 * nothing to them, so a volume's Name is its full path. AbstractType records where the data came
 * from, while AbstractObjectType records what kind of node it is.
 */
using System.IO;
using MelsaRa.Shared.Lib.Base.FileEx;

namespace MelsaRa.DiskStat.FileSystem
{
    public abstract class AbstractObject
    {
        public long ObjectID { get; set; } = -1;
        public string Name { get; set; } = string.Empty;
        public AbstractObject Parent { get; set; }

        // properties

        public bool IsVirtual => AbstractType == AbstractType.Virtual;
        public bool IsDiskImage => AbstractType == AbstractType.DiskImage;

        // types

        public AbstractType AbstractType { get; set; }
        public AbstractObjectType AbstractObjectType { get; set; }

        // info

        public string ParentPath => Parent?.FullPath;
        /// <summary>
        /// Appends Name only under a parent that is neither root nor a group node; a null parent
        /// also yields just Name. Example: a volume named C:\ under the local drives group gives
        /// C:\, and a folder Users beneath it gives C:\Users.
        /// </summary>
        public string FullPath => Parent is { IsSubRoot: false, IsRoot: false } ? Path.Combine(Parent.FullPath, Name) : Name;
        public string RootPath => FullPath == default ? default : Path.GetPathRoot(FullPath);
        public string LogicalDiskVolume => RootPath == default ? default : FileOps.RemoveLastDirectorySeperator(RootPath);
        /// <summary>
        /// Walks up the parent chain to the nearest volume node; returns null if none is found or
        /// that node isn't an AbstractVolume.
        /// </summary>
        public AbstractVolume RootVolume => (IsVolume ? this : Parent?.RootVolume) as AbstractVolume;

        // abstract type

        public bool IsRoot => AbstractObjectType == AbstractObjectType.Root;
        public bool IsFolder => AbstractObjectType == AbstractObjectType.Folder;
        public bool IsFile => AbstractObjectType == AbstractObjectType.File;
        public bool IsVolume => AbstractObjectType == AbstractObjectType.Volume;
        public bool IsComputer => AbstractObjectType == AbstractObjectType.Computer;
        public bool IsLocalDrives => AbstractObjectType == AbstractObjectType.LocalDrives;
        public bool IsNetworkDrives => AbstractObjectType == AbstractObjectType.NetworkDrives;
        public bool IsCloudRootFolder => AbstractObjectType == AbstractObjectType.CloudRootFolder;
        public bool IsLoadedDrives => AbstractObjectType == AbstractObjectType.LoadedDrives;
        public bool IsDiskImageDrives => AbstractObjectType == AbstractObjectType.DiskImageDrives;
        public bool IsSubRoot => IsComputer || IsLocalDrives || IsNetworkDrives || IsLoadedDrives || IsDiskImageDrives;

        // constructor

        public AbstractObject(AbstractObjectType abstractObjectType, AbstractObject parent)
        {
            AbstractObjectType = abstractObjectType;
            Parent = parent;
        }
    }
}
