using System;
using System.Diagnostics;

namespace CommonLib
{
    /// <summary>
    /// Writes the library's log lines through System.Diagnostics.Trace, each with a time stamp.
    /// </summary>
    public static class ApplicationLogger
    {
        public static void Log(string message)
        {
            Trace.WriteLine(string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1}", DateTime.Now, message));
        }

        public static void Log(Exception exception)
        {
            Log(exception.ToString());
        }
    }
}
