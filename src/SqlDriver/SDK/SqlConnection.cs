/*
 * Defines the callback signature and event data for reporting a failed SQL connection; the event
 * data carries the exception behind the failure.
 */
using System;
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;

namespace TORSATRA.SqlDriver.SDK
{
    internal delegate void ConnectionFailedHandler(object sender, ConnectionFailedEventArgs e);

    /// <summary>
    /// Some arguements stuff so we can notify of problems
    /// </summary>
    class ConnectionFailedEventArgs : EventArgs
    {
        #region Class Constructors and Destructors

        /// <summary>
        /// Stores the exception as given, including null, and exposes it read-only through
        /// Exception.
        /// </summary>
        public ConnectionFailedEventArgs(Exception e)
        {
            exception = e;
        }

        #endregion Class Constructors and Destructors

        #region Class Data Members

        Exception exception;
        public Exception Exception
        {
            get { return exception; }
        }
        #endregion Class Data Members
    }
}
