/*
 * Describes one result column, whether it comes from a table or only from a query, as a set of
 * readonly values: table, name, SQL type, CLR type, length, nullability and key membership. Every
 * shorter constructor chains to the eight-argument one, which assigns all fields, so the initial
 * values written on the fields are always replaced. CompoundName joins the table and column names
 * when a table name is present.
 */
using System;
using System.Data;

namespace TORSATRA.Framework.SDK.Schema
{
	/// <summary>
	/// This class represents a strongly-typed version of a column (field) in a table (database).  This
	/// class can also represent a subquery type result column that is not really in a table but
	/// exists as a result query column.
	/// </summary>
	internal class Field
	{
		/// <summary>
		/// Empty when the column is not tied to a table, and CompoundName then returns Name alone.
		/// </summary>
		internal readonly string TableName = string.Empty;
		internal readonly string Name = string.Empty;
		internal readonly SqlDbType SqlDbType = SqlDbType.NVarChar;
		internal readonly int Length = 0;
        /// <summary>
        /// Left null by the overloads that take no Type argument.
        /// </summary>
        internal readonly Type Type;
        /// <summary>
        /// Nullable by default, and only the overloads with an allowDBNull argument can set it to
        /// false.
        /// </summary>
        internal readonly bool AllowDBNull = true;
		/// <summary>
		/// Only the overloads with isForeignKeyMember and isPrimaryKeyMember arguments set these
		/// two flags, and every other overload passes false.
		/// </summary>
		internal readonly bool IsForeignKeyMember;
		internal readonly bool IsPrimaryKeyMember;

		/// <summary>
		/// Stores each argument as given without any checks, so a null tableName is kept as null.
		/// </summary>
		internal Field(string tableName, string name, SqlDbType sqlDbType, Type type, int length, bool allowDBNull, bool isForeignKeyMember, bool isPrimaryKeyMember)
		{
			TableName = tableName;
			Name = name;
			Length = length;
			SqlDbType = sqlDbType;
			Type = type;
			AllowDBNull = allowDBNull;
			IsForeignKeyMember = isForeignKeyMember;
			IsPrimaryKeyMember = isPrimaryKeyMember;
		}

		internal Field(string tableName, string name, SqlDbType sqlDbType, int length) :
			this(tableName, name, sqlDbType, null, length, true, false, false) {}

		internal Field(string tableName, string name, SqlDbType sqlDbType) :
			this(tableName, name, sqlDbType, null, 0, true, false, false) {}

        internal Field(string tableName, string name, SqlDbType sqlDbType, Type type) :
            this(tableName, name, sqlDbType, type, 0, true, false, false) { }

        internal Field(string tableName, string name, SqlDbType sqlDbType, Type type, bool allowDBNull) :
            this(tableName, name, sqlDbType, type, 0, allowDBNull, false, false) { }

        internal Field(string tableName, string name, SqlDbType sqlDbType, Type type, int length, bool allowDBNull) :
            this(tableName, name, sqlDbType, type, length, allowDBNull, false, false) { }

        internal Field(string tableName, string name, SqlDbType sqlDbType, Type type, bool allowDBNull, bool isForeignKeyMember, bool isPrimaryKeyMember) :
            this(tableName, name, sqlDbType, type, 0, allowDBNull, isForeignKeyMember, isPrimaryKeyMember) { }       

        /// <summary>
        /// Overloads without a SqlDbType argument default it to NVarChar.
        /// </summary>
        internal Field(string tableName, string name, Type type, int length) :
            this(tableName, name, SqlDbType.NVarChar, type, length, true, false, false) { }

        internal Field(string tableName, string name, Type type) :
            this(tableName, name, SqlDbType.NVarChar, type, 0, true, false, false) { }

        /// <summary>
        /// Overloads without a tableName argument pass string.Empty, so the field is treated as not
        /// bound to a table.
        /// </summary>
        internal Field(string name, SqlDbType sqlDbType, int length) :
			this(string.Empty, name, sqlDbType, null, length, true, false, false) {}

		internal Field(string name, SqlDbType sqlDbType) :
			this(string.Empty, name, sqlDbType, null, 0, true, false, false) {}

        internal Field(string name, SqlDbType sqlDbType, Type type) :
            this(string.Empty, name, sqlDbType, type, 0, true, false, false) { }

        internal Field(string name, Type type, int length) :
            this(string.Empty, name, SqlDbType.NVarChar, type, length, true, false, false) { }

        internal Field(string name, Type type) :
            this(string.Empty, name, SqlDbType.NVarChar, type, 0, true, false, false) { }

        internal Field(string name, SqlDbType sqlDbType, Type type, int length) :
            this(string.Empty, name, sqlDbType, type, length, true, false, false) { }

		internal string CompoundName
		{
			get
			{
				// A null TableName fails this equality test, so CompoundName yields "." + Name
				// instead of the bare name.
				if (TableName == string.Empty)
				{
					return Name;
				}
				else
				{
					// For example, TableName "Employee" and Name "ID" give "Employee.ID".
					return TableName + "." + Name;
				}
			}
		}
	}
}
