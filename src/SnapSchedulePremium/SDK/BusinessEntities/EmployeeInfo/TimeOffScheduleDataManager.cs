/*
 * Loads time-off schedules by date range and saves single entries, with each call opening its own
 * connection through Sql. The two short readers pass zero for the employee and reason filters,
 * which the full reader treats as "no filter". The full reader builds the query text and its
 * parameters under matching conditions and fills each row through TimeOffSchedulePersistence. It
 * can then swap in reason and employee objects supplied by the caller. Saving runs inside a
 * transaction that is completed only when the persistence save reports success.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.EmployeeInfo
{
    public class TimeOffScheduleDataManager : BaseDataManager
    {
        #region  TO BE USED. Do not remove. Constructors

        // ******************************************************************
        internal TimeOffScheduleDataManager()
            : base()
        {
        }

        #endregion // Constructors

        #region  TO BE USED. Do not remove. Methods

		// ******************************************************************
		public List<TimeOffSchedule> ReadTimeOffSchedules(DateTime startDate, DateTime endDate)
		{
			// Zero IDs and null dictionaries return every schedule from startDate through endDate,
			// with reason and employee objects left as populated.
			return this.ReadTimeOffSchedules(
                startDate, 
                endDate, 
                0,
                0,
                null,
                null);
		}

		// ******************************************************************
        public List<TimeOffSchedule> ReadTimeOffSchedules(
            DateTime startDate, 
            DateTime endDate, 
            Dictionary<int, TimeOffReason> timeOffReasonDictionary, 
            Dictionary<int, Employee> employeeDictionary)
		{
            // Same unfiltered range, but reasons and employees are replaced from the given
            // dictionaries where their IDs are found.
            return this.ReadTimeOffSchedules(
                startDate,
                endDate,
                0,
                0,
                timeOffReasonDictionary,
                employeeDictionary);
        }

        // ******************************************************************
        public List<TimeOffSchedule> ReadTimeOffSchedules(
            DateTime startDate,
            DateTime endDate,
            int employeeID,
            int timeOffReasonID,
            Dictionary<int, TimeOffReason> timeOffReasonDictionary,
            Dictionary<int, Employee> employeeDictionary)
        {
            List<TimeOffSchedule> timeOffScheduleList = new List<TimeOffSchedule>();

            using (ConnectionWrapper connection = Sql.GetConnection())
            {
                // Both bounds are inclusive, so rows dated exactly on startDate or endDate are
                // returned.
                string commandText = "SELECT * FROM TimeOffSchedule " +
                    " WHERE TimeOffSchedule.Date >= @startDate AND TimeOffSchedule.Date <= @endDate ";

                // Only positive IDs add a filter; zero or negative leaves the column unrestricted.
                // For example, employeeID 7 with timeOffReasonID 0 ends the text with "AND
                // TimeOffSchedule.EmployeeID = @employeeID ORDER BY TimeOffSchedule.Date".
                if (employeeID > 0)
                {
                    commandText += "AND TimeOffSchedule.EmployeeID = @employeeID ";
                }

                if (timeOffReasonID > 0)
                {
                    commandText += "AND TimeOffSchedule.TimeOffReasonID = @timeOffReasonID ";
                }

                commandText += "ORDER BY TimeOffSchedule.Date";

                CommandWrapper command = Sql.CreateCommand(commandText, connection);

                Sql.SetParameter(command, "@startDate", Schema.TimeOffSchedule.Date, startDate);
                Sql.SetParameter(command, "@endDate", Schema.TimeOffSchedule.Date, endDate);

                // These checks must match the ones that appended the clauses, so every parameter
                // named in the text is set and no extra one is.
                if (employeeID > 0)
                {
                    Sql.SetParameter(command, "@employeeID", Schema.TimeOffSchedule.EmployeeID, employeeID);
                }

                if (timeOffReasonID > 0)
                {
                    Sql.SetParameter(command, "@timeOffReasonID", Schema.TimeOffSchedule.TimeOffReasonID, timeOffReasonID);
                }

                // Read the data from the database into a table.
                DataTable table = Sql.GetSingleTable(Sql.ExecuteDataSet(command));

                // Populate the collection with the data from the table
                foreach (DataRow row in table.Rows)
				{
                    TimeOffSchedule timeOffSchedule = new TimeOffSchedule();
					TimeOffSchedulePersistence.Instance.Populate(timeOffSchedule, connection, row);

					// The reason object set by Populate is replaced by the caller's instance with
					// the same ID, so many schedules share one object; IDs missing from the
					// dictionary keep the populated object.
					if (timeOffReasonDictionary != null && timeOffReasonDictionary.ContainsKey(timeOffSchedule.TimeOffReason.ID))
					{
						timeOffSchedule.TimeOffReason = timeOffReasonDictionary[timeOffSchedule.TimeOffReason.ID];
					}

					// Same substitution for the employee, keyed by the populated employee's ID.
					if (employeeDictionary != null && employeeDictionary.ContainsKey(timeOffSchedule.Employee.ID))
					{
						timeOffSchedule.Employee = employeeDictionary[timeOffSchedule.Employee.ID];
					}

                    // Cleared after the assignments above so the returned schedule reads as
                    // unchanged.
                    timeOffSchedule.IsDirty = false;
					timeOffScheduleList.Add(timeOffSchedule);
				}
            }

            return timeOffScheduleList;
        }

		// ******************************************************************
        public TimeOffSchedule ReadTimeOffSchedule(int timeOffScheduleID)
		{
            TimeOffSchedule timeOffSchedule = null;
			using (ConnectionWrapper connection = Sql.GetConnection())
            {
                timeOffSchedule = TimeOffSchedulePersistence.Instance.Read(connection, timeOffScheduleID);
                // Only the reason is re-read, on the same connection and by the ID the schedule
                // was loaded with; the employee stays as read.
                timeOffSchedule.TimeOffReason = TimeOffReasonPersistence.Instance.Read(connection, timeOffSchedule.TimeOffReason.ID);
            }

			return timeOffSchedule;
		}

		// ******************************************************************
        public bool SaveTimeOffSchedule(TimeOffSchedule timeOffSchedule)
        {
            bool success = true;

            // A null schedule fails here, before any transaction or connection opens.
            ArgumentValidation.CheckNull(timeOffSchedule, "timeOffSchedule");

            using (TransactionWrapper transaction = Sql.GetTransaction())
            {
                using (ConnectionWrapper connection = Sql.GetConnection())
                {
                    success &= TimeOffSchedulePersistence.Instance.Save(connection, timeOffSchedule);
                }

                // On false, the using block disposes the transaction without Complete having been
                // called.
                if (success == true)
                {
                    transaction.Complete();
                }
            }

            return success;
        }

        #endregion // Methods
    }
}
