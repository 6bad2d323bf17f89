/*
 * Carries a date, an ID, a Shift, a Definition and two integer totals that callers fill in;
 * nothing in this class computes the totals. Setters mark the object dirty only when a value
 * changes, and IsDirty also reports the flags of the nested Shift and Definition.
 */
using System;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo
{
    public class ShiftAssignmentSummary: BaseEntity
    {
        #region Private Fields
        private Shift shift;
        private int id;
        private Definition definition;
        private int totalCount;
        private int totalDuration;
        private DateTime date;
        #endregion

        #region Constructors
        /// <summary>
        /// Starts with a new Shift and Definition so that IsDirty has objects to inspect. Date
        /// starts at midnight today and both totals at zero.
        /// </summary>
        public ShiftAssignmentSummary()
        {
            this.date = DateTime.Today;
            this.shift = new Shift();
            this.id = 0;
            this.definition = new Definition();
            this.totalCount = 0;
            this.totalDuration = 0;

            SetDefaults();
            this.IsDirty = false;
        }
        #endregion

        #region Public Members
        #region Properties with backing store
        public DateTime Date
        {
            get { return this.date; }
            set
            {
                if (this.date != value)
                {
                    this.date = value;
                    this.IsDirty = true;
                }
            }
        }

        public Shift Shift
        {
            get { return this.shift; }
            set
            {
                // The Shift and Definition setters compare by reference, so only a different
                // instance counts as a change, even if an equal-looking object is assigned.
                if (!ReferenceEquals(this.shift, value))
                {
                    this.shift = value;
                    this.IsDirty = true;
                }
            }
        }

        public int ID
        {
            get { return this.id; }
            set
            {
                if (this.id != value)
                {
                    this.id = value;
                    this.IsDirty = true;
                }
            }
        }

        public Definition Definition
        {
            get { return this.definition; }
            set
            {
                if (!ReferenceEquals(this.definition, value))
                {
                    this.definition = value;
                    this.IsDirty = true;
                }
            }
        }

        public int TotalCount
        {
            get { return this.totalCount; }
            set
            {
                if (this.totalCount != value)
                {
                    this.totalCount = value;
                    this.IsDirty = true;
                }
            }
        }

        public int TotalDuration
        {
            get { return this.totalDuration; }
            set
            {
                if (this.totalDuration != value)
                {
                    this.totalDuration = value;
                    this.IsDirty = true;
                }
            }
        }
        #endregion

        #region Other Stuff
        /// <summary>
        /// Returns true if this object's own flag is set or if either nested object reports dirty.
        /// A null nested object is skipped rather than dereferenced.
        /// </summary>
        public override bool IsDirty
        {
            get
            {
                bool dirty = base.IsDirty;
                dirty = dirty || ((this.shift != null) && this.shift.IsDirty);
                dirty = dirty || ((this.definition != null) && this.definition.IsDirty);
                return dirty;
            }
        }
        #endregion
        #endregion
    }
}
