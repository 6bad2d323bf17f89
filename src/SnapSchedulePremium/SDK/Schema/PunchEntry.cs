/*
 * Describes the columns of the PunchEntry table as Field objects, each built once with its table
 * name, column name, SQL type and CLR type. The text columns also pass a size, and every column
 * passes three flags. Code that reads or writes this table can refer to these static fields
 * instead of spelling out column names.
 */
#region Using directives

using System;
using System.Data;
using TORSATRA.Framework.SDK.Schema;

#endregion //Using directives

namespace TORSATRA.SnapSchedulePremium.SDK.Schema
{
	/// <summary>
	/// The readonly fields are set in the static constructor, which runs once, before any of them
	/// is first read.
	/// </summary>
	internal static class PunchEntry
	{
		#region Constants

		internal const string DatabaseTableName = "PunchEntry";

		public static readonly Field ID;
		public static readonly Field PunchID;
		public static readonly Field PunchTypeValue;
		public static readonly Field PunchDate;
		public static readonly Field DeviceIdentifier;
		public static readonly Field DeviceLatitude;
		public static readonly Field DeviceLongitude;
		public static readonly Field PunchReason_DefID;
		public static readonly Field Notes;
		public static readonly Field IsAdjusted;
		public static readonly Field DateOffset;
		public static readonly Field DateCreated;
		public static readonly Field LastUpdated;
		public static readonly Field DBRowVersion;
		
		// static constructor
		static PunchEntry()
		{
			// Each field repeats the table name as a literal rather than using DatabaseTableName,
			// so renaming the table means changing every literal. ID is the only column whose last
			// flag is true.
			ID = new Field("PunchEntry", "ID", SqlDbType.Int, typeof(int), false, false, true);
			// The middle flag is true only here and on PunchReason_DefID, the two columns that end
			// in ID and refer to other records.
			PunchID = new Field("PunchEntry", "PunchID", SqlDbType.Int, typeof(int), false, true, false);
			PunchTypeValue = new Field("PunchEntry", "PunchTypeValue", SqlDbType.Int, typeof(int), false, false, false);
			PunchDate = new Field("PunchEntry", "PunchDate", SqlDbType.DateTime, typeof(DateTime), true, false, false);
			// Only the NVarChar columns pass the extra integer, 20 here and 80 for Notes.
			DeviceIdentifier = new Field("PunchEntry", "DeviceIdentifier", SqlDbType.NVarChar, typeof(string), 20, true, false, false);
			DeviceLatitude = new Field("PunchEntry", "DeviceLatitude", SqlDbType.Float, typeof(double), true, false, false);
			DeviceLongitude = new Field("PunchEntry", "DeviceLongitude", SqlDbType.Float, typeof(double), true, false, false);
			PunchReason_DefID = new Field("PunchEntry", "PunchReason_DefID", SqlDbType.Int, typeof(int), true, true, false);
			Notes = new Field("PunchEntry", "Notes", SqlDbType.NVarChar, typeof(string), 80, true, false, false);
			IsAdjusted = new Field("PunchEntry", "IsAdjusted", SqlDbType.Bit, typeof(bool), false, false, false);
			DateOffset = new Field("PunchEntry", "DateOffset", SqlDbType.Int, typeof(int), true, false, false);
			DateCreated = new Field("PunchEntry", "DateCreated", SqlDbType.DateTime, typeof(DateTime), false, false, false);
			LastUpdated = new Field("PunchEntry", "LastUpdated", SqlDbType.DateTime, typeof(DateTime), true, false, false);
			// The SQL Timestamp type is the server-generated eight-byte rowversion, which is why
			// it maps to byte[].
			DBRowVersion = new Field("PunchEntry", "DBRowVersion", SqlDbType.Timestamp, typeof(byte[]), false, false, false);
		}

		#endregion // Constants
	}
}
