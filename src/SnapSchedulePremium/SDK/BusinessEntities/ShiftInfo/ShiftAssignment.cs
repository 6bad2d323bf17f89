/*
 * Holds one employee's assignment to a shift on a given date, with an optional adjusted start,
 * length and unpaid time that override the shift's own values, plus a list of task assignments.
 * The property setters raise the inherited dirty flag only when a value really changes, and the
 * IsDirty override also reports the shift, employee, reason and skill as changed when any of those
 * are dirty. Each constructor finishes by clearing the flag, so a newly built or loaded object
 * starts unchanged. Clone makes a deep copy that keeps the ID, and CopyNew makes one with ID zero.
 * The computed time properties need the shift to be populated (ID above zero) unless the
 * assignment is adjusted.
 */
using System;
using System.Collections.Generic;

using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.EmployeeInfo;
using TORSATRA.Framework.SDK;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo
{
    public class ShiftAssignment : BaseEntity
    {
        #region Constructors

        /// <summary>
        /// Builds an empty assignment with blank shift, employee, reason and skill objects, so
        /// later property reads do not meet null references. IsDirty is cleared after SetDefaults,
        /// so the new object starts unchanged whatever that call does.
        /// </summary>
        public ShiftAssignment()
        {
            this.id = 0;
            this.shift = new Shift();
            this.employee = new Employee();
            this.date = DateTime.Today;
            this.isOnCall = false;
            this.assignmentReason = new Definition();
            this.skill = new Definition();
            this.isShiftAdjusted = false;
            this.adjustedStartTime = TimeSpan.Zero;
            this.adjustedDuration = 0;
            this.adjustedUnpaidDuration = 0;
            this.notes = String.Empty;
            this.dateCreated = DateTime.Now;
            this.lastUpdated = DateTime.Now;
            this.dBRowVersion = null;
            this.taskAssignments = new List<TaskAssignment>();

            SetDefaults();

            base.IsDirty = false;
        }

        /// <summary>
        /// Stores the given shift, employee, reason and skill references as passed, not copies, so
        /// later changes to those objects show through this assignment. Clone and CopyNew start
        /// from this constructor.
        /// </summary>
        public ShiftAssignment(Shift shift, Employee employee, Definition assignmentReason, Definition skill)
        {
            this.id = 0;
            this.shift = shift;
            this.employee = employee;
            this.date = DateTime.Today;
            this.isOnCall = false;
            this.assignmentReason = assignmentReason;
            this.skill = skill;
            this.isShiftAdjusted = false;
            this.adjustedStartTime = TimeSpan.Zero;
            this.adjustedDuration = 0;
            this.adjustedUnpaidDuration = 0;
            this.notes = String.Empty;
            this.dateCreated = DateTime.Now;
            this.lastUpdated = DateTime.Now;
            this.dBRowVersion = null;
            this.taskAssignments = new List<TaskAssignment>();

            SetDefaults();

            base.IsDirty = false;
        }

        /// <summary>
        /// Chains to the default constructor for the list and defaults, then sets the ID on the
        /// field directly so the dirty flag is not raised.
        /// </summary>
        public ShiftAssignment(int id)
            : this()
        {
            this.id = id;

            base.IsDirty = false;
        }

        /// <summary>
        /// Chains to the default constructor first so the task assignment list exists and
        /// SetDefaults has run, then overwrites every field directly, which bypasses the setters.
        /// The object comes back clean, as if just read from storage.
        /// </summary>
        public ShiftAssignment(int id, Shift shift, Employee employee, DateTime date, bool isOnCall, Definition assignmentReason, Definition skill, bool isShiftAdjusted, TimeSpan adjustedStartTime, int adjustedDuration, int adjustedUnpaidDuration, string notes, DateTime dateCreated, DateTime lastUpdated, byte[] dBRowVersion)
            : this()
        {
            this.id = id;
            this.shift = shift;
            this.employee = employee;
            this.date = date;
            this.isOnCall = isOnCall;
            this.assignmentReason = assignmentReason;
            this.skill = skill;
            this.isShiftAdjusted = isShiftAdjusted;
            this.adjustedStartTime = adjustedStartTime;
            this.adjustedDuration = adjustedDuration;
            this.adjustedUnpaidDuration = adjustedUnpaidDuration;
            this.notes = notes;
            this.dateCreated = dateCreated;
            this.lastUpdated = lastUpdated;
            this.dBRowVersion = dBRowVersion;

            base.IsDirty = false;
        }

        #endregion // Constructors

        #region Methods

        /// <summary>
        /// Makes a deep copy that keeps the same ID and row version. It builds the copy with the
        /// original references and then replaces shift, employee, reason, skill and each task
        /// assignment with their own clones, so editing the copy does not touch this object. The
        /// row version array itself is shared, not copied.
        /// </summary>
        public ShiftAssignment Clone()
        {
            ShiftAssignment newShiftAssignment = new ShiftAssignment(this.shift, this.employee, this.assignmentReason, this.skill);

            newShiftAssignment.ID = this.id;
            newShiftAssignment.Shift = this.shift.Clone();
            newShiftAssignment.Employee = this.employee.Clone();
            newShiftAssignment.Date = this.date;
            newShiftAssignment.IsOnCall = this.isOnCall;
            newShiftAssignment.AssignmentReason = this.assignmentReason.Clone();
            newShiftAssignment.Skill = this.skill.Clone();
            newShiftAssignment.IsShiftAdjusted = this.isShiftAdjusted;
            newShiftAssignment.AdjustedStartTime = this.adjustedStartTime;
            newShiftAssignment.AdjustedDuration = this.adjustedDuration;
            newShiftAssignment.AdjustedUnpaidDuration = this.adjustedUnpaidDuration;
            newShiftAssignment.Notes = this.notes;
            newShiftAssignment.DateCreated = this.dateCreated;
            newShiftAssignment.LastUpdated = this.lastUpdated;
            newShiftAssignment.DBRowVersion = this.dBRowVersion;

            // The list is already empty after construction; clearing it here keeps the loop below
            // from adding tasks on top of existing entries.
            newShiftAssignment.TaskAssignments.Clear();
            foreach (TaskAssignment taskAssignment in this.TaskAssignments)
            {
                newShiftAssignment.TaskAssignments.Add(taskAssignment.Clone());
            }

            // The setters above raised the copy's own dirty flag, so it is cleared before
            // returning; any dirty state reported by the cloned child objects still shows through
            // IsDirty.
            newShiftAssignment.IsDirty = false;

            return newShiftAssignment;
        }

        /// <summary>
        /// Like Clone, but the copy gets ID zero and each task assignment comes from its CopyNew,
        /// so the result and its tasks look like new records while the other values, including
        /// dates and row version, are carried over.
        /// </summary>
        public ShiftAssignment CopyNew()
        {
            ShiftAssignment newShiftAssignment = new ShiftAssignment(this.shift, this.employee, this.assignmentReason, this.skill);

            newShiftAssignment.ID = 0;
            newShiftAssignment.Shift = this.shift.Clone();
            newShiftAssignment.Employee = this.employee.Clone();
            newShiftAssignment.Date = this.date;
            newShiftAssignment.IsOnCall = this.isOnCall;
            newShiftAssignment.AssignmentReason = this.assignmentReason.Clone();
            newShiftAssignment.Skill = this.skill.Clone();
            newShiftAssignment.IsShiftAdjusted = this.isShiftAdjusted;
            newShiftAssignment.AdjustedStartTime = this.adjustedStartTime;
            newShiftAssignment.AdjustedDuration = this.adjustedDuration;
            newShiftAssignment.AdjustedUnpaidDuration = this.adjustedUnpaidDuration;
            newShiftAssignment.Notes = this.notes;
            newShiftAssignment.DateCreated = this.dateCreated;
            newShiftAssignment.LastUpdated = this.lastUpdated;
            newShiftAssignment.DBRowVersion = this.dBRowVersion;

            foreach (TaskAssignment taskAssignment in this.TaskAssignments)
            {
                newShiftAssignment.TaskAssignments.Add(taskAssignment.CopyNew());
            }

            newShiftAssignment.IsDirty = false;

            return newShiftAssignment;
        }
        #endregion // Methods

        #region Properties

        /// <summary>
        /// Every setter below follows the same rule: the dirty flag is raised only when the new
        /// value differs from the stored one, so setting a value to itself leaves the object clean.
        /// </summary>
        public int ID
        {
            get { return this.id; }
            set
            {
                if (this.id != value)
                {
                    this.id = value;
                    base.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// The comparison uses the != operator of Shift, so whether an equal but separate object
        /// counts as a change depends on that type.
        /// </summary>
        public Shift Shift
        {
            get { return this.shift; }
            set
            {
                if (this.shift != value)
                {
                    this.shift = value;
                    base.IsDirty = true;
                }
            }
        }

        public Employee Employee
        {
            get { return this.employee; }
            set
            {
                if (this.employee != value)
                {
                    this.employee = value;
                    base.IsDirty = true;
                }
            }
        }

        public DateTime Date
        {
            get { return this.date; }
            set
            {
                if (this.date != value)
                {
                    this.date = value;
                    base.IsDirty = true;
                }
            }
        }

        public bool IsOnCall
        {
            get { return this.isOnCall; }
            set
            {
                if (this.isOnCall != value)
                {
                    this.isOnCall = value;
                    base.IsDirty = true;
                }
            }
        }

        public Definition AssignmentReason
        {
            get { return this.assignmentReason; }
            set
            {
                if (this.assignmentReason != value)
                {
                    this.assignmentReason = value;
                    base.IsDirty = true;
                }
            }
        }

        public Definition Skill
        {
            get { return this.skill; }
            set
            {
                if (this.skill != value)
                {
                    this.skill = value;
                    base.IsDirty = true;
                }
            }
        }

        public bool IsShiftAdjusted
        {
            get { return this.isShiftAdjusted; }
            set
            {
                if (this.isShiftAdjusted != value)
                {
                    this.isShiftAdjusted = value;
                    base.IsDirty = true;
                }
            }
        }

        public TimeSpan AdjustedStartTime
        {
            get { return this.adjustedStartTime; }
            set
            {
                if (this.adjustedStartTime != value)
                {
                    this.adjustedStartTime = value;
                    base.IsDirty = true;
                }
            }
        }

        public int AdjustedDuration
        {
            get { return this.adjustedDuration; }
            set
            {
                if (this.adjustedDuration != value)
                {
                    this.adjustedDuration = value;
                    base.IsDirty = true;
                }
            }
        }

        public int AdjustedUnpaidDuration
        {
            get { return this.adjustedUnpaidDuration; }
            set
            {
                if (this.adjustedUnpaidDuration != value)
                {
                    this.adjustedUnpaidDuration = value;
                    base.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// String != compares content, so assigning a different instance with the same text does
        /// not mark the object dirty.
        /// </summary>
        public string Notes
        {
            get { return this.notes; }
            set
            {
                if (this.notes != value)
                {
                    this.notes = value;
                    base.IsDirty = true;
                }
            }
        }

        public DateTime DateCreated
        {
            get { return this.dateCreated; }
            set
            {
                if (this.dateCreated != value)
                {
                    this.dateCreated = value;
                    base.IsDirty = true;
                }
            }
        }

        public DateTime LastUpdated
        {
            get { return this.lastUpdated; }
            set
            {
                if (this.lastUpdated != value)
                {
                    this.lastUpdated = value;
                    base.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Arrays have no value equality, so a new array holding the same bytes still counts as a
        /// change and raises the dirty flag.
        /// </summary>
        public byte[] DBRowVersion
        {
            get { return this.dBRowVersion; }
            set
            {
                if (this.dBRowVersion != value)
                {
                    this.dBRowVersion = value;
                    base.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Read-only reference to the live list; callers add and remove items on it directly, and
        /// those changes do not raise the dirty flag.
        /// </summary>
        public List<TaskAssignment> TaskAssignments
        {
            get { return this.taskAssignments; }
        }

        /// <summary>
        /// Combines this object's own flag with the flags of shift, employee, reason and skill,
        /// skipping any that are null. The task assignment list is not part of this check.
        /// Assigning IsDirty still reaches the base setter, which resets only this object's own
        /// flag.
        /// </summary>
        public override bool IsDirty
        {
            get
            {
                bool result = base.IsDirty;

                result |= (this.shift != null) && (this.shift.IsDirty);
                result |= (this.employee != null) && (this.employee.IsDirty);
                result |= (this.assignmentReason != null) && (this.assignmentReason.IsDirty);
                result |= (this.skill != null) && (this.skill.IsDirty);

                return result;
            }
        }

        #endregion // Properties

        #region Overridden Methods

        /// <summary>
        /// Produces "shift, employee, date", using the current culture's short date format; a null
        /// shift or employee formats as an empty string.
        /// </summary>
        public override string ToString()
        {
            string description = string.Empty;

            description += string.Format("{0}", this.shift);
            description += string.Format(", {0}", this.employee);
            description += string.Format(", {0}", this.date.ToShortDateString());

            return description;
        }

        #endregion // Overridden Methods

        #region Additional Properties

        /// <summary>
        /// Returns the adjusted start when the assignment is adjusted, otherwise the shift's start.
        /// If the shift has no positive ID it calls ArgumentValidation.Fail, and should that call
        /// return, the result is zero.
        /// </summary>
        public TimeSpan StartTime
        {
            get
            {
                if (this.isShiftAdjusted)
                {
                    return this.adjustedStartTime;
                }
                else
                {
                    if (this.shift.ID > 0)
                    {
                        return this.shift.StartTime;
                    }
                    else
                    {
                        ArgumentValidation.Fail("Shift data has not been populated for the shift assignment record.");
                        return new TimeSpan(0);
                    }
                }
            }
        }

        public TimeSpan EndTime
        {
            get
            {
                if (this.isShiftAdjusted)
                {
                    // Adds the adjusted duration in minutes to the adjusted start: 08:00 with 510
                    // minutes gives 16:30. TimeSpan does not wrap at midnight, so 22:00 plus 480
                    // minutes gives one day and six hours.
                    return this.adjustedStartTime.Add(new TimeSpan(0, this.adjustedDuration, 0));
                }
                else
                {
                    if (this.shift.ID > 0)
                    {
                        return this.shift.EndTime;
                    }
                    else
                    {
                        ArgumentValidation.Fail("Shift data has not been populated for the shift assignment record.");
                        return new TimeSpan(0);
                    }
                }
            }
        }

        /// <summary>
        /// Length in minutes, taken from the adjustment or the shift, with the same populated-shift
        /// check as StartTime.
        /// </summary>
        public int Duration
        {
            get
            {
                if (this.isShiftAdjusted)
                {
                    return this.adjustedDuration;
                }
                else
                {
                    if (this.shift.ID > 0)
                    {
                        return this.shift.Duration;
                    }
                    else
                    {
                        ArgumentValidation.Fail("Shift data has not been populated for the shift assignment record.");
                        return 0;
                    }
                }
            }
        }

        /// <summary>
        /// Unpaid minutes, chosen the same way as Duration.
        /// </summary>
        public int UnpaidDuration
        {
            get
            {
                if (this.isShiftAdjusted)
                {
                    return this.adjustedUnpaidDuration;
                }
                else
                {
                    if (this.shift.ID > 0)
                    {
                        return this.shift.UnpaidDuration;
                    }
                    else
                    {
                        ArgumentValidation.Fail("Shift data has not been populated for the shift assignment record.");
                        return 0;
                    }
                }
            }
        }

        /// <summary>
        /// Paid minutes for a regular assignment; an on-call assignment always gives zero here and
        /// reports its time through PaidOnCallDuration instead, so the two never both return a
        /// nonzero value.
        /// </summary>
        public int PaidDuration
        {
            get
            {
                if (this.isOnCall == true)
                {
                    return 0;
                }
                else
                {
                    if (this.isShiftAdjusted)
                    {
                        // Example: an adjusted length of 510 minutes with 30 unpaid gives 480 paid
                        // minutes. No check keeps the result from going below zero.
                        return this.adjustedDuration - this.adjustedUnpaidDuration;
                    }
                    else
                    {
                        if (this.shift.ID > 0)
                        {
                            return this.shift.PaidDuration;
                        }
                        else
                        {
                            ArgumentValidation.Fail("Shift data has not been populated for the shift assignment record.");
                            return 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of PaidDuration: returns the same paid-minute figure, but only when the
        /// assignment is on call, and zero otherwise.
        /// </summary>
        public int PaidOnCallDuration
        {
            get
            {
                if (this.isOnCall == false)
                {
                    return 0;
                }
                else
                {
                    if (this.isShiftAdjusted)
                    {
                        return this.adjustedDuration - this.adjustedUnpaidDuration;
                    }
                    else
                    {
                        if (this.shift.ID > 0)
                        {
                            return this.shift.PaidDuration;
                        }
                        else
                        {
                            ArgumentValidation.Fail("Shift data has not been populated for the shift assignment record.");
                            return 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True only when the assignment is adjusted and its start differs from the shift's start;
        /// because StartTime already yields the adjusted start in that case, this compares adjusted
        /// against scheduled. The shift must be populated even when the assignment is not adjusted.
        /// </summary>
        public bool IsShiftAdjustedStartTime
        {
            get
            {
                if (this.shift.ID > 0)
                {
                    return this.isShiftAdjusted && (this.StartTime != this.shift.StartTime);
                }
                else
                {
                    ArgumentValidation.Fail("Shift data has not been populated for the shift assignment record.");
                    return false;
                }
            }
        }

        /// <summary>
        /// Same test for the end, comparing the end computed from the adjusted start and length
        /// with the shift's own end.
        /// </summary>
        public bool IsShiftAdjustedEndTime
        {
            get
            {
                if (this.shift.ID > 0)
                {
                    return this.isShiftAdjusted && (this.EndTime != this.shift.EndTime);
                }
                else
                {
                    ArgumentValidation.Fail("Shift data has not been populated for the shift assignment record.");
                    return false;
                }
            }
        }

        /// <summary>
        /// Same test for paid minutes. PaidDuration is zero for on-call assignments, so an adjusted
        /// on-call assignment is reported as changed whenever the shift's paid duration is not
        /// zero.
        /// </summary>
        public bool IsShiftAdjustedPaidDuration
        {
            get
            {
                if (this.shift.ID > 0)
                {
                    return this.isShiftAdjusted && (this.PaidDuration != this.shift.PaidDuration);
                }
                else
                {
                    ArgumentValidation.Fail("Shift data has not been populated for the shift assignment record.");
                    return false;
                }
            }
        }

        /// <summary>
        /// Moves the assignment date by the shift's offset in minutes and drops the time of day.
        /// From a date at midnight, an offset of -120 gives the previous day, 600 keeps the same
        /// day and 1500 gives the next day. If the shift is not populated and Fail returns, the
        /// date is returned unchanged, including any time part it holds.
        /// </summary>
        public DateTime AssociationDate
        {
            get
            {
                DateTime d = this.date;
                if (this.shift.ID > 0)
                {
                    d = d.AddMinutes(this.shift.AssociationDateOffset);
                    d = d.Date;
                }
                else
                {
                    ArgumentValidation.Fail("Shift data has not been populated for the shift assignment record.");
                }

                return d;
            }
        }

        #endregion // Additional Properties

        #region Additional Methods

        /// <summary>
        /// Linear scan over the task assignments that stops at the first one whose ID matches; an
        /// ID of zero can match copies made by CopyNew.
        /// </summary>
        public bool ContainsTaskAssignmentID(int taskAssignmentID)
        {
            foreach (TaskAssignment taskAssignment in this.taskAssignments)
            {
                if (taskAssignment.ID == taskAssignmentID)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Like ContainsTaskAssignmentID but matches on the ID of each entry's task, so every task
        /// assignment must have a non-null Task.
        /// </summary>
        public bool ContainsTaskID(int taskID)
        {
            foreach (TaskAssignment taskAssignment in this.taskAssignments)
            {
                if (taskAssignment.Task.ID == taskID)
                {
                    return true;
                }
            }

            return false;
        }

        #endregion // Additional Methods

        #region Members

        /// <summary>
        /// Backing fields; the constructors set all of them, so the inline initializers below are
        /// overwritten during construction.
        /// </summary>
        private int id;
        private Shift shift;
        private Employee employee;
        private DateTime date = DateTime.Today;
        private bool isOnCall;
        private Definition assignmentReason;
        private Definition skill;
        private bool isShiftAdjusted;
        private TimeSpan adjustedStartTime = TimeSpan.Zero;
        private int adjustedDuration;
        private int adjustedUnpaidDuration;
        private string notes = string.Empty;
        private DateTime dateCreated = DateTime.Now;
        private DateTime lastUpdated = DateTime.Now;
        private byte[] dBRowVersion;

        /// <summary>
        /// Created by the constructors and never replaced, so the reference returned by
        /// TaskAssignments stays valid for the object's lifetime.
        /// </summary>
        private List<TaskAssignment> taskAssignments;

        #endregion // Members
    }
}
