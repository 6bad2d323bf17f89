using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;
using TORSATRA.SqlDriver.SDK;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.BusinessInfo
{
	/// <summary>
	/// This loads, caches and saves Configuration rows. Reads are served from a per-thread
	/// dictionary, and saves go through either SqlBulkCopy or a DataAdapter batch.
	/// </summary>
	internal class ConfigurationPersistence : BaseEntityPersistence
	{
		#region Instance and Constructor

		/// <summary>
		/// Each thread gets its own instance and so its own cache. KillInstance clears only the
		/// calling thread's instance.
		/// </summary>
		[ThreadStatic]
		private static ConfigurationPersistence instance = null;

		public static ConfigurationPersistence Instance
		{
			get
			{
				if (null == instance)
				{
					instance = new ConfigurationPersistence();
				}
				return instance;
			}
		}

		public static void KillInstance()
		{
			if (null != instance)
			{
				instance = null;
			}
		}

		public ConfigurationPersistence()
		{
		}

		#endregion

		#region Private Properties & Methods

		/// <summary>
		/// This is used internally by the persistence layer to decide how it reads in data.  If it's set to true, it reads everything in and CACHES it, speeding up subsequent reads.  Note: if an item is saved, the cache is cleared and rebuilt on the next read so the cache is kept in sync.
		/// 
		/// Having this as a flag allows us to change it programatically.
		/// </summary>
		private Dictionary<int, Configuration> dictionary;
		/// <summary>
		/// This is constant true, so the non-caching branches in Read and ReadAll do not run while
		/// it stays so.
		/// </summary>
		private bool UseDictionary { get { return true; } }

		/// <summary>
		/// Returns a dictionary of the entities.  Reads from the database by default.  Reads from memory after the data has been read from the DB at least once.
		/// </summary>
		private Dictionary<int, Configuration> GetDictionary(ConnectionWrapper connection)
		{
			if (!this.UseDictionary) ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");

			// The cache is rebuilt when the check on LastUpdated says it is stale, or when it has
			// never been loaded.
			if (CheckIfDictionaryNeedsRefreshing(SDK.Schema.Configuration.LastUpdated) || this.dictionary == null)
			{
				this.dictionary = ReadDictionary(connection);
			}
			return this.dictionary;
		}

		/// <summary>
		/// Gets a fresh new dictionary for all Configuration records
		/// </summary>
		private Dictionary<int, Configuration> ReadDictionary(ConnectionWrapper connection)
		{
			return ReadDictionary(connection, 0, string.Empty, string.Empty);
		}

		/// <summary>
		/// Gets a fresh new dictionary just for the Configuration record with the given ID
		/// </summary>
		private Dictionary<int, Configuration> ReadDictionary(ConnectionWrapper connection, int id)
		{
			return ReadDictionary(connection, id, string.Empty, string.Empty);
		}
		
		/// <summary>
		/// Gets a fresh new dictionary for all Configuration records with the given parent ID filter.
		/// </summary>
		/// <param name="parentIDFieldName"></param>
		/// <param name="parentIDList"></param>
		private Dictionary<int, Configuration> ReadDictionary(ConnectionWrapper connection, string parentIDFieldName, List<int> parentIDList)
		{
			string whereIDIn = string.Empty;
			// This builds a comma-separated list, for example 3 and 7 give "3, 7".
			foreach (int id in parentIDList)
			{
				if (whereIDIn.Length > 0) whereIDIn += ", ";
				whereIDIn += Formatter.FormatInteger(id);
			}
		
			return ReadDictionary(connection, 0, parentIDFieldName, whereIDIn);
		}
		
    
		/// <summary>
		/// Gets a fresh new dictionary, called from all the other ReadDictionary methods
		/// </summary>
		private Dictionary<int, Configuration> ReadDictionary(ConnectionWrapper connection, int id, string parentIDFieldName, string parentIDListString)
		{
			string sql = string.Empty;
			sql += "SELECT * FROM [Configuration] ";
			// A non-zero id takes precedence over the parent filter. With id 0 and an empty field
			// name, every row is read.
			if (id != 0) sql += "WHERE [Configuration].ID = @id ";
			else if (parentIDFieldName.Length > 0) sql += string.Format("WHERE [Configuration].{0} IN ({1}) ", parentIDFieldName, parentIDListString);

			CommandWrapper command = Sql.CreateCommand(sql, connection);
			if (id != 0) command.AddParameter("@id", SqlDbType.Int).Value = id;

			DataSet dataSet = Sql.ExecuteDataSet(command);
			DataTable table = Sql.GetTable(dataSet, 0);
			Dictionary<int, Configuration> dictionary = new Dictionary<int, Configuration>();

			PopulateDictionary(dictionary, connection, table);
			return dictionary;
		}

		internal void PopulateDictionary(Dictionary<int, Configuration> dictionary, ConnectionWrapper connection, DataTable table)
		{
			if (table != null)
			{
				foreach (DataRow row in table.Rows)
				{
					Configuration entity = new Configuration();

					entity.ID = Sql.ReadInt(row, SDK.Schema.Configuration.ID);
					entity.LastEmployeeCode = Sql.ReadString(row, SDK.Schema.Configuration.LastEmployeeCode);
					entity.FromName = Sql.ReadString(row, SDK.Schema.Configuration.FromName);
					entity.FromEmailAddress = Sql.ReadString(row, SDK.Schema.Configuration.FromEmailAddress);
					entity.SmtpHost = Sql.ReadString(row, SDK.Schema.Configuration.SmtpHost);
					entity.SmtpPort = Sql.ReadInt(row, SDK.Schema.Configuration.SmtpPort);
					entity.SmtpUseCredentials = Sql.ReadBoolean(row, SDK.Schema.Configuration.SmtpUseCredentials);
					entity.SmtpUseSsl = Sql.ReadBoolean(row, SDK.Schema.Configuration.SmtpUseSsl);
					entity.SmtpUserName = Sql.ReadString(row, SDK.Schema.Configuration.SmtpUserName);
					entity.SmtpPassword = Sql.ReadString(row, SDK.Schema.Configuration.SmtpPassword);
					// Each row loads its template through DefinitionPersistence, so one read here
					// issues further reads there.
					entity.EmailScheduleTemplate = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, SDK.Schema.Configuration.EmailScheduleTemplate_DefID));
					entity.DateCreated = Sql.ReadDateTime(row, SDK.Schema.Configuration.DateCreated);
					entity.LastUpdated = Sql.ReadDateTime(row, SDK.Schema.Configuration.LastUpdated);
					entity.DBRowVersion = Sql.ReadBinary(row, SDK.Schema.Configuration.DBRowVersion);

					entity.IsDirty = false;

					// If two rows share an ID, the first one read is kept.
					if (!dictionary.ContainsKey(entity.ID)) dictionary.Add(entity.ID, entity);
				}
			}
		}

		/// <summary>
		/// This hides the dictionary...external callers can only use the plural (i.e. chunky) Read method
		/// </summary>
		internal Configuration Read(ConnectionWrapper connection, int id)
		{
			Configuration entity = new Configuration();

			// An id of 0, or an id not in the table, returns a new Configuration rather than null.
			if (id != 0)
			{
				// normal stuff - look at dictionary to see if the object is there
				if (this.UseDictionary)
				{
					Dictionary<int, Configuration> dictionary = GetDictionary(connection);
					if (dictionary.ContainsKey(id))
					{
						// read from the dictionary - this is much faster than from the DB directly
						entity = dictionary[id].Clone();
						entity.EmailScheduleTemplate = DefinitionPersistence.Instance.Read(connection, entity.EmailScheduleTemplate.ID);
						// The flag is cleared after the template assignment so the returned entity
						// starts out clean.
						entity.IsDirty = false;
					}
				}
				else
				{
					// the dictionary approach is turned off through code flags, so just get entity from the DB directly
					Dictionary<int, Configuration> dictionary = ReadDictionary(connection, id);
					if (dictionary.ContainsKey(id))
					{
						// This dictionary is local to the call, so its instance is returned
						// without cloning.
						entity = dictionary[id];
					}
				}
			}
			return entity;
		}


		/// <summary>
		/// Reads all entities, after reading from a dictionary if it's enabled.  IMPORTANT: this clones the entities!
		/// </summary>
		internal List<Configuration> ReadAll(ConnectionWrapper connection)
		{
			List<Configuration> entities = new List<Configuration>();

			if (this.UseDictionary)
			{
				Dictionary<int, Configuration> dictionary = GetDictionary(connection);
				foreach (Configuration entity in dictionary.Values)
				{
					// Each cached entry is cloned and its template re-read, the same way Read does
					// it.
					Configuration configuration = entity.Clone();
					configuration.EmailScheduleTemplate = DefinitionPersistence.Instance.Read(connection, configuration.EmailScheduleTemplate.ID);
					configuration.IsDirty = false;
					entities.Add(configuration);
				}
			}
			else
			{
				Dictionary<int, Configuration> dictionary = ReadDictionary(connection);
				entities.AddRange(dictionary.Values);
			}
			return entities;
		}

		#endregion

		#region Load & Save

		/// <summary>
		/// Populates a Configuration entity (just row, no children) from a database row.  The DataRow should ALWAYS come from a stored proc or query aliased as [table.field] notation.
		/// </summary>
		internal void Populate(Configuration entity, ConnectionWrapper connection, DataRow row)
		{
			ArgumentValidation.CheckNull(row, "row");

			entity.ID = Sql.ReadInt(row, SDK.Schema.Configuration.ID);
			entity.LastEmployeeCode = Sql.ReadString(row, SDK.Schema.Configuration.LastEmployeeCode);
			entity.FromName = Sql.ReadString(row, SDK.Schema.Configuration.FromName);
			entity.FromEmailAddress = Sql.ReadString(row, SDK.Schema.Configuration.FromEmailAddress);
			entity.SmtpHost = Sql.ReadString(row, SDK.Schema.Configuration.SmtpHost);
			entity.SmtpPort = Sql.ReadInt(row, SDK.Schema.Configuration.SmtpPort);
			entity.SmtpUseCredentials = Sql.ReadBoolean(row, SDK.Schema.Configuration.SmtpUseCredentials);
			entity.SmtpUseSsl = Sql.ReadBoolean(row, SDK.Schema.Configuration.SmtpUseSsl);
			entity.SmtpUserName = Sql.ReadString(row, SDK.Schema.Configuration.SmtpUserName);
			entity.SmtpPassword = Sql.ReadString(row, SDK.Schema.Configuration.SmtpPassword);
			entity.EmailScheduleTemplate = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, SDK.Schema.Configuration.EmailScheduleTemplate_DefID));
			entity.DateCreated = Sql.ReadDateTime(row, SDK.Schema.Configuration.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(row, SDK.Schema.Configuration.LastUpdated);
			entity.DBRowVersion = Sql.ReadBinary(row, SDK.Schema.Configuration.DBRowVersion);

			entity.IsDirty = false;		// reset flag in case it was dirted some other way
		}

		/// <summary>
		/// Populates a Configuration entity (just row, no children) from a database row.  The DataRow should ALWAYS come from a stored proc or query aliased as [table.field] notation.  This version avoids any recursive calls to populate child classes (i.e. the "complex property mappers") from happening.  Calling either Populate or PopulateNoChildren is always going to be much faster than using DAOs and maintaining the mapping to DTOs.
		/// </summary>
		internal void PopulateNoChildren(Configuration entity, DataRow row)
		{
			ArgumentValidation.CheckNull(row, "row");

			entity.ID = Sql.ReadInt(row, SDK.Schema.Configuration.ID);
			entity.LastEmployeeCode = Sql.ReadString(row, SDK.Schema.Configuration.LastEmployeeCode);
			entity.FromName = Sql.ReadString(row, SDK.Schema.Configuration.FromName);
			entity.FromEmailAddress = Sql.ReadString(row, SDK.Schema.Configuration.FromEmailAddress);
			entity.SmtpHost = Sql.ReadString(row, SDK.Schema.Configuration.SmtpHost);
			entity.SmtpPort = Sql.ReadInt(row, SDK.Schema.Configuration.SmtpPort);
			entity.SmtpUseCredentials = Sql.ReadBoolean(row, SDK.Schema.Configuration.SmtpUseCredentials);
			entity.SmtpUseSsl = Sql.ReadBoolean(row, SDK.Schema.Configuration.SmtpUseSsl);
			entity.SmtpUserName = Sql.ReadString(row, SDK.Schema.Configuration.SmtpUserName);
			entity.SmtpPassword = Sql.ReadString(row, SDK.Schema.Configuration.SmtpPassword);
			entity.DateCreated = Sql.ReadDateTime(row, SDK.Schema.Configuration.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(row, SDK.Schema.Configuration.LastUpdated);
			entity.DBRowVersion = Sql.ReadBinary(row, SDK.Schema.Configuration.DBRowVersion);

			entity.IsDirty = false;		// reset flag in case it was dirted some other way
		}


		#region Save

		/// <summary>
		/// Saves a single Configuration entity.  Do not bulk save through this method
		/// </summary>
		internal bool Save(ConnectionWrapper connection, Configuration entity)
		{
			List<Configuration> entities = new List<Configuration>();
			entities.Add(entity);
			// This wraps the single entity in a list so it goes through the same path as a batch.
			return BulkSave(connection, entities);
		}


		/// <summary>
		/// Saves data using a DataSet.Update() instead of saving one at a time - much faster when saving large lists of entities.
		/// </summary>
		internal bool BulkSave(ConnectionWrapper connection, List<Configuration> entities)
		{
			bool success = true;

			if (success)
			{
				if (IsBulkInsertable(entities))
				{
					success &= BulkInsert(connection, entities);
				}
				else
				{
					// only delete and/or save records marked for deletion or modified...this clears the delta and also reduces bandwidth
					Dictionary<int, Configuration> updateDictionary = new Dictionary<int, Configuration>();
					// Only deletions are checked for repeats. The same ID marked for deletion
					// twice is sent once.
					List<int> deletedIDs = new List<int>();		// running list of IDs of records we've already marked for deletion - just in case the user accidentally adds it again...
					DataTable batchDataTable = this.CreateBatchDataTable();
					foreach (Configuration entity in entities)
					{
						// Only three cases reach the batch. New and not deleted becomes an insert,
						// existing and marked for deletion becomes a delete, and existing, not
						// deleted and dirty becomes an update. A new entity marked for deletion
						// and a clean existing entity are skipped.
						if ((entity.ID == 0 && !entity.MarkedForDeletion) || (entity.ID != 0 && entity.MarkedForDeletion) || (entity.ID != 0 && !entity.MarkedForDeletion && entity.IsDirty))
						{
							if (!deletedIDs.Contains(entity.ID))
							{
								int rowIndex = AddBatchDataTableRow(batchDataTable, entity);
								updateDictionary.Add(rowIndex, entity);
								if (entity.MarkedForDeletion) deletedIDs.Add(entity.ID);
							}
						}
					}

					if (updateDictionary.Count > 0)
					{
						AdapterWrapper adapter = Sql.CreateAdapter(batchDataTable);
						adapter.SetInsertCommand(this.GenerateBatchInsertCommand(connection));
						adapter.SetUpdateCommand(this.GenerateBatchUpdateCommand(connection));
						adapter.SetDeleteCommand(this.GenerateBatchDeleteCommand(connection));

						// If the adapter reports failure, no IDs, dirty flags, logs or cache state
						// are touched.
						success &= Sql.ExecuteAdapter(adapter);

						if (success)
						{
							// The log is started before any entries are added, and saved once at
							// the end.
							if (this.RecordActivity) StartActivityLog();
							foreach (DataRow row in batchDataTable.Rows)
							{
								if (!row.HasErrors)
								{
									// Rows are matched back to entities through the stored
									// RowIndex, not through their position in the table.
									int rowIndex = Sql.ReadInt(row, BaseEntityPersistence.BatchTableSchema.RowIndex);
									if (updateDictionary.ContainsKey(rowIndex))
									{
										if (this.RecordActivity) this.AddActivityLogEntry(updateDictionary[rowIndex], "Configuration", updateDictionary[rowIndex].ID, Sql.ReadInt(row, SDK.Schema.Configuration.ID));
										// For an insert this replaces the entity's 0 ID with the
										// identity the server returned. For an update it writes
										// back the same ID.
										updateDictionary[rowIndex].ID = Sql.ReadInt(row, SDK.Schema.Configuration.ID);
										updateDictionary[rowIndex].IsDirty = false;
									}
									else
									{
										ArgumentValidation.Fail("The dictionary [updateDictionary] does not contain a key for rowIndex [{0}].", rowIndex); 
									}
								}
								else
								{
									// deleted rows will have RowError set...even though there isn't really an error...we're going to remove them from the deletedIDs list and assume it worked...this is lame
									if (row.RowState == DataRowState.Deleted)
									{
										// A Deleted row has no Current version, so reading its ID
										// without DataRowVersion.Original throws.
										int id = Sql.ReadInt(row, SDK.Schema.Configuration.ID, DataRowVersion.Original);
										if (deletedIDs.Contains(id)) deletedIDs.Remove(id);
									}
								}
							}

							// deleted activity log records are marked as such AFTER everything else is all done.
							if (this.RecordActivity)
							{
								foreach (Configuration entity in entities)
								{
									// Deleted entities are logged after the row loop, with the
									// same ID given as both old and new value.
									if (entity.MarkedForDeletion) AddActivityLogEntry(entity, "Configuration", entity.ID, entity.ID);
								}
								success &= SaveActivityLog(connection);
							}
							

							// log all the records that we just deleted
							success &= CreateDeletedDatabaseUpdatedLogRecords(connection, "Configuration", deletedIDs);

							// if any part of the save worked, reset dictionary to force a refresh next time (this already happens when any other part of the code saves an entity.  But since we're doing it in the background here, it's a special case...)
							if (this.UseDictionary) this.ResetDictionaryLastRefreshed();
						}
					}
				}
			}
			return success;
		}

		
		/// <summary>
		/// Used to bulk insert a bunch of entities that all have ID of 0
		/// </summary>
		private bool BulkInsert(ConnectionWrapper connection, List<Configuration> entities)
		{
			bool success = true;

			// record the current max ID of this "table"
			int maxID = this.GetMaxID(connection, "Configuration");

			if (success)
			{
				// create data table from all the entities - replacing the object references with ID values...
				DataTable table = CreateBatchDataTable();
				foreach (Configuration entity in entities)
				{
					AddBatchDataTableRow(table, entity);
				}

				// remove the row index column too
				table.Columns.Remove("RowIndex");

				// insert using SQL Bulk Insert
				SqlBulkCopy bulkCopy = new SqlBulkCopy(connection.Connection, SqlBulkCopyOptions.Default, TransactionWrapper.GetTransaction());
				try
				{
					// 180 seconds.
					bulkCopy.BulkCopyTimeout = 180;								// 3 minutes
					bulkCopy.DestinationTableName = "Configuration";
					// With SqlBulkCopyOptions.Default (no KeepIdentity), the server assigns the
					// identity values and ignores the ID values sent in this column.
					bulkCopy.ColumnMappings.Add(SDK.Schema.Configuration.ID.Name, SDK.Schema.Configuration.ID.Name);
					bulkCopy.ColumnMappings.Add(SDK.Schema.Configuration.LastEmployeeCode.Name, SDK.Schema.Configuration.LastEmployeeCode.Name);
					bulkCopy.ColumnMappings.Add(SDK.Schema.Configuration.FromName.Name, SDK.Schema.Configuration.FromName.Name);
					bulkCopy.ColumnMappings.Add(SDK.Schema.Configuration.FromEmailAddress.Name, SDK.Schema.Configuration.FromEmailAddress.Name);
					bulkCopy.ColumnMappings.Add(SDK.Schema.Configuration.SmtpHost.Name, SDK.Schema.Configuration.SmtpHost.Name);
					bulkCopy.ColumnMappings.Add(SDK.Schema.Configuration.SmtpPort.Name, SDK.Schema.Configuration.SmtpPort.Name);
					bulkCopy.ColumnMappings.Add(SDK.Schema.Configuration.SmtpUseCredentials.Name, SDK.Schema.Configuration.SmtpUseCredentials.Name);
					bulkCopy.ColumnMappings.Add(SDK.Schema.Configuration.SmtpUseSsl.Name, SDK.Schema.Configuration.SmtpUseSsl.Name);
					bulkCopy.ColumnMappings.Add(SDK.Schema.Configuration.SmtpUserName.Name, SDK.Schema.Configuration.SmtpUserName.Name);
					bulkCopy.ColumnMappings.Add(SDK.Schema.Configuration.SmtpPassword.Name, SDK.Schema.Configuration.SmtpPassword.Name);
					bulkCopy.ColumnMappings.Add(SDK.Schema.Configuration.EmailScheduleTemplate_DefID.Name, SDK.Schema.Configuration.EmailScheduleTemplate_DefID.Name);
					bulkCopy.WriteToServer(table);
					bulkCopy.Close();
				}
				finally
				{
					// The copy is disposed even if WriteToServer throws.
					if (bulkCopy != null) ((IDisposable)bulkCopy).Dispose();
				}

				// after we are done doing the bulk insert, make sure it worked - check with the DB to see how many were actually inserted
				int newMaxID = this.GetMaxID(connection, "Configuration");
				// The copy counts as successful only if the max ID grew by exactly the number of
				// rows sent. For example, maxID 40 plus 60 entities must give 100.
				success = (newMaxID == maxID + entities.Count);
			}

			// if the save succeeded, update the IDs of the entities passed in...
			if (success)
			{
				if (this.RecordActivity) this.StartActivityLog();
				for (int i = 0; i < entities.Count; i++)
				{
					// This assumes the server handed out contiguous identities after maxID, in
					// list order. For example, with maxID 40 and 60 entities, the IDs become 41
					// through 100. The count check above is the only thing backing this up.
					int id = (maxID + i + 1);
					if (this.RecordActivity) AddActivityLogEntry(entities[i], "Configuration", entities[i].ID, id);
					entities[i].ID = id;
					entities[i].IsDirty = false;
				}
				if (this.RecordActivity) success &= SaveActivityLog(connection);
			}

			// if any part of the save worked, reset dictionary to force a refresh next time (this already happens when any other part of the code saves an entity.  But since we're doing it in the background here, it's a special case...)
			if (this.UseDictionary) this.ResetDictionaryLastRefreshed();

			return success;
		}

		private bool IsBulkInsertable(List<Configuration> entities)
		{
			// bulk inserting is a bit faster, but there is a bit of overhead when building the initial DataTable, so really only useful if you're saving more than about 50 things
			if (entities.Count < 50) return false;

			// basically, if they're all brand new (i.e. id = 0), it's ok to use BulkInsert...
			foreach (Configuration entity in entities)
			{
				// A single existing or deleted entity sends the whole list through the adapter
				// path.
				if (entity.ID != 0 || entity.MarkedForDeletion) return false;
			}
			return true;
		}

		/// <summary>
		/// This is constant true, so every successful save writes activity log entries.
		/// </summary>
		private bool RecordActivity
		{
			get { return true; }
		}


		#endregion

		#region Save Support Methods and Properties


		private CommandWrapper GenerateBatchUpdateCommand(ConnectionWrapper connection)
		{
			string sql = "UPDATE [Configuration] ";
			// LastUpdated is stamped by the server clock, and DateCreated is left as it was.
			sql += "SET    LastEmployeeCode = @lastEmployeeCode,    FromName = @fromName,    FromEmailAddress = @fromEmailAddress,    SmtpHost = @smtpHost,    SmtpPort = @smtpPort,    SmtpUseCredentials = @smtpUseCredentials,    SmtpUseSsl = @smtpUseSsl,    SmtpUserName = @smtpUserName,    SmtpPassword = @smtpPassword,    EmailScheduleTemplate_DefID = @emailScheduleTemplate_DefID,    LastUpdated = getdate() ";
			sql += "WHERE ID = @id";
			CommandWrapper command = Sql.CreateCommand(sql, connection);	
			Sql.SetParameterSourceColumn(command, "@lastEmployeeCode", SDK.Schema.Configuration.LastEmployeeCode);
			Sql.SetParameterSourceColumn(command, "@fromName", SDK.Schema.Configuration.FromName);
			Sql.SetParameterSourceColumn(command, "@fromEmailAddress", SDK.Schema.Configuration.FromEmailAddress);
			Sql.SetParameterSourceColumn(command, "@smtpHost", SDK.Schema.Configuration.SmtpHost);
			Sql.SetParameterSourceColumn(command, "@smtpPort", SDK.Schema.Configuration.SmtpPort);
			Sql.SetParameterSourceColumn(command, "@smtpUseCredentials", SDK.Schema.Configuration.SmtpUseCredentials);
			Sql.SetParameterSourceColumn(command, "@smtpUseSsl", SDK.Schema.Configuration.SmtpUseSsl);
			Sql.SetParameterSourceColumn(command, "@smtpUserName", SDK.Schema.Configuration.SmtpUserName);
			Sql.SetParameterSourceColumn(command, "@smtpPassword", SDK.Schema.Configuration.SmtpPassword);
			Sql.SetParameterSourceColumn(command, "@emailScheduleTemplate_DefID", SDK.Schema.Configuration.EmailScheduleTemplate_DefID);
			Sql.SetParameterSourceColumn(command, "@id", SDK.Schema.Configuration.ID);
			// Updates return nothing to the row, so the row's ID stays as the entity already had
			// it.
			command.Command.UpdatedRowSource = UpdateRowSource.None;
			return command;
		}

		private CommandWrapper GenerateBatchInsertCommand(ConnectionWrapper connection)
		{
			string sql = "INSERT INTO [Configuration] ";
			sql += "(   LastEmployeeCode,    FromName,    FromEmailAddress,    SmtpHost,    SmtpPort,    SmtpUseCredentials,    SmtpUseSsl,    SmtpUserName,    SmtpPassword,    EmailScheduleTemplate_DefID,    LastUpdated,    DateCreated) ";
			sql += "VALUES\t(    @lastEmployeeCode,    @fromName,    @fromEmailAddress,    @smtpHost,    @smtpPort,    @smtpUseCredentials,    @smtpUseSsl,    @smtpUserName,    @smtpPassword,    @emailScheduleTemplate_DefID,    getdate(),    getdate()) ";
			// SCOPE_IDENTITY returns only the identity created by this INSERT's scope, not one
			// created by a trigger.
			sql += "SET @id = SCOPE_IDENTITY() ";
			CommandWrapper command = Sql.CreateCommand(sql, connection);
			Sql.SetParameterSourceColumn(command, "@lastEmployeeCode", SDK.Schema.Configuration.LastEmployeeCode);
			Sql.SetParameterSourceColumn(command, "@fromName", SDK.Schema.Configuration.FromName);
			Sql.SetParameterSourceColumn(command, "@fromEmailAddress", SDK.Schema.Configuration.FromEmailAddress);
			Sql.SetParameterSourceColumn(command, "@smtpHost", SDK.Schema.Configuration.SmtpHost);
			Sql.SetParameterSourceColumn(command, "@smtpPort", SDK.Schema.Configuration.SmtpPort);
			Sql.SetParameterSourceColumn(command, "@smtpUseCredentials", SDK.Schema.Configuration.SmtpUseCredentials);
			Sql.SetParameterSourceColumn(command, "@smtpUseSsl", SDK.Schema.Configuration.SmtpUseSsl);
			Sql.SetParameterSourceColumn(command, "@smtpUserName", SDK.Schema.Configuration.SmtpUserName);
			Sql.SetParameterSourceColumn(command, "@smtpPassword", SDK.Schema.Configuration.SmtpPassword);
			Sql.SetParameterSourceColumn(command, "@emailScheduleTemplate_DefID", SDK.Schema.Configuration.EmailScheduleTemplate_DefID);
			Sql.SetParameterSourceColumn(command, "@id", SDK.Schema.Configuration.ID, ParameterDirection.Output);
			// This copies the @id output parameter back into the row's ID column after each
			// insert. BulkSave later reads the new ID from there.
			command.Command.UpdatedRowSource = UpdateRowSource.OutputParameters;
			return command;
		}

		private CommandWrapper GenerateBatchDeleteCommand(ConnectionWrapper connection)
		{
			string sql = "DELETE FROM [Configuration] WHERE ID = @id ";
			CommandWrapper command = Sql.CreateCommand(sql, connection);
			Sql.SetParameterSourceColumn(command, "@id", SDK.Schema.Configuration.ID);
			command.Command.UpdatedRowSource = UpdateRowSource.None;
			return command;
		}
		
		private DataTable CreateBatchDataTable()
		{
			DataTable table = new DataTable();
			Sql.AddColumn(table, BaseEntityPersistence.BatchTableSchema.RowIndex);
			Sql.AddColumn(table, SDK.Schema.Configuration.ID);
			Sql.AddColumn(table, SDK.Schema.Configuration.LastEmployeeCode);
			Sql.AddColumn(table, SDK.Schema.Configuration.FromName);
			Sql.AddColumn(table, SDK.Schema.Configuration.FromEmailAddress);
			Sql.AddColumn(table, SDK.Schema.Configuration.SmtpHost);
			Sql.AddColumn(table, SDK.Schema.Configuration.SmtpPort);
			Sql.AddColumn(table, SDK.Schema.Configuration.SmtpUseCredentials);
			Sql.AddColumn(table, SDK.Schema.Configuration.SmtpUseSsl);
			Sql.AddColumn(table, SDK.Schema.Configuration.SmtpUserName);
			Sql.AddColumn(table, SDK.Schema.Configuration.SmtpPassword);
			Sql.AddColumn(table, SDK.Schema.Configuration.EmailScheduleTemplate_DefID);
			return table;
		}
		
		private int AddBatchDataTableRow(DataTable batchDataTable, Configuration entity)
		{
			// The row index is the row count before the add, so rows are numbered 0, 1, 2 in the
			// order they are added. BulkSave uses it as the key into updateDictionary.
			int rowIndex = batchDataTable.Rows.Count;
			DataRow row = batchDataTable.NewRow();
			Sql.Write(row, BaseEntityPersistence.BatchTableSchema.RowIndex, rowIndex);
			Sql.Write(row, SDK.Schema.Configuration.ID, entity.ID);
			Sql.Write(row, SDK.Schema.Configuration.LastEmployeeCode, entity.LastEmployeeCode);
			Sql.Write(row, SDK.Schema.Configuration.FromName, entity.FromName);
			Sql.Write(row, SDK.Schema.Configuration.FromEmailAddress, entity.FromEmailAddress);
			Sql.Write(row, SDK.Schema.Configuration.SmtpHost, entity.SmtpHost);
			Sql.Write(row, SDK.Schema.Configuration.SmtpPort, entity.SmtpPort);
			Sql.Write(row, SDK.Schema.Configuration.SmtpUseCredentials, entity.SmtpUseCredentials);
			Sql.Write(row, SDK.Schema.Configuration.SmtpUseSsl, entity.SmtpUseSsl);
			Sql.Write(row, SDK.Schema.Configuration.SmtpUserName, entity.SmtpUserName);
			Sql.Write(row, SDK.Schema.Configuration.SmtpPassword, entity.SmtpPassword);
			// Every entity saved must have a non-null EmailScheduleTemplate, because its ID is
			// read here.
			Sql.Write(row, SDK.Schema.Configuration.EmailScheduleTemplate_DefID, entity.EmailScheduleTemplate.ID);
			// The row must be attached to the table before AcceptChanges, Delete or SetAdded can
			// change its state.
			batchDataTable.Rows.Add(row);		// wow - easy to miss that one!
			// Rows.Add leaves the row Added, so AcceptChanges first resets it to Unchanged. From
			// there Delete marks it Deleted instead of detaching it, and SetAdded and SetModified
			// work, since both throw unless the row is Unchanged. The adapter picks the INSERT,
			// UPDATE or DELETE command from the resulting RowState.
			row.AcceptChanges();
			if (entity.MarkedForDeletion) row.Delete();
			else if (entity.ID == 0) row.SetAdded();
			else row.SetModified();
			return rowIndex;
		}
		
		#endregion

		#endregion
	}
}
