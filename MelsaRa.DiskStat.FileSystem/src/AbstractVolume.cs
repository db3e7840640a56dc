/*
 * Represents one drive as a tree node, filled either from a live NativeDrive or from a
 * VirtualDrive that describes a loaded analysis. Each constructor sets AbstractType first and then
 * copies the drive's fields through the matching Init overload. Virtual volumes also carry the
 * analysis database path and creation date. IsValid and IsSameDevice use that database path in
 * place of the live drive state.
 */
using System;
using System.IO;
using MelsaRa.Shared.Lib.Base.FileEx;

namespace MelsaRa.DiskStat.FileSystem
{
    public class AbstractVolume : AbstractObject
    {
        // properties

        public long ID { get; set; }
        public DriveType DriveType { get; set; }
        public bool IsReady { get; set; }
        public long TotalSize { get; set; }
        public long AvailableFreeSpace { get; set; }
        /// <summary>
        /// Example: a total of 500 and free space of 120 gives 380; both are copied snapshots, so
        /// the value stays as it was until Refresh.
        /// </summary>
        public long UsedSpace => TotalSize - AvailableFreeSpace;
        public bool IsFixed => DriveType == DriveType.Fixed && !IsRemovable;
        public bool IsNetwork => DriveType == DriveType.Network;
        public bool IsRemovable => DriveType == DriveType.Removable;
        public string VolumeLabel { get; set; } = string.Empty;
        public string NetworkShare { get; set; } = string.Empty;
        public string NetworkPath { get; set; } = string.Empty;
        public string SerialNo { get; set; } = string.Empty;
        public string MachineName { get; set; } = string.Empty;
        // virtual
        public string DatabasePath { get; set; } = string.Empty;
        public DateTime? DateCreated { get; set; }
        public IntPtr VolumeFilesystem { get; set; } = IntPtr.Zero;
        

        // constructors

        public AbstractVolume(AbstractObject parent, NativeDrive nativeDrive)
            : base(AbstractObjectType.Volume, parent)
        {
            AbstractType = AbstractType.Native;
            Init(nativeDrive);
        }

        public AbstractVolume(AbstractObject parent, VirtualDrive virtualDrive)
            : base(AbstractObjectType.Volume, parent)
        {
            AbstractType = AbstractType.Virtual;
            Init(virtualDrive);
        }

        /// <summary>
        /// Native volumes are valid while DriveInfo reports the drive ready, virtual and disk-image
        /// volumes while their database file exists, and any other type is invalid.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return AbstractType switch
                {
                    AbstractType.Native => new DriveInfo(Name)?.IsReady ?? false,
                    AbstractType.Virtual => File.Exists(DatabasePath),
                    AbstractType.DiskImage => File.Exists(DatabasePath),
                    _ => false,
                };
            }
        }

        /// <summary>
        /// Always re-reads through a new NativeDrive for the drive named Name, whatever the
        /// volume's AbstractType; DatabasePath and DateCreated keep their values because the native
        /// Init doesn't set them.
        /// </summary>
        public void Refresh()
        {
            Init(new NativeDrive(new DriveInfo(Name)));
        }

        public bool IsSameDevice(AbstractVolume otherDevice)
        {
            bool result = otherDevice != default
                          && DriveType == otherDevice.DriveType
                          && Name == otherDevice.Name
                          && AbstractType == otherDevice.AbstractType;
            // Virtual and disk-image volumes with the same drive name and type still count as
            // different when they come from different database files.
            if (result && (IsVirtual || IsDiskImage))
            {
                result = DatabasePath == otherDevice?.DatabasePath;
            }

            return result;
        }

        #region init

        private void Init(NativeDrive nativeDrive)
        {
            Name = nativeDrive.Name;
            DriveType = nativeDrive.DriveType;
            VolumeLabel = nativeDrive.VolumeLabel;
            IsReady = nativeDrive.IsReady;
            TotalSize = nativeDrive.TotalSize;
            AvailableFreeSpace = nativeDrive.AvailableFreeSpace;
            MachineName = nativeDrive.MachineName;
            // Reading SerialNo, NetworkShare and NetworkPath here triggers their lazy Windows
            // lookups in NativeDrive; null results become empty strings.
            SerialNo = nativeDrive.SerialNo ?? string.Empty;
            NetworkShare = nativeDrive.NetworkShare ?? string.Empty;
            NetworkPath = nativeDrive.NetworkPath ?? string.Empty;
        }

        private void Init(VirtualDrive virtualDrive)
        {
            Name = virtualDrive.Name;
            DriveType = virtualDrive.DriveType;
            VolumeLabel = virtualDrive.VolumeLabel;
            IsReady = virtualDrive.IsReady;
            TotalSize = virtualDrive.TotalSize;
            AvailableFreeSpace = virtualDrive.AvailableFreeSpace;
            MachineName = virtualDrive.MachineName;
            SerialNo = virtualDrive.SerialNo;
            NetworkShare = virtualDrive.NetworkShare;
            NetworkPath = virtualDrive.NetworkPath;
            DatabasePath = virtualDrive.DatabasePath;
            DateCreated = virtualDrive.DateCreated;
        }

        #endregion init
    }
}
