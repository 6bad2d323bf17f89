/*
 * Declares the column descriptors of the AppUserPreference table as static readonly Field objects.
 * Each is built from the table name, the column name, a SqlDbType, a CLR type, a maximum length
 * for text columns and three boolean flags. They are created once, when the class is first used,
 * and cannot be reassigned.
 */
using System;

namespace TORSATRA.SnapSchedulePremium.SDK.Schema
{
    internal static class AppUserPreference
    {
        internal const String DatabaseTableName = "AppUserPreference";

        /// <summary>
        /// Only ID passes true as the last flag, and the middle flag is true only for
        /// AppUserPreferenceCategoryID.
        /// </summary>
        public static readonly TORSATRA.Framework.SDK.Schema.Field ID = new TORSATRA.Framework.SDK.Schema.Field(AppUserPreference.DatabaseTableName, "ID", System.Data.SqlDbType.Int, typeof(System.Int32), false, false, true);
        public static readonly TORSATRA.Framework.SDK.Schema.Field AppUserPreferenceCategoryID = new TORSATRA.Framework.SDK.Schema.Field(AppUserPreference.DatabaseTableName, "AppUserPreferenceCategoryID", System.Data.SqlDbType.Int, typeof(System.Int32), false, true, false);
        public static readonly TORSATRA.Framework.SDK.Schema.Field Description = new TORSATRA.Framework.SDK.Schema.Field(AppUserPreference.DatabaseTableName, "Description", System.Data.SqlDbType.NVarChar, typeof(System.String), 60, true, false, false);
        public static readonly TORSATRA.Framework.SDK.Schema.Field ShortDescription = new TORSATRA.Framework.SDK.Schema.Field(AppUserPreference.DatabaseTableName, "ShortDescription", System.Data.SqlDbType.NVarChar, typeof(System.String), 12, true, false, false);
        /// <summary>
        /// 1073741823 is 2^30 − 1, the largest character count an NText column holds, so Value1 is
        /// effectively unbounded while Value2 to Value4 are capped at 60 characters.
        /// </summary>
        public static readonly TORSATRA.Framework.SDK.Schema.Field Value1 = new TORSATRA.Framework.SDK.Schema.Field(AppUserPreference.DatabaseTableName, "Value1", System.Data.SqlDbType.NText, typeof(System.String), 1073741823, true, false, false);
        public static readonly TORSATRA.Framework.SDK.Schema.Field Value2 = new TORSATRA.Framework.SDK.Schema.Field(AppUserPreference.DatabaseTableName, "Value2", System.Data.SqlDbType.NVarChar, typeof(System.String), 60, true, false, false);
        public static readonly TORSATRA.Framework.SDK.Schema.Field Value3 = new TORSATRA.Framework.SDK.Schema.Field(AppUserPreference.DatabaseTableName, "Value3", System.Data.SqlDbType.NVarChar, typeof(System.String), 60, true, false, false);
        public static readonly TORSATRA.Framework.SDK.Schema.Field Value4 = new TORSATRA.Framework.SDK.Schema.Field(AppUserPreference.DatabaseTableName, "Value4", System.Data.SqlDbType.NVarChar, typeof(System.String), 60, true, false, false);
        /// <summary>
        /// AppUserID passes true as the first flag, as LastUpdated does, but false as the middle
        /// flag, unlike AppUserPreferenceCategoryID.
        /// </summary>
        public static readonly TORSATRA.Framework.SDK.Schema.Field AppUserID = new TORSATRA.Framework.SDK.Schema.Field(AppUserPreference.DatabaseTableName, "AppUserID", System.Data.SqlDbType.Int, typeof(System.Int32), true, false, false);
        public static readonly TORSATRA.Framework.SDK.Schema.Field DateCreated = new TORSATRA.Framework.SDK.Schema.Field(AppUserPreference.DatabaseTableName, "DateCreated", System.Data.SqlDbType.DateTime, typeof(System.DateTime), false, false, false);
        public static readonly TORSATRA.Framework.SDK.Schema.Field LastUpdated = new TORSATRA.Framework.SDK.Schema.Field(AppUserPreference.DatabaseTableName, "LastUpdated", System.Data.SqlDbType.DateTime, typeof(System.DateTime), true, false, false);
        /// <summary>
        /// A Timestamp (rowversion) column is set by the server on each insert and update and reads
        /// back as an 8-byte array.
        /// </summary>
        public static readonly TORSATRA.Framework.SDK.Schema.Field DBRowVersion = new TORSATRA.Framework.SDK.Schema.Field(AppUserPreference.DatabaseTableName, "DBRowVersion", System.Data.SqlDbType.Timestamp, typeof(byte[]), false, false, false);
    }
}
