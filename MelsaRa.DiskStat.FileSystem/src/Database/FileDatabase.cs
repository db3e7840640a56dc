/*
 * Stores a scanned volume in an SQLite database and reads it back as VirtualFile and VirtualDrive
 * objects. Writing starts with InsertVolume, which creates the volume, folder and file tables.
 * InsertFolder and InsertFile then link each folder to its parent by id and each file to its
 * folder. Folder ids are cached per instance by trimmed full path, so a parent must be inserted
 * before its children to get a nonzero parent id. Reads rebuild each folder's path with a
 * recursive query that joins every folder to its parent's path, then list the rows under the
 * matching id.
 */
using MelsaRa.DiskStat.FileSystem.Abstraction;
using MelsaRa.DiskStat.FileSystem.Abstraction.System;
using MelsaRa.Shared.Lib.Base.FileEx;

using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using static MelsaRa.Shared.Lib.Base.Logging.Internals;

namespace MelsaRa.DiskStat.FileSystem.Database
{
    public class FileDatabase : DatabaseBase
    {
        /// <summary>
        /// Maps the trimmed full path of each folder this instance inserted to its row id. It
        /// starts empty, is never loaded from the database, and uses the default case-sensitive
        /// comparer.
        /// </summary>
        private Dictionary<string, long> FolderMapping = new();

        public FileDatabase(string fullPath) : base(fullPath)
        {
        }

        /// <summary>
        /// Returns null for an empty name, otherwise a stack that stays empty when the folder is
        /// not found. Subfolders are pushed before files, so popping yields the files first, in
        /// reverse query order, and then the subfolders.
        /// </summary>
        public Stack<VirtualFile>? ReadFolder(string folderName)
        {
            if (string.IsNullOrEmpty(folderName))
                return null;

            var virtualFileList = new Stack<VirtualFile>();

            var folderID = ReadFolderID(folderName);
            if (folderID > 0)
            {
                ReadFolders(ref virtualFileList, folderID);
                ReadFiles(ref virtualFileList, folderID);
            }

            return virtualFileList;
        }

        /// <summary>
        /// Returns -1 with no connection or no matching path. It returns 1 when the trimmed name is
        /// empty, because 1 is the id SQLite gives the first row of an empty folder table.
        /// </summary>
        private long ReadFolderID(string folderName)
        {
            if (Connection == null)
                return -1;

            using var command = Connection.CreateCommand();

            var cleanedFolderName = FileOps.RemoveLastDirectorySeperator(folderName);
            if (cleanedFolderName?.Length > 0)
            {
                // The recursive query builds paths as a backslash plus each name from the
                // top-level folder down, so the key needs the same leading separator. Example:
                // C:\Users\ trims to C:\Users and becomes \C:\Users, which matches a top-level row
                // named C: that has a child named Users.
                cleanedFolderName = $"{Path.DirectorySeparatorChar}{cleanedFolderName}";

                // The seed row ('', 0) starts at parent id 0, where top-level folders hang, and
                // each step appends a backslash and the child's name; the parentfolderid index
                // serves this join.
                command.CommandText = @"WITH RECURSIVE getpath(folderName, folderID) AS(VALUES('', 0) UNION ALL SELECT printf('%s\%s', folderName, folder.name), folder.id FROM folder as folder JOIN getpath ON folder.parentfolderid = getpath.folderID ) SELECT folderName, folderID FROM getpath WHERE folderName = @folderName;";
                command.Parameters.AddWithValue("@folderName", cleanedFolderName);

                using var reader = command.ExecuteReader();

                // Only the first matching row is used.
                while (reader.Read())
                {
                    return SafeGetLong(reader, "folderID");
                }

                return -1;
            }

            return 1;
        }

        /// <summary>
        /// Pushes one entry per direct subfolder. Size and SizeOnDisk keep their defaults because
        /// folder rows have no such columns.
        /// </summary>
        private void ReadFolders(ref Stack<VirtualFile> virtualFileList, long folderID)
        {
            if (Connection == null)
                return;

            using var command = Connection.CreateCommand();

            command.CommandText = "SELECT * FROM folder WHERE parentfolderID = @folderID;";
            command.Parameters.AddWithValue("@folderID", folderID);

            using var reader = command.ExecuteReader();

            while (reader.Read())
            {
                var virtualFile = new VirtualFile
                {
                    Name = SafeGetString(reader, "name"),
                    CreationTime = SafeGetDateTime(reader, "createtime"),
                    LastWriteTime = SafeGetDateTime(reader, "lastwritetime"),
                    FileAttributes = (FileAttributes)SafeGetLong(reader, "fileattributes"),
                };
                virtualFileList.Push(virtualFile);
            }
        }

        /// <summary>
        /// Pushes one entry per file row whose folderid is the given id, with sizes as stored.
        /// </summary>
        private void ReadFiles(ref Stack<VirtualFile> virtualFileList, long folderID)
        {
            if (Connection == null)
                return;

            using var command = Connection.CreateCommand();

            command.CommandText = "SELECT * FROM file WHERE folderID = @folderID;";
            command.Parameters.AddWithValue("@folderID", folderID);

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
                virtualFileList.Push(virtualFile);
            }
        }

        /// <summary>
        /// Returns null for an empty path, for a path whose directory part GetDirectoryName gives
        /// as null, when there is no connection, or when the directory is not stored. Otherwise it
        /// returns ReadOneFile's result for the first matching folder.
        /// </summary>
        public VirtualFile? FindOneFile(string fullPath)
        {
            if (string.IsNullOrEmpty(fullPath))
                return null;

            var folderName = Path.GetDirectoryName(fullPath);
            if (Connection == null || folderName == null)
                return null;

            using var command = Connection.CreateCommand();

            command.CommandText = @"WITH RECURSIVE getpath(folderName, folderID) AS(VALUES('', 0) UNION ALL SELECT printf('%s\%s', folderName, folder.name), folder.id FROM folder as folder JOIN getpath ON folder.parentfolderid = getpath.folderID ) SELECT folderName, folderID FROM getpath WHERE folderName = @folderName;";
            // As in ReadFolderID, the directory part loses a trailing separator and gets the leading
            // one that the query's "\a\b" paths start with.
            command.Parameters.AddWithValue("@folderName", $"{Path.DirectorySeparatorChar}{FileOps.RemoveLastDirectorySeperator(folderName)}");

            using var reader = command.ExecuteReader();

            while (reader.Read())
            {
                var folderID = SafeGetLong(reader, "folderID");
                var fileName = Path.GetFileName(fullPath);

                return ReadOneFile(folderID, fileName);
            }

            return null;
        }

        /// <summary>
        /// The name column is declared COLLATE NOCASE, so this match ignores case. Only the first
        /// row is read, and null comes back when no row matches.
        /// </summary>
        private VirtualFile? ReadOneFile(long folderID, string name)
        {
            VirtualFile? virtualFile = null;

            if (Connection == null)
                return virtualFile;

            using var command = Connection.CreateCommand();

            command.CommandText = "SELECT * FROM file WHERE folderID = @folderID AND name = @name;";
            command.Parameters.AddWithValue("@folderID", folderID);
            command.Parameters.AddWithValue("@name", name);

            using var reader = command.ExecuteReader();

            if (reader.Read())
            {
                virtualFile = new VirtualFile
                {
                    Name = SafeGetString(reader, "name"),
                    CreationTime = SafeGetDateTime(reader, "createtime"),
                    LastWriteTime = SafeGetDateTime(reader, "lastwritetime"),
                    Size = SafeGetLong(reader, "size"),
                    SizeOnDisk = SafeGetLong(reader, "sizeondisk"),
                    FileAttributes = (FileAttributes)SafeGetLong(reader, "fileattributes"),
                };
            }

            return virtualFile;
        }

        /// <summary>
        /// Returns an empty list without a connection. The isready and date_lastmodified columns
        /// are not read into VirtualDrive.
        /// </summary>
        public List<VirtualDrive> FindVolumes()
        {
            Log?.Debug(nameof(FindVolumes));

            var volumes = new List<VirtualDrive>();

            if (Connection == null)
                return volumes;

            using var command = Connection.CreateCommand();

            command.CommandText = "SELECT * FROM volume;";
            command.CommandType = System.Data.CommandType.Text;

            using var reader = command.ExecuteReader();

            while (reader.Read())
            {
                var volume = new VirtualDrive
                {
                    Name = SafeGetString(reader, "name"),
                    VolumeLabel = SafeGetString(reader, "volumelabel"),
                    TotalSize = SafeGetLong(reader, "totalsize"),
                    AvailableFreeSpace = SafeGetLong(reader, "availablefreespace"),
                    DriveType = (DriveType)SafeGetLong(reader, "drivetype"),
                    NetworkShare = SafeGetString(reader, "networkshare"),
                    NetworkPath = SafeGetString(reader, "networkpath"),
                    SerialNo = SafeGetString(reader, "serialno"),
                    MachineName = SafeGetString(reader, "machinename"),
                    DateCreated = SafeGetDateTime(reader, "date_created"),
                };
                volumes.Add(volume);
            }

            return volumes;
        }

        /// <summary>
        /// IF NOT EXISTS makes the call repeatable, so InsertVolume can run it on every insert.
        /// </summary>
        private void CreateVolumeTable()
        {
            if (Connection == null)
                return;

            using var command = Connection.CreateCommand();

            command.CommandText = @"CREATE TABLE IF NOT EXISTS volume(id INTEGER PRIMARY KEY, name TEXT COLLATE NOCASE, volumelabel TEXT COLLATE NOCASE, serialno TEXT COLLATE NOCASE, machinename TEXT COLLATE NOCASE, date_created DATETIME, date_lastmodified DATETIME, drivetype INTEGER, isready INTEGER, totalsize INTEGER, availablefreespace INTEGER, networkshare TEXT COLLATE NOCASE, networkpath TEXT COLLATE NOCASE );";

            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Creates the folder and file tables and the parentfolderid index that the path query and
        /// ReadFolders join on. Every statement uses IF NOT EXISTS.
        /// </summary>
        private void CreateFolderAndFilesTables()
        {
            if (Connection == null)
                return;

            using var command = Connection.CreateCommand();

            command.CommandText = @"CREATE TABLE IF NOT EXISTS folder(id INTEGER PRIMARY KEY, parentfolderid INTEGER NOT NULL,name TEXT COLLATE NOCASE, createtime DATETIME, lastwritetime DATETIME, fileattributes INTEGER );";
            command.ExecuteNonQuery();

            command.CommandText = @"CREATE INDEX IF NOT EXISTS folder_parentfolderid ON folder(parentfolderid);";
            command.ExecuteNonQuery();

            command.CommandText = @"CREATE TABLE IF NOT EXISTS file(id INTEGER PRIMARY KEY, folderid INTEGER NOT NULL,name TEXT COLLATE NOCASE, createtime DATETIME, lastwritetime DATETIME, size INTEGER, sizeondisk INTEGER, fileattributes INTEGER, FOREIGN KEY (folderid) REFERENCES folder (id));";
            command.ExecuteNonQuery();

            // Pending work is committed first, and a new transaction is begun only when Commit
            // returns true, so later inserts run inside it.
            if (Commit())
            {
                BeginTransaction();
            }
        }

        /// <summary>
        /// Makes sure the schema exists before writing the volume row. The id from RETURNING is not
        /// read, because the command runs as a non-query.
        /// </summary>
        public void InsertVolume(AbstractVolume volume)
        {
            if (Connection == null || volume == null)
                return;

            CreateVolumeTable();
            CreateFolderAndFilesTables();

            using var command = Connection.CreateCommand();

            command.CommandText = "INSERT INTO volume (name, volumelabel, serialno, machinename, drivetype, isready, totalsize, availablefreespace, networkshare, networkpath, date_created) VALUES (@name, @volumelabel, @serialno, @machinename, @drivetype, @isready, @totalsize, @availablefreespace, @networkshare, @networkpath, @date_created) RETURNING id";
            command.Parameters.AddWithValue("@name", volume.Name);
            command.Parameters.AddWithValue("@volumelabel", volume.VolumeLabel);
            command.Parameters.AddWithValue("@serialno", volume.SerialNo);
            command.Parameters.AddWithValue("@machinename", volume.MachineName);
            command.Parameters.AddWithValue("@drivetype", volume.DriveType);
            command.Parameters.AddWithValue("@isready", volume.IsReady);
            command.Parameters.AddWithValue("@totalsize", volume.TotalSize);
            command.Parameters.AddWithValue("@availablefreespace", volume.AvailableFreeSpace);
            command.Parameters.AddWithValue("@networkshare", volume.NetworkShare);
            command.Parameters.AddWithValue("@networkpath", volume.NetworkPath);
            command.Parameters.AddWithValue("@date_created", volume.DateCreated);

            _ = command.ExecuteNonQuery();
        }

        /// <summary>
        /// The parent folder's id comes from the cache or from a fresh insert. The file row is
        /// written only when that id is positive; otherwise the file is skipped without notice.
        /// </summary>
        public void InsertFile(AbstractFile file, AbstractObject parent)
        {
            if (Connection == null)
                return;

            if (file == null || parent == null)
                return;

            using var command = Connection.CreateCommand();

            var folderID = InsertFolder(parent);
            if (folderID > 0)
            {
                command.CommandText = "INSERT INTO file (folderid, name, createtime, lastwritetime, size, sizeondisk, fileattributes) VALUES (@folderid, @name, @createtime, @lastwritetime, @size, @sizeondisk, @fileattributes) RETURNING id";
                command.Parameters.AddWithValue("@folderid", folderID);
                command.Parameters.AddWithValue("@name", file.Name);
                command.Parameters.AddWithValue("@createtime", file.CreationTime);
                command.Parameters.AddWithValue("@lastwritetime", file.LastWriteTime);
                command.Parameters.AddWithValue("@size", file.Size);
                command.Parameters.AddWithValue("@sizeondisk", file.SizeOnDisk);
                command.Parameters.AddWithValue("@fileattributes", file.FileAttributes);

                _ = command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns the cached id when the trimmed path was seen before. Otherwise it inserts a row
        /// under the parent's cached id, or under 0 when the parent is not cached, which makes it a
        /// top-level folder. Example: with C: cached as 1, C:\Users\ trims to C:\Users; if
        /// GetParent yields C:\, that trims to C:, so the row gets parentfolderid 1.
        /// </summary>
        public long InsertFolder(AbstractObject folder)
        {
            if (folder == null)
                return -1;

            var cleanedPath = FileOps.RemoveLastDirectorySeperator(folder.FullPath);
            if (cleanedPath == null)
                return -1;

            if (FolderMapping.ContainsKey(cleanedPath))
                return FolderMapping[cleanedPath];

            var cleanedParentPath = FileOps.RemoveLastDirectorySeperator(FileOps.GetParent(folder.FullPath));
            if (cleanedParentPath == null)
                return -1;

            long parentFolderID = 0;
            if (FolderMapping.ContainsKey(cleanedParentPath))
                parentFolderID = FolderMapping[cleanedParentPath];

            if (Connection == null)
                return -1;

            using var command = Connection.CreateCommand();

            // Folders take their times and attributes only when the object is an AbstractFile,
            // since the cast gives null otherwise. Non-folder objects store only their trimmed
            // name, or an empty string when that is null.
            if (folder != null && folder.IsFolder)
            {
                command.CommandText = "INSERT INTO folder (parentfolderid, name, createtime, lastwritetime, fileattributes) VALUES (@parentfolderid, @name, @createtime, @lastwritetime, @fileattributes) RETURNING id";
                command.Parameters.AddWithValue("@createtime", (folder as AbstractFile)?.CreationTime);
                command.Parameters.AddWithValue("@lastwritetime", (folder as AbstractFile)?.LastWriteTime);
                command.Parameters.AddWithValue("@fileattributes", (folder as AbstractFile)?.FileAttributes);
                command.Parameters.AddWithValue("@name", folder.Name);
            }
            else
            {
                command.CommandText = "INSERT INTO folder (parentfolderid, name) VALUES (@parentfolderid, @name) RETURNING id";
                command.Parameters.AddWithValue("@name", FileOps.RemoveLastDirectorySeperator(folder?.Name) ?? string.Empty);
            }

            command.Parameters.AddWithValue("@parentfolderid", parentFolderID);

            // ExecuteScalar returns the RETURNING id as a boxed long for the INTEGER column. The
            // id is cached, so this instance never inserts the same path twice.
            var newID = command.ExecuteScalar();

            if (newID != null)
            {
                FolderMapping.Add(cleanedPath, (long)newID);
                return (long)newID;
            }

            return -1;
        }
    }
}
