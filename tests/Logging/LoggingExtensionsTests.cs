/*
 * Exercises the ILog extension methods against a RecordingLogger and reads back each entry's
 * level, message object and exception. The correlation, exception and function extensions must
 * build dictionaries that carry correlation_id alongside the caller's data. The HTTP extensions
 * run through HttpProbe, whose entries come back as JSON and are read with JArray.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web;
using Autodesk.Dorvanex.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Autodesk.Tests.Logging
{
    public class LoggingExtensionsTests
    {
        private readonly RecordingLogger _log = new RecordingLogger("test");

        /// <summary>
        /// Projects the recorded levels in call order, so one assertion covers every level used.
        /// </summary>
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
            // Duration entries carry the timer id in their level string, since RecordingLogger
            // records them that way.
            _log.Duration("c", timer, new { id = 3 });
            _log.DurationFormat("c", timer, "{0}", "d");

            Assert.Equal(new[] { "Debug", "Info", "Warn", "Error", "Fatal", "Duration " + timer, "Duration " + timer }, Levels);
            // A plain text message is wrapped in a dictionary, with correlation_id first and the
            // text under message.
            Assert.Equal(new Dictionary<string, object> { { "correlation_id", "c" }, { "message", "text" } }, _log.Entries[0].Item2);
            Assert.Equal("1-2", ((Dictionary<string, object>)_log.Entries[1].Item2)["message"]);
            // The format provider passed to WarnFormat is applied, so the invariant culture
            // renders 1.5 with a dot.
            Assert.Equal("1.5", ((Dictionary<string, object>)_log.Entries[2].Item2)["message"]);
            // A caller's dictionary keeps its own keys first and gets correlation_id appended, and
            // the exception arrives unchanged as the third tuple item.
            Assert.Equal(new Dictionary<string, object> { { "order", 7 }, { "correlation_id", "c" } }, _log.Entries[3].Item2);
            Assert.Same(error, _log.Entries[3].Item3);
            Assert.Equal(new Dictionary<string, object> { { "id", 3 }, { "correlation_id", "c" } }, _log.Entries[5].Item2);
            // If the data already has a correlation_id member, the call throws ArgumentException.
            Assert.Throws<ArgumentException>(() => _log.Info("c", new { correlation_id = "other" }));
        }

        [Fact]
        public void ExceptionExtensionsLogTheExceptionAndReturnIt()
        {
            var aggregate = new AggregateException("many", new InvalidOperationException("one"));
            var plain = new InvalidOperationException("plain");

            // The exception extensions return the very exception they were given.
            Assert.Same(aggregate, _log.InfoException("c", aggregate));
            Assert.Same(plain, _log.WarnException("c", "custom", plain));
            _log.DebugException("c", plain);
            _log.ErrorException("c", plain);
            _log.FatalException("c", "fatal", plain);

            Assert.Equal(new[] { "Info", "Warn", "Debug", "Error", "Fatal" }, Levels);
            var first = (Dictionary<string, object>)_log.Entries[0].Item2;
            // Keys come in this order: correlation_id, then message (the exception's own message
            // unless a custom one is passed), then exception (the full type name), then data.
            Assert.Equal(new[] { "correlation_id", "message", "exception", "data" }, first.Keys);
            Assert.Equal(aggregate.Message, first["message"]);
            Assert.Equal(typeof(AggregateException).FullName, first["exception"]);
            var data = (Dictionary<string, object>)first["data"];
            // For an AggregateException the data map leaves InnerException out but keeps the same
            // InnerExceptions collection.
            Assert.False(data.ContainsKey("InnerException"));
            Assert.Same(aggregate.InnerExceptions, data["InnerExceptions"]);
            Assert.Equal("custom", ((Dictionary<string, object>)_log.Entries[1].Item2)["message"]);
            // For a plain exception InnerException is kept, here as null.
            Assert.Same(plain.InnerException, ((Dictionary<string, object>)((Dictionary<string, object>)_log.Entries[1].Item2)["data"])["InnerException"]);
        }

        [Fact]
        public void FunctionExtensionsLogNameReturnValueAndArguments()
        {
            // The anonymous argument object is mapped to a dictionary of its members a and b.
            _log.FunctionDebug("c", "Sum", 3, new { a = 1, b = 2 });
            // Null return values and null arguments are accepted at every level.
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
            // The probe logs four entries in order: a context, a null context with a timer, a
            // response with a request and a timer, and a bare response.
            JArray entries = JArray.Parse(IsolatedDomain.Run<HttpProbe>());

            Assert.Equal(new[] { "Info", "Info", "Info", "Info" }, entries.Select(e => (string)e["Item1"]));
            JToken context = entries[0]["Item2"];
            Assert.Equal("GET", (string)context["httpMethod"]);
            Assert.Equal("7", (string)context["httpRequestQuery"]["id"]);
            Assert.Equal("http://host/orders?id=7", (string)context["httpRequestUrl"]);
            Assert.Equal(404, (int)context["httpStatusCode"]);
            // A null context with a timer logs only the duration, which RecordingLogger.StopTimer
            // fixes at 42.
            Assert.Equal(@"{""duration"":42}", entries[1]["Item2"].ToString(Formatting.None));

            JToken pair = entries[2]["Item2"];
            Assert.Equal("POST", (string)pair["httpMethod"]);
            Assert.Equal("t", (string)pair["httpRequestHeaders"]["X-Trace"]);
            // Content headers sit under httpContentHeaders inside the request headers, and
            // StringContent supplies the text/plain UTF-8 type.
            Assert.Equal("text/plain; charset=utf-8", (string)pair["httpRequestHeaders"]["httpContentHeaders"]["Content-Type"]);
            Assert.Equal("7", (string)pair["httpRequestQuery"]["id"]);
            Assert.Equal("http://host/orders?id=7", (string)pair["httpRequestUrl"]);
            // The correlation id is read from the request's Properties bag.
            Assert.Equal("c-9", (string)pair["correlation_id"]);
            Assert.Equal("s", (string)pair["httpResponseHeaders"]["X-Server"]);
            Assert.Equal((int)HttpStatusCode.Accepted, (int)pair["httpStatusCode"]);
            Assert.Equal("Queued", (string)pair["httpReasonPhrase"]);
            Assert.Equal(42, (int)pair["duration"]);
            // A response with no request message and no timer logs only these response fields, in
            // this order.
            Assert.Equal(new[] { "httpResponseHeaders", "httpStatusCode", "httpReasonPhrase" }, ((JObject)entries[3]["Item2"]).Properties().Select(p => p.Name));
        }

        /// <summary>
        /// System.Web (HttpContext, HttpUtility) replaces Mono's configuration system, so the HTTP
        /// extensions run in their own AppDomain and hand back their entries as JSON.
        /// </summary>
        public class HttpProbe : MarshalByRefObject, IsolatedDomain.IProbe
        {
            public string Describe()
            {
                var log = new RecordingLogger("probe");
                log.Http(new HttpContext(new HttpRequest("", "http://host/orders?id=7", "id=7"), new HttpResponse(new StringWriter()) { StatusCode = 404 }));
                // The cast on null selects the HttpContext overload.
                log.Http((HttpContext)null, Guid.NewGuid());

                var request = new HttpRequestMessage(HttpMethod.Post, "http://host/orders?id=7") { Content = new StringContent("{}") };
                request.Headers.Add("X-Trace", "t");
                request.Properties["correlation_id"] = "c-9";
                var response = new HttpResponseMessage(HttpStatusCode.Accepted) { RequestMessage = request, ReasonPhrase = "Queued" };
                response.Headers.Add("X-Server", "s");
                log.Http(response, Guid.NewGuid());
                log.Http(new HttpResponseMessage(HttpStatusCode.OK));

                // Tuples serialize with Item1, Item2 and Item3 as property names, which the test
                // reads back.
                return JsonConvert.SerializeObject(log.Entries);
            }
        }
    }
}
