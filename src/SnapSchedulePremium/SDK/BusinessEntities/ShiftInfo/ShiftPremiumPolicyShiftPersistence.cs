/*
 * Keeps an in-memory copy of the ShiftPremiumPolicyShift table and writes entity changes back to
 * it. Reads go through GetDictionary, which loads every row into a per-thread dictionary keyed by
 * ID and reloads it when the base class's LastUpdated check asks for it. Callers always receive
 * clones, so the cached objects stay unchanged. Saves take one of two paths. A list of 50 or more
 * entities that are all new and not marked for deletion goes through SqlBulkCopy; any other list
 * goes through a DataAdapter batch. The batch table's row states pick the insert, update or delete
 * command for each row. After a successful write, new IDs are copied back onto the entities,
 * activity is logged, and the dictionary's refresh marker is reset.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;

using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedulePremium.SDK.Schema;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;

using ShiftPremiumPolicyShiftSchema = TORSATRA.SnapSchedulePremium.SDK.Schema.ShiftPremiumPolicyShift;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo
{
	#region Class : ShiftPremiumPolicyShiftPersistence

	/// <summary>
	/// Internal persistence class.
	/// </summary>
	internal class ShiftPremiumPolicyShiftPersistence : BaseEntityPersistence
	{
		#region Singleton Pattern

		/// <summary>
		/// Cached entities keyed by ID, filled by GetDictionary on first read. These are the
		/// originals; Read and ReadAll hand out clones of them.
		/// </summary>
		private          Dictionary<Int32, ShiftPremiumPolicyShift>    dictionary;
		/// <summary>
		/// Being ThreadStatic, each thread gets its own instance and therefore its own cache, so
		/// the getter below needs no locking.
		/// </summary>
		[ThreadStatic] static ShiftPremiumPolicyShiftPersistence instance;

		/// <summary>
		/// Returns a persistence instance.
		/// </summary>
		/// <returns>ShiftPremiumPolicyShiftPersistence</returns>
		public static ShiftPremiumPolicyShiftPersistence Instance
		{
			get
			{
				// The instance is created lazily on the first access from the current thread.
				if ( instance == null )
				{
					instance = new ShiftPremiumPolicyShiftPersistence();
				}
				return instance;
			}
		}

		/// <summary>
		/// Releases the single persistence instance.
		/// </summary>
		public static void KillInstance()
		{
			// Only the current thread's instance is dropped; the next Instance access on that
			// thread builds a new one with an empty cache.
			if ( instance != null )
			{
				instance = null;
			}
		}

		#endregion

		#region Dictionary Flag

		/// <summary>
		/// When true ShiftPremiumPolicyShift entities are read from the cached dictionary.
		/// </summary>
		private bool UseDictionary
		{
			// Constant true, so in Read and both ReadAll overloads the branches that read straight
			// from the database are not taken as the code stands.
			get	{ return true; }
		}

		#endregion

		#region Read Methods

		/// <summary>
		/// Returns the Dictionary used to track ShiftPremiumPolicyShifts.
		/// </summary>
		private Dictionary<Int32, ShiftPremiumPolicyShift> GetDictionary( ConnectionWrapper connection )
		{
			// Fails loudly if the cache is requested while caching is switched off.
			if ( !this.UseDictionary )
			{
				ArgumentValidation.Fail( "Flag this.UseDictionary is set to false yet the GetDictionary method was called." );
			}

			// Reloads the whole table when the base class reports that rows changed since the last
			// refresh, or on first use when no dictionary exists yet.
			if ( this.CheckIfDictionaryNeedsRefreshing(ShiftPremiumPolicyShiftSchema.LastUpdated) || dictionary == null )
			{
				this.dictionary = this.ReadDictionary( connection );
			}

			return this.dictionary;
		}

		/// <summary>
		/// Returns the Dictionary used to track ShiftPremiumPolicyShifts.
		/// </summary>
		private Dictionary<Int32, ShiftPremiumPolicyShift> ReadDictionary( ConnectionWrapper connection )
		{
			// An id of 0 with an empty field name adds no WHERE clause, so every row of the table
			// is loaded.
			return ReadDictionary( connection, 0, String.Empty, String.Empty );
		}

		/// <summary>
		/// Returns the Dictionary used to track ShiftPremiumPolicyShifts.
		/// </summary>
		private Dictionary<Int32, ShiftPremiumPolicyShift> ReadDictionary( ConnectionWrapper connection, int id )
		{
			return ReadDictionary( connection, id, String.Empty, String.Empty );
		}

		/// <summary>
		/// Returns the Dictionary used to track ShiftPremiumPolicyShifts.
		/// </summary>
		private Dictionary<Int32, ShiftPremiumPolicyShift> ReadDictionary( ConnectionWrapper connection, string parentIDFieldName, List<Int32> parentIDList )
		{
			// Joins the parent IDs into an IN-list, e.g. [3, 7, 12] becomes "3, 7, 12". An empty
			// list gives an empty string.
			String parentIDListString = String.Empty;
			foreach ( Int32 parentID in parentIDList )
			{
				if ( parentIDListString.Length > 0 )
				{
					parentIDListString += ", ";
				}
				parentIDListString += Formatter.FormatInteger(parentID);
			}

			// Passes id 0 so that the parent-field branch of the query builder is used.
			return ReadDictionary( connection, 0, parentIDFieldName, parentIDListString );
		}

		/// <summary>
		/// Returns the Dictionary used to track ShiftPremiumPolicyShifts.
		/// </summary>
		private Dictionary<Int32, ShiftPremiumPolicyShift> ReadDictionary( ConnectionWrapper connection, int id, string parentIDFieldName, string parentIDListString )
		{
			#region SQL

			String sqlCommand = String.Empty;

            sqlCommand += "SELECT * FROM [ShiftPremiumPolicyShift] ";

			// A non-zero id takes precedence and filters by the @id parameter. Otherwise a
			// non-empty field name filters by the IN-list, and with neither the whole table is
			// read.
			if ( id != 0 )
			{
				sqlCommand += "WHERE [ShiftPremiumPolicyShift].ID = @id ";
			}
			else if ( parentIDFieldName.Length > 0 )
			{
				// The column name and ID list become part of the SQL text, not parameters, so
				// parentIDFieldName must name a column of the table.
				sqlCommand += String.Format( "WHERE [ShiftPremiumPolicyShift].{0} IN ({1}) ", parentIDFieldName, parentIDListString );
			}

			CommandWrapper command = Sql.CreateCommand( sqlCommand, connection );

			if ( id != 0 )
			{
				command.AddParameter( "@id", SqlDbType.Int ).Value = id;
			}

			#endregion

			// Only the first result table is used.
			DataSet dataSet = Sql.ExecuteDataSet( command );
			Dictionary<Int32, ShiftPremiumPolicyShift> dictionary = new Dictionary<Int32, ShiftPremiumPolicyShift>();
			PopulateDictionary( dictionary, connection, Sql.GetTable( dataSet, 0 ) );
			return dictionary;
		}

		/// <summary>
		/// Populates the dictionary with values from a table.
		/// </summary>
		internal void PopulateDictionary( Dictionary<Int32, ShiftPremiumPolicyShift> dictionary, ConnectionWrapper connection, DataTable table )
		{
			// A null table leaves the dictionary as it was.
			if ( table != null )
			{
				foreach ( DataRow row in table.Rows )
				{
					ShiftPremiumPolicyShift entity = new ShiftPremiumPolicyShift();
            
					entity.ID = Sql.ReadInt(row, ShiftPremiumPolicyShiftSchema.ID);
					entity.ShiftPremiumPolicyID = Sql.ReadInt(row, ShiftPremiumPolicyShiftSchema.ShiftPremiumPolicyID);
                    // Only the shift's ID is read from the row; the Shift object is constructed
                    // from that ID alone.
                    entity.Shift = new Shift( Sql.ReadInt(row, ShiftPremiumPolicyShiftSchema.ShiftID) );
					entity.DateCreated = Sql.ReadDateTime(row, ShiftPremiumPolicyShiftSchema.DateCreated );
					entity.LastUpdated = Sql.ReadDateTime(row, ShiftPremiumPolicyShiftSchema.LastUpdated );
					entity.DBRowVersion = Sql.ReadBinary(row, ShiftPremiumPolicyShiftSchema.DBRowVersion);
					 
					// Marked clean so that BulkSave, whose update case requires IsDirty, does not
					// resend an unchanged existing row.
					entity.IsDirty = false;
					// On a duplicate ID the first row read is kept and later ones are ignored.
					if ( !dictionary.ContainsKey(entity.ID) )
					{
						dictionary.Add( entity.ID, entity );
					}
				}
			}
		}

		/// <summary>
		/// Reads an individual ShiftPremiumPolicyShift for a given ID.
		/// </summary>
		internal ShiftPremiumPolicyShift Read( ConnectionWrapper connection, int id )
		{
			// If id is 0 or not found, this new, unpopulated entity is returned instead of null.
			ShiftPremiumPolicyShift entity = new ShiftPremiumPolicyShift();
			if ( id != 0 )
			{
				if ( this.UseDictionary == true )
				{
					// Read from the dictionary.
					Dictionary<Int32, ShiftPremiumPolicyShift> dictionary = this.GetDictionary(connection);
					if ( dictionary.ContainsKey(id) )
					{
						// A clone is returned so edits by the caller do not alter the cached copy
						// before it is saved.
						entity = dictionary[id].Clone();
						entity.IsDirty = false;
					}
				}
				else
				{
					// Read from the database.
					Dictionary<Int32, ShiftPremiumPolicyShift> dictionary = this.ReadDictionary( connection, id );
					if ( dictionary.ContainsKey(id) )
					{
						// The dictionary here is built only for this call, so its entity is
						// returned without cloning.
						entity = dictionary[id];
					}
				}
			}

			return entity;
		}

		/// <summary>
		/// Reads all ShiftPremiumPolicyShifts, for each populates the 
		/// entity and then adds it to the list. The list is then returned.
		/// </summary>
		internal List<ShiftPremiumPolicyShift> ReadAll( ConnectionWrapper connection )
		{
			// Every cached entity is cloned and marked clean before being added to the list.
			List<ShiftPremiumPolicyShift> list = new List<ShiftPremiumPolicyShift>();

			if ( this.UseDictionary == true )
			{
				// Read from the dictionary.
				Dictionary<Int32, ShiftPremiumPolicyShift> dictionary = this.GetDictionary(connection);
				foreach ( ShiftPremiumPolicyShift entity in dictionary.Values )
				{
					ShiftPremiumPolicyShift clone = entity.Clone();
					clone.IsDirty = false;
					list.Add(clone);
				}
			}
			else
			{
				// Read from the database.
				Dictionary<Int32, ShiftPremiumPolicyShift> dictionary = this.ReadDictionary(connection);
				list.AddRange(dictionary.Values);
			}

			return list;
		}

		/// <summary>
		/// Reads all ShiftPremiumPolicyShifts, for each populates the 
		/// entity and then adds it to the list. The list is then returned.
		/// </summary>
		internal List<ShiftPremiumPolicyShift> ReadAll( ConnectionWrapper connection,List<ShiftPremiumPolicy> parents )
		{
			List<ShiftPremiumPolicyShift> list = new List<ShiftPremiumPolicyShift>();
			// With no parents the result is an empty list and no database or cache access happens.
			if ( parents.Count > 0 )
			{
				List<Int32> idList = new List<Int32>();
				foreach ( ShiftPremiumPolicy entity in parents )
				{
					idList.Add(entity.ID);
				}

				if ( this.UseDictionary == true )
				{
					// Read from the dictionary.
					Dictionary<Int32, ShiftPremiumPolicyShift> dictionary = this.GetDictionary(connection);
					foreach ( ShiftPremiumPolicyShift entity in dictionary.Values )
					{
						// Keeps only entities whose ShiftPremiumPolicyID matches one of the parent
						// IDs.
						if ( idList.Contains(entity.ShiftPremiumPolicyID) )
						{
							ShiftPremiumPolicyShift clone = entity.Clone();
							clone.IsDirty = false;
							list.Add(clone);
						}
					}
				}
				else
				{
					// Read from the database.
					Dictionary<Int32, ShiftPremiumPolicyShift> dictionary = this.ReadDictionary( connection, "ShiftPremiumPolicyID", idList );
					list.AddRange(dictionary.Values);
				}
			}

			return list;
		}

		#endregion
		#region Populate Methods

		/// <summary>
		/// Populates the entity with a row of data for the given table schema.
		/// </summary>
		internal void Populate( ShiftPremiumPolicyShift entity, ConnectionWrapper connection, DataRow row )
		{
			// Only the row is null-checked; a null entity would fail on the first assignment.
			ArgumentValidation.CheckNull( row, "row" );

			entity.ID = Sql.ReadInt(row, ShiftPremiumPolicyShiftSchema.ID);
			entity.ShiftPremiumPolicyID = Sql.ReadInt(row, ShiftPremiumPolicyShiftSchema.ShiftPremiumPolicyID);
            entity.Shift = new Shift( Sql.ReadInt(row, ShiftPremiumPolicyShiftSchema.ShiftID) );
			entity.DateCreated = Sql.ReadDateTime(row, ShiftPremiumPolicyShiftSchema.DateCreated );
			entity.LastUpdated = Sql.ReadDateTime(row, ShiftPremiumPolicyShiftSchema.LastUpdated );
			entity.DBRowVersion = Sql.ReadBinary(row, ShiftPremiumPolicyShiftSchema.DBRowVersion);
			 
			entity.IsDirty = false;
		}

		/// <summary>
		/// Populates the entity with a row of data for the given table schema.
		/// </summary>
		internal void PopulateNoChildren( ShiftPremiumPolicyShift entity, DataRow row )
		{
			// Fills the same fields as Populate except Shift, which keeps whatever value the
			// entity already had.
			ArgumentValidation.CheckNull( row, "row" );

			entity.ID = Sql.ReadInt(row, ShiftPremiumPolicyShiftSchema.ID);
			entity.ShiftPremiumPolicyID = Sql.ReadInt(row, ShiftPremiumPolicyShiftSchema.ShiftPremiumPolicyID);
			entity.DateCreated = Sql.ReadDateTime(row, ShiftPremiumPolicyShiftSchema.DateCreated );
			entity.LastUpdated = Sql.ReadDateTime(row, ShiftPremiumPolicyShiftSchema.LastUpdated );
			entity.DBRowVersion = Sql.ReadBinary(row, ShiftPremiumPolicyShiftSchema.DBRowVersion);
			 
			entity.IsDirty = false;
		}

		#endregion
		#region Save Methods

		/// <summary>
		/// Saves an individual ShiftPremiumPolicyShift.
		/// </summary>
		internal bool Save( ConnectionWrapper connection, ShiftPremiumPolicyShift entity )
		{
			// A one-item list is always under the bulk threshold of 50, so a single save always
			// takes the adapter batch path.
			List<ShiftPremiumPolicyShift> list = new List<ShiftPremiumPolicyShift>();
			list.Add(entity);
            return this.BulkSave(connection, list);
		}

		/// <summary>
		/// Saves the ShiftPremiumPolicyShift.
		/// </summary>
		internal bool BulkSave( ConnectionWrapper connection, List<ShiftPremiumPolicyShift> entities )
		{
			// Starts as true and is ANDed with the result of each database step, so any failed
			// step makes the overall result false.
			bool success = true;
			if ( success )
			{
				if ( this.IsBulkInsertable(entities) )
				{
					success &= this.BulkInsert( connection, entities );
				}
				else
				{
					// Variable used to track entities.
					Dictionary<Int32, ShiftPremiumPolicyShift> updateDictionary = new Dictionary<Int32, ShiftPremiumPolicyShift>();
					// updateDictionary maps each batch row index to its entity so results can be
					// copied back after the adapter runs. deletedEntities collects the IDs queued
					// for deletion.
					List<Int32> deletedEntities = new List<Int32>();

					// Create the batch update data table and add the necessary schema.
					DataTable batchDataTable = this.CreateBatchDataTable();

					// Prepare the entities for update.
					foreach ( ShiftPremiumPolicyShift entity in entities )
					{
						// There are three cases that queue a row: a new entity to insert, an
						// existing entity to delete, and an existing, dirty entity to update. A
						// new entity marked for deletion (ID 0) is dropped because it never
						// reached the database, and a clean existing entity is skipped.
						if ( ( ( entity.ID == 0 ) && ( entity.MarkedForDeletion == false ) ) ||
							 ( ( entity.ID != 0 ) && ( entity.MarkedForDeletion == true  ) ) ||
							 ( ( entity.ID != 0 ) && ( entity.MarkedForDeletion == false ) && ( entity.IsDirty == true ) ) )
						{
							// Skips a second entity whose ID is already queued for deletion. ID 0
							// is never queued for deletion, so new entities are not affected.
							if ( !deletedEntities.Contains(entity.ID) )
							{
								Int32 rowIndex = this.AddBatchDataTableRow( batchDataTable, entity );
								// rowIndex equals the table's row count at insertion, so each key
								// is unique.
								updateDictionary.Add(rowIndex, entity);
								if ( entity.MarkedForDeletion )
								{
									deletedEntities.Add(entity.ID);
								}
							}
						}
					}

					// With nothing queued, no command runs and success stays true.
					if ( updateDictionary.Count > 0 )
					{
						// Create batch command.
						AdapterWrapper adapter = Sql.CreateAdapter(batchDataTable);
						// The adapter picks the insert, update or delete command from each row's
						// state as set in AddBatchDataTableRow.
						adapter.SetInsertCommand( this.GenerateBatchInsertCommand(connection) );
						adapter.SetUpdateCommand( this.GenerateBatchUpdateCommand(connection) );
						adapter.SetDeleteCommand( this.GenerateBatchDeleteCommand(connection) );
				
						// Update the database.
						success &= Sql.ExecuteAdapter(adapter);

						// Entities are updated only when the adapter reports success.
						if ( success )
						{
							if ( this.RecordActivity )
							{
								this.StartActivityLog();
							}

							// Update the data in our dictionary.
							foreach ( DataRow row in batchDataTable.Rows )
							{
								// For a row without errors the ID column holds the database ID;
								// for inserts it was copied in from the @id output parameter.
								if ( !row.HasErrors )
								{
									Int32 rowIndex = Sql.ReadInt(row, BaseEntityPersistence.BatchTableSchema.RowIndex);
									if ( updateDictionary.ContainsKey(rowIndex) )
									{
										if ( this.RecordActivity )
										{
											// Logs the ID before and after the save, e.g. 0 and 57
											// for a newly inserted row.
											this.AddActivityLogEntry( updateDictionary[rowIndex], "ShiftPremiumPolicyShift", updateDictionary[rowIndex].ID, Sql.ReadInt( row, ShiftPremiumPolicyShiftSchema.ID ) );
										}

										updateDictionary[rowIndex].ID = Sql.ReadInt( row, ShiftPremiumPolicyShiftSchema.ID );
										updateDictionary[rowIndex].IsDirty = false;
									}
									else
									{
										// A row index with no matching entity breaks the mapping
										// set up in the loop above, so the method fails.
										ArgumentValidation.Fail( "The dictionary [updateDictionary] does not contain a key for rowIndex [{0}].", rowIndex );
									}
								}
								else if ( row.RowState == DataRowState.Deleted )
								{
									// The Original version is read because a deleted row has no
									// current values. A deletion that reported an error is taken
									// out of deletedEntities, so it is not logged as deleted
									// below.
									Int32 id = Sql.ReadInt( row, ShiftPremiumPolicyShiftSchema.ID, DataRowVersion.Original );
									if ( deletedEntities.Contains(id) )
									{
										deletedEntities.Remove(id);
									}
								}
							}

							if ( this.RecordActivity )
							{
								// Deleted entities are logged here with the same ID before and
								// after, since their ID does not change.
								foreach ( ShiftPremiumPolicyShift entity in entities )
								{
									if ( entity.MarkedForDeletion )
									{
										this.AddActivityLogEntry( entity, "ShiftPremiumPolicyShift", entity.ID, entity.ID );
									}
								}

								success &= this.SaveActivityLog(connection);
							}

							// Update the DatabaseUpdatedLog for deleted records.
							success &= this.CreateDeletedDatabaseUpdatedLogRecords( connection, "ShiftPremiumPolicyShift", deletedEntities );

							if ( this.UseDictionary == true )
							{
								// Resets the refresh marker of the base class, which GetDictionary
								// checks before it reuses the cache.
								this.ResetDictionaryLastRefreshed();
							}
						}
					}
				}
			}
			return success;
		}

		/// <summary>
		/// Bulk inserts a list of <see cref="ShiftPremiumPolicyShift"/>.
		/// </summary>
		/// <param name="connection"><see cref="ConnectionWrapper"/></param>
		/// <param name="entities">List of <see cref="ShiftPremiumPolicyShift"/>.</param>
		/// <returns>True if the bulk save succeeded.</returns>
		private bool BulkInsert( ConnectionWrapper connection, List<ShiftPremiumPolicyShift> entities )
		{
			bool success = true;
			
			// The table's highest ID before the insert is the base for the IDs handed out to the
			// entities afterwards.
			Int32 maxID = this.GetMaxID( connection, "ShiftPremiumPolicyShift" );

			if ( success )
			{
				// Create a batch update data table.
				DataTable batchDataTable = this.CreateBatchDataTable();
				
				foreach ( ShiftPremiumPolicyShift entity in entities )
				{
					// Every entity here has ID 0 and is not marked for deletion, so each row is
					// added in the Added state.
					this.AddBatchDataTableRow( batchDataTable, entity );
				}

				// Remove the RowIndex column.
				batchDataTable.Columns.Remove( "RowIndex" );

				// Update the database.
				using ( SqlBulkCopy bulkCopy = new SqlBulkCopy(connection.Connection, SqlBulkCopyOptions.Default, TransactionWrapper.GetTransaction() ) )
				{
					// Timeout for the bulk copy, in seconds.
					bulkCopy.BulkCopyTimeout     = 180;
				    bulkCopy.DestinationTableName = "ShiftPremiumPolicyShift";
					// Without KeepIdentity in the options, SQL Server assigns identity values and
					// ignores the mapped ID values, which are all 0 here.
					bulkCopy.ColumnMappings.Add( ShiftPremiumPolicyShiftSchema.ID.Name, ShiftPremiumPolicyShiftSchema.ID.Name );
					bulkCopy.ColumnMappings.Add( ShiftPremiumPolicyShiftSchema.ShiftPremiumPolicyID.Name, ShiftPremiumPolicyShiftSchema.ShiftPremiumPolicyID.Name );
					bulkCopy.ColumnMappings.Add( ShiftPremiumPolicyShiftSchema.ShiftID.Name, ShiftPremiumPolicyShiftSchema.ShiftID.Name );
					bulkCopy.WriteToServer(batchDataTable);
					bulkCopy.Close();
				}

				Int32 newMaxID = this.GetMaxID( connection, "ShiftPremiumPolicyShift" );
				// The insert counts as successful only if the highest ID grew by exactly the
				// number of entities: with maxID 100 and 60 entities, newMaxID must be 160.
				success = ( newMaxID == maxID + entities.Count );
			}

			if ( success )
			{
				if ( this.RecordActivity )
				{
					this.StartActivityLog();
				}

				for ( Int32 i = 0; i < entities.Count; i++ )
				{
					// Gives entities IDs in list order after the old maximum: with maxID 100,
					// entities[0] gets 101 and entities[59] gets 160.
					Int32 id = maxID + i + 1;
					if ( this.RecordActivity )
					{
						this.AddActivityLogEntry( entities[i], "ShiftPremiumPolicyShift", entities[i].ID, id );
					}
					entities[i].ID      = id;
					entities[i].IsDirty = false;
				}

				if ( this.RecordActivity )
				{
					success &= this.SaveActivityLog(connection);
				}
			}

			// The refresh marker is reset even when the insert failed.
			if ( this.UseDictionary == true )
			{
				this.ResetDictionaryLastRefreshed();
			}

			return success;
		}

		/// <summary>
		/// Returns true if the list of <see cref="ShiftPremiumPolicyShift"/> can be bulk inserted to the database.
		/// </summary>
		/// <param name="entities">List of <see cref="ShiftPremiumPolicyShift"/>.</param>
		/// <returns>True if the list can be bulk inserted.</returns>
		private bool IsBulkInsertable( List<ShiftPremiumPolicyShift> entities )
		{
			// Lists under 50 entities use the adapter batch path.
			if ( entities.Count < 50 )
			{ 
				return false; 
			}

			foreach ( ShiftPremiumPolicyShift entity in entities )
			{
				// A single existing or deleted entity sends the whole list to the adapter path,
				// since bulk copy only inserts.
				if ( ( entity.ID != 0 ) ||
					 entity.MarkedForDeletion )
				{
					return false;
				}
			}
			return true;
		}

		#endregion
		#region IActivityLog Methods

		/// <summary>
		/// When true ShiftPremiumPolicyShift entities are logged.
		/// </summary>
		private bool RecordActivity
		{
			// Constant true, so every save writes activity log entries.
			get	{ return true; }
		}

		#endregion
		#region Command Methods

		/// <summary>
		/// Returns a populated batch UpdateCommand.
		/// </summary>
		private CommandWrapper GenerateBatchUpdateCommand(ConnectionWrapper connection)
		{
			#region SQL

			string sqlCommand = "";
					
			sqlCommand += "UPDATE [ShiftPremiumPolicyShift] ";
			sqlCommand += "SET    ShiftPremiumPolicyID = @shiftPremiumPolicyID,";
			sqlCommand += "    ShiftID = @shiftID,";
			// The server sets LastUpdated. DateCreated is not part of the update.
			sqlCommand += "    LastUpdated = getdate() ";
			sqlCommand += "WHERE ID = @id";

			#endregion

			CommandWrapper command = Sql.CreateCommand( sqlCommand, connection );

			Sql.SetParameterSourceColumn( command, "@shiftPremiumPolicyID", ShiftPremiumPolicyShiftSchema.ShiftPremiumPolicyID );
			Sql.SetParameterSourceColumn( command, "@shiftID", ShiftPremiumPolicyShiftSchema.ShiftID );
			Sql.SetParameterSourceColumn( command, "@id", ShiftPremiumPolicyShiftSchema.ID );
			// Nothing is copied back into the batch row after an update.
			command.Command.UpdatedRowSource = UpdateRowSource.None;

			return command;
		}

		/// <summary>
		/// Generate a batch insert command.
		/// </summary>
		private CommandWrapper GenerateBatchInsertCommand(ConnectionWrapper connection)
		{
			#region SQL

			string sqlCommand = "";

            sqlCommand += "INSERT INTO [ShiftPremiumPolicyShift] (";
			sqlCommand += "   ShiftPremiumPolicyID,";
			sqlCommand += "    ShiftID,";
			sqlCommand += "    LastUpdated,";
			sqlCommand += "    DateCreated";
			sqlCommand += ") VALUES\t";
			sqlCommand += "(";
			sqlCommand += "    @shiftPremiumPolicyID,";
			sqlCommand += "    @shiftID,";
			sqlCommand += "    getdate(),";
			sqlCommand += "    getdate()";
			sqlCommand += ") ";
			// SCOPE_IDENTITY returns the new row's identity in @id. OutputParameters copies it
			// into the row's ID column, where BulkSave reads it.
			sqlCommand += "SET @id = SCOPE_IDENTITY() ";

			#endregion
						
			CommandWrapper command = Sql.CreateCommand( sqlCommand, connection );
			
			Sql.SetParameterSourceColumn( command, "@shiftPremiumPolicyID", ShiftPremiumPolicyShiftSchema.ShiftPremiumPolicyID );
			Sql.SetParameterSourceColumn( command, "@shiftID", ShiftPremiumPolicyShiftSchema.ShiftID );
			Sql.SetParameterSourceColumn( command, "@id", ShiftPremiumPolicyShiftSchema.ID, ParameterDirection.Output );

			command.Command.UpdatedRowSource = UpdateRowSource.OutputParameters;

			return command;
		}

		/// <summary>
		/// Generate a batch delete command.
		/// </summary>
		private CommandWrapper GenerateBatchDeleteCommand(ConnectionWrapper connection)
		{
			#region SQL

			String sqlCommand = "";
			sqlCommand += "DELETE FROM [ShiftPremiumPolicyShift] ";
			sqlCommand += "WHERE ID = @id ";

			#endregion

			CommandWrapper command = Sql.CreateCommand( sqlCommand, connection );

			Sql.SetParameterSourceColumn( command, "@id", ShiftPremiumPolicyShiftSchema.ID );
			// Nothing is copied back into the batch row after a delete.
			command.Command.UpdatedRowSource = UpdateRowSource.None;

			return command;
		}

		#endregion
		#region Batch DataTable

		/// <summary>
		/// Generate a data table for batch updating.
		/// </summary>
		private DataTable CreateBatchDataTable()
		{
			DataTable batchDataTable = new DataTable();
			// RowIndex is the first column and ties each row back to its entity in BulkSave.
			Sql.AddColumn( batchDataTable, BaseEntityPersistence.BatchTableSchema.RowIndex );
			Sql.AddColumn( batchDataTable, ShiftPremiumPolicyShiftSchema.ID );
			Sql.AddColumn( batchDataTable, ShiftPremiumPolicyShiftSchema.ShiftPremiumPolicyID );
			Sql.AddColumn( batchDataTable, ShiftPremiumPolicyShiftSchema.ShiftID );
			return batchDataTable;
		}

		/// <summary>
		/// Add a row to the data table for batch updating.
		/// </summary>
		private int AddBatchDataTableRow( DataTable batchDataTable, ShiftPremiumPolicyShift entity )
		{
			// Row indexes run 0, 1, 2 and so on in the order entities are added.
			int rowIndex = batchDataTable.Rows.Count;

			DataRow row = batchDataTable.NewRow();
			Sql.Write( row, BaseEntityPersistence.BatchTableSchema.RowIndex, rowIndex );
			Sql.Write( row, ShiftPremiumPolicyShiftSchema.ID, entity.ID );
		 	Sql.Write( row, ShiftPremiumPolicyShiftSchema.ShiftPremiumPolicyID, entity.ShiftPremiumPolicyID );
			Sql.Write( row, ShiftPremiumPolicyShiftSchema.ShiftID, entity.Shift.ID );
			
			batchDataTable.Rows.Add( row );
			// AcceptChanges makes the row Unchanged. SetAdded and SetModified require an Unchanged
			// row, and Delete on an Unchanged row marks it Deleted instead of removing it.
			row.AcceptChanges();

			// Deletion takes precedence over the state implied by the ID. Otherwise ID 0 means
			// insert and any other ID means update.
			if ( entity.MarkedForDeletion )
			{
				row.Delete();
			}
			else if ( entity.ID == 0 )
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

	#endregion
}
