/*
 * Turns each log4net event into one JSON line. A LogItem message is serialized from its
 * CompleteProperties. An oversized one that carries error_description is split into two lines that
 * share a new stack_correlation Guid, and the error line is written first. Any other message
 * builds a dictionary from timestamp, level, logger, event properties, the message and the
 * exception, in that order. The four log name and path properties are then removed and the rest is
 * serialized. TreatedAsString lists full type names whose messages are written with ToString
 * instead of being expanded into fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using log4net.Layout;
using log4net.Core;
using Newtonsoft.Json;

namespace Autodesk.Dorvanex.Diagnostics.log4net
{
    public class DiagnosticsLayout : LayoutSkeleton
    {
        private List<string> _treatedAsString;

        public DiagnosticsLayout()
        {
            // False tells log4net that this layout renders the event's exception itself, so
            // appenders do not append the exception text after its output.
            IgnoresException = false;
        }

        /// <summary>
        /// Empty because TreatedAsString takes effect as soon as its setter runs; there is nothing
        /// to finish after configuration.
        /// </summary>
        public override void ActivateOptions()
        {
        }

        /// <summary>
        /// Set from configuration as comma-separated full type names, e.g. "A.B, C.D" stores
        /// ["A.B", "C.D"] after trimming; the getter joins them back as "A.B,C.D", or returns null
        /// when the list is unset or empty.
        /// </summary>
        public string TreatedAsString
        {
            get
            {
                if (_treatedAsString == null || _treatedAsString.Count == 0)
                {
                    return null;
                }

                return string.Join(",", _treatedAsString);
            }
            set
            {
                // Null, empty or whitespace-only input clears the list, so TreatAsString returns
                // false for every message.
                if (string.IsNullOrWhiteSpace(value))
                {
                    _treatedAsString = null;
                    return;
                }

                IEnumerable<string> list = value.Split(new []{','}, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim());
                _treatedAsString = new List<string>(list);
            }
        }

        public override string ContentType => "application/json";

        public override void Format(TextWriter writer, LoggingEvent loggingEvent)
        {
            string jsonLogEvent;
            // Messages that are not LogItem instances take the generic dictionary path in the else
            // branch.
            LogItem item = loggingEvent.MessageObject as LogItem;

            if (item != null)
            {
                // A copy, so splitting below leaves the caller's LogItem as it was for other
                // appenders and later calls.
                IDictionary<string, object> properties = item.CompleteProperties;
                // The 3000 limit counts characters of this JSON; an oversized entry without
                // error_description is written whole.
                jsonLogEvent = JsonConvert.SerializeObject(properties);
                // If it's too big, we split the error event in 2
                if (jsonLogEvent.Length > 3000 && properties.TryGetValue("error_description", out object errorDescription))
                {
                    // generate correlation for the 2 messages
                    Guid stackCorrelation = Guid.NewGuid();
                    // These flags are set on the copy, so they show up in the second
                    // serialization of the base entry.
                    properties["truncated"] = "true";
                    properties["stack_correlation"] = stackCorrelation;

                    // The error line carries only stack_correlation, an optional correlation_id
                    // and the description, so readers join it back to the base line through
                    // stack_correlation.
                    LogItem errorItem = new LogItem();
                    errorItem.Properties["stack_correlation"] = stackCorrelation;

                    // if recorded, propagate correlation from base error to stacktrace
                    if (properties.TryGetValue("correlation_id", out object correlation))
                    {
                        errorItem.Properties["correlation_id"] = correlation;
                    }

                    errorItem.AddIncludedFacet("error");
                    errorItem.Properties["error_description"] = errorDescription;
                    
                    string jsonLogError = JsonConvert.SerializeObject(errorItem.CompleteProperties);
                    // Written before the base entry, so the error line always precedes its base
                    // line in the output.
                    writer.WriteLine(jsonLogError);

                    // Removing the text before serializing again keeps the base entry small.
                    properties.Remove("error_description");
                    // The re-serialized base entry keeps truncated and stack_correlation but no
                    // longer has the description.
                    jsonLogEvent = JsonConvert.SerializeObject(properties);
                }
            }
            else
            {
                Dictionary<string, object> dict = new Dictionary<string, object>();
                AddLoggingEvent(loggingEvent, dict);

                // log4net's GetProperties merges global properties into each event, so the file
                // names and paths set by Log4NetApplication would otherwise appear in every JSON
                // line.
                dict.Remove(Keys.AnalyticsLogName);
                dict.Remove(Keys.AnalyticsLogPath);
                dict.Remove(Keys.DiagnosticsLogName);
                dict.Remove(Keys.DiagnosticsLogPath);
                jsonLogEvent = JsonConvert.SerializeObject(dict);
            }

            // WriteLine keeps one JSON object per line, and this base or only entry always ends
            // the event's output.
            writer.WriteLine(jsonLogEvent);

        }

        /// <summary>
        /// Later steps overwrite earlier keys, e.g. a dictionary message with a "level" entry
        /// replaces the event's level, and an exception replaces any "exception" or "data" key.
        /// </summary>
        private void AddLoggingEvent(LoggingEvent loggingEvent, Dictionary<string, object> dict)
        {
            // Converted to UTC so timestamps do not depend on the machine's time zone.
            dict[Keys.Timestamp] = loggingEvent.TimeStamp.ToUniversalTime();
            dict[Keys.Level] = loggingEvent.Level.DisplayName;
            dict[Keys.Logger] = loggingEvent.LoggerName;
            AddLoggingEventProperties(loggingEvent.GetProperties(), dict);
            AddMessageObjectProperties(loggingEvent.MessageObject, dict);
            AddExceptionObjectProperties(loggingEvent.ExceptionObject, dict);
        }

        /// <summary>
        /// Properties with the "log4net:" prefix belong to log4net itself and are skipped. Keys are
        /// set by index, as in the later message and exception steps, so a property named like
        /// timestamp, level or logger replaces that field.
        /// </summary>
        private void AddLoggingEventProperties(global::log4net.Util.PropertiesDictionary propertiesDictionary, Dictionary<string, object> dict)
        {
            foreach (DictionaryEntry kvp in propertiesDictionary)
            {
                string key = kvp.Key.ToString();
                if (key.StartsWith("log4net:"))
                    continue;

                dict[key] = kvp.Value;
            }
        }

        private void AddExceptionObjectProperties(Exception ex, Dictionary<string, object> dict)
        {
            if (ex == null) return;

            // Only the short type name and a property map are written; GetLogData reads the
            // exception's public properties such as Message and StackTrace.
            dict[Keys.Exception] = ex.GetType().Name;
            dict[Keys.Data] = GetLogData(ex);
        }

        private void AddMessageObjectProperties(Object message, Dictionary<string, object> dict)
        {
            if (message == null)
            {
                return ;
            }

            if (TreatAsString(message))
            {
                dict[Keys.Message] = message.ToString();
                return ;
            }

            // A dictionary message has its entries copied to top-level keys, and keys that match
            // after ToString keep the last value. Any other object goes under "message" through
            // GetLogData.
            IDictionary messageAsDict = message as IDictionary;
            if (messageAsDict != null)
            {
                foreach (DictionaryEntry de in messageAsDict)
                {
                    dict[de.Key.ToString()] = de.Value;
                }
            }
            else
            {
                dict[Keys.Message] = GetLogData(message);
            }
        }

        private bool TreatAsString(object message)
        {
            if (_treatedAsString != null)
            {
                // Matches the exact runtime full type name, so derived types must be listed on
                // their own.
                var messageType = message.GetType().FullName;

                return _treatedAsString.Contains(messageType);
            }

            return false;
        }

        /// <summary>
        /// Strings, structs and enums come back unchanged, dictionaries become string-keyed maps,
        /// and any other object becomes a map of its properties by name. Only one level is
        /// expanded; nested values are left to Json.NET.
        /// </summary>
        public static object GetLogData(object value)
        {
            if (value == null)
            {
                return null;
            }
            Type valueType = value.GetType();
            if (value is string || valueType.IsValueType || valueType.IsPrimitive || valueType.IsEnum)
            {
                return value;
            }
            Dictionary<string, object> results = new Dictionary<string, object>();
            IDictionary valueDict = value as IDictionary;
            if (valueDict != null)
            {
                foreach (DictionaryEntry de in valueDict)
                {
                    results[de.Key.ToString()] = de.Value;
                }
            }
            else
            {
                // E.g. an object with Id = 5 and Name = "x" becomes {"Id":5,"Name":"x"}.
                foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(value))
                {
                    object propertyValue = property.GetValue(value);
                    results[property.Name] = propertyValue;
                }
            }
            return results;
        }

    }
}
