/*
 * Describes the columns of four database tables as static Field descriptors. Each static class
 * holds its table name in a const and one Field per column, giving the column name, SqlDbType,
 * matching CLR type and three boolean flags; text columns take an extra int length. The SqlDbType
 * and CLR type pair up the same way in every entry: Int with int, Bit with bool, NVarChar and
 * NText with string, DateTime with DateTime, Money with decimal, and Timestamp with byte[].
 */
using System;
using System.Data;

using TORSATRA.Framework.SDK.Schema;

namespace TORSATRA.SnapSchedulePremium.SDK.Schema
{
    #region AppUserLogin

    /// <summary>
    /// The classes are internal, so their public fields are visible only within this assembly.
    /// </summary>
    internal static class AppUserLogin
    {
        /// <summary>
        /// This is a const rather than a static field, so it already has its value when the Field
        /// initializers below run, whatever their order.
        /// </summary>
        internal const string DatabaseTableName = "AppUserLogin";

        /// <summary>
        /// Across the four tables, the last flag is true only on each ID column.
        /// </summary>
        public static readonly Field ID = new Field(DatabaseTableName, "ID", SqlDbType.Int, typeof(int), false, false, true);
        public static readonly Field IsLoggedIn = new Field(DatabaseTableName, "IsLoggedIn", SqlDbType.Bit, typeof(bool), false, false, false);
        /// <summary>
        /// The middle flag is true here and on every other column named after a foreign record ID
        /// or a _DefID, and false on the table's own ID.
        /// </summary>
        public static readonly Field AppUserID = new Field(DatabaseTableName, "AppUserID", SqlDbType.Int, typeof(int), false, true, false);
        /// <summary>
        /// Text columns use the overload that takes an int length right after the CLR type, here 60
        /// and 128; the three flags follow in the same order as the shorter overload.
        /// </summary>
        public static readonly Field MachineName = new Field(DatabaseTableName, "MachineName", SqlDbType.NVarChar, typeof(string), 60, true, false, false);
        public static readonly Field MachineHash = new Field(DatabaseTableName, "MachineHash", SqlDbType.NVarChar, typeof(string), 128, true, false, false);
        public static readonly Field DateCreated = new Field(DatabaseTableName, "DateCreated", SqlDbType.DateTime, typeof(DateTime), false, false, false);
        /// <summary>
        /// LastUpdated has the first flag true in every table, while DateCreated has it false in
        /// every table.
        /// </summary>
        public static readonly Field LastUpdated = new Field(DatabaseTableName, "LastUpdated", SqlDbType.DateTime, typeof(DateTime), true, false, false);
        /// <summary>
        /// DBRowVersion is a Timestamp column carried as byte[], the same type AppUserLocation uses
        /// for its DBRowVersion property.
        /// </summary>
        public static readonly Field DBRowVersion = new Field(DatabaseTableName, "DBRowVersion", SqlDbType.Timestamp, typeof(byte[]), false, false, false);
    }

    #endregion
    #region AppUser

    internal static class AppUser
    {
        internal const string DatabaseTableName = "AppUser";

        public static readonly Field ID = new Field(DatabaseTableName, "ID", SqlDbType.Int, typeof(int), false, false, true);
        public static readonly Field IsActive = new Field(DatabaseTableName, "IsActive", SqlDbType.Bit, typeof(bool), false, false, false);
        public static readonly Field UseWindowsAuthentication = new Field(DatabaseTableName, "UseWindowsAuthentication", SqlDbType.Bit, typeof(bool), false, false, false);
        public static readonly Field AppUserRoleID = new Field(DatabaseTableName, "AppUserRoleID", SqlDbType.Int, typeof(int), false, true, false);
        /// <summary>
        /// EmployeeID has the first flag true here but false in EmployeeLocation, so the same
        /// column name does not imply the same flags across tables.
        /// </summary>
        public static readonly Field EmployeeID = new Field(DatabaseTableName, "EmployeeID", SqlDbType.Int, typeof(int), true, true, false);
        public static readonly Field Name = new Field(DatabaseTableName, "Name", SqlDbType.NVarChar, typeof(string), 60, false, false, false);
        public static readonly Field Password = new Field(DatabaseTableName, "Password", SqlDbType.NVarChar, typeof(string), 60, false, false, false);
        public static readonly Field ContactInfoID = new Field(DatabaseTableName, "ContactInfoID", SqlDbType.Int, typeof(int), false, true, false);
        /// <summary>
        /// Notes here is NText with a length of 1073741823, while Employee.Notes is NVarChar with a
        /// length of 1024, so the two tables declare the column differently.
        /// </summary>
        public static readonly Field Notes = new Field(DatabaseTableName, "Notes", SqlDbType.NText, typeof(string), 1073741823, true, false, false);
        public static readonly Field DateCreated = new Field(DatabaseTableName, "DateCreated", SqlDbType.DateTime, typeof(DateTime), false, false, false);
        public static readonly Field LastUpdated = new Field(DatabaseTableName, "LastUpdated", SqlDbType.DateTime, typeof(DateTime), true, false, false);
        public static readonly Field DBRowVersion = new Field(DatabaseTableName, "DBRowVersion", SqlDbType.Timestamp, typeof(byte[]), false, false, false);
    }

    #endregion
    #region EmployeeLocation

    /// <summary>
    /// Links an EmployeeID to a LocationID; both carry the middle flag, and IsHome is a plain Bit
    /// with all flags false.
    /// </summary>
    internal static class EmployeeLocation
    {
        internal const string DatabaseTableName = "EmployeeLocation";

        public static readonly Field ID = new Field(DatabaseTableName, "ID", SqlDbType.Int, typeof(int), false, false, true);
        public static readonly Field EmployeeID = new Field(DatabaseTableName, "EmployeeID", SqlDbType.Int, typeof(int), false, true, false);
        public static readonly Field LocationID = new Field(DatabaseTableName, "LocationID", SqlDbType.Int, typeof(int), false, true, false);
        public static readonly Field IsHome = new Field(DatabaseTableName, "IsHome", SqlDbType.Bit, typeof(bool), false, false, false);
        public static readonly Field DateCreated = new Field(DatabaseTableName, "DateCreated", SqlDbType.DateTime, typeof(DateTime), false, false, false);
        public static readonly Field LastUpdated = new Field(DatabaseTableName, "LastUpdated", SqlDbType.DateTime, typeof(DateTime), true, false, false);
        public static readonly Field DBRowVersion = new Field(DatabaseTableName, "DBRowVersion", SqlDbType.Timestamp, typeof(byte[]), false, false, false);
    }

    #endregion
    #region Employee

    /// <summary>
    /// The largest table shown, with 31 Field entries.
    /// </summary>
    internal static class Employee
    {
        internal const string DatabaseTableName = "Employee";

        public static readonly Field ID = new Field(DatabaseTableName, "ID", SqlDbType.Int, typeof(int), false, false, true);
        public static readonly Field Code = new Field(DatabaseTableName, "Code", SqlDbType.NVarChar, typeof(string), 20, true, false, false);
        public static readonly Field Name = new Field(DatabaseTableName, "Name", SqlDbType.NVarChar, typeof(string), 60, false, false, false);
        public static readonly Field IsActive = new Field(DatabaseTableName, "IsActive", SqlDbType.Bit, typeof(bool), false, false, false);
        public static readonly Field IsPortalAllowed = new Field(DatabaseTableName, "IsPortalAllowed", SqlDbType.Bit, typeof(bool), false, false, false);
        public static readonly Field IsInPortalDirectory = new Field(DatabaseTableName, "IsInPortalDirectory", SqlDbType.Bit, typeof(bool), false, false, false);
        /// <summary>
        /// PortalPassword and its confirmation token have length 250 and the first flag true,
        /// unlike AppUser.Password, which has length 60 with the flag false.
        /// </summary>
        public static readonly Field PortalPassword = new Field(DatabaseTableName, "PortalPassword", SqlDbType.NVarChar, typeof(string), 250, true, false, false);
        public static readonly Field PortalPasswordConfirmationToken = new Field(DatabaseTableName, "PortalPasswordConfirmationToken", SqlDbType.NVarChar, typeof(string), 250, true, false, false);
        /// <summary>
        /// The expiration column is DateTime with the first flag true, as are DateStarted and
        /// DateTerminated below.
        /// </summary>
        public static readonly Field PortalPasswordConfirmationTokenExpirationDate = new Field(DatabaseTableName, "PortalPasswordConfirmationTokenExpirationDate", SqlDbType.DateTime, typeof(DateTime), true, false, false);
        public static readonly Field Position_DefID = new Field(DatabaseTableName, "Position_DefID", SqlDbType.Int, typeof(int), true, true, false);
        /// <summary>
        /// HourlyCost is the only Money column in these tables and maps to decimal.
        /// </summary>
        public static readonly Field HourlyCost = new Field(DatabaseTableName, "HourlyCost", SqlDbType.Money, typeof(decimal), false, false, false);
        public static readonly Field ContactInfoID = new Field(DatabaseTableName, "ContactInfoID", SqlDbType.Int, typeof(int), true, true, false);
        public static readonly Field CustomInfoID = new Field(DatabaseTableName, "CustomInfoID", SqlDbType.Int, typeof(int), true, true, false);
        public static readonly Field DesiredWorkWeekDuration = new Field(DatabaseTableName, "DesiredWorkWeekDuration", SqlDbType.Int, typeof(int), true, false, false);
        /// <summary>
        /// The duration and limit columns are all Int with every flag false;
        /// DesiredWorkWeekDuration above is the only one with the first flag true.
        /// </summary>
        public static readonly Field MaxWorkDurationPerDay = new Field(DatabaseTableName, "MaxWorkDurationPerDay", SqlDbType.Int, typeof(int), false, false, false);
        public static readonly Field MinWorkDurationPerDay = new Field(DatabaseTableName, "MinWorkDurationPerDay", SqlDbType.Int, typeof(int), false, false, false);
        public static readonly Field MaxWorkDurationPerWeek = new Field(DatabaseTableName, "MaxWorkDurationPerWeek", SqlDbType.Int, typeof(int), false, false, false);
        public static readonly Field MinWorkDurationPerWeek = new Field(DatabaseTableName, "MinWorkDurationPerWeek", SqlDbType.Int, typeof(int), false, false, false);
        public static readonly Field MaxOvertimeDurationPerDay = new Field(DatabaseTableName, "MaxOvertimeDurationPerDay", SqlDbType.Int, typeof(int), false, false, false);
        public static readonly Field MaxOvertimeDurationPerWeek = new Field(DatabaseTableName, "MaxOvertimeDurationPerWeek", SqlDbType.Int, typeof(int), false, false, false);
        public static readonly Field MaxConsecutiveWorkDays = new Field(DatabaseTableName, "MaxConsecutiveWorkDays", SqlDbType.Int, typeof(int), false, false, false);
        public static readonly Field IsOvertimeExempt = new Field(DatabaseTableName, "IsOvertimeExempt", SqlDbType.Bit, typeof(bool), false, false, false);
        public static readonly Field DateStarted = new Field(DatabaseTableName, "DateStarted", SqlDbType.DateTime, typeof(DateTime), true, false, false);
        public static readonly Field DateTerminated = new Field(DatabaseTableName, "DateTerminated", SqlDbType.DateTime, typeof(DateTime), true, false, false);
        public static readonly Field Gender_DefID = new Field(DatabaseTableName, "Gender_DefID", SqlDbType.Int, typeof(int), true, true, false);
        public static readonly Field Team_DefID = new Field(DatabaseTableName, "Team_DefID", SqlDbType.Int, typeof(int), true, true, false);
        public static readonly Field PictureInfoID = new Field(DatabaseTableName, "PictureInfoID", SqlDbType.Int, typeof(int), true, true, false);
        public static readonly Field Notes = new Field(DatabaseTableName, "Notes", SqlDbType.NVarChar, typeof(string), 1024, true, false, false);
        public static readonly Field DateCreated = new Field(DatabaseTableName, "DateCreated", SqlDbType.DateTime, typeof(DateTime), false, false, false);
        public static readonly Field LastUpdated = new Field(DatabaseTableName, "LastUpdated", SqlDbType.DateTime, typeof(DateTime), true, false, false);
        public static readonly Field DBRowVersion = new Field(DatabaseTableName, "DBRowVersion", SqlDbType.Timestamp, typeof(byte[]), false, false, false);
    }

    #endregion
}
