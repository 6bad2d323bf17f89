/*
 * Loads, caches and saves EmployeeAssignmentReason rows, with one persistence instance per thread.
 * Reads go through a per-instance dictionary keyed by ID. That dictionary is reread when the base
 * class check on the LastUpdated column reports it stale, or when none has been loaded yet.
 * Callers receive clones whose definition reference is fetched again through
 * DefinitionPersistence. Saves go through BulkSave. It either bulk-copies 50 or more new rows and
 * derives their IDs from the table's max ID, or builds a batch DataTable whose row states drive
 * the adapter's insert, update and delete commands. After a successful save it resets the cache's
 * refresh time, so the next read rereads the table.
 */
namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.EmployeeInfo
{
	using System;
	using System.Data;
	using System.Collections.Generic;
	using System.Data.SqlClient;
	using TORSATRA.Framework.SDK;
	using TORSATRA.SqlDriver.SDK;
	using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;
	using EmployeeAssignmentReasonSchema = TORSATRA.SnapSchedulePremium.SDK.Schema.EmployeeAssignmentReason;

	/// <summary>
	/// Performs database CRUD operations against the <see cref="EmployeeAssignmentReason"/> business entity.
	/// </summary>
	internal class EmployeeAssignmentReasonPersistence : BaseEntityPersistence		{
		#region Fields
		/// <summary>
		/// Cached entities keyed by ID, null until the first GetDictionary call; these are the
		/// originals, so the read methods hand out clones and never these objects.
		/// </summary>
		private Dictionary<int, EmployeeAssignmentReason> dictionary;

		/// <summary>
		/// ThreadStatic gives each thread its own instance field, so each thread builds its own
		/// instance and keeps its own cache.
		/// </summary>
		[ThreadStatic]
		private static EmployeeAssignmentReasonPersistence instance = null;
		#endregion
		#region Properties
		/// <summary>
		/// Creates this thread's instance on first access and returns the same one afterwards on
		/// that thread.
		/// </summary>
		public static EmployeeAssignmentReasonPersistence Instance
		{
			get
			{
				if (instance == null)
				instance = new EmployeeAssignmentReasonPersistence();
				return instance;
			}
		}
		#endregion
		#region Methods
		/// <summary>
		/// Drops this thread's instance, so the next Instance access builds a new one with an empty
		/// cache.
		/// </summary>
		public static void KillInstance()
		{
			if (instance != null)
				instance = null;
		}
		#region Retrieval methods
		/// <summary>
		/// Returns true, so Read and ReadAll take their cached branches and GetDictionary's guard
		/// never fails.
		/// </summary>
		private bool UseDictionary
		{
			get { return true; }
		}

		/// <summary>
		/// Retrieves a dictionary of <see cref="EmployeeAssignmentReason"/> objects, keyed off of their ID.
		/// </summary>
		/// <param name="connection"></param>
		/// <returns></returns>
		private Dictionary<int, EmployeeAssignmentReason> GetDictionary(ConnectionWrapper connection)
		{
			// Guards against building the cache while caching is turned off for this entity.
			if (!UseDictionary)
				ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");

			// If a cached dictionary does not exist.
			if (this.CheckIfDictionaryNeedsRefreshing(EmployeeAssignmentReasonSchema.LastUpdated) || dictionary == null)
			{
				// Replaces the whole cache with a fresh read of every row; old entries are not
				// merged in.
				this.dictionary = this.ReadDictionary(connection);
			}

			// Returns the shared cached dictionary itself, which is why every caller clones before
			// returning entities.
			return this.dictionary;
		}

		/// <summary>
		/// An ID of 0 and an empty parent field name make the query below an unfiltered SELECT of
		/// the whole table.
		/// </summary>
		private Dictionary<int, EmployeeAssignmentReason> ReadDictionary(ConnectionWrapper connection)
		{
			return this.ReadDictionary(connection, 0, string.Empty, string.Empty);
		}
		/// <summary>
		/// Reads at most one row, because the query filters on the given ID.
		/// </summary>
		private Dictionary<int, EmployeeAssignmentReason> ReadDictionary(ConnectionWrapper connection, int id)
		{
			return this.ReadDictionary(connection, id, string.Empty, string.Empty);
		}
		/// <summary>
		/// Joins the parent IDs into a comma-separated string, each one formatted by
		/// Formatter.FormatInteger; for example, IDs 3, 7 and 9 give "3, 7, 9".
		/// </summary>
		private Dictionary<int, EmployeeAssignmentReason> ReadDictionary(ConnectionWrapper connection, string parentIDFieldName, List<int> parentIDList)
		{
			string parentListString = string.Empty;
			foreach (int currID in parentIDList)
			{
				if (parentListString.Length > 0)
					parentListString += ", ";
				parentListString += Formatter.FormatInteger(currID);
			}
			return this.ReadDictionary(connection, 0, parentIDFieldName, parentListString);
		}
		/// <summary>
		/// A nonzero ID takes precedence over the parent filter, and an ID of 0 means no ID filter.
		/// </summary>
		private Dictionary<int, EmployeeAssignmentReason> ReadDictionary(ConnectionWrapper connection, int id, string parentIDFieldName, string parentIDListString)
		{
			string commandText = string.Empty;
			commandText += "SELECT * FROM [EmployeeAssignmentReason] ";
			if (id != 0)
				commandText += "WHERE [EmployeeAssignmentReason].ID = @id ";
			else if (parentIDFieldName.Length > 0)
				commandText += string.Format("WHERE [EmployeeAssignmentReason].{0} IN ({1}) ", parentIDFieldName, parentIDListString);

			CommandWrapper command = Sql.CreateCommand(commandText, connection);
			// The @id parameter is added only when the WHERE clause above refers to it.
			if (id != 0)
				command.AddParameter("@id", SqlDbType.Int).Value = id;

			DataSet dataSet = Sql.ExecuteDataSet(command);
			Dictionary<int, EmployeeAssignmentReason> dictionary = new Dictionary<int, EmployeeAssignmentReason>();
			// Only the first table of the result set is mapped.
			this.PopulateDictionary(dictionary, connection, Sql.GetTable(dataSet, 0));
			return dictionary;
		}

		/// <summary>
		/// Maps each row to a new entity and reads its definition through DefinitionPersistence,
		/// one call per row. If an ID appears twice, the first row wins. A null table leaves the
		/// dictionary unchanged.
		/// </summary>
		internal void PopulateDictionary(Dictionary<int, EmployeeAssignmentReason> dictionary, ConnectionWrapper connection, DataTable table)
		{
			if (table != null)
			{
				foreach (DataRow row in table.Rows)
				{
					EmployeeAssignmentReason item = new EmployeeAssignmentReason();
					item.ID = Sql.ReadInt(row, EmployeeAssignmentReasonSchema.ID);
					item.EmployeeID = Sql.ReadInt(row, EmployeeAssignmentReasonSchema.EmployeeID);
					// Resolves the AssignmentReason_DefID column into a full definition object
					// using the same connection.
					item.AssignmentReason = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, EmployeeAssignmentReasonSchema.AssignmentReason_DefID));
					item.DateCreated = Sql.ReadDateTime(row, EmployeeAssignmentReasonSchema.DateCreated);
					item.LastUpdated = Sql.ReadDateTime(row, EmployeeAssignmentReasonSchema.LastUpdated);
					item.DBRowVersion = Sql.ReadBinary(row, EmployeeAssignmentReasonSchema.DBRowVersion);
					// Freshly loaded entities start clean, so a later save sends them only if they
					// are changed.
					item.IsDirty = false;
					if (!dictionary.ContainsKey(item.ID))
						dictionary.Add(item.ID, item);
				}
			}
		}
		/// <summary>
		/// Returns a new, unpopulated entity when the ID is 0 or the ID is not in the cache, rather
		/// than returning null.
		/// </summary>
		internal EmployeeAssignmentReason Read(ConnectionWrapper connection, int id)
		{
			EmployeeAssignmentReason result = new EmployeeAssignmentReason();
			if (id != 0)
			{
				if (UseDictionary)
				{
					Dictionary<int, EmployeeAssignmentReason> dictionary = this.GetDictionary(connection);
					if (dictionary.ContainsKey(id))
					{
						// We must clone since we are dealing with what is located in the
						// cached dictionary, not a copy generated fresh from the database.
						result = dictionary[id].Clone();

						// Fetches the definition again by the clone's definition ID, instead of
						// keeping the object the cached entry referenced.
						result.AssignmentReason = DefinitionPersistence.Instance.Read(connection, result.AssignmentReason.ID);

						// Set this after reading any FK references since they should start
						// off non-dirty also.
						result.IsDirty = false;
					}
				}
				else
				{
					Dictionary<int, EmployeeAssignmentReason> dictionary = this.ReadDictionary(connection, id);
					if (dictionary.ContainsKey(id))
					{
						result = dictionary[id];
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Returns a clone of every cached entity, each with a freshly read definition, in the
		/// dictionary's enumeration order.
		/// </summary>
		internal List<EmployeeAssignmentReason> ReadAll(ConnectionWrapper connection)
		{
			List<EmployeeAssignmentReason> result = new List<EmployeeAssignmentReason>();
			if (UseDictionary)
			{
				Dictionary<int, EmployeeAssignmentReason> dictionary = this.GetDictionary(connection);
				foreach (EmployeeAssignmentReason item in dictionary.Values)
				{
					// We must clone since we are dealing with what is located in the
					// cached dictionary, not a copy generated fresh from the database.
					EmployeeAssignmentReason clone = item.Clone();

					{
						clone.AssignmentReason = DefinitionPersistence.Instance.Read(connection, clone.AssignmentReason.ID);
					}
					// Set this after reading any FK references since they should start
					// off non-dirty also.
					clone.IsDirty = false;
					result.Add(clone);
				}
			}
			else
			{
				Dictionary<int, EmployeeAssignmentReason> dictionary = this.ReadDictionary(connection);
				result.AddRange(dictionary.Values);
			}
			return result;
		}

		/// <summary>
		/// Filters by the parents' IDs; an empty parent list returns an empty list without touching
		/// the cache or the database.
		/// </summary>
		internal List<EmployeeAssignmentReason> ReadAll(ConnectionWrapper connection, List<Employee> parents)
		{
			List<EmployeeAssignmentReason> result = new List<EmployeeAssignmentReason>();
			if (parents.Count > 0)
			{
				List<int> parentIDs = new List<int>();
				foreach (Employee item in parents)
				{
					parentIDs.Add(item.ID);
				}
				if (UseDictionary)
				{
					Dictionary<int, EmployeeAssignmentReason> dictionary = this.GetDictionary(connection);
					foreach (EmployeeAssignmentReason item in dictionary.Values)
					{
						// For example, parents with IDs 4 and 9 keep only the cached items whose
						// EmployeeID is 4 or 9.
						if (parentIDs.Contains(item.EmployeeID))
						{
							// We must clone since we are dealing with what is located in the
							// cached dictionary, not a copy generated fresh from the database.
							EmployeeAssignmentReason clone = item.Clone();

							{
								clone.AssignmentReason = DefinitionPersistence.Instance.Read(connection, clone.AssignmentReason.ID);
							}
							// Set this after reading any FK references since they should start
							// off non-dirty also.
							clone.IsDirty = false;
							result.Add(clone);
						}
					}
				}
				else
				{
					// The column name "EmployeeID" goes into the IN clause that the four-argument
					// ReadDictionary builds.
					Dictionary<int, EmployeeAssignmentReason> dictionary = this.ReadDictionary(connection, "EmployeeID", parentIDs);
					result.AddRange(dictionary.Values);
				}
			}
			return result;
		}

		/// <summary>
		/// Populates an existing <see cref="EmployeeAssignmentReason"/> object from a database <see cref="DataRow"/>.
		/// </summary>
		/// <param name="entity">The <see cref="EmployeeAssignmentReason"/> object that is populated.</param>
		/// <param name="connection"></param>
		/// <param name="row">The <see cref="DataRow"/> that contains the database state.</param>
		internal void Populate(EmployeeAssignmentReason entity, ConnectionWrapper connection, DataRow row)
		{
			// Only the row is checked for null; the entity is written to directly.
			ArgumentValidation.CheckNull(row, "row");

			entity.ID = Sql.ReadInt(row, EmployeeAssignmentReasonSchema.ID);
			entity.EmployeeID = Sql.ReadInt(row, EmployeeAssignmentReasonSchema.EmployeeID);
			// Unlike PopulateNoChildren, this resolves the definition reference immediately
			// through DefinitionPersistence.
			entity.AssignmentReason = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, EmployeeAssignmentReasonSchema.AssignmentReason_DefID));
			entity.DateCreated = Sql.ReadDateTime(row, EmployeeAssignmentReasonSchema.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(row, EmployeeAssignmentReasonSchema.LastUpdated);
			entity.DBRowVersion = Sql.ReadBinary(row, EmployeeAssignmentReasonSchema.DBRowVersion);

			// Must set this after populating any FK references since they start off
			// non-dirty also.
			entity.IsDirty = false;
			
		}

		/// <summary>
		/// Used for explicit loading mechanism
		/// NOTE: Population of reference objects comes later in the object graph
		/// </summary>
		/// <param name="entity"></param>
		/// <param name="row"></param>
		internal void PopulateNoChildren(EmployeeAssignmentReason entity, DataRow row)
		{
			// Fills only the scalar columns and leaves AssignmentReason as it is, for a later step
			// to populate.
			ArgumentValidation.CheckNull(row, "row");

			entity.ID = Sql.ReadInt(row, EmployeeAssignmentReasonSchema.ID);
			entity.EmployeeID = Sql.ReadInt(row, EmployeeAssignmentReasonSchema.EmployeeID);
			entity.DateCreated = Sql.ReadDateTime(row, EmployeeAssignmentReasonSchema.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(row, EmployeeAssignmentReasonSchema.LastUpdated);
			entity.DBRowVersion = Sql.ReadBinary(row, EmployeeAssignmentReasonSchema.DBRowVersion);

			// Must set this after populating any FK references since they start off
			// non-dirty also.
			entity.IsDirty = false;
		}

		#endregion
		#region Saving
		
		/// <summary>
		/// A single entity can never take the bulk-insert path, because IsBulkInsertable requires
		/// at least 50 entities.
		/// </summary>
		internal bool Save(ConnectionWrapper connection, EmployeeAssignmentReason entity)
		{		
			List<EmployeeAssignmentReason> entities = new List<EmployeeAssignmentReason>(); 
			entities.Add(entity);
			return this.BulkSave(connection, entities);			
		}
		
		
		/// <summary>
		/// Chooses between BulkInsert and an adapter batch. For the batch, it sends only new,
		/// deleted or dirty entities, then copies server-assigned IDs back and clears IsDirty on
		/// each row that succeeded.
		/// </summary>
		internal bool BulkSave(ConnectionWrapper connection, List<EmployeeAssignmentReason> entities)
		{
			bool result = true;
			if (result)
			{
				if (IsBulkInsertable(entities))
				{
					result &= BulkInsert(connection, entities);
				}
				else
				{
					Dictionary<int, EmployeeAssignmentReason> updateDictionary = new Dictionary<int, EmployeeAssignmentReason>();
					List<int> deletedIDList = new List<int>();
					DataTable batchDataTable = CreateBatchDataTable();
					foreach (EmployeeAssignmentReason entity in entities)
					{
						// Only want to add new or updated or deleted entities to the batch
						// NOTE: New and Deleted can't be both true, but can be combined with IsDirty.
						if ((entity.ID == 0 && !entity.MarkedForDeletion) ||
							(entity.ID != 0 && entity.MarkedForDeletion) ||
							(entity.ID != 0 && !entity.MarkedForDeletion && entity.IsDirty))
						{
							// Once an ID has been queued for deletion, later entries with that ID
							// are skipped. New entities have ID 0 and are never added to this
							// list, so they all pass.
							if (!deletedIDList.Contains(entity.ID))
							{
								// The returned row index is the key that links each batch row back
								// to its entity after the adapter runs.
								int rowIndex = AddBatchDataTableRow(batchDataTable, entity);
								updateDictionary.Add(rowIndex, entity);
								if (entity.MarkedForDeletion)
									deletedIDList.Add(entity.ID);
							}
						}
					}

					// With nothing to send, no database work happens and the result stays true.
					if (updateDictionary.Count > 0)
					{
						// Run the batch of updates
						AdapterWrapper adapter = Sql.CreateAdapter(batchDataTable);

						// The adapter chooses the insert, update or delete command for each row
						// from the row state that AddBatchDataTableRow set.
						adapter.SetInsertCommand(this.GenerateBatchInsertCommand(connection));
						adapter.SetUpdateCommand(this.GenerateBatchUpdateCommand(connection));
						adapter.SetDeleteCommand(this.GenerateBatchDeleteCommand(connection));
						result &= Sql.ExecuteAdapter(adapter);
						if (result)
						{
							#region Activity Logging
							if (this.RecordActivity)
								this.StartActivityLog();
							#endregion

							// Update the passed in objects with any updates from the database
							foreach (DataRow dataRow in batchDataTable.Rows)
							{
								// Rows without errors get their ID copied back. For inserts this
								// is the SCOPE_IDENTITY value returned through the output
								// parameter; for updates it is unchanged.
								if (!dataRow.HasErrors)
								{
									int rowIndex = Sql.ReadInt(dataRow, BaseEntityPersistence.BatchTableSchema.RowIndex);
									if (updateDictionary.ContainsKey(rowIndex))
									{

										#region Activity Logging
										if (this.RecordActivity)
											this.AddActivityLogEntry(updateDictionary[rowIndex], "EmployeeAssignmentReason", updateDictionary[rowIndex].ID, Sql.ReadInt(dataRow, EmployeeAssignmentReasonSchema.ID));
										#endregion

										// Update the primary key, if necessary
										updateDictionary[rowIndex].ID = Sql.ReadInt(dataRow, EmployeeAssignmentReasonSchema.ID);
										updateDictionary[rowIndex].IsDirty = false;
									}
									else
									{
										// Every batch row was registered in updateDictionary when
										// it was added, so a missing key is reported as a failure.
										ArgumentValidation.Fail("The dictionary [updateDictionary] does not contain a key for rowIndex [{0}].", rowIndex);
									}
								}
								else if (dataRow.RowState == DataRowState.Deleted)
								{
									// The update failed to delete this entity (i.e. the DBRowVersion is out of date))
									int delID = Sql.ReadInt(dataRow, EmployeeAssignmentReasonSchema.ID, DataRowVersion.Original);
									if (deletedIDList.Contains(delID))
										deletedIDList.Remove(delID);
								}
							}

							#region Activity Logging
							if (this.RecordActivity)
							{
								// Record the deletion if the batch did not trigger it
								foreach (EmployeeAssignmentReason entity in entities)
								{
									if (entity.MarkedForDeletion)
									{
										AddActivityLogEntry(entity, "EmployeeAssignmentReason", entity.ID, entity.ID);
									}
								}
								result &= this.SaveActivityLog(connection);
							}
							#endregion

							// Perform all delete related updates
							result &= this.CreateDeletedDatabaseUpdatedLogRecords(connection, "EmployeeAssignmentReason", deletedIDList);

							// Marks the cache for refresh so the next read picks up the new IDs
							// and changes.
							if (UseDictionary)
								ResetDictionaryLastRefreshed();
						}
					}
				}
			}
			return result;
		}
		
		/// <summary>
		/// Derives new IDs from the max ID read before the copy. For example, a max of 120 and 60
		/// entities means the table must reach 180, and the entities get IDs 121 to 180 in list
		/// order. This relies on the copied rows taking consecutive IDs in that order.
		/// </summary>
		private bool BulkInsert(ConnectionWrapper connection, List<EmployeeAssignmentReason> entities)
		{
			bool result = true;
		
			int maxID = GetMaxID(connection, "EmployeeAssignmentReason");
			if (result)
			{
				DataTable batchDataTable = CreateBatchDataTable();
				foreach (EmployeeAssignmentReason entity in entities)
				{
					AddBatchDataTableRow(batchDataTable, entity);
				}

				// Remove the artificial batch RowIndex column since the bulkCopy 
				// would fail against it
				batchDataTable.Columns.Remove("RowIndex");

				// Runs the copy on the wrapped connection inside the current transaction from
				// TransactionWrapper.
				SqlBulkCopy bulkCopy = new SqlBulkCopy(connection.Connection, SqlBulkCopyOptions.Default, TransactionWrapper.GetTransaction());
				try
				{
					// Timeout in seconds for the whole copy.
					bulkCopy.BulkCopyTimeout = 180;
					bulkCopy.DestinationTableName = "EmployeeAssignmentReason";

					// Without the KeepIdentity option, the server assigns identity values itself
					// and ignores the zero IDs in the source rows.
					bulkCopy.ColumnMappings.Add(EmployeeAssignmentReasonSchema.ID.Name, EmployeeAssignmentReasonSchema.ID.Name);
					bulkCopy.ColumnMappings.Add(EmployeeAssignmentReasonSchema.EmployeeID.Name, EmployeeAssignmentReasonSchema.EmployeeID.Name);
					bulkCopy.ColumnMappings.Add(EmployeeAssignmentReasonSchema.AssignmentReason_DefID.Name, EmployeeAssignmentReasonSchema.AssignmentReason_DefID.Name);

					bulkCopy.WriteToServer(batchDataTable);
					bulkCopy.Close();
				}
				finally
				{
					if (bulkCopy != null)
						bulkCopy.Close();
				}

				// Make sure all records were copied
				int calculatedMaxID = GetMaxID(connection, "EmployeeAssignmentReason");
				// Any mismatch in the count makes the method skip the ID assignment below.
				result = calculatedMaxID == maxID + entities.Count;
			}

			if (result)
			{
				#region Activity Logging
				if (this.RecordActivity)
					this.StartActivityLog();
				#endregion

				// Update IDs of the passed in objects
				for (int counter = 0; counter < entities.Count; counter++)
				{
					// The counter is zero-based, hence the +1: the first entity gets maxID + 1.
					int newID = maxID + counter + 1;
					#region Activity Logging
					if (this.RecordActivity)
						this.AddActivityLogEntry(entities[counter], "EmployeeAssignmentReason", entities[counter].ID, newID);
					#endregion

					entities[counter].ID = newID;
					entities[counter].IsDirty = false;
				}

				#region Activity Logging
				if (this.RecordActivity)
					result &= this.SaveActivityLog(connection);
				#endregion
			}

			// Resets the refresh time even when the count check failed.
			if (UseDictionary)
				ResetDictionaryLastRefreshed();

			return result;
		}

		/// <summary>
		/// For example, 49 new entities return false, as does any list containing an existing or
		/// deleted entity; those cases go through the adapter batch.
		/// </summary>
		private bool IsBulkInsertable(List<EmployeeAssignmentReason> entities)
		{
			if (entities.Count < 50)
				return false;

			foreach (EmployeeAssignmentReason entity in entities)
			{
				if (entity.ID != 0 || entity.MarkedForDeletion)
					return false;
			}
			return true;
		}
		#endregion

		#region Logging Of Activity
		/// <summary>
		/// Returns false, so every activity-logging block in the save methods is skipped.
		/// </summary>
		private bool RecordActivity
		{
			get { return false; }
		}
		#endregion
		#region Batch update methods
		/// <summary>
		/// LastUpdated is set by the server clock. With UpdatedRowSource.None, nothing is read back
		/// into the batch row.
		/// </summary>
		private CommandWrapper GenerateBatchUpdateCommand(ConnectionWrapper connection)
		{
			string sql =
				"UPDATE [EmployeeAssignmentReason] SET " +
				"   EmployeeID = @employeeID, " +
				"   AssignmentReason_DefID = @assignmentReason_DefID, " +
				"   LastUpdated = getdate() " +
				"WHERE ID = @id";

			CommandWrapper command = Sql.CreateCommand(sql, connection);
			Sql.SetParameterSourceColumn(command, "@employeeID", EmployeeAssignmentReasonSchema.EmployeeID);
			Sql.SetParameterSourceColumn(command, "@assignmentReason_DefID", EmployeeAssignmentReasonSchema.AssignmentReason_DefID);
			Sql.SetParameterSourceColumn(command, "@id", EmployeeAssignmentReasonSchema.ID);
			command.Command.UpdatedRowSource = UpdateRowSource.None;
			return command;
		}
		private CommandWrapper GenerateBatchInsertCommand(ConnectionWrapper connection)
		{
			string sql =
			"INSERT INTO [EmployeeAssignmentReason] (" +
			"   EmployeeID, " +
			"   AssignmentReason_DefID, " +
			"   LastUpdated, " +
			"   DateCreated" +
			") VALUES\t" +
			"( " + 
			"   @employeeID, " +
			"   @assignmentReason_DefID, " +
			"   getdate(), " +
			"   getdate()" +
			") SET @id = SCOPE_IDENTITY() ";

			CommandWrapper command = Sql.CreateCommand(sql, connection);
			Sql.SetParameterSourceColumn(command, "@employeeID", EmployeeAssignmentReasonSchema.EmployeeID);
			Sql.SetParameterSourceColumn(command, "@assignmentReason_DefID", EmployeeAssignmentReasonSchema.AssignmentReason_DefID);
			Sql.SetParameterSourceColumn(command, "@id", EmployeeAssignmentReasonSchema.ID, ParameterDirection.Output);
			command.Command.UpdatedRowSource = UpdateRowSource.OutputParameters;
			return command;
		}
		/// <summary>
		/// Deletes by ID alone; the row version is not part of the WHERE clause.
		/// </summary>
		private CommandWrapper GenerateBatchDeleteCommand(ConnectionWrapper connection)
		{
			string sql =
				"DELETE FROM [EmployeeAssignmentReason] WHERE ID = @id ";

			CommandWrapper command = Sql.CreateCommand(sql, connection);
			Sql.SetParameterSourceColumn(command, "@id", EmployeeAssignmentReasonSchema.ID);
			command.Command.UpdatedRowSource = UpdateRowSource.None;
			return command;
		}		

		/// <summary>
		/// Besides RowIndex, the table has only the columns the batch commands bind to.
		/// </summary>
		private DataTable CreateBatchDataTable()
		{
			DataTable batchDataTable = new DataTable();
			Sql.AddColumn(batchDataTable, BatchTableSchema.RowIndex);
			Sql.AddColumn(batchDataTable, EmployeeAssignmentReasonSchema.ID);
			Sql.AddColumn(batchDataTable, EmployeeAssignmentReasonSchema.EmployeeID);
			Sql.AddColumn(batchDataTable, EmployeeAssignmentReasonSchema.AssignmentReason_DefID);			
			return batchDataTable;
		}

		private int AddBatchDataTableRow(DataTable batchDataTable, EmployeeAssignmentReason entity)
		{
			// The index is the row count before the add, so rows are numbered 0, 1, 2 in the order
			// they are added.
			int rowIndex = batchDataTable.Rows.Count;
			DataRow batchDataRow = batchDataTable.NewRow();
			Sql.Write(batchDataRow, BatchTableSchema.RowIndex, rowIndex);
			Sql.Write(batchDataRow, EmployeeAssignmentReasonSchema.ID, entity.ID);
			Sql.Write(batchDataRow, EmployeeAssignmentReasonSchema.EmployeeID, entity.EmployeeID);
			// Requires AssignmentReason to be set on every entity being saved, including those
			// marked for deletion.
			Sql.Write(batchDataRow, EmployeeAssignmentReasonSchema.AssignmentReason_DefID, entity.AssignmentReason.ID);
			
			batchDataTable.Rows.Add(batchDataRow);
			// Accepting changes first leaves the row Unchanged. Delete then marks it Deleted
			// instead of removing it, and SetAdded and SetModified are allowed only on Unchanged
			// rows.
			batchDataRow.AcceptChanges();

			if (entity.MarkedForDeletion)
				batchDataRow.Delete();
			else if (entity.ID == 0)
				batchDataRow.SetAdded();
			else
				batchDataRow.SetModified();
			return rowIndex;
		}		
		#endregion
		#endregion
	}
}
