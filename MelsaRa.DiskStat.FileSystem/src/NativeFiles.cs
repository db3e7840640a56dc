/*
 * Walks the entries of one folder through the native find functions, handing back one NativeFile
 * per call and skipping the "." and ".." entries. The first call to Find opens a search on the
 * folder with a wildcard and keeps its handle; each later call advances that handle, and null
 * marks the end. Callers loop on Find until it returns null and then Dispose the instance, which
 * closes the search handle. FindOneFile looks up a single path with a handle of its own that it
 * closes before returning.
 */
using System;
using System.ComponentModel;
using MelsaRa.Shared.Lib.Base.FileEx;

namespace MelsaRa.DiskStat.FileSystem
{
	public class NativeFiles : IDisposable
	{
		/// <summary>
		/// Search handle from FindFirstFileEx, advanced by FindNextFile and closed in Dispose, or
		/// by the finalizer.
		/// </summary>
		private IntPtr FindHandle;
		private readonly string Path;
		private bool IsHandleOpened;
		private bool UseGetFileInformationByHandleEx;
		private bool Disposed;

		public NativeFiles(string path, bool useGetFileInformationByHandleEx)
		{
			if (path != null)
			{
				// Path is stored with a trailing separator so that appending "*" in Find searches
				// inside the folder; a null path leaves Path null and Find then always returns
				// null.
				Path = FileOps.AddMissingDirectorySeperator(path);
			}
			UseGetFileInformationByHandleEx = useGetFileInformationByHandleEx;
		}

		~NativeFiles()
		{
			Dispose(false);
		}

		public NativeFile Find()
		{
			if (Path is null) 
			{
				return null;
			}

			if (!IsHandleOpened)
			{
				IsHandleOpened = true;
				string fullName = FileOps.PrependMaxPathPrefix(Path);
				// The wildcard matches every entry, so for C:\Data\ the pattern is the prefixed
				// form of C:\Data\*.
				fullName += "*";
				FindHandle = NativeMethods.FindFirstFileEx(fullName, NativeMethods.FindexInfoLevels.FindExInfoStandard, out NativeMethods.Win32FindData findData, NativeMethods.FindexSearchOps.FindExSearchNameMatch, IntPtr.Zero, 0);
				if (FindHandle == NativeMethods.INVALID_HANDLE_VALUE)
				{
					// The parameterless Win32Exception reads the last Win32 error, which
					// FindFirstFileEx records because it is declared with SetLastError.
					throw new Win32Exception();
				}

				if (findData.cFileName != "." && findData.cFileName != "..")
				{
					return new NativeFile(findData, Path, UseGetFileInformationByHandleEx);
				}
				// A dot entry is skipped by calling Find again, which now takes the FindNextFile
				// branch because IsHandleOpened is set.
				return Find();
			}

			if (!NativeMethods.FindNextFile(FindHandle, out NativeMethods.Win32FindData findNextData))
			{
				// A false result ends the enumeration, whether no entries are left or the call
				// failed.
				return null;
			}

			if(findNextData.cFileName != "." && findNextData.cFileName != "..")
			{
				return new NativeFile(findNextData, Path, UseGetFileInformationByHandleEx);
			}
			return Find();
		}

		public static NativeFile FindOneFile(string fullPath, bool useGetFileInformationByHandleEx)
		{
			IntPtr handle = NativeMethods.FindFirstFileEx(FileOps.PrependMaxPathPrefix(fullPath), NativeMethods.FindexInfoLevels.FindExInfoStandard, out NativeMethods.Win32FindData findData, NativeMethods.FindexSearchOps.FindExSearchNameMatch, IntPtr.Zero, 0);
			if (handle != NativeMethods.INVALID_HANDLE_VALUE)
			{
				// The file's parent folder, so that FullPath is the path looked up.
				NativeFile file = new NativeFile(findData, FileOps.GetParent(fullPath), useGetFileInformationByHandleEx);
				NativeMethods.FindClose(handle);
				return file;
			}
			return null;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (Disposed)
			{
				return;
			}

			// The search handle is native, so the finalizer path closes it too.
			if (IsHandleOpened)
			{
				NativeMethods.FindClose(FindHandle);
			}

			Disposed = true;
		}
	}
}
