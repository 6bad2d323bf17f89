using System;
using System.Data;
using System.Collections.Generic;

using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.EmployeeInfo;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo
{
	/// <summary>
	/// Data manager that handles persistence of the <see cref="Punch" /> entity object.
	/// </summary>
	public class PunchDataManager : BaseDataManager
	{
		internal PunchDataManager()
		{
			// empty because it is an internal singleton.
		}

		#region Helpers

		/// <summary>
		/// Groups every entry whose DateOffset falls in the range by its PunchID, so punches can be
		/// matched to their entries without a query per punch. Entries for punches outside the
		/// caller's employee or shift filter are read too and simply go unused.
		/// </summary>
		private Dictionary<int, List<PunchEntry>> ReadPunchEntryListDictionary( DateTime startDate, DateTime endDate )
		{
			Dictionary<int, List<PunchEntry>> punchEntryListDictionary;
			using ( ConnectionWrapper connection = Sql.GetConnection() )
			{
				punchEntryListDictionary = new Dictionary<int, List<PunchEntry>>();
				// Both bounds are inclusive and are compared as day offsets, not dates, so
				// startDate and endDate are first converted with DateRange.DateToDaysOffset.
				string commandText = "SELECT * FROM PunchEntry " +
					" WHERE PunchEntry.DateOffset >= @startDateOffset " +
					"AND PunchEntry.DateOffset <= @endDateOffset " +
					"ORDER BY PunchEntry.DateOffset";
				CommandWrapper cmd = Sql.CreateCommand( commandText, connection );
				Sql.SetParameter( cmd, "@startDateOffset", Schema.PunchEntry.DateOffset, DateRange.DateToDaysOffset( startDate ) );
				Sql.SetParameter( cmd, "@endDateOffset", Schema.PunchEntry.DateOffset, DateRange.DateToDaysOffset( endDate ) );
				DataTable table = Sql.GetSingleTable( Sql.ExecuteDataSet( cmd ) );
				foreach ( DataRow row in table.Rows )
				{
					PunchEntry punchEntry = new PunchEntry();
					PunchEntryPersistence.Instance.Populate( punchEntry, connection, row );
					// A punch with several entries hits this key repeatedly; only the first entry
					// creates the list, and later ones append to it in DateOffset order.
					if ( !punchEntryListDictionary.ContainsKey( punchEntry.PunchID ) )
					{
						punchEntryListDictionary.Add( punchEntry.PunchID, new List<PunchEntry>() );
					}
					punchEntryListDictionary[punchEntry.PunchID].Add( punchEntry );
				}
			}
			return punchEntryListDictionary;
		}

		#endregion // Helpers

		#region Read

		/// <summary>
		/// Returns all the Punches for the given date range
		/// </summary>
		/// <param name="startDate"></param>
		/// <param name="endDate"></param>
		/// <returns>A list of punches</returns>
		public List<Punch> ReadPunches( DateTime startDate, DateTime endDate )
		{
			// Zero for employeeID and shiftID means no filter, and null dictionaries leave Shift
			// and Employee as Populate set them.
			return ReadPunches( startDate, endDate, 0, 0, null, null );
		}

		/// <summary>
		/// Returns the punch collection for the given date range
		/// </summary>
		/// <param name="startDate">First date of the range</param>
		/// <param name="endDate">Last date of the range</param>
		/// <param name="shiftDictionary">The shift dictionary.</param>
		/// <param name="employeeDictionary">The employee dictionary.</param>
		/// <returns>
		/// a collection containing punches that fall on or between the starting date and the ending date
		/// </returns>
		/// <remarks>
		/// can take dictionaries of employees and shifts that should either be populated already or need to be populated prior to th ecall expecting that the punchdatamanager would not need to do it.  
		/// if the dictionaries are null, we can do this and ignore the patterns in our object map (i.e. punch.employee is null)
		/// </remarks>
		public List<Punch> ReadPunches( DateTime startDate, DateTime endDate, Dictionary<int, Shift> shiftDictionary, Dictionary<int, Employee> employeeDictionary )
		{
			return ReadPunches( startDate, endDate, 0, 0, shiftDictionary, employeeDictionary );
		}


		/// <summary>
		/// reads punches based on the parameters for filtering
		/// </summary>
		/// <param name="startDate">what should be the first punch's assignment date</param>
		/// <param name="endDate">what should be the last punch's assignment date</param>
		/// <param name="employeeID">if &gt; 0, filter punches for this employee</param>
		/// <param name="shiftID">if &gt; 0 filter by this shift</param>
		/// <param name="employeeDictionary">optional, but suggested since it saves queries</param>
		/// <param name="shiftDictionary">optional, but suggested since it saves queries</param>
		/// <returns></returns>
		public List<Punch> ReadPunches( DateTime startDate, DateTime endDate, int employeeID, int shiftID, Dictionary<int, Shift> shiftDictionary, Dictionary<int, Employee> employeeDictionary )
		{
			List<Punch> punchList;
			using ( ConnectionWrapper connection = Sql.GetConnection() )
			{
				//first read all the punchentries for the days, these will be put together into a dictionary
				Dictionary<int, List<PunchEntry>> punchEntryListDictionary = ReadPunchEntryListDictionary( startDate, endDate );

				punchList = new List<Punch>();
				string commandText = "SELECT * FROM Punch " +
					" WHERE Punch.SnapshotAssignmentDate >= @startDate " +
					"AND Punch.SnapshotAssignmentDate <= @endDate ";

				// The optional filters are appended to the SQL text and their parameters are set
				// under the same conditions below; both checks must stay in step or the command
				// will have an unbound or unused parameter.
				if ( employeeID > 0 )
				{
					commandText += "AND Punch.EmployeeID = @employeeID ";
				}
				if ( shiftID > 0 )
				{
					commandText += "AND Punch.ShiftID = @shiftID ";
				}
				commandText += "ORDER BY Punch.SnapshotAssignmentDate";
				CommandWrapper cmd = Sql.CreateCommand( commandText, connection );
				Sql.SetParameter( cmd, "@startDate", Schema.Punch.SnapshotAssignmentDate, startDate );
				Sql.SetParameter( cmd, "@endDate", Schema.Punch.SnapshotAssignmentDate, endDate );
				if ( employeeID > 0 )
				{
					Sql.SetParameter( cmd, "@employeeID", Schema.Punch.EmployeeID, employeeID );
				}
				if ( shiftID > 0 )
				{
					Sql.SetParameter( cmd, "@shiftID", Schema.Punch.ShiftID, shiftID );
				}
				DataTable table = Sql.GetSingleTable( Sql.ExecuteDataSet( cmd ) );
				foreach ( DataRow row in table.Rows )
				{
					Punch punch = new Punch();
					PunchPersistence.Instance.Populate( punch, connection, row );

					// if the dictionaries are there, populate from there.
					if ( shiftDictionary != null && shiftDictionary.ContainsKey( punch.Shift.ID ) )
					{
						punch.Shift = shiftDictionary[punch.Shift.ID];
					}
					if ( employeeDictionary != null && employeeDictionary.ContainsKey( punch.Employee.ID ) )
					{
						punch.Employee = employeeDictionary[punch.Employee.ID];
					}

					// put in the punchEntries for this punch.
					if ( punchEntryListDictionary.ContainsKey( punch.ID ) )
					{
						// A punch with no entries in the range keeps whatever PunchEntries
						// Populate left, usually an empty list.
						punch.PunchEntries.AddRange( punchEntryListDictionary[punch.ID] );
					}
					// Setting Shift, Employee and entries above may mark the punch dirty, so the
					// flag is reset after loading to show it matches the database.
					punch.IsDirty = false;
					punchList.Add( punch );
				}
			}
			return punchList;
		}

		/// <summary>
		/// Given a <paramref name="punchID"/>, reads a single <see cref="Punch" /> out of the
		/// database. If the punchID does not matchup with an existing record, null is simply returned.
		/// </summary>
		/// <param name="punchID">The ID used to lookup a punch in the database.</param>
		/// <returns>A punch entity object that represents the record in the database that matches the
		/// given ID.</returns>
		public Punch ReadPunch( Int32 punchID )
		{
			Punch punch = null;
			using ( ConnectionWrapper connection = Sql.GetConnection() )
			{
				// PopulatePunchEntries rejects a null punch, so an unknown ID raises an error here
				// rather than returning null as the summary says.
				punch = PunchPersistence.Instance.Read( connection, punchID );
				PopulatePunchEntries( punch );
			}
			return punch;
		}

		/// <summary>
		/// Populates the punch entries of the given <paramref name="punch"/> with their current
		/// database values.
		/// </summary>
		/// <param name="punch">The punch.</param>
		private void PopulatePunchEntries( Punch punch )
		{
			ArgumentValidation.CheckNull( punch, "punch" );
			ArgumentValidation.CheckNull( punch.PunchEntries, "punch.PunchEntries" );

			punch.PunchEntries.Clear();

			using ( ConnectionWrapper connection = Sql.GetConnection() )
			{
				// This opens its own connection, separate from the one the caller holds.
				string commandText = string.Format( "SELECT * FROM PunchEntry WHERE PunchID = @punchID " );

				CommandWrapper cmd = Sql.CreateCommand( commandText, connection );
				Sql.SetParameter( cmd, "@punchID", Schema.PunchEntry.PunchID, punch.ID );
				DataTable punchEntriesTable = Sql.GetSingleTable( Sql.ExecuteDataSet( cmd ) );

				if ( punchEntriesTable != null )
				{
					foreach ( DataRow row in punchEntriesTable.Rows )
					{
						PunchEntry punchEntry = new PunchEntry();
						PunchEntryPersistence.Instance.Populate( punchEntry, connection, row );
						punch.PunchEntries.Add( punchEntry );
					}
				}
			}
		}

		#endregion // Read

		#region Write

		/// <summary>
		/// Commits the data in the given <see cref="Punch" /> entity out to the database.
		/// </summary>
		/// <param name="punch">The <see cref="Punch" /> object to commit to the database.</param>
		/// <returns>True if successful.</returns>
		public bool SavePunch( Punch punch )
		{
			bool success = true;
			ArgumentValidation.CheckNull( punch, "Punch" );
			using ( TransactionWrapper transaction = Sql.GetTransaction() )
			{
				using ( ConnectionWrapper connection = Sql.GetConnection() )
				{
					// An ID of zero means the punch has not been stored yet. It is saved first so
					// that it gets an ID, which each entry then takes as its PunchID.
					if ( punch.ID == 0 )
					{
						//if new, save the punch first so that
						//we will be able to attach this new punchID to our punchEntries
						success &= PunchPersistence.Instance.Save( connection, punch );
						foreach ( PunchEntry entry in punch.PunchEntries )
						{
							// Deleting a punch also deletes all its entries, while an entry
							// already marked for deletion stays marked even when the punch is
							// kept.
							entry.MarkedForDeletion = entry.MarkedForDeletion | punch.MarkedForDeletion;
							// Each entry's DateOffset is set again from the punch's assignment
							// date on every save, so ReadPunchEntryListDictionary finds the
							// entries under the same days as their punch.
							entry.DateOffset = DateRange.DateToDaysOffset( punch.SnapshotAssignmentDate );
							entry.PunchID = punch.ID;
							success &= PunchEntryPersistence.Instance.Save( connection, entry );
						}
					}
					else
					{
						//if not new save the punchEntries first so that we can check for PunchEntry Locking, and if it passes
						//we can safely save the Punch which makes it "official" in the database
						foreach ( PunchEntry entry in punch.PunchEntries )
						{
							entry.MarkedForDeletion = entry.MarkedForDeletion | punch.MarkedForDeletion;
							entry.DateOffset = DateRange.DateToDaysOffset( punch.SnapshotAssignmentDate );
							entry.PunchID = punch.ID;
							success &= PunchEntryPersistence.Instance.Save( connection, entry );
						}
						// The &= accumulation keeps running after a failure, so later saves still
						// execute, but the transaction is left uncompleted and rolls back.
						success &= PunchPersistence.Instance.Save( connection, punch );
					}
				}
				// Complete is called only when every save succeeded; otherwise disposing the
				// wrapper discards all writes made here.
				if ( success )
				{
					transaction.Complete();
				}
			}
			return success;
		}


		#endregion // Write
	}
}
