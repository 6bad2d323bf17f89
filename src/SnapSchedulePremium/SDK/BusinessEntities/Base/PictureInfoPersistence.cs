using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedulePremium.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities;
using TORSATRA.SnapSchedulePremium.SDK.Schema;
using TORSATRA.SqlDriver.SDK;
using PictureInfoSchema = TORSATRA.SnapSchedulePremium.SDK.Schema.PictureInfo;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base
{
	/// <summary>
	/// Persistence logic class for the <see cref="PictureInfo"/> entity object.
	/// </summary>
	internal class PictureInfoPersistence : BaseEntityPersistence
	{
		#region Static Methods

		private Dictionary<int, PictureInfo> dictionary;

		/// <summary>
		/// Each thread gets its own instance, and so its own cached dictionary. Work on one thread
		/// never sees another thread's cache.
		/// </summary>
		[ThreadStatic]
		private static PictureInfoPersistence instance;

		/// <summary>
		/// Gets the instance of this persistence class.
		/// </summary>
		/// <value>The instance of this persistence class.</value>
		public static PictureInfoPersistence Instance
		{
			get
			{
                if (instance == null)
				{
					instance = new PictureInfoPersistence();
				}

				return instance;
			}
		}

        public static void KillInstance()
        {
            // This clears only the calling thread's instance. The next call to Instance on this
            // thread builds a new one with no cache.
            if (instance != null)
            {
                instance = null;
            }
        }

		#endregion

        private bool UseDictionary
        {
            get
            {
                return false;
            }
        }

		private Dictionary<int, PictureInfo> GetDictionary(ConnectionWrapper connection)
		{
			if (!this.UseDictionary)
			{
				ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
			}
			
			// The table is re-read when the base class reports that the LastUpdated data is stale,
			// or on first use when nothing is cached yet.
			if (base.CheckIfDictionaryNeedsRefreshing(PictureInfoSchema.LastUpdated) || this.dictionary == null)
			{
				this.dictionary = this.ReadDictionary(connection);
            }

            return this.dictionary;
		}

		private Dictionary<int, PictureInfo> ReadDictionary(ConnectionWrapper connection)
		{
            return this.ReadDictionary(connection, 0, string.Empty, string.Empty);
		}

		private Dictionary<int, PictureInfo> ReadDictionary(ConnectionWrapper connection, int id)
		{
            return this.ReadDictionary(connection, id, string.Empty, string.Empty);
        }

		private Dictionary<int, PictureInfo> ReadDictionary(ConnectionWrapper connection, string parentIDFieldName, List<int> parentIDList)
		{
			string parentIDListString = string.Empty;

			foreach (int item in parentIDList)
			{
				// The IDs are joined with commas. For example, [3, 7, 12] becomes "3, 7, 12".
				if (parentIDListString.Length > 0)
				{
					parentIDListString += ", ";
				}

				// Only formatted integers go into this list, because it is placed into the SQL
				// text rather than passed as a parameter.
				parentIDListString += Formatter.FormatInteger(item);
			}

			return this.ReadDictionary(connection, 0, parentIDFieldName, parentIDListString); 
		}

		private Dictionary<int, PictureInfo> ReadDictionary(ConnectionWrapper connection, int id, string parentIDFieldName, string parentIDListString)
		{
			string sql = string.Empty;
			sql += "SELECT * FROM [PictureInfo] ";

			// An id of 0 means "not filtering by id". A nonzero id takes priority over the parent
			// filter. With neither, every row is read.
			if (id != 0)
			{
				sql += "WHERE [PictureInfo].ID = @id ";
			}
			else
			{
				if (parentIDFieldName.Length > 0)
				{
					// Closing brackets are doubled so the field name stays inside its bracketed
					// identifier.
					sql += string.Format("WHERE [PictureInfo].[{0}] IN ({1}) ", parentIDFieldName.Replace("]", "]]"), parentIDListString);
				}
			}

			CommandWrapper command = Sql.CreateCommand(sql, connection); 

			if (id != 0)
			{
				command.AddParameter("@id", SqlDbType.Int).Value = id;
			}

			DataSet readerDataSet = Sql.ExecuteDataSet(command);
			Dictionary<int, PictureInfo> tempDictionary = new Dictionary<int, PictureInfo>();
			this.PopulateDictionary(tempDictionary, connection, Sql.GetTable(readerDataSet, 0));

			return tempDictionary;
		}


		internal void PopulateDictionary(Dictionary<int, PictureInfo> dictionary, ConnectionWrapper connection, DataTable table)
		{
			if (table != null)
			{
				foreach (DataRow row in table.Rows)
				{
					PictureInfo entity;
					entity = new PictureInfo();
					entity.ID = Sql.ReadInt(row, PictureInfoSchema.ID);
					entity.Picture = Sql.ReadImage(row, PictureInfoSchema.Picture);
					entity.DateCreated = Sql.ReadDateTime(row, PictureInfoSchema.DateCreated);
					entity.LastUpdated = Sql.ReadDateTime(row, PictureInfoSchema.LastUpdated);
					entity.DBRowVersion = Sql.ReadBinary(row, PictureInfoSchema.DBRowVersion);
					entity.IsDirty = false;

					// If the same ID appears more than once, the first row read is kept.
					if (!dictionary.ContainsKey(entity.ID))
					{
						dictionary.Add(entity.ID, entity);
					}
				}
			}
		}

		/// <summary>
		/// Reads a <see cref="PictureInfo"/> entity.
		/// </summary>
		/// <param name="connection">The connection to use to read from the database.</param>
		/// <param name="id">The unique indentifier.</param>
		/// <returns>A <see cref="PictureInfo"/> entity if found, 
		/// otherwise a <see cref="PictureInfo"/> entity with its properties set to the default values.</returns>
		/// <remarks>Typically there is no need to work directly with the persistence layer.  
		/// However, if you need to do your own SQL query outside the framework and get back a business entity,
		/// you can use this method to do so.</remarks>
		internal PictureInfo Read(ConnectionWrapper connection, int id)
		{
			PictureInfo entity;
			entity = new PictureInfo();
			
			// An id of 0 returns a new default entity without querying the database.
			if (id != 0)
			{
				if (this.UseDictionary)
				{
					Dictionary<int, PictureInfo> dictionary = this.GetDictionary(connection);
											
					if (dictionary.ContainsKey(id))
					{					
                        // The cached instance is cloned so changes made by the caller do not alter
                        // the cache.
                        entity = dictionary[id].Clone();
						entity.IsDirty = false;
					}
				}
				else
				{
					Dictionary<int, PictureInfo> tempDictionary = this.ReadDictionary(connection, id);
						
					if (tempDictionary.ContainsKey(id))
					{					
						entity = tempDictionary[id];
					}
				}
			}

			return entity;
		}

		internal List<PictureInfo> ReadAll(ConnectionWrapper connection)
		{
			List<PictureInfo> list = new List<PictureInfo>();

			if (this.UseDictionary)
			{
				Dictionary<int, PictureInfo> dictionary = this.GetDictionary(connection);
											
				foreach (PictureInfo item in dictionary.Values)
				{					
					PictureInfo entity = item.Clone();
					entity.IsDirty = false;
					list.Add(entity);
				}
			}
			else
			{
				Dictionary<int, PictureInfo> dictionary = this.ReadDictionary(connection);
						
				list.AddRange(dictionary.Values);
			}


			return list;
		}

		/// <summary>
		/// Populates a <see cref="PictureInfo"/> entity with values from a DataRow.
		/// </summary>
		/// <param name="entity">The <see cref="PictureInfo"/> entity to populate.</param>
		/// <param name="connection">The connection to use.</param>
		/// <param name="row">The DataRow to use for populating the entity.</param>
		/// <remarks>Typically there is no need to work directly with the persistence layer.  
		/// However, if you need to do your own SQL query outside the framework and get back a business entity,
		/// you can use this method to do so.</remarks>
		internal void Populate(PictureInfo entity, ConnectionWrapper connection, DataRow row)
		{
			ArgumentValidation.CheckNull(row, "row");

			entity.ID = Sql.ReadInt(row, PictureInfoSchema.ID);
			entity.Picture = Sql.ReadImage(row, PictureInfoSchema.Picture);
			entity.DateCreated = Sql.ReadDateTime(row, PictureInfoSchema.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(row, PictureInfoSchema.LastUpdated);
			entity.DBRowVersion = Sql.ReadBinary(row, PictureInfoSchema.DBRowVersion);
			entity.IsDirty = false;
		}

		/// <summary>
		/// Saves (inserts/updates/deletes) a single <see cref="PictureInfo"/> entity to the database.
		/// </summary>
		/// <param name="connection">The connection to use to save the entity to the database.</param>
		/// <param name="entity">The <see cref="PictureInfo"/> entity to save.</param>
		/// <remarks>Typically there is no need to work directly with the persistence layer.  
		/// However, if you need to do your own SQL query outside the framework and save the results back to the database,
		/// you can use this method to do so.</remarks>
		internal bool Save(ConnectionWrapper connection, PictureInfo entity)
		{
			List<PictureInfo> entities = new List<PictureInfo>();
			entities.Add(entity);
			return this.BulkSave(connection, entities);
		}

		internal bool BulkSave(ConnectionWrapper connection, List<PictureInfo> entities)
		{
			bool successful = true;
	
			if (successful)
			{
				if (this.IsBulkInsertable(entities))
				{
					successful = successful && this.BulkInsert(connection, entities);
				}
				else
				{
					//-------------------------------------------------------------
					// STEP 1:  Setup the in-memory DataTable used for batch update.
					//-------------------------------------------------------------
					Dictionary<int, PictureInfo> updateDictionary = new Dictionary<int, PictureInfo>();
					List<int> deletedIDList = new List<int>();
					DataTable batchDataTable = this.CreateBatchDataTable();

					foreach (PictureInfo entity in entities)
					{
						// Only three cases are queued: new entities to insert, existing entities
						// marked for deletion, and existing dirty entities to update. New entities
						// marked for deletion and clean existing ones are skipped.
						if ((entity.ID == 0 && !entity.MarkedForDeletion) ||
                            (entity.ID != 0 &&  entity.MarkedForDeletion) ||
							(entity.ID != 0 && !entity.MarkedForDeletion && entity.IsDirty))
						{
                            // If the same ID is marked for deletion more than once, only the first
                            // is queued, so the DELETE runs only once.
                            if (!deletedIDList.Contains(entity.ID))
                            {
                                int rowIndex = this.AddBatchDataTableRow(batchDataTable, entity);
                                // The row index matches the row's position in the table. After the
                                // adapter runs, it is used to find the entity that each row came
                                // from.
                                updateDictionary.Add(rowIndex, entity);

                                if (entity.MarkedForDeletion)
                                {
                                    deletedIDList.Add(entity.ID);
                                }
                            }
						}
					}


					//-------------------------------------------------------------
					// STEP 5:  Perform the batch update into the database.
					//-------------------------------------------------------------
					if (updateDictionary.Count > 0)
					{
						AdapterWrapper adapter = Sql.CreateAdapter(batchDataTable); 
                        adapter.SetInsertCommand(this.GenerateBatchInsertCommand(connection));
                        adapter.SetUpdateCommand(this.GenerateBatchUpdateCommand(connection));
                        adapter.SetDeleteCommand(this.GenerateBatchDeleteCommand(connection));
								
						successful &= Sql.ExecuteAdapter(adapter);

						if (successful)
						{
							if (this.RecordActivity)
							{
								this.StartActivityLog();
							}
			
							//-------------------------------------------------------------
							// STEP 6:  Update all the entities with their database-specific values.
							//-------------------------------------------------------------
							foreach (DataRow row in batchDataTable.Rows)
							{
                                if (!row.HasErrors)
                                {
                                    // Inserted rows now hold the identity value returned through
                                    // @id. The log entry records the entity's previous ID, which
                                    // is 0 for an insert, together with the new one.
                                    int rowIndex = Sql.ReadInt(row, BaseEntityPersistence.BatchTableSchema.RowIndex);

                                    if (updateDictionary.ContainsKey(rowIndex))
                                    {
                                        if (this.RecordActivity)
                                        {
                                            this.AddActivityLogEntry(updateDictionary[rowIndex], "PictureInfo", updateDictionary[rowIndex].ID, Sql.ReadInt(row, PictureInfoSchema.ID));
                                        }

                                        // Update the row status on the entity.
                                        updateDictionary[rowIndex].ID = Sql.ReadInt(row, PictureInfoSchema.ID);
                                        updateDictionary[rowIndex].IsDirty = false;
                                    }
                                    else
                                    {
                                        // Every row without errors came from updateDictionary, so
                                        // a missing key means the table and the dictionary are out
                                        // of step.
                                        ArgumentValidation.Fail("The dictionary [updateDictionary] does not contain a key for rowIndex [{0}].", rowIndex);
                                    }
                                }
                                else
                                {
                                    // A deleted row that still has errors was not removed. Its ID
                                    // leaves deletedIDList so that no deletion log record is
                                    // written for it.
                                    if (row.RowState == DataRowState.Deleted)
                                    {
                                        // The current values of a deleted row cannot be read, so
                                        // the ID is taken from the Original version.
                                        int deletedEntityID = Sql.ReadInt(row, PictureInfoSchema.ID, DataRowVersion.Original);

                                        if (deletedIDList.Contains(deletedEntityID))
                                        {
                                            deletedIDList.Remove(deletedEntityID);
                                        }
                                    }
                                }
							}
		
							if (this.RecordActivity)
							{
								foreach (PictureInfo entity in entities)
								{
									if (entity.MarkedForDeletion)
									{
										// A deleted entity keeps its ID, so the same value is
										// logged as both the old and the new ID.
										this.AddActivityLogEntry(entity, "PictureInfo", entity.ID, entity.ID);
									}
								}

								successful &= this.SaveActivityLog(connection);
							}

							successful &= this.CreateDeletedDatabaseUpdatedLogRecords(connection, "PictureInfo", deletedIDList);

							if (this.UseDictionary)
							{
								this.ResetDictionaryLastRefreshed();
							}
						}
					}					
				}			
			}

			return successful;
		}

		private bool BulkInsert(ConnectionWrapper connection, List<PictureInfo> entities)
		{
			bool successful = true;

			// New IDs are derived from this starting maximum. For example, with a maximum of 100
			// and 60 entities, the new maximum must be 160, and entity i gets ID 101 + i.
			int startingMaxID = this.GetMaxID(connection, "PictureInfo");

			if (successful)
			{
				DataTable uploadDataTable = this.CreateBatchDataTable();

				foreach (PictureInfo entity in entities)
				{
					this.AddBatchDataTableRow(uploadDataTable, entity);
				}

				// RowIndex is used only by the batch path, so it is removed before the copy.
				uploadDataTable.Columns.Remove("RowIndex");

				// SqlBulkCopyOptions.Default does not keep identity values. The server assigns
				// IDs, and the zero IDs in the rows are not used.
				using (SqlBulkCopy copy = new SqlBulkCopy(connection.Connection, SqlBulkCopyOptions.Default, TransactionWrapper.GetTransaction()))
				{
					// The timeout is in seconds.
					copy.BulkCopyTimeout = 180;
					copy.DestinationTableName = "PictureInfo";

					copy.ColumnMappings.Add(PictureInfoSchema.ID.Name, PictureInfoSchema.ID.Name);
					copy.ColumnMappings.Add(PictureInfoSchema.Picture.Name, PictureInfoSchema.Picture.Name);
					copy.WriteToServer(uploadDataTable);
					copy.Close();
				}

				int newMaxID = this.GetMaxID(connection, "PictureInfo");
				// The copy counts as successful only if exactly entities.Count new IDs follow the
				// old maximum. Rows added by anyone else, or gaps in the identity, make this
				// false, and in that case no entity gets an ID.
				successful = newMaxID == (startingMaxID + entities.Count);
			}
			
			if (successful)
			{
				if (this.RecordActivity)
				{
					this.StartActivityLog();
				}

				for (int i = 0; i < entities.Count; i++)
				{
					// This assumes the rows received consecutive identity values in list order.
					int newEntityID = startingMaxID + i + 1;

					if (this.RecordActivity)
					{
						this.AddActivityLogEntry(entities[i], "PictureInfo", entities[i].ID, newEntityID);
					}

					// Update the row status on the entity.
					entities[i].ID = newEntityID;
					entities[i].IsDirty = false;
				}

				if (this.RecordActivity)
				{
					successful &= this.SaveActivityLog(connection);
				}
			}

			if (this.UseDictionary)
			{
				this.ResetDictionaryLastRefreshed();
			}

			return successful;
		}

        private bool IsBulkInsertable(List<PictureInfo> entities)
        {
            // Sets of fewer than 50 entities, including every single Save, go through the adapter
            // batch instead. So does any set that contains an existing ID or a deletion.
            if (entities.Count < 50)
            {
                return false;
            }

            foreach (PictureInfo entity in entities)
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
                return false;
            }
        }

		private CommandWrapper GenerateBatchUpdateCommand(ConnectionWrapper connection)
		{
			// LastUpdated is set by the server clock. DateCreated is not changed on update.
			string sql = "UPDATE [PictureInfo] SET    Picture = @picture,    LastUpdated = getdate() WHERE ID = @id";

			CommandWrapper command = Sql.CreateCommand(sql, connection);
			Sql.SetParameterSourceColumn(command, "@picture", PictureInfoSchema.Picture);
			Sql.SetParameterSourceColumn(command, "@id", PictureInfoSchema.ID);
			// Nothing is read back into the row after an update.
			command.Command.UpdatedRowSource = UpdateRowSource.None;
			return command;
		}

		private CommandWrapper GenerateBatchInsertCommand(ConnectionWrapper connection)
		{
			// SCOPE_IDENTITY returns the identity created by this insert. It is passed back
			// through @id into the row's ID column.
			string sql = "INSERT INTO [PictureInfo] (   Picture,    LastUpdated,    DateCreated) VALUES\t(    @picture,    getdate(),    getdate()) SET @id = SCOPE_IDENTITY() ";

			CommandWrapper command = Sql.CreateCommand(sql, connection);
			Sql.SetParameterSourceColumn(command, "@picture", PictureInfoSchema.Picture);
			Sql.SetParameterSourceColumn(command, "@id", PictureInfoSchema.ID, ParameterDirection.Output);
			// The output parameter is copied back into the row, and the post-save loop then reads
			// it as the entity's new ID.
			command.Command.UpdatedRowSource = UpdateRowSource.OutputParameters;
			return command;
		}

		private CommandWrapper GenerateBatchDeleteCommand(ConnectionWrapper connection)
		{
			string sql = "DELETE FROM [PictureInfo] WHERE ID = @id ";

			CommandWrapper command = Sql.CreateCommand(sql, connection);
			Sql.SetParameterSourceColumn(command, "@id", PictureInfoSchema.ID);

			command.Command.UpdatedRowSource = UpdateRowSource.None;
			return command;
		}


		private DataTable CreateBatchDataTable()
		{
			DataTable batchDataTable = new DataTable();
			Sql.AddColumn(batchDataTable, BatchTableSchema.RowIndex);
			Sql.AddColumn(batchDataTable, PictureInfoSchema.ID);
			Sql.AddColumn(batchDataTable, PictureInfoSchema.Picture);

			return batchDataTable;
		}

		private int AddBatchDataTableRow(DataTable batchDataTable, PictureInfo entity)
		{
			// Create a new index that is bigger than any other one in the dictionary.
			int rowIndex = batchDataTable.Rows.Count;

			DataRow detailRow = batchDataTable.NewRow();
			Sql.Write(detailRow, BatchTableSchema.RowIndex, rowIndex);
			Sql.Write(detailRow, PictureInfoSchema.ID, entity.ID);
            Sql.Write(detailRow, PictureInfoSchema.Picture, entity.Picture);
			batchDataTable.Rows.Add(detailRow);

			// Tell the DataTable that the row has been saved to the DB so if it is re-used it won't have to check each row for a change because none have been made.
			detailRow.AcceptChanges();

			// This step must always occur AFTER the call to AcceptChanges because AcceptChanges resets the row state to unchanged.
			if (entity.MarkedForDeletion)
			{
				// Tell the DataTable that this row requires a DELETE.
				detailRow.Delete();
			}
			else if (entity.ID == 0)
			{
				// Tell the DataTable that this row requires a new INSERT.
				detailRow.SetAdded();
			}
			else
			{
				// Tell the DataTable that this row requires an UPDATE.
				detailRow.SetModified();
			}

			return rowIndex;
		}
	}
}
