/*
 * Adapts a log4net logger, fetched by name in the constructor, to AbstractLog. The Is…Enabled
 * checks read log4net's own level settings, and WriteInternal forwards the message and exception
 * to the log4net method of the same level. The null provider passed to the base makes the Format
 * members use the invariant culture.
 */
using System;

namespace Autodesk.Dorvanex.Diagnostics.log4net
{
    /// <summary>
    /// An <see cref="ILog"/> over the log4net logger of the given name.
    /// </summary>
    public class Log : AbstractLog
    {
        /// <summary>
        /// global:: stops log4net from resolving to the enclosing
        /// Autodesk.Dorvanex.Diagnostics.log4net namespace.
        /// </summary>
        private readonly global::log4net.ILog _log;

        public Log(string name)
            : base(name, null)
        {
            _log = global::log4net.LogManager.GetLogger(name);
        }

        public override bool IsDebugEnabled => _log.IsDebugEnabled;

        public override bool IsInfoEnabled => _log.IsInfoEnabled;

        public override bool IsWarnEnabled => _log.IsWarnEnabled;

        public override bool IsErrorEnabled => _log.IsErrorEnabled;

        public override bool IsFatalEnabled => _log.IsFatalEnabled;

        protected override void WriteInternal(LogLevel level, object message, Exception e)
        {
            switch (level)
            {
                case LogLevel.Debug: _log.Debug(message, e); break;
                case LogLevel.Info: _log.Info(message, e); break;
                case LogLevel.Warn: _log.Warn(message, e); break;
                case LogLevel.Error: _log.Error(message, e); break;
                default: _log.Fatal(message, e); break;
            }
        }
    }
}
