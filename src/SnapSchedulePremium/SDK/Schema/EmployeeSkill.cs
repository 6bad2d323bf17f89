/*
 * Describes the columns of the EmployeeSkill table as static Field descriptors, each built once
 * with the table name, column name, SqlDbType, CLR type and three flags. The class is internal and
 * static, so code in this assembly reads the descriptors directly.
 */
using System;
using System.Data;
using TORSATRA.Framework.SDK.Schema;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedulePremium.SDK.Schema
{
    internal static class EmployeeSkill
    {
        internal const string DatabaseTableName = "EmployeeSkill";
        
        /// <summary>
        /// ID is the only descriptor here whose last flag is true; EmployeeID and Skill_DefID are
        /// the only ones with the middle flag set.
        /// </summary>
        public static readonly Field ID = new Field(DatabaseTableName, "ID", SqlDbType.Int, typeof(Int32), false, false, true);
        public static readonly Field EmployeeID = new Field(DatabaseTableName, "EmployeeID", SqlDbType.Int, typeof(Int32), false, true, false);
        public static readonly Field Skill_DefID = new Field(DatabaseTableName, "Skill_DefID", SqlDbType.Int, typeof(Int32), false, true, false);
        public static readonly Field AcquisitionDate = new Field(DatabaseTableName, "AcquisitionDate", SqlDbType.DateTime, typeof(DateTime), true, false, false);
        public static readonly Field ExpirationDate = new Field(DatabaseTableName, "ExpirationDate", SqlDbType.DateTime, typeof(DateTime), true, false, false);
        public static readonly Field DateCreated = new Field(DatabaseTableName, "DateCreated", SqlDbType.DateTime, typeof(DateTime), false, false, false);
        public static readonly Field LastUpdated = new Field(DatabaseTableName, "LastUpdated", SqlDbType.DateTime, typeof(DateTime), true, false, false);
        /// <summary>
        /// SqlDbType.Timestamp is SQL Server's rowversion type, an eight-byte binary value, hence
        /// the byte[] CLR type.
        /// </summary>
        public static readonly Field DBRowVersion = new Field(DatabaseTableName, "DBRowVersion", SqlDbType.Timestamp, typeof(byte[]), false, false, false);
   }
}
