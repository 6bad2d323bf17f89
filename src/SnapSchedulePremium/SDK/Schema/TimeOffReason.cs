/*
 * Declares the columns of the TimeOffReason table as shared read-only Field descriptors, each
 * built from a table name, column name, SqlDbType, .NET type and three flags.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Schema;

namespace TORSATRA.SnapSchedulePremium.SDK.Schema
{
    internal static class TimeOffReason
	{
		/// <summary>
		/// The fields below pass the table name as the literal TimeOffReason instead of reading
		/// this constant, so renaming the table means changing both.
		/// </summary>
		internal const string DatabaseTableName = "TimeOffReason";
        //-----------------------------------------------------------------------------------
		public readonly static Field ID = new Field("TimeOffReason", "ID", SqlDbType.Int, typeof(int), false, false, true);
		/// <summary>
		/// Code and Description are the only fields given an extra argument ahead of their flags,
		/// 20 and 60.
		/// </summary>
		public readonly static Field Code = new Field("TimeOffReason", "Code", SqlDbType.NVarChar, typeof(String), 20, true, false, false);
		public readonly static Field Description = new Field("TimeOffReason", "Description", SqlDbType.NVarChar, typeof(String), 60, true, false, false);
		/// <summary>
		/// IsActive and IsPaid map Bit columns to bool.
		/// </summary>
		public readonly static Field IsActive = new Field("TimeOffReason", "IsActive", SqlDbType.Bit, typeof(bool), false, false, false);
		public readonly static Field DisplayOrder = new Field("TimeOffReason", "DisplayOrder", SqlDbType.Int, typeof(int), false, false, false);
		public readonly static Field IsPaid = new Field("TimeOffReason", "IsPaid", SqlDbType.Bit, typeof(bool), false, false, false);
		public readonly static Field AllDayDuration = new Field("TimeOffReason", "AllDayDuration", SqlDbType.Int, typeof(int), false, false, false);
		/// <summary>
		/// The two color columns and LastUpdated are the only fields with the first flag set, and
		/// ID alone sets the third.
		/// </summary>
		public readonly static Field ForegroundColorValue = new Field("TimeOffReason", "ForegroundColorValue", SqlDbType.Int, typeof(int), true, false, false);
		public readonly static Field BackgroundColorValue = new Field("TimeOffReason", "BackgroundColorValue", SqlDbType.Int, typeof(int), true, false, false);
		public readonly static Field DateCreated = new Field("TimeOffReason", "DateCreated", SqlDbType.DateTime, typeof(DateTime), false, false, false);
		public readonly static Field LastUpdated = new Field("TimeOffReason", "LastUpdated", SqlDbType.DateTime, typeof(DateTime), true, false, false);
		public readonly static Field DBRowVersion = new Field("TimeOffReason", "DBRowVersion", SqlDbType.Timestamp, typeof(byte[]), false, false, false);
	}
}
