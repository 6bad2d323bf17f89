/*
 * Loads and saves PunchEntry records in the [PunchEntry] SQL table. Reads build one SELECT for all
 * rows, for a single ID, or for an IN-list of parent Punch IDs. PopulateDictionary turns each
 * result row into a PunchEntry and loads its PunchReason through DefinitionPersistence. Saves all
 * go through BulkSave. Large all-new batches use SqlBulkCopy. Any other batch is staged as rows of
 * a DataTable, and each row's state picks an insert, update or delete command that one adapter
 * runs; generated IDs are then copied back onto the entities. Each thread gets its own instance,
 * and because UseDictionary and RecordActivity both return false as written, the cache and
 * activity-log branches are never taken.
 */
using System;
using System.Collections.Generic;

using System.Data;
using System.Data.SqlClient;

using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo;
using TORSATRA.SnapSchedulePremium.SDK.Schema;
using PunchEntry_Schema = TORSATRA.SnapSchedulePremium.SDK.Schema.PunchEntry;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo
{
  /// <summary>
  /// This Class implements the Persistence Class for PunchEntry business entities.
  /// </summary>
  internal class PunchEntryPersistence : BaseEntityPersistence
  {
		#region Variables

    //Instantiation of the abstract class instance variable.
    [ThreadStatic]
    private static PunchEntryPersistence instance;

    /// <summary>
    /// A Dictionary of the persistence class's entities.
    /// </summary>
    private Dictionary<int, PunchEntry> dictionary = null;  //Only Instantiate when required.

		#endregion

		#region Properties

    /// <summary>
    /// Creates the instance on first use. Because the backing field is ThreadStatic, each thread
    /// builds and keeps its own PunchEntryPersistence, together with that instance's dictionary
    /// field.
    /// </summary>
    public static PunchEntryPersistence Instance
    {
      get
      {
        if (instance == null)
        {
          instance = new PunchEntryPersistence();
        }
        return instance;
      }
    }

    /// <summary>
    /// Clears only the calling thread's instance. The next Instance access on this thread builds a
    /// fresh one, and other threads keep theirs.
    /// </summary>
    public static void KillInstance()
    {
      if (instance != null)
      {
        instance = null;
      }
    }

    /// <summary>
    /// Single place to locate whether or a not a request for an entity 
    /// to a persistence class will pull data from the dictionary instantiated for
    /// an entity or directly from the database.
    /// </summary>
    private bool UseDictionary
    {
      get
      {
 
        // Always false, so Read, ReadAll and BulkSave take their database branches, and
        // GetDictionary is never reached from them.
        return false;
      }
    }

		#endregion

		#region Methods - Private
		#region Dictionary Helpers

    /// <summary>
    /// Wrapper used to judge the use of a stored copy of the entity rather 
    /// than create a new one.  Also check to see if the dictionary is out of date.
    /// </summary>
    private Dictionary<int, PunchEntry> GetDictionary(ConnectionWrapper connection)
    {
      // GetDictionary is only meant for the caching path. Calling it while UseDictionary is false
      // is reported through ArgumentValidation.Fail.
      if (!UseDictionary)
      {
        ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
      }

      // Reloads the whole table when the base class reports that the LastUpdated column indicates
      // a change, or when nothing has been loaded yet.
      if (CheckIfDictionaryNeedsRefreshing(PunchEntry_Schema.LastUpdated) || dictionary == null)
      {
        this.dictionary = ReadDictionary(connection);
      }

      return dictionary;
    }

    private Dictionary<int, PunchEntry> ReadDictionary(ConnectionWrapper connection)
    {
      // An id of 0 and an empty field name leave the query without a WHERE clause, so every row is
      // returned.
      return ReadDictionary(connection, 0, string.Empty, string.Empty);
    }

    private Dictionary<int, PunchEntry> ReadDictionary(ConnectionWrapper connection, int id)
    {
      return ReadDictionary(connection, id, string.Empty, string.Empty);
    }

    /// <summary>
    /// Method takes the parent ids (ex. departmentID, positionID, employeeID, etc) 
    /// and hydrates the list entities associated with them based on the table column that stores them.
    /// </summary>
    private Dictionary<int, PunchEntry> ReadDictionary(ConnectionWrapper connection, string parentIDFieldName, List<int> parentIDList)
    {
      // Joins the IDs, each formatted by Formatter.FormatInteger, with ", " between them. For
      // example, the three IDs 4, 9 and 12 give three formatted values separated by two commas.
      string parentIDListString = string.Empty;

      foreach(int parentID in parentIDList) 
      {
        if (parentIDListString.Length > 0)
        {
          parentIDListString += ", ";
        }
        parentIDListString += Formatter.FormatInteger(parentID);
      }

      // Passing id 0 makes the four-argument overload use the parent-field IN filter instead of
      // the ID filter.
      return ReadDictionary(connection, 0, parentIDFieldName, parentIDListString);
    }

    private Dictionary<int, PunchEntry> ReadDictionary(ConnectionWrapper connection, int id, string parentIDFieldName, string parentIDListString)
    {
      string sqlText = string.Empty;

       sqlText += "SELECT * FROM [PunchEntry] ";
       
      // A non-zero id takes precedence over the parent filter. The two filters are never combined.
      if (id != 0)
      {
        sqlText += "WHERE [PunchEntry].ID = @id ";
      }
      else if (parentIDFieldName.Length > 0)
      {
        // The column name and the ID list are written into the SQL text itself. Only the single-ID
        // case uses a parameter.
        sqlText += string.Format("WHERE [PunchEntry].{0} IN ({1}) ", parentIDFieldName, parentIDListString);
      }

      CommandWrapper command = Sql.CreateCommand(sqlText, connection);
      if (id != 0)
      {
        // The parameter is added only when the WHERE clause refers to @id, so the text and the
        // parameters stay in step.
        command.AddParameter("@id", SqlDbType.Int).Value = id;
      }
      DataSet data = Sql.ExecuteDataSet(command);
      Dictionary<int, PunchEntry> returnValue = new Dictionary<int, PunchEntry>();
      // Only the first table of the returned DataSet is read.
      PopulateDictionary(returnValue, connection, Sql.GetTable(data, 0));
      return returnValue;
    }

    /// <summary>
    /// Maps each row onto a new PunchEntry. PunchReason is resolved with one DefinitionPersistence
    /// read per row, so 200 rows mean 200 definition reads. IsDirty is cleared because the entity
    /// matches the database. A null table leaves the dictionary unchanged.
    /// </summary>
    internal void PopulateDictionary(Dictionary<int, PunchEntry> dictionary, ConnectionWrapper connection, DataTable table)
    {
      if (table != null)
      {
        PunchEntry entity;
        foreach (DataRow row in table.Rows)
        {
          entity = new PunchEntry();

          entity.ID = Sql.ReadInt(row, PunchEntry_Schema.ID);
          entity.PunchID = Sql.ReadInt(row, PunchEntry_Schema.PunchID);
          entity.PunchTypeValue = Sql.ReadInt(row, PunchEntry_Schema.PunchTypeValue);
          entity.PunchDate = Sql.ReadDateTime(row, PunchEntry_Schema.PunchDate);
          entity.DeviceIdentifier = Sql.ReadString(row, PunchEntry_Schema.DeviceIdentifier);
          entity.DeviceLatitude = Sql.ReadDouble(row, PunchEntry_Schema.DeviceLatitude);
          entity.DeviceLongitude = Sql.ReadDouble(row, PunchEntry_Schema.DeviceLongitude);
          entity.PunchReason = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, PunchEntry_Schema.PunchReason_DefID));
          entity.Notes = Sql.ReadString(row, PunchEntry_Schema.Notes);
          entity.IsAdjusted = Sql.ReadBoolean(row, PunchEntry_Schema.IsAdjusted);
          entity.DateOffset = Sql.ReadInt(row, PunchEntry_Schema.DateOffset);

          entity.DateCreated = Sql.ReadDateTime(row, PunchEntry_Schema.DateCreated);
          entity.LastUpdated = Sql.ReadDateTime(row, PunchEntry_Schema.LastUpdated);
          entity.DBRowVersion = Sql.ReadBinary(row, PunchEntry_Schema.DBRowVersion);

          entity.IsDirty = false;
          // If two rows carry the same ID, the first one is kept and later ones are skipped, so
          // Add never throws on a duplicate key.
          if (!dictionary.ContainsKey(entity.ID))
          {
            dictionary.Add(entity.ID, entity);
          }
        }
      }
    }

		#endregion

    /// <summary>
    /// When id is 0 or no row matches, the method returns a newly constructed PunchEntry rather
    /// than null, so callers never get a null here.
    /// </summary>
    internal PunchEntry Read(ConnectionWrapper connection, int id)
    {
      PunchEntry entity = new PunchEntry();

      if (id != 0)
      {
        if (UseDictionary)
        {
        Dictionary<int, PunchEntry> dictionary = GetDictionary(connection);

        if (dictionary.ContainsKey(id))
        {
          // Hands out the result of Clone instead of the stored object. The reason is then re-read
          // and IsDirty reset, so the caller's copy is separate from the cache.
          entity = dictionary[id].Clone();

          entity.PunchReason = DefinitionPersistence.Instance.Read(connection, entity.PunchReason.ID);

          entity.IsDirty = false;
        }
        }
        else
        {
          Dictionary<int, PunchEntry> dictionary = ReadDictionary(connection, id);

          if (dictionary.ContainsKey(id))
          {
            // The database branch returns the freshly built object directly, since nothing else
            // holds a reference to it.
            entity = dictionary[id];
          }
        }
      }
      return entity;
    }

    /// <summary>
    /// Returns every PunchEntry in the table, or an empty list if there are none.
    /// </summary>
    internal List<PunchEntry> ReadAll(ConnectionWrapper connection)
    {
      List<PunchEntry> entities = new List<PunchEntry>();

      if (UseDictionary)
      {
      Dictionary<int, PunchEntry> dictionary = GetDictionary(connection);
      foreach (PunchEntry savedEntity in dictionary.Values)
      {
        PunchEntry entity;

        entity = savedEntity.Clone();
        entity.PunchReason = DefinitionPersistence.Instance.Read(connection, entity.PunchReason.ID);
        entity.IsDirty = false;

        entities.Add(entity);
      }
      }
      else
      {
        {
          // Reads the whole table in one query, then copies the entities out of the dictionary
          // values.
          Dictionary<int, PunchEntry> dictionary = ReadDictionary(connection);
          entities.AddRange(dictionary.Values);
        }
      }

      return entities;
    }

    /// <summary>
    /// Returns the entries whose PunchID matches any of the given Punch objects' IDs. An empty
    /// parents list returns an empty list without running a query.
    /// </summary>
    internal List<PunchEntry> ReadAll(ConnectionWrapper connection, List<Punch> parents)
    {
      List<PunchEntry> entities = new List<PunchEntry>();
      if (parents.Count > 0)
      {
        List<int> parentIDList = new List<int>();
        foreach (Punch parent in parents)
        {
          parentIDList.Add(parent.ID);
        }

        if (UseDictionary)
        {
        Dictionary<int, PunchEntry> dictionary = GetDictionary(connection);
        foreach (PunchEntry savedEntity in dictionary.Values)
        {
          // In the cached branch the parent filter runs in memory, using a linear Contains check
          // for each stored entry.
          if (parentIDList.Contains(savedEntity.PunchID))
          {
            PunchEntry entity;

            entity = savedEntity.Clone();

            entity.PunchReason = DefinitionPersistence.Instance.Read(connection, entity.PunchReason.ID);
            entity.IsDirty = false;

            entities.Add(entity);
          }
        }
        }
        else
        {
          {
            // Filters on the PunchID column, which stores the owning Punch's ID.
            Dictionary<int, PunchEntry> dictionary = ReadDictionary(connection, "PunchID", parentIDList);
            entities.AddRange(dictionary.Values);
          }
        }
      }
      return entities;
    }

    /// <summary>
    /// Fills an existing entity from one row, using the same column mapping as PopulateDictionary.
    /// It includes the DefinitionPersistence read for PunchReason and leaves IsDirty false.
    /// </summary>
    internal void Populate(PunchEntry entity, ConnectionWrapper connection, DataRow row)
    {
      ArgumentValidation.CheckNull(row, "row");

      entity.ID = Sql.ReadInt(row, PunchEntry_Schema.ID);
      entity.PunchID = Sql.ReadInt(row, PunchEntry_Schema.PunchID);
      entity.PunchTypeValue = Sql.ReadInt(row, PunchEntry_Schema.PunchTypeValue);
      entity.PunchDate = Sql.ReadDateTime(row, PunchEntry_Schema.PunchDate);
      entity.DeviceIdentifier = Sql.ReadString(row, PunchEntry_Schema.DeviceIdentifier);
      entity.DeviceLatitude = Sql.ReadDouble(row, PunchEntry_Schema.DeviceLatitude);
      entity.DeviceLongitude = Sql.ReadDouble(row, PunchEntry_Schema.DeviceLongitude);
      entity.PunchReason = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, PunchEntry_Schema.PunchReason_DefID));
      entity.Notes = Sql.ReadString(row, PunchEntry_Schema.Notes);
      entity.IsAdjusted = Sql.ReadBoolean(row, PunchEntry_Schema.IsAdjusted);
      entity.DateOffset = Sql.ReadInt(row, PunchEntry_Schema.DateOffset);

      entity.DateCreated = Sql.ReadDateTime(row, PunchEntry_Schema.DateCreated);
      entity.LastUpdated = Sql.ReadDateTime(row, PunchEntry_Schema.LastUpdated);
      entity.DBRowVersion = Sql.ReadBinary(row, PunchEntry_Schema.DBRowVersion);

      entity.IsDirty = false;
    }

    /// <summary>
    /// Same as Populate except that PunchReason is not touched, so no definition read occurs and
    /// the entity keeps whatever reason it already had.
    /// </summary>
    internal void PopulateNoChildren(PunchEntry entity, DataRow row)
    {
      ArgumentValidation.CheckNull(row, "row");

      entity.ID = Sql.ReadInt(row, PunchEntry_Schema.ID);
      entity.PunchID = Sql.ReadInt(row, PunchEntry_Schema.PunchID);
      entity.PunchTypeValue = Sql.ReadInt(row, PunchEntry_Schema.PunchTypeValue);
      entity.PunchDate = Sql.ReadDateTime(row, PunchEntry_Schema.PunchDate);
      entity.DeviceIdentifier = Sql.ReadString(row, PunchEntry_Schema.DeviceIdentifier);
      entity.DeviceLatitude = Sql.ReadDouble(row, PunchEntry_Schema.DeviceLatitude);
      entity.DeviceLongitude = Sql.ReadDouble(row, PunchEntry_Schema.DeviceLongitude);
      entity.Notes = Sql.ReadString(row, PunchEntry_Schema.Notes);
      entity.IsAdjusted = Sql.ReadBoolean(row, PunchEntry_Schema.IsAdjusted);
      entity.DateOffset = Sql.ReadInt(row, PunchEntry_Schema.DateOffset);

      entity.DateCreated = Sql.ReadDateTime(row, PunchEntry_Schema.DateCreated);
      entity.LastUpdated = Sql.ReadDateTime(row, PunchEntry_Schema.LastUpdated);
      entity.DBRowVersion = Sql.ReadBinary(row, PunchEntry_Schema.DBRowVersion);

      entity.IsDirty = false;
    }

    /// <summary>
    /// Wraps the single entity in a list so that single and batch saves share BulkSave's rules. The
    /// result is BulkSave's success flag.
    /// </summary>
    internal bool Save(ConnectionWrapper connection, PunchEntry entity)
    {
      List<PunchEntry> entities = new List<PunchEntry>();
      entities.Add(entity);
      return BulkSave(connection, entities);
    }

    internal bool BulkSave(ConnectionWrapper connection, List<PunchEntry> entities)
    {
      // result starts true and is combined with &= after each database step, so one failed step
      // makes the whole save return false.
      bool result = true;

      if (result)
      {
        // Batches that meet IsBulkInsertable go to SqlBulkCopy. Every other batch uses the
        // DataAdapter path below.
        if (IsBulkInsertable(entities))
        {
          result &= BulkInsert(connection, entities);
        }
        else
        {
          Dictionary<int, PunchEntry> updateDictionary = new Dictionary<int,PunchEntry>();
          List<int> deletedIDs = new List<int>();

          DataTable batchDataTable = CreateBatchDataTable();
          int rowIndex;
          foreach (PunchEntry entity in entities)
          {
            // Stages new entities that are not marked for deletion (insert), existing entities
            // that are marked for deletion (delete), and existing dirty entities (update). New
            // entities marked for deletion and clean existing ones are skipped.
            if ( (entity.ID == 0 && entity.MarkedForDeletion==false)
              || ((entity.ID != 0 && entity.MarkedForDeletion==true) || (entity.ID != 0 && entity.MarkedForDeletion==false && entity.IsDirty)))
            {
              // Each ID marked for deletion is staged only once; later entities in the list with
              // that ID are skipped. Only non-zero IDs are ever added, so new entities are never
              // skipped by this check.
              if (!deletedIDs.Contains(entity.ID))
              {
                rowIndex = AddBatchDataTableRow(batchDataTable, entity);
                // Keys the entity by its row position so that the adapter's results can be matched
                // back to it afterwards.
                updateDictionary.Add(rowIndex, entity);

                if (entity.MarkedForDeletion)
                {
                  deletedIDs.Add(entity.ID);
                }
              }
            }
          }

          if (updateDictionary.Count > 0)
          {
            // The adapter chooses a command for each row from its state, as set in
            // AddBatchDataTableRow: Added rows run the insert, Modified rows the update, and
            // Deleted rows the delete.
            AdapterWrapper adapter = Sql.CreateAdapter(batchDataTable);
            adapter.SetInsertCommand(GenerateBatchInsertCommand(connection));
            adapter.SetUpdateCommand(GenerateBatchUpdateCommand (connection));
            adapter.SetDeleteCommand(GenerateBatchDeleteCommand (connection));

            result &= Sql.ExecuteAdapter(adapter);

            if (result)
            {
              // Start Activity Log
              if (RecordActivity)
              {
                StartActivityLog();
              }


              // Rows without errors have their ID column, filled by the insert's output parameter
              // for new rows, copied back to the entity and IsDirty cleared. For an insert the
              // activity entry records the old ID 0 and the new ID.
              foreach (DataRow row in batchDataTable.Rows)
              {
                if (!row.HasErrors)
                {
                  rowIndex = Sql.ReadInt(row, BaseEntityPersistence.BatchTableSchema.RowIndex);
                  if (updateDictionary.ContainsKey(rowIndex))
                  {
                    // Write Activity Log Entry
                    if (RecordActivity)
                    {
                      AddActivityLogEntry(updateDictionary[rowIndex], "PunchEntry", updateDictionary[rowIndex].ID, Sql.ReadInt(row, PunchEntry_Schema.ID));
                    }

                    updateDictionary[rowIndex].ID = Sql.ReadInt(row, PunchEntry_Schema.ID);
                    updateDictionary[rowIndex].IsDirty = false;
                  }
                  else
                  {
                    ArgumentValidation.Fail("The dictionary [updateDictionary] does not contain a key for rowIndex [{0}].", rowIndex);
                  }
                }
                else
                {
                  if (row.RowState == DataRowState.Deleted)
                  {
                    // A deleted row's values can only be read through its Original version.
                    // Removing a failed delete's ID here means the deleted-record log written
                    // later covers only deletes that did not report an error.
                    int idDeleted = Sql.ReadInt(row, PunchEntry_Schema.ID, DataRowVersion.Original);
                    if (deletedIDs.Contains(idDeleted))
                    {
                      deletedIDs.Remove(idDeleted);
                    }
                  }
                }
              }

              if (RecordActivity)
              {
                // Write Activity Log Entries for Deletes.
                foreach(PunchEntry entity in entities)
                {
                  if (entity.MarkedForDeletion)
                  {
                    // Deletes are logged with the same ID as both the old and the new value, since
                    // the ID does not change.
                    AddActivityLogEntry(entity, "PunchEntry", entity.ID, entity.ID);
                  }
                }

                result &= SaveActivityLog(connection);
              }

              // Remaining Deleted Record Updates
              result &= CreateDeletedDatabaseUpdatedLogRecords(connection, "PunchEntry", deletedIDs);

              if (UseDictionary)
              {
              // Marks the cached dictionary as out of date so that the next GetDictionary call
              // reloads it.
              ResetDictionaryLastRefreshed();
              }
            }
          }
        }
      }

      return result;
    }

    /// <summary>
    /// Reads the table's highest ID, bulk-copies the rows, then reads it again. The save succeeds
    /// only if the gap equals the entity count; for example, 100 before and 60 entities requires
    /// 160 after, and the entities then receive IDs 101 to 160 in list order. If the check fails,
    /// the method returns false and the entities keep ID 0.
    /// </summary>
    private bool BulkInsert(ConnectionWrapper connection, List<PunchEntry> entities)
    {
      bool result = true;

      // Get Highest ID Before save.
      int maxID = GetMaxID(connection, "PunchEntry");

      // CREATE DATATABLE
      if (result)
      {
        // Reuses the adapter-path table. Its RowIndex column is dropped before the copy because
        // that column exists only for matching adapter results.
        DataTable batchDataTable = CreateBatchDataTable();
        foreach (PunchEntry entity in entities)
        {
          AddBatchDataTableRow(batchDataTable, entity);
        }

        // COPY Rows.
        batchDataTable.Columns.Remove("RowIndex");

        // Uses the wrapper's underlying SqlConnection and the transaction from
        // TransactionWrapper.GetTransaction, so the copy runs on the same connection as the
        // surrounding work.
        using(SqlBulkCopy bulkCopy = new SqlBulkCopy(connection.Connection, 
                                                    SqlBulkCopyOptions.Default, 
                                                    TransactionWrapper.GetTransaction()))
        {
          // Allows the copy up to 180 seconds before timing out.
          bulkCopy.BulkCopyTimeout = 180;
          bulkCopy.DestinationTableName = "PunchEntry";
          
          // Columns are mapped by name. ID is mapped as well, but without
          // SqlBulkCopyOptions.KeepIdentity SQL Server assigns identity values itself and ignores
          // the zeros supplied. LastUpdated and DateCreated are neither in the batch table nor
          // mapped here.
          bulkCopy.ColumnMappings.Add(PunchEntry_Schema.ID.Name, PunchEntry_Schema.ID.Name);
          bulkCopy.ColumnMappings.Add(PunchEntry_Schema.PunchID.Name, PunchEntry_Schema.PunchID.Name);
          bulkCopy.ColumnMappings.Add(PunchEntry_Schema.PunchTypeValue.Name, PunchEntry_Schema.PunchTypeValue.Name);
          bulkCopy.ColumnMappings.Add(PunchEntry_Schema.PunchDate.Name, PunchEntry_Schema.PunchDate.Name);
          bulkCopy.ColumnMappings.Add(PunchEntry_Schema.DeviceIdentifier.Name, PunchEntry_Schema.DeviceIdentifier.Name);
          bulkCopy.ColumnMappings.Add(PunchEntry_Schema.DeviceLatitude.Name, PunchEntry_Schema.DeviceLatitude.Name);
          bulkCopy.ColumnMappings.Add(PunchEntry_Schema.DeviceLongitude.Name, PunchEntry_Schema.DeviceLongitude.Name);
          bulkCopy.ColumnMappings.Add(PunchEntry_Schema.PunchReason_DefID.Name, PunchEntry_Schema.PunchReason_DefID.Name);
          bulkCopy.ColumnMappings.Add(PunchEntry_Schema.Notes.Name, PunchEntry_Schema.Notes.Name);
          bulkCopy.ColumnMappings.Add(PunchEntry_Schema.IsAdjusted.Name, PunchEntry_Schema.IsAdjusted.Name);
          bulkCopy.ColumnMappings.Add(PunchEntry_Schema.DateOffset.Name, PunchEntry_Schema.DateOffset.Name);

          bulkCopy.WriteToServer(batchDataTable);
          bulkCopy.Close();
        }

        // Get Highest ID After save.
        int newMaxID = GetMaxID(connection, "PunchEntry");

        // Check if number of records insert matches the diff between the ids.
        result = (newMaxID == (maxID + entities.Count) );
      }

      // Assume that the ID's are sequential.
      if (result)
      {
        // Start Activity Log
        if (RecordActivity)
        {
          StartActivityLog();
        }

        // Entity i receives maxID + i + 1, so the first entity gets maxID + 1.
        for (int i = 0; i < entities.Count; i++)
        {
          int newID = maxID + i + 1;

          // Write Activity Log Entry
          if (RecordActivity)
          {
            AddActivityLogEntry(entities[i], "PunchEntry", entities[i].ID, newID);
          }

          entities[i].ID = newID;
          entities[i].IsDirty = false;
        }

        if (RecordActivity)
        {
          result &= SaveActivityLog(connection);
        }
      }

      if (UseDictionary)
      {
      ResetDictionaryLastRefreshed();
      }

      return result;
    }

    /// <summary>
    /// Bulk copy needs at least 50 entities, all with ID 0 and none marked for deletion. For
    /// example, 49 new entities, or 200 entities with one existing ID, use the adapter path
    /// instead.
    /// </summary>
    private bool IsBulkInsertable(List<PunchEntry> entities)
    {
      if (entities.Count < 50)
      {
        return false;
      }

      foreach (PunchEntry entity in entities)
      {
        if (entity.ID != 0 || entity.MarkedForDeletion)
        {
          return false;
        }
      }

      return true;
    }

    private bool RecordActivity
    {
      get
      {
        
        // Always false as written, so every activity-log branch in BulkSave and BulkInsert is
        // skipped.
        return false;
      }
    }

    /// <summary>
    /// Each parameter is bound to a batch-table column, so the adapter fills it from the row it is
    /// updating. LastUpdated is set by the server's getdate(). UpdatedRowSource.None means nothing
    /// is read back into the row.
    /// </summary>
    private CommandWrapper GenerateBatchUpdateCommand(ConnectionWrapper connection)
    {
      string updateText = "UPDATE [PunchEntry] SET " +
        "   PunchID = @punchID, " +
        "   PunchTypeValue = @punchTypeValue, " +
        "   PunchDate = @punchDate, " +
        "   DeviceIdentifier = @deviceIdentifier, " +
        "   DeviceLatitude = @deviceLatitude, " +
        "   DeviceLongitude = @deviceLongitude, " +
        "   PunchReason_DefID = @punchReason_DefID, " +
        "   Notes = @notes, " +
        "   IsAdjusted = @isAdjusted, " +
        "   DateOffset = @dateOffset, " +
        "   LastUpdated = getdate() " +
        "WHERE ID = @id";

      CommandWrapper command = Sql.CreateCommand(updateText, connection);

      // Populate the UPDATE SqlParameters and bind them to BusinessEntity object's properties.
      Sql.SetParameterSourceColumn(command, "@punchID", PunchEntry_Schema.PunchID);
      Sql.SetParameterSourceColumn(command, "@punchTypeValue", PunchEntry_Schema.PunchTypeValue);
      Sql.SetParameterSourceColumn(command, "@punchDate", PunchEntry_Schema.PunchDate);
      Sql.SetParameterSourceColumn(command, "@deviceIdentifier", PunchEntry_Schema.DeviceIdentifier);
      Sql.SetParameterSourceColumn(command, "@deviceLatitude", PunchEntry_Schema.DeviceLatitude);
      Sql.SetParameterSourceColumn(command, "@deviceLongitude", PunchEntry_Schema.DeviceLongitude);
      Sql.SetParameterSourceColumn(command, "@punchReason_DefID", PunchEntry_Schema.PunchReason_DefID);
      Sql.SetParameterSourceColumn(command, "@notes", PunchEntry_Schema.Notes);
      Sql.SetParameterSourceColumn(command, "@isAdjusted", PunchEntry_Schema.IsAdjusted);
      Sql.SetParameterSourceColumn(command, "@dateOffset", PunchEntry_Schema.DateOffset);

      Sql.SetParameterSourceColumn(command, "@id", PunchEntry_Schema.ID);

      command.Command.UpdatedRowSource = UpdateRowSource.None;

      return command;
    }

    private CommandWrapper GenerateBatchInsertCommand(ConnectionWrapper connection)
    {
      string insertText = "INSERT INTO [PunchEntry] (" +
        "   PunchID, " +
        "   PunchTypeValue, " +
        "   PunchDate, " +
        "   DeviceIdentifier, " +
        "   DeviceLatitude, " +
        "   DeviceLongitude, " +
        "   PunchReason_DefID, " +
        "   Notes, " +
        "   IsAdjusted, " +
        "   DateOffset, " +
        "   LastUpdated, " +
        "   DateCreated) " +
       "VALUES	(" +
        "   @punchID, " +
        "   @punchTypeValue, " +
        "   @punchDate, " +
        "   @deviceIdentifier, " +
        "   @deviceLatitude, " +
        "   @deviceLongitude, " +
        "   @punchReason_DefID, " +
        "   @notes, " +
        "   @isAdjusted, " +
        "   @dateOffset, " +
        "   getdate(), " +
        "   getdate()) " +
        "SET @id = SCOPE_IDENTITY() ";

      CommandWrapper command = Sql.CreateCommand(insertText, connection);

      // Populate the INSERT SqlParameters and bind them to BusinessEntity object's properties.
      Sql.SetParameterSourceColumn(command, "@punchID", PunchEntry_Schema.PunchID);
      Sql.SetParameterSourceColumn(command, "@punchTypeValue", PunchEntry_Schema.PunchTypeValue);
      Sql.SetParameterSourceColumn(command, "@punchDate", PunchEntry_Schema.PunchDate);
      Sql.SetParameterSourceColumn(command, "@deviceIdentifier", PunchEntry_Schema.DeviceIdentifier);
      Sql.SetParameterSourceColumn(command, "@deviceLatitude", PunchEntry_Schema.DeviceLatitude);
      Sql.SetParameterSourceColumn(command, "@deviceLongitude", PunchEntry_Schema.DeviceLongitude);
      Sql.SetParameterSourceColumn(command, "@punchReason_DefID", PunchEntry_Schema.PunchReason_DefID);
      Sql.SetParameterSourceColumn(command, "@notes", PunchEntry_Schema.Notes);
      Sql.SetParameterSourceColumn(command, "@isAdjusted", PunchEntry_Schema.IsAdjusted);
      Sql.SetParameterSourceColumn(command, "@dateOffset", PunchEntry_Schema.DateOffset);

      Sql.SetParameterSourceColumn(command, "@id", PunchEntry_Schema.ID, ParameterDirection.Output);

      command.Command.UpdatedRowSource = UpdateRowSource.OutputParameters;

      return command;
    }

    /// <summary>
    /// Deletes by the row's ID. UpdatedRowSource.None means nothing is written back into the row.
    /// </summary>
    private CommandWrapper GenerateBatchDeleteCommand(ConnectionWrapper connection)
    {
      string deleteText = "DELETE FROM [PunchEntry] WHERE ID = @id ";
      
      CommandWrapper command = Sql.CreateCommand(deleteText, connection);

      Sql.SetParameterSourceColumn(command, "@id", PunchEntry_Schema.ID);

      command.Command.UpdatedRowSource = UpdateRowSource.None;

      return command;
    }

    /// <summary>
    /// The column names must match the parameter source columns and the bulk-copy mappings.
    /// RowIndex identifies each row, and ID carries the key for updates, deletes and insert
    /// results.
    /// </summary>
    private DataTable CreateBatchDataTable()
    {
      DataTable batchDataTable = new DataTable();

      Sql.AddColumn(batchDataTable, BatchTableSchema.RowIndex);
      Sql.AddColumn(batchDataTable, PunchEntry_Schema.ID);
      
      Sql.AddColumn(batchDataTable, PunchEntry_Schema.PunchID);
      Sql.AddColumn(batchDataTable, PunchEntry_Schema.PunchTypeValue);
      Sql.AddColumn(batchDataTable, PunchEntry_Schema.PunchDate);
      Sql.AddColumn(batchDataTable, PunchEntry_Schema.DeviceIdentifier);
      Sql.AddColumn(batchDataTable, PunchEntry_Schema.DeviceLatitude);
      Sql.AddColumn(batchDataTable, PunchEntry_Schema.DeviceLongitude);
      Sql.AddColumn(batchDataTable, PunchEntry_Schema.PunchReason_DefID);
      Sql.AddColumn(batchDataTable, PunchEntry_Schema.Notes);
      Sql.AddColumn(batchDataTable, PunchEntry_Schema.IsAdjusted);
      Sql.AddColumn(batchDataTable, PunchEntry_Schema.DateOffset);

      return batchDataTable;
    }

    /// <summary>
    /// rowIndex is the row count before this row is added, so positions start at 0; the third row
    /// added gets 2.
    /// </summary>
    private int AddBatchDataTableRow(DataTable batchDataTable, PunchEntry entity)
    {
      int rowIndex = batchDataTable.Rows.Count;
      DataRow row = batchDataTable.NewRow();

      Sql.Write(row, BatchTableSchema.RowIndex, rowIndex);
      Sql.Write(row, PunchEntry_Schema.ID, entity.ID);

      Sql.Write(row, PunchEntry_Schema.PunchID, entity.PunchID);
      Sql.Write(row, PunchEntry_Schema.PunchTypeValue, entity.PunchTypeValue);
      Sql.Write(row, PunchEntry_Schema.PunchDate, entity.PunchDate);
      Sql.Write(row, PunchEntry_Schema.DeviceIdentifier, entity.DeviceIdentifier);
      Sql.Write(row, PunchEntry_Schema.DeviceLatitude, entity.DeviceLatitude);
      Sql.Write(row, PunchEntry_Schema.DeviceLongitude, entity.DeviceLongitude);
      Sql.Write(row, PunchEntry_Schema.PunchReason_DefID, entity.PunchReason.ID);
      Sql.Write(row, PunchEntry_Schema.Notes, entity.Notes);
      Sql.Write(row, PunchEntry_Schema.IsAdjusted, entity.IsAdjusted);
      Sql.Write(row, PunchEntry_Schema.DateOffset, entity.DateOffset);

      batchDataTable.Rows.Add(row);
      // AcceptChanges makes the row Unchanged. SetAdded and SetModified only work on Unchanged
      // rows, and Delete on an Unchanged row leaves it in the Deleted state instead of removing it
      // from the table.
      row.AcceptChanges();

      // Deletion is checked first, so a marked entity is deleted whatever its ID; otherwise an ID
      // of 0 means insert, and any other ID means update.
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

      return rowIndex;
    }
		#endregion
	}
}
