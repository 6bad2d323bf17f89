/*
 * Loads, caches and saves AppUserPreferenceCategory rows in SQL Server. Reads go through a
 * per-thread singleton whose dictionary, keyed by ID, is rebuilt from the whole table when
 * CheckIfDictionaryNeedsRefreshing returns true or when it is still null, and callers receive
 * clones of the cached entries. Saves take one of two paths. Fifty or more new entities go through
 * SqlBulkCopy and get IDs derived from the table's maximum ID. Any other mix is staged in a
 * DataTable whose row states choose insert, update or delete commands, which a data adapter runs.
 * After a save, entity IDs and dirty flags are updated in place and the dictionary refresh marker
 * is reset.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Data.SqlClient;
using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedulePremium.SDK;
using TORSATRA.SnapSchedulePremium.SDK.Schema;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.BusinessInfo
{
	internal class AppUserPreferenceCategoryPersistence : BaseEntityPersistence	// thread safe
	{
		public AppUserPreferenceCategoryPersistence ()
		{
		}

		/// <summary>
		/// Creates the instance lazily for the calling thread; because the backing field is
		/// [ThreadStatic], each thread builds and keeps its own instance and therefore its own
		/// cached dictionary.
		/// </summary>
		public static AppUserPreferenceCategoryPersistence Instance
		{
			get 
			{
				if (instance == null)
				{
					instance = new AppUserPreferenceCategoryPersistence ();
				}
				return instance;
			}
		}

		/// <summary>
		/// Drops only the calling thread's instance; the next Instance access on that thread starts
		/// with a null dictionary, which GetDictionary then reloads.
		/// </summary>
		public static void KillInstance ()
		{
			if (instance != null)
			{
				instance = null;
			}
		}
		
		#region Dictionary
		// this dictionary is stored thread local
		Dictionary <int, AppUserPreferenceCategory> dictionary;

		bool UseDictionary
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Returns the cached dictionary object itself, so the methods below clone its entries
		/// before handing them out.
		/// </summary>
		Dictionary <int, AppUserPreferenceCategory> GetDictionary (ConnectionWrapper connection)
		{
			if (!UseDictionary)
			{
				ArgumentValidation.Fail ("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
			}

			// perform a refresh if necessary
			if (CheckIfDictionaryNeedsRefreshing (Schema.AppUserPreferenceCategory.LastUpdated) || dictionary == null)
			{
				// A reload replaces the whole dictionary with a new one built from every row of
				// the table.
				dictionary = ReadDictionary (connection);
			}

			return dictionary;
		}

		Dictionary <int, AppUserPreferenceCategory> ReadDictionary (ConnectionWrapper connection)
		{
			return ReadDictionary (connection, 0, string.Empty, string.Empty);
		}

		Dictionary <int, AppUserPreferenceCategory> ReadDictionary (
			ConnectionWrapper connection, int id)
		{
			return ReadDictionary (connection, id, string.Empty, string.Empty);
		}

		/// <summary>
		/// Builds the text of an IN list, with each ID passed through Formatter.FormatInteger and
		/// joined with ", "; for parentIDList 3, 7, 12 the pieces are joined as 3, 7 and 12
		/// separated by ", ".
		/// </summary>
		Dictionary <int, AppUserPreferenceCategory> ReadDictionary (
			ConnectionWrapper connection, string parentIDFieldName, List <int> parentIDList)
		{
			string parentIDListString = string.Empty;
			foreach (int id in parentIDList)
			{
				if (parentIDListString.Length > 0)
				{
					parentIDListString += ", ";
				}
				parentIDListString += Formatter.FormatInteger (id);
			}

			return ReadDictionary (connection, 0, parentIDFieldName, parentIDListString);
		}

		Dictionary<int, AppUserPreferenceCategory> ReadDictionary (ConnectionWrapper connection, int id, string parentIDFieldName, string parentIDListString)
		{		

			string commandText = string.Empty;

			commandText += "SELECT * FROM [AppUserPreferenceCategory] ";

			if (id != 0)
			{
				commandText += "WHERE [AppUserPreferenceCategory].ID = @id ";
			}
			else if (parentIDFieldName.Length > 0)
			{
				commandText += string.Format ("WHERE [AppUserPreferenceCategory].{0} IN ({1}) ", parentIDFieldName, parentIDListString);
			}
            CommandWrapper command = Sql.CreateCommand(commandText, connection);

			if (id != 0)
			{
                command.AddParameter("@id", SqlDbType.Int).Value = id;
			}

            DataSet dataSet = Sql.ExecuteDataSet(command);

            Dictionary<int, AppUserPreferenceCategory> tempDictionary = new Dictionary<int, AppUserPreferenceCategory>();
            PopulateDictionary(tempDictionary, connection, Sql.GetTable(dataSet, 0));

            return tempDictionary;
		}

		/// <summary>
		/// Creates one clean entity per row, reading every column including DBRowVersion. When two
		/// rows share an ID, the first one read stays and later ones are dropped. A null table
		/// leaves the dictionary unchanged.
		/// </summary>
		internal void PopulateDictionary (Dictionary<int, AppUserPreferenceCategory> dictionary, ConnectionWrapper connection, DataTable table)
		{
			if (table != null)
			{
				foreach (DataRow row in table.Rows)
				{
					AppUserPreferenceCategory entity = new AppUserPreferenceCategory ();

					// populate business object
					entity.ID = Sql.ReadInt (row, Schema.AppUserPreferenceCategory.ID);
					entity.Category = Sql.ReadString (row, Schema.AppUserPreferenceCategory.Category);
					entity.Description = Sql.ReadString (row, Schema.AppUserPreferenceCategory.Description);
					entity.DateCreated = Sql.ReadDateTime (row, Schema.AppUserPreferenceCategory.DateCreated);
					entity.LastUpdated = Sql.ReadDateTime (row, Schema.AppUserPreferenceCategory.LastUpdated);
					entity.DBRowVersion = Sql.ReadBinary (row, Schema.AppUserPreferenceCategory.DBRowVersion);

					entity.IsDirty = false;

					if (!dictionary.ContainsKey (entity.ID))
					{
						dictionary.Add (entity.ID, entity);
					}
				}
			}
		}
		#endregion

		/// <summary>
		/// Never returns null: when id is 0 or no cached entry has that ID, the caller gets a new
		/// blank AppUserPreferenceCategory. A found entry comes back as Clone() of the cached
		/// object with IsDirty cleared, not as the cached object.
		/// </summary>
		internal AppUserPreferenceCategory Read (ConnectionWrapper connection, int id)
		{	
			AppUserPreferenceCategory entity = new AppUserPreferenceCategory ();

			if (id != 0)
			{
				if (UseDictionary)
				{
					Dictionary <int, AppUserPreferenceCategory> dictionary = GetDictionary (connection);

					if (dictionary.ContainsKey (id))
					{
						entity = dictionary [id].Clone ();
						entity.IsDirty = false;
					}
				}
				else
				{
					Dictionary <int, AppUserPreferenceCategory> dictionary = ReadDictionary (connection, id);

					if (dictionary.ContainsKey (id))
					{
						entity = dictionary [id];
					}
				}
			}
		
			return entity;
		}

		/// <summary>
		/// Returns a clone of every cached entity, each marked clean, in the order the dictionary's
		/// Values enumerate them.
		/// </summary>
		internal List <AppUserPreferenceCategory> ReadAll (ConnectionWrapper connection)
		{
			List <AppUserPreferenceCategory> entities = new List <AppUserPreferenceCategory> ();

			if (UseDictionary)
			{
				Dictionary <int, AppUserPreferenceCategory> dictionary = GetDictionary (connection);

				foreach (AppUserPreferenceCategory entity in dictionary.Values)
				{
					AppUserPreferenceCategory tempEntity = entity.Clone ();
					tempEntity.IsDirty = false;
					entities.Add (tempEntity);
				}
			}
			else
			{
				Dictionary <int, AppUserPreferenceCategory> dictionary = ReadDictionary (connection);
				entities.AddRange (dictionary.Values);
			}

			return entities;
		}

		/// <summary>
		/// Fills an existing entity from one row with the same column reads as PopulateDictionary
		/// and marks it clean; row must not be null, while entity is not checked.
		/// </summary>
		internal void Populate (AppUserPreferenceCategory entity, ConnectionWrapper connection, DataRow row)
		{
			ArgumentValidation.CheckNull (row, "row");

			// populate business object
			entity.ID = Sql.ReadInt (row, Schema.AppUserPreferenceCategory.ID);
			entity.Category = Sql.ReadString (row, Schema.AppUserPreferenceCategory.Category);
			entity.Description = Sql.ReadString (row, Schema.AppUserPreferenceCategory.Description);
			entity.DateCreated = Sql.ReadDateTime (row, Schema.AppUserPreferenceCategory.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime (row, Schema.AppUserPreferenceCategory.LastUpdated);
			entity.DBRowVersion = Sql.ReadBinary (row, Schema.AppUserPreferenceCategory.DBRowVersion);
			entity.IsDirty = false;		
		}

		/// <summary>
		/// Wraps the entity in a one-item list; one item is below IsBulkInsertable's threshold of
		/// 50, so Save always takes the adapter path in BulkSave.
		/// </summary>
		internal bool Save (ConnectionWrapper connection, 
			AppUserPreferenceCategory entity)
		{
			List <AppUserPreferenceCategory> entities = new List <AppUserPreferenceCategory> ();
			entities.Add (entity);
			return BulkSave (connection, entities);
		}
		
		/// <summary>
		/// Returns true only if every step that ran succeeded. Entities are updated in place:
		/// inserted ones receive their database IDs and saved ones are marked clean. An entity with
		/// ID 0 that is marked for deletion, or an existing one that is neither dirty nor marked,
		/// produces no SQL.
		/// </summary>
		internal bool BulkSave (ConnectionWrapper connection, 
			List <AppUserPreferenceCategory> entities)
		{
			bool success = true;
		
			// write out all the inserts and updates
			if (success)
			{

				if (IsBulkInsertable (entities))
				{
					success &= BulkInsert (connection, entities);
				}
				else
				{
					// loop through a first time building up the table
					Dictionary <int, AppUserPreferenceCategory> updateDictionary = new Dictionary <int, AppUserPreferenceCategory> ();
					List <int> deleteList = new List <int> ();	// store the ids in a list so that the delete code below can remove any items with conflicts
					DataTable batchDataTable = CreateBatchDataTable ();

					foreach (AppUserPreferenceCategory entity in entities)
					{							
						// Picks the three cases that need SQL: new and not deleted becomes an
						// insert, existing and marked becomes a delete, and existing, not marked
						// and dirty becomes an update.
						if (entity.ID == 0 && !entity.MarkedForDeletion ||
							entity.ID != 0 && entity.MarkedForDeletion ||
							entity.ID != 0 && !entity.MarkedForDeletion	&& entity.IsDirty)
						{
							// Once an ID is queued for deletion, later entities in the list with
							// that ID are skipped, so one record is not both deleted and updated
							// in the same batch; new entities have ID 0, which never enters
							// deleteList.
							if (!deleteList.Contains (entity.ID))
							{
								// updateDictionary maps each row's position in batchDataTable to
								// its entity, so results read back from a row reach the right
								// object.
								int rowIndex = AddBatchDataTableRow (batchDataTable, entity);
								updateDictionary.Add (rowIndex, entity);

								if (entity.MarkedForDeletion)
								{
									deleteList.Add (entity.ID);
								}
							}
						}
					}
								
					if (updateDictionary.Count > 0)
					{
						// batch save the data
						AdapterWrapper adapter = Sql.CreateAdapter (batchDataTable);
						// The adapter chooses a command for each row from the RowState set in
						// AddBatchDataTableRow: Added rows are inserted, Modified rows updated and
						// Deleted rows deleted.
						adapter.SetInsertCommand (GenerateBatchInsertCommand (connection));
						adapter.SetUpdateCommand (GenerateBatchUpdateCommand (connection));
						adapter.SetDeleteCommand (GenerateBatchDeleteCommand (connection));
						success &= Sql.ExecuteAdapter (adapter);

						if (success)
						{
							// now pull the ID's back out to update the business objects
							if (RecordActivity)
							{
								StartActivityLog ();
							}

							foreach (DataRow row in batchDataTable.Rows)
							{
								if (!row.HasErrors)
								{
									// Rows still present without errors are inserts and updates;
									// rows whose delete succeeded are already gone, because the
									// adapter accepts changes on rows it saves.
									int rowIndex = Sql.ReadInt (row, BatchTableSchema.RowIndex);

									if (updateDictionary.ContainsKey (rowIndex))
									{
										if (RecordActivity)
										{
											AddActivityLogEntry (updateDictionary [rowIndex], "AppUserPreferenceCategory", updateDictionary [rowIndex].ID, Sql.ReadInt (row, Schema.AppUserPreferenceCategory.ID));
										}

										// For an inserted row the ID column now holds the value of
										// the insert command's @id output parameter; for an
										// updated row it is the ID that was already there.
										updateDictionary [rowIndex].ID = Sql.ReadInt (row, Schema.AppUserPreferenceCategory.ID);
										updateDictionary [rowIndex].IsDirty = false;
									}
									else
									{
										ArgumentValidation.Fail ("The dictionary [updateDictionary] does not contain a key for rowIndex [{0}].", rowIndex);
									}
								}
								else if (row.RowState == DataRowState.Deleted)
								{
									// this row was in error and was not deleted because the record had already been deleted by another user
									int id = Sql.ReadInt (row, Schema.AppUserPreferenceCategory.ID, DataRowVersion.Original);

									if (deleteList.Contains (id))
									{
										deleteList.Remove (id);
									}
								}
							}
							
							if (RecordActivity)
							{
								foreach (AppUserPreferenceCategory entity in entities)
								{
									if (entity.MarkedForDeletion)
									{																		
										AddActivityLogEntry (entity, "AppUserPreferenceCategory", entity.ID, entity.ID);
									}
								}

								success &= SaveActivityLog (connection);
							}

							// By this point deleteList no longer holds the IDs of deletes that
							// failed.
							success &= CreateDeletedDatabaseUpdatedLogRecords (connection, "AppUserPreferenceCategory", deleteList);

							if (UseDictionary)
							{
								ResetDictionaryLastRefreshed ();
							}
						}
					}
				}
			}
		
			return success;
		}
		
		/// <summary>
		/// Inserts every entity with SqlBulkCopy and then infers their IDs from the table's maximum
		/// ID, because the bulk copy returns none. Example: if the maximum ID is 100 before and 60
		/// entities are copied, success requires a maximum of 160 afterwards, and the entities
		/// receive IDs 101 through 160 in list order. The refresh marker is reset even when this
		/// check fails.
		/// </summary>
		bool BulkInsert (ConnectionWrapper connection, List <AppUserPreferenceCategory> entities)
		{
			bool success = true;

			// get the current max id so that we can check if this bulk copy succeeded
			int maxIDBefore = GetMaxID (connection, "AppUserPreferenceCategory");

			#region bulk copy
			if (success)
			{
				DataTable batchDataTable = CreateBatchDataTable ();

				foreach (AppUserPreferenceCategory entity in entities)
				{							
					AddBatchDataTableRow (batchDataTable, entity);
				}
				// RowIndex only matches adapter results back to entities, so it is removed before
				// the copy.
				batchDataTable.Columns.Remove ("RowIndex");

				// Runs the copy on the wrapper's connection, in the transaction returned by
				// TransactionWrapper.GetTransaction, with a 180 second timeout; KeepIdentity is
				// not set, so the server assigns identity values instead of using the 0 IDs in the
				// table.
				using (SqlBulkCopy copy = 
					new SqlBulkCopy (connection.Connection, SqlBulkCopyOptions.Default, TransactionWrapper.GetTransaction ()))
				{
					copy.BulkCopyTimeout = 180;
					copy.DestinationTableName = "AppUserPreferenceCategory";
					copy.ColumnMappings.Add (Schema.AppUserPreferenceCategory.ID.Name, Schema.AppUserPreferenceCategory.ID.Name);
					copy.ColumnMappings.Add (Schema.AppUserPreferenceCategory.Category.Name, Schema.AppUserPreferenceCategory.Category.Name);
					copy.ColumnMappings.Add (Schema.AppUserPreferenceCategory.Description.Name, Schema.AppUserPreferenceCategory.Description.Name);
					
					copy.WriteToServer (batchDataTable);
					copy.Close ();
				}

				// check if the bulk insert succeeded
				int maxIDAfter = GetMaxID (connection, "AppUserPreferenceCategory");
				// Any other rise in the maximum ID, such as one caused by inserts from elsewhere,
				// counts as failure and leaves the entities' IDs and dirty flags untouched.
				success = maxIDAfter == maxIDBefore + entities.Count;
			}
			#endregion

			#region log activity
			if (success)
			{			
				if (RecordActivity)
				{
					StartActivityLog ();
				}

				for (int i = 0; i < entities.Count; i++)
				{
					int newID = maxIDBefore + i + 1;

					if (RecordActivity)
					{
						AddActivityLogEntry (entities [i], "AppUserPreferenceCategory", entities [i].ID, newID);
					}

					entities [i].ID = newID;					
					entities [i].IsDirty = false;
				}

				if (RecordActivity)
				{
					success &= SaveActivityLog (connection);
				}
			}
			#endregion

			#region update dictionary
			if (UseDictionary)
			{
				ResetDictionaryLastRefreshed ();
			}
			#endregion

			return success;
		}

		/// <summary>
		/// Allows the bulk path only for 50 or more entities that are all new (ID 0) with none
		/// marked for deletion; a single existing or deleted entity sends the whole list through
		/// the adapter path.
		/// </summary>
		bool IsBulkInsertable (List <AppUserPreferenceCategory> entities)
		{
			// arbitrary benchmark to determine if this save is worthy of a bulk insert
			if (entities.Count < 50)
			{
				return false;
			}

			// check if any of the rows need an update
			foreach (AppUserPreferenceCategory entity in entities)
			{
				if (entity.ID != 0 || entity.MarkedForDeletion)
				{
					return false;
				}
			}

			return true;
		}
		
		bool RecordActivity
		{
			get
			{
					return false;
			}
		}

		/// <summary>
		/// Updates Category and Description by ID and sets LastUpdated to the server time, leaving
		/// DateCreated as it is; if no row matches the ID, the adapter reports a concurrency
		/// violation, which ExecuteAdapter catches.
		/// </summary>
		CommandWrapper GenerateBatchUpdateCommand (ConnectionWrapper connection)
		{	
		string sqlText = "UPDATE [AppUserPreferenceCategory] " +
			"SET " + 
				"Category = @category, " + 
				"Description = @description, " + 
				"LastUpdated = getdate() " + 
				"WHERE ID = @id";

			CommandWrapper batchUpdateCommand = Sql.CreateCommand (sqlText, connection);

																						
			Sql.SetParameterSourceColumn (batchUpdateCommand, "@category", Schema.AppUserPreferenceCategory.Category);
			Sql.SetParameterSourceColumn (batchUpdateCommand, "@description", Schema.AppUserPreferenceCategory.Description);
			Sql.SetParameterSourceColumn (batchUpdateCommand, "@id", Schema.AppUserPreferenceCategory.ID);
			
			// Nothing is copied back into the row after an update.
			batchUpdateCommand.Command.UpdatedRowSource = UpdateRowSource.None;

			return batchUpdateCommand;
		}

		CommandWrapper GenerateBatchInsertCommand (ConnectionWrapper connection)
		{
		string sqlText = "INSERT INTO [AppUserPreferenceCategory] (" + 
				"Category, " + 
				"Description, " + 
				"LastUpdated, " + 
				"DateCreated) " + 
			"VALUES	(" +
				"@category, " + 
				"@description, " + 
				"getdate(), " + 
				"getdate()) " +
				"SET @id = SCOPE_IDENTITY() ";

			CommandWrapper batchInsertCommand = Sql.CreateCommand (sqlText, connection);

			Sql.SetParameterSourceColumn (batchInsertCommand, "@category", Schema.AppUserPreferenceCategory.Category);
			Sql.SetParameterSourceColumn (batchInsertCommand, "@description", Schema.AppUserPreferenceCategory.Description);
			Sql.SetParameterSourceColumn (batchInsertCommand, "@id", Schema.AppUserPreferenceCategory.ID, ParameterDirection.Output);
			
			batchInsertCommand.Command.UpdatedRowSource = UpdateRowSource.OutputParameters;

			return batchInsertCommand;
		}
		
		CommandWrapper GenerateBatchDeleteCommand (ConnectionWrapper connection)
		{		
			string sqlText = "DELETE FROM [AppUserPreferenceCategory] WHERE ID = @id ";
			
			CommandWrapper batchDeleteCommand = Sql.CreateCommand (sqlText, connection);
			Sql.SetParameterSourceColumn (batchDeleteCommand, "@id", Schema.AppUserPreferenceCategory.ID);
		
			batchDeleteCommand.Command.UpdatedRowSource = UpdateRowSource.None;

			return batchDeleteCommand;
		}

		/// <summary>
		/// Holds only the columns that the batch commands and the bulk copy use; DateCreated,
		/// LastUpdated and DBRowVersion are not included.
		/// </summary>
		DataTable CreateBatchDataTable ()
		{
			DataTable table = new DataTable ();
			Sql.AddColumn (table, BatchTableSchema.RowIndex);
			Sql.AddColumn (table, Schema.AppUserPreferenceCategory.ID);
			Sql.AddColumn (table, Schema.AppUserPreferenceCategory.Category);
			Sql.AddColumn (table, Schema.AppUserPreferenceCategory.Description);

			return table;
		}

		/// <summary>
		/// Adds a new row into the passed batch data table that reflects the passed entity
		/// </summary>
		int AddBatchDataTableRow (DataTable batchDataTable, AppUserPreferenceCategory entity)
		{
			// The index is the row's position in the table, for example 0 for the first row added,
			// so it is unique within one batch table.
			int rowIndex = batchDataTable.Rows.Count;

			DataRow row = batchDataTable.NewRow ();
			Sql.Write (row, BatchTableSchema.RowIndex, rowIndex);
			Sql.Write (row, Schema.AppUserPreferenceCategory.ID, entity.ID);
			Sql.Write (row, Schema.AppUserPreferenceCategory.Category, entity.Category);
			Sql.Write (row, Schema.AppUserPreferenceCategory.Description, entity.Description);
			
			batchDataTable.Rows.Add (row);
			// Accepting changes first makes the row Unchanged, which SetAdded and SetModified
			// require, and which makes Delete mark the row as Deleted instead of removing it.
			row.AcceptChanges ();

			// Deletion takes precedence over the other states, so a new entity marked for deletion
			// would become a Deleted row; BulkSave filters such entities out before calling this
			// method.
			if (entity.MarkedForDeletion)
			{
				row.Delete ();
			}
			else if (entity.ID == 0)
			{
				row.SetAdded ();
			}
			else
			{
				row.SetModified ();
			}

			return rowIndex;
		}

		[ThreadStatic]
		static AppUserPreferenceCategoryPersistence instance;
	}
}
