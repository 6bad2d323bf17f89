/*
 * Loads, caches and saves EmployeeTask rows, with one persistence object per thread. Reads go
 * through a per-instance dictionary keyed by row ID, which GetDictionary reloads in full when the
 * base class reports it stale, and callers receive clones so the cached entities are not edited in
 * place. Saves go through BulkSave. A batch of 50 or more new entities is sent with SqlBulkCopy.
 * Every other batch goes through a DataAdapter, where each row's state picks the INSERT, UPDATE or
 * DELETE command. Entities that were written get their database IDs and are marked clean, and
 * ResetDictionaryLastRefreshed is then called.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;

using TORSATRA.SqlDriver.SDK;
using TORSATRA.Framework.SDK;
using SchemaSDK = TORSATRA.SnapSchedulePremium.SDK.Schema;
using BusinessEntitiesSDK = TORSATRA.SnapSchedulePremium.SDK.BusinessEntities;


namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.EmployeeInfo
{
#region EmployeeTaskPersistence

	internal class EmployeeTaskPersistence : BusinessEntitiesSDK.Base.BaseEntityPersistence
	{
        #region Singleton

    	/// <summary>
    	/// ThreadStatic gives each thread its own instance, and with it its own cached dictionary.
    	/// The null initializer runs only for the first thread, but the field defaults to null on
    	/// every other thread as well, so the lazy check in Instance works on all of them.
    	/// </summary>
    	[ThreadStatic]
        private static EmployeeTaskPersistence instance = null;
        public static EmployeeTaskPersistence Instance {
            get {
                if (instance == null)
                {
                    instance = new EmployeeTaskPersistence();
                }
                return instance;
            }
        }
        /// <summary>
        /// Clears only the calling thread's instance, dropping its cache; the next Instance access
        /// on that thread builds a fresh object that reloads from the database.
        /// </summary>
        public static void KillInstance()
        {
            if (instance != null)
            {
                instance = null;
            }
        }

        #endregion

        #region Dictionary

        /// <summary>
        /// Returns true, which sends Read and both ReadAll overloads to the cached-dictionary
        /// branches and makes the save paths call ResetDictionaryLastRefreshed.
        /// </summary>
        private bool UseDictionary {
            get
            {
                return true;
            }
        }

        // Dictionary
        private Dictionary<int, EmployeeTask> dictionary = null;
        private Dictionary<int, EmployeeTask> GetDictionary(ConnectionWrapper connection)
        {
            if (!this.UseDictionary)
            {
                ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
            }

            // The dictionary is reloaded in full when the base class's staleness check on the
            // LastUpdated column says so, or on first use on this thread; otherwise the same
            // cached object is returned.
            if (this.CheckIfDictionaryNeedsRefreshing(SchemaSDK.EmployeeTask.LastUpdated) || this.dictionary == null)
			{
                this.dictionary = this.ReadDictionary(connection);
			}
			return this.dictionary;
		}
        private Dictionary<int, EmployeeTask> ReadDictionary(ConnectionWrapper connection)
        {
            return this.ReadDictionary(connection, 0, string.Empty, string.Empty);
        }
        private Dictionary<int, EmployeeTask> ReadDictionary(ConnectionWrapper connection, int id)
        {
            return this.ReadDictionary(connection, id, string.Empty, string.Empty);
        }
        /// <summary>
        /// Joins the IDs into comma-separated text, e.g. [3, 7, 9] becomes "3, 7, 9", which the
        /// main overload places inside an IN clause. Callers pass a non-empty list; ReadAll guards
        /// this with its Count check.
        /// </summary>
        private Dictionary<int, EmployeeTask> ReadDictionary(ConnectionWrapper connection, string parentIDFieldName, List<int> parentIDList)
        {
            string parentIDListString = string.Empty;
            foreach (int id in parentIDList)
            {
                if (parentIDListString.Length > 0)
                {
                    parentIDListString += ", ";
                }
                parentIDListString += Formatter.FormatInteger(id);
            }
            return this.ReadDictionary(connection, 0, parentIDFieldName, parentIDListString);
        }
        private Dictionary<int, EmployeeTask> ReadDictionary(ConnectionWrapper connection, int id, string parentIDFieldName, string parentIDListString)
        {

            // build sql query
            string sqlQuery = string.Empty;
            sqlQuery += "SELECT * FROM [EmployeeTask] ";
            if (id != 0)
            {
                sqlQuery += "WHERE [EmployeeTask].ID = @id ";
            }
            else if (parentIDFieldName.Length > 0)
            {
                // The field name and the ID list are written into the SQL text itself rather than
                // passed as parameters, so the field name must be an EmployeeTask column; e.g.
                // EmployeeID with "3, 7, 9" gives WHERE [EmployeeTask].EmployeeID IN (3, 7, 9).
                sqlQuery += "WHERE [EmployeeTask].{0} IN ({1}) ";
                sqlQuery = string.Format(sqlQuery, parentIDFieldName, parentIDListString);
            }

            // create command
            CommandWrapper cmd = Sql.CreateCommand(sqlQuery, connection);

            // set parameters
            if (id != 0)
            {
                cmd.AddParameter("@id", SqlDbType.Int).Value = id;
            }

            // execute
            DataSet dataSet = Sql.ExecuteDataSet(cmd);

            // define ret
            Dictionary<int, EmployeeTask> dicTemp = new Dictionary<int, EmployeeTask>();

            // populate table
            this.PopulateDictionary(dicTemp, connection, Sql.GetTable(dataSet, 0));

            // return dictionary
            return dicTemp;

        }
        /// <summary>
        /// A null table leaves the dictionary untouched. When two rows share an ID, only the first
        /// is kept, because later ones fail the ContainsKey check instead of throwing on Add.
        /// </summary>
        internal void PopulateDictionary(Dictionary<int, EmployeeTask> dictionary, ConnectionWrapper connection, DataTable table)
        {
            if (table != null)
            {
                // populate
                foreach (DataRow row in table.Rows)
                {
                    // define
                    EmployeeTask entity = new EmployeeTask();

                    // populate
                    entity.ID = Sql.ReadInt(row, SchemaSDK.EmployeeTask.ID);
                    entity.EmployeeID = Sql.ReadInt(row, SchemaSDK.EmployeeTask.EmployeeID);
                    // The Task is built from its ID alone; no other Task fields are loaded here.
                    entity.Task = new BusinessEntitiesSDK.ShiftInfo.Task(Sql.ReadInt(row, SchemaSDK.EmployeeTask.TaskID));
                    entity.DateCreated = Sql.ReadDateTime(row, SchemaSDK.EmployeeTask.DateCreated);
                    entity.LastUpdated = Sql.ReadDateTime(row, SchemaSDK.EmployeeTask.LastUpdated);
                    entity.DBRowVersion = Sql.ReadBinary(row, SchemaSDK.EmployeeTask.DBRowVersion);
                    entity.IsDirty = false;

                    // add to dictionary
                    if (!dictionary.ContainsKey(entity.ID))
                    {
                        dictionary.Add(entity.ID, entity);
                    }

                }
            }
        }

        #endregion

        #region Read

        /// <summary>
        /// Returns a new, empty EmployeeTask rather than null when id is 0 or no row has that ID,
        /// so callers must check the returned ID. Cached entries are handed out as clones, so the
        /// caller's edits never reach the cache.
        /// </summary>
        internal EmployeeTask Read(ConnectionWrapper connection, int id)
        {
            // return value
            EmployeeTask entity = new EmployeeTask();

            // get entity from dictionary
            if (id != 0)
            {
                if (this.UseDictionary)
                {
                    Dictionary<int, EmployeeTask> dictionary = this.GetDictionary(connection);
                    if (dictionary.ContainsKey(id))
                    {
                        entity = dictionary[id].Clone();
                        entity.IsDirty = false;
                    }
                }
                else
                {
                    // read one entity
                    Dictionary<int, EmployeeTask> dic = this.ReadDictionary(connection, id);
                    if (dic.ContainsKey(id))
                    {
                        entity = dic[id];
                    }

                }
            }

            return entity;
        }

        #endregion

        #region ReadAll

        /// <summary>
        /// Returns a clone of every cached entity, each marked clean, in the dictionary's
        /// enumeration order.
        /// </summary>
        internal List<EmployeeTask> ReadAll(ConnectionWrapper connection)
        {
            // return value
            List<EmployeeTask> entities = new List<EmployeeTask>();

            // populate lists
            if (this.UseDictionary)
            {
                Dictionary<int, EmployeeTask> dictionary = this.GetDictionary(connection);
                foreach (EmployeeTask entityFromDictionary in dictionary.Values)
                {
                    EmployeeTask entity = entityFromDictionary.Clone();
					entity.IsDirty = false;
                    entities.Add(entity);
                }
            }
            else
            {
                Dictionary<int, EmployeeTask> dic = this.ReadDictionary(connection);
                entities.AddRange(dic.Values);
            }

            return entities;
		}
        /// <summary>
        /// Keeps only the cached tasks whose EmployeeID belongs to one of the parents. An empty
        /// parents list returns an empty list without touching the connection or the cache.
        /// Matching uses List.Contains, so the cost grows with the number of tasks times the number
        /// of parents.
        /// </summary>
        internal List<EmployeeTask> ReadAll(ConnectionWrapper connection, List<Employee> parents)
		{

            // return value
			List<EmployeeTask> entities = new List<EmployeeTask>();


            if (parents.Count > 0)
            {
                // make parent ID list
                List<int> parentIDList = new List<int>();
                foreach (Employee parent in parents)
                {
                    parentIDList.Add(parent.ID);
                }

                // populate
                if (this.UseDictionary)
                {
                    Dictionary<int, EmployeeTask> dictionary = this.GetDictionary(connection);
                    foreach (EmployeeTask entityFromDictionary in dictionary.Values)
                    {
                        // Returned entities are clones, so they can be edited and saved without
                        // altering the cached originals.
                        if (parentIDList.Contains(entityFromDictionary.EmployeeID))
                        {
                            EmployeeTask entity = entityFromDictionary.Clone();
                            entity.IsDirty = false;
                            entities.Add(entity);
                        }
                    }
                }
                else
                {
                    Dictionary<int, EmployeeTask> dic = this.ReadDictionary(connection, "EmployeeID", parentIDList);
                    entities.AddRange(dic.Values);
                }
            }
            return entities;
        }

        #endregion

        #region Populate

        /// <summary>
        /// Fills an existing entity from one row in the same way PopulateDictionary does; the
        /// connection argument is not used. A null row fails through ArgumentValidation.
        /// </summary>
        internal void Populate(EmployeeTask entity, ConnectionWrapper connection, DataRow row)
        {
            ArgumentValidation.CheckNull(row, "row");

            // populate
            entity.ID = Sql.ReadInt(row, SchemaSDK.EmployeeTask.ID);
            entity.EmployeeID = Sql.ReadInt(row, SchemaSDK.EmployeeTask.EmployeeID);
            entity.Task = new BusinessEntitiesSDK.ShiftInfo.Task(Sql.ReadInt(row, SchemaSDK.EmployeeTask.TaskID));
            entity.DateCreated = Sql.ReadDateTime(row, SchemaSDK.EmployeeTask.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, SchemaSDK.EmployeeTask.LastUpdated);
            entity.DBRowVersion = Sql.ReadBinary(row, SchemaSDK.EmployeeTask.DBRowVersion);
            entity.IsDirty = false;
        }
        /// <summary>
        /// Same as Populate, except that entity.Task is left as it was instead of being replaced
        /// with an ID-only Task.
        /// </summary>
        internal void PopulateNoChildren(EmployeeTask entity, DataRow row)
        {
            ArgumentValidation.CheckNull(row, "row");

            // populate
            entity.ID = Sql.ReadInt(row, SchemaSDK.EmployeeTask.ID);
            entity.EmployeeID = Sql.ReadInt(row, SchemaSDK.EmployeeTask.EmployeeID);
            entity.DateCreated = Sql.ReadDateTime(row, SchemaSDK.EmployeeTask.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, SchemaSDK.EmployeeTask.LastUpdated);
            entity.DBRowVersion = Sql.ReadBinary(row, SchemaSDK.EmployeeTask.DBRowVersion);
            entity.IsDirty = false;
        }

        #endregion

        #region Save

        /// <summary>
        /// A one-entity list is always below the 50-entity bulk threshold, so this always takes the
        /// DataAdapter path of BulkSave.
        /// </summary>
        internal bool Save(ConnectionWrapper connection, EmployeeTask entity)
        {

            // the bulk insert method
            List<EmployeeTask> entities = new List<EmployeeTask>();
            entities.Add(entity);

            return this.BulkSave(connection, entities);

        }

        /// <summary>
        /// Returns false if the bulk insert fails its ID check, if the adapter reports failure, or
        /// if a later logging step fails. An empty list, or one with nothing to write, returns true
        /// without touching the database.
        /// </summary>
        internal bool BulkSave(ConnectionWrapper connection, List<EmployeeTask> entities)
        {

            // valiation
            bool success = true;

            // save
            if (success)
            {

                // fork
                if (this.IsBulkInsertable(entities))
                {

                    // bulk insert
                    success &= this.BulkInsert(connection, entities);

                }
                else
                {

                    // define
                    Dictionary<int, EmployeeTask> updateDictionary = new Dictionary<int, EmployeeTask>();
                    // Holds the IDs of existing rows already queued for deletion in this call, so
                    // that a later entry with the same ID is skipped. The guard depends on order:
                    // an update listed before the delete for the same ID is still queued.
                    List<int> alreadyDeletedIDs = new List<int>();

                    // create batch
                    DataTable batchDataTable = this.CreateBatchDataTable();

                    // populate
                    foreach (EmployeeTask entity in entities)
                    {
                        // Only three cases are written: new and not deleted (insert), existing and
                        // marked for deletion (delete), and existing, not deleted and dirty
                        // (update). A new entity marked for deletion and a clean existing entity
                        // are both skipped.
                        if ((entity.ID == 0 && entity.MarkedForDeletion == false) || (entity.ID != 0 && entity.MarkedForDeletion == true) || (entity.ID != 0 && entity.MarkedForDeletion == false && entity.IsDirty == true))
                        {

                            // we have to deal with the situation where an 
                            // entity might be in the list twice with a delete
                            // and add / update
                            if (!alreadyDeletedIDs.Contains(entity.ID))
                            {
                                // The row index is the key that links each DataTable row back to
                                // its entity after the adapter runs; IDs cannot serve as that key,
                                // because every new row has ID 0.
                                int rowIndex = this.AddBatchDataTableRow(batchDataTable, entity);
                                updateDictionary.Add(rowIndex, entity);
                                if (entity.MarkedForDeletion)
                                {
                                    alreadyDeletedIDs.Add(entity.ID);
                                }
                            }
                        }
                    }

                    // When no entity qualified, no adapter is built and success stays true.
                    // Otherwise the adapter uses the row state set in AddBatchDataTableRow to
                    // choose the insert, update or delete command for each row.
                    if (updateDictionary.Count > 0)
                    {

                        // create adapter
                        AdapterWrapper adapter = Sql.CreateAdapter(batchDataTable);

                        // insert command
                        adapter.SetInsertCommand(this.GenerateBatchInsertCommand(connection));

                        // update command
                        adapter.SetUpdateCommand(this.GenerateBatchUpdateCommand(connection));

                        // delete command
                        adapter.SetDeleteCommand(this.GenerateBatchDeleteCommand(connection));

                        // update
                        success &= Sql.ExecuteAdapter(adapter);

                        if (success)
                        {

                            // start log
                            if (this.RecordActivity)
                            {
                                this.StartActivityLog();
                            }

                            // update the date on those entities which were successfully saved
                            foreach (DataRow row in batchDataTable.Rows)
                            {
                                // For a row that wrote without error, the ID column holds the
                                // server's ID (for inserts, the insert command's output parameter
                                // fills it). That ID is copied onto the entity, which is then
                                // marked clean. A row index missing from updateDictionary fails
                                // through ArgumentValidation.
                                if (!row.HasErrors)
                                {
                                    int rowIndex = Sql.ReadInt(row, BatchTableSchema.RowIndex);
                                    if (updateDictionary.ContainsKey(rowIndex))
                                    {
                                        if (this.RecordActivity)
                                        {
                                            this.AddActivityLogEntry(updateDictionary[rowIndex], "EmployeeTask", updateDictionary[rowIndex].ID, Sql.ReadInt(row, SchemaSDK.EmployeeTask.ID));
                                        }
                                        updateDictionary[rowIndex].ID = Sql.ReadInt(row, SchemaSDK.EmployeeTask.ID);
                                        updateDictionary[rowIndex].IsDirty = false;
                                    }
                                    else
                                    {
                                        ArgumentValidation.Fail("The dictionary [updateDictionary] does not contain a key for rowIndex [{0}].", rowIndex);
                                    }
                                }
                                else
                                {

                                    // if row is deleted we may need to delete from the already deleted IDs list
                                    if (row.RowState == DataRowState.Deleted)
                                    {
                                        // A deleted row's current values cannot be read, so its ID
                                        // is taken from the Original version. Removing it from
                                        // alreadyDeletedIDs keeps failed deletes out of the
                                        // deleted-record log written below.
                                        int id = Sql.ReadInt(row, SchemaSDK.EmployeeTask.ID, DataRowVersion.Original);
                                        if (alreadyDeletedIDs.Contains(id))
                                        {
                                            alreadyDeletedIDs.Remove(id);
                                        }
                                    }

                                }
                            }

                            // add activity log
                            if (this.RecordActivity)
                            {
                                foreach (EmployeeTask entity in entities)
                                {
                                    if (entity.MarkedForDeletion)
                                    {
                                        this.AddActivityLogEntry(entity, "EmployeeTask", entity.ID, entity.ID);
                                    }
                                }
                                success &= this.SaveActivityLog(connection);
                            }

                            // database update log
                            success &= this.CreateDeletedDatabaseUpdatedLogRecords(connection, "EmployeeTask", alreadyDeletedIDs);

                            // update dictionary last refreshed
                            if (this.UseDictionary)
                            {
                                // Reached only when the adapter reported success; after a failed
                                // adapter run, the dictionary's refresh time is not reset.
                                this.ResetDictionaryLastRefreshed();
                            }

                        }

                    }

                }
            }

            return success;
        }

        /// <summary>
        /// Inserts every entity with a single SqlBulkCopy, then infers their IDs. If the table's
        /// max ID was 120 and 60 entities are sent, success requires the max to become 180, and the
        /// entities then receive IDs 121 to 180 in list order. This relies on the server giving the
        /// new rows consecutive identity values in the order they were sent.
        /// </summary>
        private bool BulkInsert(ConnectionWrapper connection, List<EmployeeTask> entities)
        {

            // save
            bool success = true;

            // get current max ID
            int maxID = this.GetMaxID(connection, "EmployeeTask");

            // bulk save
            if (success)
            {

                // bulk insert
                DataTable batchDataTable = this.CreateBatchDataTable();
                // The RowIndex column is removed after this loop because SqlBulkCopy maps only ID,
                // EmployeeID and TaskID to the table.
                foreach (EmployeeTask entity in entities)
                {
                    this.AddBatchDataTableRow(batchDataTable, entity);
                }

                // remove bulk ID
                batchDataTable.Columns.Remove("RowIndex");

                // perform bulk copy
                using (SqlBulkCopy bulkCopy = new SqlBulkCopy(connection.Connection, SqlBulkCopyOptions.Default, TransactionWrapper.GetTransaction()))
                {

                    // set properties
                    bulkCopy.BulkCopyTimeout = 180;
                    bulkCopy.DestinationTableName = "EmployeeTask";
                    // With SqlBulkCopyOptions.Default the source ID values, all 0 here, are not
                    // kept, and the server assigns identity values instead.
                    bulkCopy.ColumnMappings.Add(SchemaSDK.EmployeeTask.ID.Name, SchemaSDK.EmployeeTask.ID.Name);
                    bulkCopy.ColumnMappings.Add(SchemaSDK.EmployeeTask.EmployeeID.Name, SchemaSDK.EmployeeTask.EmployeeID.Name);
                    bulkCopy.ColumnMappings.Add(SchemaSDK.EmployeeTask.TaskID.Name, SchemaSDK.EmployeeTask.TaskID.Name);

                    // write to server
                    bulkCopy.WriteToServer(batchDataTable);

                    // close
                    bulkCopy.Close();

                }

                // success check
                int newMaxID = this.GetMaxID(connection, "EmployeeTask");
                // Any other value, e.g. 181 when another row was added in the meantime, sets
                // success to false and leaves every entity with ID 0 and its dirty flag unchanged.
                success = (newMaxID == maxID + entities.Count);

            }


            // set entity IDs
            if (success)
            {

                // start log
                if (this.RecordActivity)
                {
                    this.StartActivityLog();
                }

                // add activity log
                int idFromClient = 0;
                for (int i = 0; i < entities.Count; i++)
                {
                    idFromClient = maxID + i + 1;
                    if (this.RecordActivity)
                    {
                        this.AddActivityLogEntry(entities[i], "EmployeeTask", entities[i].ID, idFromClient);
                    }
                    // The activity log entry is made before this assignment, so it records both
                    // the entity's old ID 0 and its new ID.
                    entities[i].ID = idFromClient;
                    entities[i].IsDirty = false;
                }

                // activity log
                if (this.RecordActivity)
                {
                    success &= this.SaveActivityLog(connection);
                }

            }

            // update local dictionary
            if (this.UseDictionary)
            {
                // Runs whether or not the ID check passed.
                this.ResetDictionaryLastRefreshed();
            }
            return success;
        }

        /// <summary>
        /// Bulk copy is chosen only for 50 or more entities that are all new (ID 0) with none
        /// marked for deletion. Forty-nine new entities, or 60 with one existing ID, go through the
        /// adapter instead, and an empty list returns false.
        /// </summary>
        private bool IsBulkInsertable(List<EmployeeTask> entities)
        {

            // do not bulk insert if the batch size is too small
            if (entities.Count < 50)
            {
                return false;
            }

            // determine if all entities are marked for ADD
            foreach (EmployeeTask entity in entities)
            {
                if (entity.ID != 0 || entity.MarkedForDeletion == true)
                {
                    return false;
                }
            }

            // passed all tests
            return true;
        }

		#endregion

        #region BatchSave

        private bool RecordActivity
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Matches rows by ID and stamps LastUpdated with the server clock; UpdatedRowSource.None
        /// means nothing is copied back into the DataTable row.
        /// </summary>
        private CommandWrapper GenerateBatchUpdateCommand(ConnectionWrapper connection)
        {

            // command text
            string sqlQuery = "UPDATE [EmployeeTask] " +
										"SET " +
									    "   EmployeeID = @employeeID, " +
									    "   TaskID = @taskID, " +
										"   LastUpdated = getdate() " +
										"WHERE ID = @id";

            // command
            CommandWrapper cmd = Sql.CreateCommand(sqlQuery, connection);

            // parameters
            Sql.SetParameterSourceColumn(cmd, "@employeeID", SchemaSDK.EmployeeTask.EmployeeID);
            Sql.SetParameterSourceColumn(cmd, "@taskID", SchemaSDK.EmployeeTask.TaskID);
            Sql.SetParameterSourceColumn(cmd, "@id", SchemaSDK.EmployeeTask.ID);

            // set row source
            cmd.Command.UpdatedRowSource = UpdateRowSource.None;

            // return command
            return cmd;
        }

        private CommandWrapper GenerateBatchInsertCommand(ConnectionWrapper connection)
        {

            // command text
            string sqlQuery = "INSERT INTO [EmployeeTask] " +
									    "(" +
									    "   EmployeeID, " +
									    "   TaskID, " +
										"   LastUpdated, " +
										"   DateCreated" +
									    ") " +
									    "VALUES" +
									    "(" +
									    "   @employeeID, " +
									    "   @taskID, " +
										"   getdate(), " +
										"   getdate()" +
									    ") " +
										"SET @id = SCOPE_IDENTITY() ";

            // command
            CommandWrapper cmd = Sql.CreateCommand(sqlQuery, connection);

            // parameters
            Sql.SetParameterSourceColumn(cmd, "@employeeID", SchemaSDK.EmployeeTask.EmployeeID);
            Sql.SetParameterSourceColumn(cmd, "@taskID", SchemaSDK.EmployeeTask.TaskID);
            Sql.SetParameterSourceColumn(cmd, "@id", SchemaSDK.EmployeeTask.ID, ParameterDirection.Output);

            // set row source
            cmd.Command.UpdatedRowSource = UpdateRowSource.OutputParameters;

            // return command
            return cmd;
        }

        /// <summary>
        /// Deletes by ID; the adapter runs this command only for rows in the Deleted state.
        /// </summary>
        private CommandWrapper GenerateBatchDeleteCommand(ConnectionWrapper connection)
        {

            // command text
            string sqlQuery = "DELETE FROM [EmployeeTask] " +
										"WHERE ID = @id ";

            // command
            CommandWrapper cmd = Sql.CreateCommand(sqlQuery, connection);

            // parameters
            Sql.SetParameterSourceColumn(cmd, "@id", SchemaSDK.EmployeeTask.ID);

            // set row source
            cmd.Command.UpdatedRowSource = UpdateRowSource.None;

            // return command
            return cmd;
        }

		/// <summary>
		/// RowIndex comes first as the key back to each entity. Only ID, EmployeeID and TaskID
		/// travel with it, so DateCreated, LastUpdated and DBRowVersion are not carried in the
		/// batch.
		/// </summary>
		private DataTable CreateBatchDataTable()
		{
            DataTable batchDataTable = new DataTable();
            Sql.AddColumn(batchDataTable, BatchTableSchema.RowIndex);
            Sql.AddColumn(batchDataTable, SchemaSDK.EmployeeTask.ID);
            Sql.AddColumn(batchDataTable, SchemaSDK.EmployeeTask.EmployeeID);
            Sql.AddColumn(batchDataTable, SchemaSDK.EmployeeTask.TaskID);
			return batchDataTable;
		}

		/// <summary>
		/// Returns the index the new row will have, taken from Rows.Count before the add, e.g. 0
		/// for the first row and 2 for the third.
		/// </summary>
		private int AddBatchDataTableRow(DataTable batchDataTable, EmployeeTask entity)
		{

			// rowIndex
			int rowIndex = batchDataTable.Rows.Count;

            // add row
			DataRow row = batchDataTable.NewRow();
            Sql.Write(row, BatchTableSchema.RowIndex, rowIndex);
            Sql.Write(row, SchemaSDK.EmployeeTask.ID, entity.ID);
            Sql.Write(row, SchemaSDK.EmployeeTask.EmployeeID, entity.EmployeeID);
            // entity.Task must be set, because its ID is read here.
            Sql.Write(row, SchemaSDK.EmployeeTask.TaskID, entity.Task.ID);
	        batchDataTable.Rows.Add(row);
            // AcceptChanges makes the newly added row Unchanged, which the state changes below
            // require. SetAdded and SetModified throw on any other state, and Delete on an Added
            // row would remove it outright instead of leaving a Deleted row for the adapter.
            row.AcceptChanges();

			// set row state
			if (entity.MarkedForDeletion)
			{
				// Deletion is checked first, so an entity marked for deletion becomes a Deleted
				// row whatever its ID.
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

			// return rowIndex
			return rowIndex;
		}

		#endregion

	}

#endregion

}
