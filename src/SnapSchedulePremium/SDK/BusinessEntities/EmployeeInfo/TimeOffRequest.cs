#region Namespace & Using Directives

using System;

#endregion
#if !COMPACTFRAMEWORK

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.EmployeeInfo
{

	public class TimeOffRequest : TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base.BaseEntity
	{
		#region Fields (11)

		private int id;
		private Employee employee;
		private int statusValue = (int) StatusEnum.Pending;
		private DateTime date = DateTime.Today;
		private TimeSpan startTime = TimeSpan.Zero;
		private TimeOffReason timeOffReason;
		private int duration;
		private string notes = string.Empty;
		private DateTime dateCreated = DateTime.Now;
		private DateTime lastUpdated = DateTime.Now;
		private byte[] dBRowVersion;

		#endregion Fields
		

		#region Constructors (4)

		public TimeOffRequest()
		{
			this.id = 0;
			this.employee = new Employee();
			this.statusValue = (int) StatusEnum.Pending;
			this.date = DateTime.Today;
			this.startTime = TimeSpan.Zero;
			this.timeOffReason = new TimeOffReason();
			this.duration = 0;
			this.notes = string.Empty;
			this.dateCreated = DateTime.Now;
			this.lastUpdated = DateTime.Now;
			this.dBRowVersion = null;

			this.SetDefaults();

			this.IsDirty = false;
		}
		
		public TimeOffRequest(Employee employee, TimeOffReason timeOffReason)
		{
			
			this.id = 0;
			this.employee = employee;
			this.statusValue = (int) StatusEnum.Pending;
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

		public TimeOffRequest(int id) : this()
		{
			this.id = id;
			this.IsDirty = false;
		}

		public TimeOffRequest(int id, Employee employee, int statusValue, DateTime date, TimeSpan startTime, TimeOffReason timeOffReason, int duration, string notes, System.DateTime dateCreated, System.DateTime lastUpdated, byte[] dBRowVersion) : this()
		{
			this.id = id;
			this.employee = employee;
			this.statusValue = statusValue;
			this.date = date;
			this.startTime = startTime;
			this.timeOffReason = timeOffReason;
			this.duration = duration;
			this.notes = notes;
			this.dateCreated = dateCreated;
			this.lastUpdated = lastUpdated;
			this.dBRowVersion = dBRowVersion;
			this.IsDirty = false;
		}

		#endregion Constructors
		

		#region Methods (4)

		public TimeOffRequest Clone()
		{
			return new TimeOffRequest(this.employee, this.timeOffReason)
			{ 
				ID = this.id,
				Employee = this.employee.Clone(),
				StatusValue = this.statusValue,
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

		public TimeOffRequest CopyNew()
		{
			return new TimeOffRequest(this.employee, this.timeOffReason)
			{ 
				ID = 0,
				Employee = this.employee.Clone(),
				StatusValue = this.statusValue,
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

		protected override void SetDefaults()
		{
			this.StartTime = AllDayStartTime;
			this.EndTime = AllDayEndTime;
		}

		public override string ToString()
		{
			string result = string.Empty;
			result += string.Format("{0}", this.employee );
			result += string.Format(", {0}", this.date.ToShortDateString() );

			return result;
		}

		#endregion Methods

		#region Properties (16)

		/// <summary>
		/// Get/set the current TimeOffRequest's ID.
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
		/// Get/set the current TimeOffRequest's Employee.
		/// </summary>
		public Employee Employee
		{
			get
			{
				return this.employee;
			}
			set
			{
				if ( ( (object) this.employee) != ( (object) value ) )
				{
					this.employee = value;
					this.IsDirty = true;
				}
			}
		}
		
		/// <summary>
		/// Get/set the current TimeOffRequest's Status.
		/// </summary>
		public StatusEnum Status
		{
			get
			{
				return (StatusEnum) this.statusValue;
			}
			set
			{
				this.StatusValue = (int) value;
			}
		}

		/// <summary>
		/// Get/set the current TimeOffRequest's Status.
		/// </summary>
		public int StatusValue
		{
			get
			{
				return this.statusValue;
			}
			set
			{								
				if (this.statusValue != value)
				{
					this.statusValue = value;
					this.IsDirty = true;
				}
			}
		}
		
		/// <summary>
		/// Get/set the current TimeOffRequest's Date.
		/// </summary>
		public DateTime Date
		{
			get
			{
				return this.date;
			}
			set
			{								
				if (this.date != value)
				{
					this.date = value;
					this.IsDirty = true;
				}
			}
		}
		
		/// <summary>
		/// Get/set the current TimeOffRequest's StartTime.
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
		/// Get/set the current TimeOffRequest's EndTime.
		/// </summary>
		public TimeSpan EndTime
		{
			get
			{
				return this.startTime.Add( new TimeSpan(0, duration, 0)  );
			}
			set
			{
				if ( value >= this.startTime )
				{
					this.Duration = (int) value.Subtract(this.startTime).TotalMinutes;
				}
				else
				{
					// overnight
					this.Duration = (int) value.Subtract(this.startTime).TotalMinutes + 1440;
				}
			}
		}

		/// <summary>
		/// Defines if the TimeOffRequest is for full day.
		/// </summary>
		public bool IsAllDay
		{
			get
			{
				return ( this.startTime == AllDayStartTime && this.EndTime == AllDayEndTime );
			}
			set
			{
				if ( this.IsAllDay != value )
				{
					if (value)
					{
						this.StartTime = AllDayStartTime;
						this.EndTime = AllDayEndTime;
					}
					else
					{
						this.StartTime = DefaultStartTime;
						this.EndTime = DefaultEndTime;
					}
				}
			}
		}

		/// <summary>
		/// Returns the full-day duration for this time off request duration.
		/// </summary>
		public int EffectiveDuration
		{
			get
			{
				if (this.IsAllDay)
					return this.timeOffReason.AllDayDuration;
				else
					return this.duration;
			}
		}
		
		/// <summary>
		/// Get/set the current TimeOffRequest's TimeOffReason.
		/// </summary>
		public TimeOffReason TimeOffReason
		{
			get
			{
				return this.timeOffReason;
			}
			set
			{
				if ( ( (object) this.timeOffReason) != ( (object) value ) )
				{
					this.timeOffReason = value;
					this.IsDirty = true;
				}
			}
		}
		
		/// <summary>
		/// Get/set the current TimeOffRequest's Duration.
		/// </summary>
		public int Duration
		{
			get
			{
				return this.duration;
			}
			set
			{								
				if (this.duration != value)
				{
					this.duration = value;
					this.IsDirty = true;
				}
			}
		}
		
		/// <summary>
		/// Get/set the current TimeOffRequest's Notes.
		/// </summary>
		public string Notes
		{
			get
			{
				return this.notes;
			}
			set
			{								
				if (this.notes != value)
				{
					this.notes = value;
					this.IsDirty = true;
				}
			}
		}
		
		/// <summary>
		/// Get/set the current TimeOffRequest's DateCreated.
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
		/// Get/set the current TimeOffRequest's LastUpdated.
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
		/// Get/set the current TimeOffRequest's DB RowVersion.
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
		/// Check if any field has been modified.
		/// </summary>
		public override bool IsDirty
		{
			get
			{
				bool result = base.IsDirty;
				
				result |= ( this.employee != null && this.employee.IsDirty ); 
				result |= ( this.timeOffReason != null && this.timeOffReason.IsDirty ); 
				return result;
			}
		}

		#endregion Properties

		#region Class Enumerations
		/// <summary>
		/// TimeOffRequest Status
		/// </summary>
		public enum StatusEnum
		{
			Pending = 1,
			Approved = 2,
			Rejected = 3
		}

		#endregion Class Enumerations

		private static readonly TimeSpan AllDayStartTime = new TimeSpan(0,0,0);
		private static readonly TimeSpan AllDayEndTime = new TimeSpan(24,0,0);
		public static readonly TimeSpan DefaultStartTime = new TimeSpan(8,0,0);
		public static readonly TimeSpan DefaultEndTime = new TimeSpan(17,0,0);

	} // End of TimeOffRequest Class
}
#endif
