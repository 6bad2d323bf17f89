/*
 * Holds per-check schedule validation preferences (an enabled flag and an ARGB color for each
 * ValidationTest) plus a few schedule-wide flags, and round-trips them through XML. Settings live
 * in a list that is searched linearly. Any getter or setter for a test with no entry first appends
 * a default entry, so reads can grow the list. Deserialize rebuilds an instance from XML, then
 * requests every test so the list holds an entry for each enum member. Clone produces a copy whose
 * settings are new objects.
 */
using System;
using System.Collections.Generic;
using TORSATRA.Framework.SDK;
using System.Drawing;
using System.IO;
using System.Xml.Serialization;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.BusinessInfo
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true, StripAfterObfuscation = true)]
    public class ScheduleValidationOptions
    {
        public bool IsScheduleLockOn;
        public int ScheduleLockDayOffset;

        /// <summary>
        /// XmlSerializer writes these members by name. Reordering them keeps stored XML readable,
        /// but renaming one makes older XML fail to load, and Deserialize then falls back to
        /// defaults.
        /// </summary>
        public enum ValidationTest
        {
            None,
            AssignmentConflictsWithEmployeeTimeOff,
            AssignmentConflictsWithNonWorkingDay,
            AssignmentIsDuplicated,
            AssignmentIsOverlapped,
            AssignmentConflictsWithEmployeeAvailability,
            AssignmentHasNotEnoughRest,
            ShiftNotApplicableForDayOfWeek,
            TaskOutsideOfWindow,
            TaskStartsBeforeShiftAssignment,
            TaskEndsAfterShiftEndAssignment,
            TaskIsDuplicated,
            TaskIsOverlapped,
            EmployeeNotAuthorizedForTask,
            EmployeeNotAuthorizedForLocation,
            EmployeeNotAuthorizedForAssignmentReason,
            EmployeeSkillExpired,
            EmployeeSkillAboutToExpire,
            EmployeeDailyHoursAboveMaximum,
            EmployeeDailyHoursBelowMinimum,
            EmployeePeriodHoursAboveMaximum,
            EmployeePeriodHoursBelowMinimum,
            EmployeeDailyOvertimeHoursAboveMaximum, 
            EmployeePeriodOvertimeHoursAboveMaximum,
            EmployeeConsecutiveWorkDaysAboveMaximum,
            PunchWithNoShiftAssignment
        }

        /// <summary>
        /// Returns the first setting whose Test matches, or null when none does. If the list held
        /// duplicates, the later ones would never be seen.
        /// </summary>
        private ValidationSetting Find(ValidationTest test)
        {
            foreach (ValidationSetting setting in ValidationSettings)
            {
                if (setting.Test == test)
                    return setting;
            }
            return null;            
        }

        /// <summary>
        /// The list is rebuilt from per-item copies in the same order, so editing a setting on the
        /// clone leaves this instance untouched.
        /// </summary>
        public ScheduleValidationOptions Clone()
        {
            ScheduleValidationOptions options = new ScheduleValidationOptions();
            
            options.IsScheduleLockOn = IsScheduleLockOn;
            options.ScheduleLockDayOffset = ScheduleLockDayOffset;
            
            options.IsSetAllLocationsOnNewEmployees = IsSetAllLocationsOnNewEmployees;
            options.IsSetAllEmployeesOnNewLocations = IsSetAllEmployeesOnNewLocations;

            foreach (ValidationSetting setting in ValidationSettings)
            {
                options.ValidationSettings.Add(setting.Clone());
            }

            return options;
        }

        /// <summary>
        /// One row per test. The color is kept as the int from Color.ToArgb, and GetColor and
        /// SetColor convert at the boundary.
        /// </summary>
        public class ValidationSetting
        {
            public ValidationTest Test;
            public bool IsEnabled = true;
            public int ColorValue = Color.Red.ToArgb();

            internal ValidationSetting Clone()
            {
                return new ValidationSetting { Test = Test, IsEnabled = IsEnabled, ColorValue = ColorValue };
            }
        }

        /// <summary>
        /// Entries may arrive in any order, and may be missing until GetValidationSetting or
        /// Deserialize adds them.
        /// </summary>
        public List<ValidationSetting> ValidationSettings= new List<ValidationSetting>();

        public bool IsSetAllLocationsOnNewEmployees = true;
        public bool IsSetAllEmployeesOnNewLocations = true;

        /// <summary>
        /// Find-or-create: a missing test gets a new entry, which is appended to ValidationSettings
        /// and returned, so every public accessor below may change the list. The two skill-expiry
        /// checks start disabled, and all others start enabled.
        /// </summary>
        private ValidationSetting GetValidationSetting(ValidationTest test)
        {
            ValidationSetting result = Find(test);

            if (result == null)
            {
                result = new ValidationSetting();
                result.Test = test;

                if (test == ValidationTest.EmployeeSkillAboutToExpire ||
                    test == ValidationTest.EmployeeSkillExpired)
                {
                    result.IsEnabled = false;
                }


                ValidationSettings.Add(result);
            }

            return result;
        }

        /// <summary>
        /// For example, on an empty list GetIsEnabled(EmployeeSkillExpired) appends a disabled
        /// entry and returns false.
        /// </summary>
        public bool GetIsEnabled(ValidationTest test)
        {
            return GetValidationSetting(test).IsEnabled;
        }

        public void SetIsEnabled(ValidationTest test, bool value)
        {
            ValidationSetting setting = GetValidationSetting(test);
            setting.IsEnabled = value;
        }

        /// <summary>
        /// The rebuilt Color carries only the packed value, not a known-color name, so comparing it
        /// with == to Color.Red is false even when the channels match.
        /// </summary>
        public Color GetColor(ValidationTest test)
        {
            return Color.FromArgb(GetValidationSetting(test).ColorValue);
        }

        public void SetColor(ValidationTest test, Color color)
        {
            ValidationSetting setting = GetValidationSetting(test);
            setting.ColorValue = color.ToArgb();
        }


        /// <summary>
        /// Returns the XML text, or an empty string if serialization throws. The error is logged
        /// rather than rethrown, so callers see an empty result instead of an exception.
        /// </summary>
        public static string Serialize(ScheduleValidationOptions spec)
        {
            string str = string.Empty;
            StringWriter stringWriter = new StringWriter();

            try
            {
                XmlSerializer serializer =
                    new XmlSerializer(typeof(ScheduleValidationOptions));
                serializer.Serialize(stringWriter, spec);
                str = stringWriter.ToString();
            }
            catch (Exception err)
            {
                EventManager.LogException(err);
            }

            stringWriter.Dispose();

            return str;
        }

        /// <summary>
        /// If the XML is malformed or incompatible, the exception is logged and the default
        /// instance built first is kept, so bad XML does not throw out of this method.
        /// </summary>
        public static ScheduleValidationOptions Deserialize(string text)
        {
            ScheduleValidationOptions spec = new ScheduleValidationOptions();
            StringReader stringReader = new StringReader(text);

            try
            {
                XmlSerializer serializer =
                    new XmlSerializer(typeof(ScheduleValidationOptions));
                spec = serializer.Deserialize(stringReader) as ScheduleValidationOptions;
            }
            catch (Exception err)
            {
                EventManager.LogException(err);
            }

            stringReader.Dispose();

            //Make sure that all new setting types are in the list
            spec.GetValidationSetting(ValidationTest.None);
            spec.GetValidationSetting(ValidationTest.AssignmentConflictsWithEmployeeTimeOff);
            spec.GetValidationSetting(ValidationTest.AssignmentConflictsWithNonWorkingDay);
            spec.GetValidationSetting(ValidationTest.AssignmentIsDuplicated);
            spec.GetValidationSetting(ValidationTest.AssignmentIsOverlapped);
            spec.GetValidationSetting(ValidationTest.AssignmentConflictsWithEmployeeAvailability);
            spec.GetValidationSetting(ValidationTest.AssignmentHasNotEnoughRest);
            spec.GetValidationSetting(ValidationTest.ShiftNotApplicableForDayOfWeek);
            spec.GetValidationSetting(ValidationTest.TaskOutsideOfWindow);
            spec.GetValidationSetting(ValidationTest.TaskStartsBeforeShiftAssignment);
            spec.GetValidationSetting(ValidationTest.TaskEndsAfterShiftEndAssignment);
            spec.GetValidationSetting(ValidationTest.TaskIsDuplicated);
            spec.GetValidationSetting(ValidationTest.TaskIsOverlapped);
            spec.GetValidationSetting(ValidationTest.EmployeeNotAuthorizedForTask);
            spec.GetValidationSetting(ValidationTest.EmployeeNotAuthorizedForLocation);
            spec.GetValidationSetting(ValidationTest.EmployeeNotAuthorizedForAssignmentReason);
            spec.GetValidationSetting(ValidationTest.EmployeeSkillExpired);
            spec.GetValidationSetting(ValidationTest.EmployeeSkillAboutToExpire);
            spec.GetValidationSetting(ValidationTest.EmployeeDailyHoursAboveMaximum);
            spec.GetValidationSetting(ValidationTest.EmployeeDailyHoursBelowMinimum);
            spec.GetValidationSetting(ValidationTest.EmployeePeriodHoursAboveMaximum);
            spec.GetValidationSetting(ValidationTest.EmployeePeriodHoursBelowMinimum);
            spec.GetValidationSetting(ValidationTest.EmployeeDailyOvertimeHoursAboveMaximum);
            spec.GetValidationSetting(ValidationTest.EmployeePeriodOvertimeHoursAboveMaximum);
            spec.GetValidationSetting(ValidationTest.EmployeeConsecutiveWorkDaysAboveMaximum);
            spec.GetValidationSetting(ValidationTest.PunchWithNoShiftAssignment); 

            // Entries already loaded from XML keep their stored values, because
            // GetValidationSetting only adds missing ones. A new enum member needs its own call
            // above to be present right after loading; otherwise it is still created on first
            // access.
            return spec;
        }
    }
}
