/*
 * Reads and saves time-off reasons by opening a connection through Sql for each call and handing
 * the row work to TimeOffReasonPersistence.Instance. Lookup by code first runs a parameterized
 * query for the ID and then reuses the ID-based read. Saving wraps the persistence call in a
 * transaction that is completed only when that call reports success.
 */
using System.Collections.Generic;
using System.Data;
using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedulePremium.SDK.Schema;
using TORSATRA.SqlDriver.SDK;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.EmployeeInfo
{
    public class TimeOffReasonDataManager : BaseDataManager
    {
        internal TimeOffReasonDataManager()
            : base()
        {
        }

        /**
         * Reading
         */

        /// <summary>
        /// Returns an existing TimeOffReason object from the data store using the unique ID field as
        /// the TimeOffReason to locate.
        /// </summary>
        public TimeOffReason ReadTimeOffReason(int timeOffReasonID)
        {
            // Stays null only if the persistence read itself yields null; the connection is
            // disposed before the value is returned.
            TimeOffReason returnObject = null;

            using (ConnectionWrapper connection = Sql.GetConnection())
            {
                returnObject = TimeOffReasonPersistence.Instance.Read(connection, timeOffReasonID);
            }

            return returnObject;
        }

        public TimeOffReason ReadTimeOffReason(string code)
        {
            // Stays 0 when no row has the code, so the final read is made with ID 0 and returns
            // whatever the persistence layer gives for that ID.
            int timeOffReasonID = 0;

            using (ConnectionWrapper connection = Sql.GetConnection())
            {
                string query = "SELECT ID FROM TimeOffReason WHERE Code = @code";
                CommandWrapper command = Sql.CreateCommand(query, connection);
                Sql.SetParameter(command, "@code", Schema.TimeOffReason.Code, code);
                DataTable table = Sql.GetSingleTable(Sql.ExecuteDataSet(command));

                // If several rows share the code, only the ID from the first returned row is used.
                if (table.Rows.Count > 0)
                {
                    timeOffReasonID = Sql.ReadInt(table.Rows[0], Schema.TimeOffReason.ID);
                }
            }

            // Runs after the lookup connection is disposed, so the ID read opens a second
            // connection of its own.
            return ReadTimeOffReason(timeOffReasonID);
        }

        /// <summary>
        /// Returns a List of TimeOffReason objects.
        /// </summary>
        public List<TimeOffReason> ReadTimeOffReasons()
        {
            using (ConnectionWrapper connection = Sql.GetConnection())
            {
                List<TimeOffReason> returnObject = TimeOffReasonPersistence.Instance.ReadAll(connection);
                return returnObject;
            }
        }

        /// <summary>
        /// Returns a Dictionary of TimeOffReason objects keyed by an Integer which is the ID value of the object.
        /// </summary>
        public Dictionary<int, TimeOffReason> ReadTimeOffReasonDictionary()
        {
            Dictionary<int, TimeOffReason> dictionary = new Dictionary<int, TimeOffReason>();

            foreach (TimeOffReason timeOffReason in ReadTimeOffReasons())
            {
                // Dictionary.Add throws on a repeated key, so two reasons with the same ID would
                // make this method fail instead of overwriting.
                dictionary.Add(timeOffReason.ID, timeOffReason);
            }

            return dictionary;
        }

        /**
         * Saving
         */

        public bool SaveTimeOffReason(TimeOffReason timeOffReason)
        {
            bool result = true;

            // A null argument is rejected before any transaction or connection is opened.
            ArgumentValidation.CheckNull(timeOffReason, "TimeOffReason");

            // The transaction is opened before the connection and outlives it; Complete is called
            // only when the save returned true, so on failure the wrapper is disposed without it.
            using (TransactionWrapper transaction = Sql.GetTransaction())
            {
                using (ConnectionWrapper connection = Sql.GetConnection())
                {
                    result &= TimeOffReasonPersistence.Instance.Save(connection, timeOffReason);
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
