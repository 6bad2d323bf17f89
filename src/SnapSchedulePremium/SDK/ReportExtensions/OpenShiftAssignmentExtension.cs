/*
 * Builds a two-table relational DataSet for an open shift assignment report over a date range.
 * GenerateReportData reads every employee and shift into dictionaries, gets the range's open shift
 * assignments through PayData, and adds one ParentRecord per assignment together with a list of
 * ChildRecords, one per bid. The parent record takes a running ID that its children carry as
 * ParentID. GenerateReportDataSet then flattens the parent keys and the child lists into two
 * tables and relates them on ID and ParentID. The parent record must be created before its
 * children, because creating it advances the shared counter the children read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Localization;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.BusinessInfo;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.EmployeeInfo;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo;
using TORSATRA.SnapSchedulePremium.SDK.BusinessRules;

namespace TORSATRA.SnapSchedulePremium.SDK.ReportExtensions
{
    /// <summary>
    /// Holds the nested record types and the steps that fill and tabulate them; no instance state
    /// is kept between calls.
    /// </summary>
    public class OpenShiftAssignmentExtension
    {
        /// <summary>
        /// One report row per open shift assignment. ShiftStartTime and ShiftEndTime are times of
        /// day held as TimeSpan and are only turned into DateTime values when the table is built.
        /// </summary>
        public class ParentRecord
        {
            public int ID = 0;
            public int OpenShiftAssignmentID = 0;
            public int ShiftLocationID = 0;
            public string ShiftLocationCode = string.Empty;
            public string ShiftLocation = string.Empty;
            public bool ShiftLocationActiveStatus = false;
            public string ShiftLocationNotes = string.Empty;
            public int ShiftID = 0;
            public string ShiftCode = string.Empty;
            public string ShiftDescription = string.Empty;
            public int ShiftColor = 0;
            public bool IsOnCall = false;
            /// <summary>
            /// The MinValue defaults mark fields not yet filled. CreateParentRecord sets every
            /// field, so these defaults are not seen in generated data.
            /// </summary>
            public DateTime Date = DateTime.MinValue;
            public TimeSpan ShiftStartTime = TimeSpan.MinValue;
            public TimeSpan ShiftEndTime = TimeSpan.MinValue;
            public double PaidHours = 0;
            public string PositionCode = string.Empty;
            public string Position = string.Empty;
            public string SkillCode = string.Empty;
            public string Skill = string.Empty;
            public string ReasonCode = string.Empty;
            public string Reason = string.Empty;
            public int RequiredCount = 0;
            public int TotalBidCount = 0;
            public int ApprovedBidCount = 0;
            public int PendingBidCount = 0;
            public int RejectedBidCount = 0;
            public int StillNeededCount = 0;
            public string Notes = string.Empty;

            /// <summary>
            /// Generates a data table.
            /// </summary>
            public static DataTable GenerateDataTable(Dictionary<ParentRecord, List<ChildRecord>> records)
            {
                // create a new table with all columns of the Open Shift Assignment data class
                DataTable dataTable = new DataTable();

                // ID is the running number given by CreateParentRecord, not OpenShiftAssignmentID.
                // It is the parent key of the DataSet relation, so it must be unique in the table.
                dataTable.Columns.Add("ID", typeof(int));

                dataTable.Columns.Add("OpenShiftAssignmentID", typeof(int));
                dataTable.Columns.Add("ShiftLocationID", typeof(int));
                dataTable.Columns.Add("ShiftLocationCode", typeof(string));
                dataTable.Columns.Add("ShiftLocation", typeof(string));
                dataTable.Columns.Add("ShiftLocationActiveStatus", typeof(bool));
                dataTable.Columns.Add("ShiftLocationNotes", typeof(string));
                
                dataTable.Columns.Add("ShiftID", typeof(int));
                dataTable.Columns.Add("ShiftCode", typeof(string));
                dataTable.Columns.Add("ShiftDescription", typeof(string));
                dataTable.Columns.Add("ShiftColor", typeof(int));

                dataTable.Columns.Add("IsOnCall", typeof(bool));
                dataTable.Columns.Add("Date", typeof(DateTime));
                // These two columns are DateTime even though the record holds TimeSpan values; the
                // conversion is done when each row is filled.
                dataTable.Columns.Add("ShiftStartTime", typeof(DateTime));
                dataTable.Columns.Add("ShiftEndTime", typeof(DateTime));
                dataTable.Columns.Add("PaidHours", typeof(double));
                dataTable.Columns.Add("PositionCode", typeof(string));
                dataTable.Columns.Add("Position", typeof(string));
                dataTable.Columns.Add("SkillCode", typeof(string));
                dataTable.Columns.Add("Skill", typeof(string));
                dataTable.Columns.Add("ReasonCode", typeof(string));
                dataTable.Columns.Add("Reason", typeof(string));
                dataTable.Columns.Add("RequiredCount", typeof(int));
                dataTable.Columns.Add("TotalBidCount", typeof(int));
                dataTable.Columns.Add("ApprovedBidCount", typeof(int));
                dataTable.Columns.Add("PendingBidCount", typeof(int));
                dataTable.Columns.Add("RejectedBidCount", typeof(int));
                dataTable.Columns.Add("StillNeededCount", typeof(int));
                dataTable.Columns.Add("Notes", typeof(string));

                DataRow row;

                // One row is written per dictionary key. Row order follows the dictionary's
                // enumeration, not the ID.
                foreach (ParentRecord record in records.Keys)
                {
                    row = dataTable.NewRow();

                    row["ID"] = record.ID;

                    row["OpenShiftAssignmentID"] = record.OpenShiftAssignmentID;
                    row["ShiftLocationID"] = record.ShiftLocationID;
                    row["ShiftLocationCode"] = record.ShiftLocationCode;
                    row["ShiftLocation"] = record.ShiftLocation;
                    row["ShiftLocationActiveStatus"] = record.ShiftLocationActiveStatus;
                    row["ShiftLocationNotes"] = record.ShiftLocationNotes;

                    row["ShiftID"] = record.ShiftID;
                    row["ShiftCode"] = record.ShiftCode;
                    row["ShiftDescription"] = record.ShiftDescription;
                    row["ShiftColor"] = record.ShiftColor;

                    row["IsOnCall"] = record.IsOnCall;
                    row["Date"] = record.Date;
                    // The time of day is added to the earliest DateTime, so only the time part
                    // matters. For example, an 8 h 30 min start becomes 08:30 on that first day. A
                    // negative TimeSpan, such as the field default TimeSpan.MinValue, would make
                    // this addition throw ArgumentOutOfRangeException.
                    row["ShiftStartTime"] = DateTime.MinValue + record.ShiftStartTime;
                    row["ShiftEndTime"] = DateTime.MinValue + record.ShiftEndTime;
                    row["PaidHours"] = record.PaidHours;
                    row["PositionCode"] = record.PositionCode;
                    row["Position"] = record.Position;
                    row["SkillCode"] = record.SkillCode;
                    row["Skill"] = record.Skill;
                    row["ReasonCode"] = record.ReasonCode;
                    row["Reason"] = record.Reason;
                    row["RequiredCount"] = record.RequiredCount;
                    row["TotalBidCount"] = record.TotalBidCount;
                    row["ApprovedBidCount"] = record.ApprovedBidCount;
                    row["PendingBidCount"] = record.PendingBidCount;
                    row["RejectedBidCount"] = record.RejectedBidCount;
                    row["StillNeededCount"] = record.StillNeededCount;
                    row["Notes"] = record.Notes;
                    
                    dataTable.Rows.Add(row);
                }

                return dataTable;
            }
        }


        /// <summary>
        /// One report row per bid on an open shift assignment. ParentID holds the ID of the
        /// ParentRecord it belongs to.
        /// </summary>
        public class ChildRecord
        {
            public int ParentID = 0;

            public int EmployeeID = 0;
            public bool EmployeeIsActive = false;
            public string EmployeeCode = string.Empty;
            public string EmployeeName = string.Empty;
            public string EmployeeHomeLocation = string.Empty;

            public string TeamCode = string.Empty;
            public string Team = string.Empty;

            /// <summary>
            /// Pending is the default until CreateChildRecords copies the bid's actual status.
            /// </summary>
            public OpenShiftAssignmentBid.StatusEnum BidStatus = OpenShiftAssignmentBid.StatusEnum.Pending;
            public DateTime BidDateTime = DateTime.MinValue;
            public string BidNotes = string.Empty;

            /// <summary>
            /// Generates a data table.
            /// </summary>
            public static DataTable GenerateDataTable(Dictionary<ParentRecord, List<ChildRecord>> records)
            {
                // create a new table with all columns of the Open Shift Assignment data class
                DataTable dataTable = new DataTable();

                dataTable.Columns.Add("ParentID", typeof(int));
                dataTable.Columns.Add("EmployeeID", typeof(int));
                dataTable.Columns.Add("EmployeeIsActive", typeof(bool));
                dataTable.Columns.Add("EmployeeCode", typeof(string));
                dataTable.Columns.Add("EmployeeName", typeof(string));
                dataTable.Columns.Add("EmployeeHomeLocation", typeof(string));
                dataTable.Columns.Add("TeamCode", typeof(string));
                dataTable.Columns.Add("Team", typeof(string));
                // The status is stored as localized text rather than as the enum value.
                dataTable.Columns.Add("BidStatus", typeof(string));
                dataTable.Columns.Add("BidDateTime", typeof(DateTime));
                dataTable.Columns.Add("BidNotes", typeof(string));

                DataRow row;

                // Children from every list go into one table, and the DataSet relation groups them
                // back under their parents by ParentID.
                foreach(List<ChildRecord> childList in records.Values)
                {
                    foreach(ChildRecord record in childList)
                    {
                        row = dataTable.NewRow();

                        row["ParentID"] = record.ParentID;
                        row["EmployeeID"] = record.EmployeeID;
                        row["EmployeeIsActive"] = record.EmployeeIsActive;
                        row["EmployeeCode"] = record.EmployeeCode;
                        row["EmployeeName"] = record.EmployeeName;
                        row["EmployeeHomeLocation"] = record.EmployeeHomeLocation;
                        row["TeamCode"] = record.TeamCode;
                        row["Team"] = record.Team;
                        // Only the three listed statuses are written. For any other value the
                        // column keeps the new row's DBNull.
                        switch (record.BidStatus)
                        {
                            case OpenShiftAssignmentBid.StatusEnum.Approved:
                                row["BidStatus"] = Localizer.Localize("Approved");
                                break;

                            case OpenShiftAssignmentBid.StatusEnum.Pending:
                                row["BidStatus"] = Localizer.Localize("Pending");
                                break;

                            case OpenShiftAssignmentBid.StatusEnum.Rejected:
                                row["BidStatus"] = Localizer.Localize("Rejected");
                                break;
                        }
                        row["BidDateTime"] = record.BidDateTime;
                        row["BidNotes"] = record.BidNotes;
                        
                        dataTable.Rows.Add(row);
                    }
                }

                return dataTable;
            }
        }

        /// <summary>
        /// currentID is pre-incremented through ref, so the first record gets ID 1 and the next
        /// gets 2. The caller sees the updated value once the call returns.
        /// </summary>
        private ParentRecord CreateParentRecord(OpenShiftAssignment openShiftAssignment, Shift shift, ref int currentID)
        {
            // PaidHours comes from the paid on-call duration when the assignment is on call, and
            // otherwise from the paid duration. Bid counts are computed once in total and once for
            // each of the three statuses. RequiredCount is cast to int.
            return new ParentRecord() 
            {
                ID = ++currentID,

                OpenShiftAssignmentID = openShiftAssignment.ID,
                ShiftLocationID = shift.Location.ID,
                ShiftLocationCode = shift.Location.Code,
                ShiftLocation = shift.Location.Description,
                ShiftLocationActiveStatus = shift.Location.IsActive,
                ShiftLocationNotes = shift.Location.Notes,

                ShiftID = shift.ID,
                ShiftCode = shift.Code,
                ShiftDescription = shift.Description,
                ShiftColor = shift.BackgroundColorValue,

                IsOnCall = openShiftAssignment.IsOnCall,
                Date = openShiftAssignment.Date,
                ShiftStartTime = openShiftAssignment.StartTime,
                ShiftEndTime = openShiftAssignment.EndTime,
                PaidHours = Formatter.DurationToHours(openShiftAssignment.IsOnCall ? openShiftAssignment.PaidOnCallDuration : openShiftAssignment.PaidDuration),
                PositionCode = openShiftAssignment.Position.ShortDescription,
                Position = openShiftAssignment.Position.Description,
                SkillCode = openShiftAssignment.Skill.ShortDescription,
                Skill = openShiftAssignment.Skill.Description,
                ReasonCode = openShiftAssignment.AssignmentReason.ShortDescription,
                Reason = openShiftAssignment.AssignmentReason.Description,

                RequiredCount = (int) openShiftAssignment.RequiredCount,
                TotalBidCount = openShiftAssignment.CalculateBidCount(),
                ApprovedBidCount = openShiftAssignment.CalculateBidCount(OpenShiftAssignmentBid.StatusEnum.Approved),
                PendingBidCount = openShiftAssignment.CalculateBidCount(OpenShiftAssignmentBid.StatusEnum.Pending),
                RejectedBidCount = openShiftAssignment.CalculateBidCount(OpenShiftAssignmentBid.StatusEnum.Rejected),
                StillNeededCount = openShiftAssignment.CalculateStillNeededCount(),

                Notes = openShiftAssignment.Notes
            };
        }

        /// <summary>
        /// Builds one child record per bid, with employee details taken from the preloaded
        /// employees dictionary rather than from the bid. Every record carries the given parentID.
        /// </summary>
        private List<ChildRecord> CreateChildRecords(int parentID, OpenShiftAssignment openShiftAssignment, Dictionary<int, Employee> employees)
        {
            List<ChildRecord> childRecordList = new List<ChildRecord>();

            ChildRecord childRecord;
            Employee employee;

            foreach(OpenShiftAssignmentBid openShiftAssignmentBid in openShiftAssignment.OpenShiftAssignmentBids)
            {
                childRecord = new ChildRecord();

                // The bidder is looked up by ID. An ID missing from the dictionary throws
                // KeyNotFoundException.
                employee = employees[openShiftAssignmentBid.Employee.ID];
                childRecord.ParentID = parentID;
                childRecord.EmployeeID = employee.ID;
                childRecord.EmployeeIsActive = employee.IsActive;
                childRecord.EmployeeCode = employee.Code;
                childRecord.EmployeeName = employee.Name;
                childRecord.EmployeeHomeLocation = employee.HomeLocationDescription;
                childRecord.TeamCode = employee.Team.ShortDescription;
                childRecord.Team = employee.Team.Description;
                childRecord.BidStatus = openShiftAssignmentBid.Status;
                childRecord.BidDateTime = openShiftAssignmentBid.DateCreated;
                childRecord.BidNotes = openShiftAssignmentBid.Notes;

                childRecordList.Add(childRecord);
            }

            // Bids are ordered by creation time, earliest first. List.Sort is not stable, so bids
            // with equal times may come out in any order.
            childRecordList.Sort((ChildRecord record1, ChildRecord record2) => { return record1.BidDateTime.CompareTo(record2.BidDateTime); });

            return childRecordList;
        }

        /// <summary>
        /// Generates relational data set.
        /// </summary>
        public DataSet GenerateReportDataSet(Session session, DateTime startDate, DateTime endDate)
        {
            // ParentRecord does not override Equals, so each record instance is its own key.
            Dictionary<ParentRecord, List<ChildRecord>> records = new Dictionary<ParentRecord, List<ChildRecord>>();

            // The dictionary is filled in place by GenerateReportData.
            GenerateReportData(session, startDate, endDate, ref records);

            DataTable parentTable = ParentRecord.GenerateDataTable(records);
            DataTable childTable = ChildRecord.GenerateDataTable(records);
            DataSet dataSet = new DataSet();
            dataSet.Tables.AddRange(new DataTable[] { parentTable, childTable });
            // Adding the relation this way also creates constraints. Parent IDs must be unique,
            // and every child ParentID must match a parent ID, or the add throws.
            dataSet.Relations.Add("ParentToChild", parentTable.Columns["ID"], childTable.Columns["ParentID"]);

            return dataSet;
        }

        /// <summary>
        /// Generates report data.
        /// </summary>
        public void GenerateReportData(Session session, DateTime startDate, DateTime endDate, ref Dictionary<ParentRecord, List<ChildRecord>> records)
        {
            // IDs restart at 1 on each call. A dictionary passed in must hold only this call's
            // records, or IDs repeat and the relation in GenerateReportDataSet cannot be created.
            int currentID = 0;

            // All employees and shifts are read once up front and then looked up by ID for each
            // assignment.
            Dictionary<int, Employee> employees = session.EmployeeDataManager.ReadEmployeeDictionary();
            Dictionary<int, Shift> shifts = session.ShiftDataManager.ReadShiftDictionary();

            DateRange dateRange = new DateRange(startDate, endDate);
            // PayData is built for the same range that is then passed to GetOpenShiftAssignments.
            BusinessRules.PayData payData = new BusinessRules.PayData(session, dateRange);

            foreach (OpenShiftAssignment openShiftAssignment in payData.GetOpenShiftAssignments(dateRange))
            {
                // C# evaluates arguments left to right, so CreateParentRecord advances currentID
                // before CreateChildRecords reads it, and the children get their parent's ID. A
                // shift ID missing from the dictionary throws KeyNotFoundException.
                records.Add(CreateParentRecord(openShiftAssignment, shifts[openShiftAssignment.Shift.ID], ref currentID), CreateChildRecords(currentID, openShiftAssignment, employees));
            }
        }
    }
}
