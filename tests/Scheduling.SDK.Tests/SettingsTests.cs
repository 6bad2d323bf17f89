/*
 * Integration tests that push business information, portal settings, configuration numbering, app
 * users, roles and to-dos through the SDK's data managers, and check what comes back from the
 * database behind a shared DatabaseFixture. Each test writes through one Session and then opens a
 * fresh Session to read, so its asserts show what was stored rather than what the in-memory object
 * still holds. Deletion always uses the same Save call as insert and update, with
 * MarkedForDeletion set on the entity. Rows.Ids and DeletedKeys query tables directly with
 * SqlClient, so cascaded deletes and the delete log can be checked without going through the SDK.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using TORSATRA.SnapSchedulePremium.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.BusinessInfo;
using Xunit;

namespace Scheduling.SDK.Tests
{
    /// <summary>Job 1: business information, its non-working days and overtime pay policy, and the work-period helpers.</summary>
    public class BusinessInformationTests : IClassFixture<DatabaseFixture>
    {
        /// <summary>
        /// One fixture instance is shared by every test in this class, because xUnit builds an
        /// IClassFixture once per class and passes it to each test-class instance.
        /// </summary>
        private readonly DatabaseFixture database;

        /// <summary>
        /// xUnit creates a new instance of the class for each test and injects the shared fixture
        /// into it, so this field is the only state the tests share.
        /// </summary>
        public BusinessInformationTests(DatabaseFixture database)
        {
            this.database = database;
        }

        /// <summary>
        /// Walks the single business-information row through its life. It is created on the first
        /// read, then saved with settings, a policy and two non-working days. One day is renamed
        /// and the other deleted. The period and working-date helpers are then checked against the
        /// stored policy.
        /// </summary>
        [Fact]
        public void DefaultOnEmptyDatabase_SaveDaysAndPolicy_ChangeAndDeleteDay()
        {
            int id;
            using (Session s = database.Open())
            {
                // On a database with no row, reading is expected to create one and give it and its
                // overtime pay policy nonzero IDs. A nonzero ID shows the row was stored, not just
                // built in memory.
                BusinessInformation created = s.BusinessInformationDataManager.ReadBusinessInformation();
                Assert.NotEqual(0, created.ID);
                Assert.NotEqual(0, created.OvertimePayPolicy.ID);
                // A second read must return the row that the first read created rather than a new
                // one, which is why the IDs are compared.
                BusinessInformation info = s.BusinessInformationDataManager.ReadBusinessInformation();
                Assert.Equal(created.ID, info.ID);
                Assert.Empty(info.NonWorkingDays);
                id = info.ID;

                info.Name = "Acme";
                info.ContactInfo.BusinessName = "Acme Ltd";
                info.ContactInfo.City = "Springfield";
                info.ScheduleValidationOptions.IsScheduleLockOn = true;
                info.ScheduleValidationOptions.ScheduleLockDayOffset = 3;
                // Validation tests are switched on or off one at a time by enum key. Only
                // TaskIsOverlapped is turned off here, so the later read can show that the other
                // keys keep their enabled default.
                info.ScheduleValidationOptions.SetIsEnabled(ScheduleValidationOptions.ValidationTest.TaskIsOverlapped, false);
                info.ScheduleValidationOptions.SetColor(ScheduleValidationOptions.ValidationTest.AssignmentIsDuplicated, System.Drawing.Color.Blue);
                // WorkWeekStartDay is stored one-based. DayOfWeek.Monday is 1, so the value saved
                // is 2, and the read-back check at WorkWeekStartDayOfWeek expects Monday again.
                info.WorkWeekStartDay = (int)DayOfWeek.Monday + 1;
                info.SetVisibleDay(DayOfWeek.Sunday, false);
                info.OvertimePayPolicy.Code = "OT2";
                info.OvertimePayPolicy.OvertimeResetFrequencyEnum = OvertimePayPolicy.Frequency.TwoWeeks;
                info.OvertimePayPolicy.ReferenceOvertimePeriodStartDate = new DateTime(2026, 1, 5);
                info.OvertimePayPolicy.DailyDurationBeforeOvertime1 = 480;
                info.OvertimePayPolicy.DailyOvertimePayMultiplier1 = 1.5;
                info.NonWorkingDays.Add(new NonWorkingDay { Description = "New Year", Date = new DateTime(2026, 1, 1) });
                info.NonWorkingDays.Add(new NonWorkingDay { Description = "Boxing Day", Date = new DateTime(2026, 12, 26) });
                // One save stores the business row together with its contact info, validation
                // options, visible days, policy and both new non-working days.
                Assert.True(s.BusinessInformationDataManager.SaveBusinessInformation(info));
            }
            using (Session s = database.Open())
            {
                BusinessInformation info = s.BusinessInformationDataManager.ReadBusinessInformation();
                Assert.Equal(id, info.ID);
                Assert.Equal("Acme", info.Name);
                // The contact info had no ID before the save, so a nonzero ID here shows the save
                // inserted it as its own row.
                Assert.NotEqual(0, info.ContactInfo.ID);
                Assert.Equal("Acme Ltd", info.ContactInfo.BusinessName);
                Assert.Equal("Springfield", info.ContactInfo.City);
                Assert.True(info.ScheduleValidationOptions.IsScheduleLockOn);
                Assert.Equal(3, info.ScheduleValidationOptions.ScheduleLockDayOffset);
                Assert.False(info.ScheduleValidationOptions.GetIsEnabled(ScheduleValidationOptions.ValidationTest.TaskIsOverlapped));
                // This key was never touched, so it must still read as enabled. That shows
                // SetIsEnabled changed one key and left the rest alone.
                Assert.True(info.ScheduleValidationOptions.GetIsEnabled(ScheduleValidationOptions.ValidationTest.TaskIsDuplicated));
                // The colours are compared as ARGB integers because System.Drawing.Color equality
                // also compares the colour's name and known-colour state, not only its value.
                Assert.Equal(System.Drawing.Color.Blue.ToArgb(), info.ScheduleValidationOptions.GetColor(ScheduleValidationOptions.ValidationTest.AssignmentIsDuplicated).ToArgb());
                // The stored 2 is read back through WorkWeekStartDayOfWeek as DayOfWeek.Monday,
                // which confirms the plus-one mapping used when saving.
                Assert.Equal(DayOfWeek.Monday, info.WorkWeekStartDayOfWeek);
                Assert.False(info.IsVisibleDay(DayOfWeek.Sunday));
                Assert.True(info.IsVisibleDay(DayOfWeek.Saturday));
                Assert.Equal("OT2", info.OvertimePayPolicy.Code);
                Assert.Equal(OvertimePayPolicy.Frequency.TwoWeeks, info.OvertimePayPolicy.OvertimeResetFrequencyEnum);
                Assert.Equal(new DateTime(2026, 1, 5), info.OvertimePayPolicy.ReferenceOvertimePeriodStartDate);
                Assert.Equal(480, info.OvertimePayPolicy.DailyDurationBeforeOvertime1);
                Assert.Equal(1.5, info.OvertimePayPolicy.DailyOvertimePayMultiplier1);
                // The descriptions are sorted before comparing because the test does not depend on
                // the order in which non-working days are read.
                Assert.Equal(new[] { "Boxing Day", "New Year" }, info.NonWorkingDays.Select(d => d.Description).OrderBy(d => d));
                // Each non-working day read back must carry the parent row's ID as its foreign
                // key, even though the new days were added without one.
                Assert.All(info.NonWorkingDays, d => Assert.Equal(id, d.BusinessInformationID));

                // FindNonWorkingDay looks a day up by its date, and the object it returns is the
                // one in the list, so changing its description is stored by the next save.
                info.FindNonWorkingDay(new DateTime(2026, 1, 1)).Description = "New Year's Day";
                // Setting MarkedForDeletion on a child day is enough for SaveBusinessInformation
                // to delete it; the day stays in the in-memory list until the next read.
                info.FindNonWorkingDay(new DateTime(2026, 12, 26)).MarkedForDeletion = true;
                Assert.True(s.BusinessInformationDataManager.SaveBusinessInformation(info));
            }
            using (Session s = database.Open())
            {
                BusinessInformation info = s.BusinessInformationDataManager.ReadBusinessInformation();
                // After the save, exactly one day is left: the renamed one. The marked one is
                // gone.
                NonWorkingDay day = Assert.Single(info.NonWorkingDays);
                Assert.Equal("New Year's Day", day.Description);
                Assert.Equal(new DateTime(2026, 1, 1), day.Date);

                // Two-week periods from Monday 2026-01-05: 2026-01-20 lies in 01-19 .. 02-01.
                Assert.Equal(new DateTime(2026, 1, 19), info.GetWorkPeriodStartDate(new DateTime(2026, 1, 20)));
                // The period that contains the 20th runs 14 days, from the 19th through February
                // 1, so it ends 13 days after it starts.
                Assert.Equal(new DateTime(2026, 2, 1), info.GetWorkPeriodEndDate(new DateTime(2026, 1, 20)));
                // An offset of 1 moves one whole period forward. The current period starts on the
                // 19th, so the next starts 14 days later, on February 2.
                Assert.Equal(new DateTime(2026, 2, 2), info.GetWorkPeriodStartDate(new DateTime(2026, 1, 20), 1));
                // An offset of -1 asks for the previous period. It ends the day before the current
                // one starts, on the 18th.
                Assert.Equal(new DateTime(2026, 1, 18), info.GetWorkPeriodEndDate(new DateTime(2026, 1, 20), -1));
                // 2025-12-29 .. 2026-01-04 without Sundays and New Year's Day: 5 days.
                Assert.Equal(5, info.CountVisibleWorkingDates(new DateTime(2025, 12, 29), new DateTime(2026, 1, 4)));
                // The day after the 31st is the non-working New Year's Day, so the next visible
                // working date skips forward to the 2nd.
                Assert.Equal(new DateTime(2026, 1, 2), info.FindNextVisibleWorkingDate(new DateTime(2025, 12, 31)));
                // The count argument steps over that many visible working dates. From the 2nd,
                // Saturday the 3rd is the first; Sunday the 4th is hidden and skipped; Monday the
                // 5th is the second.
                Assert.Equal(new DateTime(2026, 1, 5), info.FindNextVisibleWorkingDate(new DateTime(2026, 1, 2), 2));
            }
        }

        /// <summary>
        /// Deleting the business row must take its policy, contact info and non-working days with
        /// it. The next read then creates a new default row. The test then switches the policy
        /// frequency in memory to check monthly, semi-monthly and backward weekly periods.
        /// </summary>
        [Fact]
        public void Delete_ThenReadCreatesFreshDefault_AndMonthlyPeriods()
        {
            int oldID, oldPolicyID;
            using (Session s = database.Open())
            {
                BusinessInformation info = s.BusinessInformationDataManager.ReadBusinessInformation();
                info.NonWorkingDays.Add(new NonWorkingDay { Description = "Holiday", Date = new DateTime(2026, 7, 4) });
                Assert.True(s.BusinessInformationDataManager.SaveBusinessInformation(info));
                // The old IDs are kept so the next session can show that the recreated row and
                // policy got new keys.
                oldID = info.ID; oldPolicyID = info.OvertimePayPolicy.ID;

                info = s.BusinessInformationDataManager.ReadBusinessInformation();
                // Marking the parent for deletion and saving removes the whole row, not just its
                // children, as the direct table queries in the next session confirm.
                info.MarkedForDeletion = true;
                Assert.True(s.BusinessInformationDataManager.SaveBusinessInformation(info));
            }
            using (Session s = database.Open())
            {
                // With no row left, this read takes the same path as on an empty database and
                // inserts a fresh default.
                BusinessInformation info = s.BusinessInformationDataManager.ReadBusinessInformation();
                Assert.NotEqual(0, info.ID);
                Assert.NotEqual(oldID, info.ID);
                Assert.NotEqual(oldPolicyID, info.OvertimePayPolicy.ID);
                Assert.Empty(info.NonWorkingDays);
                // the old row, its policy and its contact went with it
                Assert.Equal(new[] { info.ID }, Rows.Ids(database, "BusinessInformation"));
                Assert.Equal(new[] { info.OvertimePayPolicy.ID }, Rows.Ids(database, "OvertimePayPolicy"));
                Assert.Equal(new[] { info.ContactInfo.ID }, Rows.Ids(database, "ContactInfo"));
                // The holiday added before the delete must be gone as well, so no orphan
                // non-working days remain.
                Assert.Empty(Rows.Ids(database, "NonWorkingDay"));

                // The frequency is changed only in memory and never saved; the period helpers work
                // from the policy object they are given.
                info.OvertimePayPolicy.OvertimeResetFrequencyEnum = OvertimePayPolicy.Frequency.OneMonth;
                // A one-month period holds the 17th, so it runs from the first of the month to its
                // last day, the 28th in this February. The next period begins on March 1.
                Assert.Equal(new DateTime(2026, 2, 1), info.GetWorkPeriodStartDate(new DateTime(2026, 2, 17)));
                Assert.Equal(new DateTime(2026, 2, 28), info.GetWorkPeriodEndDate(new DateTime(2026, 2, 17)));
                Assert.Equal(new DateTime(2026, 3, 1), info.GetWorkPeriodStartDate(new DateTime(2026, 2, 17), 1));
                info.OvertimePayPolicy.OvertimeResetFrequencyEnum = OvertimePayPolicy.Frequency.SemiMonth;
                // A semi-monthly period splits the month at the 16th, so the 17th falls in the
                // second half, which runs from the 16th to the month's end. The first half ends on
                // the 15th, which the offset -1 check below expects.
                Assert.Equal(new DateTime(2026, 2, 16), info.GetWorkPeriodStartDate(new DateTime(2026, 2, 17)));
                Assert.Equal(new DateTime(2026, 2, 28), info.GetWorkPeriodEndDate(new DateTime(2026, 2, 17)));
                Assert.Equal(new DateTime(2026, 2, 15), info.GetWorkPeriodEndDate(new DateTime(2026, 2, 17), -1));
                // a week period dated after the day asked for
                info.OvertimePayPolicy.OvertimeResetFrequencyEnum = OvertimePayPolicy.Frequency.OneWeek;
                info.OvertimePayPolicy.ReferenceOvertimePeriodStartDate = new DateTime(2026, 3, 4);
                // The reference start is a Wednesday, later than the date asked for, so weekly
                // periods are counted backward from it. Seven days before the reference is the
                // 25th of February, and that period holds the 2nd.
                Assert.Equal(new DateTime(2026, 2, 25), info.GetWorkPeriodStartDate(new DateTime(2026, 3, 2)));
            }
        }

        /// <summary>
        /// With the minimum DateTime saved as the reference start, weekly periods are still
        /// expected to start on the configured work-week start day, here Wednesday.
        /// </summary>
        [Fact]
        public void NoReferenceDate_WeeksStartOnTheWorkWeekDay()
        {
            using (Session s = database.Open())
            {
                BusinessInformation info = s.BusinessInformationDataManager.ReadBusinessInformation();
                // Wednesday is DayOfWeek 3, so the one-based value stored is 4.
                info.WorkWeekStartDay = (int)DayOfWeek.Wednesday + 1;
                // DateTime.MinValue stands for no reference date. The next session expects it back
                // as a fixed early date, not as MinValue.
                info.OvertimePayPolicy.ReferenceOvertimePeriodStartDate = DateTime.MinValue;
                info.OvertimePayPolicy.OvertimeResetFrequencyEnum = OvertimePayPolicy.Frequency.OneWeek;
                Assert.True(s.BusinessInformationDataManager.SaveBusinessInformation(info));
            }
            using (Session s = database.Open())
            {
                BusinessInformation info = s.BusinessInformationDataManager.ReadBusinessInformation();
                // The value read back is the one the test expects in place of MinValue. The
                // asserts that follow show that weeks still line up on Wednesdays.
                Assert.Equal(new DateTime(1752, 12, 31), info.OvertimePayPolicy.ReferenceOvertimePeriodStartDate);
                // Monday the 9th lies in the week that starts on Wednesday the 4th, the most
                // recent Wednesday on or before it.
                Assert.Equal(new DateTime(2026, 3, 4), info.GetWorkPeriodStartDate(new DateTime(2026, 3, 9)));
                // That week ends six days after its start, on Tuesday the 10th.
                Assert.Equal(new DateTime(2026, 3, 10), info.GetWorkPeriodEndDate(new DateTime(2026, 3, 9)));
                // A date that is itself the work-week start day begins its own period, so the 11th
                // maps to itself.
                Assert.Equal(new DateTime(2026, 3, 11), info.GetWorkPeriodStartDate(new DateTime(2026, 3, 11)));
            }
        }
    }

    /// <summary>
    /// A helper that lets tests check table contents straight from SQL Server without the SDK, for
    /// example after a cascading delete.
    /// </summary>
    internal static class Rows
    {
        /// <summary>The IDs stored in a table, read past the SDK.</summary>
        internal static List<int> Ids(DatabaseFixture database, string table)
        {
            // Each call opens and disposes its own connection with the fixture's connection
            // string, separate from any open Session.
            using (SqlConnection connection = new SqlConnection(database.ConnectionString))
            {
                connection.Open();
                List<int> ids = new List<int>();
                // The table name is put inside square brackets in the SQL text. The IDs are sorted
                // so tests can compare them with a sorted or single-element array.
                using (SqlDataReader reader = new SqlCommand("SELECT ID FROM [" + table + "] ORDER BY ID", connection).ExecuteReader())
                {
                    while (reader.Read())
                        ids.Add(reader.GetInt32(0));
                }
                // An empty table gives an empty list, which the caller checks with Assert.Empty.
                return ids;
            }
        }
    }

    /// <summary>Job 2: portal settings.</summary>
    public class PortalInformationTests : IClassFixture<DatabaseFixture>
    {
        /// <summary>
        /// The fixture is shared by this class's tests in the same way as for
        /// BusinessInformationTests.
        /// </summary>
        private readonly DatabaseFixture database;

        public PortalInformationTests(DatabaseFixture database)
        {
            this.database = database;
        }

        /// <summary>
        /// The portal row is created on the first read. All its fields are saved and read back, and
        /// then a second save changes two of them while the rest keep their stored values.
        /// </summary>
        [Fact]
        public void DefaultOnEmptyDatabase_SaveAndChange()
        {
            int id;
            using (Session s = database.Open())
            {
                PortalInformation portal = s.PortalInformationDataManager.ReadPortalInformation();
                Assert.NotEqual(0, portal.ID);
                id = portal.ID;
                portal.CompanyCode = "ACME";
                portal.CompanyPassword = "secret";
                portal.AllowShiftTrade = true;
                portal.AllowTimeCard = false;
                portal.ScheduleViewPeriodLookAhead = 21;
                portal.MaxLatePunchOutDuration = 15;
                portal.NotifyAppUserViaSMS = true;
                portal.AvailabilityPeriodLookBack = 3;
                // One save stores every field set above. The next session checks each one to catch
                // any column that is not written or not read.
                Assert.True(s.PortalInformationDataManager.SavePortalInformation(portal));
            }
            using (Session s = database.Open())
            {
                // The read must return the same row that was created, not a second default.
                PortalInformation portal = s.PortalInformationDataManager.ReadPortalInformation();
                Assert.Equal(id, portal.ID);
                Assert.Equal("ACME", portal.CompanyCode);
                Assert.Equal("secret", portal.CompanyPassword);
                Assert.True(portal.AllowShiftTrade);
                Assert.False(portal.AllowTimeCard);
                Assert.Equal(21, portal.ScheduleViewPeriodLookAhead);
                Assert.Equal(15, portal.MaxLatePunchOutDuration);
                Assert.True(portal.NotifyAppUserViaSMS);
                Assert.Equal(3, portal.AvailabilityPeriodLookBack);

                // Only these two fields change, so the later check of CompanyCode shows the update
                // left the untouched columns as they were.
                portal.AllowShiftTrade = false;
                portal.ScheduleViewPeriodLookAhead = 7;
                Assert.True(s.PortalInformationDataManager.SavePortalInformation(portal));
            }
            using (Session s = database.Open())
            {
                PortalInformation portal = s.PortalInformationDataManager.ReadPortalInformation();
                Assert.Equal(id, portal.ID);
                Assert.False(portal.AllowShiftTrade);
                Assert.Equal(7, portal.ScheduleViewPeriodLookAhead);
                Assert.Equal("ACME", portal.CompanyCode);
            }
        }
    }

    /// <summary>Job 3: configuration and new employee codes.</summary>
    public class ConfigurationTests : IClassFixture<DatabaseFixture>
    {
        /// <summary>
        /// Shared database fixture for the configuration tests, injected by xUnit per class.
        /// </summary>
        private readonly DatabaseFixture database;

        public ConfigurationTests(DatabaseFixture database)
        {
            this.database = database;
        }

        /// <summary>
        /// The configuration row is created on the first read. SMTP settings and an e-mail template
        /// definition are saved with it, and then the employee-code counter is driven through
        /// reserve, cancel and commit steps.
        /// </summary>
        [Fact]
        public void DefaultOnEmptyDatabase_SaveAndNewNumbers()
        {
            using (Session s = database.Open())
            {
                ConfigurationDataManager manager = s.ConfigurationDataManager;
                Configuration configuration = manager.ReadConfiguration();
                Assert.NotEqual(0, configuration.ID);
                // A repeated read must return the same row, so creating the default happens only
                // once.
                Assert.Equal(configuration.ID, manager.ReadConfiguration().ID);
                configuration.LastEmployeeCode = "EMP009";
                configuration.SmtpHost = "mail.example.com";
                configuration.SmtpPort = 587;
                configuration.SmtpUseSsl = true;
                configuration.FromEmailAddress = "office@example.com";
                DefinitionCategory templates = s.DefinitionDataManager.ReadDefinitionCategory(DefinitionCategory.CategoryEnum.EmailTemplate);
                templates.Definitions.Add(new Definition { Description = "Weekly schedule", ShortDescription = "WS" });
                // The template category is saved before it is linked so that its new definition
                // has an ID the configuration can refer to.
                Assert.True(s.DefinitionDataManager.SaveDefinitionCategory(templates));
                // The configuration holds a reference to the saved definition. The next session
                // reads the description back through that link.
                configuration.EmailScheduleTemplate = templates.Definitions[0];
                Assert.True(manager.SaveConfiguration(configuration));
            }
            using (Session s = database.Open())
            {
                ConfigurationDataManager manager = s.ConfigurationDataManager;
                Configuration configuration = manager.ReadConfiguration();
                Assert.Equal("EMP009", configuration.LastEmployeeCode);
                Assert.Equal("mail.example.com", configuration.SmtpHost);
                Assert.Equal(587, configuration.SmtpPort);
                Assert.True(configuration.SmtpUseSsl);
                // SmtpUseCredentials was never set, so it must read back as false.
                Assert.False(configuration.SmtpUseCredentials);
                Assert.Equal("office@example.com", configuration.FromEmailAddress);
                Assert.Equal("Weekly schedule", configuration.EmailScheduleTemplate.Description);

                // reserve, cancel: the last code goes back
                Assert.Equal("EMP10", manager.GenerateNewNumber(ConfigurationDataManager.NewNumberStyle.EmployeeCode));
                Assert.Equal("EMP10", manager.ReadConfiguration().LastEmployeeCode);
                // Cancel puts back the code that was stored before this manager's reservation,
                // because nothing newer has replaced it.
                manager.CancelNewNumber(ConfigurationDataManager.NewNumberStyle.EmployeeCode);
                Assert.Equal("EMP009", manager.ReadConfiguration().LastEmployeeCode);

                // reserve, commit another number: that number stays
                Assert.Equal("EMP10", manager.GenerateNewNumber(ConfigurationDataManager.NewNumberStyle.EmployeeCode));
                // Committing a different, higher code records that code as the last one instead of
                // the reserved EMP10.
                manager.CommitNewNumber(ConfigurationDataManager.NewNumberStyle.EmployeeCode, "EMP012");
                Assert.Equal("EMP012", manager.ReadConfiguration().LastEmployeeCode);
                // Numbering continues from the committed code: the digits 012 become 13.
                Assert.Equal("EMP13", manager.GenerateNewNumber(ConfigurationDataManager.NewNumberStyle.EmployeeCode));
                manager.CommitNewNumber(ConfigurationDataManager.NewNumberStyle.EmployeeCode, "EMP13");
            }
            using (Session s = database.Open())
            {
                Configuration configuration = s.ConfigurationDataManager.ReadConfiguration();
                Assert.Equal("EMP13", configuration.LastEmployeeCode);
                Assert.Equal("mail.example.com", configuration.SmtpHost);
            }
        }

        /// <summary>
        /// Two sessions open at the same time share one configuration row and reserve codes in
        /// turn. The test checks which cancel or commit may move the last code back. It also checks
        /// suffix handling for a code with no digits, digits inside the code, and an empty code.
        /// </summary>
        [Fact]
        public void NumberRules_CancelKeepsANewerCode()
        {
            // Each session has its own ConfigurationDataManager, so each keeps its own pending
            // reservation while both write to the same row.
            using (Session first = database.Open())
            using (Session second = database.Open())
            {
                ConfigurationDataManager a = first.ConfigurationDataManager;
                ConfigurationDataManager b = second.ConfigurationDataManager;
                Configuration configuration = a.ReadConfiguration();
                configuration.LastEmployeeCode = "ABC";
                Assert.True(a.SaveConfiguration(configuration));
                // A code with no trailing digits gets 1 appended, so ABC becomes ABC1.
                Assert.Equal("ABC1", a.GenerateNewNumber(ConfigurationDataManager.NewNumberStyle.EmployeeCode));
                // The second manager numbers from the stored ABC1, not from the original ABC,
                // because the first reservation has already been written.
                Assert.Equal("ABC2", b.GenerateNewNumber(ConfigurationDataManager.NewNumberStyle.EmployeeCode));
                // the first reservation was overtaken: cancelling it keeps ABC2
                a.CancelNewNumber(ConfigurationDataManager.NewNumberStyle.EmployeeCode);
                // The first manager's reserved code is no longer the last one stored, so its
                // cancel leaves ABC2 in place.
                Assert.Equal("ABC2", a.ReadConfiguration().LastEmployeeCode);
                b.CancelNewNumber(ConfigurationDataManager.NewNumberStyle.EmployeeCode);
                // The second manager's code is still the latest, so its cancel restores the code
                // it saw before reserving, ABC1.
                Assert.Equal("ABC1", b.ReadConfiguration().LastEmployeeCode);
                // a cancel with nothing reserved changes nothing
                b.CancelNewNumber(ConfigurationDataManager.NewNumberStyle.EmployeeCode);
                // The check goes through the other manager to show that the stored row itself was
                // unchanged.
                Assert.Equal("ABC1", a.ReadConfiguration().LastEmployeeCode);
                // an overtaken reservation committed late does not move the counter back
                Assert.Equal("ABC2", a.GenerateNewNumber(ConfigurationDataManager.NewNumberStyle.EmployeeCode));
                // Both managers now hold reservations again. The second one has the newer code,
                // ABC3.
                Assert.Equal("ABC3", b.GenerateNewNumber(ConfigurationDataManager.NewNumberStyle.EmployeeCode));
                // Committing the older ABC2 must not lower the stored code, which stays ABC3.
                a.CommitNewNumber(ConfigurationDataManager.NewNumberStyle.EmployeeCode, "ABC2");
                // The next reservation follows ABC3, which shows the late commit did not move the
                // counter back.
                Assert.Equal("ABC4", a.GenerateNewNumber(ConfigurationDataManager.NewNumberStyle.EmployeeCode));
                // Only the trailing digits are incremented. The 7 inside the code stays, and 9
                // becomes 10.
                Assert.Equal("A7B10", NextCode(a, "A7B9"));
                // An empty last code has no prefix and no digits, so numbering starts at 1.
                Assert.Equal("1", NextCode(a, ""));
            }
        }

        /// <summary>
        /// When a second configuration row exists, reads and numbering must use the row with the
        /// lowest ID. The extra row is deleted again at the end.
        /// </summary>
        [Fact]
        public void SecondRow_LowestIDIsReadAndNumbered()
        {
            using (Session s = database.Open())
            {
                ConfigurationDataManager manager = s.ConfigurationDataManager;
                Configuration first = manager.ReadConfiguration();
                first.LastEmployeeCode = "F1";
                Assert.True(manager.SaveConfiguration(first));
                // A Configuration built with new has no ID, so saving it inserts a second row
                // instead of updating the first.
                Configuration extra = new Configuration { LastEmployeeCode = "X7", SmtpHost = "extra" };
                Assert.True(manager.SaveConfiguration(extra));
                Assert.True(extra.ID > first.ID);

                // The read still returns the original row, the one with the lower ID.
                Assert.Equal(first.ID, manager.ReadConfiguration().ID);
                // Numbering uses the lowest-ID row's code, F1 to F2, and ignores X7 in the extra
                // row.
                Assert.Equal("F2", manager.GenerateNewNumber(ConfigurationDataManager.NewNumberStyle.EmployeeCode));
                Assert.Equal("F2", manager.ReadConfiguration().LastEmployeeCode);
                // Deletion uses the same save call with MarkedForDeletion, so only the original
                // row is left.
                extra.MarkedForDeletion = true;
                Assert.True(manager.SaveConfiguration(extra));
            }
        }

        /// <summary>
        /// Stores a given last code and returns the code reserved from it. This lets one test try
        /// several suffix cases through the real save-then-generate path.
        /// </summary>
        private static string NextCode(ConfigurationDataManager manager, string last)
        {
            Configuration configuration = manager.ReadConfiguration();
            configuration.LastEmployeeCode = last;
            Assert.True(manager.SaveConfiguration(configuration));
            return manager.GenerateNewNumber(ConfigurationDataManager.NewNumberStyle.EmployeeCode);
        }
    }

    /// <summary>Job 4: app users with their role and locations.</summary>
    public class AppUserTests : IClassFixture<DatabaseFixture>
    {
        /// <summary>
        /// Shared database fixture for the app-user tests.
        /// </summary>
        private readonly DatabaseFixture database;

        public AppUserTests(DatabaseFixture database)
        {
            this.database = database;
        }

        /// <summary>
        /// Saves a user with a role, contact e-mail and two locations next to a second user with
        /// none. It then replaces one location and checks that both the link rows and the list
        /// order come back as expected.
        /// </summary>
        [Fact]
        public void SaveWithRoleAndTwoLocations_ThenSwapOneLocation()
        {
            int userID, northID, southID, eastID;
            using (Session s = database.Open())
            {
                Location north = new Location { Code = "N", Description = "North" };
                Location south = new Location { Code = "S", Description = "South" };
                Location east = new Location { Code = "E", Description = "East" };
                Assert.True(s.LocationDataManager.SaveLocation(north));
                Assert.True(s.LocationDataManager.SaveLocation(south));
                Assert.True(s.LocationDataManager.SaveLocation(east));
                northID = north.ID; southID = south.ID; eastID = east.ID;

                // The role must be saved first so it has an ID the users can refer to.
                AppUserRole manager = new AppUserRole { Description = "Manager", Privileges1 = 7 };
                Assert.True(s.AppUserRoleDataManager.SaveAppUserRole(manager));

                AppUser zed = new AppUser { Name = "zed", Password = "pw", Notes = "second", AppUserRole = manager };
                zed.ContactInfo.EmailAddress = "zed@example.com";
                // Each AppUserLocation wraps a saved Location. The link rows themselves are
                // created when the user is saved.
                zed.AppUserLocations.Add(new AppUserLocation(north));
                zed.AppUserLocations.Add(new AppUserLocation(south));
                Assert.True(s.AppUserDataManager.SaveAppUser(zed));
                Assert.NotEqual(0, zed.ID);
                userID = zed.ID;
                // A second user with no locations lets the list read show an empty location
                // collection and the order of users.
                Assert.True(s.AppUserDataManager.SaveAppUser(new AppUser { Name = "amy", AppUserRole = manager }));
            }
            using (Session s = database.Open())
            {
                // Reading by ID loads the role and the contact info together with the user.
                AppUser zed = s.AppUserDataManager.ReadAppUser(userID);
                Assert.Equal("zed", zed.Name);
                Assert.Equal("pw", zed.Password);
                Assert.Equal("second", zed.Notes);
                Assert.Equal("zed@example.com", zed.ContactInfo.EmailAddress);
                Assert.Equal("Manager", zed.AppUserRole.Description);
                Assert.Equal(7, zed.AppUserRole.Privileges1);
                // GenerateFilteredLocationIDs returns the IDs of the linked locations. They are
                // sorted because the order of the links is not part of the contract.
                Assert.Equal(new[] { northID, southID }, zed.GenerateFilteredLocationIDs().OrderBy(i => i));
                Assert.Equal(new[] { "North", "South" }, zed.AppUserLocations.Select(l => l.Location.Description).OrderBy(d => d));

                // Removing the north link from the list is enough for the save to delete that row;
                // it is not marked for deletion.
                zed.AppUserLocations.RemoveAll(l => l.Location.ID == northID);
                // The east location is given only by its ID, through the Location(int)
                // constructor. The later read must still resolve its description.
                zed.AppUserLocations.Add(new AppUserLocation(new Location(eastID)));
                zed.Notes = "changed";
                Assert.True(s.AppUserDataManager.SaveAppUser(zed));
            }
            using (Session s = database.Open())
            {
                // The filter keeps the list's own order. The expected order puts the user saved
                // second first, so the list is expected in name order.
                List<AppUser> users = s.AppUserDataManager.ReadAppUserList().Where(u => u.Name == "amy" || u.Name == "zed").ToList();
                // Each user in the list comes with its locations and contact info, as the checks
                // below rely on.
                Assert.Equal(new[] { "amy", "zed" }, users.Select(u => u.Name));
                Assert.Empty(users[0].AppUserLocations);
                AppUser zed = users[1];
                Assert.Equal("changed", zed.Notes);
                Assert.Equal("zed@example.com", zed.ContactInfo.EmailAddress);
                Assert.Equal(new[] { southID, eastID }, zed.GenerateFilteredLocationIDs().OrderBy(i => i));
                Assert.Equal(new[] { "East", "South" }, zed.AppUserLocations.Select(l => l.Location.Description).OrderBy(d => d));
            }
        }

        /// <summary>
        /// Checks how saved location links are matched to existing rows. A new link to a location
        /// that is already linked reuses the existing row's ID. A link carrying another user's row
        /// ID is inserted as a new row. A kept row moved to another location keeps its ID. Deleting
        /// the user removes its contact info row but not the other user's.
        /// </summary>
        [Fact]
        public void LocationsMatchedByLocation_ForeignIDReinserted_DeleteRemovesLocations()
        {
            int annID, annContactID, bobContactID;
            using (Session s = database.Open())
            {
                List<Location> locations = new List<Location>();
                for (int i = 0; i < 3; i++)
                {
                    Location location = new Location { Code = "L" + i, Description = "Location " + i };
                    Assert.True(s.LocationDataManager.SaveLocation(location));
                    locations.Add(location);
                }
                // A user created without contact details still gets a ContactInfo row on save,
                // which the nonzero ID check below shows.
                AppUser ann = new AppUser { Name = "ann" };
                ann.AppUserLocations.Add(new AppUserLocation(locations[0]));
                ann.AppUserLocations.Add(new AppUserLocation(locations[1]));
                Assert.True(s.AppUserDataManager.SaveAppUser(ann));
                annID = ann.ID;
                annContactID = ann.ContactInfo.ID;
                Assert.NotEqual(0, annContactID);
                AppUser bob = new AppUser { Name = "bob" };
                bob.AppUserLocations.Add(new AppUserLocation(locations[2]));
                Assert.True(s.AppUserDataManager.SaveAppUser(bob));
                bobContactID = bob.ContactInfo.ID;
                // The link row IDs are kept so the next steps can tell which rows were reused and
                // which were newly inserted.
                int annLocation1 = ann.AppUserLocations.Single(l => l.Location.ID == locations[1].ID).ID;
                int bobLocation2 = bob.AppUserLocations[0].ID;

                // a fresh list: location 1 again (no ID), location 2 under bob's row ID; location 0 dropped
                AppUser annAgain = s.AppUserDataManager.ReadAppUser(ann.ID);
                // The list is rebuilt from nothing. The save has to work out from Location which
                // stored rows survive, and location 0's row is removed because it is absent.
                annAgain.AppUserLocations.Clear();
                annAgain.AppUserLocations.Add(new AppUserLocation(locations[1]));
                // This link carries the other user's row ID but points at location 2. The save
                // must not take over that row, as the two checks below require.
                annAgain.AppUserLocations.Add(new AppUserLocation(bobLocation2) { Location = locations[2] });
                Assert.True(s.AppUserDataManager.SaveAppUser(annAgain));

                AppUser annRead = s.AppUserDataManager.ReadAppUser(ann.ID);
                Assert.Equal(new[] { locations[1].ID, locations[2].ID }, annRead.GenerateFilteredLocationIDs().OrderBy(i => i));
                // The link to location 1 had no ID but matched the stored row by location, so it
                // keeps the original row ID.
                Assert.Equal(annLocation1, annRead.AppUserLocations.Single(l => l.Location.ID == locations[1].ID).ID);
                // Location 2 gets a new row for this user instead of reusing the foreign row ID.
                Assert.NotEqual(bobLocation2, annRead.AppUserLocations.Single(l => l.Location.ID == locations[2].ID).ID);
                // The other user's link is left untouched and still points at location 2.
                Assert.Equal(new[] { locations[2].ID }, s.AppUserDataManager.ReadAppUser(bob.ID).GenerateFilteredLocationIDs());

                // a kept row moved to another location is updated in place; a row marked for deletion goes
                annRead.AppUserLocations.Single(l => l.ID == annLocation1).Location = locations[0];
                // The row marked for deletion is removed on save while the moved row stays with
                // its ID.
                annRead.AppUserLocations.Single(l => l.Location.ID == locations[2].ID).MarkedForDeletion = true;
                Assert.True(s.AppUserDataManager.SaveAppUser(annRead));
                annRead = s.AppUserDataManager.ReadAppUser(ann.ID);
                // Exactly one link is left. Its ID is the original row's, and it now points at
                // location 0, so the move was stored as an update, not as a delete followed by an
                // insert.
                AppUserLocation kept = Assert.Single(annRead.AppUserLocations);
                Assert.Equal(annLocation1, kept.ID);
                Assert.Equal("Location 0", kept.Location.Description);

                // Deleting the user must also delete its link rows and its contact info row.
                annRead.MarkedForDeletion = true;
                Assert.True(s.AppUserDataManager.SaveAppUser(annRead));
            }
            using (Session s = database.Open())
            {
                AppUser bob = Assert.Single(s.AppUserDataManager.ReadAppUserList().Where(u => u.Name == "ann" || u.Name == "bob"));
                Assert.Equal("bob", bob.Name);
                Assert.Single(bob.AppUserLocations);
                // Reading a deleted user by ID gives an object with ID 0 rather than null.
                Assert.Equal(0, s.AppUserDataManager.ReadAppUser(annID).ID);
                // The deleted user's contact info row is gone from the table, while the other
                // user's row is still there.
                Assert.DoesNotContain(annContactID, Rows.Ids(database, "ContactInfo"));
                Assert.Contains(bobContactID, Rows.Ids(database, "ContactInfo"));
            }
        }

        /// <summary>
        /// Saves 55 location links in one go and checks that each in-memory link object receives
        /// its own database ID. It then drops two links, deletes the user, and checks that each
        /// removed row adds one delete-log entry.
        /// </summary>
        [Fact]
        public void FiftyFiveLocations_BulkCopied_ThenDropTwoAndDeleteUser_SameObject()
        {
            using (Session s = database.Open())
            {
                AppUser user = new AppUser { Name = "many" };
                // Each location is saved on its own first so the links point at rows that exist.
                for (int i = 0; i < 55; i++)
                {
                    Location location = new Location { Code = "B" + i, Description = "Bulk " + i };
                    Assert.True(s.LocationDataManager.SaveLocation(location));
                    user.AppUserLocations.Add(new AppUserLocation(location));
                }
                // The IDs of the new link rows are written back onto the same AppUserLocation
                // objects that were saved, which the next two checks rely on.
                Assert.True(s.AppUserDataManager.SaveAppUser(user));
                // 55 distinct IDs and no zero ID means every link got its own stored row.
                Assert.Equal(55, user.AppUserLocations.Select(l => l.ID).Distinct().Count());
                Assert.DoesNotContain(0, user.AppUserLocations.Select(l => l.ID));
                List<int> ids = user.AppUserLocations.Select(l => l.Location.ID).OrderBy(i => i).ToList();
                AppUser read = s.AppUserDataManager.ReadAppUser(user.ID);
                Assert.Equal(ids, read.GenerateFilteredLocationIDs().OrderBy(i => i));
                // A fresh read returns exactly the link row IDs that were written back onto the
                // saved objects.
                Assert.Equal(user.AppUserLocations.Select(l => l.ID).OrderBy(i => i), read.AppUserLocations.Select(l => l.ID).OrderBy(i => i));

                // two locations dropped, then the user deleted: each removed row leaves one delete log entry
                List<int> dropped = read.AppUserLocations.Take(2).Select(l => l.ID).OrderBy(i => i).ToList();
                // The delete log may already hold entries from earlier tests, so it is snapshotted
                // here and later compared with Except.
                List<int> before = DeletedKeys("AppUserLocation");
                // The first two links are the ones whose IDs were recorded in dropped. Removing
                // them from the list is enough for the save to delete them.
                read.AppUserLocations.RemoveRange(0, 2);
                Assert.True(s.AppUserDataManager.SaveAppUser(read));
                Assert.Equal(53, s.AppUserDataManager.ReadAppUser(user.ID).AppUserLocations.Count);
                // Except keeps the order of the query, which is sorted by PrimaryKey, so it can be
                // compared with the sorted dropped list.
                Assert.Equal(dropped, DeletedKeys("AppUserLocation").Except(before));
                read.MarkedForDeletion = true;
                Assert.True(s.AppUserDataManager.SaveAppUser(read));
                Assert.Equal(0, s.AppUserDataManager.ReadAppUser(user.ID).ID);
                // After the user is deleted, the new log entries together cover all 55 link rows:
                // the two dropped earlier and the 53 removed with the user.
                Assert.Equal(user.AppUserLocations.Select(l => l.ID).OrderBy(i => i), DeletedKeys("AppUserLocation").Except(before));
                // The user row's own delete is logged under the AppUser table name.
                Assert.Contains(user.ID, DeletedKeys("AppUser"));
            }
        }

        /// <summary>
        /// Reads the primary keys logged as deletes for one table, sorted, over a separate
        /// connection that the SDK's Session does not use.
        /// </summary>
        private List<int> DeletedKeys(string table)
        {
            using (SqlConnection connection = new SqlConnection(database.ConnectionString))
            {
                connection.Open();
                // The table name is passed as a parameter, and only delete actions are kept, so
                // other log entries for the same table do not show up.
                SqlCommand command = new SqlCommand("SELECT PrimaryKey FROM DatabaseUpdateLog WHERE IsDeleteAction = 1 AND TableName = @table ORDER BY PrimaryKey", connection);
                command.Parameters.AddWithValue("@table", table);
                List<int> keys = new List<int>();
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                        keys.Add(reader.GetInt32(0));
                }
                return keys;
            }
        }
    }

    /// <summary>Job 5: app-user roles.</summary>
    public class AppUserRoleTests : IClassFixture<DatabaseFixture>
    {
        /// <summary>
        /// Shared database fixture for the role tests.
        /// </summary>
        private readonly DatabaseFixture database;

        public AppUserRoleTests(DatabaseFixture database)
        {
            this.database = database;
        }

        /// <summary>
        /// Saves two roles with different privilege fields, updates one and deletes the other. A
        /// third session then checks that exactly one role remains, with the changed values.
        /// </summary>
        [Fact]
        public void SaveTwo_ChangeOne_DeleteOne()
        {
            int clerkID, adminID;
            using (Session s = database.Open())
            {
                AppUserRole clerk = new AppUserRole { Description = "Clerk", Privileges1 = 1, Privileges5 = 16, Notes = "front desk" };
                // A privilege field of -1 must come back as -1, so the value is stored as a signed
                // integer without masking.
                AppUserRole admin = new AppUserRole { Description = "Admin", Privileges1 = -1, Privileges3 = 255 };
                Assert.True(s.AppUserRoleDataManager.SaveAppUserRole(clerk));
                Assert.True(s.AppUserRoleDataManager.SaveAppUserRole(admin));
                clerkID = clerk.ID; adminID = admin.ID;
                Assert.NotEqual(clerkID, adminID);
            }
            using (Session s = database.Open())
            {
                AppUserRole clerk = s.AppUserRoleDataManager.ReadAppUserRole(clerkID);
                Assert.Equal("Clerk", clerk.Description);
                Assert.Equal(1, clerk.Privileges1);
                Assert.Equal(16, clerk.Privileges5);
                Assert.Equal("front desk", clerk.Notes);
                Assert.Equal(new[] { "Admin", "Clerk" }, s.AppUserRoleDataManager.ReadAppUserRoleList().Select(r => r.Description).OrderBy(d => d));

                clerk.Privileges2 = 4;
                clerk.Description = "Senior clerk";
                Assert.True(s.AppUserRoleDataManager.SaveAppUserRole(clerk));
                AppUserRole admin = s.AppUserRoleDataManager.ReadAppUserRole(adminID);
                // The unchanged role still returns its own privilege values after the other role
                // was updated.
                Assert.Equal(-1, admin.Privileges1);
                Assert.Equal(255, admin.Privileges3);
                // Deletion uses the same save method, with the role marked for deletion.
                admin.MarkedForDeletion = true;
                Assert.True(s.AppUserRoleDataManager.SaveAppUserRole(admin));
            }
            using (Session s = database.Open())
            {
                AppUserRole clerk = Assert.Single(s.AppUserRoleDataManager.ReadAppUserRoleList());
                Assert.Equal(clerkID, clerk.ID);
                Assert.Equal("Senior clerk", clerk.Description);
                Assert.Equal(4, clerk.Privileges2);
                // Reading the deleted role's ID gives an object with ID 0 rather than null.
                Assert.Equal(0, s.AppUserRoleDataManager.ReadAppUserRole(adminID).ID);
            }
        }
    }

    /// <summary>Job 6: to-dos.</summary>
    public class ToDoTests : IClassFixture<DatabaseFixture>
    {
        /// <summary>
        /// Shared database fixture for the to-do tests.
        /// </summary>
        private readonly DatabaseFixture database;

        public ToDoTests(DatabaseFixture database)
        {
            this.database = database;
        }

        /// <summary>
        /// Saves an active to-do with a status and an inactive completed one. It then changes the
        /// first, including a status looked up by short code, deletes the second, and checks that
        /// only the changed one remains.
        /// </summary>
        [Fact]
        public void SaveTwo_ChangeOne_DeleteOne()
        {
            int callID, fileID;
            using (Session s = database.Open())
            {
                // The to-do list must start empty, so the count check below counts only the two
                // saved here.
                Assert.Empty(s.ToDoDataManager.ReadToDos());
                DefinitionCategory statuses = s.DefinitionDataManager.ReadDefinitionCategory(DefinitionCategory.CategoryEnum.ToDoStatus);
                statuses.Definitions.Add(new Definition { Description = "Open", ShortDescription = "OP" });
                statuses.Definitions.Add(new Definition { Description = "Completed", ShortDescription = "CP" });
                // The status category is saved first so each definition has an ID the to-do can
                // point to.
                Assert.True(s.DefinitionDataManager.SaveDefinitionCategory(statuses));
                // IsActive is not set here, so the later read shows that a new to-do is active by
                // default.
                ToDo call = new ToDo { Description = "Call supplier", Notes = "before noon", DateDue = new DateTime(2026, 3, 2), ToDoStatus = statuses.Definitions[0] };
                // An inactive to-do with a completion date checks that both fields are saved
                // independently.
                ToDo file = new ToDo { Description = "File report", DateDue = new DateTime(2026, 3, 9), IsActive = false, DateCompleted = new DateTime(2026, 3, 8) };
                Assert.True(s.ToDoDataManager.SaveToDo(call));
                Assert.True(s.ToDoDataManager.SaveToDo(file));
                callID = call.ID; fileID = file.ID;
            }
            using (Session s = database.Open())
            {
                ToDo call = s.ToDoDataManager.ReadToDo(callID);
                Assert.Equal("Call supplier", call.Description);
                Assert.Equal("before noon", call.Notes);
                Assert.Equal(new DateTime(2026, 3, 2), call.DateDue);
                // True although never set, which confirms the default for new to-dos.
                Assert.True(call.IsActive);
                Assert.Equal("OP", call.ToDoStatus.ShortDescription);
                ToDo file = s.ToDoDataManager.ReadToDo(fileID);
                Assert.False(file.IsActive);
                Assert.Equal(new DateTime(2026, 3, 8), file.DateCompleted);
                Assert.Equal(2, s.ToDoDataManager.ReadToDos().Count);

                call.Notes = "after lunch";
                // FindDefinition looks the status up by its short description, here CP. The final
                // read shows it resolves to Completed.
                call.ToDoStatus = s.DefinitionDataManager.ReadDefinitionCategory(DefinitionCategory.CategoryEnum.ToDoStatus).FindDefinition("CP");
                call.DateDue = new DateTime(2026, 3, 3);
                Assert.True(s.ToDoDataManager.SaveToDo(call));
                // Deleting through the save call removes the second to-do, so only one is left in
                // the final list.
                file.MarkedForDeletion = true;
                Assert.True(s.ToDoDataManager.SaveToDo(file));
            }
            using (Session s = database.Open())
            {
                ToDo call = Assert.Single(s.ToDoDataManager.ReadToDos());
                Assert.Equal(callID, call.ID);
                Assert.Equal("after lunch", call.Notes);
                Assert.Equal("Completed", call.ToDoStatus.Description);
                Assert.Equal(new DateTime(2026, 3, 3), call.DateDue);
                // The deleted to-do reads back with ID 0, like the other deleted entities in this
                // file.
                Assert.Equal(0, s.ToDoDataManager.ReadToDo(fileID).ID);
            }
        }
    }
}
