/*
 * Stores each cache entry as its own file in a shared directory, by default a
 * GlobalTempFolderCache folder under the system temp path, so separate processes on the machine
 * can see the same entries. A key maps to a file named by the hex SHA-1 of its UTF-8 bytes. The
 * file holds the key and then the UTC expiration, each as a null-terminated UTF-8 string, followed
 * by the value written by BinaryFormatter. Every operation opens the file through TryOpen, which
 * retries on I/O errors for RetryTimeSpan, and handles the header before it touches the value.
 * Writers take exclusive access, while readers allow other readers and deletion.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace Autodesk.Dorvanex.Caching
{
    public class GlobalTempFolderCache : IGlobalObjectCache, IDeepObjectCache
    {
        private readonly DirectoryInfo _directory;
        private readonly HashAlgorithm _hasher;
        private readonly Encoding _encoding;
        private readonly IFormatter _formatter;

        /// <summary>
        /// Sets how long TryOpen and TryDelete keep retrying after I/O errors. When this runs out
        /// the operation gives up quietly: writes are not stored and reads count as misses.
        /// </summary>
        public TimeSpan RetryTimeSpan { get; set; } = TimeSpan.FromMilliseconds(50);

        public GlobalTempFolderCache()
            : this(new DirectoryInfo(Path.Combine(Path.GetTempPath(), "GlobalTempFolderCache")))
        {
        }

        /// <summary>
        /// Reached only through the default constructor or through Create, which rejects a null
        /// directory.
        /// </summary>
        GlobalTempFolderCache(DirectoryInfo directory)
        {
            _directory = directory;
            _hasher = new SHA1Managed();
            _encoding = new UTF8Encoding(false, true);
            _formatter = new BinaryFormatter();
        }

        public static GlobalTempFolderCache Create(DirectoryInfo directory)
        {
            if (directory == null)
            {
                throw new ArgumentNullException(nameof(directory));
            }

            return new GlobalTempFolderCache(directory);
        }

        public DirectoryInfo Directory { get { return _directory; } }

        void EnsureDirectoryExists()
        {
            if (_directory.Exists == false)
            {
                try
                {
                    _directory.Create();
                }
                catch
                {
                    // this is a workaround for a possible race condition with the folder creations: it may have existed
                    if (Directory.Exists == false)
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// A SHA-1 hash is 20 bytes, so every file name is 40 lowercase hex characters whatever the
        /// key's length. Two keys could share a file, which is why readers compare the stored key.
        /// A null key throws from Encoding.UTF8.GetBytes.
        /// </summary>
        FileInfo GetFileFor(string key)
        {
            var hashedKey = new StringBuilder();
            byte[] hash;
            // A HashAlgorithm instance keeps internal state between calls, so concurrent
            // ComputeHash calls on the shared _hasher are serialized here.
            lock (_hasher)
            {
                hash = _hasher.ComputeHash(Encoding.UTF8.GetBytes(key));
            }

            foreach (var b in hash)
            {
                hashedKey.Append(b.ToString("x2"));
            }

            return new FileInfo(Path.Combine(_directory.FullName, hashedKey.ToString()));
        }

        FileStream TryOpen(FileInfo file, FileMode mode, FileAccess access, FileShare share)
        {
            return TryOpen(file, mode, access, share, RetryTimeSpan);
        }

        /// <summary>
        /// Returns null when the file does not exist, or when every attempt fails within retryFor;
        /// callers treat null as a miss or a skipped write. A missing directory is created and the
        /// open is tried again. Other IOExceptions, such as sharing violations while another stream
        /// holds the file, are retried after Thread.Yield. With a zero retryFor exactly one attempt
        /// is made. The two specific catches must stay above the IOException catch, because both
        /// exceptions derive from it.
        /// </summary>
        FileStream TryOpen(FileInfo file, FileMode mode, FileAccess access, FileShare share, TimeSpan retryFor)
        {
            var stopWatch = Stopwatch.StartNew();
            while (true)
            {
                try
                {
                    return file.Open(mode, access, share);
                }
                catch (DirectoryNotFoundException)
                {
                    EnsureDirectoryExists();
                }
                catch (FileNotFoundException)
                {
                    return null;
                }
                catch (IOException)
                {
                }

                if (stopWatch.Elapsed >= retryFor)
                {
                    return null;
                }

                Thread.Yield();
            }
        }

        void TryDelete(FileInfo file)
        {
            TryDelete(file, RetryTimeSpan);
        }

        /// <summary>
        /// A missing file or directory counts as already deleted. With a zero retryFor, as Get
        /// passes, one attempt is made and a locked file is left in place.
        /// </summary>
        void TryDelete(FileInfo file, TimeSpan retryFor)
        {
            var stopWatch = Stopwatch.StartNew();
            while (true)
            {
                try
                {
                    file.Delete();
                    return;
                }
                catch (DirectoryNotFoundException)
                {
                    return;
                }
                catch (FileNotFoundException)
                {
                    return;
                }
                catch (IOException)
                {
                }

                if (stopWatch.Elapsed >= retryFor)
                {
                    return;
                }

                Thread.Yield();
            }
        }

        /// <summary>
        /// Reads bytes up to a zero terminator and decodes them as strict UTF-8. Returns null when
        /// the stream ends first, as with an empty file that was just created, or when the bytes
        /// are not valid UTF-8. The buffer starts at 32 bytes and doubles when full: a 40-byte key
        /// grows it to 64 bytes when the 33rd byte arrives.
        /// </summary>
        string TryReadString(Stream stream)
        {
            var length = 0;
            var buffer = new byte[32];

            while (true)
            {
                var read = stream.ReadByte();
                if (read <= 0)
                {
                    if (read == 0)
                    {
                        try
                        {
                            return _encoding.GetString(buffer, 0, length);
                        }
                        catch (DecoderFallbackException)
                        {
                        }
                    }

                    return null;
                }

                if (buffer.Length == length)
                {
                    var newBuffer = new byte[buffer.Length * 2];
                    Array.Copy(buffer, newBuffer, buffer.Length);
                    buffer = newBuffer;
                }

                buffer[length++] = (byte)read;
            }
        }

        /// <summary>
        /// Writes the strict UTF-8 bytes followed by one zero byte, the layout TryReadString
        /// expects. The strict _encoding throws EncoderFallbackException for a string with unpaired
        /// surrogates.
        /// </summary>
        void WriteString(Stream stream, string value)
        {
            var buffer = _encoding.GetBytes(value);
            stream.Write(buffer, 0, buffer.Length);
            stream.Write(new byte[1], 0, 1); // for null-terminator
        }

        /// <summary>
        /// Parses the round-trip O format. AssumeUniversal together with ToUniversalTime yields a
        /// Utc-kind value, so comparisons against DateTime.UtcNow line up. Unreadable text gives
        /// null, which callers treat as expired.
        /// </summary>
        DateTime? TryReadDateTime(Stream stream)
        {
            var raw = TryReadString(stream);
            if (raw != null)
            {
                if (DateTime.TryParseExact(raw, "O", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out DateTime result))
                {
                    return result.ToUniversalTime();
                }
            }

            return null;
        }

        /// <summary>
        /// Local and unspecified times are converted to UTC first, so the stored text always
        /// carries the Z suffix and reads back as the same instant.
        /// </summary>
        void WriteDateTime(Stream stream, DateTime value)
        {
            string serializedValue;
            if (value.Kind == DateTimeKind.Utc)
            {
                serializedValue = value.ToString("O", CultureInfo.InvariantCulture);
            }
            else
            {
                serializedValue = value.ToUniversalTime().ToString("O", CultureInfo.InvariantCulture);
            }

            WriteString(stream, serializedValue);
        }

        public bool Add(string key, object value, TimeSpan validFor)
        {
            return Add(key, value, DateTime.UtcNow.Add(validFor));
        }

        /// <summary>
        /// Returns false without writing when the file already holds this key with an expiration
        /// later than now, and also when the file cannot be opened within RetryTimeSpan. Otherwise
        /// it overwrites from the start, replacing an expired entry, an entry for another key with
        /// the same hash, or an empty new file.
        /// </summary>
        public bool Add(string key, object value, DateTime expiration)
        {
            var file = GetFileFor(key);
            using (var stream = TryOpen(file, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None))
            {
                if (stream != null)
                {
                    var cachedKey = TryReadString(stream);
                    var cachedValueExpiration = TryReadDateTime(stream);

                    if ((key == cachedKey) && (cachedValueExpiration != null) && (cachedValueExpiration.Value > DateTime.UtcNow))
                    {
                        return false;
                    }
                    else
                    {
                        stream.Seek(0, SeekOrigin.Begin);
                        WriteString(stream, key);
                        WriteDateTime(stream, expiration);
                        _formatter.Serialize(stream, value);
                        // Cuts off leftover bytes when the new entry is shorter than the one it
                        // replaces.
                        stream.SetLength(stream.Position);
                        return true;
                    }
                }
            }

            return false;
        }

        public object AddOrGetExisting(string key, object value, TimeSpan validFor)
        {
            return AddOrGetExisting(key, value, DateTime.UtcNow.Add(validFor));
        }

        /// <summary>
        /// Returns the stored value when the key is live, meaning its expiration is at or after
        /// now. Otherwise it stores the new value and returns null, and it also returns null when
        /// the file cannot be opened.
        /// </summary>
        public object AddOrGetExisting(string key, object value, DateTime expiration)
        {
            var file = GetFileFor(key);
            using (var stream = TryOpen(file, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None))
            {
                if (stream != null)
                {
                    var cachedKey = TryReadString(stream);
                    var cachedValueExpiration = TryReadDateTime(stream);

                    if ((key == cachedKey) && (cachedValueExpiration != null) && (cachedValueExpiration.Value >= DateTime.UtcNow))
                    {
                        return _formatter.Deserialize(stream);
                    }
                    else
                    {
                        stream.Seek(0, SeekOrigin.Begin);
                        WriteString(stream, key);
                        WriteDateTime(stream, expiration);
                        _formatter.Serialize(stream, value);
                        stream.SetLength(stream.Position);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Keys that miss are left out of the result. A key listed twice that hits both times makes
        /// Dictionary.Add throw ArgumentException.
        /// </summary>
        public System.Collections.Generic.IDictionary<string, object> Get(System.Collections.Generic.IEnumerable<string> keys)
        {
            var result = new System.Collections.Generic.Dictionary<string, object>();

            foreach (var key in keys)
            {
                var value = Get(key);
                if (value != null)
                {
                    result.Add(key, value);
                }
            }

            return result;
        }

        /// <summary>
        /// FileShare.Delete lets the expired file below be deleted while this stream still has it
        /// open.
        /// </summary>
        public object Get(string key)
        {
            var file = GetFileFor(key);
            using (var stream = TryOpen(file, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Delete))
            {
                if (stream != null)
                {
                    var cachedKey = TryReadString(stream);
                    // A different stored key means the file belongs to another key with the same
                    // hash, so it is left untouched and the result is a miss.
                    if (key == cachedKey)
                    {
                        var cachedValueExpiration = TryReadDateTime(stream);
                        if ((cachedValueExpiration != null) && (cachedValueExpiration.Value >= DateTime.UtcNow))
                        {
                            return _formatter.Deserialize(stream);
                        }
                        else
                        {
                            // An expired or unparseable entry gets one delete attempt with no
                            // retry. A file locked by another process stays in place and is
                            // checked again on the next read.
                            TryDelete(file, TimeSpan.Zero);
                        }
                    }
                }
            }

            return null;
        }

        public T Get<T>(string key) where T : class
        {
            return Get(key) as T;
        }

        /// <summary>
        /// Returns the value only if the entry is still live, but deletes the file whenever the
        /// stored key matches, expired or not, retrying for RetryTimeSpan.
        /// </summary>
        public object Remove(string key)
        {
            object value = null;

            var file = GetFileFor(key);
            using (var stream = TryOpen(file, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Delete))
            {
                if (stream != null)
                {
                    var cachedKey = TryReadString(stream);
                    if (key == cachedKey)
                    {
                        var cachedValueExpiration = TryReadDateTime(stream);
                        if (cachedValueExpiration != null && cachedValueExpiration.Value >= DateTime.UtcNow)
                        {
                            value = _formatter.Deserialize(stream);
                        }

                        TryDelete(file);
                    }
                }
            }

            return value;
        }

        public void Set(string key, object value, TimeSpan validFor)
        {
            Set(key, value, DateTime.UtcNow.Add(validFor));
        }

        /// <summary>
        /// Overwrites without reading the old header, opening the file write-only and exclusively.
        /// If the file cannot be opened within RetryTimeSpan the value is not stored and no error
        /// is raised.
        /// </summary>
        public void Set(string key, object value, DateTime expiration)
        {
            var file = GetFileFor(key);
            using (var stream = TryOpen(file, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None))
            {
                if (stream != null)
                {
                    WriteString(stream, key);
                    WriteDateTime(stream, expiration);
                    _formatter.Serialize(stream, value);
                    stream.SetLength(stream.Position);
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the hasher is released; file streams are already closed within each operation.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _hasher.Dispose();
            }
        }
    }
}
