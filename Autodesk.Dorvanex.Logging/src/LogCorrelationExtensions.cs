/*
 * Adds overloads of each log level, plus Duration, that tag an entry with a correlation id. Each
 * overload passes its message, or the string made by string.Format, through BuildDictionary and
 * hands the resulting dictionary to the matching ILog method. An exception or timer id goes
 * straight through to ILog. Because LogManager.GetLogData flattens the message, an object's
 * properties become top-level fields beside correlation_id, while strings and value types sit
 * under message.
 */
using System;
using System.Collections.Generic;

namespace Autodesk.Dorvanex.Logging
{
    public static class LogCorrelationExtensions
    {
        /// <summary>
        /// Timed variant: the timer id is passed unchanged to ILog.Duration alongside the tagged
        /// dictionary.
        /// </summary>
        public static void Duration(this ILog log, object correlationId, Guid timerId, object message, Exception exception)
        {
            log.Duration(timerId, BuildDictionary(correlationId, message), exception);
        }
        public static void Duration(this ILog log, object correlationId, Guid timerId, object message)
        {
            log.Duration(timerId, BuildDictionary(correlationId, message));
        }
        /// <summary>
        /// The string is formatted before the ILog call, so a malformed format throws
        /// FormatException here whatever the ILog does with the entry. The formatted string always
        /// lands under the message key.
        /// </summary>
        public static void DurationFormat(this ILog log, object correlationId, Guid timerId, IFormatProvider provider, string format, params object[] args)
        {
            log.Duration(timerId, BuildDictionary(correlationId, string.Format(provider, format, args)));
        }
        public static void DurationFormat(this ILog log, object correlationId, Guid timerId, string format, params object[] args)
        {
            log.Duration(timerId, BuildDictionary(correlationId, string.Format(format, args)));
        }

        /// <summary>
        /// The exception goes to ILog as a separate argument and is not added to the dictionary,
        /// unlike in LogExceptionExtensions.
        /// </summary>
        public static void Debug(this ILog log, object correlationId, object message, Exception exception)
        {
            log.Debug(BuildDictionary(correlationId, message), exception);
        }
        public static void Debug(this ILog log, object correlationId, object message)
        {
            log.Debug(BuildDictionary(correlationId, message));
        }
        public static void DebugFormat(this ILog log, object correlationId, IFormatProvider provider, string format, params object[] args)
        {
            log.Debug(BuildDictionary(correlationId, string.Format(provider, format, args)));
        }
        public static void DebugFormat(this ILog log, object correlationId, string format, params object[] args)
        {
            log.Debug(BuildDictionary(correlationId, string.Format(format, args)));
        }

        public static void Error(this ILog log, object correlationId, object message, Exception exception)
        {
            log.Error(BuildDictionary(correlationId, message), exception);
        }
        public static void Error(this ILog log, object correlationId, object message)
        {
            log.Error(BuildDictionary(correlationId, message));
        }
        public static void ErrorFormat(this ILog log, object correlationId, IFormatProvider provider, string format, params object[] args)
        {
            log.Error(BuildDictionary(correlationId, string.Format(provider, format, args)));
        }
        public static void ErrorFormat(this ILog log, object correlationId, string format, params object[] args)
        {
            log.Error(BuildDictionary(correlationId, string.Format(format, args)));
        }

        public static void Fatal(this ILog log, object correlationId, object message, Exception exception)
        {
            log.Fatal(BuildDictionary(correlationId, message), exception);
        }
        public static void Fatal(this ILog log, object correlationId, object message)
        {
            log.Fatal(BuildDictionary(correlationId, message));
        }
        public static void FatalFormat(this ILog log, object correlationId, IFormatProvider provider, string format, params object[] args)
        {
            log.Fatal(BuildDictionary(correlationId, string.Format(provider, format, args)));
        }
        public static void FatalFormat(this ILog log, object correlationId, string format, params object[] args)
        {
            log.Fatal(BuildDictionary(correlationId, string.Format(format, args)));
        }

        public static void Info(this ILog log, object correlationId, object message, Exception exception)
        {
            log.Info(BuildDictionary(correlationId, message), exception);
        }
        public static void Info(this ILog log, object correlationId, object message)
        {
            log.Info(BuildDictionary(correlationId, message));
        }
        public static void InfoFormat(this ILog log, object correlationId, IFormatProvider provider, string format, params object[] args)
        {
            log.Info(BuildDictionary(correlationId, string.Format(provider, format, args)));
        }
        public static void InfoFormat(this ILog log, object correlationId, string format, params object[] args)
        {
            log.Info(BuildDictionary(correlationId, string.Format(format, args)));
        }

        public static void Warn(this ILog log, object correlationId, object message, Exception exception)
        {
            log.Warn(BuildDictionary(correlationId, message), exception);
        }
        public static void Warn(this ILog log, object correlationId, object message)
        {
            log.Warn(BuildDictionary(correlationId, message));
        }
        public static void WarnFormat(this ILog log, object correlationId, IFormatProvider provider, string format, params object[] args)
        {
            log.Warn(BuildDictionary(correlationId, string.Format(provider, format, args)));
        }
        public static void WarnFormat(this ILog log, object correlationId, string format, params object[] args)
        {
            log.Warn(BuildDictionary(correlationId, string.Format(format, args)));
        }

        /// <summary>
        /// Merges the correlation id into the flattened message. GetLogData returns a Dictionary
        /// for any value other than null, strings and value types, and that case gets
        /// correlation_id added beside the object's own fields. For example, message new { User =
        /// "ann" } with id 7 gives { User: "ann", correlation_id: 7 }. A null, string or value-type
        /// message such as "done" gives { correlation_id: 7, message: "done" }.
        /// </summary>
        private static Dictionary<string, object> BuildDictionary(object correlationId, object message)
        {
            var data = LogManager.GetLogData(message);
            var messageData = data as Dictionary<string, object>;
            if (messageData != null)
            {
                // GetLogData built a new dictionary, so this Add leaves the caller's object
                // untouched. It throws ArgumentException if the message already has a
                // correlation_id field.
                messageData.Add("correlation_id", LogManager.GetLogData(correlationId));
            }
            else
            {
                messageData = new Dictionary<string, object>();
                // The id is flattened too, so an object id becomes a nested dictionary of its
                // properties.
                messageData.Add("correlation_id", LogManager.GetLogData(correlationId));
                messageData.Add("message", data);
            }
            return messageData;
        }
    }
}
