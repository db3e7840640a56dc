/*
 * Describes one category of files by extension, path prefix and exact file path, and tests names
 * against each of these ignoring case. A criterion whose list is null or empty never matches.
 */
using MelsaRa.DiskStat.LibEngine.Configuration;

using System;
using System.Collections.Generic;

namespace MelsaRa.DiskStat.LibEngine.DataStructures
{
    [Serializable]
    public class FileCategory
    {
        public string Name { get; set; } = String.Empty;
        public CategoryType Category { get; set; }
        public List<string> Extensions { get; set; }
        public List<string> Paths { get; set; }
        public List<string> Files { get; set; }

        public FileCategory()
        {
        }

        public FileCategory(CategoryType category)
        {
            Category = category;
        }

        /// <summary>
        /// Shallow copy: the Extensions, Paths and Files lists are shared with the original.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// Stored extensions have no dot and the argument must carry one. Example: "jpg" matches
        /// ".JPG" but not "jpg".
        /// </summary>
        public bool IsFileExtensionMatching(string fileExtension)
        {
            if (Extensions is null || Extensions.Count == 0) return false;
            return Extensions.Exists(p => string.Compare("." + p, fileExtension, ignoreCase: true) == 0);
        }

        public bool IsPathMatching(string path)
        {
            if (Paths is null || Paths.Count == 0) return false;
            // A plain case-insensitive prefix test with no separator check, so a stored C:\Windows
            // also matches C:\WindowsApps\x.
            return Paths.Exists(p => path.Length >= p.Length && string.Compare(p, path.Substring(0, p.Length), ignoreCase: true) == 0);
        }

        public bool IsFileMatching(string file)
        {
            if (Files is null || Files.Count == 0) return false;
            return Files.Exists(p => string.Compare(p, file, ignoreCase: true) == 0);
        }

        /// <summary>
        /// Ignores any category instance and asks the global cloud folder list in
        /// AppConfig.UserSettings.
        /// </summary>
        public static bool IsCloudMatch(string path, bool isFolder)
        {
            return AppConfig.UserSettings.CloudFolders.IsCloudObject(path, isFolder);
        }

        public enum CategoryType
        {
            None,
            Picture,
            Photo,
            PhotoRaw,
            Video,
            Music,
            Document,
            File,
            System,
            Application,
            StoreApp,
            Custom,
        }
    }
}
