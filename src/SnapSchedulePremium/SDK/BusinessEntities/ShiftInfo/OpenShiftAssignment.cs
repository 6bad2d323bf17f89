/*
 * Models one open slot within a shift: the position, skill and reason it needs, how many workers
 * are required, and the bids employees have placed on it. While the adjusted flag is off, start,
 * end and durations come from the owning Shift, and those getters call ArgumentValidation.Fail
 * when that Shift's ID is not above zero. Bid counts skip bids marked for deletion and feed the
 * still-needed and closed calculations. IsDirty combines this object's flag with the flags of the
 * shift and the three definitions, but never looks at the bid list.
 */
using System;
using System.Collections.Generic;
using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo
{
    /// <summary>
    /// Represents a single open shift assignment within a shift.  It defines what types of workers are
    /// required to work this shift.  Any number of employees can bid on each open shift.  
    ///
    /// An open shift inherits most of it's info from the Shift that contains it.  There are a few
    /// fields that can be (optionally) adjusted if the entire shift didn't start and end on the times
    /// scheduled.  The open shift assignment can either start later or end earlier than the shift to which
    /// it belongs.
    /// </summary>
    public class OpenShiftAssignment : BaseEntity
    {
        #region Private Fields

        private int    id;
        private bool   isActive = true;
        private Shift  shift;
        private Definition position;
        private Definition skill;
        private Definition assignmentReason;
        /// <summary>
        /// Kept as a double but truncated toward zero by an int cast wherever counts are computed,
        /// so 2.9 acts as 2.
        /// </summary>
        private double requiredCount;
        private DateTime  date = DateTime.Today;
        private bool   isOnCall;
        private bool   isShiftAdjusted;
        private TimeSpan     adjustedStartTime = TimeSpan.Zero;
        /// <summary>
        /// Minutes: EndTime adds it as a TimeSpan of that many minutes and PaidDuration subtracts
        /// adjustedUnpaidDuration from it, so both share that unit. The adjusted fields are read
        /// only while isShiftAdjusted is true.
        /// </summary>
        private int    adjustedDuration;
        private int    adjustedUnpaidDuration;
        private string notes = String.Empty;
        private DateTime  dateCreated = DateTime.Now;
        private DateTime  lastUpdated = DateTime.Now;
        // This is required for database concurrency handling.
        private byte[] dBRowVersion;
        
        /// <summary>
        /// Created in every constructor and exposed without a setter, so callers add and remove
        /// bids in place; such changes do not affect IsDirty.
        /// </summary>
        private List<OpenShiftAssignmentBid> openShiftAssignmentBids;

        #endregion

        #region Constructors

        /// <summary>
        /// Builds an empty Shift and empty definitions so a new assignment holds non-null
        /// references; the dirty flag is cleared after SetDefaults so it starts unchanged.
        /// </summary>
        public OpenShiftAssignment()
        {
            id = 0;
            isActive = true;
            shift = new Shift();
            position = new Definition();
            skill = new Definition();
            assignmentReason = new Definition();
            requiredCount = 0;
            date = DateTime.Today;
            isOnCall = false;
            isShiftAdjusted = false;
            adjustedStartTime = TimeSpan.Zero;
            adjustedDuration = 0;
            adjustedUnpaidDuration = 0;
            notes = String.Empty;
            dateCreated = DateTime.Now;
            lastUpdated = DateTime.Now;
            dBRowVersion = null;
            openShiftAssignmentBids = new List<OpenShiftAssignmentBid>();
            SetDefaults();
            IsDirty = false;
        }

        /// <summary>
        /// Keeps the passed objects by reference. Clone and CopyNew call Clone on all four, and the
        /// calculated properties read the shift, so none of them may be null.
        /// </summary>
        public OpenShiftAssignment(Shift shift, Definition position, Definition skill,
            Definition assignmentReason)
        {
            id = 0;
            isActive = true;
            this.shift = shift;
            this.position = position;
            this.skill = skill;
            this.assignmentReason = assignmentReason;
            requiredCount = 0;
            date = DateTime.Today;
            isOnCall = false;
            isShiftAdjusted = false;
            adjustedStartTime = TimeSpan.Zero;
            adjustedDuration = 0;
            adjustedUnpaidDuration = 0;
            notes = String.Empty;
            dateCreated = DateTime.Now;
            lastUpdated = DateTime.Now;
            dBRowVersion = null;
            openShiftAssignmentBids = new List<OpenShiftAssignmentBid>();
            SetDefaults();
            IsDirty = false;
        }

        /// <summary>
        /// Chains to the parameterless constructor, then writes the ID straight to the field and
        /// clears the flag again.
        /// </summary>
        public OpenShiftAssignment(int id)
            : this()
        {
            this.id = id;
            IsDirty = false;
        }

        /// <summary>
        /// Chains to this() so the bid list exists; bids are not part of this constructor and must
        /// be added afterwards through OpenShiftAssignmentBids.
        /// </summary>
        public OpenShiftAssignment(int id, bool isActive, Shift shift, 
            Definition position, Definition skill,
            Definition assignmentReason, double requiredCount, DateTime date,
            bool isOnCall, bool isShiftAdjusted,  
            TimeSpan adjustedStartTime, 
            int adjustedDuration, int adjustedUnpaidDuration, string notes, DateTime dateCreated, 
            DateTime lastUpdated, byte[] dBRowVersion)
            : this()
        {
            this.id = id;
            this.isActive = isActive;
            this.shift = shift;
            this.position = position;
            this.skill = skill;
            this.assignmentReason = assignmentReason;
            this.requiredCount = requiredCount;
            this.date = date;
            this.isOnCall = isOnCall;
            this.isShiftAdjusted = isShiftAdjusted;
            this.adjustedStartTime = adjustedStartTime;
            this.adjustedDuration = adjustedDuration;
            this.adjustedUnpaidDuration = adjustedUnpaidDuration;
            this.notes = notes;
            this.dateCreated = dateCreated;
            this.lastUpdated = lastUpdated;
            this.dBRowVersion = dBRowVersion;
            IsDirty = false;
        }

        #endregion

        #region Cloning and Copying

        /// <summary>
        /// Produces an exact duplicate of the object, except that
        /// the state information (IsNew and IsDirty) will be duplicated and the objects will share
        /// a single reference for child objects and collections.  This is used when cancelling an
        /// edit operation to restore the values from the last clone.
        /// </summary>
        /// <returns>A new object.</returns>
        public OpenShiftAssignment Clone()
        {
            // Starts from the source's own references, then replaces each through its setter with
            // the result of its Clone. Those setters mark the new object dirty, which the reset at
            // the end clears.
            OpenShiftAssignment openShiftAssignment = new OpenShiftAssignment(shift, position, skill, assignmentReason);

            openShiftAssignment.ID = id;
            openShiftAssignment.IsActive = isActive;
            openShiftAssignment.Shift = shift.Clone();
            openShiftAssignment.Position = position.Clone();
            openShiftAssignment.Skill = skill.Clone();
            openShiftAssignment.AssignmentReason = assignmentReason.Clone();
            openShiftAssignment.RequiredCount = requiredCount;
            openShiftAssignment.Date = date;
            openShiftAssignment.IsOnCall = isOnCall;
            openShiftAssignment.IsShiftAdjusted = isShiftAdjusted;
            openShiftAssignment.AdjustedStartTime = adjustedStartTime;
            openShiftAssignment.AdjustedDuration = adjustedDuration;
            openShiftAssignment.AdjustedUnpaidDuration = adjustedUnpaidDuration;
            openShiftAssignment.Notes = notes;
            openShiftAssignment.DateCreated = dateCreated;
            openShiftAssignment.LastUpdated = lastUpdated;
            openShiftAssignment.DBRowVersion = dBRowVersion;
            openShiftAssignment.OpenShiftAssignmentBids.Clear();
            
            // Walks the source's list and adds a clone of each bid in the same order, including
            // bids marked for deletion.
            foreach (OpenShiftAssignmentBid openShiftAssignmentBid in OpenShiftAssignmentBids)
            {
                openShiftAssignment.OpenShiftAssignmentBids.Add(openShiftAssignmentBid.Clone());
            }

            // Must follow every setter above. It clears only this object's flag, so the getter
            // still reports dirty if the cloned shift or any cloned definition does.
            openShiftAssignment.IsDirty = false;

            return openShiftAssignment;
        }

        /// <summary>
        /// Produces a new object with identical values as the original.  State information (IsNew
        /// and IsDirty) from the original object are not copied.  The copy is considered IsNew
        /// at this point.
        /// </summary>
        /// <returns>A new object.</returns>
        public OpenShiftAssignment CopyNew()
        {
            // Follows Clone step by step, but sets the ID to zero and copies each bid with CopyNew
            // instead of Clone; the row version is still copied.
            OpenShiftAssignment openShiftAssignment = new OpenShiftAssignment(shift, position, skill, assignmentReason);

            openShiftAssignment.ID = 0;
            openShiftAssignment.IsActive = isActive;
            openShiftAssignment.Shift = shift.Clone();
            openShiftAssignment.Position = position.Clone();
            openShiftAssignment.Skill = skill.Clone();
            openShiftAssignment.AssignmentReason = assignmentReason.Clone();
            openShiftAssignment.RequiredCount = requiredCount;
            openShiftAssignment.Date = date;
            openShiftAssignment.IsOnCall = isOnCall;
            openShiftAssignment.IsShiftAdjusted = isShiftAdjusted;
            openShiftAssignment.AdjustedStartTime = adjustedStartTime;
            openShiftAssignment.AdjustedDuration = adjustedDuration;
            openShiftAssignment.AdjustedUnpaidDuration = adjustedUnpaidDuration;
            openShiftAssignment.Notes = notes;
            openShiftAssignment.DateCreated = dateCreated;
            openShiftAssignment.LastUpdated = lastUpdated;
            openShiftAssignment.DBRowVersion = dBRowVersion;

            foreach (OpenShiftAssignmentBid openShiftAssignmentBid in OpenShiftAssignmentBids)
            {
                openShiftAssignment.OpenShiftAssignmentBids.Add(openShiftAssignmentBid.CopyNew());
            }

            openShiftAssignment.IsDirty = false;

            return openShiftAssignment;
        }
        #endregion

        #region Building Blocked Properties

        /// <summary>
        /// Each setter assigns and raises IsDirty only on a real change. The Shift and definition
        /// setters swap whole objects, while edits inside those objects reach IsDirty through its
        /// getter.
        /// </summary>
        public int ID
        {
            get { return id; }
            set
            {
                if (id != value)
                {
                    id = value;
                    IsDirty = true;
                }
            }
        }

        public bool IsActive
        {
            get { return isActive; }
            set
            {
                if (isActive != value)
                {
                    isActive = value;
                    IsDirty = true;
                }
            }
        }

        public Shift Shift
        {
            get { return this.shift; }
            set
            {
                if (this.shift != value)
                {
                    this.shift = value;
                    IsDirty = true;
                }
            }
        }

        public Definition Position
        {
            get { return this.position; }
            set
            {
                if (this.position != value)
                {
                    this.position = value;
                    IsDirty = true;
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
                    IsDirty = true;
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
                    IsDirty = true;
                }
            }
        }

        public double RequiredCount
        {
            get { return requiredCount; }
            set
            {
                if (requiredCount != value)
                {
                    requiredCount = value;
                    IsDirty = true;
                }
            }
        }

        public DateTime Date
        {
            get { return date; }
            set
            {
                if (date != value)
                {
                    date = value;
                    IsDirty = true;
                }
            }
        }

        public bool IsOnCall
        {
            get { return isOnCall; }
            set
            {
                if (isOnCall != value)
                {
                    isOnCall = value;
                    IsDirty = true;
                }
            }
        }

        public bool IsShiftAdjusted
        {
            get { return isShiftAdjusted; }
            set
            {
                if (isShiftAdjusted != value)
                {
                    isShiftAdjusted = value;
                    IsDirty = true;
                }
            }
        }

        public TimeSpan AdjustedStartTime
        {
            get { return adjustedStartTime; }
            set
            {
                if (adjustedStartTime != value)
                {
                    adjustedStartTime = value;
                    IsDirty = true;
                }
            }
        }

        public int AdjustedDuration
        {
            get { return adjustedDuration; }
            set
            {
                if (adjustedDuration != value)
                {
                    adjustedDuration = value;
                    IsDirty = true;
                }
            }
        }

        public int AdjustedUnpaidDuration
        {
            get { return adjustedUnpaidDuration; }
            set
            {
                if (adjustedUnpaidDuration != value)
                {
                    adjustedUnpaidDuration = value;
                    IsDirty = true;
                }
            }
        }

        public string Notes
        {
            get { return notes; }
            set
            {
                if (notes != value)
                {
                    notes = value;
                    IsDirty = true;
                }
            }
        }

        public DateTime DateCreated
        {
            get { return dateCreated; }
            set
            {
                if (dateCreated != value)
                {
                    dateCreated = value;
                    IsDirty = true;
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
                    IsDirty = true;
                }
            }
        }

        public byte[] DBRowVersion
        {
            get { return this.dBRowVersion; }
            set
            {
                // Arrays are compared by reference, so a new array with identical bytes still
                // marks the assignment dirty.
                if (this.dBRowVersion != value)
                {
                    this.dBRowVersion = value;
                    IsDirty = true;
                }
            }
        }

        public List<OpenShiftAssignmentBid> OpenShiftAssignmentBids
        {
            get { return openShiftAssignmentBids; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets a value indicating whether this instance is dirty.
        /// </summary>
        /// <value><c>true</c> if this instance is dirty; otherwise, <c>false</c>.</value>
        public override bool IsDirty
        {
            get
            {
                bool retVal = base.IsDirty;
                // The null checks let an assignment holding null references still answer. Example:
                // editing a loaded assignment's Shift makes this return true while base.IsDirty
                // stays false; adding a bid alone changes nothing here.
                retVal |= shift != null && shift.IsDirty;
                retVal |= position != null && position.IsDirty;
                retVal |= skill != null && skill.IsDirty;
                retVal |= assignmentReason != null && assignmentReason.IsDirty;
                return retVal;
            }
        }

        #endregion

        #region ToString override

        public override string ToString()
        {
            string retStr = string.Empty;

            retStr += string.Format("{0}", this.shift);
            // ToShortDateString follows the current culture's short date pattern, so the text
            // varies by locale.
            retStr += string.Format(", {0}", this.date.ToShortDateString());

            return retStr;
        }

        #endregion

        #region Calculated Properties

        /// <summary>
        /// The adjusted branch is checked first, so an adjusted assignment answers from its own
        /// fields even without a loaded Shift. Otherwise the Shift needs an ID above zero, and if
        /// ArgumentValidation.Fail returns, the getter yields zero.
        /// </summary>
        public TimeSpan StartTime
        {
            get
            {
                if (this.isShiftAdjusted)
                {
                    return this.adjustedStartTime;
                }
                else if (this.shift.ID > 0)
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

        public TimeSpan EndTime
        {
            get
            {
                if (this.isShiftAdjusted)
                {
                    // Example: start 09:00 with 480 minutes gives 17:00. TimeSpan.Add does not
                    // wrap at midnight, so 22:00 plus 480 gives 1.06:00 with a day part.
                    return this.adjustedStartTime.Add(new TimeSpan(0, this.adjustedDuration, 0));
                }
                else if (this.shift.ID > 0)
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

        /// <summary>
        /// The adjusted duration includes the unpaid minutes, which PaidDuration subtracts out.
        /// </summary>
        public int Duration
        {
            get
            {
                if (this.isShiftAdjusted)
                {
                    return this.adjustedDuration;
                }
                else if (this.shift.ID > 0)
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

        public int UnpaidDuration
        {
            get
            {
                if (this.isShiftAdjusted)
                {
                    return this.adjustedUnpaidDuration;
                }
                else if (this.shift.ID > 0)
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
        
        /// <summary>
        /// The on-call check comes first, so an on-call assignment returns zero even without a
        /// loaded Shift. Adjusted example: 480 minutes with 30 unpaid gives 450.
        /// </summary>
        public int PaidDuration
        {
            get
            {
                if (this.isOnCall)
                {
                    return 0;
                }
                else if (this.isShiftAdjusted)
                {
                    return this.adjustedDuration - this.adjustedUnpaidDuration;
                }
                else if (this.shift.ID > 0)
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

        /// <summary>
        /// Mirrors PaidDuration: paid minutes land here only for on-call assignments, so one of the
        /// two is always zero and their sum is the paid time.
        /// </summary>
        public int PaidOnCallDuration
        {
            get
            {
                if (!this.isOnCall)
                {
                    return 0;
                }
                else if (this.isShiftAdjusted)
                {
                    return this.adjustedDuration - this.adjustedUnpaidDuration;
                }
                else if (this.shift.ID > 0)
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

        /// <summary>
        /// Needs a loaded Shift even when not adjusted. Example: a shift starting 08:00 with an
        /// assignment adjusted to 09:00 gives true; adjusted but left at 08:00 gives false.
        /// </summary>
        public bool IsShiftAdjustedStartTime
        {
            get
            {
                if (this.shift.ID > 0)
                {
                    return this.isShiftAdjusted && this.StartTime != this.shift.StartTime;
                }
                else
                {
                    ArgumentValidation.Fail("Shift data has not been populated for the shift assignment record.");
                    return false;
                }
            }
        }

        /// <summary>
        /// The end is computed from the adjusted start plus the adjusted duration. Example: shift
        /// 08:00 to 16:00 and assignment adjusted to 09:00 with 480 minutes ends 17:00, so this
        /// returns true.
        /// </summary>
        public bool IsShiftAdjustedEndTime
        {
            get
            {
                if (this.shift.ID > 0)
                {
                    return this.isShiftAdjusted && this.EndTime != this.shift.EndTime;
                }
                else
                {
                    ArgumentValidation.Fail("Shift data has not been populated for the shift assignment record.");
                    return false;
                }
            }
        }

        /// <summary>
        /// PaidDuration is zero for on-call assignments, so an adjusted on-call assignment compares
        /// zero against the shift's paid minutes and returns true whenever that is nonzero.
        /// </summary>
        public bool IsShiftAdjustedPaidDuration
        {
            get
            {
                if (this.shift.ID > 0)
                {
                    return this.isShiftAdjusted && this.PaidDuration != this.shift.PaidDuration;
                }
                else
                {
                    ArgumentValidation.Fail("Shift data has not been populated for the shift assignment record.");
                    return false;
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// A linear scan that, unlike the counting methods, also matches bids marked for deletion.
        /// </summary>
        public bool ContainsOpenShiftAssignmentBidID(int openShiftAssignmentBidID)
        {
            foreach (OpenShiftAssignmentBid openShiftAssignmentBid in openShiftAssignmentBids)
            {
                if (openShiftAssignmentBid.ID == openShiftAssignmentBidID)
                {
                    return true;
                }
            }

            return false;
        }

        public int CalculateStillNeededCount()
        {
            // Only requiredCount is cast, before the subtraction. Example: 3 required with 2
            // approved gives 1; 2.5 required with 3 approved gives 2 minus 3, which is -1, so the
            // result can be negative.
            return (int) requiredCount - CalculateBidCount(OpenShiftAssignmentBid.StatusEnum.Approved);
        }

        /// <summary>
        /// Counts every bid not marked for deletion, whatever its status; an empty list gives zero.
        /// </summary>
        public int CalculateBidCount()
        {
            int retval = 0;

            foreach (OpenShiftAssignmentBid openShiftAssignmentBid in openShiftAssignmentBids)
            {
                if (!openShiftAssignmentBid.MarkedForDeletion)
                {
                    retval ++;
                }
            }

            return retval;
        }

        /// <summary>
        /// Counts bids not marked for deletion whose status equals the one given.
        /// </summary>
        public int CalculateBidCount(OpenShiftAssignmentBid.StatusEnum status)
        {
            int retval = 0;

            foreach (OpenShiftAssignmentBid openShiftAssignmentBid in openShiftAssignmentBids)
            {
                if (!openShiftAssignmentBid.MarkedForDeletion)
                {
                    retval += openShiftAssignmentBid.Status == status ? 1 : 0;
                }
            }

            return retval;
        }

        public bool CalculateIsClosed()
        {
            // Example: 2 required, 2 approved and none pending gives true, while one pending bid
            // gives false. A required count of 0.5 truncates to 0, so such an assignment never
            // counts as closed.
            return         
                (int) this.requiredCount > 0 && 
                this.CalculateStillNeededCount() <= 0 && 
                this.CalculateBidCount(OpenShiftAssignmentBid.StatusEnum.Pending) == 0;
        }

        /// <summary>
        /// Returns the first bid in list order whose employee ID matches, including bids marked for
        /// deletion, or null when none does; every bid's Employee must be non-null.
        /// </summary>
        public OpenShiftAssignmentBid FindEmployeeBid(int employeeID)
        {
            foreach (OpenShiftAssignmentBid openShiftAssignmentBid in this.OpenShiftAssignmentBids)
            {
                if (openShiftAssignmentBid.Employee.ID == employeeID)
                {
                    return openShiftAssignmentBid;
                }
            }

            return null;
        }

        #endregion
    }
}
