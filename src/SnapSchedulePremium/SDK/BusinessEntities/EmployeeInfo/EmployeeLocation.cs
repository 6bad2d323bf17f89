using System;

using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.BusinessInfo;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.EmployeeInfo
{
	//****************************************************************************
	/// <summary>
	/// EmployeeLocation Entity
	/// </summary>
	//****************************************************************************
	[System.CodeDom.Compiler.GeneratedCodeAttribute("TORSATRA System Designer - Design Version: 16  CodeGen Version: 15", "")]
	public class EmployeeLocation : BaseEntity
	{
		private int						id							= 0;
		private int						employeeID					= 0;
		private Location				location					= null;
		private bool					isHome						= false;
		private DateTime				dateCreated					= DateTime.Now;
		private DateTime				lastUpdated					= DateTime.Now;
		private byte[]					dBRowVersion				= null;

		/// <summary>
		/// Default constructor
		/// </summary>
		public EmployeeLocation() : base()
		{
			location			= new Location();

			SetDefaults();

			IsDirty				= false;
		}

		/// <summary>
		/// Constructor that takes all required values
		/// </summary>
		/// <param name="location">Location</param>
		public EmployeeLocation(Location location) : base()
		{
			this.location		= location;

			SetDefaults();

			IsDirty				= false;
		}

		/// <summary>
		/// Cloning constructor used internally
		/// </summary>
		/// <param name="id">EmployeeLocation ID</param>
		public EmployeeLocation(int id) : this()
		{
			this.id		= id;

			this.IsDirty  = false;
		}

		/// <summary>
		/// Constructor to be used only by DataManager
		/// </summary>
		/// <param name="id">EmployeeLocation ID</param>
		/// <param name="employeeID">Employee's ID</param>
		/// <param name="location">Location</param>
		/// <param name="isHome">Is the Home Location?</param>
		/// <param name="dateCreated">Date Created</param>
		/// <param name="lastUpdated">Last Updated</param>
		/// <param name="dBRowVersion">Database Row Version</param>
		public EmployeeLocation(int id, int employeeID, Location location, bool isHome, DateTime dateCreated, DateTime lastUpdated, byte[] dBRowVersion) : this()
		{
			this.id					= id;
			this.employeeID			= employeeID;
			this.location			= location;
			this.isHome				= isHome;
			this.dateCreated		= dateCreated;
			this.lastUpdated		= lastUpdated;
			this.dBRowVersion		= dBRowVersion;

			IsDirty					= false;
		}

		/// <summary>
		/// Clone this EmployeeLocation
		/// </summary>
		/// <returns>A copy of this EmployeeLocation</returns>
		public EmployeeLocation Clone()
		{
			return new EmployeeLocation(location)	{ ID					= this.id,
													EmployeeID				= this.employeeID,
													Location				= this.location.Clone(),
													IsHome					= this.isHome,
													DateCreated				= this.dateCreated,
													LastUpdated				= this.lastUpdated,
													DBRowVersion			= this.dBRowVersion,
													IsDirty					= false };
		}

		/// <summary>
		/// Copy this EmployeeLocation and clear the ID
		/// </summary>
		/// <returns>A new copy of this EmployeeLocation with a ID of 0 and dates the same as current</returns>
		public EmployeeLocation CopyNew()
		{
			return new EmployeeLocation(location)	{ ID					= 0,
													EmployeeID				= this.employeeID,
													Location				= this.location.Clone(),
													IsHome					= this.isHome,
													DateCreated				= this.dateCreated,
													LastUpdated				= this.lastUpdated,
													DBRowVersion			= this.dBRowVersion,
													IsDirty					= false };
		}

		/// <summary>
		/// EmployeeLocation ID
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
		/// Location
		/// </summary>
		public Location Location
		{
			get
			{
				return location;
			}
			set
			{
				if( location != value )
				{
					location = value;

					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Is the Home Location?
		/// </summary>
		public bool IsHome
		{
			get
			{
				return isHome;
			}
			set
			{
				if( isHome != value )
				{
					isHome = value;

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

				if( ( location != null ) &&
					( location.IsDirty == true ) )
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
