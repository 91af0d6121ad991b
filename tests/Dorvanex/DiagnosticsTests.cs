/*
 * Tests the Dorvanex diagnostics layer: loggers and metrics loggers resolved from a
 * UnityExecutionContext, the console log's text, LogItem facets and how child contexts inherit
 * them, timers, and the exception renderer. Most tests build their own execution context and
 * dispose it. The global properties test changes the static LogItem.GlobalProperties and removes
 * its keys in finally so other tests don't see them. The console test captures Console.Out in a
 * StringWriter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Threading;
using Autodesk.Dorvanex;
using Autodesk.Dorvanex.Diagnostics;

namespace Autodesk.Tests.Dorvanex
{
    public class DiagnosticsTests
    {
        [Fact]
        public void LoggersResolveToNullLogByDefault()
        {
            using (var context = new UnityExecutionContext())
            {
                // With nothing registered, every GetLogger overload and GetAnalyticsLogger
                // resolves to NullLog. A null Type is refused with ArgumentNullException.
                Assert.IsType<NullLog>(context.GetLogger());
                Assert.IsType<NullLog>(context.GetLogger("orders"));
                Assert.IsType<NullLog>(context.GetLogger(typeof(DiagnosticsTests)));
                Assert.IsType<NullLog>(context.GetAnalyticsLogger());
                Assert.Throws<ArgumentNullException>(() => context.GetLogger((Type)null));
            }
        }

        /// <summary>
        /// Runs with and without color. Both must produce the same plain lines, so coloring adds no
        /// characters to the text written.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ConsoleLogWritesEachLevelAndTheRenderedException(bool useColor)
        {
            var output = new StringWriter();
            TextWriter original = Console.Out;
            Console.SetOut(output);
            try
            {
                var log = new ConsoleLog("console", useColor);
                log.Debug("d");
                log.InfoFormat("i{0}", 1);
                log.Warn("w");
                // With the invariant culture, "e{0}{1}" formatted with 2 and 3 gives "e23".
                log.ErrorFormat(System.Globalization.CultureInfo.InvariantCulture, "e{0}{1}", 2, 3);
                log.Fatal("f", new InvalidOperationException("boom"));
            }
            finally
            {
                // Restored before any assert, so a failing call can't leave Console.Out redirected
                // for later tests.
                Console.SetOut(original);
            }

            // Each call writes exactly its message on one line. Fatal's exception follows on the
            // sixth line in the renderer's "Type: message from ..." form.
            string[] lines = output.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            Assert.Equal(new[] { "d", "i1", "w", "e23", "f" }, lines.Take(5));
            Assert.StartsWith("InvalidOperationException: boom from", lines[5]);
        }

        [Fact]
        public void LogItemIsOnePerContainerAndChildrenInheritListedFacets()
        {
            using (var root = new UnityExecutionContext())
            using (IExecutionContext child = root.CreateChildContext())
            using (IExecutionContext grandChild = child.CreateChildContext())
            {
                LogItem rootItem = root.GetLogItem();
                // A context returns the same LogItem on every call.
                Assert.Same(rootItem, root.GetLogItem());
                rootItem.SetCorrelationId("root-correlation");
                rootItem.SetRegion("eu-west-1");
                // ApiMethod is set on the root but must not reach the grandchild, so only some
                // facets are inherited.
                rootItem.SetApiMethod("not inherited");
                // Region set on the child overrides the root's value for the grandchild.
                // SetServerType with false keeps the existing "own" value instead of overwriting
                // it.
                child.GetLogItem().SetRegion("us-east-1");
                grandChild.GetLogItem().SetServerType("own");
                grandChild.GetLogItem().SetServerType("ignored", false);

                LogItem item = grandChild.GetLogItem();
                Assert.NotSame(rootItem, item);
                Assert.Equal("root-correlation", item.Properties[BaseFacet.CorrelationId]);
                Assert.Equal("us-east-1", item.Properties[BaseFacet.Region]);
                Assert.Equal("own", item.Properties[BaseFacet.ServerType]);
                Assert.False(item.Properties.ContainsKey(BaseFacet.ApiMethod));

                // GetNewLogItem builds a new item on each call, still carrying inherited facets
                // such as the child's Region.
                LogItem fresh = grandChild.GetNewLogItem();
                Assert.NotSame(fresh, grandChild.GetNewLogItem());
                Assert.Equal("us-east-1", fresh.Properties[BaseFacet.Region]);
            }
        }

        [Fact]
        public void BaseFacetSettersFollowTheOverwriteAndNotApplicableRules()
        {
            var item = new LogItem();
            // Enum values are stored in lower case and the Version as its dotted string.
            item.SetApiLevel(ApiLevel.Public);
            item.SetApiScope(ApiScope.External);
            item.SetStatus("pass");
            item.SetVersion(new Version(1, 2, 3));
            // With false, an existing value is kept, so Status stays "pass". A null SourceService
            // leaves the facet unset, so the later call with false still writes "orders".
            item.SetStatus("fail", false);
            item.SetSourceService(null);
            item.SetSourceService("orders", false);
            // Context calls are joined with spaces. Included facets are joined with commas, and
            // the repeated "db" appears only once.
            item.AddContextCall("root");
            item.AddContextCall("child");
            item.AddIncludedFacet("db");
            item.AddIncludedFacet("error");
            item.AddIncludedFacet("db");
            // A duration of zero is allowed; only a negative one throws.
            item.SetDuration(0);

            Assert.Equal("public", item.Properties[BaseFacet.ApiLevel]);
            Assert.Equal("external", item.Properties[BaseFacet.ApiScope]);
            Assert.Equal("pass", item.Properties[BaseFacet.Status]);
            Assert.Equal("1.2.3", item.Properties[BaseFacet.Version]);
            Assert.Equal("orders", item.Properties[BaseFacet.SourceService]);
            Assert.Equal("root child", item.Properties[BaseFacet.ContextCall]);
            Assert.Equal("db,error", item.Properties[BaseFacet.FacetsIncluded]);
            Assert.Throws<ArgumentOutOfRangeException>(() => item.SetDuration(-1));
            Assert.Throws<ArgumentException>(() => item.AddContextCall(" "));
        }

        [Fact]
        public void ErrorDbAndCachingFacetsWriteTheirKeys()
        {
            var item = new LogItem();
            item.Error(new InvalidOperationException("broken"));
            item.SetErrorCode("E1");
            item.DbConnection(new FakeDbConnection());
            item.Caching("key", true);
            item.SetCachingOperation(CachingFacet.CachingOperation.AddOrGetExisting);

            // Each facet method records its name in FacetsIncluded once, in call order.
            Assert.Equal("error,db,caching", item.Properties[BaseFacet.FacetsIncluded]);
            Assert.StartsWith("InvalidOperationException: broken", (string)item.Properties[ErrorFacet.Description]);
            // The exception was never thrown, so it has no stack trace of its own. The traceback
            // is still expected to start with this method, the caller of Error.
            Assert.StartsWith(nameof(ErrorDbAndCachingFacetsWriteTheirKeys) + ",", (string)item.Properties[ErrorFacet.Traceback]);
            Assert.Equal("E1", item.Properties[ErrorFacet.Code]);
            // The endpoint is the fake's DataSource without its ".rds.amazonaws.com" ending.
            Assert.Equal("mydb.abc.us-east-1", item.Properties[DbConnectionFacet.Endpoint]);
            Assert.Equal("orders", item.Properties[DbConnectionFacet.DatabaseName]);
            Assert.Equal("9.6", item.Properties[DbConnectionFacet.DatabaseVersion]);
            Assert.Equal(typeof(FakeDbConnection).FullName, item.Properties[DbConnectionFacet.DatabaseType]);
            Assert.Equal("key", item.Properties["caching_key"]);
            Assert.Equal(true, item.Properties["caching_hit"]);
            Assert.Equal(CachingFacet.CachingOperation.AddOrGetExisting, item.Properties["caching_operation"]);

            var closed = new LogItem();
            // SqlConnection.ServerVersion throws while the connection is closed, so the version is
            // expected as null. The name still comes from Initial Catalog. The fake, which reports
            // Open, gives "9.6".
            closed.DbConnection(new System.Data.SqlClient.SqlConnection("Data Source=mydb.abc.us-east-1.rds.amazonaws.com;Initial Catalog=orders"));
            Assert.Equal("orders", closed.Properties[DbConnectionFacet.DatabaseName]);
            Assert.Null(closed.Properties[DbConnectionFacet.DatabaseVersion]);
            Assert.Equal(typeof(System.Data.SqlClient.SqlConnection).FullName, closed.Properties[DbConnectionFacet.DatabaseType]);
        }

        [Fact]
        public void CompletePropertiesLetItemValuesWinOverGlobalOnes()
        {
            LogItem.GlobalProperties["global_only"] = "g";
            LogItem.GlobalProperties["shared_key"] = "global";
            try
            {
                var item = new LogItem();
                item.Properties["shared_key"] = "item";

                // Global and item properties are merged, and the item's value wins for a shared
                // key.
                IDictionary<string, object> complete = item.CompleteProperties;
                Assert.Equal("g", complete["global_only"]);
                Assert.Equal("item", complete["shared_key"]);
                // ContainsFields checks the merged set, and a new item already holds StartTime. A
                // null list throws.
                Assert.True(item.ContainsFields(new[] { "global_only", "shared_key", BaseFacet.StartTime }));
                Assert.False(item.ContainsFields(new[] { "global_only", "missing" }));
                Assert.Throws<ArgumentNullException>(() => item.ContainsFields(null));
            }
            finally
            {
                LogItem.GlobalProperties.Remove("global_only");
                LogItem.GlobalProperties.Remove("shared_key");
            }
        }

        [Fact]
        public void EachStartTimerOverloadRecordsOnce()
        {
            using (var context = new UnityExecutionContext())
            {
                var item = new LogItem();
                var metrics = new RecordingMetricsLog();

                // Disposing records the timer. The explicit Record afterwards must add nothing,
                // since only three metric timers are expected below.
                LogTimer timer = context.StartTimer(item, metrics, "orders.time");
                Thread.Sleep(20);
                timer.Dispose();
                timer.Record();
                using (context.StartTimer(item, "custom")) { }
                using (context.StartTimer(item, "both", metrics, "orders.both")) { }
                using (context.StartTimer(metrics, "orders.only")) { }
                // The parameterless overload records Duration on the context's own LogItem.
                using (context.StartTimer()) { }

                // Duration is a long of at least the 20 ms slept, and the first metrics timer is
                // at least 20 as well.
                Assert.True((long)item.Properties[BaseFacet.Duration] >= 20);
                Assert.True(item.Properties.ContainsKey("custom"));
                Assert.True(item.Properties.ContainsKey("both"));
                Assert.True(context.GetLogItem().Properties.ContainsKey(BaseFacet.Duration));
                Assert.Equal(new[] { "orders.time", "orders.both", "orders.only" }, metrics.Timers.Select(t => t.Key));
                Assert.True(metrics.Timers[0].Value >= 20);
                // A whitespace-only property name and a null item are both refused.
                Assert.Throws<ArgumentException>(() => context.StartTimer(item, " "));
                Assert.Throws<ArgumentNullException>(() => context.StartTimer((LogItem)null));
            }
        }

        [Fact]
        public void MetricsLoggerIsNullByDefaultAndTheRegisteredOneOtherwise()
        {
            using (var context = new UnityExecutionContext())
            using (IExecutionContext child = context.CreateChildContext())
            {
                Assert.IsType<NullMetricsLog>(context.GetMetricsLogger());
                // Registering on the child container makes the child resolve the recording log,
                // while the parent still gives NullMetricsLog.
                child.Container.RegisterType<IMetricsLog, RecordingMetricsLog>(new ContainerControlledLifetimeManager());
                var metrics = Assert.IsType<RecordingMetricsLog>(child.GetMetricsLogger());
#pragma warning disable CS0618
                // The obsolete named overload is called with its warning suppressed. A name with
                // no registration gives NullMetricsLog.
                Assert.IsType<NullMetricsLog>(context.GetMetricsLogger("unregistered"));
#pragma warning restore CS0618

                metrics.CountCircuitOutcome("orders", false);
                metrics.CountCircuitOutcome("orders", true);
                metrics.CountCircuitHalfOpen("orders");
                metrics.CountCircuitReset("orders");
                metrics.CountCircuitBroken("orders");
                metrics.CountCircuitBrokenException("orders", "TimeoutException");

                // Circuit counters are keyed "<circuit>.circuit.<event>", a false outcome counting
                // as fail. A broken-with-exception count appends ".ex." and the exception type
                // name.
                Assert.Equal(
                    new[] { "orders.circuit.fail", "orders.circuit.success", "orders.circuit.halfopen", "orders.circuit.reset", "orders.circuit.break", "orders.circuit.break.ex.TimeoutException" },
                    metrics.Counts.Select(c => c.Key));
                Assert.Equal("dorvanex", context.GetMetricsMetadata().Name);
            }
        }

        [Fact]
        public void DescribeExceptionIndentsInnerExceptionsAndRedactsSecrets()
        {
            Exception thrown;
            try
            {
                // Thrown and caught so the outer exception has a stack trace and source. The inner
                // exceptions are never thrown, so they render "from <no source>".
                throw new SecretException("outer", new AggregateException(new InvalidOperationException("first"), new ArgumentException("second")));
            }
            catch (Exception e)
            {
                thrown = e;
            }

            string text = ExceptionRenderer.DescribeException(thrown);

            Assert.StartsWith("SecretException: outer from Autodesk.Tests", text);
            Assert.Contains(nameof(DescribeExceptionIndentsInnerExceptionsAndRedactsSecrets), text);
            // Public properties of the exception are listed: ClientSecret is masked as *** while
            // Attempts shows its value.
            Assert.Contains("ClientSecret: ***", text);
            Assert.Contains("Attempts: 3", text);
            // Each nesting level adds a tab: the AggregateException is one level in, and its own
            // inner exceptions are two.
            Assert.Contains("\tInner AggregateException: ", text);
            Assert.Contains("\tInner exceptions:", text);
            Assert.Contains("\t\tInner InvalidOperationException: first from <no source>", text);
            Assert.Contains("\t\tInner ArgumentException: second from <no source>", text);
            Assert.DoesNotContain("hunter2", text);
        }

        /// <summary>
        /// ClientSecret returns a known value so the test can check that the value never appears in
        /// the rendered text.
        /// </summary>
        private class SecretException : Exception
        {
            public SecretException(string message, Exception inner) : base(message, inner) { }
            public string ClientSecret => "hunter2";
            public int Attempts => 3;
        }

        /// <summary>
        /// Reports Open, with fixed DataSource, Database and ServerVersion, so the DB facet can
        /// read them without a server.
        /// </summary>
        private class FakeDbConnection : DbConnection
        {
            public override string ConnectionString { get; set; }
            public override string Database => "orders";
            public override string DataSource => "mydb.abc.us-east-1.rds.amazonaws.com";
            public override string ServerVersion => "9.6";
            public override ConnectionState State => ConnectionState.Open;
            public override void ChangeDatabase(string databaseName) { }
            public override void Close() { }
            public override void Open() { }
            protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => null;
            protected override DbCommand CreateDbCommand() => null;
        }
    }
}
