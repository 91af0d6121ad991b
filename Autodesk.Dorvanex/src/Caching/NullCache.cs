/*
 * Implements all three cache contracts as a cache that never stores anything. Writes are ignored
 * and Add reports false. Lookups and removals return null, and multi-key lookups return a new
 * empty dictionary. InitializeCaching registers it as the default for each contract.
 */
using System;
using System.Collections.Generic;

namespace Autodesk.Dorvanex.Caching
{
    public class NullCache : IObjectCache, IDeepObjectCache, IGlobalObjectCache
    {
        public bool Add(string key, object value, DateTime expiration) => false;

        public bool Add(string key, object value, TimeSpan validFor) => false;

        public object AddOrGetExisting(string key, object value, DateTime expiration) => null;

        public object AddOrGetExisting(string key, object value, TimeSpan validFor) => null;

        public object Get(string key) => null;

        public T Get<T>(string key) where T : class => null;

        public IDictionary<string, object> Get(IEnumerable<string> keys) => new Dictionary<string, object>();

        public object Remove(string key) => null;

        public void Set(string key, object value, DateTime expiration) { }

        public void Set(string key, object value, TimeSpan validFor) { }

        public void Dispose() { }
    }
}
