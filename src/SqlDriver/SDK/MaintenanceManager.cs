/*
 * Runs maintenance against a SQL Server instance: it lists local instances from the registry,
 * lists databases, backs up, restores, creates and deletes a database, and browses the server's
 * own file system. Most operations follow one path: build a server-level connection from the given
 * connection string, wrap it in a TorsatraServer, probe that the server answers, require major
 * version 9 or later, then act. Failures come back as a false result plus an errorMessage rather
 * than an exception. Caught exceptions are logged, and their message is joined to the inner
 * exception's message. The class keeps no instance state between calls.
 */
namespace TORSATRA.SqlDriver.SDK {
    using TORSATRA.Framework.SDK;
    using TORSATRA.Framework.SDK.Localization;

    using Microsoft.Win32;

    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.IO;

    internal class MaintenanceManager {
        private const string DATABASE_EXTENSION = ".mdf";
        private const string LOGFILE_EXTENSION = ".ldf";

        /// <summary>
        /// Builds and throws away one TorsatraBackup and one TorsatraRestore; if constructing
        /// either one throws, CreateIfSQLInstalled catches it and returns null instead of an
        /// instance.
        /// </summary>
        private MaintenanceManager() {
            new TorsatraBackup();
            new TorsatraRestore();
        }

        /// <summary>
        /// The only way to get an instance from outside, since the constructor is private. Any
        /// exception from the constructor is logged and reported as SQL Server Express not being
        /// installed, with a null return; on success errorMessage stays empty.
        /// </summary>
        internal static MaintenanceManager CreateIfSQLInstalled(out string errorMessage) {
            errorMessage = String.Empty;
            try {
                MaintenanceManager maintenanceManager = new MaintenanceManager();
                return maintenanceManager;
            } catch (Exception ex) {
                EventManager.LogException(ex);
                errorMessage = Localizer.Localize("This operation cannot be performed because Microsoft SQL Server Express is not installed on this machine.");
                return null;
            }
        }

        /// <summary>
        /// Lists SQL Server instances installed on this machine from the InstalledInstances value
        /// under HKLM. The default instance, MSSQLSERVER, is addressed by the bare machine name and
        /// a named one as machine\instance. On machine PC1 with instances MSSQLSERVER and
        /// SQLEXPRESS, the result is PC1 and PC1\SQLEXPRESS. A missing key or value gives an empty
        /// list.
        /// </summary>
        internal List<string> GetSqlServersViaRegistry() {
            List<string> servers = new List<string>();

            RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server");
            if (registryKey != null) {
                object installedInstances = registryKey.GetValue("InstalledInstances");
                if (installedInstances != null) {
                    foreach (string instance in (string[])installedInstances) {
                        if (instance == "MSSQLSERVER") {
                            servers.Add(Environment.MachineName);
                        } else {
                            servers.Add(Environment.MachineName + @"\" + instance);
                        }
                    }
                }
            }
            return servers;
        }

        /// <summary>
        /// Accepts major version 9 or higher, which is SQL Server 2005 onward and matches the
        /// callers' error text: a 2000 server reports 8 and is rejected, while 2008 reports 10 and
        /// passes.
        /// </summary>
        private bool IsValidSQLServer(TorsatraServer server) {
            if (server.Information.Version.Major >= 9) {
                return true;
            } else {
                return false;
            }
        }

        /// <summary>
        /// Fills databases with the names of the server's non-system databases, sorted. The list is
        /// cleared first, so on a failed connection or version check it comes back empty, while an
        /// exception partway through the loop leaves the names added so far. Unlike the other
        /// operations, it connects with serverConnectionString exactly as given.
        /// </summary>
        internal bool GetDatabases(string serverConnectionString, List<string> databases, out string errorMessage) {
            errorMessage = String.Empty;
            databases.Clear();

            bool result = false;
            try {
                ConnectionBuilder connectionBuilder = new ConnectionBuilder(serverConnectionString);

                using (SqlConnection sqlConnection = new SqlConnection(serverConnectionString)) {
                    TorsatraServer server = new TorsatraServer(sqlConnection);
                    // Each early return leaves the using block, so the connection is still
                    // disposed; the probe's own message fills the second placeholder of the
                    // localized text.
                    if (CanConnectToServer(server, out errorMessage) == false) {
                        errorMessage = Localizer.Localize("The specified server {0} is not accessible or cannot be found.  Please verify that the name is correct and that SQL Server is configured to allow remote connections\n\n{1}", server.Name, errorMessage);
                        return false;
                    }
                    if (IsValidSQLServer(server) == false) {
                        errorMessage = Localizer.Localize("This operation can only be performed on a SQL Server 2005 or later database.  The server you are attached to is version {0}.", server.Information.VersionString);
                        return false;
                    }

                    foreach (TorsatraDatabase database in server.Databases) {
                        if (database.IsSystemObject == false)
                            databases.Add(database.Name);
                    }
                    databases.Sort();

                    result = true;
                }
            } catch (Exception ex) {
                EventManager.LogException(ex);
                errorMessage = ex.Message;
                if (ex.InnerException != null) {
                    errorMessage += ex.InnerException.Message;
                }
            }

            return result;
        }

        /// <summary>
        /// Backs up the database named in connectionString into backupFilename after the
        /// connectivity and version checks, labelling the set with localized name and description
        /// text built from that database name. An empty password means no password is set; a null
        /// one throws inside the try and comes back as false with the exception message.
        /// </summary>
        internal bool BackupDatabase(string connectionString, string backupFilename, string backupPassword, out string errorMessage) {
            errorMessage = String.Empty;

            bool result = false;
            try {
                using (SqlConnection sqlConnection = new SqlConnection(ConnectionBuilder.GetServerConnectionString(connectionString))) {
                    TorsatraServer server = new TorsatraServer(sqlConnection);
                    if (CanConnectToServer(server, out errorMessage) == false) {
                        errorMessage = Localizer.Localize("The specified server {0} is not accessible or cannot be found.  Please verify that the name is correct and that SQL Server is configured to allow remote connections\n\n{1}", server.Name, errorMessage);
                        return false;
                    }
                    if (IsValidSQLServer(server) == false) {
                        errorMessage = Localizer.Localize("This operation can only be performed on a SQL Server 2005 or later database.  The server you are attached to is version {0}.", server.Information.VersionString);
                        return false;
                    }

                    ConnectionBuilder connectionBuilder = new ConnectionBuilder(connectionString);

                    TorsatraBackup backup = new TorsatraBackup();
                    backup.Database = connectionBuilder.DatabaseName;
                    backup.BackupFilename = backupFilename;
                    backup.BackupSetName = Localizer.Localize("{0} Backup", connectionBuilder.DatabaseName);
                    backup.BackupSetDescription = Localizer.Localize("Full backup of {0} database", connectionBuilder.DatabaseName);
                    if (backupPassword.Length > 0)
                        backup.SetPassword(backupPassword);
                    
                    backup.SqlBackup(server);
                    result = true;
                }
            } catch (Exception ex) {
                EventManager.LogException(ex);
                errorMessage = ex.Message;
                if (ex.InnerException != null) {
                    errorMessage += ex.InnerException.Message;
                }
            }

            return result;
        }

        /// <summary>
        /// Restores backupFilename into the database named in connectionString. Beyond the usual
        /// checks, it requires the CREATE ANY DATABASE permission. The data and log files are
        /// pointed at the server's master database folders before the restore runs; if that setup
        /// fails, its message is returned and no restore is attempted.
        /// </summary>
        internal bool RestoreDatabase(string connectionString, string backupFilename, string backupPassword, out string errorMessage) {
            errorMessage = String.Empty;

            bool result = false;
            try {
                using (SqlConnection sqlConnection = new SqlConnection(ConnectionBuilder.GetServerConnectionString(connectionString))) {
                    TorsatraServer server = new TorsatraServer(sqlConnection);
                    if (CanConnectToServer(server, out errorMessage) == false) {
                        errorMessage = Localizer.Localize("The specified server {0} is not accessible or cannot be found.  Please verify that the name is correct and that SQL Server is configured to allow remote connections\n\n{1}", server.Name, errorMessage);
                        return false;
                    }
                    if (IsValidSQLServer(server) == false) {
                        errorMessage = Localizer.Localize("This operation can only be performed on a SQL Server 2005 or later database.  The server you are attached to is version {0}.", server.Information.VersionString);
                        return false;
                    }
                    if (HasPermissionToCreateDatabase(server) == false) {
                        errorMessage = Localizer.Localize("This operation can only be performed by a user that is granted permission to create a database.  You do not have the 'CREATE ANY DATABASE' permission.  You may need to be an administrator on this machine.  ");
                        return false;
                    }

                    ConnectionBuilder connectionBuilder = new ConnectionBuilder(connectionString);

                    TorsatraRestore restore = new TorsatraRestore();
                    restore.Database = connectionBuilder.DatabaseName;
                    restore.BackupFilename = backupFilename;
                    // The header table lists one row per backup set in the file, and the last
                    // row's Position is used: with three sets in rows 0 to 2, row 2's Position is
                    // chosen. An empty table makes the index -1 and throws, which the catch turns
                    // into false.
                    DataTable dataTable = restore.ReadBackupHeader(server);
                    restore.FileNumber = Sql.ReadShortInt(dataTable.Rows[dataTable.Rows.Count - 1], "Position");
                    if (backupPassword.Length > 0)
                        restore.SetPassword(backupPassword);

                    // AddRelocationFiles sets errorMessage itself, so on false its message is what
                    // the caller receives and result stays false.
                    if (AddRelocationFiles(restore, server, connectionBuilder.DatabaseName, out errorMessage)) {
                        restore.SqlRestore(server);
                        result = true;
                    }
                }
            } catch (Exception ex) {
                EventManager.LogException(ex);
                errorMessage = ex.Message;
                if (ex.InnerException != null) {
                    errorMessage += ex.InnerException.Message;
                }
            }

            return result;
        }

        /// <summary>
        /// Reads the backup's file list and points its data file and log file at new paths named
        /// after the target database. Rows of Type D give the data file and rows of Type L the log
        /// file; other types are ignored. When several rows share a type the last one read wins, so
        /// one file of each kind is moved. If either kind is missing, CheckNonEmpty throws and the
        /// method returns false with that message.
        /// </summary>
        private bool AddRelocationFiles(TorsatraRestore restore, TorsatraServer server, string databaseName, out string errorMessage) {
            errorMessage = String.Empty;

            bool result = false;
            try {
                DataTable dataTable = restore.ReadFileList(server);

                string dataLogicalName = String.Empty;
                string logLogicalName = String.Empty;

                foreach (DataRow dataRow in dataTable.Rows) {
                    string type = Sql.ReadString(dataRow, "Type");
                    switch (type) {
                        case "D":
                            dataLogicalName = Sql.ReadString(dataRow, "LogicalName");
                            break;
                        case "L":
                            logLogicalName = Sql.ReadString(dataRow, "LogicalName");
                            break;
                    }
                }

                ArgumentValidation.CheckNonEmpty(dataLogicalName, "dataLogicalName");
                ArgumentValidation.CheckNonEmpty(logLogicalName, "logLogicalName");

                // For database Sched with a master data path of C:\Data, the data file goes to
                // C:\Data\Sched.mdf; the log goes under the master log path as Sched.ldf.
                restore.RelocateFiles.Add(new TorsatraRelocateFile(dataLogicalName, server.Information.MasterDBPath + @"\" + databaseName + DATABASE_EXTENSION));
                restore.RelocateFiles.Add(new TorsatraRelocateFile(logLogicalName,  server.Information.MasterDBLogPath + @"\" + databaseName + LOGFILE_EXTENSION));

                result = true;
            } catch (Exception ex) {
                EventManager.LogException(ex);
                errorMessage = ex.Message;
                if (ex.InnerException != null) {
                    errorMessage += ex.InnerException.Message;
                }
            }

            return result;
        }

        /// <summary>
        /// Drops the database named in connectionString, refusing when it is the same server and
        /// database that Sql is using, compared without regard to case. With Sql on PC1\SQLEXPRESS
        /// and Snap, a request for pc1\sqlexpress and SNAP is refused. No connectivity, version or
        /// permission check runs first, so any such problem surfaces only as an exception caught
        /// below.
        /// </summary>
        internal bool DeleteDatabase(string connectionString, out string errorMessage) {
            errorMessage = String.Empty;

            bool result = false;
            try {
                ConnectionBuilder connectionBuilder = new ConnectionBuilder(connectionString);
                if ((connectionBuilder.ServerName.ToLower() == Sql.ServerName.ToLower()) && (connectionBuilder.DatabaseName.ToLower() == Sql.DatabaseName.ToLower())) {
                    errorMessage = Localizer.Localize("A database cannnot be deleted when it is currently being used.");
                    return false;
                }

                using (SqlConnection sqlConnection = new SqlConnection(ConnectionBuilder.GetServerConnectionString(connectionString))) {
                    TorsatraServer server = new TorsatraServer(sqlConnection);

                    server.KillDatabase(connectionBuilder.DatabaseName);

                    result = true;
                }
            } catch (Exception ex) {
                EventManager.LogException(ex);
                errorMessage = ex.Message;
                if (ex.InnerException != null) {
                    errorMessage += ex.InnerException.Message;
                }
            }

            return result;
        }

        /// <summary>
        /// Creates the database named in connectionString after checking, in order, that the server
        /// answers, is version 9 or later, grants CREATE ANY DATABASE and has no database of that
        /// name yet. The first check that fails sets the message and stops the method.
        /// </summary>
        internal bool CreateDatabase(string connectionString, out string errorMessage) {
            errorMessage = String.Empty;

            bool result = false;
            try {
                ConnectionBuilder connectionBuilder = new ConnectionBuilder(connectionString);

                using (SqlConnection sqlConnection = new SqlConnection(ConnectionBuilder.GetServerConnectionString(connectionString))) {
                    TorsatraServer server = new TorsatraServer(sqlConnection);
                    if (CanConnectToServer(server, out errorMessage) == false) {
                        errorMessage = Localizer.Localize("The specified server {0} is not accessible or cannot be found.  Please verify that the name is correct and that SQL Server is configured to allow remote connections.\n\n{1}", server.Name, errorMessage);
                        return false;
                    }
                    if (IsValidSQLServer(server) == false) {
                        errorMessage = Localizer.Localize("This operation can only be performed on a SQL Server 2005 or later database.  The server you are attached to is version {0}.", server.Information.VersionString);
                        return false;
                    }
                    if (HasPermissionToCreateDatabase(server) == false) {
                        errorMessage = Localizer.Localize("This operation can only be performed by a user that is granted permission to create a database.  You do not have the 'CREATE ANY DATABASE' permission on the server {0}.  You may need to be an administrator on the server.  ", server.Name);
                        return false;
                    }
                    if (IsDatabaseAlreadyOnServer(server, connectionBuilder.DatabaseName) == true) {
                        errorMessage = Localizer.Localize("The database {0} already exists on this SQL Server.  Please choose an alternate name.", connectionBuilder.DatabaseName);
                        return false;
                    }

                    TorsatraDatabase database = new TorsatraDatabase(server, connectionBuilder.DatabaseName);
                    database.Create();

                    result = true;
                }
            } catch (Exception ex) {
                EventManager.LogException(ex);
                errorMessage = ex.Message;
                if (ex.InnerException != null) {
                    errorMessage += ex.InnerException.Message;
                }
            }

            return result;
        }

        /// <summary>
        /// Asks the server for the current login's server-level permissions filtered to CREATE ANY
        /// DATABASE, and any returned row means the permission is held. An exception is logged and
        /// read as no permission, as is a null table, so callers can't tell a failed query from a
        /// missing grant.
        /// </summary>
        private bool HasPermissionToCreateDatabase(TorsatraServer server) {
            bool result = false;
            try {
                string queryString = "SELECT * from sys.fn_my_permissions(NULL,'SERVER') WHERE permission_name='CREATE ANY DATABASE'";

                CommandWrapper command = new CommandWrapper(queryString, server.SqlConnection);

                DataSet dataSet = Sql.ExecuteDataSetWithException(command);
                DataTable dataTable = Sql.GetSingleTable(dataSet);
                if (dataTable != null) {
                    result = dataTable.Rows.Count > 0;
                }
            } catch (Exception ex) {
                EventManager.LogException(ex);
            }
            return result;
        }

        /// <summary>
        /// Compares names upper-cased, so MySched and MYSCHED count as the same database; the loop
        /// stops at the first match.
        /// </summary>
        private bool IsDatabaseAlreadyOnServer(TorsatraServer server, string databaseName) {
            bool result = false;
            foreach (TorsatraDatabase database in server.Databases) {
                if (database.Name.ToUpper() == databaseName.ToUpper()) {
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Reading the major version is the probe: the value itself is unused, but any exception
        /// that read throws counts as not connected. The exception text becomes errorMessage, which
        /// callers place inside their own localized message.
        /// </summary>
        private bool CanConnectToServer(TorsatraServer server, out string errorMessage) {
            errorMessage = String.Empty;

            bool result = false;
            try {
                int version = server.Information.Version.Major;
                result = true;
            } catch (Exception ex) {
                EventManager.LogException(ex);
                errorMessage = ex.Message;
                if (ex.InnerException != null) {
                    errorMessage += ex.InnerException.Message;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the backup folder the server reports for itself; backupDirectory stays empty
        /// when a check fails.
        /// </summary>
        internal bool GetDefaultBackupDirectory(string connectionString, out string backupDirectory, out string errorMessage) {
            bool result = false;
            errorMessage = String.Empty;
            backupDirectory = String.Empty;

            try {
                ConnectionBuilder connectionBuilder = new ConnectionBuilder(connectionString);

                using (SqlConnection sqlConnection = new SqlConnection(ConnectionBuilder.GetServerConnectionString(connectionString))) {
                    TorsatraServer server = new TorsatraServer(sqlConnection);
                    if (CanConnectToServer(server, out errorMessage) == false) {
                        errorMessage = Localizer.Localize("The specified server {0} is not accessible or cannot be found.  Please verify that the name is correct and that SQL Server is configured to allow remote connections.\n\n{1}", server.Name, errorMessage);
                        return false;
                    }
                    if (IsValidSQLServer(server) == false) {
                        errorMessage = Localizer.Localize("This operation can only be performed on a SQL Server 2005 or later database.  The server you are attached to is version {0}.", server.Information.VersionString);
                        return false;
                    }

                    backupDirectory = server.Information.BackupDirectory;
                    result = true;
                }
            } catch (Exception ex) {
                EventManager.LogException(ex);
                errorMessage = ex.Message;
                if (ex.InnerException != null) {
                    errorMessage += ex.InnerException.Message;
                }
            }

            return result;
        }

        /// <summary>
        /// Lists one level of a folder on the SQL Server's machine, not the client's, and appends
        /// to the caller's lists without clearing them. An empty path lists the server's fixed
        /// drives as directory names and leaves fileNames alone.
        /// </summary>
        internal bool ReadDirectory(string connectionString, string path, List<string> directoryNames, List<string> fileNames, out string errorMessage) {
            bool result = false;
            errorMessage = String.Empty;

            try {
                ConnectionBuilder connectionBuilder = new ConnectionBuilder(connectionString);

                using (SqlConnection sqlConnection = new SqlConnection(ConnectionBuilder.GetServerConnectionString(connectionString))) {
                    TorsatraServer server = new TorsatraServer(sqlConnection);
                    if (CanConnectToServer(server, out errorMessage) == false) {
                        errorMessage = Localizer.Localize("The specified server {0} is not accessible or cannot be found.  Please verify that the name is correct and that SQL Server is configured to allow remote connections.\n\n{1}", server.Name, errorMessage);
                        return false;
                    }
                    if (IsValidSQLServer(server) == false) {
                        errorMessage = Localizer.Localize("This operation can only be performed on a SQL Server 2005 or later database.  The server you are attached to is version {0}.", server.Information.VersionString);
                        return false;
                    }

                    if (path == String.Empty) {
                        foreach (string driveName in server.GetAvailableFixedDiskDrives()) {
                            directoryNames.Add(driveName);
                        }
                    } else {
                        // xp_dirtree with depth 1 and file flag 1 returns the immediate children,
                        // with a file column that is 0 for folders and each name in the
                        // subdirectory column. The path goes in as a parameter, not spliced into
                        // the SQL text.
                        string queryString = "EXEC master.sys.xp_dirtree @path, 1, 1";

                        CommandWrapper command = new CommandWrapper(queryString, server.SqlConnection);
                        command.Command.Parameters.AddWithValue("@path", path);

                        DataSet ds = Sql.ExecuteDataSet(command);
                        DataTable directoryTable = Sql.GetSingleTable(ds);
                        foreach (DataRow dataRow in directoryTable.Rows) {
                            if (Sql.ReadInt(dataRow, "file") == 0) {
                                directoryNames.Add(Sql.ReadString(dataRow, "subdirectory"));
                            } else {
                                fileNames.Add(Sql.ReadString(dataRow, "subdirectory"));
                            }
                        }
                    }
                    result = true;
                }
            } catch (Exception ex) {
                EventManager.LogException(ex);
                errorMessage = ex.Message;
                if (ex.InnerException != null) {
                    errorMessage += ex.InnerException.Message;
                }
            }

            return result;
        }

        /// <summary>
        /// Reports whether filename exists by listing its folder through ReadDirectory and
        /// comparing each listed file to the bare name without regard to case, so snap.bak matches
        /// SNAP.BAK. isError is true when the listing failed, and a false result then says nothing
        /// about the file.
        /// </summary>
        internal bool FileExists(string connectionString, string filename, out bool isError, out string errorMessage) {
            bool result = false;
            errorMessage = String.Empty;
            isError = false;

            List<string> directoryNames = new List<string>();
            List<string> fileNames = new List<string>();

            string path = FileInformation.GetPath(filename);
            string justFilename = FileInformation.GetFilename(filename);
            isError = !ReadDirectory(connectionString, path, directoryNames, fileNames, out errorMessage);

            foreach (string fileFound in fileNames) {
                // The |= keeps any earlier match, so one hit among many names is enough.
                result |= (fileFound.ToLower() == justFilename.ToLower());
            }

            return result;
        }

        /// <summary>
        /// Returns the negation of isError, which is true exactly when ReadDirectory could list the
        /// folder part of filename; it never looks for the file's own name. If that folder part is
        /// empty, the drive list is read instead, and the result is true whenever the server checks
        /// pass.
        /// </summary>
        internal bool PathExists(string connectionString, string filename, out bool isError, out string errorMessage) {
            bool result = false;
            errorMessage = String.Empty;
            isError = false;

            List<string> directoryNames = new List<string>();
            List<string> fileNames = new List<string>();

            string path = FileInformation.GetPath(filename);
            isError = !ReadDirectory(connectionString, path, directoryNames, fileNames, out errorMessage);

            result = !isError;

            return result;
        }
    }
}
