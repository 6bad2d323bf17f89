/*
 * Describes the columns of three database tables, TeamRotation, ShiftPremiumPolicyDate and
 * EmployeeTask, as static readonly Field objects. Each Field is built with its table name, column
 * name, SQL type, matching CLR type and three boolean flags. Text columns also pass a length
 * before the flags. Within each class, only the ID field sets the last flag, and the flag patterns
 * repeat across the three classes for the ID, DateCreated, LastUpdated and DBRowVersion columns.
 */
using System;
using System.Data;

using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Schema;

namespace TORSATRA.SnapSchedulePremium.SDK.Schema
{
    //-------------------------------------------------------------------------
    //-------------------------------------------------------------------------
    /// <summary>
    /// TeamRotation table constants
    /// </summary>
    internal static class TeamRotation
    {
        /// <summary>
        /// Declared const, so the static Field initializers below can use it whatever their order.
        /// Renaming the table needs only this one change.
        /// </summary>
        internal const string DatabaseTableName = "TeamRotation";

        /// <summary>
        /// The only field in this class whose last flag is true, matching the ID fields of the
        /// other two classes.
        /// </summary>
        public static readonly Field ID = new Field(DatabaseTableName, "ID", SqlDbType.Int, typeof(int), false, false, true);
        /// <summary>
        /// The extra argument before the flags is the NVarChar length of 60 characters.
        /// </summary>
        public static readonly Field Description = new Field(DatabaseTableName, "Description", SqlDbType.NVarChar, typeof(string), 60, false, false, false);
        /// <summary>
        /// Holds the ID of a shift pattern; it has the same flag pattern as the other
        /// ID-referencing columns in this document.
        /// </summary>
        public static readonly Field ShiftPatternID = new Field(DatabaseTableName, "ShiftPatternID", SqlDbType.Int, typeof(int), false, true, false);
        
        /// <summary>
        /// Stored as a plain int, not as a DayOfWeek value.
        /// </summary>
        public static readonly Field WeekStartDay = new Field(DatabaseTableName, "WeekStartDay", SqlDbType.Int, typeof(int), false, false, false);
        public static readonly Field RotationCount = new Field(DatabaseTableName, "RotationCount", SqlDbType.Int, typeof(int), false, false, false);

        /// <summary>
        /// A 256-character NVarChar with the first flag set, like LastUpdated.
        /// </summary>
        public static readonly Field Notes = new Field(DatabaseTableName, "Notes", SqlDbType.NVarChar, typeof(string), 256, true, false, false);
        
        public static readonly Field DateCreated = new Field(DatabaseTableName, "DateCreated", SqlDbType.DateTime, typeof(DateTime), false, false, false);
        public static readonly Field LastUpdated = new Field(DatabaseTableName, "LastUpdated", SqlDbType.DateTime, typeof(DateTime), true, false, false);
        /// <summary>
        /// A SQL Server timestamp (rowversion) column, which the server changes on every update and
        /// which is read back as a byte array.
        /// </summary>
        public static readonly Field DBRowVersion = new Field(DatabaseTableName, "DBRowVersion", SqlDbType.Timestamp, typeof(byte[]), false, false, false);
    }

    //-------------------------------------------------------------------------
    //-------------------------------------------------------------------------
    /// <summary>
    /// ShiftPremiumPolicyDate table constants
    /// </summary>
    internal static class ShiftPremiumPolicyDate
    {
        /// <summary>
        /// Same layout as the other two tables: ID, the table's own columns, then the three
        /// tracking columns.
        /// </summary>
        internal const string DatabaseTableName = "ShiftPremiumPolicyDate";

        public static readonly Field ID = new Field(DatabaseTableName, "ID", SqlDbType.Int, typeof(int), false, false, true);
        public static readonly Field ShiftPremiumPolicyID = new Field(DatabaseTableName, "ShiftPremiumPolicyID", SqlDbType.Int, typeof(int), false, true, false);
        /// <summary>
        /// Typed DateTime and has the first flag set, the same as LastUpdated.
        /// </summary>
        public static readonly Field Date = new Field(DatabaseTableName, "Date", SqlDbType.DateTime, typeof(DateTime), true, false, false);
        
        public static readonly Field DateCreated = new Field(DatabaseTableName, "DateCreated", SqlDbType.DateTime, typeof(DateTime), false, false, false);
        public static readonly Field LastUpdated = new Field(DatabaseTableName, "LastUpdated", SqlDbType.DateTime, typeof(DateTime), true, false, false);
        public static readonly Field DBRowVersion = new Field(DatabaseTableName, "DBRowVersion", SqlDbType.Timestamp, typeof(byte[]), false, false, false);
    }

    //-------------------------------------------------------------------------
    //-------------------------------------------------------------------------
    /// <summary>
    /// EmployeeTask table constants
    /// </summary>
    internal static class EmployeeTask
    {
        /// <summary>
        /// Links an employee to a task through two ID columns with the same flag pattern.
        /// </summary>
        internal const string DatabaseTableName = "EmployeeTask";

        public static readonly Field ID = new Field(DatabaseTableName, "ID", SqlDbType.Int, typeof(int), false, false, true);
        /// <summary>
        /// EmployeeID and TaskID are the table's only data columns, and both share the flag pattern
        /// of ShiftPatternID.
        /// </summary>
        public static readonly Field EmployeeID = new Field(DatabaseTableName, "EmployeeID", SqlDbType.Int, typeof(int), false, true, false);
        public static readonly Field TaskID = new Field(DatabaseTableName, "TaskID", SqlDbType.Int, typeof(int), false, true, false);

        public static readonly Field DateCreated = new Field(DatabaseTableName, "DateCreated", SqlDbType.DateTime, typeof(DateTime), false, false, false);
        public static readonly Field LastUpdated = new Field(DatabaseTableName, "LastUpdated", SqlDbType.DateTime, typeof(DateTime), true, false, false);
        public static readonly Field DBRowVersion = new Field(DatabaseTableName, "DBRowVersion", SqlDbType.Timestamp, typeof(byte[]), false, false, false);
    }
}
