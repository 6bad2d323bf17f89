/*
 * Maps rows of the ShiftAssignmentSummary view to ShiftAssignmentSummary entities and builds a
 * DataSet from a list of them. Read and ReadAll fetch rows and pass each one to Populate, which
 * also performs one Definition read per row on the same connection. CreateDataset writes the same
 * six columns that Populate reads, using the IDs of the entity's Shift and Definition.
 */
using System.Collections.Generic;
using System.Data;

using TORSATRA.SqlDriver.SDK;
using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedulePremium.SDK.Schema.View;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.EmployeeInfo;


namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo
{
    internal static class ShiftAssignmentSummaryPersistence
    {
        internal static ShiftAssignmentSummary Read(ConnectionWrapper connection, int id)
        {
            ShiftAssignmentSummary entity = new ShiftAssignmentSummary();
            // An id of 0 skips the query, and a missing row skips Populate, so the method returns
            // a default entity rather than null in both cases.
            if (id != 0)
            {
                string SQLStr = "SELECT * FROM [ShiftAssignmentSummary] WHERE ID = @id";
                CommandWrapper cmd = Sql.CreateCommand(SQLStr, connection);
                cmd.AddParameter("@id", SqlDbType.Int).Value = id;
                DataRow row = Sql.GetSingleRow(Sql.ExecuteDataSet(cmd));
                if (row != null)
                {
                    Populate(entity, connection, row);
                }
            }
            return entity;
        }

        internal static List<ShiftAssignmentSummary> ReadAll(ConnectionWrapper connection)
        {
            List<ShiftAssignmentSummary> entities = new List<ShiftAssignmentSummary>();
            string SQLStr = "SELECT * FROM [ShiftAssignmentSummary]";
            CommandWrapper cmd = Sql.CreateCommand(SQLStr, connection);
            DataTable table = Sql.GetSingleTable(Sql.ExecuteDataSet(cmd));
            // One entity per row in the order the view returns them; each Populate call issues its
            // own Definition read, so N rows cost N extra reads.
            foreach (DataRow row in table.Rows)
            {
                ShiftAssignmentSummary entity = new ShiftAssignmentSummary();
                Populate(entity, connection, row);
                entities.Add(entity);
            }
            return entities;
        }

        internal static void Populate(ShiftAssignmentSummary entity, ConnectionWrapper connection, DataRow row)
        {
            // Only the row is checked here; entity is used unchecked.
            ArgumentValidation.CheckNull(row, "row");

            entity.Date = Sql.ReadDateTime(row, Schema.View.ShiftAssignmentSummary.Date);
            // Only the ID is set on this Shift; callers that need full shift details must load or
            // substitute them.
            entity.Shift = new Shift(Sql.ReadInt(row, Schema.View.ShiftAssignmentSummary.ShiftID)); // int
            entity.ID = Sql.ReadInt(row, Schema.View.ShiftAssignmentSummary.ID); // int
            entity.Definition = DefinitionPersistence.Instance.Read(connection,Sql.ReadInt(row, Schema.View.ShiftAssignmentSummary.Definition_DefID)); // int
            entity.TotalCount = Sql.ReadInt(row, Schema.View.ShiftAssignmentSummary.TotalCount); // int
            entity.TotalDuration = Sql.ReadInt(row, Schema.View.ShiftAssignmentSummary.TotalDuration); // int
            // Cleared last, after all the assignments above, so a freshly populated entity reads
            // as unchanged.
            entity.IsDirty = false;
        }

        internal static DataSet CreateDataset(List<ShiftAssignmentSummary> entities)
        {
            DataSet ds = new DataSet();

            //table
            DataTable table = new DataTable("Table");
            // The column set mirrors the fields Populate reads, so Populate can read back a table
            // built here.
            Sql.AddColumn(table, Schema.View.ShiftAssignmentSummary.Date);
            Sql.AddColumn(table, Schema.View.ShiftAssignmentSummary.ShiftID); // int
            Sql.AddColumn(table, Schema.View.ShiftAssignmentSummary.ID); // int
            Sql.AddColumn(table, Schema.View.ShiftAssignmentSummary.Definition_DefID); // int
            Sql.AddColumn(table, Schema.View.ShiftAssignmentSummary.TotalCount); // int
            Sql.AddColumn(table, Schema.View.ShiftAssignmentSummary.TotalDuration); // int

            foreach (ShiftAssignmentSummary entity in entities)
            {
                DataRow row = table.NewRow();
                Sql.Write(row, Schema.View.ShiftAssignmentSummary.Date, entity.Date);
                // Requires entity.Shift and entity.Definition to be non-null, since only their IDs
                // are written.
                Sql.Write(row, Schema.View.ShiftAssignmentSummary.ShiftID, entity.Shift.ID);
                Sql.Write(row, Schema.View.ShiftAssignmentSummary.ID, entity.ID);
                Sql.Write(row, Schema.View.ShiftAssignmentSummary.Definition_DefID, entity.Definition.ID);
                Sql.Write(row, Schema.View.ShiftAssignmentSummary.TotalCount, entity.TotalCount);
                Sql.Write(row, Schema.View.ShiftAssignmentSummary.TotalDuration, entity.TotalDuration);
                table.Rows.Add(row);
            }
            ds.Tables.Add(table);
            return ds;
        }
    }
}
