/*
 * Declares the columns of the ShiftRequirement table as static Field descriptors: an integer ID,
 * the shift it belongs to, position, skill and assignment-reason references, a date, a required
 * count and notes. It also carries the creation, update and row-version columns that CustomInfo
 * has.
 */
namespace TORSATRA.SnapSchedulePremium.SDK.Schema {
    using TORSATRA.Framework.SDK.Schema;

    using System;
    using System.Data;

    internal static class ShiftRequirement {
        internal const string DatabaseTableName = "ShiftRequirement";
        public static readonly Field ID = new Field(DatabaseTableName, "ID", SqlDbType.Int, typeof(Int32), false, false, true);
        /// <summary>
        /// ShiftID and the three _DefID fields are the only ones here with the second flag set;
        /// ShiftID differs from them by a false first flag.
        /// </summary>
        public static readonly Field ShiftID = new Field(DatabaseTableName, "ShiftID", SqlDbType.Int, typeof(Int32), false, true, false);
        public static readonly Field Position_DefID = new Field(DatabaseTableName, "Position_DefID", SqlDbType.Int, typeof(Int32), true, true, false);
        public static readonly Field Skill_DefID = new Field(DatabaseTableName, "Skill_DefID", SqlDbType.Int, typeof(Int32), true, true, false);
        public static readonly Field AssignmentReason_DefID = new Field(DatabaseTableName, "AssignmentReason_DefID", SqlDbType.Int, typeof(Int32), true, true, false);
        public static readonly Field Date = new Field(DatabaseTableName, "Date", SqlDbType.DateTime, typeof(DateTime), false, false, false);
        /// <summary>
        /// RequiredCount is a float, not an int, so a requirement can hold a fractional count such
        /// as 1.5 as well as whole numbers.
        /// </summary>
        public static readonly Field RequiredCount = new Field(DatabaseTableName, "RequiredCount", SqlDbType.Float, typeof(Double), false, false, false);
        public static readonly Field Notes = new Field(DatabaseTableName, "Notes", SqlDbType.NVarChar, typeof(string), 256, true, false, false);
        public static readonly Field DateCreated = new Field(DatabaseTableName, "DateCreated", SqlDbType.DateTime, typeof(DateTime), false, false, false);
        public static readonly Field LastUpdated = new Field(DatabaseTableName, "LastUpdated", SqlDbType.DateTime, typeof(DateTime), true, false, false);
        public static readonly Field DBRowVersion = new Field(DatabaseTableName, "DBRowVersion", SqlDbType.Timestamp, typeof(Byte[]), false, false, false);
    }
}
