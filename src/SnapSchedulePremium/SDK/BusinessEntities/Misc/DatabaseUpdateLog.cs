/*
 * Holds one change-log record (table name, primary key, old and new record text, a delete flag and
 * timestamps) as a BaseEntity with change tracking. Every constructor ends by clearing IsDirty, so
 * a new or loaded record starts clean. Each property setter compares the new value with the stored
 * field and sets IsDirty only on a real change. Clone and CopyNew build a default instance, assign
 * through those setters, then clear IsDirty again.
 */
#pragma warning disable 1591

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Misc
{
	using System;

	using TORSATRA.Framework.SDK;
	using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities;
	using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;
	using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Misc;
	using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo;

	
	public class DatabaseUpdateLog : BaseEntity
	{
		#region Member Data
		
		private int id = 0;
		private string tableName = string.Empty;
		private int primaryKey = 0;
		/// <summary>
		/// DateUpdated starts at DateTime.Today, which is midnight of the current day, while the
		/// two audit stamps below start at DateTime.Now and keep the time of day.
		/// </summary>
		private DateTime dateUpdated = DateTime.Today;
		private bool isDeleteAction = false;
		private string oldRecordData = string.Empty;
		private string newRecordData = string.Empty;
		private DateTime dateCreated = DateTime.Now;
		private DateTime lastUpdated = DateTime.Now;
		/// <summary>
		/// Starts null. Its setter compares array references, so assigning a different array that
		/// holds the same bytes still marks the entity dirty.
		/// </summary>
		private byte[] dBRowVersion;
		
		#endregion
		#region Constructors
		
		public DatabaseUpdateLog()
		{
			this.id = 0;
			this.tableName = string.Empty;
			this.primaryKey = 0;
			this.dateUpdated = DateTime.Today;
			this.isDeleteAction = false;
			this.oldRecordData = string.Empty;
			this.newRecordData = string.Empty;
			this.dateCreated = DateTime.Now;
			this.lastUpdated = DateTime.Now;
			this.dBRowVersion = null;
			
			// SetDefaults runs after the explicit resets above, so anything it assigns wins over
			// them. IsDirty is cleared after it, so the instance starts clean whatever SetDefaults
			// touched.
			this.SetDefaults();
			this.IsDirty = false;
		}
		
		/// <summary>
		/// Chains to the default constructor first and then overwrites only the ID field directly,
		/// which bypasses the setter's dirty flag.
		/// </summary>
		public DatabaseUpdateLog(int id) : this()
		{
			this.id = id;
			this.IsDirty = false;
		}
		
		/// <summary>
		/// Writes every field directly, bypassing the setters' change checks. Null strings or a
		/// null array are stored as given.
		/// </summary>
		public DatabaseUpdateLog(int id, string tableName, int primaryKey, DateTime dateUpdated, bool isDeleteAction, string oldRecordData, string newRecordData, DateTime dateCreated, DateTime lastUpdated, byte[] dBRowVersion) : this ()
		{
			this.id = id;
			this.tableName = tableName;
			this.primaryKey = primaryKey;
			this.dateUpdated = dateUpdated;
			this.isDeleteAction = isDeleteAction;
			this.oldRecordData = oldRecordData;
			this.newRecordData = newRecordData;
			this.dateCreated = dateCreated;
			this.lastUpdated = lastUpdated;
			this.dBRowVersion = dBRowVersion;
			this.IsDirty = false;
		}
		#endregion		
		#region Clones
		
		public DatabaseUpdateLog Clone()
		{
			// Assigning through setters onto a default instance flags it dirty for every value
			// that differs from the defaults, and the final reset clears that. DBRowVersion ends
			// up as the same array reference, not a copy of its bytes.
			DatabaseUpdateLog databaseUpdateLog = new DatabaseUpdateLog();
			databaseUpdateLog.ID = this.id;
			databaseUpdateLog.TableName = this.tableName;
			databaseUpdateLog.PrimaryKey = this.primaryKey;
			databaseUpdateLog.DateUpdated = this.dateUpdated;
			databaseUpdateLog.IsDeleteAction = this.isDeleteAction;
			databaseUpdateLog.OldRecordData = this.oldRecordData;
			databaseUpdateLog.NewRecordData = this.newRecordData;
			databaseUpdateLog.DateCreated = this.dateCreated;
			databaseUpdateLog.LastUpdated = this.lastUpdated;
			databaseUpdateLog.DBRowVersion = this.dBRowVersion;
			databaseUpdateLog.IsDirty = false;
			
			return databaseUpdateLog;
		}
		
		/// <summary>
		/// Same as Clone except that ID is forced to 0. The result has no identity but keeps the
		/// source's DateCreated, LastUpdated and DBRowVersion.
		/// </summary>
		public DatabaseUpdateLog CopyNew()
		{
			DatabaseUpdateLog databaseUpdateLog = new DatabaseUpdateLog();
			databaseUpdateLog.ID = 0;
			databaseUpdateLog.TableName = this.tableName;
			databaseUpdateLog.PrimaryKey = this.primaryKey;
			databaseUpdateLog.DateUpdated = this.dateUpdated;
			databaseUpdateLog.IsDeleteAction = this.isDeleteAction;
			databaseUpdateLog.OldRecordData = this.oldRecordData;
			databaseUpdateLog.NewRecordData = this.newRecordData;
			databaseUpdateLog.DateCreated = this.dateCreated;
			databaseUpdateLog.LastUpdated = this.lastUpdated;
			databaseUpdateLog.DBRowVersion = this.dBRowVersion;
			databaseUpdateLog.IsDirty = false;
			
			return databaseUpdateLog;
		}
		#endregion Clones
		
		#region Properties

		public int ID
		{
			get { return id; }

			set
			{
				// All setters here follow one rule: write and flag dirty only on a real change.
				// Assigning 5 to an ID that is already 5 leaves IsDirty as it was.
				if (id != value)
				{
					id = value;
					this.IsDirty = true;
				}
			}
		}
		
		public string TableName
		{
			get { return tableName; }

			set
			{
				if (tableName != value)
				{
					tableName = value;
					this.IsDirty = true;
				}
			}
		}
		
		public int PrimaryKey
		{
			get { return primaryKey; }

			set
			{
				if (primaryKey != value)
				{
					primaryKey = value;
					this.IsDirty = true;
				}
			}
		}
		
		public DateTime DateUpdated
		{
			get { return dateUpdated; }

			set
			{
				if (dateUpdated != value)
				{
					dateUpdated = value;
					this.IsDirty = true;
				}
			}
		}
		
		public bool IsDeleteAction
		{
			get { return isDeleteAction; }

			set
			{
				if (isDeleteAction != value)
				{
					isDeleteAction = value;
					this.IsDirty = true;
				}
			}
		}
		
		public string OldRecordData
		{
			get { return oldRecordData; }

			set
			{
				if (oldRecordData != value)
				{
					oldRecordData = value;
					this.IsDirty = true;
				}
			}
		}
		
		public string NewRecordData
		{
			get { return newRecordData; }

			set
			{
				if (newRecordData != value)
				{
					newRecordData = value;
					this.IsDirty = true;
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
					this.IsDirty = true;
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
					this.IsDirty = true;
				}
			}
		}
		
		public byte[] DBRowVersion
		{
			get { return dBRowVersion; }
			set
			{
				if (dBRowVersion != value)
				{
					dBRowVersion = value;
					this.IsDirty = true;
				}
			}
		}

		#endregion
		

		public override bool IsDirty
		{
			get
			{
				bool isValid = base.IsDirty;
			
			
				return isValid;
			}
		}

		#region ToString
		public override string ToString()
		{
			string tmp = string.Empty;

			
			return tmp;
		}
		#endregion
	}
}
