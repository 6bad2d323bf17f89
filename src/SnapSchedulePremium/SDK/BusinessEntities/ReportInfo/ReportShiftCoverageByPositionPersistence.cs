/*
 * Loads shift-coverage-by-position report records from the ReportShiftCoverageByPosition table and
 * turns lists of them into a flat DataSet for reporting. Read and ReadAll run a query on the
 * caller's connection and pass each DataRow to Populate, which copies eighteen columns onto a new
 * entity and then clears its dirty flag. CreateDataset works the other way: it builds one table
 * with the same eighteen columns and writes one row per entity. Both directions take their column
 * names from View.ReportShiftCoverageByPosition, so a column added to one side has to be added to
 * the other. The class keeps no state between calls.
 */
using System;
using System.Data;
using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedulePremium.SDK.Schema;
using View = TORSATRA.SnapSchedulePremium.SDK.Schema.View;
using System.Collections.Generic;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ReportInfo
{
	/// <summary>
	/// Reads <see cref="ReportShiftCoverageByPosition"/> records and converts them into report datasets.
	/// </summary>
	static class ReportShiftCoverageByPositionPersistence
	{
		#region Methods

		#region Persistence

		/// <summary>
		/// Retrieves the entity assocated with the given <paramref name="id"/> and populates it
		///with the data stored in the persistent store.
		/// </summary>
		/// <param name="id">The ID of the entity to retrieve.</param>
		internal static ReportShiftCoverageByPosition Read( ConnectionWrapper connection, int id )
		{
			// The entity is created before the ID check, so an ID of 0 or an ID with no matching
			// row returns an empty entity instead of null, and callers cannot detect "not found"
			// by testing for null.
			ReportShiftCoverageByPosition report = new ReportShiftCoverageByPosition();
			// An ID of 0 skips the query completely; for example, Read(connection, 0) returns a
			// default entity without touching the database.
			if ( id != 0 )
			{
				string queryStr = "SELECT * FROM [ReportShiftCoverageByPosition] WHERE ID = @id";

				CommandWrapper cmd = Sql.CreateCommand( queryStr, connection );
				// The ID goes in as a typed Int parameter, so it is never pasted into the SQL
				// text.
				cmd.AddParameter( "@id", SqlDbType.Int ).Value = id;

				DataRow row = Sql.GetSingleRow( Sql.ExecuteDataSet( cmd ) );
				// When no row comes back, Populate is skipped, so neither the fields nor IsDirty
				// are set here.
				if ( row != null )
				{
					Populate( report, connection, row );
				}
			}
			return report;
		}

		/// <summary>
		/// Loads every row with no filter and no ORDER BY, so the list follows whatever order the
		/// database returns; a table with no rows gives an empty list.
		/// </summary>
		internal static List<ReportShiftCoverageByPosition> ReadAll( ConnectionWrapper connection )
		{
			List<ReportShiftCoverageByPosition> reports = new List<ReportShiftCoverageByPosition>();

			string queryStr = "SELECT * FROM [ReportShiftCoverageByPosition]";

			CommandWrapper cmd = Sql.CreateCommand( queryStr, connection );

			DataTable table = Sql.GetSingleTable( Sql.ExecuteDataSet( cmd ) );

			foreach ( DataRow row in table.Rows )
			{
				// Each row gets its own new entity, so no two list items share any state.
				ReportShiftCoverageByPosition report = new ReportShiftCoverageByPosition();
				Populate( report, connection, row );
				reports.Add( report );
			}

			return reports;
		}

		#endregion Persistence

		/// <summary>
		/// Populates the given <paramref name="entity"/> from the information
		/// stored in the given <paramref name="row"/>.
		/// </summary>
		/// <param name="entity">The entity to populate.</param>
		/// <param name="row">The row containing a record that represents the serialized data.</param>
		internal static void Populate( ReportShiftCoverageByPosition entity, ConnectionWrapper connection, DataRow row )
		{
			// Only the row is checked here; entity is used without a check, and connection is
			// accepted but never used by this method.
			ArgumentValidation.CheckNull( row, "row" );

			// Each column is read with the Sql helper that matches its type, using the name
			// constant from the View schema.
			entity.ID = Sql.ReadInt( row, View.ReportShiftCoverageByPosition.ID );
			entity.ShiftLocationID = Sql.ReadInt( row, View.ReportShiftCoverageByPosition.ShiftLocationID );
			entity.ShiftLocationCode = Sql.ReadString( row, View.ReportShiftCoverageByPosition.ShiftLocationCode );
			entity.ShiftLocation = Sql.ReadString( row, View.ReportShiftCoverageByPosition.ShiftLocation );
			entity.Date = Sql.ReadDateTime( row, View.ReportShiftCoverageByPosition.Date );
			entity.DayOfWeek = Sql.ReadString( row, View.ReportShiftCoverageByPosition.DayOfWeek );
			entity.ShiftCode = Sql.ReadString( row, View.ReportShiftCoverageByPosition.ShiftCode );
			entity.ShiftDescription = Sql.ReadString( row, View.ReportShiftCoverageByPosition.ShiftDescription );
			// The default shift start and end are read as times, separately from the Date column.
			entity.DefaultShiftStartTime = Sql.ReadTime( row, View.ReportShiftCoverageByPosition.DefaultShiftStartTime );
			entity.DefaultShiftEndTime = Sql.ReadTime( row, View.ReportShiftCoverageByPosition.DefaultShiftEndTime );
			entity.PositionID = Sql.ReadInt( row, View.ReportShiftCoverageByPosition.PositionID );
			entity.PositionDescription = Sql.ReadString( row, View.ReportShiftCoverageByPosition.PositionDescription );
			entity.PositionDisplayOrder = Sql.ReadInt( row, View.ReportShiftCoverageByPosition.PositionDisplayOrder );
			entity.ShiftCategoryID = Sql.ReadInt( row, View.ReportShiftCoverageByPosition.ShiftCategoryID );
			entity.ShiftCategory = Sql.ReadString( row, View.ReportShiftCoverageByPosition.ShiftCategory );
			// The three counts are read as doubles, so fractional values such as 1.5 required
			// staff keep their fraction.
			entity.RequiredCount = Sql.ReadDouble( row, View.ReportShiftCoverageByPosition.RequiredCount );
			entity.AssignedCount = Sql.ReadDouble( row, View.ReportShiftCoverageByPosition.AssignedCount );
			entity.OnCallCount = Sql.ReadDouble( row, View.ReportShiftCoverageByPosition.OnCallCount );

			// This comes after every assignment, so a freshly loaded entity is not treated as
			// changed.
			entity.IsDirty = false;
		}

		/// <summary>
		/// Converts a list of <see cref="ReportShiftCoverageByPosition"/> objects into a dataset that can be
		/// used to show the object graph in a report.
		/// </summary>
		/// <param name="entities">The entities.</param>
		/// <returns></returns>
		internal static DataSet CreateDataset( List<ReportShiftCoverageByPosition> entities )
		{
			DataSet dataset = new DataSet();
			// A single table named "Table" is the only table in the returned dataset.
			DataTable table = new DataTable( "Table" );

			// Columns are added in the same order Populate reads them, and each one uses the same
			// View name that Sql.Write targets below.
			Sql.AddColumn( table, View.ReportShiftCoverageByPosition.ID );
			Sql.AddColumn( table, View.ReportShiftCoverageByPosition.ShiftLocationID );
			Sql.AddColumn( table, View.ReportShiftCoverageByPosition.ShiftLocationCode );
			Sql.AddColumn( table, View.ReportShiftCoverageByPosition.ShiftLocation );
			Sql.AddColumn( table, View.ReportShiftCoverageByPosition.Date );
			Sql.AddColumn( table, View.ReportShiftCoverageByPosition.DayOfWeek );
			Sql.AddColumn( table, View.ReportShiftCoverageByPosition.ShiftCode );
			Sql.AddColumn( table, View.ReportShiftCoverageByPosition.ShiftDescription );
			Sql.AddColumn( table, View.ReportShiftCoverageByPosition.DefaultShiftStartTime );
			Sql.AddColumn( table, View.ReportShiftCoverageByPosition.DefaultShiftEndTime );
			Sql.AddColumn( table, View.ReportShiftCoverageByPosition.PositionID );
			Sql.AddColumn( table, View.ReportShiftCoverageByPosition.PositionDescription );
			Sql.AddColumn( table, View.ReportShiftCoverageByPosition.PositionDisplayOrder );
			Sql.AddColumn( table, View.ReportShiftCoverageByPosition.ShiftCategoryID );
			Sql.AddColumn( table, View.ReportShiftCoverageByPosition.ShiftCategory );
			Sql.AddColumn( table, View.ReportShiftCoverageByPosition.RequiredCount );
			Sql.AddColumn( table, View.ReportShiftCoverageByPosition.AssignedCount );
			Sql.AddColumn( table, View.ReportShiftCoverageByPosition.OnCallCount );

			// An empty list produces a dataset whose table has all eighteen columns and no rows.
			foreach ( ReportShiftCoverageByPosition entity in entities )
			{
				// NewRow gives a row with this table's schema, but the row is not part of the
				// table until it is added at the end of the loop.
				DataRow row = table.NewRow();

				Sql.Write( row, View.ReportShiftCoverageByPosition.ID, entity.ID );
				Sql.Write( row, View.ReportShiftCoverageByPosition.ShiftLocationID, entity.ShiftLocationID );
				Sql.Write( row, View.ReportShiftCoverageByPosition.ShiftLocationCode, entity.ShiftLocationCode );
				Sql.Write( row, View.ReportShiftCoverageByPosition.ShiftLocation, entity.ShiftLocation );
				Sql.Write( row, View.ReportShiftCoverageByPosition.Date, entity.Date );
				Sql.Write( row, View.ReportShiftCoverageByPosition.DayOfWeek, entity.DayOfWeek );
				Sql.Write( row, View.ReportShiftCoverageByPosition.ShiftCode, entity.ShiftCode );
				Sql.Write( row, View.ReportShiftCoverageByPosition.ShiftDescription, entity.ShiftDescription );
				Sql.Write( row, View.ReportShiftCoverageByPosition.DefaultShiftStartTime, entity.DefaultShiftStartTime );
				Sql.Write( row, View.ReportShiftCoverageByPosition.DefaultShiftEndTime, entity.DefaultShiftEndTime );
				Sql.Write( row, View.ReportShiftCoverageByPosition.PositionID, entity.PositionID );
				Sql.Write( row, View.ReportShiftCoverageByPosition.PositionDescription, entity.PositionDescription );
				Sql.Write( row, View.ReportShiftCoverageByPosition.PositionDisplayOrder, entity.PositionDisplayOrder );
				Sql.Write( row, View.ReportShiftCoverageByPosition.ShiftCategoryID, entity.ShiftCategoryID );
				Sql.Write( row, View.ReportShiftCoverageByPosition.ShiftCategory, entity.ShiftCategory );
				// The counts are written as doubles, matching the doubles Populate read.
				Sql.Write( row, View.ReportShiftCoverageByPosition.RequiredCount, entity.RequiredCount );
				Sql.Write( row, View.ReportShiftCoverageByPosition.AssignedCount, entity.AssignedCount );
				Sql.Write( row, View.ReportShiftCoverageByPosition.OnCallCount, entity.OnCallCount );

				// The row is attached only after all eighteen fields are written, so a Write that
				// throws leaves no half-filled row in the table.
				table.Rows.Add( row );
			}

			// The table is added to the dataset only after all rows are filled.
			dataset.Tables.Add( table );
			return dataset;
		}

		#endregion Methods

	}
}
