// ReSharper disable once CheckNamespace

using Microsoft.Extensions.Caching.Distributed;

namespace Autodesk.Dorvanex.Caching
{
    // ReSharper restore CheckNamespace

    public class DeepInMemorySerializableCache : InMemorySerializableCache, IDeepObjectCache
    {
        /// <summary>
        /// All behaviour comes from InMemorySerializableCache; this type only adds
        /// IDeepObjectCache.
        /// </summary>
        public DeepInMemorySerializableCache() : base() { }
    }
}
