/*
 * Holds the folder of analysis database files and lists their names. DatabaseFiles rescans the
 * folder on every read and returns only the file names, not full paths, of files with the oods
 * extension, sorted by name. An empty or missing folder path makes it throw.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MelsaRa.DiskStat.FileSystem
{
    public static class Config
    {
        public static string DatabasePath { get; set; } = string.Empty;
        public const string DatabaseFilenameExtension = "oods";

        public static List<string> DatabaseFiles
        {
            get
            {
                List<string> paths = new ();
                DirectoryInfo directoryInfo = new (DatabasePath);
                foreach (FileInfo fileInfo in directoryInfo.GetFiles("*." + DatabaseFilenameExtension).OrderBy(p => p.Name))
                {
                    paths.Add(fileInfo.Name);
                }

                return paths;
            }
        }
    }
}
