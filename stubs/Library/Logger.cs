// Stand-in for the shared logging assembly (Cyretix.As.Oib.Common.Proxy.Logging) that the library was
// built against. It writes every entry to System.Diagnostics.Trace.
using System;
using System.Diagnostics;
using System.Linq;

namespace Cyretix.As.Oib.Common.Proxy.Logging
{
    /// <summary>
    /// Writes log entries to System.Diagnostics.Trace. A format that does not fit its arguments is
    /// written as it is, followed by the arguments, and never throws.
    /// </summary>
    public static class Logger
    {
        /// <summary>
        /// Severity of a log entry.
        /// </summary>
        public enum LogLevel
        {
            Debug,
            Info,
            Information,
            Warn,
            Warning,
            Error,
            High
        }

        /// <summary>
        /// Entries of level Debug, and those logged without a level, are written only while this is set.
        /// </summary>
        public static bool IsDebugEnabled { get; set; }

        public static void DoLog(string format, params object[] args)
        {
            DoLog(LogLevel.Debug, format, args);
        }

        public static void DoLog(string format, LogLevel level, params object[] args)
        {
            DoLog(level, format, args);
        }

        public static void DoLog(LogLevel level, string format, params object[] args)
        {
            if (level == LogLevel.Debug && !IsDebugEnabled)
            {
                return;
            }

            Trace.WriteLine(Format(format, args), level.ToString());
        }

        internal static string Format(string format, object[] args)
        {
            if (args == null || args.Length == 0)
            {
                return format;
            }

            try
            {
                return string.Format(format, args);
            }
            catch (FormatException)
            {
                return format + " " + string.Join(", ", args.Select(arg => arg ?? "null"));
            }
        }
    }
}
