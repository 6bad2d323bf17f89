/*
 * Describes the Punch table as static Field descriptors. It declares ID, ShiftID and EmployeeID
 * integer columns and three SnapshotAssignment columns, plus DateCreated, LastUpdated and
 * DBRowVersion, which are declared the same way in the other table classes here.
 */
using System;

namespace TORSATRA.SnapSchedulePremium.SDK.Schema
{
    // $Workfile: Punch.cs $ $Date: 5/25/12 1:52p $ $Revision: 12 $

    internal static class Punch
    {
        // schema
        internal const string DatabaseTableName = "Punch";

        public static readonly TORSATRA.Framework.SDK.Schema.Field ID = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "ID", System.Data.SqlDbType.Int, typeof(Int32), false, false, true); // primary key
        /// <summary>
        /// ShiftID and EmployeeID use the three-flag overload with only the middle flag set. This
        /// differs from ID, which sets only the last flag, and from DateCreated, which sets none.
        /// </summary>
        public static readonly TORSATRA.Framework.SDK.Schema.Field ShiftID = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "ShiftID", System.Data.SqlDbType.Int, typeof(Int32), false, true, false); // not null
        public static readonly TORSATRA.Framework.SDK.Schema.Field EmployeeID = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "EmployeeID", System.Data.SqlDbType.Int, typeof(Int32), false, true, false); // not null

        /// <summary>
        /// SnapshotAssignmentDate takes the three-flag overload with all flags false. The start
        /// time and duration below use the one-flag overload with true, the form marked null in
        /// these files.
        /// </summary>
        public static readonly TORSATRA.Framework.SDK.Schema.Field SnapshotAssignmentDate = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "SnapshotAssignmentDate", System.Data.SqlDbType.DateTime, typeof(DateTime), false, false, false); // not null
        /// <summary>
        /// The column is declared as SqlDbType.DateTime while its CLR type is TimeSpan, unlike
        /// SnapshotAssignmentDate, where both are date types.
        /// </summary>
        public static readonly TORSATRA.Framework.SDK.Schema.Field SnapshotAssignmentStartTime = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "SnapshotAssignmentStartTime", System.Data.SqlDbType.DateTime, typeof(TimeSpan), true); // null
        public static readonly TORSATRA.Framework.SDK.Schema.Field SnapshotAssignmentDuration = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "SnapshotAssignmentDuration", System.Data.SqlDbType.Int, typeof(Int32), true); // null

        public static readonly TORSATRA.Framework.SDK.Schema.Field DateCreated = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "DateCreated", System.Data.SqlDbType.DateTime, typeof(DateTime), false, false, false);
        public static readonly TORSATRA.Framework.SDK.Schema.Field LastUpdated = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "LastUpdated", System.Data.SqlDbType.DateTime, typeof(DateTime), true); // null
        public static readonly TORSATRA.Framework.SDK.Schema.Field DBRowVersion = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "DBRowVersion", System.Data.SqlDbType.Timestamp, typeof(byte[]), false, false, false);
    }
}
