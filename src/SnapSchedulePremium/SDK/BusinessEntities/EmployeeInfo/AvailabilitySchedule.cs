#region Namespace & Using Directives
using System;
using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;

#endregion
#if !COMPACTFRAMEWORK

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.EmployeeInfo
{
	/// <summary>
	/// One availability entry of an employee. A weekly entry has no ExceptionDate (Sql.NullDate)
	/// and applies to the weekday held in DayValue (the System.DayOfWeek value, Sunday = 0). An
	/// exception entry has an ExceptionDate and applies to that date only. The entry means
	/// "available" when both times are set and EndTime is after StartTime; null times
	/// (Sql.NullTime) mean "not available". EndTime may pass 24 hours to run into the next day.
	/// </summary>
	public class AvailabilitySchedule : TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base.BaseEntity
	{
		#region Fields (9)

		private int id;
		private int employeeID;
		private DateTime exceptionDate = Sql.NullDate;
		private int dayValue;
		private TimeSpan startTime = TimeSpan.Zero;
		private TimeSpan endTime = AllDayEndTime;
		private DateTime dateCreated = DateTime.Now;
		private DateTime lastUpdated = DateTime.Now;
		private byte[] dBRowVersion;

		/// <summary>
		/// A default entry covers the whole day, 0:00 to 24:00.
		/// </summary>
		private static readonly TimeSpan AllDayEndTime = new TimeSpan(24, 0, 0);

		#endregion Fields
		

		#region Constructors (1)

		public AvailabilitySchedule()
		{
			this.id = 0;
			this.employeeID = 0;
			this.exceptionDate = Sql.NullDate;
			this.dayValue = (int)System.DayOfWeek.Sunday;
			this.startTime = TimeSpan.Zero;
			this.endTime = AllDayEndTime;
			this.dateCreated = DateTime.Now;
			this.lastUpdated = DateTime.Now;
			this.dBRowVersion = null;

			this.SetDefaults();

			this.IsDirty = false;
		}

		#endregion Constructors
		

		#region Methods (3)

		/// <summary>
		/// Makes this a weekly entry for the given weekday, available all day (0:00 to 24:00).
		/// The fields are set directly, so the entry stays clean; a new entry (ID 0) is inserted
		/// on save whether dirty or not.
		/// </summary>
		public void SetDefaults(DayOfWeek dayOfWeek)
		{
			this.exceptionDate = Sql.NullDate;
			this.dayValue = (int)dayOfWeek;
			this.startTime = TimeSpan.Zero;
			this.endTime = AllDayEndTime;
		}

		public AvailabilitySchedule Clone()
		{
			return new AvailabilitySchedule()
			{ 
				ID = this.id,
				EmployeeID = this.employeeID,
				ExceptionDate = this.exceptionDate,
				DayValue = this.dayValue,
				StartTime = this.startTime,
				EndTime = this.endTime,
				DateCreated = this.dateCreated,
				LastUpdated = this.lastUpdated,
				DBRowVersion = this.dBRowVersion,
				IsDirty = false
			};
		}

		public AvailabilitySchedule CopyNew()
		{
			return new AvailabilitySchedule()
			{ 
				ID = 0,
				EmployeeID = this.employeeID,
				ExceptionDate = this.exceptionDate,
				DayValue = this.dayValue,
				StartTime = this.startTime,
				EndTime = this.endTime,
				DateCreated = this.dateCreated,
				LastUpdated = this.lastUpdated,
				DBRowVersion = this.dBRowVersion,
				IsDirty = false
			};
		}

		#endregion Methods

		#region Properties (13)

		/// <summary>
		/// Get/set the current AvailabilitySchedule's ID.
		/// </summary>
		public int ID
		{
			get
			{
				return this.id;
			}
			set
			{								
				if (this.id != value)
				{
					this.id = value;
					this.IsDirty = true;
				}
			}
		}
		
		/// <summary>
		/// Get/set the current AvailabilitySchedule's EmployeeID.
		/// </summary>
		public int EmployeeID
		{
			get
			{
				return this.employeeID;
			}
			set
			{								
				if (this.employeeID != value)
				{
					this.employeeID = value;
					this.IsDirty = true;
				}
			}
		}
		
		/// <summary>
		/// Get/set the current AvailabilitySchedule's ExceptionDate. Sql.NullDate (stored as NULL)
		/// marks a weekly entry.
		/// </summary>
		public DateTime ExceptionDate
		{
			get
			{
				return this.exceptionDate;
			}
			set
			{								
				if (this.exceptionDate != value)
				{
					this.exceptionDate = value;
					this.IsDirty = true;
				}
			}
		}
		
		/// <summary>
		/// Get/set the current AvailabilitySchedule's DayValue, the System.DayOfWeek value of a
		/// weekly entry (Sunday = 0 to Saturday = 6).
		/// </summary>
		public int DayValue
		{
			get
			{
				return this.dayValue;
			}
			set
			{								
				if (this.dayValue != value)
				{
					this.dayValue = value;
					this.IsDirty = true;
				}
			}
		}
		
		/// <summary>
		/// Get/set the current AvailabilitySchedule's StartTime. Sql.NullTime means not available.
		/// </summary>
		public TimeSpan StartTime
		{
			get
			{
				return this.startTime;
			}
			set
			{								
				if (this.startTime != value)
				{
					this.startTime = value;
					this.IsDirty = true;
				}
			}
		}
		
		/// <summary>
		/// Get/set the current AvailabilitySchedule's EndTime. Sql.NullTime means not available; a
		/// value past 24 hours runs into the next day.
		/// </summary>
		public TimeSpan EndTime
		{
			get
			{
				return this.endTime;
			}
			set
			{								
				if (this.endTime != value)
				{
					this.endTime = value;
					this.IsDirty = true;
				}
			}
		}
		
		/// <summary>
		/// Get/set the current AvailabilitySchedule's DateCreated.
		/// </summary>
		public DateTime DateCreated
		{
			get
			{
				return this.dateCreated;
			}
			set
			{								
				if (this.dateCreated != value)
				{
					this.dateCreated = value;
					this.IsDirty = true;
				}
			}
		}
		
		/// <summary>
		/// Get/set the current AvailabilitySchedule's LastUpdated.
		/// </summary>
		public DateTime LastUpdated
		{
			get
			{
				return this.lastUpdated;
			}
			set
			{								
				if (this.lastUpdated != value)
				{
					this.lastUpdated = value;
					this.IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Get/set the current AvailabilitySchedule's DB RowVersion.
		/// </summary>
		public byte[] DBRowVersion
		{
			get
			{
				return this.dBRowVersion;
			}
			set
			{								
				if (this.dBRowVersion != value)
				{
					this.dBRowVersion = value;
					this.IsDirty = true;
				}
			}
		}

		/// <summary>
		/// True when the entry is for one date (ExceptionDate is set) rather than a weekday.
		/// </summary>
		public bool IsException
		{
			get
			{
				return this.exceptionDate > Sql.NullDate;
			}
		}

		/// <summary>
		/// True when both times are set and the range is not empty.
		/// </summary>
		public bool IsAvailable
		{
			get
			{
				return this.startTime != Sql.NullTime && this.endTime != Sql.NullTime && this.endTime > this.startTime;
			}
		}

		/// <summary>
		/// The weekday the entry applies to: the weekday of ExceptionDate for an exception,
		/// otherwise DayValue.
		/// </summary>
		public DayOfWeek DayOfWeek
		{
			get
			{
				return this.IsException ? this.exceptionDate.DayOfWeek : (DayOfWeek)this.dayValue;
			}
		}

		/// <summary>
		/// A new TimeRange from StartTime to EndTime; changing it does not change the entry.
		/// </summary>
		public TimeRange TimeRange
		{
			get
			{
				return new TimeRange(this.startTime, this.endTime);
			}
		}

		#endregion Properties

	} // End of AvailabilitySchedule Class

}
#endif
