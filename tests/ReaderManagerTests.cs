/*
 * Checks that the reader manager reads each image's boot sector and returns the matching NTFS,
 * exFAT, FAT32 or FAT16 reader, each at partition offset 0. A blank 512-byte boot sector and
 * parameters with no boot sector both give null.
 */
using System;
using TORTEZA.FileSystemItems;
using TORTEZA.FileSystemReader;
using TORTEZA.FileSystemReaderManager;
using Xunit;

namespace Tests
{
    public class ReaderManagerTests
    {
        [Fact]
        public void ChoosesTheReaderFromTheBootSector()
        {
            FileSystemReaderManager manager = new FileSystemReaderManager();
            foreach (object[] volume in new[] {
                new object[] { "ntfs", "ntfs.E01", typeof(TORTEZA.NTFSReader.NTFSReader) },
                new object[] { "exfat", "exfat-512.E01", typeof(TORTEZA.EXFATReader.exFATReader) },
                new object[] { "fat", "fat32.E01", typeof(TORTEZA.FAT32Reader.FAT32Reader) },
                new object[] { "fat", "fat16-4.E01", typeof(TORTEZA.FAT16Reader.FAT16Reader) } })
            {
                FileSystemReaderParams parameters = new VolumeImage((string)volume[0], (string)volume[1]).Params(0);
                IFileSystemReader reader = manager.GetFileSystemReader(parameters);
                // IsType demands the exact type, so the FAT32 image must not yield the FAT16
                // reader it derives from.
                Assert.IsType((Type)volume[2], reader);
                Assert.Equal(0, reader.PartitionOffset);
            }
            Assert.Null(manager.GetFileSystemReader(new FileSystemReaderParams { BootSectorBlock = new byte[512] }));
            Assert.Null(manager.GetFileSystemReader(new FileSystemReaderParams()));
        }
    }
}
