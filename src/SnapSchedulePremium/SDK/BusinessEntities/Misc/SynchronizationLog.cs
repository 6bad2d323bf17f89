/*
 * Holds a synchronization log record and tracks whether it has changed. Each setter marks the
 * object dirty only when the stored value actually differs. The IsDirty getter also reports the
 * nested external source definition's own flag. Constructors fill every field, call SetDefaults
 * and then clear the flag, so a new or rebuilt object starts unchanged. Clone keeps the ID and
 * deep-copies the definition and every log entry, while CopyNew sets the ID to 0 and builds each
 * entry with that entry's own CopyNew. Both copy methods assign through the setters, which mark
 * the copy dirty, so they clear the flag as their last step.
 */
using System;
using System.Collections.Generic;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Misc
{
    public class SynchronizationLog : BaseEntity
    {
        #region Private Fields
        /// <summary>
        /// Starts at 0, the same value CopyNew gives to its copies.
        /// </summary>
        private int id;
        private string description = string.Empty;
        private string cPUIdHash = string.Empty;
        private int autoSynchMinutes;
        private Definition externalSourceType;
        private string externalOptions = string.Empty;
        /// <summary>
        /// Today is midnight of the current date, unlike the Now used for the creation and update
        /// stamps.
        /// </summary>
        private DateTime lastSynchronized = DateTime.Today;
        private DateTime dateCreated = DateTime.Now;
        private DateTime lastUpdated = DateTime.Now;
        /// <summary>
        /// Its setter compares by reference, so only a different array instance counts as a change.
        /// It stays null until a value is passed in.
        /// </summary>
        private byte[] dBRowVersion;
        /// <summary>
        /// Exposed only through a getter, so callers change its contents directly. Adding or
        /// removing entries never affects IsDirty, because the getter does not look at this list.
        /// </summary>
        private List<SynchronizationLogEntry> synchronizationLogEntries;
        #endregion

        #region Constructors
        /// <summary>
        /// Creates a new Definition so that the IsDirty getter, Clone and CopyNew always have an
        /// object to read.
        /// </summary>
        public SynchronizationLog()
        {
            this.id = 0;
            this.description = string.Empty;
            this.cPUIdHash = string.Empty;
            this.autoSynchMinutes = 0;
            this.externalSourceType = new Definition();
            this.externalOptions = string.Empty;
            this.lastSynchronized = DateTime.Today;
            this.dateCreated = DateTime.Now;
            this.lastUpdated = DateTime.Now;
            this.dBRowVersion = null;
            this.synchronizationLogEntries = new List<SynchronizationLogEntry>();

            // The flag is cleared after SetDefaults, so a new object reads as unchanged whatever
            // SetDefaults does.
            SetDefaults();
            this.IsDirty = false;
        }

        /// <summary>
        /// Stores the given definition itself, not a copy, so the caller and this object share one
        /// instance and its dirty flag. IsDirty tolerates null here, but Clone and CopyNew
        /// dereference it and need it to be non-null.
        /// </summary>
        public SynchronizationLog(Definition externalSourceType)
        {
            this.id = 0;
            this.description = string.Empty;
            this.cPUIdHash = string.Empty;
            this.autoSynchMinutes = 0;
            this.externalSourceType = externalSourceType;
            this.externalOptions = string.Empty;
            this.lastSynchronized = DateTime.Today;
            this.dateCreated = DateTime.Now;
            this.lastUpdated = DateTime.Now;
            this.dBRowVersion = null;
            this.synchronizationLogEntries = new List<SynchronizationLogEntry>();

            SetDefaults();
            this.IsDirty = false;
        }

        /// <summary>
        /// Chains to the parameterless constructor, then writes the field directly, which bypasses
        /// the ID setter so no change is recorded.
        /// </summary>
        public SynchronizationLog(int id) : this()
        {
            this.id = id;

            this.IsDirty = false;
        }

        /// <summary>
        /// Rebuilds a record from known values. The chained constructor first supplies a new
        /// Definition and an empty entry list. Every value is then written straight to its field,
        /// so the dirty flag is not set. Entries are not taken here and must be added to
        /// SynchronizationLogEntries afterward.
        /// </summary>
        public SynchronizationLog(
            int id,
            string description,
            string cPUIdHash,
            int autoSynchMinutes,
            Definition externalSourceType,
            string externalOptions,
            DateTime lastSynchronized,
            DateTime dateCreated,
            DateTime lastUpdated,
            byte[] dBRowVersion) : this()
        {
            this.id = id;
            this.description = description;
            this.cPUIdHash = cPUIdHash;
            this.autoSynchMinutes = autoSynchMinutes;
            this.externalSourceType = externalSourceType;
            this.externalOptions = externalOptions;
            this.lastSynchronized = lastSynchronized;
            this.dateCreated = dateCreated;
            this.lastUpdated = lastUpdated;
            this.dBRowVersion = dBRowVersion;

            this.IsDirty = false;
        }
        #endregion

        #region Public Members
        #region Clone and Copy methods
        /// <summary>
        /// Returns an independent copy with the same ID. The definition and each entry are cloned,
        /// but DBRowVersion is the same array reference.
        /// </summary>
        public SynchronizationLog Clone()
        {
            // The current definition only seeds the constructor and is replaced by a clone below,
            // so the copy does not share it.
            SynchronizationLog obj = new SynchronizationLog(this.externalSourceType);
            obj.ID = this.id;
            obj.Description = this.description;
            obj.CPUIdHash = this.cPUIdHash;
            obj.AutoSynchMinutes = this.autoSynchMinutes;
            obj.ExternalSourceType = this.externalSourceType.Clone();
            obj.ExternalOptions = this.externalOptions;
            obj.LastSynchronized = this.lastSynchronized;
            obj.DateCreated = this.dateCreated;
            obj.LastUpdated = this.lastUpdated;
            obj.DBRowVersion = this.dBRowVersion;
            obj.SynchronizationLogEntries.Clear();
            foreach (SynchronizationLogEntry item in this.SynchronizationLogEntries)
            {
                obj.SynchronizationLogEntries.Add(item.Clone());
            }
            // Each setter call above set the flag, so it is cleared last to return an unchanged
            // copy.
            obj.IsDirty = false;

            return obj;
        }

        /// <summary>
        /// Returns a duplicate with ID 0, and each entry comes from that entry's own CopyNew rather
        /// than Clone. The timestamps and row version still come from this object.
        /// </summary>
        public SynchronizationLog CopyNew()
        {
            SynchronizationLog obj = new SynchronizationLog(this.externalSourceType);
            obj.ID = 0;
            obj.Description = this.description;
            obj.CPUIdHash = this.cPUIdHash;
            obj.AutoSynchMinutes = this.autoSynchMinutes;
            obj.ExternalSourceType = this.externalSourceType.Clone();
            obj.ExternalOptions = this.externalOptions;
            obj.LastSynchronized = this.lastSynchronized;
            obj.DateCreated = this.dateCreated;
            obj.LastUpdated = this.lastUpdated;
            obj.DBRowVersion = this.dBRowVersion;
            // The constructor used above starts with an empty list, so entries can be added here
            // without clearing it first.
            foreach (SynchronizationLogEntry item in this.SynchronizationLogEntries)
            {
                obj.SynchronizationLogEntries.Add(item.CopyNew());
            }
            obj.IsDirty = false;

            return obj;
        }
        #endregion

        #region Properties with backing store
        public int ID
        {
            get { return this.id; }
            set
            {
                // Every scalar setter works this way: writing 5 over 5 leaves IsDirty untouched,
                // while writing 5 over 6 sets it.
                if (this.id != value)
                {
                    this.id = value;
                    this.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Strings compare by content here, so assigning an equal string built elsewhere does not
        /// mark the object dirty.
        /// </summary>
        public string Description
        {
            get { return this.description; }
            set
            {
                if (this.description != value)
                {
                    this.description = value;
                    this.IsDirty = true;
                }
            }
        }

        public string CPUIdHash
        {
            get { return this.cPUIdHash; }
            set
            {
                if (this.cPUIdHash != value)
                {
                    this.cPUIdHash = value;
                    this.IsDirty = true;
                }
            }
        }

        public int AutoSynchMinutes
        {
            get { return this.autoSynchMinutes; }
            set
            {
                if (this.autoSynchMinutes != value)
                {
                    this.autoSynchMinutes = value;
                    this.IsDirty = true;
                }
            }
        }

        public Definition ExternalSourceType
        {
            get { return this.externalSourceType; }
            set
            {
                // Compared by reference, so assigning a different Definition with matching
                // contents still marks the object dirty. The IsDirty getter then follows the new
                // instance's flag.
                if (!ReferenceEquals(this.externalSourceType, value))
                {
                    this.externalSourceType = value;
                    this.IsDirty = true;
                }
            }
        }

        public string ExternalOptions
        {
            get { return this.externalOptions; }
            set
            {
                if (this.externalOptions != value)
                {
                    this.externalOptions = value;
                    this.IsDirty = true;
                }
            }
        }

        public DateTime LastSynchronized
        {
            get { return this.lastSynchronized; }
            set
            {
                if (this.lastSynchronized != value)
                {
                    this.lastSynchronized = value;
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
                if (!ReferenceEquals(this.dBRowVersion, value))
                {
                    this.dBRowVersion = value;
                    this.IsDirty = true;
                }
            }
        }
        #endregion

        #region List properties
        public List<SynchronizationLogEntry> SynchronizationLogEntries
        {
            get { return this.synchronizationLogEntries; }
        }
        #endregion

        #region Other Stuff
        /// <summary>
        /// Only the getter is overridden, so assignments to IsDirty go to the base setter. Setting
        /// the flag to false clears only this object's own flag, and a dirty external source
        /// definition still makes this getter return true.
        /// </summary>
        public override bool IsDirty
        {
            get
            {
                bool dirty = base.IsDirty;
                dirty = dirty || ((externalSourceType != null) && externalSourceType.IsDirty);
                return dirty;
            }
        }

        /// <summary>
        /// String.Format renders a null description as an empty string, so the result is never
        /// null.
        /// </summary>
        public override string ToString()
        {
            string result = string.Empty;
            result += string.Format("{0}", this.description);
            return result;
        }
        #endregion
        #endregion
    }
}
