/*
 * Checks a proposed shift assignment against a set of scheduling rules and reports each broken
 * rule as a Validation flag, with OK standing alone when none apply. The detailed check reads the
 * employee's planned pay data for the assignment date and the days around it. It also reads
 * business settings for non-working days, minimum rest, work-period end dates and which tests are
 * switched on. A test runs only when the business options enable it or the caller asks for all
 * tests. Other members turn flags into long or short localized messages, list every rule flag and
 * draw a coloured flag image, all keyed through one mapping onto the business option tests.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Localization;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.EmployeeInfo;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.BusinessInfo;


namespace TORSATRA.SnapSchedulePremium.SDK.BusinessRules
{
    /// <summary>
    /// The rule checks need a PayData. Only the second constructor sets employeePayData, and the
    /// checks in Validate sit behind a guard on that field.
    /// </summary>
    public class ShiftAssignmentBusinessRule : BaseBusinessRule 
    {
        /// <summary>
        /// Each value besides OK names one broken rule. A new value must be added to
        /// ValidationToValidationTest, both ValidationToString switches, ValidationToShortString
        /// and GetValidationList. Those switches report any value they do not list through
        /// ArgumentValidation.UnexpectedEnum.
        /// </summary>
        public enum Validation
        {
            OK,                                  // Shift Assignment is Valid

            // Shift Assignment rules
            AssignmentConflictsWithEmployeeTimeOff, // Shift Asssignment conflicts with Employee time off
            AssignmentConflictsWithNonWorkingDay,   // Shift Asssignment conflicts with a non-working day
            AssignmentIsDuplicated,                 // Same shift assigned multiple times same day
            AssignmentIsOverlapped,                 // Shift Assignment overlaps another Shift Assignment
            AssignmentConflictsWithEmployeeAvailability, // Shift Asssignment conflicts with Employee availability
            AssignmentHasNotEnoughRest,             // Shift Assignment not enough rest and recovery 

            // Employee rules 
            EmployeeNotAuthorizedForLocation,       // Employee not authorized for Location
            EmployeeNotAuthorizedForAssignmentReason, // Employee not authorized for Assignment reason
            EmployeeSkillExpired,                   // Employee has a expired Skill
            EmployeeSkillAboutToExpire,             // Employee has a about to expire Skill

            // Shift Rules
            ShiftNotApplicableForDayOfWeek, // Shift Asssignment is for a day of week not applicable to Shift

            // Limit Rules
            EmployeeDailyHoursAboveMaximum,        // Employee daily hours above maximum
            EmployeeDailyHoursBelowMinimum,        // Employee daily hours below minimum
            EmployeePeriodHoursAboveMaximum,       // Employee period hours above maximum
            EmployeePeriodHoursBelowMinimum,       // Employee period hours below minimum
            EmployeeDailyOvertimeHoursAboveMaximum,   // Employee daily overtime hours above maximum
            EmployeePeriodOvertimeHoursAboveMaximum,  // Employee period overtime hours above maximum
            EmployeeConsecutiveWorkDaysAboveMaximum,   // Employee consecutive work days above maximum
        }
        
        /// <summary>
        /// Holds the validation options, non-working days, minimum rest duration and work-period
        /// end dates. Every enable check and every flag colour is read through this field.
        /// </summary>
        protected BusinessInformation businessInformation;
        /// <summary>
        /// Planned per-day and per-period pay data for employees. The time-off, duplicate, overlap,
        /// rest and limit checks all look days up here by employee ID and date.
        /// </summary>
        private PayData employeePayData;

        /// <summary>
        /// Leaves employeePayData null, so the rule checks inside Validate, which are guarded on
        /// that field, do not run. ValidationToShortString, the one-argument ValidationToString and
        /// CreateFlagImage do not read the pay data.
        /// </summary>
        public ShiftAssignmentBusinessRule(BusinessInformation businessInformation)
        {
            this.businessInformation = businessInformation;
        }

        /// <summary>
        /// Takes the business settings from the pay data itself, so both fields describe the same
        /// data set. employeePayData must not be null here, because it is dereferenced at once.
        /// </summary>
        public ShiftAssignmentBusinessRule(PayData employeePayData)
        {
            this.employeePayData = employeePayData;
            this.businessInformation = this.employeePayData.GetBusinessInformation();
        }

        /// <summary>
        /// Validates each assignment with only the option-enabled tests (performAllTests is false)
        /// and maps it to its flag list. An assignment that appears twice in the input is validated
        /// once. The ContainsKey check skips the repeat and keeps Dictionary.Add from throwing on a
        /// duplicate key. An empty input list gives an empty dictionary.
        /// </summary>
        public Dictionary<ShiftAssignment, List<ShiftAssignmentBusinessRule.Validation>> Validate(List<ShiftAssignment> shiftAssignments)
        {
            Dictionary<ShiftAssignment, List<ShiftAssignmentBusinessRule.Validation>> dictionary = new Dictionary<ShiftAssignment, List<ShiftAssignmentBusinessRule.Validation>>();

            // Each entry's flag list is computed on its own against the same employeePayData, so
            // entries in the list do not change one another's results.
            foreach (ShiftAssignment shiftAssignment in shiftAssignments)
            {
                if (!dictionary.ContainsKey(shiftAssignment))
                {
                    dictionary.Add(shiftAssignment, this.Validate(shiftAssignment));
                }
            }

            return dictionary;
        }

        /// <summary>
        /// Returns the first flag found in check order, so a time-off conflict is reported ahead of
        /// a non-working day. The list from Validate is never empty, because OK is added when
        /// nothing else was, so index 0 always exists.
        /// </summary>
        public ShiftAssignmentBusinessRule.Validation ValidateFirstOnly(ShiftAssignment shiftAssignment)
        {
            return this.Validate(shiftAssignment, false)[0];
        }

        /// <summary>
        /// Runs only the tests that the business validation options enable.
        /// </summary>
        public List<ShiftAssignmentBusinessRule.Validation> Validate(ShiftAssignment shiftAssignment)
        {
            return this.Validate(shiftAssignment, false);
        }

        /// <summary>
        /// Builds the flag list in a fixed order: time off, non-working day, location, shift day,
        /// reason, skills and availability, then duplicate, overlap and rest, then the hour,
        /// overtime and consecutive-day limits. With performAllTests true, every test runs, even
        /// those switched off in the options. The result holds each broken rule once, or OK alone.
        /// </summary>
        public List<ShiftAssignmentBusinessRule.Validation> Validate(ShiftAssignment shiftAssignment, bool performAllTests)
        {
            List<ShiftAssignmentBusinessRule.Validation> validations = new List<ShiftAssignmentBusinessRule.Validation>();

            // Every check sits inside this guard on employeePayData. When the guard does not pass,
            // the list stays empty and the end of the method turns it into OK alone.
            if (ArgumentValidation.CheckNull(this.employeePayData, "this.employeePayData"))
            {
                Employee employee = shiftAssignment.Employee;
                DateTime date = shiftAssignment.Date;
                // The day's planned data is looked up once and shared by the empty-day step and
                // the daily hour and daily overtime tests below.
                PayData.PayDataDaily employeePayDataDaily = this.employeePayData.GetPayDataDaily(employee.ID, date);

                // Planned period-to-date totals for work and overtime, computed once and used by
                // the period hour and period overtime tests and nowhere else.
                int periodTotalWorkDurationToDate = this.employeePayData.GetPeriodTotalWorkDurationToDate(PayData.PayDataType.Planned, employee.ID, date);
                int periodOvertimeWorkDurationToDate = this.employeePayData.GetPeriodOvertimeWorkDurationToDate(PayData.PayDataType.Planned, employee.ID, date);

                // Flags a conflict when any non-deleted time off on the day before, the day itself
                // or the day after intersects the assignment's time range.
                if (GetValidationIsEnabled(ShiftAssignmentBusinessRule.Validation.AssignmentConflictsWithEmployeeTimeOff, performAllTests))
                {
                    if (!IsShiftAssignmentOutsideTimeOff(shiftAssignment))
                    {
                        validations.Add(ShiftAssignmentBusinessRule.Validation.AssignmentConflictsWithEmployeeTimeOff);
                    }
                }

                // Flags when businessInformation has a non-working day entry for the assignment
                // date.
                if (GetValidationIsEnabled(ShiftAssignmentBusinessRule.Validation.AssignmentConflictsWithNonWorkingDay, performAllTests))
                {
                    if (IsShiftAssignmentOnNonWorkingDay(shiftAssignment))
                    {
                        validations.Add(ShiftAssignmentBusinessRule.Validation.AssignmentConflictsWithNonWorkingDay);
                    }
                }

                // Flags when none of the employee's locations has the same ID as the shift's
                // location.
                if (GetValidationIsEnabled(ShiftAssignmentBusinessRule.Validation.EmployeeNotAuthorizedForLocation, performAllTests))
                {
                    if (!IsShiftAssignmentAtAuthorizedLocation(shiftAssignment))
                    {
                        validations.Add(ShiftAssignmentBusinessRule.Validation.EmployeeNotAuthorizedForLocation);
                    }
                }

                // Flags when the shift does not accept the day of week of the assignment date.
                if (GetValidationIsEnabled(ShiftAssignmentBusinessRule.Validation.ShiftNotApplicableForDayOfWeek, performAllTests))
                {
                    if (!IsShiftApplicable(shiftAssignment))
                    {
                        validations.Add(ShiftAssignmentBusinessRule.Validation.ShiftNotApplicableForDayOfWeek);
                    }
                }

                // Flags when the assignment carries a reason (ID other than 0) that is not among
                // the employee's assignment reasons.
                if (GetValidationIsEnabled(ShiftAssignmentBusinessRule.Validation.EmployeeNotAuthorizedForAssignmentReason, performAllTests))
                {
                    if (!IsAssignmentReasonApplicableToEmployee(shiftAssignment))
                    {
                        validations.Add(ShiftAssignmentBusinessRule.Validation.EmployeeNotAuthorizedForAssignmentReason);
                    }
                }

                // Flags when any of the employee's skills counts as expired on the assignment
                // date.
                if (GetValidationIsEnabled(ShiftAssignmentBusinessRule.Validation.EmployeeSkillExpired, performAllTests))
                {
                    if (IsEmployeeSkillExpired(shiftAssignment))
                    {
                        validations.Add(ShiftAssignmentBusinessRule.Validation.EmployeeSkillExpired);
                    }
                }

                // Flags when any skill would count as expired a skill-specific number of days
                // after the assignment date.
                if (GetValidationIsEnabled(ShiftAssignmentBusinessRule.Validation.EmployeeSkillAboutToExpire, performAllTests))
                {
                    if (IsEmployeeSkillNearlyExpired(shiftAssignment))
                    {
                        validations.Add(ShiftAssignmentBusinessRule.Validation.EmployeeSkillAboutToExpire);
                    }
                }

                // Flags when the employee is not available for the assignment's full start-to-end
                // range.
                if (GetValidationIsEnabled(ShiftAssignmentBusinessRule.Validation.AssignmentConflictsWithEmployeeAvailability, performAllTests))
                {
                    if (!IsShiftAssignmentWithinAvailability(shiftAssignment))
                    {
                        validations.Add(ShiftAssignmentBusinessRule.Validation.AssignmentConflictsWithEmployeeAvailability);
                    }
                }

                // When the day has no work shift assignments, OK is added at this point. It is taken
                // out again at the end when any flag was found, so OK is always alone in the list.
                if (employeePayDataDaily.Planned.WorkShiftAssignments.Count == 0)
                {
                    validations.Add(ShiftAssignmentBusinessRule.Validation.OK);
                }

                // Flags another non-deleted planned assignment for this employee with the same
                // shift ID on the same day.
                if (GetValidationIsEnabled(ShiftAssignmentBusinessRule.Validation.AssignmentIsDuplicated, performAllTests))
                {
                    if (IsShiftAssignmentDuplicated(shiftAssignment))
                    {
                        validations.Add(ShiftAssignmentBusinessRule.Validation.AssignmentIsDuplicated);
                    }
                }

                // Flags any other non-deleted planned assignment whose time range intersects this
                // one, searched over three days.
                if (GetValidationIsEnabled(ShiftAssignmentBusinessRule.Validation.AssignmentIsOverlapped, performAllTests))
                {
                    if (IsShiftAssignmentOverlapped(shiftAssignment))
                    {
                        validations.Add(ShiftAssignmentBusinessRule.Validation.AssignmentIsOverlapped);
                    }
                }

                // IsShiftAssignmentOverMinimumRest returns true when the gap to a neighbouring
                // work assignment is too short, so a true result here is the failure case.
                if (GetValidationIsEnabled(ShiftAssignmentBusinessRule.Validation.AssignmentHasNotEnoughRest, performAllTests))
                {
                    if (IsShiftAssignmentOverMinimumRest(shiftAssignment))
                    {
                        validations.Add(ShiftAssignmentBusinessRule.Validation.AssignmentHasNotEnoughRest);
                    }
                }

                // Employee Rules

                if (GetValidationIsEnabled(ShiftAssignmentBusinessRule.Validation.EmployeeDailyHoursAboveMaximum, performAllTests))
                {
                    // A limit of 0 or less turns this test off. Example: a maximum of 480 and a
                    // planned day total of 540, in the same units, gives 540 > 480, so the flag is
                    // added. A total equal to the maximum passes.
                    if ((employee.MaxWorkDurationPerDay > 0) && (employeePayDataDaily.Planned.TotalWorkDuration > employee.MaxWorkDurationPerDay))
                    {
                        validations.Add(ShiftAssignmentBusinessRule.Validation.EmployeeDailyHoursAboveMaximum);
                    }
                }

                if (GetValidationIsEnabled(ShiftAssignmentBusinessRule.Validation.EmployeeDailyHoursBelowMinimum, performAllTests))
                {
                    // The test needs at least one work assignment that day, so a day with no work
                    // is not reported as short. Example: a minimum of 240 and a total of 180 adds
                    // the flag.
                    if ((employee.MinWorkDurationPerDay > 0) && (employeePayDataDaily.Planned.WorkShiftAssignments.Count > 0) && (employeePayDataDaily.Planned.TotalWorkDuration < employee.MinWorkDurationPerDay))
                    {
                        validations.Add(ShiftAssignmentBusinessRule.Validation.EmployeeDailyHoursBelowMinimum);
                    }
                }

                if (GetValidationIsEnabled(ShiftAssignmentBusinessRule.Validation.EmployeePeriodHoursAboveMaximum, performAllTests))
                {
                    // The per-week limit fields serve as the work-period limits here. They are
                    // compared with the total that GetPeriodTotalWorkDurationToDate returns for
                    // this date. A limit of 0 or less turns the test off.
                    if ((employee.MaxWorkDurationPerWeek > 0) && (periodTotalWorkDurationToDate > employee.MaxWorkDurationPerWeek))
                    {
                        validations.Add(ShiftAssignmentBusinessRule.Validation.EmployeePeriodHoursAboveMaximum);
                    }
                }

                if (GetValidationIsEnabled(ShiftAssignmentBusinessRule.Validation.EmployeePeriodHoursBelowMinimum, performAllTests))
                {
                    // Checked only on the employee's last planned work day of the period, and only
                    // when the total is above 0, because earlier in the period the total can still
                    // grow. Example: a minimum of 2400 with 1800 to date on the last work day adds
                    // the flag. The same 1800 on a day with more work planned later in the period
                    // does not.
                    if ((employee.MinWorkDurationPerWeek > 0) && this.IsLastWorkDayInWorkPeriod(employee, date) && (periodTotalWorkDurationToDate > 0) && (periodTotalWorkDurationToDate < employee.MinWorkDurationPerWeek))
                    {
                        validations.Add(ShiftAssignmentBusinessRule.Validation.EmployeePeriodHoursBelowMinimum);
                    }
                }

                if (GetValidationIsEnabled(ShiftAssignmentBusinessRule.Validation.EmployeeDailyOvertimeHoursAboveMaximum, performAllTests))
                {
                    // A limit of 0 or less turns this test off.
                    if (employee.MaxOvertimeDurationPerDay > 0)
                    {
                        int overtimeDurationTotal = 0;
                        // Sums every entry of the day's per-limit overtime durations. Example:
                        // entries of 30 and 45 give a total of 75, which adds the flag against a
                        // maximum of 60. An empty array gives 0, which never adds it.
                        for (int limit = 0; limit < employeePayDataDaily.Planned.OvertimePayData.DailyLimitOvertimeDuration.Length; limit++)
                        {
                            overtimeDurationTotal += employeePayDataDaily.Planned.OvertimePayData.DailyLimitOvertimeDuration[limit];
                        }

                        if (overtimeDurationTotal > employee.MaxOvertimeDurationPerDay)
                        {
                            validations.Add(ShiftAssignmentBusinessRule.Validation.EmployeeDailyOvertimeHoursAboveMaximum);
                        }
                    }
                }

                if (GetValidationIsEnabled(ShiftAssignmentBusinessRule.Validation.EmployeePeriodOvertimeHoursAboveMaximum, performAllTests))
                {
                    // Compares period-to-date overtime with the per-week overtime limit. A limit
                    // of 0 or less turns the test off.
                    if ((employee.MaxOvertimeDurationPerWeek > 0) && (periodOvertimeWorkDurationToDate > employee.MaxOvertimeDurationPerWeek))
                    {
                        validations.Add(ShiftAssignmentBusinessRule.Validation.EmployeePeriodOvertimeHoursAboveMaximum);
                    }
                }

                if (GetValidationIsEnabled(ShiftAssignmentBusinessRule.Validation.EmployeeConsecutiveWorkDaysAboveMaximum, performAllTests))
                {
                    // A limit of 0 or less turns this test off.
                    if (employee.MaxConsecutiveWorkDays > 0)
                    {
                        bool allDaysHaveWorkAssignments = true;

                        // Walks back from date to date minus MaxConsecutiveWorkDays, both ends
                        // included, so MaxConsecutiveWorkDays + 1 days are read. Example: with a
                        // maximum of 5, the date and the 5 days before it, six in all, must each
                        // have a planned work assignment for the flag. The first day with none
                        // stops the walk.
                        for (DateTime day = date; day >= date.AddDays(-employee.MaxConsecutiveWorkDays); day = day.AddDays(-1))
                        {
                            PayData.PayDataDaily dayPayDataDaily = this.employeePayData.GetPayDataDaily(employee.ID, day);
                            if (dayPayDataDaily.Planned.WorkShiftAssignments.Count == 0)
                            {
                                allDaysHaveWorkAssignments = false;
                                break;
                            }
                        }

                        if (allDaysHaveWorkAssignments)
                        {
                            validations.Add(ShiftAssignmentBusinessRule.Validation.EmployeeConsecutiveWorkDaysAboveMaximum);
                        }
                    }
                }
            }

            // Drops the provisional OK added for an empty day. List.Remove takes out one
            // occurrence, and OK is added at most once before this point.
            validations.Remove(ShiftAssignmentBusinessRule.Validation.OK);

            // Puts OK back when no rule was broken, so the result holds either OK alone or only
            // rule flags.
            if (validations.Count == 0)
            {
                validations.Add(ShiftAssignmentBusinessRule.Validation.OK);
            }

            return validations;
        }

        /// <summary>
        /// Returns the long localized message for flags whose text needs no figures: time off,
        /// non-working day, duplicate, overlap, rest, location, shift day, reason, the two skill
        /// flags, availability and OK.
        /// </summary>
        public string ValidationToString(ShiftAssignmentBusinessRule.Validation validation)
        {
            string errorMessage = string.Empty;

            switch (validation)
            {
                case ShiftAssignmentBusinessRule.Validation.AssignmentConflictsWithEmployeeTimeOff:
                    errorMessage = Localizer.Localize("This shift assignment conflicts with the employee's time off.");
                    break;
                case ShiftAssignmentBusinessRule.Validation.AssignmentConflictsWithNonWorkingDay:
                    errorMessage = Localizer.Localize("This shift assignment conflicts with a non-working day.");
                    break;
                case ShiftAssignmentBusinessRule.Validation.AssignmentIsDuplicated:
                    errorMessage = Localizer.Localize("This employee is already scheduled to work this same shift on this same day.");
                    break;
                case ShiftAssignmentBusinessRule.Validation.AssignmentIsOverlapped:
                    errorMessage = Localizer.Localize("This employee has another shift assignment that overlaps with this shift assignment.");
                    break;
                case ShiftAssignmentBusinessRule.Validation.AssignmentHasNotEnoughRest:
                    errorMessage = Localizer.Localize("This employee does not have enough rest between shifts.");
                    break;
                case ShiftAssignmentBusinessRule.Validation.EmployeeNotAuthorizedForLocation:
                    errorMessage = Localizer.Localize("This employee is not authorized to work at this shift location.");
                    break;
                case ShiftAssignmentBusinessRule.Validation.ShiftNotApplicableForDayOfWeek:
                    errorMessage = Localizer.Localize("This shift is not applicable on this day of the week.");
                    break;
                case ShiftAssignmentBusinessRule.Validation.EmployeeNotAuthorizedForAssignmentReason:
                    errorMessage = Localizer.Localize("This assignment reason does not apply to this employee.");
                    break;
                case ShiftAssignmentBusinessRule.Validation.EmployeeSkillExpired:
                    errorMessage = Localizer.Localize("This employee has a skill that has expired.");
                    break;
                case ShiftAssignmentBusinessRule.Validation.EmployeeSkillAboutToExpire:
                    errorMessage = Localizer.Localize("This employee has a skill that will expire soon.");
                    break;
                case ShiftAssignmentBusinessRule.Validation.AssignmentConflictsWithEmployeeAvailability:
                    errorMessage = Localizer.Localize("This shift assignment conflicts with this employee's availability.");
                    break;
                case ShiftAssignmentBusinessRule.Validation.OK:
                    errorMessage = Localizer.Localize("OK");
                    break;
                // A value without a case is reported through ArgumentValidation.UnexpectedEnum,
                // and the fixed text after that call is returned.
                default:
                    ArgumentValidation.UnexpectedEnum(typeof(ShiftAssignmentBusinessRule.Validation), validation);
                    errorMessage = "Internal logic error.";
                    break;
            }

            return errorMessage;
        }

        /// <summary>
        /// Returns a message carrying the employee's actual and allowed figures for the hour,
        /// overtime and consecutive-day flags. Every other flag falls through to the one-argument
        /// overload. The day and period figures are all fetched from employeePayData before the
        /// switch, whichever flag is asked for.
        /// </summary>
        public string ValidationToString(ShiftAssignmentBusinessRule.Validation validation, ShiftAssignment shiftAssignment)
        {
            string errorMessage = string.Empty;

            Employee employee = shiftAssignment.Employee;
            DateTime date = shiftAssignment.Date;
            PayData.PayDataDaily employeePayDataDaily = this.employeePayData.GetPayDataDaily(employee.ID, date);
            // Each duration is turned into a TimeSpan so Formatter.FormatHours can print it. Each
            // message then fills {0} with the actual figure and {1} with the employee's limit.
            TimeSpan employeeTotalWorkHours = Formatter.DurationToTimeSpan(employeePayDataDaily.Planned.TotalWorkDuration);
            TimeSpan periodTotalWorkHoursToDate = Formatter.DurationToTimeSpan(employeePayData.GetPeriodTotalWorkDurationToDate(PayData.PayDataType.Planned, employee.ID, date));
            // The daily overtime message prints OvertimeWorkDuration from the day's planned data,
            // while the flag itself was raised from the sum of the per-limit overtime entries.
            TimeSpan employeeTotalOvertimeHours = Formatter.DurationToTimeSpan(employeePayDataDaily.Planned.OvertimeWorkDuration);
            TimeSpan periodOvertimeWorkHoursToDate = Formatter.DurationToTimeSpan(employeePayData.GetPeriodOvertimeWorkDurationToDate(PayData.PayDataType.Planned, employee.ID, date));

            switch (validation)
            {
                case ShiftAssignmentBusinessRule.Validation.EmployeeDailyHoursAboveMaximum:
                    errorMessage = Localizer.Localize("Daily work hours ({0}) exceed the maximum hours ({1}) allowed for this employee.", Formatter.FormatHours(employeeTotalWorkHours), Formatter.FormatHours(Formatter.DurationToTimeSpan(employee.MaxWorkDurationPerDay)));
                    break;
                case ShiftAssignmentBusinessRule.Validation.EmployeeDailyHoursBelowMinimum:
                    errorMessage = Localizer.Localize("Daily work hours ({0}) are below the minimum hours ({1}) required for this employee.", Formatter.FormatHours(employeeTotalWorkHours), Formatter.FormatHours(Formatter.DurationToTimeSpan(employee.MinWorkDurationPerDay)));
                    break;
                case ShiftAssignmentBusinessRule.Validation.EmployeePeriodHoursAboveMaximum:
                    errorMessage = Localizer.Localize("Work period to date work hours ({0}) exceed the work period maximum hours ({1}) allowed for this employee.", Formatter.FormatHours(periodTotalWorkHoursToDate), Formatter.FormatHours(Formatter.DurationToTimeSpan(employee.MaxWorkDurationPerWeek)));
                    break;
                case ShiftAssignmentBusinessRule.Validation.EmployeePeriodHoursBelowMinimum:
                    errorMessage = Localizer.Localize("Work period to date work hours ({0}) are below the work period minimum hours ({1}) required for this employee.", Formatter.FormatHours(periodTotalWorkHoursToDate), Formatter.FormatHours(Formatter.DurationToTimeSpan(employee.MinWorkDurationPerWeek)));
                    break;
                case ShiftAssignmentBusinessRule.Validation.EmployeeDailyOvertimeHoursAboveMaximum:
                    errorMessage = Localizer.Localize("Daily overtime hours ({0}) exceed the maximum overtime hours ({1}) allowed for this employee.", Formatter.FormatHours(employeeTotalOvertimeHours), Formatter.FormatHours(Formatter.DurationToTimeSpan(employee.MaxOvertimeDurationPerDay)));
                    break;
                case ShiftAssignmentBusinessRule.Validation.EmployeePeriodOvertimeHoursAboveMaximum:
                    errorMessage = Localizer.Localize("Work period to date overtime hours ({0}) exceed the work period maximum overtime hours ({1}) allowed for this employee.", Formatter.FormatHours(periodOvertimeWorkHoursToDate), Formatter.FormatHours(Formatter.DurationToTimeSpan(employee.MaxOvertimeDurationPerWeek)));
                    break;
                case ShiftAssignmentBusinessRule.Validation.EmployeeConsecutiveWorkDaysAboveMaximum:
                    // The consecutive-day limit is printed as a plain count of days, not as hours.
                    errorMessage = Localizer.Localize("Consecutive work days exceed the maximum limit ({0}) for this employee.", employee.MaxConsecutiveWorkDays);
                    break;
                default:
                    // Hands every flag that needs no figures to the one-argument overload.
                    errorMessage = this.ValidationToString(validation);
                    break;
            }

            return errorMessage;
        }

        /// <summary>
        /// Returns a short localized label for each flag, including the limit flags and OK, for
        /// places with little room.
        /// </summary>
        public string ValidationToShortString(ShiftAssignmentBusinessRule.Validation validation)
        {
            string errorMessage = string.Empty;

            switch (validation)
            {
                case ShiftAssignmentBusinessRule.Validation.AssignmentConflictsWithEmployeeTimeOff:
                    errorMessage = Localizer.Localize("Time off conflict");
                    break;
                case ShiftAssignmentBusinessRule.Validation.AssignmentConflictsWithNonWorkingDay:
                    errorMessage = Localizer.Localize("Non working day");
                    break;
                case ShiftAssignmentBusinessRule.Validation.AssignmentIsDuplicated:
                    errorMessage = Localizer.Localize("Duplicate assignment");
                    break;
                case ShiftAssignmentBusinessRule.Validation.AssignmentIsOverlapped:
                    errorMessage = Localizer.Localize("Assignment overlapped");
                    break;
                case ShiftAssignmentBusinessRule.Validation.AssignmentHasNotEnoughRest:
                    errorMessage = Localizer.Localize("Not enough rest");
                    break;
                case ShiftAssignmentBusinessRule.Validation.EmployeeNotAuthorizedForLocation:
                    errorMessage = Localizer.Localize("Not authorized at location");
                    break;
                case ShiftAssignmentBusinessRule.Validation.ShiftNotApplicableForDayOfWeek:
                    errorMessage = Localizer.Localize("Shift not applicable");
                    break;
                case ShiftAssignmentBusinessRule.Validation.EmployeeNotAuthorizedForAssignmentReason:
                    errorMessage = Localizer.Localize("Assignment reason not applicable");
                    break;
                case ShiftAssignmentBusinessRule.Validation.EmployeeSkillExpired:
                    errorMessage = Localizer.Localize("Employee skill has expired");
                    break;
                case ShiftAssignmentBusinessRule.Validation.EmployeeSkillAboutToExpire:
                    errorMessage = Localizer.Localize("Employee skill expires soon");
                    break;
                case ShiftAssignmentBusinessRule.Validation.AssignmentConflictsWithEmployeeAvailability:
                    errorMessage = Localizer.Localize("Availability conflict");
                    break;
                case ShiftAssignmentBusinessRule.Validation.EmployeeDailyHoursAboveMaximum:
                    errorMessage = Localizer.Localize("Above maximum daily hours");
                    break;
                case ShiftAssignmentBusinessRule.Validation.EmployeeDailyHoursBelowMinimum:
                    errorMessage = Localizer.Localize("Below minimum daily hours");
                    break;
                case ShiftAssignmentBusinessRule.Validation.EmployeePeriodHoursAboveMaximum:
                    errorMessage = Localizer.Localize("Above maximum period hours");
                    break;
                case ShiftAssignmentBusinessRule.Validation.EmployeePeriodHoursBelowMinimum:
                    errorMessage = Localizer.Localize("Below minimum period hours");
                    break;
                case ShiftAssignmentBusinessRule.Validation.EmployeeDailyOvertimeHoursAboveMaximum:
                    errorMessage = Localizer.Localize("Above maximum daily overtime hours");
                    break;
                case ShiftAssignmentBusinessRule.Validation.EmployeePeriodOvertimeHoursAboveMaximum:
                    errorMessage = Localizer.Localize("Above maximum period overtime hours");
                    break;
                case ShiftAssignmentBusinessRule.Validation.EmployeeConsecutiveWorkDaysAboveMaximum:
                    errorMessage = Localizer.Localize("Above maximum consecutive days");
                    break;
                case ShiftAssignmentBusinessRule.Validation.OK:
                    errorMessage = Localizer.Localize("OK");
                    break;
                // A value without a case is reported through ArgumentValidation.UnexpectedEnum,
                // and the fixed text after that call is returned.
                default:
                    ArgumentValidation.UnexpectedEnum(typeof(ShiftAssignmentBusinessRule.Validation), validation);
                    errorMessage = "Internal logic error.";
                    break;
            }

            return errorMessage;
        }

        /// <summary>
        /// Returns every rule flag, with OK left out, in the order the enum declares them. Callers
        /// can use it to show or iterate over all the tests.
        /// </summary>
        public List<ShiftAssignmentBusinessRule.Validation> GetValidationList()
        {
            return new List<ShiftAssignmentBusinessRule.Validation>(19)
            {
                ShiftAssignmentBusinessRule.Validation.AssignmentConflictsWithEmployeeTimeOff,
                ShiftAssignmentBusinessRule.Validation.AssignmentConflictsWithNonWorkingDay,
                ShiftAssignmentBusinessRule.Validation.AssignmentIsDuplicated,
                ShiftAssignmentBusinessRule.Validation.AssignmentIsOverlapped,
                ShiftAssignmentBusinessRule.Validation.AssignmentConflictsWithEmployeeAvailability,
                ShiftAssignmentBusinessRule.Validation.AssignmentHasNotEnoughRest,
                ShiftAssignmentBusinessRule.Validation.EmployeeNotAuthorizedForLocation,
                ShiftAssignmentBusinessRule.Validation.EmployeeNotAuthorizedForAssignmentReason,
                ShiftAssignmentBusinessRule.Validation.EmployeeSkillExpired,
                ShiftAssignmentBusinessRule.Validation.EmployeeSkillAboutToExpire,
                ShiftAssignmentBusinessRule.Validation.ShiftNotApplicableForDayOfWeek,
                ShiftAssignmentBusinessRule.Validation.EmployeeDailyHoursAboveMaximum,
                ShiftAssignmentBusinessRule.Validation.EmployeeDailyHoursBelowMinimum,
                ShiftAssignmentBusinessRule.Validation.EmployeePeriodHoursAboveMaximum,
                ShiftAssignmentBusinessRule.Validation.EmployeePeriodHoursBelowMinimum,
                ShiftAssignmentBusinessRule.Validation.EmployeeDailyOvertimeHoursAboveMaximum,
                ShiftAssignmentBusinessRule.Validation.EmployeePeriodOvertimeHoursAboveMaximum,
                ShiftAssignmentBusinessRule.Validation.EmployeeConsecutiveWorkDaysAboveMaximum
            };
        }

        /// <summary>
        /// Builds the assignment's time range as date plus start time through date plus end time,
        /// and asks the employee whether it is available for that whole range.
        /// </summary>
        private bool IsShiftAssignmentWithinAvailability(ShiftAssignment shiftAssignment)
        {
            return shiftAssignment.Employee.IsAvailable(new DateRange(shiftAssignment.Date.Add(shiftAssignment.StartTime), shiftAssignment.Date.Add(shiftAssignment.EndTime)));
        }

        /// <summary>
        /// Searches the employee's locations one by one for the shift location's ID and stops at
        /// the first match. An employee with no locations is never authorized.
        /// </summary>
        private bool IsShiftAssignmentAtAuthorizedLocation(ShiftAssignment shiftAssignment)
        {
            bool employeeAuthorized = false;
            foreach (EmployeeLocation employeeLocation in shiftAssignment.Employee.EmployeeLocations)
            {
                // Return true if scheduled ShiftAssignment location is equal to Employee Location.

                if (employeeLocation.Location.ID == shiftAssignment.Shift.Location.ID)
                {
                    employeeAuthorized = true;
                    break;
                }
            }

            return employeeAuthorized;
        }

        /// <summary>
        /// An employee with no assignment reasons fails every assignment that carries a reason, and
        /// passes every assignment whose reason ID is 0.
        /// </summary>
        private bool IsAssignmentReasonApplicableToEmployee(ShiftAssignment shiftAssignment)
        {
            bool assignmentReasonApplicableToEmployee = false;
            if (shiftAssignment.AssignmentReason.ID == 0)
            {
                // No assignment reason is always valid.

                return true;
            }

            foreach (EmployeeAssignmentReason employeeAssignmentReason in shiftAssignment.Employee.EmployeeAssignmentReasons)
            {
                if (employeeAssignmentReason.AssignmentReason.ID == shiftAssignment.AssignmentReason.ID)
                {
                    assignmentReasonApplicableToEmployee = true;
                    break;
                }
            }

            return assignmentReasonApplicableToEmployee;
        }
 
        /// <summary>
        /// Returns true at the first skill that IsExpired reports for the assignment date. An
        /// employee with no skills never fails this test.
        /// </summary>
        private bool IsEmployeeSkillExpired(ShiftAssignment shiftAssignment)
        {
            bool expiredSkill = false;

            foreach (EmployeeSkill emplyoyeeSkill in shiftAssignment.Employee.EmployeeSkills)
            {               
                if (emplyoyeeSkill.IsExpired(shiftAssignment.Date))
                {
                    expiredSkill = true;
                    break;
                }
            }

            return expiredSkill;
        }

        /// <summary>
        /// Moves the test date forward by each skill's own lead time and asks whether the skill is
        /// expired then. Example: a lead time of 30 checks the skill as of 30 days after the
        /// assignment date. A lead time of 0 makes this the same test as IsEmployeeSkillExpired.
        /// </summary>
        private bool IsEmployeeSkillNearlyExpired(ShiftAssignment shiftAssignment)
        {
            bool nearlyExpiredSkill = false;
              
            foreach (EmployeeSkill emplyoyeeSkill in shiftAssignment.Employee.EmployeeSkills)
            {
                int ndaysBeforeNearExpiredSkills = 0;
                // Skill.Value2 holds the lead time in days as text. It is parsed into
                // ndaysBeforeNearExpiredSkills, which starts at 0.
                Formatter.StringToInteger(emplyoyeeSkill.Skill.Value2, out ndaysBeforeNearExpiredSkills);
                if (emplyoyeeSkill.IsExpired(shiftAssignment.Date.AddDays(ndaysBeforeNearExpiredSkills)))
                {
                    nearlyExpiredSkill = true;
                    break;
                }
            }
            return nearlyExpiredSkill;
        }

        /// <summary>
        /// Looks only at the same day's planned ShiftAssignments. The assignment itself is skipped
        /// by the != comparison, so it may already be in that list without flagging itself.
        /// </summary>
        private bool IsShiftAssignmentDuplicated(ShiftAssignment shiftAssignment)
        {
            PayData.PayDataDaily employeePayDataDaily = this.employeePayData.GetPayDataDaily(shiftAssignment.Employee.ID, shiftAssignment.Date);
            foreach (ShiftAssignment employeeShiftAssignment in employeePayDataDaily.Planned.ShiftAssignments)
            {
                // Assignments marked for deletion are left out and cannot raise a duplicate flag.
                // Shifts are compared by ID, not by time, so a different shift at the same hours
                // is left to the overlap test.
                if ((shiftAssignment != employeeShiftAssignment) && (shiftAssignment.Shift.ID == employeeShiftAssignment.Shift.ID) && (!employeeShiftAssignment.MarkedForDeletion))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Overlaps are found with DateRange.Intersects, on ranges built as date plus start time
        /// through date plus end time for both assignments.
        /// </summary>
        private bool IsShiftAssignmentOverlapped(ShiftAssignment shiftAssignment)
        {
            DateRange shiftAssignmentTime = new DateRange(shiftAssignment.Date.Add(shiftAssignment.StartTime), shiftAssignment.Date.Add(shiftAssignment.EndTime));

            // Include the prior and following day to check for overlaps in a 48 hour time span.

            for (int days = -1; days <= 1; days++)
            {
                // Assignments stored under the neighbouring dates are read as well as same-day
                // ones. An assignment whose range runs past midnight is therefore caught from
                // either side.
                PayData.PayDataDaily employeePayDataDaily = this.employeePayData.GetPayDataDaily(shiftAssignment.Employee.ID, shiftAssignment.Date.AddDays(days));
                foreach (ShiftAssignment employeeShiftAssignment in employeePayDataDaily.Planned.ShiftAssignments)
                {
                    // Skips the assignment itself and any marked for deletion, as the duplicate
                    // test does.
                    if ((shiftAssignment != employeeShiftAssignment) && (!employeeShiftAssignment.MarkedForDeletion))
                    {
                        DateRange employeeShiftAssignmentTime = new DateRange(employeeShiftAssignment.Date.Add(employeeShiftAssignment.StartTime), employeeShiftAssignment.Date.Add(employeeShiftAssignment.EndTime));
                        if (shiftAssignmentTime.Intersects(employeeShiftAssignmentTime))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true, meaning too little rest, when another planned work assignment ends before
        /// this one starts, or starts after this one ends, with a gap of at least 0 and less than
        /// MinimumRestDuration. Negative gaps are overlaps and are left to
        /// IsShiftAssignmentOverlapped. Only WorkShiftAssignments are read here, while the
        /// duplicate and overlap tests read ShiftAssignments.
        /// </summary>
        private bool IsShiftAssignmentOverMinimumRest(ShiftAssignment shiftAssignment)
        {
            DateTime shiftAssignmentStartTime = shiftAssignment.Date.Add(shiftAssignment.StartTime);
            DateTime shiftAssignmentEndTime = shiftAssignment.Date.Add(shiftAssignment.EndTime);

            // Include the prior and following days to check for minimum rest violations.

            int firstDay = -((businessInformation.MinimumRestDuration / Formatter.HoursToDuration(24)) + 1);
            int lastDay = (((businessInformation.MinimumRestDuration / Formatter.HoursToDuration(24)) + 1));

            // The scan covers the whole days in the rest duration plus one more on each side,
            // found by integer division. Example: a rest equal to one and a half days' duration
            // gives 1 + 1 = 2, so days -2 through +2 around the date are read. A rest shorter than
            // a day still reads -1 through +1.
            for (int day = firstDay; day <= lastDay; day++)
            {
                PayData.PayDataDaily employeePayDataDaily = this.employeePayData.GetPayDataDaily(shiftAssignment.Employee.ID, shiftAssignment.Date.AddDays(day));
                foreach (ShiftAssignment employeeShiftAssignment in employeePayDataDaily.Planned.WorkShiftAssignments)
                {
                    // Ignore same shift assignment

                    if (shiftAssignment != employeeShiftAssignment)
                    {
                        // Compare times before or equal to currently scheduled shift assignment

                        DateTime employeeShiftAssignmentEndTime = employeeShiftAssignment.Date.Add(employeeShiftAssignment.EndTime);
                        // Example: with MinimumRestDuration 480, an earlier shift ending at 22:00
                        // and this one starting at 05:00 the next day gives 420 minutes. That is
                        // below 480, so rest is too short. A gap of exactly 480 passes.
                        double minutesBefore = shiftAssignmentStartTime.Subtract(employeeShiftAssignmentEndTime).TotalMinutes;
                        if (minutesBefore >= 0 && minutesBefore < businessInformation.MinimumRestDuration)
                        {
                            return true;
                        }

                        // Compare times after or equal to currently scheduled shift assignment

                        DateTime employeeShiftAssignmentStartTime = employeeShiftAssignment.Date.Add(employeeShiftAssignment.StartTime);
                        // The same test in the other direction, from this assignment's end to the
                        // other assignment's start. Example: this shift ends at 23:00 and the next
                        // starts at 06:00, a gap of 420, which fails against 480.
                        double minutesAfter = employeeShiftAssignmentStartTime.Subtract(shiftAssignmentEndTime).TotalMinutes;
                        if (minutesAfter >= 0 && minutesAfter < businessInformation.MinimumRestDuration)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns false as soon as a non-deleted time-off range on the day before, the day itself
        /// or the day after intersects the assignment's range. Returns true when none does,
        /// including when there is no time off at all.
        /// </summary>
        private bool IsShiftAssignmentOutsideTimeOff(ShiftAssignment shiftAssignment)
        {
            DateRange shiftAssignmentTime = new DateRange(shiftAssignment.Date.Add(shiftAssignment.StartTime), shiftAssignment.Date.Add(shiftAssignment.EndTime));

            // Include the prior and following day of time off to check for overlaps in a 48 hour time span.

            for (int days = -1; days <= 1; days++)
            {
                PayData.PayDataDaily employeePayDataDaily = this.employeePayData.GetPayDataDaily(shiftAssignment.Employee.ID, shiftAssignment.Date.AddDays(days));
                foreach (TimeOffSchedule employeeTimeOff in employeePayDataDaily.Planned.TimeOffSchedules)
                {
                    if (!employeeTimeOff.MarkedForDeletion)
                    {                        
                        // Time-off ranges are built the same way as assignment ranges, from date
                        // plus start time and date plus end time.
                        DateRange employeeTimeOffTime = new DateRange(employeeTimeOff.Date.Add(employeeTimeOff.StartTime), employeeTimeOff.Date.Add(employeeTimeOff.EndTime));
                        if (shiftAssignmentTime.Intersects(employeeTimeOffTime))
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Without business settings, no day counts as non-working. Otherwise the date is
        /// non-working when FindNonWorkingDay returns an entry for it.
        /// </summary>
        private bool IsShiftAssignmentOnNonWorkingDay(ShiftAssignment shiftAssignment)
        {
            if (this.businessInformation == null)
            {
                return false;
            }

            return !(this.businessInformation.FindNonWorkingDay(shiftAssignment.Date) == null);
        }

        /// <summary>
        /// Hands the day-of-week rule to the shift itself.
        /// </summary>
        private bool IsShiftApplicable(ShiftAssignment shiftAssignment)
        {
            return shiftAssignment.Shift.IsApplicableDay(shiftAssignment.Date.DayOfWeek);
        }

        /// <summary>
        /// True when date has planned work and no later day up to endOfPeriod has any, which makes
        /// date the employee's last planned work day in its period. A date with no work, or no pay
        /// data, is never the last work day. Example: with work on days 3 and 5 of a period ending
        /// on day 7, day 5 gives true, while for day 3 the walk stops at day 5 and returns false.
        /// </summary>
        private bool IsLastWorkDayInWorkPeriod(Employee employee, DateTime date)
        {
            bool isLastWorkDayInWorkPeriod = false;

            if (this.employeePayData != null)
            {
                DateTime endOfPeriod = businessInformation.GetWorkPeriodEndDate(date);
                PayData.PayDataDaily employeePayDataDaily = this.employeePayData.GetPayDataDaily(employee.ID, date);
                if (employeePayDataDaily.Planned.WorkShiftAssignments.Count > 0)
                {
                    isLastWorkDayInWorkPeriod = true;
                    DateTime day = date;
                    // Steps forward one day at a time and stops at the first later day with a work
                    // assignment. endOfPeriod itself is the last day read.
                    while (day < endOfPeriod)
                    {
                        day = day.AddDays(1);
                        employeePayDataDaily = this.employeePayData.GetPayDataDaily(employee.ID, day);
                        if (employeePayDataDaily.Planned.WorkShiftAssignments.Count > 0)
                        {
                            isLastWorkDayInWorkPeriod = false;
                            break;
                        }
                    }
                }
            }
            return isLastWorkDayInWorkPeriod;
        }

        /// <summary>
        /// Returns true when the options enable the test. A disabled test still runs when
        /// performAllTests is true.
        /// </summary>
        private bool GetValidationIsEnabled(ShiftAssignmentBusinessRule.Validation validation, bool performAllTests)
        {
            ScheduleValidationOptions.ValidationTest validationTest = this.ValidationToValidationTest(validation);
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
        /// Draws the flag in the colour the business options assign to the mapped test, at the
        /// requested size. The colour is passed on as its ARGB integer.
        /// </summary>
        public Image CreateFlagImage(Validation validation, Size size) 
        {
            ScheduleValidationOptions.ValidationTest validationTest = this.ValidationToValidationTest(validation);
            return BusinessRuleHelper.CreateFlagImage(size, businessInformation.ScheduleValidationOptions.GetColor(validationTest).ToArgb());
        }

        /// <summary>
        /// Maps each rule flag by name onto the option test of the same name. Any other value, OK
        /// included, is reported through ArgumentValidation.UnexpectedEnum and yields None.
        /// </summary>
        private ScheduleValidationOptions.ValidationTest ValidationToValidationTest(ShiftAssignmentBusinessRule.Validation validation)
        {
            ScheduleValidationOptions.ValidationTest validationTest = ScheduleValidationOptions.ValidationTest.None;

            switch (validation)
            {
                case ShiftAssignmentBusinessRule.Validation.AssignmentConflictsWithEmployeeTimeOff:
                    validationTest = ScheduleValidationOptions.ValidationTest.AssignmentConflictsWithEmployeeTimeOff;
                    break;
                case ShiftAssignmentBusinessRule.Validation.AssignmentConflictsWithNonWorkingDay:
                    validationTest = ScheduleValidationOptions.ValidationTest.AssignmentConflictsWithNonWorkingDay;
                    break;
                case ShiftAssignmentBusinessRule.Validation.AssignmentIsDuplicated:
                    validationTest = ScheduleValidationOptions.ValidationTest.AssignmentIsDuplicated;
                    break;
                case ShiftAssignmentBusinessRule.Validation.AssignmentIsOverlapped:
                    validationTest = ScheduleValidationOptions.ValidationTest.AssignmentIsOverlapped;
                    break;
                case ShiftAssignmentBusinessRule.Validation.EmployeeNotAuthorizedForLocation:
                    validationTest = ScheduleValidationOptions.ValidationTest.EmployeeNotAuthorizedForLocation;
                    break;
                case ShiftAssignmentBusinessRule.Validation.ShiftNotApplicableForDayOfWeek:
                    validationTest = ScheduleValidationOptions.ValidationTest.ShiftNotApplicableForDayOfWeek;
                    break;
                case ShiftAssignmentBusinessRule.Validation.EmployeeNotAuthorizedForAssignmentReason:
                    validationTest = ScheduleValidationOptions.ValidationTest.EmployeeNotAuthorizedForAssignmentReason;
                    break;
                case ShiftAssignmentBusinessRule.Validation.EmployeeSkillExpired:
                    validationTest = ScheduleValidationOptions.ValidationTest.EmployeeSkillExpired;
                    break;
                case ShiftAssignmentBusinessRule.Validation.EmployeeSkillAboutToExpire:
                    validationTest = ScheduleValidationOptions.ValidationTest.EmployeeSkillAboutToExpire;
                    break;
                case ShiftAssignmentBusinessRule.Validation.AssignmentConflictsWithEmployeeAvailability:
                    validationTest = ScheduleValidationOptions.ValidationTest.AssignmentConflictsWithEmployeeAvailability;
                    break;
                case ShiftAssignmentBusinessRule.Validation.AssignmentHasNotEnoughRest:
                    validationTest = ScheduleValidationOptions.ValidationTest.AssignmentHasNotEnoughRest;
                    break;
                case ShiftAssignmentBusinessRule.Validation.EmployeeDailyHoursAboveMaximum:
                    validationTest = ScheduleValidationOptions.ValidationTest.EmployeeDailyHoursAboveMaximum;
                    break;
                case ShiftAssignmentBusinessRule.Validation.EmployeeDailyHoursBelowMinimum:
                    validationTest = ScheduleValidationOptions.ValidationTest.EmployeeDailyHoursBelowMinimum;
                    break;
                case ShiftAssignmentBusinessRule.Validation.EmployeePeriodHoursAboveMaximum:
                    validationTest = ScheduleValidationOptions.ValidationTest.EmployeePeriodHoursAboveMaximum;
                    break;
                case ShiftAssignmentBusinessRule.Validation.EmployeePeriodHoursBelowMinimum:
                    validationTest = ScheduleValidationOptions.ValidationTest.EmployeePeriodHoursBelowMinimum;
                    break;
                case ShiftAssignmentBusinessRule.Validation.EmployeeDailyOvertimeHoursAboveMaximum:
                    validationTest = ScheduleValidationOptions.ValidationTest.EmployeeDailyOvertimeHoursAboveMaximum;
                    break;
                case ShiftAssignmentBusinessRule.Validation.EmployeePeriodOvertimeHoursAboveMaximum:
                    validationTest = ScheduleValidationOptions.ValidationTest.EmployeePeriodOvertimeHoursAboveMaximum;
                    break;
                case ShiftAssignmentBusinessRule.Validation.EmployeeConsecutiveWorkDaysAboveMaximum:
                    validationTest = ScheduleValidationOptions.ValidationTest.EmployeeConsecutiveWorkDaysAboveMaximum;
                    break;
                default:
                    ArgumentValidation.UnexpectedEnum(typeof(ShiftAssignmentBusinessRule.Validation), validation);
                    break;
            }

            return validationTest;
        }
    }   
}
