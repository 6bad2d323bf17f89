/*
 * Loads and saves AppUserPreference rows, keeping a per-thread cache of the whole table keyed by
 * ID. Reads go through GetDictionary, which reloads the full table through ReadDictionary when the
 * base-class refresh check fires or nothing is cached yet, and they hand out clones with IsDirty
 * cleared. Saves funnel into BulkSave, which sends 50 or more new, undeleted entities through
 * SqlBulkCopy and everything else through a DataAdapter batch of insert, update and delete
 * commands. New IDs are then written back onto the entities, activity log entries are recorded,
 * and the cache's refresh marker is reset through the base class.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Runtime.CompilerServices;
using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedulePremium.SDK.Schema;
using AppUserPreferenceSchema = TORSATRA.SnapSchedulePremium.SDK.Schema.AppUserPreference;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.BusinessInfo
{
	internal class AppUserPreferencePersistence : BaseEntityPersistence
	{
		#region Constructor

		public AppUserPreferencePersistence()
		{
		}

		#endregion

		#region Singleton Instance

		/// <summary>
		/// Cached rows keyed by ID; null until the first GetDictionary call, and in this class only
		/// ever replaced as a whole by a fresh read, never changed entry by entry.
		/// </summary>
		private Dictionary<int, AppUserPreference> dictionary;

		/// <summary>
		/// ThreadStatic gives each thread its own instance and therefore its own cache, so the lazy
		/// creation in Instance needs no lock.
		/// </summary>
		[ThreadStatic]
		private static AppUserPreferencePersistence instance;

		public static AppUserPreferencePersistence Instance
		{
			get
			{
				if(instance == null)
				{
					instance = new AppUserPreferencePersistence();
				}
				
				return instance;
			}
		}

		/// <summary>
		/// Clears only the calling thread's instance; the next Instance access on that thread
		/// builds a new one with an empty cache, so the table is read again.
		/// </summary>
		public static void KillInstance()
		{
			if(instance != null)
			{
				instance = null;
			}
		}

		#endregion

		#region Dictionary

		/// <summary>
		/// Always true, so every read goes through the cache and the branches that query the table
		/// directly are not taken.
		/// </summary>
		private bool UseDictionary
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Reloads the whole table when the base-class check against the LastUpdated column reports
		/// the cache stale or nothing is cached yet. Otherwise it returns the stored dictionary
		/// itself, which is why the Read methods hand out clones of its entries.
		/// </summary>
		private Dictionary<int, AppUserPreference> GetDictionary(ConnectionWrapper connection)
		{
			if(!this.UseDictionary)
			{
				ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
			}

			if(CheckIfDictionaryNeedsRefreshing(AppUserPreferenceSchema.LastUpdated) || this.dictionary == null)
			{
				this.dictionary = ReadDictionary(connection);
			}

			return this.dictionary;
		}

		private Dictionary<int, AppUserPreference> ReadDictionary(ConnectionWrapper connection)
		{
			// With id 0 and an empty field name, the query has no WHERE clause and reads every
			// row.
			return ReadDictionary(connection, 0, string.Empty, string.Empty);
		}

		private Dictionary<int, AppUserPreference> ReadDictionary(ConnectionWrapper connection, int id)
		{
			return ReadDictionary(connection, id, string.Empty, string.Empty);
		}

		/// <summary>
		/// Joins the IDs into a comma list for an IN clause, e.g. [3, 7, 12] becomes "3, 7, 12". An
		/// empty list yields an empty string; the ReadAll overloads call this only when they have
		/// at least one parent.
		/// </summary>
		private Dictionary<int, AppUserPreference> ReadDictionary(ConnectionWrapper connection, string parentIDFieldName, List<int> parentIDList)
		{
			string parentIDListString = string.Empty;
			
			foreach(int parentID in parentIDList)
			{
				if(parentIDListString.Length > 0)
				{
					parentIDListString += ", ";
				}

				parentIDListString += Formatter.FormatInteger(parentID);
			}

			return ReadDictionary(connection, 0, parentIDFieldName, parentIDListString);
		}

		private Dictionary<int, AppUserPreference> ReadDictionary(ConnectionWrapper connection, int id, string parentIDFieldName, string parentIDListString)
		{
			string sql = string.Empty;

			sql += "SELECT * FROM [AppUserPreference] ";
				
			if(id != 0)
			{
				sql += "WHERE [AppUserPreference].ID = @id ";
			}
			else if(parentIDFieldName.Length > 0)
			{
				sql += string.Format("WHERE [AppUserPreference].{0} IN ({1}) ", parentIDFieldName, parentIDListString);
			}

			CommandWrapper command = TORSATRA.SqlDriver.SDK.Sql.CreateCommand(sql, connection);

			if(id != 0)
			{
				command.AddParameter("@id", SqlDbType.Int).Value = id;
			}

			DataSet dataSet = Sql.ExecuteDataSet(command);

			Dictionary<int, AppUserPreference> dictionary = new Dictionary<int, AppUserPreference>();
			
			PopulateDictionary(dictionary, connection, Sql.GetTable(dataSet, 0));
			
			return dictionary;
		}

		/// <summary>
		/// Maps each row field by field into a new entity marked clean. A null table leaves the
		/// dictionary unchanged, and when two rows share an ID only the first is kept.
		/// </summary>
		internal void PopulateDictionary(Dictionary<int, AppUserPreference> dictionary, ConnectionWrapper connection, DataTable table)
		{
			if(table != null)
			{
				AppUserPreference entity;

				foreach(DataRow row in table.Rows)
				{
					entity = new AppUserPreference();
					entity.ID = Sql.ReadInt(row, AppUserPreferenceSchema.ID);
					entity.AppUserPreferenceCategoryID = Sql.ReadInt(row, AppUserPreferenceSchema.AppUserPreferenceCategoryID);
					entity.Description = Sql.ReadString(row, AppUserPreferenceSchema.Description);
					entity.ShortDescription = Sql.ReadString(row, AppUserPreferenceSchema.ShortDescription);
					entity.Value1 = Sql.ReadString(row, AppUserPreferenceSchema.Value1);
					entity.Value2 = Sql.ReadString(row, AppUserPreferenceSchema.Value2);
					entity.Value3 = Sql.ReadString(row, AppUserPreferenceSchema.Value3);
					entity.Value4 = Sql.ReadString(row, AppUserPreferenceSchema.Value4);
					entity.AppUserID = Sql.ReadInt(row, AppUserPreferenceSchema.AppUserID);
					entity.DateCreated = Sql.ReadDateTime(row, AppUserPreferenceSchema.DateCreated);
					entity.LastUpdated = Sql.ReadDateTime(row, AppUserPreferenceSchema.LastUpdated);
					entity.DBRowVersion = Sql.ReadBinary(row, AppUserPreferenceSchema.DBRowVersion);
					entity.IsDirty = false;
					
					if(!dictionary.ContainsKey(entity.ID))
					{
						dictionary.Add(entity.ID, entity);
					}
				}
			}
		}
		
		#endregion

		#region Read Methods

		/// <summary>
		/// Never returns null: for id 0 or an ID that is not present it returns a new empty entity.
		/// From the cache it returns the result of Clone, not the stored instance, with IsDirty
		/// cleared.
		/// </summary>
		internal AppUserPreference Read(ConnectionWrapper connection, int id)
		{
			AppUserPreference entity = new AppUserPreference();

			if(id != 0)
			{
				if(this.UseDictionary)
				{
					Dictionary<int, AppUserPreference> dictionary = GetDictionary(connection);

					if(dictionary.ContainsKey(id))
					{
						entity = dictionary[id].Clone();
						entity.IsDirty = false;
					}
				}
				else
				{
					Dictionary<int, AppUserPreference> dictionary = ReadDictionary(connection, id);

					if(dictionary.ContainsKey(id))
					{
						entity = dictionary[id];
					}
				}
			}

			return entity;
		}

		/// <summary>
		/// Returns a clone of every cached entity with IsDirty cleared, in whatever order the
		/// dictionary enumerates its values.
		/// </summary>
		internal List<AppUserPreference> ReadAll(ConnectionWrapper connection)
		{
			List<AppUserPreference> entities = new List<AppUserPreference>();

			if(this.UseDictionary)
			{
				Dictionary<int, AppUserPreference> dictionary = GetDictionary(connection);

				foreach(AppUserPreference entity in dictionary.Values)
				{
					AppUserPreference clone = entity.Clone();
					clone.IsDirty = false;
					entities.Add(clone);
				}
			}
			else
			{
				Dictionary<int, AppUserPreference> dictionary = ReadDictionary(connection);
				
				entities.AddRange(dictionary.Values);
			}

			return entities;
		}

		/// <summary>
		/// Collects the category IDs and keeps the cached entities whose
		/// AppUserPreferenceCategoryID is among them. An empty parents list returns an empty list
		/// without touching the cache or the database.
		/// </summary>
		internal List<AppUserPreference> ReadAll(ConnectionWrapper connection, List<AppUserPreferenceCategory> parents)
		{
			List<AppUserPreference> entities = new List<AppUserPreference>();

			if(parents.Count > 0)
			{
				List<int> parentIDList = new List<int>();
				
				foreach(AppUserPreferenceCategory parent in parents)
				{
					parentIDList.Add(parent.ID);
				}

				if(this.UseDictionary)
				{
					Dictionary<int, AppUserPreference> dictionary = GetDictionary(connection);

					foreach(AppUserPreference entity in dictionary.Values)
					{
						if(parentIDList.Contains(entity.AppUserPreferenceCategoryID))
						{
							AppUserPreference clone = entity.Clone();
							clone.IsDirty = false;
							entities.Add(clone);
						}
					}
				}
				else
				{
					Dictionary<int, AppUserPreference> dictionary = ReadDictionary(connection, "AppUserPreferenceCategoryID", parentIDList);
				
					entities.AddRange(dictionary.Values);
				}
			}

			return entities;
		}

		/// <summary>
		/// Same filtering as the category overload, but matched on AppUserID.
		/// </summary>
		internal List<AppUserPreference> ReadAll(ConnectionWrapper connection, List<AppUser> parents)
		{
			List<AppUserPreference> entities = new List<AppUserPreference>();

			if(parents.Count > 0)
			{
				List<int> parentIDList = new List<int>();
				
				foreach(AppUser parent in parents)
				{
					parentIDList.Add(parent.ID);
				}

				if(this.UseDictionary)
				{
					Dictionary<int, AppUserPreference> dictionary = GetDictionary(connection);

					foreach(AppUserPreference entity in dictionary.Values)
					{
						if(parentIDList.Contains(entity.AppUserID))
						{
							AppUserPreference clone = entity.Clone();
							clone.IsDirty = false;
							entities.Add(clone);
						}
					}
				}
				else
				{
					Dictionary<int, AppUserPreference> dictionary = ReadDictionary(connection, "AppUserID", parentIDList);
				
					entities.AddRange(dictionary.Values);
				}
			}

			return entities;
		}

		#endregion

		#region Load Methods

		/// <summary>
		/// Fills an existing entity from one row with the same column mapping as PopulateDictionary
		/// and marks it clean.
		/// </summary>
		internal void Populate(AppUserPreference entity, ConnectionWrapper connection, DataRow row)
		{
			ArgumentValidation.CheckNull(row, "row");

			entity.ID = Sql.ReadInt(row, AppUserPreferenceSchema.ID);
			entity.AppUserPreferenceCategoryID = Sql.ReadInt(row, AppUserPreferenceSchema.AppUserPreferenceCategoryID);
			entity.Description = Sql.ReadString(row, AppUserPreferenceSchema.Description);
			entity.ShortDescription = Sql.ReadString(row, AppUserPreferenceSchema.ShortDescription);
			entity.Value1 = Sql.ReadString(row, AppUserPreferenceSchema.Value1);
			entity.Value2 = Sql.ReadString(row, AppUserPreferenceSchema.Value2);
			entity.Value3 = Sql.ReadString(row, AppUserPreferenceSchema.Value3);
			entity.Value4 = Sql.ReadString(row, AppUserPreferenceSchema.Value4);
			entity.AppUserID = Sql.ReadInt(row, AppUserPreferenceSchema.AppUserID);
			entity.DateCreated = Sql.ReadDateTime(row, AppUserPreferenceSchema.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(row, AppUserPreferenceSchema.LastUpdated);
			entity.DBRowVersion = Sql.ReadBinary(row, AppUserPreferenceSchema.DBRowVersion);
			entity.IsDirty = false;
		}
		
		#endregion

		#region Save Methods
		
		/// <summary>
		/// With a single item IsBulkInsertable returns false, so this always takes the adapter
		/// batch path.
		/// </summary>
		internal bool Save(ConnectionWrapper connection, AppUserPreference entity)
		{
			List<AppUserPreference> entities = new List<AppUserPreference>();
			entities.Add(entity);
			
			return BulkSave(connection, entities);
		}

		/// <summary>
		/// Returns false when the adapter batch, the activity log save or the deleted-record
		/// logging fails. A failed ExecuteAdapter skips ID write-back, logging and the cache reset.
		/// </summary>
		internal bool BulkSave(ConnectionWrapper connection, List<AppUserPreference> entities)
		{
			bool success = true;

			if(success)
			{
				if(IsBulkInsertable(entities))
				{
					success &= BulkInsert(connection, entities);
				}
				else
				{
					Dictionary<int, AppUserPreference> updateDictionary = new Dictionary<int, AppUserPreference>();
					List<int> deletedIDs = new List<int>();
					
					DataTable batchDataTable = CreateBatchDataTable();

					foreach(AppUserPreference entity in entities)
					{
						// Queues new entities not marked for deletion, existing ones marked for
						// deletion, and existing dirty ones. For example, ID 0 marked deleted is
						// skipped, ID 5 marked deleted goes in as a delete, ID 5 dirty goes in as
						// an update, and ID 5 clean is skipped.
						if(entity.ID == 0 && !entity.MarkedForDeletion || (entity.ID != 0 && entity.MarkedForDeletion || entity.ID != 0 && !entity.MarkedForDeletion && entity.IsDirty))
						{
							// Once an ID is queued for deletion, later entities with the same ID
							// are skipped, so that ID is not also updated after its delete.
							if(!deletedIDs.Contains(entity.ID))
							{
								int rowIndex = AddBatchDataTableRow(batchDataTable, entity);

								// Maps the batch row's RowIndex back to its entity so the ID read
								// after execution lands on the right object.
								updateDictionary.Add(rowIndex, entity);
							
								if(entity.MarkedForDeletion)
								{
									deletedIDs.Add(entity.ID);
								}
							}
						}
					}

					if(updateDictionary.Count > 0)
					{
						AdapterWrapper adapter = Sql.CreateAdapter(batchDataTable);

						// The adapter picks the command from each row's state: Added rows run the
						// insert, Modified rows the update, and Deleted rows the delete.
						adapter.SetInsertCommand(GenerateBatchInsertCommand(connection));
						adapter.SetUpdateCommand(GenerateBatchUpdateCommand(connection));
						adapter.SetDeleteCommand(GenerateBatchDeleteCommand(connection));

						success &= Sql.ExecuteAdapter(adapter);
					
						if(success)
						{
							if(this.RecordActivity)
							{
								StartActivityLog();
							}

							foreach(DataRow row in batchDataTable.Rows)
							{
								if(!row.HasErrors)
								{
									// For an inserted row the insert command's output parameter
									// has already put the new identity into the ID column; for an
									// updated row this is the ID that was sent.
									int rowIndex = Sql.ReadInt(row, BatchTableSchema.RowIndex);

									if(updateDictionary.ContainsKey(rowIndex))
									{
										if(this.RecordActivity)
										{
											// The log entry receives the ID before and after the
											// save, e.g. 0 and 412 for a new row, so it must be
											// written before the entity's ID is overwritten.
											AddActivityLogEntry(updateDictionary[rowIndex], "AppUserPreference", updateDictionary[rowIndex].ID, Sql.ReadInt(row, AppUserPreferenceSchema.ID));
										}

										updateDictionary[rowIndex].ID = Sql.ReadInt(row, AppUserPreferenceSchema.ID);
										updateDictionary[rowIndex].IsDirty = false;
									}
									else
									{
										ArgumentValidation.Fail("The dictionary [updateDictionary] does not contain a key for rowIndex [{0}].", rowIndex);
									}
								}
								else if(row.RowState == DataRowState.Deleted)
								{
									// A deleted row's current values can't be read, so the ID
									// comes from the Original version. A deletion that ended with
									// row errors is dropped from deletedIDs and so gets no
									// deleted-record log entry.
									int id = Sql.ReadInt(row, AppUserPreferenceSchema.ID, DataRowVersion.Original);

									if(deletedIDs.Contains(id))
									{
										deletedIDs.Remove(id);
									}
								}
							}
							
							if(this.RecordActivity)
							{
								foreach(AppUserPreference entity in entities)
								{
									if(entity.MarkedForDeletion)
									{
										// Deleted entities keep their ID, so the same value is
										// passed as both the old and the new ID.
										AddActivityLogEntry(entity, "AppUserPreference", entity.ID, entity.ID);
									}
								}

								success &= SaveActivityLog(connection);
							}

							// Sets DatabaseUpdatedLog records for each table deleted.
		
							success &= CreateDeletedDatabaseUpdatedLogRecords(connection, "AppUserPreference", deletedIDs);
							
							if(this.UseDictionary)
							{
								// Runs only when the adapter batch succeeded; the bulk-insert path
								// resets whether or not its count check passed.
								ResetDictionaryLastRefreshed();
							}
						}
					}
				}
			}
	
			return success;
		}

		/// <summary>
		/// Sends every entity in one SqlBulkCopy and infers the new IDs from the table's maximum ID
		/// before and after the copy. The copy counts as successful only if the maximum grew by
		/// exactly the number of entities: a start of 120 with 60 entities must end at 180, and the
		/// entities then get IDs 121 through 180 in list order. If the check fails, no IDs are
		/// written back and no activity is logged.
		/// </summary>
		private bool BulkInsert(ConnectionWrapper connection, List<AppUserPreference> entities)
		{
			bool success = true;

			int startingMaxID = GetMaxID(connection, "AppUserPreference");

			if(success)
			{
				DataTable batchDataTable = CreateBatchDataTable();

				foreach(AppUserPreference entity in entities)
				{
					AddBatchDataTableRow(batchDataTable, entity);
				}

				// RowIndex serves only the adapter path and has no column in the destination
				// table, so it is dropped before the copy.
				batchDataTable.Columns.Remove("RowIndex");

				// Default options do not include KeepIdentity, so SQL Server generates values for
				// an identity ID column instead of taking the zeros written from the new entities.
				// The copy runs under the transaction returned by TransactionWrapper.
				using(SqlBulkCopy copy = new SqlBulkCopy(connection.Connection, SqlBulkCopyOptions.Default, TransactionWrapper.GetTransaction()))
				{
					// Timeout in seconds.
					copy.BulkCopyTimeout = 180;
					copy.DestinationTableName = "AppUserPreference";

					copy.ColumnMappings.Add(AppUserPreferenceSchema.ID.Name, AppUserPreferenceSchema.ID.Name);
					copy.ColumnMappings.Add(AppUserPreferenceSchema.AppUserPreferenceCategoryID.Name, AppUserPreferenceSchema.AppUserPreferenceCategoryID.Name);
					copy.ColumnMappings.Add(AppUserPreferenceSchema.Description.Name, AppUserPreferenceSchema.Description.Name);
					copy.ColumnMappings.Add(AppUserPreferenceSchema.ShortDescription.Name, AppUserPreferenceSchema.ShortDescription.Name);
					copy.ColumnMappings.Add(AppUserPreferenceSchema.Value1.Name, AppUserPreferenceSchema.Value1.Name);
					copy.ColumnMappings.Add(AppUserPreferenceSchema.Value2.Name, AppUserPreferenceSchema.Value2.Name);
					copy.ColumnMappings.Add(AppUserPreferenceSchema.Value3.Name, AppUserPreferenceSchema.Value3.Name);
					copy.ColumnMappings.Add(AppUserPreferenceSchema.Value4.Name, AppUserPreferenceSchema.Value4.Name);
					copy.ColumnMappings.Add(AppUserPreferenceSchema.AppUserID.Name, AppUserPreferenceSchema.AppUserID.Name);
				
					copy.WriteToServer(batchDataTable);

					copy.Close();
				}

				int endingMaxID = GetMaxID(connection, "AppUserPreference");

				success = endingMaxID == startingMaxID + entities.Count;
			}

			if(success)
			{
				if(this.RecordActivity)
				{
					StartActivityLog();
				}

				// Go back and see what the new identity numbers
				// are and set them on the entity objects.

				for(int i = 0; i < entities.Count; i++)
				{
					// i is zero-based, hence the +1: the first entity gets startingMaxID + 1.
					int newID = startingMaxID + i + 1;

					if(this.RecordActivity)
					{
						AddActivityLogEntry(entities[i], "AppUserPreference", entities[i].ID, newID);
					}

					entities[i].ID = newID;
					entities[i].IsDirty = false;
				}

				if(this.RecordActivity)
				{
					success &= SaveActivityLog(connection);
				}
			}

			if(this.UseDictionary)
			{
				ResetDictionaryLastRefreshed();
			}

			return success;
		}

		/// <summary>
		/// Bulk copy is chosen only for 50 or more entities that are all new and none marked for
		/// deletion. For example, 49 new entities, or 100 entities with one existing ID among them,
		/// go through the adapter batch instead.
		/// </summary>
		private bool IsBulkInsertable(List<AppUserPreference> entities)
		{
			// For small numbers of rows the batch adapter path is used
			// instead of the bulk copy API.

			if(entities.Count < 50)
			{
				return false;
			}

			// This is by design:  If any record already exists or is marked for deletion - no bulk insert.

			foreach(AppUserPreference entity in entities)
			{
				if(entity.ID != 0 || entity.MarkedForDeletion)
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Always true, so both save paths write activity log entries and save the log.
		/// </summary>
		private bool RecordActivity
		{
			get
			{
				return true;
			}
		}

		#endregion

		#region SqlDriver Commands

		/// <summary>
		/// Matches on ID alone and sets LastUpdated from the server clock. UpdateRowSource.None
		/// means nothing is read back into the batch row.
		/// </summary>
		private CommandWrapper GenerateBatchUpdateCommand(ConnectionWrapper connection)
		{
			string sql =
				"UPDATE [AppUserPreference] SET" +
				"    AppUserPreferenceCategoryID = @appUserPreferenceCategoryID," +
				"    Description = @description," +
				"    ShortDescription = @shortDescription," +
				"    Value1 = @value1," +
				"    Value2 = @value2," +
				"    Value3 = @value3," +
				"    Value4 = @value4," +
				"    AppUserID = @appUserID," +
				"    LastUpdated = getdate() " +
				"WHERE ID = @id";
				
			CommandWrapper command = Sql.CreateCommand(sql, connection);

			Sql.SetParameterSourceColumn(command, "@appUserPreferenceCategoryID", AppUserPreferenceSchema.AppUserPreferenceCategoryID);
			Sql.SetParameterSourceColumn(command, "@description", AppUserPreferenceSchema.Description);
			Sql.SetParameterSourceColumn(command, "@shortDescription", AppUserPreferenceSchema.ShortDescription);
			Sql.SetParameterSourceColumn(command, "@value1", AppUserPreferenceSchema.Value1);
			Sql.SetParameterSourceColumn(command, "@value2", AppUserPreferenceSchema.Value2);
			Sql.SetParameterSourceColumn(command, "@value3", AppUserPreferenceSchema.Value3);
			Sql.SetParameterSourceColumn(command, "@value4", AppUserPreferenceSchema.Value4);
			Sql.SetParameterSourceColumn(command, "@appUserID", AppUserPreferenceSchema.AppUserID);

			Sql.SetParameterSourceColumn(command, "@id", AppUserPreferenceSchema.ID);
		
			command.Command.UpdatedRowSource = UpdateRowSource.None;

			return command;
		}
		
		private CommandWrapper GenerateBatchInsertCommand(ConnectionWrapper connection)
		{
			string sql =
				"INSERT INTO [AppUserPreference] (" +
				"   AppUserPreferenceCategoryID," +
				"    Description," +
				"    ShortDescription," +
				"    Value1," +
				"    Value2," +
				"    Value3," +
				"    Value4," +
				"    AppUserID," +
				"    LastUpdated," +
				"    DateCreated) VALUES\t(" +
				"    @appUserPreferenceCategoryID," +
				"    @description," +
				"    @shortDescription," +
				"    @value1," +
				"    @value2," +
				"    @value3," +
				"    @value4," +
				"    @appUserID," +
				"    getdate()," +
				"    getdate()) " +
				"SET @id = SCOPE_IDENTITY() ";
				
			CommandWrapper command = Sql.CreateCommand(sql, connection);

			Sql.SetParameterSourceColumn(command, "@appUserPreferenceCategoryID", AppUserPreferenceSchema.AppUserPreferenceCategoryID);
			Sql.SetParameterSourceColumn(command, "@description", AppUserPreferenceSchema.Description);
			Sql.SetParameterSourceColumn(command, "@shortDescription", AppUserPreferenceSchema.ShortDescription);
			Sql.SetParameterSourceColumn(command, "@value1", AppUserPreferenceSchema.Value1);
			Sql.SetParameterSourceColumn(command, "@value2", AppUserPreferenceSchema.Value2);
			Sql.SetParameterSourceColumn(command, "@value3", AppUserPreferenceSchema.Value3);
			Sql.SetParameterSourceColumn(command, "@value4", AppUserPreferenceSchema.Value4);
			Sql.SetParameterSourceColumn(command, "@appUserID", AppUserPreferenceSchema.AppUserID);

			Sql.SetParameterSourceColumn(command, "@id", AppUserPreferenceSchema.ID, ParameterDirection.Output);
		
			command.Command.UpdatedRowSource = UpdateRowSource.OutputParameters;

			return command;
		}

		/// <summary>
		/// Deletes by the ID held in the batch row, which is the entity's existing ID.
		/// </summary>
		private CommandWrapper GenerateBatchDeleteCommand(ConnectionWrapper connection)
		{
			string sql = "DELETE FROM [AppUserPreference] WHERE ID = @id ";
			
			CommandWrapper command = Sql.CreateCommand(sql, connection);

			Sql.SetParameterSourceColumn(command, "@id", AppUserPreferenceSchema.ID);
		
			command.Command.UpdatedRowSource = UpdateRowSource.None;
		
			return command;
		}

		#endregion

		#region Batch Data Methods

		/// <summary>
		/// One layout serves both the adapter batch and the bulk copy; column names and types come
		/// from the schema definitions.
		/// </summary>
		private DataTable CreateBatchDataTable()
		{
			DataTable batchDataTable = new DataTable();
			
			// This is a phantom column which is primarily used in the
			// BulkSave method to keep track of which entity objects
			// are getting what identity set on them on successful
			// inserts into the database.

			Sql.AddColumn(batchDataTable, BatchTableSchema.RowIndex);

			Sql.AddColumn(batchDataTable, AppUserPreferenceSchema.ID);
			Sql.AddColumn(batchDataTable, AppUserPreferenceSchema.AppUserPreferenceCategoryID);
			Sql.AddColumn(batchDataTable, AppUserPreferenceSchema.Description);
			Sql.AddColumn(batchDataTable, AppUserPreferenceSchema.ShortDescription);
			Sql.AddColumn(batchDataTable, AppUserPreferenceSchema.Value1);
			Sql.AddColumn(batchDataTable, AppUserPreferenceSchema.Value2);
			Sql.AddColumn(batchDataTable, AppUserPreferenceSchema.Value3);
			Sql.AddColumn(batchDataTable, AppUserPreferenceSchema.Value4);
			Sql.AddColumn(batchDataTable, AppUserPreferenceSchema.AppUserID);

			return batchDataTable;
		}
		
		private int AddBatchDataTableRow(DataTable batchDataTable, AppUserPreference entity)
		{
			// Row count before the add, so rows get indexes 0, 1, 2 in the order they are added.
			int rowIndex = batchDataTable.Rows.Count;

			DataRow row = batchDataTable.NewRow();

			Sql.Write(row, BatchTableSchema.RowIndex, rowIndex);

			Sql.Write(row, AppUserPreferenceSchema.ID, entity.ID);
			Sql.Write(row, AppUserPreferenceSchema.AppUserPreferenceCategoryID, entity.AppUserPreferenceCategoryID);
			Sql.Write(row, AppUserPreferenceSchema.Description, entity.Description);
			Sql.Write(row, AppUserPreferenceSchema.ShortDescription, entity.ShortDescription);
			Sql.Write(row, AppUserPreferenceSchema.Value1, entity.Value1);
			Sql.Write(row, AppUserPreferenceSchema.Value2, entity.Value2);
			Sql.Write(row, AppUserPreferenceSchema.Value3, entity.Value3);
			Sql.Write(row, AppUserPreferenceSchema.Value4, entity.Value4);
			Sql.Write(row, AppUserPreferenceSchema.AppUserID, entity.AppUserID);

			batchDataTable.Rows.Add(row);

			// AcceptChanges makes the row Unchanged first. SetAdded and SetModified work only on
			// Unchanged rows, and Delete on an Added row would remove it from the table instead of
			// marking it Deleted.
			row.AcceptChanges();

			if(entity.MarkedForDeletion)
			{
				row.Delete();
			}
			else
			{
				if(entity.ID == 0)
				{
					row.SetAdded();
				}
				else
				{
					row.SetModified();
				}
			}

			// rowIndex is used in the BulkSave method to keep track
			// of and set the appropriate identity on entity objects
			// after a Save has occurred for new entity objects. 
			return rowIndex;
		}

		#endregion
	}
}
