using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.EmployeeInfo;
using EmpInfo = TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.EmployeeInfo;
using Sch = TORSATRA.SnapSchedulePremium.SDK.Schema;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo
{
    /// <summary>
    /// Shift Assignment Persistence class.
    /// </summary>
    internal class ShiftAssignmentPersistence : BaseEntityPersistence
    {
        #region Instance

        /// <summary>
        /// Internal dictionary that holds the ShiftAssignment objects.
        /// </summary>
        private Dictionary<int, ShiftAssignment> dictionary;

        /// <summary>
        /// The singleton instance of this PersistenceFrameWork.
        /// </summary>
        [ThreadStatic]
        private static ShiftAssignmentPersistence instance;

        /// <summary>
        /// Initializes a new instance of the <see cref="ShiftAssignmentPersistence"/> class.
        /// </summary>
        public ShiftAssignmentPersistence()
        {
        }

        /// <summary>
        /// Accessor for the single instance of this class.
        /// </summary>
        public static ShiftAssignmentPersistence Instance
        {
            get
            {
                // [ThreadStatic] gives each thread its own instance. The lazy creation here
                // therefore needs no lock, and KillInstance clears only the calling thread's copy.
                if (instance == null)
                {
                    instance = new ShiftAssignmentPersistence();
                }
                return instance;
            }
        }

        /// <summary>
        /// Nullifies the singleton instance.
        /// </summary>
        public static void KillInstance()
        {
            if (instance != null)
            {
                instance = null;
            }
        }

        /// <summary>
        /// Gets a value indicating whether to use dictionary.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if the instance should use dictionary otherwise, <c>false</c>.
        /// </value>
        private bool UseDictionary
        {
            get
            {
                // This is always false, so Read and ReadAll query the database every time and
                // GetDictionary is never reached. Returning true switches reads to the cached
                // dictionary and makes saves reset its refresh time.
                return false;
            }
        }

        /// <summary>
        /// Gets the dictionary.
        /// </summary>
        /// <returns>The memory representation of the table.</returns>
        private Dictionary<int, ShiftAssignment> GetDictionary(ConnectionWrapper connection)
        {
            if (!UseDictionary)
            {
                ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
            }
            // The dictionary is reloaded on first use, or when the LastUpdated check reports a
            // change to the table.
            if (CheckIfDictionaryNeedsRefreshing(Sch.ShiftAssignment.LastUpdated) || dictionary == null)
            {
                dictionary = ReadDictionary(connection);
            }
            return dictionary;
        }

        /// <summary>
        /// Reads the dictionary.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <returns>A Dictionary of Entity objects.</returns>
        private Dictionary<int, ShiftAssignment> ReadDictionary(ConnectionWrapper connection)
        {
            // An id of 0 and an empty field name leave out the WHERE clause, so every row is read.
            return ReadDictionary(connection, 0, string.Empty, string.Empty);
        }

        /// <summary>
        /// Reads the dictionary.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="id">The id.</param>
        /// <returns>A Dictionary of Entity objects.</returns>
        private Dictionary<int, ShiftAssignment> ReadDictionary(ConnectionWrapper connection, int id)
        {
            return ReadDictionary(connection, id, string.Empty, string.Empty);
        }

        /// <summary>
        /// Reads the dictionary.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="parentIDFieldName">Name of the parent ID field.</param>
        /// <param name="parentIDList">The parent ID list.</param>
        /// <returns>A Dictionary of Entity objects.</returns>
        private Dictionary<int, ShiftAssignment> ReadDictionary(ConnectionWrapper connection, string parentIDFieldName, List<int> parentIDList)
        {
            // Builds a comma-separated list; for example, IDs 3, 7 and 12 give "3, 7, 12".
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

        /// <summary>
        /// Reads the dictionary.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="id">The ID.</param>
        /// <param name="parentIDFieldName">Name of the parent ID field.</param>
        /// <param name="parentIDListString">The parent ID list string.</param>
        /// <returns>A Dictionary of Entity objects.</returns>
        private Dictionary<int, ShiftAssignment> ReadDictionary(ConnectionWrapper connection, int id, string parentIDFieldName, string parentIDListString)
        {
            // Create Sql string and CommandWrapper
            string sql = string.Empty;

            // Columns from ShiftAssignment table
            sql += "SELECT * FROM [ShiftAssignment] ";

            // Where
            if (id != 0)
            {
                // A nonzero id takes precedence over the parent filter.
                sql += "WHERE [ShiftAssignment].ID = @id ";
            }
            else if (parentIDFieldName.Length > 0)
            {
                sql += string.Format("WHERE [ShiftAssignment].{0} IN ({1}) ", parentIDFieldName, parentIDListString);
            }

            CommandWrapper command = Sql.CreateCommand(sql, connection);
            if (id != 0)
            {
                // The parameter is added only when the id filter is in the SQL.
                command.AddParameter("@id", System.Data.SqlDbType.Int).Value = id;
            }

            // Get data
            DataSet dataSet = Sql.ExecuteDataSet(command);

            // Create new dictionary
            Dictionary<int, ShiftAssignment> dictionary = new Dictionary<int, ShiftAssignment>();

            // Populate dictionary
            PopulateDictionary(dictionary, connection, Sql.GetTable(dataSet, 0));

            // Return dictionary
            return dictionary;
        }

        /// <summary>
        /// Populates the dictionary.
        /// </summary>
        /// <param name="dictionary">The dictionary.</param>
        /// <param name="connection">The connection.</param>
        /// <param name="table">The table.</param>
        internal void PopulateDictionary(Dictionary<int, ShiftAssignment> dictionary, ConnectionWrapper connection, DataTable table)
        {
            if (table != null)
            {
                ShiftAssignment entity;
                foreach (DataRow row in table.Rows)
                {
                    // Create empty entity
                    entity = new ShiftAssignment();

                    // Populate entity (no children)
                    entity.ID = Sql.ReadInt(row, Sch.ShiftAssignment.ID);
                    // Shift and Employee carry only their IDs here, while AssignmentReason and
                    // Skill are resolved through DefinitionPersistence for every row.
                    entity.Shift = new Shift(Sql.ReadInt(row, Sch.ShiftAssignment.ShiftID));
                    entity.Employee = new Employee(Sql.ReadInt(row, Sch.ShiftAssignment.EmployeeID));
                    entity.Date = Sql.ReadDateTime(row, Sch.ShiftAssignment.Date);
                    entity.IsOnCall = Sql.ReadBoolean(row, Sch.ShiftAssignment.IsOnCall);
                    entity.AssignmentReason = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, Sch.ShiftAssignment.AssignmentReason_DefID));
                    entity.Skill = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, Sch.ShiftAssignment.Skill_DefID));
                    entity.IsShiftAdjusted = Sql.ReadBoolean(row, Sch.ShiftAssignment.IsShiftAdjusted);
                    entity.AdjustedStartTime = Sql.ReadTime(row, Sch.ShiftAssignment.AdjustedStartTime);
                    entity.AdjustedDuration = Sql.ReadInt(row, Sch.ShiftAssignment.AdjustedDuration);
                    entity.AdjustedUnpaidDuration = Sql.ReadInt(row, Sch.ShiftAssignment.AdjustedUnpaidDuration);
                    entity.Notes = Sql.ReadString(row, Sch.ShiftAssignment.Notes);
                    entity.DateCreated = Sql.ReadDateTime(row, Sch.ShiftAssignment.DateCreated);
                    entity.LastUpdated = Sql.ReadDateTime(row, Sch.ShiftAssignment.LastUpdated);
                    entity.DBRowVersion = Sql.ReadBinary(row, Sch.ShiftAssignment.DBRowVersion);
                    // This is cleared after all the setters, so a freshly loaded entity is not
                    // treated as dirty by BulkSave.
                    entity.IsDirty = false;

                    // Add entity to dictionary
                    if (!dictionary.ContainsKey(entity.ID))
                    {
                        // When an ID repeats, the first row read is kept.
                        dictionary.Add(entity.ID, entity);
                    }
                }
            }
        }

        #endregion

        #region Reads

        /// <summary>
        /// Tries to read the specified ShiftAssignment object from the database.
        /// </summary>
        /// <param name="connection">The DB connection to use.</param>
        /// <param name="id">The ID of the entity to read from the database.</param>
        /// <returns>The ShiftAssignment object or an empty object if not found.</returns>
        internal ShiftAssignment Read(ConnectionWrapper connection, int id)
        {
            // A zero id or an ID that is not found returns this empty entity, never null; its ID
            // stays 0.
            ShiftAssignment entity = new ShiftAssignment();
            if (id != 0)
            {
                if (UseDictionary)
                {
                    // Check if [id] exists in dictionary
                    Dictionary<int, ShiftAssignment> dictionary = GetDictionary(connection);
                    if (dictionary.ContainsKey(id))
                    {
                        entity = dictionary[id].Clone();
                        entity.AssignmentReason = DefinitionPersistence.Instance.Read(connection, entity.AssignmentReason.ID);
                        entity.Skill = DefinitionPersistence.Instance.Read(connection, entity.Skill.ID);
                        entity.IsDirty = false;
                    }
                }
                else
                {
                    // Get the item with the specified ID
                    Dictionary<int, ShiftAssignment> dictionary = ReadDictionary(connection, id);
                    if (dictionary.ContainsKey(id))
                    {
                        entity = dictionary[id];
                    }
                }
            }
            return entity;
        }

        /// <summary>
        /// Reads all the ShiftAssignment objects in the database.
        /// </summary>
        /// <param name="connection">The DB connection to use.</param>
        /// <returns>A list of found ShiftAssignment objects.</returns>
        internal List<ShiftAssignment> ReadAll(ConnectionWrapper connection)
        {
            List<ShiftAssignment> list = new List<ShiftAssignment>();
            if (UseDictionary)
            {
                // Get all items in dictionary
                Dictionary<int, ShiftAssignment> dictionary = GetDictionary(connection);
                foreach (ShiftAssignment entityInList in dictionary.Values)
                {
                    ShiftAssignment entity = entityInList.Clone();
                    entity.AssignmentReason = DefinitionPersistence.Instance.Read(connection, entity.AssignmentReason.ID);
                    entity.Skill = DefinitionPersistence.Instance.Read(connection, entity.Skill.ID);
                    entity.IsDirty = false;
                    list.Add(entity);
                }
            }
            else
            {
                // Get all items
                Dictionary<int, ShiftAssignment> dictionary = ReadDictionary(connection);
                list.AddRange(dictionary.Values);
            }
            return list;
        }

        /// <summary>
        /// Populates an already created entity ShiftAssignment with data from a DataRow.
        /// The data is copied into the enity's fields.
        /// Child entities are set to blank empty new objects.
        /// </summary>
        /// <param name="entity">An empty entity object.</param>
        /// <param name="connection">The DB connection to use.</param>
        /// <param name="row">The DataRow to copy from.</param>
        internal void Populate(ShiftAssignment entity, ConnectionWrapper connection, DataRow row)
        {
            // Only row is checked; a null entity throws NullReferenceException at the first
            // assignment.
            ArgumentValidation.CheckNull(row, "row");

            entity.ID = Sql.ReadInt(row, Sch.ShiftAssignment.ID);
            entity.Shift = new Shift(Sql.ReadInt(row, Sch.ShiftAssignment.ShiftID));
            entity.Employee = new Employee(Sql.ReadInt(row, Sch.ShiftAssignment.EmployeeID));
            entity.Date = Sql.ReadDateTime(row, Sch.ShiftAssignment.Date);
            entity.IsOnCall = Sql.ReadBoolean(row, Sch.ShiftAssignment.IsOnCall);
            entity.AssignmentReason = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, Sch.ShiftAssignment.AssignmentReason_DefID));
            entity.Skill = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, Sch.ShiftAssignment.Skill_DefID));
            entity.IsShiftAdjusted = Sql.ReadBoolean(row, Sch.ShiftAssignment.IsShiftAdjusted);
            entity.AdjustedStartTime = Sql.ReadTime(row, Sch.ShiftAssignment.AdjustedStartTime);
            entity.AdjustedDuration = Sql.ReadInt(row, Sch.ShiftAssignment.AdjustedDuration);
            entity.AdjustedUnpaidDuration = Sql.ReadInt(row, Sch.ShiftAssignment.AdjustedUnpaidDuration);
            entity.Notes = Sql.ReadString(row, Sch.ShiftAssignment.Notes);
            entity.DateCreated = Sql.ReadDateTime(row, Sch.ShiftAssignment.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, Sch.ShiftAssignment.LastUpdated);
            entity.DBRowVersion = Sql.ReadBinary(row, Sch.ShiftAssignment.DBRowVersion);
            entity.IsDirty = false;
        }

        /// <summary>
        /// Populates an already created entity ShiftAssignment with data from a DataRow.
        /// The data is copied into the enity's fields.
        /// Does not touch child entities.
        /// </summary>
        /// <param name="entity">An empty entity object.</param>
        /// <param name="row">The DataRow to copy from.</param>
        internal void PopulateNoChildren(ShiftAssignment entity, DataRow row)
        {
            ArgumentValidation.CheckNull(row, "row");

            // Shift, Employee, AssignmentReason and Skill are left as they already are on the
            // entity.
            entity.ID = Sql.ReadInt(row, Sch.ShiftAssignment.ID);
            entity.Date = Sql.ReadDateTime(row, Sch.ShiftAssignment.Date);
            entity.IsOnCall = Sql.ReadBoolean(row, Sch.ShiftAssignment.IsOnCall);
            entity.IsShiftAdjusted = Sql.ReadBoolean(row, Sch.ShiftAssignment.IsShiftAdjusted);
            entity.AdjustedStartTime = Sql.ReadTime(row, Sch.ShiftAssignment.AdjustedStartTime);
            entity.AdjustedDuration = Sql.ReadInt(row, Sch.ShiftAssignment.AdjustedDuration);
            entity.AdjustedUnpaidDuration = Sql.ReadInt(row, Sch.ShiftAssignment.AdjustedUnpaidDuration);
            entity.Notes = Sql.ReadString(row, Sch.ShiftAssignment.Notes);
            entity.DateCreated = Sql.ReadDateTime(row, Sch.ShiftAssignment.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, Sch.ShiftAssignment.LastUpdated);
            entity.DBRowVersion = Sql.ReadBinary(row, Sch.ShiftAssignment.DBRowVersion);
            entity.IsDirty = false;
        }

        #endregion

        #region Writes

        /// <summary>
        /// Saves the specified ShiftAssignment object to the database.
        /// </summary>
        /// <param name="connection">The DB connection to use.</param>
        /// <param name="entity">The entity object to save to the database.</param>
        /// <returns>A boolean indicating success or failure.</returns>
        internal bool Save(ConnectionWrapper connection, ShiftAssignment entity)
        {
            // A one-entity list is always below the bulk threshold, so a single save always takes
            // the DataAdapter path.
            List<ShiftAssignment> list = new List<ShiftAssignment>();
            list.Add(entity);
            return BulkSave(connection, list);
        }

        /// <summary>
        /// Saves a list of ShiftAssignment objects to the database.
        /// </summary>
        /// <param name="connection">The DB connection to use.</param>
        /// <param name="entities">A list of ShiftAssignment objects to save to the database.</param>
        /// <returns>A boolean indicating success or failure.</returns>
        internal bool BulkSave(ConnectionWrapper connection, List<ShiftAssignment> entities)
        {
            // Assume success
            bool success = true;

            if (success)
            {
                if (IsBulkInsertable(entities))
                {
                    success &= BulkInsert(connection, entities);
                }
                else
                {
                    // Create batch DataTable
                    Dictionary<int, ShiftAssignment> updateDictionary = new Dictionary<int, ShiftAssignment>();
                    List<int> idsMarkedForDeletion = new List<int>();
                    DataTable batchDataTable = CreateBatchDataTable();
                    foreach (ShiftAssignment entity in entities)
                    {
                        // New, marked for deletion, or dirty
                        if ((entity.ID == 0 && !entity.MarkedForDeletion) || (entity.ID != 0 && entity.MarkedForDeletion) || (entity.ID != 0 && !entity.MarkedForDeletion && entity.IsDirty))
                        {
                            // Skip duplicates from being deleted multiple times
                            if (!idsMarkedForDeletion.Contains(entity.ID))
                            {
                                // Add row to DataTable
                                int rowIndex = AddBatchDataTableRow(batchDataTable, entity);

                                // Add item to update dictionary so when we update the DataSet we can check for errors
                                // Get RowIndex from the column in the table which is not autoincrement and not treated as primary key
                                updateDictionary.Add(rowIndex, entity);

                                // Add to the list so if we mark the same object for deletion multiple times we only process the first one.
                                if (entity.MarkedForDeletion)
                                {
                                    idsMarkedForDeletion.Add(entity.ID);
                                }
                            }
                        }
                    }

                    // With nothing new, dirty or deleted, the save returns true without touching
                    // the database or the activity log.
                    if (updateDictionary.Count > 0)
                    {
                        // Create DataAdapter
                        AdapterWrapper adapter = Sql.CreateAdapter(batchDataTable);
                        adapter.SetInsertCommand(GenerateBatchInsertCommand(connection));
                        adapter.SetUpdateCommand(GenerateBatchUpdateCommand(connection));
                        adapter.SetDeleteCommand(GenerateBatchDeleteCommand(connection));

                        // Update DataSet
                        success &= Sql.ExecuteAdapter(adapter);

                        if (success)
                        {
                            // Start activity logging
                            if (RecordActivity)
                            {
                                // Logging starts only after the adapter run succeeded, so a failed
                                // batch writes no activity entries.
                                StartActivityLog();
                            }

                            // Check Row Errors
                            foreach (DataRow row in batchDataTable.Rows)
                            {
                                // Rows without errors were written. The RowIndex column ties each
                                // row back to the entity that produced it, because skipped
                                // entities leave the entity list and the table out of step.
                                if (!row.HasErrors)
                                {
                                    int rowIndex = Sql.ReadInt(row, BatchTableSchema.RowIndex);
                                    if (updateDictionary.ContainsKey(rowIndex))
                                    {
                                        // Row update succeeded
                                        if (RecordActivity)
                                        {
                                            // This is logged before the ID is overwritten, so the
                                            // entry pairs the entity's pre-save ID (0 for an
                                            // insert) with the ID now stored.
                                            AddActivityLogEntry(updateDictionary[rowIndex], "ShiftAssignment", updateDictionary[rowIndex].ID, Sql.ReadInt(row, Sch.ShiftAssignment.ID));
                                        }

                                        // Update ShiftAssignment ID new items based on inserts
                                        updateDictionary[rowIndex].ID = Sql.ReadInt(row, Sch.ShiftAssignment.ID);
                                        // With IsDirty cleared, a later BulkSave skips this entity
                                        // unless it changes again.
                                        updateDictionary[rowIndex].IsDirty = false;
                                    }
                                    else
                                    {
                                        ArgumentValidation.Fail("The dictionary [updateDictionary] does not contain a key for rowIndex [{0}].", rowIndex);
                                    }
                                }
                                else if (row.RowState == DataRowState.Deleted)
                                {
                                    // Items that were not successfully deleted, prevent logging deletion.
                                    int id = Sql.ReadInt(row, Sch.ShiftAssignment.ID, DataRowVersion.Original);
                                    // A deleted row's current values cannot be read, which is why
                                    // the ID above comes from the Original version. Removing the
                                    // ID here means no DatabaseUpdatedLog record is written for a
                                    // delete that did not happen.
                                    if (idsMarkedForDeletion.Contains(id))
                                    {
                                        idsMarkedForDeletion.Remove(id);
                                    }
                                }
                            }

                            // Record activity log for deleted items
                            if (RecordActivity)
                            {
                                foreach (ShiftAssignment entity in entities)
                                {
                                    if (entity.MarkedForDeletion)
                                    {
                                        AddActivityLogEntry(entity, "ShiftAssignment", entity.ID, entity.ID);
                                    }
                                }

                                // Save activity log
                                success &= SaveActivityLog(connection);
                            }

                            // Create DatabaseUpdatedLog records.
                            success &= CreateDeletedDatabaseUpdatedLogRecords(connection, "ShiftAssignment", idsMarkedForDeletion);

                            // Reset dictionary refresh time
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
        /// Bulk insert records into the DB.
        /// </summary>
        /// <param name="connection">The DB connection to use.</param>
        /// <param name="entities">A list of ShiftAssignment objects to save to the database.</param>
        /// <returns>A boolean indicating success or failure.</returns>
        private bool BulkInsert(ConnectionWrapper connection, List<ShiftAssignment> entities)
        {
            // Assume success
            bool success = true;

            // Determine start ID
            int startID = GetMaxID(connection, "ShiftAssignment");

            if (success)
            {
                // Create batch DataTable
                DataTable batchDataTable = CreateBatchDataTable();
                foreach (ShiftAssignment entity in entities)
                {
                    AddBatchDataTableRow(batchDataTable, entity);
                }

                // Remove rowIndex column
                batchDataTable.Columns.Remove("RowIndex");

                // Perform Bulk Insert
                using (SqlBulkCopy bulkCopy = new SqlBulkCopy(connection.Connection, SqlBulkCopyOptions.Default, TransactionWrapper.GetTransaction()))
                {
                    // This is the number of seconds allowed for the whole copy, replacing the
                    // default of 30.
                    bulkCopy.BulkCopyTimeout = 180;
                    bulkCopy.DestinationTableName = "ShiftAssignment";
                    // All entity IDs are 0 on this path. Without SqlBulkCopyOptions.KeepIdentity
                    // the server ignores these source values and assigns the identities itself.
                    bulkCopy.ColumnMappings.Add(Sch.ShiftAssignment.ID.Name, Sch.ShiftAssignment.ID.Name);
                    bulkCopy.ColumnMappings.Add(Sch.ShiftAssignment.ShiftID.Name, Sch.ShiftAssignment.ShiftID.Name);
                    bulkCopy.ColumnMappings.Add(Sch.ShiftAssignment.EmployeeID.Name, Sch.ShiftAssignment.EmployeeID.Name);
                    bulkCopy.ColumnMappings.Add(Sch.ShiftAssignment.Date.Name, Sch.ShiftAssignment.Date.Name);
                    bulkCopy.ColumnMappings.Add(Sch.ShiftAssignment.IsOnCall.Name, Sch.ShiftAssignment.IsOnCall.Name);
                    bulkCopy.ColumnMappings.Add(Sch.ShiftAssignment.AssignmentReason_DefID.Name, Sch.ShiftAssignment.AssignmentReason_DefID.Name);
                    bulkCopy.ColumnMappings.Add(Sch.ShiftAssignment.Skill_DefID.Name, Sch.ShiftAssignment.Skill_DefID.Name);
                    bulkCopy.ColumnMappings.Add(Sch.ShiftAssignment.IsShiftAdjusted.Name, Sch.ShiftAssignment.IsShiftAdjusted.Name);
                    bulkCopy.ColumnMappings.Add(Sch.ShiftAssignment.AdjustedStartTime.Name, Sch.ShiftAssignment.AdjustedStartTime.Name);
                    bulkCopy.ColumnMappings.Add(Sch.ShiftAssignment.AdjustedDuration.Name, Sch.ShiftAssignment.AdjustedDuration.Name);
                    bulkCopy.ColumnMappings.Add(Sch.ShiftAssignment.AdjustedUnpaidDuration.Name, Sch.ShiftAssignment.AdjustedUnpaidDuration.Name);
                    bulkCopy.ColumnMappings.Add(Sch.ShiftAssignment.Notes.Name, Sch.ShiftAssignment.Notes.Name);
                    bulkCopy.WriteToServer(batchDataTable);
                    bulkCopy.Close();
                }

                // Verify expected
                int expectedMaxID = GetMaxID(connection, "ShiftAssignment");
                // The IDs handed out below assume the server gave the new rows consecutive
                // identities directly after startID. For example, startID 1000 with 60 entities
                // must leave a maximum ID of exactly 1060; any other value fails the save.
                success = (expectedMaxID == startID + entities.Count);
            }

            // Entities get IDs and are marked clean only when the maximum-ID check passed.
            // Otherwise they keep ID 0 and their dirty flag.
            if (success)
            {
                // Start activity logging
                if (RecordActivity)
                {
                    StartActivityLog();
                }

                // Update ShiftAssignment ID for all entities
                for (int i = 0; i < entities.Count; i++)
                {
                    // Compute key
                    int id = startID + i + 1;

                    if (RecordActivity)
                    {
                        // This is logged before the ID is assigned, so the entry pairs the
                        // pre-save ID 0 with the predicted one.
                        AddActivityLogEntry(entities[i], "ShiftAssignment", entities[i].ID, id);
                    }

                    // Assign ID based on predicted startID + i + 1
                    entities[i].ID = id;
                    entities[i].IsDirty = false;
                }

                if (RecordActivity)
                {
                    success &= SaveActivityLog(connection);
                }
            }

            // Reset dictionary refresh time
            if (UseDictionary)
            {
                // This runs whether or not the insert succeeded.
                ResetDictionaryLastRefreshed();
            }

            return success;
        }

        /// <summary>
        /// Gets a value indicating whether the collection is considered bulk insertable.
        /// </summary>
        /// <param name="entities">The collection of entities.</param>
        /// <returns>A boolean value indicating whether the collection is considered bulk insertable.</returns>
        private bool IsBulkInsertable(List<ShiftAssignment> entities)
        {
            // Lists of fewer than 50 entities go through the DataAdapter path even when every
            // entity is new.
            if (entities.Count < 50)
            {
                return false;
            }
            foreach (ShiftAssignment entity in entities)
            {
                // A single existing or deleted entity sends the whole list through the DataAdapter
                // path, because the bulk copy can only insert.
                if (entity.ID != 0 || entity.MarkedForDeletion)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Gets a boolean value indicating whether activity logging is enabled.
        /// </summary>
        private bool RecordActivity
        {
            // This is always true, so every successful adapter save also writes the activity log,
            // and that write's result counts toward success.
            get { return true; }
        }

        /// <summary>
        /// Generates a batch update SQL command.
        /// </summary>
        /// <param name="connection">The DB connection to use.</param>
        /// <returns>A CommandWrapper.</returns>
        private CommandWrapper GenerateBatchUpdateCommand(ConnectionWrapper connection)
        {
            string sqlCommand =
                "UPDATE [ShiftAssignment] SET " +
                "   ShiftID = @shiftID, " +
                "   EmployeeID = @employeeID, " +
                "   Date = @date, " +
                "   IsOnCall = @isOnCall, " +
                "   AssignmentReason_DefID = @assignmentReason_DefID, " +
                "   Skill_DefID = @skill_DefID, " +
                "   IsShiftAdjusted = @isShiftAdjusted, " +
                "   AdjustedStartTime = @adjustedStartTime, " +
                "   AdjustedDuration = @adjustedDuration, " +
                "   AdjustedUnpaidDuration = @adjustedUnpaidDuration, " +
                "   Notes = @notes, " +
                "   LastUpdated = getdate() " +
                "WHERE ID = @id";
            CommandWrapper command = Sql.CreateCommand(sqlCommand, connection);
            Sql.SetParameterSourceColumn(command, "@shiftID", Sch.ShiftAssignment.ShiftID);
            Sql.SetParameterSourceColumn(command, "@employeeID", Sch.ShiftAssignment.EmployeeID);
            Sql.SetParameterSourceColumn(command, "@date", Sch.ShiftAssignment.Date);
            Sql.SetParameterSourceColumn(command, "@isOnCall", Sch.ShiftAssignment.IsOnCall);
            Sql.SetParameterSourceColumn(command, "@assignmentReason_DefID", Sch.ShiftAssignment.AssignmentReason_DefID);
            Sql.SetParameterSourceColumn(command, "@skill_DefID", Sch.ShiftAssignment.Skill_DefID);
            Sql.SetParameterSourceColumn(command, "@isShiftAdjusted", Sch.ShiftAssignment.IsShiftAdjusted);
            Sql.SetParameterSourceColumn(command, "@adjustedStartTime", Sch.ShiftAssignment.AdjustedStartTime);
            Sql.SetParameterSourceColumn(command, "@adjustedDuration", Sch.ShiftAssignment.AdjustedDuration);
            Sql.SetParameterSourceColumn(command, "@adjustedUnpaidDuration", Sch.ShiftAssignment.AdjustedUnpaidDuration);
            Sql.SetParameterSourceColumn(command, "@notes", Sch.ShiftAssignment.Notes);
            Sql.SetParameterSourceColumn(command, "@id", Sch.ShiftAssignment.ID);
            // Nothing is read back into the row after an update; the row's ID is already the
            // stored one.
            command.Command.UpdatedRowSource = UpdateRowSource.None;
            return command;
        }

        /// <summary>
        /// Generates a batch insert SQL command.
        /// </summary>
        /// <param name="connection">The DB connection to use.</param>
        /// <returns>A CommandWrapper.</returns>
        private CommandWrapper GenerateBatchInsertCommand(ConnectionWrapper connection)
        {
            // SCOPE_IDENTITY returns the identity created by this INSERT in the current scope, so
            // identities created by triggers are not picked up. DateCreated and LastUpdated come
            // from the server clock, not from the entity.
            string sqlCommand =
                "INSERT INTO [ShiftAssignment] (" +
                "   ShiftID, " +
                "   EmployeeID, " +
                "   Date, " +
                "   IsOnCall, " +
                "   AssignmentReason_DefID, " +
                "   Skill_DefID, " +
                "   IsShiftAdjusted, " +
                "   AdjustedStartTime, " +
                "   AdjustedDuration, " +
                "   AdjustedUnpaidDuration, " +
                "   Notes, " +
                "   LastUpdated, " +
                "   DateCreated) VALUES\t" +
                "( " +
                "   @shiftID, " +
                "   @employeeID, " +
                "   @date, " +
                "   @isOnCall, " +
                "   @assignmentReason_DefID, " +
                "   @skill_DefID, " +
                "   @isShiftAdjusted, " +
                "   @adjustedStartTime, " +
                "   @adjustedDuration, " +
                "   @adjustedUnpaidDuration, " +
                "   @notes, " +
                "   getdate(), " +
                "   getdate()) " +
                "SET @id = SCOPE_IDENTITY() ";
            CommandWrapper command = Sql.CreateCommand(sqlCommand, connection);
            Sql.SetParameterSourceColumn(command, "@shiftID", Sch.ShiftAssignment.ShiftID);
            Sql.SetParameterSourceColumn(command, "@employeeID", Sch.ShiftAssignment.EmployeeID);
            Sql.SetParameterSourceColumn(command, "@date", Sch.ShiftAssignment.Date);
            Sql.SetParameterSourceColumn(command, "@isOnCall", Sch.ShiftAssignment.IsOnCall);
            Sql.SetParameterSourceColumn(command, "@assignmentReason_DefID", Sch.ShiftAssignment.AssignmentReason_DefID);
            Sql.SetParameterSourceColumn(command, "@skill_DefID", Sch.ShiftAssignment.Skill_DefID);
            Sql.SetParameterSourceColumn(command, "@isShiftAdjusted", Sch.ShiftAssignment.IsShiftAdjusted);
            Sql.SetParameterSourceColumn(command, "@adjustedStartTime", Sch.ShiftAssignment.AdjustedStartTime);
            Sql.SetParameterSourceColumn(command, "@adjustedDuration", Sch.ShiftAssignment.AdjustedDuration);
            Sql.SetParameterSourceColumn(command, "@adjustedUnpaidDuration", Sch.ShiftAssignment.AdjustedUnpaidDuration);
            Sql.SetParameterSourceColumn(command, "@notes", Sch.ShiftAssignment.Notes);
            Sql.SetParameterSourceColumn(command, "@id", Sch.ShiftAssignment.ID, ParameterDirection.Output);
            // OutputParameters copies @id back into the row's ID column after each insert. That
            // column is where new entities get their IDs from once the adapter has run.
            command.Command.UpdatedRowSource = UpdateRowSource.OutputParameters;
            return command;
        }

        /// <summary>
        /// Generates a batch delete SQL command.
        /// </summary>
        /// <param name="connection">The DB connection to use.</param>
        /// <returns>A CommandWrapper.</returns>
        private CommandWrapper GenerateBatchDeleteCommand(ConnectionWrapper connection)
        {
            string sqlCommand =
                "DELETE FROM [ShiftAssignment] " +
                "WHERE ID = @id ";
            CommandWrapper command = Sql.CreateCommand(sqlCommand, connection);
            Sql.SetParameterSourceColumn(command, "@id", Sch.ShiftAssignment.ID);
            // Nothing is read back after a delete.
            command.Command.UpdatedRowSource = UpdateRowSource.None;
            return command;
        }

        /// <summary>
        /// Creates the batch DataTable.
        /// </summary>
        /// <returns>An empty DataTable.</returns>
        private DataTable CreateBatchDataTable()
        {
            DataTable batchDataTable = new DataTable();
            // RowIndex is not a ShiftAssignment column. It exists only to match adapter results
            // back to entities, and BulkInsert removes it before copying.
            Sql.AddColumn(batchDataTable, BatchTableSchema.RowIndex);
            Sql.AddColumn(batchDataTable, Sch.ShiftAssignment.ID);
            Sql.AddColumn(batchDataTable, Sch.ShiftAssignment.ShiftID);
            Sql.AddColumn(batchDataTable, Sch.ShiftAssignment.EmployeeID);
            Sql.AddColumn(batchDataTable, Sch.ShiftAssignment.Date);
            Sql.AddColumn(batchDataTable, Sch.ShiftAssignment.IsOnCall);
            Sql.AddColumn(batchDataTable, Sch.ShiftAssignment.AssignmentReason_DefID);
            Sql.AddColumn(batchDataTable, Sch.ShiftAssignment.Skill_DefID);
            Sql.AddColumn(batchDataTable, Sch.ShiftAssignment.IsShiftAdjusted);
            Sql.AddColumn(batchDataTable, Sch.ShiftAssignment.AdjustedStartTime);
            Sql.AddColumn(batchDataTable, Sch.ShiftAssignment.AdjustedDuration);
            Sql.AddColumn(batchDataTable, Sch.ShiftAssignment.AdjustedUnpaidDuration);
            Sql.AddColumn(batchDataTable, Sch.ShiftAssignment.Notes);
            return batchDataTable;
        }

        /// <summary>
        /// Adds an entity to the batch DataTable.
        /// </summary>
        /// <param name="batchDataTable">The batch DataTable to add to.</param>
        /// <param name="entity">The entity to add to the batch DataTable.</param>
        /// <returns>The index of the added DataRow.</returns>
        private int AddBatchDataTableRow(DataTable batchDataTable, ShiftAssignment entity)
        {
            // Rows are only ever appended here, so the count before adding is the new row's
            // position and is unique within the table. For example, the third row gets 2.
            int rowIndex = batchDataTable.Rows.Count;
            DataRow row = batchDataTable.NewRow();
            // The index is stored in the row itself so it survives the adapter run and can be read
            // back afterwards.
            Sql.Write(row, BatchTableSchema.RowIndex, rowIndex);
            Sql.Write(row, Sch.ShiftAssignment.ID, entity.ID);
            Sql.Write(row, Sch.ShiftAssignment.ShiftID, entity.Shift.ID);
            Sql.Write(row, Sch.ShiftAssignment.EmployeeID, entity.Employee.ID);
            Sql.Write(row, Sch.ShiftAssignment.Date, entity.Date);
            Sql.Write(row, Sch.ShiftAssignment.IsOnCall, entity.IsOnCall);
            Sql.Write(row, Sch.ShiftAssignment.AssignmentReason_DefID, entity.AssignmentReason.ID);
            Sql.Write(row, Sch.ShiftAssignment.Skill_DefID, entity.Skill.ID);
            Sql.Write(row, Sch.ShiftAssignment.IsShiftAdjusted, entity.IsShiftAdjusted);
            Sql.Write(row, Sch.ShiftAssignment.AdjustedStartTime, entity.AdjustedStartTime);
            Sql.Write(row, Sch.ShiftAssignment.AdjustedDuration, entity.AdjustedDuration);
            Sql.Write(row, Sch.ShiftAssignment.AdjustedUnpaidDuration, entity.AdjustedUnpaidDuration);
            Sql.Write(row, Sch.ShiftAssignment.Notes, entity.Notes);
            batchDataTable.Rows.Add(row);

            // Must call this before marking for deletion
            row.AcceptChanges();

            // Set row state
            if (entity.MarkedForDeletion)
            {
                // The DELETE command takes @id from this row's ID.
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
