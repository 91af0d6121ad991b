/*
 * Builds exceptions that carry a ready HTTP error response for the given request, so Web API code
 * can throw them and have that response returned to the client. Each named helper fixes one status
 * code and delegates to CreateHttpResponseException.
 */
namespace Autodesk.Dorvanex.Net.Http
{
    using System;
    using System.Net;
    using System.Net.Http;
    using System.Web.Http;

    public static class HttpExceptions
    {
        /// <summary>
        /// Returns the exception rather than throwing it, so callers write throw
        /// HttpExceptions.BadRequest(request) and the compiler sees the throw.
        /// </summary>
        public static Exception BadRequest(HttpRequestMessage request, string reason = null)
        {
            return CreateHttpResponseException(request, HttpStatusCode.BadRequest, reason);
        }

        public static Exception Forbidden(HttpRequestMessage request, string reason)
        {
            return CreateHttpResponseException(request, HttpStatusCode.Forbidden, reason);
        }

        public static Exception InternalServerError(HttpRequestMessage request, string reason = null)
        {
            return CreateHttpResponseException(request, HttpStatusCode.InternalServerError, reason);
        }

        public static Exception NotFound(HttpRequestMessage request, string reason = null)
        {
            return CreateHttpResponseException(request, HttpStatusCode.NotFound, reason);
        }

        public static Exception Unauthorized(HttpRequestMessage request, string reason = null)
        {
            return CreateHttpResponseException(request, HttpStatusCode.Unauthorized, reason);
        }

        public static Exception UnsupportedMediaType(HttpRequestMessage request, string reason = null)
        {
            return CreateHttpResponseException(request, HttpStatusCode.UnsupportedMediaType, reason);
        }

        public static HttpResponseException CreateHttpResponseException(
            HttpRequestMessage request,
            HttpStatusCode statusCode,
            string reason = null)
        {
            var response = request.CreateResponse(statusCode);
            // A null, empty or whitespace reason keeps the status code's default reason phrase,
            // e.g. "Not Found" for 404.
            if (!String.IsNullOrWhiteSpace(reason))
            {
                response.ReasonPhrase = reason;
            }
            return new HttpResponseException(response);
        }
    }
}
