/*
 * Tracks one asynchronous SqlCommand reader call, so a caller can poll for completion, compare
 * elapsed time with the command timeout, and then collect the rows. The IAsyncResult must come
 * from BeginExecuteReader on the same command, because GetDataSet hands it to EndExecuteReader.
 * GetDataSet disposes the command's connection whether the read succeeds or throws, while Dispose
 * releases only the command.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using TORSATRA.Framework;

namespace TORSATRA.SqlDriver
{
	internal class AsyncManager : IDisposable
	{
		SqlCommand command;
		private readonly IAsyncResult result;
		private DateTime executionStartTime;

		/// <summary>
		/// The clock for IsTimeOutError starts here, so time spent before construction is not
		/// counted.
		/// </summary>
		public AsyncManager(SqlCommand command, IAsyncResult result)
		{
			this.command = command;
			this.result = result;
			executionStartTime = DateTime.Now;
		}

		#region IDisposable Members

		/// <summary>
		/// Releases all resources used by the <see cref="TORSATRA.SqlDriver.AsyncManager"/> object.
		/// </summary>
		public void Dispose()
		{
			if (command != null)
			{
				command.Dispose();
				command = null;
			}
		}

		#endregion

		public Boolean IsCompleted
		{
            get { return ArgumentValidation.CheckNull(result, "this.result") && result.IsCompleted; }
		}

		public Boolean IsTimeOutError
		{
			// The timeout is measured from construction, not from when the query began. A
			// CommandTimeout of 0 means no limit, so it never times out.
			get { return command.CommandTimeout > 0 && DateTime.Now > executionStartTime.AddSeconds(command.CommandTimeout); }
		}

		public DataSet GetDataSet()
		{
			var results = new DataSet();

            // When any of these checks fails, the DataSet is returned with no tables.
            if (ArgumentValidation.CheckNull(result, "this.result") &&
                ArgumentValidation.CheckNull(command, "this.command") &&
                ArgumentValidation.CheckValue(true, result.IsCompleted, "this.result.IsCompleted"))
            {
                try
                {
                    using (var reader = command.EndExecuteReader(result))
                    {
                        var table = new DataTable();
                        table.Load(reader);
                        results.Tables.Add(table);
                    }
                }
                finally
                {
                    // Runs even if the read throws, so after one call the connection is gone and
                    // the command cannot be read again.
                    command.Connection.Dispose();
                }
            }
            return results;
		}
	}
}
