/*
 * Loads and saves AppUserRole records in the [AppUserRole] table through one lazily created
 * instance per thread. Reads go through a cached dictionary keyed by ID, which is rebuilt when
 * CheckIfDictionaryNeedsRefreshing reports a change on the LastUpdated column or when nothing is
 * cached yet, and callers get clones of the cached entities. Saves go through BulkSave: fifty or
 * more new, undeleted entities are written with SqlBulkCopy and given IDs counted up from the
 * table's previous maximum. Other batches become a DataTable whose row states drive an adapter's
 * insert, update and delete commands. After a successful write, generated IDs are copied back to
 * the entities, activity log entries are saved and ResetDictionaryLastRefreshed is called.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.BusinessInfo {
	internal class AppUserRolePersistence : BaseEntityPersistence {
		/// <summary>
		/// Cache of every row keyed by ID. It is null until GetDictionary first loads it, and a
		/// reload replaces it with a new dictionary. Read and ReadAll hand out clones, so edits
		/// made by callers do not reach these cached objects.
		/// </summary>
		private Dictionary<int, AppUserRole> dictionary;

		/// <summary>
		/// ThreadStatic gives each thread its own instance and therefore its own cache, so the lazy
		/// creation in the getter needs no locking.
		/// </summary>
		[ThreadStatic] 
		private static AppUserRolePersistence instance;
		public static AppUserRolePersistence Instance {
			get {
				if(instance == null) {
					instance = new AppUserRolePersistence();
				}
				return instance;
			}
		}

		/// <summary>
		/// Clears only the calling thread's instance. The next Instance access on that thread
		/// builds a new one whose cache starts empty.
		/// </summary>
		public static void KillInstance() {
			if(instance != null) {
				instance = null;
			}
		}

		/// <summary>
		/// Fixed at true, so Read, ReadAll and BulkSave always take their dictionary branches.
		/// </summary>
		private bool UseDictionary {
			get {
				return true;
			}
		}

		#region Private Dictionary Populate Methods

		/// <summary>
		/// Returns the shared cached dictionary, not a copy. Callers in this class clone each
		/// entity before returning it.
		/// </summary>
		private Dictionary<int, AppUserRole> GetDictionary(ConnectionWrapper connection) {
			if(!this.UseDictionary) {
				ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
			}

			// only reload dictionary when the database says that the dictionary has changed
			if(CheckIfDictionaryNeedsRefreshing(Schema.AppUserRole.LastUpdated)
				|| dictionary == null) {
				// Loads the whole table, because ReadDictionary without filters passes id 0 and an
				// empty field name.
				dictionary = ReadDictionary(connection);
			}

			return dictionary;
		}

		private Dictionary<int, AppUserRole> ReadDictionary(ConnectionWrapper connection) {
			// An id of 0 and an empty field name add no WHERE clause, so every row is read.
			return ReadDictionary(connection, 0, String.Empty, String.Empty);
		}

		private Dictionary<int, AppUserRole> ReadDictionary(ConnectionWrapper connection, int id) {
			return ReadDictionary(connection, id, String.Empty, String.Empty);
		}

		/// <summary>
		/// Joins the IDs, each formatted by Formatter.FormatInteger, with ", " so they can be
		/// placed inside an IN (...) clause. Two IDs 4 and 7 become "4, 7" if the formatter returns
		/// plain digits.
		/// </summary>
		private Dictionary<int, AppUserRole> ReadDictionary(ConnectionWrapper connection, string parentIDFieldName, List<int> parentIDList) {
			// create comma seperated string version of passed in list
			string parentIDListString = String.Empty;
			foreach(int parentID in parentIDList) {
				if(parentIDListString.Length > 0) {
					parentIDListString += ", ";
				}
				parentIDListString += Formatter.FormatInteger(parentID);
			}

			return ReadDictionary(connection, 0, parentIDFieldName, parentIDListString);
		}

		/// <summary>
		/// A nonzero id takes precedence and filters by one parameterized ID. Otherwise a non-empty
		/// field name filters by the parent list, and with neither the whole table is read.
		/// </summary>
		private Dictionary<int, AppUserRole> ReadDictionary(ConnectionWrapper connection, int id, string parentIDFieldName, string parentIDListString) {
			string sql = String.Empty;

			sql += "SELECT * FROM [AppUserRole] ";
			if(id != 0) {
				sql += "WHERE [AppUserRole].ID = @id ";
			}
			else if(parentIDFieldName.Length > 0) {
				// Doubling "]" keeps the field name inside one bracketed identifier, so a]b
				// becomes [a]]b]. The list string is inserted exactly as built.
				sql += String.Format("WHERE [AppUserRole].[{0}] IN ({1}) ", parentIDFieldName.Replace("]", "]]"), parentIDListString);
			}

			CommandWrapper command = Sql.CreateCommand(sql, connection);
			if(id != 0) {
				command.AddParameter("@id", SqlDbType.Int).Value = id;
			}

			DataSet ds = Sql.ExecuteDataSet(command);
			Dictionary<int, AppUserRole> dictionary = new Dictionary<int, AppUserRole>();
			// Only the first table of the result set is read.
			PopulateDictionary(dictionary, connection, Sql.GetTable(ds, 0));
			return dictionary;
		}

		/// <summary>
		/// A null table leaves the dictionary unchanged. When two rows share an ID, the first one
		/// read is kept and later ones are ignored.
		/// </summary>
		internal void PopulateDictionary(Dictionary<int, AppUserRole> dictionary, ConnectionWrapper connection, DataTable table) {
			if(table != null) {
				AppUserRole entity;
				foreach(DataRow row in table.Rows) {
					entity = new AppUserRole();

					entity.ID = Sql.ReadInt(row, Schema.AppUserRole.ID);
					entity.Description = Sql.ReadString(row, Schema.AppUserRole.Description);
					entity.Privileges1 = Sql.ReadInt(row, Schema.AppUserRole.Privileges1);
					entity.Privileges2 = Sql.ReadInt(row, Schema.AppUserRole.Privileges2);
					entity.Privileges3 = Sql.ReadInt(row, Schema.AppUserRole.Privileges3);
					entity.Privileges4 = Sql.ReadInt(row, Schema.AppUserRole.Privileges4);
					entity.Privileges5 = Sql.ReadInt(row, Schema.AppUserRole.Privileges5);
					entity.Notes = Sql.ReadString(row, Schema.AppUserRole.Notes);
					entity.DateCreated = Sql.ReadDateTime(row, Schema.AppUserRole.DateCreated);
					entity.LastUpdated = Sql.ReadDateTime(row, Schema.AppUserRole.LastUpdated);
					entity.DBRowVersion = Sql.ReadBinary(row, Schema.AppUserRole.DBRowVersion);
					// Cleared after all the assignments so that a freshly loaded entity starts as
					// not dirty.
					entity.IsDirty = false;

					if(!dictionary.ContainsKey(entity.ID)) {
						dictionary.Add(entity.ID, entity);
					}
				}
			}
		}

		#endregion

		/// <summary>
		/// Never returns null. An id of 0, or an id not in the table, yields a new empty
		/// AppUserRole.
		/// </summary>
		internal AppUserRole Read(ConnectionWrapper connection, int id) {
			AppUserRole entity = new AppUserRole();
			if(id != 0) {
				if(this.UseDictionary) {
					Dictionary<int, AppUserRole> dictionary = GetDictionary(connection);
					if(dictionary.ContainsKey(id)) {
						// A clone is returned so that the caller's edits stay out of the cache
						// until they are saved.
						entity = dictionary[id].Clone();
						entity.IsDirty = false;
					}
				}
				else {
					Dictionary<int, AppUserRole> dictionary = ReadDictionary(connection, id);
					if(dictionary.ContainsKey(id)) {
						entity = dictionary[id];
					}
				}
			}
			return entity;
		}

		/// <summary>
		/// Returns a clone of every cached entity, each marked not dirty.
		/// </summary>
		internal List<AppUserRole> ReadAll(ConnectionWrapper connection) {
			List<AppUserRole> entities = new List<AppUserRole>();

			if(this.UseDictionary) {
				Dictionary<int, AppUserRole> dictionary = GetDictionary(connection);
				foreach(AppUserRole dictionaryEntity in dictionary.Values) {
					AppUserRole entity = dictionaryEntity.Clone();
					entity.IsDirty = false;
					entities.Add(entity);
				}
			}
			else {
				Dictionary<int, AppUserRole> dictionary = ReadDictionary(connection);
				entities.AddRange(dictionary.Values);
			}

			return entities;
		}

		/// <summary>
		/// Fills an existing entity in place with the same columns that PopulateDictionary reads.
		/// Only the row is checked for null.
		/// </summary>
		internal void Populate(AppUserRole entity, ConnectionWrapper connection, DataRow row) {
			ArgumentValidation.CheckNull(row, "row");

			entity.ID = Sql.ReadInt(row, Schema.AppUserRole.ID);
			entity.Description = Sql.ReadString(row, Schema.AppUserRole.Description);
			entity.Privileges1 = Sql.ReadInt(row, Schema.AppUserRole.Privileges1);
			entity.Privileges2 = Sql.ReadInt(row, Schema.AppUserRole.Privileges2);
			entity.Privileges3 = Sql.ReadInt(row, Schema.AppUserRole.Privileges3);
			entity.Privileges4 = Sql.ReadInt(row, Schema.AppUserRole.Privileges4);
			entity.Privileges5 = Sql.ReadInt(row, Schema.AppUserRole.Privileges5);
			entity.Notes = Sql.ReadString(row, Schema.AppUserRole.Notes);
			entity.DateCreated = Sql.ReadDateTime(row, Schema.AppUserRole.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(row, Schema.AppUserRole.LastUpdated);
			entity.DBRowVersion = Sql.ReadBinary(row, Schema.AppUserRole.DBRowVersion);
			entity.IsDirty = false;
		}

		/// <summary>
		/// Wraps one entity in a list. A single entity never reaches BulkInsert, because
		/// IsBulkInsertable requires at least 50.
		/// </summary>
		internal bool Save(ConnectionWrapper connection, AppUserRole entity) {
			List<AppUserRole> list = new List<AppUserRole>();
			list.Add(entity);
			return BulkSave(connection, list);
		}

		internal bool BulkSave(ConnectionWrapper connection, List<AppUserRole> entities) {
			bool success = true;

			// success is still true here, so this block always runs.
			if(success) {
				if(IsBulkInsertable(entities)) {
					success &= BulkInsert(connection, entities);
				}
				else {
					// populate the updateDictionary that maps rowIndexes to entity objects and create the deletedIDs collection
					Dictionary<int, AppUserRole> updateDictionary = new Dictionary<int, AppUserRole>();
					List<int> deletedIDs = new List<int>();
					DataTable batchTable = CreateBatchDataTable();
					foreach(AppUserRole entity in entities) {
						// Because && binds tighter than ||, this reads as three cases: new and not
						// marked gives an insert, existing and marked gives a delete, and
						// existing, unmarked and dirty gives an update. New entities marked for
						// deletion and clean existing entities are skipped.
						if(entity.ID == 0 && (entity.MarkedForDeletion == false) || (entity.ID != 0 && entity.MarkedForDeletion) || (entity.ID != 0 && !entity.MarkedForDeletion && entity.IsDirty)) {
							// Once an ID is queued for deletion, any later entity with that ID
							// gets no row. ID 0 never appears in deletedIDs, because only entities
							// with a nonzero ID are added to it.
							if(!deletedIDs.Contains(entity.ID)) {
								// Row indexes run 0, 1, 2 and so on, in the order entities are
								// queued, and they tie each table row back to its entity.
								int rowIndex = AddBatchDataTableRow(batchTable, entity);
								updateDictionary.Add(rowIndex, entity);
								if(entity.MarkedForDeletion) {
									deletedIDs.Add(entity.ID);
								}
							}
						}
					}
	
					// save table to database
					if(updateDictionary.Count > 0) {
						// The adapter picks the insert, update or delete command for each row
						// according to the state that AddBatchDataTableRow gave it.
						AdapterWrapper adapter = Sql.CreateAdapter(batchTable);
						adapter.SetInsertCommand(this.GenerateBatchInsertCommand(connection));
						adapter.SetUpdateCommand(this.GenerateBatchUpdateCommand(connection));
						adapter.SetDeleteCommand(GenerateBatchDeleteCommand(connection));
						success &= Sql.ExecuteAdapter(adapter);
		
						// copy any database generated values back to the original collection
						if(success) {
							// start log process
							if(this.RecordActivity) {
								this.StartActivityLog();
							}
							// Rows without errors carry IDs back to their entities. A deleted row
							// that has errors has its ID taken out of deletedIDs, so the
							// deleted-record logging below leaves that ID out.
							foreach(DataRow row in batchTable.Rows) {
								if(!row.HasErrors) {
									int rowIndex = Sql.ReadInt(row, BatchTableSchema.RowIndex);
									if(updateDictionary.ContainsKey(rowIndex)) { 
										if(RecordActivity) {
											// Logs the old ID, which is 0 for an insert, next to
											// the ID now in the row.
											this.AddActivityLogEntry(updateDictionary[rowIndex], "AppUserRole", updateDictionary[rowIndex].ID, Sql.ReadInt(row, Schema.AppUserRole.ID));
										}
										// For an insert this is the identity value returned
										// through the @id output parameter. For an update it is
										// the unchanged ID.
										updateDictionary[rowIndex].ID = Sql.ReadInt(row, Schema.AppUserRole.ID);
										updateDictionary[rowIndex].IsDirty = false;
									}
									else {
										ArgumentValidation.Fail("The dictionary [updateDictionary] does not contain a key for rowIndex [{0}].", rowIndex);
									}
								}
								else if(row.RowState == DataRowState.Deleted) {
									int deletedID = Sql.ReadInt(row, Schema.AppUserRole.ID, DataRowVersion.Original);
									if(deletedIDs.Contains(deletedID)) {
										deletedIDs.Remove(deletedID);
									}
								}
							}

							// if deleting, add log records
							if(this.RecordActivity) {
								// Each entity marked for deletion is logged with its ID as both
								// the old and the new value.
								foreach(AppUserRole entity in entities) {
									if(entity.MarkedForDeletion) {
										this.AddActivityLogEntry(entity, "AppUserRole", entity.ID, entity.ID);
									}
								}
								success &= SaveActivityLog(connection);
							}

							success &= CreateDeletedDatabaseUpdatedLogRecords(connection, "AppUserRole", deletedIDs);

							if(this.UseDictionary) {
								this.ResetDictionaryLastRefreshed();
							}
						}
					}
				}
			}

			return success;
		}

		/// <summary>
		/// Works out new IDs from the table's maximum ID. With a previous maximum of 120 and 60
		/// entities, the new maximum must be 180, and the entities receive 121 to 180 in list
		/// order.
		/// </summary>
		private bool BulkInsert(ConnectionWrapper connection, List<AppUserRole> entities) {
			bool success = true;
			int maxID = this.GetMaxID(connection, "AppUserRole");

			if(success) {
				DataTable batchTable = CreateBatchDataTable();
				foreach(AppUserRole entity in entities) {
					this.AddBatchDataTableRow(batchTable, entity);
				}
				// remove the rowindex column
				batchTable.Columns.Remove("RowIndex");

				// perform bulk insert
				System.Data.SqlClient.SqlBulkCopy bulkCopy = new System.Data.SqlClient.SqlBulkCopy(connection.Connection, System.Data.SqlClient.SqlBulkCopyOptions.Default, TransactionWrapper.GetTransaction());
				using(bulkCopy) {
					// Timeout in seconds.
					bulkCopy.BulkCopyTimeout = 180;
					bulkCopy.DestinationTableName = "AppUserRole";
					// The ID column is mapped even though every value is 0. Without
					// SqlBulkCopyOptions.KeepIdentity, the server assigns identity values itself.
					bulkCopy.ColumnMappings.Add(Schema.AppUserRole.ID.Name, Schema.AppUserRole.ID.Name);
					bulkCopy.ColumnMappings.Add(Schema.AppUserRole.Description.Name, Schema.AppUserRole.Description.Name);
					bulkCopy.ColumnMappings.Add(Schema.AppUserRole.Privileges1.Name, Schema.AppUserRole.Privileges1.Name);
					bulkCopy.ColumnMappings.Add(Schema.AppUserRole.Privileges2.Name, Schema.AppUserRole.Privileges2.Name);
					bulkCopy.ColumnMappings.Add(Schema.AppUserRole.Privileges3.Name, Schema.AppUserRole.Privileges3.Name);
					bulkCopy.ColumnMappings.Add(Schema.AppUserRole.Privileges4.Name, Schema.AppUserRole.Privileges4.Name);
					bulkCopy.ColumnMappings.Add(Schema.AppUserRole.Privileges5.Name, Schema.AppUserRole.Privileges5.Name);
					bulkCopy.ColumnMappings.Add(Schema.AppUserRole.Notes.Name, Schema.AppUserRole.Notes.Name);

					bulkCopy.WriteToServer(batchTable);
					bulkCopy.Close();
				}
				int newMaxID = this.GetMaxID(connection, "AppUserRole");
				// Any mismatch, such as another writer adding rows in between, makes the save fail
				// and skips copying IDs back.
				success = (newMaxID == maxID + entities.Count);
			}

			// copy any database generated values back to the original collection
			if(success) {
				// start log process
				if(this.RecordActivity) {
					this.StartActivityLog();
				}

				for(int i = 0; i < entities.Count; i++) {
					int id = maxID + i + 1;
					if(this.RecordActivity) {
						this.AddActivityLogEntry(entities[i], "AppUserRole", entities[i].ID, id);
					}
					entities[i].ID = id;
					entities[i].IsDirty = false;
				}

				if(this.RecordActivity) {
					success &= SaveActivityLog(connection);
				}
			}

			// Called whether or not the insert succeeded.
			if(this.UseDictionary) {
				this.ResetDictionaryLastRefreshed();
			}

			return success;
		}

		/// <summary>
		/// Fewer than 50 entities, or any entity that already has an ID or is marked for deletion,
		/// sends the batch to the adapter path. For example, 49 new entities are not bulk inserted.
		/// </summary>
		private bool IsBulkInsertable(List<AppUserRole> entities) {
			if(entities.Count < 50) {
				return false;
			}

			foreach(AppUserRole entity in entities) {
				if(entity.ID != 0 || entity.MarkedForDeletion) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Fixed at true, so activity logging always runs after a successful save.
		/// </summary>
		private bool RecordActivity {
			get {
				return true;
			}
		}

		#region Batch Delete/Update/Insert methods

		/// <summary>
		/// The server sets LastUpdated with getdate(), and DateCreated is left as it is.
		/// </summary>
		private CommandWrapper GenerateBatchUpdateCommand(ConnectionWrapper connection) {
			string sql = "UPDATE [AppUserRole] SET"
				+ "    Description = @description,"
				+ "    Privileges1 = @privileges1,"
				+ "    Privileges2 = @privileges2,"
				+ "    Privileges3 = @privileges3,"
				+ "    Privileges4 = @privileges4,"
				+ "    Privileges5 = @privileges5,"
				+ "    Notes = @notes,"
				+ "    LastUpdated = getdate()"
				+ " WHERE ID = @id";

			CommandWrapper command = Sql.CreateCommand(sql, connection);

			// set sql param to dataset columns
			Sql.SetParameterSourceColumn(command, "@description", Schema.AppUserRole.Description);
			Sql.SetParameterSourceColumn(command, "@privileges1", Schema.AppUserRole.Privileges1);
			Sql.SetParameterSourceColumn(command, "@privileges2", Schema.AppUserRole.Privileges2);
			Sql.SetParameterSourceColumn(command, "@privileges3", Schema.AppUserRole.Privileges3);
			Sql.SetParameterSourceColumn(command, "@privileges4", Schema.AppUserRole.Privileges4);
			Sql.SetParameterSourceColumn(command, "@privileges5", Schema.AppUserRole.Privileges5);
			Sql.SetParameterSourceColumn(command, "@notes", Schema.AppUserRole.Notes);
			Sql.SetParameterSourceColumn(command, "@id", Schema.AppUserRole.ID);

			// we are not reading back any specific values computed by the db
			command.Command.UpdatedRowSource = UpdateRowSource.None;

			return command;
		}

		private CommandWrapper GenerateBatchInsertCommand(ConnectionWrapper connection) {
			string sql = "INSERT INTO [AppUserRole] ("
				+ "   Description,"
				+ "    Privileges1,"
				+ "    Privileges2,"
				+ "    Privileges3,"
				+ "    Privileges4,"
				+ "    Privileges5,"
				+ "    Notes,"
				+ "    LastUpdated,"
				+ "    DateCreated"
				+ ") VALUES"
				+ "\t("
				+ "    @description,"
				+ "    @privileges1,"
				+ "    @privileges2,"
				+ "    @privileges3,"
				+ "    @privileges4,"
				+ "    @privileges5,"
				+ "    @notes,"
				+ "    getdate(),"
				+ "    getdate()"
				+ ")"
				+ " SET @id = SCOPE_IDENTITY() ";

			CommandWrapper command = Sql.CreateCommand(sql, connection);

			// set sql param to match dataset columns
			Sql.SetParameterSourceColumn(command, "@description", Schema.AppUserRole.Description);
			Sql.SetParameterSourceColumn(command, "@privileges1", Schema.AppUserRole.Privileges1);
			Sql.SetParameterSourceColumn(command, "@privileges2", Schema.AppUserRole.Privileges2);
			Sql.SetParameterSourceColumn(command, "@privileges3", Schema.AppUserRole.Privileges3);
			Sql.SetParameterSourceColumn(command, "@privileges4", Schema.AppUserRole.Privileges4);
			Sql.SetParameterSourceColumn(command, "@privileges5", Schema.AppUserRole.Privileges5);
			Sql.SetParameterSourceColumn(command, "@notes", Schema.AppUserRole.Notes);
			Sql.SetParameterSourceColumn(command, "@id", Schema.AppUserRole.ID, ParameterDirection.Output);

			// make sure we update the dataset with db values
			command.Command.UpdatedRowSource = UpdateRowSource.OutputParameters;

			return command;
		}

		/// <summary>
		/// Deletes by ID alone, with no check against DBRowVersion.
		/// </summary>
		private CommandWrapper GenerateBatchDeleteCommand(ConnectionWrapper connection) {
			string sql = @"DELETE FROM [AppUserRole] WHERE ID = @id ";

			CommandWrapper command = Sql.CreateCommand(sql, connection);
			Sql.SetParameterSourceColumn(command, "@id", Schema.AppUserRole.ID);

			// we are not reading back any specific values computed by the db
			command.Command.UpdatedRowSource = UpdateRowSource.None;

			return command;
		}

		/// <summary>
		/// Holds RowIndex plus the columns that the batch commands and the bulk copy write.
		/// DateCreated, LastUpdated and DBRowVersion are left out.
		/// </summary>
		private DataTable CreateBatchDataTable() {
			DataTable table = new DataTable();

			Sql.AddColumn(table, BatchTableSchema.RowIndex);
			Sql.AddColumn(table, Schema.AppUserRole.ID);
			Sql.AddColumn(table, Schema.AppUserRole.Description);
			Sql.AddColumn(table, Schema.AppUserRole.Privileges1);
			Sql.AddColumn(table, Schema.AppUserRole.Privileges2);
			Sql.AddColumn(table, Schema.AppUserRole.Privileges3);
			Sql.AddColumn(table, Schema.AppUserRole.Privileges4);
			Sql.AddColumn(table, Schema.AppUserRole.Privileges5);
			Sql.AddColumn(table, Schema.AppUserRole.Notes);
			return table;
		}

		private int AddBatchDataTableRow(DataTable batchDataTable, AppUserRole entity) {
			// The index is the row count before this row is added, so it is unique within one
			// table.
			int rowIndex = batchDataTable.Rows.Count;
			DataRow row = batchDataTable.NewRow();
			Sql.Write(row, BatchTableSchema.RowIndex, rowIndex);
			Sql.Write(row, Schema.AppUserRole.ID, entity.ID);
			Sql.Write(row, Schema.AppUserRole.Description, entity.Description);
			Sql.Write(row, Schema.AppUserRole.Privileges1, entity.Privileges1);
			Sql.Write(row, Schema.AppUserRole.Privileges2, entity.Privileges2);
			Sql.Write(row, Schema.AppUserRole.Privileges3, entity.Privileges3);
			Sql.Write(row, Schema.AppUserRole.Privileges4, entity.Privileges4);
			Sql.Write(row, Schema.AppUserRole.Privileges5, entity.Privileges5);
			Sql.Write(row, Schema.AppUserRole.Notes, entity.Notes);
			batchDataTable.Rows.Add(row);
			// AcceptChanges makes the row Unchanged first. Calling Delete on an Added row would
			// remove it outright rather than mark it Deleted, and SetAdded and SetModified only
			// work on Unchanged rows.
			row.AcceptChanges();
			if(entity.MarkedForDeletion) {
				row.Delete();
			}
			else {
				if(entity.ID == 0) {
					row.SetAdded();
				}
				else {
					row.SetModified();
				}
			}

			return rowIndex;
		}

		#endregion

	}
}
