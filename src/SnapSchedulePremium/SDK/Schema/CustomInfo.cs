/*
 * Declares the columns of the CustomInfo table as static Field descriptors, each built from the
 * table name, the column name, the SQL Server column type, the matching .NET type and three
 * trailing flags. The table offers fixed numbered slots: ten text, five date, five number and five
 * checkbox columns. These sit next to an integer ID and columns for creation time, last update and
 * row version. Nothing here touches a database; the class only holds these descriptors.
 */
namespace TORSATRA.SnapSchedulePremium.SDK.Schema {
    using TORSATRA.Framework.SDK.Schema;

    using System;
    using System.Data;

    internal static class CustomInfo {
        /// <summary>
        /// Passed as the first argument of every Field below, so each descriptor carries the table
        /// it belongs to and renaming the table needs only this constant.
        /// </summary>
        internal const string DatabaseTableName = "CustomInfo";
        /// <summary>
        /// ID is the only field in this class whose last flag is true; its other two flags are
        /// false.
        /// </summary>
        public static readonly Field ID = new Field(DatabaseTableName, "ID", SqlDbType.Int, typeof(Int32), false, false, true);

        /// <summary>
        /// Each text slot passes one extra argument, 256, which the non-text fields leave out, and
        /// sets its first flag to true.
        /// </summary>
        public static readonly Field CustomText1 = new Field(DatabaseTableName, "CustomText1", SqlDbType.NVarChar, typeof(string), 256, true, false, false);
        public static readonly Field CustomText2 = new Field(DatabaseTableName, "CustomText2", SqlDbType.NVarChar, typeof(string), 256, true, false, false);
        public static readonly Field CustomText3 = new Field(DatabaseTableName, "CustomText3", SqlDbType.NVarChar, typeof(string), 256, true, false, false);
        public static readonly Field CustomText4 = new Field(DatabaseTableName, "CustomText4", SqlDbType.NVarChar, typeof(string), 256, true, false, false);
        public static readonly Field CustomText5 = new Field(DatabaseTableName, "CustomText5", SqlDbType.NVarChar, typeof(string), 256, true, false, false);
        public static readonly Field CustomText6 = new Field(DatabaseTableName, "CustomText6", SqlDbType.NVarChar, typeof(string), 256, true, false, false);
        public static readonly Field CustomText7 = new Field(DatabaseTableName, "CustomText7", SqlDbType.NVarChar, typeof(string), 256, true, false, false);
        public static readonly Field CustomText8 = new Field(DatabaseTableName, "CustomText8", SqlDbType.NVarChar, typeof(string), 256, true, false, false);
        public static readonly Field CustomText9 = new Field(DatabaseTableName, "CustomText9", SqlDbType.NVarChar, typeof(string), 256, true, false, false);
        public static readonly Field CustomText10 = new Field(DatabaseTableName, "CustomText10", SqlDbType.NVarChar, typeof(string), 256, true, false, false);
        /// <summary>
        /// SQL Server DateTime maps to System.DateTime; the date, number and text slots all set the
        /// first flag, unlike the checkboxes.
        /// </summary>
        public static readonly Field CustomDate1 = new Field(DatabaseTableName, "CustomDate1", SqlDbType.DateTime, typeof(DateTime), true, false, false);
        public static readonly Field CustomDate2 = new Field(DatabaseTableName, "CustomDate2", SqlDbType.DateTime, typeof(DateTime), true, false, false);
        public static readonly Field CustomDate3 = new Field(DatabaseTableName, "CustomDate3", SqlDbType.DateTime, typeof(DateTime), true, false, false);
        public static readonly Field CustomDate4 = new Field(DatabaseTableName, "CustomDate4", SqlDbType.DateTime, typeof(DateTime), true, false, false);
        public static readonly Field CustomDate5 = new Field(DatabaseTableName, "CustomDate5", SqlDbType.DateTime, typeof(DateTime), true, false, false);
        /// <summary>
        /// SqlDbType.Float is SQL Server's 8-byte float, so values come back as double rather than
        /// decimal, and amounts such as 0.1 are held as binary approximations.
        /// </summary>
        public static readonly Field CustomNumber1 = new Field(DatabaseTableName, "CustomNumber1", SqlDbType.Float, typeof(double), true, false, false);
        public static readonly Field CustomNumber2 = new Field(DatabaseTableName, "CustomNumber2", SqlDbType.Float, typeof(double), true, false, false);
        public static readonly Field CustomNumber3 = new Field(DatabaseTableName, "CustomNumber3", SqlDbType.Float, typeof(double), true, false, false);
        public static readonly Field CustomNumber4 = new Field(DatabaseTableName, "CustomNumber4", SqlDbType.Float, typeof(double), true, false, false);
        public static readonly Field CustomNumber5 = new Field(DatabaseTableName, "CustomNumber5", SqlDbType.Float, typeof(double), true, false, false);
        /// <summary>
        /// The checkbox slots map Bit to bool and pass false for all three flags, the same flags
        /// DateCreated and DBRowVersion use.
        /// </summary>
        public static readonly Field CustomCheckBox1 = new Field(DatabaseTableName, "CustomCheckBox1", SqlDbType.Bit, typeof(bool), false, false, false);
        public static readonly Field CustomCheckBox2 = new Field(DatabaseTableName, "CustomCheckBox2", SqlDbType.Bit, typeof(bool), false, false, false);
        public static readonly Field CustomCheckBox3 = new Field(DatabaseTableName, "CustomCheckBox3", SqlDbType.Bit, typeof(bool), false, false, false);
        public static readonly Field CustomCheckBox4 = new Field(DatabaseTableName, "CustomCheckBox4", SqlDbType.Bit, typeof(bool), false, false, false);
        public static readonly Field CustomCheckBox5 = new Field(DatabaseTableName, "CustomCheckBox5", SqlDbType.Bit, typeof(bool), false, false, false);
        /// <summary>
        /// DateCreated and LastUpdated share a type but differ in the first flag: false here, true
        /// on LastUpdated.
        /// </summary>
        public static readonly Field DateCreated = new Field(DatabaseTableName, "DateCreated", SqlDbType.DateTime, typeof(DateTime), false, false, false);
        public static readonly Field LastUpdated = new Field(DatabaseTableName, "LastUpdated", SqlDbType.DateTime, typeof(DateTime), true, false, false);
        /// <summary>
        /// SQL Server's timestamp type is a rowversion that the server replaces whenever the row
        /// changes and that can't be written directly, which is why it maps to a byte array.
        /// </summary>
        public static readonly Field DBRowVersion = new Field(DatabaseTableName, "DBRowVersion", SqlDbType.Timestamp, typeof(Byte[]), false, false, false);
    }
}
