/*
 * Logs one function call at a chosen level as a dictionary of correlation id, function name,
 * return value and arguments. Each of these values passes through LogManager.GetLogData.
 */
using System.Collections.Generic;

namespace Autodesk.Dorvanex.Logging
{
    public static class LogFunctionExtensions
    {
        public static void FunctionDebug(this ILog log, object correlationId, string functionName, object returnValue, object value)
        {
            log.Debug(BuildDictionary(correlationId, functionName, returnValue, value));
        }
        public static void FunctionError(this ILog log, object correlationId, string functionName, object returnValue, object value)
        {
            log.Error(BuildDictionary(correlationId, functionName, returnValue, value));
        }
        public static void FunctionFatal(this ILog log, object correlationId, string functionName, object returnValue, object value)
        {
            log.Fatal(BuildDictionary(correlationId, functionName, returnValue, value));
        }
        public static void FunctionInfo(this ILog log, object correlationId, string functionName, object returnValue, object value)
        {
            log.Info(BuildDictionary(correlationId, functionName, returnValue, value));
        }

        public static void FunctionWarn(this ILog log, object correlationId, string functionName, object returnValue, object value)
        {
            log.Warn(BuildDictionary(correlationId, functionName, returnValue, value));
        }

        /// <summary>
        /// The keys are fixed, so each entry has all four fields even when a value is null. An
        /// object argument becomes a dictionary of its properties: value new { x = 1, y = 2 } is
        /// stored under args as { x: 1, y: 2 }. functionName, being a string, stays as given.
        /// </summary>
        private static Dictionary<string, object> BuildDictionary(object correlationId, string functionName, object returnValue, object value)
        {
            var dict = new Dictionary<string, object>();
            dict.Add("correlation_id", LogManager.GetLogData(correlationId));
            dict.Add("function", LogManager.GetLogData(functionName));
            dict.Add("return_value", LogManager.GetLogData(returnValue));
            dict.Add("args", LogManager.GetLogData(value));
            return dict;
        }
    }
}
