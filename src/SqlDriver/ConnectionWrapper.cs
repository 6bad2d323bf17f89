using System;
using System.Data.SqlClient;
using TORSATRA.Framework;

namespace TORSATRA.SqlDriver
{
	/// <summary>
	/// Lets every wrapper on one thread share a single SqlConnection. The thread-static counter
	/// records how many wrappers are still alive on this thread, and the connection is disposed
	/// when that count falls back to zero.
	/// </summary>
	internal class ConnectionWrapper : IDisposable
	{
		/// <summary>
		/// ThreadStatic gives each thread its own counter and connection, so wrappers on different
		/// threads never share or count each other's connection.
		/// </summary>
		[ThreadStatic]
		private static int counter;

		[ThreadStatic]
		private static SqlConnection connection;

		private bool disposed;

		/// <summary>
		/// Constructor.
		/// </summary>
		internal ConnectionWrapper(string connectionString)
		{
			// If the connection counter is 0 then we need to first create the connection.
			if (counter <= 0)
			{
				// A counter of zero or less means no live wrapper remains on this thread, so any
				// connection still held here does not match the count.
				EventManager.TraceVerbose("ConnectionWrapper Constructor.  Counter={0} so creating a new connection object.", counter);

				// Create the connection.
				if (connection == null)
				{
					// The connection string is read only when the connection is first created.
					// Later wrappers on the same thread reuse the existing connection even if they
					// pass a different string.
					connection = new SqlConnection();
					connection.ConnectionString = connectionString;
				}
				else
					ArgumentValidation.Fail(string.Format("The connection has already been set which means the counter value {0} has been corrupted.", counter));

				// Zero the counter which will be incremented at the end of this method.
				counter = 0;
			}
			else
				EventManager.TraceVerbose("ConnectionWrapper Constructor.  Counter={0} so NOT creating a new connection object.", counter);

			// Increment the counter.  At this point the counter will always be >= 1.
			counter++;

			return;
		}

		/// <summary>
		/// Releases the connection.
		/// </summary>
		public static void ReleaseConnection()
		{
			// Releasing is allowed only when no wrapper on this thread still counts as a user, so
			// an open wrapper never loses its connection underneath it.
			if (counter <= 0)
			{
				if (connection != null)
				{
					connection.Dispose();
					connection = null;
				}
			}
			else
				ArgumentValidation.Fail("Cannot release a connection when the counter indicates that it is still needed.  Counter = {0}.", counter);

			return;
		}

		/// <summary>
		/// Only the first wrapper, the one that moved the counter from 0 to 1, opens the
		/// connection. Nested wrappers on the same thread reuse it while it is already open.
		/// </summary>
		public void Open()
		{
			// If the connection counter is NOT 0 then we can skip this step because the connection is already opened.
			if (counter == 1)
			{
				EventManager.TraceVerbose("ConnectionWrapper.Open().  Counter={0} so opening connection object.", counter);

				if (connection != null)
					connection.Open();
				else
					ArgumentValidation.Fail(string.Format("The connection has a value of null which means the counter value {0} has been corrupted.", counter));
			}
			else
				EventManager.TraceVerbose("ConnectionWrapper.Open().  Counter={0} so NOT opening connection object.", counter);

			return;
		}

		/// <summary>
		/// SqlConnection object.
		/// </summary>
		public SqlConnection Connection
		{
			get
			{
				return connection;
			}
		}

		/// <summary>
		/// Returns an empty string when no connection exists on this thread, so callers such as
		/// IsLocalServer can always call Trim on the result.
		/// </summary>
		public string DataSource
		{
			get
			{
				if (ArgumentValidation.CheckNull(connection, "connection"))
					return connection.DataSource;

				return string.Empty;
			}
		}

		public string Database
		{
			get
			{
				if (ArgumentValidation.CheckNull(connection, "connection"))
					return connection.Database;

				return string.Empty;
			}
		}

		/// <summary>
		/// This is a prefix match only. For example, a data source of "MYPC\SQLEXPRESS" matches the
		/// machine name "MYPC". A data source given as an IP address always yields false.
		/// </summary>
		public bool IsLocalServer
		{
			get
			{
				// Assume that a local server will not be used.
				bool result = false;

				// Get the data source to see check a few common ways of determining whether it is a local server.
				// The goal with this property is to try and determine is a database connection is on the same machine
				// that this code is currently being executed on.  This technique does the job if you are using a server
				// name.  But if you are defining your database connection by using an IP address then ...this trick
				// will not work.
				string dataSource = this.DataSource.Trim().ToUpper();

				// First check to see if the server name matches the name of this machine.
				if (dataSource.StartsWith(System.Environment.MachineName.Trim().ToUpper()))
					result = true;
					// Then check to see if it contains a "dot".  This is another technique.
				else if (dataSource.StartsWith("."))
					result = true;
					// Then check to see if it contains "local".  This is another technique.
				else if (dataSource.StartsWith("(LOCAL)"))
					result = true;
					// Then check to see if it contains "localhost".  This is another technique.
				else if (dataSource.StartsWith("LOCALHOST"))
					result = true;

				return result;
			}
		}

		#region IDisposable Members

		/// <summary>
		/// Each wrapper gives up its share of the connection exactly once. The last wrapper on the
		/// thread also disposes the shared SqlConnection.
		/// </summary>
		public void Dispose()
		{
			// Dispose of the managed objects and external resources.
			Dispose(true);

			// Since the Dispose method handled cleanup we don't need for the garbage collector
			// to call Finalize() on this instance.  Suppressing Finalize improves performance.
			GC.SuppressFinalize(this);

			return;
		}

		/// <summary>
		/// Disposes of the managed objects and external resources.  Another method was created to allow the
		/// client's call and the destructor to call the same cleanup routine.  Using another method allows
		/// both cases to call the same code.  The calling client should not call this method since it
		/// may have no impact.
		/// </summary>
		/// <param name="disposing">If true then disposing the managed objects and external resources, if false no action.</param>
		private void Dispose(bool disposing)
		{
			// Only clean up when this class hasn't already been cleaned up.
			if (!this.disposed)
			{
				// Only dispose members if disposing is true.
				if (disposing)
				{
					// Decrement the connection counter.
					counter--;

					// If the connection counter is 0 then we can release the connection because nobody else is using it.
					if (counter <= 0)
					{
						// At this point the counter is zero or less, so no other wrapper on this
						// thread still uses the connection.
						EventManager.TraceVerbose("ConnectionWrapper.Dispose().  Counter={0} so disposing the connection object.", counter);

						if (connection != null)
						{
							connection.Dispose();
							connection = null;
						}
						else
							ArgumentValidation.Fail(string.Format("The connection is already set to null which means the counter value has been corrupted."));

						// Resets a negative counter to zero so the next constructor on this thread
						// starts a fresh connection.
						counter = 0;
					}
					else
						EventManager.TraceVerbose("ConnectionWrapper.Dispose().  Counter={0} so NOT disposing the connection object.", counter);
				}
			}

			// Marks this wrapper as done so a second Dispose call does not decrement the shared
			// counter again.
			this.disposed = true;

			return;
		}

		#endregion
	}
}
