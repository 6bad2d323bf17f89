/*
 * Exception carrying a message, optionally with the inner exception that caused it, both passed
 * straight to System.Exception.
 */
using System;

namespace TORSATRA.SnapSchedulePremium.SDK.Exceptions
{
    /// <summary>
    /// Exception for invalid database version
    /// </summary>
    public class InvalidDatabaseVersionException : Exception
    {
        public InvalidDatabaseVersionException(String message) 
            : base(message)
        {

        }

        public InvalidDatabaseVersionException(String message, Exception innerException)
            : base(message, innerException)
        {

        }
    }
}
