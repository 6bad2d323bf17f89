using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.EmployeeInfo;
using ToDoSchema = TORSATRA.SnapSchedulePremium.SDK.Schema.ToDo;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.BusinessInfo
{
	internal class ToDoPersistence : BaseEntityPersistence
	{
		#region - Singleton Implementation -

		private Dictionary<int, ToDo> dictionary;

		/// <summary>
		/// ThreadStatic gives each thread its own instance, and therefore its own cache; a thread
		/// that has not touched Instance starts with null.
		/// </summary>
		[ThreadStatic]
		private static ToDoPersistence instance;
		public static ToDoPersistence Instance
		{
			get
			{
				// Created lazily on first access from the current thread.
				if (instance == null)
				{
					instance = new ToDoPersistence();
				}
				return instance;
			}
		}
		/// <summary>
		/// Drops only the calling thread's instance, so its next Instance access builds a new one
		/// with an empty cache.
		/// </summary>
		public static void KillInstance()
		{
			if (instance != null)
			{
				instance = null;
			}
		}
		/// <summary>
		/// Being public, the constructor also allows instances outside the per-thread singleton,
		/// each with its own cache.
		/// </summary>
		public ToDoPersistence(){ }

		#endregion
		#region - Private Properties -

		/// <summary>
		/// Returns true, so Read and ReadAll take the GetDictionary branch.
		/// </summary>
		private bool UseDictionary
		{
			get { return true; }
		}

		#endregion
		#region - Dictionary Methods -

		private Dictionary<int, ToDo> GetDictionary(ConnectionWrapper connection)
		{
			if (!this.UseDictionary)
			{
				ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
			}

			// Loads the whole table (no ID or parent filter) when the staleness check fires or on
			// first use; otherwise the existing dictionary is reused as is.
			if (this.CheckIfDictionaryNeedsRefreshing(ToDoSchema.LastUpdated) || dictionary == null)
			{
				dictionary = this.ReadDictionary(connection);
			}
			return dictionary;
		}

		// Id = 0, ParentIDFieldName = Empty, ParentIDListString = Empty
		private Dictionary<int, ToDo> ReadDictionary(ConnectionWrapper connection)
		{
			return this.ReadDictionary(connection, 0, String.Empty, String.Empty);
		}
		// ParentIDFieldName = Empty, ParentIDListString = Empty
		private Dictionary<int, ToDo> ReadDictionary(ConnectionWrapper connection, int id)
		{
			return this.ReadDictionary(connection, id, String.Empty, String.Empty);
		}
		// Id = 0, ParentIDListString = Empty
		private Dictionary<int, ToDo> ReadDictionary(ConnectionWrapper connection, string parentIDFieldName, List<int> parentIDList)
		{
			// Joins the IDs with ", ", e.g. the list 3, 7, 12 becomes "3, 7, 12" via
			// Formatter.FormatInteger.
			string parentIDListString = String.Empty;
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

		private Dictionary<int, ToDo> ReadDictionary
		( ConnectionWrapper connection
		, int id
		, string parentIDFieldName
		, string parentIDListString
		)
		{
			// A non-zero id takes precedence over the parent filter; with neither, every row is
			// selected.
			string selectCommand = String.Empty;
			selectCommand += "SELECT * FROM [ToDo] ";
			if (id != 0)
			{
				selectCommand += "WHERE [ToDo].ID = @id ";
			}
			else if ( parentIDFieldName.Length > 0 )
			{
				// The field name and ID list are placed into the command text as given; only the
				// id case uses a bound parameter.
				selectCommand += String.Format("WHERE [ToDo].{0} IN ({1}) ", parentIDFieldName, parentIDListString );
			}

			CommandWrapper myCommand = Sql.CreateCommand(selectCommand, connection);
			if (id != 0)
			{
				myCommand.AddParameter("@id", System.Data.SqlDbType.Int).Value = id;
			}
			DataSet ds = Sql.ExecuteDataSet(myCommand);
			Dictionary<int, ToDo> dictionary = new Dictionary<int, ToDo>();
			// Only the first table of the result set is mapped.
			this.PopulateDictionary(dictionary, connection, Sql.GetTable(ds, 0));
			return dictionary;
		}

		internal void PopulateDictionary(Dictionary<int, ToDo> dictionary, ConnectionWrapper connection, DataTable table)
		{
			if (table != null)
			{
				foreach (DataRow row in table.Rows)
				{
					ToDo entity = new ToDo();
					entity.ID = Sql.ReadInt(row, ToDoSchema.ID);
					entity.ToDoType = TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base.DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, ToDoSchema.ToDoType_DefID));
					entity.ToDoStatus = TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base.DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, ToDoSchema.ToDoStatus_DefID));
					entity.Employee = new Employee(Sql.ReadInt(row, ToDoSchema.EmployeeID));
					entity.Description = Sql.ReadString(row, ToDoSchema.Description);
					entity.Notes = Sql.ReadString(row, ToDoSchema.Notes);
					entity.DateDue = Sql.ReadDateTime(row, ToDoSchema.DateDue);
					entity.IsActive = Sql.ReadBoolean(row, ToDoSchema.IsActive);
					entity.DateCompleted = Sql.ReadDateTime(row, ToDoSchema.DateCompleted);
					entity.DateCreated = Sql.ReadDateTime(row, ToDoSchema.DateCreated);
					entity.LastUpdated = Sql.ReadDateTime(row, ToDoSchema.LastUpdated);
					entity.DBRowVersion = Sql.ReadBinary(row, ToDoSchema.DBRowVersion);
					// Cleared after all assignments so a freshly loaded entity starts clean.
					entity.IsDirty = false;
					if (!dictionary.ContainsKey(entity.ID))
					{
						dictionary.Add(entity.ID, entity);
					}
				}
			}
		}

		#endregion
		#region - Public Methods - 

		internal ToDo Read(ConnectionWrapper connection, int id)
		{
			ToDo entity = new ToDo();
			if (id != 0)
			{
				if (this.UseDictionary)
				{
					Dictionary<int, ToDo> dictionary = this.GetDictionary(connection);
					if (dictionary.ContainsKey(id))
					{
						// A clone is returned so callers' edits do not touch the cached copy; type
						// and status are then re-resolved by their IDs instead of reusing the
						// cached entry's objects.
						entity = dictionary[id].Clone();
						entity.ToDoType = DefinitionPersistence.Instance.Read(connection, entity.ToDoType.ID);
						entity.ToDoStatus = DefinitionPersistence.Instance.Read(connection, entity.ToDoStatus.ID);
						entity.IsDirty = false;
					}
				}
				else
				{
					Dictionary<int, ToDo> dictionary = this.ReadDictionary(connection, id);
					if (dictionary.ContainsKey(id))
					{
						entity = dictionary[id];
					}
				}
			}
			return entity;
		}

		/// <summary>
		/// Every cached entity is cloned and its definitions re-resolved, as in Read; order follows
		/// the dictionary's enumeration.
		/// </summary>
		internal List<ToDo> ReadAll(ConnectionWrapper connection)
		{
			List<ToDo> entities = new List<ToDo>();
			if (this.UseDictionary)
			{
				Dictionary<int, ToDo> dictionary = this.GetDictionary(connection);
				foreach (ToDo entityToClone in dictionary.Values)
				{
					ToDo entity = entityToClone.Clone();
					entity.ToDoType = DefinitionPersistence.Instance.Read(connection, entity.ToDoType.ID);
					entity.ToDoStatus = DefinitionPersistence.Instance.Read(connection, entity.ToDoStatus.ID);
					entity.IsDirty = false;
					entities.Add(entity);
				}
			}
			else
			{
				Dictionary<int, ToDo> dictionary = this.ReadDictionary(connection);
				entities.AddRange(dictionary.Values);
			}
			return entities;
		}

		/// <summary>
		/// Same field mapping as PopulateDictionary, but fills an entity the caller supplies; row
		/// must not be null.
		/// </summary>
		internal void Populate(ToDo entity, ConnectionWrapper connection, DataRow row)
		{
			ArgumentValidation.CheckNull(row, "row");
			entity.ID = Sql.ReadInt(row, ToDoSchema.ID);
			entity.ToDoType = TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base.DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, ToDoSchema.ToDoType_DefID));
			entity.ToDoStatus = TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base.DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, ToDoSchema.ToDoStatus_DefID));
			entity.Employee = new Employee(Sql.ReadInt(row, ToDoSchema.EmployeeID));
			entity.Description = Sql.ReadString(row, ToDoSchema.Description);
			entity.Notes = Sql.ReadString(row, ToDoSchema.Notes);
			entity.DateDue = Sql.ReadDateTime(row, ToDoSchema.DateDue);
			entity.IsActive = Sql.ReadBoolean(row, ToDoSchema.IsActive);
			entity.DateCompleted = Sql.ReadDateTime(row, ToDoSchema.DateCompleted);
			entity.DateCreated = Sql.ReadDateTime(row, ToDoSchema.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(row, ToDoSchema.LastUpdated);
			entity.DBRowVersion = Sql.ReadBinary(row, ToDoSchema.DBRowVersion);
			entity.IsDirty = false;
		}

		internal void PopulateNoChildren(ToDo entity, DataRow row)
		{
			ArgumentValidation.CheckNull(row, "row");
			entity.ID = Sql.ReadInt(row, ToDoSchema.ID);
			entity.Description = Sql.ReadString(row, ToDoSchema.Description);
			entity.Notes = Sql.ReadString(row, ToDoSchema.Notes);
			entity.DateDue = Sql.ReadDateTime(row, ToDoSchema.DateDue);
			entity.IsActive = Sql.ReadBoolean(row, ToDoSchema.IsActive);
			entity.DateCompleted = Sql.ReadDateTime(row, ToDoSchema.DateCompleted);
			entity.DateCreated = Sql.ReadDateTime(row, ToDoSchema.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(row, ToDoSchema.LastUpdated);
			entity.DBRowVersion = Sql.ReadBinary(row, ToDoSchema.DBRowVersion);
			entity.IsDirty = false;
		}

		/// <summary>
		/// A single-item list is below the 50-entity threshold, so Save always goes through the
		/// adapter path, never BulkInsert.
		/// </summary>
		internal bool Save(ConnectionWrapper connection, ToDo entity)
		{
			List<ToDo> entities = new List<ToDo>();
			entities.Add(entity);
			return this.BulkSave(connection, entities);
		}

		#endregion
		#region - Batch Methods -

		internal bool BulkSave(ConnectionWrapper connection, List<ToDo> entities)
		{
			bool result = true;

			if (result)
			{
				// Large all-new batches go to SqlBulkCopy; anything else is written row by row
				// through the adapter.
				if ( this.IsBulkInsertable(entities) )
				{
					result &= BulkInsert(connection, entities);
				}
				else
				{
					Dictionary<int, ToDo> updateDictionary = new Dictionary<int, ToDo>();
					List<int> deleteList = new List<int>();
					DataTable batchDataTable = this.CreateBatchDataTable();
					foreach (ToDo entity in entities)
					{
						// Selects work: new and not deleted means insert; existing and marked for
						// deletion means delete; existing, not deleted and dirty means update. New
						// entities marked for deletion and clean existing ones are skipped.
						if ( (entity.ID == 0 && !entity.MarkedForDeletion) ||
							(entity.ID != 0 && (entity.MarkedForDeletion || (!entity.MarkedForDeletion && entity.IsDirty))))
						{
							// A later entity whose ID is already queued for deletion is skipped,
							// so one ID is not both deleted and updated in the same batch.
							if (!deleteList.Contains(entity.ID))
							{
								int rowIndex = this.AddBatchDataTableRow(batchDataTable, entity);
								// Maps the batch row's RowIndex back to its entity so results can
								// be copied onto the right object after the adapter runs.
								updateDictionary.Add(rowIndex, entity);
								if (entity.MarkedForDeletion)
								{
									deleteList.Add(entity.ID);
								}
							}
						}
					}

					// With nothing to write, result stays true and no logs are written.
					if ( updateDictionary.Count > 0 )
					{
						AdapterWrapper adapter = Sql.CreateAdapter(batchDataTable);
						adapter.SetInsertCommand(this.GenerateBatchInsertCommand(connection));
						adapter.SetUpdateCommand(this.GenerateBatchUpdateCommand(connection));
						adapter.SetDeleteCommand(this.GenerateBatchDeleteCommand(connection));
						// The adapter picks the insert, update or delete command per row from the
						// row state set in AddBatchDataTableRow.
						result &= Sql.ExecuteAdapter(adapter);

						if (result)
						{
							if (this.RecordActivity)
							{
								this.StartActivityLog();
							}

							// Rows without errors are matched back to entities; for inserts the
							// row's ID now holds the value returned through the insert command's
							// output parameter.
							foreach (DataRow row in batchDataTable.Rows)
							{
								if (!row.HasErrors)
								{
									// The stored RowIndex is used rather than the row's position
									// in Rows, so the mapping holds even if rows are removed.
									int rowIndex = Sql.ReadInt(row, BatchTableSchema.RowIndex);
									if (updateDictionary.ContainsKey(rowIndex))
									{
										if (this.RecordActivity)
										{
											// Logged with the entity's old ID (0 for inserts) and
											// the ID now in the row.
											this.AddActivityLogEntry(updateDictionary[rowIndex], "ToDo", updateDictionary[rowIndex].ID, Sql.ReadInt(row, ToDoSchema.ID));
										}

										// The transaction actually happened, so update the properties
										updateDictionary[rowIndex].ID = Sql.ReadInt(row, ToDoSchema.ID);
										updateDictionary[rowIndex].IsDirty = false;
									}
									else
									{
										// Reached only if a row carries a RowIndex that was never
										// registered in updateDictionary.
										ArgumentValidation.Fail("The dictionary [updateDictionary] does not contain a key for rowIndex [{0}].", rowIndex);
									}
								}
								else if (row.RowState == DataRowState.Deleted)
								{
									// Remove deleted items from the deleteList so they can be logged for the database update log
									int id = Sql.ReadInt(row, ToDoSchema.ID, DataRowVersion.Original);
									// A row still in Deleted state with errors was not deleted, so
									// its ID is taken out of deleteList; only deletions that went
									// through reach CreateDeletedDatabaseUpdatedLogRecords.
									if (deleteList.Contains(id))
									{
										deleteList.Remove(id);
									}
								}
							}

							// After all the changes are done save the activity log
							if (this.RecordActivity)
							{
								// Every input entity marked for deletion is logged with its own ID
								// as both old and new value.
								foreach (ToDo entity in entities)
								{
									if (entity.MarkedForDeletion)
									{
										this.AddActivityLogEntry(entity, "ToDo", entity.ID, entity.ID);
									}
								}
								result &= this.SaveActivityLog(connection);
							}


							result &= this.CreateDeletedDatabaseUpdatedLogRecords(connection, "ToDo", deleteList);

							// reset the dictionary's lastRefreshed in case the item we were just working on was changed earlier than
							// that last read of the database.  We don't want to have to wait for that mistake to be corrected next
							// time someone does a read.
							if(this.UseDictionary){
								this.ResetDictionaryLastRefreshed();
							}
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Inserts all entities in one SqlBulkCopy pass, then derives their IDs from the table's
		/// maximum ID before and after.
		/// </summary>
		private bool BulkInsert(ConnectionWrapper connection, List<ToDo> entities)
		{
			bool result = true;

			// Before doing the bulk insert, find out the current max ID
			int id = this.GetMaxID(connection, "ToDo");

			if (result)
			{
				// Every entity here is new and not deleted, so each row is added in Added state.
				DataTable batchDataTable = this.CreateBatchDataTable();
				foreach (ToDo entity in entities)
				{
					this.AddBatchDataTableRow(batchDataTable, entity);
				}
				// BulkInsert doesn't like me having the RowIndex because it isn't a column in the database
				batchDataTable.Columns.Remove("RowIndex");

				// Runs on the same connection and inside the transaction returned by
				// TransactionWrapper, so it commits or rolls back with the surrounding work.
				using (SqlBulkCopy bulkcopy = new SqlBulkCopy(connection.Connection, SqlBulkCopyOptions.Default, TransactionWrapper.GetTransaction()))
				{
					// BulkCopyTimeout is in seconds.
					bulkcopy.BulkCopyTimeout = 180;
					bulkcopy.DestinationTableName = "ToDo";

					// Had to bother making these individually map to handle a nullable bit; we were getting operand type clash
					bulkcopy.ColumnMappings.Add(ToDoSchema.ID.Name, ToDoSchema.ID.Name);
					// Columns are mapped by name; without KeepIdentity in the options the server
					// assigns identity values and the 0 in each source ID is not kept. LastUpdated
					// and DateCreated are not in the batch table and are not mapped.
					bulkcopy.ColumnMappings.Add(ToDoSchema.ToDoType_DefID.Name, ToDoSchema.ToDoType_DefID.Name);
					bulkcopy.ColumnMappings.Add(ToDoSchema.ToDoStatus_DefID.Name, ToDoSchema.ToDoStatus_DefID.Name);
					bulkcopy.ColumnMappings.Add(ToDoSchema.EmployeeID.Name, ToDoSchema.EmployeeID.Name);
					bulkcopy.ColumnMappings.Add(ToDoSchema.Description.Name, ToDoSchema.Description.Name);
					bulkcopy.ColumnMappings.Add(ToDoSchema.Notes.Name, ToDoSchema.Notes.Name);
					bulkcopy.ColumnMappings.Add(ToDoSchema.DateDue.Name, ToDoSchema.DateDue.Name);
					bulkcopy.ColumnMappings.Add(ToDoSchema.IsActive.Name, ToDoSchema.IsActive.Name);
					bulkcopy.ColumnMappings.Add(ToDoSchema.DateCompleted.Name, ToDoSchema.DateCompleted.Name);

					bulkcopy.WriteToServer(batchDataTable);
					bulkcopy.Close();
				}

				// Verify the expected number of records got inserted
				int newId = this.GetMaxID(connection, "ToDo");
				// Example: a maximum ID of 120 before and 60 entities expects 180 afterwards; any
				// other value sets result to false and the entities are left untouched.
				result = (newId == id + entities.Count);
			}
			
			if(result)
			{
				// after doing a bulk insert, the insert is done, so reset the entities properties so the entities
				// need to save themself will be set correctly. 
				if (this.RecordActivity)
				{
					this.StartActivityLog();
				}
				for(int i = 0; i < entities.Count; i++)
				{
					// IDs are handed out in list order after the previous maximum: with 120
					// before, entity 0 gets 121 and entity 59 gets 180.
					int correctId = id + i + 1;
					if (this.RecordActivity)
					{
						this.AddActivityLogEntry(entities[i], "ToDo", entities[i].ID, correctId);
					}
					entities[i].ID = correctId;
					entities[i].IsDirty = false;
				}
				if (this.RecordActivity)
				{
					result &= this.SaveActivityLog(connection);
				}
			}

			// Runs whether or not the insert succeeded.
			if (this.UseDictionary)
			{
				this.ResetDictionaryLastRefreshed();
			}
			
			return result;
		}

		/// <summary>
		/// Example: 49 new entities return false; 50 new ones return true; any entity with an ID or
		/// marked for deletion returns false regardless of count.
		/// </summary>
		private bool IsBulkInsertable(List<ToDo> entities)
		{
			// For some reason the performance of BulkInsert drops dramatically with a small
			// number of records, so only use it with a larger number of items to insert
			if (entities.Count < 50)
			{
				return false;
			}

			// All entities have to be new to use BulkInsert
			foreach (ToDo entity in entities)
			{
				if (entity.ID != 0 || entity.MarkedForDeletion)
				{
					return false;
				}
			}

			// if all the entities are new and there are enough of them, use BulkInsert
			return true;
		}

		/// <summary>
		/// Returns true, so activity logging runs on every successful save.
		/// </summary>
		private bool RecordActivity
		{
			get { return true; }
		}

		/// <summary>
		/// LastUpdated is set from the server clock; UpdatedRowSource.None means nothing is copied
		/// back into the batch row.
		/// </summary>
		private CommandWrapper GenerateBatchUpdateCommand(ConnectionWrapper connection)
		{
			string sqlCommand = "UPDATE [ToDo] SET "
+ "   ToDoType_DefID = @toDoType_DefID, " 
+ "   ToDoStatus_DefID = @toDoStatus_DefID, " 
+ "   EmployeeID = @employeeID, " 
+ "   Description = @description, " 
+ "   Notes = @notes, " 
+ "   DateDue = @dateDue, " 
+ "   IsActive = @isActive, " 
+ "   DateCompleted = @dateCompleted, " 
+ "   LastUpdated = getdate() " 
+ "WHERE ID = @id";
			// Each parameter is bound to its batch-table column so the adapter fills it per row.
			CommandWrapper command = Sql.CreateCommand(sqlCommand, connection);
			Sql.SetParameterSourceColumn(command, "@toDoType_DefID", ToDoSchema.ToDoType_DefID);
			Sql.SetParameterSourceColumn(command, "@toDoStatus_DefID", ToDoSchema.ToDoStatus_DefID);
			Sql.SetParameterSourceColumn(command, "@employeeID", ToDoSchema.EmployeeID);
			Sql.SetParameterSourceColumn(command, "@description", ToDoSchema.Description);
			Sql.SetParameterSourceColumn(command, "@notes", ToDoSchema.Notes);
			Sql.SetParameterSourceColumn(command, "@dateDue", ToDoSchema.DateDue);
			Sql.SetParameterSourceColumn(command, "@isActive", ToDoSchema.IsActive);
			Sql.SetParameterSourceColumn(command, "@dateCompleted", ToDoSchema.DateCompleted);
			Sql.SetParameterSourceColumn(command, "@id", ToDoSchema.ID);
			command.Command.UpdatedRowSource = UpdateRowSource.None;
			return command;
		}

		private CommandWrapper GenerateBatchInsertCommand(ConnectionWrapper connection)
		{
			string sqlCommand = "INSERT INTO [ToDo] ("
+ "   ToDoType_DefID, " 
+ "   ToDoStatus_DefID, " 
+ "   EmployeeID, " 
+ "   Description, " 
+ "   Notes, " 
+ "   DateDue, " 
+ "   IsActive, " 
+ "   DateCompleted, " 
+ "   LastUpdated, " 
+ "   DateCreated) VALUES\t" 
+ "( " 
+ "   @toDoType_DefID, " 
+ "   @toDoStatus_DefID, " 
+ "   @employeeID, " 
+ "   @description, " 
+ "   @notes, " 
+ "   @dateDue, " 
+ "   @isActive, " 
+ "   @dateCompleted, " 
+ "   getdate(), " 
+ "   getdate()) " 
+ "SET @id = SCOPE_IDENTITY() ";
			// DateCreated and LastUpdated both come from the server clock at insert time.
			CommandWrapper command = Sql.CreateCommand(sqlCommand, connection);
			Sql.SetParameterSourceColumn(command, "@toDoType_DefID", ToDoSchema.ToDoType_DefID);
			Sql.SetParameterSourceColumn(command, "@toDoStatus_DefID", ToDoSchema.ToDoStatus_DefID);
			Sql.SetParameterSourceColumn(command, "@employeeID", ToDoSchema.EmployeeID);
			Sql.SetParameterSourceColumn(command, "@description", ToDoSchema.Description);
			Sql.SetParameterSourceColumn(command, "@notes", ToDoSchema.Notes);
			Sql.SetParameterSourceColumn(command, "@dateDue", ToDoSchema.DateDue);
			Sql.SetParameterSourceColumn(command, "@isActive", ToDoSchema.IsActive);
			Sql.SetParameterSourceColumn(command, "@dateCompleted", ToDoSchema.DateCompleted);
			Sql.SetParameterSourceColumn(command, "@id", ToDoSchema.ID, ParameterDirection.Output);
			// OutputParameters makes the adapter copy the SCOPE_IDENTITY value from @id into the
			// row's ID column, which BulkSave then reads onto the entity.
			command.Command.UpdatedRowSource = UpdateRowSource.OutputParameters;
			return command;
		}

		private CommandWrapper GenerateBatchDeleteCommand(ConnectionWrapper connection)
		{
			// Deletes by ID only.
			string sqlCommand = "DELETE FROM [ToDo] " 
+ "WHERE ID = @id ";
			CommandWrapper command = Sql.CreateCommand(sqlCommand, connection);
			Sql.SetParameterSourceColumn(command, "@id", ToDoSchema.ID);
			command.Command.UpdatedRowSource = UpdateRowSource.None;
			return command;
		}

		private DataTable CreateBatchDataTable()
		{
			// RowIndex is an extra column that is not in the database; BulkInsert removes it
			// before copying.
			DataTable dataTable = new DataTable();
			Sql.AddColumn(dataTable, BatchTableSchema.RowIndex);
			Sql.AddColumn(dataTable, ToDoSchema.ID);
			Sql.AddColumn(dataTable, ToDoSchema.ToDoType_DefID);
			Sql.AddColumn(dataTable, ToDoSchema.ToDoStatus_DefID);
			Sql.AddColumn(dataTable, ToDoSchema.EmployeeID);
			Sql.AddColumn(dataTable, ToDoSchema.Description);
			Sql.AddColumn(dataTable, ToDoSchema.Notes);
			Sql.AddColumn(dataTable, ToDoSchema.DateDue);
			Sql.AddColumn(dataTable, ToDoSchema.IsActive);
			Sql.AddColumn(dataTable, ToDoSchema.DateCompleted);
			return dataTable;
		}

		private int AddBatchDataTableRow(DataTable batchDataTable, ToDo entity)
		{
			// The index is the row count before adding, so rows are numbered 0, 1, 2 in insertion
			// order.
			int rowIndex = batchDataTable.Rows.Count;
			DataRow newRow = batchDataTable.NewRow();
			Sql.Write(newRow, BatchTableSchema.RowIndex, rowIndex);
				Sql.Write(newRow, ToDoSchema.ID, entity.ID);
				Sql.Write(newRow, ToDoSchema.ToDoType_DefID, entity.ToDoType.ID);
				Sql.Write(newRow, ToDoSchema.ToDoStatus_DefID, entity.ToDoStatus.ID);
				Sql.Write(newRow, ToDoSchema.EmployeeID, entity.Employee.ID);
				Sql.Write(newRow, ToDoSchema.Description, entity.Description);
				Sql.Write(newRow, ToDoSchema.Notes, entity.Notes);
				Sql.Write(newRow, ToDoSchema.DateDue, entity.DateDue);
				Sql.Write(newRow, ToDoSchema.IsActive, entity.IsActive);
				Sql.Write(newRow, ToDoSchema.DateCompleted, entity.DateCompleted);
			batchDataTable.Rows.Add(newRow);
			// AcceptChanges puts the row in Unchanged state, which SetAdded and SetModified
			// require and which makes Delete leave the row in Deleted state instead of removing an
			// Added row from the table.
			newRow.AcceptChanges();
			if (entity.MarkedForDeletion)
			{
				// Kept in the table as Deleted so the adapter issues the delete command for it.
				newRow.Delete();
			}
			else if (entity.ID == 0)
			{
				newRow.SetAdded();
			}
			else
			{
				// Existing, non-deleted entities are sent as updates.
				newRow.SetModified();
			}
			return rowIndex;
		}

		#endregion

	}
}
