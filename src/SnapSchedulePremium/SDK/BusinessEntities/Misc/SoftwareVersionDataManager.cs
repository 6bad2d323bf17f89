using System.Data;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;
using TORSATRA.Framework.SDK;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Misc {
	internal class SoftwareVersionDataManager : BaseDataManager {
		/// <summary>
		/// Both queries share one connection; the version record is read by the highest ID, not by
		/// date.
		/// </summary>
		public SoftwareVersionHistory ReadLastSoftwareVersionHistory() {
			using(ConnectionWrapper connection = Sql.GetConnection()) {
				// get last version installed on this app database
				int lastVersionInstalledID = 0;
				// MAX returns a single row even when the table is empty, so the row count check
				// alone does not prove a version exists.
				string sql = "SELECT CONVERT(int, MAX(ID)) AS ID FROM SoftwareVersionHistory ";
				CommandWrapper command = Sql.CreateCommand(sql, connection);
				DataTable table = Sql.GetSingleTable(Sql.ExecuteDataSet(command));
				if (ArgumentValidation.CheckNull(table, "table") && table.Rows.Count == 1) {
					lastVersionInstalledID = Sql.ReadInt(table.Rows[0], Schema.SoftwareVersionHistory.ID);
				}
				
				// now read (don't use persistence read pattern because this gives an extra unnecessary sql execution)
				SoftwareVersionHistory softwareVersion = SoftwareVersionHistoryPersistence.Instance.Read(connection, lastVersionInstalledID);
				// The record is marked clean so it is not treated as having pending changes.
				softwareVersion.IsDirty = false;
				return softwareVersion;
			}
		}
	}
}
