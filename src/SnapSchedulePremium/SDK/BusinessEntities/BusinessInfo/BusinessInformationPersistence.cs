/*
 * Loads and saves business information records in a SQL Server table, each with one contact record
 * and an overtime policy reference. Reads go through a per-thread singleton that keeps every row
 * in an ID-keyed dictionary, rebuilds it whenever the base class says the LastUpdated data needs
 * refreshing, and hands callers clones. BulkSave runs three phases in order: contact records of
 * entities being kept are saved first so their IDs exist, then the business rows are written, and
 * then contact records of deleted entities are deleted. Rows are written by SqlBulkCopy when 50 or
 * more new entities arrive, otherwise by a data adapter batch over a DataTable. After a successful
 * write, new IDs are copied back, IsDirty is cleared, activity log entries are saved and the
 * cache's refresh record is reset.
 */
namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.BusinessInfo
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    
    using TORSATRA.Framework.SDK;
    using TORSATRA.SqlDriver.SDK;
    using BusinessInformationSchema = TORSATRA.SnapSchedulePremium.SDK.Schema.BusinessInformation;
    using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;
    
    /// <summary>A class representing the database logic for BusinessInformation.</summary>
    internal class BusinessInformationPersistence : BaseEntityPersistence
    {
        /// <summary>
        /// Cache of every row keyed by ID, filled by GetDictionary; it stays null until the first
        /// cached read and is replaced whole on each refresh.
        /// </summary>
        private Dictionary<int, BusinessInformation> dictionary;
        /// <summary>
        /// Because the field is thread-static, each thread gets its own instance and therefore its
        /// own cache, and the lazy creation below needs no lock.
        /// </summary>
        [ThreadStatic]
        private static BusinessInformationPersistence instance;

        /// <summary>
        /// Gets the only instance of this class.
        /// </summary>
        /// <value>The only instance of this class.</value>
        public static BusinessInformationPersistence Instance
        {
            get
            {
                if(instance == null)
                {
                    // Created on first access from the current thread; a later KillInstance on
                    // that thread makes the next access build a new one with an empty cache.
                    instance = new BusinessInformationPersistence();
                }
                return instance;
            }
        }

        /// <summary>
        /// Kills the single instance of this class.
        /// </summary>
        public static void KillInstance()
        {
            if(instance != null)
            {
                // Dropping the instance also drops its dictionary, so the next read on this thread
                // reloads from the database.
                instance = null;
            }
        }

        /// <summary>
        /// Selects between cached reads and direct queries in Read and ReadAll; it returns true
        /// here, so reads use the cache.
        /// </summary>
        private bool UseDictionary
        {
            get { return true; }
        }

        #region Dictionary Processing
        
        private Dictionary<int, BusinessInformation> GetDictionary(ConnectionWrapper connection)
        {
            if(!UseDictionary)
            {
                // Guard against calling the cache path when caching is turned off; the framework's
                // Fail call reports the message.
                ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
            }
            // Any refresh reloads all rows with no filter; the null test covers the first call,
            // before anything has been loaded.
            if(CheckIfDictionaryNeedsRefreshing(BusinessInformationSchema.LastUpdated) || dictionary == null)
            {
                dictionary = ReadDictionary(connection);
            }
            return dictionary;
        }
        
        private Dictionary<int, BusinessInformation> ReadDictionary(ConnectionWrapper connection)
        {
            // An id of 0 and an empty field name make the four-argument overload add no WHERE
            // clause, so every row is read.
            return ReadDictionary(connection, 0, String.Empty, String.Empty);
        }

        private Dictionary<int, BusinessInformation> ReadDictionary(ConnectionWrapper connection, int id)
        {
            // Loads just one row; the returned dictionary holds at most that ID.
            return ReadDictionary(connection, id, String.Empty, String.Empty);
        }
        
        private Dictionary<int, BusinessInformation> ReadDictionary(ConnectionWrapper connection, string parentIDFieldName, List<int> parentIDList)
        {
            // Joins the IDs into a comma list for an IN clause, e.g. 3, 7 and 9 give "3, 7, 9"; an
            // empty list gives an empty string.
            string parentIDListString = String.Empty;
            foreach(int parentID in parentIDList)
            {
                // The separator goes in front of each item after the first, so no trailing comma
                // is left.
                if(parentIDListString.Length > 0)
                {
                    parentIDListString += ", ";
                }
                parentIDListString += Formatter.FormatInteger(parentID);
            }
            
            return ReadDictionary(connection, 0, parentIDFieldName, parentIDListString);
        }
        
        private Dictionary<int, BusinessInformation> ReadDictionary(ConnectionWrapper connection, int id, string parentIDFieldName, string parentIDListString)
        {
            # region Create command
            
            // Builds one command text with two SELECT statements; table 0 of the result holds
            // business rows and table 1 the matching contact rows, filtered the same way so both
            // cover the same parents.
            string commandString = String.Empty;
            commandString += "SELECT * FROM [BusinessInformation] ";
            // A non-zero id takes precedence; the parent filter applies only when id is 0 and a
            // field name is given.
            if(id != 0)
            {
                commandString += "WHERE [BusinessInformation].ID = @id ";
            }
            else if(parentIDFieldName.Length > 0)
            {
                // Only @id is passed as a parameter; the field name and the ID list are written
                // into the command text as given.
                commandString += String.Format("WHERE [BusinessInformation].{0} IN ({1}) ", parentIDFieldName, parentIDListString);
            }
            
            
// The LEFT JOIN returns one contact row per business row, so a business row whose ContactInfoID
// matches no contact yields a contact row of nulls.
commandString += "; SELECT [ContactInfo].* FROM [BusinessInformation] LEFT JOIN [ContactInfo] ON [BusinessInformation].ContactInfoID = [ContactInfo].ID ";
            if(id != 0)
            {
                commandString += "WHERE [BusinessInformation].ID = @id ";
            }
            else if(parentIDFieldName.Length > 0)
            {
                commandString += String.Format("WHERE [BusinessInformation].{0} IN ({1}) ", parentIDFieldName, parentIDListString);
            }


            
            CommandWrapper command = Sql.CreateCommand(commandString, connection);
            if(id != 0)
            {
                // One parameter serves both statements, since both WHERE clauses use @id.
                command.AddParameter("@id", SqlDbType.Int).Value = id;
            }
            # endregion
            
            
            // The DataSet's table order follows statement order, which is what the table indexes 0
            // and 1 below rely on.
            DataSet dataSet = Sql.ExecuteDataSet(command);
            
            Dictionary<int, ContactInfo> dictionaryContactInfo = new Dictionary<int, ContactInfo>();
            // Contacts are built first so PopulateDictionary can attach them to their parents by
            // ContactInfoID.
            ContactInfoPersistence.Instance.PopulateDictionary(dictionaryContactInfo, connection, Sql.GetTable(dataSet, 1));
            
            Dictionary<int, BusinessInformation> dictionary = new Dictionary<int, BusinessInformation>();
            PopulateDictionary(dictionary, connection, Sql.GetTable(dataSet, 0), dictionaryContactInfo);
            return dictionary;
        }
        
        /// <summary>
        /// Maps each row of the table into a new entity and adds it under its ID; a null table
        /// leaves the dictionary unchanged, and later rows with an ID already present are dropped,
        /// so the first row for an ID wins.
        /// </summary>
        internal void PopulateDictionary(Dictionary<int, BusinessInformation> dictionary, ConnectionWrapper connection, DataTable table, Dictionary<int, ContactInfo> dictionaryContactInfo)
        {
            if(table != null)
            {
                foreach(DataRow dataRow in table.Rows)
                {
                    BusinessInformation businessInformation = new BusinessInformation();
                    
                    businessInformation.ID = Sql.ReadInt(dataRow, BusinessInformationSchema.ID);
                    businessInformation.Name = Sql.ReadString(dataRow, BusinessInformationSchema.Name);
                    // A ContactInfoID with no loaded contact gets a new blank ContactInfo instead
                    // of null, so code that reads ContactInfo.ID later always has an object.
                    businessInformation.ContactInfo = dictionaryContactInfo.ContainsKey(Sql.ReadInt(dataRow, BusinessInformationSchema.ContactInfoID)) ? dictionaryContactInfo[Sql.ReadInt(dataRow, BusinessInformationSchema.ContactInfoID)] : new ContactInfo();
                    // Only the policy's ID is taken from the row; the policy itself is built from
                    // that ID alone here.
                    businessInformation.OvertimePayPolicy = new OvertimePayPolicy(Sql.ReadInt(dataRow, BusinessInformationSchema.OvertimePayPolicyID));
                    businessInformation.FederalTaxIDNumber = Sql.ReadString(dataRow, BusinessInformationSchema.FederalTaxIDNumber);
                    businessInformation.WorkWeekStartDay = Sql.ReadInt(dataRow, BusinessInformationSchema.WorkWeekStartDay);
                    businessInformation.CalendarWeekStartDay = Sql.ReadInt(dataRow, BusinessInformationSchema.CalendarWeekStartDay);
                    businessInformation.VisibleDayMask = Sql.ReadInt(dataRow, BusinessInformationSchema.VisibleDayMask);
                    businessInformation.MinimumRestDuration = Sql.ReadInt(dataRow, BusinessInformationSchema.MinimumRestDuration);
                    businessInformation.NotesColorValue = Sql.ReadInt(dataRow, BusinessInformationSchema.NotesColorValue);
                    businessInformation.ShiftRequirementSkillCalculationMethodValue = Sql.ReadInt(dataRow, BusinessInformationSchema.ShiftRequirementSkillCalculationMethodValue);
                    // The options are kept in one text column and rebuilt by
                    // ScheduleValidationOptions.Deserialize.
                    businessInformation.ScheduleValidationOptions = ScheduleValidationOptions.Deserialize(Sql.ReadString(dataRow, BusinessInformationSchema.ScheduleValidationOptionsXML));
                    businessInformation.DateCreated = Sql.ReadDateTime(dataRow, BusinessInformationSchema.DateCreated);
                    businessInformation.LastUpdated = Sql.ReadDateTime(dataRow, BusinessInformationSchema.LastUpdated);
                    businessInformation.DBRowVersion = Sql.ReadBinary(dataRow, BusinessInformationSchema.DBRowVersion);
                    // Values just read match the database, so the entity starts clean and a later
                    // save skips it unless it is changed.
                    businessInformation.IsDirty = false;
                    
                    // Duplicate IDs keep the first row, which also keeps Add from throwing on a
                    // repeated key.
                    if(!dictionary.ContainsKey(businessInformation.ID))
                    {
                        dictionary.Add(businessInformation.ID, businessInformation);
                    }
                }
            }
        }
        # endregion
        
        #region Public Interface
        
        /// <summary>Reads an instance of BusinessInformation.</summary>
        /// <param name="connection">The connection.</param>
        /// <param name="id">The iD.</param>
        /// <returns>Returns an instance of BusinessInformation populated from the database.</returns>
        internal BusinessInformation Read(ConnectionWrapper connection, int id)
        {
            // Starts with a blank entity so callers get a non-null result when id is 0 or no row
            // has that ID.
            BusinessInformation businessInformation = new BusinessInformation();
            
            if(id != 0)
            {
                if(UseDictionary)
                {
                    Dictionary<int, BusinessInformation> dictionary = GetDictionary(connection);
                    if(dictionary.ContainsKey(id))
                    {
                        // A clone is returned so a caller's edits do not change the cached copy
                        // that later reads share; the clone is marked clean.
                        businessInformation = dictionary[id].Clone();
                        businessInformation.IsDirty = false;
                    }
                }
                else
                {
                    Dictionary<int, BusinessInformation> dictionary = ReadDictionary(connection, id);
                    if(dictionary.ContainsKey(id))
                    {
                        // In the uncached path the dictionary is built for this call only, so its
                        // entity is returned without cloning.
                        businessInformation = dictionary[id];
                    }
                }
            }
            return businessInformation;
        }
        
        /// <summary>This method reads all BusinessInformation.</summary>
        /// <param name="connection">The connection.</param>
        /// <returns>Returns a list of BusinessInformation.</returns>
        internal List<BusinessInformation> ReadAll(ConnectionWrapper connection)
        {
            // Each cached entity is cloned for the same reason as in Read; the order follows the
            // dictionary's enumeration.
            List<BusinessInformation> list = new List<BusinessInformation>();
            
            if(UseDictionary)
            {
                Dictionary<int, BusinessInformation> dictionary = GetDictionary(connection);
                foreach(BusinessInformation businessInformation in dictionary.Values)
                {
                    BusinessInformation ob = businessInformation.Clone();
                    ob.IsDirty = false;
                    list.Add(ob);
                }
            }
            else
            {
                Dictionary<int, BusinessInformation> dictionary = ReadDictionary(connection);
                list.AddRange(dictionary.Values);
            }
            return list;
        }
        
        # endregion
        
        #region Instance Processing
        
        /// <summary>Populate an instance of BusinessInformation.</summary>
        /// <param name="entity">An instance of BusinessInformation.</param>
        /// <param name="connection">The connection.</param>
        /// <param name="row">The row.</param>
        internal void Populate(BusinessInformation entity, ConnectionWrapper connection, DataRow row)
        {
            // Unlike PopulateDictionary, this reads the contact through a separate
            // ContactInfoPersistence.Read call using the row's ContactInfoID.
            ArgumentValidation.CheckNull(row, "row");
            
            entity.ID = Sql.ReadInt(row, BusinessInformationSchema.ID);
            entity.Name = Sql.ReadString(row, BusinessInformationSchema.Name);
            entity.ContactInfo = ContactInfoPersistence.Instance.Read(connection, Sql.ReadInt(row, BusinessInformationSchema.ContactInfoID));
            // As in PopulateDictionary, only the policy's ID is taken from the row.
            entity.OvertimePayPolicy = new OvertimePayPolicy(Sql.ReadInt(row, BusinessInformationSchema.OvertimePayPolicyID));
            entity.FederalTaxIDNumber = Sql.ReadString(row, BusinessInformationSchema.FederalTaxIDNumber);
            entity.WorkWeekStartDay = Sql.ReadInt(row, BusinessInformationSchema.WorkWeekStartDay);
            entity.CalendarWeekStartDay = Sql.ReadInt(row, BusinessInformationSchema.CalendarWeekStartDay);
            entity.VisibleDayMask = Sql.ReadInt(row, BusinessInformationSchema.VisibleDayMask);
            entity.MinimumRestDuration = Sql.ReadInt(row, BusinessInformationSchema.MinimumRestDuration);
            entity.NotesColorValue = Sql.ReadInt(row, BusinessInformationSchema.NotesColorValue);
            entity.ShiftRequirementSkillCalculationMethodValue = Sql.ReadInt(row, BusinessInformationSchema.ShiftRequirementSkillCalculationMethodValue);
            entity.ScheduleValidationOptions = ScheduleValidationOptions.Deserialize(Sql.ReadString(row, BusinessInformationSchema.ScheduleValidationOptionsXML));
            entity.DateCreated = Sql.ReadDateTime(row, BusinessInformationSchema.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, BusinessInformationSchema.LastUpdated);
            entity.DBRowVersion = Sql.ReadBinary(row, BusinessInformationSchema.DBRowVersion);
            
            entity.IsDirty = false;
        }
        
        /// <summary>This method populates an instance of BusinessInformation without populating its children.</summary>
        /// <param name="entity">An instance of BusinessInformation.</param>
        /// <param name="row">The row.</param>
        internal void PopulateNoChildren(BusinessInformation entity, DataRow row)
        {
            // Sets the same scalar fields as Populate but leaves ContactInfo and OvertimePayPolicy
            // as the entity already had them.
            ArgumentValidation.CheckNull(row, "row");
            
            entity.ID = Sql.ReadInt(row, BusinessInformationSchema.ID);
            entity.Name = Sql.ReadString(row, BusinessInformationSchema.Name);
            entity.FederalTaxIDNumber = Sql.ReadString(row, BusinessInformationSchema.FederalTaxIDNumber);
            entity.WorkWeekStartDay = Sql.ReadInt(row, BusinessInformationSchema.WorkWeekStartDay);
            entity.CalendarWeekStartDay = Sql.ReadInt(row, BusinessInformationSchema.CalendarWeekStartDay);
            entity.VisibleDayMask = Sql.ReadInt(row, BusinessInformationSchema.VisibleDayMask);
            entity.MinimumRestDuration = Sql.ReadInt(row, BusinessInformationSchema.MinimumRestDuration);
            entity.NotesColorValue = Sql.ReadInt(row, BusinessInformationSchema.NotesColorValue);
            entity.ShiftRequirementSkillCalculationMethodValue = Sql.ReadInt(row, BusinessInformationSchema.ShiftRequirementSkillCalculationMethodValue);
            entity.ScheduleValidationOptions = ScheduleValidationOptions.Deserialize(Sql.ReadString(row, BusinessInformationSchema.ScheduleValidationOptionsXML));
            entity.DateCreated = Sql.ReadDateTime(row, BusinessInformationSchema.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, BusinessInformationSchema.LastUpdated);
            entity.DBRowVersion = Sql.ReadBinary(row, BusinessInformationSchema.DBRowVersion);
            
            entity.IsDirty = false;
        }
        
        /// <summary>This method writes an instance of BusinessInformation to the database.</summary>
        /// <param name="connection">The connection.</param>
        /// <param name="entity">The instance.</param>
        /// <returns>Returns true on success and false on failure.</returns>
        internal bool Save(ConnectionWrapper connection, BusinessInformation entity)
        {
            // Wraps the entity in a one-item list, so a single save always takes the batch path,
            // since IsBulkInsertable needs at least 50 entities.
            List<BusinessInformation> entities = new List<BusinessInformation>();
            entities.Add(entity);
            return BulkSave(connection, entities);
        }
        
        /// <summary>This method writes a list of BusinessInformation to the database.</summary>
        /// <param name="connection">The connection.</param>
        /// <param name="entities">The list of BusinessInformation.</param>
        internal bool BulkSave(ConnectionWrapper connection, List<BusinessInformation> entities)
        {
            // Each phase runs only if the previous ones succeeded, and &= keeps a false from any
            // step.
            bool success = true;
            
            # region ContactInfo persistence
            if(success)
            {
                List<ContactInfo> contactInfoList = new List<ContactInfo>();
                foreach(BusinessInformation parent in entities)
                {
                    // Contacts of entities being kept are saved before the parents because
                    // AddBatchDataTableRow writes ContactInfo.ID as the parent's ContactInfoID.
                    if(!parent.MarkedForDeletion)
                    {
                        // A dirty contact marks its parent dirty so the parent row is rewritten;
                        // e.g. a new contact gets a new ID that the parent's ContactInfoID must
                        // then carry.
                        parent.IsDirty |= parent.ContactInfo.IsDirty;
                        contactInfoList.Add(parent.ContactInfo);
                    }
                }
                success &= ContactInfoPersistence.Instance.BulkSave(connection, contactInfoList);
            }
            # endregion
            
            
            # region BusinessInformation persistence
            if(success)
            {
                // Bulk copy is used only when every entity is new and there are at least 50;
                // otherwise the adapter batch below handles inserts, updates and deletes together.
                if(IsBulkInsertable(entities))
                {
                    success &= BulkInsert(connection, entities);
                }
                else
                {
                    # region Generate a batch update command
                    Dictionary<int, BusinessInformation> updateDictionary = new Dictionary<int, BusinessInformation>();
                    List<int> idsToDelete = new List<int>();
                    
                    DataTable batchDataTable = CreateBatchDataTable();
                    foreach(BusinessInformation entity in entities)
                    {
                        // Queues new entities that are kept as inserts, existing ones marked for
                        // deletion as deletes, and existing dirty ones as updates; new entities
                        // marked for deletion and clean existing ones are left out.
                        if((entity.ID == 0 && !entity.MarkedForDeletion)
                        || (entity.ID != 0 && entity.MarkedForDeletion)
                        || (entity.ID != 0 && !entity.MarkedForDeletion && entity.IsDirty))
                        {
                            // An entity is skipped when its ID was already queued for deletion
                            // earlier in the list, so one ID is deleted at most once; new entities
                            // have ID 0, which is never queued.
                            if(!idsToDelete.Contains(entity.ID))
                            {
                                int rowIndex = AddBatchDataTableRow(batchDataTable, entity);
                                // The row index links each table row back to its entity when
                                // results are read after the adapter runs.
                                updateDictionary.Add(rowIndex, entity);
                                if(entity.MarkedForDeletion)
                                {
                                    idsToDelete.Add(entity.ID);
                                }
                            }
                        }
                    }
                    # endregion
                    
                    
                    # region Run batch update
                    // With nothing queued, the adapter, log and cache steps are skipped and
                    // success stays true.
                    if(updateDictionary.Count > 0)
                    {
                        // The adapter chooses the insert, update or delete command for each row
                        // from the RowState set in AddBatchDataTableRow.
                        AdapterWrapper adapter = Sql.CreateAdapter(batchDataTable);
                        adapter.SetInsertCommand(GenerateBatchInsertCommand(connection));
                        adapter.SetUpdateCommand(GenerateBatchUpdateCommand(connection));
                        adapter.SetDeleteCommand(GenerateBatchDeleteCommand(connection));
                        success &= Sql.ExecuteAdapter(adapter);
                        # endregion
                        
                        # region Update all the entities with the results

                        if(success)
                        {
                            if(RecordActivity)
                            {
                                this.StartActivityLog();
                            }
                            
                            // Rows without errors are inserts and updates whose ID is copied back;
                            // rows with errors in the Deleted state have their ID removed from
                            // idsToDelete so no deletion record is written for them.
                            foreach(DataRow row in batchDataTable.Rows)
                            {
                                if(!row.HasErrors)
                                {
                                    // RowIndex holds the position written by AddBatchDataTableRow,
                                    // which is the key into updateDictionary.
                                    int rowIndex = Sql.ReadInt(row, BaseEntityPersistence.BatchTableSchema.RowIndex);
                                    
                                    if(updateDictionary.ContainsKey(rowIndex))
                                    {
                                        if(RecordActivity)
                                        {
                                            // Logs the entity's old ID and the row's ID; for an
                                            // insert the old ID is 0 and the new one came from the
                                            // insert command's output parameter.
                                            AddActivityLogEntry(updateDictionary[rowIndex], "BusinessInformation", updateDictionary[rowIndex].ID, Sql.ReadInt(row, BusinessInformationSchema.ID));
                                        }

                                        // For an insert this is the identity value the insert
                                        // command returned through @id; for an update it is
                                        // unchanged.
                                        updateDictionary[rowIndex].ID = Sql.ReadInt(row, BusinessInformationSchema.ID);
                                        updateDictionary[rowIndex].IsDirty = false;
                                    }
                                    else
                                    {
                                        ArgumentValidation.Fail("The dictionary [updateDictionary] does not contain a key for rowIndex [{0}].", rowIndex);
                                    }
                                }
                                else if(row.RowState == DataRowState.Deleted)
                                {
                                    // A deleted row's current values cannot be read in ADO.NET, so
                                    // the ID comes from the Original version.
                                    int id = Sql.ReadInt(row, BusinessInformationSchema.ID, DataRowVersion.Original);
                                    if(idsToDelete.Contains(id))
                                    {
                                        idsToDelete.Remove(id);
                                    }
                                }
                            }
                            
                            if(RecordActivity)
                            {
                                // Deletions are logged in a separate pass, with the entity's ID
                                // given as both the old and the new value.
                                foreach(BusinessInformation entity in entities)
                                {
                                    if(entity.MarkedForDeletion)
                                    {
                                        AddActivityLogEntry(entity, "BusinessInformation", entity.ID, entity.ID);
                                    } 
                                }
                                success &= SaveActivityLog(connection);
                            }
                            
                            // Writes a record for each ID still in idsToDelete through the base
                            // class.
                            success &= CreateDeletedDatabaseUpdatedLogRecords(connection, "BusinessInformation", idsToDelete);
                            
                            if(UseDictionary)
                            {
                                // Resets the base class's record of the cache's last refresh after
                                // a write; GetDictionary asks the base class before reusing the
                                // cache.
                                ResetDictionaryLastRefreshed();
                            }
                        }
                    }
                }
            }
            # endregion
            # endregion
            

            # region Nested ContactInfo persistence
            if(success)
            {
                List<ContactInfo> contactInfoList = new List<ContactInfo>();
                foreach(BusinessInformation parent in entities)
                {
                    // Runs after the parent rows are written, so a deleted business row is gone
                    // before the contact row its ContactInfoID points at is deleted.
                    if(parent.MarkedForDeletion)
                    {
                        parent.ContactInfo.MarkedForDeletion = true;
                        contactInfoList.Add(parent.ContactInfo);
                    }
                }
                success &= ContactInfoPersistence.Instance.BulkSave(connection, contactInfoList);
            }
            # endregion
            return success;
        }
        
        /// <summary>
        /// Inserts new entities with SqlBulkCopy, then gives them IDs by taking the table's maximum
        /// ID before the copy and counting up from it in list order.
        /// </summary>
        private bool BulkInsert(ConnectionWrapper connection, List<BusinessInformation> entities)
        {
            bool result = true;
            
            
            # region Bulk insert data into a temporary table
            
            // The maximum is read before the copy; the IDs assigned below and the count check both
            // build on it.
            int origMaxID = GetMaxID(connection, "BusinessInformation");
            
            if(result)
            {
                DataTable insertDataTable = CreateBatchDataTable();
                foreach(BusinessInformation entity in entities)
                {
                    AddBatchDataTableRow(insertDataTable, entity);
                }
                insertDataTable.Columns.Remove("RowIndex");
                
                // The transaction from TransactionWrapper is passed in because SqlBulkCopy on a
                // connection with an open transaction must be given that transaction.
                using(SqlBulkCopy bulkCopy = new SqlBulkCopy(connection.Connection, SqlBulkCopyOptions.Default, TransactionWrapper.GetTransaction()))
                {
                    // 180 seconds for the whole copy.
                    bulkCopy.BulkCopyTimeout = 180;
                    bulkCopy.DestinationTableName = "BusinessInformation";
                    // ID is an identity column, as the insert command's SCOPE_IDENTITY shows;
                    // without the KeepIdentity option the server assigns its own values in place
                    // of the 0s sent here.
                    bulkCopy.ColumnMappings.Add(BusinessInformationSchema.ID.Name, BusinessInformationSchema.ID.Name);
                    bulkCopy.ColumnMappings.Add(BusinessInformationSchema.Name.Name, BusinessInformationSchema.Name.Name);
                    bulkCopy.ColumnMappings.Add(BusinessInformationSchema.ContactInfoID.Name, BusinessInformationSchema.ContactInfoID.Name);
                    bulkCopy.ColumnMappings.Add(BusinessInformationSchema.OvertimePayPolicyID.Name, BusinessInformationSchema.OvertimePayPolicyID.Name);
                    bulkCopy.ColumnMappings.Add(BusinessInformationSchema.FederalTaxIDNumber.Name, BusinessInformationSchema.FederalTaxIDNumber.Name);
                    bulkCopy.ColumnMappings.Add(BusinessInformationSchema.WorkWeekStartDay.Name, BusinessInformationSchema.WorkWeekStartDay.Name);
                    bulkCopy.ColumnMappings.Add(BusinessInformationSchema.CalendarWeekStartDay.Name, BusinessInformationSchema.CalendarWeekStartDay.Name);
                    bulkCopy.ColumnMappings.Add(BusinessInformationSchema.VisibleDayMask.Name, BusinessInformationSchema.VisibleDayMask.Name);
                    bulkCopy.ColumnMappings.Add(BusinessInformationSchema.MinimumRestDuration.Name, BusinessInformationSchema.MinimumRestDuration.Name);
                    bulkCopy.ColumnMappings.Add(BusinessInformationSchema.NotesColorValue.Name, BusinessInformationSchema.NotesColorValue.Name);
                    bulkCopy.ColumnMappings.Add(BusinessInformationSchema.ShiftRequirementSkillCalculationMethodValue.Name, BusinessInformationSchema.ShiftRequirementSkillCalculationMethodValue.Name);
                    // LastUpdated and DateCreated are not mapped, unlike the batch insert command,
                    // which sets both with getdate().
                    bulkCopy.ColumnMappings.Add(BusinessInformationSchema.ScheduleValidationOptionsXML.Name, BusinessInformationSchema.ScheduleValidationOptionsXML.Name);
                    
    
                    bulkCopy.WriteToServer(insertDataTable);
                    bulkCopy.Close();
                }
                
                int newMaxID = GetMaxID(connection, "BusinessInformation");
                // The copy counts as successful only if the maximum grew by exactly the number of
                // entities; e.g. 120 before and 60 entities must give 180, and any other value
                // returns false with entity IDs left at 0.
                result = (newMaxID == origMaxID + entities.Count);
            }
            # endregion
            
            
            # region Update all the entities with the results
            
            if(result)
            {
                if(RecordActivity)
                {
                    this.StartActivityLog();
                }
                
                for(int i = 0; i < entities.Count; i++)
                {
                    // Assumes the new rows took IDs in list order: with origMaxID 120, entity 0
                    // gets 121 and entity 59 gets 180.
                    int id = origMaxID + i + 1;
                    if(RecordActivity)
                    {
                        // Logged before the ID changes, so the entry gets the old ID 0 and the new
                        // ID.
                        AddActivityLogEntry(entities[i], "BusinessInformation", entities[i].ID, id);
                    }

                    entities[i].ID = id;
                    entities[i].IsDirty = false;
                }
                if(RecordActivity)
                {
                    result &= SaveActivityLog(connection);
                }
            }
            
            // Runs whether or not the copy passed the check.
            if(UseDictionary)
            {
                ResetDictionaryLastRefreshed();
            }
            # endregion
            return result;
        }
        
        /// <summary>
        /// Qualifies only for 50 or more entities that are all new and none marked for deletion; a
        /// single existing or deleted entity sends the whole list to the adapter batch.
        /// </summary>
        private bool IsBulkInsertable(List<BusinessInformation> entities)
        {
            if(entities.Count < 50)
            {
                return false;
            }
            
            foreach(BusinessInformation entity in entities)
            {
                if(entity.ID != 0 || entity.MarkedForDeletion)
                {
                    return false;
                }
            }
            return true;
        }
        

        
        /// <summary>
        /// Returns true here, so every successful write records activity log entries.
        /// </summary>
        private bool RecordActivity
        {
            get { return true; }
        }

        #endregion
        
        #region Batch Management
        
        private CommandWrapper GenerateBatchUpdateCommand(ConnectionWrapper connection)
        {
                               // The server sets LastUpdated with getdate(), and DateCreated is
                               // not touched; the row is found by @id.
                               string commandString = "UPDATE [BusinessInformation] SET    Name = @name,    ContactInfoID = @contactInfoID,    OvertimePayPolicyID = @overtimePayPolicyID,    FederalTaxIDNumber = @federalTaxIDNumber,    WorkWeekStartDay = @workWeekStartDay,    CalendarWeekStartDay = @calendarWeekStartDay,    VisibleDayMask = @visibleDayMask,    MinimumRestDuration = @minimumRestDuration,    NotesColorValue = @notesColorValue,    ShiftRequirementSkillCalculationMethodValue = @shiftRequirementSkillCalculationMethodValue,    ScheduleValidationOptionsXML = @scheduleValidationOptionsXML,    LastUpdated = getdate() WHERE ID = @id";
            
            CommandWrapper updateCommand = Sql.CreateCommand(commandString, connection);
            
            Sql.SetParameterSourceColumn(updateCommand, "@name", BusinessInformationSchema.Name);
            Sql.SetParameterSourceColumn(updateCommand, "@contactInfoID", BusinessInformationSchema.ContactInfoID);
            Sql.SetParameterSourceColumn(updateCommand, "@overtimePayPolicyID", BusinessInformationSchema.OvertimePayPolicyID);
            Sql.SetParameterSourceColumn(updateCommand, "@federalTaxIDNumber", BusinessInformationSchema.FederalTaxIDNumber);
            Sql.SetParameterSourceColumn(updateCommand, "@workWeekStartDay", BusinessInformationSchema.WorkWeekStartDay);
            Sql.SetParameterSourceColumn(updateCommand, "@calendarWeekStartDay", BusinessInformationSchema.CalendarWeekStartDay);
            Sql.SetParameterSourceColumn(updateCommand, "@visibleDayMask", BusinessInformationSchema.VisibleDayMask);
            Sql.SetParameterSourceColumn(updateCommand, "@minimumRestDuration", BusinessInformationSchema.MinimumRestDuration);
            Sql.SetParameterSourceColumn(updateCommand, "@notesColorValue", BusinessInformationSchema.NotesColorValue);
            Sql.SetParameterSourceColumn(updateCommand, "@shiftRequirementSkillCalculationMethodValue", BusinessInformationSchema.ShiftRequirementSkillCalculationMethodValue);
            Sql.SetParameterSourceColumn(updateCommand, "@scheduleValidationOptionsXML", BusinessInformationSchema.ScheduleValidationOptionsXML);
            
            // @id reads the row's ID column, which AddBatchDataTableRow filled from the entity.
            Sql.SetParameterSourceColumn(updateCommand, "@id", BusinessInformationSchema.ID);
            
            // Nothing is read back into the row after an update, since the entity's values already
            // match.
            updateCommand.Command.UpdatedRowSource = UpdateRowSource.None;
            
            return updateCommand;
        }
        
        private CommandWrapper GenerateBatchInsertCommand(ConnectionWrapper connection)
        {
                               // After the insert, SCOPE_IDENTITY puts the new row's identity into
                               // @id, and the server sets both timestamps.
                               string commandString = "INSERT INTO [BusinessInformation] (   Name,    ContactInfoID,    OvertimePayPolicyID,    FederalTaxIDNumber,    WorkWeekStartDay,    CalendarWeekStartDay,    VisibleDayMask,    MinimumRestDuration,    NotesColorValue,    ShiftRequirementSkillCalculationMethodValue,    ScheduleValidationOptionsXML,    LastUpdated,    DateCreated) VALUES	(    @name,    @contactInfoID,    @overtimePayPolicyID,    @federalTaxIDNumber,    @workWeekStartDay,    @calendarWeekStartDay,    @visibleDayMask,    @minimumRestDuration,    @notesColorValue,    @shiftRequirementSkillCalculationMethodValue,    @scheduleValidationOptionsXML,    getdate(),    getdate()) SET @id = SCOPE_IDENTITY() ";
            
            CommandWrapper insertCommand = Sql.CreateCommand(commandString, connection);
    
            Sql.SetParameterSourceColumn(insertCommand, "@name", BusinessInformationSchema.Name);
            Sql.SetParameterSourceColumn(insertCommand, "@contactInfoID", BusinessInformationSchema.ContactInfoID);
            Sql.SetParameterSourceColumn(insertCommand, "@overtimePayPolicyID", BusinessInformationSchema.OvertimePayPolicyID);
            Sql.SetParameterSourceColumn(insertCommand, "@federalTaxIDNumber", BusinessInformationSchema.FederalTaxIDNumber);
            Sql.SetParameterSourceColumn(insertCommand, "@workWeekStartDay", BusinessInformationSchema.WorkWeekStartDay);
            Sql.SetParameterSourceColumn(insertCommand, "@calendarWeekStartDay", BusinessInformationSchema.CalendarWeekStartDay);
            Sql.SetParameterSourceColumn(insertCommand, "@visibleDayMask", BusinessInformationSchema.VisibleDayMask);
            Sql.SetParameterSourceColumn(insertCommand, "@minimumRestDuration", BusinessInformationSchema.MinimumRestDuration);
            Sql.SetParameterSourceColumn(insertCommand, "@notesColorValue", BusinessInformationSchema.NotesColorValue);
            Sql.SetParameterSourceColumn(insertCommand, "@shiftRequirementSkillCalculationMethodValue", BusinessInformationSchema.ShiftRequirementSkillCalculationMethodValue);
            Sql.SetParameterSourceColumn(insertCommand, "@scheduleValidationOptionsXML", BusinessInformationSchema.ScheduleValidationOptionsXML);
    
            
            
            // @id is an output parameter bound to the ID column, so the new identity is written
            // into the table row.
            Sql.SetParameterSourceColumn(insertCommand, "@id", BusinessInformationSchema.ID, ParameterDirection.Output);
            // OutputParameters makes the adapter copy @id into the row's ID, which the read-back
            // loop in BulkSave then gives to the entity.
            insertCommand.Command.UpdatedRowSource = UpdateRowSource.OutputParameters;
            
            return insertCommand;
        }
        
        private CommandWrapper GenerateBatchDeleteCommand(ConnectionWrapper connection)
        {
            string commandString = "DELETE FROM [BusinessInformation] WHERE ID = @id ";
            
            CommandWrapper deleteCommand = Sql.CreateCommand(commandString, connection);
            // Deletes by the ID the row was given in AddBatchDataTableRow.
            Sql.SetParameterSourceColumn(deleteCommand, "@id", BusinessInformationSchema.ID);
            
            deleteCommand.Command.UpdatedRowSource = UpdateRowSource.None;
            
            return deleteCommand;
        }
        
        /// <summary>
        /// One column layout serves both the adapter batch and the bulk copy; RowIndex comes first
        /// and is not a table column in the database.
        /// </summary>
        private DataTable CreateBatchDataTable()
        {
            DataTable batchDataTable = new DataTable();
            Sql.AddColumn(batchDataTable, BaseEntityPersistence.BatchTableSchema.RowIndex);
            Sql.AddColumn(batchDataTable, BusinessInformationSchema.ID);
            Sql.AddColumn(batchDataTable, BusinessInformationSchema.Name);
            Sql.AddColumn(batchDataTable, BusinessInformationSchema.ContactInfoID);
            Sql.AddColumn(batchDataTable, BusinessInformationSchema.OvertimePayPolicyID);
            Sql.AddColumn(batchDataTable, BusinessInformationSchema.FederalTaxIDNumber);
            Sql.AddColumn(batchDataTable, BusinessInformationSchema.WorkWeekStartDay);
            Sql.AddColumn(batchDataTable, BusinessInformationSchema.CalendarWeekStartDay);
            Sql.AddColumn(batchDataTable, BusinessInformationSchema.VisibleDayMask);
            Sql.AddColumn(batchDataTable, BusinessInformationSchema.MinimumRestDuration);
            Sql.AddColumn(batchDataTable, BusinessInformationSchema.NotesColorValue);
            Sql.AddColumn(batchDataTable, BusinessInformationSchema.ShiftRequirementSkillCalculationMethodValue);
            Sql.AddColumn(batchDataTable, BusinessInformationSchema.ScheduleValidationOptionsXML);
            return batchDataTable;
        }
        
        private int AddBatchDataTableRow(DataTable batchDataTable, BusinessInformation entity)
        {
            // The row's position before it is added, so indexes run 0, 1, 2 in the order rows are
            // added; the third row gets 2.
            int rowIndex = batchDataTable.Rows.Count;
            
            DataRow row = batchDataTable.NewRow();

            Sql.Write(row, BaseEntityPersistence.BatchTableSchema.RowIndex, rowIndex);
            Sql.Write(row, BusinessInformationSchema.ID, entity.ID);
            Sql.Write(row, BusinessInformationSchema.Name, entity.Name);
            // By the time this runs, the first contact phase of BulkSave has saved the contact, so
            // its ID is set.
            Sql.Write(row, BusinessInformationSchema.ContactInfoID, entity.ContactInfo.ID);
            Sql.Write(row, BusinessInformationSchema.OvertimePayPolicyID, entity.OvertimePayPolicy.ID);
            Sql.Write(row, BusinessInformationSchema.FederalTaxIDNumber, entity.FederalTaxIDNumber);
            Sql.Write(row, BusinessInformationSchema.WorkWeekStartDay, entity.WorkWeekStartDay);
            Sql.Write(row, BusinessInformationSchema.CalendarWeekStartDay, entity.CalendarWeekStartDay);
            Sql.Write(row, BusinessInformationSchema.VisibleDayMask, entity.VisibleDayMask);
            Sql.Write(row, BusinessInformationSchema.MinimumRestDuration, entity.MinimumRestDuration);
            Sql.Write(row, BusinessInformationSchema.NotesColorValue, entity.NotesColorValue);
            Sql.Write(row, BusinessInformationSchema.ShiftRequirementSkillCalculationMethodValue, entity.ShiftRequirementSkillCalculationMethodValue);
            // The options are written as text with the same serializer whose Deserialize the read
            // methods use.
            Sql.Write(row, BusinessInformationSchema.ScheduleValidationOptionsXML, ScheduleValidationOptions.Serialize(entity.ScheduleValidationOptions));
            
            batchDataTable.Rows.Add(row);
            // Accepting first makes the row Unchanged, which SetAdded and SetModified require;
            // Delete on a still-Added row would drop it instead of leaving a Deleted row for the
            // adapter.
            row.AcceptChanges();
            
            // The checks go in this order because an entity marked for deletion that keeps its ID
            // must become a delete, while one with ID 0 is an insert and any other is an update.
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
        # endregion

    }
}
