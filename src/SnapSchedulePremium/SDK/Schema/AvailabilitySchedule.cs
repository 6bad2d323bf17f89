/*
 * Column descriptors for the AvailabilitySchedule table, one Field per column, all naming their
 * table through DatabaseTableName so the name is written once.
 */
using System;

namespace TORSATRA.SnapSchedulePremium.SDK.Schema
{
	internal static class AvailabilitySchedule
	{
		internal const String DatabaseTableName = "AvailabilitySchedule";
		
        /// <summary>
        /// ID alone passes true as the last flag, and EmployeeID alone passes true as the middle
        /// flag.
        /// </summary>
        public static readonly TORSATRA.Framework.SDK.Schema.Field ID = new TORSATRA.Framework.SDK.Schema.Field(AvailabilitySchedule.DatabaseTableName, "ID", System.Data.SqlDbType.Int, typeof(System.Int32), false, false, true);
		public static readonly TORSATRA.Framework.SDK.Schema.Field EmployeeID = new TORSATRA.Framework.SDK.Schema.Field(AvailabilitySchedule.DatabaseTableName, "EmployeeID", System.Data.SqlDbType.Int, typeof(System.Int32), false, true, false);
		/// <summary>
		/// ExceptionDate and DayValue take true as the first flag, as LastUpdated does, while
		/// DateCreated takes false.
		/// </summary>
		public static readonly TORSATRA.Framework.SDK.Schema.Field ExceptionDate = new TORSATRA.Framework.SDK.Schema.Field(AvailabilitySchedule.DatabaseTableName, "ExceptionDate", System.Data.SqlDbType.DateTime, typeof(System.DateTime), true, false, false);
		public static readonly TORSATRA.Framework.SDK.Schema.Field DayValue = new TORSATRA.Framework.SDK.Schema.Field(AvailabilitySchedule.DatabaseTableName, "DayValue", System.Data.SqlDbType.Int, typeof(System.Int32), true, false, false);
		/// <summary>
		/// StartTime and EndTime pair a SqlDbType.DateTime column with a TimeSpan CLR type, so
		/// values cross between a date-time in the database and a time span in code; the other date
		/// columns use DateTime on both sides.
		/// </summary>
		public static readonly TORSATRA.Framework.SDK.Schema.Field StartTime = new TORSATRA.Framework.SDK.Schema.Field(AvailabilitySchedule.DatabaseTableName, "StartTime", System.Data.SqlDbType.DateTime, typeof(TimeSpan), true, false, false);
		public static readonly TORSATRA.Framework.SDK.Schema.Field EndTime = new TORSATRA.Framework.SDK.Schema.Field(AvailabilitySchedule.DatabaseTableName, "EndTime", System.Data.SqlDbType.DateTime, typeof(TimeSpan), true, false, false);
        public static readonly TORSATRA.Framework.SDK.Schema.Field DateCreated = new TORSATRA.Framework.SDK.Schema.Field(AvailabilitySchedule.DatabaseTableName, "DateCreated", System.Data.SqlDbType.DateTime, typeof(System.DateTime), false, false, false);
        public static readonly TORSATRA.Framework.SDK.Schema.Field LastUpdated = new TORSATRA.Framework.SDK.Schema.Field(AvailabilitySchedule.DatabaseTableName, "LastUpdated", System.Data.SqlDbType.DateTime, typeof(System.DateTime), true, false, false);
        public static readonly TORSATRA.Framework.SDK.Schema.Field DBRowVersion = new TORSATRA.Framework.SDK.Schema.Field(AvailabilitySchedule.DatabaseTableName, "DBRowVersion", System.Data.SqlDbType.Timestamp, typeof(byte[]), false, false, false);
    }
}
