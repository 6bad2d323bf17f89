/*
 * Loads OpenShiftAssignment rows into entities and writes entity changes back to the same table,
 * using one instance per thread reached through Instance. Reads build a SELECT, fill a DataSet and
 * map each row to an entity, asking DefinitionPersistence for the position, skill and
 * assignment-reason definitions. Saves go through BulkSave: a list of at least 50 new entities is
 * written with SqlBulkCopy, and any other list is staged as Added, Modified or Deleted rows in a
 * batch DataTable that an adapter runs against generated INSERT, UPDATE and DELETE commands. After
 * a successful write, new IDs are copied back onto the entities, dirty flags are cleared, and
 * activity and delete logs are written. The cache dictionary is consulted only when UseDictionary
 * returns true; otherwise each read goes to the database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo
{
	/// <summary>This class implements the <c>Persistence</c> class pattern for the <c>Entity</c> <see cref="OpenShiftAssignment">OpenShiftAssignment</see>.</summary>
	/// <history>[TORSATRA] Wednesday, March 17, 2010 Created.</history>
	internal class OpenShiftAssignmentPersistence : BaseEntityPersistence
	{
		// INSTANCE VARIABLES ///////////////////////////////////////////////////////////////////////////////////////////

		/// <summary>This dictionary stores instances of the <see cref="OpenShiftAssignment">OpenShiftAssignment</see> entity.</summary>
		private Dictionary<int, OpenShiftAssignment> dictionary;

		// STATIC VARIABLES /////////////////////////////////////////////////////////////////////////////////////////////
		
		/// <summary>Thread safe singleton instance of the <see cref="OpenShiftAssignmentPersistence">OpenShiftAssignmentPersistence</see> class.</summary>
		[ThreadStatic]
		private static OpenShiftAssignmentPersistence instance;

		// STATIC PROPERTIES ////////////////////////////////////////////////////////////////////////////////////////////

		/// <summary>Thread safe singleton instance of the <see cref="OpenShiftAssignmentPersistence">OpenShiftAssignmentPersistence</see> class.</summary>
		public static OpenShiftAssignmentPersistence Instance
		{
			// The backing field is ThreadStatic, so each thread lazily creates and keeps its own
			// instance, and an instance and its cache dictionary are never shared across threads.
			get
			{
				if (instance == null)
				{
					instance = new OpenShiftAssignmentPersistence();
				}

				return instance;
			}
		}
		
		// STATIC METHODS ///////////////////////////////////////////////////////////////////////////////////////////////
		
		/// <summary>Kills the singleton instance of the <see cref="OpenShiftAssignmentPersistence">OpenShiftAssignmentPersistence</see> class.</summary>
		/// <history>
		///	2008/07/03	Created.
		/// </history>
		public static void KillInstance()
		{
			// Clears only the calling thread's instance. The next Instance access on that thread
			// builds a new one with an empty cache field.
			if (instance != null)
			{
				instance = null;
			}
		}
		
		// INSTANCE PROPERTIES //////////////////////////////////////////////////////////////////////////////////////////

		/// <summary>This flag indicates whether Dictionaries will be used to cache data for this class.</summary>
		/// <history>[TORSATRA] Friday, May 29, 2009 Created.</history>
		private bool UseDictionary
		{
			// Returning false sends Read and ReadAll straight to ReadDictionary. It also skips the
			// cache reset in both save paths.
			get { return false; }
		}

		// INSTANCE METHODS /////////////////////////////////////////////////////////////////////////////////////////////
		
		/// <summary>Gets a reference to the current <see cref="Dictionary{int,OpenShiftAssignment}">Dictionary</see>.</summary>
		/// <history>[TORSATRA] Wednesday, November 10, 2010 Created.</history>
		private Dictionary<int, OpenShiftAssignment> GetDictionary(ConnectionWrapper connection)
		{
			// Calling this while caching is off is reported through ArgumentValidation.Fail.
			if (!this.UseDictionary)
			{
				ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
			}

			/*2010-11-10|TORSATRA|Check to see whether the dictionary needs to be refreshed.*/

			if (this.CheckIfDictionaryNeedsRefreshing(Schema.OpenShiftAssignment.LastUpdated) || this.dictionary == null)
			{
				// The cache is rebuilt from a full table read when it has never been loaded or
				// when CheckIfDictionaryNeedsRefreshing, given the LastUpdated column, reports it
				// as stale.
				this.dictionary = this.ReadDictionary(connection);
			}
			
			return this.dictionary;
		}


		/// <summary>Reads all instances of the <see cref="OpenShiftAssignment">OpenShiftAssignment</see> entity from the database.</summary>
		/// <history>[TORSATRA] Wednesday, November 10, 2010 Created.</history>
		private Dictionary<int, OpenShiftAssignment> ReadDictionary(ConnectionWrapper connection)
		{
			// An id of 0 and an empty parent field leave the SELECT without a WHERE clause, so
			// every row in the table is read.
			return this.ReadDictionary(connection, 0, string.Empty, string.Empty);
		}

		/// <summary>Reads a single instance of the <see cref="OpenShiftAssignment">OpenShiftAssignment</see>.</summary>
		/// <history>[TORSATRA] Tuesday, September 14, 2010 Created.</history>
		private Dictionary<int, OpenShiftAssignment> ReadDictionary(ConnectionWrapper connection, int id)
		{
			// Uses the id filter. An id of 0 would fall through to a whole-table read, which is
			// why Read tests for 0 before calling this.
			return this.ReadDictionary(connection, id, string.Empty, string.Empty);
		}

		/// <summary>Reads a subset of the <see cref="OpenShiftAssignment">OpenShiftAssignment</see> entity from the database.</summary>
		/// <history>[TORSATRA] Wednesday, November 10, 2010 Created.</history>
		private Dictionary<int, OpenShiftAssignment> ReadDictionary(ConnectionWrapper connection, string parentIDFieldName, List<int> parentIDList)
		{
			// Starts empty so the first ID is written without a leading separator.
			string parentIDListString = string.Empty;

			foreach (int parentID in parentIDList)
			{
				if (parentIDListString.Length > 0)
				{
					parentIDListString += ", ";
				}

				// Each ID is formatted and separated by ", ". A list of 3, 7 and 12 yields three
				// formatted values joined by two separators.
				parentIDListString += Formatter.FormatInteger(parentID);
			}

			// Passing id 0 makes the general overload apply the parent filter instead of the id
			// filter.
			return this.ReadDictionary(connection, 0, parentIDFieldName, parentIDListString);
		}
		
		/// <summary>Reads instances of the <see cref="OpenShiftAssignment">OpenShiftAssignment</see> entity from the database.</summary>
		/// <history>[TORSATRA] Wednesday, November 10, 2010 Created.</history>
		private Dictionary<int, OpenShiftAssignment> ReadDictionary(ConnectionWrapper connection, int id, string parentIDFieldName, string parentIDListString)
		{
			//** Build the SQL. **//

			string strSQL = String.Empty;

			strSQL += "SELECT * FROM [OpenShiftAssignment] ";

			// A nonzero id takes precedence. When both an id and a parent field are given, only
			// the id filter is applied.
			if (id != 0)
			{
				strSQL += "WHERE [OpenShiftAssignment].ID = @id ";
			}
			else if (parentIDFieldName.Length > 0)
			{
				// Unlike the id filter, this filter is written into the SQL text itself, so
				// parentIDListString must already hold a comma-separated list of integers.
				strSQL += String.Format("WHERE [OpenShiftAssignment].{0} IN ({1}) ", parentIDFieldName, parentIDListString);
			}

			//** Create a <c>CommandWrapper</c> object. **//

			CommandWrapper command = Sql.CreateCommand(strSQL, connection);

			//** Add the query parameters. **//

			if (id != 0)
			{
				// Binds the @id placeholder added above. The two id != 0 checks must stay in step,
				// or the query would have an unbound or unused parameter.
				command.AddParameter("@id", System.Data.SqlDbType.Int).Value = id;
			}

			//** Execute the <c>DataSet</c>. **//

			DataSet dataSet = Sql.ExecuteDataSet(command);
			// A new dictionary is made for each call, so results are kept apart from the cache
			// field.
			Dictionary<int, OpenShiftAssignment> dict = new Dictionary<int, OpenShiftAssignment>();

			// Only the first table of the DataSet is mapped.
			this.PopulateDictionary(dict, connection, Sql.GetTable(dataSet, 0));

			return dict;
		}
		
		/// <summary>Populates an <see cref="Dictionary{int,OpenShiftAssignment}">Dictionary</see> instance with <see cref="OpenShiftAssignment">OpenShiftAssignment</see> entities.</summary>
		/// <history>[TORSATRA] Wednesday, November 10, 2010 Created.</history>
		internal void PopulateDictionary(Dictionary<int, OpenShiftAssignment> dictionary, ConnectionWrapper connection, DataTable table)
		{
			// A null table leaves the dictionary as it was.
			if (table != null)
			{
				OpenShiftAssignment entity;

				foreach (DataRow row in table.Rows)
				{
					// A fresh entity is created for each row, using the same field mapping as
					// Populate.
					entity = new OpenShiftAssignment();
					entity.ID = Sql.ReadInt(row, Schema.OpenShiftAssignment.ID);
					entity.IsActive = Sql.ReadBoolean(row, Schema.OpenShiftAssignment.IsActive);
					// Shift is built from its ID alone. Position, Skill and AssignmentReason each
					// cost a separate DefinitionPersistence.Read call for every row.
					entity.Shift = new Shift(Sql.ReadInt(row, Schema.OpenShiftAssignment.ShiftID));
					entity.Position = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.OpenShiftAssignment.Position_DefID));
					entity.Skill = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.OpenShiftAssignment.Skill_DefID));
					entity.AssignmentReason = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.OpenShiftAssignment.AssignmentReason_DefID));
					entity.RequiredCount = Sql.ReadDouble(row, Schema.OpenShiftAssignment.RequiredCount);
					entity.Date = Sql.ReadDateTime(row, Schema.OpenShiftAssignment.Date);
					entity.IsOnCall = Sql.ReadBoolean(row, Schema.OpenShiftAssignment.IsOnCall);
					entity.IsShiftAdjusted = Sql.ReadBoolean(row, Schema.OpenShiftAssignment.IsShiftAdjusted);
					entity.AdjustedStartTime = Sql.ReadTime(row, Schema.OpenShiftAssignment.AdjustedStartTime);
					entity.AdjustedDuration = Sql.ReadInt(row, Schema.OpenShiftAssignment.AdjustedDuration);
					entity.AdjustedUnpaidDuration = Sql.ReadInt(row, Schema.OpenShiftAssignment.AdjustedUnpaidDuration);
					entity.Notes = Sql.ReadString(row, Schema.OpenShiftAssignment.Notes);
					entity.DateCreated = Sql.ReadDateTime(row, Schema.OpenShiftAssignment.DateCreated);
					entity.LastUpdated = Sql.ReadDateTime(row, Schema.OpenShiftAssignment.LastUpdated);
					entity.DBRowVersion = Sql.ReadBinary(row, Schema.OpenShiftAssignment.DBRowVersion);
					// Cleared after all fields are set so a freshly read entity counts as
					// unchanged. BulkSave skips existing entities that are not dirty.
					entity.IsDirty = false;

					// If two rows share an ID, the first one read is kept and the later ones are
					// dropped.
					if (!dictionary.ContainsKey(entity.ID))
					{
						dictionary.Add(entity.ID, entity);
					}
				}
			}
		}

		/// <summary>Reads an instance of the <see cref="OpenShiftAssignment">OpenShiftAssignment</see> entity.</summary>
		/// <history>[TORSATRA] Wednesday, November 10, 2010 Created.</history>
		internal OpenShiftAssignment Read(ConnectionWrapper connection, int id)
		{
			// Starts with a new entity, so an id of 0 or an ID not found returns this entity
			// rather than null.
			OpenShiftAssignment entity = new OpenShiftAssignment();
		
			// An id of 0 skips both lookups. This avoids the id-less query, which would read the
			// whole table.
			if (id != 0)
			{
				if (this.UseDictionary)
				{
					Dictionary<int, OpenShiftAssignment> dictionary = this.GetDictionary(connection);

					if (dictionary.ContainsKey(id))
					{
						// The cached entity is cloned, and its three definition references are
						// replaced with fresh DefinitionPersistence reads before it is returned.
						entity = dictionary[id].Clone();
						entity.Position = DefinitionPersistence.Instance.Read(connection, entity.Position.ID);
						entity.Skill = DefinitionPersistence.Instance.Read(connection, entity.Skill.ID);
						entity.AssignmentReason = DefinitionPersistence.Instance.Read(connection, entity.AssignmentReason.ID);
						entity.IsDirty = false;
					}
				}
				else
				{
					// Reads just this one row through the id-filtered query.
					Dictionary<int, OpenShiftAssignment> dictionary = this.ReadDictionary(connection, id);

					if (dictionary.ContainsKey(id))
					{
						entity = dictionary[id];
					}
				}
			}
		
			// Holds either the loaded entity or the new one created at the start.
			return entity;
		}
		
		/// <summary>Returns a <c>List</c> of all instances of the <see cref="OpenShiftAssignment">OpenShiftAssignment</see> entity.</summary>
		/// <history>[TORSATRA] Wednesday, November 10, 2010 Created.</history>
		internal List<OpenShiftAssignment> ReadAll(ConnectionWrapper connection)
		{
			// Starts empty, so a table with no rows gives an empty list rather than null.
			List<OpenShiftAssignment> entities = new List<OpenShiftAssignment>();
			
			if (this.UseDictionary)
			{
				Dictionary<int, OpenShiftAssignment> dictionary = this.GetDictionary(connection);

				foreach (OpenShiftAssignment entity in dictionary.Values)
				{
					// Like Read, each cached entity is cloned, and its definitions are re-read
					// before it is added.
					OpenShiftAssignment clone = entity.Clone();
					clone.Position = DefinitionPersistence.Instance.Read(connection, clone.Position.ID);
					clone.Skill = DefinitionPersistence.Instance.Read(connection, clone.Skill.ID);
					clone.AssignmentReason = DefinitionPersistence.Instance.Read(connection, clone.AssignmentReason.ID);
					clone.IsDirty = false;
					entities.Add(clone);
				}
			}
			else
			{
				// Without caching, every row is read on each call, and the list follows the
				// dictionary's enumeration order.
				Dictionary<int, OpenShiftAssignment> dictionary = this.ReadDictionary(connection);

				entities.AddRange(dictionary.Values);
			}
				
			return entities;
		}

		/// <summary>Populates an <see cref="OpenShiftAssignment">OpenShiftAssignment</see> instance with data from a database row.</summary>
		/// <history>[TORSATRA] Wednesday, November 10, 2010 Created.</history>
		internal void Populate(OpenShiftAssignment entity, ConnectionWrapper connection, DataRow row)
		{
			// Fills an entity supplied by the caller instead of creating one. A null row is
			// rejected before any field is written.
			ArgumentValidation.CheckNull(row, "row");

			entity.ID = Sql.ReadInt(row, Schema.OpenShiftAssignment.ID);
			entity.IsActive = Sql.ReadBoolean(row, Schema.OpenShiftAssignment.IsActive);
			// Only the shift's ID is set from the row. The three definitions are loaded through
			// DefinitionPersistence.
			entity.Shift = new Shift(Sql.ReadInt(row, Schema.OpenShiftAssignment.ShiftID));
			entity.Position = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.OpenShiftAssignment.Position_DefID));
			entity.Skill = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.OpenShiftAssignment.Skill_DefID));
			entity.AssignmentReason = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.OpenShiftAssignment.AssignmentReason_DefID));
			entity.RequiredCount = Sql.ReadDouble(row, Schema.OpenShiftAssignment.RequiredCount);
			entity.Date = Sql.ReadDateTime(row, Schema.OpenShiftAssignment.Date);
			entity.IsOnCall = Sql.ReadBoolean(row, Schema.OpenShiftAssignment.IsOnCall);
			entity.IsShiftAdjusted = Sql.ReadBoolean(row, Schema.OpenShiftAssignment.IsShiftAdjusted);
			entity.AdjustedStartTime = Sql.ReadTime(row, Schema.OpenShiftAssignment.AdjustedStartTime);
			entity.AdjustedDuration = Sql.ReadInt(row, Schema.OpenShiftAssignment.AdjustedDuration);
			entity.AdjustedUnpaidDuration = Sql.ReadInt(row, Schema.OpenShiftAssignment.AdjustedUnpaidDuration);
			entity.Notes = Sql.ReadString(row, Schema.OpenShiftAssignment.Notes);
			entity.DateCreated = Sql.ReadDateTime(row, Schema.OpenShiftAssignment.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(row, Schema.OpenShiftAssignment.LastUpdated);
			entity.DBRowVersion = Sql.ReadBinary(row, Schema.OpenShiftAssignment.DBRowVersion);
			entity.IsDirty = false;
		}

		/// <summary>Populates an <see cref="OpenShiftAssignment">OpenShiftAssignment</see> instance with data from a database row.</summary>
		/// <history>[TORSATRA] Wednesday, November 10, 2010 Created.</history>
		internal void PopulateNoChildren(OpenShiftAssignment entity, DataRow row)
		{
			ArgumentValidation.CheckNull(row, "row");

			// Skips Shift, Position, Skill and AssignmentReason, so those properties keep whatever
			// they already held and no definition reads are made.
			entity.ID = Sql.ReadInt(row, Schema.OpenShiftAssignment.ID);
			entity.IsActive = Sql.ReadBoolean(row, Schema.OpenShiftAssignment.IsActive);
			entity.RequiredCount = Sql.ReadDouble(row, Schema.OpenShiftAssignment.RequiredCount);
			entity.Date = Sql.ReadDateTime(row, Schema.OpenShiftAssignment.Date);
			entity.IsOnCall = Sql.ReadBoolean(row, Schema.OpenShiftAssignment.IsOnCall);
			entity.IsShiftAdjusted = Sql.ReadBoolean(row, Schema.OpenShiftAssignment.IsShiftAdjusted);
			entity.AdjustedStartTime = Sql.ReadTime(row, Schema.OpenShiftAssignment.AdjustedStartTime);
			entity.AdjustedDuration = Sql.ReadInt(row, Schema.OpenShiftAssignment.AdjustedDuration);
			entity.AdjustedUnpaidDuration = Sql.ReadInt(row, Schema.OpenShiftAssignment.AdjustedUnpaidDuration);
			entity.Notes = Sql.ReadString(row, Schema.OpenShiftAssignment.Notes);
			entity.DateCreated = Sql.ReadDateTime(row, Schema.OpenShiftAssignment.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(row, Schema.OpenShiftAssignment.LastUpdated);
			entity.DBRowVersion = Sql.ReadBinary(row, Schema.OpenShiftAssignment.DBRowVersion);
			entity.IsDirty = false;
		}

		/// <summary>Saves changes to an <see cref="OpenShiftAssignment">OpenShiftAssignment</see> entity to the database.</summary>
		/// <history>[TORSATRA] Wednesday, November 10, 2010 Created.</history>
		internal bool Save(ConnectionWrapper connection, OpenShiftAssignment entity)
		{
			// A single entity goes through the same path as a list.
			List<OpenShiftAssignment> entities = new List<OpenShiftAssignment>();

			entities.Add(entity);

			// A one-item list can never reach the 50-entity bulk threshold, so a single save
			// always uses the adapter path.
			return this.BulkSave(connection, entities);
		}
		
		/// <summary>Saves changes to a <c>List</c> of <see cref="OpenShiftAssignment">OpenShiftAssignment</see> entities to the database.</summary>
		/// <history>[TORSATRA] Wednesday, November 10, 2010 Created.</history>
		internal bool BulkSave(ConnectionWrapper connection, List<OpenShiftAssignment> entities)
		{
			bool result = true;
			
			/*2008-08-28|TORSATRA|Write the changes to the database.*/

			if (result)
			{
				// Lists of 50 or more entities that are all new and none marked for deletion take
				// the SqlBulkCopy route. Every other list goes through the adapter below.
				if (this.IsBulkInsertable(entities))
				{
					result &= this.BulkInsert(connection, entities);
				}
				else
				{
					// updateDictionary maps each batch row's RowIndex back to its entity.
					// deleteIDList collects the IDs queued for deletion.
					Dictionary<int, OpenShiftAssignment> updateDictionary = new Dictionary<int, OpenShiftAssignment>();
					List<int> deleteIDList = new List<int>();
					DataTable batchDataTable = this.CreateBatchDataTable();
					
					foreach (OpenShiftAssignment entity in entities)
					{
						// Three cases produce a row: new and not deleted (insert), existing and
						// marked for deletion (delete), and existing, not deleted and dirty
						// (update). New entities marked for deletion and unchanged existing
						// entities get no row.
						if ((((entity.ID == 0) && (!entity.MarkedForDeletion)) || ((entity.ID != 0) && (entity.MarkedForDeletion)) || ((entity.ID != 0) && (!entity.MarkedForDeletion) && (entity.IsDirty))))
						{
							// Once an ID is queued for deletion, any later entity in the list with
							// the same ID gets no row. ID 0 never enters deleteIDList, because
							// only entities with a nonzero ID are queued for deletion.
							if (!deleteIDList.Contains(entity.ID))
							{
								int rowIndex = this.AddBatchDataTableRow(batchDataTable, entity);

								// Dictionary.Add throws on a repeated key. rowIndex grows by one
								// with each added row, so every key here is new.
								updateDictionary.Add(rowIndex, entity);

								if (entity.MarkedForDeletion)
								{
									deleteIDList.Add(entity.ID);
								}
							}
						}
					}

					// If no entity qualified, no commands are built and the method returns true.
					if (updateDictionary.Count > 0)
					{
						AdapterWrapper adapter = Sql.CreateAdapter(batchDataTable);
					
						// The adapter runs each command for rows in the matching state set by
						// AddBatchDataTableRow: Added, Modified or Deleted.
						adapter.SetInsertCommand(this.GenerateBatchInsertCommand(connection));
						adapter.SetUpdateCommand(this.GenerateBatchUpdateCommand(connection));
						adapter.SetDeleteCommand(this.GenerateBatchDeleteCommand(connection));
		
						// A failed adapter run makes result false and skips all ID write-back and
						// logging below.
						result &= Sql.ExecuteAdapter(adapter);
					
						/*2008-08-28|TORSATRA|Check that the batch job returns the correct number of updated rows.*/

						if (result)
						{
							if (this.RecordActivity)
							{
								this.StartActivityLog();
							}

							// Walks the batch rows to copy IDs back. HasErrors separates rows the
							// adapter applied from rows it rejected.
							foreach (DataRow row in batchDataTable.Rows)
							{
								if (!row.HasErrors)
								{
									// The stored RowIndex, not the loop position, identifies the
									// entity for this row.
									int rowIndex = Sql.ReadInt(row, BatchTableSchema.RowIndex);

									if (updateDictionary.ContainsKey(rowIndex))
									{
										if (this.RecordActivity)
										{
											// Logged before the ID is overwritten, so the entry
											// records both the entity's old ID (0 for a new
											// entity) and the ID now in the row.
											this.AddActivityLogEntry(updateDictionary[rowIndex], "OpenShiftAssignment", updateDictionary[rowIndex].ID, Sql.ReadInt(row, Schema.OpenShiftAssignment.ID));
										}

										// For inserted rows, the ID column now holds the value
										// returned through the insert command's @id output
										// parameter. For updated rows, it is the existing ID.
										updateDictionary[rowIndex].ID = Sql.ReadInt(row, Schema.OpenShiftAssignment.ID);
										updateDictionary[rowIndex].IsDirty = false;
									}
									else
									{
										// Every RowIndex was added to updateDictionary when its
										// row was created, so a missing key is reported as a
										// failure.
										ArgumentValidation.Fail("The dictionary [updateDictionary] does not contain a key for rowIndex [{0}].", rowIndex);
									}
								}
								else if (row.RowState == DataRowState.Deleted)
								{
									// A deleted row's current values cannot be read, so the ID
									// comes from the Original version. Removing it keeps a
									// rejected delete out of the deleted-record log.
									int id = Sql.ReadInt(row, Schema.OpenShiftAssignment.ID, DataRowVersion.Original);

									if (deleteIDList.Contains(id))
									{
										deleteIDList.Remove(id);
									}
								}
							}

							// Each entity in the input list that is marked for deletion gets a log
							// entry with its ID as both the old and the new value.
							if (this.RecordActivity)
							{
								foreach (OpenShiftAssignment entity in entities)
								{
									if (entity.MarkedForDeletion)
									{
										this.AddActivityLogEntry(entity, "OpenShiftAssignment", entity.ID, entity.ID);
									}
								}

								result &= this.SaveActivityLog(connection);
							}

							// Receives only the IDs still in deleteIDList, that is, queued deletes
							// that did not come back as error rows.
							result &= this.CreateDeletedDatabaseUpdatedLogRecords(connection, "OpenShiftAssignment", deleteIDList);

							// When caching is on, the cache's last-refreshed marker is reset after
							// a successful write.
							if (this.UseDictionary)
							{
								this.ResetDictionaryLastRefreshed();
							}
						}
					}
				}
			}
			
			return result;
		}
		
		
		/// <summary>
		/// Inserts a list of new entities with one SqlBulkCopy and derives their IDs from the
		/// table's maximum ID before and after the copy. The copy is enlisted in the transaction
		/// returned by TransactionWrapper.GetTransaction.
		/// </summary>
		private bool BulkInsert(ConnectionWrapper connection, List<OpenShiftAssignment> entities)
		{
			bool result = true;
			// The highest ID before the copy is the base from which the new IDs are counted.
			int maxStartID = this.GetMaxID(connection, "OpenShiftAssignment");

			/*2008-08-28|TORSATRA|Create a <c>DataTable</c> to hold the entity changes.*/

			if (result)
			{
				DataTable batchDataTable = this.CreateBatchDataTable();

				/*2008-08-28|TORSATRA|Populate the <c>DataTable</c>.*/

				foreach (OpenShiftAssignment entity in entities)
				{
					// Rows keep list order, which the ID assignment below relies on to match rows
					// to entities.
					this.AddBatchDataTableRow(batchDataTable, entity);
				}
				// RowIndex has no counterpart in the destination table, so it is dropped before
				// the copy.
				batchDataTable.Columns.Remove("RowIndex");

				// Uses the wrapper's connection and current transaction, so the copied rows commit
				// or roll back with the rest of that transaction.
				using (SqlBulkCopy bulkCopy = new SqlBulkCopy(connection.Connection, SqlBulkCopyOptions.Default, TransactionWrapper.GetTransaction()))
				{
					// Allows up to 180 seconds for the copy before it times out.
					bulkCopy.BulkCopyTimeout = 180;
					bulkCopy.DestinationTableName = "OpenShiftAssignment";

					/*2008-08-28|TORSATRA|Add one <c>SqlBulkCopyColumnMapping</c> for each column.*/

					bulkCopy.ColumnMappings.Add(Schema.OpenShiftAssignment.ID.Name, Schema.OpenShiftAssignment.ID.Name);
					bulkCopy.ColumnMappings.Add(Schema.OpenShiftAssignment.IsActive.Name, Schema.OpenShiftAssignment.IsActive.Name);
					bulkCopy.ColumnMappings.Add(Schema.OpenShiftAssignment.ShiftID.Name, Schema.OpenShiftAssignment.ShiftID.Name);
					bulkCopy.ColumnMappings.Add(Schema.OpenShiftAssignment.Position_DefID.Name, Schema.OpenShiftAssignment.Position_DefID.Name);
					bulkCopy.ColumnMappings.Add(Schema.OpenShiftAssignment.Skill_DefID.Name, Schema.OpenShiftAssignment.Skill_DefID.Name);
					bulkCopy.ColumnMappings.Add(Schema.OpenShiftAssignment.AssignmentReason_DefID.Name, Schema.OpenShiftAssignment.AssignmentReason_DefID.Name);
					bulkCopy.ColumnMappings.Add(Schema.OpenShiftAssignment.RequiredCount.Name, Schema.OpenShiftAssignment.RequiredCount.Name);
					bulkCopy.ColumnMappings.Add(Schema.OpenShiftAssignment.Date.Name, Schema.OpenShiftAssignment.Date.Name);
					bulkCopy.ColumnMappings.Add(Schema.OpenShiftAssignment.IsOnCall.Name, Schema.OpenShiftAssignment.IsOnCall.Name);
					bulkCopy.ColumnMappings.Add(Schema.OpenShiftAssignment.IsShiftAdjusted.Name, Schema.OpenShiftAssignment.IsShiftAdjusted.Name);
					bulkCopy.ColumnMappings.Add(Schema.OpenShiftAssignment.AdjustedStartTime.Name, Schema.OpenShiftAssignment.AdjustedStartTime.Name);
					bulkCopy.ColumnMappings.Add(Schema.OpenShiftAssignment.AdjustedDuration.Name, Schema.OpenShiftAssignment.AdjustedDuration.Name);
					bulkCopy.ColumnMappings.Add(Schema.OpenShiftAssignment.AdjustedUnpaidDuration.Name, Schema.OpenShiftAssignment.AdjustedUnpaidDuration.Name);
					// DateCreated, LastUpdated and DBRowVersion are not mapped, and the batch
					// table has no such columns.
					bulkCopy.ColumnMappings.Add(Schema.OpenShiftAssignment.Notes.Name, Schema.OpenShiftAssignment.Notes.Name);

					bulkCopy.WriteToServer(batchDataTable);
					bulkCopy.Close();
				}

				/*2008-08-28|TORSATRA|Check that the batch job returns the correct number of updated rows.*/
				
				{
					// Holds the table's maximum ID after the copy, not a count of rows.
					int numRowsUpdated = this.GetMaxID(connection, "OpenShiftAssignment");
				
					// The maximum ID must have risen by exactly the number of entities. For
					// example, a maximum of 120 before the copy with 60 entities must give 180.
					result = (numRowsUpdated == (maxStartID + entities.Count));
				}
			}

			/*2008-08-28|TORSATRA|Record activity logs?*/
										
			if (result)
			{
				// When the ID check fails, this block is skipped, and the entities keep ID 0 and
				// their dirty flags.
				if (this.RecordActivity)
				{
					this.StartActivityLog();
				}

				for (int rowIndex = 0; rowIndex < entities.Count; rowIndex++)
				{
					// The entity at list position rowIndex gets maxStartID + rowIndex + 1, so with
					// a base of 120 the first entity gets 121 and the sixtieth gets 180. This
					// assumes the identity values were assigned consecutively in list order.
					int id = maxStartID + rowIndex + 1;

					if (this.RecordActivity)
					{
						this.AddActivityLogEntry(entities[rowIndex], "OpenShiftAssignment", entities[rowIndex].ID, id);
					}

					entities[rowIndex].ID = id;
					entities[rowIndex].IsDirty = false;
				}

				if (this.RecordActivity)
				{
					result &= this.SaveActivityLog(connection);
				}
			}
						
			// Unlike in BulkSave, this runs whether or not the insert succeeded.
			if (this.UseDictionary)
			{
				this.ResetDictionaryLastRefreshed();
			}

			return result;
		}

		/// <summary>Indicates whether a <c>List</c> of <see cref="OpenShiftAssignment">OpenShiftAssignment</see> entities is large enough 
		/// and contains only new entities, so that it can be saved with a bulk copy.</summary>
		private bool IsBulkInsertable(List<OpenShiftAssignment> entities)
		{
			// Fewer than 50 entities always go through the adapter, even if all are new. For
			// example, 49 new entities are saved with the INSERT command.
			if (entities.Count < 50)
			{
				return false;
			}

			foreach (OpenShiftAssignment entity in entities)
			{
				// A single existing entity or one marked for deletion sends the whole list through
				// the adapter.
				if (entity.ID != 0 || entity.MarkedForDeletion)
				{
					return false;
				}
			}

			return true;
		}
		
		/// <summary>This flag indicates whether this persistence class requires Activity Logging.</summary>
		private bool RecordActivity
		{
			// Always true, so every successful save in either path writes activity log entries.
			get { return true; }
		}
		
		/// <summary>Generates an <c>CommandWrapper</c> object containing a SQL update statement that can be used to update 
		/// changes to rows in the underlying database <c>Table</c>(s) using an <c>AdapterWrapper</c> object.</summary>
		/// <history>[TORSATRA] Wednesday, November 10, 2010 Created.</history>
		private CommandWrapper GenerateBatchUpdateCommand(ConnectionWrapper connection)
		{
			// The adapter uses this command only for rows in the Modified state.
			string strSQL = String.Empty;

			strSQL += "UPDATE [OpenShiftAssignment] ";
			
			strSQL += "SET ";
			
			strSQL += "	IsActive = @isActive, ";
			strSQL += "	ShiftID = @shiftID, ";
			strSQL += "	Position_DefID = @position_DefID, ";
			strSQL += "	Skill_DefID = @skill_DefID, ";
			strSQL += "	AssignmentReason_DefID = @assignmentReason_DefID, ";
			strSQL += "	RequiredCount = @requiredCount, ";
			strSQL += "	Date = @date, ";
			strSQL += "	IsOnCall = @isOnCall, ";
			strSQL += "	IsShiftAdjusted = @isShiftAdjusted, ";
			strSQL += "	AdjustedStartTime = @adjustedStartTime, ";
			strSQL += "	AdjustedDuration = @adjustedDuration, ";
			strSQL += "	AdjustedUnpaidDuration = @adjustedUnpaidDuration, ";
			strSQL += "	Notes = @notes, ";
			// LastUpdated takes the server time, and DateCreated is left as it was.
			strSQL += "	LastUpdated = getdate() ";
			
			strSQL += "WHERE ";
			strSQL += "	ID = @id ";

			CommandWrapper command = Sql.CreateCommand(strSQL, connection);

			/*2008-09-03|TORSATRA|Set the parameters.*/
			
			Sql.SetParameterSourceColumn(command, "@isActive", Schema.OpenShiftAssignment.IsActive);
			Sql.SetParameterSourceColumn(command, "@shiftID", Schema.OpenShiftAssignment.ShiftID);
			Sql.SetParameterSourceColumn(command, "@position_DefID", Schema.OpenShiftAssignment.Position_DefID);
			Sql.SetParameterSourceColumn(command, "@skill_DefID", Schema.OpenShiftAssignment.Skill_DefID);
			Sql.SetParameterSourceColumn(command, "@assignmentReason_DefID", Schema.OpenShiftAssignment.AssignmentReason_DefID);
			Sql.SetParameterSourceColumn(command, "@requiredCount", Schema.OpenShiftAssignment.RequiredCount);
			Sql.SetParameterSourceColumn(command, "@date", Schema.OpenShiftAssignment.Date);
			Sql.SetParameterSourceColumn(command, "@isOnCall", Schema.OpenShiftAssignment.IsOnCall);
			Sql.SetParameterSourceColumn(command, "@isShiftAdjusted", Schema.OpenShiftAssignment.IsShiftAdjusted);
			Sql.SetParameterSourceColumn(command, "@adjustedStartTime", Schema.OpenShiftAssignment.AdjustedStartTime);
			Sql.SetParameterSourceColumn(command, "@adjustedDuration", Schema.OpenShiftAssignment.AdjustedDuration);
			Sql.SetParameterSourceColumn(command, "@adjustedUnpaidDuration", Schema.OpenShiftAssignment.AdjustedUnpaidDuration);
			Sql.SetParameterSourceColumn(command, "@notes", Schema.OpenShiftAssignment.Notes);
			Sql.SetParameterSourceColumn(command, "@id", Schema.OpenShiftAssignment.ID);

			// None: nothing from the update is copied back into the batch row.
			command.Command.UpdatedRowSource = System.Data.UpdateRowSource.None;			

			return command;
		}
		
		/// <summary>Generates an <c>CommandWrapper</c> object containing a SQL insert statement that can be used to insert 
		/// changes to rows in the underlying database <c>Table</c>(s) using an <c>AdapterWrapper</c> object.</summary>
		/// <history>[TORSATRA] Wednesday, November 10, 2010 Created.</history>
		private CommandWrapper GenerateBatchInsertCommand(ConnectionWrapper connection)
		{
			// The adapter uses this command for rows in the Added state. The ID column is not
			// listed, because the table generates it.
			string strSQL = String.Empty;

			strSQL += "INSERT INTO [OpenShiftAssignment] ";
			strSQL += "( ";
			strSQL += "	IsActive, ";
			strSQL += "	ShiftID, ";
			strSQL += "	Position_DefID, ";
			strSQL += "	Skill_DefID, ";
			strSQL += "	AssignmentReason_DefID, ";
			strSQL += "	RequiredCount, ";
			strSQL += "	Date, ";
			strSQL += "	IsOnCall, ";
			strSQL += "	IsShiftAdjusted, ";
			strSQL += "	AdjustedStartTime, ";
			strSQL += "	AdjustedDuration, ";
			strSQL += "	AdjustedUnpaidDuration, ";
			strSQL += "	Notes, ";
			strSQL += "	LastUpdated, ";
			strSQL += "	DateCreated ";
			strSQL += ") ";
			strSQL += "VALUES\t";
			strSQL += "( ";
			strSQL += "	@isActive, ";
			strSQL += "	@shiftID, ";
			strSQL += "	@position_DefID, ";
			strSQL += "	@skill_DefID, ";
			strSQL += "	@assignmentReason_DefID, ";
			strSQL += "	@requiredCount, ";
			strSQL += "	@date, ";
			strSQL += "	@isOnCall, ";
			strSQL += "	@isShiftAdjusted, ";
			strSQL += "	@adjustedStartTime, ";
			strSQL += "	@adjustedDuration, ";
			strSQL += "	@adjustedUnpaidDuration, ";
			strSQL += "	@notes, ";
			// LastUpdated and DateCreated both take the server time at insert.
			strSQL += "	getdate(), ";
			strSQL += "	getdate()";
			
			strSQL += ") ";
			
			// SCOPE_IDENTITY returns the identity value generated by this INSERT in the current
			// scope, and the command passes it out through @id.
			strSQL += "SET @id = SCOPE_IDENTITY() ";

			CommandWrapper command = Sql.CreateCommand(strSQL, connection);

			/*2008-09-03|TORSATRA|Set the parameters.*/
			
			Sql.SetParameterSourceColumn(command, "@isActive", Schema.OpenShiftAssignment.IsActive);
			Sql.SetParameterSourceColumn(command, "@shiftID", Schema.OpenShiftAssignment.ShiftID);
			Sql.SetParameterSourceColumn(command, "@position_DefID", Schema.OpenShiftAssignment.Position_DefID);
			Sql.SetParameterSourceColumn(command, "@skill_DefID", Schema.OpenShiftAssignment.Skill_DefID);
			Sql.SetParameterSourceColumn(command, "@assignmentReason_DefID", Schema.OpenShiftAssignment.AssignmentReason_DefID);
			Sql.SetParameterSourceColumn(command, "@requiredCount", Schema.OpenShiftAssignment.RequiredCount);
			Sql.SetParameterSourceColumn(command, "@date", Schema.OpenShiftAssignment.Date);
			Sql.SetParameterSourceColumn(command, "@isOnCall", Schema.OpenShiftAssignment.IsOnCall);
			Sql.SetParameterSourceColumn(command, "@isShiftAdjusted", Schema.OpenShiftAssignment.IsShiftAdjusted);
			Sql.SetParameterSourceColumn(command, "@adjustedStartTime", Schema.OpenShiftAssignment.AdjustedStartTime);
			Sql.SetParameterSourceColumn(command, "@adjustedDuration", Schema.OpenShiftAssignment.AdjustedDuration);
			Sql.SetParameterSourceColumn(command, "@adjustedUnpaidDuration", Schema.OpenShiftAssignment.AdjustedUnpaidDuration);
			Sql.SetParameterSourceColumn(command, "@notes", Schema.OpenShiftAssignment.Notes);					
			// @id is an output parameter tied to the ID column, so the generated value can land in
			// the batch row.
			Sql.SetParameterSourceColumn(command, "@id", Schema.OpenShiftAssignment.ID, ParameterDirection.Output);

			// OutputParameters makes the adapter copy @id back into the row's ID column, which
			// BulkSave then reads onto the entity.
			command.Command.UpdatedRowSource = System.Data.UpdateRowSource.OutputParameters;			
		
			return command;
		}
		
		/// <summary>Generates an <c>CommandWrapper</c> object containing a SQL delete statement that can be used to delete 
		/// changes to rows in the underlying database <c>Table</c>(s) using an <c>AdapterWrapper</c> object.</summary>
		/// <history>[TORSATRA] Wednesday, November 10, 2010 Created.</history>
		private CommandWrapper GenerateBatchDeleteCommand(ConnectionWrapper connection)
		{
			// The adapter uses this command for rows in the Deleted state, matching on the row's
			// ID alone.
			string strSQL = String.Empty;

			strSQL += "DELETE FROM [OpenShiftAssignment] ";
			strSQL += "WHERE ID = @id ";

			CommandWrapper command = Sql.CreateCommand(strSQL, connection);

			/*2008-09-03|TORSATRA|Set the parameters.*/
			
			Sql.SetParameterSourceColumn(command, "@id", Schema.OpenShiftAssignment.ID);

			// None: a deleted row has nothing to copy back.
			command.Command.UpdatedRowSource = System.Data.UpdateRowSource.None;

			return command;
		}

		/// <summary>Returns a reference to a <c>DataTable</c> containing the columns required to save updates in batches.</summary>
		/// <history>[TORSATRA] Monday, June 15, 2009 Created</history>
		private DataTable CreateBatchDataTable()
		{
			// RowIndex comes first. The other columns must line up with the Sql.Write calls in
			// AddBatchDataTableRow and with the source columns of the three batch commands.
			DataTable batchTable = new DataTable();

			/*2008-08-28|TORSATRA|Add in the columns common to all entities.*/
			
			Sql.AddColumn(batchTable, BatchTableSchema.RowIndex);
			
			/*2008-08-28|TORSATRA|Add in one <c>DataColumn</c> for each <c>Column</c> on the underlying <c>Table</c>(s).*/
						
			Sql.AddColumn(batchTable, Schema.OpenShiftAssignment.ID);
			// The columns after ID match the parameters of the insert and update commands.
			// DateCreated, LastUpdated and DBRowVersion are not included.
			Sql.AddColumn(batchTable, Schema.OpenShiftAssignment.IsActive);
			Sql.AddColumn(batchTable, Schema.OpenShiftAssignment.ShiftID);
			Sql.AddColumn(batchTable, Schema.OpenShiftAssignment.Position_DefID);
			Sql.AddColumn(batchTable, Schema.OpenShiftAssignment.Skill_DefID);
			Sql.AddColumn(batchTable, Schema.OpenShiftAssignment.AssignmentReason_DefID);
			Sql.AddColumn(batchTable, Schema.OpenShiftAssignment.RequiredCount);
			Sql.AddColumn(batchTable, Schema.OpenShiftAssignment.Date);
			Sql.AddColumn(batchTable, Schema.OpenShiftAssignment.IsOnCall);
			Sql.AddColumn(batchTable, Schema.OpenShiftAssignment.IsShiftAdjusted);
			Sql.AddColumn(batchTable, Schema.OpenShiftAssignment.AdjustedStartTime);
			Sql.AddColumn(batchTable, Schema.OpenShiftAssignment.AdjustedDuration);
			Sql.AddColumn(batchTable, Schema.OpenShiftAssignment.AdjustedUnpaidDuration);
			Sql.AddColumn(batchTable, Schema.OpenShiftAssignment.Notes);
			
			return batchTable;
		}

		/// <summary>Adds an <c>OpenShiftAssignment</c> object to a <c>DataTable</c> and marks it 
		/// for adding, modifying or deleting.</summary>
		/// <history>[TORSATRA] Monday, June 15, 2009 Created</history>
		private int AddBatchDataTableRow(DataTable batchDataTable, OpenShiftAssignment entity)
		{
			// Rows.Count before the add gives 0, 1, 2 and so on for successive rows. BulkSave uses
			// these values as the updateDictionary key.
			int rowIndex = batchDataTable.Rows.Count;
			DataRow row;
		
			/*2008-08-28|TORSATRA|Add a new <c>DataRow</c> to the initial <c>DataTable</c>.*/
			
			row = batchDataTable.NewRow();
			Sql.Write(row, BatchTableSchema.RowIndex, rowIndex);
			Sql.Write(row, Schema.OpenShiftAssignment.ID, entity.ID);
			Sql.Write(row, Schema.OpenShiftAssignment.IsActive, entity.IsActive);
			// Shift, Position, Skill and AssignmentReason must be non-null, since their IDs are
			// read here.
			Sql.Write(row, Schema.OpenShiftAssignment.ShiftID, entity.Shift.ID);
			Sql.Write(row, Schema.OpenShiftAssignment.Position_DefID, entity.Position.ID);
			Sql.Write(row, Schema.OpenShiftAssignment.Skill_DefID, entity.Skill.ID);
			Sql.Write(row, Schema.OpenShiftAssignment.AssignmentReason_DefID, entity.AssignmentReason.ID);
			Sql.Write(row, Schema.OpenShiftAssignment.RequiredCount, entity.RequiredCount);
			Sql.Write(row, Schema.OpenShiftAssignment.Date, entity.Date);
			Sql.Write(row, Schema.OpenShiftAssignment.IsOnCall, entity.IsOnCall);
			Sql.Write(row, Schema.OpenShiftAssignment.IsShiftAdjusted, entity.IsShiftAdjusted);
			Sql.Write(row, Schema.OpenShiftAssignment.AdjustedStartTime, entity.AdjustedStartTime);
			Sql.Write(row, Schema.OpenShiftAssignment.AdjustedDuration, entity.AdjustedDuration);
			Sql.Write(row, Schema.OpenShiftAssignment.AdjustedUnpaidDuration, entity.AdjustedUnpaidDuration);
			Sql.Write(row, Schema.OpenShiftAssignment.Notes, entity.Notes);
			
			/*2008-09-03|TORSATRA|Check if the entity has been marked for deletion.*/
			
			batchDataTable.Rows.Add(row);
			// AcceptChanges moves the row from Added to Unchanged. Delete on an Added row would
			// remove it outright instead of marking it Deleted, and SetAdded and SetModified throw
			// unless the row is Unchanged.
			row.AcceptChanges();
			
			// Deletion is checked before the ID, so a marked entity is always staged as Deleted.
			if (entity.MarkedForDeletion)
			{
				row.Delete();
			}
			else if (entity.ID == 0)
			{
				// An ID of 0 means a new row, which the adapter sends to the INSERT command.
				row.SetAdded();
			}
			else
			{
				// Every other existing entity is staged for the UPDATE command.
				row.SetModified();
			}

			// Returned so BulkSave can map this row back to its entity.
			return rowIndex;
		}
	}
}
