using System;

namespace TORSATRA.SnapSchedulePremium.SDK.Exceptions
{
	/// <summary>
	/// Object Disposed Exception
	/// </summary>
	public class SessionDisposedException : Exception
	{
		/// <summary>
		/// Carries only a message; it adds no members of its own.
		/// </summary>
		public SessionDisposedException(string message) : base(message){}
	}
}
