/*
 * Collects the volumes shown as drives. Live native drives are added when the list is built, and
 * loaded analysis files are appended later as virtual volumes by InitVirtualDrives. The Has* flags
 * scan the current contents, so they reflect those later additions.
 */
using System.Collections.Generic;
using System.Linq;
using MelsaRa.Shared.Lib.Base.Logging;

namespace MelsaRa.DiskStat.FileSystem
{
    public class AbstractVolumes : List<AbstractVolume>
    {
        public bool HasLocalDrives => this.Any(p => p.IsFixed || p.IsRemovable);
        public bool HasNetworkDrives => this.Any(p => p.IsNetwork);
        public bool HasLoadedDrives => this.Any(p => p.IsVirtual);
        public bool HasDiskImageDrives => this.Any(p => p.IsDiskImage);

        /// <summary>
        /// Static, so the counter is shared by every instance for the life of the process, and
        /// native volumes never get an ID and keep 0. Example: a first call with two files assigns
        /// 1 and 2, and a later call with one file assigns 3.
        /// </summary>
        private static long ID { get; set; }
        public static long MaxID => ID;

        /// <summary>
        /// Drives of all abstract types
        /// </summary>
        /// <param name="allowRemovableDrives">Include drives of type removable</param>
        /// <param name="hideDrivesNotReady">Hide NativeDrives that have no contents, empty disk slots. No action for Virtual</param>
        public AbstractVolumes(bool allowRemovableDrives, bool hideDrivesNotReady)
        {
            InitNativeDrives(allowRemovableDrives, hideDrivesNotReady);
        }

        private void InitNativeDrives(bool allowRemovableDrives, bool hideDrivesNotReady)
        {
            // native drives
            List<NativeDrive> nativeDrives = NativeDrives.GetAllDrives(allowRemovableDrives, hideDrivesNotReady);
            foreach (NativeDrive nativeDrive in nativeDrives)
            {
                AbstractVolume abstractVolume = new (null, nativeDrive);
                Add(abstractVolume);
            }
        }

        /// <summary>
        /// Each call appends without removing earlier entries; an empty list adds nothing, and a
        /// null list throws.
        /// </summary>
        public void InitVirtualDrives(List<string> analysisFilePaths)
        {
            Internals.Log?.Debug("InitVirtualDrives");

            // virtual drives
            if (analysisFilePaths.Count > 0)
            {
                List<VirtualDrive> virtualDrives = VirtualDrives.GetAllDrives(analysisFilePaths);
                foreach (VirtualDrive virtualDrive in virtualDrives)
                {
                    AbstractVolume abstractVolume = new (null, virtualDrive) { ID = ++ID };
                    Add(abstractVolume);
                }
            }
        }


    }
}
