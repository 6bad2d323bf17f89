using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Schema;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace TORSATRA.SqlDriver.SDK
{
	internal  static class Sql
	{
		///<summary>Value to represent a null date in the database</summary>
		internal  static readonly DateTime NullDate = new DateTime(1752,12,31);

		///<summary>The earliest date that SQL can handle</summary>
		internal  static readonly DateTime MinDate = new DateTime(1753,1,1);

		///<summary>The latest date written to the database</summary>
		internal  static readonly DateTime MaxDate = new DateTime(9998,12,31);

		///<summary>The date that all time datatypes are offset to
		///and should have the time component subtracted from.</summary>
		internal  static readonly DateTime BaseDate = new DateTime(1900,1,1); 

		internal  static readonly TimeSpan NullTime = TimeSpan.MinValue; 


		private  static ConnectionManager connectionManager = null;
		private  static List<int> filteredLocationIDs = null;
		
		//----------------Connection Failed Event--------------------------


		internal  static event ConnectionFailedHandler ConnectionFailed;
        internal static event ExecuteFailedHandler ExecuteFailed;

        internal static ConnectionManager ConnectionManager
		{
			get
			{
				// Created lazily on first use, and only here, so the failure events are wired
				// exactly once. The check is not locked, so two threads on first access could each
				// create a manager.
				if(connectionManager==null)
				{
					connectionManager = new ConnectionManager();
					connectionManager.ConnectionFailed += new ConnectionFailedHandler(connectionManager_ConnectionFailed);
                    connectionManager.ExecuteFailed += new ExecuteFailedHandler(connectionManager_ExecuteFailed);
				}
				return connectionManager;
			}
		}

        private static void connectionManager_ExecuteFailed(object sender, ExecuteFailedEventArgs e)
        {
            if (ExecuteFailed != null)
            {
                ExecuteFailed(sender, e);
            }
        }

        private static void connectionManager_ConnectionFailed(object sender, ConnectionFailedEventArgs e)
        {
            if(ConnectionFailed!=null)
            {
                ConnectionFailed(sender,e);
            }
        }

		internal  static  ConnectionWrapper GetConnection()
		{
			return ConnectionManager.GetConnection();
		}

		internal  static SqlConnection GetAsyncConnection()
		{
			return ConnectionManager.GetAsyncConnection();
		}

		internal  static void ReleaseConnection()
		{
			// Clearing every pool closes the pooled physical connections for all connection
			// strings in the process, not only this manager's.
			System.Data.SqlClient.SqlConnection.ClearAllPools();
			ConnectionManager.ReleaseConnection();
		}

		internal  static  CommandWrapper CreateCommand(string SQL, ConnectionWrapper connectionWrapper)
		{
			// Every command receives the current location filter. The list is shared by reference,
			// so later changes through SetFilteredLocationIDs affect only commands created after
			// the change.
			return new CommandWrapper(SQL,connectionWrapper, filteredLocationIDs);
		}
		internal  static  CommandWrapper CreateCommand(string SQL, SqlConnection connection)
		{
			return new CommandWrapper(SQL,connection, filteredLocationIDs);
		}
		internal  static AdapterWrapper CreateAdapter(DataTable dataTable)
		{
			return new AdapterWrapper (dataTable);
		}

		internal static void SetFilteredLocationIDs(List<int> locationIDs)
		{
			filteredLocationIDs = locationIDs;
		}
		internal static List<int> GetFilteredLocationIDs()
		{
			return filteredLocationIDs;
		}

		internal static string ServerName
		{
			get
			{
				string serverName= string.Empty; 
				// Each read opens and then releases a connection just to read one property.
				using(ConnectionWrapper connection = GetConnection())
				{
					serverName = connection.DataSource;	
				}
				return serverName;
			}
		}
		internal static string DatabaseName
		{
			get
			{
				string databaseName = string.Empty;
				using(ConnectionWrapper connection = GetConnection())
				{
					databaseName = connection.Database;
				}
				return databaseName;	
			}
		}

		internal static TransactionWrapper GetTransaction()
		{
			return new TransactionWrapper(ConnectionManager);
		}
		//-----Methods for executing SQL---------
		internal static DataSet ExecuteDataSet(CommandWrapper commandWrapper)
		{
			return ConnectionManager.ExecuteDataSet(commandWrapper);
		}
        internal static AsyncManager ExecuteDataSetAsync(CommandWrapper commandWrapper)
        {
            return ConnectionManager.ExecuteDataSetAsync(commandWrapper);
        }
		internal static DataSet ExecuteDataSetWithException(CommandWrapper commandWrapper)
		{
			return ConnectionManager.ExecuteDataSetWithException(commandWrapper);
		}
		internal static bool Execute(CommandWrapper commandWrapper, out int rowsAffected)
		{
			return ConnectionManager.Execute(commandWrapper, out rowsAffected);
		}
		internal static bool ExecuteWithException(CommandWrapper commandWrapper, out int rowsAffected)
		{
			return ConnectionManager.ExecuteWithException(commandWrapper, out rowsAffected);
		}
		internal static bool ExecuteInsert(CommandWrapper commandWrapper, out int newID)
		{
			return ConnectionManager.ExecuteInsert(commandWrapper, out newID);
		}
		internal static bool ExecuteAdapter(AdapterWrapper adapterWrapper)
		{
			return ConnectionManager.ExecuteAdapter(adapterWrapper);
		}

		//Staying for backwards compatibility
		internal static bool IsDirty
		{
			get
			{
				return true;
			}
			set
			{
			}
		}


		internal  static void SetObjectParameter(CommandWrapper commandWrapper, string parameterName, Field field, object value)
		{
			// Types are compared exactly, except that any Image subclass such as Bitmap matches the
			// Image branch. A null value throws on GetType. Guid values also have no branch here.
			if(value.GetType() == typeof(int))
			{
				SetParameter(commandWrapper, parameterName, field, (int)value);
			}
			else if(value.GetType() == typeof(string))
			{
				SetParameter(commandWrapper, parameterName, field, (string)value);
			}
			else if(value.GetType() == typeof(double))
			{
				SetParameter(commandWrapper, parameterName, field, (double)value);
			}
			else if(value.GetType() == typeof(DateTime))
			{
				SetParameter(commandWrapper, parameterName, field, (DateTime)value);
			}
			else if(value.GetType() == typeof(TimeSpan))
			{
				SetParameter(commandWrapper, parameterName, field, (TimeSpan)value);
			}
			else if(value.GetType() == typeof(bool))
			{
				SetParameter(commandWrapper, parameterName, field, (bool)value);
			}
			else if(value.GetType() == typeof(byte[]))
			{
				SetParameter(commandWrapper, parameterName, field, (byte[])value);
			}
			else if(value.GetType() == typeof(decimal))
			{
				SetParameter(commandWrapper, parameterName, field, (decimal)value);
			}
			else if(value is Image)
			{
				SetParameter(commandWrapper, parameterName, field, (Image)value);
			}
			else if(value.GetType() == typeof(Color))
			{
				SetParameter(commandWrapper, parameterName, field, (Color)value);
			}
			else if(value.GetType() == typeof(long))
			{
				SetParameter(commandWrapper, parameterName, field, (long)value);
			}
			else if(value.GetType() == typeof(short))
			{
				SetParameter(commandWrapper, parameterName, field, (short)value);
			}
			else
			{
				ArgumentValidation.Fail("Invalid object type for SQL parameter");
			}
		}

		internal  static void SetParameter(CommandWrapper commandWrapper, string parameterName, Field field, int value)
		{
			// For nullable foreign keys, 0 means no reference, so it is sent as NULL rather than
			// as a missing key value of 0.
			if(field.AllowDBNull && field.IsForeignKeyMember && value == 0)
			{
				commandWrapper.AddParameter(parameterName,field.SqlDbType).Value = DBNull.Value;
			}
			else
			{
				commandWrapper.AddParameter(parameterName,field.SqlDbType).Value = value;
			}
		}
		internal  static void SetParameter(CommandWrapper commandWrapper, string parameterName, Field field, long value)
		{
			commandWrapper.AddParameter(parameterName,field.SqlDbType).Value = value;
		}
		internal  static void SetParameter(CommandWrapper commandWrapper, string parameterName, Field field, string value)
		{
			// A null string is written as an empty string, not DBNull, so nullable text columns
			// never receive NULL from here.
			if(value == null)
			{
				//Sql does not support null string values.
				value = string.Empty;
			} 
			else if(field.Length > 0 && value.Length > field.Length)
			{
				// Text longer than the field is truncated to field.Length; for example, "ABCDEF"
				// with Length 4 becomes "ABCD". A Length of 0 or less means no limit is applied.
				value = value.Remove(field.Length);
			}
			commandWrapper.AddParameter(parameterName, field.SqlDbType, field.Length).Value = value;
		}
		internal  static void SetParameter(CommandWrapper commandWrapper, string parameterName, Field field, double value)
		{
			commandWrapper.AddParameter(parameterName,field.SqlDbType).Value = value;
		}
		internal  static void SetParameter(CommandWrapper commandWrapper, string parameterName, Field field, DateTime value)
		{
			// Any date up to NullDate, including DateTime.MinValue, is taken as "no date". Columns
			// that cannot be null get MinDate instead.
			if(value <= NullDate)
			{
				if(field.AllowDBNull)
				{
					commandWrapper.AddParameter(parameterName,field.SqlDbType).Value = DBNull.Value;
				}
				else
				{
					commandWrapper.AddParameter(parameterName, field.SqlDbType).Value = MinDate;
				}
			} 
			else if(value < MinDate)
			{
				commandWrapper.AddParameter(parameterName,field.SqlDbType).Value = MinDate;
			}
			else if(value > MaxDate)
			{
				commandWrapper.AddParameter(parameterName,field.SqlDbType).Value = MaxDate;
			}
			else
			{
				commandWrapper.AddParameter(parameterName,field.SqlDbType).Value = value;
			}
		}
		internal  static void SetParameter(CommandWrapper commandWrapper, string parameterName, Field field, TimeSpan value)
		{
			// TimeSpan values are stored as datetime offset from BaseDate. For example, 08:30 is
			// sent as 1900-01-01 08:30, and ReadTime subtracts BaseDate again.
			if(field.AllowDBNull && value <= NullTime)
			{
				commandWrapper.AddParameter(parameterName,field.SqlDbType).Value = DBNull.Value;
			}
			else			
			{
				// On a column that cannot be null, NullTime (TimeSpan.MinValue) added to BaseDate
				// falls below DateTime.MinValue, so the addition throws.
				commandWrapper.AddParameter(parameterName,field.SqlDbType).Value = BaseDate + value;
			}
		}
		internal  static void SetParameter(CommandWrapper commandWrapper, string parameterName, Field field, Guid value)
		{
			if(field.AllowDBNull && value == Guid.Empty)
			{
				commandWrapper.AddParameter(parameterName,field.SqlDbType).Value = DBNull.Value;
			}
			else
			{
				commandWrapper.AddParameter(parameterName,field.SqlDbType).Value = value;
			}
		}
		internal  static void SetParameter(CommandWrapper commandWrapper, string parameterName, Field field, bool value)
		{
			commandWrapper.AddParameter(parameterName,field.SqlDbType).Value = value;
		}
		internal  static void SetParameter(CommandWrapper commandWrapper, string parameterName, Field field, byte[] value)
		{
			if(field.AllowDBNull && value == null)
			{
				commandWrapper.AddParameter(parameterName,field.SqlDbType).Value = DBNull.Value;
			}
			else
			{
				commandWrapper.AddParameter(parameterName,field.SqlDbType).Value = value;
			}
		}
		internal  static void SetParameter(CommandWrapper commandWrapper, string parameterName, Field field, decimal value)
		{
			commandWrapper.AddParameter(parameterName,field.SqlDbType).Value = value;
		}
		internal static void SetParameter(CommandWrapper commandWrapper, string parameterName, Field field, Image value)
		{
			if(field.AllowDBNull && value == null)
			{
				commandWrapper.AddParameter(parameterName,field.SqlDbType).Value = DBNull.Value;
			}
			else if(value == null)
			{
				ArgumentValidation.CheckNull(value,"value");
			}
			else
			{
				MemoryStream stream = new MemoryStream();
				// MemoryBmp images have no file encoder, so they are saved as Bmp. All other
				// images are saved in their original format.
				if (value.RawFormat.Guid == System.Drawing.Imaging.ImageFormat.MemoryBmp.Guid )
				{
					value.Save(stream, System.Drawing.Imaging.ImageFormat.Bmp);
				}
				else
				{
					value.Save(stream,value.RawFormat);
				}
				// ToArray returns only the bytes written to the stream. Reading it after Close
				// still works.
				byte[] buffer = stream.ToArray();
                stream.Close();

				commandWrapper.AddParameter(parameterName, field.SqlDbType).Value = buffer;
			}
		}
		internal  static void SetParameter(CommandWrapper commandWrapper, string parameterName, Field field, Color value)
		{
			if(field.AllowDBNull && value == Color.Empty)
			{
				commandWrapper.AddParameter(parameterName,field.SqlDbType).Value = DBNull.Value;
			}
			else
			{
				// Colours are stored as 32-bit ARGB ints. For example, opaque red is 0xFFFF0000,
				// which is -65536. Color.Empty gives 0, and ReadColor reads that back as
				// transparent black, not Empty.
				commandWrapper.AddParameter(parameterName,field.SqlDbType).Value = value.ToArgb();
			}
		}


		//----Column Mappings
		//These should be used when you are setting the paramater value in the SqlAdapter.
		internal  static void SetParameterSourceColumn(CommandWrapper commandWrapper, string parameterName, Field field)
		{
			SetParameterSourceColumn(commandWrapper,parameterName, field,  ParameterDirection.Input);
		}
		internal  static void SetParameterSourceColumn(CommandWrapper commandWrapper, string parameterName, Field field, ParameterDirection direction)
		{
			// SourceColumn binds the parameter to the DataTable column of the same name, so the
			// adapter fills it in from each row during updates.
			commandWrapper.AddParameter(parameterName,field.SqlDbType).SourceColumn = field.Name;
			if(direction != ParameterDirection.Input)
			{
				commandWrapper.Command.Parameters[parameterName].Direction = direction;
			}
		}


		//---------Data Readers------
		internal  static string ReadString(DataRow row, Field field)
		{
			ArgumentValidation.CheckType(typeof(string),field.Type,"Field");
			return ReadString(row,field.Name);
		}
		internal  static string ReadString(DataRow row, string fieldName)
		{
			if(row[fieldName] == DBNull.Value)
			{
				return string.Empty;
			}
			else
			{
				return row[fieldName].ToString();
			}
		}

		internal  static bool ReadBoolean(DataRow row, Field field)
		{
			ArgumentValidation.CheckType(typeof(bool),field.Type, "Field");
			return ReadBoolean(row,field.Name);
		}
		internal  static bool ReadBoolean(DataRow row, string fieldName)
		{
			if(row[fieldName] == DBNull.Value)
			{
				return false;
			}
			else
			{
				return (bool)row[fieldName];
			}
		}

		internal  static double ReadDouble(DataRow row, Field field)
		{
			ArgumentValidation.CheckType(typeof(double),field.Type, "Field");
			return (row[field.Name] == DBNull.Value) ? 0 : (double)row[field.Name];
		}

		///<summary>Reads an int from the given field in the DataRow</summary>
		///<returns>0 if the field is DBNull, else the value.</returns>
		internal  static int ReadInt(DataRow row, Field field)
		{
			// When the field's type is not int, 0 is returned without reading the row, assuming
			// CheckType returns false rather than throwing.
			if(!ArgumentValidation.CheckType(typeof(int),field.Type,"Field"))
			{
				return 0;
			}
			return ReadInt(row,field.Name);
		}
		///<summary>Reads an int from the DataRow.</summary>
		///<returns>0 if the field is DBNull, else the value.</returns>
		internal  static int ReadInt(DataRow row, string fieldName)
		{
			return (row[fieldName] == DBNull.Value) ? 0 : (int)row[fieldName];
		}
        ///<summary>Reads an int from the given field and version of the DataRow.</summary>
        ///<returns>0 if the field is DBNull, else the value.</returns>
        internal static int ReadInt(DataRow row, Field field, DataRowVersion version)
        {
            if (!ArgumentValidation.CheckType(typeof(int), field.Type, "Field"))
            {
                return 0;
            }
            return (row[field.Name, version] == DBNull.Value) ? 0 : (int)(row[field.Name, version]);
        }

		///<summary>Reads a short int from the given field in the DataRow</summary>
		///<returns>0 if the field is DBNull, else the value.</returns>
		internal  static int ReadShortInt(DataRow row, Field field)
		{
			if(!ArgumentValidation.CheckType(typeof(short),field.Type,"Field"))
			{
				return 0;
			}
			return ReadShortInt(row, field.Name);
		}
		///<summary>Reads a short int from the given field in the DataRow</summary>
		///<returns>0 if the field is DBNull, else the value.</returns>
		internal  static short ReadShortInt(DataRow row, string fieldName)
		{
			return (row[fieldName] == DBNull.Value) ? (short)0 : (short)row[fieldName];
		}
		
		///<summary>Reads an long from the given field in the DataRow</summary>
		///<returns>0 if the field is DBNull, else the value.</returns>
		internal  static long ReadLong(DataRow row, Field field)
		{
			ArgumentValidation.CheckType(typeof(long),field.Type,"Field");
			return (row[field.Name] == DBNull.Value) ? 0 : (long)row[field.Name];
		}
		

		
		
		internal  static decimal ReadDecimal(DataRow row, string fieldName)
		{
			return (row[fieldName] == DBNull.Value) ? 0 : (decimal)row[fieldName];
		}
		internal  static decimal ReadDecimal(DataRow row, Field field)
		{
			ArgumentValidation.CheckType(typeof(decimal),field.Type, "Field");
			return ReadDecimal(row, field.Name);
		}

		internal  static DateTime ReadDateTime(DataRow row, Field field)
		{
			ArgumentValidation.CheckType(typeof(DateTime),field.Type,"Field");
			// DBNull is read back as NullDate, which the writers map back to NULL, so the value
			// survives a round trip.
			return (row[field.Name] == DBNull.Value) ? NullDate : (DateTime)row[field.Name];
		}

		internal  static TimeSpan ReadTime(DataRow row, Field field)
		{
			ArgumentValidation.CheckType(typeof(TimeSpan),field.Type, "Field");
			// This inverts the BaseDate offset used by the writers. For example, 1900-01-01 08:30
			// becomes 08:30.
			return (row[field.Name] == DBNull.Value) ? NullTime : ((DateTime)row[field.Name]).Subtract(BaseDate); 
		}

		internal  static byte[] ReadTimeStamp(DataRow row, Field field)
		{
			return ReadBinary(row,field);
		}
		internal  static Guid ReadGuid(DataRow  row, Field field)
		{
			ArgumentValidation.CheckType(typeof(Guid),field.Type,"Field");
			return (row[field.Name] == DBNull.Value) ? Guid.Empty : (Guid)row[field.Name];
		}

		internal  static byte[] ReadBinary(DataRow row, Field field)
		{
			return (row[field.Name] == DBNull.Value) ? null : (byte[])row[field.Name];
		}
		internal  static Image ReadImage(DataRow row, Field field)
		{
			ArgumentValidation.CheckType(typeof(Image),field.Type,"Field");	
			
			if(row[field.Name] == DBNull.Value)
			{
				return null;
			}
			
			Image image = null;
			byte[] data = (byte[])row[field.Name];
			// A zero-length blob gives null, the same as DBNull. The stream stays open because
			// Image.FromStream needs it for the life of the image.
			if(data.Length > 0)
			{
				MemoryStream stream = new MemoryStream(data);
				image = Image.FromStream(stream);
			}
			return	 image;
		}
		internal  static Image ReadImage(DataRow row, string fieldName)
		{
			if(row[fieldName] == DBNull.Value)
			{
				return null;
			}
			
			Image image = null;
			byte[] data = (byte[])row[fieldName];
			if(data.Length > 0)
			{
				MemoryStream stream = new MemoryStream(data);
				image = Image.FromStream(stream);
			}
			return image;
		}
		internal  static System.Drawing.Color ReadColor(DataRow row, Field field)
		{
			if(!ArgumentValidation.CheckType(typeof(Color),field.Type,"Field"))
			{
				return Color.Empty;
			}
	
			return (row[field.Name] == DBNull.Value) ? Color.Empty : Color.FromArgb((int)row[field.Name]);
		}
		

		internal  static string ReadStringFormatted(DataRow row, Field field)
		{
			string strValue = string.Empty;

			if(field.Type == typeof(string))
			{
				strValue = ReadString(row,field);
			}
			else if(field.Type == typeof(double))
			{
				strValue = Formatter.FormatDouble(ReadDouble(row,field));
			}
			else if(field.Type == typeof(int))
			{
				strValue = Formatter.FormatInteger(ReadInt(row,field));
			}
			else if(field.Type == typeof(DateTime))
			{
				strValue = Formatter.FormatDateTime(ReadDateTime(row,field));
			}
			else if(field.Type == typeof(TimeSpan))
			{
				strValue = Formatter.FormatTime(ReadTime(row, field));
			}
			else if(field.Type == typeof(decimal))
			{
				strValue = Formatter.FormatDecimal(ReadDecimal(row,field));
			}
			else
			{
				ArgumentValidation.Fail(string.Format("Unexpected field type {0} for field {1}.",field.Type.ToString(),field.CompoundName));	
			}

			return strValue;
		}


		//--------------------Row Writers----------------
		internal  static void Write(DataRow row, string fieldName, string value)
		{
			row[fieldName] = value;
		}
		internal  static void Write(DataRow row, Field field, string value)
		{
			if(ArgumentValidation.CheckType(typeof(string),field.Type,"Field"))
			{
				//truncate string if max length was reached
				// A null value is stored as DBNull, unlike SetParameter, which maps null to an
				// empty string.
				if(field.Length > 0 && value != null && value.Length > field.Length)
				{
					value = value.Substring(0,field.Length);
				}
				row[field.Name]=value;
			}
		}

		internal  static void Write(DataRow row, Field field, bool value)
		{
			if(ArgumentValidation.CheckType(typeof(bool),field.Type,"Field"))
			{
				row[field.Name] = value;
			}
		}

		internal  static void Write(DataRow row, Field field, double value)
		{
			if(ArgumentValidation.CheckType(typeof(double),field.Type,"Field"))
			{
				row[field.Name] = value;
			}
		}
		///<summary>Writes the given value to the given field in the given row.</summary>
		///<remarks>This method takes into account foreign key values that are 0</remarks>
		internal  static void Write(DataRow row, Field field, int value)
		{
			if(ArgumentValidation.CheckType(typeof(int),field.Type,"Field"))
			{
				if (field.AllowDBNull && field.IsForeignKeyMember && value == 0)
				{
					row[field.Name] = DBNull.Value;
				}
				else
				{
					row[field.Name] = value;	
				}
			}
		}

		///<summary>Writes the given value to the given field in the given row.</summary>
		internal  static void Write(DataRow row, Field field, short value)
		{
			if(ArgumentValidation.CheckType(typeof(short),field.Type,"Field"))
			{
				row[field.Name] = value;
			}
		}		
		
		///<summary>Writes the given value to the given field in the given row.</summary>
		internal  static void Write(DataRow row, Field field, long value)
		{
			if(ArgumentValidation.CheckType(typeof(long),field.Type,"Field"))
			{
				row[field.Name] = value;
			}
		}


		internal  static void Write(DataRow row, Field field, decimal value)
		{
			if(ArgumentValidation.CheckType(typeof(decimal),field.Type,"Field"))
			{
				row[field.Name] = value;
			}
		}
		
		//---------------WritingDateTimes----------------
		internal  static void Write(DataRow row, Field field, DateTime value)
		{
			if(ArgumentValidation.CheckType(typeof(DateTime),field.Type,"Field"))
			{
				// This follows the same rules as the DateTime SetParameter: on or before NullDate
				// means NULL or MinDate, and anything else is clamped to the range MinDate to
				// MaxDate.
				if(value <= NullDate)
				{
					//write default value if row should not have null
					if(field.AllowDBNull)
					{
						row[field.Name] = DBNull.Value;
					} 
					else
					{
						row[field.Name] = MinDate;
					}
				} 
				else if(value < MinDate)
				{
					row[field.Name] = MinDate;
				}
				else if(value > MaxDate)
				{
					row[field.Name] = MaxDate;
				}
				else
				{
					row[field.Name] = value;
				}
			}
		}


		internal  static void Write(DataRow row, Field field, TimeSpan value)
		{
			if(ArgumentValidation.CheckType(typeof(TimeSpan),field.Type,"Field"))
			{
				// Only an exact NullTime becomes DBNull here, whereas SetParameter also treats
				// values below it as null.
				if(field.AllowDBNull && value == NullTime)
				{
					row[field.Name] = DBNull.Value;
				} 
				else
				{
					row[field.Name] = BaseDate + value;
				}
			}
		}

		internal  static void Write(DataRow row, Field field, Image value)
		{
			if(ArgumentValidation.CheckType(typeof(Image),field.Type,"Field"))
			{
				if(field.AllowDBNull && value == null)
				{
					row[field.Name] = DBNull.Value;
				} 
				else if(value == null)
				{
					ArgumentValidation.CheckNull(value,"value");
				}
				else
				{
					MemoryStream stream = new MemoryStream();
					if (value.RawFormat.Guid == System.Drawing.Imaging.ImageFormat.MemoryBmp.Guid )
					{
						value.Save(stream, System.Drawing.Imaging.ImageFormat.Bmp);
					}
					else
					{
						value.Save(stream,value.RawFormat);
					}
					byte[] buffer = stream.ToArray();
                    stream.Close();
					row[field.Name] = buffer;
				}
				
			}
		}
		internal  static void Write(DataRow row, Field field, Color value)
		{
			if(ArgumentValidation.CheckType(typeof(Color),field.Type,"Field"))
			{
				if(field.AllowDBNull && value == Color.Empty)
				{
					row[field.Name] = DBNull.Value;
				} 
				else
				{
					row[field.Name] = value.ToArgb();
				}
			}
		}
	
		internal  static void Write(DataRow row, Field field, byte[] value)
		{
			if(ArgumentValidation.CheckType(typeof(byte[]),field.Type,"Field"))
			{
				if(field.AllowDBNull && value == null)
				{
					row[field.Name] = DBNull.Value;
				} 
				else
				{
					row[field.Name] = value;
				}
			}
		}
	
		//----Methods for building DataSets-----

		internal  static DataTable GetSingleTable(DataSet dataSet)
		{
			ArgumentValidation.CheckNull(dataSet, "dataSet");
			DataTable table = null;
			if(dataSet.Tables.Count > 0)
			{
				table = dataSet.Tables[0];
			}
			return table;
		}

		internal  static DataTable GetTable(DataSet dataSet, int tableIndex)
		{
			ArgumentValidation.CheckNull(dataSet, "dataSet");
			DataTable table = null;
			// An index out of range returns null instead of throwing.
			if((tableIndex >= 0) && (tableIndex < dataSet.Tables.Count))
			{
				table = dataSet.Tables[tableIndex];
			}
			return table;
		}

		internal  static DataView GetSingleView(DataSet dataSet)
		{
			ArgumentValidation.CheckNull(dataSet,"dataSet");
			DataTable table = GetSingleTable(dataSet);
			if(table != null)
			{
				return table.DefaultView;
			}
			return null;
		}
		internal  static DataRow GetSingleRow(DataSet dataSet)
		{
			ArgumentValidation.CheckNull(dataSet,"dataSet");
			DataRow row = null;
			DataTable table = GetSingleTable(dataSet);
			// Returns null unless the first table has exactly one row, so both zero rows and
			// several rows give null.
			if(table != null && table.Rows.Count == 1)
			{
				row = table.Rows[0];
			}
			return row;
		}
		
		//adds the null not allowed columns.
		internal  static void AddColumn(DataTable table, Field field)
		{
			// TimeSpan, Image and Color fields are stored as DateTime, byte[] and int columns,
			// matching the conversions used by the Read and Write methods.
			Type type = field.Type;
			//handle the type exceptions.  All others should be default.
			if(field.Type == typeof(TimeSpan))
			{
				type = typeof(DateTime);
			}
			if(field.Type == typeof(Image))
			{
				type = typeof(byte[]);
			}
			if(field.Type == typeof(Color))
			{
				type = typeof(int);
			}


			DataColumn column = table.Columns.Add(field.Name,type);
			if(field.Type == typeof(int))
			{
				column.DefaultValue = 0;
			}
			else if(field.Type == typeof(bool))
			{
				column.DefaultValue = false;
			}
			else if(field.Type == typeof(decimal))
			{
				column.DefaultValue = 0m;
			}
			else if(field.Type == typeof(double))
			{
				// This boxes an int into a double column; DataColumn converts the default to the
				// column type.
				column.DefaultValue = 0;
			}
			else if(field.Type == typeof(string))
			{
				column.DefaultValue = string.Empty;
				if(field.Length > 0)
				{
					column.MaxLength = field.Length;
				}
			}
		}
		//Adds a column with a specified default value, used when Adding null allowed columns
		internal  static void AddColumn(DataTable table, Field field, int defaultValue)
		{
			DataColumn column = table.Columns.Add(field.Name,field.Type);
			column.DefaultValue = defaultValue;
		}
		
		internal  static void AddColumn(DataTable table, Field field, bool defaultValue)
		{
			DataColumn column = table.Columns.Add(field.Name,field.Type);
			column.DefaultValue = defaultValue;
		}
		internal  static void AddColumn(DataTable table, Field field, string defaultValue)
		{
			DataColumn column = table.Columns.Add(field.Name,field.Type);
			if(field.Length > 0)
			{
				column.MaxLength = field.Length;
			}
			column.DefaultValue = defaultValue;
		}
		internal  static void AddColumn(DataTable table, Field field, DateTime defaultValue)
		{
			DataColumn column = table.Columns.Add(field.Name,field.Type);
			column.DefaultValue = defaultValue;
		}
		internal  static void AddColumn(DataTable table, Field field, TimeSpan defaultValue)
		{
			DataColumn column = table.Columns.Add(field.Name,typeof(DateTime));
			// Like the writers, this default is offset from BaseDate, so ReadTime returns it as
			// given.
			column.DefaultValue = BaseDate.Add(defaultValue);
		}
		internal  static void AddColumn(DataTable table, Field field, decimal defaultValue)
		{
			DataColumn column = table.Columns.Add(field.Name,field.Type);
			column.DefaultValue = defaultValue;
		}
		internal  static void AddColumn(DataTable table, Field field, double defaultValue)
		{
			DataColumn column = table.Columns.Add(field.Name,field.Type);
			column.DefaultValue = defaultValue;
		}

		internal  static void AddColumn(DataTable table, Field field, Color defaultValue)
		{
			// The column is held as int, as in the AddColumn above, matching the ARGB default and
			// the values Write stores.
			DataColumn column = table.Columns.Add(field.Name,typeof(int));
			column.DefaultValue = defaultValue.ToArgb();
		}



		internal enum TableJoinType {LeftJoin=0,Join,OuterJoin};

		/// <summary>
		/// Groups a raw table based on the given field, summing the int, decimal and double sum fields.
		/// </summary>
		internal  static DataTable GroupBy(DataTable rawTable, Field groupField, params Field[] sumFields)
		{
			//For each row see if it exists in the new table
			Dictionary<Object, DataRow> groupTable = new Dictionary<Object, DataRow>();

			// Clone copies the schema only, so newTable starts empty with the same columns and
			// constraints.
			DataTable newTable = rawTable.Clone();
			DataRow rowToAdd, rowToSum;
			foreach(DataRow row in rawTable.Rows)
			{
				// The first row seen for each group value is copied whole. Later rows add only
				// their sumFields into it, so non-sum columns keep the first row's values.
				if (!(groupTable.ContainsKey( row[groupField.Name] )))
				{
					rowToAdd = newTable.Rows.Add(row.ItemArray);
					// Rows with a DBNull group value are grouped together, because DBNull.Value is
					// a single shared object and serves as one dictionary key.
					groupTable.Add(rowToAdd[groupField.Name], rowToAdd);
				}
				else
				{
					rowToSum = groupTable[row[groupField.Name]];
					foreach(Field field in sumFields)
					{
						// Sum fields of any other type are ignored. A DBNull value counts as 0
						// because the Read methods return 0 for it.
						if(field.Type == typeof(int))
						{
							Write(rowToSum, field, ReadInt(rowToSum, field) + ReadInt(row, field));
						}
						else if (field.Type == typeof(decimal))
                        {
                            Write(rowToSum, field, ReadDecimal(rowToSum, field) + ReadDecimal(row, field));
                        }
                        else if (field.Type == typeof(double))
                        {
                            Write(rowToSum, field, ReadDouble(rowToSum, field) + ReadDouble(row, field));
                        }
					}
				}
			}

			return newTable;
		}

		//Works off two tables that are already loaded in the data set.
		internal  static DataSet MergeTables(DataTable parentTable, DataTable childTable, Field parentField, Field childField)
		{
			// Both tables are removed from their current DataSets because a DataTable can belong
			// to only one DataSet at a time. The parent must already belong to one, or DataSet is
			// null and this throws; a child in the same DataSet is already out after the first
			// Clear.
			parentTable.DataSet.Tables.Clear();
			// The tables are renamed "Table" and "Table1", the names a DataSet gives to its first
			// two result sets, so callers can look them up as they would for a query result.
			parentTable.TableName = "Table";
			
			if(childTable.DataSet != null)
			{
				childTable.DataSet.Tables.Clear();
			}
			childTable.TableName = "Table1";

			DataSet returnDS = new DataSet()
			{
				Tables = { parentTable, childTable },
				Relations = { { parentTable.Columns[parentField.Name], childTable.Columns[childField.Name] } }
			};

			return returnDS;
		}

		/// <summary>
		/// This merges two tables together so you end up with all the rows 
		/// from the left table and the values from the right table if there is a matching row
		/// </summary>
		internal  static DataSet CreateTableJoin(TableJoinType joinType, DataTable leftTable, DataTable rightTable, Field[] leftTableJoinFields,  Field[] rightTableJoinFields )
		{
			//copy the tables
			DataSet ds = new DataSet();
			DataTable dtLeft = leftTable.Copy();
			DataTable dtRight = rightTable.Copy();
			
			dtLeft.TableName = "Table";
			dtRight.TableName = "Table1";
			 
			//combine the clones into a dataset
			ds.Tables.Add(dtLeft);
			ds.Tables.Add(dtRight);

			//copy the right table columns that aren't already in the left table.
			List<string> AddedColumns = new List<string>();
			foreach(DataColumn column in dtRight.Columns)
			{
				if(!dtLeft.Columns.Contains(column.ColumnName))
				{
					//AddColumn
					dtLeft.Columns.Add(column.ColumnName, column.DataType);
                    AddedColumns.Add(column.ColumnName);
				}
			}
			
			//build a relationship that goes between the two tables.
			DataColumn[] ParentFields = new DataColumn[leftTableJoinFields.Length], ChildFields = new DataColumn[rightTableJoinFields.Length];
			for (int i = 0; i < leftTableJoinFields.Length; i++)
			{
				ParentFields[i] = dtLeft.Columns[leftTableJoinFields[i].Name];
				ChildFields[i] = dtRight.Columns[rightTableJoinFields[i].Name];
			}
			// Relation runs from the right-table columns (parent) to the left-table columns
			// (child) without a constraint, so each left row has at most one matching right row
			// and right-side duplicates or missing keys do not throw. The two join-field arrays
			// must be the same length and in matching order.
			dtLeft.ParentRelations.Add("", ChildFields, ParentFields, false);

			//Now we have the relationship the rest is easy.
			//Copy the right table values into the matching left table rows.
			foreach(DataRow row in dtRight.Rows)
			{
				// For each right row, its "child rows" are the left rows whose join fields equal
				// its key; these are the rows that receive the right-side values.
				DataRow[] childRows = row.GetChildRows(dtLeft.ParentRelations[0]);
				// Only the outer join adds right rows that match nothing on the left. Left and
				// plain joins leave such right rows out of the result.
				if(joinType == TableJoinType.OuterJoin && childRows.Length == 0)
				{
					//All of them are empty so for each row add a new row.
					DataRow newRow = dtLeft.NewRow();
					// Every right column already exists in dtLeft at this point, either shared or
					// added above, so the assignment cannot miss a column. Left-only columns keep
					// their defaults.
					foreach(DataColumn column in dtRight.Columns)
					{
						//only assign existing columns.
						newRow[column.ColumnName] = row[column.ColumnName];
					}
					dtLeft.Rows.Add(newRow);
				}
				else
				{
				foreach(DataRow childRow in childRows)
				{
					// Only columns added from the right are copied into matching left rows. Shared
					// column names keep the left table's values.
					foreach(string colName in AddedColumns)
					{
						childRow[colName] = row[colName];
					}
				}
				}
			}
			
			//Handle for joins
			if(joinType == TableJoinType.Join)//if It's just a join
			{
				// Rows are iterated from a snapshot, because Delete removes added rows from the
				// collection at once. The AcceptChanges call below removes the others for good.
				foreach(DataRow row in dtLeft.Select())
				{
					//if it doesn't have a right table row then delete it
					if(row.GetParentRow(dtLeft.ParentRelations[0]) == null)
					{
						row.Delete();
					}
				}
			}


			// AcceptChanges drops the deleted rows and leaves every remaining row Unchanged. The
			// relation must then be cleared before dtRight can be removed from the DataSet.
			dtLeft.AcceptChanges();
			dtLeft.ParentRelations.Clear();
			ds.Tables.Remove(dtRight);
			return ds;
		}
	}



}
