namespace Autodesk.Dorvanex.Diagnostics
{
    /// <summary>
    /// Caching facet values.
    /// </summary>
    public static class CachingFacet
    {
        /// <summary>
        /// The operations of an object cache.
        /// </summary>
        public enum CachingOperation
        {
            Add,
            AddOrGetExisting,
            Get,
            Remove,
            Set
        }
    }
}
