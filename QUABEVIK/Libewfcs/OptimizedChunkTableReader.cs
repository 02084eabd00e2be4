namespace QUABEVIK.Libewfcs
{
    // Reads the entries of a table section: entry i is the little-endian UInt32 after the
    // 76-byte section descriptor and the 24-byte table header; its high bit marks a compressed chunk.
    class OptimizedChunkTableReader
    {
        private readonly EWFSegmentFileReader ewfSegmentFileReader;
        private SectionPrefix cachedSectionPrefix;
        private byte[] cachedTable;

        internal OptimizedChunkTableReader(EWFSegmentFileReader ewfSegmentFileReader)
        {
            this.ewfSegmentFileReader = ewfSegmentFileReader;
        }

        internal long GetChunkStartOffset(SectionPrefix sectionPrefix, int index)
        {
            return GetEntry(sectionPrefix, index) & 0x7FFFFFFF;
        }

        internal bool IsCompressedChunk(SectionPrefix sectionPrefix, int index)
        {
            return (GetEntry(sectionPrefix, index) & 0x80000000) != 0;
        }

        private uint GetEntry(SectionPrefix sectionPrefix, int index)
        {
            if (cachedSectionPrefix != sectionPrefix)
            {
                cachedTable = new byte[sectionPrefix.ChunkCount * 4];
                ewfSegmentFileReader.ReadRaw(sectionPrefix.SegmentName, sectionPrefix.FileOffset + 76 + 24,
                    cachedTable.Length, cachedTable, 0);
                cachedSectionPrefix = sectionPrefix;
            }
            return EWFSegmentFileReader.BytesToUInt(cachedTable, index * 4);
        }
    }
}
