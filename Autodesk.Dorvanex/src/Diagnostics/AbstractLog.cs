/*
 * A base for logs that supply only five level checks and one write. Every public member funnels
 * into Write or WriteFormat, which asks IsEnabled for the level and returns at once when it is
 * off, so a disabled level neither formats nor reaches WriteInternal. Format members build their
 * text with string.Format, using the caller's provider or else the one fixed at construction, and
 * always pass a null exception. Name and the provider are set once and never change.
 */
namespace Autodesk.Dorvanex.Diagnostics
{
    using System;
    using System.Globalization;

    /// <summary>
    /// Implements <see cref="ILog"/> once: each member checks its level and formats its message,
    /// then hands it to <see cref="WriteInternal"/>.
    /// </summary>
    public abstract class AbstractLog : ILog
    {
        /// <summary>
        /// Used by the Format members that are given no provider.
        /// </summary>
        private readonly IFormatProvider formatProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="AbstractLog"/> class.
        /// </summary>
        /// <param name="name">The log name.</param>
        /// <param name="formatProvider">The format provider; null means the invariant culture.</param>
        protected AbstractLog(string name, IFormatProvider formatProvider)
        {
            this.Name = name;
            // A null provider becomes CultureInfo.InvariantCulture, so formatProvider is never
            // null and WriteFormat always has a fallback.
            this.formatProvider = formatProvider ?? CultureInfo.InvariantCulture;
        }

        /// <summary>
        /// Gets the log name.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// These are read on every call through IsEnabled and never cached here, so whatever a
        /// subclass returns at call time decides the write.
        /// </summary>
        public abstract bool IsDebugEnabled { get; }

        public abstract bool IsInfoEnabled { get; }

        public abstract bool IsWarnEnabled { get; }

        public abstract bool IsErrorEnabled { get; }

        public abstract bool IsFatalEnabled { get; }

        /// <summary>
        /// Writes a message of an enabled level.
        /// </summary>
        protected abstract void WriteInternal(LogLevel level, object message, Exception e);

        /// <summary>
        /// Plain members pass the message object through unformatted; the one-argument form sends a
        /// null exception.
        /// </summary>
        public void Debug(object message) { this.Write(LogLevel.Debug, message, null); }
        public void Debug(object message, Exception exception) { this.Write(LogLevel.Debug, message, exception); }
        /// <summary>
        /// Only this overload takes a provider; the others pass null, which WriteFormat replaces
        /// with formatProvider. For example, {0:N1} with 1234.5 gives 1,234.5 under the invariant
        /// culture but 1.234,5 with a German culture provider.
        /// </summary>
        public void DebugFormat(IFormatProvider provider, string format, params object[] args) { this.WriteFormat(LogLevel.Debug, provider, format, args); }
        /// <summary>
        /// The fixed-arity overloads gather their arguments into the params array of WriteFormat,
        /// so all Format members end at the same string.Format call.
        /// </summary>
        public void DebugFormat(string format, object arg0) { this.WriteFormat(LogLevel.Debug, null, format, arg0); }
        public void DebugFormat(string format, object arg0, object arg1) { this.WriteFormat(LogLevel.Debug, null, format, arg0, arg1); }
        public void DebugFormat(string format, object arg0, object arg1, object arg2) { this.WriteFormat(LogLevel.Debug, null, format, arg0, arg1, arg2); }
        public void DebugFormat(string format, params object[] args) { this.WriteFormat(LogLevel.Debug, null, format, args); }

        public void Info(object message) { this.Write(LogLevel.Info, message, null); }
        public void Info(object message, Exception exception) { this.Write(LogLevel.Info, message, exception); }
        public void InfoFormat(IFormatProvider provider, string format, params object[] args) { this.WriteFormat(LogLevel.Info, provider, format, args); }
        public void InfoFormat(string format, object arg0) { this.WriteFormat(LogLevel.Info, null, format, arg0); }
        public void InfoFormat(string format, object arg0, object arg1) { this.WriteFormat(LogLevel.Info, null, format, arg0, arg1); }
        public void InfoFormat(string format, object arg0, object arg1, object arg2) { this.WriteFormat(LogLevel.Info, null, format, arg0, arg1, arg2); }
        public void InfoFormat(string format, params object[] args) { this.WriteFormat(LogLevel.Info, null, format, args); }

        public void Warn(object message) { this.Write(LogLevel.Warn, message, null); }
        public void Warn(object message, Exception exception) { this.Write(LogLevel.Warn, message, exception); }
        public void WarnFormat(IFormatProvider provider, string format, params object[] args) { this.WriteFormat(LogLevel.Warn, provider, format, args); }
        public void WarnFormat(string format, object arg0) { this.WriteFormat(LogLevel.Warn, null, format, arg0); }
        public void WarnFormat(string format, object arg0, object arg1) { this.WriteFormat(LogLevel.Warn, null, format, arg0, arg1); }
        public void WarnFormat(string format, object arg0, object arg1, object arg2) { this.WriteFormat(LogLevel.Warn, null, format, arg0, arg1, arg2); }
        public void WarnFormat(string format, params object[] args) { this.WriteFormat(LogLevel.Warn, null, format, args); }

        public void Error(object message) { this.Write(LogLevel.Error, message, null); }
        public void Error(object message, Exception exception) { this.Write(LogLevel.Error, message, exception); }
        public void ErrorFormat(IFormatProvider provider, string format, params object[] args) { this.WriteFormat(LogLevel.Error, provider, format, args); }
        public void ErrorFormat(string format, object arg0) { this.WriteFormat(LogLevel.Error, null, format, arg0); }
        public void ErrorFormat(string format, object arg0, object arg1) { this.WriteFormat(LogLevel.Error, null, format, arg0, arg1); }
        public void ErrorFormat(string format, object arg0, object arg1, object arg2) { this.WriteFormat(LogLevel.Error, null, format, arg0, arg1, arg2); }
        public void ErrorFormat(string format, params object[] args) { this.WriteFormat(LogLevel.Error, null, format, args); }

        public void Fatal(object message) { this.Write(LogLevel.Fatal, message, null); }
        public void Fatal(object message, Exception exception) { this.Write(LogLevel.Fatal, message, exception); }
        public void FatalFormat(IFormatProvider provider, string format, params object[] args) { this.WriteFormat(LogLevel.Fatal, provider, format, args); }
        public void FatalFormat(string format, object arg0) { this.WriteFormat(LogLevel.Fatal, null, format, arg0); }
        public void FatalFormat(string format, object arg0, object arg1) { this.WriteFormat(LogLevel.Fatal, null, format, arg0, arg1); }
        public void FatalFormat(string format, object arg0, object arg1, object arg2) { this.WriteFormat(LogLevel.Fatal, null, format, arg0, arg1, arg2); }
        public void FatalFormat(string format, params object[] args) { this.WriteFormat(LogLevel.Fatal, null, format, args); }

        /// <summary>
        /// Maps a level to its check. Any value outside the first four, such as (LogLevel)7, falls
        /// to IsFatalEnabled, matching the log4net Log, whose WriteInternal also sends unknown
        /// levels to Fatal.
        /// </summary>
        private bool IsEnabled(LogLevel level)
        {
            switch (level)
            {
                case LogLevel.Debug: return this.IsDebugEnabled;
                case LogLevel.Info: return this.IsInfoEnabled;
                case LogLevel.Warn: return this.IsWarnEnabled;
                case LogLevel.Error: return this.IsErrorEnabled;
                default: return this.IsFatalEnabled;
            }
        }

        private void Write(LogLevel level, object message, Exception exception)
        {
            // The check comes before anything is written, so a disabled level costs only this
            // call.
            if (this.IsEnabled(level))
            {
                this.WriteInternal(level, message, exception);
            }
        }

        private void WriteFormat(LogLevel level, IFormatProvider provider, string format, params object[] args)
        {
            if (this.IsEnabled(level))
            {
                // Formatting happens only after the check, so a bad format such as {1} with one
                // argument throws FormatException only when the level is enabled, and a null
                // format throws ArgumentNullException under the same condition. The exception
                // argument here is always null.
                this.WriteInternal(level, string.Format(provider ?? this.formatProvider, format, args), null);
            }
        }
    }
}
