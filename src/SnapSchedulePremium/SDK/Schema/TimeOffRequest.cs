/*
 * Declares the column descriptors of the TimeOffRequest table as static Field objects. Each is
 * built from DatabaseTableName, the column name, the SQL type, the .NET type and three flags, and
 * the NVarChar column also takes a width. The fields carry no behaviour: each is a fixed
 * description created once when the class is first used. A renamed or retyped column has to change
 * here to keep the descriptors in step with the table.
 */
using System;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities;

namespace TORSATRA.SnapSchedulePremium.SDK.Schema
{
    #region TimeOffRequest
    /// <summary>
    /// Column descriptors for the TimeOffRequest table. The layout is that of TimeOffSchedule plus
    /// StatusValue, which holds the request's TimeOffRequest.StatusEnum value.
    /// </summary>
    static class TimeOffRequest
    {
        #region Constants
        /// <summary>
        /// Every field below passes this constant as its table name, so the name lives in one place
        /// and a rename here moves every descriptor with it.
        /// </summary>
        internal const string DatabaseTableName = "TimeOffRequest";
        #endregion

        /// <summary>
        /// ID is the only field here whose last flag is true, the same flag pattern the ID columns
        /// of the other schema classes use.
        /// </summary>
        public static readonly TORSATRA.Framework.SDK.Schema.Field ID =
            new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "ID", System.Data.SqlDbType.Int, typeof(System.Int32), false, false, true);
        /// <summary>
        /// EmployeeID and TimeOffReasonID set the middle flag, the same pattern as
        /// ShiftPatternEntry.ShiftPatternID.
        /// </summary>
        public static readonly TORSATRA.Framework.SDK.Schema.Field EmployeeID =
            new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "EmployeeID", System.Data.SqlDbType.Int, typeof(System.Int32), false, true, false);
        /// <summary>
        /// Pending = 1, Approved = 2, Rejected = 3.
        /// </summary>
        public static readonly TORSATRA.Framework.SDK.Schema.Field StatusValue =
            new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "StatusValue", System.Data.SqlDbType.Int, typeof(System.Int32), false, false, false);
        /// <summary>
        /// Date is DateTime on both sides, while StartTime keeps the SQL datetime type but maps to
        /// TimeSpan, so the day and the time of day sit in separate columns.
        /// </summary>
        public static readonly TORSATRA.Framework.SDK.Schema.Field Date =
            new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "Date", System.Data.SqlDbType.DateTime, typeof(System.DateTime), false, false, false);
        /// <summary>
        /// Stored as a SQL datetime but read into a TimeSpan on the .NET side.
        /// </summary>
        public static readonly TORSATRA.Framework.SDK.Schema.Field StartTime =
            new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "StartTime", System.Data.SqlDbType.DateTime, typeof(System.TimeSpan), true, false, false);
        public static readonly TORSATRA.Framework.SDK.Schema.Field TimeOffReasonID =
            new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "TimeOffReasonID", System.Data.SqlDbType.Int, typeof(System.Int32), false, true, false);
        public static readonly TORSATRA.Framework.SDK.Schema.Field Duration =
            new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "Duration", System.Data.SqlDbType.Int, typeof(System.Int32), false, false, false);
        /// <summary>
        /// Same width as TimeOffSchedule.Notes, 256 characters.
        /// </summary>
        public static readonly TORSATRA.Framework.SDK.Schema.Field Notes =
            new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "Notes", System.Data.SqlDbType.NVarChar, typeof(System.String), 256, true, false, false);
        /// <summary>
        /// DateCreated and LastUpdated differ only in the first flag; LastUpdated sets it, as
        /// StartTime does.
        /// </summary>
        public static readonly TORSATRA.Framework.SDK.Schema.Field DateCreated =
            new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "DateCreated", System.Data.SqlDbType.DateTime, typeof(System.DateTime), false, false, false);
        /// <summary>
        /// DatabaseUpdatedTimeLog reads MAX of this column to decide when the table last changed.
        /// </summary>
        public static readonly TORSATRA.Framework.SDK.Schema.Field LastUpdated =
            new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "LastUpdated", System.Data.SqlDbType.DateTime, typeof(System.DateTime), true, false, false);
        /// <summary>
        /// SqlDbType.Timestamp is a row version that SQL Server fills itself on insert and update,
        /// which is why it maps to byte[] rather than a number.
        /// </summary>
        public static readonly TORSATRA.Framework.SDK.Schema.Field DBRowVersion =
            new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "DBRowVersion", System.Data.SqlDbType.Timestamp, typeof(byte[]), false, false, false);
    }
    #endregion
}
