/*
 * Describes one database column as an immutable record: owning table name, column name, SQL type,
 * an optional CLR type, length, nullability and key membership. Every constructor chains to the
 * eight-argument one. Omitted values become NVarChar, a null Type, length 0, nullable and not part
 * of any key. CompoundName joins the table and column names with a dot when a table name is
 * present.
 */
using System;
using System.Data;
using System.Xml.Schema;
using System.Xml.Serialization;
using TORSATRA.Framework;

namespace TORSATRA.Framework.Schema
{
	internal class Field
	{
		public readonly String TableName = String.Empty;
		public readonly String Name = String.Empty;
		public readonly Int32 Length;
		public readonly SqlDbType SqlDbType = SqlDbType.NVarChar;
		public readonly Type Type;
		public readonly Boolean AllowDBNull = true;
		public readonly Boolean IsForeignKeyMember;
		public readonly Boolean IsPrimaryKeyMember;

		/// <summary>
		/// Every overload ends here, so the field initializers above are always overwritten.
		/// Defaults must be changed in the chained overloads, not in the initializers.
		/// </summary>
		public Field(String tableName, String name, SqlDbType sqlDbType, Type type, Int32 length, Boolean allowDBNull, Boolean isForeignKeyMember, Boolean isPrimaryKeyMember)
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

		public Field(String tableName, String name, SqlDbType sqlDbType, Int32 length) : this(tableName, name, sqlDbType, null, length, true, false, false) {}
		public Field(String tableName, String name, SqlDbType sqlDbType) : this(tableName, name, sqlDbType, null, 0, true, false, false) {}
		public Field(String tableName, String name, SqlDbType sqlDbType, Type type) : this(tableName, name, sqlDbType, type, 0, true, false, false) {}
		public Field(String tableName, String name, SqlDbType sqlDbType, Type type, Boolean allowDBNull, Boolean isForeignKeyMember, Boolean isPrimaryKeyMember) : this(tableName, name, sqlDbType, type, 0, allowDBNull, isForeignKeyMember, isPrimaryKeyMember) {}

		public Field(String tableName, String name, Type type, Int32 length) : this(tableName, name, SqlDbType.NVarChar, type, length, true, false, false) {}
		public Field(String tableName, String name, Type type): this(tableName, name, SqlDbType.NVarChar, type, 0, true, false, false) {}

		/// <summary>
		/// Overloads without a table name pass String.Empty, which makes CompoundName return the
		/// bare column name.
		/// </summary>
		public Field(String name, SqlDbType sqlDbType, Int32 length) : this(String.Empty, name, sqlDbType, null, length, true, false, false) {}
		public Field(String name, SqlDbType sqlDbType) : this(String.Empty, name, sqlDbType, null, 0, true, false, false) {}
		public Field(String name, SqlDbType sqlDbType, Type type) : this(String.Empty, name, sqlDbType, type, 0, true, false, false) {}

		public Field(String name, Type type, Int32 length) : this(String.Empty, name, SqlDbType.NVarChar, type, length, true, false, false) {}
		public Field(String name, Type type) : this(String.Empty, name, SqlDbType.NVarChar, type, 0, true, false, false) {}

		public Field(String name, SqlDbType sqlDbType, Type type, Int32 length) : this(String.Empty, name, sqlDbType, type, length, true, false, false) {}

		public String CompoundName
		{
			get
			{
				// Example: TableName "Orders" and Name "Id" give "Orders.Id"; an empty TableName
				// gives just "Id".
				if (TableName == String.Empty)
				{
					return Name;
				}
				else
				{
					return TableName + "." + Name;
				}
			}
		}

	}
}
