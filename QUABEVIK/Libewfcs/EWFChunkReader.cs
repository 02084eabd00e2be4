/*
 * Locates and reads one image chunk by its global chunk number. The caller's section list gives
 * each table section a half-open range [ChunkIndex, NextChunkIndex). ReadChunk finds the table
 * section that covers the chunk and asks the chunk table reader for the chunk's start offset and
 * compression flag. It takes the chunk's end from the next table entry, or from the end of the
 * section that encloses the chunk. It then hands that byte range to the segment file reader,
 * either to inflate it or to copy it with a checksum check. The last table section found is
 * cached, so consecutive chunk numbers skip the list scan.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;

namespace QUABEVIK.Libewfcs
{
    class EWFChunkReader
    {
        private readonly EWFSegmentFileReader ewfSegmentFileReader;
        private readonly List<SectionPrefix> sectionPrefixArray;
        /// <summary>
        /// Last section returned by GetChunkIndexedSectionPrefix; it is null until the first
        /// lookup.
        /// </summary>
        private SectionPrefix cachedChunkIndexedSectionPrefix;
        private readonly OptimizedChunkTableReader optimizedChunkTableReader;

        /// <summary>
        /// The list is stored by reference, not copied, so sections the caller adds to it later are
        /// visible here.
        /// </summary>
        internal EWFChunkReader(EWFSegmentFileReader ewfSegmentFileReader, List<SectionPrefix> sectionPrefixArray)
        {
            this.ewfSegmentFileReader = ewfSegmentFileReader;
            this.sectionPrefixArray = sectionPrefixArray;
            this.optimizedChunkTableReader = new OptimizedChunkTableReader(ewfSegmentFileReader);
        }

        /// <summary>
        /// Returns the number of image bytes written to bytes at offset. For compressed chunks this
        /// is the inflated length; otherwise it is the stored size minus the four trailing checksum
        /// bytes.
        /// </summary>
        internal int ReadChunk(int chunkIndex, byte[] bytes, int offset)
        {
            SectionPrefix chunkIndexedSectionPrefix = GetChunkIndexedSectionPrefix(chunkIndex);
            string segmentName = chunkIndexedSectionPrefix.SegmentName;
            long tableBaseOffset = chunkIndexedSectionPrefix.ChunkTableBaseOffset;
            if (tableBaseOffset != 0)
            {
                Trace.TraceInformation("EWFChunkReader.ReadChunk non-zero tableBaseOffset: {0}", tableBaseOffset);
            }

            // Table entries are numbered from zero within each section: chunk 130 in a section
            // whose ChunkIndex is 100 is entry 30.
            int localIndex = chunkIndex - chunkIndexedSectionPrefix.ChunkIndex;
            long chunkStartOffset = this.optimizedChunkTableReader.GetChunkStartOffset(chunkIndexedSectionPrefix, localIndex);

            bool isCompressedChunk = this.optimizedChunkTableReader.IsCompressedChunk(chunkIndexedSectionPrefix, localIndex);
            if (!isCompressedChunk)
            {
                Trace.TraceInformation("EWFChunkReader.ReadChunk: No compression at index {0}", chunkIndex.ToString("G"));
            }

            // Table entries are relative to the section's base offset, so the base is added to
            // both the start and the end.
            long segmentFileOffset = chunkStartOffset + tableBaseOffset;
            long chunkEndOffset = 0;
            // A chunk's size is the gap to the next chunk's start. The last chunk of a table has
            // no following entry, so its end comes from the section that contains its start. With
            // range 100 to 163, chunk 162 uses entry 63, while chunk 163 falls through to
            // GetNextSectionAddress.
            if (chunkIndex + 1 < chunkIndexedSectionPrefix.NextChunkIndex)
            {
                long nextChunkOffset = optimizedChunkTableReader.GetChunkStartOffset(chunkIndexedSectionPrefix, localIndex + 1);
                chunkEndOffset = nextChunkOffset + tableBaseOffset;
            }
            else
            {
                chunkEndOffset = GetNextSectionAddress(segmentName, segmentFileOffset);
            }

            long chunkSize = chunkEndOffset - segmentFileOffset;
            // A negative size, or one above int range, means the offsets are inconsistent, so the
            // read is refused rather than truncated.
            if ((chunkSize > Int32.MaxValue) || (chunkSize < 0))
            {
                throw new IOException("Invalid image chunk size at section " + chunkIndexedSectionPrefix.ToString());
            }

            int imageReadSize = (int)chunkSize;
            if (isCompressedChunk)
            {
                int len = ewfSegmentFileReader.ReadZlib(
                    segmentName,
                    segmentFileOffset,
                    imageReadSize,
                    bytes,
                    offset);
                return len;
            }
            else
            {
                ewfSegmentFileReader.ReadAdler32(
                    segmentName,
                    segmentFileOffset,
                    imageReadSize,
                    bytes,
                    offset);
                // Uncompressed chunks carry a trailing four-byte Adler-32 value that is not image
                // data.
                return imageReadSize - 4;
            }
        }

        /// <summary>
        /// Returns the end of the first section, in list order, that belongs to the same segment
        /// and strictly encloses segmentAddress (FileOffset &lt; address &lt; NextOffset). An
        /// address equal to a section's own start does not match.
        /// </summary>
        private long GetNextSectionAddress(string segmentName, long segmentAddress)
        {
            foreach (SectionPrefix sectionPrefix in sectionPrefixArray)
            {
                if (sectionPrefix.SegmentName == segmentName)
                {
                    if (sectionPrefix.FileOffset < segmentAddress)
                    {
                        if (sectionPrefix.NextOffset > segmentAddress)
                        {
                            return sectionPrefix.NextOffset;
                        }
                    }
                }
            }
            throw new IOException("Section surrounding address " + segmentAddress.ToString("G")
                + " cannot be found.");
        }

        /// <summary>
        /// Finds the table section whose [ChunkIndex, NextChunkIndex) range holds chunkIndex.
        /// Non-table sections have ChunkIndex equal to NextChunkIndex, so their empty range never
        /// matches. A chunk number past the last table throws.
        /// </summary>
        private SectionPrefix GetChunkIndexedSectionPrefix(int chunkIndex)
        {
            if (cachedChunkIndexedSectionPrefix != null)
            {
                if (chunkIndex >= cachedChunkIndexedSectionPrefix.ChunkIndex)
                {
                    if (chunkIndex < cachedChunkIndexedSectionPrefix.NextChunkIndex)
                    {
                        return cachedChunkIndexedSectionPrefix;
                    }
                }
            }

            foreach (SectionPrefix sectionPrefix in sectionPrefixArray)
            {
                if ((chunkIndex >= sectionPrefix.ChunkIndex) && (chunkIndex < sectionPrefix.NextChunkIndex))
                {
                    cachedChunkIndexedSectionPrefix = sectionPrefix;
                    return cachedChunkIndexedSectionPrefix;
                }
            }
            throw new IOException("Section for chunk index " + chunkIndex + " cannot be found.");
        }
    }
}
