using System;
using TORSATRA.Framework.SDK.Schema;

namespace TORSATRA.SnapSchedulePremium.SDK.Schema.View
{
    /// <summary>
    /// This class defines the schema inforamtion for the 'ReportShiftCoverageByPosition' view.
    /// </summary>
    internal static class ReportShiftCoverageByPosition
    {
        /// <summary>
        /// Defines the database view on which this model is based.
        /// </summary>
        internal const string DatabaseViewName = "ReportShiftCoverageByPosition";

        /// <summary>
        /// Defines the schema inforamtion for the 'ID' field within the 'ReportShiftCoverageByPosition' view.
        /// </summary>
        public static readonly Field ID = new Field(DatabaseViewName, "ID", System.Data.SqlDbType.Int, typeof(int), false, false, false);
        /// <summary>
        /// Defines the schema inforamtion for the 'ShiftLocationID' field within the 'ReportShiftCoverageByPosition' view.
        /// </summary>
        public static readonly Field ShiftLocationID = new Field(DatabaseViewName, "ShiftLocationID", System.Data.SqlDbType.Int, typeof(int), true, false, false);
        /// <summary>
        /// Defines the schema inforamtion for the 'ShiftLocationCode' field within the 'ReportShiftCoverageByPosition' view.
        /// </summary>
        public static readonly Field ShiftLocationCode = new Field(DatabaseViewName, "ShiftLocationCode", System.Data.SqlDbType.NVarChar, typeof(string), 20, true, false, false);
        /// <summary>
        /// Defines the schema inforamtion for the 'ShiftLocation' field within the 'ReportShiftCoverageByPosition' view.
        /// </summary>
        public static readonly Field ShiftLocation = new Field(DatabaseViewName, "ShiftLocation", System.Data.SqlDbType.NVarChar, typeof(string), 60, true, false, false);
        /// <summary>
        /// Defines the schema inforamtion for the 'Date' field within the 'ReportShiftCoverageByPosition' view.
        /// </summary>
        public static readonly Field Date = new Field(DatabaseViewName, "Date", System.Data.SqlDbType.DateTime, typeof(DateTime), false, false, false);
        /// <summary>
        /// Defines the schema inforamtion for the 'DayOfWeek' field within the 'ReportShiftCoverageByPosition' view.
        /// </summary>
        public static readonly Field DayOfWeek = new Field(DatabaseViewName, "DayOfWeek", System.Data.SqlDbType.NVarChar, typeof(string), 20, true, false, false);
        /// <summary>
        /// Defines the schema inforamtion for the 'ShiftCode' field within the 'ReportShiftCoverageByPosition' view.
        /// </summary>
        public static readonly Field ShiftCode = new Field(DatabaseViewName, "ShiftCode", System.Data.SqlDbType.NVarChar, typeof(string), 20, true, false, false);
        /// <summary>
        /// Defines the schema inforamtion for the 'ShiftDescription' field within the 'ReportShiftCoverageByPosition' view.
        /// </summary>
        public static readonly Field ShiftDescription = new Field(DatabaseViewName, "ShiftDescription", System.Data.SqlDbType.NVarChar, typeof(string), 60, true, false, false);
        /// <summary>
        /// Defines the schema inforamtion for the 'DefaultShiftStartTime' field within the 'ReportShiftCoverageByPosition' view.
        /// </summary>
        public static readonly Field DefaultShiftStartTime = new Field(DatabaseViewName, "DefaultShiftStartTime", System.Data.SqlDbType.DateTime, typeof(TimeSpan), true, false, false);
        /// <summary>
        /// Defines the schema inforamtion for the 'DefaultShiftEndTime' field within the 'ReportShiftCoverageByPosition' view.
        /// </summary>
        public static readonly Field DefaultShiftEndTime = new Field(DatabaseViewName, "DefaultShiftEndTime", System.Data.SqlDbType.DateTime, typeof(TimeSpan), false, false, false);
        /// <summary>
        /// Defines the schema inforamtion for the 'PositionID' field within the 'ReportShiftCoverageByPosition' view.
        /// </summary>
        public static readonly Field PositionID = new Field(DatabaseViewName, "PositionID", System.Data.SqlDbType.Int, typeof(int), true, false, false);
        /// <summary>
        /// Defines the schema inforamtion for the 'PositionDescription' field within the 'ReportShiftCoverageByPosition' view.
        /// </summary>
        public static readonly Field PositionDescription = new Field(DatabaseViewName, "PositionDescription", System.Data.SqlDbType.NVarChar, typeof(string), 60, true, false, false);
        /// <summary>
        /// Defines the schema inforamtion for the 'PositionDisplayOrder' field within the 'ReportShiftCoverageByPosition' view.
        /// </summary>
        public static readonly Field PositionDisplayOrder = new Field(DatabaseViewName, "PositionDisplayOrder", System.Data.SqlDbType.Int, typeof(int), true, false, false);
        /// <summary>
        /// Defines the schema inforamtion for the 'ShiftCategoryID' field within the 'ReportShiftCoverageByPosition' view.
        /// </summary>
        public static readonly Field ShiftCategoryID = new Field(DatabaseViewName, "ShiftCategoryID", System.Data.SqlDbType.Int, typeof(int), true, false, false);
        /// <summary>
        /// Defines the schema inforamtion for the 'ShiftCategory' field within the 'ReportShiftCoverageByPosition' view.
        /// </summary>
        public static readonly Field ShiftCategory = new Field(DatabaseViewName, "ShiftCategory", System.Data.SqlDbType.NVarChar, typeof(string), 60, true, false, false);
        /// <summary>
        /// Defines the schema inforamtion for the 'RequiredCount' field within the 'ReportShiftCoverageByPosition' view.
        /// </summary>
        public static readonly Field RequiredCount = new Field(DatabaseViewName, "RequiredCount", System.Data.SqlDbType.Float, typeof(double), true, false, false);
        /// <summary>
        /// Defines the schema inforamtion for the 'AssignedCount' field within the 'ReportShiftCoverageByPosition' view.
        /// </summary>
        public static readonly Field AssignedCount = new Field(DatabaseViewName, "AssignedCount", System.Data.SqlDbType.Float, typeof(double), true, false, false);
        /// <summary>
        /// Defines the schema inforamtion for the 'OnCallCount' field within the 'ReportShiftCoverageByPosition' view.
        /// </summary>
        public static readonly Field OnCallCount = new Field(DatabaseViewName, "OnCallCount", System.Data.SqlDbType.Float, typeof(double), true, false, false);
    }
}
