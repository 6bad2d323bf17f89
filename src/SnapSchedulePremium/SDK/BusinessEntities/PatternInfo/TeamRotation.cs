using System;
using System.Collections.Generic;
using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.PatternInfo
{
	/// <summary>
	/// A rotation change for a team.  Used to define whether the team is going to rotate through
	/// the shift pattern assigned to the team rotation.
	/// </summary>
	public class TeamRotation : BaseEntity
	{
		#region Constructors

		/// <summary>
		/// Constructs a new TeamRotation.
		/// </summary>
		public TeamRotation()
		{
			id = 0;
			description = string.Empty;
			shiftPattern = new ShiftPattern();
			// Defaults: week start day 1 and a rotation count of 6, the number of weeks between
			// passes through the pattern.
			weekStartDay = 1;
			rotationCount = 6;
			notes = string.Empty;
			dateCreated = DateTime.Now;
			lastUpdated = DateTime.Now;
			dBRowVersion = null;
			// The entries list is created once here and exposed read-only. Callers change its
			// contents but never replace the list itself.
			teamRotationEntries = new List<TeamRotationEntry>();
			SetDefaults();
			IsDirty = false;
		}

		
		/// <summary>
		/// Constructs a new TeamRotation with the specified reference to a pattern.
		/// </summary>
		/// <param name="shiftPattern">A reference to the shift pattern.</param>
		public TeamRotation(ShiftPattern shiftPattern)
		{
			id = 0;
			description = string.Empty;
			// The pattern is stored by reference and its dirty state feeds IsDirty.
			this.shiftPattern = shiftPattern;
			weekStartDay = 1;
			rotationCount = 6;
			notes = string.Empty;
			dateCreated = DateTime.Now;
			lastUpdated = DateTime.Now;
			dBRowVersion = null;
			teamRotationEntries = new List<TeamRotationEntry>();
			SetDefaults();
			IsDirty = false;
		}

		/// <summary>
		/// Constructs a new TeamRotation with the specified id.
		/// </summary>
		/// <param name="id">The id.</param>
		public TeamRotation(int id)
			: this()
		{
			this.id = id;
			IsDirty = false;
		}


		/// <summary>
		/// Constructs a new TeamRotation with the specified properties.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <param name="description">The description.</param>
		/// <param name="shiftPattern">The shiftPattern.</param>
		/// <param name="weekStartDay">The week start day.</param>
		/// <param name="rotationCount">The rotation count.</param>
		/// <param name="notes">The notes associated with this team rotation.</param>
		/// <param name="dateCreated">The system information indicating when this team rotation was created.</param>
		/// <param name="lastUpdated">The system information indicating when this team rotation was last updated.</param>
		/// <param name="dBRowVersion">The row version as defined in the database (used for concurrency checks).</param>
		public TeamRotation
			(
				int id, string description, ShiftPattern shiftPattern,
				int weekStartDay, int rotationCount, string notes,
				DateTime dateCreated, DateTime lastUpdated,
				byte[] dBRowVersion
			)
			: this()
		{
			// Chains to the parameterless constructor, which supplies the empty entries list. The
			// list is not passed in as a parameter and stays empty until filled.
			this.id = id;
			this.description = description;
			this.shiftPattern = shiftPattern;
			this.weekStartDay = weekStartDay;
			this.rotationCount = rotationCount;
			this.notes = notes;
			this.dateCreated = dateCreated;
			this.lastUpdated = lastUpdated;
			this.dBRowVersion = dBRowVersion;
			IsDirty = false;
		}

		#endregion


		#region Methods

		/// <summary>
		/// Clones the TeamRotation.
		/// </summary>
		/// <returns>The cloned TeamRotation.</returns>
		public TeamRotation Clone()
		{
			// Each assignment below goes through a setter that may raise the dirty flag, so the
			// reset at the end must stay last.
			TeamRotation teamRotationClone = new TeamRotation(shiftPattern);

			teamRotationClone.ID = id;
			teamRotationClone.Description = description;
			// The shared pattern passed to the constructor is replaced with an independent clone.
			teamRotationClone.ShiftPattern = shiftPattern.Clone();
			teamRotationClone.WeekStartDay = weekStartDay;
			teamRotationClone.RotationCount = rotationCount;
			teamRotationClone.Notes = notes;

			teamRotationClone.DateCreated = dateCreated;
			teamRotationClone.LastUpdated = lastUpdated;
			teamRotationClone.DBRowVersion = dBRowVersion;

			// The team rotation entries must be cloned explicitly to avoid references
			// to the orignal edited team rotation entries within the cloned team rotation
			teamRotationClone.TeamRotationEntries.Clear();
			// Each entry is cloned individually so the two rotations share no entry objects.
			foreach (TeamRotationEntry teamRotationEntry in TeamRotationEntries)
			{
				teamRotationClone.TeamRotationEntries.Add(teamRotationEntry.Clone());
			}

			// Clears the flag raised by the setters above. A pattern clone that reports dirty
			// would still make the result dirty.
			teamRotationClone.IsDirty = false;
			return teamRotationClone;
		}


		/// <summary>
		/// Copies the team rotation as a new team rotation.  The new team rotation will not exist in the data store until saved.
		/// </summary>
		/// <returns>The copied (new) team rotation.</returns>
		public TeamRotation CopyNew()
		{
			TeamRotation teamRotationClone = new TeamRotation(shiftPattern);

			// ID 0 marks the copy as not yet stored. Entries are added with CopyNew so they are
			// new as well.
			teamRotationClone.ID = 0;
			teamRotationClone.Description = description;
			teamRotationClone.ShiftPattern = shiftPattern.Clone();
			teamRotationClone.WeekStartDay = weekStartDay;
			teamRotationClone.RotationCount = rotationCount;
			teamRotationClone.Notes = notes;

			teamRotationClone.DateCreated = dateCreated;
			teamRotationClone.LastUpdated = lastUpdated;
			teamRotationClone.DBRowVersion = dBRowVersion;

			// The team rotation entries must be copied as new explicitly to avoid references
			// to the orignal edited team rotation entries within the cloned team rotation
			foreach (TeamRotationEntry teamRotationEntry in TeamRotationEntries)
			{
				teamRotationClone.TeamRotationEntries.Add(teamRotationEntry.CopyNew());
			}

			teamRotationClone.IsDirty = false;
			return teamRotationClone;
		}


		#endregion


		#region Properties


		/// <summary>
		/// Gets or sets the team rotation ID.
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
		/// Gets or sets the description.
		/// </summary>
		public string Description
		{
			get
			{
				return description;
			}
			set
			{
				if (description != value)
				{
					description = value;
					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Gets or sets the shift pattern.
		/// </summary>
		/// <value>The shift pattern.</value>
		public ShiftPattern ShiftPattern
		{
			get
			{
				return shiftPattern;
			}
			set
			{
				if (shiftPattern != value)
				{
					shiftPattern = value;
					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Gets or sets the week start day.
		/// </summary>
		public int WeekStartDay
		{
			get
			{
				return weekStartDay;
			}
			set
			{
				if (weekStartDay != value)
				{
					weekStartDay = value;
					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Gets or sets the rotation count.  This is the number of weeks between 
		/// each rotation through the shift pattern.
		/// </summary>
		public int RotationCount
		{
			get
			{
				return rotationCount;
			}
			set
			{
				if (rotationCount != value)
				{
					rotationCount = value;
					IsDirty = true;
				}
			}
		}


		/// <summary>
		/// Gets or sets the notes associated with this team rotation.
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
		/// Gets or sets the date this team rotation was created.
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
		/// Gets or sets the last date this team rotation was updated.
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
		/// Gets the team rotation entries.
		/// </summary>
		public List<TeamRotationEntry> TeamRotationEntries
		{
			get
			{
				return teamRotationEntries;
			}
		}

		/// <summary>
		/// Gets or sets the database row version for the team rotation.
		/// </summary>
		public byte[] DBRowVersion
		{
			get
			{
				return dBRowVersion;
			}
			set
			{
				// Arrays compare by reference, so assigning any different array instance counts as
				// a change.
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
				// Only the rotation's own flag and the pattern are checked. Adding, removing or
				// editing entries does not make the rotation dirty.
				isDirty |= shiftPattern != null && shiftPattern.IsDirty;
				return isDirty;
			}
		}


		/// <summary>
		/// Default ToString() method.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			string represent = string.Empty;
			represent += string.Format("{0}", description);
			return represent;
		}
		#endregion


		#region Private Members

		private int id;
		private string description = string.Empty;
		private ShiftPattern shiftPattern;
		private int weekStartDay = 1;
		private int rotationCount = 6;
		private string notes = string.Empty;
		private DateTime dateCreated = DateTime.Now;
		private DateTime lastUpdated = DateTime.Now;
		private byte[] dBRowVersion;
		private List<TeamRotationEntry> teamRotationEntries;

		#endregion
	}
}
