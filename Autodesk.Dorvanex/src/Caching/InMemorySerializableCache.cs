/*
 * Rejects values BinaryFormatter cannot serialize by serializing each one into a discarded memory
 * stream before storing it; the original object, not a copy, is cached.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Autodesk.Dorvanex.Caching
{
    public class InMemorySerializableCache : InMemoryCache
    {
        protected override void AssertObjectIsSerializeable(object value)
        {
            var formatter = new BinaryFormatter();
            using (var stream = new MemoryStream())
            {
                formatter.Serialize(stream, value);
            }
        }
    }
}
