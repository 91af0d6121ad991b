namespace Autodesk.Dorvanex
{
    using System;

    /// <summary>
    /// Holds the application-wide root <see cref="IExecutionContext"/>, created on first use.
    /// </summary>
    public static class ApplicationServices
    {
        private static readonly Lazy<IExecutionContext> _context = new Lazy<IExecutionContext>(() => new UnityExecutionContext());

        /// <summary>
        /// Gets the root execution context of the application.
        /// </summary>
        public static IExecutionContext Context
        {
            get { return _context.Value; }
        }
    }
}
