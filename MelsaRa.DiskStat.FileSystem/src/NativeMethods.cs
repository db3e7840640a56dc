/*
 * Declares the kernel32 and mpr.dll entry points, the enums and the structs that the directory
 * walk and the volume queries pass to Windows. Find records come back in Win32FindData, per-handle
 * details in FILE_STANDARD_INFO, and 64-bit sizes are split into two 32-bit halves. Every struct
 * layout and every enum value must match the native definition, because the marshaller copies
 * fields by position and passes enum values as raw numbers.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using Microsoft.Win32.SafeHandles;

namespace MelsaRa.DiskStat.FileSystem
{
	public static class NativeMethods
	{
		/// <summary>
		/// Sentinel handle value of -1, which FindFirstFileEx returns on failure; callers compare
		/// against it instead of against zero.
		/// </summary>
		internal static IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

		/// <summary>
		/// SetLastError keeps the failure code available to Marshal.GetLastWin32Error and to the
		/// parameterless Win32Exception.
		/// </summary>
		[DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		internal static extern IntPtr FindFirstFileEx(string lpFileName, FindexInfoLevels fInfoLevelId, out Win32FindData lpFindFileData, FindexSearchOps fSearchOp, IntPtr lpSearchFilter, int dwAdditionalFlags);

		/// <summary>
		/// CharSet.Auto resolves to Unicode on Windows, matching the Unicode Win32FindData layout
		/// filled by FindFirstFileEx.
		/// </summary>
		[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
		internal static extern bool FindNextFile(IntPtr hFindFile, out Win32FindData lpFindFileData);

		/// <summary>
		/// Every handle from FindFirstFileEx must be passed here exactly once to release the
		/// search.
		/// </summary>
		[DllImport("kernel32.dll")]
		internal static extern bool FindClose(IntPtr hFindFile);

		/// <summary>
		/// dwBufferSize is the byte size of the struct passed for lpFileInformation, so the native
		/// side knows how much it may write.
		/// </summary>
		[DllImport("kernel32.dll", SetLastError = true)]
		internal static extern bool GetFileInformationByHandleEx(
			IntPtr hFile,
			FILE_INFO_BY_HANDLE_CLASS infoClass,
			out FILE_STANDARD_INFO lpFileInformation,
			uint dwBufferSize);

		/// <summary>
		/// FindExInfoStandard also fills cAlternateFileName, while FindExInfoBasic leaves it empty.
		/// </summary>
		internal enum FindexInfoLevels
		{
			FindExInfoStandard = 0,
			FindExInfoBasic = 1
		}

		internal enum FindexSearchOps
		{
			FindExSearchNameMatch = 0,
			FindExSearchLimitToDirectories = 1,
			FindExSearchLimitToDevices = 2
		}

		/// <summary>
		/// Members take values by position from zero, so FileStandardInfo is 1; the order must not
		/// change or the native call gets the wrong class.
		/// </summary>
		internal enum FILE_INFO_BY_HANDLE_CLASS
		{
			FileBasicInfo,
			FileStandardInfo,
			FileNameInfo,
			FileRenameInfo,
			FileDispositionInfo,
			FileAllocationInfo,
			FileEndOfFileInfo,
			FileStreamInfo,
			FileCompressionInfo,
			FileAttributeTagInfo,
			FileIdBothDirectoryInfo,
			FileIdBothDirectoryRestartInfo,
			FileIoPriorityHintInfo,
			FileRemoteProtocolInfo,
			FileFullDirectoryInfo,
			FileFullDirectoryRestartInfo,
			FileStorageInfo,
			FileAlignmentInfo,
			FileIdInfo,
			FileIdExtdDirectoryInfo,
			FileIdExtdDirectoryRestartInfo,
			MaximumFileInfoByHandlesClass
		};

		/// <summary>
		/// A C-style union: Low and High overlay the bottom and top four bytes of QuadPart.
		/// </summary>
		[StructLayout(LayoutKind.Explicit)]
		internal struct LargeInteger
		{
			[FieldOffset(0)]
			internal int Low;

			[FieldOffset(4)]
			internal int High;

			[FieldOffset(0)]
			internal long QuadPart;

			internal long ToInt64()
			{
				// Low is cast to uint so a negative low half adds its unsigned value: High 1 and
				// Low -1 give 4294967296 | 4294967295 = 8589934591.
				return ((long)this.High << 32) | (uint)this.Low;
			}

			internal static LargeInteger FromInt64(long value)
			{
				// The value is split by truncation; 8589934591 gives Low -1 and High 1, the
				// reverse of ToInt64.
				return new LargeInteger
				{
					Low = (int)(value),
					High = (int)(value >> 32),
				};
			}
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 0)]
		internal struct FILE_STANDARD_INFO
		{
			/// <summary>
			/// AllocationSize is the space reserved on disk for the file, EndOfFile its length in
			/// bytes.
			/// </summary>
			internal LargeInteger AllocationSize;
			internal LargeInteger EndOfFile;
			internal uint NumberOfLinks;
			internal bool DeletePending;
			internal bool Directory;
		}

		/// <summary>
		/// Access rights for CreateFile; file and directory rights share bits, so FILE_READ_DATA
		/// and FILE_LIST_DIRECTORY are the same value and cannot be told apart after combining.
		/// </summary>
		[Flags]
		internal enum EFileAccess : uint
		{
			// Standard Section

			AccessSystemSecurity = 0x1000000,   // AccessSystemAcl access type
			MaximumAllowed = 0x2000000,     // MaximumAllowed access type

			Delete = 0x10000,
			ReadControl = 0x20000,
			WriteDAC = 0x40000,
			WriteOwner = 0x80000,
			Synchronize = 0x100000,

			StandardRightsRequired = 0xF0000,
			StandardRightsRead = ReadControl,
			StandardRightsWrite = ReadControl,
			StandardRightsExecute = ReadControl,
			StandardRightsAll = 0x1F0000,
			SpecificRightsAll = 0xFFFF,

			FILE_READ_DATA = 0x0001,        // file & pipe
			FILE_LIST_DIRECTORY = 0x0001,        // directory

			FILE_WRITE_DATA = 0x0002,        // file & pipe
			FILE_ADD_FILE = 0x0002,        // directory

			FILE_APPEND_DATA = 0x0004,        // file
			FILE_ADD_SUBDIRECTORY = 0x0004,        // directory
			FILE_CREATE_PIPE_INSTANCE = 0x0004,        // named pipe

			FILE_READ_EA = 0x0008,                             // file & directory
			FILE_WRITE_EA = 0x0010,                             // file & directory

			FILE_EXECUTE = 0x0020,      // file
			FILE_TRAVERSE = 0x0020,      // directory

			FILE_DELETE_CHILD = 0x0040,      // directory

			FILE_READ_ATTRIBUTES = 0x0080,                             // all

			FILE_WRITE_ATTRIBUTES = 0x0100,                             // all

			// Generic Section

			GenericRead = 0x80000000,
			GenericWrite = 0x40000000,
			GenericExecute = 0x20000000,
			GenericAll = 0x10000000,

			SPECIFIC_RIGHTS_ALL = 0x0000FFFF,

			/// <summary>
			/// 0x1FF is the sum of the specific rights from 0x0001 to 0x0100 listed above, combined
			/// with the required standard rights and Synchronize.
			/// </summary>
			FILE_ALL_ACCESS =
				StandardRightsRequired |
				Synchronize |
				0x1FF,

			FILE_GENERIC_READ =
				StandardRightsRead |
				EFileAccess.FILE_READ_DATA |
				EFileAccess.FILE_READ_ATTRIBUTES |
				EFileAccess.FILE_READ_EA |
				Synchronize,

			FILE_GENERIC_WRITE =
				StandardRightsWrite |
				EFileAccess.FILE_WRITE_DATA |
				EFileAccess.FILE_WRITE_ATTRIBUTES |
				EFileAccess.FILE_WRITE_EA |
				EFileAccess.FILE_APPEND_DATA |
				Synchronize,

			FILE_GENERIC_EXECUTE =
				StandardRightsExecute |
				  EFileAccess.FILE_READ_ATTRIBUTES |
				  EFileAccess.FILE_EXECUTE |
				  Synchronize
		}

		[Flags]
		internal enum EFileShare : uint
		{
			None = 0x00000000,
			Read = 0x00000001,
			Write = 0x00000002,
			Delete = 0x00000004
		}

		/// <summary>
		/// Values start at 1, and each must match the native creation disposition it stands for.
		/// </summary>
		internal enum ECreationDisposition : uint
		{
			New = 1,
			CreateAlways = 2,
			OpenExisting = 3,
			OpenAlways = 4,
			TruncateExisting = 5
		}

		/// <summary>
		/// Holds both file attributes and CreateFile flags, because CreateFile takes them together
		/// in one dwFlagsAndAttributes value.
		/// </summary>
		[Flags]
		internal enum EFileAttributes : uint
		{
			Readonly = 0x00000001,
			Hidden = 0x00000002,
			System = 0x00000004,
			Directory = 0x00000010,
			Archive = 0x00000020,
			Device = 0x00000040,
			Normal = 0x00000080,
			Temporary = 0x00000100,
			SparseFile = 0x00000200,
			ReparsePoint = 0x00000400,
			Compressed = 0x00000800,
			Offline = 0x00001000,
			NotContentIndexed = 0x00002000,
			Encrypted = 0x00004000,
			Write_Through = 0x80000000,
			Overlapped = 0x40000000,
			NoBuffering = 0x20000000,
			RandomAccess = 0x10000000,
			SequentialScan = unchecked(0x08000000),
			DeleteOnClose = 0x04000000,
			BackupSemantics = 0x02000000,
			PosixSemantics = 0x01000000,
			OpenReparsePoint = 0x00200000,
			OpenNoRecall = 0x00100000,
			FirstPipeInstance = 0x00080000
		}

		/// <summary>
		/// The SafeFileHandle closes the native handle when disposed or finalized, so callers need
		/// no explicit close.
		/// </summary>
		[DllImport(@"kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		internal static extern SafeFileHandle CreateFile( string lpFileName, [MarshalAs(UnmanagedType.U4)] EFileAccess dwDesiredAccess, [MarshalAs(UnmanagedType.U4)] EFileShare dwShareMode, IntPtr lpSecurityAttributes, [MarshalAs(UnmanagedType.U4)] ECreationDisposition dwCreationDisposition, [MarshalAs(UnmanagedType.U4)] EFileAttributes dwFlagsAndAttributes, IntPtr hTemplateFile);

		/// <summary>
		/// Returns the low 32 bits of the size on disk and writes the high 32 bits to
		/// lpFileSizeHigh; the full size is (high &lt;&lt; 32) | low.
		/// </summary>
		[DllImport(@"kernel32.dll", SetLastError = true)]
		public static extern uint GetCompressedFileSizeW([In, MarshalAs(UnmanagedType.LPWStr)] string lpFileName, [Out, MarshalAs(UnmanagedType.U4)] out uint lpFileSizeHigh);

		/// <summary>
		/// Returns nonzero on success; bytes per cluster are lpSectorsPerCluster times
		/// lpBytesPerSector, and the free and total sizes are those bytes times the cluster counts.
		/// </summary>
		[DllImport(@"kernel32.dll", SetLastError = true)]
		public static extern int GetDiskFreeSpaceW([In, MarshalAs(UnmanagedType.LPWStr)] string lpRootPathName, out uint lpSectorsPerCluster, out uint lpBytesPerSector, out uint lpNumberOfFreeClusters, out uint lpTotalNumberOfClusters);

		/// <summary>
		/// The caller allocates both StringBuilders and passes their capacities as nameSize and
		/// fileSysNameSize.
		/// </summary>
		[DllImport("kernel32.dll", SetLastError = true)]
		public static extern bool GetVolumeInformation( string vol, StringBuilder name, int nameSize, out uint serialNum, out uint maxNameLen, out uint flags, StringBuilder fileSysName, int fileSysNameSize);

		/// <summary>
		/// This overload marshals the result straight into UNIVERSAL_NAME_INFO; the IntPtr overload
		/// below lets the caller supply a raw buffer whose size lpBufferSize gives and gets back.
		/// </summary>
		[DllImport("mpr.dll", CharSet = CharSet.Auto)]
		public static extern int WNetGetUniversalName (string lpLocalPath, InfoLevel dwInfoLevel, ref UNIVERSAL_NAME_INFO lpBuffer, ref int lpBufferSize);

		[DllImport("mpr.dll", CharSet = CharSet.Auto)]
		public static extern int WNetGetUniversalName(string lpLocalPath, InfoLevel dwInfoLevel, IntPtr lpBuffer, ref int lpBufferSize);

		public enum InfoLevel : int
		{
			UniversalName = 1,    // UNIVERSAL_NAME_INFO
			RemoteName = 2,       // REMOTE_NAME_INFO
		};

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		public struct UNIVERSAL_NAME_INFO
		{
			[MarshalAs(UnmanagedType.LPTStr)]
			public string lpUniversalName;
		};

		/// <summary>
		/// Field order and sizes must follow the native find record, since the marshaller fills it
		/// by position.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		public struct Win32FindData
		{
			[MarshalAs(UnmanagedType.U4)]
			internal FileAttributes dwFileAttributes;

			internal System.Runtime.InteropServices.ComTypes.FILETIME ftCreationTime;
			internal System.Runtime.InteropServices.ComTypes.FILETIME ftLastAccessTime;
			internal System.Runtime.InteropServices.ComTypes.FILETIME ftLastWriteTime;
			/// <summary>
			/// The file size is split into two unsigned halves: (nFileSizeHigh &lt;&lt; 32) |
			/// nFileSizeLow.
			/// </summary>
			internal uint nFileSizeHigh;
			internal uint nFileSizeLow;
			internal uint dwReserved0;
			internal uint dwReserved1;

			/// <summary>
			/// Fixed inline buffer of 260 characters, as in the native struct; the marshaller stops
			/// the string at the first null.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
			internal string cFileName;

			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 14)]
			internal string cAlternateFileName;
		}
	}
}
