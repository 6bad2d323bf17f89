using System;
using System.Data.SqlClient;

using TORSATRA;
using TORSATRA.Framework.SDK;

using TORSATRA.SqlDriver.SDK;

using TORSATRA.SnapSchedulePremium.SDK.Exceptions;

namespace TORSATRA.SnapSchedulePremium.SDK
{
    /// <summary>
    /// The Snap Schedule Premium SDK exposes all Snap Schedule Premium business entities through a single top level Session class
    /// </summary>
    /// 
    // $Workfile: Session.cs $ $Date: 8/13/13 5:22p $ $Revision: 30 $
    public class Session : IDisposable
    {
        /// <summary>
        /// Exact database version this SDK accepts; a database recording any other version is
        /// refused when opening or connecting.
        /// </summary>
        private const double SDK_DATABASE_VERSION = 5.903; 
        private DatabaseManager databaseManager;

        private BusinessEntities.EmployeeInfo.EmployeeDataManager employeeDataManager;
        private BusinessEntities.BusinessInfo.BusinessInformationDataManager businessInformationDataManager;
        private BusinessEntities.BusinessInfo.PortalInformationDataManager portalInformationDataManager;
        private BusinessEntities.BusinessInfo.LocationDataManager locationDataManager;
        private BusinessEntities.BusinessInfo.ToDoDataManager toDoDataManager;
        private BusinessEntities.ShiftInfo.ShiftDataManager shiftDataManager;
        private BusinessEntities.ShiftInfo.ShiftPremiumPolicyDataManager shiftPremiumPolicyDataManager;
        private BusinessEntities.ShiftInfo.TaskDataManager taskDataManager;
        private BusinessEntities.ShiftInfo.ShiftAssignmentDataManager shiftAssignmentDataManager;
        private BusinessEntities.ShiftInfo.OpenShiftAssignmentDataManager openShiftAssignmentDataManager;
        private BusinessEntities.ShiftInfo.PunchDataManager punchDataManager;
        private BusinessEntities.BusinessInfo.ConfigurationDataManager configurationDataManager;
        private BusinessEntities.Base.DefinitionDataManager definitionDataManager;
        private BusinessEntities.EmployeeInfo.TimeOffReasonDataManager timeOffReasonDataManager;
        private BusinessEntities.EmployeeInfo.TimeOffScheduleDataManager timeOffScheduleDataManager;
        private BusinessEntities.EmployeeInfo.TimeOffRequestDataManager timeOffRequestDataManager;
        private BusinessEntities.ShiftInfo.ShiftRequirementDataManager shiftRequirementDataManager;
        private BusinessEntities.ReportInfo.ReportDataManager reportDataManager;
        private BusinessEntities.BusinessInfo.AppUserDataManager appUserDataManager;
        private BusinessEntities.BusinessInfo.AppUserRoleDataManager appUserRoleDataManager;
        
        /// <summary>
        /// Creates an instance of a Snap Schedule Premium Session class
        /// </summary>
        public Session()
        {
            // A non-null databaseManager is what marks the session as live; IsDisposed tests only
            // this field.
            databaseManager = new DatabaseManager();

            employeeDataManager = new BusinessEntities.EmployeeInfo.EmployeeDataManager();
            businessInformationDataManager = new BusinessEntities.BusinessInfo.BusinessInformationDataManager();
            portalInformationDataManager = new BusinessEntities.BusinessInfo.PortalInformationDataManager();
            locationDataManager = new BusinessEntities.BusinessInfo.LocationDataManager();
            toDoDataManager = new BusinessEntities.BusinessInfo.ToDoDataManager();
            shiftDataManager = new BusinessEntities.ShiftInfo.ShiftDataManager();
            shiftPremiumPolicyDataManager = new BusinessEntities.ShiftInfo.ShiftPremiumPolicyDataManager();
            taskDataManager = new BusinessEntities.ShiftInfo.TaskDataManager();
            shiftAssignmentDataManager = new BusinessEntities.ShiftInfo.ShiftAssignmentDataManager();
            openShiftAssignmentDataManager = new BusinessEntities.ShiftInfo.OpenShiftAssignmentDataManager();
            punchDataManager = new BusinessEntities.ShiftInfo.PunchDataManager();
            configurationDataManager = new BusinessEntities.BusinessInfo.ConfigurationDataManager();
            definitionDataManager = new BusinessEntities.Base.DefinitionDataManager();
            timeOffReasonDataManager = new BusinessEntities.EmployeeInfo.TimeOffReasonDataManager();
            timeOffScheduleDataManager = new BusinessEntities.EmployeeInfo.TimeOffScheduleDataManager();
            timeOffRequestDataManager = new BusinessEntities.EmployeeInfo.TimeOffRequestDataManager();
            shiftRequirementDataManager = new BusinessEntities.ShiftInfo.ShiftRequirementDataManager();
            reportDataManager = new BusinessEntities.ReportInfo.ReportDataManager();
            appUserDataManager = new BusinessEntities.BusinessInfo.AppUserDataManager();
            appUserRoleDataManager = new BusinessEntities.BusinessInfo.AppUserRoleDataManager();
        }

        /// <summary>
        /// Gets the version of the SDK
        /// </summary>
        public double Version
        {
            // Returns the database version constant, which doubles as the SDK version.
            get { return SDK_DATABASE_VERSION; }
        }

        /// <summary>
        /// For an appuser, sets the appuserid for all filtered queries.  This stays in place until a new appuser logs in or all queries are run as admin
        /// </summary>
        /// <param name="appUserID">A specific appuser or 0 to reveal all data</param>
        private void SetAppUserID(int appUserID)
        {
            // Zero means no user filter, so any filter set earlier is cleared and all data is
            // visible.
            if (appUserID != 0)
            {
                // Reads the user through the session's own data manager, so it must run after the
                // connection has been established.
                BusinessEntities.BusinessInfo.AppUser appUser = this.AppUserDataManager.ReadAppUser(appUserID);
                // Sets a process-wide location filter in the SQL driver, which then applies to
                // every later filtered query, not just this session's.
                TORSATRA.SqlDriver.SDK.Sql.SetFilteredLocationIDs(appUser.GenerateFilteredLocationIDs());
                // Reading the user filled this thread's location cache without the filter; drop it
                // so later location reads run under the filter.
                BusinessEntities.BusinessInfo.LocationPersistence.KillInstance();
            }
            else
                TORSATRA.SqlDriver.SDK.Sql.SetFilteredLocationIDs(null);
        }        

        /// <summary>
        /// Connect to the database
        /// </summary>
        /// <param name="connectionString"></param>
        public void ConnectToDatabase(string connectionString)
        {
            // Every failure, including a version mismatch or disposed session, comes out as a
            // DatabaseOperationException with the cause as its inner exception.
            try
            {
                if (!IsDisposed)
                {
                    // Sets the connection string only; unlike OpenDatabase, this path does not go
                    // through DatabaseManager.OpenDatabase.
                    Sql.ConnectionManager.SetConnectionString(connectionString);

                    // extract the databasename from the connectionString
                    ConnectionBuilder connectionBuilder = new ConnectionBuilder(connectionString);

                    // verify database version
                    BusinessEntities.Misc.SoftwareVersionDataManager softwareVersionDataManager = new BusinessEntities.Misc.SoftwareVersionDataManager();
                    BusinessEntities.Misc.SoftwareVersionHistory lastHistory = softwareVersionDataManager.ReadLastSoftwareVersionHistory();

                    // Versions are compared as doubles, so "5.903" and "5.9030" both match, while
                    // any other value, such as 5.902, is rejected.
                    if (Formatter.StringToSystemDouble(lastHistory.Version) != SDK_DATABASE_VERSION)
                        throw new Exceptions.InvalidDatabaseVersionException(string.Format("This SDK only works with a database of version {0} and the database {1} is version {2}.", SDK_DATABASE_VERSION, connectionBuilder.DatabaseName, lastHistory.Version));
                    // The user filter is applied only after the version check passes, so a
                    // rejected database never gets a filter set.
                    SetAppUserID(connectionBuilder.ExtractAppUserID());
                }
                else
                    throw new Exceptions.SessionDisposedException(string.Format("This session object has already been disposed."));
            }
            catch (Exception exp)
            {
                // The connection string is parsed again here because the builder from the try
                // block is out of scope.
                ConnectionBuilder connectionBuilder = new ConnectionBuilder(connectionString);
                throw new Exceptions.DatabaseOperationException(string.Format("The database {0} on server {1} was not successfully opened.", connectionBuilder.DatabaseName, connectionBuilder.ServerName), exp);
            }
        }

        /// <summary>
        /// Disconnect from the current database
        /// </summary>
        public void DisconnectFromDatabase()
        {
            try
            {
                if (!IsDisposed)
                {
                    // The connection is released before Dispose, which then releases it a second
                    // time.
                    Sql.ReleaseConnection();
                    // Dispose(false) tears down all managers; the session cannot be reused after
                    // disconnecting.
                    Dispose(false);
                }
                else
                    throw new Exceptions.SessionDisposedException(string.Format("This session object has already been disposed."));
            }
            catch (Exception exp)
            {
                throw new Exceptions.DatabaseOperationException(string.Format("The database connection was not successfully closed."), exp);
            }
        }
        
        /// <summary>
        /// Opens a connection to the specified database
        /// </summary>
        /// <param name="connectionString">The connection string to use to connect to the database</param>
        public void OpenDatabase(string connectionString)
        {
            // Filled by DatabaseManager.OpenDatabase with the reason for a failed open.
            string error = string.Empty;

            // extract the databasename from the connectionString
            ConnectionBuilder connectionBuilder = new ConnectionBuilder(connectionString);

            try
            {
                if (!IsDisposed)
                {
                    // A failed open stops here, before any version check reads from the database.
                    if (!databaseManager.OpenDatabase(connectionString, out error))
                        throw new Exceptions.DatabaseOperationException(string.Format("The database {0} on server {1} was not successfully opened.\n\n{2}", connectionBuilder.DatabaseName, connectionBuilder.ServerName, error));

                    // verify database version
                    BusinessEntities.Misc.SoftwareVersionDataManager softwareVersionDataManager = new BusinessEntities.Misc.SoftwareVersionDataManager();
                    BusinessEntities.Misc.SoftwareVersionHistory lastHistory = softwareVersionDataManager.ReadLastSoftwareVersionHistory();

                    if (Formatter.StringToSystemDouble(lastHistory.Version) != SDK_DATABASE_VERSION)
                        throw new Exceptions.InvalidDatabaseVersionException(string.Format("This SDK only works with a database of version {0} and the database {1} is version {2}.", SDK_DATABASE_VERSION, connectionBuilder.DatabaseName, lastHistory.Version));

                    // Runs last, once the database is open and its version is confirmed.
                    SetAppUserID(connectionBuilder.ExtractAppUserID());
                }
                else
                    throw new Exceptions.SessionDisposedException(string.Format("This session object has already been disposed."));
            }
            catch (Exception exp)
            {
                // Even the inner DatabaseOperationException thrown above gets wrapped again, so
                // callers see two nested levels.
                throw new Exceptions.DatabaseOperationException(string.Format("The database {0} on server {1} was not successfully opened.", connectionBuilder.DatabaseName, connectionBuilder.ServerName), exp);
            }
        }

        /// <summary>
        /// Closes the currently attached database
        /// </summary>
        public void CloseDatabase()
        {
            // Closing disposes the whole session, so a new Session is needed to open another
            // database.
            try
            {
                if (!IsDisposed)
                    Dispose(false);
                else
                    throw new Exceptions.SessionDisposedException(string.Format("This session object has already been disposed."));
            }
            catch (Exception exp)
            {
                throw new Exceptions.DatabaseOperationException(string.Format("The database was not successfully closed."), exp);
            }
        }

        /// <summary>
        /// Disposes the instance of the Session class
        /// </summary>
        public void Dispose()
        {
            // Unlike CloseDatabase, calling this on an already-disposed session does nothing
            // instead of throwing.
            Dispose(true);
        }

        /// <summary>
        /// Disposes the current instance of the session and optionally cancels the database
        /// </summary>
        /// <param name="cancelDatabase"></param>
        private void Dispose(bool cancelDatabase)
        {
            // Repeat calls do nothing, because databaseManager is cleared at the end.
            if (!IsDisposed)
            {
                // kill object and datamanager singletons
                employeeDataManager = null;
                businessInformationDataManager = null;
                portalInformationDataManager = null;
                locationDataManager = null;
                toDoDataManager = null;
                shiftDataManager = null;
                shiftPremiumPolicyDataManager = null;
                taskDataManager = null;
                shiftAssignmentDataManager = null;
                openShiftAssignmentDataManager = null;
                punchDataManager = null;
                configurationDataManager = null;
                definitionDataManager = null;
                timeOffReasonDataManager = null;
                timeOffScheduleDataManager = null;
                timeOffRequestDataManager = null;
                shiftRequirementDataManager = null;
                reportDataManager = null;
                appUserDataManager = null;
                appUserRoleDataManager = null;

                // kill globally instantiated objects
                BusinessEntities.Base.PersistenceManager.KillPersistenceInstances();

                Sql.ReleaseConnection();     

                // Must be the last step: clearing it is what makes IsDisposed true.
                databaseManager = null;
            }
        }

        /// <summary>
        /// checks to see if the current instance of the session has been disposed or not
        /// </summary>
        private bool IsDisposed
        {
            // Disposed exactly when databaseManager has been cleared, which only Dispose does.
            get { return this.databaseManager == null; }
        }

        /// <summary>
        /// The data manager for all employee-related business entities
        /// </summary>
        public BusinessEntities.EmployeeInfo.EmployeeDataManager EmployeeDataManager
        {
            // Returns null once the session is disposed, as do all the data manager getters below.
            get { return employeeDataManager; }
        }

        /// <summary>
        /// The data manager for all business information-related business entities
        /// </summary>
        public BusinessEntities.BusinessInfo.BusinessInformationDataManager BusinessInformationDataManager
        {
            get { return businessInformationDataManager; }
        }

        /// <summary>
        /// The data manager for all portal information system-related business entities
        /// </summary>
        public BusinessEntities.BusinessInfo.PortalInformationDataManager PortalInformationDataManager
        {
            get { return portalInformationDataManager; }
        }

        /// <summary>
        /// The data manager for locations
        /// </summary>
        public BusinessEntities.BusinessInfo.LocationDataManager LocationDataManager
        {
            get { return locationDataManager; }
        }

        public BusinessEntities.BusinessInfo.ToDoDataManager ToDoDataManager
        {
            get { return toDoDataManager; }
        }

        /// <summary>
        /// The data manager for all shift-related business entities
        /// </summary>
        public BusinessEntities.ShiftInfo.ShiftDataManager ShiftDataManager
        {
            get { return shiftDataManager; }
        }
        /// <summary>
        /// The data manager for ShiftPremiumPolicy business entities
        /// </summary>
        public BusinessEntities.ShiftInfo.ShiftPremiumPolicyDataManager ShiftPremiumPolicyDataManager
        {
            get { return shiftPremiumPolicyDataManager; }
        }

        /// <summary>
        /// The data manager for all task-related business entities
        /// </summary>
        public BusinessEntities.ShiftInfo.TaskDataManager TaskDataManager
        {
            get { return taskDataManager; }
        }

        /// <summary>
        /// The data manager for all shift assignment-related business entities
        /// </summary>
        public BusinessEntities.ShiftInfo.ShiftAssignmentDataManager ShiftAssignmentDataManager
        {
            get { return shiftAssignmentDataManager; }
        }

        /// <summary>
        /// The data manager for all open shift assignment-related business entities
        /// </summary>
        public BusinessEntities.ShiftInfo.OpenShiftAssignmentDataManager OpenShiftAssignmentDataManager
        {
            get { return openShiftAssignmentDataManager; }
        }

        /// <summary>
        /// The data manager for all punch-related business entities
        /// </summary>
        public BusinessEntities.ShiftInfo.PunchDataManager PunchDataManager
        {
            get { return punchDataManager; }
        }        

        /// <summary>
        /// The data manager for all misc configuration-related business entities
        /// </summary>
        public BusinessEntities.BusinessInfo.ConfigurationDataManager ConfigurationDataManager
        {
            get { return configurationDataManager; }
        }
        public BusinessEntities.Base.DefinitionDataManager DefinitionDataManager
        {
            get { return definitionDataManager; }
        }

        public BusinessEntities.EmployeeInfo.TimeOffReasonDataManager TimeOffReasonDataManager
        {
            get { return timeOffReasonDataManager; }
        }

        /// <summary>
        /// The data manager for all time off schedules
        /// </summary>
        public BusinessEntities.EmployeeInfo.TimeOffScheduleDataManager TimeOffScheduleDataManager
        {
            get { return timeOffScheduleDataManager; }
        }

        /// <summary>
        /// The data manager for all time off requests
        /// </summary>
        public BusinessEntities.EmployeeInfo.TimeOffRequestDataManager TimeOffRequestDataManager
        {
            get { return timeOffRequestDataManager; }
        }

        /// <summary>
        /// The data manager for shift requirements
        /// </summary>
        public BusinessEntities.ShiftInfo.ShiftRequirementDataManager ShiftRequirementDataManager
        {
            get { return shiftRequirementDataManager; }
        }

        /// <summary>
        /// The data manager for all report views
        /// </summary>
        public BusinessEntities.ReportInfo.ReportDataManager ReportDataManager
        {
            get { return reportDataManager; }
        }

        /// <summary>
        /// The data manager for all app users
        /// </summary>
        public BusinessEntities.BusinessInfo.AppUserDataManager AppUserDataManager
        {
            get { return appUserDataManager; }
        }

        /// <summary>
        /// The data manager for all app user roles
        /// </summary>
        public BusinessEntities.BusinessInfo.AppUserRoleDataManager AppUserRoleDataManager
        {
            get { return appUserRoleDataManager; }
        }
    }
}
