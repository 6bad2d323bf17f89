/*
 * Reads facts about a SQL Server instance and manages its databases through the one SqlConnection
 * that TorsatraServer holds. Server properties become a TorsatraServerInformation, sys.databases
 * rows become TorsatraDatabase items, and the drive list comes from xp_fixeddrives. Each property
 * read sends a new query through the private Query helper, so nothing is cached and every access
 * costs a round trip. KillDatabase opens the connection itself when it is not already open.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace TORSATRA.SqlDriver.SDK {

	/// <summary>
	/// This class wraps the server concept in TORSATRA. Nothing connects until a member is read;
	/// each member is answered by T-SQL on the given connection.
	/// </summary>
	internal class TorsatraServer {
		internal SqlConnection SqlConnection { get; private set; }

		internal TorsatraServer(SqlConnection sqlConnection) {
			this.SqlConnection = sqlConnection;
		}

		internal string Name {
			get { return this.SqlConnection.DataSource; }
		}

		internal TorsatraServerInformation Information {
			get {
				// The four SERVERPROPERTY values are cast to nvarchar, so each arrives as text and
				// can be read by name from the single row.
				DataRow row = Sql.GetSingleRow(this.Query("SELECT CAST(SERVERPROPERTY('ProductVersion') AS nvarchar(128)) AS VersionString, CAST(SERVERPROPERTY('InstanceDefaultDataPath') AS nvarchar(260)) AS MasterDBPath, CAST(SERVERPROPERTY('InstanceDefaultLogPath') AS nvarchar(260)) AS MasterDBLogPath, CAST(SERVERPROPERTY('InstanceDefaultBackupPath') AS nvarchar(260)) AS BackupDirectory"));
				// Trailing backslashes are cut from the three paths, so a value such as C:\Data\
				// becomes C:\Data.
				return new TorsatraServerInformation(Sql.ReadString(row, "VersionString"), Sql.ReadString(row, "MasterDBPath").TrimEnd('\\'), Sql.ReadString(row, "MasterDBLogPath").TrimEnd('\\'), Sql.ReadString(row, "BackupDirectory").TrimEnd('\\'));
			}
		}

		internal List<TorsatraDatabase> Databases {
			get {
				List<TorsatraDatabase> databases = new List<TorsatraDatabase>();
				// Database ids 1 to 4 are counted as system databases and give IsSystemObject
				// true.
				foreach (DataRow row in Sql.GetSingleTable(this.Query("SELECT name, CAST(CASE WHEN database_id <= 4 THEN 1 ELSE 0 END AS bit) AS IsSystemObject FROM sys.databases")).Rows) {
					databases.Add(new TorsatraDatabase(Sql.ReadString(row, "name"), Sql.ReadBoolean(row, "IsSystemObject")));
				}
				return databases;
			}
		}

		/// <summary>
		/// Drops the database after closing every other connection to it.
		/// </summary>
		internal void KillDatabase(string name) {
			if (this.SqlConnection.State != ConnectionState.Open)
				this.SqlConnection.Open();
			// WITH ROLLBACK IMMEDIATE rolls back the open transactions of other sessions, so
			// single-user mode is set at once and the drop can follow in the same batch.
			string sqlCommand = String.Format("ALTER DATABASE [{0}] SET SINGLE_USER WITH ROLLBACK IMMEDIATE DROP DATABASE [{0}] ", TorsatraSqlText.Identifier(name));
			int recordsAffected = 0;
			Sql.ExecuteWithException(Sql.CreateCommand(sqlCommand, this.SqlConnection), out recordsAffected);
		}

		/// <summary>
		/// Returns the server's fixed drives as root paths, for example C:\.
		/// </summary>
		internal List<string> GetAvailableFixedDiskDrives() {
			List<string> drives = new List<string>();
			foreach (DataRow row in Sql.GetSingleTable(this.Query("EXEC master.sys.xp_fixeddrives")).Rows) {
				drives.Add(Sql.ReadString(row, "drive") + @":\");
			}
			return drives;
		}

		private DataSet Query(string sqlCommand) {
			return Sql.ExecuteDataSetWithException(Sql.CreateCommand(sqlCommand, this.SqlConnection));
		}
	}

	/// <summary>
	/// The server's version and default folders.
	/// </summary>
	internal class TorsatraServerInformation {
		internal string VersionString { get; private set; }
		internal TorsatraVersion Version { get; private set; }
		internal string MasterDBPath { get; private set; }
		internal string MasterDBLogPath { get; private set; }
		internal string BackupDirectory { get; private set; }

		internal TorsatraServerInformation(string versionString, string masterDBPath, string masterDBLogPath, string backupDirectory) {
			this.VersionString = versionString;
			// Version keeps only the major number: 12.0.2000.8 splits on dots and yields 12. A
			// first part that is not numeric makes int.Parse throw.
			this.Version = new TorsatraVersion(int.Parse(versionString.Split('.')[0]));
			this.MasterDBPath = masterDBPath;
			this.MasterDBLogPath = masterDBLogPath;
			this.BackupDirectory = backupDirectory;
		}
	}
}
