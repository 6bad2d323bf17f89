/*
 * Represents a schedulable shift as a change-tracked entity. Each property setter stores a new
 * value and raises the base dirty flag only when that value differs, and the IsDirty override also
 * reports dirtiness of the four nested objects: location, category, contact info and custom info.
 * Constructors fill every field and then clear the entity's own flag, so a newly built or loaded
 * instance starts clean. Clone keeps the ID and clones the nested objects, while CopyNew resets
 * the ID to 0. Derived members compute end time, paid minutes, colors and weekday applicability
 * from the stored fields.
 */
using System;
using System.Drawing;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.BusinessInfo;
using TORSATRA.Framework.SDK;
namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo
{
    /// <summary>
    /// Dirty state lives in BaseEntity.IsDirty; every mutation that should count as a change must
    /// go through a property setter, because writing a field directly leaves the flag untouched.
    /// </summary>
    public class Shift : BaseEntity
    {
        private int id = 0;
        private string code = string.Empty;
        private string description = string.Empty;
        private Location location = null;
        private Definition shiftCategory = null;
        /// <summary>
        /// Offset from midnight at which the shift begins; EndTime adds the duration to it.
        /// </summary>
        private TimeSpan startTime = TimeSpan.Zero;
        /// <summary>
        /// Length of the shift in minutes, the unit EndTime uses when it builds a TimeSpan from it.
        /// </summary>
        private int duration = 0;
        /// <summary>
        /// Bit mask indexed by DayOfWeek value (Sunday is 0, Saturday is 6). 255 sets bits 0
        /// through 7, which covers all seven weekday bits.
        /// </summary>
        private int applicableDayMask = 255; // default all days allowed
        private DateTime applicableStartDate = DateTime.Today;
        private DateTime applicableEndDate = DateTime.Today;
        /// <summary>
        /// Same minute unit as duration, since PaidDuration subtracts the two directly.
        /// </summary>
        private int unpaidDuration = 0;
        private string shortcutKey = string.Empty;
        /// <summary>
        /// Packed 32-bit ARGB value read and written through ForegroundColor; BackgroundColorValue
        /// works the same way.
        /// </summary>
        private int foregroundColorValue = 0;
        private int backgroundColorValue = 0;
        private string notes = string.Empty;
        private int associationDateOffset = 0;
        private bool isActive = true;
        private string iPAddresses = string.Empty;
        private double geoFenceLatitude = 0.0;
        private double geoFenceLongitude = 0.0;
        private double geoFenceRadius = 0.0;
        private ContactInfo contactInfo = null;
        private CustomInfo customInfo = null;
        private DateTime dateCreated = DateTime.Now;
        private DateTime lastUpdated = DateTime.Now;
        /// <summary>
        /// Opaque version bytes held only as a reference; this class never reads their contents.
        /// </summary>
        private byte[] dBRowVersion=null;

        /// <summary>
        /// Builds a standalone shift that owns fresh nested objects, so none of its children are
        /// shared with another instance.
        /// </summary>
        public Shift()
        {
            this.id = 0;
            this.code = string.Empty;
            this.description = string.Empty;
            this.location = new Location();
            this.shiftCategory = new Definition();
            this.startTime = TimeSpan.Zero;
            this.duration = 0;
            this.applicableDayMask = 255;
            this.applicableStartDate = DateTime.Today;
            this.applicableEndDate = DateTime.Today;
            this.unpaidDuration = 0;
            this.shortcutKey = string.Empty;
            this.foregroundColorValue = 0;
            this.backgroundColorValue = 0;
            this.notes = string.Empty;
            this.associationDateOffset = 0;
            this.isActive = true;
            this.iPAddresses = string.Empty;
            this.geoFenceLatitude = 0.0;
            this.geoFenceLongitude = 0.0;
            this.geoFenceRadius = 0.0;
            this.contactInfo = new ContactInfo();
            this.customInfo = new CustomInfo();
            this.dateCreated = DateTime.Now;
            this.lastUpdated = DateTime.Now;
            this.dBRowVersion = null;

            // SetDefaults runs after every field is assigned, so it sees a fully initialized
            // object. The reset below then makes the new instance start clean, even if SetDefaults
            // went through setters.
            SetDefaults();
            // Only the entity's own flag is cleared; the IsDirty getter still reports true if any
            // nested object considers itself dirty.
            base.IsDirty = false;
        }

        /// <summary>
        /// Stores the supplied nested objects by reference without copying, so later edits through
        /// either holder affect both. Null arguments are accepted here, but Clone and CopyNew will
        /// then throw when they call methods on those members.
        /// </summary>
        public Shift(Location location, Definition shiftCategory, ContactInfo contactInfo, CustomInfo customInfo)
        {
            this.id = 0;
            this.code = string.Empty;
            this.description = string.Empty;
            this.location = location;
            this.shiftCategory = shiftCategory;
            this.startTime = TimeSpan.Zero;
            this.duration = 0;
            this.applicableDayMask = 255;
            this.applicableStartDate = DateTime.Today;
            this.applicableEndDate = DateTime.Today;
            this.unpaidDuration = 0;
            this.shortcutKey = string.Empty;
            this.foregroundColorValue = 0;
            this.backgroundColorValue = 0;
            this.notes = string.Empty;
            this.associationDateOffset = 0;
            this.isActive = true;
            this.iPAddresses = string.Empty;
            this.geoFenceLatitude = 0.0;
            this.geoFenceLongitude = 0.0;
            this.geoFenceRadius = 0.0;
            this.contactInfo = contactInfo;
            this.customInfo = customInfo;
            this.dateCreated = DateTime.Now;
            this.lastUpdated = DateTime.Now;
            this.dBRowVersion = null;

            SetDefaults();
            base.IsDirty = false;
        }
        
        /// <summary>
        /// Chains to the parameterless constructor for defaults and fresh children, then writes the
        /// ID straight to the field so no change is recorded.
        /// </summary>
        public Shift(int id):this()
        {
            this.id = id;
            // Repeated after the ID assignment so the instance still starts clean once this() has
            // run.
            base.IsDirty = false;
        }

        /// <summary>
        /// Used to materialize a fully known shift, for example from stored data. It chains to
        /// this() first, so SetDefaults runs and default children are created, and then every
        /// field, including the nested objects, is overwritten with the arguments.
        /// </summary>
        public Shift(int id, string code, string description, Location location, Definition shiftCategory, TimeSpan startTime,
                     int duration, int applicableDayMask, DateTime applicableStartDate, 
                     DateTime applicableEndDate, int unpaidDuration, string shortcutKey, int foregroundColorValue, 
                     int backgroundColorValue, string notes, int associationDateOffset, bool isActive, string iPAddresses, double geoFenceLatitude, double geoFenceLongitude, double geoFenceRadius, ContactInfo contactInfo, CustomInfo customInfo, 
                     DateTime dateCreated, DateTime lastUpdated, byte[] dBRowVersion)
            : this()
        {
            this.id = id;
            this.code = code;
            this.description = description;
            this.location = location;
            this.shiftCategory = shiftCategory;
            this.startTime = startTime;
            this.duration = duration;
            this.applicableDayMask = applicableDayMask;
            this.applicableStartDate = applicableStartDate;
            this.applicableEndDate = applicableEndDate;
            this.unpaidDuration = unpaidDuration;
            this.shortcutKey = shortcutKey;
            this.foregroundColorValue = foregroundColorValue;
            this.backgroundColorValue = backgroundColorValue;
            this.notes = notes;
            this.associationDateOffset = associationDateOffset;
            this.isActive = isActive;
            this.iPAddresses = iPAddresses;
            this.geoFenceLatitude = geoFenceLatitude;
            this.geoFenceLongitude = geoFenceLongitude;
            this.geoFenceRadius = geoFenceRadius;
            this.contactInfo = contactInfo;
            this.customInfo = customInfo;
            this.dateCreated = dateCreated;
            this.lastUpdated = lastUpdated;
            this.dBRowVersion = dBRowVersion;

            // The field assignments above bypass the setters, so this reset only matters for
            // anything SetDefaults flagged during this().
            base.IsDirty = false;
        }

        /// <summary>
        /// Produces an independent copy with the same ID. Location, ShiftCategory, ContactInfo and
        /// CustomInfo must be non-null, because each one's Clone is called without a check.
        /// </summary>
        public Shift Clone()
        {
            // The constructor receives this instance's own children only temporarily; the setters
            // below replace each of them with a cloned copy.
            Shift entity = new Shift(this.location, this.shiftCategory, this.contactInfo, this.customInfo);
            entity.ID = this.ID;
            entity.Code = this.Code;
            entity.Description = this.Description;
            // The clone is a different reference, so the setter's reference comparison marks the
            // copy dirty; the reset at the end of the method clears that again.
            entity.Location = this.Location.Clone();
            entity.ShiftCategory = this.ShiftCategory.Clone();
            
            entity.StartTime = this.StartTime;
            entity.Duration = this.Duration;
            entity.ApplicableDayMask = this.ApplicableDayMask;
            entity.ApplicableStartDate = this.ApplicableStartDate;
            entity.ApplicableEndDate = this.ApplicableEndDate;
            entity.UnpaidDuration = this.UnpaidDuration;
            entity.ShortcutKey = this.ShortcutKey;
            entity.ForegroundColorValue = this.ForegroundColorValue;
            entity.BackgroundColorValue = this.BackgroundColorValue;
            entity.Notes = this.Notes;
            entity.AssociationDateOffset = this.AssociationDateOffset;
            entity.IsActive = this.IsActive;
            entity.IPAddresses = this.IPAddresses;
            entity.GeoFenceLatitude = this.GeoFenceLatitude;
            entity.GeoFenceLongitude = this.GeoFenceLongitude;
            entity.GeoFenceRadius = this.GeoFenceRadius;
            entity.ContactInfo = this.ContactInfo.Clone();
            entity.CustomInfo = this.CustomInfo.Clone();
            entity.DateCreated = this.DateCreated;
            entity.LastUpdated = this.LastUpdated;
            // Arrays are reference types, so the copy shares the same row-version array rather
            // than holding its own bytes.
            entity.DBRowVersion = this.DBRowVersion;

            // Clears only the copy's own flag; whether the copy reports clean overall still
            // depends on what the nested Clone calls return.
            entity.IsDirty = false;

            return entity;
        }

        /// <summary>
        /// Like Clone, but the result is meant to be stored as a new record: the ID becomes 0, and
        /// contact and custom info come from their CopyNew rather than Clone.
        /// </summary>
        public Shift CopyNew()
        {
            Shift entity = new Shift(this.location, this.shiftCategory, this.contactInfo, this.customInfo);
            entity.ID = 0;
            entity.Code = this.Code;
            entity.Description = this.Description;
            // Location and category are still cloned here, not CopyNew'd, so they keep their own
            // identities.
            entity.Location = this.Location.Clone();
            entity.ShiftCategory = this.ShiftCategory.Clone();

            entity.StartTime = this.StartTime;
            entity.Duration = this.Duration;
            entity.ApplicableDayMask = this.ApplicableDayMask;
            entity.ApplicableStartDate = this.ApplicableStartDate;
            entity.ApplicableEndDate = this.ApplicableEndDate;
            entity.UnpaidDuration = this.UnpaidDuration;
            entity.ShortcutKey = this.ShortcutKey;
            entity.ForegroundColorValue = this.ForegroundColorValue;
            entity.BackgroundColorValue = this.BackgroundColorValue;
            entity.Notes = this.Notes;
            entity.AssociationDateOffset = this.AssociationDateOffset;
            entity.IsActive = this.IsActive;
            entity.IPAddresses = this.IPAddresses;
            entity.GeoFenceLatitude = this.GeoFenceLatitude;
            entity.GeoFenceLongitude = this.GeoFenceLongitude;
            entity.GeoFenceRadius = this.GeoFenceRadius;
            entity.ContactInfo = this.ContactInfo.CopyNew();
            entity.CustomInfo = this.CustomInfo.CopyNew();
            // DateCreated, LastUpdated and DBRowVersion carry over unchanged from the source
            // shift.
            entity.DateCreated = this.DateCreated;
            entity.LastUpdated = this.LastUpdated;
            entity.DBRowVersion = this.DBRowVersion;

            entity.IsDirty = false;

            return entity;
        }

        #region properties


        /// <summary>
        /// Every property below follows the same pattern: assigning an equal value is a no-op that
        /// leaves the dirty flag as it was.
        /// </summary>
        public int ID
        {
            get { return this.id; }
            set
            {
                if (this.id != value)
                {
                    this.id = value;
                    base.IsDirty = true;
                }
            }
        }


        public string Code
        {
            get { return this.code; }
            set
            {
                // String comparison with != is by value, so assigning a different string instance
                // with the same text does not mark the entity dirty.
                if (this.code != value)
                {
                    this.code = value;
                    base.IsDirty = true;
                }
            }
        }


        public string Description
        {
            get { return this.description; }
            set
            {
                if (this.description != value)
                {
                    this.description = value;
                    base.IsDirty = true;
                }
            }
        }


        /// <summary>
        /// The (object) casts force a reference comparison, so assigning an equal but distinct
        /// Location marks the entity dirty, while changes made inside the current Location are
        /// picked up only by the IsDirty getter.
        /// </summary>
        public Location Location
        {
            get { return this.location; }
            set
            {
                if ((object)this.location != (object)value)
                {
                    this.location = value;
                    base.IsDirty = true;
                }
            }
        }


        public Definition ShiftCategory
        {
            get { return this.shiftCategory; }
            set
            {
                if ((object)this.shiftCategory != (object)value)
                {
                    this.shiftCategory = value;
                    base.IsDirty = true;
                }
            }
        }


        public TimeSpan StartTime
        {
            get { return this.startTime; }
            set
            {
                if (this.startTime != value)
                {
                    this.startTime = value;
                    base.IsDirty = true;
                }
            }
        }


        public int Duration
        {
            get { return this.duration; }
            set
            {
                if (this.duration != value)
                {
                    this.duration = value;
                    base.IsDirty = true;
                }
            }
        }


        public int ApplicableDayMask
        {
            get { return this.applicableDayMask; }
            set
            {
                if (this.applicableDayMask != value)
                {
                    this.applicableDayMask = value;
                    base.IsDirty = true;
                }
            }
        }


        public DateTime ApplicableStartDate
        {
            get { return this.applicableStartDate; }
            set
            {
                if (this.applicableStartDate != value)
                {
                    this.applicableStartDate = value;
                    base.IsDirty = true;
                }
            }
        }


        public DateTime ApplicableEndDate
        {
            get { return this.applicableEndDate; }
            set
            {
                if (this.applicableEndDate != value)
                {
                    this.applicableEndDate = value;
                    base.IsDirty = true;
                }
            }
        }


        public int UnpaidDuration
        {
            get { return this.unpaidDuration; }
            set
            {
                if (this.unpaidDuration != value)
                {
                    this.unpaidDuration = value;
                    base.IsDirty = true;
                }
            }
        }


        public string ShortcutKey
        {
            get { return this.shortcutKey; }
            set
            {
                if (this.shortcutKey != value)
                {
                    this.shortcutKey = value;
                    base.IsDirty = true;
                }
            }
        }


        public int ForegroundColorValue
        {
            get { return this.foregroundColorValue; }
            set
            {
                if (this.foregroundColorValue != value)
                {
                    this.foregroundColorValue = value;
                    base.IsDirty = true;
                }
            }
        }


        public int BackgroundColorValue
        {
            get { return this.backgroundColorValue; }
            set
            {
                if (this.backgroundColorValue != value)
                {
                    this.backgroundColorValue = value;
                    base.IsDirty = true;
                }
            }
        }


        public string Notes
        {
            get { return this.notes; }
            set
            {
                if (this.notes != value)
                {
                    this.notes = value;
                    base.IsDirty = true;
                }
            }
        }


        public int AssociationDateOffset
        {
            get { return this.associationDateOffset; }
            set
            {
                if (this.associationDateOffset != value)
                {
                    this.associationDateOffset = value;
                    base.IsDirty = true;
                }
            }
        }


        public bool IsActive
        {
            get { return this.isActive; }
            set
            {
                if (this.isActive != value)
                {
                    this.isActive = value;
                    base.IsDirty = true;
                }
            }
        }


        public string IPAddresses
        {
            get { return this.iPAddresses; }
            set
            {
                if (this.iPAddresses != value)
                {
                    this.iPAddresses = value;
                    base.IsDirty = true;
                }
            }
        }


        public double GeoFenceLatitude
        {
            get { return this.geoFenceLatitude; }
            set
            {
                if (this.geoFenceLatitude != value)
                {
                    this.geoFenceLatitude = value;
                    base.IsDirty = true;
                }
            }
        }


        public double GeoFenceLongitude
        {
            get { return this.geoFenceLongitude; }
            set
            {
                if (this.geoFenceLongitude != value)
                {
                    this.geoFenceLongitude = value;
                    base.IsDirty = true;
                }
            }
        }


        public double GeoFenceRadius
        {
            get { return this.geoFenceRadius; }
            set
            {
                if (this.geoFenceRadius != value)
                {
                    this.geoFenceRadius = value;
                    base.IsDirty = true;
                }
            }
        }


        public ContactInfo ContactInfo
        {
            get { return this.contactInfo; }
            set
            {
                if ((object)this.contactInfo != (object)value)
                {
                    this.contactInfo = value;
                    base.IsDirty = true;
                }
            }
        }


        public CustomInfo CustomInfo
        {
            get { return this.customInfo; }
            set
            {
                if ((object)this.customInfo != (object)value)
                {
                    this.customInfo = value;
                    base.IsDirty = true;
                }
            }
        }


        public DateTime DateCreated
        {
            get { return this.dateCreated; }
            set
            {
                if (this.dateCreated != value)
                {
                    this.dateCreated = value;
                    base.IsDirty = true;
                }
            }
        }


        public DateTime LastUpdated
        {
            get { return this.lastUpdated; }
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
                return this.dBRowVersion;
            }
            set
            {
                // Compares array references, not contents; a new array holding identical bytes
                // still counts as a change.
                if (this.dBRowVersion != value)
                {
                    this.dBRowVersion = value;
                    base.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Only the getter is overridden; assignments such as entity.IsDirty = false in Clone still
        /// reach the base setter. The result is true if the own flag is set or any non-null child
        /// reports dirty, and a null child counts as clean.
        /// </summary>
        public override bool IsDirty
        {
            get
            {
                bool dirty = base.IsDirty;
                dirty = dirty || ((this.location != null) && (this.location.IsDirty));
                dirty = dirty || ((this.shiftCategory != null) && (this.shiftCategory.IsDirty));
                dirty = dirty || ((this.contactInfo != null) && (this.contactInfo.IsDirty));
                dirty = dirty || ((this.customInfo != null) && (this.customInfo.IsDirty));
                return dirty;
            }
        }

        #endregion properties

        /// <summary>
        /// Returns just the description; a null description formats as an empty string instead of
        /// throwing.
        /// </summary>
        public override string ToString()
        {
            string txt = string.Empty;
            txt += String.Format("{0}", this.description);
            return txt;
        }

        /// <summary>
        /// Adds the duration as minutes without wrapping at midnight. For example, a start of 22:00
        /// with a duration of 480 gives 1.06:00:00, meaning one day and six hours.
        /// </summary>
        public TimeSpan EndTime
        {
            get { return this.startTime.Add(new TimeSpan(0, this.duration, 0)); }
        }

        /// <summary>
        /// Plain subtraction with no clamping. For example, 480 total minutes with 30 unpaid gives
        /// 450, and 30 minutes with 45 unpaid gives -15.
        /// </summary>
        public int PaidDuration
        {
            get
            {
                return this.duration - this.unpaidDuration;
            }
        }

        /// <summary>
        /// Converts the stored int through Color's ARGB form. The default value 0 therefore yields
        /// a color with alpha 0, and a named color assigned here comes back as an unnamed ARGB
        /// color.
        /// </summary>
        public Color BackgroundColor
        {
            get { return Color.FromArgb(this.backgroundColorValue); }
            // Goes through BackgroundColorValue so the change check and dirty flag apply.
            set { this.BackgroundColorValue = value.ToArgb(); }
        }

        public Color ForegroundColor
        {
            get { return Color.FromArgb(this.foregroundColorValue); }
            set { this.ForegroundColorValue = value.ToArgb(); }
        }

        /// <summary>
        /// Uses the day's numeric DayOfWeek value as the bit position. For example, a mask of 10
        /// (binary 1010) has bits 1 and 3 set, so Monday and Wednesday test true and other days
        /// false.
        /// </summary>
        public bool IsApplicableDay(DayOfWeek dayOfWeek)
        {
            return MathUtility.TestBit(this.applicableDayMask, (int)dayOfWeek);
        }

        public void SetApplicableDay(DayOfWeek dayOfWeek, bool value)
        {
            // Works on a local copy because a property cannot be passed by ref to SetBit or
            // ClearBit.
            int mask = this.applicableDayMask;
            if (value)
            {
                MathUtility.SetBit(ref mask, (int)dayOfWeek);
            }
            else
            {
                MathUtility.ClearBit(ref mask, (int)dayOfWeek);
            }
            // Writing back through the property means that setting a bit already set, or clearing
            // one already clear, leaves the mask equal and does not mark the shift dirty.
            this.ApplicableDayMask = mask;
        }


    }
}
