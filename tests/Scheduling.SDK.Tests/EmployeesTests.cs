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
    public class EmployeesTests : IClassFixture<DatabaseFixture>
    {
        private readonly DatabaseFixture database;

        public EmployeesTests(DatabaseFixture database)
        {
            this.database = database;
        }

        private static List<Definition> AddDefinitions(Session s, DefinitionCategory.CategoryEnum category, params string[] names)
        {
            DefinitionCategory dc = s.DefinitionDataManager.ReadDefinitionCategory(category);
            foreach (string name in names)
                dc.Definitions.Add(new Definition { Description = name, ShortDescription = name, IsActive = true });
            Assert.True(s.DefinitionDataManager.SaveDefinitionCategory(dc));
            return names.Select(n => s.DefinitionDataManager.ReadDefinitionCategory(category).FindDefinitionByDescription(n)).ToList();
        }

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
            using (Session s = database.Open())
            {
                skills = AddDefinitions(s, DefinitionCategory.CategoryEnum.Skill, "Welding", "Driving");
                reasons = AddDefinitions(s, DefinitionCategory.CategoryEnum.AssignmentReason, "Cover");
                north = AddLocation(s, "N"); south = AddLocation(s, "S");
                task = new Task { Code = "T1", Description = "Stock" };
                Assert.True(s.TaskDataManager.SaveTask(task));

                ann = new Employee { Code = "E1", Name = "Ann", HourlyCost = 12.5m, Notes = "first" };
                ann.ContactInfo.LastName = "Lee";
                ann.ContactInfo.EmailAddress = "ann@x.test";
                ann.CustomInfo.CustomText1 = "badge 7";
                ann.PictureInfo.Picture = new Bitmap(4, 3);
                ann.PictureInfo.IsLoaded = true;
                ann.EmployeeSkills.Add(new EmployeeSkill(skills[0]) { ExpirationDate = new DateTime(2030, 1, 1) });
                ann.EmployeeSkills.Add(new EmployeeSkill(skills[1]));
                ann.EmployeeLocations.Add(new EmployeeLocation(north) { IsHome = true });
                ann.EmployeeLocations.Add(new EmployeeLocation(south));
                ann.EmployeeAssignmentReasons.Add(new EmployeeAssignmentReason(reasons[0]));
                ann.EmployeeTasks.Add(new EmployeeTask(task));
                // Monday 9:00-17:00 weekly, and an exception: not available on 2026-12-07 (a Monday).
                ann.AvailabilitySchedules.First(x => x.DayOfWeek == DayOfWeek.Monday).StartTime = new TimeSpan(9, 0, 0);
                ann.AvailabilitySchedules.First(x => x.DayOfWeek == DayOfWeek.Monday).EndTime = new TimeSpan(17, 0, 0);
                ann.AvailabilitySchedules.Add(new AvailabilitySchedule { ExceptionDate = new DateTime(2026, 12, 14), StartTime = new TimeSpan(6, 0, 0), EndTime = new TimeSpan(8, 0, 0) });
                bob = new Employee { Code = "E2", Name = "Bob" };
                bob.EmployeeSkills.Add(new EmployeeSkill(skills[1]));
                bob.EmployeeLocations.Add(new EmployeeLocation(south) { IsHome = true });
                Assert.True(s.EmployeeDataManager.SaveEmployee(ann));
                Assert.True(s.EmployeeDataManager.SaveEmployee(bob));
            }

            // Each phase reads in a new session: within one session the per-thread caches see a
            // child row removed by the DELETE batch only after the next update-log poll (3 s).
            Employee a;
            using (Session s = database.Open())
            {
                a = s.EmployeeDataManager.ReadEmployee("E1", true);
                Assert.Equal(ann.ID, a.ID);
                Assert.Equal(new object[] { "Ann", 12.5m, "first", "Lee", "ann@x.test", "badge 7", 4, 3 },
                    new object[] { a.Name, a.HourlyCost, a.Notes, a.ContactInfo.LastName, a.ContactInfo.EmailAddress, a.CustomInfo.CustomText1, a.PictureInfo.Picture.Width, a.PictureInfo.Picture.Height });
                Assert.Equal(new[] { "Welding", "Driving" }, a.EmployeeSkills.Select(k => k.Skill.Description));
                Assert.Equal(new DateTime(2030, 1, 1), a.EmployeeSkills[0].ExpirationDate);
                Assert.Equal("N", a.HomeLocationCode);
                Assert.True(a.WorkAtLocation(south.ID) && a.PosessSkill(skills[1].ID) && a.IsAssignmentReasonAllowed(reasons[0].ID) && a.IsTaskAllowed(task.ID));
                Assert.Equal(8, a.AvailabilitySchedules.Count);
                Assert.True(a.IsAvailable(new DateRange(new DateTime(2026, 12, 7, 10, 0, 0), new DateTime(2026, 12, 7, 16, 0, 0))));
                Assert.False(a.IsAvailable(new DateRange(new DateTime(2026, 12, 7, 8, 0, 0), new DateTime(2026, 12, 7, 10, 0, 0))));
                Assert.True(a.IsAvailable(new DateRange(new DateTime(2026, 12, 14, 6, 30, 0), new DateTime(2026, 12, 14, 7, 30, 0))));
                Assert.False(a.IsAvailable(new DateRange(new DateTime(2026, 12, 14, 10, 0, 0), new DateTime(2026, 12, 14, 11, 0, 0))));
                Assert.Equal(new[] { "E1", "E2" }, s.EmployeeDataManager.ReadEmployees().Select(e => e.Code).OrderBy(c => c));
                Assert.Equal("S", s.EmployeeDataManager.ReadEmployeeDictionary()[bob.ID].HomeLocationCode);

                // Change, then remove one skill, a location and the exception from the list.
                a.Name = "Annie";
                a.ContactInfo.City = "Oslo";
                a.EmployeeSkills.RemoveAt(0);
                a.EmployeeLocations.RemoveAll(l => l.Location.ID == south.ID);
                a.AvailabilitySchedules.RemoveAll(x => x.IsException);
                a.EmployeeTasks.Clear();
                Assert.True(s.EmployeeDataManager.SaveEmployee(a));
            }
            using (Session s = database.Open())
            {
                a = s.EmployeeDataManager.ReadEmployee(ann.ID, false);
                Assert.Equal(new object[] { "Annie", "Oslo", "Lee" }, new object[] { a.Name, a.ContactInfo.City, a.ContactInfo.LastName });
                Assert.Equal(new[] { "Driving" }, a.EmployeeSkills.Select(k => k.Skill.Description));
                Assert.Equal(new[] { "N" }, a.EmployeeLocations.Select(l => l.Location.Code));
                Assert.Equal(7, a.AvailabilitySchedules.Count);
                Assert.Empty(a.EmployeeTasks);
                Assert.Single(a.EmployeeAssignmentReasons);

                // Delete Bob: he and his children go; an unknown code gives an empty employee.
                Employee b = s.EmployeeDataManager.ReadEmployee(bob.ID, false);
                b.MarkedForDeletion = true;
                Assert.True(s.EmployeeDataManager.SaveEmployee(b));
            }
            using (Session s = database.Open())
            {
                Assert.Equal(new[] { "E1" }, s.EmployeeDataManager.ReadEmployees().Select(e => e.Code));
                Assert.Equal(0, s.EmployeeDataManager.ReadEmployee(bob.ID, false).ID);
                Employee none = s.EmployeeDataManager.ReadEmployee("NOPE", false);
                Assert.Equal(0, none.ID);
                Assert.Empty(none.EmployeeSkills);
            }
        }
    }
}
