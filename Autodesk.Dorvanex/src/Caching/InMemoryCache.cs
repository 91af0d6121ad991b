/*
 * Implements the object cache contract directly on the process-wide MemoryCache.Default, so every
 * instance, including the Deep and Global subclasses, reads and writes the same entries. Each
 * write first calls AssertObjectIsSerializeable, a hook that does nothing here and that subclasses
 * can use to reject values by throwing.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Caching;

namespace Autodesk.Dorvanex.Caching
{
    public class InMemoryCache : IObjectCache
    {
        protected virtual void AssertObjectIsSerializeable(object value)
        {
        }

        public bool Add(string key, object value, DateTime expiration)
        {
            AssertObjectIsSerializeable(value);
            // new DateTimeOffset(DateTime) takes its offset from the DateTime's Kind, so an
            // expiration of Unspecified kind is read as local time.
            return MemoryCache.Default.Add(key, value, new DateTimeOffset(expiration));
        }

        public bool Add(string key, object value, TimeSpan validFor)
        {
            AssertObjectIsSerializeable(value);
            return MemoryCache.Default.Add(key, value, new DateTimeOffset(DateTime.UtcNow + validFor));
        }

        public object AddOrGetExisting(string key, object value, DateTime expiration)
        {
            AssertObjectIsSerializeable(value);
            return MemoryCache.Default.AddOrGetExisting(key, value, new DateTimeOffset(expiration));
        }

        public object AddOrGetExisting(string key, object value, TimeSpan validFor)
        {
            AssertObjectIsSerializeable(value);
            return MemoryCache.Default.AddOrGetExisting(key, value, new DateTimeOffset(DateTime.UtcNow + validFor));
        }

        public object Get(string key)
        {
            return MemoryCache.Default.Get(key);
        }

        public T Get<T>(string key) where T : class
        {
            return Get(key) as T;
        }

        public IDictionary<string, object> Get(IEnumerable<string> keys)
        {
            return MemoryCache.Default.GetValues(keys);
        }

        public object Remove(string key)
        {
            // Returns the removed value, or null when the key was absent.
            return MemoryCache.Default.Remove(key);
        }

        public void Set(string key, object value, DateTime expiration)
        {
            AssertObjectIsSerializeable(value);

            MemoryCache.Default.Set(key, value, new DateTimeOffset(expiration));
        }

        public void Set(string key, object value, TimeSpan validFor)
        {
            AssertObjectIsSerializeable(value);

            MemoryCache.Default.Set(key, value, new DateTimeOffset(DateTime.UtcNow + validFor));
        }

        /// <summary>
        /// MemoryCache.Default is shared and not owned by this instance, so there is nothing to
        /// release.
        /// </summary>
        public void Dispose() {}
    }
}
