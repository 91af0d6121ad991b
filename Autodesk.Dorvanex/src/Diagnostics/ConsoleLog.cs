namespace Autodesk.Dorvanex.Diagnostics
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A log to write to the console.
    /// </summary>
    public class ConsoleLog : AbstractLog
    {
        /// <summary>
        /// Levels without an entry here, or any level when colour is off, are written in the
        /// console's current colour.
        /// </summary>
        private static readonly Dictionary<LogLevel, ConsoleColor> COLORS = new Dictionary<LogLevel, ConsoleColor>
        {
            { LogLevel.Fatal, ConsoleColor.Magenta },
            { LogLevel.Error, ConsoleColor.Red },
            { LogLevel.Warn, ConsoleColor.DarkYellow },
            { LogLevel.Info, ConsoleColor.Cyan },
            { LogLevel.Debug, ConsoleColor.DarkGreen }
        };

        /// <summary>
        /// When false the console colour is never read or changed.
        /// </summary>
        private readonly bool useColor;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConsoleLog"/> class.
        /// </summary>
        /// <param name="name">The log name.</param>
        public ConsoleLog(string name)
            : this(name, true)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConsoleLog"/> class.
        /// </summary>
        /// <param name="name">The log name.</param>
        /// <param name="useColor">if set to <c>true</c> will output the log messages in color.</param>
        public ConsoleLog(string name, bool useColor)
            : base(name, null)
        {
            this.useColor = useColor;
        }

        /// <inheritdoc />
        protected override void WriteInternal(LogLevel level, object message, Exception e)
        {
            ConsoleColor color;
            // TryGetValue keeps an unmapped level from throwing; such a message is still written,
            // just without colour.
            if (this.useColor && COLORS.TryGetValue(level, out color))
            {
                // The previous colour is captured so that the finally block can restore it even if
                // a write throws.
                ConsoleColor old = Console.ForegroundColor;
                try
                {
                    Console.ForegroundColor = color;
                    Console.Out.WriteLine(message);
                    if (e != null)
                    {
                        // The exception report goes out in the same colour as the message,
                        // straight after it.
                        Console.Out.WriteLine(ExceptionRenderer.DescribeException(e));
                    }
                }
                finally
                {
                    // Restoring here keeps later console output from inheriting the level colour.
                    Console.ForegroundColor = old;
                }
            }
            else
            {
                // Same output as the coloured branch, without touching Console.ForegroundColor.
                Console.Out.WriteLine(message);
                if (e != null)
                {
                    Console.Out.WriteLine(ExceptionRenderer.DescribeException(e));
                }
            }
        }

        /// <inheritdoc />
        public override bool IsDebugEnabled => true;

        /// <inheritdoc />
        public override bool IsInfoEnabled => true;

        /// <inheritdoc />
        public override bool IsWarnEnabled => true;

        /// <inheritdoc />
        public override bool IsErrorEnabled => true;

        /// <inheritdoc />
        public override bool IsFatalEnabled => true;
    }
}
