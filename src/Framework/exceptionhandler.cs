/*
 * Passes any exception it receives to the event manager for logging.
 */
using System;
using System.Data.SqlClient;

namespace TORSATRA.Framework
{
	internal static class ExceptionHandler
	{
		#region Public Methods

		public static void HandleException(Exception e)
		{
			EventManager.LogException(e);
		}

		#endregion
	}
}
