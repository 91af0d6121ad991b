// ReSharper disable once CheckNamespace

using Microsoft.Extensions.Caching.Distributed;

namespace Autodesk.Dorvanex.Caching
{
    // ReSharper restore CheckNamespace

    public class DeepDistributedCacheEntryOptions : DistributedCacheEntryOptions
    {
        /// <summary>
        /// An absolute expiration for the shallow layer cache, which means shallow cache entries live longer than deep entries
        /// </summary>
        public DistributedCacheEntryOptions ShallowCacheOptions { get; set; }
    }
}
