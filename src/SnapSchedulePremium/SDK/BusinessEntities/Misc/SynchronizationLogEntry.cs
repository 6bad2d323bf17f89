using System;
using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Misc
{
	/// <summary>
	/// An entry of a synchronization log.
	/// </summary>
	public class SynchronizationLogEntry : BaseEntity
	{
		#region Constructors

		/// <summary>
		/// Constructs a new SynchronizationLogEntry.
		/// </summary>
		public SynchronizationLogEntry()
		{
			// Keys and tick values start at 0, and text starts empty, to mean "not set". The two
			// Definition objects are placeholders until real ones are assigned.
			id = 0;
			synchronizationLogID = 0;
			synchronizationEntityType = new Definition();
			synchronizationAction = new Definition();
			localKey = 0;
			localDescription = string.Empty;
			// The tick fields are long so they can hold DateTime.Ticks values, counted in
			// 100-nanosecond units, for either side.
			localLastUpdatedTicks = 0;
			remoteKey = 0;
			remoteGuid = string.Empty;
			remoteDescription = string.Empty;
			remoteLastUpdatedTicks = 0;
			dateCreated = DateTime.Now;
			lastUpdated = DateTime.Now;
			dBRowVersion = null;
			SetDefaults();
			IsDirty = false;
		}

		/// <summary>
		/// Constructs a new SynchronizationLogEntry.
		/// </summary>
		/// <param name="synchronizationEntityType">A reference to the synchronization entity type.</param>
		/// <param name="synchronizationAction">A reference to the synchronization action.</param>
		public SynchronizationLogEntry(Definition synchronizationEntityType, Definition synchronizationAction)
		{
			id = 0;
			synchronizationLogID = 0;
			// The caller's Definition objects are stored by reference, and their dirty state feeds
			// IsDirty.
			this.synchronizationEntityType = synchronizationEntityType;
			this.synchronizationAction = synchronizationAction;
			localKey = 0;
			localDescription = string.Empty;
			localLastUpdatedTicks = 0;
			remoteKey = 0;
			remoteGuid = string.Empty;
			remoteDescription = string.Empty;
			remoteLastUpdatedTicks = 0;
			dateCreated = DateTime.Now;
			lastUpdated = DateTime.Now;
			dBRowVersion = null;
			SetDefaults();
			IsDirty = false;
		}

		/// <summary>
		/// Constructs a new SynchronizationLogEntry.
		/// </summary>
		/// <param name="id">The ID of the synchronization log entry.</param>
		public SynchronizationLogEntry(int id)
			: this()
		{
			this.id = id;
			IsDirty = false;
		}


		/// <summary>
		/// Constructs a new SynchronizationLogEntry.
		/// </summary>
		/// <param name="id">The ID of the synchronization log entry.</param>
		/// <param name="synchronizationLogID">The associated synchronization log ID.</param>
		/// <param name="synchronizationEntityType">A reference to the synchronization entity type.</param>
		/// <param name="synchronizationAction">A reference to the synchronization action.</param>
		/// <param name="localKey">A reference to the local key.</param>
		/// <param name="localDescription">A reference to the local description.</param>
		/// <param name="localLastUpdatedTicks">A reference to the local last updated ticks.</param>
		/// <param name="remoteKey">A reference to the remote key.</param>
		/// <param name="remoteGuid">A reference to the remote GUID.</param>
		/// <param name="remoteDescription">A reference to the remote description.</param>
		/// <param name="remoteLastUpdatedTicks">A reference to the remote last updated ticks.</param>
		/// <param name="dateCreated">The system information indicating when this synchronization log entry was created.</param>
		/// <param name="lastUpdated">The system information indicating when this synchronization log entry was last 
		/// updated.</param>
		/// <param name="dBRowVersion">The row version as defined in the database (used for concurrency checks).</param>
		public SynchronizationLogEntry
			(
				int id, 
				int synchronizationLogID, Definition synchronizationEntityType, 
				Definition synchronizationAction, int localKey, string localDescription,
				long localLastUpdatedTicks, int remoteKey, string remoteGuid,
				string remoteDescription, long remoteLastUpdatedTicks, DateTime dateCreated,
				DateTime lastUpdated, byte[] dBRowVersion
			)
			: this()
		{
			// Chains to the parameterless constructor first, so its placeholder Definitions are
			// built and then overwritten. IsDirty is reset afterwards because the defaults pass
			// may have raised it.
			this.id = id;
			this.synchronizationLogID = synchronizationLogID;
			this.synchronizationEntityType = synchronizationEntityType;
			this.synchronizationAction = synchronizationAction;
			this.localKey = localKey;
			this.localDescription = localDescription;
			this.localLastUpdatedTicks = localLastUpdatedTicks;
			this.remoteKey = remoteKey;
			this.remoteGuid = remoteGuid;
			this.remoteDescription = remoteDescription;
			this.remoteLastUpdatedTicks = remoteLastUpdatedTicks;
			this.dateCreated = dateCreated;
			this.lastUpdated = lastUpdated;
			this.dBRowVersion = dBRowVersion;
			IsDirty = false;
		}

		#endregion


		#region Methods

		/// <summary>
		/// Clones the synchronization log entry.
		/// </summary>
		/// <returns>The cloned synchronization log entry.</returns>
		public SynchronizationLogEntry Clone()
		{
			// The constructor seeds shared Definitions, and the initializer replaces them with
			// clones. Those replacements raise the dirty flag, so IsDirty = false must remain the
			// final assignment.
			return new SynchronizationLogEntry
				(
					synchronizationEntityType, synchronizationAction
				)
				{
					ID = id,
					SynchronizationLogID = synchronizationLogID,
					SynchronizationEntityType = synchronizationEntityType.Clone(),
					SynchronizationAction = synchronizationAction.Clone(),
					LocalKey = localKey,
					LocalDescription = localDescription,
					LocalLastUpdatedTicks = localLastUpdatedTicks,
					RemoteKey = remoteKey,
					RemoteGuid = remoteGuid,
					RemoteDescription = remoteDescription,
					RemoteLastUpdatedTicks = remoteLastUpdatedTicks,
					DateCreated= dateCreated,
					LastUpdated = lastUpdated,
					DBRowVersion = dBRowVersion,
					IsDirty = false
				};
		}


		/// <summary>
		/// Copies the synchronization log entry as a new synchronization log entry.  The new 
		/// synchronization log entry will not exist in the data store until saved.
		/// </summary>
		/// <returns>The copied (new) synchronization log entry.</returns>
		public SynchronizationLogEntry CopyNew()
		{
			return new SynchronizationLogEntry
				(
					synchronizationEntityType, synchronizationAction
				)
				{
					// ID 0 marks the copy as not yet stored. The log ID, the local and remote
					// keys, the ticks, the dates and DBRowVersion all carry over, so the copy
					// still points at the same synchronization log.
					ID = 0,
					SynchronizationLogID = synchronizationLogID,
					SynchronizationEntityType = synchronizationEntityType.Clone(),
					SynchronizationAction = synchronizationAction.Clone(),
					LocalKey = localKey,
					LocalDescription = localDescription,
					LocalLastUpdatedTicks = localLastUpdatedTicks,
					RemoteKey = remoteKey,
					RemoteGuid = remoteGuid,
					RemoteDescription = remoteDescription,
					RemoteLastUpdatedTicks = remoteLastUpdatedTicks,
					DateCreated= dateCreated,
					LastUpdated = lastUpdated,
					DBRowVersion = dBRowVersion,
					IsDirty = false
				};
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
		/// Gets or sets the synchronization log ID.
		/// </summary>
		public int SynchronizationLogID
		{
			get
			{
				return synchronizationLogID;
			}
			set
			{
				if (synchronizationLogID != value)
				{
					synchronizationLogID = value;
					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Gets or sets the synchronization entity type.
		/// </summary>
		public Definition SynchronizationEntityType
		{
			get
			{
				return synchronizationEntityType;
			}
			set
			{
				if (synchronizationEntityType != value)
				{
					synchronizationEntityType = value;
					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Gets or sets the synchronization action.
		/// </summary>
		public Definition SynchronizationAction
		{
			get
			{
				return synchronizationAction;
			}
			set
			{
				if (synchronizationAction != value)
				{
					synchronizationAction = value;
					IsDirty = true;
				}
			}
		}


		/// <summary>
		/// Gets or sets the local key.
		/// </summary>
		public int LocalKey
		{
			get
			{
				return localKey;
			}
			set
			{
				if (localKey != value)
				{
					localKey = value;
					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Gets or sets the local description.
		/// </summary>
		public string LocalDescription
		{
			get
			{
				return localDescription;
			}
			set
			{
				if (localDescription != value)
				{
					localDescription = value;
					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Gets or sets the local last updated ticks.
		/// </summary>
		public long LocalLastUpdatedTicks
		{
			get
			{
				return localLastUpdatedTicks;
			}
			set
			{
				if (localLastUpdatedTicks != value)
				{
					localLastUpdatedTicks = value;
					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Gets or sets the remote key.
		/// </summary>
		public int RemoteKey
		{
			get
			{
				return remoteKey;
			}
			set
			{
				if (remoteKey != value)
				{
					remoteKey = value;
					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Gets or sets the remote GUID.
		/// </summary>
		public string RemoteGuid
		{
			get
			{
				return remoteGuid;
			}
			set
			{
				if (remoteGuid != value)
				{
					remoteGuid = value;
					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Gets or sets the remote description.
		/// </summary>
		public string RemoteDescription
		{
			get
			{
				return remoteDescription;
			}
			set
			{
				if (remoteDescription != value)
				{
					remoteDescription = value;
					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Gets or sets the remote last updated ticks.
		/// </summary>
		public long RemoteLastUpdatedTicks
		{
			get
			{
				return remoteLastUpdatedTicks;
			}
			set
			{
				if (remoteLastUpdatedTicks != value)
				{
					remoteLastUpdatedTicks = value;
					IsDirty = true;
				}
			}
		}


		/// <summary>
		/// Gets or sets the date this synchronization log entry was created.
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
		/// Gets or sets the last date this synchronization log entry was updated.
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
		/// Gets or sets the database row version for the synchronization log entry.
		/// </summary>
		public byte[] DBRowVersion
		{
			get
			{
				return dBRowVersion;
			}
			set
			{
				// Compared by reference, so any new array instance marks the entry dirty even if
				// its bytes are equal.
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
				// The entry reports dirty if its own flag is set or either Definition reports
				// dirty. A null Definition counts as clean.
				bool isDirty = base.IsDirty;
				isDirty |= synchronizationEntityType != null && synchronizationEntityType.IsDirty;
				isDirty |= synchronizationAction != null && synchronizationAction.IsDirty;
				return isDirty;
			}
		}


		/// <summary>
		/// Default ToString() method.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// Always returns an empty string, whatever the entry holds.
			string represent = string.Empty;
			return represent;
		}
		#endregion


		#region Private Members

		private int id;
		private int synchronizationLogID;
		private Definition synchronizationEntityType;
		private Definition synchronizationAction;
		private int localKey;
		private string localDescription = string.Empty;
		private long localLastUpdatedTicks;
		private int remoteKey;
		private string remoteGuid = string.Empty;
		private string remoteDescription = string.Empty;
		private long remoteLastUpdatedTicks;
		private DateTime dateCreated = DateTime.Now;
		private DateTime lastUpdated = DateTime.Now;
		private byte[] dBRowVersion;

		#endregion
	}



}
