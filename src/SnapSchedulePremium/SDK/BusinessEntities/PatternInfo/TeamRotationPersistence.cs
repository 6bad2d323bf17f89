/*
 * Loads and saves TeamRotation records against the TeamRotation table and keeps a per-thread
 * dictionary of all rows keyed by ID. Reads go through GetDictionary, which rereads the whole
 * table through ReadDictionary when the dictionary is null or the base-class refresh check on
 * LastUpdated returns true; Read and ReadAll hand out clones of the cached entities. Saves go
 * through BulkSave. A batch of at least 50 new, undeleted entities is written with SqlBulkCopy in
 * BulkInsert. Any other batch is staged in a DataTable whose row states make a data adapter choose
 * insert, update or delete. After a successful write, entities receive their database IDs and are
 * marked clean, activity log entries are saved, and the dictionary refresh state is reset.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.EmployeeInfo;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.PatternInfo;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo;
using TORSATRA.SnapSchedulePremium.SDK.Schema;
using TORSATRA.SqlDriver.SDK;
namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.PatternInfo
{
	internal class TeamRotationPersistence : BaseEntityPersistence
	{
		#region "Goodies"
		#region "Singleton Creation"
		/// <summary>
		/// Because the field is thread-static, each thread lazily builds its own instance and so
		/// keeps its own cached dictionary.
		/// </summary>
		[ThreadStatic]
		private static TeamRotationPersistence instance;
		
		public static TeamRotationPersistence Instance
		{
			get {
				if (instance == null) {
					instance = new TeamRotationPersistence(); 
				}
				return instance;
			}
		}
		/// <summary>
		/// Clears only the calling thread's instance. The next Instance access builds a new one,
		/// which starts with a null dictionary.
		/// </summary>
		public static void KillInstance()
		{
			if (instance != null)
			{
				instance = null;
			}
		}

		#endregion
		/// <summary>
		/// Cache of every TeamRotation row keyed by ID, null until the first GetDictionary call.
		/// Read and ReadAll give callers clones, never these entries themselves.
		/// </summary>
		private Dictionary<int, TeamRotation> dictionary;

		/// <summary>
		/// Hard-wired to true, so the branches in Read and ReadAll that query the database on every
		/// call are not taken.
		/// </summary>
		private bool UseDictionary
		{
			get {
				return true;
			}
		}
		
		private Dictionary<int, TeamRotation> GetDictionary(ConnectionWrapper connection)
		{
			if (!UseDictionary) {
				ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
			}
			
			// The null test covers the first call. After that the whole table is reread whenever
			// the refresh check on TeamRotation.LastUpdated returns true, and the old dictionary
			// object is replaced rather than updated.
			if (CheckIfDictionaryNeedsRefreshing(Schema.TeamRotation.LastUpdated) || 
			    dictionary == null) {
				dictionary = ReadDictionary(connection);
			}
			return dictionary;
		}
		private Dictionary<int, TeamRotation> ReadDictionary(ConnectionWrapper connection)
		{
			// An id of 0 with an empty field name produces a query with no WHERE clause, so every
			// row is loaded.
			return ReadDictionary(connection, 0, string.Empty, string.Empty);
		}
		private Dictionary<int, TeamRotation> ReadDictionary(ConnectionWrapper connection, int id)
		{
			return ReadDictionary(connection, id, string.Empty, string.Empty);
		}
		private Dictionary<int, TeamRotation> ReadDictionary(ConnectionWrapper connection, string parentIDFieldName, List<int> parentIDList)
		{
			string parentIDListString = string.Empty;
			// Joins the IDs with commas, so a list of 3, 7 and 12 becomes "3, 7, 12"; an empty
			// list gives an empty string.
			foreach (int value in parentIDList)
			{
				if (parentIDListString.Length > 0)
				{
					parentIDListString += ", ";
				}
				parentIDListString += Formatter.FormatInteger(value);
			}
			return ReadDictionary(connection, 0, parentIDFieldName, parentIDListString);
		}
		private Dictionary<int, TeamRotation> ReadDictionary(ConnectionWrapper connection, int id, string parentIDFieldName, string parentIDListString)
		{
			string storedProcedure = string.Empty;
			storedProcedure += "SELECT * FROM [TeamRotation] ";
			// A nonzero id wins and filters by primary key, ignoring any parent field. The IN
			// filter applies only when id is 0 and a field name is given.
			if (id != 0) {
				storedProcedure += "WHERE [TeamRotation].ID = @id ";
			}
			else if (parentIDFieldName.Length > 0)
			{
				// Closing brackets in the field name are doubled so that the name stays inside its
				// [ ] quoting.
				storedProcedure += 
					string.Format(
						"WHERE [TeamRotation].[{0}] IN ({1}) ",
						parentIDFieldName.Replace("]", "]]"),
						parentIDListString);
			}
			
			
			CommandWrapper command = Sql.CreateCommand(storedProcedure, connection);
			// The parameter is added only in the case where the WHERE clause refers to @id.
			if (id != 0) {
				command.AddParameter("@id", SqlDbType.Int).Value = id;
			}
			DataSet dataSet = Sql.ExecuteDataSet(command);
			
			Dictionary<int, TeamRotation> result = 
				new Dictionary<int, TeamRotation>();
			PopulateDictionary(
				result, connection, 
				Sql.GetTable(dataSet, 0));
			return result;
		}
		/// <summary>
		/// Populate TeamRotation dictionary with a rows from TeamRotation table.
		/// </summary>
		internal void PopulateDictionary(Dictionary<int, TeamRotation> dictionary, ConnectionWrapper connection, DataTable table)
		{
			// A null table leaves the dictionary unchanged. When several rows share an ID, only
			// the first one is kept.
			if (table != null) {
				foreach (DataRow row in table.Rows)
				{
					TeamRotation temp = new TeamRotation();
					temp.ID = Sql.ReadInt(row, Schema.TeamRotation.ID);
					temp.Description = Sql.ReadString(row, Schema.TeamRotation.Description);
					// Only the pattern's ID is set here; none of the pattern's other data is
					// loaded.
					temp.ShiftPattern = new ShiftPattern(Sql.ReadInt(row, Schema.TeamRotation.ShiftPatternID));
					temp.WeekStartDay = Sql.ReadInt(row, Schema.TeamRotation.WeekStartDay);
					temp.RotationCount = Sql.ReadInt(row, Schema.TeamRotation.RotationCount);
					temp.Notes = Sql.ReadString(row, Schema.TeamRotation.Notes);
					temp.DateCreated = Sql.ReadDateTime(row, Schema.TeamRotation.DateCreated);
					temp.LastUpdated = Sql.ReadDateTime(row, Schema.TeamRotation.LastUpdated);
					temp.DBRowVersion = Sql.ReadBinary(row, Schema.TeamRotation.DBRowVersion);
					// Marking the entity clean means BulkSave will not treat a freshly loaded,
					// unchanged entity as an update.
					temp.IsDirty = false;
					if (!dictionary.ContainsKey(temp.ID)) {
						dictionary.Add(temp.ID, temp);
					}
				}
			}
		}
		
		/// <summary>
		/// Returns a new default TeamRotation instead of null when id is 0 or is not found.
		/// </summary>
		internal TeamRotation Read(ConnectionWrapper connection, int id)
		{
			TeamRotation result = new TeamRotation();
			if (id != 0) {
				if (UseDictionary) {
					Dictionary<int, TeamRotation> dictionary = GetDictionary(connection);
					if (dictionary.ContainsKey(id))
					{
						// The clone lets callers edit the result without touching the cache until
						// they save it.
						result = dictionary[id].Clone();
						result.IsDirty = false;
					}
				}
				else {
					Dictionary<int, TeamRotation> dictionary = 
						ReadDictionary(connection, id);
					if (dictionary.ContainsKey(id))
					{
						result = dictionary[id];
					}
				}
			}
			return result;
		}
		
		/// <summary>
		/// The list follows the dictionary's enumeration order, and each element is a clean clone.
		/// </summary>
		internal List<TeamRotation> ReadAll(ConnectionWrapper connection)
		{
			List<TeamRotation> entityList = new List<TeamRotation>();
			if (UseDictionary) {
				Dictionary<int, TeamRotation> dictionary = GetDictionary(connection);
				foreach (TeamRotation e in dictionary.Values) {
					TeamRotation clone = e.Clone();
					clone.IsDirty = false;
					entityList.Add(clone);
				}
			} else {
				Dictionary<int, TeamRotation> dictionary = 
					ReadDictionary(connection);
				entityList.AddRange(dictionary.Values);
			}
			return entityList;
		}
		/// <summary>
		/// Fills in <paramref name="entity" /> with the info contained in the DataRow, <paramref name="row" />.
		/// </summary>
		internal void Populate(TeamRotation entity, ConnectionWrapper connection, DataRow row)
		{
			ArgumentValidation.CheckNull(row, "row");
			
			entity.ID = Sql.ReadInt(row, Schema.TeamRotation.ID);
			entity.Description = Sql.ReadString(row, Schema.TeamRotation.Description);
			// Unlike PopulateNoChildren, this replaces ShiftPattern with a new object holding only
			// the row's ShiftPatternID.
			entity.ShiftPattern = new ShiftPattern(Sql.ReadInt(row, Schema.TeamRotation.ShiftPatternID));
			entity.WeekStartDay = Sql.ReadInt(row, Schema.TeamRotation.WeekStartDay);
			entity.RotationCount = Sql.ReadInt(row, Schema.TeamRotation.RotationCount);
			entity.Notes = Sql.ReadString(row, Schema.TeamRotation.Notes);
			entity.DateCreated = Sql.ReadDateTime(row, Schema.TeamRotation.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(row, Schema.TeamRotation.LastUpdated);
			entity.DBRowVersion = Sql.ReadBinary(row, Schema.TeamRotation.DBRowVersion);
			entity.IsDirty = false;			
		}

		/// <summary>
		/// Leaves entity.ShiftPattern as it was. AddBatchDataTableRow reads entity.ShiftPattern.ID,
		/// so an entity filled only by this method needs its ShiftPattern set before it is saved.
		/// </summary>
		internal void PopulateNoChildren(TeamRotation entity, DataRow row)
		{
			ArgumentValidation.CheckNull(row, "row");
			
			entity.ID = Sql.ReadInt(row, Schema.TeamRotation.ID);
			entity.Description = Sql.ReadString(row, Schema.TeamRotation.Description);
			entity.WeekStartDay = Sql.ReadInt(row, Schema.TeamRotation.WeekStartDay);
			entity.RotationCount = Sql.ReadInt(row, Schema.TeamRotation.RotationCount);
			entity.Notes = Sql.ReadString(row, Schema.TeamRotation.Notes);
			entity.DateCreated = Sql.ReadDateTime(row, Schema.TeamRotation.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(row, Schema.TeamRotation.LastUpdated);
			entity.DBRowVersion = Sql.ReadBinary(row, Schema.TeamRotation.DBRowVersion);
			entity.IsDirty = false;			
		}

		/// <summary>
		/// A one-element list is always under the bulk-insert minimum of 50, so a single save goes
		/// through the adapter path.
		/// </summary>
		internal bool Save(ConnectionWrapper connection, TeamRotation entity)
		{
			List<TeamRotation> list = new List<TeamRotation>();
			list.Add(entity);
			return BulkSave(connection, list);
		}
		
		internal bool BulkSave(ConnectionWrapper connection, List<TeamRotation> entities) 
		{
			bool result = true;

			if (result) {
				if (IsBulkInsertable(entities)) {
					result &= BulkInsert(connection, entities);
				}
				else
				{
					Dictionary<int, TeamRotation> updateDictionary = new Dictionary<int, TeamRotation>();
					List<int> deletedDatabaseUpdatedLogIDList = new List<int>();
					
					DataTable batchTable = CreateBatchDataTable();

					foreach (TeamRotation entity in entities) {
						// New and not deleted means an insert, existing and marked for deletion
						// means a delete, and existing, undeleted and dirty means an update. A new
						// entity marked for deletion is skipped, and so is a clean existing
						// entity.
						if (entity.ID == 0 && !entity.MarkedForDeletion
						    ||
						    entity.ID != 0 && entity.MarkedForDeletion
						    ||
						    entity.ID != 0 && !entity.MarkedForDeletion && entity.IsDirty
						)
						{
							// Only deleted IDs go into this list, but the check applies to every
							// entity with that ID. For example, once ID 5 is queued for deletion,
							// any later entity with ID 5 in the same batch, whether deleted or
							// updated, is not queued.
							if (!deletedDatabaseUpdatedLogIDList.Contains(entity.ID))
							{
								int rowIndex = AddBatchDataTableRow(batchTable, entity);
								// Row indexes map adapter rows back to entity objects, which is
								// needed because inserted rows have no ID until the adapter runs.
								updateDictionary.Add(rowIndex, entity);
								if (entity.MarkedForDeletion) {
									deletedDatabaseUpdatedLogIDList.Add(entity.ID);
								}
							}						
						}
					}
					
					if (updateDictionary.Count > 0) {
						// The adapter picks a command from each row's state as set by
						// AddBatchDataTableRow: Added uses the insert, Modified the update and
						// Deleted the delete.
						AdapterWrapper Adapter = Sql.CreateAdapter(batchTable);
						Adapter.SetInsertCommand(GenerateBatchInsertCommand(connection));
						Adapter.SetUpdateCommand(GenerateBatchUpdateCommand(connection));
						Adapter.SetDeleteCommand(GenerateBatchDeleteCommand(connection));
						result &= Sql.ExecuteAdapter(Adapter);
						if (result) {
							if (RecordActivity) {
								StartActivityLog();
							}
							foreach (DataRow row in batchTable.Rows) {
								// A row with errors leaves its entity with the old ID and its
								// dirty flag set.
								if (!row.HasErrors) {
									int rowIndex = Sql.ReadInt(row, BatchTableSchema.RowIndex);
									if (updateDictionary.ContainsKey(rowIndex)) {
										TeamRotation entity = updateDictionary[rowIndex];
										if (RecordActivity) {
											// Logs the old ID, which is 0 for inserts, next to the
											// ID now in the row, so it must run before entity.ID
											// is overwritten.
											AddActivityLogEntry(entity, "TeamRotation", entity.ID, Sql.ReadInt(row, Schema.TeamRotation.ID));
										}
										// For inserts this is the identity value copied back
										// through the @id output parameter; for updates it is the
										// unchanged ID.
										entity.ID = Sql.ReadInt(row, Schema.TeamRotation.ID);
										entity.IsDirty = false;
									} else {
										ArgumentValidation.Fail("The dictionary [updateDictionary] does not contain a key for rowIndex [{0}].", rowIndex);
									}
								}
								else
								{
									// The ID of a deleted row is read from the Original version
									// because a deleted DataRow has no current values. A delete
									// that failed is removed from the list so that it does not get
									// a deletion log record.
									if (row.RowState == DataRowState.Deleted) {
										int id = Sql.ReadInt(row, Schema.TeamRotation.ID, DataRowVersion.Original);
										if (deletedDatabaseUpdatedLogIDList.Contains(id)) {
											deletedDatabaseUpdatedLogIDList.Remove(id);
										}
									}
								}
							}
							
							if (RecordActivity) {
								// Deleted entities are logged with the same ID as both old and new
								// value.
								foreach (TeamRotation entity in entities) {
									if (entity.MarkedForDeletion) {
										AddActivityLogEntry(entity, "TeamRotation", entity.ID, entity.ID);
									}
								}
								result &= SaveActivityLog(connection);
							}
	
							// Receives only the IDs of deletes that did not report row errors.
							result &= CreateDeletedDatabaseUpdatedLogRecords(connection, "TeamRotation", deletedDatabaseUpdatedLogIDList);

							if (UseDictionary) {
								// Reached only after the adapter run succeeded, so a failed batch
								// leaves the cache refresh state as it was.
								ResetDictionaryLastRefreshed();
							}							
						}
					}
				}
			}
			return result;
		}
		
		/// <summary>
		/// The server's new IDs are not read back. Instead the code expects the identity values to
		/// follow oldMaxID in list order and checks that the maximum ID rose by exactly
		/// entities.Count. For example, with oldMaxID 100 and 60 entities the new maximum must be
		/// 160, and entity i is given ID 101 + i.
		/// </summary>
		private bool BulkInsert(ConnectionWrapper connection, List<TeamRotation> entities)
		{
			bool result = true;
			
			// Get the current max ID prior to bulk insert.
			int oldMaxID = GetMaxID(connection, "TeamRotation");
			
			if (result) {
				DataTable batchTable = CreateBatchDataTable();
				
				foreach (TeamRotation entity in entities) {
					AddBatchDataTableRow(batchTable, entity);
				}
				
                // RowIndex only maps adapter rows back to entities and has no column in
                // TeamRotation, so it is removed before the copy.
                batchTable.Columns.Remove("RowIndex");
                SqlBulkCopy sqlBulkCopy = null;
                try
                {
                    // Passing the current transaction makes the copy part of the same unit of work
                    // as the surrounding statements.
                    sqlBulkCopy = new SqlBulkCopy(connection.Connection, SqlBulkCopyOptions.Default, TransactionWrapper.GetTransaction());
                    // Allows the copy up to 180 seconds before it times out.
                    sqlBulkCopy.BulkCopyTimeout = 180;
                    sqlBulkCopy.DestinationTableName = "TeamRotation";
                    
                    // Default options do not include KeepIdentity, so the zero IDs in the mapped
                    // ID column are replaced by identity values assigned by the server.
                    sqlBulkCopy.ColumnMappings.Add(Schema.TeamRotation.ID.Name, Schema.TeamRotation.ID.Name);
                    sqlBulkCopy.ColumnMappings.Add(Schema.TeamRotation.Description.Name, Schema.TeamRotation.Description.Name);
                    sqlBulkCopy.ColumnMappings.Add(Schema.TeamRotation.ShiftPatternID.Name, Schema.TeamRotation.ShiftPatternID.Name);
                    sqlBulkCopy.ColumnMappings.Add(Schema.TeamRotation.WeekStartDay.Name, Schema.TeamRotation.WeekStartDay.Name);
                    sqlBulkCopy.ColumnMappings.Add(Schema.TeamRotation.RotationCount.Name, Schema.TeamRotation.RotationCount.Name);
                    sqlBulkCopy.ColumnMappings.Add(Schema.TeamRotation.Notes.Name, Schema.TeamRotation.Notes.Name);
                    sqlBulkCopy.WriteToServer(batchTable);
                    sqlBulkCopy.Close();
                }
                finally
                {
                    // Dispose runs in the finally block so that the copier is released even when
                    // WriteToServer throws.
                    if (sqlBulkCopy != null)
                    {
                        ((IDisposable)sqlBulkCopy).Dispose();
                    }
                }

                // Note that we are assuming / expecting that the SQLBulkCopy call did not 
                // open another connection / transaction in the MARS scope.
                int newMaxID = GetMaxID(connection, "TeamRotation");

                // Double check against our assumptions.
				result = (newMaxID == oldMaxID + entities.Count);
			}

        	// Finish
			if (result) {
				// If the max-ID check failed, this block is skipped and the entities keep ID 0 and
				// stay dirty.
				if (RecordActivity) {
					StartActivityLog();
				}
				// The assigned IDs depend on the table's identity values being consecutive and in
				// the same order as the list.
				for (int i = 0; i < entities.Count; i++) {
					int newID = oldMaxID + (i + 1);
					if (RecordActivity) {
						AddActivityLogEntry(entities[i], "TeamRotation", entities[i].ID, newID);
					}
					entities[i].ID = newID;
					entities[i].IsDirty = false;
				}
				if (RecordActivity) {
					result &= SaveActivityLog(connection);
				}

			}
			// Runs whether or not the check passed, because rows may already have been written.
			if (UseDictionary) {
				ResetDictionaryLastRefreshed();
			}							
			return result;
		}
		/// <summary>
		/// Requires at least 50 entities, all with ID 0 and none marked for deletion. For example,
		/// 49 new entities, or 100 entities of which one already has an ID, go through the adapter
		/// path instead.
		/// </summary>
		private bool IsBulkInsertable(List<TeamRotation> entities)
		{
			if (entities.Count < 50) {
				return false;
			}
			foreach (TeamRotation entity in entities) {
				if (entity.ID != 0 || entity.MarkedForDeletion) {
					return false;
				}
			}
			return true;
		}

		
		/// <summary>
		/// Always true, so every successful save also writes activity log entries.
		/// </summary>
		private bool RecordActivity
		{
			get { return true; }
		}
		
		private CommandWrapper GenerateBatchUpdateCommand(ConnectionWrapper connection)
		{
			// LastUpdated is set to the server time and DateCreated is left unchanged. With
			// UpdatedRowSource set to None, nothing is copied back into the row.
			string storedProcedure = "UPDATE [TeamRotation] SET"+
				"    Description = @description,"+
				"    ShiftPatternID = @shiftPatternID,"+
				"    WeekStartDay = @weekStartDay,"+
				"    RotationCount = @rotationCount,"+
				"    Notes = @notes,"+
				"    LastUpdated = getdate() WHERE ID = @id";
			CommandWrapper command = Sql.CreateCommand(storedProcedure, connection);
			Sql.SetParameterSourceColumn(command, "@description", Schema.TeamRotation.Description);
			Sql.SetParameterSourceColumn(command, "@shiftPatternID", Schema.TeamRotation.ShiftPatternID);
			Sql.SetParameterSourceColumn(command, "@weekStartDay", Schema.TeamRotation.WeekStartDay);
			Sql.SetParameterSourceColumn(command, "@rotationCount", Schema.TeamRotation.RotationCount);
			Sql.SetParameterSourceColumn(command, "@notes", Schema.TeamRotation.Notes);
			Sql.SetParameterSourceColumn(command, "@id", Schema.TeamRotation.ID);
			
			command.Command.UpdatedRowSource = UpdateRowSource.None;			
			return command;
		}
		
		private CommandWrapper GenerateBatchInsertCommand(ConnectionWrapper connection)
		{
			// ID is not in the column list. SCOPE_IDENTITY returns the identity value this insert
			// created, the output @id carries it out, and UpdatedRowSource.OutputParameters writes
			// it into the row's ID column.
			string storedProcedure = "INSERT INTO [TeamRotation] ("+
				"   Description, "+
				"   ShiftPatternID, "+
				"   WeekStartDay, "+
				"   RotationCount, "+
				"   Notes, "+
				"   LastUpdated, "+
				"   DateCreated) VALUES\t"+
				"("+
				"    @description,"+
				"    @shiftPatternID,"+
				"    @weekStartDay,"+
				"    @rotationCount,"+
				"    @notes,"+
				"    getdate(),"+
				"    getdate())"+
				" SET @id = SCOPE_IDENTITY() ";
			CommandWrapper command = Sql.CreateCommand(storedProcedure, connection);
			Sql.SetParameterSourceColumn(command, "@description", Schema.TeamRotation.Description);
			Sql.SetParameterSourceColumn(command, "@shiftPatternID", Schema.TeamRotation.ShiftPatternID);
			Sql.SetParameterSourceColumn(command, "@weekStartDay", Schema.TeamRotation.WeekStartDay);
			Sql.SetParameterSourceColumn(command, "@rotationCount", Schema.TeamRotation.RotationCount);
			Sql.SetParameterSourceColumn(command, "@notes", Schema.TeamRotation.Notes);
			Sql.SetParameterSourceColumn(command, "@id", Schema.TeamRotation.ID, ParameterDirection.Output);
			
			command.Command.UpdatedRowSource = UpdateRowSource.OutputParameters;			
			return command;
		} 
		
		private CommandWrapper GenerateBatchDeleteCommand(ConnectionWrapper connection)
		{			
			// Matches the row by ID alone, using the row's original ID value.
			string storedProcedure = "DELETE FROM [TeamRotation] "+
				"WHERE ID = @id ";
			CommandWrapper command = Sql.CreateCommand(storedProcedure, connection);
			Sql.SetParameterSourceColumn(command, "@id", Schema.TeamRotation.ID);			
			
			command.Command.UpdatedRowSource = UpdateRowSource.None;
			return command;
		}
		
		/// <summary>
		/// Holds the columns that the adapter commands take as parameters, plus the RowIndex helper
		/// column. Timestamps and row version are not included because the SQL sets them.
		/// </summary>
		private DataTable CreateBatchDataTable()
		{			
			DataTable batchDataTable = new DataTable();
			Sql.AddColumn(batchDataTable, BatchTableSchema.RowIndex);
			Sql.AddColumn(batchDataTable, Schema.TeamRotation.ID);
			Sql.AddColumn(batchDataTable, Schema.TeamRotation.Description);
			Sql.AddColumn(batchDataTable, Schema.TeamRotation.ShiftPatternID);
			Sql.AddColumn(batchDataTable, Schema.TeamRotation.WeekStartDay);
			Sql.AddColumn(batchDataTable, Schema.TeamRotation.RotationCount);
			Sql.AddColumn(batchDataTable, Schema.TeamRotation.Notes);
			return batchDataTable;
		}

		private int AddBatchDataTableRow(DataTable batchDataTable, TeamRotation entity)
		{
			// The index is the row count before the add, so the first row gets 0, the second 1,
			// and each index is unique within one table.
			int rowIndex = batchDataTable.Rows.Count;
			
			DataRow row = batchDataTable.NewRow();
			
			Sql.Write(row, BatchTableSchema.RowIndex, rowIndex);
			Sql.Write(row, Schema.TeamRotation.ID, entity.ID);
			Sql.Write(row, Schema.TeamRotation.Description, entity.Description);
			Sql.Write(row, Schema.TeamRotation.ShiftPatternID, entity.ShiftPattern.ID);
			Sql.Write(row, Schema.TeamRotation.WeekStartDay, entity.WeekStartDay);
			Sql.Write(row, Schema.TeamRotation.RotationCount, entity.RotationCount);
			Sql.Write(row, Schema.TeamRotation.Notes, entity.Notes);
			
			batchDataTable.Rows.Add(row);
			
			// We accept changes only after we add the row to the table.
			row.AcceptChanges();
			
			// AcceptChanges leaves the row Unchanged. From that state Delete marks the row Deleted
			// instead of removing it, and SetAdded and SetModified are only allowed on Unchanged
			// rows.
			if (entity.MarkedForDeletion) {
				row.Delete();
			} else if (entity.ID == 0) {
				row.SetAdded();
			} else {
				row.SetModified();
			}
			
			return rowIndex;
		}
		#endregion

	}
}
