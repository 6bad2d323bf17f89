/*
 * Reads app user roles, one by ID or all of them, and saves one, passing each call to the
 * AppUserRolePersistence singleton over a connection taken from Sql and disposed when the call
 * ends. The save runs inside a transaction that is completed only when the persistence save
 * reports success.
 */
using System.Collections.Generic;

using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.BusinessInfo
{
    public class AppUserRoleDataManager : BaseDataManager
    {
        #region Constructor

        internal AppUserRoleDataManager()
        {
        }

        #endregion

        #region Public Methods

        public AppUserRole ReadAppUserRole(int appUserRoleID)
        {
            using (ConnectionWrapper connection = Sql.GetConnection())
            {
                AppUserRole appUserRole = AppUserRolePersistence.Instance.Read(connection, appUserRoleID);
                return appUserRole;
            }
        }

        public List<AppUserRole> ReadAppUserRoleList()
        {
            using (ConnectionWrapper connection = Sql.GetConnection())
            {
                List<AppUserRole> list = AppUserRolePersistence.Instance.ReadAll(connection);
                return list;
            }
        }



        /// <summary>
        /// The null check runs before any transaction or connection is opened, so a null role never
        /// reaches the database.
        /// </summary>
        public bool SaveAppUserRole(AppUserRole appUserRole)
        {
            // Assume success
            bool status = true;

            // Validate argument
            ArgumentValidation.CheckNull(appUserRole, "appUserRole");

            // Open connection
            using (TransactionWrapper transaction = Sql.GetTransaction())
            {
                using (ConnectionWrapper connection = Sql.GetConnection())
                {
                    status &= AppUserRolePersistence.Instance.Save(connection, appUserRole);
                }

                // Commit transaction
                if (status == true)
                {
                    // Reached only when the save returned true; otherwise the transaction wrapper
                    // is disposed without Complete being called.
                    transaction.Complete();
                }
            }

            return status;
        }
        #endregion
    }
}
