/*
 * Holds one user ID in a static field shared by all threads: SetCurrentUserID overwrites it and
 * GetCurrentUserID returns it, with 0 returned until it is first set.
 */
using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;
using BusinessEntitiesSDK = TORSATRA.SnapSchedulePremium.SDK.BusinessEntities;
using SchemaSDK = TORSATRA.SnapSchedulePremium.SDK.Schema;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.BusinessInfo
{
    internal class CurrentAppUser
    {
        private static int currentAppUserID;

        public static void SetCurrentUserID(int appUserID)
        {
            currentAppUserID = appUserID;
        }

        public static int GetCurrentUserID()
        {
            return currentAppUserID;
        }
        
    }

}
