/*
 * Pairs a DataTable with a SqlDataAdapter so that the adapter's insert, update and delete commands
 * can be set from CommandWrapper objects. The two properties then hand the adapter and table on
 * together.
 */
namespace TORSATRA.SqlDriver.SDK {
    using System.Data;
    using System.Data.SqlClient;

    internal class AdapterWrapper {
        private DataTable dataTable;
        private SqlDataAdapter adapter;

        internal AdapterWrapper(DataTable dataTable) {
            adapter = new SqlDataAdapter();
            // Sends one statement per changed row: Mono's SqlClient cannot batch an insert
            // command whose output parameter returns the new ID.
            adapter.UpdateBatchSize = 1;
            this.dataTable = dataTable;
        }

        /// <summary>
        /// Only the wrapped SqlCommand is kept. SqlDataAdapter.Update throws for a changed row
        /// whose matching command is unset, so each row state to be saved needs its setter called
        /// first.
        /// </summary>
        internal void SetInsertCommand(CommandWrapper commandWrapper) {
            adapter.InsertCommand = commandWrapper.Command;
        }

        internal void SetUpdateCommand(CommandWrapper commandWrapper) {
            adapter.UpdateCommand = commandWrapper.Command;
        }

        internal void SetDeleteCommand(CommandWrapper commandWrapper) {
            adapter.DeleteCommand = commandWrapper.Command;
        }

        internal SqlDataAdapter Adapter {
            get { return adapter; }
        }

        internal DataTable DataTable {
            get { return dataTable; }
        }
    }
}
