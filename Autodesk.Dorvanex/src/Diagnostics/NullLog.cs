/*
 * Every level check returns false, so AbstractLog returns before formatting or calling
 * WriteInternal. Format errors never surface and nothing is written. The log's Name is "NullLog".
 */
namespace Autodesk.Dorvanex.Diagnostics
{
    using System;

    /// <summary>
    /// A log that writes nothing; every level is disabled.
    /// </summary>
    public class NullLog : AbstractLog
    {
        public NullLog()
            : base(nameof(NullLog), null)
        {
        }

        public override bool IsDebugEnabled => false;

        public override bool IsInfoEnabled => false;

        public override bool IsWarnEnabled => false;

        public override bool IsErrorEnabled => false;

        public override bool IsFatalEnabled => false;

        protected override void WriteInternal(LogLevel level, object message, Exception e)
        {
        }
    }
}
