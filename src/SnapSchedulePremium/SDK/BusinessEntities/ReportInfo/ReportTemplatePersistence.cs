using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;
using ReportTemplateSchema = TORSATRA.SnapSchedulePremium.SDK.Schema.ReportTemplate;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ReportInfo
{
    /// <summary>
    /// Per-thread data access for ReportTemplate rows. Reads go through a cached dictionary keyed
    /// by ID and are handed out as clones. Saves go through a DataTable whose row states choose
    /// insert, update or delete, or through SqlBulkCopy for large sets of new templates.
    /// </summary>
    internal class ReportTemplatePersistence : BaseEntityPersistence
    {
        // 4.6.0, PERF, MEM -- Changed entity data dictionary caching to a per-thread basis to prevent memory leaks (see SDDR issue '000011 Memory Leak and Poor Performance' for more info)
        [ThreadStatic]
        private static ReportTemplatePersistence instance;

        #region Properties

        // 4.6.0, PERF, MEM -- Changed entity data dictionary caching to a per-thread basis to prevent memory leaks (see SDDR issue '000011 Memory Leak and Poor Performance' for more info)
        //
        // Entities returned from this dictionary should be cloned (except on internal methods) to protect the version from being accidentally updated
        private Dictionary<int, ReportTemplate> dictionary;

        /// <summary>
        /// Each thread gets its own instance, and with it its own dictionary, built on first access
        /// from that thread.
        /// </summary>
        public static ReportTemplatePersistence Instance
        {
            get
            {
                if( instance == null )
                {
                    instance = new ReportTemplatePersistence();
                }

                return instance;
            }
        }

        // 4.6.0, PERF, MEM -- Added "kill instance" functionality to avoid having memory leaks that can't be cleaned up from persistence instances that had a initalized static instance variable.
        public static void KillInstance()
        {
            // This clears only the calling thread's instance. The next Instance call on this
            // thread starts with no dictionary, so the next read reloads the whole table.
            if( instance != null )
            {
                instance = null;
            }
        }

        private bool UseDictionary
        {
            get { return true; }   // this is no longer a configurable setting
        }

        #endregion

        #region Dictionary Methods

        /// <summary>
        /// The returned dictionary is the live cache, so callers outside this class should clone
        /// entries before handing them out. A reload replaces the reference rather than editing the
        /// old dictionary.
        /// </summary>
        private Dictionary<int, ReportTemplate> GetDictionary( ConnectionWrapper connection )
        {
            if( !this.UseDictionary )
            {
                ArgumentValidation.Fail( "Flag this.UseDictionary is set to false yet the GetDictionary method was called." );
            }

            // check the database to see if the dictionary is out of date -- if needed, update the entire thing

            if( CheckIfDictionaryNeedsRefreshing( ReportTemplateSchema.LastUpdated ) || this.dictionary == null )
            {
                this.dictionary = ReadDictionary( connection );
            }

            return this.dictionary;
        }

        private Dictionary<int, ReportTemplate> ReadDictionary( ConnectionWrapper connection )
        {
            // An ID of 0 and an empty field name leave out the WHERE clause, so every row is read.
            return ReadDictionary( connection, 0, String.Empty, String.Empty );
        }

        private Dictionary<int, ReportTemplate> ReadDictionary( ConnectionWrapper connection, int id )
        {
            return ReadDictionary( connection, id, String.Empty, String.Empty );
        }

        private Dictionary<int, ReportTemplate> ReadDictionary( ConnectionWrapper connection, string parentIDFieldName, List<int> parentIDList )
        {
            string parentIDListString = String.Empty;

            foreach( int parentID in parentIDList )
            {
                if( parentIDListString.Length > 0 )
                {
                    parentIDListString += ", ";
                }

                // This builds a list such as "3, 7, 12" for the IN clause.
                parentIDListString += Formatter.FormatInteger( parentID );
            }

            return ReadDictionary( connection, 0, parentIDFieldName, parentIDListString );
        }

        private Dictionary<int, ReportTemplate> ReadDictionary( ConnectionWrapper connection, int id, string parentIDFieldName, string parentIDListString )
        {
            Dictionary<int, ReportTemplate> dictionary;
            string commandText = String.Empty;

            commandText += "SELECT * FROM [ReportTemplate] ";

            // A nonzero ID takes precedence over the parent filter.
            if( id != 0 )
            {
                commandText += "WHERE [ReportTemplate].ID = @id ";
            }
            else if( parentIDFieldName.Length > 0 )
            {
                // Doubling ']' keeps the field name within its bracket quoting. The ID list is
                // inserted as text.
                commandText += String.Format( "WHERE [ReportTemplate].[{0}] IN ({1}) ", parentIDFieldName.Replace( "]", "]]" ), parentIDListString );
            }

            CommandWrapper command = Sql.CreateCommand( commandText, connection );

            if( id != 0 )
            {
                command.AddParameter( "@id", SqlDbType.Int ).Value = id;
            }

            DataSet dataSet = Sql.ExecuteDataSet( command );

            dictionary = new Dictionary<int, ReportTemplate>();

            // pass the opened connection so the linked entities are read on it
            PopulateDictionary( dictionary, connection, Sql.GetTable( dataSet, 0 ) );

            return dictionary;
        }

        internal void PopulateDictionary( Dictionary<int, ReportTemplate> dictionary, ConnectionWrapper connection, DataTable table )
        {
            if( table != null )
            {
                ReportTemplate entity;

                foreach( DataRow row in table.Rows )
                {
                    entity = new ReportTemplate();

                    entity.ID = Sql.ReadInt( row, ReportTemplateSchema.ID );
                    entity.Name = Sql.ReadString( row, ReportTemplateSchema.Name );
                    entity.Description = Sql.ReadString( row, ReportTemplateSchema.Description );
                    // Each row reads its template type through DefinitionPersistence on the same
                    // connection.
                    entity.TemplateType = DefinitionPersistence.Instance.Read( connection, Sql.ReadInt( row, ReportTemplateSchema.TemplateType_DefID ) );
                    entity.IsActive = Sql.ReadBoolean( row, ReportTemplateSchema.IsActive );
                    entity.IsDefault = Sql.ReadBoolean( row, ReportTemplateSchema.IsDefault );
                    entity.FileData = Sql.ReadString( row, ReportTemplateSchema.FileData );
                    entity.DefaultFileData = Sql.ReadString( row, ReportTemplateSchema.DefaultFileData );
                    entity.DateCreated = Sql.ReadDateTime( row, ReportTemplateSchema.DateCreated );
                    entity.LastUpdated = Sql.ReadDateTime( row, ReportTemplateSchema.LastUpdated );
                    entity.DBRowVersion = Sql.ReadBinary( row, ReportTemplateSchema.DBRowVersion );

                    // This is cleared after all assignments so a freshly loaded entity counts as
                    // unchanged.
                    entity.IsDirty = false;

                    // When a result set holds the same ID twice, the first row is kept.
                    if( !dictionary.ContainsKey( entity.ID ) )
                    {
                        dictionary.Add( entity.ID, entity );
                    }
                }
            }
        }

        #endregion

        #region Read Methods

        /// <summary>
        /// This never returns null. An ID of 0 or an ID not in the table gives a new entity whose
        /// ID is 0.
        /// </summary>
        internal ReportTemplate Read( ConnectionWrapper connection, int id )
        {
            ReportTemplate entity = new ReportTemplate();

            // Note:
            // I debated returning a null on a record not found.  I've chosen not to in order to reduce complexity in calling code
            // (you can always check the ID on the return = 0 to see if it wasn't loaded).  If you think otherwise, then remove the
            // the if statement checking for id != 0.

            if( id != 0 )
            {
                if( this.UseDictionary )
                {
                    Dictionary<int, ReportTemplate> dictionary = GetDictionary( connection );
                    
                    if( dictionary.ContainsKey( id ) )
                    {
                        // The clone keeps callers from editing the cached entity. The template
                        // type is read again so the copy gets the current definition, and the
                        // dirty flag is cleared after that assignment.
                        entity = dictionary[ id ].Clone();
                        entity.TemplateType = DefinitionPersistence.Instance.Read( connection, entity.TemplateType.ID );
                        entity.IsDirty = false;
                    }
                }
                else
                {
                    Dictionary<int, ReportTemplate> dictionary = ReadDictionary( connection, id );

                    if( dictionary.ContainsKey( id ) )
                    {
                        entity = dictionary[ id ];
                    }
                }
            }

            return entity;
        }

        internal List<ReportTemplate> ReadAll( ConnectionWrapper connection )
        {
            List<ReportTemplate> entities = new List<ReportTemplate>();

            if( this.UseDictionary )
            {
                Dictionary<int, ReportTemplate> dictionary = GetDictionary( connection );

                foreach( ReportTemplate cachedEntity in dictionary.Values )
                {
                    ReportTemplate entity = cachedEntity.Clone();
                    // Same steps as Read: clone, re-read the template type, then clear the dirty
                    // flag.
                    entity.TemplateType = DefinitionPersistence.Instance.Read( connection, entity.TemplateType.ID );
                    entity.IsDirty = false;

                    entities.Add( entity );
                }
            }
            else
            {
                Dictionary<int, ReportTemplate> dictionary = ReadDictionary( connection );

                // 4.4.20, 18288, 18289 -- Added missing typecast.
                entities.AddRange( ((Dictionary<int, ReportTemplate>) dictionary).Values );
            }

            return entities;
        }

        internal void Populate( ReportTemplate entity, ConnectionWrapper connection, DataRow row )
        {
            ArgumentValidation.CheckNull( row, "row" );

            entity.ID = Sql.ReadInt( row, ReportTemplateSchema.ID );
            entity.Name = Sql.ReadString( row, ReportTemplateSchema.Name );
            entity.Description = Sql.ReadString( row, ReportTemplateSchema.Description );
            entity.TemplateType = DefinitionPersistence.Instance.Read( connection, Sql.ReadInt( row, ReportTemplateSchema.TemplateType_DefID ) );
            entity.IsActive = Sql.ReadBoolean( row, ReportTemplateSchema.IsActive );
            entity.IsDefault = Sql.ReadBoolean( row, ReportTemplateSchema.IsDefault );
            entity.FileData = Sql.ReadString( row, ReportTemplateSchema.FileData );
            entity.DefaultFileData = Sql.ReadString( row, ReportTemplateSchema.DefaultFileData );
            entity.DateCreated = Sql.ReadDateTime( row, ReportTemplateSchema.DateCreated );
            entity.LastUpdated = Sql.ReadDateTime( row, ReportTemplateSchema.LastUpdated );
            entity.DBRowVersion = Sql.ReadBinary( row, ReportTemplateSchema.DBRowVersion );
            entity.IsDirty = false;
        }

        /// <summary>
        /// Same as Populate, but it leaves TemplateType as it is and needs no connection.
        /// </summary>
        internal void PopulateNoChildren( ReportTemplate entity, DataRow row )
        {
            ArgumentValidation.CheckNull( row, "row" );

            entity.ID = Sql.ReadInt( row, ReportTemplateSchema.ID );
            entity.Name = Sql.ReadString( row, ReportTemplateSchema.Name );
            entity.Description = Sql.ReadString( row, ReportTemplateSchema.Description );
            entity.IsActive = Sql.ReadBoolean( row, ReportTemplateSchema.IsActive );
            entity.IsDefault = Sql.ReadBoolean( row, ReportTemplateSchema.IsDefault );
            entity.FileData = Sql.ReadString( row, ReportTemplateSchema.FileData );
            entity.DefaultFileData = Sql.ReadString( row, ReportTemplateSchema.DefaultFileData );
            entity.DateCreated = Sql.ReadDateTime( row, ReportTemplateSchema.DateCreated );
            entity.LastUpdated = Sql.ReadDateTime( row, ReportTemplateSchema.LastUpdated );
            entity.DBRowVersion = Sql.ReadBinary( row, ReportTemplateSchema.DBRowVersion );
            entity.IsDirty = false;
        }

        #endregion

        #region Save Methods

        /// <summary>
        /// A single entity never reaches the bulk copy path, which needs at least 50.
        /// </summary>
        internal bool Save( ConnectionWrapper connection, ReportTemplate entity )
        {
            List<ReportTemplate> entities = new List<ReportTemplate>();
            entities.Add( entity );

            return BulkSave( connection, entities );
        }

        internal bool BulkSave( ConnectionWrapper connection, List<ReportTemplate> entities )
        {
            bool success = true;

            if( success )
            {
                if( IsBulkInsertable( entities ) )
                {
                    success &= BulkInsert( connection, entities );
                }
                else
                {
                    // updateDictionary is keyed by the row's position in dataTable, which the
                    // RowIndex column carries through the save.
                    Dictionary<int, ReportTemplate> updateDictionary = new Dictionary<int, ReportTemplate>();
                    List<int> deletedIDList = new List<int>();
                    DataTable dataTable = CreateBatchDataTable();

                    foreach( ReportTemplate entity in entities )
                    {
                        // Rows are batched for three cases: new and not deleted (insert), existing
                        // and deleted (delete), and existing and dirty (update). A new entity
                        // marked for deletion and an unchanged existing one get no row.
                        if( ( entity.ID == 0 && !entity.MarkedForDeletion ) || ( entity.ID != 0 && entity.MarkedForDeletion ) || ( entity.ID != 0 && !entity.MarkedForDeletion && entity.IsDirty ) )
                        {
                            // Once an ID is queued for deletion, later entities with the same ID
                            // are skipped. IDs queued for insert or update are not tracked here.
                            if( !deletedIDList.Contains( entity.ID ) )
                            {
                                // 4.3.1, 14662 -- I reordered the next two lines because the dog doo in v.4.3.0 used to cause the update dictionary to blow up because the
                                // primary key didn't have the matching row index in it.
                                int rowIndex = AddBatchDataTableRow( dataTable, entity );
                                updateDictionary.Add( rowIndex, entity );
                                if( entity.MarkedForDeletion )
                                {
                                    deletedIDList.Add( entity.ID );
                                }
                            }
                        }
                    }

                    // With no qualifying entities nothing is written, no log is started and the
                    // cache timestamp is not reset. The method still returns true.
                    if( updateDictionary.Count > 0 )
                    {
                        AdapterWrapper adapter = Sql.CreateAdapter( dataTable );
                        adapter.SetInsertCommand( GenerateBatchInsertCommand( connection ) );
                        adapter.SetUpdateCommand( GenerateBatchUpdateCommand( connection ) );
                        adapter.SetDeleteCommand( GenerateBatchDeleteCommand( connection ) );
                        success &= Sql.ExecuteAdapter( adapter );

                        // When the adapter reports failure, entity IDs and dirty flags stay as
                        // they were and nothing is logged.
                        if( success )
                        {
                            // 4.3.10, 15848 -- Added logic to prevent the activity log from doing inserts when there isn't anything to insert in the saved changes.
                            //  For normal saves in the UI that are seemingly successful but don't have any updates (ex. saving a resource group), we shouldn't be logging any activity log entries
                            if( this.RecordActivity )
                            {
                                StartActivityLog();
                            }

                            foreach( DataRow row in dataTable.Rows )
                            {
                                // Note:
                                // Updating rows inside the dictionary (either the id or the IsDirty) will also update the object
                                // that this object is bound to (I inexplicably couldn't detach them) for it to apply the updated values

                                if( !row.HasErrors )
                                {
                                    // get the row index and use it to get the index from the updateDictionary
                                    int rowIndex = Sql.ReadInt( row, BaseEntityPersistence.BatchTableSchema.RowIndex );

                                    if( updateDictionary.ContainsKey( rowIndex ) )
                                    {
                                        // 4.3.10, 15848 -- Added logic to prevent the activity log from doing inserts when there isn't anything to insert in the saved changes.
                                        //  For normal saves in the UI that are seemingly successful but don't have any updates (ex. saving a resource group), we shouldn't be logging any activity log entries
                                        if( this.RecordActivity )
                                        {
                                            // This must run before the ID is overwritten below. It
                                            // passes the entity's old ID (0 for an insert) along
                                            // with the ID read back from the row.
                                            AddActivityLogEntry( updateDictionary[ rowIndex ], "ReportTemplate", updateDictionary[ rowIndex ].ID, Sql.ReadInt( row, ReportTemplateSchema.ID ) );
                                        }

                                        // update the IDs on the entity objects and set it to not be dirty

                                        updateDictionary[ rowIndex ].ID = Sql.ReadInt( row, ReportTemplateSchema.ID );
                                        updateDictionary[ rowIndex ].IsDirty = false;
                                    }
                                    else
                                    {
                                        // Every row was added together with its key, so a missing
                                        // key means the table and the map are out of step.
                                        ArgumentValidation.Fail( "The dictionary [updateDictionary] does not contain a key for rowIndex [{0}].", rowIndex );
                                    }
                                }
                                else if( row.RowState == DataRowState.Deleted )
                                {
                                    // alternate handling for deleted rows
                                    // check the deletedIDList for the objects the close out in the activity log
                                    int deletedID = Sql.ReadInt( row, ReportTemplateSchema.ID, DataRowVersion.Original );
                                    // IDs removed here are left out of the deleted-record log
                                    // written below.
                                    if( deletedIDList.Contains( deletedID ) )
                                    {
                                        deletedIDList.Remove( deletedID );
                                    }
                                }
                            }

                            // 4.3.10, 15848 -- Added logic to prevent the activity log from doing inserts when there isn't anything to insert in the saved changes.
                            //  For normal saves in the UI that are seemingly successful but don't have any updates (ex. saving a resource group), we shouldn't be logging any activity log entries
                            if( this.RecordActivity )
                            {
                                // Deletions are logged from the input list after the row loop,
                                // with the entity's ID given as both the old and the new ID.
                                foreach( ReportTemplate entity in entities )
                                {
                                    if( entity.MarkedForDeletion )
                                    {
                                        AddActivityLogEntry( entity, "ReportTemplate", entity.ID, entity.ID );
                                    }
                                }

                                success &= SaveActivityLog( connection );
                            }

                            // This runs whether or not activity is recorded.
                            success &= CreateDeletedDatabaseUpdatedLogRecords( connection, "ReportTemplate", deletedIDList );

                            // if we're using a dictionary for this class instance, update the last refreshed timestamp to be after the datbase was updated
                            if( this.UseDictionary )
                            {
                                ResetDictionaryLastRefreshed();
                            }
                        }
                    }
                }
            }

            return success;
        }

        #endregion

        #region Bulk Save Methods

        private bool BulkInsert( ConnectionWrapper connection, List<ReportTemplate> entities )
        {
            bool success = true;
            // This is read before the copy so the new rows can be found as the IDs above it.
            int lastID = GetMaxID( connection, "ReportTemplate" );

            if( success )
            {
                DataTable dataTable = CreateBatchDataTable();
                foreach( ReportTemplate entity in entities )
                {
                    AddBatchDataTableRow( dataTable, entity );
                }

                // remove the column so that it doesn't conflict with the target database
                dataTable.Columns.Remove( "RowIndex" );

                // With SqlBulkCopyOptions.Default the server assigns identity values, so the zero
                // IDs in the mapped ID column do not reach the table. The copy uses the
                // transaction from TransactionWrapper so it is part of the same unit of work.
                using( SqlBulkCopy sqlBulkCopy = new SqlBulkCopy( connection.Connection, SqlBulkCopyOptions.Default, TransactionWrapper.GetTransaction() ) )
                {
                    // The timeout is in seconds.
                    sqlBulkCopy.BulkCopyTimeout = 180;
                    sqlBulkCopy.DestinationTableName = "ReportTemplate";

                    // create the column mappings so the rows map to the right columns in the database
                    sqlBulkCopy.ColumnMappings.Add( ReportTemplateSchema.ID.Name, ReportTemplateSchema.ID.Name );
                    sqlBulkCopy.ColumnMappings.Add( ReportTemplateSchema.Name.Name, ReportTemplateSchema.Name.Name );
                    sqlBulkCopy.ColumnMappings.Add( ReportTemplateSchema.Description.Name, ReportTemplateSchema.Description.Name );
                    sqlBulkCopy.ColumnMappings.Add( ReportTemplateSchema.TemplateType_DefID.Name, ReportTemplateSchema.TemplateType_DefID.Name );
                    sqlBulkCopy.ColumnMappings.Add( ReportTemplateSchema.IsActive.Name, ReportTemplateSchema.IsActive.Name );
                    sqlBulkCopy.ColumnMappings.Add( ReportTemplateSchema.IsDefault.Name, ReportTemplateSchema.IsDefault.Name );
                    sqlBulkCopy.ColumnMappings.Add( ReportTemplateSchema.FileData.Name, ReportTemplateSchema.FileData.Name );
                    sqlBulkCopy.ColumnMappings.Add( ReportTemplateSchema.DefaultFileData.Name, ReportTemplateSchema.DefaultFileData.Name );

                    sqlBulkCopy.WriteToServer( dataTable );
                    sqlBulkCopy.Close();
                }

                // verify that the all records saved properly by count
                {
                    int newMaxID = GetMaxID( connection, "ReportTemplate" );
                    // The check expects the new rows to have taken the IDs right above lastID. For
                    // example, lastID 120 and 60 entities must give a new maximum of 180. Any
                    // other value returns false and leaves the entities' IDs and dirty flags as
                    // they were, such as when another insert lands in between.
                    success = ( ( lastID + entities.Count ) == newMaxID );
                }
            }

            if( success )
            {
                // 4.3.10, 15848 -- Added logic to prevent the activity log from doing inserts when there isn't anything to insert in the saved changes.
                //  For normal saves in the UI that are seemingly successful but don't have any updates (ex. saving a resource group), we shouldn't be logging any activity log entries
                if( this.RecordActivity )
                {
                    StartActivityLog();
                }

                for( int index = 0; index < entities.Count; index++ )
                {
                    // IDs are handed out in list order, so with lastID 120 the first entity gets
                    // 121 and the sixtieth gets 180.
                    int id = lastID + index + 1;

                    // 4.3.10, 15848 -- Added logic to prevent the activity log from doing inserts when there isn't anything to insert in the saved changes.
                    //  For normal saves in the UI that are seemingly successful but don't have any updates (ex. saving a resource group), we shouldn't be logging any activity log entries
                    if( this.RecordActivity )
                    {
                        // This is logged before the ID is overwritten, so the entry carries the
                        // old ID of 0 and the new one.
                        AddActivityLogEntry( entities[ index ], "ReportTemplate", entities[ index ].ID, id );
                    }

                    entities[ index ].ID = id;
                    entities[ index ].IsDirty = false;
                }

                // 4.3.10, 15848 -- Added logic to prevent the activity log from doing inserts when there isn't anything to insert in the saved changes.
                //  For normal saves in the UI that are seemingly successful but don't have any updates (ex. saving a resource group), we shouldn't be logging any activity log entries
                if( this.RecordActivity )
                {
                    success &= SaveActivityLog( connection );
                }
            }

            // if we're using a dictionary for this class instance, update the last refreshed timestamp to be after the datbase was updated
            if( this.UseDictionary )
            {
                // This runs even when the count check failed.
                ResetDictionaryLastRefreshed();
            }
            
            return success;
        }

        /// <summary>
        /// Bulk copy is used only for 50 or more entities that are all new and none marked for
        /// deletion. A single existing or deleted entity sends the whole list through the batch
        /// path.
        /// </summary>
        private bool IsBulkInsertable( List<ReportTemplate> entities )
        {
            if( entities.Count < 50 )
            {
                return false;
            }

            foreach( ReportTemplate entity in entities )
            {
                if( entity.ID != 0 || entity.MarkedForDeletion )
                {
                    return false;
                }
            }

            return true;
        }

        #endregion

        #region Activity Log Methods

        private bool RecordActivity
        {
            get { return true; }
        }

        #endregion

        #region Updatable Data Table Methods

        /// <summary>
        /// LastUpdated is set by the server, and DateCreated is not touched.
        /// </summary>
        private CommandWrapper GenerateBatchUpdateCommand( ConnectionWrapper connection )
        {
            string commandText =
            "UPDATE [ReportTemplate] SET " +
            "   Name = @name, " +
            "   Description = @description, " +
            "   TemplateType_DefID = @templateType_DefID, " +
            "   IsActive = @isActive, " +
            "   IsDefault = @isDefault, " +
            "   FileData = @fileData, " +
            "   DefaultFileData = @defaultFileData, " +
            "   LastUpdated = getdate() " +
            "WHERE ID = @id";

            CommandWrapper command = Sql.CreateCommand( commandText, connection );
            Sql.SetParameterSourceColumn( command, "@name", ReportTemplateSchema.Name );
            Sql.SetParameterSourceColumn( command, "@description", ReportTemplateSchema.Description );
            Sql.SetParameterSourceColumn( command, "@templateType_DefID", ReportTemplateSchema.TemplateType_DefID );
            Sql.SetParameterSourceColumn( command, "@isActive", ReportTemplateSchema.IsActive );
            Sql.SetParameterSourceColumn( command, "@isDefault", ReportTemplateSchema.IsDefault );
            Sql.SetParameterSourceColumn( command, "@fileData", ReportTemplateSchema.FileData );
            Sql.SetParameterSourceColumn( command, "@defaultFileData", ReportTemplateSchema.DefaultFileData );
            Sql.SetParameterSourceColumn( command, "@id", ReportTemplateSchema.ID );
            // No values are read back for updated rows, so the row keeps the ID it was given.
            command.Command.UpdatedRowSource = UpdateRowSource.None;

            return command;
        }

        /// <summary>
        /// Both dates come from the server clock.
        /// </summary>
        private CommandWrapper GenerateBatchInsertCommand( ConnectionWrapper connection )
        {
            string commandText =
            "INSERT INTO [ReportTemplate] (" +
            "   Name, " +
            "   Description, " +
            "   TemplateType_DefID, " +
            "   IsActive, " +
            "   IsDefault, " +
            "   FileData, " +
            "   DefaultFileData, " +
            "   LastUpdated, " +
            "   DateCreated" +
            ") VALUES\t" +
            "( " +
            "   @name, " +
            "   @description, " +
            "   @templateType_DefID, " +
            "   @isActive, " +
            "   @isDefault, " +
            "   @fileData, " +
            "   @defaultFileData, " +
            "   getdate(), " +
            "   getdate()" +
            ") SET @id = SCOPE_IDENTITY() ";

            CommandWrapper command = Sql.CreateCommand( commandText, connection );
            Sql.SetParameterSourceColumn( command, "@name", ReportTemplateSchema.Name );
            Sql.SetParameterSourceColumn( command, "@description", ReportTemplateSchema.Description );
            Sql.SetParameterSourceColumn( command, "@templateType_DefID", ReportTemplateSchema.TemplateType_DefID );
            Sql.SetParameterSourceColumn( command, "@isActive", ReportTemplateSchema.IsActive );
            Sql.SetParameterSourceColumn( command, "@isDefault", ReportTemplateSchema.IsDefault );
            Sql.SetParameterSourceColumn( command, "@fileData", ReportTemplateSchema.FileData );
            Sql.SetParameterSourceColumn( command, "@defaultFileData", ReportTemplateSchema.DefaultFileData );
            Sql.SetParameterSourceColumn( command, "@id", ReportTemplateSchema.ID, ParameterDirection.Output );
            // OutputParameters copies @id, set from SCOPE_IDENTITY, into the row's ID column,
            // which is where the result loop reads the new ID.
            command.Command.UpdatedRowSource = UpdateRowSource.OutputParameters;

            return command;
        }

        private CommandWrapper GenerateBatchDeleteCommand( ConnectionWrapper connection )
        {
            // Rows are matched on ID only.
            string commandText = "DELETE FROM [ReportTemplate] WHERE ID = @id ";

            CommandWrapper command = Sql.CreateCommand( commandText, connection );
            Sql.SetParameterSourceColumn( command, "@id", ReportTemplateSchema.ID );
            command.Command.UpdatedRowSource = UpdateRowSource.None;

            return command;
        }

        /// <summary>
        /// Column names must match the schema names used by the bulk copy mappings and the
        /// parameter source columns.
        /// </summary>
        private DataTable CreateBatchDataTable()
        {
            DataTable dataTable = new DataTable();

            // create a virtual column to map the rowindex so changes will update the dictionary with the correct ID
            Sql.AddColumn( dataTable, BaseEntityPersistence.BatchTableSchema.RowIndex );

            Sql.AddColumn( dataTable, ReportTemplateSchema.ID );
            Sql.AddColumn( dataTable, ReportTemplateSchema.Name );
            Sql.AddColumn( dataTable, ReportTemplateSchema.Description );
            Sql.AddColumn( dataTable, ReportTemplateSchema.TemplateType_DefID );
            Sql.AddColumn( dataTable, ReportTemplateSchema.IsActive );
            Sql.AddColumn( dataTable, ReportTemplateSchema.IsDefault );
            Sql.AddColumn( dataTable, ReportTemplateSchema.FileData );
            Sql.AddColumn( dataTable, ReportTemplateSchema.DefaultFileData );

            return dataTable;
        }

        private int AddBatchDataTableRow( DataTable batchDataTable, ReportTemplate entity )
        {
            // This is the row's position before it is added, so the first row gets 0, the second
            // 1, and so on.
            int rowIndex = batchDataTable.Rows.Count;

            DataRow newRow = batchDataTable.NewRow();

            // write the row index so the ids can be gotten after the save
            Sql.Write( newRow, BaseEntityPersistence.BatchTableSchema.RowIndex, rowIndex );

            Sql.Write( newRow, ReportTemplateSchema.ID, entity.ID );
            Sql.Write( newRow, ReportTemplateSchema.Name, entity.Name );
            Sql.Write( newRow, ReportTemplateSchema.Description, entity.Description );
            // TemplateType must be set, since its ID is what gets written.
            Sql.Write( newRow, ReportTemplateSchema.TemplateType_DefID, entity.TemplateType.ID );
            Sql.Write( newRow, ReportTemplateSchema.IsActive, entity.IsActive );
            Sql.Write( newRow, ReportTemplateSchema.IsDefault, entity.IsDefault );
            Sql.Write( newRow, ReportTemplateSchema.FileData, entity.FileData );
            Sql.Write( newRow, ReportTemplateSchema.DefaultFileData, entity.DefaultFileData );

            batchDataTable.Rows.Add( newRow );
            // Accepting the row first makes it Unchanged. SetAdded and SetModified require that
            // state, and Delete then marks the row Deleted instead of dropping it from the table
            // as it would an Added row.
            newRow.AcceptChanges();

            if( entity.MarkedForDeletion )
            {
                // A deleted row keeps its Original version, so its ID can still be read with
                // DataRowVersion.Original after the save.
                newRow.Delete();
            }
            else if( entity.ID == 0 )
            {
                newRow.SetAdded();
            }
            else
            {
                newRow.SetModified();
            }

            return rowIndex;
        }

        #endregion
    }
}
