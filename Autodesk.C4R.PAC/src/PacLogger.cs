/*
 * Wraps a log4net logger behind the Dorvanex ILog interface so callers log through one facade.
 * Every public logging method hands the matching log4net method to a private PacLog or
 * PacLogFormat helper as a delegate, together with its arguments. The helper first runs each
 * argument through the PacLoggerExtensions methods, which swap any Exception for its Message text,
 * and then calls the delegate. Level checks, appenders and output formatting stay with log4net;
 * thread-context properties go straight to log4net's ThreadContext.
 */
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
        /// <summary>
        /// Set once by a constructor; every property and logging call forwards to this one log4net
        /// logger.
        /// </summary>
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

        /// <summary>
        /// Names the logger after the runtime type's short name, without its namespace, so a
        /// subclass logs under its own name rather than PacLogger.
        /// </summary>
        public PacLogger()
        {
            this._innerLog = LogManager.GetLogger(GetType().Name);
        }

        /// <summary>
        /// The name is checked by Guard before any logger is fetched, and is then passed to log4net
        /// unchanged.
        /// </summary>
        public PacLogger(string name)
        {
            Guard.IsNullOrWhiteSpace(name, "log name");
            this._innerLog = LogManager.GetLogger(name);
        }

        /// <summary>
        /// Writes to log4net's per-thread property bag, so the value is attached only to events
        /// logged on the calling thread; setting an existing name replaces its value.
        /// </summary>
        public void AddContextProperty(string name, object value)
        {
            ThreadContext.Properties[name] = value;
        }

        /// <summary>
        /// Only the calling thread's property bag is affected; values set on other threads remain.
        /// </summary>
        public void RemoveContextProperty(string name)
        {
            ThreadContext.Properties.Remove(name);
        }

        #region Debug
        /// <summary>
        /// The Info, Warn, Error and Fatal regions below repeat this Debug pattern exactly, passing
        /// a different log4net method group each time.
        /// </summary>
        public void Debug(object message) { PacLog(_innerLog.Debug, message); }

        /// <summary>
        /// log4net receives only one combined string here, not the Exception object, so the event
        /// carries the exception's Message but not its type or stack trace.
        /// </summary>
        public void Debug(object message, Exception exception) { PacLog(_innerLog.Debug, message, exception); }

        /// <summary>
        /// The provider and format pass through unchanged, and only the argument array is rewritten
        /// before log4net formats it.
        /// </summary>
        public void DebugFormat(IFormatProvider provider, string format, params object[] args) { PacLog(_innerLog.DebugFormat, provider, format, args); }

        public void DebugFormat(string format, object arg0) { PacLog(_innerLog.DebugFormat, format, arg0); }

        public void DebugFormat(string format, object arg0, object arg1) { PacLog(_innerLog.DebugFormat, format, arg0, arg1); }

        public void DebugFormat(string format, object arg0, object arg1, object arg2) { PacLog(_innerLog.DebugFormat, format, arg0, arg1, arg2); }

        /// <summary>
        /// This params overload goes through PacLogFormat rather than a PacLog overload; a call
        /// with more than three arguments after the format lands here.
        /// </summary>
        public void DebugFormat(string format, params object[] args) { PacLogFormat(_innerLog.DebugFormat, format, args); }
        #endregion Debug

        #region Info
        public void Info(object message) { PacLog(_innerLog.Info, message); }

        public void Info(object message, Exception exception) { PacLog(_innerLog.Info, message, exception); }

        public void InfoFormat(IFormatProvider provider, string format, params object[] args) { PacLog(_innerLog.InfoFormat, provider, format, args); }

        public void InfoFormat(string format, object arg0) { PacLog(_innerLog.InfoFormat, format, arg0); }

        public void InfoFormat(string format, object arg0, object arg1) { PacLog(_innerLog.InfoFormat, format, arg0, arg1); }

        public void InfoFormat(string format, object arg0, object arg1, object arg2) { PacLog(_innerLog.InfoFormat, format, arg0, arg1, arg2); }

        public void InfoFormat(string format, params object[] args) { PacLogFormat(_innerLog.InfoFormat, format, args); }
        #endregion Info

        #region Warn
        public void Warn(object message) { PacLog(_innerLog.Warn, message); }

        public void Warn(object message, Exception exception) { PacLog(_innerLog.Warn, message, exception); }

        public void WarnFormat(IFormatProvider provider, string format, params object[] args) { PacLog(_innerLog.WarnFormat, provider, format, args); }

        public void WarnFormat(string format, object arg0) { PacLog(_innerLog.WarnFormat, format, arg0); }

        public void WarnFormat(string format, object arg0, object arg1) { PacLog(_innerLog.WarnFormat, format, arg0, arg1); }

        public void WarnFormat(string format, object arg0, object arg1, object arg2) { PacLog(_innerLog.WarnFormat, format, arg0, arg1, arg2); }

        public void WarnFormat(string format, params object[] args) { PacLogFormat(_innerLog.WarnFormat, format, args); }
        #endregion Warn

        #region Error
        public void Error(object message) { PacLog(_innerLog.Error, message); }

        public void Error(object message, Exception exception) { PacLog(_innerLog.Error, message, exception); }

        public void ErrorFormat(IFormatProvider provider, string format, params object[] args) { PacLog(_innerLog.ErrorFormat, provider, format, args); }

        public void ErrorFormat(string format, object arg0) { PacLog(_innerLog.ErrorFormat, format, arg0); }

        public void ErrorFormat(string format, object arg0, object arg1) { PacLog(_innerLog.ErrorFormat, format, arg0, arg1); }

        public void ErrorFormat(string format, object arg0, object arg1, object arg2) { PacLog(_innerLog.ErrorFormat, format, arg0, arg1, arg2); }

        public void ErrorFormat(string format, params object[] args) { PacLogFormat(_innerLog.ErrorFormat, format, args); }
        #endregion Error

        #region Fatal
        public void Fatal(object message) { PacLog(_innerLog.Fatal, message); }

        public void Fatal(object message, Exception exception) { PacLog(_innerLog.Fatal, message, exception); }

        public void FatalFormat(IFormatProvider provider, string format, params object[] args) { PacLog(_innerLog.FatalFormat, provider, format, args); }

        public void FatalFormat(string format, object arg0) { PacLog(_innerLog.FatalFormat, format, arg0); }

        public void FatalFormat(string format, object arg0, object arg1) { PacLog(_innerLog.FatalFormat, format, arg0, arg1); }

        public void FatalFormat(string format, object arg0, object arg1, object arg2) { PacLog(_innerLog.FatalFormat, format, arg0, arg1, arg2); }

        public void FatalFormat(string format, params object[] args) { PacLogFormat(_innerLog.FatalFormat, format, args); }
        #endregion Fatal

        #region Private Method
        /// <summary>
        /// Builds the combined text before the delegate runs, so this work happens even when the
        /// level is disabled, because no Is*Enabled check is made here.
        /// </summary>
        private void PacLog(Action<object> innerAction, object message, Exception ex)
        {
            innerAction(message.DescribeException(ex));
        }

        private void PacLog(Action<object> innerAction, object message)
        {
            innerAction(message.DescribeException());
        }

        /// <summary>
        /// args is mapped to a new array, so the caller's array keeps its original Exception
        /// elements.
        /// </summary>
        private void PacLog(Action<IFormatProvider, string, object[]> innerAction, IFormatProvider formatProvider, string format, params object[] args)
        {
            innerAction(formatProvider, format, args.DescribeExceptions());
        }

        /// <summary>
        /// Each of the three arguments is converted on its own, so only those that are Exceptions
        /// change and the rest pass through as they are.
        /// </summary>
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

        /// <summary>
        /// Same rewriting as the provider overload, but log4net then formats with its own default
        /// culture handling, since no provider is passed.
        /// </summary>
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
        /// <summary>
        /// Replaces an Exception with its Message and returns any other value untouched; null is
        /// not an Exception, so a null message comes back as null.
        /// </summary>
        public static object DescribeException(this object message)
        {
            var exception = message as Exception;
            if (exception != null)
            {
                return exception.Message;
            }
            else
            {
                return message;
            }
        }

        /// <summary>
        /// Both parts are reduced to text. Message "Save failed" with an exception whose Message is
        /// "Disk full" gives "Save failed. Disk full", and a message that is itself an exception
        /// with Message "A" gives "A. Disk full".
        /// </summary>
        public static string DescribeException(this object message, Exception exception)
        {
            // exception is dereferenced directly, so a null exception makes this line throw
            // NullReferenceException.
            return string.Format("{0}. {1}", message.DescribeException(), exception.Message);
        }

        /// <summary>
        /// Each element is mapped through the single-argument DescribeException, so ["id", an
        /// exception with Message "x"] becomes ["id", "x"] while the element count and order stay
        /// the same.
        /// </summary>
        public static object[] DescribeExceptions(this object[] args)
        {
            // Select is enumerated into a fresh array, and a null args reference makes Select
            // throw ArgumentNullException.
            return args.Select(DescribeException).ToArray();
        }
    }
}
