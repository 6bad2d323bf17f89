using System;

using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.BusinessInfo
{
	//****************************************************************************
	/// <summary>
	/// OvertimePayPolicy Entity
	/// </summary>
	//****************************************************************************
	[System.CodeDom.Compiler.GeneratedCodeAttribute("TORSATRA System Designer - Design Version: 16  CodeGen Version: 15", "")]
	public class OvertimePayPolicy : BaseEntity
	{
		#region Enums

		//------------------------------------------------------------------------
		/// <summary>
		/// The type of Overtime Reset Frequency
		/// </summary>
		//------------------------------------------------------------------------
		public enum Frequency
		{
			OneWeek,
			TwoWeeks,
			FourWeeks,
			OneMonth,
			SixWeeks,
			SemiMonth,
			EightWeeks,
		}

		#endregion Enums
		#region Fields

		private int						id								= 0;
		private string					code							= string.Empty;
		private string					description						= string.Empty;
		private int						dailyDurationBeforeOvertime1	= 0;
		private int						dailyDurationBeforeOvertime2	= 0;
		private int						dailyDurationBeforeOvertime3	= 0;
		private double					dailyOvertimePayMultiplier1		= 1.0;
		private double					dailyOvertimePayMultiplier2		= 1.0;
		private double					dailyOvertimePayMultiplier3		= 1.0;
		private int						overtimeResetFrequency			= 0;
		private DateTime				referenceOvertimePeriodStartDate= DateTime.Today;
		private int						periodDurationBeforeOvertime1	= 0;
		private int						periodDurationBeforeOvertime2	= 0;
		private int						periodDurationBeforeOvertime3	= 0;
		private double					periodOvertimePayMultiplier1	= 1.0;
		private double					periodOvertimePayMultiplier2	= 1.0;
		private double					periodOvertimePayMultiplier3	= 1.0;
		private DateTime				dateCreated						= DateTime.Now;
		private DateTime				lastUpdated						= DateTime.Now;
		private byte[]					dBRowVersion					= null;

		#endregion Fields
		#region Constructors

		/// <summary>
		/// Default constructor
		/// </summary>
		public OvertimePayPolicy() : base()
		{
			SetDefaults();

			IsDirty							= false;
		}

		/// <summary>
		/// Cloning constructor used internally
		/// </summary>
		/// <param name="id">OvertimePayPolicy ID</param>
		public OvertimePayPolicy(int id) : this()
		{
			this.id		= id;

			this.IsDirty  = false;
		}

		/// <summary>
		/// Constructor to be used only by DataManager
		/// </summary>
		/// <param name="id">OvertimePayPolicy ID</param>
		/// <param name="code">Code</param>
		/// <param name="description">Description</param>
		/// <param name="dailyDurationBeforeOvertime1">Daily time before start paying overtime at tier 1</param>
		/// <param name="dailyDurationBeforeOvertime2">Daily time before start paying overtime at tier 2</param>
		/// <param name="dailyDurationBeforeOvertime3">Daily time before start paying overtime at tier 3</param>
		/// <param name="dailyOvertimePayMultiplier1">Daily overtime pay multiplier at tier 1</param>
		/// <param name="dailyOvertimePayMultiplier2">Daily overtime pay multiplier at tier 2</param>
		/// <param name="dailyOvertimePayMultiplier3">Daily overtime pay multiplier at tier 3</param>
		/// <param name="overtimeResetFrequency">The frequency of the reset of time counted towards overtime</param>
		/// <param name="referenceOvertimePeriodStartDate">The reference period start date</param>
		/// <param name="periodDurationBeforeOvertime1">Period time before start paying overtime at tier 1</param>
		/// <param name="periodDurationBeforeOvertime2">Period time before start paying overtime at tier 2</param>
		/// <param name="periodDurationBeforeOvertime3">Period time before start paying overtime at tier 3</param>
		/// <param name="periodOvertimePayMultiplier1">Period overtime pay multiplier at tier 1</param>
		/// <param name="periodOvertimePayMultiplier2">Period overtime pay multiplier at tier 2</param>
		/// <param name="periodOvertimePayMultiplier3">Period overtime pay multiplier at tier 3</param>
		/// <param name="dateCreated">Date Created</param>
		/// <param name="lastUpdated">Last Updated</param>
		/// <param name="dBRowVersion">Database Row Version</param>
		public OvertimePayPolicy(int id, string code, string description, int dailyDurationBeforeOvertime1, int dailyDurationBeforeOvertime2, int dailyDurationBeforeOvertime3, double dailyOvertimePayMultiplier1, double dailyOvertimePayMultiplier2, double dailyOvertimePayMultiplier3, int overtimeResetFrequency, DateTime referenceOvertimePeriodStartDate, int periodDurationBeforeOvertime1, int periodDurationBeforeOvertime2, int periodDurationBeforeOvertime3, double periodOvertimePayMultiplier1, double periodOvertimePayMultiplier2, double periodOvertimePayMultiplier3, DateTime dateCreated, DateTime lastUpdated, byte[] dBRowVersion) : this()
		{
			this.id							= id;
			this.code						= code;
			this.description				= description;
			this.dailyDurationBeforeOvertime1	= dailyDurationBeforeOvertime1;
			this.dailyDurationBeforeOvertime2	= dailyDurationBeforeOvertime2;
			this.dailyDurationBeforeOvertime3	= dailyDurationBeforeOvertime3;
			this.dailyOvertimePayMultiplier1	= dailyOvertimePayMultiplier1;
			this.dailyOvertimePayMultiplier2	= dailyOvertimePayMultiplier2;
			this.dailyOvertimePayMultiplier3	= dailyOvertimePayMultiplier3;
			this.overtimeResetFrequency		= overtimeResetFrequency;
			this.referenceOvertimePeriodStartDate	= referenceOvertimePeriodStartDate;
			this.periodDurationBeforeOvertime1	= periodDurationBeforeOvertime1;
			this.periodDurationBeforeOvertime2	= periodDurationBeforeOvertime2;
			this.periodDurationBeforeOvertime3	= periodDurationBeforeOvertime3;
			this.periodOvertimePayMultiplier1	= periodOvertimePayMultiplier1;
			this.periodOvertimePayMultiplier2	= periodOvertimePayMultiplier2;
			this.periodOvertimePayMultiplier3	= periodOvertimePayMultiplier3;
			this.dateCreated				= dateCreated;
			this.lastUpdated				= lastUpdated;
			this.dBRowVersion				= dBRowVersion;

			IsDirty							= false;
		}

		#endregion Constructors
		#region Public methods

		/// <summary>
		/// Clone this OvertimePayPolicy
		/// </summary>
		/// <returns>A copy of this OvertimePayPolicy</returns>
		public OvertimePayPolicy Clone()
		{
			return new OvertimePayPolicy()	{ ID					= this.id,
													Code					= this.code,
													Description				= this.description,
													DailyDurationBeforeOvertime1	= this.dailyDurationBeforeOvertime1,
													DailyDurationBeforeOvertime2	= this.dailyDurationBeforeOvertime2,
													DailyDurationBeforeOvertime3	= this.dailyDurationBeforeOvertime3,
													DailyOvertimePayMultiplier1	= this.dailyOvertimePayMultiplier1,
													DailyOvertimePayMultiplier2	= this.dailyOvertimePayMultiplier2,
													DailyOvertimePayMultiplier3	= this.dailyOvertimePayMultiplier3,
													OvertimeResetFrequency	= this.overtimeResetFrequency,
													ReferenceOvertimePeriodStartDate	= this.referenceOvertimePeriodStartDate,
													PeriodDurationBeforeOvertime1	= this.periodDurationBeforeOvertime1,
													PeriodDurationBeforeOvertime2	= this.periodDurationBeforeOvertime2,
													PeriodDurationBeforeOvertime3	= this.periodDurationBeforeOvertime3,
													PeriodOvertimePayMultiplier1	= this.periodOvertimePayMultiplier1,
													PeriodOvertimePayMultiplier2	= this.periodOvertimePayMultiplier2,
													PeriodOvertimePayMultiplier3	= this.periodOvertimePayMultiplier3,
													DateCreated				= this.dateCreated,
													LastUpdated				= this.lastUpdated,
													DBRowVersion			= this.dBRowVersion,
													IsDirty					= false };
		}

		/// <summary>
		/// Copy this OvertimePayPolicy and clear the ID
		/// </summary>
		/// <returns>A new copy of this OvertimePayPolicy with a ID of 0 and dates the same as current</returns>
		public OvertimePayPolicy CopyNew()
		{
			return new OvertimePayPolicy()	{ ID					= 0,
													Code					= this.code,
													Description				= this.description,
													DailyDurationBeforeOvertime1	= this.dailyDurationBeforeOvertime1,
													DailyDurationBeforeOvertime2	= this.dailyDurationBeforeOvertime2,
													DailyDurationBeforeOvertime3	= this.dailyDurationBeforeOvertime3,
													DailyOvertimePayMultiplier1	= this.dailyOvertimePayMultiplier1,
													DailyOvertimePayMultiplier2	= this.dailyOvertimePayMultiplier2,
													DailyOvertimePayMultiplier3	= this.dailyOvertimePayMultiplier3,
													OvertimeResetFrequency	= this.overtimeResetFrequency,
													ReferenceOvertimePeriodStartDate	= this.referenceOvertimePeriodStartDate,
													PeriodDurationBeforeOvertime1	= this.periodDurationBeforeOvertime1,
													PeriodDurationBeforeOvertime2	= this.periodDurationBeforeOvertime2,
													PeriodDurationBeforeOvertime3	= this.periodDurationBeforeOvertime3,
													PeriodOvertimePayMultiplier1	= this.periodOvertimePayMultiplier1,
													PeriodOvertimePayMultiplier2	= this.periodOvertimePayMultiplier2,
													PeriodOvertimePayMultiplier3	= this.periodOvertimePayMultiplier3,
													DateCreated				= this.dateCreated,
													LastUpdated				= this.lastUpdated,
													DBRowVersion			= this.dBRowVersion,
													IsDirty					= false };
		}

		#endregion Public methods
		#region Public Properties

		/// <summary>
		/// OvertimePayPolicy ID
		/// </summary>
		public int ID
		{
			get
			{
				return id;
			}
			set
			{
				if( id != value )
				{
					id = value;

					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Code
		/// </summary>
		public string Code
		{
			get
			{
				return code;
			}
			set
			{
				if( code != value )
				{
					code = value;

					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Description
		/// </summary>
		public string Description
		{
			get
			{
				return description;
			}
			set
			{
				if( description != value )
				{
					description = value;

					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Daily time before start paying overtime at tier 1
		/// </summary>
		public int DailyDurationBeforeOvertime1
		{
			get
			{
				return dailyDurationBeforeOvertime1;
			}
			set
			{
				if( dailyDurationBeforeOvertime1 != value )
				{
					dailyDurationBeforeOvertime1 = value;

					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Daily time before start paying overtime at tier 2
		/// </summary>
		public int DailyDurationBeforeOvertime2
		{
			get
			{
				return dailyDurationBeforeOvertime2;
			}
			set
			{
				if( dailyDurationBeforeOvertime2 != value )
				{
					dailyDurationBeforeOvertime2 = value;

					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Daily time before start paying overtime at tier 3
		/// </summary>
		public int DailyDurationBeforeOvertime3
		{
			get
			{
				return dailyDurationBeforeOvertime3;
			}
			set
			{
				if( dailyDurationBeforeOvertime3 != value )
				{
					dailyDurationBeforeOvertime3 = value;

					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Daily overtime pay multiplier at tier 1
		/// </summary>
		public double DailyOvertimePayMultiplier1
		{
			get
			{
				return dailyOvertimePayMultiplier1;
			}
			set
			{
				if( dailyOvertimePayMultiplier1 != value )
				{
					dailyOvertimePayMultiplier1 = value;

					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Daily overtime pay multiplier at tier 2
		/// </summary>
		public double DailyOvertimePayMultiplier2
		{
			get
			{
				return dailyOvertimePayMultiplier2;
			}
			set
			{
				if( dailyOvertimePayMultiplier2 != value )
				{
					dailyOvertimePayMultiplier2 = value;

					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Daily overtime pay multiplier at tier 3
		/// </summary>
		public double DailyOvertimePayMultiplier3
		{
			get
			{
				return dailyOvertimePayMultiplier3;
			}
			set
			{
				if( dailyOvertimePayMultiplier3 != value )
				{
					dailyOvertimePayMultiplier3 = value;

					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// The frequency of the reset of time counted towards overtime
		/// </summary>
		public int OvertimeResetFrequency
		{
			get
			{
				return overtimeResetFrequency;
			}
			set
			{
				if( overtimeResetFrequency != value )
				{
					overtimeResetFrequency = value;

					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// The reference period start date
		/// </summary>
		public DateTime ReferenceOvertimePeriodStartDate
		{
			get
			{
				return referenceOvertimePeriodStartDate;
			}
			set
			{
				if( referenceOvertimePeriodStartDate != value )
				{
					referenceOvertimePeriodStartDate = value;

					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Period time before start paying overtime at tier 1
		/// </summary>
		public int PeriodDurationBeforeOvertime1
		{
			get
			{
				return periodDurationBeforeOvertime1;
			}
			set
			{
				if( periodDurationBeforeOvertime1 != value )
				{
					periodDurationBeforeOvertime1 = value;

					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Period time before start paying overtime at tier 2
		/// </summary>
		public int PeriodDurationBeforeOvertime2
		{
			get
			{
				return periodDurationBeforeOvertime2;
			}
			set
			{
				if( periodDurationBeforeOvertime2 != value )
				{
					periodDurationBeforeOvertime2 = value;

					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Period time before start paying overtime at tier 3
		/// </summary>
		public int PeriodDurationBeforeOvertime3
		{
			get
			{
				return periodDurationBeforeOvertime3;
			}
			set
			{
				if( periodDurationBeforeOvertime3 != value )
				{
					periodDurationBeforeOvertime3 = value;

					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Period overtime pay multiplier at tier 1
		/// </summary>
		public double PeriodOvertimePayMultiplier1
		{
			get
			{
				return periodOvertimePayMultiplier1;
			}
			set
			{
				if( periodOvertimePayMultiplier1 != value )
				{
					periodOvertimePayMultiplier1 = value;

					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Period overtime pay multiplier at tier 2
		/// </summary>
		public double PeriodOvertimePayMultiplier2
		{
			get
			{
				return periodOvertimePayMultiplier2;
			}
			set
			{
				if( periodOvertimePayMultiplier2 != value )
				{
					periodOvertimePayMultiplier2 = value;

					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Period overtime pay multiplier at tier 3
		/// </summary>
		public double PeriodOvertimePayMultiplier3
		{
			get
			{
				return periodOvertimePayMultiplier3;
			}
			set
			{
				if( periodOvertimePayMultiplier3 != value )
				{
					periodOvertimePayMultiplier3 = value;

					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Date Created
		/// </summary>
		public DateTime DateCreated
		{
			get
			{
				return dateCreated;
			}
			set
			{
				if( dateCreated != value )
				{
					dateCreated = value;

					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Last Updated
		/// </summary>
		public DateTime LastUpdated
		{
			get
			{
				return lastUpdated;
			}
			set
			{
				if( lastUpdated != value )
				{
					lastUpdated = value;

					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Database Row Version
		/// </summary>
		public byte[] DBRowVersion
		{
			get
			{
				return dBRowVersion;
			}
			set
			{
				if( dBRowVersion != value )
				{
					dBRowVersion = value;

					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Determines if an entity is dirty.
		/// </summary>
		public override bool IsDirty
		{
			get
			{
				bool						temp					= base.IsDirty;

				return temp;
			}
		}

		#endregion Public Properties
		#region Overrides of Object

		/// <summary>
		/// Returns natural type string
		/// </summary>
		/// <returns>String representation of this object</returns>
		public override string ToString()
		{
			string						temp					= string.Empty;

			temp	+= string.Format( "{0}", description );

			return temp;
		}

		#endregion Overrides of Object
		#region Public Conversion Properties

		/// <summary>
		/// Overtime Reset Frequency
		/// </summary>
		public Frequency OvertimeResetFrequencyEnum
		{ 
			get
			{
				if( ArgumentValidation.CheckEnum( typeof(Frequency), overtimeResetFrequency ) == true )
				{
					return (Frequency) overtimeResetFrequency;
				}

				return Frequency.OneWeek;
			}
			set
			{
				OvertimeResetFrequency					= (int) value;
			}
		}

		#endregion Public Conversion Properties

		//------------------------------------------------------------------------
		/// <summary>
		/// Returns the days in the work period based on the overtime reset frequency.
		/// </summary>
		/// <param name="date"></param>
		/// <returns></returns>
		//------------------------------------------------------------------------
		public int GetDaysInWorkPeriod( DateTime date )
		{
			switch( this.OvertimeResetFrequencyEnum )
			{
				case Frequency.OneWeek :
					return 7;
				case Frequency.TwoWeeks :
					return 14;
				case Frequency.FourWeeks :
					return 28;
				case Frequency.OneMonth :
					return DateTime.DaysInMonth( date.Year, date.Month );
				case Frequency.SixWeeks :
					return 42;
				case Frequency.EightWeeks :
					return 56;
				case Frequency.SemiMonth :
					if( date.Day <= 15 )
						return 15;
					else
						return DateTime.DaysInMonth( date.Year, date.Month ) - 15;
			}

			ArgumentValidation.Fail( String.Format( "Unknown Overtime Reset Frequency [{0}]", OvertimeResetFrequencyEnum ) );
			return 7;
		}

		//------------------------------------------------------------------------
		/// <summary>
		/// Returns the work period starting date for the date provided.
		/// </summary>
		/// <param name="date"></param>
		/// <param name="workStartDayOfWeek">DayOfWeek the work period starts on.</param>
		/// <returns></returns>
		//------------------------------------------------------------------------
		public DateTime GetWorkPeriodStartDate( DateTime date, DayOfWeek workStartDayOfWeek )
		{
			// Monthly
			if( this.OvertimeResetFrequencyEnum == Frequency.OneMonth )
			{
				// For monthly we don't use the reference period start date. We simply return the first day of the month
				return new DateTime( date.Year, date.Month, 1 );
			}
			else if( this.OvertimeResetFrequencyEnum == Frequency.SemiMonth )
			{
				// For semi-monthly we don't use the reference period start date. We simply return the first day of the 
				// appropriate semi-month period.
				return new DateTime( date.Year, date.Month, (date.Day <= 15) ? 1 : 16 );
			}

			int							workPeriodDaysOffset			= this.GetDaysInWorkPeriod( date );
			DateTime					periodStart						= this.ReferenceOvertimePeriodStartDate;

			// Set the work period based on the work start day of week if the reference period start date is not set
			if( periodStart == Sql.NullDate )
			{
				periodStart		= DateTime.Today.Date;
				while( periodStart.DayOfWeek != workStartDayOfWeek )
				{
					periodStart			= periodStart.AddDays( -1 );
				}
			}

			int							periodOffset					= (date.Date - periodStart.Date).Days % workPeriodDaysOffset;
			if( periodOffset < 0 )
			{
				periodOffset		+= 	workPeriodDaysOffset;
			}

			return date.Date.AddDays( -periodOffset );
		}
	}
}
