/*
 * Integration tests that save employees, locations, definition categories, pictures and
 * availability through the SDK data managers, then read them back from the fixture's database.
 * Each test runs in phases, and each phase uses its own Session from DatabaseFixture.Open, so what
 * a phase asserts comes from rows an earlier session wrote. The reflection helpers Fill and
 * Snapshot give every plain writable column a seed-derived value and render it as Name=value
 * strings, so whole entities can be compared column by column. Count runs raw SQL on a separate
 * connection to check rows the SDK no longer returns, such as deleted children and rolled-back
 * writes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedulePremium.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.BusinessInfo;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.EmployeeInfo;
using Xunit;
using Task = TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo.Task;

namespace Scheduling.SDK.Tests
{
    /// <summary>
    /// xUnit creates one DatabaseFixture for the class and hands that same instance to each test's
    /// constructor; both Open and ConnectionString come from it.
    /// </summary>
    public class EmployeesTests : IClassFixture<DatabaseFixture>
    {
        private readonly DatabaseFixture database;

        public EmployeesTests(DatabaseFixture database)
        {
            this.database = database;
        }

        /// <summary>
        /// Appends one active Definition per name, saves the category once, then rereads the
        /// category for each name and finds it by description. The returned list therefore follows
        /// the order of names and holds the stored definitions with their IDs, not the objects that
        /// were added. A failed save stops the test at the assertion.
        /// </summary>
        private static List<Definition> AddDefinitions(Session s, DefinitionCategory.CategoryEnum category, params string[] names)
        {
            DefinitionCategory dc = s.DefinitionDataManager.ReadDefinitionCategory(category);
            foreach (string name in names)
                dc.Definitions.Add(new Definition { Description = name, ShortDescription = name, IsActive = true });
            Assert.True(s.DefinitionDataManager.SaveDefinitionCategory(dc));
            return names.Select(n => s.DefinitionDataManager.ReadDefinitionCategory(category).FindDefinitionByDescription(n)).ToList();
        }

        /// <summary>
        /// The description is the code plus " site"; callers go on to use this same object's ID
        /// after the save.
        /// </summary>
        private static Location AddLocation(Session s, string code)
        {
            Location location = new Location { Code = code, Description = code + " site" };
            Assert.True(s.LocationDataManager.SaveLocation(location));
            return location;
        }

        [Fact]
        public void SaveEmployee_WithChildren_ReadsBackChangesRemovalsAndDeletion()
        {
            Employee ann, bob;
            List<Definition> skills, reasons;
            Location north, south;
            Task task;
            // Phase one builds Ann with every child collection filled and Bob with a minimal set,
            // then saves both.
            using (Session s = database.Open())
            {
                skills = AddDefinitions(s, DefinitionCategory.CategoryEnum.Skill, "Welding", "Driving");
                reasons = AddDefinitions(s, DefinitionCategory.CategoryEnum.AssignmentReason, "Cover");
                north = AddLocation(s, "N"); south = AddLocation(s, "S");
                task = new Task { Code = "T1", Description = "Stock" };
                Assert.True(s.TaskDataManager.SaveTask(task));

                ann = new Employee();
                // Seeds 1, 2 and 3 give the employee, contact and custom columns different values;
                // for example, the employee's first string column becomes "B1". Code and Name are
                // overwritten afterwards because later reads look Ann up by code.
                Fill(ann, 1);
                Fill(ann.ContactInfo, 2);
                Fill(ann.CustomInfo, 3);
                ann.Code = "E1";
                ann.Name = "Ann";
                // Each lookup category gets one fresh definition, so index 0 is the only element
                // returned.
                ann.Position = AddDefinitions(s, DefinitionCategory.CategoryEnum.Position, "Lead")[0];
                ann.Team = AddDefinitions(s, DefinitionCategory.CategoryEnum.Team, "Blue")[0];
                ann.Gender = AddDefinitions(s, DefinitionCategory.CategoryEnum.Gender, "F")[0];
                ann.ContactInfo.CommunicationType = AddDefinitions(s, DefinitionCategory.CategoryEnum.CommunicationType, "Mail")[0];
                ann.PictureInfo.Picture = new Bitmap(4, 3);
                ann.PictureInfo.IsLoaded = true;
                // Only the first skill is filled, with seed 7, so the snapshot check in the next
                // phase compares that skill's own columns.
                ann.EmployeeSkills.Add(new EmployeeSkill(skills[0]));
                Fill(ann.EmployeeSkills[0], 7);
                ann.EmployeeSkills.Add(new EmployeeSkill(skills[1]));
                // North is the home location, so HomeLocationCode reads back as N.
                ann.EmployeeLocations.Add(new EmployeeLocation(north) { IsHome = true });
                ann.EmployeeLocations.Add(new EmployeeLocation(south));
                ann.EmployeeAssignmentReasons.Add(new EmployeeAssignmentReason(reasons[0]));
                ann.EmployeeTasks.Add(new EmployeeTask(task));
                // Monday 9:00-17:00 weekly, and an exception: not available on 2026-12-07 (a Monday).
                ann.AvailabilitySchedules.First(x => x.DayOfWeek == DayOfWeek.Monday).StartTime = new TimeSpan(9, 0, 0);
                ann.AvailabilitySchedules.First(x => x.DayOfWeek == DayOfWeek.Monday).EndTime = new TimeSpan(17, 0, 0);
                // A date-specific entry for Monday 2026-12-14, 06:00-08:00; the checks below show
                // it replaces the weekly Monday hours for that date only.
                ann.AvailabilitySchedules.Add(new AvailabilitySchedule { ExceptionDate = new DateTime(2026, 12, 14), StartTime = new TimeSpan(6, 0, 0), EndTime = new TimeSpan(8, 0, 0) });
                bob = new Employee { Code = "E2", Name = "Bob" };
                bob.EmployeeSkills.Add(new EmployeeSkill(skills[1]));
                bob.EmployeeLocations.Add(new EmployeeLocation(south) { IsHome = true });
                // The definitions, locations and task already exist, so the child rows saved with
                // Ann and Bob refer to stored IDs.
                Assert.True(s.EmployeeDataManager.SaveEmployee(ann));
                Assert.True(s.EmployeeDataManager.SaveEmployee(bob));
            }

            List<string>[] changed;
            // Each phase reads in a new session: within one session the per-thread caches see a
            // child row removed by the DELETE batch only after the next update-log poll (3 s).
            Employee a;
            using (Session s = database.Open())
            {
                // Passing true is the read that loads the picture, which the width and height
                // check below needs.
                a = s.EmployeeDataManager.ReadEmployee("E1", true);
                Assert.Equal(ann.ID, a.ID);
                Assert.Equal(Snapshot(ann), Snapshot(a));
                Assert.Equal(Snapshot(ann.ContactInfo), Snapshot(a.ContactInfo));
                Assert.Equal(Snapshot(ann.CustomInfo), Snapshot(a.CustomInfo));
                Assert.Equal(new[] { "Lead", "Blue", "F", "Mail" }, new[] { a.Position.Description, a.Team.Description, a.Gender.Description, a.ContactInfo.CommunicationType.Description });
                Assert.Equal(new[] { 4, 3 }, new[] { a.PictureInfo.Picture.Width, a.PictureInfo.Picture.Height });
                Assert.Equal(new[] { "Welding", "Driving" }, a.EmployeeSkills.Select(k => k.Skill.Description));
                Assert.Equal(Snapshot(ann.EmployeeSkills[0]), Snapshot(a.EmployeeSkills[0]));
                Assert.Equal("N", a.HomeLocationCode);
                Assert.True(a.WorkAtLocation(south.ID) && a.PosessSkill(skills[1].ID) && a.IsAssignmentReasonAllowed(reasons[0].ID) && a.IsTaskAllowed(task.ID));
                // Seven weekly entries plus the one exception date give 8.
                Assert.Equal(8, a.AvailabilitySchedules.Count);
                // 2026-12-07 is a Monday: 10:00-16:00 lies inside 09:00-17:00, while 08:00-10:00
                // starts before 09:00 and is refused.
                Assert.True(a.IsAvailable(new DateRange(new DateTime(2026, 12, 7, 10, 0, 0), new DateTime(2026, 12, 7, 16, 0, 0))));
                Assert.False(a.IsAvailable(new DateRange(new DateTime(2026, 12, 7, 8, 0, 0), new DateTime(2026, 12, 7, 10, 0, 0))));
                // On 2026-12-14 the exception's 06:00-08:00 applies, so 06:30-07:30 passes and
                // 10:00-11:00 fails even though it is inside the usual Monday hours.
                Assert.True(a.IsAvailable(new DateRange(new DateTime(2026, 12, 14, 6, 30, 0), new DateTime(2026, 12, 14, 7, 30, 0))));
                Assert.False(a.IsAvailable(new DateRange(new DateTime(2026, 12, 14, 10, 0, 0), new DateTime(2026, 12, 14, 11, 0, 0))));
                Assert.Equal(new[] { "E1", "E2" }, s.EmployeeDataManager.ReadEmployees().Select(e => e.Code).OrderBy(c => c));
                // Lower-case "e1" still finds Ann, so the lookup by code is expected to ignore
                // case.
                Assert.Equal(ann.ID, s.EmployeeDataManager.ReadEmployee("e1", false).ID);
                Assert.Equal("S", s.EmployeeDataManager.ReadEmployeeDictionary()[bob.ID].HomeLocationCode);

                // Change every column and some children, then remove one skill, a location, the exception and the task.
                Fill(a, 11);
                // Seed 11 makes every column differ from seed 1, and bools flip from what was
                // read. Code is then put back to E1 so the last phase can still list Ann by code.
                Fill(a.ContactInfo, 12);
                Fill(a.CustomInfo, 13);
                a.Code = "E1";
                // Removing skill 0 leaves Driving at index 0, which is then filled with seed 14.
                a.EmployeeSkills.RemoveAt(0);
                Fill(a.EmployeeSkills[0], 14);
                a.EmployeeLocations.RemoveAll(l => l.Location.ID == south.ID);
                // Clearing IsHome on the only remaining location leaves no home location, so
                // HomeLocationCode reads back empty.
                a.EmployeeLocations[0].IsHome = false;
                a.AvailabilitySchedules.RemoveAll(x => x.IsException);
                a.AvailabilitySchedules.First(x => x.DayOfWeek == DayOfWeek.Monday).EndTime = new TimeSpan(11, 30, 0);
                a.EmployeeTasks.Clear();
                // The snapshots are taken before the save, so the next session compares the stored
                // rows with exactly what was sent.
                changed = new[] { Snapshot(a), Snapshot(a.ContactInfo), Snapshot(a.CustomInfo), Snapshot(a.EmployeeSkills[0]) };
                Assert.True(s.EmployeeDataManager.SaveEmployee(a));
            }
            using (Session s = database.Open())
            {
                // Read by ID with false, since this phase checks no picture.
                a = s.EmployeeDataManager.ReadEmployee(ann.ID, false);
                Assert.Equal(changed, new[] { Snapshot(a), Snapshot(a.ContactInfo), Snapshot(a.CustomInfo), Snapshot(a.EmployeeSkills[0]) });
                Assert.Equal(new[] { "Driving" }, a.EmployeeSkills.Select(k => k.Skill.Description));
                Assert.Equal(new[] { "N" }, a.EmployeeLocations.Select(l => l.Location.Code));
                Assert.Equal(string.Empty, a.HomeLocationCode);
                // With the exception gone, seven weekly entries remain. Monday now ends at 11:30,
                // so 10:00-11:30 fits and 10:00-12:00 does not.
                Assert.Equal(7, a.AvailabilitySchedules.Count);
                Assert.True(a.IsAvailable(new DateRange(new DateTime(2026, 12, 7, 10, 0, 0), new DateTime(2026, 12, 7, 11, 30, 0))));
                Assert.False(a.IsAvailable(new DateRange(new DateTime(2026, 12, 7, 10, 0, 0), new DateTime(2026, 12, 7, 12, 0, 0))));
                Assert.Empty(a.EmployeeTasks);
                // The assignment reason was not touched and survives the save.
                Assert.Single(a.EmployeeAssignmentReasons);

                // Delete Bob: he and his children go; an unknown code gives an empty employee.
                Employee b = s.EmployeeDataManager.ReadEmployee(bob.ID, false);
                // An entity is deleted here by setting MarkedForDeletion and then saving it.
                b.MarkedForDeletion = true;
                Assert.True(s.EmployeeDataManager.SaveEmployee(b));
            }
            using (Session s = database.Open())
            {
                // Only E1 remains. Reading Bob's ID or an unknown code yields an empty Employee
                // with ID 0 and no children, not null.
                Assert.Equal(new[] { "E1" }, s.EmployeeDataManager.ReadEmployees().Select(e => e.Code));
                Assert.Equal(0, s.EmployeeDataManager.ReadEmployee(bob.ID, false).ID);
                Employee none = s.EmployeeDataManager.ReadEmployee("NOPE", false);
                Assert.Equal(0, none.ID);
                Assert.Empty(none.EmployeeSkills);
            }
        }

        [Fact]
        public void SaveLocation_WithContactAndCustomInfo_ReadsBackChangeAndDeletion()
        {
            int eastID, westID;
            Location east;
            using (Session s = database.Open())
            {
                east = new Location();
                // East's columns come from seeds 4, 5 and 6; Code is then set to EAST so the
                // sorted list below puts it before WEST.
                Fill(east, 4);
                Fill(east.ContactInfo, 5);
                Fill(east.CustomInfo, 6);
                east.Code = "EAST";
                Location west = new Location { Code = "WEST", Description = "West side" };
                west.ContactInfo.City = "Bergen";
                Assert.True(s.LocationDataManager.SaveLocation(east));
                Assert.True(s.LocationDataManager.SaveLocation(west));
                eastID = east.ID;
                westID = west.ID;
            }
            using (Session s = database.Open())
            {
                Location e = s.LocationDataManager.ReadLocation(eastID);
                Assert.Equal(Snapshot(east), Snapshot(e));
                Assert.Equal(Snapshot(east.ContactInfo), Snapshot(e.ContactInfo));
                Assert.Equal(Snapshot(east.CustomInfo), Snapshot(e.CustomInfo));
                // Sorting the Code:City strings makes the comparison independent of the order in
                // which ReadLocations returns rows.
                Assert.Equal(new[] { "EAST:" + east.ContactInfo.City, "WEST:Bergen" }, s.LocationDataManager.ReadLocations().Select(l => l.Code + ":" + l.ContactInfo.City).OrderBy(c => c));
                // Only Description and WorkPhone change; the next phase checks that Address keeps
                // its seeded value, so unchanged columns survive the update.
                e.Description = "East wing";
                e.ContactInfo.WorkPhone = "555-0199";
                Assert.True(s.LocationDataManager.SaveLocation(e));
                Location w = s.LocationDataManager.ReadLocation(westID);
                w.MarkedForDeletion = true;
                Assert.True(s.LocationDataManager.SaveLocation(w));
            }
            using (Session s = database.Open())
            {
                Location e = s.LocationDataManager.ReadLocation(eastID);
                Assert.Equal(new object[] { "East wing", "555-0199", east.ContactInfo.Address }, new object[] { e.Description, e.ContactInfo.WorkPhone, e.ContactInfo.Address });
                Assert.Equal(new[] { eastID }, s.LocationDataManager.ReadLocations().Select(l => l.ID));
                Assert.Equal(0, s.LocationDataManager.ReadLocation(westID).ID);
                // Both the deleted ID and the unused 9999 give an empty Location with ID 0.
                Assert.Equal(0, s.LocationDataManager.ReadLocation(9999).ID);
            }
            // West was the only location with City Bergen, so a zero count shows its contact row
            // was deleted along with it.
            Assert.Equal(0L, Count("SELECT COUNT(*) FROM ContactInfo WHERE City = 'Bergen'"));
        }

        [Fact]
        public void SaveDefinitionCategory_AddChangeDelete_ReadsBackSortedDefinitions()
        {
            int categoryID;
            Definition manager;
            using (Session s = database.Open())
            {
                DefinitionCategory dc = s.DefinitionDataManager.ReadDefinitionCategory(DefinitionCategory.CategoryEnum.ShiftCategory);
                // The ShiftCategory row exists before the test, with category type S and no
                // definitions.
                Assert.Equal(new object[] { "ShiftCategory", "S", 0 }, new object[] { dc.Category, dc.CategoryType, dc.Definitions.Count });
                manager = new Definition();
                Fill(manager, 8);
                manager.Description = "Manager";
                manager.ShortDescription = "MGR";
                // The orders are Clerk 1, Cashier 2 and Manager 2; reads sort by DisplayOrder, and
                // the tie between Cashier and Manager comes back in description order.
                manager.DisplayOrder = 2;
                dc.Definitions.Add(manager);
                dc.Definitions.Add(new Definition { Description = "Clerk", ShortDescription = "CLK", DisplayOrder = 1 });
                dc.Definitions.Add(new Definition { Description = "Cashier", ShortDescription = "CSH", DisplayOrder = 2 });
                Assert.True(s.DefinitionDataManager.SaveDefinitionCategory(dc));
                categoryID = dc.ID;
                // The save fills in each definition's ID and its DefinitionCategoryID.
                Assert.True(dc.Definitions.All(d => d.ID != 0 && d.DefinitionCategoryID == categoryID));
            }
            using (Session s = database.Open())
            {
                DefinitionCategory dc = s.DefinitionDataManager.ReadDefinitionCategory(categoryID);
                Assert.Equal(new[] { "Clerk", "Cashier", "Manager" }, dc.Definitions.Select(d => d.Description));
                // FindDefinition is given the short description MGR.
                Definition mgr = dc.FindDefinition("MGR");
                Assert.Equal(Snapshot(manager), Snapshot(mgr));
                mgr.Description = "Boss";
                // Boss moves to order 0 and Clerk is deleted, so the next read gives Boss, then
                // Cashier.
                mgr.DisplayOrder = 0;
                dc.FindDefinition("CLK").MarkedForDeletion = true;
                Assert.True(s.DefinitionDataManager.SaveDefinitionCategory(dc));
            }
            using (Session s = database.Open())
            {
                DefinitionCategory dc = s.DefinitionDataManager.ReadDefinitionCategory(DefinitionCategory.CategoryEnum.ShiftCategory);
                Assert.Equal(new[] { "Boss", "Cashier" }, dc.Definitions.Select(d => d.Description));
                Assert.Empty(s.DefinitionDataManager.ReadDefinitionCategory(DefinitionCategory.CategoryEnum.Team).Definitions);
            }
        }

        [Fact]
        public void Picture_IsReadOnlyWhenAsked_ReplacedInPlace_AndDeletedWithEmployee()
        {
            int id, pictureID;
            using (Session s = database.Open())
            {
                Employee cy = new Employee { Code = "P1", Name = "Cy" };
                cy.PictureInfo.Picture = new Bitmap(4, 3);
                cy.PictureInfo.IsLoaded = true;
                Assert.True(s.EmployeeDataManager.SaveEmployee(cy));
                id = cy.ID;
                // The picture gets its own row, whose ID the employee keeps; later phases check
                // that the ID stays the same.
                pictureID = cy.PictureInfo.ID;
                Assert.NotEqual(0, pictureID);
            }
            using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
            {
                // only the image's own bytes are stored
                new Bitmap(4, 3).Save(stream, System.Drawing.Imaging.ImageFormat.Bmp);
                // The stored length is compared with a fresh BMP encoding of an image the same
                // size as the saved one.
                Assert.Equal(stream.Length, Count("SELECT DATALENGTH(Picture) FROM PictureInfo WHERE ID = " + pictureID));
            }
            using (Session s = database.Open())
            {
                Employee plain = s.EmployeeDataManager.ReadEmployees().Single(e => e.ID == id);
                // ReadEmployees without an argument gives the picture ID but leaves Picture null
                // and IsLoaded false.
                Assert.Equal(new object[] { pictureID, null, false }, new object[] { plain.PictureInfo.ID, plain.PictureInfo.Picture, plain.PictureInfo.IsLoaded });
                Employee withPicture = s.EmployeeDataManager.ReadEmployees(true).Single(e => e.ID == id);
                // ReadEmployees(true) loads the picture and still reports the employee as not
                // dirty.
                Assert.Equal(new object[] { 4, 3, false }, new object[] { withPicture.PictureInfo.Picture.Width, withPicture.PictureInfo.Picture.Height, withPicture.IsDirty });
                Employee cy = s.EmployeeDataManager.ReadEmployee(id, true);
                // The next phase reads the same picture row ID with the new 8 by 6 size, so the
                // row is updated rather than replaced.
                cy.PictureInfo.Picture = new Bitmap(8, 6);
                Assert.True(s.EmployeeDataManager.SaveEmployee(cy));
            }
            using (Session s = database.Open())
            {
                Employee cy = s.EmployeeDataManager.ReadEmployee(id, true);
                Assert.Equal(new object[] { pictureID, 8, 6 }, new object[] { cy.PictureInfo.ID, cy.PictureInfo.Picture.Width, cy.PictureInfo.Picture.Height });
                cy.MarkedForDeletion = true;
                Assert.True(s.EmployeeDataManager.SaveEmployee(cy));
            }
            // Deleting the employee also removed its picture row and its availability rows.
            Assert.Equal(0L, Count("SELECT COUNT(*) FROM PictureInfo WHERE ID = " + pictureID));
            Assert.Equal(0L, Count("SELECT COUNT(*) FROM AvailabilitySchedule WHERE EmployeeID = " + id));
        }

        [Fact]
        public void Availability_OvernightUnavailableAndExceptions_AppliedToWhatWasRead()
        {
            int id;
            using (Session s = database.Open())
            {
                Employee dee = new Employee { Code = "A1", Name = "Dee" };
                foreach (AvailabilitySchedule day in dee.AvailabilitySchedules)
                {
                    // Thursdays 08:00-12:00; Fridays 22:00 to Saturday 06:00; Saturdays 04:00-10:00; no other day.
                    int[] hours = day.DayOfWeek == DayOfWeek.Thursday ? new[] { 8, 12 } : day.DayOfWeek == DayOfWeek.Friday ? new[] { 22, 30 } : day.DayOfWeek == DayOfWeek.Saturday ? new[] { 4, 10 } : null;
                    // Days with no hours get TimeSpan.MinValue at both ends, which reads back as
                    // not available. Friday's end of 30 hours is 06:00 on Saturday.
                    day.StartTime = hours == null ? TimeSpan.MinValue : TimeSpan.FromHours(hours[0]);
                    day.EndTime = hours == null ? TimeSpan.MinValue : TimeSpan.FromHours(hours[1]);
                }
                // Thursday 2026-12-10 is 13:00-15:00 instead; Thursday 2026-12-17 is "not available", which leaves the week's pattern.
                dee.AvailabilitySchedules.Add(new AvailabilitySchedule { ExceptionDate = new DateTime(2026, 12, 10), StartTime = new TimeSpan(13, 0, 0), EndTime = new TimeSpan(15, 0, 0) });
                dee.AvailabilitySchedules.Add(new AvailabilitySchedule { ExceptionDate = new DateTime(2026, 12, 17), StartTime = TimeSpan.MinValue, EndTime = TimeSpan.MinValue });
                Assert.True(s.EmployeeDataManager.SaveEmployee(dee));
                id = dee.ID;
            }
            using (Session s = database.Open())
            {
                Employee dee = s.EmployeeDataManager.ReadEmployee(id, false);
                // Weekly entries come back Sunday first, so the first seven flags run Sunday to
                // Saturday, with only Thursday, Friday and Saturday available. The next two are
                // the exceptions: 12-10 is available and 12-17 is not. The last two flags confirm
                // that entries 8 and 9 are exceptions.
                Assert.Equal(new[] { false, false, false, false, true, true, true, true, false, true, true },
                    dee.AvailabilitySchedules.Select(a => a.IsAvailable).Concat(dee.AvailabilitySchedules.Skip(7).Select(a => a.IsException)));
                // free(day, h1, m1, days, h2) asks about 2026-12-day h1:m1 to 2026-12-(day+days)
                // h2:00. For example, free(11, 23, 0, 1, 9) is Friday 23:00 to Saturday 09:00,
                // covered by Friday's 22:00-06:00 joined with Saturday's 04:00-10:00.
                Func<int, int, int, int, int, bool> free = (day, h1, m1, days, h2) =>
                    dee.IsAvailable(new DateRange(new DateTime(2026, 12, day, h1, m1, 0), new DateTime(2026, 12, day + days, h2, 0, 0)));
                Assert.True(free(11, 23, 0, 1, 9));    // Friday night into Saturday's own range
                Assert.True(free(12, 1, 0, 0, 5));     // Saturday early, from Friday's range
                Assert.True(free(12, 5, 0, 0, 9));
                // Saturday 09:00-11:00 runs past 10:00, and Friday 21:00-23:00 starts before
                // 22:00, so both fail.
                Assert.False(free(12, 9, 0, 0, 11));
                Assert.False(free(11, 21, 0, 0, 23));
                Assert.True(free(3, 8, 0, 0, 12));     // plain Thursday
                Assert.False(free(10, 9, 0, 0, 11));   // exception replaces the pattern
                Assert.True(free(10, 13, 30, 0, 15));
                Assert.True(free(17, 9, 0, 0, 11));    // unavailable exception does not block
                // Friday's overnight range and Saturday's own range overlap from 04:00 to 06:00,
                // and they come back as one range: Friday 22:00 to Saturday 10:00.
                List<DateRange> saturday = dee.FindAvailabilityDateRanges(new DateTime(2026, 12, 12));
                Assert.Equal(new[] { new DateTime(2026, 12, 11, 22, 0, 0), new DateTime(2026, 12, 12, 10, 0, 0) }, new[] { saturday.Single().StartDate, saturday.Single().EndDate });
            }
        }

        [Fact]
        public void RemoveHelpers_MarkChildren_AndSaveDeletesOnlyThose()
        {
            int id;
            List<Definition> skills = null, reasons = null;
            Task t1 = new Task { Code = "RT1" }, t2 = new Task { Code = "RT2" };
            Location l1, l2;
            using (Session s = database.Open())
            {
                skills = AddDefinitions(s, DefinitionCategory.CategoryEnum.Skill, "Lifting", "Typing");
                reasons = AddDefinitions(s, DefinitionCategory.CategoryEnum.AssignmentReason, "Swap", "Extra");
                l1 = AddLocation(s, "R1");
                l2 = AddLocation(s, "R2");
                // Both tasks are saved before Eve, so their IDs exist when her task rows are
                // written.
                Assert.True(s.TaskDataManager.SaveTask(t1) && s.TaskDataManager.SaveTask(t2));
                Employee eve = new Employee { Code = "R", Name = "Eve" };
                foreach (Definition d in skills) eve.EmployeeSkills.Add(new EmployeeSkill(d));
                foreach (Definition d in reasons) eve.EmployeeAssignmentReasons.Add(new EmployeeAssignmentReason(d));
                eve.EmployeeLocations.Add(new EmployeeLocation(l1));
                eve.EmployeeLocations.Add(new EmployeeLocation(l2) { IsHome = true });
                eve.EmployeeTasks.Add(new EmployeeTask(t1));
                eve.EmployeeTasks.Add(new EmployeeTask(t2));
                Assert.True(s.EmployeeDataManager.SaveEmployee(eve));
                id = eve.ID;
            }
            using (Session s = database.Open())
            {
                Employee eve = s.EmployeeDataManager.ReadEmployee(id, false);
                Assert.Equal("R2", eve.HomeLocationCode);
                // The lookup returns the very object held in EmployeeLocations, not a copy.
                Assert.Same(eve.EmployeeLocations[1], eve.FindEmployeeLocationByLocation(l2.ID));
                // Each Remove call takes the ID of a skill, reason, location or task. Removing l2
                // also takes away Eve's home location.
                eve.RemoveSkill(skills[0].ID);
                eve.RemoveAssignmentReason(reasons[1].ID);
                eve.RemoveLocation(l2.ID);
                eve.RemoveTask(t1.ID);
                Assert.True(s.EmployeeDataManager.SaveEmployee(eve));
            }
            using (Session s = database.Open())
            {
                Employee eve = s.EmployeeDataManager.ReadEmployee(id, false);
                // Only the removed children are gone; each collection keeps its other entry.
                Assert.Equal(new[] { skills[1].ID }, eve.EmployeeSkills.Select(k => k.Skill.ID));
                Assert.Equal(new[] { reasons[0].ID }, eve.EmployeeAssignmentReasons.Select(r => r.AssignmentReason.ID));
                Assert.Equal(new[] { l1.ID }, eve.EmployeeLocations.Select(l => l.Location.ID));
                Assert.Equal(new[] { t2.ID }, eve.EmployeeTasks.Select(t => t.Task.ID));
                Assert.Equal(string.Empty, eve.HomeLocationCode);
                // An employee with no locations gives null from the lookup.
                Assert.Null(new Employee().FindEmployeeLocationByLocation(l1.ID));
            }
        }

        [Fact]
        public void UserCategory_ReadByID_AndDeletedWithItsDefinitions()
        {
            int id;
            using (Session s = database.Open())
            {
                // A user category built in code; CategoryType U reads back as
                // CategoryTypeEnum.UserDefined.
                DefinitionCategory dc = new DefinitionCategory { Category = "TokenReplacement", CategoryType = "U", Description = "Tokens" };
                dc.Definitions.Add(new Definition { Description = "Zed", DisplayOrder = 1, Value2 = "z" });
                dc.Definitions.Add(new Definition { Description = "Alpha", DisplayOrder = 1, Value3 = "a" });
                Assert.True(s.DefinitionDataManager.SaveDefinitionCategory(dc));
                id = dc.ID;
            }
            using (Session s = database.Open())
            {
                DefinitionCategory dc = s.DefinitionDataManager.ReadDefinitionCategory(id);
                // Both definitions share DisplayOrder 1, so Alpha is read before Zed; Value2 and
                // Value3 each survive the round trip.
                Assert.Equal(new object[] { "Tokens", DefinitionCategory.CategoryTypeEnum.UserDefined, "Alpha", "a", "Zed", "z" },
                    new object[] { dc.Description, dc.CategoryTypeCode, dc.Definitions[0].Description, dc.Definitions[0].Value3, dc.Definitions[1].Description, dc.Definitions[1].Value2 });
                Assert.Equal(0, s.DefinitionDataManager.ReadDefinitionCategory(9999).ID);
                dc.MarkedForDeletion = true;
                // Deleting the category also deletes its definitions, which the two counts below
                // confirm.
                Assert.True(s.DefinitionDataManager.SaveDefinitionCategory(dc));
            }
            Assert.Equal(0L, Count("SELECT COUNT(*) FROM Definition WHERE DefinitionCategoryID = " + id));
            Assert.Equal(0L, Count("SELECT COUNT(*) FROM DefinitionCategory WHERE ID = " + id));
        }

        [Fact]
        public void SaveEmployee_FailingMidway_RollsBackEverything_AndNextSaveWorks()
        {
            using (Session s = database.Open())
            {
                // The counts are taken through Count's own connection, separate from the session.
                long contacts = Count("SELECT COUNT(*) FROM ContactInfo"), customs = Count("SELECT COUNT(*) FROM CustomInfo"), employees = Count("SELECT COUNT(*) FROM Employee");
                Employee bad = new Employee { Code = "BAD", Name = null };
                bad.ContactInfo.LastName = "Ghost";
                // The contact and custom rows are written before the database refuses the employee row without a name.
                Assert.False(s.EmployeeDataManager.SaveEmployee(bad));
                // Equal counts after the failure show that the contact and custom rows written
                // before the refusal were undone along with the employee row.
                Assert.Equal(new[] { contacts, customs, employees },
                    new[] { Count("SELECT COUNT(*) FROM ContactInfo"), Count("SELECT COUNT(*) FROM CustomInfo"), Count("SELECT COUNT(*) FROM Employee") });

                // A save right after the failure succeeds and adds exactly one employee, so the
                // failed save left the session usable.
                Employee good = new Employee { Code = "GOOD", Name = "Hal" };
                Assert.True(s.EmployeeDataManager.SaveEmployee(good));
                Assert.Equal(employees + 1, Count("SELECT COUNT(*) FROM Employee"));
            }
        }

        /// <summary>
        /// Keys, parent links, bookkeeping flags and audit dates are excluded, so Fill never
        /// overwrites them and Snapshot never compares them.
        /// </summary>
        private static readonly string[] NotFilled = { "ID", "IsDirty", "MarkedForDeletion", "DateCreated", "LastUpdated", "DefinitionCategoryID", "EmployeeID" };

        /// <summary>Gives every plain column property of an entity its own value (short strings fit every column).</summary>
        private static void Fill(object entity, int seed)
        {
            // i counts columns from 1. With seed 2, a first column gets "B2" if a string, 21 if an
            // int, 2.25 if a double or decimal, and 2020-01-01 plus 81 days and 7 minutes if a
            // DateTime; a bool flips its current value.
            int i = 0;
            foreach (var p in Columns(entity))
            {
                i++;
                object v = p.PropertyType == typeof(string) ? (object)((char)('A' + i) + seed.ToString())
                    : p.PropertyType == typeof(int) ? 10 * seed + i
                    : p.PropertyType == typeof(double) ? seed + i / 4.0
                    : p.PropertyType == typeof(decimal) ? seed + i * 0.25m
                    : p.PropertyType == typeof(bool) ? !(bool)p.GetValue(entity)
                    : (object)new DateTime(2020, 1, 1).AddDays(40 * seed + i).AddMinutes(7 * i);
                // The DateTime branch is the only one left, since Columns admits no other type.
                p.SetValue(entity, v);
            }
        }

        /// <summary>The plain column properties of an entity as "Name=value" lines.</summary>
        private static List<string> Snapshot(object entity)
        {
            // money comes back with four decimals, so decimals are compared by value.
            return Columns(entity).Select(p => p.Name + "=" + (p.GetValue(entity) is decimal d ? d.ToString("0.####") : p.GetValue(entity))).ToList();
        }

        /// <summary>
        /// Only public properties with a public setter and one of six plain types count as columns,
        /// minus the NotFilled names, so child objects and collections are left out.
        /// </summary>
        private static IEnumerable<System.Reflection.PropertyInfo> Columns(object entity)
        {
            Type[] plain = { typeof(string), typeof(int), typeof(double), typeof(decimal), typeof(bool), typeof(DateTime) };
            return entity.GetType().GetProperties().Where(p => p.CanWrite && p.GetSetMethod() != null && plain.Contains(p.PropertyType) && !NotFilled.Contains(p.Name));
        }

        /// <summary>
        /// Runs one scalar query on a new connection to the fixture's database and converts the
        /// first column of the first row to long; a query that returns no rows yields null, which
        /// converts to 0.
        /// </summary>
        private long Count(string sql)
        {
            using (var connection = new System.Data.SqlClient.SqlConnection(database.ConnectionString))
            {
                connection.Open();
                return Convert.ToInt64(new System.Data.SqlClient.SqlCommand(sql, connection).ExecuteScalar());
            }
        }
    }
}
