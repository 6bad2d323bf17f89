/*
 * Holds one stored configuration record: schedule options, the last employee code, sender name and
 * address, SMTP connection settings, an e-mail schedule template, timestamps and a row-version
 * byte array. Each property setter writes only when the new value differs, and then sets IsDirty.
 * The IsDirty override also reports a dirty template, so change tracking reaches into the nested
 * Definition. Constructors and the copy methods fill the object and then assign IsDirty
 * explicitly, so that last assignment decides how a fresh object is seen. Clone keeps the ID and
 * reports dirty; CopyNew resets the ID to 0 and reports clean.
 */
using System;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Configuration
{
	/// <summary>
	/// Represents a Configuration row in the database.
	/// </summary>
	public class Configuration : BaseEntity
	{
		private Int32 id = 0;
		/// <summary>
		/// The parameterless constructor creates a fresh instance, but the full constructor and the
		/// setter store whatever value they are given, including null.
		/// </summary>
		private ScheduleOptions scheduleOptions;

		private String lastEmployeeCode = String.Empty;

		private String fromName = String.Empty;
		private String fromEmailAddress = String.Empty;

		private String smtpHost = String.Empty;
		/// <summary>
		/// 25 is the standard SMTP port and is used until another port is set.
		/// </summary>
		private Int32 smtpPort = 25;
		private Boolean smtpUseCredentials = false;
		private Boolean smtpUseSsl = false;
		private String smtpUserName = string.Empty;
		private String smtpPassword = string.Empty;

		private Definition emailScheduleTemplate;
		private DateTime dateCreated = DateTime.Today;
		private DateTime lastUpdated = DateTime.Today;
		/// <summary>
		/// Stays null until a row version is supplied; its setter compares by reference.
		/// </summary>
		private Byte[] dBRowVersion = null;

		/// <summary>
		/// Creates an empty instance of the Configuration class.
		/// </summary>
		public Configuration()
		{
			id = 0;
			scheduleOptions = new ScheduleOptions();
            
            lastEmployeeCode = String.Empty;
            
            fromName = String.Empty;
			fromEmailAddress = String.Empty;
            
			smtpHost = String.Empty;
			smtpPort = 25;
			smtpUseCredentials = false;
			smtpUseSsl = false;
			smtpUserName = String.Empty;
			smtpPassword = String.Empty;

			emailScheduleTemplate = new Definition ();
			dateCreated = DateTime.Today;
			lastUpdated = DateTime.Today;
			dBRowVersion = null;

			// SetDefaults runs only after every field holds its empty value. Clearing IsDirty
			// afterwards keeps those defaults from counting as unsaved changes. Clearing it resets
			// only the base flag; the getter still adds the template's own flag.
			SetDefaults();
			IsDirty = false;
		}

		/// <summary>
		/// Creates an empty instance of the Configuration class.
		/// </summary>
		public Configuration(Int32 id) : this()
		{
			// The ID goes straight into the field rather than through the setter, so no change is
			// recorded.
			this.id = id;
			IsDirty = false;
		}

		/// <summary>
		/// Creates a instance of the Configuration class.
		/// </summary>
		public Configuration(Int32 id, ScheduleOptions scheduleOptions, 
				String lastEmployeeCode, 
                String fromName, String fromEmailAddress, 
                String smtpHost, Int32 smtpPort, Boolean smtpUseCredentials, Boolean smtpUseSsl, String smtpUserName, String smtpPassword, 
                Definition emailScheduleTemplate, DateTime dateCreated, DateTime lastUpdated, Byte[] dBRowVersion)
            : this()
        {
            // this() has already run SetDefaults, but every field is overwritten here directly, so
            // none of its choices survive. A null emailScheduleTemplate is stored as given, and
            // Clone and CopyNew need it non-null because they call its Clone.
            this.id = id;
			this.scheduleOptions = scheduleOptions;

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

            IsDirty = false;
        }

		/// <summary>
		/// Keeps the same ID, so the copy stands for the same row. Scalars and strings are copied,
		/// and ScheduleOptions is assigned as is. The DBRowVersion array is shared with the source,
		/// while the template is replaced by the result of its own Clone.
		/// </summary>
		public Configuration Clone()
		{
            var result = new Configuration();
            
            result.ID = this.id;
            result.ScheduleOptions = this.scheduleOptions;
			result.LastEmployeeCode = this.lastEmployeeCode;
            
            result.FromName = this.fromName;
			result.FromEmailAddress = this.fromEmailAddress;
            
            result.SmtpHost = this.smtpHost;
			result.SmtpPort = this.smtpPort;
			result.SmtpUseCredentials = this.smtpUseCredentials;
			result.SmtpUseSsl = this.smtpUseSsl;
			result.SmtpUserName = this.smtpUserName;
			result.SmtpPassword = this.smtpPassword;
            
            result.EmailScheduleTemplate = this.emailScheduleTemplate.Clone();
			result.DateCreated = this.dateCreated;
            result.LastUpdated = this.lastUpdated;
            result.DBRowVersion = this.dBRowVersion;
		    // Set explicitly, so a clone of a clean configuration is still treated as holding
		    // unsaved changes.
		    result.IsDirty = true;

			return result;
		}

		/// <summary>
		/// ID 0 equals the value the parameterless constructor already set, so the ID setter
		/// records nothing. The other values are copied the same way as in Clone.
		/// </summary>
		public Configuration CopyNew()
		{
            var result = new Configuration();

			result.ID = 0;
			result.ScheduleOptions = this.scheduleOptions;
			result.LastEmployeeCode = this.lastEmployeeCode;

			result.FromName = this.fromName;
			result.FromEmailAddress = this.fromEmailAddress;

			result.SmtpHost = this.smtpHost;
			result.SmtpPort = this.smtpPort;
			result.SmtpUseCredentials = this.smtpUseCredentials;
			result.SmtpUseSsl = this.smtpUseSsl;
			result.SmtpUserName = this.smtpUserName;
			result.SmtpPassword = this.smtpPassword;
               
            result.EmailScheduleTemplate = this.emailScheduleTemplate.Clone();
			result.DateCreated = this.dateCreated;
            result.LastUpdated = this.lastUpdated;
            result.DBRowVersion = this.dBRowVersion;

            // This must remain the last step. The setters above raise the base flag, and this
            // clears it so the copy starts clean unless its cloned template reports itself dirty.
            result.IsDirty = false;

			return result;
		}

		/// <summary>
		/// The ID of this Configuration
		/// </summary>
		public Int32 ID
		{
			get { return id; }
			// As in every setter here, assigning the current value leaves IsDirty untouched.
			// Example: setting ID from 5 to 5 records nothing, while setting it from 5 to 6 marks
			// the entity dirty.
			set
            {
                if (id != value)
                {
        			id = value;
                    IsDirty = true;
                }
			}
		}

		/// <summary>
		/// The ScheduleOptions of this configuration
		/// </summary>
		public ScheduleOptions ScheduleOptions
		{
			get { return scheduleOptions; }
			set
			{
				if (scheduleOptions != value)
				{
					scheduleOptions = value;
					IsDirty = true;
				}
			}
		}
		
        /// <summary>
        /// The lastEmployeeCode for this Configuration.
        /// </summary>
        public String LastEmployeeCode {
            get {return lastEmployeeCode;}
            set
            {
                // String != compares contents, so assigning an equal string built elsewhere
                // records no change.
                if (lastEmployeeCode != value)  
                {
                    lastEmployeeCode = value;
                    IsDirty = true;
                }
            }
        }
        
		/// <summary>
        /// The fromName for this Configuration.
        /// </summary>
        public String FromName {
            get {return fromName;}
            set
            {
                if (fromName != value)  
                {
                    fromName = value;
                    IsDirty = true;
                }
            }
        }
        
		/// <summary>
        /// The fromEmailAddress for this Configuration.
        /// </summary>
        public String FromEmailAddress {
            get {return fromEmailAddress;}
            set
            {
                if (fromEmailAddress != value)  
                {
                    fromEmailAddress = value;
                    IsDirty = true;
                }
            }
        }

		/// <summary>
        /// The smtpHost for this Configuration.
        /// </summary>
        public String SmtpHost {
            get {return smtpHost;}
            set
            {
                if (smtpHost != value)  
                {
                    smtpHost = value;
                    IsDirty = true;
                }
            }
        }
        
		/// <summary>
        /// The smtpPort for this Configuration.
        /// </summary>
        public Int32 SmtpPort
        {
            get {return smtpPort;}
            set
            {
                if (smtpPort != value)  
                {
                    smtpPort = value;
                    IsDirty = true;
                }
            }
        }
		
        /// <summary>
        /// The smtpUseCredentials for this Configuration.
        /// </summary>
        public Boolean SmtpUseCredentials {
            get {return smtpUseCredentials;}
            set
            {
                if (smtpUseCredentials != value)  
                {
                    smtpUseCredentials = value;
                    IsDirty = true;
                }
            }
        }

		/// <summary>
        /// The smtpUseSsl for this Configuration.
        /// </summary>
        public Boolean SmtpUseSsl {
            get {return smtpUseSsl;}
            set
            {
                if (smtpUseSsl != value)  
                {
                    smtpUseSsl = value;
                    IsDirty = true;
                }
            }
        }
        
		/// <summary>
        /// The smtpUserName for this Configuration.
        /// </summary>
        public String SmtpUserName {
            get {return smtpUserName;}
            set
            {
                if (smtpUserName != value)  
                {
                    smtpUserName = value;
                    IsDirty = true;
                }
            }
        }

		/// <summary>
        /// The smtpPassword for this Configuration.
        /// </summary>
        public String SmtpPassword {
            get {return smtpPassword;}
            set
            {
                if (smtpPassword != value)  
                {
                    smtpPassword = value;
                    IsDirty = true;
                }
            }
        }

		public Definition EmailScheduleTemplate
		{
			get { return emailScheduleTemplate; }
			set
            {
                if (emailScheduleTemplate != value)
                {
                    emailScheduleTemplate = value;
                    IsDirty = true;
                }
			}
		}

		/// <summary>
        /// The dateCreated for this Configuration.
        /// </summary>
        public DateTime DateCreated {
            get {return dateCreated;}
            set
            {
                if (dateCreated != value)  
                {
                    dateCreated = value;
                    IsDirty = true;
                }
            }
        }
        
		/// <summary>
        /// The lastUpdated for this Configuration.
        /// </summary>
        public DateTime LastUpdated {
            get {return lastUpdated;}
            set
            {
                if (lastUpdated != value)  
                {
                    lastUpdated = value;
                    IsDirty = true;
                }
            }
        }

        public Byte[] DBRowVersion
        {
            get { return dBRowVersion; }
            set
            {
                // Arrays compare by reference. A new array holding the same bytes still marks the
                // entity dirty, while assigning the same array instance does not.
                if (dBRowVersion != value)
                {
                    dBRowVersion = value;
                    IsDirty = true;
                }
            }
        }
        
		/// <summary>
		/// Example: a clean base flag with a dirty template gives true, and a null template counts
		/// as clean. Only the getter is overridden, so assignments to IsDirty reach the base flag
		/// alone.
		/// </summary>
		public override Boolean IsDirty
		{
            get
            {
                Boolean result = base.IsDirty;
                result |= emailScheduleTemplate != null && emailScheduleTemplate.IsDirty;
                return result;
            }
		}

		/// <summary>
		/// Every field is printed in brackets. DBRowVersion prints as its type name rather than its
		/// bytes, or as empty when null. ScheduleOptions and EmailScheduleTemplate show whatever
		/// their own ToString returns.
		/// </summary>
		public override String ToString()
		{
			String outputString = "Configuration: ";
			outputString += String.Format("ID=[{0}] ", id);
            outputString += String.Format("ScheduleOptions=[{0}] ", scheduleOptions);
            outputString += String.Format("LastEmployeeCode=[{0}] ", lastEmployeeCode);
            outputString += String.Format("FromName=[{0}] ", fromName);
            outputString += String.Format("FromEmailAddress=[{0}] ", fromEmailAddress);
            outputString += String.Format("SmtpHost=[{0}] ", smtpHost);
            outputString += String.Format("SmtpPort=[{0}] ", smtpPort);
            outputString += String.Format("SmtpUseCredentials=[{0}] ", smtpUseCredentials);
            outputString += String.Format("SmtpUseSsl=[{0}] ", smtpUseSsl);
            outputString += String.Format("SmtpUserName=[{0}] ", smtpUserName);
            outputString += String.Format("SmtpPassword=[{0}] ", smtpPassword);
            outputString += String.Format("EmailScheduleTemplate=[{0}] ", emailScheduleTemplate);
			outputString += String.Format("DateCreated=[{0}] ", dateCreated);
			outputString += String.Format("LastUpdated=[{0}] ", lastUpdated);
            outputString += String.Format("DBRowVersion=[{0}] ", dBRowVersion);
            
			return outputString;
		}
	}
}
