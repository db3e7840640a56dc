using MelsaRa.DiskStat.LibEngine.Configuration;
using MelsaRa.DiskStat.LibEngine.DataStructures;
using MelsaRa.DiskStat.LibEngine.Engine;

using System;
using System.Collections.Generic;
using System.IO;

using Xunit;

using static MelsaRa.DiskStat.LibEngine.DataStructures.FileCategory;

namespace MelsaRa.DiskStat.Tests;

// GetFileCategory searches AppConfig.UserSettings.FileCategories, which is static.
[Collection(AppConfigCollection.Name)]
public class CategoryTests : IDisposable
{
    public void Dispose() => AppConfig.Settings = new Settings();

    [Fact]
    public void GetFileCategory_DefaultCategoriesPutPicturesBeforeSystem()
    {
        AppConfig.UserSettings.FileCategories = AppConfig.GetDefaultFileCategories();
        var windows = Environment.GetFolderPath(Environment.SpecialFolder.Windows);

        Assert.Equal(CategoryType.Photo, FileCategoryCollection.GetFileCategory(Path.Combine(windows, "Web", "IMG_1.JPG"), ".JPG", true).Category);
        Assert.Equal(CategoryType.Music, FileCategoryCollection.GetFileCategory(Path.Combine(windows, "Media", "chord.mp3"), ".mp3", true).Category);
    }

    [Theory]
    [InlineData(@"c:\windows\notepad.exe", ".exe", true, CategoryType.System)]
    [InlineData(@"D:\Tools\tool.EXE", ".EXE", true, CategoryType.Application)]
    [InlineData(@"D:\Keep\Notes.txt", ".txt", true, CategoryType.Custom)]
    [InlineData(@"D:\Keep\Notes.txt", ".txt", false, CategoryType.File)]
    [InlineData(@"D:\Tools\readme.md", ".md", true, CategoryType.File)]
    public void GetFileCategory_FirstMatchInListOrderElseDefault(string fullname, string extension, bool isFile, CategoryType expected)
    {
        AppConfig.UserSettings.FileCategories = new FileCategoryCollection
        {
            new FileCategory(CategoryType.System) { Paths = new() { @"C:\Windows" } },
            new FileCategory(CategoryType.Application) { Extensions = new() { "exe" } },
            new FileCategory(CategoryType.Custom) { Files = new() { @"d:\keep\notes.txt" } },
        };

        Assert.Equal(expected, FileCategoryCollection.GetFileCategory(fullname, extension, isFile).Category);
    }

    [Theory]
    [InlineData(@"D:\$Recycle.Bin\S-1-5-21\$R1.txt", true)]
    [InlineData(@"C:\Users\bob\NTUSER.DAT.LOG1", true)]
    [InlineData(@"C:\Users\bob\Documents\ntuser.txt", false)]
    [InlineData("", false)]
    public void DefaultExclusions_MatchWildcardsIgnoringCase(string path, bool expected)
        => Assert.Equal(expected, AppConfig.GetDefaultExcludedFolders().Exists(path));

    [Fact]
    public void AddedFolders_CoverTheirContentsButNotSiblings()
    {
        var folder = Path.Combine(Path.GetTempPath(), "Data");
        var excluded = new ExcludedFileObjectCollection();
        var folders = new FolderCollection();
        excluded.AddFolderRange(new List<string> { folder });
        folders.AddFolderRange(new List<string> { folder });

        foreach (var exists in new Func<string, bool>[] { excluded.Exists, folders.Exists })
        {
            Assert.True(exists(Path.Combine(folder, "Sub", "a.txt")));
            Assert.False(exists(Path.Combine(folder + "2", "a.txt")));
        }
    }

    [Fact]
    public void CloudFolders_WithoutOneDriveAccountsNothingIsCloud()
    {
        // No OneDrive account can be registered here, so the constructor must come back with an
        // empty list instead of failing.
        var cloud = new CloudFolders { IsExcluded = true };
        var folder = Path.GetTempPath();

        Assert.False(cloud.IsCloudObject(folder, true));
        Assert.False(cloud.IsCloudObjectExcluded(Path.Combine(folder, "a.txt"), false));
        Assert.False(FileCategory.IsCloudMatch(folder, true));
    }
}
