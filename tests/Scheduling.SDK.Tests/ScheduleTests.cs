/*
 * Integration tests that drive the SDK's data managers against a real database through a Session
 * opened from a shared fixture. They cover shifts, tasks, shift premium policies, shift
 * assignments with their task rows, open shifts with bids, and staffing requirements. Each test
 * builds its own rows through small helpers that assert every save succeeds, then saves, reads
 * back by ID, code, date range and filter, changes and deletes, and checks many fields at once by
 * comparing object arrays. Every deletion is requested by setting MarkedForDeletion and calling
 * the same Save method used for inserts and updates. Where the SDK's own reads could hide the
 * stored state, row counts come straight from the database over a separate connection. A second
 * class drops a table to show that an assignment save is rolled back as a whole.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TORSATRA.SnapSchedulePremium.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.BusinessInfo;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.EmployeeInfo;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo;
using Xunit;
using Task = TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo.Task;

namespace Scheduling.SDK.Tests
{
    /// <summary>
    /// IClassFixture hands one DatabaseFixture instance to every test in this class, so rows saved
    /// by one test stay visible to the others. That is why each test gives its codes a prefix of
    /// its own, such as SH, TK, PP or SA, and most list reads filter on that prefix before
    /// comparing.
    /// </summary>
    public class ScheduleTests : IClassFixture<DatabaseFixture>
    {
        /// <summary>
        /// The shared fixture; each test opens its own Session from it with Open and disposes the
        /// Session at the end of its using block.
        /// </summary>
        private readonly DatabaseFixture database;

        /// <summary>
        /// xUnit injects the single class-wide fixture instance here for each test it creates.
        /// </summary>
        public ScheduleTests(DatabaseFixture database)
        {
            this.database = database;
        }

        /// <summary>
        /// Fixed base date that the tests offset with AddDays. A constant value makes inclusive
        /// range reads such as Day1 to Day1.AddDays(3) cover exactly the rows a test saved,
        /// whatever day the tests run.
        /// </summary>
        private static readonly DateTime Day1 = new DateTime(2026, 3, 2);

        // ---- helpers: make the rows the jobs hang on ----

        private static Location NewLocation(Session s, string code)
        {
            // Only Code and Description are filled in; the description is derived from the code so
            // a test needs to pass only one string.
            Location location = new Location();
            location.Code = code;
            location.Description = code + " site";
            // Asserting here stops the test at the helper when a save fails, instead of carrying
            // an unsaved row into the job under test.
            Assert.True(s.LocationDataManager.SaveLocation(location));
            return location;
        }

        private static Shift NewShift(Session s, Location location, string code, int startHour, int duration)
        {
            // Minimal shift for tests that need only a row to point at. startHour becomes a
            // whole-hour TimeSpan, and duration is in minutes, as the EndTime checks elsewhere
            // show: a 510 minute shift from 07:30 ends at 16:00.
            Shift shift = new Shift();
            shift.Code = code;
            shift.Description = code + " shift";
            shift.Location = location;
            shift.StartTime = TimeSpan.FromHours(startHour);
            shift.Duration = duration;
            // SaveShift writes the new ID back into this object, which callers then use for
            // lookups and for comparing assignments.
            Assert.True(s.ShiftDataManager.SaveShift(shift));
            return shift;
        }

        private static Task NewTask(Session s, string code, int duration)
        {
            // Task with only a code, a description derived from it, and a duration in minutes.
            Task task = new Task();
            task.Code = code;
            task.Description = code + " task";
            task.Duration = duration;
            Assert.True(s.TaskDataManager.SaveTask(task));
            return task;
        }

        private static Employee NewEmployee(Session s, string code)
        {
            // Name is required alongside Code in every employee the tests save, so the helper
            // derives one from the code.
            Employee employee = new Employee();
            employee.Code = code;
            employee.Name = code + " name";
            Assert.True(s.EmployeeDataManager.SaveEmployee(employee));
            return employee;
        }

        private static Definition NewDefinition(Session s, DefinitionCategory.CategoryEnum category, string description)
        {
            // Definitions are saved through their category, not one by one. The helper reads the
            // category object for the given enum value, appends the new definition to its
            // Definitions list and saves the whole category.
            DefinitionCategory definitionCategory = s.DefinitionDataManager.ReadDefinitionCategory(category);
            Definition definition = new Definition();
            definition.Description = description;
            // The same text serves as both long and short description, so later checks of
            // Description find the string passed in.
            definition.ShortDescription = description;
            definition.IsActive = true;
            definitionCategory.Definitions.Add(definition);
            // Saving the category inserts the new definition as part of the category save.
            Assert.True(s.DefinitionDataManager.SaveDefinitionCategory(definitionCategory));
            // A non-zero ID proves the category save wrote the generated key back into the
            // definition object added to the list, which callers need before linking it from a
            // shift, task or assignment.
            Assert.NotEqual(0, definition.ID);
            return definition;
        }

        // ---- job 1: shifts ----

        [Fact]
        public void Shifts_SaveWithLocationContactCustom_ReadByIdCodeAll_ChangeAndDelete()
        {
            // The Session is disposed at the end of the block; all reads and writes of the test go
            // through its data managers.
            using (Session s = database.Open())
            {
                // Two locations let the test move the shift from one to the other later and see
                // the change stored.
                Location north = NewLocation(s, "SHNORTH");
                Location south = NewLocation(s, "SHSOUTH");

                Shift day = new Shift();
                day.Code = "SHDAY";
                day.Description = "Day shift";
                day.Location = north;
                // A half-hour start exercises minutes in StartTime, so the read-back and the
                // EndTime check are not satisfied by whole hours alone.
                day.StartTime = new TimeSpan(7, 30, 0);
                day.Duration = 510;
                day.UnpaidDuration = 30;
                day.ShortcutKey = "D";
                day.Notes = "front desk";
                day.GeoFenceRadius = 120.5;
                // Only Sunday and Saturday are cleared. The other days keep their default, which
                // the read-back shows as applicable for Monday and Friday.
                day.SetApplicableDay(DayOfWeek.Sunday, false);
                day.SetApplicableDay(DayOfWeek.Saturday, false);
                // ContactInfo and CustomInfo are child objects already present on a new Shift, so
                // their fields are set directly without creating them first.
                day.ContactInfo.FirstName = "Ada";
                day.ContactInfo.City = "Leeds";
                day.CustomInfo.CustomText1 = "badge";
                // The category must be an already-saved definition, so NewDefinition saves it
                // through its category before the shift links to it.
                day.ShiftCategory = NewDefinition(s, DefinitionCategory.CategoryEnum.ShiftCategory, "SH days");
                day.ForegroundColorValue = 0x112233;
                day.BackgroundColorValue = -16776961;
                day.ApplicableStartDate = Day1;
                day.ApplicableEndDate = Day1.AddYears(1);
                // A negative association offset in minutes; it is stored and read back unchanged
                // here, and its effect on the association date is checked in the schedule rules
                // test.
                day.AssociationDateOffset = -60;
                day.IsActive = false;
                day.GeoFenceLatitude = 53.8;
                day.GeoFenceLongitude = -1.55;
                day.IPAddresses = "10.0.0.1";
                // One save writes the shift together with its contact and custom rows and its day
                // flags.
                Assert.True(s.ShiftDataManager.SaveShift(day));

                Shift night = NewShift(s, south, "SHNIGHT", 22, 600);
                // SaveShift assigns the ID on the object itself; two distinct non-zero IDs show
                // that each insert got its own key.
                Assert.NotEqual(0, day.ID);
                Assert.NotEqual(day.ID, night.ID);

                Shift read = s.ShiftDataManager.ReadShift(day.ID);
                // Comparing object arrays checks many fields in one assertion, and a failure
                // prints both whole arrays. Each expected element must be of the same type as the
                // property it is matched against, which is why ints, doubles and TimeSpans are
                // written as such.
                Assert.Equal(new object[] { "SHDAY", "Day shift", "SHNORTH", new TimeSpan(7, 30, 0), 510, 30, "D", "front desk", 120.5 },
                    new object[] { read.Code, read.Description, read.Location.Code, read.StartTime, read.Duration, read.UnpaidDuration, read.ShortcutKey, read.Notes, read.GeoFenceRadius });
                Assert.Equal(new object[] { "Ada", "Leeds", "badge" }, new object[] { read.ContactInfo.FirstName, read.ContactInfo.City, read.CustomInfo.CustomText1 });
                // Day flags round-trip: the two cleared days read false and untouched weekdays
                // read true.
                Assert.False(read.IsApplicableDay(DayOfWeek.Sunday));
                Assert.True(read.IsApplicableDay(DayOfWeek.Monday));
                Assert.True(read.IsApplicableDay(DayOfWeek.Friday));
                Assert.False(read.IsApplicableDay(DayOfWeek.Saturday));
                // The last two values are derived on read: EndTime is 07:30 plus 510 minutes,
                // which is 16:00, and PaidDuration is 510 minus the 30 unpaid minutes, which is
                // 480.
                Assert.Equal(new object[] { "SH days", 0x112233, -16776961, Day1, Day1.AddYears(1), -60, false, 53.8, -1.55, "10.0.0.1", new TimeSpan(16, 0, 0), 480 },
                    new object[] { read.ShiftCategory.Description, read.ForegroundColorValue, read.BackgroundColorValue, read.ApplicableStartDate, read.ApplicableEndDate, read.AssociationDateOffset, read.IsActive, read.GeoFenceLatitude, read.GeoFenceLongitude, read.IPAddresses, read.EndTime, read.PaidDuration });

                Assert.Equal(night.ID, s.ShiftDataManager.ReadShift("SHNIGHT").ID);
                // Lookup by code ignores case: the lower-case code still finds the shift stored
                // under upper case, with its location loaded.
                Assert.Equal("SHSOUTH", s.ShiftDataManager.ReadShift("shnight").Location.Code);
                // A missing code or ID returns an object whose ID is 0 rather than null, so
                // callers test the ID instead of checking for null.
                Assert.Equal(0, s.ShiftDataManager.ReadShift("NOSUCH").ID);
                Assert.Equal(0, s.ShiftDataManager.ReadShift(99999).ID);

                // The filter on the SH prefix keeps rows saved by other tests in the shared
                // database out of the comparison.
                Assert.Equal(new[] { "SHDAY", "SHNIGHT" }, s.ShiftDataManager.ReadShifts().Select(x => x.Code).Where(x => x.StartsWith("SH")).OrderBy(x => x).ToArray());
                // The dictionary is keyed by shift ID and carries each shift's loaded location, so
                // callers can look up shifts without another read.
                Dictionary<int, Shift> dictionary = s.ShiftDataManager.ReadShiftDictionary();
                Assert.Equal("SHNORTH", dictionary[day.ID].Location.Code);
                Assert.Equal(600, dictionary[night.ID].Duration);

                // change: the shift, its contact and its location
                read.Description = "Early shift";
                // The shift is edited from the copy that was read back, not the object first
                // saved, so the save must update by ID.
                read.Location = south;
                read.ContactInfo.City = "York";
                read.SetApplicableDay(DayOfWeek.Sunday, true);
                Assert.True(s.ShiftDataManager.SaveShift(read));
                Shift changed = s.ShiftDataManager.ReadShift(day.ID);
                // FirstName was not touched, yet it survives the save, so updating the contact
                // changes the stored row rather than rewriting it from only the changed fields.
                Assert.Equal(new object[] { "Early shift", "SHSOUTH", "York", "Ada", true },
                    new object[] { changed.Description, changed.Location.Code, changed.ContactInfo.City, changed.ContactInfo.FirstName, changed.IsApplicableDay(DayOfWeek.Sunday) });

                // delete
                night.MarkedForDeletion = true;
                // Save with MarkedForDeletion set removes the row; the list read and the ID read
                // that follow both stop finding it.
                Assert.True(s.ShiftDataManager.SaveShift(night));
                Assert.Equal(new[] { "SHDAY" }, s.ShiftDataManager.ReadShifts().Select(x => x.Code).Where(x => x.StartsWith("SH")).ToArray());
                Assert.Equal(0, s.ShiftDataManager.ReadShift(night.ID).ID);

                // deleting a shift deletes its contact and custom rows
                Assert.Equal(1, (int)DatabaseScalar("SELECT COUNT(*) FROM ContactInfo WHERE FirstName = 'Ada'"));
                // The count of one taken just before shows the contact row of the remaining shift
                // is still stored, so the zero counts afterwards come from this delete.
                changed.MarkedForDeletion = true;
                Assert.True(s.ShiftDataManager.SaveShift(changed));
                Assert.Equal(0, (int)DatabaseScalar("SELECT COUNT(*) FROM ContactInfo WHERE FirstName = 'Ada'"));
                Assert.Equal(0, (int)DatabaseScalar("SELECT COUNT(*) FROM CustomInfo WHERE CustomText1 = 'badge'"));
                Assert.Empty(s.ShiftDataManager.ReadShifts().Where(x => x.Code.StartsWith("SH")));
            }
        }

        // Shifts and tasks are served from a per-thread cache: a change and a delete made by
        // another client (here another thread with its own session) must show once the cache's
        // refresh window (3 s) has passed.
        [Fact]
        public void ShiftsAndTasks_ChangedAndDeletedByAnotherClient_SeenAfterRefreshWindow()
        {
            // The main session fills its caches first, so the later reads can only show the other
            // client's changes if the cache refreshes after its window.
            using (Session s = database.Open())
            {
                Location location = NewLocation(s, "CCLOC");
                Shift keep = NewShift(s, location, "CCKEEP", 8, 480);
                Shift drop = NewShift(s, location, "CCDROP", 9, 480);
                Task keepTask = NewTask(s, "CCKEEPT", 10);
                Task dropTask = NewTask(s, "CCDROPT", 20);
                // These reads load both lists into this thread's cache before the other client
                // writes, which is what makes the wait below necessary.
                Assert.Equal(2, s.ShiftDataManager.ReadShifts().Count(x => x.Code.StartsWith("CC")));
                Assert.Equal(2, s.TaskDataManager.ReadTasks().Count(x => x.Code.StartsWith("CC")));

                // An exception thrown on another thread would not fail the test by itself, so the
                // thread stores it here and the test asserts on it after Join.
                Exception failure = null;
                // A separate thread gets its own cache, so its session reads from and writes to
                // the database without sharing this thread's cached rows.
                System.Threading.Thread other = new System.Threading.Thread(() =>
                {
                    try
                    {
                        // A second Session stands in for another client; it updates one shift and
                        // one task and deletes the other of each.
                        using (Session o = database.Open())
                        {
                            Shift shift = o.ShiftDataManager.ReadShift(keep.ID);
                            shift.Description = "changed elsewhere";
                            Assert.True(o.ShiftDataManager.SaveShift(shift));
                            Shift gone = o.ShiftDataManager.ReadShift(drop.ID);
                            gone.MarkedForDeletion = true;
                            Assert.True(o.ShiftDataManager.SaveShift(gone));
                            Task task = o.TaskDataManager.ReadTask(keepTask.ID);
                            task.Duration = 15;
                            Assert.True(o.TaskDataManager.SaveTask(task));
                            Task goneTask = o.TaskDataManager.ReadTask(dropTask.ID);
                            goneTask.MarkedForDeletion = true;
                            Assert.True(o.TaskDataManager.SaveTask(goneTask));
                        }
                    }
                    catch (Exception e) { failure = e; }
                });
                other.Start();
                // Join makes sure every write of the other client has finished before the wait and
                // the checks begin.
                other.Join();
                Assert.Null(failure);

                // 3200 ms is the 3 second refresh window plus a 200 ms margin, so the next reads
                // come after the cache has become due for a refresh.
                System.Threading.Thread.Sleep(3200);
                // Only the kept shift is left among the CC rows, and it carries the description
                // written by the other client, so both the change and the delete are seen.
                Assert.Equal(new[] { "CCKEEP changed elsewhere" }, s.ShiftDataManager.ReadShifts().Where(x => x.Code.StartsWith("CC")).Select(x => x.Code + " " + x.Description).ToArray());
                Assert.Equal(0, s.ShiftDataManager.ReadShift(drop.ID).ID);
                // The task is read back with the 15 minute duration written elsewhere, and the
                // deleted task is gone from both the list and the ID lookup.
                Assert.Equal(new[] { "CCKEEPT 15" }, s.TaskDataManager.ReadTasks().Where(x => x.Code.StartsWith("CC")).Select(x => x.Code + " " + x.Duration).ToArray());
                Assert.Equal(0, s.TaskDataManager.ReadTask(dropTask.ID).ID);
            }
        }

        // ---- job 2: tasks ----

        [Fact]
        public void Tasks_SaveReadByIdCodeAll_ChangeAndDelete()
        {
            using (Session s = database.Open())
            {
                Task clean = new Task();
                clean.Code = "TKCLEAN";
                clean.Description = "Clean up";
                // The window opens at 09:15 and lasts 120 minutes; it is separate from the 45
                // minute Duration of the task itself.
                clean.WindowStartTime = new TimeSpan(9, 15, 0);
                clean.WindowDuration = 120;
                clean.Duration = 45;
                clean.AllowMultipleAssignments = true;
                clean.Notes = "mop";
                clean.ContactInfo.LastName = "Bloggs";
                clean.CustomInfo.CustomNumber1 = 2.5;
                // Task categories come from their own definition category, saved through the
                // helper so the link has a real ID.
                clean.TaskCategory = NewDefinition(s, DefinitionCategory.CategoryEnum.TaskCategory, "TK chores");
                clean.ForegroundColorValue = 7;
                clean.BackgroundColorValue = 9;
                clean.IsActive = false;
                // The task is saved with its contact and custom child rows in one call, as shifts
                // are.
                Assert.True(s.TaskDataManager.SaveTask(clean));
                Task stock = NewTask(s, "TKSTOCK", 60);

                Task read = s.TaskDataManager.ReadTask(clean.ID);
                Assert.Equal(new object[] { "TKCLEAN", "Clean up", new TimeSpan(9, 15, 0), 120, 45, true, "mop", "Bloggs", 2.5 },
                    new object[] { read.Code, read.Description, read.WindowStartTime, read.WindowDuration, read.Duration, read.AllowMultipleAssignments, read.Notes, read.ContactInfo.LastName, read.CustomInfo.CustomNumber1 });
                // WindowEndTime is derived on read: 09:15 plus 120 minutes gives 11:15.
                Assert.Equal(new object[] { "TK chores", 7, 9, false, new TimeSpan(11, 15, 0) },
                    new object[] { read.TaskCategory.Description, read.ForegroundColorValue, read.BackgroundColorValue, read.IsActive, read.WindowEndTime });
                Assert.Equal(stock.ID, s.TaskDataManager.ReadTask("TKSTOCK").ID);
                // As with shifts, unknown codes and IDs return a task with ID 0 rather than null.
                Assert.Equal(0, s.TaskDataManager.ReadTask("NOSUCH").ID);
                Assert.Equal(0, s.TaskDataManager.ReadTask(99999).ID);
                Assert.Equal(new[] { "TKCLEAN", "TKSTOCK" }, s.TaskDataManager.ReadTasks().Select(x => x.Code).Where(x => x.StartsWith("TK")).OrderBy(x => x).ToArray());
                // The dictionary is keyed by task ID, so the helper-made task can be found by the
                // ID its save assigned.
                Assert.Equal(60, s.TaskDataManager.ReadTaskDictionary()[stock.ID].Duration);

                read.Duration = 50;
                read.ContactInfo.LastName = "Smith";
                read.AllowMultipleAssignments = false;
                // The update changes a field of the task, a field of its contact and a flag, and
                // all three read back changed.
                Assert.True(s.TaskDataManager.SaveTask(read));
                Task changed = s.TaskDataManager.ReadTask(clean.ID);
                Assert.Equal(new object[] { 50, "Smith", false }, new object[] { changed.Duration, changed.ContactInfo.LastName, changed.AllowMultipleAssignments });

                stock.MarkedForDeletion = true;
                // Deleting the second task leaves the first in the TK-filtered list and makes a
                // lookup of its ID return ID 0.
                Assert.True(s.TaskDataManager.SaveTask(stock));
                Assert.Equal(new[] { "TKCLEAN" }, s.TaskDataManager.ReadTasks().Select(x => x.Code).Where(x => x.StartsWith("TK")).ToArray());
                Assert.Equal(0, s.TaskDataManager.ReadTask(stock.ID).ID);
            }
        }

        // ---- job 3: shift premium policies ----

        [Fact]
        public void ShiftPremiumPolicies_SaveWithShiftsAndDates_ReplaceSeveral_Delete()
        {
            using (Session s = database.Open())
            {
                // Four shifts: three for the night policy and one for the holiday policy, so
                // membership by shift can be checked both ways.
                Location location = NewLocation(s, "PPLOC");
                Shift a = NewShift(s, location, "PPA", 6, 480);
                Shift b = NewShift(s, location, "PPB", 14, 480);
                Shift c = NewShift(s, location, "PPC", 22, 480);
                Shift d = NewShift(s, location, "PPD", 10, 240);

                ShiftPremiumPolicy night = new ShiftPremiumPolicy();
                night.Code = "PPNIGHT";
                night.Description = "Night premium";
                // Each kind of premium has its own on or off flag next to its amount, and the
                // read-back checks the flags and the amounts separately.
                night.IsHourlyRate = true;
                night.HourlyRate = 1.75m;
                night.RateMultiplier = 1.5;
                night.ApplicableStartTime = new TimeSpan(20, 0, 0);
                // The applicable window starts at 20:00 and runs 600 minutes, so it crosses
                // midnight.
                night.ApplicableDuration = 600;
                night.SetApplicableDay(DayOfWeek.Sunday, false);
                night.IsRateMulitiplier = true;
                night.IncludeOvertimeExempt = true;
                night.IncludeInOvertimeCalculation = true;
                night.IsOnCallShiftRate = true;
                night.OnCallShiftRate = 12.5m;
                night.IsOnCallHourlyRate = true;
                night.OnCallHourlyRate = 0.25m;
                night.IsOnCallRateMulitiplier = true;
                night.OnCallRateMultiplier = 1.25;
                night.IncludeOnCallInOvertimeCalculation = true;
                // Each ShiftPremiumPolicyShift wraps an already-saved shift, so the child row can
                // refer to the shift by ID.
                night.ShiftPremiumPolicyShifts.Add(new ShiftPremiumPolicyShift(a));
                night.ShiftPremiumPolicyShifts.Add(new ShiftPremiumPolicyShift(b));
                night.ShiftPremiumPolicyShifts.Add(new ShiftPremiumPolicyShift(c));
                // Three dates a week apart become child date rows; each needs its own
                // ShiftPremiumPolicyDate object.
                foreach (DateTime date in new[] { Day1, Day1.AddDays(7), Day1.AddDays(14) })
                {
                    ShiftPremiumPolicyDate policyDate = new ShiftPremiumPolicyDate();
                    policyDate.Date = date;
                    night.ShiftPremiumPolicyDates.Add(policyDate);
                }
                // A single save writes the policy row together with its shift and date child rows.
                Assert.True(s.ShiftPremiumPolicyDataManager.SaveShiftPremiumPolicy(night));

                // The second policy has one shift, one rate kind and no dates, so the read-back
                // shows how an empty child list comes back.
                ShiftPremiumPolicy holiday = new ShiftPremiumPolicy();
                holiday.Code = "PPHOL";
                holiday.IsShiftRate = true;
                holiday.ShiftRate = 20m;
                holiday.ShiftPremiumPolicyShifts.Add(new ShiftPremiumPolicyShift(d));
                Assert.True(s.ShiftPremiumPolicyDataManager.SaveShiftPremiumPolicy(holiday));

                ShiftPremiumPolicy read = s.ShiftPremiumPolicyDataManager.ReadShiftPremiumPolicy(night.ID);
                Assert.Equal(new object[] { "PPNIGHT", "Night premium", true, 1.75m, 1.5, new TimeSpan(20, 0, 0), 600, false, true },
                    new object[] { read.Code, read.Description, read.IsHourlyRate, read.HourlyRate, read.RateMultiplier, read.ApplicableStartTime, read.ApplicableDuration, read.IsApplicableDay(DayOfWeek.Sunday), read.IsApplicableDay(DayOfWeek.Monday) });
                // ApplicableEndTime is 20:00 plus 600 minutes, which gives a 30 hour TimeSpan
                // rather than wrapping to 06:00, so an end past midnight is greater than 24 hours.
                // IsApplicableAllDay is false for this ten hour window.
                Assert.Equal(new object[] { true, true, true, true, 12.5m, true, 0.25m, true, 1.25, true, new TimeSpan(30, 0, 0), false },
                    new object[] { read.IsRateMulitiplier, read.IncludeOvertimeExempt, read.IncludeInOvertimeCalculation, read.IsOnCallShiftRate, read.OnCallShiftRate, read.IsOnCallHourlyRate, read.OnCallHourlyRate, read.IsOnCallRateMulitiplier, read.OnCallRateMultiplier, read.IncludeOnCallInOvertimeCalculation, read.ApplicableEndTime, read.IsApplicableAllDay });
                // The shift child rows are sorted by shift ID before comparing, because the test
                // does not depend on the order in which they are read.
                Assert.Equal(new[] { a.ID, b.ID, c.ID }, read.ShiftPremiumPolicyShifts.Select(x => x.Shift.ID).OrderBy(x => x).ToArray());
                Assert.Equal(new[] { Day1, Day1.AddDays(7), Day1.AddDays(14) }, read.ShiftPremiumPolicyDates.Select(x => x.Date).OrderBy(x => x).ToArray());
                // IsApplicableShift matches by shift ID against the loaded child rows: b is one of
                // the three, d belongs only to the holiday policy.
                Assert.True(read.IsApplicableShift(b.ID));
                Assert.False(read.IsApplicableShift(d.ID));

                // The list is compared without sorting, and PPHOL, saved second, comes ahead of
                // PPNIGHT.
                Assert.Equal(new[] { "PPHOL", "PPNIGHT" }, s.ShiftPremiumPolicyDataManager.ReadShiftPremiumPolicies().Select(x => x.Code).ToArray());
                Dictionary<int, ShiftPremiumPolicy> dictionary = s.ShiftPremiumPolicyDataManager.ReadShiftPremiumPolicyDictionary();
                Assert.Equal(new[] { d.ID }, dictionary[holiday.ID].ShiftPremiumPolicyShifts.Select(x => x.Shift.ID).ToArray());
                // A policy saved with no dates reads back with an empty date list, not null.
                Assert.Empty(dictionary[holiday.ID].ShiftPremiumPolicyDates);
                Assert.Equal(3, dictionary[night.ID].ShiftPremiumPolicyShifts.Count);

                // change: drop two shifts and add one, drop two dates and add two
                read.Description = "Late premium";
                // RemoveAll keeps only shift b; the dropped rows must be removed from storage when
                // the policy is saved.
                read.ShiftPremiumPolicyShifts.RemoveAll(x => x.Shift.ID != b.ID);
                // Shift d is already a child of the holiday policy; adding it here too must not
                // move or disturb the holiday policy's row, which the final check of this block
                // confirms.
                read.ShiftPremiumPolicyShifts.Add(new ShiftPremiumPolicyShift(d));
                // Only the first date is kept; the two new dates have no ID yet and must be
                // inserted.
                read.ShiftPremiumPolicyDates.RemoveAll(x => x.Date != Day1);
                foreach (DateTime date in new[] { Day1.AddDays(1), Day1.AddDays(2) })
                {
                    ShiftPremiumPolicyDate policyDate = new ShiftPremiumPolicyDate();
                    policyDate.Date = date;
                    read.ShiftPremiumPolicyDates.Add(policyDate);
                }
                Assert.True(s.ShiftPremiumPolicyDataManager.SaveShiftPremiumPolicy(read));

                ShiftPremiumPolicy changed = s.ShiftPremiumPolicyDataManager.ReadShiftPremiumPolicy(night.ID);
                Assert.Equal("Late premium", changed.Description);
                // After the save the stored shift rows match the edited list exactly: b kept, d
                // added, a and c removed.
                Assert.Equal(new[] { b.ID, d.ID }, changed.ShiftPremiumPolicyShifts.Select(x => x.Shift.ID).OrderBy(x => x).ToArray());
                Assert.Equal(new[] { Day1, Day1.AddDays(1), Day1.AddDays(2) }, changed.ShiftPremiumPolicyDates.Select(x => x.Date).OrderBy(x => x).ToArray());
                // The holiday policy still has shift d, so each policy owns its own child rows
                // even when they point at the same shift.
                Assert.Equal(new[] { d.ID }, s.ShiftPremiumPolicyDataManager.ReadShiftPremiumPolicy(holiday.ID).ShiftPremiumPolicyShifts.Select(x => x.Shift.ID).ToArray());

                // delete the policy with its children
                changed.MarkedForDeletion = true;
                // Deleting the policy removes its child rows with it; afterwards only the holiday
                // policy is listed and the ID lookup returns ID 0.
                Assert.True(s.ShiftPremiumPolicyDataManager.SaveShiftPremiumPolicy(changed));
                Assert.Equal(new[] { "PPHOL" }, s.ShiftPremiumPolicyDataManager.ReadShiftPremiumPolicies().Select(x => x.Code).ToArray());
                Assert.Equal(0, s.ShiftPremiumPolicyDataManager.ReadShiftPremiumPolicy(night.ID).ID);
            }
        }

        // Fifty or more new children go through the bulk copy; a list rebuilt from new objects is
        // matched to the stored rows (same shift, same date) instead of duplicating them, and stored
        // rows missing from the list are deleted.
        [Fact]
        public void ShiftPremiumPolicies_ManyChildrenBulkInserted_RebuiltListMatchesStoredRows()
        {
            // Shifts and dates are created in numbers above fifty so that the insert goes through
            // the bulk copy that the comment above the test describes.
            using (Session s = database.Open())
            {
                Location location = NewLocation(s, "PMLOC");
                // i % 24 keeps each start hour within 0 to 23 across all 52 shifts; codes PM0 to
                // PM51 keep every shift distinct.
                List<Shift> shifts = Enumerable.Range(0, 52).Select(i => NewShift(s, location, "PM" + i, i % 24, 60)).ToList();
                ShiftPremiumPolicy policy = new ShiftPremiumPolicy();
                policy.Code = "PMANY";
                foreach (Shift shift in shifts)
                    policy.ShiftPremiumPolicyShifts.Add(new ShiftPremiumPolicyShift(shift));
                for (int i = 0; i < 60; i++)
                {
                    ShiftPremiumPolicyDate policyDate = new ShiftPremiumPolicyDate();
                    policyDate.Date = Day1.AddDays(i);
                    policy.ShiftPremiumPolicyDates.Add(policyDate);
                }
                Assert.True(s.ShiftPremiumPolicyDataManager.SaveShiftPremiumPolicy(policy));
                // After the bulk save every child object holds a distinct non-zero ID, so the bulk
                // path also writes the generated keys back into the objects.
                Assert.Equal(52, policy.ShiftPremiumPolicyShifts.Select(x => x.ID).Where(x => x != 0).Distinct().Count());
                Assert.Equal(60, policy.ShiftPremiumPolicyDates.Select(x => x.ID).Where(x => x != 0).Distinct().Count());

                ShiftPremiumPolicy read = s.ShiftPremiumPolicyDataManager.ReadShiftPremiumPolicy(policy.ID);
                Assert.Equal(shifts.Select(x => x.ID).OrderBy(x => x), read.ShiftPremiumPolicyShifts.Select(x => x.Shift.ID).OrderBy(x => x));
                Assert.Equal(Enumerable.Range(0, 60).Select(i => Day1.AddDays(i)), read.ShiftPremiumPolicyDates.Select(x => x.Date).OrderBy(x => x));
                // The IDs held in memory after saving equal the IDs read back from storage, shift
                // row for shift row.
                Assert.Equal(policy.ShiftPremiumPolicyShifts.Select(x => x.ID).OrderBy(x => x), read.ShiftPremiumPolicyShifts.Select(x => x.ID).OrderBy(x => x));

                // the caller rebuilds the lists from new objects: two kept shifts, one kept and one new date
                int keptShiftRowID = read.ShiftPremiumPolicyShifts.Single(x => x.Shift.ID == shifts[5].ID).ID;
                int keptDateRowID = read.ShiftPremiumPolicyDates.Single(x => x.Date == Day1.AddDays(3)).ID;
                // A second, separate copy is read so that the rebuilt lists hold only new objects
                // with ID 0 and none of the objects read above.
                ShiftPremiumPolicy rebuilt = s.ShiftPremiumPolicyDataManager.ReadShiftPremiumPolicy(policy.ID);
                rebuilt.ShiftPremiumPolicyShifts.Clear();
                // Shift 5 is already stored for this policy and must be matched to its stored row;
                // shift 7 was stored too, so the rebuilt list keeps two of the 52 rows.
                rebuilt.ShiftPremiumPolicyShifts.Add(new ShiftPremiumPolicyShift(shifts[5]));
                rebuilt.ShiftPremiumPolicyShifts.Add(new ShiftPremiumPolicyShift(shifts[7]));
                rebuilt.ShiftPremiumPolicyDates.Clear();
                // The first of these dates is stored and must be matched to its row; the second,
                // 100 days out, is new and gets inserted.
                foreach (DateTime date in new[] { Day1.AddDays(3), Day1.AddDays(100) })
                {
                    ShiftPremiumPolicyDate policyDate = new ShiftPremiumPolicyDate();
                    policyDate.Date = date;
                    rebuilt.ShiftPremiumPolicyDates.Add(policyDate);
                }
                Assert.True(s.ShiftPremiumPolicyDataManager.SaveShiftPremiumPolicy(rebuilt));

                ShiftPremiumPolicy after = s.ShiftPremiumPolicyDataManager.ReadShiftPremiumPolicy(policy.ID);
                Assert.Equal(new[] { shifts[5].ID, shifts[7].ID }, after.ShiftPremiumPolicyShifts.Select(x => x.Shift.ID).OrderBy(x => x).ToArray());
                // The kept shift still has its original row ID, so it was matched by shift and not
                // duplicated.
                Assert.Equal(keptShiftRowID, after.ShiftPremiumPolicyShifts.Single(x => x.Shift.ID == shifts[5].ID).ID);
                Assert.Equal(new[] { Day1.AddDays(3), Day1.AddDays(100) }, after.ShiftPremiumPolicyDates.Select(x => x.Date).OrderBy(x => x).ToArray());
                Assert.Equal(keptDateRowID, after.ShiftPremiumPolicyDates.Single(x => x.Date == Day1.AddDays(3)).ID);
                // Counting straight from the table shows that the 50 shift rows and 58 date rows
                // missing from the rebuilt lists were deleted, leaving two of each.
                Assert.Equal(2, (int)DatabaseScalar("SELECT COUNT(*) FROM ShiftPremiumPolicyShift WHERE ShiftPremiumPolicyID = " + policy.ID));
                Assert.Equal(2, (int)DatabaseScalar("SELECT COUNT(*) FROM ShiftPremiumPolicyDate WHERE ShiftPremiumPolicyID = " + policy.ID));

                // a stored child row added to another saved policy becomes a new row of that policy
                ShiftPremiumPolicy other = new ShiftPremiumPolicy();
                other.Code = "PMOTHER";
                // The other policy is saved first so that it has an ID before children are added
                // to it.
                Assert.True(s.ShiftPremiumPolicyDataManager.SaveShiftPremiumPolicy(other));
                // These child objects already carry row IDs that belong to the first policy; the
                // checks that follow show the other policy gets new rows while the first policy
                // keeps its two.
                other.ShiftPremiumPolicyShifts.Add(after.ShiftPremiumPolicyShifts.Single(x => x.Shift.ID == shifts[7].ID));
                other.ShiftPremiumPolicyDates.Add(after.ShiftPremiumPolicyDates.Single(x => x.Date == Day1.AddDays(100)));
                Assert.True(s.ShiftPremiumPolicyDataManager.SaveShiftPremiumPolicy(other));
                Assert.Equal(new[] { Day1.AddDays(100) }, s.ShiftPremiumPolicyDataManager.ReadShiftPremiumPolicy(other.ID).ShiftPremiumPolicyDates.Select(x => x.Date).ToArray());
                // The first policy still has two dates after the second policy's save, so the
                // reused child object was copied into a new row, not moved.
                Assert.Equal(2, s.ShiftPremiumPolicyDataManager.ReadShiftPremiumPolicy(policy.ID).ShiftPremiumPolicyDates.Count);
                Assert.Equal(new[] { shifts[7].ID }, s.ShiftPremiumPolicyDataManager.ReadShiftPremiumPolicy(other.ID).ShiftPremiumPolicyShifts.Select(x => x.Shift.ID).ToArray());
                Assert.Equal(2, s.ShiftPremiumPolicyDataManager.ReadShiftPremiumPolicy(policy.ID).ShiftPremiumPolicyShifts.Count);

                // deleting by ID alone, with no children loaded, removes the stored children too
                ShiftPremiumPolicy byID = new ShiftPremiumPolicy(policy.ID);
                byID.MarkedForDeletion = true;
                Assert.True(s.ShiftPremiumPolicyDataManager.SaveShiftPremiumPolicy(byID));
                Assert.Equal(0, s.ShiftPremiumPolicyDataManager.ReadShiftPremiumPolicy(policy.ID).ID);
                // Direct counts confirm no orphan child rows are left for the deleted policy ID.
                Assert.Equal(0, (int)DatabaseScalar("SELECT COUNT(*) FROM ShiftPremiumPolicyShift WHERE ShiftPremiumPolicyID = " + policy.ID));
                Assert.Equal(0, (int)DatabaseScalar("SELECT COUNT(*) FROM ShiftPremiumPolicyDate WHERE ShiftPremiumPolicyID = " + policy.ID));
                // The shift row copied to the other policy survives, since it belongs to that
                // policy and not to the deleted one.
                Assert.Single(s.ShiftPremiumPolicyDataManager.ReadShiftPremiumPolicy(other.ID).ShiftPremiumPolicyShifts);
            }
        }

        // ---- job 4: the schedule ----

        [Fact]
        public void ShiftAssignments_SaveWithTasks_ReadRangeAndFilters_ChangeDelete_EmptyRange()
        {
            using (Session s = database.Open())
            {
                // Two shifts, two tasks, two employees and a reason definition give each
                // assignment different links to tell them apart in the reads.
                Location location = NewLocation(s, "SALOC");
                Shift early = NewShift(s, location, "SAEARLY", 6, 480);
                Shift late = NewShift(s, location, "SALATE", 14, 480);
                Task sweep = NewTask(s, "SASWEEP", 30);
                Task count = NewTask(s, "SACOUNT", 60);
                Employee ann = NewEmployee(s, "SAANN");
                Employee bob = NewEmployee(s, "SABOB");
                Definition overtime = NewDefinition(s, DefinitionCategory.CategoryEnum.AssignmentReason, "SA overtime");

                ShiftAssignment first = new ShiftAssignment();
                first.Shift = early;
                first.Employee = ann;
                first.Date = Day1;
                first.Notes = "first";
                // A TaskAssignment wraps a saved task and gets its own start time and duration for
                // this particular assignment.
                TaskAssignment firstSweep = new TaskAssignment(sweep);
                firstSweep.StartTime = new TimeSpan(7, 0, 0);
                firstSweep.Duration = 30;
                TaskAssignment firstCount = new TaskAssignment(count);
                firstCount.StartTime = new TimeSpan(9, 0, 0);
                firstCount.Duration = 60;
                firstCount.Notes = "aisle 4";
                first.TaskAssignments.Add(firstSweep);
                first.TaskAssignments.Add(firstCount);
                // One save writes the assignment row and both task rows.
                Assert.True(s.ShiftAssignmentDataManager.SaveShiftAssignment(first));

                ShiftAssignment second = new ShiftAssignment();
                second.Shift = late;
                second.Employee = bob;
                second.Date = Day1.AddDays(1);
                second.IsOnCall = true;
                second.AssignmentReason = overtime;
                // The adjusted values replace the shift's times for this assignment only; the
                // shift itself stays as saved.
                second.IsShiftAdjusted = true;
                second.AdjustedStartTime = new TimeSpan(15, 0, 0);
                second.AdjustedDuration = 420;
                second.AdjustedUnpaidDuration = 20;
                second.Skill = NewDefinition(s, DefinitionCategory.CategoryEnum.Skill, "SA forklift");
                TaskAssignment secondSweep = new TaskAssignment(sweep);
                secondSweep.StartTime = new TimeSpan(16, 0, 0);
                secondSweep.Duration = 15;
                second.TaskAssignments.Add(secondSweep);
                Assert.True(s.ShiftAssignmentDataManager.SaveShiftAssignment(second));

                ShiftAssignment third = new ShiftAssignment();
                third.Shift = late;
                third.Employee = ann;
                third.Date = Day1.AddDays(3);
                // An assignment with no tasks, three days after the first, marks the inclusive end
                // of the range read below.
                Assert.True(s.ShiftAssignmentDataManager.SaveShiftAssignment(third));
                // Distinct and the non-zero filter together prove that each of the three saves
                // produced its own key.
                Assert.Equal(3, new[] { first.ID, second.ID, third.ID }.Distinct().Count(x => x != 0));

                List<ShiftAssignment> all = s.ShiftAssignmentDataManager.ReadShiftAssignments(Day1, Day1.AddDays(3));
                // The IDs are compared in their read order without sorting, so the range read
                // returns these three in this order.
                Assert.Equal(new[] { first.ID, second.ID, third.ID }, all.Select(x => x.ID).ToArray());
                Assert.Equal(new object[] { early.ID, ann.ID, Day1, "first", false },
                    new object[] { all[0].Shift.ID, all[0].Employee.ID, all[0].Date, all[0].Notes, all[0].IsOnCall });
                // TimeSpan prints as hh:mm:ss, and a null Notes adds nothing to the string, which
                // leaves the trailing space in the first expected entry.
                Assert.Equal(new[] { sweep.ID + " 07:00:00 30 ", count.ID + " 09:00:00 60 aisle 4" },
                    all[0].TaskAssignments.OrderBy(x => x.StartTime).Select(x => x.Task.ID + " " + x.StartTime + " " + x.Duration + " " + x.Notes).ToArray());
                Assert.Equal(new object[] { true, overtime.ID, true, new TimeSpan(15, 0, 0), 420, 1 },
                    new object[] { all[1].IsOnCall, all[1].AssignmentReason.ID, all[1].IsShiftAdjusted, all[1].AdjustedStartTime, all[1].AdjustedDuration, all[1].TaskAssignments.Count });
                // The second assignment is on call, so its PaidDuration is 0 and its minutes go to
                // PaidOnCallDuration: 420 adjusted minutes minus 20 unpaid gives 400.
                Assert.Equal(new object[] { "SA forklift", 20, 0, 400 }, new object[] { all[1].Skill.Description, all[1].AdjustedUnpaidDuration, all[1].PaidDuration, all[1].PaidOnCallDuration });
                Assert.Empty(all[2].TaskAssignments);
                Assert.Equal(0, s.ShiftAssignmentDataManager.ReadShiftAssignment(99999).ID);
                // A missing assignment comes back with ID 0 and an empty, non-null task list.
                Assert.Empty(s.ShiftAssignmentDataManager.ReadShiftAssignment(99999).TaskAssignments);

                // the range is inclusive at both ends and stops there
                Assert.Equal(new[] { second.ID }, s.ShiftAssignmentDataManager.ReadShiftAssignments(Day1.AddDays(1), Day1.AddDays(2)).Select(x => x.ID).ToArray());
                Assert.Empty(s.ShiftAssignmentDataManager.ReadShiftAssignments(Day1.AddDays(10), Day1.AddDays(20)));

                // filters and shared dictionaries
                Dictionary<int, Shift> shifts = s.ShiftDataManager.ReadShiftDictionary();
                Dictionary<int, Employee> employees = s.EmployeeDataManager.ReadEmployeeDictionary();
                Dictionary<int, Task> tasks = s.TaskDataManager.ReadTaskDictionary();
                // Employee ID first, then shift ID; 0 for the shift leaves that filter off, and
                // the next reads use 0 for the employee in the same way.
                List<ShiftAssignment> anns = s.ShiftAssignmentDataManager.ReadShiftAssignments(Day1, Day1.AddDays(3), ann.ID, 0, shifts, employees, tasks);
                Assert.Equal(new[] { first.ID, third.ID }, anns.Select(x => x.ID).ToArray());
                // Assert.Same proves the assignment's employee, shift and task are the very
                // objects in the dictionaries passed in.
                Assert.Same(employees[ann.ID], anns[0].Employee);
                Assert.Same(shifts[early.ID], anns[0].Shift);
                Assert.Same(tasks[sweep.ID], anns[0].TaskAssignments.Single(x => x.Task.ID == sweep.ID).Task);
                // Null dictionaries are accepted, and the read then loads the linked rows itself.
                Assert.Equal(new[] { second.ID, third.ID }, s.ShiftAssignmentDataManager.ReadShiftAssignments(Day1, Day1.AddDays(3), 0, late.ID, null, null, null).Select(x => x.ID).ToArray());
                Assert.Equal(new[] { third.ID }, s.ShiftAssignmentDataManager.ReadShiftAssignments(Day1, Day1.AddDays(3), ann.ID, late.ID, null, null, null).Select(x => x.ID).ToArray());
                Assert.Equal(3, s.ShiftAssignmentDataManager.ReadShiftAssignments(Day1, Day1.AddDays(3), shifts, employees, tasks).Count);

                // This read leaves out the task rows; with false all three assignments come back,
                // still linked to their shifts.
                List<ShiftAssignment> noChildren = s.ShiftAssignmentDataManager.ReadShiftAssignmentsNoChildren(Day1, Day1.AddDays(3), false);
                Assert.Equal(new[] { first.ID, second.ID, third.ID }, noChildren.Select(x => x.ID).OrderBy(x => x).ToArray());
                Assert.All(noChildren, x => Assert.Empty(x.TaskAssignments));
                Assert.Equal(late.ID, noChildren.Single(x => x.ID == second.ID).Shift.ID);
                // With the flag set to true only the second assignment is returned.
                Assert.Equal(new[] { second.ID }, s.ShiftAssignmentDataManager.ReadShiftAssignmentsNoChildren(Day1, Day1.AddDays(3), true).Select(x => x.ID).ToArray());

                // change: move the first to another day, drop one task, change the other, add one
                ShiftAssignment read = s.ShiftAssignmentDataManager.ReadShiftAssignment(first.ID);
                Assert.Equal(2, read.TaskAssignments.Count);
                read.Date = Day1.AddDays(2);
                read.Employee = bob;
                // Marking one task row for deletion and then saving the parent removes that row,
                // while the other task is updated and the new one inserted in the same save.
                read.TaskAssignments.Single(x => x.Task.ID == sweep.ID).MarkedForDeletion = true;
                read.TaskAssignments.Single(x => x.Task.ID == count.ID).Duration = 90;
                TaskAssignment extra = new TaskAssignment(sweep);
                extra.StartTime = new TimeSpan(12, 0, 0);
                extra.Duration = 10;
                read.TaskAssignments.Add(extra);
                Assert.True(s.ShiftAssignmentDataManager.SaveShiftAssignment(read));

                ShiftAssignment changed = s.ShiftAssignmentDataManager.ReadShiftAssignment(first.ID);
                Assert.Equal(new object[] { Day1.AddDays(2), bob.ID }, new object[] { changed.Date, changed.Employee.ID });
                // After the save the sweep at 07:00 is gone, the count now lasts 90 minutes, and
                // the new 10 minute sweep is present; sorting by start time fixes the order.
                Assert.Equal(new[] { count.ID + " 90", sweep.ID + " 10" }, changed.TaskAssignments.OrderBy(x => x.StartTime).Select(x => x.Task.ID + " " + x.Duration).ToArray());
                // the tasks moved with the shift: the range read finds them on the new day only
                Assert.Empty(s.ShiftAssignmentDataManager.ReadShiftAssignments(Day1, Day1));
                // Both remaining task rows come back under the single assignment now found on its
                // new day.
                Assert.Equal(2, s.ShiftAssignmentDataManager.ReadShiftAssignments(Day1.AddDays(2), Day1.AddDays(2)).Single().TaskAssignments.Count);

                // delete: the assignment and its tasks go
                changed.MarkedForDeletion = true;
                // Deleting the assignment also deletes its task rows; the direct count on the
                // table confirms none remain for its ID.
                Assert.True(s.ShiftAssignmentDataManager.SaveShiftAssignment(changed));
                Assert.Equal(new[] { second.ID, third.ID }, s.ShiftAssignmentDataManager.ReadShiftAssignments(Day1, Day1.AddDays(3)).Select(x => x.ID).ToArray());
                Assert.Equal(0, (int)DatabaseScalar("SELECT COUNT(*) FROM TaskAssignment WHERE ShiftAssignmentID = " + first.ID));
            }
        }

        // Callers pass DateTime.MinValue / MaxValue for an open-ended range: the driver clamps them
        // to SQL Server's datetime range, so every range read still finds all rows.
        [Fact]
        public void RangeReads_OpenEndedBounds_FindEverything()
        {
            using (Session s = database.Open())
            {
                // Every kind of row with a range read is saved on the same far date, so each read
                // with open bounds has one known row to find.
                Location location = NewLocation(s, "OELOC");
                Shift shift = NewShift(s, location, "OESHIFT", 8, 480);
                Task task = NewTask(s, "OETASK", 30);
                Employee employee = NewEmployee(s, "OEEMP");
                Definition position = NewDefinition(s, DefinitionCategory.CategoryEnum.Position, "OE porter");
                // A date decades ahead sits well outside the other tests' dates, so each read is
                // checked for its one row through its employee or shift filter.
                DateTime far = new DateTime(2090, 6, 30);

                ShiftAssignment assignment = new ShiftAssignment();
                assignment.Shift = shift;
                assignment.Employee = employee;
                assignment.Date = far;
                // A task with only its defaults, so the range read has one child row to bring
                // back.
                assignment.TaskAssignments.Add(new TaskAssignment(task));
                Assert.True(s.ShiftAssignmentDataManager.SaveShiftAssignment(assignment));
                OpenShiftAssignment open = new OpenShiftAssignment();
                open.Shift = shift;
                open.Position = position;
                open.Date = far;
                // One bid, so the open-shift range read has child rows to load as well.
                open.OpenShiftAssignmentBids.Add(new OpenShiftAssignmentBid(employee));
                Assert.True(s.OpenShiftAssignmentDataManager.SaveOpenShiftAssignment(open));
                ShiftRequirement requirement = new ShiftRequirement();
                requirement.Shift = shift;
                requirement.Date = far;
                requirement.RequiredCount = 2;
                Assert.True(s.ShiftRequirementDataManager.SaveShiftRequirement(requirement));

                // The employee filter narrows the open-ended read to this test's single
                // assignment, and its task row comes with it.
                ShiftAssignment readAssignment = s.ShiftAssignmentDataManager.ReadShiftAssignments(DateTime.MinValue, DateTime.MaxValue, employee.ID, 0, null, null, null).Single();
                Assert.Equal(new[] { task.ID }, readAssignment.TaskAssignments.Select(x => x.Task.ID).ToArray());
                // The read without children takes a bool and no employee filter, so the result is
                // filtered in memory by employee here.
                Assert.Equal(new[] { assignment.ID }, s.ShiftAssignmentDataManager.ReadShiftAssignmentsNoChildren(DateTime.MinValue, DateTime.MaxValue, false).Where(x => x.Employee.ID == employee.ID).Select(x => x.ID).ToArray());
                // Filtered by shift ID, the open-ended read returns this test's single open shift
                // together with its bid.
                OpenShiftAssignment readOpen = s.OpenShiftAssignmentDataManager.ReadOpenShiftAssignments(DateTime.MinValue, DateTime.MaxValue, shift.ID, null, null).Single();
                Assert.Equal(new[] { employee.ID }, readOpen.OpenShiftAssignmentBids.Select(x => x.Employee.ID).ToArray());
                // The requirement read takes the shift ID as its last argument and no dictionary
                // here.
                Assert.Equal(new[] { requirement.ID }, s.ShiftRequirementDataManager.ReadShiftRequirements(DateTime.MinValue, DateTime.MaxValue, null, shift.ID).Select(x => x.ID).ToArray());
            }
        }

        // The times and pay minutes of an assignment come from its shift unless the assignment is
        // adjusted; on-call minutes are counted apart; an open shift closes when enough approved
        // bids are in and none is pending.
        [Fact]
        public void ScheduleRules_TimesFromShiftOrAdjustment_OnCallApart_OpenShiftClosing()
        {
            using (Session s = database.Open())
            {
                Location location = NewLocation(s, "RULOC");
                // The shift starts at 01:00 and runs 480 minutes with 30 unpaid, with an
                // association offset of minus 120 minutes, so the derived values can be worked out
                // by hand.
                Shift night = new Shift();
                night.Code = "RUNIGHT";
                night.Location = location;
                night.StartTime = new TimeSpan(1, 0, 0);
                night.Duration = 480;
                night.UnpaidDuration = 30;
                night.AssociationDateOffset = -120;
                Assert.True(s.ShiftDataManager.SaveShift(night));
                Employee ann = NewEmployee(s, "RUANN");
                Employee bob = NewEmployee(s, "RUBOB");
                DateTime day = new DateTime(2026, 5, 4);

                ShiftAssignment plain = new ShiftAssignment();
                plain.Shift = night;
                plain.Employee = ann;
                plain.Date = day;
                Assert.True(s.ShiftAssignmentDataManager.SaveShiftAssignment(plain));
                // The adjusted assignment keeps the shift's start time but changes the length and
                // unpaid minutes and is on call, so only some adjusted flags should turn true.
                ShiftAssignment adjusted = new ShiftAssignment();
                adjusted.Shift = night;
                adjusted.Employee = bob;
                adjusted.Date = day;
                adjusted.IsOnCall = true;
                adjusted.IsShiftAdjusted = true;
                adjusted.AdjustedStartTime = new TimeSpan(1, 0, 0);
                adjusted.AdjustedDuration = 600;
                adjusted.AdjustedUnpaidDuration = 60;
                Assert.True(s.ShiftAssignmentDataManager.SaveShiftAssignment(adjusted));

                // Passing only the shift dictionary exercises the mixed case where shifts are
                // shared and employees and tasks are loaded by the read.
                List<ShiftAssignment> read = s.ShiftAssignmentDataManager.ReadShiftAssignments(day, day, 0, night.ID, s.ShiftDataManager.ReadShiftDictionary(), null, null);
                ShiftAssignment p = read.Single(x => x.ID == plain.ID), a = read.Single(x => x.ID == adjusted.ID);
                // Plain: 01:00 plus 480 minutes ends at 09:00; paid is 480 minus 30, which is 450;
                // no adjusted flag is set; the expected association date is the day before,
                // matching the 01:00 start moved back by the 120 minute offset.
                Assert.Equal(new object[] { new TimeSpan(1, 0, 0), new TimeSpan(9, 0, 0), 480, 450, 0, false, false, false, day.AddDays(-1) },
                    new object[] { p.StartTime, p.EndTime, p.Duration, p.PaidDuration, p.PaidOnCallDuration, p.IsShiftAdjustedStartTime, p.IsShiftAdjustedEndTime, p.IsShiftAdjustedPaidDuration, p.AssociationDate });
                // Adjusted: 01:00 plus 600 minutes ends at 11:00; being on call, paid is 0 and
                // paid on call is 600 minus 60, which is 540. The start equals the shift's own
                // 01:00, so only the end and paid-duration flags are true.
                Assert.Equal(new object[] { new TimeSpan(1, 0, 0), new TimeSpan(11, 0, 0), 600, 60, 0, 540, false, true, true },
                    new object[] { a.StartTime, a.EndTime, a.Duration, a.UnpaidDuration, a.PaidDuration, a.PaidOnCallDuration, a.IsShiftAdjustedStartTime, a.IsShiftAdjustedEndTime, a.IsShiftAdjustedPaidDuration });

                OpenShiftAssignment open = new OpenShiftAssignment();
                open.Shift = night;
                open.Position = NewDefinition(s, DefinitionCategory.CategoryEnum.Position, "RU guard");
                open.Date = day;
                // A fractional required count of 1.9 with one approved bid leaves 0 still needed,
                // so the fraction does not add another place.
                open.RequiredCount = 1.9;
                open.OpenShiftAssignmentBids.Add(new OpenShiftAssignmentBid(ann));
                open.OpenShiftAssignmentBids.Add(new OpenShiftAssignmentBid(bob));
                // The first bid, for the first employee, is approved; the second stays at the
                // default status, which the checks show to be Pending.
                open.OpenShiftAssignmentBids[0].Status = OpenShiftAssignmentBid.StatusEnum.Approved;
                Assert.True(s.OpenShiftAssignmentDataManager.SaveOpenShiftAssignment(open));
                OpenShiftAssignment pending = s.OpenShiftAssignmentDataManager.ReadOpenShiftAssignment(open.ID);
                // Nothing is still needed, there are two bids and one of them is pending, so the
                // open shift is not yet closed.
                Assert.Equal(new object[] { 0, 2, 1, false }, new object[] { pending.CalculateStillNeededCount(), pending.CalculateBidCount(), pending.CalculateBidCount(OpenShiftAssignmentBid.StatusEnum.Pending), pending.CalculateIsClosed() });
                // FindEmployeeBid finds a bid by employee ID; rejecting the pending bid leaves no
                // pending bids, so after saving the open shift reads as closed.
                pending.FindEmployeeBid(bob.ID).Status = OpenShiftAssignmentBid.StatusEnum.Rejected;
                Assert.True(s.OpenShiftAssignmentDataManager.SaveOpenShiftAssignment(pending));
                Assert.True(s.OpenShiftAssignmentDataManager.ReadOpenShiftAssignment(open.ID).CalculateIsClosed());
                // An employee with no bid gives null from FindEmployeeBid, unlike the data reads,
                // which return ID 0.
                Assert.Null(pending.FindEmployeeBid(99999));
            }
        }

        // ---- job 5: open shifts with bids ----

        [Fact]
        public void OpenShifts_SaveWithBids_ReadByDatesShiftEmployee_ChangeDelete()
        {
            using (Session s = database.Open())
            {
                Location location = NewLocation(s, "OSLOC");
                Shift early = NewShift(s, location, "OSEARLY", 6, 480);
                Shift late = NewShift(s, location, "OSLATE", 14, 480);
                Employee ann = NewEmployee(s, "OSANN");
                Employee bob = NewEmployee(s, "OSBOB");
                Employee cat = NewEmployee(s, "OSCAT");
                Definition nurse = NewDefinition(s, DefinitionCategory.CategoryEnum.Position, "OS nurse");

                // The first open shift needs two people and gets two bids, one of them approved.
                OpenShiftAssignment first = new OpenShiftAssignment();
                first.Shift = early;
                first.Position = nurse;
                first.Date = Day1;
                first.RequiredCount = 2;
                first.Notes = "ward 3";
                first.OpenShiftAssignmentBids.Add(new OpenShiftAssignmentBid(ann));
                first.OpenShiftAssignmentBids.Add(new OpenShiftAssignmentBid(bob));
                // Bids are set through the list index; index 1 is the bid added second, so only
                // bob's bid is approved.
                first.OpenShiftAssignmentBids[1].Status = OpenShiftAssignmentBid.StatusEnum.Approved;
                Assert.True(s.OpenShiftAssignmentDataManager.SaveOpenShiftAssignment(first));

                OpenShiftAssignment second = new OpenShiftAssignment();
                second.Shift = late;
                second.Position = nurse;
                second.Date = Day1.AddDays(2);
                second.RequiredCount = 1;
                // The second open shift sets every optional field, so the read-back checks that
                // the whole row round-trips.
                second.IsActive = false;
                second.IsOnCall = true;
                second.Skill = NewDefinition(s, DefinitionCategory.CategoryEnum.Skill, "OS triage");
                second.AssignmentReason = NewDefinition(s, DefinitionCategory.CategoryEnum.AssignmentReason, "OS cover");
                second.IsShiftAdjusted = true;
                second.AdjustedStartTime = new TimeSpan(13, 30, 0);
                second.AdjustedDuration = 300;
                second.AdjustedUnpaidDuration = 15;
                second.OpenShiftAssignmentBids.Add(new OpenShiftAssignmentBid(ann));
                second.OpenShiftAssignmentBids[0].Notes = "can do";
                Assert.True(s.OpenShiftAssignmentDataManager.SaveOpenShiftAssignment(second));

                List<OpenShiftAssignment> all = s.OpenShiftAssignmentDataManager.ReadOpenShiftAssignments(Day1, Day1.AddDays(2));
                Assert.Equal(new[] { first.ID, second.ID }, all.Select(x => x.ID).ToArray());
                // RequiredCount is a double, so the expected value is written as 2.0 to compare as
                // the same type.
                Assert.Equal(new object[] { early.ID, nurse.ID, 2.0, "ward 3", true },
                    new object[] { all[0].Shift.ID, all[0].Position.ID, all[0].RequiredCount, all[0].Notes, all[0].IsActive });
                Assert.Equal(new[] { ann.ID + " Pending", bob.ID + " Approved" },
                    all[0].OpenShiftAssignmentBids.Select(x => x.Employee.ID + " " + x.Status).OrderBy(x => x).ToArray());
                // 2 required minus 1 approved bid leaves 1 still needed.
                Assert.Equal(1, all[0].CalculateStillNeededCount());
                Assert.Equal(new[] { ann.ID + " can do" }, all[1].OpenShiftAssignmentBids.Select(x => x.Employee.ID + " " + x.Notes).ToArray());
                Assert.Equal(new object[] { false, true, "OS triage", "OS cover", true, new TimeSpan(13, 30, 0), 300, 15 },
                    new object[] { all[1].IsActive, all[1].IsOnCall, all[1].Skill.Description, all[1].AssignmentReason.Description, all[1].IsShiftAdjusted, all[1].AdjustedStartTime, all[1].AdjustedDuration, all[1].AdjustedUnpaidDuration });
                Assert.Equal(0, s.OpenShiftAssignmentDataManager.ReadOpenShiftAssignment(99999).ID);
                Assert.Empty(s.OpenShiftAssignmentDataManager.ReadOpenShiftAssignments(Day1.AddDays(3), Day1.AddDays(9)));

                Dictionary<int, Shift> shifts = s.ShiftDataManager.ReadShiftDictionary();
                Dictionary<int, Employee> employees = s.EmployeeDataManager.ReadEmployeeDictionary();
                // The shift filter comes before the shared dictionaries; the returned open shift
                // and its bid's employee are the dictionary instances.
                List<OpenShiftAssignment> lates = s.OpenShiftAssignmentDataManager.ReadOpenShiftAssignments(Day1, Day1.AddDays(2), late.ID, shifts, employees);
                Assert.Equal(new[] { second.ID }, lates.Select(x => x.ID).ToArray());
                Assert.Same(shifts[late.ID], lates[0].Shift);
                Assert.Same(employees[ann.ID], lates[0].OpenShiftAssignmentBids[0].Employee);
                Assert.Equal(2, s.OpenShiftAssignmentDataManager.ReadOpenShiftAssignments(Day1, Day1.AddDays(2), shifts, employees).Count);

                // This overload filters by employee ID: it returns the open shifts that employee
                // has bid on.
                Assert.Equal(new[] { first.ID, second.ID }, s.OpenShiftAssignmentDataManager.ReadOpenShiftAssignments(ann.ID, null, null).Select(x => x.ID).ToArray());
                List<OpenShiftAssignment> bobs = s.OpenShiftAssignmentDataManager.ReadOpenShiftAssignments(bob.ID, shifts, employees);
                Assert.Equal(new[] { first.ID }, bobs.Select(x => x.ID).ToArray());
                // Filtering by bidder still loads every bid of the open shift, not just that
                // employee's.
                Assert.Equal(2, bobs[0].OpenShiftAssignmentBids.Count);
                Assert.Empty(s.OpenShiftAssignmentDataManager.ReadOpenShiftAssignments(cat.ID, null, null));

                // change: reject ann, drop bob, add cat, move the day
                OpenShiftAssignment read = s.OpenShiftAssignmentDataManager.ReadOpenShiftAssignment(first.ID);
                Assert.Equal(2, read.OpenShiftAssignmentBids.Count);
                read.Date = Day1.AddDays(1);
                read.RequiredCount = 3;
                // One bid is changed, one marked for deletion and one added, and all three are
                // written by the single save of the parent.
                read.FindEmployeeBid(ann.ID).Status = OpenShiftAssignmentBid.StatusEnum.Rejected;
                read.FindEmployeeBid(bob.ID).MarkedForDeletion = true;
                read.OpenShiftAssignmentBids.Add(new OpenShiftAssignmentBid(cat));
                Assert.True(s.OpenShiftAssignmentDataManager.SaveOpenShiftAssignment(read));

                OpenShiftAssignment changed = s.OpenShiftAssignmentDataManager.ReadOpenShiftAssignment(first.ID);
                Assert.Equal(new object[] { Day1.AddDays(1), 3.0 }, new object[] { changed.Date, changed.RequiredCount });
                Assert.Equal(new[] { ann.ID + " Rejected", cat.ID + " Pending" },
                    changed.OpenShiftAssignmentBids.Select(x => x.Employee.ID + " " + x.Status).OrderBy(x => x).ToArray());
                Assert.Equal(2, s.OpenShiftAssignmentDataManager.ReadOpenShiftAssignments(Day1.AddDays(1), Day1.AddDays(1)).Single().OpenShiftAssignmentBids.Count);
                // With bob's bid deleted, reading by his employee ID finds nothing.
                Assert.Empty(s.OpenShiftAssignmentDataManager.ReadOpenShiftAssignments(bob.ID, null, null));

                // delete with its bids
                changed.MarkedForDeletion = true;
                // Deleting the open shift removes its bids too: ann's bid on it no longer makes it
                // show in her employee read.
                Assert.True(s.OpenShiftAssignmentDataManager.SaveOpenShiftAssignment(changed));
                Assert.Equal(new[] { second.ID }, s.OpenShiftAssignmentDataManager.ReadOpenShiftAssignments(Day1, Day1.AddDays(2)).Select(x => x.ID).ToArray());
                Assert.Equal(new[] { second.ID }, s.OpenShiftAssignmentDataManager.ReadOpenShiftAssignments(ann.ID, null, null).Select(x => x.ID).ToArray());
            }
        }

        // ---- job 6: staffing requirements ----

        [Fact]
        public void ShiftRequirements_SaveReadRangeAndShift_ChangeDelete()
        {
            using (Session s = database.Open())
            {
                Location location = NewLocation(s, "SRLOC");
                Shift early = NewShift(s, location, "SREARLY", 6, 480);
                Shift late = NewShift(s, location, "SRLATE", 14, 480);
                Definition cook = NewDefinition(s, DefinitionCategory.CategoryEnum.Position, "SR cook");

                // Only index 1 uses the late shift; dates step one day each, counts are 1.5, 2.5
                // and 3.5, and notes are req0 to req2, so each row is easy to tell apart.
                ShiftRequirement[] made = new ShiftRequirement[3];
                for (int i = 0; i < 3; i++)
                {
                    made[i] = new ShiftRequirement();
                    made[i].Shift = i == 1 ? late : early;
                    made[i].Date = Day1.AddDays(i);
                    made[i].RequiredCount = 1.5 + i;
                    made[i].Notes = "req" + i;
                    Assert.True(s.ShiftRequirementDataManager.SaveShiftRequirement(made[i]));
                }
                // Position, skill and reason are added after the first save, so this second save
                // has to update an existing row.
                made[0].Position = cook;
                made[0].Skill = NewDefinition(s, DefinitionCategory.CategoryEnum.Skill, "SR grill");
                made[0].AssignmentReason = NewDefinition(s, DefinitionCategory.CategoryEnum.AssignmentReason, "SR rush");
                Assert.True(s.ShiftRequirementDataManager.SaveShiftRequirement(made[0]));

                ShiftRequirement read = s.ShiftRequirementDataManager.ReadShiftRequirement(made[0].ID);
                Assert.Equal(new object[] { early.ID, cook.ID, Day1, 1.5, "req0" },
                    new object[] { read.Shift.ID, read.Position.ID, read.Date, read.RequiredCount, read.Notes });
                Assert.Equal(new[] { "SR grill", "SR rush" }, new[] { read.Skill.Description, read.AssignmentReason.Description });
                Assert.Equal(new[] { "req0", "req1", "req2" }, s.ShiftRequirementDataManager.ReadShiftRequirements(Day1, Day1.AddDays(2)).Select(x => x.Notes).OrderBy(x => x).ToArray());
                // The range is inclusive: from one day to five days after the base date it finds
                // req1 and req2 and not req0.
                Assert.Equal(new[] { "req1", "req2" }, s.ShiftRequirementDataManager.ReadShiftRequirements(Day1.AddDays(1), Day1.AddDays(5)).Select(x => x.Notes).OrderBy(x => x).ToArray());
                Assert.Empty(s.ShiftRequirementDataManager.ReadShiftRequirements(Day1.AddDays(-5), Day1.AddDays(-1)));
                Dictionary<int, Shift> shifts = s.ShiftDataManager.ReadShiftDictionary();
                // The shift ID filter comes last here; it keeps the two early-shift rows, req0 and
                // req2.
                List<ShiftRequirement> earlies = s.ShiftRequirementDataManager.ReadShiftRequirements(Day1, Day1.AddDays(2), shifts, early.ID);
                Assert.Equal(new[] { "req0", "req2" }, earlies.Select(x => x.Notes).OrderBy(x => x).ToArray());
                // The shift on each returned requirement is the instance from the dictionary
                // passed in, not a fresh copy.
                Assert.Same(shifts[early.ID], earlies[0].Shift);
                Assert.Equal(3, s.ShiftRequirementDataManager.ReadShiftRequirements(Day1, Day1.AddDays(2), shifts).Count);

                // The update changes both the count and the linked shift; the read-back shows 4.0
                // and the late shift.
                read.RequiredCount = 4;
                read.Shift = late;
                Assert.True(s.ShiftRequirementDataManager.SaveShiftRequirement(read));
                ShiftRequirement changed = s.ShiftRequirementDataManager.ReadShiftRequirement(made[0].ID);
                Assert.Equal(new object[] { 4.0, late.ID }, new object[] { changed.RequiredCount, changed.Shift.ID });

                made[2].MarkedForDeletion = true;
                // After the delete the range read keeps req0 and req1, and looking up the deleted
                // ID gives ID 0.
                Assert.True(s.ShiftRequirementDataManager.SaveShiftRequirement(made[2]));
                Assert.Equal(new[] { "req0", "req1" }, s.ShiftRequirementDataManager.ReadShiftRequirements(Day1, Day1.AddDays(2)).Select(x => x.Notes).OrderBy(x => x).ToArray());
                Assert.Equal(0, s.ShiftRequirementDataManager.ReadShiftRequirement(made[2].ID).ID);
            }
        }

        /// <summary>
        /// Runs a single scalar query on its own connection outside the Session, so a count comes
        /// straight from the tables rather than from any SDK read or cache.
        /// </summary>
        private object DatabaseScalar(string sql)
        {
            using (System.Data.SqlClient.SqlConnection connection = new System.Data.SqlClient.SqlConnection(database.ConnectionString))
            {
                connection.Open();
                // COUNT(*) comes back as an int inside an object, which is why callers cast the
                // result to int.
                return new System.Data.SqlClient.SqlCommand(sql, connection).ExecuteScalar();
            }
        }
    }
}

namespace Scheduling.SDK.Tests
{
    // Own database: this class breaks a table on purpose.
    public class ScheduleRollbackTests : IClassFixture<DatabaseFixture>
    {
        /// <summary>
        /// Fixture given to this class only, apart from the instance used by ScheduleTests.
        /// </summary>
        private readonly DatabaseFixture database;

        /// <summary>
        /// xUnit injects this class's own fixture instance for each test.
        /// </summary>
        public ScheduleRollbackTests(DatabaseFixture database)
        {
            this.database = database;
        }

        // A shift assignment and its tasks are saved all or nothing: when the task rows cannot be
        // written the save reports false and the assignment row is rolled back too.
        [Fact]
        public void SaveShiftAssignment_TaskRowsFail_ReportsFalseAndLeavesNoAssignment()
        {
            // The supporting rows are saved first, while every table is still present, so only the
            // assignment save meets the missing table.
            using (Session s = database.Open())
            {
                Location location = new Location();
                location.Code = "RBLOC";
                Assert.True(s.LocationDataManager.SaveLocation(location));
                Shift shift = new Shift();
                shift.Code = "RBSHIFT";
                shift.Location = location;
                Assert.True(s.ShiftDataManager.SaveShift(shift));
                Task task = new Task();
                task.Code = "RBTASK";
                Assert.True(s.TaskDataManager.SaveTask(task));
                Employee employee = new Employee();
                employee.Code = "RBEMP";
                employee.Name = "Roll Back";
                Assert.True(s.EmployeeDataManager.SaveEmployee(employee));

                // Dropping the task assignment table makes writing the task rows fail after the
                // assignment row has been inserted.
                DatabaseFixture.Execute(database.ConnectionString, "DROP TABLE [TaskAssignment]");

                ShiftAssignment assignment = new ShiftAssignment();
                assignment.Shift = shift;
                assignment.Employee = employee;
                assignment.Date = new DateTime(2026, 4, 1);
                assignment.TaskAssignments.Add(new TaskAssignment(task));
                // Save reports the failure by returning false rather than throwing.
                Assert.False(s.ShiftAssignmentDataManager.SaveShiftAssignment(assignment));
                // A read without children does not touch the dropped table, and its empty result
                // over the whole year shows the inserted assignment row was rolled back.
                Assert.Empty(s.ShiftAssignmentDataManager.ReadShiftAssignmentsNoChildren(new DateTime(2026, 1, 1), new DateTime(2026, 12, 31), false));
            }
        }
    }
}
