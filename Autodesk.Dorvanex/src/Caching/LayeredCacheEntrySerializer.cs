// ReSharper disable once CheckNamespace
namespace Autodesk.Dorvanex.Caching
{
    // ReSharper restore CheckNamespace
    using System;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Text;

    /// <summary>
    /// Writes a LayeredCacheEntry as a fixed 24-byte little-endian header followed by the value
    /// bytes, optionally gzip-compresses the whole buffer, and Deserialize reverses this. The
    /// header layout is Version (2 bytes), isDeep (1), isAbsolute (1), expiration ticks (8),
    /// shallow expiration ticks (8) and value length (4), then the value itself.
    /// </summary>
    public class LayeredCacheEntrySerializer : ILayeredCacheEntrySerializer
    {
        /// <summary>
        /// The threshold applies to the whole serialized buffer, header included. A 1000-byte value
        /// gives 1000 + 24 = 1024 bytes and is compressed when compression is on; a 999-byte value
        /// gives 1023 bytes and is stored raw.
        /// </summary>
        const int MinimumSizeToCompress = 1024;
        /// <summary>
        /// Written as the first two bytes; Deserialize rejects any entry whose stored number
        /// differs, so any change to the layout needs a new number here.
        /// </summary>
        public const short Version = 3;
        /// <summary>
        /// Sum of the header field sizes (2+1+1+8+8+4); used only to presize the MemoryStream in
        /// Serialize.
        /// </summary>
        private const int HeaderByteCount = 24;

        private readonly bool _compressData;

        public LayeredCacheEntrySerializer() : this(false) { }

        public LayeredCacheEntrySerializer(bool compressData)
        {
            _compressData = compressData;
        }

        /// <summary>
        /// IsCompressed recognizes only data whose leading bytes equal this table exactly; any
        /// other prefix is treated as uncompressed. The table stops before the extra-flags and OS
        /// bytes, which differ between gzip implementations.
        /// </summary>
        static byte[] GZipHeaderBytes = new byte[] { 0x1F, 0x8B, 0x08, 0x00, 0x00, 0x00, 0x00, 0x00 };

        bool IsCompressed(byte[] bytes)
        {
            // Based on https://en.wikipedia.org/wiki/Gzip
            var headerLength = GZipHeaderBytes.Length;
            // The check needs strictly more bytes than the table holds, so input of eight bytes or
            // fewer counts as uncompressed.
            if (bytes.Length > headerLength)
            {
                // leading bytes are implementation-agnostic compression archive values
                byte[] first8Bytes = new byte[headerLength];
                Array.Copy(bytes, 0, first8Bytes, 0, headerLength);

                return first8Bytes.SequenceEqual(GZipHeaderBytes);
            }

            return false;
        }

        byte[] CompressBytes(byte[] rawBytes)
        {
            // Returns the same array instance when compression is off or the buffer is under the
            // threshold.
            if (!_compressData || rawBytes.Length < MinimumSizeToCompress) { return rawBytes; }

            using (var source = new MemoryStream(rawBytes))
            {
                using (var target = new MemoryStream())
                {
                    using (var gZipStream = new GZipStream(target, CompressionLevel.Fastest))
                    {
                        source.CopyTo(gZipStream);
                        // Closing the gzip stream writes its final block and trailer into target
                        // before ToArray; without this the output would be cut short. ToArray
                        // still works on a MemoryStream after it has been closed.
                        gZipStream.Close();
                        return target.ToArray();
                    }
                }
            }
        }

        byte[] DecompressBytes(byte[] compressedBytes)
        {
            // Both conditions must hold. With compression off, even gzip-prefixed input goes to
            // the reader unchanged; with it on, uncompressed input passes through, so small
            // entries that were stored raw still read back.
            if (!_compressData || !IsCompressed(compressedBytes)) { return compressedBytes; }

            using (var source = new MemoryStream(compressedBytes))
            {
                using (var uncompressingStream = new GZipStream(source, CompressionMode.Decompress))
                {
                    using (var target = new MemoryStream())
                    {
                        uncompressingStream.CopyTo(target);
                        uncompressingStream.Close();
                        return target.ToArray();
                    }
                }
            }
        }

        public byte[] Serialize(LayeredCacheEntry entry)
        {
            Guard.IsTrue(entry.Options.AbsoluteExpirationRelativeToNow.HasValue, "We don't support serializing relative timeouts");

            using (var byteStream = new MemoryStream(entry.Value.Length + HeaderByteCount))
            {
                using (var writer = new BinaryWriter(byteStream, Encoding.UTF8))
                {
                    var isAbsolute = entry.Options.AbsoluteExpiration.HasValue;
                    // An absolute expiration is stored as UTC ticks, which drops its original
                    // offset; otherwise the sliding ticks are stored. If neither is set, reading
                    // SlidingExpiration.Value throws InvalidOperationException.
                    var rawExpirationOffset = isAbsolute ? entry.Options.AbsoluteExpiration.Value.UtcTicks : entry.Options.SlidingExpiration.Value.Ticks;

                    var isDeep = entry.Options is DeepDistributedCacheEntryOptions;
                    // Non-deep entries still write this 8-byte field as zero, so the header size
                    // stays fixed.
                    long deepOffset = 0;
                    if (isDeep)
                    {
                        var deepOptions = entry.Options as DeepDistributedCacheEntryOptions;
                        Guard.IsFalse(deepOptions.ShallowCacheOptions.AbsoluteExpiration.HasValue, "Shallow cache options must be absolute");
                        deepOffset = deepOptions.ShallowCacheOptions.AbsoluteExpiration.Value.UtcTicks;
                    }

                    // Deserialize reads the fields back in exactly this order; reordering either
                    // side breaks every stored entry.
                    writer.Write(Version);
                    writer.Write(isDeep);
                    writer.Write(isAbsolute);
                    writer.Write(rawExpirationOffset);
                    writer.Write(deepOffset);
                    writer.Write(entry.Value.Length);
                    // The length prefix written just before the bytes lets Deserialize read
                    // exactly the value.
                    writer.Write(entry.Value);

                    return CompressBytes(byteStream.ToArray());
                }
            }
        }

        public LayeredCacheEntry Deserialize(byte[] bytes)
        {
            // Decompression must come first because the version and the rest of the header sit
            // inside the compressed data.
            var decompressedBytes = DecompressBytes(bytes);

            var entry = new LayeredCacheEntry();

            using (var byteStream = new MemoryStream(decompressedBytes))
            {
                using (var reader = new BinaryReader(byteStream, Encoding.UTF8))
                {
                    var version = reader.ReadInt16();
                    if (version != Version)
                    {
                        // Thrown before any value is read, so a mismatched entry produces no
                        // partial result.
                        throw new SerializationException("Attempted to deserialize an entry from another version");
                    }

                    var isDeep = reader.ReadBoolean();
                    if (isDeep)
                    {
                        // The shallow options object is created here so that the later shallow
                        // expiration assignment has a target.
                        entry.Options = new DeepDistributedCacheEntryOptions()
                        {
                            ShallowCacheOptions = new Microsoft.Extensions.Caching.Distributed.DistributedCacheEntryOptions()
                        };
                    }
                    else
                    {
                        entry.Options = new Microsoft.Extensions.Caching.Distributed.DistributedCacheEntryOptions();
                    }

                    var isAbsolute = reader.ReadBoolean();
                    var rawExpirationOffset = reader.ReadInt64();
                    if (isAbsolute)
                    {
                        // The ticks are read as UTC, matching the UtcTicks that Serialize wrote.
                        entry.Options.AbsoluteExpiration = new DateTimeOffset(rawExpirationOffset, TimeSpan.Zero);
                    }
                    else
                    {
                        entry.Options.SlidingExpiration = TimeSpan.FromTicks(rawExpirationOffset);
                    }

                    if (isDeep)
                    {
                        var rawDeepOffset = reader.ReadInt64();
                        ((DeepDistributedCacheEntryOptions)entry.Options).ShallowCacheOptions.AbsoluteExpiration = new DateTimeOffset(rawDeepOffset, TimeSpan.Zero);
                    }
                    else // need the read just to flush, for next read
                    {
                        reader.ReadInt64(); // ignore
                    }

                    var length = reader.ReadInt32();
                    // ReadBytes returns a shorter array rather than throwing if the buffer ends
                    // early.
                    entry.Value = reader.ReadBytes(length);
                }
            }

            return entry;
        }
    }
}
