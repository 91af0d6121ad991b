/*
 * Stores and reads per-request values in the HttpRequestMessage property bag under fixed string
 * keys, so code later in the pipeline, such as the diagnostic handler, can find the execution
 * context and request name that earlier code attached. It also builds 201 Created responses that
 * carry a body and a Location header.
 */
namespace Autodesk.Dorvanex.Net.Http
{
    using System;
    using System.Net;
    using System.Net.Http;

    public static class HttpRequestMessageExtensions
    {
        private const string HttpContextProperty = "MS_HttpContext";

        private const string HttpRequestNameProperty = "X_ADS_RequestName";

        private const string HttpExecutionContextProperty = "X_ADS_ExecutionContext";

        public static HttpResponseMessage CreateCreatedResponse<T>(
            this HttpRequestMessage request,
            T value,
            Uri location)
        {
            var response = request.CreateResponse(HttpStatusCode.Created, value);
            response.Headers.Location = location;
            return response;
        }

        /// <summary>
        /// Returns null when no context was stored or when the stored value is not an
        /// IExecutionContext.
        /// </summary>
        public static IExecutionContext GetExecutionContext(this HttpRequestMessage request)
        {
            IExecutionContext executionContext = null;
            object value;
            if (request.Properties.TryGetValue(HttpExecutionContextProperty, out value))
            {
                executionContext = value as IExecutionContext;
            }
            return executionContext;
        }

        /// <summary>
        /// Returns null when no name was stored or when the stored value is not a string.
        /// </summary>
        public static String GetRequestName(this HttpRequestMessage request)
        {
            string name = null;
            object value;
            if (request.Properties.TryGetValue(HttpRequestNameProperty, out value))
            {
                name = value as String;
            }
            return name;
        }

        public static void SetExecutionContext(this HttpRequestMessage request, IExecutionContext context)
        {
            Guard.IsNull(context, nameof(IExecutionContext));
            // The indexer assignment replaces any context set earlier on the same request.
            request.Properties[HttpExecutionContextProperty] = context;
        }

        public static void SetRequestName(this HttpRequestMessage request, String name)
        {
            // Null is stored as is; GetMetricsName treats a null or whitespace name as absent.
            request.Properties[HttpRequestNameProperty] = name;
        }
    }
}
