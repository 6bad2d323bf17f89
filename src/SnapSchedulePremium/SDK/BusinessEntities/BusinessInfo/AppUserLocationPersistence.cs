/*
 * Loads and saves AppUserLocation rows, each linking an app user ID to a location ID. Reads go
 * through a per-thread singleton that keeps the whole table in a dictionary keyed by ID. That
 * dictionary is reloaded when the base class's CheckIfDictionaryNeedsRefreshing says so or when
 * nothing is cached yet, and callers get clones of its entries. Saves take one of two routes: a
 * batch of 50 or more brand-new entities goes through SqlBulkCopy, and everything else is staged
 * as rows in a DataTable whose row states drive an adapter's insert, update and delete commands.
 * After a successful save, new IDs are copied back onto the entities, their dirty flags are
 * cleared and the cache's refresh marker is reset.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using TORSATRA.SqlDriver.SDK;
using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedulePremium.SDK.Schema;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.BusinessInfo
{
    internal class AppUserLocationPersistence : BaseEntityPersistence
    {
        #region Instance

        /// <summary>
        /// ThreadStatic gives every thread its own instance, so each thread also holds its own
        /// cached dictionary and reads the table on its own; Instance creates it lazily on first
        /// access in each thread.
        /// </summary>
        [ThreadStatic]
        private static AppUserLocationPersistence instance;
        public static AppUserLocationPersistence Instance
        {
            get
            {
                if (AppUserLocationPersistence.instance == null)
                    AppUserLocationPersistence.instance = new AppUserLocationPersistence();
                return AppUserLocationPersistence.instance;
            }
        }
        /// <summary>
        /// Drops only the calling thread's instance and with it that thread's cached dictionary;
        /// the next Instance call builds a fresh one that reads the table again on first use.
        /// </summary>
        public static void KillInstance()
        {
            if (AppUserLocationPersistence.instance != null)
                AppUserLocationPersistence.instance = null;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Cache of the whole AppUserLocation table keyed by ID, null until the first GetDictionary
        /// call on this instance; on the cached path the read methods hand out clones of these
        /// entries, never the entries themselves.
        /// </summary>
        private Dictionary<int, AppUserLocation> dictionary;

        /// <summary>
        /// Returns true, so Read and both ReadAll overloads take the cached path and GetDictionary
        /// never reaches its Fail guard.
        /// </summary>
        private bool UseDictionary
        {
            get
            {
                return true;
            }
        }

        private Dictionary<int, AppUserLocation> GetDictionary(ConnectionWrapper connection)
        {
            if (!this.UseDictionary)
                ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");

            // Re-reads the full table when the base class check against the LastUpdated column
            // asks for it, or when nothing has been cached yet; otherwise the existing dictionary
            // is reused as is.
            if (this.CheckIfDictionaryNeedsRefreshing(Schema.AppUserLocation.LastUpdated) || this.dictionary == null)
                this.dictionary = this.ReadDictionary(connection);
            return this.dictionary;
        }

        /// <summary>
        /// Passing id 0 and an empty field name makes the four-argument overload build a SELECT
        /// with no WHERE clause, so every row is read.
        /// </summary>
        private Dictionary<int, AppUserLocation> ReadDictionary(ConnectionWrapper connection)
        {
            return this.ReadDictionary(connection, 0, String.Empty, String.Empty);
        }

        private Dictionary<int, AppUserLocation> ReadDictionary(ConnectionWrapper connection, int id)
        {
            return this.ReadDictionary(connection, id, String.Empty, String.Empty);
        }

        /// <summary>
        /// Joins the IDs into text for an IN clause: the loop emits the first ID, then ", " before
        /// each later one, with no trailing separator. ReadAll with parents only calls this with at
        /// least one ID.
        /// </summary>
        private Dictionary<int, AppUserLocation> ReadDictionary(ConnectionWrapper connection, string parentIDFieldName, List<int> parentIDList)
        {
            // build a comma delimited list of the numbers.
            string parentIDListString = String.Empty;
            foreach (int numb in parentIDList)
            {
                if (parentIDListString.Length > 0)
                    parentIDListString += ", ";
                parentIDListString += Formatter.FormatInteger(numb);
            }

            return this.ReadDictionary(connection, 0, parentIDFieldName, parentIDListString);
        }

        /// <summary>
        /// Chooses the filter by precedence: a non-zero id wins and is bound as a parameter;
        /// otherwise a non-empty parentIDFieldName adds an IN clause over the given text; with
        /// neither, all rows are read. Only the first table of the result is turned into entities.
        /// </summary>
        private Dictionary<int, AppUserLocation> ReadDictionary(ConnectionWrapper connection, int id, string parentIDFieldName, string parentIDListString)
        {
            string sqlText = String.Empty;
            sqlText += "SELECT * FROM [AppUserLocation] ";
            if (id != 0)
                sqlText += "WHERE [AppUserLocation].ID = @id ";
            else if (parentIDFieldName.Length > 0)
                sqlText += "WHERE [AppUserLocation]." + parentIDFieldName + " IN (" + parentIDListString + ") ";

            CommandWrapper command = Sql.CreateCommand(sqlText, connection);

            if (id != 0)
                command.AddParameter("@id", SqlDbType.Int).Value = id;

            DataSet ds = Sql.ExecuteDataSet(command);

            Dictionary<int, AppUserLocation> dictionary = new Dictionary<int, AppUserLocation>();
            PopulateDictionary(dictionary, connection, Sql.GetTable(ds, 0));

            return dictionary;
        }

        /// <summary>
        /// Builds one entity per row and keeps the first entity seen for each ID, so a repeated ID
        /// does not throw on Add. A null table leaves the dictionary as it was.
        /// </summary>
        internal void PopulateDictionary(Dictionary<int, AppUserLocation> dictionary, ConnectionWrapper connection, DataTable table)
        {
            if (table != null)
            {
                foreach (DataRow row in table.Rows)
                {
                    AppUserLocation entity = new AppUserLocation();

                    entity.ID = Sql.ReadInt(row, Schema.AppUserLocation.ID);
                    entity.AppUserID = Sql.ReadInt(row, Schema.AppUserLocation.AppUserID);
					// Only the location's ID is read; the Location is constructed from that value
					// alone.
					entity.Location = new Location(Sql.ReadInt(row, Schema.AppUserLocation.LocationID));
                    entity.DateCreated = Sql.ReadDateTime(row, Schema.AppUserLocation.DateCreated);
                    entity.LastUpdated = Sql.ReadDateTime(row, Schema.AppUserLocation.LastUpdated);
                    entity.DBRowVersion = Sql.ReadBinary(row, Schema.AppUserLocation.DBRowVersion);
                    // Set after all property assignments so the freshly loaded entity reads as
                    // unchanged.
                    entity.IsDirty = false;

                    if (!dictionary.ContainsKey(entity.ID))
                        dictionary.Add(entity.ID, entity);
                }
            }
        }

        /// <summary>
        /// Returns a new empty AppUserLocation when id is 0 or no row has that ID, so the result is
        /// never null. On the cached path the result is a clone of the cached entry, so the shared
        /// instance in the dictionary is not handed out.
        /// </summary>
        internal AppUserLocation Read(ConnectionWrapper connection, int id)
        {
            AppUserLocation entity = new AppUserLocation();

            if (id != 0)
            {
				if (this.UseDictionary)
				{
					Dictionary<int, AppUserLocation> dictionary = GetDictionary(connection);
					if (dictionary.ContainsKey(id))
                    {
						entity = dictionary[id].Clone();
                        entity.IsDirty = false;
                    }
				}
				else
				{
					Dictionary<int, AppUserLocation> dictionary = ReadDictionary(connection, id);
					if (dictionary.ContainsKey(id))
						entity = dictionary[id];
				}
			}
			
            return entity;
        }

        /// <summary>
        /// On the cached path every cached entity is cloned and marked clean; the list follows the
        /// dictionary's enumeration order, not any SQL ordering.
        /// </summary>
        internal List<AppUserLocation> ReadAll(ConnectionWrapper connection)
        {
            List<AppUserLocation> entities = new List<AppUserLocation>();

			if (this.UseDictionary)
			{
                Dictionary<int, AppUserLocation> dictionary = GetDictionary(connection);
                foreach (AppUserLocation entity in dictionary.Values)
                {
                    AppUserLocation clonedEntity = entity.Clone();
                    clonedEntity.IsDirty = false;
                    entities.Add(clonedEntity);
                }
			}
			else
			{
				Dictionary<int, AppUserLocation> dictionary = ReadDictionary(connection);
                entities.AddRange(dictionary.Values);
			}

            return entities;
        }

        /// <summary>
        /// Returns the locations whose AppUserID matches one of the parents' IDs. An empty parents
        /// list returns an empty list without touching the cache or the database. The cached path
        /// checks every cached entity against the ID list, so the work grows with cache size times
        /// parent count.
        /// </summary>
        internal List<AppUserLocation> ReadAll(ConnectionWrapper connection, List<AppUser> parents)
        {
            List<AppUserLocation> entities = new List<AppUserLocation>();

            if (parents.Count > 0)
            {
                // build a list of integers.
                List<int> appUserIDList = new List<int>();
                foreach (AppUser parent in parents)
                    appUserIDList.Add(parent.ID);

                if (this.UseDictionary)
                {
                    Dictionary<int, AppUserLocation> dictionary = GetDictionary(connection);
                    foreach (AppUserLocation entity in dictionary.Values)
                    {
                        if (appUserIDList.Contains(entity.AppUserID))
                        {
                            AppUserLocation clonedEntity = entity.Clone();
                            clonedEntity.IsDirty = false;
                            entities.Add(clonedEntity);
                        }
                    }
                }
                else
                {
                    Dictionary<int, AppUserLocation> dictionary = ReadDictionary(connection, "AppUserID", appUserIDList);
                    entities.AddRange(dictionary.Values);
                }
            }

            return entities;
        }

		/// <summary>
		/// Fills an existing entity from one row, including a Location built from the LocationID
		/// column; row is checked for null, entity is used without a check.
		/// </summary>
		internal void Populate(AppUserLocation entity, ConnectionWrapper connection, DataRow row)
		{
			ArgumentValidation.CheckNull(row, "row");

            entity.ID = Sql.ReadInt(row, Schema.AppUserLocation.ID);
            entity.AppUserID = Sql.ReadInt(row, Schema.AppUserLocation.AppUserID);
			entity.Location = new Location(Sql.ReadInt(row, Schema.AppUserLocation.LocationID));
            entity.DateCreated = Sql.ReadDateTime(row, Schema.AppUserLocation.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, Schema.AppUserLocation.LastUpdated);
            entity.DBRowVersion = Sql.ReadBinary(row, Schema.AppUserLocation.DBRowVersion);
            entity.IsDirty = false;
        }

        /// <summary>
        /// Same as Populate except that Location is left untouched, so only the scalar columns come
        /// from the row.
        /// </summary>
        internal void PopulateNoChildren(AppUserLocation entity, DataRow row)
        {
            ArgumentValidation.CheckNull(row, "row");

            entity.ID = Sql.ReadInt(row, Schema.AppUserLocation.ID);
            entity.AppUserID = Sql.ReadInt(row, Schema.AppUserLocation.AppUserID);
            entity.DateCreated = Sql.ReadDateTime(row, Schema.AppUserLocation.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, Schema.AppUserLocation.LastUpdated);
            entity.DBRowVersion = Sql.ReadBinary(row, Schema.AppUserLocation.DBRowVersion);
            entity.IsDirty = false;
        }

        /// <summary>
        /// A single-entity save never qualifies for bulk insert, because IsBulkInsertable needs at
        /// least 50 entities, so it always takes the adapter path in BulkSave.
        /// </summary>
        internal bool Save(ConnectionWrapper connection, AppUserLocation entity)
        {
            // wrap the single record in a list and save it to de database.
            List<AppUserLocation> entities = new List<AppUserLocation>();
            entities.Add(entity);

            return this.BulkSave(connection, entities);
        }

		/// <summary>
		/// Returns true only if every step that ran succeeded: each result is combined with &amp;=,
		/// so one failure sticks. When no entity in the list needs saving, no command runs and the
		/// result is true.
		/// </summary>
		internal bool BulkSave(ConnectionWrapper connection, List<AppUserLocation> entities)
		{
			Boolean success = true;

			if (success)
			{
				// Only lists of 50 or more entities, all new and none marked for deletion, take
				// the SqlBulkCopy route.
				if (this.IsBulkInsertable(entities))
				{
					success &= this.BulkInsert(connection, entities);
				}
				else
				{
                    // Maps each batch row's RowIndex back to its source entity, so that generated
                    // IDs and clean flags can be written back after the adapter runs.
                    Dictionary<int, AppUserLocation> updateDictionary = new Dictionary<int, AppUserLocation>();
                    // An entity is queued when it is new and not deleted (insert), existing and
                    // marked for deletion (delete), or existing, not deleted and dirty (update); a
                    // new entity marked for deletion and an unchanged existing one are skipped.
                    // Once an ID is queued for deletion, later entities with the same ID are
                    // skipped, so the same row is not sent twice.
                    List<int> deletedRowRecordIDList = new List<int>();

                    // create a single data table that will hold all the rows.
                    DataTable batchDataTable = this.CreateBatchDataTable();

                    // loop thru all entities that need to be saved...
					foreach (AppUserLocation entity in entities)
					{
						// only process the entity if it's dirty.
						if ((entity.ID == 0 && entity.MarkedForDeletion == false) || (entity.ID != 0 && entity.MarkedForDeletion == true) || (entity.ID != 0 && entity.MarkedForDeletion == false && entity.IsDirty == true))
						{
                            // this is a work around to remove the duplication row problem.
                            if (!deletedRowRecordIDList.Contains(entity.ID))
                            {
                                // append a new row to the batch data table...
                                int rowIndex = this.AddBatchDataTableRow(batchDataTable, entity);

                                // map the rowIndex to the source entity...
                                updateDictionary.Add(rowIndex, entity);

                                // Recording the ID here is what makes later entities with this ID
                                // get skipped, and it later feeds the deleted-record log.
                                if (entity.MarkedForDeletion)
                                    deletedRowRecordIDList.Add(entity.ID);
                            }
                        }
                    }

					// With nothing queued, no adapter is built and success stays true.
					if (updateDictionary.Count > 0)
					{
						// create a adapter with the initial sql text.  the command text property will
						// be set as the logic in this procedure dictates...
						AdapterWrapper adapter = Sql.CreateAdapter(batchDataTable);

						// build the three worker commands...
						adapter.SetInsertCommand(this.GenerateBatchInsertCommand(connection));
						// The adapter chooses insert, update or delete per row from the Added,
						// Modified or Deleted state that AddBatchDataTableRow gave it.
						adapter.SetUpdateCommand(this.GenerateBatchUpdateCommand(connection));
						adapter.SetDeleteCommand(this.GenerateBatchDeleteCommand(connection));

						// execute the dml actions...
						success &= Sql.ExecuteAdapter(adapter);

						// Write-back and logging run only after the adapter reports success.
						if (success)
						{
                            if (this.RecordActivity)
                                this.StartActivityLog();

                            // walk thru the lists again and update the ID's...
                            foreach (DataRow row in batchDataTable.Rows)
                            {
                                // A row without errors has its RowIndex mapped back to its entity;
                                // for an inserted row the ID column now holds the identity
                                // returned through the insert command's output parameter, and that
                                // value is copied onto the entity before its dirty flag is
                                // cleared.
                                if (!row.HasErrors)
                                {
                                    int rowIndex = Sql.ReadInt(row, BaseEntityPersistence.BatchTableSchema.RowIndex);

                                    if (updateDictionary.ContainsKey(rowIndex))
                                    {
                                        if(this.RecordActivity)
                                            this.AddActivityLogEntry(updateDictionary[rowIndex], "AppUserLocation", updateDictionary[rowIndex].ID, Sql.ReadInt(row, Schema.AppUserLocation.ID));
                                        updateDictionary[rowIndex].ID = Sql.ReadInt(row, Schema.AppUserLocation.ID);
                                        updateDictionary[rowIndex].IsDirty = false;
                                    }
                                    else
                                    {
                                        // Each row added to the batch table has its index in
                                        // updateDictionary, so this branch means the table and the
                                        // map are out of step.
                                        ArgumentValidation.Fail("The dictionary [updateDictionary] does not contain a key for rowIndex [{0}].", rowIndex);
                                    }
                                }
                                else if (row.RowState == DataRowState.Deleted)
                                {
                                    // A row that has errors and is still Deleted was not removed
                                    // in the database. Its ID is read from the original row
                                    // version, since a deleted row has no current values, and is
                                    // dropped so no deleted-record entry is written for it.
                                    int id = Sql.ReadInt(row, Schema.AppUserLocation.ID, DataRowVersion.Original);
                                    if(deletedRowRecordIDList.Contains(id))
                                        deletedRowRecordIDList.Remove(id);
                                }
                            }

                            if(this.RecordActivity)
                            {
                                foreach (AppUserLocation entity in entities)
                                    if (entity.MarkedForDeletion)
                                        this.AddActivityLogEntry(entity, "AppUserLocation", entity.ID, entity.ID);
                                success &= this.SaveActivityLog(connection);
                            }

                            // Writes deleted-record entries only for the IDs still in the list,
                            // which excludes the failed deletes removed above.
                            success &= this.CreateDeletedDatabaseUpdatedLogRecords(connection, "AppUserLocation", deletedRowRecordIDList);

                            // The cached dictionary itself is not edited here; whether the next
                            // read reloads it depends on the base class's refresh check.
                            if (UseDictionary)
                                this.ResetDictionaryLastRefreshed();
						}
					}
				}
			}

			return success;
 		}

		/// <summary>
		/// Copies new rows with SqlBulkCopy inside the current transaction and derives their IDs
		/// from the table's maximum ID. Example: if GetMaxID returns 120 before a copy of 60
		/// entities, success requires 180 afterwards, and the entities get IDs 121 through 180 in
		/// list order.
		/// </summary>
		private bool BulkInsert(ConnectionWrapper connection, List<AppUserLocation> entities)
		{
			Boolean success = true;

			int maxIDBeforeInsert = GetMaxID(connection, "AppUserLocation");

			if (success)
			{
				// build a new batch data table...
				DataTable batchDataTable = CreateBatchDataTable();

				foreach (AppUserLocation entity in entities)
					AddBatchDataTableRow(batchDataTable, entity);

				// RowIndex only serves the adapter path and has no matching column in the target
				// table.
				batchDataTable.Columns.Remove("RowIndex");

                // Without SqlBulkCopyOptions.KeepIdentity the server assigns identity values, so
                // the zero values in the mapped ID column are not stored.
                SqlBulkCopy bulkCopy = new SqlBulkCopy(connection.Connection, SqlBulkCopyOptions.Default, TransactionWrapper.GetTransaction());
                try
                {
                    // Timeout in seconds for the whole copy.
                    bulkCopy.BulkCopyTimeout = 180;
                    bulkCopy.DestinationTableName = "AppUserLocation";
                    bulkCopy.ColumnMappings.Add(Schema.AppUserLocation.ID.Name, Schema.AppUserLocation.ID.Name);
                    bulkCopy.ColumnMappings.Add(Schema.AppUserLocation.AppUserID.Name, Schema.AppUserLocation.AppUserID.Name);
                    bulkCopy.ColumnMappings.Add(Schema.AppUserLocation.LocationID.Name, Schema.AppUserLocation.LocationID.Name);
                    bulkCopy.WriteToServer(batchDataTable);
                    bulkCopy.Close();
                }
                finally
                {
                    if (bulkCopy != null)
                        ((IDisposable)bulkCopy).Dispose();
                }

                int maxIDAfterInsert = GetMaxID(connection, "AppUserLocation");

                success = (maxIDAfterInsert == (maxIDBeforeInsert + entities.Count));
			}

			if (success)
			{
                if (this.RecordActivity)
                    this.StartActivityLog();

                for (int i = 0; i < entities.Count; i++)
                {
                    int ID = (maxIDBeforeInsert + i) + 1;
   
                    if (this.RecordActivity)
                        this.AddActivityLogEntry(entities[i], "AppUserLocation", entities[i].ID, ID);
                    entities[i].ID = ID;
                    entities[i].IsDirty = false;
                }

                if (this.RecordActivity)
                    success &= this.SaveActivityLog(connection);
            }

            // Runs whether the copy succeeded or not.
            if (UseDictionary)
                this.ResetDictionaryLastRefreshed();

            return success;
		}

		/// <summary>
		/// Returns false for fewer than 50 entities (49 new entities still take the adapter path),
		/// or when any entity already has an ID or is marked for deletion, since bulk copy can only
		/// insert.
		/// </summary>
		private bool IsBulkInsertable(List<AppUserLocation> entities)
		{
			if (entities.Count < 50)
				return false;

			foreach(AppUserLocation entity in entities)
				if (entity.ID != 0 || entity.MarkedForDeletion)
					return false;

			return true;
		}

        /// <summary>
        /// Returns false, so the activity-log calls in both save paths are skipped.
        /// </summary>
        private bool RecordActivity
        {
            get
            {
                return false;
            }
        }
		
		/// <summary>
		/// Updates by ID, stamps LastUpdated with the server clock and leaves DateCreated alone;
		/// UpdatedRowSource None means nothing is read back into the row.
		/// </summary>
		private CommandWrapper GenerateBatchUpdateCommand(ConnectionWrapper connection)
		{
			const string sqlText = "UPDATE [AppUserLocation] " +
		    "SET " +
            "    AppUserID = @appUserID, " + 
			"    LocationID = @locationID, " +
			"    LastUpdated = getdate() " + 
			"WHERE ID = @id";

			CommandWrapper command = Sql.CreateCommand(sqlText, connection);

			Sql.SetParameterSourceColumn(command, "@appUserID", Schema.AppUserLocation.AppUserID);
			Sql.SetParameterSourceColumn(command, "@locationID", Schema.AppUserLocation.LocationID);
			Sql.SetParameterSourceColumn(command, "@id", Schema.AppUserLocation.ID);

			// notice that we are not setting the updated row source to UpdateRowSource.OutputParameters...

			command.Command.UpdatedRowSource = UpdateRowSource.None;

			return command;
		}

		private CommandWrapper GenerateBatchInsertCommand(ConnectionWrapper connection)
		{
			const string sqlText = "INSERT INTO [AppUserLocation] " +
				"(" +
				"    AppUserID, " +
				"    LocationID, " +
				"    LastUpdated, " +
				"    DateCreated" +
				") VALUES" +
				"(" +
				"    @appUserID, " +
				"    @locationID, " +
				"    getdate(), " +
				"    getdate()" +
				") " +
				"SET @id = SCOPE_IDENTITY() ";

			CommandWrapper command = Sql.CreateCommand(sqlText, connection);

			Sql.SetParameterSourceColumn(command, "@appUserID", Schema.AppUserLocation.AppUserID);
			Sql.SetParameterSourceColumn(command, "@locationID", Schema.AppUserLocation.LocationID);

			// notice that we are setting the updated row source to UpdateRowSource.OutputParameters...
			// this is done so that you can do a single "insert transaction" and the RowUpdated event
			// will automatically come back with updated output paraemters...

			Sql.SetParameterSourceColumn(command, "@id", Schema.AppUserLocation.ID, ParameterDirection.Output);

			command.Command.UpdatedRowSource = UpdateRowSource.OutputParameters;

			return command;
		}

		/// <summary>
		/// Deletes by ID only; nothing is read back into the row.
		/// </summary>
		private CommandWrapper GenerateBatchDeleteCommand(ConnectionWrapper connection)
		{
			const string sqlText = "DELETE FROM [AppUserLocation] WHERE ID = @id ";

			CommandWrapper command = Sql.CreateCommand(sqlText, connection);

			Sql.SetParameterSourceColumn(command, "@id", Schema.AppUserLocation.ID);

			// notice that we are not setting the updated row source to UpdateRowSource.OutputParameters...

			command.Command.UpdatedRowSource = UpdateRowSource.None;

			return command;
		}

		/// <summary>
		/// Both save routes use this same column set; BulkInsert drops RowIndex before copying.
		/// </summary>
		private DataTable CreateBatchDataTable()
		{
			DataTable batchDataTable = new DataTable();

			Sql.AddColumn(batchDataTable, BatchTableSchema.RowIndex);
            Sql.AddColumn(batchDataTable, Schema.AppUserLocation.ID);
            Sql.AddColumn(batchDataTable, Schema.AppUserLocation.AppUserID);
            Sql.AddColumn(batchDataTable, Schema.AppUserLocation.LocationID);

			return batchDataTable;
		}

		/// <summary>
		/// Returns the row's zero-based position, taken as the row count before adding: the first
		/// row gets 0 and the second gets 1.
		/// </summary>
		private int AddBatchDataTableRow(DataTable batchDataTable, AppUserLocation entity)
		{
			int rowIndex = batchDataTable.Rows.Count;

			DataRow row = batchDataTable.NewRow();

			Sql.Write(row, BatchTableSchema.RowIndex, rowIndex);
			Sql.Write(row, Schema.AppUserLocation.ID, entity.ID);
			Sql.Write(row, Schema.AppUserLocation.AppUserID, entity.AppUserID);
			// entity.Location must be non-null here.
			Sql.Write(row, Schema.AppUserLocation.LocationID, entity.Location.ID);
			
			batchDataTable.Rows.Add(row);
			// Accepting first makes the row Unchanged, which SetAdded and SetModified require. It
			// also makes Delete mark the row Deleted instead of removing it, as Delete would for a
			// freshly added row, so the delete command still sees it. Deletion is checked first;
			// otherwise ID 0 means insert and any other ID means update.
			row.AcceptChanges();

			if (entity.MarkedForDeletion)
				row.Delete();
			else if (entity.ID == 0)
				row.SetAdded();
			else
				row.SetModified();

			return rowIndex;
		}

        #endregion
	}
}
