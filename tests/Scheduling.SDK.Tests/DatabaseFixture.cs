using System;
using System.Data.SqlClient;
using System.IO;
using System.Text.RegularExpressions;
using TORSATRA.SnapSchedulePremium.SDK;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Scheduling.SDK.Tests
{
    /// <summary>
    /// A fresh database on the SQL Server stand-in for each test class, made as an administrator
    /// would: CREATE DATABASE on a server-level connection, then the shipped schema script.
    /// </summary>
    public class DatabaseFixture
    {
        public static string Server
        {
            // The port comes from SQL_STANDIN_PORT and falls back to 14330 when that variable is
            // unset.
            get { return "127.0.0.1," + (Environment.GetEnvironmentVariable("SQL_STANDIN_PORT") ?? "14330"); }
        }

        public string ConnectionString { get; private set; }

        public DatabaseFixture()
        {
            // T plus a dash-free GUID gives each fixture instance a database name of its own.
            ConnectionString = CreateDatabase("T" + Guid.NewGuid().ToString("N"));
        }

        public static string CreateDatabase(string name)
        {
            Execute(ConnectionStringFor(string.Empty), "CREATE DATABASE [" + name + "]");
            string script = File.ReadAllText(FindScript());
            // GO is a client batch separator, not T-SQL, so the script is cut on lines that hold
            // only GO, in any letter case.
            foreach (string batch in Regex.Split(script, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
            {
                if (batch.Trim().Length > 0)
                    Execute(ConnectionStringFor(name), batch);
            }
            return ConnectionStringFor(name);
        }

        public static string ConnectionStringFor(string database)
        {
            return string.Format("Data Source={0};Initial Catalog={1};User ID=sa;Password=standin", Server, database);
        }

        public static void Execute(string connectionString, string sql)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                connection.Open();
                new SqlCommand(sql, connection).ExecuteNonQuery();
            }
        }

        public Session Open()
        {
            Session session = new Session();
            session.OpenDatabase(ConnectionString);
            return session;
        }

        private static string FindScript()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test output folder to the one that holds Scheduling.SDK.csproj.
            while (!File.Exists(Path.Combine(dir, "Scheduling.SDK.csproj")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            return Path.Combine(dir, "src", "SnapSchedulePremium", "SDK", "Database.sql");
        }
    }
}
