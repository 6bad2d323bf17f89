/*
 * Reads shift assignments and their task assignments from SQL tables, and saves a shift assignment
 * together with its task assignments inside one transaction. The full reader first loads every
 * task assignment whose day offset falls in the range and groups them by shift assignment ID. It
 * then queries the shift assignments for the same dates and attaches each group. Along the way it
 * swaps in caller-supplied Shift, Employee and Task objects matched by ID. The single-record read
 * loads one assignment and refills its task list with a separate query. Saving writes the parent
 * before its children for a new assignment and the children first otherwise.
 */
namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using TORSATRA.Framework.SDK;
    using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;
    using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.EmployeeInfo;
    using TORSATRA.SqlDriver.SDK;

    /// <summary>
    /// Manages data access to shift information
    /// </summary>
    public class ShiftAssignmentDataManager : BaseDataManager
    {
        #region Initialization Methods

        /// <summary>
        /// Initializes a new instance of the ShiftAssignmentDataManager
        /// class. ShiftAssignmentDataManager instances must be created through
        /// the BusinessEntities factory.
        /// </summary>
        internal ShiftAssignmentDataManager()
            : base()
        {
        }

        #endregion

        #region private

        /// <summary>
        /// Retrieves all task assignments in the date range specified.
        /// </summary>
        private Dictionary<int, List<TaskAssignment>> ReadTaskAssignmentListDictionary(
            DateTime startDate, DateTime endDate, Dictionary<int, Task> taskDictionary)
        {
            // Maps a shift assignment ID to its task assignments, kept in ascending DateOffset
            // order because of the ORDER BY.
            Dictionary<int, List<TaskAssignment>> dictionary = new Dictionary<int, List<TaskAssignment>>();

            // Task assignments are filtered by a day offset rather than a date, so both bounds are
            // converted with DateRange.DateToDaysOffset. Both bounds are inclusive.
            const string sql
                = "SELECT * FROM TaskAssignment " +
                  " WHERE TaskAssignment.DateOffset >= @startDateOffset AND TaskAssignment.DateOffset <= @endDateOffset " +
                  "ORDER BY TaskAssignment.DateOffset";

            using (ConnectionWrapper connection = Sql.GetConnection())
            {
                CommandWrapper command = Sql.CreateCommand(sql, connection);
                Sql.SetParameter(command, "@startDateOffset", Schema.TaskAssignment.DateOffset, DateRange.DateToDaysOffset(startDate));
                Sql.SetParameter(command, "@endDateOffset", Schema.TaskAssignment.DateOffset, DateRange.DateToDaysOffset(endDate));

                DataTable table = Sql.GetSingleTable(Sql.ExecuteDataSet(command));

                foreach (DataRow row in table.Rows)
                {
                    TaskAssignment taskAssignment = new TaskAssignment();
                    TaskAssignmentPersistence.Instance.Populate(taskAssignment, connection, row);

                    // Rows whose task ID is in the caller's dictionary share that preloaded Task
                    // instance. Other rows keep the Task object that Populate produced.
                    if ((taskDictionary != null) && (taskDictionary.ContainsKey(taskAssignment.Task.ID)))
                    {
                        taskAssignment.Task = taskDictionary[taskAssignment.Task.ID];
                    }

                    // The first row seen for a shift assignment ID creates its list, and later
                    // rows with the same ID append to it.
                    if (!dictionary.ContainsKey(taskAssignment.ShiftAssignmentID))
                    {
                        dictionary.Add(taskAssignment.ShiftAssignmentID, new List<TaskAssignment>());
                    }

                    dictionary[taskAssignment.ShiftAssignmentID].Add(taskAssignment);
                }
            }

            return dictionary;
        }

        #endregion

        #region read shift methods

        /// <summary>
        /// Retrieves all shift assignments in the specified date range. Does
        /// populate Shift. Does not populate TaskAssignments.
        /// </summary>
        public List<ShiftAssignment> ReadShiftAssignmentsNoChildren(DateTime startDate, DateTime endDate, bool withAssignmentReasonOnly)
        {
            // There is no ORDER BY here, so the order of the returned list is whatever the
            // database yields.
            const string sql
                = "SELECT * FROM ShiftAssignment " +
                  " WHERE ShiftAssignment.Date >= @startDate AND ShiftAssignment.Date <= @endDate ";

            List<ShiftAssignment> list = new List<ShiftAssignment>();

            using (ConnectionWrapper connection = Sql.GetConnection())
            {
                string sqlString = sql;
                // The reason filter is appended before the command is created. With the flag set,
                // rows with a null AssignmentReason_DefID are left out.
                if (withAssignmentReasonOnly) { sqlString += " AND ShiftAssignment.AssignmentReason_DefID IS NOT NULL "; }
                CommandWrapper command = Sql.CreateCommand(sqlString, connection);
                Sql.SetParameter(command, "@startDate", Schema.ShiftAssignment.Date, startDate);
                Sql.SetParameter(command, "@endDate", Schema.ShiftAssignment.Date, endDate);

                DataSet dataSet = Sql.ExecuteDataSet(command);

                DataTable table = Sql.GetTable(dataSet, 0);

                foreach (DataRow row in table.Rows)
                {
                    ShiftAssignment shiftAssignment = new ShiftAssignment();
                    // Only the row's own data is loaded. TaskAssignments is left as the new object
                    // built it, as the summary states.
                    ShiftAssignmentPersistence.Instance.Populate(shiftAssignment, connection, row);
                    list.Add(shiftAssignment);
                }
            }

            return list;
        }

        /// <summary>
        /// Retrieves all shift assignments in the date range specified. Does
        /// populate TaskAssignment.
        /// </summary>
        public List<ShiftAssignment> ReadShiftAssignments(DateTime startDate, DateTime endDate)
        {
            // Zero IDs disable the employee and shift filters, and null dictionaries mean no
            // preloaded objects are substituted.
            return this.ReadShiftAssignments(startDate, endDate, 0, 0, null, null, null);
        }

        /// <summary>
        /// Retrieves all shift assignments in the date range specified. Does
        /// populate TaskAssignment.
        /// </summary>
        public List<ShiftAssignment> ReadShiftAssignments(DateTime startDate, DateTime endDate,
            Dictionary<int, Shift> shiftDictionary, Dictionary<int, Employee> employeeDictionary,
            Dictionary<int, Task> taskDictionary)
        {
            return this.ReadShiftAssignments(startDate, endDate, 0, 0, shiftDictionary, employeeDictionary, taskDictionary);
        }

        /// <summary>
        /// Retrieves all shift assignments in the date range specified. Does
        /// populate TaskAssignment.
        /// </summary>
        public List<ShiftAssignment> ReadShiftAssignments(DateTime startDate, DateTime endDate,
            int employeeID, int shiftID, Dictionary<int, Shift> shiftDictionary,
            Dictionary<int, Employee> employeeDictionary, Dictionary<int, Task> taskDictionary)
        {
            // Task assignments are read first, on their own connection, for the same date range
            // converted to day offsets. A group is attached only if a shift assignment with its ID
            // is returned below.
            Dictionary<int, List<TaskAssignment>> taskAssignmentDictionary = this.ReadTaskAssignmentListDictionary(startDate, endDate, taskDictionary);

            List<ShiftAssignment> list = new List<ShiftAssignment>();

            string sql
                = "SELECT * FROM ShiftAssignment " +
                  " WHERE ShiftAssignment.Date >= @startDate AND ShiftAssignment.Date <= @endDate ";

            // A filter clause is added only for a positive ID. For example, employeeID 5 with
            // shiftID 0 adds just the EmployeeID condition.
            if (employeeID > 0) { sql += "AND ShiftAssignment.EmployeeID = @employeeID "; }
            if (shiftID > 0) { sql += "AND ShiftAssignment.ShiftID = @shiftID "; }

            // ORDER BY is appended last so that the optional conditions come before it in the
            // statement.
            sql += "ORDER BY ShiftAssignment.Date";

            using (ConnectionWrapper connection = Sql.GetConnection())
            {
                CommandWrapper command = Sql.CreateCommand(sql, connection);
                // The parameters set here must match the clauses appended above. The two
                // conditional SetParameter calls use the same positive-ID tests.
                Sql.SetParameter(command, "@startDate", Schema.ShiftAssignment.Date, startDate);
                Sql.SetParameter(command, "@endDate", Schema.ShiftAssignment.Date, endDate);
                if (employeeID > 0) { Sql.SetParameter(command, "@employeeID", Schema.ShiftAssignment.EmployeeID, employeeID); }
                if (shiftID > 0) { Sql.SetParameter(command, "@shiftID", Schema.ShiftAssignment.ShiftID, shiftID); }

                DataTable table = Sql.GetSingleTable(Sql.ExecuteDataSet(command));

                foreach (DataRow row in table.Rows)
                {
                    ShiftAssignment shiftAssignment = new ShiftAssignment();
                    ShiftAssignmentPersistence.Instance.Populate(shiftAssignment, connection, row);
                    // Substituting the caller's instances lets many assignments share one Shift or
                    // Employee object instead of holding separate copies.
                    if (shiftDictionary != null && shiftDictionary.ContainsKey(shiftAssignment.Shift.ID))
                    {
                        shiftAssignment.Shift = shiftDictionary[shiftAssignment.Shift.ID];
                    }
                    if (employeeDictionary != null && employeeDictionary.ContainsKey(shiftAssignment.Employee.ID))
                    {
                        shiftAssignment.Employee = employeeDictionary[shiftAssignment.Employee.ID];
                    }
                    // AddRange appends the grouped task assignments to whatever list the populated
                    // object already holds.
                    if (taskAssignmentDictionary.ContainsKey(shiftAssignment.ID))
                    {
                        shiftAssignment.TaskAssignments.AddRange(taskAssignmentDictionary[shiftAssignment.ID]);
                    }
                    // The substitutions above go through setters, so the flag is cleared to
                    // present the freshly read assignment as unchanged.
                    shiftAssignment.IsDirty = false;
                    list.Add(shiftAssignment);
                }
            }

            return list;
        }

        /// <summary>
        /// Retrieves a shift assignment with a specified ID. Does populate
        /// the shift assignment's TaskAssignment collection.
        /// </summary>
        /// <param name="shiftAssignmentID">The ID of the desired shift assignment.</param>
        /// <returns>An instance of ShiftAssignment containing the read data.</returns>
        public ShiftAssignment ReadShiftAssignment(int shiftAssignmentID)
        {
            // read the shift assignment.
            ShiftAssignment shiftAssignment = null;

            using (ConnectionWrapper connection = Sql.GetConnection())
            {
                // PopulateTaskAssignments opens its own connection while this one is still open.
                // It refills the task list of whatever Read returned.
                shiftAssignment = ShiftAssignmentPersistence.Instance.Read(connection, shiftAssignmentID);
                PopulateTaskAssignments(shiftAssignment);
            }

            return shiftAssignment;
        }

        /// <summary>
        /// Populate the specified shiftassignment's task assignment collection.
        /// </summary>
        /// <param name="shiftAssignment">The shift assignment to populate.</param>
        private void PopulateTaskAssignments(ShiftAssignment shiftAssignment)
        {
            // Both the assignment and its task list are checked before Clear is called on that
            // list.
            ArgumentValidation.CheckNull(shiftAssignment, "shiftAssignment");
            ArgumentValidation.CheckNull(shiftAssignment.TaskAssignments, "shiftAssignment.TaskAssignments");

            // always clear before repopulating.
            shiftAssignment.TaskAssignments.Clear();

            using (ConnectionWrapper connection = Sql.GetConnection())
            {
                // Unlike the range reader, this query has no date condition and no ORDER BY. No
                // Task substitution is done, so each task assignment keeps what Populate produced.
                string sql = "SELECT * FROM TaskAssignment "
                    + "WHERE ShiftAssignmentID = @shiftAssignmentID ";

                CommandWrapper command = Sql.CreateCommand(sql, connection);
                Sql.SetParameter(command, "@shiftAssignmentID",
                    Schema.TaskAssignment.ShiftAssignmentID, shiftAssignment.ID);

                DataTable table = Sql.GetSingleTable(Sql.ExecuteDataSet(command));

                // A null table leaves the list cleared and empty.
                if (table != null)
                {
                    foreach (DataRow row in table.Rows)
                    {
                        TaskAssignment taskAssignment = new TaskAssignment();
                        TaskAssignmentPersistence.Instance.Populate(taskAssignment, connection, row);
                        shiftAssignment.TaskAssignments.Add(taskAssignment);
                    }
                }
            }
        }

        #endregion

        #region save shift methods

        /// <summary>
        /// Saves the dictated shift assignment.
        /// </summary>
        /// <param name="shiftAssignment">The shift assignment to save.</param>
        /// <returns>Returns true if the operation is successful.</returns>
        public bool SaveShiftAssignment(ShiftAssignment shiftAssignment)
        {
            // Starts true and is ANDed with the result of every save, so one failed save leaves it
            // false for the rest of the method.
            bool success = true;

            ArgumentValidation.CheckNull(shiftAssignment, "ShiftAssignment");

            // The connection is opened inside the transaction wrapper. Complete is called only
            // after every save has been attempted and all of them succeeded.
            using (TransactionWrapper txn = Sql.GetTransaction())
            {
                using (ConnectionWrapper connection = Sql.GetConnection())
                {
                    // save shift first if new
                    if (shiftAssignment.ID == 0)
                    {
                        // The loop below reads shiftAssignment.ID after this save, so each child
                        // gets whatever ID the save leaves on the parent.
                        success &= ShiftAssignmentPersistence.Instance.Save(connection, shiftAssignment);
                        foreach (TaskAssignment ta in shiftAssignment.TaskAssignments)
                        {
                            // A parent marked for deletion marks every child too. A child already
                            // marked stays marked even if the parent is not.
                            ta.MarkedForDeletion |= shiftAssignment.MarkedForDeletion;
                            // The child's day offset is recomputed from the parent's date, so the
                            // range reader, which filters children by offset, finds them with
                            // their parent.
                            ta.DateOffset = DateRange.DateToDaysOffset(shiftAssignment.Date);
                            ta.ShiftAssignmentID = shiftAssignment.ID;
                            success &= TaskAssignmentPersistence.Instance.Save(connection, ta);
                        }
                    }
                    // save children first if existing
                    else
                    {
                        // The ID of an existing assignment is already known, so the children can
                        // be saved first. When the parent is marked for deletion, its children are
                        // processed, and marked, before it.
                        foreach (TaskAssignment ta in shiftAssignment.TaskAssignments)
                        {
                            ta.MarkedForDeletion |= shiftAssignment.MarkedForDeletion;
                            ta.DateOffset = DateRange.DateToDaysOffset(shiftAssignment.Date);
                            ta.ShiftAssignmentID = shiftAssignment.ID;
                            success &= TaskAssignmentPersistence.Instance.Save(connection, ta);
                        }
                        // The parent's result is ANDed in last, so a failed parent save also
                        // prevents completion.
                        success &= ShiftAssignmentPersistence.Instance.Save(connection, shiftAssignment);
                    }
                }

                if (success) { txn.Complete(); }
            }

            // False means at least one save reported failure and the transaction was not
            // completed.
            return success;
        }

        #endregion
    }
}
