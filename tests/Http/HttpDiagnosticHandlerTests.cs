/*
 * Tests HttpDiagnosticHandler, a delegating handler that logs each outbound HTTP call and records
 * count and timer metrics for it. Each test creates a child of a fresh UnityExecutionContext and
 * registers a RecordingLog under "DorvanexDiagnostics" and a RecordingMetricsLog on it. The
 * request carries that context, so the handler takes its logger, log item and metrics from there.
 * InnerHandler replaces the network with a delegate that returns a canned response or throws. The
 * tests fix the log level and facets, error handling, filters, the precedence of a
 * constructor-supplied logger, and how the metric name is built.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http.Controllers;
using System.Web.Http.Hosting;
using Autodesk.Dorvanex;
using Autodesk.Dorvanex.Diagnostics;
using Autodesk.Dorvanex.Net.Http;

namespace Autodesk.Tests.Http
{
    public class HttpDiagnosticHandlerTests : IDisposable
    {
        /// <summary>
        /// The root owns the child context, so Dispose releases the child first and then the root.
        /// </summary>
        private readonly UnityExecutionContext _root = new UnityExecutionContext();
        private readonly IExecutionContext _context;
        private readonly RecordingLog _contextLog = new RecordingLog();
        private readonly RecordingMetricsLog _metrics = new RecordingMetricsLog();

        public HttpDiagnosticHandlerTests()
        {
            _context = _root.CreateChildContext();
            // Entries land in _contextLog only because this name matches the diagnostics logger
            // the handler resolves from the context.
            _context.Container.RegisterInstance<ILog>("DorvanexDiagnostics", _contextLog);
            _context.Container.RegisterInstance<IMetricsLog>(_metrics);
        }

        public void Dispose()
        {
            _context.Dispose();
            _root.Dispose();
        }

        private static HttpClient Client(HttpDiagnosticHandler handler, Func<HttpRequestMessage, HttpResponseMessage> send)
        {
            // The inner handler ends the pipeline, so no request leaves the process.
            handler.InnerHandler = new InnerHandler(send);
            return new HttpClient(handler);
        }

        private HttpRequestMessage Request(string name = null)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, "http://127.0.0.1/orders/1");
            // Attaching the context is what lets the handler find the registrations above. A
            // request without one is served from ApplicationServices.Context, as a later test
            // shows.
            request.SetExecutionContext(_context);
            if (name != null)
            {
                request.SetRequestName(name);
            }

            return request;
        }

        [Fact]
        public async Task CallIsLoggedAtDebugWithDurationServiceAndHttpFacetAndCounted()
        {
            HttpClient client = Client(new HttpDiagnosticHandler("orders-client"), r => new HttpResponseMessage(HttpStatusCode.Accepted));
            // A source service set on the context's shared log item before the call survives as
            // "earlier". The failure test, which sets none, sees the handler's name
            // "orders-client" instead.
            _context.GetLogItem().SetSourceService("earlier");

            HttpResponseMessage response = await client.SendAsync(Request("Orders"));

            Assert.Equal(HttpStatusCode.Accepted, response.StatusCode);
            // There is exactly one entry, at Debug level, and its value is the context's own
            // LogItem instance, not a copy.
            var entry = Assert.Single(_contextLog.Entries);
            Assert.Equal(LogLevel.Debug, entry.Key);
            var item = Assert.IsType<LogItem>(entry.Value);
            Assert.Same(_context.GetLogItem(), item);
            Assert.True(item.Properties.ContainsKey(BaseFacet.Duration));
            Assert.Equal("earlier", item.Properties[BaseFacet.SourceService]);
            Assert.Equal("GET", item.Properties["http_method"]);
            Assert.Equal("http://127.0.0.1/orders/1", item.Properties["http_uri"]);
            Assert.Equal(202, item.Properties["http_status_code"]);
            Assert.Equal("http", item.Properties[BaseFacet.FacetsIncluded]);
            // The key is built from the handler name, the request name, GET twice, then the status
            // code, giving "orders-client.Orders.GET.GET.202". The same key feeds both the counter
            // and the timer.
            Assert.Equal(new[] { "orders-client.Orders.GET.GET.202" }, _metrics.Counts.Select(c => c.Key));
            Assert.Equal(new[] { "orders-client.Orders.GET.GET.202" }, _metrics.Timers.Select(c => c.Key));
        }

        [Fact]
        public async Task FailedCallLogsTheInnermostErrorRethrowsAndRecordsNoMetrics()
        {
            // The IOException is nested inside the HttpRequestException. This shows that the
            // logged description comes from the innermost exception while the outer one is
            // rethrown unchanged.
            var thrown = new HttpRequestException("outer", new IOException("connection reset"));
            HttpClient client = Client(new HttpDiagnosticHandler("orders-client"), r => throw thrown);

            Assert.Same(thrown, await Assert.ThrowsAsync<HttpRequestException>(() => client.SendAsync(Request("Orders"))));

            var item = (LogItem)Assert.Single(_contextLog.Entries).Value;
            Assert.StartsWith("IOException: connection reset", (string)item.Properties[ErrorFacet.Description]);
            Assert.Equal("orders-client", item.Properties[BaseFacet.SourceService]);
            // On failure the error facet is added after http, and no counter is recorded.
            Assert.Equal("http,error", item.Properties[BaseFacet.FacetsIncluded]);
            Assert.Empty(_metrics.Counts);
        }

        [Fact]
        public async Task FiltersSuppressTheEntryButNotTheMetrics()
        {
            // DiagnosticLogFilter returns true for this 200 response, and no entry is written. The
            // obsolete request-only DiagnosticsFilter behaves the same way. Both calls are still
            // counted, which gives 2 metrics.
            HttpClient client = Client(new HttpDiagnosticHandler("c") { DiagnosticLogFilter = (req, res) => res.StatusCode == HttpStatusCode.OK }, r => new HttpResponseMessage(HttpStatusCode.OK));
#pragma warning disable CS0618
            HttpClient obsolete = Client(new HttpDiagnosticHandler("c") { DiagnosticsFilter = req => true }, r => new HttpResponseMessage(HttpStatusCode.OK));
#pragma warning restore CS0618

            await client.SendAsync(Request("Orders"));
            await obsolete.SendAsync(Request("Orders"));

            Assert.Empty(_contextLog.Entries);
            Assert.Equal(2, _metrics.Counts.Count);
        }

        [Fact]
        public async Task ConstructorLoggerWinsAndApplicationContextServesRequestsWithoutOne()
        {
            var ownLog = new RecordingLog();
            // A logger passed to the constructor takes precedence over the context's logger, so
            // _contextLog stays empty.
            HttpClient client = Client(new HttpDiagnosticHandler("own", ownLog), r => new HttpResponseMessage(HttpStatusCode.OK));
            ApplicationServices.Context.GetLogItem().SetCorrelationId("root-correlation");
            try
            {
                await client.SendAsync(Request());
                // This request has no execution context attached, so the handler works from
                // ApplicationServices.Context. Its entry is a new LogItem that carries the root's
                // correlation id, not the root's item itself.
                await client.SendAsync(new HttpRequestMessage(HttpMethod.Get, "http://127.0.0.1/"));
            }
            finally
            {
                // Removing the correlation id restores the process-wide root for other tests, even
                // when a send throws.
                ApplicationServices.Context.GetLogItem().Properties.Remove(BaseFacet.CorrelationId);
            }

            Assert.Empty(_contextLog.Entries);
            Assert.Equal(2, ownLog.Entries.Count);
            var fromRoot = (LogItem)ownLog.Entries[1].Value;
            Assert.NotSame(ApplicationServices.Context.GetLogItem(), fromRoot);
            Assert.Equal("root-correlation", fromRoot.Properties[BaseFacet.CorrelationId]);
            Assert.Empty(_metrics.Counts);
        }

        [Fact]
        public async Task RouteActionNamesTheMetricBeforeTheRequestName()
        {
            HttpClient client = Client(new HttpDiagnosticHandler("api"), r => new HttpResponseMessage(HttpStatusCode.OK));
            HttpRequestMessage request = Request("Ignored");
            // When a Web API action descriptor is present, the controller name "Orders" and action
            // name "Get" replace the request name "Ignored", giving "api.Orders.Get.GET.200".
            request.Properties[HttpPropertyKeys.HttpActionDescriptorKey] = new ActionDescriptor { ControllerDescriptor = new HttpControllerDescriptor { ControllerName = "Orders" } };

            await client.SendAsync(request);

            Assert.Equal(new[] { "api.Orders.Get.GET.200" }, _metrics.Counts.Select(c => c.Key));
        }

        private class InnerHandler : HttpMessageHandler
        {
            private readonly Func<HttpRequestMessage, HttpResponseMessage> _send;

            public InnerHandler(Func<HttpRequestMessage, HttpResponseMessage> send)
            {
                _send = send;
            }

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                // The delegate runs synchronously, so a throwing delegate throws out of SendAsync
                // before any task is returned.
                return Task.FromResult(_send(request));
            }
        }

        /// <summary>
        /// ActionName supplies "Get" for the metric key. The other members are required abstract
        /// overrides that return empty results.
        /// </summary>
        private class ActionDescriptor : HttpActionDescriptor
        {
            public override string ActionName => "Get";
            public override Type ReturnType => typeof(void);
            public override Collection<HttpParameterDescriptor> GetParameters() => new Collection<HttpParameterDescriptor>();
            public override Task<object> ExecuteAsync(HttpControllerContext controllerContext, System.Collections.Generic.IDictionary<string, object> arguments, CancellationToken cancellationToken) => Task.FromResult<object>(null);
        }
    }
}
