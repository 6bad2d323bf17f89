/*
 * Loads and saves AvailabilitySchedule rows for the SDK, keeping a per-thread cache of the whole
 * table that reads are served from as clones. Reads go through GetDictionary, which reloads the
 * table via ReadDictionary and PopulateDictionary when the base-class refresh check fires or
 * nothing is cached yet. Writes go through BulkSave: large batches of new rows are sent with
 * SqlBulkCopy, and everything else is staged in a DataTable whose row states drive adapter insert,
 * update and delete commands. After the adapter succeeds, or after a bulk insert, the cache's
 * refresh time is reset.
 */
using System;
using System.Collections.Generic;
using System.Data;

using TORSATRA;
using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;

using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedulePremium.SDK.Schema;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.EmployeeInfo
{
	/// <summary>
	/// Persistence for one table, reached through the per-thread Instance property and sharing
	/// refresh, activity-log and deleted-record helpers with BaseEntityPersistence.
	/// </summary>
	internal class AvailabilitySchedulePersistence : BaseEntityPersistence
	{
		/// <summary>
		/// Cache of every AvailabilitySchedule keyed by ID; null until GetDictionary first loads
		/// it, and replaced as a whole on each reload.
		/// </summary>
		private Dictionary<int, AvailabilitySchedule> dictionary;

		/// <summary>
		/// ThreadStatic gives each thread its own instance and therefore its own cache; the lazy
		/// check below is per thread.
		/// </summary>
		[ThreadStatic]
		private static AvailabilitySchedulePersistence instance;
		public static AvailabilitySchedulePersistence Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new AvailabilitySchedulePersistence();
				}
				return instance;
			}
		}

		/// <summary>
		/// Clears only the calling thread's instance; the next Instance call on that thread builds
		/// a new one with an empty cache.
		/// </summary>
		public static void KillInstance()
		{
			if (instance != null)
			{
				instance = null;
			}
		}
		/// <summary>
		/// Fixed at true, so every read and ReadAll path is served from the cache and
		/// GetDictionary's guard never fails.
		/// </summary>
		private bool UseDictionary
		{
			get
			{
				return true;
			}
		}

		private Dictionary<int, AvailabilitySchedule> GetDictionary(ConnectionWrapper connection)
		{
			if (UseDictionary == false) ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");

			// Reloads the entire table when CheckIfDictionaryNeedsRefreshing, given the
			// LastUpdated column, returns true, or on first use.
			if (CheckIfDictionaryNeedsRefreshing(Schema.AvailabilitySchedule.LastUpdated) || dictionary == null)
			{
				dictionary = ReadDictionary(connection);
			}
			return dictionary;
		}

		/// <summary>
		/// Id 0 and empty filter strings make the query select the whole table.
		/// </summary>
		private Dictionary<int, AvailabilitySchedule> ReadDictionary(ConnectionWrapper connection)
		{
			return ReadDictionary(connection, 0, string.Empty, string.Empty);
		}

		private Dictionary<int, AvailabilitySchedule> ReadDictionary(ConnectionWrapper connection, int id)
		{
			return ReadDictionary(connection, id, string.Empty, string.Empty);
		}

		/// <summary>
		/// Joins the IDs into a comma-separated list, e.g. [4, 7] becomes "4, 7", giving WHERE
		/// [AvailabilitySchedule].EmployeeID IN (4, 7) when the field is EmployeeID.
		/// </summary>
		private Dictionary<int, AvailabilitySchedule> ReadDictionary(ConnectionWrapper connection, string parentIDFieldName, List<int> parentIDList)
		{
			string commaSeperatedParentIDList = string.Empty;
			foreach (int id in parentIDList)
			{
				if (commaSeperatedParentIDList.Length > 0)
				{
					commaSeperatedParentIDList += ", ";
				}
				commaSeperatedParentIDList += Formatter.FormatInteger(id);
			}
			return ReadDictionary(connection, 0, parentIDFieldName, commaSeperatedParentIDList);
		}
		
		/// <summary>
		/// Builds one SELECT: a non-zero id wins and filters by ID alone; otherwise a non-empty
		/// field name adds the IN filter; otherwise all rows are read.
		/// </summary>
		private Dictionary<int, AvailabilitySchedule> ReadDictionary(ConnectionWrapper connection, int id, string parentIDFieldName, string parentIDListString)
		{
			string sql = string.Empty;

			sql += "SELECT * ";
			sql += "FROM [AvailabilitySchedule] ";
			if (id != 0)
			{
				sql += "WHERE ";
				sql += "[AvailabilitySchedule].ID = @id ";
			}
			else if (parentIDFieldName.Length > 0)
			{
				sql += string.Format("WHERE [AvailabilitySchedule].{0} IN ({1}) ", parentIDFieldName, parentIDListString);
			}

			CommandWrapper command = Sql.CreateCommand(sql, connection);
			// The id is bound as a parameter, while the IN list above is spliced into the SQL
			// text.
			if (id != 0)
			{
				command.AddParameter("@id", System.Data.SqlDbType.Int).Value = id;
			}

			DataSet dataSet = Sql.ExecuteDataSet(command);
			Dictionary<int, AvailabilitySchedule> dictionary = new Dictionary<int, AvailabilitySchedule>();
			PopulateDictionary(dictionary, connection, Sql.GetTable(dataSet, 0));
			return dictionary;
		}

		/// <summary>
		/// Maps each row to a fresh entity marked clean; a null table leaves the dictionary
		/// unchanged.
		/// </summary>
		internal void PopulateDictionary(Dictionary<int, AvailabilitySchedule> dictionary, ConnectionWrapper connection, System.Data.DataTable table)
		{
			if (table != null)
			{
				foreach (System.Data.DataRow row in table.Rows)
				{
					AvailabilitySchedule entity = new AvailabilitySchedule();
					entity.ID = Sql.ReadInt(row, Schema.AvailabilitySchedule.ID);
					entity.EmployeeID = Sql.ReadInt(row, Schema.AvailabilitySchedule.EmployeeID);
					entity.ExceptionDate = Sql.ReadDateTime(row, Schema.AvailabilitySchedule.ExceptionDate);
					entity.DayValue = Sql.ReadInt(row, Schema.AvailabilitySchedule.DayValue);
					entity.StartTime = Sql.ReadTime(row, Schema.AvailabilitySchedule.StartTime);
					entity.EndTime = Sql.ReadTime(row, Schema.AvailabilitySchedule.EndTime);
					entity.DateCreated = Sql.ReadDateTime(row, Schema.AvailabilitySchedule.DateCreated);
					entity.LastUpdated = Sql.ReadDateTime(row, Schema.AvailabilitySchedule.LastUpdated);
					
					entity.DBRowVersion = Sql.ReadBinary(row, Schema.AvailabilitySchedule.DBRowVersion);

					entity.IsDirty = false;
					
					// If two rows share an ID, the first one read is kept and later ones are
					// ignored.
					if (!dictionary.ContainsKey(entity.ID))
					{
						dictionary.Add(entity.ID, entity);
					}
				}
			}
		}
		
		/// <summary>
		/// Never returns null: an id of 0 or an ID not in the cache yields a new, empty
		/// AvailabilitySchedule.
		/// </summary>
		internal AvailabilitySchedule Read(ConnectionWrapper connection, int id)
		{
			AvailabilitySchedule entity = new AvailabilitySchedule();
			if (id != 0)
			{
				if (UseDictionary)
				{
					Dictionary<int, AvailabilitySchedule> lookupDictionary = GetDictionary(connection);
					if (lookupDictionary.ContainsKey(id))
					{
						// Hands back the result of Clone rather than the cached object, marked
						// clean, so edits by the caller are made on that result.
						entity = lookupDictionary[id].Clone();
						entity.IsDirty = false;
					}
				}
				else
				{
					Dictionary<int, AvailabilitySchedule> lookupDictionary = ReadDictionary(connection, id);
					if (lookupDictionary.ContainsKey(id))
					{
						entity = lookupDictionary[id];
					}
				}
			}
			return entity;
		}
		
		/// <summary>
		/// Returns clones of every cached entity, each marked clean, in the dictionary's
		/// enumeration order.
		/// </summary>
		internal List<AvailabilitySchedule> ReadAll(ConnectionWrapper connection)
		{
			List<AvailabilitySchedule> list = new List<AvailabilitySchedule>();
			
			if (UseDictionary)
			{
				Dictionary<int, AvailabilitySchedule> lookupDictionary = GetDictionary(connection);
				foreach (AvailabilitySchedule entity in lookupDictionary.Values)
				{
					AvailabilitySchedule clone = entity.Clone();
					clone.IsDirty = false;
					list.Add(clone);
				}
			}
			else
			{
				Dictionary<int, AvailabilitySchedule> lookupDictionary = ReadDictionary(connection);
				list.AddRange(lookupDictionary.Values);
			}
			
			return list;
		}

		internal List<AvailabilitySchedule> ReadAll(ConnectionWrapper connection, List<Employee> parents)
		{
			List<AvailabilitySchedule> list = new List<AvailabilitySchedule>();
			// An empty parent list returns an empty list without touching the cache or the
			// database.
			if (parents.Count > 0)
			{
				List<int> parentIDs = new List<int>();
				foreach (Employee employee in parents)
				{
					parentIDs.Add(employee.ID);
				}
				
				if (UseDictionary)
				{
					Dictionary<int, AvailabilitySchedule> lookupDictionary = GetDictionary(connection);
					foreach (AvailabilitySchedule entity in lookupDictionary.Values)
					{
						// Filters the cached rows by EmployeeID; an employee ID listed twice still
						// matches each row once.
						if (parentIDs.Contains(entity.EmployeeID))
						{
							AvailabilitySchedule clone = entity.Clone();
							clone.IsDirty = false;
							list.Add(clone);
						}
					}
				}
				else
				{
					Dictionary<int, AvailabilitySchedule> lookupDictionary = ReadDictionary(connection, "EmployeeID", parentIDs);
					list.AddRange(lookupDictionary.Values);
				}
			}
			return list;
		}

		/// <summary>
		/// Same column mapping as PopulateDictionary but fills an existing entity; the row is
		/// passed to ArgumentValidation.CheckNull first.
		/// </summary>
		internal void Populate(AvailabilitySchedule entity, ConnectionWrapper connection, System.Data.DataRow row)
		{
			ArgumentValidation.CheckNull(row, "row");
			
			entity.ID = Sql.ReadInt(row, Schema.AvailabilitySchedule.ID);
			entity.EmployeeID = Sql.ReadInt(row, Schema.AvailabilitySchedule.EmployeeID);
			entity.ExceptionDate = Sql.ReadDateTime(row, Schema.AvailabilitySchedule.ExceptionDate);
			entity.DayValue = Sql.ReadInt(row, Schema.AvailabilitySchedule.DayValue);
			entity.StartTime = Sql.ReadTime(row, Schema.AvailabilitySchedule.StartTime);
			entity.EndTime = Sql.ReadTime(row, Schema.AvailabilitySchedule.EndTime);
			entity.DateCreated = Sql.ReadDateTime(row, Schema.AvailabilitySchedule.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(row, Schema.AvailabilitySchedule.LastUpdated);
			
			entity.DBRowVersion = Sql.ReadBinary(row, Schema.AvailabilitySchedule.DBRowVersion);
			
			entity.IsDirty = false;
		}

		/// <summary>
		/// A one-item list never reaches the 50-entity bulk threshold, so single saves always go
		/// through the adapter path.
		/// </summary>
		internal bool Save(ConnectionWrapper connection, AvailabilitySchedule entity)
		{
			List<AvailabilitySchedule> list = new List<AvailabilitySchedule>();
			list.Add(entity);
			return BulkSave(connection, list);
		}
		
		internal bool BulkSave(ConnectionWrapper connection, List<AvailabilitySchedule> entities)
		{
			bool success = true;
			if (success)
			{
				// Bulk copy is chosen only for batches IsBulkInsertable accepts; all other mixes
				// use the batch DataTable.
				if (IsBulkInsertable(entities))
				{
					success &= BulkInsert(connection, entities);
				}
				else
				{
					Dictionary<int, AvailabilitySchedule> updateDictionary = new Dictionary<int, AvailabilitySchedule>();
					List<int> deletedIDs = new List<int>();
					DataTable batchDataTable = CreateBatchDataTable();
					
					foreach (AvailabilitySchedule entity in entities)
					{
						// Queues new rows not marked for deletion (insert), existing rows marked
						// for deletion (delete) and existing dirty rows (update); new rows marked
						// for deletion and clean existing rows are skipped.
						if ((entity.ID == 0 && !entity.MarkedForDeletion)
							|| (entity.ID != 0 && entity.MarkedForDeletion)
							|| (entity.ID != 0 && !entity.MarkedForDeletion && entity.IsDirty))
						{
							// Once an ID is queued for deletion, any later entity with the same ID
							// in this batch is skipped, so it is neither deleted twice nor
							// updated.
							if (!deletedIDs.Contains(entity.ID))
							{
							int rowIndex = AddBatchDataTableRow(batchDataTable, entity);
							// Keys are batch row indexes, so results read back from the table can
							// be matched to their entities.
							updateDictionary.Add(rowIndex, entity);
							if (entity.MarkedForDeletion) deletedIDs.Add(entity.ID);
						}
					}
					}
				
					if (updateDictionary.Count > 0)
					{
						// The adapter picks the insert, update or delete command per row from the
						// row state AddBatchDataTableRow set.
						AdapterWrapper adapter = Sql.CreateAdapter(batchDataTable);
						adapter.SetInsertCommand(GenerateBatchInsertCommand(connection));
						adapter.SetUpdateCommand(GenerateBatchUpdateCommand(connection));
						adapter.SetDeleteCommand(GenerateBatchDeleteCommand(connection));

						success &= Sql.ExecuteAdapter(adapter);
						
						if (success)
						{
							if (RecordActivity) StartActivityLog();
							
						// Error-free rows are matched back by RowIndex; their ID column now holds
						// the identity for inserts and the existing ID for updates.
						foreach (System.Data.DataRow row in batchDataTable.Rows)
						{
							if (row.HasErrors == false)
							{
								int index = Sql.ReadInt(row, BaseEntityPersistence.BatchTableSchema.RowIndex);
								
								if (updateDictionary.ContainsKey(index))
								{
										if (RecordActivity) AddActivityLogEntry(updateDictionary[index], "AvailabilitySchedule", updateDictionary[index].ID, Sql.ReadInt(row, Schema.AvailabilitySchedule.ID));
										// Copies the database ID back onto the caller's entity and
										// marks it clean.
										updateDictionary[index].ID = Sql.ReadInt(row, Schema.AvailabilitySchedule.ID);
										updateDictionary[index].IsDirty = false;
								}
								else
								{
										ArgumentValidation.Fail("The dictionary [updateDictionary] does not contain a key for rowIndex [{0}].", index);
									}
								}
								else if (row.RowState == System.Data.DataRowState.Deleted)
								{
									// A deleted row's current values cannot be read, so the ID
									// comes from the Original version; removing it leaves
									// deletedIDs holding only IDs whose rows are no longer in the
									// table.
									int id = Sql.ReadInt(row, Schema.AvailabilitySchedule.ID, System.Data.DataRowVersion.Original);
									if (deletedIDs.Contains(id)) deletedIDs.Remove(id);
								}
							}
							
							if (RecordActivity)
							{
								foreach (AvailabilitySchedule entity in entities)
								{
									if (entity.MarkedForDeletion) AddActivityLogEntry(entity, "AvailabilitySchedule", entity.ID, entity.ID);
								}
								success &= SaveActivityLog(connection);
						}
						
							// Passes the remaining deleted IDs to the base-class helper for the
							// deleted-record log; its result is folded into success.
							success &= CreateDeletedDatabaseUpdatedLogRecords(connection, "AvailabilitySchedule", deletedIDs);
							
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
		/// Relies on the identity column: the highest ID is read before and after the copy and the
		/// difference must equal the entity count.
		/// </summary>
		private bool BulkInsert(ConnectionWrapper connection, List<AvailabilitySchedule> entities)
		{
			bool success = true;
			
			int previousRowID = GetMaxID(connection, "AvailabilitySchedule");
			
			if (success)
			{
				DataTable batchDataTable = CreateBatchDataTable();
				
				foreach (AvailabilitySchedule entity in entities)
				{
					AddBatchDataTableRow(batchDataTable, entity);
				}

				// RowIndex is bookkeeping only and is dropped before the copy; ID is mapped but,
				// under SqlBulkCopyOptions.Default, the server assigns identity values itself.
				batchDataTable.Columns.Remove("RowIndex");
				
				// Uses the current transaction from TransactionWrapper, with a 180-second timeout.
				using (System.Data.SqlClient.SqlBulkCopy bulkCopy = new System.Data.SqlClient.SqlBulkCopy(connection.Connection, System.Data.SqlClient.SqlBulkCopyOptions.Default, TransactionWrapper.GetTransaction()))
				{
					bulkCopy.BulkCopyTimeout = 180;
					bulkCopy.DestinationTableName = "AvailabilitySchedule";
					
					bulkCopy.ColumnMappings.Add(Schema.AvailabilitySchedule.ID.Name, Schema.AvailabilitySchedule.ID.Name);
					bulkCopy.ColumnMappings.Add(Schema.AvailabilitySchedule.EmployeeID.Name, Schema.AvailabilitySchedule.EmployeeID.Name);
					bulkCopy.ColumnMappings.Add(Schema.AvailabilitySchedule.ExceptionDate.Name, Schema.AvailabilitySchedule.ExceptionDate.Name);
					bulkCopy.ColumnMappings.Add(Schema.AvailabilitySchedule.DayValue.Name, Schema.AvailabilitySchedule.DayValue.Name);
					bulkCopy.ColumnMappings.Add(Schema.AvailabilitySchedule.StartTime.Name, Schema.AvailabilitySchedule.StartTime.Name);
					bulkCopy.ColumnMappings.Add(Schema.AvailabilitySchedule.EndTime.Name, Schema.AvailabilitySchedule.EndTime.Name);
					bulkCopy.WriteToServer(batchDataTable);
					bulkCopy.Close();
				}
				
				// Example: max ID 120 before and 60 entities means success only if the max is now
				// 180.
				int postRowID = GetMaxID(connection, "AvailabilitySchedule");
				success = (postRowID == previousRowID + entities.Count);
			}
			
			if (success)
			{
			if (RecordActivity) StartActivityLog();
				
			for (int i = 0; i < entities.Count; i++)
			{
				// IDs are given out in list order, so with 120 before, entity 0 gets 121 and
				// entity 59 gets 180.
				int id = previousRowID + i + 1;
				
					if (RecordActivity) AddActivityLogEntry(entities[i], "AvailabilitySchedule", entities[i].ID, id);
				entities[i].ID = id;
				entities[i].IsDirty = false;
			}
			
			if (RecordActivity)
			{
				success &= SaveActivityLog(connection);
			}
			}
			
			// Runs whether or not the insert check succeeded.
			if (UseDictionary)
			{
				ResetDictionaryLastRefreshed();
			}
			
			return success;
		}
		
		/// <summary>
		/// Requires at least 50 entities, all with ID 0 and none marked for deletion; e.g. 49 new
		/// rows, or 50 where one has an ID, go to the adapter path instead.
		/// </summary>
		private bool IsBulkInsertable(List<AvailabilitySchedule> entities)
		{
			if (entities.Count < 50) return false;
			
			foreach (AvailabilitySchedule entity in entities)
			{
				if (entity.ID != 0 || entity.MarkedForDeletion)
				{
					return false;
				}
			}
			return true;
		}
		
		/// <summary>
		/// Fixed at false, so every StartActivityLog, AddActivityLogEntry and SaveActivityLog call
		/// in the save methods is skipped.
		/// </summary>
		private bool RecordActivity
		{
			get
			{
				return false;
			}
		}
		
		/// <summary>
		/// LastUpdated is set by the server with getdate() and DateCreated is left as is;
		/// UpdatedRowSource.None means nothing is written back to the batch row.
		/// </summary>
		private CommandWrapper GenerateBatchUpdateCommand(ConnectionWrapper connection)
		{
			string sql = "UPDATE [AvailabilitySchedule] ";
			sql += "SET ";
			sql += "EmployeeID = @employeeID, ";
			sql += "ExceptionDate = @exceptionDate, ";
			sql += "DayValue = @dayValue, ";
			sql += "StartTime = @startTime, ";
			sql += "EndTime = @endTime, ";
			sql += "LastUpdated = getdate() ";
			sql += "WHERE ID = @id";

			CommandWrapper command = Sql.CreateCommand(sql, connection);
			Sql.SetParameterSourceColumn(command, "@employeeID", Schema.AvailabilitySchedule.EmployeeID);
			Sql.SetParameterSourceColumn(command, "@exceptionDate", Schema.AvailabilitySchedule.ExceptionDate);
			Sql.SetParameterSourceColumn(command, "@dayValue", Schema.AvailabilitySchedule.DayValue);
			Sql.SetParameterSourceColumn(command, "@startTime", Schema.AvailabilitySchedule.StartTime);
			Sql.SetParameterSourceColumn(command, "@endTime", Schema.AvailabilitySchedule.EndTime);
			Sql.SetParameterSourceColumn(command, "@id", Schema.AvailabilitySchedule.ID);
			command.Command.UpdatedRowSource = System.Data.UpdateRowSource.None;
			
			return command;
		}
		
		private CommandWrapper GenerateBatchInsertCommand(ConnectionWrapper connection)
		{
			string sql = "INSERT INTO [AvailabilitySchedule] ";

			sql += "( ";
			sql += "EmployeeID, ";
			sql += "ExceptionDate, ";
			sql += "DayValue, ";
			sql += "StartTime, ";
			sql += "EndTime, ";
			sql += "LastUpdated, ";
			sql += "DateCreated) ";
			sql += "VALUES";
			sql += "(";
			sql += "@employeeID, ";
			sql += "@exceptionDate, ";
			sql += "@dayValue, ";
			sql += "@startTime, ";
			sql += "@endTime, ";
			sql += "getdate(), ";
			sql += "getdate()) ";
			sql += "SET @id = SCOPE_IDENTITY() ";
			
			CommandWrapper command = Sql.CreateCommand(sql, connection);
			Sql.SetParameterSourceColumn(command, "@employeeID", Schema.AvailabilitySchedule.EmployeeID);
			Sql.SetParameterSourceColumn(command, "@exceptionDate", Schema.AvailabilitySchedule.ExceptionDate);
			Sql.SetParameterSourceColumn(command, "@dayValue", Schema.AvailabilitySchedule.DayValue);
			Sql.SetParameterSourceColumn(command, "@startTime", Schema.AvailabilitySchedule.StartTime);
			Sql.SetParameterSourceColumn(command, "@endTime", Schema.AvailabilitySchedule.EndTime);
			Sql.SetParameterSourceColumn(command, "@id", Schema.AvailabilitySchedule.ID, System.Data.ParameterDirection.Output);
			// OutputParameters copies @id into the row's ID column, which BulkSave then reads back
			// onto the entity.
			command.Command.UpdatedRowSource = System.Data.UpdateRowSource.OutputParameters;
			
			return command;
		}
		
		/// <summary>
		/// Deletes by ID only; the parameter reads the ID column of the row marked Deleted.
		/// </summary>
		private CommandWrapper GenerateBatchDeleteCommand(ConnectionWrapper connection)
		{
			string sql = "DELETE FROM [AvailabilitySchedule] ";
			sql += "WHERE ID = @id ";

			CommandWrapper command = Sql.CreateCommand(sql, connection);
			Sql.SetParameterSourceColumn(command, "@id", Schema.AvailabilitySchedule.ID);
			command.Command.UpdatedRowSource = System.Data.UpdateRowSource.None;
			
			return command;
		}
		
		/// <summary>
		/// RowIndex comes first and exists only in memory; the rest mirror the table columns the
		/// commands bind to.
		/// </summary>
		private DataTable CreateBatchDataTable()
		{
			DataTable table = new DataTable();
			Sql.AddColumn(table, BatchTableSchema.RowIndex);
			Sql.AddColumn(table, Schema.AvailabilitySchedule.ID);
			Sql.AddColumn(table, Schema.AvailabilitySchedule.EmployeeID);
			Sql.AddColumn(table, Schema.AvailabilitySchedule.ExceptionDate);
			Sql.AddColumn(table, Schema.AvailabilitySchedule.DayValue);
			Sql.AddColumn(table, Schema.AvailabilitySchedule.StartTime);
			Sql.AddColumn(table, Schema.AvailabilitySchedule.EndTime);
			return table;
		}
		
		private int AddBatchDataTableRow(DataTable batchDataTable, AvailabilitySchedule entity)
		{
			// The index is the row count before adding, so rows get 0, 1, 2 and so on, equal to
			// their position in the table.
			int rowIndex = batchDataTable.Rows.Count;
			System.Data.DataRow row = batchDataTable.NewRow();
			Sql.Write(row, BatchTableSchema.RowIndex, rowIndex);
			Sql.Write(row, Schema.AvailabilitySchedule.ID, entity.ID);
			Sql.Write(row, Schema.AvailabilitySchedule.EmployeeID, entity.EmployeeID);
			Sql.Write(row, Schema.AvailabilitySchedule.ExceptionDate, entity.ExceptionDate);
			Sql.Write(row, Schema.AvailabilitySchedule.DayValue, entity.DayValue);
			Sql.Write(row, Schema.AvailabilitySchedule.StartTime, entity.StartTime);
			Sql.Write(row, Schema.AvailabilitySchedule.EndTime, entity.EndTime);
			batchDataTable.Rows.Add(row);
			// AcceptChanges makes the row Unchanged first: Delete then marks it Deleted instead of
			// dropping a new row, and SetAdded and SetModified only work on Unchanged rows.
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
