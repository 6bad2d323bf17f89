/*
 * Declares the column metadata for the Shift table as static Field descriptors, from the
 * identity-flagged ID through display, scheduling, geo-fence and reference columns to the common
 * date and row-version columns. Each descriptor pairs a column name with its SQL Server type, its
 * .NET type and three boolean flags, and the NVarChar columns also give a length.
 */
using System;
using System.Data;

using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Schema;

namespace TORSATRA.SnapSchedulePremium.SDK.Schema
{
    internal static class Shift
    {
        /// <summary>
        /// Shared by all twenty-six Field declarations in this class.
        /// </summary>
        internal const string DatabaseTableName = "Shift";
		
        public static readonly Field ID = new Field(DatabaseTableName, "ID", SqlDbType.Int, typeof(int), false, false, true);
        /// <summary>
        /// Code allows 20 characters and Description allows 60.
        /// </summary>
        public static readonly Field Code = new Field(DatabaseTableName, "Code", SqlDbType.NVarChar, typeof(string), 20, true, false, false);
        public static readonly Field Description = new Field(DatabaseTableName, "Description", SqlDbType.NVarChar, typeof(string), 60, true, false, false);
        /// <summary>
        /// LocationID has the middle flag set and the first flag false, while ShiftCategory_DefID,
        /// ContactInfoID and CustomInfoID set both.
        /// </summary>
        public static readonly Field LocationID = new Field(DatabaseTableName, "LocationID", SqlDbType.Int, typeof(int), false, true, false);
        public static readonly Field ShiftCategory_DefID = new Field(DatabaseTableName, "ShiftCategory_DefID", SqlDbType.Int, typeof(int), true, true, false);
        /// <summary>
        /// StartTime is the one field whose SQL type (DateTime) and .NET type (TimeSpan) differ, so
        /// any value read or written must be converted between the two.
        /// </summary>
        public static readonly Field StartTime = new Field(DatabaseTableName, "StartTime", SqlDbType.DateTime, typeof(TimeSpan), true, false, false);
        /// <summary>
        /// Duration and UnpaidDuration are plain ints with the first flag true.
        /// </summary>
        public static readonly Field Duration = new Field(DatabaseTableName, "Duration", SqlDbType.Int, typeof(int), true, false, false);
        public static readonly Field ApplicableDayMask = new Field(DatabaseTableName, "ApplicableDayMask", SqlDbType.Int, typeof(int), false, false, false);
        public static readonly Field ApplicableStartDate = new Field(DatabaseTableName, "ApplicableStartDate", SqlDbType.DateTime, typeof(DateTime), true, false, false);
        public static readonly Field ApplicableEndDate = new Field(DatabaseTableName, "ApplicableEndDate", SqlDbType.DateTime, typeof(DateTime), true, false, false);
        public static readonly Field UnpaidDuration = new Field(DatabaseTableName, "UnpaidDuration", SqlDbType.Int, typeof(int), true, false, false);
        /// <summary>
        /// ShortcutKey has a length of 1, so it holds a single character.
        /// </summary>
        public static readonly Field ShortcutKey = new Field(DatabaseTableName, "ShortcutKey", SqlDbType.NVarChar, typeof(string), 1, true, false, false);
        public static readonly Field ForegroundColorValue = new Field(DatabaseTableName, "ForegroundColorValue", SqlDbType.Int, typeof(int), true, false, false);
        public static readonly Field BackgroundColorValue = new Field(DatabaseTableName, "BackgroundColorValue", SqlDbType.Int, typeof(int), true, false, false);		
        /// <summary>
        /// Notes allows 1024 characters here, which is more than the 256 used by
        /// OpenShiftAssignmentBid.Notes.
        /// </summary>
        public static readonly Field Notes = new Field(DatabaseTableName, "Notes", SqlDbType.NVarChar, typeof(string), 1024, true, false, false);
        public static readonly Field AssociationDateOffset = new Field(DatabaseTableName, "AssociationDateOffset", SqlDbType.Int, typeof(int), true, false, false);
        /// <summary>
        /// A SQL bit column is paired with bool, and the first flag is false as it is for
        /// ApplicableDayMask.
        /// </summary>
        public static readonly Field IsActive = new Field(DatabaseTableName, "IsActive", SqlDbType.Bit, typeof(bool), false, false, false);
        /// <summary>
        /// IPAddresses is limited to 256 characters.
        /// </summary>
        public static readonly Field IPAddresses = new Field(DatabaseTableName, "IPAddresses", SqlDbType.NVarChar, typeof(string), 256, true, false, false);
        /// <summary>
        /// The three GeoFence columns use SQL float mapped to double, and all three have the first
        /// flag false.
        /// </summary>
        public static readonly Field GeoFenceLatitude = new Field(DatabaseTableName, "GeoFenceLatitude", SqlDbType.Float, typeof(double), false, false, false);
        public static readonly Field GeoFenceLongitude = new Field(DatabaseTableName, "GeoFenceLongitude", SqlDbType.Float, typeof(double), false, false, false);
        public static readonly Field GeoFenceRadius = new Field(DatabaseTableName, "GeoFenceRadius", SqlDbType.Float, typeof(double), false, false, false);
        public static readonly Field ContactInfoID = new Field(DatabaseTableName, "ContactInfoID", SqlDbType.Int, typeof(int), true, true, false);
        public static readonly Field CustomInfoID = new Field(DatabaseTableName, "CustomInfoID", SqlDbType.Int, typeof(int), true, true, false);
        public static readonly Field DateCreated = new Field(DatabaseTableName, "DateCreated", SqlDbType.DateTime, typeof(DateTime), false, false, false);
        public static readonly Field LastUpdated = new Field(DatabaseTableName, "LastUpdated", SqlDbType.DateTime, typeof(DateTime), true, false, false);
        /// <summary>
        /// The row version is a timestamp mapped to byte[], as in every table class here.
        /// </summary>
        public static readonly Field DBRowVersion = new Field(DatabaseTableName, "DBRowVersion", SqlDbType.Timestamp, typeof(byte[]), false, false, false);
    }
}
