using System;
using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo
{
	/// <summary>
	/// One time-clock event (a punch in or a punch out) of a punch. A punch holds its entries in
	/// Punch.PunchEntries; pairs of a punch in followed by a punch out make up the worked time.
	/// </summary>
	public class PunchEntry : BaseEntity
	{
		#region Enums

		/// <summary>
		/// Punch type enumeration, stored in PunchTypeValue.
		/// </summary>
		public enum Type
		{
			/// <summary>
			/// None
			/// </summary>
			None = 0,
			/// <summary>
			/// Punch in
			/// </summary>
			PunchIn = 1,
			/// <summary>
			/// Punch out
			/// </summary>
			PunchOut = 2
		}

		#endregion
		

		#region Constructors

		/// <summary>
		/// Constructs a new PunchEntry.
		/// </summary>
		public PunchEntry()
		{
			// A new entry is a punch of no type at the current time, with an empty reason. The
			// fields are set directly, so a new entry starts clean.
			id = 0;
			punchID = 0;
			punchTypeValue = (int)Type.None;
			punchDate = DateTime.Now;
			deviceIdentifier = string.Empty;
			deviceLatitude = 0;
			deviceLongitude = 0;
			punchReason = new Definition();
			notes = string.Empty;
			isAdjusted = false;
			dateOffset = 0;
			dateCreated = DateTime.Now;
			lastUpdated = DateTime.Now;
			dBRowVersion = null;
			SetDefaults();
			IsDirty = false;
		}

		#endregion


		#region Methods

		/// <summary>
		/// Orders two entries by PunchDate, earliest first. Used as a Comparison for List.Sort.
		/// </summary>
		public static int ComparePunchDateTime(PunchEntry a, PunchEntry b)
		{
			return a.PunchDate.CompareTo(b.PunchDate);
		}

		/// <summary>
		/// Clones the punch entry.
		/// </summary>
		/// <returns>The cloned punch entry.</returns>
		public PunchEntry Clone()
		{
			// The reason is cloned, so the copy does not share it with this entry.
			return new PunchEntry()
				{
					ID = id,
					PunchID = punchID,
					PunchTypeValue = punchTypeValue,
					PunchDate = punchDate,
					DeviceIdentifier = deviceIdentifier,
					DeviceLatitude = deviceLatitude,
					DeviceLongitude = deviceLongitude,
					PunchReason = punchReason.Clone(),
					Notes = notes,
					IsAdjusted = isAdjusted,
					DateOffset = dateOffset,
					DateCreated = dateCreated,
					LastUpdated = lastUpdated,
					DBRowVersion = dBRowVersion,
					IsDirty = false
				};
		}


		/// <summary>
		/// Copies the punch entry as a new punch entry.  
		/// The new punch entry does not exist in the data store until saved.
		/// </summary>
		/// <returns>The copied (new) punch entry.</returns>
		public PunchEntry CopyNew()
		{
			return new PunchEntry()
				{
					ID = 0,
					PunchID = punchID,
					PunchTypeValue = punchTypeValue,
					PunchDate = punchDate,
					DeviceIdentifier = deviceIdentifier,
					DeviceLatitude = deviceLatitude,
					DeviceLongitude = deviceLongitude,
					PunchReason = punchReason.Clone(),
					Notes = notes,
					IsAdjusted = isAdjusted,
					DateOffset = dateOffset,
					DateCreated = dateCreated,
					LastUpdated = lastUpdated,
					DBRowVersion = dBRowVersion,
					IsDirty = false
				};
		}


		/// <summary>
		/// Gets or sets the punch type using the enumeration.
		/// </summary>
		public Type PunchType
		{
			get
			{
				// A plain cast with no range check.
				return (Type)punchTypeValue;
			}
			set
			{
				// Routed through PunchTypeValue so a change of type marks the entry dirty.
				PunchTypeValue = (int)value;
			}
		}


		#endregion


		#region Properties


		/// <summary>
		/// Gets or sets the ID.
		/// </summary>
		public int ID
		{
			get
			{
				return id;
			}
			set
			{
				if (id != value)
				{
					id = value;
					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Gets or sets the ID of the punch this entry belongs to.
		/// </summary>
		public int PunchID
		{
			get
			{
				return punchID;
			}
			set
			{
				if (punchID != value)
				{
					punchID = value;
					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Gets or sets the punch type value (see <see cref="Type"/>).
		/// </summary>
		public int PunchTypeValue
		{
			get
			{
				return punchTypeValue;
			}
			set
			{
				if (punchTypeValue != value)
				{
					punchTypeValue = value;
					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Gets or sets the date and time of the punch.
		/// </summary>
		public DateTime PunchDate
		{
			get
			{
				return punchDate;
			}
			set
			{
				if (punchDate != value)
				{
					punchDate = value;
					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Gets or sets the identifier of the device the punch was made on.
		/// </summary>
		public string DeviceIdentifier
		{
			get
			{
				return deviceIdentifier;
			}
			set
			{
				if (deviceIdentifier != value)
				{
					deviceIdentifier = value;
					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Gets or sets the latitude of the device.
		/// </summary>
		public double DeviceLatitude
		{
			get
			{
				return deviceLatitude;
			}
			set
			{
				if (deviceLatitude != value)
				{
					deviceLatitude = value;
					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Gets or sets the longitude of the device.
		/// </summary>
		public double DeviceLongitude
		{
			get
			{
				return deviceLongitude;
			}
			set
			{
				if (deviceLongitude != value)
				{
					deviceLongitude = value;
					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Gets or sets the punch reason definition.
		/// </summary>
		public Definition PunchReason
		{
			get
			{
				return punchReason;
			}
			set
			{
				if (punchReason != value)
				{
					punchReason = value;
					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Gets or sets the notes associated with this punch entry.
		/// </summary>
		public string Notes
		{
			get
			{
				return notes;
			}
			set
			{
				if (notes != value)
				{
					notes = value;
					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Gets or sets whether the punch was adjusted after it was made.
		/// </summary>
		public bool IsAdjusted
		{
			get
			{
				return isAdjusted;
			}
			set
			{
				if (isAdjusted != value)
				{
					isAdjusted = value;
					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Gets or sets the date offset (days) of the owning punch's assignment date.
		/// </summary>
		public int DateOffset
		{
			get
			{
				return dateOffset;
			}
			set
			{
				if (dateOffset != value)
				{
					dateOffset = value;
					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Gets or sets the date this punch entry was created.
		/// </summary>
		public DateTime DateCreated
		{
			get
			{
				return dateCreated;
			}
			set
			{
				if (dateCreated != value)
				{
					dateCreated = value;
					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Gets or sets the last date this punch entry was updated.
		/// </summary>
		public DateTime LastUpdated
		{
			get
			{
				return lastUpdated;
			}
			set
			{
				if (lastUpdated != value)
				{
					lastUpdated = value;
					IsDirty = true;
				}
			}
		}


		/// <summary>
		/// Gets or sets the database row version for the punch entry.
		/// </summary>
		public byte[] DBRowVersion
		{
			get
			{
				return dBRowVersion;
			}
			set
			{
				if (dBRowVersion != value)
				{
					dBRowVersion = value;
					IsDirty = true;
				}
			}
		}
		#endregion


		#region overrides
		/// <summary>
		/// Determines whether or not the entity is dirty.
		/// </summary>
		public override bool IsDirty
		{
			get
			{
				bool isDirty = base.IsDirty;
				// A null reason counts as clean.
				isDirty |= punchReason != null && punchReason.IsDirty;
				return isDirty;
			}
		}
		#endregion


		#region Private Members

		private int id;
		private int punchID;
		private int punchTypeValue = (int)Type.None;
		private DateTime punchDate = DateTime.Now;
		private string deviceIdentifier = string.Empty;
		private double deviceLatitude;
		private double deviceLongitude;
		private Definition punchReason;
		private string notes = string.Empty;
		private bool isAdjusted;
		private int dateOffset;
		private DateTime dateCreated = DateTime.Now;
		private DateTime lastUpdated = DateTime.Now;
		private byte[] dBRowVersion;

		#endregion
	}



}
