/*
 * A do-nothing implementation of the Autodesk.Dorvanex.Logging ILog. Every write, Duration
 * included, ignores its message, exception and timer id, and StopTimer always returns 0, so
 * callers that add up timings get zero rather than an error.
 */
using System;

namespace Autodesk.Dorvanex.Logging
{
    /// <summary>
    /// The logger GetLogger returns before configuration: it writes nothing.
    /// </summary>
    public class NullLogger : ILog
    {
        public void Debug(object message) { }
        public void Debug(object message, Exception exception) { }
        public void Info(object message) { }
        public void Info(object message, Exception exception) { }
        public void Warn(object message) { }
        public void Warn(object message, Exception exception) { }
        public void Error(object message) { }
        public void Error(object message, Exception exception) { }
        public void Fatal(object message) { }
        public void Fatal(object message, Exception exception) { }
        public void Duration(Guid timerId, object message) { }
        public void Duration(Guid timerId, object message, Exception exception) { }
        public long StopTimer(Guid timerId) { return 0; }
    }
}
