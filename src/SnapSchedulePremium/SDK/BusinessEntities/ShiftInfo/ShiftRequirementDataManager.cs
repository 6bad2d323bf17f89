/*
 * Loads shift requirements from the ShiftRequirement table and saves single requirements, opening
 * a connection per call and handing row mapping and storage to
 * ShiftRequirementPersistence.Instance. The ranged read builds its SQL text from an optional shift
 * filter and maps each row into a new entity. It can swap in a Shift instance supplied by the
 * caller and clears dirty state before returning. Saving wraps the persistence call in a
 * transaction that is completed only when the save succeeds.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.PatternInfo;
using TORSATRA.SnapSchedulePremium.SDK.Schema;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo
{
    public class ShiftRequirementDataManager : BaseDataManager
    {
        internal ShiftRequirementDataManager()
        {
        }


        #region SnapshotDataSource required functions

        public List<ShiftRequirement> ReadShiftRequirements(DateTime startDate, DateTime endDate)
        {
            // A null dictionary and a shiftID of 0 mean no shift substitution and no shift filter.
            return this.ReadShiftRequirements(startDate, endDate, null, 0);
        }
        public List<ShiftRequirement> ReadShiftRequirements(DateTime startDate, DateTime endDate, Dictionary<int, Shift> shiftDictionary)
        {
            return this.ReadShiftRequirements(startDate, endDate, shiftDictionary, 0);
        }
        public List<ShiftRequirement> ReadShiftRequirements(DateTime startDate, DateTime endDate, Dictionary<int, Shift> shiftDictionary, int shiftID)
        {
            using (ConnectionWrapper conn = Sql.GetConnection())
            {
                List<ShiftRequirement> shiftRequirements = new List<ShiftRequirement>();

                // Both date bounds are inclusive: a range from the 1st to the 7th returns rows
                // dated on either end.
                string sql = "SELECT ShiftRequirement.* FROM ShiftRequirement WHERE ShiftRequirement.Date >= @startDate AND ShiftRequirement.Date <= @endDate ";
                // A shiftID of 0 means every shift; any other value adds the clause. The parameter
                // below is set under the same test, so the clause and its parameter always appear
                // together.
                if (shiftID != 0)
                {
                    sql += "AND ShiftRequirement.ShiftID = @shiftID ";
                }

                CommandWrapper cmd = Sql.CreateCommand(sql, conn);
                Sql.SetParameter(cmd, "@startDate", Schema.ShiftRequirement.Date, startDate);
                Sql.SetParameter(cmd, "@endDate", Schema.ShiftRequirement.Date, endDate);
                if (shiftID != 0)
                {
                    Sql.SetParameter(cmd, "@shiftID", Schema.ShiftRequirement.ShiftID, shiftID);
                }

                DataTable shiftRequirementTable = Sql.GetSingleTable(Sql.ExecuteDataSet(cmd));

                foreach (DataRow shiftRequirementRow in shiftRequirementTable.Rows)
                {
                    ShiftRequirement shiftRequirement = new ShiftRequirement();

                    ShiftRequirementPersistence.Instance.Populate(shiftRequirement, conn, shiftRequirementRow);

                    // Rows whose shift ID is absent from the dictionary keep the Shift produced by
                    // Populate. Rows whose ID is present share the caller's instance, so several
                    // requirements can point at one Shift object.
                    if ((shiftDictionary != null) &&
                        shiftDictionary.ContainsKey(shiftRequirement.Shift.ID))
                    {
                        shiftRequirement.Shift = shiftDictionary[shiftRequirement.Shift.ID];
                    }

                    // Cleared after population and the Shift swap so that freshly loaded entities
                    // report no unsaved changes.
                    shiftRequirement.IsDirty = false;

                    shiftRequirements.Add(shiftRequirement);
                }

                return shiftRequirements;
            }
        }
        #endregion

        public ShiftRequirement ReadShiftRequirement(int shiftRequirementID)
        {
            ShiftRequirement shiftRequirement = null;

            using (ConnectionWrapper conn = Sql.GetConnection())
            {
                // The result is whatever Read returns for that id, and the connection is disposed
                // before it is returned.
                shiftRequirement = ShiftRequirementPersistence.Instance.Read(conn, shiftRequirementID);
            }

            return shiftRequirement;
        }

        public bool SaveShiftRequirement(ShiftRequirement shiftRequirement)
        {
            bool finalResult = true;

            ArgumentValidation.CheckNull(shiftRequirement, "ShiftRequirement");

            // The transaction is opened before the connection, and the connection is disposed
            // before Complete is called.
            using (TransactionWrapper trans = Sql.GetTransaction())
            {
                using (ConnectionWrapper conn = Sql.GetConnection())
                {
                    // Because finalResult starts true, this leaves it equal to Save's result.
                    finalResult &= ShiftRequirementPersistence.Instance.Save(conn, shiftRequirement);
                }

                // On a false result, Complete is skipped, the transaction is disposed uncompleted,
                // and false is returned.
                if (finalResult)
                {
                    trans.Complete();
                }
            }

            return finalResult;
        }
    }
}
