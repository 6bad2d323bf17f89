/*
 * Column metadata for the TaskAssignment table, with one Field per column naming this table, the
 * column, and its SQL and .NET types. Notes also passes a number, and every Field takes three
 * flags. The middle flag is set only on ShiftAssignmentID and TaskID, and the last only on ID.
 */
using System;
using System.Data;
using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Schema;
namespace TORSATRA.SnapSchedulePremium.SDK.Schema {
    #pragma warning disable 1591
    
    internal static class TaskAssignment{
        internal const string DatabaseTableName = "TaskAssignment";
        public static readonly Framework.SDK.Schema.Field ID = new Framework.SDK.Schema.Field(TaskAssignment.DatabaseTableName, "ID", SqlDbType.Int, typeof(Int32), false, false, true);
        
        /// <summary>
        /// ShiftAssignmentID and TaskID differ only in the first flag, which is false here and true
        /// for TaskID.
        /// </summary>
        public static readonly Framework.SDK.Schema.Field ShiftAssignmentID = new Framework.SDK.Schema.Field(TaskAssignment.DatabaseTableName, "ShiftAssignmentID", SqlDbType.Int, typeof(Int32), false, true, false);
        
        public static readonly Framework.SDK.Schema.Field TaskID = new Framework.SDK.Schema.Field(TaskAssignment.DatabaseTableName, "TaskID", SqlDbType.Int, typeof(Int32), true, true, false);
        
        public static readonly Framework.SDK.Schema.Field StartTime = new Framework.SDK.Schema.Field(TaskAssignment.DatabaseTableName, "StartTime", SqlDbType.DateTime, typeof(TimeSpan), true, false, false);
        
        /// <summary>
        /// Duration and DateOffset are Int columns that, like StartTime and Notes, set only the
        /// first flag.
        /// </summary>
        public static readonly Framework.SDK.Schema.Field Duration = new Framework.SDK.Schema.Field(TaskAssignment.DatabaseTableName, "Duration", SqlDbType.Int, typeof(Int32), true, false, false);
        
        public static readonly Framework.SDK.Schema.Field DateOffset = new Framework.SDK.Schema.Field(TaskAssignment.DatabaseTableName, "DateOffset", SqlDbType.Int, typeof(Int32), true, false, false);
        
        public static readonly Framework.SDK.Schema.Field Notes = new Framework.SDK.Schema.Field(TaskAssignment.DatabaseTableName, "Notes", SqlDbType.NVarChar, typeof(String), 128, true, false, false);

        /// <summary>
        /// The Timestamp row version maps to a byte array.
        /// </summary>
        public static readonly Framework.SDK.Schema.Field DBRowVersion = new Framework.SDK.Schema.Field(TaskAssignment.DatabaseTableName, "DBRowVersion", SqlDbType.Timestamp, typeof(Byte[]), false, false, false);
    }
    
    #pragma warning restore 1591
}
