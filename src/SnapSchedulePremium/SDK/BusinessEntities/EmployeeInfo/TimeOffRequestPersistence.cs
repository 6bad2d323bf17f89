/*
 * Reads and writes time-off request rows through the SQL wrapper layer and keeps each entity's ID
 * and IsDirty flag in step with the database. Reads build a SELECT, map every returned row to a
 * new entity in PopulateDictionary and hand back a fresh dictionary keyed by ID; because
 * UseDictionary returns false, Read and ReadAll query the table on every call instead of using the
 * cached dictionary. Saves go through BulkSave, which sends lists of 50 or more new entities to
 * SqlBulkCopy and every other list to a DataAdapter batch in which each row's state picks the
 * insert, update or delete command. After a successful save, database IDs are copied back onto the
 * entities, activity-log entries are written and deleted IDs are recorded through the base class.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;
using TimeOffRequestSchema = TORSATRA.SnapSchedulePremium.SDK.Schema.TimeOffRequest;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.EmployeeInfo
{
	internal class TimeOffRequestPersistence : BaseEntityPersistence
	{
		/// <summary>
		/// Each thread sees its own field, so the getter lazily creates one instance per thread and
		/// KillInstance clears only the calling thread's copy.
		/// </summary>
		[ThreadStatic]
		private static TimeOffRequestPersistence instance;
		public static TimeOffRequestPersistence Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new TimeOffRequestPersistence();
				}
				return instance;
			}
		}
		/// <summary>
		/// After this, the next Instance access on this thread builds a new object with an empty
		/// dictionary cache.
		/// </summary>
		public static void KillInstance()
		{
			if (instance != null)
			{
				instance = null;
			}
		}

		/// <summary>
		/// Cache of the whole table, filled by GetDictionary; it is only touched when UseDictionary
		/// is true.
		/// </summary>
		private Dictionary<int, TimeOffRequest> dictionary;
		/// <summary>
		/// Hard-coded false, so the cache, Clone and ResetDictionaryLastRefreshed branches below
		/// are not taken.
		/// </summary>
		private bool UseDictionary
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Reloads the full table when the base class reports that a refresh is due based on the
		/// LastUpdated column, or when nothing has been cached yet; otherwise it returns the same
		/// dictionary object.
		/// </summary>
		private Dictionary<int, TimeOffRequest> GetDictionary(ConnectionWrapper connection)
		{
			if (!this.UseDictionary)
			{
				ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
			}
			if (base.CheckIfDictionaryNeedsRefreshing(TimeOffRequestSchema.LastUpdated) || dictionary == null)
			{
				dictionary = ReadDictionary(connection);
			}
			return dictionary;
		}

		private Dictionary<int, TimeOffRequest> ReadDictionary(ConnectionWrapper connection)
		{
			return ReadDictionary(connection, 0, string.Empty, string.Empty);
		}
		private Dictionary<int, TimeOffRequest> ReadDictionary(ConnectionWrapper connection, int id)
		{
			return ReadDictionary(connection, id, string.Empty, string.Empty);
		}
		/// <summary>
		/// Joins the IDs into the text of an IN list, e.g. [3, 7, 12] gives "3, 7, 12"; an empty
		/// list gives an empty string.
		/// </summary>
		private Dictionary<int, TimeOffRequest> ReadDictionary(ConnectionWrapper connection, string parentIDFieldName, List<int> parentIDList)
		{
			string idList = string.Empty;
			foreach (int parentID in parentIDList)
			{
				if (idList.Length > 0)
				{
					idList += ", ";
				}
				idList += Formatter.FormatInteger(parentID);
			}
			return ReadDictionary(connection, 0, parentIDFieldName, idList);
		}
		private Dictionary<int, TimeOffRequest> ReadDictionary(ConnectionWrapper connection, int id, string parentIDFieldName, string parentIDListString)
		{
			string commandString = string.Empty;
			commandString += "SELECT * FROM [TimeOffRequest] ";
			if (id != 0)
			{
				commandString += "WHERE [TimeOffRequest].ID = @id ";
			}
			else if (parentIDFieldName.Length > 0)
			{
				commandString += string.Format("WHERE [TimeOffRequest].{0} IN ({1}) ", parentIDFieldName, parentIDListString);
			}
			CommandWrapper command = Sql.CreateCommand(commandString, connection);
			if (id != 0)
			{
				// Added only when id is nonzero, matching the only case where the WHERE clause
				// names @id.
				command.AddParameter("@id", SqlDbType.Int).Value = id;
			}
			DataSet dataSet = Sql.ExecuteDataSet(command);
			Dictionary<int, TimeOffRequest> tempDictionary = new Dictionary<int, TimeOffRequest>();
			// Only the first result table is mapped; a null table leaves the new dictionary empty.
			PopulateDictionary(tempDictionary, connection, Sql.GetTable(dataSet, 0));
			return tempDictionary;
		}

        /// <summary>
        /// Builds one entity per row, creating Employee and TimeOffReason from their ID columns
        /// alone, and marks it not dirty because it matches the stored row. If two rows share an
        /// ID, the first one read is kept and later ones are dropped.
        /// </summary>
        internal void PopulateDictionary(Dictionary<int, TimeOffRequest> dictionary, ConnectionWrapper connection, DataTable table)
        {
            if (table != null)
            {
            foreach (DataRow row in table.Rows)
            {
            	TimeOffRequest entity = new TimeOffRequest();
				
            
					entity.ID = Sql.ReadInt(row, TimeOffRequestSchema.ID);
            		entity.Employee = new Employee(Sql.ReadInt(row, TimeOffRequestSchema.EmployeeID));
            		entity.StatusValue = Sql.ReadInt(row, TimeOffRequestSchema.StatusValue);
            		entity.Date = Sql.ReadDateTime(row, TimeOffRequestSchema.Date);
            		entity.StartTime = Sql.ReadTime(row, TimeOffRequestSchema.StartTime);
            		entity.TimeOffReason = new TimeOffReason(Sql.ReadInt(row, TimeOffRequestSchema.TimeOffReasonID));
            		entity.Duration = Sql.ReadInt(row, TimeOffRequestSchema.Duration);
            		entity.Notes = Sql.ReadString(row, TimeOffRequestSchema.Notes);
            		entity.DateCreated = Sql.ReadDateTime(row, TimeOffRequestSchema.DateCreated);
            		entity.LastUpdated = Sql.ReadDateTime(row, TimeOffRequestSchema.LastUpdated);
            		entity.DBRowVersion = Sql.ReadBinary(row, TimeOffRequestSchema.DBRowVersion);
            		entity.IsDirty = false;
            
	            if (!dictionary.ContainsKey(entity.ID))
	            {
	                dictionary.Add(entity.ID, entity);
	            }
			
				}
            }
		}

		/// <summary>
		/// Always returns an entity, never null: when id is 0 or no row matches, the caller gets a
		/// new TimeOffRequest whose fields were not set here. On the cache path a clone is returned
		/// so that the caller's edits do not change the cached object.
		/// </summary>
		internal TimeOffRequest Read(ConnectionWrapper connection, int id)
		{
			TimeOffRequest entity = new TimeOffRequest();
			if (id != 0)
			{
				if (UseDictionary)
				{
					Dictionary<int, TimeOffRequest> tempDictionary = GetDictionary(connection);
					if (tempDictionary.ContainsKey(id))
					{
						entity = tempDictionary[id].Clone();
						entity.IsDirty = false;
					}
				}
				else
				{
					Dictionary<int, TimeOffRequest> dictionary = ReadDictionary(connection, id);
					if (dictionary.ContainsKey(id))
					{
						entity = dictionary[id];
					}
				}
			}
			return entity;
		}

		/// <summary>
		/// Returns every row as an entity; on the direct path the objects come straight from a
		/// dictionary built for this call, so no cloning is needed.
		/// </summary>
		internal List<TimeOffRequest> ReadAll(ConnectionWrapper connection)
		{
			List<TimeOffRequest> entityList = new List<TimeOffRequest>();
			if (UseDictionary)
			{
				Dictionary<int, TimeOffRequest> tempDictionary = GetDictionary(connection);
				foreach (TimeOffRequest entity in tempDictionary.Values)
				{
					TimeOffRequest tempTimeOffRequest = entity.Clone();
					tempTimeOffRequest.IsDirty = false;
					entityList.Add(tempTimeOffRequest);
				}
			}
			else
			{
				Dictionary<int, TimeOffRequest> dictionary = ReadDictionary(connection);
				entityList.AddRange(dictionary.Values);
			}
			return entityList;
		}

		/// <summary>
		/// This populate method is intended to be used as a DataTable column mapping
		/// method where the data is from a certain select sql.
		/// The table name and the column names depend on the select commands used.
		/// </summary>
		internal void Populate(TimeOffRequest entity, ConnectionWrapper connection, DataRow row)
		{
			// Same column mapping as PopulateDictionary, but it fills an entity supplied by the
			// caller from a single row.
			ArgumentValidation.CheckNull(row, "row");
			entity.ID = Sql.ReadInt(row, TimeOffRequestSchema.ID);
			entity.Employee = new Employee(Sql.ReadInt(row, TimeOffRequestSchema.EmployeeID));
			entity.StatusValue = Sql.ReadInt(row, TimeOffRequestSchema.StatusValue);
			entity.Date = Sql.ReadDateTime(row, TimeOffRequestSchema.Date);
			entity.StartTime = Sql.ReadTime(row, TimeOffRequestSchema.StartTime);
			entity.TimeOffReason = new TimeOffReason(Sql.ReadInt(row, TimeOffRequestSchema.TimeOffReasonID));
			entity.Duration = Sql.ReadInt(row, TimeOffRequestSchema.Duration);
			entity.Notes = Sql.ReadString(row, TimeOffRequestSchema.Notes);
			entity.DateCreated = Sql.ReadDateTime(row, TimeOffRequestSchema.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(row, TimeOffRequestSchema.LastUpdated);
			entity.DBRowVersion = Sql.ReadBinary(row, TimeOffRequestSchema.DBRowVersion);
			entity.IsDirty = false;
		}

		/// <summary>
		/// This populate method is intended to be used as a DataTable column mapping
		/// method where the data is from a certain select sql.
		/// The table name and the column names depend on the select commands used.
		/// </summary>
		internal void PopulateNoChildren(TimeOffRequest entity, DataRow row)
		{
			// Leaves Employee and TimeOffReason as they are, so the row never needs the EmployeeID
			// or TimeOffReasonID columns.
			ArgumentValidation.CheckNull(row, "row");
			entity.ID = Sql.ReadInt(row, TimeOffRequestSchema.ID);
			entity.StatusValue = Sql.ReadInt(row, TimeOffRequestSchema.StatusValue);
			entity.Date = Sql.ReadDateTime(row, TimeOffRequestSchema.Date);
			entity.StartTime = Sql.ReadTime(row, TimeOffRequestSchema.StartTime);
			entity.Duration = Sql.ReadInt(row, TimeOffRequestSchema.Duration);
			entity.Notes = Sql.ReadString(row, TimeOffRequestSchema.Notes);
			entity.DateCreated = Sql.ReadDateTime(row, TimeOffRequestSchema.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(row, TimeOffRequestSchema.LastUpdated);
			entity.DBRowVersion = Sql.ReadBinary(row, TimeOffRequestSchema.DBRowVersion);
			entity.IsDirty = false;
		}

		/// <summary>
		/// A one-item list is below the bulk-insert threshold of 50, so a single save always takes
		/// the adapter path.
		/// </summary>
		internal bool Save(ConnectionWrapper connection, TimeOffRequest entity)
		{
			List<TimeOffRequest> entities = new List<TimeOffRequest>();
			entities.Add(entity);
			return BulkSave(connection, entities);
		}

		internal bool BulkSave(ConnectionWrapper connection, List<TimeOffRequest> entities)
		{
			bool success = true;
			if (success)
			{
				if (IsBulkInsertable(entities))
				{
					success = BulkInsert(connection, entities);
				}
				else
				{
					Dictionary<int, TimeOffRequest> updateDictionary = new Dictionary<int, TimeOffRequest>();
					List<int> batchDeleteIDList = new List<int>();

					DataTable batchDataTable = CreateBatchDataTable();
					foreach (TimeOffRequest entity in entities)
					{
						// Picks three cases: new and not deleted (insert), existing and marked for
						// deletion (delete), existing and dirty (update). A new entity marked for
						// deletion and a clean existing one are left out.
						if (entity.ID == 0 && !entity.MarkedForDeletion ||
							entity.ID != 0 && entity.MarkedForDeletion ||
							entity.ID != 0 && !entity.MarkedForDeletion && entity.IsDirty)
						{
							// batchDeleteIDList holds only IDs already queued for deletion, so a
							// later entity with such an ID is not added again; repeated updates of
							// the same ID are not filtered here.
							if (!batchDeleteIDList.Contains(entity.ID))
							{
								int rowIndex = AddBatchDataTableRow(batchDataTable, entity);
								// The row index is the key that links each batch row back to its
								// entity once the adapter has run.
								updateDictionary.Add(rowIndex, entity);
								if (entity.MarkedForDeletion)
								{
									batchDeleteIDList.Add(entity.ID);
								}
							}
						}
					}

					if (updateDictionary.Count > 0)
					{
						AdapterWrapper adapter = Sql.CreateAdapter(batchDataTable);
						adapter.SetInsertCommand(GenerateBatchInsertCommand(connection));
						adapter.SetUpdateCommand(GenerateBatchUpdateCommand(connection));
						adapter.SetDeleteCommand(GenerateBatchDeleteCommand(connection));
						// The adapter runs the insert, update or delete command chosen by each
						// row's state as set in AddBatchDataTableRow.
						success &= Sql.ExecuteAdapter(adapter);

						if (success)
						{
							if (RecordActivity)
							{
								StartActivityLog();
							}
							foreach (DataRow row in batchDataTable.Rows)
							{
								// For a row without errors, the ID column holds the stored ID; for
								// an insert it was filled from the @id output parameter.
								if (!row.HasErrors)
								{
									int rowIndex = Sql.ReadInt(row, BaseEntityPersistence.BatchTableSchema.RowIndex);
									if (updateDictionary.ContainsKey(rowIndex))
									{
										if (RecordActivity)
										{
											// The log entry receives the entity's ID before the
											// save (0 for an insert) and the ID read back from the
											// row.
											AddActivityLogEntry(updateDictionary[rowIndex], "TimeOffRequest", updateDictionary[rowIndex].ID, Sql.ReadInt(row, TimeOffRequestSchema.ID));
										}
										updateDictionary[rowIndex].ID = Sql.ReadInt(row, TimeOffRequestSchema.ID);
										updateDictionary[rowIndex].IsDirty = false;
									}
									else
									{
										ArgumentValidation.Fail("The dictionary [updateDictionary] does not contain a key for rowIndex [{0}].", rowIndex);
									}
								}
								else
								{
									// A row that still has errors and is still marked Deleted
									// means its delete did not go through, so its ID is removed
									// and no deletion record is written for it.
									if (row.RowState == DataRowState.Deleted)
									{
										int id = Sql.ReadInt(row, TimeOffRequestSchema.ID, DataRowVersion.Original);
										if (batchDeleteIDList.Contains(id))
										{
											batchDeleteIDList.Remove(id);
										}
									}
								}
							}
							// Deleted entities are logged in a separate pass with the same ID as
							// both old and new value.
							if (RecordActivity)
							{
								foreach (TimeOffRequest entity in entities)
								{
									if (entity.MarkedForDeletion)
									{
										AddActivityLogEntry(entity, "TimeOffRequest", entity.ID, entity.ID);
									}
								}
								success &= SaveActivityLog(connection);
							}
							// Writes records only for the IDs still left in batchDeleteIDList
							// after the failed deletes were removed above.
							success &= CreateDeletedDatabaseUpdatedLogRecords(connection, "TimeOffRequest", batchDeleteIDList);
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
		/// Infers new IDs from the table's maximum ID. Example: with a maximum of 100 and 60
		/// entities, it expects 160 afterwards and gives entity 0 the ID 101 and entity 59 the ID
		/// 160. If the new maximum differs, success is false and the entities keep ID 0 and stay
		/// dirty.
		/// </summary>
		private bool BulkInsert(ConnectionWrapper connection, List<TimeOffRequest> entities)
		{
			bool success = true;
			int maxID = GetMaxID(connection, "TimeOffRequest");
			if (success)
			{
				DataTable batchDataTable = CreateBatchDataTable();
				foreach (TimeOffRequest entity in entities)
				{
					AddBatchDataTableRow(batchDataTable, entity);
				}

				/* Do not insert the new row indices */
				batchDataTable.Columns.Remove("RowIndex");

				// The copy runs on the wrapper's connection and inside the transaction from
				// TransactionWrapper, so it commits or rolls back with the rest of the work.
				using (SqlBulkCopy copyOperation = new SqlBulkCopy(connection.Connection, SqlBulkCopyOptions.Default, TransactionWrapper.GetTransaction()))
				{
					/* Increase timeout to 3 minutes */
					copyOperation.BulkCopyTimeout = 180; 
					copyOperation.DestinationTableName = "TimeOffRequest";
					// With SqlBulkCopyOptions.Default the server generates identity values, so the
					// zero IDs mapped here do not become the stored IDs.
					copyOperation.ColumnMappings.Add(TimeOffRequestSchema.ID.Name, TimeOffRequestSchema.ID.Name);
					copyOperation.ColumnMappings.Add(TimeOffRequestSchema.EmployeeID.Name, TimeOffRequestSchema.EmployeeID.Name);
					copyOperation.ColumnMappings.Add(TimeOffRequestSchema.StatusValue.Name, TimeOffRequestSchema.StatusValue.Name);
					copyOperation.ColumnMappings.Add(TimeOffRequestSchema.Date.Name, TimeOffRequestSchema.Date.Name);
					copyOperation.ColumnMappings.Add(TimeOffRequestSchema.StartTime.Name, TimeOffRequestSchema.StartTime.Name);
					copyOperation.ColumnMappings.Add(TimeOffRequestSchema.TimeOffReasonID.Name, TimeOffRequestSchema.TimeOffReasonID.Name);
					copyOperation.ColumnMappings.Add(TimeOffRequestSchema.Duration.Name, TimeOffRequestSchema.Duration.Name);
					// DateCreated and LastUpdated are not mapped here, unlike the batch insert
					// command, which sets both with getdate().
					copyOperation.ColumnMappings.Add(TimeOffRequestSchema.Notes.Name, TimeOffRequestSchema.Notes.Name);
					copyOperation.WriteToServer(batchDataTable);
					copyOperation.Close();
				}

				int currentMaxID = GetMaxID(connection, "TimeOffRequest");
				success = currentMaxID == maxID + entities.Count;
			}
			if (success)
			{
				if (RecordActivity)
				{
					StartActivityLog();
				}
				// IDs are assigned in list order, which relies on the server numbering the copied
				// rows consecutively in that same order.
				for (int index = 0; index < entities.Count; index++)
				{
					int id = maxID + index + 1;
					if (RecordActivity)
					{
						AddActivityLogEntry(entities[index], "TimeOffRequest", entities[index].ID, id);
					}
					entities[index].ID = id;
					entities[index].IsDirty = false;
				}
				if (RecordActivity)
				{
					success &= SaveActivityLog(connection);
				}
			}
			// Runs whether or not the copy succeeded; it cannot be reached while UseDictionary is
			// false.
			if (UseDictionary)
			{
				ResetDictionaryLastRefreshed();
			}
			return success;
		}

		/// <summary>
		/// Needs at least 50 entities, and all of them must be new and not marked for deletion; a
		/// single existing or deleted entity sends the whole list to the adapter path.
		/// </summary>
		private bool IsBulkInsertable(List<TimeOffRequest> entities)
		{
			if (entities.Count < 50)
			{
				return false;
			}
			foreach (TimeOffRequest entity in entities)
			{
				if (entity.ID != 0 || entity.MarkedForDeletion)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Hard-coded true, so every successful save writes activity-log entries.
		/// </summary>
		private bool RecordActivity
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// LastUpdated is set on the server; because UpdatedRowSource is None, nothing is copied
		/// back into the batch row.
		/// </summary>
		private CommandWrapper GenerateBatchUpdateCommand(ConnectionWrapper connection)
		{
			string commandString = 
				"UPDATE [TimeOffRequest] " +
				"SET " +
				"	EmployeeID = @employeeID, " +
				"	StatusValue = @statusValue, " +
				"	Date = @date, " +
				"	StartTime = @startTime, " +
				"	TimeOffReasonID = @timeOffReasonID, " +
				"	Duration = @duration, " +
				"	Notes = @notes, " +
				"	LastUpdated = getdate() " +
				"WHERE ID = @id";
			CommandWrapper command = Sql.CreateCommand(commandString, connection);
			Sql.SetParameterSourceColumn(command, "@employeeID", TimeOffRequestSchema.EmployeeID);
			Sql.SetParameterSourceColumn(command, "@statusValue", TimeOffRequestSchema.StatusValue);
			Sql.SetParameterSourceColumn(command, "@date", TimeOffRequestSchema.Date);
			Sql.SetParameterSourceColumn(command, "@startTime", TimeOffRequestSchema.StartTime);
			Sql.SetParameterSourceColumn(command, "@timeOffReasonID", TimeOffRequestSchema.TimeOffReasonID);
			Sql.SetParameterSourceColumn(command, "@duration", TimeOffRequestSchema.Duration);
			Sql.SetParameterSourceColumn(command, "@notes", TimeOffRequestSchema.Notes);
			Sql.SetParameterSourceColumn(command, "@id", TimeOffRequestSchema.ID);
			command.Command.UpdatedRowSource = UpdateRowSource.None;
			return command;
		}

		private CommandWrapper GenerateBatchInsertCommand(ConnectionWrapper connection)
		{
		    string commandString = 
				"INSERT INTO [TimeOffRequest] ( " +
				"	EmployeeID, " +
				"	StatusValue, " +
				"	Date, " +
				"	StartTime, " +
				"	TimeOffReasonID, " +
				"	Duration, " +
				"	Notes, " +
				"	LastUpdated, " +
				"	DateCreated " +
				") VALUES" +
				"( " +
				"	@employeeID, " +
				"	@statusValue, " +
				"	@date, " +
				"	@startTime, " +
				"	@timeOffReasonID, " +
				"	@duration, " +
				"	@notes, " +
				"	getdate(), " +
				"	getdate() " +
				") SET @id = SCOPE_IDENTITY() " +
                " ";
			CommandWrapper command = Sql.CreateCommand(commandString, connection);
			Sql.SetParameterSourceColumn(command, "@employeeID", TimeOffRequestSchema.EmployeeID);
			Sql.SetParameterSourceColumn(command, "@statusValue", TimeOffRequestSchema.StatusValue);
			Sql.SetParameterSourceColumn(command, "@date", TimeOffRequestSchema.Date);
			Sql.SetParameterSourceColumn(command, "@startTime", TimeOffRequestSchema.StartTime);
			Sql.SetParameterSourceColumn(command, "@timeOffReasonID", TimeOffRequestSchema.TimeOffReasonID);
			Sql.SetParameterSourceColumn(command, "@duration", TimeOffRequestSchema.Duration);
			Sql.SetParameterSourceColumn(command, "@notes", TimeOffRequestSchema.Notes);
			Sql.SetParameterSourceColumn(command, "@id", TimeOffRequestSchema.ID, ParameterDirection.Output);
			command.Command.UpdatedRowSource = UpdateRowSource.OutputParameters;
			return command;
		}

		/// <summary>
		/// Deletes by ID only; nothing is read back from the server.
		/// </summary>
		private CommandWrapper GenerateBatchDeleteCommand(ConnectionWrapper connection)
		{
			string commandString = 
				"DELETE FROM [TimeOffRequest] " +
				"WHERE ID = @id " +
				"";
			CommandWrapper command = Sql.CreateCommand(commandString, connection);
			Sql.SetParameterSourceColumn(command, "@id", TimeOffRequestSchema.ID);
			command.Command.UpdatedRowSource = UpdateRowSource.None;
			return command;
		}

		/// <summary>
		/// Column set shared by the adapter path and the bulk copy; RowIndex comes first and is
		/// removed before a bulk copy.
		/// </summary>
		private DataTable CreateBatchDataTable()
		{
			DataTable batchDataTable = new DataTable();
			Sql.AddColumn(batchDataTable, BaseEntityPersistence.BatchTableSchema.RowIndex);
			Sql.AddColumn(batchDataTable, TimeOffRequestSchema.ID);
			Sql.AddColumn(batchDataTable, TimeOffRequestSchema.EmployeeID);
			Sql.AddColumn(batchDataTable, TimeOffRequestSchema.StatusValue);
			Sql.AddColumn(batchDataTable, TimeOffRequestSchema.Date);
			Sql.AddColumn(batchDataTable, TimeOffRequestSchema.StartTime);
			Sql.AddColumn(batchDataTable, TimeOffRequestSchema.TimeOffReasonID);
			Sql.AddColumn(batchDataTable, TimeOffRequestSchema.Duration);
			Sql.AddColumn(batchDataTable, TimeOffRequestSchema.Notes);
			return batchDataTable;
		}
		/// <summary>
		/// rowIndex is the row count before the add, so rows are numbered 0, 1, 2 in the order they
		/// are added. Employee and TimeOffReason must be non-null, or reading their IDs throws.
		/// </summary>
		private int AddBatchDataTableRow(DataTable batchDataTable, TimeOffRequest entity)
		{
			int rowIndex = batchDataTable.Rows.Count;
			DataRow row = batchDataTable.NewRow();
			Sql.Write(row, BaseEntityPersistence.BatchTableSchema.RowIndex, rowIndex);
			Sql.Write(row, TimeOffRequestSchema.ID, entity.ID);
			Sql.Write(row, TimeOffRequestSchema.EmployeeID, entity.Employee.ID);
			Sql.Write(row, TimeOffRequestSchema.StatusValue, entity.StatusValue);
			Sql.Write(row, TimeOffRequestSchema.Date, entity.Date);
			Sql.Write(row, TimeOffRequestSchema.StartTime, entity.StartTime);
			Sql.Write(row, TimeOffRequestSchema.TimeOffReasonID, entity.TimeOffReason.ID);
			Sql.Write(row, TimeOffRequestSchema.Duration, entity.Duration);
			Sql.Write(row, TimeOffRequestSchema.Notes, entity.Notes);
			batchDataTable.Rows.Add(row);
			// Accepting changes makes the row Unchanged first: SetAdded and SetModified work only
			// on Unchanged rows, and Delete on an Added row would remove it outright instead of
			// marking it Deleted.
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
	}
}
