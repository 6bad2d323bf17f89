using System;
using System.Collections.Generic;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.EmployeeInfo;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo
{
    /// <summary>
    /// This class defines a punch in / punch out record.
    /// </summary>
    public class Punch : Base.BaseEntity
    {
        #region Properties
        private int id;
        private Shift shift;
        private Employee employee;
        private DateTime snapshotAssignmentDate = DateTime.Today;
        private TimeSpan snapshotAssignmentStartTime = TimeSpan.Zero;
        private int snapshotAssignmentDuration = 0;
        private DateTime dateCreated = DateTime.Now;
        private DateTime lastUpdated = DateTime.Now;
        private byte[] dBRowVersion;
        private List<PunchEntry> punchEntries;

        /// <summary>
        /// Calculates the planned end time base on the 'snapshotAssignmentStartTime' and 'snapshotAssignmentDuration' properties.
        /// This data item is read-only.
        /// </summary>
        public TimeSpan SnapshotAssignmentEndTime
        {
            get
            {
                // Duration is in minutes; an end past midnight gives a TimeSpan over 24 hours.
                // Example: 22:00 plus 180 minutes gives 1.01:00.
                return snapshotAssignmentStartTime.Add(new TimeSpan(0, snapshotAssignmentDuration, 0));
            }
        }

        /// <summary>
        /// Calculates the planned start date time base on the 'snapshotAssignmentDate' and 'snapshotAssignmentStartTime' properties.
        /// This data item is read-only.
        /// </summary>
        public DateTime SnapshotAssignmentStartDateTime
        {
            get
            {
                return snapshotAssignmentDate.Add(snapshotAssignmentStartTime);
            }
        }

        /// <summary>
        /// Calculates the planned end date time base on the 'snapshotAssignmentDate', 'snapshotAssignmentStartTime', and 'snapshotAssignmentDuration' properties.
        /// This data item is read-only.
        /// </summary>
        public DateTime SnapshotAssignmentEndDateTime
        {
            get
            {
                return snapshotAssignmentDate.Add(SnapshotAssignmentEndTime);
            }
        }

        /// <summary>
        /// Calculates the assocation date base on the 'snapshotAssignmentDate' property and 'AssociationDateOffset' property of the current shift.
        /// This data item is read-only.
        /// </summary>
        public DateTime AssociationDate
        {
            get
            {
                DateTime result = snapshotAssignmentDate;
                // A shift ID of zero or less is treated as unpopulated; the date is then left
                // unshifted after the failure is reported.
                if (shift.ID > 0)
                {
                    // Offset is in minutes; the result is cut back to midnight. Example: a date at
                    // 00:00 with offset -60 gives the previous day.
                    result = result.AddMinutes(shift.AssociationDateOffset).Date;
                }
                else
                {
                    Framework.SDK.ArgumentValidation.Fail("Shift data has not been populated for the punch record.");
                }
                return result;
            }
        }
        #endregion

        /// <summary>
        /// Calulates the total amount of minutes worked for the entire punch record.
        /// </summary>
        public int CalculateWorkDuration()
        {
            return CalculateWorkDuration(false, DateTime.MinValue, null, false, DateTime.MinValue, DateTime.MinValue);
        }

        /// <summary>
        /// Calulates the total amount of minutes worked for the entire punch record.
        /// Populates a data structure with the date ranges covered by the punch record.
        /// </summary>
        /// <param name="workDateRanges">The data structure to populate with the date ranges covered by the punch record.</param>
        public int CalculateWorkDuration(List<Framework.SDK.DateRange> workDateRanges)
        {
            return CalculateWorkDuration(false, DateTime.MinValue, workDateRanges, false, DateTime.MinValue, DateTime.MinValue);
        }

        /// <summary>
        /// Calulates the total amount of minutes worked for the punch record between two specified date times.
        /// Populates a data structure with the date ranges covered by the punch record.
        /// </summary>
        /// <param name="workDateRanges">The data structure to populate with the date ranges covered by the punch record.</param>
        /// <param name="startDateTime">The start date time from which to filter.</param>
        /// <param name="endDateTime">The end date time from which to filter.</param>
        public int CalculateWorkDuration(List<Framework.SDK.DateRange> workDateRanges, DateTime startDateTime, DateTime endDateTime)
        {
            return CalculateWorkDuration(false, DateTime.MinValue, workDateRanges, true, startDateTime, endDateTime);
        }

        /// <summary>
        /// This is a proprietary function used by SnapCollector to determine when a punch record should be punched out.
        /// Calulates the total amount of minutes worked for the entire punch record assuming a punch out at the date and time specified.
        /// </summary>
        /// <param name="currentPunchDateTime">The current date time at which to assume a punch out.</param>
        public int CalculateWorkDuration(DateTime currentPunchDateTime)
        {
            return CalculateWorkDuration(true, currentPunchDateTime, null, false, DateTime.MinValue, DateTime.MinValue);
        }

        /// <summary>
        /// Calulates the total amount of minutes worked for the entire punch record between two specified date times.
        /// </summary>
        /// <param name="startDateTime">The start date time from which to filter.</param>
        /// <param name="endDateTime">The end date time from which to filter.</param>
        public int CalculateWorkDuration(DateTime startDateTime, DateTime endDateTime)
        {
            return CalculateWorkDuration(false, DateTime.MinValue, null, true, startDateTime, endDateTime);
        }

        /// <summary>
        /// Pairs each punch in with the next punch out in time order and sums whole minutes;
        /// entries marked for deletion are ignored.
        /// </summary>
        private int CalculateWorkDuration(bool forcePunchOut, DateTime punchOutDateTime, List<Framework.SDK.DateRange> workDateRanges, bool applyTimeFilter, DateTime filterStartDateTime, DateTime filterEndDateTime)
        {
            int result = 0;
            DateTime punchInDateTime = DateTime.MinValue;
            Framework.SDK.DateRange timeFilter = new Framework.SDK.DateRange(filterStartDateTime, filterEndDateTime);

            // Works on a copy so the forced punch out and the sort never change the stored
            // entries.
            List<PunchEntry> punches = new List<PunchEntry>(punchEntries);
            if (forcePunchOut)
            {
                // The assumed punch out is sorted in with the rest, so earlier real punch outs
                // still close their own pairs first.
                punches.Add(new PunchEntry() { PunchDate = punchOutDateTime, PunchType = PunchEntry.Type.PunchOut });
            }
            punches.Sort(PunchEntry.ComparePunchDateTime);

            foreach (PunchEntry punch in punches)
            {
                if (!punch.MarkedForDeletion)
                {
                    switch (punch.PunchType)
                    {
                        case PunchEntry.Type.PunchIn:
                            // A second punch in before any punch out is ignored, so the earliest
                            // open punch in is kept.
                            if (punchInDateTime == DateTime.MinValue)
                            {
                                // This is a new attempt to punch in, so make sure we've punched out.
                                punchInDateTime = punch.PunchDate;
                            }
                            break;
                        case PunchEntry.Type.PunchOut:
                            if (punchInDateTime != DateTime.MinValue)
                            {
                                // We have a complete pair of punches, so let's calculate work hours.
                                Framework.SDK.DateRange workDateRange = new Framework.SDK.DateRange(punchInDateTime, punch.PunchDate);

                                if (!applyTimeFilter)
                                {
                                    // If we are not applying a filter, then immediately add the duration.
                                    result += workDateRange.DurationMinutes();

                                    // Append the date range that we just analyzed.
                                    if (workDateRanges != null)
                                    {
                                        workDateRanges.Add(workDateRange);
                                    }
                                }
                                else if (workDateRange.Intersects(timeFilter))
                                {
                                    // Only count work within the specified range.
                                    Framework.SDK.DateRange actualWork = Framework.SDK.DateRange.Intersection(workDateRange, timeFilter);

                                    // We have a valid work range, add it.
                                    result += actualWork.DurationMinutes();

                                    // Append the date range that we just analyzed.
                                    if (workDateRanges != null)
                                    {
                                        workDateRanges.Add(actualWork);
                                    }
                                }
                            }
                            // We making it this far, it does not matter if we had a punch out, we are now punched out.
                            punchInDateTime = DateTime.MinValue;
                            break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Finds a punch entry 
        /// </summary>
        /// <param name="punchType">The punch type of the specified punch entry.</param>
        public PunchEntry FindPunchEntry(PunchEntry.Type punchType)
        {
            // Returns the first live entry of that type in stored order, not in time order; null
            // when there is none.
            foreach (PunchEntry punchEntry in punchEntries)
            {
                if (punchEntry.PunchType == punchType && !punchEntry.MarkedForDeletion)
                {
                    return punchEntry;
                }
            }

            return null;
        }

        /// <summary>
        /// Sorts a copy by punch time and returns the latest entry not marked for deletion, or null
        /// if none remain.
        /// </summary>
        public PunchEntry FindLastPunchEntry()
        {
            PunchEntry result = null;

            List<PunchEntry> entries = new List<PunchEntry>(punchEntries);
            entries.Sort(PunchEntry.ComparePunchDateTime);
            for (int index = entries.Count - 1; index >= 0; index--)
            {
                if (!entries[index].MarkedForDeletion)
                {
                    result = entries[index];
                    break;
                }
            }

            return result;
        }

        public PunchEntry.Type LastPunchType
        {
            get
            {
                PunchEntry entry = FindLastPunchEntry();
                if (entry == null)
                {
                    return PunchEntry.Type.None;
                }
                else
                {
                    return entry.PunchType;
                }
            }
        }

        /// <summary>
        /// False both when the last punch is a punch in and when there are no live punches.
        /// </summary>
        public bool IsPunchedOut
        {
            get
            {
                return LastPunchType == PunchEntry.Type.PunchOut;
            }
        }

        /// <summary>
        /// Checks all entries, including those marked for deletion.
        /// </summary>
        public bool ContainsPunchEntryID(int punchEntryID)
        {
            foreach (PunchEntry punchEntry in punchEntries)
            {
                if (punchEntry.ID == punchEntryID)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Includes entries marked for deletion; with no entries it returns DateTime.MaxValue.
        /// </summary>
        public DateTime EarliestPunchDateTime
        {
            get
            {
                DateTime result = DateTime.MaxValue;

                foreach (PunchEntry punchEntry in PunchEntries)
                {
                    if (punchEntry.PunchDate < result)
                    {
                        result = punchEntry.PunchDate;
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Includes entries marked for deletion; with no entries it returns DateTime.MinValue.
        /// </summary>
        public DateTime LatestPunchDateTime
        {
            get
            {
                DateTime result = DateTime.MinValue;

                foreach (PunchEntry punchEntry in PunchEntries)
                {
                    if (punchEntry.PunchDate > result)
                    {
                        result = punchEntry.PunchDate;
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// With no entries the planned start always wins because the punch value is
        /// DateTime.MaxValue.
        /// </summary>
        public DateTime EarliestDateTime
        {
            get
            {
                DateTime result = EarliestPunchDateTime;

                if (SnapshotAssignmentStartDateTime < result)
                {
                    result = SnapshotAssignmentStartDateTime;
                }

                return result;
            }
        }

        /// <summary>
        /// With no entries the planned end always wins because the punch value is
        /// DateTime.MinValue.
        /// </summary>
        public DateTime LatestDateTime
        {
            get
            {
                DateTime result = LatestPunchDateTime;

                if (SnapshotAssignmentEndDateTime > result)
                {
                    result = SnapshotAssignmentEndDateTime;
                }

                return result;
            }
        }
        #region Constructors
        /// <summary>
        /// Creates a blank punch record, with default values for the internal data members.
        /// </summary>
        public Punch()
        {
            id = 0;
            shift = new Shift();
            employee = new Employee();
            snapshotAssignmentDate = DateTime.Today;
            snapshotAssignmentStartTime = TimeSpan.Zero;
            snapshotAssignmentDuration = 0;
            dateCreated = DateTime.Now;
            lastUpdated = DateTime.Now;
            dBRowVersion = null;
            punchEntries = new List<PunchEntry>();
            // Dirty is cleared after SetDefaults so a freshly built record does not count as
            // changed.
            SetDefaults();
            base.IsDirty = false;
        }

        /// <summary>
        /// Creates a punch record, with default values for the internal data members, while associating it to the shift and employee instance passed as parameters to the constructor.
        /// </summary>
        /// <param name="employee">The employee data associated with this punch record.</param>
        public Punch(Shift shift, Employee employee)
        {
            id = 0;
            this.shift = shift;
            this.employee = employee;
            snapshotAssignmentDate = DateTime.Today;
            snapshotAssignmentStartTime = TimeSpan.Zero;
            snapshotAssignmentDuration = 0;
            dateCreated = DateTime.Now;
            lastUpdated = DateTime.Now;
            dBRowVersion = null;
            punchEntries = new List<PunchEntry>();
            SetDefaults();
            base.IsDirty = false;
        }

        /// <summary>
        /// Creates a punch record with default values for the internal data members, with only the primary key set to the value passed as a parameter to the constructor.
        /// </summary>
        /// <param name="id">The primary key for the punch record.</param>
        public Punch(int id) : this()
        {
            this.id = id;
            base.IsDirty = false;
        }

        /// <summary>
        /// Creates a punch record, using the values passed as parameters to the constructor.
        /// </summary>
        /// <param name="id">The primary key for the punch record.</param>
        /// <param name="employee">The employee data associated with this punch record.</param>
        /// <param name="snapshotAssignmentDate">Defines the planned date of the punch record independent of the time, shift rules, and punch history.</param>
        /// <param name="snapshotAssignmentStartTime">Defines the planned start time of the punch record independent of the shift rules and punch history.</param>
        /// <param name="snapshotAssignmentDuration">Defines the total amount of time that the employee is scheduled to worked according to the shift defintion from which this punch record and employee assigment was derived.</param>
        /// <param name="dateCreated">The date and time stamp from when this punch record was created.</param>
        /// <param name="lastUpdated">The date and time stamp from when this punch record was last updated.</param>
        /// <param name="dBRowVersion">The row timestamp used for concurrency checks.</param>
        public Punch(int id, Shift shift, Employee employee,
            DateTime snapshotAssignmentDate, TimeSpan snapshotAssignmentStartTime, int snapshotAssignmentDuration,
            DateTime dateCreated, DateTime lastUpdated, byte[] dBRowVersion) : this()
        {
            this.id = id;
            this.shift = shift;
            this.employee = employee;
            this.snapshotAssignmentDate = snapshotAssignmentDate;
            this.snapshotAssignmentStartTime = snapshotAssignmentStartTime;
            this.snapshotAssignmentDuration = snapshotAssignmentDuration;
            this.dateCreated = dateCreated;
            this.lastUpdated = lastUpdated;
            this.dBRowVersion = dBRowVersion;
            // Setting fields directly skips the property setters; the dirty flag is cleared again
            // after the base constructor's work.
            base.IsDirty = false;
        }
        #endregion

        #region Clone
        /// <summary>
        /// Duplicates this instance and points the new object to the same object references as the original instance, 
        /// with the expception of the collections, which are copied instead.
        /// </summary>
        public Punch Clone()
        {
            // The shift and employee passed here are replaced at once by their own clones, so the
            // copy shares no related objects with this record.
            Punch clone = new Punch(shift, employee);
            clone.ID = ID;
            clone.Shift = shift.Clone();
            clone.Employee = employee.Clone();
            clone.SnapshotAssignmentDate = snapshotAssignmentDate;
            clone.SnapshotAssignmentStartTime = snapshotAssignmentStartTime;
            clone.SnapshotAssignmentDuration = snapshotAssignmentDuration;
            clone.DateCreated = dateCreated;
            clone.LastUpdated = lastUpdated;
            clone.DBRowVersion = dBRowVersion;

            // Entries are cloned one by one so changes to the copy's list do not touch this
            // record.
            clone.PunchEntries.Clear();
            foreach (PunchEntry punchEntry in PunchEntries)
            {
                clone.PunchEntries.Add(punchEntry.Clone());
            }
            // Cleared last because the setters above mark the copy dirty.
            clone.IsDirty = false;

            return clone;
        }

        /// <summary>
        /// Duplicates this instance, with the exception of the primary key.
        /// The assoication with the shift and employee instances are copied.
        /// </summary>
        public Punch CopyNew()
        {
            // ID is zero so the copy is treated as a new record; entries are copied with CopyNew
            // so they carry no keys either.
            Punch clone = new Punch(shift, employee);
            clone.ID = 0;
            clone.Shift = shift.Clone();
            clone.Employee = employee.Clone();
            clone.SnapshotAssignmentDate = snapshotAssignmentDate;
            clone.SnapshotAssignmentStartTime = snapshotAssignmentStartTime;
            clone.SnapshotAssignmentDuration = snapshotAssignmentDuration;
            clone.DateCreated = dateCreated;
            clone.LastUpdated = lastUpdated;
            clone.DBRowVersion = dBRowVersion;

            foreach (PunchEntry punchEntry in PunchEntries)
            {
                clone.PunchEntries.Add(punchEntry.CopyNew());
            }
            clone.IsDirty = false;

            return clone;
        }
        #endregion

        #region Property Methods
        /// <summary>
        /// Defines the primary key for the punch record.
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
                    base.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Defines the shift data associated with this punch record.
        /// </summary>
        public Shift Shift
        {
            get
            {
                return shift;
            }
            set
            {
                // Compared by reference, so assigning an equal but distinct object still marks the
                // record dirty.
                if (!object.ReferenceEquals(shift, value))
                {
                    shift = value;
                    base.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Defines the employee data associated with this punch record.
        /// </summary>
        public Employee Employee
        {
            get
            {
                return employee;
            }
            set
            {
                if (!object.ReferenceEquals(employee, value))
                {
                    employee = value;
                    base.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Defines the planned date of the punch record independent of the time, shift rules, and punch history.
        /// </summary>
        public DateTime SnapshotAssignmentDate
        {
            get
            {
                return snapshotAssignmentDate;
            }
            set
            {
                if (snapshotAssignmentDate != value)
                {
                    snapshotAssignmentDate = value;
                    base.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Defines the planned start time of the punch record independent of the shift rules and punch history.
        /// </summary>
        public TimeSpan SnapshotAssignmentStartTime
        {
            get
            {
                return snapshotAssignmentStartTime;
            }
            set
            {
                if (snapshotAssignmentStartTime != value)
                {
                    snapshotAssignmentStartTime = value;
                    base.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Defines the total amount of time that the employee is scheduled to worked according to the shift defintion from which this punch record and employee assigment was derived.
        /// </summary>
        public int SnapshotAssignmentDuration
        {
            get
            {
                return snapshotAssignmentDuration;
            }
            set
            {
                if (snapshotAssignmentDuration != value)
                {
                    snapshotAssignmentDuration = value;
                    base.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// The date and time stamp from when this punch record was created.
        /// </summary>
        public DateTime DateCreated
        {
            get
            {
                return dateCreated;
            }
            set
            {
                if (dateCreated != value)
                {
                    dateCreated = value;
                    base.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// The date and time stamp from when this punch record was last updated.
        /// </summary>
        public DateTime LastUpdated
        {
            get
            {
                return lastUpdated;
            }
            set
            {
                if (lastUpdated != value)
                {
                    lastUpdated = value;
                    base.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// The row timestamp used for concurrency checks.
        /// </summary>
        public byte[] DBRowVersion
        {
            get
            {
                return dBRowVersion;
            }
            set
            {
                // Array references are compared, not contents, so a new array with the same bytes
                // still marks the record dirty.
                if (dBRowVersion != value)
                {
                    dBRowVersion = value;
                    base.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// The list is exposed directly; adding or removing entries does not mark this record
        /// dirty.
        /// </summary>
        public List<PunchEntry> PunchEntries
        {
            get
            {
                return punchEntries;
            }
        }

        /// <summary>
        /// Changes in the linked shift or employee also make this record dirty; null links are
        /// skipped.
        /// </summary>
        public override bool IsDirty
        {
            get
            {
                bool result = base.IsDirty;
                if (shift != null)
                {
                    result |= shift.IsDirty;
                }
                if (employee != null)
                {
                    result |= employee.IsDirty;
                }
                return result;
            }
        }
        #endregion

        /// <summary>
        /// Converts the property data to a human readable strign.
        /// </summary>
        public override string ToString()
        {
            string result = string.Empty;

            result += string.Format("{0}", shift);
            result += string.Format(", {0}", employee);

            return result;
        }
    }
}
