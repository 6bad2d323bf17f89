/*
 * Loads and saves time-off reason rows in the TimeOffReason table, and keeps a per-thread cache of
 * all rows keyed by ID. Reads go through GetDictionary, which rebuilds the whole cache through
 * ReadDictionary and PopulateDictionary when the cache is null or the base-class check on
 * LastUpdated asks for a refresh. Callers get clones of cached entities, so editing a result
 * leaves the cache unchanged. Saves go through BulkSave: a list of 50 or more new entities goes to
 * SqlBulkCopy in BulkInsert, and any other list becomes a batch DataTable whose row states choose
 * the adapter's insert, update or delete command. On success, both save paths write new IDs and
 * clean flags back onto the entities, log activity, and reset the cache's refresh marker.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;

using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;

using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.EmployeeInfo
{
	/// <summary>
	/// Handles the database interactions with the TimeOffReason table
	/// </summary>
	internal class TimeOffReasonPersistence : BaseEntityPersistence
	{
		/// <summary>
		/// Cache of every TimeOffReason row keyed by ID. It is null until the first GetDictionary
		/// call, and a reload replaces it as a whole rather than merging rows into it. Because the
		/// instance is thread-static, each thread holds its own copy.
		/// </summary>
		private Dictionary<int, TimeOffReason> dictionary;
	
		/// <summary>
		/// ThreadStatic gives each thread its own instance field. The lazy creation in Instance
		/// therefore runs once per thread, and no lock is used because no other thread sees this
		/// field.
		/// </summary>
		[ThreadStatic]
		private static TimeOffReasonPersistence instance;
		public static TimeOffReasonPersistence Instance
		{
			get
			{
				if (instance == null)
					instance = new TimeOffReasonPersistence();
				return instance;
			}
		}

		/// <summary>
		/// Clears only the calling thread's instance. The next Instance access builds a fresh
		/// object with a null cache, which forces a full table read on the next cached lookup.
		/// </summary>
		public static void KillInstance()
		{
			if (instance != null)
				instance = null;
		}

		/// <summary>
		/// Returns if the UseDictionary flag is set to true or false.
		/// Currently this returns true as an optimization.
		/// If this should end up being slow or something then this could be changed to false to speed things
		/// back up again. 
		/// </summary>
		private bool UseDictionary
		{ 
			get 
			{ 
				// Read, ReadAll, GetDictionary and both save paths branch on this value. Returning
				// true selects the cached paths and allows GetDictionary to run.
				return true;
			} 
		}

		/// <summary>
		/// Gets the dictionary.
		/// </summary>
		/// <param name="connection">The connection.</param>
		/// <returns></returns>
		private Dictionary<int, TimeOffReason>  GetDictionary(ConnectionWrapper connection)
		{
			// Guards the cache so it is only used while UseDictionary is on; otherwise
			// ArgumentValidation.Fail is called.
			if (!this.UseDictionary)
				ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");

			// Reloads when the cache was never built on this thread, or was dropped by
			// KillInstance, or when the base-class check against the LastUpdated column reports a
			// refresh is needed.
			if (this.CheckIfDictionaryNeedsRefreshing(Schema.TimeOffReason.LastUpdated) ||
				(this.dictionary == null))
			{
				this.dictionary = this.ReadDictionary(connection);
			}

			return this.dictionary;
		}

		/// <summary>
		/// Reads all using the specified connection.
		/// </summary>
		/// <param name="connection">The connection.</param>
		/// <returns></returns>
		private Dictionary<int, TimeOffReason> ReadDictionary(ConnectionWrapper connection)
		{
			// An id of 0 with an empty parent field builds a SELECT with no WHERE clause, so the
			// whole table is read.
			return ReadDictionary(connection, 0, string.Empty, string.Empty);
		}

		/// <summary>
		/// Reads the specified connection.
		/// </summary>
		/// <param name="connection">The connection.</param>
		/// <param name="id">The id.</param>
		/// <returns></returns>
		private Dictionary<int, TimeOffReason> ReadDictionary(ConnectionWrapper connection, int id)
		{
			// A nonzero id selects one row through the @id parameter. Passing 0 here would read
			// the whole table instead.
			return ReadDictionary(connection, id, string.Empty, string.Empty);
		}

		/// <summary>
		/// Reads the dictionary.
		/// </summary>
		/// <param name="connection">The connection.</param>
		/// <param name="parentIDFieldName">Name of the parent ID field.</param>
		/// <param name="parentIDList">The parent ID list.</param>
		/// <returns></returns>
		private Dictionary<int, TimeOffReason> ReadDictionary(ConnectionWrapper connection, string parentIDFieldName, List<int> parentIDList)
		{
			// Joins the IDs into the text placed inside IN (...). For example, [3, 7, 12] becomes
			// "3, 7, 12", with the separator added only after the first item.
			string parentIDListString = string.Empty;
			foreach (int parentID in parentIDList)
			{
				if (parentIDListString.Length > 0)
					parentIDListString += ", ";
				parentIDListString += Formatter.FormatInteger(parentID);
			}
			// Passes id 0 so that the four-argument overload takes the parent-field branch rather
			// than the single-ID branch.
			return ReadDictionary(connection, 0, parentIDFieldName, parentIDListString);
		}

		/// <summary>
		/// Reads the specified connection.
		/// </summary>
		/// <param name="connection">The connection.</param>
		/// <param name="id">The id.</param>
		/// <param name="parentIDFieldName">Name of the parent ID field.</param>
		/// <param name="parentIDListString">The parent ID list string.</param>
		/// <returns></returns>
		private Dictionary<int, TimeOffReason> ReadDictionary(ConnectionWrapper connection, int id, string parentIDFieldName, string parentIDListString)
		{
			string commandString = string.Empty;
			commandString += "SELECT * FROM [TimeOffReason] ";
			// A nonzero id takes precedence over the parent filter. For example, id 5 produces
			// "SELECT * FROM [TimeOffReason] WHERE [TimeOffReason].ID = @id ", and field X with
			// "3, 7" produces "... WHERE [TimeOffReason].X IN (3, 7) ".
			if (id != 0)
			{
				commandString += "WHERE [TimeOffReason].ID = @id ";
			}
			else if (parentIDFieldName.Length > 0)
			{
				// The field name and the ID list are written straight into the SQL text; only the
				// single id is sent as a parameter.
				commandString += string.Format("WHERE [TimeOffReason].{0} IN ({1}) ", parentIDFieldName, parentIDListString);
			}

			CommandWrapper command = Sql.CreateCommand(commandString, connection);
			// Uses the same condition as the WHERE clause, so @id is declared exactly when the
			// command text refers to it.
			if (id != 0)
			{
				command.AddParameter("@id", SqlDbType.Int).Value = id;
			}
      
			DataSet data = Sql.ExecuteDataSet(command);

			Dictionary<int, TimeOffReason> output = new Dictionary<int, TimeOffReason>();
			// Only the first table of the result set is mapped into entities.
			this.PopulateDictionary(output, connection, Sql.GetTable(data, 0));

			return output;
		}

		/// <summary>
		/// Populates the dictionary.
		/// </summary>
		/// <param name="dictionary">The dictionary.</param>
		/// <param name="connection">The connection.</param>
		/// <param name="table">The table.</param>
		internal void PopulateDictionary(Dictionary<int, TimeOffReason> dictionary, ConnectionWrapper connection, DataTable table)
		{
			// A null table leaves the dictionary as it was, without raising an error.
			if (table != null)
			{
				foreach (DataRow row in table.Rows)
				{
					TimeOffReason entity = new TimeOffReason();
					entity.ID = Sql.ReadInt(row, Schema.TimeOffReason.ID);
					entity.Code = Sql.ReadString(row, Schema.TimeOffReason.Code);
					entity.Description = Sql.ReadString(row, Schema.TimeOffReason.Description);
					entity.IsActive = Sql.ReadBoolean(row, Schema.TimeOffReason.IsActive);
					entity.DisplayOrder = Sql.ReadInt(row, Schema.TimeOffReason.DisplayOrder);
					entity.IsPaid = Sql.ReadBoolean(row, Schema.TimeOffReason.IsPaid);
					entity.AllDayDuration = Sql.ReadInt(row, Schema.TimeOffReason.AllDayDuration);
					entity.ForegroundColorValue = Sql.ReadInt(row, Schema.TimeOffReason.ForegroundColorValue);
					entity.BackgroundColorValue = Sql.ReadInt(row, Schema.TimeOffReason.BackgroundColorValue);

					entity.DateCreated = Sql.ReadDateTime(row, Schema.TimeOffReason.DateCreated);
					entity.LastUpdated = Sql.ReadDateTime(row, Schema.TimeOffReason.LastUpdated);
					entity.DBRowVersion = Sql.ReadBinary(row, Schema.TimeOffReason.DBRowVersion);
					// Cleared after all the setters so the loaded entity counts as unchanged;
					// BulkSave skips existing rows that are not dirty.
					entity.IsDirty = false;

					// When a row ID appears twice, the first row wins and later ones are ignored
					// instead of throwing.
					if (!dictionary.ContainsKey(entity.ID))
						dictionary.Add(entity.ID, entity);
				}
			}
		}

		#region Read methods

		/// <summary>
		/// Reads the specified connection.
		/// </summary>
		/// <param name="connection">The connection.</param>
		/// <param name="id">The id.</param>
		/// <returns></returns>
		internal TimeOffReason Read(ConnectionWrapper connection, int id)
		{
			// Callers get a new empty entity, never null, when id is 0 or no row matches.
			TimeOffReason output = new TimeOffReason();

			if (id != 0)
			{
				if (this.UseDictionary)
				{
					Dictionary<int, TimeOffReason> dictionary = this.GetDictionary(connection);
					if (dictionary.ContainsKey(id))
					{
						// Clones the cached entity so the caller can edit it without altering the
						// shared cache, and marks the copy clean.
						output = dictionary[id].Clone();
						output.IsDirty = false;
					}
				}
				else
				{					
					// The uncached path returns the freshly built entity itself, because nothing
					// else holds a reference to it.
					Dictionary<int, TimeOffReason> dictionary = this.ReadDictionary(connection, id);
					if (dictionary.ContainsKey(id))
					{
						output = dictionary[id];
					}
				}
			}

			return output;
		}

		/// <summary>
		/// Reads all using the specified connection.
		/// </summary>
		/// <param name="connection">The connection.</param>
		/// <returns></returns>
		internal List<TimeOffReason> ReadAll(ConnectionWrapper connection)
		{
			// The result follows dictionary enumeration; no sorting by DisplayOrder is applied
			// here.
			List<TimeOffReason> output = new List<TimeOffReason>();

			if (this.UseDictionary)
			{
				Dictionary<int, TimeOffReason> dictionary = this.GetDictionary(connection);
				foreach (TimeOffReason entity in dictionary.Values)
				{
					// Each entity is cloned for the same reason as in Read: the caller's list must
					// not share objects with the cache.
					TimeOffReason newEntity = entity.Clone();
					newEntity.IsDirty = false;
					output.Add(newEntity);
				}
			}
			else
			{
				Dictionary<int, TimeOffReason> dictionary = this.ReadDictionary(connection);
				output.AddRange(dictionary.Values);
			}

			return output;
		}

		#endregion

		#region Populate methods

		/// <summary>
		/// Populates the specified entity.
		/// </summary>
		/// <param name="entity">The entity.</param>
		/// <param name="connection">The connection.</param>
		/// <param name="row">The row.</param>
		internal void Populate(TimeOffReason entity, ConnectionWrapper connection, DataRow row)
		{
			// Checks the row before any column is read. The column mapping below mirrors
			// PopulateDictionary, so the two must be kept in step when columns change.
			ArgumentValidation.CheckNull(row, "row");
			entity.ID = Sql.ReadInt(row, Schema.TimeOffReason.ID);
			entity.Code = Sql.ReadString(row, Schema.TimeOffReason.Code);
			entity.Description = Sql.ReadString(row, Schema.TimeOffReason.Description);
			entity.IsActive = Sql.ReadBoolean(row, Schema.TimeOffReason.IsActive);
			entity.DisplayOrder = Sql.ReadInt(row, Schema.TimeOffReason.DisplayOrder);
			entity.IsPaid = Sql.ReadBoolean(row, Schema.TimeOffReason.IsPaid);
			entity.AllDayDuration = Sql.ReadInt(row, Schema.TimeOffReason.AllDayDuration);
			entity.ForegroundColorValue = Sql.ReadInt(row, Schema.TimeOffReason.ForegroundColorValue);
			entity.BackgroundColorValue = Sql.ReadInt(row, Schema.TimeOffReason.BackgroundColorValue);

			entity.DateCreated = Sql.ReadDateTime(row, Schema.TimeOffReason.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(row, Schema.TimeOffReason.LastUpdated);
			entity.DBRowVersion = Sql.ReadBinary(row, Schema.TimeOffReason.DBRowVersion);
			entity.IsDirty = false;
		}
		#endregion

		#region Save methods

		/// <summary>
		/// Saves the specified connection.
		/// </summary>
		/// <param name="connection">The connection.</param>
		/// <param name="entity">The entity.</param>
		/// <returns></returns>
		internal bool Save(ConnectionWrapper connection, TimeOffReason entity)
		{
			// A one-item list is below the 50-entity bulk threshold, so a single Save always takes
			// the batch adapter path.
			List<TimeOffReason> entities = new List<TimeOffReason>();
			entities.Add(entity);
			return this.BulkSave(connection, entities);
		}

		/// <summary>
		/// Bulks the save.
		/// </summary>
		/// <param name="connection">The connection.</param>
		/// <param name="entities">The entities.</param>
		/// <returns></returns>
		internal bool BulkSave(ConnectionWrapper connection, List<TimeOffReason> entities)
		{
			bool success = true;

			#region Do the database work using adapter

			if (success)
			{
				// Bulk copy is used only for large lists made up entirely of new entities;
				// IsBulkInsertable decides this.
				if (this.IsBulkInsertable(entities))
				{
					success &= this.BulkInsert(connection, entities);
				}
				else
				{
					Dictionary<int, TimeOffReason> updateDictionary = new Dictionary<int, TimeOffReason>();
					List<int> deletedIDList = new List<int>();

					DataTable batchDataTable = this.CreateBatchDataTable();
					foreach (TimeOffReason entity in entities)
					{
						// There are three cases: a new entity not marked for deletion becomes an
						// insert, an existing entity marked for deletion becomes a delete, and an
						// existing dirty entity becomes an update. New entities marked for
						// deletion and clean existing ones are skipped.
						if (((entity.ID == 0) && !entity.MarkedForDeletion) ||
							((entity.ID != 0) && entity.MarkedForDeletion) ||
							((entity.ID != 0) && !entity.MarkedForDeletion && entity.IsDirty))
						{
							// Stops the same ID from being queued for deletion twice. For example,
							// if two entities with ID 9 are both marked for deletion, only the
							// first adds a row.
							if (!deletedIDList.Contains(entity.ID))
							{
								int rowIndex = this.AddBatchDataTableRow(batchDataTable, entity);
								// The row index is the key that maps each DataRow back to its
								// entity once the adapter has run.
								updateDictionary.Add(rowIndex, entity);
								if (entity.MarkedForDeletion)
									deletedIDList.Add(entity.ID);
							}
						}
					}

					if (updateDictionary.Count > 0)
					{
						// The adapter picks a command from each row's state as set in
						// AddBatchDataTableRow: Added rows use the insert command, Modified rows
						// the update command, and Deleted rows the delete command.
						AdapterWrapper adapter = Sql.CreateAdapter(batchDataTable);
						adapter.SetInsertCommand(this.GenerateBatchInsertCommand(connection));
						adapter.SetUpdateCommand(this.GenerateBatchUpdateCommand(connection));
						adapter.SetDeleteCommand(this.GenerateBatchDeleteCommand(connection));

						// Individual rows can still carry errors after this call; they are handled
						// row by row below.
						success &= Sql.ExecuteAdapter(adapter);

						if (success)
						{
							// The log is started before the rows are walked so that each insert
							// and update entry is collected into it.
							if (this.RecordActivity)
								this.StartActivityLog();

							//process the successes and retrieve the new ID's 
							foreach (DataRow row in batchDataTable.Rows)
							{
								if (!row.HasErrors)
								{
									// For inserted rows, the ID column now holds the identity that
									// the insert command returned through its output parameter.
									int rowIndex = Sql.ReadInt(row, BatchTableSchema.RowIndex);
									if (updateDictionary.ContainsKey(rowIndex))
									{
										if (this.RecordActivity)
											 this.AddActivityLogEntry(updateDictionary[rowIndex], "TimeOffReason", updateDictionary[rowIndex].ID, Sql.ReadInt(row, Schema.TimeOffReason.ID));

										// For an update the ID is unchanged; for an insert it
										// becomes the new identity. Either way the entity is
										// marked clean.
										updateDictionary[rowIndex].ID = Sql.ReadInt(row, Schema.TimeOffReason.ID);
										updateDictionary[rowIndex].IsDirty = false;
									}
									else
									{
										// A missing key means the batch table and updateDictionary
										// have gone out of step.
										ArgumentValidation.Fail("The dictionary [updateDictionary] does not contain a key for rowIndex [{0}].", rowIndex);
									}
								}

								//if the operation was a delete then the error will show up as a deleted row with row errors
								//so remove it from the deletedIDList since it failed so we don't create a 
								//DatabaseTableUpdated record below
								else if (row.RowState == DataRowState.Deleted)
								{
									// Reads the Original version, because in ADO.NET the current
									// values of a deleted row cannot be read.
									int idValue = Sql.ReadInt(row, Schema.TimeOffReason.ID, DataRowVersion.Original);
									if (deletedIDList.Contains(idValue))
									{
										deletedIDList.Remove(idValue);
									}
								}
							}

							if (this.RecordActivity)
							{
								//mark all deleted records in the activity log.
								foreach (TimeOffReason entity in entities)
								{
									// Walks the caller's list rather than the batch rows, so every
									// entity with MarkedForDeletion set is logged, with its ID as
									// both the old and the new value.
									if (entity.MarkedForDeletion)
										this.AddActivityLogEntry(entity, "TimeOffReason", entity.ID, entity.ID);
								}
								success &= this.SaveActivityLog(connection);
							}

							// By this point deletedIDList holds only the deletes whose rows did
							// not come back with errors.
							success &= this.CreateDeletedDatabaseUpdatedLogRecords(connection, "TimeOffReason", deletedIDList);

							if (this.UseDictionary)
							{
								// Runs only after a successful adapter pass, so the cache marker
								// is reset once the changes are written.
								this.ResetDictionaryLastRefreshed();
							}
						}
					}
				}
			}

			#endregion

			return success;
		}

		/// <summary>
		/// Bulks the insert.
		/// </summary>
		/// <param name="connection">The connection.</param>
		/// <param name="entities">The entities.</param>
		/// <returns></returns>
		private bool BulkInsert(ConnectionWrapper connection, List<TimeOffReason> entities)
		{
			bool success = true;
			// Records the highest ID before the copy; the IDs of the new rows are inferred from it
			// afterwards.
			int initialMaxID = this.GetMaxID(connection, "TimeOffReason");

			if (success)
			{
				DataTable dataTable = CreateBatchDataTable();

				foreach (TimeOffReason entity in entities)
				{
					this.AddBatchDataTableRow(dataTable, entity);
				}
				// RowIndex is used only for batch bookkeeping and is not a column of the
				// destination table, so it is removed before the copy.
				dataTable.Columns.Remove("RowIndex");

				// The copy runs on the wrapped connection, inside the transaction returned by
				// TransactionWrapper.GetTransaction().
				using(SqlBulkCopy sqlBulkCopy = new SqlBulkCopy(connection.Connection, SqlBulkCopyOptions.Default, TransactionWrapper.GetTransaction()))
				{
					sqlBulkCopy.BulkCopyTimeout = 180; //seconds
					sqlBulkCopy.DestinationTableName = "TimeOffReason";
					// Without SqlBulkCopyOptions.KeepIdentity, the server assigns the identity
					// values and ignores the mapped ID values, which are all 0 here.
					sqlBulkCopy.ColumnMappings.Add(Schema.TimeOffReason.ID.Name, Schema.TimeOffReason.ID.Name);
					sqlBulkCopy.ColumnMappings.Add(Schema.TimeOffReason.Code.Name, Schema.TimeOffReason.Code.Name);
					sqlBulkCopy.ColumnMappings.Add(Schema.TimeOffReason.Description.Name, Schema.TimeOffReason.Description.Name);
					sqlBulkCopy.ColumnMappings.Add(Schema.TimeOffReason.IsActive.Name, Schema.TimeOffReason.IsActive.Name);
					sqlBulkCopy.ColumnMappings.Add(Schema.TimeOffReason.DisplayOrder.Name, Schema.TimeOffReason.DisplayOrder.Name);
					sqlBulkCopy.ColumnMappings.Add(Schema.TimeOffReason.IsPaid.Name, Schema.TimeOffReason.IsPaid.Name);
					sqlBulkCopy.ColumnMappings.Add(Schema.TimeOffReason.AllDayDuration.Name, Schema.TimeOffReason.AllDayDuration.Name);
					sqlBulkCopy.ColumnMappings.Add(Schema.TimeOffReason.ForegroundColorValue.Name, Schema.TimeOffReason.ForegroundColorValue.Name);
					sqlBulkCopy.ColumnMappings.Add(Schema.TimeOffReason.BackgroundColorValue.Name, Schema.TimeOffReason.BackgroundColorValue.Name);

					sqlBulkCopy.WriteToServer(dataTable);
					sqlBulkCopy.Close();
				}

				if (success)
				{
					int finalMaxID = this.GetMaxID(connection, "TimeOffReason");
					// Confirms that the table grew by exactly the list size. For example, an
					// initial maximum of 40 with 60 entities must end at 100; any other value sets
					// success to false and no IDs are assigned.
					success = (finalMaxID == (initialMaxID + entities.Count));
				}
			}

			if (success)
			{
				if (this.RecordActivity)
					this.StartActivityLog();

				//set the ID's
				for (int i = 0; i < entities.Count; i++)
				{
					// The i-th entity gets initialMaxID + i + 1, so with a maximum of 40 the first
					// gets 41 and the sixtieth gets 100. This assumes consecutive identities in
					// list order, which the maximum-ID check above is used to confirm.
					int idValue = initialMaxID + i + 1;
					if (this.RecordActivity)
						this.AddActivityLogEntry(entities[i], "TimeOffReason", entities[i].ID, idValue);
					entities[i].ID = idValue;
					entities[i].IsDirty = false;
				}

				if (this.RecordActivity)
					success &= this.SaveActivityLog(connection);
			}

			// This reset runs whether or not the copy succeeded.
			if (this.UseDictionary)
				this.ResetDictionaryLastRefreshed();

			return success;
		}

		/// <summary>
		/// Determines whether [is bulk insertable] [the specified entities].
		/// </summary>
		/// <param name="entities">The entities.</param>
		/// <returns>
		/// 	<c>true</c> if [is bulk insertable] [the specified entities]; otherwise, <c>false</c>.
		/// </returns>
		private bool IsBulkInsertable(List<TimeOffReason> entities)
		{
			//See if this is a situation where we can use the fast bulk copy instead of doing the
			//batch update insert delete stuff below.
			if (entities.Count < 50)
				return false;

			// Any existing entity, or any entity marked for deletion, sends the whole list to the
			// batch path. For example, 60 new entities plus one update are not bulk copied.
			foreach (TimeOffReason entity in entities)
			{
				if ((entity.ID != 0) || entity.MarkedForDeletion)
					return false;
			}

			return true;
		}

		#endregion

		#region Persistence Info methods

		/// <summary>
		/// Returns whether activity is recorded for this entity; always true.
		///</summary>
		private bool RecordActivity
		{
			// Because this is constant, every successful save path writes an activity log.
			get { return true; }
		}

		/// <summary>
		/// Generates the batch update command.
		/// </summary>
		/// <param name="connection">The connection.</param>
		/// <returns></returns>
		private CommandWrapper GenerateBatchUpdateCommand(ConnectionWrapper connection)
		{
			// LastUpdated is set by the server with getdate(). DateCreated is left unchanged, and
			// rows are matched by ID alone.
			string command = "UPDATE [TimeOffReason] SET " + 
				"   Code = @code," + 
				"   Description = @description," + 
				"   IsActive = @isActive," + 
				"   DisplayOrder = @displayOrder," + 
				"   IsPaid = @isPaid," + 
				"   AllDayDuration = @allDayDuration," + 
				"   ForegroundColorValue = @foregroundColorValue," + 
				"   BackgroundColorValue = @backgroundColorValue," + 
				"   LastUpdated = getdate() " + 
				"WHERE ID = @id";

			CommandWrapper wrapper = Sql.CreateCommand(command, connection);
			Sql.SetParameterSourceColumn(wrapper, "@code", Schema.TimeOffReason.Code);
			Sql.SetParameterSourceColumn(wrapper, "@description", Schema.TimeOffReason.Description);
			Sql.SetParameterSourceColumn(wrapper, "@isActive", Schema.TimeOffReason.IsActive);
			Sql.SetParameterSourceColumn(wrapper, "@displayOrder", Schema.TimeOffReason.DisplayOrder);
			Sql.SetParameterSourceColumn(wrapper, "@isPaid", Schema.TimeOffReason.IsPaid);
			Sql.SetParameterSourceColumn(wrapper, "@allDayDuration", Schema.TimeOffReason.AllDayDuration);
			Sql.SetParameterSourceColumn(wrapper, "@foregroundColorValue", Schema.TimeOffReason.ForegroundColorValue);
			Sql.SetParameterSourceColumn(wrapper, "@backgroundColorValue", Schema.TimeOffReason.BackgroundColorValue);

			Sql.SetParameterSourceColumn(wrapper, "@id", Schema.TimeOffReason.ID);
			// No values are copied back into the DataRow after an update, so the row's ID stays as
			// the entity had it.
			wrapper.Command.UpdatedRowSource = UpdateRowSource.None;
			return wrapper;
		}

		/// <summary>
		/// Generates the batch insert command.
		/// </summary>
		/// <param name="connection">The connection.</param>
		/// <returns></returns>
		private CommandWrapper GenerateBatchInsertCommand(ConnectionWrapper connection)
		{
			// Both timestamps come from the server. SCOPE_IDENTITY returns the identity generated
			// by this insert and stores it in @id.
			string command = "INSERT INTO [TimeOffReason] (" + 
				"   Code," + 
				"   Description," + 
				"   IsActive," + 
				"   DisplayOrder," + 
				"   IsPaid," + 
				"   AllDayDuration," + 
				"   ForegroundColorValue," + 
				"   BackgroundColorValue," + 
				"   LastUpdated, " + 
				"   DateCreated" + 
				") VALUES" + 
				"	( " + 
				"   @code," + 
				"   @description," + 
				"   @isActive," + 
				"   @displayOrder," + 
				"   @isPaid," + 
				"   @allDayDuration," + 
				"   @foregroundColorValue," + 
				"   @backgroundColorValue," + 
				"   getdate(), " + 
				"   getdate()" + 
				") " + 
				"SET @id = SCOPE_IDENTITY() ";

			CommandWrapper wrapper = Sql.CreateCommand(command, connection);
			Sql.SetParameterSourceColumn(wrapper, "@code", Schema.TimeOffReason.Code);
			Sql.SetParameterSourceColumn(wrapper, "@description", Schema.TimeOffReason.Description);
			Sql.SetParameterSourceColumn(wrapper, "@isActive", Schema.TimeOffReason.IsActive);
			Sql.SetParameterSourceColumn(wrapper, "@displayOrder", Schema.TimeOffReason.DisplayOrder);
			Sql.SetParameterSourceColumn(wrapper, "@isPaid", Schema.TimeOffReason.IsPaid);
			Sql.SetParameterSourceColumn(wrapper, "@allDayDuration", Schema.TimeOffReason.AllDayDuration);
			Sql.SetParameterSourceColumn(wrapper, "@foregroundColorValue", Schema.TimeOffReason.ForegroundColorValue);
			Sql.SetParameterSourceColumn(wrapper, "@backgroundColorValue", Schema.TimeOffReason.BackgroundColorValue);

			// The output direction, together with OutputParameters below, makes the adapter write
			// the new identity into the row's ID column, where BulkSave reads it.
			Sql.SetParameterSourceColumn(wrapper, "@id", Schema.TimeOffReason.ID, ParameterDirection.Output);

			wrapper.Command.UpdatedRowSource = UpdateRowSource.OutputParameters;
			return wrapper;
		}

		/// <summary>
		/// Generates the batch delete command.
		/// </summary>
		/// <param name="connection">The connection.</param>
		/// <returns></returns>
		private CommandWrapper GenerateBatchDeleteCommand(ConnectionWrapper connection)
		{
			string command = "DELETE FROM [TimeOffReason] WHERE ID = @id ";

			CommandWrapper wrapper = Sql.CreateCommand(command, connection);
			Sql.SetParameterSourceColumn(wrapper, "@id", Schema.TimeOffReason.ID);

			// Nothing needs to be read back from a delete.
			wrapper.Command.UpdatedRowSource = UpdateRowSource.None;
			return wrapper;
		}
		#endregion

		#region Batch DataTable methods

		/// <summary>
		/// Creates the batch data table.
		/// </summary>
		/// <returns></returns>
		private DataTable CreateBatchDataTable()
		{
			// This column layout is shared by the batch adapter and the bulk copy. RowIndex comes
			// first and is removed for the bulk copy. DateCreated, LastUpdated and DBRowVersion
			// are not carried.
			DataTable output = new DataTable();

			Sql.AddColumn(output, BatchTableSchema.RowIndex);
			Sql.AddColumn(output, Schema.TimeOffReason.ID);
			Sql.AddColumn(output, Schema.TimeOffReason.Code);
			Sql.AddColumn(output, Schema.TimeOffReason.Description);
			Sql.AddColumn(output, Schema.TimeOffReason.IsActive);
			Sql.AddColumn(output, Schema.TimeOffReason.DisplayOrder);
			Sql.AddColumn(output, Schema.TimeOffReason.IsPaid);
			Sql.AddColumn(output, Schema.TimeOffReason.AllDayDuration);
			Sql.AddColumn(output, Schema.TimeOffReason.ForegroundColorValue);
			Sql.AddColumn(output, Schema.TimeOffReason.BackgroundColorValue);

			return output;
		}

		/// <summary>
		/// Adds the batch data table row.
		/// </summary>
		/// <param name="batchDataTable">The batch data table.</param>
		/// <param name="entity">The entity.</param>
		/// <returns></returns>
		private int AddBatchDataTableRow(DataTable batchDataTable, TimeOffReason entity)
		{
			// The index equals the row count before the add, giving 0, 1, 2 and so on; for
			// example, the third row gets 2. This keeps keys unique within one table.
			int output = batchDataTable.Rows.Count;
			DataRow row = batchDataTable.NewRow();

			Sql.Write(row, BatchTableSchema.RowIndex, output);
			Sql.Write(row, Schema.TimeOffReason.ID, entity.ID);
			Sql.Write(row, Schema.TimeOffReason.Code, entity.Code);
			Sql.Write(row, Schema.TimeOffReason.Description, entity.Description);
			Sql.Write(row, Schema.TimeOffReason.IsActive, entity.IsActive);
			Sql.Write(row, Schema.TimeOffReason.DisplayOrder, entity.DisplayOrder);
			Sql.Write(row, Schema.TimeOffReason.IsPaid, entity.IsPaid);
			Sql.Write(row, Schema.TimeOffReason.AllDayDuration, entity.AllDayDuration);
			Sql.Write(row, Schema.TimeOffReason.ForegroundColorValue, entity.ForegroundColorValue);
			Sql.Write(row, Schema.TimeOffReason.BackgroundColorValue, entity.BackgroundColorValue);

			batchDataTable.Rows.Add(row);
			// Accepting changes makes the row Unchanged. That lets Delete leave it in the Deleted
			// state; an Added row would instead be removed outright. It also lets SetAdded and
			// SetModified run, since ADO.NET allows them only on Unchanged rows.
			row.AcceptChanges();

			// Deletion is checked before the ID, so any entity marked for deletion gets the
			// Deleted state whatever its ID.
			if (entity.MarkedForDeletion)
			{
				row.Delete(); //doing a delete on data table to send to the adapter for batch deletes
			}
			else if (entity.ID == 0)
				row.SetAdded();
			else
				row.SetModified();

			// The returned index is the key BulkSave stores in updateDictionary and later reads
			// back from the RowIndex column.
			return output;
		}
		#endregion
	}
}
