/*
 * Names the key strings under which log entries store their fields, such as correlation, HTTP,
 * exception and timing data. The extension classes here write the same strings as literals rather
 * than reading these constants. Editing a value here therefore changes only callers that use Keys,
 * and the entries those classes emit keep the literal names.
 */
namespace Autodesk.Dorvanex.Logging
{
    public static class Keys
    {
        public const string Action = "action";
        public const string ApiCategory = "api_category";
        public const string ApiLevel = "api_level";
        public const string ApiScope = "api_scope";
        public const string Arguments = "args";
        public const string ContextCall = "context_call";
        public const string ContextIdentity = "context_identity";
        /// <summary>
        /// The extension classes put this key first in their entries. LogCorrelationExtensions adds
        /// it beside the message's own fields, so a message with a property of this name collides
        /// with it.
        /// </summary>
        public const string CorrelationId = "correlation_id";
        public const string Data = "data";
        /// <summary>
        /// Holds the value StopTimer returns in the timed overloads of LogHttpExtensions.
        /// </summary>
        public const string Duration = "duration";
        public const string Exception = "exception";
        public const string Function = "function";
        public const string HostName = "hostname";
        public const string HttpContentHeaders = "httpContentHeaders";
        public const string HttpMethod = "httpMethod";
        public const string HttpRequestHeaders = "httpRequestHeaders";
        public const string HttpRequestQuery = "httpRequestQuery";
        public const string HttpRequestUrl = "httpRequestUrl";
        public const string HttpResponseHeaders = "httpResponseHeaders";
        public const string HttpStatusCode = "httpStatusCode";
        public const string HttpReasonPhrase = "httpReasonPhrase";
        public const string Level = "level";
        public const string Logger = "logger";
        public const string MachineName = "machine_name";
        public const string Message = "message";
        public const string OriginServer = "origin_server";
        public const string ReturnValue = "return_value";
        public const string SourceService = "source_service";
        public const string StackTrace = "stack_trace";
        public const string StartTime = "start_time";
        public const string Status = "status";
        public const string Thread = "thread";
        public const string Timestamp = "timestamp";
        public const string UserHostAddress = "userHostAddress";
        public const string Version = "version";
    }
}
