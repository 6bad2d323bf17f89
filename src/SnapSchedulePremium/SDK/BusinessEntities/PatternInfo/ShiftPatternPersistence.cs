/*
 * Loads ShiftPattern rows from SQL into a per-thread cache keyed by ID and writes entity changes
 * back. Read and ReadAll go through GetDictionary, which reloads the cache through ReadDictionary
 * and PopulateDictionary when it is stale or empty, and they hand out clones. Save and BulkSave
 * pick one of two write paths: lists of 50 or more new entities go to SqlBulkCopy in BulkInsert,
 * and anything else goes through a data-adapter batch whose row states choose insert, update or
 * delete. After writing, both paths copy database IDs back onto the entities, clear IsDirty,
 * record activity-log entries and call ResetDictionaryLastRefreshed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedulePremium.SDK.Schema;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.PatternInfo
{
	internal class ShiftPatternPersistence : BaseEntityPersistence
	{
		#region Singleton

		/// <summary>
		/// Cache of every ShiftPattern row, keyed by ID. It stays null until the first
		/// GetDictionary call. Callers only ever receive clones of its entries.
		/// </summary>
		private Dictionary<int, ShiftPattern> dictionary;
		/// <summary>
		/// Each thread gets its own instance and so its own cache. This is why the lazy creation
		/// below needs no locking.
		/// </summary>
		[ThreadStatic]
		private static ShiftPatternPersistence instance;
		public static ShiftPatternPersistence Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new ShiftPatternPersistence();
				}
				return instance;
			}
		}
		/// <summary>
		/// Clears only the calling thread's instance. The next Instance access on that thread
		/// builds a fresh one with an empty cache.
		/// </summary>
		public static void KillInstance()
		{
			if (instance != null)
			{
				instance = null;
			}
		}
		#endregion

		#region Private Get Methods

		/// <summary>
		/// A constant true, so Read, ReadAll and the save paths all take the cached branch.
		/// </summary>
		private bool UseDictionary
		{
			get
			{
				return true;
			}
		}
		private Dictionary<int, ShiftPattern> GetDictionary(ConnectionWrapper connection)
		{
			if (!UseDictionary)
			{
				ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
			}

			// Reloads when the base-class check on the LastUpdated column reports a refresh is
			// needed, or when nothing has been loaded yet on this thread.
			if (CheckIfDictionaryNeedsRefreshing(Schema.ShiftPattern.LastUpdated) || dictionary == null)
			{
				dictionary = ReadDictionary(connection);
			}
			return dictionary;
		}
		private Dictionary<int, ShiftPattern> ReadDictionary(ConnectionWrapper connection)
		{
			return ReadDictionary(connection, 0, String.Empty, String.Empty);
		}
		private Dictionary<int, ShiftPattern> ReadDictionary(ConnectionWrapper connection, int id)
		{
			return ReadDictionary(connection, id, String.Empty, String.Empty);
		}
		/// <summary>
		/// Joins the IDs into an SQL list. For example, [3, 7, 12] becomes "3, 7, 12", which is
		/// then used as an IN filter on the named column.
		/// </summary>
		private Dictionary<int, ShiftPattern> ReadDictionary(ConnectionWrapper connection, string parentIDFieldName, List<int> parentIDList)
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
		/// Builds the query in priority order. A nonzero id selects one row through a parameter.
		/// Otherwise a non-empty field name filters with IN over the given list. Otherwise every
		/// row is read.
		/// </summary>
		private Dictionary<int, ShiftPattern> ReadDictionary(ConnectionWrapper connection, int id, string parentIDFieldName, string parentIDListString)
		{
			string sqlString = String.Empty;
			sqlString += "SELECT * FROM [ShiftPattern] ";
			if (id != 0)
			{
				sqlString += "WHERE [ShiftPattern].ID = @id ";
			}
			else if (parentIDFieldName.Length > 0)
			{
				// Doubling any closing bracket keeps the column name inside its bracketed
				// identifier.
				sqlString += String.Format("WHERE [ShiftPattern].[{0}] IN ({1}) ", parentIDFieldName.Replace("]", "]]"), parentIDListString);
			}
			CommandWrapper command = Sql.CreateCommand(sqlString, connection);
			if (id != 0)
			{
				command.AddParameter("@id", SqlDbType.Int).Value = id;
			}
			DataSet dataSet = Sql.ExecuteDataSet(command);
			Dictionary<int, ShiftPattern> dictionary = new Dictionary<int, ShiftPattern>();
			PopulateDictionary(dictionary, connection, Sql.GetTable(dataSet, 0));
			return dictionary;
		}

		/// <summary>
		/// Adds one entity per row of the table, marked clean because it matches the database. A
		/// null table leaves the dictionary unchanged. If an ID appears twice, the first row wins.
		/// </summary>
		internal void PopulateDictionary
		(
			Dictionary<int, ShiftPattern> dictionary,
			ConnectionWrapper connection,
			DataTable table
		)
		{
			if (table != null)
			{
				foreach (DataRow row in table.Rows)
				{
					ShiftPattern entity = new ShiftPattern();
					entity.ID = Sql.ReadInt(row, Schema.ShiftPattern.ID);
					entity.Description = Sql.ReadString(row, Schema.ShiftPattern.Description);
					entity.DayCount = Sql.ReadInt(row, Schema.ShiftPattern.DayCount);
					entity.PatternCount = Sql.ReadInt(row, Schema.ShiftPattern.PatternCount);
					entity.Notes = Sql.ReadString(row, Schema.ShiftPattern.Notes);
					entity.DateCreated = Sql.ReadDateTime(row, Schema.ShiftPattern.DateCreated);
					entity.LastUpdated = Sql.ReadDateTime(row, Schema.ShiftPattern.LastUpdated);
					entity.DBRowVersion = Sql.ReadBinary(row, Schema.ShiftPattern.DBRowVersion);
					entity.IsDirty = false;

					if (!dictionary.ContainsKey(entity.ID))
					{
						dictionary.Add(entity.ID, entity);
					}
				}
			}
		}
		#endregion

		#region Get
		/// <summary>
		/// Never returns null. An id of 0 or an ID not in the cache yields a new blank
		/// ShiftPattern. A found entity is cloned, so changes by the caller do not alter the cache.
		/// </summary>
		internal ShiftPattern Read(ConnectionWrapper connection, int id)
		{
			ShiftPattern entity = new ShiftPattern();
			if (id != 0)
			{
				if (UseDictionary)
				{
					Dictionary<int, ShiftPattern> dictionary = GetDictionary(connection);
					if (dictionary.ContainsKey(id))
					{
						entity = dictionary[id].Clone();
						entity.IsDirty = false;
					}
				}
				else
				{
					Dictionary<int, ShiftPattern> dictionary = ReadDictionary(connection, id);
					if (dictionary.ContainsKey(id))
					{
						entity = dictionary[id];
					}
				}
			}

			return entity;
		}
		/// <summary>
		/// Returns a clean clone of each cached entity, in the dictionary's enumeration order.
		/// </summary>
		internal List<ShiftPattern> ReadAll(ConnectionWrapper connection)
		{
			List<ShiftPattern> entities = new List<ShiftPattern>();
			if (UseDictionary)
			{
				Dictionary<int, ShiftPattern> dictionary = GetDictionary(connection);
				foreach (ShiftPattern entity in dictionary.Values)
				{
					ShiftPattern clonedEntity = entity.Clone();
					clonedEntity.IsDirty = false;
					entities.Add(clonedEntity);
				}
			}
			else
			{
				Dictionary<int, ShiftPattern> dictionary = ReadDictionary(connection);
				entities.AddRange(dictionary.Values);
			}
			return entities;
		}

		#endregion

		#region Populate

		/// <summary>
		/// Fills an existing entity from one row instead of creating one. CheckNull is applied to
		/// the row but not to the entity.
		/// </summary>
		internal void Populate(ShiftPattern entity, ConnectionWrapper connection, DataRow row)
		{
			ArgumentValidation.CheckNull(row, "row");

			entity.ID = Sql.ReadInt(row, Schema.ShiftPattern.ID);
			entity.Description = Sql.ReadString(row, Schema.ShiftPattern.Description);
			entity.DayCount = Sql.ReadInt(row, Schema.ShiftPattern.DayCount);
			entity.PatternCount = Sql.ReadInt(row, Schema.ShiftPattern.PatternCount);
			entity.Notes = Sql.ReadString(row, Schema.ShiftPattern.Notes);
			entity.DateCreated = Sql.ReadDateTime(row, Schema.ShiftPattern.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(row, Schema.ShiftPattern.LastUpdated);
			entity.DBRowVersion = Sql.ReadBinary(row, Schema.ShiftPattern.DBRowVersion);
			entity.IsDirty = false;

		}

		#endregion

		#region Save

		/// <summary>
		/// Wraps the single entity in a list, so it follows the same rules as BulkSave. Because the
		/// list holds one item, it never reaches the bulk-copy path.
		/// </summary>
		internal bool Save
		(
			ConnectionWrapper connection,
			ShiftPattern entity
		)
		{
			List<ShiftPattern> entities = new List<ShiftPattern>();
			entities.Add(entity);
			return BulkSave(connection, entities);
		}

		#endregion

		#region BulkSave

		/// <summary>
		/// Returns true when every step it ran succeeded. An empty list is not bulk-insertable and
		/// queues no rows, so it returns true without touching the database.
		/// </summary>
		internal bool BulkSave
		(
			ConnectionWrapper connection,
			List<ShiftPattern> entities
		)
		{
			bool success = true;

			if (success)
			{
				if (IsBulkInsertable(entities))
				{
					success &= BulkInsert(connection, entities);
				}
				else
				{
					Dictionary<int, ShiftPattern> updateDictionary = new Dictionary<int, ShiftPattern>();
					List<int> deletedIDs = new List<int>();
					DataTable batchDataTable = CreateBatchDataTable();
					foreach (ShiftPattern entity in entities)
					{
						// Queues a row for three cases: a new entity not marked for deletion
						// (insert), an existing entity marked for deletion (delete), and an
						// existing dirty entity (update). Clean existing entities and new entities
						// marked for deletion are skipped.
						if ((entity.ID == 0 && !entity.MarkedForDeletion) || (entity.ID != 0 && entity.MarkedForDeletion) || (entity.ID != 0 && !entity.MarkedForDeletion && entity.IsDirty))
						{
							// Stops a second row for an ID already queued for deletion. For
							// example, if two entities carry ID 5 and the first is marked for
							// deletion, the second is skipped.
							if (!deletedIDs.Contains(entity.ID))
							{
								int rowIndex = AddBatchDataTableRow(batchDataTable, entity);
								// Maps the row's position back to its entity, so results read from
								// the table can be written onto the right object.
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
						AdapterWrapper adapter = Sql.CreateAdapter(batchDataTable);
						adapter.SetInsertCommand(GenerateBatchInsertCommand(connection));
						adapter.SetUpdateCommand(GenerateBatchUpdateCommand(connection));
						adapter.SetDeleteCommand(GenerateBatchDeleteCommand(connection));

						// The adapter runs the insert, update or delete command for each row
						// according to the RowState set in AddBatchDataTableRow.
						success &= Sql.ExecuteAdapter(adapter);
						if (success)
						{
							if (RecordActivity)
							{
								StartActivityLog();
							}
							foreach (DataRow row in batchDataTable.Rows)
							{
								// For an insert without errors, the ID column now holds the value
								// returned by SCOPE_IDENTITY. The log entry records the old ID (0)
								// and the new one before the entity is updated. Rows with errors
								// are skipped here, so their entities keep their old ID and dirty
								// flag.
								if (!row.HasErrors)
								{
									int rowIndex = Sql.ReadInt(row, BatchTableSchema.RowIndex);
									if (updateDictionary.ContainsKey(rowIndex))
									{
										if (RecordActivity)
										{
											AddActivityLogEntry(updateDictionary[rowIndex], "ShiftPattern", updateDictionary[rowIndex].ID, Sql.ReadInt(row, Schema.ShiftPattern.ID));
										}
										updateDictionary[rowIndex].ID = Sql.ReadInt(row, Schema.ShiftPattern.ID);
										updateDictionary[rowIndex].IsDirty = false;
									}
									else
									{
										ArgumentValidation.Fail("The dictionary [updateDictionary] does not contain a key for rowIndex [{0}].", rowIndex);
									}
								}
								else if (row.RowState == DataRowState.Deleted)
								{
									// A deleted row's values can only be read through the Original
									// version. A deleted row that reports errors has its ID
									// removed from deletedIDs, so it is not passed on as deleted
									// below.
									int id = Sql.ReadInt(row, Schema.ShiftPattern.ID, DataRowVersion.Original);
									if (deletedIDs.Contains(id))
									{
										deletedIDs.Remove(id);
									}
								}
							}
							if (RecordActivity)
							{
								// Deletions are logged here from the entities themselves, with the
								// same ID as both old and new value.
								foreach (ShiftPattern entity in entities)
								{
									if (entity.MarkedForDeletion)
									{
										AddActivityLogEntry(entity, "ShiftPattern", entity.ID, entity.ID);
									}
								}
								success &= SaveActivityLog(connection);
							}

							success &= CreateDeletedDatabaseUpdatedLogRecords
							(
								connection,
								"ShiftPattern",
								deletedIDs
							);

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
		/// Identity values are not read back from a bulk copy. Instead, the max ID is compared
		/// before and after: with maxID 100 and 60 entities, success requires 160. The entities
		/// then receive 101 to 160 in list order.
		/// </summary>
		private bool BulkInsert
		(
			ConnectionWrapper connection,
			List<ShiftPattern> entities
		)
		{
			bool success = true;

			int maxID = GetMaxID(connection, "ShiftPattern");

			if (success)
			{
				DataTable batchDataTable = CreateBatchDataTable();
				foreach (ShiftPattern entity in entities)
				{
					AddBatchDataTableRow(batchDataTable, entity);
				}
				// RowIndex is only needed by the adapter path and has no column in the table.
				batchDataTable.Columns.Remove("RowIndex");

				// Passing the current transaction makes the copy run inside it. With default
				// options, the server generates the identity, and the zero IDs written to the
				// batch table are not kept.
				using (SqlBulkCopy bulkCopy = new SqlBulkCopy(connection.Connection, SqlBulkCopyOptions.Default, TransactionWrapper.GetTransaction()))
				{
					bulkCopy.BulkCopyTimeout = 180;
					bulkCopy.DestinationTableName = "ShiftPattern";
					bulkCopy.ColumnMappings.Add(Schema.ShiftPattern.ID.Name, Schema.ShiftPattern.ID.Name);
					bulkCopy.ColumnMappings.Add(Schema.ShiftPattern.Description.Name, Schema.ShiftPattern.Description.Name);
					bulkCopy.ColumnMappings.Add(Schema.ShiftPattern.DayCount.Name, Schema.ShiftPattern.DayCount.Name);
					bulkCopy.ColumnMappings.Add(Schema.ShiftPattern.PatternCount.Name, Schema.ShiftPattern.PatternCount.Name);
					bulkCopy.ColumnMappings.Add(Schema.ShiftPattern.Notes.Name, Schema.ShiftPattern.Notes.Name);
					bulkCopy.WriteToServer(batchDataTable);
					bulkCopy.Close();
				}

				int newMaxID = GetMaxID(connection, "ShiftPattern");

				success = (newMaxID == maxID + entities.Count);

				if (success)
				{
					if (RecordActivity)
					{
						StartActivityLog();
					}
					for (int i = 0; i < entities.Count; i++)
					{
						int id = maxID + i + 1;
						if (RecordActivity)
						{
							AddActivityLogEntry(entities[i], "ShiftPattern", entities[i].ID, id);
						}
						entities[i].ID = id;
						entities[i].IsDirty = false;
					}
					if (RecordActivity)
					{
						success &= SaveActivityLog(connection);
					}
				}
			}

			// The reset runs whether or not the insert succeeded.
			if (UseDictionary)
			{
				ResetDictionaryLastRefreshed();
			}

			return success;
		}

		/// <summary>
		/// Determines if the entities parameter is suitable for a bulk insert
		/// all fast bulk save. All entities must: have not marked for deletion true,
		/// have ID set to 0. Also the count of entities must be at least 50  -- the bulk 
		/// insert at 50 records can be faster or slower than the data 
		/// adapter batch insert based on the condition of the indexes within the
		/// database.
		/// </summary>
		private bool IsBulkInsertable(List<ShiftPattern> entities)
		{
			// Fewer than 50 entities, including an empty list, always use the adapter path.
			if (entities.Count < 50)
			{
				return false;
			}

			foreach (ShiftPattern entity in entities)
			{
				if (entity.ID != 0 || entity.MarkedForDeletion)
				{
					return false;
				}
			}

			return true;
		}

		#endregion

		#region SaveActivityLog

		/// <summary>
		/// A constant true, so every successful save writes activity-log entries. Each write
		/// follows the order StartActivityLog, then AddActivityLogEntry, then SaveActivityLog.
		/// </summary>
		private bool RecordActivity
		{
			get
			{
				return true;
			}
		}

		#endregion

		#region BulkSave Command Generation

		private CommandWrapper GenerateBatchUpdateCommand(ConnectionWrapper connection)
		{
			// LastUpdated is set by the server clock, not taken from the entity. DateCreated is
			// left untouched.
			string upDateSQL =
				"UPDATE [ShiftPattern] " +
				"SET " +
				"    Description = @description, " +
				"    DayCount = @dayCount, " +
				"    PatternCount = @patternCount, " +
				"    Notes = @notes, " +
				"    LastUpdated = getdate() " +
				"WHERE ID = @id";
			CommandWrapper command = Sql.CreateCommand(upDateSQL, connection);
			Sql.SetParameterSourceColumn(command, "@description", Schema.ShiftPattern.Description);
			Sql.SetParameterSourceColumn(command, "@dayCount", Schema.ShiftPattern.DayCount);
			Sql.SetParameterSourceColumn(command, "@patternCount", Schema.ShiftPattern.PatternCount);
			Sql.SetParameterSourceColumn(command, "@notes", Schema.ShiftPattern.Notes);
			Sql.SetParameterSourceColumn(command, "@id", Schema.ShiftPattern.ID);

			// The update returns nothing to copy back into the row.
			command.Command.UpdatedRowSource = UpdateRowSource.None;

			return command;
		}
		private CommandWrapper GenerateBatchInsertCommand(ConnectionWrapper connection)
		{
			// SCOPE_IDENTITY returns the identity created by this insert, which fills the output
			// parameter @id.
			string insertString =
				"INSERT INTO [ShiftPattern] ( " +
				"   Description, " +
				"   DayCount, " +
				"   PatternCount, " +
				"   Notes, " +
				"   LastUpdated, " +
				"   DateCreated " +
				") VALUES" +
				"\t( " +
				"   @description, " +
				"   @dayCount, " +
				"   @patternCount, " +
				"   @notes, " +
				"   getdate(), " +
				"   getdate() " +
				") SET @id = SCOPE_IDENTITY() ";
			CommandWrapper command = Sql.CreateCommand(insertString, connection);
			Sql.SetParameterSourceColumn(command, "@description", Schema.ShiftPattern.Description);
			Sql.SetParameterSourceColumn(command, "@dayCount", Schema.ShiftPattern.DayCount);
			Sql.SetParameterSourceColumn(command, "@patternCount", Schema.ShiftPattern.PatternCount);
			Sql.SetParameterSourceColumn(command, "@notes", Schema.ShiftPattern.Notes);
			Sql.SetParameterSourceColumn(command, "@id", Schema.ShiftPattern.ID, ParameterDirection.Output);

			// Copies the output @id into the row's ID column, which BulkSave then reads back.
			command.Command.UpdatedRowSource = UpdateRowSource.OutputParameters;

			return command;
		}
		private CommandWrapper GenerateBatchDeleteCommand(ConnectionWrapper connection)
		{
			string deleteString =
				"DELETE FROM [ShiftPattern] " +
				"WHERE ID = @id ";
			CommandWrapper command = Sql.CreateCommand(deleteString, connection);
			Sql.SetParameterSourceColumn(command, "@id", Schema.ShiftPattern.ID);

			command.Command.UpdatedRowSource = UpdateRowSource.None;

			return command;

		}

		#endregion

		#region BulkSave BatchDataTable Manipulation

		/// <summary>
		/// Holds only RowIndex and the columns the commands write. The timestamps and the row
		/// version are not included.
		/// </summary>
		private DataTable CreateBatchDataTable()
		{
			DataTable batchDataTable = new DataTable();
			Sql.AddColumn(batchDataTable, BatchTableSchema.RowIndex);
			Sql.AddColumn(batchDataTable, Schema.ShiftPattern.ID);
			Sql.AddColumn(batchDataTable, Schema.ShiftPattern.Description);
			Sql.AddColumn(batchDataTable, Schema.ShiftPattern.DayCount);
			Sql.AddColumn(batchDataTable, Schema.ShiftPattern.PatternCount);
			Sql.AddColumn(batchDataTable, Schema.ShiftPattern.Notes);

			return batchDataTable;
		}
		private int AddBatchDataTableRow
		(
			DataTable batchDataTable,
			ShiftPattern entity
		)
		{
			// The count before the add equals the new row's position, so indexes run 0, 1, 2 and
			// match the keys in updateDictionary.
			int rowIndex = batchDataTable.Rows.Count;
			DataRow row = batchDataTable.NewRow();
			Sql.Write(row, BatchTableSchema.RowIndex, rowIndex);
			Sql.Write(row, Schema.ShiftPattern.ID, entity.ID);
			Sql.Write(row, Schema.ShiftPattern.Description, entity.Description);
			Sql.Write(row, Schema.ShiftPattern.DayCount, entity.DayCount);
			Sql.Write(row, Schema.ShiftPattern.PatternCount, entity.PatternCount);
			Sql.Write(row, Schema.ShiftPattern.Notes, entity.Notes);

			batchDataTable.Rows.Add(row);
			// Accepting changes leaves the row Unchanged first, because SetAdded and SetModified
			// only work on Unchanged rows. Calling Delete on an Unchanged row marks it Deleted,
			// whereas on an Added row it would remove the row entirely.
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
