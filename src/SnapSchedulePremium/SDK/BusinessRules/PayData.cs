using System;
using System.Collections.Generic;
using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.BusinessInfo;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.EmployeeInfo;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessRules
{
    public class PayData
    {
        public enum PayDataType {
            Planned,
            Recorded
        }

        public class PayDataDaily 
        {
            public PayDataDailyPlanned Planned = new PayDataDailyPlanned();
            public PayDataDailyRecorded Recorded = new PayDataDailyRecorded();
        }

        /// <summary>
        /// Declared but not read anywhere in this class.
        /// </summary>
        DateTime firstWorkPeriodStartDate = DateTime.Today;

        // This is the primary calculation data structure.  It is filled out as utilization is examined (read from the database) and then
        // "tracked" such that it is easy to navigate for other "calling" objects.
        private Dictionary<int, Dictionary<DateTime, PayDataDaily>> dailyPayData;

        // Name value pairs to enhance performance if we need to look up data
        private Dictionary<int, Employee> employeeDictionary;
        private Dictionary<int, Shift> shiftDictionary;
        private Dictionary<int, Task> taskDictionary;
        private Dictionary<int, List<ShiftPremiumPolicy>> ShiftPremiumPoliciesByShiftID;
        private Dictionary<int, TimeOffReason> timeOffReasonDictionary;

        // Pay policies with which to calculate off of
        private BusinessInformation businessInformation;
        private OvertimePayPolicy overtimePolicy;

        // Raw data used to assemble calculation detail

        private List<ShiftAssignment> shiftAssignments;
        private List<OpenShiftAssignment> openShiftAssignments;
        private List<TimeOffSchedule> timeOffSchedules;
        private List<TimeOffRequest> timeOffRequests;
        private List<Punch> punches;

        /// <summary>
        /// Not assigned in this class, so GetValidationDictionary returns whatever this field
        /// holds, possibly null.
        /// </summary>
        private Dictionary<ShiftAssignment, List<ShiftAssignmentBusinessRule.Validation>> validationDictionary;

        // Date ranges covering desired and adjusted calculation period.
        private DateRange adjustedDateRange;
        private DateRange desiredDateRange;

        // Internal control flags
        private bool includePunches;
        private bool includeOpenShifts;
        private bool includeValidations;

        //
        // Constructor
        //
        // For performance reasons, we take a peek into the database to get a date range of data to analyze.  This is the desired
        // pay period range.  We adjust the range to make sure we grab all documents (and their creep) from the database to encompass
        // a greater than the desired date range.
        //
        public PayData(Session session, DateRange dateRange)
        {
            // Read the lookup dictionaries
            employeeDictionary = session.EmployeeDataManager.ReadEmployeeDictionary();
            shiftDictionary = session.ShiftDataManager.ReadShiftDictionary();
            timeOffReasonDictionary = session.TimeOffReasonDataManager.ReadTimeOffReasonDictionary();
            taskDictionary = session.TaskDataManager.ReadTaskDictionary();

            // Read the pay policies
            businessInformation = session.BusinessInformationDataManager.ReadBusinessInformation();
            overtimePolicy = businessInformation.OvertimePayPolicy;

            // Save the desired range                        
            this.desiredDateRange = dateRange;

            // Calculate the date range of data least required to properly compute pays for the desired date range
            this.adjustedDateRange = CalculateAdjustedDateRange(dateRange, employeeDictionary);

            // Create dictionary indexed by shift id for lookup of shift premium policies

            this.ShiftPremiumPoliciesByShiftID = new Dictionary<int, List<ShiftPremiumPolicy>>();

            foreach (ShiftPremiumPolicy policy in session.ShiftPremiumPolicyDataManager.ReadShiftPremiumPolicies())
            {
                foreach (ShiftPremiumPolicyShift policyShift in policy.ShiftPremiumPolicyShifts)
                {
                    if (!ShiftPremiumPoliciesByShiftID.ContainsKey(policyShift.Shift.ID))
                    {
                        ShiftPremiumPoliciesByShiftID.Add(policyShift.Shift.ID, new List<ShiftPremiumPolicy>());
                    }

                    ShiftPremiumPoliciesByShiftID[policyShift.Shift.ID].Add(policy);
                }
            }

            // Read the primary data

            this.shiftAssignments = session.ShiftAssignmentDataManager.ReadShiftAssignments(
                    adjustedDateRange.StartDate,
                    adjustedDateRange.EndDate,
                    shiftDictionary,
                    employeeDictionary,
                    taskDictionary);

            this.openShiftAssignments = session.OpenShiftAssignmentDataManager.ReadOpenShiftAssignments(
                    adjustedDateRange.StartDate,
                    adjustedDateRange.EndDate,
                    shiftDictionary,
                    employeeDictionary);

            this.timeOffSchedules = session.TimeOffScheduleDataManager.ReadTimeOffSchedules(
                adjustedDateRange.StartDate,
                adjustedDateRange.EndDate,
                timeOffReasonDictionary,
                employeeDictionary);

            this.timeOffRequests = session.TimeOffRequestDataManager.ReadTimeOffRequests(
                adjustedDateRange.StartDate,
                adjustedDateRange.EndDate,
                timeOffReasonDictionary,
                employeeDictionary);

            this.punches = session.PunchDataManager.ReadPunches(
                  adjustedDateRange.StartDate,
                  adjustedDateRange.EndDate,
                  shiftDictionary,
                  employeeDictionary);

            // Everything is read for the adjusted range, not the desired one, so that look-back
            // and spill-over days are included in the calculation.
            Calculate();
        }

        //
        // AddShiftAssignment()
        //
        public void AddShiftAssignment(ShiftAssignment shiftAssignment)
        {
            this.shiftAssignments.Add(shiftAssignment);
            Calculate();
        }

        //
        // RemoveShiftAssignment()
        //
        public void RemoveShiftAssignment(ShiftAssignment shiftAssignment)
        {
            if (this.shiftAssignments.Contains(shiftAssignment))
            {
                this.shiftAssignments.Remove(shiftAssignment);
                Calculate();
            }
        }

        //
        // AddOpenShiftAssignment()
        //
        public void AddOpenShiftAssignment(OpenShiftAssignment openShiftAssignment)
        {
            this.openShiftAssignments.Add(openShiftAssignment);
            Calculate();
        }

        //
        // RemoveOpenShiftAssignment()
        //
        public void RemoveOpenShiftAssignment(OpenShiftAssignment openShiftAssignment)
        {
            if (this.openShiftAssignments.Contains(openShiftAssignment))
            {
                this.openShiftAssignments.Remove(openShiftAssignment);
                Calculate();
            }
        }

        //
        // AddTimeOffSchedule()
        //
        public void AddTimeOffSchedule(TimeOffSchedule timeOffSchedule)
        {
            this.timeOffSchedules.Add(timeOffSchedule);
            Calculate();
        }

        //
        // RemoveTimeOffSchedule()
        //
        public void RemoveTimeOffSchedule(TimeOffSchedule timeOffSchedule)
        {
            if (this.timeOffSchedules.Contains(timeOffSchedule))
            {
                this.timeOffSchedules.Remove(timeOffSchedule);
                Calculate();
            }
        }

        //
        // AddTimeOffRequest()
        //
        public void AddTimeOffRequest(TimeOffRequest timeOffRequest)
        {
            this.timeOffRequests.Add(timeOffRequest);
            Calculate();
        }

        //
        // RemoveTimeOffRequest()
        //
        public void RemoveTimeOffRequest(TimeOffRequest timeOffRequest)
        {
            if (this.timeOffRequests.Contains(timeOffRequest))
            {
                this.timeOffRequests.Remove(timeOffRequest);
                Calculate();
            }
        }

        //
        // AddPunch()
        //
        public void AddPunch(Punch punch)
        {
            this.punches.Add(punch);
            Calculate();
        }

        //
        // RemovePunch()
        //
        public void RemovePunch(Punch punch)
        {
            if (this.punches.Contains(punch))
            {
                this.punches.Remove(punch);
                Calculate();
            }
        }

        //
        // GetShiftAssignments()
        //
        // Return a list of shift assignment records representing the shift assignments filtered by the incoming arguments.
        //
        public List<ShiftAssignment> GetShiftAssignments(DateRange dateRange)
        {
            // A zero ID means no filter for that field in every filtered getter.
            return GetShiftAssignments(dateRange, 0, 0);
        }
        //
        public List<ShiftAssignment> GetShiftAssignments(DateRange dateRange, int shiftID)
        {
            return GetShiftAssignments(dateRange, shiftID, 0);
        }
        //
        public List<ShiftAssignment> GetShiftAssignments(DateRange dateRange, int shiftID, int employeeID)
        {
            List<ShiftAssignment> shiftAssignmentList = new List<ShiftAssignment>();

            foreach (ShiftAssignment record in this.shiftAssignments)
            {
                if (dateRange.Contains(record.Date))
                {
                    if ((shiftID == 0) || (shiftID == record.Shift.ID))
                    {
                        if ((employeeID == 0) || (employeeID == record.Employee.ID))
                        {
                            shiftAssignmentList.Add(record);
                        }
                    }
                }
            }

            return shiftAssignmentList;
        }
       
        //
        // GetShiftAssignments()
        //
        public List<ShiftAssignment> GetShiftAssignments()
        {
            // The no-argument getters return copies of the lists, so callers cannot change the
            // internal lists.
            List<ShiftAssignment> shiftAssignments = new List<ShiftAssignment>();

            shiftAssignments.AddRange(this.shiftAssignments);

            return shiftAssignments;
        }

        //
        // GetAssociatedShiftAssignments()
        //
        // Return a list of Shift Assignment records representing shifts whose association date falls within the date range.
        //
        public List<ShiftAssignment> GetAssociatedShiftAssignments(DateRange dateRange)
        {
            List<ShiftAssignment> shiftAssignments = new List<ShiftAssignment>();

            foreach (ShiftAssignment record in this.shiftAssignments)
            {
                if (dateRange.Contains(record.AssociationDate))
                {
                    shiftAssignments.Add(record);
                }
            }

            return shiftAssignments;
        }

        //
        // GetPunches()
        //
        // Return a list of Punch records representing the punches filtered by the incoming arguments.
        //
        public List<Punch> GetPunches(DateRange dateRange)
        {
            return GetPunches(dateRange, 0);
        }
        //
        public List<Punch> GetPunches(DateRange dateRange, int shiftID)
        {
            List<Punch> punchList = new List<Punch>();

            foreach (Punch punch in this.punches)
            {
                if (dateRange.Contains(punch.SnapshotAssignmentDate))
                {
                    if ((shiftID == 0) || (shiftID == punch.Shift.ID))
                    {
                        punchList.Add(punch);
                    }
                }
            }

            return punchList;
        }

        //
        // GetPunches()
        //
        public List<Punch> GetPunches()
        {
            List<Punch> punches = new List<Punch>();

            punches.AddRange(this.punches);

            return punches;
        }

        //
        // GetAssociatedPunches()
        //
        // Return a list of Punch records representing a punch whose association date falls within the date range.
        //
        public List<Punch> GetAssociatedPunches(DateRange dateRange)
        {
            List<Punch> punches = new List<Punch>();

            foreach (Punch punch in this.punches)
            {
                if (dateRange.Contains(punch.AssociationDate))
                {
                    punches.Add(punch);
                }
            }

            return punches;
        }

        //
        // GetOpenShiftAssignments()
        //
        // Return a list of OpenShiftAssignment records representing the open shift assignments filtered by the incoming arguments.
        //
        public List<OpenShiftAssignment> GetOpenShiftAssignments(DateRange dateRange)
        {
            return GetOpenShiftAssignments(dateRange, 0);
        }
        //
        public List<OpenShiftAssignment> GetOpenShiftAssignments(DateRange dateRange, int shiftID)
        {
            List<OpenShiftAssignment> openShiftList = new List<OpenShiftAssignment>();

            foreach (OpenShiftAssignment record in this.openShiftAssignments)
            {
                if (dateRange.Contains(record.Date))
                {
                    if ((shiftID == 0) || (shiftID == record.Shift.ID))
                    {
                        openShiftList.Add(record);
                    }
                }
            }

            return openShiftList;
        }
        //
        // GetOpenShiftAssignments()
        //
        public List<OpenShiftAssignment> GetOpenShiftAssignments()
        {
            List<OpenShiftAssignment> openShiftAssignments = new List<OpenShiftAssignment>();

            openShiftAssignments.AddRange(this.openShiftAssignments);

            return openShiftAssignments;
        }

        //
        // GetTimeOffSchedules()
        //
        // Return a list of TimeOffSchedule records representing the time off schedules filtered by the incoming arguments.
        //
        public List<TimeOffSchedule> GetTimeOffSchedules(DateRange dateRange)
        {
            return GetTimeOffSchedules(dateRange, 0);
        }
        //
        public List<TimeOffSchedule> GetTimeOffSchedules(DateRange dateRange, int timeOffReasonID)
        {
            List<TimeOffSchedule> timeOffPlansList = new List<TimeOffSchedule>();

            foreach (TimeOffSchedule record in this.timeOffSchedules)
            {
                if (dateRange.Contains(record.Date))
                {
                    if ((timeOffReasonID == 0) || (timeOffReasonID == record.TimeOffReason.ID))
                    {
                        timeOffPlansList.Add(record);
                    }
                }
            }

            return timeOffPlansList;
        }

        //
        // GetTimeOffSchedules()
        //
        public List<TimeOffSchedule> GetTimeOffSchedules()
        {
            List<TimeOffSchedule> timeOffSchedules = new List<TimeOffSchedule>();

            timeOffSchedules.AddRange(this.timeOffSchedules);

            return timeOffSchedules;
        }


        //
        // GetTimeOffRequests()
        //
        // Return a list of TimeOffRequest records representing the time off requests filtered by the incoming arguments.
        //
        public List<TimeOffRequest> GetTimeOffRequests(DateRange dateRange)
        {
            return GetTimeOffRequests(dateRange, 0);
        }
        //
        public List<TimeOffRequest> GetTimeOffRequests(DateRange dateRange, int timeOffReasonID)
        {
            List<TimeOffRequest> timeOffActualsList = new List<TimeOffRequest>();

            foreach (TimeOffRequest record in this.timeOffRequests)
            {
                if (dateRange.Contains(record.Date))
                {
                    if ((timeOffReasonID == 0) || (timeOffReasonID == record.TimeOffReason.ID))
                    {
                        timeOffActualsList.Add(record);
                    }
                }
            }

            return timeOffActualsList;
        }

        //
        // GetTimeOffRequests()
        //
        public List<TimeOffRequest> GetTimeOffRequests()
        {
            List<TimeOffRequest> timeOffRequests = new List<TimeOffRequest>();

            timeOffRequests.AddRange(this.timeOffRequests);

            return timeOffRequests;
        }

        //
        // GetEmployees()
        //
        // Return the appropriate employee records.
        //
        public List<Employee> GetEmployees()
        {
            List<Employee> employees = new List<Employee>();

            foreach (Employee record in this.employeeDictionary.Values)
            {
                employees.Add(record);
            }

            return employees;
        }

        //
        // GetShifts()
        //
        // Return the appropriate shift records.  You may want to call this method if you are trying to figure out pay amounts for punches
        // that may not have been involved in the original datarange query (thus the bulk of the shift data returned above may not
        // be there.)
        //
        public List<Shift> GetShifts()
        {
            List<Shift> shifts = new List<Shift>();

            shifts.AddRange(this.shiftDictionary.Values);

            return shifts;
        }

        //
        // GetShiftDictionary()
        //
        // Return the internal shift dictionary.
        //
        public Dictionary<int, Shift> GetShiftDictionary()
        {
            // Returns the internal dictionary itself, so changes made through it affect later
            // calculations.
            return shiftDictionary;
        }

        //
        // GetBusinessInformation()
        //
        public BusinessInformation GetBusinessInformation()
        {
            return businessInformation;
        }

        //
        // GetValidationDictionary()
        //
        // Return the validation dictionary, indexed by shift assignment.
        //
        public Dictionary<ShiftAssignment, List<ShiftAssignmentBusinessRule.Validation>> GetValidationDictionary()
        {
            return validationDictionary;
        }

        //
        // GetPayDataDaily()
        //
        // Return the daily pay data for the employee and date, or a blank structure if there is none.
        //
        public PayDataDaily GetPayDataDaily(int employeeID, DateTime date)
        {
            // Do the annoying checks, some data structures may be empty
            if ((this.dailyPayData != null) &&
                (this.dailyPayData.ContainsKey(employeeID)) &&
                (this.dailyPayData[employeeID].ContainsKey(date)))
            {
                return this.dailyPayData[employeeID][date];
            }

            // Other wise return a blank data structure
            return new PayDataDaily();
        }

        //
        // GetPeriodTotalWorkDurationToDate()
        //
        // Sums the total work duration from the start of the work period up to and including the date.
        //
        public int GetPeriodTotalWorkDurationToDate(PayDataType payDataType, int employeeID, DateTime toDate)
        {
            DateTime workPeriodStartDate = this.businessInformation.GetWorkPeriodStartDate(toDate);
            int totalWorkDurationToDate = 0;

            // Days are added up from the work period start up to and including toDate. Missing
            // days add nothing.
            for (DateTime date = workPeriodStartDate; date <= toDate; date = date.AddDays(1))
            {
                if ((this.dailyPayData.ContainsKey(employeeID)) && (this.dailyPayData[employeeID].ContainsKey(date)))
                {
                    totalWorkDurationToDate += GetTotalWorkDuration(payDataType, employeeID, date);
                }
            }

            return totalWorkDurationToDate;
        }

        //
        // GetPeriodOvertimeWorkDurationToDate()
        //
        public int GetPeriodOvertimeWorkDurationToDate(PayDataType payDataType, int employeeID, DateTime toDate)
        {
            DateTime workPeriodStartDate = this.businessInformation.GetWorkPeriodStartDate(toDate);
            int overtimeWorkDurationToDate = 0;

            for (DateTime date = workPeriodStartDate; date <= toDate; date = date.AddDays(1))
            {
                if ((this.dailyPayData.ContainsKey(employeeID)) && (this.dailyPayData[employeeID].ContainsKey(date)))
                {
                    overtimeWorkDurationToDate += GetOvertimeWorkDuration(payDataType, employeeID, date);
                }
            }

            return overtimeWorkDurationToDate;
        }

        //
        // Calculate()
        //
        // This method does the real work of calculation related to daily aggregation of punches, limit ot compuations, and scheduled pays.
        //
        public void Calculate()
        {
            DateTime date;

            // Create defaults - one daily utilization structure for each employee and for each day in the adjusted date range.

            this.dailyPayData = new Dictionary<int, Dictionary<DateTime, PayDataDaily>>();

            foreach (Employee employee in this.employeeDictionary.Values)
            {
                this.dailyPayData.Add(employee.ID, new Dictionary<DateTime, PayDataDaily>());

                // Each employee gets a structure for every day of the adjusted range. Records that
                // fall outside this range are skipped later, because their date keys are missing.
                for (date = this.adjustedDateRange.StartDate; date <= this.adjustedDateRange.EndDate; date = date.AddDays(1))
                {
                    this.dailyPayData[employee.ID].Add(date, new PayDataDaily());
                }
            }

            // Populate data
            PopulateRawData();

            // Yeesh that was a lot - calculate pays
            UpdateTimeOffPays();
            UpdateOnCallAndWorkDurations();
            UpdateOnCallPays();
            UpdateShiftPremiumPays();

            // Loop thru the limit overtime calculation periods to generated limit overtime data

            DateTime payPeriodStartDate = this.businessInformation.GetWorkPeriodStartDate(this.desiredDateRange.StartDate);

            // Pay periods are walked from the work period that contains the desired start up to
            // the end of the adjusted range. The last period is cut short at the adjusted end.
            // Days before the first period start are filled in but get no period pays.
            while (payPeriodStartDate <= this.adjustedDateRange.EndDate)
            {
                int daysInPayPeriod = this.overtimePolicy.GetDaysInWorkPeriod(payPeriodStartDate);
                DateTime payPeriodEnd = payPeriodStartDate.AddDays(daysInPayPeriod - 1);

                if (payPeriodEnd > this.adjustedDateRange.EndDate)
                {
                    payPeriodEnd = this.adjustedDateRange.EndDate;
                }

                // Planned and recorded figures are computed independently over the same period.
                // Each one keeps its own running totals.
                ComputePeriodPays(PayDataType.Planned, new DateRange(payPeriodStartDate, payPeriodEnd));

                ComputePeriodPays(PayDataType.Recorded, new DateRange(payPeriodStartDate, payPeriodEnd));
            
                payPeriodStartDate = payPeriodStartDate.AddDays(daysInPayPeriod);
            }
        }

        //
        // GetRegularWorkDuration()
        //
        private int GetRegularWorkDuration(PayDataType payDataType, int employeeID, DateTime date)
        {
            switch (payDataType)
            {
                case PayDataType.Planned: return GetPayDataDaily(employeeID, date).Planned.RegularWorkDuration;
                case PayDataType.Recorded: return GetPayDataDaily(employeeID, date).Recorded.RegularWorkDuration;
            }

            return 0;
        }

        //
        // GetTotalWorkDuration()
        //
        private int GetTotalWorkDuration(PayDataType payDataType, int employeeID, DateTime date)
        {
            switch (payDataType)
            {
                case PayDataType.Planned: return GetPayDataDaily(employeeID, date).Planned.TotalWorkDuration;
                case PayDataType.Recorded: return GetPayDataDaily(employeeID, date).Recorded.TotalWorkDuration;
            }

            return 0;
        }

        //
        // GetOvertimeWorkDuration()
        //
        private int GetOvertimeWorkDuration(PayDataType payDataType, int employeeID, DateTime date)
        {
            switch (payDataType)
            {
                case PayDataType.Planned: return GetPayDataDaily(employeeID, date).Planned.OvertimeWorkDuration;
                case PayDataType.Recorded: return GetPayDataDaily(employeeID, date).Recorded.OvertimeWorkDuration;
            }

            return 0;       
        }

        //
        // GetRegularPayData()
        //
        private PayDataDetailRegular GetRegularPayData(PayDataType payDataType, int employeeID, DateTime date)
        {
            switch (payDataType)
            {
                case PayDataType.Planned: return GetPayDataDaily(employeeID, date).Planned.RegularPayData;
                case PayDataType.Recorded: return GetPayDataDaily(employeeID, date).Recorded.RegularPayData;
            }

            return new PayDataDetailRegular();
        }

        //
        // GetOvertimePayData()
        //
        private PayDataDetailOvertime GetOvertimePayData(PayDataType payDataType, int employeeID, DateTime date)
        {
            switch (payDataType)
            {
                case PayDataType.Planned: return GetPayDataDaily(employeeID, date).Planned.OvertimePayData;
                case PayDataType.Recorded: return GetPayDataDaily(employeeID, date).Recorded.OvertimePayData;
            }

            return new PayDataDetailOvertime();
        }

        //
        // GetOnCallPaySubjectToOvertimeRule()
        //
        private decimal GetOnCallPaySubjectToOvertimeRule(PayDataType payDataType, int employeeID, DateTime date)
        {
            switch (payDataType)
            {
                case PayDataType.Planned: return GetPayDataDaily(employeeID, date).Planned.OnCallPaySubjectToOvertimeRule;
                case PayDataType.Recorded: return GetPayDataDaily(employeeID, date).Recorded.OnCallPaySubjectToOvertimeRule;
            }

            return 0; 
        }

        //
        // GetShiftPremiumPaySubjectToOvertimeRule()
        //
        private decimal GetShiftPremiumPaySubjectToOvertimeRule(PayDataType payDataType, int employeeID, DateTime date)
        {
            switch (payDataType)
            {
                case PayDataType.Planned: return GetPayDataDaily(employeeID, date).Planned.RegularPayData.ShiftPremiumPaySubjectToOvertimeRule;
                case PayDataType.Recorded: return GetPayDataDaily(employeeID, date).Recorded.RegularPayData.ShiftPremiumPaySubjectToOvertimeRule;
            }

            return 0;            
        }

        //
        // CalculateAdjustedDateRange()
        //
        // The calculation engine currently analyizes all punch data (not limited to a punch completely contained within the desired date range) in order to get "special case"
        // punches that are out of the normal range.  Since we must use our knowledge of the database in any case, we may as well expedite the effort by
        // looking at the date range (with adjustments) to properly analyze data and display results.
        //
        private DateRange CalculateAdjustedDateRange(DateRange dateRange, Dictionary<int, Employee> employees)
        {
            int maxConsecutiveWorkDays = 0;

            // Look at the most number of consective workdays that we might look back
            foreach (Employee employee in employees.Values)
            {
                maxConsecutiveWorkDays = Math.Max(maxConsecutiveWorkDays, employee.MaxConsecutiveWorkDays);
            }

            // Start with the desired start date of the date range
            DateTime rangeStart = dateRange.StartDate;

            // Subtract off the maximum consecutive work days to the date range
            rangeStart = rangeStart.AddDays(-maxConsecutiveWorkDays);

            // Make sure that we stop at the start of workperiod day (thus we don't miss any midnight-crossing punches that may have been punched in on the first day of the workperiod.
            DateTime workPeriodStart = this.businessInformation.GetWorkPeriodStartDate(dateRange.StartDate);

            // If the look-back would stay after the work period start, it is moved back to the
            // work period start. This keeps the earliest of the two dates.
            if (rangeStart > workPeriodStart)
            {
                rangeStart = workPeriodStart;
            }

            // Next check all the shift policies to determine their associatio offset (i.e. how far behind on the actual date should we associate the shift)
            int shiftAssociationOffset = 0;

            foreach (Shift shift in this.shiftDictionary.Values)
            {
                // The offset is rounded up to whole days. A shift that associates 0.25 days
                // earlier still pushes the range back by one full day.
                shiftAssociationOffset = Math.Max(shiftAssociationOffset, (int)Math.Ceiling(Formatter.DurationToDays(shift.AssociationDateOffset)));
            }

            // If the range start sits on the work period start or the desired start, look back further by the shift association offset to
            // catch overnight shift creep.

            if ((rangeStart == workPeriodStart) || (rangeStart == dateRange.StartDate))
            {
                rangeStart = rangeStart.AddDays(-shiftAssociationOffset);
            }

            // The range end has a similar constraint to make sure we don't miss anything post-midnight by not advancing to the end of the next work period.

            DateTime rangeEnd = this.businessInformation.GetWorkPeriodEndDate(dateRange.EndDate.Date);

            if (rangeEnd == dateRange.EndDate.Date)
            {
                rangeEnd = rangeEnd.AddDays(1);     // The rangeEnd is treated as dateTime.Date, is always time of 12:00 midnight.  Thus we always add.
            }

            // Finally adjust the time so that we grab all the data

            return new DateRange(rangeStart, rangeEnd);
        }

        //
        // PopulateRawData()
        //
        // This utility method populates the daily pay data structure (dailyPayData) with the provided raw data (shift, timeoff,punches, etc.)
        //
        private void PopulateRawData()
        {
            // Shift assignments
            foreach (ShiftAssignment shiftAssignment in this.shiftAssignments)
            {
                // Records are placed by their own Date (for punches, SnapshotAssignmentDate).
                // Placement uses the date portion only for shifts, and exact keys for time off and
                // punches. Records whose employee or date has no entry are dropped.
                if ((this.dailyPayData.ContainsKey(shiftAssignment.Employee.ID)) &&
                    (this.dailyPayData[shiftAssignment.Employee.ID].ContainsKey(shiftAssignment.Date.Date)))
                {
                    PayDataDailyPlanned PayDataDaily = GetPayDataDaily(shiftAssignment.Employee.ID, shiftAssignment.Date.Date).Planned;

                    // Records marked for deletion stay in the lists, which keeps Contains and
                    // Remove working, but they are left out of the calculation.
                    if (!shiftAssignment.MarkedForDeletion)
                    {
                        if (shiftAssignment.IsOnCall)
                        {
                            PayDataDaily.OnCallShiftAssignments.Add(shiftAssignment);
                        }
                        else
                        {
                            PayDataDaily.WorkShiftAssignments.Add(shiftAssignment);
                        }
                    }
                }
            }

            // Time Off Schedules
            foreach (TimeOffSchedule timeOffSchedule in this.timeOffSchedules)
            {
                if ((this.dailyPayData.ContainsKey(timeOffSchedule.Employee.ID)) &&
                    (this.dailyPayData[timeOffSchedule.Employee.ID].ContainsKey(timeOffSchedule.Date)))
                {
                    PayDataDailyPlanned PayDataDaily = GetPayDataDaily(timeOffSchedule.Employee.ID, timeOffSchedule.Date.Date).Planned;

                    if (!timeOffSchedule.MarkedForDeletion)
                    {
                        if (timeOffSchedule.TimeOffReason.IsPaid)
                        {
                            PayDataDaily.PaidTimeOffSchedules.Add(timeOffSchedule);
                        }
                        else
                        {
                            PayDataDaily.UnpaidTimeOffSchedules.Add(timeOffSchedule);
                        }
                    }
                }
            }

            // Time Off Requests
            foreach (TimeOffRequest timeOffRequest in this.timeOffRequests)
            {
                if ((this.dailyPayData.ContainsKey(timeOffRequest.Employee.ID)) &&
                    (this.dailyPayData[timeOffRequest.Employee.ID].ContainsKey(timeOffRequest.Date)))
                {
                    PayDataDailyPlanned PayDataDaily = GetPayDataDaily(timeOffRequest.Employee.ID, timeOffRequest.Date.Date).Planned;

                    if (!timeOffRequest.MarkedForDeletion)
                    {
                        if (timeOffRequest.TimeOffReason.IsPaid)
                        {
                            PayDataDaily.PaidTimeOffRequests.Add(timeOffRequest);
                        }
                        else
                        {
                            PayDataDaily.UnpaidTimeOffRequests.Add(timeOffRequest);
                        }
                    }
                }
            }

            // Checked for the correspondence between the punch creep assignment and the punch data.
            foreach (Punch punch in this.punches)
            {
                // Punches are placed by snapshot date, not by association date. Moving a punch to
                // its association date happens in a later step.
                if ((this.dailyPayData.ContainsKey(punch.Employee.ID)) &&
                    (this.dailyPayData[punch.Employee.ID].ContainsKey(punch.SnapshotAssignmentDate)) &&
                    (!punch.MarkedForDeletion))
                {
                    GetPayDataDaily(punch.Employee.ID, punch.SnapshotAssignmentDate).Recorded.Punches.Add(punch);
                }
            }
        }

        //
        // UpdateOnCallAndWorkDurations()
        //
        // Now loop through and add the assigned on call shifts to their associated work shift holders
        //
        private void UpdateOnCallAndWorkDurations()
        {
            foreach (int employeeID in this.dailyPayData.Keys)
            {
                foreach (DateTime shiftDate in this.dailyPayData[employeeID].Keys)
                {
                    // The second pass moves each record from the date it was placed on to its
                    // association date. Durations are then added on that target day. Records whose
                    // association date falls outside the range are not counted.
                    foreach (ShiftAssignment shiftAssignment in GetPayDataDaily(employeeID, shiftDate).Planned.ShiftAssignments)
                    {
                        DateTime date = shiftAssignment.AssociationDate;
                        int shiftID = shiftAssignment.Shift.ID;

                        if (this.dailyPayData[employeeID].ContainsKey(date))
                        {
                            PayDataDailyPlanned PayDataDaily = GetPayDataDaily(employeeID, date).Planned;

                            if (!shiftAssignment.IsOnCall)
                            {
                                PayDataDaily.AssociatedWorkShiftAssignments.Add(shiftAssignment);
                                PayDataDaily.TotalWorkDuration += shiftAssignment.PaidDuration;             // Work duration is just scheduled time
                            }
                            else
                            {
                                PayDataDaily.AssociatedOnCallShiftAssignments.Add(shiftAssignment);
                                PayDataDaily.TotalOnCallDuration += shiftAssignment.PaidOnCallDuration;    // On call duration is scheduled only
                            }
                        }
                    }

                    foreach (Punch punch in GetPayDataDaily(employeeID, shiftDate).Recorded.Punches)
                    {
                        DateTime date = punch.AssociationDate;
                        int shiftID = punch.Shift.ID;

                        if (this.dailyPayData[employeeID].ContainsKey(date))
                        {
                            PayDataDailyRecorded PayDataDaily = GetPayDataDaily(employeeID, date).Recorded;

                            PayDataDaily.AssociatedPunches.Add(punch);
                            PayDataDaily.TotalWorkDuration += punch.CalculateWorkDuration();

                            // One open punch on a day is enough to mark the whole associated day
                            // as pending punch-out.
                            if (!punch.IsPunchedOut)
                            {
                                GetPayDataDaily(employeeID, date).Recorded.PunchOutPending = true;
                            }
                        }
                    }
                }
            }
        }

        //
        // UpdateOnCallPays()
        //
        private void UpdateOnCallPays()
        {
            foreach (int employeeID in this.dailyPayData.Keys)
            {
                Employee employee = this.employeeDictionary[employeeID];

                foreach (DateTime date in this.dailyPayData[employeeID].Keys)
                {
                    foreach (ShiftAssignment shiftAssignment in GetPayDataDaily(employeeID, date).Planned.OnCallShiftAssignments)
                    {
                        // Policies are chosen by shift ID and by the weekday or listed date of the
                        // association date, not by the shift's own date.
                        foreach (ShiftPremiumPolicy policy in this.GetShiftPremiumPolicies(shiftAssignment.Shift.ID, shiftAssignment.AssociationDate))
                        {
                            decimal onCallPay = 0;

                            if (policy.IsOnCallShiftRate)
                            {
                                onCallPay += policy.OnCallShiftRate;
                            }
                            if (policy.IsOnCallHourlyRate)
                            {
                                onCallPay += MathUtility.GetPayAmount(policy.OnCallHourlyRate, shiftAssignment.PaidOnCallDuration);
                            }
                            if (policy.IsOnCallRateMulitiplier)
                            {
                                onCallPay += MathUtility.GetPayAmount(employee.HourlyCost, policy.OnCallRateMultiplier, shiftAssignment.PaidOnCallDuration);
                            }

                            DateTime onCallDate = shiftAssignment.AssociationDate;

                            if (this.dailyPayData[employeeID].ContainsKey(onCallDate))
                            {
                                // On-call pay is scheduled only, so the same amount goes into both
                                // the planned and the recorded figures.
                                GetPayDataDaily(employeeID, onCallDate).Planned.OnCallPay += onCallPay;
                                GetPayDataDaily(employeeID, onCallDate).Recorded.OnCallPay += onCallPay;
                                
                                // Only policies that opt in send on-call pay into the effective
                                // overtime rate.
                                if (policy.IncludeOnCallInOvertimeCalculation)
                                {
                                    GetPayDataDaily(employeeID, onCallDate).Planned.OnCallPaySubjectToOvertimeRule += onCallPay;
                                    GetPayDataDaily(employeeID, onCallDate).Recorded.OnCallPaySubjectToOvertimeRule += onCallPay;
                                }
                            }
                        }
                    }
                }
            }
        }

        //
        // CalculatePremiumDuration()
        //
        private int CalculatePremiumDuration(ShiftPremiumPolicy policy, ShiftAssignment shiftAssignment)
        {
            int premiumDuration = shiftAssignment.PaidDuration;    // Default to the paid duration of the shift

            if (!policy.IsApplicableAllDay)
            {
                // The shift and premium windows are both placed on the shift's Date. A premium
                // window that ends before it starts, such as an overnight one, depends on how
                // DateRange handles that case.
                DateRange shiftDateRange = new DateRange(shiftAssignment.Date.Add(shiftAssignment.StartTime), shiftAssignment.Date.Add(shiftAssignment.EndTime));
                DateRange premiumDateRange = new DateRange(shiftAssignment.Date.Add(policy.ApplicableStartTime), shiftAssignment.Date.Add(policy.ApplicableEndTime));

                if (shiftDateRange.Intersects(premiumDateRange))
                {
                    premiumDuration = DateRange.Intersection(shiftDateRange, premiumDateRange).DurationMinutes();
                }
                else
                {
                    premiumDuration = 0;        // No intersection
                }

                // Paranoid check to make sure we don't premiumduration something out of hand!
                premiumDuration = Math.Min(shiftAssignment.PaidDuration, premiumDuration);
            }

            return premiumDuration;
        }

        //
        // CalculatePremiumDuration()
        //
        private int CalculatePremiumDuration(ShiftPremiumPolicy policy, Punch punch)
        {
            int premiumDuration = 0;

            if (!policy.IsApplicableAllDay)
            {
                // For punches, the premium window is built from the snapshot date and measured
                // using the punch's own work-duration calculation.
                premiumDuration = punch.CalculateWorkDuration(punch.SnapshotAssignmentDate.Add(policy.ApplicableStartTime),
                                                              punch.SnapshotAssignmentDate.Add(policy.ApplicableEndTime));
            }
            else
            {
                premiumDuration = punch.CalculateWorkDuration();    // Compute the entire duration
            }

            return premiumDuration;
        }

        //
        // CalculateShiftPremiumPay()
        //
        private decimal CalculateShiftPremiumPay(ShiftPremiumPolicy policy, Employee employee, int premiumDuration)
        {
            decimal shiftPremiumPay = 0;

            // Overtime-exempt employees get a premium only when the policy includes them. Policies
            // with several pay modes add the modes together.
            if ((policy.IncludeOvertimeExempt) || ((!policy.IncludeOvertimeExempt) && (!employee.IsOvertimeExempt)))
            {
                if (policy.IsShiftRate)
                {
                    shiftPremiumPay += policy.ShiftRate;
                }
                if (policy.IsHourlyRate)
                {
                    shiftPremiumPay += MathUtility.GetPayAmount(policy.HourlyRate, premiumDuration);
                }
                if (policy.IsRateMulitiplier)
                {
                    shiftPremiumPay += MathUtility.GetPayAmount(employee.HourlyCost, policy.RateMultiplier, premiumDuration);
                }
            }

            return shiftPremiumPay;
        }

        //
        // GetShiftPremiumPolicies()
        //
        // Returns the shift premium policies that apply to a shift on the given association date
        //
        private List<ShiftPremiumPolicy> GetShiftPremiumPolicies(int shiftID, DateTime associationDate)
        {
            List<ShiftPremiumPolicy> policies = new List<ShiftPremiumPolicy>();

            if (this.ShiftPremiumPoliciesByShiftID.ContainsKey(shiftID))                // Check to see if any policies match
            {
                foreach (ShiftPremiumPolicy policy in this.ShiftPremiumPoliciesByShiftID[shiftID])   // If we have policies check each one
                {
                    // A policy applies on a matching weekday, or otherwise on an explicitly listed
                    // date. It is added at most once.
                    if (policy.IsApplicableDay(associationDate.DayOfWeek))              // Check for a day of week match
                    {
                        policies.Add(policy);
                    }
                    else
                    {
                        foreach (ShiftPremiumPolicyDate policyDate in policy.ShiftPremiumPolicyDates)  // Else check for a listed date match
                        {
                            if (policyDate.Date == associationDate.Date)
                            {
                                policies.Add(policy);
                                break;
                            }
                        }
                    }
                }
            }

            return policies;
        }
       
        //
        // UpdateShiftPremiumPays()
        //
        private void UpdateShiftPremiumPays()
        {
            foreach (int employeeID in this.dailyPayData.Keys)
            {
                Employee employee = this.employeeDictionary[employeeID];

                foreach (DateTime date in this.dailyPayData[employeeID].Keys)
                {
                    foreach (ShiftAssignment shiftAssignment in GetPayDataDaily(employeeID, date).Planned.WorkShiftAssignments)
                    {
                        foreach (ShiftPremiumPolicy policy in this.GetShiftPremiumPolicies(shiftAssignment.Shift.ID, shiftAssignment.AssociationDate))
                        {
                            int premiumDuration = CalculatePremiumDuration(policy, shiftAssignment);

                            decimal shiftPremiumPay = CalculateShiftPremiumPay(policy, employee, premiumDuration);

                            // The premium is booked on the association date. If that date falls
                            // outside the range, a blank structure is returned and the amount is
                            // dropped.
                            this.GetPayDataDaily(employeeID, shiftAssignment.AssociationDate).Planned.RegularPayData.ShiftPremiumPay += shiftPremiumPay;

                            if (policy.IncludeInOvertimeCalculation)
                            {
                                this.GetPayDataDaily(employeeID, shiftAssignment.AssociationDate).Planned.RegularPayData.ShiftPremiumPaySubjectToOvertimeRule += shiftPremiumPay;    
                            }
                        }
                    }

                    foreach (Punch punch in GetPayDataDaily(employeeID, date).Recorded.Punches)
                    {
                        foreach (ShiftPremiumPolicy policy in this.GetShiftPremiumPolicies(punch.Shift.ID, punch.AssociationDate))
                        {
                            int premiumDuration = CalculatePremiumDuration(policy, punch);

                            decimal shiftPremiumPay = CalculateShiftPremiumPay(policy, employee, premiumDuration);

                            this.GetPayDataDaily(employeeID, punch.AssociationDate).Recorded.RegularPayData.ShiftPremiumPay += shiftPremiumPay;

                            if (policy.IncludeInOvertimeCalculation)
                            {
                                this.GetPayDataDaily(employeeID, punch.AssociationDate).Recorded.RegularPayData.ShiftPremiumPaySubjectToOvertimeRule += shiftPremiumPay;
                            }
                        }
                    }
                }
            }
        }

        //
        // UpdateTimeOffPays()
        //
        private void UpdateTimeOffPays()
        {
            foreach (int employeeID in this.dailyPayData.Keys)
            {
                Employee employee = this.employeeDictionary[employeeID];

                foreach (DateTime date in this.dailyPayData[employeeID].Keys)
                {
                    PayDataDaily dailyPayData = GetPayDataDaily(employeeID, date);

                    // Paid time off is valued at the plain hourly cost and copied to the recorded
                    // figures. No punch data affects it.
                    decimal timeOffPay = MathUtility.GetPayAmount(employee.HourlyCost, dailyPayData.Planned.TotalPaidTimeOffDuration);

                    dailyPayData.Planned.TimeOffPay = timeOffPay;
                    dailyPayData.Recorded.TimeOffPay = timeOffPay;
                }
            }
        }

        //
        // ComputeOvertimePayAmount()
        //
        // Returns the overtime pay amount based on the incoming data, taking into account the complex logic of computing the pay amount from the overtime premium.
        //
        private decimal ComputeOvertimePayAmount(Employee employee, decimal effectiveRegularHourlyCost, double overtimeRateMultiplier, int overtimeDuration)
        {
            // Compute the premium
            Decimal overtimeHourlyPremium = (Decimal)((overtimeRateMultiplier - 1 /* 1 is subtracted because regular pay is included in the multiplier*/) * (double)effectiveRegularHourlyCost);

            // Compute the overtime pay amount; add in base rate (gross up)
            return MathUtility.GetPayAmount(employee.HourlyCost + overtimeHourlyPremium, overtimeDuration);
        }

        //
        // UpdateDailyLimitOvertimeData()
        //
        // Establish the daily limit overtime data for three-tier overtime pay
        //
        private void UpdateDailyLimitOvertimeData(
            PayDataType payDataType,
            Employee employee,
            DateTime date,
            decimal effectiveRegularHourlyCost)
        {
            if (!employee.IsOvertimeExempt)
            {
                PayDataDetailOvertime PayDataDetailOvertime = GetOvertimePayData(payDataType, employee.ID, date);

                // Each tier's threshold is measured against whatever work was not already claimed
                // by a higher tier. Suppose the thresholds are 480/600/720 minutes and 800 minutes
                // are worked. Tier 3 takes 80, leaving 720. Tier 2 then takes 120, leaving 600.
                // Tier 1 takes 120. A threshold of zero or less switches that tier off, and its
                // slot keeps its current value.
                int[] dailyDurationBeforeOvertime = { overtimePolicy.DailyDurationBeforeOvertime1, overtimePolicy.DailyDurationBeforeOvertime2, overtimePolicy.DailyDurationBeforeOvertime3 };
                double[] dailyOvertimePayMultiplier = { overtimePolicy.DailyOvertimePayMultiplier1, overtimePolicy.DailyOvertimePayMultiplier2, overtimePolicy.DailyOvertimePayMultiplier3 };

                // The whole day's work duration is used, and that includes work from punches or
                // shifts whose association date has moved them onto this day.
                int unaccountedWorkDuration = GetTotalWorkDuration(payDataType, employee.ID, date);

                // Go in reverse order for simpler handling of double/triple-time overtime pools
                for (int overtimeTier = 2; overtimeTier >= 0; overtimeTier--)
                {
                    // Determine if there is any threshold for the tier 
                    if (dailyDurationBeforeOvertime[overtimeTier] > 0)
                    {
                        // Pool the actual worked durations by subtracting out the preceding tier durations

                        PayDataDetailOvertime.DailyLimitOvertimeDuration[overtimeTier] = Math.Max(0, unaccountedWorkDuration - dailyDurationBeforeOvertime[overtimeTier]);

                        // Compute the pay amounts
                        if (PayDataDetailOvertime.DailyLimitOvertimeDuration[overtimeTier] > 0)
                        {
                            // The pay is written only when the tier duration is positive. A tier
                            // that comes out at zero keeps whatever pay value it already held.
                            PayDataDetailOvertime.DailyLimitOvertimePays[overtimeTier] = 
                                ComputeOvertimePayAmount(employee, effectiveRegularHourlyCost, dailyOvertimePayMultiplier[overtimeTier], PayDataDetailOvertime.DailyLimitOvertimeDuration[overtimeTier]);

                            // Update the unaccounted duration
                            unaccountedWorkDuration -= PayDataDetailOvertime.DailyLimitOvertimeDuration[overtimeTier];           
                        }
                    }
                }        
            }
        }

        //
        // UpdatePeriodLimitOvertimeData()
        //
        // Establish the cumulative limit overtime data for three-tier overtime pay
        //
        private void UpdatePeriodLimitOvertimeData(
            PayDataType payDataType,
            Employee employee,
            DateTime date,
            decimal effectiveRegularHourlyCost,
            int cumulativeDailyLimitOvertimeDuration,
            ref int cumulativePeriodLimitOvertimeDuration,
            ref int cumulativePeriodTotalWorkDuration)
        {
            if (!employee.IsOvertimeExempt)
            {
                PayDataDetailOvertime PayDataDetailOvertime = GetOvertimePayData(payDataType, employee.ID, date);

                int[] periodDurationBeforeOvertime = { overtimePolicy.PeriodDurationBeforeOvertime1, overtimePolicy.PeriodDurationBeforeOvertime2, overtimePolicy.PeriodDurationBeforeOvertime3 };
                double[] periodOvertimePayMultiplier = { overtimePolicy.PeriodOvertimePayMultiplier1, overtimePolicy.PeriodOvertimePayMultiplier2, overtimePolicy.PeriodOvertimePayMultiplier3 };

                // Change in approach - there is reason to believe that both daily and period overtime thresholds
                // are "true" thresholds and all work after the thresholds (whether it be after the last daily 
                // threshold or after the last period threshold) is to be treated as overtime.  Thus we need to
                // accommodate priority data -- that of daily overtime matters over that of weekly overtime.

                // First, "tentatively" calculate the overtime
                cumulativePeriodTotalWorkDuration = cumulativePeriodTotalWorkDuration + GetTotalWorkDuration(payDataType, employee.ID, date);
                // This tier pass works on the running period total up to and including this day,
                // not on this day alone. That is why its output is cumulative and has to be turned
                // into a per-day increment further down.
                int unaccountedWorkDuration = cumulativePeriodTotalWorkDuration;

                int[] tentativePeriodOvertimeDuration = new int[] { 0, 0, 0 };

                for (int overtimeTier = 2; overtimeTier >= 0; overtimeTier--)
                {
                    // Determine if there is any threshold for the tier 
                    if (periodDurationBeforeOvertime[overtimeTier] > 0)
                    {
                        // Pool the actual worked durations by subtracting out the preceding tier durations

                        tentativePeriodOvertimeDuration[overtimeTier] = Math.Max(0, unaccountedWorkDuration - periodDurationBeforeOvertime[overtimeTier]);

                        // Update the unaccounted duration
                        unaccountedWorkDuration -= tentativePeriodOvertimeDuration[overtimeTier];           
                    }
                }        

                // Second, re-calculate the tentative period overtime based on daily overtime priority

                unaccountedWorkDuration = cumulativeDailyLimitOvertimeDuration;

                // Cumulative daily overtime is deducted from the tentative period tiers, starting
                // with tier 1. This keeps the same minutes from being paid as both daily and
                // period overtime. Suppose daily overtime so far is 60 and the tentative tiers are
                // {100, 0, 0}. Tier 1 is then reduced to 40.
                for (int overtimeTier = 0; overtimeTier <= 2; overtimeTier++)
                {
                    unaccountedWorkDuration -= tentativePeriodOvertimeDuration[overtimeTier];

                    tentativePeriodOvertimeDuration[overtimeTier] = Math.Max(0, -unaccountedWorkDuration);

                    unaccountedWorkDuration = Math.Max(unaccountedWorkDuration, 0);
                }


                // Finally: calculate the "incremental" period overtime duration and overtime pay, given result of the daily pay calculation and passed in state from prior days computation.

                unaccountedWorkDuration = cumulativePeriodLimitOvertimeDuration;

                // Period overtime already paid on earlier days is deducted in the same tier order,
                // so this day records only the new minutes. Suppose 30 were paid before and the
                // adjusted tier 1 is 40. Today gets 10, and the running total rises to 40.
                for (int overtimeTier = 0; overtimeTier <= 2; overtimeTier++)
                {
                    unaccountedWorkDuration -= tentativePeriodOvertimeDuration[overtimeTier];

                    PayDataDetailOvertime.PeriodLimitOvertimeDuration[overtimeTier] = Math.Max(0, -unaccountedWorkDuration);

                    cumulativePeriodLimitOvertimeDuration += PayDataDetailOvertime.PeriodLimitOvertimeDuration[overtimeTier];

                    // Update the unaccounted duration
                    unaccountedWorkDuration = Math.Max(unaccountedWorkDuration, 0);

                    // Compute the pay amounts
                    PayDataDetailOvertime.PeriodLimitOvertimePays[overtimeTier] = 
                        ComputeOvertimePayAmount(employee, effectiveRegularHourlyCost, periodOvertimePayMultiplier[overtimeTier], PayDataDetailOvertime.PeriodLimitOvertimeDuration[overtimeTier]);

                }
            }
        }

        //
        // CalculateEffectiveRegularHourlyCost()
        //
        // Compute the "effective" hourly overtime based on the OnCall and ShiftPremium pays that are subject to overtime policy considerations.
        //
        private decimal CalculateEffectiveRegularHourlyCost(PayDataType payDataType, Employee employee, DateRange payPeriod)
        {
            decimal onCallPay = 0;
            decimal shiftPremiumPay = 0;

            int totalWorkDuration = 0;

            // Every day of the pay period is summed for this employee, including days that have no
            // entry. Missing days read as a blank structure and add zero.
            for (DateTime date = payPeriod.StartDate.Date; date <= payPeriod.EndDate.Date; date = date.AddDays(1))
            {
                onCallPay += GetOnCallPaySubjectToOvertimeRule(payDataType, employee.ID, date);
                shiftPremiumPay += GetShiftPremiumPaySubjectToOvertimeRule(payDataType, employee.ID, date);
                totalWorkDuration += GetTotalWorkDuration(payDataType, employee.ID, date);
            }

            // Compute effective hourly rate

            decimal effectiveHourlyRate = employee.HourlyCost;

            if (totalWorkDuration != 0)
            {
                // Premium and on-call pay that count toward overtime are spread evenly across the
                // period's worked hours. Suppose premiums total 40 over 40 hours at a cost of 20.
                // The effective rate is then 21. A period with no work keeps the plain hourly
                // cost, which also avoids dividing by zero.
                effectiveHourlyRate += (decimal)((double)(onCallPay + shiftPremiumPay) / Formatter.DurationToHours(totalWorkDuration));
            }

            return effectiveHourlyRate;
        }

        //
        // ComputePeriodPays()
        //
        private void ComputePeriodPays(PayDataType payDataType, DateRange payPeriod)
        {
            foreach (int employeeID in dailyPayData.Keys)
            {
                Employee employee = employeeDictionary[employeeID];

                // The effective rate is worked out once per employee and pay period, before any
                // day is processed. Every day in the period therefore uses the same rate.
                decimal effectiveRegularHourlyCost = CalculateEffectiveRegularHourlyCost(payDataType, employee, payPeriod);

                // These running totals start at zero in each new pay period, so neither period
                // overtime nor daily overtime carries across periods.
                int cumulativePeriodTotalWorkDuration = 0;
                int cumulativeDailyLimitOvertimeDuration = 0;
                int cumulativePeriodLimitOvertimeDuration = 0;

                for (DateTime date = payPeriod.StartDate.Date; date <= payPeriod.EndDate.Date; date = date.AddDays(1))
                {
                    int totalWorkDuration = GetTotalWorkDuration(payDataType, employee.ID, date);

                    // Days with no work duration get no overtime or regular pay entries. They also
                    // add nothing to the running totals.
                    if (totalWorkDuration != 0)
                    {
                        UpdateDailyLimitOvertimeData(payDataType, employee, date, effectiveRegularHourlyCost);

                        // Sum daily limit overtime
                        PayDataDetailOvertime PayDataDetailOvertime = GetOvertimePayData(payDataType, employee.ID, date);
                    
                        for (int i = 0; i < PayDataDetailOvertime.DailyLimitOvertimeDuration.Length; i++)
                        {
                            cumulativeDailyLimitOvertimeDuration += PayDataDetailOvertime.DailyLimitOvertimeDuration[i];
                        }

                        // This call receives the daily overtime total that includes today's,
                        // because the loop above has already added it. The two ref totals are
                        // moved forward for the next day.
                        UpdatePeriodLimitOvertimeData(payDataType, employee, date, effectiveRegularHourlyCost, cumulativeDailyLimitOvertimeDuration, ref cumulativePeriodLimitOvertimeDuration, ref cumulativePeriodTotalWorkDuration);

                        // Update regular pay
                        PayDataDetailRegular PayDataDetailRegular = GetRegularPayData(payDataType, employee.ID, date);
                        int regularWorkDuration = GetRegularWorkDuration(payDataType, employee.ID, date);
                        // Regular pay uses RegularWorkDuration, which is a separate field from the
                        // total used for overtime.
                        PayDataDetailRegular.PayAtRegularRate = MathUtility.GetPayAmount(employee.HourlyCost, regularWorkDuration);
                    }
                }
            }
        }
    }
}
