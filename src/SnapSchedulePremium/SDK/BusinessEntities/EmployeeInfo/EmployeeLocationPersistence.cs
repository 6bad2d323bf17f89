/*
 * Reads and writes EmployeeLocation rows, which link an employee to a location and flag one as
 * home. Reads go through a per-thread dictionary cache keyed by row ID, refilled from the table
 * when the base class reports a newer LastUpdated or when nothing has been loaded yet. Callers get
 * Clone results rather than the cached objects. Saves go through BulkSave. Large all-new batches
 * are written with SqlBulkCopy. Other batches become a DataTable whose row states drive a data
 * adapter's insert, update and delete commands, after which new IDs are copied back onto the
 * entities and the cache is reset.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;

using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;

using TORSATRA.SnapSchedulePremium.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.BusinessInfo;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.EmployeeInfo
{
    internal class EmployeeLocationPersistence : BaseEntityPersistence
    {
        #region Singleton Pattern

        public EmployeeLocationPersistence() { }

        /// <summary>
        /// ThreadStatic gives each thread its own instance, and with it its own cached dictionary,
        /// so the cache is not shared across threads.
        /// </summary>
        [ThreadStatic] private static EmployeeLocationPersistence instance;

        /// <summary>
        /// Creates the calling thread's instance lazily on first access.
        /// </summary>
        public static EmployeeLocationPersistence Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new EmployeeLocationPersistence();
                }
                return instance;
            }
        }

        /// <summary>
        /// Clears only the calling thread's instance; the next Instance call on that thread builds
        /// a fresh one with an empty cache.
        /// </summary>
        public static void KillInstance()
        {
            if (instance != null)
            {
                instance = null;
            }
        }

        #endregion

        /// <summary>
        /// Cache of every EmployeeLocation row keyed by ID; null until GetDictionary first loads
        /// it.
        /// </summary>
        private Dictionary<int, EmployeeLocation> dictionary;

        private bool UseDictionary { get { return true; } }
        private Dictionary<int, EmployeeLocation> GetDictionary(ConnectionWrapper connection)
        {
            if (!UseDictionary) { ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called."); }

            // The cache is reloaded in full, never merged, when the base class reports that it is
            // stale for the LastUpdated column or when it has never been filled.
            if (CheckIfDictionaryNeedsRefreshing(Schema.EmployeeLocation.LastUpdated) || dictionary == null)
            {
                dictionary = ReadDictionary(connection);
            }
            return dictionary;
        }

        private Dictionary<int, EmployeeLocation> ReadDictionary(ConnectionWrapper connection)
        {
            return ReadDictionary(connection, 0, string.Empty, string.Empty);
        }

        private Dictionary<int, EmployeeLocation> ReadDictionary(ConnectionWrapper connection, int id)
        {
            return ReadDictionary(connection, id, string.Empty, string.Empty);
        }

        /// <summary>
        /// Joins the parent IDs into a comma-separated list for an IN clause, for example [3, 7, 9]
        /// gives "3, 7, 9". The ReadAll overload that takes parents only calls this with a
        /// non-empty list.
        /// </summary>
        private Dictionary<int, EmployeeLocation> ReadDictionary(ConnectionWrapper connection, string parentIDFieldName, List<int> parentIDList)
        {
            string parentIDListString = string.Empty;
            foreach (int parentID in parentIDList)
            {
                if (parentIDListString.Length > 0) { parentIDListString += ", "; }
                parentIDListString += Formatter.FormatInteger(parentID);
            }
            return ReadDictionary(connection, 0, parentIDFieldName, parentIDListString);
        }

        private Dictionary<int, EmployeeLocation> ReadDictionary(ConnectionWrapper connection, int id, string parentIDFieldName, string parentIDListString)
        {
            string query = string.Empty;
            query += "SELECT * FROM [EmployeeLocation] ";
            if (id != 0)
            {
                query += "WHERE [EmployeeLocation].ID = @id ";
            }
            else if (parentIDFieldName.Length > 0)
            {
                query += string.Format("WHERE [EmployeeLocation].{0} IN ({1}) ", parentIDFieldName, parentIDListString);
            }
            CommandWrapper cmd = Sql.CreateCommand(query, connection);
            if (id != 0)
            {
                cmd.AddParameter("@id", SqlDbType.Int).Value = id;
            }
            DataSet data = Sql.ExecuteDataSet(cmd);

            // This local dictionary is returned to the caller and is separate from the cache
            // field.
            Dictionary<int, EmployeeLocation> dictionary = new Dictionary<int, EmployeeLocation>();

            PopulateDictionary(dictionary, connection, Sql.GetTable(data, 0));

            return dictionary;
        }

        /// <summary>
        /// Builds one entity per row with IsDirty cleared. Location is created from its ID alone. A
        /// null table leaves the dictionary unchanged.
        /// </summary>
        internal void PopulateDictionary(Dictionary<int, EmployeeLocation> dictionary, ConnectionWrapper connection, DataTable table)
        {
            if (table != null)
            {
                EmployeeLocation entity;
                foreach (DataRow row in table.Rows)
                {
                    entity = new EmployeeLocation();
                    entity.ID = Sql.ReadInt(row, Schema.EmployeeLocation.ID);
                    entity.EmployeeID = Sql.ReadInt(row, Schema.EmployeeLocation.EmployeeID);
                    entity.Location = new Location(Sql.ReadInt(row, Schema.EmployeeLocation.LocationID));
                    entity.IsHome = Sql.ReadBoolean(row, Schema.EmployeeLocation.IsHome);
                    entity.DateCreated = Sql.ReadDateTime(row, Schema.EmployeeLocation.DateCreated);
                    entity.LastUpdated = Sql.ReadDateTime(row, Schema.EmployeeLocation.LastUpdated);
                    entity.DBRowVersion = Sql.ReadBinary(row, Schema.EmployeeLocation.DBRowVersion);
                    entity.IsDirty = false;
                    // If two rows share an ID, the first one read is kept and later ones are
                    // ignored.
                    if (!dictionary.ContainsKey(entity.ID))
                    {
                        dictionary.Add(entity.ID, entity);
                    }
                }
            }
        }

        /// <summary>
        /// Never returns null. For id 0, or an ID absent from the data, the caller receives a new,
        /// empty EmployeeLocation.
        /// </summary>
        internal EmployeeLocation Read(ConnectionWrapper connection, int id)
        {
            EmployeeLocation entity = new EmployeeLocation();

            if (id != 0)
            {
                if (UseDictionary)
                {
                    Dictionary<int, EmployeeLocation> dictionary = GetDictionary(connection);
                    if (dictionary.ContainsKey(id))
                    {
                        // Returns the Clone result of the cached entry rather than the entry
                        // itself, with IsDirty cleared on what is returned.
                        entity = dictionary[id].Clone();
                        entity.IsDirty = false;
                    }
                }
                else
                {
                    // When UseDictionary is false, only the requested row is queried, and the
                    // entity built from it is returned without cloning.
                    Dictionary<int, EmployeeLocation> dictionary = ReadDictionary(connection, id);
                    if (dictionary.ContainsKey(id))
                    {
                        entity = dictionary[id];
                    }
                }
            }

            return entity;
        }

        /// <summary>
        /// Returns a clone of every cached entity, in the dictionary's enumeration order.
        /// </summary>
        internal List<EmployeeLocation> ReadAll(ConnectionWrapper connection)
        {
            List<EmployeeLocation> entities = new List<EmployeeLocation>();
            if (UseDictionary)
            {
                Dictionary<int, EmployeeLocation> dictionary = GetDictionary(connection);
                EmployeeLocation entity;
                foreach (EmployeeLocation item in dictionary.Values)
                {
                    entity = item.Clone();
                    entity.IsDirty = false;
                    entities.Add(entity);
                }
            }
            else
            {
                Dictionary<int, EmployeeLocation> dictionary = ReadDictionary(connection);
                entities.AddRange(dictionary.Values);
            }

            return entities;
        }

        /// <summary>
        /// Filters to locations whose EmployeeID matches one of the given employees. An empty
        /// parents list returns an empty list without touching the cache or the database.
        /// </summary>
        internal List<EmployeeLocation> ReadAll(ConnectionWrapper connection, List<Employee> parents)
        {
            List<EmployeeLocation> entities = new List<EmployeeLocation>();

            if (parents.Count > 0)
            {
                List<int> ids = new List<int>();
                foreach (Employee parent in parents)
                {
                    ids.Add(parent.ID);
                }

                if (UseDictionary)
                {
                    Dictionary<int, EmployeeLocation> dictionary = GetDictionary(connection);
                    EmployeeLocation entity;
                    foreach (EmployeeLocation item in dictionary.Values)
                    {
                        // Each cached item is checked by a linear search of the ID list, so the
                        // cost grows with cache size times the number of parents.
                        if (ids.Contains(item.EmployeeID))
                        {
                            entity = item.Clone();
                            entity.IsDirty = false;
                            entities.Add(entity);
                        }
                    }
                }
                else
                {
                    Dictionary<int, EmployeeLocation> dictionary = ReadDictionary(connection, "EmployeeID", ids);
                    entities.AddRange(dictionary.Values);
                }
            }

            return entities;
        }

        /// <summary>
        /// Fills an existing entity from one row, the same field mapping used by
        /// PopulateDictionary. A null row fails in CheckNull before any field is written.
        /// </summary>
        internal void Populate(EmployeeLocation entity, ConnectionWrapper connection, DataRow row)
        {
            ArgumentValidation.CheckNull(row, "row");

            entity.ID = Sql.ReadInt(row, Schema.EmployeeLocation.ID);
            entity.EmployeeID = Sql.ReadInt(row, Schema.EmployeeLocation.EmployeeID);
            entity.Location = new Location(Sql.ReadInt(row, Schema.EmployeeLocation.LocationID));
            entity.IsHome = Sql.ReadBoolean(row, Schema.EmployeeLocation.IsHome);
            entity.DateCreated = Sql.ReadDateTime(row, Schema.EmployeeLocation.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, Schema.EmployeeLocation.LastUpdated);
            entity.DBRowVersion = Sql.ReadBinary(row, Schema.EmployeeLocation.DBRowVersion);
            entity.IsDirty = false;
        }

        /// <summary>
        /// Same as Populate except that Location is left as it was, so only the row's own columns
        /// are read.
        /// </summary>
        internal void PopulateNoChildren(EmployeeLocation entity, DataRow row)
        {
            ArgumentValidation.CheckNull(row, "row");

            entity.ID = Sql.ReadInt(row, Schema.EmployeeLocation.ID);
            entity.EmployeeID = Sql.ReadInt(row, Schema.EmployeeLocation.EmployeeID);

            entity.IsHome = Sql.ReadBoolean(row, Schema.EmployeeLocation.IsHome);
            entity.DateCreated = Sql.ReadDateTime(row, Schema.EmployeeLocation.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, Schema.EmployeeLocation.LastUpdated);
            entity.DBRowVersion = Sql.ReadBinary(row, Schema.EmployeeLocation.DBRowVersion);
            entity.IsDirty = false;
        }

        #region Save

        /// <summary>
        /// A single save is a one-item BulkSave, so it always takes the adapter path, since
        /// IsBulkInsertable needs at least 50 entities.
        /// </summary>
        internal bool Save(ConnectionWrapper connection, EmployeeLocation entity)
        {
            List<EmployeeLocation> entities = new List<EmployeeLocation>();
            entities.Add(entity);
            return BulkSave(connection, entities);
        }

        internal bool BulkSave(ConnectionWrapper connection, List<EmployeeLocation> entities)
        {
            bool success = true;

            if (success)
            {
                // All-new batches of 50 or more go through SqlBulkCopy. Anything smaller, or any
                // batch holding an existing or deleted entity, goes row by row through the
                // adapter.
                if (IsBulkInsertable(entities))
                {
                    success &= BulkInsert(connection, entities);
                }
                else
                {
                    Dictionary<int, EmployeeLocation> updateDictionary = new Dictionary<int, EmployeeLocation>();
                    List<int> idsMarkedForDeletion = new List<int>();

                    DataTable table = CreateBatchDataTable();
                    foreach (EmployeeLocation entity in entities)
                    {
                        // Entities are queued only as an insert (ID 0, not deleted), a delete (ID
                        // set, deleted) or an update (ID set, not deleted, dirty). New entities
                        // marked for deletion and clean existing ones are skipped.
                        if (entity.ID == 0 && !entity.MarkedForDeletion ||
                            entity.ID != 0 && entity.MarkedForDeletion ||
                            entity.ID != 0 && !entity.MarkedForDeletion && entity.IsDirty)
                        {
                            // Once an ID is queued for deletion, any later entity in the list with
                            // that same ID is skipped. New entities have ID 0, which never enters
                            // this list.
                            if (!idsMarkedForDeletion.Contains(entity.ID))
                            {
                                // The row index returned here is the key that links each adapter
                                // row back to its entity after execution.
                                int rowIndex = AddBatchDataTableRow(table, entity);
                                updateDictionary.Add(rowIndex, entity);
                                if (entity.MarkedForDeletion)
                                {
                                    idsMarkedForDeletion.Add(entity.ID);
                                }
                            }
                        }
                    }

                    // With nothing queued, no command runs and the cache is left untouched.
                    if (updateDictionary.Count > 0)
                    {
                        AdapterWrapper adapter = Sql.CreateAdapter(table);
                        // The adapter picks the insert, update or delete command for each row from
                        // its Added, Modified or Deleted state set in AddBatchDataTableRow.
                        adapter.SetInsertCommand(GenerateBatchInsertCommand(connection));
                        adapter.SetUpdateCommand(GenerateBatchUpdateCommand(connection));
                        adapter.SetDeleteCommand(GenerateBatchDeleteCommand(connection));

                        success &= Sql.ExecuteAdapter(adapter);

                        if (success)
                        {
                            if (RecordActivity) { StartActivityLog(); }
                            foreach (DataRow row in table.Rows)
                            {
                                if (!row.HasErrors)
                                {
                                    // RowIndex ties the row back to the entity it came from; a
                                    // missing key is reported through ArgumentValidation.Fail.
                                    int rowIndex = Sql.ReadInt(row, BatchTableSchema.RowIndex);
                                    if (updateDictionary.ContainsKey(rowIndex))
                                    {
                                        if (RecordActivity) { AddActivityLogEntry(updateDictionary[rowIndex], "EmployeeLocation", updateDictionary[rowIndex].ID, Sql.ReadInt(row, Schema.EmployeeLocation.ID)); }
                                        // For inserted rows, the ID column holds the identity
                                        // written back by the insert command's output parameter.
                                        // For updates it is the unchanged existing ID.
                                        updateDictionary[rowIndex].ID = Sql.ReadInt(row, Schema.EmployeeLocation.ID);
                                        updateDictionary[rowIndex].IsDirty = false;
                                    }
                                    else
                                    {
                                        ArgumentValidation.Fail("The dictionary [updateDictionary] does not contain a key for rowIndex [{0}].", rowIndex);
                                    }
                                }
                                else if (row.RowState == DataRowState.Deleted)
                                {
                                    // A deleted row's current values cannot be read, so the ID
                                    // comes from the Original version. Dropping it from the list
                                    // keeps a delete that came back with errors out of the
                                    // deletion records.
                                    int entityID = Sql.ReadInt(row, Schema.EmployeeLocation.ID, DataRowVersion.Original);
                                    if (idsMarkedForDeletion.Contains(entityID))
                                    {
                                        idsMarkedForDeletion.Remove(entityID);
                                    }
                                }
                            }

                            // Deleted entities are logged after the loop, with their ID as both
                            // the old and the new value.
                            if (RecordActivity)
                            {
                                foreach (EmployeeLocation entity in entities)
                                {
                                    if (entity.MarkedForDeletion)
                                    {
                                        AddActivityLogEntry(entity, "EmployeeLocation", entity.ID, entity.ID);
                                    }
                                }
                                success &= SaveActivityLog(connection);
                            }

                            // Gets the IDs that were queued for deletion minus any dropped in the
                            // loop above.
                            success &= CreateDeletedDatabaseUpdatedLogRecords(connection, "EmployeeLocation", idsMarkedForDeletion);

                            // Reached only when the adapter reported success. A failed batch
                            // leaves the cache state as it was.
                            if (UseDictionary) { ResetDictionaryLastRefreshed(); }
                        }
                    }

                }
            }
            return success;
        }

        /// <summary>
        /// Success rests on ID arithmetic. The highest ID is read before and after the copy. For
        /// example, with maxID 100 and 60 entities, the new maximum must be 160, and the entities
        /// then get IDs 101 to 160 in list order.
        /// </summary>
        private bool BulkInsert(ConnectionWrapper connection, List<EmployeeLocation> entities)
        {
            bool success = true;

            int maxID = GetMaxID(connection, "EmployeeLocation");

            if (success)
            {
                DataTable table = CreateBatchDataTable();
                foreach (EmployeeLocation entity in entities)
                {
                    AddBatchDataTableRow(table, entity);
                }

                // The destination table has no RowIndex column, and the mappings below copy only
                // ID, EmployeeID, LocationID and IsHome.
                table.Columns.Remove("RowIndex");

                // The copy runs on the wrapper's connection and the transaction returned by
                // TransactionWrapper. Without SqlBulkCopyOptions.KeepIdentity, SQL Server assigns
                // the identity values instead of taking the ID column.
                using (SqlBulkCopy bulkCopy = new SqlBulkCopy(connection.Connection, SqlBulkCopyOptions.Default, TransactionWrapper.GetTransaction()))
                {
                    // Allows up to 180 seconds for the copy before it times out.
                    bulkCopy.BulkCopyTimeout = 180;
                    bulkCopy.DestinationTableName = "EmployeeLocation";
                    bulkCopy.ColumnMappings.Add(Schema.EmployeeLocation.ID.Name, Schema.EmployeeLocation.ID.Name);
                    bulkCopy.ColumnMappings.Add(Schema.EmployeeLocation.EmployeeID.Name, Schema.EmployeeLocation.EmployeeID.Name);
                    bulkCopy.ColumnMappings.Add(Schema.EmployeeLocation.LocationID.Name, Schema.EmployeeLocation.LocationID.Name);
                    bulkCopy.ColumnMappings.Add(Schema.EmployeeLocation.IsHome.Name, Schema.EmployeeLocation.IsHome.Name);
                    bulkCopy.WriteToServer(table);
                    bulkCopy.Close();
                }

                // If the new maximum differs from maxID plus the count, success is false and the
                // entities keep ID 0 and their dirty flag.
                int max = GetMaxID(connection, "EmployeeLocation");
                success = max == maxID + entities.Count;
            }

            if (success)
            {
                if (RecordActivity) { StartActivityLog(); }
                for (int i = 0; i < entities.Count; i++)
                {
                    int id = maxID + i + 1;
                    if (RecordActivity) { AddActivityLogEntry(entities[i], "EmployeeLocation", entities[i].ID, id); }
                    entities[i].ID = id;
                    entities[i].IsDirty = false;
                }
                if (RecordActivity) { success &= SaveActivityLog(connection); }
            }

            // Unlike BulkSave, the cache is reset here even when the copy or the ID check failed.
            if (UseDictionary) { ResetDictionaryLastRefreshed(); }
            return success;
        }

        /// <summary>
        /// Needs at least 50 entities, all new and none marked for deletion. For example, 49 new
        /// entities, or 80 with one existing ID, return false.
        /// </summary>
        private bool IsBulkInsertable(List<EmployeeLocation> entities)
        {
            if (entities.Count < 50) { return false; }
            foreach (EmployeeLocation entity in entities)
            {
                if (entity.ID != 0 || entity.MarkedForDeletion) { return false; }
            }
            return true;
        }

        private bool RecordActivity { get { return false; } }

        #region Batch Boilerplate Code

        /// <summary>
        /// Update keyed by ID that also stamps LastUpdated with the server time.
        /// UpdateRowSource.None means nothing is copied back into the row.
        /// </summary>
        private CommandWrapper GenerateBatchUpdateCommand(ConnectionWrapper connection)
        {
            #region SQL
            string query = @"
UPDATE [EmployeeLocation]
SET
    EmployeeID = @employeeID,
    LocationID = @locationID,
    IsHome = @isHome,
    LastUpdated = getdate()
WHERE ID = @id
";
            #endregion
            CommandWrapper cmd = Sql.CreateCommand(query, connection);

            #region Parameters
            Sql.SetParameterSourceColumn(cmd, "@employeeID", Schema.EmployeeLocation.EmployeeID);
            Sql.SetParameterSourceColumn(cmd, "@locationID", Schema.EmployeeLocation.LocationID);
            Sql.SetParameterSourceColumn(cmd, "@isHome", Schema.EmployeeLocation.IsHome);
            Sql.SetParameterSourceColumn(cmd, "@id", Schema.EmployeeLocation.ID);
            #endregion
            cmd.Command.UpdatedRowSource = UpdateRowSource.None;
            return cmd;
        }

        private CommandWrapper GenerateBatchInsertCommand(ConnectionWrapper connection)
        {
            #region SQL
            string query = @"
INSERT INTO [EmployeeLocation] (
    EmployeeID,
    LocationID,
    IsHome,
    LastUpdated,
    DateCreated) VALUES
	(
    @employeeID,
    @locationID,
    @isHome,
    getdate(),
    getdate()) 
SET @id = SCOPE_IDENTITY() 
";
            #endregion
            CommandWrapper cmd = Sql.CreateCommand(query, connection);

            #region Parameters
            Sql.SetParameterSourceColumn(cmd, "@employeeID", Schema.EmployeeLocation.EmployeeID);
            Sql.SetParameterSourceColumn(cmd, "@locationID", Schema.EmployeeLocation.LocationID);
            Sql.SetParameterSourceColumn(cmd, "@isHome", Schema.EmployeeLocation.IsHome);
            // @id is an output parameter bound to the ID column, so the adapter writes the new
            // identity into the batch row.
            Sql.SetParameterSourceColumn(cmd, "@id", Schema.EmployeeLocation.ID, ParameterDirection.Output);
            #endregion
            // OutputParameters makes the adapter copy @id into the row after each insert; BulkSave
            // then reads it from there.
            cmd.Command.UpdatedRowSource = UpdateRowSource.OutputParameters;
            return cmd;
        }

        /// <summary>
        /// Delete keyed by the row's ID, which the adapter takes from the deleted row's original
        /// values.
        /// </summary>
        private CommandWrapper GenerateBatchDeleteCommand(ConnectionWrapper connection)
        {
            #region SQL
            string query = @"
DELETE FROM [EmployeeLocation] WHERE ID = @id ";
            #endregion
            CommandWrapper cmd = Sql.CreateCommand(query, connection);

            #region Parameters
            Sql.SetParameterSourceColumn(cmd, "@id", Schema.EmployeeLocation.ID);
            #endregion
            cmd.Command.UpdatedRowSource = UpdateRowSource.None;
            return cmd;
        }

        /// <summary>
        /// Column layout shared by both save paths. RowIndex exists only to match rows to entities,
        /// and BulkInsert removes it before copying.
        /// </summary>
        private DataTable CreateBatchDataTable()
        {
            DataTable dataTable = new DataTable();

            Sql.AddColumn(dataTable, BatchTableSchema.RowIndex);

            Sql.AddColumn(dataTable, Schema.EmployeeLocation.ID);
            Sql.AddColumn(dataTable, Schema.EmployeeLocation.EmployeeID);
            Sql.AddColumn(dataTable, Schema.EmployeeLocation.LocationID);
            Sql.AddColumn(dataTable, Schema.EmployeeLocation.IsHome);

            return dataTable;
        }

        /// <summary>
        /// Adds one row and returns its position. For example, a table already holding 2 rows
        /// returns 2.
        /// </summary>
        private int AddBatchDataTableRow(DataTable batchDataTable, EmployeeLocation entity)
        {
            int rowIndex = batchDataTable.Rows.Count;

            DataRow dataRow = batchDataTable.NewRow();
            Sql.Write(dataRow, BatchTableSchema.RowIndex, rowIndex);

            Sql.Write(dataRow, Schema.EmployeeLocation.ID, entity.ID);
            Sql.Write(dataRow, Schema.EmployeeLocation.EmployeeID, entity.EmployeeID);
            Sql.Write(dataRow, Schema.EmployeeLocation.LocationID, entity.Location.ID);
            Sql.Write(dataRow, Schema.EmployeeLocation.IsHome, entity.IsHome);
            batchDataTable.Rows.Add(dataRow);

            // AcceptChanges moves the row from Added to Unchanged. Delete then marks it Deleted
            // instead of removing it, and SetAdded and SetModified work only on Unchanged rows.
            dataRow.AcceptChanges();

            // Deletion is checked first, so an entity marked for deletion becomes a delete row
            // whatever its ID.
            if (entity.MarkedForDeletion) 
            { 
                dataRow.Delete(); 
            }
            else if (entity.ID == 0)
            {	
                // Rows with ID 0 become inserts. All other rows become updates, whether or not the
                // entity is dirty; BulkSave's filter decides which ones get here.
                dataRow.SetAdded();
            }
            else
            {
                dataRow.SetModified();
            }

            return rowIndex;
        }

        #endregion

        #endregion
    }
}
