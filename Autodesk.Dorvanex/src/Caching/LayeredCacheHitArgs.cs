/*
 * Plain property bag holding a distributed cache, an integer index and a deep flag.
 */
namespace Autodesk.Dorvanex.Caching
{
    using Microsoft.Extensions.Caching.Distributed;

    public class LayeredCacheHitArgs
    {
        public IDistributedCache Cache { get; set; }

        public int Index { get; set; }

        public bool IsDeep { get; set; }
    }
}
