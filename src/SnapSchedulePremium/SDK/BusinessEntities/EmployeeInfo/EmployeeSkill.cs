#region Namespace & Using Directives
using System;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;

#endregion
#if !COMPACTFRAMEWORK

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.EmployeeInfo
{
	public class EmployeeSkill : TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base.BaseEntity
	{
		#region Fields (8)

		private int id;
		private int employeeID;
		private Definition skill;
		private DateTime acquisitionDate = DateTime.Today;
		public bool IsExpired()
		{
			return IsExpired(DateTime.Today);
		}

		public bool IsExpired(DateTime date)
		{
			bool result = false;
			if ( this.expirationDate != Sql.NullDate  )
				result = date >= this.expirationDate.Date;
			return result;
		}
		private DateTime expirationDate = DateTime.Today;
		private DateTime dateCreated = DateTime.Now;
		private DateTime lastUpdated = DateTime.Now;
		private byte[] dBRowVersion;

		#endregion Fields
		

		#region Constructors (4)

		public EmployeeSkill()
		{
			this.id = 0;
			this.employeeID = 0;
			this.skill = new Definition();
			this.acquisitionDate = DateTime.Today;
			this.expirationDate = DateTime.Today;
			this.dateCreated = DateTime.Now;
			this.lastUpdated = DateTime.Now;
			this.dBRowVersion = null;

			this.SetDefaults();

			this.IsDirty = false;
		}
		
		public EmployeeSkill(Definition skill)
		{
			
			this.id = 0;
			this.employeeID = 0;
			this.skill = skill;
			this.acquisitionDate = DateTime.Today;
			this.expirationDate = DateTime.Today;
			this.dateCreated = DateTime.Now;
			this.lastUpdated = DateTime.Now;
			this.dBRowVersion = null;

			this.SetDefaults();

			this.IsDirty = false;
		}

		public EmployeeSkill(int id) : this()
		{
			this.id = id;
			this.IsDirty = false;
		}

		public EmployeeSkill(int id, int employeeID, Definition skill, System.DateTime acquisitionDate, System.DateTime expirationDate, System.DateTime dateCreated, System.DateTime lastUpdated, byte[] dBRowVersion) : this()
		{
			this.id = id;
			this.employeeID = employeeID;
			this.skill = skill;
			this.acquisitionDate = acquisitionDate;
			this.expirationDate = expirationDate;
			this.dateCreated = dateCreated;
			this.lastUpdated = lastUpdated;
			this.dBRowVersion = dBRowVersion;
			this.IsDirty = false;
		}

		#endregion Constructors
		

		#region Methods (3)

		public EmployeeSkill Clone()
		{
			return new EmployeeSkill( this.skill)
			{ 
				ID = this.id,
				EmployeeID = this.employeeID,
				Skill = this.skill.Clone(),
				AcquisitionDate = this.acquisitionDate,
				ExpirationDate = this.expirationDate,
				DateCreated = this.dateCreated,
				LastUpdated = this.lastUpdated,
				DBRowVersion = this.dBRowVersion,
				IsDirty = false
			};
		}

		public EmployeeSkill CopyNew()
		{
			return new EmployeeSkill( this.skill)
			{ 
				ID = 0,
				EmployeeID = this.employeeID,
				Skill = this.skill.Clone(),
				AcquisitionDate = this.acquisitionDate,
				ExpirationDate = this.expirationDate,
				DateCreated = this.dateCreated,
				LastUpdated = this.lastUpdated,
				DBRowVersion = this.dBRowVersion,
				IsDirty = false
			};
		}

		public override string ToString()
		{
			string result = string.Empty;
			result += string.Format("{0}", this.employeeID );

			return result;
		}

		#endregion Methods

		#region Properties (9)

		/// <summary>
		/// Get/set the current EmployeeSkill's ID.
		/// </summary>
		public int ID
		{
			get
			{
				return this.id;
			}
			set
			{								
				if (this.id != value)
				{
					this.id = value;
					this.IsDirty = true;
				}
			}
		}
		
		/// <summary>
		/// Get/set the current EmployeeSkill's EmployeeID.
		/// </summary>
		public int EmployeeID
		{
			get
			{
				return this.employeeID;
			}
			set
			{								
				if (this.employeeID != value)
				{
					this.employeeID = value;
					this.IsDirty = true;
				}
			}
		}
		
		/// <summary>
		/// Get/set the current EmployeeSkill's Skill.
		/// </summary>
		public Definition Skill
		{
			get
			{
				return this.skill;
			}
			set
			{
				if ( ( (object) this.skill) != ( (object) value ) )
				{
					this.skill = value;
					this.IsDirty = true;
				}
			}
		}
		
		/// <summary>
		/// Get/set the current EmployeeSkill's AcquisitionDate.
		/// </summary>
		public DateTime AcquisitionDate
		{
			get
			{
				return this.acquisitionDate;
			}
			set
			{								
				if (this.acquisitionDate != value)
				{
					this.acquisitionDate = value;
					this.IsDirty = true;
				}
			}
		}
		
		/// <summary>
		/// Get/set the current EmployeeSkill's ExpirationDate.
		/// </summary>
		public DateTime ExpirationDate
		{
			get
			{
				return this.expirationDate;
			}
			set
			{								
				if (this.expirationDate != value)
				{
					this.expirationDate = value;
					this.IsDirty = true;
				}
			}
		}
		
		/// <summary>
		/// Get/set the current EmployeeSkill's DateCreated.
		/// </summary>
		public DateTime DateCreated
		{
			get
			{
				return this.dateCreated;
			}
			set
			{								
				if (this.dateCreated != value)
				{
					this.dateCreated = value;
					this.IsDirty = true;
				}
			}
		}
		
		/// <summary>
		/// Get/set the current EmployeeSkill's LastUpdated.
		/// </summary>
		public DateTime LastUpdated
		{
			get
			{
				return this.lastUpdated;
			}
			set
			{								
				if (this.lastUpdated != value)
				{
					this.lastUpdated = value;
					this.IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Get/set the current EmployeeSkill's DB RowVersion.
		/// </summary>
		public byte[] DBRowVersion
		{
			get
			{
				return this.dBRowVersion;
			}
			set
			{								
				if (this.dBRowVersion != value)
				{
					this.dBRowVersion = value;
					this.IsDirty = true;
				}
			}
		}
		
		/// <summary>
		/// Check if any field has been modified.
		/// </summary>
		public override bool IsDirty
		{
			get
			{
				bool result = base.IsDirty;
				
				result |= ( this.skill != null && this.skill.IsDirty ); 
				return result;
			}
		}

		#endregion Properties

	} // End of EmployeeSkill Class

}
#endif
