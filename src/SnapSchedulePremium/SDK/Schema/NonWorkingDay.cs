/*
 * Declares the columns of the NonWorkingDay table as shared read-only Field descriptors, each
 * built from the table name, a column name, a SqlDbType, the matching .NET type and three flags.
 */
using System;

namespace TORSATRA.SnapSchedulePremium.SDK.Schema
{
    internal static class NonWorkingDay
    {
        internal const String DatabaseTableName = "NonWorkingDay";

        /// <summary>
        /// ID is the only field here with its third flag set, and BusinessInformationID is the only
        /// one with its second flag set.
        /// </summary>
        public static readonly TORSATRA.Framework.SDK.Schema.Field ID = new TORSATRA.Framework.SDK.Schema.Field(NonWorkingDay.DatabaseTableName, "ID", System.Data.SqlDbType.Int, typeof(System.Int32), false, false, true);
        public static readonly TORSATRA.Framework.SDK.Schema.Field BusinessInformationID = new TORSATRA.Framework.SDK.Schema.Field(NonWorkingDay.DatabaseTableName, "BusinessInformationID", System.Data.SqlDbType.Int, typeof(System.Int32), false, true, false);
        /// <summary>
        /// Description is the only text column and the only field given an extra argument, 30,
        /// ahead of its flags.
        /// </summary>
        public static readonly TORSATRA.Framework.SDK.Schema.Field Description = new TORSATRA.Framework.SDK.Schema.Field(NonWorkingDay.DatabaseTableName, "Description", System.Data.SqlDbType.NVarChar, typeof(System.String), 30, true, false, false);
        public static readonly TORSATRA.Framework.SDK.Schema.Field Date = new TORSATRA.Framework.SDK.Schema.Field(NonWorkingDay.DatabaseTableName, "Date", System.Data.SqlDbType.DateTime, typeof(System.DateTime), false, false, false);
        public static readonly TORSATRA.Framework.SDK.Schema.Field DateCreated = new TORSATRA.Framework.SDK.Schema.Field(NonWorkingDay.DatabaseTableName, "DateCreated", System.Data.SqlDbType.DateTime, typeof(System.DateTime), false, false, false);
        /// <summary>
        /// LastUpdated is the only field with its first flag set.
        /// </summary>
        public static readonly TORSATRA.Framework.SDK.Schema.Field LastUpdated = new TORSATRA.Framework.SDK.Schema.Field(NonWorkingDay.DatabaseTableName, "LastUpdated", System.Data.SqlDbType.DateTime, typeof(System.DateTime), true, false, false);
        /// <summary>
        /// DBRowVersion maps the Timestamp (rowversion) column type to a byte array.
        /// </summary>
        public static readonly TORSATRA.Framework.SDK.Schema.Field DBRowVersion = new TORSATRA.Framework.SDK.Schema.Field(NonWorkingDay.DatabaseTableName, "DBRowVersion", System.Data.SqlDbType.Timestamp, typeof(byte[]), false, false, false);
    }
}
