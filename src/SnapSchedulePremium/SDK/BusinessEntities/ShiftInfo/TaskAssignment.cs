/*
 * Holds one task placed inside a shift assignment, with its start time, a duration in minutes, a
 * date offset, notes and a row-version byte array. The end time and time range are computed from
 * the start time and duration. Each setter writes its field and raises the dirty flag only when
 * the value changes. Constructors write fields directly and then clear the flag. The dirty state
 * also reports true when the held task is dirty, and Clone and CopyNew each build a copy holding
 * the result of task.Clone().
 */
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
        /// <summary>
        /// Length in minutes, as EndTime reads it.
        /// </summary>
        private int duration;
        private int dateOffset;
        private byte[] dBRowVersion;

        public TimeSpan EndTime
        {
            get
            {
                // Adds duration as minutes, so a start of 08:30 with a duration of 90 gives 10:00.
                // TimeSpan does not wrap at 24 hours, so a start of 23:00 with 120 gives 1.01:00.
                return startTime.Add(new TimeSpan(0,duration,0));
            }
        }

        public TimeSpan DurationTimeSpan
        {
            get 
            {
                return Formatter.DurationToTimeSpan(duration);
            }
            set
            {
                // Goes through Duration rather than the field, so the dirty flag is raised only on
                // an actual change.
                Duration = Formatter.TimeSpanToDuration(value);
            }
        }

        public TimeRange TimeRange
        {
            get
            {
                // Built anew on each read, so it reflects the current start time and duration.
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

            // SetDefaults runs after the fields are reset and before the flag is cleared, so
            // whatever it changes is not left marked as an edit by the base flag.
            SetDefaults();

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
		/// Chains to the parameterless constructor, so a new empty Task and the defaults are in
		/// place before the ID is stored.
		/// </summary>
		public TaskAssignment(int id) : this()
		{
            this.id = id;
            this.IsDirty = false;
		}
        /// <summary>
        /// After this() has run, assigns the fields directly instead of through the setters,
        /// replacing the default Task with the one passed in.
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

        public TaskAssignment Clone()
        {
            // The task passed here is replaced below by the result of task.Clone(). The
            // row-version array is assigned by reference, so the original and the copy hold the
            // same array.
            TaskAssignment clone = new TaskAssignment(this.task);

            clone.ID = this.id;
            clone.ShiftAssignmentID = this.shiftAssignmentID;
            clone.Task = this.task.Clone();
            clone.StartTime = this.startTime;
            clone.Duration = this.duration;
            clone.DateOffset = this.dateOffset;
            clone.Notes = this.notes;
            clone.DBRowVersion = this.dBRowVersion;

            // The setters above raise the flag, so it is cleared last. The getter still reports
            // true if the held task is dirty.
            clone.IsDirty = false;
            return clone;
        }

        public TaskAssignment CopyNew()
        {
            TaskAssignment clone = new TaskAssignment(this.task);

            // This line is the only difference from Clone. ID 0 is also the value the constructors
            // give by default.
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

        public int ID
        {
            get
            {
                return id;
            }
            set
            {
                // Every setter in this class follows this pattern, so assigning the value already
                // held leaves the entity clean.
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
                // String comparison is by value, so an equal string does not mark the entity
                // dirty.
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
                // For arrays, != compares references, so assigning a different array with the same
                // bytes still marks the entity dirty.
                if (dBRowVersion != value)
                {
                    dBRowVersion = value;
                    IsDirty = true;
                }
            }
        }

        public override bool IsDirty
        {
            get
            {
                bool b = base.IsDirty;
                // Combines the base flag with the task's flag, so an edit to the task alone makes
                // this assignment report dirty. A null task adds nothing.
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
}
