/*
 * Builds the built-in category list and classifies a path by the first matching category in the
 * global configuration. SetInitialCategories fills this instance with categories whose order
 * decides precedence. GetMatchingCategory scans AppConfig.UserSettings.FileCategories in list
 * order and falls back to the shared DefaultCategory. GetIndex and GetItem give positional access,
 * matching categories by type and name.
 */
using MelsaRa.DiskStat.LibEngine.Configuration;

using System;
using System.Collections.Generic;
using System.IO;

namespace MelsaRa.DiskStat.LibEngine.DataStructures
{
    [Serializable]
    public class FileCategoryCollection : List<FileCategory>
    {
        public void SetInitialCategories()
        {
            // Clearing first makes a repeated call replace the list rather than append to it.
            Clear();

            // Order matters because lookup returns the first match. System comes before
            // Application, so an .exe under the Windows folder is System. StoreApp comes before
            // Application, so the WindowsApps folder under Program Files is StoreApp.
            Add(new FileCategory(FileCategory.CategoryType.Picture)
            {
                Extensions = new List<string>() { "bmp", "ico" }
            });

            Add(new FileCategory(FileCategory.CategoryType.Photo)
            {
                Extensions = new List<string>() { "jpg", "jpeg", "jpe", "jp2", "jpf", "jpx", "jxr", "gif", "png" }
            });

            Add(new FileCategory(FileCategory.CategoryType.PhotoRaw)
            {
                Extensions = new List<string>() { "dng", "tif", "tiff", "crw", "cr2", "cr3", "raw", "erf", "3fr", "fff", "dcr", "dcs", "kdc", "rwl", "mef", "mfw", "iiq", "mrw", "mdc", "nef", "nrw", "orf", "ori", "rw2", "pef", "srw", "x3f", "cs1", "cs4", "cs16", "arw", "srf", "sr2" }
            });

            Add(new FileCategory(FileCategory.CategoryType.Video)
            {
                Extensions = new List<string>() { "asf", "avi", "dxr", "fla", "mov", "mp4", "mpe", "mpg", "mts", "mxf", "swf", "vob", "wmv" }
            });

            Add(new FileCategory(FileCategory.CategoryType.Music)
            {
                Extensions = new List<string>() { "3gp", "aa", "aac", "aax", "act", "aif", "aiff", "amr", "ape", "au", "awb", "dct", "dss", "dvf", "flac", "gsm", "iklax", "ivs", "m4a", "m4b", "m4p", "mmf", "mp3", "mpc", "msv", "nmf", "nsf", "ogg", "oga", "mogg", "opus", "ra", "rm", "sln", "tta", "vox", "wav", "wma", "wv", "webm", "8svx" }
            });

            Add(new FileCategory(FileCategory.CategoryType.Document)
            {
                Extensions = new List<string>() { "doc", "docx", "dot", "fmt", "mdz", "mpt", "one", "pot", "ppt", "pptx", "pub", "vrd", "vsd", "vss", "vst", "wks", "xls", "xlsx", "xlt", "odf", "odg", "ods", "odt", "sxc", "sxd", "sxi", "sxw", "123", "12m", "lwp", "prz", "wk3", "wk4", "wpd", "pdf" }
            });

            // Files holds exact paths at the root of the system drive. Example: a root of C:\
            // gives C:\bootmgr. A null root falls back to an empty string, which leaves the bare
            // file name.
            Add(new FileCategory(FileCategory.CategoryType.System)
            {
                Paths = new List<string>() { Environment.GetFolderPath(Environment.SpecialFolder.Windows) },
                Extensions = new List<string>() { "sys" },
                Files = new List<string>() { Path.Combine(Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.System)) ?? String.Empty, @"bootmgr"),
                                             Path.Combine(Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.System)) ?? String.Empty, @"BOOTNXT"), }
            });

            Add(new FileCategory(FileCategory.CategoryType.StoreApp)
            {
                Paths = new List<string>() { Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "WindowsApps") }
            });

            Add(new FileCategory(FileCategory.CategoryType.Application)
            {
                Paths = new List<string>() { Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles), Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFilesX86) },
                Extensions = new List<string>() { "exe", "dll" }
            });
        }

        /// <summary>
        /// One shared instance for all unmatched items; changing it changes the result for every
        /// later caller.
        /// </summary>
        public static FileCategory DefaultCategory = new FileCategory() { Category = FileCategory.CategoryType.File };

        public int GetIndex(FileCategory fileCategory)
        {
            if (fileCategory == null)
            {
                return -1;
            }
            // Matches by Category and Name, not by reference (the built-in categories share an
            // empty Name); returns -1 for null or no match.
            return this.FindIndex(p => p.Category == fileCategory.Category && p.Name == fileCategory.Name);
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException for an index outside 0 to Count-1, including the -1
        /// that GetIndex returns for no match.
        /// </summary>
        public FileCategory GetItem(int index)
        {
            return this[index];
        }

        /// <summary>
        /// Static: it consults the global user settings, not any particular collection instance.
        /// </summary>
        public static FileCategory GetFileCategory(string fullname, string extension, bool isFile)
        {
            return FileCategoryCollection.GetMatchingCategory(fullname, extension, isFile);
        }

        private static FileCategory GetMatchingCategory(string fullname, string extension, bool isFile)
        {
            // Within one category the path test runs first, then the exact-file test (only for
            // files), then the extension test; any one of them selects the category.
            var category = AppConfig.UserSettings.FileCategories.Find(p => p.IsPathMatching(fullname) ||
                                                                           (isFile && p.IsFileMatching(fullname)) ||
                                                                           p.IsFileExtensionMatching(extension));
            return (category != null) ? category : DefaultCategory;
        }
    }
}
