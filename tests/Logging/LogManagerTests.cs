/*
 * Checks the static LogManager. Before configuration it hands out null loggers and rejects missing
 * configuration. After loading, it resolves RecordingLogger instances by name or by type, and
 * GetLogData turns values into loggable data. The unconfigured case runs in UnconfiguredProbe and
 * comes back as one pipe-joined string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Autodesk.Dorvanex.Logging;

namespace Autodesk.Tests.Logging
{
    public class LogManagerTests
    {
        [Fact]
        public void BeforeConfigurationLoggersAreNullAndAMissingSectionThrows()
        {
            // The parts follow the probe's order. The last part is still NullLogger because both
            // loads failed.
            Assert.Equal("NullLogger|Unable to load unity section.|True|NullLogger", IsolatedDomain.Run<UnconfiguredProbe>());
        }

        [Fact]
        public void ConfiguredLoggersAreResolvedWithTheirNames()
        {
            LogManager.LoadConfiguration();

            Assert.Equal("orders", Assert.IsType<RecordingLogger>(LogManager.GetLogger("orders")).Name);
            // A type resolves to a logger named with the type's short name.
            Assert.Equal(nameof(LogManagerTests), Assert.IsType<RecordingLogger>(LogManager.GetLogger(typeof(LogManagerTests))).Name);
            Assert.IsType<AppConfigConfigurator>(LogManager.GetLogConfigurator());

            // Loading from an explicit file path changes the configurator's type.
            LogManager.LoadConfiguration(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logging", "logging.config"));
            Assert.IsType<FileConfigurator>(LogManager.GetLogConfigurator());
        }

        [Fact]
        public void GetLogDataPassesSimpleValuesAndMapsObjectsOneLevelDeep()
        {
            var nested = new { inner = 1 };

            Assert.Null(LogManager.GetLogData(null));
            Assert.Equal("text", LogManager.GetLogData("text"));
            Assert.Equal(Guid.Empty, LogManager.GetLogData(Guid.Empty));
            // The int key 1 comes back as the string "1".
            Assert.Equal(new Dictionary<string, object> { { "1", "one" } }, LogManager.GetLogData(new Hashtable { { 1, "one" } }));
            // Mapping stops at one level, so nested stays the same object rather than becoming a
            // dictionary.
            Assert.Equal(new Dictionary<string, object> { { "id", 5 }, { "nested", nested } }, LogManager.GetLogData(new { id = 5, nested }));
        }

        public class UnconfiguredProbe : MarshalByRefObject, IsolatedDomain.IProbe
        {
            public string Describe()
            {
                string before = LogManager.GetLogger("x").GetType().Name;
                string missing = Assert.Throws<InvalidOperationException>(() => LogManager.LoadConfiguration()).Message;
                string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Empty.config");
                // Only the message's ending is checked, since the message ends with the full file
                // path.
                bool namesFile = Assert.Throws<InvalidOperationException>(() => LogManager.LoadConfiguration(file)).Message.EndsWith(file);
                return string.Join("|", before, missing, namesFile, LogManager.GetLogger(typeof(string)).GetType().Name);
            }
        }

        /// <summary>
        /// This empty configurator's type shows which load path ran, and FileConfigurator derives
        /// from it only to be told apart.
        /// </summary>
        public class AppConfigConfigurator : ILogConfigurator
        {
            public void Configure() { }
            public void Configure(string configFile) { }
        }

        public class FileConfigurator : AppConfigConfigurator
        {
        }
    }
}
