// Stand-in for the AsyncFriendlyStackTrace package, which no registry serves here: the one
// member the code calls, handed on to Ben.Demystifier, whose EnhancedStackTrace renders
// async-friendly stack traces.
using System.Diagnostics;

namespace AsyncFriendlyStackTrace
{
    public static class StackTraceExtensions
    {
        public static string ToAsyncString(this StackTrace stackTrace)
        {
            return new EnhancedStackTrace(stackTrace).ToString();
        }
    }
}
