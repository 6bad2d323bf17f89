/*
 * Represents an application user: login name and password, active and Windows-authentication
 * switches, a role, a linked employee, contact details, notes, timestamps, a row version and a
 * list of assigned locations. Setters raise the inherited IsDirty flag only on a real change. The
 * IsDirty getter also reports changes held in the role, employee or contact objects. Clone and
 * CopyNew build copies by cloning each nested object and location, and CopyNew also zeroes both
 * the user's ID and the contact's ID. GenerateFilteredLocationIDs turns the location list into
 * plain location IDs.
 */
using System;
using System.Collections.Generic;

using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.EmployeeInfo;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.BusinessInfo
{
    public class AppUser : BaseEntity
    {
        private int id;
        private bool isActive = true;
        private bool useWindowsAuthentication;
        private AppUserRole appUserRole;
        private Employee employee;
        private string name = string.Empty;
        private string password = string.Empty;
        private ContactInfo contactInfo;
        private string notes = string.Empty;
        private DateTime dateCreated = DateTime.Now;
        private DateTime lastUpdated = DateTime.Now;
        private byte[] dBRowVersion;
        /// <summary>
        /// Created empty by every constructor and exposed without a setter. Adding or removing
        /// entries does not mark the user dirty, and the IsDirty override does not check the list.
        /// </summary>
        private List<AppUserLocation> appUserLocations;

        /// <summary>
        /// Walks AppUserLocations in list order and collects each entry's Location.ID, keeping
        /// duplicates. An empty list gives an empty result, and every entry needs a non-null
        /// Location. Example: entries for locations 3, 7 and 3 give [3, 7, 3].
        /// </summary>
        public List<int> GenerateFilteredLocationIDs()
        {
            List<int> result = new List<int>();
            foreach (AppUserLocation aul in AppUserLocations)
            {
                result.Add(aul.Location.ID);
            }
            return result;
        }

        /// <summary>
        /// Creates new role, employee and contact objects, so none of them starts null. SetDefaults
        /// runs before the dirty flag is cleared.
        /// </summary>
        public AppUser()
        {
            id = 0;
            isActive = true;
            useWindowsAuthentication = false;
            appUserRole = new AppUserRole();
            employee = new Employee();
            name = string.Empty;
            password = string.Empty;
            contactInfo = new ContactInfo();
            notes = string.Empty;
            dateCreated = DateTime.Now;
            lastUpdated = DateTime.Now;
            dBRowVersion = null;
            appUserLocations = new List<AppUserLocation>();

            SetDefaults();
            base.IsDirty = false;
        }

        /// <summary>
        /// Keeps the given role, employee and contact by reference. Nulls are stored as given; the
        /// IsDirty getter skips them, but Clone and CopyNew call methods on them.
        /// </summary>
        public AppUser(AppUserRole appUserRole, Employee employee, ContactInfo contactInfo)
        {
            id = 0;
            isActive = true;
            useWindowsAuthentication = false;
            this.appUserRole = appUserRole;
            this.employee = employee;
            name = string.Empty;
            password = string.Empty;
            this.contactInfo = contactInfo;
            notes = string.Empty;
            dateCreated = DateTime.Now;
            lastUpdated = DateTime.Now;
            dBRowVersion = null;
            appUserLocations = new List<AppUserLocation>();

            SetDefaults();
            base.IsDirty = false;
        }

        public AppUser(int id)
            : this()
        {
            this.id = id;

            base.IsDirty = false;
        }

        /// <summary>
        /// Chains to this() so the location list exists, then overwrites fields directly without
        /// change tracking. This constructor takes no locations, so the list starts empty and can
        /// only be filled through AppUserLocations.
        /// </summary>
        public AppUser(int id, bool isActive, bool useWindowsAuthentication, AppUserRole appUserRole, Employee employee, string name, string password, ContactInfo contactInfo, string notes, DateTime dateCreated, DateTime lastUpdated, byte[] dBRowVersion)
            : this()
        {
            this.id = id;
            this.isActive = isActive;
            this.useWindowsAuthentication = useWindowsAuthentication;
            this.appUserRole = appUserRole;
            this.employee = employee;
            this.name = name;
            this.password = password;
            this.contactInfo = contactInfo;
            this.notes = notes;
            this.dateCreated = dateCreated;
            this.lastUpdated = lastUpdated;
            this.dBRowVersion = dBRowVersion;

            base.IsDirty = false;
        }

        /// <summary>
        /// The source's role, employee and contact are passed to the constructor only to be
        /// replaced by their clones. Each clone is a different object, so each such setter marks
        /// the copy dirty until the final reset. The contact goes through ContactInfo.Clone, so it
        /// keeps its ID.
        /// </summary>
        public AppUser Clone()
        {
            AppUser result = new AppUser(this.appUserRole, this.employee, this.contactInfo);
            result.ID = this.id;
            result.IsActive = this.isActive;
            result.UseWindowsAuthentication = this.useWindowsAuthentication;
            result.AppUserRole = this.appUserRole.Clone();
            result.Employee = this.employee.Clone();
            result.Name = this.name;
            result.Password = this.password;
            result.ContactInfo = this.contactInfo.Clone();
            result.Notes = this.notes;
            result.DateCreated = this.dateCreated;
            result.LastUpdated = this.lastUpdated;
            result.DBRowVersion = this.dBRowVersion;
            // The list is already empty from the constructor, so Clear only guarantees that no
            // entries are carried over before each location is cloned in order.
            result.AppUserLocations.Clear();
            foreach (AppUserLocation aul in AppUserLocations)
            {
                result.AppUserLocations.Add(aul.Clone());
            }

            // Clears only the user's own flag through the inherited setter. The overridden getter
            // may still return true if a cloned role, employee or contact reports itself dirty.
            result.IsDirty = false;
            return result;
        }

        /// <summary>
        /// Differs from Clone in three ways: the user ID is 0, the contact is copied with
        /// ContactInfo.CopyNew so its ID is 0 too, and each location is copied with its own
        /// CopyNew. The role and employee are still copied with Clone.
        /// </summary>
        public AppUser CopyNew()
        {
            AppUser result = new AppUser(this.appUserRole, this.employee, this.contactInfo);
            result.ID = 0;
            result.IsActive = this.isActive;
            result.UseWindowsAuthentication = this.useWindowsAuthentication;
            result.AppUserRole = this.appUserRole.Clone();
            result.Employee = this.employee.Clone();
            result.Name = this.name;
            result.Password = this.password;
            result.ContactInfo = this.contactInfo.CopyNew();
            result.Notes = this.notes;
            result.DateCreated = this.dateCreated;
            result.LastUpdated = this.lastUpdated;
            result.DBRowVersion = this.dBRowVersion;
            foreach (AppUserLocation aul in AppUserLocations)
            {
                result.AppUserLocations.Add(aul.CopyNew());
            }

            result.IsDirty = false;
            return result;
        }

        #region Public Properties
        public int ID
        {
            get { return id; }
            set
            {
                if (id != value)
                {
                    id = value;
                    base.IsDirty = true;
                }
            }
        }

        public bool IsActive
        {
            get { return isActive; }
            set
            {
                if (isActive != value)
                {
                    isActive = value;
                    base.IsDirty = true;
                }
            }
        }

        public bool UseWindowsAuthentication
        {
            get { return useWindowsAuthentication; }
            set
            {
                if (useWindowsAuthentication != value)
                {
                    useWindowsAuthentication = value;
                    base.IsDirty = true;
                }
            }
        }

        public AppUserRole AppUserRole
        {
            get { return appUserRole; }
            set
            {
                if (appUserRole != value)
                {
                    appUserRole = value;
                    base.IsDirty = true;
                }
            }
        }

        public Employee Employee
        {
            get { return employee; }
            set
            {
                if (employee != value)
                {
                    employee = value;
                    base.IsDirty = true;
                }
            }
        }

        public string Name
        {
            get { return name; }
            set
            {
                if (name != value)
                {
                    name = value;
                    base.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Stored exactly as given, and Clone and CopyNew carry it over unchanged.
        /// </summary>
        public string Password
        {
            get { return password; }
            set
            {
                if (password != value)
                {
                    password = value;
                    base.IsDirty = true;
                }
            }
        }

        public ContactInfo ContactInfo
        {
            get { return contactInfo; }
            set
            {
                if (contactInfo != value)
                {
                    contactInfo = value;
                    base.IsDirty = true;
                }
            }
        }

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

        public DateTime DateCreated
        {
            get { return dateCreated; }
            set
            {
                if (dateCreated != value)
                {
                    dateCreated = value;
                    base.IsDirty = true;
                }
            }
        }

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

        public byte[] DBRowVersion
        {
            get { return dBRowVersion; }
            set
            {
                if (dBRowVersion != value)
                {
                    dBRowVersion = value;
                    base.IsDirty = true;
                }
            }
        }

        public List<AppUserLocation> AppUserLocations
        {
            get { return appUserLocations; }
        }

        /// <summary>
        /// Combines the user's own flag with the flags of the role, employee and contact, skipping
        /// any that is null. Example: only the contact's phone changed, so the contact reports
        /// dirty and the user reports dirty even though its own flag is false. Changes to the
        /// location list do not count here.
        /// </summary>
        public override bool IsDirty
        {
            get
            {
                bool result = base.IsDirty;

                result |= (appUserRole != null) && appUserRole.IsDirty;
                result |= (employee != null) && employee.IsDirty;
                result |= (contactInfo != null) && contactInfo.IsDirty;

                return result;
            }
        }
        #endregion

        /// <summary>
        /// Joins the employee's text form and the login name with a comma. A null employee formats
        /// as empty text, giving ", admin" for a user named admin.
        /// </summary>
        public override string ToString()
        {
            string result = string.Empty;

            result += string.Format("{0}", employee);
            result += string.Format(", {0}", name);

            return result;
        }
    }
}
