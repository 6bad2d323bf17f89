using System;
using System.Data;
using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Schema;
namespace TORSATRA.SnapSchedulePremium.SDK.Schema {
    #pragma warning disable 1591
    
    /// <summary>
    /// Column descriptors for the DatabaseUpdateLog table, one row per logged change (in practice
    /// a delete) of a row identified by TableName and PrimaryKey. DatabaseUpdatedTimeLog reads
    /// MAX(LastUpdated) of the delete rows per TableName.
    /// </summary>
    internal static class DatabaseUpdateLog{
        internal const string DatabaseTableName = "DatabaseUpdateLog";
        public static readonly Framework.SDK.Schema.Field ID = new Framework.SDK.Schema.Field(DatabaseUpdateLog.DatabaseTableName, "ID", SqlDbType.Int, typeof(Int32), false, false, true);
        
        /// <summary>
        /// Name of the table the logged row belongs to; 128 characters is the SQL Server limit for
        /// a table name.
        /// </summary>
        public static readonly Framework.SDK.Schema.Field TableName = new Framework.SDK.Schema.Field(DatabaseUpdateLog.DatabaseTableName, "TableName", SqlDbType.NVarChar, typeof(String), 128, false, false, false);
        
        /// <summary>
        /// ID of the logged row. It may name a row of any table, so it is not marked as a key of
        /// another table.
        /// </summary>
        public static readonly Framework.SDK.Schema.Field PrimaryKey = new Framework.SDK.Schema.Field(DatabaseUpdateLog.DatabaseTableName, "PrimaryKey", SqlDbType.Int, typeof(Int32), false, false, false);
        
        public static readonly Framework.SDK.Schema.Field IsDeleteAction = new Framework.SDK.Schema.Field(DatabaseUpdateLog.DatabaseTableName, "IsDeleteAction", SqlDbType.Bit, typeof(Boolean), false, false, false);
        
        public static readonly Framework.SDK.Schema.Field DateUpdated = new Framework.SDK.Schema.Field(DatabaseUpdateLog.DatabaseTableName, "DateUpdated", SqlDbType.DateTime, typeof(DateTime), false, false, false);
        
        public static readonly Framework.SDK.Schema.Field LastUpdated = new Framework.SDK.Schema.Field(DatabaseUpdateLog.DatabaseTableName, "LastUpdated", SqlDbType.DateTime, typeof(DateTime), true, false, false);
    }
    
    #pragma warning restore 1591
}
