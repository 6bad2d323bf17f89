/*
 * Holds one non-working day of a business as an in-memory entity with change tracking. Each
 * property setter compares the new value with the stored one and sets IsDirty only when they
 * differ. The constructors, Clone and CopyNew all end by clearing IsDirty, so a newly built or
 * copied object reads as unchanged until a caller edits it. ToString renders the description and
 * the short date for display.
 */
using System;
using System.Text;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;
using TORSATRA.Framework.SDK.Localization;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedulePremium.SDK.Schema;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.BusinessInfo
{
	public class NonWorkingDay : BaseEntity
    {
		private int id;
		private int businessInformationID;
		private string description = string.Empty;
		private DateTime date = DateTime.Today;

		private DateTime dateCreated = DateTime.Now;
		private DateTime lastUpdated = DateTime.Now;
		private byte[] dBRowVersion;

		public NonWorkingDay()
		{
			this.id = 0;
			this.businessInformationID = 0;
			this.description = string.Empty;
			this.date = DateTime.Today;
			this.dateCreated = DateTime.Now;
			this.lastUpdated = DateTime.Now;
			this.dBRowVersion = null;
			// SetDefaults comes from the base type and runs after every field has been assigned.
			// IsDirty is cleared on the next line, so the new object starts clean whatever
			// SetDefaults changed.
			this.SetDefaults();
			this.IsDirty = false;
		}

		public NonWorkingDay(int id) : this()
		{
			this.id = id;
			this.IsDirty = false;
		}

        #region CopyConstructor
        /// <summary>
        /// Chaining to the parameterless constructor first gives every field its default and runs
        /// SetDefaults. The supplied values then overwrite the fields directly, bypassing the
        /// setters, and the object still ends clean.
        /// </summary>
        public NonWorkingDay(int id, int businessInformationID, string description, DateTime date, DateTime dateCreated, DateTime lastUpdated, byte[] dBRowVersion)
			: this()
		{
			this.id = id;
			this.businessInformationID = businessInformationID;
			this.description = description;
			this.date = date;
			this.dateCreated = dateCreated;
			this.lastUpdated = lastUpdated;
			this.dBRowVersion = dBRowVersion;
			this.IsDirty = false;
        }
        #endregion

        #region Clone
        public NonWorkingDay Clone()
        {
            // The copy is filled through the property setters, which mark it dirty on every value
            // that differs from the defaults. That is why IsDirty is reset at the end. The
            // DBRowVersion array is shared by reference, not duplicated.
            NonWorkingDay result = new NonWorkingDay();

            result.ID = this.ID;
            result.BusinessInformationID = this.BusinessInformationID;
            result.Description = this.Description;
            result.Date = this.Date;
            result.DateCreated = this.DateCreated;
            result.LastUpdated = this.LastUpdated;
            result.DBRowVersion = this.DBRowVersion;
            result.IsDirty = false;

            return result;
        }
        #endregion

        #region CopyNew
        /// <summary>
        /// Works like Clone, except that ID is forced to 0, the same value a fresh constructor
        /// already holds, so the copy carries no ID of its own.
        /// </summary>
        public NonWorkingDay CopyNew()
        {
            NonWorkingDay result = new NonWorkingDay();
            result.ID = 0;
            result.BusinessInformationID = this.BusinessInformationID;
            result.Description = this.Description;
            result.Date = this.Date;
            result.DateCreated = this.DateCreated;
            result.LastUpdated = this.LastUpdated;
            result.DBRowVersion = this.DBRowVersion;
            result.IsDirty = false;
            return result;
        }
        #endregion

        #region Properties

        public int ID
		{
			get { return this.id; }
			set
			{
				if (this.id != value)
				{
					this.id = value;
					this.IsDirty = true;
				}
			}
		}

		public int BusinessInformationID
		{
			get { return this.businessInformationID; }
			set
			{
				if (this.businessInformationID != value)
				{
					this.businessInformationID = value;
					this.IsDirty = true;
				}
			}
		}

		public string Description
		{
			get { return this.description; }
			set
			{
				// String inequality compares content, so assigning the same text again leaves
				// IsDirty untouched.
				if (this.description != value)
				{
					this.description = value;
					this.IsDirty = true;
				}
			}
		}

		public DateTime Date
		{
			get { return this.date; }
			set
			{
				if (this.date != value)
				{
					this.date = value;
					this.IsDirty = true;
				}
			}
		}

		public DateTime DateCreated
		{
			get { return this.dateCreated; }
			set
			{
				if (this.dateCreated != value)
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
				if (this.lastUpdated != value)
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
				// Byte arrays compare by reference here, so assigning a different array with
				// identical contents still marks the entity dirty.
				if (this.dBRowVersion != value)
				{
					this.dBRowVersion = value;
					this.IsDirty = true;
				}
			}
        }
        #endregion

        /// <summary>
        /// Adds no logic of its own; the value is whatever the base class tracks.
        /// </summary>
        public override bool IsDirty
        {
            get
            {
                bool isDirty = base.IsDirty;
                return isDirty;
            }
        }

        #region ToString
        public override string ToString()
		{
            // For example, description "Holiday" gives "Holiday, " followed by the date in the
            // current culture's short date format. The time part is dropped.
            StringBuilder result = new StringBuilder(string.Empty);
            result.AppendFormat("{0}", this.description);
            result.AppendFormat(", {0}", this.date.ToShortDateString());
            return result.ToString();
		}
        #endregion
	}
}
