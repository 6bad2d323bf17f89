/*
 * Describes a failed SQL execution to ExecuteFailed handlers: the message, the SQL error number
 * and the connection string, plus an Action that starts as Ignore and that a handler may set to
 * Abort or Retry. ConnectionManager returns the Action a handler leaves, but its own callers do
 * not act on it.
 */
using System;

namespace TORSATRA.SqlDriver.SDK
{
	internal delegate void ExecuteFailedHandler (object sender, ExecuteFailedEventArgs e);

	internal class ExecuteFailedEventArgs : EventArgs
	{
		internal int SqlErrorNumber;
		internal string Message = string.Empty;
		internal string ConnectionString = string.Empty;
		internal ExecuteAction Action = ExecuteAction.Ignore;

		/// <summary>
		/// Initialize an instance
		/// </summary>
		internal ExecuteFailedEventArgs (string message, int sqlErrorNumber, string connectionString)
		{		
			Message = message;
			SqlErrorNumber = sqlErrorNumber;
			ConnectionString = connectionString;
			Action = ExecuteAction.Ignore;
		}

		/// <summary>
		/// Abort is 0, Retry is 1 and Ignore is 2, following declaration order.
		/// </summary>
		internal enum ExecuteAction : int
		{
			Abort,			
			Retry,			
			Ignore,
		}
	}
}
