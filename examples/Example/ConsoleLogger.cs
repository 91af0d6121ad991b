/*
 * A Logging ILog that prints every call to the console as one line. The line holds the level, the
 * logger's name, the message serialized to JSON and, if given, the exception's Message. No level
 * is ever filtered out.
 */
using System;
using Autodesk.Dorvanex.Logging;
using Newtonsoft.Json;

namespace Example
{
    /// <summary>
    /// The logging ILog that the example's unity-logging section names: writes each entry to the console.
    /// </summary>
    public class ConsoleLogger : ILog
    {
        private readonly string _name;

        public ConsoleLogger(string name)
        {
            _name = name;
        }

        private void Write(string level, object message, Exception exception = null)
        {
            // With name "demo", Info(new { step = 5 }) prints   [INFO] demo: {"step":5}. A string
            // message appears in quotes, and only the exception's Message is added, not its stack
            // trace.
            Console.WriteLine($"  [{level}] {_name}: {JsonConvert.SerializeObject(message)}{(exception == null ? "" : " " + exception.Message)}");
        }

        public void Debug(object message) => Write("DEBUG", message);
        public void Debug(object message, Exception exception) => Write("DEBUG", message, exception);
        public void Info(object message) => Write("INFO", message);
        public void Info(object message, Exception exception) => Write("INFO", message, exception);
        public void Warn(object message) => Write("WARN", message);
        public void Warn(object message, Exception exception) => Write("WARN", message, exception);
        public void Error(object message) => Write("ERROR", message);
        public void Error(object message, Exception exception) => Write("ERROR", message, exception);
        public void Fatal(object message) => Write("FATAL", message);
        public void Fatal(object message, Exception exception) => Write("FATAL", message, exception);
        /// <summary>
        /// Duration ignores the timer id and StopTimer always returns 0, so no time is measured.
        /// </summary>
        public void Duration(Guid timerId, object message) => Write("DURATION", message);
        public void Duration(Guid timerId, object message, Exception exception) => Write("DURATION", message, exception);
        public long StopTimer(Guid timerId) => 0;
    }
}
