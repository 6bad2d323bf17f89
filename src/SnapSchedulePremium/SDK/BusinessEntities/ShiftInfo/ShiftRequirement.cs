/*
 * Holds one staffing requirement for a shift on a date: the shift, position, skill and assignment
 * reason it refers to, a required count, notes, audit timestamps and a row-version byte array.
 * Each setter marks the entity dirty only when the stored value actually changes, and IsDirty also
 * reports dirty when any of the four referenced objects reports dirty. All constructors, Clone and
 * CopyNew clear the base flag at the end. Clone keeps the ID, and CopyNew sets it to 0.
 */
namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo {
    #region Using Directives
using System;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;

#endregion // Using Directives

    /// <summary>
    /// Summary description for ShiftRequirement.
    /// </summary>
    public class ShiftRequirement : BaseEntity {
        #region Private data for properties

        /// <summary>
        /// 0 is the value set by the default and Add constructors and by CopyNew.
        /// </summary>
        private int id;
        private Shift shift;
        private Definition position;
        private Definition skill;
        private Definition assignmentReason;
        /// <summary>
        /// These initializers run first, and then every constructor assigns the same values again
        /// before any custom values are set.
        /// </summary>
        private DateTime date = DateTime.Today;
        private double requiredCount;
        private string notes = string.Empty;
        private DateTime dateCreated = DateTime.Now;
        private DateTime lastUpdated = DateTime.Now;
        /// <summary>
        /// Null until a constructor or setter supplies an array; the setter compares it by
        /// reference, not by contents.
        /// </summary>
        private byte[] dBRowVersion;

        #endregion // Private data for properties

        #region Constructors and Clone

        // default constructor
        public ShiftRequirement() {
            this.id = 0;
            // The default constructor builds empty member objects, so after it the four references
            // are not null and Clone, CopyNew and IsDirty can use them.
            this.shift = new Shift();
            this.position = new Definition();
            this.skill = new Definition();
            this.assignmentReason = new Definition();
            this.date = DateTime.Today;
            this.requiredCount = 0;
            this.notes = string.Empty;
            this.dateCreated = DateTime.Now;
            this.lastUpdated = DateTime.Now;
            this.dBRowVersion = null;
            // SetDefaults runs after all fields are set, and the flag is cleared right after it,
            // so values it assigns through setters do not leave the object dirty.
            this.SetDefaults();
            // This clears only the base flag. The IsDirty getter still returns true if any of the
            // four member objects reports dirty.
            this.IsDirty = false;
        }

        // constructor - Add
        public ShiftRequirement(Shift shift, Definition position, Definition skill, Definition assignmentReason) {
            this.id = 0;
            // The caller's objects are stored as they are, with no copy, so later changes made
            // through those objects show up here. Null is accepted, and the IsDirty getter
            // tolerates it.
            this.shift = shift;
            this.position = position;
            this.skill = skill;
            this.assignmentReason = assignmentReason;
            this.date = DateTime.Today;
            this.requiredCount = 0;
            this.notes = string.Empty;
            this.dateCreated = DateTime.Now;
            this.lastUpdated = DateTime.Now;
            this.dBRowVersion = null;
            this.SetDefaults();
            this.IsDirty = false;
        }

        // constructor - Update
        public ShiftRequirement(int id) : 
                this() {
            // Writing the field directly skips the ID setter. The chained default constructor has
            // already built empty members and run SetDefaults.
            this.id = id;
            this.IsDirty = false;
        }

        // constructor - all properties
        public ShiftRequirement(int id, Shift shift, Definition position, Definition skill, Definition assignmentReason, System.DateTime date, double requiredCount, string notes, System.DateTime dateCreated, System.DateTime lastUpdated, 
                byte[] dBRowVersion) : 
                this() {
            // Chaining to this() first builds throwaway member objects and runs SetDefaults, and
            // then every field is overwritten with the arguments.
            this.id = id;
            this.shift = shift;
            this.position = position;
            this.skill = skill;
            this.assignmentReason = assignmentReason;
            this.date = date;
            this.requiredCount = requiredCount;
            this.notes = notes;
            this.dateCreated = dateCreated;
            this.lastUpdated = lastUpdated;
            this.dBRowVersion = dBRowVersion;
            this.IsDirty = false;
        }

        public ShiftRequirement Clone() {
            ShiftRequirement cloneOfShiftRequirement = new ShiftRequirement(this.shift, this.position, this.skill, this.assignmentReason);

            cloneOfShiftRequirement.ID = this.id;
            cloneOfShiftRequirement.Shift = this.shift.Clone();
            cloneOfShiftRequirement.Position = this.position.Clone();
            cloneOfShiftRequirement.Skill = this.skill.Clone();
            cloneOfShiftRequirement.AssignmentReason = this.assignmentReason.Clone();
            cloneOfShiftRequirement.Date = this.date;
            cloneOfShiftRequirement.RequiredCount = this.requiredCount;
            cloneOfShiftRequirement.Notes = this.notes;
            cloneOfShiftRequirement.DateCreated = this.dateCreated;
            cloneOfShiftRequirement.LastUpdated = this.lastUpdated;
            // The byte array is shared with the source object, not copied, unlike the four member
            // objects.
            cloneOfShiftRequirement.DBRowVersion = this.dBRowVersion;
            cloneOfShiftRequirement.IsDirty = false;

            return cloneOfShiftRequirement;
        }

        public ShiftRequirement CopyNew() {
            ShiftRequirement newShiftRequirement = new ShiftRequirement(this.shift, this.position, this.skill, this.assignmentReason);

            // Only the ID is reset. DateCreated, LastUpdated and DBRowVersion are carried over
            // from the source as they are.
            newShiftRequirement.ID = 0;
            newShiftRequirement.Shift = this.shift.Clone();
            newShiftRequirement.Position = this.position.Clone();
            newShiftRequirement.Skill = this.skill.Clone();
            newShiftRequirement.AssignmentReason = this.assignmentReason.Clone();
            newShiftRequirement.Date = this.date;
            newShiftRequirement.RequiredCount = this.requiredCount;
            newShiftRequirement.Notes = this.notes;
            newShiftRequirement.DateCreated = this.dateCreated;
            newShiftRequirement.LastUpdated = this.lastUpdated;
            newShiftRequirement.DBRowVersion = this.dBRowVersion;
            newShiftRequirement.IsDirty = false;

            return newShiftRequirement;
        }

        #endregion // Constructors and Clone

        #region Public Properties

        public int ID {
            get {
                return this.id;
            }
            set {
                // Value comparison, so setting the same ID again leaves the flag unchanged.
                if ((this.id != value)) {
                    this.id = value;
                    this.IsDirty = true;
                }
            }
        }

        public Shift Shift {
            get {
                return this.shift;
            }
            set {
                // Reference comparison: a different object with equal contents still marks the
                // entity dirty, while changes made inside the same object are seen only through
                // the IsDirty getter below.
                if (!object.ReferenceEquals(this.shift, value)) {
                    this.shift = value;
                    this.IsDirty = true;
                }
            }
        }

        public Definition Position {
            get {
                return this.position;
            }
            set {
                if (!object.ReferenceEquals(this.position, value)) {
                    this.position = value;
                    this.IsDirty = true;
                }
            }
        }

        public Definition Skill {
            get {
                return this.skill;
            }
            set {
                if (!object.ReferenceEquals(this.skill, value)) {
                    this.skill = value;
                    this.IsDirty = true;
                }
            }
        }

        public Definition AssignmentReason {
            get {
                return this.assignmentReason;
            }
            set {
                if (!object.ReferenceEquals(this.assignmentReason, value)) {
                    this.assignmentReason = value;
                    this.IsDirty = true;
                }
            }
        }

        public DateTime Date {
            get {
                return this.date;
            }
            set {
                if ((this.date != value)) {
                    this.date = value;
                    this.IsDirty = true;
                }
            }
        }

        public double RequiredCount {
            get {
                return this.requiredCount;
            }
            set {
                if ((this.requiredCount != value)) {
                    this.requiredCount = value;
                    this.IsDirty = true;
                }
            }
        }

        public string Notes {
            get {
                return this.notes;
            }
            set {
                // String inequality compares contents, so assigning an equal string leaves the
                // flag unchanged.
                if ((this.notes != value)) {
                    this.notes = value;
                    this.IsDirty = true;
                }
            }
        }

        public DateTime DateCreated {
            get {
                return this.dateCreated;
            }
            set {
                if ((this.dateCreated != value)) {
                    this.dateCreated = value;
                    this.IsDirty = true;
                }
            }
        }

        public DateTime LastUpdated {
            get {
                return this.lastUpdated;
            }
            set {
                if ((this.lastUpdated != value)) {
                    this.lastUpdated = value;
                    this.IsDirty = true;
                }
            }
        }

        public byte[] DBRowVersion {
            get {
                return this.dBRowVersion;
            }
            set {
                // Array inequality compares references, so a new array with the same bytes still
                // marks the entity dirty.
                if ((this.dBRowVersion != value)) {
                    this.dBRowVersion = value;
                    this.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// ClassIsDirty
        /// </summary>
        public override bool IsDirty {
            get {
                // For example, if the base flag is false and only skill reports dirty, the result
                // is true. Null members count as clean.
                bool classIsDirty = base.IsDirty;
                // evaluate reference types
                classIsDirty |= ((this.shift != null) 
                            && this.shift.IsDirty);
                classIsDirty |= ((this.position != null) 
                            && this.position.IsDirty);
                classIsDirty |= ((this.skill != null) 
                            && this.skill.IsDirty);
                classIsDirty |= ((this.assignmentReason != null) 
                            && this.assignmentReason.IsDirty);
                return classIsDirty;
            }
        }

        #endregion // Public Properties

        public override string ToString() {
            string displayString = string.Empty;

            // A null shift formats as an empty string, which leaves only ", " followed by the
            // date. ToShortDateString follows the current culture.
            displayString += string.Format("{0}", shift);
            displayString += string.Format(", {0}", date.ToShortDateString());

            return displayString;
        }
    }
}
