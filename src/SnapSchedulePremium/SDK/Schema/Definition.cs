/*
 * Declares the column metadata for the Definition table as static Field descriptors. Text columns
 * carry an explicit length, and the three boolean flags follow the same layout as in the other
 * schema classes.
 */
using System;
using System.Data;

using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Schema;

namespace TORSATRA.SnapSchedulePremium.SDK.Schema
{
    internal static class Definition
    {
        /// <summary>
        /// Every Field in this class is tied to this name.
        /// </summary>
        internal const string DatabaseTableName = "Definition";
		
        public static readonly Field ID = new Field(DatabaseTableName, "ID", SqlDbType.Int, typeof(int), false, false, true);
        /// <summary>
        /// DefinitionCategoryID is the only column here with the middle flag set.
        /// </summary>
        public static readonly Field DefinitionCategoryID = new Field(DatabaseTableName, "DefinitionCategoryID", SqlDbType.Int, typeof(int), false, true, false);
        /// <summary>
        /// A SQL bit column is paired with the .NET bool type.
        /// </summary>
        public static readonly Field IsActive = new Field(DatabaseTableName, "IsActive", SqlDbType.Bit, typeof(bool), false, false, false);
        public static readonly Field DisplayOrder = new Field(DatabaseTableName, "DisplayOrder", SqlDbType.Int, typeof(int), false, false, false);
        /// <summary>
        /// Description allows 60 characters, while ShortDescription allows 12.
        /// </summary>
        public static readonly Field Description = new Field(DatabaseTableName, "Description", SqlDbType.NVarChar, typeof(string), 60, true, false, false);
        public static readonly Field ShortDescription = new Field(DatabaseTableName, "ShortDescription", SqlDbType.NVarChar, typeof(string), 12, true, false, false);
        /// <summary>
        /// Value1 is the NText column, with length 1073741823, while Value2 to Value4 are NVarChar
        /// with length 60.
        /// </summary>
        public static readonly Field Value1 = new Field(DatabaseTableName, "Value1", SqlDbType.NText, typeof(string), 1073741823, true, false, false);
        public static readonly Field Value2 = new Field(DatabaseTableName, "Value2", SqlDbType.NVarChar, typeof(string), 60, true, false, false);
        public static readonly Field Value3 = new Field(DatabaseTableName, "Value3", SqlDbType.NVarChar, typeof(string), 60, true, false, false);
        public static readonly Field Value4 = new Field(DatabaseTableName, "Value4", SqlDbType.NVarChar, typeof(string), 60, true, false, false);
        /// <summary>
        /// ColorValue is stored as an int, with the first flag true like the other optional-looking
        /// columns.
        /// </summary>
        public static readonly Field ColorValue = new Field(DatabaseTableName, "ColorValue", SqlDbType.Int, typeof(int), true, false, false);	
        public static readonly Field DateCreated = new Field(DatabaseTableName, "DateCreated", SqlDbType.DateTime, typeof(DateTime), false, false, false);
        public static readonly Field LastUpdated = new Field(DatabaseTableName, "LastUpdated", SqlDbType.DateTime, typeof(DateTime), true, false, false);
        public static readonly Field DBRowVersion = new Field(DatabaseTableName, "DBRowVersion", SqlDbType.Timestamp, typeof(byte[]), false, false, false);
    }
}
