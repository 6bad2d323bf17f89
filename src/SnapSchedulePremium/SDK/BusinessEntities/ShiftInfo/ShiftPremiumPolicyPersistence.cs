/*
 * Loads and saves ShiftPremiumPolicy records in the [ShiftPremiumPolicy] SQL table, and keeps a
 * per-thread cache of the whole table keyed by ID. Reads go through GetDictionary, which rereads
 * every row into a fresh dictionary when the refresh check on LastUpdated asks for it or no cache
 * exists yet, and callers get clones of the cached entities. Saves all funnel into BulkSave: a
 * list of 50 or more new entities goes through SqlBulkCopy, and any other list becomes rows in a
 * batch DataTable whose row states make the adapter run the insert, update or delete command.
 * After a successful save, new IDs are written back onto the entities, activity log entries are
 * saved, deleted IDs are logged, and the cache refresh is reset.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedulePremium.SDK.Schema;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedulePremium.SDK;
using ShiftPremiumPolicySchema = TORSATRA.SnapSchedulePremium.SDK.Schema.ShiftPremiumPolicy;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo
{
    /// <summary>
    /// Persistence for ShiftPremiumPolicy entities, built on BaseEntityPersistence, which supplies
    /// the refresh check, activity log, max-ID lookup and deleted-record logging used below.
    /// Callers reach it only through Instance, and each method takes the ConnectionWrapper to run
    /// on rather than holding one.
    /// </summary>
    internal class ShiftPremiumPolicyPersistence : BaseEntityPersistence
    {
        // Singleton Members
        private Dictionary<int, ShiftPremiumPolicy> dictionary;
        /// <summary>
        /// Marked ThreadStatic, so each thread gets its own instance and therefore its own cached
        /// dictionary; a cache filled on one thread is never seen by another, and each thread pays
        /// for its own first read of the table.
        /// </summary>
        [System.ThreadStatic] private static ShiftPremiumPolicyPersistence instance;
        /// <summary>
        /// Creates the instance for the calling thread on first access and returns the same object
        /// on every later access from that thread. The constructor takes no arguments, so the cache
        /// starts empty and is filled by the first GetDictionary call.
        /// </summary>
        public static ShiftPremiumPolicyPersistence Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ShiftPremiumPolicyPersistence();
                }
                return instance;
            }
        }
        /// <summary>
        /// Drops the calling thread's instance, and with it that thread's cached dictionary; the
        /// next Instance access builds a new object that rereads the table on first use. Other
        /// threads keep their own instances.
        /// </summary>
        public static void KillInstance()
        {
            if (instance != null)
            {
                instance = null;
            }
        }
        // Read Members
        private bool UseDictionary
        {
            get { return true; }
        }
        /// <summary>
        /// Returns the cached dictionary of all policies, rereading the full table when
        /// CheckIfDictionaryNeedsRefreshing, given the LastUpdated column, reports that a refresh
        /// is due, or when nothing has been read yet. The returned object is the live cache itself,
        /// so callers in this class clone entries before handing them out.
        /// </summary>
        private Dictionary<int, ShiftPremiumPolicy> GetDictionary(ConnectionWrapper connection)
        {
            if (!this.UseDictionary)
            {
                ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
            }
            // The null test covers the first call on a new instance; the refresh check alone would
            // not guarantee a read there. A reread replaces the field with a new dictionary
            // instead of changing the old one.
            if (CheckIfDictionaryNeedsRefreshing(ShiftPremiumPolicySchema.LastUpdated) || dictionary == null)
            {
                dictionary = ReadDictionary(connection);
            }
            return dictionary;
        }
        /// <summary>
        /// Id 0 and empty filter strings make the core overload build a query with no WHERE clause,
        /// so this reads every row of the table.
        /// </summary>
        private Dictionary<int, ShiftPremiumPolicy> ReadDictionary(ConnectionWrapper connection)
        {
            return ReadDictionary(connection, 0, string.Empty, string.Empty);
        }
        /// <summary>
        /// Reads at most the one row whose ID equals id; a missing row gives an empty dictionary.
        /// An id of 0 reads the whole table instead, because the core overload treats 0 as no ID
        /// filter.
        /// </summary>
        private Dictionary<int, ShiftPremiumPolicy> ReadDictionary(ConnectionWrapper connection, int id)
        {
            return ReadDictionary(connection, id, string.Empty, string.Empty);
        }
        /// <summary>
        /// Joins the parent IDs into a comma-separated string for an IN clause, e.g. the list 3, 7,
        /// 12 becomes "3, 7, 12", and filters on the column named parentIDFieldName.
        /// </summary>
        private Dictionary<int, ShiftPremiumPolicy> ReadDictionary(ConnectionWrapper connection, string parentIDFieldName, List<int> parentIDList)
        {
            string parentIDListString = string.Empty;
            // A separator goes before every ID except the first, so the string never starts or
            // ends with a comma.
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
        /// Core reader behind all the overloads: it builds one SELECT, runs it, and turns the first
        /// result table into a dictionary keyed by ID. A non-zero id takes priority over the parent
        /// filter; when both are unset, every row is returned.
        /// </summary>
        private Dictionary<int, ShiftPremiumPolicy> ReadDictionary(ConnectionWrapper connection, int id, string parentIDFieldName, string parentIDListString)
        {
            // build sql command
            string query = string.Empty;
            query += "SELECT * FROM [ShiftPremiumPolicy] ";
            // The ID filter is sent as the @id parameter added below, so the query text and the
            // parameter must both depend on the same id != 0 test.
            if (id != 0)
            {
                query += "WHERE [ShiftPremiumPolicy].ID = @id ";
            }
            else if (parentIDFieldName.Length > 0)
            {
                // The column name goes inside square brackets, and any closing bracket in it is
                // doubled so the name stays one quoted identifier; the ID list is placed into the
                // text as it is.
                query += string.Format("WHERE [ShiftPremiumPolicy].[{0}] IN ({1}) ", parentIDFieldName.Replace("]", "]]"), parentIDListString);
            }
            CommandWrapper sqlCommand = Sql.CreateCommand(query, connection);
            // Adds @id only when the WHERE clause above uses it, which keeps the parameter list
            // matched to the query text.
            if (id != 0)
            {
                sqlCommand.AddParameter("@id", SqlDbType.Int).Value = id;
            }
            // Only table 0 of the result set is used, since the query has a single SELECT.
            DataSet dataSet = Sql.ExecuteDataSet(sqlCommand);
            Dictionary<int, ShiftPremiumPolicy> dictionary = new Dictionary<int, ShiftPremiumPolicy>();
            PopulateDictionary(dictionary, connection, Sql.GetTable(dataSet, 0));
            return dictionary;
        }
        /// <summary>
        /// Builds one entity per row of table and adds it under its ID. A null table leaves the
        /// dictionary unchanged, and when two rows share an ID only the first one is kept. The
        /// connection parameter is not used in the body.
        /// </summary>
        internal void PopulateDictionary(Dictionary<int, ShiftPremiumPolicy> dictionary, ConnectionWrapper connection, DataTable table)
        {
            if (table != null)
            {
                foreach (DataRow row in table.Rows)
                {
                    ShiftPremiumPolicy shiftPremiumPolicy = new ShiftPremiumPolicy();
                    shiftPremiumPolicy.ID = Sql.ReadInt(row, ShiftPremiumPolicySchema.ID);
                    shiftPremiumPolicy.Code = Sql.ReadString(row, ShiftPremiumPolicySchema.Code);
                    shiftPremiumPolicy.Description = Sql.ReadString(row, ShiftPremiumPolicySchema.Description);
                    shiftPremiumPolicy.IsShiftRate = Sql.ReadBoolean(row, ShiftPremiumPolicySchema.IsShiftRate);
                    shiftPremiumPolicy.ShiftRate = Sql.ReadDecimal(row, ShiftPremiumPolicySchema.ShiftRate);
                    shiftPremiumPolicy.IsHourlyRate = Sql.ReadBoolean(row, ShiftPremiumPolicySchema.IsHourlyRate);
                    shiftPremiumPolicy.HourlyRate = Sql.ReadDecimal(row, ShiftPremiumPolicySchema.HourlyRate);
                    shiftPremiumPolicy.IsRateMulitiplier = Sql.ReadBoolean(row, ShiftPremiumPolicySchema.IsRateMulitiplier);
                    shiftPremiumPolicy.RateMultiplier = Sql.ReadDouble(row, ShiftPremiumPolicySchema.RateMultiplier);
                    shiftPremiumPolicy.ApplicableDayMask = Sql.ReadInt(row, ShiftPremiumPolicySchema.ApplicableDayMask);
                    shiftPremiumPolicy.ApplicableStartTime = Sql.ReadTime(row, ShiftPremiumPolicySchema.ApplicableStartTime);
                    shiftPremiumPolicy.ApplicableDuration = Sql.ReadInt(row, ShiftPremiumPolicySchema.ApplicableDuration);
                    shiftPremiumPolicy.IncludeOvertimeExempt = Sql.ReadBoolean(row, ShiftPremiumPolicySchema.IncludeOvertimeExempt);
                    shiftPremiumPolicy.IncludeInOvertimeCalculation = Sql.ReadBoolean(row, ShiftPremiumPolicySchema.IncludeInOvertimeCalculation);
                    shiftPremiumPolicy.IsOnCallShiftRate = Sql.ReadBoolean(row, ShiftPremiumPolicySchema.IsOnCallShiftRate);
                    shiftPremiumPolicy.OnCallShiftRate = Sql.ReadDecimal(row, ShiftPremiumPolicySchema.OnCallShiftRate);
                    shiftPremiumPolicy.IsOnCallHourlyRate = Sql.ReadBoolean(row, ShiftPremiumPolicySchema.IsOnCallHourlyRate);
                    shiftPremiumPolicy.OnCallHourlyRate = Sql.ReadDecimal(row, ShiftPremiumPolicySchema.OnCallHourlyRate);
                    shiftPremiumPolicy.IsOnCallRateMulitiplier = Sql.ReadBoolean(row, ShiftPremiumPolicySchema.IsOnCallRateMulitiplier);
                    shiftPremiumPolicy.OnCallRateMultiplier = Sql.ReadDouble(row, ShiftPremiumPolicySchema.OnCallRateMultiplier);
                    shiftPremiumPolicy.IncludeOnCallInOvertimeCalculation = Sql.ReadBoolean(row, ShiftPremiumPolicySchema.IncludeOnCallInOvertimeCalculation);
                    shiftPremiumPolicy.DateCreated = Sql.ReadDateTime(row, ShiftPremiumPolicySchema.DateCreated);
                    shiftPremiumPolicy.LastUpdated = Sql.ReadDateTime(row, ShiftPremiumPolicySchema.LastUpdated);
                    shiftPremiumPolicy.DBRowVersion = Sql.ReadBinary(row, ShiftPremiumPolicySchema.DBRowVersion);
                    // Cleared after every field is set, so an entity that has just been read
                    // starts out as having no unsaved changes.
                    shiftPremiumPolicy.IsDirty = false;
                    // The ContainsKey check stops Add from throwing on a duplicate ID, whether the
                    // duplicate comes from this table or from entries already in a dictionary
                    // passed in by a caller.
                    if (!dictionary.ContainsKey(shiftPremiumPolicy.ID))
                    {
                        dictionary.Add(shiftPremiumPolicy.ID, shiftPremiumPolicy);
                    }
                }
            }
        }
        /// <summary>
        /// Returns the policy with the given ID, or a new empty ShiftPremiumPolicy when id is 0 or
        /// no row has that ID, so the result is never null. Callers that need to know whether a row
        /// was found must check the returned entity.
        /// </summary>
        internal ShiftPremiumPolicy Read(ConnectionWrapper connection, int id)
        {
            ShiftPremiumPolicy shiftPremiumPolicy = new ShiftPremiumPolicy();
            // An id of 0 skips the lookup and returns the new entity built above.
            if (id != 0)
            {
                if (UseDictionary)
                {
                    Dictionary<int, ShiftPremiumPolicy> dictionary = GetDictionary(connection);
                    if (dictionary.ContainsKey(id))
                    {
                        // Hands out a Clone of the cached entry instead of the entry itself, so
                        // changes a caller makes to the returned object do not go into the shared
                        // per-thread cache.
                        shiftPremiumPolicy = dictionary[id].Clone();
                        shiftPremiumPolicy.IsDirty = false;
                    }
                }
                else
                {
                    // Path for when caching is switched off: it reads only this one row, and the
                    // entity comes straight from that query, so no clone is needed.
                    Dictionary<int, ShiftPremiumPolicy> lookupDictionary = ReadDictionary(connection, id);
                    if (lookupDictionary.ContainsKey(id))
                    {
                        shiftPremiumPolicy = lookupDictionary[id];
                    }
                }
            }
            return shiftPremiumPolicy;
        }
        /// <summary>
        /// Returns every policy as a new list. With the cache, each entity is a clone marked clean,
        /// so a caller can edit or save them without touching cached objects; the list order
        /// follows the dictionary's enumeration.
        /// </summary>
        internal List<ShiftPremiumPolicy> ReadAll(ConnectionWrapper connection)
        {
            List<ShiftPremiumPolicy> entities = new List<ShiftPremiumPolicy>();
            // UseDictionary always returns true here, so the else branch runs only if that
            // property is changed.
            if (UseDictionary)
            {
                Dictionary<int, ShiftPremiumPolicy> dictionary = GetDictionary(connection);
                foreach (ShiftPremiumPolicy shiftPremiumPolicyCache in dictionary.Values)
                {
                    ShiftPremiumPolicy shiftPremiumPolicy = shiftPremiumPolicyCache.Clone();
                    shiftPremiumPolicy.IsDirty = false;
                    entities.Add(shiftPremiumPolicy);
                }
            }
            else
            {
                // Without the cache, the entities from a full-table read are added directly, since
                // no other code holds them.
                Dictionary<int, ShiftPremiumPolicy> lookupDictionary = ReadDictionary(connection);
                entities.AddRange(lookupDictionary.Values);
            }
            return entities;
        }
        /// <summary>
        /// Fills an entity the caller already has from one data row, with the same
        /// column-to-property mapping as PopulateDictionary, and marks it clean. A null row is
        /// rejected by ArgumentValidation.CheckNull before any field is read.
        /// </summary>
        internal void Populate(ShiftPremiumPolicy entity, ConnectionWrapper connection, DataRow row)
        {
            ArgumentValidation.CheckNull(row, "row");
            entity.ID = Sql.ReadInt(row, ShiftPremiumPolicySchema.ID);
            entity.Code = Sql.ReadString(row, ShiftPremiumPolicySchema.Code);
            entity.Description = Sql.ReadString(row, ShiftPremiumPolicySchema.Description);
            entity.IsShiftRate = Sql.ReadBoolean(row, ShiftPremiumPolicySchema.IsShiftRate);
            entity.ShiftRate = Sql.ReadDecimal(row, ShiftPremiumPolicySchema.ShiftRate);
            entity.IsHourlyRate = Sql.ReadBoolean(row, ShiftPremiumPolicySchema.IsHourlyRate);
            entity.HourlyRate = Sql.ReadDecimal(row, ShiftPremiumPolicySchema.HourlyRate);
            entity.IsRateMulitiplier = Sql.ReadBoolean(row, ShiftPremiumPolicySchema.IsRateMulitiplier);
            entity.RateMultiplier = Sql.ReadDouble(row, ShiftPremiumPolicySchema.RateMultiplier);
            entity.ApplicableDayMask = Sql.ReadInt(row, ShiftPremiumPolicySchema.ApplicableDayMask);
            entity.ApplicableStartTime = Sql.ReadTime(row, ShiftPremiumPolicySchema.ApplicableStartTime);
            entity.ApplicableDuration = Sql.ReadInt(row, ShiftPremiumPolicySchema.ApplicableDuration);
            entity.IncludeOvertimeExempt = Sql.ReadBoolean(row, ShiftPremiumPolicySchema.IncludeOvertimeExempt);
            entity.IncludeInOvertimeCalculation = Sql.ReadBoolean(row, ShiftPremiumPolicySchema.IncludeInOvertimeCalculation);
            entity.IsOnCallShiftRate = Sql.ReadBoolean(row, ShiftPremiumPolicySchema.IsOnCallShiftRate);
            entity.OnCallShiftRate = Sql.ReadDecimal(row, ShiftPremiumPolicySchema.OnCallShiftRate);
            entity.IsOnCallHourlyRate = Sql.ReadBoolean(row, ShiftPremiumPolicySchema.IsOnCallHourlyRate);
            entity.OnCallHourlyRate = Sql.ReadDecimal(row, ShiftPremiumPolicySchema.OnCallHourlyRate);
            entity.IsOnCallRateMulitiplier = Sql.ReadBoolean(row, ShiftPremiumPolicySchema.IsOnCallRateMulitiplier);
            entity.OnCallRateMultiplier = Sql.ReadDouble(row, ShiftPremiumPolicySchema.OnCallRateMultiplier);
            entity.IncludeOnCallInOvertimeCalculation = Sql.ReadBoolean(row, ShiftPremiumPolicySchema.IncludeOnCallInOvertimeCalculation);
            entity.DateCreated = Sql.ReadDateTime(row, ShiftPremiumPolicySchema.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, ShiftPremiumPolicySchema.LastUpdated);
            entity.DBRowVersion = Sql.ReadBinary(row, ShiftPremiumPolicySchema.DBRowVersion);
            entity.IsDirty = false;
        }
        // Save Members
        internal bool Save(ConnectionWrapper connection, ShiftPremiumPolicy entity)
        {
            // A single entity is saved through BulkSave as a one-item list. A list of one is
            // always below the bulk threshold of 50, so this always takes the batch adapter path
            // and never SqlBulkCopy.
            List<ShiftPremiumPolicy> entities = new List<ShiftPremiumPolicy>();
            entities.Add(entity);
            return this.BulkSave(connection, entities);
        }
        /// <summary>
        /// Returns true only if every stage it runs succeeds, since each result is combined with
        /// &amp;=. Entity IDs and IsDirty flags are updated only for rows the adapter wrote without
        /// errors, so after a partial failure the entities show which ones were saved.
        /// </summary>
        internal bool BulkSave(ConnectionWrapper connection, List<ShiftPremiumPolicy> entities)
        {
            bool saveStatus = true;
            if (saveStatus)
            {
                // Only a list of at least 50 entities that are all new and none marked for
                // deletion goes to BulkInsert; any other list, including an empty one, takes the
                // batch adapter path.
                if (IsBulkInsertable(entities))
                {
                    saveStatus &= BulkInsert(connection, entities);
                }
                else
                {
                    // updateDictionary maps each batch row's RowIndex back to its entity so
                    // results can be copied back after the adapter runs; deletedIds collects the
                    // IDs of existing rows queued for deletion.
                    Dictionary<int, ShiftPremiumPolicy> updateDictionary = new Dictionary<int, ShiftPremiumPolicy>();
                    List<int> deletedIds = new List<int>();
                    DataTable batchDataTable = CreateBatchDataTable();
                    foreach (ShiftPremiumPolicy entity in entities)
                    {
                        // An entity gets a batch row only if it is new and not deleted (insert),
                        // existing and marked for deletion (delete), or existing, not deleted and
                        // dirty (update). A new entity marked for deletion has nothing in the
                        // database and is skipped, as is an existing entity that is clean.
                        if ((entity.ID == 0 && !entity.MarkedForDeletion)
                            || (entity.ID != 0 && entity.MarkedForDeletion)
                            || (entity.ID != 0 && !entity.MarkedForDeletion && entity.IsDirty))
                        {
                            // Stops a second delete for an ID that is already queued, e.g. the
                            // same deleted entity listed twice. deletedIds only ever holds
                            // non-zero IDs, so new entities are never skipped here.
                            if (!deletedIds.Contains(entity.ID))
                            {
                                // The returned rowIndex is unique within this batch table, so
                                // updateDictionary.Add cannot hit a duplicate key.
                                int rowIndex = AddBatchDataTableRow(batchDataTable, entity);
                                updateDictionary.Add(rowIndex, entity);
                                if (entity.MarkedForDeletion)
                                {
                                    deletedIds.Add(entity.ID);
                                }
                            }
                        }
                    }
                    // When no entity needed saving, nothing is sent to the database and the method
                    // returns true.
                    if (updateDictionary.Count > 0)
                    {
                        // The adapter picks a command for each row from its RowState, which
                        // AddBatchDataTableRow set: Added rows use the insert command, Modified
                        // rows the update command, Deleted rows the delete command.
                        AdapterWrapper adapter = TORSATRA.SqlDriver.SDK.Sql.CreateAdapter(batchDataTable);
                        adapter.SetInsertCommand(GenerateBatchInsertCommand(connection));
                        adapter.SetUpdateCommand(GenerateBatchUpdateCommand(connection));
                        adapter.SetDeleteCommand(GenerateBatchDeleteCommand(connection));
                        // saveStatus takes the overall result of the adapter run; the write-back
                        // below runs only when that result is true, and it still checks HasErrors
                        // on each row.
                        saveStatus &= TORSATRA.SqlDriver.SDK.Sql.ExecuteAdapter(adapter);
                        if (saveStatus)
                        {
                            // The activity log is started before any entry is added and saved only
                            // after the deleted entities are logged too, so one log covers the
                            // whole batch.
                            if (RecordActivity)
                            {
                                StartActivityLog();
                            }
                            // Walks the batch rows after the adapter run to copy identity values
                            // onto entities and to find deletes that did not go through.
                            foreach (DataRow row in batchDataTable.Rows)
                            {
                                // A row without errors is an insert or update that succeeded; for
                                // inserts, the ID column now holds the value the insert command
                                // returned in @id.
                                if (!row.HasErrors)
                                {
                                    // RowIndex, not the ID, links the row back to its entity,
                                    // because every new entity has ID 0 before the insert.
                                    int rowIndex = Sql.ReadInt(row, BatchTableSchema.RowIndex);
                                    if (updateDictionary.ContainsKey(rowIndex))
                                    {
                                        if (RecordActivity)
                                        {
                                            // The log entry is written before the entity's ID is
                                            // overwritten, so it gets both the old ID (0 for a new
                                            // entity) and the ID stored in the database.
                                            this.AddActivityLogEntry(updateDictionary[rowIndex], "ShiftPremiumPolicy", updateDictionary[rowIndex].ID, Sql.ReadInt(row, ShiftPremiumPolicySchema.ID));
                                        }
                                        // For updates this writes back the same ID; for inserts it
                                        // gives the entity the ID the database assigned, so a
                                        // later save of the same object runs as an update.
                                        updateDictionary[rowIndex].ID = Sql.ReadInt(row, ShiftPremiumPolicySchema.ID);
                                        updateDictionary[rowIndex].IsDirty = false;
                                    }
                                    else
                                    {
                                        // Any row without errors should come from an entity in
                                        // updateDictionary, since every batch row was added
                                        // together with its entry there.
                                        ArgumentValidation.Fail("The dictionary [updateDictionary] does not contain a key for rowIndex [{0}].", rowIndex);
                                    }
                                }
                                else if (row.RowState == DataRowState.Deleted)
                                {
                                    // A Deleted row's current values can't be read, so the ID
                                    // comes from the Original version; despite its name, rowIndex
                                    // holds the entity ID here. Removing that ID from deletedIds
                                    // leaves only the deletes that went through.
                                    int rowIndex = Sql.ReadInt(row, ShiftPremiumPolicySchema.ID, DataRowVersion.Original);
                                    if (deletedIds.Contains(rowIndex))
                                    {
                                        deletedIds.Remove(rowIndex);
                                    }
                                }
                            }
                            if (RecordActivity)
                            {
                                // Deleted rows give no ID to write back, so deletions are logged
                                // separately here, once for each entity in the list that is marked
                                // for deletion, with the same ID as both old and new value.
                                foreach (ShiftPremiumPolicy entity in entities)
                                {
                                    if (entity.MarkedForDeletion)
                                    {
                                        this.AddActivityLogEntry(entity, "ShiftPremiumPolicy", entity.ID, entity.ID);
                                    }
                                }
                                // The activity log is saved only once all entries are added, and
                                // its result is folded into saveStatus.
                                saveStatus &= SaveActivityLog(connection);
                            }
                            // Passes the IDs whose delete was not marked with an error to the
                            // deleted-record log for this table; an empty list is passed when
                            // nothing was deleted.
                            saveStatus &= CreateDeletedDatabaseUpdatedLogRecords(connection, "ShiftPremiumPolicy", deletedIds);
                            // Resets the cache's last refresh time so that a later read can see
                            // the rows just changed; this happens only on the successful path.
                            if (UseDictionary)
                            {
                                ResetDictionaryLastRefreshed();
                            }
                        }
                    }
                }
            }
            return saveStatus;
        }
        /// <summary>
        /// Inserts every entity in one SqlBulkCopy, then works out their IDs from the table's
        /// maximum ID. It reads the maximum before and after the copy, and only if the row count
        /// grew by exactly entities.Count does it assign IDs maxIdBefore+1 onward, in list order.
        /// </summary>
        private bool BulkInsert(ConnectionWrapper connection, List<ShiftPremiumPolicy> entities)
        {
            bool saveStatus = true;
            // Read before the copy, so the IDs the copy adds can be found by counting up from this
            // value.
            int maxIdBefore = this.GetMaxID(connection, "ShiftPremiumPolicy");
            if (saveStatus)
            {
                DataTable batchDataTable = CreateBatchDataTable();
                foreach (ShiftPremiumPolicy entity in entities)
                {
                    AddBatchDataTableRow(batchDataTable, entity);
                }
                // RowIndex is only used to match rows in the adapter path and is not a table
                // column, so it is dropped before the copy.
                batchDataTable.Columns.Remove("RowIndex");
                // Runs on the wrapper's connection and inside the transaction returned by
                // TransactionWrapper.GetTransaction, so the copy is part of the same transaction
                // as the GetMaxID calls.
                using (SqlBulkCopy bulkCopy = new SqlBulkCopy(connection.Connection, SqlBulkCopyOptions.Default, TransactionWrapper.GetTransaction()))
                {
                    // BulkCopyTimeout is in seconds, so the copy may take up to three minutes
                    // before it fails.
                    bulkCopy.BulkCopyTimeout = 180;
                    bulkCopy.DestinationTableName = "ShiftPremiumPolicy";
                    // ID is mapped although every value is 0; since the insert command uses
                    // SCOPE_IDENTITY, the column is an identity, and without
                    // SqlBulkCopyOptions.KeepIdentity the server assigns its own values and
                    // ignores these.
                    bulkCopy.ColumnMappings.Add(ShiftPremiumPolicySchema.ID.Name, ShiftPremiumPolicySchema.ID.Name);
                    bulkCopy.ColumnMappings.Add(ShiftPremiumPolicySchema.Code.Name, ShiftPremiumPolicySchema.Code.Name);
                    bulkCopy.ColumnMappings.Add(ShiftPremiumPolicySchema.Description.Name, ShiftPremiumPolicySchema.Description.Name);
                    bulkCopy.ColumnMappings.Add(ShiftPremiumPolicySchema.IsShiftRate.Name, ShiftPremiumPolicySchema.IsShiftRate.Name);
                    bulkCopy.ColumnMappings.Add(ShiftPremiumPolicySchema.ShiftRate.Name, ShiftPremiumPolicySchema.ShiftRate.Name);
                    bulkCopy.ColumnMappings.Add(ShiftPremiumPolicySchema.IsHourlyRate.Name, ShiftPremiumPolicySchema.IsHourlyRate.Name);
                    bulkCopy.ColumnMappings.Add(ShiftPremiumPolicySchema.HourlyRate.Name, ShiftPremiumPolicySchema.HourlyRate.Name);
                    bulkCopy.ColumnMappings.Add(ShiftPremiumPolicySchema.IsRateMulitiplier.Name, ShiftPremiumPolicySchema.IsRateMulitiplier.Name);
                    bulkCopy.ColumnMappings.Add(ShiftPremiumPolicySchema.RateMultiplier.Name, ShiftPremiumPolicySchema.RateMultiplier.Name);
                    bulkCopy.ColumnMappings.Add(ShiftPremiumPolicySchema.ApplicableDayMask.Name, ShiftPremiumPolicySchema.ApplicableDayMask.Name);
                    bulkCopy.ColumnMappings.Add(ShiftPremiumPolicySchema.ApplicableStartTime.Name, ShiftPremiumPolicySchema.ApplicableStartTime.Name);
                    bulkCopy.ColumnMappings.Add(ShiftPremiumPolicySchema.ApplicableDuration.Name, ShiftPremiumPolicySchema.ApplicableDuration.Name);
                    bulkCopy.ColumnMappings.Add(ShiftPremiumPolicySchema.IncludeOvertimeExempt.Name, ShiftPremiumPolicySchema.IncludeOvertimeExempt.Name);
                    bulkCopy.ColumnMappings.Add(ShiftPremiumPolicySchema.IncludeInOvertimeCalculation.Name, ShiftPremiumPolicySchema.IncludeInOvertimeCalculation.Name);
                    bulkCopy.ColumnMappings.Add(ShiftPremiumPolicySchema.IsOnCallShiftRate.Name, ShiftPremiumPolicySchema.IsOnCallShiftRate.Name);
                    bulkCopy.ColumnMappings.Add(ShiftPremiumPolicySchema.OnCallShiftRate.Name, ShiftPremiumPolicySchema.OnCallShiftRate.Name);
                    bulkCopy.ColumnMappings.Add(ShiftPremiumPolicySchema.IsOnCallHourlyRate.Name, ShiftPremiumPolicySchema.IsOnCallHourlyRate.Name);
                    bulkCopy.ColumnMappings.Add(ShiftPremiumPolicySchema.OnCallHourlyRate.Name, ShiftPremiumPolicySchema.OnCallHourlyRate.Name);
                    bulkCopy.ColumnMappings.Add(ShiftPremiumPolicySchema.IsOnCallRateMulitiplier.Name, ShiftPremiumPolicySchema.IsOnCallRateMulitiplier.Name);
                    bulkCopy.ColumnMappings.Add(ShiftPremiumPolicySchema.OnCallRateMultiplier.Name, ShiftPremiumPolicySchema.OnCallRateMultiplier.Name);
                    bulkCopy.ColumnMappings.Add(ShiftPremiumPolicySchema.IncludeOnCallInOvertimeCalculation.Name, ShiftPremiumPolicySchema.IncludeOnCallInOvertimeCalculation.Name);
                    bulkCopy.WriteToServer(batchDataTable);
                    bulkCopy.Close();
                }
                // For example, with a maximum of 120 before and 60 entities, the copy is counted
                // as correct only if the maximum is now 180.
                int maxIdAfter = this.GetMaxID(connection, "ShiftPremiumPolicy");
                // If the count does not match, saveStatus becomes false, no IDs are assigned, the
                // entities keep ID 0 and IsDirty unchanged, and no activity log is written.
                saveStatus = (maxIdAfter == maxIdBefore + entities.Count);
            }
            if (saveStatus)
            {
                if (RecordActivity)
                {
                    StartActivityLog();
                }
                // Gives the entities consecutive IDs in list order: entity 0 gets maxIdBefore + 1,
                // entity 1 gets maxIdBefore + 2, and so on, e.g. 121 to 180 in the example above.
                for (int i = 0; i < entities.Count; i++)
                {
                    int identity = maxIdBefore + i + 1;
                    if (RecordActivity)
                    {
                        // As in BulkSave, the log gets the entity's old ID (0) before it is
                        // replaced by the new identity.
                        this.AddActivityLogEntry(entities[i], "ShiftPremiumPolicy", entities[i].ID, identity);
                    }
                    entities[i].ID = identity;
                    entities[i].IsDirty = false;
                }
                if (RecordActivity)
                {
                    saveStatus &= SaveActivityLog(connection);
                }
            }
            // The cache refresh is reset whether or not the count check passed, since rows may
            // have been copied either way.
            if (UseDictionary)
            {
                ResetDictionaryLastRefreshed();
            }
            return saveStatus;
        }
        /// <summary>
        /// Returns true only when the list has at least 50 entities and every one is new (ID 0) and
        /// not marked for deletion; a single existing or deleted entity sends the whole list
        /// through the batch adapter path.
        /// </summary>
        private bool IsBulkInsertable(List<ShiftPremiumPolicy> entities)
        {
            if (entities.Count < 50)
            {
                return false;
            }
            else
            {
                foreach (ShiftPremiumPolicy entity in entities)
                {
                    if (entity.ID != 0 || entity.MarkedForDeletion)
                    {
                        return false;
                    }
                }
                return true;
            }
        }
        /// <summary>
        /// Always true, so BulkSave and BulkInsert always write activity log entries.
        /// </summary>
        private bool RecordActivity
        {
            get { return true; }
        }
        /// <summary>
        /// Builds the UPDATE run for Modified batch rows. Each parameter reads its value from the
        /// batch column of the same field, LastUpdated is set on the server with getdate(), and
        /// DateCreated is left unchanged.
        /// </summary>
        private CommandWrapper GenerateBatchUpdateCommand(ConnectionWrapper connection)
        {
            string query = "UPDATE [ShiftPremiumPolicy] SET " +
                "Code = @code, " +
                "Description = @description, " +
                "IsShiftRate = @isShiftRate, " +
                "ShiftRate = @shiftRate, " +
                "IsHourlyRate = @isHourlyRate, " +
                "HourlyRate = @hourlyRate, " +
                "IsRateMulitiplier = @isRateMulitiplier, " +
                "RateMultiplier = @rateMultiplier, " +
                "ApplicableDayMask = @applicableDayMask, " +
                "ApplicableStartTime = @applicableStartTime, " +
                "ApplicableDuration = @applicableDuration, " +
                "IncludeOvertimeExempt = @includeOvertimeExempt, " +
                "IncludeInOvertimeCalculation = @includeInOvertimeCalculation, " +
                "IsOnCallShiftRate = @isOnCallShiftRate, " +
                "OnCallShiftRate = @onCallShiftRate, " +
                "IsOnCallHourlyRate = @isOnCallHourlyRate, " +
                "OnCallHourlyRate = @onCallHourlyRate, " +
                "IsOnCallRateMulitiplier = @isOnCallRateMulitiplier, " +
                "OnCallRateMultiplier = @onCallRateMultiplier, " +
                "IncludeOnCallInOvertimeCalculation = @includeOnCallInOvertimeCalculation, " +
                "LastUpdated = getdate() " +
                "WHERE ID = @id";
            CommandWrapper command = TORSATRA.SqlDriver.SDK.Sql.CreateCommand(query, connection);
            TORSATRA.SqlDriver.SDK.Sql.SetParameterSourceColumn(command, "@code", ShiftPremiumPolicySchema.Code);
            TORSATRA.SqlDriver.SDK.Sql.SetParameterSourceColumn(command, "@description", ShiftPremiumPolicySchema.Description);
            TORSATRA.SqlDriver.SDK.Sql.SetParameterSourceColumn(command, "@isShiftRate", ShiftPremiumPolicySchema.IsShiftRate);
            TORSATRA.SqlDriver.SDK.Sql.SetParameterSourceColumn(command, "@shiftRate", ShiftPremiumPolicySchema.ShiftRate);
            TORSATRA.SqlDriver.SDK.Sql.SetParameterSourceColumn(command, "@isHourlyRate", ShiftPremiumPolicySchema.IsHourlyRate);
            TORSATRA.SqlDriver.SDK.Sql.SetParameterSourceColumn(command, "@hourlyRate", ShiftPremiumPolicySchema.HourlyRate);
            TORSATRA.SqlDriver.SDK.Sql.SetParameterSourceColumn(command, "@isRateMulitiplier", ShiftPremiumPolicySchema.IsRateMulitiplier);
            TORSATRA.SqlDriver.SDK.Sql.SetParameterSourceColumn(command, "@rateMultiplier", ShiftPremiumPolicySchema.RateMultiplier);
            TORSATRA.SqlDriver.SDK.Sql.SetParameterSourceColumn(command, "@applicableDayMask", ShiftPremiumPolicySchema.ApplicableDayMask);
            TORSATRA.SqlDriver.SDK.Sql.SetParameterSourceColumn(command, "@applicableStartTime", ShiftPremiumPolicySchema.ApplicableStartTime);
            TORSATRA.SqlDriver.SDK.Sql.SetParameterSourceColumn(command, "@applicableDuration", ShiftPremiumPolicySchema.ApplicableDuration);
            TORSATRA.SqlDriver.SDK.Sql.SetParameterSourceColumn(command, "@includeOvertimeExempt", ShiftPremiumPolicySchema.IncludeOvertimeExempt);
            TORSATRA.SqlDriver.SDK.Sql.SetParameterSourceColumn(command, "@includeInOvertimeCalculation", ShiftPremiumPolicySchema.IncludeInOvertimeCalculation);
            TORSATRA.SqlDriver.SDK.Sql.SetParameterSourceColumn(command, "@isOnCallShiftRate", ShiftPremiumPolicySchema.IsOnCallShiftRate);
            TORSATRA.SqlDriver.SDK.Sql.SetParameterSourceColumn(command, "@onCallShiftRate", ShiftPremiumPolicySchema.OnCallShiftRate);
            TORSATRA.SqlDriver.SDK.Sql.SetParameterSourceColumn(command, "@isOnCallHourlyRate", ShiftPremiumPolicySchema.IsOnCallHourlyRate);
            TORSATRA.SqlDriver.SDK.Sql.SetParameterSourceColumn(command, "@onCallHourlyRate", ShiftPremiumPolicySchema.OnCallHourlyRate);
            TORSATRA.SqlDriver.SDK.Sql.SetParameterSourceColumn(command, "@isOnCallRateMulitiplier", ShiftPremiumPolicySchema.IsOnCallRateMulitiplier);
            TORSATRA.SqlDriver.SDK.Sql.SetParameterSourceColumn(command, "@onCallRateMultiplier", ShiftPremiumPolicySchema.OnCallRateMultiplier);
            TORSATRA.SqlDriver.SDK.Sql.SetParameterSourceColumn(command, "@includeOnCallInOvertimeCalculation", ShiftPremiumPolicySchema.IncludeOnCallInOvertimeCalculation);
            // @id takes the row's ID column and picks the row to update in the WHERE clause.
            TORSATRA.SqlDriver.SDK.Sql.SetParameterSourceColumn(command, "@id", ShiftPremiumPolicySchema.ID);
            // None means nothing from the update is copied back into the batch row, so the ID
            // already in the row stays.
            command.Command.UpdatedRowSource = UpdateRowSource.None;
            return command;
        }
        private CommandWrapper GenerateBatchInsertCommand(ConnectionWrapper connection)
        {
            string query = "INSERT INTO [ShiftPremiumPolicy] " +
                "(" +
                "Code, " +
                "Description, " +
                "IsShiftRate, " +
                "ShiftRate, " +
                "IsHourlyRate, " +
                "HourlyRate, " +
                "IsRateMulitiplier, " +
                "RateMultiplier, " +
                "ApplicableDayMask, " +
                "ApplicableStartTime, " +
                "ApplicableDuration, " +
                "IncludeOvertimeExempt, " +
                "IncludeInOvertimeCalculation, " +
                "IsOnCallShiftRate, " +
                "OnCallShiftRate, " +
                "IsOnCallHourlyRate, " +
                "OnCallHourlyRate, " +
                "IsOnCallRateMulitiplier, " +
                "OnCallRateMultiplier, " +
                "IncludeOnCallInOvertimeCalculation, " +
                "LastUpdated, " +
                "DateCreated" +
                ") VALUES" + "\t" +
                "(" +
                "@code, " +
                "@description, " +
                "@isShiftRate, " +
                "@shiftRate, " +
                "@isHourlyRate, " +
                "@hourlyRate, " +
                "@isRateMulitiplier, " +
                "@rateMultiplier, " +
                "@applicableDayMask, " +
                "@applicableStartTime, " +
                "@applicableDuration, " +
                "@includeOvertimeExempt, " +
                "@includeInOvertimeCalculation, " +
                "@isOnCallShiftRate, " +
                "@onCallShiftRate, " +
                "@isOnCallHourlyRate, " +
                "@onCallHourlyRate, " +
                "@isOnCallRateMulitiplier, " +
                "@onCallRateMultiplier, " +
                "@includeOnCallInOvertimeCalculation, " +
                "getdate(), " +
                "getdate()" +
                ") " +
                "SET @id = SCOPE_IDENTITY() ";
            CommandWrapper command = TORSATRA.SqlDriver.SDK.Sql.CreateCommand(query, connection);
            TORSATRA.SqlDriver.SDK.Sql.SetParameterSourceColumn(command, "@code", ShiftPremiumPolicySchema.Code);
            TORSATRA.SqlDriver.SDK.Sql.SetParameterSourceColumn(command, "@description", ShiftPremiumPolicySchema.Description);
            TORSATRA.SqlDriver.SDK.Sql.SetParameterSourceColumn(command, "@isShiftRate", ShiftPremiumPolicySchema.IsShiftRate);
            TORSATRA.SqlDriver.SDK.Sql.SetParameterSourceColumn(command, "@shiftRate", ShiftPremiumPolicySchema.ShiftRate);
            TORSATRA.SqlDriver.SDK.Sql.SetParameterSourceColumn(command, "@isHourlyRate", ShiftPremiumPolicySchema.IsHourlyRate);
            TORSATRA.SqlDriver.SDK.Sql.SetParameterSourceColumn(command, "@hourlyRate", ShiftPremiumPolicySchema.HourlyRate);
            TORSATRA.SqlDriver.SDK.Sql.SetParameterSourceColumn(command, "@isRateMulitiplier", ShiftPremiumPolicySchema.IsRateMulitiplier);
            TORSATRA.SqlDriver.SDK.Sql.SetParameterSourceColumn(command, "@rateMultiplier", ShiftPremiumPolicySchema.RateMultiplier);
            TORSATRA.SqlDriver.SDK.Sql.SetParameterSourceColumn(command, "@applicableDayMask", ShiftPremiumPolicySchema.ApplicableDayMask);
            TORSATRA.SqlDriver.SDK.Sql.SetParameterSourceColumn(command, "@applicableStartTime", ShiftPremiumPolicySchema.ApplicableStartTime);
            TORSATRA.SqlDriver.SDK.Sql.SetParameterSourceColumn(command, "@applicableDuration", ShiftPremiumPolicySchema.ApplicableDuration);
            TORSATRA.SqlDriver.SDK.Sql.SetParameterSourceColumn(command, "@includeOvertimeExempt", ShiftPremiumPolicySchema.IncludeOvertimeExempt);
            TORSATRA.SqlDriver.SDK.Sql.SetParameterSourceColumn(command, "@includeInOvertimeCalculation", ShiftPremiumPolicySchema.IncludeInOvertimeCalculation);
            TORSATRA.SqlDriver.SDK.Sql.SetParameterSourceColumn(command, "@isOnCallShiftRate", ShiftPremiumPolicySchema.IsOnCallShiftRate);
            TORSATRA.SqlDriver.SDK.Sql.SetParameterSourceColumn(command, "@onCallShiftRate", ShiftPremiumPolicySchema.OnCallShiftRate);
            TORSATRA.SqlDriver.SDK.Sql.SetParameterSourceColumn(command, "@isOnCallHourlyRate", ShiftPremiumPolicySchema.IsOnCallHourlyRate);
            TORSATRA.SqlDriver.SDK.Sql.SetParameterSourceColumn(command, "@onCallHourlyRate", ShiftPremiumPolicySchema.OnCallHourlyRate);
            TORSATRA.SqlDriver.SDK.Sql.SetParameterSourceColumn(command, "@isOnCallRateMulitiplier", ShiftPremiumPolicySchema.IsOnCallRateMulitiplier);
            TORSATRA.SqlDriver.SDK.Sql.SetParameterSourceColumn(command, "@onCallRateMultiplier", ShiftPremiumPolicySchema.OnCallRateMultiplier);
            TORSATRA.SqlDriver.SDK.Sql.SetParameterSourceColumn(command, "@includeOnCallInOvertimeCalculation", ShiftPremiumPolicySchema.IncludeOnCallInOvertimeCalculation);
            // An output parameter mapped to the ID column, so the adapter can write the new
            // identity into that column.
            TORSATRA.SqlDriver.SDK.Sql.SetParameterSourceColumn(command, "@id", ShiftPremiumPolicySchema.ID, ParameterDirection.Output);
            // OutputParameters makes the adapter copy @id into the row's ID column after each
            // insert; BulkSave then reads that column to give the entity its new ID.
            command.Command.UpdatedRowSource = UpdateRowSource.OutputParameters;
            return command;
        }
        /// <summary>
        /// Builds the DELETE run for Deleted batch rows, matching on ID; nothing is copied back,
        /// since the row is being removed.
        /// </summary>
        private CommandWrapper GenerateBatchDeleteCommand(ConnectionWrapper connection)
        {
            string query = "DELETE FROM [ShiftPremiumPolicy] WHERE ID = @id ";
            CommandWrapper command = TORSATRA.SqlDriver.SDK.Sql.CreateCommand(query, connection);
            TORSATRA.SqlDriver.SDK.Sql.SetParameterSourceColumn(command, "@id", ShiftPremiumPolicySchema.ID);
            command.Command.UpdatedRowSource = UpdateRowSource.None;
            return command;
        }
        /// <summary>
        /// Creates the in-memory table both save paths write into: a RowIndex column first, then ID
        /// and every editable field. DateCreated, LastUpdated and DBRowVersion are left out because
        /// the save commands never send them.
        /// </summary>
        private DataTable CreateBatchDataTable()
        {
            DataTable batchDataTable = new DataTable();
            TORSATRA.SqlDriver.SDK.Sql.AddColumn(batchDataTable, BatchTableSchema.RowIndex);
            TORSATRA.SqlDriver.SDK.Sql.AddColumn(batchDataTable, ShiftPremiumPolicySchema.ID);
            TORSATRA.SqlDriver.SDK.Sql.AddColumn(batchDataTable, ShiftPremiumPolicySchema.Code);
            TORSATRA.SqlDriver.SDK.Sql.AddColumn(batchDataTable, ShiftPremiumPolicySchema.Description);
            TORSATRA.SqlDriver.SDK.Sql.AddColumn(batchDataTable, ShiftPremiumPolicySchema.IsShiftRate);
            TORSATRA.SqlDriver.SDK.Sql.AddColumn(batchDataTable, ShiftPremiumPolicySchema.ShiftRate);
            TORSATRA.SqlDriver.SDK.Sql.AddColumn(batchDataTable, ShiftPremiumPolicySchema.IsHourlyRate);
            TORSATRA.SqlDriver.SDK.Sql.AddColumn(batchDataTable, ShiftPremiumPolicySchema.HourlyRate);
            TORSATRA.SqlDriver.SDK.Sql.AddColumn(batchDataTable, ShiftPremiumPolicySchema.IsRateMulitiplier);
            TORSATRA.SqlDriver.SDK.Sql.AddColumn(batchDataTable, ShiftPremiumPolicySchema.RateMultiplier);
            TORSATRA.SqlDriver.SDK.Sql.AddColumn(batchDataTable, ShiftPremiumPolicySchema.ApplicableDayMask);
            TORSATRA.SqlDriver.SDK.Sql.AddColumn(batchDataTable, ShiftPremiumPolicySchema.ApplicableStartTime);
            TORSATRA.SqlDriver.SDK.Sql.AddColumn(batchDataTable, ShiftPremiumPolicySchema.ApplicableDuration);
            TORSATRA.SqlDriver.SDK.Sql.AddColumn(batchDataTable, ShiftPremiumPolicySchema.IncludeOvertimeExempt);
            TORSATRA.SqlDriver.SDK.Sql.AddColumn(batchDataTable, ShiftPremiumPolicySchema.IncludeInOvertimeCalculation);
            TORSATRA.SqlDriver.SDK.Sql.AddColumn(batchDataTable, ShiftPremiumPolicySchema.IsOnCallShiftRate);
            TORSATRA.SqlDriver.SDK.Sql.AddColumn(batchDataTable, ShiftPremiumPolicySchema.OnCallShiftRate);
            TORSATRA.SqlDriver.SDK.Sql.AddColumn(batchDataTable, ShiftPremiumPolicySchema.IsOnCallHourlyRate);
            TORSATRA.SqlDriver.SDK.Sql.AddColumn(batchDataTable, ShiftPremiumPolicySchema.OnCallHourlyRate);
            TORSATRA.SqlDriver.SDK.Sql.AddColumn(batchDataTable, ShiftPremiumPolicySchema.IsOnCallRateMulitiplier);
            TORSATRA.SqlDriver.SDK.Sql.AddColumn(batchDataTable, ShiftPremiumPolicySchema.OnCallRateMultiplier);
            TORSATRA.SqlDriver.SDK.Sql.AddColumn(batchDataTable, ShiftPremiumPolicySchema.IncludeOnCallInOvertimeCalculation);
            return batchDataTable;
        }
        /// <summary>
        /// Appends one row for entity and returns its position, which is the row count before the
        /// add (0 for the first row, 1 for the second, and so on), also stored in the RowIndex
        /// column. The row's state is then set to match the save the adapter must run.
        /// </summary>
        private int AddBatchDataTableRow(DataTable batchDataTable, ShiftPremiumPolicy entity)
        {
            int rowIndex = batchDataTable.Rows.Count;
            DataRow row = batchDataTable.NewRow();
            TORSATRA.SqlDriver.SDK.Sql.Write(row, BatchTableSchema.RowIndex, rowIndex);
            TORSATRA.SqlDriver.SDK.Sql.Write(row, ShiftPremiumPolicySchema.ID, entity.ID);
            TORSATRA.SqlDriver.SDK.Sql.Write(row, ShiftPremiumPolicySchema.Code, entity.Code);
            TORSATRA.SqlDriver.SDK.Sql.Write(row, ShiftPremiumPolicySchema.Description, entity.Description);
            TORSATRA.SqlDriver.SDK.Sql.Write(row, ShiftPremiumPolicySchema.IsShiftRate, entity.IsShiftRate);
            TORSATRA.SqlDriver.SDK.Sql.Write(row, ShiftPremiumPolicySchema.ShiftRate, entity.ShiftRate);
            TORSATRA.SqlDriver.SDK.Sql.Write(row, ShiftPremiumPolicySchema.IsHourlyRate, entity.IsHourlyRate);
            TORSATRA.SqlDriver.SDK.Sql.Write(row, ShiftPremiumPolicySchema.HourlyRate, entity.HourlyRate);
            TORSATRA.SqlDriver.SDK.Sql.Write(row, ShiftPremiumPolicySchema.IsRateMulitiplier, entity.IsRateMulitiplier);
            TORSATRA.SqlDriver.SDK.Sql.Write(row, ShiftPremiumPolicySchema.RateMultiplier, entity.RateMultiplier);
            TORSATRA.SqlDriver.SDK.Sql.Write(row, ShiftPremiumPolicySchema.ApplicableDayMask, entity.ApplicableDayMask);
            TORSATRA.SqlDriver.SDK.Sql.Write(row, ShiftPremiumPolicySchema.ApplicableStartTime, entity.ApplicableStartTime);
            TORSATRA.SqlDriver.SDK.Sql.Write(row, ShiftPremiumPolicySchema.ApplicableDuration, entity.ApplicableDuration);
            TORSATRA.SqlDriver.SDK.Sql.Write(row, ShiftPremiumPolicySchema.IncludeOvertimeExempt, entity.IncludeOvertimeExempt);
            TORSATRA.SqlDriver.SDK.Sql.Write(row, ShiftPremiumPolicySchema.IncludeInOvertimeCalculation, entity.IncludeInOvertimeCalculation);
            TORSATRA.SqlDriver.SDK.Sql.Write(row, ShiftPremiumPolicySchema.IsOnCallShiftRate, entity.IsOnCallShiftRate);
            TORSATRA.SqlDriver.SDK.Sql.Write(row, ShiftPremiumPolicySchema.OnCallShiftRate, entity.OnCallShiftRate);
            TORSATRA.SqlDriver.SDK.Sql.Write(row, ShiftPremiumPolicySchema.IsOnCallHourlyRate, entity.IsOnCallHourlyRate);
            TORSATRA.SqlDriver.SDK.Sql.Write(row, ShiftPremiumPolicySchema.OnCallHourlyRate, entity.OnCallHourlyRate);
            TORSATRA.SqlDriver.SDK.Sql.Write(row, ShiftPremiumPolicySchema.IsOnCallRateMulitiplier, entity.IsOnCallRateMulitiplier);
            TORSATRA.SqlDriver.SDK.Sql.Write(row, ShiftPremiumPolicySchema.OnCallRateMultiplier, entity.OnCallRateMultiplier);
            TORSATRA.SqlDriver.SDK.Sql.Write(row, ShiftPremiumPolicySchema.IncludeOnCallInOvertimeCalculation, entity.IncludeOnCallInOvertimeCalculation);
            batchDataTable.Rows.Add(row);
            // AcceptChanges makes the new row Unchanged, since SetAdded and SetModified only work
            // on Unchanged rows, and Delete on an Unchanged row marks it Deleted instead of
            // removing it from the table.
            row.AcceptChanges();
            // A deleted entity's row is marked Deleted and keeps its values as the Original
            // version, where the delete command's @id and BulkSave's error check read the ID.
            if (entity.MarkedForDeletion)
            {
                row.Delete();
            }
            else if (entity.ID == 0)
            {
                // A new entity gets an Added row, so the adapter runs the insert command for it.
                row.SetAdded();
            }
            else
            {
                // Any other entity is existing and not deleted, so its row is marked Modified and
                // the adapter runs the update command.
                row.SetModified();
            }
            return rowIndex;
        }
    }
}
