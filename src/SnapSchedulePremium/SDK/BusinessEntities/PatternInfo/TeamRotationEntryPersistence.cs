/*
 * Loads TeamRotationEntry rows from SQL Server into entity objects and writes entity changes back.
 * Reads go through a per-thread singleton that caches every row in a dictionary keyed by ID and
 * hands out clones, with the Team reference re-read through DefinitionPersistence. Writes are
 * routed by BulkSave either to SqlBulkCopy for large all-new batches or to a data adapter that
 * runs insert, update and delete commands over a batch DataTable. After a write, the generated IDs
 * are copied back onto the entities, IsDirty is cleared and the cache is reset.
 */
namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.PatternInfo
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using TORSATRA.Framework.SDK;
    using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;
    using TORSATRA.SnapSchedulePremium.SDK.Schema;
    using TORSATRA.SqlDriver.SDK;
    using TeamRotationEntrySchema = TORSATRA.SnapSchedulePremium.SDK.Schema.TeamRotationEntry;

    internal class TeamRotationEntryPersistence : BaseEntityPersistence
    {
        #region -- Constructor, Instance --

        public TeamRotationEntryPersistence() { }

        /// <summary>
        /// ThreadStatic gives each thread its own instance, and with it its own cached dictionary,
        /// so a cache filled on one thread is not seen by another.
        /// </summary>
        [ThreadStatic]
        private static TeamRotationEntryPersistence instance;
        public static TeamRotationEntryPersistence Instance
        {
            get
            {
                if (TeamRotationEntryPersistence.instance == null)
                {
                    TeamRotationEntryPersistence.instance = new TeamRotationEntryPersistence();
                }
                return TeamRotationEntryPersistence.instance;
            }
        }
        /// <summary>
        /// Drops only the calling thread's instance; the next Instance access on that thread builds
        /// a new one whose dictionary starts as null and is read again from the database.
        /// </summary>
        public static void KillInstance()
        {
            if (TeamRotationEntryPersistence.instance != null)
            {
                TeamRotationEntryPersistence.instance = null;
            }
        }
        #endregion

        #region -- Read --

        /// <summary>
        /// Returns true, so Read and the ReadAll overloads take the cached-dictionary branch and
        /// GetDictionary does not fail.
        /// </summary>
        private bool UseDictionary
        {
            get { return true; }
        }
        /// <summary>
        /// Cache of every row, keyed by ID, built by GetDictionary; the entities in it are cloned
        /// before being returned so callers cannot change the cached copies.
        /// </summary>
        private Dictionary<int, TeamRotationEntry> dictionary = null;

        /// <summary>
        /// Rebuilds the cache with a full-table read when it has never been loaded or when
        /// CheckIfDictionaryNeedsRefreshing, given the LastUpdated column, reports that it is
        /// stale; otherwise returns the same dictionary object as before.
        /// </summary>
        private Dictionary<int, TeamRotationEntry> GetDictionary(ConnectionWrapper connection)
        {
            if (UseDictionary == false)
            {
                ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
            }
            if (CheckIfDictionaryNeedsRefreshing(TeamRotationEntrySchema.LastUpdated) || dictionary == null)
            {
                dictionary = ReadDictionary(connection);
            }
            return dictionary;
        }

        /// <summary>
        /// Passing ID 0 and an empty field name makes the four-argument overload add no WHERE
        /// clause, so the whole table is read.
        /// </summary>
        private Dictionary<int, TeamRotationEntry> ReadDictionary(ConnectionWrapper connection)
        {
            return ReadDictionary(connection, 0, string.Empty, string.Empty);
        }
        private Dictionary<int, TeamRotationEntry> ReadDictionary(ConnectionWrapper connection, int id)
        {
            return ReadDictionary(connection, id, string.Empty, string.Empty);
        }
        /// <summary>
        /// Joins the parent IDs into a comma-separated list for an IN clause; two IDs give their
        /// two formatted values separated by ", ". An empty list yields an empty string, which
        /// still takes the IN branch because the field name is not empty.
        /// </summary>
        private Dictionary<int, TeamRotationEntry> ReadDictionary(ConnectionWrapper connection, string parentIDFieldName, List<int> parentIDList)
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
            return ReadDictionary(connection, 0, parentIDFieldName, parentIDListString);
        }
        /// <summary>
        /// An ID of 0 means no single-row filter, and a non-empty field name selects the parent
        /// filter; the ID is sent as a parameter, while the field name and ID list are placed into
        /// the SQL text as they are.
        /// </summary>
        private Dictionary<int, TeamRotationEntry> ReadDictionary(ConnectionWrapper connection, int id, string parentIDFieldName, string parentIDListString)
        {
            string sql = string.Empty;

            sql += "SELECT * FROM [TeamRotationEntry] ";

            if (id != 0)
            {
                sql += "WHERE [TeamRotationEntry].ID = @id ";
            }
            else if (parentIDFieldName.Length > 0)
            {
                sql += string.Format("WHERE [TeamRotationEntry].{0} IN ({1}) ", parentIDFieldName, parentIDListString);
            }

            CommandWrapper command = Sql.CreateCommand(sql, connection);
            if (id != 0)
            {
                command.AddParameter("@id", SqlDbType.Int).Value = id;
            }
            DataSet dataSet = Sql.ExecuteDataSet(command);
            Dictionary<int, TeamRotationEntry> dictionary = new Dictionary<int, TeamRotationEntry>();
            // Only the first table of the returned DataSet is read.
            this.PopulateDictionary(dictionary, connection, Sql.GetTable(dataSet, 0));
            return dictionary;
        }
        /// <summary>
        /// Builds one entity per row and adds it under its ID; when two rows carry the same ID, the
        /// first is kept and later ones are skipped. Each row costs one DefinitionPersistence.Read
        /// for its Team, and IsDirty is cleared last because the property setters above mark the
        /// entity dirty.
        /// </summary>
        internal void PopulateDictionary(Dictionary<int, TeamRotationEntry> dictionary, ConnectionWrapper connection, DataTable table)
        {
            if (table != null)
            {
                foreach (DataRow row in table.Rows)
                {
                    TeamRotationEntry entity = new TeamRotationEntry();
                    entity.ID = Sql.ReadInt(row, TeamRotationEntrySchema.ID);
                    entity.TeamRotationID = Sql.ReadInt(row, TeamRotationEntrySchema.TeamRotationID);
                    entity.Team = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, TeamRotationEntrySchema.Team_DefID));
                    entity.RotationNumber = Sql.ReadInt(row, TeamRotationEntrySchema.RotationNumber);
                    entity.PatternNumber = Sql.ReadInt(row, TeamRotationEntrySchema.PatternNumber);
                    entity.DateCreated = Sql.ReadDateTime(row, TeamRotationEntrySchema.DateCreated);
                    entity.LastUpdated = Sql.ReadDateTime(row, TeamRotationEntrySchema.LastUpdated);
                    entity.DBRowVersion = Sql.ReadBinary(row, TeamRotationEntrySchema.DBRowVersion);
                    entity.IsDirty = false;
                    if (dictionary.ContainsKey(entity.ID) == false)
                    {
                        dictionary.Add(entity.ID, entity);
                    }
                }
            }
        }
        /// <summary>
        /// Never returns null: an ID of 0 or an ID missing from the cache gives a new, empty
        /// TeamRotationEntry, so callers must test its ID rather than test for null.
        /// </summary>
        internal TeamRotationEntry Read(ConnectionWrapper connection, int id)
        {
            TeamRotationEntry entity = new TeamRotationEntry();
            if (id != 0)
            {
                if (UseDictionary == true)
                {
                    Dictionary<int, TeamRotationEntry> dictionary = GetDictionary(connection);
                    if (dictionary.ContainsKey(id) == true)
                    {
                        // The clone keeps the cached entry untouched if the caller edits the
                        // result.
                        entity = dictionary[id].Clone();
                        // Load Parents

                        entity.Team = DefinitionPersistence.Instance.Read(connection, entity.Team.ID);

                        entity.IsDirty = false;  // This gets set to true by above parent ID settings, so resetting it back to false.
                    }
                }
                else
                {
            
				// This path returns the freshly read entity directly without cloning, since it is
				// not shared with any cache.
				Dictionary<int,TeamRotationEntry> dictionary = ReadDictionary(connection, id);
            	if (dictionary.ContainsKey (id))
            	{
            		entity = dictionary[id];
            	}
            

                }
            }
            return entity;
        }

        /// <summary>
        /// Returns clones of all cached entries in the dictionary's enumeration order, each with
        /// its Team re-read through DefinitionPersistence.
        /// </summary>
        internal List<TeamRotationEntry> ReadAll(ConnectionWrapper connection)
        {
            List<TeamRotationEntry> entities = new List<TeamRotationEntry>();

            if (UseDictionary == true)
            {
                Dictionary<int, TeamRotationEntry> dictionary = GetDictionary(connection);
                {
                    foreach (TeamRotationEntry dictionaryEntity in dictionary.Values)
                    {
                        TeamRotationEntry entity = dictionaryEntity.Clone();
                        // Load Parents

                        entity.Team = DefinitionPersistence.Instance.Read(connection, entity.Team.ID);

                        entity.IsDirty = false;  // This gets set to true by above parent ID settings, so resetting it back to false.
                        entities.Add(entity);
                    }
                }
            }
            else
            {
            
			Dictionary<int, TeamRotationEntry> d = ReadDictionary(connection);
			entities.AddRange(d.Values);
            

            }
            return entities;
        }
        /// <summary>
        /// An empty parents list returns an empty list without touching the database or the cache.
        /// </summary>
        internal List<TeamRotationEntry> ReadAll(ConnectionWrapper connection, List<TeamRotation> parents)
        {
            List<TeamRotationEntry> entities = new List<TeamRotationEntry>();
            if (parents.Count > 0)
            {
                List<int> teamRotationID = new List<int>();
                foreach (TeamRotation parent in parents)
                {
                    teamRotationID.Add(parent.ID);
                }

                if (UseDictionary == true)
                {
                    // Filters the whole cache in memory by parent ID; with n cached entries and p
                    // parents that is up to n times p comparisons through List.Contains.
                    Dictionary<int, TeamRotationEntry> dictionary = GetDictionary(connection);
                    {
                        foreach (TeamRotationEntry dictionaryEntity in dictionary.Values)
                        {
                            if (teamRotationID.Contains(dictionaryEntity.TeamRotationID) == true)
                            {
                                TeamRotationEntry entity = dictionaryEntity.Clone();
                                // Load Parents
                               
                                entity.Team = DefinitionPersistence.Instance.Read(connection, entity.Team.ID);
                                entity.IsDirty = false;  // This gets set to true by above parent ID settings, so resetting it back to false.
                                entities.Add(entity);
                            }
                        }
                    }
                }
                else
                {
                
				// The parent column name here is built into the IN clause of the query text by
				// ReadDictionary.
				Dictionary<int, TeamRotationEntry> d = ReadDictionary(connection, "TeamRotationID", teamRotationID);
				entities.AddRange(d.Values);
                

                }
            }
            return entities;
        }
        #endregion

        #region -- Populate --

        /// <summary>
        /// Fills an existing entity from one row, including a Team lookup through
        /// DefinitionPersistence; the row must not be null, and entity is not checked.
        /// </summary>
        internal void Populate(TeamRotationEntry entity, ConnectionWrapper connection, DataRow row)
        {
            ArgumentValidation.CheckNull(row, "row");
            entity.ID = Sql.ReadInt(row, TeamRotationEntrySchema.ID);
            entity.TeamRotationID = Sql.ReadInt(row, TeamRotationEntrySchema.TeamRotationID);
            entity.Team = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, TeamRotationEntrySchema.Team_DefID));
            entity.RotationNumber = Sql.ReadInt(row, TeamRotationEntrySchema.RotationNumber);
            entity.PatternNumber = Sql.ReadInt(row, TeamRotationEntrySchema.PatternNumber);
            entity.DateCreated = Sql.ReadDateTime(row, TeamRotationEntrySchema.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, TeamRotationEntrySchema.LastUpdated);
            entity.DBRowVersion = Sql.ReadBinary(row, TeamRotationEntrySchema.DBRowVersion);
            entity.IsDirty = false;
        }


        /// <summary>
        /// Same as Populate but leaves Team unset, so the entity keeps whatever Team it already had
        /// and no DefinitionPersistence call is made.
        /// </summary>
        internal void PopulateNoChildren(TeamRotationEntry entity, DataRow row)
        {
            ArgumentValidation.CheckNull(row, "row");
            entity.ID = Sql.ReadInt(row, TeamRotationEntrySchema.ID);
            entity.TeamRotationID = Sql.ReadInt(row, TeamRotationEntrySchema.TeamRotationID);
            entity.RotationNumber = Sql.ReadInt(row, TeamRotationEntrySchema.RotationNumber);
            entity.PatternNumber = Sql.ReadInt(row, TeamRotationEntrySchema.PatternNumber);
            entity.DateCreated = Sql.ReadDateTime(row, TeamRotationEntrySchema.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, TeamRotationEntrySchema.LastUpdated);
            entity.DBRowVersion = Sql.ReadBinary(row, TeamRotationEntrySchema.DBRowVersion);
            entity.IsDirty = false;
        }

        #endregion

        #region -- Save --

        /// <summary>
        /// A batch of one is always below the 50-entity threshold in IsBulkInsertable, so a single
        /// save always goes through the adapter path of BulkSave.
        /// </summary>
        internal bool Save(ConnectionWrapper connection, TeamRotationEntry entity)
        {
            List<TeamRotationEntry> batch = new List<TeamRotationEntry>();
            batch.Add(entity);

            return BulkSave(connection, batch);
        }
        
        /// <summary>
        /// Sends the batch to BulkInsert when IsBulkInsertable allows it, otherwise to the adapter.
        /// The return value is true only if every step that ran succeeded; after a failed adapter
        /// run, the entities keep their IDs and IsDirty flags and the cache is not reset.
        /// </summary>
        internal bool BulkSave(ConnectionWrapper connection, List<TeamRotationEntry> entities)
        {
            bool success = true;

            #region -- Perform database updates for each batch --
            if (success == true)
            {
                if (IsBulkInsertable(entities) == true)
                {
					success &= BulkInsert(connection, entities);
                }
                else
                {
                    Dictionary<int, TeamRotationEntry> updateDictionary = new Dictionary<int, TeamRotationEntry>();
                    List<int> deleteList = new List<int>();
                    DataTable batchDataTable = CreateBatchDataTable();

                    #region -- Add any new, modified or deleted rows to the batch --
                    
                    // Only three kinds of entity are sent: new ones not marked for deletion,
                    // existing ones marked for deletion, and existing dirty ones. A new entity
                    // marked for deletion and a clean existing entity are skipped.
                    foreach (TeamRotationEntry entity in entities)
                    {
                        if ((entity.ID == 0 && entity.MarkedForDeletion == false) ||
                            (entity.ID != 0 && entity.MarkedForDeletion == true) ||
                            (entity.ID != 0 && entity.MarkedForDeletion == false && entity.IsDirty == true))
                        {
                            // Once an ID is queued for deletion, any later entity in the list with
                            // that ID is skipped, so a row is not deleted twice or updated after
                            // its delete.
                            if (deleteList.Contains(entity.ID) == false)
                            {
                                int rowIndex = AddBatchDataTableRow(batchDataTable, entity);
                                // updateDictionary maps the 0-based batch row position back to its
                                // entity, so the adapter results can be matched to the right
                                // object after the update.
                                updateDictionary.Add(rowIndex, entity);
                                if (entity.MarkedForDeletion == true)
                                {
                                    deleteList.Add(entity.ID);
                                }
                            }
                        }
                    }

                    #endregion

                    #region -- Apply batch to the database --

                    if (updateDictionary.Count > 0)
                    {
                        // The adapter picks the insert, update or delete command for each row from
                        // the RowState set by AddBatchDataTableRow.
                        AdapterWrapper adapter = Sql.CreateAdapter(batchDataTable);
                        adapter.SetInsertCommand(GenerateBatchInsertCommand(connection));
                        adapter.SetUpdateCommand(GenerateBatchUpdateCommand(connection));
                        adapter.SetDeleteCommand(GenerateBatchDeleteCommand(connection));
                        
                        success &= Sql.ExecuteAdapter(adapter);
                        {
                            if (success == true)
                            {
                                if (RecordActivity == true)
                                {
                                    StartActivityLog();
                                }

                                #region -- Update those entities that were successfully saved to the database, setting their ID column --
                                foreach (DataRow row in batchDataTable.Rows)
                                {
                                    // For rows without errors, the ID column holds the value
                                    // written back by the insert command's output parameter, or
                                    // the existing ID for an update, and is copied onto the
                                    // entity.
                                    if (row.HasErrors == false)
                                    {
                                        int rowIndex = Sql.ReadInt(row, BatchTableSchema.RowIndex);
                                        if (updateDictionary.ContainsKey(rowIndex) == true)
                                        {
                                            if (RecordActivity == true)
                                            {
                                                AddActivityLogEntry(updateDictionary[rowIndex], "TeamRotationEntry", updateDictionary[rowIndex].ID, Sql.ReadInt(row, TeamRotationEntrySchema.ID));
                                            }

                                            updateDictionary[rowIndex].ID = Sql.ReadInt(row, TeamRotationEntrySchema.ID);
                                            updateDictionary[rowIndex].IsDirty = false;
                                        }
                                        else
                                        {
                                            // The keys are the row positions 0 to n-1 added above,
                                            // so a RowIndex missing from updateDictionary means
                                            // the batch table and the dictionary no longer match.
                                            ArgumentValidation.Fail("The dictionary [updateDictionary] does not contain a key for rowIndex [{0}].", rowIndex);
                                        }
                                    }
                                    else if (row.RowState == DataRowState.Deleted)
                                    {
                                        // A deleted row's current values cannot be read, so its ID
                                        // is taken from the Original version.
                                        int id = Sql.ReadInt(row, TeamRotationEntrySchema.ID, DataRowVersion.Original);
                                        if (deleteList.Contains(id) == true)
                                        {
                                            deleteList.Remove(id);
                                        }
                                    }
                                }
                                #endregion

                                // RecordActivity returns false, so these logging steps do not run
                                // and success is not affected by them.
                                if (RecordActivity == true)
                                {
                                    #region -- Record the activity log entries for any entities that we successfully deleted from the database --
                                    foreach (TeamRotationEntry entity in entities)
                                    {
                                        if (entity.MarkedForDeletion == true)
                                        {
                                            AddActivityLogEntry(entity, "TeamRotationEntry", entity.ID, entity.ID);
                                        }
                                    }
                                    #endregion

                                    success &= SaveActivityLog(connection);
                                }
                                // Runs whether or not activity is recorded, and receives only the
                                // IDs left in deleteList after the loop above.
                                success &= this.CreateDeletedDatabaseUpdatedLogRecords(connection, "TeamRotationEntry", deleteList);

                                if (UseDictionary == true)
                                {
                                    ResetDictionaryLastRefreshed();
                                }

                            }
                        }
                    }

                    #endregion
                }
            }
            #endregion

            return success;
        }


		/// <summary>
		/// Inserts all entities in one SqlBulkCopy and then assigns IDs by position. Example: if
		/// the current maximum ID is 100 and 60 entities are copied, success requires the new
		/// maximum to be 160, and the entities get IDs 101 to 160 in list order.
		/// </summary>
		private bool BulkInsert(ConnectionWrapper connection, List<TeamRotationEntry> entities)
		{
			bool success = true;
            // The maximum ID has to be read before the copy, because the expected IDs and the
            // success check are both derived from it.
            int currentID = GetMaxID(connection, "TeamRotationEntry");
			if (success == true)
			{
				DataTable batchDataTable = CreateBatchDataTable();
				foreach (TeamRotationEntry entity in entities)
				{
					this.AddBatchDataTableRow(batchDataTable, entity);
				}
				// RowIndex is only used by BulkSave to match adapter rows to entities, and is not
				// part of the destination table, so it is dropped before the copy.
				batchDataTable.Columns.Remove("RowIndex");

				// The copy runs on the wrapped connection and inside the transaction returned by
				// TransactionWrapper.GetTransaction. KeepIdentity is not set, so the zero IDs in
				// the table are not kept and the server assigns the ID values.
				using (SqlBulkCopy sql = new SqlBulkCopy(connection.Connection, SqlBulkCopyOptions.Default, TransactionWrapper.GetTransaction()))
				{
					sql.BulkCopyTimeout = 180;  // 3 minutes
					sql.DestinationTableName = "TeamRotationEntry";
					sql.ColumnMappings.Add(TeamRotationEntrySchema.ID.Name, TeamRotationEntrySchema.ID.Name);
					sql.ColumnMappings.Add(TeamRotationEntrySchema.TeamRotationID.Name, TeamRotationEntrySchema.TeamRotationID.Name);
					sql.ColumnMappings.Add(TeamRotationEntrySchema.Team_DefID.Name, TeamRotationEntrySchema.Team_DefID.Name);
					sql.ColumnMappings.Add(TeamRotationEntrySchema.RotationNumber.Name, TeamRotationEntrySchema.RotationNumber.Name);
					sql.ColumnMappings.Add(TeamRotationEntrySchema.PatternNumber.Name, TeamRotationEntrySchema.PatternNumber.Name);
					sql.WriteToServer(batchDataTable);
					sql.Close();
				}

                // The copy returns no generated IDs, so a matching rise in the maximum ID is the
                // only check that exactly entities.Count rows were added.
                int maxID = GetMaxID(connection, "TeamRotationEntry");
                success = (maxID == currentID + entities.Count);
            }

            if (success == true)
            {
                if (RecordActivity == true)
                {
                    StartActivityLog();
                }
				for (int i=0; i<entities.Count; i++)
				{
					int id = currentID + i + 1;
					if (RecordActivity == true)
                    {
						AddActivityLogEntry(entities[i], "TeamRotationEntry", entities[i].ID, id);
                    }
					entities[i].ID = id;
					entities[i].IsDirty = false;
				}
				if (RecordActivity == true)
                {
                    success &= SaveActivityLog(connection);
                }
			}

			
            // Unlike BulkSave, this resets the cache even when the ID check failed.
            if (UseDictionary == true)
            {
                ResetDictionaryLastRefreshed();
            }
            return success;
		}

		/// <summary>
		/// True only for 50 or more entities that are all new (ID 0) and none marked for deletion;
		/// 49 new entities, or 60 with one existing ID among them, take the adapter path instead.
		/// </summary>
		private bool IsBulkInsertable(List<TeamRotationEntry> entities)
		{
			if (entities.Count < 50)
			{
				return false;
			}
			
            foreach (TeamRotationEntry entity in entities)
			{
				if (entity.ID != 0 || entity.MarkedForDeletion == true)
				{
					return false;
				}
			}
			return true;
		}

        #endregion

        #region -- Activity Logging --

        /// <summary>
        /// Returns false, so every activity-log step in BulkSave and BulkInsert is skipped.
        /// </summary>
        private bool RecordActivity
        {
            get { return false; }
        }

        #endregion

		#region -- Driver Methods --
   

        /// <summary>
        /// LastUpdated is set by the server's clock. With UpdatedRowSource None, nothing from the
        /// statement is copied back into the batch row, so the row keeps the entity's ID for
        /// BulkSave to read.
        /// </summary>
        private CommandWrapper GenerateBatchUpdateCommand(ConnectionWrapper connection)
        {
            string sql = "UPDATE [TeamRotationEntry] " +
            "SET " +
            "    TeamRotationID = @teamRotationID," +
            "    Team_DefID = @team_DefID," +
            "    RotationNumber = @rotationNumber," +
            "    PatternNumber = @patternNumber," +
            "    LastUpdated = getdate() " +
            "WHERE ID = @id";

            CommandWrapper command = Sql.CreateCommand(sql, connection);
            Sql.SetParameterSourceColumn(command, "@teamRotationID", TeamRotationEntrySchema.TeamRotationID);
            Sql.SetParameterSourceColumn(command, "@team_DefID", TeamRotationEntrySchema.Team_DefID);
            Sql.SetParameterSourceColumn(command, "@rotationNumber", TeamRotationEntrySchema.RotationNumber);
            Sql.SetParameterSourceColumn(command, "@patternNumber", TeamRotationEntrySchema.PatternNumber);
            Sql.SetParameterSourceColumn(command, "@id", TeamRotationEntrySchema.ID);
            command.Command.UpdatedRowSource = UpdateRowSource.None;
            return command;
        }

		private CommandWrapper GenerateBatchInsertCommand(ConnectionWrapper connection)
		{
			string sql = 
            "INSERT INTO [TeamRotationEntry] ("  
            + "   TeamRotationID,"  
            + "    Team_DefID,"  
            + "    RotationNumber,"  
            + "    PatternNumber,"  
            + "    LastUpdated,"  
            + "    DateCreated"  
            + ") VALUES\t("  
            + "    @teamRotationID,"  
            + "    @team_DefID,"  
            + "    @rotationNumber,"  
            + "    @patternNumber,"  
            + "    getdate(),"  
            + "    getdate()" 
            + ") SET @id = SCOPE_IDENTITY() ";
            

            CommandWrapper command = Sql.CreateCommand(sql, connection);
            Sql.SetParameterSourceColumn(command, "@teamRotationID", TeamRotationEntrySchema.TeamRotationID);
            Sql.SetParameterSourceColumn(command, "@team_DefID", TeamRotationEntrySchema.Team_DefID);
            Sql.SetParameterSourceColumn(command, "@rotationNumber", TeamRotationEntrySchema.RotationNumber);
            Sql.SetParameterSourceColumn(command, "@patternNumber", TeamRotationEntrySchema.PatternNumber);
            Sql.SetParameterSourceColumn(command, "@id", TeamRotationEntrySchema.ID, ParameterDirection.Output);
            command.Command.UpdatedRowSource = UpdateRowSource.OutputParameters;
            return command;
        }

        /// <summary>
        /// The ID is bound through SetParameterSourceColumn like the other commands; for a deleted
        /// row it has to come from the row's original values, since a deleted row's current values
        /// cannot be read.
        /// </summary>
        private CommandWrapper GenerateBatchDeleteCommand(ConnectionWrapper connection)
        {
            string sql = "DELETE FROM [TeamRotationEntry] WHERE ID = @id ";

            CommandWrapper command = Sql.CreateCommand(sql, connection);
            Sql.SetParameterSourceColumn(command, "@id", TeamRotationEntrySchema.ID);
            command.Command.UpdatedRowSource = UpdateRowSource.None;
            return command;
        }

        /// <summary>
        /// The columns are the ones the three commands and the bulk-copy mappings bind: RowIndex
        /// plus the five entity columns. DateCreated, LastUpdated and DBRowVersion are left out
        /// because the server fills the dates and the row version is not written.
        /// </summary>
        private DataTable CreateBatchDataTable()
        {
            DataTable batchDataTable = new DataTable();
            Sql.AddColumn(batchDataTable, BatchTableSchema.RowIndex);
            Sql.AddColumn(batchDataTable, TeamRotationEntrySchema.ID);
            Sql.AddColumn(batchDataTable, TeamRotationEntrySchema.TeamRotationID);
            Sql.AddColumn(batchDataTable, TeamRotationEntrySchema.Team_DefID);
            Sql.AddColumn(batchDataTable, TeamRotationEntrySchema.RotationNumber);
            Sql.AddColumn(batchDataTable, TeamRotationEntrySchema.PatternNumber);
            
            return batchDataTable;
        }

        /// <summary>
        /// Returns the row's 0-based position, taken before the add, so the first row is 0, the
        /// second 1, and so on.
        /// </summary>
        private int AddBatchDataTableRow(DataTable batchDataTable, TeamRotationEntry entity)
        {
            int rowIndex = batchDataTable.Rows.Count;
            DataRow row = batchDataTable.NewRow();
            
            Sql.Write(row, BatchTableSchema.RowIndex, rowIndex);

            Sql.Write(row, TeamRotationEntrySchema.ID, entity.ID);
            Sql.Write(row, TeamRotationEntrySchema.TeamRotationID, entity.TeamRotationID);
            // entity.Team must not be null here, because its ID is read without a check.
            Sql.Write(row, TeamRotationEntrySchema.Team_DefID, entity.Team.ID);
            Sql.Write(row, TeamRotationEntrySchema.RotationNumber, entity.RotationNumber);
            Sql.Write(row, TeamRotationEntrySchema.PatternNumber, entity.PatternNumber);

            batchDataTable.Rows.Add(row);
            // AcceptChanges first makes the row Unchanged, so that the RowState set below can be
            // applied. Delete then marks it Deleted while its original values are kept for the
            // delete command and for the Original read in BulkSave.
            row.AcceptChanges();
            if (entity.MarkedForDeletion == true)
            {
                row.Delete();
            }
            else
            {
                if (entity.ID == 0)
                {
                    // A new row is marked Added so the adapter runs the insert command for it; an
                    // existing row is marked Modified below so the update command runs instead.
                    row.SetAdded();
                }
                else
                {
                    row.SetModified();
                }
            }
            return rowIndex;
        }

		#endregion
    }
}
