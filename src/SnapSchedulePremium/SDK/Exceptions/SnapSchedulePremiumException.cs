using System;

namespace TORSATRA.SnapSchedulePremium.SDK.Exceptions
{
    /// <summary>
    /// Thrown when an operation fails at the database level
    /// </summary>
    public class DatabaseOperationException : TORSATRA.Framework.SDK.Exceptions.BaseException
    {
        /// <summary>
        /// Wraps any failure raised while opening, connecting to or closing a database; the session
        /// methods pass the original exception as the inner exception.
        /// </summary>
        public DatabaseOperationException(string message)
            : base(message)
        {
        }

        public DatabaseOperationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// Thrown when a session is closed due to the database being incompatible with no update path
    /// </summary>
    public class InvalidDatabaseVersionException : TORSATRA.Framework.SDK.Exceptions.BaseException
    {
        /// <summary>
        /// Raised when the stored database version does not exactly equal the version this SDK was
        /// built for.
        /// </summary>
        public InvalidDatabaseVersionException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// Thrown when a session object is disposed but tries to access database manager objects 
    /// </summary>
    public class SessionDisposedException : TORSATRA.Framework.SDK.Exceptions.BaseException
    {
        /// <summary>
        /// Raised by session methods called after the session has been disposed, closed or
        /// disconnected.
        /// </summary>
        public SessionDisposedException(string message)
            : base(message)
        {
        }
    }
}
