/*
 * Declares the same operations as IObjectCache without deriving from it, so a deep cache can be
 * registered and resolved on its own. GlobalTempFolderCache, DeepInMemoryCache and NullCache
 * implement it, and DistributedObjectCache wraps it.
 */
using System;

namespace Autodesk.Dorvanex.Caching
{
    public interface IDeepObjectCache : IDisposable
    {
        bool Add(string key, object value, DateTime expiration);
        bool Add(string key, object value, TimeSpan validFor);
        object AddOrGetExisting(string key, object value, DateTime expiration);
        object AddOrGetExisting(string key, object value, TimeSpan validFor);
        object Get(string key);
        T Get<T>(string key) where T : class;
        System.Collections.Generic.IDictionary<string, object> Get(System.Collections.Generic.IEnumerable<string> keys);
        object Remove(string key);
        void Set(string key, object value, DateTime expiration);
        void Set(string key, object value, TimeSpan validFor);
    }
}
