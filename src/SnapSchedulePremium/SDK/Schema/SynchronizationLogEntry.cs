using System;
using TORSATRA.Framework.SDK.Schema;

namespace TORSATRA.SnapSchedulePremium.SDK.Schema
{
    /// <summary>
    /// This class defines the schema inforamtion for the 'SynchronizationLogEntry' table.
    /// </summary>
    internal static class SynchronizationLogEntry
    {
        /// <summary>
        /// Defines the database table on which this model is based.
        /// </summary>
        internal const string DatabaseTableName = "SynchronizationLogEntry";

        /// <summary>
        /// Defines the schema inforamtion for the 'ID' field within the 'SynchronizationLogEntry' table.
        /// </summary>
        public static readonly Field ID = new Field(DatabaseTableName, "ID", System.Data.SqlDbType.Int, typeof(int), false, false, true);
        /// <summary>
        /// Defines the schema inforamtion for the 'SynchronizationLogID' field within the 'SynchronizationLogEntry' table.
        /// </summary>
        public static readonly Field SynchronizationLogID = new Field(DatabaseTableName, "SynchronizationLogID", System.Data.SqlDbType.Int, typeof(int), false, true, false);
        /// <summary>
        /// Defines the schema inforamtion for the 'SynchronizationEntityType_DefID' field within the 'SynchronizationLogEntry' table.
        /// </summary>
        public static readonly Field SynchronizationEntityType_DefID = new Field(DatabaseTableName, "SynchronizationEntityType_DefID", System.Data.SqlDbType.Int, typeof(int), false, true, false);
        /// <summary>
        /// Defines the schema inforamtion for the 'SynchronizationAction_DefID' field within the 'SynchronizationLogEntry' table.
        /// </summary>
        public static readonly Field SynchronizationAction_DefID = new Field(DatabaseTableName, "SynchronizationAction_DefID", System.Data.SqlDbType.Int, typeof(int), false, true, false);
        /// <summary>
        /// Defines the schema inforamtion for the 'LocalKey' field within the 'SynchronizationLogEntry' table.
        /// </summary>
        public static readonly Field LocalKey = new Field(DatabaseTableName, "LocalKey", System.Data.SqlDbType.Int, typeof(int), true, false, false);
        /// <summary>
        /// Defines the schema inforamtion for the 'LocalDescription' field within the 'SynchronizationLogEntry' table.
        /// </summary>
        public static readonly Field LocalDescription = new Field(DatabaseTableName, "LocalDescription", System.Data.SqlDbType.NVarChar, typeof(string), 60, true, false, false);
        /// <summary>
        /// Defines the schema inforamtion for the 'LocalLastUpdatedTicks' field within the 'SynchronizationLogEntry' table.
        /// </summary>
        public static readonly Field LocalLastUpdatedTicks = new Field(DatabaseTableName, "LocalLastUpdatedTicks", System.Data.SqlDbType.BigInt, typeof(long), true, false, false);
        /// <summary>
        /// Defines the schema inforamtion for the 'RemoteKey' field within the 'SynchronizationLogEntry' table.
        /// </summary>
        public static readonly Field RemoteKey = new Field(DatabaseTableName, "RemoteKey", System.Data.SqlDbType.Int, typeof(int), true, false, false);
        /// <summary>
        /// Defines the schema inforamtion for the 'RemoteGuid' field within the 'SynchronizationLogEntry' table.
        /// </summary>
        public static readonly Field RemoteGuid = new Field(DatabaseTableName, "RemoteGuid", System.Data.SqlDbType.NVarChar, typeof(string), 256, true, false, false);
        /// <summary>
        /// Defines the schema inforamtion for the 'RemoteDescription' field within the 'SynchronizationLogEntry' table.
        /// </summary>
        public static readonly Field RemoteDescription = new Field(DatabaseTableName, "RemoteDescription", System.Data.SqlDbType.NVarChar, typeof(string), 60, true, false, false);
        /// <summary>
        /// Defines the schema inforamtion for the 'RemoteLastUpdatedTicks' field within the 'SynchronizationLogEntry' table.
        /// </summary>
        public static readonly Field RemoteLastUpdatedTicks = new Field(DatabaseTableName, "RemoteLastUpdatedTicks", System.Data.SqlDbType.BigInt, typeof(long), true, false, false);
        /// <summary>
        /// Defines the schema inforamtion for the 'DateCreated' field within the 'SynchronizationLogEntry' table.
        /// </summary>
        public static readonly Field DateCreated = new Field(DatabaseTableName, "DateCreated", System.Data.SqlDbType.DateTime, typeof(DateTime), false, false, false);
        /// <summary>
        /// Defines the schema inforamtion for the 'LastUpdated' field within the 'SynchronizationLogEntry' table.
        /// </summary>
        public static readonly Field LastUpdated = new Field(DatabaseTableName, "LastUpdated", System.Data.SqlDbType.DateTime, typeof(DateTime), true, false, false);
        /// <summary>
        /// Defines the schema inforamtion for the 'DBRowVersion' field within the 'SynchronizationLogEntry' table.
        /// </summary>
        public static readonly Field DBRowVersion = new Field(DatabaseTableName, "DBRowVersion", System.Data.SqlDbType.Timestamp, typeof(Byte[]), false, false, false);
    }
}
