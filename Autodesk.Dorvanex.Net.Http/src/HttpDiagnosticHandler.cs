/*
 * Times each request passed down the Web API message-handler chain, then writes a debug log entry
 * and, when the request can be named, count and timing metrics. SendAsync awaits the inner
 * handler, lets DiagnosticLogFilter suppress the log entry for a call that returned, and does all
 * recording in its finally block so failures are recorded too. The log item, metrics logger and
 * logger come from the execution context stored on the request, or from
 * ApplicationServices.Context when none is stored. GetMetricsName supplies the metric key.
 */
namespace Autodesk.Dorvanex.Net.Http
{
    using System;
    using System.Diagnostics;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Web.Http;
    using Autodesk.Dorvanex.Diagnostics;

    public class HttpDiagnosticHandler : DelegatingHandler
    {
        private readonly ILog _log;
        private readonly string _name;

        private bool _disposed;

        /// <summary>
        /// The name must not be null or whitespace; it becomes the source service on log entries
        /// and the first key of every metric.
        /// </summary>
        public HttpDiagnosticHandler(string name)
        {
            Guard.IsNullOrWhiteSpace(name, nameof(name));
            _name = name;
        }

        /// <summary>
        /// A logger given here takes precedence over any logger from the request's execution
        /// context or the application context.
        /// </summary>
        public HttpDiagnosticHandler(string name, ILog logger)
            : this(name)
        {
            Guard.IsNull(logger, nameof(logger));
            _log = logger;
        }

        [Obsolete("This filter is obsolete, please use DiagnosticLogFilter and StatisticsFilter")]
        public Func<HttpRequestMessage, bool> DiagnosticsFilter
        {
            get { return request => DiagnosticLogFilter?.Invoke(request, null) == true; }
            // The old single-argument filter is wrapped so it ignores the response, and the getter
            // always passes null for it; with no filter set, the getter's delegate returns false.
            set { DiagnosticLogFilter = (request, response) => value(request); }
        }

        /// <summary>
        /// Returning true suppresses the debug log entry for that call while metrics are still
        /// recorded; it is consulted only after a response arrives, so a call that throws is always
        /// logged.
        /// </summary>
        public Func<HttpRequestMessage, HttpResponseMessage, bool> DiagnosticLogFilter { get; set; }

        protected override async Task<HttpResponseMessage> SendAsync(
            HttpRequestMessage request,
            CancellationToken cancellationToken)
        {
            HttpResponseMessage response = null;
            Exception exception = null;
            var recordDiagnostics = true;
            var timer = Stopwatch.StartNew();

            try
            {
                response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
                // The response is assigned before the filter runs, so if the filter throws, the
                // finally block still logs and counts that response before the exception
                // propagates.
                recordDiagnostics = DiagnosticLogFilter?.Invoke(request, response) != true;
            }
            catch (Exception ex)
            {
                recordDiagnostics = true;
                // The innermost exception goes into the log entry, while the original one is
                // rethrown unchanged.
                exception = ex.GetBaseException();
                throw;
            }
            finally
            {
                timer.Stop();
                var duration = timer.ElapsedMilliseconds;
                var context = request.GetExecutionContext();
                // With a context, its shared log item is filled in; without one, a fresh item is
                // created for this call.
                var logItem = context != null
                    ? context.GetLogItem()
                    : ApplicationServices.Context.GetNewLogItem();
                var metricsLogger = context != null
                    ? context.GetMetricsLogger()
                    : ApplicationServices.Context.GetMetricsLogger();
                var logger = _log ??
                    (context != null ? context.GetLogger() : ApplicationServices.Context.GetLogger());
                if (recordDiagnostics)
                {
                    logItem.SetDuration(duration, true);
                    logItem.SetSourceService(_name, false);
                    logItem.Http(request);
                    if (response != null)
                    {
                        logItem.Http(response);
                    }
                    if (exception != null)
                    {
                        logItem.Error(exception);
                    }

                    logger.Debug(logItem);
                }
                // Metrics need a status code, so a call that failed without a response is logged
                // but never counted or timed.
                if (response != null)
                {
                    var actionName = GetMetricsName(request);
                    if (actionName != null)
                    {
                        metricsLogger.Count(_name, actionName, request.Method, response.StatusCode);
                        metricsLogger.Time(_name, actionName, request.Method, response.StatusCode, duration);
                    }
                }
            }

            return response;
        }

        /// <summary>
        /// Prefers the routed Web API controller and action, e.g. controller Users and action Get
        /// give "Users.Get"; otherwise it uses a name set by SetRequestName plus the method, e.g.
        /// "Fetch.GET"; null means no metrics are recorded.
        /// </summary>
        private static string GetMetricsName(HttpRequestMessage request)
        {
            var actionDescriptor = request.GetActionDescriptor();
            if (actionDescriptor?.ControllerDescriptor != null)
            {
                return $"{actionDescriptor.ControllerDescriptor.ControllerName}.{actionDescriptor.ActionName}";
            }
            var name = request.GetRequestName();
            if (!String.IsNullOrWhiteSpace(name))
            {
                return $"{name}.{request.Method}";
            }
            return null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && !_disposed)
            {
                _disposed = true;
            }
            base.Dispose(disposing);
        }
    }
}
