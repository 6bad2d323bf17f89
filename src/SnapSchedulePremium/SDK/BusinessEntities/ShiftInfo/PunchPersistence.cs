/*
 * Reads and writes Punch entities in the [Punch] table through one instance per thread. Reads
 * build a SELECT, either unfiltered, filtered by one ID, or filtered by an IN list of parent IDs,
 * and turn each row into a Punch whose Shift and Employee are created from the stored IDs. Saves
 * go through BulkSave: a batch of 50 or more new entities goes to SqlBulkCopy, and its IDs are
 * worked out from the table's maximum ID before and after the copy. Any other batch is staged in a
 * DataTable whose row states pick the adapter's insert, update or delete command. The cache and
 * activity-log flags both return false, so reads always query the table and nothing is logged.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;

using TORSATRA.SnapSchedulePremium.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.EmployeeInfo;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo
{
    /// <summary>
    /// Provides interaction with the underlying data source for Punch objects.
    /// </summary>
    internal class PunchPersistence : BaseEntityPersistence
    {
        #region Class Implementation

        /// <summary>
        /// Cache keyed by Punch ID and filled by GetDictionary. Because the instance is per thread,
        /// each thread would hold its own cache.
        /// </summary>
        private Dictionary<Int32, Punch> dictionary;

        /// <summary>
        /// With ThreadStatic, each thread sees its own value of this field, and it starts null on
        /// every thread.
        /// </summary>
        [ThreadStatic]
        private static PunchPersistence instance;

        public static PunchPersistence Instance
        {
            get
            {
                // only create a new instance if one doesn't already exist.
                if (instance == null)
                {
                    // Created lazily on the first access from the current thread. No other thread
                    // can see this field, so no locking is used.
                    instance = new PunchPersistence();
                }

                return instance;
            }
        }

        /// <summary>
        /// Clears the cached entity, forcing a refresh.
        /// NOTE: This should ONLY be called when a logout happens.
        /// NOTE: We do this because the PunchPersistence "instance"
        /// is marked as [ThreadStatic] to avoid cross-connection data
        /// conflicts.  When a logout happens it calls this method
        /// to clean up the "instance" object.
        /// </summary>
        public static void KillInstance()
        {
            // Clears only the calling thread's instance. Instances created on other threads stay
            // in place.
            if (instance != null)
            {
                instance = null;
            }
        }

        private Boolean UseDictionary
        {
            get
            {
                // Fixed at false, so Read and ReadAll take their non-cached branches and the save
                // paths skip resetting the cache refresh time.
                return false;
            }
        }

        private Dictionary<Int32, Punch> GetDictionary(ConnectionWrapper connection)
        {
            if (UseDictionary == false)
            {
                // Reaching this method while the flag is false is treated as a usage error and
                // reported through ArgumentValidation.Fail.
                ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
            }

            // Reloads when the base class reports that the table needs refreshing, judged on the
            // LastUpdated column, or when nothing has been loaded yet.
            if (CheckIfDictionaryNeedsRefreshing(TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.LastUpdated) || dictionary == null)
            {
                dictionary = ReadDictionary(connection);
            }

            return dictionary;
        }

        private Dictionary<Int32, Punch> ReadDictionary(ConnectionWrapper connection)
        {
            // ID 0 with an empty field name makes the full ReadDictionary add no WHERE clause, so
            // every Punch row is loaded.
            return ReadDictionary(connection, 0, String.Empty, String.Empty);
        }

        private Dictionary<Int32, Punch> ReadDictionary(ConnectionWrapper connection, Int32 id)
        {
            return ReadDictionary(connection, id, String.Empty, String.Empty);
        }

        private Dictionary<Int32, Punch> ReadDictionary(ConnectionWrapper connection, String parentIDFieldName, List<Int32> parentIDList)
        {
            // Joins the IDs with ", ". For example, [3, 7, 9] becomes "3, 7, 9" and is then used
            // inside IN (...).
            String finalList = String.Empty;
            foreach (Int32 id in parentIDList)
            {
                if (finalList.Length > 0)
                {
                    finalList += ", ";
                }

                finalList += Formatter.FormatInteger(id);
            }
            // Passes ID 0 so that the parent-field branch of the full overload builds the WHERE
            // clause.
            return ReadDictionary(connection, 0, parentIDFieldName, finalList);
        }

        private Dictionary<Int32, Punch> ReadDictionary(ConnectionWrapper connection, Int32 id, String parentIDFieldName, String parentIDListString)
        {
            String sql = String.Empty;
            sql += "SELECT * FROM [Punch] ";
            // A non-zero ID takes precedence: any parent filter is then ignored and only that one
            // row is selected.
            if (id != 0)
            {
                sql += "WHERE [Punch].ID = @id ";
            }
            else if (parentIDFieldName.Length > 0)
            {
                // The field name and the ID list go into the SQL text itself rather than into
                // parameters. For example, ShiftID with "3, 7" yields WHERE [Punch].ShiftID IN (3,
                // 7). The caller must supply a column of [Punch] and a comma-separated list of
                // integers.
                sql += String.Format("WHERE [Punch].{0} IN ({1}) ", parentIDFieldName, parentIDListString);
            }

            CommandWrapper cmd = Sql.CreateCommand(sql, connection);
            if (id != 0)
            {
                // Only the single-ID filter uses a parameter, and it is added only when that WHERE
                // clause was emitted.
                cmd.AddParameter("@id", SqlDbType.Int).Value = id;
            }

            // Only the first table of the returned DataSet is read into the dictionary.
            DataSet tables = Sql.ExecuteDataSet(cmd);

            Dictionary<Int32, Punch> entityDictionary = new Dictionary<Int32, Punch>();
            PopulateDictionary(entityDictionary, connection, Sql.GetTable(tables, 0));

            return entityDictionary;
        }

        internal void PopulateDictionary(Dictionary<Int32, Punch> dictionary, ConnectionWrapper connection, DataTable table)
        {
            if (table != null)
            {
                Punch entity;

                // Each row becomes a new Punch. Nothing is returned; results are added to the
                // dictionary the caller passes in.
                foreach (DataRow row in table.Rows)
                {
                    entity = new Punch();
                    entity.ID = Sql.ReadInt(row, TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.ID);
                    // Shift and Employee are constructed from the stored IDs only. No Shift or
                    // Employee rows are read here.
                    entity.Shift = new Shift(Sql.ReadInt(row, TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.ShiftID));
                    entity.Employee = new Employee(Sql.ReadInt(row, TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.EmployeeID));
                    entity.SnapshotAssignmentDate = Sql.ReadDateTime(row, TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.SnapshotAssignmentDate);
                    entity.SnapshotAssignmentStartTime = Sql.ReadTime(row, TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.SnapshotAssignmentStartTime);
                    entity.SnapshotAssignmentDuration = Sql.ReadInt(row, TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.SnapshotAssignmentDuration);
                    entity.DateCreated = Sql.ReadDateTime(row, TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.DateCreated);
                    entity.LastUpdated = Sql.ReadDateTime(row, TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.LastUpdated);
                    entity.DBRowVersion = Sql.ReadBinary(row, TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.DBRowVersion);
                    // Cleared after all the assignments, so the loaded entity starts out
                    // unmodified.
                    entity.IsDirty = false;

                    // If two rows share an ID, the first one is kept and later ones are dropped
                    // without error.
                    if (!dictionary.ContainsKey(entity.ID))
                    {
                        dictionary.Add(entity.ID, entity);
                    }
                }
            }
        }

        internal Punch Read(ConnectionWrapper connection, Int32 id)
        {
            Punch entity = new Punch();
            // An ID of 0 skips the query and returns a new blank Punch.
            if (id != 0)
            {
                if (UseDictionary)
                {
                    Dictionary<Int32, Punch> dictionary = GetDictionary(connection);
                    if (dictionary.ContainsKey(id))
                    {
                        // The cache hands out a clone so that a caller's edits never change the
                        // cached copy. The clone's dirty flag is reset.
                        entity = dictionary[id].Clone();
                        entity.IsDirty = false;
                    }
                }
                else
                {
                    // Queries only this ID. If no row matches, the method returns the blank Punch
                    // with ID 0, not null.
                    Dictionary<Int32, Punch> dictionary = ReadDictionary(connection, id);
                    if (dictionary.ContainsKey(id))
                    {
                        entity = dictionary[id];
                    }
                }
            }

            return entity;
        }

        internal List<Punch> ReadAll(ConnectionWrapper connection)
        {
            List<Punch> list = new List<Punch>();
            if (UseDictionary)
            {
                Dictionary<Int32, Punch> dictionary = GetDictionary(connection);
                foreach (Punch entity in dictionary.Values)
                {
                    // Each cached entity is cloned for the same reason as in Read, so the returned
                    // list never shares objects with the cache.
                    Punch newEntity = entity.Clone();
                    newEntity.IsDirty = false;
                    list.Add(newEntity);
                }
            }
            else
            {
                // An unfiltered read of the whole table. The list follows the order of the
                // dictionary's values.
                Dictionary<Int32, Punch> dictionary = ReadDictionary(connection);
                list.AddRange(dictionary.Values);
            }

            return list;
        }

        internal void Populate(Punch entity, ConnectionWrapper connection, DataRow row)
        {
            // Only row is checked for null; a null entity would fail at the first assignment.
            ArgumentValidation.CheckNull(row, "row");

            entity.ID = Sql.ReadInt(row, TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.ID);
            entity.Shift = new Shift(Sql.ReadInt(row, TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.ShiftID));
            entity.Employee = new Employee(Sql.ReadInt(row, TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.EmployeeID));
            entity.SnapshotAssignmentDate = Sql.ReadDateTime(row, TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.SnapshotAssignmentDate);
            entity.SnapshotAssignmentStartTime = Sql.ReadTime(row, TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.SnapshotAssignmentStartTime);
            entity.SnapshotAssignmentDuration = Sql.ReadInt(row, TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.SnapshotAssignmentDuration);
            entity.DateCreated = Sql.ReadDateTime(row, TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.LastUpdated);
            entity.DBRowVersion = Sql.ReadBinary(row, TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.DBRowVersion);
            entity.IsDirty = false;
        }

        /// <summary>
        /// Same as Populate except that Shift and Employee are left as they were on the entity.
        /// </summary>
        internal void PopulateNoChildren(Punch entity, DataRow row)
        {
            ArgumentValidation.CheckNull(row, "row");

            entity.ID = Sql.ReadInt(row, TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.ID);
            entity.SnapshotAssignmentDate = Sql.ReadDateTime(row, TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.SnapshotAssignmentDate);
            entity.SnapshotAssignmentStartTime = Sql.ReadTime(row, TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.SnapshotAssignmentStartTime);
            entity.SnapshotAssignmentDuration = Sql.ReadInt(row, TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.SnapshotAssignmentDuration);
            entity.DateCreated = Sql.ReadDateTime(row, TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.LastUpdated);
            entity.DBRowVersion = Sql.ReadBinary(row, TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.DBRowVersion);
            entity.IsDirty = false;
        }

        internal Boolean Save(ConnectionWrapper connection, Punch entity)
        {
            // A single save goes through the batch path as a one-item list, so it follows the same
            // rules as BulkSave.
            List<Punch> list = new List<Punch>();
            list.Add(entity);
            return BulkSave(connection, list);
        }

        internal Boolean BulkSave(ConnectionWrapper connection, List<Punch> entities)
        {
            Boolean success = true;

            if (success)
            {
                // Only a batch of 50 or more entities, all new and none marked for deletion, takes
                // the SqlBulkCopy route.
                if (IsBulkInsertable(entities))
                {
                    success &= BulkInsert(connection, entities);
                }
                else
                {
                    Dictionary<Int32, Punch> updateDictionary = new Dictionary<Int32, Punch>();
                    List<Int32> deletedIDList = new List<Int32>();

                    DataTable batchUpdate = CreateBatchDataTable();
                    foreach (Punch entity in entities)
                    {
                        // watch for the following scenarios
                        // ( new entity && !markedForDeletion ) == INSERT
                        // ( existing entity && markedForDeletion ) == DELETE
                        // ( existing entity && !markedForDeletion && isDirty ) == UPDATE
                        if ((entity.ID == 0 && !entity.MarkedForDeletion)
                            || ((entity.ID != 0 && entity.MarkedForDeletion))
                            || (entity.ID != 0 && !entity.MarkedForDeletion && entity.IsDirty))
                        {
                            // Once an ID is queued for deletion, later entries in the same batch
                            // with that ID are skipped. For example, entity 12 marked for deletion
                            // followed by a dirty entity 12 sends only the delete. If the update
                            // comes first, both are sent.
                            if (!deletedIDList.Contains(entity.ID))
                            {
                                Int32 rowIndex = AddBatchDataTableRow(batchUpdate, entity);
                                // The row index ties each adapter row back to its entity after
                                // execution.
                                updateDictionary.Add(rowIndex, entity);
                                if (entity.MarkedForDeletion)
                                {
                                    deletedIDList.Add(entity.ID);
                                }
                            }
                        }
                    }

                    // If nothing qualified, no database call is made and the method returns true.
                    if (updateDictionary.Count > 0)
                    {
                        AdapterWrapper adapter = Sql.CreateAdapter(batchUpdate);
                        // The adapter picks the insert, update or delete command for each row from
                        // the row state set in AddBatchDataTableRow.
                        adapter.SetInsertCommand(GenerateBatchInsertCommand(connection));
                        adapter.SetUpdateCommand(GenerateBatchUpdateCommand(connection));
                        adapter.SetDeleteCommand(GenerateBatchDeleteCommand(connection));
                        // If the adapter reports failure, the method returns false and leaves
                        // every entity's ID and dirty flag as they were.
                        success &= Sql.ExecuteAdapter(adapter);

                        if (success)
                        {
                            if (RecordActivity)
                            {
                                StartActivityLog();
                            }

                            foreach (DataRow row in batchUpdate.Rows)
                            {
                                // For rows without errors, the ID column is copied back to the
                                // entity and its dirty flag is cleared. An inserted row's ID holds
                                // the value read back through the output parameter, while an
                                // updated row's ID is unchanged.
                                if (row.HasErrors == false)
                                {
                                    Int32 rowIndex = Sql.ReadInt(row, BatchTableSchema.RowIndex);
                                    if (updateDictionary.ContainsKey(rowIndex))
                                    {
                                        if (RecordActivity)
                                        {
                                            AddActivityLogEntry(updateDictionary[rowIndex], "Punch", updateDictionary[rowIndex].ID, Sql.ReadInt(row, TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.ID));
                                        }

                                        updateDictionary[rowIndex].ID = Sql.ReadInt(row, TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.ID);
                                        updateDictionary[rowIndex].IsDirty = false;
                                    }
                                    else
                                    {
                                        // A row index with no matching entity means the table and
                                        // the dictionary are out of step, and this is reported
                                        // through ArgumentValidation.Fail.
                                        ArgumentValidation.Fail("The dictionary [updateDictionary] does not contain a key for rowIndex [{0}].", rowIndex);
                                    }
                                }
                                else
                                {
                                    if (row.RowState == DataRowState.Deleted)
                                    {
                                        // An errored row still in Deleted state is read through
                                        // its Original version, because a deleted row has no
                                        // current values. Its ID is then dropped so that no
                                        // deletion record is written for it.
                                        Int32 idToRemove = Sql.ReadInt(row, TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.ID, DataRowVersion.Original);
                                        if (deletedIDList.Contains(idToRemove))
                                        {
                                            deletedIDList.Remove(idToRemove);
                                        }
                                    }
                                }
                            }

                            // RecordActivity is always false, so no activity entries are added or
                            // saved here.
                            if (RecordActivity)
                            {
                                foreach (Punch entity in entities)
                                {
                                    if (entity.MarkedForDeletion)
                                    {
                                        AddActivityLogEntry(entity, "Punch", entity.ID, entity.ID);
                                    }
                                }
                                success &= SaveActivityLog(connection);
                            }

                            // Writes deletion records only for the IDs still in the list, that is,
                            // queued deletes whose rows did not come back with errors.
                            success &= CreateDeletedDatabaseUpdatedLogRecords(connection, "Punch", deletedIDList);

                            // Skipped because UseDictionary is false. Otherwise it would reset the
                            // cache refresh time so the next read reloads.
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

        private Boolean BulkInsert(ConnectionWrapper connection, List<Punch> entities)
        {
            Boolean success = true;

            // The current maximum ID is captured before the copy. The check after the copy and the
            // ID assignment below both depend on it.
            Int32 previousMaxID = GetMaxID(connection, "Punch");

            if (success)
            {
                DataTable batchInsert = CreateBatchDataTable();
                foreach (Punch entity in entities)
                {
                    AddBatchDataTableRow(batchInsert, entity);
                }

                // RowIndex exists only for the adapter path, so it is removed and only Punch
                // columns remain in the source table.
                batchInsert.Columns.Remove("RowIndex");

                // Runs inside the transaction returned by TransactionWrapper. With default options
                // the server assigns identity values rather than keeping the zero IDs from the
                // source rows.
                using (SqlBulkCopy sqlBulk = new SqlBulkCopy(connection.Connection, SqlBulkCopyOptions.Default, TransactionWrapper.GetTransaction()))
                {
                    // Allows the copy up to 180 seconds before it times out.
                    sqlBulk.BulkCopyTimeout = 180;
                    sqlBulk.DestinationTableName = "Punch";
                    sqlBulk.ColumnMappings.Add(TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.ID.Name, TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.ID.Name);
                    sqlBulk.ColumnMappings.Add(TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.ShiftID.Name, TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.ShiftID.Name);
                    sqlBulk.ColumnMappings.Add(TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.EmployeeID.Name, TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.EmployeeID.Name);
                    sqlBulk.ColumnMappings.Add(TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.SnapshotAssignmentDate.Name, TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.SnapshotAssignmentDate.Name);
                    sqlBulk.ColumnMappings.Add(TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.SnapshotAssignmentStartTime.Name, TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.SnapshotAssignmentStartTime.Name);
                    // Only ID and the five data columns are mapped. DateCreated and LastUpdated
                    // are not written by this copy.
                    sqlBulk.ColumnMappings.Add(TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.SnapshotAssignmentDuration.Name, TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.SnapshotAssignmentDuration.Name);

                    sqlBulk.WriteToServer(batchInsert);
                    sqlBulk.Close();
                }

                Int32 actualMaxID = GetMaxID(connection, "Punch");
                // The copy counts as successful only if the maximum grew by exactly the number of
                // entities. For example, a maximum of 100 before and 60 entities must give 160.
                success = actualMaxID == (previousMaxID + entities.Count);
            }

            if (success)
            {
                if (RecordActivity)
                {
                    StartActivityLog();
                }

                for (Int32 index = 0; index < entities.Count; index++)
                {
                    // Assumes the new rows took consecutive IDs in list order. With a previous
                    // maximum of 100, index 0 gets 101 and index 59 gets 160.
                    Int32 id = previousMaxID + index + 1;
                    if (RecordActivity)
                    {
                        AddActivityLogEntry(entities[index], "Punch", entities[index].ID, id);
                    }

                    entities[index].ID = id;
                    entities[index].IsDirty = false;
                }

                if (RecordActivity)
                {
                    success &= SaveActivityLog(connection);
                }
            }

            // Skipped because UseDictionary is false.
            if (UseDictionary)
            {
                ResetDictionaryLastRefreshed();
            }

            return success;
        }

        private Boolean IsBulkInsertable(List<Punch> entities)
        {
            // Batches under 50 always go through the adapter path. For example, 49 new entities
            // are inserted one command per row.
            if (entities.Count < 50)
            {
                return false;
            }

            foreach (Punch entity in entities)
            {
                // A single existing or deleted entity sends the whole batch down the adapter path.
                if (entity.ID != 0 || entity.MarkedForDeletion)
                {
                    return false;
                }
            }

            return true;
        }

        #region Activity Logging

        // NOTE: Activity Logging was not selected for this entity or it's parent so no
        // sp_LogActivity statements will be generated for this class.  If activity
        // logging is required for any child entities, activity logging will be added
        // as necessary.

        private Boolean RecordActivity
        {
            get
            {
                // Fixed at false, so every activity-log branch in the save methods is skipped.
                return false;
            }
        }

        #endregion

        #region Generate Batch Commands

        private CommandWrapper GenerateBatchUpdateCommand(ConnectionWrapper connection)
        {
            String sql = "UPDATE ";
            sql += "[Punch] ";
            sql += "SET ";
            sql += "   ShiftID = @shiftID, ";
            sql += "   EmployeeID = @employeeID, ";
            sql += "   SnapshotAssignmentDate = @snapshotAssignmentDate, ";
            sql += "   SnapshotAssignmentStartTime = @snapshotAssignmentStartTime, ";
            sql += "   SnapshotAssignmentDuration = @snapshotAssignmentDuration, ";
            // The server sets LastUpdated on each update. DateCreated is not touched.
            sql += "   LastUpdated = getdate() ";
            sql += "WHERE ID = @id";

            CommandWrapper cmd = Sql.CreateCommand(sql, connection);
            Sql.SetParameterSourceColumn(cmd, "@shiftID", TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.ShiftID);
            Sql.SetParameterSourceColumn(cmd, "@employeeID", TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.EmployeeID);
            Sql.SetParameterSourceColumn(cmd, "@snapshotAssignmentDate", TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.SnapshotAssignmentDate);
            Sql.SetParameterSourceColumn(cmd, "@snapshotAssignmentStartTime", TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.SnapshotAssignmentStartTime);
            Sql.SetParameterSourceColumn(cmd, "@snapshotAssignmentDuration", TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.SnapshotAssignmentDuration);
            Sql.SetParameterSourceColumn(cmd, "@id", TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.ID);
            // Nothing is read back into the row after an update.
            cmd.Command.UpdatedRowSource = UpdateRowSource.None;
            return cmd;
        }

        private CommandWrapper GenerateBatchInsertCommand(ConnectionWrapper connection)
        {
            String sql = "INSERT INTO ";
            sql += "[Punch] (";
            sql += "   ShiftID, ";
            sql += "   EmployeeID, ";
            sql += "   SnapshotAssignmentDate, ";
            sql += "   SnapshotAssignmentStartTime, ";
            sql += "   SnapshotAssignmentDuration, ";
            sql += "   LastUpdated, ";
            sql += "   DateCreated) ";
            sql += "VALUES\t";
            sql += "( ";
            sql += "   @shiftID, ";
            sql += "   @employeeID, ";
            sql += "   @snapshotAssignmentDate, ";
            sql += "   @snapshotAssignmentStartTime, ";
            sql += "   @snapshotAssignmentDuration, ";
            sql += "   getdate(), ";
            sql += "   getdate()) ";
            // SCOPE_IDENTITY returns the identity value generated by this insert's scope and
            // places it in the output parameter @id.
            sql += "SET @id = SCOPE_IDENTITY() ";

            CommandWrapper cmd = Sql.CreateCommand(sql, connection);
            Sql.SetParameterSourceColumn(cmd, "@shiftID", TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.ShiftID);
            Sql.SetParameterSourceColumn(cmd, "@employeeID", TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.EmployeeID);
            Sql.SetParameterSourceColumn(cmd, "@snapshotAssignmentDate", TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.SnapshotAssignmentDate);
            Sql.SetParameterSourceColumn(cmd, "@snapshotAssignmentStartTime", TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.SnapshotAssignmentStartTime);
            Sql.SetParameterSourceColumn(cmd, "@snapshotAssignmentDuration", TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.SnapshotAssignmentDuration);
            Sql.SetParameterSourceColumn(cmd, "@id", TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.ID, ParameterDirection.Output);
            // OutputParameters makes the adapter copy @id into the row's ID column, which BulkSave
            // then reads back into the entity.
            cmd.Command.UpdatedRowSource = UpdateRowSource.OutputParameters;
            return cmd;
        }

        private CommandWrapper GenerateBatchDeleteCommand(ConnectionWrapper connection)
        {
            // Rows are deleted by ID only.
            String sql = "DELETE FROM [Punch] WHERE ID = @id ";

            CommandWrapper cmd = Sql.CreateCommand(sql, connection);
            Sql.SetParameterSourceColumn(cmd, "@id", TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.ID);
            cmd.Command.UpdatedRowSource = UpdateRowSource.None;
            return cmd;
        }

        private DataTable CreateBatchDataTable()
        {
            // The column set must match the parameter source columns used by the three batch
            // commands and the bulk-copy mappings.
            DataTable batchDataTable = new DataTable();
            Sql.AddColumn(batchDataTable, BaseEntityPersistence.BatchTableSchema.RowIndex);
            Sql.AddColumn(batchDataTable, TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.ID);
            Sql.AddColumn(batchDataTable, TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.ShiftID);
            Sql.AddColumn(batchDataTable, TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.EmployeeID);
            Sql.AddColumn(batchDataTable, TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.SnapshotAssignmentDate);
            Sql.AddColumn(batchDataTable, TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.SnapshotAssignmentStartTime);
            Sql.AddColumn(batchDataTable, TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.SnapshotAssignmentDuration);
            return batchDataTable;
        }

        private Int32 AddBatchDataTableRow(DataTable batchDataTable, Punch entity)
        {
            // The index is the row count before adding, so the rows of one table are numbered 0,
            // 1, 2 and so on, matching their positions.
            Int32 index = batchDataTable.Rows.Count;
            DataRow row = batchDataTable.NewRow();
            Sql.Write(row, BaseEntityPersistence.BatchTableSchema.RowIndex, index);
            Sql.Write(row, TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.ID, entity.ID);
            // entity.Shift and entity.Employee must be non-null, because their IDs are read here.
            Sql.Write(row, TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.ShiftID, entity.Shift.ID);
            Sql.Write(row, TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.EmployeeID, entity.Employee.ID);
            Sql.Write(row, TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.SnapshotAssignmentDate, entity.SnapshotAssignmentDate);
            Sql.Write(row, TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.SnapshotAssignmentStartTime, entity.SnapshotAssignmentStartTime);
            Sql.Write(row, TORSATRA.SnapSchedulePremium.SDK.Schema.Punch.SnapshotAssignmentDuration, entity.SnapshotAssignmentDuration);
            batchDataTable.Rows.Add(row);
            // AcceptChanges moves the row to Unchanged. SetAdded and SetModified only work on an
            // Unchanged row, and Delete then marks the row Deleted instead of removing it.
            row.AcceptChanges();

            // Deletion takes precedence over the ID check. BulkSave never passes a new entity that
            // is marked for deletion.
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
            return index;
        }

        #endregion


        #endregion
    }
}
