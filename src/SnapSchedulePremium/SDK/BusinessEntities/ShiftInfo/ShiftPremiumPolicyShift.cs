/*
 * Entity linking a shift premium policy, held only as an ID, to one Shift object, plus created and
 * updated times and a row-version byte array. Each property setter stores the value and raises the
 * inherited dirty flag only when the value differs. Every constructor clears the flag at the end,
 * so a newly built object starts clean. The IsDirty override also reports true when the owned
 * Shift is dirty, so an edit to the child marks the parent. Clone keeps the ID while CopyNew sets
 * it to 0, and both give the copy shift.Clone() rather than the original Shift.
 */
using System;
using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;
namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo {
    #pragma warning disable 1591
    
    public class ShiftPremiumPolicyShift : BaseEntity {
        private int id;
        private int shiftPremiumPolicyID;
        private Shift shift;
        private DateTime dateCreated = DateTime.Now;
        private DateTime lastUpdated = DateTime.Now;
        private byte[] dBRowVersion;
        
        public ShiftPremiumPolicyShift() {
            this.id = 0;
            this.shiftPremiumPolicyID = 0;
            // A fresh Shift keeps the Shift property non-null on the parameterless path.
            this.shift = new Shift();
            this.dateCreated = DateTime.Now;
            this.lastUpdated = DateTime.Now;
            this.dBRowVersion = null;
            this.SetDefaults();
            base.IsDirty = false;
        }

        /// <summary>
        /// This constructor does not chain to this(), so the given Shift is stored as is, null
        /// included. IsDirty and ToString accept a null Shift, but Clone and CopyNew call
        /// shift.Clone() and so need a non-null one.
        /// </summary>
        public ShiftPremiumPolicyShift(Shift shift) {
            this.id = 0;
            this.shiftPremiumPolicyID = 0;
            this.shift = shift;
            this.dateCreated = DateTime.Now;
            this.lastUpdated = DateTime.Now;
            this.dBRowVersion = null;
            this.SetDefaults();
            base.IsDirty = false;
        }
        
        /// <summary>
        /// ShiftPremiumPolicyShift constructor (with Primary Key id).
        /// </summary>
        /// <param name="id">Entity primary key</param>
        public ShiftPremiumPolicyShift(int id) : this() {
            // Writing the field directly bypasses the ID setter, so this assignment does not mark
            // the entity dirty.
            this.id = id;
            base.IsDirty = false;
        }
        
        /// <summary>
        /// ShiftPremiumPolicyShift constructor (copy constructor)
        /// </summary>
        public ShiftPremiumPolicyShift(int id, int shiftPremiumPolicyID, Shift shift, DateTime dateCreated, DateTime lastUpdated, byte[] dBRowVersion) : this() {
            // The passed Shift and row-version array are kept as references, not copied.
            this.id = id;
            this.shiftPremiumPolicyID = shiftPremiumPolicyID;
            this.shift = shift;
            this.dateCreated = dateCreated;
            this.lastUpdated = lastUpdated;
            this.dBRowVersion = dBRowVersion;
            base.IsDirty = false;
        }
        
        /// <summary>
        /// Clone the current object.
        /// </summary>
        public ShiftPremiumPolicyShift Clone(){
            // The initializer's setters run after the constructor and mark the object dirty, so
            // IsDirty = false comes last to leave the copy clean. The Shift passed to the
            // constructor is replaced at once by shift.Clone().
            return new ShiftPremiumPolicyShift(this.shift) { 
                ID = id, 
                ShiftPremiumPolicyID = shiftPremiumPolicyID, 
                Shift = shift.Clone(), 
                DateCreated = dateCreated, 
                LastUpdated = lastUpdated, 
                DBRowVersion = dBRowVersion, 
                IsDirty = false, 
            };
        }
        
        /// <summary>
        /// Clone the current object.
        /// </summary>
        public ShiftPremiumPolicyShift CopyNew() {
            return new ShiftPremiumPolicyShift(this.shift) { 
                ID = 0, 
                ShiftPremiumPolicyID = shiftPremiumPolicyID, 
                Shift = shift.Clone(), 
                DateCreated = dateCreated, 
                LastUpdated = lastUpdated, 
                DBRowVersion = dBRowVersion, 
                IsDirty = false, 
            };
        }
        
        public int ID {
            get {
                return this.id;
            }
            set {
                if (this.id != value) {
                    this.id = value;
                    base.IsDirty = true;
                }
            }
        }
        
        public int ShiftPremiumPolicyID {
            get {
                return this.shiftPremiumPolicyID;
            }
            set {
                if (this.shiftPremiumPolicyID != value) {
                    this.shiftPremiumPolicyID = value;
                    base.IsDirty = true;
                }
            }
        }
        
        public Shift Shift {
            get {
                return this.shift;
            }
            set {
                if (this.shift != value) {
                    this.shift = value;
                    base.IsDirty = true;
                }
            }
        }
        
        public DateTime DateCreated {
            get {
                return this.dateCreated;
            }
            set {
                if (this.dateCreated != value) {
                    this.dateCreated = value;
                    base.IsDirty = true;
                }
            }
        }
        
        public DateTime LastUpdated {
            get {
                return this.lastUpdated;
            }
            set {
                if (this.lastUpdated != value) {
                    this.lastUpdated = value;
                    base.IsDirty = true;
                }
            }
        }
        
        public byte[] DBRowVersion {
            get {
                return this.dBRowVersion;
            }
            set {
                // Arrays are compared by reference, so assigning a new array with the same bytes
                // still marks the entity dirty.
                if (this.dBRowVersion != value) {
                    this.dBRowVersion = value;
                    base.IsDirty = true;
                }
            }
        }
        
        /// <summary>
        /// IsDirty - Returns true if any subordinate properties/collections are also dirty.
        /// </summary>
        public override bool IsDirty {
            // Only the getter is overridden; assignments to IsDirty still use the base setter,
            // which sets only this entity's own flag.
            get {
                bool isDirty = base.IsDirty;
                isDirty |= (this.shift != null && this.shift.IsDirty);
                return isDirty;
            }
        }
        
        public override string ToString() {
            string Value = string.Empty;
            // String.Format writes an empty string for a null Shift.
            Value += string.Format("{0}", shift);
            return Value;
        }
    }
    
    #pragma warning restore 1591
}
