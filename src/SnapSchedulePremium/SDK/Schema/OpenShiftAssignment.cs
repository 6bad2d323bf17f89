/*
 * Describes the columns of the OpenShiftAssignment database table as static Field objects. Each
 * Field is built from the table name, the column name, a SqlDbType, a CLR type and three
 * positional booleans; Notes also passes a length.
 */
namespace TORSATRA.SnapSchedulePremium.SDK.Schema
{
    /// <summary>
    /// Has no access modifier, so as a top-level type it is internal to its assembly.
    /// </summary>
    static class OpenShiftAssignment
    {
        /// <summary>
        /// Every Field below repeats this same table name as a literal, so renaming the table means
        /// changing each of them.
        /// </summary>
        internal const string DatabaseTableName = "OpenShiftAssignment";

        /// <summary>
        /// ID is the only field whose last flag is true.
        /// </summary>
        public static readonly global::TORSATRA.Framework.SDK.Schema.Field ID = new global::TORSATRA.Framework.SDK.Schema.Field("OpenShiftAssignment", "ID", global::System.Data.SqlDbType.Int, typeof(int), false, false, true);
        public static readonly global::TORSATRA.Framework.SDK.Schema.Field IsActive = new global::TORSATRA.Framework.SDK.Schema.Field("OpenShiftAssignment", "IsActive", global::System.Data.SqlDbType.Bit, typeof(bool), false, false, false);
        /// <summary>
        /// ShiftID and Position_DefID set the second flag but not the first. Skill_DefID and
        /// AssignmentReason_DefID below set both.
        /// </summary>
        public static readonly global::TORSATRA.Framework.SDK.Schema.Field ShiftID = new global::TORSATRA.Framework.SDK.Schema.Field("OpenShiftAssignment", "ShiftID", global::System.Data.SqlDbType.Int, typeof(int), false, true, false);
        public static readonly global::TORSATRA.Framework.SDK.Schema.Field Position_DefID = new global::TORSATRA.Framework.SDK.Schema.Field("OpenShiftAssignment", "Position_DefID", global::System.Data.SqlDbType.Int, typeof(int), false, true, false);
        public static readonly global::TORSATRA.Framework.SDK.Schema.Field Skill_DefID = new global::TORSATRA.Framework.SDK.Schema.Field("OpenShiftAssignment", "Skill_DefID", global::System.Data.SqlDbType.Int, typeof(int), true, true, false);
        public static readonly global::TORSATRA.Framework.SDK.Schema.Field AssignmentReason_DefID = new global::TORSATRA.Framework.SDK.Schema.Field("OpenShiftAssignment", "AssignmentReason_DefID", global::System.Data.SqlDbType.Int, typeof(int), true, true, false);
        /// <summary>
        /// SqlDbType.Float is SQL Server's 8-byte float, which matches the CLR double given here.
        /// </summary>
        public static readonly global::TORSATRA.Framework.SDK.Schema.Field RequiredCount = new global::TORSATRA.Framework.SDK.Schema.Field("OpenShiftAssignment", "RequiredCount", global::System.Data.SqlDbType.Float, typeof(double), false, false, false);
        public static readonly global::TORSATRA.Framework.SDK.Schema.Field Date = new global::TORSATRA.Framework.SDK.Schema.Field("OpenShiftAssignment", "Date", global::System.Data.SqlDbType.DateTime, typeof(global::System.DateTime), false, false, false);
        public static readonly global::TORSATRA.Framework.SDK.Schema.Field IsOnCall = new global::TORSATRA.Framework.SDK.Schema.Field("OpenShiftAssignment", "IsOnCall", global::System.Data.SqlDbType.Bit, typeof(bool), false, false, false);
        public static readonly global::TORSATRA.Framework.SDK.Schema.Field IsShiftAdjusted = new global::TORSATRA.Framework.SDK.Schema.Field("OpenShiftAssignment", "IsShiftAdjusted", global::System.Data.SqlDbType.Bit, typeof(bool), false, false, false);
        /// <summary>
        /// The column type is DateTime but the CLR type is TimeSpan, so values must cross between
        /// the two forms wherever this field is read or written.
        /// </summary>
        public static readonly global::TORSATRA.Framework.SDK.Schema.Field AdjustedStartTime = new global::TORSATRA.Framework.SDK.Schema.Field("OpenShiftAssignment", "AdjustedStartTime", global::System.Data.SqlDbType.DateTime, typeof(global::System.TimeSpan), true, false, false);
        public static readonly global::TORSATRA.Framework.SDK.Schema.Field AdjustedDuration = new global::TORSATRA.Framework.SDK.Schema.Field("OpenShiftAssignment", "AdjustedDuration", global::System.Data.SqlDbType.Int, typeof(int), true, false, false);
        public static readonly global::TORSATRA.Framework.SDK.Schema.Field AdjustedUnpaidDuration = new global::TORSATRA.Framework.SDK.Schema.Field("OpenShiftAssignment", "AdjustedUnpaidDuration", global::System.Data.SqlDbType.Int, typeof(int), true, false, false);
        /// <summary>
        /// Notes is the only field that passes a length, 256, placed before the three flags. It is
        /// nvarchar.
        /// </summary>
        public static readonly global::TORSATRA.Framework.SDK.Schema.Field Notes = new global::TORSATRA.Framework.SDK.Schema.Field("OpenShiftAssignment", "Notes", global::System.Data.SqlDbType.NVarChar, typeof(string), 256, true, false, false);
        public static readonly global::TORSATRA.Framework.SDK.Schema.Field DateCreated = new global::TORSATRA.Framework.SDK.Schema.Field("OpenShiftAssignment", "DateCreated", global::System.Data.SqlDbType.DateTime, typeof(global::System.DateTime), false, false, false);
        public static readonly global::TORSATRA.Framework.SDK.Schema.Field LastUpdated = new global::TORSATRA.Framework.SDK.Schema.Field("OpenShiftAssignment", "LastUpdated", global::System.Data.SqlDbType.DateTime, typeof(global::System.DateTime), true, false, false);
        /// <summary>
        /// Timestamp is SQL Server's rowversion type: an 8-byte binary value the server changes on
        /// every update of the row. It is mapped to byte[].
        /// </summary>
        public static readonly global::TORSATRA.Framework.SDK.Schema.Field DBRowVersion = new global::TORSATRA.Framework.SDK.Schema.Field("OpenShiftAssignment", "DBRowVersion", global::System.Data.SqlDbType.Timestamp, typeof(byte[]), false, false, false);
    }
}
