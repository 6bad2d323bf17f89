using System;

namespace TORSATRA.Framework.SDK
{
    //----------------------------------------------------------------------------
    /// <summary>
    /// TimeRange class
    /// </summary>
    public sealed class TimeRange
    {
        //------------------------------------------------------------------------------
        /// <summary>
        /// Constructor
        /// </summary>
        public TimeRange(TimeSpan startTime, TimeSpan endTime)
        {
            // No check is made that startTime precedes endTime; an inverted range makes both
            // Contains overloads always false and DurationMinutes negative.
            this.startTime = startTime;
            this.endTime = endTime;
        }

        //------------------------------------------------------------------------------
        /// <summary>
        /// StartTime
        /// </summary>
        public TimeSpan StartTime
        {
            get { return startTime; }
            set { startTime = value; }
        }

        //------------------------------------------------------------------------------
        /// <summary>
        /// EndTime
        /// </summary>
        public TimeSpan EndTime
        {
            get { return endTime; }
            set { endTime = value; }
        }

        //------------------------------------------------------------------------------
        /// <summary>
        /// Determines whether the time is contained within the range (end time exclusive)
        /// </summary>
        public bool Contains(TimeSpan time)
        {
            // The end is exclusive, so for 8:00-17:00 a time of 17:00 is outside while 16:59 is
            // inside.
            return time >= startTime && time < endTime;
        }

        //------------------------------------------------------------------------------
        /// <summary>
        /// Determines whether the TimeRange is contained within the range  (end time exclusive)
        /// </summary>
        public bool Contains(TimeRange timeRange)
        {
            // The inner end may equal this end, so Contains on the range itself returns true, but
            // an inner range that starts at this range's end never fits.
            return timeRange.StartTime >= startTime && timeRange.StartTime < endTime &&
                timeRange.EndTime >= startTime && timeRange.endTime <= endTime;
        }

        //------------------------------------------------------------------------------
        /// <summary>
        /// Determines whether the range overlaps or intersects with another time range
        /// </summary>
        public bool Intersects(TimeRange b)
        {
            // The first clause covers b starting inside this range, the second b ending inside it,
            // and the third this range lying wholly within b.
            return ((startTime <= b.StartTime && endTime > b.StartTime) ||
                (startTime < b.EndTime && endTime >= b.EndTime) ||
                (startTime >= b.StartTime && endTime <= b.EndTime));
        }

        //------------------------------------------------------------------------------
        /// <summary>
        /// The general "work day"
        /// </summary>
        public static TimeRange WorkDay
        {
            // Each preset returns a new instance, so Offset or the setters on a caller's copy
            // never change the preset seen by other callers.
            get { return new TimeRange(new TimeSpan(8, 0, 0), new TimeSpan(17, 0, 0)); }
        }

        //------------------------------------------------------------------------------
        /// <summary>
        /// 6 AM - 9 AM
        /// </summary>
        public static TimeRange EarlyMorning
        {
            get { return new TimeRange(new TimeSpan(6, 0, 0), new TimeSpan(9, 0, 0)); }
        }

        //------------------------------------------------------------------------------
        /// <summary>
        /// 7 AM - Noon
        /// </summary>
        public static TimeRange Morning
        {
            get { return new TimeRange(new TimeSpan(7, 0, 0), new TimeSpan(12, 0, 0)); }
        }

        //------------------------------------------------------------------------------
        /// <summary>
        /// 10 AM - Noon
        /// </summary>
        public static TimeRange MidMorning
        {
            get { return new TimeRange(new TimeSpan(10, 0, 0), new TimeSpan(12, 0, 0)); }
        }

        //------------------------------------------------------------------------------
        /// <summary>
        /// 11 AM - 1 PM
        /// </summary>
        public static TimeRange Lunchtime
        {
            get { return new TimeRange(new TimeSpan(11, 0, 0), new TimeSpan(13, 0, 0)); }
        }

        //------------------------------------------------------------------------------
        /// <summary>
        /// Noon - 5 PM
        /// </summary>
        public static TimeRange Afternoon
        {
            get { return new TimeRange(new TimeSpan(12, 0, 0), new TimeSpan(17, 0, 0)); }
        }

        //------------------------------------------------------------------------------
        /// <summary>
        /// 3 PM - 6 PM
        /// </summary>
        public static TimeRange LateAfternoon
        {
            get { return new TimeRange(new TimeSpan(15, 0, 0), new TimeSpan(18, 0, 0)); }
        }

        //------------------------------------------------------------------------------
        /// <summary>
        /// 6 PM - 9 PM
        /// </summary>
        public static TimeRange Evening
        {
            get { return new TimeRange(new TimeSpan(18, 0, 0), new TimeSpan(21, 0, 0)); }
        }

        //------------------------------------------------------------------------------
        /// <summary>
        /// A min function for TimeSpan values.
        /// </summary>
        public static TimeSpan Min(TimeSpan a, TimeSpan b)
        {
            // When a equals b, a is returned; with TimeSpan values the choice makes no difference.
            return a < b ? a : b;
        }

        //------------------------------------------------------------------------------
        /// <summary>
        /// A max function for TimeSpan values.
        /// </summary>
        public static TimeSpan Max(TimeSpan a, TimeSpan b)
        {
            return a > b ? a : b;
        }

        //------------------------------------------------------------------------------
        /// <summary>
        /// Duration in minutes
        /// </summary>
        public int DurationMinutes
        {
            get
            {
                // A negative result is possible, for example an end of 8:00 and a start of 9:00
                // give -60.
                TimeSpan duration = endTime.Subtract(startTime);
                // The cast truncates toward zero, so 90.9 minutes give 90 and -0.5 minutes give 0.
                return (int) duration.TotalMinutes;
            }
        }

        //------------------------------------------------------------------------------
        /// <summary>
        /// Translates a time range along a time span.
        /// </summary>
        public void Offset(TimeSpan timeSpan)
        {
            // The result can pass 24 hours, for example 22:00-23:00 offset by 2 hours becomes
            // 24:00-25:00, which Contains still compares as plain spans.
            startTime = startTime.Add(timeSpan);
            endTime = endTime.Add(timeSpan);
        }

        //------------------------------------------------------------------------------
        /// <summary>
        /// startTime
        /// </summary>
        private TimeSpan startTime;

        //------------------------------------------------------------------------------
        /// <summary>
        /// endTime
        /// </summary>
        private TimeSpan endTime;
    }
}
