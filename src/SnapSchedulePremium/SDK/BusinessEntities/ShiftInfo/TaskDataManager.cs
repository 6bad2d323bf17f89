using System;
using System.Data;
using System.Collections.Generic;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedulePremium.SDK.Schema;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo
{
	/// <summary>
	/// This data manager contains the code that relates to calls
	/// to the underlying data objects on the database.  This will
	/// basically read like a phone directory without all of the
	/// details of the business layer objects being directly accessed.
	/// </summary>
	public class TaskDataManager : BaseDataManager
	{
		#region Class Construction

		/// <summary>
		/// Make this constructor internal so it can't be instantiated from outside
		/// this assembly.
		/// </summary>
		internal TaskDataManager()
		{
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Reads all of the Task objects from the database.
		/// The result is returned as a generic List.
		/// </summary>
		/// <returns>List of BusinessEntity Task objects</returns>
		public List<Task> ReadTasks()
		{
			// The connection is released before the list is returned, so the Task objects must not
			// need it.
			List<Task> results = null;
			using (ConnectionWrapper dbCnx = Sql.GetConnection())
			{
				results = TaskPersistence.Instance.ReadAll(dbCnx);
			}
			return results;
		}

		/// <summary>
		/// Reads all of the Task objects from the database.
		/// The result is returned as a generic Dictionary of the 
		/// integer of the ID and the Task object.
		/// </summary>
		/// <returns>Dictionary of BusinessEntity Task objects with a key of ID</returns>
		public Dictionary<int, Task> ReadTaskDictionary()
		{
			Dictionary<int, Task> results = new Dictionary<int, Task>();
			List<Task> list = ReadTasks();

			foreach (Task task in list)
			{
				// Add throws on a repeated ID; ReadTasks is expected to return unique IDs.
				results.Add(task.ID, task);
			}
			return results;
		}

		/// <summary>
		/// Reads a Task object by the identity ID and returns
		/// the object.
		/// </summary>
		/// <param name="taskID">Task Identity ID of object to read</param>
		/// <returns>Task BusinessEntity object</returns>
		public Task ReadTask(int taskID)
		{
			Task task = null;
			using (ConnectionWrapper dbCnx = Sql.GetConnection())
			{
				task = TaskPersistence.Instance.Read(dbCnx, taskID);
			}
			return task;
		}

		/// <summary>
		/// Reads a Task object by the natural code key and returns
		/// the object.
		/// </summary>
		/// <param name="code">Task Code value is the key to the object read</param>
		/// <returns>Task object</returns>
		public Task ReadTask(string code)
		{
			// Stays 0 when no row matches the code, so ReadTask(0) decides what an unknown code
			// returns.
			int id = 0;
			using (ConnectionWrapper dbCnx = Sql.GetConnection())
			{
				string sql = "SELECT ID FROM Task WHERE Code = @code";
				CommandWrapper cmd = Sql.CreateCommand(sql, dbCnx);
				Sql.SetParameter(cmd, "@code", SnapSchedulePremium.SDK.Schema.Task.Code, code);
				DataTable dt = Sql.GetSingleTable(Sql.ExecuteDataSet(cmd));
				if (dt.Rows.Count > 0)
				{
					// Only the first row is used if the code matches several.
					id = Convert.ToInt32(
						Sql.ReadInt(dt.Rows[0],SnapSchedulePremium.SDK.Schema.Task.ID));
				}
			}
			return ReadTask(id);
		}

		/// <summary>
		/// Saves the object into the database.  This method
		/// examines the object flags to I/U/D the appropriate 
		/// row in the database.
		/// </summary>
		/// <param name="task">Business entity object to save</param>
		public bool SaveTask(Task task)
		{
			bool retval = true;

			TORSATRA.Framework.SDK.ArgumentValidation.CheckNull(task, "Task");

			// The transaction is opened before the connection so the connection can join it.
			using (TransactionWrapper dbTran = Sql.GetTransaction())
			{
				using (ConnectionWrapper dbCnx = Sql.GetConnection())
				{
					retval &= TaskPersistence.Instance.Save(dbCnx, task);
				}
				// Without Complete, disposing the transaction rolls the save back, so a false
				// result from Save leaves nothing written.
				if (retval)
				{
					dbTran.Complete();
				}
			}
			return retval;
		}

		#endregion
	}
}
