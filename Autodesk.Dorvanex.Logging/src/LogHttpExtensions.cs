/*
 * Writes one Info entry per HTTP exchange, taken from a System.Web HttpContext or from an
 * HttpRequestMessage/HttpResponseMessage pair. The overloads taking a timer id first call
 * StopTimer on the log and store the result under duration. GetProperties turns request and
 * response into fields for method, headers, query, URL and status. For the message pair it also
 * records the reason phrase and a correlation id read from request properties. The ToDictionary
 * helpers flatten the header and query collections.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;

namespace Autodesk.Dorvanex.Logging
{
    public static class LogHttpExtensions
    {
        public static void Http(this ILog log, HttpContext context)
        {
            log.Info(GetProperties(context));
        }
        public static void Http(this ILog log, HttpContext context, Guid timerId)
        {
            // StopTimer runs before the properties are gathered, so the duration excludes the time
            // spent building the entry.
            var duration = log.StopTimer(timerId);

            var data = GetProperties(context);
            data["duration"] = duration;
            log.Info(data);
        }
        public static void Http(this ILog log, HttpResponseMessage response)
        {
            // Uses the request attached to the response; if that is null, only the response fields
            // are logged.
            Http(log, response.RequestMessage, response);
        }
        public static void Http(this ILog log, HttpResponseMessage response, Guid timerId)
        {
            Http(log, response.RequestMessage, response, timerId);
        }
        public static void Http(this ILog log, HttpRequestMessage request, HttpResponseMessage response)
        {
            log.Info(GetProperties(request, response));
        }
        public static void Http(this ILog log, HttpRequestMessage request, HttpResponseMessage response, Guid timerId)
        {
            var duration = log.StopTimer(timerId);

            var data = GetProperties(request, response);
            data["duration"] = duration;
            log.Info(data);
        }

        private static Dictionary<string, object> GetProperties(HttpContext context)
        {
            var data = new Dictionary<string, object>();
            // A null context still produces an Info entry, just with no fields.
            if (context == null)
            {
                return data;
            }

            if (context.Request != null)
            {
                data["httpMethod"] = context.Request.HttpMethod;
                data["httpRequestHeaders"] = ToDictionary(context.Request.Headers);
                data["httpRequestQuery"] = ToDictionary(context.Request.QueryString);
                data["httpRequestUrl"] = context.Request.Url;
            }

            if (context.Response != null)
            {
                data["httpResponseHeaders"] = ToDictionary(context.Response.Headers);
                data["httpStatusCode"] = context.Response.StatusCode;
            }

            return data;
        }
        private static Dictionary<string, object> GetProperties(HttpRequestMessage request, HttpResponseMessage response)
        {
            var data = new Dictionary<string, object>();

            if (request != null)
            {
                data["httpMethod"] = request.Method.Method;
                data["httpRequestHeaders"] = ToDictionary(request.Headers, request.Content != null ? request.Content.Headers : null);
                data["httpRequestQuery"] = ToDictionary(HttpUtility.ParseQueryString(request.RequestUri.Query));
                data["httpRequestUrl"] = request.RequestUri;

                object correlationId;
                // The key is always set for a request, holding null when the request carries no
                // correlation_id property.
                data["correlation_id"] = request.Properties.TryGetValue("correlation_id", out correlationId) ? LogManager.GetLogData(correlationId) : null;
            }

            if (response != null)
            {
                data["httpResponseHeaders"] = ToDictionary(response.Headers, response.Content != null ? response.Content.Headers : null);
                data["httpStatusCode"] = response.StatusCode;
                data["httpReasonPhrase"] = response.ReasonPhrase;
            }

            return data;
        }

        /// <summary>
        /// Returns null rather than an empty dictionary for a null or empty collection. The indexer
        /// joins repeated values with commas, so ?a=1&amp;a=2 gives a: "1,2". A null key is stored
        /// under the empty string.
        /// </summary>
        private static Dictionary<string, object> ToDictionary(NameValueCollection col)
        {
            if (col == null || col.Count == 0)
            {
                return null;
            }

            var result = new Dictionary<string, object>();
            foreach (string key in col)
            {
                result[key ?? string.Empty] = col[key];
            }
            return result;
        }
        /// <summary>
        /// Joins each header's values with commas, so Accept with two values becomes
        /// "text/html,application/json". An empty header set yields null.
        /// </summary>
        private static Dictionary<string, object> ToDictionary(HttpHeaders headers)
        {
            if (headers == null)
            {
                return null;
            }

            var result = new Dictionary<string, object>();
            foreach (var header in headers)
            {
                result[header.Key] = string.Join(",", header.Value);
            }

            if (result.Count == 0)
            {
                return null;
            }

            return result;
        }
        /// <summary>
        /// Unlike the single-collection overload, this never returns null. The content headers are
        /// nested under httpContentHeaders inside the request or response headers dictionary, as
        /// null when they are absent or empty.
        /// </summary>
        private static Dictionary<string, object> ToDictionary(HttpHeaders headers, HttpContentHeaders contentHeaders)
        {
            var result = ToDictionary(headers);
            if (result == null)
            {
                result = new Dictionary<string, object>();
            }

            result.Add("httpContentHeaders", ToDictionary(contentHeaders));
            return result;
        }
    }
}
