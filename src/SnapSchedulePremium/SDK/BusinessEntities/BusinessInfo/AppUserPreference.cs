using System;

using System.Xml.Serialization;

using TORSATRA.Framework.SDK;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.BusinessInfo
{
    /// <summary>
    /// <para>Summary description for AppUserPreference.</para>
    /// <para>Code generated on 10/30/2016 2:44:57 PM.</para>
    /// <para>Standard Base: 1.0.10.</para>
    /// </summary>
    public class AppUserPreference : Base.BaseEntity
    {
        /// <summary>
        /// A per-user preference with a category, two descriptions and four free-form string
        /// values. Every property setter marks the entity dirty only when the value actually
        /// changes.
        /// </summary>
        private int id;
        private int appUserPreferenceCategoryID;
        private int appUserID;
        private byte[] dBRowVersion;
        private string description = string.Empty;
        private string shortDescription = string.Empty;
        private string value1 = string.Empty;
        private string value2 = string.Empty;
        private string value3 = string.Empty;
        private string value4 = string.Empty;
        /// <summary>
        /// These defaults use local time, not UTC.
        /// </summary>
        private DateTime dateCreated = DateTime.Now;
        private DateTime lastUpdated = DateTime.Now;

        /// <summary>
        /// <para>Default constructor.</para>
        /// <para>Code generated on 10/30/2016 2:44:57 PM.</para>
        /// <para>Standard Base: 1.0.10.</para>
        /// </summary>
        public AppUserPreference()
            : base()
        {
            this.id = 0;
            this.appUserPreferenceCategoryID = 0;
            this.description = string.Empty;
            this.shortDescription = string.Empty;
            this.value1 = string.Empty;
            this.value2 = string.Empty;
            this.value3 = string.Empty;
            this.value4 = string.Empty;
            this.appUserID = 0;
            this.dateCreated = DateTime.Now;
            this.lastUpdated = DateTime.Now;
            this.dBRowVersion = null;

            // Defaults applied here do not count as changes, so the dirty flag is cleared after
            // them.
            this.SetDefaults();
            base.IsDirty = false;
        }
        /// <summary>
        /// <para>Constructor with primary key.</para>
        /// <para>Code generated on 10/30/2016 2:44:57 PM.</para>
        /// <para>Standard Base: 1.0.10.</para>
        /// </summary>
        /// <param name="id">The ID.</param>
        public AppUserPreference(int id)
            : this()
        {
            // Setting the key directly bypasses the setter, so the entity stays clean.
            this.id = id;
            base.IsDirty = false;

        }
        /// <summary>
        /// <para>Full constructor.</para>
        /// <para>Code generated on 10/30/2016 2:44:57 PM.</para>
        /// <para>Standard Base: 1.0.10.</para>
        /// </summary>
        /// <param name="id">The ID.</param>
        /// <param name="appUserPreferenceCategoryID">The AppUserPreferenceCategory ID.</param>
        /// <param name="description">The Description.</param>
        /// <param name="shortDescription">The ShortDescription.</param>
        /// <param name="value1">The Value1.</param>
        /// <param name="value2">The Value2.</param>
        /// <param name="value3">The Value3.</param>
        /// <param name="value4">The Value4.</param>
        /// <param name="appUserID">The AppUser ID.</param>
        /// <param name="dateCreated">The DateCreated.</param>
        /// <param name="lastUpdated">The LastUpdated.</param>
        /// <param name="dBRowVersion">The DBRowVersion.</param>
        public AppUserPreference(int id, int appUserPreferenceCategoryID, string description, string shortDescription, string value1, string value2, string value3, string value4, int appUserID, DateTime dateCreated, DateTime lastUpdated, byte[] dBRowVersion)
            : this()
        {
            // Runs after this(), so these arguments overwrite any values set by SetDefaults.
            this.id = id;
            this.appUserPreferenceCategoryID = appUserPreferenceCategoryID;
            this.description = description;
            this.shortDescription = shortDescription;
            this.value1 = value1;
            this.value2 = value2;
            this.value3 = value3;
            this.value4 = value4;
            this.appUserID = appUserID;
            this.dateCreated = dateCreated;
            this.lastUpdated = lastUpdated;
            this.dBRowVersion = dBRowVersion;
            base.IsDirty = false;
        }
        /// <summary>
        /// <para>Copy constructor.</para>
        /// <para>Does NOT copy the MarkedForDeletion flag, you'll need to set that manually.</para>
        /// <para>Code generated on 10/30/2016 2:44:57 PM.</para>
        /// <para>Standard Base: 1.0.10.</para>
        /// </summary>
        public AppUserPreference Clone()
        {
            // The row-version array is shared with the original, not copied. The IsDirty
            // initializer runs after the constructor.
            return (new AppUserPreference(this.id, this.appUserPreferenceCategoryID, this.description, this.shortDescription, this.value1, this.value2, this.value3, this.value4, this.appUserID, this.dateCreated, this.lastUpdated, this.dBRowVersion)
                    {
                        IsDirty = false
                    });
        }
        /// <summary>
        /// <para>Copy constructor, except that the primary key is excluded.</para>
        /// <para>Be sure to evaluate the copy for any other special properties that must be (re)set.</para>
        /// <para>Does NOT copy the MarkedForDeletion flag, you'll need to set that manually.</para>
        /// <para>Code generated on 10/30/2016 2:44:57 PM.</para>
        /// <para>Standard Base: 1.0.10.</para>
        /// </summary>
        public AppUserPreference CopyNew()
        {
            // ID 0 is what the persistence code treats as a new record, so saving the copy inserts
            // a new row. The row-version array is shared with the source.
            return (new AppUserPreference(0, this.appUserPreferenceCategoryID, this.description, this.shortDescription, this.value1, this.value2, this.value3, this.value4, this.appUserID, this.dateCreated, this.lastUpdated, this.dBRowVersion)
            {
                IsDirty = false
            });
        }

        /// <summary>
        /// <para>Gets and sets the ID.</para>
        /// <para>Code generated on 10/30/2016 2:44:57 PM.</para>
        /// <para>Standard Base: 1.0.10.</para>
        /// </summary>
        public int ID
        {
            get
            {
                return this.id;
            }
            set
            {
                // Assigning the same value leaves the dirty flag unchanged.
                if (this.id != value)
                {
                    this.id = value;
                    base.IsDirty = true;
                }
            }
        }
        /// <summary>
        /// <para>Gets and sets the AppUserPreferenceCategory ID.</para>
        /// <para>Code generated on 10/30/2016 2:44:57 PM.</para>
        /// <para>Standard Base: 1.0.10.</para>
        /// </summary>
        public int AppUserPreferenceCategoryID
        {
            get
            {
                return this.appUserPreferenceCategoryID;
            }
            set
            {
                if (this.appUserPreferenceCategoryID != value)
                {
                    this.appUserPreferenceCategoryID = value;
                    base.IsDirty = true;
                }
            }
        }
        /// <summary>
        /// <para>Gets and sets the Description.</para>
        /// <para>Code generated on 10/30/2016 2:44:57 PM.</para>
        /// <para>Standard Base: 1.0.10.</para>
        /// </summary>
        public string Description
        {
            get
            {
                return this.description;
            }
            set
            {
                // String comparison is by value, so assigning an equal string does not mark the
                // entity dirty.
                if (this.description != value)
                {
                    this.description = value;
                    base.IsDirty = true;
                }
            }
        }
        /// <summary>
        /// <para>Gets and sets the ShortDescription.</para>
        /// <para>Code generated on 10/30/2016 2:44:57 PM.</para>
        /// <para>Standard Base: 1.0.10.</para>
        /// </summary>
        public string ShortDescription
        {
            get
            {
                return this.shortDescription;
            }
            set
            {
                if (this.shortDescription != value)
                {
                    this.shortDescription = value;
                    base.IsDirty = true;
                }
            }
        }
        /// <summary>
        /// <para>Gets and sets the Value1.</para>
        /// <para>Code generated on 10/30/2016 2:44:57 PM.</para>
        /// <para>Standard Base: 1.0.10.</para>
        /// </summary>
        public string Value1
        {
            get
            {
                return this.value1;
            }
            set
            {
                if (this.value1 != value)
                {
                    this.value1 = value;
                    base.IsDirty = true;
                }
            }
        }
        /// <summary>
        /// <para>Gets and sets the Value2.</para>
        /// <para>Code generated on 10/30/2016 2:44:57 PM.</para>
        /// <para>Standard Base: 1.0.10.</para>
        /// </summary>
        public string Value2
        {
            get
            {
                return this.value2;
            }
            set
            {
                if (this.value2 != value)
                {
                    this.value2 = value;
                    base.IsDirty = true;
                }
            }
        }
        /// <summary>
        /// <para>Gets and sets the Value3.</para>
        /// <para>Code generated on 10/30/2016 2:44:57 PM.</para>
        /// <para>Standard Base: 1.0.10.</para>
        /// </summary>
        public string Value3
        {
            get
            {
                return this.value3;
            }
            set
            {
                if (this.value3 != value)
                {
                    this.value3 = value;
                    base.IsDirty = true;
                }
            }
        }
        /// <summary>
        /// <para>Gets and sets the Value4.</para>
        /// <para>Code generated on 10/30/2016 2:44:57 PM.</para>
        /// <para>Standard Base: 1.0.10.</para>
        /// </summary>
        public string Value4
        {
            get
            {
                return this.value4;
            }
            set
            {
                if (this.value4 != value)
                {
                    this.value4 = value;
                    base.IsDirty = true;
                }
            }
        }
        /// <summary>
        /// <para>Gets and sets the AppUser ID.</para>
        /// <para>Code generated on 10/30/2016 2:44:57 PM.</para>
        /// <para>Standard Base: 1.0.10.</para>
        /// </summary>
        public int AppUserID
        {
            get
            {
                return this.appUserID;
            }
            set
            {
                if (this.appUserID != value)
                {
                    this.appUserID = value;
                    base.IsDirty = true;
                }
            }
        }
        /// <summary>
        /// <para>Gets and sets the DateCreated.</para>
        /// <para>Code generated on 10/30/2016 2:44:57 PM.</para>
        /// <para>Standard Base: 1.0.10.</para>
        /// </summary>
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
        /// <summary>
        /// <para>Gets and sets the LastUpdated.</para>
        /// <para>Code generated on 10/30/2016 2:44:57 PM.</para>
        /// <para>Standard Base: 1.0.10.</para>
        /// </summary>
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
        /// <summary>
        /// <para>Gets and sets the DBRowVersion.</para>
        /// <para>Code generated on 10/30/2016 2:44:57 PM.</para>
        /// <para>Standard Base: 1.0.10.</para>
        /// </summary>
        public byte[] DBRowVersion
        {
            get
            {
                return this.dBRowVersion;
            }
            set
            {
                // Arrays compare by reference, so a new array holding the same bytes still marks
                // the entity dirty.
                if (this.dBRowVersion != value)
                {
                    this.dBRowVersion = value;
                    base.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// <para>Gets the AppUserPreference dirty marker.</para>
        /// <para>Code generated on 10/30/2016 2:44:57 PM.</para>
        /// <para>Standard Base: 1.0.10.</para>
        /// </summary>
        /// <returns>The IsDirty boolean.</returns>
        public override bool IsDirty
        {
            get
            {
                // There are no child entities, so this is the base flag only.
                bool isDirty = base.IsDirty;
                return isDirty;
            }
        }
        /// <summary>
        /// <para>Converts the AppUserPreference to a string.</para>
        /// <para>Code generated on 10/30/2016 2:44:57 PM.</para>
        /// <para>Standard Base: 1.0.10.</para>
        /// </summary>
        /// <returns>The string representation.</returns>
        public override string ToString()
        {
            string result = string.Empty;
            
            // A null description gives an empty string here.
            result += string.Format("{0}", this.description);

            return result;
        }
    }
}
