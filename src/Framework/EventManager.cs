#define TRACE

using System;
using System.Windows.Forms;
using System.Diagnostics;

namespace TORSATRA.Framework
{
	/// <summary>
	/// Class containing debugging functions
	/// </summary>
	internal static class EventManager
	{
		/// <summary>
		/// Every Trace method writes through this one shared source, so listeners added in
		/// Initialize receive all later events.
		/// </summary>
		private static TraceSource traceSource = new TraceSource("Trace");
		/// <summary>
		/// Each trace call takes the next number, so event IDs rise by one per message from 10000
		/// on.
		/// </summary>
		private static int eventID = 10000;

		/// <summary>
		/// Debugging trace levels
		/// </summary>
		public enum DebugTraceLevel
		{
			/// <summary>
			/// Turn off debugging
			/// </summary>
			Off = 0,
			/// <summary>
			/// Only output error messages
			/// </summary>
			Error = 1,
			/// <summary>
			/// Output error and warning messages
			/// </summary>
			Warning = 2,
			/// <summary>
			/// Output error, warning and informational messages
			/// </summary>
			Information = 3,
			/// <summary>
			/// Output all messages
			/// </summary>
			Verbose = 4,
		}

		/// <summary>
		/// Sets the switch level and, for a non-empty filename, adds a timestamped file listener.
		/// Returns false only when that file cannot be written, and the level is set either way.
		/// </summary>
		public static Boolean Initialize(String filename, DebugTraceLevel traceLevel)
		{
			var result = true;

			switch (traceLevel)
			{
				// set the level to allow off
				case DebugTraceLevel.Off:
					traceSource.Switch.Level = SourceLevels.Off;
					break;

				// set the level to allow error
				case DebugTraceLevel.Error:
					// ActivityTracing is added to every level except Off, so Start and Stop events
					// are still written when only errors are enabled.
					traceSource.Switch.Level = SourceLevels.Error | SourceLevels.ActivityTracing;
					break;

				// set the level to allow warning and error
				case DebugTraceLevel.Warning:
					traceSource.Switch.Level = SourceLevels.Warning | SourceLevels.ActivityTracing;
					break;

				// set the level to allow information, warning and error
				case DebugTraceLevel.Information:
					traceSource.Switch.Level = SourceLevels.Information | SourceLevels.ActivityTracing;
					break;

				// set the level to allow verbose, information, warning and error
				case DebugTraceLevel.Verbose:
					traceSource.Switch.Level = SourceLevels.Verbose | SourceLevels.ActivityTracing;
					break;

				// set the level to allow everything
				default:
					// An unknown enum value opens the switch fully before UnexpectedEnum is
					// reported, so output is not silenced by a bad argument.
					traceSource.Switch.Level = SourceLevels.All;
					ArgumentValidation.UnexpectedEnum(typeof (DebugTraceLevel), traceLevel);
					break;
			}

			// A null filename throws here. An empty one means console-free tracing with no file
			// listener added.
			if (filename.Length > 0)
			{
				if (FileInformation.HasAccessToWrite(filename))
				{
					// Calling Initialize again with a filename adds another listener, and each
					// message is then written once per listener.
					traceSource.Listeners.Add(new TextWriterTimeStampTraceListener(filename));
					TraceInformation("Adding TextWriterTimeStampTraceListener for filename {0}.", filename);
				}
				else
				{
					result = false;
				}
			}

			return result;
		}

		public static void NotImplemented()
		{
			NotImplemented("This feature has not yet been implemented.");
		}

		public static void NotImplemented(String message, params Object[] args)
		{
			TraceWarning("Not Implemented: " + message, args);
		}

		public static void TraceStart (String message, params Object[] args)
		{
			traceSource.TraceEvent(TraceEventType.Start, eventID++, message, args);
			traceSource.Flush();
		}

		public static void TraceStop (String message, params Object[] args)
		{
			traceSource.TraceEvent(TraceEventType.Stop, eventID++, message, args);
			traceSource.Flush();
		}

		public static void TraceVerbose (String message, params Object[] args)
		{
			traceSource.TraceEvent(TraceEventType.Verbose, eventID++, message, args);
			traceSource.Flush();
		}

		public static void TraceInformation (String message, params Object[] args)
		{
			traceSource.TraceEvent(TraceEventType.Information, eventID++, message, args);
			traceSource.Flush();
		}

		public static void TraceWarning (String message, params Object[] args)
		{
			traceSource.TraceEvent(TraceEventType.Warning, eventID++, message, args);
			traceSource.Flush();
		}

		/// <summary>
		/// Always throws after logging, so no caller code after a TraceError call runs. The message
		/// is a format string, so literal braces in it must be doubled.
		/// </summary>
		public static void TraceError(String message, params Object[] args)
		{
			traceSource.TraceEvent(TraceEventType.Error, eventID++, message, args);
			traceSource.Flush();

			throw new TORSATRAException(String.Format(message, args));
		}

		/// <summary>
		/// This overload passes the message unformatted, so text with braces, such as exception
		/// dumps, is logged and thrown as-is.
		/// </summary>
		public static void TraceError(String message)
		{
			traceSource.TraceEvent(TraceEventType.Error, eventID++, message);
			traceSource.Flush();

			throw new TORSATRAException(message);
		}

		/// <summary>
		/// Rethrows the exception as a TORSATRAException holding its full text, so logging an
		/// exception never returns normally.
		/// </summary>
		public static void LogException(Exception e)
		{
			TraceError(e.ToString());
		}
	}
}
