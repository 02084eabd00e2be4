/*
 * Reads the volume section's fields from the 1052 bytes that follow the 76-byte section prefix;
 * ReadAdler32 checks the last four of those bytes as an Adler-32 value. SectionSize must be at
 * least 1128, the prefix plus this block. The chunk count, sectors per chunk and bytes per sector
 * are unsigned 32-bit values at offsets 4, 8 and 12. Each is rejected above Int32.MaxValue so that
 * it fits an int. The sector count is a long at offset 16.
 */
using System;
using System.IO;

namespace QUABEVIK.Libewfcs
{
    class VolumeSection
    {
        internal readonly int VolumeChunkCount;
        internal readonly int SectorsPerChunk;
        internal readonly int BytesPerSector;
        internal readonly long SectorCount;

        internal VolumeSection(EWFSegmentFileReader ewfSegmentFileReader, SectionPrefix sectionPrefix)
        {
            string segmentName = sectionPrefix.SegmentName;
            long fileOffset = sectionPrefix.FileOffset;
            long sectionSize = sectionPrefix.SectionSize;

            if (sectionPrefix.SectionType != SectionTypeValue.Volume)
            {
                throw new ApplicationException("Invalid section type");
            }

            if (sectionSize < 1128)
            {
                throw new IOException("Invalid small Volume Section size "
                    + sectionSize + " in section prefix "
                    + sectionPrefix);
            }

            // Section prefix is handled separately
            long sectionVolumeFileOffset = fileOffset + 76;
            int imageSize = 1052;
            byte[] bytes = new byte[imageSize];
            ewfSegmentFileReader.ReadAdler32(
                segmentName,
                sectionVolumeFileOffset,
                imageSize,
                bytes,
                0);
            uint chunkCount = EWFSegmentFileReader.BytesToUInt(bytes, 4);
            if (chunkCount > Int32.MaxValue)
            {
                throw new IOException("Invalid chunk count " + chunkCount
                    + " in section prefix " + sectionPrefix);
            }
            VolumeChunkCount = (int)chunkCount;

            // The image reader multiplies BytesPerSector by SectorsPerChunk to get the chunk size.
            // It does so as longs, since each value can be as large as Int32.MaxValue.
            uint sectorsPerChunk = EWFSegmentFileReader.BytesToUInt(bytes, 8);
            if (sectorsPerChunk > Int32.MaxValue)
            {
                throw new IOException("Invalid sectors per chunk "
                    + sectorsPerChunk + " in section prefix " + sectionPrefix);
            }
            SectorsPerChunk = (int)sectorsPerChunk;

            uint bytesPerSector = EWFSegmentFileReader.BytesToUInt(bytes, 12);
            if (bytesPerSector > Int32.MaxValue)
            {
                throw new IOException("Invalid bytes per sector "
                    + bytesPerSector + " in section prefix " + sectionPrefix);
            }
            BytesPerSector = (int)bytesPerSector;

            SectorCount = EWFSegmentFileReader.BytesToLong(bytes, 16);
        }
    }
}
