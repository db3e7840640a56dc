/*
 * Holds the process-wide configuration in static state: one Settings instance that Load replaces
 * with the contents of the XML config file and that Save writes back. Init is the expected first
 * call. It runs Load and, when nothing could be read, fills in the default exclusions and file
 * categories and saves them. The file location is worked out again on every access, so Save writes
 * to wherever Load would read from at that moment. Other members read and change the shared
 * Settings directly, and DoCheckUpdate saves at once when it changes the update state.
 */
using MelsaRa.DiskStat.LibEngine.DataStructures;
using MelsaRa.Shared.Lib.Base.Config;
using MelsaRa.Shared.Lib.Base.FileEx;
using static MelsaRa.Shared.Lib.Base.Logging.Internals;

using System;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;

namespace MelsaRa.DiskStat.LibEngine.Configuration
{
    public static class AppConfig
    {
        /// <summary>
        /// Fixed GUID value shared by the whole process; nothing in this class reads it.
        /// </summary>
        public static Guid SingleInstanceGuid = new Guid("AE9C7657-9553-48D3-8AC8-9F2BF3B517A5");

        /// <summary>
        /// Load replaces this whole object when a file deserializes, so a reference taken before a
        /// Load keeps pointing at the old graph. Until then it holds constructor defaults.
        /// </summary>
        public static Settings Settings { get; set; } = new Settings();
        /// <summary>
        /// Reads through the current Settings on every access, so it follows a replacement made by
        /// Load.
        /// </summary>
        public static UserSettings UserSettings { get => Settings.UserSettings; }
        public static string LoggingPath { get => StartupPath; }
        /// <summary>
        /// The log file sits in the same folder as the executable.
        /// </summary>
        public static string LoggingFilenamePath { get => Path.Combine(LoggingPath, "QuariRel.log"); }
        public static string StartupPath { get => AppDomain.CurrentDomain.BaseDirectory; }

        public static bool StartInBackground { get; set; } = false;

        /// <summary>
        /// Maps the two-letter code in UserSettings.Language to a culture name. Any other code,
        /// including null, yields an empty string.
        /// </summary>
        public static string LanguageCulture
        {
            get
            {
                switch (UserSettings.Language)
                {
                    case "en": return "en-US";
                    case "fr": return "fr-FR";
                    case "de": return "de-DE";
                    default: return "";
                }
            }
        }
        /// <summary>
        /// Serializes the whole Settings graph into the file created by LockedFile.CreateTextFile
        /// and returns true. A failure surfaces as an exception rather than as false.
        /// </summary>
        public static bool Save(bool forceSave = false)
        {
            Log?.Debug("Saving settings to {0}", ConfigFullPathFilename);

            // The path is resolved at this point, by the same rule as in Load. The writer is
            // disposed also when serializing throws, so the file is not left open.
            using var sw = LockedFile.CreateTextFile(ConfigFullPathFilename);

            // An XmlSerializer built for Settings also covers the nested types reached through its
            // public properties, such as UserSettings and the collections.
            var serializer = new XmlSerializer(typeof(Settings));

            serializer.Serialize(sw, Settings);

            // Close flushes the written XML before true is returned; the using declaration then
            // disposes the already closed writer.
            sw.Close();

            return true;
        }

        /// <summary>
        /// Duplicates are skipped by exact, case-sensitive string equality, so the same path with
        /// different casing is stored twice.
        /// </summary>
        public static void AddNewAnalysisPath(string filename)
        {
            if (!Settings.AnalysisFiles.Contains(filename))
                Settings.AnalysisFiles.Add(filename);
        }

        /// <summary>
        /// A null name, or one that is not present, is ignored. Remove deletes only the first equal
        /// entry, which is the only one when entries came through AddNewAnalysisPath.
        /// </summary>
        public static void RemoveAnalysisPath(string? filename)
        {
            if (filename != null && Settings.AnalysisFiles.Contains(filename))
                Settings.AnalysisFiles.Remove(filename);
        }

        public static bool Init()
        {
            try
            {
                bool isNewConfig = false;

                // Load user settings
                if (!Load())
                {
                    Log?.Info("Configuration file does not exist, will now be created: {0}", ConfigFullPathFilename);
                    // The defaults go into whatever Settings currently holds, which after a failed
                    // Load is normally the constructor default.
                    UserSettings.ExcludedFileObjects = GetDefaultExcludedFolders();
                    UserSettings.FileCategories = GetDefaultFileCategories();
                    isNewConfig = true;
                }

                // save only when the configuration was newly created
                return isNewConfig ? Save(forceSave: isNewConfig) : true;
            }
            catch
            {
                // Any exception, for example from writing the new file, is reported as false
                // instead of propagating.
                return false;
            }
        }

        /// <summary>
        /// Returns true only when LockedFile.WaitForFileToRead succeeds and the file deserializes.
        /// Every exception, malformed XML included, is caught and reported as false with a debug
        /// message that says the file was not found. Init treats false as a missing file, so an
        /// unreadable file is then overwritten with defaults.
        /// </summary>
        public static bool Load()
        {
            try
            {
                Log?.Debug("Loading settings from {0}", ConfigFullPathFilename);

                if (LockedFile.WaitForFileToRead(ConfigFullPathFilename))
                {
                    // FileShare.ReadWrite lets the file open even while another handle still has
                    // it open for writing.
                    using var stream = new FileStream(ConfigFullPathFilename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    var serializer = new XmlSerializer(typeof(Settings));
                    // A null result keeps the previous Settings. A successful result replaces the
                    // shared instance, so UserSettings now points into the new graph.
                    var newSettings = (Settings)serializer.Deserialize(stream);
                    if (newSettings != null) Settings = newSettings;
                    // The deserializer has consumed the stream, so it is rewound to read the same
                    // bytes again as raw text.
                    stream.Seek(0, SeekOrigin.Begin);
                    using (var sr = new StreamReader(stream))
                    {
                        // Spaces are stripped before searching for the element names, and Contains
                        // is an ordinal, case-sensitive search.
                        string SerializedString = sr.ReadToEnd().Replace(" ", "");

                        // XmlSerializer leaves a property at whatever the constructor set when its
                        // element is absent. This check spots a file without the element and puts
                        // the defaults in instead.
                        if (!SerializedString.Contains("<ExcludedFileObjects"))
                        {
                            UserSettings.ExcludedFileObjects = GetDefaultExcludedFolders();
                        }

                        if (!SerializedString.Contains("<FileCategories"))
                        {
                            UserSettings.FileCategories = GetDefaultFileCategories();
                        }
                    }
                    stream.Close();

                    return true;
                }
            }
            catch
            {
                Log?.Debug("{0} not found - no settings used.", ConfigFullPathFilename);
            }

            return false;
        }

        /// <summary>
        /// Re-evaluated on every access: a QuariRel.cfg beside the executable takes precedence over
        /// the one in LocalAppData.
        /// </summary>
        public static string ConfigFullPathFilename
        {
            get
            {
                // Each access touches the file system through FileOps.Exists. A config file
                // created beside the executable later redirects every Save and Load that follows.
                var configPath = FileOps.PathCombine(StartupPath, "QuariRel.cfg");
                return FileOps.Exists(configPath) ? configPath : FileOps.PathCombine(LocalAppDataFolder, "QuariRel.cfg");
            }
        }

        private static string LocalAppDataFolder
        {
            get
            {
                // Computed on first access only, then reused for the life of the process.
                if (_localAppDataFolder == null)
                {
                    _localAppDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    _localAppDataFolder = FileOps.PathCombine(_localAppDataFolder, $"\\{Company.CompanyName}\\{Product.Name}\\");
                    // Makes sure the path ends in a backslash; Substring(Length - 1) takes the
                    // last character.
                    if (_localAppDataFolder.Substring(_localAppDataFolder.Length - 1) != "\\")
                    {
                        _localAppDataFolder = FileOps.PathCombine(_localAppDataFolder, "\\");
                    }
                }

                return _localAppDataFolder;
            }
        }

        private static string? _localAppDataFolder = null;

        /// <summary>
        /// Sets a public property by name through reflection; returns false when no such property
        /// exists or it already holds an equal value.
        /// </summary>
        public static bool UpdateSetting(object value, object target, string propertyName)
        {
            if (target == null)
            {
                throw new ArgumentNullException(nameof(target));
            }
            if (String.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentNullException(nameof(propertyName));
            }

            // GetProperty with only a name searches public properties by exact, case-sensitive
            // name.
            PropertyInfo? prop = target.GetType().GetProperty(propertyName);
            // Static object.Equals treats two nulls as equal and otherwise calls the current
            // value's Equals, so an equal boxed value counts as unchanged. A value of an
            // incompatible type makes SetValue throw ArgumentException.
            if (prop is PropertyInfo && !Equals(prop.GetValue(target), value))
            {
                prop?.SetValue(target, value);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Records the result of an online update check in UpdateCheck and saves only when
        /// something changed. Nothing happens when DoCheckOnline is off.
        /// </summary>
        public static void DoCheckUpdate(bool isUpdateAvailable)
        {
            if (!AppConfig.Settings.UpdateCheck.DoCheckOnline)
            {
                return;
            }

            bool changed = false;
            if (AppConfig.Settings.UpdateCheck.IsUpdateAvailable != isUpdateAvailable)
            {
                AppConfig.Settings.UpdateCheck.IsUpdateAvailable = isUpdateAvailable;
                changed = true;
            }

            if (AppConfig.Settings.UpdateCheck.IsUpdateAvailable)
            {
                if (AppConfig.Settings.UpdateCheck.VersionChecked is null)
                {
                    // The first time an update is flagged, the running Product.Version is stored
                    // as the reference point.
                    AppConfig.Settings.UpdateCheck.VersionChecked = Product.Version;
                    changed = true;
                }
                else
                {
                    // Example: with an update flagged and VersionChecked older than the running
                    // Product.Version, the stored version is moved up and the flag is cleared,
                    // even when the caller just passed true.
                    if (AppConfig.Settings.UpdateCheck.VersionChecked.CompareTo(Product.Version) < 0)
                    {
                        // if a new update was "recommended" with a new version (e.g. changed), then show the new recommendation for the new version to the user
                        AppConfig.Settings.UpdateCheck.VersionChecked = Product.Version;
                        AppConfig.Settings.UpdateCheck.IsUpdateAvailable = false;
                        changed = true;
                    }
                }
            }

            if (changed)
            {
                // Save has no surrounding try here, so an exception from writing the file
                // propagates to the caller of DoCheckUpdate.
                AppConfig.Save(forceSave: true);
            }
        }

        /// <summary>
        /// Each entry is a folder followed by \*, the same shape AddFolder produces.
        /// ExpandEnvironmentVariables leaves an undefined variable as literal text, so on a system
        /// without it the unexpanded %...% entry is added as is.
        /// </summary>
        public static ExcludedFileObjectCollection GetDefaultExcludedFolders()
        {
            return new ExcludedFileObjectCollection
                {
                    System.Environment.ExpandEnvironmentVariables("%ProgramW6432%") +  @"\*",
                    System.Environment.ExpandEnvironmentVariables("%ProgramFiles(x86)%") + @"\*",
                    System.Environment.GetFolderPath(Environment.SpecialFolder.Windows) + @"\*",
                    @"?:\$Recycle.bin\*",
                    @"?:\*\NTUSER.DAT*",
                };
        }
        /// <summary>
        /// Returns a fresh collection with new FileCategory objects on each call, so two callers
        /// never share the list they receive.
        /// </summary>
        public static FileCategoryCollection GetDefaultFileCategories()
        {
            var fileCategories = new FileCategoryCollection();
            fileCategories.SetInitialCategories();
            return fileCategories;
        }
    }
}
