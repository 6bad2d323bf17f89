/*
 * Tests the scheduling SDK's Session against SQL Server databases supplied by DatabaseFixture. The
 * tests cover opening versus connecting, the stored-version check, location reads and writes
 * through the data managers, location filtering driven by the connection's Application Name, cache
 * reset on close, and the close and dispose rules. Tests share the fixture's database, so each one
 * saves rows under its own code prefix and filters reads by it. Tests that need an empty database
 * or a different version row create a new database through DatabaseFixture.CreateDatabase. Raw SQL
 * through Scalar checks rows the SDK writes as a side effect.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using TORSATRA.SnapSchedulePremium.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.BusinessInfo;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.EmployeeInfo;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo;
using TORSATRA.SnapSchedulePremium.SDK.Exceptions;
using Xunit;
using Task = TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo.Task;

namespace Scheduling.SDK.Tests
{
    /// <summary>
    /// Through xUnit's IClassFixture, every test in this class receives the same DatabaseFixture
    /// instance, so rows one test saves stay visible to the others.
    /// </summary>
    public class SessionTests : IClassFixture<DatabaseFixture>
    {
        private readonly DatabaseFixture database;

        public SessionTests(DatabaseFixture database)
        {
            this.database = database;
        }

        [Fact]
        public void OpenDatabase_AcceptsVersion5903_AndSecondCloseThrows()
        {
            // The session is not wrapped in using because the test closes it explicitly and then
            // checks that closing it again fails.
            Session session = new Session();
            session.OpenDatabase(database.ConnectionString);
            Assert.Equal(5.903, session.Version);
            session.CloseDatabase();
            // Closing only works once: the second CloseDatabase on the same session is expected to
            // throw DatabaseOperationException rather than do nothing.
            Assert.Throws<DatabaseOperationException>(() => session.CloseDatabase());
        }

        /// <summary>
        /// Builds an active, unsaved Location whose description is derived from its code, for
        /// example "OPN-N" gives "OPN-N site"; SaveLocation later fills in its ID.
        /// </summary>
        private static Location NewLocation(string code)
        {
            Location location = new Location();
            location.Code = code;
            location.Description = code + " site";
            location.IsActive = true;
            return location;
        }

        /// <summary>
        /// Links the new employee to the given location through one EmployeeLocation. The callers
        /// save the location first, so the link refers to a stored row.
        /// </summary>
        private static Employee NewEmployee(string code, Location location)
        {
            Employee employee = new Employee();
            employee.Code = code;
            employee.Name = code + " name";
            employee.IsActive = true;
            employee.EmployeeLocations.Add(new EmployeeLocation(location));
            return employee;
        }

        /// <summary>
        /// Runs one query on its own connection, independent of any Session, and returns the first
        /// column of the first row. The tests use it to inspect tables the SDK writes as a side
        /// effect.
        /// </summary>
        private static object Scalar(string connectionString, string sql)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                connection.Open();
                return new SqlCommand(sql, connection).ExecuteScalar();
            }
        }

        /// <summary>
        /// Follows the InnerException chain down to the deepest exception; with no inner exception
        /// it returns the argument itself.
        /// </summary>
        private static Exception Innermost(Exception exception)
        {
            while (exception.InnerException != null)
                exception = exception.InnerException;
            return exception;
        }

        // Job 1: an opened session saves, reads back, changes and deletes through its managers.
        [Fact]
        public void OpenDatabase_SavesReadsChangesAndDeletesLocations()
        {
            // The IDs are declared outside the first session so that the second session can check
            // the same rows after the first one is disposed.
            int northID, southID;
            using (Session session = database.Open())
            {
                Location north = NewLocation("OPN-N");
                Location south = NewLocation("OPN-S");
                // A non-default radius, so the read-back below shows the value was stored and not
                // just defaulted; south's null Notes checks that a null column is accepted on
                // insert.
                north.GeoFenceRadius = 12.5;
                south.Notes = null;
                Assert.True(session.LocationDataManager.SaveLocation(north));
                Assert.True(session.LocationDataManager.SaveLocation(south));
                northID = north.ID;
                southID = south.ID;
                // Saving assigns the identity, so both IDs must be non-zero and different from
                // each other.
                Assert.NotEqual(0, northID);
                Assert.NotEqual(northID, southID);

                Location read = session.LocationDataManager.ReadLocation(northID);
                // The four fields are compared as one array, so a failure reports every value at
                // once.
                Assert.Equal(new object[] { "OPN-N", "OPN-N site", 12.5, true }, new object[] { read.Code, read.Description, read.GeoFenceRadius, read.IsActive });

                read.Description = "changed";
                Assert.True(session.LocationDataManager.SaveLocation(read));
                // Deleting goes through the same SaveLocation call with MarkedForDeletion set; it
                // is expected to return true just as an update does.
                south.MarkedForDeletion = true;
                Assert.True(session.LocationDataManager.SaveLocation(south));

                // An unknown ID yields a Location with ID 0 instead of null or an exception, and
                // the later checks rely on that.
                Assert.Equal(0, session.LocationDataManager.ReadLocation(987654).ID);
            }

            // A new session confirms that the change and the delete reached the database and were
            // not only held by the first session.
            using (Session session = database.Open())
            {
                // The prefix filter is needed because the shared database also holds rows saved by
                // other tests.
                List<Location> locations = session.LocationDataManager.ReadLocations().Where(l => l.Code.StartsWith("OPN-")).ToList();
                Assert.Equal(new[] { "OPN-N:changed" }, locations.Select(l => l.Code + ":" + l.Description).ToArray());
                Assert.Equal(0, session.LocationDataManager.ReadLocation(southID).ID);
            }

            // The delete is logged through DatabaseUpdateLogPersistence.
            Assert.Equal(1, Convert.ToInt32(Scalar(database.ConnectionString,
                "SELECT COUNT(*) FROM DatabaseUpdateLog WHERE TableName = 'Location' AND IsDeleteAction = 1 AND PrimaryKey = " + southID)));
        }

        // Job 2: ConnectToDatabase sets the connection without the test open and still reads.
        [Fact]
        public void ConnectToDatabase_ReadsWhatAnOpenedSessionSaved()
        {
            int id;
            using (Session session = database.Open())
            {
                Location location = NewLocation("CON-1");
                session.LocationDataManager.SaveLocation(location);
                id = location.ID;
            }

            // The session is left for using to dispose after the explicit disconnect, so disposal
            // after DisconnectFromDatabase is exercised too.
            using (Session session = new Session())
            {
                session.ConnectToDatabase(database.ConnectionString);
                Assert.Equal("CON-1", session.LocationDataManager.ReadLocation(id).Code);
                session.DisconnectFromDatabase();
                // As with CloseDatabase, a second disconnect on the same session throws.
                Assert.Throws<DatabaseOperationException>(() => session.DisconnectFromDatabase());
            }
        }

        // Jobs 1 and 2: the last SoftwareVersionHistory row decides; anything but 5.903 is refused.
        [Fact]
        public void OpenAndConnect_RefuseAnyVersionButTheLast5903()
        {
            // A database of its own with a unique name from a 32-hex-digit Guid, so the version
            // rows added here cannot affect the shared database. The inserted 5.902 row becomes
            // the last row.
            string connectionString = DatabaseFixture.CreateDatabase("V" + Guid.NewGuid().ToString("N"));
            DatabaseFixture.Execute(connectionString,
                "INSERT INTO SoftwareVersionHistory (Version, Description, ReleaseDate) VALUES (N'5.902', N'older', '2020-01-01')");

            Session opened = new Session();
            // The version failure surfaces as a DatabaseOperationException wrapping an
            // InvalidDatabaseVersionException, and the inner message names the version found.
            DatabaseOperationException open = Assert.Throws<DatabaseOperationException>(() => opened.OpenDatabase(connectionString));
            Assert.IsType<InvalidDatabaseVersionException>(open.InnerException);
            Assert.Contains("5.902", open.InnerException.Message);
            // The refused session is disposed by hand because no using block surrounds it.
            opened.Dispose();

            Session connected = new Session();
            DatabaseOperationException connect = Assert.Throws<DatabaseOperationException>(() => connected.ConnectToDatabase(connectionString));
            Assert.IsType<InvalidDatabaseVersionException>(connect.InnerException);
            connected.Dispose();

            // Compared as numbers: a later "5.9030" row is accepted.
            DatabaseFixture.Execute(connectionString,
                "INSERT INTO SoftwareVersionHistory (Version, Description, ReleaseDate) VALUES (N'5.9030', N'same', '2021-01-01')");
            using (Session session = new Session())
            {
                session.OpenDatabase(connectionString);
                session.CloseDatabase();
            }

            // A database that does not exist fails the test open (no client retry of the 4060 login error).
            string missingDatabase = DatabaseFixture.ConnectionStringFor("Missing" + Guid.NewGuid().ToString("N")) + ";ConnectRetryCount=0";
            using (Session session = new Session())
            {
                DatabaseOperationException missing = Assert.Throws<DatabaseOperationException>(
                    () => session.OpenDatabase(missingDatabase));
                // For the missing database the wrapped cause is itself a
                // DatabaseOperationException, not a version error.
                Assert.IsType<DatabaseOperationException>(missing.InnerException);
            }
            // Without the test open, the failed version read still refuses it.
            using (Session session = new Session())
                Assert.Throws<DatabaseOperationException>(
                    () => session.ConnectToDatabase(missingDatabase));
        }

        /// <summary>
        /// One fixed day for every dated row in the app-user test, so each date-range read below
        /// can ask for exactly Day to Day.
        /// </summary>
        private static readonly DateTime Day = new DateTime(2026, 3, 2);

        // Job 3: [AUID=n] in the Application Name limits reads to that app user's locations.
        [Fact]
        public void AppUserInApplicationName_FiltersReadsToTheUsersLocations()
        {
            int userID;
            Location east = NewLocation("AU-E"), west = NewLocation("AU-W");
            Employee eastEmployee, westEmployee;
            List<int> shiftIDs = new List<int>();
            using (Session session = database.Open())
            {
                session.LocationDataManager.SaveLocation(east);
                session.LocationDataManager.SaveLocation(west);
                // The employees are built only after both locations are saved, so their location
                // links carry real IDs.
                eastEmployee = NewEmployee("AUE1", east);
                westEmployee = NewEmployee("AUW1", west);
                Assert.True(session.EmployeeDataManager.SaveEmployee(eastEmployee));
                Assert.True(session.EmployeeDataManager.SaveEmployee(westEmployee));

                // The same set of rows is saved once per side, so every filtered read below can
                // show the west row dropped and the east row kept.
                foreach (Employee employee in new[] { eastEmployee, westEmployee })
                {
                    Shift shift = new Shift();
                    // The shift code is "S" plus the location code, giving "SAU-E" and "SAU-W";
                    // the ReadShifts check matches on that prefix.
                    shift.Code = "S" + employee.EmployeeLocations[0].Location.Code;
                    shift.Location = employee.EmployeeLocations[0].Location;
                    shift.IsActive = true;
                    shift.StartTime = new TimeSpan(8, 0, 0);
                    shift.Duration = 480;
                    Assert.True(session.ShiftDataManager.SaveShift(shift));
                    // shiftIDs[0] is east's shift and shiftIDs[1] is west's; the filtered
                    // date-range reads expect only index 0.
                    shiftIDs.Add(shift.ID);

                    ShiftAssignment assignment = new ShiftAssignment();
                    assignment.Shift = shift;
                    assignment.Employee = employee;
                    assignment.Date = Day;
                    Assert.True(session.ShiftAssignmentDataManager.SaveShiftAssignment(assignment));

                    OpenShiftAssignment open = new OpenShiftAssignment();
                    open.Shift = shift;
                    open.IsActive = true;
                    open.RequiredCount = 1;
                    open.Date = Day;
                    Assert.True(session.OpenShiftAssignmentDataManager.SaveOpenShiftAssignment(open));

                    ShiftRequirement requirement = new ShiftRequirement();
                    requirement.Shift = shift;
                    requirement.Date = Day;
                    requirement.RequiredCount = 2;
                    Assert.True(session.ShiftRequirementDataManager.SaveShiftRequirement(requirement));

                    Punch punch = new Punch();
                    punch.Shift = shift;
                    punch.Employee = employee;
                    punch.SnapshotAssignmentDate = Day;
                    Assert.True(session.PunchDataManager.SavePunch(punch));

                    TimeOffSchedule timeOff = new TimeOffSchedule();
                    timeOff.Employee = employee;
                    // The time off falls on the following day, which is why its read below spans
                    // Day to Day plus one.
                    timeOff.Date = Day.AddDays(1);
                    Assert.True(session.TimeOffScheduleDataManager.SaveTimeOffSchedule(timeOff));

                    ToDo toDo = new ToDo();
                    toDo.Employee = employee;
                    toDo.Description = "todo " + employee.Code;
                    toDo.IsActive = true;
                    Assert.True(session.ToDoDataManager.SaveToDo(toDo));
                }

                AppUser user = new AppUser();
                user.Name = "east manager";
                user.Password = "pw";
                // The user is tied to the east location only; that link is what the filtered
                // session is expected to apply.
                user.AppUserLocations.Add(new AppUserLocation(east));
                Assert.True(session.AppUserDataManager.SaveAppUser(user));
                userID = user.ID;
                Assert.NotEqual(0, userID);

                // Unfiltered: both sides are seen.
                Assert.Contains(session.LocationDataManager.ReadLocations(), l => l.Code == "AU-W");
            }

            // The finally clears the Sql location filter even when an assertion fails, so a
            // failure here cannot leave filtering on for later tests.
            try
            {
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(database.ConnectionString);
                // For example, a user ID of 7 gives the Application Name "Example[AUID=7]".
                builder.ApplicationName = "Example[AUID=" + userID + "]";
                using (Session session = new Session())
                {
                    session.OpenDatabase(builder.ConnectionString);
                    Assert.Equal(new[] { "AU-E" }, session.LocationDataManager.ReadLocations().Where(l => l.Code.StartsWith("AU-")).Select(l => l.Code).ToArray());
                    Assert.Equal(new[] { "AUE1" }, session.EmployeeDataManager.ReadEmployees().Where(e => e.Code.StartsWith("AU")).Select(e => e.Code).ToArray());
                    Assert.Equal(new[] { "SAU-E" }, session.ShiftDataManager.ReadShifts().Where(s => s.Code.StartsWith("SAU-")).Select(s => s.Code).ToArray());
                    Assert.Equal(new[] { "todo AUE1" }, session.ToDoDataManager.ReadToDos().Where(t => t.Description.StartsWith("todo AU")).Select(t => t.Description).ToArray());
                    // Filtering also covers single-row reads: asking for the west employee by ID
                    // returns an empty Employee with ID 0.
                    Assert.Equal(0, session.EmployeeDataManager.ReadEmployee(westEmployee.ID, false).ID);
                    Assert.Equal(new[] { shiftIDs[0] }, session.ShiftAssignmentDataManager.ReadShiftAssignments(Day, Day).Select(a => a.Shift.ID).ToArray());
                    Assert.Equal(new[] { shiftIDs[0] }, session.OpenShiftAssignmentDataManager.ReadOpenShiftAssignments(Day, Day).Select(a => a.Shift.ID).ToArray());
                    Assert.Equal(new[] { shiftIDs[0] }, session.ShiftRequirementDataManager.ReadShiftRequirements(Day, Day).Select(r => r.Shift.ID).ToArray());
                    Assert.Equal(new[] { shiftIDs[0] }, session.PunchDataManager.ReadPunches(Day, Day).Select(p => p.Shift.ID).ToArray());
                    Assert.Equal(new[] { eastEmployee.ID }, session.TimeOffScheduleDataManager.ReadTimeOffSchedules(Day, Day.AddDays(1)).Select(t => t.Employee.ID).ToArray());
                }
                // A later session without an app user sees every location again.
                using (Session session = database.Open())
                    Assert.Contains(session.LocationDataManager.ReadLocations(), l => l.Code == "AU-W");
            }
            finally
            {
                TORSATRA.SqlDriver.SDK.Sql.SetFilteredLocationIDs(null);
            }
        }

        // Job 4: closing a session clears the cached child tables, so the next database shows only its own rows.
        [Fact]
        public void CloseDatabase_ForgetsCachedPolicyShiftsAndEmployeeTasks_OfTheLastDatabase()
        {
            // Database A is new and empty; the session stays open across several steps and is
            // closed explicitly before database B is opened.
            Session session = new Session();
            session.OpenDatabase(DatabaseFixture.CreateDatabase("A" + Guid.NewGuid().ToString("N")));
            Shift early = new Shift { Code = "EARLY", IsActive = true, StartTime = new TimeSpan(6, 0, 0), Duration = 480 };
            Assert.True(session.ShiftDataManager.SaveShift(early));
            ShiftPremiumPolicy night = new ShiftPremiumPolicy { Code = "NIGHT" };
            night.ShiftPremiumPolicyShifts.Add(new ShiftPremiumPolicyShift(early));
            night.ShiftPremiumPolicyDates.Add(new ShiftPremiumPolicyDate { Date = Day });
            Assert.True(session.ShiftPremiumPolicyDataManager.SaveShiftPremiumPolicy(night));
            // The returned policy is discarded; the read only makes the session load the policy's
            // child rows from A.
            session.ShiftPremiumPolicyDataManager.ReadShiftPremiumPolicy(night.ID);
            Task t1 = new Task { Code = "T1" }, t2 = new Task { Code = "T2" };
            Assert.True(session.TaskDataManager.SaveTask(t1) && session.TaskDataManager.SaveTask(t2));
            Employee ann = new Employee { Code = "ANN", Name = "Ann" };
            ann.EmployeeTasks.Add(new EmployeeTask(t1));
            Assert.True(session.EmployeeDataManager.SaveEmployee(ann));
            // Re-reading gives an employee whose EmployeeTasks holds the stored T1 link. Adding T2
            // and removing T1 should then leave exactly one task.
            ann = session.EmployeeDataManager.ReadEmployee(ann.ID, false);
            ann.EmployeeTasks.Add(new EmployeeTask(t2));
            ann.RemoveTask(t1.ID);
            Assert.True(session.EmployeeDataManager.SaveEmployee(ann));
            // Past DatabaseUpdatedTimeLog's 3-second poll, so the caches take A's update times.
            System.Threading.Thread.Sleep(3500);
            // One policy shift and one employee task (T2) are expected from A before it is closed.
            Assert.Single(session.ShiftPremiumPolicyDataManager.ReadShiftPremiumPolicy(night.ID).ShiftPremiumPolicyShifts);
            Assert.Single(session.EmployeeDataManager.ReadEmployee(ann.ID, false).EmployeeTasks);
            session.CloseDatabase();

            using (Session other = new Session())
            {
                // Database B is created empty, like A.
                other.OpenDatabase(DatabaseFixture.CreateDatabase("B" + Guid.NewGuid().ToString("N")));
                // This read starts B's update-time poll; a write then comes before each child table's first read, so B's times are polled.
                Assert.Empty(other.EmployeeDataManager.ReadEmployees());
                ShiftPremiumPolicy weekend = new ShiftPremiumPolicy { Code = "WKND" };
                Assert.True(other.ShiftPremiumPolicyDataManager.SaveShiftPremiumPolicy(weekend));
                ShiftPremiumPolicy read = other.ShiftPremiumPolicyDataManager.ReadShiftPremiumPolicy(weekend.ID);
                Employee bob = new Employee { Code = "BOB", Name = "Bob" };
                Assert.True(other.EmployeeDataManager.SaveEmployee(bob));
                // Both new databases number rows from the same start, so WKND gets the same ID as
                // NIGHT and BOB the same ID as ANN. That is what would expose stale child rows
                // cached from A.
                Assert.Equal(new[] { night.ID, ann.ID }, new[] { weekend.ID, bob.ID });
                // Empty child lists prove the children read belong to B and not to A's rows with
                // the same parent IDs.
                Assert.Empty(read.ShiftPremiumPolicyShifts);
                Assert.Empty(read.ShiftPremiumPolicyDates);
                Assert.Empty(other.EmployeeDataManager.ReadEmployee(bob.ID, false).EmployeeTasks);
            }
        }

        // Job 4: every close path disposes the session; only Dispose may be repeated.
        [Fact]
        public void ClosePaths_DisposeTheSession_AndOnlyDisposeRepeats()
        {
            Session session = database.Open();
            // A second Dispose is expected to be harmless, unlike a second close or disconnect.
            session.Dispose();
            session.Dispose();
            // Disposing clears the managers, so LocationDataManager reads back as null afterwards.
            Assert.Null(session.LocationDataManager);
            Assert.Throws<DatabaseOperationException>(() => session.CloseDatabase());
            Assert.Throws<DatabaseOperationException>(() => session.DisconnectFromDatabase());
            // Reopening or reconnecting a disposed session is refused with a
            // SessionDisposedException, wrapped in a DatabaseOperationException.
            DatabaseOperationException reopen = Assert.Throws<DatabaseOperationException>(() => session.OpenDatabase(database.ConnectionString));
            Assert.IsType<SessionDisposedException>(reopen.InnerException);
            DatabaseOperationException reconnect = Assert.Throws<DatabaseOperationException>(() => session.ConnectToDatabase(database.ConnectionString));
            Assert.IsType<SessionDisposedException>(reconnect.InnerException);

            // A fresh session still works after the others closed.
            using (Session again = database.Open())
                Assert.NotNull(again.LocationDataManager.ReadLocations());
        }
    }
}
