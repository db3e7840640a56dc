/*
 * Wraps one live drive from DriveInfo and adds the serial number and network share details that
 * DriveInfo lacks. Size, label and readiness are copied by Init, which runs from a constructor or
 * Refresh. SerialNo, NetworkShare and NetworkPath are looked up through Windows calls on first
 * read and then cached in their backing fields, where null means not yet looked up.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using MelsaRa.Shared.Lib.Base.FileEx;

namespace MelsaRa.DiskStat.FileSystem
{
    // ReSharper disable once InconsistentNaming
    public class NativeDrive
    {
        // properties

        public string Name { get; set; } = string.Empty;
        public DriveType DriveType { get; set; }
        public bool IsReady { get; set; }
        public string VolumeLabel { get; set; } = string.Empty;
        public long TotalSize { get; set; }
        public long AvailableFreeSpace { get; set; }

        /// <summary>
        /// Computed from the copied snapshot; a drive that isn't ready has both sizes at 0, so this
        /// is 0 too.
        /// </summary>
        public long UsedSpace => TotalSize - AvailableFreeSpace;
        public bool IsFixed => DriveType == DriveType.Fixed && !IsRemovable;
        public bool IsNetwork => DriveType == DriveType.Network;
        public bool IsRemovable => DriveType == DriveType.Removable;

        private string _NetworkShare;

        public string NetworkShare
        {
            get
            {
                // GetUniversalNameInfo always leaves both backing fields non-null, so the network
                // lookup runs once per instance, and Refresh doesn't reset it.
                if (_NetworkShare == default) GetUniversalNameInfo();
                return _NetworkShare;
            }
        }

        private string _NetworkPath;

        public string NetworkPath
        {
            get
            {
                if (_NetworkPath == default) GetUniversalNameInfo();
                return _NetworkPath;
            }
        }

        public string LogicalDiskVolume => FileOps.RemoveLastDirectorySeperator(Path.GetPathRoot(Name));
        public string MachineName => Environment.MachineName;

        private string _SerialNo;

        public string SerialNo
        {
            get
            {
                try
                {
                    // The serial is fetched once; a failed call or an exception caches an empty
                    // string, so it isn't retried.
                    string drive = FileOps.AddMissingDirectorySeperator(LogicalDiskVolume);
                    if (_SerialNo == default && drive != default)
                    {
                        bool result = NativeMethods.GetVolumeInformation(drive, default, 0, out uint serialNumber, out _, out _, default, 0);
                        _SerialNo = result ? serialNumber.ToString() : "";
                    }
                }
                catch
                {
                    _SerialNo = string.Empty;
                }

                return _SerialNo;
            }
        }
        
        // methods

        /// <summary>
        /// Empty drive
        /// </summary>
        public NativeDrive()
        {
            Init(null);
        }

        public NativeDrive(DriveInfo driveInfo)
        {
            Init(driveInfo);
        }

        public void Refresh()
        {
            // A drive built by the empty constructor has no name and is left unchanged.
            if (string.IsNullOrEmpty(Name)) return;
            Init(new DriveInfo(Name));
        }

        private void Init(DriveInfo driveInfo)
        {
            // A null DriveInfo gives an empty, not-ready drive of unknown type.
            if (driveInfo == default)
            {
                Name = "";
                DriveType = DriveType.Unknown;
                IsReady = false;
                VolumeLabel = "";
                AvailableFreeSpace = TotalSize = 0;
                return;
            }

            Name = driveInfo.Name;
            DriveType = driveInfo.DriveType;
            IsReady = driveInfo.IsReady;
            // Label and sizes are read only for a ready drive, since DriveInfo throws for them
            // otherwise; a failure during the read marks the drive not ready with zeroed values.
            if (IsReady)
            {
                try
                {
                    VolumeLabel = driveInfo.VolumeLabel;
                    AvailableFreeSpace = driveInfo.AvailableFreeSpace;
                    TotalSize = driveInfo.TotalSize;
                }
                catch
                {
                    VolumeLabel = "";
                    AvailableFreeSpace = TotalSize = 0;
                    IsReady = false;
                }
            }
            else
            {
                VolumeLabel = "";
                AvailableFreeSpace = TotalSize = 0;
            }
        }

        // see https://learn.microsoft.com/en-us/windows/win32/api/winnetwk/nf-winnetwk-wnetgetuniversalnamea 
        // see https://learn.microsoft.com/en-us/windows/win32/api/winnetwk/ns-winnetwk-universal_name_infoa
        // extract drive info
        // see   https://stackoverflow.com/questions/333998/how-to-convert-logical-drive-path-to-a-network-share
        private void GetUniversalNameInfo()
        {
            try
            {
                if (LogicalDiskVolume != default)
                {
                    // Call WNetGetUniversalName to get the required buffer size
                    NativeMethods.UNIVERSAL_NAME_INFO universalNameInfo = new ();
                    int structLength = Marshal.SizeOf(universalNameInfo);
                    // The struct here only sizes the request: the result code is ignored, and only
                    // the updated structLength is used to allocate the buffer below.
                    NativeMethods.WNetGetUniversalName(LogicalDiskVolume, NativeMethods.InfoLevel.UniversalName, ref universalNameInfo, ref structLength);

                    // Call WNetGetUniversalName With Buffer
                    IntPtr buffer = Marshal.AllocHGlobal(structLength);
                    // A zero return means success; on any failure both fields end up empty.
                    if (NativeMethods.WNetGetUniversalName(LogicalDiskVolume, NativeMethods.InfoLevel.UniversalName, buffer, ref structLength) == 0)
                    {
                        if (buffer != IntPtr.Zero)
                        {
                            object structObject = Marshal.PtrToStructure(buffer, typeof(NativeMethods.UNIVERSAL_NAME_INFO));
                            if (structObject != default)
                            {
                                universalNameInfo = (NativeMethods.UNIVERSAL_NAME_INFO)structObject;
                            }
                        }

                        string networkPath = universalNameInfo.lpUniversalName;
                        if (!string.IsNullOrEmpty(networkPath))
                        {
                            // Splits the UNC path at its last separator: \\server\share (14 chars)
                            // gives the share name share and, through Substring(0, 14 - (5 + 1)),
                            // the path \\server. Because the field is already set, reading
                            // NetworkShare on the next line doesn't start another lookup.
                            _NetworkShare = Path.GetFileName(networkPath);
                            if (NetworkShare != default)
                            {
                                _NetworkPath = networkPath.Substring(0, networkPath.Length - (NetworkShare.Length + 1));
                            }
                        }
                    }

                    Marshal.FreeHGlobal(buffer);
                }
            }
            catch
            {
            }

            // Makes both fields non-null even when the volume has no network name or an exception
            // was swallowed, which stops the getters from repeating the lookup.
            _NetworkShare ??= "";
            _NetworkPath ??= "";
        }
    }
}
