/*
 * Describes the columns of the FilterEntry database table as static Field objects. Each one is
 * given the table name, column name, SQL type, matching CLR type and three boolean flags whose
 * meaning belongs to Field. The objects are created once, when the class is first used, and are
 * shared by every caller. The columns cover one filter id, optional shift, employee and task
 * criteria, three Apply/IsActive bit pairs, and the usual creation, update and row-version
 * columns.
 */
using System;

namespace TORSATRA.SnapSchedulePremium.SDK.Schema
{
    /// <summary>
    /// Static and internal, so these definitions are read-only schema lookups inside this assembly
    /// and are never instantiated.
    /// </summary>
    internal static class FilterEntry
    {
        /// <summary>
        /// A const, so every Field below takes this exact string as its table name. Renaming the
        /// table means changing only this value.
        /// </summary>
        internal const String DatabaseTableName = "FilterEntry";

        /// <summary>
        /// ID is the only column whose third flag is true. Every other column passes false there.
        /// </summary>
        public static readonly TORSATRA.Framework.SDK.Schema.Field ID = new TORSATRA.Framework.SDK.Schema.Field(FilterEntry.DatabaseTableName, "ID", System.Data.SqlDbType.Int, typeof(System.Int32), false, false, true);
        /// <summary>
        /// FilterID is the only column with flags (false, true, false). The other ID and _DefID
        /// columns all use (true, true, false).
        /// </summary>
        public static readonly TORSATRA.Framework.SDK.Schema.Field FilterID = new TORSATRA.Framework.SDK.Schema.Field(FilterEntry.DatabaseTableName, "FilterID", System.Data.SqlDbType.Int, typeof(System.Int32), false, true, false);
        /// <summary>
        /// The shift, location, employee, position, team, skill and task reference columns all
        /// share the flags (true, true, false) and the Int/Int32 type pairing.
        /// </summary>
        public static readonly TORSATRA.Framework.SDK.Schema.Field ShiftID = new TORSATRA.Framework.SDK.Schema.Field(FilterEntry.DatabaseTableName, "ShiftID", System.Data.SqlDbType.Int, typeof(System.Int32), true, true, false);
        public static readonly TORSATRA.Framework.SDK.Schema.Field ShiftLocationID = new TORSATRA.Framework.SDK.Schema.Field(FilterEntry.DatabaseTableName, "ShiftLocationID", System.Data.SqlDbType.Int, typeof(System.Int32), true, true, false);
        public static readonly TORSATRA.Framework.SDK.Schema.Field ShiftCategory_DefID = new TORSATRA.Framework.SDK.Schema.Field(FilterEntry.DatabaseTableName, "ShiftCategory_DefID", System.Data.SqlDbType.Int, typeof(System.Int32), true, true, false);
        /// <summary>
        /// Each IsActive bit has a matching Apply bit for shift, employee and task. All six use
        /// Bit/Boolean with every flag false.
        /// </summary>
        public static readonly TORSATRA.Framework.SDK.Schema.Field ApplyShiftIsActive = new TORSATRA.Framework.SDK.Schema.Field(FilterEntry.DatabaseTableName, "ApplyShiftIsActive", System.Data.SqlDbType.Bit, typeof(System.Boolean), false, false, false);
        public static readonly TORSATRA.Framework.SDK.Schema.Field ShiftIsActive = new TORSATRA.Framework.SDK.Schema.Field(FilterEntry.DatabaseTableName, "ShiftIsActive", System.Data.SqlDbType.Bit, typeof(System.Boolean), false, false, false);
        public static readonly TORSATRA.Framework.SDK.Schema.Field EmployeeID = new TORSATRA.Framework.SDK.Schema.Field(FilterEntry.DatabaseTableName, "EmployeeID", System.Data.SqlDbType.Int, typeof(System.Int32), true, true, false);
        public static readonly TORSATRA.Framework.SDK.Schema.Field Position_DefID = new TORSATRA.Framework.SDK.Schema.Field(FilterEntry.DatabaseTableName, "Position_DefID", System.Data.SqlDbType.Int, typeof(System.Int32), true, true, false);
        public static readonly TORSATRA.Framework.SDK.Schema.Field Team_DefID = new TORSATRA.Framework.SDK.Schema.Field(FilterEntry.DatabaseTableName, "Team_DefID", System.Data.SqlDbType.Int, typeof(System.Int32), true, true, false);
        public static readonly TORSATRA.Framework.SDK.Schema.Field EmployeeLocationID = new TORSATRA.Framework.SDK.Schema.Field(FilterEntry.DatabaseTableName, "EmployeeLocationID", System.Data.SqlDbType.Int, typeof(System.Int32), true, true, false);
        public static readonly TORSATRA.Framework.SDK.Schema.Field EmployeeHomeLocationID = new TORSATRA.Framework.SDK.Schema.Field(FilterEntry.DatabaseTableName, "EmployeeHomeLocationID", System.Data.SqlDbType.Int, typeof(System.Int32), true, true, false);
        public static readonly TORSATRA.Framework.SDK.Schema.Field Skill_DefID = new TORSATRA.Framework.SDK.Schema.Field(FilterEntry.DatabaseTableName, "Skill_DefID", System.Data.SqlDbType.Int, typeof(System.Int32), true, true, false);
        public static readonly TORSATRA.Framework.SDK.Schema.Field ApplyEmployeeIsActive = new TORSATRA.Framework.SDK.Schema.Field(FilterEntry.DatabaseTableName, "ApplyEmployeeIsActive", System.Data.SqlDbType.Bit, typeof(System.Boolean), false, false, false);
        public static readonly TORSATRA.Framework.SDK.Schema.Field EmployeeIsActive = new TORSATRA.Framework.SDK.Schema.Field(FilterEntry.DatabaseTableName, "EmployeeIsActive", System.Data.SqlDbType.Bit, typeof(System.Boolean), false, false, false);
        public static readonly TORSATRA.Framework.SDK.Schema.Field TaskID = new TORSATRA.Framework.SDK.Schema.Field(FilterEntry.DatabaseTableName, "TaskID", System.Data.SqlDbType.Int, typeof(System.Int32), true, true, false);
        public static readonly TORSATRA.Framework.SDK.Schema.Field TaskCategory_DefID = new TORSATRA.Framework.SDK.Schema.Field(FilterEntry.DatabaseTableName, "TaskCategory_DefID", System.Data.SqlDbType.Int, typeof(System.Int32), true, true, false);
        public static readonly TORSATRA.Framework.SDK.Schema.Field ApplyTaskIsActive = new TORSATRA.Framework.SDK.Schema.Field(FilterEntry.DatabaseTableName, "ApplyTaskIsActive", System.Data.SqlDbType.Bit, typeof(System.Boolean), false, false, false);
        public static readonly TORSATRA.Framework.SDK.Schema.Field TaskIsActive = new TORSATRA.Framework.SDK.Schema.Field(FilterEntry.DatabaseTableName, "TaskIsActive", System.Data.SqlDbType.Bit, typeof(System.Boolean), false, false, false);
        /// <summary>
        /// DateCreated has all flags false, while LastUpdated differs only in its first flag being
        /// true.
        /// </summary>
        public static readonly TORSATRA.Framework.SDK.Schema.Field DateCreated = new TORSATRA.Framework.SDK.Schema.Field(FilterEntry.DatabaseTableName, "DateCreated", System.Data.SqlDbType.DateTime, typeof(System.DateTime), false, false, false);
        public static readonly TORSATRA.Framework.SDK.Schema.Field LastUpdated = new TORSATRA.Framework.SDK.Schema.Field(FilterEntry.DatabaseTableName, "LastUpdated", System.Data.SqlDbType.DateTime, typeof(System.DateTime), true, false, false);
        /// <summary>
        /// The SQL Timestamp type pairs with byte[], the same CLR type ActivityLogEntry uses for
        /// its DBRowVersion property.
        /// </summary>
        public static readonly TORSATRA.Framework.SDK.Schema.Field DBRowVersion = new TORSATRA.Framework.SDK.Schema.Field(FilterEntry.DatabaseTableName, "DBRowVersion", System.Data.SqlDbType.Timestamp, typeof(byte[]), false, false, false);
    }
}
