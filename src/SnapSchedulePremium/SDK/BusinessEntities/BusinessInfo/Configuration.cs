/*
 * Holds one set of email-sending settings: the sender name and address, the SMTP host, port, SSL
 * and credential options, the last employee code and an email schedule template Definition, plus
 * ID, timestamps and row version. Each property setter stores a value only when it differs from
 * the current one and then marks the entity dirty. IsDirty also reports dirty when the template
 * does. Constructors fill defaults, call SetDefaults and clear the dirty flag, while Clone and
 * CopyNew build copies that carry their own cloned template.
 */
using System;

using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.BusinessInfo
{
    /// <summary>
    /// Stores email preference settings used for sending emails.
    /// </summary>
    public class Configuration : BaseEntity
    {
        #region Members

        /// <summary>
        /// These field initializers repeat what each constructor assigns; the constructor values
        /// are the ones that stand.
        /// </summary>
        int id;
        string lastEmployeeCode = String.Empty;
        string fromName = String.Empty;
        string fromEmailAddress = String.Empty;
        string smtpHost = String.Empty;
        /// <summary>
        /// 25 is the port until a constructor argument or the setter changes it.
        /// </summary>
        int smtpPort = 25;
        bool smtpUseCredentials = false;
        bool smtpUseSsl = false;
        string smtpUserName = String.Empty;
        string smtpPassword = String.Empty;
        /// <summary>
        /// The parameterless constructor creates a new Definition; it is null only when a caller
        /// passes null.
        /// </summary>
        Definition emailScheduleTemplate;
        DateTime dateCreated = DateTime.Now;
        DateTime lastUpdated = DateTime.Now;
        byte[] dBRowVersion;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates an empty Configuration.
        /// </summary>
        public Configuration()
        {
            this.id = 0;
            this.lastEmployeeCode = String.Empty;
            this.fromName = String.Empty;
            this.fromEmailAddress = String.Empty;
            this.smtpHost = String.Empty;
            this.smtpPort = 25;
            this.smtpUseCredentials = false;
            this.smtpUseSsl = false;
            this.smtpUserName = String.Empty;
            this.smtpPassword = String.Empty;
            this.emailScheduleTemplate = new Definition();
            this.dateCreated = DateTime.Now;
            this.lastUpdated = DateTime.Now;
            this.dBRowVersion = null;

            // SetDefaults runs after the fields are set, and the dirty flag is cleared afterwards
            // so values it assigns do not leave a new entity dirty.
            this.SetDefaults();
            this.IsDirty = false;
        }

        /// <summary>
        /// Creates a clean Configuration.
        /// </summary>
        public Configuration(Definition emailScheduleTemplate)
        {
            this.id = 0;
            this.lastEmployeeCode = String.Empty;
            this.fromName = String.Empty;
            this.fromEmailAddress = String.Empty;
            this.smtpHost = String.Empty;
            this.smtpPort = 25;
            this.smtpUseCredentials = false;
            this.smtpUseSsl = false;
            this.smtpUserName = String.Empty;
            this.smtpPassword = String.Empty;
            // The given template is stored by reference, not cloned.
            this.emailScheduleTemplate = emailScheduleTemplate;
            this.dateCreated = DateTime.Now;
            this.lastUpdated = DateTime.Now;
            this.dBRowVersion = null;

            this.SetDefaults();
            this.IsDirty = false;
        }

        /// <summary>
        /// Creates a Configuration that is clean.
        /// </summary>
        public Configuration(int id): this()
        {
            // Writing the field instead of the ID property avoids marking the entity dirty.
            this.id = id;
            
            this.IsDirty = false;
        }

        /// <summary>
        /// Creates a Configuration that is clean.
        /// </summary>
        public Configuration(
            int id, 
            string lastEmployeeCode, 
            string fromName, 
            string fromEmailAddress, 
            string smtpHost, 
            int smtpPort, 
            bool smtpUseCredentials, 
            bool smtpUseSsl, 
            string smtpUserName, 
            string smtpPassword, 
            Definition emailScheduleTemplate, 
            DateTime dateCreated, 
            DateTime lastUpdated, 
            byte[] dBRowVersion): this()
        {
            // The chained parameterless constructor has already run SetDefaults and created a
            // template; these field writes replace those values without going through any setter.
            this.id = id;
            this.lastEmployeeCode = lastEmployeeCode;
            this.fromName = fromName;
            this.fromEmailAddress = fromEmailAddress;
            this.smtpHost = smtpHost;
            this.smtpPort = smtpPort;
            this.smtpUseCredentials = smtpUseCredentials;
            this.smtpUseSsl = smtpUseSsl;
            this.smtpUserName = smtpUserName;
            this.smtpPassword = smtpPassword;
            this.emailScheduleTemplate = emailScheduleTemplate;
            this.dateCreated = dateCreated;
            this.lastUpdated = lastUpdated;
            this.dBRowVersion = dBRowVersion;

            // This clears only the base flag; IsDirty can still read true if the supplied template
            // is itself dirty.
            this.IsDirty = false;
        }

        #endregion

        #region Methods

		/// <summary>
        /// Creates a deep copy clone.
		/// </summary>
		public Configuration Clone()
        {
			// The constructor first stores this entity's own template, which the property then
			// replaces with a clone. Because the clone is a different object, the setter marks
			// dirty, and the final assignment clears that. emailScheduleTemplate must be non-null
			// for the Clone call.
			Configuration entity = new Configuration(emailScheduleTemplate);

			entity.ID = this.id;
			entity.LastEmployeeCode = this.lastEmployeeCode;
			entity.FromName = this.fromName;
			entity.FromEmailAddress = this.fromEmailAddress;
			entity.SmtpHost = this.smtpHost;
			entity.SmtpPort = this.smtpPort;
			entity.SmtpUseCredentials = this.smtpUseCredentials;
			entity.SmtpUseSsl = this.smtpUseSsl;
			entity.SmtpUserName = this.smtpUserName;
			entity.SmtpPassword = this.smtpPassword;
			entity.EmailScheduleTemplate = emailScheduleTemplate.Clone();
			entity.DateCreated = this.dateCreated;
			entity.LastUpdated = this.lastUpdated;
			// The row version array is shared with the original, not copied.
			entity.DBRowVersion = this.dBRowVersion;
			// Clears only the base flag; the cloned template's own dirty state still feeds
			// IsDirty.
			entity.IsDirty = false;

			return entity;
		}

        /// <summary>
        /// Creates a deep copy clone, but the ID is set to 0 and IsDirty is set to false.
        /// </summary>
        public Configuration CopyNew()
        {
            // Follows the same steps as Clone except that ID becomes 0; the dates and row version
            // are carried over unchanged.
            Configuration entity = new Configuration(emailScheduleTemplate);

            entity.ID = 0;
            entity.LastEmployeeCode = this.lastEmployeeCode;
            entity.FromName = this.fromName;
            entity.FromEmailAddress = this.fromEmailAddress;
            entity.SmtpHost = this.smtpHost;
            entity.SmtpPort = this.smtpPort;
            entity.SmtpUseCredentials = this.smtpUseCredentials;
            entity.SmtpUseSsl = this.smtpUseSsl;
            entity.SmtpUserName = this.smtpUserName;
            entity.SmtpPassword = this.smtpPassword;
            entity.EmailScheduleTemplate = emailScheduleTemplate.Clone();
            entity.DateCreated = this.dateCreated;
            entity.LastUpdated = this.lastUpdated;
            entity.DBRowVersion = this.dBRowVersion;
            entity.IsDirty = false;

            return entity;
        }

        #endregion

        #region Public Properties

        /// <summary>
		/// Gets sets the ID.
        /// </summary>
		public int ID
        {
			get
            {
				return this.id;
			}
			set
            {
				// Only a real change marks dirty; assigning the current value leaves the flag as
				// it is.
				if (this.id != value)
                {
					this.id = value;
					this.IsDirty = true;
				}
			}
		}

		/// <summary>
        /// Gets sets the LastEmployeeCode.
        /// </summary>
		public string LastEmployeeCode
        {
			get
            {
				return this.lastEmployeeCode;
			}
			set
            {
				// Strings compare by value here, so assigning an equal string does not mark dirty.
				if (this.lastEmployeeCode != value)
                {
					this.lastEmployeeCode = value;
					this.IsDirty = true;
				}
			}
		}

		/// <summary>
        /// Gets sets the FromName.
        /// </summary>
		public string FromName
        {
			get
            {
				return this.fromName;
			}
			set
            {
				if (this.fromName != value)
                {
					this.fromName = value;
					this.IsDirty = true;
				}
			}
		}

		/// <summary>
        /// Gets sets the FromEmailAddress.
        /// </summary>
		public string FromEmailAddress
        {
			get
            {
				return this.fromEmailAddress;
			}
			set
            {
				if (this.fromEmailAddress != value)
                {
					this.fromEmailAddress = value;
					this.IsDirty = true;
				}
			}
		}

		/// <summary>
        /// Gets sets the SmtpHost.
        /// </summary>
		public string SmtpHost
        {
			get
            {
				return this.smtpHost;
			}
			set
            {
				if (this.smtpHost != value)
                {
					this.smtpHost = value;
					this.IsDirty = true;
				}
			}
		}

		/// <summary>
        /// Gets sets the SmtpPort.
        /// </summary>
		public int SmtpPort
        {
			get
            {
				return this.smtpPort;
			}
			set
            {
				if (this.smtpPort != value)
                {
					this.smtpPort = value;
					this.IsDirty = true;
				}
			}
		}

		/// <summary>
        /// Gets sets the SmtpUseCredentials.
        /// </summary>
		public bool SmtpUseCredentials
        {
			get
            {
				return this.smtpUseCredentials;
			}
			set
            {
				if (this.smtpUseCredentials != value)
                {
					this.smtpUseCredentials = value;
					this.IsDirty = true;
				}
			}
		}

		/// <summary>
        /// Gets sets the SmtpUseSsl.
        /// </summary>
		public bool SmtpUseSsl
        {
			get
            {
				return this.smtpUseSsl;
			}
			set
            {
				if (this.smtpUseSsl != value)
                {
					this.smtpUseSsl = value;
					this.IsDirty = true;
				}
			}
		}

		/// <summary>
        /// Gets sets the SmtpUserName.
        /// </summary>
		public string SmtpUserName
        {
			get
            {
				return this.smtpUserName;
			}
			set
            {
				if (this.smtpUserName != value)
                {
					this.smtpUserName = value;
					this.IsDirty = true;
				}
			}
		}

		/// <summary>
        /// Gets sets the SmtpPassword.
        /// </summary>
		public string SmtpPassword
        {
			get
            {
				return this.smtpPassword;
			}
			set
            {
				if (this.smtpPassword != value)
                {
					this.smtpPassword = value;
					this.IsDirty = true;
				}
			}
		}

		/// <summary>
        /// Gets sets the EmailScheduleTemplate.
        /// </summary>
		public Definition EmailScheduleTemplate
        {
			get
            {
				return this.emailScheduleTemplate;
			}
			set
            {
				// Compared by reference: assigning a different Definition with the same content
				// still marks dirty, while edits inside the current template show up only through
				// IsDirty.
				if ((object)this.emailScheduleTemplate != (object)value)
                {
					this.emailScheduleTemplate = value;
					this.IsDirty = true;
				}
			}
		}

		/// <summary>
        /// Gets sets the DateCreated.
        /// </summary>
		public DateTime DateCreated
        {
			get
            {
				return this.dateCreated;
			}
			set
            {
				// DateTime compares by value, so assigning the same moment again keeps the entity
				// clean.
				if (this.dateCreated != value)
                {
					this.dateCreated = value;
					this.IsDirty = true;
				}
			}
		}

		/// <summary>
        /// Gets sets the LastUpdated.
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
					this.IsDirty = true;
				}
			}
		}

        /// <summary>
        /// Gets sets the row version.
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
				// dirty.
				if (this.dBRowVersion != value)
                {
					this.dBRowVersion = value;
					this.IsDirty = true;
				}
			}
        }
       
        #endregion

        #region Internal Child IsDirty Methods

        /// <summary>
        /// Gets whether or not the entity is dirty.  Overrides the base class IsDirty method in
        /// order to determine if the child entities are dirty.
        /// </summary>
        override public bool IsDirty
        {
            get
            {
                // Starts from the base flag and ORs in the template's flag; with a null template
                // only the base flag counts. There is no setter here, so assignments to IsDirty
                // reach the base class and never clear the template's flag.
                bool result = base.IsDirty;

                if (this.emailScheduleTemplate != null)
                    result |= this.emailScheduleTemplate.IsDirty;                

                return result;
            }
        }

        #endregion

        #region Override Methods

        /// <summary>
        /// Returns a string representation of the object.
        /// </summary>
        override public String ToString()
        {
            // Returns an empty string whatever the field values are.
            string text = String.Empty;
            return text;
        }

        #endregion
    }
}
