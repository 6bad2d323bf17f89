using System;
using System.Diagnostics;
using System.Threading;

namespace TORSATRA.Framework.SDK
{
    /// <summary>
    /// Trace listener that prefixes every line with the local time and the managed thread id.
    /// </summary>
    class TextWriterTimeStampTraceListener : TextWriterTraceListener
    {
        public TextWriterTimeStampTraceListener(string filename)
            :base(filename)
        {
            // The result is not used, so this call has no effect on the listener's setup.
            this.GetSupportedAttributes();
        }


        /// <summary>
        /// Write the supplied message to the main trace file
        /// </summary>
        /// <param name="message"></param>
        public override void WriteLine(String message)
        {
            // Write out a time stamp so we can see differences between lines
            String sLine = DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss.ff");

            // The prefix goes out in separate Write calls, so output from another thread can land
            // between them. Example line: "05-03-2024 14:07:09.31 [7] message".
            base.Write(sLine);
            // Write out the current thread number
            base.Write(" [");
            base.Write(Thread.CurrentThread.ManagedThreadId.ToString());
            base.Write("] ");
            base.WriteLine(message);
        }

    }
}
