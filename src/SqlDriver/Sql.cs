/*
 * Maps typed values between the application's schema fields and SQL Server, and builds and
 * reshapes ADO.NET tables. Every database call goes through a single ConnectionManager, which is
 * created on first use and whose failure events are re-raised as static events here. The
 * SetParameter family adds typed command parameters, and the Write family stores the same values
 * in DataRow cells. Both use the same sentinel rules: zero foreign keys, dates at or before
 * NullDate, NullTime, null images or blobs and Color.Empty become DBNull or are clamped. The Read
 * family maps DBNull back to those sentinels. AddColumn builds columns whose storage types match
 * what Write stores, and GroupBy, MergeTables and CreateTableJoin combine tables in memory.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

using TORSATRA.Framework.Schema;
using TORSATRA.Framework;

namespace TORSATRA.SqlDriver {
    static class Sql {
        /// <summary>
        /// Sentinel for "no date", one day before MinDate. Values at or before it become DBNull in
        /// nullable fields, and ReadDateTime returns it for DBNull.
        /// </summary>
        internal static readonly DateTime NullDate = new DateTime(1752, 12, 31);
        /// <summary>
        /// Earliest date that is stored. It is also the replacement for a null date in a field that
        /// does not allow DBNull, because SQL Server's datetime type starts at 1753-01-01.
        /// </summary>
        internal static readonly DateTime MinDate = new DateTime(1753, 1, 1);
        /// <summary>
        /// Upper clamp for stored dates; later values are replaced by it.
        /// </summary>
        internal static readonly DateTime MaxDate = new DateTime(9998, 12, 31);
        /// <summary>
        /// Time-of-day values are stored as BaseDate plus the TimeSpan and read back by subtracting
        /// it. For example, 02:30 is stored as 1900-01-01 02:30.
        /// </summary>
        internal static readonly DateTime BaseDate = new DateTime(1900, 1, 1);
        /// <summary>
        /// Sentinel for "no time". Nothing is smaller than TimeSpan.MinValue, so the "&lt;=
        /// NullTime" test matches only this value.
        /// </summary>
        internal static readonly TimeSpan NullTime = TimeSpan.MinValue;

        /// <summary>
        /// Created lazily by the ConnectionManager property; nothing else here assigns it.
        /// </summary>
        static ConnectionManager connectionManager = null;
        #region handle transaction events

        /// <summary>
        /// Raised with the manager's own sender and arguments whenever the shared ConnectionManager
        /// reports a connection failure.
        /// </summary>
        internal static event ConnectionFailedHandler ConnectionFailed;

        internal static event ExecuteFailedHandler ExecuteFailed;

        /// <summary>
        /// Single access point to the shared manager. All wrapper and execute methods below go
        /// through it, so the first call of any of them creates the manager and wires its events.
        /// </summary>
        internal static ConnectionManager ConnectionManager {
            get {
                if ( connectionManager == null) { 
                    connectionManager = new ConnectionManager();
                    // The handlers are attached only when the manager is created, so each failure
                    // is forwarded exactly once, however often the property is read.
                    connectionManager.ConnectionFailed += new ConnectionFailedHandler(connectionManager_ConnectionFailed);
                    connectionManager.ExecuteFailed    += new ExecuteFailedHandler(connectionManager_ExecuteFailed);
                }
                return connectionManager;
            }
        }

        /// <summary>
        /// Re-raises the manager's event to subscribers of Sql.ExecuteFailed. If there are no
        /// subscribers, the event is dropped.
        /// </summary>
        private static void connectionManager_ExecuteFailed(object sender, ExecuteFailedEventArgs e) {
            if ( ExecuteFailed != null ) 
                ExecuteFailed(sender, e);
        }

        /// <summary>
        /// Re-raises the manager's event to subscribers of Sql.ConnectionFailed. If there are no
        /// subscribers, the event is dropped.
        /// </summary>
        private static void connectionManager_ConnectionFailed(object sender, ConnectionFailedEventArgs e) {
            if ( ConnectionFailed != null )
                ConnectionFailed(sender, e);
        }
        #endregion

        #region minimal function wrapper returns
        /// <summary>
        /// Thin pass-throughs to the shared manager. Calling them creates the manager on first use.
        /// </summary>
        internal static ConnectionWrapper GetConnection() {
            return ConnectionManager.GetConnection();
        }

        internal static SqlConnection GetAsyncConnection() {
            return ConnectionManager.GetAsyncConnection();
        }

        internal static void ReleaseConnection() {
            ConnectionManager.ReleaseConnection();
        }

        /// <summary>
        /// The command can be bound either to a ConnectionWrapper from GetConnection or to a raw
        /// SqlConnection, such as the one GetAsyncConnection returns.
        /// </summary>
        internal static CommandWrapper CreateCommand(string SQL, ConnectionWrapper connectionWrapper) {
            return new CommandWrapper(SQL, connectionWrapper);
        }
        internal static CommandWrapper CreateCommand(string SQL, SqlConnection connection) {
            return new CommandWrapper(SQL, connection);
        }
        internal static AdapterWrapper CreateAdapter(DataTable dataTable) {
            return new AdapterWrapper(dataTable);
        }
        #endregion

        #region credential accessors
        /// <summary>
        /// Each read fetches a connection and disposes it through using, so reading the server or
        /// database name costs one GetConnection call.
        /// </summary>
        internal static string ServerName {
            get {
                string ret = string.Empty;
                using ( ConnectionWrapper connectionWrapper = GetConnection() )
                    ret = connectionWrapper.DataSource;
                return ret;
            }
        }

        internal static string DatabaseName {
            get {
                string ret = string.Empty;
                using ( ConnectionWrapper connectionWrapper = GetConnection() )
                    ret = connectionWrapper.Database;
                return ret;
            }
        }

        /// <summary>
        /// Each call builds a new TransactionWrapper over the same shared manager.
        /// </summary>
        internal static TransactionWrapper GetTransaction() {
            return new TransactionWrapper(ConnectionManager);
        }

        #endregion

        #region safe wrapped execution returns
        /// <summary>
        /// Execution is delegated to the manager. The bool methods return its result, and Execute
        /// and ExecuteInsert pass out the affected row count or new ID that it supplies.
        /// </summary>
        internal static DataSet ExecuteDataSet(CommandWrapper commandWrapper) {
            return ConnectionManager.ExecuteDataSet(commandWrapper);
        }
        internal static AsyncManager ExecuteDataSetAsync(CommandWrapper commandWrapper) 
        {
            return ConnectionManager.ExecuteDataSetAsync(commandWrapper);
        }
        internal static bool Execute(CommandWrapper commandWrapper, out int rowsAffected) {
            return ConnectionManager.Execute(commandWrapper, out rowsAffected);
        }

        internal static bool ExecuteInsert(CommandWrapper commandWrapper, out int newID) {
            return ConnectionManager.ExecuteInsert(commandWrapper, out newID);
        }

        internal static bool ExecuteAdapter(AdapterWrapper adapterWrapper) {
            return ConnectionManager.ExecuteAdapter(adapterWrapper);
        }

        /// <summary>
        /// The getter returns true on every call, and the setter discards the assigned value.
        /// </summary>
        internal static bool IsDirty {
            get { return true; }
            set { }
        }
        #endregion

        #region SetParameter family
        /// <summary>
        /// Dispatch is on the exact runtime type, except that any Image subclass such as Bitmap
        /// matches the Image branch; a null value throws on GetType before any branch runs.
        /// </summary>
        internal static void SetObjectParameter(CommandWrapper commandWrapper, string parameterName, Field field,
            object value) {
            // A short is widened to int, so it passes through the int overload and its foreign-key
            // zero rule. Any type without a branch, Guid included, ends in
            // ArgumentValidation.Fail.
            if ( value.GetType() == typeof(int) )
                SetParameter( commandWrapper, parameterName, field, (int)value);
            else if ( value.GetType() == typeof(string) ) 
                SetParameter( commandWrapper, parameterName, field, (string)value);
            else if ( value.GetType() == typeof(double) )
                SetParameter( commandWrapper, parameterName, field, (double)value);
            else if ( value.GetType() == typeof(DateTime) )
                SetParameter( commandWrapper, parameterName, field, (DateTime)value);
            else if ( value.GetType() == typeof(TimeSpan) )
                SetParameter( commandWrapper, parameterName, field, (TimeSpan)value);
            else if ( value.GetType() == typeof(bool) )
                SetParameter( commandWrapper, parameterName, field, (bool)value);
            else if ( value.GetType() == typeof(byte[]) )
                SetParameter( commandWrapper, parameterName, field, (byte[])value);
            else if ( value.GetType() == typeof(decimal) ) 
                SetParameter( commandWrapper, parameterName, field, (decimal)value);
            else if ( value is Image )
                SetParameter( commandWrapper, parameterName, field, (Image)value);
            else if ( value.GetType() == typeof(Color) )
                SetParameter(commandWrapper, parameterName, field, (Color)value);
            else if ( value.GetType() == typeof(long) )
                SetParameter(commandWrapper, parameterName, field, (long)value);
            else if ( value.GetType() == typeof(short) )
                SetParameter(commandWrapper, parameterName, field, (int)(short)value);
            else 
                ArgumentValidation.Fail("Invalid object type for SQL parameter");
        }


        /// <summary>
        /// A zero in a nullable foreign-key field is sent as DBNull, so 0 means "no reference".
        /// ReadInt maps DBNull back to 0. Zero in any other int field is sent as 0.
        /// </summary>
        internal static void SetParameter(CommandWrapper commandWrapper, string parameterName,
            Field field, int value) {
            if ( field.AllowDBNull && field.IsForeignKeyMember && value == 0 ) {
                commandWrapper.AddParameter( parameterName, field.SqlDbType ).Value
                    = DBNull.Value;
            } else {
                commandWrapper.AddParameter( parameterName, field.SqlDbType ).Value
                    = value;
            }
        }

        internal static void SetParameter(CommandWrapper commandWrapper, string parameterName,
            Field field, long value) {
            commandWrapper.AddParameter( parameterName, field.SqlDbType ).Value
                = value;
        }

        /// <summary>
        /// Null becomes an empty string, so a string parameter is never sent as DBNull.
        /// </summary>
        internal static void SetParameter(CommandWrapper commandWrapper, string parameterName,
            Field field, string value) {
            if (value == null) {
                value = string.Empty;
            }
            // Values longer than a positive field length are cut to that length. For example, with
            // Length 5, "abcdefg" becomes "abcde". A length of 0 or less means no limit.
            if ( field.Length > 0 && value.Length > field.Length )
                value = value.Remove( field.Length );
            // The parameter size is the field length, which matches the truncation above.
            commandWrapper.AddParameter( parameterName, field.SqlDbType, field.Length ).Value
                = value;
        }

        internal static void SetParameter(CommandWrapper commandWrapper, string parameterName,
            Field field, double value) {
            commandWrapper.AddParameter( parameterName, field.SqlDbType ).Value
                = value;
        }

        /// <summary>
        /// The date is sent as DBNull or clamped into the range MinDate to MaxDate, in the same way
        /// as Write(DateTime).
        /// </summary>
        internal static void SetParameter(CommandWrapper commandWrapper, string parameterName,
            Field field, DateTime value) {
            // Covers DateTime.MinValue and the NullDate sentinel. A non-nullable field gets
            // MinDate instead of DBNull.
            if ( value <= NullDate ) {
                if ( field.AllowDBNull )
                    commandWrapper.AddParameter( parameterName, field.SqlDbType ).Value
                        = DBNull.Value;
                else
                    commandWrapper.AddParameter( parameterName, field.SqlDbType ).Value
                        = MinDate;
                return;
            } else if ( value < MinDate ) {
                // This branch is reached only by times later in the day on 1752-12-31, which are
                // above NullDate but below MinDate. They are raised to MinDate.
                commandWrapper.AddParameter( parameterName, field.SqlDbType ).Value
                    = MinDate;
                return;
            } else if ( value > MaxDate ) {
                // For example, 9999-06-01 is sent as MaxDate, 9998-12-31.
                commandWrapper.AddParameter( parameterName, field.SqlDbType ).Value
                    = MaxDate;
                return;
            }
            commandWrapper.AddParameter( parameterName, field.SqlDbType ).Value
                = value;
        }

        internal static void SetParameter(CommandWrapper commandWrapper, string parameterName,
            Field field, TimeSpan value) {
            // NullTime in a nullable field is sent as DBNull, and ReadTime returns NullTime again
            // for it.
            if ( field.AllowDBNull && value <= NullTime ) {
                commandWrapper.AddParameter( parameterName, field.SqlDbType ).Value
                    = DBNull.Value;
            } else {
                // The time is encoded as a datetime on BaseDate. For example, 08:15 becomes
                // 1900-01-01 08:15.
                commandWrapper.AddParameter( parameterName, field.SqlDbType ).Value
                    = BaseDate + value;
            }
        }

        /// <summary>
        /// Guid.Empty in a nullable field is sent as DBNull, and ReadGuid maps DBNull back to
        /// Guid.Empty.
        /// </summary>
        internal static void SetParameter(CommandWrapper commandWrapper, string parameterName,
            Field field, Guid value) {
            if ( field.AllowDBNull && value == Guid.Empty ) {
                commandWrapper.AddParameter( parameterName, field.SqlDbType ).Value
                    = DBNull.Value;
            } else {
                commandWrapper.AddParameter( parameterName, field.SqlDbType ).Value
                    = value;
            }
        }

        internal static void SetParameter(CommandWrapper commandWrapper, string parameterName,
            Field field, bool value) {
            commandWrapper.AddParameter( parameterName, field.SqlDbType ).Value
                = value;
        }

        /// <summary>
        /// A null array is sent as DBNull only when the field allows it. Otherwise the null is
        /// passed to the parameter as it is.
        /// </summary>
        internal static void SetParameter(CommandWrapper commandWrapper, string parameterName,
            Field field, byte[] value) {
            if ( field.AllowDBNull && value == null ) {
                commandWrapper.AddParameter( parameterName, field.SqlDbType ).Value =
                    DBNull.Value;
            } else {
                commandWrapper.AddParameter( parameterName, field.SqlDbType ).Value
                    = value;
            }
        }

        internal static void SetParameter(CommandWrapper commandWrapper, string parameterName,
            Field field, decimal value) {
            commandWrapper.AddParameter( parameterName, field.SqlDbType ).Value
                = value;
        }

        /// <summary>
        /// The image is serialized to bytes. A null image becomes DBNull when the field allows it.
        /// </summary>
        internal static void SetParameter(CommandWrapper commandWrapper, string parameterName,
            Field field, Image value) {
            if ( field.AllowDBNull && value == null ) {
                commandWrapper.AddParameter( parameterName, field.SqlDbType ).Value =
                    DBNull.Value;
            } else {
                // A null image for a non-nullable field is passed to CheckNull, and no parameter
                // is added in this branch.
                if ( value == null ) {
                    ArgumentValidation.CheckNull( value, "value" );
                } else {
                    MemoryStream stream = new MemoryStream();
                    // An in-memory bitmap is saved as BMP, because MemoryBmp is not a file format
                    // that Save can encode. Other images keep the format they were loaded from.
                    if ( value.RawFormat.Guid == ImageFormat.MemoryBmp.Guid )
                        value.Save( stream, ImageFormat.Bmp );
                    else
                        value.Save( stream, value.RawFormat );
                    // ToArray returns only the bytes written to the stream.
                    byte[] bitMapArray = stream.ToArray();
                    // The bytes have already been copied out, so closing the stream does not
                    // affect the parameter value.
                    stream.Close();
                    commandWrapper.AddParameter( parameterName, field.SqlDbType ).Value
                        = bitMapArray;
                }
            }
        }

        /// <summary>
        /// A color is stored as its 32-bit ARGB int, and ReadColor rebuilds it with Color.FromArgb.
        /// Color.Empty in a nullable field becomes DBNull.
        /// </summary>
        internal static void SetParameter(CommandWrapper commandWrapper, string parameterName,
            Field field, Color value) {
            if ( field.AllowDBNull && value == Color.Empty ) {
                commandWrapper.AddParameter( parameterName, field.SqlDbType ).Value
                    = DBNull.Value;
            } else {
                commandWrapper.AddParameter( parameterName, field.SqlDbType ).Value
                    = value.ToArgb();
            }
        }

        /// <summary>
        /// Binds the parameter to the DataRow column of the same field name, for use by an adapter,
        /// as an input parameter.
        /// </summary>
        internal static void SetParameterSourceColumn(CommandWrapper commandWrapper, string
            parameterName, Field field) {
            SetParameterSourceColumn(commandWrapper, parameterName, field, ParameterDirection.Input);
        }

        internal static void SetParameterSourceColumn(CommandWrapper commandWrapper, string
            parameterName, Field field, ParameterDirection direction) {
            // The parameter is created first and then looked up again by name, so parameterName
            // must be the exact key that AddParameter stored.
            commandWrapper.AddParameter( parameterName, field.SqlDbType ).SourceColumn
                = field.Name;
            // Input is the default direction of a new parameter, so only other directions are set
            // explicitly.
            if ( direction != ParameterDirection.Input )
                commandWrapper.Command.Parameters[parameterName].Direction = direction;
        }
        #endregion

        #region read field from schema
        /// <summary>
        /// The Field overloads check the declared field type through ArgumentValidation.CheckType
        /// and then read by column name. The name overloads skip that check.
        /// </summary>
        internal static string ReadString(DataRow row, Field field) {
            ArgumentValidation.CheckType( typeof( string ), field.Type, "Field" );
            return ReadString( row, field.Name );
        }

        internal static string ReadString(DataRow row, string fieldName) {
            // DBNull reads as an empty string, and any other value is converted with ToString.
            if ( row[fieldName] == DBNull.Value )
                return string.Empty;
            return row[fieldName].ToString();
        }

        internal static bool ReadBoolean(DataRow row, Field field) {
            ArgumentValidation.CheckType( typeof( bool ), field.Type, "Field" );
            return ReadBoolean( row, field.Name );
        }

        internal static bool ReadBoolean(DataRow row, string fieldName) {
            // DBNull reads as false. Other values must already be stored as bool for the cast to
            // succeed.
            if ( row[fieldName] == DBNull.Value )
                return false;
            return (bool)row[fieldName];
        }

        internal static double ReadDouble(DataRow row, Field field) {
            ArgumentValidation.CheckType( typeof( double ), field.Type, "Field" );
            // DBNull reads as 0, matching the column default that AddColumn sets for double
            // fields.
            if ( row[field.Name] == DBNull.Value )
                return 0;
            return (double)row[field.Name];
        }

        internal static int ReadInt(DataRow row, Field field) {
            // The row is read only when CheckType returns true. Otherwise the result is 0 and the
            // row is not touched.
            if (ArgumentValidation.CheckType(typeof(int), field.Type, "Field"))
                return ReadInt(row, field.Name);
            return 0;
        }

        internal static int ReadInt(DataRow row, string fieldName) {
            if ( row[fieldName] == DBNull.Value )
                return 0;
            // An unboxing cast needs the stored object to be exactly int. A short or long cell
            // would fail here even though its value fits.
            return (int)row[fieldName];
        }

        /// <summary>
        /// Same as ReadInt, but it reads the requested DataRowVersion, such as Original, so a value
        /// can be compared before and after an edit.
        /// </summary>
        internal static int ReadInt(DataRow row, Field field, DataRowVersion version) {
            if (ArgumentValidation.CheckType(typeof(int), field.Type, "Field"))
                if (row[field.Name, version] == DBNull.Value)
                    return 0;    
                else
                    return (int)row[field.Name, version];
            return 0;
        }

        /// <summary>
        /// The short read from the row is returned widened to int.
        /// </summary>
        internal static int ReadShortInt(DataRow row, Field field) {
            if ( ArgumentValidation.CheckType( typeof( short ), field.Type, "Field" ) )
                return ReadShortInt( row, field.Name );
            return 0;
        }

        internal static short ReadShortInt(DataRow row, string fieldName) {
            if ( row[fieldName] == DBNull.Value )
                return 0;
            return (short)row[fieldName];
        }

        internal static long ReadLong(DataRow row, Field field) {
            ArgumentValidation.CheckType( typeof( long ), field.Type, "Field" );
            if ( row[field.Name] == DBNull.Value )
                return 0L;
            return (long)row[field.Name];
        }

        /// <summary>
        /// DBNull reads as a zero decimal, the same value that AddColumn uses as the decimal
        /// default.
        /// </summary>
        internal static decimal ReadDecimal(DataRow row, string fieldName) {
            if ( row[fieldName] == DBNull.Value )
                return new decimal( 0.00 );
            return (decimal)row[fieldName];
        }

        internal static decimal ReadDecimal(DataRow row, Field field) {
            ArgumentValidation.CheckType( typeof( decimal ), field.Type, "Field" );
            return ReadDecimal(row, field.Name);
        }

        /// <summary>
        /// DBNull returns NullDate, so writing the result back to a nullable field gives DBNull
        /// again.
        /// </summary>
        internal static DateTime ReadDateTime(DataRow row, Field field) {
            ArgumentValidation.CheckType( typeof( DateTime ), field.Type, "Field" );
            if ( row[field.Name] == DBNull.Value )
                return NullDate;
            return (DateTime)row[field.Name];
        }

        /// <summary>
        /// The stored datetime is turned back into a TimeSpan by subtracting BaseDate. For example,
        /// 1900-01-01 02:30 becomes 02:30:00, and DBNull becomes NullTime.
        /// </summary>
        internal static TimeSpan ReadTime(DataRow row, Field field) {
            ArgumentValidation.CheckType( typeof( TimeSpan ), field.Type, "Field" );
            if ( row[field.Name] == DBNull.Value ) {
                return NullTime;
            }
            return ((DateTime)row[field.Name]).Subtract(BaseDate);
        }

        /// <summary>
        /// Row-version stamps are read as raw bytes with no field-type check. DBNull gives null.
        /// </summary>
        internal static byte[] ReadTimeStamp(DataRow row, Field field) {
            return ReadBinary( row, field );
        }

        /// <summary>
        /// DBNull returns Guid.Empty, which the Guid SetParameter turns back into DBNull for
        /// nullable fields.
        /// </summary>
        internal static Guid ReadGuid(DataRow row, Field field) {
            ArgumentValidation.CheckType( typeof( Guid ), field.Type, "Field" );
            if ( row[field.Name] == DBNull.Value ) {
                return Guid.Empty;
            }
            return (Guid)row[field.Name];
        }

        /// <summary>
        /// No type check is made here. DBNull gives null, and any other value must be a byte array.
        /// </summary>
        internal static byte[] ReadBinary(DataRow row, Field field) {
            if ( row[field.Name] == DBNull.Value ) {
                return null;
            }
            return (byte[])row[field.Name];
        }

        /// <summary>
        /// Decodes image bytes written by Write(Image) or the Image parameter. Both DBNull and an
        /// empty byte array give null.
        /// </summary>
        internal static Image ReadImage(DataRow row, Field field) {
            ArgumentValidation.CheckType( typeof( Image ), field.Type, "Field" );
            if ( row[field.Name] == DBNull.Value ) {
                return null;
            }
            Image image = null;
            byte[] bitMapArray = (byte[])row[field.Name];
            if ( bitMapArray.Length > 0 ) {
                // The stream is left open, because an image made by Image.FromStream needs its
                // stream while the image is in use.
                MemoryStream stream = new MemoryStream(bitMapArray);
                image = Image.FromStream(stream);
            }
            return image;
        }

        /// <summary>
        /// Same decoding as the Field overload, but without the field-type check.
        /// </summary>
        internal static Image ReadImage(DataRow row, string fieldName) {
            if ( row[fieldName] == DBNull.Value ) {
                return null;
            }
            Image image = null;
            byte[] bitMapArray = (byte[])row[fieldName];
            if ( bitMapArray.Length > 0 ) {
                MemoryStream stream = new MemoryStream(bitMapArray);
                image = Image.FromStream(stream);
            }
            return image;
        }

        /// <summary>
        /// Returns Color.Empty when the type check fails or the cell is DBNull. Otherwise the
        /// stored int is read as ARGB.
        /// </summary>
        internal static Color ReadColor(DataRow row, Field field) {
            if ( !ArgumentValidation.CheckType( typeof( Color ), field.Type, "Field" ) )
                return Color.Empty;
            if ( row[field.Name] == DBNull.Value )
                return Color.Empty;
            return Color.FromArgb((int)row[field.Name]);
        }

        /// <summary>
        /// Chooses the reader by the field's declared type and formats its result. DBNull is first
        /// mapped to that reader's sentinel, so a null date is formatted from NullDate. Other types
        /// go to Fail and leave the result empty.
        /// </summary>
        internal static string ReadStringFormatted(DataRow row, Field field) {
            string ret = string.Empty;
            if ( field.Type == typeof( string ) ) {
                ret = ReadString( row, field );
            } else if ( field.Type == typeof( double ) ) {
                ret = Formatter.FormatDouble( ReadDouble( row, field ) );
            } else if ( field.Type == typeof( int ) ) {
                ret = Formatter.FormatInteger( ReadInt( row, field ) );
            } else if ( field.Type == typeof( DateTime ) ) {
                ret = Formatter.FormatDateTime( ReadDateTime( row, field ) );
            } else if ( field.Type == typeof( TimeSpan ) ) {
                ret = Formatter.FormatTime( ReadTime( row, field ) );
            } else if ( field.Type == typeof( decimal ) ) {
                ret = Formatter.FormatDecimal( ReadDecimal( row, field ) );
            } else {
                ArgumentValidation.Fail( string.Format( "Unexpected field type {0} for field {1}.", field.Type.ToString(), field.CompoundName ) );
            }

            return ret;
        }
        #endregion

        #region Write to schema
        /// <summary>
        /// Writes the value with no type check, trimming or null mapping.
        /// </summary>
        internal static void Write(DataRow row, string fieldName, string value) {
            row[fieldName] = value;
        }

        internal static void Write(DataRow row, Field field, string value) {
            // Nothing is written when CheckType returns false, and the same holds for every
            // Field-based Write below.
            if ( ArgumentValidation.CheckType( typeof( string ), field.Type, "Field" ) ) {
                // Trimmed to the field length like the string parameter; unlike SetParameter a
                // null value is not replaced and is stored as DBNull.
                if ( field.Length > 0 && value != null && value.Length > field.Length )
                    value = value.Substring( 0, field.Length );
                row[field.Name] = value;
            }
        }

        internal static void Write(DataRow row, Field field, bool value) {
            if ( ArgumentValidation.CheckType( typeof( bool ), field.Type, "Field" ) ) {
                row[field.Name] = value;
            }
        }

        internal static void Write(DataRow row, Field field, double value) {
            if ( ArgumentValidation.CheckType( typeof( double ), field.Type, "Field" ) ) {
                row[field.Name] = value;
            }
        }

        internal static void Write(DataRow row, Field field, int value) {
            if ( ArgumentValidation.CheckType( typeof( int ), field.Type, "Field" ) ) {
                // Mirrors the int parameter rule: 0 in a nullable foreign-key field is stored as
                // DBNull.
                if ( field.AllowDBNull && field.IsForeignKeyMember && value == 0 ) {
                    row[field.Name] = DBNull.Value;
                } else {
                    row[field.Name] = value;
                }
            }
        }

        internal static void Write(DataRow row, Field field, short value) {
            if ( ArgumentValidation.CheckType( typeof( short ), field.Type, "Field" ) ) {
                row[field.Name] = value;
            }
        }

        internal static void Write(DataRow row, Field field, long value) {
            if ( ArgumentValidation.CheckType( typeof( long ), field.Type, "Field" ) ) {
                row[field.Name] = value;
            }
        }

        internal static void Write(DataRow row, Field field, decimal value) {
            if ( ArgumentValidation.CheckType( typeof( decimal ), field.Type, "Field" ) ) {
                row[field.Name] = value;
            }
        }

        /// <summary>
        /// Applies the same DBNull mapping and MinDate/MaxDate clamping as the DateTime
        /// SetParameter. For example, 0001-01-01 in a non-nullable field is stored as 1753-01-01.
        /// </summary>
        internal static void Write(DataRow row, Field field, DateTime value) {
            if ( ArgumentValidation.CheckType( typeof( DateTime ), field.Type, "Field" ) ) {
                if ( value <= NullDate ) {
                    if ( field.AllowDBNull ) {
                        row[field.Name] = DBNull.Value;
                    } else {
                        row[field.Name] = MinDate;
                    }
                    return;
                } else if ( value < MinDate ) {
                    row[field.Name] = MinDate;
                    return;
                } else if ( value > MaxDate ) {
                    row[field.Name] = MaxDate;
                    return;
                }
                row[field.Name] = value;
            }
        }

        internal static void Write(DataRow row, Field field, TimeSpan value) {
            if ( ArgumentValidation.CheckType( typeof( TimeSpan ), field.Type, "Field" ) ) {
                // Only the exact NullTime in a nullable field is stored as DBNull. Every other
                // value is stored as a datetime offset from BaseDate, which ReadTime reverses.
                if ( field.AllowDBNull && value == NullTime ) {
                    row[field.Name] = DBNull.Value;
                } else {
                    row[field.Name] = BaseDate + value;
                }
            }
        }

        /// <summary>
        /// Serializes the image with the same BMP-or-raw-format rule as the Image parameter, so
        /// ReadImage can decode either result.
        /// </summary>
        internal static void Write(DataRow row, Field field, Image value) {
            if ( ArgumentValidation.CheckType( typeof( Image ), field.Type, "Field" ) ) {
                if ( field.AllowDBNull && value == null ) {
                    row[field.Name] = DBNull.Value;
                } else {
                    if ( value == null ) {
                        // A null image for a non-nullable field is passed to CheckNull, and the
                        // cell is not written in this branch.
                        ArgumentValidation.CheckNull( value, "value" );
                    } else {
                        MemoryStream stream = new MemoryStream();
                        if ( value.RawFormat.Guid == ImageFormat.MemoryBmp.Guid )
                            value.Save( stream, ImageFormat.Bmp );
                        else
                            value.Save( stream, value.RawFormat );
                        // ToArray holds only the saved image data.
                        byte[] bitMapArray = stream.ToArray();
                        stream.Close();
                        row[field.Name] = bitMapArray;
                    }
                }
            }
        }

        /// <summary>
        /// The color is stored as its ARGB int in the int column that AddColumn creates for Color
        /// fields.
        /// </summary>
        internal static void Write(DataRow row, Field field, Color value) {
            if ( ArgumentValidation.CheckType( typeof( Color ), field.Type, "Field" ) ) {
                if ( field.AllowDBNull && value == Color.Empty ) {
                    row[field.Name] = DBNull.Value;
                } else {
                    row[field.Name] = value.ToArgb();
                }
            }
        }

        /// <summary>
        /// A null array becomes DBNull only in a nullable field. Otherwise it is assigned as it is.
        /// </summary>
        internal static void Write(DataRow row, Field field, byte[] value) {
            if ( ArgumentValidation.CheckType( typeof( byte[] ), field.Type, "Field" ) ) {
                if ( field.AllowDBNull && value == null ) {
                    row[field.Name] = DBNull.Value;
                } else {
                    row[field.Name] = value;
                }
            }
        }
        #endregion

        #region field descriptors
        /// <summary>
        /// Returns the first table, or null when the set has no tables.
        /// </summary>
        internal static DataTable GetSingleTable(DataSet dataSet) {
            ArgumentValidation.CheckNull( dataSet, "dataSet" );
            DataTable ret = null;
            if ( dataSet.Tables.Count > 0 ) 
                ret = dataSet.Tables[0];
            return ret;
        }

        internal static DataTable GetTable(DataSet dataSet, int tableIndex) {
            ArgumentValidation.CheckNull( dataSet, "dataSet" );
            DataTable ret = null;
            // An index outside the table list gives null rather than an exception. For example,
            // index 2 with two tables returns null.
            if ( tableIndex >= 0 && tableIndex < dataSet.Tables.Count ) 
                ret = dataSet.Tables[tableIndex];
            return ret;
        }

        /// <summary>
        /// Returns the first table's DefaultView, so filters and sorts set on it are shared with
        /// other users of that view.
        /// </summary>
        internal static DataView GetSingleView(DataSet dataSet) {
            ArgumentValidation.CheckNull( dataSet, "dataSet" );
            DataView ret = null;
            DataTable table = GetSingleTable(dataSet);
            if ( table != null )
                ret = table.DefaultView;
            return ret;
        }

        internal static DataRow GetSingleRow(DataSet dataSet) {
            ArgumentValidation.CheckNull( dataSet, "dataSet" );
            DataRow ret = null;
            DataTable table = GetSingleTable(dataSet);
            // A row is returned only when the first table has exactly one row. Zero rows or two or
            // more rows give null.
            if ( table != null && table.Rows.Count == 1 )
                ret = table.Rows[0];
            return ret;
        }

        /// <summary>
        /// Selects how CreateTableJoin treats unmatched rows. LeftJoin keeps every left row. Join
        /// drops left rows that have no right match. OuterJoin also appends right rows that have no
        /// left match.
        /// </summary>
        internal enum TableJoinType {
            LeftJoin,
            Join,
            OuterJoin
        }
        #endregion

        #region add columns from schema
        /// <summary>
        /// The column storage type follows what Write stores: TimeSpan as DateTime, Image as
        /// byte[], and Color as the int ARGB value.
        /// </summary>
        internal static void AddColumn(DataTable table, Field field) {
            Type type = field.Type;
            if ( field.Type == typeof( TimeSpan ) )
                type = typeof( DateTime );
            if ( field.Type == typeof( Image ) )
                type = typeof( byte[] );
            if ( field.Type == typeof( Color ) )
                type = typeof( int );

            DataColumn column = table.Columns.Add(field.Name, type);
            // New rows get 0, false, 0m, 0d or an empty string instead of DBNull for these types,
            // which matches what the Read methods return for DBNull. Other types keep a DBNull
            // default.
            if ( field.Type == typeof( int ) ) {
                column.DefaultValue = 0;
            } else if ( field.Type == typeof( bool ) ) {
                column.DefaultValue = false;
            } else if ( field.Type == typeof( decimal ) ) {
                column.DefaultValue = new decimal( 0.00 );
            } else if ( field.Type == typeof( double ) ) {
                column.DefaultValue = 0d;
            } else if ( field.Type == typeof( string ) ) {
                column.DefaultValue = string.Empty;
                // The string length limit is set on the column as well, so the DataTable rejects
                // longer values that bypass Write's trimming.
                if ( field.Length > 0 )
                    column.MaxLength = field.Length;
            }
        }

        /// <summary>
        /// These overloads create the column with field.Type directly and use the given default.
        /// They do not map storage types like the overload without a default.
        /// </summary>
        internal static void AddColumn(DataTable table, Field field, int defaultValue) {
            DataColumn column = table.Columns.Add(field.Name, field.Type);
            column.DefaultValue = defaultValue;
        }

        internal static void AddColumn(DataTable table, Field field, bool defaultValue) {
            DataColumn column = table.Columns.Add(field.Name, field.Type);
            column.DefaultValue = defaultValue;
        }

        internal static void AddColumn(DataTable table, Field field, string defaultValue) {
            DataColumn column = table.Columns.Add(field.Name, field.Type);
            if ( field.Length > 0 )
                column.MaxLength = field.Length;
            column.DefaultValue = defaultValue;
        }

        internal static void AddColumn(DataTable table, Field field, DateTime defaultValue) {
            DataColumn column = table.Columns.Add(field.Name, field.Type);
            column.DefaultValue = defaultValue;
        }

        /// <summary>
        /// The default is offset from BaseDate, the same base used for the values that Write
        /// stores.
        /// </summary>
        internal static void AddColumn(DataTable table, Field field, TimeSpan defaultValue) {
            // Stored as DateTime so that it matches Write(TimeSpan). For example, a default of
            // 00:30 becomes 1900-01-01 00:30.
            DataColumn column = 
                table.Columns.Add(field.Name, typeof(DateTime));
            column.DefaultValue = BaseDate.Add(defaultValue);
        }

        internal static void AddColumn(DataTable table, Field field, decimal defaultValue) {
            DataColumn column = table.Columns.Add(field.Name, field.Type);
            column.DefaultValue = defaultValue;
        }

        internal static void AddColumn(DataTable table, Field field, double defaultValue) {
            DataColumn column = table.Columns.Add(field.Name, field.Type);
            column.DefaultValue = defaultValue;
        }

        /// <summary>
        /// The column is held as int, matching the ARGB default and the values Write stores.
        /// </summary>
        internal static void AddColumn(DataTable table, Field field, Color defaultValue) {
            DataColumn column = table.Columns.Add(field.Name, typeof(int));
            column.DefaultValue = defaultValue.ToArgb();
        }
        #endregion

        #region grouping and merging
        /// <summary>
        /// Keeps the first row for each group value and adds the int, decimal and double sumFields
        /// of later rows into it. Other columns keep the first row's values. For example, the rows
        /// (A,2), (B,1) and (A,3) give (A,5) and (B,1).
        /// </summary>
        internal static DataTable GroupBy(DataTable rawTable, Field groupField, params Field[] sumFields) {
            Dictionary<object,DataRow> dict = new Dictionary<object,DataRow>();
            // Clone copies the schema only, so the output starts empty and rawTable is not
            // changed.
            DataTable outTable = rawTable.Clone();
            foreach ( DataRow r in rawTable.Rows ) {
                // Keys are compared with object equality, so every DBNull group value lands in a
                // single group.
                if ( dict.ContainsKey(r[groupField.Name]) == false ) {
                    DataRow newRow = outTable.Rows.Add(r.ItemArray);
                    dict.Add(newRow[groupField.Name], newRow);
                } else {
                    DataRow referencedRow = dict[r[groupField.Name]];
                    foreach ( Field f in sumFields ) {
                        if ( f.Type == typeof( int ) ) {
                            // Sums go through ReadInt, ReadDecimal and ReadDouble, so DBNull
                            // counts as 0. They are written back through Write, so an int total of
                            // 0 in a nullable foreign-key field is stored as DBNull.
                            Write(referencedRow, f, ReadInt(referencedRow, f) + ReadInt(r, f));
                        } else if ( f.Type == typeof( decimal ) ) {
                            Write(referencedRow, f, ReadDecimal(referencedRow, f) + ReadDecimal(r, f));
                        } else if ( f.Type == typeof( double ) ) {
                            Write(referencedRow, f, ReadDouble(referencedRow, f) + ReadDouble(r, f));
                        }
                    }
                }
            }
            return outTable;
        }

        /// <summary>
        /// Moves both tables into a new DataSet named with the Table and Table1 convention and
        /// links them by the given fields. parentTable must already belong to a DataSet.
        /// </summary>
        internal static DataSet MergeTables(DataTable parentTable, DataTable childTable, Field parentField, Field childField) {
            // A DataTable can belong to only one DataSet, so it is detached first. This clears
            // every table from that old set, not only this one.
            parentTable.DataSet.Tables.Clear();
            parentTable.TableName = "Table";
            
            if ( childTable.DataSet != null )
                childTable.DataSet.Tables.Clear();
            childTable.TableName = "Table1";

            DataSet dataSet = new DataSet();
            dataSet.Tables.Add(parentTable);
            dataSet.Tables.Add(childTable);

            // Adding the relation with its default constraints requires unique parent values and
            // child values that all have a matching parent row. Otherwise the Add throws.
            dataSet.Relations.Add(
                parentTable.Columns[parentField.Name],
                childTable.Columns[childField.Name]);

            return dataSet;
        }

        /// <summary>
        /// Returns a DataSet with one table, a copy of the left table widened with the right
        /// table's extra columns and filled from matching right rows according to joinType. Join
        /// fields are paired by index, so both arrays need the same length.
        /// </summary>
        internal static DataSet CreateTableJoin(Sql.TableJoinType joinType, 
            DataTable leftTable, DataTable rightTable, Field[] leftTableJoinFields, 
            Field[] rightTableJoinFields) {
            DataSet dataSet = new DataSet();
            // The tables are copied, so the caller's tables and their DataSets are left as they
            // are.
            DataTable parentTable = leftTable.Copy();
            DataTable childTable = rightTable.Copy();

            parentTable.TableName = "Table";
            childTable.TableName = "Table1";

            dataSet.Tables.Add(parentTable);
            dataSet.Tables.Add(childTable);

            // add the columns to the parent
            List<string> columnNames = new List<string>();
            // Only right-table columns with names that are not already in the left table are
            // added. Columns with the same name, such as a shared key, are not duplicated.
            foreach ( DataColumn c in childTable.Columns ) {
                if ( parentTable.Columns.Contains(c.ColumnName) == false ) {
                    parentTable.Columns.Add(c.ColumnName, c.DataType);
                    columnNames.Add(c.ColumnName);
                }
            }

            DataColumn[] parentTableColumns = new DataColumn[leftTableJoinFields.Length];
            DataColumn[] childTableColumns = new DataColumn[rightTableJoinFields.Length];
            for ( int i = 0; i < leftTableJoinFields.Length; i++ ) {
                parentTableColumns[i] = parentTable.Columns[leftTableJoinFields[i].Name];
                childTableColumns[i] = childTable.Columns[rightTableJoinFields[i].Name];
            }

            // The right table is the relation's parent and the left copy is its child. Constraints
            // are off, so duplicate keys and unmatched rows are allowed on either side.
            parentTable.ParentRelations.Add(
                "", childTableColumns, parentTableColumns, false);

            // add the child table data into the parent
            foreach ( DataRow childRow in childTable.Rows ) {
                // Finds the left rows whose join values match this right row.
                DataRow[] parentRows = childRow.GetChildRows(parentTable.ParentRelations[0]);
                // Under OuterJoin, a right row with no left match becomes a new row that has only
                // the right table's columns set. For example, with left ids 1 and 2 and right ids
                // 2 and 3, a row for id 3 is appended.
                if ( joinType == TableJoinType.OuterJoin && parentRows.Length == 0 ) {
                    // add to the outer table join
                    DataRow newRow = parentTable.NewRow();
                    foreach ( DataColumn c in childTable.Columns ) {
                        newRow[c.ColumnName] = childRow[c.ColumnName];
                    }
                    parentTable.Rows.Add(newRow);
                } else {
                    // The added columns are copied into each matching left row. When several right
                    // rows match the same left row, the last one processed wins.
                    foreach ( DataRow parentRow in parentRows ) {
                        foreach ( string s in columnNames ) {
                            parentRow[s] = childRow[s];
                        }
                    }
                }
            }

            // prune the top join
            if ( joinType == TableJoinType.Join ) {
                // Rows are iterated from a snapshot, because Delete removes added rows from the
                // collection at once.
                foreach ( DataRow parentRow in parentTable.Select() ) {
                    // A left row with no matching right row is deleted, so with left ids 1 and 2
                    // and right ids 2 and 3, only id 2 is kept.
                    if ( parentRow.GetParentRow(parentTable.ParentRelations[0]) == null ) {
                        parentRow.Delete();
                    }
                }
            }

            // accept the changes to destroy the deleted rows
            parentTable.AcceptChanges();
            // The relation is removed before the child table, because a table that still takes
            // part in a relation cannot be removed from its DataSet.
            parentTable.ParentRelations.Clear();
            
            dataSet.Tables.Remove(childTable);
            
            return dataSet;
        }
        #endregion
    }
}
