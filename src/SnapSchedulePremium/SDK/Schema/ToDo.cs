using System;
using System.Data;

using TORSATRA.Framework.SDK.Schema;

namespace TORSATRA.SnapSchedulePremium.SDK.Schema
{
    internal static class ToDo
    {
        #region Constants

        internal const string DatabaseTableName = "ToDo";

        #endregion

        #region Members

        /// <summary>
        /// ID is the only field setting the third flag, as in the EmployeeAssignmentReason schema.
        /// </summary>
        public static readonly Field ID                 = new Field(DatabaseTableName, "ID",                 SqlDbType.Int,          typeof(int),        false,  false,  true);
        /// <summary>
        /// Unlike EmployeeAssignmentReason.EmployeeID, the three reference columns here set both
        /// the first and second flags.
        /// </summary>
        public static readonly Field ToDoType_DefID     = new Field(DatabaseTableName, "ToDoType_DefID",     SqlDbType.Int,          typeof(int),        true,   true,   false);
        public static readonly Field ToDoStatus_DefID   = new Field(DatabaseTableName, "ToDoStatus_DefID",   SqlDbType.Int,          typeof(int),        true,   true,   false);
        public static readonly Field EmployeeID         = new Field(DatabaseTableName, "EmployeeID",         SqlDbType.Int,          typeof(int),        true,   true,   false);
        /// <summary>
        /// Description and Notes pass an integer, 60 and 1024, before the flags, so they go through
        /// the eight-argument Field overload rather than the seven-argument one used by every other
        /// field here.
        /// </summary>
        public static readonly Field Description        = new Field(DatabaseTableName, "Description",        SqlDbType.NVarChar,     typeof(string),     60,     true,   false,  false);
        public static readonly Field Notes              = new Field(DatabaseTableName, "Notes",              SqlDbType.NVarChar,     typeof(string),     1024,   true,   false,  false);
        public static readonly Field DateDue            = new Field(DatabaseTableName, "DateDue",            SqlDbType.DateTime,     typeof(DateTime),   true,   false,  false);
        /// <summary>
        /// IsActive, DateCreated and DBRowVersion leave all three flags false, while DateDue,
        /// DateCompleted and LastUpdated set only the first.
        /// </summary>
        public static readonly Field IsActive           = new Field(DatabaseTableName, "IsActive",           SqlDbType.Bit,          typeof(bool),       false,  false,  false);
        public static readonly Field DateCompleted      = new Field(DatabaseTableName, "DateCompleted",      SqlDbType.DateTime,     typeof(DateTime),   true,   false,  false);
        public static readonly Field DateCreated        = new Field(DatabaseTableName, "DateCreated",        SqlDbType.DateTime,     typeof(DateTime),   false,  false,  false);
        public static readonly Field LastUpdated        = new Field(DatabaseTableName, "LastUpdated",        SqlDbType.DateTime,     typeof(DateTime),   true,   false,  false);
        public static readonly Field DBRowVersion       = new Field(DatabaseTableName, "DBRowVersion",       SqlDbType.Timestamp,    typeof(byte[]),     false,  false,  false);

        #endregion
    }
}
