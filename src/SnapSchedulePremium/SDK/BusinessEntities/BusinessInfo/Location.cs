/*
 * Location is an entity with change tracking: a site's code, description, IP address text,
 * geofence centre and radius, contact and custom info, notes, timestamps and row version. Each
 * setter marks the entity dirty only when the new value differs from the old one. Each constructor
 * clears the flag as its last step. IsDirty also reports dirty when either component object is
 * dirty. Clone keeps the ID and clones the components; CopyNew resets the ID to 0 and uses the
 * components' CopyNew.
 */
using System;

using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.BusinessInfo
{
	public class Location : BaseEntity
	{
		#region Instance Fields

		private int id;

		private bool isActive = true;
		private string code = String.Empty;
		private string description = String.Empty;
		private string iPAddresses = String.Empty;
		private double geoFenceLatitude;
		private double geoFenceLongitude;
		private double geoFenceRadius;
		private ContactInfo contactInfo;
		private CustomInfo customInfo;
		private string notes = String.Empty;		
		/// <summary>
		/// Both timestamps start at local time when the object is built, until a load or a setter
		/// replaces them.
		/// </summary>
		private DateTime dateCreated = System.DateTime.Now;
		private DateTime lastUpdated = System.DateTime.Now;
		private byte[] dBRowVersion;		

		#endregion // Instance Fields
		
		#region Constructors and Finalizers

		/// <summary>
		/// Creates new, empty component objects. SetDefaults runs after every field is set, and the
		/// dirty flag is cleared afterwards, so any changes SetDefaults makes do not count as
		/// edits.
		/// </summary>
		public Location()
		{
			this.id = 0;

			this.isActive = true;
			this.code = String.Empty;
			this.description = String.Empty;
			this.iPAddresses = String.Empty;
			this.geoFenceLatitude = 0;
			this.geoFenceLongitude = 0;
			this.geoFenceRadius = 0;
			this.contactInfo = new ContactInfo();
			this.customInfo = new CustomInfo();
			this.notes = String.Empty;				
			this.dateCreated = System.DateTime.Now;
			this.lastUpdated = System.DateTime.Now;			
			this.dBRowVersion = null;

			this.SetDefaults();

			base.IsDirty = false;
		}

		/// <summary>
		/// Keeps the passed component references as they are, without copying them; they may be
		/// null, and IsDirty allows for that.
		/// </summary>
		public Location(ContactInfo contactInfo, CustomInfo customInfo)
		{
			this.id = 0;

			this.isActive = true;
			this.code = String.Empty;
			this.description = String.Empty;
			this.iPAddresses = String.Empty;
			this.geoFenceLatitude = 0;
			this.geoFenceLongitude = 0;
			this.geoFenceRadius = 0;
			this.contactInfo = contactInfo;
			this.customInfo = customInfo;
			this.notes = String.Empty;				
			this.dateCreated = System.DateTime.Now;
			this.lastUpdated = System.DateTime.Now;			
			this.dBRowVersion = null;

			this.SetDefaults();

			base.IsDirty = false;
		}
	
		/// <summary>
		/// this() runs first; the ID is written to the field directly, not through the setter, so
		/// the new object stays clean.
		/// </summary>
		public Location(int id) : this()
		{
			this.id = id;

			base.IsDirty = false;
		}

		/// <summary>
		/// this() builds fresh components first, and they are then replaced by the arguments.
		/// </summary>
		public Location(int id, bool isActive, string code, string description, string iPAddresses, double geoFenceLatitude, double geoFenceLongitude, double geoFenceRadius, ContactInfo contactInfo, CustomInfo customInfo, string notes, DateTime dateCreated, DateTime lastUpdated, byte[] dBRowVersion) : this()
		{
			this.id = id;

			this.isActive = isActive;
			this.code = code;
			this.description = description;
			this.iPAddresses = iPAddresses;
			this.geoFenceLatitude = geoFenceLatitude;
			this.geoFenceLongitude = geoFenceLongitude;
			this.geoFenceRadius = geoFenceRadius;
			this.contactInfo = contactInfo;
			this.customInfo = customInfo;
			this.notes = notes;				
			this.dateCreated = dateCreated;
			this.lastUpdated = lastUpdated;			
			this.dBRowVersion = dBRowVersion;			

			base.IsDirty = false;
		}

		#endregion // Constructors and Finalizers

		#region Clone

		/// <summary>
		/// Property setters mark the clone dirty, so the flag is cleared at the end. The components
		/// are cloned, but the DBRowVersion array is shared with the original.
		/// </summary>
		public Location Clone()
		{
			Location clone = new Location(this.contactInfo, this.customInfo);
			clone.ID = this.id;

			clone.IsActive = this.isActive;
			clone.Code = this.code;
			clone.Description = this.description;
			clone.IPAddresses = this.iPAddresses;
			clone.GeoFenceLatitude = this.geoFenceLatitude;
			clone.GeoFenceLongitude = this.geoFenceLongitude;
			clone.GeoFenceRadius = this.geoFenceRadius;
			// Calls Clone on the components, so a null ContactInfo or CustomInfo throws a
			// NullReferenceException here.
			clone.ContactInfo = this.contactInfo.Clone();
			clone.CustomInfo = this.customInfo.Clone();
			clone.Notes = this.notes;				
			clone.DateCreated = this.dateCreated;
			clone.LastUpdated = this.lastUpdated;			
			clone.DBRowVersion = this.dBRowVersion;			
			clone.IsDirty = false;

			return clone;
		}

		#endregion // Clone

		#region Copy

		/// <summary>
		/// Same as Clone except the ID is 0 and the components come from their CopyNew; dates and
		/// row version are carried over unchanged.
		/// </summary>
		public Location CopyNew()
		{
			Location copy = new Location(this.contactInfo, this.customInfo);

			copy.ID = 0;

			copy.IsActive = this.isActive;
			copy.Code = this.code;
			copy.Description = this.description;
			copy.IPAddresses = this.iPAddresses;
			copy.GeoFenceLatitude = this.geoFenceLatitude;
			copy.GeoFenceLongitude = this.geoFenceLongitude;
			copy.GeoFenceRadius = this.geoFenceRadius;
			copy.ContactInfo = this.contactInfo.CopyNew();
			copy.CustomInfo = this.customInfo.CopyNew();
			copy.Notes = this.notes;				
			copy.DateCreated = this.dateCreated;
			copy.LastUpdated = this.lastUpdated;			
			copy.DBRowVersion = this.dBRowVersion;			
			copy.IsDirty = false;

			return copy;
		}

		#endregion // Copy

		#region Public Properties

		public int ID
		{
			get
			{
				return this.id;
			}

			// The comparison keeps a write of the same value from marking the entity dirty.
			set
			{
				if (this.id != value)
				{
					this.id = value;
					base.IsDirty = true;
				}
			}
		}

		public bool IsActive
		{
			get
			{
				return this.isActive;
			}

			set
			{
				if (this.isActive != value)
				{
					this.isActive = value;
					base.IsDirty = true;
				}
			}
		}

		public string Code
		{
			get
			{
                return this.code;
			}

			set
			{
				if (this.code != value)
				{
					this.code = value;
					base.IsDirty = true;
				}
			}
		}

		public string Description
		{
			get
			{
                return this.description;
			}

			set
			{
				if (this.description != value)
				{
					this.description = value;
					base.IsDirty = true;
				}
			}
		}

		public string IPAddresses
		{
			get
			{
                return this.iPAddresses;
			}

			set
			{
				if (this.iPAddresses != value)
				{
					this.iPAddresses = value;
					base.IsDirty = true;
				}
			}
		}

		public double GeoFenceLatitude
		{
			get
			{
				return this.geoFenceLatitude;
			}

			set
			{
				// Doubles compare by value, but NaN never equals itself, so assigning NaN marks
				// the entity dirty every time.
				if (this.geoFenceLatitude != value)
				{
					this.geoFenceLatitude = value;
					base.IsDirty = true;
				}
			}
		}

		public double GeoFenceLongitude
		{
			get
			{
				return this.geoFenceLongitude;
			}

			set
			{
				if (this.geoFenceLongitude != value)
				{
					this.geoFenceLongitude = value;
					base.IsDirty = true;
				}
			}
		}

		public double GeoFenceRadius
		{
			get
			{
				return this.geoFenceRadius;
			}

			set
			{
				if (this.geoFenceRadius != value)
				{
					this.geoFenceRadius = value;
					base.IsDirty = true;
				}
			}
		}

		public ContactInfo ContactInfo
		{
			get
			{
				return this.contactInfo;
			}

			set
			{
				// Compares references, so assigning a different ContactInfo with equal contents
				// still marks the entity dirty.
				if (this.contactInfo != value)
				{
					this.contactInfo = value;
					base.IsDirty = true;
				}
			}
		}

		public CustomInfo CustomInfo
		{
			get
			{
				return this.customInfo;
			}

			set
			{
				if (this.customInfo != value)
				{
					this.customInfo = value;
					base.IsDirty = true;
				}
			}
		}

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
					base.IsDirty = true;
				}
			}
		}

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
					base.IsDirty = true;
				}
			}
		}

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
					base.IsDirty = true;
				}
			}
		}

		public byte[] DBRowVersion
		{
			get
			{
				return this.dBRowVersion;
			}

			set
			{
				// Arrays compare by reference, so a new array with the same bytes marks the entity
				// dirty.
				if (this.dBRowVersion != value)
				{
					this.dBRowVersion = value;
					base.IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Combines the entity's own flag with its components' flags, e.g. a clean Location whose
		/// ContactInfo was edited reports true. A null component counts as clean.
		/// </summary>
		public override bool IsDirty
		{
			get
			{
				bool isDirty = base.IsDirty;

				#region Components

				isDirty = isDirty || (this.ContactInfo != null && this.ContactInfo.IsDirty);
				isDirty = isDirty || (this.CustomInfo != null && this.CustomInfo.IsDirty);

				#endregion // Components

				return isDirty;
			}
		}

		#endregion // Public Properties
				
		#region To String Methods

		/// <summary>
		/// Returns only the description; a null description gives an empty string.
		/// </summary>
		public override string ToString()
		{
			string returnString = String.Empty;

			returnString += String.Format("{0}", this.description);

			return returnString;
		}

		#endregion // To String Methods
	}
}
