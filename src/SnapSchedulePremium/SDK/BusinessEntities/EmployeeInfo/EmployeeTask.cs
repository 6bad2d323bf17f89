/*
 * Links one employee ID to one Task and tracks unsaved changes through the IsDirty flag inherited
 * from BaseEntity. Constructors assign the fields directly, call SetDefaults, and then clear the
 * flag, so a freshly built object starts clean. Each property setter raises the flag only when the
 * new value differs from the stored one. The overridden IsDirty getter also reports changes made
 * inside the linked Task. Clone and CopyNew build copies through the setters and clear the flag
 * last, so the copies also start clean.
 */
using System;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.EmployeeInfo
{
    public class EmployeeTask : BaseEntity
    {
        private int id;
        private int employeeID;
        private Task task;
        /// <summary>
        /// These initializers run first, but every constructor assigns both dates again, so the
        /// stored values come from the constructor body.
        /// </summary>
        private DateTime dateCreated = DateTime.Now;
        private DateTime lastUpdated = DateTime.Now;
        private byte[] dBRowVersion;

        public EmployeeTask()
        {
            this.id = 0;
            this.employeeID = 0;
            this.task = new Task();
            this.dateCreated = DateTime.Now;
            this.lastUpdated = DateTime.Now;
            this.dBRowVersion = null;

            // The flag is cleared after SetDefaults, so any setter SetDefaults may call does not
            // leave a new object marked as changed.
            SetDefaults();
            base.IsDirty = false;
        }

        public EmployeeTask(Task task)
        {
            this.id = 0;
            this.employeeID = 0;
            this.task = task;
            this.dateCreated = DateTime.Now;
            this.lastUpdated = DateTime.Now;
            this.dBRowVersion = null;

            SetDefaults();
            base.IsDirty = false;
        }

        /// <summary>
        /// Chaining to this() first builds a default object with a new Task. The id is then written
        /// to the field directly, so the setter does not mark it dirty.
        /// </summary>
        public EmployeeTask(int id) : this()
        {
            this.id = id;

            base.IsDirty = false;
        }

        /// <summary>
        /// After this() runs, the Task it created is replaced by the one passed in, and the flag is
        /// cleared again at the end.
        /// </summary>
        public EmployeeTask(int id, int employeeID, Task task,
                            DateTime dateCreated, DateTime lastUpdated, 
                            byte[] dBRowVersion)
            : this()
        {
            this.id = id;
            this.employeeID = employeeID;
            this.task = task;
            this.dateCreated = dateCreated;
            this.lastUpdated = lastUpdated;
            this.dBRowVersion = dBRowVersion;

            base.IsDirty = false;
        }

        /// <summary>
        /// The task field must not be null, because task.Clone() is called on it. The byte array is
        /// shared by reference, not copied. IsDirty is set last in the initializer, which clears
        /// the flag raised by the earlier setters.
        /// </summary>
        public EmployeeTask Clone()
        {
            return new EmployeeTask(task)
            {
                ID = this.id,
                EmployeeID = this.employeeID,
                Task = task.Clone(),
                DateCreated = this.dateCreated,
                LastUpdated = this.lastUpdated,
                DBRowVersion = this.dBRowVersion,
                IsDirty = false
            };
        }

        /// <summary>
        /// Same as Clone except that ID is 0, the value a default-built EmployeeTask holds, while
        /// the other values are carried over.
        /// </summary>
        public EmployeeTask CopyNew()
        {
            return new EmployeeTask(task)
            {
                ID = 0,
                EmployeeID = this.employeeID,
                Task = task.Clone(),
                DateCreated = this.dateCreated,
                LastUpdated = this.lastUpdated,
                DBRowVersion = this.dBRowVersion,
                IsDirty = false
            };
        }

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

        public int EmployeeID
        {
            get { return employeeID; }
            set
            {
                if (employeeID != value)
                {
                    employeeID = value;
                    base.IsDirty = true;
                }
            }
        }

        public Task Task
        {
            get { return task; }
            set
            {
                if (task != value)
                {
                    task = value;
                    base.IsDirty = true;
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
        /// The != check compares array references, so assigning a new array with identical bytes
        /// still marks the object dirty.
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
        /// Clearing base.IsDirty does not clear dirtiness inside the Task, so this getter can still
        /// return true afterwards. A null task counts as unchanged.
        /// </summary>
        public override bool IsDirty
        {
            get
            {
                bool _isDirty = base.IsDirty;
                _isDirty |= ((task != null) && task.IsDirty);

                return _isDirty;
            }
        }

        /// <summary>
        /// Only the employee ID is shown, so an employeeID of 42 gives "42".
        /// </summary>
        public override string ToString()
        {
            string retValue = String.Empty;
            retValue += String.Format("{0}", employeeID);
            return retValue;
        }
    }
}
