/*
 * Declares the column metadata for the ShiftAssignmentSummary database view. The descriptors have
 * the same Field layout as the table classes but are tied to a view name.
 */
using System;
using System.Data;

using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Schema;

namespace TORSATRA.SnapSchedulePremium.SDK.Schema.View
{
    internal static class ShiftAssignmentSummary
    {
        /// <summary>
        /// Named DatabaseViewName instead of DatabaseTableName, so code that expects the table
        /// constant will not find one here.
        /// </summary>
        internal const string DatabaseViewName = "ShiftAssignmentSummary";
		
        public static readonly Field Date = new Field(DatabaseViewName, "Date", SqlDbType.DateTime, typeof(DateTime), false, false, false);
        public static readonly Field ShiftID = new Field(DatabaseViewName, "ShiftID", SqlDbType.Int, typeof(int), false, false, false);
        /// <summary>
        /// Unlike the table classes, ID here has all three flags false, so no column in this view
        /// has the last flag set.
        /// </summary>
        public static readonly Field ID = new Field(DatabaseViewName, "ID", SqlDbType.Int, typeof(int), false, false, false);
        public static readonly Field Definition_DefID = new Field(DatabaseViewName, "Definition_DefID", SqlDbType.Int, typeof(int), true, false, false);
        /// <summary>
        /// TotalCount and TotalDuration are ints with the first flag true.
        /// </summary>
        public static readonly Field TotalCount = new Field(DatabaseViewName, "TotalCount", SqlDbType.Int, typeof(int), true, false, false);
        public static readonly Field TotalDuration = new Field(DatabaseViewName, "TotalDuration", SqlDbType.Int, typeof(int), true, false, false);
    }
}
