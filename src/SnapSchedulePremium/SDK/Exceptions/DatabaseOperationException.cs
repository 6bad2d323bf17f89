using System;

namespace TORSATRA.SnapSchedulePremium.SDK.Exceptions
{
    /// <summary>
    /// Exception thrown when a database operation fails
    /// </summary>
    public class DatabaseOperationException : Exception
    {
        /// <summary>
        /// Creates a new instance of DatabaseOperationException
        /// </summary>
        /// <param name="message">The error message</param>
        public DatabaseOperationException(string message) : base(message)
        {
        }

        /// <summary>
        /// Creates a new instance of DatabaseOperationException
        /// </summary>
        /// <param name="message">The error message</param>
        /// <param name="innerException">The inner exception</param>
        public DatabaseOperationException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
