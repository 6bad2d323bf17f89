/*
 * Loads and saves rows of the [Configuration] table as Configuration entities for SQL Server.
 * Reads build a SELECT, map each returned row onto a new entity (loading its email schedule
 * template through DefinitionPersistence), and collect the entities in a dictionary keyed by ID.
 * Saves put every entity that needs an insert, update or delete into one in-memory DataTable, each
 * row in a matching row state, and run it through one adapter with three generated commands.
 * Afterwards, database IDs are copied back onto the entities, dirty flags are cleared, and
 * activity-log and deletion-log records are written. The cached-dictionary path is switched by
 * UseDictionary, which currently returns false.
 */
using System;
using System.Data;
using TORSATRA.SqlDriver;
using System.Collections.Generic;
using TORSATRA.Framework;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;
using ConfigurationSchema = TORSATRA.SnapSchedulePremium.SDK.Schema.Configuration;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Configuration
{
	/// <summary>
	/// Persistence for Configuration entities, used through the per-thread Instance; the
	/// activity-log, dictionary-refresh and deletion-log helpers come from BaseEntityPersistence.
	/// </summary>
	internal class ConfigurationPersistence : BaseEntityPersistence
    {
        #region Singleton

        /// <summary>
        /// Cached ID-to-entity map used only when UseDictionary is true; it is loaded on first use
        /// by GetDictionary and lives as long as this per-thread instance.
        /// </summary>
        private Dictionary<int, Configuration> dictionary = null;

        /// <summary>
        /// ThreadStatic gives each thread its own instance and so its own dictionary cache, which
        /// lets the lazy creation in Instance work without locking.
        /// </summary>
        [ThreadStatic]
        static private ConfigurationPersistence instance = null;

        /// <summary>
        /// Creates this thread's instance on first access and returns the same one on later
        /// accesses from that thread.
        /// </summary>
        static public ConfigurationPersistence Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ConfigurationPersistence();
                }

                return instance;
            }
        }

        /// <summary>
        /// Drops only the calling thread's instance; the next Instance access on that thread builds
        /// a new one with an empty cache.
        /// </summary>
        static public void KillInstance()
        {
            if (instance != null)
            {
                instance = null;
            }
        }

        #endregion

        #region Dictionary Methods

        /// <summary>
        /// Selects between the cached path (GetDictionary plus cloning) and a direct query on every
        /// Read and ReadAll; with false, every read goes to the database.
        /// </summary>
        private bool UseDictionary
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the cached dictionary, reloading every row when it has not been loaded yet or
        /// when the base class reports a refresh is due for the LastUpdated column. It must only be
        /// called when UseDictionary is true, otherwise ArgumentValidation.Fail is raised first.
        /// </summary>
        private Dictionary<int, Configuration> GetDictionary(ConnectionWrapper connection)
        {
            if (!UseDictionary)
            {
                ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
            }

            if (dictionary == null || CheckIfDictionaryNeedsRefreshing(ConfigurationSchema.LastUpdated))
            {
                dictionary = ReadDictionary(connection);
            }

            return dictionary;
        }

        /// <summary>
        /// Loads every row: an id of 0 together with an empty field name leaves the query without a
        /// WHERE clause.
        /// </summary>
        private Dictionary<int, Configuration> ReadDictionary(ConnectionWrapper connection)
        {
            return ReadDictionary(connection, 0, string.Empty, string.Empty);
        }

        private Dictionary<int, Configuration> ReadDictionary(ConnectionWrapper connection, int id)
        {
            return ReadDictionary(connection, id, string.Empty, string.Empty);
        }

        /// <summary>
        /// Builds a comma-separated IN list from parentIDList and filters on the named column; for
        /// a two-item list the string is the first formatted ID, ", ", then the second.
        /// </summary>
        private Dictionary<int, Configuration> ReadDictionary(ConnectionWrapper connection, string parentIDFieldName, List<int> parentIDList)
        {
            string parentIDListString = string.Empty;

            // Adds a separator before every ID except the first, so the list has no leading or
            // trailing comma.
            foreach (int parentID in parentIDList)
            {
                if (parentIDListString.Length > 0)
                {
                    parentIDListString = parentIDListString + ", ";
                }

                parentIDListString = parentIDListString + Formatter.FormatInteger(parentID);
            }

            return ReadDictionary(connection, 0, parentIDFieldName, parentIDListString);
        }

        /// <summary>
        /// Shared query builder for the other overloads: a nonzero id takes precedence, a non-empty
        /// parentIDFieldName is used only when id is 0, and with neither the whole table is read.
        /// </summary>
        private Dictionary<int, Configuration> ReadDictionary(ConnectionWrapper connection, int id, string parentIDFieldName, string parentIDListString)
        {
            string commandString = string.Empty;

            commandString += "SELECT * FROM [Configuration] ";

            if (id != 0)
            {
                commandString += "WHERE [Configuration].ID = @id ";
            }
            else if (parentIDFieldName.Length > 0)
            {
                // Field name and ID list are placed directly into the command text, unlike the id
                // filter, which is sent as a parameter.
                commandString += string.Format("WHERE [Configuration].{0} IN ({1}) ", parentIDFieldName, parentIDListString);
            }

            // The @id parameter is added only when the WHERE clause above refers to it, so both id
            // checks must stay in step.
            CommandWrapper command = Sql.CreateCommand(commandString, connection);

            if (id != 0)
            {
                command.AddParameter("@id", SqlDbType.Int).Value = id;
            }

            DataSet data = Sql.ExecuteDataSet(command);

            Dictionary<int, Configuration> newDictionary = new Dictionary<int, Configuration>();

            // Only the first table of the result set is mapped; the dictionary is built new for
            // each call and is not the cached field.
            PopulateDictionary(newDictionary, connection, Sql.GetTable(data, 0));

            return newDictionary;
        }

        /// <summary>
        /// Maps each row of table onto a new Configuration and adds it to the given dictionary. Its
        /// column-to-property mapping matches Populate, so a new column must be added in both
        /// places.
        /// </summary>
        internal void PopulateDictionary(Dictionary<int, Configuration> dictionary, ConnectionWrapper connection, DataTable table)
        {
            Configuration entity;

            foreach (DataRow row in table.Rows)
            {
                // ScheduleOptions is stored as XML in one column and turned back into an object
                // here; AddBatchDataTableRow serializes it the same way on save.
                entity = new Configuration();
                entity.ID = Sql.ReadInt(row, ConfigurationSchema.ID);
                entity.ScheduleOptions = ScheduleOptions.Deserialize(Sql.ReadString(row, ConfigurationSchema.ScheduleOptionsXML));
                entity.LastEmployeeCode = Sql.ReadString(row, ConfigurationSchema.LastEmployeeCode);
                entity.FromName = Sql.ReadString(row, ConfigurationSchema.FromName);
                entity.FromEmailAddress = Sql.ReadString(row, ConfigurationSchema.FromEmailAddress);

                entity.SmtpHost = Sql.ReadString(row, ConfigurationSchema.SmtpHost);
                entity.SmtpPort = Sql.ReadInt(row, ConfigurationSchema.SmtpPort);
                entity.SmtpUseCredentials = Sql.ReadBoolean(row, ConfigurationSchema.SmtpUseCredentials);
                entity.SmtpUseSsl = Sql.ReadBoolean(row, ConfigurationSchema.SmtpUseSsl);
                entity.SmtpUserName = Sql.ReadString(row, ConfigurationSchema.SmtpUserName);
                entity.SmtpPassword = Sql.ReadString(row, ConfigurationSchema.SmtpPassword);

                // Only the template's definition ID is stored in the row; the full template is
                // fetched with a separate DefinitionPersistence read for every row, on the same
                // connection.
                entity.EmailScheduleTemplate = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, ConfigurationSchema.EmailScheduleTemplate_DefID));

                entity.DateCreated = Sql.ReadDateTime(row, ConfigurationSchema.DateCreated);
                entity.LastUpdated = Sql.ReadDateTime(row, ConfigurationSchema.LastUpdated);
                entity.DBRowVersion = Sql.ReadBinary(row, ConfigurationSchema.DBRowVersion);
                // The entity has just been filled from the database, so it starts clean and
                // BulkSave will not update it unless it is changed.
                entity.IsDirty = false;

                // With duplicate IDs in the table, the first row wins and later ones are ignored
                // instead of throwing from Add.
                if (!dictionary.ContainsKey(entity.ID))
                {
                    dictionary.Add(entity.ID, entity);
                }
            }
        }

        #endregion

        #region Reading Methods

        /// <summary>
        /// Returns the entity with the given ID, or a new blank Configuration when id is 0 or no
        /// row matches, so callers receive an object rather than null.
        /// </summary>
        internal Configuration Read(ConnectionWrapper connection, int id)
        {
            Configuration entity = new Configuration();

            // An id of 0 skips the database entirely and returns the blank entity.
            if (id != 0)
            {
                if (UseDictionary)
                {
                    Dictionary<int, Configuration> dictionary = GetDictionary(connection);

                    if (dictionary.ContainsKey(id))
                    {
                        // On the cached path the caller gets a Clone of the cached entry rather
                        // than the entry itself, with its template reloaded and its dirty flag
                        // reset.
                        entity = dictionary[id].Clone();
                        entity.EmailScheduleTemplate = DefinitionPersistence.Instance.Read(connection, entity.EmailScheduleTemplate.ID);
                        entity.IsDirty = false;
                    }
                }
                else
                {
                    // Direct path: a query filtered on this one ID, returning the freshly mapped
                    // entity as is.
                    Dictionary<int, Configuration> dictionary = ReadDictionary(connection, id);

                    if (dictionary.ContainsKey(id))
                    {
                        entity = dictionary[id];
                    }
                }
            }

            return entity;
        }

        /// <summary>
        /// Returns every Configuration row as a list; on the cached path each item is cloned and
        /// has its template reloaded, as in Read.
        /// </summary>
        internal List<Configuration> ReadAll(ConnectionWrapper connection)
        {
            List<Configuration> list = new List<Configuration>();

            if (UseDictionary)
            {
                Dictionary<int, Configuration> dictionary = GetDictionary(connection);

                foreach (Configuration item in dictionary.Values)
                {
                    Configuration entity = item.Clone();
                    entity.EmailScheduleTemplate = DefinitionPersistence.Instance.Read(connection, entity.EmailScheduleTemplate.ID);
                    entity.IsDirty = false;
                    list.Add(entity);
                }
            }
            else
            {
                // Direct path: all rows, in the order of the dictionary's values.
                Dictionary<int, Configuration> dictionary = ReadDictionary(connection);

                list.AddRange(dictionary.Values);
            }

            return list;
        }

        #endregion

        #region Populate/Save Methods

        /// <summary>
        /// Fills an existing entity from a caller-supplied row, using the same column mapping as
        /// PopulateDictionary, and marks it clean. row must not be null.
        /// </summary>
        internal void Populate(Configuration entity, ConnectionWrapper connection, DataRow row)
        {
            ArgumentValidation.CheckNull(row, "row");

            entity.ID = Sql.ReadInt(row, ConfigurationSchema.ID);
            entity.ScheduleOptions = ScheduleOptions.Deserialize(Sql.ReadString(row, ConfigurationSchema.ScheduleOptionsXML));
            entity.LastEmployeeCode = Sql.ReadString(row, ConfigurationSchema.LastEmployeeCode);
            entity.FromName = Sql.ReadString(row, ConfigurationSchema.FromName);
            entity.FromEmailAddress = Sql.ReadString(row, ConfigurationSchema.FromEmailAddress);

            entity.SmtpHost = Sql.ReadString(row, ConfigurationSchema.SmtpHost);
            entity.SmtpPort = Sql.ReadInt(row, ConfigurationSchema.SmtpPort);
            entity.SmtpUseCredentials = Sql.ReadBoolean(row, ConfigurationSchema.SmtpUseCredentials);
            entity.SmtpUseSsl = Sql.ReadBoolean(row, ConfigurationSchema.SmtpUseSsl);
            entity.SmtpUserName = Sql.ReadString(row, ConfigurationSchema.SmtpUserName);
            entity.SmtpPassword = Sql.ReadString(row, ConfigurationSchema.SmtpPassword);

            entity.EmailScheduleTemplate = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, ConfigurationSchema.EmailScheduleTemplate_DefID));

            entity.DateCreated = Sql.ReadDateTime(row, ConfigurationSchema.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, ConfigurationSchema.LastUpdated);
            entity.DBRowVersion = Sql.ReadBinary(row, ConfigurationSchema.DBRowVersion);
            entity.IsDirty = false;
        }

        /// <summary>
        /// Saves one entity by wrapping it in a list for BulkSave, so single and bulk saves follow
        /// the same rules and return value.
        /// </summary>
        internal bool Save(ConnectionWrapper connection, Configuration entity)
        {
            List<Configuration> list = new List<Configuration>();

            list.Add(entity);

            return BulkSave(connection, list);
        }

        #endregion

        #region Batch Save Methods

        /// <summary>
        /// Writes all entities that need it in one adapter run and returns true only when the
        /// adapter, the activity log and the deletion-log records all succeed. When no entity needs
        /// saving, it returns true without touching the database.
        /// </summary>
        internal bool BulkSave(ConnectionWrapper connection, List<Configuration> entities)
        {
            bool success = true;

            if (success)
            {
                // Maps each batch-table row index to the entity it came from, so results read back
                // from the table can be applied to the right entity.
                Dictionary<int, Configuration> updateDictionary = new Dictionary<int, Configuration>();

                List<int> deletedIDs = new List<int>();

                DataTable batchDataTable = CreateBatchDataTable();

                foreach (Configuration entity in entities)
                {
                    // Three cases qualify: a new, undeleted entity (insert); an existing entity
                    // marked for deletion (delete); or an existing, undeleted, dirty entity
                    // (update). A new entity marked for deletion or a clean existing entity is
                    // skipped.
                    if ((entity.ID == 0 && !entity.MarkedForDeletion) ||
                        (entity.ID != 0 && entity.MarkedForDeletion) ||
                        (entity.ID != 0 && !entity.MarkedForDeletion && entity.IsDirty))
                    {
                        // Once an ID has been queued for deletion, later entities with the same
                        // ID, whether deletions or updates, are not added to the batch. deletedIDs
                        // never holds 0, because a deletion needs a nonzero ID.
                        if (!deletedIDs.Contains(entity.ID))
                        {
                            int rowIndex = AddBatchDataTableRow(batchDataTable, entity);
                            updateDictionary.Add(rowIndex, entity);

                            if (entity.MarkedForDeletion)
                            {
                                deletedIDs.Add(entity.ID);
                            }
                        }
                    }
                }

                if (updateDictionary.Count > 0)
                {
                    // The adapter picks the insert, update or delete command for each row from its
                    // row state, which AddBatchDataTableRow sets.
                    AdapterWrapper adapter = Sql.CreateAdapter(batchDataTable);
                    adapter.SetInsertCommand(GenerateBatchInsertCommand(connection));
                    adapter.SetUpdateCommand(GenerateBatchUpdateCommand(connection));
                    adapter.SetDeleteCommand(GenerateBatchDeleteCommand(connection));

                    // If the adapter run reports failure, nothing below runs: IDs and dirty flags
                    // stay as they were and no logs are written.
                    success &= Sql.ExecuteAdapter(adapter);

                    if (success)
                    {
                        // StartActivityLog must come before the AddActivityLogEntry calls, and
                        // SaveActivityLog after them.
                        if (RecordActivity)
                        {
                            StartActivityLog();
                        }

                        // Inserted and updated rows are matched back to their entities through the
                        // RowIndex column, not their position in the table.
                        foreach (DataRow row in batchDataTable.Rows)
                        {
                            if (!row.HasErrors)
                            {
                                int rowIndex = Sql.ReadInt(row, BatchTableSchema.RowIndex);

                                if (updateDictionary.ContainsKey(rowIndex))
                                {
                                    if (RecordActivity)
                                    {
                                        // The entry gets the entity's ID from before the save (0
                                        // for an insert) and the ID read back from the row, so it
                                        // is recorded before the entity's ID is overwritten.
                                        AddActivityLogEntry(updateDictionary[rowIndex], "Configuration", updateDictionary[rowIndex].ID, Sql.ReadInt(row, ConfigurationSchema.ID));
                                    }

                                    // For an insert, the ID column was filled from the @id output
                                    // parameter (SCOPE_IDENTITY); for an update it is unchanged.
                                    updateDictionary[rowIndex].ID = Sql.ReadInt(row, ConfigurationSchema.ID);
                                    updateDictionary[rowIndex].IsDirty = false;
                                }
                                else
                                {
                                    ArgumentValidation.Fail("The dictionary [updateDictionary] does not contain a key for rowIndex [{0}].", rowIndex);
                                }
                            }
                            else if (row.RowState == DataRowState.Deleted)
                            {
                                // A deleted row's current values cannot be read in ADO.NET, so the
                                // ID comes from the Original version. A deletion whose row is
                                // flagged with errors is removed from deletedIDs and gets no
                                // deletion-log record.
                                int id = Sql.ReadInt(row, ConfigurationSchema.ID, DataRowVersion.Original);

                                if (deletedIDs.Contains(id))
                                {
                                    deletedIDs.Remove(id);
                                }
                            }
                        }

                        if (RecordActivity)
                        {
                            // Deleted entities are logged in this separate pass, with the same ID
                            // as both the old and new value.
                            foreach (Configuration entity in entities)
                            {
                                if (entity.MarkedForDeletion)
                                {
                                    AddActivityLogEntry(entity, "Configuration", entity.ID, entity.ID);
                                }
                            }

                            success &= SaveActivityLog(connection);
                        }

                        // Receives only the IDs still in deletedIDs after the loop above, so
                        // deletions whose rows have errors are left out.
                        success &= CreateDeletedDatabaseUpdatedLogRecords(connection, "Configuration", deletedIDs);

                        // The cached dictionary is marked for reload only on the cached path,
                        // after a save that got this far.
                        if (UseDictionary)
                        {
                            ResetDictionaryLastRefreshed();
                        }
                    }
                }
            }
            
            return success;
        }

        /// <summary>
        /// Always true, so each successful BulkSave writes activity-log entries.
        /// </summary>
        private bool RecordActivity
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Update command: each parameter is bound to a batch-table column, and the row is matched
        /// by ID alone.
        /// </summary>
        private CommandWrapper GenerateBatchUpdateCommand(ConnectionWrapper connection)
        {
            // LastUpdated is set from the server clock rather than from the entity, and
            // DateCreated is left untouched on update.
            string commandString = "UPDATE [Configuration] " +
                                    "SET " +
									"   ScheduleOptionsXML = @scheduleOptionsXML,   " +
									"   LastEmployeeCode = @lastEmployeeCode,   " +
									"   FromName = @fromName,   " +
									"   FromEmailAddress = @fromEmailAddress,   " +
									"   SmtpHost = @smtpHost,   " +
									"   SmtpPort = @smtpPort,   " +
									"   SmtpUseCredentials = @smtpUseCredentials,   " +
									"   SmtpUseSsl = @smtpUseSsl,   " +
									"   SmtpUserName = @smtpUserName,   " +
									"   SmtpPassword = @smtpPassword,   " +
                                    "   EmailScheduleTemplate_DefID = @emailScheduleTemplate_DefID,   " +
                                    "   LastUpdated = getdate() " +
                                    "WHERE " +
                                    "   ID = @id";

            CommandWrapper command = Sql.CreateCommand(commandString, connection);
			Sql.SetParameterSourceColumn(command, "@scheduleOptionsXML", ConfigurationSchema.ScheduleOptionsXML);
			Sql.SetParameterSourceColumn(command, "@lastEmployeeCode", ConfigurationSchema.LastEmployeeCode);
			Sql.SetParameterSourceColumn(command, "@fromName", ConfigurationSchema.FromName);
			Sql.SetParameterSourceColumn(command, "@fromEmailAddress", ConfigurationSchema.FromEmailAddress);
			Sql.SetParameterSourceColumn(command, "@smtpHost", ConfigurationSchema.SmtpHost);
			Sql.SetParameterSourceColumn(command, "@smtpPort", ConfigurationSchema.SmtpPort);
			Sql.SetParameterSourceColumn(command, "@smtpUseCredentials", ConfigurationSchema.SmtpUseCredentials);
			Sql.SetParameterSourceColumn(command, "@smtpUseSsl", ConfigurationSchema.SmtpUseSsl);
			Sql.SetParameterSourceColumn(command, "@smtpUserName", ConfigurationSchema.SmtpUserName);
			Sql.SetParameterSourceColumn(command, "@smtpPassword", ConfigurationSchema.SmtpPassword);
			Sql.SetParameterSourceColumn(command, "@emailScheduleTemplate_DefID", ConfigurationSchema.EmailScheduleTemplate_DefID);
            Sql.SetParameterSourceColumn(command, "@id", ConfigurationSchema.ID);

            // None means nothing from the update is written back to the row, so the entity's
            // in-memory LastUpdated is not refreshed by the save.
            command.Command.UpdatedRowSource = UpdateRowSource.None;

            return command;
        }

        private CommandWrapper GenerateBatchInsertCommand(ConnectionWrapper connection)
        {
            string commandString = "INSERT INTO [Configuration] (" +
								"   ScheduleOptionsXML,   " +
								"   LastEmployeeCode,   " +
								"   FromName,   " +
								"   FromEmailAddress,   " +
								"   SmtpHost,   " +
								"   SmtpPort,   " +
								"   SmtpUseCredentials,   " +
								"   SmtpUseSsl,   " +
								"   SmtpUserName,   " +
								"   SmtpPassword,   " +
                                "   EmailScheduleTemplate_DefID,   " +
                                "   LastUpdated,   " +
                                "   DateCreated) VALUES" +
								"(   " +
								"   @scheduleOptionsXML,   " +
								"   @lastEmployeeCode,   " +
								"   @fromName,   " +
								"   @fromEmailAddress,   " +
								"   @smtpHost,   " +
								"   @smtpPort,   " +
								"   @smtpUseCredentials,   " +
								"   @smtpUseSsl,   " +
								"   @smtpUserName,   " +
								"   @smtpPassword,   " +
                                "   @emailScheduleTemplate_DefID,   " +
                                "   getdate(),   " +
                                "   getdate()) " +
                                "SET @id = SCOPE_IDENTITY() ";

            CommandWrapper command = Sql.CreateCommand(commandString, connection);
			Sql.SetParameterSourceColumn(command, "@scheduleOptionsXML", ConfigurationSchema.ScheduleOptionsXML);
			Sql.SetParameterSourceColumn(command, "@lastEmployeeCode", ConfigurationSchema.LastEmployeeCode);
			Sql.SetParameterSourceColumn(command, "@fromName", ConfigurationSchema.FromName);
			Sql.SetParameterSourceColumn(command, "@fromEmailAddress", ConfigurationSchema.FromEmailAddress);
			Sql.SetParameterSourceColumn(command, "@smtpHost", ConfigurationSchema.SmtpHost);
			Sql.SetParameterSourceColumn(command, "@smtpPort", ConfigurationSchema.SmtpPort);
			Sql.SetParameterSourceColumn(command, "@smtpUseCredentials", ConfigurationSchema.SmtpUseCredentials);
			Sql.SetParameterSourceColumn(command, "@smtpUseSsl", ConfigurationSchema.SmtpUseSsl);
			Sql.SetParameterSourceColumn(command, "@smtpUserName", ConfigurationSchema.SmtpUserName);
			Sql.SetParameterSourceColumn(command, "@smtpPassword", ConfigurationSchema.SmtpPassword);
			Sql.SetParameterSourceColumn(command, "@emailScheduleTemplate_DefID", ConfigurationSchema.EmailScheduleTemplate_DefID);
            // @id is an output parameter, bound to the ID column so the adapter can write the new
            // identity into the row.
            Sql.SetParameterSourceColumn(command, "@id", ConfigurationSchema.ID, ParameterDirection.Output);

            // OutputParameters makes the adapter copy @id into the row's ID column, which BulkSave
            // then copies to the entity.
            command.Command.UpdatedRowSource = UpdateRowSource.OutputParameters;

            return command;
        }

        /// <summary>
        /// Delete command: removes the row whose ID matches the batch row's ID column.
        /// </summary>
        private CommandWrapper GenerateBatchDeleteCommand(ConnectionWrapper connection)
        {
            string commandString = "DELETE FROM [Configuration] WHERE ID = @id ";

            CommandWrapper command = Sql.CreateCommand(commandString, connection);
            Sql.SetParameterSourceColumn(command, "@id", ConfigurationSchema.ID);

            command.Command.UpdatedRowSource = UpdateRowSource.None;

            return command;
        }

        /// <summary>
        /// Builds the batch table: RowIndex links rows to entities, and the remaining columns must
        /// include every source column the three commands bind. DateCreated, LastUpdated and
        /// DBRowVersion are not part of it.
        /// </summary>
        private DataTable CreateBatchDataTable()
        {
            DataTable batchDataTable = new DataTable();

            // RowIndex is bound to no parameter; it exists only so BulkSave can look up the entity
            // after the adapter run.
            Sql.AddColumn(batchDataTable, BatchTableSchema.RowIndex);

            Sql.AddColumn(batchDataTable, ConfigurationSchema.ID);
			Sql.AddColumn(batchDataTable, ConfigurationSchema.ScheduleOptionsXML);
			Sql.AddColumn(batchDataTable, ConfigurationSchema.LastEmployeeCode);
			Sql.AddColumn(batchDataTable, ConfigurationSchema.FromName);
			Sql.AddColumn(batchDataTable, ConfigurationSchema.FromEmailAddress);
			Sql.AddColumn(batchDataTable, ConfigurationSchema.SmtpHost);
			Sql.AddColumn(batchDataTable, ConfigurationSchema.SmtpPort);
			Sql.AddColumn(batchDataTable, ConfigurationSchema.SmtpUseCredentials);
			Sql.AddColumn(batchDataTable, ConfigurationSchema.SmtpUseSsl);
			Sql.AddColumn(batchDataTable, ConfigurationSchema.SmtpUserName);
			Sql.AddColumn(batchDataTable, ConfigurationSchema.SmtpPassword);
			Sql.AddColumn(batchDataTable, ConfigurationSchema.EmailScheduleTemplate_DefID);

            return batchDataTable;
        }

        /// <summary>
        /// Appends one entity as a batch row and returns its index. It reads
        /// entity.EmailScheduleTemplate.ID, so the template must be set.
        /// </summary>
        private int AddBatchDataTableRow(DataTable batchDataTable, Configuration entity)
        {
            // The index is the row count before the add: the first row gets 0, the third gets 2.
            // Rows marked Deleted stay in Rows, so indexes remain unique within a batch.
            int rowIndex = batchDataTable.Rows.Count;

            DataRow row = batchDataTable.NewRow();

            Sql.Write(row, BatchTableSchema.RowIndex, rowIndex);

            Sql.Write(row, ConfigurationSchema.ID, entity.ID);
            Sql.Write(row, ConfigurationSchema.ScheduleOptionsXML, ScheduleOptions.Serialize(entity.ScheduleOptions));
            Sql.Write(row, ConfigurationSchema.LastEmployeeCode, entity.LastEmployeeCode);
            Sql.Write(row, ConfigurationSchema.FromName, entity.FromName);
            Sql.Write(row, ConfigurationSchema.FromEmailAddress, entity.FromEmailAddress);

            Sql.Write(row, ConfigurationSchema.SmtpHost, entity.SmtpHost);
            Sql.Write(row, ConfigurationSchema.SmtpPort, entity.SmtpPort);
            Sql.Write(row, ConfigurationSchema.SmtpUseCredentials, entity.SmtpUseCredentials);
            Sql.Write(row, ConfigurationSchema.SmtpUseSsl, entity.SmtpUseSsl);
            Sql.Write(row, ConfigurationSchema.SmtpUserName, entity.SmtpUserName);
            Sql.Write(row, ConfigurationSchema.SmtpPassword, entity.SmtpPassword);

            Sql.Write(row, ConfigurationSchema.EmailScheduleTemplate_DefID, entity.EmailScheduleTemplate.ID);

            // AcceptChanges moves the new row from Added to Unchanged. SetAdded and SetModified
            // work only on Unchanged rows, and Delete on an Added row would remove it instead of
            // marking it for a DELETE.
            batchDataTable.Rows.Add(row);
            row.AcceptChanges();

            // Deletion is checked first, so an entity marked for deletion becomes a DELETE even if
            // it is dirty. Otherwise an ID of 0 means an INSERT, and anything else an UPDATE.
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
