/*
 * Loads and saves ShiftPatternEntry rows, with one instance per thread. Reads go through a cache:
 * GetDictionary loads the whole table into a dictionary keyed by ID and reloads it when nothing is
 * cached or when CheckIfDictionaryNeedsRefreshing, given the LastUpdated column, returns true.
 * Callers get clones, so the cached entities are never edited in place. BulkSave sends large
 * batches of new entities to a SqlBulkCopy insert and everything else through a DataTable whose
 * row states pick the insert, update or delete command for an adapter. After writing, new IDs are
 * copied back to the entities, their dirty flags are cleared and the cache's refresh marker is
 * reset.
 */
#pragma warning disable 1591

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.PatternInfo
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Data.SqlTypes;

	using TORSATRA.Framework.SDK;
	using TORSATRA.SqlDriver.SDK;
	using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities;
	using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;
	using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Misc;
	using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo;
	
	
	internal class ShiftPatternEntryPersistence: BaseEntityPersistence
	{
		#region Member Data
		
		/// <summary>
		/// Cache of every row keyed by ID. Because the owning instance is thread-static, each
		/// thread loads and refreshes its own copy.
		/// </summary>
		private System.Collections.Generic.Dictionary<int,ShiftPatternEntry> dictionary;

		/// <summary>
		/// Each thread sees its own value of this field, starting at null, so Instance creates an
		/// instance lazily the first time each thread asks.
		/// </summary>
		[ThreadStatic] private static ShiftPatternEntryPersistence instance;
		
		#endregion
		
		#region Initialization
		
		public static ShiftPatternEntryPersistence Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new ShiftPatternEntryPersistence();
				}
				return instance;
			}
		}

		// This is needed because this class is trapping TSL so we need a way to reset
		// it during testing.
		public static void KillInstance()
		{
			if (instance != null)
			{
				instance = null;
			}
		}

		#endregion Initialization
		#region Dictionary Methods
		
		/// <summary>
		/// Switches between the cached path and direct queries. It returns true, so Read and both
		/// ReadAll overloads go through GetDictionary and clone the results.
		/// </summary>
		private bool UseDictionary
		{
			get { return true; }
		}
		
		private System.Collections.Generic.Dictionary<int,ShiftPatternEntry> GetDictionary(ConnectionWrapper connection)
		{
            if (!UseDictionary)
            {
                ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
			}
			
			// A null dictionary means nothing has been loaded on this thread yet; otherwise the
			// base class decides whether the cache is stale.
			if ((CheckIfDictionaryNeedsRefreshing(Schema.ShiftPatternEntry.LastUpdated)) || (dictionary == null))
			{
				dictionary = ReadDictionary(connection);
			}
			return dictionary;
		}
		
		private System.Collections.Generic.Dictionary<int,ShiftPatternEntry> ReadDictionary(ConnectionWrapper connection)
		{
			return ReadDictionary(connection, 0, string.Empty, string.Empty);
		}
		
		private System.Collections.Generic.Dictionary<int,ShiftPatternEntry> ReadDictionary(ConnectionWrapper connection, int id)
		{
			return ReadDictionary(connection, id, string.Empty, string.Empty);
		}
		
		/// <summary>
		/// Joins the parent IDs with ", " separators into an IN list, so three IDs yield "a, b, c".
		/// The values are written into the SQL text, not passed as parameters.
		/// </summary>
		private System.Collections.Generic.Dictionary<int,ShiftPatternEntry> ReadDictionary(ConnectionWrapper connection, string parentIDFieldName, System.Collections.Generic.List<int> parentIDList)
		{
			string parentIDListString = string.Empty;
			foreach (int parentID in parentIDList)
			{
				if (parentIDListString.Length > 0)
				{
					parentIDListString = parentIDListString + ", ";
				}
				parentIDListString = parentIDListString + Formatter.FormatInteger(parentID);
			}
			return ReadDictionary(connection, 0, parentIDFieldName, parentIDListString);
		}
		
		private System.Collections.Generic.Dictionary<int,ShiftPatternEntry> ReadDictionary(ConnectionWrapper connection, int id, string parentIDFieldName, string parentIDListString)
		{
			string sql = string.Empty;
			
			sql = sql + "SELECT * FROM [ShiftPatternEntry] ";
			
			// A non-zero id takes precedence, so the parent filter is ignored when both are given.
			// With neither, the query returns the whole table.
			if (id != 0)
			{
				sql = sql + "WHERE [ShiftPatternEntry].ID = @id ";
			}
			else if (parentIDFieldName.Length > 0)
			{
				sql = sql + string.Format("WHERE [ShiftPatternEntry].{0} IN ({1}) ", parentIDFieldName, parentIDListString);
			}
			
			CommandWrapper cmd = Sql.CreateCommand(sql, connection);
			if (id != 0)
			{
				// Only the single-ID filter is parameterized; the IN list is already embedded in
				// the SQL text.
				cmd.AddParameter("@id", SqlDbType.Int).Value = id;
			}
			
			DataSet ds = Sql.ExecuteDataSet(cmd);
			System.Collections.Generic.Dictionary<int, ShiftPatternEntry> dictionary = new System.Collections.Generic.Dictionary<int, ShiftPatternEntry>();
			
			PopulateDictionary(dictionary, connection, Sql.GetTable(ds, 0));
			
			return dictionary;
		}
		
		/// <summary>
		/// Builds one entity per row. A null table leaves the dictionary unchanged.
		/// </summary>
		internal void PopulateDictionary(System.Collections.Generic.Dictionary<int, ShiftPatternEntry> dictionary, ConnectionWrapper connection, DataTable table)
		{
			if (table != null)
			{
				ShiftPatternEntry entity;
				foreach (DataRow row in table.Rows)
				{
					entity = new ShiftPatternEntry();

					entity.ID = Sql.ReadInt(row, Schema.ShiftPatternEntry.ID);
					entity.ShiftPatternID = Sql.ReadInt(row, Schema.ShiftPatternEntry.ShiftPatternID);
					entity.PatternNumber = Sql.ReadInt(row, Schema.ShiftPatternEntry.PatternNumber);
					entity.DayNumber = Sql.ReadInt(row, Schema.ShiftPatternEntry.DayNumber);
					// Shift is created from its ID alone; none of its other values are loaded
					// here.
					entity.Shift = new Shift(Sql.ReadInt(row, Schema.ShiftPatternEntry.ShiftID));
					entity.DateCreated = Sql.ReadDateTime(row, Schema.ShiftPatternEntry.DateCreated);
					entity.LastUpdated = Sql.ReadDateTime(row, Schema.ShiftPatternEntry.LastUpdated);
					entity.DBRowVersion = Sql.ReadBinary(row, Schema.ShiftPatternEntry.DBRowVersion);
					
					// The property assignments above flag the entity dirty, so the flag is cleared
					// to mark it as matching the stored row.
					entity.IsDirty = false;
					
					// If two rows share an ID, the first one read is kept.
					if (!dictionary.ContainsKey(entity.ID))
					{
						dictionary.Add(entity.ID, entity);
					}
				}
			}
		}
		#endregion
		
		#region Read Methods

		internal ShiftPatternEntry Read(ConnectionWrapper connection, int id)
		{
			ShiftPatternEntry entity = new ShiftPatternEntry();

			// An id of 0 skips the database and returns a blank new entity. An id that is not
			// found also yields a blank entity rather than null.
			if (id != 0)
			{
				if (UseDictionary)
				{
					System.Collections.Generic.Dictionary<int,ShiftPatternEntry> dictionary = GetDictionary(connection);
					if (dictionary.ContainsKey(id))
					{
						// Cloned so that changes made by the caller cannot alter the cached copy
						// that later reads on this thread will use.
						entity = dictionary[id].Clone();
						entity.IsDirty = false;
					}
				}
				else
				{
					System.Collections.Generic.Dictionary<int,ShiftPatternEntry> dictionary = ReadDictionary(connection, id);
					if (dictionary.ContainsKey(id))
					{
						entity = dictionary[id];
					}
				}
			}
			
			return entity;
		}
		
		internal System.Collections.Generic.List<ShiftPatternEntry> ReadAll(ConnectionWrapper connection)
		{
			System.Collections.Generic.List<ShiftPatternEntry> entityCollection = new System.Collections.Generic.List<ShiftPatternEntry>();
			
			if (UseDictionary)
			{
				System.Collections.Generic.Dictionary<int,ShiftPatternEntry> dictionary = GetDictionary(connection);
				foreach (ShiftPatternEntry entityFromDictionary in dictionary.Values)
				{
					ShiftPatternEntry entity = entityFromDictionary.Clone();
					entity.IsDirty = false;
					entityCollection.Add(entity);
				}
			}
			else
			{
				System.Collections.Generic.Dictionary<int,ShiftPatternEntry> dictionary = ReadDictionary(connection);
				entityCollection.AddRange(dictionary.Values);				
			}

			return entityCollection;
		}
		
		internal System.Collections.Generic.List<ShiftPatternEntry> ReadAll(ConnectionWrapper connection, System.Collections.Generic.List<ShiftPattern> parents)
		{
			System.Collections.Generic.List<ShiftPatternEntry> entityCollection = new System.Collections.Generic.List<ShiftPatternEntry>();
			
			// With no parents the method returns an empty list without touching the database or
			// the cache.
			if (parents.Count > 0)
			{
				System.Collections.Generic.List<int> parentIDList = new System.Collections.Generic.List<int>();
				foreach (ShiftPattern parent in parents)
				{
					parentIDList.Add(parent.ID);
				}

				if (UseDictionary)
				{
					System.Collections.Generic.Dictionary<int,ShiftPatternEntry> dictionary = GetDictionary(connection);
					foreach (ShiftPatternEntry entityFromDictionary in dictionary.Values)
					{
						// List.Contains searches linearly, so the cost grows with the number of
						// entries times the number of parents.
						if (parentIDList.Contains(entityFromDictionary.ShiftPatternID))
						{
							ShiftPatternEntry entity = entityFromDictionary.Clone();
							entity.IsDirty = false;
							entityCollection.Add(entity);
						}
					}
				}
				else
				{
					System.Collections.Generic.Dictionary<int,ShiftPatternEntry> dictionary = ReadDictionary(connection, "ShiftPatternID", parentIDList);
					entityCollection.AddRange(dictionary.Values);				
				}
			}

			return entityCollection;
		}
		
		internal void Populate(ShiftPatternEntry entity, ConnectionWrapper connection, DataRow row)
		{
			ArgumentValidation.CheckNull(row, "row");

			entity.ID = Sql.ReadInt(row, Schema.ShiftPatternEntry.ID);
			entity.ShiftPatternID = Sql.ReadInt(row, Schema.ShiftPatternEntry.ShiftPatternID);
			entity.PatternNumber = Sql.ReadInt(row, Schema.ShiftPatternEntry.PatternNumber);
			entity.DayNumber = Sql.ReadInt(row, Schema.ShiftPatternEntry.DayNumber);
			entity.Shift = new Shift(Sql.ReadInt(row, Schema.ShiftPatternEntry.ShiftID));
			entity.DateCreated = Sql.ReadDateTime(row, Schema.ShiftPatternEntry.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(row, Schema.ShiftPatternEntry.LastUpdated);
			entity.DBRowVersion = Sql.ReadBinary(row, Schema.ShiftPatternEntry.DBRowVersion);

			entity.IsDirty = false;
		}
		
		/// <summary>
		/// Same as Populate except that it leaves Shift untouched and needs no connection.
		/// </summary>
		internal void PopulateNoChildren(ShiftPatternEntry entity, DataRow row)
		{
			ArgumentValidation.CheckNull(row, "row");

			entity.ID = Sql.ReadInt(row, Schema.ShiftPatternEntry.ID);
			entity.ShiftPatternID = Sql.ReadInt(row, Schema.ShiftPatternEntry.ShiftPatternID);
			entity.PatternNumber = Sql.ReadInt(row, Schema.ShiftPatternEntry.PatternNumber);
			entity.DayNumber = Sql.ReadInt(row, Schema.ShiftPatternEntry.DayNumber);
			entity.DateCreated = Sql.ReadDateTime(row, Schema.ShiftPatternEntry.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(row, Schema.ShiftPatternEntry.LastUpdated);
			entity.DBRowVersion = Sql.ReadBinary(row, Schema.ShiftPatternEntry.DBRowVersion);

			entity.IsDirty = false;
		}
		
		#endregion Read Methods
		#region Save Methods
		
		/// <summary>
		/// Wraps one entity in a list for BulkSave. A single entity always takes the adapter path,
		/// because bulk insert needs at least 50.
		/// </summary>
		internal bool Save(ConnectionWrapper connection, ShiftPatternEntry entity)
		{
			List<ShiftPatternEntry> entityCollection = new List<ShiftPatternEntry>();
			entityCollection.Add(entity);
			return BulkSave(connection, entityCollection);
		}
		
		internal bool BulkSave(ConnectionWrapper connection, List<ShiftPatternEntry> entities)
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
					System.Collections.Generic.Dictionary<int, ShiftPatternEntry> updateDictionary = new System.Collections.Generic.Dictionary<int, ShiftPatternEntry>();
					System.Collections.Generic.List<int> deletedIdList = new System.Collections.Generic.List<int>();
					
					DataTable batchDataTable = CreateBatchDataTable();
					
					foreach (ShiftPatternEntry entity in entities)
					{
						// Rows are queued in three cases: new and not deleted (insert), existing
						// and marked for deletion (delete), or existing, not deleted and dirty
						// (update). New entities marked for deletion and clean existing ones are
						// skipped.
						if ((entity.ID == 0 && !entity.MarkedForDeletion)
							|| (entity.ID != 0 && entity.MarkedForDeletion)
							|| (entity.ID != 0 && !entity.MarkedForDeletion && entity.IsDirty))
						{
							// Once an ID is queued for deletion, later entities with the same ID
							// are skipped, so that row is not sent again.
							if (!deletedIdList.Contains(entity.ID))
							{
								int rowIndex = AddBatchDataTableRow(batchDataTable, entity);
								// The row index ties each batch row back to its entity after the
								// adapter has run.
								updateDictionary.Add(rowIndex, entity);
								if (entity.MarkedForDeletion)
								{
									deletedIdList.Add(entity.ID);
								}
							}
						}
					}
		
					if (updateDictionary.Count > 0)
					{
						AdapterWrapper adapter = Sql.CreateAdapter(batchDataTable);
						// The adapter picks one of these three commands for each row from its
						// RowState, as set by AddBatchDataTableRow.
						adapter.SetInsertCommand(GenerateBatchInsertCommand(connection));
						adapter.SetUpdateCommand(GenerateBatchUpdateCommand(connection));
						adapter.SetDeleteCommand(GenerateBatchDeleteCommand(connection));
						success &= Sql.ExecuteAdapter(adapter);
						
						if (success)
						{
							
							// RecordActivity returns false, so the activity-log calls here and in
							// BulkInsert are skipped.
							if (RecordActivity)
							{
								StartActivityLog();
							}
					
							foreach (DataRow row in batchDataTable.Rows)
							{
								if (!row.HasErrors)
								{
									int rowIndex = Sql.ReadInt(row, BatchTableSchema.RowIndex);
									if (updateDictionary.ContainsKey(rowIndex))
									{
										
										if (RecordActivity)
										{
											AddActivityLogEntry(updateDictionary[rowIndex], "ShiftPatternEntry", updateDictionary[rowIndex].ID, Sql.ReadInt(row, Schema.ShiftPatternEntry.ID));
										}
									
										// For inserted rows the ID column now holds the
										// SCOPE_IDENTITY value returned through the insert
										// command's output parameter. That value becomes the
										// entity's ID, and the entity is marked clean.
										updateDictionary[rowIndex].ID = Sql.ReadInt(row, Schema.ShiftPatternEntry.ID);
										updateDictionary[rowIndex].IsDirty = false;
									}
									else
									{
										ArgumentValidation.Fail("The dictionary [updateDictionary] does not contain a key for rowIndex [{0}].", rowIndex);
									}
								}
								else if (row.RowState == DataRowState.Deleted)
								{
									// A row with errors that is still in the Deleted state is
									// taken off the deleted list. Its ID is read from the Original
									// version because a deleted DataRow has no current values.
									int deletedID = Sql.ReadInt(row, Schema.ShiftPatternEntry.ID, DataRowVersion.Original);
									if (deletedIdList.Contains(deletedID))
									{
										deletedIdList.Remove(deletedID);
									}
								}
							}
							
							if (RecordActivity)
							{
								foreach (ShiftPatternEntry entity in entities)
								{
									if (entity.MarkedForDeletion)
									{
										AddActivityLogEntry(entity, "ShiftPatternEntry", entity.ID, entity.ID);
									}
								}
							
								success &= SaveActivityLog(connection);
							}
							
							// Whatever IDs remain in deletedIdList are passed to
							// CreateDeletedDatabaseUpdatedLogRecords.
							success &= CreateDeletedDatabaseUpdatedLogRecords(connection, "ShiftPatternEntry", deletedIdList);
							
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
		
		private bool BulkInsert(ConnectionWrapper connection, List<ShiftPatternEntry> entities)
		{
			bool success = true;

			// The highest ID before the copy is the base for working out the IDs assigned to the
			// new rows.
			int maxId = GetMaxID(connection, "ShiftPatternEntry");

			if (success)
			{
				DataTable bulkInsertCollection = CreateBatchDataTable();
				foreach (ShiftPatternEntry entity in entities)
				{
					AddBatchDataTableRow(bulkInsertCollection, entity);
				}
				// RowIndex exists only to match rows to entities in the adapter path and has no
				// column in the destination table.
				bulkInsertCollection.Columns.Remove("RowIndex");
		
				// The copy runs on the wrapped connection inside the transaction returned by
				// TransactionWrapper.GetTransaction().
				System.Data.SqlClient.SqlBulkCopy bulkCopy = new System.Data.SqlClient.SqlBulkCopy(connection.Connection, System.Data.SqlClient.SqlBulkCopyOptions.Default, TransactionWrapper.GetTransaction());
				try
				{
					// The timeout is in seconds: three minutes for the whole copy.
					bulkCopy.BulkCopyTimeout = 180;
					bulkCopy.DestinationTableName = "ShiftPatternEntry";
					
					// SqlBulkCopyOptions.Default omits KeepIdentity, so if ID is an identity
					// column the server assigns it and ignores the mapped values, which are all 0
					// here. DateCreated and LastUpdated are not mapped at all.
					bulkCopy.ColumnMappings.Add(Schema.ShiftPatternEntry.ID.Name, Schema.ShiftPatternEntry.ID.Name);
					bulkCopy.ColumnMappings.Add(Schema.ShiftPatternEntry.ShiftPatternID.Name, Schema.ShiftPatternEntry.ShiftPatternID.Name);
					bulkCopy.ColumnMappings.Add(Schema.ShiftPatternEntry.PatternNumber.Name, Schema.ShiftPatternEntry.PatternNumber.Name);
					bulkCopy.ColumnMappings.Add(Schema.ShiftPatternEntry.DayNumber.Name, Schema.ShiftPatternEntry.DayNumber.Name);
					bulkCopy.ColumnMappings.Add(Schema.ShiftPatternEntry.ShiftID.Name, Schema.ShiftPatternEntry.ShiftID.Name);
					
					bulkCopy.WriteToServer(bulkInsertCollection);
					bulkCopy.Close();
				}
				finally
				{
					if (bulkCopy != null)
					{
(bulkCopy as IDisposable).Dispose();
					}
				}
				
				int newMaxId = GetMaxID(connection, "ShiftPatternEntry");
				// Success means the maximum ID rose by exactly the number of rows. With maxId 120
				// and 60 entities, the new maximum must be 180.
				success = (newMaxId == maxId + entities.Count);

			}

			if (success)
			{
				
				if (RecordActivity)
				{
					StartActivityLog();
				}
		
				for (int i = 0; i < entities.Count; i++)
				{			
					// IDs are handed out by list position: in the example above, entity 0 gets 121
					// and entity 59 gets 180.
					int id = maxId + i + 1;
					
					if (RecordActivity)
					{
						AddActivityLogEntry(entities[i], "ShiftPatternEntry", entities[i].ID, id);
					}

					entities[i].ID = id;
					entities[i].IsDirty = false;
				}
				
				if (RecordActivity)
				{
					success &= SaveActivityLog(connection);
				}
			}
			
			// Runs whether or not the copy passed its ID check.
			if (UseDictionary)
			{
				ResetDictionaryLastRefreshed();
			}
			
			return success;
		}
		
		#endregion Save Methods
		#region DataTable Helper Methods
		
		private bool IsBulkInsertable(System.Collections.Generic.List<ShiftPatternEntry> entities)
		{
			// Fewer than 50 entities always go through the adapter path; for example, 49 new
			// entities are not bulk-copied.
			if (entities.Count < 50)
			{
				return false;
			}

			foreach (ShiftPatternEntry entity in entities)
			{
				// A single existing or deleted entity sends the whole batch to the adapter path,
				// since the bulk copy can only insert.
				if (entity.ID != 0 || entity.MarkedForDeletion)
				{
					return false;
				}
			}
			return true;
		}
		
		private bool RecordActivity
		{
			get { return false; }
		}
		#endregion
		#region SQL Generation Methods
		
		private CommandWrapper GenerateBatchUpdateCommand(ConnectionWrapper connection)
		{
			string sql = @"UPDATE [ShiftPatternEntry]
			SET
				ShiftPatternID = @shiftPatternID,
				PatternNumber = @patternNumber,
				DayNumber = @dayNumber,
				ShiftID = @shiftID,
				LastUpdated = getdate()
			WHERE ID = @id";
			CommandWrapper cmd = Sql.CreateCommand(sql, connection);
			
			Sql.SetParameterSourceColumn(cmd, "@shiftPatternID", Schema.ShiftPatternEntry.ShiftPatternID);
			Sql.SetParameterSourceColumn(cmd, "@patternNumber", Schema.ShiftPatternEntry.PatternNumber);
			Sql.SetParameterSourceColumn(cmd, "@dayNumber", Schema.ShiftPatternEntry.DayNumber);
			Sql.SetParameterSourceColumn(cmd, "@shiftID", Schema.ShiftPatternEntry.ShiftID);
			Sql.SetParameterSourceColumn(cmd, "@id", Schema.ShiftPatternEntry.ID);
			// None: running an update writes nothing back into the batch row.
			cmd.Command.UpdatedRowSource = UpdateRowSource.None;
			
			return cmd;
		}
		
		private CommandWrapper GenerateBatchInsertCommand(ConnectionWrapper connection)
		{
			string sql = @"INSERT INTO [ShiftPatternEntry] (
					ShiftPatternID,
					PatternNumber,
					DayNumber,
					ShiftID,
					LastUpdated,
					DateCreated
				) VALUES	(
					@shiftPatternID,
					@patternNumber,
					@dayNumber,
					@shiftID,
					getdate(),
					getdate()
				)
			
			SET @id = SCOPE_IDENTITY()
			";
			
			CommandWrapper cmd = Sql.CreateCommand(sql, connection);
			
			Sql.SetParameterSourceColumn(cmd, "@shiftPatternID", Schema.ShiftPatternEntry.ShiftPatternID);
			Sql.SetParameterSourceColumn(cmd, "@patternNumber", Schema.ShiftPatternEntry.PatternNumber);
			Sql.SetParameterSourceColumn(cmd, "@dayNumber", Schema.ShiftPatternEntry.DayNumber);
			Sql.SetParameterSourceColumn(cmd, "@shiftID", Schema.ShiftPatternEntry.ShiftID);
			Sql.SetParameterSourceColumn(cmd, "@id", Schema.ShiftPatternEntry.ID, ParameterDirection.Output);
			// OutputParameters writes @id back into the row's ID column after each insert, and
			// BulkSave reads it from there afterwards.
			cmd.Command.UpdatedRowSource = UpdateRowSource.OutputParameters;
			
			return cmd;
		}
		
		private CommandWrapper GenerateBatchDeleteCommand(ConnectionWrapper connection)
		{
			string sql = @"DELETE FROM [ShiftPatternEntry] WHERE ID = @id ";
			CommandWrapper cmd = Sql.CreateCommand(sql, connection);
			
			Sql.SetParameterSourceColumn(cmd, "@id", Schema.ShiftPatternEntry.ID);
			cmd.Command.UpdatedRowSource = UpdateRowSource.None;
			
			return cmd;
		}
		#endregion
		#region Batch Methods
		
		private DataTable CreateBatchDataTable()
		{
			DataTable dataTable = new DataTable();
			
			// RowIndex matches each row to its entity after the adapter run. The remaining columns
			// feed the insert, update and delete parameters.
			Sql.AddColumn(dataTable, BatchTableSchema.RowIndex);
			Sql.AddColumn(dataTable, Schema.ShiftPatternEntry.ID);
			Sql.AddColumn(dataTable, Schema.ShiftPatternEntry.ShiftPatternID);
			Sql.AddColumn(dataTable, Schema.ShiftPatternEntry.PatternNumber);
			Sql.AddColumn(dataTable, Schema.ShiftPatternEntry.DayNumber);
			Sql.AddColumn(dataTable, Schema.ShiftPatternEntry.ShiftID);
			
			return dataTable;
		}
		
		private int AddBatchDataTableRow(DataTable batchDataTable, ShiftPatternEntry entity)
		{
			// The index is taken before the row is added, so rows are numbered 0, 1, 2 in the
			// order they are added.
			int rowIndex = batchDataTable.Rows.Count;
			DataRow row = batchDataTable.NewRow();
			Sql.Write(row, BatchTableSchema.RowIndex, rowIndex);
			Sql.Write(row, Schema.ShiftPatternEntry.ID, entity.ID);
			Sql.Write(row, Schema.ShiftPatternEntry.ShiftPatternID, entity.ShiftPatternID);
			Sql.Write(row, Schema.ShiftPatternEntry.PatternNumber, entity.PatternNumber);
			Sql.Write(row, Schema.ShiftPatternEntry.DayNumber, entity.DayNumber);
			Sql.Write(row, Schema.ShiftPatternEntry.ShiftID, entity.Shift.ID);

			batchDataTable.Rows.Add(row);
			// AcceptChanges makes the row Unchanged, which SetAdded and SetModified require.
			// Deleting an Unchanged row leaves it in the table as Deleted, whereas deleting an
			// Added row would remove it outright.
			row.AcceptChanges();
			
			// Deletion is tested before the ID, so a marked entity always gets the delete command.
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
