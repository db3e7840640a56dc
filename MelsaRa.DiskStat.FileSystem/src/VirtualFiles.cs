/*
 * Enumerates one folder of a saved scan, one VirtualFile per Find call, in one of two modes fixed
 * at construction. Without read-ahead, the first call opens the scan's database file, reads the
 * whole folder into a stack, and later calls pop from it. With read-ahead, a MemoryDatabase per
 * root volume is loaded once and shared by all instances through a static dictionary; each
 * instance resolves its folder id once and then steps through files by index. Shared databases
 * stay loaded until ReleaseMemoryDatabase removes them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using MelsaRa.DiskStat.FileSystem.Database;
using MelsaRa.Shared.Lib.Base.FileEx;

namespace MelsaRa.DiskStat.FileSystem
{
	public class VirtualFiles : IDisposable
	{
		private readonly AbstractObject Parent;
		private readonly bool ReadAhead;
		private Stack<VirtualFile> VirtualFileList;

		private int FileIndex;

		private bool Disposed;

		/// <summary>
		/// Shared across all instances and threads, keyed by root volume, and loaded on first use.
		/// </summary>
		private static ConcurrentDictionary<AbstractVolume, MemoryDatabase> MemoryDatabases = new ConcurrentDictionary<AbstractVolume, MemoryDatabase>();
		private static readonly Object MemoryDatabasesLock = new Object();
		/// <summary>
		/// -1 means the folder has not been looked up in the memory database yet.
		/// </summary>
		private long FolderID = -1;

		public VirtualFiles(AbstractObject parent, bool readAhead)
		{
			this.Parent = parent;
			this.ReadAhead = readAhead;
		}

		~VirtualFiles()
		{
			this.Dispose(false);
		}

		public VirtualFile Find()
		{
			if (!this.ReadAhead)
			{
				return this.FindFileDatabase();
			}
			return this.FindMemoryDatabase();
		}

		private VirtualFile FindFileDatabase()
		{
			// The file is read only while VirtualFileList is null, so an empty folder is not read
			// again; a missing parent, root volume or database path makes every call return null.
			if (this.VirtualFileList is null && this.Parent?.RootVolume is not null && !string.IsNullOrEmpty(this.Parent.RootVolume.DatabasePath))
			{
				using (FileDatabase fileDatabase = new FileDatabase(this.Parent.RootVolume.DatabasePath))
				{
					this.VirtualFileList = fileDatabase.ReadFolder(this.Parent.FullPath);
				}
			}
			// Pop returns entries in reverse of the order they were pushed.
			return this.VirtualFileList?.Count > 0 ? this.VirtualFileList.Pop() : null;
		}

		public static VirtualFile FindOneFile(string fullPath, AbstractObject parent)
		{
			if (parent is not null && parent.RootVolume is not null && !string.IsNullOrEmpty(parent.RootVolume.DatabasePath))
			{
				using (FileDatabase fileDatabase = new FileDatabase(parent.RootVolume.DatabasePath))
				{
					return fileDatabase.FindOneFile(fullPath);
				}
			}
			return null;
		}

		private VirtualFile FindMemoryDatabase()
		{
			MemoryDatabase memoryDatabase = null;
			// The lookup, load and add run under one lock so that two threads cannot load the same
			// volume at the same time.
			lock (MemoryDatabasesLock)
			{
				if (this.Parent?.RootVolume is not null && !MemoryDatabases.TryGetValue(this.Parent.RootVolume, out memoryDatabase))
				{
					memoryDatabase = new MemoryDatabase(this.Parent.RootVolume);
					memoryDatabase.ReadToMemory();
					MemoryDatabases.TryAdd(this.Parent.RootVolume, memoryDatabase);
				}
			}

			if (memoryDatabase is not null && this.FolderID < 0)
			{
				this.FolderID = memoryDatabase.ReadFolderID(this.Parent?.FullPath);
				// The index restarts at 0 once the folder id is known, and each call then moves on
				// by one.
				this.FileIndex = 0;
			}
			return memoryDatabase?.ReadFile(this.FolderID, this.FileIndex++);
		}

		public static void ReleaseMemoryDatabase(AbstractVolume abstractVolume)
		{
			lock (MemoryDatabasesLock)
			{
				if (MemoryDatabases.TryRemove(abstractVolume, out MemoryDatabase memoryDatabase))
				{
					// Removal plus Dispose is the only place a shared memory database is freed;
					// instance Dispose never touches it.
					memoryDatabase?.Dispose();
				}
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (this.Disposed)
			{
				return;
			}

			if (disposing)
			{
				if (this.VirtualFileList is not null)
				{
					this.VirtualFileList = null;
				}
			}

			this.Disposed = true;
		}
	}
}
