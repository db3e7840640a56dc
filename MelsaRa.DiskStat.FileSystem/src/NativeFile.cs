/*
 * Describes one directory entry from a Win32 find-data record together with the folder it was
 * found in. Name and size come straight from the record, and times and attributes come through a
 * NativeFsInfo built from it. SizeOnDisk is recomputed by FileSizeOnDisk on every read, which can
 * query the volume or open the file.
 */
using System.IO;
using MelsaRa.Shared.Lib.Base.FileEx;

namespace MelsaRa.DiskStat.FileSystem
{
    // class for individual files and folders within a file system
    public class NativeFile
    {
        private NativeMethods.Win32FindData FindData;
        /// <summary>
        /// Passed through to FileSizeOnDisk to decide whether files under 900 bytes are measured by
        /// opening them.
        /// </summary>
        private bool UseGetFileInformationByHandleEx;
        private const long MAXDWORD = 0xffffffff;

        // find data properties

        public string ParentFolderFullname { get; set; }
        public string Name => FindData.cFileName;
        public System.DateTime LastWriteTime => NativeFsInfo.LastWriteTime;
        public System.DateTime CreationTime => NativeFsInfo.CreationTime;
        public string FullPath => Path.Combine(ParentFolderFullname, Name);
        public string RootPath => Path.GetPathRoot(FullPath);
        public string LogicalDiskVolume => FileOps.RemoveLastDirectorySeperator(RootPath);
        /// <summary>
        /// Joins the two 32-bit halves as high × 2^32 + low, e.g. high 1 and low 5 give 4294967301.
        /// </summary>
        public long Size => FindData.nFileSizeHigh * (MAXDWORD + 1) + FindData.nFileSizeLow;
        public long SizeOnDisk => FileSizeOnDisk.Get(this, UseGetFileInformationByHandleEx);
        public FileAttributes FileAttributes => NativeFsInfo.FileAttributes;
        /// <summary>
        /// When this bit is set, FileSizeOnDisk reports 0 without querying the file.
        /// </summary>
        public bool IsAvailableOnlineOnly => ((int)FileAttributes & (int)Attribute.FILE_ATTRIBUTE_RECALL_ON_DATA_ACCESS) > 0;
        public bool IsEncrypted => FileAttributes.HasFlag(FileAttributes.Encrypted);
        public bool IsCompressed => FileAttributes.HasFlag(FileAttributes.Compressed);
        public bool IsSparseFile => FileAttributes.HasFlag(FileAttributes.SparseFile);
        public bool IsDirectory => FileAttributes.HasFlag(FileAttributes.Directory);
        private NativeFsInfo NativeFsInfo { get; set; }

        public NativeFile(NativeMethods.Win32FindData findData, string parentFolderFullname, bool useGetFileInformationByHandleEx)
        {
            ParentFolderFullname = parentFolderFullname;
            FindData = findData;
            NativeFsInfo = new NativeFsInfo(findData);
            UseGetFileInformationByHandleEx = useGetFileInformationByHandleEx;
        }

        private enum Attribute
        {
            FILE_ATTRIBUTE_RECALL_ON_OPEN = 0x40000,
            FILE_ATTRIBUTE_UNPINNED = 0x100000,
            FILE_ATTRIBUTE_PINNED = 0x80000,
            FILE_ATTRIBUTE_RECALL_ON_DATA_ACCESS = 0x400000,
        }
    }
}
