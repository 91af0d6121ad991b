namespace Autodesk.Dorvanex.Diagnostics
{
    /// <summary>
    /// Extensions for <see cref="LogItem"/> instances for the caching facet.
    /// </summary>
    public static class LogItemCachingExtensions
    {
        /// <summary>
        /// Sets the caching key.
        /// </summary>
        /// <param name="item">The instance this method extends.</param>
        /// <param name="key">The key.</param>
        /// <param name="hitOrMiss">if set to <c>true</c> [hit or miss].</param>
        public static void Caching(this LogItem item, string key, bool hitOrMiss)
        {
            // Adds "caching" to facets_included at most once, however often this is called.
            item.AddIncludedFacet("caching");

            item.SetCachingKey(key);
            item.SetCachingHitOrMiss(hitOrMiss);
        }

        /// <summary>
        /// Sets the caching key.
        /// </summary>
        /// <param name="item">The instance this method extends.</param>
        /// <param name="key">The key.</param>
        public static void SetCachingKey(this LogItem item, string key)
        {
#pragma warning disable SA1118 // Parameter must not span multiple lines
            // Direct assignment always overwrites, and a null key is stored as null rather than
            // NotApplicable.
            item.Properties["caching_key"] = key;
#pragma warning restore SA1118 // Parameter must not span multiple lines
        }

        /// <summary>
        /// Sets the caching hit or miss.
        /// </summary>
        /// <param name="item">The instance this method extends.</param>
        /// <param name="hitOrMiss">if set to <c>true</c> [hit or miss].</param>
        public static void SetCachingHitOrMiss(this LogItem item, bool hitOrMiss)
        {
#pragma warning disable SA1118 // Parameter must not span multiple lines
            // True is recorded as a hit and false as a miss under "caching_hit".
            item.Properties["caching_hit"] = hitOrMiss;
#pragma warning restore SA1118 // Parameter must not span multiple lines
        }

        /// <summary>
        /// Sets the caching operation.
        /// </summary>
        /// <param name="item">The instance this method extends.</param>
        /// <param name="operation">The operation.</param>
        public static void SetCachingOperation(this LogItem item, CachingFacet.CachingOperation operation)
        {
#pragma warning disable SA1118 // Parameter must not span multiple lines
            // Stores the enum value itself, not a string.
            item.Properties["caching_operation"] = operation;
#pragma warning restore SA1118 // Parameter must not span multiple lines
        }
    }
}
