/*
 * Holds one record of user-defined values (ten strings, five dates, five doubles and five
 * booleans) plus creation and update timestamps and a row-version byte array, and tracks whether
 * any of them changed after the object was built. Every constructor writes the backing fields
 * directly and then clears the dirty flag, so an object built from stored values starts clean.
 * After construction, each public setter compares the incoming value with its field and raises
 * IsDirty only when they differ. Clone and CopyNew build a fresh object through the parameterless
 * constructor and these setters, then clear the flag again as their last initializer entry.
 */
using System;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base
{
    public class CustomInfo : BaseEntity
    {
        /// <summary>
        /// The parameterless constructor leaves this at 0; Clone carries the source's key over,
        /// while CopyNew forces 0 on the copy.
        /// </summary>
        private int id;
        /// <summary>
        /// Text slots start as empty strings rather than null, but the full constructor and the
        /// setters store whatever they are given, null included.
        /// </summary>
        private string customText1 = string.Empty;
        private string customText2 = string.Empty;
        private string customText3 = string.Empty;
        private string customText4 = string.Empty;
        private string customText5 = string.Empty;
        private string customText6 = string.Empty;
        private string customText7 = string.Empty;
        private string customText8 = string.Empty;
        private string customText9 = string.Empty;
        private string customText10 = string.Empty;
        /// <summary>
        /// DateTime.Today is midnight of the current local date, so an untouched date slot has a
        /// zero time part, unlike dateCreated and lastUpdated, which use DateTime.Now and keep the
        /// time of day.
        /// </summary>
        private DateTime customDate1 = DateTime.Today;
        private DateTime customDate2 = DateTime.Today;
        private DateTime customDate3 = DateTime.Today;
        private DateTime customDate4 = DateTime.Today;
        private DateTime customDate5 = DateTime.Today;
        /// <summary>
        /// Numbers and check boxes rely on the language defaults 0 and false until the constructor
        /// restates them.
        /// </summary>
        private double customNumber1;
        private double customNumber2;
        private double customNumber3;
        private double customNumber4;
        private double customNumber5;
        private bool customCheckBox1;
        private bool customCheckBox2;
        private bool customCheckBox3;
        private bool customCheckBox4;
        private bool customCheckBox5;
        private DateTime dateCreated = DateTime.Now;
        private DateTime lastUpdated = DateTime.Now;
        /// <summary>
        /// Null until a constructor or setter supplies an array; assigning a byte[] copies only the
        /// reference, never the bytes.
        /// </summary>
        private byte[] dBRowVersion;

        #region Constructors
        /// <summary>
        /// Builds an object with every slot at its default and then lets SetDefaults adjust it;
        /// both other constructors chain here first, so their own assignments run after SetDefaults
        /// and win over anything it set on the same fields.
        /// </summary>
        public CustomInfo()
        {
            id = 0;
            customText1 = string.Empty;
            customText2 = string.Empty;
            customText3 = string.Empty;
            customText4 = string.Empty;
            customText5 = string.Empty;
            customText6 = string.Empty;
            customText7 = string.Empty;
            customText8 = string.Empty;
            customText9 = string.Empty;
            customText10 = string.Empty;
            // Today and Now are read again here, a moment after the field initializers ran, so the
            // stored times are those of this constructor body.
            customDate1 = DateTime.Today;
            customDate2 = DateTime.Today;
            customDate3 = DateTime.Today;
            customDate4 = DateTime.Today;
            customDate5 = DateTime.Today;
            customNumber1 = 0;
            customNumber2 = 0;
            customNumber3 = 0;
            customNumber4 = 0;
            customNumber5 = 0;
            customCheckBox1 = false;
            customCheckBox2 = false;
            customCheckBox3 = false;
            customCheckBox4 = false;
            customCheckBox5 = false;
            dateCreated = DateTime.Now;
            lastUpdated = DateTime.Now;
            dBRowVersion = null;

            // New objects must set defaults before making dirty
            SetDefaults();
            
            // Start with a non-dirty object
            IsDirty = false;
        }
        /// <summary>
        /// Chains to the parameterless constructor, so every other slot keeps its default or
        /// whatever SetDefaults gave it; only the key comes from the caller.
        /// </summary>
        public CustomInfo(int id)
            : this()
        { 
            //Assign the fields directly, so that we don't get IsDirty set
            this.id = id;
            //Start with a non-dirty object
            IsDirty = false;
        }
        /// <summary>
        /// Rebuilds an object from a full set of stored values: SetDefaults still runs through
        /// this(), but all 29 fields declared in this class are then overwritten by an argument, so
        /// nothing SetDefaults put in them survives.
        /// </summary>
        public CustomInfo(
            int id,
            string customText1,
            string customText2,
            string customText3,
            string customText4,
            string customText5,
            string customText6,
            string customText7,
            string customText8,
            string customText9,
            string customText10,
            DateTime customDate1,
            DateTime customDate2,
            DateTime customDate3,
            DateTime customDate4,
            DateTime customDate5,
            double customNumber1,
            double customNumber2,
            double customNumber3,
            double customNumber4,
            double customNumber5,
            bool customCheckBox1,
            bool customCheckBox2,
            bool customCheckBox3,
            bool customCheckBox4,
            bool customCheckBox5,
            DateTime dateCreated,
            DateTime lastUpdated,
            byte[] dBRowVersion)
            : this()
        { 
            //Assign the fields directly, so that we don't get IsDirty set
            this.id = id;
            // No null check or trimming: a null string argument stays null, so a later setter call
            // with string.Empty counts as a change and marks the object dirty.
            this.customText1 = customText1;
            this.customText2 = customText2;
            this.customText3 = customText3;
            this.customText4 = customText4;
            this.customText5 = customText5;
            this.customText6 = customText6;
            this.customText7 = customText7;
            this.customText8 = customText8;
            this.customText9 = customText9;
            this.customText10 = customText10;
            this.customDate1 = customDate1;
            this.customDate2 = customDate2;
            this.customDate3 = customDate3;
            this.customDate4 = customDate4;
            this.customDate5 = customDate5;
            this.customNumber1 = customNumber1;
            this.customNumber2 = customNumber2;
            this.customNumber3 = customNumber3;
            this.customNumber4 = customNumber4;
            this.customNumber5 = customNumber5;
            this.customCheckBox1 = customCheckBox1;
            this.customCheckBox2 = customCheckBox2;
            this.customCheckBox3 = customCheckBox3;
            this.customCheckBox4 = customCheckBox4;
            this.customCheckBox5 = customCheckBox5;
            this.dateCreated = dateCreated;
            this.lastUpdated = lastUpdated;
            // The caller's array is stored by reference, so later changes the caller makes to its
            // bytes show through this object.
            this.dBRowVersion = dBRowVersion;
            
            //Start with a non-dirty object
            IsDirty = false;
        }
        #endregion
                //-------------------------------------------------
        public CustomInfo Clone()
        {
            // An object initializer first runs the parameterless constructor, SetDefaults
            // included, and then calls each property setter in written order. Any value that
            // differs from the fresh defaults marks the copy dirty, which is why IsDirty = false
            // must stay the last entry. Example: cloning an object whose CustomText1 is "A" raises
            // the flag at CustomText1, and the final entry clears it. The copy shares the source's
            // row-version array.
            return new CustomInfo 
            {
                ID = id,
                CustomText1 = customText1 ,
                CustomText2 = customText2 ,
                CustomText3 = customText3 ,
                CustomText4 = customText4 ,
                CustomText5 = customText5 ,
                CustomText6 = customText6 ,
                CustomText7 = customText7 ,
                CustomText8 = customText8 ,
                CustomText9 = customText9 ,
                CustomText10 = customText10 ,
                CustomDate1 = customDate1 ,
                CustomDate2 = customDate2 ,
                CustomDate3 = customDate3 ,
                CustomDate4 = customDate4 ,
                CustomDate5 = customDate5 ,
                CustomNumber1 = customNumber1 ,
                CustomNumber2 = customNumber2 ,
                CustomNumber3 = customNumber3 ,
                CustomNumber4 = customNumber4 ,
                CustomNumber5 = customNumber5 ,
                CustomCheckBox1 = customCheckBox1 ,
                CustomCheckBox2 = customCheckBox2 ,
                CustomCheckBox3 = customCheckBox3 ,
                CustomCheckBox4 = customCheckBox4 ,
                CustomCheckBox5 = customCheckBox5 ,
                DateCreated = dateCreated ,
                LastUpdated = lastUpdated ,
                DBRowVersion = dBRowVersion ,
                IsDirty = false
            };
        }
        //-------------------------------------------------
        public CustomInfo CopyNew()
        {
            // Works like Clone except for the key: 0 equals the id the parameterless constructor
            // already gave the copy, so that entry alone marks nothing dirty unless SetDefaults
            // changed id. DateCreated, LastUpdated and DBRowVersion are still taken from the
            // source, including the same array reference.
            return new CustomInfo
            {
                ID = 0,
                CustomText1 = customText1, 
                CustomText2 = customText2, 
                CustomText3 = customText3, 
                CustomText4 = customText4, 
                CustomText5 = customText5, 
                CustomText6 = customText6, 
                CustomText7 = customText7, 
                CustomText8 = customText8, 
                CustomText9 = customText9, 
                CustomText10 = customText10, 
                CustomDate1 = customDate1, 
                CustomDate2 = customDate2, 
                CustomDate3 = customDate3, 
                CustomDate4 = customDate4, 
                CustomDate5 = customDate5, 
                CustomNumber1 = customNumber1, 
                CustomNumber2 = customNumber2, 
                CustomNumber3 = customNumber3, 
                CustomNumber4 = customNumber4, 
                CustomNumber5 = customNumber5, 
                CustomCheckBox1 = customCheckBox1, 
                CustomCheckBox2 = customCheckBox2, 
                CustomCheckBox3 = customCheckBox3, 
                CustomCheckBox4 = customCheckBox4, 
                CustomCheckBox5 = customCheckBox5, 
                DateCreated = dateCreated, 
                LastUpdated = lastUpdated, 
                DBRowVersion = dBRowVersion, 
                IsDirty = false 			
                };
        }

        //-------------------------------------------------
        #region Field Accessor Properties
        public Int32 ID
        {
            get { return id; }
            set 
            { 
                // Assigning the value already held leaves IsDirty alone; the setters only ever
                // raise the flag, and it is lowered only by the constructors, Clone and CopyNew.
                if (id != value)
                {
                    id = value;
                    IsDirty = true;
                }
            }
        }

        public string CustomText1 
        {
            get { return customText1; }
            set 
            { 
                // String != compares contents ordinally, so an equal but separate string is not a
                // change, while null and string.Empty differ and switching between them is a
                // change.
                if (customText1 != value)
                {
                    customText1 = value;
                    IsDirty = true;
                }
            }
        }

        public string CustomText2 
        {
            get { return customText2; }
            set 
            { 
                if (customText2 != value)
                {
                    customText2 = value;
                    IsDirty = true;
                }
            }
        }

        public string CustomText3 
        {
            get { return customText3; }
            set 
            { 
                if (customText3 != value)
                {
                    customText3 = value;
                    IsDirty = true;
                }
            }
        }

        public string CustomText4 
        {
            get { return customText4; }
            set 
            { 
                if (customText4 != value)
                {
                    customText4 = value;
                    IsDirty = true;
                }
            }
        }

        public string CustomText5 
        {
            get { return customText5; }
            set 
            { 
                if (customText5 != value)
                {
                    customText5 = value;
                    IsDirty = true;
                }
            }
        }

        public string CustomText6 
        {
            get { return customText6; }
            set 
            { 
                if (customText6 != value)
                {
                    customText6 = value;
                    IsDirty = true;
                }
            }
        }

        public string CustomText7 
        {
            get { return customText7; }
            set 
            { 
                if (customText7 != value)
                {
                    customText7 = value;
                    IsDirty = true;
                }
            }
        }

        public string CustomText8 
        {
            get { return customText8; }
            set 
            { 
                if (customText8 != value)
                {
                    customText8 = value;
                    IsDirty = true;
                }
            }
        }

        public string CustomText9 
        {
            get { return customText9; }
            set 
            { 
                if (customText9 != value)
                {
                    customText9 = value;
                    IsDirty = true;
                }
            }
        }

        public string CustomText10 
        {
            get { return customText10; }
            set 
            { 
                if (customText10 != value)
                {
                    customText10 = value;
                    IsDirty = true;
                }
            }
        }

        public DateTime CustomDate1 
        {
            get { return customDate1; }
            set 
            { 
                // DateTime != compares ticks only and ignores Kind, so the same clock value tagged
                // Local or Utc counts as unchanged.
                if (customDate1 != value)
                {
                    customDate1 = value;
                    IsDirty = true;
                }
            }
        }

        public DateTime CustomDate2 
        {
            get { return customDate2; }
            set 
            { 
                if (customDate2 != value)
                {
                    customDate2 = value;
                    IsDirty = true;
                }
            }
        }

        public DateTime CustomDate3 
        {
            get { return customDate3; }
            set 
            { 
                if (customDate3 != value)
                {
                    customDate3 = value;
                    IsDirty = true;
                }
            }
        }

        public DateTime CustomDate4 
        {
            get { return customDate4; }
            set 
            { 
                if (customDate4 != value)
                {
                    customDate4 = value;
                    IsDirty = true;
                }
            }
        }

        public DateTime CustomDate5 
        {
            get { return customDate5; }
            set 
            { 
                if (customDate5 != value)
                {
                    customDate5 = value;
                    IsDirty = true;
                }
            }
        }

        public double CustomNumber1 
        {
            get { return customNumber1; }
            set 
            { 
                // double != is true for NaN against itself, so while this field holds NaN every
                // assignment of NaN marks the object dirty again; 0.0 and -0.0 compare equal and
                // are not a change.
                if (customNumber1 != value)
                {
                    customNumber1 = value;
                    IsDirty = true;
                }
            }
        }

        public double CustomNumber2 
        {
            get { return customNumber2; }
            set 
            { 
                if (customNumber2 != value)
                {
                    customNumber2 = value;
                    IsDirty = true;
                }
            }
        }

        public double CustomNumber3 
        {
            get { return customNumber3; }
            set 
            { 
                if (customNumber3 != value)
                {
                    customNumber3 = value;
                    IsDirty = true;
                }
            }
        }

        public double CustomNumber4 
        {
            get { return customNumber4; }
            set 
            { 
                if (customNumber4 != value)
                {
                    customNumber4 = value;
                    IsDirty = true;
                }
            }
        }

        public double CustomNumber5 
        {
            get { return customNumber5; }
            set 
            { 
                if (customNumber5 != value)
                {
                    customNumber5 = value;
                    IsDirty = true;
                }
            }
        }

        public bool CustomCheckBox1 
        {
            get { return customCheckBox1; }
            set 
            { 
                // A check box changes only on a real flip: setting true on a field that is already
                // true leaves IsDirty as it was.
                if (customCheckBox1 != value)
                {
                    customCheckBox1 = value;
                    IsDirty = true;
                }
            }
        }

        public bool CustomCheckBox2 
        {
            get { return customCheckBox2; }
            set 
            { 
                if (customCheckBox2 != value)
                {
                    customCheckBox2 = value;
                    IsDirty = true;
                }
            }
        }

        public bool CustomCheckBox3 
        {
            get { return customCheckBox3; }
            set 
            { 
                if (customCheckBox3 != value)
                {
                    customCheckBox3 = value;
                    IsDirty = true;
                }
            }
        }

        public bool CustomCheckBox4 
        {
            get { return customCheckBox4; }
            set 
            { 
                if (customCheckBox4 != value)
                {
                    customCheckBox4 = value;
                    IsDirty = true;
                }
            }
        }

        public bool CustomCheckBox5 
        {
            get { return customCheckBox5; }
            set
            {
                if (customCheckBox5 != value)
                {
                    customCheckBox5 = value;
                    IsDirty = true;
                }
            }
        }

        public DateTime DateCreated 
        {
            get { return dateCreated; }
            set 
            { 
                // Goes through the same change test, so giving a stored creation time to an object
                // built with DateTime.Now marks it dirty.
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
                // Nothing in this class updates lastUpdated when another property changes; it
                // moves only when assigned here or passed to a constructor.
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
                // Arrays compare by reference here, so a new array with identical bytes marks the
                // object dirty, while changing bytes inside the held array does not.
                if (dBRowVersion != value)
                {
                    dBRowVersion = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Overrides only the getter and returns the base flag unchanged; the IsDirty assignments
        /// in this class therefore go to the setter inherited from BaseEntity.
        /// </summary>
        public override bool IsDirty
        {
            get
            {
                return base.IsDirty ;
            }
        }
        #endregion

        public override string ToString()
        {
            // Whatever the field values, the result is an empty string.
            string returnValue = string.Empty;
            return returnValue;
        }
       
    }
}
