/*
 * Opens SQL Server connections from one stored connection string and runs commands, data-set
 * fills, adapter updates and a connectivity test over them. Failures are not thrown to callers.
 * SqlExceptions are logged and turned into the ConnectionFailed or ExecuteFailed events, and the
 * method returns a default object, a partly filled result or false. SetConnectionString must be
 * called before GetConnection or GetAsyncConnection, because the field starts as an empty string.
 * The latest connection failure is also kept in LastConnectionFailedEventArgs, so a caller that
 * did not subscribe can still read it.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using TORSATRA.Framework;

namespace TORSATRA.SqlDriver
{
    internal class ConnectionManager
    {
        private string connectionString = string.Empty;

        internal event ConnectionFailedHandler ConnectionFailed;
        internal event ExecuteFailedHandler ExecuteFailed;

        /// <summary>
        /// This is overwritten on every connection failure and never cleared here, so it can
        /// describe an older failure even after later connections succeeded.
        /// </summary>
        private ConnectionFailedEventArgs lastConnectionFailedEventArgs;
        internal ConnectionFailedEventArgs LastConnectionFailedEventArgs
        {
            get { return lastConnectionFailedEventArgs; }
        }

        public ConnectionManager()
        {
        }

        internal void SetConnectionString(string connectionString)
        {
            this.connectionString = connectionString;
        }

        internal string GetConnectionString()
        {
            return connectionString;
        }

        /// <summary>
        /// The wrapper is returned even when Open fails. A SqlException shows up only through
        /// ConnectionFailed and LastConnectionFailedEventArgs. An InvalidOperationException is
        /// logged without raising any event.
        /// </summary>
        internal ConnectionWrapper GetConnection()
        {
            ConnectionWrapper connectionWrapper = new ConnectionWrapper(connectionString);

            try
            {
                connectionWrapper.Open();
            }
            catch (SqlException e)
            {
                RaiseConnectionFailedEvent(e);
            }
            catch (InvalidOperationException e)
            {
                EventManager.LogException(e);
            }

            return connectionWrapper;
        }

        /// <summary>
        /// Unlike GetConnection, this catches only SqlException. The caller must close or dispose
        /// the returned SqlConnection.
        /// </summary>
        internal SqlConnection GetAsyncConnection()
        {
            SqlConnection connection = new SqlConnection();
            connection.ConnectionString = connectionString;

            try
            {
                connection.Open();
            }
            catch (SqlException e)
            {
                RaiseConnectionFailedEvent(e);
            }

            return connection;
        }

        internal bool TestConnection(string connectionString, string expectedTableName, out int tableCount, out bool tableFound, out string errorMessage)
        {
            errorMessage = string.Empty;
            tableCount = 0;
            tableFound = false;

            bool connectionSuccessful = false;
            ConnectionBuilder connectionBuilder = new ConnectionBuilder(connectionString);
            // Pooling is turned off so that disposing the test connection really closes it instead
            // of keeping it in the pool.
            connectionBuilder.Pooling = false;
            connectionString = connectionBuilder.ConnectionString;

            using (ConnectionWrapper connectionWrapper = new ConnectionWrapper(connectionString))
            {

                try
                {
                    connectionWrapper.Open();

                    CommandWrapper commandWrapper = new CommandWrapper("SELECT * FROM sys.Tables", connectionWrapper);
                    DataTable dt = Sql.GetSingleTable(ExecuteDataSet(commandWrapper));
                    tableCount = dt.Rows.Count;

                    foreach (DataRow row in dt.Rows)
                    {
                        // The match is case-insensitive. Every row of sys.Tables counts toward
                        // tableCount, whether or not it matches.
                        if (Sql.ReadString(row, "name").ToLower() == expectedTableName.ToLower())
                            tableFound = true;
                    }

                    connectionSuccessful = true;
                }
                catch (Exception e)
                {
                    errorMessage = e.Message;
                    EventManager.LogException(e);
                }
            }

            // This runs after the using block has disposed the wrapper, on both the success and
            // the failure path.
            this.ReleaseConnection();

            return connectionSuccessful;
        }

        internal void ReleaseConnection()
        {
            ConnectionWrapper.ReleaseConnection();
        }

        private void RaiseConnectionFailedEvent(SqlException e)
        {
            ConnectionFailedEventArgs eventArgs = new ConnectionFailedEventArgs(e.Message);
            EventManager.LogException(e);

            lastConnectionFailedEventArgs = eventArgs;

            if (ConnectionFailed != null)
            {
                ConnectionFailed(this, eventArgs);
            }
        }

        /// <summary>
        /// A SqlException during Fill leaves the data set empty or partly filled and is reported
        /// only through ExecuteFailed. After such an exception the adapter is still disposed.
        /// </summary>
        internal DataSet ExecuteDataSet(CommandWrapper commandWrapper)
        {
            DataSet dataSet = new DataSet();
            SqlDataAdapter adapter = new SqlDataAdapter(commandWrapper.Command);

            try
            {
                dataSet.RemotingFormat = SerializationFormat.Binary;
                adapter.Fill(dataSet);
            }
            catch (SqlException e)
            {
                RaiseExecuteFailedEvent(e);
            }

            adapter.Dispose();
            return dataSet;
        }

        internal AsyncManager ExecuteDataSetAsync(CommandWrapper commandWrapper)
        {
            // COUPLING: A command cannot be executed while a DataReader is associated to the command.
            // asynchronously, movetonext will grab data(cause a round trip) in single thread rather
            // than movetonext grabbing data from a pre-populated callback method, then we'll get an error.

            //Add this so we can execute an async read
            try
            {
                // The delay is prepended to whatever text the command already holds, so passing
                // the same command in twice prepends it twice.
                commandWrapper.Command.CommandText = "WAITFOR DELAY '00:00:00:50' " + commandWrapper.Command.CommandText;
                IAsyncResult asyncResult = commandWrapper.Command.BeginExecuteReader(System.Data.CommandBehavior.SingleResult);

                return new AsyncManager(commandWrapper.Command, asyncResult);
            }
            catch (SqlException e)
            {
                RaiseExecuteFailedEvent(e);
            }

            // This is reached only after a SqlException, so the AsyncManager gets a null
            // IAsyncResult.
            return new AsyncManager(commandWrapper.Command, null);
        }

        internal bool Execute(CommandWrapper commandWrapper, out int rowsAffected)
        {
            // -2 works as a sentinel because ExecuteNonQuery returns -1, never -2, for statements
            // that affect no rows. A SELECT run here returns -1 and still counts as success. Only
            // an exception leaves -2 and false.
            rowsAffected = -2;
            bool success = false;

            try
            {
                rowsAffected = commandWrapper.Command.ExecuteNonQuery();
                success = (rowsAffected != -2);
            }
            catch (SqlException e)
            {
                RaiseExecuteFailedEvent(e);
            }

            return success;
        }

        internal bool ExecuteInsert(CommandWrapper commandWrapper, out int newID)
        {
            bool success = false;
            newID = 0;

            try
            {
                newID = Convert.ToInt32(commandWrapper.Command.ExecuteScalar());
                // A scalar of 0, or a null result that Convert.ToInt32 turns into 0, is reported
                // as failure even though no exception occurred.
                success = (newID != 0);
            }
            catch (SqlException e)
            {
                RaiseExecuteFailedEvent(e);
            }

            return success;
        }

        internal bool ExecuteAdapter(AdapterWrapper adapterWrapper)
        {
            bool success = false;

            // Set this flag if there were no issues submitting the update to SQL
            // A lack of this flag indicates that we'll check for collissions
            // But we don't need to check for collisions if there were SQL issues
            bool checkErrors = true;

            try
            {
                adapterWrapper.Adapter.Update(adapterWrapper.DataTable);
                success = true;
            }
            catch (DBConcurrencyException)
            {
                // A concurrency conflict still counts as success, and the row error scan below is
                // skipped for it.
                checkErrors = false;
                success = true;
            }
            catch (SqlException e)
            {
                checkErrors = false;
                success = false;
                RaiseExecuteFailedEvent(e);
            }

            if (success)
            {
                if (checkErrors)
                {
                    // The scan stops at the first row that carries an error and raises
                    // ExecuteFailed with its RowError and error number 0. Later row errors are not
                    // reported.
                    foreach (DataRow row in adapterWrapper.DataTable.Rows)
                    {
                        if (row.HasErrors)
                        {
                            RaiseExecuteFailedEvent(row.RowError, 0);
                            success = false;
                            break;
                        }
                    }
                }
            }

            return success;
        }

        /// <summary>
        /// Logs first, then delegates. The returned ExecuteAction is whatever the handlers left in
        /// the event args. The callers in this file discard it.
        /// </summary>
        private ExecuteFailedEventArgs.ExecuteAction RaiseExecuteFailedEvent(SqlException e)
        {
            EventManager.LogException(e);
            return RaiseExecuteFailedEvent(e.Message, e.Number);
        }

        private ExecuteFailedEventArgs.ExecuteAction RaiseExecuteFailedEvent(string message, int sqlErrorNumber)
        {
            ExecuteFailedEventArgs eventArgs = new ExecuteFailedEventArgs(message, sqlErrorNumber);

            if (ExecuteFailed != null)
            {
                ExecuteFailed(this, eventArgs);
            }

            // Handlers may set Action on the shared args object. With no subscriber it stays
            // Ignore.
            return eventArgs.Action;
        }
    }

    /// <summary>
    /// This class allows the failed connections to fire an event to the obeservers
    /// </summary>
    internal class ConnectionFailedEventArgs : EventArgs
    {
        internal string Message = string.Empty;

        internal ConnectionFailedEventArgs(string message)
        {
            Message = message;
        }
    }

    /// <summary>
    /// This class allows the failed execution attempts to fire an event to the observers
    /// </summary>
    internal class ExecuteFailedEventArgs : EventArgs
    {
        internal string Message = string.Empty;
        internal int SqlErrorNumber;

        internal enum ExecuteAction
        {
            Abort = 0,
            Retry = 1,
            Ignore = 2
        };

        /// <summary>
        /// Handlers write their choice here. Both the initializer and the constructor make Ignore
        /// the default.
        /// </summary>
        internal ExecuteAction Action = ExecuteAction.Ignore;

        internal ExecuteFailedEventArgs(string message, int sqlErrorNumber)
        {
            Message = message;
            SqlErrorNumber = sqlErrorNumber;
            Action = ExecuteAction.Ignore;
        }
    }
}
