/*
 * Keeps older callers working by wrapping the newer pay-data types. EmployeePayData is a PayData
 * subclass that adds one lookup. That lookup wraps the Planned part of the daily result in an
 * EmployeeDailyPayData. EmployeeDailyPayData holds no data of its own: every member reads from, or
 * writes to, the PayDataDailyPlanned it was given. Both classes carry Obsolete with false, so
 * using them gives compiler warnings rather than errors.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Runtime.CompilerServices;

using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.EmployeeInfo;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessRules
{
    [Obsolete("This class has been replaced by PayData", false)]
    public class EmployeePayData : PayData
    {
        /// <summary>
        /// All state and computation come from the PayData base, built with the same session and
        /// date range.
        /// </summary>
        public EmployeePayData(Session session, TORSATRA.Framework.SDK.DateRange dateRange)
            : base(session, dateRange)
        {
        }

        public EmployeeDailyPayData GetEmployeeDailyPayData(int employeeID, DateTime date)
        {
            // Only the Planned part of GetPayDataDaily's result is exposed. The wrapper references
            // that object rather than copying from it, so its values stay those of the planned
            // data.
            return new EmployeeDailyPayData(GetPayDataDaily(employeeID, date).Planned);
        }
    }

    [Obsolete("This class has been replaced by PayDataDailyPlanned", false)]
    public class EmployeeDailyPayData
    {
        /// <summary>
        /// The constructor does not check this for null, so a null argument makes every member
        /// below throw NullReferenceException when read.
        /// </summary>
        PayDataDailyPlanned planned;

        #region Constructor

        public EmployeeDailyPayData(PayDataDailyPlanned planned)
        {
            this.planned = planned;
        }

        #endregion

        #region Property Methods

        /// <summary>
        /// The list getters return the wrapped object's own List instances, so adding to or
        /// removing from them changes the planned data itself.
        /// </summary>
        public List<ShiftAssignment> WorkShiftAssignments { get { return planned.WorkShiftAssignments; } }
        public List<ShiftAssignment> OnCallShiftAssignments { get { return planned.OnCallShiftAssignments; } }
        public List<ShiftAssignment> ShiftAssignments { get { return planned.ShiftAssignments; } }
        public List<ShiftAssignment> AssociatedWorkShiftAssignments { get { return planned.AssociatedWorkShiftAssignments; } }
        public List<ShiftAssignment> AssociatedOnCallShiftAssignments { get { return planned.AssociatedOnCallShiftAssignments; } }
        public List<ShiftAssignment> AssociatedShiftAssignments { get { return planned.AssociatedShiftAssignments; } }
        public List<TimeOffSchedule> PaidTimeOffSchedules { get { return planned.PaidTimeOffSchedules; } }
        public List<TimeOffSchedule> UnpaidTimeOffSchedules { get { return planned.UnpaidTimeOffSchedules; } }
        public List<TimeOffSchedule> TimeOffSchedules { get { return planned.TimeOffSchedules; } }
        public List<TimeOffRequest> PaidTimeOffRequests { get { return planned.PaidTimeOffRequests; } }
        public List<TimeOffRequest> UnpaidTimeOffRequests { get { return planned.UnpaidTimeOffRequests; } }
        public List<TimeOffRequest> TimeOffRequests { get { return planned.TimeOffRequests; } }

        public int TotalWorkDuration
        {
            get { return planned.TotalWorkDuration; }
            // The internal setters write straight through to the planned object, so any other
            // holder of that object sees the new totals too.
            internal set { planned.TotalWorkDuration = value; }
        }
        public double TotalWorkHours { get { return planned.TotalWorkHours; } }

        public int TotalOnCallDuration
        {
            get { return planned.TotalOnCallDuration; }
            internal set { planned.TotalOnCallDuration = value; }
        }
        public double TotalOnCallHours { get { return planned.TotalOnCallHours; } }

        public int TotalPaidTimeOffDuration { get { return planned.TotalPaidTimeOffDuration; } }
        public double TotalPaidTimeOffHours { get { return planned.TotalPaidTimeOffHours; } }
        public int TotalUnpaidTimeOffDuration { get { return planned.TotalUnpaidTimeOffDuration; } }
        public double TotalUnpaidTimeOffHours { get { return planned.TotalUnpaidTimeOffHours; } }

        public int RegularWorkDuration { get { return planned.RegularWorkDuration; } }
        public double RegularWorkHours { get { return planned.RegularWorkHours; } }
        public PayDataDetailRegular RegularPayData { get { return planned.RegularPayData; } }
        public decimal RegularPay { get { return planned.RegularPay; } }

        public PayDataDetailOvertime OvertimePayData { get { return planned.OvertimePayData; } }
        public int OvertimeWorkDuration { get { return planned.OvertimeWorkDuration; } }
        public double OvertimeWorkHours { get { return planned.OvertimeWorkHours; } }
        public decimal OvertimePay { get { return planned.OvertimePay; } }

        public decimal OnCallPay
        {
            get { return planned.OnCallPay; }
            internal set { planned.OnCallPay = value; }
        }
        /// <summary>
        /// The only member that is internal for both reading and writing, so it is reachable only
        /// from within this assembly.
        /// </summary>
        internal decimal OnCallPaySubjectToOvertimeRule { get { return planned.OnCallPaySubjectToOvertimeRule; } set { planned.OnCallPaySubjectToOvertimeRule = value; } }

        public decimal TimeOffPay
        {
            get { return planned.TimeOffPay; }
            internal set { planned.TimeOffPay = value; }
        }

        /// <summary>
        /// These totals are read from the planned object each time and are not cached here, so they
        /// reflect any values written through the internal setters.
        /// </summary>
        public decimal TotalWorkPay { get { return planned.TotalWorkPay; } }
        public decimal TotalPay { get { return planned.TotalPay; } }

        /// <summary>
        /// Forwarded unchanged, so its meaning is whatever PayDataDailyPlanned computes.
        /// </summary>
        public bool HasActivities { get { return planned.HasActivities; } }


        #endregion
    }
}
