/*
 * Describes the AppUserRole table as static readonly Field descriptors, all built from one
 * table-name constant. The class is internal, so its public fields reach no wider than the class
 * itself.
 */
using System;

namespace TORSATRA.SnapSchedulePremium.SDK.Schema
{
    // $Workfile: AppUserRole.cs $ $Date: 5/10/12 12:10p $ $Revision: 13 $

    internal static class AppUserRole
    {
        // schema
        internal const string DatabaseTableName = "AppUserRole";

        /// <summary>
        /// ID uses the three-flag overload with only the last flag set, the pattern this file marks
        /// as primary key. DateCreated and DBRowVersion use the same overload with all three flags
        /// false.
        /// </summary>
        public static readonly TORSATRA.Framework.SDK.Schema.Field ID = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "ID", System.Data.SqlDbType.Int, typeof(Int32), false, false, true); // primary key
        public static readonly TORSATRA.Framework.SDK.Schema.Field Description = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "Description", System.Data.SqlDbType.NVarChar, typeof(string), 50, true); // null
        /// <summary>
        /// Privileges1 through Privileges5 are declared identically as Int columns through the
        /// one-flag overload with false, the form marked not null here. A further privileges column
        /// would follow the same pattern.
        /// </summary>
        public static readonly TORSATRA.Framework.SDK.Schema.Field Privileges1 = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "Privileges1", System.Data.SqlDbType.Int, typeof(Int32), false); // not null
        public static readonly TORSATRA.Framework.SDK.Schema.Field Privileges2 = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "Privileges2", System.Data.SqlDbType.Int, typeof(Int32), false); // not null
        public static readonly TORSATRA.Framework.SDK.Schema.Field Privileges3 = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "Privileges3", System.Data.SqlDbType.Int, typeof(Int32), false); // not null
        public static readonly TORSATRA.Framework.SDK.Schema.Field Privileges4 = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "Privileges4", System.Data.SqlDbType.Int, typeof(Int32), false); // not null
        public static readonly TORSATRA.Framework.SDK.Schema.Field Privileges5 = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "Privileges5", System.Data.SqlDbType.Int, typeof(Int32), false); // not null
        /// <summary>
        /// 1073741823 is 2^30 - 1, the largest character count an NText column can hold, so Notes
        /// is declared at that type's full size.
        /// </summary>
        public static readonly TORSATRA.Framework.SDK.Schema.Field Notes = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "Notes", System.Data.SqlDbType.NText, typeof(string), 1073741823, true); // null
        public static readonly TORSATRA.Framework.SDK.Schema.Field DateCreated = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "DateCreated", System.Data.SqlDbType.DateTime, typeof(DateTime), false, false, false);
        public static readonly TORSATRA.Framework.SDK.Schema.Field LastUpdated = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "LastUpdated", System.Data.SqlDbType.DateTime, typeof(DateTime), true); // null
        /// <summary>
        /// Timestamp columns hold binary row versions that SQL Server sets itself on each insert
        /// and update, hence the byte[] CLR type.
        /// </summary>
        public static readonly TORSATRA.Framework.SDK.Schema.Field DBRowVersion = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "DBRowVersion", System.Data.SqlDbType.Timestamp, typeof(byte[]), false, false, false);
    }
}
