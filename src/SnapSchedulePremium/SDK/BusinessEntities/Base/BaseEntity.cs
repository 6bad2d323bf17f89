/*
 * Base class for business entities that tracks two in-memory flags: whether the entity has unsaved
 * changes and whether it is marked for deletion. Validate and SetDefaults are hooks that
 * subclasses can override. IsDirty is virtual, so a subclass can also report the state of objects
 * it owns.
 */
using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;
namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base {
    #pragma warning disable 1591
    
    public class BaseEntity {
        bool isDirty;
        bool markedForDeletion;
        
        public BaseEntity() {
            this.isDirty = false;
            this.markedForDeletion = false;
        }
        
        /// <summary>
        /// BaseEntity constructor (with Primary Key id).
        /// </summary>
        /// <param name="id">Entity primary key</param>
        public BaseEntity(int id) : this() {
        }
        
        public virtual bool Validate() {
            return true;
        }
        
        protected virtual void SetDefaults() {
        }
        
        public virtual bool IsDirty {
            get {
                return this.isDirty;
            }
            set {
                this.isDirty = value;
            }
        }
        
        public bool MarkedForDeletion {
            get {
                return markedForDeletion;
            }
            set {
                // Only a real change counts, and it goes through the virtual IsDirty setter, so
                // setting the same value again leaves the dirty flag alone.
                if (this.markedForDeletion != value) {
                    this.markedForDeletion = value;
                    this.IsDirty = true;
                }
            }
        }
    }
    
    #pragma warning restore 1591
}
