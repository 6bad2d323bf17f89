using System;
using TORSATRA.SnapSchedulePremium.SDK;
using TORSATRA.SnapSchedulePremium.SDK.Exceptions;
using Xunit;

namespace Scheduling.SDK.Tests
{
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
            Session session = new Session();
            session.OpenDatabase(database.ConnectionString);
            Assert.Equal(5.903, session.Version);
            session.CloseDatabase();
            Assert.Throws<DatabaseOperationException>(() => session.CloseDatabase());
        }
    }
}
