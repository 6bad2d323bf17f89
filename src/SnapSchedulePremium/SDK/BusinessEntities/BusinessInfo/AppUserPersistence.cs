/*
 * Loads AppUser rows from SQL Server into AppUser entities, attaches each user's ContactInfo, and
 * writes inserts, updates and deletes back. Reads go through a per-thread cache keyed by ID, and
 * callers always get clones of the cached entities. When that cache is missing or stale, the whole
 * table is reread together with the joined ContactInfo rows in a single query. Saves run in order:
 * ContactInfo first, then the AppUser rows, then the ContactInfo of deleted users. AppUser rows go
 * through SqlBulkCopy for large all-new lists and through a DataAdapter batch otherwise; after the
 * batch, new IDs are copied back, activity is logged and the cache refresh state is reset.
 */
#region Generated Code
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.EmployeeInfo;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.BusinessInfo
{
	#region AppUserPersistence Class
	internal class AppUserPersistence : BaseEntityPersistence
	{	
		#region Private Members
		/// <summary>
		/// Cache of every AppUser keyed by ID, filled by GetDictionary and replaced whole on each
		/// refresh. Read and ReadAll hand out clones, so callers never edit these entries directly.
		/// </summary>
		private Dictionary<int, AppUser> dictionary = null;
		#endregion
		
		#region Private Static Members
		/// <summary>
		/// Being thread-static, each thread gets its own instance and therefore its own cache.
		/// </summary>
		[ThreadStatic]
		private static AppUserPersistence instance;
		#endregion
		
		#region Static Members
		public static AppUserPersistence Instance
		{
			get
			{
				// No locking is needed because the field is thread-local: each thread creates its
				// instance on first access.
				if (instance == null)
				{
					instance = new AppUserPersistence();
				}

				return instance;
			}
		}

		/// <summary>
		/// Drops only the calling thread's instance. The next Instance access builds a new one with
		/// an empty cache.
		/// </summary>
		public static void KillInstance()
		{
			if (instance != null)
			{	
				instance= null;
			}
		}
		#endregion

		#region Properties
		/// <summary>
		/// Fixed to true, so Read, ReadAll and the save methods always take their cache branches.
		/// </summary>
		private bool UseDictionary
		{
			get	{	return true; }
		}	
		#endregion	
		
		#region Dictionary Methods
		private Dictionary<int, AppUser> GetDictionary(ConnectionWrapper connection)
		{
			#region pre-conditions
			if (!this.UseDictionary)
			{
				ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
			}
			#endregion
			
			// The cache is reread when the base-class check on the LastUpdated column asks for it,
			// or on first use. The refresh reloads the whole table, not just the changed rows.
			if(this.CheckIfDictionaryNeedsRefreshing(SnapSchedulePremium.SDK.Schema.AppUser.LastUpdated) || dictionary == null)
			{
				dictionary = this.ReadDictionary(connection);
			}

			return dictionary;
		}
		
		private Dictionary<int, AppUser> ReadDictionary(ConnectionWrapper connection)
		{
			// An ID of 0 and an empty field name produce the unfiltered query over all users.
			return this.ReadDictionary(connection, 0, string.Empty, string.Empty);
		}
		
		private Dictionary<int, AppUser> ReadDictionary(ConnectionWrapper connection, int id)
		{
			return this.ReadDictionary(connection, id, string.Empty, string.Empty);
		}
		
		/// <summary>
		/// Joins the IDs into an IN list. For example, [3, 7, 12] becomes "3, 7, 12"; the separator
		/// goes only before the second and later items.
		/// </summary>
		private Dictionary<int, AppUser> ReadDictionary(ConnectionWrapper connection, string parentIDFieldName, List<int> parentIDList)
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
			
			return this.ReadDictionary(connection, 0, parentIDFieldName, parentIDListString);
		}
		
		/// <summary>
		/// Sends two SELECTs in one command: the AppUser rows as table 0 and their joined
		/// ContactInfo rows as table 1. Both carry the same filter, so the two tables cover the
		/// same users. A nonzero id wins over the parent filter.
		/// </summary>
		private Dictionary<int, AppUser> ReadDictionary(ConnectionWrapper connection, int id, string parentIDFieldName, string parentIDListString)
		{
			string cmdText = string.Empty;
				cmdText += "SELECT * FROM [AppUser] ";
			if (id != 0)
			{
				cmdText += "WHERE [AppUser].ID = @id ";
			}
			else if (parentIDFieldName.Length > 0)
			{
				cmdText += string.Format("WHERE [AppUser].{0} IN ({1}) ", parentIDFieldName, parentIDListString);
			}  
			// LEFT JOIN keeps one row per user, so a user with no matching ContactInfo still
			// yields a row, with null ContactInfo columns.
			cmdText += "; SELECT [ContactInfo].* FROM [AppUser] LEFT JOIN [ContactInfo] ON [AppUser].ContactInfoID = [ContactInfo].ID ";
			if (id != 0)
			{
				cmdText += "WHERE [AppUser].ID = @id ";
			}
			else if (parentIDFieldName.Length > 0)
			{
				cmdText += string.Format("WHERE [AppUser].{0} IN ({1}) ", parentIDFieldName, parentIDListString);
			}
			CommandWrapper command = Sql.CreateCommand(cmdText, connection);
			// The parameter exists only when the text references @id. The single parameter serves
			// both WHERE clauses.
			if (id != 0)
			{
				command.AddParameter("@id", SqlDbType.Int).Value = id;
			}
			
			DataSet ds = Sql.ExecuteDataSet(command);
			Dictionary<int, ContactInfo> dictionaryContactInfo = new Dictionary<int, ContactInfo>();
			// The ContactInfo map is built first so that PopulateDictionary can attach each user's
			// contact by ContactInfoID.
			ContactInfoPersistence.Instance.PopulateDictionary(dictionaryContactInfo, connection, Sql.GetTable(ds, 1));
			Dictionary<int, AppUser> dictionary = new Dictionary<int, AppUser>();
			this.PopulateDictionary(dictionary, connection, Sql.GetTable(ds, 0), dictionaryContactInfo);
			return dictionary;
		}
		
		/// <summary>
		/// Turns each row of table into an AppUser and adds it to dictionary; a null table adds
		/// nothing. AppUserRole and Employee are constructed from their ID columns alone, and no
		/// role or employee columns are read here.
		/// </summary>
		internal void PopulateDictionary(Dictionary<int, AppUser> dictionary, ConnectionWrapper connection, DataTable table, Dictionary<int, ContactInfo> dictionaryContactInfo)
		{
			if (table != null)
			{
				foreach (DataRow row in table.Rows)
				{
					AppUser entity = new AppUser();
					entity.ID = Sql.ReadInt(row, SnapSchedulePremium.SDK.Schema.AppUser.ID);
					entity.IsActive = Sql.ReadBoolean(row, SnapSchedulePremium.SDK.Schema.AppUser.IsActive);
					entity.UseWindowsAuthentication = Sql.ReadBoolean(row, SnapSchedulePremium.SDK.Schema.AppUser.UseWindowsAuthentication);
					entity.AppUserRole = new AppUserRole(Sql.ReadInt(row, SnapSchedulePremium.SDK.Schema.AppUser.AppUserRoleID));
					entity.Employee = new Employee(Sql.ReadInt(row, SnapSchedulePremium.SDK.Schema.AppUser.EmployeeID));
					entity.Name = Sql.ReadString(row, SnapSchedulePremium.SDK.Schema.AppUser.Name);
					entity.Password = Sql.ReadString(row, SnapSchedulePremium.SDK.Schema.AppUser.Password);
					// Looks up the ContactInfoID in the map. If the ID is absent, for example
					// because the LEFT JOIN gave nulls, the user gets a new empty ContactInfo
					// instead of null.
					entity.ContactInfo = dictionaryContactInfo.ContainsKey(Sql.ReadInt(row, SnapSchedulePremium.SDK.Schema.AppUser.ContactInfoID)) ? dictionaryContactInfo[Sql.ReadInt(row, SnapSchedulePremium.SDK.Schema.AppUser.ContactInfoID)] : new ContactInfo();
					entity.Notes = Sql.ReadString(row, SnapSchedulePremium.SDK.Schema.AppUser.Notes);
					entity.DateCreated = Sql.ReadDateTime(row, SnapSchedulePremium.SDK.Schema.AppUser.DateCreated);
					entity.LastUpdated = Sql.ReadDateTime(row, SnapSchedulePremium.SDK.Schema.AppUser.LastUpdated);
					entity.DBRowVersion = Sql.ReadBinary(row,SnapSchedulePremium.SDK.Schema.AppUser.DBRowVersion);
					// Cleared after all assignments, so the loaded entity starts unmodified
					// whatever the setters did to the flag.
					entity.IsDirty = false;
					// If the same ID appears twice, the first row wins and later ones are ignored.
					if (!dictionary.ContainsKey(entity.ID))
					{
						dictionary.Add(entity.ID, entity);
					}
				}
			}
		}
		#endregion
		
		#region Read Methods
		/// <summary>
		/// Returns a fresh unsaved AppUser, not null, when id is 0 or the ID is not found. An ID of
		/// 0 returns without touching the database.
		/// </summary>
		internal AppUser Read(ConnectionWrapper connection, int id)
		{
			AppUser entity = new AppUser();
			if (id != 0)
			{
				if(this.UseDictionary)
				{
					Dictionary<int, AppUser> dictionary = GetDictionary(connection);
					if (dictionary.ContainsKey(id))
					{
						// The entity is cloned so that caller edits cannot change the shared
						// cache; the clone's dirty flag is reset.
						entity = dictionary[id].Clone();
						entity.IsDirty = false;
					}
				}
				else
				{
					Dictionary<int, AppUser> dictionary = ReadDictionary(connection, id);
					if (dictionary.ContainsKey(id))
					{
						entity = dictionary[id];
					}
				}
			}
			return entity;
		}

		/// <summary>
		/// Builds one clone per cached entry, in the dictionary's enumeration order. An empty table
		/// yields an empty list.
		/// </summary>
		internal List<AppUser> ReadAll(ConnectionWrapper connection)
		{
			List<AppUser> returnList = new List<AppUser>();

			if(this.UseDictionary)
			{
				Dictionary<int, AppUser> dictionary = this.GetDictionary(connection);	
				foreach(AppUser entity in dictionary.Values)
				{
					AppUser clone = entity.Clone();
					clone.IsDirty = false;
					returnList.Add(clone);
				}
		
			}
			else
			{
				Dictionary<int, AppUser> dictionary = this.ReadDictionary(connection);	
				returnList.AddRange(dictionary.Values);
			}
		
			return returnList;
		}
		
		/// <summary>
		/// Fills an existing entity from one row. Unlike PopulateDictionary, it fetches the
		/// ContactInfo with a separate ContactInfoPersistence.Read call for that row. Only row is
		/// null-checked, so entity must not be null.
		/// </summary>
		internal void Populate(AppUser entity, ConnectionWrapper connection, DataRow row)
		{
			#region Pre-conditions
			ArgumentValidation.CheckNull(row, "row");
			#endregion
			entity.ID = Sql.ReadInt(row, SnapSchedulePremium.SDK.Schema.AppUser.ID);
			entity.IsActive = Sql.ReadBoolean(row, SnapSchedulePremium.SDK.Schema.AppUser.IsActive);
			entity.UseWindowsAuthentication = Sql.ReadBoolean(row, SnapSchedulePremium.SDK.Schema.AppUser.UseWindowsAuthentication);
			entity.AppUserRole = new AppUserRole(Sql.ReadInt(row, SnapSchedulePremium.SDK.Schema.AppUser.AppUserRoleID));
			entity.Employee = new Employee(Sql.ReadInt(row, SnapSchedulePremium.SDK.Schema.AppUser.EmployeeID));
			entity.Name = Sql.ReadString(row, SnapSchedulePremium.SDK.Schema.AppUser.Name);
			entity.Password = Sql.ReadString(row, SnapSchedulePremium.SDK.Schema.AppUser.Password);
			entity.ContactInfo = ContactInfoPersistence.Instance.Read(connection, Sql.ReadInt(row, SnapSchedulePremium.SDK.Schema.AppUser.ContactInfoID));
			entity.Notes = Sql.ReadString(row, SnapSchedulePremium.SDK.Schema.AppUser.Notes);
			entity.DateCreated = Sql.ReadDateTime(row, SnapSchedulePremium.SDK.Schema.AppUser.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(row, SnapSchedulePremium.SDK.Schema.AppUser.LastUpdated);
			entity.DBRowVersion = Sql.ReadBinary(row,SnapSchedulePremium.SDK.Schema.AppUser.DBRowVersion);
			entity.IsDirty = false;
		}

		/// <summary>
		/// Same column mapping as Populate, but AppUserRole, Employee and ContactInfo are left as
		/// they were on entity.
		/// </summary>
		internal void PopulateNoChildren(AppUser entity, DataRow row)
		{
			#region Pre-conditions
			ArgumentValidation.CheckNull(row, "row");
			#endregion
			entity.ID = Sql.ReadInt(row, SnapSchedulePremium.SDK.Schema.AppUser.ID);
			entity.IsActive = Sql.ReadBoolean(row, SnapSchedulePremium.SDK.Schema.AppUser.IsActive);
			entity.UseWindowsAuthentication = Sql.ReadBoolean(row, SnapSchedulePremium.SDK.Schema.AppUser.UseWindowsAuthentication);
			entity.Name = Sql.ReadString(row, SnapSchedulePremium.SDK.Schema.AppUser.Name);
			entity.Password = Sql.ReadString(row, SnapSchedulePremium.SDK.Schema.AppUser.Password);
			entity.Notes = Sql.ReadString(row, SnapSchedulePremium.SDK.Schema.AppUser.Notes);
			entity.DateCreated = Sql.ReadDateTime(row, SnapSchedulePremium.SDK.Schema.AppUser.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(row, SnapSchedulePremium.SDK.Schema.AppUser.LastUpdated);
			entity.DBRowVersion = Sql.ReadBinary(row,SnapSchedulePremium.SDK.Schema.AppUser.DBRowVersion);
			entity.IsDirty = false;
		}
		#endregion

		#region Save Methods
		/// <summary>
		/// Wraps the single entity in a list so that it follows exactly the same path as BulkSave.
		/// </summary>
		internal bool Save(ConnectionWrapper connection, AppUser entity)
		{
			List<AppUser> list = new List<AppUser>();
			list.Add(entity);
			return this.BulkSave(connection, list);
		}

		/// <summary>
		/// Runs three stages, each only while success is still true: save contacts, write AppUser
		/// rows, delete contacts of deleted users. The return value is the AND of every step's
		/// result.
		/// </summary>
		internal bool BulkSave(ConnectionWrapper connection, List<AppUser> entities)
		{
			bool success = true;
			#region Contact Info
			if(success)
			{
				List<ContactInfo> saveList = new List<ContactInfo>();
				foreach(AppUser entity in entities)
				{
					if (!entity.MarkedForDeletion)
					{
						// A user whose ContactInfo changed is marked dirty too, so its row is
						// rewritten with the current ContactInfo.ID in ContactInfoID.
						entity.IsDirty |= entity.ContactInfo.IsDirty;
						saveList.Add(entity.ContactInfo);
					}
				}
				// Every non-deleted user's ContactInfo is passed, clean ones included.
				// ContactInfoPersistence.BulkSave decides what to write.
				success &= ContactInfoPersistence.Instance.BulkSave(connection, saveList);	
			}
			#endregion
			#region Bulk Inserting
			if (success)
			{
				// Large lists of only new, non-deleted users take the SqlBulkCopy path; see
				// IsBulkInsertable for the test.
				if (this.IsBulkInsertable(entities))
				{
					success &= this.BulkInsert(connection, entities);
				}
				else
				{
					#region Batch Strategy
					// updateDictionary maps each batch row's RowIndex back to its entity, because
					// inserted IDs come back only in the DataTable. deletedRecordsList holds the
					// IDs queued for deletion.
					Dictionary<int, AppUser> updateDictionary = new Dictionary<int, AppUser>();
					List<int> deletedRecordsList = new List<int>();
					#region Create Batch Table
					DataTable batchDataTable = this.CreateBatchDataTable();
					foreach (AppUser entity in entities)
					{
						// A row is queued for insert (ID 0, not deleted), for delete (saved and
						// deleted), or for update (saved, not deleted, dirty). New users marked
						// for deletion and clean saved users are skipped.
						if ((entity.ID == 0 && !entity.MarkedForDeletion) || 
							(entity.ID != 0 && entity.MarkedForDeletion) || 
							(entity.ID != 0 && !entity.MarkedForDeletion && entity.IsDirty))
						{
							// After an ID is queued for deletion, any later entity with that ID is
							// skipped. One ID is therefore never deleted twice or updated after
							// its delete.
							if (!deletedRecordsList.Contains(entity.ID))
							{
								int rowIndex = this.AddBatchDataTableRow(batchDataTable, entity);	
								updateDictionary.Add(rowIndex, entity);
								if (entity.MarkedForDeletion)
								{
									deletedRecordsList.Add(entity.ID);
								}
							}
						}
					}
					#endregion
					if (updateDictionary.Count > 0)
					{
						AdapterWrapper adapter = Sql.CreateAdapter(batchDataTable);
						adapter.SetInsertCommand(this.GenerateBatchInsertCommand(connection));
						adapter.SetUpdateCommand(this.GenerateBatchUpdateCommand(connection));
						adapter.SetDeleteCommand(this.GenerateBatchDeleteCommand(connection));
						// The adapter picks the insert, update or delete command for each row by
						// the row state set in AddBatchDataTableRow.
						success &= Sql.ExecuteAdapter(adapter);
					
						if (success)
						{
							#region Retrieve Orginal IDs
							if (this.RecordActivity)
							{
								this.StartActivityLog();
							}
							
							// Maps the results back to the entities. For inserted rows the ID
							// column now holds the identity from the output parameter; updated
							// rows keep their ID.
							foreach (DataRow batchDataTableRow in batchDataTable.Rows)
							{
								if (!batchDataTableRow.HasErrors)
								{
									int rowIndex = Sql.ReadInt(batchDataTableRow, BatchTableSchema.RowIndex);
									if (updateDictionary.ContainsKey(rowIndex))
									{
										if (this.RecordActivity)
										{
											// Logged before the ID is overwritten, so the entry
											// records both the old ID (0 for an insert) and the
											// new one.
											this.AddActivityLogEntry(updateDictionary[rowIndex], "AppUser", updateDictionary[rowIndex].ID, Sql.ReadInt(batchDataTableRow, SnapSchedulePremium.SDK.Schema.AppUser.ID));
										}
										updateDictionary[rowIndex].ID = Sql.ReadInt(batchDataTableRow, SnapSchedulePremium.SDK.Schema.AppUser.ID);
										updateDictionary[rowIndex].IsDirty = false;
									}
									else
									{
										ArgumentValidation.Fail("The dictionary [updateDictionary] does not contain a key for rowIndex [{0}].", rowIndex);
									}	
								}
								else if (batchDataTableRow.RowState == DataRowState.Deleted)
								{
									// A deleted row has no Current values, so the ID must be read
									// from the Original version.
									int ID = Sql.ReadInt(batchDataTableRow, SnapSchedulePremium.SDK.Schema.AppUser.ID, DataRowVersion.Original);
									if (deletedRecordsList.Contains(ID))
									{
										deletedRecordsList.Remove(ID);
									}
								}
								
							}
							
							if (this.RecordActivity)
							{
								// Deleted users are logged with the same ID as both the old and
								// the new value.
								foreach (AppUser entity in entities)
								{
									if (entity.MarkedForDeletion)
									{
										this.AddActivityLogEntry(entity, "AppUser", entity.ID, entity.ID);
									}
								}
								success &= this.SaveActivityLog(connection);
							}
							#endregion
							// Writes deletion records only for the IDs still left in
							// deletedRecordsList.
							success &= this.CreateDeletedDatabaseUpdatedLogRecords(connection, "AppUser", deletedRecordsList);
							if (this.UseDictionary)
							{
								// Resets the refresh state the cache uses, since rows were
								// written.
								this.ResetDictionaryLastRefreshed();
							}
						}
					}
				}
				#endregion
			}
			#endregion
			#region Contact Info
			// Deleted users' contacts are removed only after the user rows, so no AppUser row
			// still references them through ContactInfoID.
			if(success)
			{
				List<ContactInfo> deleteList = new List<ContactInfo>();
				foreach(AppUser entity in entities)
				{
					if(entity.MarkedForDeletion)
					{
						entity.ContactInfo.MarkedForDeletion = true;
						deleteList.Add(entity.ContactInfo);
					}
				}
				success &= ContactInfoPersistence.Instance.BulkSave(connection, deleteList);
			}
			#endregion
			return success;
		}

		/// <summary>
		/// Assumes the server assigns the new identities consecutively after the current maximum,
		/// in list order. For example, with preMaxID 120 and 60 entities, postMaxID must be 180:
		/// entity 0 gets 121 and entity 59 gets 180. On a mismatch success is false, and the
		/// entities keep ID 0 and their dirty flags.
		/// </summary>
		private bool BulkInsert(ConnectionWrapper connection, List<AppUser> entities)
		{
			bool success = true;
			#region Logic
			int preMaxID = this.GetMaxID(connection, "AppUser");

			if (success)
			{
				DataTable batchDataTable = this.CreateBatchDataTable();	
				
				foreach (AppUser entity in entities)
				{
					this.AddBatchDataTableRow(batchDataTable, entity);	
				}
				
				// The destination table has no RowIndex column, so it is removed before the copy.
				batchDataTable.Columns.Remove("RowIndex");					
				
				// The copy runs under the transaction from TransactionWrapper, with a 180-second
				// timeout.
				using (SqlBulkCopy sbc = new SqlBulkCopy(connection.Connection, SqlBulkCopyOptions.Default, TransactionWrapper.GetTransaction()))
				{	
					sbc.BulkCopyTimeout = 180;
					sbc.DestinationTableName = "AppUser";
					// ID is mapped, but without SqlBulkCopyOptions.KeepIdentity the server ignores
					// the supplied values and generates its own.
					sbc.ColumnMappings.Add(SnapSchedulePremium.SDK.Schema.AppUser.ID.Name, SnapSchedulePremium.SDK.Schema.AppUser.ID.Name);
					sbc.ColumnMappings.Add(SnapSchedulePremium.SDK.Schema.AppUser.IsActive.Name, SnapSchedulePremium.SDK.Schema.AppUser.IsActive.Name);
					sbc.ColumnMappings.Add(SnapSchedulePremium.SDK.Schema.AppUser.UseWindowsAuthentication.Name, SnapSchedulePremium.SDK.Schema.AppUser.UseWindowsAuthentication.Name);
					sbc.ColumnMappings.Add(SnapSchedulePremium.SDK.Schema.AppUser.AppUserRoleID.Name, SnapSchedulePremium.SDK.Schema.AppUser.AppUserRoleID.Name);
					sbc.ColumnMappings.Add(SnapSchedulePremium.SDK.Schema.AppUser.EmployeeID.Name, SnapSchedulePremium.SDK.Schema.AppUser.EmployeeID.Name);
					sbc.ColumnMappings.Add(SnapSchedulePremium.SDK.Schema.AppUser.Name.Name, SnapSchedulePremium.SDK.Schema.AppUser.Name.Name);
					sbc.ColumnMappings.Add(SnapSchedulePremium.SDK.Schema.AppUser.Password.Name, SnapSchedulePremium.SDK.Schema.AppUser.Password.Name);
					sbc.ColumnMappings.Add(SnapSchedulePremium.SDK.Schema.AppUser.ContactInfoID.Name, SnapSchedulePremium.SDK.Schema.AppUser.ContactInfoID.Name);
					sbc.ColumnMappings.Add(SnapSchedulePremium.SDK.Schema.AppUser.Notes.Name, SnapSchedulePremium.SDK.Schema.AppUser.Notes.Name);
					sbc.WriteToServer(batchDataTable);	
					sbc.Close();
				}

				int postMaxID = this.GetMaxID(connection, "AppUser");
				// Verifies that exactly entities.Count new identities were used since preMaxID.
				success = postMaxID == preMaxID + entities.Count;
			}

			if(success)
			{
				if (this.RecordActivity)
				{
					this.StartActivityLog();
				}
				for(int count = 0; count < entities.Count; count++)
				{
					int id = preMaxID + count + 1;
					if (this.RecordActivity)
					{
						this.AddActivityLogEntry(entities[count], "AppUser", entities[count].ID, id);
					}
					entities[count].ID = id;
					entities[count].IsDirty = false;
				}
				if (this.RecordActivity)
				{
					success &= this.SaveActivityLog(connection);
				}
			}

			// The refresh state is reset whether or not the insert succeeded.
			if (this.UseDictionary)
			{
				this.ResetDictionaryLastRefreshed();
			}
			#endregion
			return success;
		}
		
		/// <summary>
		/// Returns false for fewer than 50 entities, or if any entity has an ID or is marked for
		/// deletion. For example, 49 new users go through the batch path, and so do 50 users where
		/// one has ID 7.
		/// </summary>
		private bool IsBulkInsertable(List<AppUser> entities)
		{
			if (entities.Count < 50)
			{
				return false;
			}
			
			foreach (AppUser entity in entities)
			{
				if (entity.ID != 0 || entity.MarkedForDeletion)
				{
					return false;
				}
			}
			
			return true;
		}
		
		#endregion
		
		#region Batch Strategy Methods
		private bool RecordActivity
		{
			get {	return true;	}
		}
		
		/// <summary>
		/// Every column except ID, DateCreated and DBRowVersion is overwritten, and LastUpdated is
		/// set by the server. UpdatedRowSource None means nothing is copied back into the row.
		/// </summary>
		private CommandWrapper GenerateBatchUpdateCommand(ConnectionWrapper connection)
		{
			string cmdText = "UPDATE [AppUser] SET " +
				"   IsActive = @isActive,    UseWindowsAuthentication = @useWindowsAuthentication,    AppUserRoleID = @appUserRoleID,    EmployeeID = @employeeID,    Name = @name,    Password = @password,    ContactInfoID = @contactInfoID,    Notes = @notes,    LastUpdated = getdate() WHERE ID = @id";

			CommandWrapper command = Sql.CreateCommand(cmdText, connection);
			Sql.SetParameterSourceColumn(command, "@isActive", SnapSchedulePremium.SDK.Schema.AppUser.IsActive);
			Sql.SetParameterSourceColumn(command, "@useWindowsAuthentication", SnapSchedulePremium.SDK.Schema.AppUser.UseWindowsAuthentication);
			Sql.SetParameterSourceColumn(command, "@appUserRoleID", SnapSchedulePremium.SDK.Schema.AppUser.AppUserRoleID);
			Sql.SetParameterSourceColumn(command, "@employeeID", SnapSchedulePremium.SDK.Schema.AppUser.EmployeeID);
			Sql.SetParameterSourceColumn(command, "@name", SnapSchedulePremium.SDK.Schema.AppUser.Name);
			Sql.SetParameterSourceColumn(command, "@password", SnapSchedulePremium.SDK.Schema.AppUser.Password);
			Sql.SetParameterSourceColumn(command, "@contactInfoID", SnapSchedulePremium.SDK.Schema.AppUser.ContactInfoID);
			Sql.SetParameterSourceColumn(command, "@notes", SnapSchedulePremium.SDK.Schema.AppUser.Notes);
			Sql.SetParameterSourceColumn(command, "@id", SnapSchedulePremium.SDK.Schema.AppUser.ID);
			command.Command.UpdatedRowSource = UpdateRowSource.None;
			return command;
		}
	
		private CommandWrapper GenerateBatchInsertCommand(ConnectionWrapper connection)
		{
			string cmdText = "INSERT INTO [AppUser] (" +
				"   IsActive,    UseWindowsAuthentication,    AppUserRoleID,    EmployeeID,    Name,    Password,    ContactInfoID,    Notes,    LastUpdated,    DateCreated) VALUES\t(" +
				"    @isActive,    @useWindowsAuthentication,    @appUserRoleID,    @employeeID,    @name,    @password,    @contactInfoID,    @notes,    getdate(),    getdate()) " +
				"SET @id = SCOPE_IDENTITY() ";
			
			CommandWrapper command = Sql.CreateCommand(cmdText, connection);
			Sql.SetParameterSourceColumn(command, "@isActive", SnapSchedulePremium.SDK.Schema.AppUser.IsActive);
			Sql.SetParameterSourceColumn(command, "@useWindowsAuthentication", SnapSchedulePremium.SDK.Schema.AppUser.UseWindowsAuthentication);
			Sql.SetParameterSourceColumn(command, "@appUserRoleID", SnapSchedulePremium.SDK.Schema.AppUser.AppUserRoleID);
			Sql.SetParameterSourceColumn(command, "@employeeID", SnapSchedulePremium.SDK.Schema.AppUser.EmployeeID);
			Sql.SetParameterSourceColumn(command, "@name", SnapSchedulePremium.SDK.Schema.AppUser.Name);
			Sql.SetParameterSourceColumn(command, "@password", SnapSchedulePremium.SDK.Schema.AppUser.Password);
			Sql.SetParameterSourceColumn(command, "@contactInfoID", SnapSchedulePremium.SDK.Schema.AppUser.ContactInfoID);
			Sql.SetParameterSourceColumn(command, "@notes", SnapSchedulePremium.SDK.Schema.AppUser.Notes);
			Sql.SetParameterSourceColumn(command, "@id", SnapSchedulePremium.SDK.Schema.AppUser.ID, ParameterDirection.Output);
			command.Command.UpdatedRowSource = UpdateRowSource.OutputParameters;
			return command;
		}
		
		/// <summary>
		/// Deletes by the row's ID column; no values are copied back.
		/// </summary>
		private CommandWrapper GenerateBatchDeleteCommand(ConnectionWrapper connection)
		{
			string cmdText = "DELETE FROM [AppUser] WHERE ID = @id ";
			
			CommandWrapper command = Sql.CreateCommand(cmdText, connection);
			Sql.SetParameterSourceColumn(command, "@id", SnapSchedulePremium.SDK.Schema.AppUser.ID);
			command.Command.UpdatedRowSource = UpdateRowSource.None;
			return command;
		}
		
		/// <summary>
		/// The columns mirror the writable AppUser fields plus the extra RowIndex column.
		/// DateCreated, LastUpdated and DBRowVersion are absent because the server sets them.
		/// </summary>
		private DataTable CreateBatchDataTable()
		{
			DataTable batchDataTable = new DataTable();
			Sql.AddColumn(batchDataTable, BatchTableSchema.RowIndex);
			Sql.AddColumn(batchDataTable, SnapSchedulePremium.SDK.Schema.AppUser.ID);
			Sql.AddColumn(batchDataTable, SnapSchedulePremium.SDK.Schema.AppUser.IsActive);
			Sql.AddColumn(batchDataTable, SnapSchedulePremium.SDK.Schema.AppUser.UseWindowsAuthentication);
			Sql.AddColumn(batchDataTable, SnapSchedulePremium.SDK.Schema.AppUser.AppUserRoleID);
			Sql.AddColumn(batchDataTable, SnapSchedulePremium.SDK.Schema.AppUser.EmployeeID);
			Sql.AddColumn(batchDataTable, SnapSchedulePremium.SDK.Schema.AppUser.Name);
			Sql.AddColumn(batchDataTable, SnapSchedulePremium.SDK.Schema.AppUser.Password);
			Sql.AddColumn(batchDataTable, SnapSchedulePremium.SDK.Schema.AppUser.ContactInfoID);
			Sql.AddColumn(batchDataTable, SnapSchedulePremium.SDK.Schema.AppUser.Notes);
			return batchDataTable;
		}
		
		private int AddBatchDataTableRow(DataTable batchDataTable, AppUser entity)
		{
			// The row count before the add equals the new row's position, so row indexes run 0, 1,
			// 2 and so on.
			int rowIndex = batchDataTable.Rows.Count;
			
			DataRow batchDataTableRow = batchDataTable.NewRow();
			Sql.Write(batchDataTableRow, BatchTableSchema.RowIndex, rowIndex);
			Sql.Write(batchDataTableRow, SnapSchedulePremium.SDK.Schema.AppUser.ID, entity.ID);
			Sql.Write(batchDataTableRow, SnapSchedulePremium.SDK.Schema.AppUser.IsActive, entity.IsActive);
			Sql.Write(batchDataTableRow, SnapSchedulePremium.SDK.Schema.AppUser.UseWindowsAuthentication, entity.UseWindowsAuthentication);
			Sql.Write(batchDataTableRow, SnapSchedulePremium.SDK.Schema.AppUser.AppUserRoleID, entity.AppUserRole.ID);
			Sql.Write(batchDataTableRow, SnapSchedulePremium.SDK.Schema.AppUser.EmployeeID, entity.Employee.ID);
			Sql.Write(batchDataTableRow, SnapSchedulePremium.SDK.Schema.AppUser.Name, entity.Name);
			Sql.Write(batchDataTableRow, SnapSchedulePremium.SDK.Schema.AppUser.Password, entity.Password);
			Sql.Write(batchDataTableRow, SnapSchedulePremium.SDK.Schema.AppUser.ContactInfoID, entity.ContactInfo.ID);
			Sql.Write(batchDataTableRow, SnapSchedulePremium.SDK.Schema.AppUser.Notes, entity.Notes);
			
			batchDataTable.Rows.Add(batchDataTableRow);
			// The row is accepted first so it is Unchanged. SetAdded and SetModified work only on
			// Unchanged rows, and Delete on an Added row would remove it outright instead of
			// marking it Deleted.
			batchDataTableRow.AcceptChanges();
			
			if (entity.MarkedForDeletion)
			{
				batchDataTableRow.Delete();
			}
			else if (entity.ID == 0)
			{
				batchDataTableRow.SetAdded();
			}
			else
			{	
				batchDataTableRow.SetModified();
			}

			return rowIndex;
		}
		#endregion
	}
	#endregion
}
#endregion
