/*
 * Exposes the shared process-wide memory cache under the IDeepObjectCache contract.
 */
namespace Autodesk.Dorvanex.Caching
{
    public class DeepInMemoryCache : InMemoryCache, IDeepObjectCache
    {
    }
}
