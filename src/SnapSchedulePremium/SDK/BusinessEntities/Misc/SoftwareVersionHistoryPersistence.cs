using System;
using System.Collections.Generic;

using System.Data;

using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;

using TORSATRA.SnapSchedulePremium.SDK.Schema;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Misc
{
    /// <summary>
    /// <para>Persistence class for the SoftwareVersionHistory entity.</para>
    /// <para>Code generated on 7/29/2016 8:48:43 AM.</para>
    /// <para>Standard Base: 1.0.10.</para>
    /// </summary>
    internal class SoftwareVersionHistoryPersistence : BaseEntityPersistence
    {
        /// <summary>
        /// Cache used only when UseDictionary is true. It is refreshed in GetDictionary.
        /// </summary>
        private Dictionary<int, SoftwareVersionHistory> dictionary = null;

        #region Singleton
        /// <summary>
        /// ThreadStatic gives each thread its own instance. A field initializer would run on only
        /// one thread, so the getter creates the instance lazily per thread.
        /// </summary>
        [ThreadStatic]
        private static SoftwareVersionHistoryPersistence instance;
        public static SoftwareVersionHistoryPersistence Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new SoftwareVersionHistoryPersistence();
                }

                return instance;
            }
        }
        // This SDK is used by other systems (Ex: a WCF service),
        // thus we need a way to dispose of our singletons manually.
        public static void KillInstance()
        {
            // Clears only the calling thread's instance, because the field is ThreadStatic.
            if (instance != null)
            {
                instance = null;
            }
        }
        #endregion

        #region Dictionary Helpers
        /// <summary>
        /// <para>Flag to determine if this persistence will use a dictionary or not.</para>
        /// <para>Code generated on 7/29/2016 8:48:43 AM.</para>
        /// <para>Standard Base: 1.0.10.</para>
        /// </summary>
        private bool UseDictionary
        {
            get
            {
                // Always false. Read and ReadAll therefore query the database on every call, and
                // the cache paths never run in this class.
                return false;
            }
        }
        /// <summary>
        /// <para>Gets the SoftwareVersionHistory dictionary.</para>
        /// <para>Summary of the dictionary: Key [int] -> Value [SoftwareVersionHistory].</para>
        /// <para>Code generated on 7/29/2016 8:48:43 AM.</para>
        /// <para>Standard Base: 1.0.10.</para>
        /// </summary>
        /// <param name="connection">A Sql ConnectionWrapper.</param> 
        /// <returns>The SoftwareVersionHistory dictionary.</returns>
        private Dictionary<int, SoftwareVersionHistory> GetDictionary(ConnectionWrapper connection)
        {
            if (!this.UseDictionary)
            {
                // Reaching this with the flag off is treated as misuse. The cache is never meant
                // to be built then.
                ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
            }

            // Reloads when LastUpdated shows a newer change or when nothing has been loaded yet on
            // this thread.
            if (this.CheckIfDictionaryNeedsRefreshing(Schema.SoftwareVersionHistory.LastUpdated) || this.dictionary == null)
            {
                this.dictionary = this.ReadDictionary(connection);
            }
            return this.dictionary;
        }
        /// <summary>
        /// <para>Reads the SoftwareVersionHistory dictionary.</para>
        /// <para>Summary of the dictionary: Key [int] -> Value [SoftwareVersionHistory].</para>
        /// <para>Code generated on 7/29/2016 8:48:43 AM.</para>
        /// <para>Standard Base: 1.0.10.</para>
        /// </summary>
        /// <param name="connection">A Sql ConnectionWrapper.</param>
        /// <returns>The SoftwareVersionHistory dictionary.</returns>
        private Dictionary<int, SoftwareVersionHistory> ReadDictionary(ConnectionWrapper connection)
        {
            // ID 0 and an empty field name mean no filter, so the whole table is read.
            return this.ReadDictionary(connection, 0, string.Empty, string.Empty);
        }
        /// <summary>
        /// <para>Reads the SoftwareVersionHistory dictionary.</para>
        /// <para>Summary of the dictionary: Key [int] -> Value [SoftwareVersionHistory].</para>
        /// <para>Code generated on 7/29/2016 8:48:43 AM.</para>
        /// <para>Standard Base: 1.0.10.</para>
        /// </summary>
        /// <param name="connection">A Sql ConnectionWrapper.</param>
        /// <param name="id">The SoftwareVersionHistory ID.</param>
        /// <returns>The SoftwareVersionHistory dictionary.</returns>
        private Dictionary<int, SoftwareVersionHistory> ReadDictionary(ConnectionWrapper connection, int id)
        {
            return this.ReadDictionary(connection, id, string.Empty, string.Empty);
        }
        /// <summary>
        /// <para>Reads the SoftwareVersionHistory dictionary.</para>
        /// <para>Summary of the dictionary: Key [int] -> Value [SoftwareVersionHistory].</para>
        /// <para>Code generated on 7/29/2016 8:48:43 AM.</para>
        /// <para>Standard Base: 1.0.10.</para>
        /// </summary>
        /// <param name="connection">A Sql ConnectionWrapper.</param>
        /// <param name="parentIDFieldName">The name of the parent ID field (ex: For child classes).</param>
        /// <param name="parentIDList">A list of parentIDs to search by (ex: For child classes).</param>
        /// <returns>The SoftwareVersionHistory dictionary.</returns>
        private Dictionary<int, SoftwareVersionHistory> ReadDictionary(ConnectionWrapper connection, string parentIDFieldName, List<int> parentIDList)
        {
            string parentIDListString = string.Empty;
            // Builds a comma-separated list for the IN clause. For example, three IDs give three
            // formatted values joined by ", ". An empty list gives an empty string.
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
        /// <para>Reads the SoftwareVersionHistory dictionary.</para>
        /// <para>Summary of the dictionary: Key [int] -> Value [SoftwareVersionHistory].</para>
        /// <para>Code generated on 7/29/2016 8:48:43 AM.</para>
        /// <para>Standard Base: 1.0.10.</para>
        /// </summary>
        /// <param name="connection">A Sql ConnectionWrapper.</param>
        /// <param name="id">The SoftwareVersionHistory ID (set to 0 to ignore).</param>
        /// <param name="parentIDFieldName">The name of the parent ID field (set to string.Empty to ignore).</param>
        /// <param name="parentIDListString">The list of parentIDs to search by (set to string.Empty to ignore).</param>
        /// <returns>The SoftwareVersionHistory dictionary.</returns>
        private Dictionary<int, SoftwareVersionHistory> ReadDictionary(ConnectionWrapper connection, int id, string parentIDFieldName, string parentIDListString)
        {
            string sql = string.Empty;

            sql += "SELECT * FROM [SoftwareVersionHistory] ";

            // The ID filter takes precedence. The parent filter applies only when id is 0 and a
            // field name is given.
            if (id != 0)
            {
                sql += "WHERE [SoftwareVersionHistory].ID = @id ";
            }
            else if (parentIDFieldName.Length > 0)
            {
                // The field name and ID list go into the SQL text directly, not as parameters.
                sql += string.Format("WHERE [SoftwareVersionHistory].{0} IN ({1}) ", parentIDFieldName, parentIDListString);
            }

            CommandWrapper selectCommand = Sql.CreateCommand(sql, connection);

            // @id is added only when the WHERE clause above uses it.
            if (id != 0)
            {
                selectCommand.AddParameter("@id", SqlDbType.Int).Value = id;
            }

            DataSet entities = Sql.ExecuteDataSet(selectCommand);

            Dictionary<int, SoftwareVersionHistory> dictionary = new Dictionary<int, SoftwareVersionHistory>();

            // Only the first table of the result set is read.
            this.PopulateDictionary(dictionary, connection, Sql.GetTable(entities, 0));

            return dictionary;
        }
        /// <summary>
        /// <para>Populates the SoftwareVersionHistory dictionary.</para>
        /// <para>Code generated on 7/29/2016 8:48:43 AM.</para>
        /// <para>Standard Base: 1.0.10.</para>
        /// </summary>
        /// <param name="dictionary">The SoftwareVersionHistory dictionary.</param>
        /// <param name="connection">A Sql ConnectionWrapper.</param>
        /// <param name="table">The SoftwareVersionHistory data table.</param>
        internal void PopulateDictionary(Dictionary<int, SoftwareVersionHistory> dictionary, ConnectionWrapper connection, DataTable table)
        {
            // A null table leaves the dictionary unchanged, and the caller gets it back empty.
            if (table != null)
            {
                SoftwareVersionHistory entity = null;
                foreach (DataRow row in table.Rows)
                {
                    entity = new SoftwareVersionHistory();
                    entity.ID = Sql.ReadInt(row, Schema.SoftwareVersionHistory.ID);
                    entity.Version = Sql.ReadString(row, Schema.SoftwareVersionHistory.Version);
                    entity.Description = Sql.ReadString(row, Schema.SoftwareVersionHistory.Description);
                    entity.ReleaseDate = Sql.ReadDateTime(row, Schema.SoftwareVersionHistory.ReleaseDate);
                    entity.DateCreated = Sql.ReadDateTime(row, Schema.SoftwareVersionHistory.DateCreated);
                    entity.LastUpdated = Sql.ReadDateTime(row, Schema.SoftwareVersionHistory.LastUpdated);
                    entity.DBRowVersion = Sql.ReadBinary(row, Schema.SoftwareVersionHistory.DBRowVersion);

                    // A freshly read entity starts clean, so the flag is cleared after all fields
                    // are assigned.
                    entity.IsDirty = false;
                    // When IDs repeat, the first row wins and later rows are ignored.
                    if (!dictionary.ContainsKey(entity.ID))
                    {
                        dictionary.Add(entity.ID, entity);
                    }
                }
            }
        }
        #endregion

        #region Individual Routines
        /// <summary>
        /// <para>Reads the SoftwareVersionHistory from the database.</para>
        /// <para>Code generated on 7/29/2016 8:48:43 AM.</para>
        /// <para>Standard Base: 1.0.10.</para>
        /// </summary>
        /// <param name="connection">The Sql ConnectionWrapper to be used.</param>
        /// <param name="id">The primary key.</param>
        /// <returns>The SoftwareVersionHistory from the database.</returns>
        internal SoftwareVersionHistory Read(ConnectionWrapper connection, int id)
        {
            // ID 0, or an ID with no matching row, returns this newly constructed entity without
            // error. ID 0 skips the query entirely.
            SoftwareVersionHistory entity = new SoftwareVersionHistory();

            if (id != 0)
            {
                if (this.UseDictionary)
                {
                    Dictionary<int, SoftwareVersionHistory> dictionary = this.GetDictionary(connection);
                    if (dictionary.ContainsKey(id))
                    {
                        // Returns a clone so callers cannot change the cached copy.
                        entity = dictionary[id].Clone();
                        entity.IsDirty = false;
                    }
                }
                else
                {
                    Dictionary<int, SoftwareVersionHistory> dictionary = this.ReadDictionary(connection, id);
                    if (dictionary.ContainsKey(id))
                    {
                        entity = dictionary[id];
                    }
                }
            }

            return entity;
        }
        /// <summary>
        /// <para>Reads all the SoftwareVersionHistory records from the database.</para>
        /// <para>Code generated on 7/29/2016 8:48:43 AM.</para>
        /// <para>Standard Base: 1.0.10.</para>
        /// </summary>
        /// <param name="connection">A Sql ConnectionWrapper.</param>
        /// <returns>The SoftwareVersionHistory list.</returns>
        internal List<SoftwareVersionHistory> ReadAll(ConnectionWrapper connection)
        {
            List<SoftwareVersionHistory> entityList = new List<SoftwareVersionHistory>();

            if (this.UseDictionary)
            {
                Dictionary<int, SoftwareVersionHistory> dictionary = this.GetDictionary(connection);
                foreach (SoftwareVersionHistory entity in dictionary.Values)
                {
                    // Each entity is cloned so the cached values stay unchanged by callers.
                    SoftwareVersionHistory clone = entity.Clone();
                    clone.IsDirty = false;
                    entityList.Add(clone);
                }
            }
            else
            {
                Dictionary<int, SoftwareVersionHistory> entityDictionary = this.ReadDictionary(connection);
                entityList.AddRange(entityDictionary.Values);
            }

            return entityList;
        }
        /// <summary>
        /// <para>Populates the entity from a database row.</para>
        /// <para>Code generated on 7/29/2016 8:48:43 AM.</para>
        /// <para>Standard Base: 1.0.10.</para>
        /// </summary>
        /// <param name="entity">The SoftwareVersionHistory.</param> 
        /// <param name="connection">A Sql ConnectionWrapper.</param>
        /// <param name="row">The database row to populate the entity from.</param>
        internal void Populate(SoftwareVersionHistory entity, ConnectionWrapper connection, DataRow row)
        {
            ArgumentValidation.CheckNull(row, "row");

            entity.ID = Sql.ReadInt(row, Schema.SoftwareVersionHistory.ID);
            entity.Version = Sql.ReadString(row, Schema.SoftwareVersionHistory.Version);
            entity.Description = Sql.ReadString(row, Schema.SoftwareVersionHistory.Description);
            entity.ReleaseDate = Sql.ReadDateTime(row, Schema.SoftwareVersionHistory.ReleaseDate);
            entity.DateCreated = Sql.ReadDateTime(row, Schema.SoftwareVersionHistory.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, Schema.SoftwareVersionHistory.LastUpdated);
            entity.DBRowVersion = Sql.ReadBinary(row, Schema.SoftwareVersionHistory.DBRowVersion);
            entity.IsDirty = false;
        }
        /// <summary>
        /// <para>Saves the specified SoftwareVersionHistory to the database.</para>
        /// <para>Code generated on 7/29/2016 8:48:43 AM.</para>
        /// <para>Standard Base: 1.0.10.</para>
        /// </summary>
        /// <param name="connection">A Sql ConnectionWrapper.</param>
        /// <param name="entity">This SoftwareVersionHistory.</param>
        /// <returns>Status.</returns>
        internal bool Save(ConnectionWrapper connection, SoftwareVersionHistory entity)
        {
            List<SoftwareVersionHistory> entities = new List<SoftwareVersionHistory>();
            entities.Add(entity);

            // A single entity is always below the bulk-insert threshold, so it goes through the
            // batch adapter path.
            return this.BulkSave(connection, entities);
        }
        /// <summary>
        /// <para>Saves the SoftwareVersionHistory list to the database.</para>
        /// <para>Code generated on 7/29/2016 8:48:43 AM.</para>
        /// <para>Standard Base: 1.0.10.</para>
        /// </summary>
        /// <param name="connection">A Sql ConnectionWrapper.</param>
        /// <param name="entities">The SoftwareVersionHistory list.</param>
        /// <returns>Status.</returns>
        internal bool BulkSave(ConnectionWrapper connection, List<SoftwareVersionHistory> entities)
        {
            bool status = true;

            if (status)
            {
                // Bulk insert handles only lists of 50 or more new entities. It returns here and
                // skips the adapter path.
                if (this.IsBulkInsertable(entities))
                {
                    status = status & this.BulkInsert(connection, entities);
                    return status;
                }

                Dictionary<int, SoftwareVersionHistory> updateDictionary = new Dictionary<int, SoftwareVersionHistory>(); // Key: RowIndex, Value: SoftwareVersionHistory.
                List<int> deleteList = new List<int>(); // Key: SoftwareVersionHistory.ID.
                DataTable batchDataTable = this.CreateBatchDataTable();

                foreach (SoftwareVersionHistory entity in entities)
                {
                    // A row is sent only for a new entity to insert, an existing one to delete, or
                    // an existing dirty one to update. New entities marked for deletion and clean
                    // existing ones send nothing.
                    if ((entity.ID == 0 && !entity.MarkedForDeletion) ||
                        (entity.ID != 0 && entity.MarkedForDeletion) ||
                        (entity.ID != 0 && !entity.MarkedForDeletion && entity.IsDirty))
                    {
                        // An ID already queued for deletion earlier in the list is not sent again,
                        // either as a second delete or as an update.
                        if (deleteList.Contains(entity.ID))
                        {
                            continue;
                        }

                        int rowIndex = this.AddBatchDataTableRow(batchDataTable, entity);
                        // The key is the row index, because new rows all share ID 0 until the
                        // insert assigns one.
                        updateDictionary.Add(rowIndex, entity);

                        if (entity.MarkedForDeletion)
                        {
                            deleteList.Add(entity.ID);
                        }
                    }
                }

                // When nothing needs sending, status stays true and nothing is logged.
                if (updateDictionary.Count > 0)
                {
                    AdapterWrapper batchAdapter = Sql.CreateAdapter(batchDataTable);
                    batchAdapter.SetInsertCommand(this.GenerateBatchInsertCommand(connection));
                    batchAdapter.SetUpdateCommand(this.GenerateBatchUpdateCommand(connection));
                    batchAdapter.SetDeleteCommand(this.GenerateBatchDeleteCommand(connection));

                    status = status & Sql.ExecuteAdapter(batchAdapter);

                    if (status)
                    {
                        if (this.RecordActivity)
                        {
                            this.StartActivityLog();
                        }

                        foreach (DataRow row in batchDataTable.Rows)
                        {
                            if (!row.HasErrors)
                            {
                                // The row's ID column holds the identity returned by the insert
                                // command's output parameter.
                                int rowIndex = Sql.ReadInt(row, BaseEntityPersistence.BatchTableSchema.RowIndex);
                                if (updateDictionary.ContainsKey(rowIndex))
                                {
                                    if (this.RecordActivity)
                                    {
                                        // The log entry is added before the ID is overwritten, so
                                        // it records both the old ID (0 for inserts) and the new
                                        // one.
                                        this.AddActivityLogEntry(updateDictionary[rowIndex], "SoftwareVersionHistory", updateDictionary[rowIndex].ID, Sql.ReadInt(row, Schema.SoftwareVersionHistory.ID));
                                    }

                                    updateDictionary[rowIndex].ID = Sql.ReadInt(row, Schema.SoftwareVersionHistory.ID);
                                    updateDictionary[rowIndex].IsDirty = false;
                                }
                                else
                                {
                                    ArgumentValidation.Fail("The dictionary [updateDictionary] does not contain a key for rowIndex [{0}].", rowIndex);
                                }
                            }
                            else if (row.RowState == DataRowState.Deleted)
                            {
                                // A Deleted row's current values cannot be read, so the ID comes
                                // from the Original version.
                                int originalID = Sql.ReadInt(row, Schema.SoftwareVersionHistory.ID, DataRowVersion.Original);
                                if (deleteList.Contains(originalID))
                                {
                                    // A deleted row still present with errors is kept out of the
                                    // deleted-record log.
                                    deleteList.Remove(originalID);
                                }
                            }
                        }

                        if (this.RecordActivity)
                        {
                            // Every entity marked for deletion in the input list gets an entry,
                            // whether or not it produced a row.
                            foreach (SoftwareVersionHistory entity in entities)
                            {
                                if (entity.MarkedForDeletion)
                                {
                                    this.AddActivityLogEntry(entity, "SoftwareVersionHistory", entity.ID, entity.ID);
                                }
                            }
                            status = status & this.SaveActivityLog(connection);
                        }

                        status = status & this.CreateDeletedDatabaseUpdatedLogRecords(connection, "SoftwareVersionHistory", deleteList);

                        if (this.UseDictionary)
                        {
                            this.ResetDictionaryLastRefreshed();
                        }
                    }
                }
            }

            return status;
        }
        /// <summary>
        /// <para>Bulk inserts the SoftwareVersionHistory list to the database.  This approach is much faster but 
        /// is not compatible with state database.  Use only when needed for performance improvment.</para>
        /// <para>Code generated on 7/29/2016 8:48:43 AM.</para>
        /// <para>Standard Base: 1.0.10.</para>
        /// </summary>
        /// <param name="connection">A Sql ConnectionWrapper.</param>
        /// <param name="entities">The SoftwareVersionHistory list.</param>
        /// <returns>Status.</returns>
        private bool BulkInsert(ConnectionWrapper connection, List<SoftwareVersionHistory> entities)
        {
            bool status = true;

            // The IDs are predicted from the table's max ID before the copy. For example, a max of
            // 120 and 60 entities should end at 180, and entity i gets 121 + i.
            int startID = this.GetMaxID(connection, "SoftwareVersionHistory");

            if (status)
            {
                DataTable batchDataTable = this.CreateBatchDataTable();

                foreach (SoftwareVersionHistory entity in entities)
                {
                    this.AddBatchDataTableRow(batchDataTable, entity);
                }

                // RowIndex is used only to match rows in BulkSave and is dropped before the copy.
                batchDataTable.Columns.Remove("RowIndex");
                // The current transaction is passed in, so the copy runs on it.
                using (System.Data.SqlClient.SqlBulkCopy bulk = new System.Data.SqlClient.SqlBulkCopy(connection.Connection, System.Data.SqlClient.SqlBulkCopyOptions.Default, TransactionWrapper.GetTransaction()))
                {
                    // Timeout in seconds, for large batches.
                    bulk.BulkCopyTimeout = 180;
                    bulk.DestinationTableName = "SoftwareVersionHistory";
                    // With SqlBulkCopyOptions.Default the source ID values (all 0 here) are not
                    // kept for an identity column. The server assigns the IDs.
                    bulk.ColumnMappings.Add(Schema.SoftwareVersionHistory.ID.Name, Schema.SoftwareVersionHistory.ID.Name);
                    bulk.ColumnMappings.Add(Schema.SoftwareVersionHistory.Version.Name, Schema.SoftwareVersionHistory.Version.Name);
                    bulk.ColumnMappings.Add(Schema.SoftwareVersionHistory.Description.Name, Schema.SoftwareVersionHistory.Description.Name);
                    bulk.ColumnMappings.Add(Schema.SoftwareVersionHistory.ReleaseDate.Name, Schema.SoftwareVersionHistory.ReleaseDate.Name);

                    bulk.WriteToServer(batchDataTable);
                    bulk.Close();
                }

                int endID = this.GetMaxID(connection, "SoftwareVersionHistory");
                // Succeeds only if the max ID grew by exactly the list count. Any other change
                // means the predicted IDs below cannot be trusted.
                status = (endID == (startID + entities.Count));
            }

            if (status)
            {
                if (this.RecordActivity)
                {
                    this.StartActivityLog();
                }

                for (int i = 0; i < entities.Count; i++)
                {
                    // Assumes the IDs were assigned consecutively in list order, starting just
                    // above the previous max.
                    int nextID = startID + i + 1;

                    if (this.RecordActivity)
                    {
                        this.AddActivityLogEntry(entities[i], "SoftwareVersionHistory", entities[i].ID, nextID);
                    }

                    // When status is false, this loop is skipped, so entities keep ID 0 and their
                    // dirty flag.
                    entities[i].ID = nextID;
                    entities[i].IsDirty = false;
                }

                if (this.RecordActivity)
                {
                    status = status & this.SaveActivityLog(connection);
                }
            }

            if (this.UseDictionary)
            {
                this.ResetDictionaryLastRefreshed();
            }

            return status;
        }
        /// <summary>
        /// <para>Determines if a list of SoftwareVersionHistory are bulk insertable.</para>
        /// <para>Code generated on 7/29/2016 8:48:43 AM.</para>
        /// <para>Standard Base: 1.0.10.</para>
        /// </summary>
        /// <param name="entities">The SoftwareVersionHistory list.</param>
        /// <returns>Flag for bulk insertable.</returns>
        private bool IsBulkInsertable(List<SoftwareVersionHistory> entities)
        {
            // Fewer than 50 entities, including an empty list, go through the batch adapter path
            // instead.
            if (entities.Count < 50)
            {
                return false;
            }

            foreach (SoftwareVersionHistory entity in entities)
            {
                // Any existing or deleted entity sends the whole list down the batch path.
                if (entity.ID != 0 || entity.MarkedForDeletion)
                {
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// <para>Flag to determine if the persistence layer will record activiy log entries.</para>
        /// <para>Code generated on 7/29/2016 8:48:43 AM.</para>
        /// <para>Standard Base: 1.0.10.</para>
        /// </summary>
        private bool RecordActivity
        {
            get
            {
                // Always true, so every save writes activity log entries.
                return true;
            }
        }
        #endregion

        #region Batch Update Methods
        /// <summary>
        /// <para>Generates and returns a parameterized update command for use with bulk operations.</para>
        /// <para>This method does NOT handle the update of the timestamp values or the database row version.  
        /// You must handle this within the business entity.</para>
        /// <para>Code generated on 7/29/2016 8:48:43 AM.</para>
        /// <para>Standard Base: 1.0.10.</para>
        /// </summary>
        /// <param name="connection">The persistence connection.</param>
        /// <returns>The generated update command.</returns>
        private CommandWrapper GenerateBatchUpdateCommand(ConnectionWrapper connection)
        {
            // LastUpdated is set by the server clock, not by the entity value.
            const string sql = "UPDATE [SoftwareVersionHistory] SET    Version = @version,    Description = @description,    ReleaseDate = @releaseDate,    LastUpdated = getdate() WHERE ID = @id";

            CommandWrapper command = Sql.CreateCommand(sql, connection);

            Sql.SetParameterSourceColumn(command, "@version", Schema.SoftwareVersionHistory.Version);
            Sql.SetParameterSourceColumn(command, "@description", Schema.SoftwareVersionHistory.Description);
            Sql.SetParameterSourceColumn(command, "@releaseDate", Schema.SoftwareVersionHistory.ReleaseDate);
            Sql.SetParameterSourceColumn(command, "@id", Schema.SoftwareVersionHistory.ID);

            // Nothing is returned by the update, so no values are copied back into the row.
            command.Command.UpdatedRowSource = UpdateRowSource.None;
            return command;
        }
        /// <summary>
        /// <para>Generates and returns a parameterized insert command for use with bulk operations.</para>
        /// <para>This method does NOT handle the update of the timestamp values or the database row version.  
        /// You must handle this within the business entity.</para>
        /// <para>Code generated on 7/29/2016 8:48:43 AM.</para>
        /// <para>Standard Base: 1.0.10.</para>
        /// </summary>
        /// <param name="connection">The persistence connection.</param>
        /// <returns>The generated insert command.</returns>
        private CommandWrapper GenerateBatchInsertCommand(ConnectionWrapper connection)
        {
            // The SCOPE_IDENTITY returns the last identity for the connection!!! So we don't need to worry about cross-connection pollution.
            const string sql = "INSERT INTO [SoftwareVersionHistory] (   Version,    Description,    ReleaseDate,    LastUpdated,    DateCreated) VALUES\t(    @version,    @description,    @releaseDate,    getdate(),    getdate()) SET @id = SCOPE_IDENTITY() ";

            CommandWrapper command = Sql.CreateCommand(sql, connection);

            Sql.SetParameterSourceColumn(command, "@version", Schema.SoftwareVersionHistory.Version);
            Sql.SetParameterSourceColumn(command, "@description", Schema.SoftwareVersionHistory.Description);
            Sql.SetParameterSourceColumn(command, "@releaseDate", Schema.SoftwareVersionHistory.ReleaseDate);
            Sql.SetParameterSourceColumn(command, "@id", Schema.SoftwareVersionHistory.ID, ParameterDirection.Output);

            // Copies the @id output into the row's ID column. BulkSave reads it from there
            // afterward.
            command.Command.UpdatedRowSource = UpdateRowSource.OutputParameters;
            return command;
        }
        /// <summary>
        /// <para>Generates and returns a parameterized delete command for use with bulk operations.</para>
        /// <para>Code generated on 7/29/2016 8:48:43 AM.</para>
        /// <para>Standard Base: 1.0.10.</para>
        /// </summary>
        /// <param name="connection">The persistence connection.</param>
        /// <returns>The generated delete command.</returns>
        private CommandWrapper GenerateBatchDeleteCommand(ConnectionWrapper connection)
        {
            const string sql = "DELETE FROM [SoftwareVersionHistory] WHERE ID = @id ";

            CommandWrapper command = Sql.CreateCommand(sql, connection);

            // Bound to the ID column. For a Deleted row the adapter takes the original value.
            Sql.SetParameterSourceColumn(command, "@id", Schema.SoftwareVersionHistory.ID);
            command.Command.UpdatedRowSource = UpdateRowSource.None;
            return command;
        }
        /// <summary>
        /// <para>Creates a batch data table with the columns needed to populate for bulk updates.</para>
        /// <para>Code generated on 7/29/2016 8:48:43 AM.</para>
        /// <para>Standard Base: 1.0.10.</para>
        /// </summary>
        /// <returns>The batch data table.</returns>
        private DataTable CreateBatchDataTable()
        {
            DataTable dataTable = new DataTable();

            // RowIndex lets BulkSave match each returned row to its entity.
            Sql.AddColumn(dataTable, BaseEntityPersistence.BatchTableSchema.RowIndex);

            Sql.AddColumn(dataTable, Schema.SoftwareVersionHistory.ID);
            Sql.AddColumn(dataTable, Schema.SoftwareVersionHistory.Version);
            Sql.AddColumn(dataTable, Schema.SoftwareVersionHistory.Description);
            Sql.AddColumn(dataTable, Schema.SoftwareVersionHistory.ReleaseDate);

            return dataTable;
        }
        /// <summary>
        /// <para>Adds a batch data table row.</para>
        /// <para>Code generated on 7/29/2016 8:48:43 AM.</para>
        /// <para>Standard Base: 1.0.10.</para>
        /// </summary>
        /// <param name="batchDataTable">The batch data table.</param>
        /// <param name="entity">The SoftwareVersionHistory.</param>
        /// <returns>The assigned row index.</returns>
        private int AddBatchDataTableRow(DataTable batchDataTable, SoftwareVersionHistory entity)
        {
            // The index is the row count before adding, so rows get 0, 1, 2 and so on in order.
            int nextRowIndex = batchDataTable.Rows.Count;

            DataRow row = batchDataTable.NewRow();

            Sql.Write(row, BaseEntityPersistence.BatchTableSchema.RowIndex, nextRowIndex);

            Sql.Write(row, Schema.SoftwareVersionHistory.ID, entity.ID);
            Sql.Write(row, Schema.SoftwareVersionHistory.Version, entity.Version);
            Sql.Write(row, Schema.SoftwareVersionHistory.Description, entity.Description);
            Sql.Write(row, Schema.SoftwareVersionHistory.ReleaseDate, entity.ReleaseDate);

            batchDataTable.Rows.Add(row);
            // The row must be Unchanged first. Delete then marks it Deleted instead of dropping
            // it, and SetAdded and SetModified accept only Unchanged rows.
            row.AcceptChanges();

            if (entity.MarkedForDeletion)
            {
                // Deleted rows make the adapter run the delete command with the ID.
                row.Delete();
            }
            else if (entity.ID == 0)
            {
                // ID 0 means new, so the insert command runs.
                row.SetAdded();
            }
            else
            {
                row.SetModified();
            }

            return nextRowIndex;
        }
        #endregion
    }
}
