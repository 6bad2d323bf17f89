using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections;

namespace TORSATRA.SqlDriver.SDK {

	/// <summary>
	/// Escapes values that are placed inside T-SQL text.
	/// </summary>
	internal static class TorsatraSqlText {
		/// <summary>
		/// Doubles closing brackets so a name can sit inside [ ]; for example a]b becomes [a]]b].
		/// </summary>
		internal static string Identifier(string value) {
			return value == null ? null : value.Replace("]", "]]");
		}
		/// <summary>
		/// Doubles single quotes for N'...' literals; for example O'Neil becomes O''Neil.
		/// </summary>
		internal static string Literal(string value) {
			return value == null ? null : value.Replace("'", "''");
		}
	}
	
	/// <summary>
	/// This class wraps the database concept in TORSATRA.
	/// </summary>
	internal class TorsatraDatabase {
		internal string Name { get; private set; }
		internal bool IsSystemObject { get; private set; }

		private TorsatraServer server;

		/// <summary>
		/// Constructor used to associate form with database.
		/// </summary>
		/// <param name="name">The name of the database.</param>
		internal TorsatraDatabase(TorsatraServer server, string name) {
			this.Name = name;
			this.server = server;
		}
		/// <summary>
		/// Constructor used to create a database.
		/// </summary>
		/// <param name="name">The name of the database.</param>
		/// <param name="isSystemObject">Flag to determine if this database is a system object.</param>
		internal TorsatraDatabase(string name, bool isSystemObject) {
			this.Name = name;
			this.IsSystemObject = isSystemObject;
		}
		/// <summary>
		/// Creates the database.
		/// </summary>
		internal void Create() {

			// Create the database.
			string sqlCommand = String.Format("CREATE DATABASE [{0}] ", TorsatraSqlText.Identifier(this.Name));
			// Each step runs as its own command on the server connection. If a later ALTER fails,
			// the database that was just created stays in place.
			CommandWrapper command = Sql.CreateCommand(sqlCommand, server.SqlConnection);
			int recordsAffected = 0;
			Sql.ExecuteWithException(command, out recordsAffected);

			// Configure the database.
			sqlCommand = String.Format("ALTER DATABASE [{0}] SET AUTO_SHRINK ON ", TorsatraSqlText.Identifier(this.Name));
			command = Sql.CreateCommand(sqlCommand, server.SqlConnection);
			Sql.ExecuteWithException(command, out recordsAffected);
			sqlCommand = String.Format("ALTER DATABASE [{0}] SET RECOVERY SIMPLE ", TorsatraSqlText.Identifier(this.Name));
			command = Sql.CreateCommand(sqlCommand, server.SqlConnection);
			Sql.ExecuteWithException(command, out recordsAffected);
		}
	}

	/// <summary>
	/// This class wraps the backup concept in TORSATRA.
	/// </summary>
	internal class TorsatraBackup {
		internal string Database { get; set; }
		internal string BackupSetName { get; set; }
		internal string BackupSetDescription { get; set; }
		internal string BackupFilename { get; set; }
		internal string BackupPassword { get; private set; }
		/// <summary>
		/// Backs up a database in SQL.
		/// </summary>
		internal void SqlBackup(TorsatraServer server) {
			// NOINIT appends a new backup set to an existing file instead of overwriting it. STATS
			// = 10 reports progress every 10 percent.
			string sqlCommand = String.Format("BACKUP DATABASE [{0}] TO  DISK = N'{1}' WITH  DESCRIPTION = N'{2}', NOFORMAT, NOINIT,  NAME = N'{3}', NOSKIP, REWIND, NOUNLOAD,  STATS = 10 ", TorsatraSqlText.Identifier(this.Database), TorsatraSqlText.Literal(this.BackupFilename), TorsatraSqlText.Literal(this.BackupSetDescription), TorsatraSqlText.Literal(this.BackupSetName));
			// An empty password gives the same command as a null password.
			if(this.BackupPassword != null && this.BackupPassword != String.Empty) {
				sqlCommand += String.Format(", PASSWORD = N'{0}' ", TorsatraSqlText.Literal(this.BackupPassword));
			}
			CommandWrapper command = Sql.CreateCommand(sqlCommand, server.SqlConnection);
			int recordsAffected = 0;
			Sql.ExecuteWithException(command, out recordsAffected);
		}
		internal void SetPassword(string password) {
			this.BackupPassword = password;
		}
	}

	/// <summary>
	/// This class wraps the relocation file concept in TORSATRA.
	/// </summary>
	internal class TorsatraRelocateFile {
		internal string LogicalFileName { get; set; }
		internal string PhysicalFileName { get; set; }

		internal TorsatraRelocateFile(string logicalFileName, string physicalFileName) {
			this.LogicalFileName = logicalFileName;
			this.PhysicalFileName = physicalFileName;
		}
	}

	/// <summary>
	/// This class wraps the restore concept in TORSATRA.
	/// </summary>
	internal class TorsatraRestore {
		internal string Database { get; set; }
		internal string BackupFilename { get; set; }
		internal short FileNumber { get; set; }
		/// <summary>
		/// Starts empty so the empty-string checks below leave out PASSWORD when none was set.
		/// Passing null to SetPassword fails those checks and adds PASSWORD = N''.
		/// </summary>
		private string password = string.Empty;

		private ArrayList relocateFiles = new ArrayList();
		internal ArrayList RelocateFiles {
			get { return this.relocateFiles; }
		}

		internal DataTable ReadBackupHeader(TorsatraServer server) {

			// Create the sql command.
			string sqlCommand = String.Format("RESTORE HEADERONLY FROM  DISK = N'{0}' WITH NOUNLOAD ", TorsatraSqlText.Literal(this.BackupFilename));
			if(password != string.Empty) {
				sqlCommand += String.Format(", PASSWORD = N'{0}' ", TorsatraSqlText.Literal(password));
			}
			CommandWrapper command = Sql.CreateCommand(sqlCommand, server.SqlConnection);
			DataSet dataSet = Sql.ExecuteDataSetWithException(command);
			return Sql.GetSingleTable(dataSet);
		}

		internal DataTable ReadFileList(TorsatraServer server) {

			// Create the sql command.
			string sqlCommand = String.Format("RESTORE FILELISTONLY FROM  DISK = N'{0}' WITH NOUNLOAD,  FILE = {1} ", TorsatraSqlText.Literal(this.BackupFilename), this.FileNumber);
			if(password != string.Empty) {
				sqlCommand += String.Format(", PASSWORD = N'{0}' ", TorsatraSqlText.Literal(password));
			}
			CommandWrapper command = Sql.CreateCommand(sqlCommand, server.SqlConnection);
			DataSet dataSet = Sql.ExecuteDataSetWithException(command);
			return Sql.GetSingleTable(dataSet);
		}

		internal void SetPassword(string password) {
			this.password = password;
		}

		/// <summary>
		/// Restores a database in SQL.
		/// </summary>
		internal void SqlRestore(TorsatraServer server) {

			// Create the sql command.
			string sqlCommand = String.Format("RESTORE DATABASE [{0}] FROM  DISK = N'{1}' WITH  FILE = {2} ", TorsatraSqlText.Identifier(this.Database), TorsatraSqlText.Literal(this.BackupFilename), this.FileNumber);
			if(password != string.Empty) {
				sqlCommand += String.Format(", PASSWORD = N'{0}' ", TorsatraSqlText.Literal(password));
			}
			// Each entry moves one logical file to a new physical path. The list is untyped, so
			// any item that is not a TorsatraRelocateFile throws when cast in this loop.
			foreach(TorsatraRelocateFile file in this.RelocateFiles) {
				sqlCommand += String.Format(", MOVE N'{0}' TO N'{1}' ", TorsatraSqlText.Literal(file.LogicalFileName), TorsatraSqlText.Literal(file.PhysicalFileName));
			}
			// REPLACE overwrites an existing database of the same name without any check.
			sqlCommand += ", NOUNLOAD,  REPLACE,  STATS = 10 ";

			// Execute the sql command.
			CommandWrapper command = Sql.CreateCommand(sqlCommand, server.SqlConnection);
			int recordsAffected = 0;
			Sql.ExecuteWithException(command, out recordsAffected);
		}
	}

	/// <summary>
	/// This class wraps the version concept in TORSATRA.
	/// </summary>
	internal class TorsatraVersion {
		internal int Major { get; private set; }
		internal TorsatraVersion(int major) {
			this.Major = major;
		}
	}
}
