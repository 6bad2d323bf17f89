/*
 * Pairs a punch with a shift assignment and gives one view of the shift, employee, date, times and
 * durations. Each single-value property reads the shift assignment first, falls back to the punch
 * (its Shift and SnapshotAssignmentDate), and returns a sentinel when both fields are null.
 * EarliestStartDateTime and LatestEndDateTime instead look at both sides and take the wider bound.
 * Both fields are public and can change at any time, and every getter recomputes from them.
 */
using System;
using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.EmployeeInfo;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo
{
    #region PunchShiftAssignment
    public class PunchShiftAssignment
    {
        /// <summary>
        /// Either field may be null; IsValid reports whether at least one is set.
        /// </summary>
        public Punch Punch;
        public ShiftAssignment ShiftAssignment;

        public Boolean IsValid
        {
            get { return (ShiftAssignment != null || Punch != null); }
        }

        public Shift Shift
        {
            get 
            {
                // The assignment wins whenever it is set, so a punch's own Shift is only seen when
                // ShiftAssignment is null.
                if (ShiftAssignment != null)
                    return ShiftAssignment.Shift;
                else if (Punch != null)
                    return Punch.Shift;
                else
                    return null;
            }
        }

        public Employee Employee
        {
            get
            {
                if (ShiftAssignment != null)
                    return ShiftAssignment.Employee;
                else if (Punch != null)
                    return Punch.Employee;
                else
                    return null;
            }
        }

        public DateTime Date
        {
            get
            {
                // A punch falls back to its SnapshotAssignmentDate rather than a date of its
                // shift; with neither side set the result is DateTime.MinValue, the same sentinel
                // StartDateTime and EndDateTime return.
                if (ShiftAssignment != null)
                    return ShiftAssignment.Date;
                else if (Punch != null)
                    return Punch.SnapshotAssignmentDate;
                else
                    return DateTime.MinValue;
            }
        }

        public TimeSpan StartTime
        {
            get
            {
                // The punch branch reads Punch.Shift.StartTime, so a lone punch must have a Shift
                // or this throws NullReferenceException; with neither side set the sentinel is
                // TimeSpan.MinValue.
                if (ShiftAssignment != null)
                    return ShiftAssignment.StartTime;
                else if (Punch != null)
                    return Punch.Shift.StartTime;
                else
                    return TimeSpan.MinValue;
            }
        }

        public TimeSpan EndTime
        {
            get
            {
                if (ShiftAssignment != null)
                    return ShiftAssignment.EndTime;
                else if (Punch != null)
                    return Punch.Shift.EndTime;
                else
                    return TimeSpan.MinValue;
            }
        }

        public DateTime StartDateTime
        {
            get
            {
                if (ShiftAssignment != null)
                    return ShiftAssignment.Date.Add(ShiftAssignment.StartTime);
                else if (Punch != null)
                    return Punch.SnapshotAssignmentDate.Add(Punch.Shift.StartTime);
                else
                    return DateTime.MinValue;
            }
        }

        public DateTime EndDateTime
        {
            get
            {
                if (ShiftAssignment != null)
                    return ShiftAssignment.Date.Add(ShiftAssignment.EndTime);
                else if (Punch != null)
                    return Punch.SnapshotAssignmentDate.Add(Punch.Shift.EndTime);
                else
                    return DateTime.MinValue;
            }
        }

        public int Duration
        {
            get
            {
                if (ShiftAssignment != null)
                    return ShiftAssignment.Duration;
                else if (Punch != null)
                    return Punch.Shift.Duration;
                else
                    return 0;
            }
        }

        public int PaidDuration
        {
            get
            {
                if (ShiftAssignment != null)
                    return ShiftAssignment.PaidDuration;
                else if (Punch != null)
                    return Punch.Shift.PaidDuration;
                else
                    return 0;
            }
        }

        public DateTime EarliestStartDateTime
        {
            get
            {
                // Starts at DateTime.MaxValue so any real value is smaller; when both fields are
                // null that MaxValue is returned unchanged.
                DateTime earliest = DateTime.MaxValue;

                if (ShiftAssignment != null)
                    if (ShiftAssignment.Date.Add(ShiftAssignment.StartTime) < earliest)
                        earliest = ShiftAssignment.Date.Add(ShiftAssignment.StartTime);

                if (Punch != null)
                {
                    // The punch contributes its own EarliestDateTime, not its shift's start, so an
                    // early punch can widen the range: an assignment starting at 09:00 and a punch
                    // at 08:50 give 08:50.
                    DateTime earliestPunch = Punch.EarliestDateTime;
                    if (earliestPunch < earliest)
                        earliest = earliestPunch;
                }

                return earliest;
            }
        }

        public DateTime LatestEndDateTime
        {
            get
            {
                // Mirror of EarliestStartDateTime: starts at DateTime.MinValue, which is returned
                // when both fields are null; an assignment ending at 17:00 and a punch at 17:20
                // give 17:20.
                DateTime latest = DateTime.MinValue;

                if (ShiftAssignment != null)
                    if (ShiftAssignment.Date.Add(ShiftAssignment.EndTime) > latest)
                        latest = ShiftAssignment.Date.Add(ShiftAssignment.EndTime);

                if (Punch != null)
                {
                    DateTime latestPunch = Punch.LatestDateTime;
                    if (latestPunch > latest)
                        latest = latestPunch;
                }

                return latest;
            }
        }
    }
    #endregion
}
