/*
 * Snapshots size, free space and label for a volume. Virtual and disk-image volumes supply their
 * own stored figures, while other volumes are read live through DriveInfo on their logical disk
 * volume. With a null volume or no logical disk volume, the sizes stay 0 and the label stays
 * empty.
 */
using System.IO;
using MelsaRa.Shared.Lib.Base.FileEx;

namespace MelsaRa.DiskStat.FileSystem
{
    public class AbstractDriveInfo
    {
        private long _TotalSize;
        private long _AvailableFreeSpace;
        public long TotalSize => _TotalSize;
        public long AvailableFreeSpace => _AvailableFreeSpace;
        public string VolumeLabel { get; } = string.Empty;

        public AbstractDriveInfo(AbstractVolume volume)
        {
            if (volume != default)
            {
                if (volume.IsVirtual || volume.IsDiskImage)
                {
                    _TotalSize = volume.TotalSize;
                    _AvailableFreeSpace = volume.AvailableFreeSpace;
                    VolumeLabel = volume.VolumeLabel;
                }
                else
                {
                    // Exceptions from DriveInfo, such as IOException for a drive that is not
                    // ready, are not caught here and reach the caller.
                    if (!string.IsNullOrEmpty(volume.LogicalDiskVolume))
                    {
                        DriveInfo driveInfo = new (volume.LogicalDiskVolume);
                        _TotalSize = driveInfo.TotalSize;
                        _AvailableFreeSpace = driveInfo.AvailableFreeSpace;
                        VolumeLabel = driveInfo.VolumeLabel;
                    }
                }
            }
        }
    }
}
