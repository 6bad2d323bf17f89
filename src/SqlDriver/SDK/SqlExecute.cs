/*
 * Defines the callback signature and event data for reporting a failed SQL command execution; the
 * event data holds the exception that caused it, read-only.
 */
using System;
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;


namespace TORSATRA.SqlDriver.SDK
{
    // here are the delegates for notifying the application of the issue
    internal delegate void ExecuteFailedHandler(object sender, ExecuteFailedEventArgs e);

    class ExecuteFailedEventArgs : EventArgs
    {
        #region Class Constructors and Destructors

        /// <summary>
        /// Stores the exception unchanged; there is no setter, so it cannot be replaced after
        /// construction.
        /// </summary>
        public ExecuteFailedEventArgs(Exception e)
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
