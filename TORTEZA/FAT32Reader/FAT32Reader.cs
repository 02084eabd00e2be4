using TORTEZA.FileSystemReader;

namespace TORTEZA.FAT32Reader
{
    /// <summary>
    /// The reader for FAT32 partitions. FAT16Reader's FAT code reads them as their boot sector
    /// tells it: 4-byte FAT entries, sectors per FAT at 36 and a root directory that is a cluster
    /// chain from the cluster at 44.
    /// </summary>
    public class FAT32Reader : TORTEZA.FAT16Reader.FAT16Reader
    {
        public FAT32Reader()
        {
        }

        public FAT32Reader(FileSystemReaderParams p_objFSReaderParams)
            : base(p_objFSReaderParams)
        {
        }
    }
}
