/*
 * Holds the characters that path names may not contain, shown as a comma-separated list, and
 * checks directory names for invalid path characters.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace MelsaRa.DiskStat.WinApp.Support
{
    class ValidPaths
    {
        static List<Char> ForbiddenCharactersList = new List<char> { '<', '>', ':', '\"', '/', '\\', '|', '?', '*' };

        public static string ForbiddenCharacters { get { return String.Join(", ", ForbiddenCharactersList); } }

        /// <summary>
        /// Checks against Path.GetInvalidPathChars, not against the list above. A null name throws.
        /// </summary>
        public static bool IsValidDirectoryName(string name)
        {
            char[] invalidPathChars = Path.GetInvalidPathChars();
            return name.IndexOfAny(invalidPathChars) < 0;
        }
    }
}
