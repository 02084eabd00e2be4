using System;

namespace PrinoVex.Storage.Core
{
    /// <summary>
    /// On-disk structures of exFAT.
    /// </summary>
    internal class exFATStructure
    {
        /// <summary>
        /// The boot sector's fields; BytesPerSector and SectorsPerCluster are powers of two given
        /// as their shifts.
        /// </summary>
        internal struct VolumeBootRecord
        {
            public UInt32 JumpBoot;
            public UInt64 FileSystemName;
            public UInt64 PartitionOffset;
            public UInt64 VolumeLength;
            public UInt32 FATOffset;
            public UInt32 FATLength;
            public UInt32 ClusterHeapOffset;
            public UInt32 ClusterCount;
            public UInt32 RootDirectoryFirstCluster;
            public UInt32 VolumeSerialNumber;
            public UInt16 FileSystemRevision;
            public UInt16 VolumeFlags;
            public byte BytesPerSector;
            public byte SectorsPerCluster;
            public byte NumberOfFATS;
            public byte DriveSelect;
            public byte PercentageInUse;
        }
    }
}
