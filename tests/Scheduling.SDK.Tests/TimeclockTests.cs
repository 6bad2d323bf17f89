/*
 * Tests punch, time-off reason, time-off schedule, time-off request and report-template
 * persistence against the shared fixture database, along with Punch and time-off calculations that
 * need no database. Most tests save through a data manager, read back by ID, date range, filter
 * arguments or dictionary, then change rows and delete them with MarkedForDeletion. DeleteLog then
 * checks which primary keys were logged as deletes in DatabaseUpdateLog. Employees and shifts are
 * mostly passed as bare IDs through new Employee(id) and new Shift(id). The location-filter test
 * inserts Shift and EmployeeLocation rows with raw SQL and sets the static Sql filter, resetting
 * it in a finally. The cache test saves from a second thread and waits past the update-time poll.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedulePremium.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.EmployeeInfo;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ReportInfo;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo;
using Xunit;

namespace Scheduling.SDK.Tests
{
    public class TimeclockTests : IClassFixture<DatabaseFixture>
    {
        private readonly DatabaseFixture database;

        public TimeclockTests(DatabaseFixture database)
        {
            this.database = database;
        }

        /// <summary>The delete records the persistence classes leave in DatabaseUpdateLog for a table.</summary>
        private List<int> DeleteLog(string table)
        {
            List<int> keys = new List<int>();
            using (SqlConnection c = new SqlConnection(database.ConnectionString))
            {
                c.Open();
                // Ordering by log ID returns keys in the order the deletes were logged; for
                // example, the punch test expects c's punch-in entry before its punch-out entry.
                SqlCommand cmd = new SqlCommand("SELECT PrimaryKey FROM DatabaseUpdateLog WHERE IsDeleteAction = 1 AND TableName = @t ORDER BY ID", c);
                cmd.Parameters.AddWithValue("@t", table);
                using (SqlDataReader r = cmd.ExecuteReader())
                    while (r.Read()) keys.Add(r.GetInt32(0));
            }
            return keys;
        }

        /// <summary>
        /// Reads the category, appends one Definition per name with the same text as Description
        /// and ShortDescription, and saves the whole category. The added objects are returned so
        /// callers can use the IDs the save gives them.
        /// </summary>
        private static Definition[] Definitions(Session s, DefinitionCategory.CategoryEnum category, params string[] names)
        {
            DefinitionCategory dc = s.DefinitionDataManager.ReadDefinitionCategory(category);
            Definition[] added = names.Select(n => new Definition { Description = n, ShortDescription = n }).ToArray();
            dc.Definitions.AddRange(added);
            Assert.True(s.DefinitionDataManager.SaveDefinitionCategory(dc));
            return added;
        }

        /// <summary>
        /// The device identifier is "dev-" plus the notes, so "in" gives "dev-in"; each entry can
        /// be told apart after a read. Latitude and longitude are fixed non-zero values so their
        /// read-back is meaningful.
        /// </summary>
        private static PunchEntry Entry(PunchEntry.Type type, DateTime at, string notes)
        {
            return new PunchEntry { PunchType = type, PunchDate = at, Notes = notes, DeviceIdentifier = "dev-" + notes, DeviceLatitude = 1.5, DeviceLongitude = -2.25 };
        }

        /// <summary>
        /// Every punch gets a 9:00 snapshot start and a 480 snapshot duration; entries are added in
        /// the order given, not sorted by time.
        /// </summary>
        private static Punch NewPunch(int shiftID, int employeeID, DateTime date, params PunchEntry[] entries)
        {
            Punch punch = new Punch(new Shift(shiftID), new Employee(employeeID));
            punch.SnapshotAssignmentDate = date;
            punch.SnapshotAssignmentStartTime = new TimeSpan(9, 0, 0);
            punch.SnapshotAssignmentDuration = 480;
            punch.PunchEntries.AddRange(entries);
            return punch;
        }

        [Fact]
        public void Punches_SaveWithEntries_ReadBackByRangeAndFilters_ChangeAndDelete()
        {
            // d1 and d2 are consecutive days and d3 is a week after d1, so a d1 to d2 read must
            // leave out c.
            DateTime d1 = new DateTime(2026, 3, 2), d2 = new DateTime(2026, 3, 3), d3 = new DateTime(2026, 3, 9);
            using (Session s = database.Open())
            {
                PunchDataManager pm = s.PunchDataManager;
                Definition late = Definitions(s, DefinitionCategory.CategoryEnum.PunchReason, "Late")[0];
                // a's punch-out is added before its punch-in, so PunchEntries[1] is the punch-in,
                // and the check ordered by entry ID later reads "out" then "in".
                Punch a = NewPunch(7, 101, d1, Entry(PunchEntry.Type.PunchOut, d1.AddHours(17), "out"), Entry(PunchEntry.Type.PunchIn, d1.AddHours(9), "in"));
                a.PunchEntries[1].PunchReason = late;
                a.PunchEntries[1].IsAdjusted = true;
                Punch b = NewPunch(8, 102, d2, Entry(PunchEntry.Type.PunchIn, d2.AddHours(8), "b-in"));
                Punch c = NewPunch(7, 102, d3, Entry(PunchEntry.Type.PunchIn, d3.AddHours(6), "c-in"), Entry(PunchEntry.Type.PunchOut, d3.AddHours(8).AddMinutes(30), "c-out"));
                Assert.True(pm.SavePunch(a));
                Assert.True(pm.SavePunch(b));
                Assert.True(pm.SavePunch(c));
                // IDs rise in save order, which the ordered ID comparisons below depend on.
                Assert.True(a.ID > 0 && b.ID > a.ID && c.ID > b.ID);
                // Saving a punch writes its new ID into every entry's PunchID.
                Assert.All(a.PunchEntries, e => Assert.Equal(a.ID, e.PunchID));

                // The date range includes both ends: d1 to d2 returns a and b.
                List<Punch> week = pm.ReadPunches(d1, d2);
                Assert.Equal(new[] { a.ID, b.ID }, week.Select(p => p.ID));
                Punch ra = week[0];
                Assert.Equal(7, ra.Shift.ID);
                Assert.Equal(101, ra.Employee.ID);
                Assert.Equal(d1, ra.SnapshotAssignmentDate);
                Assert.Equal(new TimeSpan(9, 0, 0), ra.SnapshotAssignmentStartTime);
                Assert.Equal(480, ra.SnapshotAssignmentDuration);
                // Rows fresh from the database are not dirty.
                Assert.False(ra.IsDirty);
                Assert.Equal(new[] { "out", "in" }, ra.PunchEntries.OrderBy(e => e.ID).Select(e => e.Notes));
                PunchEntry rin = ra.FindPunchEntry(PunchEntry.Type.PunchIn);
                Assert.Equal(d1.AddHours(9), rin.PunchDate);
                Assert.Equal("dev-in", rin.DeviceIdentifier);
                Assert.Equal(1.5, rin.DeviceLatitude);
                Assert.Equal(-2.25, rin.DeviceLongitude);
                // The entry's DateOffset is expected to equal the offset DateRange computes for
                // the punch day d1.
                Assert.Equal(new object[] { "Late", true, DateRange.DateToDaysOffset(d1), a.ID }, new object[] { rin.PunchReason.Description, rin.IsAdjusted, rin.DateOffset, rin.PunchID });
                Assert.False(ra.FindPunchEntry(PunchEntry.Type.PunchOut).IsAdjusted);
                // a runs from 9:00 in to 17:00 out, which is 480 minutes.
                Assert.Equal(480, ra.CalculateWorkDuration());
                Assert.Equal("out", ra.FindLastPunchEntry().Notes);
                // b has a punch-in with no punch-out, so it contributes no minutes.
                Assert.Equal(0, week[1].CalculateWorkDuration());

                // Employee 102 with shift 0 returns b on shift 8 and c on shift 7, so 0 means no
                // shift filter; adding shift 7 leaves only c.
                Assert.Equal(new[] { b.ID, c.ID }, pm.ReadPunches(d1, d3, 102, 0, null, null).Select(p => p.ID));
                Assert.Equal(new[] { c.ID }, pm.ReadPunches(d1, d3, 102, 7, null, null).Select(p => p.ID));
                Dictionary<int, Shift> shifts = new Dictionary<int, Shift> { { 8, new Shift(8) { Code = "S8" } } };
                // With a shift dictionary supplied, the punch's Shift is the very instance from
                // the dictionary, not a copy.
                Punch rb = pm.ReadPunches(d1, d3, shifts, null).Single(p => p.ID == b.ID);
                Assert.Same(shifts[8], rb.Shift);
                Dictionary<int, Employee> employees = new Dictionary<int, Employee> { { 101, new Employee(101) } };
                Assert.Same(employees[101], pm.ReadPunches(d1, d1, null, employees).Single().Employee);
                // The range from d2 plus one to d3 minus one falls between the saved punches, so
                // it is empty.
                Assert.Empty(pm.ReadPunches(d2.AddDays(1), d3.AddDays(-1)));
                // A punch that was never saved but is marked for deletion still saves with true,
                // and neither it nor its entry gets an ID.
                Punch unsaved = NewPunch(9, 109, d2.AddDays(2), Entry(PunchEntry.Type.PunchIn, d2.AddDays(2), "never"));
                unsaved.MarkedForDeletion = true;
                Assert.True(pm.SavePunch(unsaved));
                Assert.Equal(new[] { 0, 0 }, new[] { unsaved.ID, unsaved.PunchEntries[0].ID });

                // change: move b to d3 and add a punch out, change c's punch out, delete c's punch in
                Punch eb = pm.ReadPunch(b.ID);
                // Reading by ID returns b with its single entry.
                Assert.Equal(new[] { "b-in" }, eb.PunchEntries.Select(e => e.Notes));
                eb.PunchEntries.Add(Entry(PunchEntry.Type.PunchOut, d2.AddHours(12), "b-out"));
                eb.SnapshotAssignmentDuration = 240;
                eb.SnapshotAssignmentDate = d3;
                Assert.True(pm.SavePunch(eb));
                Punch ec = pm.ReadPunch(c.ID);
                // The entry IDs are kept before the deletes so they can be compared with the
                // delete log.
                int cIn = ec.FindPunchEntry(PunchEntry.Type.PunchIn).ID, cOut = ec.FindPunchEntry(PunchEntry.Type.PunchOut).ID;
                ec.FindPunchEntry(PunchEntry.Type.PunchIn).MarkedForDeletion = true;
                ec.FindPunchEntry(PunchEntry.Type.PunchOut).Notes = "late";
                Assert.True(pm.SavePunch(ec));

                Punch rb2 = pm.ReadPunch(b.ID);
                Assert.Equal(240, rb2.SnapshotAssignmentDuration);
                // The new b-out at 12:00 closes the 8:00 b-in, which gives 240 minutes.
                Assert.Equal(240, rb2.CalculateWorkDuration());
                Assert.Equal(new[] { "b-in", "b-out" }, pm.ReadPunches(d3, d3).Single(p => p.ID == b.ID).PunchEntries.OrderBy(e => e.ID).Select(e => e.Notes));
                // Moving b's snapshot date to d3 takes it out of the d1 to d2 range.
                Assert.Equal(new[] { a.ID }, pm.ReadPunches(d1, d2).Select(p => p.ID));
                Punch rc2 = pm.ReadPunch(c.ID);
                Assert.Equal(new[] { "late" }, rc2.PunchEntries.Select(e => e.Notes));
                // FindPunchEntry returns null when no entry of that type is left.
                Assert.Null(rc2.FindPunchEntry(PunchEntry.Type.PunchIn));

                // deleting a punch deletes its entries
                rc2.MarkedForDeletion = true;
                Assert.True(pm.SavePunch(rc2));
                // Deleting the punch removes c from later range reads as well.
                Assert.Equal(new[] { a.ID, b.ID }, pm.ReadPunches(d1, d3).Select(p => p.ID));
                Assert.Equal(0, pm.ReadPunch(c.ID).ID);
                // cIn was logged when it was deleted by itself, and cOut when the whole punch was
                // deleted, so the log lists them in that order.
                Assert.Equal(new[] { cIn, cOut }, DeleteLog("PunchEntry"));
                Assert.Equal(new[] { c.ID }, DeleteLog("Punch"));
            }
        }

        /// <summary>
        /// Every reason gets the same two color values; the tests only check that they are stored
        /// and read back.
        /// </summary>
        private static TimeOffReason Reason(string code, int order, bool paid, int allDay)
        {
            return new TimeOffReason { Code = code, Description = code + " desc", IsActive = true, DisplayOrder = order, IsPaid = paid, AllDayDuration = allDay, ForegroundColorValue = 0x112233, BackgroundColorValue = 0x445566 };
        }

        [Fact]
        public void TimeOffReasons_SaveReadByIdCodeAllDictionary_ChangeAndDelete()
        {
            using (Session s = database.Open())
            {
                TimeOffReasonDataManager rm = s.TimeOffReasonDataManager;
                // The shared database may already hold reasons from other tests, so counts are
                // checked relative to this starting number.
                int before = rm.ReadTimeOffReasons().Count;
                TimeOffReason vac = Reason("VAC", 1, true, 480), sick = Reason("SICK", 2, false, 450), jury = Reason("JURY", 3, true, 420);
                Assert.True(rm.SaveTimeOffReason(vac));
                Assert.True(rm.SaveTimeOffReason(sick));
                Assert.True(rm.SaveTimeOffReason(jury));

                TimeOffReason r = rm.ReadTimeOffReason(sick.ID);
                Assert.Equal(new object[] { "SICK", "SICK desc", true, 2, false, 450, 0x112233, 0x445566 },
                    new object[] { r.Code, r.Description, r.IsActive, r.DisplayOrder, r.IsPaid, r.AllDayDuration, r.ForegroundColorValue, r.BackgroundColorValue });
                Assert.False(r.IsDirty);
                // Looking up a code ignores case here: "vac" finds VAC.
                Assert.Equal(vac.ID, rm.ReadTimeOffReason("vac").ID);
                // A missing code or ID returns an empty reason with ID 0.
                Assert.Equal(0, rm.ReadTimeOffReason("NONE").ID);
                Assert.Equal(0, rm.ReadTimeOffReason(999).ID);

                Dictionary<int, TimeOffReason> all = rm.ReadTimeOffReasonDictionary();
                Assert.Equal(before + 3, all.Count);
                Assert.Equal("JURY", all[jury.ID].Code);

                // Non-ASCII characters are used so the read-back shows the text round-trips
                // unchanged.
                r.Description = "Sick leave – Zoë ☕";
                r.IsPaid = true;
                Assert.True(rm.SaveTimeOffReason(r));
                jury.MarkedForDeletion = true;
                Assert.True(rm.SaveTimeOffReason(jury));

                TimeOffReason r2 = rm.ReadTimeOffReason("SICK");
                Assert.Equal("Sick leave – Zoë ☕", r2.Description);
                Assert.True(r2.IsPaid);
                // After the delete the total is two above the start: VAC and SICK remain.
                Assert.Equal(before + 2, rm.ReadTimeOffReasons().Count);
                Assert.False(rm.ReadTimeOffReasonDictionary().ContainsKey(jury.ID));
                Assert.Equal(0, rm.ReadTimeOffReason("JURY").ID);
                Assert.Equal(new[] { jury.ID }, DeleteLog("TimeOffReason"));
            }
        }

        [Fact]
        public void TimeOffSchedules_SaveReadByRangeAndFilters_ChangeAndDelete()
        {
            // d1 and d2 are consecutive and d3 is two weeks after d1, so d1 to d2 covers a and b
            // only.
            DateTime d1 = new DateTime(2026, 4, 6), d2 = new DateTime(2026, 4, 7), d3 = new DateTime(2026, 4, 20);
            using (Session s = database.Open())
            {
                TimeOffReason vac = Reason("TVAC", 1, true, 480), sick = Reason("TSICK", 2, false, 450);
                Assert.True(s.TimeOffReasonDataManager.SaveTimeOffReason(vac));
                Assert.True(s.TimeOffReasonDataManager.SaveTimeOffReason(sick));
                TimeOffScheduleDataManager sm = s.TimeOffScheduleDataManager;

                // With only a Date set, the schedule is all-day.
                TimeOffSchedule a = new TimeOffSchedule(new Employee(201), vac) { Date = d1, Notes = "a" };
                TimeOffSchedule b = new TimeOffSchedule(new Employee(202), sick) { Date = d2, StartTime = new TimeSpan(13, 30, 0), Duration = 150, Notes = "b" };
                TimeOffSchedule c = new TimeOffSchedule(new Employee(202), vac) { Date = d3, Notes = "c" };
                Assert.True(sm.SaveTimeOffSchedule(a));
                Assert.True(sm.SaveTimeOffSchedule(b));
                Assert.True(sm.SaveTimeOffSchedule(c));

                List<TimeOffSchedule> first = sm.ReadTimeOffSchedules(d1, d2);
                Assert.Equal(new[] { "a", "b" }, first.Select(t => t.Notes));
                // An all-day entry takes its effective length from the reason's AllDayDuration,
                // which is 480 for TVAC.
                Assert.True(first[0].IsAllDay);
                Assert.Equal(480, first[0].EffectiveDuration);
                TimeOffSchedule rb = first[1];
                // The end time is start plus duration: 13:30 plus 150 minutes gives 16:00.
                Assert.Equal(new object[] { 202, d2, new TimeSpan(13, 30, 0), 150, sick.ID, new TimeSpan(16, 0, 0), false },
                    new object[] { rb.Employee.ID, rb.Date, rb.StartTime, rb.Duration, rb.TimeOffReason.ID, rb.EndTime, rb.IsDirty });

                // A reason ID of 0 applies no reason filter, so employee 202 gets both b and c;
                // passing vac's ID leaves only c.
                Assert.Equal(new[] { "b", "c" }, sm.ReadTimeOffSchedules(d1, d3, 202, 0, null, null).Select(t => t.Notes));
                Assert.Equal(new[] { "c" }, sm.ReadTimeOffSchedules(d1, d3, 202, vac.ID, null, null).Select(t => t.Notes));
                Dictionary<int, TimeOffReason> reasons = s.TimeOffReasonDataManager.ReadTimeOffReasonDictionary();
                // The reason dictionary overload hands back the same TimeOffReason instance; Last
                // is c, which uses vac.
                Assert.Same(reasons[vac.ID], sm.ReadTimeOffSchedules(d1, d3, reasons, null).Last().TimeOffReason);
                Assert.Empty(sm.ReadTimeOffSchedules(d3.AddDays(1), d3.AddDays(9)));

                TimeOffSchedule eb = sm.ReadTimeOffSchedule(b.ID);
                Assert.Equal("TSICK", eb.TimeOffReason.Code);
                // Turning b into all-day switches its effective length to the sick reason's
                // AllDayDuration, 450.
                eb.IsAllDay = true;
                eb.Notes = "b2";
                Assert.True(sm.SaveTimeOffSchedule(eb));
                c.MarkedForDeletion = true;
                Assert.True(sm.SaveTimeOffSchedule(c));

                TimeOffSchedule rb2 = sm.ReadTimeOffSchedule(b.ID);
                Assert.Equal("b2", rb2.Notes);
                Assert.True(rb2.IsAllDay);
                Assert.Equal(450, rb2.EffectiveDuration);
                Assert.Equal(new[] { "a", "b2" }, sm.ReadTimeOffSchedules(d1, d3).Select(t => t.Notes));
                Assert.Equal(0, sm.ReadTimeOffSchedule(c.ID).ID);
                // Only c was deleted, so only its key appears in the TimeOffSchedule delete log.
                Assert.Equal(new[] { c.ID }, DeleteLog("TimeOffSchedule"));
            }
        }

        [Fact]
        public void TimeOffRequests_SaveReadByDatesEmployeeReason_ChangeAndDelete()
        {
            DateTime d1 = new DateTime(2026, 5, 4), d2 = new DateTime(2026, 5, 5), d3 = new DateTime(2026, 6, 1);
            using (Session s = database.Open())
            {
                TimeOffReason vac = Reason("RVAC", 1, true, 480), sick = Reason("RSICK", 2, false, 450);
                Assert.True(s.TimeOffReasonDataManager.SaveTimeOffReason(vac));
                Assert.True(s.TimeOffReasonDataManager.SaveTimeOffReason(sick));
                TimeOffRequestDataManager qm = s.TimeOffRequestDataManager;

                TimeOffRequest a = new TimeOffRequest(new Employee(301), vac) { Date = d1, Notes = "a" };
                // Status is set only on b and c; a is left at its default.
                TimeOffRequest b = new TimeOffRequest(new Employee(302), sick) { Date = d2, StartTime = new TimeSpan(10, 0, 0), Duration = 120, Notes = "b", Status = TimeOffRequest.StatusEnum.Approved };
                TimeOffRequest c = new TimeOffRequest(new Employee(302), vac) { Date = d3, Notes = "c", Status = TimeOffRequest.StatusEnum.Rejected };
                Assert.True(qm.SaveTimeOffRequest(a));
                Assert.True(qm.SaveTimeOffRequest(b));
                Assert.True(qm.SaveTimeOffRequest(c));

                List<TimeOffRequest> first = qm.ReadTimeOffRequests(d1, d2);
                Assert.Equal(new[] { "a", "b" }, first.Select(t => t.Notes));
                // A request saved without a status reads back as Pending.
                Assert.Equal(TimeOffRequest.StatusEnum.Pending, first[0].Status);
                TimeOffRequest rb = first[1];
                Assert.Equal(new object[] { 302, TimeOffRequest.StatusEnum.Approved, d2, new TimeSpan(10, 0, 0), 120, sick.ID, false },
                    new object[] { rb.Employee.ID, rb.Status, rb.Date, rb.StartTime, rb.Duration, rb.TimeOffReason.ID, rb.IsDirty });

                // Filtering by employee 302 and vac leaves only c.
                Assert.Equal(new[] { "c" }, qm.ReadTimeOffRequests(d1, d3, 302, vac.ID, null, null).Select(t => t.Notes));
                // The employee-only overload has no date range and returns every request of that
                // employee, here b and c.
                Assert.Equal(new[] { "b", "c" }, qm.ReadTimeOffRequests(302, null, null).Select(t => t.Notes));
                Dictionary<int, Employee> employees = new Dictionary<int, Employee> { { 302, new Employee(302) { Name = "Pat" } } };
                // Given an employee dictionary, each request's Employee is the dictionary's
                // instance.
                Assert.All(qm.ReadTimeOffRequests(302, null, employees), t => Assert.Same(employees[302], t.Employee));
                Assert.Empty(qm.ReadTimeOffRequests(999, null, null));

                TimeOffRequest eb = qm.ReadTimeOffRequest(b.ID);
                Assert.Equal("RSICK", eb.TimeOffReason.Code);
                eb.Status = TimeOffRequest.StatusEnum.Rejected;
                eb.Notes = "b2";
                Assert.True(qm.SaveTimeOffRequest(eb));
                a.MarkedForDeletion = true;
                Assert.True(qm.SaveTimeOffRequest(a));

                TimeOffRequest rb2 = qm.ReadTimeOffRequest(b.ID);
                Assert.Equal(TimeOffRequest.StatusEnum.Rejected, rb2.Status);
                Assert.Equal("b2", rb2.Notes);
                // With a deleted, a full range read returns only the changed b and c.
                Assert.Equal(new[] { "b2", "c" }, qm.ReadTimeOffRequests(d1, d3).Select(t => t.Notes));
                Assert.Equal(0, qm.ReadTimeOffRequest(a.ID).ID);
                Assert.Equal(new[] { a.ID }, DeleteLog("TimeOffRequest"));
            }
        }

        [Fact]
        public void ReportTemplates_SaveReadAllDictionaryById_ChangeAndDelete()
        {
            using (Session s = database.Open())
            {
                ReportDataManager rm = s.ReportDataManager;
                int before = rm.ReadReportTemplates().Count;
                Definition[] types = Definitions(s, DefinitionCategory.CategoryEnum.TemplateType, "Schedule", "Roster");
                // FileData mixes several scripts so the read-back checks that text is stored
                // unchanged; IsActive is left at its default.
                ReportTemplate x = new ReportTemplate(types[0]) { Name = "Weekly", Description = "Week view", IsDefault = true, FileData = "<x>Zoë ☕ 日本</x>", DefaultFileData = "<dx/>" };
                // y is inactive and carries a 5000-character FileData, checked intact through the
                // dictionary read.
                ReportTemplate y = new ReportTemplate(types[1]) { Name = "Daily", Description = "Day view", IsActive = false, FileData = new string('z', 5000) };
                Assert.True(rm.SaveReportTemplate(x));
                Assert.True(rm.SaveReportTemplate(y));

                ReportTemplate rx = rm.ReadReportTemplate(x.ID);
                // x never set IsActive, yet it reads back true, so new templates default to
                // active.
                Assert.Equal(new object[] { "Weekly", "Week view", types[0].ID, true, true, "<x>Zoë ☕ 日本</x>", "<dx/>", false },
                    new object[] { rx.Name, rx.Description, rx.TemplateType.ID, rx.IsActive, rx.IsDefault, rx.FileData, rx.DefaultFileData, rx.IsDirty });
                Dictionary<int, ReportTemplate> all = rm.ReadReportTemplateDictionary();
                Assert.Equal(before + 2, all.Count);
                Assert.Equal(new string('z', 5000), all[y.ID].FileData);
                Assert.False(all[y.ID].IsActive);
                Assert.Equal("Roster", all[y.ID].TemplateType.Description);
                Assert.Equal(0, rm.ReadReportTemplate(999).ID);

                rx.Name = "Weekly 2";
                rx.FileData = "<x2/>";
                Assert.True(rm.SaveReportTemplate(rx));
                y.MarkedForDeletion = true;
                Assert.True(rm.SaveReportTemplate(y));

                ReportTemplate rx2 = rm.ReadReportTemplate(x.ID);
                Assert.Equal("Weekly 2", rx2.Name);
                Assert.Equal("<x2/>", rx2.FileData);
                // Deleting y leaves one template above the starting count.
                Assert.Equal(before + 1, rm.ReadReportTemplates().Count);
                Assert.False(rm.ReadReportTemplateDictionary().ContainsKey(y.ID));
                Assert.Equal(new[] { y.ID }, DeleteLog("ReportTemplate"));
            }
        }

        [Fact]
        public void Punch_WorkDuration_PairsInWithNextOut_SkipsDeleted_FiltersAndForcesPunchOut()
        {
            DateTime d = new DateTime(2026, 7, 1);
            // Entries are deliberately out of time order: stray-out 12:30, in-again 8:30, lastOut
            // 17:15, in1 8:00, out1 12:00, in2 13:00, and out2-deleted 17:00.
            PunchEntry lastOut = Entry(PunchEntry.Type.PunchOut, d.AddHours(17.25), "out3");
            Punch p = NewPunch(1, 1, d,
                Entry(PunchEntry.Type.PunchOut, d.AddHours(12.5), "stray-out"),
                Entry(PunchEntry.Type.PunchIn, d.AddHours(8.5), "in-again"),
                lastOut,
                Entry(PunchEntry.Type.PunchIn, d.AddHours(8), "in1"),
                Entry(PunchEntry.Type.PunchOut, d.AddHours(12), "out1"),
                Entry(PunchEntry.Type.PunchIn, d.AddHours(13), "in2"),
                Entry(PunchEntry.Type.PunchOut, d.AddHours(17), "out2-deleted"));
            // Index 6 is out2-deleted, so the 17:00 punch-out is skipped and in2 pairs with
            // lastOut at 17:15.
            p.PunchEntries[6].MarkedForDeletion = true;

            // 8:00-12:00 (second punch in and lone punch out ignored) + 13:00-17:15
            Assert.Equal(240 + 255, p.CalculateWorkDuration());
            List<DateRange> ranges = new List<DateRange>();
            // The 11:00 to 14:00 window clips the pairs to 11:00 to 12:00 and 13:00 to 14:00, 60
            // minutes each, and the clipped spans are added to ranges.
            Assert.Equal(60 + 60, p.CalculateWorkDuration(ranges, d.AddHours(11), d.AddHours(14)));
            Assert.Equal(new[] { d.AddHours(11), d.AddHours(12), d.AddHours(13), d.AddHours(14) },
                ranges.SelectMany(r => new[] { r.StartDate, r.EndDate }));
            // The window 12:00 to 13:00 is the lunch gap, so no minutes are counted.
            Assert.Equal(0, p.CalculateWorkDuration(d.AddHours(12), d.AddHours(13)));
            // FindPunchEntry returns the first match in list order: stray-out at 12:30, not the
            // earlier out1 at 12:00.
            Assert.Equal("stray-out", p.FindPunchEntry(PunchEntry.Type.PunchOut).Notes);
            // FindLastPunchEntry picks the latest time among entries not marked for deletion;
            // lastOut at 17:15 wins although it is not last in the list.
            Assert.Same(lastOut, p.FindLastPunchEntry());
            // The last entry is a punch-out, so the punch counts as punched out.
            Assert.True(p.IsPunchedOut);

            // with the last punch out gone the second pair is open: a forced punch out at 16:00 closes it
            lastOut.MarkedForDeletion = true;
            // Only the 8:00 to 12:00 pair still closes, giving 240 minutes.
            Assert.Equal(240, p.CalculateWorkDuration());
            // A forced punch-out at 16:00 closes in2 from 13:00, adding 180 minutes.
            Assert.Equal(240 + 180, p.CalculateWorkDuration(d.AddHours(16)));
            // With both 17:xx punch-outs marked, the latest remaining entry is in2 at 13:00.
            Assert.Equal("in2", p.FindLastPunchEntry().Notes);
            Assert.False(p.IsPunchedOut);
            // Marked entries stay in the list until a save; all seven are still present.
            Assert.Equal(7, p.PunchEntries.Count);
        }

        [Fact]
        public void TimeOff_OvernightAndAllDaySpans_SurviveSaveAndRead()
        {
            DateTime d = new DateTime(2026, 8, 3);
            using (Session s = database.Open())
            {
                // The reason's all-day length is 465 minutes, which the effective durations below
                // report.
                TimeOffReason reason = Reason("SPAN", 1, true, 465);
                Assert.True(s.TimeOffReasonDataManager.SaveTimeOffReason(reason));

                TimeOffSchedule sched = new TimeOffSchedule(new Employee(401), reason) { Date = d };
                TimeOffRequest req = new TimeOffRequest(new Employee(401), reason) { Date = d };
                Assert.True(sched.IsAllDay && req.IsAllDay);
                // An all-day entry has Duration 1440, a full day in minutes, while
                // EffectiveDuration comes from the reason: 465.
                Assert.Equal(new[] { 1440, 465, 1440, 465 }, new[] { sched.Duration, sched.EffectiveDuration, req.Duration, req.EffectiveDuration });
                sched.StartTime = req.StartTime = new TimeSpan(22, 0, 0);
                // The end is before the start, so the span runs overnight: 22:00 to midnight is
                // 120 minutes, plus 6:15 is 375, giving 495. The EndTime reads back as one day and
                // 6:15.
                sched.EndTime = req.EndTime = new TimeSpan(6, 15, 0);
                Assert.True(s.TimeOffScheduleDataManager.SaveTimeOffSchedule(sched));
                Assert.True(s.TimeOffRequestDataManager.SaveTimeOffRequest(req));

                TimeOffSchedule rs = s.TimeOffScheduleDataManager.ReadTimeOffSchedule(sched.ID);
                TimeOffRequest rq = s.TimeOffRequestDataManager.ReadTimeOffRequest(req.ID);
                Assert.Equal(new object[] { new TimeSpan(22, 0, 0), 495, new TimeSpan(1, 6, 15, 0), false, 495 },
                    new object[] { rs.StartTime, rs.Duration, rs.EndTime, rs.IsAllDay, rs.EffectiveDuration });
                Assert.Equal(new object[] { new TimeSpan(22, 0, 0), 495, new TimeSpan(1, 6, 15, 0), false, 495 },
                    new object[] { rq.StartTime, rq.Duration, rq.EndTime, rq.IsAllDay, rq.EffectiveDuration });

                rs.IsAllDay = true;
                rq.IsAllDay = true;
                Assert.True(s.TimeOffScheduleDataManager.SaveTimeOffSchedule(rs));
                Assert.True(s.TimeOffRequestDataManager.SaveTimeOffRequest(rq));
                rs = s.TimeOffScheduleDataManager.ReadTimeOffSchedule(sched.ID);
                rq = s.TimeOffRequestDataManager.ReadTimeOffRequest(req.ID);
                // Setting all-day again resets the start to midnight and Duration to 1440 after
                // the save and read.
                Assert.Equal(new object[] { TimeSpan.Zero, 1440, true, 465 }, new object[] { rs.StartTime, rs.Duration, rs.IsAllDay, rs.EffectiveDuration });
                Assert.Equal(new object[] { TimeSpan.Zero, 1440, true, 465 }, new object[] { rq.StartTime, rq.Duration, rq.IsAllDay, rq.EffectiveDuration });

                rq.IsAllDay = false;
                // Clearing all-day on the request gives an 8:00 start and 540 minutes, as the test
                // expects.
                Assert.Equal(new object[] { new TimeSpan(8, 0, 0), 540 }, new object[] { rq.StartTime, rq.Duration });
            }
        }

        [Fact]
        public void LocationFilter_LimitsPunchesAndTimeOffSchedulesToEmployeesAndShiftsOfTheLocations()
        {
            DateTime d = new DateTime(2026, 9, 7);
            using (SqlConnection c = new SqlConnection(database.ConnectionString))
            {
                c.Open();
                // Shift L1 is at location 1 and L2 at location 2. Employee 501 is at location 1,
                // 502 at 2, 503 at both, and 504 has no location row.
                new SqlCommand("INSERT INTO Shift (Code, LocationID, ApplicableDayMask, IsActive, GeoFenceLatitude, GeoFenceLongitude, GeoFenceRadius) VALUES ('L1', 1, 127, 1, 0, 0, 0); " +
                    "INSERT INTO Shift (Code, LocationID, ApplicableDayMask, IsActive, GeoFenceLatitude, GeoFenceLongitude, GeoFenceRadius) VALUES ('L2', 2, 127, 1, 0, 0, 0); " +
                    "INSERT INTO EmployeeLocation (EmployeeID, LocationID, IsHome) VALUES (501, 1, 1); INSERT INTO EmployeeLocation (EmployeeID, LocationID, IsHome) VALUES (502, 2, 1); " +
                    "INSERT INTO EmployeeLocation (EmployeeID, LocationID, IsHome) VALUES (503, 1, 1); INSERT INTO EmployeeLocation (EmployeeID, LocationID, IsHome) VALUES (503, 2, 0)", c).ExecuteNonQuery();
            }
            using (Session s = database.Open())
            {
                int l1 = s.ShiftDataManager.ReadShifts().Single(x => x.Code == "L1").ID, l2 = s.ShiftDataManager.ReadShifts().Single(x => x.Code == "L2").ID;
                TimeOffReason reason = Reason("LOC", 1, true, 480);
                Assert.True(s.TimeOffReasonDataManager.SaveTimeOffReason(reason));
                // The pairs are (L1,501), (L2,502), (L1,503), (L1,502), (L2,503) and (L1,504), so
                // each mix of shift location and employee location is present.
                Punch[] punches = { NewPunch(l1, 501, d), NewPunch(l2, 502, d), NewPunch(l1, 503, d), NewPunch(l1, 502, d), NewPunch(l2, 503, d), NewPunch(l1, 504, d) };
                foreach (Punch p in punches)
                {
                    p.PunchEntries.Add(Entry(PunchEntry.Type.PunchIn, d.AddHours(9), "e" + p.Employee.ID));
                    Assert.True(s.PunchDataManager.SavePunch(p));
                }
                foreach (int employeeID in new[] { 501, 502, 503, 504 })
                    Assert.True(s.TimeOffScheduleDataManager.SaveTimeOffSchedule(new TimeOffSchedule(new Employee(employeeID), reason) { Date = d.AddDays(1) }));

                try
                {
                    TORSATRA.SqlDriver.SDK.Sql.SetFilteredLocationIDs(new List<int> { 1 });
                    List<Punch> read = s.PunchDataManager.ReadPunches(d, d).OrderBy(p => p.ID).ToList();
                    // With the filter at location 1, only punches whose shift and employee both
                    // belong to it pass: [3] (L1 with 502) and [5] (L1 with 504) are dropped, as
                    // are the L2 punches.
                    Assert.Equal(new[] { punches[0].ID, punches[2].ID }, read.Select(p => p.ID));
                    Assert.Equal(new[] { "e501", "e503" }, read.Select(p => p.PunchEntries.Single().Notes));
                    // Time-off schedules have no shift, so only the employee's locations count:
                    // 501 and 503.
                    Assert.Equal(new[] { 501, 503 }, s.TimeOffScheduleDataManager.ReadTimeOffSchedules(d, d.AddDays(1)).Select(t => t.Employee.ID).OrderBy(x => x));
                    // a table alias written without AS replaces the subquery's own alias
                    using (SqlConnection c = new SqlConnection(database.ConnectionString))
                    {
                        c.Open();
                        // This command goes straight through Sql.CreateCommand rather than a data
                        // manager and still returns only punches[0] and punches[2] from the
                        // filtered set.
                        TORSATRA.SqlDriver.SDK.CommandWrapper command = TORSATRA.SqlDriver.SDK.Sql.CreateCommand("SELECT p.ID FROM Punch p WHERE p.ID >= @ID ORDER BY p.ID", c);
                        command.AddParameter("@ID", System.Data.SqlDbType.Int).Value = punches[0].ID;
                        System.Data.DataTable aliased = TORSATRA.SqlDriver.SDK.Sql.GetSingleTable(TORSATRA.SqlDriver.SDK.Sql.ExecuteDataSetWithException(command));
                        Assert.Equal(new[] { punches[0].ID, punches[2].ID }, aliased.Rows.Cast<System.Data.DataRow>().Select(r => Convert.ToInt32(r[0])));
                    }

                    TORSATRA.SqlDriver.SDK.Sql.SetFilteredLocationIDs(new List<int> { 1, 2 });
                    // With both locations in the filter, only punch [5] is excluded, because 504
                    // has no location.
                    Assert.Equal(new[] { 501, 502, 503, 502, 503 }, s.PunchDataManager.ReadPunches(d, d).OrderBy(p => p.ID).Select(p => p.Employee.ID));
                    Assert.Equal(new[] { 501, 502, 503 }, s.TimeOffScheduleDataManager.ReadTimeOffSchedules(d, d.AddDays(1)).Select(t => t.Employee.ID).OrderBy(x => x));
                }
                finally
                {
                    TORSATRA.SqlDriver.SDK.Sql.SetFilteredLocationIDs(null);
                }
                // After the filter is cleared, all six punches on day d are read again.
                Assert.Equal(6, s.PunchDataManager.ReadPunches(d, d).Count);
            }
        }

        [Fact]
        public void CachedReasonsAndTemplates_PickUpChangesSavedOnAnotherThread()
        {
            using (Session s = database.Open())
            {
                TimeOffReason keep = Reason("CKEEP", 1, true, 480), gone = Reason("CGONE", 2, true, 480);
                Assert.True(s.TimeOffReasonDataManager.SaveTimeOffReason(keep));
                Assert.True(s.TimeOffReasonDataManager.SaveTimeOffReason(gone));
                ReportTemplate template = new ReportTemplate(Definitions(s, DefinitionCategory.CategoryEnum.TemplateType, "Cached")[0]) { Name = "Cached", Description = "c" };
                Assert.True(s.ReportDataManager.SaveReportTemplate(template));
                // fill this thread's caches
                Assert.Equal("CKEEP desc", s.TimeOffReasonDataManager.ReadTimeOffReason(keep.ID).Description);
                Assert.True(s.TimeOffReasonDataManager.ReadTimeOffReasonDictionary().ContainsKey(gone.ID));
                Assert.Equal("Cached", s.ReportDataManager.ReadReportTemplate(template.ID).Name);

                Exception failure = null;
                // The changes are made on another thread with its own session, so any cached
                // values in session s can only pick them up through the database.
                System.Threading.Thread other = new System.Threading.Thread(() =>
                {
                    try
                    {
                        using (Session t = database.Open())
                        {
                            TimeOffReason r = t.TimeOffReasonDataManager.ReadTimeOffReason(keep.ID);
                            r.Description = "changed elsewhere";
                            Assert.True(t.TimeOffReasonDataManager.SaveTimeOffReason(r));
                            TimeOffReason g = t.TimeOffReasonDataManager.ReadTimeOffReason(gone.ID);
                            g.MarkedForDeletion = true;
                            Assert.True(t.TimeOffReasonDataManager.SaveTimeOffReason(g));
                            ReportTemplate rt = t.ReportDataManager.ReadReportTemplate(template.ID);
                            rt.Name = "Renamed";
                            Assert.True(t.ReportDataManager.SaveReportTemplate(rt));
                        }
                    }
                    catch (Exception e) { failure = e; }
                });
                other.Start();
                // Join makes sure every save on the other thread has finished before the waiting
                // starts.
                other.Join();
                // An assertion failing inside the thread is caught there; checking failure here
                // makes it fail the test.
                Assert.Null(failure);

                // the update-time log is polled at most every 3 seconds
                System.Threading.Thread.Sleep(3200);
                // After the wait, the first session shows the changed description, the deleted
                // reason is gone from the dictionary and from code lookup, and the template shows
                // its new name.
                Assert.Equal("changed elsewhere", s.TimeOffReasonDataManager.ReadTimeOffReason(keep.ID).Description);
                Assert.False(s.TimeOffReasonDataManager.ReadTimeOffReasonDictionary().ContainsKey(gone.ID));
                Assert.Equal(0, s.TimeOffReasonDataManager.ReadTimeOffReason("CGONE").ID);
                Assert.Equal("Renamed", s.ReportDataManager.ReadReportTemplate(template.ID).Name);
            }
        }
    }
}
