using System;

namespace TORSATRA.Framework
{
	/// <summary>
	/// Summary description for PreventObfuscation.
	/// </summary>
	internal class PreventObfuscation : Attribute
	{
        #region Constructor

		public PreventObfuscation()
		{
			return;
		}

        #endregion
	}
}
