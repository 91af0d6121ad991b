/*
 * Checks the Web API helpers. HttpExceptions factories build HttpResponseException instances whose
 * response carries the status, a reason phrase and the originating request. Request extensions
 * create responses and store or read an execution context and a request name.
 * HttpRequestStatusException builds its message from the status code.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using Autodesk.Dorvanex;
using Autodesk.Dorvanex.Net.Http;

namespace Autodesk.Tests.Http
{
    public class HttpHelpersTests
    {
        [Fact]
        public void HttpExceptionsCarryTheirStatusAndReason()
        {
            var request = new HttpRequestMessage();
            // Each tuple holds the created exception, the expected status and the expected reason
            // phrase. Factories given no reason, and NotFound given only whitespace, fall back to
            // the status's standard phrase, for example "Not Found".
            var cases = new[]
            {
                Tuple.Create(HttpExceptions.BadRequest(request, "bad"), HttpStatusCode.BadRequest, "bad"),
                Tuple.Create(HttpExceptions.Forbidden(request, "no"), HttpStatusCode.Forbidden, "no"),
                Tuple.Create(HttpExceptions.InternalServerError(request), HttpStatusCode.InternalServerError, "Internal Server Error"),
                Tuple.Create(HttpExceptions.NotFound(request, " "), HttpStatusCode.NotFound, "Not Found"),
                Tuple.Create(HttpExceptions.Unauthorized(request, "who"), HttpStatusCode.Unauthorized, "who"),
                Tuple.Create(HttpExceptions.UnsupportedMediaType(request), HttpStatusCode.UnsupportedMediaType, "Unsupported Media Type"),
                Tuple.Create((Exception)HttpExceptions.CreateHttpResponseException(request, HttpStatusCode.Conflict, "taken"), HttpStatusCode.Conflict, "taken"),
            };

            foreach (var c in cases)
            {
                // IsType fails the case if a factory returned anything other than
                // HttpResponseException.
                HttpResponseMessage response = Assert.IsType<HttpResponseException>(c.Item1).Response;
                Assert.Equal(c.Item2, response.StatusCode);
                Assert.Equal(c.Item3, response.ReasonPhrase);
                Assert.Same(request, response.RequestMessage);
            }
        }

        [Fact]
        public async System.Threading.Tasks.Task RequestExtensionsCreateResponsesAndKeepContextAndName()
        {
            var request = new HttpRequestMessage();
            // CreateCreatedResponse needs a configuration on the request to pick a formatter. The
            // body serializes as compact JSON, {"id":7}.
            request.SetConfiguration(new HttpConfiguration());
            var location = new Uri("http://127.0.0.1/orders/7");

            HttpResponseMessage created = request.CreateCreatedResponse(new { id = 7 }, location);

            Assert.Equal(HttpStatusCode.Created, created.StatusCode);
            Assert.Equal(location, created.Headers.Location);
            Assert.Equal("{\"id\":7}", await created.Content.ReadAsStringAsync());
            // A fresh request has neither a context nor a name. Passing a null context throws
            // ArgumentNullException rather than clearing the context.
            Assert.Null(request.GetExecutionContext());
            Assert.Null(request.GetRequestName());
            Assert.Throws<ArgumentNullException>(() => request.SetExecutionContext(null));

            using (var context = new UnityExecutionContext())
            {
                request.SetExecutionContext(context);
                request.SetRequestName("Orders");
                Assert.Same(context, request.GetExecutionContext());
                Assert.Equal("Orders", request.GetRequestName());
            }
        }

        [Fact]
        public void StatusExceptionMessagesNameTheStatus()
        {
            // The message is the status name alone, or "Status: text" when text is given, with or
            // without an inner exception. The string-only constructor leaves StatusCode at 0.
            Assert.Equal("NotFound", new HttpRequestStatusException(HttpStatusCode.NotFound).Message);
            var withMessage = new HttpRequestStatusException(HttpStatusCode.NotFound, "no order", new InvalidOperationException());
            Assert.Equal("NotFound: no order", withMessage.Message);
            Assert.Equal(HttpStatusCode.NotFound, withMessage.StatusCode);
            Assert.Equal("NotFound: no order", new HttpRequestStatusException(HttpStatusCode.NotFound, "no order").Message);
            Assert.Equal((HttpStatusCode)0, new HttpRequestStatusException("plain").StatusCode);
        }
    }
}
