/*
 * Holds one software version record (an id, a version string, a description, a release date,
 * created and updated timestamps, and a row-version byte array) and tracks whether it has changed
 * since it was loaded or built. Each property setter raises IsDirty only when the new value
 * differs from the stored one, while constructors write the fields directly and then clear
 * IsDirty. Clone and CopyNew build copies through the setters and clear the flag last, and
 * ToString returns only the description.
 */
using System;

using TORSATRA.Framework.SDK;

using TORSATRA.SqlDriver.SDK;

using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;


namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Misc
{
    public class SoftwareVersionHistory : BaseEntity
    {
        #region Member Variables

        private int id = 0;
        private String version = String.Empty;
        private String description = String.Empty;
        /// <summary>
        /// Today has no time part, unlike the two Now timestamps below, so a new record's release
        /// date is midnight of the current day.
        /// </summary>
        private DateTime releaseDate = DateTime.Today;
        private DateTime dateCreated = DateTime.Now;
        private DateTime lastUpdated = DateTime.Now;
        /// <summary>
        /// Null on a new instance; the setter compares arrays by reference, so a different array
        /// with the same bytes still counts as a change.
        /// </summary>
        private byte[] dBRowVersion = null;

        #endregion Member Variables

        #region Constructors

        public SoftwareVersionHistory()
        {
            id = 0;
            version = String.Empty;
            description = String.Empty;
            releaseDate = DateTime.Today;
            dateCreated = DateTime.Now;
            lastUpdated = DateTime.Now;
            dBRowVersion = null;
            // Runs after the fields are reset, and IsDirty is cleared afterwards, so the new
            // object starts unchanged whatever this step does.
            SetDefaults();
            IsDirty = false;
        }

        public SoftwareVersionHistory(int id)
            : this()
        {
            // Written to the field rather than through ID, so the setter's dirty marking is
            // bypassed; the flag is still cleared again below.
            this.id = id;
            IsDirty = false;
        }

        public SoftwareVersionHistory(int id, String version, String description, DateTime releaseDate, DateTime dateCreated, DateTime lastUpdated, byte[] dBRowVersion)
            : this()
        {
            this.id = id;
            this.version = version;
            this.description = description;
            this.releaseDate = releaseDate;
            this.dateCreated = dateCreated;
            this.lastUpdated = lastUpdated;
            this.dBRowVersion = dBRowVersion;
            IsDirty = false;
        }

        #endregion Constructors

        #region Public Methods

        public SoftwareVersionHistory Clone()
        {
            // The initializer goes through the setters, which mark the copy dirty wherever a value
            // differs from the defaults, so IsDirty = false must stay last; the copy shares this
            // instance's DBRowVersion array rather than a copy of it.
            return new SoftwareVersionHistory()
            {
                ID = this.id,
                Version = this.version,
                Description = this.description,
                ReleaseDate = this.releaseDate,
                DateCreated = this.dateCreated,
                LastUpdated = this.lastUpdated,
                DBRowVersion = this.dBRowVersion,
                IsDirty = false
            };
        }

        /// <summary>
        /// Same as Clone except that ID is 0, so the copy carries the data without this record's
        /// identity.
        /// </summary>
        public SoftwareVersionHistory CopyNew()
        {
            return new SoftwareVersionHistory()
            {
                ID = 0,
                Version = this.version,
                Description = this.description,
                ReleaseDate = this.releaseDate,
                DateCreated = this.dateCreated,
                LastUpdated = this.lastUpdated,
                DBRowVersion = this.dBRowVersion,
                IsDirty = false
            };
        }

        #endregion Public Methods

        #region Public Properties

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

	    public String Version
	    {
		    get
		    {
			    return version;
		    }
		    set 
		    {
			    // String != compares contents, so assigning an equal string does not mark the
			    // record dirty.
			    if (version != value)
			    {
				    version = value; 
				    IsDirty = true;
			    }
            }
        }
	    public String Description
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
	    public DateTime ReleaseDate
	    {
		    get
		    {
			    return releaseDate;
		    }
		    set 
		    {
			    if (releaseDate != value)
			    {
				    releaseDate = value; 
				    IsDirty = true;
			    }
            }
        }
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
	    public byte[] DBRowVersion
	    {
		    get
		    {
			    return dBRowVersion;
		    }
		    set 
		    {
			    // This is a reference comparison: assigning the same array object leaves IsDirty
			    // untouched, even if its bytes were changed in place.
			    if (dBRowVersion != value)
			    {
				    dBRowVersion = value; 
				    IsDirty = true;
			    }
            }
        }

        public override bool IsDirty
        {
            get
            {
                bool retVal = base.IsDirty;
                return retVal;
            }
        }

        /// <summary>
        /// Yields just the description, so an empty description gives an empty string.
        /// </summary>
        public override String ToString()
        {
            String retVal = String.Empty;

            retVal += String.Format("{0}", description);

            return retVal;
        }

        #endregion Public Properties
    }
}
