using MelsaRa.DiskStat.LibEngine.DataStructures;
using MelsaRa.DiskStat.LibEngine.Engine;
using MelsaRa.Shared.Lib.Base.Logging;

using System;
using System.Xml.Serialization;

namespace MelsaRa.DiskStat.LibEngine.Configuration
{
    /// <summary>
    /// The user's options, saved as part of Settings. Exclusions and categories start empty:
    /// AppConfig fills in the defaults when the config file has none.
    /// </summary>
    [Serializable]
    public class UserSettings
    {
        /// <summary>
        /// Values follow the order of the view mode combo in the settings dialog.
        /// </summary>
        public enum AppViewModeEnum
        {
            system,
            light,
            dark,
        }

        public AppViewModeEnum AppViewMode { get; set; } = AppViewModeEnum.system;
        /// <summary>
        /// "en", "fr", "de", or empty for the system language.
        /// </summary>
        public string Language { get; set; } = string.Empty;
        public bool ShowNavigationPane { get; set; } = true;
        public bool ShowToolbar { get; set; } = true;
        public bool ShowRemovableDrives { get; set; } = true;
        public bool HideDrivesNotReady { get; set; }
        public bool ShowPercentageOfUsedSpaceRelativeToParent { get; set; } = true;
        public bool ShowCategoriesWithFileTypes { get; set; } = true;
        public bool AskBeforeDeletion { get; set; } = true;
        public bool LoadedDrivesEnabled { get; set; } = true;
        public bool LoadedDrivesAutomaticLoadEnabled { get; set; }
        public bool LoadedDrivesAutomaticSaveEnabled { get; set; }
        [XmlIgnore]
        public bool LoadVirtualDrivesByUser { get; set; }
        public bool LogEnabled { get; set; }
        public LogLevel LogLevel { get; set; } = LogLevel.Info;
        /// <summary>
        /// 1 MB, one of the sizes the settings dialog offers.
        /// </summary>
        public long MinimumFileSizeForDuplicateCheckInBytes { get; set; } = 1024 * 1024;
        public int MaxDaysToExtrapolateStorageUsage { get; set; } = 365;
        public int MaxFiltersCount { get; set; } = 10;
        public ExcludedFileObjectCollection ExcludedFileObjects { get; set; } = new ExcludedFileObjectCollection();
        public FileCategoryCollection FileCategories { get; set; } = new FileCategoryCollection();
        public CloudFolders CloudFolders { get; set; } = new CloudFolders();
        public TreeMapSettings TreeMapSettings { get; set; } = new TreeMapSettings();

        /// <summary>
        /// Copy for the settings dialog: the exclusion and category lists and the cloud folder
        /// option are copied, so editing them in the copy leaves this object unchanged. The
        /// category objects and the tree map settings are shared.
        /// </summary>
        public object Clone()
        {
            var clone = (UserSettings)MemberwiseClone();
            clone.ExcludedFileObjects = new ExcludedFileObjectCollection();
            clone.ExcludedFileObjects.AddRange(ExcludedFileObjects);
            clone.FileCategories = new FileCategoryCollection();
            clone.FileCategories.AddRange(FileCategories);
            clone.CloudFolders = new CloudFolders { IsExcluded = CloudFolders.IsExcluded };
            return clone;
        }
    }
}
