/*
 * One file or folder entry read from a saved scan, with its paths derived from the parent folder
 * and the name.
 */
using System.IO;
using MelsaRa.Shared.Lib.Base.FileEx;

namespace MelsaRa.DiskStat.FileSystem
{
	public class VirtualFile
	{
		public string ParentFolderFullname { get; set; } = string.Empty;
		public string Name { get; set; } = string.Empty;
		/// <summary>
		/// Path.Combine adds a separator as needed, so a parent of C:\Data and a name of a.txt give
		/// C:\Data\a.txt.
		/// </summary>
		public string FullPath { get => Path.Combine(this.ParentFolderFullname, this.Name); }
		public string RootPath { get => Path.GetPathRoot(this.FullPath); }
		public System.DateTime LastWriteTime { get; set; }
		public System.DateTime CreationTime { get; set; }
		public string LogicalDiskVolume { get => FileOps.RemoveLastDirectorySeperator(this.RootPath); }
		public long Size { get; set; }
		public long SizeOnDisk { get; set; }
		public FileAttributes FileAttributes { get; set; }
		public bool IsDirectory => FileAttributes.HasFlag(FileAttributes.Directory);
	}
}
