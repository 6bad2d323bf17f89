using System;
using System.Data;
using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Schema;
namespace TORSATRA.SnapSchedulePremium.SDK.Schema {
    #pragma warning disable 1591
    
    /// <summary>
    /// Column descriptors for the ShiftPatternEntry table, one row per shift on a day of a shift
    /// pattern. Column names must match the database exactly.
    /// </summary>
    internal static class ShiftPatternEntry{
        internal const string DatabaseTableName = "ShiftPatternEntry";
        public static readonly Framework.SDK.Schema.Field ID = new Framework.SDK.Schema.Field(ShiftPatternEntry.DatabaseTableName, "ID", SqlDbType.Int, typeof(Int32), false, false, true);
        
        /// <summary>
        /// ShiftPatternID holds the Int key of the owning ShiftPattern row and cannot be empty.
        /// </summary>
        public static readonly Framework.SDK.Schema.Field ShiftPatternID = new Framework.SDK.Schema.Field(ShiftPatternEntry.DatabaseTableName, "ShiftPatternID", SqlDbType.Int, typeof(Int32), false, true, false);
        
        /// <summary>
        /// PatternNumber and DayNumber are plain Int columns with no length; both are required.
        /// </summary>
        public static readonly Framework.SDK.Schema.Field PatternNumber = new Framework.SDK.Schema.Field(ShiftPatternEntry.DatabaseTableName, "PatternNumber", SqlDbType.Int, typeof(Int32), false, false, false);
        
        public static readonly Framework.SDK.Schema.Field DayNumber = new Framework.SDK.Schema.Field(ShiftPatternEntry.DatabaseTableName, "DayNumber", SqlDbType.Int, typeof(Int32), false, false, false);
        
        /// <summary>
        /// ShiftID refers to a Shift row but may be empty; as a nullable key column, a shift ID of
        /// 0 is written as NULL and read back as 0.
        /// </summary>
        public static readonly Framework.SDK.Schema.Field ShiftID = new Framework.SDK.Schema.Field(ShiftPatternEntry.DatabaseTableName, "ShiftID", SqlDbType.Int, typeof(Int32), true, true, false);
        
        public static readonly Framework.SDK.Schema.Field DateCreated = new Framework.SDK.Schema.Field(ShiftPatternEntry.DatabaseTableName, "DateCreated", SqlDbType.DateTime, typeof(DateTime), false, false, false);
        
        public static readonly Framework.SDK.Schema.Field LastUpdated = new Framework.SDK.Schema.Field(ShiftPatternEntry.DatabaseTableName, "LastUpdated", SqlDbType.DateTime, typeof(DateTime), true, false, false);

        /// <summary>
        /// Timestamp row version as a byte array, changed by SQL Server on each update.
        /// </summary>
        public static readonly Framework.SDK.Schema.Field DBRowVersion = new Framework.SDK.Schema.Field(ShiftPatternEntry.DatabaseTableName, "DBRowVersion", SqlDbType.Timestamp, typeof(Byte[]), false, false, false);
    }
    
    #pragma warning restore 1591
}
