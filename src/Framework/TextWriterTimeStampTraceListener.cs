/*
 * Trace listener for a text file that prefixes each WriteLine with a local timestamp in
 * day-month-year order with hundredths of a second, and the managed thread id in brackets.
 */
using System;
using System.Diagnostics;
using System.Threading;
using TORSATRA.Framework;

namespace TORSATRA.Framework
{
    internal class TextWriterTimeStampTraceListener:TextWriterTraceListener {
        public TextWriterTimeStampTraceListener(string filename):base(filename){
            string[] ary = base.GetSupportedAttributes();
        }
        public override void WriteLine(string message) {
            string s = DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss.ff");
            base.Write(s);
            base.Write(" [");
            base.Write(Thread.CurrentThread.ManagedThreadId.ToString());
            base.Write("] ");
            base.WriteLine(message);
        }
    }
}
