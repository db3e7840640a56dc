/*
 * Describes one drive as recorded in a saved scan: its type, sizes, label, network details, and
 * the database file it was loaded from, which later reads use to reopen that scan.
 */
using System;
using System.IO;
using MelsaRa.DiskStat.FileSystem.Database;
using MelsaRa.Shared.Lib.Base.FileEx;

namespace MelsaRa.DiskStat.FileSystem
{
	public class VirtualDrive
	{
		public DriveType DriveType { get; set; }
		public bool IsReady { get; set; }
		public string Name { get; set; } = string.Empty;
		public long TotalSize { get; set; }
		public long AvailableFreeSpace { get; set; }
		/// <summary>
		/// Derived rather than stored: a TotalSize of 500 with 200 available gives 300 used.
		/// </summary>
		public long UsedSpace => TotalSize - AvailableFreeSpace;
		public string VolumeLabel { get; set; } = string.Empty;
		public string SerialNo { get; set; } = string.Empty;
		public string MachineName { get; set; } = string.Empty;
		public string NetworkShare { get; set; } = string.Empty;
		public string NetworkPath { get; set; } = string.Empty;
		public DateTime? DateCreated { get; set; }
		public string DatabasePath { get; set; } = string.Empty;
		public bool IsFixed => DriveType == DriveType.Fixed && !IsRemovable;
		public bool IsNetwork => DriveType == DriveType.Network;
		public bool IsRemovable => DriveType == DriveType.Removable;

		/// <summary>
		/// Path.GetPathRoot takes the root of Name, such as C:\ for C:\Data, which is then passed
		/// through FileOps.RemoveLastDirectorySeperator.
		/// </summary>
		public string LogicalDiskVolume { get => FileOps.RemoveLastDirectorySeperator(Path.GetPathRoot(this.Name)); }
	}
}
