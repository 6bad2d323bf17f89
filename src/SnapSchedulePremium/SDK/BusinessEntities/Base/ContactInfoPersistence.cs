/*
 * Reads, caches and saves ContactInfo rows in SQL Server, with a separate instance and cache for
 * each thread. Each instance keeps a dictionary of every ContactInfo row keyed by ID. It reloads
 * that dictionary on first use or when CheckIfDictionaryNeedsRefreshing reports a change. Read and
 * ReadAll hand out clones of the cached entities and read each one's CommunicationType definition
 * again. Saves go through BulkSave: 50 or more new, undeleted entities go to SqlBulkCopy, with IDs
 * worked out from the table's max ID. Anything else becomes a DataTable of rows marked added,
 * modified or deleted, which an adapter runs through the generated insert, update and delete
 * commands.
 */
namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base {
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedulePremium.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities;
using ContactInfoTableSchema = TORSATRA.SnapSchedulePremium.SDK.Schema.ContactInfo;
using TORSATRA.Framework.SDK;

/// <summary>
/// A class that manages the persistence of ContactInfo against the database.
/// </summary>
internal class ContactInfoPersistence : BaseEntityPersistence {

	//------------------------------------------------------------
	//	Dictionary Variables
	//------------------------------------------------------------
	private Dictionary<int, ContactInfo> dictionary = null;

	/// <summary>
	/// Because the field is [ThreadStatic], each thread sees its own value. Each thread therefore
	/// builds its own instance and its own cache, and that instance's dictionary is never shared
	/// across threads.
	/// </summary>
	[ThreadStatic]
	private static ContactInfoPersistence instance = null;
	public static ContactInfoPersistence Instance {
		get {
			// Lazy creation is what fills the field on each new thread. No locking is needed
			// because no other thread can see this field.
			if(ContactInfoPersistence.instance == null) {
				ContactInfoPersistence.instance = new ContactInfoPersistence();
			}

			return ContactInfoPersistence.instance;
		}
	}

    //------------------------------------------------------------
	//	Constructor
	//------------------------------------------------------------
	static ContactInfoPersistence() {
	}

	//------------------------------------------------------------
	//	Internal Methods
	//------------------------------------------------------------
	public static void KillInstance() {
		// Clears only the calling thread's instance. The next Instance access builds a new one
		// whose dictionary is null, so the first read after that reloads the whole table.
		if(ContactInfoPersistence.instance != null) {
			ContactInfoPersistence.instance = null;
		}
	}

	//------------------------------------------------------------
	//	Private Dictionary Methods
	//------------------------------------------------------------
	/// <summary>
	/// Gets a flag that determines whether or not we should use the in-memory dictionary to return data from the static read methods.
	/// </summary>
	private bool UseDictionary {
		get {
			// Returns true, so reads take the cached path and saves call
			// ResetDictionaryLastRefreshed after writing.
			return true;
		}
	}

	/// <summary>
	/// Returns the cached dictionary itself, not a copy. The entities inside belong to the cache,
	/// so callers must clone them before handing them out, as Read and ReadAll do.
	/// </summary>
	private Dictionary<int, ContactInfo> GetDictionary(ConnectionWrapper connection) {
		if(!this.UseDictionary) {
			ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
		}

		// The refresh check runs on every call and is evaluated first. The null test covers the
		// first call on this instance. Either condition replaces the whole dictionary with a fresh
		// full-table read.
		if(this.CheckIfDictionaryNeedsRefreshing(ContactInfoTableSchema.LastUpdated) || this.dictionary == null) {
			this.dictionary = this.ReadDictionary(connection);
		}

		return this.dictionary;
	}

	private Dictionary<int, ContactInfo> ReadDictionary(ConnectionWrapper connection) {
		// An id of 0 and an empty field name make the four-argument overload add no WHERE clause,
		// so every row of the table is read.
		return this.ReadDictionary(connection, 0, String.Empty, String.Empty);
	}

	private Dictionary<int, ContactInfo> ReadDictionary(ConnectionWrapper connection, int id) {
		return this.ReadDictionary(connection, id, String.Empty, String.Empty);
	}

	private Dictionary<int, ContactInfo> ReadDictionary(ConnectionWrapper connection, string parentIDFieldName, List<int> parentIDList) {
		// Joins the parent IDs with ", " between formatted values. For example, three IDs give
		// three values separated by two commas, which become the body of the IN list.
		string parentIDListString = String.Empty;
		foreach(int item in parentIDList) {
			if(parentIDListString.Length > 0) {
				parentIDListString += ", ";
			}
			parentIDListString += Formatter.FormatInteger(item);
		}
		return this.ReadDictionary(connection, 0, parentIDFieldName, parentIDListString);
	}

	private Dictionary<int, ContactInfo> ReadDictionary(ConnectionWrapper connection, int id, string parentIDFieldName, string parentIDListString) {
		string sql = String.Empty;
		sql += "SELECT * FROM [ContactInfo] ";
		// A nonzero id wins over the parent filter. When both are given, only the ID condition is
		// used and the parent field and list are ignored.
		if(id != 0) {
			sql += "WHERE [ContactInfo].ID = @id ";
		} else if(parentIDFieldName.Length > 0) {
			// The column name and the ID list go into the SQL text as they are, while the single
			// id is bound as @id. Callers must therefore pass a real column name and a list of
			// formatted integers.
			sql += String.Format("WHERE [ContactInfo].{0} IN ({1}) ", parentIDFieldName, parentIDListString);
		}
		CommandWrapper cmd = Sql.CreateCommand(sql, connection);
		if(id != 0) {
			cmd.AddParameter("@id", SqlDbType.Int).Value = id;
		}
		DataSet ds = Sql.ExecuteDataSet(cmd);

		Dictionary<int, ContactInfo> returnDictionary = new Dictionary<int, ContactInfo>();
		// Only the first table of the result set is mapped. PopulateDictionary does nothing when
		// that table is null, which leaves an empty dictionary.
		this.PopulateDictionary(returnDictionary, connection, Sql.GetTable(ds, 0));

		return returnDictionary;
	}

	/// <summary>
	/// Builds a new ContactInfo for each row and adds it to the caller's dictionary. Each row costs
	/// one DefinitionPersistence read for its CommunicationType, so a full load makes one
	/// definition read per contact row.
	/// </summary>
	internal void PopulateDictionary(Dictionary<int, ContactInfo> dictionary, ConnectionWrapper connection, DataTable table) {
		if(table != null) {
			foreach(DataRow row in table.Rows) {
				ContactInfo entity = new ContactInfo();
				entity.ID = Sql.ReadInt(row, ContactInfoTableSchema.ID);
				entity.LastName = Sql.ReadString(row, ContactInfoTableSchema.LastName);
				entity.FirstName = Sql.ReadString(row, ContactInfoTableSchema.FirstName);
				entity.MiddleName = Sql.ReadString(row, ContactInfoTableSchema.MiddleName);
				entity.Salutation = Sql.ReadString(row, ContactInfoTableSchema.Salutation);
				entity.NameSuffix = Sql.ReadString(row, ContactInfoTableSchema.NameSuffix);
				entity.BusinessName = Sql.ReadString(row, ContactInfoTableSchema.BusinessName);
				entity.Address = Sql.ReadString(row, ContactInfoTableSchema.Address);
				entity.City = Sql.ReadString(row, ContactInfoTableSchema.City);
				entity.State = Sql.ReadString(row, ContactInfoTableSchema.State);
				entity.PostalCode = Sql.ReadString(row, ContactInfoTableSchema.PostalCode);
				entity.CountryCode = Sql.ReadString(row, ContactInfoTableSchema.CountryCode);
				entity.MailingAddress = Sql.ReadString(row, ContactInfoTableSchema.MailingAddress);
				entity.HomePhone = Sql.ReadString(row, ContactInfoTableSchema.HomePhone);
				entity.WorkPhone = Sql.ReadString(row, ContactInfoTableSchema.WorkPhone);
				entity.MobilePhone = Sql.ReadString(row, ContactInfoTableSchema.MobilePhone);
				entity.OtherPhone = Sql.ReadString(row, ContactInfoTableSchema.OtherPhone);
				entity.Fax = Sql.ReadString(row, ContactInfoTableSchema.Fax);
				entity.EmailAddress = Sql.ReadString(row, ContactInfoTableSchema.EmailAddress);
				entity.Website = Sql.ReadString(row, ContactInfoTableSchema.Website);
				entity.DoNotFax = Sql.ReadBoolean(row, ContactInfoTableSchema.DoNotFax);
				entity.DoNotPhone = Sql.ReadBoolean(row, ContactInfoTableSchema.DoNotPhone);
				entity.DoNotEmail = Sql.ReadBoolean(row, ContactInfoTableSchema.DoNotEmail);
				entity.DoNotBulkEmail = Sql.ReadBoolean(row, ContactInfoTableSchema.DoNotBulkEmail);
				entity.DoNotPostalMail = Sql.ReadBoolean(row, ContactInfoTableSchema.DoNotPostalMail);
				entity.DoNotBulkPostalMail = Sql.ReadBoolean(row, ContactInfoTableSchema.DoNotBulkPostalMail);
				entity.CommunicationType = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, ContactInfoTableSchema.CommunicationType_DefID));
				entity.DateCreated = Sql.ReadDateTime(row, ContactInfoTableSchema.DateCreated);
				entity.LastUpdated = Sql.ReadDateTime(row, ContactInfoTableSchema.LastUpdated);
				entity.DBRowVersion = Sql.ReadBinary(row, ContactInfoTableSchema.DBRowVersion);
				// IsDirty is cleared after every property has been assigned, so the entity starts
				// out clean no matter what the setters above did.
				entity.IsDirty = false;
				// If an ID occurs twice, the first row read is kept and later rows are dropped
				// without error.
				if(!dictionary.ContainsKey(entity.ID)) {
					dictionary.Add(entity.ID, entity);
				}
			}
		}
	}



	//------------------------------------------------------------
	//	Read Methods
	//------------------------------------------------------------
	internal ContactInfo Read(ConnectionWrapper connection, int id) {
		// When the id is 0 or not found, callers get this fresh ContactInfo rather than null.
		ContactInfo entity = new ContactInfo();

		if(id != 0) {
			if(this.UseDictionary) {
				Dictionary<int, ContactInfo> dictionary = this.GetDictionary(connection);
				if(dictionary.ContainsKey(id)) {
					// The clone keeps callers' edits from reaching the cached entity that later
					// reads return. IsDirty is cleared again because CommunicationType is
					// reassigned after cloning.
					entity = dictionary[id].Clone();
					// Rather than cloning our entity's possible children, we simply refetch them.
					entity.CommunicationType = DefinitionPersistence.Instance.Read(connection, entity.CommunicationType.ID);
					entity.IsDirty = false;
				}
			} else {
				// This path reads just the one row and returns that entity directly, with no clone
				// needed because nothing else holds it.
				Dictionary<int, ContactInfo> returnDictionary = this.ReadDictionary(connection, id);
				if(returnDictionary.ContainsKey(id)) {
					entity = returnDictionary[id];
				}
			}
		}

		return entity;
	}

	/// <summary>
	/// Returns one clone for each cached entity, in the dictionary's enumeration order. Each clone
	/// gets its own definition read, so 200 contacts mean 200 definition reads.
	/// </summary>
	internal List<ContactInfo> ReadAll(ConnectionWrapper connection) {
		List<ContactInfo> returnList = new List<ContactInfo>();

		if(this.UseDictionary) {
			Dictionary<int, ContactInfo> dictionary = this.GetDictionary(connection);
			foreach(ContactInfo entity in dictionary.Values) {
				ContactInfo thisObject = entity.Clone();
				thisObject.CommunicationType = DefinitionPersistence.Instance.Read(connection, thisObject.CommunicationType.ID);
				thisObject.IsDirty = false;
				returnList.Add(thisObject);
			}
		} else {
			Dictionary<int, ContactInfo> returnDictionary = this.ReadDictionary(connection);
			returnList.AddRange(returnDictionary.Values);
		}

		return returnList;
	}

	//------------------------------------------------------------
	//	Populate Methods
	//------------------------------------------------------------
	internal void Populate(ContactInfo entity, ConnectionWrapper connection, DataRow row) {
		ArgumentValidation.CheckNull(row, "row");
		entity.ID = Sql.ReadInt(row, ContactInfoTableSchema.ID);
		entity.LastName = Sql.ReadString(row, ContactInfoTableSchema.LastName);
		entity.FirstName = Sql.ReadString(row, ContactInfoTableSchema.FirstName);
		entity.MiddleName = Sql.ReadString(row, ContactInfoTableSchema.MiddleName);
		entity.Salutation = Sql.ReadString(row, ContactInfoTableSchema.Salutation);
		entity.NameSuffix = Sql.ReadString(row, ContactInfoTableSchema.NameSuffix);
		entity.BusinessName = Sql.ReadString(row, ContactInfoTableSchema.BusinessName);
		entity.Address = Sql.ReadString(row, ContactInfoTableSchema.Address);
		entity.City = Sql.ReadString(row, ContactInfoTableSchema.City);
		entity.State = Sql.ReadString(row, ContactInfoTableSchema.State);
		entity.PostalCode = Sql.ReadString(row, ContactInfoTableSchema.PostalCode);
		entity.CountryCode = Sql.ReadString(row, ContactInfoTableSchema.CountryCode);
		entity.MailingAddress = Sql.ReadString(row, ContactInfoTableSchema.MailingAddress);
		entity.HomePhone = Sql.ReadString(row, ContactInfoTableSchema.HomePhone);
		entity.WorkPhone = Sql.ReadString(row, ContactInfoTableSchema.WorkPhone);
		entity.MobilePhone = Sql.ReadString(row, ContactInfoTableSchema.MobilePhone);
		entity.OtherPhone = Sql.ReadString(row, ContactInfoTableSchema.OtherPhone);
		entity.Fax = Sql.ReadString(row, ContactInfoTableSchema.Fax);
		entity.EmailAddress = Sql.ReadString(row, ContactInfoTableSchema.EmailAddress);
		entity.Website = Sql.ReadString(row, ContactInfoTableSchema.Website);
		entity.DoNotFax = Sql.ReadBoolean(row, ContactInfoTableSchema.DoNotFax);
		entity.DoNotPhone = Sql.ReadBoolean(row, ContactInfoTableSchema.DoNotPhone);
		entity.DoNotEmail = Sql.ReadBoolean(row, ContactInfoTableSchema.DoNotEmail);
		entity.DoNotBulkEmail = Sql.ReadBoolean(row, ContactInfoTableSchema.DoNotBulkEmail);
		entity.DoNotPostalMail = Sql.ReadBoolean(row, ContactInfoTableSchema.DoNotPostalMail);
		entity.DoNotBulkPostalMail = Sql.ReadBoolean(row, ContactInfoTableSchema.DoNotBulkPostalMail);
		entity.CommunicationType = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, ContactInfoTableSchema.CommunicationType_DefID));
		entity.DateCreated = Sql.ReadDateTime(row, ContactInfoTableSchema.DateCreated);
		entity.LastUpdated = Sql.ReadDateTime(row, ContactInfoTableSchema.LastUpdated);
		entity.DBRowVersion = Sql.ReadBinary(row, ContactInfoTableSchema.DBRowVersion);
		entity.IsDirty = false;
	}

	/// <summary>
	/// Same mapping as Populate, except CommunicationType is left as it is. This avoids the
	/// definition read when the caller sets that child itself.
	/// </summary>
	internal void PopulateNoChildren(ContactInfo entity, DataRow row) {
		ArgumentValidation.CheckNull(row, "row");
		entity.ID = Sql.ReadInt(row, ContactInfoTableSchema.ID);
		entity.LastName = Sql.ReadString(row, ContactInfoTableSchema.LastName);
		entity.FirstName = Sql.ReadString(row, ContactInfoTableSchema.FirstName);
		entity.MiddleName = Sql.ReadString(row, ContactInfoTableSchema.MiddleName);
		entity.Salutation = Sql.ReadString(row, ContactInfoTableSchema.Salutation);
		entity.NameSuffix = Sql.ReadString(row, ContactInfoTableSchema.NameSuffix);
		entity.BusinessName = Sql.ReadString(row, ContactInfoTableSchema.BusinessName);
		entity.Address = Sql.ReadString(row, ContactInfoTableSchema.Address);
		entity.City = Sql.ReadString(row, ContactInfoTableSchema.City);
		entity.State = Sql.ReadString(row, ContactInfoTableSchema.State);
		entity.PostalCode = Sql.ReadString(row, ContactInfoTableSchema.PostalCode);
		entity.CountryCode = Sql.ReadString(row, ContactInfoTableSchema.CountryCode);
		entity.MailingAddress = Sql.ReadString(row, ContactInfoTableSchema.MailingAddress);
		entity.HomePhone = Sql.ReadString(row, ContactInfoTableSchema.HomePhone);
		entity.WorkPhone = Sql.ReadString(row, ContactInfoTableSchema.WorkPhone);
		entity.MobilePhone = Sql.ReadString(row, ContactInfoTableSchema.MobilePhone);
		entity.OtherPhone = Sql.ReadString(row, ContactInfoTableSchema.OtherPhone);
		entity.Fax = Sql.ReadString(row, ContactInfoTableSchema.Fax);
		entity.EmailAddress = Sql.ReadString(row, ContactInfoTableSchema.EmailAddress);
		entity.Website = Sql.ReadString(row, ContactInfoTableSchema.Website);
		entity.DoNotFax = Sql.ReadBoolean(row, ContactInfoTableSchema.DoNotFax);
		entity.DoNotPhone = Sql.ReadBoolean(row, ContactInfoTableSchema.DoNotPhone);
		entity.DoNotEmail = Sql.ReadBoolean(row, ContactInfoTableSchema.DoNotEmail);
		entity.DoNotBulkEmail = Sql.ReadBoolean(row, ContactInfoTableSchema.DoNotBulkEmail);
		entity.DoNotPostalMail = Sql.ReadBoolean(row, ContactInfoTableSchema.DoNotPostalMail);
		entity.DoNotBulkPostalMail = Sql.ReadBoolean(row, ContactInfoTableSchema.DoNotBulkPostalMail);
		entity.DateCreated = Sql.ReadDateTime(row, ContactInfoTableSchema.DateCreated);
		entity.LastUpdated = Sql.ReadDateTime(row, ContactInfoTableSchema.LastUpdated);
		entity.DBRowVersion = Sql.ReadBinary(row, ContactInfoTableSchema.DBRowVersion);
		entity.IsDirty = false;
	}

	//------------------------------------------------------------
	//	Save Methods
	//------------------------------------------------------------
	internal bool Save(ConnectionWrapper connection, ContactInfo entity) {
		// A single entity gives a list of count 1, which is under IsBulkInsertable's threshold of
		// 50. Save therefore always uses the adapter path.
		List<ContactInfo> entityList = new List<ContactInfo>();
		entityList.Add(entity);
		return this.BulkSave(connection, entityList);
	}

	internal bool BulkSave(ConnectionWrapper connection, List<ContactInfo> entities) {
		// success starts true, so the first check always passes. Each later step combines its
		// result into success with &=, so one failure makes the whole save return false.
		bool success = true;

		if(success) {
			// Bulk insert applies only when IsBulkInsertable accepts the whole list. Otherwise
			// every entity goes through the batch table and adapter.
			if(this.IsBulkInsertable(entities)) {
				success &= this.BulkInsert(connection, entities);
			} else {

				Dictionary<int, ContactInfo> updateDictionary = new Dictionary<int, ContactInfo>();
				List<int> deleteEntityList = new List<int>();

				DataTable batchDataTable = this.CreateBatchDataTable();

				foreach(ContactInfo entity in entities) {
					// Picks three cases: a new, undeleted entity (ID 0) is inserted; a stored
					// entity marked for deletion is deleted; a stored, undeleted, dirty entity is
					// updated. A new entity marked for deletion and a clean stored entity are
					// skipped and never touch the database.
					if((entity.ID == 0 && !entity.MarkedForDeletion) || (entity.ID != 0 && entity.MarkedForDeletion) || (entity.ID != 0 && !entity.MarkedForDeletion && entity.IsDirty)) {

						// Once an ID is queued for deletion, any later entity in the list with
						// that ID is skipped. ID 0 never enters this list, because the filter
						// above excludes new entities marked for deletion, so new entities are
						// never blocked here.
						if(!deleteEntityList.Contains(entity.ID)) {
							// The returned index is the row count before the add (0, 1, 2, ...).
							// It links each batch row back to its entity after the adapter runs.
							int rowIndex = this.AddBatchDataTableRow(batchDataTable, entity);
							updateDictionary.Add(rowIndex, entity);
							if(entity.MarkedForDeletion) {
								deleteEntityList.Add(entity.ID);
							}
						}
					}
				}

				// With nothing queued, no adapter is built and the cache is not reset, and the
				// method returns true.
				if(updateDictionary.Count > 0) {
					// Create the adapter and commands
					AdapterWrapper adapter = Sql.CreateAdapter(batchDataTable);
					// The adapter chooses a command for each row from the row state that
					// AddBatchDataTableRow set: Added rows get the insert, Modified rows the
					// update, and Deleted rows the delete.
					adapter.SetInsertCommand(this.GenerateBatchInsertCommand(connection));
					adapter.SetUpdateCommand(this.GenerateBatchUpdateCommand(connection));
					adapter.SetDeleteCommand(this.GenerateBatchDeleteCommand(connection));

					// Execute the changes
					success &= Sql.ExecuteAdapter(adapter);

					// Do post-update stuff
					if(success) {
						if(this.RecordActivity) {
							this.StartActivityLog();
						}
						foreach(DataRow row in batchDataTable.Rows) {
							if(!row.HasErrors) {
								// Reads the index written into each row to find its entity. The ID
								// read next holds the SCOPE_IDENTITY value that the insert command
								// returns through its output parameter, or the existing ID for
								// updates.
								int rowIndex = Sql.ReadInt(row, BatchTableSchema.RowIndex);
								if(updateDictionary.ContainsKey(rowIndex)) {
									if(this.RecordActivity) {
										this.AddActivityLogEntry(updateDictionary[rowIndex], "ContactInfo", updateDictionary[rowIndex].ID, Sql.ReadInt(row, ContactInfoTableSchema.ID));
									}
									updateDictionary[rowIndex].ID = Sql.ReadInt(row, ContactInfoTableSchema.ID);
									updateDictionary[rowIndex].IsDirty = false;
								} else {
									// A missing key means a row in the table was not added through
									// the loop above, which breaks the row-to-entity link.
									ArgumentValidation.Fail("The dictionary [updateDictionary] does not contain a key for rowIndex [{0}].", rowIndex);
								}
							} else {
								// A deleted row keeps only its Original version, so its ID must be
								// read from there. Removing the ID means no deletion log record is
								// written for a delete that reported an error. Inserts and updates
								// with errors leave their entity's ID and IsDirty unchanged.
								if(row.RowState == DataRowState.Deleted) {
									int id = Sql.ReadInt(row, ContactInfoTableSchema.ID, DataRowVersion.Original);
									if(deleteEntityList.Contains(id)) {
										deleteEntityList.Remove(id);
									}
								}
							}
						}
						// RecordActivity returns false, so this logging and the SaveActivityLog
						// call are skipped as written.
						if(this.RecordActivity) {
							foreach(ContactInfo entity in entities) {
								if(entity.MarkedForDeletion) {
									this.AddActivityLogEntry(entity, "ContactInfo", entity.ID, entity.ID);
								}
							}
							success &= this.SaveActivityLog(connection);
						}

						// Receives only IDs whose delete did not report a row error, minus any
						// removed above.
						success &= this.CreateDeletedDatabaseUpdatedLogRecords(connection, "ContactInfo", deleteEntityList);

						if(this.UseDictionary) {
							this.ResetDictionaryLastRefreshed();
						}

					}
				}
			}
		}

		return success;
	}

	/// <summary>
	/// Adds every entity through SqlBulkCopy, then checks the table's max ID to confirm the rows
	/// went in. The check and the ID assignment below both require the new IDs to be handed out one
	/// after another, in list order, just above the previous max, with no other insert in between.
	/// </summary>
	private bool BulkInsert(ConnectionWrapper connection, List<ContactInfo> entities) {
		bool success = true;

		// Get the max ID
		int maxID = this.GetMaxID(connection, "ContactInfo");

		// success is still true here. The max-ID read above does not change it.
		if(success) {
			// Insert the data using bulk insert
			DataTable batchDataTable = this.CreateBatchDataTable();
			foreach(ContactInfo entity in entities) {
				this.AddBatchDataTableRow(batchDataTable, entity);
			}
			// RowIndex is only used to match adapter rows back to entities, which this path does
			// not do. The entity's position in the list plays that role instead.
			batchDataTable.Columns.Remove("RowIndex");
			// The copy runs on the wrapped connection under the transaction from
			// TransactionWrapper.GetTransaction(), together with the other commands on that
			// transaction.
			using(SqlBulkCopy bulkCopy = new SqlBulkCopy(connection.Connection, SqlBulkCopyOptions.Default, TransactionWrapper.GetTransaction())) {
				bulkCopy.BulkCopyTimeout = 180; // 3 minutes
				bulkCopy.DestinationTableName = "ContactInfo";
				// SqlBulkCopyOptions.Default leaves KeepIdentity off. If ID is an identity column,
				// the server assigns new values and the zeros in this column are not kept.
				// DateCreated, LastUpdated and DBRowVersion are not mapped and are not sent.
				bulkCopy.ColumnMappings.Add(ContactInfoTableSchema.ID.Name, ContactInfoTableSchema.ID.Name);
				bulkCopy.ColumnMappings.Add(ContactInfoTableSchema.LastName.Name, ContactInfoTableSchema.LastName.Name);
				bulkCopy.ColumnMappings.Add(ContactInfoTableSchema.FirstName.Name, ContactInfoTableSchema.FirstName.Name);
				bulkCopy.ColumnMappings.Add(ContactInfoTableSchema.MiddleName.Name, ContactInfoTableSchema.MiddleName.Name);
				bulkCopy.ColumnMappings.Add(ContactInfoTableSchema.Salutation.Name, ContactInfoTableSchema.Salutation.Name);
				bulkCopy.ColumnMappings.Add(ContactInfoTableSchema.NameSuffix.Name, ContactInfoTableSchema.NameSuffix.Name);
				bulkCopy.ColumnMappings.Add(ContactInfoTableSchema.BusinessName.Name, ContactInfoTableSchema.BusinessName.Name);
				bulkCopy.ColumnMappings.Add(ContactInfoTableSchema.Address.Name, ContactInfoTableSchema.Address.Name);
				bulkCopy.ColumnMappings.Add(ContactInfoTableSchema.City.Name, ContactInfoTableSchema.City.Name);
				bulkCopy.ColumnMappings.Add(ContactInfoTableSchema.State.Name, ContactInfoTableSchema.State.Name);
				bulkCopy.ColumnMappings.Add(ContactInfoTableSchema.PostalCode.Name, ContactInfoTableSchema.PostalCode.Name);
				bulkCopy.ColumnMappings.Add(ContactInfoTableSchema.CountryCode.Name, ContactInfoTableSchema.CountryCode.Name);
				bulkCopy.ColumnMappings.Add(ContactInfoTableSchema.MailingAddress.Name, ContactInfoTableSchema.MailingAddress.Name);
				bulkCopy.ColumnMappings.Add(ContactInfoTableSchema.HomePhone.Name, ContactInfoTableSchema.HomePhone.Name);
				bulkCopy.ColumnMappings.Add(ContactInfoTableSchema.WorkPhone.Name, ContactInfoTableSchema.WorkPhone.Name);
				bulkCopy.ColumnMappings.Add(ContactInfoTableSchema.MobilePhone.Name, ContactInfoTableSchema.MobilePhone.Name);
				bulkCopy.ColumnMappings.Add(ContactInfoTableSchema.OtherPhone.Name, ContactInfoTableSchema.OtherPhone.Name);
				bulkCopy.ColumnMappings.Add(ContactInfoTableSchema.Fax.Name, ContactInfoTableSchema.Fax.Name);
				bulkCopy.ColumnMappings.Add(ContactInfoTableSchema.EmailAddress.Name, ContactInfoTableSchema.EmailAddress.Name);
				bulkCopy.ColumnMappings.Add(ContactInfoTableSchema.Website.Name, ContactInfoTableSchema.Website.Name);
				bulkCopy.ColumnMappings.Add(ContactInfoTableSchema.DoNotFax.Name, ContactInfoTableSchema.DoNotFax.Name);
				bulkCopy.ColumnMappings.Add(ContactInfoTableSchema.DoNotPhone.Name, ContactInfoTableSchema.DoNotPhone.Name);
				bulkCopy.ColumnMappings.Add(ContactInfoTableSchema.DoNotEmail.Name, ContactInfoTableSchema.DoNotEmail.Name);
				bulkCopy.ColumnMappings.Add(ContactInfoTableSchema.DoNotBulkEmail.Name, ContactInfoTableSchema.DoNotBulkEmail.Name);
				bulkCopy.ColumnMappings.Add(ContactInfoTableSchema.DoNotPostalMail.Name, ContactInfoTableSchema.DoNotPostalMail.Name);
				bulkCopy.ColumnMappings.Add(ContactInfoTableSchema.DoNotBulkPostalMail.Name, ContactInfoTableSchema.DoNotBulkPostalMail.Name);
				bulkCopy.ColumnMappings.Add(ContactInfoTableSchema.CommunicationType_DefID.Name, ContactInfoTableSchema.CommunicationType_DefID.Name);
				bulkCopy.WriteToServer(batchDataTable);
				bulkCopy.Close();
			}

			// Make sure it all worked ok
			int newMaxID = this.GetMaxID(connection, "ContactInfo");
			// For example, if the max ID was 1000 and 60 entities were sent, success needs a new
			// max of 1060. The loop below then gives the entities 1001 through 1060 in list order.
			success = (newMaxID == (maxID + entities.Count));
		}

		// On failure, entities keep ID 0 and stay dirty. The dictionary reset below still runs
		// because it sits outside this check.
		if(success) {
			// Update the entities
			if(this.RecordActivity) {
				this.StartActivityLog();
			}
			for(int index = 0;index < entities.Count;index ++) {
				// An index of 0 maps to maxID + 1, matching the consecutive allocation that the
				// max-ID check assumed.
				int id = maxID + index + 1;
				if(this.RecordActivity) {
					this.AddActivityLogEntry(entities[index], "ContactInfo", entities[index].ID, id);
				}
				entities[index].ID = id;
				entities[index].IsDirty = false;
			}
			if(this.RecordActivity) {
				success &= this.SaveActivityLog(connection);
			}
		}

		// Update latest lastUpdated value
		if(this.UseDictionary) {
			this.ResetDictionaryLastRefreshed();
		}

		return success;
	}

	/// <summary>
	/// Requires at least 50 entities, all new (ID 0) and none marked for deletion. For example, 49
	/// new entities return false, and 80 new entities plus one stored entity also return false, so
	/// both go through the adapter.
	/// </summary>
	private bool IsBulkInsertable(List<ContactInfo> entities) {
		// 50 is a random amount. We're just trying to avoid running expensive count's on tiny data sets
		if(entities.Count < 50) {
			return false;
		}
		foreach(ContactInfo entity in entities) {
			if((entity.ID != 0) || (entity.MarkedForDeletion)) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Returns false, so every activity log branch in BulkSave and BulkInsert is skipped.
	/// </summary>
	private bool RecordActivity {
		get {
			return false;
		}
	}

	/// <summary>
	/// Updates every mapped column except ID and DateCreated, and the server sets LastUpdated.
	/// SetParameterSourceColumn ties each parameter to a batch table column, so the adapter fills
	/// the parameters from each Modified row. UpdatedRowSource is None because nothing comes back
	/// to copy into the row.
	/// </summary>
	private CommandWrapper GenerateBatchUpdateCommand(ConnectionWrapper connection) {
		 string sql = "UPDATE [ContactInfo] SET"
+" LastName = @lastName,"
+" FirstName = @firstName,"
+" MiddleName = @middleName,"
+" Salutation = @salutation,"
+" NameSuffix = @nameSuffix,"
+" BusinessName = @businessName,"
+" Address = @address,"
+" City = @city,"
+" State = @state,"
+" PostalCode = @postalCode,"
+" CountryCode = @countryCode,"
+" MailingAddress = @mailingAddress,"
+" HomePhone = @homePhone,"
+" WorkPhone = @workPhone,"
+" MobilePhone = @mobilePhone,"
+" OtherPhone = @otherPhone,"
+" Fax = @fax,"
+" EmailAddress = @emailAddress,"
+" Website = @website,"
+" DoNotFax = @doNotFax,"
+" DoNotPhone = @doNotPhone,"
+" DoNotEmail = @doNotEmail,"
+" DoNotBulkEmail = @doNotBulkEmail,"
+" DoNotPostalMail = @doNotPostalMail,"
+" DoNotBulkPostalMail = @doNotBulkPostalMail,"
+" CommunicationType_DefID = @communicationType_DefID,"
+" LastUpdated = getdate()"
+ " WHERE ID = @id";
		CommandWrapper command = Sql.CreateCommand(sql, connection);
		Sql.SetParameterSourceColumn(command, "@lastName", ContactInfoTableSchema.LastName);
		Sql.SetParameterSourceColumn(command, "@firstName", ContactInfoTableSchema.FirstName);
		Sql.SetParameterSourceColumn(command, "@middleName", ContactInfoTableSchema.MiddleName);
		Sql.SetParameterSourceColumn(command, "@salutation", ContactInfoTableSchema.Salutation);
		Sql.SetParameterSourceColumn(command, "@nameSuffix", ContactInfoTableSchema.NameSuffix);
		Sql.SetParameterSourceColumn(command, "@businessName", ContactInfoTableSchema.BusinessName);
		Sql.SetParameterSourceColumn(command, "@address", ContactInfoTableSchema.Address);
		Sql.SetParameterSourceColumn(command, "@city", ContactInfoTableSchema.City);
		Sql.SetParameterSourceColumn(command, "@state", ContactInfoTableSchema.State);
		Sql.SetParameterSourceColumn(command, "@postalCode", ContactInfoTableSchema.PostalCode);
		Sql.SetParameterSourceColumn(command, "@countryCode", ContactInfoTableSchema.CountryCode);
		Sql.SetParameterSourceColumn(command, "@mailingAddress", ContactInfoTableSchema.MailingAddress);
		Sql.SetParameterSourceColumn(command, "@homePhone", ContactInfoTableSchema.HomePhone);
		Sql.SetParameterSourceColumn(command, "@workPhone", ContactInfoTableSchema.WorkPhone);
		Sql.SetParameterSourceColumn(command, "@mobilePhone", ContactInfoTableSchema.MobilePhone);
		Sql.SetParameterSourceColumn(command, "@otherPhone", ContactInfoTableSchema.OtherPhone);
		Sql.SetParameterSourceColumn(command, "@fax", ContactInfoTableSchema.Fax);
		Sql.SetParameterSourceColumn(command, "@emailAddress", ContactInfoTableSchema.EmailAddress);
		Sql.SetParameterSourceColumn(command, "@website", ContactInfoTableSchema.Website);
		Sql.SetParameterSourceColumn(command, "@doNotFax", ContactInfoTableSchema.DoNotFax);
		Sql.SetParameterSourceColumn(command, "@doNotPhone", ContactInfoTableSchema.DoNotPhone);
		Sql.SetParameterSourceColumn(command, "@doNotEmail", ContactInfoTableSchema.DoNotEmail);
		Sql.SetParameterSourceColumn(command, "@doNotBulkEmail", ContactInfoTableSchema.DoNotBulkEmail);
		Sql.SetParameterSourceColumn(command, "@doNotPostalMail", ContactInfoTableSchema.DoNotPostalMail);
		Sql.SetParameterSourceColumn(command, "@doNotBulkPostalMail", ContactInfoTableSchema.DoNotBulkPostalMail);
		Sql.SetParameterSourceColumn(command, "@communicationType_DefID", ContactInfoTableSchema.CommunicationType_DefID);
		Sql.SetParameterSourceColumn(command, "@id", ContactInfoTableSchema.ID);
		command.Command.UpdatedRowSource = UpdateRowSource.None;
		return command;
	}

	private CommandWrapper GenerateBatchInsertCommand(ConnectionWrapper connection) {
		string sql = "INSERT INTO [ContactInfo] ("
+" LastName,"
+" FirstName,"
+" MiddleName,"
+" Salutation,"
+" NameSuffix,"
+" BusinessName,"
+" Address,"
+" City,"
+" State,"
+" PostalCode,"
+" CountryCode,"
+" MailingAddress,"
+" HomePhone,"
+" WorkPhone,"
+" MobilePhone,"
+" OtherPhone,"
+" Fax,"
+" EmailAddress,"
+" Website,"
+" DoNotFax,"
+" DoNotPhone,"
+" DoNotEmail,"
+" DoNotBulkEmail,"
+" DoNotPostalMail,"
+" DoNotBulkPostalMail,"
+" CommunicationType_DefID,"
+" LastUpdated,"
+" DateCreated) VALUES\t("
+" @lastName,"
+" @firstName,"
+" @middleName,"
+" @salutation,"
+" @nameSuffix,"
+" @businessName,"
+" @address,"
+" @city,"
+" @state,"
+" @postalCode,"
+" @countryCode,"
+" @mailingAddress,"
+" @homePhone,"
+" @workPhone,"
+" @mobilePhone,"
+" @otherPhone,"
+" @fax,"
+" @emailAddress,"
+" @website,"
+" @doNotFax,"
+" @doNotPhone,"
+" @doNotEmail,"
+" @doNotBulkEmail,"
+" @doNotPostalMail,"
+" @doNotBulkPostalMail,"
+" @communicationType_DefID," +
"	getdate()," +
"	getdate()) SET @id = SCOPE_IDENTITY() ";
		CommandWrapper command = Sql.CreateCommand(sql, connection);
		Sql.SetParameterSourceColumn(command, "@lastName", ContactInfoTableSchema.LastName);
		Sql.SetParameterSourceColumn(command, "@firstName", ContactInfoTableSchema.FirstName);
		Sql.SetParameterSourceColumn(command, "@middleName", ContactInfoTableSchema.MiddleName);
		Sql.SetParameterSourceColumn(command, "@salutation", ContactInfoTableSchema.Salutation);
		Sql.SetParameterSourceColumn(command, "@nameSuffix", ContactInfoTableSchema.NameSuffix);
		Sql.SetParameterSourceColumn(command, "@businessName", ContactInfoTableSchema.BusinessName);
		Sql.SetParameterSourceColumn(command, "@address", ContactInfoTableSchema.Address);
		Sql.SetParameterSourceColumn(command, "@city", ContactInfoTableSchema.City);
		Sql.SetParameterSourceColumn(command, "@state", ContactInfoTableSchema.State);
		Sql.SetParameterSourceColumn(command, "@postalCode", ContactInfoTableSchema.PostalCode);
		Sql.SetParameterSourceColumn(command, "@countryCode", ContactInfoTableSchema.CountryCode);
		Sql.SetParameterSourceColumn(command, "@mailingAddress", ContactInfoTableSchema.MailingAddress);
		Sql.SetParameterSourceColumn(command, "@homePhone", ContactInfoTableSchema.HomePhone);
		Sql.SetParameterSourceColumn(command, "@workPhone", ContactInfoTableSchema.WorkPhone);
		Sql.SetParameterSourceColumn(command, "@mobilePhone", ContactInfoTableSchema.MobilePhone);
		Sql.SetParameterSourceColumn(command, "@otherPhone", ContactInfoTableSchema.OtherPhone);
		Sql.SetParameterSourceColumn(command, "@fax", ContactInfoTableSchema.Fax);
		Sql.SetParameterSourceColumn(command, "@emailAddress", ContactInfoTableSchema.EmailAddress);
		Sql.SetParameterSourceColumn(command, "@website", ContactInfoTableSchema.Website);
		Sql.SetParameterSourceColumn(command, "@doNotFax", ContactInfoTableSchema.DoNotFax);
		Sql.SetParameterSourceColumn(command, "@doNotPhone", ContactInfoTableSchema.DoNotPhone);
		Sql.SetParameterSourceColumn(command, "@doNotEmail", ContactInfoTableSchema.DoNotEmail);
		Sql.SetParameterSourceColumn(command, "@doNotBulkEmail", ContactInfoTableSchema.DoNotBulkEmail);
		Sql.SetParameterSourceColumn(command, "@doNotPostalMail", ContactInfoTableSchema.DoNotPostalMail);
		Sql.SetParameterSourceColumn(command, "@doNotBulkPostalMail", ContactInfoTableSchema.DoNotBulkPostalMail);
		Sql.SetParameterSourceColumn(command, "@communicationType_DefID", ContactInfoTableSchema.CommunicationType_DefID);
		Sql.SetParameterSourceColumn(command, "@id", ContactInfoTableSchema.ID, ParameterDirection.Output);
		command.Command.UpdatedRowSource = UpdateRowSource.OutputParameters;
		return command;
	}

	/// <summary>
	/// Deletes by ID alone; no row version check is made, so a matching row is removed even if it
	/// changed since it was read.
	/// </summary>
	private CommandWrapper GenerateBatchDeleteCommand(ConnectionWrapper connection) {
		string sql = "DELETE FROM [ContactInfo] WHERE ID = @id ";
		CommandWrapper command = Sql.CreateCommand(sql, connection);
		Sql.SetParameterSourceColumn(command, "@id", ContactInfoTableSchema.ID);
		command.Command.UpdatedRowSource = UpdateRowSource.None;
		return command;
	}

	/// <summary>
	/// RowIndex comes first, then ID and the same columns the three commands bind. DateCreated,
	/// LastUpdated and DBRowVersion are left out because the commands set the timestamps with
	/// getdate().
	/// </summary>
	private DataTable CreateBatchDataTable() {
		DataTable batchDataTable = new DataTable();
		Sql.AddColumn(batchDataTable, BatchTableSchema.RowIndex);
		Sql.AddColumn(batchDataTable, ContactInfoTableSchema.ID);
		Sql.AddColumn(batchDataTable, ContactInfoTableSchema.LastName);
		Sql.AddColumn(batchDataTable, ContactInfoTableSchema.FirstName);
		Sql.AddColumn(batchDataTable, ContactInfoTableSchema.MiddleName);
		Sql.AddColumn(batchDataTable, ContactInfoTableSchema.Salutation);
		Sql.AddColumn(batchDataTable, ContactInfoTableSchema.NameSuffix);
		Sql.AddColumn(batchDataTable, ContactInfoTableSchema.BusinessName);
		Sql.AddColumn(batchDataTable, ContactInfoTableSchema.Address);
		Sql.AddColumn(batchDataTable, ContactInfoTableSchema.City);
		Sql.AddColumn(batchDataTable, ContactInfoTableSchema.State);
		Sql.AddColumn(batchDataTable, ContactInfoTableSchema.PostalCode);
		Sql.AddColumn(batchDataTable, ContactInfoTableSchema.CountryCode);
		Sql.AddColumn(batchDataTable, ContactInfoTableSchema.MailingAddress);
		Sql.AddColumn(batchDataTable, ContactInfoTableSchema.HomePhone);
		Sql.AddColumn(batchDataTable, ContactInfoTableSchema.WorkPhone);
		Sql.AddColumn(batchDataTable, ContactInfoTableSchema.MobilePhone);
		Sql.AddColumn(batchDataTable, ContactInfoTableSchema.OtherPhone);
		Sql.AddColumn(batchDataTable, ContactInfoTableSchema.Fax);
		Sql.AddColumn(batchDataTable, ContactInfoTableSchema.EmailAddress);
		Sql.AddColumn(batchDataTable, ContactInfoTableSchema.Website);
		Sql.AddColumn(batchDataTable, ContactInfoTableSchema.DoNotFax);
		Sql.AddColumn(batchDataTable, ContactInfoTableSchema.DoNotPhone);
		Sql.AddColumn(batchDataTable, ContactInfoTableSchema.DoNotEmail);
		Sql.AddColumn(batchDataTable, ContactInfoTableSchema.DoNotBulkEmail);
		Sql.AddColumn(batchDataTable, ContactInfoTableSchema.DoNotPostalMail);
		Sql.AddColumn(batchDataTable, ContactInfoTableSchema.DoNotBulkPostalMail);
		Sql.AddColumn(batchDataTable, ContactInfoTableSchema.CommunicationType_DefID);
		return batchDataTable;
	}

	/// <summary>
	/// The row's index is the table's row count before the add, so indexes run 0, 1, 2 in the order
	/// rows are added.
	/// </summary>
	private int AddBatchDataTableRow(DataTable batchDataTable, ContactInfo entity) {
		int rowIndex = batchDataTable.Rows.Count;
		DataRow row = batchDataTable.NewRow();
		Sql.Write(row, BatchTableSchema.RowIndex, rowIndex);
		Sql.Write(row, ContactInfoTableSchema.ID, entity.ID);
		Sql.Write(row, ContactInfoTableSchema.LastName, entity.LastName);
		Sql.Write(row, ContactInfoTableSchema.FirstName, entity.FirstName);
		Sql.Write(row, ContactInfoTableSchema.MiddleName, entity.MiddleName);
		Sql.Write(row, ContactInfoTableSchema.Salutation, entity.Salutation);
		Sql.Write(row, ContactInfoTableSchema.NameSuffix, entity.NameSuffix);
		Sql.Write(row, ContactInfoTableSchema.BusinessName, entity.BusinessName);
		Sql.Write(row, ContactInfoTableSchema.Address, entity.Address);
		Sql.Write(row, ContactInfoTableSchema.City, entity.City);
		Sql.Write(row, ContactInfoTableSchema.State, entity.State);
		Sql.Write(row, ContactInfoTableSchema.PostalCode, entity.PostalCode);
		Sql.Write(row, ContactInfoTableSchema.CountryCode, entity.CountryCode);
		Sql.Write(row, ContactInfoTableSchema.MailingAddress, entity.MailingAddress);
		Sql.Write(row, ContactInfoTableSchema.HomePhone, entity.HomePhone);
		Sql.Write(row, ContactInfoTableSchema.WorkPhone, entity.WorkPhone);
		Sql.Write(row, ContactInfoTableSchema.MobilePhone, entity.MobilePhone);
		Sql.Write(row, ContactInfoTableSchema.OtherPhone, entity.OtherPhone);
		Sql.Write(row, ContactInfoTableSchema.Fax, entity.Fax);
		Sql.Write(row, ContactInfoTableSchema.EmailAddress, entity.EmailAddress);
		Sql.Write(row, ContactInfoTableSchema.Website, entity.Website);
		Sql.Write(row, ContactInfoTableSchema.DoNotFax, entity.DoNotFax);
		Sql.Write(row, ContactInfoTableSchema.DoNotPhone, entity.DoNotPhone);
		Sql.Write(row, ContactInfoTableSchema.DoNotEmail, entity.DoNotEmail);
		Sql.Write(row, ContactInfoTableSchema.DoNotBulkEmail, entity.DoNotBulkEmail);
		Sql.Write(row, ContactInfoTableSchema.DoNotPostalMail, entity.DoNotPostalMail);
		Sql.Write(row, ContactInfoTableSchema.DoNotBulkPostalMail, entity.DoNotBulkPostalMail);
		// The row stores only the ID of CommunicationType, which fills CommunicationType_DefID.
		Sql.Write(row, ContactInfoTableSchema.CommunicationType_DefID, entity.CommunicationType.ID);
		batchDataTable.Rows.Add(row);
		// Accepting changes right after the add leaves the row Unchanged. SetAdded and SetModified
		// only work on Unchanged rows, and Delete on an Unchanged row marks it Deleted instead of
		// removing it as it would for an Added row.
		row.AcceptChanges();
		// Deletion is checked before the ID. BulkSave's filter and IsBulkInsertable both keep new
		// entities marked for deletion from reaching this method.
		if(entity.MarkedForDeletion) {
			row.Delete();
		} else if(entity.ID == 0) {
			row.SetAdded();
		} else {
			row.SetModified();
		}
		return rowIndex;
	}
}
}
