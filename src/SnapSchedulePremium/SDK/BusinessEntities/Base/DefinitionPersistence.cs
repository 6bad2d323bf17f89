/*
 * Reads and writes rows of the Definition table, one instance per thread. Reads go through a
 * cached dictionary of every row keyed by ID. The cache reloads on first use or when the
 * base-class check against the LastUpdated column says so, and callers get clones rather than the
 * cached objects. Saves go through BulkSave. Lists of 50 or more new, non-deleted entities are
 * pushed with SqlBulkCopy and get their IDs from MAX(ID). Any other list becomes a DataTable whose
 * row states choose the insert, update or delete command that a data adapter runs. After a write,
 * activity and deleted-record logs are saved and the base-class refresh marker is reset.
 */
using System;
using System.Collections.Generic;
using TORSATRA.SqlDriver.SDK;
using System.Data;
using System.Data.SqlClient;
using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedulePremium.SDK.Schema;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base {
	/// <summary>
	/// Builds Definition entities from query results and turns entity lists back into inserts,
	/// updates and deletes, using the base class for the refresh check, MAX(ID) lookups and
	/// activity logging.
	/// </summary>
	internal class DefinitionPersistence : BaseEntityPersistence {

		#region Singleton

		/// <summary>
		/// Cache of all Definition rows keyed by ID. It is null until the first GetDictionary call,
		/// and a refresh replaces the whole object. Read and ReadAll clone entries before handing
		/// them out, so callers cannot change the cached objects through what they receive.
		/// </summary>
		private Dictionary<int, Definition> dictionary = null;
		/// <summary>
		/// Each thread sees its own instance and therefore its own cache, so the lazy creation
		/// below needs no lock.
		/// </summary>
		[ThreadStatic]
		private static DefinitionPersistence instance;

		/// <summary>
		/// The first access on a thread builds a fresh instance with an empty cache.
		/// </summary>
		public static DefinitionPersistence Instance {
			get {
				if ( instance == null ) {
					instance = new DefinitionPersistence();
				}

				return instance;
			}
		}

		/// <summary>
		/// Clears only the calling thread's instance. The next Instance access on that thread
		/// starts again with no cache, forcing a full reload on the next read.
		/// </summary>
		public static void KillInstance() {
			if ( instance != null ) {
				instance = null;
			}
		}

		#endregion Singleton

		#region Dictionary

		/// <summary>
		/// Constant true, so reads take the cached branch and every save resets the refresh marker.
		/// </summary>
		private bool UseDictionary {
			get { return true; }
		}

		/// <summary>
		/// Returns the shared cache object itself, not a copy. Callers in this class clone entries
		/// before exposing them.
		/// </summary>
		private Dictionary<int, Definition> GetDictionary( ConnectionWrapper connection ) {
			if ( this.UseDictionary == false ) {
				ArgumentValidation.Fail( "Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
			}

			// Either a stale marker or a missing cache triggers a full reload through the
			// no-filter overload, which selects every row of the table.
			if ( CheckIfDictionaryNeedsRefreshing( TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.LastUpdated ) || dictionary == null ) {
				dictionary = ReadDictionary( connection );
			}

			return dictionary;
		}

		private Dictionary<int, Definition> ReadDictionary( ConnectionWrapper connection ) {
			return ReadDictionary( connection, 0, String.Empty, String.Empty );
		}

		private Dictionary<int, Definition> ReadDictionary( ConnectionWrapper connection, int id ) {
			return ReadDictionary( connection, id, String.Empty, String.Empty );
		}

		/// <summary>
		/// Joins the parent IDs into a comma-separated list, e.g. [3, 7, 9] becomes "3, 7, 9". It
		/// passes id 0 so the IN filter is the one applied.
		/// </summary>
		private Dictionary<int, Definition> ReadDictionary( ConnectionWrapper connection, string parentIDFieldName, List<int> parentIDList ) {
			string parentIDListString = String.Empty;

			foreach (int parentID in parentIDList) {
				if ( parentIDListString.Length > 0 ) {
					parentIDListString += ", ";
				}

				parentIDListString += Formatter.FormatInteger( parentID );
			}

			return ReadDictionary( connection, 0, parentIDFieldName, parentIDListString );
		}

		/// <summary>
		/// Builds the SELECT from the arguments. A non-zero id wins over the parent filter, and id
		/// 0 with an empty field name selects the whole table. Only the id is bound as a parameter;
		/// the field name and ID list are written into the query text.
		/// </summary>
		private Dictionary<int, Definition> ReadDictionary( ConnectionWrapper connection, int id, string parentIDFieldName, string parentIDListString ) {
			string queryString = String.Empty;

			queryString += "SELECT * ";
			queryString += "FROM [Definition] ";
			if ( id != 0 ) {
				queryString += "WHERE [Definition].ID = @id ";
			} else if ( parentIDFieldName.Length > 0 ) {
				queryString += String.Format( "WHERE [Definition].{0} IN ({1}) ", parentIDFieldName, parentIDListString );
			}

			CommandWrapper command = Sql.CreateCommand( queryString, connection );

			if ( id != 0 ) {
				command.AddParameter( "@id", SqlDbType.Int ).Value = id;
			}

			DataSet dataSet = Sql.ExecuteDataSet( command );
			Dictionary<int, Definition> dictionary = new Dictionary<int, Definition>();
			// Only the first table of the result set is read into the new dictionary.
			this.PopulateDictionary( dictionary, connection, Sql.GetTable( dataSet, 0 ) );

			return dictionary;
		}

		/// <summary>
		/// Maps each row to a new Definition and clears IsDirty, so freshly loaded entries count as
		/// unchanged. A null table leaves the dictionary as it was.
		/// </summary>
		internal void PopulateDictionary( Dictionary<int, Definition> dictionary, ConnectionWrapper connection, DataTable table ) {
			if ( table != null ) {
				foreach ( DataRow row in table.Rows ) {
					Definition definition = new Definition();
					definition.ID = Sql.ReadInt( row, TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.ID );
					definition.DefinitionCategoryID = Sql.ReadInt( row, TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.DefinitionCategoryID );
					definition.IsActive = Sql.ReadBoolean( row, TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.IsActive );
					definition.DisplayOrder = Sql.ReadInt( row, TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.DisplayOrder );
					definition.Description = Sql.ReadString( row, TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.Description );
					definition.ShortDescription = Sql.ReadString( row, TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.ShortDescription );
					definition.Value1 = Sql.ReadString( row, TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.Value1 );
					definition.Value2 = Sql.ReadString( row, TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.Value2 );
					definition.Value3 = Sql.ReadString( row, TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.Value3 );
					definition.Value4 = Sql.ReadString( row, TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.Value4 );
					definition.ColorValue = Sql.ReadInt( row, TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.ColorValue );
					definition.DateCreated = Sql.ReadDateTime( row, TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.DateCreated );
					definition.LastUpdated = Sql.ReadDateTime( row, TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.LastUpdated );
					definition.DBRowVersion = Sql.ReadBinary( row, TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.DBRowVersion );
					definition.IsDirty = false;

					// If two rows share an ID, the first one read is kept and later ones are
					// ignored.
					if ( dictionary.ContainsKey( definition.ID ) == false ) {
						dictionary.Add( definition.ID, definition );
					}
				}
			}
		}

		#endregion Dictionary
	
		#region Read

		/// <summary>
		/// An id of 0 returns a new blank Definition without touching the database or the cache. An
		/// id that is not in the cache also returns a blank Definition.
		/// </summary>
		internal Definition Read( ConnectionWrapper connection, int id ) {
			Definition definition = new Definition();
			if ( id != 0 ) {
				if ( this.UseDictionary ) {
					Dictionary<int, Definition> dictionary = GetDictionary( connection );
					if ( dictionary.ContainsKey( id ) ) {
						// Cloned so the caller can edit the result without changing the cached
						// copy other reads on this thread will see.
						definition = dictionary[id].Clone();
						definition.IsDirty = false;
					}
				} else {
					Dictionary<int, Definition> dictionary = ReadDictionary( connection, id );
					if ( dictionary.ContainsKey( id ) ) {
						definition = dictionary[id];
					}
				}
			}

			return definition;
		}

		#endregion Read

		#region ReadAll

		/// <summary>
		/// Returns clones of every cached entry in the dictionary's enumeration order; it does not
		/// sort by DisplayOrder.
		/// </summary>
		internal List<Definition> ReadAll( ConnectionWrapper connection ) {
			List<Definition> definitionList = new List<Definition>();

			if ( this.UseDictionary ) {
				Dictionary<int, Definition> dictionary = GetDictionary( connection );
				foreach ( Definition dictionaryDefinition in dictionary.Values ) {
					Definition definition = dictionaryDefinition.Clone();
					definition.IsDirty = false;
					definitionList.Add( definition );
				}
			} else {
				Dictionary<int,Definition> dictionary = ReadDictionary( connection );
				definitionList.AddRange( dictionary.Values );
			}

			return definitionList;
		}

		/// <summary>
		/// An empty parent list returns an empty list without loading the cache. Otherwise each
		/// cached entry is kept if its DefinitionCategoryID is one of the parents' IDs.
		/// </summary>
		internal List<Definition> ReadAll( ConnectionWrapper connection, List<DefinitionCategory> parents ) {
			List<Definition> definitionList = new List<Definition>();

			if ( parents.Count > 0 ) {
				List<int> definitionCategoryIDList = new List<int>();
				foreach ( DefinitionCategory parent in parents ) {
					definitionCategoryIDList.Add( parent.ID );
				}

				if ( this.UseDictionary ) {
					Dictionary<int, Definition> dictionary = GetDictionary( connection );
					foreach ( Definition dictionaryDefinition in dictionary.Values ) {
						if ( definitionCategoryIDList.Contains( dictionaryDefinition.DefinitionCategoryID ) ) {
							Definition definition = dictionaryDefinition.Clone();
							definition.IsDirty = false;
							definitionList.Add( definition );
						}
					}
				} else {
					Dictionary<int, Definition> dictionary = ReadDictionary( connection, "DefinitionCategoryID", definitionCategoryIDList );
					definitionList.AddRange( dictionary.Values );
				}
			}

			return definitionList;
		}

		#endregion ReadAll

		#region Populate

		/// <summary>
		/// Fills an existing entity from one row and clears IsDirty. The row is checked for null
		/// first; the entity is not.
		/// </summary>
		internal void Populate( Definition entity, ConnectionWrapper connection, DataRow row ) {
			ArgumentValidation.CheckNull( row, "row" );

			entity.ID = Sql.ReadInt( row, TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.ID );
			entity.DefinitionCategoryID = Sql.ReadInt( row, TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.DefinitionCategoryID );
			entity.IsActive = Sql.ReadBoolean( row, TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.IsActive );
			entity.DisplayOrder = Sql.ReadInt( row, TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.DisplayOrder );
			entity.Description = Sql.ReadString( row, TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.Description );
			entity.ShortDescription = Sql.ReadString( row, TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.ShortDescription );
			entity.Value1 = Sql.ReadString( row, TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.Value1 );
			entity.Value2 = Sql.ReadString( row, TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.Value2 );
			entity.Value3 = Sql.ReadString( row, TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.Value3 );
			entity.Value4 = Sql.ReadString( row, TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.Value4 );
			entity.ColorValue = Sql.ReadInt( row, TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.ColorValue );
			entity.DateCreated = Sql.ReadDateTime( row, TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.DateCreated );
			entity.LastUpdated = Sql.ReadDateTime( row, TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.LastUpdated );
			entity.DBRowVersion = Sql.ReadBinary( row, TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.DBRowVersion );

			entity.IsDirty = false;
		}

		#endregion Populate
	
		#region Save

		/// <summary>
		/// Wraps one entity in a list, so a single save always falls below the bulk threshold and
		/// takes the batch path in BulkSave.
		/// </summary>
		internal bool Save( ConnectionWrapper connection, Definition entity ) {
			List<Definition> entities = new List<Definition>();
			entities.Add( entity );
			return this.BulkSave( connection, entities );
		}

		/// <summary>
		/// Chooses between the bulk-copy path and the adapter batch path. In the batch path it
		/// copies generated IDs back to the entities, logs activity, records deleted IDs and resets
		/// the refresh marker. Only entities that need a database change become batch rows.
		/// </summary>
		internal bool BulkSave( ConnectionWrapper connection, List<Definition> entities ) {
			bool success = true;

			if ( success ) {
				if ( IsBulkInsertable( entities ) ) {
					success &= BulkInsert( connection, entities );
				} else {
					Dictionary<int, Definition> definitionDictionary = new Dictionary<int, Definition>();
					List<int> deletedIDList = new List<int>();

					DataTable batchTable = CreateBatchDataTable();

					int rowIndex;
					foreach ( Definition definition in entities ) {
						// For example, an entity with ID 0 that is marked for deletion was never
						// stored and is skipped. So is an existing entity that is neither dirty
						// nor marked for deletion.
						if ( (definition.ID == 0 && !definition.MarkedForDeletion) || // New record.
							 (definition.ID != 0 && definition.MarkedForDeletion) || // Deleted record (requires a delete command).
							 (definition.ID != 0 && !definition.MarkedForDeletion && definition.IsDirty) // Update existing record (requires an update command).
							) {
							// Once an ID has been queued for deletion, any later entity with the
							// same ID is skipped, whether or not it is a delete. ID 0 is never in
							// this list because only stored records are deleted.
							if ( !deletedIDList.Contains( definition.ID ) ) { // Don't include extra deletes due to batch size.
								rowIndex = AddBatchDataTableRow( batchTable, definition );
								// The row index is the row's position at insertion, so it is
								// unique within the table and the Add cannot hit a duplicate key.
								definitionDictionary.Add( rowIndex, definition );
	
								if ( definition.MarkedForDeletion ) {
									deletedIDList.Add( definition.ID );
								}
							}
						}
					}

					int recordID;
					if ( definitionDictionary.Count > 0 ) {
						// The adapter picks the command for each row from the row state set in
						// AddBatchDataTableRow: Added runs the insert, Modified runs the update
						// and Deleted runs the delete.
						AdapterWrapper adapter = Sql.CreateAdapter( batchTable );
						adapter.SetInsertCommand( this.GenerateBatchInsertCommand( connection ) );
						adapter.SetUpdateCommand( this.GenerateBatchUpdateCommand( connection ) );
						adapter.SetDeleteCommand( this.GenerateBatchDeleteCommand( connection ) );
						success &= Sql.ExecuteAdapter( adapter );
						if ( success ) {
							if ( RecordActivity ) {
								StartActivityLog();
							}

							// For each row without errors, the ID now in the row is copied back to
							// its entity. For inserts, that ID is the identity returned through
							// the insert command's output parameter.
							foreach ( DataRow row in batchTable.Rows ) {
								if ( row.HasErrors == false ) {
									rowIndex = Sql.ReadInt( row, BaseEntityPersistence.BatchTableSchema.RowIndex );

									if ( definitionDictionary.ContainsKey( rowIndex ) ) {
										if ( RecordActivity ) {
											// Logs the entity's ID before the save (0 for an
											// insert) together with the ID now in the row.
											AddActivityLogEntry( definitionDictionary[rowIndex], "Definition", definitionDictionary[rowIndex].ID, Sql.ReadInt( row, TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.ID ) );
										}
										definitionDictionary[rowIndex].ID = Sql.ReadInt( row, TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.ID );
										definitionDictionary[rowIndex].IsDirty = false;
									} else {
										// Every row in the batch table was added with a key in
										// definitionDictionary, so a missing key means the table
										// and the map have diverged.
										ArgumentValidation.Fail( "The dictionary [updateDictionary] does not contain a key for rowIndex [{0}].", rowIndex );
									}
								} else {
									// A failed delete has its ID taken out of deletedIDList, so
									// the deleted-record log below covers only deletions that went
									// through. The Original version is read because current values
									// of a deleted DataRow cannot be accessed.
									if ( row.RowState == System.Data.DataRowState.Deleted ) {
										recordID = Sql.ReadInt( row, TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.ID, System.Data.DataRowVersion.Original );

										if ( deletedIDList.Contains( recordID ) ) {
											deletedIDList.Remove( recordID );
										}
									}
								}
							}

							// Deleted entities are logged with their own ID as both the old and
							// the new value.
							if ( RecordActivity ) {
								foreach ( Definition definition in entities ) {
									if ( definition.MarkedForDeletion ) {
										AddActivityLogEntry( definition, "Definition", definition.ID, definition.ID );
									}
								}

								success &= SaveActivityLog( connection );
							}

							success &= CreateDeletedDatabaseUpdatedLogRecords( connection, "Definition", deletedIDList);

							// Resets the base-class refresh marker after a successful write, so
							// the cache is reloaded on the next read.
							if ( UseDictionary ) {
								ResetDictionaryLastRefreshed();
							}
						}
					}
				}
			}

			return success;
		}

		/// <summary>
		/// Relies on the new rows receiving exactly the IDs maxID+1 through maxID+count, in list
		/// order. The row count is checked afterwards by comparing the new MAX(ID) with the old
		/// value plus the number of entities.
		/// </summary>
		private bool BulkInsert( ConnectionWrapper connection, List<Definition> entities ) {
			bool success = true;

			// Grab the MAX(ID) from the table.
			int maxID = GetMaxID( connection, "Definition" );

			if ( success ) {
				// Build a temporary table that mimics the table that will be inserted into.
				DataTable bulkImportTable = CreateBatchDataTable();

				// Add all rows to the BulkImport datatable.
				foreach ( Definition definition in entities ) {
					// Every entity here has ID 0 and is not deleted, as required by
					// IsBulkInsertable, so each row is marked Added and its ID column holds 0.
					AddBatchDataTableRow( bulkImportTable, definition );
				}

				// Drop the RowIndex column.
				bulkImportTable.Columns.Remove( "RowIndex" );

				// Do the bulk import of everything that is getting inserted into the table.
				// NOTE: The mappings leave out the LastUpdated and DateCreated columns of the table.
				using ( SqlBulkCopy sqlBulkCopy = new SqlBulkCopy( connection.Connection, SqlBulkCopyOptions.Default, TransactionWrapper.GetTransaction() ) ) {
					// The copy joins the transaction returned by
					// TransactionWrapper.GetTransaction, so it commits or rolls back with the rest
					// of that unit of work.
					sqlBulkCopy.BulkCopyTimeout = 180;	// This timeout is in seconds.
					sqlBulkCopy.DestinationTableName = "Definition";
					// Source and destination share the schema column names, so the batch table's
					// columns must keep the database column names for these mappings to resolve.
					sqlBulkCopy.ColumnMappings.Add( TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.ID.Name, TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.ID.Name );
					sqlBulkCopy.ColumnMappings.Add( TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.DefinitionCategoryID.Name, TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.DefinitionCategoryID.Name );
					sqlBulkCopy.ColumnMappings.Add( TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.IsActive.Name, TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.IsActive.Name );
					sqlBulkCopy.ColumnMappings.Add( TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.DisplayOrder.Name, TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.DisplayOrder.Name );
					sqlBulkCopy.ColumnMappings.Add( TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.Description.Name, TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.Description.Name );
					sqlBulkCopy.ColumnMappings.Add( TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.ShortDescription.Name, TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.ShortDescription.Name );
					sqlBulkCopy.ColumnMappings.Add( TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.Value1.Name, TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.Value1.Name );
					sqlBulkCopy.ColumnMappings.Add( TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.Value2.Name, TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.Value2.Name );
					sqlBulkCopy.ColumnMappings.Add( TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.Value3.Name, TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.Value3.Name );
					sqlBulkCopy.ColumnMappings.Add( TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.Value4.Name, TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.Value4.Name );
					sqlBulkCopy.ColumnMappings.Add( TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.ColorValue.Name, TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.ColorValue.Name );

					sqlBulkCopy.WriteToServer( bulkImportTable );
					sqlBulkCopy.Close();
				}

				// Grab the new MAX(ID) from the table.
				int newMaxID = GetMaxID( connection, "Definition" );

				// Validate that the MAX(ID) incremented by the correct amount which would indicate how many records were inserted.
				success = (newMaxID == maxID + entities.Count);
			}

			if ( success ) {
				if ( RecordActivity ) {
					StartActivityLog();
				}

				// Update the ID field in the entity (so it "properly" reflects what is in the database).
				int entityIDIncrement;
				int definitionID;
				// Assigns IDs in list order. For example, with maxID 120 and 60 entities, the
				// first entity gets 121 and the last gets 180, matching the expected new MAX(ID)
				// of 180.
				for ( entityIDIncrement = 0; entityIDIncrement < entities.Count; entityIDIncrement++ ) {
					definitionID = maxID + entityIDIncrement + 1;

					if ( RecordActivity ) {
						AddActivityLogEntry( entities[entityIDIncrement], "Definition", entities[entityIDIncrement].ID, definitionID );
					}

					entities[entityIDIncrement].ID = definitionID;
					entities[entityIDIncrement].IsDirty = false;
				}

				if ( RecordActivity ) {
					success &= SaveActivityLog( connection );
				}
			}

			// Unlike the batch path, this reset happens whether or not the insert succeeded.
			if ( UseDictionary ) {
				ResetDictionaryLastRefreshed();
			}

			return success;
		}

		/// <summary>
		/// Returns true only for lists of at least 50 entities where every entity has ID 0 and none
		/// is marked for deletion. One stored or deleted entity sends the whole list down the batch
		/// path, and so does an empty list.
		/// </summary>
		private bool IsBulkInsertable( List<Definition> entities) {
			if ( entities.Count < 50 ) {
				return false;
			}

			foreach ( Definition definition in entities ) {
				if ( definition.ID != 0 ) {
					return false;
				}

				if ( definition.MarkedForDeletion ) {
					return false;
				}
			}

			return true;
		}

		#endregion Save

		#region Batch DataTable

		/// <summary>
		/// Constant true, so both save paths write activity log entries.
		/// </summary>
		private bool RecordActivity {
			get { return true; }
		}

		/// <summary>
		/// LastUpdated is set on the server by getdate(). UpdatedRowSource None means nothing from
		/// the update is copied back into the batch row.
		/// </summary>
		private CommandWrapper GenerateBatchUpdateCommand( ConnectionWrapper connection ) {
			string query = @"UPDATE [Definition] SET
   DefinitionCategoryID = @definitionCategoryID,
   IsActive = @isActive,
   DisplayOrder = @displayOrder,
   Description = @description,
   ShortDescription = @shortDescription,
   Value1 = @value1,
   Value2 = @value2,
   Value3 = @value3,
   Value4 = @value4,
   ColorValue = @colorValue,
   LastUpdated = getdate()
WHERE ID = @id";

			CommandWrapper command = Sql.CreateCommand( query, connection );
			Sql.SetParameterSourceColumn( command, "@definitionCategoryID", TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.DefinitionCategoryID );
			Sql.SetParameterSourceColumn( command, "@isActive", TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.IsActive );
			Sql.SetParameterSourceColumn( command, "@displayOrder", TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.DisplayOrder );
			Sql.SetParameterSourceColumn( command, "@description", TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.Description );
			Sql.SetParameterSourceColumn( command, "@shortDescription", TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.ShortDescription );
			Sql.SetParameterSourceColumn( command, "@value1", TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.Value1 );
			Sql.SetParameterSourceColumn( command, "@value2", TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.Value2 );
			Sql.SetParameterSourceColumn( command, "@value3", TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.Value3 );
			Sql.SetParameterSourceColumn( command, "@value4", TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.Value4);
			Sql.SetParameterSourceColumn( command, "@colorValue", TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.ColorValue);
			Sql.SetParameterSourceColumn( command, "@id", TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.ID );
			command.Command.UpdatedRowSource = System.Data.UpdateRowSource.None;

			return command;
		}

		private CommandWrapper GenerateBatchInsertCommand( ConnectionWrapper connection ) {
			string query = @"INSERT INTO [Definition] (
   DefinitionCategoryID,
   IsActive,
   DisplayOrder,
   Description,
   ShortDescription,
   Value1,
   Value2,
   Value3,
   Value4,
   ColorValue,
   LastUpdated,
   DateCreated
) VALUES
(
   @definitionCategoryID,
   @isActive,
   @displayOrder,
   @description,
   @shortDescription,
   @value1,
   @value2,
   @value3,
   @value4,
   @colorValue,
   getdate(),
   getdate()
) SET @id = SCOPE_IDENTITY() ";

			CommandWrapper command = Sql.CreateCommand( query, connection );
			Sql.SetParameterSourceColumn( command, "@definitionCategoryID", TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.DefinitionCategoryID );
			Sql.SetParameterSourceColumn( command, "@isActive", TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.IsActive );
			Sql.SetParameterSourceColumn( command, "@displayOrder", TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.DisplayOrder );
			Sql.SetParameterSourceColumn( command, "@description", TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.Description );
			Sql.SetParameterSourceColumn( command, "@shortDescription", TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.ShortDescription );
			Sql.SetParameterSourceColumn( command, "@value1", TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.Value1 );
			Sql.SetParameterSourceColumn( command, "@value2", TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.Value2 );
			Sql.SetParameterSourceColumn( command, "@value3", TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.Value3 );
			Sql.SetParameterSourceColumn( command, "@value4", TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.Value4);
			Sql.SetParameterSourceColumn( command, "@colorValue", TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.ColorValue);
			Sql.SetParameterSourceColumn( command, "@id", TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.ID, System.Data.ParameterDirection.Output );
			command.Command.UpdatedRowSource = System.Data.UpdateRowSource.OutputParameters;

			return command;
		}

		/// <summary>
		/// Deletes by the row's ID only, with no check on DBRowVersion or LastUpdated.
		/// </summary>
		private CommandWrapper GenerateBatchDeleteCommand( ConnectionWrapper connection ) {
			string query = "DELETE FROM [Definition] WHERE ID = @id ";

			CommandWrapper command = Sql.CreateCommand( query, connection );
			Sql.SetParameterSourceColumn( command, "@id", TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.ID );
			command.Command.UpdatedRowSource = System.Data.UpdateRowSource.None;

			return command;
		}

		/// <summary>
		/// RowIndex comes first so the adapter path can map result rows back to entities.
		/// BulkInsert drops that column before copying, because it is not in the destination table.
		/// </summary>
		private DataTable CreateBatchDataTable() {
			DataTable batchDataTable = new DataTable();
			Sql.AddColumn( batchDataTable, BatchTableSchema.RowIndex );
			Sql.AddColumn( batchDataTable, TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.ID );
			Sql.AddColumn( batchDataTable, TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.DefinitionCategoryID );
			Sql.AddColumn( batchDataTable, TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.IsActive );
			Sql.AddColumn( batchDataTable, TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.DisplayOrder );
			Sql.AddColumn( batchDataTable, TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.Description );
			Sql.AddColumn( batchDataTable, TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.ShortDescription );
			Sql.AddColumn( batchDataTable, TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.Value1 );
			Sql.AddColumn( batchDataTable, TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.Value2 );
			Sql.AddColumn( batchDataTable, TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.Value3 );
			Sql.AddColumn( batchDataTable, TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.Value4);
			Sql.AddColumn( batchDataTable, TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.ColorValue);

			return batchDataTable;
		}

		/// <summary>
		/// The returned index is the row count before the add, so in a new table the first row gets
		/// 0, the second gets 1 and so on. BulkSave uses this index to find the entity again after
		/// the adapter runs.
		/// </summary>
		private int AddBatchDataTableRow( DataTable batchDataTable, Definition entity ) {
			int rowIndex = batchDataTable.Rows.Count;
			DataRow row = batchDataTable.NewRow();
			Sql.Write( row, BatchTableSchema.RowIndex, rowIndex );
			Sql.Write( row, TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.ID, entity.ID );
			Sql.Write( row, TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.DefinitionCategoryID, entity.DefinitionCategoryID );
			Sql.Write( row, TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.IsActive, entity.IsActive );
			Sql.Write( row, TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.DisplayOrder, entity.DisplayOrder );
			Sql.Write( row, TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.Description, entity.Description );
			Sql.Write( row, TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.ShortDescription, entity.ShortDescription );
			Sql.Write( row, TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.Value1, entity.Value1 );
			Sql.Write( row, TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.Value2, entity.Value2 );
			Sql.Write( row, TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.Value3, entity.Value3 );
			Sql.Write( row, TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.Value4, entity.Value4 );
			Sql.Write( row, TORSATRA.SnapSchedulePremium.SDK.Schema.Definition.ColorValue, entity.ColorValue );
			batchDataTable.Rows.Add( row );
			// The row is made Unchanged first so the state change below takes effect. Calling
			// Delete on an Added row would remove the row instead of marking it Deleted, and
			// SetAdded or SetModified require an Unchanged row.
			row.AcceptChanges();

			// Deletion is checked before the ID, so a marked entity becomes a Deleted row even if
			// other fields changed. A new entity with ID 0 becomes Added, and anything else
			// becomes Modified.
			if ( entity.MarkedForDeletion ) {
				row.Delete();
			} else if ( entity.ID == 0 ) {
				row.SetAdded();
			} else {
				row.SetModified();
			}

			return rowIndex;
		}
		#endregion Batch DataTable
	}
}
