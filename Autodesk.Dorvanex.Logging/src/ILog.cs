using System;

namespace Autodesk.Dorvanex.Logging
{
    /// <summary>
    /// The logger that LogManager hands out; the caller's unity-logging configuration names its
    /// implementation.
    /// </summary>
    public interface ILog
    {
        void Debug(object message);
        void Debug(object message, Exception exception);

        void Info(object message);
        void Info(object message, Exception exception);

        void Warn(object message);
        void Warn(object message, Exception exception);

        void Error(object message);
        void Error(object message, Exception exception);

        void Fatal(object message);
        void Fatal(object message, Exception exception);

        /// <summary>
        /// Logs a message with the time elapsed on the given timer.
        /// </summary>
        void Duration(Guid timerId, object message);
        void Duration(Guid timerId, object message, Exception exception);

        /// <summary>
        /// Stops the given timer and returns its elapsed milliseconds.
        /// </summary>
        long StopTimer(Guid timerId);
    }
}
