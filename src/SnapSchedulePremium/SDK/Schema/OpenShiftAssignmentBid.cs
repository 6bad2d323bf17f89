/*
 * Declares the column metadata for the OpenShiftAssignmentBid table as static Field descriptors.
 * Each one pairs a column name with its SQL Server type, its .NET type and three boolean flags,
 * and Notes also sets a length.
 */
using System;
using System.Data;

using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Schema;

namespace TORSATRA.SnapSchedulePremium.SDK.Schema
{
    internal static class OpenShiftAssignmentBid
    {
        /// <summary>
        /// All nine descriptors below share this table name.
        /// </summary>
        internal const string DatabaseTableName = "OpenShiftAssignmentBid";
		
        public static readonly Field ID = new Field(DatabaseTableName, "ID", SqlDbType.Int, typeof(int), false, false, true);
        /// <summary>
        /// OpenShiftAssignmentID and EmployeeID are the two columns here with the middle flag set.
        /// </summary>
        public static readonly Field OpenShiftAssignmentID = new Field(DatabaseTableName, "OpenShiftAssignmentID", SqlDbType.Int, typeof(int), false, true, false);
        public static readonly Field StatusValue = new Field(DatabaseTableName, "StatusValue", SqlDbType.Int, typeof(int), false, false, false);
        public static readonly Field EmployeeID = new Field(DatabaseTableName, "EmployeeID", SqlDbType.Int, typeof(int), false, true, false);
        /// <summary>
        /// DateOffset and Notes set the first flag, unlike StatusValue.
        /// </summary>
        public static readonly Field DateOffset = new Field(DatabaseTableName, "DateOffset", SqlDbType.Int, typeof(int), true, false, false);
        /// <summary>
        /// Notes is limited to 256 characters, which is shorter than the 1024 used for Shift.Notes.
        /// </summary>
        public static readonly Field Notes = new Field(DatabaseTableName, "Notes", SqlDbType.NVarChar, typeof(string), 256, true, false, false);
        public static readonly Field DateCreated = new Field(DatabaseTableName, "DateCreated", SqlDbType.DateTime, typeof(DateTime), false, false, false);
        public static readonly Field LastUpdated = new Field(DatabaseTableName, "LastUpdated", SqlDbType.DateTime, typeof(DateTime), true, false, false);
        public static readonly Field DBRowVersion = new Field(DatabaseTableName, "DBRowVersion", SqlDbType.Timestamp, typeof(byte[]), false, false, false);
    }
}
