using System;
using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.EmployeeInfo;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo
{
    #region TaskAssignment
    public class TaskAssignment : BaseEntity
    {
        private int id;
        private int shiftAssignmentID;
        private Task task;
        private TimeSpan startTime = TimeSpan.Zero;
        private string notes = String.Empty;
        private int duration;
        private int dateOffset;
        private byte[] dBRowVersion;

        /// <summary>
        /// Duration counts minutes, so a start of 09:00 with Duration 90 ends at 10:30. The result
        /// can pass 24:00, and DateOffset is not added here.
        /// </summary>
        public TimeSpan EndTime
        {
            get
            {
                // new TimeSpan(0, duration, 0) reads duration as minutes. A negative duration
                // gives an end before the start.
                return startTime.Add(new TimeSpan(0,duration,0));
            }
        }

        /// <summary>
        /// Converts through Formatter in both directions. The setter goes through Duration so that
        /// a real change marks the entity dirty.
        /// </summary>
        public TimeSpan DurationTimeSpan
        {
            get 
            {
                return Formatter.DurationToTimeSpan(duration);
            }
            set
            {
                Duration = Formatter.TimeSpanToDuration(value);
            }
        }

        /// <summary>
        /// Built fresh on every read from the current start and end, so changing it does not change
        /// this assignment.
        /// </summary>
        public TimeRange TimeRange
        {
            get
            {
                return new TimeRange(startTime, this.EndTime);
            }
        }
        public TaskAssignment() 
		{
            id = 0;
            shiftAssignmentID = 0;
            task = new Task();
            startTime = TimeSpan.Zero;
            duration = 0;
            dateOffset = 0;
            notes = String.Empty;
            dBRowVersion = null;

            // Defaults are applied after the fields are set.
            SetDefaults();

            // Cleared last so a newly built object reports no unsaved changes, whatever
            // SetDefaults touched.
            this.IsDirty = false;
		}
		public TaskAssignment(Task task) 
		{
            id = 0;
            shiftAssignmentID = 0;
            this.task = task;
            startTime = TimeSpan.Zero;
            duration = 0;
            dateOffset = 0;
            notes = String.Empty;
            dBRowVersion = null;

            SetDefaults();

            this.IsDirty = false;
		}
		/// <summary>
		/// Chains to the parameterless constructor for defaults, then sets the key and clears dirty
		/// again.
		/// </summary>
		public TaskAssignment(int id) : this()
		{
            this.id = id;
            this.IsDirty = false;
		}
        /// <summary>
        /// Chains to this() first, so SetDefaults runs before the given values overwrite the
        /// fields.
        /// </summary>
        public TaskAssignment(
            int id,
            int shiftAssignmentID,
            Task task,
            TimeSpan startTime,
            int duration,
            int dateOffset,
            String notes,
            byte[] dBRowVersion) : this()
        {
            this.id = id;
            this.shiftAssignmentID = shiftAssignmentID;
            this.task = task;
            this.startTime = startTime;
            this.duration = duration;
            this.dateOffset = dateOffset;
            this.notes = notes;
            this.dBRowVersion = dBRowVersion;

            this.IsDirty = false;
        }

        /// <summary>
        /// Copies the persisted identity too, so the copy stands for the same stored row.
        /// </summary>
        public TaskAssignment Clone()
        {
            TaskAssignment clone = new TaskAssignment(this.task);

            clone.ID = this.id;
            clone.ShiftAssignmentID = this.shiftAssignmentID;
            // Replaces the Task passed to the constructor with a copy, so edits to the clone's
            // Task do not reach this instance's Task.
            clone.Task = this.task.Clone();
            clone.StartTime = this.startTime;
            clone.Duration = this.duration;
            clone.DateOffset = this.dateOffset;
            clone.Notes = this.notes;
            // The row version array is shared by reference, not copied.
            clone.DBRowVersion = this.dBRowVersion;

            // The property setters above marked the clone dirty, so the flag is reset. The
            // overridden IsDirty can still report true if the cloned Task reports itself dirty.
            clone.IsDirty = false;
            return clone;
        }

        /// <summary>
        /// Same as Clone except that ID is 0, so the copy has no key of its own.
        /// </summary>
        public TaskAssignment CopyNew()
        {
            TaskAssignment clone = new TaskAssignment(this.task);

            clone.ID = 0;
            clone.ShiftAssignmentID = this.shiftAssignmentID;
            clone.Task = this.task.Clone();
            clone.StartTime = this.startTime;
            clone.Duration = this.duration;
            clone.DateOffset = this.dateOffset;
            clone.Notes = this.notes;
            clone.DBRowVersion = this.dBRowVersion;

            clone.IsDirty = false;
            return clone;
        }

        /// <summary>
        /// Each setter below marks the entity dirty only when the value actually changes. Assigning
        /// the same value leaves the flag untouched.
        /// </summary>
        public int ID
        {
            get
            {
                return id;
            }
            set
            {
                if (id != value)
                {
                    id = value;
                    IsDirty = true;
                }
            }
        }

        public int ShiftAssignmentID
        {
            get
            {
                return shiftAssignmentID;
            }
            set
            {
                if (shiftAssignmentID != value)
                {
                    shiftAssignmentID = value;
                    IsDirty = true;
                }
            }
        }

        public Task Task
        {
            get
            {
                return task;
            }
            set
            {
                if (task != value)
                {
                    task = value;
                    IsDirty = true;
                }
            }
        }

        public TimeSpan StartTime
        {
            get
            {
                return startTime;
            }
            set
            {
                if (startTime != value)
                {
                    startTime = value;
                    IsDirty = true;
                }
            }
        }

        public int Duration
        {
            get
            {
                return duration;
            }
            set
            {
                if (duration != value)
                {
                    duration = value;
                    IsDirty = true;
                }
            }
        }

        public int DateOffset
        {
            get
            {
                return dateOffset;
            }
            set
            {
                if (dateOffset != value)
                {
                    dateOffset = value;
                    IsDirty = true;
                }
            }
        }

        public String Notes
        {
            get
            {
                return notes;
            }
            set
            {
                // String != compares contents, so an equal string in a new instance is not a
                // change.
                if (notes != value)
                {
                    notes = value;
                    IsDirty = true;
                }
            }
        }

        public byte[] DBRowVersion
        {
            get
            {
                return dBRowVersion;
            }
            set
            {
                // Arrays compare by reference here, so a new array with the same bytes still
                // counts as a change.
                if (dBRowVersion != value)
                {
                    dBRowVersion = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Dirty if this entity or its Task has unsaved changes. A null Task counts as clean.
        /// </summary>
        public override bool IsDirty
        {
            get
            {
                bool b = base.IsDirty;
                b |= (task != null && task.IsDirty);
                return b;
            }
        }

        public override string ToString()
        {
            String s = String.Empty;

            return s;
        }
    }
    #endregion

    #region PunchShiftAssignment
    /// <summary>
    /// Pairs a planned shift with a clock-in record. Either side may be null.
    /// </summary>
    public class PunchShiftAssignment
    {
        public Punch Punch;
        public ShiftAssignment ShiftAssignment;

        /// <summary>
        /// Holds when at least one side is present. Without either, the members below return null,
        /// MinValue, MaxValue or 0.
        /// </summary>
        public Boolean IsValid
        {
            get { return (ShiftAssignment != null || Punch != null); }
        }

        public Shift Shift
        {
            // The planned assignment takes precedence, and the punch's values are used only when
            // there is no assignment.
            get 
            {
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
                // The punch branch reads Punch.Shift without a null check.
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

        /// <summary>
        /// Date plus time of day. An EndTime past 24:00 yields a DateTime on the next calendar day,
        /// for example date 1st + 26:00 gives the 2nd at 02:00.
        /// </summary>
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

        /// <summary>
        /// Earliest of the planned start and the punch's own earliest time, for example a planned
        /// 09:00 and a clock-in at 08:50 give 08:50. Returns DateTime.MaxValue when both sides are
        /// null.
        /// </summary>
        public DateTime EarliestStartDateTime
        {
            get
            {
                DateTime earliest = DateTime.MaxValue;

                if (ShiftAssignment != null)
                    if (ShiftAssignment.Date.Add(ShiftAssignment.StartTime) < earliest)
                        earliest = ShiftAssignment.Date.Add(ShiftAssignment.StartTime);

                if (Punch != null)
                {
                    DateTime earliestPunch = Punch.EarliestDateTime;
                    if (earliestPunch < earliest)
                        earliest = earliestPunch;
                }

                return earliest;
            }
        }

        /// <summary>
        /// Latest of the planned end and the punch's latest time. Returns DateTime.MinValue when
        /// both sides are null.
        /// </summary>
        public DateTime LatestEndDateTime
        {
            get
            {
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
