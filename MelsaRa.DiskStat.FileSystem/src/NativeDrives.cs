/*
 * Lists live drives as NativeDrive objects, each built from a DriveInfo.GetDrives entry and kept
 * or dropped according to the two flags.
 */
using System.Collections.Generic;
using System.IO;

namespace MelsaRa.DiskStat.FileSystem
{
    // ReSharper disable once InconsistentNaming
    public class NativeDrives
    {
        /// <summary>
        /// All valid nativeDrives of all types except optical drives
        /// </summary>
        /// <returns></returns>
        public static List<NativeDrive> GetAllDrives(bool allowRemovableDrives, bool hideDrivesNotReady) 
        {
            List<NativeDrive> nativeDrives = new ();

            foreach (DriveInfo driveInfo in DriveInfo.GetDrives())
            {
                NativeDrive nativeDrive = new (driveInfo);
                // Removable and optical drives need allowRemovableDrives, and with
                // hideDrivesNotReady only ready drives pass; e.g. an empty card reader with both
                // flags true is dropped as not ready.
                if ((allowRemovableDrives || !(nativeDrive.IsRemovable || nativeDrive.DriveType == DriveType.CDRom)) && (!hideDrivesNotReady || nativeDrive.IsReady))
                {
                    nativeDrives.Add(nativeDrive);
                }
            }

            return nativeDrives;
        }
    }
}
