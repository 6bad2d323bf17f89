/*
 * Holds one row of a shift-coverage-by-position report: location, date, shift, position and
 * shift-category details, plus required, assigned and on-call counts. Every property setter
 * compares the new value with the stored one and sets the base dirty flag only when they differ.
 * The constructor gives every field a fixed default, then calls SetDefaults, then clears the flag,
 * so a freshly built instance starts clean. The IsDirty override only reads the base value, so the
 * state tracked by BaseEntity is the only dirty state.
 */
using System;

using TORSATRA.Framework.SDK;

using TORSATRA.SnapSchedulePremium.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo;
using TORSATRA.SnapSchedulePremium.SDK.Schema;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ReportInfo
{
    public class ReportShiftCoverageByPosition : BaseEntity
    {
        #region Class Implementation

        /// <summary>
        /// Initializes a new instance of the ReportShiftCoverageByPosition class.
        /// </summary>
        public ReportShiftCoverageByPosition()
            : base()
        {
            // Fields are assigned before SetDefaults runs. Strings start as String.Empty rather
            // than null, and numeric and time fields start at zero.
            this.id = 0;
            this.shiftLocationID = 0;
            this.shiftLocationCode = String.Empty;
            this.shiftLocation = String.Empty;
            // DateTime.Today is the local date at the moment of construction, so two instances
            // built on either side of midnight get different default dates.
            this.date = DateTime.Today;
            this.dayOfWeek = String.Empty;
            this.shiftCode = String.Empty;
            this.shiftDescription = String.Empty;
            this.defaultShiftStartTime = TimeSpan.Zero;
            this.defaultShiftEndTime = TimeSpan.Zero;
            this.positionID = 0;
            this.positionDescription = String.Empty;
            this.positionDisplayOrder = 0;
            this.shiftCategoryID = 0;
            this.shiftCategory = String.Empty;
            this.requiredCount = 0.0;
            this.assignedCount = 0.0;
            this.onCallCount = 0.0;

            // SetDefaults runs after the explicit assignments above, so any value it sets wins
            // over them. It must come before the flag is cleared below, or its own property writes
            // would leave the new object dirty.
            SetDefaults();
            // Resets the flag last so a newly constructed report row reports no changes until a
            // caller assigns a different value.
            base.IsDirty = false;
        }

        private Int32 id;
        public Int32 ID
        {
            get
            {
                return id;
            }
            set
            {
                // Assigning the value already held leaves the dirty flag alone. For example,
                // setting ID to 0 on a new instance keeps it clean, while setting it to 5 marks it
                // dirty. Clearing the flag is left to code outside this class.
                if (id != value)
                {
                    id = value;
                    base.IsDirty = true;
                }
            }
        }

        private Int32 shiftLocationID;
        public Int32 ShiftLocationID
        {
            get
            {
                return shiftLocationID;
            }
            set
            {
                if (shiftLocationID != value)
                {
                    shiftLocationID = value;
                    base.IsDirty = true;
                }
            }
        }

        private String shiftLocationCode;
        public String ShiftLocationCode
        {
            get
            {
                return shiftLocationCode;
            }
            set
            {
                // String != compares text by value, so an equal string held in another instance
                // does not mark the entity dirty. Null and String.Empty count as different, so
                // assigning null to a new instance marks it dirty.
                if (shiftLocationCode != value)
                {
                    shiftLocationCode = value;
                    base.IsDirty = true;
                }
            }
        }

        private String shiftLocation;
        public String ShiftLocation
        {
            get
            {
                return shiftLocation;
            }
            set
            {
                if (shiftLocation != value)
                {
                    shiftLocation = value;
                    base.IsDirty = true;
                }
            }
        }

        private DateTime date;
        public DateTime Date
        {
            get
            {
                return date;
            }
            set
            {
                // DateTime equality compares ticks only and ignores Kind, so the same instant
                // tagged Local or Utc counts as unchanged.
                if (date != value)
                {
                    date = value;
                    base.IsDirty = true;
                }
            }
        }

        private String dayOfWeek;
        public String DayOfWeek
        {
            get
            {
                return dayOfWeek;
            }
            set
            {
                if (dayOfWeek != value)
                {
                    dayOfWeek = value;
                    base.IsDirty = true;
                }
            }
        }

        private String shiftCode;
        public String ShiftCode
        {
            get
            {
                return shiftCode;
            }
            set
            {
                if (shiftCode != value)
                {
                    shiftCode = value;
                    base.IsDirty = true;
                }
            }
        }

        private String shiftDescription;
        public String ShiftDescription
        {
            get
            {
                return shiftDescription;
            }
            set
            {
                if (shiftDescription != value)
                {
                    shiftDescription = value;
                    base.IsDirty = true;
                }
            }
        }

        private TimeSpan defaultShiftStartTime;
        public TimeSpan DefaultShiftStartTime
        {
            get
            {
                return defaultShiftStartTime;
            }
            set
            {
                // TimeSpan compares by ticks, so 08:00 given as hours or as minutes is the same
                // value and does not mark the entity dirty.
                if (defaultShiftStartTime != value)
                {
                    defaultShiftStartTime = value;
                    base.IsDirty = true;
                }
            }
        }

        private TimeSpan defaultShiftEndTime;
        public TimeSpan DefaultShiftEndTime
        {
            get
            {
                return defaultShiftEndTime;
            }
            set
            {
                if (defaultShiftEndTime != value)
                {
                    defaultShiftEndTime = value;
                    base.IsDirty = true;
                }
            }
        }

        private Int32 positionID;
        public Int32 PositionID
        {
            get
            {
                return positionID;
            }
            set
            {
                if (positionID != value)
                {
                    positionID = value;
                    base.IsDirty = true;
                }
            }
        }

        private String positionDescription;
        public String PositionDescription
        {
            get
            {
                return positionDescription;
            }
            set
            {
                if (positionDescription != value)
                {
                    positionDescription = value;
                    base.IsDirty = true;
                }
            }
        }

        private Int32 positionDisplayOrder;
        public Int32 PositionDisplayOrder
        {
            get
            {
                return positionDisplayOrder;
            }
            set
            {
                if (positionDisplayOrder != value)
                {
                    positionDisplayOrder = value;
                    base.IsDirty = true;
                }
            }
        }

        private Int32 shiftCategoryID;
        public Int32 ShiftCategoryID
        {
            get
            {
                return shiftCategoryID;
            }
            set
            {
                if (shiftCategoryID != value)
                {
                    shiftCategoryID = value;
                    base.IsDirty = true;
                }
            }
        }

        private String shiftCategory;
        public String ShiftCategory
        {
            get
            {
                return shiftCategory;
            }
            set
            {
                if (shiftCategory != value)
                {
                    shiftCategory = value;
                    base.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// The counts are Double, so fractional values such as 1.5 are held as given.
        /// </summary>
        private Double requiredCount;
        public Double RequiredCount
        {
            get
            {
                return requiredCount;
            }
            set
            {
                // For Double, NaN != NaN is true, so assigning NaN marks the entity dirty every
                // time, even when NaN is already stored.
                if (requiredCount != value)
                {
                    requiredCount = value;
                    base.IsDirty = true;
                }
            }
        }

        private Double assignedCount;
        public Double AssignedCount
        {
            get
            {
                return assignedCount;
            }
            set
            {
                if (assignedCount != value)
                {
                    assignedCount = value;
                    base.IsDirty = true;
                }
            }
        }

        private Double onCallCount;
        public Double OnCallCount
        {
            get
            {
                return onCallCount;
            }
            set
            {
                if (onCallCount != value)
                {
                    onCallCount = value;
                    base.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Overrides only the getter and returns the base value unchanged. Setting the flag still
        /// goes through the base property, as the setters above do.
        /// </summary>
        public override Boolean IsDirty
        {
            get
            {
                Boolean isDirty = base.IsDirty;
                return isDirty;
            }
        }
        #endregion
    }
}
