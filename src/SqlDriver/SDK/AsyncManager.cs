using System;

using System.Data;
using System.Data.SqlClient;

using TORSATRA.Framework.SDK;

namespace TORSATRA.SqlDriver.SDK
{
    /// <summary>
    /// <para>Used internally by the SqlDriver to manage asynchronous transactions.</para>
    /// <para>Standard Base: 1.0.8.</para>
    /// </summary>
    internal class AsyncManager : IDisposable
    {
        /// <summary>
        /// Set to null by Dispose, so IsTimeOutError and GetDataSet must run before disposal.
        /// </summary>
        private SqlCommand command = null;
        private readonly IAsyncResult result = null;
        private DateTime executionStartTime;

        /// <summary>
        /// <para>Paramtrized constructor.</para>
        /// </summary>
        /// <param name="command">The command having BeginExecuteReader called on it.</param>
        /// <param name="result">The async result.</param>
        public AsyncManager(SqlCommand command, IAsyncResult result)
        {
            this.command = command;
            this.result = result;
            // The timeout is measured from construction, not from when the server started the
            // query.
            this.executionStartTime = DateTime.Now;
        }

        /// <summary>
        /// <para>Disposes of the sql command.</para>
        /// </summary>
        public void Dispose()
        {
            if (this.command != null)
            {
                this.command.Dispose();
                this.command = null;
            }
        }

        /// <summary>
        /// <para>Determines if the async command is completed.</para>
        /// </summary>
        public bool IsCompleted
        {
            get
            {
                return (ArgumentValidation.CheckNull(this.result, "this.result") && this.result.IsCompleted);
            }
        }
        /// <summary>
        /// <para>Determines if the async command timed out.</para>
        /// </summary>
        public bool IsTimeOutError
        {
            get
            {
                // Compares wall-clock time against the command's CommandTimeout, which is in
                // seconds.
                return (this.command.CommandTimeout > 0 &&
                    DateTime.Now > executionStartTime.AddSeconds(this.command.CommandTimeout));
            }
        }
        /// <summary>
        /// <para>Gets the database dataset after command completion.</para>
        /// </summary>
        /// <returns>The result dataset.</returns>
        public DataSet GetDataSet()
        {
            DataSet dataSet = new DataSet();

            // An incomplete or missing result returns an empty DataSet without ending the call.
            if (ArgumentValidation.CheckNull(this.result, "this.result") &&
                ArgumentValidation.CheckNull(this.command, "this.command") &&
                ArgumentValidation.CheckValue(true, this.result.IsCompleted, "this.result.IsCompleted"))
            {
                try
                {
                    // EndExecuteReader is called at most once per async result, here.
                    using (SqlDataReader reader = this.command.EndExecuteReader(this.result))
                    {
                        DataTable dataTable = new DataTable();
                        // DataTable.Load reads only the first result set into the single table.
                        dataTable.Load(reader);

                        dataSet.Tables.Add(dataTable);
                    }
                }
                finally
                {
                    // This manager owns the connection and closes it after reading. Dispose releases
                    // only the command.
                    this.command.Connection.Dispose();
                }
            }

            return dataSet;
        }
    }
}
