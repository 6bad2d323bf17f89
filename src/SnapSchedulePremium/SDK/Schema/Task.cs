/*
 * Lists the columns of the Task table as static Field descriptors that all share the table name in
 * DatabaseTableName. Each descriptor pairs a column name with its SqlDbType and a CLR type,
 * followed by three flags; the NVarChar columns also take an integer between the CLR type and the
 * flags. The class is internal and static, so code in this assembly reads it directly and never
 * creates an instance.
 */
using System;
using TORSATRA.Framework.SDK.Schema;

namespace TORSATRA.SnapSchedulePremium.SDK.Schema
{
    internal static class Task
    {
        /// <summary>
        /// As a const, this is fixed before any of the static readonly fields below are
        /// initialized, and every descriptor carries this same name.
        /// </summary>
        internal const string DatabaseTableName = "Task";

        /// <summary>
        /// As in EmployeeSkill, ID is the only descriptor whose last flag is true.
        /// </summary>
        public static readonly Field ID = new Field(DatabaseTableName, "ID", System.Data.SqlDbType.Int, typeof(Int32), false, false, true);
        /// <summary>
        /// Code, Description and Notes are the only descriptors built with the extra integer (20,
        /// 60 and 1024), using a longer argument list than the rest.
        /// </summary>
        public static readonly Field Code = new Field(DatabaseTableName, "Code", System.Data.SqlDbType.NVarChar, typeof(string), 20, true, false, false);
        public static readonly Field Description = new Field(DatabaseTableName, "Description", System.Data.SqlDbType.NVarChar, typeof(string), 60, true, false, false);
        /// <summary>
        /// TaskCategory_DefID, ContactInfoID and CustomInfoID are the only descriptors here with
        /// the middle flag set.
        /// </summary>
        public static readonly Field TaskCategory_DefID = new Field(DatabaseTableName, "TaskCategory_DefID", System.Data.SqlDbType.Int, typeof(Int32), true, true, false);
        public static readonly Field WindowStartTime = new Field(DatabaseTableName, "WindowStartTime", System.Data.SqlDbType.DateTime, typeof(TimeSpan), true, false, false);
        public static readonly Field WindowDuration = new Field(DatabaseTableName, "WindowDuration", System.Data.SqlDbType.Int, typeof(Int32), true, false, false);
        public static readonly Field Duration = new Field(DatabaseTableName, "Duration", System.Data.SqlDbType.Int, typeof(Int32), false, false, false);
        public static readonly Field AllowMultipleAssignments = new Field(DatabaseTableName, "AllowMultipleAssignments", System.Data.SqlDbType.Bit, typeof(bool), false, false, false);
        public static readonly Field ForegroundColorValue = new Field(DatabaseTableName, "ForegroundColorValue", System.Data.SqlDbType.Int, typeof(Int32), true, false, false);
        public static readonly Field BackgroundColorValue = new Field(DatabaseTableName, "BackgroundColorValue", System.Data.SqlDbType.Int, typeof(Int32), true, false, false);
        public static readonly Field Notes = new Field(DatabaseTableName, "Notes", System.Data.SqlDbType.NVarChar, typeof(string), 1024, true, false, false);
        public static readonly Field IsActive = new Field(DatabaseTableName, "IsActive", System.Data.SqlDbType.Bit, typeof(bool), false, false, false);
        public static readonly Field ContactInfoID = new Field(DatabaseTableName, "ContactInfoID", System.Data.SqlDbType.Int, typeof(Int32), true, true, false);
        public static readonly Field CustomInfoID = new Field(DatabaseTableName, "CustomInfoID", System.Data.SqlDbType.Int, typeof(Int32), true, true, false);
        public static readonly Field DateCreated = new Field(DatabaseTableName, "DateCreated", System.Data.SqlDbType.DateTime, typeof(DateTime), false, false, false);
        public static readonly Field LastUpdated = new Field(DatabaseTableName, "LastUpdated", System.Data.SqlDbType.DateTime, typeof(DateTime), true, false, false);
        /// <summary>
        /// SqlDbType.Timestamp is SQL Server's rowversion type, a binary value the server changes
        /// on every update of the row, so it maps to byte[].
        /// </summary>
        public static readonly Field DBRowVersion = new Field(DatabaseTableName, "DBRowVersion", System.Data.SqlDbType.Timestamp, typeof(byte[]), false, false, false);
    }
}
