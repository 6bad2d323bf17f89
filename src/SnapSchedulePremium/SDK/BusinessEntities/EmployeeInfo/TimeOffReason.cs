using System;
using System.Drawing;
using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedulePremium.SDK.Schema;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.EmployeeInfo
{
	/// <summary>
	/// Represents a single TimeOffReason object.
	/// </summary>
	public class TimeOffReason : BaseEntity
	{
		#region Private Fields

		private int id;
		private string code = String.Empty;
		private string description = String.Empty;
		private bool isActive = true;
		private int displayOrder;
		private bool isPaid;
		/// <summary>
		/// 480 is the default length in minutes of an all-day absence, which is 8 hours.
		/// </summary>
		private int allDayDuration = 480;
		/// <summary>
		/// Colours are stored as packed ARGB ints for the database; use ForegroundColor and
		/// BackgroundColor to get System.Drawing colours.
		/// </summary>
		private int foregroundColorValue;
		/// <summary>
		/// 0 is ARGB with zero alpha, so an unset colour is fully transparent black.
		/// </summary>
		private int backgroundColorValue;
		private DateTime dateCreated = DateTime.Now;
		private DateTime lastUpdated = DateTime.Now;
		// This is required for database concurrency handling.
		private byte[] dBRowVersion;

		#endregion

        #region Constructors

        public TimeOffReason()
		{
			id = 0;
			code = String.Empty;
			description = String.Empty;
			isActive = true;
			displayOrder = 0;
			isPaid = false;
			allDayDuration = 480;
			foregroundColorValue = 0;
			backgroundColorValue = 0;
			dateCreated = DateTime.Now;
			lastUpdated = DateTime.Now;
			dBRowVersion = null;
			// Runs after the explicit defaults, so whatever SetDefaults assigns, including
			// AllDayDuration, wins.
			SetDefaults();
			IsDirty = false;
		}

		public TimeOffReason(int id) : this()
		{
			this.id = id;
			IsDirty = false;
		}

		public TimeOffReason(int id, string code, string description, bool isActive,
			int displayOrder, bool isPaid, int allDayDuration, int foregroundColorValue,
			int backgroundColorValue, DateTime dateCreated, DateTime lastUpdated,
			byte[] dBRowVersion) : this()
		{
			this.id = id;
			this.code = code;
			this.description = description;
			this.isActive = isActive;
			this.displayOrder = displayOrder;
			this.isPaid = isPaid;
			this.allDayDuration = allDayDuration;
			this.foregroundColorValue = foregroundColorValue;
			this.backgroundColorValue = backgroundColorValue;
			this.dateCreated = dateCreated;
			this.lastUpdated = lastUpdated;
			this.dBRowVersion = dBRowVersion;
			IsDirty = false;
		}
        #endregion

        #region Cloning and Copying

        /// <summary>
        /// Produces an exact duplicate of the object, except that
        /// the state information (IsNew and IsDirty) will be duplicated and the objects will share
        /// a single reference for child objects and collections.  This is used when cancelling an
        /// edit operation to restore the values from the last clone.
        /// </summary>
        /// <returns>A new object.</returns>
        public TimeOffReason Clone()
        {
            // Every value is a string, number or shared array, so there is nothing to clone; only
            // the row version array is shared.
            return new TimeOffReason()
            {
                ID = id,
                Code = code,
                Description = description,
                IsActive = isActive,
                DisplayOrder = displayOrder,
                IsPaid = isPaid,
                AllDayDuration = allDayDuration,
                ForegroundColorValue = foregroundColorValue,
                BackgroundColorValue = backgroundColorValue,
                DateCreated = dateCreated,
                LastUpdated = lastUpdated,
                DBRowVersion = dBRowVersion,
                IsDirty = false
            };
        }

        /// <summary>
        /// Produces a new object with identical values as the original.  State information (IsNew
        /// and IsDirty) from the original object are not copied.  The copy is considered IsNew
        /// at this point.
        /// </summary>
        /// <returns>A new object.</returns>
        public TimeOffReason CopyNew()
        {
            return new TimeOffReason()
            {
                ID = 0,
                Code = code,
                Description = description,
                IsActive = isActive,
                DisplayOrder = displayOrder,
                IsPaid = isPaid,
                AllDayDuration = allDayDuration,
                ForegroundColorValue = foregroundColorValue,
                BackgroundColorValue = backgroundColorValue,
                DateCreated = dateCreated,
                LastUpdated = lastUpdated,
                DBRowVersion = dBRowVersion,
                IsDirty = false
            };
        }
        #endregion

        #region Building Blocked Properties

        public int ID
		{
			get { return id; }
			set
			{
				if (id != value)
				{
					id = value;
					IsDirty = true;
				}
			}
		}
		
		public string Code
		{
			get { return code; }
			set
			{
				if (code != value)
				{
					code = value;
					IsDirty = true;
				}
			}
		}
		
		public string Description
		{
			get { return description; }
			set
			{
				if (description != value)
				{
					description = value;
					IsDirty = true;
				}
			}
		}
		
		public bool IsActive
		{
			get { return isActive; }
			set
			{
				if (isActive != value)
				{
					isActive = value;
					IsDirty = true;
				}
			}
		}
		
		public int DisplayOrder
		{
			get { return displayOrder; }
			set
			{
				if (displayOrder != value)
				{
					displayOrder = value;
					IsDirty = true;
				}
			}
		}
		
		public bool IsPaid
		{
			get { return isPaid; }
			set
			{
				if (isPaid != value)
				{
					isPaid = value;
					IsDirty = true;
				}
			}
		}
		
		public int AllDayDuration
		{
			get { return allDayDuration; }
			set
			{
				if (allDayDuration != value)
				{
					allDayDuration = value;
					IsDirty = true;
				}
			}
		}
		
		public int ForegroundColorValue
		{
			get { return foregroundColorValue; }
			set
			{
				if (foregroundColorValue != value)
				{
					foregroundColorValue = value;
					IsDirty = true;
				}
			}
		}
		
		public int BackgroundColorValue
		{
			get { return backgroundColorValue; }
			set
			{
				if (backgroundColorValue != value)
				{
					backgroundColorValue = value;
					IsDirty = true;
				}
			}
		}
		
		public DateTime DateCreated
		{
			get { return dateCreated; }
			set
			{
				if (dateCreated != value)
				{
					dateCreated = value;
					IsDirty = true;
				}
			}
		}
		
		public DateTime LastUpdated
		{
			get { return lastUpdated; }
			set
			{
				if (lastUpdated != value)
				{
					lastUpdated = value;
					IsDirty = true;
				}
			}
		}

		public byte[] DBRowVersion
		{
			get { return dBRowVersion; }
			set
			{
				// Compared by reference: a new array with the same bytes still sets IsDirty.
				if (dBRowVersion != value)
				{
					dBRowVersion = value;
					IsDirty = true;
				}
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Gets a value indicating whether this instance is dirty.
		/// </summary>
		/// <value><c>true</c> if this instance is dirty; otherwise, <c>false</c>.</value>
		public override bool IsDirty
		{
			// There are no child entities, so this is only the base flag.
			get
			{
				bool retVal = base.IsDirty;
				return retVal;
			}
		}

		#endregion

		#region ToString override

		public override string ToString()
		{
			string retStr = string.Empty;

			retStr += string.Format("{0}", this.description);

			return retStr;
		}

		#endregion

		#region Calculated Properties

		/// <summary>
		/// Gets or sets the value of BackgroundColor
		/// </summary>
		public Color BackgroundColor
		{
			// Color.FromArgb(int) reads the int as 0xAARRGGBB, so the stored value must include
			// alpha. For example 0xFF0000FF is opaque blue.
			get { return Color.FromArgb(this.backgroundColorValue); }
			// Goes through the property so a change sets IsDirty. A named colour becomes its plain
			// ARGB value and loses its name, so Color equality with the original may fail.
			set { this.BackgroundColorValue = value.ToArgb(); }
		}

		/// <summary>
		/// Gets or sets the value of ForegroundColor
		/// </summary>
		public Color ForegroundColor
		{
			get { return Color.FromArgb(this.foregroundColorValue); }
			set { this.ForegroundColorValue = value.ToArgb(); }
		}

		#endregion
	}
}
