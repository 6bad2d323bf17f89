/*
 * Declares the column metadata for the AppUserLocation table as static Field descriptors. Each one
 * combines the shared table name, a column name, the SQL Server type, the matching .NET type and
 * three boolean flags.
 */
using System;
using System.Data;

using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Schema;

namespace TORSATRA.SnapSchedulePremium.SDK.Schema
{
    internal static class AppUserLocation
    {
        /// <summary>
        /// Every Field below takes this constant, so changing it retargets all six descriptors at
        /// once.
        /// </summary>
        internal const string DatabaseTableName = "AppUserLocation";
		
        /// <summary>
        /// ID is the only field here whose last flag is true; AppUserID and LocationID are the only
        /// ones with the middle flag set.
        /// </summary>
        public static readonly Field ID = new Field(DatabaseTableName, "ID", SqlDbType.Int, typeof(int), false, false, true);
        public static readonly Field AppUserID = new Field(DatabaseTableName, "AppUserID", SqlDbType.Int, typeof(int), false, true, false);
        public static readonly Field LocationID = new Field(DatabaseTableName, "LocationID", SqlDbType.Int, typeof(int), false, true, false);
        public static readonly Field DateCreated = new Field(DatabaseTableName, "DateCreated", SqlDbType.DateTime, typeof(DateTime), false, false, false);
        /// <summary>
        /// LastUpdated is the only column in this class with the first flag true.
        /// </summary>
        public static readonly Field LastUpdated = new Field(DatabaseTableName, "LastUpdated", SqlDbType.DateTime, typeof(DateTime), true, false, false);
        /// <summary>
        /// SQL Server timestamp values are mapped to byte[], which matches the DBRowVersion arrays
        /// held by the business entities.
        /// </summary>
        public static readonly Field DBRowVersion = new Field(DatabaseTableName, "DBRowVersion", SqlDbType.Timestamp, typeof(byte[]), false, false, false);
    }
}
