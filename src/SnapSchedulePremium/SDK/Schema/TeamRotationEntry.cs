/*
 * Column metadata for the TeamRotationEntry table, with one Field per column naming this table,
 * the column, its SQL and .NET types, and three flags. No column here passes a number. Only ID
 * sets the last flag.
 */
using System;
using System.Data;
using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Schema;
namespace TORSATRA.SnapSchedulePremium.SDK.Schema {
    #pragma warning disable 1591
    
    internal static class TeamRotationEntry{
        internal const string DatabaseTableName = "TeamRotationEntry";
        public static readonly Framework.SDK.Schema.Field ID = new Framework.SDK.Schema.Field(TeamRotationEntry.DatabaseTableName, "ID", SqlDbType.Int, typeof(Int32), false, false, true);
        
        /// <summary>
        /// TeamRotationID and Team_DefID are both Int columns with only the middle flag set, the
        /// same pattern ShiftAssignmentID uses in TaskAssignment.
        /// </summary>
        public static readonly Framework.SDK.Schema.Field TeamRotationID = new Framework.SDK.Schema.Field(TeamRotationEntry.DatabaseTableName, "TeamRotationID", SqlDbType.Int, typeof(Int32), false, true, false);
        
        public static readonly Framework.SDK.Schema.Field Team_DefID = new Framework.SDK.Schema.Field(TeamRotationEntry.DatabaseTableName, "Team_DefID", SqlDbType.Int, typeof(Int32), false, true, false);
        
        /// <summary>
        /// RotationNumber and PatternNumber set only the first flag, as LastUpdated does.
        /// </summary>
        public static readonly Framework.SDK.Schema.Field RotationNumber = new Framework.SDK.Schema.Field(TeamRotationEntry.DatabaseTableName, "RotationNumber", SqlDbType.Int, typeof(Int32), true, false, false);
        
        public static readonly Framework.SDK.Schema.Field PatternNumber = new Framework.SDK.Schema.Field(TeamRotationEntry.DatabaseTableName, "PatternNumber", SqlDbType.Int, typeof(Int32), true, false, false);
        
        public static readonly Framework.SDK.Schema.Field DateCreated = new Framework.SDK.Schema.Field(TeamRotationEntry.DatabaseTableName, "DateCreated", SqlDbType.DateTime, typeof(DateTime), false, false, false);
        
        public static readonly Framework.SDK.Schema.Field LastUpdated = new Framework.SDK.Schema.Field(TeamRotationEntry.DatabaseTableName, "LastUpdated", SqlDbType.DateTime, typeof(DateTime), true, false, false);

        /// <summary>
        /// Timestamp is SQL Server's rowversion type, which the server updates itself, hence
        /// Byte[].
        /// </summary>
        public static readonly Framework.SDK.Schema.Field DBRowVersion = new Framework.SDK.Schema.Field(TeamRotationEntry.DatabaseTableName, "DBRowVersion", SqlDbType.Timestamp, typeof(Byte[]), false, false, false);
    }
    
    #pragma warning restore 1591
}
