/*
 * Reads the header section's text. After checking the section type and size, it inflates the data
 * that follows the 76-byte section prefix into a 65536-byte buffer. It keeps the result as a UTF-8
 * string that ends at the first zero byte.
 */
using System;
using System.IO;

namespace QUABEVIK.Libewfcs
{
    class HeaderSection
    {
        internal readonly string HeaderText;
        internal HeaderSection(EWFSegmentFileReader ewfSegmentFileReader, SectionPrefix sectionPrefix)
        {
            string segmentName = sectionPrefix.SegmentName;
            long fileOffset = sectionPrefix.FileOffset;
            long sectionSize = sectionPrefix.SectionSize;

            if (sectionPrefix.SectionType != SectionTypeValue.Header)
            {
                throw new ApplicationException("Invalid section type");
            }

            if (sectionSize > Int32.MaxValue || sectionSize < 0)
            {
                throw new IOException("Invalid Header Section size: "
                    + sectionSize + " in section prefix "
                    + sectionPrefix.ToString());
            }

            byte[] bytes;
            long sectionHeaderFileOffset = fileOffset + 76;
            // The compressed data runs to the end of the section. A SectionSize under 78 leaves
            // fewer than two bytes, and ReadZlib throws.
            int compressedLength = (int)(sectionSize - 76);
            bytes = new byte[65536];
            int headerLength = ewfSegmentFileReader.ReadZlib(
                segmentName,
                sectionHeaderFileOffset,
                compressedLength,
                bytes,
                0);
            HeaderText = EWFSegmentFileReader.BytesToString(bytes, 0, headerLength);
        }
    }
}
