/*
 * Performs the byte-level reads from segment files. Each read resolves a segment name to a stream
 * through the provider, seeks, and reads a fixed count. ReadAdler32 also checks the data against a
 * stored Adler-32 value that follows it. ReadZlib reads a compressed run into an internal buffer
 * and inflates it into the caller's array. The static helpers decode little-endian integers and
 * zero-terminated UTF-8 strings from these byte arrays. Every ReadZlib call reuses the
 * compressed-input buffer, which SetCacheSize resizes.
 */
using System;
using System.IO;
using System.Text;

namespace QUABEVIK.Libewfcs
{
    class EWFSegmentFileReader
    {
        private readonly IEWFSegmentStreamProvider ewfSegmentStreamProvider;
        internal bool DisableAdler32Validation;
        private OptimizedInflater optimizedInflater;
        /// <summary>
        /// Input buffer for ReadZlib; its length caps the compressed size that can be read.
        /// </summary>
        private byte[] compressedBytes;
        /// <summary>
        /// Holds the stored checksum during ReadAdler32.
        /// </summary>
        private byte[] fourByteBuffer;

        internal EWFSegmentFileReader(IEWFSegmentStreamProvider ewfSegmentStreamProvider)
        {
            this.ewfSegmentStreamProvider = ewfSegmentStreamProvider;
            optimizedInflater = new OptimizedInflater();
            compressedBytes = new byte[32768];
            fourByteBuffer = new byte[4];
        }

        /// <summary>
        /// Reads exactly imageReadSize bytes, or throws EWFIOException carrying the segment, the
        /// offset and whatever bytes did arrive. A single Read call is made, and any shorter result
        /// counts as an error.
        /// </summary>
        internal void ReadRaw(
            string segmentName,
            long segmentFileOffset,
            int imageReadSize,
            byte[] bytes,
            int offset)
        {
            Stream stream = ewfSegmentStreamProvider.GetStream(segmentName);
            stream.Seek(segmentFileOffset, SeekOrigin.Begin);
            int read = stream.Read(bytes, offset, imageReadSize);
            if (read != imageReadSize)
            {
                throw new EWFIOException("Segment File EOF read error: expected " + imageReadSize + " bytes but read "
                    + read + " bytes",
                    segmentName,
                    segmentFileOffset,
                    bytes,
                    offset,
                    read);

            }
        }

        /// <summary>
        /// Call this with the chunk size before any chunk is inflated; replacing the buffer
        /// discards its previous contents.
        /// </summary>
        internal void SetCacheSize(int cacheSize)
        {
            compressedBytes = new byte[cacheSize];
            optimizedInflater.SetCacheSize(cacheSize);
        }

        // imageReadSize includes 4 checksum bytes
        internal void ReadAdler32(
            string segmentName,
            long segmentFileOffset,
            int imageReadSize,
            byte[] bytes,
            int offset)
        {
            // Below four bytes there is no room for the checksum; the exception carries no data
            // bytes.
            if (imageReadSize < 4)
            {
                throw new EWFIOException("Invalid minimum bytes for ReadAdler32: " + imageReadSize,
                    segmentName,
                    segmentFileOffset,
                    bytes,
                    0,
                    0);
            }
            int uncompressedDataLength = imageReadSize - 4;
            // 1. Read data bytes that precede the four checksum bytes
            ReadRaw(segmentName, segmentFileOffset, uncompressedDataLength, bytes, offset);

            // 2. Verify EWF checksum
            if (!DisableAdler32Validation)
            {
                // The checksum covers only the data bytes; the stored value is read from just
                // after them as a little-endian uint.
                uint calculatedAdler32Checksum = GetAdler32Checksum(bytes, offset, uncompressedDataLength);
                long segmentFileOffset2 = segmentFileOffset + uncompressedDataLength;
                ReadRaw(segmentName, segmentFileOffset2, 4, fourByteBuffer, 0);
                uint expectedAdler32Checksum = BytesToUInt(fourByteBuffer, 0);
                if (calculatedAdler32Checksum != expectedAdler32Checksum)
                {
                    throw new EWFIOException("Invalid Adler32 checksum: Calculated value " + calculatedAdler32Checksum.ToString("x") +
                        " is not equal to expected value " + expectedAdler32Checksum.ToString("x") + ".",
                        segmentName,
                        segmentFileOffset,
                        bytes,
                        offset,
                        uncompressedDataLength);
                }
            }
        }

        /// <summary>
        /// Adler-32 over count bytes: s1 is 1 plus the sum of the bytes, and s2 is the sum of the
        /// running s1 values, both modulo 65521, packed as s2 &lt;&lt; 16 | s1. For the single byte
        /// 0x61, the 16-byte loop is skipped because stop is -15. The tail loop then gives s1 = s2
        /// = 98, and the result is 0x00620062.
        /// </summary>
        private uint GetAdler32Checksum(byte[] bytes, int offset, int count)
        {
            uint s1 = 1;
            uint s2 = 0;

            int stop = count - 16;
            int index;
            // Consumes 16 bytes per pass while at least 16 remain; the tail loop below takes the
            // rest.
            for (index = offset; index <= (offset + stop); index += 16)
            {
                s1 += bytes[index]; s2 += s1;
                s1 += bytes[index + 1]; s2 += s1;
                s1 += bytes[index + 2]; s2 += s1;
                s1 += bytes[index + 3]; s2 += s1;
                s1 += bytes[index + 4]; s2 += s1;
                s1 += bytes[index + 5]; s2 += s1;
                s1 += bytes[index + 6]; s2 += s1;
                s1 += bytes[index + 7]; s2 += s1;
                s1 += bytes[index + 8]; s2 += s1;
                s1 += bytes[index + 9]; s2 += s1;
                s1 += bytes[index + 10]; s2 += s1;
                s1 += bytes[index + 11]; s2 += s1;
                s1 += bytes[index + 12]; s2 += s1;
                s1 += bytes[index + 13]; s2 += s1;
                s1 += bytes[index + 14]; s2 += s1;
                s1 += bytes[index + 15]; s2 += s1;

                // Reduces both sums partway through whenever bits 4 to 11 of index are all zero,
                // cutting the uint accumulators back before the final modulo.
                if ((index & 0xff0) == 0)
                {
                    s1 %= 65521;
                    s2 %= 65521;
                }
            }
            for (; index < (offset + count); ++index)
            {
                s1 += bytes[index];
                s2 += s1;
            }
            s1 %= 65521;
            s2 %= 65521;

            uint calculatedAdler32Checksum = (s2 << 16) | s1;

            return calculatedAdler32Checksum;
        }

        /// <summary>
        /// Returns the inflated length written to bytes at offset. The compressed run must be at
        /// least two bytes long and must fit in compressedBytes. Exceptions of the three types
        /// caught below become EWFIOException with the compressed input attached; other exception
        /// types pass through unchanged.
        /// </summary>
        internal int ReadZlib(string segmentName, long segmentFileOffset, int imageReadSize, byte[] bytes, int offset)
        {
            if (imageReadSize < 2)
            {
                throw new EWFIOException("Invalid minimum bytes for ReadZlib: " + imageReadSize,
                    segmentName,
                    segmentFileOffset,
                    bytes,
                    0,
                    0);
            }

            // 1. Read raw compressed bytes
            ReadRaw(segmentName, segmentFileOffset, imageReadSize, compressedBytes, 0);

            // 2. Uncompress
            int uncompressedDataLength;
            try
            {
                uncompressedDataLength = optimizedInflater.GetDecompressedBytes(compressedBytes, imageReadSize, bytes, offset);
            }
            catch (ArgumentOutOfRangeException)
            {
                throw new EWFIOException("Invalid decompression buffer for compressed bytes: " + imageReadSize,
                    segmentName,
                    segmentFileOffset,
                    compressedBytes,
                                          0,
                    imageReadSize);
            }
            catch (FormatException)
            {
                throw new EWFIOException ("Invalid zlib format: " + imageReadSize,
                    segmentName,
                    segmentFileOffset,
                    compressedBytes,
                                          0,
                    imageReadSize);
            }
            catch (ApplicationException)
            {
                throw new EWFIOException("Inflater error",
                    segmentName,
                    segmentFileOffset,
                    compressedBytes,
                    0,
                    imageReadSize);
            }

            return uncompressedDataLength;
        }

        /// <summary>
        /// Little-endian: byte 0 is the least significant, so 01 02 00 00 00 00 00 00 gives 513.
        /// </summary>
        internal static long BytesToLong(byte[] bytes, int arrayOffset)
        {
            long c =
                (long)bytes[arrayOffset] +
                ((long)bytes[arrayOffset + 1] << 8) +
                ((long)bytes[arrayOffset + 2] << 16) +
                ((long)bytes[arrayOffset + 3] << 24) +
                ((long)bytes[arrayOffset + 4] << 32) +
                ((long)bytes[arrayOffset + 5] << 40) +
                ((long)bytes[arrayOffset + 6] << 48) +
                ((long)bytes[arrayOffset + 7] << 56);

            return c;
        }

        /// <summary>
        /// Little-endian 32-bit read, used for stored checksums and counts.
        /// </summary>
        internal static uint BytesToUInt(byte[] bytes, int arrayOffset)
        {
            uint u =
                (uint)bytes[arrayOffset] +
                ((uint)bytes[arrayOffset + 1] << 8) +
                ((uint)bytes[arrayOffset + 2] << 16) +
                ((uint)bytes[arrayOffset + 3] << 24);

            return u;
        }

        /// <summary>
        /// Decodes up to length bytes as UTF-8, stopping before the first zero byte. A 16-byte
        /// field holding "table" followed by zero padding yields "table".
        /// </summary>
        internal static string BytesToString(byte[] bytes, int arrayOffset, int length)
        {
            int index;
            for (index = 0; index < length; index++)
            {
                if (bytes[arrayOffset + index] == 0)
                {
                    break;
                }
            }
            return System.Text.Encoding.UTF8.GetString(bytes, arrayOffset, index);
        }
    }
}
