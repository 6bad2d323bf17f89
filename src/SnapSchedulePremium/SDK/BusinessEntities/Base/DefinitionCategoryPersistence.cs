/*
 * Loads DefinitionCategory rows from the database into entity objects and writes changes back.
 * Reads use a per-thread dictionary keyed by ID, and callers get clones, so their edits do not
 * reach the cached objects. A save takes a list of entities. A large list of new entities goes
 * through SqlBulkCopy, and the new IDs are worked out from the table's maximum ID. Any other list
 * becomes rows of an in-memory DataTable, and each row's state picks the insert, update or delete
 * command that a data adapter runs. After a save, the IDs the database assigned are copied into
 * the entities and their dirty flags are cleared.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedulePremium.SDK.Schema;
using TORSATRA.SqlDriver.SDK;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base
{
#pragma warning disable 1591

    internal class DefinitionCategoryPersistence : BaseEntityPersistence
    {
        #region Properties

        /// <summary>
        /// Cache of every DefinitionCategory row keyed by ID. It is null until GetDictionary first
        /// loads it and is replaced wholesale on each refresh.
        /// </summary>
        private Dictionary<int, DefinitionCategory> dictionary;

        /// <summary>
        /// Because the backing field is per thread, each thread builds its own instance and
        /// therefore its own cache. KillInstance on one thread leaves other threads' instances
        /// untouched.
        /// </summary>
        [ThreadStatic]
        private static DefinitionCategoryPersistence instance;

        public static DefinitionCategoryPersistence Instance
        {
            get
            {
                // Lazy creation needs no lock because the field is never shared between threads.
                if (instance == null)
                {
                    instance = new DefinitionCategoryPersistence();
                }

                return instance;
            }
        }
        #endregion

        #region Static Methods

        /// <summary>
        /// Clears only the calling thread's instance. The next Instance access creates a fresh
        /// object whose cache is null, which forces a full reload from the database.
        /// </summary>
        public static void KillInstance()
        {
            if (instance != null)
            {
                instance = null;
            }
        }
        #endregion

        #region Read

        private bool UseDictionary
        {
            get { return true; }
        }

        /// <summary>
        /// Returns the shared cache and reloads the whole table when the base class reports that
        /// the LastUpdated column needs refreshing or when nothing has been loaded yet. Callers
        /// must not hand out these objects directly; Read and ReadAll clone them.
        /// </summary>
        private Dictionary<int, DefinitionCategory> GetDictionary(SqlDriver.SDK.ConnectionWrapper connection)
        {
            if(!UseDictionary)
            {
                // Reports the misuse through ArgumentValidation.Fail before any query runs.
                ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
            }

            if(CheckIfDictionaryNeedsRefreshing(TORSATRA.SnapSchedulePremium.SDK.Schema.DefinitionCategory.LastUpdated) || dictionary == null)
            {
                dictionary = ReadDictionary(connection);
            }

            return dictionary;
        }

        /// <summary>
        /// Passing ID 0 and empty filter strings produces an unfiltered SELECT of the whole table.
        /// </summary>
        private Dictionary<int, DefinitionCategory> ReadDictionary(SqlDriver.SDK.ConnectionWrapper connection)
        {
            return ReadDictionary(connection, 0, string.Empty, string.Empty);
        }

        private Dictionary<int, DefinitionCategory> ReadDictionary(SqlDriver.SDK.ConnectionWrapper connection, int id)
        {
            return ReadDictionary(connection, id, string.Empty, string.Empty);
        }

        /// <summary>
        /// Joins the parent IDs into a comma-separated list for an IN clause, each formatted by
        /// Formatter.FormatInteger. For example, [3, 7, 9] gives "3, 7, 9". An empty list leaves
        /// the string empty.
        /// </summary>
        private Dictionary<int, DefinitionCategory> ReadDictionary(SqlDriver.SDK.ConnectionWrapper connection, string parentIDFieldName, List<int> parentIDList)
        {
            string parentIDListString = string.Empty;

            foreach(int parentID in parentIDList)
            {
                // The separator is added only before the second and later items, so the list has
                // no leading or trailing comma.
                if(parentIDListString.Length > 0)
                {
                    parentIDListString += ", ";
                }

                parentIDListString += Formatter.FormatInteger(parentID);
            }

            return ReadDictionary(connection, 0, parentIDFieldName, parentIDListString);
        }

        /// <summary>
        /// Builds one SELECT whose WHERE clause depends on the arguments. A non-zero id filters on
        /// that single ID and takes precedence over any parent filter. Otherwise a non-empty field
        /// name adds an IN filter, and with neither argument set the whole table is read.
        /// </summary>
        private Dictionary<int, DefinitionCategory> ReadDictionary(SqlDriver.SDK.ConnectionWrapper connection, int id, string parentIDFieldName, string parentIDListString)
        {
            string sql = string.Empty;

            sql += "SELECT * ";
            sql += "FROM [DefinitionCategory] ";

            if(id != 0)
            {
                sql += "WHERE [DefinitionCategory].ID = @id ";
            }
            else if(parentIDFieldName.Length > 0)
            {
                // The field name and ID list are placed into the SQL text as given, not bound as
                // parameters.
                sql += string.Format("WHERE [DefinitionCategory].{0} IN ({1}) ", parentIDFieldName, parentIDListString);
            }

            SqlDriver.SDK.CommandWrapper command = Sql.CreateCommand(sql, connection);

            // The @id parameter is added only when the SQL above contains it, so both checks of id
            // must stay in step.
            if(id != 0)
            {
                command.AddParameter("@id", SqlDbType.Int).Value = id;
            }

            System.Data.DataSet dataSet = Sql.ExecuteDataSet(command);

            Dictionary<int, DefinitionCategory> dictionary = new Dictionary<int, DefinitionCategory>();

            // Only the first result table is used.
            PopulateDictionary(dictionary, connection, Sql.GetTable(dataSet, 0));

            return dictionary;
        }

        /// <summary>
        /// Turns each row of the table into a new, clean entity. A null table leaves the dictionary
        /// unchanged. If two rows share an ID, the first one wins and later ones are skipped rather
        /// than throwing on Add.
        /// </summary>
        internal void PopulateDictionary(Dictionary<int, DefinitionCategory> dictionary, SqlDriver.SDK.ConnectionWrapper connection, System.Data.DataTable table)
        {
            if(table != null)
            {
                DefinitionCategory definitionCategory;

                foreach(System.Data.DataRow row in table.Rows)
                {
                    definitionCategory = new DefinitionCategory();

                    definitionCategory.ID = Sql.ReadInt(row, TORSATRA.SnapSchedulePremium.SDK.Schema.DefinitionCategory.ID);
                    definitionCategory.Category = Sql.ReadString(row, TORSATRA.SnapSchedulePremium.SDK.Schema.DefinitionCategory.Category);
                    definitionCategory.CategoryType = Sql.ReadString(row, TORSATRA.SnapSchedulePremium.SDK.Schema.DefinitionCategory.CategoryType);
                    definitionCategory.Description = Sql.ReadString(row, TORSATRA.SnapSchedulePremium.SDK.Schema.DefinitionCategory.Description);
                    definitionCategory.DateCreated = Sql.ReadDateTime(row, TORSATRA.SnapSchedulePremium.SDK.Schema.DefinitionCategory.DateCreated);
                    definitionCategory.LastUpdated = Sql.ReadDateTime(row, TORSATRA.SnapSchedulePremium.SDK.Schema.DefinitionCategory.LastUpdated);
                    definitionCategory.DBRowVersion = Sql.ReadBinary(row, TORSATRA.SnapSchedulePremium.SDK.Schema.DefinitionCategory.DBRowVersion);

                    // Setting the properties above may mark the entity dirty, so the flag is
                    // cleared last to show that it matches the database.
                    definitionCategory.IsDirty = false;

                    if(!dictionary.ContainsKey(definitionCategory.ID))
                    {
                        dictionary.Add(definitionCategory.ID, definitionCategory);
                    }
                }
            }
        }

        /// <summary>
        /// Returns a new empty DefinitionCategory, never null, when id is 0 or no row has that ID.
        /// Otherwise it returns a clone of the cached entry.
        /// </summary>
        internal DefinitionCategory Read(SqlDriver.SDK.ConnectionWrapper connection, int id)
        {
            DefinitionCategory definitionCategory = new DefinitionCategory();

            if(id != 0)
            {
                if(UseDictionary)
                {
                    Dictionary<int, DefinitionCategory> dictionary = GetDictionary(connection);

                    if(dictionary.ContainsKey(id))
                    {
                        // A clone is handed out so that the caller's edits cannot change the
                        // shared cache before they are saved.
                        definitionCategory = dictionary[id].Clone();
                        definitionCategory.IsDirty = false;
                    }
                }
                else
                {
                    Dictionary<int, DefinitionCategory> dictionary = ReadDictionary(connection, id);

                    if(dictionary.ContainsKey(id))
                    {
                        definitionCategory = dictionary[id];
                    }
                }
            }

            return definitionCategory;
        }

        /// <summary>
        /// Returns one clean clone per cached row, in the dictionary's enumeration order. An empty
        /// table yields an empty list.
        /// </summary>
        internal List<DefinitionCategory> ReadAll(SqlDriver.SDK.ConnectionWrapper connection)
        {
            List<DefinitionCategory> definitionCategoryList = new List<DefinitionCategory>();

            if(UseDictionary)
            {
                Dictionary<int, DefinitionCategory> dictionary = GetDictionary(connection);

                foreach(DefinitionCategory definitionCategory in dictionary.Values)
                {
                    DefinitionCategory clonedDefinitionCategory = definitionCategory.Clone();
                    clonedDefinitionCategory.IsDirty = false;

                    definitionCategoryList.Add(clonedDefinitionCategory);
                }
            }
            else
            {
                Dictionary<int, DefinitionCategory> dictionary = ReadDictionary(connection);
                definitionCategoryList.AddRange(dictionary.Values);
            }

            return definitionCategoryList;
        }

        /// <summary>
        /// Fills an existing entity from a single row, unlike PopulateDictionary, which creates new
        /// entities. The row must not be null, and the entity ends up marked clean.
        /// </summary>
        internal void Populate(DefinitionCategory entity, SqlDriver.SDK.ConnectionWrapper connection, DataRow row)
        {
            ArgumentValidation.CheckNull(row, "row");

            entity.ID = Sql.ReadInt(row, TORSATRA.SnapSchedulePremium.SDK.Schema.DefinitionCategory.ID);
            entity.Category = Sql.ReadString(row, TORSATRA.SnapSchedulePremium.SDK.Schema.DefinitionCategory.Category);
            entity.CategoryType = Sql.ReadString(row, TORSATRA.SnapSchedulePremium.SDK.Schema.DefinitionCategory.CategoryType);
            entity.Description = Sql.ReadString(row, TORSATRA.SnapSchedulePremium.SDK.Schema.DefinitionCategory.Description);
            entity.DateCreated = Sql.ReadDateTime(row, TORSATRA.SnapSchedulePremium.SDK.Schema.DefinitionCategory.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, TORSATRA.SnapSchedulePremium.SDK.Schema.DefinitionCategory.LastUpdated);
            entity.DBRowVersion = Sql.ReadBinary(row, TORSATRA.SnapSchedulePremium.SDK.Schema.DefinitionCategory.DBRowVersion);

            entity.IsDirty = false;
        }
        #endregion

        #region Save

        /// <summary>
        /// A single entity is always below the bulk-insert threshold of 50, so it goes through the
        /// adapter batch path.
        /// </summary>
        internal bool Save(SqlDriver.SDK.ConnectionWrapper connection, DefinitionCategory entity)
        {
            List<DefinitionCategory> entityList = new List<DefinitionCategory>();

            entityList.Add(entity);

            return this.BulkSave(connection, entityList);
        }

        /// <summary>
        /// Chooses between bulk copy and an adapter batch. In batch mode it writes back the new
        /// IDs, clears dirty flags, optionally logs activity, and records deleted IDs. The result
        /// is the AND of every step's success, so one failure makes the whole call return false.
        /// </summary>
        internal bool BulkSave(SqlDriver.SDK.ConnectionWrapper connection, List<DefinitionCategory> entities)
        {
            bool result = true;

            if(result)
            {
                if(IsBulkInsertable(entities))
                {
                    result &= BulkInsert(connection, entities);
                }
                else
                {
                    Dictionary<int, DefinitionCategory> updateDictionary = new Dictionary<int, DefinitionCategory>();
                    List<int> deletedEntityIDList = new List<int>();

                    DataTable batchDataTable = CreateBatchDataTable();

                    foreach(DefinitionCategory entity in entities)
                    {
                        // A row is queued when the entity is new and not deleted (insert), is
                        // existing and marked for deletion (delete), or is existing, kept and
                        // dirty (update). A new entity marked for deletion and a clean existing
                        // entity are skipped.
                        if((entity.ID == 0 && !entity.MarkedForDeletion) || (entity.ID != 0 && entity.MarkedForDeletion) || (entity.ID != 0 && !entity.MarkedForDeletion && entity.IsDirty))
                        {
                            // Once an ID has been queued for deletion, any later entity with that
                            // ID is skipped, so no second delete or update is sent for it. New
                            // entities are unaffected because deleted IDs are never 0.
                            if(!deletedEntityIDList.Contains(entity.ID))
                            {
                                int rowIndex = AddBatchDataTableRow(batchDataTable, entity);
                                // Maps the row's RowIndex back to its entity so the results can be
                                // matched after the adapter runs.
                                updateDictionary.Add(rowIndex, entity);

                                if(entity.MarkedForDeletion)
                                {
                                    deletedEntityIDList.Add(entity.ID);
                                }
                            }
                        }
                    }

                    // If nothing qualifies, no commands are built and the method returns true.
                    if(updateDictionary.Count > 0)
                    {
                        AdapterWrapper adapter = Sql.CreateAdapter(batchDataTable);
                        adapter.SetInsertCommand(GenerateBatchInsertCommand(connection));
                        adapter.SetUpdateCommand(GenerateBatchUpdateCommand(connection));
                        adapter.SetDeleteCommand(GenerateBatchDeleteCommand(connection));

                        result &= Sql.ExecuteAdapter(adapter);

                        if(result)
                        {
                            if(RecordActivity)
                            {
                                this.StartActivityLog();
                            }

                            foreach(DataRow row in batchDataTable.Rows)
                            {
                                if(!row.HasErrors)
                                {
                                    // The RowIndex column, not the row's position, identifies the
                                    // entity, because the adapter can change the table's rows.
                                    int rowIndex = Sql.ReadInt(row, BatchTableSchema.RowIndex);

                                    if(updateDictionary.ContainsKey(rowIndex))
                                    {
                                        if(RecordActivity)
                                        {
                                            this.AddActivityLogEntry(updateDictionary[rowIndex], "DefinitionCategory", updateDictionary[rowIndex].ID, Sql.ReadInt(row, TORSATRA.SnapSchedulePremium.SDK.Schema.DefinitionCategory.ID));
                                        }

                                        // For inserted rows this ID is the value the insert
                                        // command's output parameter wrote into the row. For
                                        // updated rows it is unchanged.
                                        updateDictionary[rowIndex].ID = Sql.ReadInt(row, TORSATRA.SnapSchedulePremium.SDK.Schema.DefinitionCategory.ID);
                                        updateDictionary[rowIndex].IsDirty = false;
                                    }
                                    else
                                    {
                                        // Every queued row has a dictionary entry, so reaching
                                        // this branch means a row appeared that was not added
                                        // here.
                                        ArgumentValidation.Fail("The dictionary [updateDictionary] does not contain a key for rowIndex [{0}].", rowIndex);
                                    }
                                }
                                else if(row.RowState == DataRowState.Deleted)
                                {
                                    // A deleted row has no current values, so its ID must be read
                                    // from the Original version.
                                    int id = Sql.ReadInt(row, TORSATRA.SnapSchedulePremium.SDK.Schema.DefinitionCategory.ID, DataRowVersion.Original);

                                    // A row that still has errors and is still in the Deleted
                                    // state has its ID dropped from the list. Only the remaining
                                    // IDs are passed on to CreateDeletedDatabaseUpdatedLogRecords.
                                    if(deletedEntityIDList.Contains(id))
                                    {
                                        deletedEntityIDList.Remove(id);
                                    }
                                }
                            }

                            if(RecordActivity)
                            {
                                // Deleted entities are logged here, with their own ID as both old
                                // and new value, because the row loop above does not log them.
                                foreach(DefinitionCategory entity in entities)
                                {
                                    if(entity.MarkedForDeletion)
                                    {
                                        this.AddActivityLogEntry(entity, "DefinitionCategory", entity.ID, entity.ID);
                                    }
                                }

                                result &= this.SaveActivityLog(connection);
                            }

                            result &= CreateDeletedDatabaseUpdatedLogRecords(connection, "DefinitionCategory", deletedEntityIDList);

                            if(UseDictionary)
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
        /// Inserts every entity through SqlBulkCopy and then infers the new IDs. For example, if
        /// the table's max ID is 120 before copying 60 entities, it must be 180 afterwards, and the
        /// entities receive 121 to 180 in list order. If the max ID does not match, the IDs are
        /// left untouched and false is returned.
        /// </summary>
        private bool BulkInsert(SqlDriver.SDK.ConnectionWrapper connection, List<DefinitionCategory> entities)
        {
            bool result = true;

            // The max ID is read before the copy as the base for the IDs assigned below.
            int startingMaxID = GetMaxID(connection, "DefinitionCategory");

            if(result)
            {
                DataTable batchDataTable = CreateBatchDataTable();

                foreach(DefinitionCategory entity in entities)
                {
                    AddBatchDataTableRow(batchDataTable, entity);
                }

                // required because we are not inserting anything into this column,
                // it is just a dummy column for UpdateDeleteDataTable functionality.
                batchDataTable.Columns.Remove("RowIndex");

                // The copy is given the transaction from TransactionWrapper.GetTransaction(), so
                // it runs within that transaction.
                System.Data.SqlClient.SqlBulkCopy bulkcopy = new System.Data.SqlClient.SqlBulkCopy(connection.Connection, System.Data.SqlClient.SqlBulkCopyOptions.Default, TransactionWrapper.GetTransaction());

                using(bulkcopy)
                {
                    // The timeout is in seconds.
                    bulkcopy.BulkCopyTimeout = 180;
                    bulkcopy.DestinationTableName = "DefinitionCategory";

                    // Only these four columns are mapped, so bulk copy writes nothing to
                    // DateCreated, LastUpdated or DBRowVersion. With SqlBulkCopyOptions.Default,
                    // and therefore no KeepIdentity, an identity ID column gets server-generated
                    // values instead of the zeros sent here.
                    bulkcopy.ColumnMappings.Add(TORSATRA.SnapSchedulePremium.SDK.Schema.DefinitionCategory.ID.Name, TORSATRA.SnapSchedulePremium.SDK.Schema.DefinitionCategory.ID.Name);
                    bulkcopy.ColumnMappings.Add(TORSATRA.SnapSchedulePremium.SDK.Schema.DefinitionCategory.Category.Name, TORSATRA.SnapSchedulePremium.SDK.Schema.DefinitionCategory.Category.Name);
                    bulkcopy.ColumnMappings.Add(TORSATRA.SnapSchedulePremium.SDK.Schema.DefinitionCategory.CategoryType.Name, TORSATRA.SnapSchedulePremium.SDK.Schema.DefinitionCategory.CategoryType.Name);
                    bulkcopy.ColumnMappings.Add(TORSATRA.SnapSchedulePremium.SDK.Schema.DefinitionCategory.Description.Name, TORSATRA.SnapSchedulePremium.SDK.Schema.DefinitionCategory.Description.Name);

                    bulkcopy.WriteToServer(batchDataTable);
                    bulkcopy.Close();
                }

                int endingMaxID = GetMaxID(connection, "DefinitionCategory");

                // The check passes only if exactly entities.Count new IDs directly follow the
                // starting maximum.
                result = endingMaxID == (startingMaxID + entities.Count);
            }

            // UpdateDeleteData.LogClientChangeSet() will throw an exception if the entities do not
            // have valid, unique IDs and because we are bypassing the BulkInsert Sql.ExecuteStoredProc()
            // we need to update the entities themselves.
            if(result)
            {
                if(RecordActivity)
                {
                    this.StartActivityLog();
                }

                for(int i = 0; i < entities.Count; i++)
                {
                    // The i-th entity in the list is assumed to have received the i-th ID after
                    // the starting maximum.
                    int newID = startingMaxID + i + 1;

                    if(RecordActivity)
                    {
                        this.AddActivityLogEntry(entities[i], "DefinitionCategory", entities[i].ID, newID);
                    }

                    entities[i].ID = newID;
                    entities[i].IsDirty = false;
                }

                if(RecordActivity)
                {
                    result &= this.SaveActivityLog(connection);
                }
            }

            // This runs whether or not the ID check passed, because rows may have been written
            // either way.
            if(UseDictionary)
            {
                this.ResetDictionaryLastRefreshed();
            }

            return result;
        }

        /// <summary>
        /// Bulk copy is used only for at least 50 entities, all of them new (ID 0) and none marked
        /// for deletion. For example, 49 new entities, or 100 where one has ID 5, fall back to the
        /// adapter batch.
        /// </summary>
        private bool IsBulkInsertable(List<DefinitionCategory> entities)
        {
            // Only faster in large numbers but this is fast enough
            if(entities.Count < 50)
            {
                return false;
            }

            foreach(DefinitionCategory entity in entities)
            {
                if(entity.ID != 0 || entity.MarkedForDeletion)
                {
                    return false;
                }
            }

            return true;
        }
        #endregion

        #region Delete

        #endregion

        #region Batch Save

        /// <summary>
        /// Each activity-log step in BulkSave and BulkInsert runs only when this property returns
        /// true.
        /// </summary>
        private bool RecordActivity
        {
            get { return false; }
        }

        /// <summary>
        /// Builds the adapter's update command. Each parameter takes its value from the batch-table
        /// column of the same field, and LastUpdated is set by the server clock.
        /// </summary>
        private CommandWrapper GenerateBatchUpdateCommand(SqlDriver.SDK.ConnectionWrapper connection)
        {
            const string sql = ""
                + "UPDATE [DefinitionCategory] "
                + "SET "
                + "   Category = @category,"
                + "   CategoryType = @categoryType,"
                + "   Description = @description,"
                + "   LastUpdated = getdate() "
                + "WHERE ID = @id";

            CommandWrapper command = Sql.CreateCommand(sql, connection);
            Sql.SetParameterSourceColumn(command, "@category", TORSATRA.SnapSchedulePremium.SDK.Schema.DefinitionCategory.Category);
            Sql.SetParameterSourceColumn(command, "@categoryType", TORSATRA.SnapSchedulePremium.SDK.Schema.DefinitionCategory.CategoryType);
            Sql.SetParameterSourceColumn(command, "@description", TORSATRA.SnapSchedulePremium.SDK.Schema.DefinitionCategory.Description);
            Sql.SetParameterSourceColumn(command, "@id", TORSATRA.SnapSchedulePremium.SDK.Schema.DefinitionCategory.ID);

            // Nothing is copied back into the row after an update, because the row already holds
            // the values that were sent.
            command.Command.UpdatedRowSource = UpdateRowSource.None;

            return command;
        }

        private CommandWrapper GenerateBatchInsertCommand(SqlDriver.SDK.ConnectionWrapper connection)
        {
            const string sql = ""
                + "INSERT INTO [DefinitionCategory] ("
                + "   Category,"
                + "   CategoryType,"
                + "   Description,"
                + "   LastUpdated,"
                + "   DateCreated"
                + ") VALUES"
                + "("
                + "   @category,"
                + "   @categoryType,"
                + "   @description,"
                + "   getdate(),"
                + "   getdate()"
                + ") "
                + "SET @id = SCOPE_IDENTITY() ";

            CommandWrapper command = Sql.CreateCommand(sql, connection);
            Sql.SetParameterSourceColumn(command, "@category", TORSATRA.SnapSchedulePremium.SDK.Schema.DefinitionCategory.Category);
            Sql.SetParameterSourceColumn(command, "@categoryType", TORSATRA.SnapSchedulePremium.SDK.Schema.DefinitionCategory.CategoryType);
            Sql.SetParameterSourceColumn(command, "@description", TORSATRA.SnapSchedulePremium.SDK.Schema.DefinitionCategory.Description);
            // The output direction lets the generated identity flow back into the row's ID column.
            Sql.SetParameterSourceColumn(command, "@id", TORSATRA.SnapSchedulePremium.SDK.Schema.DefinitionCategory.ID, ParameterDirection.Output);

            // Copies the output parameter into the row after each insert. BulkSave then reads it
            // back into the entity.
            command.Command.UpdatedRowSource = UpdateRowSource.OutputParameters;

            return command;
        }

        /// <summary>
        /// Builds the adapter's delete command, which removes a row by its ID.
        /// </summary>
        private CommandWrapper GenerateBatchDeleteCommand(SqlDriver.SDK.ConnectionWrapper connection)
        {
            const string sql = "DELETE FROM [DefinitionCategory] WHERE ID = @id ";

            CommandWrapper command = Sql.CreateCommand(sql, connection);
            Sql.SetParameterSourceColumn(command, "@id", TORSATRA.SnapSchedulePremium.SDK.Schema.DefinitionCategory.ID);

            command.Command.UpdatedRowSource = UpdateRowSource.None;

            return command;
        }

        /// <summary>
        /// Defines the batch table used by both save paths. RowIndex ties rows to entities in
        /// BulkSave and is removed before a bulk copy.
        /// </summary>
        private DataTable CreateBatchDataTable()
        {
            DataTable batchDataTable = new DataTable();
            Sql.AddColumn(batchDataTable, BatchTableSchema.RowIndex);
            Sql.AddColumn(batchDataTable, TORSATRA.SnapSchedulePremium.SDK.Schema.DefinitionCategory.ID);
            Sql.AddColumn(batchDataTable, TORSATRA.SnapSchedulePremium.SDK.Schema.DefinitionCategory.Category);
            Sql.AddColumn(batchDataTable, TORSATRA.SnapSchedulePremium.SDK.Schema.DefinitionCategory.CategoryType);
            Sql.AddColumn(batchDataTable, TORSATRA.SnapSchedulePremium.SDK.Schema.DefinitionCategory.Description);

            return batchDataTable;
        }

        /// <summary>
        /// Appends a row for the entity and sets its state so the adapter picks the right command:
        /// Deleted runs the delete, Added runs the insert, Modified runs the update. It returns the
        /// row's RowIndex, which is the table's row count before the add (0, 1, 2, ...).
        /// </summary>
        private int AddBatchDataTableRow(DataTable batchDataTable, DefinitionCategory entity)
        {
            int rowIndex = batchDataTable.Rows.Count;

            DataRow row = batchDataTable.NewRow();
            Sql.Write(row, BatchTableSchema.RowIndex, rowIndex);
            Sql.Write(row, TORSATRA.SnapSchedulePremium.SDK.Schema.DefinitionCategory.ID, entity.ID);
            Sql.Write(row, TORSATRA.SnapSchedulePremium.SDK.Schema.DefinitionCategory.Category, entity.Category);
            Sql.Write(row, TORSATRA.SnapSchedulePremium.SDK.Schema.DefinitionCategory.CategoryType, entity.CategoryType);
            Sql.Write(row, TORSATRA.SnapSchedulePremium.SDK.Schema.DefinitionCategory.Description, entity.Description);

            batchDataTable.Rows.Add(row);

            // accept the row with these values as the "OriginalValue" so that we can dynamically update properties.
            row.AcceptChanges();

            // SetAdded and SetModified work only on a row in the Unchanged state, so the
            // AcceptChanges call above must come first.
            if(entity.MarkedForDeletion)
            {
                row.Delete();
            }
            else if(entity.ID == 0)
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
#pragma warning restore 1591
}
