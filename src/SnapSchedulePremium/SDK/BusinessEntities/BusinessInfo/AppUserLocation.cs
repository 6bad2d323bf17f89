/*
 * Holds one link between a user and a location, with change tracking. Each property setter marks
 * the entity dirty only when the new value differs, and the IsDirty override also reports changes
 * inside the owned Location. Every constructor ends by clearing the dirty flag, so a newly built
 * or loaded object starts clean. Clone and CopyNew both build a copy with its own cloned Location;
 * CopyNew differs only in setting ID to 0.
 */
using System;

using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.BusinessInfo
{
    public class AppUserLocation : BaseEntity
    {
        private int id;
        private int appUserID;
        private Location location;
        private DateTime dateCreated;
        private DateTime lastUpdated;
        private byte[] dBRowVersion;

        public AppUserLocation()
        {
            this.id = 0;
            this.appUserID = 0;
            this.location = new Location();
            this.dateCreated = DateTime.Now;
            this.lastUpdated = DateTime.Now;
            this.dBRowVersion = null;

            // SetDefaults runs before the flag is cleared, so any change it makes does not leave
            // the new object marked dirty.
            this.SetDefaults();
            this.IsDirty = false;
        }

        public AppUserLocation(Location location)
        {
            this.id = 0;
            this.appUserID = 0;
            this.location = location;
            this.dateCreated = DateTime.Now;
            this.lastUpdated = DateTime.Now;
            this.dBRowVersion = null;

            this.SetDefaults();
            this.IsDirty = false;
        }

        /// <summary>
        /// Chains to the parameterless constructor, which creates a new Location; the ID is then
        /// written straight to the field and the flag is cleared again.
        /// </summary>
        public AppUserLocation(int id)
            : this()
        {
            this.id = id;
            this.IsDirty = false;
        }

        /// <summary>
        /// Chaining through this() first creates a default Location, which is then replaced by the
        /// one passed in. All values are written straight to fields, so no setter logic runs.
        /// </summary>
        public AppUserLocation(int id, int appUserID, Location location, DateTime dateCreated, DateTime lastUpdated, byte[] dBRowVersion)
            : this()
        {
            this.id = id;
            this.appUserID = appUserID;
            this.location = location;
            this.dateCreated = dateCreated;
            this.lastUpdated = lastUpdated;
            this.dBRowVersion = dBRowVersion;
            this.IsDirty = false;
        }

        /// <summary>
        /// The initializer runs after the constructor and goes through the property setters, which
        /// set the dirty flag, so IsDirty = false must stay last. Location is replaced with a clone
        /// so that edits to the copy do not reach the original, while DBRowVersion receives the
        /// same array reference.
        /// </summary>
        public AppUserLocation Clone()
        {
            return new AppUserLocation(this.location)
            {
                ID = this.id,
                AppUserID = this.appUserID,
                Location = this.location.Clone(),
                DateCreated = this.dateCreated,
                LastUpdated = this.lastUpdated,
                DBRowVersion = this.dBRowVersion,
                IsDirty = false
            };
        }

        public AppUserLocation CopyNew()
        {
            return new AppUserLocation(this.location)
            {
                ID = 0,
                AppUserID = this.appUserID,
                Location = this.location.Clone(),
                DateCreated = this.dateCreated,
                LastUpdated = this.lastUpdated,
                DBRowVersion = this.dBRowVersion,
                IsDirty = false
            };
        }

        #region Properties

        public int ID
        {
            get { return this.id; }
            set
            {
                if (this.id != value)
                {
                    this.id = value;
                    base.IsDirty = true;
                }
            }
        }

        public int AppUserID
        {
            get { return this.appUserID; }
            set
            {
                if (this.appUserID != value)
                {
                    this.appUserID = value;
                    base.IsDirty = true;
                }
            }
        }

        public Location Location
        {
            get { return this.location; }
            set
            {
                if (this.location != value)
                {
                    this.location = value;
                    base.IsDirty = true;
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
                    base.IsDirty = true;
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
                    base.IsDirty = true;
                }
            }
        }

        public byte[] DBRowVersion
        {
            get { return this.dBRowVersion; }
            set
            {
                // Arrays compare by reference here, so assigning a new array with the same bytes
                // still marks the entity dirty.
                if (this.dBRowVersion != value)
                {
                    this.dBRowVersion = value;
                    base.IsDirty = true;
                }
            }
        }

        #endregion
        #region Dirty

        /// <summary>
        /// Combines the entity's own flag with the Location's, so editing the owned Location makes
        /// this entity dirty even though none of its own setters ran. A null Location counts as
        /// clean.
        /// </summary>
        public override bool IsDirty
        {
            get
            {
                bool result = base.IsDirty;

                if (this.location != null) result = result || this.location.IsDirty;

                return result;
            }
        }

        #endregion
        #region Misc

        /// <summary>
        /// Returns an empty string for every instance.
        /// </summary>
        public override string ToString()
        {
            string result = string.Empty;

            return result;
        }

        #endregion
    }
}
