using System;

using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.EmployeeInfo
{
	//****************************************************************************
	/// <summary>
	/// EmployeeAssignmentReason Entity
	/// </summary>
	//****************************************************************************
	[System.CodeDom.Compiler.GeneratedCodeAttribute("TORSATRA System Designer - Design Version: 16  CodeGen Version: 15", "")]
	public class EmployeeAssignmentReason : BaseEntity
	{
		private int							id							= 0;
		private int							employeeID					= 0;
		private Definition					assignmentReason			= null;
		private DateTime					dateCreated					= DateTime.Now;
		private DateTime					lastUpdated					= DateTime.Now;
		private byte[]						dBRowVersion				= null;

		/// <summary>
		/// Default constructor
		/// </summary>
		public EmployeeAssignmentReason() : base()
		{
			assignmentReason		= new Definition();

			SetDefaults();

			IsDirty					= false;
		}

		/// <summary>
		/// Constructor that takes all required values
		/// </summary>
		/// <param name="assignmentReason">Assignment Reason</param>
		public EmployeeAssignmentReason(Definition assignmentReason) : base()
		{
			this.assignmentReason	= assignmentReason;

			SetDefaults();

			IsDirty					= false;
		}

		/// <summary>
		/// Cloning constructor used internally
		/// </summary>
		/// <param name="id">EmployeeAssignmentReason ID</param>
		public EmployeeAssignmentReason(int id) : this()
		{
			this.id		= id;

			this.IsDirty  = false;
		}

		/// <summary>
		/// Constructor to be used only by DataManager
		/// </summary>
		/// <param name="id">EmployeeAssignmentReason ID</param>
		/// <param name="employeeID">Employee's ID</param>
		/// <param name="assignmentReason">Assignment Reason</param>
		/// <param name="dateCreated">Date Created</param>
		/// <param name="lastUpdated">Last Updated</param>
		/// <param name="dBRowVersion">Database Row Version</param>
		public EmployeeAssignmentReason(int id, int employeeID, Definition assignmentReason, DateTime dateCreated, DateTime lastUpdated, byte[] dBRowVersion) : this()
		{
			this.id					= id;
			this.employeeID			= employeeID;
			this.assignmentReason	= assignmentReason;
			this.dateCreated		= dateCreated;
			this.lastUpdated		= lastUpdated;
			this.dBRowVersion		= dBRowVersion;

			IsDirty					= false;
		}

		/// <summary>
		/// Clone this EmployeeAssignmentReason
		/// </summary>
		/// <returns>A copy of this EmployeeAssignmentReason</returns>
		public EmployeeAssignmentReason Clone()
		{
			return new EmployeeAssignmentReason(assignmentReason)	{ ID					= this.id,
													EmployeeID				= this.employeeID,
													AssignmentReason		= this.assignmentReason.Clone(),
													DateCreated				= this.dateCreated,
													LastUpdated				= this.lastUpdated,
													DBRowVersion			= this.dBRowVersion,
													IsDirty					= false };
		}

		/// <summary>
		/// Copy this EmployeeAssignmentReason and clear the ID
		/// </summary>
		/// <returns>A new copy of this EmployeeAssignmentReason with a ID of 0 and dates the same as current</returns>
		public EmployeeAssignmentReason CopyNew()
		{
			return new EmployeeAssignmentReason(assignmentReason)	{ ID					= 0,
													EmployeeID				= this.employeeID,
													AssignmentReason		= this.assignmentReason.Clone(),
													DateCreated				= this.dateCreated,
													LastUpdated				= this.lastUpdated,
													DBRowVersion			= this.dBRowVersion,
													IsDirty					= false };
		}

		/// <summary>
		/// EmployeeAssignmentReason ID
		/// </summary>
		public int ID
		{
			get
			{
				return id;
			}
			set
			{
				if( id != value )
				{
					id = value;

					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Employee's ID
		/// </summary>
		public int EmployeeID
		{
			get
			{
				return employeeID;
			}
			set
			{
				if( employeeID != value )
				{
					employeeID = value;

					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Assignment Reason
		/// </summary>
		public Definition AssignmentReason
		{
			get
			{
				return assignmentReason;
			}
			set
			{
				if( assignmentReason != value )
				{
					assignmentReason = value;

					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Date Created
		/// </summary>
		public DateTime DateCreated
		{
			get
			{
				return dateCreated;
			}
			set
			{
				if( dateCreated != value )
				{
					dateCreated = value;

					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Last Updated
		/// </summary>
		public DateTime LastUpdated
		{
			get
			{
				return lastUpdated;
			}
			set
			{
				if( lastUpdated != value )
				{
					lastUpdated = value;

					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Database Row Version
		/// </summary>
		public byte[] DBRowVersion
		{
			get
			{
				return dBRowVersion;
			}
			set
			{
				if( dBRowVersion != value )
				{
					dBRowVersion = value;

					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Determines if an entity is dirty.
		/// </summary>
		public override bool IsDirty
		{
			get
			{
				bool						temp					= base.IsDirty;

				if( ( assignmentReason != null ) &&
					( assignmentReason.IsDirty == true ) )
				{
					temp	= true;
				}

				return temp;
			}
		}

		/// <summary>
		/// Returns natural type string
		/// </summary>
		/// <returns>String representation of this object</returns>
		public override string ToString()
		{
			string						temp					= string.Empty;

			temp	+= string.Format( "{0}", employeeID );

			return temp;
		}
	}
}
