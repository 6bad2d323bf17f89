/*
 * Wraps a SqlCommand built from SQL text and a connection, exposes it through Command, and adds
 * typed parameters to its parameter collection.
 */
using System.Data;
using System.Data.SqlClient;

namespace TORSATRA.SqlDriver
{
    internal class CommandWrapper
    {
        SqlCommand command;

        public CommandWrapper(string SQL, ConnectionWrapper connectionWrapper)
        { 
            command = new SqlCommand(SQL, connectionWrapper.Connection);
        }

        public CommandWrapper(string SQL, SqlConnection connection)
        {
            command = new SqlCommand(SQL, connection);
            // Only this constructor sets CommandTimeout explicitly; the ConnectionWrapper
            // constructor leaves the SqlCommand default.
            command.CommandTimeout = 30;
        }

        internal SqlCommand Command 
        {
            get { return command; }
        }

        // SQL Parameter wrappers to reduce our dependancy on SQL Server API.
        internal SqlParameter AddParameter(string parameterName, SqlDbType sqlDbType)
        {
            // The new parameter is returned so the caller can set its Value.
            return command.Parameters.Add(parameterName, sqlDbType);
        }

        internal SqlParameter AddParameter(string parameterName, SqlDbType sqlDbType, int size)
        {
            // Size caps the length for variable-length types such as NVarChar.
            return command.Parameters.Add(parameterName, sqlDbType, size);
        }
    }
}
