/*
 * Declares the column metadata for the BusinessInformation table as static Field descriptors. The
 * string columns pass an extra length argument between the .NET type and the three boolean flags,
 * while the other columns use the shorter overload.
 */
using System;
using System.Data;

using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Schema;

namespace TORSATRA.SnapSchedulePremium.SDK.Schema
{
    internal static class BusinessInformation
    {
        /// <summary>
        /// Shared by all fifteen Field declarations below, so a rename here applies to every
        /// column.
        /// </summary>
        internal const string DatabaseTableName = "BusinessInformation";
		
        /// <summary>
        /// As in the other schema classes, the ID column is the only one with its last flag set.
        /// </summary>
        public static readonly Field ID = new Field(DatabaseTableName, "ID", SqlDbType.Int, typeof(int), false, false, true);
        /// <summary>
        /// The length argument is 60 here and 15 for FederalTaxIDNumber.
        /// </summary>
        public static readonly Field Name = new Field(DatabaseTableName, "Name", SqlDbType.NVarChar, typeof(string), 60, false, false, false);
        public static readonly Field ContactInfoID = new Field(DatabaseTableName, "ContactInfoID", SqlDbType.Int, typeof(int), false, true, false);
        /// <summary>
        /// Differs from ContactInfoID only in the first flag, which is true here and false there.
        /// </summary>
        public static readonly Field OvertimePayPolicyID = new Field(DatabaseTableName, "OvertimePayPolicyID", SqlDbType.Int, typeof(int), true, true, false);
        public static readonly Field FederalTaxIDNumber = new Field(DatabaseTableName, "FederalTaxIDNumber", SqlDbType.NVarChar, typeof(string), 15, true, false, false);
        public static readonly Field WorkWeekStartDay = new Field(DatabaseTableName, "WorkWeekStartDay", SqlDbType.Int, typeof(int), false, false, false);
        public static readonly Field CalendarWeekStartDay = new Field(DatabaseTableName, "CalendarWeekStartDay", SqlDbType.Int, typeof(int), false, false, false);
        public static readonly Field VisibleDayMask = new Field(DatabaseTableName, "VisibleDayMask", SqlDbType.Int, typeof(int), false, false, false);
        public static readonly Field MinimumRestDuration = new Field(DatabaseTableName, "MinimumRestDuration", SqlDbType.Int, typeof(int), false, false, false);
        public static readonly Field NotesColorValue = new Field(DatabaseTableName, "NotesColorValue", SqlDbType.Int, typeof(int), true, false, false);
        public static readonly Field ShiftRequirementSkillCalculationMethodValue = new Field(DatabaseTableName, "ShiftRequirementSkillCalculationMethodValue", SqlDbType.Int, typeof(int), false, false, false);
        /// <summary>
        /// The NText column passes 1073741823 (2^30 − 1) as its length, far above the NVarChar
        /// sizes in this class.
        /// </summary>
        public static readonly Field ScheduleValidationOptionsXML = new Field(DatabaseTableName, "ScheduleValidationOptionsXML", SqlDbType.NText, typeof(string), 1073741823, true, false, false);
        public static readonly Field DateCreated = new Field(DatabaseTableName, "DateCreated", SqlDbType.DateTime, typeof(DateTime), false, false, false);
        public static readonly Field LastUpdated = new Field(DatabaseTableName, "LastUpdated", SqlDbType.DateTime, typeof(DateTime), true, false, false);
        /// <summary>
        /// Like the other tables here, BusinessInformation carries DateCreated, LastUpdated and a
        /// timestamp row-version column.
        /// </summary>
        public static readonly Field DBRowVersion = new Field(DatabaseTableName, "DBRowVersion", SqlDbType.Timestamp, typeof(byte[]), false, false, false);
    }
}
