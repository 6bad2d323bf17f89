/*
 * Loads shift premium policies with their child shift and date rows, and saves one policy with its
 * children inside a transaction. Reads fetch the policy rows first, then load the child rows for
 * every loaded policy in one call per child kind and attach them by policy ID. A save first
 * reconciles the in-memory child lists against the stored child rows, so stored children absent
 * from memory get marked for deletion. It then writes parent and children in an order that depends
 * on whether the policy itself is marked for deletion.
 */
using System;
using System.Collections.Generic;
using System.Data;

using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedulePremium.SDK.Schema;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo
{
    public class ShiftPremiumPolicyDataManager : BaseDataManager
    {
        #region Constructors

        /// <summary>
        /// Internal, so instances can only be created from within this assembly.
        /// </summary>
        internal ShiftPremiumPolicyDataManager()
        {
        }

        #endregion

        #region Public Methods
#region ShiftPremiumPolcies

        public List<ShiftPremiumPolicy> ReadShiftPremiumPolicies()
        {
            using (ConnectionWrapper connection = Sql.GetConnection())
            {
                List<ShiftPremiumPolicy> shiftPremiumPolicies = new List<ShiftPremiumPolicy>();

                // The Code ordering fixes the order of the returned list; attaching children
                // afterwards does not change it.
                String SQL = "SELECT * FROM ShiftPremiumPolicy ORDER BY Code";
                CommandWrapper cmd = Sql.CreateCommand(SQL, connection);

                DataTable table = Sql.GetSingleTable(Sql.ExecuteDataSet(cmd));

                foreach (DataRow dr in table.Rows)
                {
                    ShiftPremiumPolicy shiftPremiumPolicy = new ShiftPremiumPolicy();
                    ShiftPremiumPolicyPersistence.Instance.Populate(shiftPremiumPolicy, connection, dr);
                    shiftPremiumPolicies.Add(shiftPremiumPolicy);
                }

                // Children are attached only after every policy is built, so each child kind is
                // read in a single call for the whole list rather than once per policy.
                PopulateShifts(shiftPremiumPolicies);
                PopulateDates(shiftPremiumPolicies);

                return shiftPremiumPolicies;
            }
        }

        /// <summary>
        /// Opens its own connection, reads every shift row belonging to the given policies, groups
        /// them by ShiftPremiumPolicyID, then replaces each policy's shift list with its group.
        /// </summary>
        private void PopulateShifts(List<ShiftPremiumPolicy> shiftPremiumPolicies)
        {
            using (ConnectionWrapper conn = Sql.GetConnection())
            {
                List<ShiftPremiumPolicyShift> scheduleReplacementLogs = ShiftPremiumPolicyShiftPersistence.Instance.ReadAll(conn,
                    shiftPremiumPolicies);

                // Groups rows by parent ID so each policy gets its rows with one lookup instead of
                // a scan of all rows.
                Dictionary<int, List<ShiftPremiumPolicyShift>> policyShiftLookup = new Dictionary<int, List<ShiftPremiumPolicyShift>>();
                foreach (ShiftPremiumPolicyShift shiftPremiumPolicyShift in scheduleReplacementLogs)
                {
                    List<ShiftPremiumPolicyShift> relatedShifts = null;
                    if (policyShiftLookup.ContainsKey(shiftPremiumPolicyShift.ShiftPremiumPolicyID))
                    {
                        relatedShifts = policyShiftLookup[shiftPremiumPolicyShift.ShiftPremiumPolicyID];
                    }
                    else
                    {
                        relatedShifts = new List<ShiftPremiumPolicyShift>();
                        policyShiftLookup.Add(shiftPremiumPolicyShift.ShiftPremiumPolicyID, relatedShifts);
                    }

                    relatedShifts.Add(shiftPremiumPolicyShift);
                }

                foreach (ShiftPremiumPolicy shiftPremiumPolicy in shiftPremiumPolicies)
                {
                    // Clearing first means repeated population never duplicates entries, and a
                    // policy with no stored rows ends with an empty list.
                    shiftPremiumPolicy.ShiftPremiumPolicyShifts.Clear();
                    if (policyShiftLookup.ContainsKey(shiftPremiumPolicy.ID))
                    {
                        shiftPremiumPolicy.ShiftPremiumPolicyShifts.AddRange(policyShiftLookup[shiftPremiumPolicy.ID]);
                    }
                }
            }
        }

        /// <summary>
        /// Same grouping as PopulateShifts, applied to the date rows.
        /// </summary>
        private void PopulateDates(List<ShiftPremiumPolicy> shiftPremiumPolicies)
        {
            using (ConnectionWrapper conn = Sql.GetConnection())
            {
                List<ShiftPremiumPolicyDate> scheduleReplacementLogs = ShiftPremiumPolicyDatePersistence.Instance.ReadAll(conn,
                    shiftPremiumPolicies);

                Dictionary<int, List<ShiftPremiumPolicyDate>> policyDateLookup = new Dictionary<int, List<ShiftPremiumPolicyDate>>();
                foreach (ShiftPremiumPolicyDate shiftPremiumPolicyDate in scheduleReplacementLogs)
                {
                    List<ShiftPremiumPolicyDate> relatedDates = null;
                    if (policyDateLookup.ContainsKey(shiftPremiumPolicyDate.ShiftPremiumPolicyID))
                    {
                        relatedDates = policyDateLookup[shiftPremiumPolicyDate.ShiftPremiumPolicyID];
                    }
                    else
                    {
                        relatedDates = new List<ShiftPremiumPolicyDate>();
                        policyDateLookup.Add(shiftPremiumPolicyDate.ShiftPremiumPolicyID, relatedDates);
                    }

                    relatedDates.Add(shiftPremiumPolicyDate);
                }

                foreach (ShiftPremiumPolicy shiftPremiumPolicy in shiftPremiumPolicies)
                {
                    shiftPremiumPolicy.ShiftPremiumPolicyDates.Clear();
                    if (policyDateLookup.ContainsKey(shiftPremiumPolicy.ID))
                    {
                        shiftPremiumPolicy.ShiftPremiumPolicyDates.AddRange(policyDateLookup[shiftPremiumPolicy.ID]);
                    }
                }
            }
        }

        /// <summary>
        /// Dictionary.Add throws an ArgumentException if two loaded policies share an ID.
        /// </summary>
        public Dictionary<int, ShiftPremiumPolicy> ReadShiftPremiumPolicyDictionary()
        {
            Dictionary<int, ShiftPremiumPolicy> shiftPremiumPolicys = new Dictionary<int, ShiftPremiumPolicy>();

            List<ShiftPremiumPolicy> tempList = ReadShiftPremiumPolicies();

            foreach (ShiftPremiumPolicy shiftPremiumPolicy in tempList)
            {
                shiftPremiumPolicys.Add(shiftPremiumPolicy.ID, shiftPremiumPolicy);
            }

            return shiftPremiumPolicys;
        }

        public ShiftPremiumPolicy ReadShiftPremiumPolicy(int shiftPremiumPolicyID)
        {
            ShiftPremiumPolicy result = null;

            using (ConnectionWrapper connection = Sql.GetConnection())
            {
                result = ShiftPremiumPolicyPersistence.Instance.Read(connection, shiftPremiumPolicyID);
                // The single policy is wrapped in a one-element list so the list-based population
                // helpers can serve it.
                List<ShiftPremiumPolicy> shiftPremiumPolicy = new List<ShiftPremiumPolicy>();
                shiftPremiumPolicy.Add(result);
                PopulateShifts(shiftPremiumPolicy);
                PopulateDates(shiftPremiumPolicy);
            }

            return result;
        }
        /// <summary>
        /// Returns true only if reconciliation and every persistence call reported success; the
        /// success flags are combined with &amp;=.
        /// </summary>
        public bool SaveShiftPremiumPolicy(ShiftPremiumPolicy shiftPremiumPolicy)
        {
            bool success = true;

            ArgumentValidation.CheckNull(shiftPremiumPolicy, "shiftPremiumPolicy");

            using (TransactionWrapper transaction = Sql.GetTransaction())
            {
                using (ConnectionWrapper connection = Sql.GetConnection())
                {
                    // Must run before the child saves, because it appends stored-but-dropped
                    // children marked for deletion to the policy's lists; for a new policy with ID
                    // 0 it does nothing.
                    UpdateChildRecords(connection, shiftPremiumPolicy);

                    if (!shiftPremiumPolicy.MarkedForDeletion)
                    {
                        // A policy that is kept is saved before its children, so the ID copied
                        // into each child below is the one it holds after this save.
                        success &= ShiftPremiumPolicyPersistence.Instance.Save(connection, shiftPremiumPolicy);
                    }

                    foreach (ShiftPremiumPolicyShift shiftPremiumPolicyShift in shiftPremiumPolicy.ShiftPremiumPolicyShifts)
                    {
                        // The |= keeps a child that is already marked for deletion marked, and
                        // forces every child to be deleted when the parent is.
                        shiftPremiumPolicyShift.MarkedForDeletion |= shiftPremiumPolicy.MarkedForDeletion;
                        shiftPremiumPolicyShift.ShiftPremiumPolicyID = shiftPremiumPolicy.ID;
                    }

                    success &= ShiftPremiumPolicyShiftPersistence.Instance.BulkSave(connection, shiftPremiumPolicy.ShiftPremiumPolicyShifts);

                    foreach (ShiftPremiumPolicyDate shiftPremiumPolicyDate in shiftPremiumPolicy.ShiftPremiumPolicyDates)
                    {
                        shiftPremiumPolicyDate.MarkedForDeletion |= shiftPremiumPolicy.MarkedForDeletion;
                        shiftPremiumPolicyDate.ShiftPremiumPolicyID = shiftPremiumPolicy.ID;
                    }

                    success &= ShiftPremiumPolicyDatePersistence.Instance.BulkSave(connection, shiftPremiumPolicy.ShiftPremiumPolicyDates);

                    if (shiftPremiumPolicy.MarkedForDeletion)
                    {
                        // A policy being deleted is written only after all its child rows have
                        // been handled.
                        success &= ShiftPremiumPolicyPersistence.Instance.Save(connection, shiftPremiumPolicy);
                    }
                }

                if (success)
                {
                    // Complete is reached only when every step succeeded; a single false skips it.
                    transaction.Complete();
                }
            }

            return success;
        }

#endregion

#region ShiftPremiumPolicy

        private bool UpdateChildRecords(ConnectionWrapper connection, ShiftPremiumPolicy shiftPremiumPolicy)
        {
            bool success = true;
            // A policy with ID 0 has no stored children, so there is nothing to reconcile.
            if (shiftPremiumPolicy.ID != 0)
            {
                string commandText = string.Empty;
                // Both queries run as one batch and are expected to come back as two tables:
                // shifts first, then dates.
                commandText += "SELECT * FROM ShiftPremiumPolicyShift WHERE ShiftPremiumPolicyID = @shiftPremiumPolicyID; ";
                commandText += "SELECT * FROM ShiftPremiumPolicyDate WHERE ShiftPremiumPolicyID = @shiftPremiumPolicyID; ";



                CommandWrapper command = Sql.CreateCommand(commandText, connection);

                Sql.SetParameter(command, "@shiftPremiumPolicyID", Schema.ShiftPremiumPolicyShift.ShiftPremiumPolicyID, shiftPremiumPolicy.ID);
                DataSet ds = Sql.ExecuteDataSet(command);

                // Any other table count returns false without touching either child list.
                if (ds.Tables.Count == 2)
                {
                    UpdateShiftPremiumPolicyShifts(connection, shiftPremiumPolicy, ds.Tables[0]);
                    UpdateShiftPremiumPolicyDates(connection, shiftPremiumPolicy, ds.Tables[1]);
                }
                else
                {
                    success = false;
                }
            }

            return success;
        }

        /// <summary>
        /// Reconciles the policy's shift list with its stored rows, keyed by row ID. Example:
        /// stored IDs 5 (shift 10) and 6 (shift 11), and in memory a new child for shift 10 plus a
        /// child with ID 9. The new child adopts ID 5, and 5 is removed from ids. ID 9 is not
        /// stored, so it is reset to 0 and will be inserted. ID 6 is left over, so it is marked for
        /// deletion and appended.
        /// </summary>
        private void UpdateShiftPremiumPolicyShifts(ConnectionWrapper connection, ShiftPremiumPolicy shiftPremiumPolicy, DataTable table)
        {
            Dictionary<int, ShiftPremiumPolicyShift> ids = new Dictionary<int, ShiftPremiumPolicyShift>();

            ShiftPremiumPolicyShiftPersistence.Instance.PopulateDictionary(ids, connection, table);

            foreach (ShiftPremiumPolicyShift shiftPremiumPolicyShift in shiftPremiumPolicy.ShiftPremiumPolicyShifts)
            {
                // A new child for a shift that already has a stored row takes that row's ID, so it
                // updates the row instead of inserting a duplicate. The loop has no break, so if
                // several rows match, the last one wins.
                if (shiftPremiumPolicyShift.ID == 0 && !shiftPremiumPolicyShift.MarkedForDeletion)
                {
                    foreach (ShiftPremiumPolicyShift shiftPremiumPolicyShift1 in ids.Values)
                    {
                        if (shiftPremiumPolicyShift1.Shift.ID == shiftPremiumPolicyShift.Shift.ID)
                        {
                            shiftPremiumPolicyShift.ID = shiftPremiumPolicyShift1.ID;
                        }
                    }
                }

                if (shiftPremiumPolicyShift.ID != 0)
                {
                    // Removing the matched ID leaves in ids only the stored rows that no in-memory
                    // child claims. A second new child for the same shift then finds the ID
                    // already removed and falls to the reset below.
                    if (ids.ContainsKey(shiftPremiumPolicyShift.ID))
                    {
                        ids.Remove(shiftPremiumPolicyShift.ID);
                    }
                    else if (!shiftPremiumPolicyShift.MarkedForDeletion)
                    {
                        // The stored row is gone, so a child that is kept is reset to ID 0 and
                        // inserted as new.
                        shiftPremiumPolicyShift.ID = 0;
                    }
                }
            }

            foreach (ShiftPremiumPolicyShift shiftPremiumPolicyShift in ids.Values)
            {
                // These deletion-marked entries stay in the caller's policy object after the save.
                shiftPremiumPolicyShift.MarkedForDeletion = true;
                shiftPremiumPolicy.ShiftPremiumPolicyShifts.Add(shiftPremiumPolicyShift);
            }
        }

        /// <summary>
        /// Same reconciliation as for shifts, except that a new child matches a stored row by equal
        /// Date instead of by shift ID.
        /// </summary>
        private void UpdateShiftPremiumPolicyDates(ConnectionWrapper connection, ShiftPremiumPolicy shiftPremiumPolicy, DataTable table)
        {
            Dictionary<int, ShiftPremiumPolicyDate> ids = new Dictionary<int, ShiftPremiumPolicyDate>();

            ShiftPremiumPolicyDatePersistence.Instance.PopulateDictionary(ids, connection, table);

            foreach (ShiftPremiumPolicyDate shiftPremiumPolicyDate in shiftPremiumPolicy.ShiftPremiumPolicyDates)
            {
                if (shiftPremiumPolicyDate.ID == 0 && !shiftPremiumPolicyDate.MarkedForDeletion)
                {
                    foreach (ShiftPremiumPolicyDate shiftPremiumPolicyDate1 in ids.Values)
                    {
                        if (shiftPremiumPolicyDate1.Date == shiftPremiumPolicyDate.Date)
                        {
                            shiftPremiumPolicyDate.ID = shiftPremiumPolicyDate1.ID;
                        }
                    }
                }

                if (shiftPremiumPolicyDate.ID != 0)
                {
                    if (ids.ContainsKey(shiftPremiumPolicyDate.ID))
                    {
                        ids.Remove(shiftPremiumPolicyDate.ID);
                    }
                    else if (!shiftPremiumPolicyDate.MarkedForDeletion)
                    {
                        shiftPremiumPolicyDate.ID = 0;
                    }
                }
            }

            foreach (ShiftPremiumPolicyDate shiftPremiumPolicyDate in ids.Values)
            {
                shiftPremiumPolicyDate.MarkedForDeletion = true;
                shiftPremiumPolicy.ShiftPremiumPolicyDates.Add(shiftPremiumPolicyDate);
            }
        }
#endregion
        #endregion
    }
}
