using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web;
using Autodesk.Dorvanex.Logging;

namespace Autodesk.Tests.Logging
{
    public class LoggingExtensionsTests
    {
        private readonly RecordingLogger _log = new RecordingLogger("test");

        private string[] Levels => _log.Entries.Select(e => e.Item1).ToArray();

        [Fact]
        public void CorrelationExtensionsAddTheCorrelationIdAtEachLevel()
        {
            var error = new Exception("e");
            Guid timer = Guid.NewGuid();
            _log.Debug("c", "text");
            _log.InfoFormat("c", "{0}-{1}", 1, 2);
            _log.WarnFormat("c", System.Globalization.CultureInfo.InvariantCulture, "{0}", 1.5);
            _log.Error("c", new Dictionary<string, object> { { "order", 7 } }, error);
            _log.FatalFormat("c", "{0}", "f");
            _log.Duration("c", timer, new { id = 3 });
            _log.DurationFormat("c", timer, "{0}", "d");

            Assert.Equal(new[] { "Debug", "Info", "Warn", "Error", "Fatal", "Duration " + timer, "Duration " + timer }, Levels);
            Assert.Equal(new Dictionary<string, object> { { "correlation_id", "c" }, { "message", "text" } }, _log.Entries[0].Item2);
            Assert.Equal("1-2", ((Dictionary<string, object>)_log.Entries[1].Item2)["message"]);
            Assert.Equal("1.5", ((Dictionary<string, object>)_log.Entries[2].Item2)["message"]);
            Assert.Equal(new Dictionary<string, object> { { "order", 7 }, { "correlation_id", "c" } }, _log.Entries[3].Item2);
            Assert.Same(error, _log.Entries[3].Item3);
            Assert.Equal(new Dictionary<string, object> { { "id", 3 }, { "correlation_id", "c" } }, _log.Entries[5].Item2);
            Assert.Throws<ArgumentException>(() => _log.Info("c", new { correlation_id = "other" }));
        }

        [Fact]
        public void ExceptionExtensionsLogTheExceptionAndReturnIt()
        {
            var aggregate = new AggregateException("many", new InvalidOperationException("one"));
            var plain = new InvalidOperationException("plain");

            Assert.Same(aggregate, _log.InfoException("c", aggregate));
            Assert.Same(plain, _log.WarnException("c", "custom", plain));
            _log.DebugException("c", plain);
            _log.ErrorException("c", plain);
            _log.FatalException("c", "fatal", plain);

            Assert.Equal(new[] { "Info", "Warn", "Debug", "Error", "Fatal" }, Levels);
            var first = (Dictionary<string, object>)_log.Entries[0].Item2;
            Assert.Equal(new[] { "correlation_id", "message", "exception", "data" }, first.Keys);
            Assert.Equal(aggregate.Message, first["message"]);
            Assert.Equal(typeof(AggregateException).FullName, first["exception"]);
            var data = (Dictionary<string, object>)first["data"];
            Assert.False(data.ContainsKey("InnerException"));
            Assert.Same(aggregate.InnerExceptions, data["InnerExceptions"]);
            Assert.Equal("custom", ((Dictionary<string, object>)_log.Entries[1].Item2)["message"]);
            Assert.Same(plain.InnerException, ((Dictionary<string, object>)((Dictionary<string, object>)_log.Entries[1].Item2)["data"])["InnerException"]);
        }

        [Fact]
        public void FunctionExtensionsLogNameReturnValueAndArguments()
        {
            _log.FunctionDebug("c", "Sum", 3, new { a = 1, b = 2 });
            _log.FunctionInfo("c", "f", null, null);
            _log.FunctionWarn("c", "f", null, null);
            _log.FunctionError("c", "f", null, null);
            _log.FunctionFatal("c", "f", null, null);

            Assert.Equal(new[] { "Debug", "Info", "Warn", "Error", "Fatal" }, Levels);
            Assert.Equal(
                new Dictionary<string, object> { { "correlation_id", "c" }, { "function", "Sum" }, { "return_value", 3 }, { "args", new Dictionary<string, object> { { "a", 1 }, { "b", 2 } } } },
                _log.Entries[0].Item2);
        }

        [Fact]
        public void HttpExtensionsLogContextsAndMessagePairsAtInfo()
        {
            Assert.Equal("GET|id=7|http://host/orders?id=7|404|Info|duration=42|Info", IsolatedDomain.Run<HttpContextProbe>());

            var request = new HttpRequestMessage(HttpMethod.Post, "http://host/orders?id=7") { Content = new StringContent("{}") };
            request.Headers.Add("X-Trace", "t");
            request.Properties["correlation_id"] = "c-9";
            var response = new HttpResponseMessage(HttpStatusCode.Accepted) { RequestMessage = request, ReasonPhrase = "Queued" };
            response.Headers.Add("X-Server", "s");
            _log.Http(response, Guid.NewGuid());
            _log.Http(new HttpResponseMessage(HttpStatusCode.OK));

            Assert.Equal(new[] { "Info", "Info" }, Levels);
            var pair = (Dictionary<string, object>)_log.Entries[0].Item2;
            Assert.Equal("POST", pair["httpMethod"]);
            var requestHeaders = (Dictionary<string, object>)pair["httpRequestHeaders"];
            Assert.Equal("t", requestHeaders["X-Trace"]);
            Assert.Equal("text/plain; charset=utf-8", ((Dictionary<string, object>)requestHeaders["httpContentHeaders"])["Content-Type"]);
            Assert.Equal(new Dictionary<string, object> { { "id", "7" } }, pair["httpRequestQuery"]);
            Assert.Equal("c-9", pair["correlation_id"]);
            Assert.Equal("s", ((Dictionary<string, object>)pair["httpResponseHeaders"])["X-Server"]);
            Assert.Equal(HttpStatusCode.Accepted, pair["httpStatusCode"]);
            Assert.Equal("Queued", pair["httpReasonPhrase"]);
            Assert.Equal(42L, pair["duration"]);
            Assert.Equal(new[] { "httpResponseHeaders", "httpStatusCode", "httpReasonPhrase" }, _log.Last.Keys);
        }

        public class HttpContextProbe : MarshalByRefObject, IsolatedDomain.IProbe
        {
            public string Describe()
            {
                var log = new RecordingLogger("probe");
                log.Http(new HttpContext(new HttpRequest("", "http://host/orders?id=7", "id=7"), new HttpResponse(new StringWriter()) { StatusCode = 404 }));
                Dictionary<string, object> data = log.Last;
                string query = string.Join(",", ((Dictionary<string, object>)data["httpRequestQuery"]).Select(p => p.Key + "=" + p.Value));
                string first = string.Join("|", data["httpMethod"], query, data["httpRequestUrl"], data["httpStatusCode"], log.Entries[0].Item1);
                log.Http((HttpContext)null, Guid.NewGuid());
                return first + "|" + string.Join(",", log.Last.Select(p => p.Key + "=" + p.Value)) + "|" + log.Entries[1].Item1;
            }
        }
    }
}
