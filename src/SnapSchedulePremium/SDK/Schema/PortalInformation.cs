/*
 * Lists the columns of the PortalInformation table as static Field descriptors. Each descriptor
 * pairs the table name and column name with a SqlDbType, the matching CLR type, an optional length
 * and three flags whose meaning lies in the Field constructor. The descriptors carry no row data:
 * the type initializer builds them once, and other code then reads them to name or type a column.
 * Most columns are Bit/bool switches or Int/int settings, grouped by feature. A few NVarChar
 * strings follow the ID, and the DateCreated, LastUpdated and DBRowVersion columns end the list,
 * as they do in Filter.
 */
using System;
using System.Data;

namespace TORSATRA.SnapSchedulePremium.SDK.Schema
{
	/// <summary>
	/// Because the class is internal, these public fields are visible only inside its own assembly.
	/// Because it is static, it cannot be instantiated, and its initializers run once, no later
	/// than the first read of any field. If a Field constructor throws, the class fails with a
	/// TypeInitializationException, and every later access to it fails too.
	/// </summary>
	internal static class PortalInformation
	{
		/// <summary>
		/// Filter declares a const with the same name and a different value. Each class's
		/// initializers resolve the unqualified name to their own class, so every descriptor here
		/// carries the table name PortalInformation.
		/// </summary>
		internal const string DatabaseTableName = "PortalInformation";

		/// <summary>
		/// ID is the only descriptor in this class whose third flag is true; every other one passes
		/// false there, so that flag singles out this column.
		/// </summary>
		public static readonly TORSATRA.Framework.SDK.Schema.Field	ID                                     = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "ID"                                    , SqlDbType.Int       , typeof(int)      , false, false, true);
		/// <summary>
		/// The 60 is an int in the argument slot where non-string columns pass a bool, so it
		/// selects a different Field constructor overload. For NVarChar it is a length in
		/// characters, since NVarChar stores Unicode text. The three string columns all use 60 with
		/// flags true, false, false, so their flags sit one argument later than on the Bit and Int
		/// lines.
		/// </summary>
		public static readonly TORSATRA.Framework.SDK.Schema.Field	CompanyCode                            = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "CompanyCode"                           , SqlDbType.NVarChar  , typeof(string)   ,    60,  true, false, false);
		public static readonly TORSATRA.Framework.SDK.Schema.Field	CompanyResource                        = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "CompanyResource"                       , SqlDbType.NVarChar  , typeof(string)   ,    60,  true, false, false);
		public static readonly TORSATRA.Framework.SDK.Schema.Field	CompanyPassword                        = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "CompanyPassword"                       , SqlDbType.NVarChar  , typeof(string)   ,    60,  true, false, false);
		/// <summary>
		/// Every Allow column from here through AllowSeeTimeOffRequestNotes is SqlDbType.Bit mapped
		/// to bool, with flags false, false, false. Bit stores 0 or 1, which ADO.NET surfaces as
		/// false or true, matching typeof(bool).
		/// </summary>
		public static readonly TORSATRA.Framework.SDK.Schema.Field	AllowScheduleView                      = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "AllowScheduleView"                     , SqlDbType.Bit       , typeof(bool)     , false, false, false);
		public static readonly TORSATRA.Framework.SDK.Schema.Field	AllowEmployeeDirectoryView             = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "AllowEmployeeDirectoryView"            , SqlDbType.Bit       , typeof(bool)     , false, false, false);
		public static readonly TORSATRA.Framework.SDK.Schema.Field	AllowOpenShiftRequest                  = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "AllowOpenShiftRequest"                 , SqlDbType.Bit       , typeof(bool)     , false, false, false);
		public static readonly TORSATRA.Framework.SDK.Schema.Field	AllowShiftTrade                        = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "AllowShiftTrade"                       , SqlDbType.Bit       , typeof(bool)     , false, false, false);
		public static readonly TORSATRA.Framework.SDK.Schema.Field	AllowTimeOffRequest                    = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "AllowTimeOffRequest"                   , SqlDbType.Bit       , typeof(bool)     , false, false, false);
		public static readonly TORSATRA.Framework.SDK.Schema.Field	AllowPunchRequest                      = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "AllowPunchRequest"                     , SqlDbType.Bit       , typeof(bool)     , false, false, false);
		public static readonly TORSATRA.Framework.SDK.Schema.Field	AllowTimeCard                          = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "AllowTimeCard"                         , SqlDbType.Bit       , typeof(bool)     , false, false, false);
		public static readonly TORSATRA.Framework.SDK.Schema.Field	AllowUpdateAvailability                = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "AllowUpdateAvailability"               , SqlDbType.Bit       , typeof(bool)     , false, false, false);
		public static readonly TORSATRA.Framework.SDK.Schema.Field	AllowUpdateEmployee                    = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "AllowUpdateEmployee"                   , SqlDbType.Bit       , typeof(bool)     , false, false, false);
		public static readonly TORSATRA.Framework.SDK.Schema.Field	AllowChangePassword                    = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "AllowChangePassword"                   , SqlDbType.Bit       , typeof(bool)     , false, false, false);
		/// <summary>
		/// The four AllowSee columns run in the same order as the four ViewCoworkerMask columns
		/// further down: shift or schedule, shift assignment, time-off schedule, time-off request.
		/// </summary>
		public static readonly TORSATRA.Framework.SDK.Schema.Field	AllowSeeShiftNotes                     = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "AllowSeeShiftNotes"                    , SqlDbType.Bit       , typeof(bool)     , false, false, false);
		public static readonly TORSATRA.Framework.SDK.Schema.Field	AllowSeeShiftAssignmentNotes           = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "AllowSeeShiftAssignmentNotes"          , SqlDbType.Bit       , typeof(bool)     , false, false, false);
		public static readonly TORSATRA.Framework.SDK.Schema.Field	AllowSeeTimeOffScheduleNotes           = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "AllowSeeTimeOffScheduleNotes"          , SqlDbType.Bit       , typeof(bool)     , false, false, false);
		public static readonly TORSATRA.Framework.SDK.Schema.Field	AllowSeeTimeOffRequestNotes            = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "AllowSeeTimeOffRequestNotes"           , SqlDbType.Bit       , typeof(bool)     , false, false, false);
		/// <summary>
		/// Look-ahead and look-back come in Int/int pairs for schedule view, time-off requests,
		/// open-shift requests, shift trades, schedule updates and availability. In each pair the
		/// LookAhead column comes first and the LookBack column directly follows it.
		/// </summary>
		public static readonly TORSATRA.Framework.SDK.Schema.Field	ScheduleViewPeriodLookAhead            = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "ScheduleViewPeriodLookAhead"           , SqlDbType.Int       , typeof(int)      , false, false, false);
		public static readonly TORSATRA.Framework.SDK.Schema.Field	ScheduleViewPeriodLookBack             = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "ScheduleViewPeriodLookBack"            , SqlDbType.Int       , typeof(int)      , false, false, false);
		/// <summary>
		/// The four CoworkerMask columns in a row here, and ShiftTradeQualifiedCoworkerMask further
		/// down, are plain Int/int like the period columns. SQL Int is a signed 32-bit value, so a
		/// bit mask stored in one has 32 bits to work with, the highest being the sign bit.
		/// </summary>
		public static readonly TORSATRA.Framework.SDK.Schema.Field	ScheduleViewCoworkerMask               = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "ScheduleViewCoworkerMask"              , SqlDbType.Int       , typeof(int)      , false, false, false);
		public static readonly TORSATRA.Framework.SDK.Schema.Field	ShiftAssignmentViewCoworkerMask        = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "ShiftAssignmentViewCoworkerMask"       , SqlDbType.Int       , typeof(int)      , false, false, false);
		public static readonly TORSATRA.Framework.SDK.Schema.Field	TimeOffScheduleViewCoworkerMask        = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "TimeOffScheduleViewCoworkerMask"       , SqlDbType.Int       , typeof(int)      , false, false, false);
		public static readonly TORSATRA.Framework.SDK.Schema.Field	TimeOffRequestViewCoworkerMask         = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "TimeOffRequestViewCoworkerMask"        , SqlDbType.Int       , typeof(int)      , false, false, false);
		public static readonly TORSATRA.Framework.SDK.Schema.Field	TimeOffRequestPeriodLookAhead          = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "TimeOffRequestPeriodLookAhead"         , SqlDbType.Int       , typeof(int)      , false, false, false);
		public static readonly TORSATRA.Framework.SDK.Schema.Field	TimeOffRequestPeriodLookBack           = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "TimeOffRequestPeriodLookBack"          , SqlDbType.Int       , typeof(int)      , false, false, false);
		/// <summary>
		/// This is the first of four per-feature NotifyAppUser Bit columns, the others being
		/// OpenShiftBid, ShiftTradeAccept and Punch. They are separate columns from the
		/// NotifyAppUserVia channel columns near the end, so renaming one set does not touch the
		/// other.
		/// </summary>
		public static readonly TORSATRA.Framework.SDK.Schema.Field	TimeOffRequestNotifyAppUser            = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "TimeOffRequestNotifyAppUser"           , SqlDbType.Bit       , typeof(bool)     , false, false, false);
		public static readonly TORSATRA.Framework.SDK.Schema.Field	OpenShiftRequestPeriodLookAhead        = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "OpenShiftRequestPeriodLookAhead"       , SqlDbType.Int       , typeof(int)      , false, false, false);
		public static readonly TORSATRA.Framework.SDK.Schema.Field	OpenShiftRequestPeriodLookBack         = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "OpenShiftRequestPeriodLookBack"        , SqlDbType.Int       , typeof(int)      , false, false, false);
		public static readonly TORSATRA.Framework.SDK.Schema.Field	OpenShiftAutomaticApproval             = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "OpenShiftAutomaticApproval"            , SqlDbType.Bit       , typeof(bool)     , false, false, false);
		public static readonly TORSATRA.Framework.SDK.Schema.Field	OpenShiftBidNotifyAppUser              = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "OpenShiftBidNotifyAppUser"             , SqlDbType.Bit       , typeof(bool)     , false, false, false);
		public static readonly TORSATRA.Framework.SDK.Schema.Field	OpenShiftNotifyEmployee                = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "OpenShiftNotifyEmployee"               , SqlDbType.Bit       , typeof(bool)     , false, false, false);
		/// <summary>
		/// The shift-trade block mixes a period pair, a minimum expiration Int, an approval switch,
		/// a coworker mask and a notify switch. All of them carry flags false, false, false, like
		/// every Bit and Int column in this class except LastUpdated.
		/// </summary>
		public static readonly TORSATRA.Framework.SDK.Schema.Field	ShiftTradePeriodLookAhead              = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "ShiftTradePeriodLookAhead"             , SqlDbType.Int       , typeof(int)      , false, false, false);
		public static readonly TORSATRA.Framework.SDK.Schema.Field	ShiftTradePeriodLookBack               = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "ShiftTradePeriodLookBack"              , SqlDbType.Int       , typeof(int)      , false, false, false);
		/// <summary>
		/// MinShiftTradeExpirationDuration sits inside the shift-trade block but is a single Int,
		/// not part of a look-ahead/look-back pair.
		/// </summary>
		public static readonly TORSATRA.Framework.SDK.Schema.Field	MinShiftTradeExpirationDuration        = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "MinShiftTradeExpirationDuration"       , SqlDbType.Int       , typeof(int)      , false, false, false);
		public static readonly TORSATRA.Framework.SDK.Schema.Field	ShiftTradeRequireApproval              = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "ShiftTradeRequireApproval"             , SqlDbType.Bit       , typeof(bool)     , false, false, false);
		public static readonly TORSATRA.Framework.SDK.Schema.Field	ShiftTradeQualifiedCoworkerMask        = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "ShiftTradeQualifiedCoworkerMask"       , SqlDbType.Int       , typeof(int)      , false, false, false);
		public static readonly TORSATRA.Framework.SDK.Schema.Field	ShiftTradeAcceptNotifyAppUser          = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "ShiftTradeAcceptNotifyAppUser"         , SqlDbType.Bit       , typeof(bool)     , false, false, false);
		/// <summary>
		/// The four Max Duration columns run early punch-in, late punch-in, early punch-out, late
		/// punch-out. Each is its own Int descriptor.
		/// </summary>
		public static readonly TORSATRA.Framework.SDK.Schema.Field	MaxEarlyPunchInDuration                = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "MaxEarlyPunchInDuration"               , SqlDbType.Int       , typeof(int)      , false, false, false);
		public static readonly TORSATRA.Framework.SDK.Schema.Field	MaxLatePunchInDuration                 = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "MaxLatePunchInDuration"                , SqlDbType.Int       , typeof(int)      , false, false, false);
		public static readonly TORSATRA.Framework.SDK.Schema.Field	MaxEarlyPunchOutDuration               = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "MaxEarlyPunchOutDuration"              , SqlDbType.Int       , typeof(int)      , false, false, false);
		public static readonly TORSATRA.Framework.SDK.Schema.Field	MaxLatePunchOutDuration                = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "MaxLatePunchOutDuration"               , SqlDbType.Int       , typeof(int)      , false, false, false);
		/// <summary>
		/// The two Clamp switches cover only two of the four cases above, early punch-in and late
		/// punch-out.
		/// </summary>
		public static readonly TORSATRA.Framework.SDK.Schema.Field	ClampEarlyPunchInToShiftStartTime      = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "ClampEarlyPunchInToShiftStartTime"     , SqlDbType.Bit       , typeof(bool)     , false, false, false);
		public static readonly TORSATRA.Framework.SDK.Schema.Field	ClampLatePunchOutToShiftEndTime        = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "ClampLatePunchOutToShiftEndTime"       , SqlDbType.Bit       , typeof(bool)     , false, false, false);
		/// <summary>
		/// The IP-address and geo-fence limits are separate Bit columns, so a row can hold both
		/// switches set at once.
		/// </summary>
		public static readonly TORSATRA.Framework.SDK.Schema.Field	LimitPunchToLocationIPAddress          = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "LimitPunchToLocationIPAddress"         , SqlDbType.Bit       , typeof(bool)     , false, false, false);
		public static readonly TORSATRA.Framework.SDK.Schema.Field	LimitPunchToLocationGeoFence           = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "LimitPunchToLocationGeoFence"          , SqlDbType.Bit       , typeof(bool)     , false, false, false);
		public static readonly TORSATRA.Framework.SDK.Schema.Field	PunchNotifyAppUser                     = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "PunchNotifyAppUser"                    , SqlDbType.Bit       , typeof(bool)     , false, false, false);
		/// <summary>
		/// Six channel switches follow, three for employees and three for app users, each set in
		/// the same order: email, in-app, SMS.
		/// </summary>
		public static readonly TORSATRA.Framework.SDK.Schema.Field	NotifyEmployeeViaEmail                 = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "NotifyEmployeeViaEmail"                , SqlDbType.Bit       , typeof(bool)     , false, false, false);
		public static readonly TORSATRA.Framework.SDK.Schema.Field	NotifyEmployeeViaInApp                 = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "NotifyEmployeeViaInApp"                , SqlDbType.Bit       , typeof(bool)     , false, false, false);
		public static readonly TORSATRA.Framework.SDK.Schema.Field	NotifyEmployeeViaSMS                   = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "NotifyEmployeeViaSMS"                  , SqlDbType.Bit       , typeof(bool)     , false, false, false);
		public static readonly TORSATRA.Framework.SDK.Schema.Field	NotifyAppUserViaEmail                  = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "NotifyAppUserViaEmail"                 , SqlDbType.Bit       , typeof(bool)     , false, false, false);
		public static readonly TORSATRA.Framework.SDK.Schema.Field	NotifyAppUserViaInApp                  = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "NotifyAppUserViaInApp"                 , SqlDbType.Bit       , typeof(bool)     , false, false, false);
		public static readonly TORSATRA.Framework.SDK.Schema.Field	NotifyAppUserViaSMS                    = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "NotifyAppUserViaSMS"                   , SqlDbType.Bit       , typeof(bool)     , false, false, false);
		/// <summary>
		/// RecordScheduleUpdates is a Bit column followed by its own look-ahead/look-back pair.
		/// </summary>
		public static readonly TORSATRA.Framework.SDK.Schema.Field	RecordScheduleUpdates                  = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "RecordScheduleUpdates"                 , SqlDbType.Bit       , typeof(bool)     , false, false, false);
		public static readonly TORSATRA.Framework.SDK.Schema.Field	ScheduleUpdatePeriodLookAhead          = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "ScheduleUpdatePeriodLookAhead"         , SqlDbType.Int       , typeof(int)      , false, false, false);
		public static readonly TORSATRA.Framework.SDK.Schema.Field	ScheduleUpdatePeriodLookBack           = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "ScheduleUpdatePeriodLookBack"          , SqlDbType.Int       , typeof(int)      , false, false, false);
		public static readonly TORSATRA.Framework.SDK.Schema.Field	AvailabilityPeriodLookAhead            = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "AvailabilityPeriodLookAhead"           , SqlDbType.Int       , typeof(int)      , false, false, false);
		public static readonly TORSATRA.Framework.SDK.Schema.Field	AvailabilityPeriodLookBack             = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "AvailabilityPeriodLookBack"            , SqlDbType.Int       , typeof(int)      , false, false, false);
		/// <summary>
		/// DateCreated, LastUpdated and DBRowVersion match the Filter declarations argument for
		/// argument, so their descriptors differ only in the table name.
		/// </summary>
		public static readonly TORSATRA.Framework.SDK.Schema.Field	DateCreated                            = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "DateCreated"                           , SqlDbType.DateTime  , typeof(DateTime) , false, false, false);
		/// <summary>
		/// LastUpdated differs from DateCreated only in its first flag, true here and false there.
		/// It is the only non-string descriptor in this class with that flag set to true.
		/// </summary>
		public static readonly TORSATRA.Framework.SDK.Schema.Field	LastUpdated                            = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "LastUpdated"                           , SqlDbType.DateTime  , typeof(DateTime) ,  true, false, false);
		/// <summary>
		/// SqlDbType.Timestamp is SQL Server's rowversion, a binary value the server changes on
		/// each update to the row, not a date or time, which is why the CLR type is byte[].
		/// </summary>
		public static readonly TORSATRA.Framework.SDK.Schema.Field	DBRowVersion                           = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "DBRowVersion"                          , SqlDbType.Timestamp , typeof(byte[])   , false, false, false);
	}
}
