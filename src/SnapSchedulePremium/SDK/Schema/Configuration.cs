/*
 * Column metadata for the Configuration table. Each static member is a Field built from the table
 * name, the column name, its SqlDbType and matching .NET type, a number for NVarChar columns, and
 * three boolean flags. The flags keep the same argument order in every schema class. Here only ID
 * sets the last flag and only EmailScheduleTemplate_DefID sets the middle one.
 */
using System;
using System.Data;
using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Schema;
namespace TORSATRA.SnapSchedulePremium.SDK.Schema {
    #pragma warning disable 1591
    
    internal static class Configuration{
        /// <summary>
        /// As a const, the name is fixed at compile time, so the static initializers below can use
        /// it in any order, and renaming the table needs only this value.
        /// </summary>
        internal const string DatabaseTableName = "Configuration";
        public static readonly Framework.SDK.Schema.Field ID = new Framework.SDK.Schema.Field(Configuration.DatabaseTableName, "ID", SqlDbType.Int, typeof(Int32), false, false, true);
        
        public static readonly Framework.SDK.Schema.Field LastEmployeeCode = new Framework.SDK.Schema.Field(Configuration.DatabaseTableName, "LastEmployeeCode", SqlDbType.NVarChar, typeof(String), 20, false, false, false);
        
        public static readonly Framework.SDK.Schema.Field FromName = new Framework.SDK.Schema.Field(Configuration.DatabaseTableName, "FromName", SqlDbType.NVarChar, typeof(String), 50, true, false, false);
        
        public static readonly Framework.SDK.Schema.Field FromEmailAddress = new Framework.SDK.Schema.Field(Configuration.DatabaseTableName, "FromEmailAddress", SqlDbType.NVarChar, typeof(String), 80, true, false, false);
        
        public static readonly Framework.SDK.Schema.Field SmtpHost = new Framework.SDK.Schema.Field(Configuration.DatabaseTableName, "SmtpHost", SqlDbType.NVarChar, typeof(String), 80, true, false, false);
        
        public static readonly Framework.SDK.Schema.Field SmtpPort = new Framework.SDK.Schema.Field(Configuration.DatabaseTableName, "SmtpPort", SqlDbType.Int, typeof(Int32), false, false, false);
        
        /// <summary>
        /// SqlDbType.Bit pairs with Boolean, the usual mapping for SQL Server bit columns.
        /// </summary>
        public static readonly Framework.SDK.Schema.Field SmtpUseCredentials = new Framework.SDK.Schema.Field(Configuration.DatabaseTableName, "SmtpUseCredentials", SqlDbType.Bit, typeof(Boolean), false, false, false);
        
        public static readonly Framework.SDK.Schema.Field SmtpUseSsl = new Framework.SDK.Schema.Field(Configuration.DatabaseTableName, "SmtpUseSsl", SqlDbType.Bit, typeof(Boolean), false, false, false);
        
        public static readonly Framework.SDK.Schema.Field SmtpUserName = new Framework.SDK.Schema.Field(Configuration.DatabaseTableName, "SmtpUserName", SqlDbType.NVarChar, typeof(String), 50, true, false, false);
        
        public static readonly Framework.SDK.Schema.Field SmtpPassword = new Framework.SDK.Schema.Field(Configuration.DatabaseTableName, "SmtpPassword", SqlDbType.NVarChar, typeof(String), 50, true, false, false);
        
        public static readonly Framework.SDK.Schema.Field EmailScheduleTemplate_DefID = new Framework.SDK.Schema.Field(Configuration.DatabaseTableName, "EmailScheduleTemplate_DefID", SqlDbType.Int, typeof(Int32), true, true, false);
        
        /// <summary>
        /// DateCreated passes false for the first flag while LastUpdated passes true; the same
        /// pairing recurs in the other schema classes that declare both.
        /// </summary>
        public static readonly Framework.SDK.Schema.Field DateCreated = new Framework.SDK.Schema.Field(Configuration.DatabaseTableName, "DateCreated", SqlDbType.DateTime, typeof(DateTime), false, false, false);
        
        public static readonly Framework.SDK.Schema.Field LastUpdated = new Framework.SDK.Schema.Field(Configuration.DatabaseTableName, "LastUpdated", SqlDbType.DateTime, typeof(DateTime), true, false, false);

        /// <summary>
        /// SqlDbType.Timestamp is SQL Server's rowversion, an eight-byte value the server changes
        /// on every update of the row, hence Byte[] as the .NET type.
        /// </summary>
        public static readonly Framework.SDK.Schema.Field DBRowVersion = new Framework.SDK.Schema.Field(Configuration.DatabaseTableName, "DBRowVersion", SqlDbType.Timestamp, typeof(Byte[]), false, false, false);
    }
    
    #pragma warning restore 1591
}
