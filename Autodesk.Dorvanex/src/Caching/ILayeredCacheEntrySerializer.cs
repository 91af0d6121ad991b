/*
 * Converts layered cache entries, each holding a value and its options, to and from bytes.
 */
namespace Autodesk.Dorvanex.Caching
{
    public interface ILayeredCacheEntrySerializer
    {
        LayeredCacheEntry Deserialize(byte[] bytes);
        byte[] Serialize(LayeredCacheEntry entry);
    }
}
