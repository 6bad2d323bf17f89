using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo
{
	/// <summary>
	/// A singleton used for reading and persisting the TaskAssignment class.
	/// </summary>
	internal class TaskAssignmentPersistence : BaseEntityPersistence
	{
		#region Constructors

		/// <summary>
		/// Creates a new instance of the TaskAssignmentPersistence class.
		/// </summary>
		public TaskAssignmentPersistence()
		{
		}

		/// <summary>
		/// Creates a single instance of the TaskAssignmentPersistence class for each thread.  This is initialized as soon as a thread accesses it.
		/// </summary>
		[ThreadStatic]
		private static TaskAssignmentPersistence instance = null;

		/// <summary>
		/// Returns the singleton instance of this class.
		/// </summary>
		public static TaskAssignmentPersistence Instance
		{
			get
			{
				// Initialize the persistence for each thread if needed.
				if ( instance == null )
				{
					// The field is ThreadStatic, so each thread builds and keeps its own instance,
					// and instances are never shared across threads.
					instance = new TaskAssignmentPersistence();
				}

				return instance;
			}
		}

		/// <summary>
		/// Kills the single instance of this class on the current thread.
		/// </summary>
		public static void KillInstance()
		{
			// Only clears the calling thread's instance. The next call to Instance on this thread
			// creates a new one.
			if ( instance != null )
			{
				instance = null;
			}
		}

		#endregion

		#region Reads

		/// <summary>
		/// A Dictionary which optionally stores cached objects.
		/// </summary>
		private Dictionary<int, TaskAssignment> dictionary;

		/// <summary>
		/// Indicates whether we should attempt to read this class from the dictionary if it has already been loaded.  This is a caching feature.
		/// </summary>
		private bool UseDictionary
		{ 
			#region Get

			get
			{
				// Always false, so every read queries the server and the dictionary branches do
				// not run.
				return false;
			}

			#endregion
		}

		/// <summary>
		/// Returns the dictionary which is cached for this class.
		/// </summary>
		/// <param name="connection">The ConnectionWrapper object that will be used to establish a data connection with the server.</param>
		private Dictionary<int, TaskAssignment> GetDictionary( ConnectionWrapper connection )
		{
			// Guards against reading the cache while caching is turned off.
			if (!UseDictionary) {ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");}
			
				return dictionary;
			
		}

		/// <summary>
		/// Reads the dictionary from the server.
		/// </summary>
		/// <param name="connection">The ConnectionWrapper object that will be used to establish a data connection with the server.</param>
		private Dictionary<int, TaskAssignment> ReadDictionary( ConnectionWrapper connection )
		{
			return ReadDictionary( connection, 0, string.Empty, string.Empty );
		}

		/// <summary>
		/// Reads the given ID from the server.
		/// </summary>
		/// <param name="connection">The ConnectionWrapper object that will be used to establish a data connection with the server.</param>
		/// <param name="id">The ID to be read.</param>
		private Dictionary<int, TaskAssignment> ReadDictionary( ConnectionWrapper connection, int id )
		{
			return ReadDictionary( connection, id, string.Empty, string.Empty );
		}

		/// <summary>
		/// Reads the dictionary from the server.
		/// </summary>
		/// <param name="connection">The ConnectionWrapper object that will be used to establish a data connection with the server.</param>
		/// <param name="parentIDFieldName">The name of the parent ID field to read.</param>
		/// <param name="parentIDList">The parent ID's to be read.</param>
		private Dictionary<int, TaskAssignment> ReadDictionary( ConnectionWrapper connection, string parentIDFieldName, List<int> parentIDList )
		{
			// Convert the array to a string that can be used in the query
			string parentIDListString = string.Empty;
			// For example, the IDs 3, 7 and 12 become "3, 7, 12". An empty list would produce "IN
			// ()", which is why callers must pass at least one ID.
			foreach( int parentID in parentIDList )
			{
				if ( parentIDListString.Length > 0 ) parentIDListString += ", ";
				parentIDListString += Formatter.FormatInteger( parentID );
			}

			return ReadDictionary( connection, 0, parentIDFieldName, parentIDListString );
		}

		/// <summary>
		/// Reads the specified ID.
		/// </summary>
		/// <param name="connection">The ConnectionWrapper object that will be used to establish a data connection with the server.</param>
		/// <param name="id">The ID to be read.</param>
		/// <param name="parentIDFieldName">The name of the parent ID field to read.  If no parent ID field is being used then this should equal string.Empty.</param>
		/// <param name="parentIDListString">The list of parent ID field's to be read as a String.</param>
		private Dictionary<int, TaskAssignment> ReadDictionary( ConnectionWrapper connection, int id, string parentIDFieldName, string parentIDListString )
		{
			// Create the sql used for reading the dictionary
			string sql = string.Empty;
			sql += "SELECT * FROM [TaskAssignment] ";
			// A nonzero id takes precedence over the parent filter. An id of 0 means no ID filter,
			// and with an empty field name every row is returned.
			if (id != 0)
			{
				sql += "WHERE [TaskAssignment].ID = @id ";
			}
			else if (parentIDFieldName.Length > 0)
			{
				// The field name and ID list go into the SQL text directly, not as parameters.
				// parentIDFieldName must be a TaskAssignment column name, and the list must be a
				// non-empty set of integers separated by commas.
				sql += string.Format("WHERE [TaskAssignment].{0} IN ({1}) ", parentIDFieldName, parentIDListString);
			}

			// Read the DataSet from the server
			CommandWrapper command = Sql.CreateCommand(sql, connection);
			// This must match the condition above, because @id is only referenced when id is
			// nonzero.
			if (id != 0)
			{
				command.AddParameter( "@id", SqlDbType.Int ).Value = id;
			}
			DataSet dataSet = Sql.ExecuteDataSet(command);

			// Populate the dictionary
			Dictionary<int, TaskAssignment> dictionary = new Dictionary<int, TaskAssignment>();
			PopulateDictionary( dictionary, connection, Sql.GetTable(dataSet, 0) );

			return dictionary;
		}

		/// <summary>
		/// Populates the dictionary with the given table.
		/// </summary>
		internal void PopulateDictionary( Dictionary<int, TaskAssignment> dictionary, ConnectionWrapper connection, DataTable table )
		{
			if (table != null)
			{
				TaskAssignment instance;
				foreach( DataRow row in table.Rows )
				{
					instance = new TaskAssignment();
					instance.ID = Sql.ReadInt( row, Schema.TaskAssignment.ID );
					instance.ShiftAssignmentID = Sql.ReadInt( row, Schema.TaskAssignment.ShiftAssignmentID );
					instance.Task = new Task( Sql.ReadInt( row, Schema.TaskAssignment.TaskID ));
					instance.StartTime = Sql.ReadTime( row, Schema.TaskAssignment.StartTime );
					instance.Duration = Sql.ReadInt( row, Schema.TaskAssignment.Duration );
					instance.DateOffset = Sql.ReadInt( row, Schema.TaskAssignment.DateOffset );
					instance.Notes = Sql.ReadString( row, Schema.TaskAssignment.Notes );
					instance.DBRowVersion = Sql.ReadBinary( row, Schema.TaskAssignment.DBRowVersion );
					// The flag is cleared last, so a freshly read entity counts as unchanged and
					// BulkSave skips it until it is modified.
					instance.IsDirty = false;

					// If the same ID appears more than once, the first row wins.
					if ( dictionary.ContainsKey( instance.ID ) == false )
					{
						dictionary.Add( instance.ID, instance );
					}
				}
			}
		}

		/// <summary>
		/// Reads the given ID from the server.
		/// </summary>
		/// <param name="connection">The ConnectionWrapper object that will be used to establish a data connection with the server.</param>
		/// <param name="id">The ID to be read.</param>
		internal TaskAssignment Read( ConnectionWrapper connection, int id )
		{
			// Return a new instance if the id is equal to 0
			TaskAssignment entity = new TaskAssignment();

			// An id of 0 never reaches the server. Both id 0 and an id that is not found return a
			// new TaskAssignment.
			if (id != 0)
			{
				// Either read the entity from the dictionary or read it from the database
				if ( UseDictionary )
				{
					// Retrieve the dictionary
					Dictionary<int, TaskAssignment> dictionary = GetDictionary(connection);

					// Return a new instance if the id is not in the dictionary.
					if( dictionary.ContainsKey( id ) )
					{
						// The cached object is cloned so that changes made by the caller do not
						// alter the cached copy.
						entity = dictionary[ id ].Clone();
						// Set the IsDirty flag to false because we just read it
						entity.IsDirty = false;
					}
				}
				else
				{
					// Don't bother with the dictionary because we are only ever going to read one item
					Dictionary<int, TaskAssignment> dictionary = ReadDictionary( connection, id );
	
					// Return a new instance if the id is not in the dictionary.
					if( dictionary.ContainsKey( id ) )
					{
						// No clone is needed here because this dictionary is local to the call.
						entity = dictionary[ id ];
					}
				}
			}

			return entity;
		}

		internal List<TaskAssignment> ReadAll( ConnectionWrapper connection )
		{
			// Return an empty list
			List<TaskAssignment> list =	new List<TaskAssignment>();

			if ( UseDictionary )
			{
				// Retrieve the dictionary
				Dictionary<int, TaskAssignment> dictionary = GetDictionary(connection);

				foreach( TaskAssignment e in dictionary.Values )
				{
					TaskAssignment entity = e.Clone();
					// Set the IsDirty flag to false because we just read it
					entity.IsDirty = false;

					// Add the object to the list
					list.Add( entity );
				}
			}
			else
			{
				// Refresh the dictionary
				Dictionary<int, TaskAssignment> dictionary = ReadDictionary( connection );

				list.AddRange( dictionary.Values );
			}

			return list;
		}

		internal List<TaskAssignment> ReadAll(ConnectionWrapper connection, List<ShiftAssignment> parents)
		{
			// Return an empty list
			List<TaskAssignment> list =	new List<TaskAssignment>();
			
			// With no parents, an empty list is returned without querying, which also avoids an
			// empty IN list.
			if ( parents.Count > 0 )
			{
				// Create a list of Parent ID's which will be used in the read if we aren't using dictionaries
				List<int> parentIDList = new List<int>();
				foreach( ShiftAssignment parent in parents )
				{
					parentIDList.Add( parent.ID );
				}

				if ( UseDictionary )
				{
					// Retrieve the dictionary
					Dictionary<int, TaskAssignment> dictionary = GetDictionary(connection);
	
					foreach( TaskAssignment e in dictionary.Values )
					{
						// Only copy it into the array if this one belongs to a parent we are interested in
						if ( parentIDList.Contains( e.ShiftAssignmentID ) )
						{
							TaskAssignment entity = e.Clone();
							// Set the IsDirty flag to false because we just read it
							entity.IsDirty = false;
	
							// Add the object to the list
							list.Add( entity );
						}
					}
				}
				else
				{
					// Refresh the dictionary
					Dictionary<int, TaskAssignment> dictionary = ReadDictionary( connection, "ShiftAssignmentID", parentIDList );
	
					list.AddRange( dictionary.Values );
				}
			}

			return list;
		}

		#endregion

		#region Population

		internal void Populate( TaskAssignment entity, ConnectionWrapper connection, DataRow row )
		{
			ArgumentValidation.CheckNull( row, "row" );

			// Populate this entity with the specified row
			entity.ID = Sql.ReadInt( row, Schema.TaskAssignment.ID );
			entity.ShiftAssignmentID = Sql.ReadInt( row, Schema.TaskAssignment.ShiftAssignmentID );
			entity.Task = new Task( Sql.ReadInt( row, Schema.TaskAssignment.TaskID ));
			entity.StartTime = Sql.ReadTime( row, Schema.TaskAssignment.StartTime );
			entity.Duration = Sql.ReadInt( row, Schema.TaskAssignment.Duration );
			entity.DateOffset = Sql.ReadInt( row, Schema.TaskAssignment.DateOffset );
			entity.Notes = Sql.ReadString( row, Schema.TaskAssignment.Notes );
			entity.DBRowVersion = Sql.ReadBinary( row, Schema.TaskAssignment.DBRowVersion );
			entity.IsDirty = false;
		}

		/// <summary>
		/// Same as Populate, except Task is not set.
		/// </summary>
		internal void PopulateNoChildren( TaskAssignment entity, DataRow row )
		{
			ArgumentValidation.CheckNull( row, "row" );

			// Populate this entity with the specified row
			entity.ID = Sql.ReadInt( row, Schema.TaskAssignment.ID );
			entity.ShiftAssignmentID = Sql.ReadInt( row, Schema.TaskAssignment.ShiftAssignmentID );
			entity.StartTime = Sql.ReadTime( row, Schema.TaskAssignment.StartTime );
			entity.Duration = Sql.ReadInt( row, Schema.TaskAssignment.Duration );
			entity.DateOffset = Sql.ReadInt( row, Schema.TaskAssignment.DateOffset );
			entity.Notes = Sql.ReadString( row, Schema.TaskAssignment.Notes );
			entity.DBRowVersion = Sql.ReadBinary( row, Schema.TaskAssignment.DBRowVersion );
			entity.IsDirty = false;
		}

		#endregion

		#region Saves

		internal bool Save( ConnectionWrapper connection, TaskAssignment entity )
		{
			List<TaskAssignment> entities = new List<TaskAssignment>();
			entities.Add(entity);

			// A single entity is always below the bulk threshold, so it is saved through the
			// adapter.
			return BulkSave(connection, entities);
		}

		internal bool BulkSave( ConnectionWrapper connection, List<TaskAssignment> entities )
		{
			bool result = true;

			if ( result )
			{
				// If we are only saving new entites and the # of entities is greater than some number, we will use a bulk copy operation because it is much faster
				if ( IsBulkInsertable( entities ) )
				{
					// Bulk insert the records
					result &= BulkInsert( connection, entities );
				}
				else
				{
					// Create a Dictionary to be used when looking up the primary key column value after a save
					Dictionary<int, TaskAssignment> updateDictionary = new Dictionary<int, TaskAssignment>();

					// Create a list at the ID's to be deleted that will be used when creating the database updated log records
					List<int> deletedIDList = new List<int>();

					// Create the data table that holds the rows to be saved
					DataTable batchDataTable = CreateBatchDataTable();

					foreach( TaskAssignment entity in entities )
					{
						// Inserts are new rows not marked for deletion. Deletes are existing rows
						// marked for deletion. Updates are existing, unmarked rows that are dirty.
						// A new entity marked for deletion and a clean existing entity are both
						// skipped.
						if ( ( entity.ID == 0 && entity.MarkedForDeletion == false ) || ( entity.ID != 0 && entity.MarkedForDeletion == true ) || ( entity.ID != 0 && entity.MarkedForDeletion ==	 false && entity.IsDirty == true ) )
						{
							// Once an ID is queued for deletion, any later entity in the list with
							// the same ID is dropped. deletedIDList only ever holds nonzero IDs.
							if ( deletedIDList.Contains( entity.ID ) == false )
							{
								// Add a row to the data table
								int rowIndex = AddBatchDataTableRow( batchDataTable, entity );
								// The row index is unique because it is the row count at the time
								// the row is added.
								updateDictionary.Add( rowIndex, entity );

								// Add this row id to our deleted list if it is marked for deletion
								if ( entity.MarkedForDeletion ) deletedIDList.Add( entity.ID );
							}
						}
					}

					// Only save the data table if there are rows to be saved
					if ( updateDictionary.Count > 0 )
					{
						// The adapter chooses the insert, update or delete command from each row's
						// RowState, which AddBatchDataTableRow sets.
						AdapterWrapper adapter = Sql.CreateAdapter(batchDataTable);
						adapter.SetInsertCommand( GenerateBatchInsertCommand( connection ) );
						adapter.SetUpdateCommand(	GenerateBatchUpdateCommand(	connection ) );
						adapter.SetDeleteCommand( GenerateBatchDeleteCommand( connection ) );
						// If the adapter fails, no IDs are written back and no log records are
						// created.
						result &= Sql.ExecuteAdapter(adapter);

						if (result)
						{

							// Start the activity log if necessary
							if ( RecordActivity ) StartActivityLog();

							// This loop takes the saved rows and updates the ID's that were generated from inserting them
							foreach( DataRow row in batchDataTable.Rows )
							{
								// Rows with errors are left alone, so their entities keep their
								// previous ID and IsDirty state.
								if ( row.HasErrors == false )
								{
									int rowIndex	= Sql.ReadInt(row, BatchTableSchema.RowIndex);

									if ( updateDictionary.ContainsKey( rowIndex ) == true )
									{
										// Log the activity
										if ( RecordActivity ) AddActivityLogEntry( updateDictionary[ rowIndex ], "TaskAssignment", updateDictionary[ rowIndex ].ID, Sql.ReadInt( row, Schema.TaskAssignment.ID ) );

										// Update the entity object with the current id
										updateDictionary[ rowIndex ].ID = Sql.ReadInt( row, Schema.TaskAssignment.ID );

										// Indicate that it has been saved
										updateDictionary[ rowIndex ].IsDirty = false;
									}
									else
									{
										// Every row in the batch table was added together with a
										// dictionary entry, so a missing key means the table and
										// the dictionary have drifted apart.
										ArgumentValidation.Fail("The dictionary [updateDictionary] does not contain a key for rowIndex [{0}].", rowIndex );
									}
								}
								else
								{
									// see if this was a failed delete
									if ( row.RowState == DataRowState.Deleted )
									{
										// Remove the ID from the ID list which will be used later on to create database updated log records
										int id = Sql.ReadInt( row, Schema.TaskAssignment.ID, DataRowVersion.Original );
										// Removing the ID here means a row that is still in the
										// database gets no deleted log record.
										if ( deletedIDList.Contains( id ) ) deletedIDList.Remove( id );
									}
								}
	
							}

							// Record an activity log for the save
							if ( RecordActivity )
							{
								// If this row was deleted then we want to log that specifically so that we know to look for it deleted when viewing activity log history
								foreach(TaskAssignment entity in entities)
								{
									if ( entity.MarkedForDeletion )
									{
										AddActivityLogEntry( entity, "TaskAssignment", entity.ID, entity.ID );
									}
								}

								// Now save the activity log
								result &= SaveActivityLog( connection );
							}

							// Create database updated log records
							result &= CreateDeletedDatabaseUpdatedLogRecords( connection, "TaskAssignment", deletedIDList );	

							// Reset the dictionary timestamp if needed
							if ( UseDictionary ) ResetDictionaryLastRefreshed();
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Perform a series of inserts by using a bulk copy operation
		/// </summary>
		/// <param name="connection"></param>
		/// <param name="entities"></param>
		private bool BulkInsert( ConnectionWrapper connection, List<TaskAssignment> entities )
		{
			bool result = true;

			// Get the max ID in the table
			int firstID = GetMaxID( connection, "TaskAssignment" );

			if ( result )
			{
				DataTable dataTable = CreateBatchDataTable();
				foreach( TaskAssignment entity in entities )
				{
					AddBatchDataTableRow( dataTable, entity );
				}

				// Remove the extra RowIndex column
				dataTable.Columns.Remove( "RowIndex" );

				// perform the bulk copy
				using ( SqlBulkCopy bulkCopy = new SqlBulkCopy( connection.Connection, SqlBulkCopyOptions.Default, TransactionWrapper.GetTransaction() ) )
				{
					bulkCopy.BulkCopyTimeout = 180;
					bulkCopy.DestinationTableName = "TaskAssignment";
					// The ID column is mapped, but with SqlBulkCopyOptions.Default (no
					// KeepIdentity) the server assigns identity values and ignores the zeros in
					// the source.
					bulkCopy.ColumnMappings.Add( Schema.TaskAssignment.ID.Name, Schema.TaskAssignment.ID.Name );
					bulkCopy.ColumnMappings.Add( Schema.TaskAssignment.ShiftAssignmentID.Name, Schema.TaskAssignment.ShiftAssignmentID.Name );
					bulkCopy.ColumnMappings.Add( Schema.TaskAssignment.TaskID.Name, Schema.TaskAssignment.TaskID.Name );
					bulkCopy.ColumnMappings.Add( Schema.TaskAssignment.StartTime.Name, Schema.TaskAssignment.StartTime.Name );
					bulkCopy.ColumnMappings.Add( Schema.TaskAssignment.Duration.Name, Schema.TaskAssignment.Duration.Name );
					bulkCopy.ColumnMappings.Add( Schema.TaskAssignment.DateOffset.Name, Schema.TaskAssignment.DateOffset.Name );
					bulkCopy.ColumnMappings.Add( Schema.TaskAssignment.Notes.Name, Schema.TaskAssignment.Notes.Name );
					bulkCopy.WriteToServer(dataTable);
					bulkCopy.Close();
				}

				int lastID = GetMaxID( connection, "TaskAssignment" );

				// Check to ensure that all the rows were inserted
				result = lastID == ( firstID + entities.Count );
			}

			if ( result )
			{
				// Start the activity log if necessary
				if ( RecordActivity ) StartActivityLog();

				// Now assign the primary keys to the original object's ID values
				for(int i = 0; i < entities.Count; i++)
				{
					// Because the Bulk Copy operation only provides the first ID for the import, we can assume that the IDs were assigned sequentially
					int id = firstID + i + 1;

					// Log the activity
					if ( RecordActivity ) AddActivityLogEntry( entities[i], "TaskAssignment", entities[i].ID, id );

					// Update the object with it's new ID
					entities[i].ID = id;
					entities[i].IsDirty = false;
				}

				// Record an activity log for the save
				if ( RecordActivity )
				{
					result &= SaveActivityLog( connection );
				}
			}

			// Update the dictionary if needed
			if ( UseDictionary ) ResetDictionaryLastRefreshed();

			return result;
		}

		/// <summary>
		/// Returns true if this particular save operation can use a bulk insert to save the records
		/// </summary>
		private bool IsBulkInsertable(List<TaskAssignment> entities)
		{
			// We only perform bulk copies on large datasets
			if (entities.Count < 50) return false;

			// Make sure we are only doing inserts (note that we don't allow bulk deletes)
			foreach(TaskAssignment entity in entities)
			{
				// A single existing or deleted entity sends the whole list through the adapter
				// path.
				if (entity.ID != 0 || entity.MarkedForDeletion == true) return false;
			}

			return true;
		}

		/// <summary>
		/// Returns whether or not to record activity.
		/// </summary>
		private bool RecordActivity{ get { return false; } }

		#endregion

		#region Command Generations

		private CommandWrapper GenerateBatchUpdateCommand( ConnectionWrapper connection )
		{
			// Create the command
			string sql = "UPDATE [TaskAssignment] SET " +
			 "   ShiftAssignmentID = @shiftAssignmentID" +
			",   TaskID = @taskID" +
			",   StartTime = @startTime" +
			",   Duration = @duration" +
			",   DateOffset = @dateOffset" +
			",   Notes = @notes" +
			" WHERE ID = @id";
			
			CommandWrapper command = Sql.CreateCommand(sql, connection);

			// Create the parameters
			Sql.SetParameterSourceColumn(command, "@shiftAssignmentID", Schema.TaskAssignment.ShiftAssignmentID);
			Sql.SetParameterSourceColumn(command, "@taskID", Schema.TaskAssignment.TaskID);
			Sql.SetParameterSourceColumn(command, "@startTime", Schema.TaskAssignment.StartTime);
			Sql.SetParameterSourceColumn(command, "@duration", Schema.TaskAssignment.Duration);
			Sql.SetParameterSourceColumn(command, "@dateOffset", Schema.TaskAssignment.DateOffset);
			Sql.SetParameterSourceColumn(command, "@notes", Schema.TaskAssignment.Notes);
			Sql.SetParameterSourceColumn(command, "@id", Schema.TaskAssignment.ID);

			// Indicate how to handle the results
			command.Command.UpdatedRowSource = UpdateRowSource.None;

			return command;
		}

		private CommandWrapper GenerateBatchInsertCommand( ConnectionWrapper connection )
		{
			// Create the command
			string sql = "INSERT INTO [TaskAssignment] ( " +
				"   ShiftAssignmentID" +
				",   TaskID" +
				",   StartTime" +
				",   Duration" +
				",   DateOffset" +
				",   Notes" +
			") VALUES	( " +
				"   @shiftAssignmentID" +
				",   @taskID" +
				",   @startTime" +
				",   @duration" +
				",   @dateOffset" +
				",   @notes" +
			") SET @id = SCOPE_IDENTITY() ";

			CommandWrapper command = Sql.CreateCommand(sql, connection);

			// Create the parameters
			Sql.SetParameterSourceColumn(command, "@shiftAssignmentID", Schema.TaskAssignment.ShiftAssignmentID);
			Sql.SetParameterSourceColumn(command, "@taskID", Schema.TaskAssignment.TaskID);
			Sql.SetParameterSourceColumn(command, "@startTime", Schema.TaskAssignment.StartTime);
			Sql.SetParameterSourceColumn(command, "@duration", Schema.TaskAssignment.Duration);
			Sql.SetParameterSourceColumn(command, "@dateOffset", Schema.TaskAssignment.DateOffset);
			Sql.SetParameterSourceColumn(command, "@notes", Schema.TaskAssignment.Notes);
			Sql.SetParameterSourceColumn(command, "@id", Schema.TaskAssignment.ID, ParameterDirection.Output);

			// Indicate how to handle the results
			command.Command.UpdatedRowSource = UpdateRowSource.OutputParameters;

			return command;
		}

		private CommandWrapper GenerateBatchDeleteCommand( ConnectionWrapper connection )
		{
			// Create the command
			string sql = "DELETE FROM [TaskAssignment] WHERE ID = @id ";
			
			CommandWrapper command = Sql.CreateCommand(sql, connection);

			// Create the parameters
			Sql.SetParameterSourceColumn(command, "@id", Schema.TaskAssignment.ID);

			// Indicate how to handle the results
			command.Command.UpdatedRowSource = UpdateRowSource.None;

			return command;
		}

		#endregion

		#region BatchDataTable Stuff

		private DataTable CreateBatchDataTable()
		{
			DataTable table = new DataTable();
			// RowIndex links each saved row back to its entity and is removed before a bulk copy.
			Sql.AddColumn(table, BaseEntityPersistence.BatchTableSchema.RowIndex);

			Sql.AddColumn(table, Schema.TaskAssignment.ID);
			Sql.AddColumn(table, Schema.TaskAssignment.ShiftAssignmentID);
			Sql.AddColumn(table, Schema.TaskAssignment.TaskID);
			Sql.AddColumn(table, Schema.TaskAssignment.StartTime);
			Sql.AddColumn(table, Schema.TaskAssignment.Duration);
			Sql.AddColumn(table, Schema.TaskAssignment.DateOffset);
			Sql.AddColumn(table, Schema.TaskAssignment.Notes);

			return table;
		}

		private int AddBatchDataTableRow( DataTable batchDataTable, TaskAssignment entity )
		{
			// Indexes run 0, 1, 2 and so on in the order rows are added.
			int rowIndex = batchDataTable.Rows.Count;

			DataRow row = batchDataTable.NewRow();
			Sql.Write(row, BaseEntityPersistence.BatchTableSchema.RowIndex, rowIndex);

			Sql.Write(row, Schema.TaskAssignment.ID, entity.ID);
			Sql.Write(row, Schema.TaskAssignment.ShiftAssignmentID, entity.ShiftAssignmentID);
			Sql.Write(row, Schema.TaskAssignment.TaskID, entity.Task.ID);
			Sql.Write(row, Schema.TaskAssignment.StartTime, entity.StartTime);
			Sql.Write(row, Schema.TaskAssignment.Duration, entity.Duration);
			Sql.Write(row, Schema.TaskAssignment.DateOffset, entity.DateOffset);
			Sql.Write(row, Schema.TaskAssignment.Notes, entity.Notes);
			batchDataTable.Rows.Add(row);
			// AcceptChanges makes the row Unchanged first, because SetAdded and SetModified only
			// work on an Unchanged row, and Delete on an Unchanged row marks it Deleted instead of
			// removing it from the table.
			row.AcceptChanges();

			// Deletion is checked first, so an entity marked for deletion becomes a Deleted row
			// whatever its ID.
			if ( entity.MarkedForDeletion )
				row.Delete();
			else if ( entity.ID == 0 )
				row.SetAdded();
			else
				row.SetModified();
	
			return rowIndex;
		}

		#endregion
	}
}
