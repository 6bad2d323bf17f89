using System;

using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Misc {
    /// <summary>
    /// Persistence class for the SynchronizationLogEntry entity. Nothing in the SDK reads or saves
    /// the entries yet; PersistenceManager only clears the per-thread instance.
    /// </summary>
    internal class SynchronizationLogEntryPersistence : BaseEntityPersistence {

        #region Singleton Implementation

        /// <summary>
        /// Each thread gets its own instance. KillInstance clears only the calling thread's
        /// instance.
        /// </summary>
        [ThreadStatic()]
        private static SynchronizationLogEntryPersistence instance;

        public static SynchronizationLogEntryPersistence Instance {
            get {
                if(instance == null) {
                    instance = new SynchronizationLogEntryPersistence();
                }
                return instance;
            }
        }

        public static void KillInstance() {
            if (instance != null) {
                instance = null;
            }
        }

        #endregion
    }
}
