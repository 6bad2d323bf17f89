/*
 * Builds a report comparing planned shift assignments with recorded punches over a date range.
 * GenerateReportData reads employees, shifts and business information from the session and asks
 * PunchBusinessRule to pair assignments with punches. It then builds one ParentRecord for each
 * pairing, which flattens the employee, shift, assignment and punch data and computes planned
 * minus recorded hours. Each parent gets a time-sorted list of ChildRecord punch entries.
 * GenerateReportDataSet turns that dictionary into a parent table and a child table, linked by
 * ParentRecord.ID and ChildRecord.ParentID. Parent IDs come from a counter passed by ref, so
 * children carry their parent's ID before any table exists.
 */
using System;
using System.Data;
using System.Collections.Generic;

using TORSATRA.Framework.SDK;

using TORSATRA.SnapSchedulePremium.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.BusinessInfo;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.EmployeeInfo;

using TORSATRA.SnapSchedulePremium.SDK.BusinessRules;

namespace TORSATRA.SnapSchedulePremium.SDK.ReportExtensions
{
    /// <summary>
    /// Instances keep no fields between calls; each GenerateReportData call restarts parent IDs at
    /// 1 in the dictionary it fills.
    /// </summary>
    public class PlannedVsRecordedExtension
    {
        //----------------------------------------------------------------------
        public class ParentRecord
        {
            //----------------------------------------------------------------------
            public int ID = 0;

            //----------------------------------------------------------------------
            public int             ShiftLocationID              = 0;
            /// <summary>
            /// CreateParentRecord copies these from the shift's Location, not from the employee's
            /// home location.
            /// </summary>
            public string          ShiftLocationCode            = string.Empty;
            public string          ShiftLocation                = string.Empty;
            public bool            ShiftLocationActiveStatus    = false;
            public string          ShiftLocationNotes           = string.Empty;

            //----------------------------------------------------------------------
            public int             ShiftID                      = 0;
            public string          ShiftCode                    = string.Empty;
            public string          ShiftDescription             = string.Empty;
            public int             ShiftColor                   = 0;
            /// <summary>
            /// CreateParentRecord always overwrites these with the shift's times. GenerateDataTable
            /// adds them to DateTime.MinValue, so they must be non-negative spans for that addition
            /// to succeed.
            /// </summary>
            public TimeSpan        ShiftDefaultStartTime        = TimeSpan.MinValue;
            public TimeSpan        ShiftDefaultEndTime          = TimeSpan.MinValue;

            //----------------------------------------------------------------------
            public DateTime        AssociationDate              = DateTime.MinValue;

            //----------------------------------------------------------------------
            public int             EmployeeID                   = 0;
            /// <summary>
            /// Identity and grouping data copied from the employee, including the employee's
            /// Position and Team below.
            /// </summary>
            public bool            EmployeeIsActive             = false;
            public string          EmployeeCode                 = string.Empty;
            public string          EmployeeName                 = string.Empty;
            public string          EmployeeHomeLocation         = string.Empty;
            
            public int             PositionID                   = 0;
            /// <summary>
            /// PositionCode and TeamCode hold the ShortDescription of the position or team, and
            /// Position and Team hold its Description.
            /// </summary>
            public string          PositionCode                 = string.Empty;
            public string          Position                     = string.Empty;
            public int             PositionDisplayOrder         = 0;

            public int             TeamID                       = 0;
            public string          TeamCode                     = string.Empty;
            public string          Team                         = string.Empty;
            public int             TeamDisplayOrder             = 0;

            /// <summary>
            /// Copied from the pairing itself, so it is set even when the pairing has no assignment
            /// or no punch.
            /// </summary>
            public DateTime        EarliestStartDateTime        = DateTime.MinValue;

            //----------------------------------------------------------------------
            public int             ShiftAssignmentID            = 0;
            /// <summary>
            /// Built as the assignment's Date plus its StartTime or EndTime. They stay
            /// DateTime.MinValue when the pairing has no shift assignment.
            /// </summary>
            public DateTime        ShiftAssignmentStartDateTime = DateTime.MinValue;
            public DateTime        ShiftAssignmentEndDateTime   = DateTime.MinValue;
            public string          ShiftAssignmentReason        = string.Empty;
            public string          ShiftAssignmentNotes         = string.Empty;
            /// <summary>
            /// Stays 0 when there is no shift assignment, so an unplanned punch shows a negative
            /// difference.
            /// </summary>
            public double          PaidHoursPlanned             = 0;

            //----------------------------------------------------------------------
            public int             PunchID                      = 0;
            /// <summary>
            /// Taken from the punch's earliest and latest punch times. They stay DateTime.MinValue
            /// when the pairing has no punch.
            /// </summary>
            public DateTime        FirstPunchInDateTime         = DateTime.MinValue;
            public DateTime        LastPunchOutDateTime         = DateTime.MinValue;
            /// <summary>
            /// Set whenever the punch has any entries at all, regardless of entry type, so it stays
            /// true after punching out.
            /// </summary>
            public bool            IsPunchedIn                  = false;
            public bool            PunchOutPending              = false;
            public double          PaidHoursRecorded            = 0;
            /// <summary>
            /// PaidHoursPlanned minus PaidHoursRecorded. For example, 8.0 planned and 7.5 recorded
            /// give 0.5; with no punch, recorded is 0 and the result equals the planned hours.
            /// </summary>
            public double          PlannedMinusRecordedHours    = 0;

            //----------------------------------------------------------------------
            public static DataTable GenerateDataTable(
                Dictionary<ParentRecord, List<ChildRecord>> records)
            {
                // Column names here must match the row indexers below exactly. "ID" is also the
                // parent column of the DataSet relation, so it must stay an int and unique.
                DataTable table = new DataTable();
                table.Columns.Add("ID", typeof(int));
                table.Columns.Add("ShiftLocationID", typeof(int));
                table.Columns.Add("ShiftLocationCode", typeof(string));
                table.Columns.Add("ShiftLocation", typeof(string));
                table.Columns.Add("ShiftLocationActiveStatus", typeof(bool));
                table.Columns.Add("ShiftLocationNotes", typeof(string));
                table.Columns.Add("ShiftID", typeof(int));
                table.Columns.Add("ShiftCode", typeof(string));
                table.Columns.Add("ShiftDescription", typeof(string));
                table.Columns.Add("ShiftColor", typeof(int));
                // Typed DateTime although the fields are TimeSpan: the time of day is stored on
                // the date of DateTime.MinValue.
                table.Columns.Add("ShiftDefaultStartTime", typeof(DateTime));
                table.Columns.Add("ShiftDefaultEndTime", typeof(DateTime));

                table.Columns.Add("AssociationDate", typeof(DateTime));
                
                table.Columns.Add("EmployeeID", typeof(int));
                table.Columns.Add("EmployeeIsActive", typeof(bool));
                table.Columns.Add("EmployeeCode", typeof(string));
                table.Columns.Add("EmployeeName", typeof(string));
                table.Columns.Add("EmployeeHomeLocation", typeof(string));
                
                table.Columns.Add("PositionID", typeof(int));
                table.Columns.Add("PositionCode", typeof(string));
                table.Columns.Add("Position", typeof(string));
                table.Columns.Add("PositionDisplayOrder", typeof(int));

                table.Columns.Add("TeamID", typeof(int));
                table.Columns.Add("TeamCode", typeof(string));
                table.Columns.Add("Team", typeof(string));
                table.Columns.Add("TeamDisplayOrder", typeof(int));

                table.Columns.Add("EarliestStartDateTime", typeof(DateTime));

                table.Columns.Add("ShiftAssignmentID", typeof(int));
                table.Columns.Add("ShiftAssignmentStartDateTime", typeof(DateTime));
                table.Columns.Add("ShiftAssignmentEndDateTime", typeof(DateTime));
                table.Columns.Add("ShiftAssignmentReason", typeof(string));
                table.Columns.Add("ShiftAssignmentNotes", typeof(string));
                table.Columns.Add("PaidHoursPlanned", typeof(double));

                table.Columns.Add("PunchID", typeof(int));
                table.Columns.Add("FirstPunchInDateTime", typeof(DateTime));
                table.Columns.Add("LastPunchOutDateTime", typeof(DateTime));
                table.Columns.Add("IsPunchedIn", typeof(bool));
                table.Columns.Add("PunchOutPending", typeof(bool));
                table.Columns.Add("PaidHoursRecorded", typeof(double));
                table.Columns.Add("PlannedMinusRecordedHours", typeof(double));

                // Reads only the keys; the child lists are turned into rows by
                // ChildRecord.GenerateDataTable. Row order is the dictionary's enumeration order,
                // which Dictionary does not promise to match insertion order.
                foreach( ParentRecord record in records.Keys )
                {
                    DataRow row = table.NewRow();

                    row["ID"] = record.ID;
                    row["ShiftLocationID"] = record.ShiftLocationID;
                    row["ShiftLocationCode"] = record.ShiftLocationCode;
                    row["ShiftLocation"] = record.ShiftLocation;
                    row["ShiftLocationActiveStatus"] = record.ShiftLocationActiveStatus;
                    row["ShiftLocationNotes"] = record.ShiftLocationNotes;
                    row["ShiftID"] = record.ShiftID;
                    row["ShiftCode"] = record.ShiftCode;
                    row["ShiftDescription"] = record.ShiftDescription;
                    row["ShiftColor"] = record.ShiftColor;
                    // For example, a default start of 8:00 becomes DateTime.MinValue plus 8 hours,
                    // and only its time part carries meaning.
                    row["ShiftDefaultStartTime"] = DateTime.MinValue.Add(record.ShiftDefaultStartTime);
                    row["ShiftDefaultEndTime"] = DateTime.MinValue.Add(record.ShiftDefaultEndTime);

                    row["AssociationDate"] = record.AssociationDate;

                    row["EmployeeID"] = record.EmployeeID;
                    row["EmployeeIsActive"] = record.EmployeeIsActive;
                    row["EmployeeCode"] = record.EmployeeCode;
                    row["EmployeeName"] = record.EmployeeName;
                    row["EmployeeHomeLocation"] = record.EmployeeHomeLocation;
                    
                    row["PositionID"] = record.PositionID;
                    row["PositionCode"] = record.PositionCode;
                    row["Position"] = record.Position;
                    row["PositionDisplayOrder"] = record.PositionDisplayOrder;

                    row["TeamID"] = record.TeamID;
                    row["TeamCode"] = record.TeamCode;
                    row["Team"] = record.Team;
                    row["TeamDisplayOrder"] = record.TeamDisplayOrder;

                    row["EarliestStartDateTime"] = record.EarliestStartDateTime;

                    row["ShiftAssignmentID"] = record.ShiftAssignmentID;
                    row["ShiftAssignmentStartDateTime"] = record.ShiftAssignmentStartDateTime;
                    row["ShiftAssignmentEndDateTime"] = record.ShiftAssignmentEndDateTime;
                    row["ShiftAssignmentReason"] = record.ShiftAssignmentReason;
                    row["ShiftAssignmentNotes"] = record.ShiftAssignmentNotes;
                    row["PaidHoursPlanned"] = record.PaidHoursPlanned;

                    row["PunchID"] = record.PunchID;
                    row["FirstPunchInDateTime"] = record.FirstPunchInDateTime;
                    row["LastPunchOutDateTime"] = record.LastPunchOutDateTime;
                    row["IsPunchedIn"] = record.IsPunchedIn;
                    row["PunchOutPending"] = record.PunchOutPending;
                    row["PaidHoursRecorded"] = record.PaidHoursRecorded;
                    row["PlannedMinusRecordedHours"] = record.PlannedMinusRecordedHours;

                    // Rows.Add checks the row against the table's constraints, which at this point
                    // are only the column types.
                    table.Rows.Add(row);
                }

                return table;
            }
        }

        //----------------------------------------------------------------------
        public class ChildRecord
        {
            //----------------------------------------------------------------------
            public int ParentID = 0;

            //----------------------------------------------------------------------
            public DateTime PunchDateTime = DateTime.MinValue;
            /// <summary>
            /// Both flags are false for an entry whose type is neither PunchIn nor PunchOut.
            /// </summary>
            public bool IsPunchIn = false;
            public bool IsPunchOut = false;
            public string PunchReasonCode = string.Empty;
            public string PunchReason = string.Empty;
            public string DeviceIdentifier = string.Empty;
            public double DeviceLatitude = 0;
            public double DeviceLongitude = 0;
            public bool IsAdjusted = false;
            public string Notes = string.Empty;

            //------------------------------------------------------------------
            public static DataTable GenerateDataTable(
                Dictionary<ParentRecord, List<ChildRecord>> records)
            {
                // Holds every punch entry of every parent in one flat table. ParentID is the only
                // link back to the parent rows, and it becomes the child column of the DataSet
                // relation.
                DataTable table = new DataTable();
                table.Columns.Add("ParentID", typeof(int));
                table.Columns.Add("PunchDateTime", typeof(DateTime));
                table.Columns.Add("IsPunchIn", typeof(bool));
                table.Columns.Add("IsPunchOut", typeof(bool));
                table.Columns.Add("PunchReasonCode", typeof(string));
                table.Columns.Add("PunchReason", typeof(string));
                table.Columns.Add("DeviceIdentifier", typeof(string));
                table.Columns.Add("DeviceLatitude", typeof(string));
                table.Columns.Add("DeviceLongitude", typeof(string));
                table.Columns.Add("IsAdjusted", typeof(bool));
                table.Columns.Add("Notes", typeof(string));
                
                // Flattens all child lists in dictionary enumeration order. An empty list adds no
                // rows, but its parent row still appears in the parent table.
                foreach( List<ChildRecord> recordList in records.Values )
                {
                    foreach (ChildRecord record in recordList)
                    {
                        DataRow row = table.NewRow();

                        row["ParentID"] = record.ParentID;
                        row["PunchDateTime"] = record.PunchDateTime;
                        row["IsPunchIn"]= record.IsPunchIn;
                        row["IsPunchOut"]= record.IsPunchOut;
                        row["PunchReasonCode"] = record.PunchReasonCode;
                        row["PunchReason"] = record.PunchReason;
                        row["DeviceIdentifier"] = record.DeviceIdentifier;
                        row["DeviceLatitude"] = record.DeviceLatitude;
                        row["DeviceLongitude"] = record.DeviceLongitude;
                        row["IsAdjusted"] = record.IsAdjusted;
                        row["Notes"] = record.Notes;

                        table.Rows.Add(row);
                    }
                }

                return table;
            }
        }

        //----------------------------------------------------------------------
		private ParentRecord CreateParentRecord(
			Employee employee,
			Shift shift,
			PunchShiftAssignment punchShiftAssignment,
			ref int currentID)
		{
			// Builds one flattened report row from a pairing and advances the caller's ID counter.
			ParentRecord parentRecord = new ParentRecord();

			// Pre-increment: with the counter at 0, this record gets ID 1 and the caller's counter
			// becomes 1, so IDs run 1..n without gaps.
			parentRecord.ID = ++currentID;

			//------------------------------------------------------------------
			parentRecord.ShiftLocationID = shift.Location.ID;
			parentRecord.ShiftLocationCode = shift.Location.Code;
			parentRecord.ShiftLocation = shift.Location.Description;
			parentRecord.ShiftLocationActiveStatus = shift.Location.IsActive;
			parentRecord.ShiftLocationNotes = shift.Location.Notes;

			//..................................................................
			parentRecord.ShiftID = shift.ID;
			parentRecord.ShiftCode = shift.Code;
			parentRecord.ShiftDescription = shift.Description;
			parentRecord.ShiftColor = shift.BackgroundColorValue;
			parentRecord.ShiftDefaultStartTime = shift.StartTime;
			parentRecord.ShiftDefaultEndTime = shift.EndTime;
			
			//------------------------------------------------------------------
			parentRecord.EmployeeID = employee.ID;
			parentRecord.EmployeeIsActive = employee.IsActive;
			parentRecord.EmployeeCode = employee.Code;
			parentRecord.EmployeeName = employee.Name;
			parentRecord.EmployeeHomeLocation = employee.HomeLocationDescription;

			//..................................................................
			parentRecord.PositionID = employee.Position.ID;
			// Codes come from ShortDescription rather than a separate code property.
			parentRecord.PositionCode = employee.Position.ShortDescription;
			parentRecord.Position = employee.Position.Description;
			parentRecord.PositionDisplayOrder = employee.Position.DisplayOrder;

			//..................................................................
			parentRecord.TeamID = employee.Team.ID;
			parentRecord.TeamCode = employee.Team.ShortDescription;
			parentRecord.Team = employee.Team.Description;
			parentRecord.TeamDisplayOrder = employee.Team.DisplayOrder;

			//------------------------------------------------------------------
			parentRecord.EarliestStartDateTime = punchShiftAssignment.EarliestStartDateTime;

			//------------------------------------------------------------------
			if( punchShiftAssignment.ShiftAssignment != null )
			{
				// Assignment fields are filled only when the pairing has an assignment; otherwise
				// the field defaults of 0, empty string and MinValue remain.
				ShiftAssignment shiftAssignment = punchShiftAssignment.ShiftAssignment;

				// Overwritten by the punch's AssociationDate further down when a punch is also
				// present, so the punch's date wins.
				parentRecord.AssociationDate = shiftAssignment.AssociationDate;

				parentRecord.ShiftAssignmentID = shiftAssignment.ID;
				// For example, an assignment dated at midnight with StartTime 9:00 and EndTime
				// 17:00 gives 9:00 to 17:00 on that date.
				parentRecord.ShiftAssignmentStartDateTime = shiftAssignment.Date.Add(shiftAssignment.StartTime);
				parentRecord.ShiftAssignmentEndDateTime = shiftAssignment.Date.Add(shiftAssignment.EndTime);
				parentRecord.ShiftAssignmentReason = shiftAssignment.AssignmentReason.Description;
				parentRecord.ShiftAssignmentNotes = shiftAssignment.Notes;
				// PaidDuration is converted to hours in the same way as the recorded work duration
				// below, so the two values can be subtracted directly.
				parentRecord.PaidHoursPlanned = Formatter.DurationToHours(shiftAssignment.PaidDuration);
			}

			//------------------------------------------------------------------
			if( punchShiftAssignment.Punch != null )
			{
				Punch punch = punchShiftAssignment.Punch;

				// Runs after the assignment block, so this value replaces the assignment's
				// association date.
				parentRecord.AssociationDate = punch.AssociationDate;

				parentRecord.PunchID = punch.ID;
				parentRecord.FirstPunchInDateTime = punch.EarliestPunchDateTime;
				parentRecord.LastPunchOutDateTime = punch.LatestPunchDateTime;
				// True whenever the punch has any entries at all, not only when the latest entry
				// is a punch-in.
				parentRecord.IsPunchedIn = punch.PunchEntries.Count > 0;
				// Inverse of the punch's IsPunchedOut state.
				parentRecord.PunchOutPending = !punch.IsPunchedOut;
				// Recorded hours come from the punch's CalculateWorkDuration, not from the first
				// and last punch times stored above.
				parentRecord.PaidHoursRecorded = Formatter.DurationToHours(punch.CalculateWorkDuration());
			}

			//..................................................................
			parentRecord.PlannedMinusRecordedHours = parentRecord.PaidHoursPlanned - parentRecord.PaidHoursRecorded;

			// The difference is computed just before this return, after both optional blocks, so a
			// missing assignment or punch counts as 0 hours in it.
			return parentRecord;
		}

        //----------------------------------------------------------------------
		private List<ChildRecord> CreateChildRecords(
			int parentID,
			PunchShiftAssignment punchShiftAssignment)
		{
			// Returned empty when the pairing has no punch; the caller still stores that empty
			// list against the parent.
			List<ChildRecord> childRecords = new List<ChildRecord>();

			//----------------------------------------------------------------------
			Punch punch = punchShiftAssignment.Punch;
			if( punch != null )
			{
				// Makes one child per punch entry; every child carries the same parentID, which
				// must be the ID already given to the parent record.
				foreach( PunchEntry punchEntry in punch.PunchEntries )
				{
					ChildRecord childRecord = new ChildRecord();

					childRecord.ParentID = parentID;
					childRecord.PunchDateTime = punchEntry.PunchDate;
					// PunchIn and PunchOut are mutually exclusive here, and any other entry type
					// leaves both flags false.
					childRecord.IsPunchIn = (punchEntry.PunchType == PunchEntry.Type.PunchIn);
					childRecord.IsPunchOut = (punchEntry.PunchType == PunchEntry.Type.PunchOut);
					childRecord.PunchReasonCode = punchEntry.PunchReason.ShortDescription;
					childRecord.PunchReason = punchEntry.PunchReason.Description;
					childRecord.DeviceIdentifier = punchEntry.DeviceIdentifier;
					childRecord.DeviceLatitude = punchEntry.DeviceLatitude;
					childRecord.DeviceLongitude = punchEntry.DeviceLongitude;
					childRecord.IsAdjusted = punchEntry.IsAdjusted;
					childRecord.Notes = punchEntry.Notes;

					childRecords.Add(childRecord);
				}
			}
			
			//------------------------------------------------------------------
			childRecords.Sort(delegate(ChildRecord record1, ChildRecord record2) {
				// Sorts ascending by punch time. List.Sort is not stable, so entries with equal
				// times may come out in any order.
				return record1.PunchDateTime.CompareTo(record2.PunchDateTime);
			});

			// The list is already in time order, so the child table holds each parent's punches in
			// time order.
			return childRecords;
		}

        //----------------------------------------------------------------------
        public DataSet GenerateReportDataSet(Session session,
			DateTime startDate, DateTime endDate)
        {
			// ParentRecord does not override Equals or GetHashCode, so each new record is a
			// distinct key by reference.
			Dictionary<ParentRecord, List<ChildRecord>> records = new Dictionary<ParentRecord, List<ChildRecord>>();
			// The dictionary is filled in place. Because of ref, GenerateReportData could also
			// replace it, and this method would then build its tables from the new dictionary.
			GenerateReportData(session, startDate, endDate, ref records);

			// Both tables come from the same dictionary, so every ParentID in the child table
			// matches an ID in the parent table.
			DataTable parentTable = ParentRecord.GenerateDataTable(records);
			DataTable childTable = ChildRecord.GenerateDataTable(records);

			DataSet dataSet = new DataSet();
			// Both tables must belong to the same DataSet before the relation between them can be
			// added.
			dataSet.Tables.AddRange(new DataTable[] { parentTable, childTable });
			// By default this relation also adds a unique constraint on the parent ID column and a
			// foreign-key constraint on ParentID. A child with no matching parent would make the
			// call throw.
			dataSet.Relations.Add("ParentToChild", parentTable.Columns["ID"], childTable.Columns["ParentID"]);

			return dataSet;
        }

		//----------------------------------------------------------------------
        public void GenerateReportData(Session session,
			DateTime startDate, DateTime endDate,
			ref Dictionary<ParentRecord, List<ChildRecord>> records)
        {
			// Shared ID counter, passed by ref to CreateParentRecord, so parent IDs start at 1 for
			// every call.
			int maxParentID = 0;

			//------------------------------------------------------------------
			Dictionary<int, Employee> employees = session.EmployeeDataManager.ReadEmployeeDictionary();
			// Full lookups keyed by ID. The loop below takes the employee and shift objects from
			// these lookups, not from the pairing objects.
			Dictionary<int, Shift> shifts = session.ShiftDataManager.ReadShiftDictionary();

			BusinessInformation businessInformation = session.BusinessInformationDataManager.ReadBusinessInformation();

			DateRange dateRange = new DateRange(startDate, endDate);

			// PayData supplies the assignments and punches associated with the same range that the
			// loop reports on.
			PayData payData = new PayData(session, dateRange);

			//------------------------------------------------------------------
			PunchBusinessRule punchBusinessRule = new PunchBusinessRule(businessInformation);
			// Each PunchShiftAssignment pairs one employee and shift with an optional assignment,
			// an optional punch and an earliest start time.
			List<PunchShiftAssignment> punchShiftAssignmentList = punchBusinessRule.GeneratePunchShiftAssignmentList(
				payData.GetAssociatedShiftAssignments(dateRange), payData.GetAssociatedPunches(dateRange));

			//------------------------------------------------------------------
			foreach( PunchShiftAssignment punchShiftAssignment in punchShiftAssignmentList )
			{
				// The dictionary indexers throw KeyNotFoundException if a pairing names an
				// employee or shift ID that the lookups read above do not contain.
				ParentRecord parentRecord = CreateParentRecord(
					employees[punchShiftAssignment.Employee.ID],
					shifts[punchShiftAssignment.Shift.ID],
					punchShiftAssignment, ref maxParentID);

				// Must run after CreateParentRecord, because the children take the ID that the
				// parent has just received.
				List<ChildRecord> childRecords = CreateChildRecords(
					parentRecord.ID, punchShiftAssignment);

				// Add would throw on a duplicate key, but every key is a new object, so each
				// pairing adds exactly one entry.
				records.Add(parentRecord, childRecords);
			}
        }
    }
}
