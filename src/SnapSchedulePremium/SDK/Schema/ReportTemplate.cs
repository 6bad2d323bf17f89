/*
 * Describes the columns of the ReportTemplate table as Field objects, each built once in the
 * static constructor with its table name, column name, SQL type, CLR type and three flags, plus a
 * size for text columns. Other code can use these fields instead of spelling out column names.
 */
#region Using directives

using System;
using System.Data;
using TORSATRA.Framework.SDK.Schema;

#endregion //Using directives

namespace TORSATRA.SnapSchedulePremium.SDK.Schema
{
	internal static class ReportTemplate
	{
		#region Constants

		internal const string DatabaseTableName = "ReportTemplate";

		public static readonly Field ID;
		public static readonly Field Name;
		public static readonly Field Description;
		public static readonly Field TemplateType_DefID;
		public static readonly Field IsActive;
		public static readonly Field IsDefault;
		public static readonly Field FileData;
		public static readonly Field DefaultFileData;
		public static readonly Field DateCreated;
		public static readonly Field LastUpdated;
		public static readonly Field DBRowVersion;
		
		// static constructor
		static ReportTemplate()
		{
			// The table name is repeated as a literal in every field, so it must be kept in step
			// with DatabaseTableName. Only ID has its last flag true.
			ID = new Field("ReportTemplate", "ID", SqlDbType.Int, typeof(int), false, false, true);
			Name = new Field("ReportTemplate", "Name", SqlDbType.NVarChar, typeof(string), 50, false, false, false);
			Description = new Field("ReportTemplate", "Description", SqlDbType.NVarChar, typeof(string), 80, false, false, false);
			// Like other columns ending in _DefID, this one has its middle flag set.
			TemplateType_DefID = new Field("ReportTemplate", "TemplateType_DefID", SqlDbType.Int, typeof(int), false, true, false);
			IsActive = new Field("ReportTemplate", "IsActive", SqlDbType.Bit, typeof(bool), false, false, false);
			IsDefault = new Field("ReportTemplate", "IsDefault", SqlDbType.Bit, typeof(bool), false, false, false);
			// 1073741823 is 2^30 - 1, the character limit of the SQL Server NText type. It is used
			// for both template text columns.
			FileData = new Field("ReportTemplate", "FileData", SqlDbType.NText, typeof(string), 1073741823, true, false, false);
			DefaultFileData = new Field("ReportTemplate", "DefaultFileData", SqlDbType.NText, typeof(string), 1073741823, true, false, false);
			DateCreated = new Field("ReportTemplate", "DateCreated", SqlDbType.DateTime, typeof(DateTime), false, false, false);
			LastUpdated = new Field("ReportTemplate", "LastUpdated", SqlDbType.DateTime, typeof(DateTime), true, false, false);
			DBRowVersion = new Field("ReportTemplate", "DBRowVersion", SqlDbType.Timestamp, typeof(byte[]), false, false, false);
		}

		#endregion // Constants
	}
}
