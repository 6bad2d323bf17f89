using System;

namespace TORSATRA.Framework
{
	/// <summary>
	/// Represents a range of time of day.  This is being used as oppsed to either DateTime or TimeSpan
	/// because the intent for this class is that it is ALWAYS a time value and NEVER a date.  The use
	/// of either of the other two types would allow a date to be accidentally included.
	/// </summary>
	internal sealed class TimeRange
	{
		private TimeSpan startTime;
		private TimeSpan endTime;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="startTime">Starting time.</param>
		/// <param name="endTime">Ending time.</param>
		public TimeRange(TimeSpan startTime, TimeSpan endTime)
		{
			this.startTime = startTime;
			this.endTime = endTime;

			return;
		}

		public TimeSpan StartTime
		{
			get
			{
				return this.startTime;
			}

			set
			{
				this.startTime = value;
			}
		}

		public TimeSpan EndTime
		{
			get
			{
				return this.endTime;
			}

			set
			{
				this.endTime = value;
			}
		}

		/// <summary>
		/// Determine whether the time range contains a certain time.
		/// </summary>
		/// <param name="time">Time to check against.</param>
		/// <returns>True if it is contained, otherwise false.</returns>
		public bool Contains(TimeSpan time)
		{
			// The range is half-open: the start is included and the end is excluded. For example,
			// 8:00 to 17:00 contains 8:00 but not 17:00.
			return (time >= this.startTime && time < this.endTime);
		}

		/// <summary>
		/// Determines whether the time range is contiaed in a specific other time range.
		/// </summary>
		/// <param name="timeRange">Time ranget o test against.</param>
		/// <returns>True if it is contained, otherwise false.</returns>
		public bool Contains(TimeRange timeRange)
		{
			// The other range's start must lie in [start, end), and its end in [start, end].
			return (timeRange.StartTime >= this.startTime && timeRange.StartTime < this.endTime && timeRange.EndTime >= this.startTime && timeRange.endTime <= this.endTime);
		}

		/// <summary>
		/// Determine if this time range intersects with another time range.
		/// </summary>
		public bool Intersects(TimeRange b)
		{
			// The three cases are: b starts inside this range, b ends inside this range, or this
			// range lies inside b. Ranges that only touch do not intersect, so 8:00 to 12:00 and
			// 12:00 to 13:00 give false.
			return ((this.startTime <= b.StartTime && this.endTime > b.StartTime) ||
				(this.startTime < b.EndTime && this.endTime >= b.EndTime) || 
				(this.startTime >= b.StartTime && this.endTime <= b.EndTime));
		}

		/// <summary>
		/// Each access returns a new instance, so callers can change the result without affecting
		/// later calls.
		/// </summary>
		public static TimeRange WorkDay
		{
			get
			{
				return new TimeRange(new TimeSpan(8, 0, 0), new TimeSpan(17, 0, 0));
			}
		}

		public static TimeRange EarlyMorning
		{
			get
			{
				return new TimeRange(new TimeSpan(6, 0, 0), new TimeSpan(9, 0, 0));
			}
		}

		public static TimeRange Morning
		{
			get
			{
				return new TimeRange(new TimeSpan(7, 0, 0), new TimeSpan(12, 0, 0));
			}
		}

		public static TimeRange MidMorning
		{
			get
			{
				return new TimeRange(new TimeSpan(10, 0, 0), new TimeSpan(12, 0, 0));
			}
		}

		public static TimeRange Lunchtime
		{
			get
			{
				return new TimeRange(new TimeSpan(11, 0, 0), new TimeSpan(13, 0, 0));
			}
		}

		public static TimeRange Afternoon
		{
			get
			{
				return new TimeRange(new TimeSpan(12, 0, 0), new TimeSpan(17, 0, 0));
			}
		}

		public static TimeRange LateAfternoon
		{
			get
			{
				return new TimeRange(new TimeSpan(15, 0, 0), new TimeSpan(18, 0, 0));
			}
		}

		public static TimeRange Evening
		{
			get
			{
				return new TimeRange(new TimeSpan(18, 0, 0), new TimeSpan(21, 0, 0));
			}
		}

		public static TimeSpan Min(TimeSpan a, TimeSpan b)
		{
			return ((a < b) ? a : b);
		}
			
		public static TimeSpan Max(TimeSpan a, TimeSpan b)
		{
			return ((a > b) ? a : b);
		}
		
		/// <summary>
		/// Fractional minutes are truncated toward zero. An end earlier than the start gives a
		/// negative value, for example 17:00 to 8:00 gives -540.
		/// </summary>
		public int DurationMinutes
		{
			get
			{
				return (int) this.endTime.Subtract(this.startTime).TotalMinutes;
			}
		}

		/// <summary>
		/// Add some amount of time to shift the overall time range.
		/// </summary>
		public void Offset(TimeSpan timeSpan)
		{
			// Nothing wraps the times at 24 hours. For example, shifting 22:00 to 23:00 by 2 hours
			// gives 24:00 to 25:00.
			this.startTime = this.startTime.Add(timeSpan);
			this.endTime = this.endTime.Add(timeSpan);
		}
	}
}
