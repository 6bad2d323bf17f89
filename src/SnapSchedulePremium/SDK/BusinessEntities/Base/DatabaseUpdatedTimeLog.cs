using System;
using System.Collections.Generic;
using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Schema;
using TORSATRA.Framework.SDK.Localization;
using TORSATRA.SqlDriver.SDK;
using System.Data;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base
{
    #region DatabaseUpdatedTimeLog
    /// <summary>
    /// Per-thread cache holding the latest update or delete time of each table. It is refreshed
    /// from the database at most once per LAST_REFRESHED_THRESHOLD, except when a table is asked
    /// for for the first time.
    /// </summary>
    internal class DatabaseUpdatedTimeLog
    {
        #region InnerClasses
        private static class ListSchema
        {
            public static readonly Field DBTimeStamp = new Field("DBTimeStamp", typeof(long));
            public static readonly Field TableName = new Field("TableName", typeof(string));
            public static readonly Field LastUpdated = new Field("LastUpdated", typeof(DateTime));
            public static readonly Field LastDeleted = new Field("LastDeleted", typeof(DateTime));
        }
        #endregion

        #region ThreadStaticMembers
        /// <summary>
        /// In milliseconds, so 3000 allows one refresh every 3 seconds.
        /// </summary>
        private const int LAST_REFRESHED_THRESHOLD = 3000;
        /// <summary>
        /// Each thread gets its own instance and cache. KillInstance clears only the calling
        /// thread's instance.
        /// </summary>
        [ThreadStatic]
        private static DatabaseUpdatedTimeLog instance;
        #endregion

        #region Members
        private DateTime lastRefreshed = DateTime.MinValue;
        private long lastDBTimeStamp;
        private Dictionary<string, DateTime> dictionary = new Dictionary<string, DateTime>();
        #endregion

        #region Singleton
        public static DatabaseUpdatedTimeLog Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new DatabaseUpdatedTimeLog();
                }
                return instance;
            }
        }

        public static void KillInstance()
        {
            if (instance != null)
            {
                instance = null;
            }
        }
        #endregion

        #region GetLastUpdatedTime
        public DateTime GetLastUpdatedTime(string tableName)
        {
            // Seeded once per instance. Every seeded table reads DateTime.MinValue until the first
            // refresh runs.
            if (dictionary.Count == 0)
            {
                dictionary.Add("AppUser", DateTime.MinValue);
                dictionary.Add("AppUserRole", DateTime.MinValue);
                dictionary.Add("AppUserLogin", DateTime.MinValue);
                dictionary.Add("AppUserPreference", DateTime.MinValue);
                dictionary.Add("AppUserPreferenceCategory", DateTime.MinValue);
                dictionary.Add("AvailabilitySchedule", DateTime.MinValue);
                dictionary.Add("BusinessInformation", DateTime.MinValue);
                dictionary.Add("Configuration", DateTime.MinValue);
                dictionary.Add("ContactInfo", DateTime.MinValue);
                dictionary.Add("CustomInfo", DateTime.MinValue);
                dictionary.Add("Definition", DateTime.MinValue);
                dictionary.Add("DefinitionCategory", DateTime.MinValue);
                dictionary.Add("Employee", DateTime.MinValue);
                dictionary.Add("EmployeeAssignmentReason", DateTime.MinValue);
                dictionary.Add("EmployeeLocation", DateTime.MinValue);
                dictionary.Add("EmployeeSkill", DateTime.MinValue);
                dictionary.Add("Filter", DateTime.MinValue);
                dictionary.Add("FilterEntry", DateTime.MinValue);
                dictionary.Add("Location", DateTime.MinValue);
                dictionary.Add("NonWorkingDay", DateTime.MinValue);
                dictionary.Add("OvertimePayPolicy", DateTime.MinValue);
                dictionary.Add("PictureInfo", DateTime.MinValue);
                dictionary.Add("ReportTemplate", DateTime.MinValue);
                dictionary.Add("Shift", DateTime.MinValue);
                dictionary.Add("ShiftPattern", DateTime.MinValue);
                dictionary.Add("ShiftPatternEntry", DateTime.MinValue);
                dictionary.Add("ShiftPremiumPolicy", DateTime.MinValue);
                dictionary.Add("SoftwareVersionHistory", DateTime.MinValue);
                dictionary.Add("Task", DateTime.MinValue);
                dictionary.Add("TeamRotation", DateTime.MinValue);
                dictionary.Add("TeamRotationEntry", DateTime.MinValue);
                dictionary.Add("TimeOffReason", DateTime.MinValue);
                dictionary.Add("TimeOffSchedule", DateTime.MinValue);
                dictionary.Add("ToDo", DateTime.MinValue);
            }

            // An unseen table name forces an immediate refresh whatever the threshold, so its
            // first value comes from the database rather than staying at MinValue.
            if (!dictionary.ContainsKey(tableName))
            {
                dictionary.Add(tableName, DateTime.MinValue);
                RefreshDictionary();
            }
            else if (lastRefreshed.AddMilliseconds(LAST_REFRESHED_THRESHOLD) < DateTime.Now)
            {
                RefreshDictionary();
            }
            return dictionary[tableName];
        }
        #endregion

        #region RefreshDictionary
        // Note: We traditionally tracked updates by capturing unique mutations to the primary crud methods.  We did this by caching allowable table
        // names in a dictionary and only updating it if in the list.  This quickly became confusing as we kept adding new entities.
        // So instead, we now simply refresh the dictionary of tables against the value in the database.
        private void RefreshDictionary()
        {
            // Stamped before the query runs, so the 3-second window counts from the start of this
            // refresh.
            lastRefreshed = DateTime.Now;

            // DatabaseUpdateTimeLog doesn't track updates per location id.  So there's no way to know dataset level changes outside current filter.
            // Because of this, we have to turn off filter during polling through this method.
            List<int> currentFilteredLocationIDs = Sql.GetFilteredLocationIDs();
            Sql.SetFilteredLocationIDs(null);

            using (ConnectionWrapper connectionWrapper = Sql.GetConnection())
            {
                string unionStmtWithoutTableName =
                    "SELECT '{0}' AS TableName, MAX(LastUpdated) AS LastUpdated FROM [{1}] ";

                string unionStmtWithTableName =
                    "SELECT '{0}', MAX(LastUpdated) FROM [{1}] ";

                string unionStmt =
                    string.Empty;

                // First, we append unions for checking on mutations within crud methods.
                foreach (string key in dictionary.Keys)
                {
                    // Only the first SELECT names its columns. The later UNION members take their
                    // column names from it.
                    if (unionStmt == string.Empty)
                    {
                        // Single quotes are doubled for the string literal and closing brackets
                        // for the bracketed identifier, so a key with either character still forms
                        // valid SQL.
                        unionStmt += string.Format(unionStmtWithoutTableName, key.Replace("'", "''"), key.Replace("]", "]]"));
                    }
                    else
                    {
                        unionStmt += " UNION ";
                        unionStmt += string.Format(unionStmtWithTableName, key.Replace("'", "''"), key.Replace("]", "]]"));
                    }
                }
                unionStmt += "; ";

                // Second, we also append a seprate stmt for the DatabaseUpdatedTimeLog which tracks delete actions outside of the normal crud methods.
                unionStmt += 
                    "SELECT TableName, MAX(LastUpdated) AS LastDeleted FROM DatabaseUpdateLog WITH (NOLOCK) WHERE IsDeleteAction = 1 GROUP BY TableName ";


                // SELECT CONVERT(bigint, @@DBTS) Returns  the current value of the time-stamp data type for the current database.
                // If the database for the current connection does not contain a time-stamp column, the @@DBTS function returns 
                // the value of the last time-stamp value used in any database of the SQL Server instance for the current connection.
                // The table queries only run when this value has changed since the last poll.
                unionStmt = 
                    "IF ((SELECT CONVERT(bigint, @@DBTS)) <> @dBTS) " +
                    "BEGIN " +
                        "SELECT CONVERT(bigint, @@DBTS) AS DBTimeStamp ; " +
                        unionStmt + 
                    "END ";

                CommandWrapper commandWrapper = Sql.CreateCommand(unionStmt, connectionWrapper);
                // lastDBTimeStamp starts at 0, so the first poll normally runs the table queries.
                // Later polls send the value captured from the previous run.
                Sql.SetParameter(commandWrapper, "@dBTS", ListSchema.DBTimeStamp, lastDBTimeStamp);
                DataSet dataSet = Sql.ExecuteDataSet(commandWrapper);

                // Result set 0 is the timestamp, 1 the per-table updates and 2 the deletes. When
                // @@DBTS is unchanged the IF skips every SELECT, so the null checks below leave
                // the cache and lastDBTimeStamp untouched.
                DataTable dBTSTable = Sql.GetTable(dataSet, 0);
                DataTable updateTable = Sql.GetTable(dataSet, 1);
                DataTable deleteTable = Sql.GetTable(dataSet, 2);

                // Capture new timestamp
                if (dBTSTable != null && dBTSTable.Rows.Count > 0)
                {
                    lastDBTimeStamp = Sql.ReadLong(dBTSTable.Rows[0], ListSchema.DBTimeStamp);
                }

                // Process dataset of table updates
                if (updateTable != null)
                {
                    foreach (DataRow dr in updateTable.Rows)
                    {
                        string tableName =
                            Sql.ReadString(dr, ListSchema.TableName);
                        DateTime lastUpdated =
                            Sql.ReadDateTime(dr, ListSchema.LastUpdated);

                        // Update rows come from the dictionary's own keys, so they are normally
                        // present. Add only covers a name that is not.
                        if (!dictionary.ContainsKey(tableName))
                        {
                            dictionary.Add(tableName, lastUpdated);
                        }
                        else
                        {
                            dictionary[tableName] = lastUpdated;
                        }
                    }
                }

                // Process dataset of table deletions
                if (deleteTable != null)
                {
                    foreach (DataRow dr in deleteTable.Rows)
                    {
                        string tableName =
                            Sql.ReadString(dr, ListSchema.TableName);
                        DateTime lastDeleted =
                            Sql.ReadDateTime(dr, ListSchema.LastDeleted);

                        // A delete time only ever raises a table's value. For example, an update
                        // at 10:00 and a delete at 10:05 give 10:05. Deletes for tables not in the
                        // cache are ignored, unlike update rows.
                        if (dictionary.ContainsKey(tableName))
                        {
                            if (dictionary[tableName] < lastDeleted)
                            {
                                dictionary[tableName] = lastDeleted;
                            }
                        }
                    }
                }
            }

            // Restores the caller's location filter, which may be null, after the unfiltered poll.
            Sql.SetFilteredLocationIDs(currentFilteredLocationIDs);
        }
        #endregion
    }
    #endregion
}
