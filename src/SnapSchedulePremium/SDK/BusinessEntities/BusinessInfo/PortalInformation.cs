/*
 * Holds one company's portal settings in private fields. Each field has a property whose setter
 * sets the inherited IsDirty flag only when the new value differs from the stored one. All three
 * constructors end with the flag cleared. The id and full overloads chain to the parameterless
 * one, then overwrite fields directly. Clone and CopyNew build a default instance, push every
 * value through the setters, and clear the flag last; CopyNew differs only by forcing the
 * identifier to 0.
 */
using System;
using System.Data.SqlClient;

using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.BusinessInfo
{
	#region PortalInformation class.
	/// <summary>
	/// Contains information about a portal account for a company.
	/// </summary>
	public class PortalInformation
		: BaseEntity
	{

		
		#region Member Variables.
		/// <summary>
		/// Zero on every new instance and on every CopyNew result. It is nonzero only when a caller
		/// passes an id to a constructor or assigns ID.
		/// </summary>
		private int _id;
		/// <summary>
		/// The three string fields start as empty strings rather than null. The full constructor
		/// and the setters store whatever they are given, so a null passed in is kept as null.
		/// </summary>
		private string _companyCode = string.Empty;
		private string _companyResource = string.Empty;
		private string _companyPassword = string.Empty;
		/// <summary>
		/// Most of the Allow flags default to true. AllowSeeShiftNotes is the only one that starts
		/// false, which matches the constructor body.
		/// </summary>
		private bool _allowScheduleView = true;
		private bool _allowEmployeeDirectoryView = true;
		private bool _allowOpenShiftRequest = true;
		private bool _allowShiftTrade = true;
		private bool _allowTimeOffRequest = true;
		private bool _allowPunchRequest = true;
		private bool _allowTimeCard = true;
		private bool _allowUpdateAvailability = true;
		private bool _allowUpdateEmployee = true;
		private bool _allowChangePassword = true;
		private bool _allowSeeShiftNotes = false;
		private bool _allowSeeShiftAssignmentNotes = true;
		private bool _allowSeeTimeOffScheduleNotes = true;
		private bool _allowSeeTimeOffRequestNotes = true;
		/// <summary>
		/// Look-ahead and look-back values come in pairs per feature. Nothing in this class checks
		/// their sign or range or states their unit, so any int, including negatives, is stored as
		/// given.
		/// </summary>
		private int _scheduleViewPeriodLookAhead = 2;
		private int _scheduleViewPeriodLookBack = 1;
		/// <summary>
		/// 65535 has all of the low 16 bits set. The four view masks share this default, while the
		/// shift trade mask starts at 0 with no bits set; no setter masks or validates the bits.
		/// </summary>
		private int _scheduleViewCoworkerMask = 65535;
		private int _shiftAssignmentViewCoworkerMask = 65535;
		private int _timeOffScheduleViewCoworkerMask = 65535;
		private int _timeOffRequestViewCoworkerMask = 65535;
		private int _timeOffRequestPeriodLookAhead = 12;
		private int _timeOffRequestPeriodLookBack = 1;
		private bool _timeOffRequestNotifyAppUser = false;
		private int _openShiftRequestPeriodLookAhead = 2;
		private int _openShiftRequestPeriodLookBack = 1;
		private bool _openShiftAutomaticApproval = false;
		private bool _openShiftBidNotifyAppUser = false;
		private bool _openShiftNotifyEmployee = true;
		private int _shiftTradePeriodLookAhead = 2;
		private int _shiftTradePeriodLookBack = 1;
		/// <summary>
		/// Both this value and the late punch-in and early punch-out limits default to 480. The
		/// unit is not stated here, so callers must agree on it elsewhere.
		/// </summary>
		private int _minShiftTradeExpirationDuration = 480;
		private bool _shiftTradeRequireApproval = false;
		private int _shiftTradeQualifiedCoworkerMask = 0;
		private bool _shiftTradeAcceptNotifyAppUser = false;
		/// <summary>
		/// These four punch limits are stored as independent ints. No rule in this class ties early
		/// to late limits or requires them to be non-negative.
		/// </summary>
		private int _maxEarlyPunchInDuration = 60;
		private int _maxLatePunchInDuration = 480;
		private int _maxEarlyPunchOutDuration = 480;
		private int _maxLatePunchOutDuration = 120;
		/// <summary>
		/// These four punch options and PunchNotifyAppUser all default to false.
		/// </summary>
		private bool _clampEarlyPunchInToShiftStartTime = false;
		private bool _clampLatePunchOutToShiftEndTime = false;
		private bool _limitPunchToLocationIPAddress = false;
		private bool _limitPunchToLocationGeoFence = false;
		private bool _punchNotifyAppUser = false;
		/// <summary>
		/// Employee and app-user notification channels default differently: employees get in-app
		/// only, app users get email and in-app, and neither gets SMS.
		/// </summary>
		private bool _notifyEmployeeViaEmail = false;
		private bool _notifyEmployeeViaInApp = true;
		private bool _notifyEmployeeViaSMS = false;
		private bool _notifyAppUserViaEmail = true;
		private bool _notifyAppUserViaInApp = true;
		private bool _notifyAppUserViaSMS = false;
		private bool _recordScheduleUpdates = true;
		/// <summary>
		/// The schedule update window defaults to zero in both directions, unlike most other
		/// look-ahead and look-back pairs here.
		/// </summary>
		private int _scheduleUpdatePeriodLookAhead = 0;
		private int _scheduleUpdatePeriodLookBack = 0;
		private int _availabilityPeriodLookAhead = 2;
		private int _availabilityPeriodLookBack = 0;
		/// <summary>
		/// Evaluated separately for each instance, so two objects made in sequence can carry
		/// slightly different local timestamps. The constructor body assigns DateTime.Now again
		/// anyway.
		/// </summary>
		private DateTime _dateCreated = DateTime.Now;
		private DateTime _lastUpdated = DateTime.Now;
		/// <summary>
		/// Null until set through the full constructor or the DBRowVersion property.
		/// </summary>
		private byte[] _dBRowVersion = null;
		#endregion


		#region Constructors.
		
		/// <summary>
		/// Default parameterless constructor. 
		/// </summary>
		public PortalInformation() : base()
		{
			// Repeats every field initializer above. If the two lists ever disagree, the value
			// assigned here wins because constructor bodies run after field initializers. Keep
			// both in sync when adding or changing a default.
			_id = 0;
			_companyCode = string.Empty;
			_companyResource = string.Empty;
			_companyPassword = string.Empty;
			_allowScheduleView = true;
			_allowEmployeeDirectoryView = true;
			_allowOpenShiftRequest = true;
			_allowShiftTrade = true;
			_allowTimeOffRequest = true;
			_allowPunchRequest = true;
			_allowTimeCard = true;
			_allowUpdateAvailability = true;
			_allowUpdateEmployee = true;
			_allowChangePassword = true;
			_allowSeeShiftNotes = false;
			_allowSeeShiftAssignmentNotes = true;
			_allowSeeTimeOffScheduleNotes = true;
			_allowSeeTimeOffRequestNotes = true;
			_scheduleViewPeriodLookAhead = 2;
			_scheduleViewPeriodLookBack = 1;
			_scheduleViewCoworkerMask = 65535;
			_shiftAssignmentViewCoworkerMask = 65535;
			_timeOffScheduleViewCoworkerMask = 65535;
			_timeOffRequestViewCoworkerMask = 65535;
			_timeOffRequestPeriodLookAhead = 12;
			_timeOffRequestPeriodLookBack = 1;
			_timeOffRequestNotifyAppUser = false;
			_openShiftRequestPeriodLookAhead = 2;
			_openShiftRequestPeriodLookBack = 1;
			_openShiftAutomaticApproval = false;
			_openShiftBidNotifyAppUser = false;
			_openShiftNotifyEmployee = true;
			_shiftTradePeriodLookAhead = 2;
			_shiftTradePeriodLookBack = 1;
			_minShiftTradeExpirationDuration = 480;
			_shiftTradeRequireApproval = false;
			_shiftTradeQualifiedCoworkerMask = 0;
			_shiftTradeAcceptNotifyAppUser = false;
			_maxEarlyPunchInDuration = 60;
			_maxLatePunchInDuration = 480;
			_maxEarlyPunchOutDuration = 480;
			_maxLatePunchOutDuration = 120;
			_clampEarlyPunchInToShiftStartTime = false;
			_clampLatePunchOutToShiftEndTime = false;
			_limitPunchToLocationIPAddress = false;
			_limitPunchToLocationGeoFence = false;
			_punchNotifyAppUser = false;
			_notifyEmployeeViaEmail = false;
			_notifyEmployeeViaInApp = true;
			_notifyEmployeeViaSMS = false;
			_notifyAppUserViaEmail = true;
			_notifyAppUserViaInApp = true;
			_notifyAppUserViaSMS = false;
			_recordScheduleUpdates = true;
			_scheduleUpdatePeriodLookAhead = 0;
			_scheduleUpdatePeriodLookBack = 0;
			_availabilityPeriodLookAhead = 2;
			_availabilityPeriodLookBack = 0;
			_dateCreated = DateTime.Now;
			_lastUpdated = DateTime.Now;
			_dBRowVersion = null;
			// Called after the fields are set and before the flag is cleared, so whatever the base
			// does, the new object starts with IsDirty false.
			base.SetDefaults();
			base.IsDirty = false;
		}		


		/// <summary>
		/// Instantiates a new instance of the PortalInformation class.
		/// </summary>
		public PortalInformation(int id) : this()
		{
			// Writes the field rather than the ID property, so the dirty flag is not raised. The
			// next line clears it anyway, keeping the object clean after construction.
			this._id = id;
			base.IsDirty = false;
		}

		#region full constructor
		/// <summary>
		/// Instantiates a new instance of the PortalInformation class.
		/// </summary>
		public  PortalInformation(
			int id,
			string companyCode,
			string companyResource,
			string companyPassword,
			bool allowScheduleView,
			bool allowEmployeeDirectoryView,
			bool allowOpenShiftRequest,
			bool allowShiftTrade,
			bool allowTimeOffRequest,
			bool allowPunchRequest,
			bool allowTimeCard,
			bool allowUpdateAvailability,
			bool allowUpdateEmployee,
			bool allowChangePassword,
			bool allowSeeShiftNotes,
			bool allowSeeShiftAssignmentNotes,
			bool allowSeeTimeOffScheduleNotes,
			bool allowSeeTimeOffRequestNotes,
			int scheduleViewPeriodLookAhead,
			int scheduleViewPeriodLookBack,
			int scheduleViewCoworkerMask,
			int shiftAssignmentViewCoworkerMask,
			int timeOffScheduleViewCoworkerMask,
			int timeOffRequestViewCoworkerMask,
			int timeOffRequestPeriodLookAhead,
			int timeOffRequestPeriodLookBack,
			bool timeOffRequestNotifyAppUser,
			int openShiftRequestPeriodLookAhead,
			int openShiftRequestPeriodLookBack,
			bool openShiftAutomaticApproval,
			bool openShiftBidNotifyAppUser,
			bool openShiftNotifyEmployee,
			int shiftTradePeriodLookAhead,
			int shiftTradePeriodLookBack,
			int minShiftTradeExpirationDuration,
			bool shiftTradeRequireApproval,
			int shiftTradeQualifiedCoworkerMask,
			bool shiftTradeAcceptNotifyAppUser,
			int maxEarlyPunchInDuration,
			int maxLatePunchInDuration,
			int maxEarlyPunchOutDuration,
			int maxLatePunchOutDuration,
			bool clampEarlyPunchInToShiftStartTime,
			bool clampLatePunchOutToShiftEndTime,
			bool limitPunchToLocationIPAddress,
			bool limitPunchToLocationGeoFence,
			bool punchNotifyAppUser,
			bool notifyEmployeeViaEmail,
			bool notifyEmployeeViaInApp,
			bool notifyEmployeeViaSMS,
			bool notifyAppUserViaEmail,
			bool notifyAppUserViaInApp,
			bool notifyAppUserViaSMS,
			bool recordScheduleUpdates,
			int scheduleUpdatePeriodLookAhead,
			int scheduleUpdatePeriodLookBack,
			int availabilityPeriodLookAhead,
			int availabilityPeriodLookBack,
			DateTime dateCreated, 
			DateTime lastUpdated,
			byte[] dBRowVersion ) : this()
		{
			// The parameterless constructor has already run through this() by this point,
			// including SetDefaults. Each assignment below replaces a default by writing the field
			// directly, which bypasses the change check and dirty marking in the setters.
			this._id = id;
			this._companyCode = companyCode;
			this._companyResource = companyResource;
			this._companyPassword = companyPassword;
			this._allowScheduleView = allowScheduleView;
			this._allowEmployeeDirectoryView = allowEmployeeDirectoryView;
			this._allowOpenShiftRequest = allowOpenShiftRequest;
			this._allowShiftTrade = allowShiftTrade;
			this._allowTimeOffRequest = allowTimeOffRequest;
			this._allowPunchRequest = allowPunchRequest;
			this._allowTimeCard = allowTimeCard;
			this._allowUpdateAvailability = allowUpdateAvailability;
			this._allowUpdateEmployee = allowUpdateEmployee;
			this._allowChangePassword = allowChangePassword;
			this._allowSeeShiftNotes = allowSeeShiftNotes;
			this._allowSeeShiftAssignmentNotes = allowSeeShiftAssignmentNotes;
			this._allowSeeTimeOffScheduleNotes = allowSeeTimeOffScheduleNotes;
			this._allowSeeTimeOffRequestNotes = allowSeeTimeOffRequestNotes;
			this._scheduleViewPeriodLookAhead = scheduleViewPeriodLookAhead;
			this._scheduleViewPeriodLookBack = scheduleViewPeriodLookBack;
			this._scheduleViewCoworkerMask = scheduleViewCoworkerMask;
			this._shiftAssignmentViewCoworkerMask = shiftAssignmentViewCoworkerMask;
			this._timeOffScheduleViewCoworkerMask = timeOffScheduleViewCoworkerMask;
			this._timeOffRequestViewCoworkerMask = timeOffRequestViewCoworkerMask;
			this._timeOffRequestPeriodLookAhead = timeOffRequestPeriodLookAhead;
			this._timeOffRequestPeriodLookBack = timeOffRequestPeriodLookBack;
			this._timeOffRequestNotifyAppUser = timeOffRequestNotifyAppUser;
			this._openShiftRequestPeriodLookAhead = openShiftRequestPeriodLookAhead;
			this._openShiftRequestPeriodLookBack = openShiftRequestPeriodLookBack;
			this._openShiftAutomaticApproval = openShiftAutomaticApproval;
			this._openShiftBidNotifyAppUser = openShiftBidNotifyAppUser;
			this._openShiftNotifyEmployee = openShiftNotifyEmployee;
			this._shiftTradePeriodLookAhead = shiftTradePeriodLookAhead;
			this._shiftTradePeriodLookBack = shiftTradePeriodLookBack;
			this._minShiftTradeExpirationDuration = minShiftTradeExpirationDuration;
			this._shiftTradeRequireApproval = shiftTradeRequireApproval;
			this._shiftTradeQualifiedCoworkerMask = shiftTradeQualifiedCoworkerMask;
			this._shiftTradeAcceptNotifyAppUser = shiftTradeAcceptNotifyAppUser;
			this._maxEarlyPunchInDuration = maxEarlyPunchInDuration;
			this._maxLatePunchInDuration = maxLatePunchInDuration;
			this._maxEarlyPunchOutDuration = maxEarlyPunchOutDuration;
			this._maxLatePunchOutDuration = maxLatePunchOutDuration;
			this._clampEarlyPunchInToShiftStartTime = clampEarlyPunchInToShiftStartTime;
			this._clampLatePunchOutToShiftEndTime = clampLatePunchOutToShiftEndTime;
			this._limitPunchToLocationIPAddress = limitPunchToLocationIPAddress;
			this._limitPunchToLocationGeoFence = limitPunchToLocationGeoFence;
			this._punchNotifyAppUser = punchNotifyAppUser;
			this._notifyEmployeeViaEmail = notifyEmployeeViaEmail;
			this._notifyEmployeeViaInApp = notifyEmployeeViaInApp;
			this._notifyEmployeeViaSMS = notifyEmployeeViaSMS;
			this._notifyAppUserViaEmail = notifyAppUserViaEmail;
			this._notifyAppUserViaInApp = notifyAppUserViaInApp;
			this._notifyAppUserViaSMS = notifyAppUserViaSMS;
			this._recordScheduleUpdates = recordScheduleUpdates;
			this._scheduleUpdatePeriodLookAhead = scheduleUpdatePeriodLookAhead;
			this._scheduleUpdatePeriodLookBack = scheduleUpdatePeriodLookBack;
			this._availabilityPeriodLookAhead = availabilityPeriodLookAhead;
			this._availabilityPeriodLookBack = availabilityPeriodLookBack;
			// Replaces the DateTime.Now values set by the chained constructor, so a row loaded
			// from storage keeps its stored timestamps.
			this._dateCreated = dateCreated;
			this._lastUpdated = lastUpdated;
			// Stores the array reference as passed. Later changes to that array by the caller are
			// visible through DBRowVersion.
			this._dBRowVersion = dBRowVersion;
			// Cleared last so a freshly loaded object reports no pending changes, even though
			// every field was just overwritten.
			base.IsDirty = false;
		}
		#endregion

		#endregion

		
		#region Public methods.
		/// <summary>
		/// Create a copy of this instance of a PortalInformation object
		/// </summary>
		public PortalInformation Clone()
		{
			// The object initializer runs the parameterless constructor first, then each property
			// setter in the listed order. Any value that differs from the default sets IsDirty
			// true. Example: with _allowSeeShiftNotes true, assigning AllowSeeShiftNotes marks the
			// copy dirty. The final IsDirty = false must stay last, or the copy would report
			// changes it never had. DBRowVersion copies the array reference, so both objects share
			// one array.
			return new PortalInformation()
			{
				ID = this._id,
				CompanyCode = this._companyCode,
				CompanyResource = this._companyResource,
				CompanyPassword = this._companyPassword,
				AllowScheduleView = this._allowScheduleView,
				AllowEmployeeDirectoryView = this._allowEmployeeDirectoryView,
				AllowOpenShiftRequest = this._allowOpenShiftRequest,
				AllowShiftTrade = this._allowShiftTrade,
				AllowTimeOffRequest = this._allowTimeOffRequest,
				AllowPunchRequest = this._allowPunchRequest,
				AllowTimeCard = this._allowTimeCard,
				AllowUpdateAvailability = this._allowUpdateAvailability,
				AllowUpdateEmployee = this._allowUpdateEmployee,
				AllowChangePassword = this._allowChangePassword,
				AllowSeeShiftNotes = this._allowSeeShiftNotes,
				AllowSeeShiftAssignmentNotes = this._allowSeeShiftAssignmentNotes,
				AllowSeeTimeOffScheduleNotes = this._allowSeeTimeOffScheduleNotes,
				AllowSeeTimeOffRequestNotes = this._allowSeeTimeOffRequestNotes,
				ScheduleViewPeriodLookAhead = this._scheduleViewPeriodLookAhead,
				ScheduleViewPeriodLookBack = this._scheduleViewPeriodLookBack,
				ScheduleViewCoworkerMask = this._scheduleViewCoworkerMask,
				ShiftAssignmentViewCoworkerMask = this._shiftAssignmentViewCoworkerMask,
				TimeOffScheduleViewCoworkerMask = this._timeOffScheduleViewCoworkerMask,
				TimeOffRequestViewCoworkerMask = this._timeOffRequestViewCoworkerMask,
				TimeOffRequestPeriodLookAhead = this._timeOffRequestPeriodLookAhead,
				TimeOffRequestPeriodLookBack = this._timeOffRequestPeriodLookBack,
				TimeOffRequestNotifyAppUser = this._timeOffRequestNotifyAppUser,
				OpenShiftRequestPeriodLookAhead = this._openShiftRequestPeriodLookAhead,
				OpenShiftRequestPeriodLookBack = this._openShiftRequestPeriodLookBack,
				OpenShiftAutomaticApproval = this._openShiftAutomaticApproval,
				OpenShiftBidNotifyAppUser = this._openShiftBidNotifyAppUser,
				OpenShiftNotifyEmployee = this._openShiftNotifyEmployee,
				ShiftTradePeriodLookAhead = this._shiftTradePeriodLookAhead,
				ShiftTradePeriodLookBack = this._shiftTradePeriodLookBack,
				MinShiftTradeExpirationDuration = this._minShiftTradeExpirationDuration,
				ShiftTradeRequireApproval = this._shiftTradeRequireApproval,
				ShiftTradeQualifiedCoworkerMask = this._shiftTradeQualifiedCoworkerMask,
				ShiftTradeAcceptNotifyAppUser = this._shiftTradeAcceptNotifyAppUser,
				MaxEarlyPunchInDuration = this._maxEarlyPunchInDuration,
				MaxLatePunchInDuration = this._maxLatePunchInDuration,
				MaxEarlyPunchOutDuration = this._maxEarlyPunchOutDuration,
				MaxLatePunchOutDuration = this._maxLatePunchOutDuration,
				ClampEarlyPunchInToShiftStartTime = this._clampEarlyPunchInToShiftStartTime,
				ClampLatePunchOutToShiftEndTime = this._clampLatePunchOutToShiftEndTime,
				LimitPunchToLocationIPAddress = this._limitPunchToLocationIPAddress,
				LimitPunchToLocationGeoFence = this._limitPunchToLocationGeoFence,
				PunchNotifyAppUser = this._punchNotifyAppUser,
				NotifyEmployeeViaEmail = this._notifyEmployeeViaEmail,
				NotifyEmployeeViaInApp = this._notifyEmployeeViaInApp,
				NotifyEmployeeViaSMS = this._notifyEmployeeViaSMS,
				NotifyAppUserViaEmail = this._notifyAppUserViaEmail,
				NotifyAppUserViaInApp = this._notifyAppUserViaInApp,
				NotifyAppUserViaSMS = this._notifyAppUserViaSMS,
				RecordScheduleUpdates = this._recordScheduleUpdates,
				ScheduleUpdatePeriodLookAhead = this._scheduleUpdatePeriodLookAhead,
				ScheduleUpdatePeriodLookBack = this._scheduleUpdatePeriodLookBack,
				AvailabilityPeriodLookAhead = this._availabilityPeriodLookAhead,
				AvailabilityPeriodLookBack = this._availabilityPeriodLookBack,
				DateCreated = this._dateCreated,
				LastUpdated = this._lastUpdated,
				DBRowVersion = this._dBRowVersion,
				IsDirty = false
			};
		}

		/// <summary>
		/// Creates a copy with ID set to 0
		/// </summary>
		/// <returns>A copy of the PortalInformation with ID set to 0</returns>
		public PortalInformation CopyNew()
		{
			// Same sequence as Clone, except ID is set to 0. A fresh instance already has _id 0,
			// so that setter leaves the flag alone. DateCreated, LastUpdated and DBRowVersion are
			// still copied from the source rather than reset.
			return new PortalInformation()
			{
				ID = 0,
				CompanyCode = this._companyCode,
				CompanyResource = this._companyResource,
				CompanyPassword = this._companyPassword,
				AllowScheduleView = this._allowScheduleView,
				AllowEmployeeDirectoryView = this._allowEmployeeDirectoryView,
				AllowOpenShiftRequest = this._allowOpenShiftRequest,
				AllowShiftTrade = this._allowShiftTrade,
				AllowTimeOffRequest = this._allowTimeOffRequest,
				AllowPunchRequest = this._allowPunchRequest,
				AllowTimeCard = this._allowTimeCard,
				AllowUpdateAvailability = this._allowUpdateAvailability,
				AllowUpdateEmployee = this._allowUpdateEmployee,
				AllowChangePassword = this._allowChangePassword,
				AllowSeeShiftNotes = this._allowSeeShiftNotes,
				AllowSeeShiftAssignmentNotes = this._allowSeeShiftAssignmentNotes,
				AllowSeeTimeOffScheduleNotes = this._allowSeeTimeOffScheduleNotes,
				AllowSeeTimeOffRequestNotes = this._allowSeeTimeOffRequestNotes,
				ScheduleViewPeriodLookAhead = this._scheduleViewPeriodLookAhead,
				ScheduleViewPeriodLookBack = this._scheduleViewPeriodLookBack,
				ScheduleViewCoworkerMask = this._scheduleViewCoworkerMask,
				ShiftAssignmentViewCoworkerMask = this._shiftAssignmentViewCoworkerMask,
				TimeOffScheduleViewCoworkerMask = this._timeOffScheduleViewCoworkerMask,
				TimeOffRequestViewCoworkerMask = this._timeOffRequestViewCoworkerMask,
				TimeOffRequestPeriodLookAhead = this._timeOffRequestPeriodLookAhead,
				TimeOffRequestPeriodLookBack = this._timeOffRequestPeriodLookBack,
				TimeOffRequestNotifyAppUser = this._timeOffRequestNotifyAppUser,
				OpenShiftRequestPeriodLookAhead = this._openShiftRequestPeriodLookAhead,
				OpenShiftRequestPeriodLookBack = this._openShiftRequestPeriodLookBack,
				OpenShiftAutomaticApproval = this._openShiftAutomaticApproval,
				OpenShiftBidNotifyAppUser = this._openShiftBidNotifyAppUser,
				OpenShiftNotifyEmployee = this._openShiftNotifyEmployee,
				ShiftTradePeriodLookAhead = this._shiftTradePeriodLookAhead,
				ShiftTradePeriodLookBack = this._shiftTradePeriodLookBack,
				MinShiftTradeExpirationDuration = this._minShiftTradeExpirationDuration,
				ShiftTradeRequireApproval = this._shiftTradeRequireApproval,
				ShiftTradeQualifiedCoworkerMask = this._shiftTradeQualifiedCoworkerMask,
				ShiftTradeAcceptNotifyAppUser = this._shiftTradeAcceptNotifyAppUser,
				MaxEarlyPunchInDuration = this._maxEarlyPunchInDuration,
				MaxLatePunchInDuration = this._maxLatePunchInDuration,
				MaxEarlyPunchOutDuration = this._maxEarlyPunchOutDuration,
				MaxLatePunchOutDuration = this._maxLatePunchOutDuration,
				ClampEarlyPunchInToShiftStartTime = this._clampEarlyPunchInToShiftStartTime,
				ClampLatePunchOutToShiftEndTime = this._clampLatePunchOutToShiftEndTime,
				LimitPunchToLocationIPAddress = this._limitPunchToLocationIPAddress,
				LimitPunchToLocationGeoFence = this._limitPunchToLocationGeoFence,
				PunchNotifyAppUser = this._punchNotifyAppUser,
				NotifyEmployeeViaEmail = this._notifyEmployeeViaEmail,
				NotifyEmployeeViaInApp = this._notifyEmployeeViaInApp,
				NotifyEmployeeViaSMS = this._notifyEmployeeViaSMS,
				NotifyAppUserViaEmail = this._notifyAppUserViaEmail,
				NotifyAppUserViaInApp = this._notifyAppUserViaInApp,
				NotifyAppUserViaSMS = this._notifyAppUserViaSMS,
				RecordScheduleUpdates = this._recordScheduleUpdates,
				ScheduleUpdatePeriodLookAhead = this._scheduleUpdatePeriodLookAhead,
				ScheduleUpdatePeriodLookBack = this._scheduleUpdatePeriodLookBack,
				AvailabilityPeriodLookAhead = this._availabilityPeriodLookAhead,
				AvailabilityPeriodLookBack = this._availabilityPeriodLookBack,
				DateCreated = this._dateCreated,
				LastUpdated = this._lastUpdated,
				DBRowVersion = this._dBRowVersion,
				IsDirty = false
			};
		}
		#endregion

		
		#region Public properties.
		/// <summary>
		/// Gets or sets the identifier.
		/// </summary>
		public int ID
		{
			// The setter marks the object dirty only on an actual change. Assigning the current id
			// leaves IsDirty as it was, and nothing here ever clears the flag.
			get { return _id; }
			set { if( _id != value )
				{ 
					_id = value; 
					base.IsDirty = true; 
				}
			}
		}

		/// <summary>
		/// String != compares contents, so assigning an equal string from another source does not
		/// mark the object dirty. Null and empty count as different, so replacing the default empty
		/// string with null does mark it.
		/// </summary>
		public string CompanyCode
		{
			get { return _companyCode; }
			set { if (_companyCode != value)
				{
					_companyCode = value;
					base.IsDirty = true;
				}
			}
		}
		public string CompanyResource
		{
			get { return _companyResource; }
			set { if (_companyResource != value)
				{
					_companyResource = value;
					base.IsDirty = true;
				}
			}
		}
		/// <summary>
		/// Same value comparison as the other string properties. The new value is stored exactly as
		/// given, with no trimming or length check.
		/// </summary>
		public string CompanyPassword
		{
			get { return _companyPassword; }
			set { if (_companyPassword != value)
				{
					_companyPassword = value;
					base.IsDirty = true;
				}
			}
		}
		/// <summary>
		/// Every bool property below follows one pattern: the getter returns the field, and the
		/// setter writes and sets IsDirty only when the value flips. Example: on a fresh object,
		/// setting AllowScheduleView to true leaves IsDirty false, while setting it to false sets
		/// IsDirty true.
		/// </summary>
		public bool AllowScheduleView
		{
			get {return _allowScheduleView;}
			set {if (_allowScheduleView != value)
				{
					_allowScheduleView = value;
					base.IsDirty = true;
				}
			}
		}
		public bool AllowEmployeeDirectoryView
		{
			get { return _allowEmployeeDirectoryView; }
			set { if (_allowEmployeeDirectoryView != value)
				{
					_allowEmployeeDirectoryView = value;
					base.IsDirty = true;
				}
			}
		}
		public bool AllowOpenShiftRequest
		{
			get { return _allowOpenShiftRequest; }
			set { if (_allowOpenShiftRequest != value)
				{
					_allowOpenShiftRequest = value;
					base.IsDirty = true;
				}
			}
		}
		public bool AllowShiftTrade
		{
			get { return _allowShiftTrade; }
			set { if (_allowShiftTrade != value)
				{
					_allowShiftTrade = value;
					base.IsDirty = true;
				}
			}
		}
		public bool AllowTimeOffRequest
		{
			get { return _allowTimeOffRequest; }
			set { if (_allowTimeOffRequest != value)
				{
					_allowTimeOffRequest = value;
					base.IsDirty = true;
				}
			}
		}
		public bool AllowPunchRequest
		{
			get { return _allowPunchRequest; }
			set { if (_allowPunchRequest != value)
				{
					_allowPunchRequest = value;
					base.IsDirty = true;
				}
			}
		}
		public bool AllowTimeCard
		{
			get { return _allowTimeCard; }
			set { if (_allowTimeCard != value)
				{
					_allowTimeCard = value;
					base.IsDirty = true;
				}
			}
		}
		public bool AllowUpdateAvailability
		{
			get { return _allowUpdateAvailability; }
			set { if (_allowUpdateAvailability != value)
				{
					_allowUpdateAvailability = value;
					base.IsDirty = true;
				}
			}
		}
		public bool AllowUpdateEmployee
		{
			get { return _allowUpdateEmployee; }
			set { if (_allowUpdateEmployee != value)
				{
					_allowUpdateEmployee = value;
					base.IsDirty = true;
				}
			}
		}
		public bool AllowChangePassword
		{
			get { return _allowChangePassword; }
			set { if (_allowChangePassword != value)
				{
					_allowChangePassword = value;
					base.IsDirty = true;
				}
			}
		}
		/// <summary>
		/// Defaults to false, so on a fresh instance only assigning true marks the object dirty.
		/// </summary>
		public bool AllowSeeShiftNotes
		{
			get { return _allowSeeShiftNotes; }
			set { if (_allowSeeShiftNotes != value)
				{
					_allowSeeShiftNotes = value;
					base.IsDirty = true;
				}
			}
		}
		public bool AllowSeeShiftAssignmentNotes
		{
			get { return _allowSeeShiftAssignmentNotes; }
			set { if (_allowSeeShiftAssignmentNotes != value)
				{
					_allowSeeShiftAssignmentNotes = value;
					base.IsDirty = true;
				}
			}
		}
		public bool AllowSeeTimeOffScheduleNotes
		{
			get { return _allowSeeTimeOffScheduleNotes; }
			set { if (_allowSeeTimeOffScheduleNotes != value)
				{
					_allowSeeTimeOffScheduleNotes = value;
					base.IsDirty = true;
				}
			}
		}
		public bool AllowSeeTimeOffRequestNotes
		{
			get { return _allowSeeTimeOffRequestNotes; }
			set { if (_allowSeeTimeOffRequestNotes != value)
				{
					_allowSeeTimeOffRequestNotes = value;
					base.IsDirty = true;
				}
			}
		}
		/// <summary>
		/// The int properties use the same change check. Out-of-range or negative values are
		/// accepted and stored unchanged.
		/// </summary>
		public int ScheduleViewPeriodLookAhead
		{
			get { return _scheduleViewPeriodLookAhead; }
			set { if (_scheduleViewPeriodLookAhead != value)
				{
					_scheduleViewPeriodLookAhead = value;
					base.IsDirty = true;
				}
			}
		}
		public int ScheduleViewPeriodLookBack
		{
			get { return _scheduleViewPeriodLookBack; }
			set { if (_scheduleViewPeriodLookBack != value)
				{
					_scheduleViewPeriodLookBack = value;
					base.IsDirty = true;
				}
			}
		}
		/// <summary>
		/// Accepts any int, including negatives and values above the low 16 bits. The whole value
		/// is compared, so changing any single bit marks the object dirty.
		/// </summary>
		public int ScheduleViewCoworkerMask
		{
			get { return _scheduleViewCoworkerMask; }
			set { if (_scheduleViewCoworkerMask != value)
				{
					_scheduleViewCoworkerMask = value;
					base.IsDirty = true;
				}
			}
		}
		public int ShiftAssignmentViewCoworkerMask
		{
			get { return _shiftAssignmentViewCoworkerMask; }
			set { if (_shiftAssignmentViewCoworkerMask != value)
				{
					_shiftAssignmentViewCoworkerMask = value;
					base.IsDirty = true;
				}
			}
		}
		public int TimeOffScheduleViewCoworkerMask
		{
			get { return _timeOffScheduleViewCoworkerMask; }
			set { if (_timeOffScheduleViewCoworkerMask != value)
				{
					_timeOffScheduleViewCoworkerMask = value;
					base.IsDirty = true;
				}
			}
		}
		public int TimeOffRequestViewCoworkerMask
		{
			get { return _timeOffRequestViewCoworkerMask; }
			set { if (_timeOffRequestViewCoworkerMask != value)
				{
					_timeOffRequestViewCoworkerMask = value;
					base.IsDirty = true;
				}
			}
		}
		/// <summary>
		/// Defaults to 12, the largest look-ahead default here. Assigning 12 on a fresh object
		/// leaves it clean.
		/// </summary>
		public int TimeOffRequestPeriodLookAhead
		{
			get { return _timeOffRequestPeriodLookAhead; }
			set
			{
				if (_timeOffRequestPeriodLookAhead != value)
				{
					_timeOffRequestPeriodLookAhead = value;
					base.IsDirty = true;
				}
			}
		}
		public int TimeOffRequestPeriodLookBack
		{
			get { return _timeOffRequestPeriodLookBack; }
			set
			{
				if (_timeOffRequestPeriodLookBack != value)
				{
					_timeOffRequestPeriodLookBack = value;
					base.IsDirty = true;
				}
			}
		}
		public bool TimeOffRequestNotifyAppUser
		{
			get { return _timeOffRequestNotifyAppUser; }
			set
			{
				if (_timeOffRequestNotifyAppUser != value)
				{
					_timeOffRequestNotifyAppUser = value;
					base.IsDirty = true;
				}
			}
		}
		/// <summary>
		/// The open shift window defaults to 2 ahead and 1 back, the same as the schedule view and
		/// shift trade windows.
		/// </summary>
		public int OpenShiftRequestPeriodLookAhead
		{
			get { return _openShiftRequestPeriodLookAhead; }
			set
			{
				if (_openShiftRequestPeriodLookAhead != value)
				{
					_openShiftRequestPeriodLookAhead = value;
					base.IsDirty = true;
				}
			}
		}
		public int OpenShiftRequestPeriodLookBack
		{
			get { return _openShiftRequestPeriodLookBack; }
			set
			{
				if (_openShiftRequestPeriodLookBack != value)
				{
					_openShiftRequestPeriodLookBack = value;
					base.IsDirty = true;
				}
			}
		}
		/// <summary>
		/// Defaults to false, like OpenShiftBidNotifyAppUser, while OpenShiftNotifyEmployee
		/// defaults to true.
		/// </summary>
		public bool OpenShiftAutomaticApproval
		{
			get { return _openShiftAutomaticApproval; }
			set
			{
				if (_openShiftAutomaticApproval != value)
				{
					_openShiftAutomaticApproval = value;
					base.IsDirty = true;
				}
			}
		}
		public bool OpenShiftBidNotifyAppUser
		{
			get { return _openShiftBidNotifyAppUser; }
			set
			{
				if (_openShiftBidNotifyAppUser != value)
				{
					_openShiftBidNotifyAppUser = value;
					base.IsDirty = true;
				}
			}
		}
		public bool OpenShiftNotifyEmployee
		{
			get { return _openShiftNotifyEmployee; }
			set
			{
				if (_openShiftNotifyEmployee != value)
				{
					_openShiftNotifyEmployee = value;
					base.IsDirty = true;
				}
			}
		}
		public int ShiftTradePeriodLookAhead
		{
			get { return _shiftTradePeriodLookAhead; }
			set
			{
				if (_shiftTradePeriodLookAhead != value)
				{
					_shiftTradePeriodLookAhead = value;
					base.IsDirty = true;
				}
			}
		}
		public int ShiftTradePeriodLookBack
		{
			get { return _shiftTradePeriodLookBack; }
			set
			{
				if (_shiftTradePeriodLookBack != value)
				{
					_shiftTradePeriodLookBack = value;
					base.IsDirty = true;
				}
			}
		}
		/// <summary>
		/// Defaults to 480. The stored value is not compared against the shift trade look-ahead or
		/// look-back here.
		/// </summary>
		public int MinShiftTradeExpirationDuration
		{
			get { return _minShiftTradeExpirationDuration; }
			set
			{
				if (_minShiftTradeExpirationDuration != value)
				{
					_minShiftTradeExpirationDuration = value;
					base.IsDirty = true;
				}
			}
		}
		public bool ShiftTradeRequireApproval
		{
			get { return _shiftTradeRequireApproval; }
			set
			{
				if (_shiftTradeRequireApproval != value)
				{
					_shiftTradeRequireApproval = value;
					base.IsDirty = true;
				}
			}
		}
		/// <summary>
		/// Starts at 0 with no bits set. Setting any nonzero value marks the object dirty.
		/// </summary>
		public int ShiftTradeQualifiedCoworkerMask
		{
			get { return _shiftTradeQualifiedCoworkerMask; }
			set
			{
				if (_shiftTradeQualifiedCoworkerMask != value)
				{
					_shiftTradeQualifiedCoworkerMask = value;
					base.IsDirty = true;
				}
			}
		}
		public bool ShiftTradeAcceptNotifyAppUser
		{
			get { return _shiftTradeAcceptNotifyAppUser; }
			set
			{
				if (_shiftTradeAcceptNotifyAppUser != value)
				{
					_shiftTradeAcceptNotifyAppUser = value;
					base.IsDirty = true;
				}
			}
		}
		/// <summary>
		/// Defaults to 60, the smallest of the four punch limits. It is independent of
		/// MaxLatePunchInDuration.
		/// </summary>
		public int MaxEarlyPunchInDuration
		{
			get { return _maxEarlyPunchInDuration; }
			set
			{
				if (_maxEarlyPunchInDuration != value)
				{
					_maxEarlyPunchInDuration = value;
					base.IsDirty = true;
				}
			}
		}
		public int MaxLatePunchInDuration
		{
			get { return _maxLatePunchInDuration; }
			set
			{
				if (_maxLatePunchInDuration != value)
				{
					_maxLatePunchInDuration = value;
					base.IsDirty = true;
				}
			}
		}
		public int MaxEarlyPunchOutDuration
		{
			get { return _maxEarlyPunchOutDuration; }
			set
			{
				if (_maxEarlyPunchOutDuration != value)
				{
					_maxEarlyPunchOutDuration = value;
					base.IsDirty = true;
				}
			}
		}
		public int MaxLatePunchOutDuration
		{
			get { return _maxLatePunchOutDuration; }
			set
			{
				if (_maxLatePunchOutDuration != value)
				{
					_maxLatePunchOutDuration = value;
					base.IsDirty = true;
				}
			}
		}
		/// <summary>
		/// The two clamp flags are plain stored booleans; no punch times are adjusted inside this
		/// class.
		/// </summary>
		public bool ClampEarlyPunchInToShiftStartTime
		{
			get { return _clampEarlyPunchInToShiftStartTime; }
			set
			{
				if (_clampEarlyPunchInToShiftStartTime != value)
				{
					_clampEarlyPunchInToShiftStartTime = value;
					base.IsDirty = true;
				}
			}
		}
		public bool ClampLatePunchOutToShiftEndTime
		{
			get { return _clampLatePunchOutToShiftEndTime; }
			set
			{
				if (_clampLatePunchOutToShiftEndTime != value)
				{
					_clampLatePunchOutToShiftEndTime = value;
					base.IsDirty = true;
				}
			}
		}
		/// <summary>
		/// Both location limits default to false and can be true at the same time. Neither setter
		/// checks the other.
		/// </summary>
		public bool LimitPunchToLocationIPAddress
		{
			get { return _limitPunchToLocationIPAddress; }
			set
			{
				if (_limitPunchToLocationIPAddress != value)
				{
					_limitPunchToLocationIPAddress = value;
					base.IsDirty = true;
				}
			}
		}
		public bool LimitPunchToLocationGeoFence
		{
			get { return _limitPunchToLocationGeoFence; }
			set
			{
				if (_limitPunchToLocationGeoFence != value)
				{
					_limitPunchToLocationGeoFence = value;
					base.IsDirty = true;
				}
			}
		}
		public bool PunchNotifyAppUser
		{
			get { return _punchNotifyAppUser; }
			set
			{
				if (_punchNotifyAppUser != value)
				{
					_punchNotifyAppUser = value;
					base.IsDirty = true;
				}
			}
		}
		/// <summary>
		/// The notification channel flags are independent. Turning all three employee channels off
		/// is accepted without complaint.
		/// </summary>
		public bool NotifyEmployeeViaEmail
		{
			get { return _notifyEmployeeViaEmail; }
			set
			{
				if (_notifyEmployeeViaEmail != value)
				{
					_notifyEmployeeViaEmail = value;
					base.IsDirty = true;
				}
			}
		}
		public bool NotifyEmployeeViaInApp
		{
			get { return _notifyEmployeeViaInApp; }
			set
			{
				if (_notifyEmployeeViaInApp != value)
				{
					_notifyEmployeeViaInApp = value;
					base.IsDirty = true;
				}
			}
		}
		public bool NotifyEmployeeViaSMS
		{
			get { return _notifyEmployeeViaSMS; }
			set
			{
				if (_notifyEmployeeViaSMS != value)
				{
					_notifyEmployeeViaSMS = value;
					base.IsDirty = true;
				}
			}
		}
		public bool NotifyAppUserViaEmail
		{
			get { return _notifyAppUserViaEmail; }
			set
			{
				if (_notifyAppUserViaEmail != value)
				{
					_notifyAppUserViaEmail = value;
					base.IsDirty = true;
				}
			}
		}
		public bool NotifyAppUserViaInApp
		{
			get { return _notifyAppUserViaInApp; }
			set
			{
				if (_notifyAppUserViaInApp != value)
				{
					_notifyAppUserViaInApp = value;
					base.IsDirty = true;
				}
			}
		}
		public bool NotifyAppUserViaSMS
		{
			get { return _notifyAppUserViaSMS; }
			set
			{
				if (_notifyAppUserViaSMS != value)
				{
					_notifyAppUserViaSMS = value;
					base.IsDirty = true;
				}
			}
		}
		/// <summary>
		/// Defaults to true, while its look-ahead and look-back both default to 0.
		/// </summary>
		public bool RecordScheduleUpdates
		{
			get { return _recordScheduleUpdates; }
			set
			{
				if (_recordScheduleUpdates != value)
				{
					_recordScheduleUpdates = value;
					base.IsDirty = true;
				}
			}
		}
		/// <summary>
		/// Setting this to 0 on a fresh object causes no change, since the default is already 0.
		/// </summary>
		public int ScheduleUpdatePeriodLookAhead
		{
			get { return _scheduleUpdatePeriodLookAhead; }
			set
			{
				if (_scheduleUpdatePeriodLookAhead != value)
				{
					_scheduleUpdatePeriodLookAhead = value;
					base.IsDirty = true;
				}
			}
		}
		public int ScheduleUpdatePeriodLookBack
		{
			get { return _scheduleUpdatePeriodLookBack; }
			set
			{
				if (_scheduleUpdatePeriodLookBack != value)
				{
					_scheduleUpdatePeriodLookBack = value;
					base.IsDirty = true;
				}
			}
		}
		/// <summary>
		/// Defaults to 2 ahead and 0 back, the only window besides schedule updates with a zero
		/// default.
		/// </summary>
		public int AvailabilityPeriodLookAhead
		{
			get { return _availabilityPeriodLookAhead; }
			set
			{
				if (_availabilityPeriodLookAhead != value)
				{
					_availabilityPeriodLookAhead = value;
					base.IsDirty = true;
				}
			}
		}
		public int AvailabilityPeriodLookBack
		{
			get { return _availabilityPeriodLookBack; }
			set
			{
				if (_availabilityPeriodLookBack != value)
				{
					_availabilityPeriodLookBack = value;
					base.IsDirty = true;
				}
			}
		}
		/// <summary>
		/// DateTime equality compares ticks only, so assigning the same instant with a different
		/// Kind does not mark the object dirty.
		/// </summary>
		public DateTime DateCreated
		{
			get { return _dateCreated; }
			set { if( _dateCreated != value )
				{ 
					_dateCreated = value; 
					base.IsDirty = true; 
				}
			}
		}

		/// <summary>
		/// This property only stores what it is given. Nothing here refreshes it when other
		/// properties change.
		/// </summary>
		public DateTime LastUpdated
		{
			get { return _lastUpdated; }
			set
			{
				if (_lastUpdated != value)
				{
					_lastUpdated = value;
					base.IsDirty = true;
				}
			}
		}

		/// <summary>
		/// The != check on arrays compares references, not contents. A new array with identical
		/// bytes still marks the object dirty, while changing bytes inside the stored array does
		/// not.
		/// </summary>
		public byte[] DBRowVersion
		{
			get { return _dBRowVersion; }
			set { if( _dBRowVersion != value )
				{ 
					_dBRowVersion = value; 
					base.IsDirty = true; 
				}
			}
		}

		/// <summary>
		/// Gets indicator for the current dirty flag of this object.
		/// </summary>
		public override bool IsDirty
		{
			get 
			{
				// Returns the base flag unchanged, so the object is dirty exactly when a setter
				// has raised the flag since it was last cleared.
				bool retVal = base.IsDirty;
				return retVal;
			}
		}
		#endregion


		#region Overridden methods.
		/// <summary>
		/// Returns a string representation of this object.
		/// </summary>
		public override string ToString()
		{
			string retVal = string.Empty;
			return retVal;
		}
		#endregion
	}
	#endregion

}
