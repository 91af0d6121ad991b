/*
 * Logs an exception at a chosen level with a correlation id and returns the same exception, so the
 * call can sit inside a throw statement. BuildDictionary records the message (ex.Message when none
 * is given), the exception's full type name, and its properties under data. Those properties are
 * flattened by LogManager.GetLogData.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Dorvanex.Logging
{
    public static class LogExceptionExtensions
    {
        public static Exception InfoException(this ILog log, object correlationId, Exception ex)
        {
            log.Info(BuildDictionary(correlationId, ex.Message, ex));
            return ex;
        }
        public static Exception InfoException(this ILog log, object correlationId, object message, Exception ex)
        {
            log.Info(BuildDictionary(correlationId, message, ex));
            return ex;
        }

        public static Exception WarnException(this ILog log, object correlationId, Exception ex)
        {
            log.Warn(BuildDictionary(correlationId, ex.Message, ex));
            return ex;
        }
        public static Exception WarnException(this ILog log, object correlationId, object message, Exception ex)
        {
            log.Warn(BuildDictionary(correlationId, message, ex));
            return ex;
        }

        public static Exception ErrorException(this ILog log, object correlationId, Exception ex)
        {
            log.Error(BuildDictionary(correlationId, ex.Message, ex));
            return ex;
        }
        public static Exception ErrorException(this ILog log, object correlationId, object message, Exception ex)
        {
            log.Error(BuildDictionary(correlationId, message, ex));
            return ex;
        }

        public static Exception DebugException(this ILog log, object correlationId, Exception ex)
        {
            log.Debug(BuildDictionary(correlationId, ex.Message, ex));
            return ex;
        }
        public static Exception DebugException(this ILog log, object correlationId, object message, Exception ex)
        {
            log.Debug(BuildDictionary(correlationId, message, ex));
            return ex;
        }

        public static Exception FatalException(this ILog log, object correlationId, Exception ex)
        {
            log.Fatal(BuildDictionary(correlationId, ex.Message, ex));
            return ex;
        }
        public static Exception FatalException(this ILog log, object correlationId, object message, Exception ex)
        {
            log.Fatal(BuildDictionary(correlationId, message, ex));
            return ex;
        }

        /// <summary>
        /// Builds { correlation_id, message, exception, data }. A null ex throws
        /// NullReferenceException at GetType, or earlier at ex.Message in the overloads without a
        /// message. Property values under data are stored as the objects themselves, one level
        /// deep, so values such as StackTrace or InnerException are kept raw.
        /// </summary>
        private static Dictionary<string, object> BuildDictionary(object correlationId, object message, Exception ex)
        {
            var dict = new Dictionary<string, object>();
            dict.Add("correlation_id", LogManager.GetLogData(correlationId));
            dict.Add("message", LogManager.GetLogData(message));
            dict.Add("exception", ex.GetType().FullName);

            var exData = LogManager.GetLogData(ex);
            // For an AggregateException the InnerException entry is dropped, while its
            // InnerExceptions property stays in the same dictionary. exData is a Dictionary here
            // because ex is a non-null reference type, so the IDictionary cast succeeds.
            if (ex is AggregateException)
            {
                var exDataDictionary = exData as IDictionary;
                if (exDataDictionary != null)
                {
                    exDataDictionary.Remove("InnerException");
                }
            }

            dict.Add("data", exData);
            return dict;
        }
    }
}
