/*
 * Loads and saves rows of the FilterEntry table for the business layer, and keeps one cached map
 * of ID to entity for each thread. Reads go through GetDictionary. It reloads the whole table when
 * nothing is loaded yet or when the base class's check on the LastUpdated column asks for it, and
 * callers receive clones whose definition references are read again through DefinitionPersistence.
 * Saves go through BulkSave. Lists of at least 50 entities that are all new go to SqlBulkCopy; any
 * other list goes through a DataTable and an adapter with insert, update and delete commands.
 * After writing, both save paths put generated IDs back on the entities and reset the base class's
 * refresh marker for the cache.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using TORSATRA.Framework.SDK;

using TORSATRA.SqlDriver.SDK;

using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.EmployeeInfo;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.BusinessInfo;

using FilterEntrySchema = TORSATRA.SnapSchedulePremium.SDK.Schema.FilterEntry;


namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.FilterInfo
{
	/// <summary>
	/// This is a data persistence object for the FilterEntry business entity.
	/// </summary>
	internal class FilterEntryPersistence : BaseEntityPersistence
	{
		#region Singleton
		
		/// <summary>
		/// Cache of FilterEntry rows keyed by ID. ReadDictionary fills it and GetDictionary
		/// replaces it as a whole. It stays null until the first read on this instance.
		/// </summary>
		private Dictionary<int, FilterEntry> dictionary;
		
		/// <summary>
		/// ThreadStatic gives each thread its own instance, and with it its own cache, so no two
		/// threads share the dictionary. The field is null on each thread until Instance creates it
		/// there.
		/// </summary>
		[ThreadStatic]
		private static FilterEntryPersistence instance;
		/// <summary>
		/// Get an instance of the class.
		/// </summary>
		public static FilterEntryPersistence Instance
		{
			get
			{
				// Created lazily on first access from the calling thread. Another thread's access
				// creates a separate instance.
				if (instance == null)
				{
					instance = new FilterEntryPersistence();
				}
				return instance;
			}
		}

		/// <summary>
		/// Set the instance of the class to null.
		/// </summary>
		public static void KillInstance()
		{
			// Clears only the calling thread's instance, and its cached dictionary goes with it.
			// The next Instance access starts empty and reloads on the first read.
			if (instance != null)
			{
				instance = null;
			}
		}
		#endregion

		#region Private (Local) Methods
		
		/// <summary>
		/// Chooses between the cached path and the direct-query path in every read method.
		/// </summary>
		private bool UseDictionary
		{
			get
			{
				return true; // To prevent stale data always return true!
			}
		}
		/// <summary>
		/// Returns the cached dictionary, reloading the full table when it is null or when
		/// CheckIfDictionaryNeedsRefreshing reports a change for the FilterEntry LastUpdated
		/// column. The read methods here clone entries before returning them, so the cached objects
		/// are not handed out.
		/// </summary>
		private Dictionary<int, FilterEntry> GetDictionary(ConnectionWrapper connection)
		{
			if (!this.UseDictionary)
			{
				// Guards against a cache read when caching is switched off. UseDictionary returns
				// true, so this check passes.
				ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
			}
			// The whole field is replaced rather than merged, so rows deleted in the database
			// disappear from the cache on reload.
			if (CheckIfDictionaryNeedsRefreshing(FilterEntrySchema.LastUpdated) || dictionary == null) 
			{
				dictionary = ReadDictionary(connection);
			}
			return dictionary;
		}
		/// <summary>
		/// Passing a zero id and an empty field name produces an unfiltered SELECT of every row.
		/// </summary>
		private Dictionary<int, FilterEntry> ReadDictionary(ConnectionWrapper connection)
		{
		    return ReadDictionary(connection, 0, string.Empty, string.Empty);
		}
		/// <summary>
		/// Loads one row by primary key, so the result holds at most one entry.
		/// </summary>
		private Dictionary<int, FilterEntry> ReadDictionary(ConnectionWrapper connection, int id)
		{
		    return ReadDictionary(connection, id, string.Empty, string.Empty);
		}
		/// <summary>
		/// Filters by a parent foreign-key column such as FilterID. The IDs are joined with ", "
		/// into the text of an IN list, so IDs 3 and 7 give their two formatted values separated by
		/// a comma and a space. ReadAll with parents calls this only after checking that its list
		/// is non-empty.
		/// </summary>
		private Dictionary<int, FilterEntry> ReadDictionary(ConnectionWrapper connection, string parentIDFieldName, List<int> parentIDList)
		{
			// Build the list of parent IDs as a text string
			string parentIDListString = string.Empty;
			foreach (int parentID in parentIDList)
			{
				// The separator goes before every ID except the first, so the list has no leading
				// or trailing comma.
				if (parentIDListString.Length > 0)
				{
					parentIDListString += ", ";
				}
				parentIDListString += Formatter.FormatInteger(parentID);
			}
			return ReadDictionary(connection, 0, parentIDFieldName, parentIDListString);
		}
		private Dictionary<int, FilterEntry> ReadDictionary(ConnectionWrapper connection, int id, string parentIDFieldName, string parentIDListString)
		{
			string query = string.Empty;
			query += "SELECT * FROM [FilterEntry] ";
			if (id != 0)
			{
				query += "WHERE [FilterEntry].ID = @id ";
			}
			else if (parentIDFieldName.Length > 0)
			{
				query += string.Format("WHERE [FilterEntry].{0} IN ({1}) ", parentIDFieldName, parentIDListString);
			}
			CommandWrapper command = Sql.CreateCommand(query, connection);
			// The parameter is added only when the WHERE clause above refers to it, so both id
			// checks must stay in step.
			if (id != 0)
			{
				command.AddParameter("@id", SqlDbType.Int).Value = id;
			}
			DataSet ds = Sql.ExecuteDataSet(command);
			Dictionary<int, FilterEntry> resultDictionary = new Dictionary<int, FilterEntry>();
			// Only the first table of the DataSet is read, which matches the single SELECT
			// statement.
			this.PopulateDictionary(resultDictionary, connection, Sql.GetTable(ds, 0));
			return resultDictionary;
		}
		/// <summary>
		/// Turns each row into a FilterEntry. Shift, the two location kinds, Employee and Task get
		/// new objects that carry only their IDs. The five definition fields are loaded through
		/// DefinitionPersistence on the same connection, one call each per row. A null table leaves
		/// the dictionary unchanged, and when two rows share an ID the first one is kept.
		/// </summary>
		internal void PopulateDictionary(Dictionary<int, FilterEntry> dictionary, ConnectionWrapper connection, DataTable table)
		{
			if (table != null)
			{
				FilterEntry entity;
				foreach (DataRow dr in table.Rows)
				{
					entity = new FilterEntry();
					entity.ID = Sql.ReadInt(dr, FilterEntrySchema.ID);
					entity.FilterID = Sql.ReadInt(dr, FilterEntrySchema.FilterID);
					entity.Shift = new Shift(Sql.ReadInt(dr, FilterEntrySchema.ShiftID));
					entity.ShiftLocation = new Location(Sql.ReadInt(dr, FilterEntrySchema.ShiftLocationID));
					entity.ShiftCategory = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(dr, FilterEntrySchema.ShiftCategory_DefID));
					entity.ApplyShiftIsActive = Sql.ReadBoolean(dr, FilterEntrySchema.ApplyShiftIsActive);
					entity.ShiftIsActive = Sql.ReadBoolean(dr, FilterEntrySchema.ShiftIsActive);
					entity.Employee = new Employee(Sql.ReadInt(dr, FilterEntrySchema.EmployeeID));
					entity.Position = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(dr, FilterEntrySchema.Position_DefID));
					entity.Team = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(dr, FilterEntrySchema.Team_DefID));
					entity.EmployeeLocation = new Location(Sql.ReadInt(dr, FilterEntrySchema.EmployeeLocationID));
					entity.EmployeeHomeLocation = new Location(Sql.ReadInt(dr, FilterEntrySchema.EmployeeHomeLocationID));
					entity.Skill = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(dr, FilterEntrySchema.Skill_DefID));
					entity.ApplyEmployeeIsActive = Sql.ReadBoolean(dr, FilterEntrySchema.ApplyEmployeeIsActive);
					entity.EmployeeIsActive = Sql.ReadBoolean(dr, FilterEntrySchema.EmployeeIsActive);
					entity.Task = new Task(Sql.ReadInt(dr, FilterEntrySchema.TaskID));
					entity.TaskCategory = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(dr, FilterEntrySchema.TaskCategory_DefID));
					entity.ApplyTaskIsActive = Sql.ReadBoolean(dr, FilterEntrySchema.ApplyTaskIsActive);
					entity.TaskIsActive = Sql.ReadBoolean(dr, FilterEntrySchema.TaskIsActive);
					entity.DateCreated = Sql.ReadDateTime(dr, FilterEntrySchema.DateCreated);
					entity.LastUpdated = Sql.ReadDateTime(dr, FilterEntrySchema.LastUpdated);
					entity.DBRowVersion = Sql.ReadBinary(dr, FilterEntrySchema.DBRowVersion);
					// Marked clean last, after every property assignment, so a freshly loaded
					// entity does not count as changed.
					entity.IsDirty = false;
					if (!dictionary.ContainsKey(entity.ID))
					{
						dictionary.Add(entity.ID, entity);
					}
				}
			}
		}
		#endregion

		#region Internal (Public) Methods
		
		/// <summary>
		/// Read the FilterEntry business entity from persistent storage based on its primary key.
		/// </summary>
		/// <param name="connection">The transaction connection to read the entity from.</param>
		/// <param name="id">The primary key of the business entity to read.</param>
		internal FilterEntry Read(ConnectionWrapper connection, int id)
		{
			// This empty entity is the result both for id 0 and for an id that is not found, so
			// callers get a new FilterEntry rather than null.
			FilterEntry entity = new FilterEntry();
			if (id != 0)
			{
				if (this.UseDictionary)
				{
					Dictionary<int, FilterEntry> dictionary = this.GetDictionary(connection);
					if (dictionary.ContainsKey(id))
					{
						// The cached entry is cloned so that the object returned is not the one
						// held in the cache. The definition references are then replaced with new
						// reads by their IDs from DefinitionPersistence.
						entity = dictionary[id].Clone();
						entity.ShiftCategory = DefinitionPersistence.Instance.Read(connection, entity.ShiftCategory.ID);
						entity.Position = DefinitionPersistence.Instance.Read(connection, entity.Position.ID);
						entity.Team = DefinitionPersistence.Instance.Read(connection, entity.Team.ID);
						entity.Skill = DefinitionPersistence.Instance.Read(connection, entity.Skill.ID);
						entity.TaskCategory = DefinitionPersistence.Instance.Read(connection, entity.TaskCategory.ID);
						// Reset after the reassignments above so the returned clone reports clean.
						entity.IsDirty = false;
					}
				}
				else
				{
					Dictionary<int, FilterEntry> dictionary = ReadDictionary(connection, id);
					if (dictionary.ContainsKey(id))
					{
						entity = dictionary[id];
					}
				}
			}
			return entity;
		}
		/// <summary>
		/// Read a list of all of the FilterEntry business entities from persistent storage.
		/// </summary>
		/// <param name="connection">The transaction connection to read the entities from.</param>
		internal List<FilterEntry> ReadAll(ConnectionWrapper connection)
		{
			List<FilterEntry> allEntities = new List<FilterEntry>();
			if (this.UseDictionary)
			{
				Dictionary<int, FilterEntry> dictionary = this.GetDictionary(connection);
				// Every cached entry is cloned and its five definitions read again, so each entry
				// costs five DefinitionPersistence.Read calls.
				foreach (FilterEntry entity in dictionary.Values)
				{
					FilterEntry clone = entity.Clone();
					clone.ShiftCategory = DefinitionPersistence.Instance.Read(connection, clone.ShiftCategory.ID);
					clone.Position = DefinitionPersistence.Instance.Read(connection, clone.Position.ID);
					clone.Team = DefinitionPersistence.Instance.Read(connection, clone.Team.ID);
					clone.Skill = DefinitionPersistence.Instance.Read(connection, clone.Skill.ID);
					clone.TaskCategory = DefinitionPersistence.Instance.Read(connection, clone.TaskCategory.ID);
					clone.IsDirty = false;
					allEntities.Add(clone);
				}
			}
			else
			{
				Dictionary<int, FilterEntry > dictionary = ReadDictionary(connection);
				allEntities.AddRange(dictionary.Values);
			}
			return allEntities;
		}
		/// <summary>
		/// Read a list of all of the FilterEntry business entities for a set of the parent entity
		/// from persistent storage.
		/// </summary>
		/// <param name="connection">The transaction connection to read the entities from.</param>
		internal List<FilterEntry> ReadAll(ConnectionWrapper connection, List<Filter> parents)
		{
			List<FilterEntry> allEntities = new List<FilterEntry>();
			// An empty parent list returns an empty list without touching the cache or the
			// database.
			if (parents.Count > 0)
			{
				List<int> parentIDList = new List<int>();
				foreach (Filter entity in parents)
				{
					parentIDList.Add(entity.ID);
				}
				if (this.UseDictionary)
				{
					Dictionary<int, FilterEntry> dictionary = this.GetDictionary(connection);
					foreach (FilterEntry entity in dictionary.Values)
					{
						// List.Contains scans the parent IDs once for every cached entry. A parent
						// ID with no matching entries simply adds nothing.
						if (parentIDList.Contains(entity.FilterID))
						{
							FilterEntry clone = entity.Clone();
							clone.ShiftCategory = DefinitionPersistence.Instance.Read(connection, clone.ShiftCategory.ID);
							clone.Position = DefinitionPersistence.Instance.Read(connection, clone.Position.ID);
							clone.Team = DefinitionPersistence.Instance.Read(connection, clone.Team.ID);
							clone.Skill = DefinitionPersistence.Instance.Read(connection, clone.Skill.ID);
							clone.TaskCategory = DefinitionPersistence.Instance.Read(connection, clone.TaskCategory.ID);
							clone.IsDirty = false;
							allEntities.Add(clone);
						}
					}
				}
				else
				{
					Dictionary<int, FilterEntry> dictionary = ReadDictionary(connection, "FilterID", parentIDList);
					allEntities.AddRange(dictionary.Values);
				}
			}
			return allEntities;
		}
		/// <summary>
		/// Populate the persistent properties of a business entity with the ordinals
		/// from a data row.
		/// </summary>
		/// <param name="entity">The business entity to populate.</param>
		/// <param name="connection">The transaction connection to read the entity from.</param>
		/// <param name="row">A data row to read the properties from.</param>
		internal void Populate(FilterEntry entity, ConnectionWrapper connection, DataRow row)
		{
			// Fills an existing entity with the same column mapping as PopulateDictionary, using
			// the connection for the definition lookups. ArgumentValidation.CheckNull rejects a
			// null row before any field is read.
			ArgumentValidation.CheckNull(row, "row");
			entity.ID = Sql.ReadInt(row, FilterEntrySchema.ID);
			entity.FilterID = Sql.ReadInt(row, FilterEntrySchema.FilterID);
			entity.Shift = new Shift(Sql.ReadInt(row, FilterEntrySchema.ShiftID));
			entity.ShiftLocation = new Location(Sql.ReadInt(row, FilterEntrySchema.ShiftLocationID));
			entity.ShiftCategory = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, FilterEntrySchema.ShiftCategory_DefID));
			entity.ApplyShiftIsActive = Sql.ReadBoolean(row, FilterEntrySchema.ApplyShiftIsActive);
			entity.ShiftIsActive = Sql.ReadBoolean(row, FilterEntrySchema.ShiftIsActive);
			entity.Employee = new Employee(Sql.ReadInt(row, FilterEntrySchema.EmployeeID));
			entity.Position = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, FilterEntrySchema.Position_DefID));
			entity.Team = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, FilterEntrySchema.Team_DefID));
			entity.EmployeeLocation = new Location(Sql.ReadInt(row, FilterEntrySchema.EmployeeLocationID));
			entity.EmployeeHomeLocation = new Location(Sql.ReadInt(row, FilterEntrySchema.EmployeeHomeLocationID));
			entity.Skill = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, FilterEntrySchema.Skill_DefID));
			entity.ApplyEmployeeIsActive = Sql.ReadBoolean(row, FilterEntrySchema.ApplyEmployeeIsActive);
			entity.EmployeeIsActive = Sql.ReadBoolean(row, FilterEntrySchema.EmployeeIsActive);
			entity.Task = new Task(Sql.ReadInt(row, FilterEntrySchema.TaskID));
			entity.TaskCategory = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, FilterEntrySchema.TaskCategory_DefID));
			entity.ApplyTaskIsActive = Sql.ReadBoolean(row, FilterEntrySchema.ApplyTaskIsActive);
			entity.TaskIsActive = Sql.ReadBoolean(row, FilterEntrySchema.TaskIsActive);
			entity.DateCreated = Sql.ReadDateTime(row, FilterEntrySchema.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(row, FilterEntrySchema.LastUpdated);
			entity.DBRowVersion = Sql.ReadBinary(row, FilterEntrySchema.DBRowVersion);
			entity.IsDirty = false;
		}
		/// <summary>
		/// Populates the persistent (database table columns) properties of the FilterEntry
		/// business entity from the given DataRow.
		/// </summary>
		/// <param name="entity">The business entity to populate.</param>
		/// <param name="row">The DataRow to read the business entity properties from.</param>
		internal void PopulateNoChildren(FilterEntry entity, DataRow row)
		{
			// Reads only the scalar columns and leaves Shift, Employee, Task, the locations and
			// the definitions on the entity as they were, which is why no connection is needed.
			ArgumentValidation.CheckNull(row, "row");
			entity.ID = Sql.ReadInt(row, FilterEntrySchema.ID);
			entity.FilterID = Sql.ReadInt(row, FilterEntrySchema.FilterID);
			entity.ApplyShiftIsActive = Sql.ReadBoolean(row, FilterEntrySchema.ApplyShiftIsActive);
			entity.ShiftIsActive = Sql.ReadBoolean(row, FilterEntrySchema.ShiftIsActive);
			entity.ApplyEmployeeIsActive = Sql.ReadBoolean(row, FilterEntrySchema.ApplyEmployeeIsActive);
			entity.EmployeeIsActive = Sql.ReadBoolean(row, FilterEntrySchema.EmployeeIsActive);
			entity.ApplyTaskIsActive = Sql.ReadBoolean(row, FilterEntrySchema.ApplyTaskIsActive);
			entity.TaskIsActive = Sql.ReadBoolean(row, FilterEntrySchema.TaskIsActive);
			entity.DateCreated = Sql.ReadDateTime(row, FilterEntrySchema.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(row, FilterEntrySchema.LastUpdated);
			entity.DBRowVersion = Sql.ReadBinary(row, FilterEntrySchema.DBRowVersion);
			entity.IsDirty = false;
		}
		/// <summary>
		/// Save the properties of a business entity to persistent storage. Determines whether the save requires
		/// an insert of a new business entity or an update to an existing one.
		/// </summary>
		/// <param name="connection">The transaction connection to save the business entity to.</param>
		/// <param name="entity">The business entity to save.</param>
		internal bool Save(ConnectionWrapper connection, FilterEntry entity)
		{
			// Wraps the one entity in a list to reuse BulkSave. A one-item list is always below
			// the bulk-insert threshold of 50, so it takes the adapter path.
			List<FilterEntry> entities = new List<FilterEntry>();
			entities.Add(entity);
			return BulkSave(connection, entities);
		}
		/// <summary>
		/// Save the properties of a list of business entities to persistent storage. Determines whether the save
		/// requires an insert of a new business entity or an update to an existing one.
		/// </summary>
		/// <param name="connection">The transaction connection to save the business entity to.</param>
		/// <param name="entities">The list of business entities to save.</param>
		internal bool BulkSave(ConnectionWrapper connection, List<FilterEntry> entities)
		{
			// overallSuccess starts true and is ANDed with each step's result. Once the adapter
			// has succeeded, the later steps still run even if one of them fails, and the method
			// then returns false.
			bool overallSuccess = true;
			if (overallSuccess)
			{
				// A list of 50 or more entities, all new and none marked for deletion, goes to
				// SqlBulkCopy. Every other list, including an empty one, takes the adapter path
				// below.
				if (IsBulkInsertable(entities))
				{
					overallSuccess &= BulkInsert(connection, entities);
				}
				else
				{
					// Maps each batch-table row index to its entity, so results read back from the
					// rows land on the right object.
					Dictionary<int, FilterEntry> updateDictionary = new Dictionary<int, FilterEntry>();
 
					// Holds the IDs of entities queued for deletion. It is used to skip repeat
					// deletes of the same ID and, after saving, is passed to
					// CreateDeletedDatabaseUpdatedLogRecords.
					List<int> activityLogDeletionList = new List<int>();
					DataTable batchDataTable = CreateBatchDataTable();
					foreach (FilterEntry entity in entities)
					{
						// Only add records that are new, marked for deletion, or existing that are dirty
						if ((entity.ID == 0 && !entity.MarkedForDeletion) || 
							(entity.ID != 0 && entity.MarkedForDeletion) ||
							(entity.ID != 0 && !entity.MarkedForDeletion && entity.IsDirty))
						{
							// Ignore duplicate deletes...
							if (!activityLogDeletionList.Contains(entity.ID))
							{
								// The check above skips any entity whose ID was already queued for
								// deletion earlier in the list, including an update to that ID.
								// Only entities with a non-zero ID can enter that list, so new
								// entities are never skipped by it. A new entity marked for
								// deletion matches none of the filter's cases and is never
								// written.
								int rowIndex = AddBatchDataTableRow(batchDataTable, entity);
								updateDictionary.Add(rowIndex, entity);
								if (entity.MarkedForDeletion)
								{
									activityLogDeletionList.Add(entity.ID);
								}
							}
						}
					}
					// With nothing queued, no commands are built or run, the cache marker is not
					// reset and the method returns true.
					if (updateDictionary.Count > 0)
					{
						// The adapter picks a command for each row by the RowState set in
						// AddBatchDataTableRow: Added rows use the insert command, Modified rows
						// the update command and Deleted rows the delete command.
						AdapterWrapper adapter = Sql.CreateAdapter(batchDataTable);
						adapter.SetInsertCommand(GenerateBatchInsertCommand(connection));
						adapter.SetUpdateCommand(GenerateBatchUpdateCommand(connection));
						adapter.SetDeleteCommand(GenerateBatchDeleteCommand(connection));
						// If the adapter reports failure, the ID write-back, the logging and the
						// cache reset below are all skipped.
						overallSuccess &= Sql.ExecuteAdapter(adapter);
						if (overallSuccess)
						{
							// First assign the new primary key ids back to the business entities
							// that were inserted...
							if (RecordActivity)
							{
								StartActivityLog();
							}
							foreach (DataRow dr in batchDataTable.Rows)
							{
								if (!dr.HasErrors)
								{
									// For a row without errors, the ID column is copied onto the
									// entity. For an insert it now holds the identity value
									// returned through the insert command's @id output parameter;
									// for an update it is the unchanged ID.
									int rowIndex = Sql.ReadInt(dr, BatchTableSchema.RowIndex);
									if (updateDictionary.ContainsKey(rowIndex))
									{
                                        if (RecordActivity)
                                        {
											AddActivityLogEntry(updateDictionary[rowIndex], "FilterEntry", updateDictionary[rowIndex].ID, Sql.ReadInt(dr, FilterEntrySchema.ID));
                                        }
										updateDictionary[rowIndex].ID = Sql.ReadInt(dr, FilterEntrySchema.ID);
										updateDictionary[rowIndex].IsDirty = false;
									}
									else
									{
										// Every row index came from AddBatchDataTableRow and was
										// recorded in updateDictionary, so a missing key means the
										// table and the dictionary are out of step.
										ArgumentValidation.Fail("The dictionary [updateDictionary] does not contain a key for rowIndex [{0}].", rowIndex);
									}
								}
								else if (dr.RowState == DataRowState.Deleted)
								{
									// A deleted row's current values cannot be read, so its ID
									// comes from the Original version. That ID is removed from the
									// deletion list, so no deleted-record log entry is written for
									// it.
									int id = Sql.ReadInt(dr, FilterEntrySchema.ID, DataRowVersion.Original);
									if (activityLogDeletionList.Contains(id))
									{
										activityLogDeletionList.Remove(id);
									}
								}
							}
							if (RecordActivity)
							{
								foreach (FilterEntry entity in entities)
								{
									if (entity.MarkedForDeletion)
									{
										// A deletion is logged with the same ID as both the old
										// and the new value, because a deleted entity keeps its
										// ID.
										AddActivityLogEntry(entity, "FilterEntry", entity.ID, entity.ID);
									}
								}
								overallSuccess &= SaveActivityLog(connection);
							}
							// Insert record into DatabaseUpdatedLog for deleted entites whose delete 
							// activity is not being recorded...
							overallSuccess &= CreateDeletedDatabaseUpdatedLogRecords(connection, "FilterEntry", activityLogDeletionList);
							// Resets the base class's last-refreshed marker for the cache now that
							// the database has changed.
							if (this.UseDictionary)
							{
								ResetDictionaryLastRefreshed();
							}
						}
					}
				}
			}
			return overallSuccess;
		}
		private bool BulkInsert(ConnectionWrapper connection, List<FilterEntry> entities)
		{
			bool overallSuccess = true;
			// The current highest ID is read before the copy, and the new rows are expected to
			// take the next consecutive IDs. For example, a maximum of 120 with 60 entities should
			// leave the maximum at 180, and the entities get 121 to 180 in list order.
			int nextID = GetMaxID(connection, "FilterEntry");
			if (overallSuccess)
			{
				DataTable batchDataTable = CreateBatchDataTable();
				foreach (FilterEntry entity in entities)
				{
					AddBatchDataTableRow(batchDataTable, entity);
				}
				// RowIndex only matches adapter results to entities, and this path matches them by
				// position instead, so the column is dropped before the copy.
				batchDataTable.Columns.Remove("RowIndex");
				// The bulk copy uses the wrapper's connection and the transaction returned by
				// TransactionWrapper.GetTransaction, so it runs inside the same transaction as the
				// other work.
				using (SqlBulkCopy bulkCopy = new SqlBulkCopy(connection.Connection, SqlBulkCopyOptions.Default, TransactionWrapper.GetTransaction()))
				{
					// The timeout is in seconds.
					bulkCopy.BulkCopyTimeout = 180;
					bulkCopy.DestinationTableName = "FilterEntry";
					// ID is mapped, but with Default options SqlBulkCopy does not keep source
					// identity values, so the server numbers the rows. DateCreated, LastUpdated
					// and DBRowVersion have no mapping and get no value from the copy.
					bulkCopy.ColumnMappings.Add(FilterEntrySchema.ID.Name, FilterEntrySchema.ID.Name);
					bulkCopy.ColumnMappings.Add(FilterEntrySchema.FilterID.Name, FilterEntrySchema.FilterID.Name);
					bulkCopy.ColumnMappings.Add(FilterEntrySchema.ShiftID.Name, FilterEntrySchema.ShiftID.Name);
					bulkCopy.ColumnMappings.Add(FilterEntrySchema.ShiftLocationID.Name, FilterEntrySchema.ShiftLocationID.Name);
					bulkCopy.ColumnMappings.Add(FilterEntrySchema.ShiftCategory_DefID.Name, FilterEntrySchema.ShiftCategory_DefID.Name);
					bulkCopy.ColumnMappings.Add(FilterEntrySchema.ApplyShiftIsActive.Name, FilterEntrySchema.ApplyShiftIsActive.Name);
					bulkCopy.ColumnMappings.Add(FilterEntrySchema.ShiftIsActive.Name, FilterEntrySchema.ShiftIsActive.Name);
					bulkCopy.ColumnMappings.Add(FilterEntrySchema.EmployeeID.Name, FilterEntrySchema.EmployeeID.Name);
					bulkCopy.ColumnMappings.Add(FilterEntrySchema.Position_DefID.Name, FilterEntrySchema.Position_DefID.Name);
					bulkCopy.ColumnMappings.Add(FilterEntrySchema.Team_DefID.Name, FilterEntrySchema.Team_DefID.Name);
					bulkCopy.ColumnMappings.Add(FilterEntrySchema.EmployeeLocationID.Name, FilterEntrySchema.EmployeeLocationID.Name);
					bulkCopy.ColumnMappings.Add(FilterEntrySchema.EmployeeHomeLocationID.Name, FilterEntrySchema.EmployeeHomeLocationID.Name);
					bulkCopy.ColumnMappings.Add(FilterEntrySchema.Skill_DefID.Name, FilterEntrySchema.Skill_DefID.Name);
					bulkCopy.ColumnMappings.Add(FilterEntrySchema.ApplyEmployeeIsActive.Name, FilterEntrySchema.ApplyEmployeeIsActive.Name);
					bulkCopy.ColumnMappings.Add(FilterEntrySchema.EmployeeIsActive.Name, FilterEntrySchema.EmployeeIsActive.Name);
					bulkCopy.ColumnMappings.Add(FilterEntrySchema.TaskID.Name, FilterEntrySchema.TaskID.Name);
					bulkCopy.ColumnMappings.Add(FilterEntrySchema.TaskCategory_DefID.Name, FilterEntrySchema.TaskCategory_DefID.Name);
					bulkCopy.ColumnMappings.Add(FilterEntrySchema.ApplyTaskIsActive.Name, FilterEntrySchema.ApplyTaskIsActive.Name);
					bulkCopy.ColumnMappings.Add(FilterEntrySchema.TaskIsActive.Name, FilterEntrySchema.TaskIsActive.Name);
					bulkCopy.WriteToServer(batchDataTable);
					bulkCopy.Close();
				}
				int maxID = GetMaxID(connection, "FilterEntry");
				// If the new maximum is not exactly nextID plus the entity count, the method
				// returns false and every entity keeps its old ID and dirty flag.
				overallSuccess = (maxID == (nextID + entities.Count));
			}
			if (overallSuccess)
			{
				if (RecordActivity)
				{
					StartActivityLog();
				}
				for (int i = 0; i < entities.Count; i++)
				{
					// IDs are assigned by list position with i counting from 0, so the first
					// entity gets nextID + 1.
					int id = nextID + i + 1;
					if (RecordActivity)
					{
						AddActivityLogEntry(entities[i], "FilterEntry", entities[i].ID, id);
					}
					entities[i].ID = id;
					entities[i].IsDirty = false;
				}
				if (RecordActivity)
				{
					overallSuccess &= SaveActivityLog(connection);
				}
			}
			// The cache marker is reset even when the ID check failed, since rows may already have
			// been written by then.
			if (this.UseDictionary)
			{
				ResetDictionaryLastRefreshed();
			}
			return overallSuccess;
		}
		private bool IsBulkInsertable(List<FilterEntry> entities)
		{
			// Fewer than 50 entities always take the adapter path. For example, 49 new entities
			// return false, 50 new ones return true, and 50 that include one existing or deleted
			// entity return false.
			if (entities.Count < 50)
			{
				return false;
			}
			foreach (FilterEntry entity in entities)
			{
				if (entity.ID != 0 || entity.MarkedForDeletion)
				{
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Gates every activity-log call in both save paths. It returns false.
		/// </summary>
		private bool RecordActivity
		{
			get
			{
				return false;
			}
		}
		/// <summary>
		/// The update matches the row on ID alone, sets LastUpdated from the server clock and
		/// leaves DateCreated unchanged.
		/// </summary>
		private CommandWrapper GenerateBatchUpdateCommand(ConnectionWrapper connection)
		{
			string query = @"UPDATE [FilterEntry] SET
	FilterID = @filterID,
	ShiftID = @shiftID,
	ShiftLocationID = @shiftLocationID,
	ShiftCategory_DefID = @shiftCategory_DefID,
	ApplyShiftIsActive = @applyShiftIsActive,
	ShiftIsActive = @shiftIsActive,
	EmployeeID = @employeeID,
	Position_DefID = @position_DefID,
	Team_DefID = @team_DefID,
	EmployeeLocationID = @employeeLocationID,
	EmployeeHomeLocationID = @employeeHomeLocationID,
	Skill_DefID = @skill_DefID,
	ApplyEmployeeIsActive = @applyEmployeeIsActive,
	EmployeeIsActive = @employeeIsActive,
	TaskID = @taskID,
	TaskCategory_DefID = @taskCategory_DefID,
	ApplyTaskIsActive = @applyTaskIsActive,
	TaskIsActive = @taskIsActive,
	LastUpdated = getdate()
WHERE ID = @id";

			CommandWrapper command = Sql.CreateCommand(query, connection);
			// Each parameter is bound to a batch-table column, so the adapter fills it from each
			// row. The column names must match those created in CreateBatchDataTable.
			Sql.SetParameterSourceColumn(command, "@filterID", FilterEntrySchema.FilterID);
			Sql.SetParameterSourceColumn(command, "@shiftID", FilterEntrySchema.ShiftID);
			Sql.SetParameterSourceColumn(command, "@shiftLocationID", FilterEntrySchema.ShiftLocationID);
			Sql.SetParameterSourceColumn(command, "@shiftCategory_DefID", FilterEntrySchema.ShiftCategory_DefID);
			Sql.SetParameterSourceColumn(command, "@applyShiftIsActive", FilterEntrySchema.ApplyShiftIsActive);
			Sql.SetParameterSourceColumn(command, "@shiftIsActive", FilterEntrySchema.ShiftIsActive);
			Sql.SetParameterSourceColumn(command, "@employeeID", FilterEntrySchema.EmployeeID);
			Sql.SetParameterSourceColumn(command, "@position_DefID", FilterEntrySchema.Position_DefID);
			Sql.SetParameterSourceColumn(command, "@team_DefID", FilterEntrySchema.Team_DefID);
			Sql.SetParameterSourceColumn(command, "@employeeLocationID", FilterEntrySchema.EmployeeLocationID);
			Sql.SetParameterSourceColumn(command, "@employeeHomeLocationID", FilterEntrySchema.EmployeeHomeLocationID);
			Sql.SetParameterSourceColumn(command, "@skill_DefID", FilterEntrySchema.Skill_DefID);
			Sql.SetParameterSourceColumn(command, "@applyEmployeeIsActive", FilterEntrySchema.ApplyEmployeeIsActive);
			Sql.SetParameterSourceColumn(command, "@employeeIsActive", FilterEntrySchema.EmployeeIsActive);
			Sql.SetParameterSourceColumn(command, "@taskID", FilterEntrySchema.TaskID);
			Sql.SetParameterSourceColumn(command, "@taskCategory_DefID", FilterEntrySchema.TaskCategory_DefID);
			Sql.SetParameterSourceColumn(command, "@applyTaskIsActive", FilterEntrySchema.ApplyTaskIsActive);
			Sql.SetParameterSourceColumn(command, "@taskIsActive", FilterEntrySchema.TaskIsActive);
			Sql.SetParameterSourceColumn(command, "@id", FilterEntrySchema.ID);
			// UpdatedRowSource.None means nothing from the update is read back into the batch row.
			command.Command.UpdatedRowSource = UpdateRowSource.None;
			return command;
		}
		private CommandWrapper GenerateBatchInsertCommand(ConnectionWrapper connection)
		{
			// The insert sets both timestamps from getdate(), and SCOPE_IDENTITY() puts the new
			// identity into the @id parameter.
			string query = @"INSERT INTO [FilterEntry] (
	FilterID,
	ShiftID,
	ShiftLocationID,
	ShiftCategory_DefID,
	ApplyShiftIsActive,
	ShiftIsActive,
	EmployeeID,
	Position_DefID,
	Team_DefID,
	EmployeeLocationID,
	EmployeeHomeLocationID,
	Skill_DefID,
	ApplyEmployeeIsActive,
	EmployeeIsActive,
	TaskID,
	TaskCategory_DefID,
	ApplyTaskIsActive,
	TaskIsActive,
	LastUpdated,
	DateCreated)
VALUES
	(
	@filterID,
	@shiftID,
	@shiftLocationID,
	@shiftCategory_DefID,
	@applyShiftIsActive,
	@shiftIsActive,
	@employeeID,
	@position_DefID,
	@team_DefID,
	@employeeLocationID,
	@employeeHomeLocationID,
	@skill_DefID,
	@applyEmployeeIsActive,
	@employeeIsActive,
	@taskID,
	@taskCategory_DefID,
	@applyTaskIsActive,
	@taskIsActive,
	getdate(),
	getdate()) 
SET @id = SCOPE_IDENTITY()
 ";

			CommandWrapper command = Sql.CreateCommand(query, connection);
			Sql.SetParameterSourceColumn(command, "@filterID", FilterEntrySchema.FilterID);
			Sql.SetParameterSourceColumn(command, "@shiftID", FilterEntrySchema.ShiftID);
			Sql.SetParameterSourceColumn(command, "@shiftLocationID", FilterEntrySchema.ShiftLocationID);
			Sql.SetParameterSourceColumn(command, "@shiftCategory_DefID", FilterEntrySchema.ShiftCategory_DefID);
			Sql.SetParameterSourceColumn(command, "@applyShiftIsActive", FilterEntrySchema.ApplyShiftIsActive);
			Sql.SetParameterSourceColumn(command, "@shiftIsActive", FilterEntrySchema.ShiftIsActive);
			Sql.SetParameterSourceColumn(command, "@employeeID", FilterEntrySchema.EmployeeID);
			Sql.SetParameterSourceColumn(command, "@position_DefID", FilterEntrySchema.Position_DefID);
			Sql.SetParameterSourceColumn(command, "@team_DefID", FilterEntrySchema.Team_DefID);
			Sql.SetParameterSourceColumn(command, "@employeeLocationID", FilterEntrySchema.EmployeeLocationID);
			Sql.SetParameterSourceColumn(command, "@employeeHomeLocationID", FilterEntrySchema.EmployeeHomeLocationID);
			Sql.SetParameterSourceColumn(command, "@skill_DefID", FilterEntrySchema.Skill_DefID);
			Sql.SetParameterSourceColumn(command, "@applyEmployeeIsActive", FilterEntrySchema.ApplyEmployeeIsActive);
			Sql.SetParameterSourceColumn(command, "@employeeIsActive", FilterEntrySchema.EmployeeIsActive);
			Sql.SetParameterSourceColumn(command, "@taskID", FilterEntrySchema.TaskID);
			Sql.SetParameterSourceColumn(command, "@taskCategory_DefID", FilterEntrySchema.TaskCategory_DefID);
			Sql.SetParameterSourceColumn(command, "@applyTaskIsActive", FilterEntrySchema.ApplyTaskIsActive);
			Sql.SetParameterSourceColumn(command, "@taskIsActive", FilterEntrySchema.TaskIsActive);
			// @id is an output parameter, and OutputParameters makes the adapter copy its value
			// into the row's ID column, which BulkSave then reads back onto the entity.
			Sql.SetParameterSourceColumn(command, "@id", FilterEntrySchema.ID, ParameterDirection.Output);
			command.Command.UpdatedRowSource = UpdateRowSource.OutputParameters;
			return command;
		}
		private CommandWrapper GenerateBatchDeleteCommand(ConnectionWrapper connection)
		{
			// Deletes by ID only, with @id bound to the batch row's ID column.
			string query = "DELETE FROM [FilterEntry] WHERE ID = @id ";

			CommandWrapper command = Sql.CreateCommand(query, connection);
			Sql.SetParameterSourceColumn(command, "@id", FilterEntrySchema.ID);
			command.Command.UpdatedRowSource = UpdateRowSource.None;
			return command;
		}
		/// <summary>
		/// The columns match the insert and update parameters plus RowIndex and ID. No timestamp or
		/// row-version columns are included, because the commands set the timestamps themselves.
		/// </summary>
		private DataTable CreateBatchDataTable()
		{
			DataTable batchDataTable = new DataTable();
			Sql.AddColumn(batchDataTable, BatchTableSchema.RowIndex);
			Sql.AddColumn(batchDataTable, FilterEntrySchema.ID);
			Sql.AddColumn(batchDataTable, FilterEntrySchema.FilterID);
			Sql.AddColumn(batchDataTable, FilterEntrySchema.ShiftID);
			Sql.AddColumn(batchDataTable, FilterEntrySchema.ShiftLocationID);
			Sql.AddColumn(batchDataTable, FilterEntrySchema.ShiftCategory_DefID);
			Sql.AddColumn(batchDataTable, FilterEntrySchema.ApplyShiftIsActive);
			Sql.AddColumn(batchDataTable, FilterEntrySchema.ShiftIsActive);
			Sql.AddColumn(batchDataTable, FilterEntrySchema.EmployeeID);
			Sql.AddColumn(batchDataTable, FilterEntrySchema.Position_DefID);
			Sql.AddColumn(batchDataTable, FilterEntrySchema.Team_DefID);
			Sql.AddColumn(batchDataTable, FilterEntrySchema.EmployeeLocationID);
			Sql.AddColumn(batchDataTable, FilterEntrySchema.EmployeeHomeLocationID);
			Sql.AddColumn(batchDataTable, FilterEntrySchema.Skill_DefID);
			Sql.AddColumn(batchDataTable, FilterEntrySchema.ApplyEmployeeIsActive);
			Sql.AddColumn(batchDataTable, FilterEntrySchema.EmployeeIsActive);
			Sql.AddColumn(batchDataTable, FilterEntrySchema.TaskID);
			Sql.AddColumn(batchDataTable, FilterEntrySchema.TaskCategory_DefID);
			Sql.AddColumn(batchDataTable, FilterEntrySchema.ApplyTaskIsActive);
			Sql.AddColumn(batchDataTable, FilterEntrySchema.TaskIsActive);
			return batchDataTable;
		}
		private int AddBatchDataTableRow(DataTable batchDataTable, FilterEntry entity)
		{
			// The row's position equals Rows.Count before the add, so rows are numbered 0, 1, 2 in
			// order, and that number is what BulkSave keys its dictionary on.
			int rowIndex = batchDataTable.Rows.Count;
			DataRow dr = batchDataTable.NewRow();
			Sql.Write(dr, BatchTableSchema.RowIndex, rowIndex);
			Sql.Write(dr, FilterEntrySchema.ID, entity.ID);
			Sql.Write(dr, FilterEntrySchema.FilterID, entity.FilterID);
			Sql.Write(dr, FilterEntrySchema.ShiftID, entity.Shift.ID);
			Sql.Write(dr, FilterEntrySchema.ShiftLocationID, entity.ShiftLocation.ID);
			Sql.Write(dr, FilterEntrySchema.ShiftCategory_DefID, entity.ShiftCategory.ID);
			Sql.Write(dr, FilterEntrySchema.ApplyShiftIsActive, entity.ApplyShiftIsActive);
			Sql.Write(dr, FilterEntrySchema.ShiftIsActive, entity.ShiftIsActive);
			Sql.Write(dr, FilterEntrySchema.EmployeeID, entity.Employee.ID);
			Sql.Write(dr, FilterEntrySchema.Position_DefID, entity.Position.ID);
			Sql.Write(dr, FilterEntrySchema.Team_DefID, entity.Team.ID);
			Sql.Write(dr, FilterEntrySchema.EmployeeLocationID, entity.EmployeeLocation.ID);
			Sql.Write(dr, FilterEntrySchema.EmployeeHomeLocationID, entity.EmployeeHomeLocation.ID);
			Sql.Write(dr, FilterEntrySchema.Skill_DefID, entity.Skill.ID);
			Sql.Write(dr, FilterEntrySchema.ApplyEmployeeIsActive, entity.ApplyEmployeeIsActive);
			Sql.Write(dr, FilterEntrySchema.EmployeeIsActive, entity.EmployeeIsActive);
			Sql.Write(dr, FilterEntrySchema.TaskID, entity.Task.ID);
			Sql.Write(dr, FilterEntrySchema.TaskCategory_DefID, entity.TaskCategory.ID);
			Sql.Write(dr, FilterEntrySchema.ApplyTaskIsActive, entity.ApplyTaskIsActive);
			Sql.Write(dr, FilterEntrySchema.TaskIsActive, entity.TaskIsActive);
			batchDataTable.Rows.Add(dr);
			// AcceptChanges first makes the row Unchanged. SetAdded and SetModified work only on
			// Unchanged rows, and Delete on an Added row would remove it instead of leaving a
			// Deleted row for the delete command.
			dr.AcceptChanges();
			// Deletion is checked first, so an existing entity that is both dirty and marked for
			// deletion is deleted rather than updated.
			if (entity.MarkedForDeletion)
			{
				dr.Delete();
			}
			else if (entity.ID == 0)
			{
				dr.SetAdded();
			}
			else
			{
				dr.SetModified();
			}
			return rowIndex;
		}
		#endregion
	} // End of class
} // End of namespace
