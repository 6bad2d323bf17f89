/*
 * Checks one task assignment within its shift assignment against six tests: task time window,
 * shift start, shift end, duplicate task, overlapping task and employee authorization. Each test
 * runs only when the business's schedule validation options enable it, or when the caller sets
 * performAllTests. Validate collects every failed test into a list, or returns a list holding only
 * OK when none fail, so callers can always read its first entry. ValidationToString and
 * ValidationToShortString turn results into localized captions. ValidationToValidationTest maps
 * each result to the options' test value, which both the enabled check and CreateFlagImage's color
 * lookup go through.
 */
using System;
using System.Collections.Generic;
using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Localization;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.BusinessInfo;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.EmployeeInfo;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessRules
{
    #region Class Header

    /// <summary>
    /// Business rule used for validating a single task assignment against warning-only business rules.
    /// </summary>

    #endregion
    public class TaskAssignmentBusinessRule : BaseBusinessRule
    {
        //--------------------------------------------------------------------------------
        // Enums
        //--------------------------------------------------------------------------------

        #region Enum: Validation

        /// <summary>
        /// Validation result.
        /// </summary>
        public enum Validation
        {
            /// <summary>
            /// OK is the only value that is not a failure; Validate returns it alone, never next to
            /// a failed test.
            /// </summary>
            OK,
            TaskOutsideOfWindow,
            TaskStartsBeforeShiftAssignment,
            TaskEndsAfterShiftEndAssignment,
            TaskIsDuplicated,
            TaskIsOverlapped,
            EmployeeNotAuthorizedForTask,
        }

        #endregion

        //--------------------------------------------------------------------------------
        // Fields
        //--------------------------------------------------------------------------------

        #region Public Fields
 
        #endregion

        #region Private Fields

        private BusinessInformation businessInformation;
        
        #endregion

        //--------------------------------------------------------------------------------
        // Properties
        //--------------------------------------------------------------------------------

        #region Public Properties

        #endregion

        //--------------------------------------------------------------------------------
        // Constructors
        //--------------------------------------------------------------------------------

        #region Public Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public TaskAssignmentBusinessRule(BusinessInformation businessInformation)
            : base()
        {
            // The stored business information supplies ScheduleValidationOptions, which are read
            // again on every enabled check and every flag image.
            this.businessInformation = businessInformation;
        }
        #endregion

        //--------------------------------------------------------------------------------
        // Methods
        //--------------------------------------------------------------------------------

        #region Public Methods

        /// <summary>
        /// Validates a single task assignment and returns the first result found.
        /// </summary>
        public Validation ValidateFirstOnly(ShiftAssignment shiftAssignment, TaskAssignment taskAssignment)
        {
            // The list from Validate always has at least one entry, so [0] cannot go out of range.
            // The first entry follows the test order in Validate: a task that is both outside its
            // window and overlapped yields TaskOutsideOfWindow.
            return Validate(shiftAssignment, taskAssignment, false)[0];
        }

        /// <summary>
        /// Validates a single task assignment against the enabled tests.
        /// </summary>
        public List<Validation> Validate(ShiftAssignment shiftAssignment, TaskAssignment taskAssignment)
        {
            // Passing false means tests disabled in the options are skipped.
            return Validate(shiftAssignment, taskAssignment, false);
        }

        /// <summary>
        /// Validates a single task assignment; when performAllTests is set, disabled tests are performed too.
        ///  </summary>
        public List<Validation> Validate(ShiftAssignment shiftAssignment, TaskAssignment taskAssignment, bool performAllTests)
        {
            // Failures are added in a fixed order (window, shift start, shift end, duplicate,
            // overlap, authorization), and callers reading only the first entry depend on that
            // order.
            List<Validation> failedValidationTypes = new List<Validation>();

            // The enabled check comes first and && short-circuits, so a skipped test never
            // evaluates its condition. IsInsideOfTaskWindow returns true for a passing assignment,
            // hence the negation here.
            if (GetValidationIsEnabled(Validation.TaskOutsideOfWindow, performAllTests) && !IsInsideOfTaskWindow(shiftAssignment, taskAssignment))
            {
                failedValidationTypes.Add(Validation.TaskOutsideOfWindow);
            }

            if (GetValidationIsEnabled(Validation.TaskStartsBeforeShiftAssignment, performAllTests) && IsBeforeShiftStartTime(shiftAssignment, taskAssignment))
            {
                failedValidationTypes.Add(Validation.TaskStartsBeforeShiftAssignment);
            }

            if (GetValidationIsEnabled(Validation.TaskEndsAfterShiftEndAssignment, performAllTests) && IsAfterShiftEndTime(shiftAssignment, taskAssignment))
            {
                failedValidationTypes.Add(Validation.TaskEndsAfterShiftEndAssignment);
            }

            if (GetValidationIsEnabled(Validation.TaskIsDuplicated, performAllTests) && IsTaskDuplicated(shiftAssignment, taskAssignment))
            {
                failedValidationTypes.Add(Validation.TaskIsDuplicated);
            }

            if (GetValidationIsEnabled(Validation.TaskIsOverlapped, performAllTests) && IsTaskOverlapped(shiftAssignment, taskAssignment))
            {
                failedValidationTypes.Add(Validation.TaskIsOverlapped);
            }

            // IsEmployeeAuthorized returns true for a passing assignment, so it is negated like
            // the window test.
            if (GetValidationIsEnabled(Validation.EmployeeNotAuthorizedForTask, performAllTests) && !IsEmployeeAuthorized(shiftAssignment, taskAssignment))
            {
                failedValidationTypes.Add(Validation.EmployeeNotAuthorizedForTask);
            }


            // OK is added only when the list is still empty, so a result never mixes OK with
            // failures and is never empty.
            if (failedValidationTypes.Count == 0)
            {
                failedValidationTypes.Add(Validation.OK);
            }
            
            return failedValidationTypes;
        }

        /// <summary>
        /// Creates a caption string for the validation.
        /// </summary>
        public string ValidationToString(Validation validation)
        {
            string caption = string.Empty;
            switch (validation)
            {
                case Validation.TaskOutsideOfWindow:
                    caption = Localizer.Localize("This task assignment is starts before the task's earliest start time or ends after the task's latest end time.");
                    break;
                
                case Validation.TaskStartsBeforeShiftAssignment:
                    caption = Localizer.Localize("This task assignment starts before the shift's start time.");
                    break;

                case Validation.TaskEndsAfterShiftEndAssignment:
                    caption = Localizer.Localize("This task assignment ends after the shift's end time.");
                    break;

                case Validation.TaskIsDuplicated:
                    caption = Localizer.Localize("This employee is already scheduled for this task during the same shift assignment.");
                    break;

                case Validation.TaskIsOverlapped:
                    caption = Localizer.Localize("This employee is already scheduled for a task that overlaps with this task during the same shift assignment.");
                    break;

                case Validation.EmployeeNotAuthorizedForTask:
                    caption = Localizer.Localize("This employee is not authorized to perform this task.");
                    break;

                case Validation.OK:
                    caption = Localizer.Localize("OK");
                    break;

                // For a value outside the enum, ArgumentValidation.UnexpectedEnum is called. If
                // that call returns, the caption falls back to a fixed text that is not localized.
                default:
                    ArgumentValidation.UnexpectedEnum(typeof(Validation), validation);
                    caption = "Internal logic error.";
                    break;
            }

            return caption;
        }

        /// <summary>
        /// Creates a short caption string for the validation.
        /// </summary>
        public string ValidationToShortString(Validation validation)
        {
            // Each short caption matches the long caption of the same value in ValidationToString,
            // one for one.
            string caption = string.Empty;
            switch (validation)
            {
                case Validation.TaskOutsideOfWindow:
                    caption = Localizer.Localize("Outside of task time window");
                    break;

                case Validation.TaskStartsBeforeShiftAssignment:
                    caption = Localizer.Localize("Before shift start time");
                    break;

                case Validation.TaskEndsAfterShiftEndAssignment:
                    caption = Localizer.Localize("After shift end time");
                    break;

                case Validation.TaskIsDuplicated:
                    caption = Localizer.Localize("Duplicate task");
                    break;

                case Validation.TaskIsOverlapped:
                    caption = Localizer.Localize("Overlapped task");
                    break;

                case Validation.EmployeeNotAuthorizedForTask:
                    caption = Localizer.Localize("Employee not authorized");
                    break;

                case Validation.OK:
                    caption = Localizer.Localize("OK");
                    break;

                default:
                    ArgumentValidation.UnexpectedEnum(typeof(Validation), validation);
                    caption = "Internal logic error.";
                    break;
            }

            return caption;
        }

        #endregion
        
        #region Private Methods

        /// <summary>
        /// Determines whether a task assignment is inside of it's task's available time window
        /// </summary>
        private bool IsInsideOfTaskWindow(ShiftAssignment shiftAssignment, TaskAssignment taskAssignment)
        {
            bool result = false;

            // for tasks 24-hour or longer task windows, always assume the task assignment is ok
            if (taskAssignment.Task.WindowDurationTimeSpan >= new TimeSpan(1, 0, 0, 0))
            {
                // The comparison is >=, so a window of exactly one day already counts as covering
                // any assignment, and the day-offset loop below is skipped.
                result = true;
            }
            else
            {
                // check the task assignment against one day before the task's window starts time,
                // the same day as the task's window starts time, and one day after the task's window
                // starts time (this last case is required for checking 24-hour task assignments that
                // might extend past midnight to the next day)
                for (int weeksDayOffset = -1; weeksDayOffset <= 1; weeksDayOffset++)
                {
                    // Offset's return value is not used, so the window is rebuilt from the task's
                    // start and end times on each pass before being shifted by whole days. Offsets
                    // -1, 0 and +1 try the same window on the day before, the same day and the day
                    // after.
                    TimeRange taskWindow = new TimeRange(taskAssignment.Task.WindowStartTime, taskAssignment.Task.WindowEndTime);
                    taskWindow.Offset(new TimeSpan(weeksDayOffset, 0, 0, 0));
                    // Results are OR-ed and the loop does not stop early. The assignment passes if
                    // any one of the three shifted windows contains its whole time range.
                    result |= taskWindow.Contains(taskAssignment.TimeRange);
                }
            }

            return result;
        }

        /// <summary>
        /// Determines whether a task assignment starts before it's shift assignment's shift start time.
        /// </summary>
        private bool IsBeforeShiftStartTime(ShiftAssignment shiftAssignment, TaskAssignment taskAssignment)
        {
            bool result = false;
            // The comparison is strict, so a task starting exactly at the shift's start time does
            // not fail.
            if (taskAssignment.StartTime < shiftAssignment.StartTime)
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Determines whether a task assignment ends after it's shift assignment's shift end time.
        /// </summary>
        private bool IsAfterShiftEndTime(ShiftAssignment shiftAssignment, TaskAssignment taskAssignment)
        {
            bool result = false;
            // The comparison is strict, so a task ending exactly at the shift's end time does not
            // fail.
            if (taskAssignment.EndTime > shiftAssignment.EndTime)
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Determines whether a task assignment is assigned to the same task multiple times.
        /// </summary>
        private bool IsTaskDuplicated(ShiftAssignment shiftAssignment, TaskAssignment taskAssignment)
        {
            bool result = false;

            // When the task allows multiple assignments, the scan is skipped and the result stays
            // false.
            if (!taskAssignment.Task.AllowMultipleAssignments)
            {
                foreach (TaskAssignment existingTaskAssignment in shiftAssignment.TaskAssignments)
                {
                    // Assignments are matched by task ID. The assignment being checked is
                    // excluded, as are assignments marked for deletion. The loop keeps going after
                    // a match, and any single match makes the result true.
                    if ((taskAssignment.Task.ID == existingTaskAssignment.Task.ID) && (taskAssignment != existingTaskAssignment) && !existingTaskAssignment.MarkedForDeletion)
                    {
                        result = true;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Determines whether a task assignment overlaps with another task assignment in the same shift assignment.
        /// </summary>
        private bool IsTaskOverlapped(ShiftAssignment shiftAssignment, TaskAssignment taskAssignment)
        {
            bool result = false;
            
            foreach (TaskAssignment existingTaskAssignment in shiftAssignment.TaskAssignments)
            {
                // The time ranges of every other live assignment in the shift are compared,
                // whatever their task. An assignment that repeats a task at an intersecting time
                // is therefore flagged both here and as a duplicate. Whether ranges that only
                // touch count as intersecting is decided by TimeRange.Intersects.
                if (taskAssignment.TimeRange.Intersects(existingTaskAssignment.TimeRange) && (taskAssignment != existingTaskAssignment) && !existingTaskAssignment.MarkedForDeletion)
                {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Determines whether an employee is authorized for a task assignment.
        /// </summary>
        private bool IsEmployeeAuthorized(ShiftAssignment shiftAssignment, TaskAssignment taskAssignment)
        {
            // Authorization is decided by the shift assignment's employee, from the task's ID.
            return shiftAssignment.Employee.IsTaskAllowed(taskAssignment.Task.ID);
        }


        /// <summary>
        /// A test enabled in the options always runs. A disabled test runs only when
        /// performAllTests is true.
        /// </summary>
        private bool GetValidationIsEnabled(Validation validation, bool performAllTests)
        {
            ScheduleValidationOptions.ValidationTest test = ValidationToValidationTest(validation);
            if (businessInformation.ScheduleValidationOptions.GetIsEnabled(test) == false)
            {
                return performAllTests;
            }
            return true;
        }

        /// <summary>
        /// Creates a flag image of the validation reason.
        /// </summary>
        public System.Drawing.Image CreateFlagImage(Validation validation, System.Drawing.Size size)
        {
            // The color comes from the options for the matching test, and ToArgb converts it to
            // the integer form the helper takes.
            ScheduleValidationOptions.ValidationTest validationTest = ValidationToValidationTest(validation);
            return BusinessRuleHelper.CreateFlagImage(size, this.businessInformation.ScheduleValidationOptions.GetColor(validationTest).ToArgb());
        }

        /// <summary>
        /// Each failure value maps to the ValidationTest of the same name, and OK maps to None.
        /// </summary>
        private ScheduleValidationOptions.ValidationTest ValidationToValidationTest(Validation validation)
        {
            ScheduleValidationOptions.ValidationTest validationTest = ScheduleValidationOptions.ValidationTest.None;
            switch (validation)
            {
                case Validation.TaskOutsideOfWindow:
                    validationTest = ScheduleValidationOptions.ValidationTest.TaskOutsideOfWindow;
                    break;
                case Validation.TaskStartsBeforeShiftAssignment:
                    validationTest = ScheduleValidationOptions.ValidationTest.TaskStartsBeforeShiftAssignment;
                    break;
                case Validation.TaskEndsAfterShiftEndAssignment:
                    validationTest = ScheduleValidationOptions.ValidationTest.TaskEndsAfterShiftEndAssignment;
                    break;
                case Validation.TaskIsDuplicated:
                    validationTest = ScheduleValidationOptions.ValidationTest.TaskIsDuplicated;
                    break;
                case Validation.TaskIsOverlapped:
                    validationTest = ScheduleValidationOptions.ValidationTest.TaskIsOverlapped;
                    break;
                case Validation.EmployeeNotAuthorizedForTask:
                    validationTest = ScheduleValidationOptions.ValidationTest.EmployeeNotAuthorizedForTask;
                    break;
                case Validation.OK:
                    validationTest = ScheduleValidationOptions.ValidationTest.None;
                    break;
                // For a value outside the enum, UnexpectedEnum is called; if it returns, the
                // method gives None.
                default:
                    ArgumentValidation.UnexpectedEnum(typeof(Validation), validation);
                    break;
            }
            return validationTest;
        }
        #endregion
    }
}
