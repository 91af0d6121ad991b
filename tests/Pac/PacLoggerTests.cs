/*
 * Checks PacLogger against log4net's root hierarchy with a MemoryAppender attached, reading back
 * each event's rendered text, level and logger name. The constructor builds this setup for every
 * test, and Dispose resets the repository, so appenders and levels do not carry over between
 * tests.
 */
using System;
using System.Globalization;
using System.Linq;
using Autodesk.C4R.AdWebServicesInterop;
using Autodesk.C4R.AdWebServicesInteropWrapper;
using Autodesk.C4R.PAC;
using log4net.Appender;
using log4net.Core;
using log4net.Repository.Hierarchy;

namespace Autodesk.Tests.Pac
{
    public class PacLoggerTests : IDisposable
    {
        /// <summary>
        /// The cast holds because log4net's default repository is a Hierarchy.
        /// </summary>
        private readonly Hierarchy _hierarchy = (Hierarchy)log4net.LogManager.GetRepository();
        private readonly MemoryAppender _memory = new MemoryAppender();

        public PacLoggerTests()
        {
            _hierarchy.Root.AddAppender(_memory);
            // Level.All keeps Debug events and makes IsDebugEnabled true.
            _hierarchy.Root.Level = Level.All;
            // Marking the hierarchy as configured lets events reach the appender without any
            // configuration file.
            _hierarchy.Configured = true;
        }

        public void Dispose()
        {
            _hierarchy.ResetConfiguration();
        }

        [Fact]
        public void EachLevelWritesExceptionsAsTheirMessages()
        {
            var logger = new PacLogger("pac");
            logger.Debug(new InvalidOperationException("bad state"));
            // A message plus an exception renders as the message, a period and the exception's
            // message, and no exception object is attached, as events[1] shows.
            logger.Info("saving", new TimeoutException("too slow"));
            logger.WarnFormat("{0}/{1}", new ArgumentException("arg"), 2);
            logger.ErrorFormat(CultureInfo.InvariantCulture, "{0} {1}", 1.5, new Exception("inner"));
            logger.FatalFormat("{0}{1}{2}", "a", new Exception("b"), "c");
            // Exception arguments in format calls are replaced by their message, whatever their
            // position.
            logger.InfoFormat("{0}", new Exception("single"));
            logger.DebugFormat("{0}{1}{2}{3}", "w", "x", "y", new Exception("z"));
            // The parameterless constructor names the logger PacLogger.
            new PacLogger().Warn("default name");

            LoggingEvent[] events = _memory.GetEvents();
            Assert.Equal(
                new[] { "bad state", "saving. too slow", "arg/2", "1.5 inner", "abc", "single", "wxyz", "default name" },
                events.Select(e => e.RenderedMessage));
            Assert.Equal(
                new[] { Level.Debug, Level.Info, Level.Warn, Level.Error, Level.Fatal, Level.Info, Level.Debug, Level.Warn },
                events.Select(e => e.Level));
            Assert.Equal(new[] { "pac", "PacLogger" }, events.Select(e => e.LoggerName).Distinct());
            Assert.Null(events[1].ExceptionObject);
            Assert.True(logger.IsDebugEnabled && logger.IsFatalEnabled);
        }

        [Fact]
        public void ContextPropertiesAppearOnLaterEventsUntilRemoved()
        {
            var logger = new PacLogger("pac");
            logger.AddContextProperty("tenant", "t1");
            logger.Info("with");
            logger.RemoveContextProperty("tenant");
            logger.Info("without");

            LoggingEvent[] events = _memory.GetEvents();
            Assert.Equal("t1", events[0].Properties["tenant"]);
            // After removal the key is absent, so the lookup gives null.
            Assert.Null(events[1].Properties["tenant"]);
            // A whitespace-only logger name is rejected.
            Assert.Throws<ArgumentException>(() => new PacLogger(" "));
        }

        [Fact]
        public void InteropWrapperIsBuiltOverTheInteropClass()
        {
            Assert.IsAssignableFrom<ManagedAdWebServices>(new ManagedAdWebServicesWrapper());
        }
    }
}
