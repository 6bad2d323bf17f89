/*
 * Holds a named preference category with a description, timestamps, a row version and the list of
 * AppUserPreference objects that belong to it. Scalar setters raise the dirty flag only on a real
 * change, and constructors write fields directly before clearing it. Clone and CopyNew copy the
 * scalar values through setters, copy each child preference with the child's matching method, and
 * clear the dirty flag at the end. CopyNew also zeroes the category ID and, through the children's
 * CopyNew, their IDs too.
 */
using System;
using System.Collections.Generic;

using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.BusinessInfo
{
    /// <summary>
    /// This holds the user application preferences categories
    /// </summary>
    public class AppUserPreferenceCategory : BaseEntity
    {
        #region Class Constructors and Destructors

        /// <summary>
        /// This object holds defaults to the application saved user preferences
        /// </summary>
        public AppUserPreferenceCategory()
        {
            // Unlike the other fields this goes through the ID property; id is already 0, so the
            // setter sees no change and does not raise the dirty flag.
            ID = 0;
            category = string.Empty;
            description = string.Empty;
            dateCreated = DateTime.Now;
            lastUpdated = DateTime.Now;
            dBRowVersion = null;
            // Each instance gets its own empty list, so AppUserPreferences is not null after
            // construction and copies can add to it at once.
            appUserPreferences = new List<AppUserPreference>();

            SetDefaults();

            IsDirty = false;
        }

        public AppUserPreferenceCategory(int id) : this()
        {
            // Assigns the field directly, so the ID setter does not run; the list created by
            // this() stays empty.
            this.id = id;
            IsDirty = false;
        }


        /// <summary>
        /// An override that allows for generic initialization
        /// </summary>
        /// <param name="id"></param>
        /// <param name="category"></param>
        /// <param name="description"></param>
        /// <param name="dateCreated"></param>
        /// <param name="lastUpdated"></param>
        /// <param name="dBRowVersion"></param>
        public AppUserPreferenceCategory(int id, string category, string description, DateTime dateCreated,
            DateTime lastUpdated, byte[] dBRowVersion)
            : this()
        {
            // No children are passed in; the list starts empty and has to be filled through
            // AppUserPreferences.
            this.id = id;
            this.category = category;
            this.description = description;
            this.dateCreated = dateCreated;
            this.lastUpdated = lastUpdated;
            this.dBRowVersion = dBRowVersion;
            IsDirty = false;
        }

        #endregion Class Constructors and Destructors

        #region Class Data Members
        private int id = 0;
        private String category = string.Empty;
        private String description = string.Empty;
        private DateTime dateCreated = DateTime.Now;
        private DateTime lastUpdated = DateTime.Now;
        private byte[] dBRowVersion = null;
        /// <summary>
        /// Has no initializer; it is set only in the parameterless constructor, which the other two
        /// constructors chain to.
        /// </summary>
        private List<AppUserPreference> appUserPreferences;
        #endregion Class Data Members

        #region Accessor/Mutator Methods

        /// <summary>
        /// Returns a deep copy of the AppUserPreferenceCategory object
        /// </summary>
        /// <returns></returns>
        public AppUserPreferenceCategory Clone()
        {
            AppUserPreferenceCategory category = new AppUserPreferenceCategory();

            category.ID = ID;
            category.Category = Category;
            category.Description = Description;
            category.DateCreated = DateCreated;
            category.LastUpdated = LastUpdated;
            category.DBRowVersion = DBRowVersion;

            // The list of a freshly built category is already empty, so this Clear removes
            // nothing; CopyNew leaves it out.
            category.AppUserPreferences.Clear();
            foreach (AppUserPreference appUserPreference in AppUserPreferences)
            {
                // Each child is cloned, so editing a child in the copy leaves the source list
                // untouched; the children keep their AppUserPreferenceCategoryID.
                category.AppUserPreferences.Add(appUserPreference.Clone());
            }

            // the object needs to be clean
            category.IsDirty = false;

            return category;
        }

        /// <summary>
        /// Returns a deep copy of the AppUserPreferenceCategory object 
        /// without its ID
        /// </summary>
        /// <returns></returns>
        public AppUserPreferenceCategory CopyNew()
        {
            AppUserPreferenceCategory category = new AppUserPreferenceCategory();

            category.ID = 0;
            category.Category = Category;
            category.Description = Description;
            category.DateCreated = DateCreated;
            category.LastUpdated = LastUpdated;
            category.DBRowVersion = DBRowVersion;

            foreach (AppUserPreference appUserPreference in AppUserPreferences)
            {
                // Children get CopyNew, so their IDs drop to 0, but their
                // AppUserPreferenceCategoryID still holds the source category's value; nothing
                // here changes it to the new category.
                category.AppUserPreferences.Add(appUserPreference.CopyNew());
            }

            // the object needs to be clean
            category.IsDirty = false;

            return category;
        }

        public int ID
        {
            get { return id; }
            set
            {
                if (id != value)
                {
                    id = value;
                    IsDirty = true;
                }
            }
        }

        public string Category
        {
            get { return category; }
            set
            {
                // String != compares content, so an equal string does not mark the category dirty.
                if (category != value)
                {
                    category = value;
                    IsDirty = true;
                }
            }
        }

        public string Description
        {
            get { return description; }
            set
            {
                if (description != value)
                {
                    description = value;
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
                // Compared by reference, so a new array with the same bytes still counts as a
                // change.
                if (dBRowVersion != value)
                {
                    dBRowVersion = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Returns the live list; adding or removing entries does not change IsDirty, which only
        /// the scalar setters raise.
        /// </summary>
        public List<AppUserPreference> AppUserPreferences
        {
            get { return appUserPreferences; }
        }

        /// <summary>
        /// The dirty state of the category itself
        /// </summary>
        public override Boolean IsDirty
        {
            // Only the base flag is returned; the state of child preferences is not combined with
            // it here.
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

            // Reads the description field; a null description yields an empty string rather than
            // null.
            s += string.Format("{0}", description);

            return s;
        }
        #endregion

    }
}
