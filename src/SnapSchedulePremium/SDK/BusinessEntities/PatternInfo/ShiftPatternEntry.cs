/*
 * Carries the owning pattern's ID, two day-position numbers and a Shift, and tracks whether any of
 * them has changed. Setters mark the object dirty only on a real change, and the IsDirty getter
 * also reports the nested Shift's flag. Constructors set every field, call SetDefaults and clear
 * the flag. Clone keeps the ID and clones the Shift, while CopyNew sets the ID to 0. Both copy
 * methods clear the flag last, because their setter calls mark it.
 */
using System;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.PatternInfo
{
    // Represents a shift on a given day within a given shift pattern. 
    public class ShiftPatternEntry : BaseEntity
    {
        #region Private Fields
        private int id;
        /// <summary>
        /// Links the entry to its pattern by ID only; no pattern object is held.
        /// </summary>
        private int shiftPatternID;
        private int patternNumber;
        /// <summary>
        /// No range check is made in this class; any integer is accepted.
        /// </summary>
        private int dayNumber;
        private Shift shift;
        private DateTime dateCreated = DateTime.Now;
        private DateTime lastUpdated = DateTime.Now;
        private byte[] dBRowVersion;
        #endregion

        #region Constructors
        /// <summary>
        /// Starts with a new Shift so that IsDirty, Clone and ToString have an object to use.
        /// </summary>
        public ShiftPatternEntry()
        {
            this.id = 0;
            this.shiftPatternID = 0;
            this.patternNumber = 0;
            this.dayNumber = 0;
            this.shift = new Shift();
            this.dateCreated = DateTime.Now;
            this.lastUpdated = DateTime.Now;
            this.dBRowVersion = null;

            SetDefaults();
            this.IsDirty = false;
        }

        /// <summary>
        /// Keeps the given Shift by reference, and IsDirty then reports that instance's flag.
        /// </summary>
        public ShiftPatternEntry(Shift shift)
        {
            this.id = 0;
            this.shiftPatternID = 0;
            this.patternNumber = 0;
            this.dayNumber = 0;
            this.shift = shift;
            this.dateCreated = DateTime.Now;
            this.lastUpdated = DateTime.Now;
            this.dBRowVersion = null;

            SetDefaults();
            this.IsDirty = false;
        }

        /// <summary>
        /// Writes the ID field directly, so no change is recorded.
        /// </summary>
        public ShiftPatternEntry(int id) : this()
        {
            this.id = id;

            this.IsDirty = false;
        }

        /// <summary>
        /// The new Shift created by the chained constructor is replaced by the given one. All
        /// values go straight to fields, so the dirty flag is not set.
        /// </summary>
        public ShiftPatternEntry(
            int id,
            int shiftPatternID,
            int patternNumber,
            int dayNumber,
            Shift shift,
            DateTime dateCreated,
            DateTime lastUpdated,
            byte[] dBRowVersion) : this()
        {
            this.id = id;
            this.shiftPatternID = shiftPatternID;
            this.patternNumber = patternNumber;
            this.dayNumber = dayNumber;
            this.shift = shift;
            this.dateCreated = dateCreated;
            this.lastUpdated = lastUpdated;
            this.dBRowVersion = dBRowVersion;

            this.IsDirty = false;
        }
        #endregion

        #region Public Members
        #region Clone and Copy methods
        /// <summary>
        /// Returns a copy with the same ID. The Shift is cloned, so edits to one entry's shift do
        /// not reach the other, but DBRowVersion still refers to the same array.
        /// </summary>
        public ShiftPatternEntry Clone()
        {
            // The current shift only seeds the constructor and is replaced by a clone below.
            ShiftPatternEntry obj = new ShiftPatternEntry(this.shift);
            obj.ID = this.id;
            obj.ShiftPatternID = this.shiftPatternID;
            obj.PatternNumber = this.patternNumber;
            obj.DayNumber = this.dayNumber;
            obj.Shift = this.shift.Clone();
            obj.DateCreated = this.dateCreated;
            obj.LastUpdated = this.lastUpdated;
            obj.DBRowVersion = this.dBRowVersion;
            obj.IsDirty = false;

            return obj;
        }

        /// <summary>
        /// Works like Clone except that the ID becomes 0. ShiftPatternID, the day numbers, the
        /// timestamps and the row version carry over unchanged.
        /// </summary>
        public ShiftPatternEntry CopyNew()
        {
            ShiftPatternEntry obj = new ShiftPatternEntry(this.shift);
            obj.ID = 0;
            obj.ShiftPatternID = this.shiftPatternID;
            obj.PatternNumber = this.patternNumber;
            obj.DayNumber = this.dayNumber;
            obj.Shift = this.shift.Clone();
            obj.DateCreated = this.dateCreated;
            obj.LastUpdated = this.lastUpdated;
            obj.DBRowVersion = this.dBRowVersion;
            obj.IsDirty = false;

            return obj;
        }
        #endregion

        #region Properties with backing store
        public int ID
        {
            get { return this.id; }
            set
            {
                // Writing the value already held is not a change, so the dirty flag stays as it
                // was.
                if (this.id != value)
                {
                    this.id = value;
                    this.IsDirty = true;
                }
            }
        }

        public int ShiftPatternID
        {
            get { return this.shiftPatternID; }
            set
            {
                if (this.shiftPatternID != value)
                {
                    this.shiftPatternID = value;
                    this.IsDirty = true;
                }
            }
        }

        public int PatternNumber
        {
            get { return this.patternNumber; }
            set
            {
                if (this.patternNumber != value)
                {
                    this.patternNumber = value;
                    this.IsDirty = true;
                }
            }
        }

        public int DayNumber
        {
            get { return this.dayNumber; }
            set
            {
                if (this.dayNumber != value)
                {
                    this.dayNumber = value;
                    this.IsDirty = true;
                }
            }
        }

        public Shift Shift
        {
            get { return this.shift; }
            set
            {
                // Compared by reference, so assigning a different Shift with equal contents still
                // marks the entry dirty.
                if (!ReferenceEquals(this.shift, value))
                {
                    this.shift = value;
                    this.IsDirty = true;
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
                    this.IsDirty = true;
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
                    this.IsDirty = true;
                }
            }
        }

        public byte[] DBRowVersion
        {
            get { return this.dBRowVersion; }
            set
            {
                if (!ReferenceEquals(this.dBRowVersion, value))
                {
                    this.dBRowVersion = value;
                    this.IsDirty = true;
                }
            }
        }
        #endregion

        #region Other Stuff
        /// <summary>
        /// Only the getter is overridden, so setting IsDirty to false clears the entry's own flag.
        /// A dirty Shift still makes this getter return true.
        /// </summary>
        public override bool IsDirty
        {
            get
            {
                bool dirty = base.IsDirty;
                dirty = dirty || ((this.shift != null) && this.shift.IsDirty);
                return dirty;
            }
        }

        /// <summary>
        /// Uses the Shift's own string form; a null shift gives an empty string.
        /// </summary>
        public override string ToString()
        {
            string result = string.Empty;
            result += string.Format("{0}", this.shift);
            return result;
        }
        #endregion
        #endregion
    }
}
