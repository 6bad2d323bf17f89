/*
 * Manages SQL Server access around one stored connection string: opening connections, filling
 * DataSets, running non-queries, scalar inserts and adapter updates. Most methods catch
 * SqlException, log it through EventManager and raise ConnectionFailed or ExecuteFailed instead of
 * throwing, then return an empty result or false. The WithException variants let exceptions reach
 * the caller. Handlers are added and removed with a compare-and-swap loop so that concurrent
 * subscriptions are not lost, and the latest connection failure is kept in
 * LastConnectionFailedEventArgs.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using TORSATRA.Framework.SDK;

namespace TORSATRA.SqlDriver.SDK
{
	internal delegate void ConnectionFailedHandler (object sender, ConnectionFailedEventArgs e);

	/// <summary>
	/// Manages access to the database, SqlConnections, SqlCommands etc.
	/// </summary>
	internal class ConnectionManager
	{							
		string connectionString = string.Empty;

		ConnectionFailedHandler connectionFailed;

		ExecuteFailedHandler executeFailed;

		/// <summary>
		/// Each accessor repeats Delegate.Combine or Delegate.Remove until
		/// Interlocked.CompareExchange finds the field unchanged since it was read, so a handler
		/// list that another thread changed in between is combined again rather than overwritten.
		/// </summary>
		internal event ConnectionFailedHandler ConnectionFailed
		{
			add
			{
				ConnectionFailedHandler failed = connectionFailed;
				ConnectionFailedHandler sentFailed;
				do
				{
					sentFailed = failed;
					ConnectionFailedHandler check = (ConnectionFailedHandler)
						System.Delegate.Combine(sentFailed, value);
					failed = System.Threading.Interlocked.CompareExchange(
						ref connectionFailed, check, sentFailed);
				} while ((object)failed != (object)sentFailed);
			}

			remove
			{
				ConnectionFailedHandler failed = connectionFailed;
				ConnectionFailedHandler sentFailed;
				do
				{
					sentFailed = failed;
					ConnectionFailedHandler check = (ConnectionFailedHandler)
						System.Delegate.Remove(sentFailed, value);
					failed = System.Threading.Interlocked.CompareExchange(
						ref connectionFailed, check, sentFailed);
				} while ((object)failed != (object)sentFailed);
			}
		}

		internal event ExecuteFailedHandler ExecuteFailed
		{
			add
			{
				ExecuteFailedHandler failed = executeFailed;
				ExecuteFailedHandler sentFailed;
				do
				{
					sentFailed = failed;
					ExecuteFailedHandler check = (ExecuteFailedHandler)
						System.Delegate.Combine(sentFailed, value);
					failed = System.Threading.Interlocked.CompareExchange(
						ref executeFailed, check, sentFailed);
				} while ((object)failed != (object)sentFailed);
			}

			remove
			{
				ExecuteFailedHandler failed = executeFailed;
				ExecuteFailedHandler sentFailed;
				do
				{
					sentFailed = failed;
					ExecuteFailedHandler check = (ExecuteFailedHandler)
						System.Delegate.Remove(sentFailed, value);
					failed = System.Threading.Interlocked.CompareExchange(
						ref executeFailed, check, sentFailed);
				} while ((object)failed != (object)sentFailed);
			}
		}
		
		ConnectionFailedEventArgs lastConnectionFailedEventArgs;
		internal ConnectionFailedEventArgs LastConnectionFailedEventArgs
		{			
			get
			{
				return lastConnectionFailedEventArgs;
			}
		}

		internal void SetConnectionString (string connectionString)
		{
			this.connectionString = connectionString;
		}

		internal string GetConnectionString ()
		{
			return connectionString;
		}

		/// <summary>
		/// Returns the wrapper whether or not Open succeeded, so after a failure the caller gets a
		/// connection that is not open. A SqlException raises ConnectionFailed, while an
		/// InvalidOperationException is only logged and raises no event.
		/// </summary>
		internal ConnectionWrapper GetConnection ()
		{						
			ConnectionWrapper connection = new ConnectionWrapper (connectionString);

			try
			{
				connection.Open ();
			}
			catch (SqlException e)
			{
				RaiseConnectionFailedEvent (e);
			}
			catch (InvalidOperationException e)
			{
				EventManager.LogException (e);
			}

			return connection;
		}

		/// <summary>
		/// Builds a plain SqlConnection rather than a wrapper; only SqlException is caught, so
		/// other exceptions from Open reach the caller.
		/// </summary>
		internal SqlConnection GetAsyncConnection ()
		{
			SqlConnection connection = new SqlConnection ();
			connection.ConnectionString = connectionString;

			try
			{
				connection.Open ();
			}
			catch (SqlException e)
			{
				RaiseConnectionFailedEvent (e);
			}
			
			return connection;
		}

		/// <summary>
		/// Tests the given connection string, not the stored one, with pooling turned off so that a
		/// new physical connection is opened. tableCount is the number of rows in sys.Tables, and
		/// tableFound is set when any name matches expectedTableName ignoring case. Returns true
		/// only if every step ran without an exception; on failure the exception's message goes
		/// into errorMessage.
		/// </summary>
		internal bool TestConnection (string connectionString, string expectedTableName, 
			out int tableCount, out bool tableFound, out string errorMessage)
		{
			errorMessage = string.Empty;
			tableCount = 0;
			tableFound = false;
			bool connectionOpen = false;
					
			ConnectionBuilder builder = new ConnectionBuilder (connectionString);
			builder.Pooling = false;
			connectionString = builder.ConnectionString;

			using (ConnectionWrapper connection = new ConnectionWrapper (connectionString))
			{
				try
				{
					connection.Open ();					
					CommandWrapper command = new CommandWrapper ("SELECT * FROM sys.Tables", connection);

					DataTable table = Sql.GetSingleTable (ExecuteDataSet (command));
					tableCount = table.Rows.Count;

					foreach (DataRow row in table.Rows)
					{
						if (Sql.ReadString (row, "name").ToLower () == expectedTableName.ToLower ())
						{
							tableFound = true;
						}
					}
					connectionOpen = true;
				}
				catch (Exception ex)
				{
					errorMessage = ex.Message;
					EventManager.LogException (ex);
				}			
			}

			// release the connection so that we get a true status
			ReleaseConnection ();
			return connectionOpen;
		}

		internal void ReleaseConnection ()
		{
			ConnectionWrapper.ReleaseConnection ();
		}

		void RaiseConnectionFailedEvent (SqlException e)
		{
			ConnectionFailedEventArgs args = new ConnectionFailedEventArgs (e.Message, connectionString);
			EventManager.LogException (e);
			lastConnectionFailedEventArgs = args;
			if (connectionFailed != null)
			{
				connectionFailed (this, args);
			}
		}
							
		/// <summary>
		/// Never returns null: on failure the DataSet holds whatever Fill loaded before the error,
		/// possibly nothing. A SqlException raises ExecuteFailed; other exceptions are only logged.
		/// </summary>
		internal DataSet ExecuteDataSet (CommandWrapper commandWrapper)
		{	
			DataSet table = new DataSet ();

			SqlDataAdapter myAdapter = new SqlDataAdapter (commandWrapper.Command);
			try
			{				
				table.RemotingFormat = SerializationFormat.Binary;
				myAdapter.Fill (table);
			}
			catch (SqlException e)
			{			
				RaiseExecuteFailedEvent (e);
			}
			catch (Exception ex)
			{
				EventManager.LogException (ex);
			}

			myAdapter.Dispose ();

			return table;
		}

		internal DataSet ExecuteDataSetWithException (CommandWrapper commandWrapper)
		{	
			DataSet table = new DataSet ();

			SqlDataAdapter myAdapter = new SqlDataAdapter (commandWrapper.Command);
	
			table.RemotingFormat = SerializationFormat.Binary;
			myAdapter.Fill (table);

			myAdapter.Dispose ();

			return table;
		}

		/// <summary>
		/// Prepends a WAITFOR DELAY to the command's own text, changing the command object in
		/// place, then starts an asynchronous reader; on SqlException it returns an AsyncManager
		/// holding a null result.
		/// </summary>
		internal AsyncManager ExecuteDataSetAsync (CommandWrapper commandWrapper)
		{	
			try
			{
				commandWrapper.Command.CommandText = "WAITFOR DELAY '00:00:00:50' " + commandWrapper.Command.CommandText;

				IAsyncResult result = commandWrapper.Command.BeginExecuteReader (CommandBehavior.SingleResult);
				return new AsyncManager (commandWrapper.Command, result);
			}
			catch (SqlException e)
			{
				RaiseExecuteFailedEvent (e);
			}

			return new AsyncManager (commandWrapper.Command, null);
		}
				
		/// <summary>
		/// rowsAffected starts at -2, a value ExecuteNonQuery does not return, so it stays -2 only
		/// when a SqlException was caught. Otherwise success is true, including for -1, which
		/// ExecuteNonQuery returns for statements other than INSERT, UPDATE and DELETE.
		/// </summary>
		internal bool Execute (CommandWrapper commandWrapper, out int rowsAffected)
		{	
			rowsAffected = -2;
			bool success = false;

			try
			{				
				rowsAffected = commandWrapper.Command.ExecuteNonQuery ();
				success = (rowsAffected != -2);
			}
			catch (SqlException e)
			{			
				RaiseExecuteFailedEvent (e);
			}
			
			return success;			
		}
	
		internal bool ExecuteWithException (CommandWrapper commandWrapper, out int rowsAffected)
		{	
			rowsAffected = -2;
			bool success = false;
			
			rowsAffected = commandWrapper.Command.ExecuteNonQuery ();
			success = (rowsAffected != -2);
			
			return success;			
		}

		/// <summary>
		/// Success means the scalar converted to a nonzero integer; a null scalar converts to 0 and
		/// counts as failure.
		/// </summary>
		internal bool ExecuteInsert (CommandWrapper commandWrapper, out int newID)
		{	
			bool success = false;
			newID = 0;

			try
			{
				newID = Convert.ToInt32 (commandWrapper.Command.ExecuteScalar ());
				success = (newID != 0);
			}
			catch (SqlException e)
			{			
				RaiseExecuteFailedEvent (e);
			}
			
			return success;			
		}

		/// <summary>
		/// Sends each row through the adapter on its own, looping over a copy of the row list
		/// because successful deletes remove rows from the table during Update. Returns false on a
		/// SqlException, or when there was no concurrency violation and some row still has errors.
		/// After any concurrency violation the row error scan is skipped and the result stays true.
		/// </summary>
		internal bool ExecuteAdapter (AdapterWrapper adapterWrapper)
		{
			bool success = false;

			bool fail = true;

			try
			{
				// AdapterWrapper sends one statement per row, and the adapter stops at the first
				// concurrency violation; updating row by row still sends the rows after it, as
				// one batch did.
				foreach (DataRow row in new System.Collections.ArrayList (adapterWrapper.DataTable.Rows))
				{
					try
					{
						adapterWrapper.Adapter.Update (new DataRow[] { row });
					}
					catch (DBConcurrencyException)
					{
						// the database table has been updated since it was last loaded on this machine
						fail = false;
					}
				}
				success = true;
			}
			catch (SqlException e)
			{
				fail = false;
				success = false;

				RaiseExecuteFailedEvent (e);
			}
			
			if (success)
			{
				if (fail)
				{
					// this error condition arises when you send an SQL statement to the table but the keys do not match
					foreach (DataRow row in adapterWrapper.DataTable.Rows)
					{
						if (row.HasErrors)
						{
								// Only the first row with an error is reported, with error number
								// 0 because no SqlException is attached.
								RaiseExecuteFailedEvent (row.RowError, 0);

								success = false;
								break;
						}
					}
				}
			}

			return success;
		}

		/// <summary>
		/// Raises the event
		/// </summary>
		ExecuteFailedEventArgs.ExecuteAction RaiseExecuteFailedEvent (SqlException e)
		{
			// Logs the exception, then passes its message and SQL error number to the overload
			// that raises the event.
			EventManager.LogException (e);
			return RaiseExecuteFailedEvent (e.Message, e.Number);
		}

		/// <summary>
		/// Raises the event
		/// </summary>
		ExecuteFailedEventArgs.ExecuteAction RaiseExecuteFailedEvent (string message, int sqlErrorNumber)
		{
			// Returns the Action the handlers leave in the args, which is Ignore if there are no
			// handlers or none changes it; callers in ConnectionManager discard the returned
			// value.
			ExecuteFailedEventArgs args = new ExecuteFailedEventArgs (message, sqlErrorNumber, connectionString);

			if (executeFailed != null)
			{
				executeFailed (this, args);
			}

			return args.Action;
		}
	}
}
