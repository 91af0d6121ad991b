using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Dorvanex;
using Autodesk.Dorvanex.Diagnostics;
using Autodesk.C4R.PAC;
using log4net;
using log4net.Config;
using log4net.Util;

namespace Autodesk.C4R.PAC
{
    /// <summary>
    /// A simple logger facade around log4net
    /// </summary>
    public class PacLogger : Autodesk.Dorvanex.Diagnostics.ILog
    {
        private readonly log4net.ILog _innerLog;

        #region Properties
        /// <summary>
        /// Returns true if debug logging is enabled for the current logger.
        /// </summary>
        public bool IsDebugEnabled
        {
            get { return this._innerLog.IsDebugEnabled; }
        }

        /// <summary>
        /// Returns true if error logging is enabled for the current logger.
        /// </summary>
        public bool IsErrorEnabled
        {
            get { return this._innerLog.IsErrorEnabled; }
        }

        /// <summary>
        /// Returns true if fatal logging is enabled for the current logger.
        /// </summary>
        public bool IsFatalEnabled
        {
            get { return this._innerLog.IsFatalEnabled; }
        }

        /// <summary>
        /// Returns true if info logging is enabled for the current logger.
        /// </summary>
        public bool IsInfoEnabled
        {
            get { return this._innerLog.IsInfoEnabled; }
        }

        /// <summary>
        /// Returns true if warn logging is enabled for the current logger.
        /// </summary>
        public bool IsWarnEnabled
        {
            get { return this._innerLog.IsWarnEnabled; }
        }
        #endregion Properties

        public PacLogger()
        {
            // GetType().Name means a subclass logs under its own short type name, not the
            // namespace-qualified name.
            this._innerLog = LogManager.GetLogger(GetType().Name);
        }

        public PacLogger(string name)
        {
            // Rejects a null or blank name before a logger is created for it.
            Guard.IsNullOrWhiteSpace(name, "log name");
            this._innerLog = LogManager.GetLogger(name);
        }

        public void AddContextProperty(string name, object value)
        {
            // log4net ThreadContext is per thread, so the property only appears on events logged
            // from this same thread; setting the same name again replaces the value.
            ThreadContext.Properties[name] = value;
        }

        public void RemoveContextProperty(string name)
        {
            // Remove on a name that was never added leaves the context unchanged.
            ThreadContext.Properties.Remove(name);
        }

        #region Private Method
        private void PacLog(Action<object> innerAction, object message, Exception ex)
        {
            // Every exception argument is reduced to its message text before it reaches the inner
            // log.
            innerAction(message.DescribeException(ex));
        }

        private void PacLog(Action<object> innerAction, object message)
        {
            innerAction(message.DescribeException());
        }

        private void PacLog(Action<IFormatProvider, string, object[]> innerAction, IFormatProvider formatProvider, string format, params object[] args)
        {
            innerAction(formatProvider, format, args.DescribeExceptions());
        }

        private void PacLog(Action<string, object, object, object> innerAction, string format, object arg0, object arg1, object arg2)
        {
            innerAction(format, arg0.DescribeException(), arg1.DescribeException(), arg2.DescribeException());
        }

        private void PacLog(Action<string, object, object> innerAction, string format, object arg0, object arg1)
        {
            innerAction(format, arg0.DescribeException(), arg1.DescribeException());
        }

        private void PacLog(Action<string, object> innerAction, string format, object arg0)
        {
            innerAction(format, arg0.DescribeException());
        }

        private void PacLogFormat(Action<string, object[]> innerAction, string format, params object[] args)
        {
            innerAction(format, args.DescribeExceptions());
        }
        #endregion
    }

    /// <summary>
    /// PacLogger Extensions class
    /// </summary>
    public static class PacLoggerExtensions
    {
        public static object DescribeException(this object message)
        {
            var exception = message as Exception;
            if (exception != null)
            {
                // Only the Message text is kept, so the stack trace and inner exceptions never
                // reach the log through this path.
                return exception.Message;
            }
            else
            {
                // Non-exception values, including null, pass through unchanged so the formatter
                // still sees the original object.
                return message;
            }
        }

        public static string DescribeException(this object message, Exception exception)
        {
            // Produces "message. exception text"; for example message "Save failed" with exception
            // message "Timeout" gives "Save failed. Timeout". If message is itself an exception,
            // its Message is used instead of ToString().
            return string.Format("{0}. {1}", message.DescribeException(), exception.Message);
        }

        public static object[] DescribeExceptions(this object[] args)
        {
            // Method-group conversion picks the single-argument DescribeException(object)
            // overload, so each argument is mapped on its own and a null array throws from Select.
            return args.Select(DescribeException).ToArray();
        }
    }
}
