using System;

namespace TORSATRA.SnapSchedulePremium.SDK.Exceptions
{
    /// <summary>
    /// Exception for invalid password
    /// </summary>
	public class InvalidPasswordException : Exception
    {
        /// <summary>
        /// The message is passed through unchanged and there is no inner exception.
        /// </summary>
        public InvalidPasswordException(String message)
            : base(message)
        {
        }

	}
}
