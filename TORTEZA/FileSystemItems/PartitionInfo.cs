using System;

namespace TORTEZA.FileSystemItems
{
    public enum FileSystemType
    {
        UNKNOWN,
        FAT12,
        FAT16,
        FAT32,
        FAT32_LBA,
        EXTENDED,
        EXTENDED_LBA,
        CONFIGURATION,
        DIAGNOSTIC,
        NTFS,
        GPT
    }

    /// <summary>
    /// Binary serialization of this class also needs PartitionId to be serializable, because it is
    /// a field type here.
    /// </summary>
    [Serializable]
    public class PartitionInfo
    {
        /// <summary>
        /// Tests read PartitionIdOrOffset from it and match it against Offset.
        /// </summary>
        public PartitionId PartitionID { get; set; }
        /// <summary>
        /// "Device0", "Device1", … in the order the partitions are found.
        /// </summary>
        public string PartitionLabel { get; set; }
        public string PartitionLabelWMI { get; set; }
        public string PartitionLetter { get; set; }
        /// <summary>
        /// Byte offset of the partition in the image. It is 0 for an image that holds a single bare
        /// volume.
        /// </summary>
        public long Offset { get; set; }
        public long OffsetInSectors { get; set; }
        public long TotalSpace { get; set; }
        public long FreeSpace { get; set; }
        public FileSystemType FileSystemType { get; set; }
        public byte[] BootSector { get; set; }
        public long BytesPerCluster { get; set; }
        public long BytesPerSectors { get; set; }
        public long SectorsPerCluster { get; set; }
        public string DeviceID { get; set; }
        public string DeviceMediaType { get; set; }
        public string DeviceModel { get; set; }
        public long DeviceSize { get; set; }
    }
}
