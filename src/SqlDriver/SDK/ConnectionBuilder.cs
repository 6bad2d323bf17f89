/*
 * Wraps a SqlConnectionStringBuilder with preset defaults and exposes its server, database,
 * credential and security settings. It also carries cloud details stored inside the
 * ApplicationName keyword as bracketed tokens such as [CCN=...]. The cloud getters parse those
 * tokens back out of ApplicationName, while each cloud setter rebuilds the whole name from the
 * product name and all four current values. An app user ID can be appended as a further token and
 * read back as an integer.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace TORSATRA.SqlDriver.SDK
{
    internal class ConnectionBuilder
    {
        #region Constants

        private const string CLOUD_DATABASE_NAME_TOKEN  = "[CDB=";
        private const string CLOUD_COMPANY_CODE_TOKEN   = "[CCC=";
        private const string CLOUD_COMPANY_NAME_TOKEN   = "[CCN=";
        private const string CLOUD_USER_NAME_TOKEN      = "[CUS=";
        private const string CLOUD_END_TOKEN            = "]";

        private const string APP_USER_ID_TOKEN          = "[AUID=";
        private const string END_TOKEN                  = "]";

        #endregion

        #region Members

        private SqlConnectionStringBuilder builder;
        private int appUserID;

        #endregion

        #region Constructor

        /// <summary>
        /// Defaults: the application name is the Windows Forms product name; integrated Windows
        /// security, asynchronous processing, a 15-second connect timeout and pooling are on;
        /// encryption is off.
        /// </summary>
        internal ConnectionBuilder()
        {
            builder = new SqlConnectionStringBuilder();

            builder.ApplicationName = Application.ProductName;
            builder.IntegratedSecurity = true;
            builder.AsynchronousProcessing = true;
            builder.ConnectTimeout = 15;
            builder.Pooling = true;
            builder.Encrypt = false;
            builder.TrustServerCertificate = false;
        }

        internal ConnectionBuilder(string connectionString)
            : this()
        {
            // Assigning ConnectionString makes the underlying builder clear its keys and parse the
            // new string. The defaults set by this(), ApplicationName included, are therefore
            // replaced by whatever the string holds, and keys it omits fall back to the builder's
            // own defaults.
            this.ConnectionString = connectionString;
        }

        #endregion

        #region Public Properties

        internal string ServerName
        {
            get
            {
                return builder.DataSource;
            }

            set
            {
                builder.DataSource = value;
            }
        }

        internal string DatabaseName
        {
            get
            {
                return builder.InitialCatalog;
            }

            set
            {
                builder.InitialCatalog = value;
            }
        }

        internal string UserID
        {
            get
            {
                return builder.UserID;
            }

            set
            {
                builder.UserID = value;
            }
        }

        internal string Password
        {
            get
            {
                return builder.Password;
            }

            set
            {
                builder.Password = value;
            }
        }

        internal bool IntegratedSecurity
        {
            get
            {
                return builder.IntegratedSecurity;
            }

            set
            {
                builder.IntegratedSecurity = value;
            }
        }

        internal bool Pooling
        {
            get
            {
                return builder.Pooling;
            }

            set
            {
                builder.Pooling = value;
            }
        }

        internal bool Encrypt
        {
            get
            {
                return builder.Encrypt;
            }

            set
            {
                builder.Encrypt = value;
            }
        }

        internal bool TrustServerCertificate
        {
            get
            {
                return builder.TrustServerCertificate;
            }

            set
            {
                builder.TrustServerCertificate = value;
            }
        }

        internal bool IsCloud
        {
            get
            {
                string app = builder.ApplicationName;
                // The company-code token is not checked, so a name carrying the database,
                // company-name and user tokens counts as cloud even without a company code.
                return ((app.Contains(CLOUD_DATABASE_NAME_TOKEN) == true) &&
                        (app.Contains(CLOUD_COMPANY_NAME_TOKEN) == true) &&
                        (app.Contains(CLOUD_USER_NAME_TOKEN) == true));
            }
        }

        /// <summary>
        /// Rebuilds ApplicationName from the product name and the four tokens in a fixed order,
        /// discarding anything else in it, including an [AUID=...] token added by AppendAppUserID.
        /// </summary>
        private void SetApplicationName(string companyCode, string companyName, string userName, string databaseName)
        {
            string app = string.Empty;

            app += Application.ProductName;
            app += string.Format("{0}{1}{2}", CLOUD_COMPANY_CODE_TOKEN, companyCode, CLOUD_END_TOKEN);
            app += string.Format("{0}{1}{2}", CLOUD_COMPANY_NAME_TOKEN, companyName, CLOUD_END_TOKEN);
            app += string.Format("{0}{1}{2}", CLOUD_USER_NAME_TOKEN, userName, CLOUD_END_TOKEN);
            app += string.Format("{0}{1}{2}", CLOUD_DATABASE_NAME_TOKEN, databaseName, CLOUD_END_TOKEN);

            builder.ApplicationName = app; 
        }

        internal string CloudCompanyCode
        {
            get
            {
                if (this.IsCloud)
                {
                    string app = builder.ApplicationName;
                    // The value runs from just past the token to the next ']'. With
                    // ApplicationName "P[CCC=42][CCN=X][CUS=u][CDB=d]" the start is 1 + 5 = 6, the
                    // end is 8, and Substring(6, 2) gives "42". Values must not contain ']', since
                    // reading stops at the first one.
                    int start = app.IndexOf(CLOUD_COMPANY_CODE_TOKEN) + CLOUD_COMPANY_CODE_TOKEN.Length;
                    int end = app.IndexOf(CLOUD_END_TOKEN, start);
                    return app.Substring(start, end - start);
                }

                return string.Empty;
            }

            set
            {
                // Each setter reads the other three values through their getters before
                // rebuilding. On a non-cloud builder those come back empty, so the first cloud
                // value set makes IsCloud true with the other three blank.
                SetApplicationName(value, this.CloudCompanyName, this.CloudUserName, this.CloudDatabaseName);
            }
        }

        internal string CloudCompanyName
        {
            get
            {
                if (this.IsCloud)
                {
                    string app = builder.ApplicationName;
                    int start = app.IndexOf(CLOUD_COMPANY_NAME_TOKEN) + CLOUD_COMPANY_NAME_TOKEN.Length;
                    int end = app.IndexOf(CLOUD_END_TOKEN, start);
                    return app.Substring(start, end - start);
                }

                return string.Empty;
            }

            set
            {
                SetApplicationName(this.CloudCompanyCode, value, this.CloudUserName, this.CloudDatabaseName);
            }
        }

        internal string CloudUserName
        {
            get
            {
                if (this.IsCloud)
                {
                    string app = builder.ApplicationName;
                    int start = app.IndexOf(CLOUD_USER_NAME_TOKEN) + CLOUD_USER_NAME_TOKEN.Length;
                    int end = app.IndexOf(CLOUD_END_TOKEN, start);
                    return app.Substring(start, end - start);
                }

                return string.Empty;
            }

            set
            {
                SetApplicationName(this.CloudCompanyCode, this.CloudCompanyName, value, this.CloudDatabaseName);
            }
        }

        internal string CloudDatabaseName
        {
            get
            {
                if (this.IsCloud)
                {
                    string app = builder.ApplicationName;
                    int start = app.IndexOf(CLOUD_DATABASE_NAME_TOKEN) + CLOUD_DATABASE_NAME_TOKEN.Length;
                    int end = app.IndexOf(CLOUD_END_TOKEN, start);
                    return app.Substring(start, end - start);
                }

                return string.Empty;
            }

            set
            {
                SetApplicationName(this.CloudCompanyCode, this.CloudCompanyName, this.CloudUserName, value);
            }
        }

        internal string CompanyOrServerName
        {
            get
            {
                // Returns ServerName for a non-cloud builder and CloudCompanyName otherwise;
                // DatabaseOrCloudDatabaseName below makes the same choice for the database.
                if (this.IsCloud == false)
                {
                    return this.ServerName;
                }

                return this.CloudCompanyName;
            }
        }

        internal string DatabaseOrCloudDatabaseName
        {
            get
            {
                if (this.IsCloud == false)
                {
                    return this.DatabaseName;
                }

                return this.CloudDatabaseName;
            }
        }

        internal string ConnectionString
        {
            get
            {
                return builder.ConnectionString;
            }

            set
            {
                builder.ConnectionString = value;
            }
        }

        /// <summary>
        /// Call this after any cloud setter, since SetApplicationName rebuilds the name and drops
        /// the appended token. Calling it twice leaves two tokens, and ExtractAppUserID reads the
        /// first.
        /// </summary>
        internal void AppendAppUserID(int appUserID)
        {
            string app = builder.ApplicationName;

            app += string.Format("{0}{1}{2}", APP_USER_ID_TOKEN, appUserID, END_TOKEN);

            builder.ApplicationName = app;
        }

        /// <summary>
        /// Returns 0 when the token is absent or when its text does not parse as an int, so callers
        /// see 0 in both cases.
        /// </summary>
        internal int ExtractAppUserID()
        {
            int appUserID = 0;
            string app = builder.ApplicationName;
            if (app.Contains(APP_USER_ID_TOKEN))
            {
                int start = app.IndexOf(APP_USER_ID_TOKEN) + APP_USER_ID_TOKEN.Length;
                int end = app.IndexOf(END_TOKEN, start);
                string sAppUserID = app.Substring(start, end - start);
                int tempAppUserID = 0;

                if (int.TryParse(sAppUserID, out tempAppUserID))
                {
                    appUserID = tempAppUserID;
                }
            }

            return appUserID;
        }

        internal static string GetServerConnectionString(string connectionString)
        {
            // The object initializer sets ConnectionString first, replacing every key, then clears
            // InitialCatalog. The result keeps the server and credentials of the input but names
            // no database.
            ConnectionBuilder builder = new ConnectionBuilder { ConnectionString = connectionString, DatabaseName = string.Empty };

            return builder.ConnectionString;
        }

        #endregion
    }
}
