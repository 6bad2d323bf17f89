/*
 * Declares the column descriptors of the ShiftAssignment table as static readonly Field values,
 * which cannot be reassigned after static initialization. Each one is built from the table name,
 * the column name, the SQL type, the CLR type, a length for Notes, and three flags.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Schema;

namespace TORSATRA.SnapSchedulePremium.SDK.Schema
{
    /// <summary>
    /// These describe the columns of the ShiftAssignment table. Each Field repeats the table name,
    /// which must match DatabaseTableName.
    /// </summary>
    internal static class ShiftAssignment
    {
		/// <summary>
		/// Internal, so only code in this assembly can name the table through this constant.
		/// </summary>
		internal const string DatabaseTableName = "ShiftAssignment";
		//-----------------------------------------------------------------------------------
		public readonly static Field ID = new Field("ShiftAssignment", "ID", SqlDbType.Int, typeof(int), false, false, true);
		/// <summary>
		/// ShiftID and EmployeeID set only the second flag. The two DefID columns below set both
		/// the first and the second flag.
		/// </summary>
		public readonly static Field ShiftID = new Field("ShiftAssignment", "ShiftID", SqlDbType.Int, typeof(int), false, true, false);
		public readonly static Field EmployeeID = new Field("ShiftAssignment", "EmployeeID", SqlDbType.Int, typeof(int), false, true, false);
		/// <summary>
		/// Date holds a full DateTime, while AdjustedStartTime below keeps only a TimeSpan.
		/// </summary>
		public readonly static Field Date = new Field("ShiftAssignment", "Date", SqlDbType.DateTime, typeof(DateTime), false, false, false);
		public readonly static Field IsOnCall = new Field("ShiftAssignment", "IsOnCall", SqlDbType.Bit, typeof(bool), false, false, false);
		public readonly static Field AssignmentReason_DefID = new Field("ShiftAssignment", "AssignmentReason_DefID", SqlDbType.Int, typeof(int), true, true, false);
		public readonly static Field Skill_DefID = new Field("ShiftAssignment", "Skill_DefID", SqlDbType.Int, typeof(int), true, true, false);
		/// <summary>
		/// The three Adjusted columns that follow set the first flag, unlike IsShiftAdjusted
		/// itself.
		/// </summary>
		public readonly static Field IsShiftAdjusted = new Field("ShiftAssignment", "IsShiftAdjusted", SqlDbType.Bit, typeof(bool), false, false, false);
		/// <summary>
		/// The SQL type is DateTime but the CLR type is TimeSpan, so values for this column need
		/// conversion between the two.
		/// </summary>
		public readonly static Field AdjustedStartTime = new Field("ShiftAssignment", "AdjustedStartTime", SqlDbType.DateTime, typeof(TimeSpan), true, false, false);
		public readonly static Field AdjustedDuration = new Field("ShiftAssignment", "AdjustedDuration", SqlDbType.Int, typeof(int), true, false, false);
		public readonly static Field AdjustedUnpaidDuration = new Field("ShiftAssignment", "AdjustedUnpaidDuration", SqlDbType.Int, typeof(int), true, false, false);
		/// <summary>
		/// Text column with 256 as its extra numeric argument.
		/// </summary>
		public readonly static Field Notes = new Field("ShiftAssignment", "Notes", SqlDbType.NVarChar, typeof(String), 256, true, false, false);
		/// <summary>
		/// DateCreated and LastUpdated use the same flags as in AvailabilitySchedule: none set for
		/// DateCreated, the first set for LastUpdated.
		/// </summary>
		public readonly static Field DateCreated = new Field("ShiftAssignment", "DateCreated", SqlDbType.DateTime, typeof(DateTime), false, false, false);
		public readonly static Field LastUpdated = new Field("ShiftAssignment", "LastUpdated", SqlDbType.DateTime, typeof(DateTime), true, false, false);
		/// <summary>
		/// Maps SQL Server's Timestamp row version to byte[], the same type TaskAssignment keeps in
		/// its DBRowVersion field.
		/// </summary>
		public readonly static Field DBRowVersion = new Field("ShiftAssignment", "DBRowVersion", SqlDbType.Timestamp, typeof(byte[]), false, false, false);
    }
}
