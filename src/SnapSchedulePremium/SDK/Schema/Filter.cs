/*
 * Describes the columns of the Filter database table as shared Field descriptors, one static field
 * per column, so other code can refer to a column through a typed member instead of repeating its
 * name, SQL type and CLR type.
 */
using System;
using System.Data;

namespace TORSATRA.SnapSchedulePremium.SDK.Schema
{
	internal static class Filter
	{
		/// <summary>
		/// A const, so its value is fixed at compile time and every field initializer below can use
		/// it whatever their order.
		/// </summary>
		internal const string DatabaseTableName = "Filter";

		public static readonly TORSATRA.Framework.SDK.Schema.Field	ID               = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "ID"              , SqlDbType.Int       , typeof(int)      , false, false, true);
		public static readonly TORSATRA.Framework.SDK.Schema.Field	Code             = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "Code"            , SqlDbType.NVarChar  , typeof(string)   ,    20,  true, false, false);
		public static readonly TORSATRA.Framework.SDK.Schema.Field	Description      = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "Description"     , SqlDbType.NVarChar  , typeof(string)   ,    60,  true, false, false);
		public static readonly TORSATRA.Framework.SDK.Schema.Field	FilterType_DefID = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "FilterType_DefID", SqlDbType.Int       , typeof(int)      , false,  true, false);
		public static readonly TORSATRA.Framework.SDK.Schema.Field	DateCreated      = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "DateCreated"     , SqlDbType.DateTime  , typeof(DateTime) , false, false, false);
		public static readonly TORSATRA.Framework.SDK.Schema.Field	LastUpdated      = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "LastUpdated"     , SqlDbType.DateTime  , typeof(DateTime) ,  true, false, false);
		/// <summary>
		/// SqlDbType.Timestamp is SQL Server's rowversion, a binary value rather than a date, hence
		/// byte[].
		/// </summary>
		public static readonly TORSATRA.Framework.SDK.Schema.Field	DBRowVersion     = new TORSATRA.Framework.SDK.Schema.Field(DatabaseTableName, "DBRowVersion"    , SqlDbType.Timestamp , typeof(byte[])   , false, false, false);
	}
}
