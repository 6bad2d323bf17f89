/*
 * Loads shifts from the database into Shift objects and writes changes back, keeping a per-thread
 * cache of all shifts keyed by ID. Reads go through GetDictionary, which rebuilds the cache from a
 * three-statement query (shift rows, their contact info, their custom info) when the base class
 * reports a refresh is needed or nothing is cached yet; callers get clones with the shift category
 * re-read. Saves go through BulkSave. It first saves contact and custom info children so their IDs
 * can go into the shift rows. It then writes shifts through a DataTable and adapter, or through
 * SqlBulkCopy for large all-new batches, and finally marks the children of deleted shifts for
 * deletion and saves them. After writing, activity log entries are recorded and the cache refresh
 * marker is reset.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.BusinessInfo;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.EmployeeInfo;
using TORSATRA.SqlDriver.SDK;

using ShiftSchema = TORSATRA.SnapSchedulePremium.SDK.Schema.Shift;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo
{
	/// <summary>
	/// Persistence for Shift entities. The refresh check, MaxID lookup, activity log,
	/// deleted-record log and batch table schema it calls come from BaseEntityPersistence.
	/// </summary>
	internal class ShiftPersistence : BaseEntityPersistence
	{
		#region Singleton

		/// <summary>
		/// ThreadStatic gives every thread its own instance, and so its own cache dictionary. The
		/// field starts null on each thread and the getter creates the instance lazily the first
		/// time that thread asks.
		/// </summary>
		[ThreadStatic]
		private static ShiftPersistence instance = null;

		public static ShiftPersistence Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new ShiftPersistence();
				}
				return instance;
			}
		}

		/// <summary>
		/// Clears only the calling thread's instance, because the field is thread-static. The next
		/// Instance access on that thread builds a new object with an empty cache, which forces a
		/// full reload.
		/// </summary>
		public static void KillInstance()
		{
			if (instance != null)
			{
				instance = null;
			}
		}

		#endregion

		#region Dictionary

		/// <summary>
		/// Cache of every shift keyed by ID, null until GetDictionary first loads it. Read and
		/// ReadAll hand out clones of these entries, not the cached objects themselves.
		/// </summary>
		private Dictionary<int, Shift> dictionary = null;

		/// <summary>
		/// Chooses between the cached path and direct per-call queries in Read, ReadAll and the
		/// save methods. It returns true here.
		/// </summary>
		private bool UseDictionary
		{
			get { return true; }
		}

		/// <summary>
		/// Returns the shared cache, reloading it in full when the base class's
		/// CheckIfDictionaryNeedsRefreshing reports a change for the LastUpdated column, or when
		/// nothing has been loaded yet. The refresh check is evaluated first, so it runs even when
		/// the dictionary is null.
		/// </summary>
		private Dictionary<int, Shift> GetDictionary(ConnectionWrapper connection)
		{
			if (! this.UseDictionary)
			{
				ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
			}

			if (this.CheckIfDictionaryNeedsRefreshing(ShiftSchema.LastUpdated) || this.dictionary == null)
			{
				this.dictionary = this.ReadDictionary(connection);
			}
			return this.dictionary;
		}

		/// <summary>
		/// With ID 0 and an empty field name no WHERE clause is added, so every shift row is
		/// loaded.
		/// </summary>
		private Dictionary<int, Shift> ReadDictionary(ConnectionWrapper connection)
		{
			return this.ReadDictionary(connection, 0, string.Empty, string.Empty);
		}

		/// <summary>
		/// Loads at most one shift; the dictionary is empty when no row has that ID.
		/// </summary>
		private Dictionary<int, Shift> ReadDictionary(ConnectionWrapper connection, int id)
		{
			return this.ReadDictionary(connection, id, string.Empty, string.Empty);
		}

		/// <summary>
		/// Joins the parent IDs, each formatted by Formatter.FormatInteger, with ", " between them.
		/// Three IDs give three formatted values and two separators, and the result is placed in an
		/// IN clause on parentIDFieldName.
		/// </summary>
		private Dictionary<int, Shift> ReadDictionary(ConnectionWrapper connection, string parentIDFieldName, List<int> parentIDList)
		{
			string parentIDListString = string.Empty;
			foreach (int parentID in parentIDList)
			{
				if (parentIDListString.Length > 0)
				{
					parentIDListString += ", ";
				}
				parentIDListString += Formatter.FormatInteger(parentID);
			}
			return this.ReadDictionary(connection, 0, parentIDFieldName, parentIDListString);
		}
		
		/// <summary>
		/// Sends one batch of three SELECTs that share the same filter. Result 0 holds the shift
		/// rows, result 1 their ContactInfo rows and result 2 their CustomInfo rows. A non-zero id
		/// wins over the parent filter, and with neither filter all rows are read.
		/// </summary>
		private Dictionary<int, Shift> ReadDictionary(ConnectionWrapper connection, int id, string parentIDFieldName, string parentIDListString)
		{
			string sqlCommand = string.Empty;

			sqlCommand += "SELECT * FROM [Shift] ";
			if (id != 0)
			{
				sqlCommand += "WHERE [Shift].ID = @id ";
			}
			else if (parentIDFieldName.Length > 0)
			{
				// This filter is spliced into the statement text, not passed as a parameter.
				// parentIDFieldName must therefore be a Shift column name, and the list must be
				// comma-separated integers.
				sqlCommand += string.Format("WHERE [Shift].{0} IN ({1}) ", parentIDFieldName, parentIDListString);
			}

			// The LEFT JOIN starts from Shift and repeats the same filter, so this result covers
			// exactly the shifts of the first statement. A shift with no matching contact row
			// yields a row of nulls here.
			sqlCommand += "; SELECT [ContactInfo].* FROM [Shift] LEFT JOIN [ContactInfo] ON [Shift].ContactInfoID = [ContactInfo].ID ";
			if (id != 0)
			{
				sqlCommand += "WHERE [Shift].ID = @id ";
			}
			else if (parentIDFieldName.Length > 0)
			{
				sqlCommand += string.Format("WHERE [Shift].{0} IN ({1}) ", parentIDFieldName, parentIDListString);
			}

			sqlCommand += "; SELECT [CustomInfo].* FROM [Shift] LEFT JOIN [CustomInfo] ON [Shift].CustomInfoID = [CustomInfo].ID ";
			if (id != 0)
			{
				sqlCommand += "WHERE [Shift].ID = @id ";
			}
			else if (parentIDFieldName.Length > 0)
			{
				sqlCommand += string.Format("WHERE [Shift].{0} IN ({1}) ", parentIDFieldName, parentIDListString);
			}

			CommandWrapper command = Sql.CreateCommand(sqlCommand, connection);
			// Only the single-ID filter uses @id, so the parameter is added only in that case.
			if (id != 0)
			{
				command.AddParameter("@id", SqlDbType.Int).Value = id;
			}
			DataSet dataSet = Sql.ExecuteDataSet(command);

			// The child lookups are built before the shifts so that PopulateDictionary can attach
			// contact and custom info by ID without further queries.
			Dictionary<int, ContactInfo> dictionaryContactInfo = new Dictionary<int, ContactInfo>();
			ContactInfoPersistence.Instance.PopulateDictionary(dictionaryContactInfo, connection, Sql.GetTable(dataSet, 1));

			Dictionary<int, CustomInfo> dictionaryCustomInfo = new Dictionary<int, CustomInfo>();
			CustomInfoPersistence.Instance.PopulateDictionary(dictionaryCustomInfo, connection, Sql.GetTable(dataSet, 2));

			Dictionary<int, Shift> newDictionary = new Dictionary<int, Shift>();
			this.PopulateDictionary(newDictionary, connection, Sql.GetTable(dataSet, 0), dictionaryContactInfo, dictionaryCustomInfo);
			return newDictionary;
		}

		/// <summary>
		/// Turns each row of the shift table into a new Shift and adds it to the given dictionary.
		/// A null table leaves the dictionary unchanged. Location receives only its ID, while
		/// ShiftCategory is fetched through DefinitionPersistence, one call per row.
		/// </summary>
		internal void PopulateDictionary(Dictionary<int, Shift> dictionary, ConnectionWrapper connection, DataTable table, Dictionary<int, ContactInfo> dictionaryContactInfo, Dictionary<int, CustomInfo> dictionaryCustomInfo)
		{
			if (table != null)
			{
				foreach (DataRow row in table.Rows)
				{
					Shift entity = new Shift();

					entity.ID = Sql.ReadInt(row, ShiftSchema.ID);
					entity.Code = Sql.ReadString(row, ShiftSchema.Code);
					entity.Description = Sql.ReadString(row, ShiftSchema.Description);
					entity.Location = new Location(Sql.ReadInt(row, ShiftSchema.LocationID));
					entity.ShiftCategory = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, ShiftSchema.ShiftCategory_DefID));
					entity.StartTime = Sql.ReadTime(row, ShiftSchema.StartTime);
					entity.Duration = Sql.ReadInt(row, ShiftSchema.Duration);
					entity.ApplicableDayMask = Sql.ReadInt(row, ShiftSchema.ApplicableDayMask);
					entity.ApplicableStartDate = Sql.ReadDateTime(row, ShiftSchema.ApplicableStartDate);
					entity.ApplicableEndDate = Sql.ReadDateTime(row, ShiftSchema.ApplicableEndDate);
					entity.UnpaidDuration = Sql.ReadInt(row, ShiftSchema.UnpaidDuration);
					entity.ShortcutKey = Sql.ReadString(row, ShiftSchema.ShortcutKey);
					entity.ForegroundColorValue = Sql.ReadInt(row, ShiftSchema.ForegroundColorValue);
					entity.BackgroundColorValue = Sql.ReadInt(row, ShiftSchema.BackgroundColorValue);
					entity.Notes = Sql.ReadString(row, ShiftSchema.Notes);
					entity.AssociationDateOffset = Sql.ReadInt(row, ShiftSchema.AssociationDateOffset);
					entity.IsActive = Sql.ReadBoolean(row, ShiftSchema.IsActive);
					entity.IPAddresses = Sql.ReadString(row, ShiftSchema.IPAddresses);
					entity.GeoFenceLatitude = Sql.ReadDouble(row, ShiftSchema.GeoFenceLatitude);
					entity.GeoFenceLongitude = Sql.ReadDouble(row, ShiftSchema.GeoFenceLongitude);
					entity.GeoFenceRadius = Sql.ReadDouble(row, ShiftSchema.GeoFenceRadius);
					// A ContactInfoID missing from the lookup, for example one whose LEFT JOIN
					// found no row, gets a fresh empty ContactInfo, so ContactInfo is never left
					// null here. CustomInfo below follows the same rule.
					entity.ContactInfo = dictionaryContactInfo.ContainsKey(Sql.ReadInt(row, ShiftSchema.ContactInfoID)) ? dictionaryContactInfo[Sql.ReadInt(row, ShiftSchema.ContactInfoID)] : new ContactInfo();
					entity.CustomInfo = dictionaryCustomInfo.ContainsKey(Sql.ReadInt(row, ShiftSchema.CustomInfoID)) ? dictionaryCustomInfo[Sql.ReadInt(row, ShiftSchema.CustomInfoID)] : new CustomInfo();
					entity.DateCreated = Sql.ReadDateTime(row, ShiftSchema.DateCreated);
					entity.LastUpdated = Sql.ReadDateTime(row, ShiftSchema.LastUpdated);
					entity.DBRowVersion = Sql.ReadBinary(row, ShiftSchema.DBRowVersion);

					// Cleared last, so a freshly loaded shift counts as unchanged to BulkSave's
					// update filter.
					entity.IsDirty = false;

					// When two rows carry the same ID, the first one read is kept and later ones
					// are dropped.
					if (! dictionary.ContainsKey(entity.ID))
					{
						dictionary.Add(entity.ID, entity);
					}
				}
			}
		}

		/// <summary>
		/// Never returns null. ID 0, or an ID not found, yields a new empty Shift, which a caller
		/// can recognise by its ID of 0.
		/// </summary>
		internal Shift Read(ConnectionWrapper connection, int id)
		{
			Shift entity = new Shift();

			if (id != 0)
			{
				if (this.UseDictionary)
				{
					Dictionary<int, Shift> dictionary = this.GetDictionary(connection);
					if (dictionary.ContainsKey(id))
					{
						// Cloning gives the caller its own Shift object rather than the cached one
						// that other reads share.
						entity = dictionary[id].Clone();
						// The category is read again through DefinitionPersistence, so it reflects
						// that class's current value instead of the one captured when the cache
						// was loaded.
						entity.ShiftCategory = DefinitionPersistence.Instance.Read(connection, entity.ShiftCategory.ID);
						// Set after the category assignment so the returned clone starts out as
						// unchanged.
						entity.IsDirty = false;
					}
				}
				else
				{
					// Without the cache, a dedicated single-ID query is run and its fresh object
					// is returned as-is.
					Dictionary<int, Shift> dictionary = this.ReadDictionary(connection, id);
					if (dictionary.ContainsKey(id))
					{
						entity = dictionary[id];
					}
				}
			}

			return entity;
		}

		/// <summary>
		/// Returns one clone per cached shift, in the dictionary's enumeration order. An empty
		/// Shift table gives an empty list.
		/// </summary>
		internal List<Shift> ReadAll(ConnectionWrapper connection)
		{
			List<Shift> entityList = new List<Shift>();

			if (this.UseDictionary)
			{
				Dictionary<int, Shift> dictionary = this.GetDictionary(connection);
				foreach (Shift entity in dictionary.Values)
				{
					Shift newEntity = entity.Clone();
					newEntity.ShiftCategory = DefinitionPersistence.Instance.Read(connection, newEntity.ShiftCategory.ID);
					newEntity.IsDirty = false;
					entityList.Add(newEntity);
				}
			}
			else
			{
				Dictionary<int, Shift> dictionary = this.ReadDictionary(connection);
				entityList.AddRange(dictionary.Values);
			}

			return entityList;
		}

		/// <summary>
		/// Fills an existing entity from one row, fetching its contact and custom info through
		/// their own persistence Read calls, one lookup each per row. This differs from
		/// PopulateDictionary, which uses prefetched lookups. The row must not be null.
		/// </summary>
		internal void Populate(Shift entity, ConnectionWrapper connection, DataRow row)
		{
			ArgumentValidation.CheckNull(row, "row");

			entity.ID = Sql.ReadInt(row, ShiftSchema.ID);
			entity.Code = Sql.ReadString(row, ShiftSchema.Code);
			entity.Description = Sql.ReadString(row, ShiftSchema.Description);
			entity.Location = new Location(Sql.ReadInt(row, ShiftSchema.LocationID));
			entity.ShiftCategory = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, ShiftSchema.ShiftCategory_DefID));
			entity.StartTime = Sql.ReadTime(row, ShiftSchema.StartTime);
			entity.Duration = Sql.ReadInt(row, ShiftSchema.Duration);
			entity.ApplicableDayMask = Sql.ReadInt(row, ShiftSchema.ApplicableDayMask);
			entity.ApplicableStartDate = Sql.ReadDateTime(row, ShiftSchema.ApplicableStartDate);
			entity.ApplicableEndDate = Sql.ReadDateTime(row, ShiftSchema.ApplicableEndDate);
			entity.UnpaidDuration = Sql.ReadInt(row, ShiftSchema.UnpaidDuration);
			entity.ShortcutKey = Sql.ReadString(row, ShiftSchema.ShortcutKey);
			entity.ForegroundColorValue = Sql.ReadInt(row, ShiftSchema.ForegroundColorValue);
			entity.BackgroundColorValue = Sql.ReadInt(row, ShiftSchema.BackgroundColorValue);
			entity.Notes = Sql.ReadString(row, ShiftSchema.Notes);
			entity.AssociationDateOffset = Sql.ReadInt(row, ShiftSchema.AssociationDateOffset);
			entity.IsActive = Sql.ReadBoolean(row, ShiftSchema.IsActive);
			entity.IPAddresses = Sql.ReadString(row, ShiftSchema.IPAddresses);
			entity.GeoFenceLatitude = Sql.ReadDouble(row, ShiftSchema.GeoFenceLatitude);
			entity.GeoFenceLongitude = Sql.ReadDouble(row, ShiftSchema.GeoFenceLongitude);
			entity.GeoFenceRadius = Sql.ReadDouble(row, ShiftSchema.GeoFenceRadius);
			entity.ContactInfo = ContactInfoPersistence.Instance.Read(connection, Sql.ReadInt(row, ShiftSchema.ContactInfoID));
			entity.CustomInfo = CustomInfoPersistence.Instance.Read(connection, Sql.ReadInt(row, ShiftSchema.CustomInfoID));
			entity.DateCreated = Sql.ReadDateTime(row, ShiftSchema.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(row, ShiftSchema.LastUpdated);
			entity.DBRowVersion = Sql.ReadBinary(row, ShiftSchema.DBRowVersion);

			entity.IsDirty = false;
		}

		/// <summary>
		/// Copies the same scalar columns as Populate but needs no connection. It leaves Location,
		/// ShiftCategory, ContactInfo and CustomInfo as they were on the entity.
		/// </summary>
		internal void PopulateNoChildren(Shift entity, DataRow row)
		{
			ArgumentValidation.CheckNull(row, "row");

			entity.ID = Sql.ReadInt(row, ShiftSchema.ID);
			entity.Code = Sql.ReadString(row, ShiftSchema.Code);
			entity.Description = Sql.ReadString(row, ShiftSchema.Description);
			entity.StartTime = Sql.ReadTime(row, ShiftSchema.StartTime);
			entity.Duration = Sql.ReadInt(row, ShiftSchema.Duration);
			entity.ApplicableDayMask = Sql.ReadInt(row, ShiftSchema.ApplicableDayMask);
			entity.ApplicableStartDate = Sql.ReadDateTime(row, ShiftSchema.ApplicableStartDate);
			entity.ApplicableEndDate = Sql.ReadDateTime(row, ShiftSchema.ApplicableEndDate);
			entity.UnpaidDuration = Sql.ReadInt(row, ShiftSchema.UnpaidDuration);
			entity.ShortcutKey = Sql.ReadString(row, ShiftSchema.ShortcutKey);
			entity.ForegroundColorValue = Sql.ReadInt(row, ShiftSchema.ForegroundColorValue);
			entity.BackgroundColorValue = Sql.ReadInt(row, ShiftSchema.BackgroundColorValue);
			entity.Notes = Sql.ReadString(row, ShiftSchema.Notes);
			entity.AssociationDateOffset = Sql.ReadInt(row, ShiftSchema.AssociationDateOffset);
			entity.IsActive = Sql.ReadBoolean(row, ShiftSchema.IsActive);
			entity.IPAddresses = Sql.ReadString(row, ShiftSchema.IPAddresses);
			entity.GeoFenceLatitude = Sql.ReadDouble(row, ShiftSchema.GeoFenceLatitude);
			entity.GeoFenceLongitude = Sql.ReadDouble(row, ShiftSchema.GeoFenceLongitude);
			entity.GeoFenceRadius = Sql.ReadDouble(row, ShiftSchema.GeoFenceRadius);
			entity.DateCreated = Sql.ReadDateTime(row, ShiftSchema.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(row, ShiftSchema.LastUpdated);
			entity.DBRowVersion = Sql.ReadBinary(row, ShiftSchema.DBRowVersion);

			entity.IsDirty = false;
		}

		/// <summary>
		/// Wraps the single entity in a list so it goes through BulkSave. A one-item list is below
		/// IsBulkInsertable's threshold, so the adapter path is taken.
		/// </summary>
		internal bool Save(ConnectionWrapper connection, Shift entity)
		{
			List<Shift> entityList = new List<Shift>();
			entityList.Add(entity);
			return this.BulkSave(connection, entityList);
		}

		/// <summary>
		/// Runs five phases: save the children of surviving shifts, then the shifts themselves,
		/// then the children of deleted shifts. Each phase runs only if all earlier ones succeeded.
		/// The first failure makes the method return false with the later phases skipped.
		/// </summary>
		internal bool BulkSave(ConnectionWrapper connection, List<Shift> entities)
		{
			bool success = true;

			// Save all child objects.
			if (success)
			{
				// Runs before the shift rows are built, so the ContactInfo.ID that
				// AddBatchDataTableRow writes into each shift row reflects this save.
				List<ContactInfo> childList = new List<ContactInfo>();
				foreach(Shift entity in entities)
				{
					if (! entity.MarkedForDeletion)
					{
						// A shift whose only change is in its contact info becomes dirty here, so
						// the update filter below still rewrites its row. The same applies to
						// custom info in the next block.
						entity.IsDirty |= entity.ContactInfo.IsDirty;
						childList.Add(entity.ContactInfo);
					}
				}
				success &= ContactInfoPersistence.Instance.BulkSave(connection, childList);
			}

			// Save all child objects.
			if (success)
			{
				List<CustomInfo> childList = new List<CustomInfo>();
				foreach(Shift entity in entities)
				{
					if (! entity.MarkedForDeletion)
					{
						entity.IsDirty |= entity.CustomInfo.IsDirty;
						childList.Add(entity.CustomInfo);
					}
				}
				success &= CustomInfoPersistence.Instance.BulkSave(connection, childList);
			}

			if (success)
			{
				// Large batches that are entirely new shifts go to SqlBulkCopy; any other mix uses
				// the per-row adapter.
				if (this.IsBulkInsertable(entities))
				{
					success &= this.BulkInsert(connection, entities);
				}
				else
				{
					Dictionary<int, Shift> updateDictionary = new Dictionary<int, Shift>();
					List<int> deletedEntityIdList = new List<int>();
					DataTable dataTable = this.CreateBatchDataTable();
					foreach (Shift entity in entities)
					{
						// The rules are: a new shift that is kept is inserted, an existing shift
						// marked for deletion is deleted, and an existing shift that is dirty is
						// updated. A new shift marked for deletion, or an unchanged existing one,
						// produces no row.
						if ((entity.ID == 0 && ! entity.MarkedForDeletion)
							|| (entity.ID != 0 && entity.MarkedForDeletion)
							|| (entity.ID != 0 && ! entity.MarkedForDeletion && entity.IsDirty))
						{
							// Stops the same ID from being deleted twice when it appears more than
							// once in the list. Only non-zero IDs enter deletedEntityIdList, so
							// new shifts are never blocked here.
							if (! deletedEntityIdList.Contains(entity.ID))
							{
								int rowIndex = this.AddBatchDataTableRow(dataTable, entity);
								// rowIndex is stored in the row itself, which lets the loop after
								// the adapter run find the entity each result row belongs to.
								updateDictionary.Add(rowIndex, entity);
								if (entity.MarkedForDeletion)
								{
									deletedEntityIdList.Add(entity.ID);
								}
							}
						}
					}
					
					if (updateDictionary.Count > 0)
					{
						AdapterWrapper adapter = Sql.CreateAdapter(dataTable);
						// The adapter receives one command per row state: AddBatchDataTableRow
						// marks rows Added, Modified or Deleted to pick insert, update or delete.
						adapter.SetInsertCommand(this.GenerateBatchInsertCommand(connection));
						adapter.SetUpdateCommand(this.GenerateBatchUpdateCommand(connection));
						adapter.SetDeleteCommand(this.GenerateBatchDeleteCommand(connection));
						success &= Sql.ExecuteAdapter(adapter);

						if (success)
						{
							if (this.RecordActivity)
							{
								this.StartActivityLog();
							}
							// Rows without errors have their entity found through RowIndex and
							// take the ID now in the row. A row that has errors and is in the
							// Deleted state has its ID taken out of deletedEntityIdList, so no
							// deleted record is logged for it.
							foreach (DataRow row in dataTable.Rows)
							{
								if (!row.HasErrors)
								{
									int rowIndex = Sql.ReadInt(row, BaseEntityPersistence.BatchTableSchema.RowIndex);
									if (updateDictionary.ContainsKey(rowIndex))
									{
										if (this.RecordActivity)
										{
											// The activity entry receives the entity's ID before
											// and after the save; for an insert the first is 0 and
											// the second is the new identity.
											this.AddActivityLogEntry(updateDictionary[rowIndex], "Shift", updateDictionary[rowIndex].ID, Sql.ReadInt(row, ShiftSchema.ID));
										}
										// For inserts this ID was copied into the row from the @id
										// output parameter; for updates it is the unchanged
										// existing ID.
										updateDictionary[rowIndex].ID = Sql.ReadInt(row, ShiftSchema.ID);
										updateDictionary[rowIndex].IsDirty = false;
									}
									else
									{
										// A RowIndex with no entry would mean the row was not
										// added through AddBatchDataTableRow in this call.
										ArgumentValidation.Fail("The dictionary [updateDictionary] does not contain a key for rowIndex [{0}].", rowIndex);
									}
								}
								else if (row.RowState == DataRowState.Deleted)
								{
									int id = Sql.ReadInt(row, ShiftSchema.ID, DataRowVersion.Original);
									if (deletedEntityIdList.Contains(id))
									{
										deletedEntityIdList.Remove(id);
									}
								}
							}
							if (this.RecordActivity)
							{
								// Deleted shifts are logged in a separate pass, with the same ID
								// passed as both the old and the new value.
								foreach (Shift entity in entities)
								{
									if (entity.MarkedForDeletion)
									{
										this.AddActivityLogEntry(entity, "Shift", entity.ID, entity.ID);
									}
								}
								success &= this.SaveActivityLog(connection);
							}
							// Records the deletions that remain in deletedEntityIdList, meaning
							// those not dropped for a row error above.
							success &= this.CreateDeletedDatabaseUpdatedLogRecords(connection, "Shift", deletedEntityIdList);

							if (this.UseDictionary)
							{
								// Resets the base class's refresh marker that
								// CheckIfDictionaryNeedsRefreshing consults in GetDictionary.
								this.ResetDictionaryLastRefreshed();
							}
						}
					}
				}
			}

			// Save all child objects.
			if (success)
			{
				// Children of deleted shifts are marked for deletion only after the shift rows are
				// written, so no remaining shift row still holds their IDs. The custom info block
				// below follows the same order.
				List<ContactInfo> childList = new List<ContactInfo>();
				foreach(Shift entity in entities)
				{
					if (entity.MarkedForDeletion)
					{
						entity.ContactInfo.MarkedForDeletion = true;
						childList.Add(entity.ContactInfo);
					}
				}
				success &= ContactInfoPersistence.Instance.BulkSave(connection, childList);
			}

			// Save all child objects.
			if (success)
			{
				List<CustomInfo> childList = new List<CustomInfo>();
				foreach(Shift entity in entities)
				{
					if (entity.MarkedForDeletion)
					{
						entity.CustomInfo.MarkedForDeletion = true;
						childList.Add(entity.CustomInfo);
					}
				}
				success &= CustomInfoPersistence.Instance.BulkSave(connection, childList);
			}

			return success;
		}

		/// <summary>
		/// Inserts all entities with SqlBulkCopy, then infers their IDs. The maximum ID is read
		/// before and after the copy, and the insert counts as successful only if it rose by
		/// exactly the number of entities. IDs are then handed out in list order; for example, a
		/// maximum of 120 and 60 shifts must give 180, and the shifts receive IDs 121 through 180.
		/// </summary>
		private bool BulkInsert(ConnectionWrapper connection, List<Shift> entities)
		{
			bool success = true;

			int maxID = this.GetMaxID(connection, "Shift");

			if (success)
			{
				DataTable dataTable = this.CreateBatchDataTable();
				foreach (Shift entity in entities)
				{
					this.AddBatchDataTableRow(dataTable, entity);
				}
				// The Shift table has no RowIndex column, and SqlBulkCopy maps columns by name, so
				// the helper column is removed before copying.
				dataTable.Columns.Remove("RowIndex");
				// The current transaction from TransactionWrapper is passed in, so the copy takes
				// part in the same transaction as the caller's other statements.
				using (SqlBulkCopy sqlBulkCopy = new SqlBulkCopy(connection.Connection, SqlBulkCopyOptions.Default, TransactionWrapper.GetTransaction()))
				{
					// BulkCopyTimeout is in seconds.
					sqlBulkCopy.BulkCopyTimeout = 180;
					sqlBulkCopy.DestinationTableName = "Shift";

					// ID is mapped although every source ID is 0. The insert command relies on
					// SCOPE_IDENTITY, so ID is an identity column, and without the KeepIdentity
					// option the server generates the values instead of taking the zeros.
					sqlBulkCopy.ColumnMappings.Add(ShiftSchema.ID.Name, ShiftSchema.ID.Name);
					sqlBulkCopy.ColumnMappings.Add(ShiftSchema.Code.Name, ShiftSchema.Code.Name);
					sqlBulkCopy.ColumnMappings.Add(ShiftSchema.Description.Name, ShiftSchema.Description.Name);
					sqlBulkCopy.ColumnMappings.Add(ShiftSchema.LocationID.Name, ShiftSchema.LocationID.Name);
					sqlBulkCopy.ColumnMappings.Add(ShiftSchema.ShiftCategory_DefID.Name, ShiftSchema.ShiftCategory_DefID.Name);
					sqlBulkCopy.ColumnMappings.Add(ShiftSchema.StartTime.Name, ShiftSchema.StartTime.Name);
					sqlBulkCopy.ColumnMappings.Add(ShiftSchema.Duration.Name, ShiftSchema.Duration.Name);
					sqlBulkCopy.ColumnMappings.Add(ShiftSchema.ApplicableDayMask.Name, ShiftSchema.ApplicableDayMask.Name);
					sqlBulkCopy.ColumnMappings.Add(ShiftSchema.ApplicableStartDate.Name, ShiftSchema.ApplicableStartDate.Name);
					sqlBulkCopy.ColumnMappings.Add(ShiftSchema.ApplicableEndDate.Name, ShiftSchema.ApplicableEndDate.Name);
					sqlBulkCopy.ColumnMappings.Add(ShiftSchema.UnpaidDuration.Name, ShiftSchema.UnpaidDuration.Name);
					sqlBulkCopy.ColumnMappings.Add(ShiftSchema.ShortcutKey.Name, ShiftSchema.ShortcutKey.Name);
					sqlBulkCopy.ColumnMappings.Add(ShiftSchema.ForegroundColorValue.Name, ShiftSchema.ForegroundColorValue.Name);
					sqlBulkCopy.ColumnMappings.Add(ShiftSchema.BackgroundColorValue.Name, ShiftSchema.BackgroundColorValue.Name);
					sqlBulkCopy.ColumnMappings.Add(ShiftSchema.Notes.Name, ShiftSchema.Notes.Name);
					sqlBulkCopy.ColumnMappings.Add(ShiftSchema.AssociationDateOffset.Name, ShiftSchema.AssociationDateOffset.Name);
					sqlBulkCopy.ColumnMappings.Add(ShiftSchema.IsActive.Name, ShiftSchema.IsActive.Name);
					sqlBulkCopy.ColumnMappings.Add(ShiftSchema.IPAddresses.Name, ShiftSchema.IPAddresses.Name);
					sqlBulkCopy.ColumnMappings.Add(ShiftSchema.GeoFenceLatitude.Name, ShiftSchema.GeoFenceLatitude.Name);
					sqlBulkCopy.ColumnMappings.Add(ShiftSchema.GeoFenceLongitude.Name, ShiftSchema.GeoFenceLongitude.Name);
					sqlBulkCopy.ColumnMappings.Add(ShiftSchema.GeoFenceRadius.Name, ShiftSchema.GeoFenceRadius.Name);
					sqlBulkCopy.ColumnMappings.Add(ShiftSchema.ContactInfoID.Name, ShiftSchema.ContactInfoID.Name);
					sqlBulkCopy.ColumnMappings.Add(ShiftSchema.CustomInfoID.Name, ShiftSchema.CustomInfoID.Name);

					sqlBulkCopy.WriteToServer(dataTable);
					sqlBulkCopy.Close();
				}

				int newMaxID = this.GetMaxID(connection, "Shift");
				// If rows were added by another writer during the copy, the counts do not match
				// and no IDs are assigned.
				success = (newMaxID == (maxID + entities.Count));
			}

			if (success)
			{
				if (this.RecordActivity)
				{
					this.StartActivityLog();
				}
				for (int i = 0; i < entities.Count; i++)
				{
					// Assumes the new rows received consecutive identities in list order, starting
					// just after the previous maximum.
					int id = maxID + i + 1;
					if (this.RecordActivity)
					{
						this.AddActivityLogEntry(entities[i], "Shift", entities[i].ID, id);
					}
					entities[i].ID = id;
					entities[i].IsDirty = false;
				}
				if (this.RecordActivity)
				{
					success &= this.SaveActivityLog(connection);
				}
			}

			// Runs whether or not the insert succeeded.
			if (this.UseDictionary)
			{
				this.ResetDictionaryLastRefreshed();
			}

			return success;
		}

		/// <summary>
		/// Returns true only for batches of at least 50 shifts where every shift is new and none is
		/// marked for deletion. An empty list is below the threshold and returns false.
		/// </summary>
		private bool IsBulkInsertable(List<Shift> entities)
		{
			if (entities.Count < 50)   // A 50 (or sufficiently large) threshold is recommended.
			{
				return false;
			}

			foreach(Shift entity in entities)
			{
				if (entity.ID != 0 || entity.MarkedForDeletion)
				{
					return false;
				}
			}

			return true;
		}

		#endregion

		#region Data

		/// <summary>
		/// Enables the activity logging in BulkSave and BulkInsert; it returns true here.
		/// </summary>
		private bool RecordActivity
		{
			get { return true; }
		}

		/// <summary>
		/// Builds the parameterised UPDATE used for rows in the Modified state, with each parameter
		/// bound to a column of the batch table.
		/// </summary>
		private CommandWrapper GenerateBatchUpdateCommand(ConnectionWrapper connection)
		{
			string sqlCommand =
				"UPDATE [Shift] " +
				"SET    Code = @code, " +
				"   Description = @description, " +
				"   LocationID = @locationID, " +
				"   ShiftCategory_DefID = @shiftCategory_DefID, " +
				"   StartTime = @startTime, " +
				"   Duration = @duration, " +
				"   ApplicableDayMask = @applicableDayMask, " +
				"   ApplicableStartDate = @applicableStartDate, " +
				"   ApplicableEndDate = @applicableEndDate, " +
				"   UnpaidDuration = @unpaidDuration, " +
				"   ShortcutKey = @shortcutKey, " +
				"   ForegroundColorValue = @foregroundColorValue, " +
				"   BackgroundColorValue = @backgroundColorValue, " +
				"   Notes = @notes, " +
				"   AssociationDateOffset = @associationDateOffset, " +
				"   IsActive = @isActive, " +
				"   IPAddresses = @iPAddresses, " +
				"   GeoFenceLatitude = @geoFenceLatitude, " +
				"   GeoFenceLongitude = @geoFenceLongitude, " +
				"   GeoFenceRadius = @geoFenceRadius, " +
				"   ContactInfoID = @contactInfoID, " +
				"   CustomInfoID = @customInfoID, " +
				"   LastUpdated = getdate() " +
				"WHERE ID = @id";

			// LastUpdated is set by the server with getdate(), so it has no parameter and comes
			// from the database clock.
			CommandWrapper command = Sql.CreateCommand(sqlCommand, connection);
			
			Sql.SetParameterSourceColumn(command, "@code", ShiftSchema.Code);
			Sql.SetParameterSourceColumn(command, "@description", ShiftSchema.Description);
			Sql.SetParameterSourceColumn(command, "@locationID", ShiftSchema.LocationID);
			Sql.SetParameterSourceColumn(command, "@shiftCategory_DefID", ShiftSchema.ShiftCategory_DefID);
			Sql.SetParameterSourceColumn(command, "@startTime", ShiftSchema.StartTime);
			Sql.SetParameterSourceColumn(command, "@duration", ShiftSchema.Duration);
			Sql.SetParameterSourceColumn(command, "@applicableDayMask", ShiftSchema.ApplicableDayMask);
			Sql.SetParameterSourceColumn(command, "@applicableStartDate", ShiftSchema.ApplicableStartDate);
			Sql.SetParameterSourceColumn(command, "@applicableEndDate", ShiftSchema.ApplicableEndDate);
			Sql.SetParameterSourceColumn(command, "@unpaidDuration", ShiftSchema.UnpaidDuration);
			Sql.SetParameterSourceColumn(command, "@shortcutKey", ShiftSchema.ShortcutKey);
			Sql.SetParameterSourceColumn(command, "@foregroundColorValue", ShiftSchema.ForegroundColorValue);
			Sql.SetParameterSourceColumn(command, "@backgroundColorValue", ShiftSchema.BackgroundColorValue);
			Sql.SetParameterSourceColumn(command, "@notes", ShiftSchema.Notes);
			Sql.SetParameterSourceColumn(command, "@associationDateOffset", ShiftSchema.AssociationDateOffset);
			Sql.SetParameterSourceColumn(command, "@isActive", ShiftSchema.IsActive);
			Sql.SetParameterSourceColumn(command, "@iPAddresses", ShiftSchema.IPAddresses);
			Sql.SetParameterSourceColumn(command, "@geoFenceLatitude", ShiftSchema.GeoFenceLatitude);
			Sql.SetParameterSourceColumn(command, "@geoFenceLongitude", ShiftSchema.GeoFenceLongitude);
			Sql.SetParameterSourceColumn(command, "@geoFenceRadius", ShiftSchema.GeoFenceRadius);
			Sql.SetParameterSourceColumn(command, "@contactInfoID", ShiftSchema.ContactInfoID);
			Sql.SetParameterSourceColumn(command, "@customInfoID", ShiftSchema.CustomInfoID);
			Sql.SetParameterSourceColumn(command, "@id", ShiftSchema.ID);

			// None means nothing is written back into the DataRow after an update, since the row's
			// ID is already correct.
			command.Command.UpdatedRowSource = UpdateRowSource.None;

			return command;
		}

		private CommandWrapper GenerateBatchInsertCommand(ConnectionWrapper connection)
		{
			string sqlCommand =
				"INSERT INTO [Shift] ( " +
				"  Code, " +
				"   Description, " +
				"   LocationID, " +
				"   ShiftCategory_DefID, " +
				"   StartTime, " +
				"   Duration, " +
				"   ApplicableDayMask, " +
				"   ApplicableStartDate, " +
				"   ApplicableEndDate, " +
				"   UnpaidDuration, " +
				"   ShortcutKey, " +
				"   ForegroundColorValue, " +
				"   BackgroundColorValue, " +
				"   Notes, " +
				"   AssociationDateOffset, " +
				"   IsActive, " +
				"   IPAddresses, " +
				"   GeoFenceLatitude, " +
				"   GeoFenceLongitude, " +
				"   GeoFenceRadius, " +
				"   ContactInfoID, " +
				"   CustomInfoID, " +
				"   LastUpdated, " +
				"   DateCreated) " +
				"VALUES\t( " +
				"   @code, " +
				"   @description, " +
				"   @locationID, " +
				"   @shiftCategory_DefID, " +
				"   @startTime, " +
				"   @duration, " +
				"   @applicableDayMask, " +
				"   @applicableStartDate, " +
				"   @applicableEndDate, " +
				"   @unpaidDuration, " +
				"   @shortcutKey, " +
				"   @foregroundColorValue, " +
				"   @backgroundColorValue, " +
				"   @notes, " +
				"   @associationDateOffset, " +
				"   @isActive, " +
				"   @iPAddresses, " +
				"   @geoFenceLatitude, " +
				"   @geoFenceLongitude, " +
				"   @geoFenceRadius, " +
				"   @contactInfoID, " +
				"   @customInfoID, " +
				"   getdate(), " +
				"   getdate()) " +
				"SET @id = SCOPE_IDENTITY() ";

			CommandWrapper command = Sql.CreateCommand(sqlCommand, connection);
			
			Sql.SetParameterSourceColumn(command, "@code", ShiftSchema.Code);
			Sql.SetParameterSourceColumn(command, "@description", ShiftSchema.Description);
			Sql.SetParameterSourceColumn(command, "@locationID", ShiftSchema.LocationID);
			Sql.SetParameterSourceColumn(command, "@shiftCategory_DefID", ShiftSchema.ShiftCategory_DefID);
			Sql.SetParameterSourceColumn(command, "@startTime", ShiftSchema.StartTime);
			Sql.SetParameterSourceColumn(command, "@duration", ShiftSchema.Duration);
			Sql.SetParameterSourceColumn(command, "@applicableDayMask", ShiftSchema.ApplicableDayMask);
			Sql.SetParameterSourceColumn(command, "@applicableStartDate", ShiftSchema.ApplicableStartDate);
			Sql.SetParameterSourceColumn(command, "@applicableEndDate", ShiftSchema.ApplicableEndDate);
			Sql.SetParameterSourceColumn(command, "@unpaidDuration", ShiftSchema.UnpaidDuration);
			Sql.SetParameterSourceColumn(command, "@shortcutKey", ShiftSchema.ShortcutKey);
			Sql.SetParameterSourceColumn(command, "@foregroundColorValue", ShiftSchema.ForegroundColorValue);
			Sql.SetParameterSourceColumn(command, "@backgroundColorValue", ShiftSchema.BackgroundColorValue);
			Sql.SetParameterSourceColumn(command, "@notes", ShiftSchema.Notes);
			Sql.SetParameterSourceColumn(command, "@associationDateOffset", ShiftSchema.AssociationDateOffset);
			Sql.SetParameterSourceColumn(command, "@isActive", ShiftSchema.IsActive);
			Sql.SetParameterSourceColumn(command, "@iPAddresses", ShiftSchema.IPAddresses);
			Sql.SetParameterSourceColumn(command, "@geoFenceLatitude", ShiftSchema.GeoFenceLatitude);
			Sql.SetParameterSourceColumn(command, "@geoFenceLongitude", ShiftSchema.GeoFenceLongitude);
			Sql.SetParameterSourceColumn(command, "@geoFenceRadius", ShiftSchema.GeoFenceRadius);
			Sql.SetParameterSourceColumn(command, "@contactInfoID", ShiftSchema.ContactInfoID);
			Sql.SetParameterSourceColumn(command, "@customInfoID", ShiftSchema.CustomInfoID);
			// @id is an output parameter, not an input, because an added row's ID is still 0 when
			// the insert runs.
			Sql.SetParameterSourceColumn(command, "@id", ShiftSchema.ID, ParameterDirection.Output);

			// OutputParameters copies @id back into the row's ID column, which BulkSave then reads
			// to update the entity.
			command.Command.UpdatedRowSource = UpdateRowSource.OutputParameters;

			return command;
		}

		/// <summary>
		/// Builds the DELETE used for rows in the Deleted state, matching only on ID.
		/// </summary>
		private CommandWrapper GenerateBatchDeleteCommand(ConnectionWrapper connection)
		{
			string sqlCommand =
				"DELETE FROM [Shift] " +
				"WHERE ID = @id ";

			CommandWrapper command = Sql.CreateCommand(sqlCommand, connection);
			
			Sql.SetParameterSourceColumn(command, "@id", ShiftSchema.ID);

			command.Command.UpdatedRowSource = UpdateRowSource.None;

			return command;
		}

		/// <summary>
		/// Defines the batch table. The RowIndex helper column comes first, followed by the Shift
		/// columns that the adapter commands and the bulk-copy mappings refer to by name.
		/// </summary>
		private DataTable CreateBatchDataTable()
		{
			DataTable dataTable = new DataTable();
			Sql.AddColumn(dataTable, BatchTableSchema.RowIndex);
			Sql.AddColumn(dataTable, ShiftSchema.ID);
			Sql.AddColumn(dataTable, ShiftSchema.Code);
			Sql.AddColumn(dataTable, ShiftSchema.Description);
			Sql.AddColumn(dataTable, ShiftSchema.LocationID);
			Sql.AddColumn(dataTable, ShiftSchema.ShiftCategory_DefID);
			Sql.AddColumn(dataTable, ShiftSchema.StartTime);
			Sql.AddColumn(dataTable, ShiftSchema.Duration);
			Sql.AddColumn(dataTable, ShiftSchema.ApplicableDayMask);
			Sql.AddColumn(dataTable, ShiftSchema.ApplicableStartDate);
			Sql.AddColumn(dataTable, ShiftSchema.ApplicableEndDate);
			Sql.AddColumn(dataTable, ShiftSchema.UnpaidDuration);
			Sql.AddColumn(dataTable, ShiftSchema.ShortcutKey);
			Sql.AddColumn(dataTable, ShiftSchema.ForegroundColorValue);
			Sql.AddColumn(dataTable, ShiftSchema.BackgroundColorValue);
			Sql.AddColumn(dataTable, ShiftSchema.Notes);
			Sql.AddColumn(dataTable, ShiftSchema.AssociationDateOffset);
			Sql.AddColumn(dataTable, ShiftSchema.IsActive);
			Sql.AddColumn(dataTable, ShiftSchema.IPAddresses);
			Sql.AddColumn(dataTable, ShiftSchema.GeoFenceLatitude);
			Sql.AddColumn(dataTable, ShiftSchema.GeoFenceLongitude);
			Sql.AddColumn(dataTable, ShiftSchema.GeoFenceRadius);
			Sql.AddColumn(dataTable, ShiftSchema.ContactInfoID);
			Sql.AddColumn(dataTable, ShiftSchema.CustomInfoID);
			return dataTable;
		}

		/// <summary>
		/// Appends one row for the entity and returns its RowIndex, which equals the row count
		/// before the add; the third row added, for example, gets 2.
		/// </summary>
		private int AddBatchDataTableRow(DataTable batchDataTable, Shift entity)
		{
			int rowIndex = batchDataTable.Rows.Count;
			DataRow dataRow = batchDataTable.NewRow();
			Sql.Write(dataRow, BatchTableSchema.RowIndex, rowIndex);
			Sql.Write(dataRow, ShiftSchema.ID, entity.ID);
			Sql.Write(dataRow, ShiftSchema.Code, entity.Code);
			Sql.Write(dataRow, ShiftSchema.Description, entity.Description);
			Sql.Write(dataRow, ShiftSchema.LocationID, entity.Location.ID);
			Sql.Write(dataRow, ShiftSchema.ShiftCategory_DefID, entity.ShiftCategory.ID);
			Sql.Write(dataRow, ShiftSchema.StartTime, entity.StartTime);
			Sql.Write(dataRow, ShiftSchema.Duration, entity.Duration);
			Sql.Write(dataRow, ShiftSchema.ApplicableDayMask, entity.ApplicableDayMask);
			Sql.Write(dataRow, ShiftSchema.ApplicableStartDate, entity.ApplicableStartDate);
			Sql.Write(dataRow, ShiftSchema.ApplicableEndDate, entity.ApplicableEndDate);
			Sql.Write(dataRow, ShiftSchema.UnpaidDuration, entity.UnpaidDuration);
			Sql.Write(dataRow, ShiftSchema.ShortcutKey, entity.ShortcutKey);
			Sql.Write(dataRow, ShiftSchema.ForegroundColorValue, entity.ForegroundColorValue);
			Sql.Write(dataRow, ShiftSchema.BackgroundColorValue, entity.BackgroundColorValue);
			Sql.Write(dataRow, ShiftSchema.Notes, entity.Notes);
			Sql.Write(dataRow, ShiftSchema.AssociationDateOffset, entity.AssociationDateOffset);
			Sql.Write(dataRow, ShiftSchema.IsActive, entity.IsActive);
			Sql.Write(dataRow, ShiftSchema.IPAddresses, entity.IPAddresses);
			Sql.Write(dataRow, ShiftSchema.GeoFenceLatitude, entity.GeoFenceLatitude);
			Sql.Write(dataRow, ShiftSchema.GeoFenceLongitude, entity.GeoFenceLongitude);
			Sql.Write(dataRow, ShiftSchema.GeoFenceRadius, entity.GeoFenceRadius);
			// Takes the child's ID as it stands after the child save earlier in BulkSave.
			Sql.Write(dataRow, ShiftSchema.ContactInfoID, entity.ContactInfo.ID);
			Sql.Write(dataRow, ShiftSchema.CustomInfoID, entity.CustomInfo.ID);
			batchDataTable.Rows.Add(dataRow);

			// AcceptChanges moves the row from Added to Unchanged, which the next step requires.
			// Delete on an Added row would remove it outright instead of marking it Deleted, and
			// SetAdded and SetModified both need a row in the Unchanged state.
			dataRow.AcceptChanges();
			// A deletion mark takes priority, so an existing shift marked for deletion becomes a
			// delete even if it is dirty.
			if (entity.MarkedForDeletion)
			{
				dataRow.Delete();
			}
			else if (entity.ID == 0)
			{
				dataRow.SetAdded();
			}
			else
			{
				dataRow.SetModified();
			}

			return rowIndex;
		}

		#endregion
	}
}
