/*
 * Saves EmployeeSkill records to the EmployeeSkill table and reads them back, keeping a per-thread
 * cache of every row keyed by ID. Readers fill the cache through GetDictionary, which reloads it
 * when the base class reports the LastUpdated column as stale. They hand out clones whose Skill is
 * fetched again from DefinitionPersistence. Writes go through BulkSave: a batch of 50 or more new,
 * undeleted entities goes to SqlBulkCopy. Any other batch becomes a DataTable whose row states
 * pick the insert, update or delete command a data adapter runs, and the new IDs are then copied
 * back onto the entities.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedulePremium.SDK.Schema;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.EmployeeInfo
{
    //	Class:  EmployeeSkillPersistence
    /// <summary>
    /// Provides methods to persist and retrieve instances of the <see cref="EmployeeSkill"/> object
    /// to and from the database.
    /// </summary>
    /// <remarks>
    /// You must call KillInstance() when you are done with a thread using this object.  For example, in Asp.Net
    /// Application_EndRequest, or at end of console application main, etc.
    /// </remarks>
    internal class EmployeeSkillPersistence : BaseEntityPersistence
    {

        /// <summary>
        /// Cache of every EmployeeSkill row, keyed by ID. It stays null until GetDictionary first
        /// loads it and is replaced whole on each reload.
        /// </summary>
        private Dictionary<int, EmployeeSkill> dictionary;

        #region Instance
        /// <summary>
        /// ThreadStatic gives each thread its own instance, and so its own cache.
        /// </summary>
        [ThreadStatic()] private static EmployeeSkillPersistence instance;

        /// <summary>
        /// Creates the calling thread's instance on first use and returns that same object on later
        /// calls from that thread.
        /// </summary>
        public static EmployeeSkillPersistence Instance
        {
            get
            {
                if (EmployeeSkillPersistence.instance == null)
                {
                    EmployeeSkillPersistence.instance = new EmployeeSkillPersistence();
                }

                return EmployeeSkillPersistence.instance;
            }
        }

        /// <summary>
        /// Drops only the calling thread's instance, so that thread's next Instance call starts
        /// with an empty cache; other threads keep theirs.
        /// </summary>
        public static void KillInstance()
        {
            if (EmployeeSkillPersistence.instance != null)
            {
                EmployeeSkillPersistence.instance = null;
            }
        }

        #endregion

        #region Private Methods

        private bool UseDictionary
        {
            get { return true; }
        }

        private Dictionary<int, EmployeeSkill> GetDictionary(ConnectionWrapper connection)
        {
            if (!this.UseDictionary)
            {
                ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
            }

            // Reloads the whole table when the base class reports that LastUpdated has moved on,
            // or when nothing has been loaded yet.
            if (this.CheckIfDictionaryNeedsRefreshing(TORSATRA.SnapSchedulePremium.SDK.Schema.EmployeeSkill.LastUpdated) || this.dictionary == null)
            {
                this.dictionary = this.ReadDictionary(connection);
            }

            return this.dictionary;
        }

        private Dictionary<int, EmployeeSkill> ReadDictionary(ConnectionWrapper connection)
        {
            return this.ReadDictionary(connection, 0, string.Empty, string.Empty);
        }

        private Dictionary<int, EmployeeSkill> ReadDictionary(ConnectionWrapper connection, int id)
        {
            return this.ReadDictionary(connection, id, string.Empty, string.Empty);
        }

        /// <summary>
        /// Joins the IDs with ", " separators, for example 3, 7 and 12 give "3, 7, 12", for the IN
        /// clause built below.
        /// </summary>
        private Dictionary<int, EmployeeSkill> ReadDictionary(ConnectionWrapper connection, string parentIDFieldName, List<int> parentIDList)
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

            return this.ReadDictionary(connection, 0, parentIDFieldName, parentIDListString);
        }

        /// <summary>
        /// An id of 0 means no ID filter and an empty field name means no parent filter; with
        /// neither, every row is read.
        /// </summary>
        private Dictionary<int, EmployeeSkill> ReadDictionary(ConnectionWrapper connection, int id, string parentIDFieldName, string parentIDListString)
        {
            string selectSQL = string.Empty;

            selectSQL += "SELECT * FROM [EmployeeSkill] ";
            // A nonzero id takes precedence, so the parent filter is ignored whenever an id is
            // given.
            if (id != 0)
            {
                selectSQL += "WHERE [EmployeeSkill].ID = @id ";
            }
            else if (parentIDFieldName.Length > 0)
            {
                // The column name and ID list are put into the SQL text as they are, not as
                // parameters; the list overload supplies the list from integers.
                selectSQL += String.Format("WHERE [EmployeeSkill].{0} IN ({1}) ", parentIDFieldName, parentIDListString);
            }

            CommandWrapper command = Sql.CreateCommand(selectSQL, connection);
            if (id != 0)
            {
                command.AddParameter("@id", System.Data.SqlDbType.Int).Value = id;
            }

            DataSet dataset = Sql.ExecuteDataSet(command);

            Dictionary<int, EmployeeSkill> returnDictionary = new Dictionary<int, EmployeeSkill>();
            // Only the first result table of the query is used.
            this.PopulateDictionary(returnDictionary, connection, Sql.GetTable(dataset, 0));
            return returnDictionary;
        }

        /// <summary>
        /// Converts each DataRow into an EmployeeSkill marked clean and adds it under its ID. A
        /// null table leaves the dictionary as it was.
        /// </summary>
        internal void PopulateDictionary(Dictionary<int, EmployeeSkill> dictionary, ConnectionWrapper connection, DataTable table)
        {
            if (table != null)
            {
                foreach (DataRow row in table.Rows)
                {
                    EmployeeSkill entity = new EmployeeSkill();
                    entity.ID = Sql.ReadInt(row, TORSATRA.SnapSchedulePremium.SDK.Schema.EmployeeSkill.ID);
                    entity.EmployeeID = Sql.ReadInt(row, TORSATRA.SnapSchedulePremium.SDK.Schema.EmployeeSkill.EmployeeID);
                    // The row holds only the definition ID, so the Skill object is loaded through
                    // DefinitionPersistence on the same connection, once per row.
                    entity.Skill = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, TORSATRA.SnapSchedulePremium.SDK.Schema.EmployeeSkill.Skill_DefID));
                    entity.AcquisitionDate = Sql.ReadDateTime(row, TORSATRA.SnapSchedulePremium.SDK.Schema.EmployeeSkill.AcquisitionDate);
                    entity.ExpirationDate = Sql.ReadDateTime(row, TORSATRA.SnapSchedulePremium.SDK.Schema.EmployeeSkill.ExpirationDate);
                    entity.DateCreated = Sql.ReadDateTime(row, TORSATRA.SnapSchedulePremium.SDK.Schema.EmployeeSkill.DateCreated);
                    entity.LastUpdated = Sql.ReadDateTime(row, TORSATRA.SnapSchedulePremium.SDK.Schema.EmployeeSkill.LastUpdated);
                    entity.DBRowVersion = Sql.ReadBinary(row, TORSATRA.SnapSchedulePremium.SDK.Schema.EmployeeSkill.DBRowVersion);
                    entity.IsDirty = false;

                    // When two rows share an ID the first one is kept and later ones are skipped,
                    // so Add cannot throw.
                    if (!dictionary.ContainsKey(entity.ID))
                    {
                        dictionary.Add(entity.ID, entity);
                    }
                }
            }
        }

        /// <summary>
        /// Returns a clean copy of the row with the given ID.
        /// </summary>
        internal EmployeeSkill Read(ConnectionWrapper connection, int id)
        {
            // This new entity is the result for id 0 and for an ID that is not found, so callers
            // get an empty object rather than null.
            EmployeeSkill entity = new EmployeeSkill();

            if (id != 0)
            {
                if (this.UseDictionary)
                {
                    Dictionary<int, EmployeeSkill> readDictionary = this.GetDictionary(connection);
                    if (readDictionary.ContainsKey(id))
                    {
                        // Cloning keeps edits made by the caller out of the shared cache.
                        entity = readDictionary[id].Clone();
                        // Skill is read again so the returned entity gets it from
                        // DefinitionPersistence at read time rather than from the cached entry.
                        entity.Skill = DefinitionPersistence.Instance.Read(connection, entity.Skill.ID);
                        entity.IsDirty = false;
                    }
                }
                else
                {
                    Dictionary<int, EmployeeSkill> dictionary = this.ReadDictionary(connection, id);
                    if (dictionary.ContainsKey(id))
                    {
                        entity = dictionary[id];
                    }
                }
            }

            return entity;
        }

        /// <summary>
        /// Returns a clean clone of every cached row, each with its Skill re-read as in Read.
        /// </summary>
        internal List<EmployeeSkill> ReadAll(ConnectionWrapper connection)
        {
            List<EmployeeSkill> returnList = new List<EmployeeSkill>();

            if (this.UseDictionary)
            {
                Dictionary<int, EmployeeSkill> readDictionary = this.GetDictionary(connection);
                foreach (EmployeeSkill readEntity in readDictionary.Values)
                {
                    EmployeeSkill entity = readEntity.Clone();
                    entity.Skill = DefinitionPersistence.Instance.Read(connection, entity.Skill.ID);
                    entity.IsDirty = false;

                    returnList.Add(entity);
                }
            }
            else
            {
                Dictionary<int, EmployeeSkill> dictionary = this.ReadDictionary(connection);
                returnList.AddRange(dictionary.Values);
            }

            return returnList;
        }

        /// <summary>
        /// Returns clones of the rows whose EmployeeID matches the ID of any given employee. An
        /// empty parent list returns an empty list without touching the database.
        /// </summary>
        internal List<EmployeeSkill> ReadAll(ConnectionWrapper connection, List<Employee> parents)
        {
            List<EmployeeSkill> returnList = new List<EmployeeSkill>();

            if (parents.Count > 0)
            {
                List<int> idList = new List<int>();
                foreach (Employee parent in parents)
                {
                    idList.Add(parent.ID);
                }

                if (this.UseDictionary)
                {
                    Dictionary<int, EmployeeSkill> readDictionary = this.GetDictionary(connection);
                    foreach (EmployeeSkill readEntity in readDictionary.Values)
                    {
                        if (idList.Contains(readEntity.EmployeeID))
                        {
                            EmployeeSkill entity = readEntity.Clone();
                            entity.Skill = DefinitionPersistence.Instance.Read(connection, entity.Skill.ID);
                            entity.IsDirty = false;

                            returnList.Add(entity);
                        }
                    }
                }
                else
                {
                    Dictionary<int, EmployeeSkill> dictionary = this.ReadDictionary(connection, "EmployeeID", idList);
                    returnList.AddRange(dictionary.Values);
                }
            }

            return returnList;
        }

        /// <summary>
        /// Fills an existing entity from one row, loading its Skill through DefinitionPersistence,
        /// and marks it clean.
        /// </summary>
        internal void Populate(EmployeeSkill entity, ConnectionWrapper connection, DataRow row)
        {
            ArgumentValidation.CheckNull(row, "row");

            entity.ID = Sql.ReadInt(row, TORSATRA.SnapSchedulePremium.SDK.Schema.EmployeeSkill.ID);
            entity.EmployeeID = Sql.ReadInt(row, TORSATRA.SnapSchedulePremium.SDK.Schema.EmployeeSkill.EmployeeID);
            entity.Skill = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, TORSATRA.SnapSchedulePremium.SDK.Schema.EmployeeSkill.Skill_DefID));
            entity.AcquisitionDate = Sql.ReadDateTime(row, TORSATRA.SnapSchedulePremium.SDK.Schema.EmployeeSkill.AcquisitionDate);
            entity.ExpirationDate = Sql.ReadDateTime(row, TORSATRA.SnapSchedulePremium.SDK.Schema.EmployeeSkill.ExpirationDate);
            entity.DateCreated = Sql.ReadDateTime(row, TORSATRA.SnapSchedulePremium.SDK.Schema.EmployeeSkill.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, TORSATRA.SnapSchedulePremium.SDK.Schema.EmployeeSkill.LastUpdated);
            entity.DBRowVersion = Sql.ReadBinary(row, TORSATRA.SnapSchedulePremium.SDK.Schema.EmployeeSkill.DBRowVersion);
            entity.IsDirty = false;
        }

        /// <summary>
        /// Same as Populate but leaves Skill untouched, so no connection is needed.
        /// </summary>
        internal void PopulateNoChildren(EmployeeSkill entity, DataRow row)
        {
            ArgumentValidation.CheckNull(row, "row");

            entity.ID = Sql.ReadInt(row, TORSATRA.SnapSchedulePremium.SDK.Schema.EmployeeSkill.ID);
            entity.EmployeeID = Sql.ReadInt(row, TORSATRA.SnapSchedulePremium.SDK.Schema.EmployeeSkill.EmployeeID);
            entity.AcquisitionDate = Sql.ReadDateTime(row, TORSATRA.SnapSchedulePremium.SDK.Schema.EmployeeSkill.AcquisitionDate);
            entity.ExpirationDate = Sql.ReadDateTime(row, TORSATRA.SnapSchedulePremium.SDK.Schema.EmployeeSkill.ExpirationDate);
            entity.DateCreated = Sql.ReadDateTime(row, TORSATRA.SnapSchedulePremium.SDK.Schema.EmployeeSkill.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, TORSATRA.SnapSchedulePremium.SDK.Schema.EmployeeSkill.LastUpdated);
            entity.DBRowVersion = Sql.ReadBinary(row, TORSATRA.SnapSchedulePremium.SDK.Schema.EmployeeSkill.DBRowVersion);
            entity.IsDirty = false;
        }

        /// <summary>
        /// A single entity never reaches the 50-entity threshold of IsBulkInsertable, so Save
        /// always takes the adapter path of BulkSave.
        /// </summary>
        internal bool Save(ConnectionWrapper connection, EmployeeSkill entity)
        {
            List<EmployeeSkill> entities = new List<EmployeeSkill>();
            entities.Add(entity);

            return this.BulkSave(connection, entities);
        }

        /// <summary>
        /// Writes a batch and returns true only when every step succeeded, since each result is
        /// combined into success with &amp;=. After rows are saved, entities get their database IDs
        /// and are marked clean.
        /// </summary>
        internal bool BulkSave(ConnectionWrapper connection, List<EmployeeSkill> entities)
        {
            bool success = true;

            if (success)
            {
                if (this.IsBulkInsertable(entities))
                {
                    success &= this.BulkInsert(connection, entities);
                }
                else
                {
                    Dictionary<int, EmployeeSkill> updateDictionary = new Dictionary<int, EmployeeSkill>();
                    List<int> deleteList = new List<int>();

                    DataTable dataTable = this.CreateBatchDataTable();
                    int occurrence;
                    foreach (EmployeeSkill entity in entities)
                    {
                        // Three cases go into the batch: new and not deleted (insert), existing
                        // and marked for deletion (delete), existing and dirty (update). New
                        // entities marked for deletion and clean existing ones are skipped.
                        if ((entity.ID == 0 && !entity.MarkedForDeletion) ||
                            (entity.ID != 0 && entity.MarkedForDeletion) ||
                            (entity.ID != 0 && !entity.MarkedForDeletion && entity.IsDirty))
                        {
                            // Once an ID is queued for deletion, later entities with the same ID
                            // are left out, so that row is not sent twice. New entities have ID 0,
                            // which never enters deleteList.
                            if (!deleteList.Contains(entity.ID))
                            {
                                // The returned row index is the key that ties each DataRow back to
                                // its entity after the adapter runs.
                                occurrence = this.AddBatchDataTableRow(dataTable, entity);
                                updateDictionary.Add(occurrence, entity);

                                if (entity.MarkedForDeletion)
                                {
                                    deleteList.Add(entity.ID);
                                }
                            }
                        }
                    }

                    // With nothing to send, no command is run and the method returns true.
                    if (updateDictionary.Count > 0)
                    {
                        // The adapter picks the insert, update or delete command from each row's
                        // RowState, as set in AddBatchDataTableRow.
                        AdapterWrapper adapter = Sql.CreateAdapter(dataTable);
                        adapter.SetInsertCommand(this.GenerateBatchInsertCommand(connection));
                        adapter.SetUpdateCommand(this.GenerateBatchUpdateCommand(connection));
                        adapter.SetDeleteCommand(this.GenerateBatchDeleteCommand(connection));

                        success &= Sql.ExecuteAdapter(adapter);
                        if (success)
                        {
                            if (this.RecordActivity)
                            {
                                this.StartActivityLog();
                            }

                            foreach (DataRow row in dataTable.Rows)
                            {
                                if (!row.HasErrors)
                                {
                                    // RowIndex is read back from the row, not taken from the loop
                                    // position, to find the entity the row came from.
                                    int rowIndex = Sql.ReadInt(row, EmployeeSkillPersistence.BatchTableSchema.RowIndex);
                                    if (updateDictionary.ContainsKey(rowIndex))
                                    {
                                        if (this.RecordActivity)
                                        {
                                            this.AddActivityLogEntry(updateDictionary[rowIndex], "EmployeeSkill", updateDictionary[rowIndex].ID, Sql.ReadInt(row, TORSATRA.SnapSchedulePremium.SDK.Schema.EmployeeSkill.ID));
                                        }

                                        // For inserts, ID now holds the value the insert command
                                        // returned through its output parameter; for updates it is
                                        // unchanged.
                                        updateDictionary[rowIndex].ID = Sql.ReadInt(row, TORSATRA.SnapSchedulePremium.SDK.Schema.EmployeeSkill.ID);
                                        updateDictionary[rowIndex].IsDirty = false;
                                    }
                                    else
                                    {
                                        ArgumentValidation.Fail("The dictionary [updateDictionary] does not contain a key for rowIndex [{0}].", rowIndex);
                                    }
                                }
                                else if (row.RowState == DataRowState.Deleted)
                                {
                                    // A row that reports errors while still Deleted is a delete
                                    // that did not go through. Its ID is read from the Original
                                    // version, since a deleted row has no current values. It is
                                    // removed from deleteList so it gets no deleted-record log
                                    // entry below.
                                    int id = Sql.ReadInt(row, TORSATRA.SnapSchedulePremium.SDK.Schema.EmployeeSkill.ID, DataRowVersion.Original);
                                    if (deleteList.Contains(id))
                                    {
                                        deleteList.Remove(id);
                                    }
                                }
                            }

                            if (this.RecordActivity)
                            {
                                foreach (EmployeeSkill entity in entities)
                                {
                                    if (entity.MarkedForDeletion)
                                    {
                                        this.AddActivityLogEntry(entity, "EmployeeSkill", entity.ID, entity.ID);
                                    }
                                }

                                success &= this.SaveActivityLog(connection);
                            }

                            // Writes log records for the IDs still in deleteList, which are the
                            // deletes that succeeded.
                            success &= this.CreateDeletedDatabaseUpdatedLogRecords(connection, "EmployeeSkill", deleteList);

                            if (this.UseDictionary)
                            {
                                // Resets the base class's record of when the cache was last
                                // refreshed, since the table has just changed.
                                this.ResetDictionaryLastRefreshed();
                            }
                        }
                    }
                }
            }

            return success;
        }

        /// <summary>
        /// Copies all entities with SqlBulkCopy and then assigns IDs by counting up from the
        /// table's previous highest ID. It returns false if the maximum ID did not grow by exactly
        /// the number of entities.
        /// </summary>
        private bool BulkInsert(ConnectionWrapper connection, List<EmployeeSkill> entities)
        {
            bool success = true;

            // The highest ID before the copy is the base for the IDs assigned after it.
            int maxID = this.GetMaxID(connection, "EmployeeSkill");

            if (success)
            {
                DataTable dataTable = this.CreateBatchDataTable();
                foreach (EmployeeSkill entity in entities)
                {
                    this.AddBatchDataTableRow(dataTable, entity);
                }

                dataTable.Columns.Remove("RowIndex");     // Remove to avoid trying to insert into associated column in TORSATRA.SnapSchedulePremium.SDK.Schema.EmployeeSkill
                // Uses the same connection and the current transaction, so the copy takes part in
                // whatever transaction the caller has open.
                using (SqlBulkCopy bulkCopy = new SqlBulkCopy(connection.Connection, SqlBulkCopyOptions.Default, TransactionWrapper.GetTransaction()))
                {
                    // Allows up to 180 seconds for a large copy.
                    bulkCopy.BulkCopyTimeout = 180;
                    bulkCopy.DestinationTableName = "EmployeeSkill";
                    // Only these five columns are mapped. LastUpdated and DateCreated are not in
                    // the batch table at all.
                    bulkCopy.ColumnMappings.Add(TORSATRA.SnapSchedulePremium.SDK.Schema.EmployeeSkill.ID.Name, TORSATRA.SnapSchedulePremium.SDK.Schema.EmployeeSkill.ID.Name);
                    bulkCopy.ColumnMappings.Add(TORSATRA.SnapSchedulePremium.SDK.Schema.EmployeeSkill.EmployeeID.Name, TORSATRA.SnapSchedulePremium.SDK.Schema.EmployeeSkill.EmployeeID.Name);
                    bulkCopy.ColumnMappings.Add(TORSATRA.SnapSchedulePremium.SDK.Schema.EmployeeSkill.Skill_DefID.Name, TORSATRA.SnapSchedulePremium.SDK.Schema.EmployeeSkill.Skill_DefID.Name);
                    bulkCopy.ColumnMappings.Add(TORSATRA.SnapSchedulePremium.SDK.Schema.EmployeeSkill.AcquisitionDate.Name, TORSATRA.SnapSchedulePremium.SDK.Schema.EmployeeSkill.AcquisitionDate.Name);
                    bulkCopy.ColumnMappings.Add(TORSATRA.SnapSchedulePremium.SDK.Schema.EmployeeSkill.ExpirationDate.Name, TORSATRA.SnapSchedulePremium.SDK.Schema.EmployeeSkill.ExpirationDate.Name);
                    bulkCopy.WriteToServer(dataTable);
                    bulkCopy.Close();
                }

                int ourNewMaxID = this.GetMaxID(connection, "EmployeeSkill");

                // Simple sanity check to detect anything fishy.  This won't
                // detect situations where there were existing records with a
                // higher id than our existing max which for some reason
                // weren't picked up by bcp but did still get inserted during
                // the duration of the bcp insert.  We believe that all
                // transactions properly account for existing records, therefore
                // this check should be sufficient as-is.
                success = ourNewMaxID == maxID + entities.Count;
            }

            if (success)
            {
                if (this.RecordActivity)
                {
                    this.StartActivityLog();
                }

                // IDs are handed out in list order: with maxID 100 and 60 entities, entity 0 gets
                // 101 and entity 59 gets 160, matching the 160 checked above.
                for (int i = 0; i < entities.Count; i++)
                {
                    int newID = maxID + i + 1;

                    if (this.RecordActivity)
                    {
                        this.AddActivityLogEntry(entities[i], "EmployeeSkill", entities[i].ID, newID);
                    }

                    entities[i].ID = newID;
                    entities[i].IsDirty = false;
                }

                if (this.RecordActivity)
                {
                    success &= this.SaveActivityLog(connection);
                }
            }

            // Runs whether or not the copy passed the check, since rows may have been written
            // either way.
            if (this.UseDictionary)
            {
                this.ResetDictionaryLastRefreshed();
            }

            return success;
        }

        /// <summary>
        /// True only for a batch of at least 50 entities that are all new (ID 0) and none marked
        /// for deletion. For example, 49 new entities, or 60 with one existing ID, go through the
        /// adapter path instead.
        /// </summary>
        private bool IsBulkInsertable(List<EmployeeSkill> entities)
        {
            // Could be as low as 2 depending on how much rows would increase id
            // by, however we don't want to risk a deadlock so this number was
            // chosen conservatively.
            if (entities.Count < 50)
            {
                return false;
            }

            foreach (EmployeeSkill entity in entities)
            {
                if (entity.ID != 0 || entity.MarkedForDeletion)
                {
                    return false;
                }
            }

            return true;
        }

        private bool RecordActivity
        {
            get { return false; }
        }


        /// <summary>
        /// Builds the UPDATE run for Modified rows. Each parameter takes its value from the
        /// matching batch column, and LastUpdated is set by the server clock while DateCreated is
        /// left alone.
        /// </summary>
        private CommandWrapper GenerateBatchUpdateCommand(ConnectionWrapper connection)
        {
            string commandText = @"UPDATE [EmployeeSkill] SET" +
@"    EmployeeID = @employeeID," +
@"    Skill_DefID = @skill_DefID," +
@"    AcquisitionDate = @acquisitionDate," +
@"    ExpirationDate = @expirationDate," +
@"    LastUpdated = getdate() " +
@"WHERE ID = @id";

            CommandWrapper command = Sql.CreateCommand(commandText, connection);

            Sql.SetParameterSourceColumn(command, "@employeeID", TORSATRA.SnapSchedulePremium.SDK.Schema.EmployeeSkill.EmployeeID);
            Sql.SetParameterSourceColumn(command, "@skill_DefID", TORSATRA.SnapSchedulePremium.SDK.Schema.EmployeeSkill.Skill_DefID);
            Sql.SetParameterSourceColumn(command, "@acquisitionDate", TORSATRA.SnapSchedulePremium.SDK.Schema.EmployeeSkill.AcquisitionDate);
            Sql.SetParameterSourceColumn(command, "@expirationDate", TORSATRA.SnapSchedulePremium.SDK.Schema.EmployeeSkill.ExpirationDate);
            Sql.SetParameterSourceColumn(command, "@id", TORSATRA.SnapSchedulePremium.SDK.Schema.EmployeeSkill.ID);
            // Nothing is copied back into the row after an update.
            command.Command.UpdatedRowSource = UpdateRowSource.None;

            return command;
        }

        private CommandWrapper GenerateBatchInsertCommand(ConnectionWrapper connection)
        {
            string commandText = @"INSERT INTO [EmployeeSkill] (" +
@"    EmployeeID," +
@"    Skill_DefID," +
@"    AcquisitionDate," +
@"    ExpirationDate," +
@"    LastUpdated," +
@"    DateCreated" +
@") VALUES" +
@"(" +
@"    @employeeID," +
@"    @skill_DefID," +
@"    @acquisitionDate," +
@"    @expirationDate," +
@"    getdate()," +
@"    getdate()" +
@") " + 
@"SET @id = SCOPE_IDENTITY() ";

            CommandWrapper command = Sql.CreateCommand(commandText, connection);

            Sql.SetParameterSourceColumn(command, "@employeeID", TORSATRA.SnapSchedulePremium.SDK.Schema.EmployeeSkill.EmployeeID);
            Sql.SetParameterSourceColumn(command, "@skill_DefID", TORSATRA.SnapSchedulePremium.SDK.Schema.EmployeeSkill.Skill_DefID);
            Sql.SetParameterSourceColumn(command, "@acquisitionDate", TORSATRA.SnapSchedulePremium.SDK.Schema.EmployeeSkill.AcquisitionDate);
            Sql.SetParameterSourceColumn(command, "@expirationDate", TORSATRA.SnapSchedulePremium.SDK.Schema.EmployeeSkill.ExpirationDate);
            Sql.SetParameterSourceColumn(command, "@id", TORSATRA.SnapSchedulePremium.SDK.Schema.EmployeeSkill.ID, ParameterDirection.Output);
            // OutputParameters makes the adapter write @id back into the row's ID column, where
            // BulkSave reads it after the adapter runs.
            command.Command.UpdatedRowSource = UpdateRowSource.OutputParameters;

            return command;
        }

        /// <summary>
        /// Builds the DELETE run for Deleted rows, keyed by the row's ID column.
        /// </summary>
        private CommandWrapper GenerateBatchDeleteCommand(ConnectionWrapper connection)
        {
            string commandText = @"DELETE FROM [EmployeeSkill] WHERE ID = @id ";

            CommandWrapper command = Sql.CreateCommand(commandText, connection);

            Sql.SetParameterSourceColumn(command, "@id", TORSATRA.SnapSchedulePremium.SDK.Schema.EmployeeSkill.ID);
            command.Command.UpdatedRowSource = UpdateRowSource.None;

            return command;
        }

        /// <summary>
        /// RowIndex exists only to map rows back to entities; BulkInsert removes it before copying.
        /// The other columns match the parameters of the three batch commands.
        /// </summary>
        private DataTable CreateBatchDataTable()
        {
            DataTable dataTable = new DataTable();
            Sql.AddColumn(dataTable, BatchTableSchema.RowIndex);
            Sql.AddColumn(dataTable, TORSATRA.SnapSchedulePremium.SDK.Schema.EmployeeSkill.ID);
            Sql.AddColumn(dataTable, TORSATRA.SnapSchedulePremium.SDK.Schema.EmployeeSkill.EmployeeID);
            Sql.AddColumn(dataTable, TORSATRA.SnapSchedulePremium.SDK.Schema.EmployeeSkill.Skill_DefID);
            Sql.AddColumn(dataTable, TORSATRA.SnapSchedulePremium.SDK.Schema.EmployeeSkill.AcquisitionDate);
            Sql.AddColumn(dataTable, TORSATRA.SnapSchedulePremium.SDK.Schema.EmployeeSkill.ExpirationDate);
            return dataTable;
        }

        /// <summary>
        /// Adds one row for the entity and sets its RowState so the adapter picks the matching
        /// command.
        /// </summary>
        private int AddBatchDataTableRow(DataTable batchDataTable, EmployeeSkill entity)
        {
            // The row count before the add becomes the index, giving 0, 1, 2 and so on. Deleted
            // rows stay in Rows, so indexes never repeat.
            int rowIndex = batchDataTable.Rows.Count;
            DataRow row = batchDataTable.NewRow();
            Sql.Write(row, BatchTableSchema.RowIndex, rowIndex);
            Sql.Write(row, TORSATRA.SnapSchedulePremium.SDK.Schema.EmployeeSkill.ID, entity.ID);
            Sql.Write(row, TORSATRA.SnapSchedulePremium.SDK.Schema.EmployeeSkill.EmployeeID, entity.EmployeeID);
            Sql.Write(row, TORSATRA.SnapSchedulePremium.SDK.Schema.EmployeeSkill.Skill_DefID, entity.Skill.ID);
            Sql.Write(row, TORSATRA.SnapSchedulePremium.SDK.Schema.EmployeeSkill.AcquisitionDate, entity.AcquisitionDate);
            Sql.Write(row, TORSATRA.SnapSchedulePremium.SDK.Schema.EmployeeSkill.ExpirationDate, entity.ExpirationDate);
            batchDataTable.Rows.Add(row);
            // Accepting changes makes the row Unchanged first. SetAdded and SetModified only work
            // on an Unchanged row, and calling Delete on a row still in Added state would drop it
            // instead of marking it Deleted.
            row.AcceptChanges();

            if (entity.MarkedForDeletion)
            {
                // The row is kept with state Deleted, so the adapter runs the delete command for
                // this ID.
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
