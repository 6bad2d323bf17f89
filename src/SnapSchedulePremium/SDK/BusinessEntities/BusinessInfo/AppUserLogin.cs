#region Namespace & Using Directives
using System;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;

#endregion
#if !COMPACTFRAMEWORK

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.BusinessInfo
{
	public class AppUserLogin : TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base.BaseEntity
	{
		#region Fields (8)

		private int id;
		private bool isLoggedIn;
		private AppUser appUser;
		private string machineName = string.Empty;
		private string machineHash = string.Empty;
		private DateTime dateCreated = DateTime.Now;
		private DateTime lastUpdated = DateTime.Now;
		private byte[] dBRowVersion;

		#endregion Fields
		

		#region Constructors (4)

		public AppUserLogin()
		{
			this.id = 0;
			this.isLoggedIn = false;
			this.appUser = new AppUser();
			this.machineName = string.Empty;
			this.machineHash = string.Empty;
			this.dateCreated = DateTime.Now;
			this.lastUpdated = DateTime.Now;
			this.dBRowVersion = null;

			this.SetDefaults();

			this.IsDirty = false;
		}
		
		public AppUserLogin(AppUser appUser)
		{
			
			this.id = 0;
			this.isLoggedIn = false;
			this.appUser = appUser;
			this.machineName = string.Empty;
			this.machineHash = string.Empty;
			this.dateCreated = DateTime.Now;
			this.lastUpdated = DateTime.Now;
			this.dBRowVersion = null;

			this.SetDefaults();

			this.IsDirty = false;
		}

		public AppUserLogin(int id) : this()
		{
			this.id = id;
			this.IsDirty = false;
		}

		public AppUserLogin(int id, bool isLoggedIn, AppUser appUser, string machineName, string machineHash, System.DateTime dateCreated, System.DateTime lastUpdated, byte[] dBRowVersion) : this()
		{
			this.id = id;
			this.isLoggedIn = isLoggedIn;
			this.appUser = appUser;
			this.machineName = machineName;
			this.machineHash = machineHash;
			this.dateCreated = dateCreated;
			this.lastUpdated = lastUpdated;
			this.dBRowVersion = dBRowVersion;
			this.IsDirty = false;
		}

		#endregion Constructors
		

		#region Methods (3)

		public AppUserLogin Clone()
		{
			return new AppUserLogin(this.appUser)
			{ 
				ID = this.id,
				IsLoggedIn = this.isLoggedIn,
				AppUser = this.appUser.Clone(),
				MachineName = this.machineName,
				MachineHash = this.machineHash,
				DateCreated = this.dateCreated,
				LastUpdated = this.lastUpdated,
				DBRowVersion = this.dBRowVersion,
				IsDirty = false
			};
		}

		public AppUserLogin CopyNew()
		{
			return new AppUserLogin(this.appUser)
			{ 
				ID = 0,
				IsLoggedIn = this.isLoggedIn,
				AppUser = this.appUser.Clone(),
				MachineName = this.machineName,
				MachineHash = this.machineHash,
				DateCreated = this.dateCreated,
				LastUpdated = this.lastUpdated,
				DBRowVersion = this.dBRowVersion,
				IsDirty = false
			};
		}

		public override string ToString()
		{
			string result = string.Empty;
			result += string.Format("IsLoggedIn={0}", this.isLoggedIn );

			return result;
		}

		#endregion Methods

		#region Properties (9)

		/// <summary>
		/// Get/set the current AppUserLogin's ID.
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
		/// Get/set the current AppUserLogin's IsLoggedIn.
		/// </summary>
		public bool IsLoggedIn
		{
			get
			{
				return this.isLoggedIn;
			}
			set
			{								
				if (this.isLoggedIn != value)
				{
					this.isLoggedIn = value;
					this.IsDirty = true;
				}
			}
		}
		
		/// <summary>
		/// Get/set the current AppUserLogin's AppUser.
		/// </summary>
		public AppUser AppUser
		{
			get
			{
				return this.appUser;
			}
			set
			{
				if ( ( (object) this.appUser) != ( (object) value ) )
				{
					this.appUser = value;
					this.IsDirty = true;
				}
			}
		}
		
		/// <summary>
		/// Get/set the current AppUserLogin's MachineName.
		/// </summary>
		public string MachineName
		{
			get
			{
				return this.machineName;
			}
			set
			{								
				if (this.machineName != value)
				{
					this.machineName = value;
					this.IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Get/set the current AppUserLogin's MachineHash.
		/// </summary>
		public string MachineHash
		{
			get
			{
				return this.machineHash;
			}
			set
			{								
				if (this.machineHash != value)
				{
					this.machineHash = value;
					this.IsDirty = true;
				}
			}
		}
		
		/// <summary>
		/// Get/set the current AppUserLogin's DateCreated.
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
		/// Get/set the current AppUserLogin's LastUpdated.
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
		/// Get/set the current AppUserLogin's DB RowVersion.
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
				
				result |= ( this.appUser != null && this.appUser.IsDirty ); 
				return result;
			}
		}

		#endregion Properties

	} // End of AppUserLogin Class
}
#endif
