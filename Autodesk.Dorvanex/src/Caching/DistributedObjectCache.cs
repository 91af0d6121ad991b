/*
 * Adapts an IDeepObjectCache to the IDistributedCache interface, storing the byte arrays as cache
 * values under the caller's keys. The async methods run their synchronous counterparts on the
 * calling thread and return tasks that are already completed.
 */
using Microsoft.Extensions.Caching.Distributed;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Autodesk.Dorvanex.Caching
{
    public class DistributedObjectCache : IDistributedCache
    {
        private readonly IDeepObjectCache _cache;

        public DistributedObjectCache(IDeepObjectCache cache)
        {
            Guard.IsNull(cache, nameof(IDeepObjectCache));
            _cache = cache;
        }

        public byte[] Get(string key)
        {
            // Returns null for a missing key and, in the caches shown here, also when the stored
            // value is not a byte array.
            return _cache.Get<byte[]>(key);
        }

        public Task<byte[]> GetAsync(string key, CancellationToken token = default(CancellationToken))
        {
            return Task.FromResult(Get(key));
        }

        public void Set(string key, byte[] value, DistributedCacheEntryOptions options)
        {
            // Only one expiration is used, checked in this order: absolute, then relative to now,
            // then sliding. A sliding window is passed on as the TimeSpan lifetime, and options
            // with none of the three set throw.
            if (options.AbsoluteExpiration != null)
            {
                _cache.Set(key, value, options.AbsoluteExpiration.Value.UtcDateTime);
            }
            else if (options.AbsoluteExpirationRelativeToNow != null)
            {
                _cache.Set(key, value, options.AbsoluteExpirationRelativeToNow.Value);
            }
            else if (options.SlidingExpiration != null)
            {
                _cache.Set(key, value, options.SlidingExpiration.Value);
            }
            else
            {
                throw new InvalidOperationException();
            }
        }

        public Task SetAsync(string key, byte[] value, DistributedCacheEntryOptions options, CancellationToken token = default(CancellationToken))
        {
            Set(key, value, options);
            // Task.FromResult(1) serves as an already completed Task.
            return Task.FromResult(1);
        }

        public void Refresh(string key)
        {
        }

        public Task RefreshAsync(string key, CancellationToken token = default(CancellationToken))
        {
            return Task.FromResult(1);
        }

        public void Remove(string key)
        {
            _cache.Remove(key);
        }

        public Task RemoveAsync(string key, CancellationToken token = default(CancellationToken))
        {
            Remove(key);
            return Task.FromResult(1);
        }
    }
}
