/*
 * Holds one shift premium policy: flat, hourly and multiplier rates for regular and on-call work,
 * the weekdays and time window it applies to, overtime flags, and child lists of linked shifts and
 * dates. Every scalar property setter marks the entity dirty only when the value changes, so
 * constructors, Clone and CopyNew fill in values and then reset IsDirty to false as their last
 * step. The window is stored as a start time plus a duration in minutes. ApplicableEndTime and
 * IsApplicableAllDay are derived from those two fields and write back through them. Weekday
 * applicability is a bit mask indexed by DayOfWeek.
 */
using System;
using System.Collections.Generic;
using TORSATRA.Framework.SDK;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo
{
    public class ShiftPremiumPolicy : BusinessEntities.Base.BaseEntity
    {
        /// <summary>
        /// Bounds of the whole-day window: 00:00 and a 24-hour TimeSpan, which stays one full day
        /// rather than wrapping to 00:00, so an all-day window is start 0 with a duration of 1440
        /// minutes.
        /// </summary>
        private static readonly TimeSpan AllDayStartTime = new TimeSpan(0, 0, 0);
        private static readonly TimeSpan AllDayEndTime = new TimeSpan(24, 0, 0);

        private int id;
        private string code = string.Empty;
        private string description = string.Empty;
        private bool isShiftRate;
        private decimal shiftRate;
        private bool isHourlyRate;
        private decimal hourlyRate;
        private bool isRateMulitiplier;
        private double rateMultiplier;
        /// <summary>
        /// All eight low bits set, which covers every DayOfWeek index from 0 to 6.
        /// </summary>
        private int applicableDayMask = 0xFF;
        private TimeSpan applicableStartTime = TimeSpan.Zero;
        /// <summary>
        /// Length of the window in minutes, since ApplicableEndTime builds a TimeSpan from it with
        /// zero hours; the initializer leaves it 0, but SetDefaults makes it 1440.
        /// </summary>
        private int applicableDuration;
        private bool includeOvertimeExempt;
        private bool includeInOvertimeCalculation;
        private bool isOnCallShiftRate;
        private decimal onCallShiftRate;
        private bool isOnCallHourlyRate;
        private decimal onCallHourlyRate;
        private bool isOnCallRateMulitiplier;
        private double onCallRateMultiplier;
        private bool includeOnCallInOvertimeCalculation;
        private DateTime dateCreated = DateTime.Now;
        private DateTime lastUpdated = DateTime.Now;
        private byte[] dBRowVersion;
        /// <summary>
        /// The parameterless constructor creates both child lists, and every other constructor
        /// chains to it, so they are never null after construction; they are exposed directly, and
        /// changing their contents does not touch the dirty flag.
        /// </summary>
        private List<ShiftPremiumPolicyShift> shiftPremiumPolicyShifts;
        private List<ShiftPremiumPolicyDate> shiftPremiumPolicyDates;

        public ShiftPremiumPolicy()
        {
            id = 0;
            code = string.Empty;
            description = string.Empty;
            isShiftRate = false;
            shiftRate = 0;
            isHourlyRate = false;
            hourlyRate = 0;
            isRateMulitiplier = false;
            rateMultiplier = 0;
            applicableDayMask = 0xFF;
            applicableStartTime = TimeSpan.Zero;
            applicableDuration = 0;
            includeOvertimeExempt = false;
            includeInOvertimeCalculation = false;
            isOnCallShiftRate = false;
            onCallShiftRate = 0;
            isOnCallHourlyRate = false;
            onCallHourlyRate = 0;
            isOnCallRateMulitiplier = false;
            onCallRateMultiplier = 0;
            includeOnCallInOvertimeCalculation = false;
            dateCreated = DateTime.Now;
            lastUpdated = DateTime.Now;
            dBRowVersion = null;
            shiftPremiumPolicyShifts = new List<ShiftPremiumPolicyShift>();
            shiftPremiumPolicyDates = new List<ShiftPremiumPolicyDate>();

            // SetDefaults goes through the properties, turning the window into 00:00 plus 1440
            // minutes and raising the dirty flag, which is why the next line clears it.
            SetDefaults();

            base.IsDirty = false;
        }

        /// <summary>
        /// Runs this() first, then writes the field directly, so the result differs from a blank
        /// policy only in its ID and stays clean.
        /// </summary>
        public ShiftPremiumPolicy(int id) : this()
        {
            this.id = id;

            base.IsDirty = false;
        }

        /// <summary>
        /// Because this() runs first, the direct field writes below replace the defaults, including
        /// the 1440-minute duration; writing fields instead of properties bypasses dirty tracking.
        /// </summary>
        public ShiftPremiumPolicy(int id, string code, string description, bool isShiftRate, decimal shiftRate,
            bool isHourlyRate, decimal hourlyRate, bool isRateMulitiplier, double rateMultiplier,
            int applicableDayMask, TimeSpan applicableStartTime, int applicableDuration,
            bool includeOvertimeExempt, bool includeInOvertimeCalculation,
            bool isOnCallShiftRate, decimal onCallShiftRate,
            bool isOnCallHourlyRate, decimal onCallHourlyRate,
            bool isOnCallRateMulitiplier, double onCallRateMultiplier, bool includeOnCallInOvertimeCalculation,
            DateTime dateCreated, DateTime lastUpdated, byte[] dBRowVersion) : this()
        {
            this.id = id;
            this.code = code;
            this.description = description;
            this.isShiftRate = isShiftRate;
            this.shiftRate = shiftRate;
            this.isHourlyRate = isHourlyRate;
            this.hourlyRate = hourlyRate;
            this.isRateMulitiplier = isRateMulitiplier;
            this.rateMultiplier = rateMultiplier;
            this.applicableDayMask = applicableDayMask;
            this.applicableStartTime = applicableStartTime;
            this.applicableDuration = applicableDuration;
            this.includeOvertimeExempt = includeOvertimeExempt;
            this.includeInOvertimeCalculation = includeInOvertimeCalculation;
            this.isOnCallShiftRate = isOnCallShiftRate;
            this.onCallShiftRate = onCallShiftRate;
            this.isOnCallHourlyRate = isOnCallHourlyRate;
            this.onCallHourlyRate = onCallHourlyRate;
            this.isOnCallRateMulitiplier = isOnCallRateMulitiplier;
            this.onCallRateMultiplier = onCallRateMultiplier;
            this.includeOnCallInOvertimeCalculation = includeOnCallInOvertimeCalculation;
            this.dateCreated = dateCreated;
            this.lastUpdated = lastUpdated;
            this.dBRowVersion = dBRowVersion;

            base.IsDirty = false;
        }

        /// <summary>
        /// Deep copy that keeps the ID and row version: scalar values go through the property
        /// setters, each child is copied with its own Clone, and the result ends clean.
        /// </summary>
        public ShiftPremiumPolicy Clone()
        {
            ShiftPremiumPolicy clone = new ShiftPremiumPolicy();
            clone.ID = id;
            clone.Code = code;
            clone.Description = description;
            clone.IsShiftRate = isShiftRate;
            clone.ShiftRate = shiftRate;
            clone.IsHourlyRate = isHourlyRate;
            clone.HourlyRate = hourlyRate;
            clone.IsRateMulitiplier = isRateMulitiplier;
            clone.RateMultiplier = rateMultiplier;
            clone.ApplicableDayMask = applicableDayMask;
            clone.ApplicableStartTime = applicableStartTime;
            clone.ApplicableDuration = applicableDuration;
            clone.IncludeOvertimeExempt = includeOvertimeExempt;
            clone.IncludeInOvertimeCalculation = includeInOvertimeCalculation;
            clone.IsOnCallShiftRate = isOnCallShiftRate;
            clone.OnCallShiftRate = onCallShiftRate;
            clone.IsOnCallHourlyRate = isOnCallHourlyRate;
            clone.OnCallHourlyRate = onCallHourlyRate;
            clone.IsOnCallRateMulitiplier = isOnCallRateMulitiplier;
            clone.OnCallRateMultiplier = onCallRateMultiplier;
            clone.IncludeOnCallInOvertimeCalculation = includeOnCallInOvertimeCalculation;
            clone.DateCreated = dateCreated;
            clone.LastUpdated = lastUpdated;
            // A byte array is assigned by reference, so the clone and the source hold the same
            // row-version array.
            clone.DBRowVersion = dBRowVersion;
            clone.ShiftPremiumPolicyShifts.Clear();
            foreach (ShiftPremiumPolicyShift policyShift in ShiftPremiumPolicyShifts)
                clone.ShiftPremiumPolicyShifts.Add(policyShift.Clone());
            clone.ShiftPremiumPolicyDates.Clear();
            foreach (ShiftPremiumPolicyDate policyDate in ShiftPremiumPolicyDates)
                clone.ShiftPremiumPolicyDates.Add(policyDate.Clone());

            // Must come after every setter above, since each one that changed a value set the
            // flag.
            clone.IsDirty = false;

            return clone;
        }

        /// <summary>
        /// Copy meant as a new record: like Clone, but the ID stays 0 and children are copied with
        /// their CopyNew instead of Clone; dates and row version are still carried over.
        /// </summary>
        public ShiftPremiumPolicy CopyNew()
        {
            ShiftPremiumPolicy copy = new ShiftPremiumPolicy();
            copy.ID = 0;
            copy.Code = code;
            copy.Description = description;
            copy.IsShiftRate = isShiftRate;
            copy.ShiftRate = shiftRate;
            copy.IsHourlyRate = isHourlyRate;
            copy.HourlyRate = hourlyRate;
            copy.IsRateMulitiplier = isRateMulitiplier;
            copy.RateMultiplier = rateMultiplier;
            copy.ApplicableDayMask = applicableDayMask;
            copy.ApplicableStartTime = applicableStartTime;
            copy.ApplicableDuration = applicableDuration;
            copy.IncludeOvertimeExempt = includeOvertimeExempt;
            copy.IncludeInOvertimeCalculation = includeInOvertimeCalculation;
            copy.IsOnCallShiftRate = isOnCallShiftRate;
            copy.OnCallShiftRate = onCallShiftRate;
            copy.IsOnCallHourlyRate = isOnCallHourlyRate;
            copy.OnCallHourlyRate = onCallHourlyRate;
            copy.IsOnCallRateMulitiplier = isOnCallRateMulitiplier;
            copy.OnCallRateMultiplier = onCallRateMultiplier;
            copy.IncludeOnCallInOvertimeCalculation = includeOnCallInOvertimeCalculation;
            copy.DateCreated = dateCreated;
            copy.LastUpdated = lastUpdated;
            copy.DBRowVersion = dBRowVersion;
            foreach (ShiftPremiumPolicyShift policyShift in ShiftPremiumPolicyShifts)
                copy.ShiftPremiumPolicyShifts.Add(policyShift.CopyNew());
            foreach (ShiftPremiumPolicyDate policyDate in ShiftPremiumPolicyDates)
                copy.ShiftPremiumPolicyDates.Add(policyDate.CopyNew());

            // Reset last, as in Clone, because the setters above marked the copy dirty.
            copy.IsDirty = false;

            return copy;
        }

        public int ID
        {
            get { return id; }
            set
            {
                // This compare-then-flag pattern repeats in every scalar setter: assigning the
                // current value leaves a clean entity clean.
                if (id != value)
                {
                    id = value;
                    base.IsDirty = true;
                }
            }
        }
        public string Code
        {
            get { return code; }
            set
            {
                // String != compares contents, so assigning an equal string from another source
                // does not mark the entity dirty.
                if (code != value)
                {
                    code = value;
                    base.IsDirty = true;
                }
            }
        }
        public string Description
        {
            get { return description; }
            set
            {
                if (description != value)
                {
                    description = value;
                    base.IsDirty = true;
                }
            }
        }
        public bool IsShiftRate
        {
            get { return isShiftRate; }
            set
            {
                if (isShiftRate != value)
                {
                    isShiftRate = value;
                    base.IsDirty = true;
                }
            }
        }
        public decimal ShiftRate
        {
            get { return shiftRate; }
            set
            {
                if (shiftRate != value)
                {
                    shiftRate = value;
                    base.IsDirty = true;
                }
            }
        }
        public bool IsHourlyRate
        {
            get { return isHourlyRate; }
            set
            {
                if (isHourlyRate != value)
                {
                    isHourlyRate = value;
                    base.IsDirty = true;
                }
            }
        }
        public decimal HourlyRate
        {
            get { return hourlyRate; }
            set
            {
                if (hourlyRate != value)
                {
                    hourlyRate = value;
                    base.IsDirty = true;
                }
            }
        }
        public bool IsRateMulitiplier
        {
            get { return isRateMulitiplier; }
            set
            {
                if (isRateMulitiplier != value)
                {
                    isRateMulitiplier = value;
                    base.IsDirty = true;
                }
            }
        }
        public double RateMultiplier
        {
            get { return rateMultiplier; }
            set
            {
                if (rateMultiplier != value)
                {
                    rateMultiplier = value;
                    base.IsDirty = true;
                }
            }
        }
        public int ApplicableDayMask
        {
            get { return applicableDayMask; }
            set
            {
                if (applicableDayMask != value)
                {
                    applicableDayMask = value;
                    base.IsDirty = true;
                }
            }
        }
        public TimeSpan ApplicableStartTime
        {
            get { return applicableStartTime; }
            set
            {
                if (applicableStartTime != value)
                {
                    applicableStartTime = value;
                    base.IsDirty = true;
                }
            }
        }
        /// <summary>
        /// Changing this directly also moves ApplicableEndTime, which is derived from it.
        /// </summary>
        public int ApplicableDuration
        {
            get { return applicableDuration; }
            set
            {
                if (applicableDuration != value)
                {
                    applicableDuration = value;
                    base.IsDirty = true;
                }
            }
        }
        public bool IncludeOvertimeExempt
        {
            get { return includeOvertimeExempt; }
            set
            {
                if (includeOvertimeExempt != value)
                {
                    includeOvertimeExempt = value;
                    base.IsDirty = true;
                }
            }
        }
        public bool IncludeInOvertimeCalculation
        {
            get { return includeInOvertimeCalculation; }
            set
            {
                if (includeInOvertimeCalculation != value)
                {
                    includeInOvertimeCalculation = value;
                    base.IsDirty = true;
                }
            }
        }

        public bool IsOnCallShiftRate
        {
            get { return isOnCallShiftRate; }
            set
            {
                if (isOnCallShiftRate != value)
                {
                    isOnCallShiftRate = value;
                    base.IsDirty = true;
                }
            }
        }
        public decimal OnCallShiftRate
        {
            get { return onCallShiftRate; }
            set
            {
                if (onCallShiftRate != value)
                {
                    onCallShiftRate = value;
                    base.IsDirty = true;
                }
            }
        }
        public bool IsOnCallHourlyRate
        {
            get { return isOnCallHourlyRate; }
            set
            {
                if (isOnCallHourlyRate != value)
                {
                    isOnCallHourlyRate = value;
                    base.IsDirty = true;
                }
            }
        }
        public decimal OnCallHourlyRate
        {
            get { return onCallHourlyRate; }
            set
            {
                if (onCallHourlyRate != value)
                {
                    onCallHourlyRate = value;
                    base.IsDirty = true;
                }
            }
        }
        public bool IsOnCallRateMulitiplier
        {
            get { return isOnCallRateMulitiplier; }
            set
            {
                if (isOnCallRateMulitiplier != value)
                {
                    isOnCallRateMulitiplier = value;
                    base.IsDirty = true;
                }
            }
        }
        public double OnCallRateMultiplier
        {
            get { return onCallRateMultiplier; }
            set
            {
                if (onCallRateMultiplier != value)
                {
                    onCallRateMultiplier = value;
                    base.IsDirty = true;
                }
            }
        }
        public bool IncludeOnCallInOvertimeCalculation
        {
            get { return includeOnCallInOvertimeCalculation; }
            set
            {
                if (includeOnCallInOvertimeCalculation != value)
                {
                    includeOnCallInOvertimeCalculation = value;
                    base.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Plain values: nothing in this class updates LastUpdated when other properties change.
        /// </summary>
        public DateTime DateCreated
        {
            get { return dateCreated; }
            set
            {
                if (dateCreated != value)
                {
                    dateCreated = value;
                    base.IsDirty = true;
                }
            }
        }
        public DateTime LastUpdated
        {
            get { return lastUpdated; }
            set
            {
                if (lastUpdated != value)
                {
                    lastUpdated = value;
                    base.IsDirty = true;
                }
            }
        }
        public byte[] DBRowVersion
        {
            get { return dBRowVersion; }
            set
            {
                // Reference comparison: a different array with identical bytes still counts as a
                // change.
                if (dBRowVersion != value)
                {
                    dBRowVersion = value;
                    base.IsDirty = true;
                }
            }
        }
        /// <summary>
        /// Only getters: callers add and remove children on the returned lists in place.
        /// </summary>
        public List<ShiftPremiumPolicyShift> ShiftPremiumPolicyShifts => shiftPremiumPolicyShifts;
        public List<ShiftPremiumPolicyDate> ShiftPremiumPolicyDates => shiftPremiumPolicyDates;

        /// <summary>
        /// Reports only the base flag, so edits to children or list adds and removes are not
        /// reflected here.
        /// </summary>
        public override bool IsDirty
        {
            get
            {
                bool isDirty = base.IsDirty;

                return isDirty;
            }
        }

        public override string ToString()
        {
            // Interpolating a null description yields an empty string, so the result is never
            // null.
            string str = string.Empty;
            // Do not use IDs as they are DB dependent              
            str += $"{description}";
            return str;
        }

        /// <summary>
        /// Start is set before end because the end setter measures from the current start; end
        /// 24:00 against start 00:00 gives a duration of 1440 minutes.
        /// </summary>
        protected override void SetDefaults()
        {
            ApplicableStartTime = AllDayStartTime;
            ApplicableEndTime = AllDayEndTime;
        }

        /// <summary>
        /// Derived, not stored: start plus duration minutes. Because only the duration is kept,
        /// changing ApplicableStartTime afterwards moves the end by the same amount. The result is
        /// not wrapped at midnight, so start 22:00 with 480 minutes returns 30 hours.
        /// </summary>
        public TimeSpan ApplicableEndTime
        {
            get
            {
                return applicableStartTime + new TimeSpan(0, applicableDuration, 0);
            }
            set
            {
                // An end later than the start gives the plain difference, e.g. 08:00 to 17:00 is
                // 540 minutes. Otherwise one day is added: 22:00 to 06:00 is -960 + 1440 = 480
                // minutes, and an end equal to the start gives 1440. The int cast truncates
                // fractions of a minute. The write goes through ApplicableDuration, so the entity
                // is marked dirty only if the duration changes.
                if (value > applicableStartTime)
                    ApplicableDuration = (int)(value - applicableStartTime).TotalMinutes;
                else
                    ApplicableDuration = (int)(value - applicableStartTime).TotalMinutes + (60 * 24);
            }
        }
        /// <summary>
        /// True only for start exactly 00:00 and end exactly 24:00, i.e. a duration of 1440; a
        /// 1440-minute window starting at 06:00 does not count as all day.
        /// </summary>
        public bool IsApplicableAllDay
        {
            get { return applicableStartTime == AllDayStartTime && ApplicableEndTime == AllDayEndTime; }
            set
            {
                // Acts only when the requested state differs, so setting true on an all-day
                // policy, or false on a timed one, keeps its existing window.
                if (IsApplicableAllDay != value)
                {
                    if (value)
                    {
                        ApplicableStartTime = AllDayStartTime;
                        ApplicableEndTime = AllDayEndTime;
                    }
                    else
                    {
                        // Set to a default time of 08:00 - 17:00
                        ApplicableStartTime = new TimeSpan(8, 0, 0);
                        // With the start already at 08:00, this stores 540 minutes.
                        ApplicableEndTime = new TimeSpan(17, 0, 0);
                    }
                }
            }
        }
        /// <summary>
        /// Passes the DayOfWeek value, Sunday 0 through Saturday 6, as the bit index into the day
        /// mask.
        /// </summary>
        public bool IsApplicableDay(DayOfWeek dayOfWeek)
        {
            return MathUtility.TestBit(applicableDayMask, (int)dayOfWeek);
        }
        public void SetApplicableDay(DayOfWeek dayOfWeek, bool value)
        {
            // Works on a local copy because a property cannot be passed by ref; writing back
            // through ApplicableDayMask keeps dirty tracking, which marks the entity only if the
            // mask changed.
            int rulesDays = applicableDayMask;
            if (value)
                MathUtility.SetBit(ref rulesDays, (int)dayOfWeek);
            else
                MathUtility.ClearBit(ref rulesDays, (int)dayOfWeek);
            ApplicableDayMask = rulesDays;
        }

        /// <summary>
        /// Scans every linked shift without stopping early and returns true if any child's Shift.ID
        /// equals shiftID; an empty list gives false.
        /// </summary>
        public bool IsApplicableShift(int shiftID)
        {
            bool isApplicable = false;
            foreach (ShiftPremiumPolicyShift policyShift in shiftPremiumPolicyShifts)
                isApplicable |= policyShift.Shift.ID == shiftID;
            return isApplicable;
        }
    }
}
