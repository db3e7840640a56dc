/*
 * Estimates the disk space a file occupies by rounding its size up to whole clusters of its
 * volume, with each root path's cluster size queried once and cached. Compressed and sparse files
 * use the compressed size Windows reports, and files under 900 bytes count as 0 or as their
 * allocation size. Exceptions from the native calls propagate to the caller.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using MelsaRa.Shared.Lib.Base.FileEx;


namespace MelsaRa.DiskStat.FileSystem
{
    public static class FileSizeOnDisk
    {
        /// <summary>
        /// Keyed by the exact root path string, so differently cased roots are cached separately; a
        /// failed lookup is stored as 0 and never retried.
        /// </summary>
        private static ConcurrentDictionary<string, uint> ClusterSizeMapping = new ();

        private static uint GetClusterSize(string drive)
        {
            if (drive == default || string.IsNullOrEmpty(drive))
            {
                return 0;
            }

            if (!ClusterSizeMapping.TryGetValue(drive, out uint clusterSize))
            {
               // Cluster size is sectors per cluster times bytes per sector, e.g. 8 × 512 = 4096,
               // and a zero return from the call means failure. Two threads may both query a new
               // drive, and TryAdd keeps the first result.
               clusterSize = NativeMethods.GetDiskFreeSpaceW(drive, out uint SectorsPerCluster, out uint BytesPerSector, out _, out _) == 0
                    ? 0 : SectorsPerCluster * BytesPerSector;
               ClusterSizeMapping.TryAdd(drive, clusterSize);
            }

            return clusterSize;
        }

        /// <summary>
        /// Get size on disk
        /// </summary>
        /// <param name="nativeFile"></param>
        /// <param name="useGetFileInformationByHandleEx"></param>
        /// <returns></returns>
        public static long Get(NativeFile nativeFile, bool useGetFileInformationByHandleEx)
        {
            try
            {
                // Null entries, online-only files and empty files return before any native call is
                // made.
                if (nativeFile == default || nativeFile.IsAvailableOnlineOnly || nativeFile.Size == 0)
                {
                    return 0;
                }

                // https://www.pinvoke.net/default.aspx/kernel32.getdiskfreespace
                uint clusterSize = GetClusterSize(nativeFile.RootPath);
                // An unknown cluster size (0) counts as one byte, so the sizes below stay unrounded.
                if (clusterSize == 0)
                {
                    clusterSize = 1;
                }

                // if not optimized to Windows standard
                if (nativeFile.IsCompressed || nativeFile.IsSparseFile)
                {
                    uint sizeLow = NativeMethods.GetCompressedFileSizeW(nativeFile.FullPath, out uint sizeHigh);
                    // INVALID_FILE_SIZE with an error set means the query failed; the size is then
                    // taken from the logical size below.
                    if (sizeLow != uint.MaxValue || Marshal.GetLastWin32Error() == 0)
                    {
                        // Joins the high and low halves of the compressed size and rounds up to a
                        // cluster multiple, e.g. 5000 bytes on 4096-byte clusters gives (5000 +
                        // 4095) / 4096 × 4096 = 8192.
                        return ((((long)sizeHigh << 32) | sizeLow) + clusterSize - 1) / clusterSize * clusterSize;
                    }
                }

                // see :  https://devblogs.microsoft.com/oldnewthing/?p=70933/
                // MFT resident data
                if (nativeFile.Size < 900)
                {
                    // Without the handle query these small files count as 0; with it, each one is
                    // opened to read its allocation size.
                    if (useGetFileInformationByHandleEx)
                    {
                        using SafeFileHandle safeFileHandle = GetFileHandle(nativeFile.FullPath);
                        long sizeOnDisk = 0;
                        NativeMethods.FILE_STANDARD_INFO fileProperties = default;
                        if (NativeMethods.GetFileInformationByHandleEx(safeFileHandle.DangerousGetHandle(), NativeMethods.FILE_INFO_BY_HANDLE_CLASS.FileStandardInfo, out fileProperties, (uint)Marshal.SizeOf(fileProperties)))
                        {
                            // An allocation below one cluster counts as 0, and if the query fails
                            // the logical size is rounded up instead.
                            sizeOnDisk = fileProperties.AllocationSize.ToInt64() < clusterSize ? 0 : fileProperties.AllocationSize.ToInt64();
                        } else
                        {
                            sizeOnDisk = nativeFile.Size;
                            sizeOnDisk = (sizeOnDisk + clusterSize - 1) / clusterSize * clusterSize;
                        }
                        return sizeOnDisk;
                    }

                    return 0;
                }
                // Example: a 10000-byte file on 4096-byte clusters gives (10000 + 4095) / 4096 ×
                // 4096 = 12288.
                return (nativeFile.Size + clusterSize - 1) / clusterSize * clusterSize;
            }
            catch
            {
                throw;
            }
        }

        // method returns handle of opened file
        // IntPtr is .net safe equivalent for (void *) and C style handles in general
        private static SafeFileHandle GetFileHandle(string path)
        {
            // Read access with backup semantics allows directories as well as files to be opened;
            // the caller owns the handle and must dispose it.
            return NativeMethods.CreateFile(path, NativeMethods.EFileAccess.FILE_GENERIC_READ, NativeMethods.EFileShare.Read, IntPtr.Zero, NativeMethods.ECreationDisposition.OpenExisting, NativeMethods.EFileAttributes.BackupSemantics, IntPtr.Zero);
        }
    }
}
