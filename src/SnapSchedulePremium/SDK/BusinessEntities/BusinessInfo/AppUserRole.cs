/*
 * Holds one application user role's values (an ID, a description, five integer privilege fields,
 * notes, two timestamps and a row-version byte array) and tracks whether any of them has changed.
 * Each public setter writes its field and raises the inherited IsDirty flag only when the new
 * value differs from the stored one. Constructors, Clone and CopyNew all finish by clearing the
 * flag, so a freshly built or copied object starts clean. Clone keeps the ID, while CopyNew sets
 * it to 0 and copies everything else.
 */
using System;

using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.BusinessInfo
{
    /// <summary>
    /// Represents the AppUserRole class.
    /// </summary>
    public class AppUserRole : BaseEntity
    {
        #region Data Elements...
        /// <summary>
        /// These initializers run before any constructor body, and the parameterless constructor
        /// then assigns the same values again, so dateCreated and lastUpdated read DateTime.Now
        /// twice per object.
        /// </summary>
        int id;
        string description = String.Empty;
        int privileges1;
        int privileges2;
        int privileges3;
        int privileges4;
        int privileges5;
        string notes = String.Empty;
        DateTime dateCreated = DateTime.Now;
        DateTime lastUpdated = DateTime.Now;
        /// <summary>
        /// Stays null until a row version is supplied through the full constructor, Clone, CopyNew
        /// or the DBRowVersion setter.
        /// </summary>
        byte[] dBRowVersion;
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public AppUserRole()
        {
            // Fields are written directly rather than through the properties, so these resets
            // never touch IsDirty.
            id = 0;
            description = String.Empty;
            privileges1 = 0;
            privileges2 = 0;
            privileges3 = 0;
            privileges4 = 0;
            privileges5 = 0;
            notes = String.Empty;
            dateCreated = DateTime.Now;
            lastUpdated = DateTime.Now;
            dBRowVersion = null;

            // Runs after the resets, so whatever SetDefaults assigns wins over the values above.
            SetDefaults();

            // Cleared last so that changes made while setting defaults do not count as edits.
            base.IsDirty = false;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public AppUserRole(int id) : this()
        {
            // The chained this() has already run, so this overwrites any default ID; the direct
            // field write leaves IsDirty alone, and the flag is cleared again anyway.
            this.id = id;

            base.IsDirty = false;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public AppUserRole(int id, string description, int privileges1, int privileges2, int privileges3, int privileges4, int privileges5, string notes, DateTime dateCreated, DateTime lastUpdated, byte[] dBRowVersion) : this()
        {
            // Every argument replaces the value left by this() and SetDefaults, including a null
            // description, notes or row version, because the fields are assigned without checks.
            this.id = id;
            this.description = description;
            this.privileges1 = privileges1;
            this.privileges2 = privileges2;
            this.privileges3 = privileges3;
            this.privileges4 = privileges4;
            this.privileges5 = privileges5;
            this.notes = notes;
            this.dateCreated = dateCreated;
            this.lastUpdated = lastUpdated;
            // Only the array reference is stored, so later changes to the caller's array are
            // visible through DBRowVersion.
            this.dBRowVersion = dBRowVersion;            

            base.IsDirty = false;
        }

        /// <summary>
        /// Clone
        /// </summary>
        public AppUserRole Clone()
        {
            // The target starts clean, and each setter below marks it dirty only if the copied
            // value differs from that starting value.
            AppUserRole target = new AppUserRole();

            target.ID = id;
            target.Description = description;
            target.Privileges1 = privileges1;
            target.Privileges2 = privileges2;
            target.Privileges3 = privileges3;
            target.Privileges4 = privileges4;
            target.Privileges5 = privileges5;
            target.Notes = notes;
            target.DateCreated = dateCreated;
            target.LastUpdated = lastUpdated;
            // Both objects end up sharing one byte array, because assigning a byte[] copies only
            // the reference.
            target.DBRowVersion = dBRowVersion;
            // Needed because the setters above will usually have set the flag; without this, every
            // clone would look edited.
            target.IsDirty = false;

            return target;
        }

        /// <summary>
        /// Copy New
        /// </summary>
        public AppUserRole CopyNew()
        {
            // Same procedure as Clone except for the ID, so the result reads as an unsaved copy of
            // this role.
            AppUserRole target = new AppUserRole();

            // The new instance's id is already 0, so this assignment never changes IsDirty on its
            // own.
            target.ID = 0;
            target.Description = description;
            target.Privileges1 = privileges1;
            target.Privileges2 = privileges2;
            target.Privileges3 = privileges3;
            target.Privileges4 = privileges4;
            target.Privileges5 = privileges5;
            target.Notes = notes;
            target.DateCreated = dateCreated;
            target.LastUpdated = lastUpdated;
            // The row version and both dates are carried over unchanged, and the array is shared
            // with this object.
            target.DBRowVersion = dBRowVersion;
            target.IsDirty = false;

            return target;
        }
        
        /// <summary>
        /// ID
        /// </summary>
        public int ID
        {
            get { return id; }
            set
            {
                // Assigning the value already held leaves IsDirty untouched, so setting ID from 5
                // to 5 does not mark the role as changed.
                if (id != value)
                {
                    id = value;
                    base.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Description
        /// </summary>
        public string Description
        {
            get { return description; }
            set
            {
                // String != compares contents, so assigning an equal string built elsewhere does
                // not mark the object dirty, while changing between null and String.Empty does.
                if (description != value)
                {
                    description = value;
                    base.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Privileges1
        /// </summary>
        public int Privileges1
        {
            get { return privileges1; }
            set
            {
                if (privileges1 != value)
                {
                    privileges1 = value;
                    base.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Privileges2
        /// </summary>
        public int Privileges2
        {
            get { return privileges2; }
            set
            {
                if (privileges2 != value)
                {
                    privileges2 = value;
                    base.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Privileges3
        /// </summary>
        public int Privileges3
        {
            get { return privileges3; }
            set
            {
                if (privileges3 != value)
                {
                    privileges3 = value;
                    base.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Privileges4
        /// </summary>
        public int Privileges4
        {
            get { return privileges4; }
            set
            {
                if (privileges4 != value)
                {
                    privileges4 = value;
                    base.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Privileges5
        /// </summary>
        public int Privileges5
        {
            get { return privileges5; }
            set
            {
                if (privileges5 != value)
                {
                    privileges5 = value;
                    base.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Notes
        /// </summary>
        public string Notes
        {
            get { return notes; }
            set
            {
                if (notes != value)
                {
                    notes = value;
                    base.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// DateCreated
        /// </summary>
        public DateTime DateCreated
        {
            get { return dateCreated; }
            set
            {
                // DateTime inequality compares ticks, so two values with the same instant but
                // different Kind count as equal here.
                if (dateCreated != value)
                {
                    dateCreated = value;
                    base.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// LastUpdated
        /// </summary>
        public DateTime LastUpdated
        {
            get { return lastUpdated; }
            set
            {
                if (lastUpdated != value)
                {
                    lastUpdated = value;
                    base.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// DBRowVersion
        /// </summary>
        public byte[] DBRowVersion
        {
            get { return dBRowVersion; }
            set
            {
                // Byte arrays are compared by reference, so assigning a new array with identical
                // bytes still sets IsDirty.
                if (dBRowVersion != value)
                {
                    dBRowVersion = value;
                    base.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// IsDirty
        /// </summary>
        public override bool IsDirty
        {
            // Only the getter is overridden, and it returns the base value; assignments such as
            // target.IsDirty = false go to the base class setter.
            get
            {
                return base.IsDirty;
            }
        }

        /// <summary>
        /// ToString
        /// </summary>
        public override string ToString()
        {
            string s = String.Empty;

            // Only the description is shown; a null description formats as an empty string, so a
            // role with no description prints as "".
            s += String.Format("{0}", description);

            return s;
        }

    }
}
