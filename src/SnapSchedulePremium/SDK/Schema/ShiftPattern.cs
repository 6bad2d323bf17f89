/*
 * Column metadata for the ShiftPattern table, with one Field per column built from the table name
 * constant, the column name, and the SQL and .NET types. The NVarChar columns Description and
 * Notes also pass a number. Each Field takes three flags, and only ID sets the last one.
 */
using System;
using System.Data;
using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Schema;
namespace TORSATRA.SnapSchedulePremium.SDK.Schema {
    #pragma warning disable 1591
    
    internal static class ShiftPattern{
        internal const string DatabaseTableName = "ShiftPattern";
        public static readonly Framework.SDK.Schema.Field ID = new Framework.SDK.Schema.Field(ShiftPattern.DatabaseTableName, "ID", SqlDbType.Int, typeof(Int32), false, false, true);
        
        public static readonly Framework.SDK.Schema.Field Description = new Framework.SDK.Schema.Field(ShiftPattern.DatabaseTableName, "Description", SqlDbType.NVarChar, typeof(String), 60, false, false, false);
        
        /// <summary>
        /// DayCount and PatternCount are plain Int columns with all three flags false, as are
        /// Description and DateCreated.
        /// </summary>
        public static readonly Framework.SDK.Schema.Field DayCount = new Framework.SDK.Schema.Field(ShiftPattern.DatabaseTableName, "DayCount", SqlDbType.Int, typeof(Int32), false, false, false);
        
        public static readonly Framework.SDK.Schema.Field PatternCount = new Framework.SDK.Schema.Field(ShiftPattern.DatabaseTableName, "PatternCount", SqlDbType.Int, typeof(Int32), false, false, false);
        
        /// <summary>
        /// Notes passes the largest number here, 1024, and sets the first flag, unlike Description.
        /// </summary>
        public static readonly Framework.SDK.Schema.Field Notes = new Framework.SDK.Schema.Field(ShiftPattern.DatabaseTableName, "Notes", SqlDbType.NVarChar, typeof(String), 1024, true, false, false);
        
        public static readonly Framework.SDK.Schema.Field DateCreated = new Framework.SDK.Schema.Field(ShiftPattern.DatabaseTableName, "DateCreated", SqlDbType.DateTime, typeof(DateTime), false, false, false);
        
        public static readonly Framework.SDK.Schema.Field LastUpdated = new Framework.SDK.Schema.Field(ShiftPattern.DatabaseTableName, "LastUpdated", SqlDbType.DateTime, typeof(DateTime), true, false, false);

        /// <summary>
        /// The row version is a server-maintained Timestamp column read as a byte array, as in the
        /// other schema classes.
        /// </summary>
        public static readonly Framework.SDK.Schema.Field DBRowVersion = new Framework.SDK.Schema.Field(ShiftPattern.DatabaseTableName, "DBRowVersion", SqlDbType.Timestamp, typeof(Byte[]), false, false, false);
    }
    
    #pragma warning restore 1591
}
