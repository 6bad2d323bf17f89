/*
 * Holds one business's scheduling settings (contact and overtime policy objects, week start days,
 * a visible-day bit mask, rest minimum, notes color, validation options, row version and
 * non-working days) with change tracking. Each property setter marks the entity dirty only when
 * the value differs, and the IsDirty getter also ORs in the contact and overtime policy objects'
 * own flags. Clone duplicates the same record, while CopyNew prepares a new one with ID 0. The
 * calendar helpers combine the visible-day mask with the non-working-day list, and the work period
 * dates come from the overtime pay policy, which must be loaded first.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using TORSATRA.Framework;
using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.BusinessInfo
{
	public class BusinessInformation : BaseEntity
	{
		#region	constructors

		/// <summary>
		/// Day fields are stored one-based, so Sunday (DayOfWeek 0) is kept as 1, and mask 0xFF
		/// sets bits 0 through 7, making every weekday visible. The dirty flag is cleared last so
		/// that construction, including SetDefaults, leaves the entity clean.
		/// </summary>
		public BusinessInformation()
		{
			this.id							= 0;

			this.name						= String.Empty;
			this.contactInfo				= new ContactInfo();
			this.overtimePayPolicy			= new OvertimePayPolicy();
			this.federalTaxIDNumber			= String.Empty;
			this.workWeekStartDay			= (int) DayOfWeek.Sunday + 1;
			this.calendarWeekStartDay		= (int) DayOfWeek.Sunday + 1;
			this.visibleDayMask				= 0xFF;
			this.minimumRestDuration		= 0;
			this.notesColorValue			= 0;
			this.shiftRequirementSkillCalculationMethodValue
											= 0;
			this.scheduleValidationOptions	= new ScheduleValidationOptions();

			this.dateCreated				= DateTime.Now;
			this.lastUpdated				= DateTime.Now;
			this.dBRowVersion				= null;

			this.nonWorkingDays				= new List<NonWorkingDay>();

			SetDefaults();

			IsDirty = false;
		}

		/// <summary>
		/// Takes the given contact and overtime policy objects as they are, without copying; Clone
		/// and CopyNew use it and then replace both.
		/// </summary>
		public BusinessInformation
		(
			ContactInfo			contactInfo,
			OvertimePayPolicy	overtimePayPolicy
		)
		{
			this.id							= 0;

			this.name						= String.Empty;
			this.contactInfo				= contactInfo;
			this.overtimePayPolicy			= overtimePayPolicy;
			this.federalTaxIDNumber			= String.Empty;
			this.workWeekStartDay			= (int) DayOfWeek.Sunday + 1;
			this.calendarWeekStartDay		= (int) DayOfWeek.Sunday + 1;
			this.visibleDayMask				= 0xFF;
			this.minimumRestDuration		= 0;
			this.notesColorValue			= 0;
			this.shiftRequirementSkillCalculationMethodValue
											= 0;
			this.scheduleValidationOptions	= new ScheduleValidationOptions();

			this.dateCreated				= DateTime.Now;
			this.lastUpdated				= DateTime.Now;
			this.dBRowVersion				= null;

			this.nonWorkingDays				= new List<NonWorkingDay>();

			SetDefaults();

			IsDirty = false;
		}

		/// <summary>
		/// Sets the field directly rather than through ID, so no change is recorded.
		/// </summary>
		public BusinessInformation(int id) : this()
		{
			this.id = id;
			IsDirty = false;
		}

		/// <summary>
		/// this() first supplies defaults and an empty non-working-day list, then every field is
		/// overwritten directly, bypassing the setters, so the result starts clean. Non-working
		/// days are not among the arguments and stay empty here.
		/// </summary>
		public BusinessInformation
		(
			int					id,
			string				name,
			ContactInfo			contactInfo,
			OvertimePayPolicy	overtimePayPolicy,
			string				federalTaxIDNumber,
			int					workWeekStartDay,
			int					calendarWeekStartDay,
			int					visibleDayMask,
			int					minimumRestDuration,
			int					notesColorValue,
			int					shiftRequirementSkillCalculationMethodValue,
			ScheduleValidationOptions		scheduleValidationOptions,
			DateTime			dateCreated,
			DateTime			lastUpdated,
			byte[]				dBRowVersion
		) : this()
		{
			this.id							= id;
			this.name						= name;
			this.contactInfo				= contactInfo;
			this.overtimePayPolicy			= overtimePayPolicy;
			this.federalTaxIDNumber			= federalTaxIDNumber;
			this.workWeekStartDay			= workWeekStartDay;
			this.calendarWeekStartDay		= calendarWeekStartDay;
			this.visibleDayMask				= visibleDayMask;
			this.minimumRestDuration		= minimumRestDuration;
			this.notesColorValue			= notesColorValue;
			this.shiftRequirementSkillCalculationMethodValue = shiftRequirementSkillCalculationMethodValue;
			this.scheduleValidationOptions	= scheduleValidationOptions;
			this.dateCreated				= dateCreated;
			this.lastUpdated				= lastUpdated;
			this.dBRowVersion				= dBRowVersion;

			IsDirty = false;
		}

		#endregion

		#region	ICloneable

		/// <summary>
		/// Deep-copies the contact info, overtime policy, validation options and every non-working
		/// day through their Clone methods and keeps the same ID. DBRowVersion is a byte array, so
		/// the copy shares the same array. The setters mark the copy dirty, so the flag is reset at
		/// the end.
		/// </summary>
		public	BusinessInformation		Clone()
		{
			BusinessInformation		clone = new BusinessInformation
			(
				this.contactInfo,
				this.overtimePayPolicy
			);

			clone.ID						= this.id;
			clone.Name						= this.name;
			clone.ContactInfo				= this.contactInfo.Clone();
			clone.OvertimePayPolicy			= this.overtimePayPolicy.Clone();
			clone.FederalTaxIDNumber		= this.federalTaxIDNumber;
			clone.WorkWeekStartDay			= this.workWeekStartDay;
			clone.CalendarWeekStartDay		= this.calendarWeekStartDay;
			clone.VisibleDayMask			= this.visibleDayMask;
			clone.MinimumRestDuration		= this.minimumRestDuration;
			clone.NotesColorValue			= this.notesColorValue;
			clone.ShiftRequirementSkillCalculationMethodValue	= this.shiftRequirementSkillCalculationMethodValue;
			clone.ScheduleValidationOptions	= this.scheduleValidationOptions.Clone();
			clone.DateCreated				= this.dateCreated;
			clone.LastUpdated				= this.lastUpdated;
			clone.DBRowVersion				= this.dBRowVersion;

			clone.NonWorkingDays.Clear();
			foreach (NonWorkingDay nonWorking in NonWorkingDays)
			{
				clone.NonWorkingDays.Add(nonWorking.Clone());
			}

			clone.IsDirty					= false;

			return clone;
		}

		#endregion

		#region	public methods

		/// <summary>
		/// The copy is meant to become a new record: ID is 0, and the contact info and non-working
		/// days go through CopyNew instead of Clone, while the overtime policy and validation
		/// options are still cloned. Dates and DBRowVersion carry over unchanged.
		/// </summary>
		public BusinessInformation CopyNew()
		{
			BusinessInformation		clone = new BusinessInformation
			(
				this.contactInfo,
				this.overtimePayPolicy
			);

			clone.ID						= 0;
			clone.Name						= this.name;
			clone.ContactInfo				= this.contactInfo.CopyNew();
			clone.OvertimePayPolicy			= this.overtimePayPolicy.Clone();
			clone.FederalTaxIDNumber		= this.federalTaxIDNumber;
			clone.WorkWeekStartDay			= this.workWeekStartDay;
			clone.CalendarWeekStartDay		= this.calendarWeekStartDay;
			clone.VisibleDayMask			= this.visibleDayMask;
			clone.MinimumRestDuration		= this.minimumRestDuration;
			clone.NotesColorValue			= this.notesColorValue;
			clone.ShiftRequirementSkillCalculationMethodValue	= this.shiftRequirementSkillCalculationMethodValue;
			clone.ScheduleValidationOptions	= this.scheduleValidationOptions.Clone();
			clone.DateCreated				= this.dateCreated;
			clone.LastUpdated				= this.lastUpdated;
			clone.DBRowVersion				= this.dBRowVersion;

			foreach (NonWorkingDay nonWorking in NonWorkingDays)
			{
				clone.NonWorkingDays.Add(nonWorking.CopyNew());
			}

			clone.IsDirty					= false;

			return clone;
		}

		#endregion

		#region	public properties

		/// <summary>
		/// Every setter below follows one rule: assign and mark dirty only when the new value
		/// differs, so assigning the same value again leaves IsDirty untouched.
		/// </summary>
		public int ID
		{
			get { return this.id; }
			set
			{
				if (this.id != value)
				{
					this.id = value;
					IsDirty = true;
				}
			}
		}

		public string Name
		{
			get { return this.name; }
			set
			{
				if (this.name != value)
				{
					this.name = value;
					IsDirty = true;
				}
			}
		}

		public ContactInfo ContactInfo
		{
			get { return this.contactInfo; }
			set
			{
				if (this.contactInfo != value)
				{
					this.contactInfo = value;
					IsDirty = true;
				}
			}
		}

		public OvertimePayPolicy OvertimePayPolicy
		{
			get { return this.overtimePayPolicy; }
			set
			{
				if (this.overtimePayPolicy != value)
				{
					this.overtimePayPolicy = value;
					IsDirty = true;
				}
			}
		}

		public string FederalTaxIDNumber
		{
			get { return this.federalTaxIDNumber; }
			set
			{
				if (this.federalTaxIDNumber != value)
				{
					this.federalTaxIDNumber = value;
					IsDirty = true;
				}
			}
		}

		public int WorkWeekStartDay
		{
			get { return this.workWeekStartDay; }
			set
			{
				if (this.workWeekStartDay != value)
				{
					this.workWeekStartDay = value;
					IsDirty = true;
				}
			}
		}

		public int CalendarWeekStartDay
		{
			get { return this.calendarWeekStartDay; }
			set
			{
				if (this.calendarWeekStartDay != value)
				{
					this.calendarWeekStartDay = value;
					IsDirty = true;
				}
			}
		}

		public int VisibleDayMask
		{
			get { return this.visibleDayMask; }
			set
			{
				if (this.visibleDayMask != value)
				{
					this.visibleDayMask = value;
					IsDirty = true;
				}
			}
		}

		public int MinimumRestDuration
		{
			get { return this.minimumRestDuration; }
			set
			{
				if (this.minimumRestDuration != value)
				{
					this.minimumRestDuration = value;
					IsDirty = true;
				}
			}
		}

		public int NotesColorValue
		{
			get { return this.notesColorValue; }
			set
			{
				if (this.notesColorValue != value)
				{
					this.notesColorValue = value;
					IsDirty = true;
				}
			}
		}

		public int ShiftRequirementSkillCalculationMethodValue
		{
			get { return this.shiftRequirementSkillCalculationMethodValue; }
			set
			{
				if (this.shiftRequirementSkillCalculationMethodValue != value)
				{
					this.shiftRequirementSkillCalculationMethodValue = value;
					IsDirty = true;
				}
			}
		}

		public ScheduleValidationOptions ScheduleValidationOptions
		{
			get { return this.scheduleValidationOptions; }
			set
			{
				if (this.scheduleValidationOptions != value)
				{
					this.scheduleValidationOptions = value;
					IsDirty = true;
				}
			}
		}

		public DateTime DateCreated
		{
			get { return this.dateCreated; }
			set
			{
				if (this.dateCreated != value)
				{
					this.dateCreated = value;
					IsDirty = true;
				}
			}
		}

		public DateTime LastUpdated
		{
			get { return this.lastUpdated; }
			set
			{
				if (this.lastUpdated != value)
				{
					this.lastUpdated = value;
					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Arrays compare by reference, so a new array holding the same bytes still marks the
		/// entity dirty.
		/// </summary>
		public byte[] DBRowVersion
		{
			get { return this.dBRowVersion; }
			set
			{
				if (this.dBRowVersion != value)
				{
					this.dBRowVersion = value;
					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Getter only: the list is never replaced, and adding or removing entries does not change
		/// IsDirty.
		/// </summary>
		public List<NonWorkingDay> NonWorkingDays
		{
			get{ return this.nonWorkingDays; }
		}

		/// <summary>
		/// Only the getter is overridden, so assignments such as IsDirty = false reach just the
		/// base flag. The entity can still read as dirty when its contact info or overtime policy
		/// reports changes. Null children count as clean, and validation options and non-working
		/// days are not checked.
		/// </summary>
		public override bool IsDirty
		{
			get
			{
				bool	dirty = base.IsDirty;

				dirty	|=	(this.contactInfo != null) &&
							this.contactInfo.IsDirty;

				dirty	|=	(this.overtimePayPolicy != null) &&
							this.overtimePayPolicy.IsDirty;

				return dirty;
			}
		}

		#endregion

		#region	Object

		public override string ToString()
		{
			string retVal = String.Empty;

			retVal += String.Format("{0}", this.name);

			return retVal;
		}

		#endregion

		#region	implementation methods

		/// <summary>
		/// Uses 8 hours per day and rounds to one decimal with Math.Round's default
		/// round-half-to-even: 480 minutes gives 1.0, and 600 gives 1.25, which rounds to 1.2.
		/// </summary>
		public double MinutesToFTE(int minutes)
		{
			return Math.Round(((double)minutes / 60.0 / 8.0), 1);
		}

		#endregion

		#region	implementation properties

		/// <summary>
		/// Converts the one-based stored value back: 1 gives Sunday, 2 Monday, 7 Saturday.
		/// </summary>
		public DayOfWeek WorkWeekStartDayOfWeek
		{
			get { return (DayOfWeek)(this.workWeekStartDay - 1); }
		}

		public DayOfWeek CalendarWeekStartDayOfWeek
		{
			get { return (DayOfWeek)(this.calendarWeekStartDay - 1); }
		}

		#endregion

		#region	public methods

		/// <summary>
		/// Matches by exact DateTime equality, so a date with a time-of-day part won't match a
		/// stored midnight date. Returns the first match, or null when there is none.
		/// </summary>
		public NonWorkingDay FindNonWorkingDay(DateTime date)
		{
			foreach (NonWorkingDay nonWorking in this.nonWorkingDays)
			{
				if (nonWorking.Date == date)
				{
					return nonWorking;
				}
			}

			return null;
		}

		/// <summary>
		/// The bit index is the DayOfWeek value, Sunday 0 through Saturday 6.
		/// </summary>
		public bool IsVisibleDay(DayOfWeek dayOfWeek)
		{
			return MathUtility.TestBit(this.visibleDayMask, (int)dayOfWeek);
		}

		/// <summary>
		/// Works on a local copy and writes it back through VisibleDayMask so the change passes the
		/// dirty check. Setting a bit that is already set leaves the entity clean.
		/// </summary>
		public void SetVisibleDay(DayOfWeek dayOfWeek, bool value)
		{
			int		mask = this.visibleDayMask;

			if (value)
			{
				MathUtility.SetBit(ref mask, (int)dayOfWeek);
			}
			else
			{
				MathUtility.ClearBit(ref mask, (int)dayOfWeek);
			}

			this.VisibleDayMask = mask;
		}

		/// <summary>
		/// A policy with ID 0 counts as not loaded. Otherwise the policy computes the start from
		/// the business's work week start day.
		/// </summary>
		public DateTime GetWorkPeriodStartDate(DateTime date)
		{
			if (this.OvertimePayPolicy.ID == 0)
			{
				ArgumentValidation.Fail("Overtime pay policy data has not been populated.");
			}

			return this.OvertimePayPolicy.GetWorkPeriodStartDate(date, this.WorkWeekStartDayOfWeek);
		}

		/// <summary>
		/// The end is the start plus the period length minus one: a 7-day period starting on a
		/// Sunday ends on the Saturday, at start + 6.
		/// </summary>
		public DateTime GetWorkPeriodEndDate(DateTime date)
		{
			if (this.OvertimePayPolicy.ID == 0)
			{
				ArgumentValidation.Fail("Overtime pay policy data has not been populated.");
			}

			return GetWorkPeriodStartDate(date).AddDays(this.OvertimePayPolicy.GetDaysInWorkPeriod(date) - 1);
		}

		/// <summary>
		/// Each loop step moves date into a neighbouring period: forward to the day after the
		/// current period's end, or backward to the day before its start. The result is the start
		/// of the period reached. An offset of 0 skips the loop, and with 7-day periods an offset
		/// of -1 gives a start 7 days earlier.
		/// </summary>
		public DateTime GetWorkPeriodStartDate(DateTime date, int periodOffset)
		{
			// adjust input date by specified number of periods

			for	(int i = 0; i < Math.Abs(periodOffset); ++i)
			{
				if (periodOffset > 0)
				{
					DateTime	end = GetWorkPeriodEndDate(date);
					date = end.AddDays(1);
				}
				else if (periodOffset < 0)
				{
					date = GetWorkPeriodStartDate(date).AddDays(-1);
				}
			}

			return GetWorkPeriodStartDate(date);
		}

		public DateTime GetWorkPeriodEndDate(DateTime date, int periodOffset)
		{
			// adjust input date by specified number of periods

			for	(int i = 0; i < Math.Abs(periodOffset); ++i)
			{
				if (periodOffset > 0)
				{
					DateTime	end = GetWorkPeriodEndDate(date);
					date = end.AddDays(1);
				}
				else if (periodOffset < 0)
				{
					date = GetWorkPeriodStartDate(date).AddDays(-1);
				}
			}

			return GetWorkPeriodEndDate(date);
		}

		public bool IsVisibleAndWorking(DateTime date)
		{
			bool	isVisible = true;

			isVisible &= IsVisibleDay(date.DayOfWeek);
			isVisible &= FindNonWorkingDay(date) == null;

			return isVisible;
		}

		/// <summary>
		/// Returns startDate itself when it qualifies, otherwise scans forward one day at a time.
		/// The loop has no other exit, so it relies on some later date qualifying.
		/// </summary>
		public DateTime FindFirstVisibleWorkingDate(DateTime startDate)
		{
			bool	found = false;
			DateTime	date = startDate;
			while (found == false)
			{
				if (IsVisibleAndWorking(date))
				{
					found = true;
				}
				else
				{
					date = date.AddDays(1);
				}
			}

			return date;
		}

		public DateTime FindNextVisibleWorkingDate(DateTime startDate)
		{
			return FindNextVisibleWorkingDate(startDate, 1);
		}

		/// <summary>
		/// Snaps to the first qualifying date on or after startDate, then advances count times,
		/// each time stepping one day past the current date before searching. With Saturday and
		/// Sunday hidden, a Friday start with count 1 gives the next Monday. A count of 0 or less
		/// returns the snapped date, which may equal startDate.
		/// </summary>
		public DateTime FindNextVisibleWorkingDate(DateTime startDate, int count)
		{
			DateTime	date = FindFirstVisibleWorkingDate(startDate);

			// start by pushing ahead 1 day - this insures that the next date returned won't be == to the startDate even if
			// the startDate itself is a visible working day

			for (int i = 0; i < count; ++i)
			{
				date = date.AddDays(1);
				date = FindFirstVisibleWorkingDate(date);
			}

			return date;
		}

		/// <summary>
		/// Both ends are included; when endDate is before startDate the loop never runs and the
		/// count is 0.
		/// </summary>
		public int CountVisibleWorkingDates(DateTime startDate, DateTime endDate)
		{
			int		count = 0;
			for (DateTime date = startDate; date <= endDate; date = date.AddDays(1))
			{
				if (IsVisibleAndWorking(date))
				{
					count++;
				}
			}

			return count;
		}

		#endregion

		#region	implementation properties

		/// <summary>
		/// The color is stored as its packed ARGB integer, so the default 0 reads back as fully
		/// transparent black. The setter goes through NotesColorValue so the change is tracked.
		/// </summary>
		public System.Drawing.Color NotesColor
		{
			get	{ return Color.FromArgb(this.notesColorValue); }
			set	{ this.NotesColorValue = value.ToArgb(); }
		}

		#endregion

		#region	instance data

		int								id;

		string							name = String.Empty;
		ContactInfo						contactInfo;
		OvertimePayPolicy				overtimePayPolicy;

		string							federalTaxIDNumber = String.Empty;

		int								workWeekStartDay = (int) DayOfWeek.Sunday + 1;
		int								calendarWeekStartDay = (int) DayOfWeek.Sunday + 1;
		int								visibleDayMask = 0xFF;

		int								minimumRestDuration;	// in minutes

		int								notesColorValue;

		int								shiftRequirementSkillCalculationMethodValue;
		ScheduleValidationOptions		scheduleValidationOptions;

		DateTime						dateCreated = DateTime.Now;
		DateTime						lastUpdated = DateTime.Now;
		byte[]							dBRowVersion;

		List<NonWorkingDay>				nonWorkingDays;

		#endregion
	}
}
