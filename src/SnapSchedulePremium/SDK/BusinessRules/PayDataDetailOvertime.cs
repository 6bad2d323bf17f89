/*
 * Holds overtime figures for one pay-data detail as two three-slot duration arrays and two
 * three-slot pay arrays, one pair for daily limits and one for period limits. Callers fill slots
 * through the public array getters, and the internal totals add all six slots of each kind on
 * every read, so there is no cached sum to keep in step.
 */
using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessRules
{
    public class PayDataDetailOvertime
    {
        private int[] dailyLimitOvertimeDuration = new int[3];
        private int[] periodLimitOvertimeDuration = new int[3];

        private decimal[] dailyLimitOvertimePays = new decimal[3];
        private decimal[] periodLimitOvertimePays = new decimal[3];

        /// <summary>
        /// Only code in this assembly can create instances; every slot starts at zero.
        /// </summary>
        internal PayDataDetailOvertime()
        {
        }

        internal int OvertimeWorkDuration => dailyLimitOvertimeDuration[0] + dailyLimitOvertimeDuration[1] + dailyLimitOvertimeDuration[2]
                                   + periodLimitOvertimeDuration[0] + periodLimitOvertimeDuration[1] + periodLimitOvertimeDuration[2];

        internal decimal OvertimePay => dailyLimitOvertimePays[0] + dailyLimitOvertimePays[1] + dailyLimitOvertimePays[2]
                              + periodLimitOvertimePays[0] + periodLimitOvertimePays[1] + periodLimitOvertimePays[2];

        internal double OvertimeWorkHours => Formatter.DurationToHours(OvertimeWorkDuration);

        public int[] DailyLimitOvertimeDuration => dailyLimitOvertimeDuration;
        public int[] PeriodLimitOvertimeDuration => periodLimitOvertimeDuration;

        public decimal[] DailyLimitOvertimePays => dailyLimitOvertimePays;
        public decimal[] PeriodLimitOvertimePays => periodLimitOvertimePays;
    }
}
