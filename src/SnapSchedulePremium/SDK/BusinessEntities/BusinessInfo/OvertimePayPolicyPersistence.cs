/*
 * Loads, caches and saves OvertimePayPolicy records from the OvertimePayPolicy SQL table, with one
 * persistence object per thread reached through Instance. Reads go through a dictionary keyed by
 * ID. GetDictionary reloads that dictionary in full when CheckIfDictionaryNeedsRefreshing says so,
 * and callers receive what Clone returns rather than the cached entries. Every save goes through
 * BulkSave. It sends 50 or more brand-new entities through SqlBulkCopy and everything else through
 * a DataTable batch run by an adapter with separate insert, update and delete commands. After a
 * successful write it copies database IDs back onto the entities, clears their dirty flags, writes
 * activity-log entries and calls ResetDictionaryLastRefreshed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;

using TORSATRA.SnapSchedulePremium.SDK.Schema;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;

using OvertimePayPolicySchema = TORSATRA.SnapSchedulePremium.SDK.Schema.OvertimePayPolicy;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.BusinessInfo 
{
	/// <summary>
	/// Holds the cached dictionary as instance state, so each thread-static instance keeps its own
	/// cache. Reads and writes on one thread share that cache, and other threads do not see it.
	/// </summary>
	internal class OvertimePayPolicyPersistence : BaseEntityPersistence
	{
		//Dictionary
		private Dictionary<int,OvertimePayPolicy> dictionary;

		//The instance of this class.
		[ThreadStatic]
		private static OvertimePayPolicyPersistence instance;

		#region The Instance

		/// <summary>
		/// Creates the instance for the calling thread on first access. Because the backing field
		/// is ThreadStatic, each thread builds and keeps its own object and cache.
		/// </summary>
		public static OvertimePayPolicyPersistence Instance 
		{
			get 
			{
				if (instance == null) 
					 instance = new OvertimePayPolicyPersistence();
				return instance;
			}
		}

		/// <summary>
		/// Drops only the calling thread's instance. The next Instance access on that thread builds
		/// a new one with an empty cache, which forces a full reload.
		/// </summary>
		public static void KillInstance() 
		{
			if (instance != null)
				instance = null;
		}

		#endregion

		#region ReadOnly ReadFromDictionary Properties

		/// <summary>
		/// Fixed at true, so Read and ReadAll always take the cached path and BulkSave always calls
		/// ResetDictionaryLastRefreshed after writing.
		/// </summary>
		private bool UseDictionary
		{
			get
			{
				return true;
			}
		}

		#endregion

		#region Dictionary

		/// <summary>
		/// Returns the shared cache and reloads every row from the table when the cache has never
		/// been loaded or when CheckIfDictionaryNeedsRefreshing, checked against the LastUpdated
		/// column, returns true. The returned object is the live cache, so callers in this class
		/// clone entries before handing them out.
		/// </summary>
		private Dictionary<int,OvertimePayPolicy> GetDictionary(ConnectionWrapper connection)
		{
			// Guards against calling this method while caching is turned off. With UseDictionary
			// fixed at true, this check passes.
			if (!this.UseDictionary)
				ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");

			if (CheckIfDictionaryNeedsRefreshing(OvertimePayPolicySchema.LastUpdated) || this.dictionary == null) 
			{
				// Replaces the whole dictionary rather than merging into it, so rows deleted in
				// the database disappear from the cache on reload.
				this.dictionary = ReadDictionary(connection);
			} 
			return this.dictionary;
		}

		/// <summary>
		/// An id of 0 and an empty parent field name mean no WHERE clause, so this overload reads
		/// every row in the table.
		/// </summary>
		private Dictionary<int,OvertimePayPolicy> ReadDictionary(ConnectionWrapper connection)
		{
			return ReadDictionary(connection,0,string.Empty,string.Empty);
		}

		/// <summary>
		/// Reads a single row by ID. Passing 0 here still reads the whole table, because 0 switches
		/// off the ID filter.
		/// </summary>
		private Dictionary<int,OvertimePayPolicy> ReadDictionary(ConnectionWrapper connection, int id)
		{
			return ReadDictionary(connection,id,string.Empty,string.Empty);
		}
		
		/// <summary>
		/// Builds a comma-separated ID list for an IN filter on the named parent column. For
		/// example, three IDs become three formatted values separated by two ", " separators.
		/// </summary>
		private Dictionary<int,OvertimePayPolicy> ReadDictionary(ConnectionWrapper connection, string parentIDFieldName, List<int> parentIDList)
		{
			string parentIDListString = string.Empty;
			foreach(int idFromList in parentIDList)
			{
				// Puts the separator before every ID except the first, so the list has no leading
				// or trailing comma.
				if (parentIDListString.Length > 0)
					parentIDListString += ", ";
				parentIDListString += Formatter.FormatInteger(idFromList);
			}
			return ReadDictionary(connection,0,parentIDFieldName,parentIDListString);
		}


		/// <summary>
		/// Builds the SELECT and applies at most one filter. A nonzero id wins over the parent
		/// filter, and the parent filter is used only when a field name is given. The rows are then
		/// turned into a new dictionary.
		/// </summary>
		private Dictionary<int,OvertimePayPolicy> ReadDictionary(ConnectionWrapper connection, int id, string parentIDFieldName, string parentIDListString)
		{
			string commandText = string.Empty;
			commandText += "SELECT * FROM [OvertimePayPolicy] ";
			// The ID filter is sent as an @id parameter. The parent field name and its ID list are
			// written straight into the command text.
			if (id != 0)
				commandText += "WHERE [OvertimePayPolicy].ID = @id ";
			else if (parentIDFieldName.Length > 0)
				commandText += string.Format("WHERE [OvertimePayPolicy].{0} IN ({1}) ", parentIDFieldName, parentIDListString);

			CommandWrapper command = Sql.CreateCommand(commandText,connection);
			// Adds the parameter only when the text above contains @id, keeping the parameter list
			// in step with the SQL.
			if (id != 0)
				command.AddParameter("@id",SqlDbType.Int).Value = id;

			DataSet dataSet = Sql.ExecuteDataSet(command);
			
			Dictionary<int,OvertimePayPolicy> readDictionary = new Dictionary<int,OvertimePayPolicy>();
			// Only the first table of the result set is used.
			PopulateDictionary(readDictionary,connection,Sql.GetTable(dataSet,0));

			return readDictionary;
		}

		/// <summary>
		/// Turns every row of the table into an entity and adds it to the given dictionary under
		/// its ID. A null table leaves the dictionary unchanged.
		/// </summary>
		internal void PopulateDictionary(Dictionary<int,OvertimePayPolicy> dictionary, ConnectionWrapper connection, DataTable table)
		{
			if (table != null) 
			{				
				OvertimePayPolicy entity;
				// A new entity is built for every row, so entries in the dictionary never share
				// objects.
				foreach (DataRow row in table.Rows) 
				{
					entity = new OvertimePayPolicy();
					entity.ID = Sql.ReadInt(row,OvertimePayPolicySchema.ID);												
					entity.Code = Sql.ReadString(row,OvertimePayPolicySchema.Code);												
					entity.Description = Sql.ReadString(row,OvertimePayPolicySchema.Description);												
					entity.DailyDurationBeforeOvertime1 = Sql.ReadInt(row,OvertimePayPolicySchema.DailyDurationBeforeOvertime1);												
					entity.DailyDurationBeforeOvertime2 = Sql.ReadInt(row,OvertimePayPolicySchema.DailyDurationBeforeOvertime2);												
					entity.DailyDurationBeforeOvertime3 = Sql.ReadInt(row,OvertimePayPolicySchema.DailyDurationBeforeOvertime3);												
					entity.DailyOvertimePayMultiplier1 = Sql.ReadDouble(row,OvertimePayPolicySchema.DailyOvertimePayMultiplier1);												
					entity.DailyOvertimePayMultiplier2 = Sql.ReadDouble(row,OvertimePayPolicySchema.DailyOvertimePayMultiplier2);												
					entity.DailyOvertimePayMultiplier3 = Sql.ReadDouble(row,OvertimePayPolicySchema.DailyOvertimePayMultiplier3);												
					entity.OvertimeResetFrequency = Sql.ReadInt(row,OvertimePayPolicySchema.OvertimeResetFrequency);												
					entity.ReferenceOvertimePeriodStartDate = Sql.ReadDateTime(row,OvertimePayPolicySchema.ReferenceOvertimePeriodStartDate);												
					entity.PeriodDurationBeforeOvertime1 = Sql.ReadInt(row,OvertimePayPolicySchema.PeriodDurationBeforeOvertime1);												
					entity.PeriodDurationBeforeOvertime2 = Sql.ReadInt(row,OvertimePayPolicySchema.PeriodDurationBeforeOvertime2);												
					entity.PeriodDurationBeforeOvertime3 = Sql.ReadInt(row,OvertimePayPolicySchema.PeriodDurationBeforeOvertime3);												
					entity.PeriodOvertimePayMultiplier1 = Sql.ReadDouble(row,OvertimePayPolicySchema.PeriodOvertimePayMultiplier1);												
					entity.PeriodOvertimePayMultiplier2 = Sql.ReadDouble(row,OvertimePayPolicySchema.PeriodOvertimePayMultiplier2);												
					entity.PeriodOvertimePayMultiplier3 = Sql.ReadDouble(row,OvertimePayPolicySchema.PeriodOvertimePayMultiplier3);												
					entity.DateCreated = Sql.ReadDateTime(row,OvertimePayPolicySchema.DateCreated);												
					entity.LastUpdated = Sql.ReadDateTime(row,OvertimePayPolicySchema.LastUpdated);												
					entity.DBRowVersion = Sql.ReadBinary(row,OvertimePayPolicySchema.DBRowVersion);
					// Each entity is left marked clean after loading, so it is not treated as
					// changed until it is edited.
					entity.IsDirty = false;

					// If an ID is already present, because of an earlier row or an earlier call
					// with the same dictionary, the first entity is kept and the later row is
					// skipped instead of throwing.
					if (!dictionary.ContainsKey(entity.ID))
						dictionary.Add(entity.ID,entity);								
				}
			}
		}
		#endregion

		#region Read

		/// <summary>
		/// Returns a new, empty OvertimePayPolicy rather than null when id is 0 or the ID is not
		/// found. Callers can tell a miss by the entity's ID staying at its default.
		/// </summary>
		internal OvertimePayPolicy Read(ConnectionWrapper connection, int id)
		{
			OvertimePayPolicy overtimePayPolicy = new OvertimePayPolicy();

			if (id != 0) 
			{
				if (this.UseDictionary)
				{
					// May trigger a full reload of the table before the lookup.
					Dictionary<int,OvertimePayPolicy> dictionary = GetDictionary(connection);
					//Search the cached dictionary if it is enabled.
					if (dictionary.ContainsKey(id))
					{
						// Returns what Clone gives back instead of the cached entry itself, so
						// edits by the caller do not change the cached entry, which other reads
						// keep serving.
						overtimePayPolicy = dictionary[id].Clone();
						// The copy starts clean, whatever dirty state Clone carries over.
						overtimePayPolicy.IsDirty = false;
					}
				}
				else
				{
					// Without caching, a one-row query is made and its entity is returned
					// directly, since no other reader holds it.
					Dictionary<int,OvertimePayPolicy> dictionary = ReadDictionary(connection,id);
					//Search the temporary dictionary.
					if (dictionary.ContainsKey(id))
						overtimePayPolicy = dictionary[id];
				}
			}
			return overtimePayPolicy;
		}

		#endregion

		#region ReadAll

		/// <summary>
		/// Returns every policy. On the cached path each entry is cloned and marked clean, so the
		/// returned list can be edited freely. The list follows the dictionary's value order, which
		/// is not sorted by any column.
		/// </summary>
		internal List<OvertimePayPolicy> ReadAll(ConnectionWrapper connection)
		{
			List<OvertimePayPolicy> overtimePayPolicyList = new List<OvertimePayPolicy>();

			if (this.UseDictionary)
			{
				Dictionary<int,OvertimePayPolicy> dictionary = GetDictionary(connection);
				foreach(OvertimePayPolicy overtimePayPolicy in dictionary.Values)
				{
					OvertimePayPolicy clonedOvertimePayPolicy = overtimePayPolicy.Clone();
					clonedOvertimePayPolicy.IsDirty = false;
					overtimePayPolicyList.Add(clonedOvertimePayPolicy);
				}
			}
			else
			{
				// Without caching, entities from a one-off full-table read are returned directly
				// with no cloning.
				Dictionary<int,OvertimePayPolicy> dictionary = ReadDictionary(connection);
				overtimePayPolicyList.AddRange(dictionary.Values);
			}

			return overtimePayPolicyList;
		}

		#endregion

		#region Populate

		/// <summary>
		/// Fills an existing entity from one row, using the same column reads as
		/// PopulateDictionary. The row is checked for null, but the entity is not.
		/// </summary>
		internal void Populate(OvertimePayPolicy entity, ConnectionWrapper connection, DataRow row)
		{
			ArgumentValidation.CheckNull(row,"row");									 
			entity.ID = Sql.ReadInt(row,OvertimePayPolicySchema.ID);									
			entity.Code = Sql.ReadString(row,OvertimePayPolicySchema.Code);									
			entity.Description = Sql.ReadString(row,OvertimePayPolicySchema.Description);									
			entity.DailyDurationBeforeOvertime1 = Sql.ReadInt(row,OvertimePayPolicySchema.DailyDurationBeforeOvertime1);									
			entity.DailyDurationBeforeOvertime2 = Sql.ReadInt(row,OvertimePayPolicySchema.DailyDurationBeforeOvertime2);									
			entity.DailyDurationBeforeOvertime3 = Sql.ReadInt(row,OvertimePayPolicySchema.DailyDurationBeforeOvertime3);									
			entity.DailyOvertimePayMultiplier1 = Sql.ReadDouble(row,OvertimePayPolicySchema.DailyOvertimePayMultiplier1);									
			entity.DailyOvertimePayMultiplier2 = Sql.ReadDouble(row,OvertimePayPolicySchema.DailyOvertimePayMultiplier2);									
			entity.DailyOvertimePayMultiplier3 = Sql.ReadDouble(row,OvertimePayPolicySchema.DailyOvertimePayMultiplier3);									
			entity.OvertimeResetFrequency = Sql.ReadInt(row,OvertimePayPolicySchema.OvertimeResetFrequency);									
			entity.ReferenceOvertimePeriodStartDate = Sql.ReadDateTime(row,OvertimePayPolicySchema.ReferenceOvertimePeriodStartDate);									
			entity.PeriodDurationBeforeOvertime1 = Sql.ReadInt(row,OvertimePayPolicySchema.PeriodDurationBeforeOvertime1);									
			entity.PeriodDurationBeforeOvertime2 = Sql.ReadInt(row,OvertimePayPolicySchema.PeriodDurationBeforeOvertime2);									
			entity.PeriodDurationBeforeOvertime3 = Sql.ReadInt(row,OvertimePayPolicySchema.PeriodDurationBeforeOvertime3);									
			entity.PeriodOvertimePayMultiplier1 = Sql.ReadDouble(row,OvertimePayPolicySchema.PeriodOvertimePayMultiplier1);									
			entity.PeriodOvertimePayMultiplier2 = Sql.ReadDouble(row,OvertimePayPolicySchema.PeriodOvertimePayMultiplier2);									
			entity.PeriodOvertimePayMultiplier3 = Sql.ReadDouble(row,OvertimePayPolicySchema.PeriodOvertimePayMultiplier3);									
			entity.DateCreated = Sql.ReadDateTime(row,OvertimePayPolicySchema.DateCreated);									
			entity.LastUpdated = Sql.ReadDateTime(row,OvertimePayPolicySchema.LastUpdated);									
			entity.DBRowVersion = Sql.ReadBinary(row,OvertimePayPolicySchema.DBRowVersion);
			
			// Marks the entity clean after all its fields are set, so it matches the database row
			// it was read from.
			entity.IsDirty = false;
		}
		#endregion

		#region Save

		/// <summary>
		/// Wraps a single entity in a list so that single and bulk saves share one code path,
		/// including ID write-back and cache invalidation.
		/// </summary>
		internal bool Save(ConnectionWrapper connection, OvertimePayPolicy entity)
		{
			List<OvertimePayPolicy> entities = new List<OvertimePayPolicy>();
			entities.Add(entity);
			return BulkSave(connection,entities);
		}

		#endregion

		#region BulkSave

		/// <summary>
		/// Returns true only when every step succeeds, combining step results with &amp;= so one
		/// failure cannot be turned back into success by a later step. The entities themselves are
		/// updated in place.
		/// </summary>
		internal bool BulkSave(ConnectionWrapper connection, List<OvertimePayPolicy> entities)
		{
			bool success = true;

			if (success) 
			{
				// All-new lists of 50 or more go through SqlBulkCopy. Smaller lists, and lists
				// that mix in updates or deletes, use the adapter batch below.
				if (IsBulkInsertable(entities))
				{
					success &= BulkInsert(connection,entities);
				}
				else
				{
					// Create the changed entities dictionary to be used for row mapping during the batch update.
					Dictionary<int,OvertimePayPolicy> updateDictionary = new Dictionary<int,OvertimePayPolicy>();
					// Collects the IDs of rows sent as deletes. It is used both to skip repeated
					// deletes and, later, to create DatabaseUpdatedLog records.
					List<int> deletedEntityIDs = new List<int>();

					// Create the table used for the batch update.
					DataTable batchDataTable = CreateBatchDataTable();
				
					// Insert new rows into the batch data table for each changed object.
					int rowIndex;
					// Picks out entities that need a database change: new ones to insert, existing
					// ones marked for deletion, and existing dirty ones to update. A new entity
					// marked for deletion, or an existing clean one, adds no row.
					foreach(OvertimePayPolicy entity in entities) 
					{ 
						if ((entity.ID	== 0 && !entity.MarkedForDeletion) ||		// Insert
							(entity.ID != 0 && entity.MarkedForDeletion) || 		// Delete
							(entity.ID != 0 && !entity.MarkedForDeletion && entity.IsDirty))	// Update
						{
							// There is a special case where a client can delete an item more than once. (ex. bombard the delete button)  Since passing 
							// the duplicate delete to the database, will cause the update to fail, the following test makes sure to only add one delete
							// for each entity ID.
							if (!deletedEntityIDs.Contains(entity.ID))
							{
								// rowIndex is the row's position in the batch table, not its
								// position in the entities list, because skipped entities add no
								// row. Example: entities [clean, new, dirty] give batch rows 0 and
								// 1 mapped to the second and third entities.
								rowIndex = AddBatchDataTableRow(batchDataTable,entity);
								// Maps the batch row back to its entity so that IDs written back
								// by the database can be copied onto the right object.
								updateDictionary.Add(rowIndex,entity);
								// Add the ID to the list of deleted entities
								if (entity.MarkedForDeletion) 
									deletedEntityIDs.Add(entity.ID);
							}
						}
					}

					// If nothing qualified, no command runs, and the cache is not invalidated, so
					// success stays true.
					if (updateDictionary.Count > 0)
					{
						// Execute the batch update.
						AdapterWrapper adapter = Sql.CreateAdapter(batchDataTable);
						// The insert command returns SCOPE_IDENTITY through the @id output
						// parameter into the row's ID column, which the loop below copies onto the
						// entity.
						adapter.SetInsertCommand(GenerateBatchInsertCommand(connection));
						adapter.SetUpdateCommand(GenerateBatchUpdateCommand(connection));
						adapter.SetDeleteCommand(GenerateBatchDeleteCommand(connection));

						// The adapter runs each row against the command chosen by its RowState:
						// Added rows use insert, Modified rows use update and Deleted rows use
						// delete.
						success &= Sql.ExecuteAdapter(adapter);

						// Update each object, so that a subsequent call to BulkSave doesn't generate a duplicate insert.
						if (success)
						{
							// Starts an activity log that collects entries for this save.
							// SaveActivityLog writes them after the delete entries are added.
							if (this.RecordActivity) StartActivityLog();
							foreach(DataRow row in batchDataTable.Rows)
							{

								// Rows that went through without error are mapped back to their
								// entity by the RowIndex column value written by
								// AddBatchDataTableRow.
								if (!row.HasErrors)
								{
									// Use the row index to determine if this logic should be executed for the current row.
									rowIndex = Sql.ReadInt(row,BaseEntityPersistence.BatchTableSchema.RowIndex);
									if (updateDictionary.ContainsKey(rowIndex)) 
									{
										// Logs the entity's ID before the save next to the ID now
										// in the row. For inserts these differ: 0 before, the new
										// identity value after.
										if (this.RecordActivity) AddActivityLogEntry(updateDictionary[rowIndex],"OvertimePayPolicy",updateDictionary[rowIndex].ID,Sql.ReadInt(row,OvertimePayPolicySchema.ID));
										// Update the entity ID to the value set by the database.
										updateDictionary[rowIndex].ID = Sql.ReadInt(row,OvertimePayPolicySchema.ID);

										// Clearing the dirty flag, together with the nonzero ID,
										// keeps the entity from being selected again by a later
										// BulkSave unless it changes.
										updateDictionary[rowIndex].IsDirty = false;
									}
									else 
									{
										// Every row in the batch table was added with a RowIndex
										// registered in updateDictionary, so a missing key means
										// the table and map have drifted apart.
										ArgumentValidation.Fail("The dictionary [updateDictionary] does not contain a key for rowIndex [{0}].",rowIndex);
									}									
								}
								else if (row.RowState == DataRowState.Deleted)
								{
									// A Deleted row has no current values in ADO.NET, so the ID
									// must be read from the Original version.
									int deletedEntityID = Sql.ReadInt(row,OvertimePayPolicySchema.ID,DataRowVersion.Original);
									// Deletes whose row is still in the Deleted state here are
									// dropped from the list, so DatabaseUpdatedLog records are
									// created only for the remaining IDs.
									if (deletedEntityIDs.Contains(deletedEntityID)) 
										deletedEntityIDs.Remove(deletedEntityID);
								}
							}

							// Record the deletes.
							if (this.RecordActivity)
							{
								// Delete entries are logged with the same ID twice, since a
								// deleted entity keeps its ID.
								foreach(OvertimePayPolicy entity in entities) 
								{ 
									if (entity.MarkedForDeletion) AddActivityLogEntry(entity,"OvertimePayPolicy",entity.ID,entity.ID);
								}
								// Writes all the collected entries. A failure here makes the whole
								// save return false, even though the table changes already ran.
								success &= SaveActivityLog(connection);
							}

							// Create DatabaseUpdatedLog records for deleted entities, if they don't already exist
							success &= CreateDeletedDatabaseUpdatedLogRecords(connection,"OvertimePayPolicy",deletedEntityIDs);

							// Invalidate the cache
							if (UseDictionary)
								ResetDictionaryLastRefreshed();
						}
					}
				}
			}
			// False can mean the adapter failed, or that a later logging step failed after the
			// data was written.
			return success;
		}

		/// <summary>
		/// Bulk-copies all-new entities and then works out their IDs from the table's maximum ID.
		/// The entities are assumed to receive consecutive identity values starting right after the
		/// previous maximum, and the before-and-after check below tests that assumption.
		/// </summary>
		private bool BulkInsert(ConnectionWrapper connection, List<OvertimePayPolicy> entities)
		{
			bool success = true;

			// Get the current Max ID for verification later.
			int maxIDBeforeInsert = GetMaxID(connection,"OvertimePayPolicy");
			
			// BulkCopy to the database.
			if (success) 
			{ 
				// The same batch table layout as the adapter path, but every row is bulk-copied
				// whatever its RowState.
				DataTable batchDataTable = CreateBatchDataTable();

				// Insert rows into the batch data table
				foreach(OvertimePayPolicy overtimePayPolicy in entities) 
				{
					// The returned row index is not needed here, because the IDs are derived from
					// list order instead.
					AddBatchDataTableRow(batchDataTable,overtimePayPolicy);
				}

				// Remove the unused column, so that the _ID can match the Database.  
				batchDataTable.Columns.Remove("RowIndex");

				{
					// Runs on the same connection and inside the current TransactionWrapper
					// transaction, so the copy commits or rolls back with the rest of the work.
					SqlBulkCopy bulkCopy = new SqlBulkCopy(connection.Connection,SqlBulkCopyOptions.Default,TransactionWrapper.GetTransaction());
					try
					{
						// Allows up to 180 seconds for the copy before it times out.
						bulkCopy.BulkCopyTimeout = 180;
						bulkCopy.DestinationTableName = "OvertimePayPolicy";
						// The ID column is mapped, but with SqlBulkCopyOptions.Default the server
						// assigns identity values and ignores the source values, which are all 0
						// here.
						bulkCopy.ColumnMappings.Add(OvertimePayPolicySchema.ID.Name,OvertimePayPolicySchema.ID.Name);
						bulkCopy.ColumnMappings.Add(OvertimePayPolicySchema.Code.Name,OvertimePayPolicySchema.Code.Name);
						bulkCopy.ColumnMappings.Add(OvertimePayPolicySchema.Description.Name,OvertimePayPolicySchema.Description.Name);
						bulkCopy.ColumnMappings.Add(OvertimePayPolicySchema.DailyDurationBeforeOvertime1.Name,OvertimePayPolicySchema.DailyDurationBeforeOvertime1.Name);
						bulkCopy.ColumnMappings.Add(OvertimePayPolicySchema.DailyDurationBeforeOvertime2.Name,OvertimePayPolicySchema.DailyDurationBeforeOvertime2.Name);
						bulkCopy.ColumnMappings.Add(OvertimePayPolicySchema.DailyDurationBeforeOvertime3.Name,OvertimePayPolicySchema.DailyDurationBeforeOvertime3.Name);
						bulkCopy.ColumnMappings.Add(OvertimePayPolicySchema.DailyOvertimePayMultiplier1.Name,OvertimePayPolicySchema.DailyOvertimePayMultiplier1.Name);
						bulkCopy.ColumnMappings.Add(OvertimePayPolicySchema.DailyOvertimePayMultiplier2.Name,OvertimePayPolicySchema.DailyOvertimePayMultiplier2.Name);
						bulkCopy.ColumnMappings.Add(OvertimePayPolicySchema.DailyOvertimePayMultiplier3.Name,OvertimePayPolicySchema.DailyOvertimePayMultiplier3.Name);
						bulkCopy.ColumnMappings.Add(OvertimePayPolicySchema.OvertimeResetFrequency.Name,OvertimePayPolicySchema.OvertimeResetFrequency.Name);
						bulkCopy.ColumnMappings.Add(OvertimePayPolicySchema.ReferenceOvertimePeriodStartDate.Name,OvertimePayPolicySchema.ReferenceOvertimePeriodStartDate.Name);
						bulkCopy.ColumnMappings.Add(OvertimePayPolicySchema.PeriodDurationBeforeOvertime1.Name,OvertimePayPolicySchema.PeriodDurationBeforeOvertime1.Name);
						bulkCopy.ColumnMappings.Add(OvertimePayPolicySchema.PeriodDurationBeforeOvertime2.Name,OvertimePayPolicySchema.PeriodDurationBeforeOvertime2.Name);
						bulkCopy.ColumnMappings.Add(OvertimePayPolicySchema.PeriodDurationBeforeOvertime3.Name,OvertimePayPolicySchema.PeriodDurationBeforeOvertime3.Name);
						bulkCopy.ColumnMappings.Add(OvertimePayPolicySchema.PeriodOvertimePayMultiplier1.Name,OvertimePayPolicySchema.PeriodOvertimePayMultiplier1.Name);
						bulkCopy.ColumnMappings.Add(OvertimePayPolicySchema.PeriodOvertimePayMultiplier2.Name,OvertimePayPolicySchema.PeriodOvertimePayMultiplier2.Name);
						// DateCreated, LastUpdated and DBRowVersion are neither in the batch table
						// nor mapped, so the bulk copy supplies no values for them.
						bulkCopy.ColumnMappings.Add(OvertimePayPolicySchema.PeriodOvertimePayMultiplier3.Name,OvertimePayPolicySchema.PeriodOvertimePayMultiplier3.Name);

						bulkCopy.WriteToServer(batchDataTable);
						bulkCopy.Close();
					}
					finally
					{
						// Disposes the bulk copy even when WriteToServer throws. The exception
						// still propagates to the caller.
						if (bulkCopy != null)
							((System.IDisposable)bulkCopy).Dispose();
					}
				
					int maxIDAfterInsert = GetMaxID(connection,"OvertimePayPolicy");
					// Success requires the maximum ID to grow by exactly the number of entities.
					// Example: a maximum of 100 before and 60 entities must give 160 afterwards.
					// Otherwise IDs are not assigned and the entities keep ID 0.
					success = ((maxIDAfterInsert) == (maxIDBeforeInsert + entities.Count));
				}
			}

			// Update the entities
			if (success) 
			{
				// Record the inserts and update the entities.
				if (this.RecordActivity) StartActivityLog();
				for(int i = 0; i < entities.Count; i++)
				{
					// Assigns IDs by list position. With a maximum of 100 before the copy, entity
					// 0 gets 101 and entity 59 gets 160.
					int id = maxIDBeforeInsert + i + 1;
					// Logs the old ID, which is 0 for these new entities, next to the derived new
					// ID.
					if (this.RecordActivity) AddActivityLogEntry(entities[i],"OvertimePayPolicy",entities[i].ID,id);
					entities[i].ID = id;
					entities[i].IsDirty = false;
				}			
				// An activity-log failure makes the method return false, even though the rows and
				// entity IDs are already updated.
				if (this.RecordActivity) success &= SaveActivityLog(connection);
			}

			// Invalidate the cache.
			if (UseDictionary)
				ResetDictionaryLastRefreshed();

			// The cache is marked for refresh even when the copy check failed, since rows may have
			// been written anyway.
			return success;
		}

		/// <summary>
		/// Returns true only when there are at least 50 entities and every one is new and not
		/// marked for deletion. For example, 49 new entities, or 50 with a single existing or
		/// deleted one, go through the batch path instead.
		/// </summary>
		private bool IsBulkInsertable(List<OvertimePayPolicy> entities)
		{
			// The BulkInsert is more efficient than a batch update for larger inserts, but less efficient for smaller insert sets.  

			if (entities.Count >= 50) // Only perform the BulkInsert if the insert count is greater than or equal to 50.
			{
				foreach(OvertimePayPolicy entity in entities) 
				{ 
					if (entity.ID != 0 || entity.MarkedForDeletion)
						return false;
				}
				return true;
			}
			else
				return false;
		}

		#endregion

		#region GenerateCommand
		/// <summary>
		/// Fixed at true, so every successful save writes activity-log entries.
		/// </summary>
		private bool RecordActivity 
		{
			get 
			{
				return true;
			}
		}
		
		/// <summary>
		/// Builds the UPDATE used for Modified rows. Each parameter takes its value from the
		/// batch-table column of the same field, and rows are matched by ID alone.
		/// </summary>
		private CommandWrapper GenerateBatchUpdateCommand(ConnectionWrapper connection)
		{
			// LastUpdated is set by the server with getdate(), and DateCreated is left unchanged.
			string commandText =
				"UPDATE [OvertimePayPolicy] " +
				
				"SET " +
				"Code = @code, " +
				"Description = @description, " +
				"DailyDurationBeforeOvertime1 = @dailyDurationBeforeOvertime1, " +
				"DailyDurationBeforeOvertime2 = @dailyDurationBeforeOvertime2, " +
				"DailyDurationBeforeOvertime3 = @dailyDurationBeforeOvertime3, " +
				"DailyOvertimePayMultiplier1 = @dailyOvertimePayMultiplier1, " +
				"DailyOvertimePayMultiplier2 = @dailyOvertimePayMultiplier2, " +
				"DailyOvertimePayMultiplier3 = @dailyOvertimePayMultiplier3, " +
				"OvertimeResetFrequency = @overtimeResetFrequency, " +
				"ReferenceOvertimePeriodStartDate = @referenceOvertimePeriodStartDate, " +
				"PeriodDurationBeforeOvertime1 = @periodDurationBeforeOvertime1, " +
				"PeriodDurationBeforeOvertime2 = @periodDurationBeforeOvertime2, " +
				"PeriodDurationBeforeOvertime3 = @periodDurationBeforeOvertime3, " +
				"PeriodOvertimePayMultiplier1 = @periodOvertimePayMultiplier1, " +
				"PeriodOvertimePayMultiplier2 = @periodOvertimePayMultiplier2, " +
				"PeriodOvertimePayMultiplier3 = @periodOvertimePayMultiplier3, " +
				"LastUpdated = getdate() " +

				"WHERE ID = @id";

			CommandWrapper command = Sql.CreateCommand(commandText,connection);
			Sql.SetParameterSourceColumn(command,"@code",OvertimePayPolicySchema.Code);
			Sql.SetParameterSourceColumn(command,"@description",OvertimePayPolicySchema.Description);
			Sql.SetParameterSourceColumn(command,"@dailyDurationBeforeOvertime1",OvertimePayPolicySchema.DailyDurationBeforeOvertime1);
			Sql.SetParameterSourceColumn(command,"@dailyDurationBeforeOvertime2",OvertimePayPolicySchema.DailyDurationBeforeOvertime2);
			Sql.SetParameterSourceColumn(command,"@dailyDurationBeforeOvertime3",OvertimePayPolicySchema.DailyDurationBeforeOvertime3);
			Sql.SetParameterSourceColumn(command,"@dailyOvertimePayMultiplier1",OvertimePayPolicySchema.DailyOvertimePayMultiplier1);
			Sql.SetParameterSourceColumn(command,"@dailyOvertimePayMultiplier2",OvertimePayPolicySchema.DailyOvertimePayMultiplier2);
			Sql.SetParameterSourceColumn(command,"@dailyOvertimePayMultiplier3",OvertimePayPolicySchema.DailyOvertimePayMultiplier3);
			Sql.SetParameterSourceColumn(command,"@overtimeResetFrequency",OvertimePayPolicySchema.OvertimeResetFrequency);
			Sql.SetParameterSourceColumn(command,"@referenceOvertimePeriodStartDate",OvertimePayPolicySchema.ReferenceOvertimePeriodStartDate);
			Sql.SetParameterSourceColumn(command,"@periodDurationBeforeOvertime1",OvertimePayPolicySchema.PeriodDurationBeforeOvertime1);
			Sql.SetParameterSourceColumn(command,"@periodDurationBeforeOvertime2",OvertimePayPolicySchema.PeriodDurationBeforeOvertime2);
			Sql.SetParameterSourceColumn(command,"@periodDurationBeforeOvertime3",OvertimePayPolicySchema.PeriodDurationBeforeOvertime3);
			Sql.SetParameterSourceColumn(command,"@periodOvertimePayMultiplier1",OvertimePayPolicySchema.PeriodOvertimePayMultiplier1);
			Sql.SetParameterSourceColumn(command,"@periodOvertimePayMultiplier2",OvertimePayPolicySchema.PeriodOvertimePayMultiplier2);
			Sql.SetParameterSourceColumn(command,"@periodOvertimePayMultiplier3",OvertimePayPolicySchema.PeriodOvertimePayMultiplier3);
			// @id comes from the row's ID column and selects which database row to update.
			Sql.SetParameterSourceColumn(command,"@id",OvertimePayPolicySchema.ID);

			// Nothing is copied back into the batch row after an update, because the entity
			// already has its ID.
			command.Command.UpdatedRowSource = UpdateRowSource.None;
			return command;
		}

		private CommandWrapper GenerateBatchInsertCommand(ConnectionWrapper connection)
		{
			// SET @id = SCOPE_IDENTITY() reads the identity created by this INSERT statement, not
			// by other statements such as triggers.
			string commandText = 
				"INSERT INTO [OvertimePayPolicy] (" + 
		
				"Code, " +
				"Description, " +
				"DailyDurationBeforeOvertime1, " +
				"DailyDurationBeforeOvertime2, " +
				"DailyDurationBeforeOvertime3, " +
				"DailyOvertimePayMultiplier1, " +
				"DailyOvertimePayMultiplier2, " +
				"DailyOvertimePayMultiplier3, " +
				"OvertimeResetFrequency, " +
				"ReferenceOvertimePeriodStartDate, " +
				"PeriodDurationBeforeOvertime1, " +
				"PeriodDurationBeforeOvertime2, " +
				"PeriodDurationBeforeOvertime3, " +
				"PeriodOvertimePayMultiplier1, " +
				"PeriodOvertimePayMultiplier2, " +
				"PeriodOvertimePayMultiplier3, " +
				"LastUpdated, " +
				"DateCreated) " +
				
				"VALUES" +
				"(" +

				"@code, " +
				"@description, " +
				"@dailyDurationBeforeOvertime1, " +
				"@dailyDurationBeforeOvertime2, " +
				"@dailyDurationBeforeOvertime3, " +
				"@dailyOvertimePayMultiplier1, " +
				"@dailyOvertimePayMultiplier2, " +
				"@dailyOvertimePayMultiplier3, " +
				"@overtimeResetFrequency, " +
				"@referenceOvertimePeriodStartDate, " +
				"@periodDurationBeforeOvertime1, " +
				"@periodDurationBeforeOvertime2, " +
				"@periodDurationBeforeOvertime3, " +
				"@periodOvertimePayMultiplier1, " +
				"@periodOvertimePayMultiplier2, " +
				"@periodOvertimePayMultiplier3, " +
				"getdate(), " +
				"getdate()) " +
				"SET @id = SCOPE_IDENTITY() ";
			
			CommandWrapper command = Sql.CreateCommand(commandText,connection);
			Sql.SetParameterSourceColumn(command,"@code",OvertimePayPolicySchema.Code);
			Sql.SetParameterSourceColumn(command,"@description",OvertimePayPolicySchema.Description);
			Sql.SetParameterSourceColumn(command,"@dailyDurationBeforeOvertime1",OvertimePayPolicySchema.DailyDurationBeforeOvertime1);
			Sql.SetParameterSourceColumn(command,"@dailyDurationBeforeOvertime2",OvertimePayPolicySchema.DailyDurationBeforeOvertime2);
			Sql.SetParameterSourceColumn(command,"@dailyDurationBeforeOvertime3",OvertimePayPolicySchema.DailyDurationBeforeOvertime3);
			Sql.SetParameterSourceColumn(command,"@dailyOvertimePayMultiplier1",OvertimePayPolicySchema.DailyOvertimePayMultiplier1);
			Sql.SetParameterSourceColumn(command,"@dailyOvertimePayMultiplier2",OvertimePayPolicySchema.DailyOvertimePayMultiplier2);
			Sql.SetParameterSourceColumn(command,"@dailyOvertimePayMultiplier3",OvertimePayPolicySchema.DailyOvertimePayMultiplier3);
			Sql.SetParameterSourceColumn(command,"@overtimeResetFrequency",OvertimePayPolicySchema.OvertimeResetFrequency);
			Sql.SetParameterSourceColumn(command,"@referenceOvertimePeriodStartDate",OvertimePayPolicySchema.ReferenceOvertimePeriodStartDate);
			Sql.SetParameterSourceColumn(command,"@periodDurationBeforeOvertime1",OvertimePayPolicySchema.PeriodDurationBeforeOvertime1);
			Sql.SetParameterSourceColumn(command,"@periodDurationBeforeOvertime2",OvertimePayPolicySchema.PeriodDurationBeforeOvertime2);
			Sql.SetParameterSourceColumn(command,"@periodDurationBeforeOvertime3",OvertimePayPolicySchema.PeriodDurationBeforeOvertime3);
			Sql.SetParameterSourceColumn(command,"@periodOvertimePayMultiplier1",OvertimePayPolicySchema.PeriodOvertimePayMultiplier1);
			Sql.SetParameterSourceColumn(command,"@periodOvertimePayMultiplier2",OvertimePayPolicySchema.PeriodOvertimePayMultiplier2);
			Sql.SetParameterSourceColumn(command,"@periodOvertimePayMultiplier3",OvertimePayPolicySchema.PeriodOvertimePayMultiplier3);
			// @id is an output parameter mapped to the ID column, so the adapter writes the new
			// identity into the row.
			Sql.SetParameterSourceColumn(command,"@id",OvertimePayPolicySchema.ID,ParameterDirection.Output);

			// Copies output parameters back into the DataRow after each insert, which is how
			// BulkSave learns the new IDs.
			command.Command.UpdatedRowSource = UpdateRowSource.OutputParameters;

			return command;
		}


		/// <summary>
		/// Builds the DELETE used for Deleted rows, matched by ID.
		/// </summary>
		private CommandWrapper GenerateBatchDeleteCommand(ConnectionWrapper connection)
		{
			string commandText = "DELETE FROM [OvertimePayPolicy] WHERE ID = @id ";
			
			CommandWrapper command = Sql.CreateCommand(commandText,connection);
			// For Deleted rows the parameter takes its value from the row's original ID, the only
			// version a deleted row keeps.
			Sql.SetParameterSourceColumn(command,"@id",OvertimePayPolicySchema.ID);
		
			// A deleted row has nothing to refresh, so no values are copied back.
			command.Command.UpdatedRowSource = UpdateRowSource.None;

			return command;
		}

		#endregion

		#region Batch Methods

		/// <summary>
		/// Builds the in-memory table shared by the bulk-copy and adapter paths: a RowIndex column
		/// followed by the ID and every editable policy column. DateCreated, LastUpdated and
		/// DBRowVersion are not included.
		/// </summary>
		private DataTable CreateBatchDataTable()
		{
			DataTable overtimePayPolicyDataTable = new DataTable();
			
			// Add the columns.
			Sql.AddColumn(overtimePayPolicyDataTable,BaseEntityPersistence.BatchTableSchema.RowIndex);
			// Adding the RowIndex column first lets BulkInsert remove it by name without
			// disturbing the mapped columns.
			Sql.AddColumn(overtimePayPolicyDataTable,OvertimePayPolicySchema.ID);
			Sql.AddColumn(overtimePayPolicyDataTable,OvertimePayPolicySchema.Code);
			Sql.AddColumn(overtimePayPolicyDataTable,OvertimePayPolicySchema.Description);
			Sql.AddColumn(overtimePayPolicyDataTable,OvertimePayPolicySchema.DailyDurationBeforeOvertime1);
			Sql.AddColumn(overtimePayPolicyDataTable,OvertimePayPolicySchema.DailyDurationBeforeOvertime2);
			Sql.AddColumn(overtimePayPolicyDataTable,OvertimePayPolicySchema.DailyDurationBeforeOvertime3);
			Sql.AddColumn(overtimePayPolicyDataTable,OvertimePayPolicySchema.DailyOvertimePayMultiplier1);
			Sql.AddColumn(overtimePayPolicyDataTable,OvertimePayPolicySchema.DailyOvertimePayMultiplier2);
			Sql.AddColumn(overtimePayPolicyDataTable,OvertimePayPolicySchema.DailyOvertimePayMultiplier3);
			Sql.AddColumn(overtimePayPolicyDataTable,OvertimePayPolicySchema.OvertimeResetFrequency);
			Sql.AddColumn(overtimePayPolicyDataTable,OvertimePayPolicySchema.ReferenceOvertimePeriodStartDate);
			Sql.AddColumn(overtimePayPolicyDataTable,OvertimePayPolicySchema.PeriodDurationBeforeOvertime1);
			Sql.AddColumn(overtimePayPolicyDataTable,OvertimePayPolicySchema.PeriodDurationBeforeOvertime2);
			Sql.AddColumn(overtimePayPolicyDataTable,OvertimePayPolicySchema.PeriodDurationBeforeOvertime3);
			Sql.AddColumn(overtimePayPolicyDataTable,OvertimePayPolicySchema.PeriodOvertimePayMultiplier1);
			Sql.AddColumn(overtimePayPolicyDataTable,OvertimePayPolicySchema.PeriodOvertimePayMultiplier2);
			Sql.AddColumn(overtimePayPolicyDataTable,OvertimePayPolicySchema.PeriodOvertimePayMultiplier3);
	

			return overtimePayPolicyDataTable;
		}
		
		/// <summary>
		/// Appends one entity as a row, sets the RowState that tells the adapter which command to
		/// run, and returns the row's index, which is the row count before the add.
		/// </summary>
		private int AddBatchDataTableRow(DataTable batchDataTable, OvertimePayPolicy entity)
		{
			// Create the new row
			int rowIndex = batchDataTable.Rows.Count;
			DataRow row = batchDataTable.NewRow();
			Sql.Write(row,BaseEntityPersistence.BatchTableSchema.RowIndex,rowIndex);
			Sql.Write(row,OvertimePayPolicySchema.ID,entity.ID);
			Sql.Write(row,OvertimePayPolicySchema.Code,entity.Code);
			Sql.Write(row,OvertimePayPolicySchema.Description,entity.Description);
			Sql.Write(row,OvertimePayPolicySchema.DailyDurationBeforeOvertime1,entity.DailyDurationBeforeOvertime1);
			Sql.Write(row,OvertimePayPolicySchema.DailyDurationBeforeOvertime2,entity.DailyDurationBeforeOvertime2);
			Sql.Write(row,OvertimePayPolicySchema.DailyDurationBeforeOvertime3,entity.DailyDurationBeforeOvertime3);
			Sql.Write(row,OvertimePayPolicySchema.DailyOvertimePayMultiplier1,entity.DailyOvertimePayMultiplier1);
			Sql.Write(row,OvertimePayPolicySchema.DailyOvertimePayMultiplier2,entity.DailyOvertimePayMultiplier2);
			Sql.Write(row,OvertimePayPolicySchema.DailyOvertimePayMultiplier3,entity.DailyOvertimePayMultiplier3);
			Sql.Write(row,OvertimePayPolicySchema.OvertimeResetFrequency,entity.OvertimeResetFrequency);
			Sql.Write(row,OvertimePayPolicySchema.ReferenceOvertimePeriodStartDate,entity.ReferenceOvertimePeriodStartDate);
			Sql.Write(row,OvertimePayPolicySchema.PeriodDurationBeforeOvertime1,entity.PeriodDurationBeforeOvertime1);
			Sql.Write(row,OvertimePayPolicySchema.PeriodDurationBeforeOvertime2,entity.PeriodDurationBeforeOvertime2);
			Sql.Write(row,OvertimePayPolicySchema.PeriodDurationBeforeOvertime3,entity.PeriodDurationBeforeOvertime3);
			Sql.Write(row,OvertimePayPolicySchema.PeriodOvertimePayMultiplier1,entity.PeriodOvertimePayMultiplier1);
			Sql.Write(row,OvertimePayPolicySchema.PeriodOvertimePayMultiplier2,entity.PeriodOvertimePayMultiplier2);
			Sql.Write(row,OvertimePayPolicySchema.PeriodOvertimePayMultiplier3,entity.PeriodOvertimePayMultiplier3);
		
			// The row must be in the table before AcceptChanges and the state changes that follow.
			batchDataTable.Rows.Add(row);
			
			// This must be called, so that the HasErrors properties works correctly.
			row.AcceptChanges();

			// This must called after AcceptChanges, so that the RowState is set to modified instead of unchanged.
			if (entity.MarkedForDeletion)
				row.Delete();
			else if (entity.ID == 0)
				row.SetAdded();
			else 
				row.SetModified();

			// Row indexes start at 0 and go up by one for each row added to this table.
			return rowIndex; // Return the rowIndex so that a mapping can be created between the row and the updated object after the database call.
		}
		#endregion
	}
}
