using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedulePremium.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.BusinessInfo;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.EmployeeInfo;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo;
using TORSATRA.SnapSchedulePremium.SDK.BusinessRules;
using TORSATRA.SnapSchedulePremium.SDK.ReportExtensions;
using Xunit;
using V = TORSATRA.SnapSchedulePremium.SDK.BusinessRules.ShiftAssignmentBusinessRule.Validation;

namespace Scheduling.SDK.Tests
{
    /// <summary>
    /// One business week, filled once through the data managers: employee Ann (20.00/h, location
    /// Main, position Nurse) works shift DAY (08:00, 600 min, 60 unpaid = 540 paid) Monday
    /// 2024-01-01 to Saturday 2024-01-06; weekly overtime policy from Monday 2024-01-01 (daily
    /// 480 min at 1.5, period 2400 min at 1.5); premium policy PREM 2.00/h all day on DAY,
    /// counted in overtime; a punch pair on Monday 08:00-17:30; paid time off VAC on Sunday
    /// 09:00 for 480 min and a pending request that day; an open shift DAY on Wednesday for Nurse
    /// with a bid from Ann. Bob (Clerk, no location) has no work.
    /// </summary>
    public class PayrulesScenario
    {
        /// <summary>
        /// 2024-01-01 is a Monday, so Monday.AddDays(0..6) runs from Monday to Sunday; it is also
        /// the overtime reference start, so the weekly overtime period and this week coincide.
        /// </summary>
        public static readonly DateTime Monday = new DateTime(2024, 1, 1);
        public readonly string ConnectionString;
        /// <summary>
        /// IDs of the six DAY assignments in save order, Monday first, so ShiftAssignmentIDs[1] is
        /// Tuesday's.
        /// </summary>
        public readonly List<int> ShiftAssignmentIDs = new List<int>();
        public int TaskID, AnnID, BobID, DayShiftID, NurseID, ClerkID, OpenShiftID, PunchID, ShiftAssignmentMondayID;

        public PayrulesScenario()
        {
            // Each scenario instance creates its own database, so the data built here is shared
            // only by the tests of one class.
            ConnectionString = DatabaseFixture.CreateDatabase("T" + Guid.NewGuid().ToString("N"));
            using (Session s = Open())
            {
                Location main = new Location { Code = "MAIN", Description = "Main" };
                Assert.True(s.LocationDataManager.SaveLocation(main));

                DefinitionCategory positions = s.DefinitionDataManager.ReadDefinitionCategory(DefinitionCategory.CategoryEnum.Position);
                Definition nurse = new Definition { Description = "Nurse", ShortDescription = "RN", IsActive = true };
                Definition clerk = new Definition { Description = "Clerk", ShortDescription = "CL", IsActive = true };
                positions.Definitions.Add(nurse);
                positions.Definitions.Add(clerk);
                Assert.True(s.DefinitionDataManager.SaveDefinitionCategory(positions));
                NurseID = nurse.ID; ClerkID = clerk.ID;

                BusinessInformation bi = s.BusinessInformationDataManager.ReadBusinessInformation();
                OvertimePayPolicy ot = bi.OvertimePayPolicy;
                ot.OvertimeResetFrequencyEnum = OvertimePayPolicy.Frequency.OneWeek;
                ot.ReferenceOvertimePeriodStartDate = Monday;
                // Daily overtime starts after 480 minutes (8 h) and period overtime after 2400
                // minutes (40 h), both at 1.5 times; with 540 paid minutes a day, the tests expect
                // 60 daily overtime minutes per day.
                ot.DailyDurationBeforeOvertime1 = 480;
                ot.DailyOvertimePayMultiplier1 = 1.5;
                ot.PeriodDurationBeforeOvertime1 = 2400;
                ot.PeriodOvertimePayMultiplier1 = 1.5;
                // 600 minutes of required rest: a Sunday start at 03:00 after Saturday's 18:00 end
                // leaves only 540 minutes and is flagged.
                bi.MinimumRestDuration = 600;
                // Monday.AddDays(3) is Thursday 2024-01-04, which is why week[3] is flagged for a
                // non-working day.
                bi.NonWorkingDays.Add(new NonWorkingDay { Description = "Closed", Date = Monday.AddDays(3) });
                PortalInformation portal = s.PortalInformationDataManager.ReadPortalInformation();
                // Against the 08:00-18:00 DAY shift, these values give punch-in from 08:00 - 15 =
                // 07:45 to 08:00 + 10 = 08:10, and punch-out from 18:00 - 5 = 17:55 to 18:00 + 30
                // = 18:30.
                portal.MaxEarlyPunchInDuration = 15; portal.MaxLatePunchInDuration = 10; portal.MaxEarlyPunchOutDuration = 5; portal.MaxLatePunchOutDuration = 30;
                Assert.True(s.PortalInformationDataManager.SavePortalInformation(portal));
                bi.ScheduleValidationOptions.SetIsEnabled(ScheduleValidationOptions.ValidationTest.EmployeeConsecutiveWorkDaysAboveMaximum, false);
                Assert.True(s.BusinessInformationDataManager.SaveBusinessInformation(bi));

                // The task window runs from 09:00 to 13:00 (240 minutes), and one run lasts 120
                // minutes.
                Task chart = new Task { Code = "CHART", Description = "Charting", WindowStartTime = new TimeSpan(9, 0, 0), WindowDuration = 240, Duration = 120 };
                Assert.True(s.TaskDataManager.SaveTask(chart));
                TaskID = chart.ID;

                // Ann's limits are 5 consecutive days, 2400 minutes a week and 30 overtime minutes
                // a day; her six 540-minute days break all three by Saturday (6 days, 3240
                // minutes, 60 overtime minutes a day).
                Employee ann = new Employee { Code = "ANN", Name = "Ann", HourlyCost = 20m, Position = nurse, MaxConsecutiveWorkDays = 5, MaxWorkDurationPerWeek = 2400, MaxOvertimeDurationPerDay = 30 };
                ann.EmployeeLocations.Add(new EmployeeLocation(main));
                ann.EmployeeTasks.Add(new EmployeeTask(chart));
                Assert.True(s.EmployeeDataManager.SaveEmployee(ann));
                Employee bob = new Employee { Code = "BOB", Name = "Bob", HourlyCost = 15m, Position = clerk };
                Assert.True(s.EmployeeDataManager.SaveEmployee(bob));
                AnnID = ann.ID; BobID = bob.ID;

                // 08:00 plus 600 minutes ends at 18:00, the end that the task and punch checks
                // measure against.
                Shift day = new Shift { Code = "DAY", Description = "Day", Location = main, StartTime = new TimeSpan(8, 0, 0), Duration = 600, UnpaidDuration = 60 };
                Assert.True(s.ShiftDataManager.SaveShift(day));
                DayShiftID = day.ID;

                // Because the premium is counted in overtime, it enters the effective rate: the
                // job 1 figure of 108 is six days times 9 h times 2.00.
                ShiftPremiumPolicy prem = new ShiftPremiumPolicy { Code = "PREM", Description = "Premium", IsHourlyRate = true, HourlyRate = 2m, IncludeInOvertimeCalculation = true };
                prem.ShiftPremiumPolicyShifts.Add(new ShiftPremiumPolicyShift(day));
                Assert.True(s.ShiftPremiumPolicyDataManager.SaveShiftPremiumPolicy(prem));

                // d runs from 0 to 5, Monday to Saturday, so Sunday has only time off; only
                // Monday's assignment carries the CHART task, at 09:00 for 120 minutes.
                for (int d = 0; d < 6; d++)
                {
                    ShiftAssignment sa = new ShiftAssignment(day, ann, new Definition(), new Definition()) { Date = Monday.AddDays(d) };
                    if (d == 0) sa.TaskAssignments.Add(new TaskAssignment(chart) { StartTime = new TimeSpan(9, 0, 0), Duration = 120 });
                    Assert.True(s.ShiftAssignmentDataManager.SaveShiftAssignment(sa));
                    if (d == 0) ShiftAssignmentMondayID = sa.ID;
                    ShiftAssignmentIDs.Add(sa.ID);
                }

                TimeOffReason vac = new TimeOffReason { Code = "VAC", Description = "Vacation", IsPaid = true, AllDayDuration = 480, IsActive = true };
                Assert.True(s.TimeOffReasonDataManager.SaveTimeOffReason(vac));
                // Monday.AddDays(6) is Sunday; the schedule and the request share the 09:00 start
                // and 480 minutes.
                TimeOffSchedule off = new TimeOffSchedule(ann, vac) { Date = Monday.AddDays(6), StartTime = new TimeSpan(9, 0, 0), Duration = 480 };
                Assert.True(s.TimeOffScheduleDataManager.SaveTimeOffSchedule(off));
                TimeOffRequest req = new TimeOffRequest(ann, vac) { Date = Monday.AddDays(6), StartTime = new TimeSpan(9, 0, 0), Duration = 480 };
                Assert.True(s.TimeOffRequestDataManager.SaveTimeOffRequest(req));

                // The snapshot holds Monday's DAY start and length; the entries at 08:00 and at
                // AddHours(17.5) = 17:30 give the 570 recorded minutes.
                Punch punch = new Punch(day, ann) { SnapshotAssignmentDate = Monday, SnapshotAssignmentStartTime = day.StartTime, SnapshotAssignmentDuration = 600 };
                punch.PunchEntries.Add(new PunchEntry { PunchType = PunchEntry.Type.PunchIn, PunchDate = Monday.AddHours(8) });
                punch.PunchEntries.Add(new PunchEntry { PunchType = PunchEntry.Type.PunchOut, PunchDate = Monday.AddHours(17.5) });
                Assert.True(s.PunchDataManager.SavePunch(punch));
                PunchID = punch.ID;

                // Monday.AddDays(2) is Wednesday; the open shift asks for one Nurse and carries
                // Ann's bid.
                OpenShiftAssignment open = new OpenShiftAssignment(day, nurse, new Definition(), new Definition()) { Date = Monday.AddDays(2), RequiredCount = 1 };
                open.OpenShiftAssignmentBids.Add(new OpenShiftAssignmentBid(ann));
                Assert.True(s.OpenShiftAssignmentDataManager.SaveOpenShiftAssignment(open));
                OpenShiftID = open.ID;
            }
        }

        public Session Open()
        {
            Session session = new Session();
            session.OpenDatabase(ConnectionString);
            return session;
        }

        /// <summary>
        /// A seven-day range from Monday to Sunday, built anew on each read.
        /// </summary>
        public static DateRange Week { get { return new DateRange(Monday, Monday.AddDays(6)); } }
    }

    /// <summary>
    /// Each test opens its own Session on the shared scenario database, which the class fixture
    /// builds once before the first test.
    /// </summary>
    public class PayrulesTests : IClassFixture<PayrulesScenario>
    {
        private readonly PayrulesScenario db;

        public PayrulesTests(PayrulesScenario db)
        {
            this.db = db;
        }

        /// <summary>
        /// Compares a decimal pay figure with an expected double to six decimal places.
        /// </summary>
        private static void Near(double expected, decimal actual)
        {
            Assert.Equal(expected, (double)actual, 6);
        }

        // Job 1. Monday planned: 540 paid, 60 daily overtime; effective rate 20 + 108/54h = 22,
        // so overtime is (20 + 0.5*22) * 1h = 31; regular 8h * 20 = 160 plus premium 9h * 2 = 18.
        // Saturday: running total 3240 - 2400 = 840, less 360 daily overtime = 480 period overtime.
        // Monday recorded: 570 punched, 90 daily overtime = 31 * 1.5; premium 9.5h * 2 = 19.
        [Fact]
        public void PayData_ComputesPlannedAndRecordedPay_AndRecomputesOnRemove()
        {
            using (Session s = db.Open())
            {
                PayData pay = new PayData(s, PayrulesScenario.Week);
                PayData.PayDataDaily mon = pay.GetPayDataDaily(db.AnnID, PayrulesScenario.Monday);
                // Of the 540 paid minutes, the 60 above the 480-minute daily limit are overtime
                // and the remaining 480 are regular.
                Assert.Equal(540, mon.Planned.TotalWorkDuration);
                Assert.Equal(60, mon.Planned.OvertimeWorkDuration);
                Assert.Equal(480, mon.Planned.RegularWorkDuration);
                // Regular pay is 8 h at 20 = 160, premium is 9 h at 2 = 18, and 160 + 18 + 31
                // overtime gives the 209 total.
                Near(160, mon.Planned.RegularPayData.PayAtRegularRate);
                Near(18, mon.Planned.RegularPayData.ShiftPremiumPay);
                Near(31, mon.Planned.OvertimePay);
                Near(209, mon.Planned.TotalPay);

                // The 60 unpaid minutes of DAY are not taken off the recorded span: the whole
                // 08:00 to 17:30 counts, 570 minutes.
                Assert.Equal(570, mon.Recorded.TotalWorkDuration);
                Assert.Equal(90, mon.Recorded.OvertimeWorkDuration);
                // 160 regular plus 9.5 h of premium at 2 (19) makes 179; 1.5 h of overtime at 31
                // makes 46.5.
                Near(179, mon.Recorded.RegularPay);
                Near(46.5, mon.Recorded.OvertimePay);
                Assert.Single(mon.Recorded.AssociatedPunches);
                Assert.False(mon.Recorded.PunchOutPending);

                PayData.PayDataDaily sat = pay.GetPayDataDaily(db.AnnID, PayrulesScenario.Monday.AddDays(5));
                // Index 0 is the first overtime tier; Saturday's 60 daily and 480 period minutes
                // cover all 540, leaving no regular time, so all 9 h are paid at 31.
                Assert.Equal(60, sat.Planned.OvertimePayData.DailyLimitOvertimeDuration[0]);
                Assert.Equal(480, sat.Planned.OvertimePayData.PeriodLimitOvertimeDuration[0]);
                Assert.Equal(0, sat.Planned.RegularWorkDuration);
                Near(31 * 9, sat.Planned.OvertimePay);

                // Sunday's VAC is 480 minutes, 8 h at 20 = 160, expected for both planned and
                // recorded pay and as the day's whole planned pay.
                PayData.PayDataDaily sun = pay.GetPayDataDaily(db.AnnID, PayrulesScenario.Monday.AddDays(6));
                Assert.Equal(480, sun.Planned.TotalPaidTimeOffDuration);
                Assert.Single(sun.Planned.PaidTimeOffRequests);
                Near(160, sun.Planned.TimeOffPay);
                Near(160, sun.Recorded.TimeOffPay);
                Near(160, sun.Planned.TotalPay);

                // Six days of 540 minutes give 3240 planned minutes up to Saturday; recorded time
                // holds only Monday's 570-minute punch.
                Assert.Equal(3240, pay.GetPeriodTotalWorkDurationToDate(PayData.PayDataType.Planned, db.AnnID, PayrulesScenario.Monday.AddDays(5)));
                // 840 overtime minutes are 6 x 60 daily plus 480 period minutes.
                Assert.Equal(840, pay.GetPeriodOvertimeWorkDurationToDate(PayData.PayDataType.Planned, db.AnnID, PayrulesScenario.Monday.AddDays(5)));
                Assert.Equal(570, pay.GetPeriodTotalWorkDurationToDate(PayData.PayDataType.Recorded, db.AnnID, PayrulesScenario.Monday.AddDays(5)));
                // Bob has no assignment, so his day comes back with zero work.
                Assert.Equal(0, pay.GetPayDataDaily(db.BobID, PayrulesScenario.Monday).Planned.TotalWorkDuration);

                ShiftAssignment saturday = pay.GetShiftAssignments(new DateRange(PayrulesScenario.Monday.AddDays(5), PayrulesScenario.Monday.AddDays(5)))[0];
                // Without Saturday, five days give 2700 minutes, 300 over 2400, all of which are
                // already daily overtime (5 x 60), so overtime to date drops to 300; adding
                // Saturday back restores 840.
                pay.RemoveShiftAssignment(saturday);
                Assert.Equal(0, pay.GetPayDataDaily(db.AnnID, PayrulesScenario.Monday.AddDays(5)).Planned.TotalWorkDuration);
                Assert.Equal(300, pay.GetPeriodOvertimeWorkDurationToDate(PayData.PayDataType.Planned, db.AnnID, PayrulesScenario.Monday.AddDays(5)));
                pay.AddShiftAssignment(saturday);
                Assert.Equal(840, pay.GetPeriodOvertimeWorkDurationToDate(PayData.PayDataType.Planned, db.AnnID, PayrulesScenario.Monday.AddDays(5)));

                // Overtime-exempt: no overtime, all 540 minutes at 20.00, and PREM (not including
                // exempt employees) pays nothing.
                pay.GetEmployees().Find(e => e.ID == db.AnnID).IsOvertimeExempt = true;
                // Calculate runs after the exemption is set on PayData's own employee object, and
                // mon is read again rather than reused.
                pay.Calculate();
                mon = pay.GetPayDataDaily(db.AnnID, PayrulesScenario.Monday);
                Assert.Equal(0, mon.Planned.OvertimeWorkDuration);
                // With no overtime, all 540 minutes are paid at 20: 9 h x 20 = 180.
                Near(180, mon.Planned.RegularPayData.PayAtRegularRate);
                Near(0, mon.Planned.RegularPayData.ShiftPremiumPay);
#pragma warning disable 618
                Assert.Equal(209m, Math.Round(new EmployeePayData(s, PayrulesScenario.Week).GetEmployeeDailyPayData(db.AnnID, PayrulesScenario.Monday).TotalPay, 6));
#pragma warning restore 618
            }
        }

        // Job 2. Saturday: period total 3240 > 2400, daily overtime 60 > 30, six days in a row
        // (the consecutive test is disabled in the saved options, so only performAllTests runs it).
        [Fact]
        public void ShiftAssignmentRule_FlagsLimitsTimeOffDuplicateAndLocation()
        {
            using (Session s = db.Open())
            {
                PayData pay = new PayData(s, PayrulesScenario.Week);
                // The rule is built over the same PayData, so assignments added to pay further
                // down are seen by its checks.
                ShiftAssignmentBusinessRule rule = new ShiftAssignmentBusinessRule(pay);
                DateTime sat = PayrulesScenario.Monday.AddDays(5), sun = sat.AddDays(1);
                ShiftAssignment saturday = pay.GetShiftAssignments(new DateRange(sat, sat))[0];
                ShiftAssignment monday = pay.GetShiftAssignments(new DateRange(PayrulesScenario.Monday, PayrulesScenario.Monday))[0];

                // On Saturday, 3240 minutes to date exceed Ann's 2400, and 60 daily overtime
                // minutes exceed her 30.
                Assert.Equal(new List<V> { V.EmployeePeriodHoursAboveMaximum, V.EmployeeDailyOvertimeHoursAboveMaximum },
                    rule.Validate(saturday));
                Assert.Equal(new List<V> { V.EmployeePeriodHoursAboveMaximum, V.EmployeeDailyOvertimeHoursAboveMaximum, V.EmployeeConsecutiveWorkDaysAboveMaximum },
                    rule.Validate(saturday, true));
                // Monday breaks only the daily overtime limit, since its 540 minutes to date are
                // under 2400.
                Assert.Equal(V.EmployeeDailyOvertimeHoursAboveMaximum, rule.ValidateFirstOnly(monday));
                // 54.00 is 3240 minutes in hours, and 40.00 is 2400 minutes.
                Assert.Equal("Work period to date work hours (54.00) exceed the work period maximum hours (40.00) allowed for this employee.",
                    rule.ValidationToString(V.EmployeePeriodHoursAboveMaximum, saturday));
                Assert.Equal("Above maximum consecutive days", rule.ValidationToShortString(V.EmployeeConsecutiveWorkDaysAboveMaximum));
                // The rule lists 18 validation kinds.
                Assert.Equal(18, rule.GetValidationList().Count);
                // Built from BusinessInformation alone, without PayData, the rule is expected to
                // find nothing on Saturday even with every test on.
                Assert.Equal(new List<V> { V.OK }, new ShiftAssignmentBusinessRule(pay.GetBusinessInformation()).Validate(saturday, true));

                // A second DAY on Saturday duplicates and overlaps the first; a Sunday shift moved to
                // 03:00-13:00 meets the 09:00 time off and has 9 hours of rest after Saturday 18:00.
                ShiftAssignment second = new ShiftAssignment(saturday.Shift, saturday.Employee, new Definition(), new Definition()) { Date = sat };
                // 03:00 plus 600 minutes ends at 13:00, and the 9 h of rest fall short of the
                // 600-minute minimum set in the scenario.
                ShiftAssignment sunday = new ShiftAssignment(saturday.Shift, saturday.Employee, new Definition(), new Definition()) { Date = sun, IsShiftAdjusted = true, AdjustedStartTime = new TimeSpan(3, 0, 0), AdjustedDuration = 600 };
                pay.AddShiftAssignment(second);
                pay.AddShiftAssignment(sunday);
                List<V> flags = rule.Validate(second);
                Assert.Contains(V.AssignmentIsDuplicated, flags);
                Assert.Contains(V.AssignmentIsOverlapped, flags);
                Assert.Equal(V.AssignmentConflictsWithEmployeeTimeOff, rule.ValidateFirstOnly(sunday));
                Assert.Contains(V.AssignmentHasNotEnoughRest, rule.Validate(sunday));
                // Monday stays free of the duplicate flag, because only Saturday received a second
                // DAY.
                Assert.DoesNotContain(V.AssignmentIsDuplicated, rule.Validate(monday));
                // Monday is listed twice, but the result is keyed by assignment, so two entries
                // remain: Monday and the second Saturday.
                Dictionary<ShiftAssignment, List<V>> all = rule.Validate(new List<ShiftAssignment> { monday, second, monday });
                Assert.Equal(2, all.Count);

                // Bob has no location.
                Employee bob = s.EmployeeDataManager.ReadEmployee(db.BobID, false);
                ShiftAssignment bobs = new ShiftAssignment(saturday.Shift, bob, new Definition(), new Definition()) { Date = PayrulesScenario.Monday };
                pay.AddShiftAssignment(bobs);
                // DAY is at MAIN; Ann's EmployeeLocations hold MAIN, and Bob's are empty.
                Assert.Equal(new List<V> { V.EmployeeNotAuthorizedForLocation }, rule.Validate(bobs));
                // On a day he has no work yet, the flag still stands alone, without OK.
                ShiftAssignment tuesday = new ShiftAssignment(saturday.Shift, bob, new Definition(), new Definition()) { Date = PayrulesScenario.Monday.AddDays(1) };
                // This Tuesday assignment is not added to pay, yet the same single flag is
                // expected.
                Assert.Equal(new List<V> { V.EmployeeNotAuthorizedForLocation }, rule.Validate(tuesday));

                using (Image flag = rule.CreateFlagImage(V.AssignmentIsDuplicated, new Size(12, 9)))
                {
                    // Pixel (5, 4) lies near the middle of the 12 x 9 image, where the duplicate
                    // flag is expected to be red.
                    Assert.Equal(Color.Red.ToArgb(), ((Bitmap)flag).GetPixel(5, 4).ToArgb());
                }
            }
        }

        // Job 3. The saved Monday task 09:00-11:00 sits inside its 09:00-13:00 window and the shift.
        // A second one 07:00-09:30 is outside the window, before the 08:00 start, a duplicate of a
        // single-assignment task and overlaps; 17:00-19:00 ends after 18:00; Bob may not do it.
        [Fact]
        public void TaskAssignmentRule_ChecksWindowShiftDuplicateOverlapAndAuthorization()
        {
            using (Session s = db.Open())
            {
                // Monday's assignment is read straight from the data managers, with the shift,
                // employee and task dictionaries it resolves against.
                TaskAssignmentBusinessRule rule = new TaskAssignmentBusinessRule(s.BusinessInformationDataManager.ReadBusinessInformation());
                ShiftAssignment monday = s.ShiftAssignmentDataManager.ReadShiftAssignments(PayrulesScenario.Monday, PayrulesScenario.Monday,
                    s.ShiftDataManager.ReadShiftDictionary(), s.EmployeeDataManager.ReadEmployeeDictionary(), s.TaskDataManager.ReadTaskDictionary())[0];
                TaskAssignment saved = Assert.Single(monday.TaskAssignments);
                // 09:00-11:00 lies inside both the 09:00-13:00 window and the 08:00-18:00 shift.
                Assert.Equal(new List<TaskAssignmentBusinessRule.Validation> { TaskAssignmentBusinessRule.Validation.OK }, rule.Validate(monday, saved));

                // 07:00 plus 150 minutes ends at 09:30, so the run starts before both the window
                // and the shift, and it overlaps the saved run at 09:00.
                TaskAssignment early = new TaskAssignment(saved.Task) { StartTime = new TimeSpan(7, 0, 0), Duration = 150 };
                Assert.Equal(new List<TaskAssignmentBusinessRule.Validation> { TaskAssignmentBusinessRule.Validation.TaskOutsideOfWindow, TaskAssignmentBusinessRule.Validation.TaskStartsBeforeShiftAssignment,
                    TaskAssignmentBusinessRule.Validation.TaskIsDuplicated, TaskAssignmentBusinessRule.Validation.TaskIsOverlapped }, rule.Validate(monday, early));
                TaskAssignment late = new TaskAssignment(saved.Task) { StartTime = new TimeSpan(17, 0, 0), Duration = 120 };
                // With the saved run marked for deletion, the 17:00-19:00 run is not expected to
                // count as a duplicate; its 19:00 end is past both 13:00 and 18:00.
                saved.MarkedForDeletion = true;
                Assert.Equal(new List<TaskAssignmentBusinessRule.Validation> { TaskAssignmentBusinessRule.Validation.TaskOutsideOfWindow, TaskAssignmentBusinessRule.Validation.TaskEndsAfterShiftEndAssignment },
                    rule.Validate(monday, late, true));

                // Bob was saved with no EmployeeTasks, so CHART is not authorized for him.
                monday.Employee = s.EmployeeDataManager.ReadEmployee(db.BobID, false);
                Assert.Equal(TaskAssignmentBusinessRule.Validation.EmployeeNotAuthorizedForTask, rule.ValidateFirstOnly(monday, saved));
                Assert.Equal("This employee is not authorized to perform this task.", rule.ValidationToString(TaskAssignmentBusinessRule.Validation.EmployeeNotAuthorizedForTask));
                Assert.Equal("Overlapped task", rule.ValidationToShortString(TaskAssignmentBusinessRule.Validation.TaskIsOverlapped));
                using (Image flag = rule.CreateFlagImage(TaskAssignmentBusinessRule.Validation.TaskIsDuplicated, new Size(12, 9)))
                    Assert.Equal(Color.Red.ToArgb(), ((Bitmap)flag).GetPixel(5, 4).ToArgb());
            }
        }

        // Job 4. The saved Wednesday open shift names Nurse and has Ann's bid.
        [Fact]
        public void OpenShiftRule_ChecksPositionSkillReasonAndDuplicateBids()
        {
            using (Session s = db.Open())
            {
                OpenShiftAssignmentBusinessRule rule = new OpenShiftAssignmentBusinessRule();
                List<OpenShiftAssignment> opens = s.OpenShiftAssignmentDataManager.ReadOpenShiftAssignments(PayrulesScenario.Monday, PayrulesScenario.Monday.AddDays(6),
                    s.ShiftDataManager.ReadShiftDictionary(), s.EmployeeDataManager.ReadEmployeeDictionary());
                // Only Wednesday's open shift falls between Monday and Sunday.
                OpenShiftAssignment open = Assert.Single(opens);
                OpenShiftAssignmentBid annBid = Assert.Single(open.OpenShiftAssignmentBids);
                Assert.Equal(OpenShiftAssignmentBusinessRule.Validation.OK, rule.Validate(open));
                Assert.Equal(OpenShiftAssignmentBusinessRule.BidValidation.OK, rule.Validate(open, annBid));

                OpenShiftAssignmentBid bobBid = new OpenShiftAssignmentBid(s.EmployeeDataManager.ReadEmployee(db.BobID, false));
                OpenShiftAssignmentBid annAgain = new OpenShiftAssignmentBid(annBid.Employee);
                // Bob is a Clerk against the Nurse position, and annAgain is a second bid by the
                // same employee, which makes Ann's first bid a duplicate.
                open.OpenShiftAssignmentBids.Add(bobBid);
                open.OpenShiftAssignmentBids.Add(annAgain);
                Assert.Equal(OpenShiftAssignmentBusinessRule.BidValidation.EmployeeNotMatchPosition, rule.Validate(open, bobBid));
                Assert.Equal(OpenShiftAssignmentBusinessRule.BidValidation.EmployeeDuplicated, rule.Validate(open, annBid));
                // A bid marked for deletion no longer counts toward the duplicate check.
                annAgain.MarkedForDeletion = true;
                Assert.Equal(OpenShiftAssignmentBusinessRule.BidValidation.OK, rule.Validate(open, annBid));

                open.AssignmentReason = new Definition(987);
                Assert.Equal(OpenShiftAssignmentBusinessRule.BidValidation.EmployeeNotAuthorizedReason, rule.Validate(open, annBid));
                // With both a reason and a skill set, the skill result is expected, so the skill
                // check is reported ahead of the reason check.
                open.Skill = new Definition(986);
                Assert.Equal(OpenShiftAssignmentBusinessRule.BidValidation.EmployeeNotPosessSkill, rule.Validate(open, annBid));
                Assert.Equal("Not posess skill", rule.ValidationToShortString(OpenShiftAssignmentBusinessRule.BidValidation.EmployeeNotPosessSkill));

                // An empty Definition as position counts as no position.
                open.Position = new Definition();
                Assert.Equal(OpenShiftAssignmentBusinessRule.Validation.PositionNotSpecified, rule.Validate(open));
                Assert.Equal("No position was specified for this open shift assignment.", rule.ValidationToString(OpenShiftAssignmentBusinessRule.Validation.PositionNotSpecified));
                // The rule lists 4 open-shift validation kinds.
                Assert.Equal(4, rule.GetValidationList().Count);
            }
        }

        // Job 5. The Monday punch pairs with Monday's assignment; the other five days stay alone.
        // The portal allows punch in 07:45-08:10 and punch out 17:55-18:30 for the 08:00-18:00 shift.
        [Fact]
        public void PunchRule_MatchesPunchesToAssignmentsAndChecksWindows()
        {
            using (Session s = db.Open())
            {
                PunchBusinessRule rule = new PunchBusinessRule(s.BusinessInformationDataManager.ReadBusinessInformation());
                PayData pay = new PayData(s, PayrulesScenario.Week);
                List<PunchShiftAssignment> pairs = rule.GeneratePunchShiftAssignmentList(pay.GetShiftAssignments(PayrulesScenario.Week), pay.GetPunches(PayrulesScenario.Week));
                // There is one pair per assignment, six in all; only Monday's pair has a punch.
                Assert.Equal(6, pairs.Count);
                Assert.Equal(db.PunchID, pairs[0].Punch.ID);
                Assert.Equal(db.ShiftAssignmentMondayID, pairs[0].ShiftAssignment.ID);
                Assert.All(pairs.GetRange(1, 5), p => Assert.Null(p.Punch));

                Punch found = rule.FindOrCreateCorrespondingPunch(s, db.ShiftAssignmentMondayID);
                Assert.Equal(db.PunchID, found.ID);
                Assert.Equal(2, found.PunchEntries.Count);
                // Tuesday has no punch, so a new unsaved one (ID 0) is made from Tuesday's
                // assignment date and its 08:00 start.
                Punch made = rule.FindOrCreateCorrespondingPunch(s, db.ShiftAssignmentIDs[1]);
                Assert.Equal(0, made.ID);
                Assert.Equal(PayrulesScenario.Monday.AddDays(1), made.SnapshotAssignmentDate);
                Assert.Equal(new TimeSpan(8, 0, 0), made.SnapshotAssignmentStartTime);
                Assert.Equal(db.ShiftAssignmentMondayID, rule.FindCorrespondingShiftAssignment(s, found).ID);
                // A punch dated Sunday finds no assignment, because Ann works only Monday to
                // Saturday.
                Assert.Null(rule.FindCorrespondingShiftAssignment(s, new Punch(found.Shift, found.Employee) { SnapshotAssignmentDate = PayrulesScenario.Monday.AddDays(6) }));
                Assert.Same(found, rule.FindCorrespondingPunch(new List<Punch> { made, found }, pairs[0].ShiftAssignment));
                Assert.Equal(PunchEntry.Type.PunchOut, rule.FindLastPunchEntry(pay.GetPunches()).PunchType);
                // When the search is limited to Tuesday's assignment, no punch entry is found.
                Assert.Null(rule.FindLastPunchEntry(pay.GetPunches(), new List<ShiftAssignment> { pairs[1].ShiftAssignment }));

                PortalInformation portal = s.PortalInformationDataManager.ReadPortalInformation();
                Assert.Equal(PunchBusinessRule.Validation.OK, rule.Validate(pairs[0]));
                // Builds a single entry on Monday at the given hour and validates it against the
                // Monday pair and the portal windows.
                Func<PunchEntry.Type, double, PunchBusinessRule.Validation> at = (type, hour) =>
                    rule.Validate(pairs[0], portal, new PunchEntry { PunchType = type, PunchDate = PayrulesScenario.Monday.AddHours(hour) });
                // 7.75 is 07:45, the earliest allowed punch-in; 7.5 (07:30) is outside the window;
                // -5 is Sunday 19:00, 13 h before the 08:00 start.
                Assert.Equal(PunchBusinessRule.Validation.OK, at(PunchEntry.Type.PunchIn, 7.75));
                Assert.Equal(PunchBusinessRule.Validation.WarningPunchInOutsideAllowableWindow, at(PunchEntry.Type.PunchIn, 7.5));
                Assert.Equal(PunchBusinessRule.Validation.PunchInOutsideTwelveHourWindow, at(PunchEntry.Type.PunchIn, -5));
                // 17.5 is 17:30, before the earliest punch-out at 17:55; 18.25 (18:15) is inside
                // the window; 30.5 is Tuesday 06:30, 12.5 h after the 18:00 end.
                Assert.Equal(PunchBusinessRule.Validation.WarningPunchOutOutsideAllowableWindow, at(PunchEntry.Type.PunchOut, 17.5));
                Assert.Equal(PunchBusinessRule.Validation.OK, at(PunchEntry.Type.PunchOut, 18.25));
                Assert.Equal(PunchBusinessRule.Validation.PunchOutOutsideTwelveHourWindow, at(PunchEntry.Type.PunchOut, 30.5));

                // With the punch-in marked for deletion, only the 17:30 punch-out is left.
                found.PunchEntries[0].MarkedForDeletion = true;
                Assert.Equal(PunchBusinessRule.Validation.ContainsPunchOutWithoutPunchIn, rule.Validate(new PunchShiftAssignment { Punch = found }));
                Assert.Equal("Punch Out", rule.PunchTypeToString(PunchEntry.Type.PunchOut));
                Assert.Equal("No shift assignment found", rule.ValidationToShortString(PunchBusinessRule.Validation.NoMatchingShiftAssignment));
                using (Image flag = rule.CreateFlagImage(PunchBusinessRule.Validation.NoMatchingShiftAssignment, new Size(12, 9)))
                    Assert.Equal(Color.Red.ToArgb(), ((Bitmap)flag).GetPixel(5, 4).ToArgb());
            }
        }

        // Job 2, employee and shift checks, each switched on in memory on the objects PayData read.
        [Fact]
        public void ShiftAssignmentRule_ChecksNonWorkingDayShiftDayReasonSkillAvailabilityAndOtherLimits()
        {
            using (Session s = db.Open())
            {
                PayData pay = new PayData(s, PayrulesScenario.Week);
                ShiftAssignmentBusinessRule rule = new ShiftAssignmentBusinessRule(pay);
                List<ShiftAssignment> week = pay.GetShiftAssignments(PayrulesScenario.Week);
                // Once sorted by date, week[i] is Monday.AddDays(i).
                week.Sort((a, b) => a.Date.CompareTo(b.Date));
                ShiftAssignment monday = week[0], friday = week[4], saturday = week[5];
                Employee ann = monday.Employee;
                // Thursday is the scenario's non-working day, while Wednesday breaks only the
                // 30-minute daily overtime limit.
                Assert.Equal(new List<V> { V.AssignmentConflictsWithNonWorkingDay, V.EmployeeDailyOvertimeHoursAboveMaximum }, rule.Validate(week[3]));
                Assert.Equal(new List<V> { V.EmployeeDailyOvertimeHoursAboveMaximum }, rule.Validate(week[2]));

                // Limits set to 0 are expected to raise no flag, so only the two new limits are
                // checked next.
                ann.MaxOvertimeDurationPerDay = 0;
                ann.MaxWorkDurationPerWeek = 0;
                ann.MaxConsecutiveWorkDays = 0;
                ann.MaxWorkDurationPerDay = 500;
                ann.MaxOvertimeDurationPerWeek = 600;
                // 540 minutes a day exceed 500; overtime to date is 300 by Friday, under 600, and
                // 840 by Saturday, over it.
                Assert.Equal(new List<V> { V.EmployeeDailyHoursAboveMaximum }, rule.Validate(friday, true));
                Assert.Equal(new List<V> { V.EmployeeDailyHoursAboveMaximum, V.EmployeePeriodOvertimeHoursAboveMaximum }, rule.Validate(saturday, true));
                ann.MaxWorkDurationPerDay = 0;
                ann.MaxOvertimeDurationPerWeek = 0;
                // 600 is above the 540 minutes worked each day; by Saturday, 3240 minutes fall
                // below 4000, while on Friday the test expects only the daily flag.
                ann.MinWorkDurationPerDay = 600;
                ann.MinWorkDurationPerWeek = 4000;
                Assert.Equal(new List<V> { V.EmployeeDailyHoursBelowMinimum }, rule.Validate(friday, true));
                Assert.Equal(new List<V> { V.EmployeeDailyHoursBelowMinimum, V.EmployeePeriodHoursBelowMinimum }, rule.Validate(saturday, true));
                ann.MinWorkDurationPerDay = 0;
                ann.MinWorkDurationPerWeek = 0;

                // Monday gets an assignment reason, a shift not applicable on Mondays, a skill
                // expiring 2024-01-20 (19 days after Monday) and availability from 12:00, which is
                // after the 08:00 start.
                monday.AssignmentReason = new Definition(55);
                monday.Shift.SetApplicableDay(DayOfWeek.Monday, false);
                ann.EmployeeSkills.Add(new EmployeeSkill { Skill = new Definition { Value2 = "30" }, ExpirationDate = new DateTime(2024, 1, 20) });
                foreach (AvailabilitySchedule availability in ann.AvailabilitySchedules)
                    if (availability.DayOfWeek == DayOfWeek.Monday) availability.StartTime = new TimeSpan(12, 0, 0);
                Assert.Equal(new List<V> { V.ShiftNotApplicableForDayOfWeek, V.EmployeeNotAuthorizedForAssignmentReason, V.EmployeeSkillAboutToExpire, V.AssignmentConflictsWithEmployeeAvailability },
                    rule.Validate(monday, true));
                // Without performAllTests, the skill-expiry check is left out.
                Assert.Equal(new List<V> { V.ShiftNotApplicableForDayOfWeek, V.EmployeeNotAuthorizedForAssignmentReason, V.AssignmentConflictsWithEmployeeAvailability }, rule.Validate(monday));
                // A skill expiring on Monday itself turns the warning into expired.
                ann.EmployeeSkills[0].ExpirationDate = PayrulesScenario.Monday;
                Assert.Contains(V.EmployeeSkillExpired, rule.Validate(monday, true));
                // Tuesday passes: every change above touches only Monday, the daily overtime limit
                // is now 0, and the skill check needs performAllTests.
                Assert.Equal(new List<V> { V.OK }, rule.Validate(week[1]));
            }
        }

        /// <summary>
        /// Returns the rows of one table of a report data set that match a DataTable.Select filter
        /// expression.
        /// </summary>
        private static DataRow[] Rows(DataSet set, int table, string filter)
        {
            return set.Tables[table].Select(filter);
        }

        // Job 6. Every report over the scenario week. Ann's planned week: Monday-Friday 209 each,
        // Saturday 18 premium + 9h overtime at 31 = 297, Sunday 160 time off: 1502; 14h overtime.
        [Fact]
        public void Reports_ReturnRowsForTheWeek()
        {
            using (Session s = db.Open())
            {
                DateTime mon = PayrulesScenario.Monday, sun = mon.AddDays(6);

                DataSet employees = new EmployeeListExtension().GenerateReportDataSet(s);
                // The two rows are Ann and Bob.
                Assert.Equal(2, employees.Tables[0].Rows.Count);
                Assert.Single(Rows(employees, 0, "EmployeeCode = 'ANN'"));

                DataSet cost = new LaborCostExtension().GenerateReportDataSet(s, PayData.PayDataType.Planned, mon, sun, true);
                DataRow ann = Assert.Single(Rows(cost, 0, "ID = " + db.AnnID));
                // 54 h is 3240 minutes, 14 h is 840 minutes and 8 h is Sunday's VAC; the cost is 5
                // x 209 = 1045, plus 297, plus 160.
                Assert.Equal(6, (int)ann["AssignedShifts"]);
                Assert.Equal(54.0, Convert.ToDouble(ann["TotalWorkHours"]), 6);
                Assert.Equal(14.0, Convert.ToDouble(ann["TotalOvertimeHours"]), 6);
                Assert.Equal(8.0, Convert.ToDouble(ann["PaidTimeOffHours"]), 6);
                Assert.Equal(1502.0, Convert.ToDouble(ann["TotalCost"]), 4);
                DataSet recorded = new LaborCostExtension().GenerateReportDataSet(s, PayData.PayDataType.Recorded, mon, sun, false);
                Assert.Equal(14, recorded.Tables[0].Rows.Count);
                // Ann's Monday row is found as the one with a single assigned shift.
                DataRow annMonday = Assert.Single(Rows(recorded, 0, "ID = " + db.AnnID + " AND AssignedShifts = 1"));
                Assert.Equal(9.5, Convert.ToDouble(annMonday["TotalWorkHours"]), 6);
                // 225.5 is Monday's recorded 179 regular plus 46.5 overtime.
                Assert.Equal(225.5, Convert.ToDouble(annMonday["TotalWorkLaborCost"]), 4);

                DataSet open = new OpenShiftAssignmentExtension().GenerateReportDataSet(s, mon, sun);
                DataRow openRow = Assert.Single(open.Tables[0].Select());
                Assert.Equal(1, (int)openRow["TotalBidCount"]);
                Assert.Equal("ANN", Assert.Single(open.Tables[1].Select())["EmployeeCode"]);

                DataSet versus = new PlannedVsRecordedExtension().GenerateReportDataSet(s, mon, sun);
                // There is one row per DAY assignment; the punched one shows 9 planned paid hours
                // against 9.5 recorded.
                Assert.Equal(6, versus.Tables[0].Rows.Count);
                DataRow punched = Assert.Single(Rows(versus, 0, "PunchID = " + db.PunchID));
                Assert.Equal(9.0, Convert.ToDouble(punched["PaidHoursPlanned"]), 6);
                Assert.Equal(9.5, Convert.ToDouble(punched["PaidHoursRecorded"]), 6);
                Assert.Equal(2, versus.Tables[1].Rows.Count);

                DataSet sheet = new TimeSheetExtension().GenerateReportDataSet(s, mon, sun);
                Assert.Equal(10, sheet.Tables[0].Rows.Count);
                // Ann's DAY hours are 6 x 9 = 54 planned and 9.5 recorded from the one punch.
                DataRow dayHours = Assert.Single(Rows(sheet, 0, "EmployeeID = " + db.AnnID + " AND Code = 'DAY'"));
                Assert.Equal(54.0, Convert.ToDouble(dayHours["TotalHoursPlanned"]), 6);
                Assert.Equal(9.5, Convert.ToDouble(dayHours["TotalHoursRecorded"]), 6);
                Assert.Equal(8.0, Convert.ToDouble(Assert.Single(Rows(sheet, 0, "Code = 'VAC'"))["TotalHoursPlanned"]), 6);
                Assert.Equal(70, sheet.Tables[1].Rows.Count);

                DataSet planned = new WorkDetailExtension().GenerateReportDataSet(s, PayData.PayDataType.Planned, mon, sun);
                Assert.Equal(6, planned.Tables[0].Rows.Count);
                // The first planned row has 9 paid hours, and the recorded report has one row, the
                // punch, 08:00 to 17:30 = 9.5 hours.
                Assert.Equal(9.0, Convert.ToDouble(planned.Tables[0].Rows[0]["PaidHours"]), 6);
                DataSet punches = new WorkDetailExtension().GenerateReportDataSet(s, PayData.PayDataType.Recorded, mon, sun);
                DataRow punchRow = Assert.Single(punches.Tables[0].Select());
                Assert.Equal(9.5, Convert.ToDouble(punchRow["WorkLength"]), 6);
                // EndTime holds only the time of day, on the DateTime date 0001-01-01.
                Assert.Equal(new DateTime(1, 1, 1, 17, 30, 0), punchRow["EndTime"]);
            }
        }
    }
}

namespace Scheduling.SDK.Tests
{
    /// <summary>
    /// Night, on-call and holiday pay: Cal (10.00/h) works NIGHT (22:00, 600 min) on Monday and
    /// Friday 2024-01-01/05, is on call (ONC 08:00, 480 min) on Tuesday, has an open punch on
    /// Wednesday night and all-day unpaid time off (UNP, 450 min) on Thursday. Overtime: daily
    /// tiers 480 at 1.5 and 540 at 2.0. Premiums: EVE 3.00/h for 18:00-24:00 on NIGHT; ONCALL
    /// 25 + 1.50/h + 0.25x on ONC, counted in overtime; HOL 50 per shift on NIGHT on 2024-01-05
    /// only. Monday's NIGHT is punched 22:00 to 08:00. Dee works LATE (09:00, 240 min), which
    /// counts 2880 minutes (two days) later, on Saturday 2023-12-30, so it belongs to Monday.
    /// </summary>
    public class PayrulesNightScenario
    {
        /// <summary>
        /// Shares the first scenario's Monday but builds a database of its own.
        /// </summary>
        public static readonly DateTime Monday = PayrulesScenario.Monday;
        public readonly string ConnectionString;
        public int CalID, DeeID;

        public PayrulesNightScenario()
        {
            ConnectionString = DatabaseFixture.CreateDatabase("T" + Guid.NewGuid().ToString("N"));
            using (Session s = Open())
            {
                Location main = new Location { Code = "MAIN", Description = "Main" };
                Assert.True(s.LocationDataManager.SaveLocation(main));
                BusinessInformation bi = s.BusinessInformationDataManager.ReadBusinessInformation();
                OvertimePayPolicy ot = bi.OvertimePayPolicy;
                ot.OvertimeResetFrequencyEnum = OvertimePayPolicy.Frequency.OneWeek;
                ot.ReferenceOvertimePeriodStartDate = Monday;
                // Two daily tiers: minutes from 480 to 540 at 1.5 and above 540 at 2.0, so a
                // 600-minute shift gives 60 minutes in each.
                ot.DailyDurationBeforeOvertime1 = 480;
                ot.DailyOvertimePayMultiplier1 = 1.5;
                ot.DailyDurationBeforeOvertime2 = 540;
                ot.DailyOvertimePayMultiplier2 = 2.0;
                Assert.True(s.BusinessInformationDataManager.SaveBusinessInformation(bi));

                // Cal has no position.
                Employee cal = new Employee { Code = "CAL", Name = "Cal", HourlyCost = 10m };
                Assert.True(s.EmployeeDataManager.SaveEmployee(cal));
                CalID = cal.ID;
                // NIGHT runs from 22:00 to 08:00 the next day with no unpaid time, and ONC runs
                // from 08:00 to 16:00.
                Shift night = new Shift { Code = "NIGHT", Description = "Night", Location = main, StartTime = new TimeSpan(22, 0, 0), Duration = 600 };
                Shift onc = new Shift { Code = "ONC", Description = "On call", Location = main, StartTime = new TimeSpan(8, 0, 0), Duration = 480 };
                Assert.True(s.ShiftDataManager.SaveShift(night));
                Assert.True(s.ShiftDataManager.SaveShift(onc));

                // EVE covers 18:00 to 24:00 (360 minutes), so a NIGHT shift gets only its first 2
                // hours.
                ShiftPremiumPolicy eve = new ShiftPremiumPolicy { Code = "EVE", Description = "Evening", IsHourlyRate = true, HourlyRate = 3m, ApplicableStartTime = new TimeSpan(18, 0, 0), ApplicableDuration = 360 };
                eve.ShiftPremiumPolicyShifts.Add(new ShiftPremiumPolicyShift(night));
                // ONCALL pays 25 per shift, 1.50 per hour and 0.25 of the base rate per hour: 25 +
                // 12 + 20 = 57 for 8 h at 10.
                ShiftPremiumPolicy oncall = new ShiftPremiumPolicy { Code = "ONCALL", Description = "On call", IsOnCallShiftRate = true, OnCallShiftRate = 25m, IsOnCallHourlyRate = true, OnCallHourlyRate = 1.5m,
                    IsOnCallRateMulitiplier = true, OnCallRateMultiplier = 0.25, IncludeOnCallInOvertimeCalculation = true };
                oncall.ShiftPremiumPolicyShifts.Add(new ShiftPremiumPolicyShift(onc));
                // HOL pays 50 per shift; with ApplicableDayMask 0, the tests expect it only on the
                // listed date, Friday (Monday.AddDays(4)).
                ShiftPremiumPolicy hol = new ShiftPremiumPolicy { Code = "HOL", Description = "Holiday", IsShiftRate = true, ShiftRate = 50m, ApplicableDayMask = 0 };
                hol.ShiftPremiumPolicyShifts.Add(new ShiftPremiumPolicyShift(night));
                hol.ShiftPremiumPolicyDates.Add(new ShiftPremiumPolicyDate { Date = Monday.AddDays(4) });
                foreach (ShiftPremiumPolicy policy in new[] { eve, oncall, hol })
                    Assert.True(s.ShiftPremiumPolicyDataManager.SaveShiftPremiumPolicy(policy));

                Assert.True(s.ShiftAssignmentDataManager.SaveShiftAssignment(new ShiftAssignment(night, cal, new Definition(), new Definition()) { Date = Monday }));
                Employee dee = new Employee { Code = "DEE", Name = "Dee", HourlyCost = 10m };
                Assert.True(s.EmployeeDataManager.SaveEmployee(dee));
                DeeID = dee.ID;
                // 2880 minutes is two days, so LATE on Saturday 2023-12-30 is counted on Monday
                // 2024-01-01.
                Shift late = new Shift { Code = "LATE", Description = "Counted late", Location = main, StartTime = new TimeSpan(9, 0, 0), Duration = 240, AssociationDateOffset = 2880 };
                Assert.True(s.ShiftDataManager.SaveShift(late));
                Assert.True(s.ShiftAssignmentDataManager.SaveShiftAssignment(new ShiftAssignment(late, dee, new Definition(), new Definition()) { Date = Monday.AddDays(-2) }));
                // Tuesday's ONC assignment is marked on call, and the tests expect its 480 minutes
                // as on-call time, not as work.
                Assert.True(s.ShiftAssignmentDataManager.SaveShiftAssignment(new ShiftAssignment(onc, cal, new Definition(), new Definition()) { Date = Monday.AddDays(1), IsOnCall = true }));
                Assert.True(s.ShiftAssignmentDataManager.SaveShiftAssignment(new ShiftAssignment(night, cal, new Definition(), new Definition()) { Date = Monday.AddDays(4) }));

                TimeOffReason unp = new TimeOffReason { Code = "UNP", Description = "Unpaid", IsPaid = false, AllDayDuration = 450, IsActive = true };
                Assert.True(s.TimeOffReasonDataManager.SaveTimeOffReason(unp));
                // Thursday is all day, so the reason's 450 minutes (7.5 h) apply.
                TimeOffSchedule off = new TimeOffSchedule(cal, unp) { Date = Monday.AddDays(3) };
                off.IsAllDay = true;
                Assert.True(s.TimeOffScheduleDataManager.SaveTimeOffSchedule(off));

                Punch monday = new Punch(night, cal) { SnapshotAssignmentDate = Monday, SnapshotAssignmentStartTime = night.StartTime, SnapshotAssignmentDuration = 600 };
                monday.PunchEntries.Add(new PunchEntry { PunchType = PunchEntry.Type.PunchIn, PunchDate = Monday.AddHours(22) });
                // AddHours(32) is Tuesday 08:00, 600 minutes after the 22:00 punch-in.
                monday.PunchEntries.Add(new PunchEntry { PunchType = PunchEntry.Type.PunchOut, PunchDate = Monday.AddHours(32) });
                Assert.True(s.PunchDataManager.SavePunch(monday));
                // Wednesday night has a punch-in only and no assignment to match.
                Punch open = new Punch(night, cal) { SnapshotAssignmentDate = Monday.AddDays(2), SnapshotAssignmentStartTime = night.StartTime, SnapshotAssignmentDuration = 600 };
                open.PunchEntries.Add(new PunchEntry { PunchType = PunchEntry.Type.PunchIn, PunchDate = Monday.AddDays(2).AddHours(22) });
                Assert.True(s.PunchDataManager.SavePunch(open));
            }
        }

        public Session Open()
        {
            Session session = new Session();
            session.OpenDatabase(ConnectionString);
            return session;
        }
    }

    public class PayrulesNightTests : IClassFixture<PayrulesNightScenario>
    {
        private readonly PayrulesNightScenario db;

        public PayrulesNightTests(PayrulesNightScenario db)
        {
            this.db = db;
        }

        private static void Near(double expected, decimal actual)
        {
            Assert.Equal(expected, (double)actual, 6);
        }

        // On call: 25 + 1.5*8 + 10*0.25*8 = 57, counted in overtime: planned rate 10 + 57/20h =
        // 12.85, recorded 10 + 57/10h = 15.7. Monday 600 min: tiers 60 (to 540) and 60 (over 540);
        // evening premium 22:00-24:00 = 2h * 3 = 6; Friday adds HOL 50.
        [Fact]
        public void PayData_TiersOnCallPartialAndDatedPremiumsPendingPunchAndUnpaidTimeOff()
        {
            using (Session s = db.Open())
            {
                PayData pay = new PayData(s, new DateRange(PayrulesNightScenario.Monday, PayrulesNightScenario.Monday.AddDays(6)));
                PayData.PayDataDaily mon = pay.GetPayDataDaily(db.CalID, PayrulesNightScenario.Monday);
                // Index 0 is 480 to 540, index 1 is above 540, and index 2 is an unused third
                // tier.
                Assert.Equal(new[] { 60, 60, 0 }, mon.Planned.OvertimePayData.DailyLimitOvertimeDuration);
                // The per-hour overtime pays are 10 + 0.5 x 12.85 = 16.425 and 10 + 1.0 x 12.85 =
                // 22.85; 12.85 uses the 20 planned hours, two 10-hour NIGHT shifts.
                Near(10 + 0.5 * 12.85, mon.Planned.OvertimePayData.DailyLimitOvertimePays[0]);
                Near(10 + 1.0 * 12.85, mon.Planned.OvertimePayData.DailyLimitOvertimePays[1]);
                // Regular pay is 8 h at 10 = 80; the evening premium counts 22:00-24:00 in both
                // planned and recorded pay.
                Near(80, mon.Planned.RegularPayData.PayAtRegularRate);
                Near(6, mon.Planned.RegularPayData.ShiftPremiumPay);
                Near(6, mon.Recorded.RegularPayData.ShiftPremiumPay);
                Assert.Equal(600, mon.Recorded.TotalWorkDuration);
                // The recorded rate uses the 10 punched hours, giving 15.7; one hour in each tier
                // gives 17.85 + 25.7 = 43.55.
                Near(10 + 0.5 * 15.7 + 10 + 15.7, mon.Recorded.OvertimePay);

                PayData.PayDataDaily tue = pay.GetPayDataDaily(db.CalID, PayrulesNightScenario.Monday.AddDays(1));
                // On Tuesday, 480 minutes are on call and none are work, with 57 paid in both
                // planned and recorded.
                Assert.Equal(480, tue.Planned.TotalOnCallDuration);
                Assert.Equal(0, tue.Planned.TotalWorkDuration);
                Near(57, tue.Planned.OnCallPay);
                Near(57, tue.Recorded.TotalPay);

                PayData.PayDataDaily wed = pay.GetPayDataDaily(db.CalID, PayrulesNightScenario.Monday.AddDays(2));
                // A punch-in with no punch-out leaves the day pending, with no recorded work.
                Assert.True(wed.Recorded.PunchOutPending);
                Assert.Equal(0, wed.Recorded.TotalWorkDuration);

                PayData.PayDataDaily thu = pay.GetPayDataDaily(db.CalID, PayrulesNightScenario.Monday.AddDays(3));
                // Unpaid time off counts 450 minutes, pays nothing, and still marks the day as
                // having activities.
                Assert.Equal(450, thu.Planned.TotalUnpaidTimeOffDuration);
                Assert.Equal(0, thu.Planned.TotalPaidTimeOffDuration);
                Near(0, thu.Planned.TimeOffPay);
                Assert.True(thu.Planned.HasActivities);

                // Friday's premium of 56 is 6 from EVE plus 50 from HOL on its listed date.
                Near(56, pay.GetPayDataDaily(db.CalID, PayrulesNightScenario.Monday.AddDays(4)).Planned.RegularPayData.ShiftPremiumPay);
                // An ID with no employee gives an empty day rather than an error.
                Assert.Equal(0, pay.GetPayDataDaily(-1, PayrulesNightScenario.Monday).Planned.TotalWorkDuration);
                PayData.PayDataDaily deeMonday = pay.GetPayDataDaily(db.DeeID, PayrulesNightScenario.Monday);
                // Dee's Saturday LATE, 240 minutes, appears on Monday: 4 h at 10 = 40.
                Assert.Equal(240, deeMonday.Planned.TotalWorkDuration);
                Near(40, deeMonday.Planned.RegularPay);

                // A later week with no data gives empty lists and zero totals.
                PayData empty = new PayData(s, new DateRange(new DateTime(2025, 1, 6), new DateTime(2025, 1, 12)));
                Assert.Empty(empty.GetShiftAssignments());
                Assert.Empty(empty.GetPunches());
                Assert.Equal(0m, empty.GetPayDataDaily(db.CalID, new DateTime(2025, 1, 6)).Planned.TotalPay);
                Assert.Equal(0, empty.GetPeriodTotalWorkDurationToDate(PayData.PayDataType.Recorded, db.CalID, new DateTime(2025, 1, 12)));
            }
        }

        // Reports over the night week: on-call and unpaid time off rows, the open punch pending.
        [Fact]
        public void Reports_ShowOnCallUnpaidTimeOffAndPendingPunch()
        {
            using (Session s = db.Open())
            {
                DateTime mon = PayrulesNightScenario.Monday, sun = mon.AddDays(6);
                DataRow cost = Assert.Single(new LaborCostExtension().GenerateReportDataSet(s, PayData.PayDataType.Recorded, mon, sun, true).Tables[0].Select("ID = " + db.CalID));
                // There is one on-call shift of 8 h costing 57; Thursday's 450 unpaid minutes make
                // 7.5 h, and the open Wednesday punch marks Cal as pending.
                Assert.Equal(1, (int)cost["OnCallShifts"]);
                Assert.Equal(8.0, Convert.ToDouble(cost["OnCallHours"]), 6);
                Assert.Equal(57.0, Convert.ToDouble(cost["OnCallCost"]), 4);
                Assert.Equal(7.5, Convert.ToDouble(cost["UnpaidTimeOffHours"]), 6);
                Assert.True((bool)cost["PunchOutPending"]);

                DataSet sheet = new TimeSheetExtension().GenerateReportDataSet(s, mon, sun);
                Assert.Equal(8.0, Convert.ToDouble(Assert.Single(sheet.Tables[0].Select("Code = 'ONC'"))["TotalHoursPlanned"]), 6);
                DataRow unpaid = Assert.Single(sheet.Tables[0].Select("Code = 'UNP'"));
                Assert.Equal("UnpaidTimeOffHours", unpaid["RecordType"]);
                Assert.Equal(7.5, Convert.ToDouble(unpaid["TotalHoursRecorded"]), 6);
                Assert.True((bool)Assert.Single(sheet.Tables[0].Select("Code = 'NIGHT'"))["PunchOutPending"]);

                DataSet versus = new PlannedVsRecordedExtension().GenerateReportDataSet(s, mon, sun);
                Assert.Equal(4, versus.Tables[0].Rows.Count);
                // LATE's association date is Monday, two days after the Saturday it is dated on.
                Assert.Equal(mon, Assert.Single(versus.Tables[0].Select("ShiftCode = 'LATE'"))["AssociationDate"]);
                // The Wednesday punch matches no assignment, so its row has ShiftAssignmentID 0.
                Assert.Single(versus.Tables[0].Select("PunchOutPending = true AND ShiftAssignmentID = 0"));
                DataRow punch = Assert.Single(new WorkDetailExtension().GenerateReportDataSet(s, PayData.PayDataType.Recorded, mon, sun).Tables[0].Select("PunchOutPending = true"));
                Assert.Equal(mon.AddDays(2), punch["Date"]);
            }
        }
    }
}
