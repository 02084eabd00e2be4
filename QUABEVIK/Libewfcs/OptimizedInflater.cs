using System;
using System.IO;
using System.IO.Compression;

namespace QUABEVIK.Libewfcs
{
    class OptimizedInflater
    {
        private byte[] cache;

        internal OptimizedInflater()
        {
            cache = new byte[32768];
        }

        internal void SetCacheSize(int cacheSize)
        {
            cache = new byte[cacheSize];
        }

        // Inflates the zlib stream in the first length bytes of compressed into output at offset
        // and returns the inflated length.
        internal int GetDecompressedBytes(byte[] compressed, int length, byte[] output, int offset)
        {
            if ((compressed[0] & 0x0F) != 8 || ((compressed[0] << 8) | compressed[1]) % 31 != 0)
            {
                throw new FormatException("Invalid zlib header");
            }

            int inflatedLength = 0;
            try
            {
                using (DeflateStream inflater = new DeflateStream(new MemoryStream(compressed, 2, length - 2), CompressionMode.Decompress))
                {
                    int read;
                    while ((read = inflater.Read(output, offset + inflatedLength, output.Length - offset - inflatedLength)) > 0)
                    {
                        inflatedLength += read;
                    }
                    // The output is full: anything still left in the stream doesn't fit.
                    if (inflater.Read(cache, 0, cache.Length) > 0)
                    {
                        throw new ArgumentOutOfRangeException("output", "The inflated bytes don't fit the output buffer.");
                    }
                }
            }
            // Mono's DeflateStream reports corrupt data as an IOException, .NET's as InvalidDataException.
            catch (Exception exception) when (exception is InvalidDataException || exception is IOException)
            {
                throw new ApplicationException("Inflating failed", exception);
            }
            return inflatedLength;
        }
    }
}
