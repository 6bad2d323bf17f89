/*
 * Routes all tracing through one shared TraceSource. Initialize maps the app's five-step level
 * onto the source's switch and can add a timestamped file listener; each Trace method then writes
 * one event of its type with the next event id and flushes at once. NotImplemented and
 * LogException are wrappers that trace through the same methods, and NotImplemented also shows a
 * message box. Initialize should run before anything is traced, because events written earlier use
 * whatever level the source started with.
 */
#region Using directives

using System;
using System.Windows.Forms;
using System.Diagnostics;

#endregion // Using directives

namespace TORSATRA.Framework.SDK
{
	/// <summary>
	/// Summary description for EventManager.
	/// </summary>
	internal static class EventManager
	{
		#region Enums

		/// <summary>
		/// Initialize maps each level onto SourceLevels, and every level except Off also lets
		/// through all the levels listed above it.
		/// </summary>
		internal enum DebugTraceLevel
		{
			Off,
			Error,
			Warning,
			Information,
			Verbose
		}

		#endregion //Enums

		#region Private Data

		/// <summary>
		/// Shared by every method here, so the level and listeners set in Initialize apply to all
		/// later calls.
		/// </summary>
		private static TraceSource traceSource = new TraceSource("Trace");
		/// <summary>
		/// Each event takes the current value and then adds one, so ids run 10000, 10001 and on in
		/// call order across all event types; the counter is never reset.
		/// </summary>
		private static int eventID = 10000;

		#endregion //Private Data

		#region Startup

		internal static bool Initialize(string filename, DebugTraceLevel traceLevel)
		{
			bool success = true;

			// Every case except Off ORs in ActivityTracing so that TraceStart and TraceStop still
			// pass. For example, Warning lets Error, Critical, Warning, Start and Stop through and
			// drops Information and Verbose.
			switch (traceLevel)
			{
				//turn tracing off
				case DebugTraceLevel.Off:
					traceSource.Switch.Level = SourceLevels.Off;
					break;

				//trace all errors, but nothing above
				case DebugTraceLevel.Error:
					traceSource.Switch.Level = (SourceLevels.Error|SourceLevels.ActivityTracing);
					break;

				//trace all errors and warnings, but nothing above
				case DebugTraceLevel.Warning:
					traceSource.Switch.Level = (SourceLevels.Warning|SourceLevels.ActivityTracing);
					break;

				//trace all errors, warnings, and information, but nothing above
				case DebugTraceLevel.Information:
					traceSource.Switch.Level = (SourceLevels.Information|SourceLevels.ActivityTracing);
					break;

				//trace all errors, warnings, information, and verbose
				case DebugTraceLevel.Verbose:
					traceSource.Switch.Level = (SourceLevels.Verbose|SourceLevels.ActivityTracing);
					break;

				// Reached only by a value outside the named members, such as a cast integer. The
				// level is set to All before UnexpectedEnum is called, so if that call returns,
				// nothing is filtered.
				default:
					traceSource.Switch.Level = (SourceLevels.All);
					ArgumentValidation.UnexpectedEnum(typeof(DebugTraceLevel),traceLevel);
					break;
			}

			// An empty filename adds no listener and leaves success true. The filename must not be
			// null, because reading Length would throw.
			if (filename.Length > 0)
			{
				if (FileInformation.HasAccessToWrite(filename))
				{
					traceSource.Listeners.Add(new TextWriterTimeStampTraceListener(filename));

					EventManager.TraceInformation("Adding TextWriterTimeStampTraceListener for filename {0}.",filename);
				}
				else
				{
					// The level set above stays in place even when the file cannot be written;
					// only the return value reports the failure.
					success = false;
				}
			}

			return success;
		}

		#endregion //Startup

		#region NotImplemented

		/// <summary>
		/// Same as the overload below with a fixed message and no format arguments.
		/// </summary>
		internal static void NotImplemented()
		{
			NotImplemented("This feature has not yet been implemented.");
		}

		internal static void NotImplemented(string message, params object[] args)
		{
			// The prefix is joined onto the format string itself, so braces in message are read as
			// format items in both the trace and the box text.
			TraceWarning("Not Implemented: "+message, args);

			MessageBox.Show(string.Format(message,args),"Not Yet Implemented",MessageBoxButtons.OK,MessageBoxIcon.Warning);
		}

		#endregion //NotImplemented

		#region Exception Logging

		/// <summary>
		/// ToString gives the type, message, stack trace and inner exceptions, and it goes through
		/// the overload without args.
		/// </summary>
		internal static void LogException(Exception e)
		{
			EventManager.TraceError(e.ToString());
		}

		#endregion //Exception Logging

		#region Event Tracing

		internal static void TraceStart(string message, params object[] args)
		{
			traceSource.TraceEvent(TraceEventType.Start, eventID++, message, args);
			// Flushing after every event gets each line into the listeners, including the file,
			// right away rather than when buffers fill.
			traceSource.Flush();
		}

		internal static void TraceStop(string message, params object[] args)
		{
			traceSource.TraceEvent(TraceEventType.Stop, eventID++, message, args);
			traceSource.Flush();
		}

		internal static void TraceVerbose(string message, params object[] args)
		{
			traceSource.TraceEvent(TraceEventType.Verbose, eventID++, message, args);
			traceSource.Flush();
		}

		internal static void TraceInformation(string message, params object[] args)
		{
			traceSource.TraceEvent(TraceEventType.Information, eventID++, message, args);
			traceSource.Flush();
		}

		internal static void TraceWarning(string message, params object[] args)
		{
			traceSource.TraceEvent(TraceEventType.Warning, eventID++, message, args);
			traceSource.Flush();
		}

		internal static void TraceError(string message, params object[] args)
		{
			traceSource.TraceEvent(TraceEventType.Error, eventID++, message, args);
			traceSource.Flush();
		}

		/// <summary>
		/// Without arguments the text is written as it is, so braces in exception text cannot cause
		/// a FormatException.
		/// </summary>
		internal static void TraceError(string message)
		{
			traceSource.TraceEvent(TraceEventType.Error, eventID++, message);
			traceSource.Flush();
		}

		#endregion //Event Tracing
	}
}
