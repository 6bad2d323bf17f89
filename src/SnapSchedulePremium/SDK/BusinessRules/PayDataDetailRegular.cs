
namespace TORSATRA.SnapSchedulePremium.SDK.BusinessRules
{
    /// <summary>
    /// Defines the pay amounts for regular hours.
    /// </summary>
    public class PayDataDetailRegular
    {
        private decimal        payAtRegularRate                  = 0.0M;
        private decimal        shiftPremiumPay                   = 0.0M;
        private decimal        shiftPremiumPaySubjectToOvertimeRule = 0.0M;

        /// <summary>
        /// Internal constructor: only this assembly creates instances; all amounts start at zero.
        /// </summary>
        internal PayDataDetailRegular()
        {
        }

        /// <summary>
        /// The pay amount for hours paid at the normal rate.
        /// </summary>
        public decimal PayAtRegularRate
        {
            get
            {
                return payAtRegularRate;
            }
            set
            {
                payAtRegularRate = value;
            }
        }

        /// <summary>
        /// The pay amount for the shift premium.
        /// </summary>
        public decimal ShiftPremiumPay
        {
            get
            {
                return shiftPremiumPay;
            }
            set
            {
                shiftPremiumPay = value;
            }
        }

        #region This data item is internal to the BusinessRules assembly.
        /// <summary>
        /// The pay amount for the shift premium that is subject to overtime rules.
        /// </summary>
        internal decimal ShiftPremiumPaySubjectToOvertimeRule
        {
            get
            {
                return shiftPremiumPaySubjectToOvertimeRule;
            }
            set
            {
                shiftPremiumPaySubjectToOvertimeRule = value;
            }
        }
        #endregion
    }
}
