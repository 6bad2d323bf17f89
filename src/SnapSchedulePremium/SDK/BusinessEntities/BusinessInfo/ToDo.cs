/*
 * Holds a to-do record: a type and a status definition, an assigned employee, description and
 * notes text, due, completed, created and last-updated dates, an active flag and a row-version
 * byte array. Every constructor fills all fields, runs SetDefaults and then clears the dirty flag,
 * so a newly built object starts unchanged. Each property setter marks the object dirty only when
 * the new value differs from the stored one. The IsDirty getter also reports dirty when any of the
 * three child objects is dirty. Clone and CopyNew build copies with cloned children and differ
 * only in that CopyNew resets the ID to zero.
 */
namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.BusinessInfo
{
    using System;
    using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;
    using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.EmployeeInfo;

    /// <summary>
    /// Represents a to-do item related to a business.
    /// </summary>
    public class ToDo : BaseEntity
    {
        /// <summary>
        /// Zero is the value the constructors and CopyNew use for a to-do with no assigned ID.
        /// </summary>
        private int id;
        private Definition toDoType;
        private Definition toDoStatus;
        private Employee employee;
        private string description = string.Empty;
        private string notes = string.Empty;
        /// <summary>
        /// DateTime.Today carries a midnight time part, while the created and updated fields below
        /// use DateTime.Now and keep the time of day.
        /// </summary>
        private DateTime dateDue = DateTime.Today;
        private bool isActive = true;
        private DateTime dateCompleted = DateTime.Today;
        private DateTime dateCreated = DateTime.Now;
        private DateTime lastUpdated = DateTime.Now;
        /// <summary>
        /// Stays null unless the full constructor or the DBRowVersion setter supplies an array.
        /// </summary>
        private byte[] dBRowVersion;

        #region initialization methods

        /// <summary>
        /// Initializes a new instance of the ToDo class.
        /// </summary>
        /// <remarks>This is the default constructor used during persistence.</remarks>
        public ToDo()
        {
            // The children are set to fresh empty objects rather than null, so Clone and CopyNew
            // have objects to call Clone on.
            id = 0;
            toDoType = new Definition();
            toDoStatus = new Definition();
            employee = new Employee();
            description = string.Empty;
            notes = string.Empty;
            dateDue = DateTime.Today;
            isActive = true;
            dateCompleted = DateTime.Today;
            dateCreated = DateTime.Now;
            lastUpdated = DateTime.Now;
            dBRowVersion = null;

            // SetDefaults runs after the field assignments. The reset on the next line keeps
            // anything it changes from counting as a user edit.
            this.SetDefaults();

            // This clears only the base flag. The IsDirty getter still returns true if any child
            // object reports itself dirty.
            this.IsDirty = false;
        }

        /// <summary>
        /// Initializes a new instance of the ToDo class.
        /// </summary>
        /// <remarks>This is the default constructor used when creating a new record.</remarks>
        public ToDo(Definition toDoType, Definition toDoStatus, Employee employee)
        {
            id = 0;
            // The passed objects are stored by reference, so later edits to them show through this
            // to-do and feed IsDirty. Null is accepted here, and the IsDirty getter skips null
            // children.
            this.toDoType = toDoType;
            this.toDoStatus = toDoStatus;
            this.employee = employee;
            description = string.Empty;
            notes = string.Empty;
            dateDue = DateTime.Today;
            isActive = true;
            dateCompleted = DateTime.Today;
            dateCreated = DateTime.Now;
            lastUpdated = DateTime.Now;
            dBRowVersion = null;

            this.SetDefaults();

            this.IsDirty = false;
        }

        /// <summary>
        /// Initializes a new instance of the ToDo class.
        /// </summary>
        /// <param name="id">The id to be assigned to the new instance.</param>
        public ToDo(int id) : this()
        {
            // Writing the field directly bypasses the ID setter and its dirty marking. The reset
            // below clears whatever the chained constructor left.
            this.id = id;
            this.IsDirty = false;
        }

        /// <summary>
        /// Initializes a new instance of the ToDo class.
        /// </summary>
        public ToDo(int id, Definition toDoType, Definition toDoStatus, Employee employee, string description,
            string notes, DateTime dateDue, bool isActive, DateTime dateCompleted, DateTime dateCreated,
            DateTime lastUpdated, byte[] dBRowVersion)
            : this()
        {
            // The chained default constructor has already created empty children and run
            // SetDefaults. Every field is then overwritten here, so those empty children are
            // discarded.
            this.id = id;
            this.toDoType = toDoType;
            this.toDoStatus = toDoStatus;
            this.employee = employee;
            this.description = description;
            this.notes = notes;
            this.dateDue = dateDue;
            this.isActive = isActive;
            this.dateCompleted = dateCompleted;
            this.dateCreated = dateCreated;
            this.lastUpdated = lastUpdated;
            this.dBRowVersion = dBRowVersion;

            this.IsDirty = false;
        }

        #endregion

        #region public methods

        /// <summary>
        /// Returns a copy of the to-do item.
        /// </summary>
        public ToDo Clone()
        {
            // The constructor receives the original children first. The setters below then replace
            // them with clones, and because the references differ those setters mark the copy
            // dirty.
            ToDo clone = new ToDo(this.toDoType, this.toDoStatus, this.employee);
            clone.ID = this.id;
            clone.ToDoType = this.toDoType.Clone();
            clone.ToDoStatus = this.toDoStatus.Clone();
            clone.Employee = this.employee.Clone();
            clone.Description = this.description;
            clone.Notes = this.notes;
            clone.DateDue = this.dateDue;
            clone.IsActive = this.isActive;
            clone.DateCompleted = this.dateCompleted;
            clone.DateCreated = this.dateCreated;
            clone.LastUpdated = this.lastUpdated;
            // The byte array is shared by reference, not copied, so the original and the clone
            // point to the same row-version bytes.
            clone.DBRowVersion = this.dBRowVersion;
            // This clears the flag set by the setters above. Any dirty state reported by the
            // cloned children still counts in IsDirty.
            clone.IsDirty = false;
            return clone;
        }

        /// <summary>
        /// Returns a copy of the to-do item with no ID assigned.
        /// </summary>
        public ToDo CopyNew()
        {
            // Matches Clone, except that the ID is zero. DateCreated and DBRowVersion are still
            // taken from the source.
            ToDo copy = new ToDo(this.toDoType, this.toDoStatus, this.employee);
            copy.ID = 0;
            copy.ToDoType = this.toDoType.Clone();
            copy.ToDoStatus = this.toDoStatus.Clone();
            copy.Employee = this.employee.Clone();
            copy.Description = this.description;
            copy.Notes = this.notes;
            copy.DateDue = this.dateDue;
            copy.IsActive = this.isActive;
            copy.DateCompleted = this.dateCompleted;
            copy.DateCreated = this.dateCreated;
            copy.LastUpdated = this.lastUpdated;
            copy.DBRowVersion = this.dBRowVersion;
            copy.IsDirty = false;
            return copy;
        }

        #endregion

        #region properties

        public int ID
        {
            get
            {
                return id;
            }
            set
            {
                if (id != value)
                {
                    id = value;
                    IsDirty = true;
                }
            }
        }

        public Definition ToDoType
        {
            get
            {
                return toDoType;
            }
            set
            {
                if (toDoType != value)
                {
                    toDoType = value;
                    IsDirty = true;
                }
            }
        }

        public Definition ToDoStatus
        {
            get
            {
                return toDoStatus;
            }
            set
            {
                if (toDoStatus != value)
                {
                    toDoStatus = value;
                    IsDirty = true;
                }
            }
        }

        public Employee Employee
        {
            get
            {
                return employee;
            }
            set
            {
                if (employee != value)
                {
                    employee = value;
                    IsDirty = true;
                }
            }
        }

        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                // String inequality compares contents, so assigning an equal string built
                // elsewhere does not mark the object dirty.
                if (description != value)
                {
                    description = value;
                    IsDirty = true;
                }
            }
        }

        public string Notes
        {
            get
            {
                return notes;
            }
            set
            {
                if (notes != value)
                {
                    notes = value;
                    IsDirty = true;
                }
            }
        }

        public DateTime DateDue
        {
            get
            {
                return dateDue;
            }
            set
            {
                if (dateDue != value)
                {
                    dateDue = value;
                    IsDirty = true;
                }
            }
        }

        public bool IsActive
        {
            get
            {
                return isActive;
            }
            set
            {
                if (isActive != value)
                {
                    isActive = value;
                    IsDirty = true;
                }
            }
        }

        public DateTime DateCompleted
        {
            get
            {
                return dateCompleted;
            }
            set
            {
                if (dateCompleted != value)
                {
                    dateCompleted = value;
                    IsDirty = true;
                }
            }
        }

        public DateTime DateCreated
        {
            get
            {
                return dateCreated;
            }
            set
            {
                if (dateCreated != value)
                {
                    dateCreated = value;
                    IsDirty = true;
                }
            }
        }

        public DateTime LastUpdated
        {
            get
            {
                return lastUpdated;
            }
            set
            {
                if (lastUpdated != value)
                {
                    lastUpdated = value;
                    IsDirty = true;
                }
            }
        }

        public byte[] DBRowVersion
        {
            get
            {
                return dBRowVersion;
            }
            set
            {
                // Arrays are compared by reference. Assigning a different array holding the same
                // bytes still sets IsDirty.
                if (dBRowVersion != value)
                {
                    dBRowVersion = value;
                    IsDirty = true;
                }
            }
        }

        public override bool IsDirty
        {
            get
            {
                // The own flag is ORed with each non-null child's flag. For example, if the base
                // flag is false and the employee is dirty, the result is true.
                bool isDirty = base.IsDirty;

                if (toDoType != null)
                {
                    isDirty |= toDoType.IsDirty;
                }

                if (toDoStatus != null)
                {
                    isDirty |= toDoStatus.IsDirty;
                }

                if (employee != null)
                {
                    isDirty |= employee.IsDirty;
                }

                return isDirty;
            }
        }

        #endregion

        #region object overloads

        /// <summary>
        /// Produces the employee's text, a comma and the description, for example "X, Fix printer".
        /// A null employee formats as empty, which gives ", Fix printer".
        /// </summary>
        public override String ToString()
        {
            string output = string.Empty;

            output += string.Format("{0}", employee);
            output += string.Format(", {0}", description);

            return output;
        }

        #endregion
    }
}
