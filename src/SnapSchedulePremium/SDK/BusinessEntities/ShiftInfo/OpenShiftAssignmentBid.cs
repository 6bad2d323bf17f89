using System;
using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.EmployeeInfo;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo
{
	/// <summary>
	/// A bid for an employee to obtain an open shift. Employees may bid for
	/// any open shift that they qualify for.  Only one bid per employee, per
	/// open shift is allowed.
	/// </summary>
	public class OpenShiftAssignmentBid : BaseEntity
	{
		#region Enums

		/// <summary>
		/// Status enumeration.
		/// </summary>
		public enum StatusEnum
		{
			/// <summary>
			/// Pending
			/// </summary>
			Pending = 1,
			/// <summary>
			/// Approved
			/// </summary>
			Approved = 2,
			/// <summary>
			/// Rejected
			/// </summary>
			Rejected = 3
		}

		#endregion
		

		#region Constructors

		/// <summary>
		/// Constructs a new OpenShiftAssignmentBid.
		/// </summary>
		public OpenShiftAssignmentBid()
		{
			// A new bid starts as Pending. The constructors set statusValue directly, so setting
			// it does not count as a change.
			id = 0;
			openShiftAssignmentID = 0;
			statusValue = (int)StatusEnum.Pending;
			employee = new Employee();
			dateOffset = 0;
			notes = string.Empty;
			dateCreated = DateTime.Now;
			lastUpdated = DateTime.Now;
			dBRowVersion = null;
			SetDefaults();
			IsDirty = false;
		}

		/// <summary>
		/// Constructs a new OpenShiftAssignmentBid.
		/// </summary>
		/// <param name="employee">A reference to the employee.</param>
		public OpenShiftAssignmentBid(Employee employee)
		{
			id = 0;
			openShiftAssignmentID = 0;
			statusValue = (int)StatusEnum.Pending;
			// The given employee is stored by reference, so its dirty state feeds this bid's
			// IsDirty.
			this.employee = employee;
			dateOffset = 0;
			notes = string.Empty;
			dateCreated = DateTime.Now;
			lastUpdated = DateTime.Now;
			dBRowVersion = null;
			SetDefaults();
			IsDirty = false;
		}

		/// <summary>
		/// Constructs a new OpenShiftAssignmentBid.
		/// </summary>
		/// <param name="id">The ID of the open shift assignment bid.</param>
		public OpenShiftAssignmentBid(int id)
			: this()
		{
			this.id = id;
			IsDirty = false;
		}


		/// <summary>
		/// Constructs a new OpenShiftAssignmentBid.
		/// </summary>
		/// <param name="id">The ID of the open shift assignment bid.</param>
		/// <param name="openShiftAssignmentID">The ID of the open shift assignment.</param>
		/// <param name="statusValue">The status of the open shift assignment bid.</param>
		/// <param name="employee">The employee who created this bid.</param>
		/// <param name="dateOffset">The number of days offset from the start date of the open shift assignment.</param>
		/// <param name="notes">The notes associated with this open shift assignment bid.</param>
		/// <param name="dateCreated">The system information indicating when this open shift assignment bid was created.</param>
		/// <param name="lastUpdated">The system information indicating when this open shift assignment bid was last updated.</param>
		/// <param name="dBRowVersion">The row version as defined in the database (used for concurrency checks).</param>
		public OpenShiftAssignmentBid
			(
				int id, 
				int openShiftAssignmentID, int statusValue,
				Employee employee, int dateOffset, 
				string notes,  
				DateTime dateCreated, DateTime lastUpdated,
				byte[] dBRowVersion
			)
			: this()
		{
			// Chains to the parameterless constructor, which creates a default Employee that is
			// then replaced. statusValue is taken as given, with no check against StatusEnum.
			this.id = id;
			this.openShiftAssignmentID = openShiftAssignmentID;
			this.statusValue = statusValue;
			this.employee = employee;
			this.dateOffset = dateOffset;
			this.notes = notes;
			this.dateCreated = dateCreated;
			this.lastUpdated = lastUpdated;
			this.dBRowVersion = dBRowVersion;
			IsDirty = false;
		}

		#endregion


		#region Methods

		/// <summary>
		/// Clones the open shift assignment bid.
		/// </summary>
		/// <returns>The cloned open shift assignment bid.</returns>
		public OpenShiftAssignmentBid Clone()
		{
			// The initializer replaces the shared employee reference with a clone, which raises
			// the dirty flag. IsDirty = false must therefore stay the final assignment.
			return new OpenShiftAssignmentBid
				(
					employee
				)
				{
					ID = id,
					OpenShiftAssignmentID = openShiftAssignmentID,
					StatusValue = statusValue,
					Employee = employee.Clone(),
					DateOffset = dateOffset,
					Notes = notes,
					DateCreated = dateCreated,
					LastUpdated = lastUpdated,
					DBRowVersion = dBRowVersion,
					IsDirty = false
				};
		}


		/// <summary>
		/// Copies the open shift assignment bid as a new open shift assignment bid.  
		/// The new open shift assignment bid does not exist in the data store until saved.
		/// </summary>
		/// <returns>The copied (new) open shift assignment bid.</returns>
		public OpenShiftAssignmentBid CopyNew()
		{
			return new OpenShiftAssignmentBid
				(
					employee
				)
				{
					// ID 0 marks the copy as not yet stored. The owning open shift, the status,
					// the offset, the dates and DBRowVersion are all carried over.
					ID = 0,
					OpenShiftAssignmentID = openShiftAssignmentID,
					StatusValue = statusValue,
					Employee = employee.Clone(),
					DateOffset = dateOffset,
					Notes = notes,
					DateCreated = dateCreated,
					LastUpdated = lastUpdated,
					DBRowVersion = dBRowVersion,
					IsDirty = false
				};
		}



		/// <summary>
		/// Gets or sets the status using the enumeration.
		/// </summary>
		public StatusEnum Status
		{
			get
			{
				// This is a plain cast with no range check. A stored value outside 1 to 3 comes
				// back as an unnamed StatusEnum value instead of an error.
				return (StatusEnum)statusValue;
			}
			set
			{
				// Routed through StatusValue so a change of status marks the bid dirty.
				StatusValue = (int)value;
			}
		}


		#endregion


		#region Properties


		/// <summary>
		/// Gets or sets the ID.
		/// </summary>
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

		/// <summary>
		/// Gets or sets the open shift assignment ID.
		/// </summary>
		public int OpenShiftAssignmentID
		{
			get
			{
				return openShiftAssignmentID;
			}
			set
			{
				if (openShiftAssignmentID != value)
				{
					openShiftAssignmentID = value;
					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Gets or sets the status value.
		/// </summary>
		public int StatusValue
		{
			get
			{
				return statusValue;
			}
			set
			{
				if (statusValue != value)
				{
					statusValue = value;
					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Gets or sets the employee.
		/// </summary>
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

		/// <summary>
		/// Gets or sets the date offset.
		/// </summary>
		public int DateOffset
		{
			get
			{
				return dateOffset;
			}
			set
			{
				if (dateOffset != value)
				{
					dateOffset = value;
					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Gets or sets the notes associated with this open shift assignment bid.
		/// </summary>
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

		/// <summary>
		/// Gets or sets the date this open shift assignment bid was created.
		/// </summary>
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

		/// <summary>
		/// Gets or sets the last date this open shift assignment bid was updated.
		/// </summary>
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


		/// <summary>
		/// Gets or sets the database row version for the open shift assignment bid.
		/// </summary>
		public byte[] DBRowVersion
		{
			get
			{
				return dBRowVersion;
			}
			set
			{
				if (dBRowVersion != value)
				{
					dBRowVersion = value;
					IsDirty = true;
				}
			}
		}
		#endregion


		#region overrides
		/// <summary>
		/// Determines whether or not the entity is dirty.
		/// </summary>
		public override bool IsDirty
		{
			get
			{
				bool isDirty = base.IsDirty;
				// The bid reports dirty if its own flag is set or the employee reports dirty. A
				// null employee counts as clean.
				isDirty |= employee != null && employee.IsDirty;
				return isDirty;
			}
		}


		/// <summary>
		/// Default ToString() method.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			string represent = string.Empty;
			// The bid displays as its employee's text. A null employee gives an empty string.
			represent += string.Format("{0}", employee);
			return represent;
		}
		#endregion


		#region Private Members

		private int id;
		private int openShiftAssignmentID;
		private int statusValue = (int)StatusEnum.Pending;
		private Employee employee;
		private int dateOffset;
		private string notes = string.Empty;
		private DateTime dateCreated = DateTime.Now;
		private DateTime lastUpdated = DateTime.Now;
		private byte[] dBRowVersion;

		#endregion
	}



}
