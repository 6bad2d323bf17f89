/*
 * Describes the EmployeeAssignmentReason table's columns for schema-driven data access. Each Field
 * binds this table's name to a column name, its SqlDbType, the matching CLR type and three boolean
 * flags.
 */
using System;
using System.Data;

using TORSATRA.Framework.SDK.Schema;

namespace TORSATRA.SnapSchedulePremium.SDK.Schema
{
    internal static class EmployeeAssignmentReason
    {
        #region Constants

        internal const string DatabaseTableName = "EmployeeAssignmentReason";

        #endregion

        #region Members

        /// <summary>
        /// Among the flags, ID alone sets the third, the two reference columns EmployeeID and
        /// AssignmentReason_DefID set the second, and LastUpdated alone sets the first.
        /// </summary>
        public static readonly Field ID                            = new Field(DatabaseTableName, "ID",                            SqlDbType.Int,              typeof(int),        false,      false,      true);
        public static readonly Field EmployeeID                    = new Field(DatabaseTableName, "EmployeeID",                    SqlDbType.Int,              typeof(int),        false,      true,       false);
        public static readonly Field AssignmentReason_DefID        = new Field(DatabaseTableName, "AssignmentReason_DefID",        SqlDbType.Int,              typeof(int),        false,      true,       false);
        public static readonly Field DateCreated                   = new Field(DatabaseTableName, "DateCreated",                   SqlDbType.DateTime,         typeof(DateTime),   false,      false,      false);
        public static readonly Field LastUpdated                   = new Field(DatabaseTableName, "LastUpdated",                   SqlDbType.DateTime,         typeof(DateTime),   true,       false,      false);
        /// <summary>
        /// A SQL Server timestamp column, carried in .NET as byte[].
        /// </summary>
        public static readonly Field DBRowVersion                  = new Field(DatabaseTableName, "DBRowVersion",                  SqlDbType.Timestamp,        typeof(byte[]),     false,      false,      false);

        #endregion
    }
}
