using MelsaRa.DiskStat.LibEngine.Configuration;
using MelsaRa.DiskStat.LibEngine.DataStructures;
using MelsaRa.DiskStat.LibEngine.Engine;

using System;
using System.IO;
using System.Reflection;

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
        // The filter options select a stored category by its index in the list.
        var categories = AppConfig.UserSettings.FileCategories;
        Assert.Equal(CategoryType.Video, categories.GetItem(categories.GetIndex(new FileCategory(CategoryType.Video))).Category);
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
    [InlineData(@"C:\Users\bob\Documents\ntuser.txt", false)]
    [InlineData("", false)]
    public void DefaultExclusions_MatchWildcardsIgnoringCase(string path, bool expected)
        => Assert.Equal(expected, AppConfig.GetDefaultExcludedFolders().Exists(path));

    [Fact]
    public void AddedFolders_CoverTheirContentsButNotSiblings()
    {
        // Added as ExcludedFoldersControl adds a chosen folder.
        var folder = Path.Combine(Path.GetTempPath(), "Data");
        var excluded = new ExcludedFileObjectCollection { Path.Combine(folder, "*") };

        Assert.True(excluded.Exists(Path.Combine(folder, "Sub", "a.txt")));
        Assert.False(excluded.Exists(Path.Combine(folder + "2", "a.txt")));
    }

    [Fact]
    public void CloudFolders_CoverTheirContentsAndAreExcludedOnlyWithIsExcluded()
    {
        // No OneDrive account is registered here, so the folder goes into the list as the
        // constructor puts each account's folder there.
        var folder = Path.Combine(Path.GetTempPath(), "OneDrive");
        var cloud = new CloudFolders();
        var list = (FolderCollection)typeof(CloudFolders).GetField("CloudFolderList", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(cloud)!;
        list.Add(Path.Combine(folder, "*"));
        var file = Path.Combine(folder, "a.txt");

        Assert.True(cloud.IsCloudObject(Path.Combine(folder, "Sub"), true));
        Assert.True(cloud.IsCloudObject(file, false));
        Assert.False(cloud.IsCloudObject(folder + "2", true));
        Assert.False(cloud.IsCloudObjectExcluded(file, false));
        cloud.IsExcluded = true;
        Assert.True(cloud.IsCloudObjectExcluded(file, false));
    }
}
