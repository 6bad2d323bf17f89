/*
 * Builds the data behind a timesheet report for every employee and every day in an inclusive date
 * range. It fetches daily pay data, then totals planned and recorded hours per shift, per on-call
 * shift and per time-off reason. Each grouping becomes a parent record holding employee details
 * and period totals, with one child record per day of the range. GenerateReportData fills the
 * parent-to-children dictionary and marks days that have a punch not yet punched out.
 * GenerateReportDataSet turns that dictionary into two DataTables joined by a relation from parent
 * ID to child ParentID.
 */
using System;
using System.Collections.Generic;
using TORSATRA.SnapSchedulePremium.SDK.BusinessRules;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.EmployeeInfo;
using System.Data;
using PayDataDaily = TORSATRA.SnapSchedulePremium.SDK.BusinessRules.PayData.PayDataDaily;
using TORSATRA.Framework.SDK;

namespace TORSATRA.SnapSchedulePremium.SDK.ReportExtensions
{
    public class TimeSheetExtension
    {
        /// <summary>
        /// Pairs the hours planned from the schedule with the hours recorded for the same grouping
        /// and period; both start at zero.
        /// </summary>
        public class HoursType
        {
            public double Planned = 0;
            public double Recorded = 0;
        }

        public class ParentRecord
        {
            /// <summary>
            /// The numeric values are never written out; GenerateDataTable stores the member name,
            /// such as "OnCallHours", as a string.
            /// </summary>
            public enum RecordTypeEnum
            {
                ShiftWorkHours = 1,
                OnCallHours = 2,
                PaidTimeOffHours = 3,
                UnpaidTimeOffHours = 4
            }

            /// <summary>
            /// Assigned from a running counter in CreateParentRecord and used as the key that child
            /// rows point back to through ParentID.
            /// </summary>
            public int ID = 0;
            public string EmployeeName = string.Empty;
            public string EmployeeCode = string.Empty;
            public string PositionDescription = string.Empty;
            public string TeamDescription = string.Empty;
            public string EmployeeHomeLocation = string.Empty;
            public int EmployeeID = 0;
            public bool EmployeeIsActive = false;
            public bool PunchOutPending = false;
            public RecordTypeEnum RecordType = RecordTypeEnum.ShiftWorkHours;
            public string Code = string.Empty;
            public string Description = string.Empty;
            public HoursType TotalHours = new HoursType();

            /// <summary>
            /// Writes one row per dictionary key and ignores the child lists, so parent rows follow
            /// the dictionary's key enumeration order.
            /// </summary>
            public static DataTable GenerateDataTable(Dictionary<ParentRecord, List<ChildRecord>> records)
            {
                DataTable table = new DataTable();
                table.Columns.Add("ID", typeof(int));
                table.Columns.Add("EmployeeID", typeof(int));
                table.Columns.Add("EmployeeIsActive", typeof(bool));
                table.Columns.Add("EmployeeName", typeof(string));
                table.Columns.Add("EmployeeCode", typeof(string));
                table.Columns.Add("PositionDescription", typeof(string));
                table.Columns.Add("TeamDescription", typeof(string));
                table.Columns.Add("EmployeeHomeLocation", typeof(string));
                table.Columns.Add("RecordType", typeof(string));
                table.Columns.Add("Code", typeof(string));
                table.Columns.Add("Description", typeof(string));
                table.Columns.Add("TotalHoursPlanned", typeof(double));
                table.Columns.Add("TotalHoursRecorded", typeof(double));
                table.Columns.Add("PunchOutPending", typeof(bool));

                foreach (TimeSheetExtension.ParentRecord key in records.Keys)
                {
                    DataRow row = table.NewRow();
                    row["ID"] = key.ID;
                    row["EmployeeID"] = key.EmployeeID;
                    row["EmployeeIsActive"] = key.EmployeeIsActive;
                    row["EmployeeName"] = key.EmployeeName;
                    row["EmployeeCode"] = key.EmployeeCode;
                    row["PositionDescription"] = key.PositionDescription;
                    row["TeamDescription"] = key.TeamDescription;
                    row["EmployeeHomeLocation"] = key.EmployeeHomeLocation;
                    row["RecordType"] = Enum.GetName(typeof(TimeSheetExtension.ParentRecord.RecordTypeEnum), key.RecordType);
                    row["Code"] = key.Code;
                    row["Description"] = key.Description;
                    row["TotalHoursPlanned"] = key.TotalHours.Planned;
                    row["TotalHoursRecorded"] = key.TotalHours.Recorded;
                    row["PunchOutPending"] = key.PunchOutPending;
                    table.Rows.Add(row);
                }

                return table;
            }
        }

        /// <summary>
        /// One day of a parent record; ParentID links it to that parent's ID.
        /// </summary>
        public class ChildRecord
        {
            public DateTime Date = DateTime.MinValue;
            public int ParentID = 0;
            public HoursType Hours = new HoursType();
            public bool PunchOutPending = false;

            /// <summary>
            /// Flattens every child list into a single table. The link to a parent survives only
            /// through ParentID, so that value must already be set on each child.
            /// </summary>
            public static DataTable GenerateDataTable(Dictionary<ParentRecord, List<ChildRecord>> records)
            {
                DataTable table = new DataTable();
                table.Columns.Add("ParentID", typeof(int));
                table.Columns.Add("Date", typeof(DateTime));
                table.Columns.Add("HoursPlanned", typeof(double));
                table.Columns.Add("HoursRecorded", typeof(double));
                table.Columns.Add("PunchOutPending", typeof(bool));

                foreach (List<TimeSheetExtension.ChildRecord> childList in records.Values)
                {
                    foreach (TimeSheetExtension.ChildRecord childRecord in childList)
                    {
                        DataRow row = table.NewRow();
                        row["ParentID"] = childRecord.ParentID;
                        row["Date"] = childRecord.Date;
                        row["HoursPlanned"] = childRecord.Hours.Planned;
                        row["HoursRecorded"] = childRecord.Hours.Recorded;
                        row["PunchOutPending"] = childRecord.PunchOutPending;
                        table.Rows.Add(row);
                    }
                }

                return table;
            }
        }

        /// <summary>
        /// Staging entry that lets GetTotalShiftWorkHours run planned assignments and recorded
        /// punches through one loop, with payDataType choosing which side of HoursType receives
        /// Hours.
        /// </summary>
        private class ShiftWorkInfo
        {
            public int ShiftID = 0;
            public DateTime Date = DateTime.MinValue;
            public double Hours = 0;
            public bool PunchOutPending = false;
            public TORSATRA.SnapSchedulePremium.SDK.BusinessRules.PayData.PayDataType payDataType;

            public ShiftWorkInfo(int shiftID, DateTime date, TORSATRA.SnapSchedulePremium.SDK.BusinessRules.PayData.PayDataType payDataType, double hours, bool punchOutPending)
            {
                this.ShiftID = shiftID;
                this.Date = date;
                this.payDataType = payDataType;
                this.Hours = hours;
                this.PunchOutPending = punchOutPending;
            }
        }

        /// <summary>
        /// Increments currentID before assigning it, so a counter starting at 0 yields 1, 2, 3, and
        /// the caller reads the updated counter as the parent ID for the matching children. Only
        /// the argument the record type needs is dereferenced: time-off types read timeOffReason
        /// and the others read shift, so null may be passed for the unused one. Employee Position
        /// and Team are dereferenced in every case.
        /// </summary>
        private TimeSheetExtension.ParentRecord CreateParentRecord(Employee employee, Shift shift, TimeOffReason timeOffReason, TimeSheetExtension.ParentRecord.RecordTypeEnum recordType, ref int currentID)
        {
            TimeSheetExtension.ParentRecord parentRecord = new TimeSheetExtension.ParentRecord();
            parentRecord.ID = currentID = currentID + 1;
            parentRecord.EmployeeID = employee.ID;
            parentRecord.EmployeeIsActive = employee.IsActive;
            parentRecord.EmployeeCode = employee.Code;
            parentRecord.EmployeeName = employee.Name;
            parentRecord.PositionDescription = employee.Position.Description;
            parentRecord.TeamDescription = employee.Team.Description;
            parentRecord.EmployeeHomeLocation = employee.HomeLocationDescription;
            parentRecord.RecordType = recordType;
            parentRecord.TotalHours.Planned = 0;
            parentRecord.TotalHours.Recorded = 0;
            parentRecord.PunchOutPending = false;

            if (recordType == TimeSheetExtension.ParentRecord.RecordTypeEnum.PaidTimeOffHours || recordType == TimeSheetExtension.ParentRecord.RecordTypeEnum.UnpaidTimeOffHours)
            {
                parentRecord.Code = timeOffReason.Code;
                parentRecord.Description = timeOffReason.Description;
            }
            else
            {
                parentRecord.Code = shift.Code;
                parentRecord.Description = shift.Description;
            }
            return parentRecord;
        }

        /// <summary>
        /// Creates a zero-hour child for each day from startDate to endDate inclusive, then copies
        /// in any hours supplied. Every key in hours must equal one of those generated dates, time
        /// of day included, or the indexer throws KeyNotFoundException. The hours builders meet
        /// this because their dates come from the same startDate stepped by one day. If startDate
        /// is after endDate, no children are created.
        /// </summary>
        private List<TimeSheetExtension.ChildRecord> CreateChildRecords(int parentID, Dictionary<DateTime, TimeSheetExtension.HoursType> hours, DateTime startDate, DateTime endDate)
        {
            Dictionary<DateTime, TimeSheetExtension.ChildRecord> dictionary = new Dictionary<DateTime, TimeSheetExtension.ChildRecord>();
            for (DateTime currentDate = startDate; currentDate <= endDate; currentDate = currentDate.AddDays(1))
            {
                TimeSheetExtension.ChildRecord childRecord = new TimeSheetExtension.ChildRecord();
                childRecord.ParentID = parentID;
                childRecord.Date = currentDate;
                childRecord.Hours.Planned = 0;
                childRecord.Hours.Recorded = 0;
                dictionary.Add(currentDate, childRecord);
            }

            foreach (DateTime key in hours.Keys)
            {
                dictionary[key].Hours.Planned = hours[key].Planned;
                dictionary[key].Hours.Recorded = hours[key].Recorded;
            }

            return new List<TimeSheetExtension.ChildRecord>(dictionary.Values);
        }

        /// <summary>
        /// Groups planned paid and unpaid time-off schedules by employee ID, then time-off reason
        /// ID, then date. Time off has no punches, so Recorded is copied from Planned after each
        /// addition. Example: two schedules for one reason on the same day, with effective
        /// durations 240 and 120, add 4.0 and 2.0, giving 6.0 planned and 6.0 recorded.
        /// </summary>
        private Dictionary<int, Dictionary<int, Dictionary<DateTime, TimeSheetExtension.HoursType>>> GetTotalTimeOffHours(Dictionary<int, Dictionary<DateTime, PayDataDaily>> dailyPayData)
        {
            Dictionary<int, Dictionary<int, Dictionary<DateTime, TimeSheetExtension.HoursType>>> dictionary = new Dictionary<int, Dictionary<int, Dictionary<DateTime, TimeSheetExtension.HoursType>>>();
            foreach (int employeeID in dailyPayData.Keys)
            {
                if (!dictionary.ContainsKey(employeeID))
                {
                    dictionary.Add(employeeID, new Dictionary<int, Dictionary<DateTime, TimeSheetExtension.HoursType>>());
                }

                foreach (DateTime date in dailyPayData[employeeID].Keys)
                {
                    PayDataDaily payDataDaily = dailyPayData[employeeID][date];
                    List<TimeOffSchedule> list = new List<TimeOffSchedule>();
                    list.AddRange(payDataDaily.Planned.PaidTimeOffSchedules);
                    list.AddRange(payDataDaily.Planned.UnpaidTimeOffSchedules);

                    foreach (TimeOffSchedule timeOffSchedule in list)
                    {
                        // The first time a reason appears for an employee, it gets a zero entry
                        // for every date of that employee. The indexing below then finds the date
                        // no matter which day introduced the reason.
                        if (!dictionary[employeeID].ContainsKey(timeOffSchedule.TimeOffReason.ID))
                        {
                            dictionary[employeeID].Add(timeOffSchedule.TimeOffReason.ID, new Dictionary<DateTime, TimeSheetExtension.HoursType>());
                            foreach (DateTime date2 in dailyPayData[employeeID].Keys)
                            {
                                dictionary[employeeID][timeOffSchedule.TimeOffReason.ID].Add(date2, new TimeSheetExtension.HoursType());
                            }
                        }
                        dictionary[employeeID][timeOffSchedule.TimeOffReason.ID][date].Planned += ((double)timeOffSchedule.EffectiveDuration / 60.0);
                        dictionary[employeeID][timeOffSchedule.TimeOffReason.ID][date].Recorded = dictionary[employeeID][timeOffSchedule.TimeOffReason.ID][date].Planned;
                    }
                }
            }

            return dictionary;
        }

        /// <summary>
        /// Groups work hours by employee ID, then shift ID, then date. Planned hours come from the
        /// assigned shifts' paid duration and recorded hours from the associated punches'
        /// calculated work duration. A shift that was punched but never assigned still gets its own
        /// entry, with zero planned hours.
        /// </summary>
        private Dictionary<int, Dictionary<int, Dictionary<DateTime, TimeSheetExtension.HoursType>>> GetTotalShiftWorkHours(Dictionary<int, Dictionary<DateTime, PayDataDaily>> dailyPayData)
        {
            Dictionary<int, Dictionary<int, Dictionary<DateTime, TimeSheetExtension.HoursType>>> dictionary = new Dictionary<int, Dictionary<int, Dictionary<DateTime, TimeSheetExtension.HoursType>>>();
            foreach (int employeeID in dailyPayData.Keys)
            {
                if (!dictionary.ContainsKey(employeeID))
                {
                    dictionary.Add(employeeID, new Dictionary<int, Dictionary<DateTime, TimeSheetExtension.HoursType>>());
                }
                foreach (DateTime date in dailyPayData[employeeID].Keys)
                {
                    PayDataDaily payDataDaily = dailyPayData[employeeID][date];
                    List<TimeSheetExtension.ShiftWorkInfo> list = new List<TimeSheetExtension.ShiftWorkInfo>();
                    foreach (ShiftAssignment shiftAssignment in payDataDaily.Planned.AssociatedWorkShiftAssignments)
                    {
                        TimeSheetExtension.ShiftWorkInfo item = new TimeSheetExtension.ShiftWorkInfo(shiftAssignment.Shift.ID, date, TORSATRA.SnapSchedulePremium.SDK.BusinessRules.PayData.PayDataType.Planned, Formatter.DurationToHours(shiftAssignment.PaidDuration), false);
                        list.Add(item);
                    }
                    foreach (Punch punch in payDataDaily.Recorded.AssociatedPunches)
                    {
                        TimeSheetExtension.ShiftWorkInfo item2 = new TimeSheetExtension.ShiftWorkInfo(punch.Shift.ID, date, TORSATRA.SnapSchedulePremium.SDK.BusinessRules.PayData.PayDataType.Recorded, Formatter.DurationToHours(punch.CalculateWorkDuration()), !punch.IsPunchedOut);
                        list.Add(item2);
                    }

                    foreach (TimeSheetExtension.ShiftWorkInfo shiftWorkInfo in list)
                    {
                        if (!dictionary[employeeID].ContainsKey(shiftWorkInfo.ShiftID))
                        {
                            dictionary[employeeID].Add(shiftWorkInfo.ShiftID, new Dictionary<DateTime, TimeSheetExtension.HoursType>());
                            foreach (DateTime date2 in dailyPayData[employeeID].Keys)
                            {
                                dictionary[employeeID][shiftWorkInfo.ShiftID].Add(date2, new TimeSheetExtension.HoursType());
                            }
                        }
                        // Hours are assigned rather than added, so a later assignment or punch for
                        // the same shift on the same day replaces the earlier one's hours.
                        if (shiftWorkInfo.payDataType == TORSATRA.SnapSchedulePremium.SDK.BusinessRules.PayData.PayDataType.Planned)
                        {
                            dictionary[employeeID][shiftWorkInfo.ShiftID][shiftWorkInfo.Date].Planned = shiftWorkInfo.Hours;
                        }
                        else
                        {
                            dictionary[employeeID][shiftWorkInfo.ShiftID][shiftWorkInfo.Date].Recorded = shiftWorkInfo.Hours;
                        }
                    }
                }
            }
            return dictionary;
        }

        /// <summary>
        /// Uses the same grouping as the shift-work totals but over on-call assignments, summing
        /// their paid on-call duration. As with time off, Recorded mirrors the planned total
        /// because no punches are read.
        /// </summary>
        private static Dictionary<int, Dictionary<int, Dictionary<DateTime, TimeSheetExtension.HoursType>>> GetTotalOnCallHours(Dictionary<int, Dictionary<DateTime, PayDataDaily>> dailyPayData)
        {
            Dictionary<int, Dictionary<int, Dictionary<DateTime, TimeSheetExtension.HoursType>>> dictionary = new Dictionary<int, Dictionary<int, Dictionary<DateTime, TimeSheetExtension.HoursType>>>();
            foreach (int employeeID in dailyPayData.Keys)
            {
                if (!dictionary.ContainsKey(employeeID))
                {
                    dictionary.Add(employeeID, new Dictionary<int, Dictionary<DateTime, TimeSheetExtension.HoursType>>());
                }
                foreach (DateTime date in dailyPayData[employeeID].Keys)
                {
                    PayDataDaily payDataDaily = dailyPayData[employeeID][date];
                    foreach (ShiftAssignment shiftAssignment in payDataDaily.Planned.AssociatedOnCallShiftAssignments)
                    {
                        int id = shiftAssignment.Shift.ID;
                        if (!dictionary[employeeID].ContainsKey(id))
                        {
                            dictionary[employeeID].Add(id, new Dictionary<DateTime, TimeSheetExtension.HoursType>());
                            foreach (DateTime date2 in dailyPayData[employeeID].Keys)
                            {
                                dictionary[employeeID][id].Add(date2, new TimeSheetExtension.HoursType());
                            }
                        }
                        dictionary[employeeID][id][date].Planned += Formatter.DurationToHours(shiftAssignment.PaidOnCallDuration);
                        dictionary[employeeID][id][date].Recorded = dictionary[employeeID][id][date].Planned;
                    }
                }
            }
            return dictionary;
        }

        /// <summary>
        /// Always starts from an empty dictionary, so parent IDs begin at 1 and stay unique within
        /// the set. The relation uses the default DataRelation constraints, which need a unique
        /// parent ID column and a matching parent for every child ParentID. Both hold because each
        /// child's ParentID comes from the same counter that set its parent's ID.
        /// </summary>
        public DataSet GenerateReportDataSet(Session session, DateTime startDate, DateTime endDate)
        {
            Dictionary<TimeSheetExtension.ParentRecord, List<TimeSheetExtension.ChildRecord>> records = new Dictionary<TimeSheetExtension.ParentRecord, List<TimeSheetExtension.ChildRecord>>();
            GenerateReportData(session, startDate, endDate, ref records);

            DataTable parentDataTable = TimeSheetExtension.ParentRecord.GenerateDataTable(records);
            DataTable childDataTable = TimeSheetExtension.ChildRecord.GenerateDataTable(records);
            DataSet dataSet = new DataSet();
            dataSet.Tables.AddRange(new DataTable[]
            {
                parentDataTable,
                childDataTable
            });
            dataSet.Relations.Add("ParentToChild", parentDataTable.Columns["ID"], childDataTable.Columns["ParentID"]);

            return dataSet;
        }

        /// <summary>
        /// Appends to the dictionary passed in. The ID counter restarts at 0 on each call, so IDs
        /// are unique only among the records this call adds.
        /// </summary>
        public void GenerateReportData(Session session, DateTime startDate, DateTime endDate, ref Dictionary<TimeSheetExtension.ParentRecord, List<TimeSheetExtension.ChildRecord>> records)
        {
            int count = 0;
            session.BusinessInformationDataManager.ReadBusinessInformation();
            Dictionary<int, Employee> dictionary = session.EmployeeDataManager.ReadEmployeeDictionary();
            Dictionary<int, Shift> dictionary2 = session.ShiftDataManager.ReadShiftDictionary();
            Dictionary<int, TimeOffReason> dictionary3 = session.TimeOffReasonDataManager.ReadTimeOffReasonDictionary();
            Dictionary<int, Dictionary<DateTime, PayDataDaily>> dictionary4 = new Dictionary<int, Dictionary<DateTime, PayDataDaily>>();
            PayData payData = new PayData(session, new DateRange(startDate, endDate));
            // Pay data for each employee and each date of the inclusive range is fetched once here
            // and shared by all three totalling methods and the final pending-punch pass.
            foreach (int num in dictionary.Keys)
            {
                for (DateTime dateTime = startDate; dateTime <= endDate; dateTime = dateTime.AddDays(1.0))
                {
                    // The employee entry is created inside the date loop, so when startDate is
                    // after endDate no entry exists and the ContainsKey checks below skip that
                    // employee's groupings.
                    if (!dictionary4.ContainsKey(num))
                    {
                        dictionary4.Add(num, new Dictionary<DateTime, PayDataDaily>());
                    }
                    dictionary4[num].Add(dateTime, payData.GetPayDataDaily(num, dateTime));
                }
            }

            Dictionary<int, Dictionary<int, Dictionary<DateTime, TimeSheetExtension.HoursType>>> totalShiftWorkHours = GetTotalShiftWorkHours(dictionary4);
            Dictionary<int, Dictionary<int, Dictionary<DateTime, TimeSheetExtension.HoursType>>> totalOnCallHours = GetTotalOnCallHours(dictionary4);
            Dictionary<int, Dictionary<int, Dictionary<DateTime, TimeSheetExtension.HoursType>>> totalTimeOffHours = GetTotalTimeOffHours(dictionary4);
            foreach (Employee employee in dictionary.Values)
            {
                // Adds one placeholder parent per record type, built from a blank Shift and
                // TimeOffReason, with zero-hour children for every day. Each employee therefore
                // appears under all four types even with no activity.
                foreach (object obj in Enum.GetValues(typeof(TimeSheetExtension.ParentRecord.RecordTypeEnum)))
                {
                    TimeSheetExtension.ParentRecord.RecordTypeEnum recordTypeEnum = (TimeSheetExtension.ParentRecord.RecordTypeEnum)obj;
                    records.Add(this.CreateParentRecord(employee, new Shift(), new TimeOffReason(), recordTypeEnum, ref count), this.CreateChildRecords(count, new Dictionary<DateTime, TimeSheetExtension.HoursType>(), startDate, endDate));
                }
                if (totalShiftWorkHours.ContainsKey(employee.ID))
                {
                    foreach (int num2 in totalShiftWorkHours[employee.ID].Keys)
                    {
                        // Throws KeyNotFoundException if a shift ID from the pay data is missing
                        // from the shift dictionary; the same holds for on-call shifts and
                        // time-off reasons below.
                        records.Add(this.CreateParentRecord(employee, dictionary2[num2], null, TimeSheetExtension.ParentRecord.RecordTypeEnum.ShiftWorkHours, ref count), this.CreateChildRecords(count, totalShiftWorkHours[employee.ID][num2], startDate, endDate));
                    }
                }
                if (totalOnCallHours.ContainsKey(employee.ID))
                {
                    foreach (int num3 in totalOnCallHours[employee.ID].Keys)
                    {
                        records.Add(this.CreateParentRecord(employee, dictionary2[num3], null, TimeSheetExtension.ParentRecord.RecordTypeEnum.OnCallHours, ref count), this.CreateChildRecords(count, totalOnCallHours[employee.ID][num3], startDate, endDate));
                    }
                }
                if (totalTimeOffHours.ContainsKey(employee.ID))
                {
                    foreach (int key in totalTimeOffHours[employee.ID].Keys)
                    {
                        // The reason's IsPaid flag, not the schedule list the time off came from,
                        // decides between the paid and unpaid record types.
                        TimeSheetExtension.ParentRecord.RecordTypeEnum recordTypeEnum2 = dictionary3[key].IsPaid ? TimeSheetExtension.ParentRecord.RecordTypeEnum.PaidTimeOffHours : TimeSheetExtension.ParentRecord.RecordTypeEnum.UnpaidTimeOffHours;
                        records.Add(this.CreateParentRecord(employee, null, dictionary3[key], recordTypeEnum2, ref count), this.CreateChildRecords(count, totalTimeOffHours[employee.ID][key], startDate, endDate));
                    }
                }
            }

            // Totals are summed from the children only after every record exists. Changing a key's
            // fields in this loop leaves the dictionary intact, because ParentRecord does not
            // override equality and is hashed by reference. Example: children Mon 0/0, Tue 8/7.5
            // and Wed 0/0 give totals of 8 planned and 7.5 recorded.
            foreach (TimeSheetExtension.ParentRecord parentRecord2 in records.Keys)
            {
                List<TimeSheetExtension.ChildRecord> list = records[parentRecord2];
                foreach (TimeSheetExtension.ChildRecord childRecord in list)
                {
                    parentRecord2.TotalHours.Planned += childRecord.Hours.Planned;
                    parentRecord2.TotalHours.Recorded += childRecord.Hours.Recorded;
                    // The pending check looks at every recorded punch of the employee on that day,
                    // not only punches of this record's shift. All shift-work records of that
                    // employee for that day, the placeholder included, are flagged together. The
                    // loop stops at the first punch not punched out.
                    if (parentRecord2.RecordType == TimeSheetExtension.ParentRecord.RecordTypeEnum.ShiftWorkHours)
                    {
                        foreach (Punch punch in dictionary4[parentRecord2.EmployeeID][childRecord.Date].Recorded.AssociatedPunches)
                        {
                            if (!punch.IsPunchedOut)
                            {
                                childRecord.PunchOutPending = true;
                                parentRecord2.PunchOutPending = true;
                                break;
                            }
                        }
                    }
                }
            }
        }
    }
}
