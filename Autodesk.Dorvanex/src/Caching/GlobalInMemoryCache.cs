/*
 * Exposes the shared MemoryCache.Default store as an IGlobalObjectCache registration.
 */
namespace Autodesk.Dorvanex.Caching
{
    public class GlobalInMemoryCache :  InMemoryCache, IGlobalObjectCache
    {
    }
}
