/*
 * Reads and describes one 76-byte section prefix whose last four bytes are an Adler-32 value over
 * the rest. The type name is looked up in a static table, and NextOffset and SectionSize are read
 * as little-endian longs. Table sections also read their TableSection, so each prefix carries a
 * half-open range of global chunk numbers. The image reader builds prefixes in order, passing the
 * running chunk total in and taking NextChunkIndex back out.
 */
using System.Collections.Generic;
using System.Text;

namespace QUABEVIK.Libewfcs
{
    class SectionPrefix
    {
        internal readonly SectionTypeValue SectionType;
        internal readonly string SegmentName;
        internal readonly long FileOffset;
        internal readonly long NextOffset;
        internal readonly long SectionSize;
        /// <summary>
        /// First global chunk number in this section; together with NextChunkIndex it forms
        /// [ChunkIndex, NextChunkIndex), which is empty for non-table sections.
        /// </summary>
        internal readonly int ChunkIndex;
        internal readonly int NextChunkIndex;
        internal readonly int ChunkCount;
        internal readonly long ChunkTableBaseOffset;

        private static readonly Dictionary<string,SectionTypeValue> sectionTypeLookup;
        /// <summary>
        /// One 76-byte buffer shared by all instances. Each constructor overwrites it, so the
        /// values are copied out before the constructor returns.
        /// </summary>
        private static byte[] tempBytes;

        internal SectionPrefix(
            EWFSegmentFileReader ewfSegmentFileReader,
            string segmentName,
            long fileOffset,
            int previousChunkCount)
        {
            SegmentName = segmentName;
            FileOffset = fileOffset;

            ewfSegmentFileReader.ReadAdler32(segmentName, fileOffset, 76, tempBytes, 0);
            string sectionTypeString = EWFSegmentFileReader.BytesToString(tempBytes, 0, 16);
            SectionTypeValue sectionTypeValue;
            // An unknown type name leaves sectionTypeValue at the enum's default value rather than
            // throwing.
            sectionTypeLookup.TryGetValue(sectionTypeString, out sectionTypeValue);
            SectionType = sectionTypeValue;

            NextOffset = EWFSegmentFileReader.BytesToLong(tempBytes, 16);
            SectionSize = EWFSegmentFileReader.BytesToLong(tempBytes, 24);
            ChunkIndex = previousChunkCount;

            // TableSection reads this object's SegmentName, FileOffset, SectionSize and
            // SectionType, so those must be assigned before this point. For example,
            // previousChunkCount 64 and a table of 64 chunks give ChunkIndex 64 and NextChunkIndex
            // 128.
            if (SectionType == SectionTypeValue.Table)
            {
                TableSection tableSection = new TableSection(ewfSegmentFileReader, this);
                ChunkCount = tableSection.TableChunkCount;
                NextChunkIndex = ChunkIndex + ChunkCount;
                ChunkTableBaseOffset = tableSection.TableBaseOffset;
            }
            else
            {
                NextChunkIndex = ChunkIndex;
                ChunkCount = 0;
                ChunkTableBaseOffset = 0;
            }
        }

        /// <summary>
        /// Used in exception messages to identify the section.
        /// </summary>
        public override string ToString()
        {
            string n = "{0:g}";
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("SectionPrefixType ");
            stringBuilder.Append(SectionType);
            stringBuilder.Append(" of E01 Segment file ");
            stringBuilder.AppendLine(SegmentName);
            stringBuilder.Append("offset ");
            stringBuilder.AppendFormat(n, FileOffset);
            stringBuilder.Append(" size ");
            stringBuilder.AppendFormat(n, SectionSize);
            stringBuilder.Append(" chunk index ");
            stringBuilder.AppendFormat(n, ChunkIndex);
            stringBuilder.Append(" chunk count ");
            stringBuilder.AppendFormat(n, ChunkCount);
            return stringBuilder.ToString();
        }

        static SectionPrefix()
        {
            sectionTypeLookup = new Dictionary<string, SectionTypeValue>
            {
                { "header", SectionTypeValue.Header },
                { "volume", SectionTypeValue.Volume },
                { "table", SectionTypeValue.Table },
                { "next", SectionTypeValue.Next },
                { "done", SectionTypeValue.Done },
                { "header2", SectionTypeValue.Header2 },
                { "disk", SectionTypeValue.Disk },
                { "data", SectionTypeValue.Data },
                { "sectors", SectionTypeValue.Sectors },
                { "table2", SectionTypeValue.Table2 },
                { "ltree", SectionTypeValue.LTree },
                { "digest", SectionTypeValue.Digest },
                { "hash", SectionTypeValue.Hash }
            };
            tempBytes = new byte[76];
        }
    }
}
