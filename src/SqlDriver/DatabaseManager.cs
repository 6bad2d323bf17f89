using System;
using System.Text.RegularExpressions;
using TORSATRA.Framework;
using TORSATRA.Framework.Localization;

namespace TORSATRA.SqlDriver
{
	/// <summary>
	/// Holds the connection string of the database most recently opened through OpenDatabase. It is
	/// cleared by CloseDatabase.
	/// </summary>
	internal class DatabaseManager
	{
		private string connectionString = string.Empty;

		public string GetConnectionString()
		{
			return this.connectionString;
		}

		/// <summary>
		/// An existing database with no tables is reused rather than created again. An existing
		/// database that already has tables is refused. The database is deleted again only when
		/// this call created it and the script then failed.
		/// </summary>
		public bool CreateDatabase(string connectionString, string script, out string errorMessage)
		{
			errorMessage = string.Empty;
			bool result = true;						// Assume that this will work.
			bool databaseExists = false;			// Assume that the database doesn't already exist.

			// First check first to see whether the database exists and has good information.
			// In this case it is ok to have content in the database since it doesn't create the database.
			int tableCount = 0;

			// If the connection succeeds, the database already exists. Its table count decides
			// whether the database can be reused or must be refused.
			if (TestDatabaseConnection(connectionString, out tableCount, out errorMessage))
			{
				// The database connection is valid but if the table count is greater than 0 it is no good.
				if (tableCount > 0)
				{
					// The database already exists and has content.
					ConnectionBuilder connectionBuilder = new ConnectionBuilder(connectionString);
					errorMessage = Localizer.Localize("This database {0} already exists on the server {1} and contains data.  You should first delete the database from this instance of SQL Server before attempting to create a new database with the same name.", connectionBuilder.DatabaseName, connectionBuilder.ServerName);

					return false;
				}
				else
					databaseExists = true;	
			}

			// Clears any message the failed connection test left behind, because a database that
			// cannot be reached is the normal case before it is created.
			errorMessage = string.Empty;

			// If the database does not already exists then create it.
			if (!databaseExists)
			{
				EventManager.TraceInformation("Attempting to create database via SMO objects...");
				MaintenanceManager	maintainenceManager = MaintenanceManager.CreateIfSQLInstalled(out errorMessage);
				if (maintainenceManager != null)
					result = maintainenceManager.CreateDatabase(connectionString, out errorMessage);
				else
					result = false;
			}

			// If the database was actually created as above then we need to insert all the fundamental database objects.
			if (result)
			{
				// If the database wasn't successfully created then there is no work to do.  Happens if you turn on SQL server service.
				EventManager.TraceInformation("Creating database structure from embedded SQL scripts.");
				// The database is opened first, so the script runs against the connection string
				// that OpenDatabase records.
				result = OpenDatabase(connectionString, out errorMessage);

				if (result)
				{
					result &= ExecuteSQLScript(script);
					Sql.ReleaseConnection();

					EventManager.TraceInformation("Database creation complete.  Result={0}.", result.ToString());

					// If there is an error while attempting to update the database and this database was created
					// as part of this operation then we need to rollback the changes by deleting everything.
					if (!result && !databaseExists)
					{
						MaintenanceManager	maintainenceManager = MaintenanceManager.CreateIfSQLInstalled(out errorMessage);
						if (maintainenceManager != null)
						{
							EventManager.TraceError("An error was detected while attempting to create the database...deleting the database.");
							maintainenceManager.DeleteDatabase(connectionString, out errorMessage);
						}
					}
				}
			}

			return result;
		}

		private bool ExecuteSQLScript(string script)
		{
			bool result = true;

			// Break up the overall script into the individual script statements.
			string[] statements;
			// Splits the script on lines that begin with GO, ignoring case. Each batch between
			// separators runs as its own command, and the GO lines themselves are dropped.
			System.Text.RegularExpressions.Regex splitter = new Regex(@"^GO", RegexOptions.IgnoreCase | RegexOptions.Multiline);
			statements = splitter.Split(script);

			// Execute the commands to create the database.
			using (ConnectionWrapper connection = Sql.GetConnection())
			{

				// Execute each of the SQL script statements separately.  This appears to be necessary since different
				// support objects, such as the database schema, need to be executed discretely.
				foreach (string statement in statements)
				{
					// Empty pieces, such as the piece before a leading GO, are skipped and leave
					// the result unchanged.
					if (statement.Length > 0)
					{
						EventManager.TraceVerbose("Executing embedded SQL statement:\n{0}", statement);

						// Execute the script.
						CommandWrapper command = Sql.CreateCommand(statement, connection);
						int rowsAffected = 0;
						result = Sql.Execute(command, out rowsAffected);
					}

					// If an error occurs return with a non successful scenario.
					if (!result)
					{
						EventManager.TraceError("Error encountered while attempting to execute SQL statement:\n{0}", statement);
						// Stops at the first failing batch, so the batches after it are never run.
						break;
					}
				}
			}

			Sql.ReleaseConnection();
			
			return result;
		}

		public bool CloseDatabase()
		{
			bool result = false;
			ConnectionBuilder connectionBuilder = new ConnectionBuilder(this.connectionString);
			// Reads the server and database names before the connection string is cleared below.
			EventManager.TraceInformation("Ckosing database: DataSource={0} InitialCatalog={1}", connectionBuilder.ServerName, connectionBuilder.DatabaseName);

			Sql.ReleaseConnection();

			// Clears both the shared connection string and this manager's copy, so neither still
			// points at the closed database.
			Sql.ConnectionManager.SetConnectionString(string.Empty);
			this.connectionString = string.Empty;
			result = true;

			return result;
		}

		public bool OpenDatabase(string connectionString, out string errorMessage)
		{
			// Just make this method without the expectedTable parameter call the wider version of this method.
			errorMessage = string.Empty;
			return OpenDatabase(connectionString, string.Empty, out errorMessage);
		}


		/// <summary>
		/// When expectedTableName is empty, the structure check is skipped and any reachable
		/// database is accepted.
		/// </summary>
		public bool OpenDatabase(string connectionString, string expectedTableName, out string errorMessage)
		{
			errorMessage = string.Empty;
			bool result = true;
			ConnectionBuilder connectionBuilder = new ConnectionBuilder(connectionString);
			EventManager.TraceInformation("Attempting to open database: DataSource={0} InitialCatalog={1}", connectionBuilder.ServerName, connectionBuilder.DatabaseName);

			// Test the connection string.
			int tableCount = 0;
			bool structureClean = false;

			// Make sure we can make the connection.
			if (!Sql.ConnectionManager.TestConnection(connectionString, expectedTableName, out tableCount, out structureClean, out errorMessage))
			{
				EventManager.TraceError("Unable to connect to database: DataSource={0} InitialCatalog={1}", connectionBuilder.ServerName, connectionBuilder.DatabaseName);
				return false;
			}

			// Make sure that this database is intended to be used with this particular application.
			if (expectedTableName.Length > 0 && structureClean == false)
			{
				errorMessage = Localizer.Localize("The database {0} on server {1} does not appear to be designed for this application.", connectionBuilder.DatabaseName, connectionBuilder.ServerName);
				EventManager.TraceError(errorMessage);
				return false;
			}

			// If you made it here then open the database for use by setting the connection to this database.
			Sql.ConnectionManager.SetConnectionString(connectionString);

			EventManager.TraceInformation("Database successfully opened: DataSource={0} InitialCatalog={1}", connectionBuilder.ServerName, connectionBuilder.DatabaseName);
			this.connectionString = connectionString;

			return result;
		}

		/// <summary>
		/// The schema result from the test is discarded. Only reachability and the table count are
		/// returned.
		/// </summary>
		public bool TestDatabaseConnection(string connectionString, out int tableCount, out string errorMessage)
		{
			errorMessage = string.Empty;
			tableCount = 0;
			bool result = false;
			bool databaseSchemaValid = false;

			// Make sure you can connect to the database.
			result = Sql.ConnectionManager.TestConnection(connectionString, string.Empty, out tableCount, out databaseSchemaValid, out errorMessage);

			return result;
		}
	
		public bool BackupDatabase(string connectionString, string backupFilename, string backupPassword, out string errorMessage)
		{
			errorMessage = string.Empty;
			bool result = true;

			EventManager.TraceInformation("Attempting to backup a database via SMO objects...");
			MaintenanceManager	maintainenceManager = MaintenanceManager.CreateIfSQLInstalled(out errorMessage);
			// If no maintenance manager could be created, this method returns false and the
			// reason is in errorMessage.
			if (maintainenceManager != null)
				result = maintainenceManager.BackupDatabase(connectionString, backupFilename, backupPassword, out errorMessage);
			else
				result = false;

			return result;
		}

		public bool RestoreDatabase(string connectionString, string backupFilename, string backupPassword, out string errorMessage)
		{
			errorMessage = string.Empty;
			bool result = true;

			EventManager.TraceInformation("Attempting to restore a database via SMO objects...");
			MaintenanceManager	maintainenceManager = MaintenanceManager.CreateIfSQLInstalled(out errorMessage);
			// As with backup, a missing maintenance manager makes the result false and leaves the
			// reason in errorMessage.
			if (maintainenceManager != null)
				result = maintainenceManager.RestoreDatabase(connectionString, backupFilename, backupPassword, out errorMessage);
			else
				result = false;

			return result;
		}

		public bool DeleteDatabase(string connectionString, out string errorMessage)
		{
			errorMessage = string.Empty;
			bool result = true;

			EventManager.TraceInformation("Attempting to delete a database via SMO objects...");
			MaintenanceManager	maintainenceManager = MaintenanceManager.CreateIfSQLInstalled(out errorMessage);
			// As with backup, a missing maintenance manager makes the result false and leaves the
			// reason in errorMessage.
			if (maintainenceManager != null)
				result = maintainenceManager.DeleteDatabase(connectionString, out errorMessage);
			else
				result = false;
			
			return result;
		}
	}
}
