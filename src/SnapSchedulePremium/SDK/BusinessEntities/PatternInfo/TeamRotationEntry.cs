/*
 * Holds one team's rotation and pattern numbers along with database bookkeeping (ids, created and
 * updated times, a row-version byte array), and tracks whether anything has changed since it was
 * loaded. Each property setter raises the inherited IsDirty flag only when the stored value
 * actually changes. The constructors write fields directly and then clear the flag. IsDirty also
 * reports true when the attached team Definition is itself dirty, so clearing this entry's flag
 * does not hide changes made inside the team. Clone and CopyNew build copies through the property
 * setters and must clear the flag as their last step.
 */
using System;
using System.Text;

using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.PatternInfo
{
    public class TeamRotationEntry : BaseEntity
    {
        public TeamRotationEntry()
        {
            // Fields are written directly rather than through the properties, so nothing is marked
            // dirty here. The team gets a fresh empty Definition so that IsDirty and Clone always
            // have an object to work with.
            this.id = 0;
            this.teamRotationID = 0;
            this.team = new Definition();
            this.rotationNumber = 0;
            this.patternNumber = 0;
            this.dateCreated = DateTime.Now;
            this.lastUpdated = DateTime.Now;
            this.dBRowVersion = null;
            this.SetDefaults();

            // Cleared last so the new entry reads as unchanged whatever SetDefaults did. This
            // resets only the inherited flag, not the team's own dirty state.
            this.IsDirty = false;
        }

        public TeamRotationEntry(Definition team)
        {
            this.id = 0;
            this.teamRotationID = 0;
            // The caller's Definition is kept by reference, not copied, so later changes made to
            // it show up in this entry's IsDirty.
            this.team = team;
            this.rotationNumber = 0;
            this.patternNumber = 0;
            this.dateCreated = DateTime.Now;
            this.lastUpdated = DateTime.Now;
            this.dBRowVersion = null;
            this.SetDefaults();

            this.IsDirty = false;
        }

        public TeamRotationEntry(int id)
            : this()
        {
            // Chaining to the parameterless constructor first builds an empty Definition and
            // default values. Only the id is then overwritten.
            this.id = id;

            this.IsDirty = false;
        }

        public TeamRotationEntry(
            int id,
            int teamRotationID,
            Definition team,
            int rotationNumber,
            int patternNumber,
            DateTime dateCreated,
            DateTime lastUpdated,
            byte[] dBRowVersion)
            : this()
        {
            // After this() has run, every field is overwritten from the arguments. The team may be
            // null here, in which case IsDirty simply ignores it.
            this.id = id;
            this.teamRotationID = teamRotationID;
            this.team = team;
            this.rotationNumber = rotationNumber;
            this.patternNumber = patternNumber;
            this.dateCreated = dateCreated;
            this.lastUpdated = lastUpdated;
            this.dBRowVersion = dBRowVersion;

            this.IsDirty = false;
        }

        public TeamRotationEntry Clone()
        {
            // The object initializer runs through the property setters after the constructor. Team
            // = team.Clone() always differs by reference and sets the flag, so IsDirty = false
            // must stay last to clear it. DBRowVersion ends up as the same array instance as the
            // source's.
            return new TeamRotationEntry(this.team)
            {
                ID = this.id,
                TeamRotationID = this.teamRotationID,
                Team = this.team.Clone(),
                RotationNumber = this.rotationNumber,
                PatternNumber = this.patternNumber,
                DateCreated = this.dateCreated,
                LastUpdated = this.lastUpdated,
                DBRowVersion = this.dBRowVersion,
                IsDirty = false
            };
        }

        public TeamRotationEntry CopyNew()
        {
            // Same as Clone except that ID is 0, the value the other constructors give id by
            // default.
            return new TeamRotationEntry(this.team)
            {
                ID = 0,
                TeamRotationID = this.teamRotationID,
                Team = this.team.Clone(),
                RotationNumber = this.rotationNumber,
                PatternNumber = this.patternNumber,
                DateCreated = this.dateCreated,
                LastUpdated = this.lastUpdated,
                DBRowVersion = this.dBRowVersion,
                IsDirty = false
            };
        }

        #region Properties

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

        public int TeamRotationID
        {
            get { return this.teamRotationID; }
            set
            {
                if (this.teamRotationID != value)
                {
                    this.teamRotationID = value;
                    this.IsDirty = true;
                }
            }
        }

        public Definition Team
        {
            get { return this.team; }
            set
            {
                // Compared by reference, so assigning a different Definition with identical
                // content still marks the entry dirty.
                if (!ReferenceEquals(this.team, value))
                {
                    this.team = value;
                    this.IsDirty = true;
                }
            }
        }

        public int RotationNumber
        {
            get { return this.rotationNumber; }
            set
            {
                if (this.rotationNumber != value)
                {
                    this.rotationNumber = value;
                    this.IsDirty = true;
                }
            }
        }

        public int PatternNumber
        {
            get { return this.patternNumber; }
            set
            {
                if (this.patternNumber != value)
                {
                    this.patternNumber = value;
                    this.IsDirty = true;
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
                    this.IsDirty = true;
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
                    this.IsDirty = true;
                }
            }
        }

        public byte[] DBRowVersion
        {
            get { return this.dBRowVersion; }
            set
            {
                // Array != compares references: a new array with the same bytes counts as a
                // change, but the same array altered in place does not.
                if (this.dBRowVersion != value)
                {
                    this.dBRowVersion = value;
                    this.IsDirty = true;
                }
            }
        }

        #endregion

        public override bool IsDirty
        {
            get
            {
                // Example: a false base flag with team.IsDirty true gives true. A null team
                // contributes false.
                bool dirty = base.IsDirty;
                dirty |= (this.team != null && this.team.IsDirty);
                return dirty;
            }
        }

        public override string ToString()
        {
            StringBuilder s = new StringBuilder();
            
            return s.ToString();
        }

        #region Variables

        private int id;
        private int teamRotationID;
        private Definition team;
        private int rotationNumber;
        private int patternNumber;
        /// <summary>
        /// These initial values never survive, since every constructor assigns dateCreated and
        /// lastUpdated again.
        /// </summary>
        private DateTime dateCreated = DateTime.Now;
        private DateTime lastUpdated = DateTime.Now;
        private byte[] dBRowVersion;

        #endregion
    }
}
