/*
 * Loads and saves the business information record together with its overtime pay policy and its
 * non-working days, using singleton persistence objects over the SQL driver. Reading uses the
 * first stored ID, or saves a default record when none exists, then attaches the non-working days
 * and reloads the overtime policy by its ID. Saving runs inside one transaction. The overtime
 * policy is written before the business record and removed after it, with the non-working days in
 * between. The transaction is completed only when every write reports success.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;

using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;

using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;
using BusinessInformationSchema = TORSATRA.SnapSchedulePremium.SDK.Schema.BusinessInformation;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.BusinessInfo
{
    public class BusinessInformationDataManager : BaseDataManager
    {
        #region Class Constructors and Destructors

        internal BusinessInformationDataManager()
        {
        }

        #endregion Class Constructors and Destructors

        #region Read Methods

        public BusinessInformation ReadBusinessInformation()
        {
            BusinessInformation businessInformation = new BusinessInformation();
            string Query;

            // This connection stays open for the whole read; when no row exists,
            // SaveBusinessInformation opens its own transaction and connection while this one is
            // still open.
            using (ConnectionWrapper connection = Sql.GetConnection())
            {
                Query = "SELECT ID FROM BusinessInformation";
                CommandWrapper command = Sql.CreateCommand(Query, connection);

                // Every ID in the table is fetched, but only the first row is used below.
                DataTable schedules = Sql.GetSingleTable(Sql.ExecuteDataSet(command));

                // With two or more rows, the first row's ID is used, as in the single-row branch,
                // and the other rows are ignored.
                if (schedules.Rows.Count > 1)
                {
                    businessInformation = BusinessInformationPersistence.Instance.Read(connection, Sql.ReadInt(schedules.Rows[0], BusinessInformationSchema.ID));
                }
                else if (schedules.Rows.Count == 0)
                {
                    // create a new business information
                    SaveBusinessInformation(businessInformation);
                }
                else
                {
                    businessInformation = BusinessInformationPersistence.Instance.Read(connection,
                        Sql.ReadInt(schedules.Rows[0], BusinessInformationSchema.ID));
                }

                // Runs in every branch, including after a default record is saved; ReadAll takes
                // only the connection, so every row it returns is appended to the list.
                businessInformation.NonWorkingDays.AddRange(
                    NonWorkingDayPersistence.Instance.ReadAll(connection));
                // read the overtime
                businessInformation.OvertimePayPolicy = OvertimePayPolicyPersistence.Instance.Read(connection, businessInformation.OvertimePayPolicy.ID);

            }

            return businessInformation;
        }

        #endregion Read Methods

        #region Write Methods

        public bool SaveBusinessInformation(BusinessInformation businessInformation)
        {
            // Starts true and is combined with &=, which still evaluates each later save after one
            // fails, so one false makes the whole result false.
            bool success = true;
            // A null argument is rejected before any transaction or connection is opened.
            ArgumentValidation.CheckNull(businessInformation, "businessInformation");

            using (TransactionWrapper transaction = Sql.GetTransaction())
            {
                using (ConnectionWrapper connection = Sql.GetConnection())
                {
                    // do not save deleted components up front
                    if (!businessInformation.MarkedForDeletion)
                    {
                        // we need to save them first so there's a FK set
                        success &= OvertimePayPolicyPersistence.Instance.Save(connection, businessInformation.OvertimePayPolicy);
                        // save business info
                        success &= BusinessInformationPersistence.Instance.Save(connection, businessInformation);
                    }

                    // the list items don't need to be saved as dirty since everything is checked for state
                    // simpler persistence of the object
                    foreach (NonWorkingDay nonWorkingDay in businessInformation.NonWorkingDays)
                    {
                        // |= keeps a day that is already marked for deletion marked, and marks
                        // every day when the parent is being deleted.
                        nonWorkingDay.MarkedForDeletion |= businessInformation.MarkedForDeletion;

                        // The parent ID is copied after the parent save has run, so each day is
                        // saved with the business information's current ID.
                        nonWorkingDay.BusinessInformationID = businessInformation.ID;
                        success &= NonWorkingDayPersistence.Instance.Save(connection, nonWorkingDay);
                    }

                    if (businessInformation.MarkedForDeletion)
                    {
                        // remove components after sub data has been removed
                        success &= BusinessInformationPersistence.Instance.Save(connection, businessInformation);
                        // The policy is flagged here, so deleting the business information also
                        // deletes its overtime policy, after the business row.
                        businessInformation.OvertimePayPolicy.MarkedForDeletion = true;
                        success &= OvertimePayPolicyPersistence.Instance.Save(connection, businessInformation.OvertimePayPolicy);
                    }
                }

                if (success)
                {
                    // Reached only when every save returned true.
                    transaction.Complete();
                }
            }

            return success;
        }

        #endregion Write Methods
    }
}
