/*
 * Describes the columns of the ActivityLogEntry database table as Field objects, each pairing a
 * column name with its SQL Server type and CLR type, so data access code refers to columns through
 * these members rather than literal names.
 */
using System;
using System.Data;

namespace TORSATRA.SnapSchedulePremium.SDK.Schema
{
    /// <summary>
    /// The fields are shared read-only descriptors, created once when the class is first used and
    /// visible only within this assembly.
    /// </summary>
    internal static class ActivityLogEntry
    {
        /// <summary>
        /// Every field below passes this constant as its table name, so changing it retargets all
        /// of them at once.
        /// </summary>
        internal const string DatabaseTableName = "ActivityLogEntry";

        public static readonly TORSATRA.Framework.SDK.Schema.Field ID = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "ID", SqlDbType.Int, typeof(int), false, false, true);
        public static readonly TORSATRA.Framework.SDK.Schema.Field ActivityValue = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "ActivityValue", SqlDbType.Int, typeof(int), false, false, false);
        public static readonly TORSATRA.Framework.SDK.Schema.Field AppUserID = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "AppUserID", SqlDbType.Int, typeof(int), false, true, false);
        public static readonly TORSATRA.Framework.SDK.Schema.Field MachineName = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "MachineName", SqlDbType.NVarChar, typeof(string), 25, true, false, false);
        public static readonly TORSATRA.Framework.SDK.Schema.Field EntityIdentifier = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "EntityIdentifier", SqlDbType.Int, typeof(int), false, false, false);
        public static readonly TORSATRA.Framework.SDK.Schema.Field EntityName = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "EntityName", SqlDbType.NVarChar, typeof(string), 50, true, false, false);
        public static readonly TORSATRA.Framework.SDK.Schema.Field Description = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "Description", SqlDbType.NVarChar, typeof(string), 256, true, false, false);
        public static readonly TORSATRA.Framework.SDK.Schema.Field DateCreated = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "DateCreated", SqlDbType.DateTime, typeof(DateTime), false, false, false);
        public static readonly TORSATRA.Framework.SDK.Schema.Field LastUpdated = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "LastUpdated", SqlDbType.DateTime, typeof(DateTime), true, false, false);
        /// <summary>
        /// SqlDbType.Timestamp is SQL Server's rowversion type, an 8-byte binary value the server
        /// generates on each insert and update, which is why the CLR type is byte[].
        /// </summary>
        public static readonly TORSATRA.Framework.SDK.Schema.Field DBRowVersion = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "DBRowVersion", SqlDbType.Timestamp, typeof(byte[]), false, false, false);
    }
}
