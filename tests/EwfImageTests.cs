/*
 * Tests the EWF layer directly. EWFImageReader opens a segment set through
 * EWFSegmentFileStreamProvider and reports image size, case properties and missing segments.
 * EWFImageStream exposes the image as a Stream whose bytes must match a .raw file of the same
 * name. Separate tests cover segment naming and OptimizedInflater's handling of good and bad zlib
 * input.
 */
using System;
using System.IO;
using QUABEVIK.Libewfcs;
using QUABEVIK.Libewfcs.StreamService;
using Xunit;

namespace Tests
{
    public class EwfImageTests
    {
        internal static string Data(params string[] parts)
        {
            // Parts are joined as subfolders of a data folder under the test's base directory.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", Path.Combine(parts));
        }

        private static EWFImageReader Open(string name)
        {
            return new EWFImageReader(new EWFSegmentFileStreamProvider(), Data("ewf", name));
        }

        [Fact]
        public void OpensImageWithItsSizeAndCaseData()
        {
            EWFImageReader reader = Open("disk.E01");
            // ImageSize must equal the length of the matching .raw file.
            Assert.Equal(new FileInfo(Data("ewf", "disk.raw")).Length, reader.ImageSize);
            Assert.Empty(reader.missingSegments);
            // Case details are checked only as substrings of the returned text.
            string properties = reader.GetImageProperties();
            foreach (string value in new[] { "Case 7", "Test disk", "Examiner A", "Ev 1", "Some notes" })
            {
                Assert.Contains(value, properties);
            }
            reader.Close();
        }

        [Theory]
        [InlineData("disk")]
        [InlineData("small")]
        public void StreamGivesTheRawBytes(string name)
        {
            byte[] raw = File.ReadAllBytes(Data("ewf", name + ".raw"));
            EWFImageReader reader = Open(name + ".E01");
            EWFImageStream stream = new EWFImageStream(reader);
            Assert.Equal(raw.Length, stream.Length);

            // Odd-sized pieces into a buffer at an offset: they cross chunks, segments and the last chunk.
            byte[] buffer = new byte[7777 + 3];
            // A read of zero fails the assert below, so the loop cannot spin forever.
            for (long position = 0; position < raw.Length; )
            {
                // Writing at index 3 checks that Read honours the buffer offset.
                int read = stream.Read(buffer, 3, 7777);
                Assert.True(read > 0);
                for (int index = 0; index < read; index++)
                {
                    Assert.Equal(raw[position + index], buffer[3 + index]);
                }
                position += read;
                // Position must advance by exactly the count Read returned.
                Assert.Equal(position, stream.Position);
            }

            // A read past the end gives the bytes that exist; at the end it gives none.
            stream.Seek(-100, SeekOrigin.End);
            Assert.Equal(100, stream.Read(buffer, 0, 1000));
            // The last of those 100 bytes is the image's final byte.
            Assert.Equal(raw[raw.Length - 1], buffer[99]);
            Assert.Equal(0, stream.Read(buffer, 0, 1000));
            reader.Close();
        }

        [Fact]
        public void NamesTheSegmentsInOrder()
        {
            EWFSegmentFileStreamProvider provider = new EWFSegmentFileStreamProvider();
            Assert.True(provider.IsValidFirstSegmentName("disk.E01"));
            Assert.False(provider.IsValidFirstSegmentName("disk.E02"));
            // Pairs of current and next name: digits run up to 99 and then roll to AA. Letters
            // then carry into the first extension letter, as EZZ becomes FAA.
            foreach (string[] step in new[] { new[] { "x.E01", "x.E02" }, new[] { "x.E09", "x.E10" }, new[] { "x.E99", "x.EAA" }, new[] { "x.EAZ", "x.EBA" }, new[] { "x.EZZ", "x.FAA" } })
            {
                Assert.Equal(step[1], provider.GetNextSegmentName(step[0]));
            }
        }

        [Fact]
        public void InflaterReportsBadStreams()
        {
            OptimizedInflater inflater = new OptimizedInflater();
            byte[] zlib;
            using (MemoryStream stream = new MemoryStream())
            {
                // 0x78 0x9C is the common zlib header, and DeflateStream writes raw deflate.
                // Header plus deflate body gives zlib input with no trailing checksum.
                stream.Write(new byte[] { 0x78, 0x9C }, 0, 2);
                using (System.IO.Compression.DeflateStream deflate = new System.IO.Compression.DeflateStream(stream, System.IO.Compression.CompressionMode.Compress, true))
                {
                    deflate.Write(new byte[1000], 0, 1000);
                }
                zlib = stream.ToArray();
            }
            // The output starts at index 10 of 1010 bytes, leaving room for exactly 1000.
            Assert.Equal(1000, inflater.GetDecompressedBytes(zlib, zlib.Length, new byte[1010], 10));
            // A 999-byte target is one byte short.
            Assert.Throws<ArgumentOutOfRangeException>(() => inflater.GetDecompressedBytes(zlib, zlib.Length, new byte[999], 0));
            // A wrong header throws FormatException. A valid header followed by a corrupt body
            // throws ApplicationException.
            Assert.Throws<FormatException>(() => inflater.GetDecompressedBytes(new byte[] { 0x12, 0x34, 0 }, 3, new byte[10], 0));
            Assert.Throws<ApplicationException>(() => inflater.GetDecompressedBytes(new byte[] { 0x78, 0x9C, 0xFF, 0xFF, 0xFF }, 5, new byte[10], 0));
        }

        [Fact]
        public void ReportsAMissingSegment()
        {
            // A unique temp folder that receives only the first segment, so disk.E02 is absent.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            File.Copy(Data("ewf", "disk.E01"), Path.Combine(folder, "disk.E01"));

            EWFImageReader reader = new EWFImageReader(new EWFSegmentFileStreamProvider(), Path.Combine(folder, "disk.E01"));
            // The constructor fills missingSegments with the full path of the next segment name.
            Assert.Equal(new[] { Path.Combine(folder, "disk.E02") }, reader.missingSegments);
            reader.Close();
            Directory.Delete(folder, true);
        }
    }
}
