/*
 * Builds a flat report table of work done in a date range, one row per item, taken either from
 * planned shift assignments or from recorded punches. GenerateReportDataSet starts an empty list
 * and passes it to GenerateReportData. That method reads the employee and shift dictionaries once
 * from the session, looks up each item's employee and shift by ID, and has CreateRecord copy
 * location, shift, employee, position and team values into a Record. Record.GenerateDataTable then
 * turns the list into a DataTable with one typed column per Record field, and the DataSet returned
 * holds only that table.
 */
namespace TORSATRA.SnapSchedulePremium.SDK.ReportExtensions
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using TORSATRA.SnapSchedulePremium.SDK.BusinessRules;
    using TORSATRA.Framework.SDK;
    using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo;
    using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.EmployeeInfo;
    using TORSATRA.SnapSchedulePremium.SDK;
    using TORSATRA.Framework.SDK.Localization;

    public class WorkDetailExtension
    {
        /// <summary>
        /// Flat row of denormalized values whose field names match the column names
        /// GenerateDataTable creates, so adding a field also needs a column and a row assignment
        /// there.
        /// </summary>
        public class Record
        {
            public int ShiftLocationID;
            public string ShiftLocationCode = string.Empty;
            public string ShiftLocation = string.Empty;
            public bool ShiftLocationActiveStatus;
            public string ShiftLocationNotes = string.Empty;
            public int ShiftID;
            public string ShiftCode = string.Empty;
            public string ShiftDescription = string.Empty;
            public DateTime Date = DateTime.MinValue;
            public int EmployeeID;
            public bool EmployeeIsActive;
            public string EmployeeCode = string.Empty;
            public string EmployeeName = string.Empty;
            public string EmployeeHomeLocation = string.Empty;
            public int PositionID;
            public string PositionCode = string.Empty;
            public string Position = string.Empty;
            public int PositionDisplayOrder;
            public int TeamID;
            public string TeamCode = string.Empty;
            public string Team = string.Empty;
            public int TeamDisplayOrder;
            public string Reason = string.Empty;
            /// <summary>
            /// TimeSpan.MinValue is negative, and DateTime.MinValue.Add throws on a negative span,
            /// so both times must be set to a non-negative value before GenerateDataTable runs;
            /// CreateRecord always sets them.
            /// </summary>
            public TimeSpan StartTime = TimeSpan.MinValue;
            public TimeSpan EndTime = TimeSpan.MinValue;
            /// <summary>
            /// GenerateReportData fills both values by dividing its source figures by 60.0.
            /// </summary>
            public double WorkLength;
            public double PaidHours;
            public string AssignmentNotes = string.Empty;
            /// <summary>
            /// True only for punch rows whose punch is not punched out; planned rows always pass
            /// false.
            /// </summary>
            public bool PunchOutPending = false;

            /// <summary>
            /// Adds rows in list order; an empty list gives a table with every column and no rows,
            /// and a null list throws at the foreach.
            /// </summary>
            public static DataTable GenerateDataTable(List<Record> records)
            {
                DataTable table = new DataTable();
                table.Columns.Add("ShiftLocationID", typeof(int));
                table.Columns.Add("ShiftLocationCode", typeof(string));
                table.Columns.Add("ShiftLocation", typeof(string));
                table.Columns.Add("ShiftLocationActiveStatus", typeof(bool));
                table.Columns.Add("ShiftLocationNotes", typeof(string));
                table.Columns.Add("ShiftID", typeof(int));
                table.Columns.Add("ShiftCode", typeof(string));
                table.Columns.Add("ShiftDescription", typeof(string));
                table.Columns.Add("Date", typeof(DateTime));
                table.Columns.Add("EmployeeID", typeof(int));
                table.Columns.Add("EmployeeIsActive", typeof(bool));
                table.Columns.Add("EmployeeCode", typeof(string));
                table.Columns.Add("EmployeeName", typeof(string));
                table.Columns.Add("EmployeeHomeLocation", typeof(string));
                table.Columns.Add("PositionID", typeof(int));
                table.Columns.Add("PositionCode", typeof(string));
                table.Columns.Add("Position", typeof(string));
                table.Columns.Add("PositionDisplayOrder", typeof(int));
                table.Columns.Add("TeamID", typeof(int));
                table.Columns.Add("TeamCode", typeof(string));
                table.Columns.Add("Team", typeof(string));
                table.Columns.Add("TeamDisplayOrder", typeof(int));
                table.Columns.Add("Reason", typeof(string));
                // Time-of-day columns are typed DateTime, so each TimeSpan is placed on the day of
                // DateTime.MinValue and only the time part carries meaning.
                table.Columns.Add("StartTime", typeof(DateTime));
                table.Columns.Add("EndTime", typeof(DateTime));
                table.Columns.Add("WorkLength", typeof(double));
                table.Columns.Add("PaidHours", typeof(double));
                table.Columns.Add("AssignmentNotes", typeof(string));
                table.Columns.Add("PunchOutPending", typeof(bool));
                
                foreach (Record record in records)
                {
                    DataRow tableRow = table.NewRow();
                    tableRow["ShiftLocationID"] = record.ShiftLocationID;
                    tableRow["ShiftLocationCode"] = record.ShiftLocationCode;
                    tableRow["ShiftLocation"] = record.ShiftLocation;
                    tableRow["ShiftLocationActiveStatus"] = record.ShiftLocationActiveStatus;
                    tableRow["ShiftLocationNotes"] = record.ShiftLocationNotes;
                    tableRow["ShiftID"] = record.ShiftID;
                    tableRow["ShiftCode"] = record.ShiftCode;
                    tableRow["ShiftDescription"] = record.ShiftDescription;
                    tableRow["Date"] = record.Date;
                    tableRow["EmployeeID"] = record.EmployeeID;
                    tableRow["EmployeeIsActive"] = record.EmployeeIsActive;
                    tableRow["EmployeeCode"] = record.EmployeeCode;
                    tableRow["EmployeeName"] = record.EmployeeName;
                    tableRow["EmployeeHomeLocation"] = record.EmployeeHomeLocation;
                    tableRow["PositionID"] = record.PositionID;
                    tableRow["PositionCode"] = record.PositionCode;
                    tableRow["Position"] = record.Position;
                    tableRow["PositionDisplayOrder"] = record.PositionDisplayOrder;
                    tableRow["TeamID"] = record.TeamID;
                    tableRow["TeamCode"] = record.TeamCode;
                    tableRow["Team"] = record.Team;
                    tableRow["TeamDisplayOrder"] = record.TeamDisplayOrder;
                    tableRow["Reason"] = record.Reason;
                    // For example, a StartTime of 7 hours 30 minutes becomes DateTime.MinValue
                    // plus 7.5 hours.
                    tableRow["StartTime"] = DateTime.MinValue.Add(record.StartTime);
                    tableRow["EndTime"] = DateTime.MinValue.Add(record.EndTime);
                    tableRow["WorkLength"] = record.WorkLength;
                    tableRow["PaidHours"] = record.PaidHours;
                    tableRow["AssignmentNotes"] = record.AssignmentNotes;
                    tableRow["PunchOutPending"] = record.PunchOutPending;
                    table.Rows.Add(tableRow);
                }
                return table;
            }
        }

        /// <summary>
        /// Reads Location through the shift and Position and Team through the employee, so all
        /// three must be non-null or this throws.
        /// </summary>
        private Record CreateRecord(Employee employee, Shift shift, string reason, DateTime date, TimeSpan startTime, TimeSpan endTime, double workLength, double paidHours, string assingmnetNotes, bool punchOutPending)
        {
            Record record = new Record();
            record.ShiftLocationID = shift.Location.ID;
            record.ShiftLocationCode = shift.Location.Code;
            record.ShiftLocation = shift.Location.Description;
            record.ShiftLocationActiveStatus = shift.Location.IsActive;
            record.ShiftLocationNotes = shift.Location.Notes;
            record.ShiftID = shift.ID;
            record.ShiftCode = shift.Code;
            record.ShiftDescription = shift.Description;
            record.Date = date;
            record.EmployeeID = employee.ID;
            record.EmployeeIsActive = employee.IsActive;
            record.EmployeeCode = employee.Code;
            record.EmployeeName = employee.Name;
            record.EmployeeHomeLocation = employee.HomeLocationDescription;
            record.PositionID = employee.Position.ID;
            // The code columns for position and team take ShortDescription, while Position and
            // Team take the full Description.
            record.PositionCode = employee.Position.ShortDescription;
            record.Position = employee.Position.Description;
            record.PositionDisplayOrder = employee.Position.DisplayOrder;
            record.TeamID = employee.Team.ID;
            record.TeamCode = employee.Team.ShortDescription;
            record.Team = employee.Team.Description;
            record.TeamDisplayOrder = employee.Team.DisplayOrder;
            record.Reason = reason;
            record.StartTime = startTime;
            record.EndTime = endTime;
            record.WorkLength = workLength;
            record.PaidHours = paidHours;
            record.AssignmentNotes = assingmnetNotes;
            record.PunchOutPending = punchOutPending;
            return record;
        }

        /// <summary>
        /// The table is added unnamed, so callers reach it by index rather than by a name.
        /// </summary>
        public DataSet GenerateReportDataSet(Session session, PayData.PayDataType payDataType, DateTime startDate, DateTime endDate)
        {
            List<Record> dataRecords = new List<Record>();
            GenerateReportData(session, payDataType, startDate, endDate, ref dataRecords);
            DataTable table = Record.GenerateDataTable(dataRecords);
            return new DataSet()
            {
                Tables = { table }
            };
        }

        /// <summary>
        /// Only appends to records, so existing entries are kept and the list must not be null. Any
        /// employee or shift ID missing from the dictionaries makes the indexer throw
        /// KeyNotFoundException.
        /// </summary>
        public void GenerateReportData(Session session, PayData.PayDataType payDataType, DateTime startDate, DateTime endDate, ref List<Record>  records)
        {
            Dictionary<int, Employee> employeeDictionary = session.EmployeeDataManager.ReadEmployeeDictionary();
            Dictionary<int, Shift> shiftDictionary = session.ShiftDataManager.ReadShiftDictionary();
            // PayData is built over the same range that is passed again to GetShiftAssignments or
            // GetPunches below.
            PayData data = new PayData(session, new DateRange(startDate, endDate));
            
            // Any payDataType other than Planned takes the punch branch.
            if (payDataType == PayData.PayDataType.Planned)
            {
                foreach (ShiftAssignment assignment in data.GetShiftAssignments(new DateRange(startDate, endDate)))
                {
                    // On-call assignments produce no row.
                    if (!assignment.IsOnCall)
                    {
                        // The reason column gets the assignment reason's description. Duration and
                        // PaidDuration are each divided by 60.0, so values of 480 and 450 become
                        // WorkLength 8.0 and PaidHours 7.5.
                        records.Add(CreateRecord(employeeDictionary[assignment.Employee.ID], shiftDictionary[assignment.Shift.ID], assignment.AssignmentReason.Description,
                         assignment.Date, assignment.StartTime, assignment.EndTime, assignment.Duration / 60.0, assignment.PaidDuration / 60.0, assignment.Notes, false));
                    }
                }
            }
            else
            {
                foreach (Punch punch in data.GetPunches(new DateRange(startDate, endDate)))
                {
                    // For punch rows, the Reason column carries a multi-line history built from
                    // the punch's entries.
                    string punchHistory = string.Empty;

                    // Sorts the punch's own entry list in place, so the Punch object stays
                    // reordered after this report runs. The sort keeps the history lines in time
                    // order.
                    punch.PunchEntries.Sort(PunchEntry.ComparePunchDateTime);
                    foreach (PunchEntry entry in punch.PunchEntries)
                    {
                        // Each entry becomes one line: the short time, a localized " In " or " Out
                        // ", then ": " and the reason only when its description is not empty, then
                        // a newline. For example, a punch-in with reason "Late" gives the time, "
                        // In ", ": Late" and a newline.
                        punchHistory += Formatter.FormatShortTime(entry.PunchDate);
                        punchHistory += entry.PunchType == PunchEntry.Type.PunchIn ? Localizer.Localize(" In ") : Localizer.Localize(" Out ");
                        punchHistory += entry.PunchReason.Description != string.Empty ? Localizer.Localize(": {0}", entry.PunchReason.Description) : string.Empty;
                        punchHistory += Environment.NewLine;
                    }
                    // The one computed duration fills both WorkLength and PaidHours, so punch rows
                    // always show paid hours equal to work length.
                    double workLength = punch.CalculateWorkDuration() / 60.0;
                    // The date comes from SnapshotAssignmentDate's date part, and the times are
                    // the times of day of the earliest and latest punch. Notes are empty, and
                    // PunchOutPending is true while the punch is not punched out.
                    records.Add( 
                        CreateRecord(employeeDictionary[punch.Employee.ID], shiftDictionary[punch.Shift.ID], punchHistory,
                        punch.SnapshotAssignmentDate.Date, punch.EarliestPunchDateTime.TimeOfDay, punch.LatestPunchDateTime.TimeOfDay, workLength, workLength , string.Empty, !punch.IsPunchedOut));
                }
            }
        }
    }
}
