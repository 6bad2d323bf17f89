using System.Collections.Generic;
using System.Data;

using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;

using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.BusinessInfo;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo
{
    /// <summary>
    /// <para>Summary description for ShiftDataManager.</para>
    /// <para>Code generated on 5/29/2017 9:21:42 AM.</para>
    /// <para>Standard Base: 1.0.2.</para>
    /// </summary>
    public class ShiftDataManager : BaseDataManager
    {
        /// <summary>
        /// The constructor is internal, so instances come only from inside this assembly.
        /// </summary>
        internal ShiftDataManager()
            : base()
        { }
        /// <summary>
        /// <para>Reads the shifts entites.</para>
        /// <para>Code generated on 5/29/2017 9:21:42 AM.</para>
        /// <para>Standard Base: 1.0.2.</para>
        /// </summary>
        /// <returns>A list of shift entites.</returns>
        public List<Shift> ReadShifts()
        {
            List<Shift> shiftList = null;

            // The shifts and all their locations are read on one connection. That costs one shift
            // query plus one location query per shift.
            using (ConnectionWrapper connection = Sql.GetConnection())
            {
                shiftList = ShiftPersistence.Instance.ReadAll(connection);

                foreach (Shift shift in shiftList)
                {
                    // Replaces the Location that ReadAll returned with a full read by its ID. Each
                    // shift must already carry a Location object holding at least the ID.
                    shift.Location = LocationPersistence.Instance.Read(connection, shift.Location.ID);
                }
            }

            return shiftList;
        }
        /// <summary>
        /// <para>Reads the shifts as a dictionary.</para>
        /// <para>Summary of the dictionary: Key [int] -> Value [Shift].</para>
        /// <para>Code generated on 5/29/2017 9:21:42 AM.</para>
        /// <para>Standard Base: 1.0.2.</para>
        /// </summary>
        /// <returns>A dictionary of shift entites.</returns>
        public Dictionary<int, Shift> ReadShiftDictionary()
        {
            Dictionary<int, Shift> shiftDictionary = new Dictionary<int, Shift>();

            List<Shift> entityList = ReadShifts();
            foreach (Shift entity in entityList)
            {
                // Dictionary.Add throws if two shifts share an ID, so IDs must be unique.
                shiftDictionary.Add(entity.ID, entity);
            }

            return shiftDictionary;
        }
        /// <summary>
        /// <para>Reads the specified shift entity.</para>
        /// <para>Code generated on 5/29/2017 9:21:42 AM.</para>
        /// <para>Standard Base: 1.0.2.</para>
        /// </summary>
        /// <param name="shiftID">The ID of the shift entity.</param>
        /// <returns>The shift entity.</returns>
        public Shift ReadShift(int shiftID)
        {
            Shift shift = null;

            using (ConnectionWrapper connection = Sql.GetConnection())
            {
                shift = ShiftPersistence.Instance.Read(connection, shiftID);
                shift.Location = LocationPersistence.Instance.Read(connection, shift.Location.ID);
            }

            return shift;
        }
        /// <summary>
        /// <para>Reads the specified shift entity.</para>
        /// <para>Code generated on 5/29/2017 9:21:42 AM.</para>
        /// <para>Standard Base: 1.0.2.</para>
        /// </summary>
        /// <param name="code">The Code of the shift entity.</param>
        /// <returns>The shift entity.</returns>
        public Shift ReadShift(string code)
        {
            // Stays 0 when no shift has the code. The lookup below then runs with ID 0.
            int shiftID = 0;
            using (ConnectionWrapper connection = Sql.GetConnection())
            {
                const string sql = "SELECT ID FROM Shift WHERE Code = @code";
                CommandWrapper selectCommand = Sql.CreateCommand(sql, connection);
                Sql.SetParameter(selectCommand, "@code", Schema.Shift.Code, code);
                DataTable entityList = Sql.GetSingleTable(Sql.ExecuteDataSet(selectCommand));
                if (entityList.Rows.Count > 0)
                {
                    // Only the first matching row is used if several shifts share the code.
                    shiftID = Sql.ReadInt(entityList.Rows[0], Schema.Shift.ID);
                }
            }
            return ReadShift(shiftID);
        }
        /// <summary>
        /// <para>Saves the shift entity.</para>
        /// <para>Code generated on 5/29/2017 9:21:42 AM.</para>
        /// <para>Standard Base: 1.0.2.</para>
        /// </summary>
        /// <param name="shift">The shift entity.</param>
        /// <returns>Status.</returns>
        public bool SaveShift(Shift shift)
        {
            bool status = true;

            ArgumentValidation.CheckNull(shift, "Shift");

            using (TransactionWrapper transaction = Sql.GetTransaction())
            {
                using (ConnectionWrapper connection = Sql.GetConnection())
                {
                    // The bitwise & keeps status false once any save reports failure.
                    status = status & ShiftPersistence.Instance.Save(connection, shift);
                }

                // Complete is called only when the save succeeded. On failure the transaction is
                // disposed without it.
                if (status)
                {
                    transaction.Complete();
                }
            }
            return status;

        }
    }
}
