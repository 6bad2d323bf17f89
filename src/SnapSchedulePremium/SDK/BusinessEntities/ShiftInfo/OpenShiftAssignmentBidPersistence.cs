/*
 * Loads and saves open shift assignment bid records in the [OpenShiftAssignmentBid] table through
 * the SqlDriver wrappers. Reads build one SELECT, turn each returned row into an entity in an
 * ID-keyed dictionary, and hand back those entities. Saves funnel into BulkSave, which does one of
 * two things. A list of 50 or more new entities goes through SqlBulkCopy, and new IDs are worked
 * out from the table's max ID. Any other list goes through a DataAdapter batch of insert, update
 * and delete commands, with each entity matched to its row by a RowIndex column. After a
 * successful save, the code writes activity log and deleted-record log entries and copies the
 * database IDs back onto the entities.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.EmployeeInfo;
using TORSATRA.SqlDriver.SDK;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo
{
	/// <summary>
	/// Per-thread persistence object for bids, built on BaseEntityPersistence, which supplies the
	/// Sql helpers, the activity log methods and GetMaxID.
	/// </summary>
	internal class OpenShiftAssignmentBidPersistence : BaseEntityPersistence
	{
		// Private members
		private Dictionary<int, OpenShiftAssignmentBid> dictionary;

		// Singleton members
		[ThreadStatic]
		private static OpenShiftAssignmentBidPersistence instance;

		/// <summary>
		/// The backing field is [ThreadStatic], so each thread creates and keeps its own instance,
		/// and with it its own cached dictionary.
		/// </summary>
		public static OpenShiftAssignmentBidPersistence Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new OpenShiftAssignmentBidPersistence();
				}

				return instance;
			}
		}

		/// <summary>
		/// Clears only the calling thread's instance; the next Instance call on that thread builds
		/// a fresh one with an empty cache.
		/// </summary>
		public static void KillInstance()
		{
			if (instance != null)
			{
				instance = null;
			}
		}

		#region Read Methods
		/// <summary>
		/// Returns a new, empty entity rather than null when the ID is 0 or no row has that ID, so
		/// callers must check the returned ID to tell if a record was found.
		/// </summary>
		internal OpenShiftAssignmentBid Read(ConnectionWrapper connection, int id)
		{
			OpenShiftAssignmentBid entity = new OpenShiftAssignmentBid();
			// ID 0 is treated as "no record" and skips the database entirely.
			if (id != 0)
			{
				if (UseDictionary)
				{
					Dictionary<int, OpenShiftAssignmentBid> dictionary = GetDictionary(connection);
					if (dictionary.ContainsKey(id)) 
					{
						entity = dictionary[id].Clone();
						entity.IsDirty = false;
					}
				}
				else
				{
					// Because UseDictionary returns false, this branch runs, issuing a
					// parameterized SELECT for the single ID on every call.
					Dictionary<int, OpenShiftAssignmentBid> nonCachedDictionary = ReadDictionary(connection, id);
					if (nonCachedDictionary.ContainsKey(id)) 
					{
						entity = nonCachedDictionary[id];
					}
				}
			}

			return entity;
		}

		/// <summary>
		/// Returns every bid in the table. On the uncached path the entities come straight from
		/// ReadDictionary, so no clone is needed.
		/// </summary>
		internal List<OpenShiftAssignmentBid> ReadAll(ConnectionWrapper connection)
		{
			List<OpenShiftAssignmentBid> entities = new List<OpenShiftAssignmentBid>();

			if (UseDictionary)
			{
				Dictionary<int, OpenShiftAssignmentBid> dictionary = GetDictionary(connection);
				foreach (OpenShiftAssignmentBid entity in dictionary.Values)
				{
					// Make sure to return a clone of the entity since we will be outside of the persistence thread
					OpenShiftAssignmentBid clonedEntity = entity.Clone();
					clonedEntity.IsDirty = false;
					entities.Add(clonedEntity);
				}
			}
			else
			{
				Dictionary<int, OpenShiftAssignmentBid> nonCachedDictionary = ReadDictionary(connection);
				entities.AddRange(nonCachedDictionary.Values);
			}

			return entities;
		}

		/// <summary>
		/// Returns the bids whose OpenShiftAssignmentID matches the ID of any of the given
		/// ShiftAssignment parents.
		/// </summary>
		internal List<OpenShiftAssignmentBid> ReadAll(ConnectionWrapper connection, List<ShiftAssignment> parents)
		{
			List<OpenShiftAssignmentBid> entities = new List<OpenShiftAssignmentBid>();

			// An empty parent list returns an empty list without a query; going ahead would build
			// "IN ()", which is not valid SQL.
			if (parents.Count > 0)
			{
				List<int> parentIDList = new List<int>();
				foreach (ShiftAssignment parent in parents)
				{
					parentIDList.Add(parent.ID);
				}

				if (UseDictionary)
				{
					Dictionary<int, OpenShiftAssignmentBid> dictionary = GetDictionary(connection);
					foreach (OpenShiftAssignmentBid entity in dictionary.Values)
					{
						if (parentIDList.Contains(entity.OpenShiftAssignmentID))
						{
							// Make sure to return a clone of the entity since we will be outside of the persistence thread
							OpenShiftAssignmentBid clonedEntity = entity.Clone();
							clonedEntity.IsDirty = false;
							entities.Add(clonedEntity);
						}
					}
				}
				else
				{
					Dictionary<int, OpenShiftAssignmentBid> nonCachedDictionary = ReadDictionary(connection, "OpenShiftAssignmentID", parentIDList);
					entities.AddRange(nonCachedDictionary.Values);
				}
			}

			return entities;
		}
		#endregion

		#region Dictionary Methods
		/// <summary>
		/// Switches between the per-thread cached dictionary and a fresh query on each read; it
		/// returns false, so every read queries the table.
		/// </summary>
		private bool UseDictionary
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Lazily loads the whole table into the instance's dictionary and reloads it when the base
		/// class reports the LastUpdated column has moved on.
		/// </summary>
		private Dictionary<int, OpenShiftAssignmentBid> GetDictionary(ConnectionWrapper connection)
		{
			if (!UseDictionary)
			{
				ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
			}

			// A null dictionary means the cache was never loaded on this thread, so it is filled
			// even when no refresh is reported.
			if (CheckIfDictionaryNeedsRefreshing(Schema.OpenShiftAssignmentBid.LastUpdated) || dictionary == null)
			{
				dictionary = ReadDictionary(connection);
			}

			return dictionary;
		}

		private Dictionary<int, OpenShiftAssignmentBid> ReadDictionary(ConnectionWrapper connection)
		{
			return ReadDictionary(connection, 0, string.Empty, string.Empty);
		}

		private Dictionary<int, OpenShiftAssignmentBid> ReadDictionary(ConnectionWrapper connection, int id)
		{
			return ReadDictionary(connection, id, string.Empty, string.Empty);
		}

		/// <summary>
		/// Joins the parent IDs into a comma-separated list for an IN clause, e.g. [3, 7, 12]
		/// becomes "3, 7, 12"; duplicate IDs are simply repeated.
		/// </summary>
		private Dictionary<int, OpenShiftAssignmentBid> ReadDictionary(ConnectionWrapper connection, string parentIDFieldName, List<int> parentIDList)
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

			return ReadDictionary(connection, 0, parentIDFieldName, parentIDListString);
		}

		/// <summary>
		/// Builds and runs the SELECT, then converts the first result table into a dictionary keyed
		/// by bid ID.
		/// </summary>
		private Dictionary<int, OpenShiftAssignmentBid> ReadDictionary(ConnectionWrapper connection, int id, string parentIDFieldName, string parentIDListString)
		{
			string sql = string.Empty;

			sql += "SELECT * FROM [OpenShiftAssignmentBid] ";
			// A nonzero ID takes precedence over the parent filter. With neither an ID nor a field
			// name, there is no WHERE clause and the whole table is returned. The field name is
			// inserted into the SQL text as given, so it must be a real column name.
			if (id != 0)
			{
				sql += "WHERE [OpenShiftAssignmentBid].ID = @id ";
			}
			else if (parentIDFieldName.Length > 0) 
			{
				sql += string.Format("WHERE [OpenShiftAssignmentBid].{0} IN ({1}) ", parentIDFieldName, parentIDListString);
			}

			CommandWrapper commandWrapper = Sql.CreateCommand(sql, connection);
			if (id != 0)
			{
				commandWrapper.AddParameter("@id", SqlDbType.Int).Value = id;
			}

			DataSet dataSet = Sql.ExecuteDataSet(commandWrapper);

			Dictionary<int, OpenShiftAssignmentBid> dictionary = new Dictionary<int, OpenShiftAssignmentBid>();

			PopulateDictionary(dictionary, connection, Sql.GetTable(dataSet, 0));

			return dictionary;
		}

		/// <summary>
		/// Turns each row into a clean (IsDirty false) entity; a null table leaves the dictionary
		/// unchanged.
		/// </summary>
		internal void PopulateDictionary(Dictionary<int, OpenShiftAssignmentBid> dictionary, ConnectionWrapper connection, DataTable table)
		{
			if (table != null)
			{
				foreach (DataRow row in table.Rows)
				{
					OpenShiftAssignmentBid entity = new OpenShiftAssignmentBid();
					entity.ID = Sql.ReadInt(row, Schema.OpenShiftAssignmentBid.ID);
					entity.OpenShiftAssignmentID = Sql.ReadInt(row, Schema.OpenShiftAssignmentBid.OpenShiftAssignmentID);
					entity.StatusValue = Sql.ReadInt(row, Schema.OpenShiftAssignmentBid.StatusValue);

						// Only the employee's ID is known here; the Employee object is constructed
						// from that ID alone.
						entity.Employee = new Employee(Sql.ReadInt(row, Schema.OpenShiftAssignmentBid.EmployeeID));
					entity.DateOffset = Sql.ReadInt(row, Schema.OpenShiftAssignmentBid.DateOffset);
					entity.Notes = Sql.ReadString(row, Schema.OpenShiftAssignmentBid.Notes);
					entity.DateCreated = Sql.ReadDateTime(row, Schema.OpenShiftAssignmentBid.DateCreated);
					entity.LastUpdated = Sql.ReadDateTime(row, Schema.OpenShiftAssignmentBid.LastUpdated);
					entity.DBRowVersion = Sql.ReadBinary(row, Schema.OpenShiftAssignmentBid.DBRowVersion);
					entity.IsDirty = false;

					// If the same ID appears twice, the first row wins and later ones are ignored.
					if (!dictionary.ContainsKey(entity.ID))
					{
						dictionary.Add(entity.ID, entity);
					}
				}
			}
		}
		#endregion

		#region Read Overrides
		/// <summary>
		/// Fills an existing entity from one row, including an Employee built from EmployeeID, and
		/// marks it clean; a null row fails validation.
		/// </summary>
		internal void Populate(OpenShiftAssignmentBid entity, ConnectionWrapper connection, DataRow row)
		{
			ArgumentValidation.CheckNull(row, "row");

			entity.ID = Sql.ReadInt(row, Schema.OpenShiftAssignmentBid.ID);
			entity.OpenShiftAssignmentID = Sql.ReadInt(row, Schema.OpenShiftAssignmentBid.OpenShiftAssignmentID);
			entity.StatusValue = Sql.ReadInt(row, Schema.OpenShiftAssignmentBid.StatusValue);
				entity.Employee = new Employee(Sql.ReadInt(row, Schema.OpenShiftAssignmentBid.EmployeeID));
			entity.DateOffset = Sql.ReadInt(row, Schema.OpenShiftAssignmentBid.DateOffset);
			entity.Notes = Sql.ReadString(row, Schema.OpenShiftAssignmentBid.Notes);
			entity.DateCreated = Sql.ReadDateTime(row, Schema.OpenShiftAssignmentBid.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(row, Schema.OpenShiftAssignmentBid.LastUpdated);
			entity.DBRowVersion = Sql.ReadBinary(row, Schema.OpenShiftAssignmentBid.DBRowVersion);

			entity.IsDirty = false;
		}

		/// <summary>
		/// Same as Populate but leaves the entity's Employee untouched, so only the bid's own
		/// columns are read.
		/// </summary>
		internal void PopulateNoChildren(OpenShiftAssignmentBid entity, DataRow row)
		{
			ArgumentValidation.CheckNull(row, "row");

			entity.ID = Sql.ReadInt(row, Schema.OpenShiftAssignmentBid.ID);
			entity.OpenShiftAssignmentID = Sql.ReadInt(row, Schema.OpenShiftAssignmentBid.OpenShiftAssignmentID);
			entity.StatusValue = Sql.ReadInt(row, Schema.OpenShiftAssignmentBid.StatusValue);
			entity.DateOffset = Sql.ReadInt(row, Schema.OpenShiftAssignmentBid.DateOffset);
			entity.Notes = Sql.ReadString(row, Schema.OpenShiftAssignmentBid.Notes);
			entity.DateCreated = Sql.ReadDateTime(row, Schema.OpenShiftAssignmentBid.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(row, Schema.OpenShiftAssignmentBid.LastUpdated);
			entity.DBRowVersion = Sql.ReadBinary(row, Schema.OpenShiftAssignmentBid.DBRowVersion);

			entity.IsDirty = false;
		}
		#endregion

		#region Save Methods
		/// <summary>
		/// Wraps the entity in a one-item list; with fewer than 50 entities, BulkSave always takes
		/// the adapter path.
		/// </summary>
		internal bool Save(ConnectionWrapper connection, OpenShiftAssignmentBid entity)
		{
			List<OpenShiftAssignmentBid> entities = new List<OpenShiftAssignmentBid>();
			entities.Add(entity);

			return BulkSave(connection, entities);
		}
		#endregion

		#region Batch Save Methods
		/// <summary>
		/// Saves a mixed list of new, changed and deleted entities and returns false if any stage
		/// reports failure. On success, saved entities carry their database IDs and are marked
		/// clean.
		/// </summary>
		internal bool BulkSave(ConnectionWrapper connection, List<OpenShiftAssignmentBid> entities)
		{
			// Keep track of the save state
			bool success = true;

			if (success)
			{
				// SqlBulkCopy is used only for a large, all-new batch (see IsBulkInsertable);
				// every other mix goes through the DataAdapter.
				if (IsBulkInsertable(entities))
				{
					success &= BulkInsert(connection, entities);
				}
				else 
				{
					// Create a dictionary of the enntities that were actually saved that enables us to map each 
					// entity to its appropriate data row.
					Dictionary<int, OpenShiftAssignmentBid> updateDictionary = new Dictionary<int, OpenShiftAssignmentBid>();

					// Track deleted records since we won't be able to find IDs for them later
					List<int> deletedIDs = new List<int>();

					// Create the save data table
					DataTable saveDataTable = CreateBatchDataTable();

					// Populate the save data table and dictionary
					int rowIndex;
					foreach (OpenShiftAssignmentBid entity in entities)
					{
						// Picks rows to send: new and not deleted means insert, existing and
						// deleted means delete, existing and dirty means update. New entities
						// marked for deletion and clean existing ones are skipped.
						if ((entity.ID == 0 && !entity.MarkedForDeletion) || (entity.ID != 0 && entity.MarkedForDeletion) || (entity.ID != 0 && !entity.MarkedForDeletion && entity.IsDirty))
						{
							// Stops a second row being queued for an ID whose delete is already
							// queued earlier in the list.
							if (!deletedIDs.Contains(entity.ID))
							{
								rowIndex = AddBatchDataTableRow(saveDataTable, entity);
								// Each row's RowIndex is its position in the table, which lets
								// results be mapped back to the right entity after the adapter
								// runs.
								updateDictionary.Add(rowIndex, entity);
								if (entity.MarkedForDeletion)
								{
									deletedIDs.Add(entity.ID);
								}
							}
						}
					}

					if (updateDictionary.Count > 0)
					{
						// Create the adapter
						AdapterWrapper adapter = Sql.CreateAdapter(saveDataTable);
						// The adapter picks the insert, update or delete command for each row by
						// its RowState, set in AddBatchDataTableRow.
						adapter.SetInsertCommand(GenerateBatchInsertCommand(connection));
						adapter.SetUpdateCommand(GenerateBatchUpdateCommand(connection));
						adapter.SetDeleteCommand(GenerateBatchDeleteCommand(connection));

						// Execute the adapter
						success &= Sql.ExecuteAdapter(adapter);

						if (success)
						{
							if (RecordActivity)
							{
								StartActivityLog();
							}

							foreach (DataRow row in saveDataTable.Rows)
							{
								// Rows without errors were saved; for inserts, the ID column now
								// holds the new identity written back by the insert command's
								// output parameter.
								if (!row.HasErrors)
								{
									rowIndex = Sql.ReadInt(row, BatchTableSchema.RowIndex);
									if (updateDictionary.ContainsKey(rowIndex))
									{
										if (RecordActivity)
										{
											// Logged before the ID is overwritten, so the entry
											// records both the entity's old ID (0 for inserts) and
											// its database ID.
											AddActivityLogEntry(updateDictionary[rowIndex], "OpenShiftAssignmentBid", updateDictionary[rowIndex].ID, Sql.ReadInt(row, Schema.OpenShiftAssignmentBid.ID));
										}

										// Copies the database ID onto the entity and marks it
										// clean; an unknown RowIndex fails validation.
										updateDictionary[rowIndex].ID = Sql.ReadInt(row, Schema.OpenShiftAssignmentBid.ID);
										updateDictionary[rowIndex].IsDirty = false;
									}
									else
									{
										ArgumentValidation.Fail("The dictionary [updateDictionary] does not contain a key for rowIndex [{0}].", rowIndex);
									}
								}
								else
								{
									// A row still in the Deleted state with errors is a delete
									// that did not happen, so its ID is dropped from deletedIDs
									// and gets no deleted-record log entry.
									if (row.RowState == DataRowState.Deleted)
									{
										// A deleted row's current values cannot be read, so the ID
										// comes from the Original version.
										int ID = Sql.ReadInt(row, Schema.OpenShiftAssignmentBid.ID, DataRowVersion.Original);
										if (deletedIDs.Contains(ID))
										{
											deletedIDs.Remove(ID);
										}
									}
								}
							}

							if (RecordActivity)
							{
								// Every entity in the input marked for deletion gets an entry,
								// logged with the same ID as old and new.
								foreach (OpenShiftAssignmentBid entity in entities)
								{
									if (entity.MarkedForDeletion)
									{
										AddActivityLogEntry(entity, "OpenShiftAssignmentBid", entity.ID, entity.ID);
									}
								}

								success &= SaveActivityLog(connection);
							}

							// Save the database update log records
							success &= CreateDeletedDatabaseUpdatedLogRecords(connection, "OpenShiftAssignmentBid", deletedIDs);

							if (UseDictionary)
							{
								ResetDictionaryLastRefreshed();
							}
						}
					}
				}
			}		

			return success;
		}

		/// <summary>
		/// Inserts all entities with SqlBulkCopy, then infers their IDs from the table's max ID,
		/// because bulk copy does not return identities.
		/// </summary>
		private bool BulkInsert(ConnectionWrapper connection, List<OpenShiftAssignmentBid> entities)
		{
			// Keep track of the save state
			bool success = true;

			// Get current max ID
			int oldMaxID = this.GetMaxID(connection, "OpenShiftAssignmentBid");

			// The bulk copy runs inside the current transaction from TransactionWrapper and has a
			// 180-second timeout; the RowIndex column is removed first because the destination
			// table has no such column.
			if (success)
			{
				// Create the save data table
				DataTable saveDataTable = CreateBatchDataTable();

				// Populate the save data table
				int rowIndex;
				foreach (OpenShiftAssignmentBid entity in entities)
				{
					rowIndex = AddBatchDataTableRow(saveDataTable, entity);
				}

				// Remove row index
				saveDataTable.Columns.Remove("RowIndex");

				// Bulk Copy
				using (SqlBulkCopy bulkCopy = new SqlBulkCopy(connection.Connection, SqlBulkCopyOptions.Default, TransactionWrapper.GetTransaction()))
				{
					bulkCopy.BulkCopyTimeout = 180;
					bulkCopy.DestinationTableName = "OpenShiftAssignmentBid";
					// Mapped, but under SqlBulkCopyOptions.Default (no KeepIdentity) the server
					// assigns identity values and ignores the 0s sent here; DateCreated and
					// LastUpdated are not sent.
					bulkCopy.ColumnMappings.Add(Schema.OpenShiftAssignmentBid.ID.Name, Schema.OpenShiftAssignmentBid.ID.Name);
					bulkCopy.ColumnMappings.Add(Schema.OpenShiftAssignmentBid.OpenShiftAssignmentID.Name, Schema.OpenShiftAssignmentBid.OpenShiftAssignmentID.Name);
					bulkCopy.ColumnMappings.Add(Schema.OpenShiftAssignmentBid.StatusValue.Name, Schema.OpenShiftAssignmentBid.StatusValue.Name);
					bulkCopy.ColumnMappings.Add(Schema.OpenShiftAssignmentBid.EmployeeID.Name, Schema.OpenShiftAssignmentBid.EmployeeID.Name);
					bulkCopy.ColumnMappings.Add(Schema.OpenShiftAssignmentBid.DateOffset.Name, Schema.OpenShiftAssignmentBid.DateOffset.Name);
					bulkCopy.ColumnMappings.Add(Schema.OpenShiftAssignmentBid.Notes.Name, Schema.OpenShiftAssignmentBid.Notes.Name);

					bulkCopy.WriteToServer(saveDataTable);
					bulkCopy.Close();
				}

				// Get new max ID
				int newMaxID = this.GetMaxID(connection, "OpenShiftAssignmentBid");

				// Validate maxID values
				success = (newMaxID == (oldMaxID + entities.Count));
			}

			// The max-ID check assumes identities rise by exactly one per row with no other
			// inserts in between. If they do not, success is false and the entities keep ID 0.
			if (success)
			{
				if (RecordActivity)
				{
					StartActivityLog();
				}

				for (int i = 0; i < entities.Count; i++) 
				{ 
					// IDs are given out in list order. For example, with old max 100 and 60
					// entities, the new max must be 160, and entity i gets 101 + i, so 101 through
					// 160.
					int newID = oldMaxID + i + 1;

					if (RecordActivity)
					{
						AddActivityLogEntry(entities[i], "OpenShiftAssignmentBid", entities[i].ID, newID);
					}
					
					entities[i].ID = newID;
					entities[i].IsDirty = false;
				}

				if (RecordActivity)
				{
					success &= SaveActivityLog(connection);
				}
			}

			if (UseDictionary)
			{
				ResetDictionaryLastRefreshed();
			}

			return success;
		}

		/// <summary>
		/// True only for 50 or more entities that are all new (ID 0) and not marked for deletion;
		/// any existing or deleted entity forces the adapter path.
		/// </summary>
		private bool IsBulkInsertable(List<OpenShiftAssignmentBid> entities)
		{
			if (entities.Count < 50)
			{
				return false;
			}

			foreach (OpenShiftAssignmentBid entity in entities)
			{
				if (entity.ID != 0 || entity.MarkedForDeletion)
				{
					return
						false;
				}
			}

			return true;
		}

		/// <summary>
		/// Returns true, so every save writes activity log entries and calls SaveActivityLog.
		/// </summary>
		private bool RecordActivity
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// NOTE: This method should generate an Update Command that maps the values of the Entity 
		/// associated with this persistence object to the appropriate columns in the batch data table.
		/// </summary>
		/// <returns></returns>
		private CommandWrapper GenerateBatchUpdateCommand(ConnectionWrapper connection)
		{
			// Matches on ID alone and stamps LastUpdated on the server; DateCreated is left as it
			// was.
			string sql = "UPDATE [OpenShiftAssignmentBid] " +
				"SET " +
				"   OpenShiftAssignmentID = @openShiftAssignmentID, " +
				"   StatusValue = @statusValue, " +
				"   EmployeeID = @employeeID, " +
				"   DateOffset = @dateOffset, " +
				"   Notes = @notes, " +
				"   LastUpdated = getdate() " +
				"WHERE ID = @id";
			
			CommandWrapper commandWrapper = Sql.CreateCommand(sql, connection);
			Sql.SetParameterSourceColumn(commandWrapper, "@openShiftAssignmentID", Schema.OpenShiftAssignmentBid.OpenShiftAssignmentID);
			Sql.SetParameterSourceColumn(commandWrapper, "@statusValue", Schema.OpenShiftAssignmentBid.StatusValue);
			Sql.SetParameterSourceColumn(commandWrapper, "@employeeID", Schema.OpenShiftAssignmentBid.EmployeeID);
			Sql.SetParameterSourceColumn(commandWrapper, "@dateOffset", Schema.OpenShiftAssignmentBid.DateOffset);
			Sql.SetParameterSourceColumn(commandWrapper, "@notes", Schema.OpenShiftAssignmentBid.Notes);
			Sql.SetParameterSourceColumn(commandWrapper, "@id", Schema.OpenShiftAssignmentBid.ID);
			// No values are copied back into the row after an update, so the row keeps the values
			// it was sent with.
			commandWrapper.Command.UpdatedRowSource = UpdateRowSource.None;

			return commandWrapper;
		}

		/// <summary>
		/// NOTE: This method should generate an Insert Command that maps the values of the Entity 
		/// associated with this persistence object to the appropriate columns in the batch data table.
		/// </summary>
		/// <returns></returns>
		private CommandWrapper GenerateBatchInsertCommand(ConnectionWrapper connection)
		{
			// Both timestamps come from the server, and SCOPE_IDENTITY() returns the identity
			// created by this insert in its scope, not one created by a trigger.
			string sql = "INSERT INTO [OpenShiftAssignmentBid] " +
				"(" +
				"   OpenShiftAssignmentID, " +
				"   StatusValue, " +
				"   EmployeeID, " +
				"   DateOffset, " +
				"   Notes, " +
				"   LastUpdated, " +
				"   DateCreated" +
				") " +
				"VALUES\t" +
				"(" +
				"    @openShiftAssignmentID, " +
				"   @statusValue, " +
				"   @employeeID, " +
				"   @dateOffset, " +
				"   @notes, " +
				"   getdate(), " +
				"   getdate()" +
				") " +
				"SET @id = SCOPE_IDENTITY() ";
			CommandWrapper commandWrapper = Sql.CreateCommand(sql, connection);
			Sql.SetParameterSourceColumn(commandWrapper, "@openShiftAssignmentID", Schema.OpenShiftAssignmentBid.OpenShiftAssignmentID);
			Sql.SetParameterSourceColumn(commandWrapper, "@statusValue", Schema.OpenShiftAssignmentBid.StatusValue);
			Sql.SetParameterSourceColumn(commandWrapper, "@employeeID", Schema.OpenShiftAssignmentBid.EmployeeID);
			Sql.SetParameterSourceColumn(commandWrapper, "@dateOffset", Schema.OpenShiftAssignmentBid.DateOffset);
			Sql.SetParameterSourceColumn(commandWrapper, "@notes", Schema.OpenShiftAssignmentBid.Notes);
			Sql.SetParameterSourceColumn(commandWrapper, "@id", Schema.OpenShiftAssignmentBid.ID, ParameterDirection.Output);
			// Writes the @id output parameter back into the row's ID column, which is where
			// BulkSave reads the new ID from.
			commandWrapper.Command.UpdatedRowSource = UpdateRowSource.OutputParameters;

			return commandWrapper;
		}

		/// <summary>
		/// NOTE: This method should generate a Delete Command that maps the values of the Entity 
		/// associated with this persistence object to the appropriate columns in the batch data table.
		/// </summary>
		/// <returns></returns>
		private CommandWrapper GenerateBatchDeleteCommand(ConnectionWrapper connection)
		{
			// Uses the ID of the deleted row, so that ID must be nonzero; new entities are never
			// queued for delete.
			string sql = "DELETE FROM [OpenShiftAssignmentBid] WHERE ID = @id ";

			CommandWrapper commandWrapper = Sql.CreateCommand(sql, connection);
			Sql.SetParameterSourceColumn(commandWrapper, "@id", Schema.OpenShiftAssignmentBid.ID);
			commandWrapper.Command.UpdatedRowSource = UpdateRowSource.None;
			
			return commandWrapper;
		}

		/// <summary>
		/// NOTE: This method should create a DataTable with all of the columns that will
		/// be part of the batch update
		/// </summary>
		/// <returns></returns>
		private DataTable CreateBatchDataTable()
		{
			DataTable batchDataTable = new DataTable();
			
			// RowIndex is added first, and BulkInsert removes it by the name "RowIndex", so the
			// schema name and that literal must match.
			Sql.AddColumn(batchDataTable, BatchTableSchema.RowIndex);
			Sql.AddColumn(batchDataTable, Schema.OpenShiftAssignmentBid.ID);
			Sql.AddColumn(batchDataTable, Schema.OpenShiftAssignmentBid.OpenShiftAssignmentID);
			Sql.AddColumn(batchDataTable, Schema.OpenShiftAssignmentBid.StatusValue);
			Sql.AddColumn(batchDataTable, Schema.OpenShiftAssignmentBid.EmployeeID);
			Sql.AddColumn(batchDataTable, Schema.OpenShiftAssignmentBid.DateOffset);
			Sql.AddColumn(batchDataTable, Schema.OpenShiftAssignmentBid.Notes);
			
			return batchDataTable;
		}

		/// <summary>
		/// NOTE: This method should add a new row to the data table for the given entity
		/// </summary>
		/// <param name="batchDataTable"></param>
		/// <param name="entity"></param>
		/// <returns></returns>
		private int AddBatchDataTableRow(DataTable batchDataTable, OpenShiftAssignmentBid entity)
		{
			// Taken before the row is added, so indexes run 0, 1, 2… and equal each row's
			// position.
			int rowIndex = batchDataTable.Rows.Count;

			DataRow row = batchDataTable.NewRow();

			Sql.Write(row, BatchTableSchema.RowIndex, rowIndex);
			Sql.Write(row, Schema.OpenShiftAssignmentBid.ID, entity.ID);
			Sql.Write(row, Schema.OpenShiftAssignmentBid.OpenShiftAssignmentID, entity.OpenShiftAssignmentID);
			Sql.Write(row, Schema.OpenShiftAssignmentBid.StatusValue, entity.StatusValue);
			// Employee must not be null here, or reading its ID throws.
			Sql.Write(row, Schema.OpenShiftAssignmentBid.EmployeeID, entity.Employee.ID);
			Sql.Write(row, Schema.OpenShiftAssignmentBid.DateOffset, entity.DateOffset);
			Sql.Write(row, Schema.OpenShiftAssignmentBid.Notes, entity.Notes);
			
			batchDataTable.Rows.Add(row);
			// AcceptChanges leaves the row Unchanged. SetAdded and SetModified work only on
			// Unchanged rows, and Delete on an Unchanged row marks it Deleted instead of removing
			// it from the table.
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
