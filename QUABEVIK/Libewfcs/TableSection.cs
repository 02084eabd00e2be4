/*
 * Reads the 24-byte table header that follows the section prefix, checksum included. It exposes
 * the chunk count and the base offset that is added to the table's chunk offsets. It rejects
 * prefixes of the wrong type, and prefixes with a SectionSize under 100, which is the 76-byte
 * prefix plus these 24 bytes. The read goes through one static buffer shared by all instances.
 */
using System;
using System.IO;

namespace QUABEVIK.Libewfcs
{
    struct TableSection
    {
        internal readonly int TableChunkCount;
        internal readonly long TableBaseOffset;

        private static byte[] bytes;

        internal TableSection(EWFSegmentFileReader ewfSegmentFileReader, SectionPrefix sectionPrefix)
        {
            string segmentName = sectionPrefix.SegmentName;
            long fileOffset = sectionPrefix.FileOffset;
            long sectionSize = sectionPrefix.SectionSize;

            if (sectionPrefix.SectionType != SectionTypeValue.Table)
            {
                throw new ApplicationException("Invalid section type");
            }

            if (sectionSize < 100)
            {
                throw new IOException("table section chunk count size is too small " +
                    sectionSize + " in section prefix " +
                    sectionPrefix.ToString());
            }

            // Section prefix is handled separately, so skip past the 76-byte header
            long sectionTableFileOffset = fileOffset + 76;
            int imageSize = 24;

            ewfSegmentFileReader.ReadAdler32(
                segmentName,
                sectionTableFileOffset,
                imageSize,
                bytes,
                0);

            // The count is stored as an unsigned 32-bit value at offset 0, and values above
            // Int32.MaxValue are refused. The base offset is the little-endian long at offset 8.
            uint chunkCount = EWFSegmentFileReader.BytesToUInt(bytes, 0);
            if (chunkCount > Int32.MaxValue)
            {
                throw new IOException("Invalid chunk count " + chunkCount +
                    " in section prefix " + sectionPrefix.ToString());
            }
            TableChunkCount = (int)chunkCount;
            TableBaseOffset = EWFSegmentFileReader.BytesToLong(bytes, 8);
        }

        public override String ToString()
        {
            return "TableSection: tableChunkCount: " + TableChunkCount +
                " tableBaseOffset: " + TableBaseOffset;
        }

        static TableSection()
        {
            bytes = new byte[24];
        }
    }
}
