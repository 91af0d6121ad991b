/*
 * Test ILog that stores every call in Entries as a (level, message, exception) tuple. The level is
 * named after the method, so tests can assert on exactly what an extension passed down.
 */
using System;
using System.Collections.Generic;
using Autodesk.Dorvanex.Logging;

namespace Autodesk.Tests.Logging
{
    /// <summary>
    /// Test logger: records each entry as (level, message, exception); StopTimer returns 42.
    /// </summary>
    public class RecordingLogger : ILog
    {
        public RecordingLogger(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public List<Tuple<string, object, Exception>> Entries { get; } = new List<Tuple<string, object, Exception>>();
        /// <summary>
        /// Casts the newest message to a dictionary, and throws when Entries is empty or the
        /// message is of another type.
        /// </summary>
        public Dictionary<string, object> Last => (Dictionary<string, object>)Entries[Entries.Count - 1].Item2;

        /// <summary>
        /// Single sink for every level, where the overloads without an exception store null.
        /// </summary>
        private void Add(string level, object message, Exception exception) => Entries.Add(Tuple.Create(level, message, exception));
        public void Debug(object message) => Add("Debug", message, null);
        public void Debug(object message, Exception exception) => Add("Debug", message, exception);
        public void Info(object message) => Add("Info", message, null);
        public void Info(object message, Exception exception) => Add("Info", message, exception);
        public void Warn(object message) => Add("Warn", message, null);
        public void Warn(object message, Exception exception) => Add("Warn", message, exception);
        public void Error(object message) => Add("Error", message, null);
        public void Error(object message, Exception exception) => Add("Error", message, exception);
        public void Fatal(object message) => Add("Fatal", message, null);
        public void Fatal(object message, Exception exception) => Add("Fatal", message, exception);
        /// <summary>
        /// The timer id is folded into the level string as "Duration " followed by the Guid, so
        /// tests can tell timers apart.
        /// </summary>
        public void Duration(Guid timerId, object message) => Add("Duration " + timerId, message, null);
        public void Duration(Guid timerId, object message, Exception exception) => Add("Duration " + timerId, message, exception);
        /// <summary>
        /// A fixed 42 gives callers that log elapsed time a known value to assert on.
        /// </summary>
        public long StopTimer(Guid timerId) => 42;
    }
}
