using System.IO;

namespace MelsaRa.Shared.Lib.Base.FileEx
{
    /// <summary>
    /// Path text helpers with Windows rules on every platform: '\' is the separator ('/' also
    /// counts as one where a path already ends in it), "C:" is a drive and \\?\ marks a long path.
    /// </summary>
    public static class FileOps
    {
        private const char Separator = '\\';
        private static readonly char[] Separators = { '\\', '/' };
        private const string MaxPathPrefix = @"\\?\";

        private static bool EndsWithSeparator(string path) => path.Length > 0 && path.IndexOfAny(Separators, path.Length - 1) >= 0;

        /// <summary>
        /// "C:\Data" gives "C:\Data\"; a path ending in a separator, an empty path and null stay as
        /// they are.
        /// </summary>
        public static string? AddMissingDirectorySeperator(string? path)
            => string.IsNullOrEmpty(path) || EndsWithSeparator(path!) ? path : path + Separator;

        /// <summary>
        /// Removes one trailing separator: "C:\" gives "C:" and "C:\Data\" gives "C:\Data". Null
        /// stays null.
        /// </summary>
        public static string? RemoveLastDirectorySeperator(string? path)
            => path != null && EndsWithSeparator(path) ? path.Substring(0, path.Length - 1) : path;

        /// <summary>
        /// Parent folder: "C:\Data\Sub" gives "C:\Data" and "C:\Data" gives "C:\". A root such as
        /// "C:\" or "\\server\share" has none and gives "". Null stays null.
        /// </summary>
        public static string? GetParent(string? path)
        {
            if (path == null)
            {
                return null;
            }

            var trimmed = RemoveLastDirectorySeperator(path)!;
            var rootLength = RootLength(trimmed);
            var index = trimmed.LastIndexOfAny(Separators);
            if (index < rootLength)
            {
                return string.Empty;
            }

            return trimmed.Substring(0, index == rootLength ? index + 1 : index);
        }

        /// <summary>
        /// Length of the root without its separator: 2 for "C:", "\\server\share" for UNC paths,
        /// 0 for paths without a root.
        /// </summary>
        private static int RootLength(string path)
        {
            if (path.Length >= 2 && path[1] == ':')
            {
                return 2;
            }

            if (!path.StartsWith(@"\\"))
            {
                return 0;
            }

            var server = path.IndexOf(Separator, 2);
            var share = server < 0 ? -1 : path.IndexOf(Separator, server + 1);
            return share < 0 ? path.Length : share;
        }

        /// <summary>
        /// Joins with one separator, unlike Path.Combine also when the second part starts with
        /// '\': ("C:\Data", "\a\") gives "C:\Data\a\", ("C:\Data\", "a.txt") gives "C:\Data\a.txt"
        /// and ("C:\Data", "\") gives "C:\Data\". An empty first part gives the second.
        /// </summary>
        public static string PathCombine(string path1, string path2)
        {
            if (string.IsNullOrEmpty(path1))
            {
                return path2;
            }

            path2 = path2.TrimStart(Separators);
            return EndsWithSeparator(path1) ? path1 + path2 : path1 + Separator + path2;
        }

        /// <summary>
        /// Adds the long-path prefix for Win32 calls: "C:\Data" gives "\\?\C:\Data" and
        /// "\\server\share" gives "\\?\UNC\server\share". Prefixed, empty and null paths stay as
        /// they are.
        /// </summary>
        public static string? PrependMaxPathPrefix(string? path)
        {
            if (string.IsNullOrEmpty(path) || path!.StartsWith(MaxPathPrefix))
            {
                return path;
            }

            return path.StartsWith(@"\\") ? MaxPathPrefix + "UNC" + path.Substring(1) : MaxPathPrefix + path;
        }

        /// <summary>
        /// True when the file exists.
        /// </summary>
        public static bool Exists(string path) => File.Exists(path);
    }
}
