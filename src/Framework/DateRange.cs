using System;
using System.Collections.Generic;

namespace TORSATRA.Framework
{
	/// <summary>
	/// Represents begin date and end date for which you would want to generate reports.
	/// </summary>
	/// <remarks>
	/// Use this class to preset DateRanges for reporting and widget date options.
	/// </remarks>
	internal sealed class DateRange
	{
		private DateTime startDate;
		private DateTime endDate;

		/// <summary>
		/// Creates an instance of a DateRange.
		/// </summary>
		public DateRange(DateTime startDate, DateTime endDate)
		{
			this.startDate = startDate;
			this.endDate = endDate;
		}

		/// <summary>
		/// Creates an instance of a DateRange.
		/// </summary>
		/// <param name="startDate">The beginning date of the DateRange.</param>
		/// <param name="days">The number of days covered, counting the beginning date.</param>
		public DateRange(DateTime startDate, Int32 days)
		{
			this.startDate = startDate;
			// Counts the start date itself, so days = 7 gives a seven-day range from startDate to
			// startDate + 6.
			endDate = startDate.AddDays(days - 1);
		}

		/// <summary>
		/// The inclusive start date of this DateRange.
		/// </summary>
		public DateTime StartDate
		{
			get { return startDate; }
			set { startDate = value; }
		}

		/// <summary>
		/// The inclusive end date of this DateRange.
		/// </summary>
		public DateTime EndDate

		{
			get { return endDate; }
			set { endDate = value; }
		}

		/// <summary>
		/// Determines if two DateRanges intersect.
		/// </summary>
		/// <param name="dateRange">The DateRange to test for intersection with.</param>
		/// <returns>True if the dateRange intersects this DateRange, False otherwise.</returns>
		public Boolean Intersects(DateRange dateRange)
		{
			// Inclusive comparisons mean ranges that share only one end date still count from the
			// first two tests. They can also count through Contains.
			return ((StartDate >= dateRange.StartDate && StartDate <= dateRange.EndDate)
					|| (EndDate >= dateRange.StartDate && EndDate <= dateRange.EndDate)
					|| Contains(dateRange) || dateRange.Contains(this));
		}

		/// <summary>
		/// Determines if this DateRange contains another one.
		/// </summary>
		/// <param name="dateRange">The DateRange to test for containemnt within this DateRange.</param>
		/// <returns>True if the dateRange is contained within this DateRange, False otherwise.</returns>
		public Boolean Contains(DateRange dateRange)
		{
			// A single-day range counts as contained when its day lies inside this range.
			return ((StartDate <= dateRange.StartDate) && (endDate >= dateRange.EndDate));
		}

		public Boolean Contains(DateTime date)
		{
			return ((StartDate <= date) && (endDate >= date));
		}

		/// <summary>
		/// Offsets the dates of this DateRange by some number of days.
		/// </summary>
		/// <param name="days">The number of days to offset this DateRange.</param>
		public void OffsetDays(Int32 days)
		{
			startDate = startDate.AddDays(days);
			endDate = endDate.AddDays(days);
		}

		/// <summary>
		/// Calculates the duration of this DateRange in terms of days.
		/// </summary>
		/// <returns>The number of days between the start date and the end date.</returns>
		public Int32 DurationDays()
		{
			// Difference in whole days, excluding the start date. Today gives 0 and a Sunday to
			// Saturday week gives 6.
			return endDate.Subtract(startDate).Days;
		}

		/// <summary>
		/// Returns a DateRange representing this day.
		/// </summary>
		public static DateRange Today
		{
			get { return new DateRange(DateTime.Today, DateTime.Today); }
		}

		/// <summary>
		/// Returns a DateRange representing tomorrow.
		/// </summary>
		public static DateRange Tomorrow
		{
			get { return new DateRange(DateTime.Today.AddDays(1), DateTime.Today.AddDays(1)); }
		}

		/// <summary>
		/// The day before the week start. Sunday wraps to Saturday because DayOfWeek runs from
		/// Sunday = 0 to Saturday = 6.
		/// </summary>
		private static DayOfWeek WeekEndDay(DayOfWeek weekStartDay)
		{
			if (weekStartDay == DayOfWeek.Sunday)
			{
				return DayOfWeek.Saturday;
			}
			else
			{
				return weekStartDay - 1;
			}
		}

		/// <summary>
		/// Returns a DateRange representing this week, where the week starts on Sunday.
		/// </summary>
		public static DateRange ThisWeek()
		{
			return ThisWeek(DayOfWeek.Sunday);
		}

		/// <summary>
		/// Returns a DateRange representing this week.
		/// </summary>
		public static DateRange ThisWeek(DayOfWeek weekStartDay)
		{
			// Days back to the week start, wrapped into 0 to 6. A Tuesday with a Monday start
			// gives 1, and a Sunday with a Monday start gives -1 + 7 = 6.
			Int32 daysToSubtract = (Int32)DateTime.Today.DayOfWeek - (Int32)weekStartDay;
			if (daysToSubtract < 0)
			{
				daysToSubtract += 7;
			}

			// Days forward to the week end, wrapped the same way, so the range always spans seven
			// days including today.
			Int32 daysToAdd = (Int32)WeekEndDay(weekStartDay) - (Int32)DateTime.Today.DayOfWeek;
			if (daysToAdd < 0)
			{
				daysToAdd += 7;
			}

			return new DateRange(DateTime.Today.AddDays(-1 * daysToSubtract), DateTime.Today.AddDays(daysToAdd));
		}

		/// <summary>
		/// Returns a DateRange representing this month.
		/// </summary>
		public static DateRange ThisMonth
		{
			// Goes to day 1, adds a month, then steps back a day, so month lengths and leap years
			// come from DateTime.
			get { return new DateRange(DateTime.Today.AddDays(1 - DateTime.Today.Day), DateTime.Today.AddDays(1 - DateTime.Today.Day).AddMonths(1).AddDays(-1)); }
		}

		/// <summary>
		/// Returns a DateRange representing this quarter.
		/// </summary>
		public static DateRange ThisQuarter
		{
			get
			{
				Int32 startMonth;
				Int32 endMonth;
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

				return new DateRange(new DateTime(DateTime.Today.Year, startMonth, 1), new DateTime(DateTime.Today.Year, endMonth, DateTime.DaysInMonth(DateTime.Today.Year, endMonth)));
			}
		}

		/// <summary>
		/// Returns a DateRange representing this year.
		/// </summary>
		public static DateRange ThisYear
		{
			get { return new DateRange(new DateTime(DateTime.Today.Year, 1, 1), new DateTime(DateTime.Today.Year, 12, 31)); }
		}

		/// <summary>
		/// Returns a DateRange representing yesterday.
		/// </summary>
		public static DateRange Yesterday
		{
			get { return new DateRange(DateTime.Today.AddDays(-1), DateTime.Today.AddDays(-1)); }
		}

		#region To-Date ranges

		/// <summary>
		/// Returns a DateRange representing this week up to the current day, where the week starts on Sunday.
		/// </summary>
		public static DateRange WeekToDate()
		{
			return WeekToDate(DayOfWeek.Sunday);
		}

		/// <summary>
		/// Returns a DateRange representing this week up to the current day.
		/// </summary>
		public static DateRange WeekToDate(DayOfWeek weekStartDay)
		{
			DateRange result = ThisWeek(weekStartDay);
			result.EndDate = DateTime.Today;
			return result;
		}

		/// <summary>
		/// Returns a DateRange representing this month up to the current day.
		/// </summary>
		public static DateRange MonthToDate
		{
			get { return new DateRange(DateTime.Today.AddDays(1 - DateTime.Today.Day), DateTime.Today); }
		}

		/// <summary>
		/// Returns a DateRange representing this year up to the current day.
		/// </summary>
		public static DateRange YearToDate
		{
			get { return new DateRange(DateTime.Today.AddDays(1 - DateTime.Today.DayOfYear), DateTime.Today); }
		}

		#endregion

		#region Past ranges

		/// <summary>
		/// Returns a DateRange representing last week, where the week starts on Sunday.
		/// </summary>
		public static DateRange LastWeek()
		{
			return LastWeek(DayOfWeek.Sunday);
		}

		/// <summary>
		/// Returns a DateRange representing last week.
		/// </summary>
		public static DateRange LastWeek(DayOfWeek weekStartDay)
		{
			DateRange result = ThisWeek(weekStartDay);
			// Moves both ends back one week, keeping the same start day as ThisWeek.
			result.OffsetDays(-7);
			return result;
		}

		/// <summary>
		/// Returns a DateRange representing last month.
		/// </summary>
		public static DateRange LastMonth
		{
			get
			{
				Int32 month;
				Int32 year;
				if (DateTime.Today.Month == 1)
				{
					month = 12;
					year = DateTime.Today.Year - 1;
				}
				else
				{
					// Only month is taken from AddMonths. The year is handled separately for
					// January above.
					DateTime lastMonth = DateTime.Today.AddMonths(-1);
					month = lastMonth.Month;
					year = DateTime.Today.Year;
				}

				return new DateRange(new DateTime(year, month, 1), new DateTime(year, month, DateTime.DaysInMonth(year, month)));
			}
		}

		/// <summary>
		/// Returns a DateRange representing last quarter
		/// </summary>
		public static DateRange LastQuarter
		{
			get
			{
				Int32 year;
				Int32 startMonth, endMonth;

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

		/// <summary>
		/// Returns a DateRange representing last year.
		/// </summary>
		public static DateRange LastYear
		{
			get { return new DateRange(new DateTime(DateTime.Today.Year - 1, 1, 1), new DateTime(DateTime.Today.Year - 1, 12, 31)); }
		}

		/// <summary>
		/// Returns a DateRange representing between 30 days ago to today
		/// </summary>
		public static DateRange Last30Days
		{
			// Covers 31 calendar days, because both the start and today are included. The same
			// applies to the 45, 60 and 90 day ranges.
			get { return new DateRange(DateTime.Today.AddDays(-30), DateTime.Today); }
		}

		/// <summary>
		/// Returns a DateRange representing between 45 days ago to today
		/// </summary>
		public static DateRange Last45Days
		{
			get { return new DateRange(DateTime.Today.AddDays(-45), DateTime.Today); }
		}

		/// <summary>
		/// Returns a DateRange representing between 60 days ago to today
		/// </summary>
		public static DateRange Last60Days
		{
			get { return new DateRange(DateTime.Today.AddDays(-60), DateTime.Today); }
		}

		/// <summary>
		/// Returns a DateRange representing between 90 days ago to today
		/// </summary>
		public static DateRange Last90Days
		{
			get { return new DateRange(DateTime.Today.AddDays(-90), DateTime.Today); }
		}

		/// <summary>
		/// Returns a DateRange representing the current quarter to date.
		/// </summary>
		public static DateRange QuarterToDate
		{
			get
			{
				DateRange dateRange = MonthToDate;
				// Month % 3 gives the position in the quarter: 1 is the first month, 2 is the
				// second and 0 is the third. The start is moved back to the quarter's first month,
				// and day 1 is kept.
				switch (dateRange.StartDate.Month % 3)
				{
					case 2:
						dateRange.StartDate = dateRange.StartDate.AddMonths(-1);
						break;
					case 0:
						dateRange.StartDate = dateRange.StartDate.AddMonths(-2);
						break;
				}
				return dateRange;
			}
		}

		#endregion

		#region Future ranges

		/// <summary>
		/// Returns a DateRange representing the next 7 days.
		/// </summary>
		public static DateRange Next7Days
		{
			// Spans eight days, from today through today + 7.
			get { return new DateRange(DateTime.Today, DateTime.Today.AddDays(7)); }
		}

		/// <summary>
		/// Returns a DateRange representing next week, where the week starts on Sunday.
		/// </summary>
		public static DateRange NextWeek()
		{
			return NextWeek(DayOfWeek.Sunday);
		}

		/// <summary>
		/// Returns a DateRange representing next week.
		/// </summary>
		public static DateRange NextWeek(DayOfWeek weekStartDay)
		{
			DateRange result = ThisWeek(weekStartDay);
			result.OffsetDays(7);
			return result;
		}

		/// <summary>
		/// Returns a DateRange representing next month.
		/// </summary>
		public static DateRange NextMonth
		{
			get
			{
				Int32 month;
				Int32 year;
				if (DateTime.Today.Month == 12)
				{
					month = 1;
					year = DateTime.Today.Year + 1;
				}
				else
				{
					DateTime lastMonth = DateTime.Today.AddMonths(1);
					month = lastMonth.Month;
					year = DateTime.Today.Year;
				}

				return new DateRange(new DateTime(year, month, 1), new DateTime(year, month, DateTime.DaysInMonth(year, month)));
			}
		}

		#endregion

		#region Rest-of ranges

		/// <summary>
		/// Returns a DateRange representing the remainder of this week, where the week starts on Sunday.
		/// </summary>
		public static DateRange RemainderOfWeek()
		{
			return RemainderOfWeek(DayOfWeek.Sunday);
		}

		/// <summary>
		/// Returns a DateRange representing the remainder of this week.
		/// </summary>
		public static DateRange RemainderOfWeek(DayOfWeek weekStartDay)
		{
			DateRange result = ThisWeek(weekStartDay);
			result.StartDate = DateTime.Today;
			return result;
		}

		/// <summary>
		/// Returns a DateRange representing the remainder of this month.
		/// </summary>
		public static DateRange RemainderOfMonth
		{
			get
			{
				DateTime nextMonth = DateTime.Today.AddMonths(1);
				// Subtracting the day number of the date one month ahead lands on the last day of
				// this month. For example, on Jan 15 the next month is Feb 15, and stepping back
				// 15 days gives Jan 31.
				return new DateRange(DateTime.Today, nextMonth.AddDays(-nextMonth.Day));
			}
		}

		/// <summary>
		/// Returns a DateRange representing the remainder of this quarter.
		/// </summary>
		public static DateRange RemainderOfQuarter
		{
			get
			{
				DateTime endOfQuarter;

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

		/// <summary>
		/// Returns a DateRange representing the remainder of this year.
		/// </summary>
		public static DateRange RemainderOfYear
		{
			get { return new DateRange(DateTime.Today, new DateTime(DateTime.Today.Year, 12, 31)); }
		}

		#endregion

		/// <summary>
		/// Returns the next occurance of specified day of week
		/// </summary>
		/// <param name="day">The day of week</param>
		/// <returns>The date of the next specified day</returns>
		public static DateTime Next(DayOfWeek day)
		{
			// The week end for a start of day is the day before day. One more day lands on day
			// itself, from 1 to 7 days ahead, so if today is day the result is a week later.
			Int32 daysToAdd = ((Int32)WeekEndDay(day) - (Int32)DateTime.Today.DayOfWeek);
			if (daysToAdd < 0)
			{
				daysToAdd += 7;
			}

			return DateTime.Today.AddDays(daysToAdd + 1);
		}

		public List<DateTime> GetAllDates()
		{
			var result = new List<DateTime>();

			// Inclusive of both ends. It is empty when endDate is before startDate, and
			// time-of-day parts can drop the last day.
			for (DateTime currentDate = startDate; currentDate <= endDate; currentDate = currentDate.AddDays(1))
			{
				result.Add (currentDate);
			}

			return result;
		}
	}
}
