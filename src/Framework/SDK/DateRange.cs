/*
 * Represents a span of dates by an inclusive start and end DateTime, and offers operations on it:
 * overlap and containment tests, intersection, shifting, durations, listing each day, and
 * conversion to and from a day count. Most of the class is static factories that build common
 * reporting periods from DateTime.Today, such as this week, last month or the remainder of the
 * quarter. WeekToDate, LastWeek, NextWeek and RemainderOfWeek all start from ThisWeek, which
 * relies on the private WeekEndDay helper, so a change in how a week is bounded reaches all of
 * them. Instances are mutable, and several factories build a range and then overwrite or shift one
 * end.
 */
using System;
using System.Collections.Generic;

namespace TORSATRA.Framework.SDK
{
    public sealed class DateRange
    {
        /// <summary>
        /// Both ends are full DateTime values. The factories below always produce midnight values,
        /// but the constructors and setters accept any time of day and do not check that the start
        /// precedes the end.
        /// </summary>
        private DateTime startDate;
        private DateTime endDate;

        public DateRange(DateTime startDate, DateTime endDate)
        {
            this.startDate = startDate;
            this.endDate = endDate;
        }

        /// <summary>
        /// The start counts as day one. So days = 1 gives a single-day range with start equal to
        /// end, days = 7 ends six days after the start, and days = 0 yields an end one day before
        /// the start.
        /// </summary>
        public DateRange(DateTime startDate, int days)
        {
            this.startDate = startDate;
            this.endDate = startDate.AddDays(days - 1);
        }

        #region Properties

        public DateTime StartDate
        {
            get { return this.startDate; }
            set { this.startDate = value; }
        }

        public DateTime EndDate
        {
            get { return this.endDate; }
            set { this.endDate = value; }
        }

        #endregion
        #region Intersect

        /// <summary>
        /// The two split tests use strict comparisons, so only an end lying strictly inside the
        /// other range counts there. Ranges that merely touch fall through to the containment
        /// checks: for example, one ending at the instant the other starts returns false unless one
        /// range contains the other.
        /// </summary>
        public bool Intersects(DateRange dateRange)
        {
            // Split test
            if ((this.StartDate > dateRange.StartDate) && (this.StartDate < dateRange.EndDate)) return true;

            // Split test
            if ((this.EndDate > dateRange.StartDate) && (this.EndDate < dateRange.EndDate)) return true;

            // Void test
            if (this.Contains(dateRange)) return true;
            // Containment in either direction covers what the split tests miss, such as identical
            // ranges or one range sharing a start or end with the other.
            if (dateRange.Contains(this)) return true;
            if ((dateRange.StartDate == dateRange.EndDate) && this.Contains(dateRange.StartDate)) return true;
            if ((this.StartDate == this.EndDate) && dateRange.Contains(this.StartDate)) return true;

            // Return
            return false;
        }

        /// <summary>
        /// Returns true on the first overlapping entry; an empty list gives false.
        /// </summary>
        public bool Intersects(List<DateRange> dateRanges)
        {
            foreach (DateRange dateRange in dateRanges)
                if (this.Intersects(dateRange)) return true;

            return false;
        }

        /// <summary>
        /// When the ranges do not overlap, returns a range whose ends are both DateTime.MinValue,
        /// so callers recognise "no intersection" by that value rather than by null. Otherwise the
        /// result takes the later start and the earlier end: days 1–10 and 5–20 of a month give
        /// days 5–10. The result is a new object, so neither input changes.
        /// </summary>
        public static DateRange Intersection(DateRange a, DateRange b)
        {
            if (!a.Intersects(b)) return new DateRange(DateTime.MinValue, DateTime.MinValue);

            DateRange intersection = new DateRange(a.StartDate, a.EndDate);

            intersection.StartDate = (a.StartDate > b.StartDate) ? a.StartDate : b.StartDate;
            intersection.EndDate = (a.EndDate < b.EndDate) ? a.EndDate : b.EndDate;

            return intersection;
        }

        #endregion
        #region Contains

        /// <summary>
        /// Inclusive at both ends, so a range contains itself and any range that shares a boundary
        /// with it from the inside.
        /// </summary>
        public bool Contains(DateRange dateRange)
        {
            // A single-day range counts as contained when its day lies inside this range.
            return (this.StartDate <= dateRange.StartDate) && (this.endDate >= dateRange.EndDate);
        }

        /// <summary>
        /// Compares full DateTime values, so with an end at midnight of day 10, the time 10:00 on
        /// day 10 is outside the range and returns false.
        /// </summary>
        public bool Contains(DateTime date)
        {
            return (this.StartDate <= date) && (this.endDate >= date);
        }

        #endregion
        #region Offset

        /// <summary>
        /// Moves both ends by the same number of days, keeping the length; negative values move the
        /// range back. This instance is changed in place.
        /// </summary>
        public void OffsetDays(int days)
        {
            this.startDate = this.startDate.AddDays(days);
            this.endDate = this.endDate.AddDays(days);
        }

        #endregion
        #region Duration Helper Method

        /// <summary>
        /// Takes the whole days of end minus start, so a single-day range gives 0 and a range from
        /// day 1 to day 7 gives 6; any partial day is dropped.
        /// </summary>
        public int DurationDays()
        {
            return this.EndDate.Subtract(this.StartDate).Days;
        }

        /// <summary>
        /// The cast to int drops any fraction of a minute, and an end before the start gives a
        /// negative count.
        /// </summary>
        public int DurationMinutes()
        {
            return (int)this.EndDate.Subtract(this.StartDate).TotalMinutes;
        }

        #endregion
        #region Today

        /// <summary>
        /// Today, Tomorrow and Yesterday are single-day ranges whose start and end are the same
        /// midnight value.
        /// </summary>
        public static DateRange Today
        {
            get
            {
                return new DateRange(DateTime.Today, DateTime.Today);
            }
        }

        #endregion
        #region Tomorrow

        public static DateRange Tomorrow
        {
            get
            {
                return new DateRange(DateTime.Today.AddDays(1), DateTime.Today.AddDays(1));
            }
        }

        #endregion
        #region This Week - Week Days

        /// <summary>
        /// Returns the day before weekStartDay. Sunday wraps to Saturday because DayOfWeek numbers
        /// run from Sunday as 0 to Saturday as 6; a Monday start gives Sunday as the end.
        /// </summary>
        private static DayOfWeek WeekEndDay(DayOfWeek weekStartDay)
        {
            if (weekStartDay == DayOfWeek.Sunday) return DayOfWeek.Saturday;

            return weekStartDay - 1;
        }

        public static DateRange ThisWeek()
        {
            return ThisWeek(DayOfWeek.Sunday);
        }

        /// <summary>
        /// Counts back from today to the week start and forward to the week end, adding 7 when a
        /// difference is negative so both offsets stay within 0..6. Example with a Monday start on
        /// a Wednesday: beginningOffset is 3 − 1 = 2, and endOffset is 0 − 3 = −3, which becomes 4.
        /// The range runs from the Monday two days ago to the Sunday four days ahead.
        /// </summary>
        public static DateRange ThisWeek(DayOfWeek weekStartDay)
        {
            int beginningOffset = ((int)DateTime.Today.DayOfWeek - (int)weekStartDay);
            int endOffset = ((int)DateRange.WeekEndDay(weekStartDay) - (int)DateTime.Today.DayOfWeek);

            if (beginningOffset < 0) beginningOffset += 7;
            if (endOffset < 0) endOffset += 7;

            return new DateRange(DateTime.Today.AddDays(-1 * beginningOffset), DateTime.Today.AddDays(endOffset));
        }

        #endregion
        #region This Month

        public static DateRange ThisMonth
        {
            get
            {
                // AddDays(1 − Day) moves to the first of the month. Adding a month and stepping
                // back one day gives the last day, whether it is 28, 29, 30 or 31; from the 14th
                // of a leap-year February the end is the 29th.
                return new DateRange(DateTime.Today.AddDays(1 - DateTime.Today.Day),
                                          DateTime.Today.AddDays(1 - DateTime.Today.Day).AddMonths(1).AddDays(-1));
            }
        }

        #endregion
        #region This Quarter

        public static DateRange ThisQuarter
        {
            get
            {
                int startMonth, endMonth;

                // Months 1–3, 4–6, 7–9 and 10–12 form the quarters; DaysInMonth supplies the last
                // day of the quarter's final month.
                if (DateTime.Today.Month <= 3)
                {
                    startMonth = 1;
                    endMonth = 3;
                }
                else if (DateTime.Today.Month <= 6)
                {
                    startMonth = 4;
                    endMonth = 6;
                }
                else if (DateTime.Today.Month <= 9)
                {
                    startMonth = 7;
                    endMonth = 9;
                }
                else
                {
                    startMonth = 10;
                    endMonth = 12;
                }

                return new DateRange(
                    new DateTime(DateTime.Today.Year, startMonth, 1),
                    new DateTime(DateTime.Today.Year, endMonth, DateTime.DaysInMonth(DateTime.Today.Year, endMonth)));
            }
        }

        #endregion
        #region This Year

        public static DateRange ThisYear
        {
            get
            {
                return new DateRange(new DateTime(DateTime.Today.Year, 1, 1), new DateTime(DateTime.Today.Year, 12, 31));
            }
        }

        #endregion
        #region Yesterday

        public static DateRange Yesterday
        {
            get
            {
                return new DateRange(DateTime.Today.AddDays(-1), DateTime.Today.AddDays(-1));
            }
        }

        #endregion
        #region Week To Date

        public static DateRange WeekToDate()
        {
            return WeekToDate(DayOfWeek.Sunday);
        }

        /// <summary>
        /// Keeps ThisWeek's start and cuts the end to today, so on the first day of the week the
        /// range is a single day.
        /// </summary>
        public static DateRange WeekToDate(DayOfWeek weekStartDay)
        {
            DateRange currentWeek = ThisWeek(weekStartDay);
            currentWeek.EndDate = DateTime.Today;

            return currentWeek;
        }

        #endregion
        #region Month To Date

        public static DateRange MonthToDate
        {
            get
            {
                return new DateRange(DateTime.Today.AddDays(1 - DateTime.Today.Day), DateTime.Today);
            }
        }

        #endregion
        #region Year To Date

        public static DateRange YearToDate
        {
            get
            {
                // Subtracting DayOfYear − 1 days from today lands on January 1 of the current
                // year.
                return new DateRange(DateTime.Today.AddDays(1 - DateTime.Today.DayOfYear), DateTime.Today);
            }
        }

        #endregion
        #region Last Week

        public static DateRange LastWeek()
        {
            return DateRange.LastWeek(DayOfWeek.Sunday);
        }

        /// <summary>
        /// Shifts ThisWeek back seven days, so it uses the same week boundaries.
        /// </summary>
        public static DateRange LastWeek(DayOfWeek weekStartDay)
        {
            DateRange result = DateRange.ThisWeek(weekStartDay);
            result.OffsetDays(-7);

            return result;
        }

        #endregion
        #region Last Month

        public static DateRange LastMonth
        {
            get
            {
                int startMonth, startYear;

                // January is handled separately because the previous month falls in the prior
                // year; in every other month AddMonths(−1) supplies the month number and the year
                // stays the same.
                if (DateTime.Today.Month == 1)
                {
                    startMonth = 12;
                    startYear = DateTime.Today.Year - 1;
                }
                else
                {
                    startMonth = DateTime.Today.AddMonths(-1).Month;
                    startYear = DateTime.Today.Year;
                }

                return new DateRange(new DateTime(startYear, startMonth, 1), new DateTime(startYear, startMonth, DateTime.DaysInMonth(startYear, startMonth)));
            }
        }

        #endregion
        #region Last Quarter

        public static DateRange LastQuarter
        {
            get
            {
                int startMonth, endMonth, year;

                // A date in the first quarter reaches back to October–December of the previous
                // year; the later quarters stay in the current year.
                if (DateTime.Today.Month <= 3)
                {
                    year = DateTime.Today.Year - 1;
                    startMonth = 10;
                    endMonth = 12;
                }
                else if (DateTime.Today.Month <= 6)
                {
                    year = DateTime.Today.Year;
                    startMonth = 1;
                    endMonth = 3;
                }
                else if (DateTime.Today.Month <= 9)
                {
                    year = DateTime.Today.Year;
                    startMonth = 4;
                    endMonth = 6;
                }
                else
                {
                    year = DateTime.Today.Year;
                    startMonth = 7;
                    endMonth = 9;
                }

                return new DateRange(new DateTime(year, startMonth, 1), new DateTime(year, endMonth, DateTime.DaysInMonth(year, endMonth)));


            }
        }

        #endregion
        #region Last Year

        public static DateRange LastYear
        {
            get
            {
                return new DateRange(new DateTime(DateTime.Today.Year - 1, 1, 1), new DateTime(DateTime.Today.Year - 1, 12, 31));
            }
        }

        #endregion
        #region Last 30 Days

        public static DateRange Last30Days
        {
            get
            {
                // Runs from 30 days before today through today, so GetAllDates returns 31 dates.
                // The 45, 60 and 90 day properties follow the same pattern.
                return new DateRange(DateTime.Today.AddDays(-30), DateTime.Today);
            }
        }

        #endregion
        #region Last 45 Days

        public static DateRange Last45Days
        {
            get
            {
                return new DateRange(DateTime.Today.AddDays(-45), DateTime.Today);
            }
        }

        #endregion
        #region Last 60 Days

        public static DateRange Last60Days
        {
            get
            {
                return new DateRange(DateTime.Today.AddDays(-60), DateTime.Today);
            }
        }

        #endregion
        #region Last 90 Days

        public static DateRange Last90Days
        {
            get
            {
                return new DateRange(DateTime.Today.AddDays(-90), DateTime.Today);
            }
        }

        #endregion
        #region Quarter To Date

        public static DateRange QuarterToDate
        {
            get
            {
                // Starts from MonthToDate and moves only the start back to the first month of the
                // quarter.
                DateRange result = DateRange.MonthToDate;

                // Month % 3 is 1 for the first month of a quarter (1, 4, 7, 10), which needs no
                // change, 2 for the second month and 0 for the third. Example: a day in September
                // gives 0, so the start moves back two months to July 1.
                switch (result.StartDate.Month % 3)
                {
                    // It was the second month of quarter
                    case 2:
                        result.StartDate = result.StartDate.AddMonths(-1);
                        break;

                    // It was the end of this quarter
                    case 0:
                        result.StartDate = result.StartDate.AddMonths(-2);
                        break;
                }

                return result;
            }
        }

        #endregion
        #region Next 7 Days

        public static DateRange Next7Days
        {
            get
            {
                // Runs from today through seven days ahead, which is eight dates when counted
                // inclusively.
                return new DateRange(DateTime.Today, DateTime.Today.AddDays(7));
            }
        }

        #endregion
        #region Next Week

        public static DateRange NextWeek()
        {
            return NextWeek(DayOfWeek.Sunday);
        }

        public static DateRange NextWeek(DayOfWeek weekStartDay)
        {
            DateRange result = DateRange.ThisWeek(weekStartDay);
            result.OffsetDays(7);

            return result;
        }

        #endregion
        #region Next Month

        public static DateRange NextMonth
        {
            get
            {
                int startMonth, startYear;

                // December rolls over to January of the next year; every other month keeps the
                // current year.
                if (DateTime.Today.Month == 12)
                {
                    startMonth = 1;
                    startYear = DateTime.Today.Year + 1;
                }
                else
                {
                    startMonth = DateTime.Today.AddMonths(1).Month;
                    startYear = DateTime.Today.Year;
                }

                return new DateRange(new DateTime(startYear, startMonth, 1), new DateTime(startYear, startMonth, DateTime.DaysInMonth(startYear, startMonth)));
            }
        }

        #endregion
        #region Remainder of Week

        public static DateRange RemainderOfWeek()
        {
            return DateRange.RemainderOfWeek(DayOfWeek.Sunday);
        }

        /// <summary>
        /// Takes ThisWeek and replaces only the start with today, keeping the end of the week.
        /// </summary>
        public static DateRange RemainderOfWeek(DayOfWeek weekStartDay)
        {
            DateRange result = DateRange.ThisWeek(weekStartDay);
            result.StartDate = DateTime.Today;

            return result;
        }

        #endregion
        #region Remainder of Month

        public static DateRange RemainderOfMonth
        {
            get
            {
                // Adding a month and then subtracting that result's day number lands on the last
                // day of the current month. Example: from January 31, AddMonths clamps to the end
                // of February, and subtracting 28 or 29 days returns to January 31.
                DateTime endOfMonth = DateTime.Today.AddMonths(1);
                return new DateRange(DateTime.Today, endOfMonth.AddDays(-endOfMonth.Day));
            }
        }

        #endregion
        #region Remainder of Quarter

        public static DateRange RemainderOfQuarter
        {
            get
            {
                DateTime endOfQuarter;

                // Quarter ends are fixed day numbers because none of the quarter-end months varies
                // in length.
                if (DateTime.Today.Month <= 3)
                {
                    endOfQuarter = new DateTime(DateTime.Today.Year, 3, 31);
                }
                else if (DateTime.Today.Month <= 6)
                {
                    endOfQuarter = new DateTime(DateTime.Today.Year, 6, 30);
                }
                else if (DateTime.Today.Month <= 9)
                {
                    endOfQuarter = new DateTime(DateTime.Today.Year, 9, 30);
                }
                else
                {
                    endOfQuarter = new DateTime(DateTime.Today.Year, 12, 31);
                }

                return new DateRange(DateTime.Today, endOfQuarter);
            }
        }

        #endregion
        #region Remainder of Year

        public static DateRange RemainderOfYear
        {
            get
            {
                return new DateRange(DateTime.Today, new DateTime(DateTime.Today.Year, 12, 31));
            }
        }

        #endregion
        #region Next

        /// <summary>
        /// Returns the next date on the given weekday, strictly after today. count is the number of
        /// days from today to the day before the target, kept within 0..6, and one more day reaches
        /// the target. On a Wednesday, asking for Friday gives count 4 − 3 = 1 and a result two
        /// days ahead. Asking for Wednesday gives −1 + 7 = 6 and a result a full week ahead.
        /// </summary>
        public static DateTime Next(DayOfWeek day)
        {
            int count = (int)DateRange.WeekEndDay(day) - (int)DateTime.Today.DayOfWeek;

            if (count < 0) count += 7;

            return DateTime.Today.AddDays(count + 1);
        }

        #endregion
        #region Get Dates

        /// <summary>
        /// Steps one day at a time from start through end inclusive, and each entry keeps the
        /// start's time of day. A single-day range gives one date, and an end before the start
        /// gives an empty list.
        /// </summary>
        public List<System.DateTime> GetAllDates()
        {
            List<DateTime> allDates = new List<DateTime>();

            for (DateTime date = this.startDate; date <= this.endDate; date = date.AddDays(1))
            {
                allDates.Add(date);
            }

            return allDates;
        }

        #endregion
        #region Compare

        /// <summary>
        /// Orders by start date and uses the end date only to break ties, returning the sign from
        /// DateTime.CompareTo. Because it is static and takes two ranges, it can be passed to
        /// List.Sort as a Comparison&lt;DateRange&gt;.
        /// </summary>
        public static int CompareTo(DateRange a, DateRange b)
        {
            int result = a.startDate.CompareTo(b.startDate);
            if (result == 0) result = a.endDate.CompareTo(b.endDate);

            return result;
        }

        #endregion
        #region Date-Offset Conversions

        /// <summary>
        /// Counts whole days from the fixed base date in the code to the date part of the argument,
        /// ignoring time of day; earlier dates give negative numbers. DaysOffsetToDate reverses it,
        /// so an offset of 10 maps back to ten days after the base date, at midnight.
        /// </summary>
        public static int DateToDaysOffset(DateTime date)
        {
            TimeSpan daysOffset = date.Date.Subtract(new DateTime(1900, 1, 1));
            return (int)daysOffset.TotalDays;
        }

        public static DateTime DaysOffsetToDate(int daysOffset)
        {
            return new DateTime(1900, 1, 1).AddDays(daysOffset);
        }

        #endregion
    }
}
