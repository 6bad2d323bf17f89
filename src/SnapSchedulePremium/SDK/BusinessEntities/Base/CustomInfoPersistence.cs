/*
 * Loads and saves rows of the [CustomInfo] table, keeping one cache of entities keyed by ID for
 * each thread. Reads go through GetDictionary, which rebuilds the whole cache from an unfiltered
 * SELECT when CheckIfDictionaryNeedsRefreshing reports a change for LastUpdated or when nothing is
 * cached yet. Read and ReadAll then hand out Clone results of the cached entities. Saves go
 * through BulkSave. A set of 50 or more new, undeleted entities is written with SqlBulkCopy and
 * given IDs counted up from the table's maximum ID. Any other set is staged in a DataTable whose
 * row states pick the adapter's insert, update or delete command, and each write path then calls
 * ResetDictionaryLastRefreshed.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Data.SqlClient;

using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;
using CustomInfoSchema = TORSATRA.SnapSchedulePremium.SDK.Schema.CustomInfo;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base {
	/// <summary>
	/// Takes the cache-refresh, max-ID and activity-log helpers it calls from
	/// BaseEntityPersistence; its only instance state is the cache, and Instance gives each thread
	/// one instance.
	/// </summary>
	internal class CustomInfoPersistence : BaseEntityPersistence {

		/// <summary>
		/// Holds every row from the unfiltered query, keyed by ID; it is null until the first
		/// GetDictionary call and is replaced as a whole on each refresh, never patched in place.
		/// </summary>
		private Dictionary<int, CustomInfo> dictionary;

		/// <summary>
		/// ThreadStatic gives each thread its own instance, and so its own cache; a field
		/// initializer would run only for the first thread, which is why Instance fills the field
		/// lazily.
		/// </summary>
		[ThreadStatic()]
		private static CustomInfoPersistence instance;
		/// <summary>
		/// Creates the calling thread's instance on first use; no lock is needed because the field
		/// is never shared between threads.
		/// </summary>
		public static CustomInfoPersistence Instance {
			get {
				if (instance == null) {
					// Create a new instance of the class.
					instance = new CustomInfoPersistence();
				}
				return instance;
			}
		}
		/// <summary>
		/// Drops only the calling thread's instance and its cache, so that thread's next Instance
		/// call starts with an empty cache; other threads keep theirs.
		/// </summary>
		public static void KillInstance() {
			if (instance != null) {
				instance = null;
			}
		}

		/// <summary>
		/// Returns true, so Read and ReadAll take the cached path, and BulkSave and BulkInsert call
		/// ResetDictionaryLastRefreshed after writing.
		/// </summary>
		private bool UseDictionary {
			get {
				return true;
			}
		}

		/// <summary>
		/// Returns the cached dictionary itself, not a copy, so callers clone entries before
		/// handing them out, as Read and ReadAll do.
		/// </summary>
		private Dictionary<int, CustomInfo> GetDictionary(ConnectionWrapper connection) {
			if (!this.UseDictionary) {
				ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
			}
			// The staleness check runs first on every call, and either it or a missing cache leads
			// to one full reload of all rows.
			if (CheckIfDictionaryNeedsRefreshing(CustomInfoSchema.LastUpdated) || dictionary == null) {
				// Refresh the entire dictionary cache.
				this.dictionary = ReadDictionary(connection);
			}

			return this.dictionary;
		}

		/// <summary>
		/// Unfiltered read: an id of 0 and an empty field name leave the SELECT without a WHERE
		/// clause.
		/// </summary>
		private Dictionary<int, CustomInfo> ReadDictionary(ConnectionWrapper connection) {
			return this.ReadDictionary(connection, 0, String.Empty, String.Empty);
		}
		/// <summary>
		/// Reads one row by ID; passing 0 here would fall through to the unfiltered read.
		/// </summary>
		private Dictionary<int, CustomInfo> ReadDictionary(ConnectionWrapper connection, int id) {
			return this.ReadDictionary(connection, id, String.Empty, String.Empty);
		}
		private Dictionary<int, CustomInfo> ReadDictionary(ConnectionWrapper connection, string parentIDFieldName, List<int> parentIDList) {

			string parentIDListString = String.Empty;
			// Joins each formatted ID with ", ", so a list of two IDs yields both formatted values
			// separated by a comma and a space, with no trailing separator.
			foreach (int parentID in parentIDList) {
				if (parentIDListString.Length > 0) {
					parentIDListString += ", ";
				}
				parentIDListString += Formatter.FormatInteger(parentID);
			}

			return this.ReadDictionary(connection, 0, parentIDFieldName, parentIDListString);
		}
		private Dictionary<int, CustomInfo> ReadDictionary(ConnectionWrapper connection, int id, string parentIDFieldName, string parentIDListString) {

			string sql = string.Empty;
			sql += "SELECT * FROM [CustomInfo] ";
			if (id != 0) {
				sql += "WHERE [CustomInfo].ID = @id ";
			}
			else if (parentIDFieldName.Length > 0) {
				sql += String.Format("WHERE [CustomInfo].{0} IN ({1}) ", parentIDFieldName, parentIDListString);
			}

			CommandWrapper command = Sql.CreateCommand(sql, connection);
			// The parameter is added only when the WHERE clause above refers to @id, so both
			// checks on id must stay in step.
			if (id != 0) {
				command.AddParameter("@id", SqlDbType.Int).Value = id;
			}
			DataSet dataSet = Sql.ExecuteDataSet(command);

			Dictionary<int, CustomInfo> dictionary = new Dictionary<int, CustomInfo>();
			// Only the first table of the result is mapped; PopulateDictionary adds nothing when
			// that table is null.
			this.PopulateDictionary(dictionary, connection, Sql.GetTable(dataSet, 0));

			return dictionary;
		}

		/// <summary>
		/// Maps each row to a new CustomInfo and adds it under its ID. A null table adds nothing,
		/// and when two rows share an ID the first is kept and later ones are dropped. Entries
		/// already in the passed dictionary stay, so it can be filled from several tables.
		/// </summary>
		internal void PopulateDictionary(Dictionary<int, CustomInfo> dictionary, ConnectionWrapper connection, DataTable table) {
			if (table != null) {
				foreach (DataRow row in table.Rows) {

					CustomInfo entity = new CustomInfo();

					entity.ID = Sql.ReadInt(row, CustomInfoSchema.ID);
					entity.CustomText1 = Sql.ReadString(row, CustomInfoSchema.CustomText1);
					entity.CustomText2 = Sql.ReadString(row, CustomInfoSchema.CustomText2);
					entity.CustomText3 = Sql.ReadString(row, CustomInfoSchema.CustomText3);
					entity.CustomText4 = Sql.ReadString(row, CustomInfoSchema.CustomText4);
					entity.CustomText5 = Sql.ReadString(row, CustomInfoSchema.CustomText5);
					entity.CustomText6 = Sql.ReadString(row, CustomInfoSchema.CustomText6);
					entity.CustomText7 = Sql.ReadString(row, CustomInfoSchema.CustomText7);
					entity.CustomText8 = Sql.ReadString(row, CustomInfoSchema.CustomText8);
					entity.CustomText9 = Sql.ReadString(row, CustomInfoSchema.CustomText9);
					entity.CustomText10 = Sql.ReadString(row, CustomInfoSchema.CustomText10);
					entity.CustomDate1 = Sql.ReadDateTime(row, CustomInfoSchema.CustomDate1);
					entity.CustomDate2 = Sql.ReadDateTime(row, CustomInfoSchema.CustomDate2);
					entity.CustomDate3 = Sql.ReadDateTime(row, CustomInfoSchema.CustomDate3);
					entity.CustomDate4 = Sql.ReadDateTime(row, CustomInfoSchema.CustomDate4);
					entity.CustomDate5 = Sql.ReadDateTime(row, CustomInfoSchema.CustomDate5);
					entity.CustomNumber1 = Sql.ReadDouble(row, CustomInfoSchema.CustomNumber1);
					entity.CustomNumber2 = Sql.ReadDouble(row, CustomInfoSchema.CustomNumber2);
					entity.CustomNumber3 = Sql.ReadDouble(row, CustomInfoSchema.CustomNumber3);
					entity.CustomNumber4 = Sql.ReadDouble(row, CustomInfoSchema.CustomNumber4);
					entity.CustomNumber5 = Sql.ReadDouble(row, CustomInfoSchema.CustomNumber5);
					entity.CustomCheckBox1 = Sql.ReadBoolean(row, CustomInfoSchema.CustomCheckBox1);
					entity.CustomCheckBox2 = Sql.ReadBoolean(row, CustomInfoSchema.CustomCheckBox2);
					entity.CustomCheckBox3 = Sql.ReadBoolean(row, CustomInfoSchema.CustomCheckBox3);
					entity.CustomCheckBox4 = Sql.ReadBoolean(row, CustomInfoSchema.CustomCheckBox4);
					entity.CustomCheckBox5 = Sql.ReadBoolean(row, CustomInfoSchema.CustomCheckBox5);
					entity.DateCreated = Sql.ReadDateTime(row, CustomInfoSchema.DateCreated);
					entity.LastUpdated = Sql.ReadDateTime(row, CustomInfoSchema.LastUpdated);
					entity.DBRowVersion = Sql.ReadBinary(row, CustomInfoSchema.DBRowVersion);
					// Cleared after all the setters so a freshly read entity starts unchanged;
					// BulkSave sends an existing entity for update only when IsDirty is true.
					entity.IsDirty = false;

					if (!dictionary.ContainsKey(entity.ID)) {
						dictionary.Add(entity.ID, entity);
					}
				}
			}
		}

		/// <summary>
		/// Returns a new CustomInfo when id is 0 or no cached row has that ID, so a miss yields an
		/// empty entity rather than null.
		/// </summary>
		internal CustomInfo Read(ConnectionWrapper connection, int id) {

			CustomInfo entity = new CustomInfo();

			if (id != 0) {
				if (this.UseDictionary) {
					Dictionary<int, CustomInfo> dictionary = this.GetDictionary(connection);
					if (dictionary.ContainsKey(id)) {
						// The caller gets the result of Clone, not the cached object, and IsDirty
						// is cleared on it so the copy starts unchanged.
						entity = dictionary[id].Clone();
						entity.IsDirty = false;
					}
				}
				else {
					Dictionary<int, CustomInfo> dictionary = this.ReadDictionary(connection, id);
					if (dictionary.ContainsKey(id)) {
						// This dictionary was read for this call alone, so its entity is returned
						// without cloning.
						entity = dictionary[id];
					}
				}
			}

			return entity;
		}

		/// <summary>
		/// Returns one clone per cached entity in the dictionary's enumeration order; an empty
		/// table gives an empty list.
		/// </summary>
		internal List<CustomInfo> ReadAll(ConnectionWrapper connection) {

			List<CustomInfo> entities = new List<CustomInfo>();

			if (this.UseDictionary) {
				Dictionary<int, CustomInfo> dictionary = this.GetDictionary(connection);
				foreach (CustomInfo entity in dictionary.Values) {
					CustomInfo entityClone = entity.Clone();
					entityClone.IsDirty = false;
					entities.Add(entityClone);
				}
			}
			else {
				Dictionary<int, CustomInfo> dictionary = ReadDictionary(connection);
				entities.AddRange(dictionary.Values);
			}

			return entities;
		}

		/// <summary>
		/// Fills an existing entity from a row the caller already holds, using the same column
		/// mapping as PopulateDictionary. A new column must be added here and there, and also in
		/// CreateBatchDataTable, AddBatchDataTableRow, the bulk-copy mappings and the three SQL
		/// commands.
		/// </summary>
		internal void Populate(CustomInfo entity, ConnectionWrapper connection, DataRow row) {

			ArgumentValidation.CheckNull(row, "row");

			entity.ID = Sql.ReadInt(row, CustomInfoSchema.ID);
			entity.CustomText1 = Sql.ReadString(row, CustomInfoSchema.CustomText1);
			entity.CustomText2 = Sql.ReadString(row, CustomInfoSchema.CustomText2);
			entity.CustomText3 = Sql.ReadString(row, CustomInfoSchema.CustomText3);
			entity.CustomText4 = Sql.ReadString(row, CustomInfoSchema.CustomText4);
			entity.CustomText5 = Sql.ReadString(row, CustomInfoSchema.CustomText5);
			entity.CustomText6 = Sql.ReadString(row, CustomInfoSchema.CustomText6);
			entity.CustomText7 = Sql.ReadString(row, CustomInfoSchema.CustomText7);
			entity.CustomText8 = Sql.ReadString(row, CustomInfoSchema.CustomText8);
			entity.CustomText9 = Sql.ReadString(row, CustomInfoSchema.CustomText9);
			entity.CustomText10 = Sql.ReadString(row, CustomInfoSchema.CustomText10);
			entity.CustomDate1 = Sql.ReadDateTime(row, CustomInfoSchema.CustomDate1);
			entity.CustomDate2 = Sql.ReadDateTime(row, CustomInfoSchema.CustomDate2);
			entity.CustomDate3 = Sql.ReadDateTime(row, CustomInfoSchema.CustomDate3);
			entity.CustomDate4 = Sql.ReadDateTime(row, CustomInfoSchema.CustomDate4);
			entity.CustomDate5 = Sql.ReadDateTime(row, CustomInfoSchema.CustomDate5);
			entity.CustomNumber1 = Sql.ReadDouble(row, CustomInfoSchema.CustomNumber1);
			entity.CustomNumber2 = Sql.ReadDouble(row, CustomInfoSchema.CustomNumber2);
			entity.CustomNumber3 = Sql.ReadDouble(row, CustomInfoSchema.CustomNumber3);
			entity.CustomNumber4 = Sql.ReadDouble(row, CustomInfoSchema.CustomNumber4);
			entity.CustomNumber5 = Sql.ReadDouble(row, CustomInfoSchema.CustomNumber5);
			entity.CustomCheckBox1 = Sql.ReadBoolean(row, CustomInfoSchema.CustomCheckBox1);
			entity.CustomCheckBox2 = Sql.ReadBoolean(row, CustomInfoSchema.CustomCheckBox2);
			entity.CustomCheckBox3 = Sql.ReadBoolean(row, CustomInfoSchema.CustomCheckBox3);
			entity.CustomCheckBox4 = Sql.ReadBoolean(row, CustomInfoSchema.CustomCheckBox4);
			entity.CustomCheckBox5 = Sql.ReadBoolean(row, CustomInfoSchema.CustomCheckBox5);
			entity.DateCreated = Sql.ReadDateTime(row, CustomInfoSchema.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(row, CustomInfoSchema.LastUpdated);
			entity.DBRowVersion = Sql.ReadBinary(row, CustomInfoSchema.DBRowVersion);
			entity.IsDirty = false;
		}

		internal bool Save(ConnectionWrapper connection, CustomInfo entity) {
			// Single record save - utilize the bulk save method.
			// Force the use of the standard save.
			List<CustomInfo> entities = new List<CustomInfo>();
			entities.Add(entity);
			// A one-entity list is below the 50-entity threshold, so IsBulkInsertable returns
			// false and the save always takes the adapter path.
			return this.BulkSave(connection, entities);
		}

		/// <summary>
		/// Returns true only if every step it ran succeeded; success is combined with &amp;= so one
		/// failure sticks. An empty list goes to the adapter path, stages nothing and returns true
		/// without a database call.
		/// </summary>
		internal bool BulkSave(ConnectionWrapper connection, List<CustomInfo> entities) {
			bool success = true;

			#region Bulk Save

			if (success) {
				// Entities sent through BulkInsert get their IDs by list position; all others get
				// theirs row by row from the adapter.
				if (IsBulkInsertable(entities)) {
					success &= this.BulkInsert(connection, entities);
				}
				else {

					// updateDictionary maps each staged row's RowIndex back to its entity so IDs
					// can be copied over; deleteList collects the IDs queued for deletion.
					Dictionary<int, CustomInfo> updateDictionary = new Dictionary<int, CustomInfo>();
					List<int> deleteList = new List<int>();

					#region Build Command

					DataTable batchDataTable = CreateBatchDataTable();
					int index;
					foreach (CustomInfo entity in entities) {
						// Stages three cases: a new entity not marked for deletion (insert), an
						// existing one marked for deletion (delete), and an existing dirty one
						// (update). A new entity marked for deletion and an unchanged existing one
						// need no database call and are left out.
						if (entity.ID == 0 && !entity.MarkedForDeletion || entity.ID != 0 && entity.MarkedForDeletion || (entity.ID != 0 && !entity.MarkedForDeletion && entity.IsDirty)) {
							// Do not duplicate entity updates.
							if (!deleteList.Contains(entity.ID)) {
								// Once a deletion of an ID is queued, later entities in the list
								// with that ID are skipped; an update of the same ID earlier in
								// the list is still staged. New entities always pass, since ID 0
								// never enters deleteList.
								index = AddBatchDataTableRow(batchDataTable, entity);
								// The key is the index AddBatchDataTableRow returned, 0 for the
								// first staged row and 1 for the next, which matches the RowIndex
								// column read back below.
								updateDictionary.Add(index, entity);
								if (entity.MarkedForDeletion) {
									deleteList.Add(entity.ID);
								}
							}
						}
					}

					#endregion

					#region Execute Command

					// When no entity needed a change, nothing is sent, logged or reset.
					if (updateDictionary.Count > 0) {
						// The adapter sends each staged row through the command matching its row
						// state, as set in AddBatchDataTableRow: Added rows to insert, Modified to
						// update, Deleted to delete.
						AdapterWrapper adapter = Sql.CreateAdapter(batchDataTable);
						adapter.SetInsertCommand(GenerateBatchInsertCommand(connection));
						adapter.SetUpdateCommand(GenerateBatchUpdateCommand(connection));
						adapter.SetDeleteCommand(GenerateBatchDeleteCommand(connection));
						// The ID copy-back, logging, deleted-record log and cache reset below run
						// only when the adapter reports success.
						success &= Sql.ExecuteAdapter(adapter);
						if (success) {
							if (this.RecordActivity) {
								StartActivityLog();
							}
							int rowIndex;
							int id;
							foreach (DataRow row in batchDataTable.Rows) {
								if (!row.HasErrors) {
									// A row without errors is matched to its entity by RowIndex;
									// for an inserted row the ID column now holds the value the
									// insert command's @id output wrote back, and for an updated
									// row it is the ID that was sent.
									rowIndex = Sql.ReadInt(row, BatchTableSchema.RowIndex);
									if (updateDictionary.ContainsKey(rowIndex)) {
										// Record ID change in activity log.
										if (this.RecordActivity) {
											// Logs the move from the entity's old ID, 0 for an
											// insert, to the ID now in the row, before the
											// entity's ID is overwritten below.
											AddActivityLogEntry(updateDictionary[rowIndex], "CustomInfo", updateDictionary[rowIndex].ID, Sql.ReadInt(row, CustomInfoSchema.ID));
										}
										// Update ID in entity after commit to DB.
										updateDictionary[rowIndex].ID = Sql.ReadInt(row, CustomInfoSchema.ID);
										// Cleared so the entity counts as saved; a later BulkSave
										// skips it until it changes again.
										updateDictionary[rowIndex].IsDirty = false;
									}
									else {
										// Every staged row was added to updateDictionary under its
										// RowIndex, so a missing key is reported through
										// ArgumentValidation.Fail with the index.
										ArgumentValidation.Fail("The dictionary [updateDictionary] does not contain a key for rowIndex [{0}].", rowIndex);
									}
								}
								else if (row.RowState == DataRowState.Deleted) {
									// A deleted row with errors lands here. Its ID is read from
									// the original version, since a Deleted row's current values
									// cannot be read, and it is dropped from deleteList. That
									// leaves only deletions whose rows reported no errors.
									id = Sql.ReadInt(row, CustomInfoSchema.ID, DataRowVersion.Original);
									if (deleteList.Contains(id)) {
										deleteList.Remove(id);
									}
								}
							}

							// Add the entry to the ActivityLog.
							if (this.RecordActivity) {
								foreach (CustomInfo entity in entities) {
									if (entity.MarkedForDeletion) {
										// A delete leaves the ID as it was, so the entity is
										// logged with the same value as old and new ID.
										AddActivityLogEntry(entity, "CustomInfo", entity.ID, entity.ID);
									}
								}
								success &= SaveActivityLog(connection);
							}

							// Runs after the activity log with deleteList pruned as above, and is
							// called even when the list is empty.
							success &= CreateDeletedDatabaseUpdatedLogRecords(connection, "CustomInfo", deleteList);
							if (this.UseDictionary) {
								// Reached only after a successful adapter run; a failed run leaves
								// the cache's refresh state as it was.
								ResetDictionaryLastRefreshed();
							}
						}
					}

					#endregion
				}
			}

			#endregion
			return success;
		}

		/// <summary>
		/// Inserts every entity with SqlBulkCopy, which returns no IDs, so the IDs are inferred
		/// from the table's maximum ID before and after the copy.
		/// </summary>
		private bool BulkInsert(ConnectionWrapper connection, List<CustomInfo> entities) {
			bool success = true;

			#region Bulk Insert

			// Read before the copy; the new rows are expected to take the IDs just above this
			// value.
			int maxID = this.GetMaxID(connection, "CustomInfo");

			if (success) {
				DataTable dataTable = this.CreateBatchDataTable();
				foreach (CustomInfo entity in entities) {
					this.AddBatchDataTableRow(dataTable, entity);
				}
				// RowIndex serves only the adapter path to match rows to entities; here list order
				// does that job, so the column is dropped before the copy.
				dataTable.Columns.Remove("RowIndex");

				// Runs on the wrapper's underlying connection under the transaction that
				// TransactionWrapper.GetTransaction returns.
				using (SqlBulkCopy bulk = new SqlBulkCopy(connection.Connection, SqlBulkCopyOptions.Default, TransactionWrapper.GetTransaction())) {
					bulk.BulkCopyTimeout = 180; // seconds
					bulk.DestinationTableName = "CustomInfo";
					// Every row's ID is 0 here; without SqlBulkCopyOptions.KeepIdentity that value
					// is not kept for an identity column, and the insert command's use of
					// SCOPE_IDENTITY shows ID is one.
					bulk.ColumnMappings.Add(CustomInfoSchema.ID.Name, CustomInfoSchema.ID.Name);
					bulk.ColumnMappings.Add(CustomInfoSchema.CustomText1.Name, CustomInfoSchema.CustomText1.Name);
					bulk.ColumnMappings.Add(CustomInfoSchema.CustomText2.Name, CustomInfoSchema.CustomText2.Name);
					bulk.ColumnMappings.Add(CustomInfoSchema.CustomText3.Name, CustomInfoSchema.CustomText3.Name);
					bulk.ColumnMappings.Add(CustomInfoSchema.CustomText4.Name, CustomInfoSchema.CustomText4.Name);
					bulk.ColumnMappings.Add(CustomInfoSchema.CustomText5.Name, CustomInfoSchema.CustomText5.Name);
					bulk.ColumnMappings.Add(CustomInfoSchema.CustomText6.Name, CustomInfoSchema.CustomText6.Name);
					bulk.ColumnMappings.Add(CustomInfoSchema.CustomText7.Name, CustomInfoSchema.CustomText7.Name);
					bulk.ColumnMappings.Add(CustomInfoSchema.CustomText8.Name, CustomInfoSchema.CustomText8.Name);
					bulk.ColumnMappings.Add(CustomInfoSchema.CustomText9.Name, CustomInfoSchema.CustomText9.Name);
					bulk.ColumnMappings.Add(CustomInfoSchema.CustomText10.Name, CustomInfoSchema.CustomText10.Name);
					bulk.ColumnMappings.Add(CustomInfoSchema.CustomDate1.Name, CustomInfoSchema.CustomDate1.Name);
					bulk.ColumnMappings.Add(CustomInfoSchema.CustomDate2.Name, CustomInfoSchema.CustomDate2.Name);
					bulk.ColumnMappings.Add(CustomInfoSchema.CustomDate3.Name, CustomInfoSchema.CustomDate3.Name);
					bulk.ColumnMappings.Add(CustomInfoSchema.CustomDate4.Name, CustomInfoSchema.CustomDate4.Name);
					bulk.ColumnMappings.Add(CustomInfoSchema.CustomDate5.Name, CustomInfoSchema.CustomDate5.Name);
					bulk.ColumnMappings.Add(CustomInfoSchema.CustomNumber1.Name, CustomInfoSchema.CustomNumber1.Name);
					bulk.ColumnMappings.Add(CustomInfoSchema.CustomNumber2.Name, CustomInfoSchema.CustomNumber2.Name);
					bulk.ColumnMappings.Add(CustomInfoSchema.CustomNumber3.Name, CustomInfoSchema.CustomNumber3.Name);
					bulk.ColumnMappings.Add(CustomInfoSchema.CustomNumber4.Name, CustomInfoSchema.CustomNumber4.Name);
					bulk.ColumnMappings.Add(CustomInfoSchema.CustomNumber5.Name, CustomInfoSchema.CustomNumber5.Name);
					bulk.ColumnMappings.Add(CustomInfoSchema.CustomCheckBox1.Name, CustomInfoSchema.CustomCheckBox1.Name);
					bulk.ColumnMappings.Add(CustomInfoSchema.CustomCheckBox2.Name, CustomInfoSchema.CustomCheckBox2.Name);
					bulk.ColumnMappings.Add(CustomInfoSchema.CustomCheckBox3.Name, CustomInfoSchema.CustomCheckBox3.Name);
					bulk.ColumnMappings.Add(CustomInfoSchema.CustomCheckBox4.Name, CustomInfoSchema.CustomCheckBox4.Name);
					bulk.ColumnMappings.Add(CustomInfoSchema.CustomCheckBox5.Name, CustomInfoSchema.CustomCheckBox5.Name);
					bulk.WriteToServer(dataTable);
					bulk.Close();
				}

				// NOTE: Since bulk insert does not return inserted IDs, we just get confirmation that the max ID increased by the number of inserted records.
				int currentID = this.GetMaxID(connection, "CustomInfo");
				// Example: with maxID 120 and 60 entities, success needs the maximum to be 180
				// now; any other value marks the insert as failed, and the entities then keep
				// their IDs and IsDirty unchanged.
				success = (currentID == maxID + entities.Count);
			}

			#endregion

			#region Return Inserted Record IDs

			if (success) {
				if (this.RecordActivity) {
					StartActivityLog();
				}
				int id;
				for (int i = 0; i < entities.Count; i++) {
					// Entity i gets maxID + i + 1, so with maxID 120 the first entity gets 121 and
					// the sixtieth gets 180, in list order.
					id = maxID + i + 1;
					if (this.RecordActivity) {
						AddActivityLogEntry(entities[i], "CustomInfo", entities[i].ID, id);
					}
					entities[i].ID = id;
					entities[i].IsDirty = false;
				}
				if (this.RecordActivity) {
					success &= SaveActivityLog(connection);
				}
			}

			#endregion

			// Called whether or not the count check passed, because WriteToServer has already run
			// by this point.
			if (this.UseDictionary) {
				ResetDictionaryLastRefreshed();
			}
			return success;
		}

		/// <summary>
		/// Bulk insert applies only to 50 or more entities that are all new and none marked for
		/// deletion; 49 new entities, or 200 with one existing ID among them, go through the
		/// adapter batch instead.
		/// </summary>
		private bool IsBulkInsertable(List<CustomInfo> entities) {

			// Below this record count bulk insert does not improve performance.
			if (entities.Count < 50) {
				return false;
			}

			foreach (CustomInfo entity in entities) {
				if (entity.ID != 0 || entity.MarkedForDeletion) {
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Returns false, so every activity-log call in BulkSave and BulkInsert is passed over.
		/// </summary>
		private bool RecordActivity {
			get {
				return false;
			}
		}

		/// <summary>
		/// Update command for Modified rows: every custom field is written from the row,
		/// LastUpdated comes from the server clock, and DateCreated is left as stored.
		/// </summary>
		private CommandWrapper GenerateBatchUpdateCommand(ConnectionWrapper connection) {

			string sql = @"UPDATE [CustomInfo] SET 
   CustomText1 = @customText1,
   CustomText2 = @customText2,
   CustomText3 = @customText3,
   CustomText4 = @customText4,
   CustomText5 = @customText5,
   CustomText6 = @customText6,
   CustomText7 = @customText7,
   CustomText8 = @customText8,
   CustomText9 = @customText9,
   CustomText10 = @customText10,
   CustomDate1 = @customDate1,
   CustomDate2 = @customDate2,
   CustomDate3 = @customDate3,
   CustomDate4 = @customDate4,
   CustomDate5 = @customDate5,
   CustomNumber1 = @customNumber1,
   CustomNumber2 = @customNumber2,
   CustomNumber3 = @customNumber3,
   CustomNumber4 = @customNumber4,
   CustomNumber5 = @customNumber5,
   CustomCheckBox1 = @customCheckBox1,
   CustomCheckBox2 = @customCheckBox2,
   CustomCheckBox3 = @customCheckBox3,
   CustomCheckBox4 = @customCheckBox4,
   CustomCheckBox5 = @customCheckBox5,
   LastUpdated = getdate()
WHERE ID = @id";

			CommandWrapper command = Sql.CreateCommand(sql, connection);

			Sql.SetParameterSourceColumn(command, "@customText1", CustomInfoSchema.CustomText1);
			Sql.SetParameterSourceColumn(command, "@customText2", CustomInfoSchema.CustomText2);
			Sql.SetParameterSourceColumn(command, "@customText3", CustomInfoSchema.CustomText3);
			Sql.SetParameterSourceColumn(command, "@customText4", CustomInfoSchema.CustomText4);
			Sql.SetParameterSourceColumn(command, "@customText5", CustomInfoSchema.CustomText5);
			Sql.SetParameterSourceColumn(command, "@customText6", CustomInfoSchema.CustomText6);
			Sql.SetParameterSourceColumn(command, "@customText7", CustomInfoSchema.CustomText7);
			Sql.SetParameterSourceColumn(command, "@customText8", CustomInfoSchema.CustomText8);
			Sql.SetParameterSourceColumn(command, "@customText9", CustomInfoSchema.CustomText9);
			Sql.SetParameterSourceColumn(command, "@customText10", CustomInfoSchema.CustomText10);
			Sql.SetParameterSourceColumn(command, "@customDate1", CustomInfoSchema.CustomDate1);
			Sql.SetParameterSourceColumn(command, "@customDate2", CustomInfoSchema.CustomDate2);
			Sql.SetParameterSourceColumn(command, "@customDate3", CustomInfoSchema.CustomDate3);
			Sql.SetParameterSourceColumn(command, "@customDate4", CustomInfoSchema.CustomDate4);
			Sql.SetParameterSourceColumn(command, "@customDate5", CustomInfoSchema.CustomDate5);
			Sql.SetParameterSourceColumn(command, "@customNumber1", CustomInfoSchema.CustomNumber1);
			Sql.SetParameterSourceColumn(command, "@customNumber2", CustomInfoSchema.CustomNumber2);
			Sql.SetParameterSourceColumn(command, "@customNumber3", CustomInfoSchema.CustomNumber3);
			Sql.SetParameterSourceColumn(command, "@customNumber4", CustomInfoSchema.CustomNumber4);
			Sql.SetParameterSourceColumn(command, "@customNumber5", CustomInfoSchema.CustomNumber5);
			Sql.SetParameterSourceColumn(command, "@customCheckBox1", CustomInfoSchema.CustomCheckBox1);
			Sql.SetParameterSourceColumn(command, "@customCheckBox2", CustomInfoSchema.CustomCheckBox2);
			Sql.SetParameterSourceColumn(command, "@customCheckBox3", CustomInfoSchema.CustomCheckBox3);
			Sql.SetParameterSourceColumn(command, "@customCheckBox4", CustomInfoSchema.CustomCheckBox4);
			Sql.SetParameterSourceColumn(command, "@customCheckBox5", CustomInfoSchema.CustomCheckBox5);
			Sql.SetParameterSourceColumn(command, "@id", CustomInfoSchema.ID);

			// Nothing is read back into the row, so its ID stays the one sent, and the copy-back
			// loop writes that same ID onto the entity.
			command.Command.UpdatedRowSource = UpdateRowSource.None;
			return command;
		}
		private CommandWrapper GenerateBatchInsertCommand(ConnectionWrapper connection) {

			string sql = @"INSERT INTO [CustomInfo] (
   CustomText1,
   CustomText2,
   CustomText3,
   CustomText4,
   CustomText5,
   CustomText6,
   CustomText7,
   CustomText8,
   CustomText9,
   CustomText10,
   CustomDate1,
   CustomDate2,
   CustomDate3,
   CustomDate4,
   CustomDate5,
   CustomNumber1,
   CustomNumber2,
   CustomNumber3,
   CustomNumber4,
   CustomNumber5,
   CustomCheckBox1,
   CustomCheckBox2,
   CustomCheckBox3,
   CustomCheckBox4,
   CustomCheckBox5,
   LastUpdated,
   DateCreated)
VALUES
	(
   @customText1,
   @customText2,
   @customText3,
   @customText4,
   @customText5,
   @customText6,
   @customText7,
   @customText8,
   @customText9,
   @customText10,
   @customDate1,
   @customDate2,
   @customDate3,
   @customDate4,
   @customDate5,
   @customNumber1,
   @customNumber2,
   @customNumber3,
   @customNumber4,
   @customNumber5,
   @customCheckBox1,
   @customCheckBox2,
   @customCheckBox3,
   @customCheckBox4,
   @customCheckBox5,
   getdate(),
   getdate())
SET @id = SCOPE_IDENTITY() ";

			CommandWrapper command = Sql.CreateCommand(sql, connection);

			Sql.SetParameterSourceColumn(command, "@customText1", CustomInfoSchema.CustomText1);
			Sql.SetParameterSourceColumn(command, "@customText2", CustomInfoSchema.CustomText2);
			Sql.SetParameterSourceColumn(command, "@customText3", CustomInfoSchema.CustomText3);
			Sql.SetParameterSourceColumn(command, "@customText4", CustomInfoSchema.CustomText4);
			Sql.SetParameterSourceColumn(command, "@customText5", CustomInfoSchema.CustomText5);
			Sql.SetParameterSourceColumn(command, "@customText6", CustomInfoSchema.CustomText6);
			Sql.SetParameterSourceColumn(command, "@customText7", CustomInfoSchema.CustomText7);
			Sql.SetParameterSourceColumn(command, "@customText8", CustomInfoSchema.CustomText8);
			Sql.SetParameterSourceColumn(command, "@customText9", CustomInfoSchema.CustomText9);
			Sql.SetParameterSourceColumn(command, "@customText10", CustomInfoSchema.CustomText10);
			Sql.SetParameterSourceColumn(command, "@customDate1", CustomInfoSchema.CustomDate1);
			Sql.SetParameterSourceColumn(command, "@customDate2", CustomInfoSchema.CustomDate2);
			Sql.SetParameterSourceColumn(command, "@customDate3", CustomInfoSchema.CustomDate3);
			Sql.SetParameterSourceColumn(command, "@customDate4", CustomInfoSchema.CustomDate4);
			Sql.SetParameterSourceColumn(command, "@customDate5", CustomInfoSchema.CustomDate5);
			Sql.SetParameterSourceColumn(command, "@customNumber1", CustomInfoSchema.CustomNumber1);
			Sql.SetParameterSourceColumn(command, "@customNumber2", CustomInfoSchema.CustomNumber2);
			Sql.SetParameterSourceColumn(command, "@customNumber3", CustomInfoSchema.CustomNumber3);
			Sql.SetParameterSourceColumn(command, "@customNumber4", CustomInfoSchema.CustomNumber4);
			Sql.SetParameterSourceColumn(command, "@customNumber5", CustomInfoSchema.CustomNumber5);
			Sql.SetParameterSourceColumn(command, "@customCheckBox1", CustomInfoSchema.CustomCheckBox1);
			Sql.SetParameterSourceColumn(command, "@customCheckBox2", CustomInfoSchema.CustomCheckBox2);
			Sql.SetParameterSourceColumn(command, "@customCheckBox3", CustomInfoSchema.CustomCheckBox3);
			Sql.SetParameterSourceColumn(command, "@customCheckBox4", CustomInfoSchema.CustomCheckBox4);
			Sql.SetParameterSourceColumn(command, "@customCheckBox5", CustomInfoSchema.CustomCheckBox5);
			// Bound to the ID column as an output, so the generated ID flows back into the row
			// rather than the row's 0 being sent.
			Sql.SetParameterSourceColumn(command, "@id", CustomInfoSchema.ID, ParameterDirection.Output);

			// OutputParameters makes the adapter copy @id into the row's ID column after each
			// insert, which is where BulkSave reads the new ID from.
			command.Command.UpdatedRowSource = UpdateRowSource.OutputParameters;
			return command;
		}
		/// <summary>
		/// Delete command for Deleted rows, matching on ID alone.
		/// </summary>
		private CommandWrapper GenerateBatchDeleteCommand(ConnectionWrapper connection) {

			string sql = "DELETE FROM [CustomInfo] WHERE ID = @id ";
			CommandWrapper command = Sql.CreateCommand(sql, connection);

			Sql.SetParameterSourceColumn(command, "@id", CustomInfoSchema.ID);

			command.Command.UpdatedRowSource = UpdateRowSource.None;
			return command;
		}

		/// <summary>
		/// Column set shared by both save paths: RowIndex first, then ID and the 25 custom fields.
		/// DateCreated, LastUpdated and DBRowVersion are absent, matching the commands, which set
		/// the dates in SQL, and the bulk-copy mappings, which leave them out.
		/// </summary>
		private DataTable CreateBatchDataTable() {

			DataTable dataTable = new DataTable();
			Sql.AddColumn(dataTable, BatchTableSchema.RowIndex);
			Sql.AddColumn(dataTable, CustomInfoSchema.ID);
			Sql.AddColumn(dataTable, CustomInfoSchema.CustomText1);
			Sql.AddColumn(dataTable, CustomInfoSchema.CustomText2);
			Sql.AddColumn(dataTable, CustomInfoSchema.CustomText3);
			Sql.AddColumn(dataTable, CustomInfoSchema.CustomText4);
			Sql.AddColumn(dataTable, CustomInfoSchema.CustomText5);
			Sql.AddColumn(dataTable, CustomInfoSchema.CustomText6);
			Sql.AddColumn(dataTable, CustomInfoSchema.CustomText7);
			Sql.AddColumn(dataTable, CustomInfoSchema.CustomText8);
			Sql.AddColumn(dataTable, CustomInfoSchema.CustomText9);
			Sql.AddColumn(dataTable, CustomInfoSchema.CustomText10);
			Sql.AddColumn(dataTable, CustomInfoSchema.CustomDate1);
			Sql.AddColumn(dataTable, CustomInfoSchema.CustomDate2);
			Sql.AddColumn(dataTable, CustomInfoSchema.CustomDate3);
			Sql.AddColumn(dataTable, CustomInfoSchema.CustomDate4);
			Sql.AddColumn(dataTable, CustomInfoSchema.CustomDate5);
			Sql.AddColumn(dataTable, CustomInfoSchema.CustomNumber1);
			Sql.AddColumn(dataTable, CustomInfoSchema.CustomNumber2);
			Sql.AddColumn(dataTable, CustomInfoSchema.CustomNumber3);
			Sql.AddColumn(dataTable, CustomInfoSchema.CustomNumber4);
			Sql.AddColumn(dataTable, CustomInfoSchema.CustomNumber5);
			Sql.AddColumn(dataTable, CustomInfoSchema.CustomCheckBox1);
			Sql.AddColumn(dataTable, CustomInfoSchema.CustomCheckBox2);
			Sql.AddColumn(dataTable, CustomInfoSchema.CustomCheckBox3);
			Sql.AddColumn(dataTable, CustomInfoSchema.CustomCheckBox4);
			Sql.AddColumn(dataTable, CustomInfoSchema.CustomCheckBox5);
			return dataTable;
		}

		/// <summary>
		/// Appends one entity as a row and returns its position, taken before the add, so the first
		/// row gets 0 and the second 1; the same value is stored in RowIndex.
		/// </summary>
		private int AddBatchDataTableRow(DataTable batchDataTable, CustomInfo entity) {
			int rowIndex = batchDataTable.Rows.Count;

			DataRow row = batchDataTable.NewRow();
			Sql.Write(row, BatchTableSchema.RowIndex, rowIndex);
			Sql.Write(row, CustomInfoSchema.ID, entity.ID);
			Sql.Write(row, CustomInfoSchema.CustomText1, entity.CustomText1);
			Sql.Write(row, CustomInfoSchema.CustomText2, entity.CustomText2);
			Sql.Write(row, CustomInfoSchema.CustomText3, entity.CustomText3);
			Sql.Write(row, CustomInfoSchema.CustomText4, entity.CustomText4);
			Sql.Write(row, CustomInfoSchema.CustomText5, entity.CustomText5);
			Sql.Write(row, CustomInfoSchema.CustomText6, entity.CustomText6);
			Sql.Write(row, CustomInfoSchema.CustomText7, entity.CustomText7);
			Sql.Write(row, CustomInfoSchema.CustomText8, entity.CustomText8);
			Sql.Write(row, CustomInfoSchema.CustomText9, entity.CustomText9);
			Sql.Write(row, CustomInfoSchema.CustomText10, entity.CustomText10);
			Sql.Write(row, CustomInfoSchema.CustomDate1, entity.CustomDate1);
			Sql.Write(row, CustomInfoSchema.CustomDate2, entity.CustomDate2);
			Sql.Write(row, CustomInfoSchema.CustomDate3, entity.CustomDate3);
			Sql.Write(row, CustomInfoSchema.CustomDate4, entity.CustomDate4);
			Sql.Write(row, CustomInfoSchema.CustomDate5, entity.CustomDate5);
			Sql.Write(row, CustomInfoSchema.CustomNumber1, entity.CustomNumber1);
			Sql.Write(row, CustomInfoSchema.CustomNumber2, entity.CustomNumber2);
			Sql.Write(row, CustomInfoSchema.CustomNumber3, entity.CustomNumber3);
			Sql.Write(row, CustomInfoSchema.CustomNumber4, entity.CustomNumber4);
			Sql.Write(row, CustomInfoSchema.CustomNumber5, entity.CustomNumber5);
			Sql.Write(row, CustomInfoSchema.CustomCheckBox1, entity.CustomCheckBox1);
			Sql.Write(row, CustomInfoSchema.CustomCheckBox2, entity.CustomCheckBox2);
			Sql.Write(row, CustomInfoSchema.CustomCheckBox3, entity.CustomCheckBox3);
			Sql.Write(row, CustomInfoSchema.CustomCheckBox4, entity.CustomCheckBox4);
			Sql.Write(row, CustomInfoSchema.CustomCheckBox5, entity.CustomCheckBox5);
			batchDataTable.Rows.Add(row);

			// The row is made Unchanged first because SetAdded and SetModified accept only
			// Unchanged rows, and Delete on an Added row would remove it outright instead of
			// leaving a Deleted row for the delete command.
			row.AcceptChanges();
			// Deletion is checked before the ID, so a marked entity always becomes a Deleted row;
			// BulkSave stages such entities only when their ID is non-zero.
			if (entity.MarkedForDeletion) {
				row.Delete();
			}
			else if (entity.ID == 0) {
				row.SetAdded();
			}
			else {
				row.SetModified();
			}

			return rowIndex;
		}
	}
}
