/*
 * Checks employee punches against scheduled shift assignments, pairs punches with assignments, and
 * turns validation results and punch types into localized text and flag images. The two Validate
 * overloads report either a structural problem in a punch or where a punch time falls relative to
 * its shift. The pairing methods match on date, shift ID and employee ID, and when several
 * candidates match they prefer the one whose start time is closest.
 * GeneratePunchShiftAssignmentList uses this matching so that each shift assignment pairs with at
 * most one punch. The stored BusinessInformation is read only by the flag and enablement helpers,
 * which take their settings from its schedule validation options.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.BusinessInfo;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.EmployeeInfo;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo;
using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Localization;
using BusinessInformationScheduleValidationOptions = TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.BusinessInfo.ScheduleValidationOptions;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessRules
{
    /// <summary>
    /// Holds the business information given at construction; every other method works only on its
    /// arguments and on data read through a Session.
    /// </summary>
    public class PunchBusinessRule : BaseBusinessRule
    {
        #region enum Validation
        /// <summary>
        /// Results that Validate can return; the Warning members are the ones whose long messages
        /// ask the user whether to proceed anyway.
        /// </summary>
        public enum Validation
        {
            OK,
            NoMatchingShiftAssignment,
            ContainsPunchOutWithoutPunchIn,
            PunchInOutsideTwelveHourWindow,
            PunchOutOutsideTwelveHourWindow,
            WarningPunchInOutsideAllowableWindow,
            WarningPunchOutOutsideAllowableWindow,
        }
        #endregion  // enum Validation

        /// <summary>
        /// Supplies the schedule validation options used to decide whether a test is enabled and
        /// which color a flag image gets.
        /// </summary>
        private BusinessInformation businessInformation;

        public PunchBusinessRule(BusinessInformation businessInformation)
        {
            this.businessInformation = businessInformation;
        }

        #region Validate
        /// <summary>
        /// Validation tests that should always be done.
        /// </summary>
        public Validation Validate(PunchShiftAssignment punchShiftAssignment)
        {
            // A punch that has a punch-out entry but no punch-in entry is rejected; a null Punch,
            // or a punch with no entries, falls through to OK.
            if ((punchShiftAssignment.Punch != null)
                && (punchShiftAssignment.Punch.FindPunchEntry(PunchEntry.Type.PunchOut) != null)
                && (punchShiftAssignment.Punch.FindPunchEntry(PunchEntry.Type.PunchIn) == null))
            {
                return PunchBusinessRule.Validation.ContainsPunchOutWithoutPunchIn;
            }

            return PunchBusinessRule.Validation.OK;
        }

        /// <summary>
        /// Validation tests against the punch-in and punch-out windows.
        /// </summary>
        public Validation Validate(PunchShiftAssignment punchShiftAssignment, PortalInformation portalInformation,
            PunchEntry punchEntry)
        {
            // Entries of any type other than PunchIn or PunchOut skip both blocks and return OK.
            if (punchEntry.PunchType == PunchEntry.Type.PunchIn)
            {
                // The outer limit runs from twelve hours before the shift start to twelve hours
                // after the shift end, so it covers the whole shift as well; for a 09:00–17:00
                // shift it is 21:00 the day before through 05:00 the day after.
                DateRange twelveHourRange = new DateRange(punchShiftAssignment.StartDateTime.AddHours(-12),
                    punchShiftAssignment.EndDateTime.AddHours(12));
                // Portal durations are in minutes: with MaxEarlyPunchInDuration 15 and
                // MaxLatePunchInDuration 10, a 09:00 start allows punch-ins from 08:45 to 09:10.
                DateRange allowablePunchInRange = new DateRange(
                    punchShiftAssignment.StartDateTime.AddMinutes(portalInformation.MaxEarlyPunchInDuration * -1),
                    punchShiftAssignment.StartDateTime.AddMinutes(portalInformation.MaxLatePunchInDuration));

                // The twelve-hour test runs first, so a punch outside both ranges reports the hard
                // error, not the warning; in the example, 08:30 gives the punch-in warning and
                // 20:00 the day before gives PunchInOutsideTwelveHourWindow.
                if (twelveHourRange.Contains(punchEntry.PunchDate) == false)
                {
                    return PunchBusinessRule.Validation.PunchInOutsideTwelveHourWindow;
                }
                else if (allowablePunchInRange.Contains(punchEntry.PunchDate) == false)
                {
                    return PunchBusinessRule.Validation.WarningPunchInOutsideAllowableWindow;
                }
            }
            else if (punchEntry.PunchType == PunchEntry.Type.PunchOut)
            {
                DateRange twelveHourRange = new DateRange(punchShiftAssignment.StartDateTime.AddHours(-12),
                    punchShiftAssignment.EndDateTime.AddHours(12));
                // Same as the punch-in window, but centered on the shift end: early 5 and late 20
                // minutes around a 17:00 end give 16:55 through 17:20.
                DateRange allowablePunchOutRange = new DateRange(
                    punchShiftAssignment.EndDateTime.AddMinutes(portalInformation.MaxEarlyPunchOutDuration * -1),
                    punchShiftAssignment.EndDateTime.AddMinutes(portalInformation.MaxLatePunchOutDuration));

                if (twelveHourRange.Contains(punchEntry.PunchDate) == false)
                {
                    return PunchBusinessRule.Validation.PunchOutOutsideTwelveHourWindow;
                }
                else if (allowablePunchOutRange.Contains(punchEntry.PunchDate) == false)
                {
                    return PunchBusinessRule.Validation.WarningPunchOutOutsideAllowableWindow;
                }
            }

            return PunchBusinessRule.Validation.OK;
        }
        #endregion  // Validate

        #region ValidationToString
        /// <summary>
        /// Gives the full sentence for a result, for use in messages; the warning texts are worded
        /// as yes/no questions.
        /// </summary>
        public string ValidationToString(Validation validation)
        {
            string text = string.Empty;
            switch (validation)
            {
                case PunchBusinessRule.Validation.NoMatchingShiftAssignment:
                    text = Localizer.Localize("This punch record has no associated shift assignment.");
                    break;
                case PunchBusinessRule.Validation.ContainsPunchOutWithoutPunchIn:
                    text = Localizer.Localize("This punch record contains a punch out, but no punch in was found.");
                    break;
                case PunchBusinessRule.Validation.PunchInOutsideTwelveHourWindow:
                    text = Localizer.Localize("This punch record is outside the maximum twelve-hour punch-in window.");
                    break;
                case PunchBusinessRule.Validation.PunchOutOutsideTwelveHourWindow:
                    text = Localizer.Localize("This punch record is outside the maximum twelve-hour punch-out window.");
                    break;
                case PunchBusinessRule.Validation.WarningPunchInOutsideAllowableWindow:
                    text = Localizer.Localize("This punch record is outside the allowable punch-in window.  Would you like to proceed anyway?");
                    break;
                case PunchBusinessRule.Validation.WarningPunchOutOutsideAllowableWindow:
                    text = Localizer.Localize("This punch record is outside the allowable punch-out window.  Would you like to proceed anyway?");
                    break;
                case PunchBusinessRule.Validation.OK:
                    text = Localizer.Localize("OK");
                    break;
                default:
                    // Any value with no case of its own is passed to UnexpectedEnum, and if that
                    // call returns, a fixed text that is not localized is returned.
                    ArgumentValidation.UnexpectedEnum(typeof(Validation), validation);
                    text = "Internal logic error.";
                    break;
            }

            return text;
        }

        /// <summary>
        /// Gives a compact label for each result, matching ValidationToString case for case, for
        /// places with little room such as lists or grid cells.
        /// </summary>
        public string ValidationToShortString(Validation validation)
        {
            string text = string.Empty;
            switch (validation)
            {
                case PunchBusinessRule.Validation.NoMatchingShiftAssignment:
                    text = Localizer.Localize("No shift assignment found");
                    break;
                case PunchBusinessRule.Validation.ContainsPunchOutWithoutPunchIn:
                    text = Localizer.Localize("No punch in found");
                    break;
                case PunchBusinessRule.Validation.PunchInOutsideTwelveHourWindow:
                    text = Localizer.Localize("Outside twelve-hour punch-in window");
                    break;
                case PunchBusinessRule.Validation.PunchOutOutsideTwelveHourWindow:
                    text = Localizer.Localize("Outside twelve-hour punch-out window");
                    break;
                case PunchBusinessRule.Validation.WarningPunchInOutsideAllowableWindow:
                    text = Localizer.Localize("Outside punch-in window");
                    break;
                case PunchBusinessRule.Validation.WarningPunchOutOutsideAllowableWindow:
                    text = Localizer.Localize("Outside punch-out window");
                    break;
                case PunchBusinessRule.Validation.OK:
                    text = Localizer.Localize("OK");
                    break;
                default:
                    ArgumentValidation.UnexpectedEnum(typeof(Validation), validation);
                    text = "Internal logic error.";
                    break;
            }

            return text;
        }
        #endregion  // ValidationToString

        #region PunchTypeToString
        /// <summary>
        /// Only None, PunchIn and PunchOut have labels; any other value leaves text at its initial
        /// value.
        /// </summary>
        public string PunchTypeToString(PunchEntry.Type punchType)
        {
            string text = string.Empty;
            switch (punchType)
            {
                case PunchEntry.Type.None:
                    text = Localizer.Localize("None");
                    break;
                case PunchEntry.Type.PunchIn:
                    text = Localizer.Localize("Punch In");
                    break;
                case PunchEntry.Type.PunchOut:
                    text = Localizer.Localize("Punch Out");
                    break;
            }

            return text;
        }
        #endregion  // PunchTypeToString

        #region GeneratePunchShiftAssignmentList
        /// <summary>
        /// Generates a list of punch shift assignments based the given shift assignments and punches.  Shift
        /// assignments and punches will be matched together in a punch shift assignment if they share the same
        /// date, employee ID, and shift ID.  (Any shift assignments/punches that do not share a match are 
        /// placed into their own punch shift assignment as well.)
        /// </summary>
        /// <returns>A list of punch shift assignments based the given shift assignments and punches.</returns>
        public List<PunchShiftAssignment> GeneratePunchShiftAssignmentList(
            List<ShiftAssignment> masterShiftAssignments, List<Punch> masterPunches)
        {
            // The inputs are copied into local lists so that removing matched assignments below
            // does not change the caller's lists.
            List<PunchShiftAssignment> punchShiftAssignments = new List<PunchShiftAssignment>();
            List<ShiftAssignment> shiftAssignments = new List<ShiftAssignment>();
            List<Punch> punches = new List<Punch>();
            shiftAssignments.AddRange(masterShiftAssignments);
            punches.AddRange(masterPunches);

            // Create a punch shift assignment for each punch (and a shift assignment if one is found).
            foreach (Punch punch in punches)
            {
                // Every punch yields exactly one entry, whether or not an assignment is found for
                // it.
                PunchShiftAssignment punchShiftAssignment = new PunchShiftAssignment();
                punchShiftAssignment.Punch = punch;

                // Try to find a corresponding shift assignment.  It doesn't necessarily have to exist.
                ShiftAssignment shiftAssignment = FindCorrespondingShiftAssignment(shiftAssignments, punch);
                if (shiftAssignment != null)
                {
                    punchShiftAssignment.ShiftAssignment = shiftAssignment;
                    // Because a matched assignment leaves the pool, punches earlier in the list
                    // get first choice, and a later punch for the same shift may stay unpaired or
                    // take another assignment.
                    shiftAssignments.Remove(shiftAssignment);               // Prevent the shift from being used twice!
                }

                punchShiftAssignments.Add(punchShiftAssignment);
            }

            // Create a punch shift assignment for each remaining (unmatched) shift assignment.
            foreach (ShiftAssignment shiftAssignment in shiftAssignments)
            {
                // Unmatched on-call assignments get no entry; FindCorrespondingShiftAssignment
                // skips on-call assignments as well, so on-call assignments never appear in the
                // result.
                if (!shiftAssignment.IsOnCall)
                {
                    PunchShiftAssignment punchShiftAssignment = new PunchShiftAssignment();
                    punchShiftAssignment.ShiftAssignment = shiftAssignment;
                    punchShiftAssignments.Add(punchShiftAssignment);
                }
            }

            return punchShiftAssignments;
        }

        /// <summary>
        /// Finds or creates a punch that corresponds to the given shift assignment ID.
        /// </summary>
        public Punch FindOrCreateCorrespondingPunch(Session session, int shiftAssignmentID)
        {
            // Both dictionaries are read before the assignment so that the punch query and the
            // replacement of the assignment's shift and employee below use the same data.
            Dictionary<int, Employee> employees = session.EmployeeDataManager.ReadEmployeeDictionary();
            Dictionary<int, Shift> shifts = session.ShiftDataManager.ReadShiftDictionary();
            ShiftAssignment shiftAssignment = session.ShiftAssignmentDataManager.ReadShiftAssignment(
                shiftAssignmentID);
            // The query uses the shift and employee IDs stored on the assignment, so it runs
            // before those objects are replaced with possibly empty ones.
            List<Punch> punches = session.PunchDataManager.ReadPunches(shiftAssignment.Date, shiftAssignment.Date,
                shiftAssignment.Employee.ID, shiftAssignment.Shift.ID, shifts, employees);

            // Create dummy employee and shift objects if the real ones are deleted for some reason.
            shiftAssignment.Shift = shifts.ContainsKey(shiftAssignment.Shift.ID)
                ? shifts[shiftAssignment.Shift.ID] : new Shift();
            shiftAssignment.Employee = employees.ContainsKey(shiftAssignment.Employee.ID)
                ? employees[shiftAssignment.Employee.ID] : new Employee();

            // Create a dummy punch.
            Punch punch = null;
            // With no stored punch, a new unsaved punch is built from the assignment's date, start
            // time, duration, employee and shift.
            if (punches.Count == 0)
            {
                punch = new Punch();
                punch.SnapshotAssignmentDate = shiftAssignment.Date;
                punch.SnapshotAssignmentStartTime = shiftAssignment.StartTime;
                punch.SnapshotAssignmentDuration = shiftAssignment.Duration;
                punch.Employee = shiftAssignment.Employee;
                punch.Shift = shiftAssignment.Shift;
            }
            else if (punches.Count == 1)
            {
                // A single punch returned by the query is taken as-is, without the
                // closest-start-time check used for several punches.
                punch = punches[0];
            }
            else
            {
                // With several punches, the one closest in start time wins; this returns null for
                // an on-call assignment.
                punch = FindCorrespondingPunch(punches, shiftAssignment);
            }

            return punch;
        }

        /// <summary>
        /// Finds a punch in a list of punches that matches the given shift assignment.
        /// </summary>
        public Punch FindCorrespondingPunch(List<Punch> punches, ShiftAssignment shiftAssignment)
        {
            Punch punch = null;

            // On-call assignments never get a matching punch; the result stays null.
            if (!shiftAssignment.IsOnCall)
            {
                int minTimeDiff = Int32.MaxValue;

                foreach (Punch currentPunch in punches)
                {
                    // The difference is in whole minutes, with the fractional part dropped by the
                    // int cast, so punches 30.9 and 30 minutes away count as equal.
                    int timeDiff = Math.Abs((int)currentPunch.SnapshotAssignmentStartTime
                        .Subtract(shiftAssignment.StartTime).TotalMinutes);
                    // The strict less-than keeps the first of equally close punches; for an 09:00
                    // assignment, punches whose snapshots start at 08:30 and 09:10 differ by 30
                    // and 10, so the 09:10 punch is chosen.
                    if ((currentPunch.SnapshotAssignmentDate == shiftAssignment.Date)
                        && (currentPunch.Shift.ID == shiftAssignment.Shift.ID)
                        && (currentPunch.Employee.ID == shiftAssignment.Employee.ID)
                        && (timeDiff < minTimeDiff))
                    {
                        minTimeDiff = timeDiff;
                        punch = currentPunch;
                    }
                }
            }

            return punch;
        }

        /// <summary>
        /// Finds a corresponding shift assignment based off the given punch data.
        /// </summary>
        /// <returns>The ShiftAssignment that matches the given punch or <b>null</b> 
        /// if no corresponding ShiftAssignment was found.</returns>
        public ShiftAssignment FindCorrespondingShiftAssignment(Session session, Punch punch)
        {
            Dictionary<int, Shift> shifts = session.ShiftDataManager.ReadShiftDictionary();
            Dictionary<int, Employee> employees = session.EmployeeDataManager.ReadEmployeeDictionary();

            // Reads every assignment for the punch's snapshot date and employee, leaving shift
            // matching to the list overload, which compares Shift.ID itself.
            List<ShiftAssignment> shiftAssignments = session.ShiftAssignmentDataManager.ReadShiftAssignments(
                punch.SnapshotAssignmentDate, punch.SnapshotAssignmentDate, punch.Employee.ID, 0,
                shifts, employees, (Dictionary<int, Task>) null);

            return FindCorrespondingShiftAssignment(shiftAssignments, punch);
        }

        /// <summary>
        /// Finds a corresponding shift assignment based off the given punch data.
        /// </summary>
        /// <returns>The ShiftAssignment that matches the given punch or <b>null</b> 
        /// if no corresponding ShiftAssignment was found.</returns>
        public ShiftAssignment FindCorrespondingShiftAssignment(List<ShiftAssignment> shiftAssignments,
            Punch punch)
        {
            ShiftAssignment shiftAssignment = null;
            // Starting at Int32.MaxValue lets the first qualifying assignment be accepted; later
            // ones replace it only when strictly closer.
            int minTimeDiff = Int32.MaxValue;

            foreach (ShiftAssignment currentShiftAssignment in shiftAssignments)
            {
                if (!currentShiftAssignment.IsOnCall)
                {
                    // The difference is computed for every assignment that is not on call, but it
                    // is used only for those that also pass the date, shift and employee checks.
                    int timeDiff = Math.Abs((int)currentShiftAssignment.StartTime
                        .Subtract(punch.SnapshotAssignmentStartTime).TotalMinutes);

                    // Check to see whether this shift assignment is a match.
                    if ((currentShiftAssignment.Date == punch.SnapshotAssignmentDate)
                        && (currentShiftAssignment.Shift.ID == punch.Shift.ID)
                        && (currentShiftAssignment.Employee.ID == punch.Employee.ID)
                        && (timeDiff < minTimeDiff))
                    {
                        minTimeDiff = timeDiff;
                        shiftAssignment = currentShiftAssignment;
                    }
                }
            }

            return shiftAssignment;
        }
        #endregion  // GeneratePunchShiftAssignmentList

        /// <summary>
        /// Finds the last punch entry in a list of punches.
        /// </summary>
        public PunchEntry FindLastPunchEntry(List<Punch> punches)
        {
            // A null assignment list makes the two-argument overload take every punch into
            // account.
            return FindLastPunchEntry(punches, null);
        }

        /// <summary>
        /// Finds the last punch entry in a list of punches that have matching shift assignments.
        /// If there is no matching shift assignment, the punch entry will be skipped.  If the
        /// shift assignment list is null, all punch entries will be checked.
        /// </summary>
        /// <returns>The last punch entry matching the shift assignments, or <b>null</b> if no
        /// matching punch entry is found.</returns>
        public PunchEntry FindLastPunchEntry(List<Punch> punches, List<ShiftAssignment> shiftAssignments)
        {
            List<PunchEntry> punchEntries = new List<PunchEntry>();

            foreach (Punch punch in punches)
            {
                // Starting from false means that, with a non-null list, a punch counts only if
                // some assignment matches it, so an empty list returns null.
                bool match = false;     // The default setting.  Affects whether shifts w/ no shift assignments count.
                if (shiftAssignments != null)
                {
                    foreach (ShiftAssignment shiftAssignment in shiftAssignments)
                    {
                        // Only shift ID and date are compared here, not employee; the OR across
                        // the loop makes one matching assignment enough.
                        match |= ((punch.Shift.ID == shiftAssignment.Shift.ID)
                            && (punch.SnapshotAssignmentDate == shiftAssignment.Date));
                    }
                }
                else
                {
                    match = true;       // Each punch counts as a match.
                }

                if (match)
                {
                    // All entries of a matching punch are gathered so that the latest one can be
                    // chosen across punches.
                    punchEntries.AddRange(punch.PunchEntries);
                }
            }

            // Sort the punch entries by date, and return the last one in the sorted list.
            punchEntries.Sort(PunchEntry.ComparePunchDateTime);
            // After the sort by punch date and time, the last element is the latest entry.
            if (punchEntries.Count > 0)
            {
                return punchEntries[punchEntries.Count - 1];
            }

            return null;
        }

        #region PunchEntry Flag Icons
        /// <summary>
        /// When the test for this result is disabled in the options, the caller's performAllTests
        /// decides; when it is enabled, the answer is true no matter what performAllTests says.
        /// </summary>
        private bool GetValidationIsEnabled(Validation validation, bool performAllTests)
        {
            BusinessInformationScheduleValidationOptions.ValidationTest validationTest =
                ValidationToValidationTest(validation);
            if (!businessInformation.ScheduleValidationOptions.GetIsEnabled(validationTest))
            {
                return performAllTests;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// The flag color is the one set in the schedule validation options for the test this
        /// result maps to, passed on as an ARGB integer.
        /// </summary>
        public Image CreateFlagImage(Validation validation, Size size)
        {
            BusinessInformationScheduleValidationOptions.ValidationTest validationTest =
                ValidationToValidationTest(validation);
            return BusinessRuleHelper.CreateFlagImage(size,
                businessInformation.ScheduleValidationOptions.GetColor(validationTest).ToArgb());
        }

        /// <summary>
        /// Maps a punch result to the schedule-validation test whose options control it;
        /// NoMatchingShiftAssignment is the only result with its own case here.
        /// </summary>
        private BusinessInformationScheduleValidationOptions.ValidationTest ValidationToValidationTest(
            Validation validation)
        {
            // None is the value returned if UnexpectedEnum returns for a result without its own
            // case.
            BusinessInformationScheduleValidationOptions.ValidationTest validationTest
                = BusinessInformationScheduleValidationOptions.ValidationTest.None;

            switch (validation)
            {
                case Validation.NoMatchingShiftAssignment:
                    validationTest = BusinessInformationScheduleValidationOptions.ValidationTest.PunchWithNoShiftAssignment;
                    break;

                default:
                    ArgumentValidation.UnexpectedEnum(typeof(Validation), validation);
                    break;
            }

            return validationTest;
        }
        #endregion  // PunchEntry Flag Icons
    }
}
