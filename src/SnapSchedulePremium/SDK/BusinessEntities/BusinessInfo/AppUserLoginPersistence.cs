/*
 * Loads AppUserLogin rows from the database into entities and writes changed entities back. Reads
 * go through a per-thread cache dictionary keyed by ID. The cache is reloaded in full when it has
 * never been loaded or when CheckIfDictionaryNeedsRefreshing reports a change in LastUpdated, and
 * callers only ever get clones of its entries. Saves all go through BulkSave. A batch of 50 or
 * more new entities, none marked for deletion, is sent through SqlBulkCopy. Any other batch
 * becomes rows in a DataTable, and each row's state picks the insert, update or delete command a
 * data adapter runs. After the write, entity IDs and dirty flags are updated, activity log entries
 * are saved, deletion log records are created and the cache's refresh marker is reset.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;
using TORSATRA.SqlDriver.SDK;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.BusinessInfo
{
	/// <summary>
	/// All methods act on the AppUserLogin table through the Sql helper and the ConnectionWrapper
	/// passed in by the caller; reuse the instance from Instance so its cache is reused.
	/// </summary>
	internal class AppUserLoginPersistence : BaseEntityPersistence
	{
		#region Singleton
		#region Construction, Destruction, Finalization
		/// <summary>
		/// ThreadStatic gives each thread its own instance, and with it its own cached dictionary,
		/// so one thread never sees another's cache.
		/// </summary>
		[ThreadStatic]
		private static AppUserLoginPersistence instance = null;
		
		/// <summary>
		/// Creates the instance lazily on first access from each thread; no lock is needed because
		/// the field is per thread.
		/// </summary>
		public static AppUserLoginPersistence Instance
		{
			get
			{
				if (AppUserLoginPersistence.instance == null)
				{
					AppUserLoginPersistence.instance = new AppUserLoginPersistence();
				}

				return AppUserLoginPersistence.instance;
			}
		}

		/// <summary>
		/// Clears only the calling thread's instance; the next Instance call builds a new one whose
		/// cache starts empty and is loaded again on the next read.
		/// </summary>
		public static void KillInstance()
		{
			if (AppUserLoginPersistence.instance != null)
			{
				AppUserLoginPersistence.instance = null;
			}
		}

		#endregion Construction, Destruction, Finalization
		#endregion Singleton

		#region Dictionary Code

		/// <summary>
		/// Cache of every AppUserLogin row keyed by ID, null until GetDictionary first loads it;
		/// entries are never handed out directly, only clones.
		/// </summary>
		private Dictionary<int, AppUserLogin> dictionary;

		/// <summary>
		/// Fixed at true, so Read and ReadAll serve from the cache and both save paths reset the
		/// cache's refresh marker.
		/// </summary>
		private bool UseDictionary
		{
			get
			{
				return true;
			}
		}

		
		/// <summary>
		/// Returns the cached dictionary, reloading the whole table first when needed, so every
		/// call after a reload sees the same object until the next change.
		/// </summary>
		private Dictionary<int, AppUserLogin> GetDictionary(ConnectionWrapper connection)
		{
			// Check this flag to ensure it's set properly.
			if (this.UseDictionary == false)
			{
				ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
			}

			// The null test covers the first call, when the refresh check alone may not ask for a
			// load.
			if (this.CheckIfDictionaryNeedsRefreshing(Schema.AppUserLogin.LastUpdated) || this.dictionary == null)
			{
				this.dictionary = this.ReadDictionary(connection);
			}

			return this.dictionary;
		}

		/// <summary>
		/// An ID of 0 and an empty field name add no WHERE clause, so this overload reads every
		/// row.
		/// </summary>
		private Dictionary<int, AppUserLogin> ReadDictionary(ConnectionWrapper connection)
		{
			return this.ReadDictionary(connection, 0, String.Empty, String.Empty);
		}
			
		private Dictionary<int, AppUserLogin> ReadDictionary(ConnectionWrapper connection, int id)
		{
			return this.ReadDictionary(connection, id, String.Empty, String.Empty);
		}

		/// <summary>
		/// Joins the IDs into a comma-separated list for an IN filter, e.g. [3, 7, 9] becomes "3,
		/// 7, 9".
		/// </summary>
		private Dictionary<int, AppUserLogin> ReadDictionary(ConnectionWrapper connection, string parentIDFieldName, List<int> parentIDList)
		{
			string parentIDListString = String.Empty;
				
			foreach (int id in parentIDList)
			{
				if (parentIDListString.Length > 0)
				{
					parentIDListString += ", ";
				}

				parentIDListString += Formatter.FormatInteger(id);
			}

			return this.ReadDictionary(connection, 0, parentIDFieldName, parentIDListString);
		}

		/// <summary>
		/// Builds one SELECT and picks its filter: a nonzero id wins; otherwise a non-empty parent
		/// field name filters with IN; otherwise the whole table is read.
		/// </summary>
		private Dictionary<int, AppUserLogin> ReadDictionary(ConnectionWrapper connection, int id, string parentIDFieldName, string parentIDListString)
		{
			string sql = String.Empty;

			#region SQL String

			sql += "SELECT * FROM [AppUserLogin] ";

			if (id != 0)
			{
				sql += "WHERE [AppUserLogin].ID = @id ";
			}
			else if (parentIDFieldName.Length > 0)
			{
				// The field name and ID list are placed into the SQL text itself, not passed as
				// parameters.
				sql += String.Format("WHERE [AppUserLogin].{0} IN ({1}) ", parentIDFieldName, parentIDListString);
			}

			#endregion SQL String

			CommandWrapper command = Sql.CreateCommand(sql, connection);

			if (id != 0)
			{
				// The parameter is added only in the branch where the SQL contains @id, so the
				// text and the parameters stay in step.
				command.AddParameter("@id", SqlDbType.Int).Value = id;
			}

			DataSet dataSet = Sql.ExecuteDataSet(command);
			Dictionary<int, AppUserLogin> dictionary = new Dictionary<int, AppUserLogin>();
			// Only the first table of the result is mapped; a null table gives an empty
			// dictionary.
			this.PopulateDictionary(dictionary, connection, Sql.GetTable(dataSet, 0));

			return dictionary;
		}

		/// <summary>
		/// Maps each row to a new entity and adds it under its ID.
		/// </summary>
		internal void PopulateDictionary(Dictionary<int, AppUserLogin> dictionary, ConnectionWrapper connection, DataTable table)
		{
			if (table != null)
			{
				foreach (DataRow row in table.Rows)
				{
					AppUserLogin entity = new AppUserLogin();
					entity.ID = Sql.ReadInt(row, Schema.AppUserLogin.ID);
					entity.IsLoggedIn = Sql.ReadBoolean(row, Schema.AppUserLogin.IsLoggedIn);
					// AppUser is built from the foreign key alone, so only its ID is set here.
					entity.AppUser = new AppUser(Sql.ReadInt(row, Schema.AppUserLogin.AppUserID));
					entity.MachineName = Sql.ReadString(row, Schema.AppUserLogin.MachineName);
					entity.MachineHash = Sql.ReadString(row, Schema.AppUserLogin.MachineHash);
					entity.DateCreated = Sql.ReadDateTime(row, Schema.AppUserLogin.DateCreated);
					entity.LastUpdated = Sql.ReadDateTime(row, Schema.AppUserLogin.LastUpdated);				
					entity.DBRowVersion = Sql.ReadBinary(row, Schema.AppUserLogin.DBRowVersion);				
					// Cleared last, after every property is assigned, so a freshly loaded entity
					// reads as unchanged.
					entity.IsDirty = false;

					// The first row for an ID is kept, and later rows with the same ID are
					// dropped.
					if (dictionary.ContainsKey(entity.ID) == false) 
					{
						dictionary.Add(entity.ID, entity);
					}
				}
			}
		}

		#endregion Dictionary Code
		
		#region Read

		/// <summary>
		/// Never returns null: an ID of 0 or an ID missing from the table gives a new, empty
		/// AppUserLogin.
		/// </summary>
		internal AppUserLogin Read(ConnectionWrapper connection, int id)
		{
			AppUserLogin appUserLogin = new AppUserLogin();

			if (id != 0)
			{
				if (this.UseDictionary)
				{
					Dictionary<int, AppUserLogin> dictionary = this.GetDictionary(connection);

					if (dictionary.ContainsKey(id))
					{
						// Cloned so edits by the caller cannot change the cached entry that other
						// reads on this thread share.
						appUserLogin = (AppUserLogin) dictionary[id].Clone();
						appUserLogin.IsDirty = false;
					}
				}
				else
				{
					Dictionary<int, AppUserLogin> dictionary = this.ReadDictionary(connection, id);

					if (dictionary.ContainsKey(id))
					{
						appUserLogin = dictionary[id];
					}
				}
			}

			return appUserLogin;
		}
	
		/// <summary>
		/// Returns clones of every cached entity in dictionary enumeration order; the cache itself
		/// is left untouched.
		/// </summary>
		internal List<AppUserLogin> ReadAll(ConnectionWrapper connection)
		{		
			List<AppUserLogin> list = new List<AppUserLogin>();

			if (this.UseDictionary)
			{
				Dictionary<int, AppUserLogin> dictionary = this.GetDictionary(connection);

				foreach (AppUserLogin temp in dictionary.Values)
				{
					AppUserLogin entity = (AppUserLogin) temp.Clone();
					entity.IsDirty = false;
					list.Add(entity);
				}
			}
			else
			{
				Dictionary<int, AppUserLogin> dictionary = this.ReadDictionary(connection);
                list.AddRange(dictionary.Values);
			}

			return list;
		}	
		#endregion // Read
				
		#region Populate

		/// <summary>
		/// Maps one row onto an existing entity the same way PopulateDictionary does; the row must
		/// not be null.
		/// </summary>
		internal void Populate(AppUserLogin entity, ConnectionWrapper connection, DataRow row)
		{
			ArgumentValidation.CheckNull(row, "row");
				
			entity.ID = Sql.ReadInt(row, Schema.AppUserLogin.ID);
			entity.IsLoggedIn = Sql.ReadBoolean(row, Schema.AppUserLogin.IsLoggedIn);
			entity.AppUser = new AppUser(Sql.ReadInt(row, Schema.AppUserLogin.AppUserID));
			entity.MachineName = Sql.ReadString(row, Schema.AppUserLogin.MachineName);
			entity.MachineHash = Sql.ReadString(row, Schema.AppUserLogin.MachineHash);
			entity.DateCreated = Sql.ReadDateTime(row, Schema.AppUserLogin.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(row, Schema.AppUserLogin.LastUpdated);
			entity.DBRowVersion = Sql.ReadBinary(row, Schema.AppUserLogin.DBRowVersion);
			entity.IsDirty = false;
		}

		/// <summary>
		/// Same as Populate but leaves AppUser as it is on the entity.
		/// </summary>
		internal void PopulateNoChildren(AppUserLogin entity, DataRow row)
		{
			ArgumentValidation.CheckNull(row, "row");
				
			entity.ID = Sql.ReadInt(row, Schema.AppUserLogin.ID);
			entity.IsLoggedIn = Sql.ReadBoolean(row, Schema.AppUserLogin.IsLoggedIn);
			entity.MachineName = Sql.ReadString(row, Schema.AppUserLogin.MachineName);
			entity.MachineHash = Sql.ReadString(row, Schema.AppUserLogin.MachineHash);
			entity.DateCreated = Sql.ReadDateTime(row, Schema.AppUserLogin.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(row, Schema.AppUserLogin.LastUpdated);
			entity.DBRowVersion = Sql.ReadBinary(row, Schema.AppUserLogin.DBRowVersion);
			entity.IsDirty = false;
		}

		#endregion // Populate

		#region Save

		/// <summary>
		/// Wraps the entity in a one-item list; with the 50-entity threshold, a single save always
		/// takes the adapter path in BulkSave.
		/// </summary>
		internal bool Save(ConnectionWrapper connection, AppUserLogin entity)
		{
			List<AppUserLogin> entities = new List<AppUserLogin>();
			entities.Add(entity);

			return this.BulkSave(connection, entities);
		}

		internal bool BulkSave(ConnectionWrapper connection, List<AppUserLogin> entities)
		{
			bool success = true;

			if (success)
			{
				// Only large batches of new entities take the bulk copy path; anything else is
				// written row by row through the adapter.
				if (IsBulkInsertable(entities))
				{
					success &= BulkInsert(connection, entities);
				}
				else
				{
					Dictionary<int, AppUserLogin> updateDictionary = new Dictionary<int, AppUserLogin>();
					List<int> deletedIDList = new List<int>();

					DataTable batchDataTable = this.CreateBatchDataTable();

					foreach (AppUserLogin entity in entities)
					{
						// Only pending work goes into the batch: new entities not marked for
						// deletion, existing ones marked for deletion, and existing dirty ones. A
						// new entity marked for deletion, or a clean existing one, is skipped.
						if ((entity.ID == 0 && entity.MarkedForDeletion == false) ||	// A new child that's not marked for deletion.
							(entity.ID != 0 && entity.MarkedForDeletion == true) ||		// Is a child and marked for deletion.
							(entity.ID != 0 && entity.MarkedForDeletion == false && entity.IsDirty))	// An existing dirty child that's not marked for deletion.
						{
							// Once an ID has been queued for deletion, later entities with that ID
							// are skipped, so one ID is never queued for deletion twice.
							if (deletedIDList.Contains(entity.ID) == false)
							{
								int rowIndex = this.AddBatchDataTableRow(batchDataTable, entity);
								// Keyed by the row's RowIndex value so the rows can be matched
								// back to their entities after the adapter runs.
								updateDictionary.Add(rowIndex, entity);

								if (entity.MarkedForDeletion == true)
								{
									deletedIDList.Add(entity.ID);
								}
							}
						}
					}

					if (updateDictionary.Count > 0)
					{
						// The adapter picks the command from each row's state: Added runs the
						// insert, Modified the update, Deleted the delete.
						AdapterWrapper adapter = Sql.CreateAdapter(batchDataTable);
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

							foreach (DataRow row in batchDataTable.Rows)
							{
								// Rows without errors get the values read back from the database;
								// the insert command's output parameter supplies the new identity
								// in the ID column.
								if (row.HasErrors == false)
								{
									int rowIndex = Sql.ReadInt(row, BatchTableSchema.RowIndex);

									if (updateDictionary.ContainsKey(rowIndex))
									{
                                        if (this.RecordActivity)
                                        {
                                            // Logged before the ID is overwritten, so the entry
                                            // records both the old ID (0 for a new entity) and the
                                            // stored one.
                                            this.AddActivityLogEntry(updateDictionary[rowIndex], "AppUserLogin", updateDictionary[rowIndex].ID, Sql.ReadInt(row, Schema.AppUserLogin.ID));
                                        }

										updateDictionary[rowIndex].ID = Sql.ReadInt(row, Schema.AppUserLogin.ID);
										updateDictionary[rowIndex].IsDirty = false;
									}
									else
									{
										ArgumentValidation.Fail("The dictionary [updateDictionary] does not contain a key for rowIndex [{0}].", rowIndex);
									}
								}
								else if (row.RowState == DataRowState.Deleted)
								{
									int id = Sql.ReadInt(row, Schema.AppUserLogin.ID, DataRowVersion.Original);

									if (deletedIDList.Contains(id))
									{
										deletedIDList.Remove(id);
									}
								}
							}

                            if (this.RecordActivity)
                            {
                                // Deletions are logged here with the same ID as before and after,
                                // since nothing is read back for them.
                                foreach (AppUserLogin entity in entities)
                                {
                                    if (entity.MarkedForDeletion == true)
                                    {
                                        this.AddActivityLogEntry(entity, "AppUserLogin", entity.ID, entity.ID);
                                    }
                                }

                                success &= this.SaveActivityLog(connection);
                            }

							// Creates log records for the IDs still in deletedIDList.
							success &= this.CreateDeletedDatabaseUpdatedLogRecords(connection, "AppUserLogin", deletedIDList);

							if (this.UseDictionary)
							{
								this.ResetDictionaryLastRefreshed();
							}
						}
					}
				}
			}

			return success;
		}

		/// <summary>
		/// Inserts every entity with SqlBulkCopy, which returns no identities. It assigns IDs by
		/// assuming the new rows take the values just after the table's maximum ID, in list order.
		/// </summary>
		private bool BulkInsert(ConnectionWrapper connection, List<AppUserLogin> entities)
		{
			bool success = true;
			int count1 = GetMaxID(connection, "AppUserLogin");

			if (success)
			{
				DataTable batchDataTable = this.CreateBatchDataTable();

				foreach (AppUserLogin entity in entities)
				{
					this.AddBatchDataTableRow(batchDataTable, entity);
				}

				// Remove this column.
                batchDataTable.Columns.Remove("RowIndex");

                // Runs inside the transaction from TransactionWrapper, so the copy commits or
                // rolls back with the rest of the caller's work.
                using (System.Data.SqlClient.SqlBulkCopy bulkCopy = new System.Data.SqlClient.SqlBulkCopy(connection.Connection, System.Data.SqlClient.SqlBulkCopyOptions.Default, TransactionWrapper.GetTransaction()))
                {
                    bulkCopy.BulkCopyTimeout = 180;
                    bulkCopy.DestinationTableName = "AppUserLogin";

                    // Only these five columns are mapped; DateCreated and LastUpdated are not in
                    // the batch table.
                    bulkCopy.ColumnMappings.Add(Schema.AppUserLogin.ID.Name, Schema.AppUserLogin.ID.Name);
                    bulkCopy.ColumnMappings.Add(Schema.AppUserLogin.IsLoggedIn.Name, Schema.AppUserLogin.IsLoggedIn.Name);
                    bulkCopy.ColumnMappings.Add(Schema.AppUserLogin.AppUserID.Name, Schema.AppUserLogin.AppUserID.Name);
                    bulkCopy.ColumnMappings.Add(Schema.AppUserLogin.MachineName.Name, Schema.AppUserLogin.MachineName.Name);
                    bulkCopy.ColumnMappings.Add(Schema.AppUserLogin.MachineHash.Name, Schema.AppUserLogin.MachineHash.Name);
                   
                    bulkCopy.WriteToServer(batchDataTable);
                    bulkCopy.Close();
                }

				int count2 = GetMaxID(connection, "AppUserLogin");
				// The copy counts as successful only if the maximum ID grew by exactly the batch
				// size, e.g. 100 before and 60 entities must give 160.
				success = count2 == count1 + entities.Count;
			}

			if (success)
			{
                if (this.RecordActivity)
                {
                    this.StartActivityLog();
                }

				for (int i = 0; i < entities.Count; i++)
				{
					// Continues the example: entity 0 gets ID 101 and entity 59 gets 160.
					int id = count1 + i + 1;

                    if (this.RecordActivity)
                    {
                        this.AddActivityLogEntry(entities[i], "AppUserLogin", entities[i].ID, id);
                    }

					entities[i].ID = id;
					entities[i].IsDirty = false;
				}

                if (this.RecordActivity)
                {
                    success &= this.SaveActivityLog(connection);
                }
			}

			// The refresh marker is reset even when the ID check failed, because rows may still
			// have been written.
			if (this.UseDictionary )
			{
				this.ResetDictionaryLastRefreshed();
			}
				
			return success;
		}

		/// <summary>
		/// True only for at least 50 entities that are all new and none marked for deletion; 49 new
		/// entities, or one existing entity among them, use the adapter path.
		/// </summary>
		private bool IsBulkInsertable(List<AppUserLogin> entities)
		{
			if (entities.Count < 50)
			{
				return false;
			}

			foreach (AppUserLogin appUser in entities)
			{
				if (appUser.ID != 0 || appUser.MarkedForDeletion == true)
				{
					return false;
				}
			}

			return true;
		}

		#endregion // Save
		
		#region Batch Update

		/// <summary>
		/// Fixed at true, so both save paths write activity log entries.
		/// </summary>
		private bool RecordActivity
        {
			get
			{
                return true;
			}
        }

         /// <summary>
         /// LastUpdated is set by the server with getdate(). UpdatedRowSource None means nothing is
         /// copied back into the batch row.
         /// </summary>
         private CommandWrapper GenerateBatchUpdateCommand(ConnectionWrapper connection)
        {
            string sql = "UPDATE [AppUserLogin] " + 
                    "SET " + 
                    "    IsLoggedIn = @isLoggedIn, " + 
                    "    AppUserID = @appUserID, " + 
                    "    MachineName = @machineName, " + 
                    "    MachineHash = @machineHash, " + 
                    "    LastUpdated = getdate() " + 
                    "WHERE ID = @id";

            CommandWrapper command = Sql.CreateCommand(sql, connection);
            Sql.SetParameterSourceColumn(command, "@isLoggedIn", Schema.AppUserLogin.IsLoggedIn);
            Sql.SetParameterSourceColumn(command, "@appUserID", Schema.AppUserLogin.AppUserID);
            Sql.SetParameterSourceColumn(command, "@machineName", Schema.AppUserLogin.MachineName);
            Sql.SetParameterSourceColumn(command, "@machineHash", Schema.AppUserLogin.MachineHash);
            Sql.SetParameterSourceColumn(command, "@id", Schema.AppUserLogin.ID);
            command.Command.UpdatedRowSource = UpdateRowSource.None;

            return command;
        }

        private CommandWrapper GenerateBatchInsertCommand(ConnectionWrapper connection)
        {
            string sql = "INSERT INTO [AppUserLogin] " + 
                    "( " + 
                    "    IsLoggedIn, " + 
                    "    AppUserID, " + 
                    "    MachineName, " + 
                    "    MachineHash, " + 
                    "    LastUpdated, " + 
                    "    DateCreated " + 
                    ") " + 
                    "VALUES" + 
                    "(" + 
                    "    @isLoggedIn, " + 
                    "    @appUserID, " + 
                    "    @machineName, " + 
                    "    @machineHash, " + 
                    "    getdate(), " + 
                    "    getdate()" + 
                    ") " + 
                    "SET @id = SCOPE_IDENTITY() ";

            CommandWrapper command = Sql.CreateCommand(sql, connection);
            Sql.SetParameterSourceColumn(command, "@isLoggedIn", Schema.AppUserLogin.IsLoggedIn);
            Sql.SetParameterSourceColumn(command, "@appUserID", Schema.AppUserLogin.AppUserID);
            Sql.SetParameterSourceColumn(command, "@machineName", Schema.AppUserLogin.MachineName);
            Sql.SetParameterSourceColumn(command, "@machineHash", Schema.AppUserLogin.MachineHash);

            Sql.SetParameterSourceColumn(command, "@id", Schema.AppUserLogin.ID, ParameterDirection.Output);

            command.Command.UpdatedRowSource = UpdateRowSource.OutputParameters;

            return command;
        }

        /// <summary>
        /// Deletes by ID alone; the row's ID comes from its original values because the row is in
        /// the Deleted state.
        /// </summary>
        private CommandWrapper GenerateBatchDeleteCommand(ConnectionWrapper connection)
        {
            string sql = "DELETE FROM [AppUserLogin] " + 
                    "WHERE ID = @id ";
   			 
            CommandWrapper command = Sql.CreateCommand(sql, connection);
            Sql.SetParameterSourceColumn(command, "@id", Schema.AppUserLogin.ID);
            command.Command.UpdatedRowSource = UpdateRowSource.None;

            return command;
        }
        
        /// <summary>
        /// Column layout shared by the adapter path and the bulk copy path. RowIndex is the only
        /// column that is not in the database table.
        /// </summary>
        private DataTable CreateBatchDataTable()
        {
            DataTable batchDataTable = new DataTable();
            Sql.AddColumn(batchDataTable, BaseEntityPersistence.BatchTableSchema.RowIndex);
			Sql.AddColumn(batchDataTable, Schema.AppUserLogin.ID);
			Sql.AddColumn(batchDataTable, Schema.AppUserLogin.IsLoggedIn);
			Sql.AddColumn(batchDataTable, Schema.AppUserLogin.AppUserID);
			Sql.AddColumn(batchDataTable, Schema.AppUserLogin.MachineName);
			Sql.AddColumn(batchDataTable, Schema.AppUserLogin.MachineHash);

            return batchDataTable;
        }

        /// <summary>
        /// Appends one row for the entity and returns its index, which is the row count before the
        /// add: 0 for the first row, 1 for the next.
        /// </summary>
        private int AddBatchDataTableRow(DataTable batchDataTable, AppUserLogin entity)
        {
            int rowIndex = batchDataTable.Rows.Count;

            DataRow row = batchDataTable.NewRow();

			Sql.Write(row, BaseEntityPersistence.BatchTableSchema.RowIndex, rowIndex);
			Sql.Write(row, Schema.AppUserLogin.ID, entity.ID);
			Sql.Write(row, Schema.AppUserLogin.IsLoggedIn, entity.IsLoggedIn);
			Sql.Write(row, Schema.AppUserLogin.AppUserID, entity.AppUser.ID);
			Sql.Write(row, Schema.AppUserLogin.MachineName, entity.MachineName);
			Sql.Write(row, Schema.AppUserLogin.MachineHash, entity.MachineHash);
            
            batchDataTable.Rows.Add(row);
            // Accepting first makes the row Unchanged. SetAdded and SetModified only work on
            // Unchanged rows, and Delete on an Added row would remove it instead of marking it
            // Deleted.
            row.AcceptChanges();

            // The state set here decides which adapter command runs for the row: marked for
            // deletion means delete, ID 0 means insert, anything else means update.
            if (entity.MarkedForDeletion)
            {
                row.Delete();
            }
            else
            {
                if (entity.ID == 0)
                {
                    row.SetAdded();
                }
                else
                {
                    row.SetModified();
                }
            }

            return rowIndex;
        }

		#endregion // Batch Update
	}
}
