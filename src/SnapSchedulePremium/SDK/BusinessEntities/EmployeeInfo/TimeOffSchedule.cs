/*
 * Holds one employee's time off on a date as a start time plus a length in minutes, with change
 * tracking through the base entity's IsDirty flag. Each property setter raises IsDirty only when
 * the value really changes, and the constructors clear the flag last so a newly built or loaded
 * object starts clean. EndTime is not stored: it is derived from startTime and duration, and
 * setting it rewrites Duration, so StartTime must be set before EndTime. IsAllDay and
 * EffectiveDuration read that same pair, and IsDirty also reports dirty owned Employee and
 * TimeOffReason objects.
 */
namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.EmployeeInfo
{
	using System;
	using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;

	#region Class TimeOffSchedule

	/// <summary>
	/// This is a Business Entity for TimeOffSchedule.
	/// </summary>
	[Serializable()]
	public class TimeOffSchedule : BaseEntity
	{
		private int id = 0;
		private Employee employee = null;
		private DateTime date = DateTime.Today;
		private TimeSpan startTime = TimeSpan.Zero;
		private TimeOffReason timeOffReason = null;
		/// <summary>
		/// Length of the time off in minutes; EndTime is derived from it, so 1440 from a midnight
		/// start means a full day.
		/// </summary>
		private int duration = 0;
		private string notes = string.Empty;
		private DateTime dateCreated = DateTime.Now;
		private DateTime lastUpdated = DateTime.Now;
		private byte[] dBRowVersion = null;

		/// <summary>
		/// All-day means exactly midnight to the next midnight: a start of zero and an end of 24
		/// hours, which is a duration of 1440 minutes.
		/// </summary>
		private static readonly TimeSpan AllDayStartTime = new TimeSpan(0, 0, 0);
		private static readonly TimeSpan AllDayEndTime = new TimeSpan(24, 0, 0);

		/// <summary>
		/// Times used when IsAllDay is switched off: 08:00 to 17:00, a duration of 540 minutes.
		/// </summary>
		public static readonly TimeSpan DefaultStartTime = new TimeSpan(8, 0, 0);
		public static readonly TimeSpan DefaultEndTime = new TimeSpan(17, 0, 0);

		protected override void SetDefaults()
		{
			// StartTime goes first because the EndTime setter measures from the current start
			// time; with start zero, the 24-hour end yields Duration 1440.
			this.StartTime = TimeOffSchedule.AllDayStartTime;
			this.EndTime = TimeOffSchedule.AllDayEndTime;
		}

		#region Constructors

		/// <summary>
		/// Constructor that assigns default values for TimeOffSchedule object.
		/// </summary>
		public TimeOffSchedule() : base()
		{
			this.id = 0;
			this.employee = new Employee();
			this.date = DateTime.Today;
			this.startTime = TimeSpan.Zero;
			this.timeOffReason = new TimeOffReason();
			this.duration = 0;
			this.notes = string.Empty;
			this.dateCreated = DateTime.Now;
			this.lastUpdated = DateTime.Now;
			this.dBRowVersion = null;

			// Call this to setup the defaults.
			this.SetDefaults();

			// Initially, object is not dirty
			this.IsDirty = false;
		}

		/// <summary>
		/// Constructor to assign minimum necessary fields.
		/// </summary>
		public TimeOffSchedule(Employee employee, TimeOffReason timeOffReason)
		{
			this.id = 0;
			// The given objects are stored as passed, with no null check; SetDefaults then makes
			// the entry all day.
			this.employee = employee;
			this.date = DateTime.Today;
			this.startTime = TimeSpan.Zero;
			this.timeOffReason = timeOffReason;
			this.duration = 0;
			this.notes = string.Empty;
			this.dateCreated = DateTime.Now;
			this.lastUpdated = DateTime.Now;
			this.dBRowVersion = null;
			this.SetDefaults();
			this.IsDirty = false;
		}

		/// <summary>
		/// Constructor to assign Primary Key.
		/// </summary>
		public TimeOffSchedule(int id) : this()
		{
			this.id = id;

			// Object just loaded with key.  Initially, object is not dirty
			this.IsDirty = false;
		}

		/// <summary>
		/// Constructor used when all properties are to be initialized.
		/// </summary>
		public TimeOffSchedule(int id, Employee employee, DateTime date, TimeSpan startTime, TimeOffReason timeOffReason, int duration, string notes, DateTime dateCreated, DateTime lastUpdated, byte[] dBRowVersion) : this()
		{
			// this() has already run SetDefaults; the fields are now written directly, bypassing
			// the setters, so no dirty flag is raised and startTime and duration are kept exactly
			// as given.
			this.id = id;
			this.employee = employee;
			this.date = date;
			this.startTime = startTime;
			this.timeOffReason = timeOffReason;
			this.duration = duration;
			this.notes = notes;
			this.dateCreated = dateCreated;
			this.lastUpdated = lastUpdated;
			this.dBRowVersion = dBRowVersion;
					
			// Object just loaded with all values.  Initially, object is not dirty
			this.IsDirty = false;
		}
		
		#endregion // Constructors

		/// <summary>
		/// Deep Copy of TimeOffSchedule object.
		/// </summary>
		public TimeOffSchedule Clone()
		{
			// Needs non-null employee and timeOffReason, since Clone is called on each; the
			// initializer replaces the constructor's shared references with those clones, while
			// the byte array stays shared with the original. IsDirty = false must stay last
			// because the setters before it may raise the flag.
			return new TimeOffSchedule(employee, timeOffReason)
			{
				ID = this.id,
				Employee = this.employee.Clone(),
				Date = this.date,
				StartTime = this.startTime,
				TimeOffReason = this.timeOffReason.Clone(),
				Duration = this.duration,
				Notes = this.notes,
				DateCreated = this.dateCreated,
				LastUpdated = this.lastUpdated,
				DBRowVersion = this.dBRowVersion,
				IsDirty = false
			};
		}
		
		/// <summary>
		/// Copy as New TimeOffSchedule object.
		/// </summary>
		public TimeOffSchedule CopyNew()
		{
			TimeOffSchedule copy = this.Clone();
			// Zeroing the key makes the copy look unsaved; it also marks the copy dirty, so the
			// flag is cleared again below.
			copy.ID = 0;
			copy.IsDirty = false;
			return copy;
		}
		
		#region Public Properties

		/// <summary>
		/// Primary Key
		/// </summary>
		public int ID
		{
			get { return this.id; }
			set { if (this.id != value) { this.id = value; this.IsDirty = true; } }
		}
		
		public Employee Employee
		{
			get { return this.employee; }
			set { if (this.employee != value) { this.employee = value; this.IsDirty = true; } }
		}
		
		public DateTime Date
		{
			get { return this.date; }
			set { if (this.date != value) { this.date = value; this.IsDirty = true; } }
		}
		
		public TimeSpan StartTime
		{
			get { return this.startTime; }
			set { if (this.startTime != value) { this.startTime = value; this.IsDirty = true; } }
		}
		
		public TimeSpan EndTime
		{
			get { return this.startTime.Add(new TimeSpan(0, this.duration, 0)); }
			set
			{
				// An end earlier than the start counts as the next day: start 22:00 and end 06:00
				// give -960 + 1440 = 480 minutes, and the getter then returns 1.06:00 rather than
				// 06:00.
				if (value >= startTime)
				{
					this.Duration = (int)value.Subtract(this.startTime).TotalMinutes;
				}
				else
				{
					this.Duration = (int)value.Subtract(this.startTime).TotalMinutes + 1440;
				}
			}
		}
		
		public TimeOffReason TimeOffReason
		{
			get { return this.timeOffReason; }
			set { if (this.timeOffReason != value) { this.timeOffReason = value; this.IsDirty = true; } }
		}
		
		public int Duration
		{
			get { return this.duration; }
			set { if (this.duration != value) { this.duration = value; this.IsDirty = true; } }
		}
		
		public string Notes
		{
			get { return this.notes; }
			set { if (this.notes != value) { this.notes = value; this.IsDirty = true; } }
		}

		public DateTime DateCreated
		{
			get { return this.dateCreated; }
			set { if (this.dateCreated != value) { this.dateCreated = value; this.IsDirty = true; } }
		}

		public DateTime LastUpdated
		{
			get { return this.lastUpdated; }
			set { if (this.lastUpdated != value) { this.lastUpdated = value; this.IsDirty = true; } }
		}

		public byte[] DBRowVersion
		{
			get { return this.dBRowVersion; }
			set { if (this.dBRowVersion != value) { this.dBRowVersion = value; this.IsDirty = true; } }
		}

		public bool IsAllDay
		{
			get { return this.startTime == TimeOffSchedule.AllDayStartTime && this.EndTime == TimeOffSchedule.AllDayEndTime; }
			set 
			{
				// Nothing happens when the entry is already in the requested state, so setting
				// false on a non-all-day entry keeps its custom times.
				if (this.IsAllDay != value)
				{
					if (value)
					{
						this.StartTime = TimeOffSchedule.AllDayStartTime;
						this.EndTime = TimeOffSchedule.AllDayEndTime;
					}
					else
					{
						this.StartTime = TimeOffSchedule.DefaultStartTime;
						this.EndTime = TimeOffSchedule.DefaultEndTime;
					}
				}
			}
		}

		public int EffectiveDuration
		{
			get
			{
				// All-day entries take their length from the reason's AllDayDuration instead of
				// the 1440 minutes stored in duration.
				if (IsAllDay)
				{
					return this.timeOffReason.AllDayDuration;
				}

				return this.duration;
			}
		}
		/// <summary>
		/// Additional version of getter for our own use
		/// </summary>
		public override bool IsDirty
		{
			get
			{
				// Dirty if object or any owned objects are dirty...
				bool dirty = base.IsDirty;
				
				// A null owned object counts as clean.
				dirty = dirty || (this.employee != null && this.employee.IsDirty);
				dirty = dirty || (this.timeOffReason != null && this.timeOffReason.IsDirty);

				return dirty;
			}
		}

		#endregion // Public Properties
		
		#region Override methods

		/// <summary>
		/// Override to give nice string representation.
		/// Useful for showing this object in a list box.
		/// </summary>
		public override string ToString()
		{
			string txt = string.Empty;

			// A null employee formats as an empty string, so the text then starts with the comma.
			txt += String.Format("{0}", this.employee);
			txt += String.Format(", {0}", this.date.ToShortDateString());
			return txt;
		}
		
		#endregion // Override methods
	}
	
	#endregion // TimeOffSchedule
}
