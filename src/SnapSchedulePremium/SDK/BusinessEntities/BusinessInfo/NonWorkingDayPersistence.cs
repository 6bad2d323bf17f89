/*
 * Loads and saves NonWorkingDay rows of the [NonWorkingDay] table through a per-thread singleton
 * that caches every row in a dictionary keyed by ID. Readers go through GetDictionary, which
 * reloads the whole table when the base-class refresh check asks for it or when nothing is cached
 * yet, and hand out clones flagged clean. Saves go to BulkInsert via SqlBulkCopy for large lists
 * of new entities, and otherwise to a DataAdapter batch whose row states pick the insert, update
 * or delete command. After a successful write, new IDs are copied back onto the entities and the
 * cache refresh marker is reset.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;

using TORSATRA.SnapSchedulePremium.SDK.Schema;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.BusinessInfo
{
	internal class NonWorkingDayPersistence : BaseEntityPersistence
	{
		#region Private Fields

		/// <summary>
		/// Cache of every NonWorkingDay row keyed by ID. It is null until the first GetDictionary
		/// call and is replaced as a whole on each reload.
		/// </summary>
		private Dictionary<int, NonWorkingDay> dictionary;

		#endregion

		#region Singleton Instance

		/// <summary>
		/// Because the field is ThreadStatic, each thread gets its own instance and therefore its
		/// own cache.
		/// </summary>
		[ThreadStatic()]
		private static NonWorkingDayPersistence instance;

		/// <summary>
		/// The instance is created lazily on first access from the current thread.
		/// </summary>
		public static NonWorkingDayPersistence Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new NonWorkingDayPersistence();
				}
				return instance;
			}
		}

		/// <summary>
		/// Only the calling thread's instance is cleared, and its cache goes with it. The next
		/// Instance call on this thread builds a fresh object with a null dictionary, which forces
		/// a reload.
		/// </summary>
		public static void KillInstance()
		{
			if (instance != null)
			{
				instance = null;
			}
		}

		#endregion

		#region Dictionary Support

		private Boolean UseDictionary
		{
			get { return true; }
		}

		private Dictionary<int, NonWorkingDay> GetDictionary(ConnectionWrapper connection)
		{
			if (UseDictionary == false)
			{
				ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
			}

			// The null check covers the first call on an instance. Otherwise a reload happens only
			// when the base-class check against the LastUpdated column asks for one, and each
			// reload reads the whole table.
			if (CheckIfDictionaryNeedsRefreshing(Schema.NonWorkingDay.LastUpdated) || dictionary == null)
			{
				dictionary = ReadDictionary(connection);
			}
			return dictionary;
		}

		private Dictionary<int, NonWorkingDay> ReadDictionary(ConnectionWrapper connection)
		{
			return ReadDictionary(connection, 0, string.Empty, string.Empty);
		}

		private Dictionary<int, NonWorkingDay> ReadDictionary(ConnectionWrapper connection, int id)
		{
			return ReadDictionary(connection, id, string.Empty, string.Empty);
		}

		private Dictionary<int, NonWorkingDay> ReadDictionary(ConnectionWrapper connection, string parentIDFieldName, List<int> parentIDList)
		{
			string parentIDListString = string.Empty;
			// Builds a comma-separated list for the IN clause: IDs 3, 7 and 12 become "3, 7, 12".
			// The separator is added only before the second and later items.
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

		private Dictionary<int, NonWorkingDay> ReadDictionary(ConnectionWrapper connection, int id, string parentIDFieldName, string parentIDListString)
		{
			string sql = string.Empty;
			sql += "SELECT * FROM [NonWorkingDay] ";
			// A nonzero id takes precedence, then a parent field name; with neither, every row is
			// selected. Throughout this class an ID of zero means "no id".
			if (id != 0)
  			{
  				sql += "WHERE [NonWorkingDay].ID = @id ";
  			}
			else if (parentIDFieldName.Length > 0)
			{
				sql += string.Format("WHERE [NonWorkingDay].{0} IN ({1}) ", parentIDFieldName, parentIDListString);
			}

			CommandWrapper command = Sql.CreateCommand(sql, connection);
			if (id != 0)
			{
				command.AddParameter("@id", SqlDbType.Int).Value = id;
			}

			DataSet set = Sql.ExecuteDataSet(command);
			Dictionary<int, NonWorkingDay> dictionary = new Dictionary<int, NonWorkingDay>();
			PopulateDictionary(dictionary, connection, Sql.GetTable(set, 0));

			return dictionary;
		}
  
		internal void PopulateDictionary(Dictionary<int, NonWorkingDay> dictionary, ConnectionWrapper connection, DataTable table)
		{
			if (table != null)
			{
				foreach (DataRow row in table.Rows)
				{
					NonWorkingDay entity;
					entity = new NonWorkingDay();
					entity.ID = Sql.ReadInt(row, Schema.NonWorkingDay.ID);
					entity.BusinessInformationID = Sql.ReadInt(row, Schema.NonWorkingDay.BusinessInformationID);
					entity.Description = Sql.ReadString(row, Schema.NonWorkingDay.Description);
					entity.Date = Sql.ReadDateTime(row, Schema.NonWorkingDay.Date);
					entity.DateCreated = Sql.ReadDateTime(row, Schema.NonWorkingDay.DateCreated);
					entity.LastUpdated = Sql.ReadDateTime(row, Schema.NonWorkingDay.LastUpdated);
					entity.DBRowVersion = Sql.ReadBinary(row, Schema.NonWorkingDay.DBRowVersion);
					entity.IsDirty = false;
					
					// If the same ID appears twice, the first row is kept and later ones are
					// ignored instead of throwing.
					if (! dictionary.ContainsKey(entity.ID))
					{
						dictionary.Add(entity.ID, entity);
					}
				}
			}
		}
		
		#endregion

		#region Reader Methods

		/// <summary>
		/// Returns a new, empty NonWorkingDay rather than null when id is 0 or no row has that ID,
		/// so callers must check the ID. A found entity is the result of Clone, not the cached
		/// object itself.
		/// </summary>
		internal NonWorkingDay Read(ConnectionWrapper connection, int id)
		{
			NonWorkingDay entity = new NonWorkingDay();

			if (id != 0)
			{
				if (UseDictionary == true)
				{
					Dictionary<int, NonWorkingDay> dictionary = GetDictionary(connection);
					if (dictionary.ContainsKey(id))
					{
						entity = dictionary[id].Clone();
						entity.IsDirty = false;
					}
				}
				else
				{
					Dictionary<int, NonWorkingDay> dictionary = ReadDictionary(connection, id);
					if (dictionary.ContainsKey(id))
					{
						entity = dictionary[id];
					}
				}
			}
			return entity;
		}

		internal List<NonWorkingDay> ReadAll(ConnectionWrapper connection)
		{
			List<NonWorkingDay> entityList = new List<NonWorkingDay>();

			if (UseDictionary == true)
			{
				Dictionary<int, NonWorkingDay> dictionary = GetDictionary(connection);

				foreach (NonWorkingDay baseEntity in dictionary.Values)
				{
					NonWorkingDay entity = baseEntity.Clone();
					entity.IsDirty = false;
					entityList.Add(entity);
				}
			}
			else
			{
				Dictionary<int, NonWorkingDay> dictionary = ReadDictionary(connection);
				entityList.AddRange(dictionary.Values);
			}

			return entityList;
		}

		internal List<NonWorkingDay> ReadAll(ConnectionWrapper connection, List<BusinessInformation> parents)
		{
			List<NonWorkingDay> entityList = new List<NonWorkingDay>();

      		// With no parents nothing is read, and an empty list is returned.
      		if (parents.Count > 0)
      		{
				List<int> parentIDList = new List<int>();
				foreach (BusinessInformation parent in parents)
				{
					parentIDList.Add(parent.ID);
				}

				if (UseDictionary == true)
				{
					Dictionary<int, NonWorkingDay> dictionary = GetDictionary(connection);
					foreach (NonWorkingDay baseEntity in dictionary.Values)
					{
						// Filtering happens in memory against the cached full table, with a linear
						// Contains scan for each entity.
						if (parentIDList.Contains(baseEntity.BusinessInformationID))
						{
							NonWorkingDay entity = baseEntity.Clone();
							entity.IsDirty = false;
							entityList.Add(entity);
						}
					}
				}
				else
				{
					Dictionary<int, NonWorkingDay> dictionary = ReadDictionary(connection, "BusinessInformationID", parentIDList);
					entityList.AddRange(dictionary.Values);
				}
			}

			return entityList;
		}

		/// <summary>
		/// Uses the same column mapping as PopulateDictionary, but fills an entity the caller
		/// supplies; row must not be null.
		/// </summary>
		internal void Populate(NonWorkingDay entity, ConnectionWrapper connection, DataRow row)
		{
			ArgumentValidation.CheckNull(row, "row");
			
			entity.ID = Sql.ReadInt(row, Schema.NonWorkingDay.ID);
			entity.BusinessInformationID = Sql.ReadInt(row, Schema.NonWorkingDay.BusinessInformationID);
			entity.Description = Sql.ReadString(row, Schema.NonWorkingDay.Description);
			entity.Date = Sql.ReadDateTime(row, Schema.NonWorkingDay.Date);
			entity.DateCreated = Sql.ReadDateTime(row, Schema.NonWorkingDay.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(row, Schema.NonWorkingDay.LastUpdated);
			entity.DBRowVersion = Sql.ReadBinary(row, Schema.NonWorkingDay.DBRowVersion);
			entity.IsDirty = false;
		}

		#endregion

		#region Save to Database Methods

		/// <summary>
		/// Wraps the single entity in a list so it follows BulkSave's rules. One entity is below
		/// the bulk threshold, so it always takes the adapter batch path.
		/// </summary>
		internal Boolean Save(ConnectionWrapper connection, NonWorkingDay entity)
		{
			List<NonWorkingDay> entityList = new List<NonWorkingDay>();
			entityList.Add(entity);
			return BulkSave(connection, entityList);
		}

		internal Boolean BulkSave(ConnectionWrapper connection, List<NonWorkingDay> entities)
		{
			Boolean success = true;

			if (success)
			{
				if (IsBulkInsertable(entities) == true)
				{
					success &= BulkInsert(connection, entities);
				}
				else
				{
					Dictionary<int, NonWorkingDay> updateDictionary = new Dictionary<int, NonWorkingDay>(); 
					List<int> deletedIDs = new List<int>();
            
					DataTable batchTable = this.CreateBatchDataTable();
					foreach (NonWorkingDay entity in entities)
					{
						// Selects the entities that need work: new and not deleted (insert),
						// existing and marked for deletion (delete), and existing, not deleted and
						// dirty (update). A new entity marked for deletion and a clean existing
						// entity are skipped.
						if (((entity.ID == 0) && (entity.MarkedForDeletion == false)) ||
							((entity.ID != 0) && (entity.MarkedForDeletion == true)) ||
							((entity.ID != 0) && (entity.MarkedForDeletion == false) && (entity.IsDirty == true)))
						{
							// Stops the same existing ID from being queued for deletion twice.
							// Only deleted IDs are ever added to deletedIDs, and those are nonzero
							// here, so new entities with ID 0 are never blocked.
							if (! deletedIDs.Contains(entity.ID))
							{
								int index = this.AddBatchDataTableRow(batchTable, entity);
								// The key is the row's RowIndex, so after the adapter runs each
								// remaining row can be matched back to its entity.
								updateDictionary.Add(index, entity);

								if (entity.MarkedForDeletion == true)
								{
									deletedIDs.Add(entity.ID);
								}
							}
						}
					}

					if (updateDictionary.Count > 0)
					{
						AdapterWrapper adapter = Sql.CreateAdapter(batchTable);
						adapter.SetInsertCommand(GenerateBatchInsertCommand(connection));
						adapter.SetUpdateCommand(GenerateBatchUpdateCommand(connection));
						adapter.SetDeleteCommand(GenerateBatchDeleteCommand(connection));
						// The adapter chooses a command per row by state: Added rows use the
						// insert command, Modified rows the update command and Deleted rows the
						// delete command.
						success &= Sql.ExecuteAdapter(adapter);

						if (success)
						{
							if (RecordActivity)
							{
								StartActivityLog();
							}
							foreach (DataRow row in batchTable.Rows)
							{
								if (row.HasErrors == false)
								{
									int rowIndex = Sql.ReadInt(row, BatchTableSchema.RowIndex);
									if (updateDictionary.ContainsKey(rowIndex))
									{
										if (RecordActivity)
										{
											this.AddActivityLogEntry(updateDictionary[rowIndex], "NonWorkingDay", updateDictionary[rowIndex].ID, Sql.ReadInt(row, Schema.NonWorkingDay.ID));
										}
										// For inserted rows, the ID column now holds the identity
										// value returned through the @id output parameter; for
										// updated rows it is unchanged.
										updateDictionary[rowIndex].ID = Sql.ReadInt(row, Schema.NonWorkingDay.ID);
										updateDictionary[rowIndex].IsDirty = false;	
									}
									else
									{
										ArgumentValidation.Fail("The dictionary [updateDictionary] does not contain a key for rowIndex [{0}].", rowIndex);
									}
								}
								else if (row.RowState == DataRowState.Deleted)
								{
									// A deleted row's current version cannot be read, so the ID
									// comes from the Original version. A row reaching this branch
									// has errors, so its delete did not succeed, and its ID is
									// removed so deletedIDs lists only deletes that did not fail.
									int id = Sql.ReadInt(row, Schema.NonWorkingDay.ID, DataRowVersion.Original);
									if (deletedIDs.Contains(id))
									{
										deletedIDs.Remove(id);
									}
								}
							}

							if (RecordActivity)
							{
								foreach (NonWorkingDay entity in entities)
								{
									if (entity.MarkedForDeletion == true)
									{
										this.AddActivityLogEntry(entity, "NonWorkingDay", entity.ID, entity.ID);
									}
								}
								success &= this.SaveActivityLog(connection);	
							}

							// The remaining deletedIDs are passed to the base class to write
							// delete log records for the NonWorkingDay table.
							success &= this.CreateDeletedDatabaseUpdatedLogRecords(connection, "NonWorkingDay", deletedIDs);

							// This runs only after a successful adapter call; a failed batch
							// leaves the refresh marker untouched.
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

		private Boolean BulkInsert(ConnectionWrapper connection, List<NonWorkingDay> entities)
		{
			Boolean success = true;

			// remember the max ID before inserting so the new IDs can be derived from it
			int startingMaxID = GetMaxID(connection, "NonWorkingDay");
			
			if (success)
			{
				DataTable batchTable = this.CreateBatchDataTable();
				foreach (NonWorkingDay entity in entities)
				{
					this.AddBatchDataTableRow(batchTable, entity);
				}
				// The RowIndex helper column is dropped before the copy, so the table holds only
				// entity columns.
				batchTable.Columns.Remove("RowIndex");

				
				// Runs inside the transaction from TransactionWrapper, so the copy commits or
				// rolls back together with the rest of the work. The timeout is 180 seconds.
				using (SqlBulkCopy sbc = new SqlBulkCopy(connection.Connection, SqlBulkCopyOptions.Default, TransactionWrapper.GetTransaction()))
				{
					sbc.BulkCopyTimeout = 180;
					sbc.DestinationTableName = "NonWorkingDay";
					// ID is mapped, but without SqlBulkCopyOptions.KeepIdentity the server assigns
					// identity values and ignores the zeros sent here. LastUpdated and DateCreated
					// are not mapped.
					sbc.ColumnMappings.Add(Schema.NonWorkingDay.ID.Name, Schema.NonWorkingDay.ID.Name);
					sbc.ColumnMappings.Add(Schema.NonWorkingDay.BusinessInformationID.Name, Schema.NonWorkingDay.BusinessInformationID.Name);
					sbc.ColumnMappings.Add(Schema.NonWorkingDay.Description.Name, Schema.NonWorkingDay.Description.Name);
					sbc.ColumnMappings.Add(Schema.NonWorkingDay.Date.Name, Schema.NonWorkingDay.Date.Name);
					sbc.WriteToServer(batchTable);
					sbc.Close();
				}
				
				// check to see what the max ID of the table is so we can use that to do a count
				int endingMaxID = GetMaxID(connection, "NonWorkingDay");
				// Success requires the max ID to grow by exactly the entity count: a start of 100
				// with 60 entities must end at 160. Any other insert during the copy, or a gap in
				// the new identities, makes this false, and then no IDs are assigned.
				success = (endingMaxID == (startingMaxID + entities.Count));
			}

			if (success)
			{
				if (RecordActivity)
				{
					this.StartActivityLog();
				}
				
				for (int index = 0; index < entities.Count; index++)
				{
					// IDs are derived by list position: with startingMaxID 100, the first entity
					// gets 101 and the sixtieth gets 160. This assumes rows received identities in
					// list order.
					int id = (startingMaxID + index + 1);

					if (RecordActivity)
					{
						this.AddActivityLogEntry(entities[index], "NonWorkingDay", entities[index].ID, id);
					}
					
					entities[index].ID = (id);
					entities[index].IsDirty = false;
				}

				if (RecordActivity)
				{
					success &= this.SaveActivityLog(connection);	
				}
			}
			

			// Unlike the batch path in BulkSave, this resets the refresh marker even when the ID
			// check failed.
			if (UseDictionary)
			{
				ResetDictionaryLastRefreshed();
			}

			return success;
		}
		
		#endregion

		#region Bulk Insert Routines

		/// <summary>
		/// Bulk copy is chosen only for at least 50 entities that are all new and none marked for
		/// deletion. For example, 49 new entities, or 60 entities with one existing ID, go through
		/// the adapter batch instead.
		/// </summary>
		private Boolean IsBulkInsertable(List<NonWorkingDay> entities)
		{
			// Need enough rows that it makes sense to use the bulk copy
			if (entities.Count < 50)
			{
				return false;
			}

			foreach (NonWorkingDay entity in entities)
			{
				if (entity.ID != 0 || entity.MarkedForDeletion)
				{
					return false;
				}
			}
			
			return true;
		}

		#endregion

		#region Batch Update Commands

		/// <summary>
		/// This always returns false as written, so every activity-log branch in the save methods
		/// is skipped.
		/// </summary>
		private Boolean RecordActivity
		{
			get
			{
				return false;
			}
		}
	
		private CommandWrapper GenerateBatchUpdateCommand(ConnectionWrapper connection)
		{
			string sql = "";

			sql += "UPDATE [NonWorkingDay] SET ";
			sql += "   BusinessInformationID = @businessInformationID, ";
			sql += "   Description = @description, ";
			sql += "   Date = @date, ";
			// LastUpdated comes from the server clock, and DateCreated is not changed by an
			// update.
			sql += "   LastUpdated = getdate() ";
			sql += "WHERE ID = @id";
			
			CommandWrapper command = Sql.CreateCommand(sql, connection);
			Sql.SetParameterSourceColumn(command, "@businessInformationID", Schema.NonWorkingDay.BusinessInformationID);
			Sql.SetParameterSourceColumn(command, "@description", Schema.NonWorkingDay.Description);
			Sql.SetParameterSourceColumn(command, "@date", Schema.NonWorkingDay.Date);
			Sql.SetParameterSourceColumn(command, "@id", Schema.NonWorkingDay.ID);

			// Nothing is copied back from an update, so the row keeps the ID it was sent with.
			command.Command.UpdatedRowSource = UpdateRowSource.None;

			return command;
		}
		
		private CommandWrapper GenerateBatchInsertCommand(ConnectionWrapper connection)
		{
			string sql = "";

			sql += "INSERT INTO [NonWorkingDay] ";
			sql += "(";
			sql += "   BusinessInformationID, ";
			sql += "   Description, ";
			sql += "   Date, ";
			sql += "   LastUpdated, ";
			sql += "   DateCreated";
			sql += ") ";
			sql += "VALUES\t";
			sql += "( ";
			sql += "   @businessInformationID, ";
			sql += "   @description, ";
			sql += "   @date, ";
			sql += "   getdate(), ";
			sql += "   getdate()";
			sql += ") ";

			// SCOPE_IDENTITY gives the identity created by this INSERT in the current scope, and
			// it is written to the output parameter @id.
			sql += "SET @id = SCOPE_IDENTITY() ";
			
			CommandWrapper command = Sql.CreateCommand(sql, connection);
			Sql.SetParameterSourceColumn(command, "@businessInformationID", Schema.NonWorkingDay.BusinessInformationID);
			Sql.SetParameterSourceColumn(command, "@description", Schema.NonWorkingDay.Description);
			Sql.SetParameterSourceColumn(command, "@date", Schema.NonWorkingDay.Date);
			Sql.SetParameterSourceColumn(command, "@id", Schema.NonWorkingDay.ID, ParameterDirection.Output);

			// OutputParameters makes the adapter copy @id back into the row's ID column, which
			// BulkSave then reads to update the entity.
			command.Command.UpdatedRowSource = UpdateRowSource.OutputParameters;

			return command;
		}
		
		private CommandWrapper GenerateBatchDeleteCommand(ConnectionWrapper connection)
		{
			string sql = "";
			sql += "DELETE FROM [NonWorkingDay] WHERE ID = @id ";
			
			CommandWrapper command = Sql.CreateCommand(sql, connection);
			Sql.SetParameterSourceColumn(command, "@id", Schema.NonWorkingDay.ID);

			command.Command.UpdatedRowSource = UpdateRowSource.None;

			return command;
		}


		/// <summary>
		/// Both save paths share this column set. The RowIndex column exists only to map adapter
		/// rows back to their entities.
		/// </summary>
		private DataTable CreateBatchDataTable()
		{
			DataTable batchTable = new DataTable();

			Sql.AddColumn(batchTable, BatchTableSchema.RowIndex);
			Sql.AddColumn(batchTable, Schema.NonWorkingDay.ID);
			Sql.AddColumn(batchTable, Schema.NonWorkingDay.BusinessInformationID);
			Sql.AddColumn(batchTable, Schema.NonWorkingDay.Description);
			Sql.AddColumn(batchTable, Schema.NonWorkingDay.Date);
			
			return batchTable;
		}

		private int AddBatchDataTableRow(DataTable batchDataTable, NonWorkingDay entity)
		{
			// The row index equals the row count before this row is added, giving 0, 1, 2 and so
			// on in insertion order.
			int rowIndex = batchDataTable.Rows.Count;
			DataRow row = batchDataTable.NewRow();

			Sql.Write(row, BatchTableSchema.RowIndex, rowIndex);
			Sql.Write(row, Schema.NonWorkingDay.ID, entity.ID);
			Sql.Write(row, Schema.NonWorkingDay.BusinessInformationID, entity.BusinessInformationID);
			Sql.Write(row, Schema.NonWorkingDay.Description, entity.Description);
			Sql.Write(row, Schema.NonWorkingDay.Date, entity.Date);
			
			batchDataTable.Rows.Add(row);
			// AcceptChanges first puts the row in the Unchanged state, which SetAdded and
			// SetModified require. Calling Delete on an Unchanged row marks it Deleted instead of
			// removing it, as Delete would for an Added row. The resulting state tells the adapter
			// which command to run.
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
