/*
 * Test AbstractLog that reports every level as enabled and records each write's level and message
 * in Entries. The base is given the name "recording" and null for its second argument.
 */
using System;
using System.Collections.Generic;
using Autodesk.Dorvanex.Diagnostics;

namespace Autodesk.Tests
{
    /// <summary>
    /// Test diagnostics log: every level enabled, each entry recorded as (level, message).
    /// </summary>
    public class RecordingLog : AbstractLog
    {
        public RecordingLog()
            : base("recording", null)
        {
        }

        public List<KeyValuePair<LogLevel, object>> Entries { get; } = new List<KeyValuePair<LogLevel, object>>();
        public override bool IsDebugEnabled => true;
        public override bool IsInfoEnabled => true;
        public override bool IsWarnEnabled => true;
        public override bool IsErrorEnabled => true;
        public override bool IsFatalEnabled => true;

        /// <summary>
        /// Only the level and message are kept, so tests cannot assert on exceptions through this
        /// log.
        /// </summary>
        protected override void WriteInternal(LogLevel level, object message, Exception e)
        {
            Entries.Add(new KeyValuePair<LogLevel, object>(level, message));
        }
    }
}
