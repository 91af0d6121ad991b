/*
 * An exception for failed HTTP calls that can record the status code. Constructors given a code
 * prefix the message with the code's enum name, e.g. NotFound and "missing" give "NotFound:
 * missing".
 */
namespace Autodesk.Dorvanex.Net.Http
{
    using System;
    using System.Net;

    public class HttpRequestStatusException : Exception
    {
        /// <summary>
        /// Constructors without a status code leave StatusCode at 0, which matches no named
        /// HttpStatusCode member.
        /// </summary>
        public HttpRequestStatusException()
        {
        }

        /// <summary>
        /// The message is only the enum name, e.g. "BadRequest".
        /// </summary>
        public HttpRequestStatusException(HttpStatusCode statusCode)
            : base(statusCode.ToString())
        {
            StatusCode = statusCode;
        }

        public HttpRequestStatusException(String message)
            : base(message)
        {
        }

        public HttpRequestStatusException(HttpStatusCode statusCode, String message)
            : base($"{statusCode}: {message}")
        {
            StatusCode = statusCode;
        }

        public HttpRequestStatusException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public HttpRequestStatusException(HttpStatusCode statusCode, string message, Exception innerException)
            : base($"{statusCode}: {message}", innerException)
        {
            StatusCode = statusCode;
        }

        protected HttpRequestStatusException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }

        public HttpStatusCode StatusCode { get; set; }
    }
}
