/*
 * Holds one saved user preference: a parameter name and value tied to an application user and a
 * category, with creation and update times and a row version. Every public setter marks the object
 * dirty only when the new value differs. Constructors write fields directly and then clear the
 * dirty flag, so a newly built object starts clean. Clone and CopyNew build a new instance through
 * the setters and clear the dirty flag at the end. CopyNew differs by zeroing the ID and copying
 * the nested user with ApplicationUser.CopyNew.
 */
using System;
using System.Xml.Serialization;

using TORSATRA.SqlDriver.SDK;
using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.BusinessInfo
{
    /// <summary>
    /// This holds the user application preferences
    /// </summary>
    public class AppUserPreference : BaseEntity
    {
        #region Class Constructors and Destructors

        /// <summary>
        /// This object holds defaults to the application saved user preferences
        /// </summary>
        public AppUserPreference()
        {
            id = 0;
            applicationUserID = 0;
            parameter = string.Empty;
            paramValue = string.Empty;
            appUserPreferenceCategoryID = 0;
            dateCreated = DateTime.Now;
            lastUpdated = DateTime.Now;
            dBRowVersion = null;
            // A default ApplicationUser is created here, so when Clone or CopyNew copies a
            // preference whose user is null, the copy keeps this default user rather than null.
            applicationUser = new ApplicationUser();

            // SetDefaults runs after the field assignments, and the dirty flag is cleared only
            // after it, so whatever it changes does not leave the new object dirty.
            SetDefaults();

            IsDirty = false;
        }

        public AppUserPreference(int id) : this()
        {
            // Writes the field rather than the ID property, so no change check runs; the flag is
            // still cleared because this() has already run SetDefaults.
            this.id = id;
            IsDirty = false;
        }


        /// <summary>
        /// An override that allows for generic initialization
        /// </summary>
        /// <param name="id"></param>
        /// <param name="applicationUserID"></param>
        /// <param name="parameter"></param>
        /// <param name="paramValue"></param>
        /// <param name="appUserPreferenceCategoryID"></param>
        /// <param name="dateCreated"></param>
        /// <param name="lastUpdated"></param>
        /// <param name="dBRowVersion"></param>
        public AppUserPreference(int id, int applicationUserID, string parameter, string paramValue, 
            int appUserPreferenceCategoryID, DateTime dateCreated,
            DateTime lastUpdated, byte[] dBRowVersion)
            : this()
        {
            // Values go straight into the fields and skip the setters' change checks; IsDirty is
            // then cleared so the result starts clean.
            this.id = id;
            this.applicationUserID = applicationUserID;
            this.parameter = parameter;
            this.paramValue = paramValue;
            this.appUserPreferenceCategoryID = appUserPreferenceCategoryID;
            this.dateCreated = dateCreated;
            this.lastUpdated = lastUpdated;
            this.dBRowVersion = dBRowVersion;
            IsDirty = false;
        }

        #endregion Class Constructors and Destructors

        #region Class Data Members
        private int id = 0;
        private int applicationUserID = 0;
        private String parameter = string.Empty;
        private String paramValue = string.Empty;
        private int appUserPreferenceCategoryID = 0;
        /// <summary>
        /// DateTime.Now is local time, so each instance is stamped when it is built; the full
        /// constructor overwrites both stamps.
        /// </summary>
        private DateTime dateCreated = DateTime.Now;
        private DateTime lastUpdated = DateTime.Now;
        private byte[] dBRowVersion = null;
        private ApplicationUser applicationUser = null;

        #endregion Class Data Members

        #region Accessor/Mutator Methods

        /// <summary>
        /// Returns a deep copy of the AppUserPreference object
        /// </summary>
        /// <returns></returns>
        public AppUserPreference Clone()
        {
            AppUserPreference setting = new AppUserPreference();

            // Each value goes through a property setter, which can mark the new object dirty; that
            // is why the flag is reset before returning.
            setting.ID = ID;
            setting.ApplicationUserID = ApplicationUserID;
            setting.Parameter = Parameter;
            setting.ParamValue = ParamValue;
            setting.AppUserPreferenceCategoryID = AppUserPreferenceCategoryID;
            setting.DateCreated = DateCreated;
            setting.LastUpdated = LastUpdated;
            // The row version array is assigned by reference, so the clone and the source share
            // the same byte array.
            setting.DBRowVersion = DBRowVersion;
            // When the source user is null this block is skipped and the copy keeps the default
            // user made by its constructor.
            if (ApplicationUser != null)
            {
                setting.ApplicationUser = ApplicationUser.Clone();
            }

            // the object needs to be clean
            setting.IsDirty = false;

            return setting;
        }

        /// <summary>
        /// Returns a deep copy of the AppUserPreference object 
        /// without its ID
        /// </summary>
        /// <returns></returns>
        public AppUserPreference CopyNew()
        {
            AppUserPreference setting = new AppUserPreference();

            // Only the ID is zeroed; the user ID, category ID, both timestamps and the row version
            // are carried over unchanged.
            setting.ID = 0;
            setting.ApplicationUserID = ApplicationUserID;
            setting.Parameter = Parameter;
            setting.ParamValue = ParamValue;
            setting.AppUserPreferenceCategoryID = AppUserPreferenceCategoryID;
            setting.DateCreated = DateCreated;
            setting.LastUpdated = LastUpdated;
            setting.DBRowVersion = DBRowVersion;
            if (ApplicationUser != null)
            {
                setting.ApplicationUser = ApplicationUser.CopyNew();
            }

            // the object needs to be clean
            setting.IsDirty = false;

            return setting;
        }

        public int ID
        {
            get { return id; }
            set
            {
                // Setting the same value leaves IsDirty untouched; for example, setting ID to 5 on
                // an object whose ID is already 5 keeps a clean object clean.
                if (id != value)
                {
                    id = value;
                    IsDirty = true;
                }
            }
        }

        public int ApplicationUserID
        {
            get { return applicationUserID; }
            set
            {
                if (applicationUserID != value)
                {
                    applicationUserID = value;
                    IsDirty = true;
                }
            }
        }

        public string Parameter
        {
            get { return parameter; }
            set
            {
                // String != compares content, so assigning an equal string built elsewhere does
                // not mark the object dirty, while null and empty count as different.
                if (parameter != value)
                {
                    parameter = value;
                    IsDirty = true;
                }
            }
        }

        public string ParamValue
        {
            get { return paramValue; }
            set
            {
                if (paramValue != value)
                {
                    paramValue = value;
                    IsDirty = true;
                }
            }
        }

        public int AppUserPreferenceCategoryID
        {
            get { return appUserPreferenceCategoryID; }
            set
            {
                if (appUserPreferenceCategoryID != value)
                {
                    appUserPreferenceCategoryID = value;
                    IsDirty = true;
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
                    IsDirty = true;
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
                    IsDirty = true;
                }
            }
        }

        public byte[] DBRowVersion
        {
            get { return dBRowVersion; }
            set
            {
                // Arrays compare by reference, so assigning a new array holding identical bytes
                // still marks the object dirty.
                if (dBRowVersion != value)
                {
                    dBRowVersion = value;
                    IsDirty = true;
                }
            }
        }

        public ApplicationUser ApplicationUser
        {
            get { return applicationUser; }
            set
            {
                if (applicationUser != value)
                {
                    applicationUser = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// The dirty state of the preference itself
        /// </summary>
        public override Boolean IsDirty
        {
            // Only the base flag is returned; nothing here adds the nested ApplicationUser's
            // state.
            get
            {
                bool returnState = base.IsDirty;

                return returnState;
            }
        }

        #endregion Accessor/Mutator Methods

        #region ToString Methods

        /// <summary>
        /// Returns an abbreviated description of the object
        /// to be used in display controls.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            string s = string.Empty;

            // Only ParamValue is shown; a null ParamValue formats to an empty string, so the
            // result is never null.
            s += string.Format("{0}", ParamValue);

            return s;
        }
        #endregion

    }
}
