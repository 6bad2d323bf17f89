/*
 * Loads Location rows from SQL Server along with their ContactInfo and CustomInfo rows, and saves
 * lists of locations back. Reads go through a cache of all locations keyed by ID. The cache is
 * held per thread, is reloaded when it is null or when the base check on the LastUpdated column
 * asks for a refresh, and hands callers clones. A save runs in a fixed order: the children of
 * surviving locations are saved first, so the location rows can store their IDs. Next the location
 * rows are inserted, updated or deleted, by SqlBulkCopy or by an adapter batch. Last, the children
 * of locations whose delete went through are deleted.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Data.SqlClient;
using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.BusinessInfo
{
	/// <summary>
	/// Persists Location entities and their two child entities. It is used only through the
	/// per-thread Instance, and its caching, save ordering and batch-table layout all depend on one
	/// another.
	/// </summary>
	internal class LocationPersistence : BaseEntityPersistence
	{
		// **********************************************************************
		// ** Singleton | Referential Identity Pattern code
		// **********************************************************************

		#region -- Singleton | Referential Identity Pattern --

		[ThreadStatic]
		private static LocationPersistence instance;
		/// <summary>
		/// The backing field is ThreadStatic, so each thread lazily gets its own instance and its
		/// own cached dictionary, with no locking needed.
		/// </summary>
		public static LocationPersistence Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new LocationPersistence();
				}
				return instance;
			}
		}
		/// <summary>
		/// Clears only the calling thread's instance. The next Instance access builds a fresh
		/// object whose cache is null, which forces a full reload on first read.
		/// </summary>
		public static void KillInstance()
		{
			if (instance != null)
			{
				instance = null;
			}
		}

        // **********************************************************************

        Dictionary<int, Location> dictionary = null;
        /// <summary>
        /// Fixed at true, so Read, ReadAll and the save methods take their cache branches. The
        /// false branches read straight from the database instead.
        /// </summary>
        private bool UseDictionary
        {
            get { return true; }
        }
        /// <summary>
        /// Returns the cached dictionary object itself, not a copy, so callers must clone any
        /// entity before handing it out.
        /// </summary>
        private Dictionary<int, Location> GetDictionary(ConnectionWrapper connection)
        {
            if (!this.UseDictionary)
            {
                ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
            }

            // The refresh check on LastUpdated is evaluated first, even when the cache is still
            // null.
            if (this.CheckIfDictionaryNeedsRefreshing(Schema.Location.LastUpdated) || this.dictionary == null)
            {
                this.dictionary = this.ReadDictionary(connection);
            }
            return this.dictionary;
        }
        /// <summary>
        /// An id of 0 together with an empty parent field name means no WHERE clause, so every
        /// location is loaded.
        /// </summary>
        private Dictionary<int, Location> ReadDictionary(ConnectionWrapper connection)
        {
			return this.ReadDictionary(connection, 0, string.Empty, string.Empty);
        }
        /// <summary>
        /// Loads only the row with this id, still through the three-result-set query.
        /// </summary>
        private Dictionary<int, Location> ReadDictionary(ConnectionWrapper connection, int id)
        {
			return this.ReadDictionary(connection, id, string.Empty, string.Empty);
        }
		/// <summary>
		/// Joins the parent IDs into a comma-separated list for an IN clause. For example, [3, 7]
		/// becomes "3, 7", which yields "WHERE [Location].X IN (3, 7)".
		/// </summary>
		private Dictionary<int, Location> ReadDictionary(ConnectionWrapper connection, string parentIDFieldName, List<int> parentIDList)
		{
			string parentIDListString = string.Empty;
			foreach (int parentID in parentIDList)
			{
				if (parentIDListString.Length > 0) parentIDListString += ", ";
				parentIDListString += Formatter.FormatInteger(parentID);
			}
			return this.ReadDictionary(connection, 0, parentIDFieldName, parentIDListString);
		}
        /// <summary>
        /// Sends three SELECTs in one batch, each with the same filter, so that result sets 0, 1
        /// and 2 hold the locations, their contact info and their custom info. A nonzero id takes
        /// precedence over the parent filter.
        /// </summary>
        private Dictionary<int, Location> ReadDictionary(ConnectionWrapper connection, int id, string parentIDFieldName, string parentIDListString) 
        {
			string sql = string.Empty;
			sql += "SELECT * FROM [Location] ";
			if (id != 0)
			{
				sql += "WHERE [Location].ID = @id ";
			}
			else if (parentIDFieldName.Length > 0)
			{
				sql += string.Format("WHERE [Location].{0} IN ({1}) ", parentIDFieldName, parentIDListString);
			}

			// The LEFT JOIN keeps one row per location, even when the location has no matching
			// ContactInfo row.
			sql += "; SELECT [ContactInfo].* FROM [Location] LEFT JOIN [ContactInfo] ON [Location].ContactInfoID = [ContactInfo].ID ";
			if (id != 0)
			{
				sql += "WHERE [Location].ID = @id ";
			}
			else if (parentIDFieldName.Length > 0)
			{
				sql += string.Format("WHERE [Location].{0} IN ({1}) ", parentIDFieldName, parentIDListString);
			}

			sql += "; SELECT [CustomInfo].* FROM [Location] LEFT JOIN [CustomInfo] ON [Location].CustomInfoID = [CustomInfo].ID ";
			if (id != 0)
			{
				sql += "WHERE [Location].ID = @id ";
			}
			else if (parentIDFieldName.Length > 0)
			{
				sql += string.Format("WHERE [Location].{0} IN ({1}) ", parentIDFieldName, parentIDListString);
			}


			// The @id parameter is added only when id is nonzero, which is exactly when the SQL
			// text refers to it.
			CommandWrapper sqlCommand = Sql.CreateCommand(sql, connection);
			if (id != 0)
			{
				sqlCommand.AddParameter("@id", SqlDbType.Int).Value = id;
			}

			DataSet dataset = Sql.ExecuteDataSet(sqlCommand);

            // Both child dictionaries must be filled before the locations, because
            // PopulateDictionary attaches children by looking up each location's ContactInfoID and
            // CustomInfoID in them.
            Dictionary<int, ContactInfo> dictionaryContactInfo = new Dictionary<int, ContactInfo>();
			ContactInfoPersistence.Instance.PopulateDictionary(dictionaryContactInfo, connection, Sql.GetTable(dataset, 1));

            Dictionary<int, CustomInfo> dictionaryCustomInfo = new Dictionary<int, CustomInfo>();
			CustomInfoPersistence.Instance.PopulateDictionary(dictionaryCustomInfo, connection, Sql.GetTable(dataset, 2));

            Dictionary<int, Location> results = new Dictionary<int, Location>();
            this.PopulateDictionary(results, connection, Sql.GetTable(dataset, 0), dictionaryContactInfo, dictionaryCustomInfo);
            return results;
        }

        /// <summary>
        /// Turns each row of the table into a Location, attaches its children from the given
        /// dictionaries, and adds it to the target dictionary under its ID.
        /// </summary>
        internal void PopulateDictionary(Dictionary<int, Location> dictionary, ConnectionWrapper connection, DataTable table, Dictionary<int, ContactInfo> dictionaryContactInfo, Dictionary<int, CustomInfo> dictionaryCustomInfo)
		{
			// A null table leaves the target dictionary unchanged.
			if (table != null)
			{
				foreach (DataRow row in table.Rows)
				{
					Location newEntity = new Location();
					newEntity.ID = Sql.ReadInt(row, Schema.Location.ID);
					newEntity.IsActive = Sql.ReadBoolean(row, Schema.Location.IsActive);
					newEntity.Code = Sql.ReadString(row, Schema.Location.Code);
					newEntity.Description = Sql.ReadString(row, Schema.Location.Description);
					newEntity.IPAddresses = Sql.ReadString(row, Schema.Location.IPAddresses);
					newEntity.GeoFenceLatitude = Sql.ReadDouble(row, Schema.Location.GeoFenceLatitude);
					newEntity.GeoFenceLongitude = Sql.ReadDouble(row, Schema.Location.GeoFenceLongitude);
					newEntity.GeoFenceRadius = Sql.ReadDouble(row, Schema.Location.GeoFenceRadius);
					// When the child ID is not in the dictionary, a new empty ContactInfo is
					// attached instead. CustomInfo on the next line works the same way.
					newEntity.ContactInfo = dictionaryContactInfo.ContainsKey(Sql.ReadInt(row, Schema.Location.ContactInfoID)) ? dictionaryContactInfo[Sql.ReadInt(row, Schema.Location.ContactInfoID)] : new ContactInfo();
					newEntity.CustomInfo = dictionaryCustomInfo.ContainsKey(Sql.ReadInt(row, Schema.Location.CustomInfoID)) ? dictionaryCustomInfo[Sql.ReadInt(row, Schema.Location.CustomInfoID)] : new CustomInfo();
					newEntity.Notes = Sql.ReadString(row, Schema.Location.Notes);
					newEntity.DateCreated = Sql.ReadDateTime(row, Schema.Location.DateCreated);
					newEntity.LastUpdated = Sql.ReadDateTime(row, Schema.Location.LastUpdated);
                    newEntity.DBRowVersion = Sql.ReadBinary(row, Schema.Location.DBRowVersion);
                    // Cleared after all the setters so a freshly loaded entity does not count as
                    // changed.
                    newEntity.IsDirty = false;
					// When a table holds the same ID twice, the first row wins and later rows are
					// dropped.
					if (!dictionary.ContainsKey(newEntity.ID))
					{
						dictionary.Add(newEntity.ID, newEntity);
					}
				}
			}
		}
		#endregion


		// **********************************************************************
		// ** Read Methods
		// **********************************************************************

		#region -- Read Methods --
		internal Location Read(ConnectionWrapper connection, int id)
		{
			// The result is never null. An id of 0, or an id the cache does not hold, returns a
			// new empty Location.
			Location entity = new Location();

			if (id != 0)
			{
                if (this.UseDictionary)
                {
                    Dictionary<int, Location> dictionary = this.GetDictionary(connection);
                    if (dictionary.ContainsKey(id))
                    {
                        // Cloned so that a caller's edits cannot alter the shared cached entity,
                        // and marked clean so the copy starts as unchanged.
                        entity = dictionary[id].Clone();
                        entity.IsDirty = false;
                    }
                }
                else
                {
                    Dictionary<int, Location> dictionary = this.ReadDictionary(connection, id);
                    if (dictionary.ContainsKey(id))
                    {
                        // No clone is needed here, because this dictionary was just built for this
                        // call and nothing else holds it.
                        entity = dictionary[id];
                    }
                }
			}

			return entity;
		}


		/// <summary>
		/// Returns one clean clone per cached location, so callers may modify the list and its
		/// items freely.
		/// </summary>
		internal List<Location> ReadAll(ConnectionWrapper connection)
		{
			List<Location> results = new List<Location>();

            if (this.UseDictionary)
            {
                Dictionary<int, Location> dictionary = this.GetDictionary(connection);
                foreach (Location item in dictionary.Values)
                {
                    Location clone = item.Clone();
                    clone.IsDirty = false;
                    results.Add(clone);
                }
            }
            else
            {
                Dictionary<int, Location> dictionary = this.ReadDictionary(connection);
                results.AddRange(dictionary.Values);
            }

			return results;
		}
        #endregion


		// **********************************************************************
		// ** Populate Methods
		// **********************************************************************

		#region -- Populate Methods --

		internal void Populate(Location entity, ConnectionWrapper connection, DataRow row)
		{
			// The row must not be null. Unlike PopulateDictionary, the children are fetched with a
			// separate Read call each, which costs two extra lookups per row.
			ArgumentValidation.CheckNull(row, "row");
			entity.ID = Sql.ReadInt(row, Schema.Location.ID);
			entity.IsActive = Sql.ReadBoolean(row, Schema.Location.IsActive);
			entity.Code = Sql.ReadString(row, Schema.Location.Code);
			entity.Description = Sql.ReadString(row, Schema.Location.Description);
			entity.IPAddresses = Sql.ReadString(row, Schema.Location.IPAddresses);
			entity.GeoFenceLatitude = Sql.ReadDouble(row, Schema.Location.GeoFenceLatitude);
			entity.GeoFenceLongitude = Sql.ReadDouble(row, Schema.Location.GeoFenceLongitude);
			entity.GeoFenceRadius = Sql.ReadDouble(row, Schema.Location.GeoFenceRadius);
			entity.ContactInfo = ContactInfoPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.Location.ContactInfoID));
			entity.CustomInfo = CustomInfoPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.Location.CustomInfoID));
			entity.Notes = Sql.ReadString(row, Schema.Location.Notes);
			entity.DateCreated = Sql.ReadDateTime(row, Schema.Location.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(row, Schema.Location.LastUpdated);
			entity.DBRowVersion = Sql.ReadBinary(row, Schema.Location.DBRowVersion);
			entity.IsDirty = false;
		}

		/// <summary>
		/// Fills only the scalar columns and leaves the entity's ContactInfo and CustomInfo as they
		/// were.
		/// </summary>
		internal void PopulateNoChildren(Location entity, DataRow row)
		{
			ArgumentValidation.CheckNull(row, "row");
			entity.ID = Sql.ReadInt(row, Schema.Location.ID);
			entity.IsActive = Sql.ReadBoolean(row, Schema.Location.IsActive);
			entity.Code = Sql.ReadString(row, Schema.Location.Code);
			entity.Description = Sql.ReadString(row, Schema.Location.Description);
			entity.IPAddresses = Sql.ReadString(row, Schema.Location.IPAddresses);
			entity.GeoFenceLatitude = Sql.ReadDouble(row, Schema.Location.GeoFenceLatitude);
			entity.GeoFenceLongitude = Sql.ReadDouble(row, Schema.Location.GeoFenceLongitude);
			entity.GeoFenceRadius = Sql.ReadDouble(row, Schema.Location.GeoFenceRadius);
			entity.Notes = Sql.ReadString(row, Schema.Location.Notes);
			entity.DateCreated = Sql.ReadDateTime(row, Schema.Location.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(row, Schema.Location.LastUpdated);
			entity.DBRowVersion = Sql.ReadBinary(row, Schema.Location.DBRowVersion);
			entity.IsDirty = false;
		}
		#endregion


		// **********************************************************************
		// ** Save Methods
		// **********************************************************************

		#region -- Save Methods --
		internal bool Save(ConnectionWrapper connection, Location entity)
		{
			// Wraps the single entity in a list so it takes the same path as a batch. With only
			// one item, IsBulkInsertable always returns false.
			List<Location> list = new List<Location>();
			list.Add(entity);
			return this.BulkSave(connection, list);
		}

		/// <summary>
		/// Returns false as soon as any stage fails, and skips every later stage. deletedIDList
		/// collects the IDs whose delete was queued and has not failed, and it decides which
		/// children get deleted at the end.
		/// </summary>
		internal bool BulkSave(ConnectionWrapper connection, List<Location> entities)
		{
			bool success = true;
			List<int> deletedIDList = new List<int>();

			// *** childrens saved first ***
			if (success)
			{
				// Every surviving location's child is passed on, even when unchanged. A dirty
				// child makes its parent dirty, so the parent row is rewritten with the child's
				// ID, which may be newly assigned.
				List<ContactInfo> children = new List<ContactInfo>();
				foreach (Location entity in entities)
				{
					if (!entity.MarkedForDeletion)
					{
						entity.IsDirty = entity.IsDirty || entity.ContactInfo.IsDirty;
						children.Add(entity.ContactInfo);
					}
				}
				success = success && ContactInfoPersistence.Instance.BulkSave(connection, children);
			}

			// *** childrens saved first ***
			if (success)
			{
				List<CustomInfo> children = new List<CustomInfo>();
				foreach (Location entity in entities)
				{
					if (!entity.MarkedForDeletion)
					{
						entity.IsDirty = entity.IsDirty || entity.CustomInfo.IsDirty;
						children.Add(entity.CustomInfo);
					}
				}
				success = success && CustomInfoPersistence.Instance.BulkSave(connection, children);
			}

			if (success)
			{
				// All-new batches of 50 or more go through SqlBulkCopy. Any other batch goes
				// through the adapter below.
				if (this.IsBulkInsertable(entities))
				{
					success = success && this.BulkInsert(connection, entities);
				}
				else
				{
					// Maps each batch-table row index to its entity, so the adapter's results can
					// be written back to the right object.
					Dictionary<int, Location> updateDictionary = new Dictionary<int, Location>();

					DataTable batchDataTable = this.CreateBatchDataTable();
					foreach (Location entity in entities)
					{
						// Rows are queued as follows: new and not deleted becomes an insert,
						// existing and deleted becomes a delete, and existing and dirty becomes an
						// update. New-but-deleted and clean existing entities are skipped.
						if ((entity.ID == 0 && !entity.MarkedForDeletion) || (entity.ID != 0 && entity.MarkedForDeletion) || (entity.ID != 0 && !entity.MarkedForDeletion && entity.IsDirty))
						{
							// **********************************************************************
							// ** deal with a dupe entity in the batch if one exists
							// **********************************************************************
							if (!deletedIDList.Contains(entity.ID))
							{
								int rowIndex = this.AddBatchDataTableRow(batchDataTable, entity);
								updateDictionary.Add(rowIndex, entity);
								if (entity.MarkedForDeletion)
								{
									deletedIDList.Add(entity.ID);
								}
							}
						}
					}

					// **********************************************************************
					// ** make sure we have things to save
					// **********************************************************************
					if (updateDictionary.Count > 0)
					{
						// **********************************************************************
						// ** Create an adapter with Insert/Update/Delete Commands
						// **********************************************************************
						AdapterWrapper sqlAdapter = Sql.CreateAdapter(batchDataTable);
						// The adapter picks insert, update or delete for each row from the row
						// state set in AddBatchDataTableRow.
						sqlAdapter.SetInsertCommand(this.GenerateBatchInsertCommand(connection));
						sqlAdapter.SetUpdateCommand(this.GenerateBatchUpdateCommand(connection));
						sqlAdapter.SetDeleteCommand(this.GenerateBatchDeleteCommand(connection));

						// **********************************************************************
						// ** Do it!!!
						// **********************************************************************
						success = success && Sql.ExecuteAdapter(sqlAdapter);

                        if (success)
                        {

                            if (this.RecordActivity)
                            {
                                this.StartActivityLog();
                            }

							// Inserted rows now carry the new identity in their ID column, copied
							// from the output parameter. Updated rows keep their ID.
							foreach (DataRow row in batchDataTable.Rows)
							{
								if (!row.HasErrors)
								{
									// **********************************************************************
									// ** Update primary key for not deleted records
									// **********************************************************************
									int rowIndex = Sql.ReadInt(row, BatchTableSchema.RowIndex);
									if (updateDictionary.ContainsKey(rowIndex))
									{
                                        if (this.RecordActivity)
                                        {
                                            // The entry records the old and the new ID. For an
                                            // insert the old ID is 0.
                                            this.AddActivityLogEntry(updateDictionary[rowIndex], "Location", updateDictionary[rowIndex].ID, Sql.ReadInt(row, Schema.Location.ID));
                                        }

										updateDictionary[rowIndex].ID = Sql.ReadInt(row, Schema.Location.ID);
										updateDictionary[rowIndex].IsDirty = false;
									}
									else
									{
										// Every clean row came from AddBatchDataTableRow, so a
										// missing index stops the save.
										ArgumentValidation.Fail("The dictionary [updateDictionary] does not contain a key for rowIndex [{0}].", rowIndex);
									}
								}
								else if (row.RowState == DataRowState.Deleted)
								{
									// **********************************************************************
									// ** We could not delete this record because of dependancies so we 
									// ** should take it out of the ID list so that we do not delete the children
									// **********************************************************************
									int pk = Sql.ReadInt(row, Schema.Location.ID, DataRowVersion.Original);
									if (deletedIDList.Contains(pk))
									{
										// Removing the ID keeps this location's children from
										// being deleted and keeps it out of the deleted log
										// records.
										deletedIDList.Remove(pk);
									}
								}
							}

                            if (this.RecordActivity)
                            {
                                // Deletions are logged in a separate pass, with the same ID as
                                // both old and new, for every input entity marked for deletion.
                                foreach (Location entity in entities)
                                {
                                    if (entity.MarkedForDeletion)
                                    {
                                        this.AddActivityLogEntry(entity, "Location", entity.ID, entity.ID);
                                    }
                                }
                                success = success && this.SaveActivityLog(connection);
                            }

                            // Writes log records only for the IDs still in deletedIDList, which
                            // are the deletes that did not report an error.
                            success = success && this.CreateDeletedDatabaseUpdatedLogRecords(connection, "Location", deletedIDList);

                            if (this.UseDictionary)
                            {
                                // Runs only after a successful adapter save. BulkInsert makes the
                                // same call on its own path.
                                this.ResetDictionaryLastRefreshed();
                            }
                        }

					}
				}
			}


			// *** parents deleted last ****
			if (success)
			{
				List<ContactInfo> children = new List<ContactInfo>();
				foreach (Location entity in entities)
				{
					// Children are deleted only after their parent, because the location row
					// references them. A parent whose delete failed keeps its children, and a
					// never-saved parent (ID 0) loses them.
					if (entity.MarkedForDeletion && (entity.ID == 0 || deletedIDList.Contains(entity.ID)))
					{
						entity.ContactInfo.MarkedForDeletion = true;
						children.Add(entity.ContactInfo);
					}
				}
				success = success && ContactInfoPersistence.Instance.BulkSave(connection, children);
			}

			// *** parents deleted last ****
			if (success)
			{
				List<CustomInfo> children = new List<CustomInfo>();
				foreach (Location entity in entities)
				{
					if (entity.MarkedForDeletion && (entity.ID == 0 || deletedIDList.Contains(entity.ID)))
					{
						entity.CustomInfo.MarkedForDeletion = true;
						children.Add(entity.CustomInfo);
					}
				}
				success = success && CustomInfoPersistence.Instance.BulkSave(connection, children);
			}

			return success;
		}

		/// <summary>
		/// Inserts all entities with SqlBulkCopy and infers their IDs from the table's maximum ID.
		/// If the maximum is 120 before and 60 entities are sent, it must be 180 afterwards, and
		/// the entities receive 121 through 180 in list order.
		/// </summary>
		private bool BulkInsert(ConnectionWrapper connection, List<Location> entities)
		{
			bool success = true;

			int startingID = this.GetMaxID(connection, "Location");

			if (success)
			{
				DataTable batchDataTable = this.CreateBatchDataTable();
				foreach (Location entity in entities)
				{
					this.AddBatchDataTableRow(batchDataTable, entity);
				}
				// The Location table has no RowIndex column, and the mappings below copy columns
				// by name.
				batchDataTable.Columns.Remove("RowIndex");

				// Runs inside the current transaction from TransactionWrapper. Without the
				// KeepIdentity option, the server assigns the identity values and ignores the zero
				// IDs that are sent.
				using (SqlBulkCopy bulkCopy = new SqlBulkCopy(connection.Connection, SqlBulkCopyOptions.Default, TransactionWrapper.GetTransaction()))
				{
					bulkCopy.BulkCopyTimeout = 180;
					bulkCopy.DestinationTableName = "Location";
					bulkCopy.ColumnMappings.Add(Schema.Location.ID.Name, Schema.Location.ID.Name);
					bulkCopy.ColumnMappings.Add(Schema.Location.IsActive.Name, Schema.Location.IsActive.Name);
					bulkCopy.ColumnMappings.Add(Schema.Location.Code.Name, Schema.Location.Code.Name);
					bulkCopy.ColumnMappings.Add(Schema.Location.Description.Name, Schema.Location.Description.Name);
					bulkCopy.ColumnMappings.Add(Schema.Location.IPAddresses.Name, Schema.Location.IPAddresses.Name);
					bulkCopy.ColumnMappings.Add(Schema.Location.GeoFenceLatitude.Name, Schema.Location.GeoFenceLatitude.Name);
					bulkCopy.ColumnMappings.Add(Schema.Location.GeoFenceLongitude.Name, Schema.Location.GeoFenceLongitude.Name);
					bulkCopy.ColumnMappings.Add(Schema.Location.GeoFenceRadius.Name, Schema.Location.GeoFenceRadius.Name);
					bulkCopy.ColumnMappings.Add(Schema.Location.ContactInfoID.Name, Schema.Location.ContactInfoID.Name);
					bulkCopy.ColumnMappings.Add(Schema.Location.CustomInfoID.Name, Schema.Location.CustomInfoID.Name);
					bulkCopy.ColumnMappings.Add(Schema.Location.Notes.Name, Schema.Location.Notes.Name);
					bulkCopy.WriteToServer(batchDataTable);
					bulkCopy.Close();
				}

				int endingID = this.GetMaxID(connection, "Location");
				// When the count does not match, no IDs are written back and the method returns
				// false. Nothing already copied is undone here.
				success = (endingID == startingID + entities.Count);
			}

			if (success)
			{
                if (this.RecordActivity)
                {
                    this.StartActivityLog();
                }
                for (int i = 0; i < entities.Count; i++)
				{
					int newID = startingID + i + 1;
                    if (this.RecordActivity)
                    {
                        this.AddActivityLogEntry(entities[i], "Location", entities[i].ID, newID);
                    }

					entities[i].ID = newID;
					entities[i].IsDirty = false;
				}
                if (this.RecordActivity)
                {
                    success = success && this.SaveActivityLog(connection);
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
		/// A batch qualifies only with at least 50 entities, every one new and none marked for
		/// deletion. For example, 49 new entities take the adapter path.
		/// </summary>
		private bool IsBulkInsertable(List<Location> entities)
		{
			if (entities.Count < 50) return false;

			foreach (Location entity in entities)
			{
				if (entity.ID != 0 || entity.MarkedForDeletion) return false;
			}
			return true;
		}

        /// <summary>
        /// Fixed at true, so every save writes activity log entries.
        /// </summary>
        private bool RecordActivity
        {
            get { return true; }
        }
		#endregion


		// **********************************************************************
		// ** Batch Data Table Methods
		// **********************************************************************

		#region -- Batch Data Table Methods --

		private CommandWrapper GenerateBatchUpdateCommand(ConnectionWrapper connection)
		{
			// LastUpdated is set by the server clock, and DateCreated is left untouched. Each
			// parameter takes its value from the batch-table column of the same schema field.
			string sql = "UPDATE [Location] SET " +
				"    IsActive = @isActive," +
				"    Code = @code," +
				"    Description = @description," +
				"    IPAddresses = @iPAddresses," +
				"    GeoFenceLatitude = @geoFenceLatitude," +
				"    GeoFenceLongitude = @geoFenceLongitude," +
				"    GeoFenceRadius = @geoFenceRadius," +
				"    ContactInfoID = @contactInfoID," +
				"    CustomInfoID = @customInfoID," +
				"    Notes = @notes," +
				"    LastUpdated = getdate() " +
				"WHERE ID = @id";
			CommandWrapper sqlCommand = Sql.CreateCommand(sql, connection);

			Sql.SetParameterSourceColumn(sqlCommand, "@isActive", Schema.Location.IsActive);
			Sql.SetParameterSourceColumn(sqlCommand, "@code", Schema.Location.Code);
			Sql.SetParameterSourceColumn(sqlCommand, "@description", Schema.Location.Description);
			Sql.SetParameterSourceColumn(sqlCommand, "@iPAddresses", Schema.Location.IPAddresses);
			Sql.SetParameterSourceColumn(sqlCommand, "@geoFenceLatitude", Schema.Location.GeoFenceLatitude);
			Sql.SetParameterSourceColumn(sqlCommand, "@geoFenceLongitude", Schema.Location.GeoFenceLongitude);
			Sql.SetParameterSourceColumn(sqlCommand, "@geoFenceRadius", Schema.Location.GeoFenceRadius);
			Sql.SetParameterSourceColumn(sqlCommand, "@contactInfoID", Schema.Location.ContactInfoID);
			Sql.SetParameterSourceColumn(sqlCommand, "@customInfoID", Schema.Location.CustomInfoID);
			Sql.SetParameterSourceColumn(sqlCommand, "@notes", Schema.Location.Notes);
			Sql.SetParameterSourceColumn(sqlCommand, "@id", Schema.Location.ID);

			// An update returns nothing, so the row keeps the ID it was written with.
			sqlCommand.Command.UpdatedRowSource = UpdateRowSource.None;
			return sqlCommand;
		}

		private CommandWrapper GenerateBatchInsertCommand(ConnectionWrapper connection)
		{
			// SCOPE_IDENTITY returns the identity created by this INSERT and passes it out through
			// the @id output parameter.
			string sql = "INSERT INTO [Location] (" +
				"   IsActive," +
				"    Code," +
				"    Description," +
				"    IPAddresses," +
				"    GeoFenceLatitude," +
				"    GeoFenceLongitude," +
				"    GeoFenceRadius," +
				"    ContactInfoID," +
				"    CustomInfoID," +
				"    Notes," +
				"    LastUpdated," +
				"    DateCreated) " +
				"VALUES\t(" +
			    "    @isActive," +
			    "    @code," +
			    "    @description," +
			    "    @iPAddresses," +
			    "    @geoFenceLatitude," +
			    "    @geoFenceLongitude," +
			    "    @geoFenceRadius," +
			    "    @contactInfoID," +
			    "    @customInfoID," +
			    "    @notes," +
			    "    getdate()," +
			    "    getdate()) " +
				"SET @id = SCOPE_IDENTITY() ";
			CommandWrapper sqlCommand = Sql.CreateCommand(sql, connection);

			Sql.SetParameterSourceColumn(sqlCommand, "@isActive", Schema.Location.IsActive);
			Sql.SetParameterSourceColumn(sqlCommand, "@code", Schema.Location.Code);
			Sql.SetParameterSourceColumn(sqlCommand, "@description", Schema.Location.Description);
			Sql.SetParameterSourceColumn(sqlCommand, "@iPAddresses", Schema.Location.IPAddresses);
			Sql.SetParameterSourceColumn(sqlCommand, "@geoFenceLatitude", Schema.Location.GeoFenceLatitude);
			Sql.SetParameterSourceColumn(sqlCommand, "@geoFenceLongitude", Schema.Location.GeoFenceLongitude);
			Sql.SetParameterSourceColumn(sqlCommand, "@geoFenceRadius", Schema.Location.GeoFenceRadius);
			Sql.SetParameterSourceColumn(sqlCommand, "@contactInfoID", Schema.Location.ContactInfoID);
			Sql.SetParameterSourceColumn(sqlCommand, "@customInfoID", Schema.Location.CustomInfoID);
			Sql.SetParameterSourceColumn(sqlCommand, "@notes", Schema.Location.Notes);
			Sql.SetParameterSourceColumn(sqlCommand, "@id", Schema.Location.ID, ParameterDirection.Output);

			// Copies @id back into the row's ID column, which BulkSave then reads to set the
			// entity's new ID.
			sqlCommand.Command.UpdatedRowSource = UpdateRowSource.OutputParameters;
			return sqlCommand;
		}

		private CommandWrapper GenerateBatchDeleteCommand(ConnectionWrapper connection)
		{
			string sql = "DELETE FROM [Location] WHERE ID = @id ";
			CommandWrapper sqlCommand = Sql.CreateCommand(sql, connection);
			Sql.SetParameterSourceColumn(sqlCommand, "@id", Schema.Location.ID);
			// A delete returns nothing to copy back into the row.
			sqlCommand.Command.UpdatedRowSource = UpdateRowSource.None;
			return sqlCommand;
		}

		/// <summary>
		/// The columns must match the source columns the three commands bind to. RowIndex is extra
		/// and only links each row back to its entity.
		/// </summary>
		private DataTable CreateBatchDataTable()
		{
			DataTable result = new DataTable();
			Sql.AddColumn(result, BatchTableSchema.RowIndex);
			Sql.AddColumn(result, Schema.Location.ID);
			Sql.AddColumn(result, Schema.Location.IsActive);
			Sql.AddColumn(result, Schema.Location.Code);
			Sql.AddColumn(result, Schema.Location.Description);
			Sql.AddColumn(result, Schema.Location.IPAddresses);
			Sql.AddColumn(result, Schema.Location.GeoFenceLatitude);
			Sql.AddColumn(result, Schema.Location.GeoFenceLongitude);
			Sql.AddColumn(result, Schema.Location.GeoFenceRadius);
			Sql.AddColumn(result, Schema.Location.ContactInfoID);
			Sql.AddColumn(result, Schema.Location.CustomInfoID);
			Sql.AddColumn(result, Schema.Location.Notes);
			return result;
		}

		private int AddBatchDataTableRow(DataTable batchDataTable, Location entity)
		{
			// The row count taken before the add gives indexes 0, 1, 2 and so on, which are the
			// keys BulkSave uses in updateDictionary.
			int rowIndex = batchDataTable.Rows.Count;
			DataRow row = batchDataTable.NewRow();
			Sql.Write(row, BatchTableSchema.RowIndex, rowIndex);
			Sql.Write(row, Schema.Location.ID, entity.ID);
			Sql.Write(row, Schema.Location.IsActive, entity.IsActive);
			Sql.Write(row, Schema.Location.Code, entity.Code);
			Sql.Write(row, Schema.Location.Description, entity.Description);
			Sql.Write(row, Schema.Location.IPAddresses, entity.IPAddresses);
			Sql.Write(row, Schema.Location.GeoFenceLatitude, entity.GeoFenceLatitude);
			Sql.Write(row, Schema.Location.GeoFenceLongitude, entity.GeoFenceLongitude);
			Sql.Write(row, Schema.Location.GeoFenceRadius, entity.GeoFenceRadius);
			// The children have been saved by this point, so new children already carry their
			// assigned IDs.
			Sql.Write(row, Schema.Location.ContactInfoID, entity.ContactInfo.ID);
			Sql.Write(row, Schema.Location.CustomInfoID, entity.CustomInfo.ID);
			Sql.Write(row, Schema.Location.Notes, entity.Notes);
			batchDataTable.Rows.Add(row);

			// The row is accepted first so that it is Unchanged. SetAdded and SetModified only
			// work on Unchanged rows, and Delete then marks the row Deleted instead of removing
			// it, as it would for an Added row.
			row.AcceptChanges();
			if (entity.MarkedForDeletion)
			{
				row.Delete();
			}
			else if (entity.ID == 0)
			{
				row.SetAdded();
			}
			else
			{
				row.SetModified();
			}

			return rowIndex;
		}
		#endregion
	}
}
