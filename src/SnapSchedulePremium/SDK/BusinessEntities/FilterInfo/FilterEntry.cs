/*
 * Stores one entry of a filter: a set of criteria objects for a shift, an employee and a task,
 * three pairs of boolean flags, audit timestamps and a row version, with change tracking through
 * the base entity. The parameterless and full constructors chain so that default owned objects
 * exist first, and the full one then overwrites them directly without raising the dirty flag; the
 * criteria constructor stores whatever it is given. Each setter raises IsDirty only on a real
 * change, while the IsDirty getter also reports any non-null owned object that is itself dirty.
 * Clone builds an independent copy, and CopyNew also clears the key so the copy looks unsaved.
 */
namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.FilterInfo
{
	using System;
	using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;
	using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.BusinessInfo;
	using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.EmployeeInfo;
	using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo;

	#region Class FilterEntry

	/// <summary>
	/// This is a Business Entity for FilterEntry.
	/// </summary>
	[Serializable()]
	public class FilterEntry : BaseEntity
	{
		private int id = 0;
		/// <summary>
		/// The filterID value is kept apart from this entry's own id; CopyNew resets id but keeps
		/// filterID, so the copy keeps the same filterID.
		/// </summary>
		private int filterID = 0;
		private Shift shift;
		private Location shiftLocation;
		private Definition shiftCategory;
		/// <summary>
		/// The three Apply/IsActive pairs (shift, employee and task) default to false in every
		/// constructor except the full one, which takes them as arguments.
		/// </summary>
		private bool applyShiftIsActive = false;
		private bool shiftIsActive = false;
		private Employee employee;
		private Definition position;
		private Definition team;
		private Location employeeLocation;
		private Location employeeHomeLocation;
		private Definition skill;
		private bool applyEmployeeIsActive = false;
		private bool employeeIsActive = false;
		private Task task;
		private Definition taskCategory;
		private bool applyTaskIsActive = false;
		private bool taskIsActive = false;
		/// <summary>
		/// Both timestamps start at construction time; only the full constructor or the setters
		/// change them, and Clone carries them over unchanged.
		/// </summary>
		private DateTime dateCreated = DateTime.Now;
		private DateTime lastUpdated = DateTime.Now;
		/// <summary>
		/// Null for an entry built in code; the full constructor fills it, and Clone hands the same
		/// array reference to the copy.
		/// </summary>
		private byte[] dBRowVersion = null;

		#region Constructors

		/// <summary>
		/// Constructor that assigns default values for FilterEntry object.
		/// </summary>
		public FilterEntry() : base()
		{
			this.id = 0;
			this.filterID = 0;
			// Every reference criterion starts as a fresh empty object, so a default entry has no
			// null members; the criteria and full constructors can leave them null.
			this.shift = new Shift();
			this.shiftLocation = new Location();
			this.shiftCategory = new Definition();
			this.applyShiftIsActive = false;
			this.shiftIsActive = false;
			this.employee = new Employee();
			this.position = new Definition();
			this.team = new Definition();
			this.employeeLocation = new Location();
			this.employeeHomeLocation = new Location();
			this.skill = new Definition();
			this.applyEmployeeIsActive = false;
			this.employeeIsActive = false;
			this.task = new Task();
			this.taskCategory = new Definition();
			this.applyTaskIsActive = false;
			this.taskIsActive = false;
			this.dateCreated = DateTime.Now;
			this.lastUpdated = DateTime.Now;
			this.dBRowVersion = null;

			// Call this to setup the defaults.
			this.SetDefaults();

			// Initially, object is not dirty
			this.IsDirty = false;
		}

		/// <summary>
		/// Constructor to assign minimum necessary fields.
		/// </summary>
		public FilterEntry(Shift shift, Location shiftLocation, Definition shiftCategory, Employee employee, Definition position, Definition team, Location employeeLocation, Location employeeHomeLocation, Definition skill, Task task, Definition taskCategory)
		{
			// Takes every reference criterion as given, including null, and resets the key,
			// filterID and all six flags; the base constructor runs implicitly, then SetDefaults
			// runs before the dirty flag is cleared.
			this.id = 0;
			this.filterID = 0;
			this.shift = shift;
			this.shiftLocation = shiftLocation;
			this.shiftCategory = shiftCategory;
			this.applyShiftIsActive = false;
			this.shiftIsActive = false;
			this.employee = employee;
			this.position = position;
			this.team = team;
			this.employeeLocation = employeeLocation;
			this.employeeHomeLocation = employeeHomeLocation;
			this.skill = skill;
			this.applyEmployeeIsActive = false;
			this.employeeIsActive = false;
			this.task = task;
			this.taskCategory = taskCategory;
			this.applyTaskIsActive = false;
			this.taskIsActive = false;
			this.dateCreated = DateTime.Now;
			this.lastUpdated = DateTime.Now;
			this.dBRowVersion = null;
			this.SetDefaults();
			this.IsDirty = false;
		}

		/// <summary>
		/// Constructor to assign Primary Key.
		/// </summary>
		public FilterEntry(int id) : this()
		{
			// Only the key differs from a default entry; it is written to the field, so the
			// setter's dirty marking never runs.
			this.id = id;

			// Object just loaded with key.  Initially, object is not dirty
			this.IsDirty = false;
		}

		/// <summary>
		/// Constructor used when all properties are to be initialized.
		/// </summary>
		public FilterEntry(int id, int filterID, Shift shift, Location shiftLocation, Definition shiftCategory, bool applyShiftIsActive, bool shiftIsActive, Employee employee, Definition position, Definition team, Location employeeLocation, Location employeeHomeLocation, Definition skill, bool applyEmployeeIsActive, bool employeeIsActive, Task task, Definition taskCategory, bool applyTaskIsActive, bool taskIsActive, DateTime dateCreated, DateTime lastUpdated, byte[] dBRowVersion) : this()
		{
			// The default owned objects built by this() are replaced through the fields, so no
			// setter runs and nothing is marked dirty; a null argument replaces the default with
			// null.
			this.id = id;
			this.filterID = filterID;
			this.shift = shift;
			this.shiftLocation = shiftLocation;
			this.shiftCategory = shiftCategory;
			this.applyShiftIsActive = applyShiftIsActive;
			this.shiftIsActive = shiftIsActive;
			this.employee = employee;
			this.position = position;
			this.team = team;
			this.employeeLocation = employeeLocation;
			this.employeeHomeLocation = employeeHomeLocation;
			this.skill = skill;
			this.applyEmployeeIsActive = applyEmployeeIsActive;
			this.employeeIsActive = employeeIsActive;
			this.task = task;
			this.taskCategory = taskCategory;
			this.applyTaskIsActive = applyTaskIsActive;
			this.taskIsActive = taskIsActive;
			this.dateCreated = dateCreated;
			this.lastUpdated = lastUpdated;
			this.dBRowVersion = dBRowVersion;
					
			// Object just loaded with all values.  Initially, object is not dirty
			this.IsDirty = false;
		}
		
		#endregion // Constructors

		/// <summary>
		/// Deep Copy of FilterEntry object.
		/// </summary>
		public FilterEntry Clone()
		{
			// The constructor arguments are the original shared references; the initializer then
			// replaces each one with its own clone, so the result owns separate nested objects.
			// A null member stays null in the copy.
			return new FilterEntry(
				shift,
				shiftLocation,
				shiftCategory,
				employee,
				position,
				team,
				employeeLocation,
				employeeHomeLocation,
				skill,
				task,
				taskCategory)
			{
				ID = this.id,
				FilterID = this.filterID,
				Shift = this.shift == null ? null : this.shift.Clone(),
				ShiftLocation = this.shiftLocation == null ? null : this.shiftLocation.Clone(),
				ShiftCategory = this.shiftCategory == null ? null : this.shiftCategory.Clone(),
				ApplyShiftIsActive = this.applyShiftIsActive,
				ShiftIsActive = this.shiftIsActive,
				Employee = this.employee == null ? null : this.employee.Clone(),
				Position = this.position == null ? null : this.position.Clone(),
				Team = this.team == null ? null : this.team.Clone(),
				EmployeeLocation = this.employeeLocation == null ? null : this.employeeLocation.Clone(),
				EmployeeHomeLocation = this.employeeHomeLocation == null ? null : this.employeeHomeLocation.Clone(),
				Skill = this.skill == null ? null : this.skill.Clone(),
				ApplyEmployeeIsActive = this.applyEmployeeIsActive,
				EmployeeIsActive = this.employeeIsActive,
				Task = this.task == null ? null : this.task.Clone(),
				TaskCategory = this.taskCategory == null ? null : this.taskCategory.Clone(),
				ApplyTaskIsActive = this.applyTaskIsActive,
				TaskIsActive = this.taskIsActive,
				DateCreated = this.dateCreated,
				LastUpdated = this.lastUpdated,
				DBRowVersion = this.dBRowVersion,
				IsDirty = false
			};
		}
		
		/// <summary>
		/// Copy as New FilterEntry object.
		/// </summary>
		public FilterEntry CopyNew()
		{
			// Clone returns a clean entry; zeroing ID then raises IsDirty unless ID was already 0,
			// so the flag is cleared again. filterID is left as it was.
			FilterEntry copy = this.Clone();
			copy.ID = 0;
			copy.IsDirty = false;
			return copy;
		}
		
		#region Public Properties

		/// <summary>
		/// Primary Key
		/// </summary>
		public int ID
		{
			get { return this.id; }
			// Every setter in this class follows this pattern: assign and raise IsDirty only when
			// the new value differs, so assigning the current value again keeps the entry clean.
			set { if (this.id != value) { this.id = value; this.IsDirty = true; } }
		}
		
		public int FilterID
		{
			get { return this.filterID; }
			set { if (this.filterID != value) { this.filterID = value; this.IsDirty = true; } }
		}
		
		public Shift Shift
		{
			get { return this.shift; }
			// Replacing an owned object marks this entry dirty, while edits made inside the object
			// show up only through the IsDirty getter.
			set { if (this.shift != value) { this.shift = value; this.IsDirty = true; } }
		}
		
		public Location ShiftLocation
		{
			get { return this.shiftLocation; }
			set { if (this.shiftLocation != value) { this.shiftLocation = value; this.IsDirty = true; } }
		}
		
		public Definition ShiftCategory
		{
			get { return this.shiftCategory; }
			set { if (this.shiftCategory != value) { this.shiftCategory = value; this.IsDirty = true; } }
		}
		
		public bool ApplyShiftIsActive
		{
			get { return this.applyShiftIsActive; }
			// The flag setters mark the entry dirty on each real toggle, so toggling twice still
			// leaves it dirty until something clears the flag.
			set { if (this.applyShiftIsActive != value) { this.applyShiftIsActive = value; this.IsDirty = true; } }
		}
		
		public bool ShiftIsActive
		{
			get { return this.shiftIsActive; }
			set { if (this.shiftIsActive != value) { this.shiftIsActive = value; this.IsDirty = true; } }
		}
		
		public Employee Employee
		{
			get { return this.employee; }
			set { if (this.employee != value) { this.employee = value; this.IsDirty = true; } }
		}
		
		public Definition Position
		{
			get { return this.position; }
			set { if (this.position != value) { this.position = value; this.IsDirty = true; } }
		}
		
		public Definition Team
		{
			get { return this.team; }
			set { if (this.team != value) { this.team = value; this.IsDirty = true; } }
		}
		
		public Location EmployeeLocation
		{
			get { return this.employeeLocation; }
			set { if (this.employeeLocation != value) { this.employeeLocation = value; this.IsDirty = true; } }
		}
		
		public Location EmployeeHomeLocation
		{
			get { return this.employeeHomeLocation; }
			set { if (this.employeeHomeLocation != value) { this.employeeHomeLocation = value; this.IsDirty = true; } }
		}
		
		public Definition Skill
		{
			get { return this.skill; }
			set { if (this.skill != value) { this.skill = value; this.IsDirty = true; } }
		}
		
		public bool ApplyEmployeeIsActive
		{
			get { return this.applyEmployeeIsActive; }
			set { if (this.applyEmployeeIsActive != value) { this.applyEmployeeIsActive = value; this.IsDirty = true; } }
		}
		
		public bool EmployeeIsActive
		{
			get { return this.employeeIsActive; }
			set { if (this.employeeIsActive != value) { this.employeeIsActive = value; this.IsDirty = true; } }
		}
		
		public Task Task
		{
			get { return this.task; }
			set { if (this.task != value) { this.task = value; this.IsDirty = true; } }
		}
		
		public Definition TaskCategory
		{
			get { return this.taskCategory; }
			set { if (this.taskCategory != value) { this.taskCategory = value; this.IsDirty = true; } }
		}
		
		public bool ApplyTaskIsActive
		{
			get { return this.applyTaskIsActive; }
			set { if (this.applyTaskIsActive != value) { this.applyTaskIsActive = value; this.IsDirty = true; } }
		}
		
		public bool TaskIsActive
		{
			get { return this.taskIsActive; }
			set { if (this.taskIsActive != value) { this.taskIsActive = value; this.IsDirty = true; } }
		}

		public DateTime DateCreated
		{
			get { return this.dateCreated; }
			set { if (this.dateCreated != value) { this.dateCreated = value; this.IsDirty = true; } }
		}

		public DateTime LastUpdated
		{
			get { return this.lastUpdated; }
			set { if (this.lastUpdated != value) { this.lastUpdated = value; this.IsDirty = true; } }
		}

		public byte[] DBRowVersion
		{
			get { return this.dBRowVersion; }
			// Assigning a different array marks the entry dirty; changing bytes inside the current
			// array does not, because only the array reference is compared.
			set { if (this.dBRowVersion != value) { this.dBRowVersion = value; this.IsDirty = true; } }
		}

		/// <summary>
		/// Additional version of getter for our own use
		/// </summary>
		public override bool IsDirty
		{
			get
			{
				// Dirty if object or any owned objects are dirty...
				bool dirty = base.IsDirty;
				
				// Each owned criterion is checked in turn, a null member counts as clean, and ||
				// stops at the first dirty one: a clean base flag with a dirty team returns true
				// without asking skill, task or taskCategory.
				dirty = dirty || (this.shift != null && this.shift.IsDirty);
				dirty = dirty || (this.shiftLocation != null && this.shiftLocation.IsDirty);
				dirty = dirty || (this.shiftCategory != null && this.shiftCategory.IsDirty);
				dirty = dirty || (this.employee != null && this.employee.IsDirty);
				dirty = dirty || (this.position != null && this.position.IsDirty);
				dirty = dirty || (this.team != null && this.team.IsDirty);
				dirty = dirty || (this.employeeLocation != null && this.employeeLocation.IsDirty);
				dirty = dirty || (this.employeeHomeLocation != null && this.employeeHomeLocation.IsDirty);
				dirty = dirty || (this.skill != null && this.skill.IsDirty);
				dirty = dirty || (this.task != null && this.task.IsDirty);
				dirty = dirty || (this.taskCategory != null && this.taskCategory.IsDirty);

				return dirty;
			}
		}

		#endregion // Public Properties
		
		#region Override methods

		/// <summary>
		/// Override to give nice string representation.
		/// Useful for showing this object in a list box.
		/// </summary>
		public override string ToString()
		{
			string txt = string.Empty;

			// A null shift or employee formats as an empty string, so an entry with neither prints
			// just ", "; otherwise each object's own ToString supplies the text.
			txt += String.Format("{0}", this.shift);
			txt += String.Format(", {0}", this.employee);
			return txt;
		}
		
		#endregion // Override methods
	}
	
	#endregion // FilterEntry
}
