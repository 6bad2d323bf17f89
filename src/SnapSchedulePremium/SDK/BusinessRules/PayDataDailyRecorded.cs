/*
 * Holds one employee's recorded pay figures for a single day. The work duration and the on-call
 * and time-off pay are set from inside the assembly, and the regular and overtime detail objects
 * hold the rest. Hours and pay totals are computed on each read rather than stored. The regular
 * share of work is the total duration minus the overtime duration held in the overtime detail. The
 * punch lists and both detail objects are created with the instance and have no setters, so
 * callers fill them in place.
 */
using System.Collections.Generic;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo;
using TORSATRA.Framework.SDK;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessRules
{
    public class PayDataDailyRecorded
    {
        #region Construct

        /// <summary>
        /// The constructor is internal, so instances are created only within this assembly and are
        /// then filled through the internal setters and the mutable lists.
        /// </summary>
        internal PayDataDailyRecorded()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Converts the stored integer duration with Formatter.DurationToHours rather than keeping
        /// hours separately, so it always follows TotalWorkDuration.
        /// </summary>
        public double TotalWorkHours
        {
            get
            {
                return Formatter.DurationToHours(this.TotalWorkDuration);
            }
        }

        public double RegularWorkHours
        {
            get
            {
                return Formatter.DurationToHours(this.RegularWorkDuration);
            }
        }

        /// <summary>
        /// Read straight from the overtime detail rather than converted from OvertimeWorkDuration
        /// here, so the two agree only as far as that object keeps them in step.
        /// </summary>
        public double OvertimeWorkHours
        {
            get
            {
                return this.OvertimePayData.OvertimeWorkHours;
            }
        }

        /// <summary>
        /// Regular pay counts the shift premium as well as pay at the regular rate.
        /// </summary>
        public decimal RegularPay
        {
            get
            {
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

        /// <summary>
        /// Covers worked pay only; unlike TotalPay, it leaves out on-call and time-off pay.
        /// </summary>
        public decimal TotalWorkPay
        {
            get
            {
                return this.RegularPay + this.OvertimePay;
            }
        }

        /// <summary>
        /// Example: regular 400, overtime 60, on-call 25 and time off 80 give 565.
        /// </summary>
        public decimal TotalPay
        {
            get
            {
                return this.RegularPay + this.OvertimePay + this.OnCallPay + this.timeOffPay;
            }
        }

        /// <summary>
        /// Tests AssociatedPunches, not Punches, so a day with an empty associated list reports no
        /// activities even if Punches has entries.
        /// </summary>
        public bool HasActivities
        {
            get
            {
                return this.AssociatedPunches.Count > 0;
            }
        }

        /// <summary>
        /// Returns the same list instance on every read, so changes made by callers show up here.
        /// </summary>
        public List<Punch> Punches
        {
            get
            {
                return this.punches;
            }
        }

        public List<Punch> AssociatedPunches
        {
            get
            {
                return this.associatedPunches;
            }
        }

        public bool PunchOutPending
        {
            get
            {
                return this.punchOutPending;
            }
            // Assigning a value stores it as given, so the flag can be cleared through this
            // setter.
            internal set
            {
                this.punchOutPending = value;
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

        /// <summary>
        /// Example: a total of 480 with 60 of overtime gives 420. The value is not stored, so it
        /// changes as soon as either side does.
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

        /// <summary>
        /// Kept apart from OnCallPay and not added into any total in this class.
        /// </summary>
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

        #region Private Fields

        private int totalWorkDuration;
        private decimal onCallPay;
        private decimal onCallPaySubjectToOvertimeRule;
        private decimal timeOffPay;
        private bool punchOutPending;
        /// <summary>
        /// The lists and detail objects are created here, so the read-only properties never return
        /// null.
        /// </summary>
        private List<Punch> punches = new List<Punch>();
        private List<Punch> associatedPunches = new List<Punch>();
        private PayDataDetailRegular regularPayData = new PayDataDetailRegular();
        private PayDataDetailOvertime overtimePayData = new PayDataDetailOvertime();

        #endregion
    }
}
