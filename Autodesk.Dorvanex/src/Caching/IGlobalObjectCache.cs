/*
 * Marker interface that lets a separate global cache be registered and resolved.
 */
namespace Autodesk.Dorvanex.Caching
{
    public interface IGlobalObjectCache : IObjectCache
    {
    }
}
