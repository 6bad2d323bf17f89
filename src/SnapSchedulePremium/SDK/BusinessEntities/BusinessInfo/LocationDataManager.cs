using System.Collections.Generic;
using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;
using TORSATRA.SqlDriver.SDK;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.BusinessInfo
{
    /// <summary>
    /// Public entry point for Location reads and saves. Each call opens and disposes its own
    /// connection.
    /// </summary>
    public class LocationDataManager : BaseDataManager
    {
        internal LocationDataManager()
            : base()
        {
        }

        /**
         * Reading
         */

        /// <summary>
        /// Returns an existing Location object from the data store using the unique ID field as
        /// the Location to locate.
        /// </summary>
        public Location ReadLocation(int locationID)
        {
            Location returnObject = null;

            using (ConnectionWrapper connection = Sql.GetConnection())
            {
                returnObject = LocationPersistence.Instance.Read(connection, locationID);
            }

            return returnObject;
        }

        /// <summary>
        /// Returns a List of Location objects.
        /// </summary>
        public List<Location> ReadLocations()
        {
            using (ConnectionWrapper connection = Sql.GetConnection())
            {
                List<Location> returnObject = LocationPersistence.Instance.ReadAll(connection);
                return returnObject;
            }
        }

        /**
         * Saving
         */

        public bool SaveLocation(Location location)
        {
            bool result = true;

            ArgumentValidation.CheckNull(location, "Location");

            using (TransactionWrapper transaction = Sql.GetTransaction())
            {
                using (ConnectionWrapper connection = Sql.GetConnection())
                {
                    result &= LocationPersistence.Instance.Save(connection, location);
                }

                if (result)
                {
                    transaction.Complete();
                }
            }

            return result;
        }
    }
}
