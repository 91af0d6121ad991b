/*
 * Global cache over MemoryCache.Default that rejects values BinaryFormatter cannot serialize.
 */
namespace Autodesk.Dorvanex.Caching
{
    public class GlobalInMemorySerializableCache : InMemorySerializableCache, IGlobalObjectCache
    {
    }
}
