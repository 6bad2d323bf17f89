/*
 * Builds a fresh scheduling database on a SQL Server and exercises the SDK against it. Main first
 * sends CREATE DATABASE over a connection with no catalog. It then runs the schema script found by
 * FindScript on the new database, one batch at a time through Execute. Next it opens a Session on
 * that database, saves a location and an employee whose home is that location, reads both back by
 * the IDs of the saved objects and prints them. Every connection string comes from
 * ConnectionString.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Text.RegularExpressions;
using TORSATRA.SnapSchedulePremium.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.BusinessInfo;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.EmployeeInfo;

namespace Example
{
    /// <summary>
    /// Creates a scheduling database on a SQL Server (or the stand-in), opens it through a
    /// Session, saves a location and an employee, reads them back and prints them.
    /// Usage: Example.exe 127.0.0.1,port
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            // With no argument the server defaults to a local "host,port" address.
            string server = args.Length > 0 ? args[0] : "127.0.0.1,14330";
            // The "N" format gives 32 hex digits without hyphens, so each run gets a new name that
            // fits inside the brackets below; Main never drops it.
            string database = "Example" + Guid.NewGuid().ToString("N");

            // An administrator makes the database: CREATE DATABASE on the server, then the schema
            // script on the new database, batch by batch.
            Execute(ConnectionString(server, string.Empty), "CREATE DATABASE [" + database + "]");
            string script = File.ReadAllText(FindScript());
            // Splits on lines holding only GO, in any case; "A\nGO\nB" gives "A\n" and "\nB", and
            // each piece is sent as its own batch.
            foreach (string batch in Regex.Split(script, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
            {
                // Blank pieces, such as the one after a trailing GO, are skipped.
                if (batch.Trim().Length > 0)
                    Execute(ConnectionString(server, database), batch);
            }
            Console.WriteLine("Created database {0} on {1}", database, server);

            using (Session session = new Session())
            {
                session.OpenDatabase(ConnectionString(server, database));

                Location location = new Location();
                location.Code = "HQ";
                location.Description = "Head office";
                location.IsActive = true;
                session.LocationDataManager.SaveLocation(location);

                Employee employee = new Employee();
                employee.Code = "E001";
                employee.Name = "Ada Lovelace";
                employee.IsActive = true;
                EmployeeLocation home = new EmployeeLocation(location);
                home.IsHome = true;
                employee.EmployeeLocations.Add(home);
                session.EmployeeDataManager.SaveEmployee(employee);

                // The IDs are read from the saved objects, so these reads must follow the saves.
                Location readLocation = session.LocationDataManager.ReadLocation(location.ID);
                Employee readEmployee = session.EmployeeDataManager.ReadEmployee(employee.ID, false);
                Console.WriteLine("Location {0}: {1} - {2}", readLocation.ID, readLocation.Code, readLocation.Description);
                Console.WriteLine("Employee {0}: {1} - {2}, home location {3}", readEmployee.ID, readEmployee.Code, readEmployee.Name, readEmployee.HomeLocationCode);

                session.CloseDatabase();
            }
            return 0;
        }

        /// <summary>
        /// An empty database name leaves Initial Catalog blank, which lets CREATE DATABASE run
        /// before the database exists.
        /// </summary>
        private static string ConnectionString(string server, string database)
        {
            return string.Format("Data Source={0};Initial Catalog={1};User ID=sa;Password=example", server, database);
        }

        private static void Execute(string connectionString, string sql)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                connection.Open();
                // Each call opens its own connection and runs one batch.
                new SqlCommand(sql, connection).ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The schema script of the checkout this program was built in.
        /// </summary>
        private static string FindScript()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up parent directories from the executable's folder until one holds the project
            // file.
            while (!File.Exists(Path.Combine(dir, "Scheduling.SDK.csproj")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            return Path.Combine(dir, "src", "SnapSchedulePremium", "SDK", "Database.sql");
        }
    }
}
