/*
 * Tests Log4NetApplication.Initialize, which configures log4net from a property dictionary and
 * registers log4net-backed Log instances in the execution context. These cover the diagnostics,
 * named, typed and analytics loggers. Each test writes to its own temporary folder. Dispose resets
 * the log4net repository, removes the global name and path properties, disposes the context and
 * deletes the folder, so tests share no appenders or files.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Autodesk.C4R.PAC;
using Autodesk.Dorvanex;
using Autodesk.Dorvanex.Diagnostics;
using Autodesk.Dorvanex.Diagnostics.log4net;
using Newtonsoft.Json.Linq;

namespace Autodesk.Tests.Log4Net
{
    public class Log4NetApplicationTests : IDisposable
    {
        /// <summary>
        /// A GUID-named folder per test instance keeps log files from different tests apart.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "log4net-tests-" + Guid.NewGuid().ToString("N"));
        private readonly UnityExecutionContext _context = new UnityExecutionContext();

        public void Dispose()
        {
            // Resetting the configuration closes the appenders and their open files before the
            // folder is deleted below.
            global::log4net.LogManager.GetRepository().ResetConfiguration();
            foreach (string key in new[] { "DiagnosticsLogName", "DiagnosticsLogPath", "AnalyticsLogName", "AnalyticsLogPath" })
            {
                global::log4net.GlobalContext.Properties.Remove(key);
            }

            _context.Dispose();
            if (Directory.Exists(_folder))
            {
                Directory.Delete(_folder, true);
            }
        }

        internal static string[] ReadLines(string path)
        {
            // FileShare.ReadWrite lets the test read a log file that an appender still holds open
            // for writing.
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
            {
                // Splitting on '\n' leaves a trailing '\r' on Windows line endings. The JSON
                // parsing tolerates it, and the plain-text test trims it.
                return reader.ReadToEnd().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            }
        }

        private void Initialize(params string[] keysAndValues)
        {
            // analytics.LogPath always points into the test folder. The arguments are read as
            // key/value pairs, so ("diagnostics.LogFile", "diag.log") sets that key, and a later
            // pair overrides an earlier one with the same key.
            var properties = new Dictionary<string, object> { { "analytics.LogPath", _folder } };
            for (int i = 0; i < keysAndValues.Length; i += 2)
            {
                properties[keysAndValues[i]] = keysAndValues[i + 1];
            }

            new Log4NetApplication().Initialize(_context, properties);
        }

        [Fact]
        public void InitializeRegistersLog4NetLoggersWritingJsonLinesToTheNamedFiles()
        {
            Initialize("diagnostics.LogFile", "diag.log", "diagnostics.LogPath", _folder);

            // The default logger is named "DorvanexDiagnostics", a type's logger takes the type's
            // full name, and the analytics logger is "DorvanexAnalytics".
            Assert.Equal("DorvanexDiagnostics", Assert.IsType<Log>(_context.GetLogger()).Name);
            Assert.Equal("orders", Assert.IsType<Log>(_context.GetLogger("orders")).Name);
            Assert.Equal(typeof(Log).FullName, Assert.IsType<Log>(_context.GetLogger(typeof(Log))).Name);
            Assert.Equal("DorvanexAnalytics", Assert.IsType<Log>(_context.GetAnalyticsLogger()).Name);

            LogItem item = _context.GetNewLogItem();
            item.SetCorrelationId("c-1");
            _context.GetLogger().Debug(item);
            LogItem analytics = new LogItem();
            analytics.SetStatus("pass");
            _context.GetAnalyticsLogger().Info(analytics);
            // PacLogger output also lands in diag.log. The expected text shows that the Exception
            // passed as {0} is rendered by its message "seven", not by its full ToString.
            new PacLogger("pac-sync").InfoFormat("{0} of {1} synced", new Exception("seven"), 9);

            string[] lines = ReadLines(Path.Combine(_folder, "diag.log"));
            // diag.log holds exactly two lines, the LogItem and then the PacLogger message. The
            // analytics item goes only to its own file.
            Assert.Equal(2, lines.Length);
            JObject diagnostics = JObject.Parse(lines[0]);
            Assert.Equal("c-1", (string)diagnostics[BaseFacet.CorrelationId]);
            Assert.NotNull(diagnostics[BaseFacet.StartTime]);
            Assert.Equal("seven of 9 synced", (string)JObject.Parse(lines[1])["message"]);
            // analytics.LogFile comes from pathSettings in App.config.
            JObject analyticsLine = JObject.Parse(ReadLines(Path.Combine(_folder, "analytics-from-settings.log")).Single());
            Assert.Equal("pass", (string)analyticsLine[BaseFacet.Status]);
        }

        [Fact]
        public void DiagnosticsFileDefaultsToThePrefixAndTheExecutableName()
        {
            Initialize("diagnostics.LogPath", _folder);
            _context.GetLogger("named").Warn(new Dictionary<string, object> { { "key", "value" } });

            // With no diagnostics.LogFile, the file name is "diagnostics-" plus the executable
            // name with its extension replaced by .log, so runner.exe gives
            // diagnostics-runner.log.
            string exe = Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName);
            JObject line = JObject.Parse(ReadLines(Path.Combine(_folder, Path.ChangeExtension("diagnostics-" + exe, "log"))).Single());
            Assert.Equal("value", (string)line["key"]);
            Assert.Equal("named", (string)line["logger"]);
            Assert.Equal("WARN", (string)line["level"]);
        }

        [Fact]
        public void SectionPropertyNamesTheAppConfigSectionToUse()
        {
            // log4net.Section selects the named App.config section instead of the generated JSON
            // configuration, so the file holds plain "INFO hello" text.
            Initialize("log4net.Section", "test-log4net", "diagnostics.LogPath", _folder);
            _context.GetLogger().Info("hello");

            Assert.Equal(new[] { "INFO hello" }, ReadLines(Path.Combine(_folder, "from-app-config.log")).Select(l => l.TrimEnd('\r')));
        }

        [Fact]
        public void ConfigureLooksInTheBaseFolderAndThrowsWhenTheFileIsInNeither()
        {
            var application = new Log4NetApplication();

            // Configure accepts the path as given or under the application base folder.
            // Empty.config is not in the temp folder, so it must be found in the base folder,
            // while the second name exists in neither place and throws FileNotFoundException.
            application.Configure(Path.Combine(_folder, "Empty.config"));
            Assert.Throws<FileNotFoundException>(() => application.Configure(Path.Combine(_folder, "missing.config")));
        }
    }
}
