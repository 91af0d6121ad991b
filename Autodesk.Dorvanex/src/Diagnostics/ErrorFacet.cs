namespace Autodesk.Dorvanex.Diagnostics
{
    using System.Collections.Generic;

    /// <remarks>
    /// These values represent configuration done in the LogMatic UI.
    /// LogMatic can update those definitions, but the facet name [will not be updated]: https://docs.logmatic.io/docs/tags
    /// </remarks>
    public static class ErrorFacet
    {
        /// <summary>
        /// Filled by the static constructor from the constants below, in order: description, then
        /// traceback.
        /// </summary>
        private static readonly string[] _requiredFields;

        static ErrorFacet()
        {
            _requiredFields = new[] { Description, Traceback, };
        }

        /// <summary>
        /// These names must match the facet and field names configured in the log service. Renaming
        /// them here does not rename them there.
        /// </summary>
        public const string FacetName = "error";
        /// <summary>
        /// Returns the shared array, not a copy.
        /// </summary>
        public static IEnumerable<string> RequiredFields { get { return _requiredFields; } }

        /// <summary>
        /// e.g. Missing Config Setting <see cref="CommonExceptions"/>
        /// </summary>
        public const string Code = "error_code";
        public const string Description = "error_description";
        public const string Traceback = "error_traceback";
        public const string Context = "error_context";
    }
}
