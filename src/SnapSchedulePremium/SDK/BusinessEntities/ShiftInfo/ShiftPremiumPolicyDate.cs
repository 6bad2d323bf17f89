using System;
using System.Data.SqlClient;
using TORSATRA.Framework.SDK.Schema;
using TORSATRA.SnapSchedulePremium.SDK;

namespace TORSATRA.SnapSchedulePremium.SDK
{
	namespace BusinessEntities.ShiftInfo
	{


		/// <summary>
        /// Business entity object ShiftPremiumPolicyDate provides the properties for the underlying ShiftPremiumPolicyDate table.
        /// </summary>
		public partial class ShiftPremiumPolicyDate: TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base.BaseEntity
		{
			#region Entity Member Variables

			private int id;
            private int shiftPremiumPolicyID;
            private byte[] dBRowVersion;
            /// <summary>
            /// Date defaults to midnight today. The created and updated stamps default to the
            /// current time.
            /// </summary>
            private DateTime date = DateTime.Today;
            private DateTime dateCreated = DateTime.Now;
            private DateTime lastUpdated = DateTime.Now;


			#endregion
			#region Constructors

			public ShiftPremiumPolicyDate()
			{
                
                id = 0;
                shiftPremiumPolicyID = 0;
                date = DateTime.Today;
                dateCreated = DateTime.Now;
                lastUpdated = DateTime.Now;
                dBRowVersion = null;
                

				// SetDefaults runs after the field values are set, and the dirty flag is cleared
				// after it, so defaults never count as changes.
				SetDefaults();
				// Im initialized now!
				base.IsDirty = false;
			}

            public ShiftPremiumPolicyDate(int id): this()
			{
                // The field is set directly, which skips the ID setter, and the dirty flag is
                // cleared again so the entity counts as loaded.
                this.id = id;
				// indicate that this object is not dirty any more
                // because the data is now in synch with the database
				base.IsDirty = false;
            }

                    public ShiftPremiumPolicyDate(
                        int id, 
                        int shiftPremiumPolicyID, 
                        DateTime date, 
                        DateTime dateCreated, 
                        DateTime lastUpdated, 
                        byte[] dBRowVersion)
                        : this()
                    {
                        this.id = id;
                        this.shiftPremiumPolicyID = shiftPremiumPolicyID;
                        this.date = date;
                        this.dateCreated = dateCreated;
                        this.lastUpdated = lastUpdated;
                        this.dBRowVersion = dBRowVersion;

						// indicate that this object is not dirty any more
                        // because the data is now in synch with the database
                        base.IsDirty = false;
                    }

			#endregion
			#region Methods

            /// <summary>
            /// Copys all the properties and attributes from this instance into a new instance.
            /// </summary>
            /// <returns></returns>
            public ShiftPremiumPolicyDate Clone()
            {
                // Each property setter in the initializer marks the copy dirty. IsDirty = false
                // must come last to reset that.
                return new ShiftPremiumPolicyDate() { 
                                    ID = this.id,
                                                            ShiftPremiumPolicyID = this.shiftPremiumPolicyID,
                                                            Date = this.date,
                                                            DateCreated = this.dateCreated,
                                                            LastUpdated = this.lastUpdated,
                                                            DBRowVersion = this.dBRowVersion,
                                                             IsDirty = false };
            }

            /// <summary>
            /// Copy all the properties and attributes except the ID from this instance into a new instance.
            /// </summary>
            /// <returns></returns>
            public ShiftPremiumPolicyDate CopyNew()
            {
                return new ShiftPremiumPolicyDate() { 
                    ID = 0,
                                                            ShiftPremiumPolicyID = this.shiftPremiumPolicyID,
                                                            Date = this.date,
                                                            DateCreated = this.dateCreated,
                                                            LastUpdated = this.lastUpdated,
                                                            DBRowVersion = this.dBRowVersion,
                                                             IsDirty = false };
            }

			#endregion
			#region Properties

            /// <summary>
            /// Indicates whether some of the values in this object 
            /// need to be persisted to the database.
            /// </summary>
            /// <value></value>
            public override bool IsDirty
            {
                get { 
					bool bRet = base.IsDirty;

                    return bRet;
                }
            }
                    
			/// <summary>
            /// Stores the value of the ID property in a private variable.
            /// 
            /// </summary>
            /// <value></value>
			public int ID
			{
                get
				{
					return this.id;
				}
				set
				{
					// The value is compared first, so assigning the same value leaves the dirty
					// flag unchanged.
					if (this.id != value)
					{
						this.id = value;
						base.IsDirty = true;
					}
				}
			}

			/// <summary>
            /// Stores the value of the ShiftPremiumPolicyID property in a private variable.
            /// 
            /// </summary>
            /// <value></value>
			public int ShiftPremiumPolicyID
			{
                get
				{
					return this.shiftPremiumPolicyID;
				}
				set
				{
					if (this.shiftPremiumPolicyID != value)
					{
						this.shiftPremiumPolicyID = value;
						base.IsDirty = true;
					}
				}
			}

			/// <summary>
            /// Stores the value of the Date property in a private variable.
            /// 
            /// </summary>
            /// <value></value>
			public DateTime Date
			{
               
                    get
				    {
					    return this.date;
				    }
				    set
				    {
					    if (this.date != value)
					    {
						    this.date = value;
						    base.IsDirty = true;
					    }
				    }
			   

			}

			/// <summary>
            /// Stores the value of the DateCreated property in a private variable.
            /// 
            /// </summary>
            /// <value></value>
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
						    base.IsDirty = true;
					    }
				    }
			   

			}

			/// <summary>
            /// Stores the value of the LastUpdated property in a private variable.
            /// 
            /// </summary>
            /// <value></value>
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
						    base.IsDirty = true;
					    }
				    }
			   

			}

			/// <summary>
            /// Stores the value of the DBRowVersion property in a private variable.
            /// 
            /// </summary>
            /// <value></value>
			public byte[] DBRowVersion
			{
                get
				{
					return this.dBRowVersion;
				}
				set
				{
					// This compares array references, so a new array with the same bytes still
					// marks the entity dirty.
					if (this.dBRowVersion != value)
					{
						this.dBRowVersion = value;
						base.IsDirty = true;
					}
				}
			}

			#endregion

			#region ToString

			public override string ToString()
			{
				string s = String.Empty;
				// The date is formatted with the current culture's short date pattern, so the text
				// differs by locale.
				s += String.Format("{0}",this.date.ToShortDateString());
				return s;
			}

			#endregion
		}
	}
}
