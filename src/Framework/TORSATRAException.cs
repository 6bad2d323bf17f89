using System;

namespace TORSATRA.Framework
{
	/// <summary>
	/// The base SDK exception
	/// </summary>
	internal class TORSATRAException : Exception 
	{
		/// <summary>
		/// Internal base exception that carries only a message.
		/// </summary>
		public TORSATRAException(string message) : base(message) {}
	}
}
