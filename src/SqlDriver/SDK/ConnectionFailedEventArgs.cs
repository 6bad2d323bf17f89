/*
 * Carries the error message and the connection string of a failed connection attempt to
 * ConnectionFailed handlers.
 */
using System;

namespace TORSATRA.SqlDriver.SDK
{
	internal class ConnectionFailedEventArgs : EventArgs
	{
		internal string Message = string.Empty;
		internal string ConnectionString = string.Empty;
		
		/// <summary>
		/// Initialize an instance
		/// </summary>
		internal ConnectionFailedEventArgs (string message, string connectionString)
		{
			Message = message;
			ConnectionString = connectionString;
		}
	}
}
