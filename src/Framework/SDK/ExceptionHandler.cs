/*
 * Logs an exception through EventManager, then shows its full ToString text in a modal stop-icon
 * message box.
 */
using System;
using System.Windows.Forms;

namespace TORSATRA.Framework.SDK
{
	internal static class ExceptionHandler
	{
		internal static void HandleException(Exception e)
		{
			EventManager.LogException((e));
			MessageBox.Show(e.ToString(), "Global Exception Handler", MessageBoxButtons.OK, MessageBoxIcon.Stop);
		}
	}
}
