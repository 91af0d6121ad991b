/*
 * Exercises the Dorvanex caching types through the behaviour their callers rely on: in-memory
 * caches with and without a serialization check, a cache that stores nothing, a folder-backed
 * cache read and written by several instances, an IDistributedCache adapter over an object cache,
 * and a layered distributed cache with its entry serializer. Every test takes fresh Guid keys,
 * because some caches share storage between instances and would otherwise see entries left by
 * other tests. Expiry is checked by giving an entry 50 ms and sleeping 200 ms, which leaves slack
 * for timer resolution. Folder-backed tests use a unique temp folder and delete it in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Dorvanex.Caching;
using Microsoft.Extensions.Caching.Distributed;

namespace Autodesk.Tests.Dorvanex
{
    public class CachingTests
    {
        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, so each call yields a key no other
        /// test or earlier run has used.
        /// </summary>
        private static string NewKey() => Guid.NewGuid().ToString("N");

        [Fact]
        public void InMemoryCacheAddsGetsSetsRemovesAndExpires()
        {
            var cache = new GlobalInMemoryCache();
            string key = NewKey(), other = NewKey(), shortLived = NewKey();

            // Add stores only when the key is absent, returning true and then false.
            // AddOrGetExisting returns the value already stored, or null when it stored the new
            // one. Both the TimeSpan and DateTime expiry overloads are covered.
            Assert.True(cache.Add(key, "first", TimeSpan.FromMinutes(1)));
            Assert.False(cache.Add(key, "second", DateTime.Now.AddMinutes(1)));
            Assert.Equal("first", cache.AddOrGetExisting(key, "third", TimeSpan.FromMinutes(1)));
            Assert.Null(cache.AddOrGetExisting(other, "other", DateTime.Now.AddMinutes(1)));
            Assert.Equal("first", cache.Get<string>(key));
            // Get<T> gives null when the stored value is not a T; here a string is asked for as a
            // Uri.
            Assert.Null(cache.Get<Uri>(key));
            // The multi-key Get returns a dictionary from each found key to its value.
            Assert.Equal(new Dictionary<string, object> { { key, "first" }, { other, "other" } }, cache.Get(new[] { key, other }));

            cache.Set(key, "replaced", DateTime.Now.AddMinutes(1));
            // Remove hands back the value it removed, so a following Get finds nothing.
            Assert.Equal("replaced", cache.Remove(key));
            Assert.Null(cache.Get(key));

            cache.Set(shortLived, "brief", TimeSpan.FromMilliseconds(50));
            Thread.Sleep(200);
            Assert.Null(cache.Get(shortLived));
        }

        [Fact]
        public void SerializableCachesRefuseValuesBinaryFormatterCannotWrite()
        {
            // Each of the three serializable caches must throw SerializationException for a value
            // whose class lacks [Serializable], must leave nothing stored under that key, and must
            // still accept an int array, which is serializable.
            foreach (InMemoryCache cache in new InMemoryCache[] { new InMemorySerializableCache(), new DeepInMemorySerializableCache(), new GlobalInMemorySerializableCache() })
            {
                string key = NewKey();
                Assert.ThrowsAny<SerializationException>(() => cache.Set(key, new NotSerializable(), TimeSpan.FromMinutes(1)));
                Assert.Null(cache.Get(key));
                Assert.True(cache.Add(key, new[] { 1, 2 }, TimeSpan.FromMinutes(1)));
            }

            // DeepInMemoryCache makes no such check. The value it stores is then found through a
            // separate new InMemoryCache, so the two share one store.
            string unchecked_ = NewKey();
            new DeepInMemoryCache().Set(unchecked_, new NotSerializable(), TimeSpan.FromMinutes(1));
            Assert.NotNull(new InMemoryCache().Get(unchecked_));
        }

        /// <summary>
        /// Has no [Serializable] attribute, so any attempt to serialize it fails.
        /// </summary>
        private class NotSerializable
        {
        }

        [Fact]
        public void NullCacheStoresNothing()
        {
            // Set is accepted but keeps nothing. Add therefore still reports false,
            // AddOrGetExisting gives null, and reads give null or an empty dictionary.
            var cache = new NullCache();
            cache.Set("key", "value", TimeSpan.FromMinutes(1));

            Assert.False(cache.Add("key", "value", TimeSpan.FromMinutes(1)));
            Assert.Null(cache.AddOrGetExisting("key", "value", TimeSpan.FromMinutes(1)));
            Assert.Null(cache.Get("key"));
            Assert.Empty(cache.Get(new[] { "key" }));
        }

        [Fact]
        public void GlobalTempFolderCacheKeepsValuesInFilesSharedByInstances()
        {
            // A unique folder per run keeps files from earlier runs out of the file-count asserts
            // below.
            var folder = new DirectoryInfo(Path.Combine(Path.GetTempPath(), "cache-tests-" + NewKey()));
            try
            {
                // Two instances over one folder: whatever one writes, the other must read, and Add
                // on either must respect the other's entries.
                GlobalTempFolderCache writer = GlobalTempFolderCache.Create(folder);
                GlobalTempFolderCache reader = GlobalTempFolderCache.Create(folder);

                Assert.True(writer.Add("key", "first", TimeSpan.FromMinutes(1)));
                // One entry makes exactly one file. After "other" is added and "key" is removed,
                // the later count of one is that "other" file.
                Assert.Single(folder.GetFiles());
                Assert.Equal("first", reader.Get("key"));
                Assert.False(reader.Add("key", "second", TimeSpan.FromMinutes(1)));
                Assert.Equal("first", reader.AddOrGetExisting("key", "third", DateTime.UtcNow.AddMinutes(1)));
                Assert.Null(reader.AddOrGetExisting("other", "other", TimeSpan.FromMinutes(1)));
                Assert.Equal("other", writer.Get<string>("other"));

                // Set overwrites an existing entry even when the value changes type, here from
                // string to byte[].
                writer.Set("key", new byte[] { 1, 2, 3 }, DateTime.UtcNow.AddMinutes(1));
                Assert.Equal(new byte[] { 1, 2, 3 }, reader.Get<byte[]>("key"));
                Assert.Equal(new byte[] { 1, 2, 3 }, reader.Remove("key"));
                Assert.Null(writer.Get("key"));
                Assert.Single(folder.GetFiles());

                // Once the 50 ms entry has expired, it reads as null and no longer blocks Add.
                writer.Set("brief", "value", TimeSpan.FromMilliseconds(50));
                Thread.Sleep(200);
                Assert.Null(reader.Get("brief"));
                Assert.True(reader.Add("brief", "again", TimeSpan.FromMinutes(1)));
                Assert.Equal("again", writer.Get("brief"));

                // Each key is 20,000 characters plus an index, far past any file name length
                // limit, so keys can't be used as file names directly. Writing 100 of them in
                // parallel checks that concurrent writers neither lose entries nor mix them up.
                string[] keys = Enumerable.Range(0, 100).Select(i => new string('k', 20000) + i).ToArray();
                Parallel.ForEach(keys, k => writer.Set(k, k, TimeSpan.FromMinutes(1)));
                Assert.True(keys.All(k => k.Equals(reader.Get(k))));

                // A null folder is refused with ArgumentNullException.
                Assert.Throws<ArgumentNullException>(() => GlobalTempFolderCache.Create(null));
            }
            finally
            {
                // Refresh drops DirectoryInfo's cached state, so Exists reflects whether the cache
                // actually created the folder.
                folder.Refresh();
                if (folder.Exists)
                {
                    folder.Delete(true);
                }
            }
        }

        [Fact]
        public void DistributedObjectCacheSetsWithEachExpirationKind()
        {
            // The adapter sits over a DeepInMemoryCache, which keeps values without any
            // serialization check.
            var cache = new DistributedObjectCache(new DeepInMemoryCache());
            string absolute = NewKey(), relative = NewKey(), sliding = NewKey();

            // One entry per expiry kind: an absolute time, absolute relative to now, and sliding.
            cache.Set(absolute, new byte[] { 1 }, new DistributedCacheEntryOptions { AbsoluteExpiration = DateTimeOffset.UtcNow.AddMinutes(1) });
            cache.Set(relative, new byte[] { 2 }, new DistributedCacheEntryOptions { AbsoluteExpirationRelativeToNow = TimeSpan.FromMinutes(1) });
            cache.Set(sliding, new byte[] { 3 }, new DistributedCacheEntryOptions { SlidingExpiration = TimeSpan.FromMilliseconds(50) });

            Assert.Equal(new byte[] { 1 }, cache.Get(absolute));
            Assert.Equal(new byte[] { 2 }, cache.Get(relative));
            Assert.Equal(new byte[] { 3 }, cache.Get(sliding));
            cache.Remove(absolute);
            Assert.Null(cache.Get(absolute));
            // The sliding entry is not read during the 200 ms sleep, so its 50 ms window runs out.
            Thread.Sleep(200);
            Assert.Null(cache.Get(sliding));
            // Options that set no expiry at all are refused with InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => cache.Set(NewKey(), new byte[1], new DistributedCacheEntryOptions()));
        }

        [Fact]
        public void LayeredCacheWritesEveryLayerAndCopiesDeeperHitsForward()
        {
            var folder = new DirectoryInfo(Path.Combine(Path.GetTempPath(), "layered-tests-" + NewKey()));
            var memory = new DistributedObjectCache(new DeepInMemoryCache());
            var files = new DistributedObjectCache(GlobalTempFolderCache.Create(folder));
            var metrics = new RecordingMetricsLog();
            // Layers are given in lookup order, memory first and files last. Each layer is wrapped
            // in the same adapter, and the metrics log records sizes.
            var layered = new LayeredDistributedObjectCache(new IDistributedCache[] { memory, files }, metrics);
            var hits = new List<LayeredCacheHitArgs>();
            layered.CacheHit += (sender, args) => hits.Add(args);
            string key = NewKey();
            byte[] value = Enumerable.Range(0, 4000).Select(i => (byte)(i % 7)).ToArray();
            try
            {
                // Set writes the entry to every layer, under the key with "3." prepended, as the
                // direct layer reads below show.
                layered.Set(key, value, new DistributedCacheEntryOptions { AbsoluteExpirationRelativeToNow = TimeSpan.FromMinutes(1) });
                Assert.NotNull(memory.Get("3." + key));
                Assert.NotNull(files.Get("3." + key));

                Assert.Equal(value, layered.Get(key));
                // With the memory copy gone, Get falls through to the file layer and writes the
                // hit back into memory.
                memory.Remove("3." + key);
                Assert.Equal(value, layered.Get(key));
                Assert.NotNull(memory.Get("3." + key));

                // CacheHit fires once per successful Get with the index of the layer that
                // answered: 0 for the first read and 1 after the memory copy was removed. IsDeep
                // is false for an entry set with plain options.
                Assert.Equal(new[] { 0, 1 }, hits.Select(h => h.Index));
                Assert.Same(files, hits[1].Cache);
                Assert.False(hits[1].IsDeep);
                // Keys are compared up to their last dot. There is one size count from Set, and
                // only one from the two successful Gets.
                Assert.Equal(new[] { "cache.size.set.", "cache.size.get." }, metrics.Counts.Select(c => c.Key.Substring(0, c.Key.LastIndexOf('.') + 1)));
                Assert.Null(layered.Get(NewKey()));
            }
            finally
            {
                folder.Delete(true);
            }
        }

        [Fact]
        public void LayeredCacheReadsDeepEntriesPastTheirShallowExpiryFromTheLastLayer()
        {
            var first = new DistributedObjectCache(new DeepInMemoryCache());
            var last = new DistributedObjectCache(new DeepInMemorySerializableCache());
            // Here the serializer is passed in explicitly, and no metrics log is given.
            var layered = new LayeredDistributedObjectCache(new IDistributedCache[] { first, last }, null, new LayeredCacheEntrySerializer());
            LayeredCacheHitArgs hit = null;
            layered.CacheHit += (sender, args) => hit = args;
            string key = NewKey();

            // The entry lives a minute overall but only 50 ms in the shallow layers. After the
            // sleep, only the last layer still holds it, so the hit must come from index 1 with
            // IsDeep true.
            layered.Set(key, new byte[] { 9 }, new DeepDistributedCacheEntryOptions
            {
                AbsoluteExpiration = DateTimeOffset.UtcNow.AddMinutes(1),
                ShallowCacheOptions = new DistributedCacheEntryOptions { AbsoluteExpirationRelativeToNow = TimeSpan.FromMilliseconds(50) },
            });
            Thread.Sleep(200);

            Assert.Equal(new byte[] { 9 }, layered.Get(key));
            Assert.Equal(1, hit.Index);
            Assert.True(hit.IsDeep);
            // Remove is not supported on the layered cache, and a cache with no layers is refused
            // with ArgumentException.
            Assert.Throws<NotSupportedException>(() => layered.Remove(key));
            Assert.Throws<ArgumentException>(() => new LayeredDistributedObjectCache(new IDistributedCache[0], null));
        }

        [Fact]
        public void SerializerRoundTripsEntriesAndCompressesLargeOnes()
        {
            // true turns compression on. The sizes asserted below show that a 1000-byte value is
            // compressed and a 999-byte one is not.
            var serializer = new LayeredCacheEntrySerializer(true);
            DateTimeOffset expiry = DateTimeOffset.UtcNow.AddMinutes(5);
            DateTimeOffset shallow = DateTimeOffset.UtcNow.AddMinutes(1);
            var large = new LayeredCacheEntry { Value = new byte[1000], Options = new DistributedCacheEntryOptions { AbsoluteExpiration = expiry } };
            var small = new LayeredCacheEntry { Value = new byte[999], Options = new DistributedCacheEntryOptions { SlidingExpiration = TimeSpan.FromMinutes(2) } };
            var deep = new LayeredCacheEntry
            {
                Value = new byte[] { 1, 2, 3 },
                Options = new DeepDistributedCacheEntryOptions { AbsoluteExpiration = expiry, ShallowCacheOptions = new DistributedCacheEntryOptions { AbsoluteExpiration = shallow } },
            };

            byte[] largeBytes = serializer.Serialize(large);
            byte[] smallBytes = serializer.Serialize(small);
            // Compressed output begins with the gzip magic bytes 1F 8B. The zero-filled value then
            // shrinks below its uncompressed size of 1024 bytes.
            Assert.Equal(new byte[] { 0x1F, 0x8B }, largeBytes.Take(2));
            Assert.True(largeBytes.Length < 1024);
            // Uncompressed entries carry 24 bytes of overhead for both option kinds used here: 999
            // + 24 = 1023, and for the large entry with compression off, 1000 + 24 = 1024.
            Assert.Equal(1023, smallBytes.Length);
            Assert.Equal(1024, new LayeredCacheEntrySerializer(false).Serialize(large).Length);

            LayeredCacheEntry largeBack = serializer.Deserialize(largeBytes);
            Assert.Equal(large.Value, largeBack.Value);
            Assert.Equal(expiry, largeBack.Options.AbsoluteExpiration);
            Assert.Equal(TimeSpan.FromMinutes(2), serializer.Deserialize(smallBytes).Options.SlidingExpiration);

            // Deep options must come back as DeepDistributedCacheEntryOptions, with both the outer
            // and the shallow absolute expiry intact.
            var deepBack = Assert.IsType<DeepDistributedCacheEntryOptions>(serializer.Deserialize(serializer.Serialize(deep)).Options);
            Assert.Equal(shallow, deepBack.ShallowCacheOptions.AbsoluteExpiration);
            Assert.Equal(expiry, deepBack.AbsoluteExpiration);

            // A +2 h offset is used so that the round trip is checked away from UTC. Assert.Equal
            // on DateTimeOffset compares the instant in time, not the offset.
            DateTimeOffset local = new DateTimeOffset(2030, 1, 1, 12, 0, 0, TimeSpan.FromHours(2));
            var offsetDeep = new LayeredCacheEntry
            {
                Value = new byte[1],
                Options = new DeepDistributedCacheEntryOptions { AbsoluteExpiration = local, ShallowCacheOptions = new DistributedCacheEntryOptions { AbsoluteExpiration = local } },
            };
            var offsetBack = (DeepDistributedCacheEntryOptions)serializer.Deserialize(serializer.Serialize(offsetDeep)).Options;
            Assert.Equal(local, offsetBack.AbsoluteExpiration);
            Assert.Equal(local, offsetBack.ShallowCacheOptions.AbsoluteExpiration);
        }

        [Fact]
        public void SerializerRejectsRelativeExpirationAndOtherVersions()
        {
            var serializer = new LayeredCacheEntrySerializer();
            var relative = new LayeredCacheEntry { Value = new byte[1], Options = new DistributedCacheEntryOptions { AbsoluteExpirationRelativeToNow = TimeSpan.FromMinutes(1) } };
            // A sliding-expiry entry is serializable, so these bytes are valid before their first
            // byte is changed.
            byte[] bytes = serializer.Serialize(new LayeredCacheEntry { Value = new byte[1], Options = new DistributedCacheEntryOptions { SlidingExpiration = TimeSpan.FromMinutes(1) } });
            // Setting the first byte to 2 must make Deserialize throw SerializationException, as
            // for data written in another format version.
            bytes[0] = 2;

            // Only absolute and sliding expiry round-trip. An expiry relative to now is refused
            // with ArgumentException.
            Assert.Throws<ArgumentException>(() => serializer.Serialize(relative));
            Assert.Throws<SerializationException>(() => serializer.Deserialize(bytes));
        }
    }
}
