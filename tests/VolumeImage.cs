using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using QUABEVIK.Libewfcs;
using QUABEVIK.Libewfcs.StreamService;
using TORTEZA.FileSystemItems;
using TORTEZA.FileSystemReader;
using Xunit;

namespace Tests
{
    /// <summary>
    /// An E01 test image that answers a reader's eGetBufferEvent as E01Reader does.
    /// </summary>
    internal class VolumeImage
    {
        private readonly EWFImageStream stream;

        internal VolumeImage(params string[] path)
        {
            stream = new EWFImageStream(new EWFImageReader(new EWFSegmentFileStreamProvider(), EwfImageTests.Data(path)));
        }

        internal int GetBuffer(out byte[] buffer, long offset, long size)
        {
            buffer = new byte[size];
            if (offset >= stream.Length)
            {
                return -1;
            }
            stream.Seek(offset, SeekOrigin.Begin);
            return stream.Read(buffer, 0, (int)size);
        }

        internal FileSystemReaderParams Params(long partitionOffset)
        {
            byte[] bootSector;
            GetBuffer(out bootSector, partitionOffset, 512);
            PartitionInfo partition = new PartitionInfo
            {
                Offset = partitionOffset,
                PartitionLabel = "Device0",
                PartitionID = new PartitionId { PartitionIdOrOffset = partitionOffset, ReaderId = "image reader" }
            };
            return new FileSystemReaderParams { BootSectorBlock = bootSector, PartitionInfo = partition, ReaderID = "image reader" };
        }

        /// <summary>
        /// Wires the reader to this image and the lists, and scans the volume, *.bin being the
        /// extension of the files to extract.
        /// </summary>
        internal T Scan<T>(T reader, List<SysFile> files, List<SysFolder> folders) where T : IFileSystemReader
        {
            reader.eGetBufferEvent += GetBuffer;
            reader.eFileFoundEvent += files.Add;
            if (folders != null)
            {
                reader.eFolderFoundEvent += folders.Add;
            }
            Assert.True(reader.NormalScan(new FSReaderScanParams { ScanFilter = new SCAN_FILTER { ALL = true }, ReaderDetails = new List<ReaderDetails> { new ReaderDetails { strReaderName = "test", strFileExtension = "*.bin", Ftype = FileType.File } } }));
            return reader;
        }

        internal static SysFile Named(List<SysFile> files, string name)
        {
            return files.Single(file => file.Name == name);
        }

        /// <summary>
        /// The bytes the image scripts write: byte i of a file with seed s is (i + i / 251 + s) &amp; 255.
        /// </summary>
        internal static byte[] Pattern(int seed, int size)
        {
            byte[] bytes = new byte[size];
            for (int i = 0; i < size; i++)
            {
                bytes[i] = (byte)((i + i / 251 + seed) & 255);
            }
            return bytes;
        }
    }
}
