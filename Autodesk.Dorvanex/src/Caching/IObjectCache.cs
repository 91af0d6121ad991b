/*
 * Contract for keyed object caches with absolute or relative expiration. In the implementations
 * shown, Add returns false when a live entry exists, AddOrGetExisting returns the existing value
 * or stores the new one and returns null, and Remove returns the removed value.
 */
using System;
using System.Collections.Generic;

namespace Autodesk.Dorvanex.Caching
{
    public interface IObjectCache : IDisposable
    {
        bool Add(string key, object value, DateTime expiration);

        bool Add(string key, object value, TimeSpan validFor);

        object AddOrGetExisting(string key, object value, DateTime expiration);

        object AddOrGetExisting(string key, object value, TimeSpan validFor);

        object Get(string key);

        T Get<T>(string key) where T : class;

        IDictionary<string, object> Get(IEnumerable<string> keys);

        object Remove(string key);

        void Set(string key, object value, DateTime expiration);

        void Set(string key, object value, TimeSpan validFor);
    }
}
