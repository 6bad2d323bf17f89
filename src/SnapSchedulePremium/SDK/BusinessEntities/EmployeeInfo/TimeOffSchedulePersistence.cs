/*
 * Maps TimeOffSchedule entities to and from the TimeOffSchedule table through one persistence
 * object per thread. Reads go through ReadDictionary, which builds a SELECT, runs it and turns
 * each row into an entity with PopulateDictionary; a cached-dictionary path exists, but
 * UseDictionary returns false, so every read queries the database. Saves funnel into BulkSave,
 * which either sends 50 or more new entities through SqlBulkCopy and infers their IDs from the
 * table's highest ID, or builds an in-memory batch table whose row states drive insert, update and
 * delete commands through an adapter. Afterwards, IDs are written back to the entities, dirty
 * flags are cleared, and activity and deletion logs are saved.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedulePremium.SDK.Schema;
using TORSATRA.SqlDriver.SDK;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.EmployeeInfo
{
    internal class TimeOffSchedulePersistence : BaseEntityPersistence
    {
        #region singleton

        /// <summary>
        /// Cache of loaded entities keyed by ID; it belongs to the per-thread instance and is only
        /// filled by GetDictionary, so it stays null while UseDictionary is false.
        /// </summary>
        private Dictionary<int, TimeOffSchedule> dictionary = null;

        /// <summary>
        /// Each thread sees its own copy of this field, so Instance creates one object per thread
        /// lazily and needs no locking; objects are not shared across threads.
        /// </summary>
        [ThreadStatic()]
        private static TimeOffSchedulePersistence instance;

        public static TimeOffSchedulePersistence Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new TimeOffSchedulePersistence();
                }
                return instance;
            }
        }

        /// <summary>
        /// Clears only the calling thread's instance; the next Instance access builds a fresh
        /// object with an empty cache.
        /// </summary>
        public static void KillInstance()
        {
            if (instance != null)
            {
                instance = null;
            }
        }

        #endregion

        #region state
        /// <summary>
        /// Hard-coded to false, so every cache branch in this class is skipped and reads and saves
        /// take the direct database paths.
        /// </summary>
        private bool UseDictionary
        {
            get
            {
                return false;
            }
        }

        #endregion

        #region dictionary handling

        /// <summary>
        /// Fails if called while the cache flag is off; otherwise it reloads the full table when
        /// the base class reports that a refresh is needed, judged by the LastUpdated column, or
        /// when nothing has been loaded yet.
        /// </summary>
        private Dictionary<int, TimeOffSchedule> GetDictionary(ConnectionWrapper connection)
        {
            if (!UseDictionary)
            {
                ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called."); 
            }

            // if dictionary needs refreshing or needs loading for first time
            // load by all.
            if (CheckIfDictionaryNeedsRefreshing(Schema.TimeOffSchedule.LastUpdated) || dictionary == null)
            {
                dictionary = ReadDictionary(connection);
            }

            // return the dictionary..
            return dictionary;

        }

        /// <summary>
        /// ID 0 and an empty field name select every row of the table.
        /// </summary>
        private Dictionary<int, TimeOffSchedule> ReadDictionary(ConnectionWrapper connection)
        {
            return ReadDictionary(connection, 0, string.Empty, string.Empty);
        }

        private Dictionary<int, TimeOffSchedule> ReadDictionary(ConnectionWrapper connection, int id)
        {
            return ReadDictionary(connection, id, string.Empty, string.Empty);
        }

        /// <summary>
        /// Joins the IDs with ", ", each formatted by Formatter.FormatInteger, e.g. [3, 7, 12]
        /// becomes "3, 7, 12", then reads with no single ID so the IN filter applies.
        /// </summary>
        private Dictionary<int, TimeOffSchedule> ReadDictionary(ConnectionWrapper connection, string parentIDFieldName, List<int> parentIDList)
        {
            string parentIDListString = string.Empty;

            foreach (int parentID in parentIDList)
            {
                if (parentIDListString.Length > 0)
                {
                    parentIDListString += ", ";
                }
                
                parentIDListString += Formatter.FormatInteger(parentID);
            }

            return ReadDictionary(connection, 0, parentIDFieldName, parentIDListString);
        }

        private Dictionary<int, TimeOffSchedule> ReadDictionary(ConnectionWrapper connection, int id, string parentIDFieldName, string parentIDListString)
        {
            string query = string.Empty;

            query += "SELECT * FROM [TimeOffSchedule] ";

            if (id != 0)
            {
                query += "WHERE [TimeOffSchedule].ID = @id ";
            }
            else if (parentIDFieldName.Length > 0)
            {
                // The field name and ID list become part of the SQL text itself rather than
                // parameters.
                query += String.Format("WHERE [TimeOffSchedule].{0} IN ({1}) ", parentIDFieldName, parentIDListString);
            }

            CommandWrapper command = Sql.CreateCommand(query, connection);

            // The parameter is added only in the case where the query text references @id.
            if (id != 0)
            {
                command.AddParameter("@id", SqlDbType.Int).Value = id;
            }

            DataSet dataSet = Sql.ExecuteDataSet(command);
            // Only the first table of the result set is used.
            Dictionary<int, TimeOffSchedule> newDictionary = new Dictionary<int, TimeOffSchedule>();
            // OK populate the dictionary from the specified tables..
            PopulateDictionary(newDictionary, connection, Sql.GetTable(dataSet, 0));
            
            return newDictionary;
        }

        /// <summary>
        /// Turns each row into a new entity and adds it under its ID; a null table leaves the
        /// dictionary unchanged.
        /// </summary>
        internal void PopulateDictionary(Dictionary<int, TimeOffSchedule> dictionary, ConnectionWrapper connection, DataTable table)
        {
            if (table != null)
            {
                foreach (DataRow dataRow in table.Rows)
                {
                    TimeOffSchedule entity = new TimeOffSchedule();

                    entity.ID = Sql.ReadInt(dataRow, Schema.TimeOffSchedule.ID);
                    // Employee and TimeOffReason are created from just the stored foreign-key IDs
                    // passed to their constructors; nothing more about them is loaded here.
                    entity.Employee = new Employee(Sql.ReadInt(dataRow, Schema.TimeOffSchedule.EmployeeID));
                    entity.Date = Sql.ReadDateTime(dataRow, Schema.TimeOffSchedule.Date);
                    entity.StartTime = Sql.ReadTime(dataRow, Schema.TimeOffSchedule.StartTime);
                    entity.TimeOffReason = new TimeOffReason(Sql.ReadInt(dataRow, Schema.TimeOffSchedule.TimeOffReasonID));
                    entity.Duration = Sql.ReadInt(dataRow, Schema.TimeOffSchedule.Duration);
                    entity.Notes = Sql.ReadString(dataRow, Schema.TimeOffSchedule.Notes);
                    entity.DateCreated = Sql.ReadDateTime(dataRow, Schema.TimeOffSchedule.DateCreated);
                    entity.LastUpdated = Sql.ReadDateTime(dataRow, Schema.TimeOffSchedule.LastUpdated);
                    entity.DBRowVersion = Sql.ReadBinary(dataRow, Schema.TimeOffSchedule.DBRowVersion);
                    // Freshly read values match the database, so the entity starts clean.
                    entity.IsDirty = false;

                    // When the same ID appears twice, the first row wins and later ones are
                    // skipped rather than throwing.
                    if (!dictionary.ContainsKey(entity.ID))
                    {
                        dictionary.Add(entity.ID, entity);
                    }
                }
            }
        }
        #endregion
        #region read

        /// <summary>
        /// Never returns null: ID 0, or an ID with no matching row, yields a new, unpopulated
        /// TimeOffSchedule.
        /// </summary>
        internal TimeOffSchedule Read(ConnectionWrapper connection, int id)
        {
            TimeOffSchedule entity = new TimeOffSchedule();

            if (id != 0)
            {
                if (UseDictionary)
                {
                    Dictionary<int, TimeOffSchedule> dictionary = GetDictionary(connection);
                    if (dictionary.ContainsKey(id))
                    {
                        // Hands out a clone, not the cached object, and marks it clean.
                        entity = dictionary[id].Clone();
                        entity.IsDirty = false;
                    }
                }
                else
                {
                    // The dictionary is freshly built for this call, so its entity is returned
                    // directly without cloning.
                    Dictionary<int, TimeOffSchedule> newDictionary = ReadDictionary(connection, id);

                    if (newDictionary.ContainsKey(id))
                    {
                        entity = newDictionary[id];
                    }
                }
            }

            return entity;
        }

        /// <summary>
        /// Returns every row of the table; on the active path this is a full SELECT with no filter.
        /// </summary>
        internal List<TimeOffSchedule> ReadAll(ConnectionWrapper connection)
        {
            List<TimeOffSchedule> list = new List<TimeOffSchedule>();

            if (UseDictionary)
            {
                // work on dictionary..
                Dictionary<int, TimeOffSchedule> dictionary = GetDictionary(connection);

                foreach (TimeOffSchedule dictionaryObject in dictionary.Values)
                {
                    // Each cached entry is cloned so callers never receive the cached objects
                    // themselves.
                    TimeOffSchedule entity = dictionaryObject.Clone();
                    entity.IsDirty = false;
                    list.Add(entity);
                }

            }
            else

            {
                // no dictionary.. just read all from database..
                Dictionary<int, TimeOffSchedule> newDictionary = ReadDictionary(connection);
                list.AddRange(newDictionary.Values);
            }

            return list;
        }

        #endregion
        #region populate

        /// <summary>
        /// Fills an existing entity from one row with the same mapping as PopulateDictionary; a
        /// null row is rejected, and the entity ends clean.
        /// </summary>
        internal void Populate(TimeOffSchedule entity, ConnectionWrapper connection, DataRow row)
        {
            // validate parameters...
            ArgumentValidation.CheckNull(row, "row");

            // proceed..
            entity.ID = Sql.ReadInt(row, Schema.TimeOffSchedule.ID);
            entity.Employee = new Employee(Sql.ReadInt(row, Schema.TimeOffSchedule.EmployeeID));
            entity.Date = Sql.ReadDateTime(row, Schema.TimeOffSchedule.Date);
            entity.StartTime = Sql.ReadTime(row, Schema.TimeOffSchedule.StartTime);
            entity.TimeOffReason = new TimeOffReason(Sql.ReadInt(row, Schema.TimeOffSchedule.TimeOffReasonID));
            entity.Duration = Sql.ReadInt(row, Schema.TimeOffSchedule.Duration);
            entity.Notes = Sql.ReadString(row, Schema.TimeOffSchedule.Notes);
            entity.DateCreated = Sql.ReadDateTime(row, Schema.TimeOffSchedule.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, Schema.TimeOffSchedule.LastUpdated);
            entity.DBRowVersion = Sql.ReadBinary(row, Schema.TimeOffSchedule.DBRowVersion);
            entity.IsDirty = false;
        }

        /// <summary>
        /// Same mapping as Populate except that Employee and TimeOffReason are left as they are on
        /// the entity.
        /// </summary>
        internal void PopulateNoChildren(TimeOffSchedule entity, DataRow row)
        {
            // validate parameters...
            ArgumentValidation.CheckNull(row, "row");

            // proceed..
            entity.ID = Sql.ReadInt(row, Schema.TimeOffSchedule.ID);
            entity.Date = Sql.ReadDateTime(row, Schema.TimeOffSchedule.Date);
            entity.StartTime = Sql.ReadTime(row, Schema.TimeOffSchedule.StartTime);
            entity.Duration = Sql.ReadInt(row, Schema.TimeOffSchedule.Duration);
            entity.Notes = Sql.ReadString(row, Schema.TimeOffSchedule.Notes);
            entity.DateCreated = Sql.ReadDateTime(row, Schema.TimeOffSchedule.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, Schema.TimeOffSchedule.LastUpdated);
            entity.DBRowVersion = Sql.ReadBinary(row, Schema.TimeOffSchedule.DBRowVersion);
            entity.IsDirty = false;
        }

        #endregion
		#region state change routines

		/// <summary>
		/// Wraps the single entity in a list so it takes the same path as batch saves; a one-item
		/// list is below the bulk threshold, so this always uses the adapter path.
		/// </summary>
		internal bool Save(ConnectionWrapper connection, TimeOffSchedule entity)
		{
            List<TimeOffSchedule> entities = new List<TimeOffSchedule>();
            entities.Add(entity);
            return BulkSave(connection, entities);
		}

        internal bool BulkSave(ConnectionWrapper connection, List<TimeOffSchedule> entities)
        {
            // Starts true, so the following check always passes; each later step can only turn it
            // false.
            bool result = true;

            if (result)
            {
				// Bulk copy is used only when the whole list qualifies; a mixed list goes entirely
				// through the adapter.
				if (IsBulkInsertable(entities))
				{
					result &= BulkInsert(connection, entities);
				}
				else
				{
					// Maps each batch row's RowIndex to its entity so IDs and dirty flags can be
					// written back after the adapter runs.
					Dictionary<int, TimeOffSchedule> updateDictionary = new Dictionary<int,TimeOffSchedule>();

					// IDs queued for deletion; it removes repeated deletes from the batch and
					// later drives the deletion log records.
					List<int> deletedIDList = new List<int>();
					// Entities matching none of the three cases below, such as a new entity marked
					// for deletion or an unchanged existing one, get no batch row and keep their
					// state.
					DataTable batchDataTable = this.CreateBatchDataTable();

					// Populate the batch data table.
					foreach (TimeOffSchedule entity in entities)
					{
						// In order to be included in the batch for insertion, deletion, or update:
						// for insertions, the ID must be 0 and MarkedForDeletion must be false,
						// for deletions, the ID must not be 0 and MarkedForDeletion must be true,
						// for updates, the ID must not be 0 and MarkedForDeletion must be false and IsDirty must be true.
						if (entity.ID == 0 && entity.MarkedForDeletion == false ||
							entity.ID != 0 && entity.MarkedForDeletion == true ||
							entity.ID != 0 && entity.MarkedForDeletion == false && entity.IsDirty == true)
						{
							// Check whether this is a delete, and if this ID has already been marked
							// for deletion previously.  This will be the case if the same object instance
							// was listed more than once in the entities array.
							// In that case, skip processing.
							if (!deletedIDList.Contains(entity.ID))
							{
								// Add a row to the batch data table, and put the new row index
								// value and reference to the entity in the batch update dictionary.
								int rowIndex = this.AddBatchDataTableRow(batchDataTable, entity);
								// Row indexes are the table's row count at insert time (0, 1,
								// 2...), so keys never repeat. Only nonzero IDs enter
								// deletedIDList, so new entities always pass the check above,
								// while any later entity whose ID was already queued for deletion,
								// whether update or delete, is skipped.
								updateDictionary.Add(rowIndex, entity);

								// Record the ID of deleted rows in deletedIDList.
								if (entity.MarkedForDeletion)
								{
									deletedIDList.Add(entity.ID);
								}
							}
						}
					}

					// With nothing to save, no command runs, no log is written and the result
					// stays true.
					if (updateDictionary.Count > 0)
					{
						// The adapter picks the insert, update or delete command for each row from
						// its RowState as set in AddBatchDataTableRow.
						AdapterWrapper adapter = Sql.CreateAdapter(batchDataTable);

						// set each insert / update / delete command properties..
						adapter.SetInsertCommand(GenerateBatchInsertCommand(connection));
						adapter.SetUpdateCommand(GenerateBatchUpdateCommand(connection));
						adapter.SetDeleteCommand(GenerateBatchDeleteCommand(connection));

						// execute the adapter...
						result &= Sql.ExecuteAdapter(adapter);

						// IDs, dirty flags and logs are updated only when the adapter run as a
						// whole succeeded.
						if (result)
						{
							// Start a new activity log.
							if (RecordActivity)
							{
								StartActivityLog();
							}
							// read the results back from the adapter...

                            foreach (DataRow row in batchDataTable.Rows)
                            {
                                // process the result...
                                if (!row.HasErrors)
                                {
                                    // RowIndex survives the round trip and identifies which entity
                                    // the row came from.
                                    int rowIndex = Sql.ReadInt(row, BatchTableSchema.RowIndex);

                                    // work out which update object this refers to from the index number..
                                    if (updateDictionary.ContainsKey(rowIndex))
                                    {
                                        // Record entry in activity log.
                                        if (RecordActivity)
                                        {
                                            // Logged before the ID is overwritten, so the entry
                                            // carries the old ID (0 for an insert) and the ID now
                                            // in the row.
                                            AddActivityLogEntry(updateDictionary[rowIndex], "TimeOffSchedule", updateDictionary[rowIndex].ID, Sql.ReadInt(row, Schema.TimeOffSchedule.ID));
                                        }
                                        // Get the new ID value.
                                        updateDictionary[rowIndex].ID = Sql.ReadInt(row, Schema.TimeOffSchedule.ID);
                                        // Beware - if the entity being saved is a component part
                                        // of another entity, then the entity being saved may create
                                        // its own batch rows for insertion and for updating, and return
                                        // those same row index values, potentially replacing existing objects
                                        // in the dictionary.
                                        updateDictionary[rowIndex].IsDirty = false;
                                    }
                                    else
                                    {
                                        // Every row was added alongside a dictionary entry, so an
                                        // unknown index breaks that pairing and is treated as a
                                        // failure.
                                        ArgumentValidation.Fail("The dictionary [updateDictionary] does not contain a key for rowIndex [{0}].", rowIndex);
                                    }
                                }
                                else
                                {
                                    // Check whether this is a delete.
                                    if (row.RowState == DataRowState.Deleted)
                                    {
                                        // Get the old ID value.
                                        int iD = Sql.ReadInt(row, Schema.TimeOffSchedule.ID, DataRowVersion.Original);
                                        // Check whether this was recorded in deleted IDs list.
                                        if (deletedIDList.Contains(iD))
                                        {
                                            // Now remove from deletedIDList.
                                            deletedIDList.Remove(iD);
                                        }
                                    }
                                }
                            }
							// Save activity log if one has been used.
							if (RecordActivity)
							{
								// Deletes do not change an ID, so each entity marked for deletion
								// is logged with the same old and new ID. The deletion log below
								// covers only IDs still in deletedIDList, since deleted rows that
								// came back with errors were taken off it. A deleted row's current
								// values cannot be read, which is why the original version
								// supplies its ID.
								foreach (TimeOffSchedule entity in entities)
								{
									if (entity.MarkedForDeletion)
									{
										AddActivityLogEntry(entity, "TimeOffSchedule", entity.ID, entity.ID);
									}
								}
								// A failed log save turns the overall result false even though the
								// adapter changes were already executed.
								result &= SaveActivityLog(connection);
							}
							// Create log records for deleted objects.
							result &= CreateDeletedDatabaseUpdatedLogRecords(connection, "TimeOffSchedule", deletedIDList);
                            
                            // Forge the state of the dictionary by manually refreshing the
                            // the last refreshed time, if applicable..
                            if (this.UseDictionary)
                            {
                                // Never reached while UseDictionary returns false.
                                this.ResetDictionaryLastRefreshed();
                            }

                        }
                    }
                }
            }

            return result;
        }

		/// <summary>
		/// Inserts through SqlBulkCopy and infers the new IDs instead of reading them back: it
		/// records the table's highest ID, copies the rows, and succeeds only if the highest ID
		/// rose by exactly the entity count. Entities then get consecutive IDs in list order, e.g.
		/// a maximum of 100 and 60 entities must give 160, with the first entity assigned 101 and
		/// the last 160.
		/// </summary>
		private bool BulkInsert(ConnectionWrapper connection, List<TimeOffSchedule> entities)
		{
			bool result = true;

			// Read before the copy; the ID arithmetic below depends on this value.
			int maxID = GetMaxID(connection, "TimeOffSchedule");

			if (result)
			{
				// Populate data table.
				DataTable dataTable = this.CreateBatchDataTable();

				foreach (TimeOffSchedule entity in entities)
				{
					AddBatchDataTableRow(dataTable, entity);
				}

				// Remove 'RowIndex' column for bulk insert.
				dataTable.Columns.Remove("RowIndex");

				// The bulk copy runs on the wrapper's underlying connection under the transaction
				// returned by TransactionWrapper.GetTransaction(), with a 180-second timeout.
				using (SqlBulkCopy sqlBulkCopy = new SqlBulkCopy(connection.Connection, SqlBulkCopyOptions.Default, TransactionWrapper.GetTransaction()))
				{
					// Only the ID column and the six data columns are mapped; DateCreated and
					// LastUpdated are not supplied by this copy.
					sqlBulkCopy.BulkCopyTimeout = 180;
					sqlBulkCopy.DestinationTableName = "TimeOffSchedule";

					sqlBulkCopy.ColumnMappings.Add(Schema.TimeOffSchedule.ID.Name, Schema.TimeOffSchedule.ID.Name);
					sqlBulkCopy.ColumnMappings.Add(Schema.TimeOffSchedule.EmployeeID.Name, Schema.TimeOffSchedule.EmployeeID.Name);
					sqlBulkCopy.ColumnMappings.Add(Schema.TimeOffSchedule.Date.Name, Schema.TimeOffSchedule.Date.Name);
					sqlBulkCopy.ColumnMappings.Add(Schema.TimeOffSchedule.StartTime.Name, Schema.TimeOffSchedule.StartTime.Name);
					sqlBulkCopy.ColumnMappings.Add(Schema.TimeOffSchedule.TimeOffReasonID.Name, Schema.TimeOffSchedule.TimeOffReasonID.Name);
					sqlBulkCopy.ColumnMappings.Add(Schema.TimeOffSchedule.Duration.Name, Schema.TimeOffSchedule.Duration.Name);
					sqlBulkCopy.ColumnMappings.Add(Schema.TimeOffSchedule.Notes.Name, Schema.TimeOffSchedule.Notes.Name);
					
					sqlBulkCopy.WriteToServer(dataTable);
					sqlBulkCopy.Close();
				}

				int maxIDAfterInsert = GetMaxID(connection, "TimeOffSchedule");

				// Any other increase, for example from rows inserted concurrently, makes the
				// inferred IDs unreliable, so the result is false and no IDs are assigned.
				result = (maxIDAfterInsert == maxID + entities.Count);
			}

			if (result)
			{
				// Start a new activity log.
				if (RecordActivity)
				{
					StartActivityLog();
				}
				
				for (int i = 0; i < entities.Count; i++)
				{
					// The index i gives the entity's position, so the list order must match the
					// order in which the rows were inserted.
					int iD = maxID + i + 1;
					// Record entry in activity log.
					if (RecordActivity)
					{
						// The old ID here is always 0, since IsBulkInsertable admitted only new
						// entities.
						AddActivityLogEntry(entities[i], "TimeOffSchedule", entities[i].ID, iD);
					}
					entities[i].ID = iD;
					entities[i].IsDirty = false;
				}

				// Save activity log if one has been used.
				if (RecordActivity)
				{
					result &= SaveActivityLog(connection);
				}
			}

			// Forge the state of the dictionary by manually refreshing the
			// the last refreshed time, if applicable..
			if (this.UseDictionary)
			{
				this.ResetDictionaryLastRefreshed();
			}

			return result;
		}
		
		/// <summary>
		/// Requires at least 50 entities, all new (ID 0) and none marked for deletion. An empty
		/// list or a list of 49 returns false, and so does a single existing or deleted entity
		/// anywhere in the list.
		/// </summary>
		private bool IsBulkInsertable(List<TimeOffSchedule> entities)
		{
			if (entities.Count < 50)
			{
				return false;
			}
			else
			{
				foreach (TimeOffSchedule entity in entities)
				{
					if (entity.ID != 0 || entity.MarkedForDeletion)
					{
						return false;
					}
				}

				return true;
			}
		}

		#endregion
        #region additional routines for storing business logic

        #region record activity

        /// <summary>
        /// Constant true, so every successful save starts, fills and saves an activity log.
        /// </summary>
        private bool RecordActivity
        {
            get { return true; }
        }

        #endregion

        #endregion
        #region batch processor routines

        /// <summary>
        /// Matches on ID alone and stamps LastUpdated with the server time; DateCreated is left as
        /// stored, and the DBRowVersion read into entities plays no part here.
        /// </summary>
        private CommandWrapper GenerateBatchUpdateCommand(ConnectionWrapper connection)
        {
            // UPDATE Command
            string sql = "UPDATE [TimeOffSchedule] " +
                    	 "SET " +
                    	 "    EmployeeID = @employeeID, " +
                    	 "    Date = @date, " +
                    	 "    StartTime = @startTime, " +
                    	 "    TimeOffReasonID = @timeOffReasonID, " +
                    	 "    Duration = @duration, " +
                    	 "    Notes = @notes, " +
                    	 "    LastUpdated = getdate() " +
                    	 "WHERE ID = @id";
            CommandWrapper command = Sql.CreateCommand(sql, connection);
            Sql.SetParameterSourceColumn(command, "@employeeID", Schema.TimeOffSchedule.EmployeeID);
            Sql.SetParameterSourceColumn(command, "@date", Schema.TimeOffSchedule.Date);
            Sql.SetParameterSourceColumn(command, "@startTime", Schema.TimeOffSchedule.StartTime);
            Sql.SetParameterSourceColumn(command, "@timeOffReasonID", Schema.TimeOffSchedule.TimeOffReasonID);
            Sql.SetParameterSourceColumn(command, "@duration", Schema.TimeOffSchedule.Duration);
            Sql.SetParameterSourceColumn(command, "@notes", Schema.TimeOffSchedule.Notes);
            Sql.SetParameterSourceColumn(command, "@id", Schema.TimeOffSchedule.ID);

            // Nothing is copied back into the batch row after an update.
            command.Command.UpdatedRowSource = UpdateRowSource.None;

            return command;
        }

        private CommandWrapper GenerateBatchInsertCommand(ConnectionWrapper connection)
        {
            // INSERT Command
            string sql = "INSERT INTO [TimeOffSchedule] " +
                    	 "( " +
                    	 "    EmployeeID, " +
                    	 "    Date, " +
                    	 "    StartTime, " +
                    	 "    TimeOffReasonID, " +
                    	 "    Duration, " +
                    	 "    Notes, " +
                    	 "    LastUpdated, " +
                    	 "    DateCreated " +
                    	 ") " +
                    	 "VALUES" +
                    	 "( " +
                    	 "    @employeeID, " +
                    	 "    @date, " +
                    	 "    @startTime, " +
                    	 "    @timeOffReasonID, " +
                    	 "    @duration, " +
                    	 "    @notes, " +
                    	 "    getdate(), " +
                    	 "    getdate() " +
                    	 ") " +
                    	 "SET @id = SCOPE_IDENTITY() ";
            CommandWrapper command = Sql.CreateCommand(sql, connection);
            Sql.SetParameterSourceColumn(command, "@employeeID", Schema.TimeOffSchedule.EmployeeID);
            Sql.SetParameterSourceColumn(command, "@date", Schema.TimeOffSchedule.Date);
            Sql.SetParameterSourceColumn(command, "@startTime", Schema.TimeOffSchedule.StartTime);
            Sql.SetParameterSourceColumn(command, "@timeOffReasonID", Schema.TimeOffSchedule.TimeOffReasonID);
            Sql.SetParameterSourceColumn(command, "@duration", Schema.TimeOffSchedule.Duration);
            Sql.SetParameterSourceColumn(command, "@notes", Schema.TimeOffSchedule.Notes);
            Sql.SetParameterSourceColumn(command, "@id", Schema.TimeOffSchedule.ID, ParameterDirection.Output);

            // Copies @id into the row's ID column, which the result loop reads to give the entity
            // its new ID.
            command.Command.UpdatedRowSource = UpdateRowSource.OutputParameters;

            return command;
        }

        /// <summary>
        /// Deletes by ID only; no other column is compared.
        /// </summary>
        private CommandWrapper GenerateBatchDeleteCommand(ConnectionWrapper connection)
        {
            // DELETE Command
            string sql = "DELETE FROM [TimeOffSchedule] " +
                    	 "WHERE ID = @id ";
            CommandWrapper command = Sql.CreateCommand(sql, connection);
            Sql.SetParameterSourceColumn(command, "@id", Schema.TimeOffSchedule.ID);

            command.Command.UpdatedRowSource = UpdateRowSource.None;

            return command;
        }

        /// <summary>
        /// Holds the RowIndex bookkeeping column plus ID and the six writable fields; the
        /// timestamps are left to the SQL commands.
        /// </summary>
        private DataTable CreateBatchDataTable()
        {
            DataTable batchDataTable = new DataTable();
            Sql.AddColumn(batchDataTable, BatchTableSchema.RowIndex);
			Sql.AddColumn(batchDataTable, Schema.TimeOffSchedule.ID);
			Sql.AddColumn(batchDataTable, Schema.TimeOffSchedule.EmployeeID);
			Sql.AddColumn(batchDataTable, Schema.TimeOffSchedule.Date);
			Sql.AddColumn(batchDataTable, Schema.TimeOffSchedule.StartTime);
			Sql.AddColumn(batchDataTable, Schema.TimeOffSchedule.TimeOffReasonID);
			Sql.AddColumn(batchDataTable, Schema.TimeOffSchedule.Duration);
			Sql.AddColumn(batchDataTable, Schema.TimeOffSchedule.Notes);
			
            return batchDataTable;
        }

        private int AddBatchDataTableRow(DataTable batchDataTable, TimeOffSchedule entity)
        {
            // The index is taken before the row is added, so it equals the row's position in the
            // table.
            int rowIndex = batchDataTable.Rows.Count;

            // Employee and TimeOffReason are dereferenced for their IDs, so both must be set on
            // the entity.
            DataRow row = batchDataTable.NewRow();
            Sql.Write(row, BatchTableSchema.RowIndex, rowIndex);
			Sql.Write(row, Schema.TimeOffSchedule.ID, entity.ID);
			Sql.Write(row, Schema.TimeOffSchedule.EmployeeID, entity.Employee.ID);
			Sql.Write(row, Schema.TimeOffSchedule.Date, entity.Date);
			Sql.Write(row, Schema.TimeOffSchedule.StartTime, entity.StartTime);
			Sql.Write(row, Schema.TimeOffSchedule.TimeOffReasonID, entity.TimeOffReason.ID);
			Sql.Write(row, Schema.TimeOffSchedule.Duration, entity.Duration);
			Sql.Write(row, Schema.TimeOffSchedule.Notes, entity.Notes);
            batchDataTable.Rows.Add(row);
            // AcceptChanges makes the row Unchanged first: SetAdded and SetModified work only on
            // Unchanged rows, and deleting a row still in the Added state would remove it outright
            // instead of leaving a Deleted row for the adapter.
            row.AcceptChanges();
            // Deletion takes precedence over the ID check, so a marked entity always becomes a
            // delete row; otherwise ID 0 means insert and any other ID means update.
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

            return rowIndex;
        }

        #endregion
    }
}
