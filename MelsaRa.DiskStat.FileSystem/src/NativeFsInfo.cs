/*
 * Holds a file's attributes and its creation and last-write times in UTC, taken either from a
 * native find record or from a path through System.IO.File.
 */
using System;
using System.IO;

namespace MelsaRa.DiskStat.FileSystem
{
	public class NativeFsInfo
	{
		private enum Attribute
		{
			FILE_ATTRIBUTE_RECALL_ON_OPEN = 0x40000,
			FILE_ATTRIBUTE_UNPINNED = 0x100000,
			FILE_ATTRIBUTE_PINNED = 0x80000,
			FILE_ATTRIBUTE_RECALL_ON_DATA_ACCESS = 0x400000
		}

		public FileAttributes FileAttributes { get; set; }
		public DateTime CreationTime { get; private set; }
		public DateTime LastWriteTime { get; private set; }

		public NativeFsInfo(NativeMethods.Win32FindData findData)
		{
			InitAttributes(findData.dwFileAttributes);
			// FILETIME stores 64 bits as two int halves; the high half is shifted up 32 bits and
			// the low half is cast to uint so that a set top bit is not sign-extended. For high 1
			// and low -1 the tick count is 4294967296 + 4294967295 = 8589934591.
			long fileTime = findData.ftLastWriteTime.dwHighDateTime;
			fileTime <<= 32;
			LastWriteTime = DateTime.FromFileTimeUtc(fileTime + (uint)findData.ftLastWriteTime.dwLowDateTime);

			fileTime = findData.ftCreationTime.dwHighDateTime;
			fileTime <<= 32;
			CreationTime = DateTime.FromFileTimeUtc(fileTime + (uint)findData.ftCreationTime.dwLowDateTime);
		}

		public NativeFsInfo(string path)
		{
			InitAttributes(File.GetAttributes(path));
			CreationTime = File.GetCreationTimeUtc(path);
			LastWriteTime = File.GetLastWriteTimeUtc(path);
		}

		private void InitAttributes(FileAttributes fileAttributes)
		{
			FileAttributes = fileAttributes;
		}
	}
}
