/*
 * Reads and writes activity log entries in the [ActivityLogEntry] SQL table, turning result rows
 * into entity objects and saving changed entities back. Reads build one SELECT, filtered by a
 * single ID, by a parent column IN list, or not at all, and map each row into an entity through
 * PopulateDictionary. Read and ReadAll can serve clones from a cached dictionary, but
 * UseDictionary returns false, so each call queries the database. Saving goes through BulkSave: 50
 * or more all-new entities go through SqlBulkCopy, and everything else goes through a DataTable
 * whose row states drive a data adapter's insert, update and delete commands. Afterwards each
 * saved entity gets its database ID and IsDirty is cleared.
 */
using System;
using System.Collections.Generic;

using System.Data.SqlClient;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.Framework.SDK;
using System.Data;

using ActivityLogEntrySchema = TORSATRA.SnapSchedulePremium.SDK.Schema.ActivityLogEntry;

using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.BusinessInfo;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base
{
    /// <summary>
    /// Callers reach the per-thread object through Instance; its only own state is the optional
    /// cache of entries keyed by ID.
    /// </summary>
    internal class ActivityLogEntryPersistence : BaseEntityPersistence
    {
        // Instance of current class
        [ThreadStatic()]
        private static ActivityLogEntryPersistence instance = null;
        /// <summary>
        /// Cache of every row keyed by ID, filled and reloaded only by GetDictionary.
        /// </summary>
        private Dictionary<int, ActivityLogEntry> dictionary = null;
        
        /// <summary>Gets the instance of this class</summary>
        public static ActivityLogEntryPersistence Instance
        {
            get
            {
                if ((instance == null))
                {
                    instance = new ActivityLogEntryPersistence();
                }
                return instance;
            }
        }
        
        /// <summary>Kills the instance of this class</summary>
        public static void KillInstance()
        {
            // Clears only the calling thread's instance; the next Instance access on that thread
            // builds a new one with an empty cache.
            if ((instance != null))
            {
                instance = null;
            }
        }

        /// <summary>
        /// Returns false, so Read and ReadAll query the database on every call, and BulkSave and
        /// BulkInsert skip resetting the cache timestamp.
        /// </summary>
        private bool UseDictionary
        {
            get
            {
                return false;
            }
        }

        private Dictionary<int, ActivityLogEntry> GetDictionary(ConnectionWrapper connection)
        {
            // Guard so the cache is only loaded when caching is switched on.
            if (!UseDictionary)
                ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");

            // Reloads the whole table when the base class reports the table as changed since the
            // last load, or on first use.
            if (CheckIfDictionaryNeedsRefreshing(ActivityLogEntrySchema.LastUpdated) || this.dictionary == null)
                this.dictionary = ReadDictionary(connection);
            
            return this.dictionary;
        }

        #region Read Methods
        private Dictionary<int, ActivityLogEntry> ReadDictionary(ConnectionWrapper connection)
        {
            // An ID of 0 and an empty field name add no WHERE clause, so the whole table is
            // returned.
            return ReadDictionary(connection, 0, string.Empty, string.Empty);
        }

        private Dictionary<int, ActivityLogEntry> ReadDictionary(ConnectionWrapper connection, int id)
        {
            return ReadDictionary(connection, id, string.Empty, string.Empty);
        }

        private Dictionary<int, ActivityLogEntry> ReadDictionary(ConnectionWrapper connection, string parentIDFieldName, List<int> parentIDList)
        {
            // Joins the IDs into a comma-separated list, for example [3, 7, 9] becomes "3, 7, 9",
            // for use inside an IN clause.
            string parentIDListString = string.Empty;
            foreach (int parentID in parentIDList)
            {
                if (parentIDListString.Length > 0)
                    parentIDListString += ", ";
                parentIDListString += Formatter.FormatInteger(parentID);
            }
            return ReadDictionary(connection, 0, parentIDFieldName, parentIDListString);
        }
        
        private Dictionary<int, ActivityLogEntry> ReadDictionary(ConnectionWrapper connection, int id, string parentIDFieldName, string parentIDListString)
        {
			string commandText = string.Empty;
			commandText += "SELECT * FROM [ActivityLogEntry] ";
			// A nonzero id takes precedence: the parent filter is applied only when id is 0 and a
			// field name is given.
			if (id != 0) {
				commandText += "WHERE [ActivityLogEntry].ID = @id ";
			} else if (parentIDFieldName.Length > 0) {
				// The parent column name and ID list are placed into the SQL text exactly as
				// given, so callers must pass a real column name and an already formatted list.
				commandText += string.Format("WHERE [ActivityLogEntry].{0} IN ({1}) ", parentIDFieldName, parentIDListString);
			}
			
			CommandWrapper command = Sql.CreateCommand(commandText, connection);
			if (id != 0) {
				// The @id parameter is added only in the branch whose WHERE clause refers to it.
				command.AddParameter("@id", SqlDbType.Int).Value = id;
			}
						
			DataSet data = Sql.ExecuteDataSet(command);
			Dictionary<int, ActivityLogEntry> dictionary = new Dictionary<int, ActivityLogEntry>();
			// Only the first table of the result set is mapped; a null table leaves the new
			// dictionary empty.
			PopulateDictionary(dictionary, connection, Sql.GetTable(data, 0));
			
			return dictionary;
        }
        
        /// <summary>
        /// Fills the caller's dictionary with one entity per row of the table and does nothing when
        /// the table is null.
        /// </summary>
        internal void PopulateDictionary(Dictionary<int, ActivityLogEntry> dictionary, ConnectionWrapper connection, DataTable table)
        {
            if ((table != null)) {
                ActivityLogEntry entity;
                foreach (DataRow row in table.Rows) {
					entity = new ActivityLogEntry();
					entity.ID = Sql.ReadInt(row, ActivityLogEntrySchema.ID);
					entity.ActivityValue = Sql.ReadInt(row, ActivityLogEntrySchema.ActivityValue);
					// The user is built from its ID alone; none of its other fields are read here.
					entity.AppUser = new AppUser(Sql.ReadInt(row, ActivityLogEntrySchema.AppUserID));
					entity.MachineName = Sql.ReadString(row, ActivityLogEntrySchema.MachineName);
					entity.EntityIdentifier = Sql.ReadInt(row, ActivityLogEntrySchema.EntityIdentifier);
					entity.EntityName = Sql.ReadString(row, ActivityLogEntrySchema.EntityName);
					entity.Description = Sql.ReadString(row, ActivityLogEntrySchema.Description);
					entity.DateCreated = Sql.ReadDateTime(row, ActivityLogEntrySchema.DateCreated);
					entity.LastUpdated = Sql.ReadDateTime(row, ActivityLogEntrySchema.LastUpdated);
					entity.DBRowVersion = Sql.ReadBinary(row, ActivityLogEntrySchema.DBRowVersion);
					// A freshly loaded entity matches the database, so it starts clean.
					entity.IsDirty = false;
					
					// If two rows share an ID, the first one read is kept and later ones are
					// dropped.
					if (!dictionary.ContainsKey(entity.ID))
						dictionary.Add(entity.ID, entity);
				}
			}
		}

        /// <summary>
        /// Always returns an entity, never null: for an id of 0 or an ID with no row, the caller
        /// gets a new blank entity.
        /// </summary>
        internal ActivityLogEntry Read(ConnectionWrapper connection, int id)
        {
            ActivityLogEntry entity = new ActivityLogEntry();
            if (id != 0) {
                if (this.UseDictionary) {
                    Dictionary<int, ActivityLogEntry> dictionary = GetDictionary(connection);
                    if (dictionary.ContainsKey(id)) {
                        // The cached entry is cloned so that edits by the caller do not change the
                        // cache.
                        entity = dictionary[id].Clone();
                        entity.IsDirty = false;
                    }
                } else {
                    Dictionary<int, ActivityLogEntry> dictionary = this.ReadDictionary(connection, id);
                    if (dictionary.ContainsKey(id)) {
                        // No clone is needed here because the dictionary was built for this call
                        // alone and is then discarded.
                        entity = dictionary[id];
                    }
                }
            }
            return entity;
        }

        internal List<ActivityLogEntry> ReadAll(ConnectionWrapper connection)
        {
            List<ActivityLogEntry> listOfEntities = new List<ActivityLogEntry>();
            if (this.UseDictionary) {
                Dictionary<int, ActivityLogEntry> dictionary = GetDictionary(connection);
                foreach (ActivityLogEntry entity in dictionary.Values) {
                    ActivityLogEntry listEntity = entity.Clone();
                    listEntity.IsDirty = false;
                    listOfEntities.Add(listEntity);
                }
            } else {
                Dictionary<int, ActivityLogEntry> dictionary = this.ReadDictionary(connection);
                // Entities come back in dictionary enumeration order, and an empty table gives an
                // empty list.
                listOfEntities.AddRange(dictionary.Values);
            }
            return listOfEntities;
        }

        /// <summary>
        /// Fills an existing entity from one row using the same column mapping as
        /// PopulateDictionary, including a user built from its ID only.
        /// </summary>
        internal void Populate(ActivityLogEntry entity, ConnectionWrapper connection, DataRow row)
        {
            ArgumentValidation.CheckNull(row, "row");
            entity.ID = Sql.ReadInt(row, ActivityLogEntrySchema.ID);
            entity.ActivityValue = Sql.ReadInt(row, ActivityLogEntrySchema.ActivityValue);
            entity.AppUser = new AppUser(Sql.ReadInt(row, ActivityLogEntrySchema.AppUserID));
            entity.MachineName = Sql.ReadString(row, ActivityLogEntrySchema.MachineName);
            entity.EntityIdentifier = Sql.ReadInt(row, ActivityLogEntrySchema.EntityIdentifier);
            entity.EntityName = Sql.ReadString(row, ActivityLogEntrySchema.EntityName);
            entity.Description = Sql.ReadString(row, ActivityLogEntrySchema.Description);
            entity.DateCreated = Sql.ReadDateTime(row, ActivityLogEntrySchema.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, ActivityLogEntrySchema.LastUpdated);
            entity.DBRowVersion = Sql.ReadBinary(row, ActivityLogEntrySchema.DBRowVersion);
            entity.IsDirty = false;
        }

        /// <summary>
        /// Same mapping as Populate, except that the entity's AppUser is left as it was.
        /// </summary>
        internal void PopulateNoChildren(ActivityLogEntry entity, DataRow row)
        {
            ArgumentValidation.CheckNull(row, "row");
            entity.ID = Sql.ReadInt(row, ActivityLogEntrySchema.ID);
            entity.ActivityValue = Sql.ReadInt(row, ActivityLogEntrySchema.ActivityValue);
            entity.MachineName = Sql.ReadString(row, ActivityLogEntrySchema.MachineName);
            entity.EntityIdentifier = Sql.ReadInt(row, ActivityLogEntrySchema.EntityIdentifier);
            entity.EntityName = Sql.ReadString(row, ActivityLogEntrySchema.EntityName);
            entity.Description = Sql.ReadString(row, ActivityLogEntrySchema.Description);
            entity.DateCreated = Sql.ReadDateTime(row, ActivityLogEntrySchema.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, ActivityLogEntrySchema.LastUpdated);
            entity.DBRowVersion = Sql.ReadBinary(row, ActivityLogEntrySchema.DBRowVersion);
            entity.IsDirty = false;
        }

        #endregion

        #region Save Methods
        /// <summary>
        /// A single entity is below the bulk threshold of 50, so it always goes through the adapter
        /// path of BulkSave.
        /// </summary>
        internal bool Save(ConnectionWrapper connection, ActivityLogEntry entity)
        {
            List<ActivityLogEntry> entities = new List<ActivityLogEntry>();
            entities.Add(entity);
            return BulkSave(connection, entities);
        }
        
        /// <summary>
        /// Updates the entities in place, writing new IDs and clearing IsDirty, and returns false
        /// if any database stage reports failure.
        /// </summary>
        internal bool BulkSave(ConnectionWrapper connection, List<ActivityLogEntry> entities)
        {
            bool saveSuccess = true;
            if (saveSuccess){
                if (IsBulkInsertable(entities)) {
                    // BULK INSERT
                    saveSuccess &= BulkInsert(connection, entities);
                } else {
                    // Maps each batch row's RowIndex to its entity so that values the adapter
                    // writes back can be copied onto the right object.
                    Dictionary<int, ActivityLogEntry> updateDictionary = new Dictionary<int, ActivityLogEntry>();
                    // IDs of entities being deleted; after the save, the ones still listed are
                    // handed to CreateDeletedDatabaseUpdatedLogRecords.
                    List<int> deleteChildDatabaseUpdatedIDs = new List<int>();
                    DataTable batchDataTable = CreateBatchDataTable();
                    foreach (ActivityLogEntry entity in entities) {
                        // New and not marked for deletion means insert, existing and marked means
                        // delete, and existing, unmarked and dirty means update. Anything else is
                        // skipped: a new entity marked for deletion never reaches the database,
                        // and a clean existing one is not rewritten.
                        if ((entity.ID == 0 && !entity.MarkedForDeletion) || ((entity.ID != 0 && entity.MarkedForDeletion) || (entity.ID != 0 && !entity.MarkedForDeletion && entity.IsDirty))) {
                            // An entity whose ID is already queued for deletion in this call is
                            // skipped, so a repeated entity cannot add a second row for that ID.
                            if (!deleteChildDatabaseUpdatedIDs.Contains(entity.ID)) {
                                 int rowIndex = AddBatchDataTableRow(batchDataTable, entity);
                                updateDictionary.Add(rowIndex, entity);
                                if (entity.MarkedForDeletion)
                                    deleteChildDatabaseUpdatedIDs.Add(entity.ID);
                            }
                        }
                    }
                    
                    // With nothing to send, no command is built and the method returns true.
                    if (updateDictionary.Count > 0) {
                        AdapterWrapper adapter = Sql.CreateAdapter(batchDataTable);
                        // The adapter chooses among these three commands by each row's state,
                        // which AddBatchDataTableRow set.
                        adapter.SetInsertCommand(GenerateBatchInsertCommand(connection));
                        adapter.SetUpdateCommand(GenerateBatchUpdateCommand(connection));
                        adapter.SetDeleteCommand(GenerateBatchDeleteCommand(connection));
                        saveSuccess &= Sql.ExecuteAdapter(adapter);
                        
                        if (saveSuccess) {
                            if (RecordActivity) StartActivityLog();
                            
                            // Rows that saved cleanly carry the ID the database returned, which
                            // for inserts is the @id output copied in by the insert command.
                            foreach (DataRow row in batchDataTable.Rows) {
                                if (!row.HasErrors) {
                                    int rowIndex = Sql.ReadInt(row, BatchTableSchema.RowIndex);
                                    if (updateDictionary.ContainsKey(rowIndex)) {
                                        // RecordActivity returns false, so no activity log entries
                                        // are added here.
                                        if (RecordActivity) AddActivityLogEntry(updateDictionary[rowIndex], "ActivityLogEntry", updateDictionary[rowIndex].ID, Sql.ReadInt(row, ActivityLogEntrySchema.ID));
                                        updateDictionary[rowIndex].ID = Sql.ReadInt(row, ActivityLogEntrySchema.ID);
                                        updateDictionary[rowIndex].IsDirty = false;
                                    } else
                                        ArgumentValidation.Fail("The dictionary [updateDictionary] does not contain a key for rowIndex [{0}].", rowIndex);
                                } else if (row.RowState == DataRowState.Deleted) {
                                    // A deleted row's current values cannot be read, so its ID is
                                    // taken from the Original version.
                                    int id = Sql.ReadInt(row, ActivityLogEntrySchema.ID, DataRowVersion.Original);
                                    if (deleteChildDatabaseUpdatedIDs.Contains(id)) deleteChildDatabaseUpdatedIDs.Remove(id);
                                }
                            }
                            
                            // Deletions are logged from the entities list because the loop above
                            // reads back only rows without errors.
                            if (RecordActivity) {
                                foreach (ActivityLogEntry entity in entities) {
                                    if (entity.MarkedForDeletion)
                                        AddActivityLogEntry(entity, "ActivityLogEntry", entity.ID, entity.ID);
                                }
                                saveSuccess &= SaveActivityLog(connection);
                            }

                            // Writes deletion log records for the IDs still in the list after the
                            // failed deletes were removed.
                            saveSuccess &= CreateDeletedDatabaseUpdatedLogRecords(connection, "ActivityLogEntry", deleteChildDatabaseUpdatedIDs);
                            if (UseDictionary) ResetDictionaryLastRefreshed();
                        }
                    }
                }
            }
            return saveSuccess;
        }
        
        /// <summary>
        /// Inserts every entity through SqlBulkCopy and then derives the new IDs from the table's
        /// highest ID before and after the copy.
        /// </summary>
        private bool BulkInsert(ConnectionWrapper connection, List<ActivityLogEntry> entities)
        {
            bool insertSuccess = true;
            
            // With a highest ID of 120 before the copy, the new rows are expected to receive 121
            // upward.
            int maxIDBefore = GetMaxID(connection, "ActivityLogEntry"); // Get the max ID before the bulk insert so we know which IDs are new after the bulk insert.
            
            if (insertSuccess) {
	            DataTable destinationTable = CreateBatchDataTable();
	            foreach (ActivityLogEntry entity in entities) {
	                AddBatchDataTableRow(destinationTable, entity);
	            }
	            
	            // RowIndex only matches adapter rows back to entities, so it is dropped before the
	            // table is copied.
	            destinationTable.Columns.Remove("RowIndex");
	            
				// The copy uses the connection and the current transaction from
				// TransactionWrapper, so it commits or rolls back together with the other commands
				// run in that transaction.
				using (SqlBulkCopy bulkCopy = new SqlBulkCopy(connection.Connection, SqlBulkCopyOptions.Default, TransactionWrapper.GetTransaction())) {
					// Timeout in seconds for the whole copy; the default is 30.
					bulkCopy.BulkCopyTimeout = 180;
					bulkCopy.DestinationTableName = "ActivityLogEntry";
					// The ID column is mapped, but without SqlBulkCopyOptions.KeepIdentity the
					// server assigns its own identity values and ignores the zeros sent here.
					bulkCopy.ColumnMappings.Add(ActivityLogEntrySchema.ID.Name, ActivityLogEntrySchema.ID.Name);
					bulkCopy.ColumnMappings.Add(ActivityLogEntrySchema.ActivityValue.Name, ActivityLogEntrySchema.ActivityValue.Name);
					bulkCopy.ColumnMappings.Add(ActivityLogEntrySchema.AppUserID.Name, ActivityLogEntrySchema.AppUserID.Name);
					bulkCopy.ColumnMappings.Add(ActivityLogEntrySchema.MachineName.Name, ActivityLogEntrySchema.MachineName.Name);
					bulkCopy.ColumnMappings.Add(ActivityLogEntrySchema.EntityIdentifier.Name, ActivityLogEntrySchema.EntityIdentifier.Name);
					bulkCopy.ColumnMappings.Add(ActivityLogEntrySchema.EntityName.Name, ActivityLogEntrySchema.EntityName.Name);
					bulkCopy.ColumnMappings.Add(ActivityLogEntrySchema.Description.Name, ActivityLogEntrySchema.Description.Name);
					bulkCopy.WriteToServer(destinationTable);
					bulkCopy.Close();
				}
				
				// Neither date column is mapped in this copy, while the batch insert command sets
				// both with getdate().
				int maxIDAfter = GetMaxID(connection, "ActivityLogEntry"); // Get the max ID after the bulk insert to work out the inserted IDs.
				// Inserting 60 entities after a highest ID of 120 passes only if the highest ID is
				// now exactly 180. Any other figure returns false and leaves the entities
				// unchanged.
				insertSuccess = maxIDAfter == maxIDBefore + entities.Count; // There is some chance the insert worked but this isn't the correct id allocation.
            }
            
            if (insertSuccess){
                if (RecordActivity) StartActivityLog();
                
                for (int i = 0; i < entities.Count; i++) {
                    // IDs are assigned in list order, so entities[0] gets 121 and entities[59]
                    // gets 180 in that example. This depends on the server handing out one
                    // unbroken block of IDs in row order.
                    int newID = maxIDBefore + i + 1;
                    if (RecordActivity) AddActivityLogEntry(entities[i], "ActivityLogEntry", entities[i].ID, newID);
                    entities[i].ID = newID;
                    entities[i].IsDirty = false;
                }
                if (RecordActivity) insertSuccess &= SaveActivityLog(connection);
            }
            // Runs whether or not the insert passed, so the cache is not served stale after a
            // partial write.
            if (UseDictionary) ResetDictionaryLastRefreshed();
            return insertSuccess;
        }

        private bool IsBulkInsertable(List<ActivityLogEntry> entities)
        {
            // Lists of 49 or fewer entities always take the adapter path, even when every one of
            // them is new.
            if (entities.Count < 50) // As the bulk insert is more complicated than the batch insert, it should only be used for large numbers of inserts.
                return false;

            // Only try an insert and bulk copy the rows if the objects are all new, otherwise it is just going to fail.
			foreach (ActivityLogEntry entity in entities) {
				// A single existing entity, or any entity marked for deletion, sends the whole
				// list through the adapter, since bulk copy can only insert.
				if (entity.ID != 0 || entity.MarkedForDeletion)
					return false;
			}
			return true;
        }
        
        /// <summary>
        /// Returns false, which turns off every activity log call in BulkSave and BulkInsert.
        /// </summary>
        private bool RecordActivity
        {
            get
            {
                return false;
            }
        }
        
        #region Generate Batch SQL Commands
        private CommandWrapper GenerateBatchUpdateCommand(ConnectionWrapper connection)
        {
			// LastUpdated is set by the server clock, and DateCreated is not changed by an update.
			string sql = "UPDATE [ActivityLogEntry] SET    ActivityValue = @activityValue,    AppUserID = @appUserID,    MachineName = @machineName,    EntityIdentifier = @entityIdentifier,    EntityName = @entityName,    Description = @description,    LastUpdated = getdate() WHERE ID = @id";
			CommandWrapper command = Sql.CreateCommand(sql, connection);
			Sql.SetParameterSourceColumn(command, "@activityValue", ActivityLogEntrySchema.ActivityValue);
			Sql.SetParameterSourceColumn(command, "@appUserID", ActivityLogEntrySchema.AppUserID);
			Sql.SetParameterSourceColumn(command, "@machineName", ActivityLogEntrySchema.MachineName);
			Sql.SetParameterSourceColumn(command, "@entityIdentifier", ActivityLogEntrySchema.EntityIdentifier);
			Sql.SetParameterSourceColumn(command, "@entityName", ActivityLogEntrySchema.EntityName);
			Sql.SetParameterSourceColumn(command, "@description", ActivityLogEntrySchema.Description);
			Sql.SetParameterSourceColumn(command, "@id", ActivityLogEntrySchema.ID);
			// Nothing is read back after an update, so the row keeps the values already written to
			// it.
			command.Command.UpdatedRowSource = UpdateRowSource.None;
            return command;
        }

        private CommandWrapper GenerateBatchInsertCommand(ConnectionWrapper connection)
        {
			// SCOPE_IDENTITY returns the identity created by this INSERT statement, which is sent
			// back to the row through the @id output parameter.
			string sql = "INSERT INTO [ActivityLogEntry] (   ActivityValue,    AppUserID,    MachineName,    EntityIdentifier,    EntityName,    Description,    LastUpdated,    DateCreated) VALUES\t(    @activityValue,    @appUserID,    @machineName,    @entityIdentifier,    @entityName,    @description,    getdate(),    getdate()) SET @id = SCOPE_IDENTITY() ";
			CommandWrapper command = Sql.CreateCommand(sql, connection);
			Sql.SetParameterSourceColumn(command, "@activityValue", ActivityLogEntrySchema.ActivityValue);
			Sql.SetParameterSourceColumn(command, "@appUserID", ActivityLogEntrySchema.AppUserID);
			Sql.SetParameterSourceColumn(command, "@machineName", ActivityLogEntrySchema.MachineName);
			Sql.SetParameterSourceColumn(command, "@entityIdentifier", ActivityLogEntrySchema.EntityIdentifier);
			Sql.SetParameterSourceColumn(command, "@entityName", ActivityLogEntrySchema.EntityName);
			Sql.SetParameterSourceColumn(command, "@description", ActivityLogEntrySchema.Description);
			Sql.SetParameterSourceColumn(command, "@id", ActivityLogEntrySchema.ID, ParameterDirection.Output);
			// OutputParameters copies @id into the row's ID column, which is where BulkSave reads
			// the new ID from.
			command.Command.UpdatedRowSource = UpdateRowSource.OutputParameters;
            return command;
        }
        
        private CommandWrapper GenerateBatchDeleteCommand(ConnectionWrapper connection)
        {
			// The @id value comes from the row's ID column, which AddBatchDataTableRow filled from
			// the entity.
			string sql = "DELETE FROM [ActivityLogEntry] WHERE ID = @id ";
			CommandWrapper command = Sql.CreateCommand(sql, connection);
			Sql.SetParameterSourceColumn(command, "@id", ActivityLogEntrySchema.ID);
			command.Command.UpdatedRowSource = UpdateRowSource.None;
			return command;
        }

        /// <summary>
        /// BulkSave and BulkInsert share this column layout. It has no date columns because the SQL
        /// commands set those with getdate().
        /// </summary>
        private DataTable CreateBatchDataTable()
        {
            DataTable batchDataTable = new DataTable();
            Sql.AddColumn(batchDataTable, BatchTableSchema.RowIndex);
            Sql.AddColumn(batchDataTable, ActivityLogEntrySchema.ID);
            Sql.AddColumn(batchDataTable, ActivityLogEntrySchema.ActivityValue);
            Sql.AddColumn(batchDataTable, ActivityLogEntrySchema.AppUserID);
            Sql.AddColumn(batchDataTable, ActivityLogEntrySchema.MachineName);
            Sql.AddColumn(batchDataTable, ActivityLogEntrySchema.EntityIdentifier);
            Sql.AddColumn(batchDataTable, ActivityLogEntrySchema.EntityName);
            Sql.AddColumn(batchDataTable, ActivityLogEntrySchema.Description);
            return batchDataTable;
        }

        /// <summary>Adds a row to the batch data table to be saved</summary>
        /// <param name="batchDataTable">The currect batch data table</param>
        /// <param name="entity">The entity to add to the data table</param>
        /// <returns>The index of the added row, to be used in a dictionary to match up the entities and the table rows based on saved values (eg new ID).</returns>
        private int AddBatchDataTableRow(DataTable batchDataTable, ActivityLogEntry entity)
        {
            // The index equals the row count before the add, so rows are numbered 0, 1, 2 and so
            // on, and each is a unique key for updateDictionary.
            int rowIndex = batchDataTable.Rows.Count;
            DataRow row = batchDataTable.NewRow();
            Sql.Write(row, BatchTableSchema.RowIndex, rowIndex);
            Sql.Write(row, ActivityLogEntrySchema.ID, entity.ID);
            Sql.Write(row, ActivityLogEntrySchema.ActivityValue, entity.ActivityValue);
            // Reads AppUser.ID directly, so every entity passed in needs a non-null AppUser.
            Sql.Write(row, ActivityLogEntrySchema.AppUserID, entity.AppUser.ID);
            Sql.Write(row, ActivityLogEntrySchema.MachineName, entity.MachineName);
            Sql.Write(row, ActivityLogEntrySchema.EntityIdentifier, entity.EntityIdentifier);
            Sql.Write(row, ActivityLogEntrySchema.EntityName, entity.EntityName);
            Sql.Write(row, ActivityLogEntrySchema.Description, entity.Description);
            batchDataTable.Rows.Add(row);
            // AcceptChanges makes the row Unchanged. SetAdded and SetModified only accept an
            // Unchanged row, and Delete on an Unchanged row marks it Deleted instead of removing
            // it from the table.
            row.AcceptChanges();
            
            if (entity.MarkedForDeletion) {
                // The row stays in the table in the Deleted state, so the adapter runs the delete
                // command with its original ID.
                row.Delete();
            } else if (entity.ID == 0) {
                // New entities are marked Added so the adapter runs the insert command for them.
                row.SetAdded();
            } else {
                // All other entities are marked Modified so the adapter runs the update command,
                // keyed on their ID.
                row.SetModified();
            }
            return rowIndex;
        }
        #endregion
        #endregion
    }
}
