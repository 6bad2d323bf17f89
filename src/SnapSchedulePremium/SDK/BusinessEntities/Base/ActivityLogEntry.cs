/*
 * Represents one activity log record: a create, edit or delete made by an AppUser on a named
 * entity, with machine, description, timestamps and row version. Every property setter marks the
 * entity dirty only when the value actually changes. Each constructor ends by clearing the dirty
 * flag, so a freshly built or loaded entry starts clean. The IsDirty getter also reports dirty
 * when the attached AppUser is dirty. Clone keeps the ID and CopyNew sets it to 0. Each thread has
 * its own suspension flag, which nothing in this class reads.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Xml.Serialization;
using System.Linq;

using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.BusinessInfo;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base
{
	//------------------------------------------------
	// The entity for a single activity log entry
	//------------------------------------------------
    public class ActivityLogEntry : BaseEntity
    {
        /// <summary>
        /// These numeric values are what activityValue stores, and the Activity property casts
        /// between the two.
        /// </summary>
        public enum ActivityEnum : int { Create = 1, Edit = 2, Delete = 3}

        #region old activity log public interface

        /// <summary>
        /// Thread static - each thread can suspend the activity logging
        /// </summary>
        [ThreadStatic]
        public static bool IsActivityLoggingSuspended = false;

        #endregion

        // This is for a single add, edit, delete of a single entity
        #region old activity log public interface

        private int id = 0;
        /// <summary>
        /// Held as an int, so values outside the enum can be stored: 7 reads back through Activity
        /// as an undefined ActivityEnum value, since the cast does no check.
        /// </summary>
        private int activityValue = (int) ActivityEnum.Create;
        /// <summary>
        /// Every constructor assigns this field. It is null only if the AppUser constructor is
        /// given null, and Clone and CopyNew then fail when they call AppUser.Clone.
        /// </summary>
        private AppUser appUser = null;
        private string machineName = String.Empty;
        private int entityIdentifier = 0;
        private string entityName = string.Empty;
        private string description = string.Empty;
        /// <summary>
        /// Local time taken when the object is built. Constructors that load stored values
        /// overwrite it.
        /// </summary>
        private DateTime dateCreated = DateTime.Now;
        private DateTime lastUpdated = DateTime.Now;
        /// <summary>
        /// Null until a stored row version is supplied through the full constructor or the
        /// DBRowVersion setter.
        /// </summary>
        private byte[] dBRowVersion = null;

        #endregion

        #region Constructors


        /// <summary>
        /// Basic constructor
        /// </summary>
        public ActivityLogEntry() 
        {
            this.id = 0;
            this.activityValue = (int)ActivityEnum.Create;
            // Each basic entry gets its own fresh AppUser, so IsDirty can always inspect one.
            this.appUser = new AppUser();
            this.machineName = String.Empty;
            this.entityIdentifier = 0;
            this.entityName = string.Empty;
            this.description = string.Empty;
            this.dateCreated = DateTime.Now;
            this.lastUpdated = DateTime.Now;
            this.dBRowVersion = null;
            // SetDefaults runs before the dirty reset, so any setters it calls do not leave the
            // new entry dirty.
            SetDefaults();
            base.IsDirty = false;
        }

        public ActivityLogEntry(AppUser appUser)
        {
            this.id = 0;
            this.activityValue = (int)ActivityEnum.Create;
            // Keeps the caller's AppUser reference without copying it, so changes to that user
            // show up in this entry's IsDirty.
            this.appUser = appUser;
            this.machineName = String.Empty;
            this.entityIdentifier = 0;
            this.entityName = string.Empty;
            this.description = string.Empty;
            this.dateCreated = DateTime.Now;
            this.lastUpdated = DateTime.Now;
            this.dBRowVersion = null;
            SetDefaults();
            base.IsDirty = false;
        }

        /// <summary>
        /// The constructor used by the technology formatter or when
        /// all fields passed
        /// </summary>
        /// <param name="id"></param>
        public ActivityLogEntry(int id) 
            : this()
        {
            // Runs after this() has built a default entry, then the entry is marked clean again.
            this.id = id;
            base.IsDirty = false;
        }

        /// <summary>
        /// Formal constructor, all fields needed
        /// </summary>
        /// <param name="id"></param>
        /// <param name="activityValue"></param>
        /// <param name="appUser"></param>
        /// <param name="machineName"></param>
        /// <param name="entityIdentifier"></param>
        /// <param name="entityName"></param>
        /// <param name="description"></param>
        /// <param name="dateCreated"></param>
        /// <param name="lastUpdated"></param>
        /// <param name="dBRowVersion"></param>
        public ActivityLogEntry(int id,
            int activityValue,
            AppUser appUser,
            String machineName,
            int entityIdentifier,
            String entityName,
            String description, 
            DateTime dateCreated,
            DateTime lastUpdated,
            byte[] dBRowVersion) : this()
        {
            // Fields are assigned directly, bypassing the setters, so loading raises no dirty
            // flags. The AppUser created by this() is replaced here.
            this.id = id;
            this.activityValue = activityValue;
            this.appUser = appUser;
            this.machineName = machineName;
            this.entityIdentifier = entityIdentifier;
            this.entityName = entityName;
            this.description = description;
            this.dateCreated = dateCreated;
            this.lastUpdated = lastUpdated;
            this.dBRowVersion = dBRowVersion;
            base.IsDirty = false;
        }

        #endregion
        #region Copy methods


        /// <summary>
        /// Clone the object, identical to the original
        /// apart from the isdirty flag should be set to false
        /// </summary>
        /// <returns></returns>
        public ActivityLogEntry Clone()
        {
            // The initializer goes through the setters, and the AppUser setter marks the copy
            // dirty. Setting IsDirty false as the last entry clears that. The row version array is
            // shared by reference, not copied.
            return(new ActivityLogEntry(this.appUser)
            {
                ID = this.id,
                ActivityValue = this.activityValue,
                AppUser = this.appUser.Clone(),
                MachineName = this.machineName,
                EntityIdentifier = this.entityIdentifier,
                EntityName = this.entityName,
                Description = this.description,
                DateCreated = this.dateCreated,
                LastUpdated = this.lastUpdated,
                DBRowVersion = this.dBRowVersion,
                IsDirty = false
            });
        }

        /// <summary>
        /// Clone the object, essentially a deep copy
        /// apart from the isdirty flag the id field
        /// and a copy of the ID string. The copy is
        /// assigned the next id in the database when
        /// it is saved.
        /// </summary>
        /// <returns></returns>
        public ActivityLogEntry CopyNew()
        {
            // Same as Clone except that ID is reset to 0. The row version array reference is
            // shared as well.
            return (new ActivityLogEntry(this.appUser)
            {
                ID = 0,
                ActivityValue = this.activityValue,
                AppUser = this.appUser.Clone(),
                MachineName = this.machineName,
                EntityIdentifier = this.entityIdentifier,
                EntityName = this.entityName,
                Description = this.description,
                DateCreated = this.dateCreated,
                LastUpdated = this.lastUpdated,
                DBRowVersion = this.dBRowVersion,
                IsDirty = false
            });
        }

        #endregion
        #region Public properties


        public int ID
        {
            get
            {
                return (this.id);
            }
            set
            {
                // Assigning the current value is a no-op and leaves the dirty flag unchanged.
                // Every setter below follows this rule.
                if (this.id != value)
                {
                    this.id = value;
                    base.IsDirty = true;
                }
            }
        }

        public int ActivityValue
        {
            get
            {
                return (this.activityValue);
            }
            set
            {
                if (this.activityValue != value)
                {
                    this.activityValue = value;
                    base.IsDirty = true;
                }
            }
        }

        public AppUser AppUser
        {
            get
            {
                return (this.appUser);
            }
            set
            {
                if (this.appUser != value)
                {
                    this.appUser = value;
                    base.IsDirty = true;
                }
            }
        }

        public String MachineName
        {
            get
            {
                return (this.machineName);
            }
            set
            {
                // String comparison here is by value, so assigning an equal string does not mark
                // the entry dirty.
                if (this.machineName != value)
                {
                    this.machineName = value;
                    base.IsDirty = true;
                }
            }
        }

        public int EntityIdentifier
        {
            get
            {
                return (this.entityIdentifier);
            }
            set
            {
                if (this.entityIdentifier != value)
                {
                    this.entityIdentifier = value;
                    base.IsDirty = true;
                }
            }
        }

        public String EntityName
        {
            get
            {
                return (this.entityName);
            }
            set
            {
                if (this.entityName != value)
                {
                    this.entityName = value;
                    base.IsDirty = true;
                }
            }
        }

        public String Description
        {
            get
            {
                return (this.description);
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


        public DateTime DateCreated
        {
            get
            {
                return (this.dateCreated);
            }
            set
            {
                // DateTime values are compared by ticks, so only a real change of time marks the
                // entry dirty.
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
                return (this.lastUpdated);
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
                return (this.dBRowVersion);
            }
            set
            {
                // Arrays compare by reference, so a new array with the same bytes still marks the
                // entry dirty.
                if (this.dBRowVersion != value)
                {
                    this.dBRowVersion = value;
                    base.IsDirty = true;
                }
            }
        }

        #endregion
        #region Public meta properties
        
        public override bool IsDirty
        {
            get
            {
                bool isDirty = base.IsDirty;
                // The entry is dirty if its own flag is set or its AppUser reports dirty. A null
                // AppUser counts as clean.
                isDirty |= ((this.appUser != null) && (this.appUser.IsDirty)) ? true : false;
                return(isDirty);
            }
        }

        #endregion
        #region Public methods

             
		public override string ToString()
		{
			string value = string.Empty;
            // Only the description is shown. A null description formats to an empty string.
            value += string.Format("{0}", this.description);
			return(value);
		}

        #endregion
        #region Public helper methods

        public ActivityEnum Activity
        {
            get
            {
                return ((ActivityEnum)this.activityValue);
            }
            set
            {
                // Goes through the ActivityValue setter, so dirty tracking applies to enum
                // assignments too.
                this.ActivityValue = (int)value;
            }

        }

        #endregion

      
           
  }
}
