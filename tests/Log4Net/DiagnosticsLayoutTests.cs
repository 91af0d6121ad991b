/*
 * Tests how DiagnosticsLayout turns log4net events into JSON lines. Format builds a Warn event for
 * the given message and optional exception, runs it through a fresh layout, and returns the
 * non-empty output lines, so one event can yield several lines. A LogItem is written as its
 * CompleteProperties, and one with a large error description is split into two entries. Any other
 * message is written beside the event's level, logger, timestamp, context properties and
 * exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.Dorvanex.Diagnostics;
using Autodesk.Dorvanex.Diagnostics.log4net;
using log4net.Core;
using Newtonsoft.Json.Linq;

namespace Autodesk.Tests.Log4Net
{
    public class DiagnosticsLayoutTests
    {
        private static string[] Format(object message, Exception exception = null, string treatedAsString = null)
        {
            var loggingEvent = new LoggingEvent(typeof(DiagnosticsLayoutTests), log4net.LogManager.GetRepository(), "layout-test", Level.Warn, message, exception);
            var writer = new StringWriter();
            new DiagnosticsLayout { TreatedAsString = treatedAsString }.Format(writer, loggingEvent);
            // Splitting on the platform newline and dropping empty parts gives one string per
            // written entry.
            return writer.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
        }

        [Fact]
        public void LogItemIsWrittenAsItsCompleteProperties()
        {
            var item = new LogItem();
            item.SetApiMethod("GetOrder");

            JObject line = JObject.Parse(Assert.Single(Format(item)));

            // Key sets are compared, so every complete property, including those the item derives,
            // must appear, and no extra field may appear.
            Assert.Equal(new HashSet<string>(item.CompleteProperties.Keys), new HashSet<string>(((IDictionary<string, JToken>)line).Keys));
            Assert.Equal("GetOrder", (string)line[BaseFacet.ApiMethod]);
        }

        [Fact]
        public void LargeErrorItemIsSplitIntoAnErrorEntryAndATruncatedBaseEntry()
        {
            var item = new LogItem();
            item.SetCorrelationId("c-2");
            // This 3100-character description causes a split. The full text goes to an error
            // entry, and a base entry without it is marked truncated. Both entries share a
            // stack_correlation value so they can be matched.
            item.Properties[ErrorFacet.Description] = new string('x', 3100);

            string[] lines = Format(item);

            Assert.Equal(2, lines.Length);
            JObject error = JObject.Parse(lines[0]);
            JObject baseEntry = JObject.Parse(lines[1]);
            Assert.Equal(new string('x', 3100), (string)error[ErrorFacet.Description]);
            Assert.Equal("c-2", (string)error[BaseFacet.CorrelationId]);
            Assert.Equal("error", (string)error[BaseFacet.FacetsIncluded]);
            Assert.Equal((string)error["stack_correlation"], (string)baseEntry["stack_correlation"]);
            Assert.Equal("true", (string)baseEntry["truncated"]);
            Assert.Null(baseEntry[ErrorFacet.Description]);
            Assert.Equal("c-2", (string)baseEntry[BaseFacet.CorrelationId]);

            // Formatting the same item again still gives two lines and leaves no "truncated" key
            // behind, so the layout does not change the caller's item.
            Assert.Equal(2, Format(item).Length);
            Assert.False(item.Properties.ContainsKey("truncated"));
        }

        [Fact]
        public void OtherMessagesCarryTheEventFieldsAndTheFlattenedMessage()
        {
            // DiagnosticsLogName is set globally to show that such configuration properties are
            // kept out of the output, while the thread property "tenant" is included.
            log4net.GlobalContext.Properties["DiagnosticsLogName"] = "hidden.log";
            log4net.ThreadContext.Properties["tenant"] = "t1";
            try
            {
                JObject dictionary = JObject.Parse(Assert.Single(Format(new Dictionary<string, object> { { "order", 7 } }, new InvalidOperationException("bad"))));
                Assert.Equal("WARN", (string)dictionary["level"]);
                Assert.Equal("layout-test", (string)dictionary["logger"]);
                Assert.NotNull(dictionary["timestamp"]);
                Assert.Equal("t1", (string)dictionary["tenant"]);
                // Dictionary messages are flattened, so "order" becomes a top-level field. The
                // exception is written as its type name plus a data object holding its Message.
                Assert.Equal(7, (int)dictionary["order"]);
                Assert.Equal("InvalidOperationException", (string)dictionary["exception"]);
                Assert.Equal("bad", (string)dictionary["data"]["Message"]);
                Assert.Null(dictionary["DiagnosticsLogName"]);
                foreach (JProperty property in dictionary.Properties())
                {
                    // No field name may carry log4net's internal "log4net:" prefix.
                    Assert.DoesNotContain("log4net:", property.Name);
                }

                // Non-dictionary messages go under "message". Anonymous objects become nested
                // JSON, strings stay text, and types listed in TreatedAsString are written as
                // their ToString output.
                JObject anonymous = JObject.Parse(Assert.Single(Format(new { id = 5 })));
                Assert.Equal(5, (int)anonymous["message"]["id"]);
                Assert.Equal("text", (string)JObject.Parse(Assert.Single(Format("text")))["message"]);
                Assert.Equal(new Uri("http://a/b").ToString(), (string)JObject.Parse(Assert.Single(Format(new Uri("http://a/b"), null, "System.Uri, System.Text")))["message"]);

                // A thread property that clashes with the built-in logger field must not break
                // formatting, and tenant still appears.
                log4net.ThreadContext.Properties["logger"] = "context logger";
                Assert.Equal("t1", (string)JObject.Parse(Assert.Single(Format("text")))["tenant"]);
            }
            finally
            {
                // The context properties are cleared so later tests in the process do not see
                // them.
                log4net.GlobalContext.Properties.Remove("DiagnosticsLogName");
                log4net.ThreadContext.Properties.Remove("tenant");
                log4net.ThreadContext.Properties.Remove("logger");
            }
        }
    }
}
