using System.Collections.Generic;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.EmployeeInfo;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo;
using TORSATRA.Framework.SDK;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessRules
{
    /// <summary>
    /// Planned (scheduled) daily pay figures for one employee and day. PayData places shift
    /// assignments, time off schedules and time off requests on the day of their own date, then
    /// books durations and pays on the association date. The values are set inside the assembly
    /// and exposed read-only.
    /// </summary>
    public class PayDataDailyPlanned
    {
        #region Construct

        internal PayDataDailyPlanned()
        {
        }

        #endregion

        #region Properties

        public double TotalWorkHours
        {
            get
            {
                return Formatter.DurationToHours(this.TotalWorkDuration);
            }
        }

        public double TotalOnCallHours
        {
            get
            {
                return Formatter.DurationToHours(this.TotalOnCallDuration);
            }
        }

        public double TotalPaidTimeOffHours
        {
            get
            {
                return Formatter.DurationToHours(this.TotalPaidTimeOffDuration);
            }
        }

        public double TotalUnpaidTimeOffHours
        {
            get
            {
                return Formatter.DurationToHours(this.TotalUnpaidTimeOffDuration);
            }
        }

        public double RegularWorkHours
        {
            get
            {
                return Formatter.DurationToHours(this.RegularWorkDuration);
            }
        }

        public double OvertimeWorkHours
        {
            get
            {
                // Comes from the overtime detail, as in PayDataDailyRecorded.
                return this.OvertimePayData.OvertimeWorkHours;
            }
        }

        public decimal RegularPay
        {
            get
            {
                // Regular pay includes the shift premium, so TotalWorkPay and TotalPay include it
                // too.
                return this.RegularPayData.PayAtRegularRate + this.RegularPayData.ShiftPremiumPay;
            }
        }

        public decimal OvertimePay
        {
            get
            {
                return this.OvertimePayData.OvertimePay;
            }
        }

        public decimal TotalWorkPay
        {
            get
            {
                return this.RegularPay + this.OvertimePay;
            }
        }

        public decimal TotalPay
        {
            get
            {
                return this.RegularPay + this.OvertimePay + this.OnCallPay + this.timeOffPay;
            }
        }

        /// <summary>
        /// True when the day has planned work booked on it, an on-call shift or a time off
        /// schedule. Time off requests are not activities.
        /// </summary>
        public bool HasActivities
        {
            get
            {
                return this.AssociatedWorkShiftAssignments.Count > 0
                    || this.OnCallShiftAssignments.Count > 0
                    || this.TimeOffSchedules.Count > 0;
            }
        }

        /// <summary>
        /// Work (not on-call) shift assignments whose Date is this day.
        /// </summary>
        public List<ShiftAssignment> WorkShiftAssignments
        {
            get
            {
                return this.workShiftAssignments;
            }
        }

        /// <summary>
        /// On-call shift assignments whose Date is this day.
        /// </summary>
        public List<ShiftAssignment> OnCallShiftAssignments
        {
            get
            {
                return this.onCallShiftAssignments;
            }
        }

        /// <summary>
        /// A new list of the work and then the on-call shift assignments of this day, so callers
        /// may iterate it while the other lists are being filled.
        /// </summary>
        public List<ShiftAssignment> ShiftAssignments
        {
            get
            {
                List<ShiftAssignment> shiftAssignments = new List<ShiftAssignment>(this.workShiftAssignments);
                shiftAssignments.AddRange(this.onCallShiftAssignments);
                return shiftAssignments;
            }
        }

        /// <summary>
        /// Work shift assignments whose AssociationDate is this day; their paid duration is in
        /// TotalWorkDuration.
        /// </summary>
        public List<ShiftAssignment> AssociatedWorkShiftAssignments
        {
            get
            {
                return this.associatedWorkShiftAssignments;
            }
        }

        /// <summary>
        /// On-call shift assignments whose AssociationDate is this day; their paid on-call
        /// duration is in TotalOnCallDuration.
        /// </summary>
        public List<ShiftAssignment> AssociatedOnCallShiftAssignments
        {
            get
            {
                return this.associatedOnCallShiftAssignments;
            }
        }

        /// <summary>
        /// A new list of the associated work and then the associated on-call shift assignments.
        /// </summary>
        public List<ShiftAssignment> AssociatedShiftAssignments
        {
            get
            {
                List<ShiftAssignment> shiftAssignments = new List<ShiftAssignment>(this.associatedWorkShiftAssignments);
                shiftAssignments.AddRange(this.associatedOnCallShiftAssignments);
                return shiftAssignments;
            }
        }

        public List<TimeOffSchedule> PaidTimeOffSchedules
        {
            get
            {
                return this.paidTimeOffSchedules;
            }
        }

        public List<TimeOffSchedule> UnpaidTimeOffSchedules
        {
            get
            {
                return this.unpaidTimeOffSchedules;
            }
        }

        /// <summary>
        /// A new list of the paid and then the unpaid time off schedules.
        /// </summary>
        public List<TimeOffSchedule> TimeOffSchedules
        {
            get
            {
                List<TimeOffSchedule> timeOffSchedules = new List<TimeOffSchedule>(this.paidTimeOffSchedules);
                timeOffSchedules.AddRange(this.unpaidTimeOffSchedules);
                return timeOffSchedules;
            }
        }

        public List<TimeOffRequest> PaidTimeOffRequests
        {
            get
            {
                return this.paidTimeOffRequests;
            }
        }

        public List<TimeOffRequest> UnpaidTimeOffRequests
        {
            get
            {
                return this.unpaidTimeOffRequests;
            }
        }

        /// <summary>
        /// A new list of the paid and then the unpaid time off requests.
        /// </summary>
        public List<TimeOffRequest> TimeOffRequests
        {
            get
            {
                List<TimeOffRequest> timeOffRequests = new List<TimeOffRequest>(this.paidTimeOffRequests);
                timeOffRequests.AddRange(this.unpaidTimeOffRequests);
                return timeOffRequests;
            }
        }

        public int TotalWorkDuration
        {
            get
            {
                return this.totalWorkDuration;
            }
            internal set
            {
                this.totalWorkDuration = value;
            }
        }

        public int TotalOnCallDuration
        {
            get
            {
                return this.totalOnCallDuration;
            }
            internal set
            {
                this.totalOnCallDuration = value;
            }
        }

        /// <summary>
        /// Sum of the effective durations of the paid time off schedules (an all-day schedule
        /// counts its reason's AllDayDuration). Requests are not counted; only scheduled time off
        /// is paid.
        /// </summary>
        public int TotalPaidTimeOffDuration
        {
            get
            {
                return SumEffectiveDuration(this.paidTimeOffSchedules);
            }
        }

        public int TotalUnpaidTimeOffDuration
        {
            get
            {
                return SumEffectiveDuration(this.unpaidTimeOffSchedules);
            }
        }

        /// <summary>
        /// This is total minus overtime, for example 540 - 60 = 480.
        /// </summary>
        public int RegularWorkDuration
        {
            get
            {
                return this.TotalWorkDuration - this.OvertimePayData.OvertimeWorkDuration;
            }
        }

        public int OvertimeWorkDuration
        {
            get
            {
                return this.OvertimePayData.OvertimeWorkDuration;
            }
        }

        public decimal OnCallPay
        {
            get
            {
                return this.onCallPay;
            }
            internal set
            {
                this.onCallPay = value;
            }
        }

        internal decimal OnCallPaySubjectToOvertimeRule
        {
            get
            {
                return this.onCallPaySubjectToOvertimeRule;
            }
            set
            {
                this.onCallPaySubjectToOvertimeRule = value;
            }
        }

        public PayDataDetailRegular RegularPayData
        {
            get
            {
                return this.regularPayData;
            }
        }

        public PayDataDetailOvertime OvertimePayData
        {
            get
            {
                return this.overtimePayData;
            }
        }

        public decimal TimeOffPay
        {
            get
            {
                return this.timeOffPay;
            }
            internal set
            {
                this.timeOffPay = value;
            }
        }

        #endregion

        #region Private Methods

        private static int SumEffectiveDuration(List<TimeOffSchedule> timeOffSchedules)
        {
            int duration = 0;
            foreach (TimeOffSchedule timeOffSchedule in timeOffSchedules)
            {
                duration += timeOffSchedule.EffectiveDuration;
            }
            return duration;
        }

        #endregion

        #region Private Fields

        private int totalWorkDuration;
        private int totalOnCallDuration;
        private decimal onCallPay;
        private decimal onCallPaySubjectToOvertimeRule;
        private decimal timeOffPay;
        /// <summary>
        /// These collections are created up front so the getters never return null, and PayData
        /// fills the returned lists in place.
        /// </summary>
        private List<ShiftAssignment> workShiftAssignments = new List<ShiftAssignment>();
        private List<ShiftAssignment> onCallShiftAssignments = new List<ShiftAssignment>();
        private List<ShiftAssignment> associatedWorkShiftAssignments = new List<ShiftAssignment>();
        private List<ShiftAssignment> associatedOnCallShiftAssignments = new List<ShiftAssignment>();
        private List<TimeOffSchedule> paidTimeOffSchedules = new List<TimeOffSchedule>();
        private List<TimeOffSchedule> unpaidTimeOffSchedules = new List<TimeOffSchedule>();
        private List<TimeOffRequest> paidTimeOffRequests = new List<TimeOffRequest>();
        private List<TimeOffRequest> unpaidTimeOffRequests = new List<TimeOffRequest>();
        private PayDataDetailRegular regularPayData = new PayDataDetailRegular();
        private PayDataDetailOvertime overtimePayData = new PayDataDetailOvertime();

        #endregion
    }
}
