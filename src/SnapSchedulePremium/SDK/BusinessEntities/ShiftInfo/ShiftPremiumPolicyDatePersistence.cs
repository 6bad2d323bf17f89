/*
 * Loads and saves ShiftPremiumPolicyDate rows for the current thread, keeping every row in an
 * in-memory dictionary keyed by ID. Reads go through GetDictionary, which reloads the whole table
 * when it is missing or stale, and hand out clones so callers never edit the cached objects. Saves
 * go through BulkSave. Large sets of new rows use SqlBulkCopy and get their IDs by counting up
 * from the previous maximum. Anything else becomes a DataTable whose row states drive an adapter's
 * insert, update and delete commands. After a write, the cache is marked for refresh and activity
 * and deletion log records are written.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedulePremium.SDK.Schema;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.Framework.SDK;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo
{
	/// <summary>
	/// Each thread gets its own instance, cache and lazy creation, because the singleton field is
	/// thread-static.
	/// </summary>
	internal class ShiftPremiumPolicyDatePersistence : BaseEntityPersistence
	{
		#region Singleton

		private Dictionary<int, ShiftPremiumPolicyDate> dictionary;

		/// <summary>
		/// A thread-static field is not shared between threads, so the null check in Instance runs
		/// separately on every thread.
		/// </summary>
		[ThreadStatic]
		private static ShiftPremiumPolicyDatePersistence instance;

		public static ShiftPremiumPolicyDatePersistence Instance
		{
			get
			{
				if(instance==null)
				{
					instance=new ShiftPremiumPolicyDatePersistence();
				}
				return instance;
			}
		}

		/// <summary>
		/// Drops only the calling thread's instance and its cache; the next Instance call on that
		/// thread builds a fresh one.
		/// </summary>
		public static void KillInstance()
		{
			if(instance != null)
			{
				instance = null;
			}
		}

		#endregion
        
		/// <summary>
		/// Always true, so Read and both ReadAll overloads serve their results from the cached
		/// dictionary.
		/// </summary>
		private bool UseDictionary { get { return true; } }
        
		/// <summary>
		/// Reloads every row when the refresh check reports the cache stale or the cache has never
		/// been loaded. The refresh check is evaluated first, even when the cache is still null.
		/// </summary>
		private Dictionary<int, ShiftPremiumPolicyDate> GetDictionary(ConnectionWrapper connection)
		{
			if(UseDictionary == false)
			{
				ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
			}
			if(CheckIfDictionaryNeedsRefreshing(Schema.ShiftPremiumPolicyDate.LastUpdated) || dictionary == null)
			{
				dictionary = ReadDictionary(connection);
			}
			return dictionary;
		}

		private Dictionary<int, ShiftPremiumPolicyDate> ReadDictionary(ConnectionWrapper connection)
		{
			return ReadDictionary(connection, 0, string.Empty, string.Empty);
		}
		
		private Dictionary<int, ShiftPremiumPolicyDate> ReadDictionary(ConnectionWrapper connection, int id)
		{
			return ReadDictionary(connection, id, string.Empty, string.Empty);
		}

		/// <summary>
		/// Joins the IDs into a comma list, e.g. [3, 7] gives "3, 7" and the filter
		/// "ShiftPremiumPolicyID IN (3, 7)". An empty list would leave "IN ()", which is why
		/// ReadAll checks that parents is not empty first.
		/// </summary>
		private Dictionary<int, ShiftPremiumPolicyDate> ReadDictionary(ConnectionWrapper connection, string parentIDFieldName, List<int> parentIDList)
		{
			string parentIDListString = String.Empty;
			foreach(int ID in parentIDList)
			{
				if(parentIDListString.Length > 0) { parentIDListString += ", "; }
				parentIDListString += Formatter.FormatInteger(ID);
			}
			return ReadDictionary(connection, 0, parentIDFieldName, parentIDListString);
		}

		/// <summary>
		/// A nonzero id takes priority over the parent filter. With id 0 and no field name, no
		/// WHERE clause is added and every row is read. Only the id is passed as a parameter; the
		/// field name and ID list are formatted into the SQL text.
		/// </summary>
		private Dictionary<int, ShiftPremiumPolicyDate> ReadDictionary(ConnectionWrapper connection, int id, string parentIDFieldName, string parentIDListString)
		{
			string sqlCommand = string.Empty;
			sqlCommand += "SELECT * FROM [ShiftPremiumPolicyDate] ";
			if(id != 0)
			{
				sqlCommand += "WHERE [ShiftPremiumPolicyDate].ID = @id ";
			}
			else if(parentIDFieldName.Length > 0)
			{
				sqlCommand += String.Format("WHERE [ShiftPremiumPolicyDate].{0} IN ({1}) ", parentIDFieldName, parentIDListString);
			}

			CommandWrapper command = Sql.CreateCommand(sqlCommand, connection);
			if(id != 0)
			{ 
				command.AddParameter("@id", SqlDbType.Int).Value = id;
			}
			
			DataSet dataSet = Sql.ExecuteDataSet(command);
			Dictionary<int, ShiftPremiumPolicyDate> dictionary = new Dictionary<int, ShiftPremiumPolicyDate>();
			PopulateDictionary(dictionary, connection, Sql.GetTable(dataSet, 0));
			return dictionary;
		}
		
		/// <summary>
		/// A null table leaves the dictionary untouched. The setters mark each entity dirty, so the
		/// flag is cleared once all fields are read. If an ID appears twice, the first row wins.
		/// </summary>
		internal void PopulateDictionary(Dictionary<int, ShiftPremiumPolicyDate> dictionary, ConnectionWrapper connection, DataTable table)
		{
			if(table != null)
			{
				foreach(DataRow row in table.Rows)
				{
					ShiftPremiumPolicyDate entity = new ShiftPremiumPolicyDate();
					entity.ID = Sql.ReadInt(row, Schema.ShiftPremiumPolicyDate.ID);
					entity.ShiftPremiumPolicyID = Sql.ReadInt(row, Schema.ShiftPremiumPolicyDate.ShiftPremiumPolicyID);
					entity.Date = Sql.ReadDateTime(row, Schema.ShiftPremiumPolicyDate.Date);
					entity.DateCreated = Sql.ReadDateTime(row, Schema.ShiftPremiumPolicyDate.DateCreated);
					entity.LastUpdated = Sql.ReadDateTime(row, Schema.ShiftPremiumPolicyDate.LastUpdated);
					entity.DBRowVersion = Sql.ReadBinary(row, Schema.ShiftPremiumPolicyDate.DBRowVersion);
					entity.IsDirty = false;
					if(dictionary.ContainsKey(entity.ID) == false)
					{
						dictionary.Add(entity.ID, entity);
					}
				}
			}
		}

		/// <summary>
		/// Never returns null: for id 0 or an unknown ID it returns a new, empty entity. A found
		/// entity is a clone, so edits to it do not reach the cache until it is saved.
		/// </summary>
		internal ShiftPremiumPolicyDate Read(ConnectionWrapper connection, int id)
		{
			ShiftPremiumPolicyDate entity = new ShiftPremiumPolicyDate();
			if(id != 0)
			{
				if(UseDictionary)
				{
					Dictionary<int, ShiftPremiumPolicyDate> usingDictionary = GetDictionary(connection);
					if(usingDictionary.ContainsKey(id))
					{
						entity = usingDictionary[id].Clone();
						entity.IsDirty = false;
					}
				}
				else
				{
					Dictionary<int, ShiftPremiumPolicyDate> readDictionary = ReadDictionary(connection, id);
					if(readDictionary.ContainsKey(id))
					{
						entity = readDictionary[id];
					}
				}
			}
			return entity;
		}

		internal List<ShiftPremiumPolicyDate> ReadAll(ConnectionWrapper connection)
		{		
			List<ShiftPremiumPolicyDate> entities = new List<ShiftPremiumPolicyDate>();
			if(UseDictionary)
			{
				Dictionary<int, ShiftPremiumPolicyDate> usingDictionary = GetDictionary(connection);
				foreach(ShiftPremiumPolicyDate usingEntity in usingDictionary.Values)
				{
					ShiftPremiumPolicyDate entity = usingEntity.Clone();
					entity.IsDirty = false;
					entities.Add(entity);
				}
			}
			else
			{
				Dictionary<int, ShiftPremiumPolicyDate> readDictionary = ReadDictionary(connection);
				entities.AddRange(readDictionary.Values);
			}
			return entities;			
		}

		/// <summary>
		/// An empty parents list returns an empty list without touching the cache or the database.
		/// Otherwise every cached row is kept whose ShiftPremiumPolicyID matches one of the parent
		/// IDs.
		/// </summary>
		internal List<ShiftPremiumPolicyDate> ReadAll(ConnectionWrapper connection, List<ShiftPremiumPolicy> parents)
		{
			List<ShiftPremiumPolicyDate> entities = new List<ShiftPremiumPolicyDate>();
			if(parents.Count > 0)
			{
				List<int> parentIDList = new List<int>();
				foreach(ShiftPremiumPolicy parent in parents)
				{
					parentIDList.Add(parent.ID);
				}
				
				if(UseDictionary)
				{
					Dictionary<int, ShiftPremiumPolicyDate> usingDictionary = GetDictionary(connection);
					foreach(ShiftPremiumPolicyDate usingEntity in usingDictionary.Values)
					{
						if(parentIDList.Contains(usingEntity.ShiftPremiumPolicyID))
						{
							ShiftPremiumPolicyDate entity = usingEntity.Clone();
							entity.IsDirty = false;
							entities.Add(entity);
						}
					}
				}
				else
				{
					Dictionary<int, ShiftPremiumPolicyDate> readDictionary = ReadDictionary(connection, "ShiftPremiumPolicyID", parentIDList);
					entities.AddRange(readDictionary.Values);
				}
			}
			return entities;
		}
		
		/// <summary>
		/// Checks only that row is not null; entity must also be non-null. The flag is cleared last
		/// because the setters mark the entity dirty.
		/// </summary>
		internal void Populate(ShiftPremiumPolicyDate entity, ConnectionWrapper connection, DataRow row)
		{
			ArgumentValidation.CheckNull(row, "row");
			entity.ID = Sql.ReadInt(row, Schema.ShiftPremiumPolicyDate.ID);
			entity.ShiftPremiumPolicyID = Sql.ReadInt(row, Schema.ShiftPremiumPolicyDate.ShiftPremiumPolicyID);
			entity.Date = Sql.ReadDateTime(row, Schema.ShiftPremiumPolicyDate.Date);
			entity.DateCreated = Sql.ReadDateTime(row, Schema.ShiftPremiumPolicyDate.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(row, Schema.ShiftPremiumPolicyDate.LastUpdated);
			entity.DBRowVersion = Sql.ReadBinary(row, Schema.ShiftPremiumPolicyDate.DBRowVersion);
			entity.IsDirty = false;
		}

		/// <summary>
		/// Wraps the single entity in a list so that one save follows the same path as many.
		/// </summary>
		internal bool Save(ConnectionWrapper connection, ShiftPremiumPolicyDate entity)
		{
			List<ShiftPremiumPolicyDate> entities = new List<ShiftPremiumPolicyDate>();
			entities.Add(entity);
			return BulkSave(connection, entities);
		}

		internal bool BulkSave(ConnectionWrapper connection, List<ShiftPremiumPolicyDate> entities)
		{
			bool success = true;
			
			if(success)
			{
				// Only sets of at least 50 new entities, none marked for deletion, take the bulk
				// path; everything else goes through the adapter below.
				if(IsBulkInsertable(entities))
				{
					success &= BulkInsert(connection, entities);
				}
				else
				{
					Dictionary<int, ShiftPremiumPolicyDate> batchUpdateDictionary = new Dictionary<int, ShiftPremiumPolicyDate>();
					List<int> deletedIDList = new List<int>();
					DataTable batchDataTable = CreateBatchDataTable();
				
					foreach(ShiftPremiumPolicyDate entity in entities)
					{
						// Picks three cases: ID 0 and not deleted means insert, a nonzero ID
						// marked for deletion means delete, and a nonzero dirty ID means update.
						// New entities marked for deletion and clean existing ones are skipped.
						if((entity.ID == 0 && entity.MarkedForDeletion == false) || (entity.ID != 0 && entity.MarkedForDeletion) || (entity.ID != 0 && entity.MarkedForDeletion == false && entity.IsDirty))
						{
							// Once an ID has been queued for deletion, later entries with that ID
							// are ignored, so the same row is never deleted twice or updated after
							// being deleted.
							if(deletedIDList.Contains(entity.ID) == false)
							{
								int rowIndex = AddBatchDataTableRow(batchDataTable, entity);
								// The row index is the key that links each DataTable row back to
								// its entity once the adapter has run.
								batchUpdateDictionary.Add(rowIndex, entity);
								if(entity.MarkedForDeletion) { deletedIDList.Add(entity.ID); }
							}
						}
					}

					if(batchUpdateDictionary.Count > 0)
					{
						AdapterWrapper adapter = Sql.CreateAdapter(batchDataTable);
						adapter.SetInsertCommand(GenerateBatchInsertCommand(connection));
						adapter.SetUpdateCommand(GenerateBatchUpdateCommand(connection));
						adapter.SetDeleteCommand(GenerateBatchDeleteCommand(connection));
						success &= Sql.ExecuteAdapter(adapter);
						if(success)
						{
							if(RecordActivity) { StartActivityLog(); }
							foreach(DataRow row in batchDataTable.Rows)
							{
								if(row.HasErrors == false)
								{
									// For inserted rows, the insert command's output parameter has
									// written the new identity into the ID column. For example, an
									// entity with ID 0 whose row now reads 812 is logged as moving
									// from 0 to 812 and then takes ID 812.
									int rowIndex = Sql.ReadInt(row, BatchTableSchema.RowIndex);
									if(batchUpdateDictionary.ContainsKey(rowIndex))
									{
										if(RecordActivity) { AddActivityLogEntry(batchUpdateDictionary[rowIndex], "ShiftPremiumPolicyDate", batchUpdateDictionary[rowIndex].ID, Sql.ReadInt(row, Schema.ShiftPremiumPolicyDate.ID)); }
										batchUpdateDictionary[rowIndex].ID = Sql.ReadInt(row, Schema.ShiftPremiumPolicyDate.ID);
										batchUpdateDictionary[rowIndex].IsDirty = false;
									}
									else
									{
										ArgumentValidation.Fail("The dictionary [updateDictionary] does not contain a key for rowIndex [{0}].", rowIndex);
									}
								}
		                        else if(row.RowState == DataRowState.Deleted)
		                        {
			                        // A Deleted row's current values cannot be read in ADO.NET, so
			                        // the ID comes from the original version.
			                        int ID = Sql.ReadInt(row, Schema.ShiftPremiumPolicyDate.ID, DataRowVersion.Original);
									if(deletedIDList.Contains(ID))
									{
										deletedIDList.Remove(ID);
									}
								}
							}
							if(RecordActivity)
							{
								// Deleted entities are logged separately, with the same ID as both
								// old and new value, because their rows never reach the loop
								// above.
								foreach(ShiftPremiumPolicyDate entity in entities)
								{
									if(entity.MarkedForDeletion) 
									{
										AddActivityLogEntry(entity, "ShiftPremiumPolicyDate", entity.ID, entity.ID);
									}
								}
								success &= SaveActivityLog(connection);
							}
							success &= CreateDeletedDatabaseUpdatedLogRecords(connection, "ShiftPremiumPolicyDate", deletedIDList);
							// Marks the cache stale so the next read reloads the table and sees
							// the changes.
							if(UseDictionary) { ResetDictionaryLastRefreshed(); }
						}
					}
				}
			}
			return success;
		}

		/// <summary>
		/// Exploits the bulk insert ability of SqlClient to insert many entities very quickly.
		/// </summary>
		/// <param name="connection"></param>
		/// <param name="entities"></param>
		/// <returns></returns>
		private bool BulkInsert(ConnectionWrapper connection, List<ShiftPremiumPolicyDate> entities)
		{
			// Check the max ID in the table before we do anything.
			bool success = true;
			// The ID assignment below depends on this maximum being read before any rows are
			// written.
			int maxID = GetMaxID(connection, "ShiftPremiumPolicyDate");

			if(success)
			{
				// Build a DataTable of all the rows we want to insert.
				DataTable table = CreateBatchDataTable();
				foreach(ShiftPremiumPolicyDate entity in entities)
				{
					AddBatchDataTableRow(table, entity);
				}
				// The row index column is only used for batch updates, so remove it.
				table.Columns.Remove("RowIndex");

				// Runs inside the current transaction with a 180-second timeout.
				// SqlBulkCopyOptions.Default lacks KeepIdentity, so an identity ID column gets
				// values from the server rather than the zeros in the table.
				using(SqlBulkCopy bulkCopy = new SqlBulkCopy(connection.Connection, SqlBulkCopyOptions.Default, TransactionWrapper.GetTransaction()))
				{
					bulkCopy.BulkCopyTimeout = 180;
					bulkCopy.DestinationTableName = "ShiftPremiumPolicyDate";
					// Only ID, ShiftPremiumPolicyID and Date are mapped; DateCreated and
					// LastUpdated are left to the database.
					bulkCopy.ColumnMappings.Add(Schema.ShiftPremiumPolicyDate.ID.Name,Schema.ShiftPremiumPolicyDate.ID.Name);
					bulkCopy.ColumnMappings.Add(Schema.ShiftPremiumPolicyDate.ShiftPremiumPolicyID.Name,Schema.ShiftPremiumPolicyDate.ShiftPremiumPolicyID.Name);
					bulkCopy.ColumnMappings.Add(Schema.ShiftPremiumPolicyDate.Date.Name,Schema.ShiftPremiumPolicyDate.Date.Name);
					bulkCopy.WriteToServer(table);
					bulkCopy.Close();
				}

				// Get the max ID in the table now and make sure it's what we expect.
				int maxID2 = GetMaxID(connection, "ShiftPremiumPolicyDate");
				// Confirms that exactly the expected number of rows arrived. For example, with a
				// prior maximum of 100 and 60 entities, the new maximum must be 160.
				success = (maxID2 == maxID + entities.Count);
			}

			if(success)
			{
				// Now assign each entity its new ID.  We know that IDs are generated sequentially.
				if(RecordActivity) { StartActivityLog(); }
				for(int i = 0; i < entities.Count; i++)
				{
					// Continuing the example, entity 0 gets 101 and entity 59 gets 160. If the
					// count check failed, no IDs are assigned and the entities keep ID 0.
					int id = maxID + i + 1;
					if(RecordActivity) { AddActivityLogEntry(entities[i], "ShiftPremiumPolicyDate", entities[i].ID, id); }
					entities[i].ID = id;
					entities[i].IsDirty = false;
				}
				if(RecordActivity) { success &= SaveActivityLog(connection); }
			}

			// Make sure the dictionary refreshes the next time we read it.
			if(UseDictionary) { ResetDictionaryLastRefreshed(); }		
		
			return success;
		}
		
		/// <summary>
		/// Determines if the entities are bulk insertable.  There are some things beyond our control
		/// so if there is any doubt, we will play it safe and insert them one by one.
		/// </summary>
		/// <param name="entities">The entities to test.</param>
		/// <returns></returns>
		private bool IsBulkInsertable(List<ShiftPremiumPolicyDate> entities)
		{
			// Bulk inserting only pays off for larger sets of rows; 50 is the threshold.
			if(entities.Count < 50) { return false; }

			// Can't bulk insert if any of the rows already exist, or are marked for deletion.
			foreach(ShiftPremiumPolicyDate entity in entities)
			{
				// A nonzero ID means the row already exists, and deletions cannot go through
				// SqlBulkCopy; one such entity sends the whole set down the adapter path.
				if(entity.ID != 0 || entity.MarkedForDeletion) { return false; }
			}

			// If we've made it this far, then we can bulk insert.
			return true;
		}

		private bool RecordActivity { get { return true; } }

		/// <summary>
		/// LastUpdated comes from the server clock rather than the entity. DateCreated is not
		/// touched, and nothing is read back into the DataTable row.
		/// </summary>
		private CommandWrapper GenerateBatchUpdateCommand(ConnectionWrapper connection)
		{
			string cmd = @"UPDATE [ShiftPremiumPolicyDate] SET
	   ShiftPremiumPolicyID = @shiftPremiumPolicyID,
	   Date = @date,
	   LastUpdated = getdate()
WHERE ID = @id";
			
				
			CommandWrapper command = Sql.CreateCommand(cmd, connection);
			Sql.SetParameterSourceColumn(command, "@shiftPremiumPolicyID", Schema.ShiftPremiumPolicyDate.ShiftPremiumPolicyID);
			Sql.SetParameterSourceColumn(command, "@date", Schema.ShiftPremiumPolicyDate.Date);
			Sql.SetParameterSourceColumn(command, "@id", Schema.ShiftPremiumPolicyDate.ID);
			command.Command.UpdatedRowSource = UpdateRowSource.None;
			
			return command;
		}

		private CommandWrapper GenerateBatchInsertCommand(ConnectionWrapper connection)
		{
			string cmd = @"INSERT INTO [ShiftPremiumPolicyDate] (
	   ShiftPremiumPolicyID,
	   Date,
	   LastUpdated,
	   DateCreated
) VALUES
(
	   @shiftPremiumPolicyID,
	   @date,
	   getdate(),
	   getdate()
) SET @id = SCOPE_IDENTITY() ";
			
				
			CommandWrapper command = Sql.CreateCommand(cmd, connection);
			Sql.SetParameterSourceColumn(command, "@shiftPremiumPolicyID", Schema.ShiftPremiumPolicyDate.ShiftPremiumPolicyID);
			Sql.SetParameterSourceColumn(command, "@date", Schema.ShiftPremiumPolicyDate.Date);
			Sql.SetParameterSourceColumn(command, "@id", Schema.ShiftPremiumPolicyDate.ID, ParameterDirection.Output);
			command.Command.UpdatedRowSource = UpdateRowSource.OutputParameters;

			return command;
		}

		private CommandWrapper GenerateBatchDeleteCommand(ConnectionWrapper connection)
		{
			string cmd = @"DELETE FROM [ShiftPremiumPolicyDate] WHERE ID = @id ";
				
			CommandWrapper command = Sql.CreateCommand(cmd, connection);
			Sql.SetParameterSourceColumn(command, "@id", Schema.ShiftPremiumPolicyDate.ID);
			command.Command.UpdatedRowSource = UpdateRowSource.None;
			
			return command;
		}

		/// <summary>
		/// The RowIndex column is only for matching rows to entities; the other columns feed the
		/// command parameters.
		/// </summary>
		private DataTable CreateBatchDataTable()
		{
			DataTable dataTable = new DataTable();
			Sql.AddColumn(dataTable, BatchTableSchema.RowIndex);
			Sql.AddColumn(dataTable, Schema.ShiftPremiumPolicyDate.ID);
			Sql.AddColumn(dataTable, Schema.ShiftPremiumPolicyDate.ShiftPremiumPolicyID);
			Sql.AddColumn(dataTable, Schema.ShiftPremiumPolicyDate.Date);
			return dataTable;
		}
				
		private int AddBatchDataTableRow(DataTable batchDataTable, ShiftPremiumPolicyDate entity)
		{
			// The index is the row count before adding, so indexes run 0, 1, 2 and stay unique
			// within one table.
			int rowIndex = batchDataTable.Rows.Count;
			DataRow row = batchDataTable.NewRow();
			Sql.Write(row, BatchTableSchema.RowIndex, rowIndex);
			Sql.Write(row, Schema.ShiftPremiumPolicyDate.ID, entity.ID);
			Sql.Write(row, Schema.ShiftPremiumPolicyDate.ShiftPremiumPolicyID, entity.ShiftPremiumPolicyID);
			Sql.Write(row, Schema.ShiftPremiumPolicyDate.Date, entity.Date);
			batchDataTable.Rows.Add(row);
			// Accepting first puts the row in the Unchanged state. SetAdded and SetModified only
			// work on unchanged rows, and Delete then marks the row Deleted instead of discarding
			// a newly added one.
			row.AcceptChanges();
			if(entity.MarkedForDeletion)
			{
				row.Delete();
			}
			else if(entity.ID == 0)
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
