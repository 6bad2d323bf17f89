/*
 * Builds labor cost report data. For every employee it walks each day of a date range, fetches
 * that day's pay data and adds hours, shift counts and costs into Record objects.
 * GenerateReportData produces either one Record per employee per day or one accumulated Record per
 * employee for the whole range. GenerateReportDataSet then turns that list into a single DataTable
 * inside a DataSet. The payDataType argument selects planned or recorded figures for work hours,
 * shift counts and pay. On-call, paid time off and unpaid time off always come from the planned
 * side.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.EmployeeInfo;
using TORSATRA.SnapSchedulePremium.SDK.BusinessRules;

namespace TORSATRA.SnapSchedulePremium.SDK.ReportExtensions
{
    public class LaborCostExtension
    {
        #region Public Fields
        /// <summary>
        /// A flat row of one employee's values, covering either one day or the whole range. Every
        /// number starts at zero so that UpdateRecord can add to it.
        /// </summary>
        public class Record
        {
            public string EmployeeCode = string.Empty;
            public string EmployeeName = string.Empty;
            public string EmployeeHomeLocation = string.Empty;
            public string PositionDescription = string.Empty;
            public string TeamDescription = string.Empty;
            public string EmployeeNotes = string.Empty;
            /// <summary>
            /// In summary mode this ends up holding the last day processed, and the table omits it.
            /// </summary>
            public DateTime Date = DateTime.Today;

            /// <summary>
            /// Zero means the employee details have not been filled yet; UpdateRecord tests it.
            /// </summary>
            public int ID;
            public bool EmployeeIsActive;
            public int EmployeeHomeLocationID;

            public decimal HourlyCost;
            public bool IsOvertimeExempt;
            public int PositionID;
            public int PositionDisplayOrder;
            public int TeamID;
            public int TeamDisplayOrder;

            public bool HasActivities;
            public bool IsOffDay;

            public int AssignedShifts;
            public int OnCallShifts;

            public double RegularWorkHours;
            public double DailyLimitOvertimeHours;
            public double PeriodLimitOvertimeHours;
            public double TotalOvertimeHours;
            public double TotalWorkHours;
            public double OnCallHours;
            public double PaidTimeOffHours;
            public double UnpaidTimeOffHours;

            public decimal RegularWorkAtRegularRateCost;
            public decimal RegularWorkShiftPremiumCost;
            public decimal RegularWorkLaborCost;
            public decimal OvertimeWorkLaborCost;
            public decimal TotalWorkLaborCost;
            public decimal OnCallCost;
            public decimal PaidTimeOffCost;
            public decimal TotalCost;

            public bool PunchOutPending;

            /// <summary>
            /// Builds one table row per record, using column names that match the field names. Date
            /// and IsOffDay are left out when periodSummaryDataOnly is true. The same flag must
            /// guard both the added columns and the row assignments, because writing to a column
            /// that was never added throws.
            /// </summary>
            public static DataTable GenerateDataTable(List<Record> records, bool periodSummaryDataOnly)
            {
                DataTable dataTable = new DataTable();
                dataTable.Columns.Add("ID", typeof(int));
                dataTable.Columns.Add("EmployeeIsActive", typeof(Boolean));
                dataTable.Columns.Add("EmployeeCode", typeof(string));
                dataTable.Columns.Add("EmployeeName", typeof(string));
                dataTable.Columns.Add("EmployeeHomeLocationID", typeof(int));
                dataTable.Columns.Add("EmployeeHomeLocation", typeof(string));
                dataTable.Columns.Add("HourlyCost", typeof(decimal));
                dataTable.Columns.Add("IsOvertimeExempt", typeof(Boolean));
                dataTable.Columns.Add("PositionID", typeof(int));
                dataTable.Columns.Add("PositionDescription", typeof(string));
                dataTable.Columns.Add("PositionDisplayOrder", typeof(int));
                dataTable.Columns.Add("TeamID", typeof(int));
                dataTable.Columns.Add("TeamDescription", typeof(string));
                dataTable.Columns.Add("TeamDisplayOrder", typeof(int));
                dataTable.Columns.Add("EmployeeNotes", typeof(string));
                dataTable.Columns.Add("HasActivities", typeof(Boolean));
                if (!periodSummaryDataOnly)
                {
                    dataTable.Columns.Add("Date", typeof(DateTime));
                    dataTable.Columns.Add("IsOffDay", typeof(Boolean));
                }
                dataTable.Columns.Add("AssignedShifts", typeof(int));
                dataTable.Columns.Add("OnCallShifts", typeof(int));
                dataTable.Columns.Add("RegularWorkHours", typeof(double));
                dataTable.Columns.Add("DailyLimitOvertimeHours", typeof(double));
                dataTable.Columns.Add("PeriodLimitOvertimeHours", typeof(double));
                dataTable.Columns.Add("TotalOvertimeHours", typeof(double));
                dataTable.Columns.Add("TotalWorkHours", typeof(double));
                dataTable.Columns.Add("OnCallHours", typeof(double));
                dataTable.Columns.Add("PaidTimeOffHours", typeof(double));
                dataTable.Columns.Add("UnpaidTimeOffHours", typeof(double));
                dataTable.Columns.Add("RegularWorkAtRegularRateCost", typeof(decimal));
                dataTable.Columns.Add("RegularWorkShiftPremiumCost", typeof(decimal));
                dataTable.Columns.Add("RegularWorkLaborCost", typeof(decimal));
                dataTable.Columns.Add("OvertimeWorkLaborCost", typeof(decimal));
                dataTable.Columns.Add("TotalWorkLaborCost", typeof(decimal));
                dataTable.Columns.Add("OnCallCost", typeof(decimal));
                dataTable.Columns.Add("PaidTimeOffCost", typeof(decimal));
                dataTable.Columns.Add("TotalCost", typeof(decimal));
                dataTable.Columns.Add("PunchOutPending", typeof(Boolean));

                DataRow row;
                // An empty list yields a table with all its columns and no rows.
                foreach (Record record in records)
                {
                    row = dataTable.NewRow();
                    row["ID"] = record.ID;
                    row["EmployeeIsActive"] = record.EmployeeIsActive;
                    row["EmployeeCode"] = record.EmployeeCode;
                    row["EmployeeName"] = record.EmployeeName;
                    row["EmployeeHomeLocationID"] = record.EmployeeHomeLocationID;
                    row["EmployeeHomeLocation"] = record.EmployeeHomeLocation;
                    row["HourlyCost"] = record.HourlyCost;
                    row["IsOvertimeExempt"] = record.IsOvertimeExempt;
                    row["PositionID"] = record.PositionID;
                    row["PositionDescription"] = record.PositionDescription;
                    row["PositionDisplayOrder"] = record.PositionDisplayOrder;
                    row["TeamID"] = record.TeamID;
                    row["TeamDescription"] = record.TeamDescription;
                    row["TeamDisplayOrder"] = record.TeamDisplayOrder;
                    row["EmployeeNotes"] = record.EmployeeNotes;
                    row["HasActivities"] = record.HasActivities;
                    if (!periodSummaryDataOnly)
                    {
                        row["Date"] = record.Date;
                        row["IsOffDay"] = record.IsOffDay;
                    }
                    row["AssignedShifts"] = record.AssignedShifts;
                    row["OnCallShifts"] = record.OnCallShifts;
                    row["RegularWorkHours"] = record.RegularWorkHours;
                    row["DailyLimitOvertimeHours"] = record.DailyLimitOvertimeHours;
                    row["PeriodLimitOvertimeHours"] = record.PeriodLimitOvertimeHours;
                    row["TotalOvertimeHours"] = record.TotalOvertimeHours;
                    row["TotalWorkHours"] = record.TotalWorkHours;
                    row["OnCallHours"] = record.OnCallHours;
                    row["PaidTimeOffHours"] = record.PaidTimeOffHours;
                    row["UnpaidTimeOffHours"] = record.UnpaidTimeOffHours;
                    row["RegularWorkAtRegularRateCost"] = record.RegularWorkAtRegularRateCost;
                    row["RegularWorkShiftPremiumCost"] = record.RegularWorkShiftPremiumCost;
                    row["RegularWorkLaborCost"] = record.RegularWorkLaborCost;
                    row["OvertimeWorkLaborCost"] = record.OvertimeWorkLaborCost;
                    row["TotalWorkLaborCost"] = record.TotalWorkLaborCost;
                    row["OnCallCost"] = record.OnCallCost;
                    row["PaidTimeOffCost"] = record.PaidTimeOffCost;
                    row["TotalCost"] = record.TotalCost;
                    row["PunchOutPending"] = record.PunchOutPending;
                    dataTable.Rows.Add(row);
                }
                return dataTable;
            }
        }
        #endregion

        #region Public Functions
        /// <summary>
        /// Fills a new list through GenerateReportData and returns the resulting table as the only
        /// table in a new DataSet.
        /// </summary>
        public DataSet GenerateReportDataSet(Session session, PayData.PayDataType payDataType, DateTime startDate, DateTime endDate, bool periodSummaryDataOnly)
        {
            List<Record> records = new List<Record>();
            GenerateReportData(session, payDataType, startDate, endDate, periodSummaryDataOnly, ref records);
            DataTable dataTable = Record.GenerateDataTable(records, periodSummaryDataOnly);
            DataSet dataSet = new DataSet();
            dataSet.Tables.Add(dataTable);
            return dataSet;
        }

        /// <summary>
        /// Appends to the given list and keeps any entries already in it. For each employee, every
        /// day from the start date to the end date inclusive is folded into a record, ignoring time
        /// of day. Example: two employees over Monday to Wednesday give six records in daily mode
        /// and two in summary mode.
        /// </summary>
        public void GenerateReportData(Session session, PayData.PayDataType payDataType, DateTime startDate, DateTime endDate, bool periodSummaryDataOnly, ref List<Record> records)
        {
            // Get ALL Employees.
            Dictionary<int, Employee> employees = session.EmployeeDataManager.ReadEmployeeDictionary();
            // One PayData object covers the whole range and is queried for each employee and day.
            PayData payData = new PayData(session, new DateRange(startDate, endDate));
            foreach (Employee emp in employees.Values)
            {
                // Create the period summary record.
                Record summaryRecord = new Record();

                // If the start date is after the end date the loop never runs. Nothing is added in
                // daily mode, and in summary mode each employee still gets an empty record with ID
                // 0.
                DateTime date = startDate.Date;
                while (date <= endDate.Date.Date)
                {
                    // Update the current summary record.
                    UpdateRecord(ref summaryRecord, emp, date, payDataType, payData.GetPayDataDaily(emp.ID, date));

                    // If we don't want period summary ONLY,
                    // then add the newly populated period record to the list.
                    if (!periodSummaryDataOnly)
                    {
                        // Each daily record holds exactly one day, and a fresh record is started
                        // for the next day, so no values carry across days.
                        records.Add(summaryRecord);
                        summaryRecord = new Record();
                    }
                    // Increment day.
                    date = date.AddDays(1);
                }
                // Add the record.
                if (periodSummaryDataOnly)
                {
                    // At this point the record holds the sums for every day in the range.
                    records.Add(summaryRecord);
                }
            }
        }

        #endregion

        #region Private Functions
        /// <summary>
        /// Adds one day's figures to the record. Identity fields are set once, Date and IsOffDay
        /// are overwritten, and every count, hour and cost value is added to what is already there.
        /// Position and Team are read without null checks, so every employee must have both.
        /// </summary>
        private void UpdateRecord(ref Record record, Employee employee, DateTime date, PayData.PayDataType payDataType, PayData.PayDataDaily dailyPayData)
        {
            // Only update the employee's information once, at the first date.
            if (record.ID == 0)
            {
                // If the employee's own ID is 0, this block runs again on each day and rewrites
                // the same values.
                record.ID = employee.ID;
                record.EmployeeIsActive = employee.IsActive;
                record.EmployeeCode = employee.Code;
                record.EmployeeName = employee.Name;
                // A missing home location gives ID 0; the description is still read from the
                // employee.
                record.EmployeeHomeLocationID = employee.HomeLocation == null ? 0 : employee.HomeLocation.ID;
                record.EmployeeHomeLocation = employee.HomeLocationDescription;
                record.HourlyCost = employee.HourlyCost;
                record.IsOvertimeExempt = employee.IsOvertimeExempt;
                record.PositionID = employee.Position.ID;
                record.PositionDescription = employee.Position.Description;
                record.PositionDisplayOrder = employee.Position.DisplayOrder;
                record.TeamID = employee.Team.ID;
                record.TeamDescription = employee.Team.Description;
                record.TeamDisplayOrder = employee.Team.DisplayOrder;
                record.EmployeeNotes = employee.Notes;
            }

            // Both sides are read whatever payDataType is. For recorded reports, HasActivities is
            // also set by planned time off or on-call assignments, because the conditional
            // operator binds more loosely than the || chain. On-call counts and time off hours
            // always come from the planned side.
            PayDataDailyPlanned planned = dailyPayData.Planned;
            PayDataDailyRecorded recorded = dailyPayData.Recorded;

            // Set new values.
            record.Date = date;
            // The day counts as off when FindAvailabilityDateRanges returns no ranges for the
            // date.
            record.IsOffDay = employee.FindAvailabilityDateRanges(date).Count == 0;

            // Accumulate values.
            record.HasActivities |= (payDataType == PayData.PayDataType.Planned ? planned.HasActivities : recorded.HasActivities || planned.TimeOffSchedules.Count > 0 || planned.OnCallShiftAssignments.Count > 0);
            // Planned mode counts work shift assignments; recorded mode counts punches instead.
            record.AssignedShifts += payDataType == PayData.PayDataType.Planned ? planned.AssociatedWorkShiftAssignments.Count : recorded.AssociatedPunches.Count;
            record.OnCallShifts += planned.AssociatedOnCallShiftAssignments.Count;
            record.RegularWorkHours += payDataType == PayData.PayDataType.Planned ? planned.RegularWorkHours : recorded.RegularWorkHours;
            
            // Selected with the same payDataType test as the other figures; its two duration
            // arrays are summed below.
            PayDataDetailOvertime od = payDataType == PayData.PayDataType.Planned ? dailyPayData.Planned.OvertimePayData : dailyPayData.Recorded.OvertimePayData;
            // The durations are summed before a single conversion. For example, values 30 and 45
            // total 75, which Formatter.DurationToHours then converts once. An empty array adds
            // zero.
            Int32 dot = 0;
            for (int i = 0; i < od.DailyLimitOvertimeDuration.Length; i++)
            {
                dot += od.DailyLimitOvertimeDuration[i];
            }
            record.DailyLimitOvertimeHours += Formatter.DurationToHours(dot);

            // Period limit overtime durations are summed and converted the same way.
            Int32 pot = 0;
            for (int i = 0; i < od.PeriodLimitOvertimeDuration.Length; i++)
            {
                pot += od.PeriodLimitOvertimeDuration[i];
            }
			record.PeriodLimitOvertimeHours += Formatter.DurationToHours(pot);

            // Taken from OvertimeWorkHours rather than from the two sums above.
            record.TotalOvertimeHours += od.OvertimeWorkHours;
            record.TotalWorkHours += payDataType == PayData.PayDataType.Planned ? planned.TotalWorkHours : recorded.TotalWorkHours;
            record.OnCallHours += planned.TotalOnCallHours;
            record.PaidTimeOffHours += planned.TotalPaidTimeOffHours;
            record.UnpaidTimeOffHours += planned.TotalUnpaidTimeOffHours;

            // The regular pay breakdown from the chosen side supplies the regular rate and shift
            // premium costs. The combined regular, overtime, work and total costs come from that
            // side's own totals.
            PayDataDetailRegular rd = payDataType == PayData.PayDataType.Planned ? planned.RegularPayData : recorded.RegularPayData;
            record.RegularWorkAtRegularRateCost += rd.PayAtRegularRate;
            record.RegularWorkShiftPremiumCost += rd.ShiftPremiumPay;
            record.RegularWorkLaborCost += payDataType == PayData.PayDataType.Planned ? planned.RegularPay : recorded.RegularPay;
            record.OvertimeWorkLaborCost += payDataType == PayData.PayDataType.Planned ? planned.OvertimePay : recorded.OvertimePay;
            record.TotalWorkLaborCost += payDataType == PayData.PayDataType.Planned ? planned.TotalWorkPay : recorded.TotalWorkPay;
            // On-call and paid time off costs always come from planned data.
            record.OnCallCost += planned.OnCallPay;
            record.PaidTimeOffCost += planned.TimeOffPay;
            record.TotalCost += payDataType == PayData.PayDataType.Planned ? planned.TotalPay : recorded.TotalPay;
            // Can become true only for recorded reports. Once it is true for any day, it stays
            // true for a summary record.
            record.PunchOutPending |= ((payDataType != PayData.PayDataType.Planned) && recorded.PunchOutPending);
        }
        #endregion
    }
}
