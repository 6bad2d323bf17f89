/*
 * Holds one shift pattern record and its list of ShiftPatternEntry children, and tracks unsaved
 * changes through the inherited IsDirty flag. Each property setter raises the flag only when the
 * new value differs from the stored one. The constructors write fields directly and clear the flag
 * last, so a newly built or loaded pattern starts clean. Clone makes a deep copy that keeps the
 * ID, while CopyNew makes a copy with ID 0 whose entries come from each child's own CopyNew, ready
 * to be saved as a new record.
 */
using System;
using System.Collections.Generic;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.PatternInfo
{
	public class ShiftPattern : BaseEntity
    {
		#region Fields

		private int id;
		private string description = string.Empty;
		private int dayCount = 7;
		private int patternCount = 5;
		private string notes = string.Empty;
		private DateTime dateCreated = DateTime.Now;
		private DateTime lastUpdated = DateTime.Now;
		private byte[] dBRowVersion;

		private List<ShiftPatternEntry> shiftPatternEntries;
		
		#endregion

		#region Constructors

		/// <summary>
		/// SetDefaults runs after the fields and the empty entry list are in place but before the
		/// flag is cleared, so anything it changes does not leave a new pattern marked dirty.
		/// </summary>
		public ShiftPattern()
		{
			// Default values.
			id = 0;
			description = string.Empty;
			dayCount = 7;
			patternCount = 5;
			notes = string.Empty;
			dateCreated = DateTime.Now;
			lastUpdated = DateTime.Now;
			dBRowVersion = null;

			shiftPatternEntries = new List<ShiftPatternEntry>();

			SetDefaults();

			// Now clear the IsDirty flag.
			IsDirty = false;
		}

		/// <summary>
		/// Chains to the parameterless constructor for defaults and the empty entry list, then sets
		/// the field directly so the ID alone does not mark the pattern dirty.
		/// </summary>
		public ShiftPattern(int id):this()
		{
			this.id = id;

			// Now clear the IsDirty flag.
			IsDirty = false;
		}

		/// <summary>
		/// Writes the loaded values straight into the fields, bypassing the setters; the entry list
		/// stays as the parameterless constructor left it.
		/// </summary>
		public ShiftPattern(int id, string description, int dayCount, int patternCount, string notes, DateTime dateCreated, DateTime lastUpdated, byte[] dBRowVersion):this()
		{
			this.id = id;
			this.description = description;
			this.dayCount = dayCount;
			this.patternCount = patternCount;
			this.notes = notes;
			this.dateCreated = dateCreated;
			this.lastUpdated = lastUpdated;
			this.dBRowVersion = dBRowVersion;

			// Now clear the IsDirty flag.
			IsDirty = false;
		}

		/// <summary>
		/// Copies through the property setters, which mark the copy dirty, hence the reset before
		/// returning; the DBRowVersion array is shared by reference with the source, not
		/// duplicated.
		/// </summary>
		public ShiftPattern Clone()
		{
			ShiftPattern entity = new ShiftPattern();
			entity.ID = this.id; 
			entity.Description = this.description;
			entity.DayCount = this.dayCount;
			entity.PatternCount = this.patternCount;
			entity.Notes = this.notes;
			entity.DateCreated = this.dateCreated;
			entity.LastUpdated = this.lastUpdated;
			entity.DBRowVersion = this.dBRowVersion;


			// Empties the list before adding a deep copy of each entry, so the copy holds exactly
			// the source's entries and nothing else.
			entity.ShiftPatternEntries.Clear();
			foreach(ShiftPatternEntry child in this.ShiftPatternEntries)
			{
				entity.ShiftPatternEntries.Add(child.Clone());
			}

			entity.IsDirty = false;
			return entity;
		}

		/// <summary>
		/// Unlike Clone, the copy gets ID 0 and its entries come from each child's CopyNew, but the
		/// timestamps and the DBRowVersion reference are carried over unchanged.
		/// </summary>
		public ShiftPattern CopyNew()
		{
			ShiftPattern entity = new ShiftPattern();
			entity.ID = 0; 
			entity.Description = this.description;
			entity.DayCount = this.dayCount;
			entity.PatternCount = this.patternCount;
			entity.Notes = this.notes;
			entity.DateCreated = this.dateCreated;
			entity.LastUpdated = this.lastUpdated;
			entity.DBRowVersion = this.dBRowVersion;


			foreach(ShiftPatternEntry child in this.ShiftPatternEntries)
			{
				entity.ShiftPatternEntries.Add(child.CopyNew());
			}

			entity.IsDirty = false;
			return entity;
		}

 		#endregion

		#region Public Properties

		public int ID
		{
			get { return this.id; }
			set
			{
				if(this.id != value)
				{
					this.id = value;
					IsDirty = true;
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
					IsDirty = true;
				}
			}
		}

		public int DayCount
		{
			get { return this.dayCount; }
			set
			{
				if(this.dayCount != value)
				{
					this.dayCount = value;
					IsDirty = true;
				}
			}
		}

		public int PatternCount
		{
			get { return this.patternCount; }
			set
			{
				if(this.patternCount != value)
				{
					this.patternCount = value;
					IsDirty = true;
				}
			}
		}

		public string Notes
		{
			get { return this.notes; }
			set
			{
				if(this.notes != value)
				{
					this.notes = value;
					IsDirty = true;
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
					IsDirty = true;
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
					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Arrays compare by reference here, so assigning a different array with the same bytes
		/// still marks the pattern dirty.
		/// </summary>
		public byte[] DBRowVersion
		{
			get { return this.dBRowVersion; }
			set
			{
				if(this.dBRowVersion != value)
				{
					this.dBRowVersion = value;
					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Returns the live list itself; adding or removing entries does not touch this pattern's
		/// IsDirty flag.
		/// </summary>
		public List<ShiftPatternEntry> ShiftPatternEntries
		{
			get { return shiftPatternEntries; }
		}


		#endregion

		#region Public Methods

		/// <summary>
		/// Reports only the base flag, so changes made inside ShiftPatternEntries are not reflected
		/// here.
		/// </summary>
		public override bool IsDirty
		{
			get
			{
				bool isDirty = base.IsDirty;
				return isDirty;
			} 
		}

		/// <summary>
		/// Returns the description alone; a null description formats as an empty string.
		/// </summary>
		public override String ToString()
		{
			string output = string.Empty;
			output += string.Format("{0}", description);
			return output;
		}
		#endregion
	}
}
