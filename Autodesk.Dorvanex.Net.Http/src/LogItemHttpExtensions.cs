namespace Autodesk.Dorvanex.Net.Http
{
    using System.Net.Http;
    using Autodesk.Dorvanex.Diagnostics;

    /// <summary>
    /// Extensions for <see cref="LogItem"/> instances for the http facet.
    /// </summary>
    public static class LogItemHttpExtensions
    {
        /// <summary>
        /// Records the method and URI of the request.
        /// </summary>
        /// <param name="item">The instance this method extends.</param>
        /// <param name="request">The request.</param>
        public static void Http(this LogItem item, HttpRequestMessage request)
        {
            item.AddIncludedFacet("http");

            item.Properties["http_method"] = request.Method.Method;
            item.Properties["http_uri"] = request.RequestUri?.ToString();
        }

        /// <summary>
        /// Records the status code of the response.
        /// </summary>
        /// <param name="item">The instance this method extends.</param>
        /// <param name="response">The response.</param>
        public static void Http(this LogItem item, HttpResponseMessage response)
        {
            item.AddIncludedFacet("http");

            item.Properties["http_status_code"] = (int)response.StatusCode;
        }
    }
}
