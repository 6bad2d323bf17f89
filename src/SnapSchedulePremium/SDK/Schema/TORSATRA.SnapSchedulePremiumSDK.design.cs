using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Schema;

namespace TORSATRA.SnapSchedulePremium.SDK.Schema
{
    /// <summary>
    /// These describe the columns of the TimeOffReason table. Each Field repeats the table name,
    /// which must match DatabaseTableName.
    /// </summary>
    internal static class TimeOffReason
	{
		internal const string DatabaseTableName = "TimeOffReason";
        //-----------------------------------------------------------------------------------
		public readonly static Field ID = new Field("TimeOffReason", "ID", SqlDbType.Int, typeof(int), false, false, true);
		/// <summary>
		/// Text columns pass an extra numeric argument, here 20, that the other column types do not
		/// take.
		/// </summary>
		public readonly static Field Code = new Field("TimeOffReason", "Code", SqlDbType.NVarChar, typeof(String), 20, true, false, false);
		public readonly static Field Description = new Field("TimeOffReason", "Description", SqlDbType.NVarChar, typeof(String), 60, true, false, false);
		public readonly static Field IsActive = new Field("TimeOffReason", "IsActive", SqlDbType.Bit, typeof(bool), false, false, false);
		public readonly static Field DisplayOrder = new Field("TimeOffReason", "DisplayOrder", SqlDbType.Int, typeof(int), false, false, false);
		public readonly static Field IsPaid = new Field("TimeOffReason", "IsPaid", SqlDbType.Bit, typeof(bool), false, false, false);
		public readonly static Field AllDayDuration = new Field("TimeOffReason", "AllDayDuration", SqlDbType.Int, typeof(int), false, false, false);
		public readonly static Field ForegroundColorValue = new Field("TimeOffReason", "ForegroundColorValue", SqlDbType.Int, typeof(int), true, false, false);
		public readonly static Field BackgroundColorValue = new Field("TimeOffReason", "BackgroundColorValue", SqlDbType.Int, typeof(int), true, false, false);
		public readonly static Field DateCreated = new Field("TimeOffReason", "DateCreated", SqlDbType.DateTime, typeof(DateTime), false, false, false);
		public readonly static Field LastUpdated = new Field("TimeOffReason", "LastUpdated", SqlDbType.DateTime, typeof(DateTime), true, false, false);
		/// <summary>
		/// A Timestamp value is a row version that the database sets; it is read as byte[].
		/// </summary>
		public readonly static Field DBRowVersion = new Field("TimeOffReason", "DBRowVersion", SqlDbType.Timestamp, typeof(byte[]), false, false, false);
	}
}
namespace TORSATRA.SnapSchedulePremium.SDK.Schema
{
    /// <summary>
    /// These describe the columns of the ShiftAssignment table. Each Field repeats the table name,
    /// which must match DatabaseTableName.
    /// </summary>
    internal static class ShiftAssignment
    {
		internal const string DatabaseTableName = "ShiftAssignment";
		//-----------------------------------------------------------------------------------
		public readonly static Field ID = new Field("ShiftAssignment", "ID", SqlDbType.Int, typeof(int), false, false, true);
		public readonly static Field ShiftID = new Field("ShiftAssignment", "ShiftID", SqlDbType.Int, typeof(int), false, true, false);
		public readonly static Field EmployeeID = new Field("ShiftAssignment", "EmployeeID", SqlDbType.Int, typeof(int), false, true, false);
		public readonly static Field Date = new Field("ShiftAssignment", "Date", SqlDbType.DateTime, typeof(DateTime), false, false, false);
		public readonly static Field IsOnCall = new Field("ShiftAssignment", "IsOnCall", SqlDbType.Bit, typeof(bool), false, false, false);
		public readonly static Field AssignmentReason_DefID = new Field("ShiftAssignment", "AssignmentReason_DefID", SqlDbType.Int, typeof(int), true, true, false);
		public readonly static Field Skill_DefID = new Field("ShiftAssignment", "Skill_DefID", SqlDbType.Int, typeof(int), true, true, false);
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
		public readonly static Field DateCreated = new Field("ShiftAssignment", "DateCreated", SqlDbType.DateTime, typeof(DateTime), false, false, false);
		public readonly static Field LastUpdated = new Field("ShiftAssignment", "LastUpdated", SqlDbType.DateTime, typeof(DateTime), true, false, false);
		public readonly static Field DBRowVersion = new Field("ShiftAssignment", "DBRowVersion", SqlDbType.Timestamp, typeof(byte[]), false, false, false);
    }
}
namespace TORSATRA.SnapSchedulePremium.SDK.Schema
{
    /// <summary>
    /// These describe the columns of the Location table. Each Field repeats the table name, which
    /// must match DatabaseTableName.
    /// </summary>
    internal static class Location
    {
		internal const string DatabaseTableName = "Location";
		//-----------------------------------------------------------------------------------
		public readonly static Field ID = new Field("Location", "ID", SqlDbType.Int, typeof(int), false, false, true);
		public readonly static Field IsActive = new Field("Location", "IsActive", SqlDbType.Bit, typeof(bool), false, false, false);
		public readonly static Field Code = new Field("Location", "Code", SqlDbType.NVarChar, typeof(String), 20, true, false, false);
		public readonly static Field Description = new Field("Location", "Description", SqlDbType.NVarChar, typeof(String), 60, true, false, false);
		/// <summary>
		/// The addresses are held in a single text column with 256 as its extra numeric argument.
		/// </summary>
		public readonly static Field IPAddresses = new Field("Location", "IPAddresses", SqlDbType.NVarChar, typeof(String), 256, true, false, false);
		public readonly static Field GeoFenceLatitude = new Field("Location", "GeoFenceLatitude", SqlDbType.Float, typeof(double), false, false, false);
		public readonly static Field GeoFenceLongitude = new Field("Location", "GeoFenceLongitude", SqlDbType.Float, typeof(double), false, false, false);
		public readonly static Field GeoFenceRadius = new Field("Location", "GeoFenceRadius", SqlDbType.Float, typeof(double), false, false, false);
		public readonly static Field ContactInfoID = new Field("Location", "ContactInfoID", SqlDbType.Int, typeof(int), false, true, false);
		public readonly static Field CustomInfoID = new Field("Location", "CustomInfoID", SqlDbType.Int, typeof(int), true, true, false);
		/// <summary>
		/// Text column with 1024 as its extra numeric argument.
		/// </summary>
		public readonly static Field Notes = new Field("Location", "Notes", SqlDbType.NVarChar, typeof(String), 1024, true, false, false);
		public readonly static Field DateCreated = new Field("Location", "DateCreated", SqlDbType.DateTime, typeof(DateTime), false, false, false);
		public readonly static Field LastUpdated = new Field("Location", "LastUpdated", SqlDbType.DateTime, typeof(DateTime), true, false, false);
		public readonly static Field DBRowVersion = new Field("Location", "DBRowVersion", SqlDbType.Timestamp, typeof(byte[]), false, false, false);
    }
}
