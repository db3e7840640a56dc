/*
 * Static helpers check whether a directory exists and open a file with its associated shell
 * program, given either an AbstractObject or a raw path string.
 */
using MelsaRa.DiskStat.FileSystem.Database;
using MelsaRa.Shared.Lib.Base.FileEx;
using System.Diagnostics;
using System.IO;

namespace MelsaRa.DiskStat.FileSystem.Abstraction.System
{
    public class AbstractOperations
    {
        static public bool DirectoryExists(AbstractObject abstractObject)
        {
            if (abstractObject == null)
                return false;

            // Virtual and disk-image folders count as existing without probing the disk, and their
            // FullPath is not checked.
            if ((abstractObject.IsVirtual || abstractObject.IsDiskImage) && abstractObject.IsFolder)
                return true;

            return Directory.Exists(abstractObject.FullPath);
        }

        public static bool OpenFile(AbstractObject abstractObject)
        {
            if (abstractObject == null)
                return false;

            // Virtual and disk-image files are never launched, and false comes back before any
            // disk access.
            if (abstractObject.IsVirtual || abstractObject.IsDiskImage)
                return false;

            var fullPath = abstractObject.FullPath;
            if (File.Exists(fullPath))
            {
                // UseShellExecute has the OS open the file with its associated program, and the
                // returned Process is discarded.
                _ = Process.Start(new ProcessStartInfo(fullPath) { UseShellExecute = true });
                return true;
            }
            return false;
        }

        static public bool DirectoryExists(string path) => Directory.Exists(path);

        static public bool OpenFile(string path)
        {
            if (File.Exists(path))
            {
                _ = Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
                return true;
            }
            return false;
        }
    }
}
