/*
 * Extension methods that turn one HTTP call's outcome into a single IMetricsLog metric. Count adds
 * 1 and Time records the given duration as a timer, both under a name built by GetMetricName from
 * the caller's name, the action, the method verb and the numeric status.
 */
namespace Autodesk.Dorvanex.Net.Http
{
    using System.Net;
    using System.Net.Http;
    using Autodesk.Dorvanex.Diagnostics;

    /// <summary>
    /// HTTP call metrics for <see cref="IMetricsLog"/> instances, named
    /// "&lt;name&gt;.&lt;action&gt;.&lt;method&gt;.&lt;status code&gt;", e.g. "orders.Orders.Get.GET.200".
    /// </summary>
    public static class IMetricsLogHttpExtensions
    {
        public static void Count(this IMetricsLog metricsLog, string name, string actionName, HttpMethod method, HttpStatusCode statusCode)
        {
            metricsLog.Count(GetMetricName(name, actionName, method, statusCode), 1);
        }

        public static void Time(this IMetricsLog metricsLog, string name, string actionName, HttpMethod method, HttpStatusCode statusCode, long duration)
        {
            metricsLog.Timer(GetMetricName(name, actionName, method, statusCode), duration);
        }

        private static string GetMetricName(string name, string actionName, HttpMethod method, HttpStatusCode statusCode)
        {
            // The cast gives the number, not the enum name, so "files", "Upload", POST and
            // NotFound give "files.Upload.POST.404".
            return $"{name}.{actionName}.{method.Method}.{(int)statusCode}";
        }
    }
}
