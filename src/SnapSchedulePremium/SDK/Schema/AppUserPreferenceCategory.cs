/*
 * Describes the AppUserPreferenceCategory table as static Field descriptors. Each pairs the table
 * name with a column name, a SQL Server type and a CLR type, plus flags chosen by the constructor
 * overload.
 */
using System;

namespace TORSATRA.SnapSchedulePremium.SDK.Schema
{
    // $Workfile: AppUserPreferenceCategory.cs $ $Date: 5/10/12 12:10p $ $Revision: 14 $

    internal static class AppUserPreferenceCategory
    {
        /// <summary>
        /// This is a const rather than a static readonly field, so the field initializers below can
        /// use it whatever their order. Every field here takes it as its first argument.
        /// </summary>
        internal const string DatabaseTableName = "AppUserPreferenceCategory";

        public static readonly TORSATRA.Framework.SDK.Schema.Field ID = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "ID", System.Data.SqlDbType.Int, typeof(Int32), false, false, true); // primary key 
        /// <summary>
        /// Category passes 40 where Description passes 50, so the two text columns differ in
        /// declared size.
        /// </summary>
        public static readonly TORSATRA.Framework.SDK.Schema.Field Category = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "Category", System.Data.SqlDbType.NVarChar, typeof(string), 40, false); // not null
        public static readonly TORSATRA.Framework.SDK.Schema.Field Description = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "Description", System.Data.SqlDbType.NVarChar, typeof(string), 50, false); // not null
        public static readonly TORSATRA.Framework.SDK.Schema.Field DateCreated = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "DateCreated", System.Data.SqlDbType.DateTime, typeof(DateTime), false, false, false);
        public static readonly TORSATRA.Framework.SDK.Schema.Field LastUpdated = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "LastUpdated", System.Data.SqlDbType.DateTime, typeof(DateTime), true); // null
        public static readonly TORSATRA.Framework.SDK.Schema.Field DBRowVersion = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "DBRowVersion", System.Data.SqlDbType.Timestamp, typeof(byte[]), false, false, false);
    }
}
