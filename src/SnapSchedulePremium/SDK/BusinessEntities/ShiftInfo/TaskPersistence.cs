/*
 * Loads Task rows, along with their ContactInfo and CustomInfo rows, from SQL Server into a
 * per-thread dictionary keyed by ID, and writes lists of tasks back. Read and ReadAll go through
 * GetDictionary, which reloads the whole table through ReadDictionary only when the base class's
 * refresh check asks for it or nothing is cached yet. Each caller gets a Clone of a cached entity,
 * with its TaskCategory re-read. BulkSave runs three phases in order: child records of kept tasks,
 * then the Task rows, then the child records of deleted tasks. The Task rows go either through
 * SqlBulkCopy or through a DataAdapter batch whose RowIndex column maps result rows back to
 * entities, followed by activity-log and deleted-record logging.
 */
#region using statements

using System;
using System.Data;
using System.Text;
using System.Collections.Generic;

using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;

#endregion

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo
{
	/// <summary>
	/// CheckIfDictionaryNeedsRefreshing, ResetDictionaryLastRefreshed, GetMaxID, the activity-log
	/// calls and CreateDeletedDatabaseUpdatedLogRecords are not declared here and are inherited
	/// from BaseEntityPersistence. This class supplies only the Task-specific SQL, column mapping
	/// and row states.
	/// </summary>
	internal class TaskPersistence : BaseEntityPersistence
	{
		#region private fields

		/// <summary>
		/// Cached tasks keyed by ID, shared by Read and ReadAll on this thread's instance. It is
		/// null until the first GetDictionary call, and each refresh replaces the whole dictionary
		/// rather than editing it in place.
		/// </summary>
		private Dictionary<Int32, Task> dictionary;

		#endregion

		#region singleton instance

		/// <summary>
		/// Because the field is ThreadStatic, each thread sees its own instance and therefore its
		/// own cache. Two threads can hold different snapshots of the Task table at the same time.
		/// </summary>
		[ThreadStatic]
				private static TaskPersistence instance;

		/// <summary>
		/// Lazily creates the calling thread's instance on first access; later accesses on that
		/// thread return the same object and its cache.
		/// </summary>
		public static TaskPersistence Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new TaskPersistence();
				}
				return instance;
			}
		}

		/// <summary>
		/// Clears only the calling thread's instance. The next Instance access on that thread
		/// starts again with no cached dictionary, which forces a full reload on the next read.
		/// </summary>
		public static void KillInstance()
		{
			if (instance != null)
			{
				instance = null;
			}
		}

		#endregion

		#region construction

		public TaskPersistence()
		{
		}

		#endregion

		#region private properties

		/// <summary>
		/// Returns true, so Read, ReadAll, BulkSave and BulkInsert all take their cache-based
		/// branches.
		/// </summary>
		private bool UseDictionary
		{
			get { return true; }
		}

		#endregion

		#region private methods

		/// <summary>
		/// Single entry point to the cache. It returns the held dictionary object itself, so
		/// callers must not modify it; Read and ReadAll clone entries before handing them out.
		/// </summary>
		private Dictionary<Int32, Task> GetDictionary(ConnectionWrapper connection)
		{
			if (!UseDictionary)
			{
				ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
			}

			// Reloads when the base class reports that the Task LastUpdated column needs a
			// refresh, or when nothing has been loaded yet on this thread. Otherwise the existing
			// dictionary is returned without a query.
			if (CheckIfDictionaryNeedsRefreshing(SnapSchedulePremium.SDK.Schema.Task.LastUpdated) || dictionary == null)
			{
				dictionary = ReadDictionary(connection);
			}

			return dictionary;
		}

		/// <summary>
		/// Passing id 0 and an empty field name makes the main overload emit no WHERE clause, so
		/// every Task row is read.
		/// </summary>
		private Dictionary<Int32, Task> ReadDictionary(ConnectionWrapper connection)
		{
			return ReadDictionary(connection, 0, String.Empty, String.Empty);
		}

		private Dictionary<Int32, Task> ReadDictionary(ConnectionWrapper connection, Int32 id)
		{
			return ReadDictionary(connection, id, String.Empty, String.Empty);
		}

		/// <summary>
		/// Joins the parent IDs into an SQL IN list, with each value formatted by
		/// Formatter.FormatInteger. For example, the list [4, 7] becomes "4, 7" and then WHERE
		/// [Task].field IN (4, 7).
		/// </summary>
		private Dictionary<Int32, Task> ReadDictionary(ConnectionWrapper connection, String parentIDFieldName, List<Int32> parentIDList)
		{
			StringBuilder parentIDListStringBuilder = new StringBuilder();
			foreach (Int32 parentID in parentIDList)
			{
				if (parentIDListStringBuilder.Length > 0)
					parentIDListStringBuilder.Append(", ");
				parentIDListStringBuilder.Append(Formatter.FormatInteger(parentID));
			}
			return ReadDictionary(connection, 0, parentIDFieldName, parentIDListStringBuilder.ToString());
		}

		/// <summary>
		/// Builds one batch of three SELECTs that share the same WHERE clause, so the three tables
		/// describe the same set of tasks. Table 0 holds the Task rows, table 1 the matching
		/// ContactInfo rows and table 2 the matching CustomInfo rows.
		/// </summary>
		private Dictionary<Int32, Task> ReadDictionary(ConnectionWrapper connection, Int32 id, String parentIDFieldName, String parentIDListString)
		{
			#region sql

			StringBuilder sql = new StringBuilder();

			sql.Append("SELECT * FROM [Task] ");
			// A nonzero id takes precedence over the parent filter; the parent field name and list
			// are applied only when id is 0.
			if (id != 0)
			{
				sql.Append("WHERE [Task].ID = @id ");
			}
			else if (parentIDFieldName.Length > 0)
			{
				sql.AppendFormat("WHERE [Task].{0} IN ({1}) ", parentIDFieldName, parentIDListString);
			}

			// The LEFT JOIN keeps one row per selected task even when no ContactInfo matches; in
			// that case the row's ContactInfo columns are null.
			sql.Append("; SELECT [ContactInfo].* FROM [Task] LEFT JOIN [ContactInfo] ON [Task].ContactInfoID = [ContactInfo].ID ");
			if (id != 0)
			{
				sql.Append("WHERE [Task].ID = @id ");
			}
			else if (parentIDFieldName.Length > 0)
			{
				sql.AppendFormat("WHERE [Task].{0} IN ({1}) ", parentIDFieldName, parentIDListString);
			}

			sql.Append("; SELECT [CustomInfo].* FROM [Task] LEFT JOIN [CustomInfo] ON [Task].CustomInfoID = [CustomInfo].ID ");
			if (id != 0)
			{
				sql.Append("WHERE [Task].ID = @id ");
			}
			else if (parentIDFieldName.Length > 0)
			{
				sql.AppendFormat("WHERE [Task].{0} IN ({1}) ", parentIDFieldName, parentIDListString);
			}

			#endregion
			#region read substructures

			CommandWrapper command = Sql.CreateCommand(sql.ToString(), connection);

			// The parameter is added only when id is nonzero, which is the only case in which the
			// SQL refers to @id.
			if (id != 0)
			{
				command.AddParameter("@id", SqlDbType.Int).Value = id;
			}

			DataSet dataSet = Sql.ExecuteDataSet(command);

			// The child dictionaries are filled before the Task rows are read, so
			// PopulateDictionary can attach each task's ContactInfo and CustomInfo by ID instead
			// of querying for each row.
			Dictionary<Int32, ContactInfo> dictionaryContactInfo = new Dictionary<Int32, ContactInfo>();
			ContactInfoPersistence.Instance.PopulateDictionary(dictionaryContactInfo, connection, Sql.GetTable(dataSet, 1));

			Dictionary<Int32, CustomInfo> dictionaryCustomInfo = new Dictionary<Int32, CustomInfo>();
			CustomInfoPersistence.Instance.PopulateDictionary(dictionaryCustomInfo, connection, Sql.GetTable(dataSet, 2));


			#endregion
			#region populate dictionary

			// A new local dictionary is built and returned here; it does not replace the cache
			// field itself. GetDictionary makes that assignment.
			Dictionary<Int32, Task> dictionary = new Dictionary<Int32, Task>();
			PopulateDictionary(dictionary, connection, Sql.GetTable(dataSet, 0), dictionaryContactInfo, dictionaryCustomInfo);

			#endregion

			return dictionary;
		}

		/// <summary>
		/// Turns each Task row into an entity and adds it under its ID. Child objects come from the
		/// prefetched dictionaries, while TaskCategory is read through DefinitionPersistence for
		/// every row.
		/// </summary>
		internal	void PopulateDictionary(
			Dictionary<Int32,Task> dictionary,
			ConnectionWrapper connection,
			DataTable table,
			Dictionary<Int32, ContactInfo> dictionaryContactInfo,
			Dictionary<Int32, CustomInfo> dictionaryCustomInfo)
        {
			// A null table leaves the dictionary unchanged, so the caller gets whatever it passed
			// in, possibly still empty.
			if (table != null)
			{
				Task entity;
				foreach (DataRow row in table.Rows)
				{
					 entity = new Task();
					
					entity.ID = Sql.ReadInt(row, SnapSchedulePremium.SDK.Schema.Task.ID);
					entity.Code = Sql.ReadString(row, SnapSchedulePremium.SDK.Schema.Task.Code);
					entity.Description = Sql.ReadString(row, SnapSchedulePremium.SDK.Schema.Task.Description);
					entity.TaskCategory = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, SnapSchedulePremium.SDK.Schema.Task.TaskCategory_DefID));
					entity.WindowStartTime = Sql.ReadTime(row, SnapSchedulePremium.SDK.Schema.Task.WindowStartTime);
					entity.WindowDuration = Sql.ReadInt(row, SnapSchedulePremium.SDK.Schema.Task.WindowDuration);
					entity.Duration = Sql.ReadInt(row, SnapSchedulePremium.SDK.Schema.Task.Duration);
					entity.AllowMultipleAssignments = Sql.ReadBoolean(row, SnapSchedulePremium.SDK.Schema.Task.AllowMultipleAssignments);
					entity.ForegroundColorValue = Sql.ReadInt(row, SnapSchedulePremium.SDK.Schema.Task.ForegroundColorValue);
					entity.BackgroundColorValue = Sql.ReadInt(row, SnapSchedulePremium.SDK.Schema.Task.BackgroundColorValue);
					entity.Notes = Sql.ReadString(row, SnapSchedulePremium.SDK.Schema.Task.Notes);
					entity.IsActive = Sql.ReadBoolean(row, SnapSchedulePremium.SDK.Schema.Task.IsActive);
					// When the ContactInfoID is not a key in the prefetched dictionary, the task
					// gets a new ContactInfo instead of null; CustomInfo below works the same way.
					entity.ContactInfo = dictionaryContactInfo.ContainsKey(Sql.ReadInt(row, SnapSchedulePremium.SDK.Schema.Task.ContactInfoID)) ? dictionaryContactInfo[Sql.ReadInt(row, SnapSchedulePremium.SDK.Schema.Task.ContactInfoID)] : new ContactInfo();
					entity.CustomInfo = dictionaryCustomInfo.ContainsKey(Sql.ReadInt(row, SnapSchedulePremium.SDK.Schema.Task.CustomInfoID)) ? dictionaryCustomInfo[Sql.ReadInt(row, SnapSchedulePremium.SDK.Schema.Task.CustomInfoID)] : new CustomInfo();
					entity.DateCreated = Sql.ReadDateTime(row, SnapSchedulePremium.SDK.Schema.Task.DateCreated);
					entity.LastUpdated = Sql.ReadDateTime(row, SnapSchedulePremium.SDK.Schema.Task.LastUpdated);
					entity.DBRowVersion = Sql.ReadBinary(row, SnapSchedulePremium.SDK.Schema.Task.DBRowVersion);

					// Resets the flag after all the property assignments, so a freshly loaded
					// entity counts as unchanged for BulkSave.
					entity.IsDirty = false;
					// If the same ID appears twice, the first row read is kept and later rows are
					// ignored, instead of Add failing on a duplicate key.
					if (!dictionary.ContainsKey(entity.ID))
					{
						dictionary.Add(entity.ID, entity);
					}
				}
			}
        }

		#endregion

		#region internal methods

		/// <summary>
		/// Returns a new Task, never null, when id is 0 or the ID is not in the cache. An id of 0
		/// returns at once without touching the database or the cache.
		/// </summary>
		internal Task Read(
			ConnectionWrapper connection,
			Int32 id)
		{
			Task entity = new Task();

			if (id != 0)
			{
				if (UseDictionary)
				{
					Dictionary<Int32, SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo.Task> dictionary = GetDictionary(connection);
					if (dictionary.ContainsKey(id))
					{
						// Hands out the result of Clone rather than the cached object. It then
						// replaces TaskCategory with a fresh DefinitionPersistence Read by the
						// cached category's ID, and clears IsDirty again because that assignment
						// comes after the clone.
						entity = dictionary[id].Clone();
						entity.TaskCategory = DefinitionPersistence.Instance.Read(connection, entity.TaskCategory.ID);
						entity.IsDirty = false;
					}
				}
				else
				{
					Dictionary<Int32, SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo.Task> dictionary = ReadDictionary(connection, id);
					if (dictionary.ContainsKey(id))
					{
						entity = dictionary[id];
					}
				}
			}
			return entity;
		}

		/// <summary>
		/// Builds a list of clones in the order the dictionary enumerates its values. Each clone
		/// gets the same TaskCategory re-read and IsDirty reset as in Read.
		/// </summary>
		internal List<Task> ReadAll(
			ConnectionWrapper connection)
		{
			List<Task> entities = new List<Task>();
			if (UseDictionary)
			{
				Dictionary<Int32, SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo.Task> dictionary = GetDictionary(connection);
				foreach (Task entity in dictionary.Values)
				{
					Task clone = entity.Clone();
					clone.TaskCategory = DefinitionPersistence.Instance.Read(connection, clone.TaskCategory.ID);
					clone.IsDirty = false;
					entities.Add(clone);
				}
			}
			else
			{
				Dictionary<Int32, SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo.Task> dictionary = ReadDictionary(connection);
				entities.AddRange(dictionary.Values);
			}
			return entities;
		}

		/// <summary>
		/// Fills a caller-supplied entity from one row. Unlike PopulateDictionary, it fetches
		/// ContactInfo and CustomInfo one at a time through their persistence singletons, using the
		/// IDs stored in the row.
		/// </summary>
		internal void Populate(
			Task entity,
			ConnectionWrapper connection,
			DataRow row)
		{
			ArgumentValidation.CheckNull(row, "row");

			entity.ID = Sql.ReadInt(row, SnapSchedulePremium.SDK.Schema.Task.ID);
			entity.Code = Sql.ReadString(row, SnapSchedulePremium.SDK.Schema.Task.Code);
			entity.Description = Sql.ReadString(row, SnapSchedulePremium.SDK.Schema.Task.Description);
			entity.TaskCategory = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, SnapSchedulePremium.SDK.Schema.Task.TaskCategory_DefID));
			entity.WindowStartTime = Sql.ReadTime(row, SnapSchedulePremium.SDK.Schema.Task.WindowStartTime);
			entity.WindowDuration = Sql.ReadInt(row, SnapSchedulePremium.SDK.Schema.Task.WindowDuration);
			entity.Duration = Sql.ReadInt(row, SnapSchedulePremium.SDK.Schema.Task.Duration);
			entity.AllowMultipleAssignments = Sql.ReadBoolean(row, SnapSchedulePremium.SDK.Schema.Task.AllowMultipleAssignments);
			entity.ForegroundColorValue = Sql.ReadInt(row, SnapSchedulePremium.SDK.Schema.Task.ForegroundColorValue);
			entity.BackgroundColorValue = Sql.ReadInt(row, SnapSchedulePremium.SDK.Schema.Task.BackgroundColorValue);
			entity.Notes = Sql.ReadString(row, SnapSchedulePremium.SDK.Schema.Task.Notes);
			entity.IsActive = Sql.ReadBoolean(row, SnapSchedulePremium.SDK.Schema.Task.IsActive);
			entity.ContactInfo = ContactInfoPersistence.Instance.Read(connection, Sql.ReadInt(row, SnapSchedulePremium.SDK.Schema.Task.ContactInfoID));
			entity.CustomInfo = CustomInfoPersistence.Instance.Read(connection, Sql.ReadInt(row, SnapSchedulePremium.SDK.Schema.Task.CustomInfoID));
			entity.DateCreated = Sql.ReadDateTime(row, SnapSchedulePremium.SDK.Schema.Task.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(row, SnapSchedulePremium.SDK.Schema.Task.LastUpdated);
			entity.DBRowVersion = Sql.ReadBinary(row, SnapSchedulePremium.SDK.Schema.Task.DBRowVersion);

			entity.IsDirty = false;
		}

		/// <summary>
		/// Same column reads as Populate, but TaskCategory, ContactInfo and CustomInfo are not
		/// assigned, so the entity keeps whatever values it already held for them.
		/// </summary>
		internal void PopulateNoChildren(
			Task entity,
			DataRow row)
		{
			ArgumentValidation.CheckNull(row, "row");

			entity.ID = Sql.ReadInt(row, SnapSchedulePremium.SDK.Schema.Task.ID);
			entity.Code = Sql.ReadString(row, SnapSchedulePremium.SDK.Schema.Task.Code);
			entity.Description = Sql.ReadString(row, SnapSchedulePremium.SDK.Schema.Task.Description);
			entity.WindowStartTime = Sql.ReadTime(row, SnapSchedulePremium.SDK.Schema.Task.WindowStartTime);
			entity.WindowDuration = Sql.ReadInt(row, SnapSchedulePremium.SDK.Schema.Task.WindowDuration);
			entity.Duration = Sql.ReadInt(row, SnapSchedulePremium.SDK.Schema.Task.Duration);
			entity.AllowMultipleAssignments = Sql.ReadBoolean(row, SnapSchedulePremium.SDK.Schema.Task.AllowMultipleAssignments);
			entity.ForegroundColorValue = Sql.ReadInt(row, SnapSchedulePremium.SDK.Schema.Task.ForegroundColorValue);
			entity.BackgroundColorValue = Sql.ReadInt(row, SnapSchedulePremium.SDK.Schema.Task.BackgroundColorValue);
			entity.Notes = Sql.ReadString(row, SnapSchedulePremium.SDK.Schema.Task.Notes);
			entity.IsActive = Sql.ReadBoolean(row, SnapSchedulePremium.SDK.Schema.Task.IsActive);
			entity.DateCreated = Sql.ReadDateTime(row, SnapSchedulePremium.SDK.Schema.Task.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(row, SnapSchedulePremium.SDK.Schema.Task.LastUpdated);
			entity.DBRowVersion = Sql.ReadBinary(row, SnapSchedulePremium.SDK.Schema.Task.DBRowVersion);

			entity.IsDirty = false;
		}


		/// <summary>
		/// Wraps the single entity in a one-element list so that it follows exactly the same path
		/// as BulkSave.
		/// </summary>
		internal bool Save(
			ConnectionWrapper connection,
			Task entity)
		{
			List<Task> entities = new List<Task>();
			entities.Add(entity);
			return BulkSave(connection, entities);
		}

		/// <summary>
		/// Runs three phases, each guarded by result. Once any step returns false, the later phases
		/// are skipped and false is returned. Entities are updated in place: new tasks receive
		/// their database IDs and saved ones have IsDirty cleared.
		/// </summary>
		internal bool BulkSave(
			ConnectionWrapper connection,
			List<Task> entities)
		{
			bool result = true;


			#region save child entities

            // Child records of tasks that are kept are saved first, so their IDs exist before the
            // Task rows that store ContactInfoID and CustomInfoID are written.
            if (result)
            {
                #region save ContactInfo

                List<ContactInfo> contactInfos = new List<ContactInfo>();
                foreach (Task entity in entities)
                {
                    if (!entity.MarkedForDeletion)
                    {
                        // A dirty child marks its task dirty as well, so the Task row is rewritten
                        // with the child's possibly new ID even when no task field changed.
                        entity.IsDirty |= entity.ContactInfo.IsDirty;
                        contactInfos.Add(entity.ContactInfo);
                    }
                }
                
                result &= ContactInfoPersistence.Instance.BulkSave(connection, contactInfos);

                #endregion
                #region save CustomInfo

                List<CustomInfo> customInfos = new List<CustomInfo>();
                foreach (Task entity in entities)
                {
                    if (!entity.MarkedForDeletion)
                    {
                        entity.IsDirty |= entity.CustomInfo.IsDirty;
                        customInfos.Add(entity.CustomInfo);
                    }
                }

                result &= CustomInfoPersistence.Instance.BulkSave(connection, customInfos);

                #endregion
            }

            #endregion
            #region save this entity
            if (result)
			{
				// Large all-new lists go through SqlBulkCopy; every other list goes through the
				// DataAdapter batch below.
				if (IsBulkInsertable(entities))
				{
					result &= BulkInsert(connection, entities);
				}
				else
				{
					Dictionary<Int32, Task> updateDictionary = new Dictionary<Int32, Task>();
					List<Int32> deletedDatabaseUpdatedLogRecordIDList = new List<Int32>();
					DataTable batchDataTable = CreateBatchDataTable();

					foreach (Task entity in entities)
					{
						// Only three kinds of entity produce a row: new and not deleted (insert),
						// existing and deleted (delete), and existing, not deleted and dirty
						// (update). A new entity marked for deletion and a clean existing entity
						// produce no row at all.
						if (entity.ID == 0 && !entity.MarkedForDeletion ||
							 entity.ID != 0 && entity.MarkedForDeletion ||
							 entity.ID != 0 && !entity.MarkedForDeletion && entity.IsDirty)
						{
							// The list holds only nonzero IDs of deleted entities, so it never
							// blocks an insert. If an ID appears again after being queued for
							// deletion, for example task 5 deleted and then task 5 dirty, only the
							// first occurrence gets a row.
							if (!deletedDatabaseUpdatedLogRecordIDList.Contains(entity.ID))
							{
								// The returned rowIndex is the row's position in the batch table
								// (0, 1, 2 and so on). updateDictionary uses it to find the entity
								// again after the adapter has run.
								Int32 rowIndex = AddBatchDataTableRow(batchDataTable, entity);
								updateDictionary.Add(rowIndex, entity);

								if (entity.MarkedForDeletion)
								{
									deletedDatabaseUpdatedLogRecordIDList.Add(entity.ID);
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
						// The adapter chooses the insert, update or delete command from each row's
						// RowState, which AddBatchDataTableRow sets.
						result &= Sql.ExecuteAdapter(adapter);

						if (result)
						{
							if (RecordActivity)
							{
								StartActivityLog();
							}
							// Rows without errors have their ID column copied back to the entity.
							// For inserts, this is the identity value returned through the output
							// parameter, which turns a temporary ID of 0 into the real one.
							foreach (DataRow row in batchDataTable.Rows)
							{
								if (!row.HasErrors)
								{
									Int32 rowIndex = Sql.ReadInt(row, BatchTableSchema.RowIndex);
									if (updateDictionary.ContainsKey(rowIndex))
									{
										if (RecordActivity)
										{
											// The activity entry records both the entity's ID
											// before the save (0 for an insert) and the ID read
											// from the row after it.
											AddActivityLogEntry(updateDictionary[rowIndex], "Task", updateDictionary[rowIndex].ID, Sql.ReadInt(row, SnapSchedulePremium.SDK.Schema.Task.ID));
										}
										updateDictionary[rowIndex].ID = Sql.ReadInt(row, SnapSchedulePremium.SDK.Schema.Task.ID);
										updateDictionary[rowIndex].IsDirty = false;
									}
									else
									{
										ArgumentValidation.Fail("The dictionary [updateDictionary] does not contain a key for rowIndex [{0}].", rowIndex);
									}
								}
								else
								{
									// A row with errors that is still in the Deleted state had its
									// delete not applied. Its ID is therefore removed from the
									// list so that no deleted-record log entry is written for it.
									// An errored insert or update leaves its entity's ID and
									// IsDirty unchanged.
									if (row.RowState == DataRowState.Deleted)
									{
										Int32 id = Sql.ReadInt(row, SnapSchedulePremium.SDK.Schema.Task.ID, DataRowVersion.Original);
										if (deletedDatabaseUpdatedLogRecordIDList.Contains(id))
										{
											deletedDatabaseUpdatedLogRecordIDList.Remove(id);
										}
									}
								}
							}	// each row in dataset

							// Writes an activity entry for each entity in the input that is marked
							// for deletion, using its ID as both the old and the new value, and
							// then saves the log.
							if (RecordActivity)
							{
								foreach (Task entity in entities)
								{
									if (entity.MarkedForDeletion)
									{
										AddActivityLogEntry(entity, "Task", entity.ID, entity.ID);
									}
								}

								result &= SaveActivityLog(connection);
							}

							// Writes the deleted-record log entries for the remaining list, which
							// holds the IDs whose delete succeeded.
							result &= CreateDeletedDatabaseUpdatedLogRecords(connection, "Task", deletedDatabaseUpdatedLogRecordIDList);

							// Resets the base class's refresh marker for the cache after writing.
							// This runs only when the adapter step succeeded.
							if (UseDictionary)
							{
								ResetDictionaryLastRefreshed();
							}
						}
					}   // update dictionary count
				}
			}
			#endregion
			#region save child entities

			// Child records of deleted tasks are marked and saved only after the Task rows that
			// point at them have been deleted.
			if (result)
            {
                #region save ContactInfo

                List<ContactInfo> contactInfos = new List<ContactInfo>();
                foreach (Task entity in entities)
                {
					if (entity.MarkedForDeletion)
					{
						entity.ContactInfo.MarkedForDeletion = true;
						contactInfos.Add(entity.ContactInfo);
					}
                }
                
                result &= ContactInfoPersistence.Instance.BulkSave(connection, contactInfos);

                #endregion
                #region save CustomInfo

                List<CustomInfo> customInfos = new List<CustomInfo>();
                foreach (Task entity in entities)
                {
					if (entity.MarkedForDeletion)
					{
						entity.CustomInfo.MarkedForDeletion = true;
						customInfos.Add(entity.CustomInfo);
					}
                }

                result &= CustomInfoPersistence.Instance.BulkSave(connection, customInfos);

                #endregion
            }

			#endregion

			return result;
		}

		/// <summary>
		/// Inserts every entity with SqlBulkCopy and then works out the new IDs from the table's
		/// maximum ID. This relies on the inserted rows taking consecutive identity values just
		/// above the previous maximum.
		/// </summary>
		private bool BulkInsert(
			ConnectionWrapper connection,
			List<Task> entities)
		{
			bool result = true;

			#region get current maxid

			// Taken before the copy, so the values this batch receives can be computed afterwards.
			Int32 currentMaxID = GetMaxID(connection, "Task");

			#endregion
			#region insert rows BCP into database

			if (result)
			{
				DataTable bulkInsertDataTable = CreateBatchDataTable();
				foreach (Task entity in entities)
				{
					AddBatchDataTableRow(bulkInsertDataTable, entity);
				}
				// RowIndex is only batch bookkeeping and not a Task column, so it is removed
				// before the table is copied.
				bulkInsertDataTable.Columns.Remove("RowIndex");

				// The bulk copy uses the wrapper's open connection and whatever
				// TransactionWrapper.GetTransaction returns. With the Default options, identity
				// values are not kept, so the ID column (0 for every entity here) is replaced by
				// server-generated values.
				using (System.Data.SqlClient.SqlBulkCopy bcp = new System.Data.SqlClient.SqlBulkCopy(connection.Connection, System.Data.SqlClient.SqlBulkCopyOptions.Default, TransactionWrapper.GetTransaction()))
				{
					// The timeout is in seconds, so the copy may run for up to three minutes
					// before failing.
					bcp.BulkCopyTimeout = 180;
					bcp.DestinationTableName = "Task";
					// The column mappings are by name; DateCreated, LastUpdated and DBRowVersion
					// are not mapped, so the bulk copy does not write them.
					bcp.ColumnMappings.Add(SnapSchedulePremium.SDK.Schema.Task.ID.Name, SnapSchedulePremium.SDK.Schema.Task.ID.Name);
					bcp.ColumnMappings.Add(SnapSchedulePremium.SDK.Schema.Task.Code.Name, SnapSchedulePremium.SDK.Schema.Task.Code.Name);
					bcp.ColumnMappings.Add(SnapSchedulePremium.SDK.Schema.Task.Description.Name, SnapSchedulePremium.SDK.Schema.Task.Description.Name);
					bcp.ColumnMappings.Add(SnapSchedulePremium.SDK.Schema.Task.TaskCategory_DefID.Name, SnapSchedulePremium.SDK.Schema.Task.TaskCategory_DefID.Name);
					bcp.ColumnMappings.Add(SnapSchedulePremium.SDK.Schema.Task.WindowStartTime.Name, SnapSchedulePremium.SDK.Schema.Task.WindowStartTime.Name);
					bcp.ColumnMappings.Add(SnapSchedulePremium.SDK.Schema.Task.WindowDuration.Name, SnapSchedulePremium.SDK.Schema.Task.WindowDuration.Name);
					bcp.ColumnMappings.Add(SnapSchedulePremium.SDK.Schema.Task.Duration.Name, SnapSchedulePremium.SDK.Schema.Task.Duration.Name);
					bcp.ColumnMappings.Add(SnapSchedulePremium.SDK.Schema.Task.AllowMultipleAssignments.Name, SnapSchedulePremium.SDK.Schema.Task.AllowMultipleAssignments.Name);
					bcp.ColumnMappings.Add(SnapSchedulePremium.SDK.Schema.Task.ForegroundColorValue.Name, SnapSchedulePremium.SDK.Schema.Task.ForegroundColorValue.Name);
					bcp.ColumnMappings.Add(SnapSchedulePremium.SDK.Schema.Task.BackgroundColorValue.Name, SnapSchedulePremium.SDK.Schema.Task.BackgroundColorValue.Name);
					bcp.ColumnMappings.Add(SnapSchedulePremium.SDK.Schema.Task.Notes.Name, SnapSchedulePremium.SDK.Schema.Task.Notes.Name);
					bcp.ColumnMappings.Add(SnapSchedulePremium.SDK.Schema.Task.IsActive.Name, SnapSchedulePremium.SDK.Schema.Task.IsActive.Name);
					bcp.ColumnMappings.Add(SnapSchedulePremium.SDK.Schema.Task.ContactInfoID.Name, SnapSchedulePremium.SDK.Schema.Task.ContactInfoID.Name);
					bcp.ColumnMappings.Add(SnapSchedulePremium.SDK.Schema.Task.CustomInfoID.Name, SnapSchedulePremium.SDK.Schema.Task.CustomInfoID.Name);

					bcp.WriteToServer(bulkInsertDataTable);
					bcp.Close();
				}

				Int32 newMaxID = GetMaxID(connection, "Task");
				// Example: a maximum of 120 before and 60 entities means the copy succeeded only
				// if the new maximum is exactly 180. Any other value sets result to false, and no
				// IDs are assigned.
				result = (newMaxID == currentMaxID + entities.Count);
			}
			#endregion
			#region update entity IDs based on maxID sequence

			if (result)
			{
				if (RecordActivity)
				{
					StartActivityLog();
				}

				for (Int32 i = 0; i < entities.Count; i++)
				{
					// Assigns IDs in list order: with a previous maximum of 120, entities[0] gets
					// 121 and entities[59] gets 180.
					Int32 id = currentMaxID + i + 1;
					if (RecordActivity)
					{
						AddActivityLogEntry(entities[i], "Task", entities[i].ID, id);
					}
					entities[i].ID = id;
					entities[i].IsDirty = false;
				}

				if (RecordActivity)
				{
					result &= SaveActivityLog(connection);
				}
			}

			#endregion

			// The cache refresh marker is reset whether or not the count check passed.
			if (UseDictionary)
			{
				ResetDictionaryLastRefreshed();
			}

			return result;
		}

		/// <summary>
		/// Bulk copy applies only to lists of at least 50 entities that all have ID 0 and none
		/// marked for deletion. Any existing or deleted entity sends the whole list to the adapter
		/// path.
		/// </summary>
		private bool IsBulkInsertable(List<Task> entities)
		{
			// For example, 49 new tasks still go through the adapter batch, one INSERT per row.
			if (entities.Count < 50)
				return false;

			foreach (Task entity in entities)
			{
				if (entity.ID != 0 || entity.MarkedForDeletion)
					return false;
			}

			return true;
		}

		#endregion

		#region database generation methods

		/// <summary>
		/// Returns true, so every batch save writes activity-log entries.
		/// </summary>
		private bool RecordActivity
		{
			get { return true; }
		}

		/// <summary>
		/// Updates by ID only. LastUpdated is set to the server time, and DateCreated is left
		/// untouched.
		/// </summary>
		private CommandWrapper GenerateBatchUpdateCommand(ConnectionWrapper connection)
		{
			string sql = "UPDATE [Task] SET " +
				"    Code = @code," +
				"    Description = @description," +
				"    TaskCategory_DefID = @taskCategory_DefID," +
				"    WindowStartTime = @windowStartTime," +
				"    WindowDuration = @windowDuration," +
				"    Duration = @duration," +
				"    AllowMultipleAssignments = @allowMultipleAssignments," +
				"    ForegroundColorValue = @foregroundColorValue," +
				"    BackgroundColorValue = @backgroundColorValue," +
				"    Notes = @notes," +
				"    IsActive = @isActive," +
				"    ContactInfoID = @contactInfoID," +
				"    CustomInfoID = @customInfoID," +
				"    LastUpdated = getdate() " +

				"WHERE ID = @id";

			CommandWrapper batchUpdateCommand = Sql.CreateCommand(sql, connection);

			Sql.SetParameterSourceColumn(batchUpdateCommand, "@code", SnapSchedulePremium.SDK.Schema.Task.Code);
			Sql.SetParameterSourceColumn(batchUpdateCommand, "@description", SnapSchedulePremium.SDK.Schema.Task.Description);
			Sql.SetParameterSourceColumn(batchUpdateCommand, "@taskCategory_DefID", SnapSchedulePremium.SDK.Schema.Task.TaskCategory_DefID);
			Sql.SetParameterSourceColumn(batchUpdateCommand, "@windowStartTime", SnapSchedulePremium.SDK.Schema.Task.WindowStartTime);
			Sql.SetParameterSourceColumn(batchUpdateCommand, "@windowDuration", SnapSchedulePremium.SDK.Schema.Task.WindowDuration);
			Sql.SetParameterSourceColumn(batchUpdateCommand, "@duration", SnapSchedulePremium.SDK.Schema.Task.Duration);
			Sql.SetParameterSourceColumn(batchUpdateCommand, "@allowMultipleAssignments", SnapSchedulePremium.SDK.Schema.Task.AllowMultipleAssignments);
			Sql.SetParameterSourceColumn(batchUpdateCommand, "@foregroundColorValue", SnapSchedulePremium.SDK.Schema.Task.ForegroundColorValue);
			Sql.SetParameterSourceColumn(batchUpdateCommand, "@backgroundColorValue", SnapSchedulePremium.SDK.Schema.Task.BackgroundColorValue);
			Sql.SetParameterSourceColumn(batchUpdateCommand, "@notes", SnapSchedulePremium.SDK.Schema.Task.Notes);
			Sql.SetParameterSourceColumn(batchUpdateCommand, "@isActive", SnapSchedulePremium.SDK.Schema.Task.IsActive);
			Sql.SetParameterSourceColumn(batchUpdateCommand, "@contactInfoID", SnapSchedulePremium.SDK.Schema.Task.ContactInfoID);
			Sql.SetParameterSourceColumn(batchUpdateCommand, "@customInfoID", SnapSchedulePremium.SDK.Schema.Task.CustomInfoID);
			Sql.SetParameterSourceColumn(batchUpdateCommand, "@id", SnapSchedulePremium.SDK.Schema.Task.ID);

			// Nothing is read back into the batch row after an update, so the row keeps the values
			// it was sent with.
			batchUpdateCommand.Command.UpdatedRowSource = UpdateRowSource.None;

			return batchUpdateCommand;
		}

		private CommandWrapper GenerateBatchInsertCommand(ConnectionWrapper connection)
		{
			// Both DateCreated and LastUpdated are set to the server time. SCOPE_IDENTITY returns
			// the identity value generated by this INSERT, which is passed back out through @id.
			string sql = "INSERT INTO [Task] ( " +
				"  Code," +
				"    Description," +
				"    TaskCategory_DefID," +
				"    WindowStartTime," +
				"    WindowDuration," +
				"    Duration," +
				"    AllowMultipleAssignments," +
				"    ForegroundColorValue," +
				"    BackgroundColorValue," +
				"    Notes," +
				"    IsActive," +
				"    ContactInfoID," +
				"    CustomInfoID," +
				"    LastUpdated," +
				"    DateCreated) " +

				"VALUES\t(" +
				"    @code," +
				"    @description," +
				"    @taskCategory_DefID," +
				"    @windowStartTime," +
				"    @windowDuration," +
				"    @duration," +
				"    @allowMultipleAssignments," +
				"    @foregroundColorValue," +
				"    @backgroundColorValue," +
				"    @notes," +
				"    @isActive," +
				"    @contactInfoID," +
				"    @customInfoID," +
				"    getdate()," +
				"    getdate()) " +
				"SET @id = SCOPE_IDENTITY() ";

			CommandWrapper batchInsertCommand = Sql.CreateCommand(sql, connection);

			Sql.SetParameterSourceColumn(batchInsertCommand, "@code", SnapSchedulePremium.SDK.Schema.Task.Code);
			Sql.SetParameterSourceColumn(batchInsertCommand, "@description", SnapSchedulePremium.SDK.Schema.Task.Description);
			Sql.SetParameterSourceColumn(batchInsertCommand, "@taskCategory_DefID", SnapSchedulePremium.SDK.Schema.Task.TaskCategory_DefID);
			Sql.SetParameterSourceColumn(batchInsertCommand, "@windowStartTime", SnapSchedulePremium.SDK.Schema.Task.WindowStartTime);
			Sql.SetParameterSourceColumn(batchInsertCommand, "@windowDuration", SnapSchedulePremium.SDK.Schema.Task.WindowDuration);
			Sql.SetParameterSourceColumn(batchInsertCommand, "@duration", SnapSchedulePremium.SDK.Schema.Task.Duration);
			Sql.SetParameterSourceColumn(batchInsertCommand, "@allowMultipleAssignments", SnapSchedulePremium.SDK.Schema.Task.AllowMultipleAssignments);
			Sql.SetParameterSourceColumn(batchInsertCommand, "@foregroundColorValue", SnapSchedulePremium.SDK.Schema.Task.ForegroundColorValue);
			Sql.SetParameterSourceColumn(batchInsertCommand, "@backgroundColorValue", SnapSchedulePremium.SDK.Schema.Task.BackgroundColorValue);
			Sql.SetParameterSourceColumn(batchInsertCommand, "@notes", SnapSchedulePremium.SDK.Schema.Task.Notes);
			Sql.SetParameterSourceColumn(batchInsertCommand, "@isActive", SnapSchedulePremium.SDK.Schema.Task.IsActive);
			Sql.SetParameterSourceColumn(batchInsertCommand, "@contactInfoID", SnapSchedulePremium.SDK.Schema.Task.ContactInfoID);
			Sql.SetParameterSourceColumn(batchInsertCommand, "@customInfoID", SnapSchedulePremium.SDK.Schema.Task.CustomInfoID);
			Sql.SetParameterSourceColumn(batchInsertCommand, "@id", SnapSchedulePremium.SDK.Schema.Task.ID, ParameterDirection.Output);

			// OutputParameters makes the adapter copy @id into the row's ID column, and the save
			// loop then reads the new ID from there.
			batchInsertCommand.Command.UpdatedRowSource = UpdateRowSource.OutputParameters;

			return batchInsertCommand;
		}

		private CommandWrapper GenerateBatchDeleteCommand(ConnectionWrapper connection)
		{
			// Deletes by ID only; no other column is compared.
			string sql = "DELETE FROM [Task] WHERE ID = @id ";

			CommandWrapper batchDeleteCommand = Sql.CreateCommand(sql, connection);

			Sql.SetParameterSourceColumn(batchDeleteCommand, "@id", SnapSchedulePremium.SDK.Schema.Task.ID);

			// A delete has nothing to return to the row.
			batchDeleteCommand.Command.UpdatedRowSource = UpdateRowSource.None;

			return batchDeleteCommand;
		}

		/// <summary>
		/// Column layout shared by the adapter path and the bulk copy: RowIndex first, then every
		/// Task column written by the insert and update commands. It has no DateCreated,
		/// LastUpdated or DBRowVersion columns.
		/// </summary>
		private DataTable CreateBatchDataTable()
		{
			DataTable batchDataTable = new DataTable();

			Sql.AddColumn(batchDataTable, BatchTableSchema.RowIndex);
			Sql.AddColumn(batchDataTable, SnapSchedulePremium.SDK.Schema.Task.ID);
			Sql.AddColumn(batchDataTable, SnapSchedulePremium.SDK.Schema.Task.Code);
			Sql.AddColumn(batchDataTable, SnapSchedulePremium.SDK.Schema.Task.Description);
			Sql.AddColumn(batchDataTable, SnapSchedulePremium.SDK.Schema.Task.TaskCategory_DefID);
			Sql.AddColumn(batchDataTable, SnapSchedulePremium.SDK.Schema.Task.WindowStartTime);
			Sql.AddColumn(batchDataTable, SnapSchedulePremium.SDK.Schema.Task.WindowDuration);
			Sql.AddColumn(batchDataTable, SnapSchedulePremium.SDK.Schema.Task.Duration);
			Sql.AddColumn(batchDataTable, SnapSchedulePremium.SDK.Schema.Task.AllowMultipleAssignments);
			Sql.AddColumn(batchDataTable, SnapSchedulePremium.SDK.Schema.Task.ForegroundColorValue);
			Sql.AddColumn(batchDataTable, SnapSchedulePremium.SDK.Schema.Task.BackgroundColorValue);
			Sql.AddColumn(batchDataTable, SnapSchedulePremium.SDK.Schema.Task.Notes);
			Sql.AddColumn(batchDataTable, SnapSchedulePremium.SDK.Schema.Task.IsActive);
			Sql.AddColumn(batchDataTable, SnapSchedulePremium.SDK.Schema.Task.ContactInfoID);
			Sql.AddColumn(batchDataTable, SnapSchedulePremium.SDK.Schema.Task.CustomInfoID);

			return batchDataTable;
		}

		private int AddBatchDataTableRow(DataTable batchDataTable, Task entity)
		{
			// Taken before the row is added, so it is the 0-based position the new row will
			// occupy.
			int rowIndex = batchDataTable.Rows.Count;

			DataRow row = batchDataTable.NewRow();
			Sql.Write(row, BatchTableSchema.RowIndex, rowIndex);
			Sql.Write(row, SnapSchedulePremium.SDK.Schema.Task.ID, entity.ID);
			Sql.Write(row, SnapSchedulePremium.SDK.Schema.Task.Code, entity.Code);
			Sql.Write(row, SnapSchedulePremium.SDK.Schema.Task.Description, entity.Description);
			Sql.Write(row, SnapSchedulePremium.SDK.Schema.Task.TaskCategory_DefID, entity.TaskCategory.ID);
			Sql.Write(row, SnapSchedulePremium.SDK.Schema.Task.WindowStartTime, entity.WindowStartTime);
			Sql.Write(row, SnapSchedulePremium.SDK.Schema.Task.WindowDuration, entity.WindowDuration);
			Sql.Write(row, SnapSchedulePremium.SDK.Schema.Task.Duration, entity.Duration);
			Sql.Write(row, SnapSchedulePremium.SDK.Schema.Task.AllowMultipleAssignments, entity.AllowMultipleAssignments);
			Sql.Write(row, SnapSchedulePremium.SDK.Schema.Task.ForegroundColorValue, entity.ForegroundColorValue);
			Sql.Write(row, SnapSchedulePremium.SDK.Schema.Task.BackgroundColorValue, entity.BackgroundColorValue);
			Sql.Write(row, SnapSchedulePremium.SDK.Schema.Task.Notes, entity.Notes);
			Sql.Write(row, SnapSchedulePremium.SDK.Schema.Task.IsActive, entity.IsActive);
			Sql.Write(row, SnapSchedulePremium.SDK.Schema.Task.ContactInfoID, entity.ContactInfo.ID);
			Sql.Write(row, SnapSchedulePremium.SDK.Schema.Task.CustomInfoID, entity.CustomInfo.ID);

			batchDataTable.Rows.Add(row);

			// Accepting changes first makes the row Unchanged. Delete can then mark it Deleted and
			// keep its original ID for the delete command, because calling Delete on a row that is
			// still Added would remove it from the table instead.
			row.AcceptChanges();
			if (entity.MarkedForDeletion)
			{
				row.Delete();
			}
			else if (entity.ID == 0)
			{
				// An entity with ID 0 becomes an Added row and is sent to the insert command; an
				// existing entity that is not deleted becomes Modified and is sent to the update
				// command.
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
