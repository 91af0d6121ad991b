/*
 * Chains several IDistributedCache layers, ordered from the first (shallow) to the last (deep),
 * behind a single IDistributedCache. Writes wrap the value and its options in a LayeredCacheEntry,
 * serialize it once and send it to every layer under a version-prefixed key. Reads walk the layers
 * in order and stop at the first entry still fresh for shallow use. They then copy that entry into
 * the layers before it, refresh sliding entries below it and raise CacheHit. SetAsync turns
 * relative expirations into absolute ones, so every layer and the shallow-hit check share the same
 * deadline.
 */
using Autodesk.Dorvanex.Diagnostics;
using Microsoft.Extensions.Caching.Distributed;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Autodesk.Dorvanex.Caching
{
    public class LayeredDistributedObjectCache : IDistributedCache
    {
        readonly IReadOnlyList<IDistributedCache> _caches;
        readonly IMetricsLog _metricsLog;
        readonly ILayeredCacheEntrySerializer _serializer;

        /// <summary>
        /// Raised on every successful read. It reports the layer that answered, its loop position,
        /// and whether the hit was deep, meaning past its shallow deadline.
        /// </summary>
        public event EventHandler<LayeredCacheHitArgs> CacheHit;

        /// <summary>
        /// Prefixing the serializer version keeps entries written under different serializer
        /// versions on separate keys, in the form Version, a dot, then the caller's key.
        /// </summary>
        string GetVersionedKey(string key)
        {
            return $"{LayeredCacheEntrySerializer.Version}.{key}";
        }

        public LayeredDistributedObjectCache(IReadOnlyList<IDistributedCache> caches, IMetricsLog metricsLog)
            : this(caches, metricsLog, new LayeredCacheEntrySerializer(true))
        {
        }

        /// <summary>
        /// metricsLog may be null; TrackMessageSize then records nothing.
        /// </summary>
        public LayeredDistributedObjectCache(IReadOnlyList<IDistributedCache> caches, IMetricsLog metricsLog, ILayeredCacheEntrySerializer serializer)
        {
            Guard.IsNull(caches, nameof(caches));
            Guard.IsFalse(caches.Any(), nameof(caches));
            Guard.IsNull(serializer, nameof(serializer));

            _caches = caches;
            _metricsLog = metricsLog;
            _serializer = serializer;
        }

        /// <summary>
        /// Blocks the calling thread until GetAsync completes.
        /// </summary>
        public byte[] Get(string key)
        {
            return GetAsync(key).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Example with layers A, B and C. A misses, so shouldPropagate becomes true. B holds an
        /// entry with plain options, which counts as a shallow hit, so the loop breaks with index 1
        /// and foundCache B; the entry is then copied into A, and CacheHit reports Index 1 with
        /// IsDeep false. A deep entry past its shallow deadline stops the loop only in the last
        /// layer, so a deeper layer's copy replaces it. If every deeper layer misses, the earlier
        /// copy is kept and index ends equal to the layer count.
        /// </summary>
        public async Task<byte[]> GetAsync(string key, CancellationToken token = default(CancellationToken))
        {
            var versionedKey = GetVersionedKey(key);
            IDistributedCache foundCache = null;

            var index = 0;
            var lastCache = _caches.Last();
            LayeredCacheEntry foundEntry = null;
            byte[] result = null;

            var shouldPropagate = false;
            var foundEntrySize = 0;
            foreach (var cache in _caches)
            {
                foundEntrySize = 0;
                byte[] bytes;
                if ((bytes = await cache.GetAsync(versionedKey, token).ConfigureAwait(false)) != null)
                {
                    result = bytes;
                    foundEntrySize = result.Length;
                    foundEntry = _serializer.Deserialize(result);
                    foundCache = cache;

                    if (IsShallowCacheHit(foundEntry))
                    {
                        shouldPropagate = true;
                        break;
                    }
                    if (cache == lastCache)
                    {
                        break;
                    }
                }
                else
                {
                    // A miss means at least one layer above the eventual hit lacks the entry, so
                    // the hit must be copied upward afterwards.
                    shouldPropagate = true;
                }

                index++;
            }

            if (foundEntry == null)
            {
                return null;
            }

            // Only reads answered by a layer other than the first are counted under the get size
            // metric.
            if (foundCache != _caches.First())
            {
                TrackMessageSize(foundEntrySize, "get");
            }

            if (shouldPropagate)
            {
                // Propagation and refreshes are started inside HandleCacheHit but not awaited, so
                // the value is returned without waiting for them.
                HandleCacheHit(key, foundEntry.Options, result, foundCache);
            }

            var isDeep = !IsShallowCacheHit(foundEntry);
            CacheHit?.Invoke(this, new LayeredCacheHitArgs() { Cache = foundCache, Index = index, IsDeep = isDeep });

            return foundEntry.Value;
        }

        private void TrackMessageSize(int messageLength, string operation)
        {
            // The metric name is cache.size., then the operation, a dot and the local host name;
            // the count added is the byte length.
            _metricsLog?.Count("cache.size." + operation + "." + System.Net.Dns.GetHostName(), messageLength);
        }

        /// <summary>
        /// An entry with plain options always counts as fresh for shallow use; a deep entry counts
        /// only until its shallow AbsoluteExpiration passes. SetAsync converts shallow sliding and
        /// relative expirations to absolute ones, which the following check depends on.
        /// </summary>
        static bool IsShallowCacheHit(LayeredCacheEntry entry)
        {
            var deepEntry = entry.Options as DeepDistributedCacheEntryOptions;
            if (deepEntry == null)
            {
                return true;
            }

            Guard.IsFalse(deepEntry.ShallowCacheOptions.AbsoluteExpiration.HasValue, "Shallow cache entries must have absolute expirations");

            return (deepEntry.ShallowCacheOptions.AbsoluteExpiration > DateTimeOffset.UtcNow);
        }

        /// <summary>
        /// Copies the serialized entry, unchanged, into every layer above foundCache and, for
        /// sliding entries, refreshes every layer below it. When the entry came from the first
        /// layer there is nothing above it, so only sliding entries go on, to refresh the layers
        /// below.
        /// </summary>
        void HandleCacheHit(string key, DistributedCacheEntryOptions options, byte[] serializedEntry, IDistributedCache foundCache)
        {
            Guard.IsNull(serializedEntry, nameof(serializedEntry));

            // if found in the first cache there's nothing to propagate, just update expiration in the deeper caches
            if (foundCache == _caches.First())
            {
                if (options.SlidingExpiration == null)
                {
                    return;
                }
            }

            var versionedKey = GetVersionedKey(key);
            // With no absolute expiration the remaining time is treated as unbounded, so the entry
            // is always copied upward.
            var timeToExpiration = TimeSpan.MaxValue;
            if (options.AbsoluteExpiration != null)
            {
                timeToExpiration = options.AbsoluteExpiration.Value - DateTimeOffset.UtcNow;
            }

            // Entries due within one second are not copied upward. For example, an
            // AbsoluteExpiration 0.5 seconds from now gives a timeToExpiration of 0.5 seconds, so
            // no SetAsync calls are made.
            if (timeToExpiration > TimeSpan.FromSeconds(1))
            {
                // if encountered in any other layer, propagate to anything before it
                foreach (var x in _caches.TakeWhile(x => x != foundCache))
                {
                    // The returned task is not awaited, so GetAsync does not wait for the upper
                    // layers to be written.
                    x.SetAsync(versionedKey, serializedEntry, options);
                }
            }

            if (options.SlidingExpiration != null)
            {
                // if sliding time spans exist somewhere else below, refresh them to prevent asynchronous expirations
                foreach (var x in _caches.SkipWhile(x => x != foundCache).Skip(1))
                {
                    x.RefreshAsync(versionedKey);
                }
            }
        }

        /// <summary>
        /// Serializes once and writes the same bytes and options to all layers concurrently; the
        /// returned task completes when every layer has finished.
        /// </summary>
        Task SetEntryAsync(string key, LayeredCacheEntry entry, CancellationToken token = default(CancellationToken))
        {
            var bytes = _serializer.Serialize(entry);
            var versionedKey = GetVersionedKey(key);
            TrackMessageSize(bytes.Length, "set");

            return Task.WhenAll(_caches.Select(x => x.SetAsync(versionedKey, bytes, entry.Options, token)));
        }

        /// <summary>
        /// Blocks until every layer write has finished.
        /// </summary>
        public void Set(string key, byte[] value, DistributedCacheEntryOptions options)
        {
            SetAsync(key, value, options).GetAwaiter().GetResult();
        }

        public Task SetAsync(
            string key,
            byte[] value,
            DistributedCacheEntryOptions options,
            CancellationToken token = default(CancellationToken))
        {
            // normalize options using the caller thread
            if (options.AbsoluteExpirationRelativeToNow != null)
            {
                // The relative expiration is fixed against the current time, and the caller's
                // options object is changed in place. For example, 10 minutes set at 12:00 UTC
                // becomes an AbsoluteExpiration of 12:10 UTC for every layer.
                var absolute = options.AbsoluteExpirationRelativeToNow.Value;
                options.AbsoluteExpirationRelativeToNow = null;
                options.AbsoluteExpiration = DateTimeOffset.UtcNow + absolute;
            }

            var deepOptions = options as DeepDistributedCacheEntryOptions;

            if (deepOptions != null)
            {
                // A shallow sliding window becomes a fixed deadline, because IsShallowCacheHit
                // reads only AbsoluteExpiration. For example, a 5-minute sliding window set at
                // 12:00 becomes 12:05.
                if (deepOptions.ShallowCacheOptions.SlidingExpiration != null)
                {
                    var slidingExpiration = deepOptions.ShallowCacheOptions.SlidingExpiration.Value;
                    deepOptions.ShallowCacheOptions.SlidingExpiration = null;
                    deepOptions.ShallowCacheOptions.AbsoluteExpiration = DateTimeOffset.UtcNow + slidingExpiration;
                }
                else if (deepOptions.ShallowCacheOptions.AbsoluteExpirationRelativeToNow != null)
                {
                    var absolute = deepOptions.ShallowCacheOptions.AbsoluteExpirationRelativeToNow.Value;
                    deepOptions.ShallowCacheOptions.AbsoluteExpirationRelativeToNow = null;
                    deepOptions.ShallowCacheOptions.AbsoluteExpiration = DateTimeOffset.UtcNow + absolute;
                }
            }

            var entry = new LayeredCacheEntry
            {
                Value = value,
                Options = deepOptions ?? options
            };

            return SetEntryAsync(key, entry, token);
        }

        public void Refresh(string key)
        {
            RefreshAsync(key).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Forwards the refresh under the versioned key to every layer at once.
        /// </summary>
        public Task RefreshAsync(string key, CancellationToken token = default(CancellationToken))
        {
            var versionedKey = GetVersionedKey(key);

            return Task.WhenAll(_caches.Select(x => x.RefreshAsync(versionedKey, token)));
        }

        public void Remove(string key)
        {
            // Removal is always rejected, in both the synchronous and the asynchronous form.
            throw new NotSupportedException("Layered caches cannot have items removed from them");
        }

        public Task RemoveAsync(string key, CancellationToken token = default(CancellationToken))
        {
            throw new NotSupportedException("Layered caches cannot have items removed from them");
        }
    }
}
