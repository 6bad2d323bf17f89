/*
 * Column descriptors for the DefinitionCategory table; every field names its table through
 * DatabaseTableName, and none passes true as the middle flag.
 */
using System;

namespace TORSATRA.SnapSchedulePremium.SDK.Schema
{
    internal static class DefinitionCategory
    {
        internal const String DatabaseTableName = "DefinitionCategory";

        public static readonly TORSATRA.Framework.SDK.Schema.Field ID = new TORSATRA.Framework.SDK.Schema.Field(DefinitionCategory.DatabaseTableName, "ID", System.Data.SqlDbType.Int, typeof(System.Int32), false, false, true);
        /// <summary>
        /// Category allows 40 characters and Description 50, and unlike the text columns of the
        /// other tables here, both pass false as the first flag.
        /// </summary>
        public static readonly TORSATRA.Framework.SDK.Schema.Field Category = new TORSATRA.Framework.SDK.Schema.Field(DefinitionCategory.DatabaseTableName, "Category", System.Data.SqlDbType.NVarChar, typeof(System.String), 40, false, false, false);
        /// <summary>
        /// An NVarChar of length 1 holds at most one character.
        /// </summary>
        public static readonly TORSATRA.Framework.SDK.Schema.Field CategoryType = new TORSATRA.Framework.SDK.Schema.Field(DefinitionCategory.DatabaseTableName, "CategoryType", System.Data.SqlDbType.NVarChar, typeof(System.String), 1, false, false, false);
        public static readonly TORSATRA.Framework.SDK.Schema.Field Description = new TORSATRA.Framework.SDK.Schema.Field(DefinitionCategory.DatabaseTableName, "Description", System.Data.SqlDbType.NVarChar, typeof(System.String), 50, false, false, false);
        public static readonly TORSATRA.Framework.SDK.Schema.Field DateCreated = new TORSATRA.Framework.SDK.Schema.Field(DefinitionCategory.DatabaseTableName, "DateCreated", System.Data.SqlDbType.DateTime, typeof(System.DateTime), false, false, false);
        public static readonly TORSATRA.Framework.SDK.Schema.Field LastUpdated = new TORSATRA.Framework.SDK.Schema.Field(DefinitionCategory.DatabaseTableName, "LastUpdated", System.Data.SqlDbType.DateTime, typeof(System.DateTime), true, false, false);
        /// <summary>
        /// Server-maintained rowversion, read back as a byte array.
        /// </summary>
        public static readonly TORSATRA.Framework.SDK.Schema.Field DBRowVersion = new TORSATRA.Framework.SDK.Schema.Field(DefinitionCategory.DatabaseTableName, "DBRowVersion", System.Data.SqlDbType.Timestamp, typeof(byte[]), false, false, false);
    }
}
