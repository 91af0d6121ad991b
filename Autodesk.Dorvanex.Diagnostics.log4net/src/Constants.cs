/*
 * Holds string constants for the log4net setup: the embedded configuration resource name used when
 * no configuration section exists, the default section name, and the extension given to generated
 * log file names.
 */
namespace Autodesk.Dorvanex.Diagnostics.log4net
{
    internal static class Constants
    {
        public const string AnalyticsLogNameProperty = "AnalyticsLogName";

        public const string AnalyticsLogPathProperty = "AnalyticsLogPath";

        public const string ConfigResourceName = "Autodesk.Dorvanex.Diagnostics.log4net.log4net.config";

        public const string DiagnosticsLogNameProperty = "DiagnosticsLogName";

        public const string DiagnosticsLogPathProperty = "DiagnosticsLogPath";

        public const string Log4NetApplicationName = "Log4NetApplication";

        public const string Log4NetSection = "log4net";

        public const string LogExtension = "log";
    }
}
