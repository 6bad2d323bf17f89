using System;
using System.Data.SqlClient;

using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Schema;

namespace TORSATRA.SqlDriver.SDK
{
	/// <summary>
	/// Shares one SqlConnection per thread: each wrapper adds one to a thread-static counter and
	/// each Dispose subtracts one, and the connection is disposed when the count reaches zero or
	/// below.
	/// </summary>
	internal class ConnectionWrapper : IDisposable
	{
		static ConnectionWrapper() { }

		/// <summary>
		/// This constructor builds a connection.
		/// </summary>
		/// <param name="connectionString"></param>
		internal ConnectionWrapper(string connectionString)
		{
			// A count at or below zero means no wrapper is live on this thread, so a negative
			// value is reset to zero here before counting this wrapper.
			if (counter <= 0)
			{
				EventManager.TraceVerbose("ConnectionWrapper Constructor.  Counter={0} so creating a new connection object.", counter);
				if (connection == null)
				{
					connection = new SqlConnection();
					connection.ConnectionString = connectionString;
				}
				else
				{
					// This should never happen because of the fact that the connection is static - BUT it has happened.
					// When the counter gets corrupted, it is possible for the connection (or command) to not be null.  We
					// should be setting this to null in the dispose when the count <= 0, however.  If we get here for
					// some reason, the counter must have gotten out of whack.  Log it so that we can try to fix it later.
					ArgumentValidation.Fail(string.Format("The connection has already been set which means the counter value {0} has been corrupted.", counter));
				}
				counter = 0;
			}
			else
			{
				EventManager.TraceVerbose("ConnectionWrapper Constructor.  Counter={0} so NOT creating a new connection object.", counter);
			}
			// The first wrapper on a thread leaves the counter at 1, and Open acts only at that
			// value.
			counter++;
		}

		public static void ReleaseConnection()
		{
			// Refuses to drop the connection while any wrapper on this thread is still counted.
			if (counter <= 0)
			{
				if (connection != null)
				{
					connection.Dispose();
					connection = null;
				}
			}
			else
			{
				ArgumentValidation.Fail("Cannot release a connection when the counter indicates that it is still needed.  Counter = {0}.", counter);
			}
		}

		/// <summary>
		/// This method will tell the connection to go ahead and Open, but ONLY if the counter
		/// is equal to 1.  That means that the first user of the connection requested it to be
		/// opened.  All other users will receive the same connection but the connection will
		/// already be setup.  Ideally, no connection is ever opened twice.
		/// </summary>
		public void Open()
		{
			// Only the outermost wrapper opens; nested wrappers see a higher count and use the
			// connection as it already is.
			if (counter == 1)
			{
				EventManager.TraceVerbose("ConnectionWrapper.Open().  Counter={0} so opening connection object.", counter);
				if(connection != null)
				{
					connection.Open();
				}
				else
				{
					// This should never happen because of the fact that the connection is static.  Once created, it
					// should NOT become null.  We have seen it become null when the counter was off, however.  Log an
					// exception and remember to fix the counter!
					ArgumentValidation.Fail(string.Format("The connection has a value of null which means the counter value {0} has been corrupted.", counter));
				}
			}
			else
			{
				EventManager.TraceVerbose("ConnectionWrapper.Open().  Counter={0} so NOT opening connection object.", counter);
			}
		}

		/// <summary>
		/// This property returns the static SqlConnection.
		/// </summary>
		public SqlConnection Connection
		{
			get
			{
				return connection;
			}
		}

		public string DataSource
		{
			get
			{
				if (ArgumentValidation.CheckNull(connection, "connection"))
				{
					return connection.DataSource;
				}
				return string.Empty;
			}
		}

		public string Database
		{
			get
			{
				if (ArgumentValidation.CheckNull(connection, "connection"))
				{
					return connection.Database;
				}
				return string.Empty;
			}
		}

		public bool IsLocalServer
		{
			get
			{
				bool result = false;
				// Trim and upper-case make the prefix checks case-insensitive; for example
				// ".\SQLEXPRESS" and "(local)" both count as local.
				string dataSource = DataSource.Trim().ToUpper();

				// StartsWith also matches any server whose name merely begins with this machine's
				// name.
				if (dataSource.StartsWith(System.Environment.MachineName.Trim().ToUpper()))
				{
					result = true;
				}
				else if (dataSource.StartsWith("."))
				{
					result = true;
				}
				else if (dataSource.StartsWith("(LOCAL)"))
				{
					result = true;
				}
				else if (dataSource.StartsWith("LOCALHOST"))
				{
					result = true;
				}

				return result;
			}
		}

		#region IDispose Implementation

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{
			// The disposed flag makes a second Dispose on the same wrapper a no-op, so one wrapper
			// never decrements the counter twice.
			if (!disposed)
			{
				if (disposing)
				{
					// Individual caller wants to dispose of the
					// connection object.  Decrement the counter.
					counter--;

					// Only dispose of the connection object if
					// the counter reaches 0 or below.  If we go
					// too far below zero, something is wrong yet
					// we cannot control the callers.
					if (counter <= 0)
					{
						EventManager.TraceVerbose("ConnectionWrapper.Dispose().  Counter={0} so disposing the connection object.", counter);
						if (connection != null)
						{
							connection.Dispose();
							connection = null;
						}
						else
						{
							// This should never happen because of the fact that the connection is static.  Once created, it
							// should NOT become null.  We have seen it become null when the counter was off, however.  Log an
							// exception and remember to fix the counter!
							ArgumentValidation.Fail(string.Format("The connection is already set to null which means the counter value {0} has been corrupted.", counter));
						}
						// The counter is reset to zero so an over-disposed count does not carry
						// into the next wrapper.
						counter = 0;
					}
					else
					{
						EventManager.TraceVerbose("ConnectionWrapper.Dispose().  Counter={0} so NOT disposing the connection object.", counter);
					}
				}
			}
			disposed = true;
		}

		#endregion
		
		#region Data Members

		/// <summary>
		/// ThreadStatic gives each thread its own counter and connection; the initializers run only
		/// for the first thread, and other threads start from the default values 0 and null.
		/// </summary>
		[ThreadStatic] private static int counter = 0;
		[ThreadStatic] private static SqlConnection connection = null;

		private bool disposed = false;

		#endregion
	}
}
