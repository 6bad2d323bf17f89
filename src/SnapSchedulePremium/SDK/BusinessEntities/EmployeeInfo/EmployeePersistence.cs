/*
 * Loads and saves Employee records in the [Employee] table, together with their ContactInfo and
 * CustomInfo child rows, through a singleton kept separately for each thread. Reads go through a
 * dictionary cache keyed by employee ID. One command with three SELECT statements fills it, and it
 * is reloaded when the refresh check on Schema.Employee.LastUpdated says so. Callers receive the
 * result of Clone on a cached entry, with Position, Gender and Team looked up again through
 * DefinitionPersistence. Saves run in a fixed order: first the children of kept employees, so
 * their IDs can be written into the employee row, then the employee rows, then the children of
 * deleted employees. Employee rows go through SqlBulkCopy for large all-new batches; otherwise a
 * data adapter sends them, using a batch DataTable whose row states select the insert, update or
 * delete command.
 */
using System;
using System.Data;
using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedulePremium.SDK;
using System.Collections.Generic;
namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.EmployeeInfo
{
    /// <summary>
    /// Each instance keeps its own cache in the dictionary field. Instances are held per thread
    /// through the Instance property, so two threads can hold different snapshots of the Employee
    /// table at the same moment.
    /// </summary>
    internal class EmployeePersistence : BaseEntityPersistence
    {
        #region Singleton

        /// <summary>
        /// Use a separate instance per thread so we don't experience threading problems with SqlCommand - concurrent access is not allowed.
        /// </summary>
        [ThreadStatic]
        static EmployeePersistence instance;

        /// <summary>
        /// Creates the instance on first access. Because the backing field is ThreadStatic, each
        /// thread that reads Instance gets its own object, and with it its own cache and its own
        /// commands, and a thread does not see another thread's instance.
        /// </summary>
        public static EmployeePersistence Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new EmployeePersistence();
                }
                return instance;
            }
        }


        /// <summary>
        /// Clears only the calling thread's instance; other threads keep theirs. The next Instance
        /// access on this thread builds a new object whose dictionary field is null, so its first
        /// read goes to the database again.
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

        #region Variables
        /// <summary>
        /// Cache of Employee rows keyed by ID. It stays null until the first GetDictionary call.
        /// Read and ReadAll hand out the result of Clone on its entries rather than the entries
        /// themselves.
        /// </summary>
        private Dictionary<int, Employee> dictionary;
        #endregion

        #region Methods
        /// <summary>
        /// Returns true, so Read, ReadAll, BulkSave and BulkInsert take their cache paths.
        /// </summary>
        private bool UseDictionary
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Returns the cached dictionary, reloading the whole table when the field is still null or
        /// when CheckIfDictionaryNeedsRefreshing reports a change based on
        /// Schema.Employee.LastUpdated. The returned object is the cache itself, not a copy, so
        /// callers must not add to it or change its entries; Read and ReadAll only look entries up
        /// and clone them.
        /// </summary>
        private Dictionary<int, Employee> GetDictionary(ConnectionWrapper connection)
        {
            // Guard that fails through ArgumentValidation.Fail if this path is reached while
            // UseDictionary is false.
            if (!UseDictionary)
            {
                ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
            }

            // The refresh check sits on the left of the ||, so it runs on every call, even when
            // the field is still null.
            if (CheckIfDictionaryNeedsRefreshing(Schema.Employee.LastUpdated) || dictionary == null)
            {
                dictionary = ReadDictionary(connection);
            }

            return dictionary;
        }

        /// <summary>
        /// Reads every employee. With an id of 0 and empty filter strings, the query gets no WHERE
        /// clause.
        /// </summary>
        private Dictionary<int, Employee> ReadDictionary(ConnectionWrapper connection)
        {
            return ReadDictionary(connection, 0, String.Empty, String.Empty);
        }

        /// <summary>
        /// Reads one employee by ID; the result holds at most one entry.
        /// </summary>
        private Dictionary<int, Employee> ReadDictionary(ConnectionWrapper connection, int id)
        {
            return ReadDictionary(connection, id, String.Empty, String.Empty);
        }

        /// <summary>
        /// Builds a comma-separated list from parentIDList and reads the employees whose
        /// parentIDFieldName column is in it. A separator is put in front of every item except the
        /// first, which is detected by the string still being empty. For the IDs 4 and 9 the result
        /// is the two formatted integers joined as "x, y", with no leading or trailing comma.
        /// </summary>
        private Dictionary<int, Employee> ReadDictionary(ConnectionWrapper connection, string parentIDFieldName, List<int> parentIDList)
        {
            string parentIDListString = String.Empty;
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

        private Dictionary<int, Employee> ReadDictionary(ConnectionWrapper connection, int id, string parentIDFieldName, string parentIDListString)
        {
            DataSet dataSet;
            CommandWrapper command;

            string commandString = String.Empty;

            commandString += "SELECT * FROM [Employee] ";

            // A non-zero id takes precedence. When both id and parentIDFieldName are given, only
            // the ID filter is used.
            if (id != 0)
            {
                commandString += "WHERE [Employee].ID = @id ";
            }
            else if (parentIDFieldName.Length > 0)
            {
                commandString += "WHERE " + "[Employee]." + parentIDFieldName + " IN (" + parentIDListString + ") ";
            }

            // The second result set holds the ContactInfo columns for the same employees, reached
            // through a LEFT JOIN from [Employee]. It repeats the first statement's filter, so
            // only the selected employees' children are read.
            commandString += "; SELECT [ContactInfo].* FROM [Employee] LEFT JOIN [ContactInfo] ON [Employee].ContactInfoID = [ContactInfo].ID ";

            if (id != 0)
            {
                commandString += "WHERE [Employee].ID = @id ";
            }
            else if (parentIDFieldName.Length > 0)
            {
                commandString += "WHERE " + "[Employee]." + parentIDFieldName + " IN (" + parentIDListString + ") ";
            }

            // The third result set reads CustomInfo through the same join shape and the same
            // filter.
            commandString += "; SELECT [CustomInfo].* FROM [Employee] LEFT JOIN [CustomInfo] ON [Employee].CustomInfoID = [CustomInfo].ID ";

            if (id != 0)
            {
                commandString += "WHERE [Employee].ID = @id ";
            }
            else if (parentIDFieldName.Length > 0)
            {
                commandString += "WHERE " + "[Employee]." + parentIDFieldName + " IN (" + parentIDListString + ") ";
            }

            command = Sql.CreateCommand(commandString, connection);

            // The parameter is added only when id is non-zero, which is exactly when the query
            // text refers to @id.
            if (id != 0)
            {
                command.AddParameter("@id", SqlDbType.Int).Value = id;
            }
            // Result sets come back in statement order: table 0 is the employees, table 1
            // ContactInfo and table 2 CustomInfo. The GetTable indexes below rely on this order.
            dataSet = Sql.ExecuteDataSet(command);

            // The children are put into dictionaries first, because PopulateDictionary for
            // employees looks them up by ContactInfoID and CustomInfoID.
            Dictionary<int, ContactInfo> childrenContactInfo = new Dictionary<int, ContactInfo>();
            ContactInfoPersistence.Instance.PopulateDictionary(childrenContactInfo, connection, Sql.GetTable(dataSet, 1));
            Dictionary<int, CustomInfo> childrenCustomInfo = new Dictionary<int, CustomInfo>();
            CustomInfoPersistence.Instance.PopulateDictionary(childrenCustomInfo, connection, Sql.GetTable(dataSet, 2));

            Dictionary<int, Employee> collection = new Dictionary<int, Employee>();
            PopulateDictionary(collection, connection, Sql.GetTable(dataSet, 0), childrenContactInfo, childrenCustomInfo);

            return collection;
        }

        /// <summary>
        /// Builds one Employee per row of table and adds it to dictionary under its ID; a null
        /// table adds nothing. Position, Gender and Team are fetched through
        /// DefinitionPersistence.Read for each row, so loading n employees makes 3n such calls.
        /// Children come from the two dictionaries passed in rather than from new reads.
        /// </summary>
        internal void PopulateDictionary(Dictionary<int, Employee> dictionary, ConnectionWrapper connection, DataTable table, Dictionary<int, ContactInfo> dictionaryContactInfo, Dictionary<int, CustomInfo> dictionaryCustomInfo)
        {
            if (table != null)
            {
                Employee entity;
                foreach (DataRow row in table.Rows)
                {
                    entity = new Employee();
                    entity.ID = Sql.ReadInt(row, Schema.Employee.ID);
                    entity.Code = Sql.ReadString(row, Schema.Employee.Code);
                    entity.Name = Sql.ReadString(row, Schema.Employee.Name);
                    entity.IsActive = Sql.ReadBoolean(row, Schema.Employee.IsActive);
                    entity.IsPortalAllowed = Sql.ReadBoolean(row, Schema.Employee.IsPortalAllowed);
                    entity.IsInPortalDirectory = Sql.ReadBoolean(row, Schema.Employee.IsInPortalDirectory);
                    entity.PortalPassword = Sql.ReadString(row, Schema.Employee.PortalPassword);
                    entity.PortalPasswordConfirmationToken = Sql.ReadString(row, Schema.Employee.PortalPasswordConfirmationToken);
                    entity.PortalPasswordConfirmationTokenExpirationDate = Sql.ReadDateTime(row, Schema.Employee.PortalPasswordConfirmationTokenExpirationDate);
                    entity.Position = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.Employee.Position_DefID));
                    entity.HourlyCost = Sql.ReadDecimal(row, Schema.Employee.HourlyCost);
                    // Finds the child by the row's ContactInfoID. When no entry has that key, the
                    // employee gets a new ContactInfo instead of null, so BulkSave and
                    // AddBatchDataTableRow can read ContactInfo.IsDirty and ContactInfo.ID later.
                    entity.ContactInfo = dictionaryContactInfo.ContainsKey(Sql.ReadInt(row, Schema.Employee.ContactInfoID)) 
                        ? dictionaryContactInfo[Sql.ReadInt(row, Schema.Employee.ContactInfoID)]
                        : new ContactInfo();
                    // Same fallback for CustomInfo: a missing key gives a new CustomInfo.
                    entity.CustomInfo = dictionaryCustomInfo.ContainsKey(Sql.ReadInt(row, Schema.Employee.CustomInfoID)) 
                        ? dictionaryCustomInfo[Sql.ReadInt(row, Schema.Employee.CustomInfoID)]
                        : new CustomInfo();
                    entity.DesiredWorkWeekDuration = Sql.ReadInt(row, Schema.Employee.DesiredWorkWeekDuration);
                    entity.MaxWorkDurationPerDay = Sql.ReadInt(row, Schema.Employee.MaxWorkDurationPerDay);
                    entity.MinWorkDurationPerDay = Sql.ReadInt(row, Schema.Employee.MinWorkDurationPerDay);
                    entity.MaxWorkDurationPerWeek = Sql.ReadInt(row, Schema.Employee.MaxWorkDurationPerWeek);
                    entity.MinWorkDurationPerWeek = Sql.ReadInt(row, Schema.Employee.MinWorkDurationPerWeek);
                    entity.MaxOvertimeDurationPerDay = Sql.ReadInt(row, Schema.Employee.MaxOvertimeDurationPerDay);
                    entity.MaxOvertimeDurationPerWeek = Sql.ReadInt(row, Schema.Employee.MaxOvertimeDurationPerWeek);
                    entity.MaxConsecutiveWorkDays = Sql.ReadInt(row, Schema.Employee.MaxConsecutiveWorkDays);
                    entity.IsOvertimeExempt = Sql.ReadBoolean(row, Schema.Employee.IsOvertimeExempt);
                    entity.DateStarted = Sql.ReadDateTime(row, Schema.Employee.DateStarted);
                    entity.DateTerminated = Sql.ReadDateTime(row, Schema.Employee.DateTerminated);
                    entity.Gender = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.Employee.Gender_DefID));
                    entity.Team = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.Employee.Team_DefID));
                    // Only the picture's ID is set here; nothing else about the picture is loaded.
                    entity.PictureInfo = new PictureInfo(Sql.ReadInt(row, Schema.Employee.PictureInfoID));
                    entity.Notes = Sql.ReadString(row, Schema.Employee.Notes);
                    entity.DateCreated = Sql.ReadDateTime(row, Schema.Employee.DateCreated);
                    entity.LastUpdated = Sql.ReadDateTime(row, Schema.Employee.LastUpdated);
                    entity.DBRowVersion = Sql.ReadBinary(row, Schema.Employee.DBRowVersion);
                    // Cleared after every property is set, so a freshly loaded entity starts out
                    // not dirty, whatever the assignments above did to the flag.
                    entity.IsDirty = false;
                    // On a duplicate ID the first row read is kept and later ones are dropped
                    // without an error.
                    if (!dictionary.ContainsKey(entity.ID))
                    {
                        dictionary.Add(entity.ID, entity);
                    }
                }
            }
        }
        #endregion
        #endregion

        #region Read

        /// <summary>
        /// Returns one employee. An id of 0, or an id with no matching row, gives a new Employee
        /// from the default constructor rather than null.
        /// </summary>
        internal Employee Read(ConnectionWrapper connection, int id)
        {
            // Default result, replaced only when a matching entry is found.
            Employee entity = new Employee();

            if (id != 0)
            {
                if (UseDictionary)
                {
                    // May reload the whole table first if the cache is out of date.
                    Dictionary<int, Employee> dictionaryLocal = GetDictionary(connection);
                    if (dictionaryLocal.ContainsKey(id))
                    {
                        // The caller gets the result of Clone, not the cached entry. The three
                        // definition references are then looked up again by ID through
                        // DefinitionPersistence instead of keeping the ones held by the cached
                        // entry.
                        entity = dictionaryLocal[id].Clone();
                        entity.Position = DefinitionPersistence.Instance.Read(connection, entity.Position.ID);
                        entity.Gender = DefinitionPersistence.Instance.Read(connection, entity.Gender.ID);
                        entity.Team = DefinitionPersistence.Instance.Read(connection, entity.Team.ID);
                        // Reset because the assignments above are made on the clone after it was
                        // created.
                        entity.IsDirty = false;
                    }
                }
                else
                {
                // Path without the cache: one query for this ID, and its entity is returned
                // directly, without Clone.
                Dictionary<int, Employee> tempDictionary = ReadDictionary(connection, id);
                    if (tempDictionary.ContainsKey(id))
                    {
                        entity = tempDictionary[id];
                    }
                }
            }

            return entity;
        }
        #endregion

        #region ReadAll

        /// <summary>
        /// Returns every employee. On the cache path, each entry is cloned and its Position, Gender
        /// and Team are looked up again by ID, the same steps Read applies to one entity. The list
        /// order follows the dictionary's enumeration, and an empty table gives an empty list.
        /// </summary>
        internal List<Employee> ReadAll(ConnectionWrapper connection)
        {
            List<Employee> collection = new List<Employee>();

            if (UseDictionary)
            {
                Dictionary<int, Employee> dictionaryLocal = GetDictionary(connection);
                foreach (Employee entity in dictionaryLocal.Values)
                {
                    Employee clone = entity.Clone();
                    clone.Position = DefinitionPersistence.Instance.Read(connection, clone.Position.ID);
                    clone.Gender = DefinitionPersistence.Instance.Read(connection, clone.Gender.ID);
                    clone.Team = DefinitionPersistence.Instance.Read(connection, clone.Team.ID);
                    clone.IsDirty = false;
                    collection.Add(clone);
                }
            }
            else
            {
                // Path without the cache: returns the freshly read entities without cloning them.
                Dictionary<int, Employee> tempDictionary = ReadDictionary(connection);
                collection.AddRange(tempDictionary.Values);
            }

            return collection;
        }
        #endregion

        #region Populate

        /// <summary>
        /// Fills an existing entity from one data row and resolves its children through separate
        /// calls: ContactInfoPersistence.Read and CustomInfoPersistence.Read by the row's IDs, and
        /// DefinitionPersistence.Read for the three definitions. Only row is checked for null;
        /// entity is used directly.
        /// </summary>
        internal void Populate(Employee entity, ConnectionWrapper connection, DataRow row)
        {
            ArgumentValidation.CheckNull(row, "row");

            entity.ID = Sql.ReadInt(row, Schema.Employee.ID);
            entity.Code = Sql.ReadString(row, Schema.Employee.Code);
            entity.Name = Sql.ReadString(row, Schema.Employee.Name);
            entity.IsActive = Sql.ReadBoolean(row, Schema.Employee.IsActive);
            entity.IsPortalAllowed = Sql.ReadBoolean(row, Schema.Employee.IsPortalAllowed);
            entity.IsInPortalDirectory = Sql.ReadBoolean(row, Schema.Employee.IsInPortalDirectory);
            entity.PortalPassword = Sql.ReadString(row, Schema.Employee.PortalPassword);
            entity.PortalPasswordConfirmationToken = Sql.ReadString(row, Schema.Employee.PortalPasswordConfirmationToken);
            entity.PortalPasswordConfirmationTokenExpirationDate = Sql.ReadDateTime(row, Schema.Employee.PortalPasswordConfirmationTokenExpirationDate);
            entity.Position = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.Employee.Position_DefID));
            entity.HourlyCost = Sql.ReadDecimal(row, Schema.Employee.HourlyCost);
            // Unlike PopulateDictionary, which matches children from tables loaded beforehand,
            // this issues its own child read for each employee populated.
            entity.ContactInfo = ContactInfoPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.Employee.ContactInfoID));
            entity.CustomInfo = CustomInfoPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.Employee.CustomInfoID));
            entity.DesiredWorkWeekDuration = Sql.ReadInt(row, Schema.Employee.DesiredWorkWeekDuration);
            entity.MaxWorkDurationPerDay = Sql.ReadInt(row, Schema.Employee.MaxWorkDurationPerDay);
            entity.MinWorkDurationPerDay = Sql.ReadInt(row, Schema.Employee.MinWorkDurationPerDay);
            entity.MaxWorkDurationPerWeek = Sql.ReadInt(row, Schema.Employee.MaxWorkDurationPerWeek);
            entity.MinWorkDurationPerWeek = Sql.ReadInt(row, Schema.Employee.MinWorkDurationPerWeek);
            entity.MaxOvertimeDurationPerDay = Sql.ReadInt(row, Schema.Employee.MaxOvertimeDurationPerDay);
            entity.MaxOvertimeDurationPerWeek = Sql.ReadInt(row, Schema.Employee.MaxOvertimeDurationPerWeek);
            entity.MaxConsecutiveWorkDays = Sql.ReadInt(row, Schema.Employee.MaxConsecutiveWorkDays);
            entity.IsOvertimeExempt = Sql.ReadBoolean(row, Schema.Employee.IsOvertimeExempt);
            entity.DateStarted = Sql.ReadDateTime(row, Schema.Employee.DateStarted);
            entity.DateTerminated = Sql.ReadDateTime(row, Schema.Employee.DateTerminated);
            entity.Gender = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.Employee.Gender_DefID));
            entity.Team = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.Employee.Team_DefID));
            entity.PictureInfo = new PictureInfo(Sql.ReadInt(row, Schema.Employee.PictureInfoID));
            entity.Notes = Sql.ReadString(row, Schema.Employee.Notes);
            entity.DateCreated = Sql.ReadDateTime(row, Schema.Employee.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, Schema.Employee.LastUpdated);
            entity.DBRowVersion = Sql.ReadBinary(row, Schema.Employee.DBRowVersion);
            entity.IsDirty = false;
        }

        /// <summary>
        /// Copies only the employee's own scalar columns from row. Position, ContactInfo,
        /// CustomInfo, Gender, Team and PictureInfo keep whatever values entity already had. A
        /// caller must set them before saving, because AddBatchDataTableRow reads each of their
        /// IDs.
        /// </summary>
        internal void PopulateNoChildren(Employee entity, DataRow row)
        {
            ArgumentValidation.CheckNull(row, "row");

            entity.ID = Sql.ReadInt(row, Schema.Employee.ID);
            entity.Code = Sql.ReadString(row, Schema.Employee.Code);
            entity.Name = Sql.ReadString(row, Schema.Employee.Name);
            entity.IsActive = Sql.ReadBoolean(row, Schema.Employee.IsActive);
            entity.IsPortalAllowed = Sql.ReadBoolean(row, Schema.Employee.IsPortalAllowed);
            entity.IsInPortalDirectory = Sql.ReadBoolean(row, Schema.Employee.IsInPortalDirectory);
            entity.PortalPassword = Sql.ReadString(row, Schema.Employee.PortalPassword);
            entity.PortalPasswordConfirmationToken = Sql.ReadString(row, Schema.Employee.PortalPasswordConfirmationToken);
            entity.PortalPasswordConfirmationTokenExpirationDate = Sql.ReadDateTime(row, Schema.Employee.PortalPasswordConfirmationTokenExpirationDate);
            entity.HourlyCost = Sql.ReadDecimal(row, Schema.Employee.HourlyCost);
            entity.DesiredWorkWeekDuration = Sql.ReadInt(row, Schema.Employee.DesiredWorkWeekDuration);
            entity.MaxWorkDurationPerDay = Sql.ReadInt(row, Schema.Employee.MaxWorkDurationPerDay);
            entity.MinWorkDurationPerDay = Sql.ReadInt(row, Schema.Employee.MinWorkDurationPerDay);
            entity.MaxWorkDurationPerWeek = Sql.ReadInt(row, Schema.Employee.MaxWorkDurationPerWeek);
            entity.MinWorkDurationPerWeek = Sql.ReadInt(row, Schema.Employee.MinWorkDurationPerWeek);
            entity.MaxOvertimeDurationPerDay = Sql.ReadInt(row, Schema.Employee.MaxOvertimeDurationPerDay);
            entity.MaxOvertimeDurationPerWeek = Sql.ReadInt(row, Schema.Employee.MaxOvertimeDurationPerWeek);
            entity.MaxConsecutiveWorkDays = Sql.ReadInt(row, Schema.Employee.MaxConsecutiveWorkDays);
            entity.IsOvertimeExempt = Sql.ReadBoolean(row, Schema.Employee.IsOvertimeExempt);
            entity.DateStarted = Sql.ReadDateTime(row, Schema.Employee.DateStarted);
            entity.DateTerminated = Sql.ReadDateTime(row, Schema.Employee.DateTerminated);
            entity.Notes = Sql.ReadString(row, Schema.Employee.Notes);
            entity.DateCreated = Sql.ReadDateTime(row, Schema.Employee.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, Schema.Employee.LastUpdated);
            entity.DBRowVersion = Sql.ReadBinary(row, Schema.Employee.DBRowVersion);
            entity.IsDirty = false;
        }
        #endregion

        #region Save

        /// <summary>
        /// Saves one entity through BulkSave. With a single entity the bulk copy path is not taken,
        /// because IsBulkInsertable needs at least 50.
        /// </summary>
        internal bool Save(ConnectionWrapper connection, Employee entity)
        {
            List<Employee> entityList = new List<Employee>();
            entityList.Add(entity);

            return BulkSave(connection, entityList);
        }

        /// <summary>
        /// Saves a list of employees and their children. Once a step fails, success stays false and
        /// every later block is skipped, and writes made by earlier steps are not undone in this
        /// method. The order matters. Children of kept employees are saved before the employee
        /// rows, because AddBatchDataTableRow writes ContactInfo.ID and CustomInfo.ID into each
        /// employee row. Children of deleted employees are deleted only after the Employee rows
        /// that point at them.
        /// </summary>
        internal bool BulkSave(ConnectionWrapper connection, List<Employee> entities)
        {
            bool success = true;
            if (success == true)
            {
                // The ContactInfo of every non-deleted employee goes into the list, changed or
                // not; ContactInfoPersistence.BulkSave decides which of them to write.
                List<ContactInfo> childrenContactInfo = new List<ContactInfo>();
                foreach (Employee entity in entities)
                {
                    if (!entity.MarkedForDeletion)
                    {
                        // A changed child marks its employee dirty, so the employee row is written
                        // again later with the child's current ID.
                        entity.IsDirty = entity.IsDirty | entity.ContactInfo.IsDirty;
                        childrenContactInfo.Add(entity.ContactInfo);
                    }
                }
                // &= keeps any false; the success checks on each block stop the later steps once
                // it is false.
                success &= ContactInfoPersistence.Instance.BulkSave(connection, childrenContactInfo);
            }

            if (success == true)
            {
                List<CustomInfo> childrenCustomInfo = new List<CustomInfo>();
                foreach (Employee entity in entities)
                {
                    if (!entity.MarkedForDeletion)
                    {
                        // Same folding of CustomInfo's dirty flag into the employee.
                        entity.IsDirty = entity.IsDirty | entity.CustomInfo.IsDirty;
                        childrenCustomInfo.Add(entity.CustomInfo);
                    }
                }
                success &= CustomInfoPersistence.Instance.BulkSave(connection, childrenCustomInfo);
            }
            if (success == true)
            {
                // Large batches made only of new employees use SqlBulkCopy. Anything else,
                // including a mix of new and existing records, goes through the adapter below.
                if (IsBulkInsertable(entities))
                {
                    success &= BulkInsert(connection, entities);
                }
                else
                {
                    // Remember which entity each row in the data table refers to.
                    Dictionary<int, Employee> updateDictionary = new Dictionary<int, Employee>();
                    // Remember all entities that are to be deleted in to prevent multiple delete statements on the same entity.
                    List<int> deletedIDList = new List<int>();
                    // The batch table's RowIndex column links each row to its entity through
                    // updateDictionary. After the adapter runs, the rows are read back and matched
                    // to entities by that value.
                    DataTable batchUpdateDataTable = CreateBatchDataTable();
                    int rowIndex;
                    foreach (Employee entity in entities)
                    {
                        // Only three cases need a database write, and everything else is skipped.
                        // An entity with ID 0 that is marked for deletion was never stored, so it
                        // is left out. An existing entity that is neither dirty nor marked needs
                        // nothing.
                        if (((entity.ID == 0) && (!entity.MarkedForDeletion))// new record
                        || ((entity.ID != 0) && (entity.MarkedForDeletion))// existing record, to be deleted
                        || ((entity.ID != 0) && (!entity.MarkedForDeletion) && (entity.IsDirty)))// existing record, changed
                        {
                            // Once an ID is queued for deletion, any later entity in the list with
                            // that ID is skipped, whether it asks for a delete or an update.
                            // Example: entities with IDs 5 (delete), 5 (delete) and 7 (dirty)
                            // produce batch rows 0 and 1, for the first 5 and for 7.
                            if (!deletedIDList.Contains(entity.ID))
                            {
                                // The returned position is the key that links the adapter's result
                                // row back to this entity.
                                rowIndex = AddBatchDataTableRow(batchUpdateDataTable, entity);
                                updateDictionary.Add(rowIndex, entity);

                                // Only allow one delete per entity.  More than one can cause version conflicts.
                                if (entity.MarkedForDeletion)
                                {
                                    deletedIDList.Add(entity.ID);
                                }
                            }
                        }
                    }

                    // When nothing qualified, the database is not touched and success stays true.
                    if (updateDictionary.Count > 0)
                    {
                        // The three commands match the three row states set in
                        // AddBatchDataTableRow: Added rows need the insert, Modified rows the
                        // update and Deleted rows the delete.
                        AdapterWrapper adapter = Sql.CreateAdapter(batchUpdateDataTable);
                        adapter.SetInsertCommand(GenerateBatchInsertCommand(connection));
                        adapter.SetUpdateCommand(GenerateBatchUpdateCommand(connection));
                        adapter.SetDeleteCommand(GenerateBatchDeleteCommand(connection));
                        // A false here skips the write-back of IDs, the logging and the cache
                        // reset below, and the entities keep their IDs and IsDirty.
                        success &= Sql.ExecuteAdapter(adapter);

                        if (success == true)
                        {
                            if (RecordActivity)
                            {
                                // The log is started before the loop that adds an entry for each
                                // saved row, and it is stored once through SaveActivityLog further
                                // down.
                                StartActivityLog();
                            }
                            // Go back and update all of the updated entities with their new IDs.
                            foreach (DataRow row in batchUpdateDataTable.Rows)
                            {
                                // Use HasErrors instead of RowState because we changed RowState earlier to modified/added/deleted for the adapter.
                                // If the row contains no errors, it was successful.
                                if (!row.HasErrors)
                                {
                                    // The insert command copies the new identity into the row's ID
                                    // column through its output parameter. For a new entity this
                                    // read therefore gives the ID just assigned; for an updated
                                    // row it gives the unchanged ID.
                                    rowIndex = Sql.ReadInt(row, BatchTableSchema.RowIndex);
                                    if (updateDictionary.ContainsKey(rowIndex))
                                    {
                                        if (RecordActivity)
                                        {
                                            // Logged before the entity's ID is overwritten, so the
                                            // entry holds both the old ID (0 for a new entity) and
                                            // the new one.
                                            AddActivityLogEntry(updateDictionary[rowIndex], "Employee", updateDictionary[rowIndex].ID, Sql.ReadInt(row, Schema.Employee.ID));
                                        }
                                        updateDictionary[rowIndex].ID = Sql.ReadInt(row, Schema.Employee.ID);
                                        // Cleared only for rows without errors. An entity whose
                                        // row failed keeps IsDirty, or keeps ID 0, so it still
                                        // qualifies on the next BulkSave.
                                        updateDictionary[rowIndex].IsDirty = false;
                                    }
                                    else
                                    {
                                        // Every row in the batch table was added together with its
                                        // key, so a missing key means the table and the map no
                                        // longer agree.
                                        ArgumentValidation.Fail("The dictionary [updateDictionary] does not contain a key for rowIndex [{0}].",
                                            rowIndex);
                                    }
                                }
                                else if (row.RowState == DataRowState.Deleted)
                                {
                                    // The ID is read from the Original version, because the
                                    // current values of a row in the Deleted state cannot be read.
                                    // Removing the ID here leaves deletedIDList holding only the
                                    // deletes whose rows carry no error.
                                    int id = Sql.ReadInt(row, Schema.Employee.ID, DataRowVersion.Original);
                                    if (deletedIDList.Contains(id))
                                    {
                                        deletedIDList.Remove(id);
                                    }
                                }
                            }

                            if (RecordActivity)
                            {
                                foreach (Employee entity in entities)
                                {
                                    // Each entity marked for deletion gets a log entry whose old
                                    // and new IDs are the same, since its ID does not change.
                                    if (entity.MarkedForDeletion)
                                    {
                                        AddActivityLogEntry(entity, "Employee", entity.ID, entity.ID);
                                    }
                                }
                                // The log built up above is stored once, after all of its entries
                                // have been added.
                                success &= SaveActivityLog(connection);
                            }

                            // Records the deleted IDs still left in deletedIDList after the loop
                            // above.
                            success &= CreateDeletedDatabaseUpdatedLogRecords(connection, "Employee", deletedIDList);

                            if (UseDictionary)
                            {
                                // Reached only after a successful adapter run.
                                ResetDictionaryLastRefreshed();
                            }
                        }
                    }
                }
            }

            // Runs after the employee rows are gone. Each deleted employee's ContactInfo is marked
            // for deletion and saved through ContactInfoPersistence.BulkSave.
            if (success == true)
            {
                List<ContactInfo> childrenContactInfo = new List<ContactInfo>();
                foreach (Employee entity in entities)
                {
                    if (entity.MarkedForDeletion)
                    {
                        entity.ContactInfo.MarkedForDeletion = true;
                        childrenContactInfo.Add(entity.ContactInfo);
                    }
                }
                success &= ContactInfoPersistence.Instance.BulkSave(connection, childrenContactInfo);
            }
            if (success == true)
            {
                // Same cascade for CustomInfo.
                List<CustomInfo> childrenCustomInfo = new List<CustomInfo>();
                foreach (Employee entity in entities)
                {
                    if (entity.MarkedForDeletion)
                    {
                        entity.CustomInfo.MarkedForDeletion = true;
                        childrenCustomInfo.Add(entity.CustomInfo);
                    }
                }
                success &= CustomInfoPersistence.Instance.BulkSave(connection, childrenCustomInfo);
            }

            return success;
        }

        /// <summary>
        /// Inserts every entity with SqlBulkCopy and then works out the new IDs from the table's
        /// maximum ID. It calls GetMaxID before and after the copy and counts the insert as correct
        /// only when the difference equals the number of entities. The i-th entity then gets before
        /// + i + 1. Example: a maximum of 120 and 60 entities must give 180 afterwards, and the
        /// entities receive 121 to 180 in list order.
        /// </summary>
        private bool BulkInsert(ConnectionWrapper connection, List<Employee> entities)
        {
            bool success = true;
            // Read before the copy, so the range of IDs given to the new rows can be worked out
            // afterwards.
            int idBeforeInsert = GetMaxID(connection, "Employee");

            if (success == true)
            {
                DataTable batchDataTable = CreateBatchDataTable();
                foreach (Employee entity in entities)
                {
                    // Every row is set to Added by AddBatchDataTableRow, since IsBulkInsertable
                    // admitted only entities with ID 0 that are not marked for deletion.
                    AddBatchDataTableRow(batchDataTable, entity);
                }

                // RowIndex exists only to link adapter rows to entities and has no matching
                // Employee column, so it is dropped before the copy.
                batchDataTable.Columns.Remove("RowIndex");
                // Runs on the wrapped connection, inside the transaction that
                // TransactionWrapper.GetTransaction returns.
                using (System.Data.SqlClient.SqlBulkCopy bulkCopy = new System.Data.SqlClient.SqlBulkCopy(connection.Connection,
                    System.Data.SqlClient.SqlBulkCopyOptions.Default, TransactionWrapper.GetTransaction()))
                {
                    // BulkCopyTimeout is measured in seconds, so 3 * 60 gives three minutes.
                    bulkCopy.BulkCopyTimeout = 3 * 60;
                    bulkCopy.DestinationTableName = "Employee";
                    // ID is mapped, but SqlBulkCopyOptions.Default does not include KeepIdentity.
                    // The server therefore fills the identity column, which the insert command
                    // reads through SCOPE_IDENTITY. LastUpdated and DateCreated are not in the
                    // batch table and are not mapped.
                    bulkCopy.ColumnMappings.Add(Schema.Employee.ID.Name, Schema.Employee.ID.Name);
                    bulkCopy.ColumnMappings.Add(Schema.Employee.Code.Name, Schema.Employee.Code.Name);
                    bulkCopy.ColumnMappings.Add(Schema.Employee.Name.Name, Schema.Employee.Name.Name);
                    bulkCopy.ColumnMappings.Add(Schema.Employee.IsActive.Name, Schema.Employee.IsActive.Name);
                    bulkCopy.ColumnMappings.Add(Schema.Employee.IsPortalAllowed.Name, Schema.Employee.IsPortalAllowed.Name);
                    bulkCopy.ColumnMappings.Add(Schema.Employee.IsInPortalDirectory.Name, Schema.Employee.IsInPortalDirectory.Name);
                    bulkCopy.ColumnMappings.Add(Schema.Employee.PortalPassword.Name, Schema.Employee.PortalPassword.Name);
                    bulkCopy.ColumnMappings.Add(Schema.Employee.PortalPasswordConfirmationToken.Name, Schema.Employee.PortalPasswordConfirmationToken.Name);
                    bulkCopy.ColumnMappings.Add(Schema.Employee.PortalPasswordConfirmationTokenExpirationDate.Name, Schema.Employee.PortalPasswordConfirmationTokenExpirationDate.Name);
                    bulkCopy.ColumnMappings.Add(Schema.Employee.Position_DefID.Name, Schema.Employee.Position_DefID.Name);
                    bulkCopy.ColumnMappings.Add(Schema.Employee.HourlyCost.Name, Schema.Employee.HourlyCost.Name);
                    bulkCopy.ColumnMappings.Add(Schema.Employee.ContactInfoID.Name, Schema.Employee.ContactInfoID.Name);
                    bulkCopy.ColumnMappings.Add(Schema.Employee.CustomInfoID.Name, Schema.Employee.CustomInfoID.Name);
                    bulkCopy.ColumnMappings.Add(Schema.Employee.DesiredWorkWeekDuration.Name, Schema.Employee.DesiredWorkWeekDuration.Name);
                    bulkCopy.ColumnMappings.Add(Schema.Employee.MaxWorkDurationPerDay.Name, Schema.Employee.MaxWorkDurationPerDay.Name);
                    bulkCopy.ColumnMappings.Add(Schema.Employee.MinWorkDurationPerDay.Name, Schema.Employee.MinWorkDurationPerDay.Name);
                    bulkCopy.ColumnMappings.Add(Schema.Employee.MaxWorkDurationPerWeek.Name, Schema.Employee.MaxWorkDurationPerWeek.Name);
                    bulkCopy.ColumnMappings.Add(Schema.Employee.MinWorkDurationPerWeek.Name, Schema.Employee.MinWorkDurationPerWeek.Name);
                    bulkCopy.ColumnMappings.Add(Schema.Employee.MaxOvertimeDurationPerDay.Name, Schema.Employee.MaxOvertimeDurationPerDay.Name);
                    bulkCopy.ColumnMappings.Add(Schema.Employee.MaxOvertimeDurationPerWeek.Name, Schema.Employee.MaxOvertimeDurationPerWeek.Name);
                    bulkCopy.ColumnMappings.Add(Schema.Employee.MaxConsecutiveWorkDays.Name, Schema.Employee.MaxConsecutiveWorkDays.Name);
                    bulkCopy.ColumnMappings.Add(Schema.Employee.IsOvertimeExempt.Name, Schema.Employee.IsOvertimeExempt.Name);
                    bulkCopy.ColumnMappings.Add(Schema.Employee.DateStarted.Name, Schema.Employee.DateStarted.Name);
                    bulkCopy.ColumnMappings.Add(Schema.Employee.DateTerminated.Name, Schema.Employee.DateTerminated.Name);
                    bulkCopy.ColumnMappings.Add(Schema.Employee.Gender_DefID.Name, Schema.Employee.Gender_DefID.Name);
                    bulkCopy.ColumnMappings.Add(Schema.Employee.Team_DefID.Name, Schema.Employee.Team_DefID.Name);
                    bulkCopy.ColumnMappings.Add(Schema.Employee.PictureInfoID.Name, Schema.Employee.PictureInfoID.Name);
                    bulkCopy.ColumnMappings.Add(Schema.Employee.Notes.Name, Schema.Employee.Notes.Name);

                    bulkCopy.WriteToServer(batchDataTable);
                    bulkCopy.Close();
                }

                int idAfterInsert = GetMaxID(connection, "Employee");
                // On a mismatch success becomes false, and the entities keep their IDs and
                // IsDirty.
                success = (idAfterInsert == (idBeforeInsert + entities.Count));
            }

            if (success == true)
            {
                if (RecordActivity)
                {
                    StartActivityLog();
                }
                for (int i = 0; i < entities.Count; i++)
                {
                    int id = idBeforeInsert + i + 1;
                    if (RecordActivity)
                    {
                        AddActivityLogEntry(entities[i], "Employee", entities[i].ID, id);
                    }
                    // Assigned after the log entry, so the entry holds the old ID 0 and the new
                    // ID.
                    entities[i].ID = id;
                    entities[i].IsDirty = false;
                }
                if (RecordActivity)
                {
                    success &= SaveActivityLog(connection);
                }
            }

            // Runs whether or not the copy succeeded.
            if (UseDictionary)
            {
                ResetDictionaryLastRefreshed();
            }

            return success;
        }

        /// <summary>
        /// The criteria for bulk insert is that there are at least fifty entries and all of them are to be inserted.
        /// </summary>
        /// <param name="entities"></param>
        /// <returns></returns>
        private bool IsBulkInsertable(List<Employee> entities)
        {
            // Example: 49 new entities give false. 50 new entities give true. 50 entities where
            // one has an ID or is marked for deletion give false, and the loop stops at the first
            // such entity.
            bool isBulkInsertable = false;

            if (entities.Count >= 50)
            {
                isBulkInsertable = true;

                foreach (Employee entity in entities)
                {
                    // A stored entity, or one to be deleted, rules out the bulk copy, which can
                    // only insert.
                    if ((entity.ID != 0) || (entity.MarkedForDeletion))
                    {
                        isBulkInsertable = false;
                        break;
                    }
                }
            }

            return isBulkInsertable;
        }

        /// <summary>
        /// Returns true, so every successful save writes activity log entries.
        /// </summary>
        private bool RecordActivity
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Builds the adapter's update command. Each @ parameter is bound to the batch table column
        /// of the same field, so the adapter fills it from each Modified row. LastUpdated is set by
        /// the server with getdate(), DateCreated keeps its stored value, and ID appears only in
        /// the WHERE.
        /// </summary>
        private CommandWrapper GenerateBatchUpdateCommand(ConnectionWrapper connection)
        {
            // Do not include ID in save statement.  SaveNoChildren because ContactInfo, CustomInfo and Employee are in an object inheritance.
            string commandString = "UPDATE [Employee] SET" +
                "    Code = @code," +
                "    Name = @name," +
                "    IsActive = @isActive," +
                "    IsPortalAllowed = @isPortalAllowed," +
                "    IsInPortalDirectory = @isInPortalDirectory," +
                "    PortalPassword = @portalPassword," +
                "    PortalPasswordConfirmationToken = @portalPasswordConfirmationToken," +
                "    PortalPasswordConfirmationTokenExpirationDate = @portalPasswordConfirmationTokenExpirationDate," +
                "    Position_DefID = @position_DefID," +
                "    HourlyCost = @hourlyCost," +
                "    ContactInfoID = @contactInfoID," +
                "    CustomInfoID = @customInfoID," +
                "    DesiredWorkWeekDuration = @desiredWorkWeekDuration," +
                "    MaxWorkDurationPerDay = @maxWorkDurationPerDay," +
                "    MinWorkDurationPerDay = @minWorkDurationPerDay," +
                "    MaxWorkDurationPerWeek = @maxWorkDurationPerWeek," +
                "    MinWorkDurationPerWeek = @minWorkDurationPerWeek," +
                "    MaxOvertimeDurationPerDay = @maxOvertimeDurationPerDay," +
                "    MaxOvertimeDurationPerWeek = @maxOvertimeDurationPerWeek," +
                "    MaxConsecutiveWorkDays = @maxConsecutiveWorkDays," +
                "    IsOvertimeExempt = @isOvertimeExempt," +
                "    DateStarted = @dateStarted," +
                "    DateTerminated = @dateTerminated," +
                "    Gender_DefID = @gender_DefID," +
                "    Team_DefID = @team_DefID," +
                "    PictureInfoID = @pictureInfoID," +
                "    Notes = @notes," +
                "    LastUpdated = getdate() " +
                "WHERE ID = @id";

            // SetParameterSourceColumn binds each name to a batch table column; the names must
            // match the @ names in the text.
            CommandWrapper command = Sql.CreateCommand(commandString, connection);
            Sql.SetParameterSourceColumn(command, "@code", Schema.Employee.Code);
            Sql.SetParameterSourceColumn(command, "@name", Schema.Employee.Name);
            Sql.SetParameterSourceColumn(command, "@isActive", Schema.Employee.IsActive);
            Sql.SetParameterSourceColumn(command, "@isPortalAllowed", Schema.Employee.IsPortalAllowed);
            Sql.SetParameterSourceColumn(command, "@isInPortalDirectory", Schema.Employee.IsInPortalDirectory);
            Sql.SetParameterSourceColumn(command, "@portalPassword", Schema.Employee.PortalPassword);
            Sql.SetParameterSourceColumn(command, "@portalPasswordConfirmationToken", Schema.Employee.PortalPasswordConfirmationToken);
            Sql.SetParameterSourceColumn(command, "@portalPasswordConfirmationTokenExpirationDate", Schema.Employee.PortalPasswordConfirmationTokenExpirationDate);
            Sql.SetParameterSourceColumn(command, "@position_DefID", Schema.Employee.Position_DefID);
            Sql.SetParameterSourceColumn(command, "@hourlyCost", Schema.Employee.HourlyCost);
            Sql.SetParameterSourceColumn(command, "@contactInfoID", Schema.Employee.ContactInfoID);
            Sql.SetParameterSourceColumn(command, "@customInfoID", Schema.Employee.CustomInfoID);
            Sql.SetParameterSourceColumn(command, "@desiredWorkWeekDuration", Schema.Employee.DesiredWorkWeekDuration);
            Sql.SetParameterSourceColumn(command, "@maxWorkDurationPerDay", Schema.Employee.MaxWorkDurationPerDay);
            Sql.SetParameterSourceColumn(command, "@minWorkDurationPerDay", Schema.Employee.MinWorkDurationPerDay);
            Sql.SetParameterSourceColumn(command, "@maxWorkDurationPerWeek", Schema.Employee.MaxWorkDurationPerWeek);
            Sql.SetParameterSourceColumn(command, "@minWorkDurationPerWeek", Schema.Employee.MinWorkDurationPerWeek);
            Sql.SetParameterSourceColumn(command, "@maxOvertimeDurationPerDay", Schema.Employee.MaxOvertimeDurationPerDay);
            Sql.SetParameterSourceColumn(command, "@maxOvertimeDurationPerWeek", Schema.Employee.MaxOvertimeDurationPerWeek);
            Sql.SetParameterSourceColumn(command, "@maxConsecutiveWorkDays", Schema.Employee.MaxConsecutiveWorkDays);
            Sql.SetParameterSourceColumn(command, "@isOvertimeExempt", Schema.Employee.IsOvertimeExempt);
            Sql.SetParameterSourceColumn(command, "@dateStarted", Schema.Employee.DateStarted);
            Sql.SetParameterSourceColumn(command, "@dateTerminated", Schema.Employee.DateTerminated);
            Sql.SetParameterSourceColumn(command, "@gender_DefID", Schema.Employee.Gender_DefID);
            Sql.SetParameterSourceColumn(command, "@team_DefID", Schema.Employee.Team_DefID);
            Sql.SetParameterSourceColumn(command, "@pictureInfoID", Schema.Employee.PictureInfoID);
            Sql.SetParameterSourceColumn(command, "@notes", Schema.Employee.Notes);
            Sql.SetParameterSourceColumn(command, "@id", Schema.Employee.ID);
            // Nothing is copied back into the row after an update, so the row keeps the values it
            // was built with.
            command.Command.UpdatedRowSource = UpdateRowSource.None;

            return command;
        }

        private CommandWrapper GenerateBatchInsertCommand(ConnectionWrapper connection)
        {
            // Do not include ID in save statement.  SaveNoChildren because ContactInfo, CustomInfo and Employee are in an object inheritance.
            string commandString = "INSERT INTO [Employee] (" +
                "   Code," +
                "    Name," +
                "    IsActive," +
                "    IsPortalAllowed," +
                "    IsInPortalDirectory," +
                "    PortalPassword," +
                "    PortalPasswordConfirmationToken," +
                "    PortalPasswordConfirmationTokenExpirationDate," +
                "    Position_DefID," +
                "    HourlyCost," +
                "    ContactInfoID," +
                "    CustomInfoID," +
                "    DesiredWorkWeekDuration," +
                "    MaxWorkDurationPerDay," +
                "    MinWorkDurationPerDay," +
                "    MaxWorkDurationPerWeek," +
                "    MinWorkDurationPerWeek," +
                "    MaxOvertimeDurationPerDay," +
                "    MaxOvertimeDurationPerWeek," +
                "    MaxConsecutiveWorkDays," +
                "    IsOvertimeExempt," +
                "    DateStarted," +
                "    DateTerminated," +
                "    Gender_DefID," +
                "    Team_DefID," +
                "    PictureInfoID," +
                "    Notes," +
                "    LastUpdated," +
                "    DateCreated) " +
                "VALUES\t" +
                "(    @code," +
                "    @name," +
                "    @isActive," +
                "    @isPortalAllowed," +
                "    @isInPortalDirectory," +
                "    @portalPassword," +
                "    @portalPasswordConfirmationToken," +
                "    @portalPasswordConfirmationTokenExpirationDate," +
                "    @position_DefID," +
                "    @hourlyCost," +
                "    @contactInfoID," +
                "    @customInfoID," +
                "    @desiredWorkWeekDuration," +
                "    @maxWorkDurationPerDay," +
                "    @minWorkDurationPerDay," +
                "    @maxWorkDurationPerWeek," +
                "    @minWorkDurationPerWeek," +
                "    @maxOvertimeDurationPerDay," +
                "    @maxOvertimeDurationPerWeek," +
                "    @maxConsecutiveWorkDays," +
                "    @isOvertimeExempt," +
                "    @dateStarted," +
                "    @dateTerminated," +
                "    @gender_DefID," +
                "    @team_DefID," +
                "    @pictureInfoID," +
                "    @notes," +
                "    getdate()," +
                "    getdate()) " +
                "SET @id = SCOPE_IDENTITY() ";
            CommandWrapper command = Sql.CreateCommand(commandString, connection);
            Sql.SetParameterSourceColumn(command, "@code", Schema.Employee.Code);
            Sql.SetParameterSourceColumn(command, "@name", Schema.Employee.Name);
            Sql.SetParameterSourceColumn(command, "@isActive", Schema.Employee.IsActive);
            Sql.SetParameterSourceColumn(command, "@isPortalAllowed", Schema.Employee.IsPortalAllowed);
            Sql.SetParameterSourceColumn(command, "@isInPortalDirectory", Schema.Employee.IsInPortalDirectory);
            Sql.SetParameterSourceColumn(command, "@portalPassword", Schema.Employee.PortalPassword);
            Sql.SetParameterSourceColumn(command, "@portalPasswordConfirmationToken", Schema.Employee.PortalPasswordConfirmationToken);
            Sql.SetParameterSourceColumn(command, "@portalPasswordConfirmationTokenExpirationDate", Schema.Employee.PortalPasswordConfirmationTokenExpirationDate);
            Sql.SetParameterSourceColumn(command, "@position_DefID", Schema.Employee.Position_DefID);
            Sql.SetParameterSourceColumn(command, "@hourlyCost", Schema.Employee.HourlyCost);
            Sql.SetParameterSourceColumn(command, "@contactInfoID", Schema.Employee.ContactInfoID);
            Sql.SetParameterSourceColumn(command, "@customInfoID", Schema.Employee.CustomInfoID);
            Sql.SetParameterSourceColumn(command, "@desiredWorkWeekDuration", Schema.Employee.DesiredWorkWeekDuration);
            Sql.SetParameterSourceColumn(command, "@maxWorkDurationPerDay", Schema.Employee.MaxWorkDurationPerDay);
            Sql.SetParameterSourceColumn(command, "@minWorkDurationPerDay", Schema.Employee.MinWorkDurationPerDay);
            Sql.SetParameterSourceColumn(command, "@maxWorkDurationPerWeek", Schema.Employee.MaxWorkDurationPerWeek);
            Sql.SetParameterSourceColumn(command, "@minWorkDurationPerWeek", Schema.Employee.MinWorkDurationPerWeek);
            Sql.SetParameterSourceColumn(command, "@maxOvertimeDurationPerDay", Schema.Employee.MaxOvertimeDurationPerDay);
            Sql.SetParameterSourceColumn(command, "@maxOvertimeDurationPerWeek", Schema.Employee.MaxOvertimeDurationPerWeek);
            Sql.SetParameterSourceColumn(command, "@maxConsecutiveWorkDays", Schema.Employee.MaxConsecutiveWorkDays);
            Sql.SetParameterSourceColumn(command, "@isOvertimeExempt", Schema.Employee.IsOvertimeExempt);
            Sql.SetParameterSourceColumn(command, "@dateStarted", Schema.Employee.DateStarted);
            Sql.SetParameterSourceColumn(command, "@dateTerminated", Schema.Employee.DateTerminated);
            Sql.SetParameterSourceColumn(command, "@gender_DefID", Schema.Employee.Gender_DefID);
            Sql.SetParameterSourceColumn(command, "@team_DefID", Schema.Employee.Team_DefID);
            Sql.SetParameterSourceColumn(command, "@pictureInfoID", Schema.Employee.PictureInfoID);
            Sql.SetParameterSourceColumn(command, "@notes", Schema.Employee.Notes);
            // @id is an output parameter bound to the ID column. UpdatedRowSource.OutputParameters
            // writes its value back into the row after each insert, and BulkSave then reads that
            // ID and assigns it to the entity.
            Sql.SetParameterSourceColumn(command, "@id", Schema.Employee.ID, ParameterDirection.Output);
            command.Command.UpdatedRowSource = UpdateRowSource.OutputParameters;

            return command;
        }

        /// <summary>
        /// Delete command keyed only on ID; no other column of the row is consulted.
        /// </summary>
        private CommandWrapper GenerateBatchDeleteCommand(ConnectionWrapper connection)
        {
            string commandText = "DELETE FROM [Employee] WHERE ID = @id ";
            CommandWrapper command = Sql.CreateCommand(commandText, connection);
            Sql.SetParameterSourceColumn(command, "@id", Schema.Employee.ID);
            command.Command.UpdatedRowSource = UpdateRowSource.None;

            return command;
        }

        /// <summary>
        /// Builds the in-memory table that carries entities to the adapter or to SqlBulkCopy.
        /// RowIndex comes first and links rows to entities, and the other columns mirror the
        /// Employee fields written by the insert and update commands. The column names must match
        /// those bound by SetParameterSourceColumn and by the bulk copy mappings, or those bindings
        /// have no source.
        /// </summary>
        private DataTable CreateBatchDataTable()
        {
            DataTable dataTable = new DataTable();
            Sql.AddColumn(dataTable, BatchTableSchema.RowIndex);
            Sql.AddColumn(dataTable, Schema.Employee.ID);
            Sql.AddColumn(dataTable, Schema.Employee.Code);
            Sql.AddColumn(dataTable, Schema.Employee.Name);
            Sql.AddColumn(dataTable, Schema.Employee.IsActive);
            Sql.AddColumn(dataTable, Schema.Employee.IsPortalAllowed);
            Sql.AddColumn(dataTable, Schema.Employee.IsInPortalDirectory);
            Sql.AddColumn(dataTable, Schema.Employee.PortalPassword);
            Sql.AddColumn(dataTable, Schema.Employee.PortalPasswordConfirmationToken);
            Sql.AddColumn(dataTable, Schema.Employee.PortalPasswordConfirmationTokenExpirationDate);
            Sql.AddColumn(dataTable, Schema.Employee.Position_DefID);
            Sql.AddColumn(dataTable, Schema.Employee.HourlyCost);
            Sql.AddColumn(dataTable, Schema.Employee.ContactInfoID);
            Sql.AddColumn(dataTable, Schema.Employee.CustomInfoID);
            Sql.AddColumn(dataTable, Schema.Employee.DesiredWorkWeekDuration);
            Sql.AddColumn(dataTable, Schema.Employee.MaxWorkDurationPerDay);
            Sql.AddColumn(dataTable, Schema.Employee.MinWorkDurationPerDay);
            Sql.AddColumn(dataTable, Schema.Employee.MaxWorkDurationPerWeek);
            Sql.AddColumn(dataTable, Schema.Employee.MinWorkDurationPerWeek);
            Sql.AddColumn(dataTable, Schema.Employee.MaxOvertimeDurationPerDay);
            Sql.AddColumn(dataTable, Schema.Employee.MaxOvertimeDurationPerWeek);
            Sql.AddColumn(dataTable, Schema.Employee.MaxConsecutiveWorkDays);
            Sql.AddColumn(dataTable, Schema.Employee.IsOvertimeExempt);
            Sql.AddColumn(dataTable, Schema.Employee.DateStarted);
            Sql.AddColumn(dataTable, Schema.Employee.DateTerminated);
            Sql.AddColumn(dataTable, Schema.Employee.Gender_DefID);
            Sql.AddColumn(dataTable, Schema.Employee.Team_DefID);
            Sql.AddColumn(dataTable, Schema.Employee.PictureInfoID);
            Sql.AddColumn(dataTable, Schema.Employee.Notes);

            return dataTable;
        }

        /// <summary>
        /// Adds a row to the batch data table.
        /// </summary>
        /// <param name="batchDataTable">A table which has the proper columns to serve as a parameter source for the saving data to a entities.</param>
        /// <param name="entity">A entity currently being saved.</param>
        /// <returns>The row index of the entity in entities.  This links each row back to a specific entity in case it was deleted or inserted.</returns>
        private int AddBatchDataTableRow(DataTable batchDataTable, Employee entity)
        {
            // Rows.Count before the add is this row's position, so successive calls return 0, 1, 2
            // and so on.
            int rowIndex = batchDataTable.Rows.Count;
            DataRow row = batchDataTable.NewRow();
            Sql.Write(row, BatchTableSchema.RowIndex, rowIndex);
            Sql.Write(row, Schema.Employee.ID, entity.ID);
            Sql.Write(row, Schema.Employee.Code, entity.Code);
            Sql.Write(row, Schema.Employee.Name, entity.Name);
            Sql.Write(row, Schema.Employee.IsActive, entity.IsActive);
            Sql.Write(row, Schema.Employee.IsPortalAllowed, entity.IsPortalAllowed);
            Sql.Write(row, Schema.Employee.IsInPortalDirectory, entity.IsInPortalDirectory);
            Sql.Write(row, Schema.Employee.PortalPassword, entity.PortalPassword);
            Sql.Write(row, Schema.Employee.PortalPasswordConfirmationToken, entity.PortalPasswordConfirmationToken);
            Sql.Write(row, Schema.Employee.PortalPasswordConfirmationTokenExpirationDate, entity.PortalPasswordConfirmationTokenExpirationDate);
            // Position, ContactInfo, CustomInfo, Gender, Team and PictureInfo are each read for
            // their ID, so all of them must be non-null when an entity is saved.
            Sql.Write(row, Schema.Employee.Position_DefID, entity.Position.ID);
            Sql.Write(row, Schema.Employee.HourlyCost, entity.HourlyCost);
            Sql.Write(row, Schema.Employee.ContactInfoID, entity.ContactInfo.ID);
            Sql.Write(row, Schema.Employee.CustomInfoID, entity.CustomInfo.ID);
            Sql.Write(row, Schema.Employee.DesiredWorkWeekDuration, entity.DesiredWorkWeekDuration);
            Sql.Write(row, Schema.Employee.MaxWorkDurationPerDay, entity.MaxWorkDurationPerDay);
            Sql.Write(row, Schema.Employee.MinWorkDurationPerDay, entity.MinWorkDurationPerDay);
            Sql.Write(row, Schema.Employee.MaxWorkDurationPerWeek, entity.MaxWorkDurationPerWeek);
            Sql.Write(row, Schema.Employee.MinWorkDurationPerWeek, entity.MinWorkDurationPerWeek);
            Sql.Write(row, Schema.Employee.MaxOvertimeDurationPerDay, entity.MaxOvertimeDurationPerDay);
            Sql.Write(row, Schema.Employee.MaxOvertimeDurationPerWeek, entity.MaxOvertimeDurationPerWeek);
            Sql.Write(row, Schema.Employee.MaxConsecutiveWorkDays, entity.MaxConsecutiveWorkDays);
            Sql.Write(row, Schema.Employee.IsOvertimeExempt, entity.IsOvertimeExempt);
            Sql.Write(row, Schema.Employee.DateStarted, entity.DateStarted);
            Sql.Write(row, Schema.Employee.DateTerminated, entity.DateTerminated);
            Sql.Write(row, Schema.Employee.Gender_DefID, entity.Gender.ID);
            Sql.Write(row, Schema.Employee.Team_DefID, entity.Team.ID);
            Sql.Write(row, Schema.Employee.PictureInfoID, entity.PictureInfo.ID);
            Sql.Write(row, Schema.Employee.Notes, entity.Notes);
            batchDataTable.Rows.Add(row);
            // AcceptChanges moves the new row to Unchanged, and this is required. SetAdded and
            // SetModified throw unless a row is Unchanged. Delete on a row still in the Added
            // state would remove it from the table instead of marking it Deleted for the adapter.
            row.AcceptChanges();
            // Deletion is checked first, so an entity marked for deletion becomes a Deleted row
            // even with ID 0; the filter in BulkSave keeps that case out.
            if (entity.MarkedForDeletion)
            {
                // Delete on an Unchanged row marks it Deleted and keeps it in the table, so the
                // delete command is sent for it.
                row.Delete();
            }
            else if (entity.ID == 0)
            {
                // New entities become Added rows, which need the insert command.
                row.SetAdded();
            }
            else
            {
                // Existing entities that are kept become Modified rows, which need the update
                // command.
                row.SetModified();
            }

            return rowIndex;
        }
        #endregion
    }
}
