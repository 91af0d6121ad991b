namespace Autodesk.Dorvanex.Diagnostics
{
    using System;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Extensions for <see cref="LogItem"/> instances for the error facet.
    /// </summary>
    public static class LogItemErrorExtensions
    {
        /// <summary>
        /// Records a error.
        /// </summary>
        /// <param name="item">The instance this method extends.</param>
        /// <param name="description">A description of the error.</param>
        /// <param name="callingMethod">The calling method.</param>
        /// <param name="callingFilePath">The calling file path.</param>
        /// <param name="callingLineNumber">The calling line number.</param>
        public static void Error(
            this LogItem item,
            string description,
            [CallerMemberName] string callingMethod = null,
            [CallerFilePath] string callingFilePath = null,
            [CallerLineNumber] int callingLineNumber = 0)
        {
            // Marks the item as carrying an error facet before the fields are set.
            item.AddIncludedFacet("error");

#pragma warning disable SA1118 // Parameter must not span multiple lines
            // Overwrites any earlier description, since overwrite defaults to true.
            item.SetErrorDescription(description);
            // Caller information is supplied by the compiler at the call site, so the traceback
            // shows where Error was called.
            item.Properties["error_traceback"] = FormatString(callingMethod, callingFilePath, callingLineNumber);
#pragma warning restore SA1118 // Parameter must not span multiple lines
        }

        /// <summary>
        /// Records a error.
        /// </summary>
        /// <param name="item">The instance this method extends.</param>
        /// <param name="ex">An exception.</param>
        /// <param name="callingMethod">The calling method.</param>
        /// <param name="callingFilePath">The calling file path.</param>
        /// <param name="callingLineNumber">The calling line number.</param>
        public static void Error(
            this LogItem item,
            Exception ex,
            [CallerMemberName] string callingMethod = null,
            [CallerFilePath] string callingFilePath = null,
            [CallerLineNumber] int callingLineNumber = 0)
        {
            // Forwards the caller values this overload received, so the traceback names the
            // original caller rather than this method.
            item.Error(ExceptionRenderer.DescribeException(ex), callingMethod, callingFilePath, callingLineNumber);
        }

        /// <summary>
        /// Sets the context of the error.
        /// </summary>
        /// <param name="item">The instance this method extends.</param>
        /// <param name="value">A description of the error context.</param>
        /// <param name="overwrite">Whether or not to overwrite an existing value.</param>
        public static void SetErrorContext(this LogItem item, string value, bool overwrite = true)
        {
            item.SetProperty("error_context", value, overwrite);
        }

        /// <summary>
        /// Sets the code of the error.
        /// </summary>
        /// <param name="item">The instance this method extends.</param>
        /// <param name="value">The code.</param>
        /// <param name="overwrite">Whether or not to overwrite an existing value.</param>
        public static void SetErrorCode(this LogItem item, string value, bool overwrite = true)
        {
            item.SetProperty("error_code", value, overwrite);
        }

        /// <summary>
        /// Sets a description of the error.
        /// </summary>
        /// <param name="item">The instance this method extends.</param>
        /// <param name="value">A description of the error.</param>
        /// <param name="overwrite">Whether or not to overwrite an existing value.</param>
        public static void SetErrorDescription(this LogItem item, string value, bool overwrite = true)
        {
            item.SetProperty("error_description", value, overwrite);
        }

        /// <summary>
        /// Sets the error traceback.
        /// </summary>
        /// <param name="item">The instance this method extends.</param>
        /// <param name="callingMethod">The calling method.</param>
        /// <param name="callingFilePath">The calling file path.</param>
        /// <param name="callingLineNumber">The calling line number.</param>
        public static void SetErrorTraceback(
            this LogItem item,
            [CallerMemberName] string callingMethod = null,
            [CallerFilePath] string callingFilePath = null,
            [CallerLineNumber] int callingLineNumber = 0)
        {
            // Always overwrites, unlike the other error setters whose overwrite flag can be turned
            // off.
            item.SetProperty("error_traceback", LogItemErrorExtensions.FormatString(callingMethod, callingFilePath, callingLineNumber), true);
        }

        private static string FormatString(
            string callingMethod,
            string callingFilePath,
            int callingLineNumber)
        {
            // Order is method, line, path, for example "Run,42,C:\src\Job.cs".
            return $"{callingMethod},{callingLineNumber},{callingFilePath}";
        }
    }
}
