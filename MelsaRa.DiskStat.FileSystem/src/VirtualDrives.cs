/*
 * Builds drive entries from saved scan databases, one per database file. Failures are logged or
 * skipped, so callers always get a list, possibly empty, and never an exception.
 */
using System;
using System.Collections.Generic;
using MelsaRa.DiskStat.FileSystem.Database;
using MelsaRa.Shared.Lib.Base.Logging;

namespace MelsaRa.DiskStat.FileSystem
{
	public class VirtualDrives
	{
		public static List<VirtualDrive> GetAllDrives(List<string> analysisFilePaths)
		{
			List<VirtualDrive> virtualDriveList = new List<VirtualDrive>();
			try
			{
				Internals.Log?.Debug("GetAllDrives");

				foreach (string path in analysisFilePaths)
				{
					// Each path has its own catch, so one unreadable file does not stop the rest;
					// a null result is also skipped.
					try
					{
						VirtualDrive virtualDrive = LoadOneDrive(path);
						if (virtualDrive is not null)
						{
							virtualDriveList.Add(virtualDrive);
						}
					}
					catch { }
				}
			}
			catch (Exception ex)
			{
				Internals.Log?.Error("GetAllDrives", ex);
			}
			return virtualDriveList;
		}

		public static VirtualDrive LoadOneDrive(string fullPath)
		{
			Internals.Log?.Debug("FileDatabase: " + fullPath);
			try
			{
				using (FileDatabase fileDatabase = new FileDatabase(fullPath))
				{
					foreach (VirtualDrive virtualDrive in fileDatabase.FindVolumes())
					{
						Internals.Log?.Debug(string.Format("VirtualDriveList: DateCreated={0}", virtualDrive.DateCreated));
						// DatabasePath ties the drive to its file so later folder reads reopen the
						// same scan.
						virtualDrive.DatabasePath = fullPath;
						// Only the first volume in a database is returned; a database with no
						// volumes gives null.
						return virtualDrive;
					}
				}
			}
			catch (Exception ex)
			{
				Internals.Log?.Error("FileDatabase", ex);
			}
			return null;
		}
	}
}
