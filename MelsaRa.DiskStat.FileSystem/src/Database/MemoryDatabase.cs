/*
 * Loads one volume's whole SQLite catalog into memory, so folders are found by path and their
 * children by position without further queries. ReadToMemory must run first. It groups every file
 * row under its folder id, then walks the folder tree, mapping each folder path to its id and
 * appending each subfolder to its parent's list. Because files load first, each list holds a
 * folder's files followed by its subfolders, and ReadFile's index walks them in that order.
 */
using MelsaRa.DiskStat.FileSystem.Abstraction;
using MelsaRa.DiskStat.FileSystem.Abstraction.System;
using MelsaRa.Shared.Lib.Base.FileEx;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using static MelsaRa.Shared.Lib.Base.Logging.Internals;

namespace MelsaRa.DiskStat.FileSystem.Database
{
    public class MemoryDatabase : DatabaseBase
    {
        private AbstractVolume Volume;
        /// <summary>
        /// Keys are the trimmed volume name plus the query's path, so C: plus \Users gives
        /// C:\Users. The default comparer makes lookups case-sensitive.
        /// </summary>
        private ConcurrentDictionary<string, long> FoldernameToID = new();
        private ConcurrentDictionary<long, List<VirtualFile>> FolderIDtoVirtualFiles = new();

        public MemoryDatabase(AbstractVolume abstractVolume) : base(abstractVolume.DatabasePath)
        {
            Volume = abstractVolume;
        }

        public void ReadToMemory()
        {
            ReadAllFiles();

            ReadAllFolders(Volume.Name);
        }

        /// <summary>
        /// Returns -1 for an empty path or one that is not loaded. A trailing separator is trimmed
        /// first, so C:\Users\ and C:\Users hit the same key.
        /// </summary>
        public long ReadFolderID(string fullPath)
        {
            if (!string.IsNullOrEmpty(fullPath))
            {
                var folderName = FileOps.RemoveLastDirectorySeperator(fullPath);
                if (folderName != null && FoldernameToID.TryGetValue(folderName, out long value))
                    return value;
            }
            return -1;
        }

        /// <summary>
        /// Only the upper bound is tested, so index must be non-negative. An unknown folder id or
        /// an index past the end gives null.
        /// </summary>
        public VirtualFile? ReadFile(long folderID, int index)
        {
            if (FolderIDtoVirtualFiles.TryGetValue(folderID, out var virtualFiles))
                if (virtualFiles != null && index < virtualFiles.Count)
                    return virtualFiles[index];
            return null;
        }

        private void ReadAllFolders(string volume)
        {
            var cleanedVolume = FileOps.RemoveLastDirectorySeperator(volume);
            if (cleanedVolume == null)
                return;

            // The volume root is pinned to folder id 1, matching the query's seed row.
            _ = FoldernameToID.TryAdd(cleanedVolume, 1);

            if (Connection == null)
                return;

            using var command = Connection.CreateCommand();

            // The seed ('', 1, 0, ...) starts under folder 1, so its children get paths like
            // \Users. The seed's own empty path maps back to the volume key already added, and no
            // row for id 1 itself is emitted.
            command.CommandText = @"WITH RECURSIVE getpath(folderName, folderID, parentfolderID, name, createtime, lastwritetime, fileattributes) AS(VALUES('', 1, 0, '', null, null, 0) UNION ALL SELECT printf('%s\%s', folderName, folder.name), folder.id, folder.parentfolderid, folder.name, folder.createtime, folder.lastwritetime, folder.fileattributes FROM folder as folder JOIN getpath ON folder.parentfolderid = getpath.folderID ) SELECT folderName, folderID, parentfolderID, name, createtime, lastwritetime, fileattributes FROM getpath;";

            using var reader = command.ExecuteReader();

            while (reader.Read())
            {
                var folderID = SafeGetLong(reader, "folderID");
                var folderName = SafeGetString(reader, "folderName");

                _ = FoldernameToID.TryAdd(cleanedVolume + folderName, folderID);

                var parentFolderID = SafeGetLong(reader, "parentfolderID");

                // Only the seed row has parent id 0, so it is never listed as a child.
                if (parentFolderID > 0)
                {
                    var virtualFile = new VirtualFile
                    {
                        Name = SafeGetString(reader, "name"),
                        CreationTime = SafeGetDateTime(reader, "createtime"),
                        LastWriteTime = SafeGetDateTime(reader, "lastwritetime"),
                        FileAttributes = (FileAttributes)SafeGetLong(reader, "fileattributes"),
                    };

                    // A folder with no files gets its list created here.
                    if (FolderIDtoVirtualFiles.TryGetValue(parentFolderID, out var fileList))
                    {
                        fileList?.Add(virtualFile);
                    }
                    else
                    {
                        FolderIDtoVirtualFiles[parentFolderID] = new()
                        {
                            virtualFile
                        };
                    }
                }
            }
        }

        private void ReadAllFiles()
        {
            if (Connection == null)
                return;
            using var command = Connection.CreateCommand();

            command.CommandText = "SELECT * FROM file;";

            using var reader = command.ExecuteReader();

            while (reader.Read())
            {
                var virtualFile = new VirtualFile
                {
                    Name = SafeGetString(reader, "name"),
                    CreationTime = SafeGetDateTime(reader, "createtime"),
                    LastWriteTime = SafeGetDateTime(reader, "lastwritetime"),
                    Size = SafeGetLong(reader, "size"),
                    SizeOnDisk = SafeGetLong(reader, "sizeondisk"),
                    FileAttributes = (FileAttributes)SafeGetLong(reader, "fileattributes"),
                };

                var folderID = SafeGetLong(reader, "folderid");

                if (FolderIDtoVirtualFiles.TryGetValue(folderID, out var fileList))
                {
                    fileList?.Add(virtualFile);
                }
                else
                {
                    FolderIDtoVirtualFiles[folderID] = new()
                    {
                        virtualFile
                    };
                }
            }
        }

        /// <summary>
        /// Clears both maps on explicit disposal, then lets the base class finish disposing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (Disposed)
                return;

            if (disposing)
            {
                FoldernameToID.Clear();
                FolderIDtoVirtualFiles.Clear();
            }

            base.Dispose(disposing);
        }
    }
}
