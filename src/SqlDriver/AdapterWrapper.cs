/*
 * Pairs a DataTable with a SqlDataAdapter, and sets the adapter's insert, update and delete
 * commands from the SqlCommand inside a CommandWrapper; the adapter and table are exposed
 * together.
 */
using System.Data;
using System.Data.SqlClient;

namespace TORSATRA.SqlDriver
{
	internal class AdapterWrapper
	{
		private DataTable dataTable;
		private SqlDataAdapter adapter;

		internal AdapterWrapper(DataTable dataTable)
		{
			this.adapter = new SqlDataAdapter();
			// A batch size of 0 lets ADO.NET send updates in the largest batches the server can
			// handle.
			this.adapter.UpdateBatchSize = 0;
			this.dataTable = dataTable;
		}

		internal void SetInsertCommand(CommandWrapper commandWrapper)
		{
			this.adapter.InsertCommand = commandWrapper.Command;

			return;
		}

		internal void SetUpdateCommand(CommandWrapper commandWrapper)
		{
			this.adapter.UpdateCommand = commandWrapper.Command;

			return;
		}

		internal void SetDeleteCommand(CommandWrapper commandWrapper)
		{
			this.adapter.DeleteCommand = commandWrapper.Command;

			return;
		}

		internal SqlDataAdapter Adapter
		{
			get
			{
				return this.adapter;
			}
		}

		internal DataTable DataTable
		{
			get
			{
				return this.dataTable;
			}
		}
	}
}
