/*
 * Names the JSON keys written by DiagnosticsLayout and the global log4net properties set by
 * Log4NetApplication. The four log name and path keys have the same values as the matching
 * Constants entries, and DiagnosticsLayout removes them from each entry.
 */
using System;

namespace Autodesk.Dorvanex.Diagnostics.log4net
{
    internal static class Keys
    {
        public const string AnalyticsLogName = "AnalyticsLogName";

        public const string AnalyticsLogPath = "AnalyticsLogPath";

        public const string Data = "data";

        public const string DiagnosticsLogName = "DiagnosticsLogName";

        public const string DiagnosticsLogPath = "DiagnosticsLogPath";

        public const string Exception = "exception";

        public const string Level = "level";

        public const string Logger = "logger";

        public const string Message = "message";

        public const string Timestamp = "timestamp";
    }
}
