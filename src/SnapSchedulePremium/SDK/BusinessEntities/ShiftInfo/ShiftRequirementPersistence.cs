/*
 * Loads, caches and saves ShiftRequirement rows in the [ShiftRequirement] table through the Sql
 * and ConnectionWrapper helpers. Reads run a SELECT and turn each DataRow into an entity,
 * resolving the Position, Skill and AssignmentReason references through DefinitionPersistence and
 * giving Shift only its ID. Saves take one of two routes: a list of 50 or more new entities is
 * copied with SqlBulkCopy, and new IDs are inferred from the table's maximum ID. Any other list
 * becomes a DataTable whose row states pick the INSERT, UPDATE or DELETE command for a data
 * adapter. Both routes write IDs back, clear IsDirty and record activity-log entries.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedulePremium.SDK;
using TORSATRA.SnapSchedulePremium.SDK.Schema;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo
{
	/// <summary>
	/// The persistence class for the ShiftRequirement class.
	/// </summary>
	/// <remarks>
	/// NOTICE: Modifications to this file except for comments should not be made.
	/// </remarks>
	internal class ShiftRequirementPersistence : BaseEntityPersistence
	{
		/// <summary>
		/// Cached copy of every row keyed by ID, filled by GetDictionary and reused until the base
		/// class says a refresh is due; it is only consulted when UseDictionary is true.
		/// </summary>
		private Dictionary<int, ShiftRequirement> dictionary;

		
		public ShiftRequirementPersistence()
		{
		}

		/// <summary>
		/// To circumvent the operation of the singleton pattern return true from this property.
		/// In a multithreaded environment this will provide each thread with its own instance of
		/// The singleton, thus providing for safe access to the dictionary while the client
		/// caches values from the dictionary.  In a single threaded environment no observable
		/// affect will happen.
		/// </summary>
		/// <remarks>
		/// NOTICE: Modifications to this property should not be made.
		/// </remarks>
		private bool UseDictionary
		{
			get
			{
				// Returning false sends Read, ReadAll and BulkSave down their direct-query
				// branches, so the cached dictionary and GetDictionary are bypassed.
				return false; // this property should not be changed
			}
		}

		
		/// <summary>
		/// ThreadStatic gives every thread its own field, so each thread lazily builds and keeps a
		/// separate instance (and a separate dictionary cache).
		/// </summary>
		[ThreadStatic]
		private static ShiftRequirementPersistence instance;
		
		static ShiftRequirementPersistence()
		{
		}

		public static ShiftRequirementPersistence Instance
		{
			get
			{
				// First access on a thread creates that thread's instance; later accesses on the
				// same thread return it.
				if (instance == null)
				{
					instance = new ShiftRequirementPersistence();
				}
				return instance;
			}
		}

		public static void KillInstance()
		{
			// Clears only the calling thread's instance; the next Instance access on this thread
			// builds a fresh one with an empty cache.
			if (instance != null)
			{
				instance = null;
			}
		}
				
		private Dictionary<int, ShiftRequirement> GetDictionary(ConnectionWrapper connection)
		{
			if (!UseDictionary)
			{
				// Guard: reaching the cache while UseDictionary is false is reported through
				// ArgumentValidation.Fail.
				ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
			}

			// The table is re-read when the base class reports a refresh is due for the
			// LastUpdated column, or on first use when nothing has been cached yet.
			if (CheckIfDictionaryNeedsRefreshing(Schema.ShiftRequirement.LastUpdated) || dictionary == null)
			{
				dictionary = ReadDictionary(connection);
			}
			return dictionary;
		}
		
		private Dictionary<int, ShiftRequirement> ReadDictionary(ConnectionWrapper connection)
		{
			// Passing id 0 and an empty field name makes the query below take no WHERE clause, so
			// every row is read.
			return ReadDictionary(connection, 0, String.Empty, String.Empty);
		}

		private Dictionary<int, ShiftRequirement> ReadDictionary(ConnectionWrapper connection, int id)
		{
			return ReadDictionary(connection, id, String.Empty, String.Empty);
		}
		
		private Dictionary<int, ShiftRequirement> ReadDictionary(ConnectionWrapper connection,
			string parentIDFieldName, List<int> parentIDList)
		{
			string parentIDListString =  String.Empty;
			// Builds a comma-separated list from the IDs, e.g. IDs 3 and 7 become "3, 7" (each
			// formatted by Formatter.FormatInteger); an empty list yields an empty string.
			foreach (int parentID in parentIDList)
			{
				if (parentIDListString.Length > 0)
				{
					parentIDListString += ", ";
				}
				parentIDListString +=  Formatter.FormatInteger(parentID);
			}
			return ReadDictionary(connection, 0, parentIDFieldName, parentIDListString);
		}
		
		private Dictionary<int, ShiftRequirement> ReadDictionary(ConnectionWrapper connection, int id, 
			string parentIDFieldName, string parentIDListString)
		{
			
			string sqlStatement = string.Empty;
			
			sqlStatement += "SELECT * FROM [ShiftRequirement] ";
			// A non-zero id takes precedence over the parent filter; with id 0 and an empty field
			// name the SELECT has no WHERE clause at all.
			if (id != 0)
			{
				sqlStatement += "WHERE [ShiftRequirement].ID = @id ";
			}
			else if (parentIDFieldName.Length > 0)
			{
				// Field name and list text are placed into the SQL as they are, so
				// parentIDListString must be the comma-joined integers that the overload above
				// produces.
				sqlStatement += string.Format("WHERE [ShiftRequirement].{0} IN ({1}) ", parentIDFieldName, parentIDListString);
			}

			CommandWrapper command = Sql.CreateCommand(sqlStatement, connection);
			
			// The @id parameter is only added when the WHERE clause that references it was
			// appended.
			if (id != 0)
			{
				command.AddParameter("@id", SqlDbType.Int).Value = id;
			}
			
			DataSet dataSet = Sql.ExecuteDataSet(command);
			Dictionary<int, ShiftRequirement> dictionary = new Dictionary<int, ShiftRequirement>();
			// Only the first table of the result set is used; a null table leaves the dictionary
			// empty.
			PopulateDictionary(dictionary, connection, Sql.GetTable(dataSet, 0));
			return dictionary;
		}
		
		internal void PopulateDictionary(Dictionary<int, ShiftRequirement> dictionary, 
			ConnectionWrapper connection, DataTable table)
		{
			if (table != null)
			{
				foreach (DataRow row in table.Rows)
				{
					ShiftRequirement entity = new ShiftRequirement();
					entity.ID = Sql.ReadInt(row, Schema.ShiftRequirement.ID);
					// Shift is created from its ID alone, while the three definition references
					// are read in full through DefinitionPersistence.
					entity.Shift = new Shift(Sql.ReadInt(row, Schema.ShiftRequirement.ShiftID));
					entity.Position = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.ShiftRequirement.Position_DefID));
					entity.Skill = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.ShiftRequirement.Skill_DefID));
					entity.AssignmentReason = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.ShiftRequirement.AssignmentReason_DefID));
					entity.Date = Sql.ReadDateTime(row, Schema.ShiftRequirement.Date);
					entity.RequiredCount = Sql.ReadDouble(row, Schema.ShiftRequirement.RequiredCount);
					entity.Notes = Sql.ReadString(row, Schema.ShiftRequirement.Notes);
					entity.DateCreated = Sql.ReadDateTime(row, Schema.ShiftRequirement.DateCreated);
					entity.LastUpdated = Sql.ReadDateTime(row, Schema.ShiftRequirement.LastUpdated);
					entity.DBRowVersion = Sql.ReadBinary(row, Schema.ShiftRequirement.DBRowVersion);
					entity.IsDirty = false;
					// If the result holds the same ID twice, the first row wins and later ones are
					// ignored.
					if (!dictionary.ContainsKey(entity.ID))
					{
						dictionary.Add(entity.ID, entity);
					}
				}
			}
		}
		
		/// <summary>
		/// Returns the desired ShiftRequirement entity.
		/// </summary>
		/// <param name="connection"></param>
		/// <param name="id"></param>
		/// <returns></returns>
		/// <remarks>
		/// Since ShiftRequirement is a by-value parent of all it's children, 
		/// the relations are expected to be initialized all at once.  If you wish to verify
		/// that all the relations for the parent or any of its children are initialized then
		/// call the ShiftRequirement.AllRelationsInitialized method.
		/// </remarks>
		internal ShiftRequirement Read(ConnectionWrapper connection, int id)
		{
			// An id of 0, or an id with no matching row, returns this new blank entity rather than
			// null.
			ShiftRequirement entity = new ShiftRequirement();
			if (id != 0)
			{
				if (UseDictionary)
				{
					Dictionary<int, ShiftRequirement> dictionary = this.GetDictionary(connection);
					if (dictionary.ContainsKey(id))
					{
						// Cached entities are cloned so callers cannot alter the cache, and their
						// definition references are re-read so they reflect current definitions.
						entity = dictionary[id].Clone();
						entity.Position = DefinitionPersistence.Instance.Read(connection, entity.Position.ID);
						entity.Skill = DefinitionPersistence.Instance.Read(connection, entity.Skill.ID);
						entity.AssignmentReason = DefinitionPersistence.Instance.Read(connection, entity.AssignmentReason.ID);
						entity.IsDirty = false;
					}
				}
				else
				{
					// Queries just the one row by ID; the returned entity is the freshly built
					// instance, not a copy.
					Dictionary<int, ShiftRequirement> dictionary = this.ReadDictionary(connection, id);
					if (dictionary.ContainsKey(id))
					{
						entity = dictionary[id];
					}
				}
			}
			return entity;
		}
		
		/// <summary>
		/// Returns all of the ShiftRequirement entities.
		/// </summary>
		/// <param name="connection"></param>
		/// <returns></returns>
		/// <remarks>
		/// Since each entity is a by-value parent of all it's children, 
		/// the relations are expected to be initialized all at once.  If you wish to verify
		/// that all the relations for the parent or any of its children are initialized then
		/// call the ShiftRequirement.AllRelationsInitialized method.
		/// </remarks>
		internal List<ShiftRequirement> ReadAll(ConnectionWrapper connection)
		{
			List<ShiftRequirement> entities = new List<ShiftRequirement>();
			if (UseDictionary)
			{
				Dictionary<int, ShiftRequirement> dictionary = this.GetDictionary(connection);
				foreach (ShiftRequirement entity in dictionary.Values)
				{
					ShiftRequirement clone = entity.Clone();
					clone.Position = DefinitionPersistence.Instance.Read(connection, clone.Position.ID);
					clone.Skill = DefinitionPersistence.Instance.Read(connection, clone.Skill.ID);
					clone.AssignmentReason = DefinitionPersistence.Instance.Read(connection, clone.AssignmentReason.ID);
					clone.IsDirty = false;
					entities.Add(clone);
				}
				
			}
			else
			{
				// Reads every row of the table with no filter; an empty table gives an empty list.
				Dictionary<int, ShiftRequirement> dictionary = this.ReadDictionary(connection);
				if (dictionary.Count > 0)
				{
					entities.AddRange(dictionary.Values);
				}
			}
			return entities;
		}

		internal void Populate(ShiftRequirement entity, ConnectionWrapper connection, DataRow row)
		{
			// Only the row is checked; the caller supplies an existing entity to fill.
			ArgumentValidation.CheckNull(row, "row");
			
			entity.ID = Sql.ReadInt(row, Schema.ShiftRequirement.ID);
			entity.Shift = new Shift(Sql.ReadInt(row, Schema.ShiftRequirement.ShiftID));
			entity.Position = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.ShiftRequirement.Position_DefID));
			entity.Skill = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.ShiftRequirement.Skill_DefID));
			entity.AssignmentReason = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.ShiftRequirement.AssignmentReason_DefID));
			entity.Date = Sql.ReadDateTime(row, Schema.ShiftRequirement.Date);
			entity.RequiredCount = Sql.ReadDouble(row, Schema.ShiftRequirement.RequiredCount);
			entity.Notes = Sql.ReadString(row, Schema.ShiftRequirement.Notes);
			entity.DateCreated = Sql.ReadDateTime(row, Schema.ShiftRequirement.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(row, Schema.ShiftRequirement.LastUpdated);
			entity.DBRowVersion = Sql.ReadBinary(row, Schema.ShiftRequirement.DBRowVersion);
			entity.IsDirty = false;
		}
		
		/// <summary>
		/// Same as Populate but leaves Shift, Position, Skill and AssignmentReason untouched, so no
		/// DefinitionPersistence reads happen.
		/// </summary>
		internal void PopulateNoChildren(ShiftRequirement entity, DataRow row)
		{
			ArgumentValidation.CheckNull(row, "row");
			
			entity.ID = Sql.ReadInt(row, Schema.ShiftRequirement.ID);
			entity.Date = Sql.ReadDateTime(row, Schema.ShiftRequirement.Date);
			entity.RequiredCount = Sql.ReadDouble(row, Schema.ShiftRequirement.RequiredCount);
			entity.Notes = Sql.ReadString(row, Schema.ShiftRequirement.Notes);
			entity.DateCreated = Sql.ReadDateTime(row, Schema.ShiftRequirement.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(row, Schema.ShiftRequirement.LastUpdated);
			entity.DBRowVersion = Sql.ReadBinary(row, Schema.ShiftRequirement.DBRowVersion);
			entity.IsDirty = false;
		}
		
		internal bool Save(ConnectionWrapper connection, ShiftRequirement entity)
		{
			// Wraps one entity in a list; with a count of 1 it never qualifies for bulk insert and
			// always goes through the adapter batch.
			List<ShiftRequirement> entities = new List<ShiftRequirement>();
			entities.Add(entity);
			return this.BulkSave(connection, entities);
		}
		
		internal bool BulkSave(ConnectionWrapper connection, List<ShiftRequirement> entities)
		{
			bool success = true;
			if (success)
			{
				// Large all-new lists use SqlBulkCopy; everything else, including mixed inserts,
				// updates and deletes, uses the adapter batch below.
				if (this.IsBulkInsertable(entities))
				{
					success &= this.BulkInsert(connection, entities);
				}
				else
				{
					Dictionary<int, ShiftRequirement> updatedDictionary = new Dictionary<int, ShiftRequirement>();
					List<int> deletedList = new List<int>();
					
					DataTable batch = this.CreateBatchDataTable();
					
					foreach (ShiftRequirement entity in entities)
					{
						// Selects new entities not marked for deletion (insert), existing ones
						// marked for deletion (delete) and existing dirty ones (update);
						// new-but-deleted and clean existing entities are skipped.
						if ((entity.ID == 0 && !entity.MarkedForDeletion) || (entity.ID != 0 && entity.MarkedForDeletion)
							|| (entity.ID != 0 && !entity.MarkedForDeletion && entity.IsDirty))
						{
							// deletedList keeps an ID from being deleted twice when the same ID
							// appears more than once in the list.
							if (!deletedList.Contains(entity.ID))
							{
								int index = this.AddBatchDataTableRow(batch, entity);
								// Maps the batch row index back to its entity so results read from
								// the table can be copied into the right object.
								updatedDictionary.Add(index, entity);
								// don't add them more than once
								if (entity.MarkedForDeletion)
								{
									deletedList.Add(entity.ID);
								}
							}
						}
					}
					
					if (updatedDictionary.Count > 0)
					{
						// The adapter chooses the insert, update or delete command per row from
						// the row state set in AddBatchDataTableRow.
						AdapterWrapper adapter = Sql.CreateAdapter(batch);
						adapter.SetInsertCommand(GenerateBatchInsertCommand(connection));
						adapter.SetUpdateCommand(GenerateBatchUpdateCommand(connection));
						adapter.SetDeleteCommand(GenerateBatchDeleteCommand(connection));
						
						success &= Sql.ExecuteAdapter(adapter);
						
						if (success)
						{
							if (RecordActivity)
							{
								StartActivityLog();
							}
							
							foreach (DataRow row in batch.Rows)
							{
								// Rows processed without error have their ID read back; for
								// inserts this is the identity value returned through the @id
								// output parameter.
								if (!row.HasErrors)
								{
									int rowIndex = Sql.ReadInt(row, BatchTableSchema.RowIndex);
									if (updatedDictionary.ContainsKey(rowIndex))
									{
										if (RecordActivity)
										{
											// Logged before the ID is overwritten so the entry
											// records both the entity's old ID (0 for inserts) and
											// the ID now in the row.
											this.AddActivityLogEntry(updatedDictionary[rowIndex], "ShiftRequirement", updatedDictionary[rowIndex].ID, Sql.ReadInt(row, Schema.ShiftRequirement.ID));
										}
										updatedDictionary[rowIndex].ID = Sql.ReadInt(row, Schema.ShiftRequirement.ID); // assign the new database generated ID back into the entity.
										updatedDictionary[rowIndex].IsDirty = false;
									}
									else
									{
										// Every batch row was registered in updatedDictionary when
										// it was added, so a missing row index is reported as a
										// failure.
										ArgumentValidation.Fail("The dictionary [updateDictionary] does not contain a key for rowIndex [{0}].", 
											rowIndex);
									}
								}
								else if (row.RowState == DataRowState.Deleted)
								{
									// Remove any deletions that succeeded so that foreign keys
									// that returned an error are recorded as "UpdatedDatabase"
									// correctly later.
									int deletedID = Sql.ReadInt(row, Schema.ShiftRequirement.ID, DataRowVersion.Original);
									if (deletedList.Contains(deletedID))
									{
										deletedList.Remove(deletedID);
									}
								}
							}
							
							if (RecordActivity)
							{
								foreach (ShiftRequirement entity in entities)
								{
									if (entity.MarkedForDeletion)
									{
										// Deleted entities keep their ID, so their log entries
										// record the same value as both old and new ID.
										this.AddActivityLogEntry(entity, "ShiftRequirement", entity.ID, entity.ID);
									}
								}
								
								success &= this.SaveActivityLog(connection);
							}
							
							// Establish the UpdatedDatabase properties of all deleted records in the deleted list
							success &= this.CreateDeletedDatabaseUpdatedLogRecords(connection, "ShiftRequirement", deletedList);
							
							if (UseDictionary)
							{
								ResetDictionaryLastRefreshed();
							}
						}
					}
				}
			}
			return success;
		}
		
		/// <summary>
		/// When performing a large insert of in excess of 50 rows the BulkInsert technique
		/// may be used in which case this method will be invoked.
		/// </summary>
		/// <param name="connection"></param>
		/// <param name="entities"></param>
		/// <returns></returns>
		private bool BulkInsert(ConnectionWrapper connection, List<ShiftRequirement> entities)
		{
			bool success = true;
			// The current maximum ID is taken before the copy so the IDs the database assigns can
			// be worked out afterwards.
			int maxIDBefore = this.GetMaxID(connection, "ShiftRequirement");
			if (success)
			{
				DataTable batch = this.CreateBatchDataTable();

				foreach (ShiftRequirement entity in entities)
				{
					// Each row is written as Added with ID 0; the returned row index is not needed
					// on this path.
					this.AddBatchDataTableRow(batch, entity);
				}

				// The bookkeeping RowIndex column is dropped; only the columns mapped below reach
				// the table.
				batch.Columns.Remove("RowIndex");

				// The transaction from TransactionWrapper.GetTransaction is passed to SqlBulkCopy
				// as its external transaction; Default options do not keep source identity values,
				// so the database generates the IDs.
				using (SqlBulkCopy sqlBulkCopy = new SqlBulkCopy(connection.Connection,
					SqlBulkCopyOptions.Default, TransactionWrapper.GetTransaction()))
				{
					// Allows up to 180 seconds for the copy before it times out.
					sqlBulkCopy.BulkCopyTimeout = 180;
					sqlBulkCopy.DestinationTableName = "ShiftRequirement";
					sqlBulkCopy.ColumnMappings.Add(Schema.ShiftRequirement.ID.Name, Schema.ShiftRequirement.ID.Name);
					sqlBulkCopy.ColumnMappings.Add(Schema.ShiftRequirement.ShiftID.Name, Schema.ShiftRequirement.ShiftID.Name);
					sqlBulkCopy.ColumnMappings.Add(Schema.ShiftRequirement.Position_DefID.Name, Schema.ShiftRequirement.Position_DefID.Name);
					sqlBulkCopy.ColumnMappings.Add(Schema.ShiftRequirement.Skill_DefID.Name, Schema.ShiftRequirement.Skill_DefID.Name);
					sqlBulkCopy.ColumnMappings.Add(Schema.ShiftRequirement.AssignmentReason_DefID.Name, Schema.ShiftRequirement.AssignmentReason_DefID.Name);
					sqlBulkCopy.ColumnMappings.Add(Schema.ShiftRequirement.Date.Name, Schema.ShiftRequirement.Date.Name);
					sqlBulkCopy.ColumnMappings.Add(Schema.ShiftRequirement.RequiredCount.Name, Schema.ShiftRequirement.RequiredCount.Name);
					sqlBulkCopy.ColumnMappings.Add(Schema.ShiftRequirement.Notes.Name, Schema.ShiftRequirement.Notes.Name);
					sqlBulkCopy.WriteToServer(batch);
					sqlBulkCopy.Close();
				}

				{
					int maxIDAfter = this.GetMaxID(connection, "ShiftRequirement");
					// The copy counts as successful only if the maximum ID grew by exactly the
					// number of entities, e.g. max 100 before and 60 entities requires max 160
					// after.
					success = maxIDAfter == (maxIDBefore + entities.Count);
				}
			}
			// Transcribe values assigned by the database back into the entities

			if (success)
			{
				if (RecordActivity)
				{
					StartActivityLog();
				}


				{
					int currentID;
					for (int index = 0; index < entities.Count; index++)
					{
						// IDs are assumed to be handed out consecutively in list order: with max
						// 100 before, entity 0 gets 101, entity 1 gets 102, and so on.
						currentID = maxIDBefore + index + 1;
						if (RecordActivity)
						{
							// Logged before the entity's ID changes, so the entry pairs the old ID
							// 0 with the assigned ID.
							this.AddActivityLogEntry(entities[index], "ShiftRequirement", entities[index].ID, currentID);
						}
						entities[index].ID = currentID;
						entities[index].IsDirty = false;
					}
				}

				if (RecordActivity)
				{
					success &= this.SaveActivityLog(connection);
				}
			}

			if (UseDictionary)
			{
				ResetDictionaryLastRefreshed();
			}

			return success;
		}
		
		/// <summary>
		/// An entity list is only bulk insertable who:
		/// 1) There are more than 50 entities to save.
		/// 2) Every entity is new, i.e. every entity has an ID equal to 0.
		/// 3) None of the entities is marked for deletion.
		/// </summary>
		/// <param name="entities"></param>
		/// <returns></returns>
		private bool IsBulkInsertable(List<ShiftRequirement> entities)
		{
			// Lists of fewer than 50 entities are never bulk inserted; exactly 50 new entities do
			// qualify.
			if (entities.Count < 50) // bulk insert offers no benefit in less than say 50.
			{
				return false;
			}
			foreach (ShiftRequirement entity in entities)
			{
				// One existing or deleted entity disqualifies the whole list, sending it to the
				// adapter batch.
				if (entity.ID != 0 || entity.MarkedForDeletion)
				{
					return false;
				}
			}
			return true;
		}

		private bool RecordActivity
		{
			get
			{
				// Always true, so every successful save writes activity-log entries.
				return true;
			}
		}
		
		#region Sql Generation
		#region UPDATE
		private CommandWrapper GenerateBatchUpdateCommand(ConnectionWrapper connection)
		{
			// LastUpdated is set from the server clock with getdate(); DateCreated is not touched
			// by updates.
			string sql = 
@"UPDATE [ShiftRequirement] SET
    ShiftID = @shiftID,
    Position_DefID = @position_DefID,
    Skill_DefID = @skill_DefID,
    AssignmentReason_DefID = @assignmentReason_DefID,
    Date = @date,
    RequiredCount = @requiredCount,
    Notes = @notes,
    LastUpdated = getdate()
WHERE ID = @id";

			CommandWrapper command = Sql.CreateCommand(sql, connection);
			Sql.SetParameterSourceColumn(command, "@shiftID", Schema.ShiftRequirement.ShiftID);
			Sql.SetParameterSourceColumn(command, "@position_DefID", Schema.ShiftRequirement.Position_DefID);
			Sql.SetParameterSourceColumn(command, "@skill_DefID", Schema.ShiftRequirement.Skill_DefID);
			Sql.SetParameterSourceColumn(command, "@assignmentReason_DefID", Schema.ShiftRequirement.AssignmentReason_DefID);
			Sql.SetParameterSourceColumn(command, "@date", Schema.ShiftRequirement.Date);
			Sql.SetParameterSourceColumn(command, "@requiredCount", Schema.ShiftRequirement.RequiredCount);
			Sql.SetParameterSourceColumn(command, "@notes", Schema.ShiftRequirement.Notes);
			Sql.SetParameterSourceColumn(command, "@id", Schema.ShiftRequirement.ID);
			// No values are copied back into the batch row after an update; the row keeps the
			// values it was given.
			command.Command.UpdatedRowSource = UpdateRowSource.None;

			return command;
		}
		#endregion
		#region INSERT
		private CommandWrapper GenerateBatchInsertCommand(ConnectionWrapper connection)
		{
			// SCOPE_IDENTITY returns the identity generated by this INSERT, and both timestamps
			// come from the server clock.
			string sql = 
@"INSERT INTO [ShiftRequirement] (
    ShiftID,
    Position_DefID,
    Skill_DefID,
    AssignmentReason_DefID,
    Date,
    RequiredCount,
    Notes,
    LastUpdated,
    DateCreated) 
 VALUES
	(@shiftID,
    @position_DefID,
    @skill_DefID,
    @assignmentReason_DefID,
    @date,
    @requiredCount,
    @notes,
    getdate(),
    getdate())
SET @id = SCOPE_IDENTITY() ";   

			CommandWrapper command = Sql.CreateCommand(sql, connection);
			Sql.SetParameterSourceColumn(command, "@shiftID", Schema.ShiftRequirement.ShiftID);
			Sql.SetParameterSourceColumn(command, "@position_DefID", Schema.ShiftRequirement.Position_DefID);
			Sql.SetParameterSourceColumn(command, "@skill_DefID", Schema.ShiftRequirement.Skill_DefID);
			Sql.SetParameterSourceColumn(command, "@assignmentReason_DefID", Schema.ShiftRequirement.AssignmentReason_DefID);
			Sql.SetParameterSourceColumn(command, "@date", Schema.ShiftRequirement.Date);
			Sql.SetParameterSourceColumn(command, "@requiredCount", Schema.ShiftRequirement.RequiredCount);
			Sql.SetParameterSourceColumn(command, "@notes", Schema.ShiftRequirement.Notes);
			// @id is an output parameter here, so the new identity is written into the row's ID
			// column once the insert runs.
			Sql.SetParameterSourceColumn(command, "@id", Schema.ShiftRequirement.ID, ParameterDirection.Output);
			// OutputParameters tells the adapter to copy @id back into the DataRow, which BulkSave
			// then reads into the entity.
			command.Command.UpdatedRowSource = UpdateRowSource.OutputParameters;

			return command;
		}
		#endregion
		#region DELETE
		private CommandWrapper GenerateBatchDeleteCommand(ConnectionWrapper connection)
		{
			string sql = 
@"DELETE FROM [ShiftRequirement] WHERE ID = @id ";
			CommandWrapper command = Sql.CreateCommand(sql, connection);
			Sql.SetParameterSourceColumn(command, "@id", Schema.ShiftRequirement.ID);
			// The delete takes its @id from the row's ID column; AddBatchDataTableRow keeps that
			// value by deleting an already accepted row.
			command.Command.UpdatedRowSource = UpdateRowSource.None;
			return command;
		}
		#endregion
		#region batch method support
		
		private DataTable CreateBatchDataTable()
		{
			DataTable batchDataTable = new DataTable();
			// RowIndex comes first and is bookkeeping only; the remaining columns mirror the
			// table's writable columns plus ID.
			Sql.AddColumn(batchDataTable, BatchTableSchema.RowIndex);
			
			Sql.AddColumn(batchDataTable, Schema.ShiftRequirement.ID);
			Sql.AddColumn(batchDataTable, Schema.ShiftRequirement.ShiftID);
			Sql.AddColumn(batchDataTable, Schema.ShiftRequirement.Position_DefID);
			Sql.AddColumn(batchDataTable, Schema.ShiftRequirement.Skill_DefID);
			Sql.AddColumn(batchDataTable, Schema.ShiftRequirement.AssignmentReason_DefID);
			Sql.AddColumn(batchDataTable, Schema.ShiftRequirement.Date);
			Sql.AddColumn(batchDataTable, Schema.ShiftRequirement.RequiredCount);
			Sql.AddColumn(batchDataTable, Schema.ShiftRequirement.Notes);
			return batchDataTable;
		}
		
		private int AddBatchDataTableRow(DataTable batchDataTable, ShiftRequirement entity)
		{
			// The index is the row count before adding, so rows are numbered 0, 1, 2 in the order
			// they are added.
			int index = batchDataTable.Rows.Count;
			DataRow row = batchDataTable.NewRow();
			Sql.Write(row, BatchTableSchema.RowIndex, index);
			
			Sql.Write(row, Schema.ShiftRequirement.ID, entity.ID);
			Sql.Write(row, Schema.ShiftRequirement.ShiftID, entity.Shift.ID);
			Sql.Write(row, Schema.ShiftRequirement.Position_DefID, entity.Position.ID);
			Sql.Write(row, Schema.ShiftRequirement.Skill_DefID, entity.Skill.ID);
			Sql.Write(row, Schema.ShiftRequirement.AssignmentReason_DefID, entity.AssignmentReason.ID);
			Sql.Write(row, Schema.ShiftRequirement.Date, entity.Date);
			Sql.Write(row, Schema.ShiftRequirement.RequiredCount, entity.RequiredCount);
			Sql.Write(row, Schema.ShiftRequirement.Notes, entity.Notes);
			batchDataTable.Rows.Add(row);
			// Accepting changes makes the row Unchanged, which SetAdded and SetModified require;
			// it also makes Delete keep the row as Deleted with its original ID instead of
			// discarding a just-added row.
			row.AcceptChanges();
			// Deletion takes precedence over the ID test; otherwise ID 0 means insert and any
			// other ID means update.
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
			
			return index;
		}
		#endregion
		#endregion
	}
}
