/*
 * Shared base for persistence classes. Each instance keeps the time its cached dictionary was last
 * reloaded and compares it with the table time held by DatabaseUpdatedTimeLog to decide when to
 * reload. It also writes delete entries to the database update log and reads a table's current
 * identity value with a direct SQL query.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using TORSATRA.Framework.SDK.Schema;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Misc;
namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base {
    #pragma warning disable 1591
    
    internal class BaseEntityPersistence {
        protected static class BatchTableSchema {
            public static readonly Field RowIndex = new Field("RowIndex", typeof(int));
        }

        protected const int BULK_INSERT_THRESHOLD = 50;
        protected const int BULK_COPY_TIMEOUT = 180;
        const int LAST_CHECKED_THRESHOLD = 2000;
        DateTime dictionaryLastRefreshed = DateTime.MinValue;
        List<ActivityLogEntry> activityLogEntries = new List<ActivityLogEntry>();

        public BaseEntityPersistence() {
        }
        
        /// <summary>
        /// Returns true and stores the table's time when the table changed since the last reload,
        /// when the table has no recorded time, or when nothing was loaded yet. For example, a
        /// stored 10:00 against a table time of 10:05 gives true and stores 10:05, and a second
        /// call at 10:05 gives false. A table time that stays at MinValue makes every call return
        /// true.
        /// </summary>
        protected bool CheckIfDictionaryNeedsRefreshing(Field lastUpdatedField) {
            bool Refresh = false;
            DateTime TableLastUpdated = DatabaseUpdatedTimeLog.Instance.GetLastUpdatedTime(lastUpdatedField.TableName);
            if (this.dictionaryLastRefreshed < TableLastUpdated ||
                TableLastUpdated == DateTime.MinValue ||
                dictionaryLastRefreshed == DateTime.MinValue) {
                dictionaryLastRefreshed = TableLastUpdated;
                Refresh = true;
            }
            return Refresh;
        }
        
        protected void ResetDictionaryLastRefreshed() {
            dictionaryLastRefreshed = DateTime.MinValue;
        }

        protected bool CreateDeletedDatabaseUpdatedLogRecords(ConnectionWrapper connection, string tableName, List<int> deletedIDs) {
            bool retValue = true;
            // An empty list makes no database call and reports success; otherwise the result is
            // what BulkSave returns for one delete entry per ID.
            if (deletedIDs.Count > 0) {
                List<DatabaseUpdateLog> dbupdls = new List<DatabaseUpdateLog>();
                foreach (int PK in deletedIDs) {
                    DatabaseUpdateLog dbupdl = new DatabaseUpdateLog();
                    dbupdl.DateUpdated = DateTime.Now;
                    dbupdl.TableName = tableName;
                    dbupdl.PrimaryKey = PK;
                    dbupdl.IsDeleteAction = true;
                    dbupdls.Add(dbupdl);
                }
                retValue &= DatabaseUpdateLogPersistence.Instance.BulkSave(connection, dbupdls);
            }
            return retValue;
        }

        protected void StartActivityLog() {
        }
        
        protected void AddActivityLogEntry(BaseEntity entity, string name, int oldID, int newID) {
        }

        protected bool SaveActivityLog(ConnectionWrapper connection) {
            bool retValue = true;
            return retValue;
        }

        protected int GetMaxID(ConnectionWrapper connection, string databaseTableName) {
            string SQL = string.Empty;
            // The CASE turns an identity reading of 1 on a table with no rows into 0, so an empty
            // table reports 0. Otherwise the current identity is returned, which can be above the
            // highest ID still present after deletes.
            SQL += string.Format("SELECT CAST(CASE WHEN (IDENT_CURRENT('[{0}]') = 1 AND COUNT(*) = 0) THEN 0 ELSE IDENT_CURRENT('[{0}]') END" + "\t" + "AS int) AS MaxID FROM [{0}]", databaseTableName);
            CommandWrapper cmd = Sql.CreateCommand(SQL, connection);
            DataSet ds = Sql.ExecuteDataSet(cmd);
            DataRow dr = Sql.GetSingleRow(ds);
            int MaxID = Sql.ReadInt(dr, "MaxID");
            return MaxID;
        }
    }
    
    #pragma warning restore 1591
}
