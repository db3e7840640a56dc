/*
 * Base for the scan databases: it opens an SQLite connection to a file as soon as it is
 * constructed, closes it on Dispose, and offers one optional transaction plus typed column readers
 * that fall back to defaults. Subclasses query the volume, folder and file tables through
 * Connection.
 */
using System;
using System.Data.SQLite;

namespace MelsaRa.DiskStat.FileSystem.Database
{
	public class DatabaseBase : IDisposable
	{
		protected bool Disposed;
		protected const string TABLE_VOLUME = "volume";
		protected const string TABLE_FOLDER = "folder";
		protected const string TABLE_FILE = "file";
		protected SQLiteConnection Connection;
		private SQLiteTransaction SQLiteTransaction;

		public DatabaseBase(string fullPath)
		{
			this.FullPath = fullPath;
			// The connection opens in the constructor, so an unreadable path throws before any
			// query.
			this.Init();
		}

		~DatabaseBase()
		{
			this.Dispose(false);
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
			if (disposing && this.Connection is not null)
			{
				this.Connection.Close();
			}
			this.Disposed = true;
		}

		protected SQLiteConnectionStringBuilder ConnectionString
		{
			get
			{
				// A new builder is made on every read, built from the file path with in-memory
				// journaling, normal sync, and a fixed busy timeout and page size.
				return new SQLiteConnectionStringBuilder
				{
					DataSource = this.FullPath,
					JournalMode = SQLiteJournalModeEnum.Memory,
					SyncMode = SynchronizationModes.Normal,
					BusyTimeout = 30,
					PageSize = 32768,
				};
			}
		}

		private string FullPath { get; set; }

		public void Init()
		{
			this.Connection = new SQLiteConnection(this.ConnectionString.ToString());
			this.Connection.Open();
		}

		public void BeginTransaction()
		{
			// One transaction is tracked at a time; a second call replaces the stored one.
			this.SQLiteTransaction = this.Connection?.BeginTransaction();
		}

		public bool Commit()
		{
			// Returns false when no transaction is open, so a second Commit is a no-op.
			if (this.SQLiteTransaction is not null)
			{
				this.SQLiteTransaction.Commit();
				this.SQLiteTransaction = null;
				return true;
			}
			return false;
		}

		protected string SafeGetString(SQLiteDataReader reader, string colName)
		{
			// A missing column, a NULL or an unreadable value all give the fallback, so callers
			// cannot tell them from a stored empty string, 0 or DateTime.MinValue.
			try
			{
				int ord = reader.GetOrdinal(colName);
				if (!reader.IsDBNull(ord))
				{
					return reader.GetString(ord);
				}
			}
			catch { }
			return string.Empty;
		}

		protected long SafeGetLong(SQLiteDataReader reader, string colName)
		{
			try
			{
				int ord = reader.GetOrdinal(colName);
				if (!reader.IsDBNull(ord))
				{
					return reader.GetInt64(ord);
				}
			}
			catch { }
			return 0;
		}

		protected DateTime SafeGetDateTime(SQLiteDataReader reader, string colName)
		{
			try
			{
				int ord = reader.GetOrdinal(colName);
				if (!reader.IsDBNull(ord))
				{
					return reader.GetDateTime(ord);
				}
			}
			catch { }
			return DateTime.MinValue;
		}
	}
}
