/*
 * Uses SQL Server Management Objects to list servers and databases, back up, restore, create and
 * delete databases, read the server's backup directory, and browse the server's file system. An
 * instance comes only from CreateIfSQLInstalled, which checks that the SMO types can be
 * constructed and otherwise returns null with a localized message. The database and file
 * operations open a server-level connection from the given connection string and wrap it in an SMO
 * Server. Except for DeleteDatabase, they then check that the server answers, that its major
 * version is 9 and, for restore and create, that the login holds CREATE ANY DATABASE. These
 * operations catch every exception and return false, with a localized message or the exception
 * text in errorMessage.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.Sql;
using System.Collections.Generic;
using TORSATRA.Framework;
using TORSATRA.Framework.Localization;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using Microsoft.Win32;

namespace TORSATRA.SqlDriver
{
    internal class MaintenanceManager
    {
        private const string DATABASE_EXTENSION = ".mdf";
        private const string LOGFILE_EXTENSION = ".ldf";

        /// <summary>
        /// Private, so instances come only from CreateIfSQLInstalled.
        /// </summary>
        private MaintenanceManager()
        {
            // The objects are discarded at once. Only whether constructing them throws matters.
            new Backup();
            new Restore();
        }

        public static MaintenanceManager CreateIfSQLInstalled(out string errorMessage)
        {
            errorMessage = String.Empty;
            try
            {
                // This is the entry point for us to determine if SQL is installed
                // If SQL2005 is not installed, then the constructor will throw an error
                MaintenanceManager instance = new MaintenanceManager();
                return instance;
            }
            catch (Exception e)
            {
                EventManager.LogException(e);

                // Any exception from the check produces this same message, whatever its real
                // cause, and the method then returns null.
                errorMessage = "This operation cannot be performed because Microsoft SQL Server Express is not installed on this machine.".Localize();
            }

            return null;
        }

        public List<string> GetSqlServers()
        {
            List<string> sqlServerList = new List<string>();
            // SqlDataSourceEnumerator queries the local network, so the list holds only instances
            // that answer.
            DataTable dataTable = SqlDataSourceEnumerator.Instance.GetDataSources();

            if (dataTable != null)
            {
                for (int index = 0; index < dataTable.Rows.Count; index++)
                {
                    // An empty InstanceName marks a default instance, which is addressed by the
                    // server name alone. Named instances are joined with a backslash, for
                    // example "HOST\SQLEXPRESS".
                    if (Sql.ReadString(dataTable.Rows[index], "InstanceName") == String.Empty)
                    {
                        sqlServerList.Add(Sql.ReadString(dataTable.Rows[index], "ServerName"));
                    }
                    else
                    {
                        sqlServerList.Add(Sql.ReadString(dataTable.Rows[index], "ServerName") + @"\" + Sql.ReadString(dataTable.Rows[index], "InstanceName"));
                    }
                }
            }

            return sqlServerList;
        }

        public List<string> GetLocalSqlServers()
        {
            List<string> sqlServerList = new List<string>();

            // Only instances registered under this key on the local machine are listed. A missing
            // key or value yields an empty list.
            RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server");
            if (key != null)
            {
                object instanceArray = key.GetValue("InstalledInstances");
                if (instanceArray != null)
                {
                    // The value is cast to string[], the form in which a multi-string registry
                    // value is returned.
                    foreach (string instance in (string[])instanceArray)
                    {
                        // MSSQLSERVER is the default instance and is addressed by the machine name
                        // alone. Any other name becomes, for example, HOST\SQLEXPRESS.
                        if (instance == "MSSQLSERVER")
                            sqlServerList.Add(Environment.MachineName);
                        else
                            sqlServerList.Add(Environment.MachineName + @"\" + instance);
                    }
                }
            }

            return sqlServerList;
        }

        private bool IsSqlServer2005(Server server)
        {
            // Major version 9 is SQL Server 2005. The callers reject every other version, older or
            // newer.
            if (server.Information.Version.Major == 9)
                return true;

            return false;
        }

        private bool IsLocalSQLServer(string serverName)
        {
            bool isLocalSQLServer = false;
            List<string> localSqlServers = GetLocalSqlServers();

            foreach (string instance in localSqlServers)
            {
                // The comparison is case-insensitive, so host\sqlexpress matches HOST\SQLEXPRESS.
                // A name given as an alias or IP address does not match.
                if (instance.ToUpper() == serverName.ToUpper())
                    isLocalSQLServer = true;
            }

            return isLocalSQLServer;
        }

        /// <summary>
        /// Unlike the other operations, this connects with the given connection string as is, not a
        /// server-level form. The caller's list is cleared first and, on success, holds the
        /// non-system databases sorted by name.
        /// </summary>
        public bool GetDatabases(string serverConnectionString, List<string> databases, out string errorMessage)
        {
            errorMessage = String.Empty;
            databases.Clear();
            bool success = false;

            try
            {
                ConnectionBuilder cnBuilder = new ConnectionBuilder(serverConnectionString);

                using (SqlConnection cn = new SqlConnection(serverConnectionString))
                {
                    Server server = new Server(new ServerConnection(cn));

                    if (!CanConnectToServer(server, out errorMessage))
                    {
                        errorMessage = "The specified server {0} is not accessible or cannot be found.  Please verify that the name is correct and that SQL Server is configured to allow remote connections\n\n{1}".Localize(server.Name, errorMessage);
                        return false;
                    }

                    if (!IsSqlServer2005(server))
                    {
                        errorMessage = "This operation can only be performed on a SQL Server 2005 database.  The server you are attached to is version {0}.".Localize(server.Information.VersionString);
                        return false;
                    }

                    // Tells SMO to load only these two properties while enumerating databases, so
                    // the loop below does not fetch every property of each database.
                    server.SetDefaultInitFields(typeof(Database), "IsSystemObject", "Name");

                    foreach (Database database in server.Databases)
                    {
                        if (!database.IsSystemObject)
                        {
                            databases.Add(database.Name);
                        }
                    }

                    databases.Sort();
                    success = true;
                }
            }
            catch (Exception e)
            {
                EventManager.LogException(e);
                errorMessage = e.Message;
                // The inner message is appended with no separator, so both texts run together in
                // errorMessage.
                if (e.InnerException != null)
                    errorMessage += e.InnerException.Message;
            }

            return success;
        }

        public bool BackupDatabase(string connectionString, string backupFilename, string backupPassword, out string errorMessage)
        {
            errorMessage = String.Empty;
            bool success = false;

            try
            {
                // Connects at server level, while the database to back up is named separately,
                // taken from the full connection string.
                using (SqlConnection cn = new SqlConnection(ConnectionBuilder.GetServerConnectionString(connectionString)))
                {
                    Server server = new Server(new ServerConnection(cn));

                    if (!CanConnectToServer(server, out errorMessage))
                    {
                        errorMessage = "The specified server {0} is not accessible or cannot be found.  Please verify that the name is correct and that SQL Server is configured to allow remote connections\n\n{1}".Localize(server.Name, errorMessage);
                        return false;
                    }

                    if (!IsSqlServer2005(server))
                    {
                        errorMessage = "This operation can only be performed on a SQL Server 2005 database.  The server you are attached to is version {0}.".Localize(server.Information.VersionString);
                        return false;
                    }

                    ConnectionBuilder connectionBuilder = new ConnectionBuilder(connectionString);

                    Backup backup = new Backup();

                    backup.Action = BackupActionType.Database;
                    backup.Database = connectionBuilder.DatabaseName;
                    backup.BackupSetName = "{0} Backup".Localize(connectionBuilder.DatabaseName);
                    backup.BackupSetDescription = "Full backup of {0} database".Localize(connectionBuilder.DatabaseName);
                    // This is a full, non-incremental database backup written to the single file
                    // the caller names.
                    backup.Incremental = false;
                    backup.Devices.AddDevice(backupFilename, DeviceType.File);

                    // Check for EmptyString
                    if (backupPassword.Length > 0)
                        backup.SetPassword(backupPassword);

                    // Runs synchronously. Any failure surfaces as an exception caught below.
                    backup.SqlBackup(server);
                    success = true;
                }
            }
            catch (Exception e)
            {
                EventManager.LogException(e);
                errorMessage = e.Message;
                if (e.InnerException != null)
                    errorMessage += e.InnerException.Message;
            }

            return success;
        }

        public bool RestoreDatabase(string connectionString, string backupFilename, string backupPassword, out string errorMessage)
        {
            errorMessage = String.Empty;
            bool success = false;

            try
            {
                using (SqlConnection cn = new SqlConnection(ConnectionBuilder.GetServerConnectionString(connectionString)))
                {
                    Server server = new Server(new ServerConnection(cn));

                    if (!CanConnectToServer(server, out errorMessage))
                    {
                        errorMessage = "The specified server {0} is not accessible or cannot be found.  Please verify that the name is correct and that SQL Server is configured to allow remote connections\n\n{1}".Localize(server.Name, errorMessage);
                        return false;
                    }

                    if (!IsSqlServer2005(server))
                    {
                        errorMessage = "This operation can only be performed on a SQL Server 2005 database.  The server you are attached to is version {0}.".Localize(server.Information.VersionString);
                        return false;
                    }

                    if (!HasPermissionToCreateDatabase(server))
                    {
                        errorMessage = "This operation can only be performed by a user that is granted permission to create a database.  You do not have the 'CREATE ANY DATABASE' permission.  You may need to be an administrator on this machine.  ".Localize();
                        if (Machine.IsRunningVista())
                            errorMessage += "For Windows Vista users, you may also need to run in an elevated privilege.  You can exit the application, right-click on the EXE and select 'Run as Administrator'.".Localize();

                        return false;
                    }

                    ConnectionBuilder connectionBuilder = new ConnectionBuilder(connectionString);

                    Restore restore = new Restore();

                    restore.Action = RestoreActionType.Database;
                    restore.Database = connectionBuilder.DatabaseName;
                    // NoRecovery false brings the database online after this restore.
                    // ReplaceDatabase lets it overwrite an existing database of the same name.
                    restore.NoRecovery = false;
                    restore.ReplaceDatabase = true;
                    restore.Devices.AddDevice(backupFilename, DeviceType.File);

                    DataTable headers = restore.ReadBackupHeader(server);
                    // A backup file can hold several backup sets, and the last header row is
                    // taken. With three sets, the row at index 2 supplies its Position, and that
                    // set is restored.
                    restore.FileNumber = Sql.ReadShortInt(headers.Rows[headers.Rows.Count - 1], "Position");

                    // Check for EmptyString
                    if (backupPassword.Length > 0)
                        restore.SetPassword(backupPassword);

                    // The restore runs only when both files could be relocated. Otherwise the
                    // errorMessage from AddRelocationFiles is returned with success false.
                    if (AddRelocationFiles(restore, server, connectionBuilder.DatabaseName, out errorMessage))
                    {
                        restore.SqlRestore(server);
                        success = true;
                    }
                }
            }
            catch (Exception e)
            {
                EventManager.LogException(e);
                errorMessage = e.Message;
                if (e.InnerException != null)
                    errorMessage += e.InnerException.Message;
            }

            return success;
        }

        /// <summary>
        /// Points the restored data and log files into the server's master database directories
        /// under the target database name, instead of the physical paths recorded in the backup.
        /// </summary>
        private bool AddRelocationFiles(Restore restore, Server server, string databaseName, out string errorMessage)
        {
            errorMessage = String.Empty;
            bool success = false;

            try
            {
                DataTable fileListTable = restore.ReadFileList(server);
                string dataLogicalName = string.Empty;
                string logLogicalName = string.Empty;

                foreach (DataRow row in fileListTable.Rows)
                {
                    // If the file list has more than one data or log entry, the last of each type
                    // wins, and only those two are relocated.
                    switch (Sql.ReadString(row, "Type"))
                    {
                        case "D":
                            dataLogicalName = Sql.ReadString(row, "LogicalName");
                            break;
                        case "L":
                            logLogicalName = Sql.ReadString(row, "LogicalName");
                            break;
                    }
                }

                // Any exception from these checks lands in the catch below and becomes
                // errorMessage.
                ArgumentValidation.CheckNonEmpty(dataLogicalName, "dataLogicalName");
                ArgumentValidation.CheckNonEmpty(logLogicalName, "logLogicalName");

                // For example, a MasterDBPath of C:\Data and database Sales give
                // C:\Data\Sales.mdf. The log goes to MasterDBLogPath with the .ldf extension.
                restore.RelocateFiles.Add(new RelocateFile(dataLogicalName, server.Information.MasterDBPath + @"\" + databaseName + MaintenanceManager.DATABASE_EXTENSION));
                restore.RelocateFiles.Add(new RelocateFile(logLogicalName, server.Information.MasterDBLogPath + @"\" + databaseName + MaintenanceManager.LOGFILE_EXTENSION));

                success = true;
            }
            catch (Exception e)
            {
                EventManager.LogException(e);
                errorMessage = e.Message;
                if (e.InnerException != null)
                    errorMessage += e.InnerException.Message;
            }

            return success;
        }

        /// <summary>
        /// No reachability, version or permission check runs before the drop. Failures on the
        /// server come back as exceptions.
        /// </summary>
        public bool DeleteDatabase(string connectionString, out string errorMessage)
        {
            errorMessage = String.Empty;
            bool success = false;

            try
            {
                ConnectionBuilder connectionBuilder = new ConnectionBuilder(connectionString);

                // Attempting to delete the database the user is attached to, which isn't allowed by SQL2005
                if (connectionBuilder.ServerName.ToLower() == Sql.ServerName.ToLower() &&
                    connectionBuilder.DatabaseName.ToLower() == Sql.DatabaseName.ToLower())
                {
                    errorMessage = "A database cannnot be deleted when it is currently being used.".Localize();
                    return false;
                }

                using (SqlConnection cn = new SqlConnection(ConnectionBuilder.GetServerConnectionString(connectionString)))
                {
                    Server server = new Server(new ServerConnection(cn));

                    // KillDatabase ends the database's open connections before dropping it, so any
                    // other users of it are cut off.
                    server.KillDatabase(connectionBuilder.DatabaseName);
                    success = true;
                }
            }
            catch (Exception e)
            {
                EventManager.LogException(e);
                errorMessage = e.Message;
                if (e.InnerException != null)
                    errorMessage += e.InnerException.Message;
            }

            return success;
        }

        public bool CreateDatabase(string connectionString, out string errorMessage)
        {
            errorMessage = String.Empty;
            bool success = false;

            try
            {
                ConnectionBuilder connectionBuilder = new ConnectionBuilder(connectionString);

                using (SqlConnection cn = new SqlConnection(ConnectionBuilder.GetServerConnectionString(connectionString)))
                {
                    Server server = new Server(new ServerConnection(cn));

                    if (!CanConnectToServer(server, out errorMessage))
                    {
                        errorMessage = "The specified server {0} is not accessible or cannot be found.  Please verify that the name is correct and that SQL Server is configured to allow remote connections.\n\n{1}".Localize(server.Name, errorMessage);
                        return false;
                    }

                    if (!IsSqlServer2005(server))
                    {
                        errorMessage = "This operation can only be performed on a SQL Server 2005 database.  The server you are attached to is version {0}.".Localize(server.Information.VersionString);
                        return false;
                    }

                    if (!HasPermissionToCreateDatabase(server))
                    {
                        errorMessage = "This operation can only be performed by a user that is granted permission to create a database.  You do not have the 'CREATE ANY DATABASE' permission on the server {0}.  You may need to be an administrator on the server.  ".Localize(server.Name);
                        if (Machine.IsRunningVista())
                            errorMessage += "For Windows Vista users, you may also need to run in an elevated privilege.  You can exit the application, right-click on the EXE and select 'Run as Administrator'.".Localize();
                        return false;
                    }

                    if (IsDatabaseAlreadyOnServer(server, connectionBuilder.DatabaseName))
                    {
                        errorMessage = "The database {0} already exists on this SQL Server.  Please choose an alternate name.".Localize(connectionBuilder.DatabaseName);
                        return false;
                    }

                    Database database = new Database(server, connectionBuilder.DatabaseName);
                    // The new database gets auto-shrink and the simple recovery model. Every other
                    // option is left at its default.
                    database.DatabaseOptions.AutoShrink = true;
                    database.DatabaseOptions.RecoveryModel = RecoveryModel.Simple;

                    database.Create();
                    success = true;
                }
            }
            catch (Exception e)
            {
                EventManager.LogException(e);
                errorMessage = e.Message;
                if (e.InnerException != null)
                    errorMessage += e.InnerException.Message;
            }

            return success;
        }

        private bool HasPermissionToCreateDatabase(Server server)
        {
            // fn_my_permissions lists the effective server permissions of the current login, so
            // any returned row means the permission is held. String.Format has no arguments here
            // and returns the text unchanged.
            string selectCommand = String.Format("SELECT * from sys.fn_my_permissions(NULL,'SERVER') WHERE permission_name='CREATE ANY DATABASE'");
            DataTable securedDatabases = Sql.GetSingleTable(server.ConnectionContext.ExecuteWithResults(selectCommand));

            if (securedDatabases.Rows.Count > 0)
                return true;

            return false;
        }

        private bool IsDatabaseAlreadyOnServer(Server server, string databaseName)
        {
            if (server.Databases.Contains(databaseName))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Reading the version forces SMO to open the connection. The value itself is discarded,
        /// and only whether reading it throws matters.
        /// </summary>
        private bool CanConnectToServer(Server server, out string errorMessage)
        {
            errorMessage = String.Empty;
            bool canConnect = false;

            try
            {
                int majorVersion = server.Information.Version.Major;
                canConnect = true;
            }
            catch (Exception e)
            {
                EventManager.LogException(e);
                errorMessage = e.Message;
                if (e.InnerException != null)
                    errorMessage += e.InnerException.Message;
            }

            return canConnect;
        }

        public bool GetDefaultBackupDirectory(string connectionString, out string backupDirectory, out string errorMessage)
        {
            bool success = false;
            errorMessage = String.Empty;
            backupDirectory = String.Empty;

            try
            {
                ConnectionBuilder connectionBuilder = new ConnectionBuilder(connectionString);

                using (SqlConnection cn = new SqlConnection(ConnectionBuilder.GetServerConnectionString(connectionString)))
                {
                    Server server = new Server(new ServerConnection(cn));

                    if (!CanConnectToServer(server, out errorMessage))
                    {
                        errorMessage = "The specified server {0} is not accessible or cannot be found.  Please verify that the name is correct and that SQL Server is configured to allow remote connections.\n\n{1}".Localize(server.Name, errorMessage);
                        return false;
                    }

                    if (!IsSqlServer2005(server))
                    {
                        errorMessage = "This operation can only be performed on a SQL Server 2005 database.  The server you are attached to is version {0}.".Localize(server.Information.VersionString);
                        return false;
                    }

                    // This is the server's configured default backup folder, a path on the server
                    // machine.
                    backupDirectory = server.Settings.BackupDirectory;
                    success = true;
                }
            }
            catch (Exception e)
            {
                EventManager.LogException(e);
                errorMessage = e.Message;
                if (e.InnerException != null)
                    errorMessage += e.InnerException.Message;
            }

            return success;
        }

        /// <summary>
        /// Neither list is cleared, so names are appended to whatever the caller passed in.
        /// </summary>
        public bool ReadDirectory(string connectionString, string path, List<string> directoryNames, List<string> fileNames, out string errorMessage)
        {
            bool success = false;
            errorMessage = String.Empty;

            try
            {
                ConnectionBuilder connectionBuilder = new ConnectionBuilder(connectionString);

                using (SqlConnection cn = new SqlConnection(ConnectionBuilder.GetServerConnectionString(connectionString)))
                {
                    Server server = new Server(new ServerConnection(cn));

                    if (!CanConnectToServer(server, out errorMessage))
                    {
                        errorMessage = "The specified server {0} is not accessible or cannot be found.  Please verify that the name is correct and that SQL Server is configured to allow remote connections.\n\n{1}".Localize(server.Name, errorMessage);
                        return false;
                    }

                    if (!IsSqlServer2005(server))
                    {
                        errorMessage = "This operation can only be performed on a SQL Server 2005 database.  The server you are attached to is version {0}.".Localize(server.Information.VersionString);
                        return false;
                    }

                    // An empty path lists the server's hard disks as directory names and leaves
                    // fileNames untouched.
                    if (path == String.Empty)
                    {
                        DataTable tempTable = server.EnumAvailableMedia(MediaTypes.HardDisk);

                        foreach (DataRow row in tempTable.Rows)
                        {
                            directoryNames.Add(Sql.ReadString(row, "name"));
                        }
                    }
                    else
                    {
                        // xp_dirtree with depth 1 and the file flag 1 returns the immediate
                        // children, with file set to 1 for files and 0 for directories. Single
                        // quotes in the path are doubled so the path stays one string literal.
                        string selectCommand = String.Format("master.sys.xp_dirtree '{0}', 1, 1", path.Replace("'", "''"));
                        DataTable files = Sql.GetSingleTable(server.ConnectionContext.ExecuteWithResults(selectCommand));

                        foreach (DataRow row in files.Rows)
                        {
                            if (Sql.ReadInt(row, "file") == 0)
                            {
                                directoryNames.Add(Sql.ReadString(row, "subdirectory"));
                            }
                            else
                            {
                                fileNames.Add(Sql.ReadString(row, "subdirectory"));
                            }
                        }
                    }

                    success = true;

                }
            }
            catch (Exception e)
            {
                EventManager.LogException(e);
                errorMessage = e.Message;
                if (e.InnerException != null)
                    errorMessage += e.InnerException.Message;
            }

            return success;
        }

        public bool FileExists(string connectionString, string filename, out bool isError, out string errorMessage)
        {
            bool fileExists = false;
            errorMessage = String.Empty;
            isError = false;

            List<string> directoryNames = new List<string>();
            List<string> fileNames = new List<string>();

            // Only the folder part is listed on the server, and the file part is then matched
            // case-insensitively. If the folder part is empty, ReadDirectory lists drives only, so
            // no file can match.
            string path = FileInformation.GetPath(filename);
            string shortFilename = FileInformation.GetFilename(filename);
            isError = !ReadDirectory(connectionString, path, directoryNames, fileNames, out errorMessage);

            // After a failed listing fileNames is empty, so the result is false with isError true.
            foreach (string tempFilename in fileNames)
            {
                fileExists |= tempFilename.ToLower() == shortFilename.ToLower();
            }

            return fileExists;
        }

        /// <summary>
        /// The last part of the name is dropped and only its folder is listed. Any successful
        /// listing counts as existing, including an empty one.
        /// </summary>
        public bool PathExists(string connectionString, string filename, out bool isError, out string errorMessage)
        {
            bool pathExists = false;
            errorMessage = String.Empty;
            isError = false;

            List<string> directoryNames = new List<string>();
            List<string> fileNames = new List<string>();

            string path = FileInformation.GetPath(filename);
            isError = !ReadDirectory(connectionString, path, directoryNames, fileNames, out errorMessage);

            pathExists = !isError;

            return pathExists;
        }
    }
}
