using System;
using System.Text;
using TORTEZA.EXFATReader;
using TORTEZA.FileSystemReader;

namespace TORTEZA.FileSystemReaderManager
{
    /// <summary>
    /// Gives the reader of a volume, chosen from the boot sector in the parameters: MBR type 0x07
    /// covers NTFS and exFAT alike, and a volume at offset 0 has no type at all.
    /// </summary>
    public class FileSystemReaderManager
    {
        /// <returns>the reader, or null when no reader handles the volume</returns>
        public IFileSystemReader GetFileSystemReader(FileSystemReaderParams p_objFSReaderParams)
        {
            try
            {
                byte[] btBootSector = p_objFSReaderParams.BootSectorBlock;
                string strOEMName = Encoding.ASCII.GetString(btBootSector, 3, 8);
                if (strOEMName.StartsWith("NTFS"))
                    return new NTFSReader.NTFSReader(p_objFSReaderParams);
                if (strOEMName == "EXFAT   ")
                    return new EXFATReaderFactory().CreateInstance(p_objFSReaderParams);
                if (Encoding.ASCII.GetString(btBootSector, 82, 5) == "FAT32")
                    return new FAT32Reader.FAT32Reader(p_objFSReaderParams);
                string strFATType = Encoding.ASCII.GetString(btBootSector, 54, 5);
                if (strFATType == "FAT16" || strFATType == "FAT12")
                    return new FAT16Reader.FAT16Reader(p_objFSReaderParams);
            }
            catch (Exception)
            {
            }
            return null;
        }
    }
}
