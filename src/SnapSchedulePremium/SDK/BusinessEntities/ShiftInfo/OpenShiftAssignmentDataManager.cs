/*
 * Loads open shift assignments together with their bids from the database, and saves one
 * assignment with its bids inside a transaction. The list reads first build a map from assignment
 * ID to its bids, then query the assignments and attach each one's bids from that map. Callers may
 * pass dictionaries of already-loaded Shift and Employee objects, which replace the matching
 * objects the row mapping produced. The save runs every bid and assignment write on one
 * connection, calls Complete on the transaction only when every write reports success, and orders
 * the writes by whether the assignment is new.
 */
using System;
using System.Data;
using System.Collections.Generic;


using TORSATRA.Framework.SDK;

using TORSATRA.SqlDriver.SDK;


using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.EmployeeInfo;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo
{
    public class OpenShiftAssignmentDataManager : BaseDataManager
    {
        #region Constructor

        /// <summary>
        /// Internal, so instances can only be created from within this assembly.
        /// </summary>
        internal OpenShiftAssignmentDataManager() { }

        #endregion Constructor

        #region Private Methods

        /// <summary>
        /// Groups every bid whose DateOffset falls between the offsets of startDate and endDate,
        /// both ends inclusive, by OpenShiftAssignmentID. The query orders rows by offset, so each
        /// list keeps that order. A null employeeDictionary is allowed, and bids whose employee is
        /// not in it keep the Employee the row mapping created.
        /// </summary>
        private Dictionary<int, List<OpenShiftAssignmentBid>> ReadOpenShiftAssignmentBidListDictionary(DateTime startDate, DateTime endDate, Dictionary<int, Employee> employeeDictionary)
        {
            using (ConnectionWrapper con = Sql.GetConnection())
            {
                Dictionary<int, List<OpenShiftAssignmentBid>> bidDictionary = new Dictionary<int, List<OpenShiftAssignmentBid>>();

                /* Optimization - Retrieve Bids only related to the current schedule */
                string SQLStr = "SELECT * FROM OpenShiftAssignmentBid " +
                                " WHERE OpenShiftAssignmentBid.DateOffset >= @startDateOffset " +
                                "AND OpenShiftAssignmentBid.DateOffset <= @endDateOffset " +
                                "ORDER BY OpenShiftAssignmentBid.DateOffset";
                CommandWrapper cmd = Sql.CreateCommand(SQLStr, con);
                // Bids store their date as a day offset, so the range bounds go through the same
                // DateToDaysOffset conversion that SaveOpenShiftAssignment uses to set
                // bid.DateOffset from the assignment's date.
                Sql.SetParameter(cmd, "@startDateOffset", Schema.OpenShiftAssignmentBid.DateOffset, DateRange.DateToDaysOffset(startDate));
                Sql.SetParameter(cmd, "@endDateOffset", Schema.OpenShiftAssignmentBid.DateOffset, DateRange.DateToDaysOffset(endDate));

                DataTable dt = Sql.GetSingleTable(Sql.ExecuteDataSet(cmd));
                foreach (DataRow row in dt.Rows)
                {
                    OpenShiftAssignmentBid bid = new OpenShiftAssignmentBid();
                    OpenShiftAssignmentBidPersistence.Instance.Populate(bid, con, row);
                    if ((employeeDictionary != null) && (employeeDictionary.ContainsKey(bid.Employee.ID)))
                    {
                        bid.Employee = employeeDictionary[bid.Employee.ID];
                    }
                    // The first bid seen for an assignment creates its list; later bids for the
                    // same assignment append to it.
                    if (!bidDictionary.ContainsKey(bid.OpenShiftAssignmentID))
                    {
                        bidDictionary.Add(bid.OpenShiftAssignmentID, new List<OpenShiftAssignmentBid>());
                    }
                    bidDictionary[bid.OpenShiftAssignmentID].Add(bid);
                }

                return bidDictionary;
            }
        }
        /// <summary>
        /// Same grouping as the date-range overload but over every bid in the table, used when
        /// assignments are picked by employee rather than by date.
        /// </summary>
        private Dictionary<int, List<OpenShiftAssignmentBid>> ReadOpenShiftAssignmentBidListDictionary(Dictionary<int, Employee> employeeDictionary)
        {
            using (ConnectionWrapper con = Sql.GetConnection())
            {
                Dictionary<int, List<OpenShiftAssignmentBid>> bidDictionary = new Dictionary<int, List<OpenShiftAssignmentBid>>();

                List<OpenShiftAssignmentBid> bidList = OpenShiftAssignmentBidPersistence.Instance.ReadAll(con);
                foreach (OpenShiftAssignmentBid bid in bidList)
                {
                    if ((employeeDictionary != null) && (employeeDictionary.ContainsKey(bid.Employee.ID)))
                    {
                        bid.Employee = employeeDictionary[bid.Employee.ID];
                    }
                    if (!bidDictionary.ContainsKey(bid.OpenShiftAssignmentID))
                    {
                        bidDictionary.Add(bid.OpenShiftAssignmentID, new List<OpenShiftAssignmentBid>());
                    }
                    bidDictionary[bid.OpenShiftAssignmentID].Add(bid);
                }
                return bidDictionary;
            }
        }



        #endregion Private Methods


        #region OpenShiftAssignment

        /// <summary>
        /// Retrieves all ShiftAssignment Properies
        /// </summary>
        public List<OpenShiftAssignment> ReadOpenShiftAssignments(DateTime startDate, DateTime endDate)
        {
            // A shiftID of 0 means no shift filter, and null dictionaries skip the Shift and
            // Employee substitution.
            return ReadOpenShiftAssignments(startDate, endDate, 0, null, null);
        }

        /// <summary>
        /// Retrieves all ShiftAssignment Properies
        /// </summary>
        public List<OpenShiftAssignment> ReadOpenShiftAssignments(DateTime startDate, DateTime endDate, Dictionary<int, Shift> shiftDictionary, Dictionary<int, Employee> employeeDictionary)
        {
            return ReadOpenShiftAssignments(startDate, endDate, 0, shiftDictionary, employeeDictionary);
        }
        /// <summary>
        /// Retrieves all ShiftAssignment Properies
        /// </summary>
        public List<OpenShiftAssignment> ReadOpenShiftAssignments(DateTime startDate, DateTime endDate, int shiftID, Dictionary<int, Shift> shiftDictionary, Dictionary<int, Employee> employeeDictionary)
        {
            using (ConnectionWrapper con = Sql.GetConnection())
            {
                // Bids are loaded first, through a separate connection opened inside the helper;
                // assignments with no bids in the range keep an empty bid collection.
                Dictionary<int, List<OpenShiftAssignmentBid>> bidDictionary = ReadOpenShiftAssignmentBidListDictionary(startDate, endDate, employeeDictionary);
                List<OpenShiftAssignment> assignments = new List<OpenShiftAssignment>();
                string SQLStr = "SELECT * FROM OpenShiftAssignment " +
                                " WHERE OpenShiftAssignment.Date >= @startDate " +
                                "AND OpenShiftAssignment.Date <= @endDate ";

                // The same shiftID > 0 test guards both the SQL text and the parameter below; the
                // two must stay in step, or the command would reference a parameter that was never
                // set.
                if (shiftID > 0)
                {
                    SQLStr += "AND OpenShiftAssignment.ShiftID = @shiftID ";
                }

                SQLStr += "ORDER BY OpenShiftAssignment.Date";

                CommandWrapper cmd = Sql.CreateCommand(SQLStr, con);

                // The assignment range compares Date directly and includes both ends, matching the
                // inclusive day-offset range used for the bids.
                Sql.SetParameter(cmd, "@startDate", Schema.OpenShiftAssignment.Date, startDate);
                Sql.SetParameter(cmd, "@endDate", Schema.OpenShiftAssignment.Date, endDate);
                if (shiftID > 0)
                {
                    Sql.SetParameter(cmd, "@shiftID", Schema.OpenShiftAssignment.ShiftID, shiftID);
                }
                DataTable dt = Sql.GetSingleTable(Sql.ExecuteDataSet(cmd));

                foreach (DataRow row in dt.Rows)
                {
                    OpenShiftAssignment assignment = new OpenShiftAssignment();
                    OpenShiftAssignmentPersistence.Instance.Populate(assignment, con, row);
                    // Swaps in the caller's shared Shift instance when one exists; otherwise the
                    // populated Shift is kept.
                    if ((shiftDictionary != null) && (shiftDictionary.ContainsKey(assignment.Shift.ID)))
                    {
                        assignment.Shift = shiftDictionary[assignment.Shift.ID];
                    }
                    if (bidDictionary.ContainsKey(assignment.ID))
                    {
                        assignment.OpenShiftAssignmentBids.AddRange(bidDictionary[assignment.ID]);
                    }
                    // Cleared after the Shift swap and bid attachment, so the loaded assignment
                    // starts clean whatever those steps did to the flag.
                    assignment.IsDirty = false;
                    assignments.Add(assignment);
                }

                return assignments;
            }
        }
        /// <summary>
        /// Retrieves all ShiftAssignment Properies
        /// </summary>
        public List<OpenShiftAssignment> ReadOpenShiftAssignments(int employeeID, Dictionary<int, Shift> shiftDictionary, Dictionary<int, Employee> employeeDictionary)
        {
            using (ConnectionWrapper con = Sql.GetConnection())
            {
                // All bids are loaded here, not just this employee's, so each returned assignment
                // carries its full bid list.
                Dictionary<int, List<OpenShiftAssignmentBid>> bidDictionary = ReadOpenShiftAssignmentBidListDictionary(employeeDictionary);
                List<OpenShiftAssignment> assignments = new List<OpenShiftAssignment>();
                // Selects the assignments this employee bid on. For example, if employee 7 bid on
                // assignment 3, which also has bids from employees 8 and 9, assignment 3 is
                // returned with all three bids attached.
                string SQLStr = "SELECT * FROM OpenShiftAssignment " +
                                " WHERE OpenShiftAssignment.ID IN " +
                                "   (SELECT OpenShiftAssignmentID " +
                                "     FROM OpenShiftAssignmentBid " +
                                "    WHERE EmployeeID = @employeeID) " +
                                "ORDER BY Date ";

                CommandWrapper cmd = Sql.CreateCommand(SQLStr, con);

                Sql.SetParameter(cmd, "@employeeID", Schema.OpenShiftAssignmentBid.EmployeeID, employeeID);
                DataTable dt = Sql.GetSingleTable(Sql.ExecuteDataSet(cmd));

                foreach (DataRow row in dt.Rows)
                {
                    OpenShiftAssignment assignment = new OpenShiftAssignment();
                    OpenShiftAssignmentPersistence.Instance.Populate(assignment, con, row);
                    if ((shiftDictionary != null) && (shiftDictionary.ContainsKey(assignment.Shift.ID)))
                    {
                        assignment.Shift = shiftDictionary[assignment.Shift.ID];
                    }
                    if (bidDictionary.ContainsKey(assignment.ID))
                    {
                        assignment.OpenShiftAssignmentBids.AddRange(bidDictionary[assignment.ID]);
                    }
                    assignment.IsDirty = false;
                    assignments.Add(assignment);
                }

                return assignments;
            }
        }

        /// <summary>
        /// Retrieves single ShiftAssignment
        /// </summary>
        public OpenShiftAssignment ReadOpenShiftAssignment(int openShiftAssignmentID)
        {
            OpenShiftAssignment openShiftAssignment = null;
            using (ConnectionWrapper con = Sql.GetConnection())
            {
                // The result is passed straight on, and PopulateOpenShiftAssignmentBids checks it
                // against null; no Shift or Employee substitution happens on this path.
                openShiftAssignment = OpenShiftAssignmentPersistence.Instance.Read(con, openShiftAssignmentID);
                PopulateOpenShiftAssignmentBids(openShiftAssignment);
            }
            return openShiftAssignment;
        }

        private void PopulateOpenShiftAssignmentBids(OpenShiftAssignment openShiftAssignment)
        {
            ArgumentValidation.CheckNull(openShiftAssignment, "openShiftAssignment");
            ArgumentValidation.CheckNull(openShiftAssignment.OpenShiftAssignmentBids, "openShiftAssignment.OpenShiftAssignmentBids");

            // Cleared first so that repeated calls replace the bid list instead of appending
            // duplicates.
            openShiftAssignment.OpenShiftAssignmentBids.Clear();
            // Opens its own connection even when called while ReadOpenShiftAssignment's connection
            // is still open.
            using (ConnectionWrapper connection = Sql.GetConnection())
            {
                string selectStatement = "SELECT * FROM OpenShiftAssignmentBid " +
                                         "WHERE OpenShiftAssignmentID = @openShiftAssignmentID ";
                CommandWrapper cmd = Sql.CreateCommand(selectStatement, connection);
                Sql.SetParameter(cmd, "@openShiftAssignmentID", Schema.OpenShiftAssignmentBid.OpenShiftAssignmentID, openShiftAssignment.ID);
                DataTable table = Sql.GetSingleTable(Sql.ExecuteDataSet(cmd));
                if (table != null)
                {
                    foreach (DataRow row in table.Rows)
                    {
                        OpenShiftAssignmentBid bid = new OpenShiftAssignmentBid();
                        OpenShiftAssignmentBidPersistence.Instance.Populate(bid, connection, row);
                        openShiftAssignment.OpenShiftAssignmentBids.Add(bid);
                    }
                }
            }
        }


        /// <summary>
        /// Saves a ShiftAssignment
        /// </summary>
        public bool SaveOpenShiftAssignment(OpenShiftAssignment openShiftAssignment)
        {
            // Starts true and is combined with &=, which always evaluates its right side, so each
            // remaining save still runs after one fails and only the overall result turns false.
            bool retVal = true;

            ArgumentValidation.CheckNull(openShiftAssignment, "OpenShiftAssignment");

            using (TransactionWrapper trans = Sql.GetTransaction())
            {
                using (ConnectionWrapper con = Sql.GetConnection())
                {

                    // An ID of 0 means the assignment has not been stored yet: it is saved before
                    // its bids, and each bid's OpenShiftAssignmentID is then copied from
                    // openShiftAssignment.ID.
                    if (openShiftAssignment.ID == 0)
                    {
                        retVal &= OpenShiftAssignmentPersistence.Instance.Save(con, openShiftAssignment);

                        foreach (OpenShiftAssignmentBid bid in openShiftAssignment.OpenShiftAssignmentBids)
                        {
                            // |= only adds the flag: deleting the assignment marks every bid for
                            // deletion, while a bid already marked keeps its mark when the
                            // assignment is not deleted.
                            bid.MarkedForDeletion |= openShiftAssignment.MarkedForDeletion;
                            // Recomputed on every save, so the bid's day offset follows the
                            // assignment's current Date and the date-range bid query keeps
                            // matching it.
                            bid.DateOffset = DateRange.DateToDaysOffset(openShiftAssignment.Date);
                            bid.OpenShiftAssignmentID = openShiftAssignment.ID;
                            retVal &= OpenShiftAssignmentBidPersistence.Instance.Save(con, bid);
                        }
                    }
                    else
                    {

                        // For an assignment that already exists, the bids are written first and
                        // the assignment itself last.
                        foreach (OpenShiftAssignmentBid bid in openShiftAssignment.OpenShiftAssignmentBids)
                        {
                            bid.MarkedForDeletion |= openShiftAssignment.MarkedForDeletion;
                            bid.DateOffset = DateRange.DateToDaysOffset(openShiftAssignment.Date);
                            bid.OpenShiftAssignmentID = openShiftAssignment.ID;
                            retVal &= OpenShiftAssignmentBidPersistence.Instance.Save(con, bid);
                        }

                        retVal &= OpenShiftAssignmentPersistence.Instance.Save(con, openShiftAssignment);
                    }
                }
                // Complete is reached only when every Save returned true.
                if (retVal)
                {
                    trans.Complete();
                }
            }
            return retVal;
        }
        #endregion OpenShiftAssignment
    }

}
