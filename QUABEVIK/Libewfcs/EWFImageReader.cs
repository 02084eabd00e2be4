/*
 * Exposes an EWF image that is split over segment files as one flat byte range. The constructor
 * checks the first segment name and walks the section prefixes from segment to segment into one
 * ordered list, which it shares with the chunk reader. It then takes the chunk size from the first
 * volume section, sizes the decompression buffers to it, and derives the image size by reading the
 * last chunk. ReadImageBytes maps an image address to chunk numbers and copies chunk data out,
 * using a scratch buffer only for partial chunks. Header text is decoded only when properties are
 * requested.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace QUABEVIK.Libewfcs
{
    public class EWFImageReader
    {
        public const string VersionDate = "20111209";
        private IEWFSegmentStreamProvider ewfSegmentStreamProvider;
        private EWFSegmentFileReader ewfSegmentFileReader;
        private EWFChunkReader ewfChunkReader;
        private string firstSegmentname;
        private List<SectionPrefix> sectionPrefixArray;
        public readonly int ChunkSize;
        public readonly long ImageSize;
        /// <summary>
        /// Scratch buffer for chunks that are copied only in part; it is resized to ChunkSize once
        /// that is known.
        /// </summary>
        private byte[] tempBytes;
        /// <summary>
        /// Names of segment files reported missing while sections were loading.
        /// </summary>
        public List<string> missingSegments;
        /// <summary>
        /// Forwards to the segment file reader. When set, chunk and section reads skip reading and
        /// comparing the stored Adler-32 value.
        /// </summary>
        public bool DisableAdler32Validation
        {
            get {
                return ewfSegmentFileReader.DisableAdler32Validation; }
            set {
                ewfSegmentFileReader.DisableAdler32Validation = value; }
        }

        public EWFImageReader(IEWFSegmentStreamProvider ewfSegmentStreamProvider, string segmentName)
        {
            sectionPrefixArray = new List<SectionPrefix>();
            tempBytes = new byte[32768];
            missingSegments = new List<string>();

            this.ewfSegmentStreamProvider = ewfSegmentStreamProvider;
            ewfSegmentFileReader = new EWFSegmentFileReader(ewfSegmentStreamProvider);
            ewfChunkReader = new EWFChunkReader(ewfSegmentFileReader, sectionPrefixArray);

            if (!ewfSegmentStreamProvider.IsValidFirstSegmentName(segmentName))
            {
                throw new IOException("Invalid first EWF segment file name: " + segmentName);
            }

            firstSegmentname = segmentName;
            // Fills sectionPrefixArray in place; the chunk reader created above holds the same
            // list, so it sees these entries.
            LoadSectionPrefixArray();

            // Get ChunkSize and ImageSize after LoadSectionPrefixArray
            ChunkSize = ReadChunkSize();
            tempBytes = new byte[ChunkSize];
            // This must run before ReadImageSize, which may inflate the last chunk: the
            // compressed-input buffer has to hold a whole stored chunk.
            ewfSegmentFileReader.SetCacheSize(ChunkSize);

            ImageSize = ReadImageSize();
        }

        /// <summary>
        /// Copies up to count bytes, starting at imageAddress, into buffer at offset, and returns
        /// how many were copied; the result is less than count when the image ends first. Example
        /// with ChunkSize 32768, imageAddress 40000 and count 50000: chunk 1 is read from offset
        /// 7232, giving 25536 bytes. The loop then reaches chunk 2, where 25536 + 32768 exceeds
        /// 50000, so that chunk goes through tempBytes and only 24464 bytes are copied, 50000 in
        /// total.
        /// </summary>
        public int ReadImageBytes(long imageAddress, byte[] buffer, int offset, int count)
        {
            int numBytesRead = 0;
            int firstChunkOffset = (int)(imageAddress % ChunkSize);
            int len;
            // 1. Get first chunk bytes, if we have to start in the middle
            if (firstChunkOffset != 0)
            {
                int chunkNumber = (int)(imageAddress / ChunkSize);
                int chunkLength = ewfChunkReader.ReadChunk(chunkNumber, tempBytes, 0);

                // Copies from firstChunkOffset to the chunk's actual end, capped at count.
                len = chunkLength - firstChunkOffset;
                len = (len > count) ? count : len;
                Array.Copy(tempBytes, firstChunkOffset, buffer, offset, len);
                numBytesRead = len;
            }

            // 2. iterate over full chunks
            while ((numBytesRead < count) && (imageAddress + numBytesRead < ImageSize))
            {
                // After step 1 the read position is chunk-aligned, so each pass starts at the
                // beginning of a chunk. The ImageSize check stops at the end of the image even
                // when count is larger.
                int chunkNumber = (int)((imageAddress + numBytesRead) / ChunkSize);

                // 2.2 Must adjust expected length when remaining(count-numBytes)
                // bytes are less than chunkLength
                if (numBytesRead + ChunkSize > count)
                {
                    int actualChunkLength = ewfChunkReader.ReadChunk(chunkNumber, tempBytes, 0);

                    int adjustedChunkLength = count - numBytesRead;
                    len = (adjustedChunkLength > actualChunkLength ) ? actualChunkLength : adjustedChunkLength;
                    Array.Copy(tempBytes, 0, buffer, offset + numBytesRead, len);

                    numBytesRead += len;
                }
                else
                {
                    // Here count minus numBytesRead is at least ChunkSize, so the chunk goes
                    // straight into the caller's buffer without the scratch copy.
                    int chunkLength = ewfChunkReader.ReadChunk(chunkNumber, buffer, offset + numBytesRead);
                    numBytesRead += chunkLength;
                }
            }

            return numBytesRead;
        }

        public void Close()
        {
            ewfSegmentStreamProvider.Close();
        }

        /// <summary>
        /// Follows the chain of section prefixes. Each prefix's NextOffset gives the next prefix in
        /// the same segment, a next section switches to the following segment at offset 13, and a
        /// done section ends the walk. Chunk numbering runs on across segments through
        /// previousChunkCount. A missing segment is recorded and stops the walk. Any other
        /// exception is swallowed, so the list keeps whatever was read before the failure.
        /// </summary>
        private void LoadSectionPrefixArray()
        {
            string segmentName = firstSegmentname;
            long fileOffset = 13;
            int previousChunkCount = 0;

            try
            {
                while (true)
                {
                    try
                    {
                        SectionPrefix sectionPrefix = new SectionPrefix(
                            ewfSegmentFileReader,
                            segmentName,
                            fileOffset,
                            previousChunkCount);

                        sectionPrefixArray.Add(sectionPrefix);
                        fileOffset = sectionPrefix.NextOffset;
                        // Running chunk total: table sections advance it by their chunk count, and
                        // other sections leave it unchanged.
                        previousChunkCount = sectionPrefix.NextChunkIndex;

                        if (sectionPrefix.SectionType == SectionTypeValue.Next)
                        {
                            segmentName = ewfSegmentStreamProvider.GetNextSegmentName(segmentName);
                            fileOffset = 13;
                        }

                        if (sectionPrefix.SectionType == SectionTypeValue.Done)
                        {
                            break;
                        }
                    }
                    catch (FileNotFoundException fileNotFoundException)
                    {
                        // Records the first single- or double-quoted text in the exception message
                        // as the missing file name.
                        missingSegments.Add(Regex.Match(fileNotFoundException.Message, "[\"']([^\"']*)[\"']").Groups[1].Value);
                        segmentName = ewfSegmentStreamProvider.GetNextSegmentName(segmentName);
                        fileOffset = 13;
                        break;
                    }
                }
            }
            catch (Exception) {} // end of valid segments will throw an exception
        }

        /// <summary>
        /// Chunk size is BytesPerSector times SectorsPerChunk from the first volume section; for
        /// example, 512 bytes by 64 sectors gives 32768. The product is computed as a long, so
        /// large values are rejected instead of wrapping. Without a volume section, 32768 is used.
        /// </summary>
        private int ReadChunkSize()
        {
            int chunkSize;
            SectionPrefix volumeSectionPrefix = GetFirstTypedSectionPrefix(SectionTypeValue.Volume);
            if (volumeSectionPrefix != null)
            {
                VolumeSection volumeSection = new VolumeSection(ewfSegmentFileReader, volumeSectionPrefix);
                long volumeChunkSize = (long)volumeSection.BytesPerSector * volumeSection.SectorsPerChunk;
                if ((volumeChunkSize <= 0) || (volumeChunkSize > Int32.MaxValue))
                {
                    throw new IOException("Invalid chunk size " + volumeChunkSize
                        + " in section prefix " + volumeSectionPrefix);
                }
                chunkSize = (int)volumeChunkSize;
                Trace.TraceInformation("EWFImageReader.ReadChunkSize Chunk size: {0}", chunkSize);
            }
            else
            {
                chunkSize = 32768;
                Trace.TraceInformation("EWFImageReader.ReadChunkSize: This media image has no Volume Section.");
            }
            return chunkSize;
        }

        /// <summary>
        /// The last section's NextChunkIndex equals the total chunk count, because each table
        /// continues the numbering from the one before. All chunks but the last are taken as full,
        /// so the size is lastChunkIndex times ChunkSize plus the last chunk's real length. For
        /// example, 1000 chunks of 32768 with a 4096-byte final chunk give 999 * 32768 + 4096 =
        /// 32739328. If no chunks were counted, the method throws.
        /// </summary>
        private long ReadImageSize()
        {
            if (sectionPrefixArray.Count == 0)
            {
                throw new IOException("No Section Prefix entries.");
            }
            SectionPrefix lastSectionPrefix = sectionPrefixArray[sectionPrefixArray.Count - 1];
            int lastChunkIndex = lastSectionPrefix.NextChunkIndex - 1;

            if (lastChunkIndex == -1)
            {
                throw new IOException("No image chunks.");
            }

            int lastChunkLength = ewfChunkReader.ReadChunk(
                lastChunkIndex,
                tempBytes,
                0);
            // The cast to long comes before the multiplication, so the product does not overflow
            // int.
            long imageSize = (lastChunkIndex * (long)ChunkSize) + lastChunkLength;
            Trace.TraceInformation(
                "EWFImageReader.ReadImageSize: lastChunkIndex: {0}, ChunkSize: {1}, last chunk length: {2}, final size: {3}",
                lastChunkIndex, ChunkSize, lastChunkLength, imageSize);
            return imageSize;
        }

        /// <summary>
        /// Builds a text report of the first segment name, the image size, the chunk size and the
        /// decoded header text. This is the only caller of ReadHeaderInformation, so header
        /// sections are read only here.
        /// </summary>
        public string GetImageProperties()
        {
            StringBuilder imageProperties = new StringBuilder();
            string n = "{0:g}";

            imageProperties.Append("EWF segment file name: ");
            imageProperties.Append(firstSegmentname);
            imageProperties.Append("\n");

            imageProperties.Append("Image size: ");
            imageProperties.AppendFormat(n, ImageSize);
            imageProperties.Append("\n");

            imageProperties.Append("Chunk size: " + ChunkSize.ToString("g"));
            imageProperties.Append("\n");

            imageProperties.Append("Volume header information:\n");
            imageProperties.Append(ReadHeaderInformation());

            return imageProperties.ToString();
        }

        private string ReadHeaderInformation()
        {
            SectionPrefix firstHeaderSectionPrefix = GetFirstTypedSectionPrefix(SectionTypeValue.Header);
            if (firstHeaderSectionPrefix != null)
            {
                HeaderSection headerSection = new HeaderSection(ewfSegmentFileReader, firstHeaderSectionPrefix);
                return headerSection.HeaderText;
            }
            else
            {
                Trace.TraceInformation("EWFImageReader.ReadHeaderInformation: This media image has no Header Section.");
                return "This media image has no Header Section.";
            }
        }

        /// <summary>
        /// Returns the first section of the given type in list order, or null if there is none.
        /// </summary>
        private SectionPrefix GetFirstTypedSectionPrefix(SectionTypeValue sectionType)
        {
            foreach (SectionPrefix sectionPrefix in sectionPrefixArray)
            {
                if (sectionPrefix.SectionType == sectionType)
                {
                    return sectionPrefix;
                }
            }
            return null;
        }
    }
}
