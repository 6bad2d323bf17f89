/*
 * Describes the columns of the ShiftPremiumPolicy table as static Field objects, each giving the
 * table name, the column name, its SQL Server type and the .NET type its values take in code.
 * Every field repeats the table name as a literal rather than using DatabaseTableName, so renaming
 * the table means changing each of them as well as the constant. Most rate columns come in pairs
 * of a Bit flag and a Money or Float value, with one set for regular premiums and a matching set
 * for on-call premiums.
 */
using System;
using System.Data;
using TORSATRA.Framework.SDK.Schema;

namespace TORSATRA.SnapSchedulePremium.SDK.Schema
{
    /// <summary>
    /// Schema for ShiftPremiumPolicy table
    /// </summary>
    internal static class ShiftPremiumPolicy
    {
        // Table name constant
        internal const string DatabaseTableName = "ShiftPremiumPolicy";

        // Field definitions
        public static readonly Field ID = new Field("ShiftPremiumPolicy", "ID", SqlDbType.Int, typeof(int), false, false, true);
        /// <summary>
        /// Code and Description are the only fields built with a numeric size argument, here 20 and
        /// 60, placed between the .NET type and the boolean arguments.
        /// </summary>
        public static readonly Field Code = new Field("ShiftPremiumPolicy", "Code", SqlDbType.NVarChar, typeof(string), 20, true, false, false);
        public static readonly Field Description = new Field("ShiftPremiumPolicy", "Description", SqlDbType.NVarChar, typeof(string), 60, true, false, false);
        public static readonly Field IsShiftRate = new Field("ShiftPremiumPolicy", "IsShiftRate", SqlDbType.Bit, typeof(bool), false, false, false);
        /// <summary>
        /// Money columns are read as decimal, which keeps currency amounts exact instead of
        /// rounding them through binary floating point.
        /// </summary>
        public static readonly Field ShiftRate = new Field("ShiftPremiumPolicy", "ShiftRate", SqlDbType.Money, typeof(decimal), false, false, false);
        public static readonly Field IsHourlyRate = new Field("ShiftPremiumPolicy", "IsHourlyRate", SqlDbType.Bit, typeof(bool), false, false, false);
        public static readonly Field HourlyRate = new Field("ShiftPremiumPolicy", "HourlyRate", SqlDbType.Money, typeof(decimal), false, false, false);
        public static readonly Field IsRateMulitiplier = new Field("ShiftPremiumPolicy", "IsRateMulitiplier", SqlDbType.Bit, typeof(bool), false, false, false);
        /// <summary>
        /// SQL Server Float defaults to an 8-byte value, matching the .NET double used for this
        /// multiplier.
        /// </summary>
        public static readonly Field RateMultiplier = new Field("ShiftPremiumPolicy", "RateMultiplier", SqlDbType.Float, typeof(double), false, false, false);
        public static readonly Field ApplicableDayMask = new Field("ShiftPremiumPolicy", "ApplicableDayMask", SqlDbType.Int, typeof(int), false, false, false);
        /// <summary>
        /// The database type here is DateTime while the .NET type is TimeSpan, so values of this
        /// field are passed between two different types on the way in and out.
        /// </summary>
        public static readonly Field ApplicableStartTime = new Field("ShiftPremiumPolicy", "ApplicableStartTime", SqlDbType.DateTime, typeof(TimeSpan), true, false, false);
        public static readonly Field ApplicableDuration = new Field("ShiftPremiumPolicy", "ApplicableDuration", SqlDbType.Int, typeof(int), false, false, false);
        public static readonly Field IncludeOvertimeExempt = new Field("ShiftPremiumPolicy", "IncludeOvertimeExempt", SqlDbType.Bit, typeof(bool), false, false, false);
        public static readonly Field IncludeInOvertimeCalculation = new Field("ShiftPremiumPolicy", "IncludeInOvertimeCalculation", SqlDbType.Bit, typeof(bool), false, false, false);
        public static readonly Field IsOnCallShiftRate = new Field("ShiftPremiumPolicy", "IsOnCallShiftRate", SqlDbType.Bit, typeof(bool), false, false, false);
        /// <summary>
        /// The on-call fields mirror the regular shift, hourly and multiplier fields one for one,
        /// each value again paired with its own Bit flag.
        /// </summary>
        public static readonly Field OnCallShiftRate = new Field("ShiftPremiumPolicy", "OnCallShiftRate", SqlDbType.Money, typeof(decimal), false, false, false);
        public static readonly Field IsOnCallHourlyRate = new Field("ShiftPremiumPolicy", "IsOnCallHourlyRate", SqlDbType.Bit, typeof(bool), false, false, false);
        public static readonly Field OnCallHourlyRate = new Field("ShiftPremiumPolicy", "OnCallHourlyRate", SqlDbType.Money, typeof(decimal), false, false, false);
        public static readonly Field IsOnCallRateMulitiplier = new Field("ShiftPremiumPolicy", "IsOnCallRateMulitiplier", SqlDbType.Bit, typeof(bool), false, false, false);
        public static readonly Field OnCallRateMultiplier = new Field("ShiftPremiumPolicy", "OnCallRateMultiplier", SqlDbType.Float, typeof(double), false, false, false);
        public static readonly Field IncludeOnCallInOvertimeCalculation = new Field("ShiftPremiumPolicy", "IncludeOnCallInOvertimeCalculation", SqlDbType.Bit, typeof(bool), false, false, false);
        public static readonly Field DateCreated = new Field("ShiftPremiumPolicy", "DateCreated", SqlDbType.DateTime, typeof(DateTime), false, false, false);
        public static readonly Field LastUpdated = new Field("ShiftPremiumPolicy", "LastUpdated", SqlDbType.DateTime, typeof(DateTime), true, false, false);
        /// <summary>
        /// Timestamp is SQL Server's row version type, which the server changes on every update of
        /// the row, so it maps to a byte array rather than to a date.
        /// </summary>
        public static readonly Field DBRowVersion = new Field("ShiftPremiumPolicy", "DBRowVersion", SqlDbType.Timestamp, typeof(byte[]), false, false, false);
    }
}
