/*
 * Keeps the connection string of the currently open database and runs the database lifecycle on
 * top of the shared Sql helper. This covers creating a database and loading its schema from a
 * script, opening and closing, testing a connection, and backup, restore and delete through
 * MaintenanceManager. Opening succeeds only after Sql.ConnectionManager.TestConnection passes, and
 * only then is the string pushed to Sql.ConnectionManager and stored here. Closing clears both,
 * and IsClosed reads the stored copy. Operations report failure through a false return and an
 * errorMessage out parameter.
 */
using System;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Localization;

namespace TORSATRA.SqlDriver.SDK
{
    /// <summary>
    /// Manages everything concerned with the database
    /// </summary>
    #region DatabaseManager
    internal class DatabaseManager
    {
        /// <summary>
        /// Empty means no database is open. The value is set only by a successful OpenDatabase and
        /// cleared by CloseDatabase.
        /// </summary>
        private string connectionString = string.Empty;

        #region Properties
        /// <summary>
        /// Gets the connection string.
        /// </summary>
        internal string GetConnectionString()
        {
            return this.connectionString;
        }

        /// <summary>
        /// Indicates whether no database connection string is set.
        /// </summary>
        internal bool IsClosed()
        {
            return (connectionString == string.Empty);
        }
        #endregion
        
        #region CreateDatabase
        /// <summary>
        /// Creates a database for the specified connection string and runs the given script on it.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="script">The SQL script.</param>
        internal bool CreateDatabase(string connectionString, string script, out string errorMessage)
        {
            errorMessage = string.Empty;
            bool success = true;
            bool databaseAlreadyExists = false;

            int tableCount;
            // If the connection succeeds, the database already exists. When it has tables it is
            // refused, so existing data is never overwritten; when it is empty it is reused and
            // the SMO creation step is skipped. A failed connection is taken to mean that no
            // database exists yet.
            if (this.TestDatabaseConnection(connectionString, out tableCount, out errorMessage))
            {
                if (tableCount > 0)
                {
                    ConnectionBuilder connection =
                        new ConnectionBuilder(connectionString);

                    if (connection.IsCloud)
                    {
                        errorMessage = Localizer.Localize("A database already exists for company code {0} and contains data.  You should first delete the database from this instance of SQL Server before attempting to create a new database with the same name.", connection.CloudCompanyCode);
                    }
                    else
                    {
                        errorMessage = Localizer.Localize("This database {0} already exists on the server {1} and contains data.  You should first delete the database from this instance of SQL Server before attempting to create a new database with the same name.", connection.DatabaseName, connection.ServerName);
                    }

                    return false;
                }
                else
                {
                    databaseAlreadyExists = true;
                }
            }

            // Discards any message left by a failed connection test, so that text never reaches
            // the caller.
            errorMessage = string.Empty;
            if (!databaseAlreadyExists)
            {
                EventManager.TraceInformation("Attempting to create database via SMO objects...");

                // Create the database via SMO objects...
                // If this fails, we expect that the database connection will be
                // cancelled, and the database will not be created.
                MaintenanceManager maintenanceManager =
                    MaintenanceManager.CreateIfSQLInstalled(out errorMessage);

                // When no MaintenanceManager is returned, success becomes false and errorMessage
                // keeps whatever CreateIfSQLInstalled reported.
                if (maintenanceManager != null)
                {
                    success = maintenanceManager.CreateDatabase(connectionString, out errorMessage);
                }
                else
                {
                    success = false;
                }
            }

            if (success)
            {
                EventManager.TraceInformation("Creating database structure from embedded SQL scripts.");

                // Opening points Sql.ConnectionManager at the new database, so the script below
                // runs against it through Sql.GetConnection.
                success = OpenDatabase(connectionString, out errorMessage);
                if (success)
                {
                    success = success && ExecuteSQLScript(script, out errorMessage);

                    Sql.ReleaseConnection();

                    EventManager.TraceInformation("Database creation complete.  Result={0}.", success.ToString());

                    if (!success)
                    {
                        // Clean-up the database, we didn't createdatabase successfully.
                        if (!databaseAlreadyExists)
                        {
                            // Only a database created by this call is deleted on failure; a
                            // pre-existing empty one is left in place. The delete step's own
                            // message is appended on a new line after the script error.
                            MaintenanceManager maintenanceManager =
                                MaintenanceManager.CreateIfSQLInstalled(out errorMessage);

                            if (maintenanceManager != null)
                            {
                                string unused = string.Empty;
                                EventManager.TraceError("An error was detected while attempting to create the database...deleting the database.");
                                maintenanceManager.DeleteDatabase(connectionString, out unused);
                                errorMessage = Localizer.Localize("{0}\n{1}", errorMessage, unused);
                            }
                        }

                        // The final message wraps the accumulated text with either the cloud
                        // company account or the database and server names, depending on the
                        // connection type.
                        ConnectionBuilder connection =
                            new ConnectionBuilder(connectionString);

                        if (connection.IsCloud)
                        {
                            errorMessage = Localizer.Localize("An error was encountered while attempting to construct the database schema for company account {0}. {1}", connection.CloudDatabaseName, errorMessage);
                        }
                        else
                        {
                            errorMessage = Localizer.Localize("An error was encountered while attempting to construct the database schema on database {0} on server {1}. {2}", connection.DatabaseName, connection.ServerName, errorMessage);
                        }
                    }
                }
            }

            return success;
        }

        /// <summary>
        /// Splits the script into batches at every line that starts with GO, ignoring case, because
        /// GO is a batch separator and not a SQL statement. The batches run in order on one
        /// connection. The first failure stops the loop and puts the failing batch text into
        /// errorMessage. For example, "CREATE TABLE A (...)\nGO\nCREATE TABLE B (...)" yields two
        /// batches.
        /// </summary>
        private bool ExecuteSQLScript(string script, out string errorMessage)
        {
            bool success = true;
            errorMessage = string.Empty;

            string[] scriptGroup;
            Regex r = new Regex("^GO", RegexOptions.IgnoreCase | RegexOptions.Multiline);
            scriptGroup = r.Split(script);
            
            using (ConnectionWrapper connectionWrapper = Sql.GetConnection())
            {
                foreach (string scriptLine in scriptGroup)
                {
                    // Empty pieces are skipped and keep the previous success value. One example is
                    // the empty first piece that results when the script begins with GO.
                    if (scriptLine.Length > 0)
                    {
                        EventManager.TraceVerbose("Executing embedded SQL statement:\n{0}", scriptLine);
                        CommandWrapper commandWrapper = Sql.CreateCommand(scriptLine, connectionWrapper);
                        int unused = 0;
                        success = Sql.Execute(commandWrapper, out unused);
                    }

                    if (!success)
                    {
                        errorMessage = Localizer.Localize("Error encountered while attempting to execute SQL statement:\n{0}", scriptLine);
                        EventManager.TraceError("Error encountered while attempting to execute SQL statement:\n{0}", scriptLine);
                        break;
                    }
                }
            }

            Sql.ReleaseConnection();

            return success;
        }
        #endregion

        #region CloseDatabase
        /// <summary>
        /// Closes the database.
        /// </summary>
        internal bool CloseDatabase()
        {
            // Always returns true. It only traces, releases the shared connection and clears the
            // string in both Sql.ConnectionManager and this object, after which IsClosed reports
            // true.
            bool success = false;

            ConnectionBuilder connection =
                new ConnectionBuilder(connectionString);
            EventManager.TraceInformation("Closing database: DataSource={0} InitialCatalog={1}",
                connection.CompanyOrServerName,
                connection.DatabaseOrCloudDatabaseName);

            Sql.ReleaseConnection();
            Sql.ConnectionManager.SetConnectionString(string.Empty);
            this.connectionString = string.Empty;
            success = true;

            return success;
        }
        #endregion

        #region OpenDatabase
        /// <summary>
        /// Opens the specified database.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        internal bool OpenDatabase(string connectionString, out string errorMessage)
        {
            errorMessage = string.Empty;
            // An empty expected table name turns off the table check in the overload below.
            return OpenDatabase(connectionString, string.Empty, out errorMessage);
        }

        /// <summary>
        /// Opens the specified database, and verifies if it contains the expected table or not.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="expectedTableName">The expected table name.</param>
        internal bool OpenDatabase(string connectionString, string expectedTableName, out string errorMessage)
        {
            errorMessage = string.Empty;
            bool success = true;

            ConnectionBuilder connection =
                new ConnectionBuilder(connectionString);
            EventManager.TraceInformation("Attempting to open database: DataSource={0} InitialCatalog={1}",
                connection.CompanyOrServerName,
                connection.DatabaseOrCloudDatabaseName);

            bool hasExpectedTable = false;
            int unused = 0;
            // The test reports both whether the database can be reached and whether
            // expectedTableName exists; the table count is not needed here.
            if (!Sql.ConnectionManager.TestConnection(connectionString, expectedTableName, out unused, out hasExpectedTable, out errorMessage))
            {
                EventManager.TraceError("Unable to connect to database: DataSource={0} InitialCatalog={1}",
                    connection.CompanyOrServerName,
                    connection.DatabaseOrCloudDatabaseName);
                return false;
            }

            // A reachable database that lacks the expected table still fails. Nothing is stored in
            // that case, so the previously open database, if any, stays current.
            if (expectedTableName.Length > 0 && !hasExpectedTable)
            {
                if (connection.IsCloud)
                {
                    errorMessage = Localizer.Localize("The database for company code {0} does not appear to be designed for this application.", connection.CloudCompanyCode);
                }
                else
                {
                    errorMessage = Localizer.Localize("The database {0} on server {1} does not appear to be designed for this application.", connection.DatabaseName, connection.ServerName);
                }

                EventManager.TraceError(errorMessage);
                return false;
            }
            
            // The shared connection string is switched only after both checks pass, and is then
            // recorded locally.
            Sql.ConnectionManager.SetConnectionString(connectionString);

            EventManager.TraceInformation("Database successfully opened: DataSource={0} InitialCatalog={1}",
                    connection.CompanyOrServerName,
                    connection.DatabaseOrCloudDatabaseName);
            this.connectionString = connectionString;

            return success;
        }
        #endregion

        #region TestDatabaseConnection
        /// <summary>
        /// Tests the database connection, and returns a value indicating
        /// of the database was successfully opened.
        /// </summary>
        internal bool TestDatabaseConnection(string connectionString, out int tableCount, out string errorMessage)
        {
            errorMessage = string.Empty;
            tableCount = 0;
            bool success = false;

            bool unused = false;
            // Passes an empty table name, so only reachability and the table count matter.
            // CreateDatabase uses the count to tell an empty database from one that holds data.
            success = Sql.ConnectionManager.TestConnection(connectionString, string.Empty, out tableCount, out unused, out errorMessage);
            return success;
        }
        #endregion
        
        #region Database Maintenance
        /// <summary>
        /// Backup, restore and delete follow the same pattern: each goes through
        /// MaintenanceManager, and when CreateIfSQLInstalled returns null they return false with
        /// the message it produced.
        /// </summary>
        internal bool BackupDatabase(string connectionString, string backupFilename, string backupPassword, out string errorMessage)
        {
            errorMessage = string.Empty;
            bool success = false;

            EventManager.TraceInformation("Attempting to backup a database via SMO objects...");
            MaintenanceManager maintenanceManager = MaintenanceManager.CreateIfSQLInstalled(out errorMessage);
            if (maintenanceManager != null)
            {
                success = maintenanceManager.BackupDatabase(connectionString, backupFilename, backupPassword, out errorMessage);
            }

            return success;
        }

        internal bool RestoreDatabase(string connectionString, string backupFilename, string backupPassword, out string errorMessage)
        {
            errorMessage = string.Empty;
            bool success = false;

            EventManager.TraceInformation("Attempting to restore a database via SMO objects...");
            MaintenanceManager maintenanceManager = MaintenanceManager.CreateIfSQLInstalled(out errorMessage);
            if (maintenanceManager != null)
            {
                success = maintenanceManager.RestoreDatabase(connectionString, backupFilename, backupPassword, out errorMessage);
            }

            return success;
        }

        internal bool DeleteDatabase(string connectionString, out string errorMessage)
        {
            errorMessage = string.Empty;
            bool success = false;

            EventManager.TraceInformation("Attempting to delete a database via SMO objects...");
            MaintenanceManager maintenanceManager = MaintenanceManager.CreateIfSQLInstalled(out errorMessage);
            if (maintenanceManager != null)
            {
                success = maintenanceManager.DeleteDatabase(connectionString, out errorMessage);
            }

            return success;
        }
        #endregion
    }
    #endregion
}
