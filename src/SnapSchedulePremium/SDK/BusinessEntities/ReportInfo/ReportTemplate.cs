/*
 * Holds one report template record: its name, description, active and default flags, the template
 * file text and a default copy of that text, audit dates and a row version, plus a Definition for
 * its type. Constructors write fields directly, so building or loading an object never marks it
 * changed. Each public setter marks it dirty only when the value differs. IsDirty also reports
 * changes made inside the type Definition, so callers see an edit to either object. Clone keeps
 * the ID, for restoring values when an edit is cancelled, while CopyNew resets the ID to zero for
 * a fresh record.
 */
using System;
using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ReportInfo
{
    /// <summary>
    /// Represents a single ReportTemplate object.
    /// </summary>
    public class ReportTemplate : BaseEntity
    {
        #region Private Fields

        private int id;
        private string name = String.Empty;
        private string description = String.Empty;
        private bool isActive = true;
        /// <summary>
        /// The IsDirty getter also reads this Definition's dirty flag, so edits made through it
        /// count as changes to the template. It is null only if a caller passes null, which IsDirty
        /// tolerates but Clone and CopyNew do not, since both call Clone on it.
        /// </summary>
        private Definition templateType;
        private bool isDefault;
        private string fileData = String.Empty;
        private string defaultFileData = String.Empty;
        private DateTime dateCreated = DateTime.Now;
        private DateTime lastUpdated = DateTime.Now;
        // This is required for database concurrency handling.
        private byte[] dBRowVersion;

        #endregion

        #region Constructors

        /// <summary>
        /// Fields are set directly rather than through properties so no setter raises the dirty
        /// flag, and the flag is cleared after SetDefaults so a new template starts unchanged.
        /// </summary>
        public ReportTemplate()
        {
            id = 0;
            name = String.Empty;
            description = String.Empty;
            templateType = new Definition();
            isActive = true;
            isDefault = false;
            fileData = String.Empty;
            defaultFileData = String.Empty;
            dateCreated = DateTime.Now;
            lastUpdated = DateTime.Now;
            dBRowVersion = null;
            SetDefaults();
            IsDirty = false;
        }

        /// <summary>
        /// Keeps the given Definition by reference rather than copying it, so later edits to that
        /// Definition show up in this template's IsDirty; a null type is stored as given.
        /// </summary>
        public ReportTemplate(Definition templateType)
        {
            id = 0;
            name = String.Empty;
            description = String.Empty;
            this.templateType = templateType;
            isActive = true;
            isDefault = false;
            fileData = String.Empty;
            defaultFileData = String.Empty;
            dateCreated = DateTime.Now;
            lastUpdated = DateTime.Now;
            dBRowVersion = null;
            SetDefaults();
            IsDirty = false;
        }

        /// <summary>
        /// Chains to the parameterless constructor for every default, then writes the ID straight
        /// to the field and clears the flag again.
        /// </summary>
        public ReportTemplate(int id)
            : this()
        {
            this.id = id;
            IsDirty = false;
        }

        /// <summary>
        /// Chaining to this() first builds a default Definition that the assignment below replaces;
        /// the closing IsDirty = false leaves a row just read from storage reporting no changes.
        /// </summary>
        public ReportTemplate(int id, string name, string description, Definition templateType,
            bool isActive, bool isDefault, string fileData, string defaultFileData,
            DateTime dateCreated, DateTime lastUpdated, byte[] dBRowVersion)
            : this()
        {
            this.id = id;
            this.name = name;
            this.description = description;
            this.templateType = templateType;
            this.isActive = isActive;
            this.isDefault = isDefault;
            this.fileData = fileData;
            this.defaultFileData = defaultFileData;
            this.dateCreated = dateCreated;
            this.lastUpdated = lastUpdated;
            this.dBRowVersion = dBRowVersion;
            IsDirty = false;
        }

        #endregion

        #region Cloning and Copying

        /// <summary>
        /// Produces an exact duplicate of the object, except that
        /// the state information (IsNew and IsDirty) will be duplicated and the objects will share
        /// a single reference for child objects and collections.  This is used when cancelling an
        /// edit operation to restore the values from the last clone.
        /// </summary>
        /// <returns>A new object.</returns>
        public ReportTemplate Clone()
        {
            // The initializer goes through the public setters, each of which marks the new object
            // dirty when its value differs from the default, so IsDirty = false must stay last.
            // That clears only this object's own flag: the getter still reports dirty if the
            // cloned Definition does. The row version array is passed by reference.
            return new ReportTemplate(templateType)
            {
                ID = id,
                Name = name,
                Description = description,
                TemplateType = templateType.Clone(),
                IsActive = isActive,
                IsDefault = isDefault,
                FileData = fileData,
                DefaultFileData = defaultFileData,
                DateCreated = dateCreated,
                LastUpdated = lastUpdated,
                DBRowVersion = dBRowVersion,
                IsDirty = false
            };
        }

        /// <summary>
        /// Produces a new object with identical values as the original.  State information (IsNew
        /// and IsDirty) from the original object are not copied.  The copy is considered IsNew
        /// at this point.
        /// </summary>
        /// <returns>A new object.</returns>
       public ReportTemplate CopyNew()
        {
            // Same steps as Clone except that the ID is set to zero, so the copy carries no row
            // identity; the row version and both audit dates are still copied across.
            return new ReportTemplate(templateType)
            {
                ID = 0,
                Name = name,
                Description = description,
                TemplateType = templateType.Clone(),
                IsActive = isActive,
                IsDefault = isDefault,
                FileData = fileData,
                DefaultFileData = defaultFileData,
                DateCreated = dateCreated,
                LastUpdated = lastUpdated,
                DBRowVersion = dBRowVersion,
                IsDirty = false
            };
        }
        #endregion

        #region Building Blocked Properties

        /// <summary>
        /// Like every setter below, assigns and raises IsDirty only when the value differs, so
        /// writing back the same value leaves the flag untouched.
        /// </summary>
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
        
        public string Name
        {
            get { return name; }
            set
            {
                // String inequality compares content, so assigning an equal string built elsewhere
                // does not mark the template dirty.
                if (name != value)
                {
                    name = value;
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
        
        public Definition TemplateType
        {
            get { return this.templateType; }
            set
            {
                // Swapping in another Definition marks this object dirty; edits made inside the
                // current Definition are picked up separately by the IsDirty getter.
                if (this.templateType != value)
                {
                    this.templateType = value;
                    IsDirty = true;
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
                    IsDirty = true;
                }
            }
        }
        
        public bool IsDefault
        {
            get { return isDefault; }
            set
            {
                if (isDefault != value)
                {
                    isDefault = value;
                    IsDirty = true;
                }
            }
        }
        
        public string FileData
        {
            get { return fileData; }
            set
            {
                if (fileData != value)
                {
                    fileData = value;
                    IsDirty = true;
                }
            }
        }
        
        public string DefaultFileData
        {
            get { return defaultFileData; }
            set
            {
                if (defaultFileData != value)
                {
                    defaultFileData = value;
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
            get { return this.dBRowVersion; }
            set
            {
                // Arrays are compared by reference here, so assigning a new array holding the same
                // bytes still marks the template dirty.
                if (this.dBRowVersion != value)
                {
                    this.dBRowVersion = value;
                    IsDirty = true;
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets a value indicating whether this instance is dirty.
        /// </summary>
        /// <value><c>true</c> if this instance is dirty; otherwise, <c>false</c>.</value>
        public override bool IsDirty
        {
            get
            {
                bool retVal = base.IsDirty;
                // The null check lets a template built with a null type still report its own flag.
                // Example: a loaded template whose Definition is then edited reports true even
                // though base.IsDirty is false.
                retVal |= templateType != null && templateType.IsDirty;
                return retVal;
            }
        }

        #endregion

        #region ToString override

        public override string ToString()
        {
            string retStr = string.Empty;

            // Produces "name, description", for example "Weekly, Staff hours"; the comma and space
            // are written even when the description is empty.
            retStr += string.Format("{0}", this.name);
            retStr += string.Format(", {0}", this.description);

            return retStr;
        }

        #endregion
    }
}
