using System;
using System.Collections.Generic;

using System.Data;

using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;

using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Misc
{
    /// <summary>
    /// <para>Persistence class for the DatabaseUpdateLog entity.</para>
    /// <para>The log is append-only: the code only ever adds rows (one per deleted record, written
    /// by BaseEntityPersistence.CreateDeletedDatabaseUpdatedLogRecords), so only inserts are
    /// supported. DatabaseUpdatedTimeLog reads the table directly with its own SQL.</para>
    /// </summary>
    internal class DatabaseUpdateLogPersistence : BaseEntityPersistence
    {
        #region Singleton
        /// <summary>
        /// ThreadStatic gives each thread its own instance. A field initializer would run on only
        /// one thread, so the getter creates the instance lazily per thread.
        /// </summary>
        [ThreadStatic]
        private static DatabaseUpdateLogPersistence instance;
        public static DatabaseUpdateLogPersistence Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new DatabaseUpdateLogPersistence();
                }

                return instance;
            }
        }
        // This SDK is used by other systems (Ex: a WCF service),
        // thus we need a way to dispose of our singletons manually.
        public static void KillInstance()
        {
            // Clears only the calling thread's instance, because the field is ThreadStatic.
            if (instance != null)
            {
                instance = null;
            }
        }
        #endregion

        #region Batch Routines
        /// <summary>
        /// <para>Inserts the new DatabaseUpdateLog entities (ID 0, not marked for deletion) in one
        /// adapter run and gives each its new ID. Other entities are left untouched, since log rows
        /// are never updated or deleted. An empty list writes nothing and returns true.</para>
        /// </summary>
        /// <param name="connection">A Sql ConnectionWrapper.</param>
        /// <param name="entities">The DatabaseUpdateLog entities to save.</param>
        /// <returns>True if the save succeeded.</returns>
        internal bool BulkSave(ConnectionWrapper connection, List<DatabaseUpdateLog> entities)
        {
            bool success = true;

            Dictionary<int, DatabaseUpdateLog> insertDictionary = new Dictionary<int, DatabaseUpdateLog>();
            DataTable batchDataTable = this.CreateBatchDataTable();

            foreach (DatabaseUpdateLog entity in entities)
            {
                if (entity.ID == 0 && !entity.MarkedForDeletion)
                {
                    // Keyed by row index, because every new entity still has ID 0.
                    int rowIndex = this.AddBatchDataTableRow(batchDataTable, entity);
                    insertDictionary.Add(rowIndex, entity);
                }
            }

            if (insertDictionary.Count > 0)
            {
                AdapterWrapper adapter = Sql.CreateAdapter(batchDataTable);
                // Every row is Added, so the adapter only ever runs the insert command.
                adapter.SetInsertCommand(this.GenerateBatchInsertCommand(connection));

                success &= Sql.ExecuteAdapter(adapter);

                if (success)
                {
                    foreach (DataRow row in batchDataTable.Rows)
                    {
                        if (!row.HasErrors)
                        {
                            int rowIndex = Sql.ReadInt(row, BaseEntityPersistence.BatchTableSchema.RowIndex);
                            if (insertDictionary.ContainsKey(rowIndex))
                            {
                                // The @id output parameter (SCOPE_IDENTITY) was copied into the
                                // row's ID column by the adapter.
                                insertDictionary[rowIndex].ID = Sql.ReadInt(row, Schema.DatabaseUpdateLog.ID);
                                insertDictionary[rowIndex].IsDirty = false;
                            }
                            else
                            {
                                ArgumentValidation.Fail("The dictionary [insertDictionary] does not contain a key for rowIndex [{0}].", rowIndex);
                            }
                        }
                    }
                }
            }

            return success;
        }

        private CommandWrapper GenerateBatchInsertCommand(ConnectionWrapper connection)
        {
            string sql = string.Empty;
            sql += "INSERT INTO [DatabaseUpdateLog] ( ";
            sql += "   TableName, ";
            sql += "   PrimaryKey, ";
            sql += "   IsDeleteAction, ";
            sql += "   DateUpdated, ";
            sql += "   LastUpdated ";
            sql += ") VALUES";
            sql += "(";
            sql += "   @tableName, ";
            sql += "   @primaryKey, ";
            sql += "   @isDeleteAction, ";
            sql += "   @dateUpdated, ";
            // LastUpdated comes from the server clock, as in the OUTPUT ... INTO DatabaseUpdateLog
            // statements, because DatabaseUpdatedTimeLog compares it with other server times.
            sql += "   getdate()) ";
            sql += "SET @id = SCOPE_IDENTITY() ";

            CommandWrapper command = Sql.CreateCommand(sql, connection);

            Sql.SetParameterSourceColumn(command, "@tableName", Schema.DatabaseUpdateLog.TableName);
            Sql.SetParameterSourceColumn(command, "@primaryKey", Schema.DatabaseUpdateLog.PrimaryKey);
            Sql.SetParameterSourceColumn(command, "@isDeleteAction", Schema.DatabaseUpdateLog.IsDeleteAction);
            Sql.SetParameterSourceColumn(command, "@dateUpdated", Schema.DatabaseUpdateLog.DateUpdated);

            Sql.SetParameterSourceColumn(command, "@id", Schema.DatabaseUpdateLog.ID, ParameterDirection.Output);

            // Copies the @id output value back into the row's ID column, where BulkSave reads it.
            command.Command.UpdatedRowSource = UpdateRowSource.OutputParameters;

            return command;
        }

        private DataTable CreateBatchDataTable()
        {
            DataTable dataTable = new DataTable();

            Sql.AddColumn(dataTable, BaseEntityPersistence.BatchTableSchema.RowIndex);
            Sql.AddColumn(dataTable, Schema.DatabaseUpdateLog.ID);
            Sql.AddColumn(dataTable, Schema.DatabaseUpdateLog.TableName);
            Sql.AddColumn(dataTable, Schema.DatabaseUpdateLog.PrimaryKey);
            Sql.AddColumn(dataTable, Schema.DatabaseUpdateLog.IsDeleteAction);
            Sql.AddColumn(dataTable, Schema.DatabaseUpdateLog.DateUpdated);

            return dataTable;
        }

        private int AddBatchDataTableRow(DataTable batchDataTable, DatabaseUpdateLog entity)
        {
            // The index is the row count before the add, so it equals the row's position.
            int rowIndex = batchDataTable.Rows.Count;

            DataRow row = batchDataTable.NewRow();
            Sql.Write(row, BaseEntityPersistence.BatchTableSchema.RowIndex, rowIndex);
            Sql.Write(row, Schema.DatabaseUpdateLog.ID, entity.ID);
            Sql.Write(row, Schema.DatabaseUpdateLog.TableName, entity.TableName);
            Sql.Write(row, Schema.DatabaseUpdateLog.PrimaryKey, entity.PrimaryKey);
            Sql.Write(row, Schema.DatabaseUpdateLog.IsDeleteAction, entity.IsDeleteAction);
            Sql.Write(row, Schema.DatabaseUpdateLog.DateUpdated, entity.DateUpdated);

            // A newly added row is already in the Added state, which makes the adapter run the
            // insert command for it.
            batchDataTable.Rows.Add(row);

            return rowIndex;
        }
        #endregion
    }
}
