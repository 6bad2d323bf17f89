using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.FilterInfo
{
    internal class FilterPersistence : BaseEntityPersistence
    {
        #region  TO BE USED. Do not remove. Constructors

        // ******************************************************************
        public FilterPersistence()
            : base()
        {
        }

        #endregion // Constructors

        #region  TO BE USED. Do not remove. Singleton Management

        // ******************************************************************
        [ThreadStatic]
        static FilterPersistence instance;

        // ******************************************************************
        public static FilterPersistence Instance
        {
            get
            {
                if (FilterPersistence.instance == null)
                {
                    FilterPersistence.instance = new FilterPersistence();
                }

                return FilterPersistence.instance;
            }
        }

        // ******************************************************************
        public static void KillInstance()
        {
            if (FilterPersistence.instance != null)
            {
                FilterPersistence.instance = null;
            }
        }

        #endregion // Singleton Management

        #region  TO BE USED. Do not remove. Dictionary

        // ******************************************************************
        private Dictionary<int, Filter> dictionary = null;

        // ******************************************************************
        private bool UseDictionary
		{
			get
			{
				return true;
			}
		}

        // ******************************************************************
        private Dictionary<int, Filter> GetDictionary(ConnectionWrapper connection)
        {

            if (this.UseDictionary == false)
            {
                ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
            }

            // Read Filter.LastUpdated to see if the dictionary needs refreshing.
            if (this.CheckIfDictionaryNeedsRefreshing(Schema.Filter.LastUpdated) ||
                this.dictionary == null)
            {
                this.dictionary = this.ReadDictionary(connection);
            }

			return this.dictionary;
        }

        // ******************************************************************
        private Dictionary<int, Filter> ReadDictionary(ConnectionWrapper connection)
        {
            return this.ReadDictionary(connection, 0, string.Empty, string.Empty);
        }

        // ******************************************************************
        private Dictionary<int, Filter> ReadDictionary(ConnectionWrapper connection, int id)
        {
            return this.ReadDictionary(connection, id, string.Empty, string.Empty);
        }

        // ******************************************************************
        private Dictionary<int, Filter> ReadDictionary(ConnectionWrapper connection, string parentIDFieldName, List<int> parentIDList)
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

        // ******************************************************************
        private Dictionary<int, Filter> ReadDictionary(ConnectionWrapper connection, int id, string parentIDFieldName, string parentIDListString)
        {
            string commandText = string.Empty;
            commandText += "SELECT * FROM [Filter] ";
            if (id != 0)
            {
                commandText += "WHERE [Filter].ID = @id ";
            }
            else if (parentIDFieldName.Length > 0)
            {
                commandText += string.Format("WHERE [Filter].{0} IN ({1}) ", parentIDFieldName, parentIDListString);
            }

            CommandWrapper command = Sql.CreateCommand(commandText, connection);
            if (id != 0)
            {
                command.AddParameter("@id", SqlDbType.Int).Value = id;
            }

            // Read the data from the database into a table.
            DataSet dataSet = Sql.ExecuteDataSet(command);
            Dictionary<int, Filter> dictionary = new Dictionary<int, Filter>();

            this.PopulateDictionary(dictionary, connection, Sql.GetTable(dataSet, 0));

            return dictionary;
        }

        // ******************************************************************
        internal void PopulateDictionary(Dictionary<int, Filter> dictionary, ConnectionWrapper connection, DataTable table)
        {
            if (table != null)
            {
                Filter filter;

                foreach (DataRow row in table.Rows)
                {
                    filter = new Filter();

                    filter.ID = Sql.ReadInt(row, Schema.Filter.ID);
                    filter.Code = Sql.ReadString(row, Schema.Filter.Code);
                    filter.Description = Sql.ReadString(row, Schema.Filter.Description);
                    filter.FilterType = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.Filter.FilterType_DefID));
                    filter.DateCreated = Sql.ReadDateTime(row, Schema.Filter.DateCreated);
                    filter.LastUpdated = Sql.ReadDateTime(row, Schema.Filter.LastUpdated);
                    filter.DBRowVersion = Sql.ReadBinary(row, Schema.Filter.DBRowVersion);

                    filter.IsDirty = false;

                    if (!dictionary.ContainsKey(filter.ID))
                    {
                        dictionary.Add(filter.ID, filter);
                    }
                }
            }
        }

        #endregion  // Dictionary

        #region  TO BE USED. Do not remove. Public Methods

		// ******************************************************************
        internal Filter Read(ConnectionWrapper connection, int id)
		{
            Filter filter = new Filter();

			if (id != 0)
			{
				if (this.UseDictionary)
				{
					Dictionary<int, Filter> dictionary = this.GetDictionary(connection);

					if (dictionary.ContainsKey(id))
					{
						filter = dictionary[id].Clone();
                        filter.FilterType = DefinitionPersistence.Instance.Read(connection, filter.FilterType.ID);
                        filter.IsDirty = false;
					}
				}
				else
				{
					Dictionary<int, Filter> dictionary = this.ReadDictionary(connection, id);

					if (dictionary.ContainsKey(id))
					{
						filter = dictionary[id];
					}
				}
			}

			return filter;
		}

		// ******************************************************************
        internal List<Filter> ReadAll(ConnectionWrapper connection)
		{
			List<Filter> filterList = new List<Filter>();

			if (this.UseDictionary)
			{
				Dictionary<int, Filter> dictionary = this.GetDictionary(connection);

				foreach (Filter filterFromDictionary in dictionary.Values)
				{
					Filter filter = filterFromDictionary.Clone();
                    filter.FilterType = DefinitionPersistence.Instance.Read(connection, filter.FilterType.ID);
					filter.IsDirty = false;
					filterList.Add(filter);
				}
			}
			else
			{
				Dictionary<int, Filter> dictionary = this.ReadDictionary(connection);
				filterList.AddRange(dictionary.Values);
			}

			return filterList;
		}

		// ******************************************************************
        internal void Populate(Filter entity, ConnectionWrapper connection, DataRow row)
		{
			ArgumentValidation.CheckNull(row, "row");

			entity.ID = Sql.ReadInt(row, Schema.Filter.ID);
			entity.Code = Sql.ReadString(row, Schema.Filter.Code);
			entity.Description = Sql.ReadString(row, Schema.Filter.Description);
            entity.FilterType = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.Filter.FilterType_DefID));
			entity.DateCreated = Sql.ReadDateTime(row, Schema.Filter.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(row, Schema.Filter.LastUpdated);
			entity.DBRowVersion = Sql.ReadBinary(row, Schema.Filter.DBRowVersion);

            entity.IsDirty = false;
		}

		// ******************************************************************
        internal void PopulateNoChildren(Filter entity, DataRow row)
		{
			ArgumentValidation.CheckNull(row, "row");

			entity.ID = Sql.ReadInt(row, Schema.Filter.ID);
			entity.Code = Sql.ReadString(row, Schema.Filter.Code);
			entity.Description = Sql.ReadString(row, Schema.Filter.Description);
			entity.DateCreated = Sql.ReadDateTime(row, Schema.Filter.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(row, Schema.Filter.LastUpdated);
			entity.DBRowVersion = Sql.ReadBinary(row, Schema.Filter.DBRowVersion);

            entity.IsDirty = false;
		}

		// ******************************************************************
        internal bool Save(ConnectionWrapper connection, Filter entity)
        {
            List<Filter> list = new List<Filter>();
			list.Add(entity);

            return this.BulkSave(connection, list);
        }

		// ******************************************************************
        internal bool BulkSave(ConnectionWrapper connection, List<Filter> entities)
        {
            bool success = true;

            if (success == true)
            {
                if (this.IsBulkInsertable(entities))
                {
                    success &= this.BulkInsert(connection, entities);
                }
                else
                {
					Dictionary<int, Filter> updateDictionary = new Dictionary<int, Filter>();
					List<int> deleteIDList = new List<int>();

                    DataTable batchDataTable = this.CreateBatchDataTable();

					int rowIndex;
                    foreach (Filter filter in entities)
                    {
						if (filter.ID == 0 && filter.MarkedForDeletion == false ||
							filter.ID != 0 && filter.MarkedForDeletion == true ||
							filter.ID != 0 && filter.MarkedForDeletion == false && filter.IsDirty == true)
						{
							if (!deleteIDList.Contains(filter.ID)) // The same row may have been added twice
							{
								rowIndex = this.AddBatchDataTableRow(batchDataTable, filter);
								updateDictionary.Add(rowIndex, filter);

								if (filter.MarkedForDeletion)
								{
									deleteIDList.Add(filter.ID);
								}
							}
						}
                    }

                    if (updateDictionary.Count > 0)
                    {
                        AdapterWrapper adapter = Sql.CreateAdapter(batchDataTable);
                        adapter.SetInsertCommand(this.GenerateBatchInsertCommand(connection));
                        adapter.SetUpdateCommand(this.GenerateBatchUpdateCommand(connection));
                        adapter.SetDeleteCommand(this.GenerateBatchDeleteCommand(connection));

						success &= Sql.ExecuteAdapter(adapter);

                        if (success == true)
                        {
							if (this.RecordActivity)
							{
								this.StartActivityLog();							
							}

                            foreach (DataRow row in batchDataTable.Rows)
                            {
                                if (!row.HasErrors)
                                {
                                    rowIndex = Sql.ReadInt(row, BaseEntityPersistence.BatchTableSchema.RowIndex);

                                    if (updateDictionary.ContainsKey(rowIndex))
                                    {
										if (this.RecordActivity)
										{
											this.AddActivityLogEntry(updateDictionary[rowIndex], "Filter", updateDictionary[rowIndex].ID, Sql.ReadInt(row, Schema.Filter.ID));
										}

										updateDictionary[rowIndex].ID = Sql.ReadInt(row, Schema.Filter.ID);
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
										int id = Sql.ReadInt(row, Schema.Filter.ID, DataRowVersion.Original);
										if (deleteIDList.Contains(id))
										{
											deleteIDList.Remove(id);
										}
                                    }
                                }
                            }

							if (this.RecordActivity)
							{
								foreach (Filter filter in entities)
								{
									if (filter.MarkedForDeletion)
									{
										this.AddActivityLogEntry(filter, "Filter", filter.ID, filter.ID);
									}
								}

								success &= this.SaveActivityLog(connection);
							}

                            success &= this.CreateDeletedDatabaseUpdatedLogRecords(connection, "Filter", deleteIDList);

                            if (this.UseDictionary == true)
                            {
                                this.ResetDictionaryLastRefreshed();
                            }
                        }
                    }
                }
            }

            return success;
        }

        // ******************************************************************
        private bool BulkInsert(ConnectionWrapper connection, List<Filter> entities)
        {
            bool success = true;

			int maxID = this.GetMaxID(connection, "Filter");

            if (success == true)
            {
				// Create a table to hold the rows that will eventually be inserted into the database.
                DataTable batchDataTable = this.CreateBatchDataTable();

				// Populate the table.
                foreach (Filter filter in entities)
                {
                    this.AddBatchDataTableRow(batchDataTable, filter);
                }

                // Remove the row index. We don't need it for bulk inserts.
                batchDataTable.Columns.Remove("RowIndex");

				// Do the bulk insert
                using (SqlBulkCopy sqlBulkCopy = new SqlBulkCopy(connection.Connection, SqlBulkCopyOptions.Default, TransactionWrapper.GetTransaction()))
                {
                    sqlBulkCopy.BulkCopyTimeout = 180;
                    sqlBulkCopy.DestinationTableName = "Filter";
                    sqlBulkCopy.ColumnMappings.Add(Schema.Filter.ID.Name, Schema.Filter.ID.Name);
                    sqlBulkCopy.ColumnMappings.Add(Schema.Filter.Code.Name, Schema.Filter.Code.Name);
                    sqlBulkCopy.ColumnMappings.Add(Schema.Filter.Description.Name, Schema.Filter.Description.Name);
                    sqlBulkCopy.ColumnMappings.Add(Schema.Filter.FilterType_DefID.Name, Schema.Filter.FilterType_DefID.Name);
                    sqlBulkCopy.WriteToServer(batchDataTable);
                    sqlBulkCopy.Close();

					int newMaxID = this.GetMaxID(connection, "Filter");

					success = newMaxID == maxID + entities.Count;
                }
            }

			if (success == true)
			{
				if (this.RecordActivity)
				{
					this.StartActivityLog();							
				}

				int i, newID;
				for (i = 0; i < entities.Count; i++)
				{
					newID = maxID + i + 1;

					if (this.RecordActivity)
					{
						this.AddActivityLogEntry(entities[i], "Filter", entities[i].ID, newID);
					}

					entities[i].ID = newID;
					entities[i].IsDirty = false;
				}

				if (this.RecordActivity)
				{
					success &= this.SaveActivityLog(connection);
				}
			}

			if (this.UseDictionary == true)
			{
				this.ResetDictionaryLastRefreshed();
			}

			return success;
		}

        // ******************************************************************
        private bool IsBulkInsertable(List<Filter> entities)
        {
            if (entities.Count >= 50)
            {
                foreach (Filter filter in entities)
                {
                    if (filter.ID != 0 || filter.MarkedForDeletion)
                    {
                        return false;
                    }
                }

                return true;
            }
            else
            {
                return false;
            }
        }

        // ******************************************************************
        private bool RecordActivity
        {
            get
            {
                #if APP_AGENT || BUILD_SERVER
                    return false;
                #else
                    return true;
                #endif
            }
        }

        #endregion // Public Methods

        #region TO BE USED. Do not remove. Private Methods

        // ******************************************************************
        private CommandWrapper GenerateBatchUpdateCommand(ConnectionWrapper connection)
        {
            string commandText = string.Empty;
            commandText += "UPDATE [Filter] SET ";
            commandText += "    Code = @code, ";
            commandText += "    Description = @description, ";
            commandText += "    FilterType_DefID = @filterType_DefID, ";
            commandText += "    LastUpdated = getdate() ";
            commandText += "WHERE ID = @id";

            CommandWrapper command = Sql.CreateCommand(commandText, connection);

            Sql.SetParameterSourceColumn(command, "@code", Schema.Filter.Code);
            Sql.SetParameterSourceColumn(command, "@description", Schema.Filter.Description);
            Sql.SetParameterSourceColumn(command, "@filterType_DefID", Schema.Filter.FilterType_DefID);
            Sql.SetParameterSourceColumn(command, "@id", Schema.Filter.ID);

            command.Command.UpdatedRowSource = UpdateRowSource.None;

            return command;
        }

        // ******************************************************************
        private CommandWrapper GenerateBatchInsertCommand(ConnectionWrapper connection)
        {
            string commandText = string.Empty;
            commandText += "INSERT INTO [Filter] ( ";
            commandText += "    Code, ";
            commandText += "    Description, ";
            commandText += "    FilterType_DefID, ";
            commandText += "    LastUpdated, ";
            commandText += "    DateCreated) VALUES";
            commandText += "( ";
            commandText += "    @code, ";
            commandText += "    @description, ";
            commandText += "    @filterType_DefID, ";
            commandText += "    getdate(), ";
            commandText += "    getdate()) SET @id = SCOPE_IDENTITY() ";

            CommandWrapper command = Sql.CreateCommand(commandText, connection);

            Sql.SetParameterSourceColumn(command, "@code", Schema.Filter.Code);
            Sql.SetParameterSourceColumn(command, "@description", Schema.Filter.Description);
            Sql.SetParameterSourceColumn(command, "@filterType_DefID", Schema.Filter.FilterType_DefID);
            Sql.SetParameterSourceColumn(command, "@id", Schema.Filter.ID, ParameterDirection.Output);

            command.Command.UpdatedRowSource = UpdateRowSource.OutputParameters;

            return command;
        }

        // ******************************************************************
        private CommandWrapper GenerateBatchDeleteCommand(ConnectionWrapper connection)
        {
            string commandText = string.Empty;
            commandText += "DELETE FROM [Filter] WHERE ID = @id ";

            CommandWrapper command = Sql.CreateCommand(commandText, connection);

            Sql.SetParameterSourceColumn(command, "@id", Schema.Filter.ID);

            command.Command.UpdatedRowSource = UpdateRowSource.None;

            return command;
        }

        // ******************************************************************
        private System.Data.DataTable CreateBatchDataTable()
        {
            DataTable batchDataTable = new DataTable();

            Sql.AddColumn(batchDataTable, BaseEntityPersistence.BatchTableSchema.RowIndex);
            Sql.AddColumn(batchDataTable, Schema.Filter.ID);
            Sql.AddColumn(batchDataTable, Schema.Filter.Code);
            Sql.AddColumn(batchDataTable, Schema.Filter.Description);
            Sql.AddColumn(batchDataTable, Schema.Filter.FilterType_DefID);

            return batchDataTable;
        }

        // ******************************************************************
        private int AddBatchDataTableRow(DataTable batchDataTable, Filter entity)
        {
            int rowIndex = batchDataTable.Rows.Count;

            DataRow row = batchDataTable.NewRow();
            Sql.Write(row, BaseEntityPersistence.BatchTableSchema.RowIndex, rowIndex);
            Sql.Write(row, Schema.Filter.ID, entity.ID);
            Sql.Write(row, Schema.Filter.Code, entity.Code);
            Sql.Write(row, Schema.Filter.Description, entity.Description);
            Sql.Write(row, Schema.Filter.FilterType_DefID, entity.FilterType.ID);

            batchDataTable.Rows.Add(row);

            row.AcceptChanges();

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

        #endregion // TO BE USED. Do not remove. Private Methods
    }
}
