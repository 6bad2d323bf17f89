/*
 * Wraps a SqlCommand whose SQL text is rewritten before the command is created. When a list of
 * location IDs is given, every reference to one of several location-scoped tables is replaced by a
 * subquery that keeps only the rows tied to those locations. GetLocationFilteredSQL drives the
 * rewrite table by table, and ReplaceTableNameWithSelectSQL does the regex work for one table. The
 * finished command gets a fixed timeout and whatever transaction TransactionWrapper reports, and
 * callers add parameters through AddParameter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text.RegularExpressions;

namespace TORSATRA.SqlDriver.SDK
{
    #region CommandWrapper
    internal class CommandWrapper
    {
        private SqlCommand command;

        #region Constructors
        /// <summary>
        /// The ConnectionWrapper overloads unwrap it to its SqlConnection. The forms without a list
        /// pass null IDs, which leaves the SQL unchanged.
        /// </summary>
        internal CommandWrapper(string SQL, ConnectionWrapper connectionWrapper)
            : this(SQL, connectionWrapper.Connection, null)
        {

        }

        internal CommandWrapper(string SQL, ConnectionWrapper connectionWrapper, List<int> filteredLocationIDs)
            : this(SQL, connectionWrapper.Connection, filteredLocationIDs)
        {

        }

        internal CommandWrapper(string SQL, SqlConnection connection)
            : this(SQL, connection, null)
        {

        }

        internal CommandWrapper(string SQL, SqlConnection connection, List<int> filteredLocationIDs)
        {
            string filteredSQL = GetLocationFilteredSQL(SQL, filteredLocationIDs);
            command = new SqlCommand(filteredSQL, connection);
            // CommandTimeout is in seconds, so a command may run for two minutes before SqlClient
            // stops waiting.
            command.CommandTimeout = 120;
            // Commands built while TransactionWrapper reports a transaction are enlisted in it.
            command.Transaction = TransactionWrapper.GetTransaction();
        }
        #endregion

        internal SqlCommand Command
        {
            get { return command; }
        }

        #region AddParameter
        internal SqlParameter AddParameter(string parameterName, SqlDbType sqlDbType)
        {
            return command.Parameters.Add(parameterName, sqlDbType);
        }

        internal SqlParameter AddParameter(string parameterName, SqlDbType sqlDbType, int size)
        {
            return command.Parameters.Add(parameterName, sqlDbType, size);
        }
        #endregion

        #region Data Filter on Location

        /// <summary>
        /// Works in three passes over a padded copy of the SQL. The first pass normalizes the table
        /// name, the second swaps the FROM and JOIN targets for the subquery, and the third removes
        /// the doubled alias. If the bare name never appears between whitespace after the first
        /// pass, the original, unpadded SQL is returned.
        /// </summary>
        private string ReplaceTableNameWithSelectSQL(string SQL, string tableName, string selectSQL)
        {
            // Pad the content with a space, so regex replacement of
            // table name surrounded by \s always matches the first one.
            string filteredSQL = SQL + " ";

            // The tablename may or may not be enclosed in brackets.
            string tableNameOptionalBrackets = @"\[{0,1}\s*" + tableName + @"\s*\]{0,1}";

            // Strip the brackets from the table name.
            filteredSQL =
                Regex.Replace(
                    filteredSQL,
                    string.Format(@"(?i)(?s)(\s)({0})(\s|;|\))", tableNameOptionalBrackets),
                    string.Format("$1{0} $3", tableName));

            // Example: the first pass turns "SELECT * FROM [Employee] WHERE ID = 1" into "... FROM
            // Employee  WHERE ...", so this test matches. The FROM pass then yields "FROM (SELECT
            // DISTINCT Employee.* ...) AS Employee WHERE". With "FROM Employee e", the alias pass
            // reduces "AS Employee e" to just "e", so the query's own alias still resolves.
            if (new Regex(string.Format(@"(?i)(?s)\s{0}\s", tableName)).IsMatch(filteredSQL))
            {
                // FROM
                filteredSQL =
                    Regex.Replace(
                    filteredSQL,
                    string.Format(@"(?i)(?s)(\bSELECT\s+)(.+?)(\bFROM\s+)({0})(\s)", tableName),
                    string.Format("$1$2$3{0}$5", selectSQL));

                // JOIN
                filteredSQL =
                    Regex.Replace(
                    filteredSQL,
                    string.Format(@"(?i)(?s)(\sJOIN\s+)({0})(\s)", tableName),
                    string.Format("$1{0}$3", selectSQL));

                // Remove the duplicate alias left behind when the table already had one, with or
                // without AS; a keyword after the table is no alias.
                filteredSQL =
                Regex.Replace(
                filteredSQL,
                string.Format(@"(?i)(?s)(\s+AS\s+{0})(\s+AS\s+|\s+(?!(?:WHERE|INNER|LEFT|RIGHT|FULL|CROSS|OUTER|JOIN|ON|ORDER|GROUP|HAVING|UNION|EXCEPT|INTERSECT|OPTION|FOR|WITH|FROM|SELECT|INSERT|UPDATE|DELETE|SET|IF|ELSE|BEGIN|END|DECLARE|EXEC|RETURN)\b)(?=[\w\[]))", tableName),
                "$2");

                // Only this branch returns the padded text, including its trailing space.
                return filteredSQL;
            }
            return SQL;
        }

        /// <summary>
        /// Returns the SQL unchanged when the list is null or empty. Otherwise the IDs are joined
        /// into a comma list, for example 3 and 7 become "3,7", and that text is placed directly
        /// into the IN clause of each subquery.
        /// </summary>
        private string GetLocationFilteredSQL(string SQL, List<int> filteredLocationIDs)
        {
            string filteredSQL = SQL;

            if (filteredLocationIDs != null && filteredLocationIDs.Count > 0)
            {
                string locIDsString =
                        string.Join(",", filteredLocationIDs.ConvertAll<string>(delegate(int locationID) { return locationID.ToString(); }).ToArray());

                // Employee
                string employeeSelectSQL =
                    string.Format(
                        "(SELECT DISTINCT Employee.* FROM Employee JOIN EmployeeLocation ON Employee.ID = EmployeeLocation.EmployeeID WHERE LocationID IN ({0})) AS Employee",
                        locIDsString);
                // The order of the passes matters. Each inserted subquery names only its own
                // table, EmployeeLocation (which is never replaced), or tables handled in earlier
                // passes; for example, Shift is handled before ShiftAssignment,
                // OpenShiftAssignment and Punch. Because of this, later passes do not find
                // standalone names to rewrite inside earlier inserted text.
                filteredSQL =
                    ReplaceTableNameWithSelectSQL(
                        filteredSQL, "Employee", employeeSelectSQL);

                // Shift
                string shiftSelectSQL =
                    string.Format(
                        "(SELECT DISTINCT Shift.* FROM Shift WHERE LocationID IN ({0})) AS Shift ",
                        locIDsString);
                filteredSQL =
                    ReplaceTableNameWithSelectSQL(
                        filteredSQL, "Shift", shiftSelectSQL);

                // Location
                string locationSelectSQL =
                    string.Format(
                        "(SELECT DISTINCT Location.* FROM Location WHERE ID IN ({0})) AS Location ",
                        locIDsString);
                // Location rows are filtered on their own ID, because the list itself holds
                // location IDs.
                filteredSQL =
                    ReplaceTableNameWithSelectSQL(
                        filteredSQL, "Location", locationSelectSQL);

                // ShiftAssignment
                string shiftAssignmentSelectSQL =
                    string.Format(
                        "(SELECT DISTINCT ShiftAssignment.* FROM ShiftAssignment JOIN Shift ON ShiftAssignment.ShiftID = Shift.ID JOIN EmployeeLocation ON ShiftAssignment.EmployeeID = EmployeeLocation.EmployeeID WHERE EmployeeLocation.LocationID IN ({0}) AND Shift.LocationID IN ({0})) AS ShiftAssignment",
                        locIDsString);
                // A ShiftAssignment row is kept only when both the shift's location and one of the
                // employee's locations are in the list. DISTINCT collapses the duplicate rows that
                // the EmployeeLocation join produces for an employee with several listed
                // locations.
                filteredSQL =
                    ReplaceTableNameWithSelectSQL(
                        filteredSQL, "ShiftAssignment", shiftAssignmentSelectSQL);

                // ShiftRequirement
                string shiftRequirementSelectSQL =
                    string.Format(
                        "(SELECT DISTINCT ShiftRequirement.* FROM ShiftRequirement JOIN Shift ON ShiftRequirement.ShiftID = Shift.ID WHERE Shift.LocationID IN ({0})) AS ShiftRequirement",
                        locIDsString);
                filteredSQL =
                    ReplaceTableNameWithSelectSQL(
                        filteredSQL, "ShiftRequirement", shiftRequirementSelectSQL);

                // TimeOffSchedule
                string timeOffScheduleSelectSQL =
                    string.Format(
                        "(SELECT DISTINCT TimeOffSchedule.* FROM TimeOffSchedule JOIN EmployeeLocation ON TimeOffSchedule.EmployeeID = EmployeeLocation.EmployeeID WHERE EmployeeLocation.LocationID IN ({0})) AS TimeOffSchedule",
                        locIDsString);
                filteredSQL =
                    ReplaceTableNameWithSelectSQL(
                        filteredSQL, "TimeOffSchedule", timeOffScheduleSelectSQL);


                // TaskAssignment
                string taskAssignmentSelectSQL =
                    string.Format(
                        "(SELECT DISTINCT TaskAssignment.* FROM TaskAssignment JOIN ShiftAssignment ON TaskAssignment.ShiftAssignmentID = ShiftAssignment.ID JOIN Shift ON ShiftAssignment.ShiftID = Shift.ID JOIN EmployeeLocation ON ShiftAssignment.EmployeeID = EmployeeLocation.EmployeeID WHERE Shift.LocationID IN ({0}) AND EmployeeLocation.LocationID IN ({0})) AS TaskAssignment",
                        locIDsString);
                // The lower-case name still matches because every pattern in
                // ReplaceTableNameWithSelectSQL is case-insensitive. The first pass writes the
                // name back in this casing.
                filteredSQL =
                    ReplaceTableNameWithSelectSQL(
                        filteredSQL, "taskAssignment", taskAssignmentSelectSQL);


                // OpenShiftAssignment
                string openShiftAssignmentSelectSQL =
                    string.Format(
                        "(SELECT DISTINCT OpenShiftAssignment.* FROM OpenShiftAssignment JOIN Shift ON OpenShiftAssignment.ShiftID = Shift.ID WHERE Shift.LocationID IN ({0})) AS OpenShiftAssignment",
                        locIDsString);
                filteredSQL =
                    ReplaceTableNameWithSelectSQL(
                        filteredSQL, "OpenShiftAssignment", openShiftAssignmentSelectSQL);


                // Punch
                string punchSelectSQL =
                    string.Format(
                        "(SELECT DISTINCT Punch.* FROM Punch JOIN Shift ON Punch.ShiftID = Shift.ID JOIN EmployeeLocation ON Punch.EmployeeID = EmployeeLocation.EmployeeID WHERE EmployeeLocation.LocationID IN ({0}) AND Shift.LocationID IN ({0})) AS Punch",
                        locIDsString);
                filteredSQL =
                    ReplaceTableNameWithSelectSQL(
                        filteredSQL, "Punch", punchSelectSQL);


                // ToDo
                string toDoSelectSQL =
                    string.Format(
                        "(SELECT DISTINCT ToDo.* FROM ToDo JOIN EmployeeLocation ON ToDo.EmployeeID = EmployeeLocation.EmployeeID WHERE EmployeeLocation.LocationID IN ({0})) AS ToDo",
                        locIDsString);
                filteredSQL =
                    ReplaceTableNameWithSelectSQL(
                        filteredSQL, "ToDo", toDoSelectSQL);
            }

            return filteredSQL;
        }
        #endregion
    }
    #endregion
}
