/*
 * Column metadata for the SoftwareVersionHistory table, with one Field per column tied to the
 * table name constant. Each Field gives the column name, the SQL and .NET types, a number for
 * NVarChar columns, and three flags. Only ID sets the last flag, and no column sets the middle
 * one.
 */
using System;
using System.Data;
using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Schema;
namespace TORSATRA.SnapSchedulePremium.SDK.Schema {
    #pragma warning disable 1591
    
    internal static class SoftwareVersionHistory{
        internal const string DatabaseTableName = "SoftwareVersionHistory";
        public static readonly Framework.SDK.Schema.Field ID = new Framework.SDK.Schema.Field(SoftwareVersionHistory.DatabaseTableName, "ID", SqlDbType.Int, typeof(Int32), false, false, true);
        
        /// <summary>
        /// Version is an NVarChar column passing 12 and no flag, the same as Description with 255.
        /// </summary>
        public static readonly Framework.SDK.Schema.Field Version = new Framework.SDK.Schema.Field(SoftwareVersionHistory.DatabaseTableName, "Version", SqlDbType.NVarChar, typeof(String), 12, false, false, false);
        
        public static readonly Framework.SDK.Schema.Field Description = new Framework.SDK.Schema.Field(SoftwareVersionHistory.DatabaseTableName, "Description", SqlDbType.NVarChar, typeof(String), 255, false, false, false);
        
        /// <summary>
        /// ReleaseDate is declared like DateCreated: a DateTime column with all three flags false.
        /// </summary>
        public static readonly Framework.SDK.Schema.Field ReleaseDate = new Framework.SDK.Schema.Field(SoftwareVersionHistory.DatabaseTableName, "ReleaseDate", SqlDbType.DateTime, typeof(DateTime), false, false, false);
        
        public static readonly Framework.SDK.Schema.Field DateCreated = new Framework.SDK.Schema.Field(SoftwareVersionHistory.DatabaseTableName, "DateCreated", SqlDbType.DateTime, typeof(DateTime), false, false, false);
        
        public static readonly Framework.SDK.Schema.Field LastUpdated = new Framework.SDK.Schema.Field(SoftwareVersionHistory.DatabaseTableName, "LastUpdated", SqlDbType.DateTime, typeof(DateTime), true, false, false);

        public static readonly Framework.SDK.Schema.Field DBRowVersion = new Framework.SDK.Schema.Field(SoftwareVersionHistory.DatabaseTableName, "DBRowVersion", SqlDbType.Timestamp, typeof(Byte[]), false, false, false);
    }
    
    #pragma warning restore 1591
}
