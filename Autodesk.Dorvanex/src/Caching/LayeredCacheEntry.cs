/*
 * Serializable pair of a cached byte payload and the expiration options that apply to it.
 */
namespace Autodesk.Dorvanex.Caching
{
    using System;

    [Serializable]
    public class LayeredCacheEntry
    {
        public Microsoft.Extensions.Caching.Distributed.DistributedCacheEntryOptions Options { get; set; }

        public byte[] Value { get; set; }
    }
}
