/*
 * Defines an exception type whose only constructor passes a message to Exception.
 */
using System;

namespace TORSATRA.SnapSchedulePremium.SDK.Exceptions
{
    public class ScheduleFileLockedException : Exception
    {
        public ScheduleFileLockedException(string message)
            : base(message)
        {
        }
    }
}
