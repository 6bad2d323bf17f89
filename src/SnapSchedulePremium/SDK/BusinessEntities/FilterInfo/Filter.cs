/*
 * Holds a filter record (id, code, description, type definition, timestamps, row-version bytes and
 * a list of entries) and tracks whether it has changed since it was built or loaded. Each property
 * setter raises the inherited dirty flag only when the value differs, while the constructors and
 * both copy methods reset the flag at the end. Clone keeps the identity for an exact copy, whereas
 * CopyNew zeroes the id and copies entries through their own CopyNew.
 */
using System;
using System.Collections.Generic;

using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.FilterInfo
{
	public class Filter : BaseEntity
	{
		#region Member Variables
		
		private int id;
		private string code = string.Empty;
		private string description = string.Empty;
		/// <summary>
		/// Never null after the parameterless constructor, but the Definition overload stores
		/// whatever it is given.
		/// </summary>
		private Definition filterType;
		private DateTime dateCreated = DateTime.Now;
		private DateTime lastUpdated = DateTime.Now;
		private byte[] dBRowVersion;

		private List<FilterEntry> filterEntries;

		#endregion Member Variables
		#region Constructors

		public Filter()
		{
			this.id = 0;
			this.code = string.Empty;
			this.description = string.Empty;
			this.filterType = new Definition();
			this.dateCreated = DateTime.Now;
			this.lastUpdated = DateTime.Now;
			this.dBRowVersion = null;
			this.filterEntries = new List<FilterEntry>();

			// Defaults are applied after the fields are set, so the flag is cleared afterwards to
			// stop them counting as user edits.
			this.SetDefaults();
			this.IsDirty = false;
		}		

		public Filter(Definition filterType)
		{
			this.id = 0;
			this.code = string.Empty;
			this.description = string.Empty;
			this.filterType = filterType;
			this.dateCreated = DateTime.Now;
			this.lastUpdated = DateTime.Now;
			this.dBRowVersion = null;
			this.filterEntries = new List<FilterEntry>();

			this.SetDefaults();
			this.IsDirty = false;
		}		
		
		/// <summary>
		/// Runs the parameterless constructor first, so the defaults and the empty entry list exist
		/// before the id is applied.
		/// </summary>
		public Filter(int id) :
			this()
		{
			this.id = id;
			this.IsDirty = false;
		}		

		public Filter(
			int id,
			string code,
			string description,
			Definition filterType,
			DateTime dateCreated,
			DateTime lastUpdated,
			byte[] dBRowVersion) : 
			this()
		{
			this.id = id;
			this.code = code;
			this.description = description;
			this.filterType = filterType;
			this.dateCreated = dateCreated;
			this.lastUpdated = lastUpdated;
			this.dBRowVersion = dBRowVersion;
			this.IsDirty = false;
		}

		#endregion Constructors
		#region Methods

		public Filter Clone()
		{
			Filter entry = new Filter(this.filterType);

			entry.ID = this.id;
			entry.Code = this.code;
			entry.Description = this.description;
			// The clone gets its own Definition copy, which differs by reference and so sets the
			// flag, which is reset below.
			entry.FilterType = this.filterType.Clone();
			entry.DateCreated = this.dateCreated;
			entry.LastUpdated = this.lastUpdated;
			// Only the array reference is assigned, so the original and the copy share one
			// row-version array.
			entry.DBRowVersion = this.dBRowVersion;

			// Ensures the copy holds only cloned entries, even if the constructor's defaults added
			// any.
			entry.FilterEntries.Clear();
			foreach(FilterEntry filterEntry in this.FilterEntries)
			{
				entry.FilterEntries.Add(filterEntry.Clone());
			}

			entry.IsDirty = false;
			return entry;
		}

		public Filter CopyNew()
		{
			Filter entry = new Filter(this.filterType);

			// A zero id marks the copy as a new record rather than the stored one.
			entry.ID = 0;
			entry.Code = this.code;
			entry.Description = this.description;
			entry.FilterType = this.filterType.Clone();
			entry.DateCreated = this.dateCreated;
			entry.LastUpdated = this.lastUpdated;
			entry.DBRowVersion = this.dBRowVersion;

			foreach(FilterEntry filterEntry in this.FilterEntries)
			{
				entry.FilterEntries.Add(filterEntry.CopyNew());
			}

			entry.IsDirty = false;
			return entry;
		}

		#endregion Methods
		#region Properties

		public int ID
		{
			get { return this.id; }
			set
			{
				if(this.id != value)
				{
					this.id = value;
					this.IsDirty = true;
				}
			}
		}

		public string Code
		{
			get { return this.code; }
			set
			{
				if(this.code != value)
				{
					this.code = value;
					this.IsDirty = true;
				}
			}
		}

		public string Description
		{
			get { return this.description; }
			set
			{
				if(this.description != value)
				{
					this.description = value;
					this.IsDirty = true;
				}
			}
		}

		public Definition FilterType
		{
			get { return this.filterType; }
			set
			{
				// Compared by reference, so an equal but separate Definition still marks the
				// filter dirty.
				if(!object.ReferenceEquals(this.filterType, value))
				{
					this.filterType = value;
					this.IsDirty = true;
				}
			}
		}

		public DateTime DateCreated
		{
			get { return this.dateCreated; }
			set
			{
				if(this.dateCreated != value)
				{
					this.dateCreated = value;
					this.IsDirty = true;
				}
			}
		}

		public DateTime LastUpdated
		{
			get { return this.lastUpdated; }
			set
			{
				if(this.lastUpdated != value)
				{
					this.lastUpdated = value;
					this.IsDirty = true;
				}
			}
		}

		public byte[] DBRowVersion
		{
			get { return this.dBRowVersion; }
			set
			{
				// Array inequality is reference-based, so assigning a new array with the same
				// bytes still sets the dirty flag.
				if(this.dBRowVersion != value)
				{
					this.dBRowVersion = value;
					this.IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Only a getter is provided. Adding or removing entries does not affect IsDirty, which
		/// reads just the base flag and the type definition.
		/// </summary>
		public List<FilterEntry> FilterEntries
		{
			get { return this.filterEntries; }
		}

		public override bool IsDirty
		{
			// Only the getter is overridden, so assignments go to the base flag. For example, if
			// the base flag is false and the filterType is dirty, the result is true.
			get
			{
				bool isDirty = base.IsDirty;

				if(this.filterType != null)
				{
					isDirty |= this.filterType.IsDirty;
				}

				return isDirty;
			}
		}

		#endregion Properties

		public override string ToString()
		{
			string txt = string.Empty;

			// A null description formats as an empty string, so the result is never null.
			txt += string.Format("{0}", this.description);

			return (txt);
		}
	}
}
