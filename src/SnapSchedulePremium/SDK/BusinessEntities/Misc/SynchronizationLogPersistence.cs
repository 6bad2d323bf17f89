/*
 * Maps rows of the SynchronizationLog table to SynchronizationLog entities and writes changed
 * entities back. Reads build a SELECT, load it into a DataSet and turn each row into an entity
 * through PopulateDictionary, which also fetches the linked definition through
 * DefinitionPersistence; Read and ReadAll then pick entities out of that dictionary. Saves go
 * through BulkSave: a list of 50 or more new entities is copied with SqlBulkCopy, while any other
 * list is staged in a batch DataTable whose row states drive the insert, update and delete
 * commands of one adapter. After a save, new IDs are written back to the entities and their
 * IsDirty flags are cleared. Each thread has its own instance, and an optional dictionary cache on
 * that instance is gated by UseDictionary.
 */
using System;
using System.Data;
using System.Collections.Generic;

using TORSATRA.SqlDriver.SDK;
using TORSATRA.Framework.SDK;

using TORSATRA.SnapSchedulePremium.SDK.Schema;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Misc {
    /// <summary>
    /// Persistence for SynchronizationLog on top of BaseEntityPersistence, which supplies GetMaxID,
    /// the activity log helpers, the refresh check, ResetDictionaryLastRefreshed and the batch
    /// table schema used below.
    /// </summary>
    internal class SynchronizationLogPersistence : BaseEntityPersistence {

        #region Private Member Variables

        /// <summary>
        /// Cache of entities keyed by ID, filled by GetDictionary and replaced whole on each
        /// refresh; it stays null while UseDictionary is false.
        /// </summary>
        private Dictionary<Int32, SynchronizationLog> dictionary;

        #endregion

        #region Singleton Implementation

        /// <summary>
        /// ThreadStatic gives each thread its own instance and cache, so nothing here is shared
        /// across threads; the field has no initializer and Instance creates it lazily, because an
        /// inline initializer would run only for the first thread.
        /// </summary>
        [ThreadStatic()]
        private static SynchronizationLogPersistence instance;

        /// <summary>
        /// Creates the calling thread's instance on first access and returns that same instance
        /// afterwards.
        /// </summary>
        public static SynchronizationLogPersistence Instance {
            get {
                if(instance == null) {
                    instance = new SynchronizationLogPersistence();
                }
                return instance;
            }
        }

        /// <summary>
        /// Clears only the calling thread's instance, and with it any cached dictionary; the next
        /// Instance access builds a fresh one.
        /// </summary>
        public static void KillInstance() {
            if (instance != null) {
                instance = null;
            }
        }

        #endregion

        #region Dictionary Implementation

        /// <summary>
        /// Switch for the cached read path; while it returns false, Read and ReadAll query the
        /// database on every call and the save methods skip resetting the cache.
        /// </summary>
        private Boolean UseDictionary {
            get {
                return false;
            }
        }

        /// <summary>
        /// Returns the cached dictionary, reloading every row when the base class reports, judged
        /// by the LastUpdated column, that a refresh is due, or when nothing has been loaded yet.
        /// </summary>
        private Dictionary<Int32, SynchronizationLog> GetDictionary(ConnectionWrapper connection) {

            // The cache may only be used when UseDictionary is on; otherwise
            // ArgumentValidation.Fail is called.
            if (!this.UseDictionary) {
                ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
            }

            if (this.CheckIfDictionaryNeedsRefreshing(Schema.SynchronizationLog.LastUpdated) || this.dictionary == null) {
                this.dictionary = this.ReadDictionary(connection);
            }

            return this.dictionary;
        }

        /// <summary>
        /// Loads every row: id 0 and an empty field name leave the SELECT without a WHERE clause.
        /// </summary>
        private Dictionary<Int32, SynchronizationLog> ReadDictionary(ConnectionWrapper connection) {
            return this.ReadDictionary(connection, 0, String.Empty, String.Empty);
        }

        /// <summary>
        /// Loads at most the one row whose ID matches, by passing it as the id filter.
        /// </summary>
        private Dictionary<Int32, SynchronizationLog> ReadDictionary(ConnectionWrapper connection, Int32 id) {
            return this.ReadDictionary(connection, id, String.Empty, String.Empty);
        }

        /// <summary>
        /// Joins the parent IDs, each formatted with Formatter.FormatInteger, into one text
        /// separated by ", " for an IN clause; the list goes into the SQL text rather than into a
        /// parameter.
        /// </summary>
        private Dictionary<Int32, SynchronizationLog> ReadDictionary(ConnectionWrapper connection, String parentIDFieldName, List<Int32> parentIDList) {
            String parentIDListString = String.Empty;
            foreach (Int32 parentID in parentIDList) {
                if (parentIDListString.Length > 0) {
                    parentIDListString += ", ";
                }
                parentIDListString += Formatter.FormatInteger(parentID);
            }
            return this.ReadDictionary(connection, 0, parentIDFieldName, parentIDListString);
        }

        /// <summary>
        /// Builds the SELECT for one of three filters: a nonzero id wins over the parent filter, a
        /// non-empty parentIDFieldName filters by the IN list, and otherwise all rows are returned.
        /// </summary>
        private Dictionary<Int32, SynchronizationLog> ReadDictionary(ConnectionWrapper connection, Int32 id, String parentIDFieldName, String parentIDListString) {

            #region Load the table

            String sql = String.Empty;
            sql += "SELECT * FROM [SynchronizationLog] ";
            if (id != 0) {
                sql += "WHERE [SynchronizationLog].ID = @id ";
            } else if (parentIDFieldName.Length > 0) {
                sql += String.Format("WHERE [SynchronizationLog].{0} IN ({1}) ", parentIDFieldName, parentIDListString);
            }

            CommandWrapper command = Sql.CreateCommand(sql, connection);
            if (id != 0) {
                // The id is bound as an int parameter only when the WHERE clause names @id; the
                // other two filters add no parameters.
                command.AddParameter("@id", SqlDbType.Int).Value = id;
            }
            DataSet dataSet = Sql.ExecuteDataSet(command);
            #endregion

            #region Populate Up the Dictionary

            Dictionary<Int32, SynchronizationLog> dictionary = new Dictionary<Int32, SynchronizationLog>();
            // Only the first table of the DataSet is read into the dictionary.
            this.PopulateDictionary(dictionary, connection, Sql.GetTable(dataSet, 0));

            #endregion

            return dictionary;
        }

        /// <summary>
        /// Turns each row into an entity and adds it under its ID; a null table leaves the
        /// dictionary unchanged, and when two rows share an ID the first one is kept.
        /// </summary>
        internal void PopulateDictionary(Dictionary<Int32, SynchronizationLog> dictionary, ConnectionWrapper connection, DataTable table) {
            if (table != null) {

                #region Process the Table

                foreach (DataRow row in table.Rows) {

                    SynchronizationLog entity = new SynchronizationLog();

                    #region Read the row into the entity

                    //Primary Key ID
                    entity.ID = Sql.ReadInt(row, Schema.SynchronizationLog.ID);

                    //Description
                    entity.Description = Sql.ReadString(row, Schema.SynchronizationLog.Description);

                    //CPU ID Hash
                    entity.CPUIdHash = Sql.ReadString(row, Schema.SynchronizationLog.CPUIdHash);

                    //Auto Synch Minutes
                    entity.AutoSynchMinutes = Sql.ReadInt(row, Schema.SynchronizationLog.AutoSynchMinutes);

                    //ExternalSourceType (DEFINITION)
                    entity.ExternalSourceType = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.SynchronizationLog.ExternalSourceType_DefID));

                    //External Options
                    entity.ExternalOptions = Sql.ReadString(row, Schema.SynchronizationLog.ExternalOptions);

                    //Last Synchronized
                    entity.LastSynchronized = Sql.ReadDateTime(row, Schema.SynchronizationLog.LastSynchronized);

                    //Standard Fields
                    entity.DateCreated = Sql.ReadDateTime(row, Schema.SynchronizationLog.DateCreated);
                    entity.LastUpdated = Sql.ReadDateTime(row, Schema.SynchronizationLog.LastUpdated);
                    entity.DBRowVersion = Sql.ReadBinary(row, Schema.SynchronizationLog.DBRowVersion);

                    #endregion

                    // Cleared after all fields are set so that a freshly read entity counts as
                    // unchanged; BulkSave only updates existing entities whose IsDirty is true.
                    entity.IsDirty = false;

                    // Dictionary.Add throws on a duplicate key, so this check keeps the first row
                    // for an ID and skips the rest.
                    if (!dictionary.ContainsKey(entity.ID)) {
                        dictionary.Add(entity.ID, entity);
                    }
                }
                #endregion
            }
        }

        /// <summary>
        /// Returns the entity with the given ID, or a newly constructed SynchronizationLog rather
        /// than null when id is 0 or no row matches, so a missing row never surfaces as null.
        /// </summary>
        internal SynchronizationLog Read(ConnectionWrapper connection, Int32 id) {

            SynchronizationLog entity = new SynchronizationLog();

            if (id != 0) {

                if (this.UseDictionary) {

                    #region Get the Entity from the Dictionary

                    Dictionary<Int32, SynchronizationLog> dictionary = this.GetDictionary(connection);

                    if (dictionary.ContainsKey(id)) {
                        // The cached entity is returned through Clone, and its ExternalSourceType
                        // is read again through DefinitionPersistence instead of being taken from
                        // the cache.
                        entity = dictionary[id].Clone();

                        entity.ExternalSourceType = DefinitionPersistence.Instance.Read(connection, entity.ExternalSourceType.ID);

                        entity.IsDirty = false;
                    }
                    #endregion

                } else {

                    #region Read the Dictionary

                    // Without the cache, a fresh single-row query runs on every call, and the
                    // entity from that throwaway dictionary is returned as it is.
                    Dictionary<Int32, SynchronizationLog> dictionary = this.ReadDictionary(connection, id);

                    if (dictionary.ContainsKey(id)) {
                        entity = dictionary[id];
                    }
                    #endregion
                }
            }

            return entity;
        }

        /// <summary>
        /// Returns every row as a list in the dictionary's enumeration order; an empty table gives
        /// an empty list, never null.
        /// </summary>
        internal List<SynchronizationLog> ReadAll(ConnectionWrapper connection) {

            List<SynchronizationLog> entityList = new List<SynchronizationLog>();

            if (this.UseDictionary) {

                #region Get the Entities from the Dictionary

                Dictionary<Int32, SynchronizationLog> dictionary = this.GetDictionary(connection);

                foreach (SynchronizationLog dictionaryEntity in dictionary.Values) {

                    SynchronizationLog entity = dictionaryEntity.Clone();

                    entity.ExternalSourceType = DefinitionPersistence.Instance.Read(connection, entity.ExternalSourceType.ID);

                    entity.IsDirty = false;

                    entityList.Add(entity);
                }

                #endregion

            } else {

                #region Read the Dictionary

                Dictionary<Int32, SynchronizationLog> dictionary = this.ReadDictionary(connection);
                entityList.AddRange(dictionary.Values);

                #endregion
            }

            return entityList;
        }

        #endregion

        #region Populate Methods

        /// <summary>
        /// Fills a caller-supplied entity from one row, including the ExternalSourceType lookup
        /// that needs the connection; ArgumentValidation.CheckNull rejects a null row before any
        /// field is read.
        /// </summary>
        internal void Populate(SynchronizationLog entity, ConnectionWrapper connection, DataRow row) {

            ArgumentValidation.CheckNull(row, "row");

            #region Read the row into the entity

            //Primary Key ID
            entity.ID = Sql.ReadInt(row, Schema.SynchronizationLog.ID);

            //Description
            entity.Description = Sql.ReadString(row, Schema.SynchronizationLog.Description);

            //CPU ID Hash
            entity.CPUIdHash = Sql.ReadString(row, Schema.SynchronizationLog.CPUIdHash);

            //Auto Synch Minutes
            entity.AutoSynchMinutes = Sql.ReadInt(row, Schema.SynchronizationLog.AutoSynchMinutes);

            //ExternalSourceType (DEFINITION)
            entity.ExternalSourceType = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.SynchronizationLog.ExternalSourceType_DefID));

            //External Options
            entity.ExternalOptions = Sql.ReadString(row, Schema.SynchronizationLog.ExternalOptions);

            //Last Synchronized
            entity.LastSynchronized = Sql.ReadDateTime(row, Schema.SynchronizationLog.LastSynchronized);

            //Standard Fields
            entity.DateCreated = Sql.ReadDateTime(row, Schema.SynchronizationLog.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, Schema.SynchronizationLog.LastUpdated);
            entity.DBRowVersion = Sql.ReadBinary(row, Schema.SynchronizationLog.DBRowVersion);

            #endregion

            entity.IsDirty = false;
        }

        /// <summary>
        /// Same as Populate but without ExternalSourceType, so it needs no connection and leaves
        /// that property as it already was on the entity.
        /// </summary>
        internal void PopulateNoChildren(SynchronizationLog entity, DataRow row) {

            ArgumentValidation.CheckNull(row, "row");

            #region Read the row into the entity

            //Primary Key ID
            entity.ID = Sql.ReadInt(row, Schema.SynchronizationLog.ID);

            //Description
            entity.Description = Sql.ReadString(row, Schema.SynchronizationLog.Description);

            //CPU ID Hash
            entity.CPUIdHash = Sql.ReadString(row, Schema.SynchronizationLog.CPUIdHash);

            //External Options
            entity.ExternalOptions = Sql.ReadString(row, Schema.SynchronizationLog.ExternalOptions);

            //Auto Synch Minutes
            entity.AutoSynchMinutes = Sql.ReadInt(row, Schema.SynchronizationLog.AutoSynchMinutes);

            //Last Synchronized
            entity.LastSynchronized = Sql.ReadDateTime(row, Schema.SynchronizationLog.LastSynchronized);

            //Standard Fields
            entity.DateCreated = Sql.ReadDateTime(row, Schema.SynchronizationLog.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, Schema.SynchronizationLog.LastUpdated);
            entity.DBRowVersion = Sql.ReadBinary(row, Schema.SynchronizationLog.DBRowVersion);

            #endregion

            entity.IsDirty = false;
        }

        #endregion

        #region Save Methods

        /// <summary>
        /// Wraps one entity in a list for BulkSave; a single entity is below the 50-entity
        /// bulk-insert threshold, so it always goes through the adapter batch.
        /// </summary>
        internal Boolean Save(ConnectionWrapper connection, SynchronizationLog entity) {

            List<SynchronizationLog> entities = new List<SynchronizationLog>();

            entities.Add(entity);

            return BulkSave(connection, entities);
        }

        /// <summary>
        /// Saves the list and returns true only when every step succeeds; each result is combined
        /// with &amp;=, so once the flag turns false it stays false.
        /// </summary>
        internal Boolean BulkSave(ConnectionWrapper connection, List<SynchronizationLog> entities) {

            Boolean success = true;

            if (success) {

                // A list of 50 or more entities that are all new takes the SqlBulkCopy path; every
                // other list goes through the batch table.
                if (this.IsBulkInsertable(entities)) {

                    success &= this.BulkInsert(connection, entities);

                } else {

                    #region Determine Insert, Update and Delete ...csv lists

                    #region Prepare the Batch Save Tables

                    DataTable batchDataTable = this.CreateBatchDataTable();

                    Dictionary<Int32, SynchronizationLog> updateDictionary = new Dictionary<Int32, SynchronizationLog>();
                    List<Int32> deletedIds = new List<Int32>();

                    foreach (SynchronizationLog entity in entities) {
                        // Selects the entities that need work: new and not deleted (insert),
                        // existing and marked for deletion (delete), or existing, kept and dirty
                        // (update). A new entity marked for deletion and a clean existing one are
                        // skipped.
                        if ((entity.ID == 0 && !entity.MarkedForDeletion) || (entity.ID != 0 && entity.MarkedForDeletion) || (entity.ID != 0 && !entity.MarkedForDeletion && entity.IsDirty) ) {
                            // Once an ID is queued for deletion, later entities with the same ID
                            // get no row, so each ID is deleted at most once per batch.
                            if (!deletedIds.Contains(entity.ID)) {
                                Int32 rowIndex = this.AddBatchDataTableRow(batchDataTable, entity);
                                // updateDictionary maps each batch row's RowIndex back to its
                                // entity, so the adapter's results can be copied onto the right
                                // entity afterwards.
                                updateDictionary.Add(rowIndex, entity);
                                if (entity.MarkedForDeletion) {
                                    deletedIds.Add(entity.ID);
                                }
                            }
                        }
                    }
                    #endregion
                    #endregion

                    // With nothing to insert, update or delete, no command runs and true is
                    // returned.
                    if (updateDictionary.Count > 0) {

                        #region Execute the batch at the database

                        // The adapter chooses the insert, update or delete command for each row
                        // from its RowState, which AddBatchDataTableRow sets.
                        AdapterWrapper sqlAdapter = Sql.CreateAdapter(batchDataTable);
                        sqlAdapter.SetInsertCommand(this.GenerateBatchInsertCommand(connection));
                        sqlAdapter.SetUpdateCommand(this.GenerateBatchUpdateCommand(connection));
                        sqlAdapter.SetDeleteCommand(this.GenerateBatchDeleteCommand(connection));
                        success &= Sql.ExecuteAdapter(sqlAdapter);

                        #endregion

                        if (success) {

                            if (this.RecordActivity) {
                                this.StartActivityLog();
                            }

                            #region Update the interface entities for ID and IsDirty

                            // Walks the rows after the adapter run; for inserted rows the ID
                            // column now holds the identity value returned through the @id output
                            // parameter, and copying it onto the entity gives a new entity its
                            // database ID.
                            foreach (DataRow row in batchDataTable.Rows) {
                                if (!row.HasErrors) {
                                    Int32 rowIndex = Sql.ReadInt(row, BaseEntityPersistence.BatchTableSchema.RowIndex);
                                    if (updateDictionary.ContainsKey(rowIndex)) {
                                        if (this.RecordActivity) {
                                            this.AddActivityLogEntry(updateDictionary[rowIndex], "SynchronizationLog", updateDictionary[rowIndex].ID, Sql.ReadInt(row, Schema.SynchronizationLog.ID));
                                        }
                                        updateDictionary[rowIndex].ID = Sql.ReadInt(row, Schema.SynchronizationLog.ID);
                                        updateDictionary[rowIndex].IsDirty = false;
                                    } else {
                                        // Every staged row was registered in updateDictionary, so
                                        // a missing key means the table and the dictionary are out
                                        // of step, and Fail is called.
                                        ArgumentValidation.Fail("The dictionary [updateDictionary] does not contain a key for rowIndex [{0}].", rowIndex);
                                    }
                                } else {
                                    // A row still in the Deleted state with errors did not get
                                    // deleted, so its ID is removed from deletedIds and no
                                    // deletion record is written for it; the Original version is
                                    // read because a deleted row has no current values.
                                    if (row.RowState == DataRowState.Deleted) {
                                        Int32 id = Sql.ReadInt(row, Schema.SynchronizationLog.ID, DataRowVersion.Original);
                                        if (deletedIds.Contains(id)) {
                                            deletedIds.Remove(id);
                                        }
                                    }
                                }
                            }

                            if (this.RecordActivity) {
                                foreach (SynchronizationLog entity in entities) {
                                    if (entity.MarkedForDeletion) {
                                        this.AddActivityLogEntry(entity, "SynchronizationLog", entity.ID, entity.ID);
                                    }
                                }
                                success &= this.SaveActivityLog(connection);
                            }

                            #endregion

                            // Passes the IDs left in deletedIds, those whose delete reported no
                            // error, to the base class so that deletion records are written for
                            // them.
                            success &= this.CreateDeletedDatabaseUpdatedLogRecords(connection, "SynchronizationLog", deletedIds);

                            // When the cache is in use, it is marked stale so that the next
                            // GetDictionary call reloads it.
                            if (this.UseDictionary) {
                                this.ResetDictionaryLastRefreshed();
                            }
                        }
                    }
                }
            }

            return success;
        }

        /// <summary>
        /// Insert the specified List of SynchronizationLog entities using BULK INSERT.
        /// </summary>
        private Boolean BulkInsert(ConnectionWrapper connection, List<SynchronizationLog> entities) {

            Boolean success = true;

            // The highest ID before the copy is the base for the IDs assigned afterwards.
            Int32 maxIDExisting = this.GetMaxID(connection, "SynchronizationLog");

            if (success) {

                DataTable batchDataTable = this.CreateBatchDataTable();

                foreach (SynchronizationLog entity in entities) {
                    this.AddBatchDataTableRow(batchDataTable, entity);
                }

                // RowIndex is used only for batch bookkeeping and has no column in the table, so
                // it is dropped before the copy.
                batchDataTable.Columns.Remove("RowIndex");

                // The copy joins the transaction returned by TransactionWrapper.GetTransaction, so
                // it commits or rolls back with the rest of that work; the timeout is 180 seconds.
                using (System.Data.SqlClient.SqlBulkCopy bulkCopy = new System.Data.SqlClient.SqlBulkCopy(connection.Connection, System.Data.SqlClient.SqlBulkCopyOptions.Default, TransactionWrapper.GetTransaction())) {
                    bulkCopy.BulkCopyTimeout = 180;
                    bulkCopy.DestinationTableName = "SynchronizationLog";
                    // Columns are mapped by name; DateCreated, LastUpdated and DBRowVersion are
                    // not in the batch table, so they are not copied.
                    bulkCopy.ColumnMappings.Add(Schema.SynchronizationLog.ID.Name, Schema.SynchronizationLog.ID.Name);
                    bulkCopy.ColumnMappings.Add(Schema.SynchronizationLog.Description.Name, Schema.SynchronizationLog.Description.Name);
                    bulkCopy.ColumnMappings.Add(Schema.SynchronizationLog.CPUIdHash.Name, Schema.SynchronizationLog.CPUIdHash.Name);
                    bulkCopy.ColumnMappings.Add(Schema.SynchronizationLog.AutoSynchMinutes.Name, Schema.SynchronizationLog.AutoSynchMinutes.Name);
                    bulkCopy.ColumnMappings.Add(Schema.SynchronizationLog.ExternalSourceType_DefID.Name, Schema.SynchronizationLog.ExternalSourceType_DefID.Name);
                    bulkCopy.ColumnMappings.Add(Schema.SynchronizationLog.ExternalOptions.Name, Schema.SynchronizationLog.ExternalOptions.Name);
                    bulkCopy.ColumnMappings.Add(Schema.SynchronizationLog.LastSynchronized.Name, Schema.SynchronizationLog.LastSynchronized.Name);
                    bulkCopy.WriteToServer(batchDataTable);
                    bulkCopy.Close();
                }

                Int32 maxIDAfter = this.GetMaxID(connection, "SynchronizationLog");

                // Succeeds only if the maximum ID grew by exactly the number of entities: a
                // maximum of 120 before and 60 entities must give 180 after; otherwise no IDs are
                // assigned and false is returned.
                success = (maxIDAfter == (maxIDExisting + entities.Count));
            }

            if (success) {

                if (this.RecordActivity) {
                    this.StartActivityLog();
                }

                #region Update the interface entities for ID and IsDirty

                for (int i = 0; i < entities.Count; i++) {

                    // IDs are handed out in list order, counting up from the old maximum: with a
                    // maximum of 120, the first entity gets 121 and the sixtieth gets 180.
                    Int32 interfaceEntityID = maxIDExisting + i + 1;

                    if (this.RecordActivity) {
                        this.AddActivityLogEntry(entities[i], "SynchronizationLog", entities[i].ID, interfaceEntityID);
                    }

                    entities[i].ID = interfaceEntityID;
                    entities[i].IsDirty = false;
                }

                if (this.RecordActivity) {
                    success &= this.SaveActivityLog(connection);
                }

                #endregion
            }

            // Runs whether or not the copy succeeded, so the cache, when in use, is reloaded after
            // any bulk attempt.
            if (this.UseDictionary) {
                this.ResetDictionaryLastRefreshed();
            }

            return success;
        }

        /// <summary>
        /// Both the size threshold and the all-new rule must hold; a single existing or deleted
        /// entity sends the whole list to the batch path.
        /// </summary>
        private Boolean IsBulkInsertable(List<SynchronizationLog> entities) {
            if (entities.Count < 50) {
                return false;
            }
            foreach (SynchronizationLog entity in entities) {
                if (entity.ID != 0 || entity.MarkedForDeletion) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// While this returns false, neither save path starts, fills or saves an activity log.
        /// </summary>
        private Boolean RecordActivity {
            get {
                return false;
            }
        }

        /// <summary>
        /// Update statement for modified rows: each parameter takes its value from the matching
        /// batch column, LastUpdated is set by the server's getdate(), and UpdatedRowSource.None
        /// means nothing is read back into the row.
        /// </summary>
        private CommandWrapper GenerateBatchUpdateCommand(ConnectionWrapper connection) {

            String sql = String.Empty;
            sql += "UPDATE [SynchronizationLog] SET ";
            sql += "   Description = @description, ";
            sql += "   CPUIdHash = @cPUIdHash, ";
            sql += "   AutoSynchMinutes = @autoSynchMinutes, ";
            sql += "   ExternalSourceType_DefID = @externalSourceType_DefID, ";
            sql += "   ExternalOptions = @externalOptions, ";
            sql += "   LastSynchronized = @lastSynchronized, ";
            sql += "   LastUpdated = getdate() ";
            sql += "WHERE ID = @id";

            CommandWrapper sqlCommand = Sql.CreateCommand(sql, connection);

            Sql.SetParameterSourceColumn(sqlCommand, "@description", Schema.SynchronizationLog.Description);
            Sql.SetParameterSourceColumn(sqlCommand, "@cPUIdHash", Schema.SynchronizationLog.CPUIdHash);
            Sql.SetParameterSourceColumn(sqlCommand, "@autoSynchMinutes", Schema.SynchronizationLog.AutoSynchMinutes);
            Sql.SetParameterSourceColumn(sqlCommand, "@externalSourceType_DefID", Schema.SynchronizationLog.ExternalSourceType_DefID);
            Sql.SetParameterSourceColumn(sqlCommand, "@externalOptions", Schema.SynchronizationLog.ExternalOptions);
            Sql.SetParameterSourceColumn(sqlCommand, "@lastSynchronized", Schema.SynchronizationLog.LastSynchronized);

            Sql.SetParameterSourceColumn(sqlCommand, "@id", Schema.SynchronizationLog.ID);

            sqlCommand.Command.UpdatedRowSource = UpdateRowSource.None;

            return sqlCommand;
        }

        private CommandWrapper GenerateBatchInsertCommand(ConnectionWrapper connection) {

            String sql = String.Empty;
            sql += "INSERT INTO [SynchronizationLog] ( ";
            sql += "   Description, ";
            sql += "   CPUIdHash, ";
            sql += "   AutoSynchMinutes, ";
            sql += "   ExternalSourceType_DefID, ";
            sql += "   ExternalOptions, ";
            sql += "   LastSynchronized, ";
            sql += "   LastUpdated, ";
            sql += "   DateCreated ";
            sql += ") VALUES";
            sql += "(";
            sql += "   @description, ";
            sql += "   @cPUIdHash, ";
            sql += "   @autoSynchMinutes, ";
            sql += "   @externalSourceType_DefID, ";
            sql += "   @externalOptions, ";
            sql += "   @lastSynchronized, ";
            sql += "   getdate(), ";
            sql += "   getdate()) ";
            sql += "SET @id = SCOPE_IDENTITY() ";

            CommandWrapper sqlCommand = Sql.CreateCommand(sql, connection);

            Sql.SetParameterSourceColumn(sqlCommand, "@description", Schema.SynchronizationLog.Description);
            Sql.SetParameterSourceColumn(sqlCommand, "@cPUIdHash", Schema.SynchronizationLog.CPUIdHash);
            Sql.SetParameterSourceColumn(sqlCommand, "@autoSynchMinutes", Schema.SynchronizationLog.AutoSynchMinutes);
            Sql.SetParameterSourceColumn(sqlCommand, "@externalSourceType_DefID", Schema.SynchronizationLog.ExternalSourceType_DefID);
            Sql.SetParameterSourceColumn(sqlCommand, "@externalOptions", Schema.SynchronizationLog.ExternalOptions);
            Sql.SetParameterSourceColumn(sqlCommand, "@lastSynchronized", Schema.SynchronizationLog.LastSynchronized);

            Sql.SetParameterSourceColumn(sqlCommand, "@id", Schema.SynchronizationLog.ID, ParameterDirection.Output);

            sqlCommand.Command.UpdatedRowSource = UpdateRowSource.OutputParameters;

            return sqlCommand;
        }

        /// <summary>
        /// Delete-by-ID statement that the adapter runs for rows in the Deleted state; nothing is
        /// read back into the row.
        /// </summary>
        private CommandWrapper GenerateBatchDeleteCommand(ConnectionWrapper connection) {
            String sql = String.Empty;
            sql += "DELETE FROM [SynchronizationLog] WHERE ID = @id ";

            CommandWrapper sqlCommand = Sql.CreateCommand(sql, connection);
            Sql.SetParameterSourceColumn(sqlCommand, "@id", Schema.SynchronizationLog.ID);
            sqlCommand.Command.UpdatedRowSource = UpdateRowSource.None;

            return sqlCommand;
        }

        /// <summary>
        /// Schema of the staging table: RowIndex plus the columns the save commands write;
        /// server-set columns are left out.
        /// </summary>
        private DataTable CreateBatchDataTable() {

            DataTable dataTable = new DataTable();

            Sql.AddColumn(dataTable, BaseEntityPersistence.BatchTableSchema.RowIndex);
            Sql.AddColumn(dataTable, Schema.SynchronizationLog.ID);
            Sql.AddColumn(dataTable, Schema.SynchronizationLog.Description);
            Sql.AddColumn(dataTable, Schema.SynchronizationLog.CPUIdHash);
            Sql.AddColumn(dataTable, Schema.SynchronizationLog.AutoSynchMinutes);
            Sql.AddColumn(dataTable, Schema.SynchronizationLog.ExternalSourceType_DefID);
            Sql.AddColumn(dataTable, Schema.SynchronizationLog.ExternalOptions);
            Sql.AddColumn(dataTable, Schema.SynchronizationLog.LastSynchronized);

            return dataTable;
        }

        /// <summary>
        /// Appends one row that mirrors the entity and returns its RowIndex, which is the row count
        /// before the add, so the indices in a batch run 0, 1, 2 and so on.
        /// </summary>
        private Int32 AddBatchDataTableRow(DataTable batchDataTable, SynchronizationLog entity) {

            int rowIndex = batchDataTable.Rows.Count;

            DataRow row = batchDataTable.NewRow();
            Sql.Write(row, BaseEntityPersistence.BatchTableSchema.RowIndex, rowIndex);

            Sql.Write(row, Schema.SynchronizationLog.ID, entity.ID);
            Sql.Write(row, Schema.SynchronizationLog.Description, entity.Description);
            Sql.Write(row, Schema.SynchronizationLog.CPUIdHash, entity.CPUIdHash);
            Sql.Write(row, Schema.SynchronizationLog.AutoSynchMinutes, entity.AutoSynchMinutes);
            Sql.Write(row, Schema.SynchronizationLog.ExternalSourceType_DefID, entity.ExternalSourceType.ID);
            Sql.Write(row, Schema.SynchronizationLog.ExternalOptions, entity.ExternalOptions);
            Sql.Write(row, Schema.SynchronizationLog.LastSynchronized, entity.LastSynchronized);

            batchDataTable.Rows.Add(row);
            // AcceptChanges moves the new row from Added to Unchanged, which the next step needs:
            // SetAdded and SetModified work only on unchanged rows, and deleting an Added row
            // would remove it outright instead of leaving a Deleted row for the delete command.
            row.AcceptChanges();
            // Deletion is checked before the ID, so an existing entity marked for deletion gets a
            // Deleted row and never an update.
            if (entity.MarkedForDeletion) {
                row.Delete();
            } else if (entity.ID == 0) {
                row.SetAdded();
            } else {
                row.SetModified();
            }

            return rowIndex;
        }

        #endregion
    }
}
