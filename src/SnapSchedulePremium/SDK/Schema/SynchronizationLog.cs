/*
 * Describes the columns of the SynchronizationLog table as Field objects, set once in the static
 * constructor with their table name, column name, SQL type, CLR type and three flags, plus a size
 * for text columns. Other code can use these fields instead of spelling out column names.
 */
#region Using directives

using System;
using System.Data;
using TORSATRA.Framework.SDK.Schema;

#endregion //Using directives

namespace TORSATRA.SnapSchedulePremium.SDK.Schema
{
	internal static class SynchronizationLog
	{
		#region Constants

		internal const string DatabaseTableName = "SynchronizationLog";

		public static readonly Field ID;
		public static readonly Field Description;
		public static readonly Field CPUIdHash;
		public static readonly Field AutoSynchMinutes;
		public static readonly Field ExternalSourceType_DefID;
		public static readonly Field ExternalOptions;
		public static readonly Field LastSynchronized;
		public static readonly Field DateCreated;
		public static readonly Field LastUpdated;
		public static readonly Field DBRowVersion;
		
		// static constructor
		static SynchronizationLog()
		{
			// Every field repeats the table name as a literal, which must match DatabaseTableName.
			// ID is the only column with its last flag set.
			ID = new Field("SynchronizationLog", "ID", SqlDbType.Int, typeof(int), false, false, true);
			Description = new Field("SynchronizationLog", "Description", SqlDbType.NVarChar, typeof(string), 80, false, false, false);
			CPUIdHash = new Field("SynchronizationLog", "CPUIdHash", SqlDbType.NVarChar, typeof(string), 80, false, false, false);
			AutoSynchMinutes = new Field("SynchronizationLog", "AutoSynchMinutes", SqlDbType.Int, typeof(int), false, false, false);
			// The only column here with its middle flag set, as with the other _DefID columns.
			ExternalSourceType_DefID = new Field("SynchronizationLog", "ExternalSourceType_DefID", SqlDbType.Int, typeof(int), false, true, false);
			// The size 1073741823 is 2^30 - 1, the NText character limit, the same as the template
			// text columns.
			ExternalOptions = new Field("SynchronizationLog", "ExternalOptions", SqlDbType.NText, typeof(string), 1073741823, true, false, false);
			LastSynchronized = new Field("SynchronizationLog", "LastSynchronized", SqlDbType.DateTime, typeof(DateTime), true, false, false);
			DateCreated = new Field("SynchronizationLog", "DateCreated", SqlDbType.DateTime, typeof(DateTime), false, false, false);
			LastUpdated = new Field("SynchronizationLog", "LastUpdated", SqlDbType.DateTime, typeof(DateTime), true, false, false);
			// The rowversion value is generated by the server and is read as a byte array.
			DBRowVersion = new Field("SynchronizationLog", "DBRowVersion", SqlDbType.Timestamp, typeof(byte[]), false, false, false);
		}

		#endregion // Constants
	}
}
