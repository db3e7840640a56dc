using MelsaRa.DiskStat.FileSystem;
using MelsaRa.DiskStat.FileSystem.Database;
using MelsaRa.Shared.Lib.Base.FileEx;

using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;

using Xunit;

namespace MelsaRa.DiskStat.Tests;

// FileDatabase.ReadFolder and FindOneFile join paths with a fixed '\' in SQL and then look them up
// with this system's separator, so they run on Windows only. For a volume named like "C:\" the '\'
// joins of MemoryDatabase are only strings and run here.
public class DatabaseTests : IDisposable
{
    private readonly string Folder = Directory.CreateTempSubdirectory("diskstat-").FullName;

    public void Dispose() => Directory.Delete(Folder, true);

    /// <summary>
    /// Saves the volume, by default the drive holding the temp folder, with \Docs\Sub\a.txt below
    /// it.
    /// </summary>
    private (string path, AbstractVolume volume) SaveAnalysis(string name, AbstractVolume? volume = null)
    {
        var path = Path.Combine(Folder, name);
        volume ??= new AbstractVolume(null, new NativeDrive(new DriveInfo(Path.GetPathRoot(Folder)!))) { DateCreated = new DateTime(2024, 5, 6, 7, 8, 9) };
        var docs = new AbstractFile(AbstractObjectType.Folder, volume) { Name = "Docs", FileAttributes = FileAttributes.Directory };
        var sub = new AbstractFile(AbstractObjectType.Folder, docs) { Name = "Sub", FileAttributes = FileAttributes.Directory };
        var file = new AbstractFile(AbstractObjectType.File, sub) { Name = "a.txt", Size = 1234, SizeOnDisk = 4096 };

        using var database = new FileDatabase(path);
        database.BeginTransaction();
        database.InsertVolume(volume);
        Assert.Equal(1, database.InsertFolder(volume));
        var docsID = database.InsertFolder(docs);
        Assert.Equal(docsID, database.InsertFolder(docs));
        database.InsertFile(file, sub);
        Assert.True(database.Commit());
        return (path, volume);
    }

    [Fact]
    public void FileDatabase_StoresVolumeFolderChainAndFiles()
    {
        var (path, volume) = SaveAnalysis("a.oods");

        using (var database = new FileDatabase(path))
        {
            var stored = Assert.Single(database.FindVolumes());
            Assert.Equal(volume.Name, stored.Name);
            Assert.Equal(volume.DriveType, stored.DriveType);
            Assert.Equal(volume.TotalSize, stored.TotalSize);
            Assert.Equal(volume.DateCreated, stored.DateCreated);
        }

        using var connection = new SQLiteConnection($"Data Source={path}");
        connection.Open();
        using var command = connection.CreateCommand();
        command.CommandText = "SELECT id, parentfolderid, name FROM folder ORDER BY id;";
        var folders = new List<string>();
        using (var reader = command.ExecuteReader())
            while (reader.Read())
                folders.Add($"{reader.GetInt64(0)}:{reader.GetInt64(1)}:{reader.GetString(2)}");
        // The volume is the root row with id 1; each folder points at its parent.
        Assert.Equal(new[] { $"1:0:{volume.Name.TrimEnd('\\', '/')}", "2:1:Docs", "3:2:Sub" }, folders);

        command.CommandText = "SELECT folderid, name, size, sizeondisk FROM file;";
        using var files = command.ExecuteReader();
        Assert.True(files.Read());
        Assert.Equal((3L, "a.txt", 1234L, 4096L), (files.GetInt64(0), files.GetString(1), files.GetInt64(2), files.GetInt64(3)));
        Assert.False(files.Read());
    }

    [Fact]
    public void LoadedAnalysis_ReadsFoldersAndFilesBackFromTheVolumeRoot()
    {
        var (path, _) = SaveAnalysis("c.oods", new AbstractVolume(null, new VirtualDrive { Name = @"C:\" }));

        var drive = VirtualDrives.LoadOneDrive(path);
        using var database = new MemoryDatabase(new AbstractVolume(null, drive));
        database.ReadToMemory();

        // Walks the folders from the volume root as FileObject.ReadSavedTotals does.
        var read = new List<string>();
        var folders = new Stack<string>(new[] { FileOps.RemoveLastDirectorySeperator(drive.Name)! });
        while (folders.Count > 0)
        {
            var folder = folders.Pop();
            var folderID = database.ReadFolderID(folder);
            VirtualFile? entry;
            for (int index = 0; (entry = database.ReadFile(folderID, index)) != null; index++)
            {
                var entryPath = folder + "\\" + entry.Name;
                if (entry.IsDirectory) folders.Push(entryPath);
                read.Add($"{entryPath}:{entry.SizeOnDisk}");
            }
        }

        Assert.Equal(new[] { @"C:\Docs:0", @"C:\Docs\Sub:0", @"C:\Docs\Sub\a.txt:4096" }, read);
    }

    [Fact]
    public void InitVirtualDrives_AddsEachReadableAnalysisWithRisingIDs()
    {
        var (path, _) = SaveAnalysis("a.oods");
        var volumes = new AbstractVolumes(false, true);
        var nativeCount = volumes.Count;

        volumes.InitVirtualDrives(new List<string> { Path.Combine(Folder, "missing.oods"), path });
        volumes.InitVirtualDrives(new List<string> { path });
        volumes.InitVirtualDrives(new List<string>());

        var loaded = volumes.Skip(nativeCount).ToList();
        Assert.Equal(2, loaded.Count);
        Assert.True(volumes.HasLoadedDrives);
        Assert.All(loaded, v => Assert.True(v.IsVirtual && v.DatabasePath == path && v.IsValid));
        Assert.Equal(AbstractVolumes.MaxID, loaded[1].ID);
        Assert.Equal(loaded[0].ID + 1, loaded[1].ID);
    }

    [Fact]
    public void DatabaseFiles_ListsSavedAnalysesByName()
    {
        foreach (var name in new[] { "b.oods", "a.oods", "c.txt" })
            File.WriteAllText(Path.Combine(Folder, name), "");
        Config.DatabasePath = Folder;

        Assert.Equal(new[] { "a.oods", "b.oods" }, Config.DatabaseFiles);
    }
}
