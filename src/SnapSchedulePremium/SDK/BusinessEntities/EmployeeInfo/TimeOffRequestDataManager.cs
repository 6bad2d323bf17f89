/*
 * Reads and saves time-off requests, opening a separate connection for each call and releasing it
 * on return. The list readers build either a date-range or a per-employee SELECT and turn each row
 * into a TimeOffRequest through the persistence class's Populate. When the caller supplies lookup
 * dictionaries, the caller's reason and employee objects are swapped in by ID. Single reads and
 * saves go through TimeOffRequestPersistence, and saves run inside a transaction that is completed
 * only when the save reports success.
 */
using System;
using System.Data;
using System.Collections.Generic;

using TORSATRA.SqlDriver.SDK;
using TORSATRA.Framework.SDK;
using BusinessEntitiesSDK = TORSATRA.SnapSchedulePremium.SDK.BusinessEntities;
using SchemaSDK = TORSATRA.SnapSchedulePremium.SDK.Schema;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.EmployeeInfo
{
    public class TimeOffRequestDataManager : BusinessEntitiesSDK.Base.BaseDataManager
    {

	    #region Constructors

	    /// <summary>
	    /// Internal, so instances can only be created inside this assembly.
	    /// </summary>
	    internal TimeOffRequestDataManager()
	    {
	    }

	    #endregion

        /// <summary>
        /// Passing 0 for both IDs turns off the employee and reason filters, and the null
        /// dictionaries leave the references that Populate set.
        /// </summary>
        public List<TimeOffRequest> ReadTimeOffRequests(DateTime startDate, DateTime endDate)
        {
            return this.ReadTimeOffRequests(startDate, endDate, 0, 0, null, null);
        }

        public List<TimeOffRequest> ReadTimeOffRequests(DateTime startDate, DateTime endDate, Dictionary<int, TimeOffReason> timeOffReasonDictionary, Dictionary<int, Employee> employeeDictionary)
        {
            return this.ReadTimeOffRequests(startDate, endDate, 0, 0, timeOffReasonDictionary, employeeDictionary);
        }

        /// <summary>
        /// Both date bounds are inclusive, and results are ordered by Date. A filter is added only
        /// for an ID above 0, so 0 or a negative value means any employee or any reason.
        /// </summary>
        public List<TimeOffRequest> ReadTimeOffRequests(DateTime startDate, DateTime endDate, int employeeID, int timeOffReasonID, Dictionary<int, TimeOffReason> timeOffReasonDictionary, Dictionary<int, Employee> employeeDictionary)
        {
            using (ConnectionWrapper connection = Sql.GetConnection())
            {

                // define entities
                List<TimeOffRequest> entities = new List<TimeOffRequest>();


                // define sql query
                string sqlQuery = "SELECT * FROM TimeOffRequest " +
                                  "WHERE TimeOffRequest.Date >= @startDate AND TimeOffRequest.Date <= @endDate ";
                if (employeeID > 0)
                {
                    sqlQuery += "AND TimeOffRequest.EmployeeID = @employeeID ";
                }
                if (timeOffReasonID > 0)
                {
                    sqlQuery += "AND TimeOffRequest.TimeOffReasonID = @timeOffReasonID ";
                }
                sqlQuery += "ORDER BY TimeOffRequest.Date";

                // create command
                CommandWrapper cmd = Sql.CreateCommand(sqlQuery, connection);

                // set parameters
                Sql.SetParameter(cmd, "@startDate", SchemaSDK.TimeOffRequest.Date, startDate);
                Sql.SetParameter(cmd, "@endDate", SchemaSDK.TimeOffRequest.Date, endDate);
                if (employeeID > 0)
                {
                    Sql.SetParameter(cmd, "@employeeID", SchemaSDK.TimeOffRequest.EmployeeID, employeeID);
                }
                if (timeOffReasonID > 0)
                {
                    Sql.SetParameter(cmd, "@timeOffReasonID", SchemaSDK.TimeOffRequest.TimeOffReasonID, timeOffReasonID);
                }

                // execute
                DataTable table = Sql.GetSingleTable(Sql.ExecuteDataSet(cmd));

                // populate
                foreach (DataRow row in table.Rows)
                {

                    // define
                    TimeOffRequest timeOffRequest = new TimeOffRequest();

                    // populate
                    TimeOffRequestPersistence.Instance.Populate(timeOffRequest, connection, row);

                    // set reason
                    if (timeOffReasonDictionary != null && timeOffReasonDictionary.ContainsKey(timeOffRequest.TimeOffReason.ID))
                    {
                        // The reference set by Populate is replaced with the caller's object for
                        // the same ID; an ID absent from the dictionary keeps the populated one.
                        timeOffRequest.TimeOffReason = timeOffReasonDictionary[timeOffRequest.TimeOffReason.ID];
                    }

                    // set employee
                    if (employeeDictionary != null && employeeDictionary.ContainsKey(timeOffRequest.Employee.ID))
                    {
                        // The employee is looked up the same way, and IsDirty is cleared
                        // afterwards so that neither swap leaves the returned request marked as
                        // changed.
                        timeOffRequest.Employee = employeeDictionary[timeOffRequest.Employee.ID];
                    }

                    // reset dirty
                    timeOffRequest.IsDirty = false;

                    // add to list
                    entities.Add(timeOffRequest);
                }

                // return list
                return entities;
            }
        }

        /// <summary>
        /// Returns every request for one employee, with no date limit, ordered by Date; the
        /// dictionaries work as in the date-range overload. Unlike that overload, this one applies
        /// the employee filter even when employeeID is 0.
        /// </summary>
        public List<TimeOffRequest> ReadTimeOffRequests(int employeeID, Dictionary<int, TimeOffReason> timeOffReasonDictionary, Dictionary<int, Employee> employeeDictionary)
        {
            using (ConnectionWrapper connection = Sql.GetConnection())
            {

                // define entities
                List<TimeOffRequest> entities = new List<TimeOffRequest>();


                // define sql query
                string sqlQuery = "SELECT * FROM TimeOffRequest " ;
                sqlQuery += "WHERE TimeOffRequest.EmployeeID = @employeeID ";
                sqlQuery += "ORDER BY TimeOffRequest.Date";

                // create command
                CommandWrapper cmd = Sql.CreateCommand(sqlQuery, connection);

                // set parameters
                Sql.SetParameter(cmd, "@employeeID", SchemaSDK.TimeOffRequest.EmployeeID, employeeID);

                // execute
                DataTable table = Sql.GetSingleTable(Sql.ExecuteDataSet(cmd));

                // populate
                foreach (DataRow row in table.Rows)
                {

                    // define
                    TimeOffRequest timeOffRequest = new TimeOffRequest();

                    // populate
                    TimeOffRequestPersistence.Instance.Populate(timeOffRequest, connection, row);

                    // set reason
                    if (timeOffReasonDictionary != null && timeOffReasonDictionary.ContainsKey(timeOffRequest.TimeOffReason.ID))
                    {
                        timeOffRequest.TimeOffReason = timeOffReasonDictionary[timeOffRequest.TimeOffReason.ID];
                    }

                    // set employee
                    if (employeeDictionary != null && employeeDictionary.ContainsKey(timeOffRequest.Employee.ID))
                    {
                        timeOffRequest.Employee = employeeDictionary[timeOffRequest.Employee.ID];
                    }

                    // reset dirty
                    timeOffRequest.IsDirty = false;

                    // add to list
                    entities.Add(timeOffRequest);
                }

                // return list
                return entities;
            }
        }

        /// <summary>
        /// Reads the request, then replaces its reason with a full read by ID over the same
        /// connection, which is closed before the request is returned.
        /// </summary>
        public TimeOffRequest ReadTimeOffRequest(int timeOffRequestID)
        {

            // define entity
            TimeOffRequest timeOffRequest = null;

            using (ConnectionWrapper connection = Sql.GetConnection())
            {

                // read time off request
                timeOffRequest = TimeOffRequestPersistence.Instance.Read(connection, timeOffRequestID);

                // populate reason
                timeOffRequest.TimeOffReason = TimeOffReasonPersistence.Instance.Read(connection, timeOffRequest.TimeOffReason.ID);

            }

            // return
            return timeOffRequest;
        }

        /// <summary>
        /// A null timeOffRequest fails through ArgumentValidation before any transaction or
        /// connection is opened.
        /// </summary>
        public bool SaveTimeOffRequest(TimeOffRequest timeOffRequest)
        {
            bool success = true;

            // validation
            ArgumentValidation.CheckNull(timeOffRequest, "timeOffRequest");

            using (TransactionWrapper transaction = Sql.GetTransaction())
            {
                // The connection is opened inside the transaction's using block, so the save runs
                // while that transaction is active.
                using (ConnectionWrapper connection = Sql.GetConnection())
                {
					success &= TimeOffRequestPersistence.Instance.Save(connection, timeOffRequest); 
				}

                // complete
                if (success)
                {
                    // Complete is called only when the save succeeded; otherwise the transaction
                    // is disposed without being completed.
                    transaction.Complete();
                }
            }

            return success;
        }

    }

}
