/*
 * Tests the AppConfig cycle of creating, loading and saving a config file placed beside the
 * binary, along with the analysis-file history, updating a setting by name and recording update
 * checks. The constructor resets Settings and writes an empty config file. Dispose deletes that
 * file and resets Settings again, so each test starts from an unreadable config. Every AppConfig
 * test class joins the same non-parallel collection.
 */
using MelsaRa.DiskStat.LibEngine.Configuration;
using MelsaRa.DiskStat.LibEngine.DataStructures;
using MelsaRa.Shared.Lib.Base.Config;

using System;
using System.IO;
using System.Linq;

using Xunit;

namespace MelsaRa.DiskStat.Tests;

/// <summary>
/// AppConfig is static: every test class that reads or changes it runs in this collection, one
/// test at a time.
/// </summary>
[CollectionDefinition(Name, DisableParallelization = true)]
public class AppConfigCollection
{
    /// <summary>
    /// The [Collection] attributes refer to this string. Classes that give the same name share the
    /// collection and never run concurrently.
    /// </summary>
    public const string Name = "AppConfig";
}

[Collection(AppConfigCollection.Name)]
public class SettingsTests : IDisposable
{
    // A config file beside the binary takes precedence over LocalAppData, so the tests create one
    // there first and never write into the user's profile.
    private static readonly string ConfigFile = Path.Combine(AppConfig.StartupPath, "QuariRel.cfg");

    public SettingsTests()
    {
        AppConfig.Settings = new Settings();
        // An empty file cannot be read as settings, so Load returns false, but its presence makes
        // ConfigFullPathFilename point to it.
        File.WriteAllText(ConfigFile, "");
    }

    public void Dispose()
    {
        // The file is removed before Settings is reset, so no test leaves a config beside the
        // binary.
        File.Delete(ConfigFile);
        AppConfig.Settings = new Settings();
    }

    [Fact]
    public void Init_ReplacesAnUnreadableConfigWithDefaults()
    {
        Assert.Equal(ConfigFile, AppConfig.ConfigFullPathFilename);
        Assert.False(AppConfig.Load());

        // Init sees that the load failed and writes default settings, including the excluded
        // folders and file categories checked below.
        Assert.True(AppConfig.Init());

        var text = File.ReadAllText(ConfigFile);
        Assert.Contains(@"?:\$Recycle.bin\*", text);
        Assert.Contains("<FileCategories>", text);
        // Settings is cleared before Load, so the asserted values must come from the file and not
        // from memory.
        AppConfig.Settings = new Settings();
        Assert.True(AppConfig.Load());
        Assert.Equal(AppConfig.GetDefaultExcludedFolders(), AppConfig.UserSettings.ExcludedFileObjects);
        Assert.Equal(AppConfig.GetDefaultFileCategories().Select(p => p.Category), AppConfig.UserSettings.FileCategories.Select(p => p.Category));
        // A readable config is kept as it is.
        Assert.True(AppConfig.Init());
        Assert.Equal(text, File.ReadAllText(ConfigFile));
    }

    [Fact]
    public void Load_GivesDefaultsOnlyToMissingSections()
    {
        // The file names a language and an empty ExcludedFileObjects section but has no
        // FileCategories section.
        File.WriteAllText(ConfigFile,
            "<?xml version=\"1.0\"?><Settings><UserSettings><Language>de</Language><ExcludedFileObjects /></UserSettings></Settings>");

        Assert.True(AppConfig.Load());

        Assert.Equal("de-DE", AppConfig.LanguageCulture);
        // A section that is present but empty stays empty, while the missing FileCategories
        // section receives the default categories.
        Assert.Empty(AppConfig.UserSettings.ExcludedFileObjects);
        Assert.Equal(AppConfig.GetDefaultFileCategories().Select(p => p.Category), AppConfig.UserSettings.FileCategories.Select(p => p.Category));
    }

    [Fact]
    public void SaveAndLoad_KeepAnalysisFilesOnceAndUserOptions()
    {
        // The same path is added twice and only one copy is kept. The removed path disappears from
        // the list.
        AppConfig.AddNewAnalysisPath("/data/c.oods");
        AppConfig.AddNewAnalysisPath("/data/c.oods");
        AppConfig.AddNewAnalysisPath("/data/d.oods");
        AppConfig.RemoveAnalysisPath("/data/d.oods");
        AppConfig.UserSettings.CloudFolders.IsExcluded = true;
        AppConfig.UserSettings.MaxFiltersCount = 3;

        // Saving, clearing Settings and loading again proves the values survive a round trip
        // through the file.
        Assert.True(AppConfig.Save());
        AppConfig.Settings = new Settings();
        Assert.True(AppConfig.Load());

        Assert.Equal(new[] { "/data/c.oods" }, AppConfig.Settings.AnalysisFiles);
        Assert.True(AppConfig.UserSettings.CloudFolders.IsExcluded);
        Assert.Equal(3, AppConfig.UserSettings.MaxFiltersCount);
    }

    [Fact]
    public void UpdateSetting_SetsAnExistingPropertyByName()
    {
        var userSettings = AppConfig.UserSettings;
        userSettings.ShowRemovableDrives = false;

        // UpdateSetting returns true only when it changes the value. Repeating the same value, or
        // giving a property name that does not exist, returns false.
        Assert.True(AppConfig.UpdateSetting(true, userSettings, nameof(UserSettings.ShowRemovableDrives)));
        Assert.True(userSettings.ShowRemovableDrives);
        Assert.False(AppConfig.UpdateSetting(true, userSettings, nameof(UserSettings.ShowRemovableDrives)));
        Assert.False(AppConfig.UpdateSetting(true, userSettings, "NoSuchSetting"));
    }

    [Fact]
    public void DoCheckUpdate_RecordsAndSavesTheResult()
    {
        var updateCheck = AppConfig.Settings.UpdateCheck;
        // With online checking off, the result stays false and nothing is saved, so the file
        // remains empty.
        updateCheck.DoCheckOnline = false;
        AppConfig.DoCheckUpdate(true);
        Assert.False(updateCheck.IsUpdateAvailable);
        Assert.Equal("", File.ReadAllText(ConfigFile));

        updateCheck.DoCheckOnline = true;
        // With online checking on, the check records the result, stores Product.Version in
        // VersionChecked and saves the file.
        AppConfig.DoCheckUpdate(true);
        Assert.True(updateCheck.IsUpdateAvailable);
        Assert.Equal(Product.Version, updateCheck.VersionChecked);
        Assert.Contains("<IsUpdateAvailable>true</IsUpdateAvailable>", File.ReadAllText(ConfigFile));

        // A recommendation recorded for an older version is dropped once the program is newer.
        updateCheck.VersionChecked = new Version(0, 1);
        AppConfig.DoCheckUpdate(true);
        Assert.False(updateCheck.IsUpdateAvailable);
        // VersionChecked is brought up to the current version again.
        Assert.Equal(Product.Version, updateCheck.VersionChecked);
    }
}
