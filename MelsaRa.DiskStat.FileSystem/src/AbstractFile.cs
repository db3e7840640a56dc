/*
 * Gives files and folders from either a live file system or a loaded analysis one common shape.
 * Each three-argument constructor copies name, times, attributes and both sizes from a NativeFile
 * or VirtualFile and sets AbstractType to match, while the two-argument constructor leaves
 * AbstractType at its default. The Is* flags are all derived from FileAttributes, so they follow
 * any later change to that property.
 */
using System;
using System.IO;
using MelsaRa.Shared.Lib.Base.FileEx;

namespace MelsaRa.DiskStat.FileSystem
{
    public class AbstractFile : AbstractObject
    {
        // properties

        public DateTime CreationTime { get; set; }
        public DateTime LastWriteTime { get; set; }
        public long Size { get; set; }
        public long SizeOnDisk { get; set; }
        public FileAttributes FileAttributes { get; set; }
        public bool IsDirectory => FileAttributes.HasFlag(FileAttributes.Directory);
        public bool IsReparsePoint => FileAttributes.HasFlag(FileAttributes.ReparsePoint);
        public bool IsEncrypted => FileAttributes.HasFlag(FileAttributes.Encrypted);
        public bool IsCompressed => FileAttributes.HasFlag(FileAttributes.Compressed);
        public bool IsSparseFile => FileAttributes.HasFlag(FileAttributes.SparseFile);
        /// <summary>
        /// Tests the recall-on-data-access bit from the private enum, which FileAttributes has no
        /// named member for; any nonzero masked value makes this true.
        /// </summary>
        public bool IsAvailableOnlineOnly => ((int)FileAttributes & (int)Attribute.FILE_ATTRIBUTE_RECALL_ON_DATA_ACCESS) > 0;
        public bool IsHidden => FileAttributes.HasFlag(FileAttributes.Hidden);

        // constructor

        public AbstractFile(AbstractObjectType abstractObjectType, AbstractObject parent)
            : base(abstractObjectType, parent)
        {
        }

        public AbstractFile(AbstractObjectType abstractObjectType, AbstractObject parent, NativeFile nativeFile)
            : base(abstractObjectType, parent)
        {
            AbstractType = AbstractType.Native;
            // With a null source the object keeps an empty Name, zero sizes and default times, but
            // AbstractType is still set to Native.
            if (nativeFile != default)
            {
                Name = nativeFile.Name;
                LastWriteTime = nativeFile.LastWriteTime;
                CreationTime = nativeFile.CreationTime;
                FileAttributes = nativeFile.FileAttributes;
                Size = nativeFile.Size;
                // Reading nativeFile.SizeOnDisk runs FileSizeOnDisk.Get at this point, which may
                // query the volume or open the file, so building from a native entry does that
                // work once and stores the result.
                SizeOnDisk = nativeFile.SizeOnDisk;
            }
        }

        public AbstractFile(AbstractObjectType abstractObjectType, AbstractObject parent, VirtualFile virtualFile)
            : base(abstractObjectType, parent)
        {
            AbstractType = AbstractType.Virtual;
            // As with the native constructor, a null source still leaves AbstractType set, here to
            // Virtual.
            if (virtualFile != default)
            {
                Name = virtualFile.Name;
                LastWriteTime = virtualFile.LastWriteTime;
                CreationTime = virtualFile.CreationTime;
                FileAttributes = virtualFile.FileAttributes;
                Size = virtualFile.Size;
                SizeOnDisk = virtualFile.SizeOnDisk;
            }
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
