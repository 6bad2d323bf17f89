/*
 * Holds one contact's name, postal address, phone numbers, email, website and six opt-out flags,
 * plus a communication-type Definition, creation and update times and a database row version.
 * Every public setter compares the new value with the stored one and raises the inherited IsDirty
 * flag only on a real change. The constructors and the copy methods clear that flag as their last
 * step, so a freshly built object reads as unmodified. The IsDirty getter is overridden so that a
 * change held inside the nested Definition also counts. Clone keeps the ID for an exact copy,
 * while CopyNew writes 0 so the copy has no identifier of its own.
 */
using System;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base
{
    public class ContactInfo : BaseEntity
    {
        /// <summary>
        /// Starts at 0 in every constructor except the full one and the id-only one, and CopyNew
        /// writes 0 here as well.
        /// </summary>
        private int id;
        /// <summary>
        /// String fields start empty rather than null, so a default contact reads as empty text.
        /// Only the full constructor or a setter can put null here.
        /// </summary>
        private string lastName = string.Empty;
        private string firstName = string.Empty;
        private string middleName = string.Empty;
        private string salutation = string.Empty;
        private string nameSuffix = string.Empty;
        private string businessName = string.Empty;
        private string address = string.Empty;
        private string city = string.Empty;
        private string state = string.Empty;
        private string postalCode = string.Empty;
        private string countryCode = string.Empty;
        private string mailingAddress = string.Empty;
        private string homePhone = string.Empty;
        private string workPhone = string.Empty;
        private string mobilePhone = string.Empty;
        private string otherPhone = string.Empty;
        private string fax = string.Empty;
        private string emailAddress = string.Empty;
        private string website = string.Empty;
        private bool doNotFax;
        private bool doNotPhone;
        private bool doNotEmail;
        private bool doNotBulkEmail;
        private bool doNotPostalMail;
        private bool doNotBulkPostalMail;
        /// <summary>
        /// Non-null after the parameterless constructor. The Definition constructor keeps whatever
        /// reference it is given, and Clone and CopyNew call Clone on this field, so they need it
        /// set.
        /// </summary>
        private Definition communicationType;
        /// <summary>
        /// Local time of construction. The constructors assign DateTime.Now again, and the full
        /// constructor overwrites both stamps with the values passed in.
        /// </summary>
        private DateTime dateCreated = DateTime.Now;
        private DateTime lastUpdated = DateTime.Now;
        /// <summary>
        /// Null until assigned. The setter and both copy methods store the array reference itself,
        /// so a clone shares the same array with its source.
        /// </summary>
        private byte[] dBRowVersion;

        /// <summary>
        /// Repeats the field initializer values explicitly and creates a fresh Definition, so
        /// CommunicationType is never null on this path.
        /// </summary>
        public ContactInfo()
        {
            id = 0;
            lastName = string.Empty;
            firstName = string.Empty;
            middleName = string.Empty;
            salutation = string.Empty;
            nameSuffix = string.Empty;
            businessName = string.Empty;
            address = string.Empty;
            city = string.Empty;
            state = string.Empty;
            postalCode = string.Empty;
            countryCode = string.Empty;
            mailingAddress = string.Empty;
            homePhone = string.Empty;
            workPhone = string.Empty;
            mobilePhone = string.Empty;
            otherPhone = string.Empty;
            fax = string.Empty;
            emailAddress = string.Empty;
            website = string.Empty;
            doNotFax = false;
            doNotPhone = false;
            doNotEmail = false;
            doNotBulkEmail = false;
            doNotPostalMail = false;
            doNotBulkPostalMail = false;
            communicationType = new Definition();
            // The two stamps come from separate DateTime.Now calls, so they can differ by a few
            // ticks.
            dateCreated = DateTime.Now;
            lastUpdated = DateTime.Now;
            dBRowVersion = null;

            // SetDefaults runs after the explicit values, so whatever it assigns wins. The dirty
            // flag is cleared afterwards so those defaults do not count as edits.
            SetDefaults();
            base.IsDirty = false;
        }

        /// <summary>
        /// Same as the parameterless constructor, except that the caller's Definition is kept by
        /// reference instead of a new one being created. A null argument leaves CommunicationType
        /// null, which the IsDirty getter tolerates.
        /// </summary>
        public ContactInfo(Definition communicationType)
        {
            id = 0;
            lastName = string.Empty;
            firstName = string.Empty;
            middleName = string.Empty;
            salutation = string.Empty;
            nameSuffix = string.Empty;
            businessName = string.Empty;
            address = string.Empty;
            city = string.Empty;
            state = string.Empty;
            postalCode = string.Empty;
            countryCode = string.Empty;
            mailingAddress = string.Empty;
            homePhone = string.Empty;
            workPhone = string.Empty;
            mobilePhone = string.Empty;
            otherPhone = string.Empty;
            fax = string.Empty;
            emailAddress = string.Empty;
            website = string.Empty;
            doNotFax = false;
            doNotPhone = false;
            doNotEmail = false;
            doNotBulkEmail = false;
            doNotPostalMail = false;
            doNotBulkPostalMail = false;
            this.communicationType = communicationType;
            dateCreated = DateTime.Now;
            lastUpdated = DateTime.Now;
            dBRowVersion = null;

            SetDefaults();
            base.IsDirty = false;
        }

        /// <summary>
        /// Chains to the parameterless constructor, then writes the field directly rather than
        /// through ID, so change tracking does not fire. The reset below leaves the flag false
        /// either way.
        /// </summary>
        public ContactInfo(int id)
            : this()
        {
            this.id = id;

            base.IsDirty = false;
        }

        /// <summary>
        /// Rebuilds a contact from stored values. Chaining to this() first means SetDefaults and a
        /// throwaway Definition are applied and then overwritten by the arguments. Fields are
        /// assigned directly, bypassing the setters, and null strings or a null Definition are
        /// stored as given.
        /// </summary>
        public ContactInfo(int id, string lastName, string firstName, string middleName, string salutation, string nameSuffix, string businessName, string address, string city, string state, string postalCode, string countryCode, string mailingAddress, string homePhone, string workPhone, string mobilePhone, string otherPhone, string fax, string emailAddress, string website, bool doNotFax, bool doNotPhone, bool doNotEmail, bool doNotBulkEmail, bool doNotPostalMail, bool doNotBulkPostalMail, Definition communicationType, DateTime dateCreated, DateTime lastUpdated, byte[] dBRowVersion)
            : this()
        {
            this.id = id;
            this.lastName = lastName;
            this.firstName = firstName;
            this.middleName = middleName;
            this.salutation = salutation;
            this.nameSuffix = nameSuffix;
            this.businessName = businessName;
            this.address = address;
            this.city = city;
            this.state = state;
            this.postalCode = postalCode;
            this.countryCode = countryCode;
            this.mailingAddress = mailingAddress;
            this.homePhone = homePhone;
            this.workPhone = workPhone;
            this.mobilePhone = mobilePhone;
            this.otherPhone = otherPhone;
            this.fax = fax;
            this.emailAddress = emailAddress;
            this.website = website;
            this.doNotFax = doNotFax;
            this.doNotPhone = doNotPhone;
            this.doNotEmail = doNotEmail;
            this.doNotBulkEmail = doNotBulkEmail;
            this.doNotPostalMail = doNotPostalMail;
            this.doNotBulkPostalMail = doNotBulkPostalMail;
            this.communicationType = communicationType;
            this.dateCreated = dateCreated;
            this.lastUpdated = lastUpdated;
            this.dBRowVersion = dBRowVersion;

            // The assignments above bypass the setters, so they raised no mark; clearing the flag
            // here also drops any mark left by SetDefaults in the chained constructor.
            base.IsDirty = false;
        }

        /// <summary>
        /// Builds the copy through the Definition constructor, after which the object initializer
        /// runs each public setter in order. Every value that differs from the new object's default
        /// raises IsDirty. CommunicationType is swapped for a cloned Definition, which differs by
        /// reference and so also raises it. The final IsDirty = false clears only this object's own
        /// flag, so the overridden getter can still report true if the cloned Definition is itself
        /// dirty.
        /// </summary>
        public ContactInfo Clone()
        {
            // IsDirty must stay last in the initializer, because initializers run in order and any
            // setter placed after it could mark the copy dirty again.
            return new ContactInfo(communicationType)
            {
                ID = this.id, 
                LastName = this.lastName, 
                FirstName = this.firstName,
                MiddleName = this.middleName,
                Salutation = this.salutation,
                NameSuffix = this.nameSuffix,
                BusinessName = this.businessName,
                Address = this.address,
                City = this.city,
                State = this.state,
                PostalCode = this.postalCode,
                CountryCode = this.countryCode,
                MailingAddress = this.mailingAddress,
                HomePhone = this.homePhone,
                WorkPhone = this.workPhone,
                MobilePhone = this.mobilePhone,
                OtherPhone = this.otherPhone,
                Fax = this.fax,
                EmailAddress = this.emailAddress,
                Website = this.website,
                DoNotFax = this.doNotFax,
                DoNotPhone = this.doNotPhone,
                DoNotEmail = this.doNotEmail,
                DoNotBulkEmail = this.doNotBulkEmail,
                DoNotPostalMail = this.doNotPostalMail,
                DoNotBulkPostalMail = this.doNotBulkPostalMail,
                CommunicationType = this.communicationType.Clone(),
                DateCreated = this.dateCreated,
                LastUpdated = this.lastUpdated,
                DBRowVersion = this.dBRowVersion,
                IsDirty = false
            };
        }

        /// <summary>
        /// Identical to Clone except that ID is forced to 0, so the result keeps the details,
        /// timestamps and row version but has no identifier. Writing 0 to a new object whose id is
        /// already 0 changes nothing and raises no mark.
        /// </summary>
        public ContactInfo CopyNew()
        {
            return new ContactInfo(communicationType)
            {
                ID = 0, 
                LastName = this.lastName, 
                FirstName = this.firstName,
                MiddleName = this.middleName,
                Salutation = this.salutation,
                NameSuffix = this.nameSuffix,
                BusinessName = this.businessName,
                Address = this.address,
                City = this.city,
                State = this.state,
                PostalCode = this.postalCode,
                CountryCode = this.countryCode,
                MailingAddress = this.mailingAddress,
                HomePhone = this.homePhone,
                WorkPhone = this.workPhone,
                MobilePhone = this.mobilePhone,
                OtherPhone = this.otherPhone,
                Fax = this.fax,
                EmailAddress = this.emailAddress,
                Website = this.website,
                DoNotFax = this.doNotFax,
                DoNotPhone = this.doNotPhone,
                DoNotEmail = this.doNotEmail,
                DoNotBulkEmail = this.doNotBulkEmail,
                DoNotPostalMail = this.doNotPostalMail,
                DoNotBulkPostalMail = this.doNotBulkPostalMail,
                CommunicationType = this.communicationType.Clone(),
                DateCreated = this.dateCreated,
                LastUpdated = this.lastUpdated,
                DBRowVersion = this.dBRowVersion, 
                IsDirty = false
            };
        }

        #region Public Properties
        /// <summary>
        /// Every setter below follows this pattern: the value is stored and the inherited flag
        /// raised only when it differs. Assigning the current value again leaves an unmodified
        /// object clean.
        /// </summary>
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

        /// <summary>
        /// Strings compare by content, so a different instance with the same text does not mark the
        /// contact dirty. Null and empty are different values, so changing empty to null does.
        /// </summary>
        public string LastName
        {
            get { return lastName; }
            set
            {
                if (lastName != value)
                {
                    lastName = value;
                    base.IsDirty = true;
                }
            }
        }

        public string FirstName
        {
            get { return firstName; }
            set
            {
                if (firstName != value)
                {
                    firstName = value;
                    base.IsDirty = true;
                }
            }
        }

        public string MiddleName
        {
            get { return middleName; }
            set
            {
                if (middleName != value)
                {
                    middleName = value;
                    base.IsDirty = true;
                }
            }
        }

        public string Salutation
        {
            get { return salutation; }
            set
            {
                if (salutation != value)
                {
                    salutation = value;
                    base.IsDirty = true;
                }
            }
        }

        public string NameSuffix
        {
            get { return nameSuffix; }
            set
            {
                if (nameSuffix != value)
                {
                    nameSuffix = value;
                    base.IsDirty = true;
                }
            }
        }

        public string BusinessName
        {
            get { return businessName; }
            set
            {
                if (businessName != value)
                {
                    businessName = value;
                    base.IsDirty = true;
                }
            }
        }
        
        public string Address
        {
            get { return address; }
            set
            {
                if (address != value)
                {
                    address = value;
                    base.IsDirty = true;
                }
            }
        }

        public string City
        {
            get { return city; }
            set
            {
                if (city != value)
                {
                    city = value;
                    base.IsDirty = true;
                }
            }
        }

        public string State
        {
            get { return state; }
            set
            {
                if (state != value)
                {
                    state = value;
                    base.IsDirty = true;
                }
            }
        }

        public string PostalCode
        {
            get { return postalCode; }
            set
            {
                if (postalCode != value)
                {
                    postalCode = value;
                    base.IsDirty = true;
                }
            }
        }

        public string CountryCode
        {
            get { return countryCode; }
            set
            {
                if (countryCode != value)
                {
                    countryCode = value;
                    base.IsDirty = true;
                }
            }
        }

        public string MailingAddress
        {
            get { return mailingAddress; }
            set
            {
                if (mailingAddress != value)
                {
                    mailingAddress = value;
                    base.IsDirty = true;
                }
            }
        }

        public string HomePhone
        {
            get { return homePhone; }
            set
            {
                if (homePhone != value)
                {
                    homePhone = value;
                    base.IsDirty = true;
                }
            }
        }

        public string WorkPhone
        {
            get { return workPhone; }
            set
            {
                if (workPhone != value)
                {
                    workPhone = value;
                    base.IsDirty = true;
                }
            }
        }

        public string MobilePhone
        {
            get { return mobilePhone; }
            set
            {
                if (mobilePhone != value)
                {
                    mobilePhone = value;
                    base.IsDirty = true;
                }
            }
        }

        public string OtherPhone
        {
            get { return otherPhone; }
            set
            {
                if (otherPhone != value)
                {
                    otherPhone = value;
                    base.IsDirty = true;
                }
            }
        }
        
        public string Fax
        {
            get { return fax; }
            set
            {
                if (fax != value)
                {
                    fax = value;
                    base.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// No format check is made on this or any other contact string; whatever text is assigned
        /// is stored.
        /// </summary>
        public string EmailAddress
        {
            get { return emailAddress; }
            set
            {
                if (emailAddress != value)
                {
                    emailAddress = value;
                    base.IsDirty = true;
                }
            }
        }

        public string Website
        {
            get { return website; }
            set
            {
                if (website != value)
                {
                    website = value;
                    base.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// The six opt-out flags are stored independently, and setting one does not change any
        /// other.
        /// </summary>
        public bool DoNotFax
        {
            get { return doNotFax; }
            set
            {
                if (doNotFax != value)
                {
                    doNotFax = value;
                    base.IsDirty = true;
                }
            }
        }

        public bool DoNotPhone
        {
            get { return doNotPhone; }
            set
            {
                if (doNotPhone != value)
                {
                    doNotPhone = value;
                    base.IsDirty = true;
                }
            }
        }

        public bool DoNotEmail
        {
            get { return doNotEmail; }
            set
            {
                if (doNotEmail != value)
                {
                    doNotEmail = value;
                    base.IsDirty = true;
                }
            }
        }

        public bool DoNotBulkEmail
        {
            get { return doNotBulkEmail; }
            set
            {
                if (doNotBulkEmail != value)
                {
                    doNotBulkEmail = value;
                    base.IsDirty = true;
                }
            }
        }

        public bool DoNotPostalMail
        {
            get { return doNotPostalMail; }
            set
            {
                if (doNotPostalMail != value)
                {
                    doNotPostalMail = value;
                    base.IsDirty = true;
                }
            }
        }

        public bool DoNotBulkPostalMail
        {
            get { return doNotBulkPostalMail; }
            set
            {
                if (doNotBulkPostalMail != value)
                {
                    doNotBulkPostalMail = value;
                    base.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Assigning a Definition that compares unequal raises the flag here. Edits made inside the
        /// current Definition leave this flag alone and are reported through the IsDirty override
        /// instead.
        /// </summary>
        public Definition CommunicationType
        {
            get { return communicationType; }
            set
            {
                if (communicationType != value)
                {
                    communicationType = value;
                    base.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// DateTime equality compares ticks only, so two values with the same ticks but a different
        /// Kind count as equal and raise no mark.
        /// </summary>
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

        /// <summary>
        /// Arrays compare by reference, so assigning a new array with the same bytes still marks
        /// the contact dirty. Changing bytes inside the current array does not.
        /// </summary>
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

        /// <summary>
        /// Only the getter is overridden; assignments still reach the inherited setter, which Clone
        /// and the constructors rely on. The result is the contact's own flag OR the Definition's
        /// flag, and the Definition is skipped when null. Example: own flag false and Definition
        /// reporting true gives true. Clearing the contact's flag does not clear the Definition's.
        /// </summary>
        public override bool IsDirty
        {
            get
            {
                bool result = base.IsDirty;

                result |= (communicationType != null) && communicationType.IsDirty;

                return result;
            }
        } 
        #endregion

        public override string ToString()
        {
            string result = string.Empty;

            return result;
        }
    }
}
