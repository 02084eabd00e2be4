/*
 * Tests the exFAT file-system reader on its own, with VolumeImage opening an exFAT E01 test image.
 * Its Params builds FileSystemReaderParams for the volume at a given offset, and its GetBuffer
 * serves the reader's eGetBufferEvent. The images hold the volume at offset 0 or as a partition at
 * 1 MiB, with 512-byte or 4 KiB clusters. The tests cover the normal and formatted scans,
 * browsing, reads crossing clusters, saving, a corrupted timestamp, cluster size from the boot
 * sector, and StopScan.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using TORTEZA.EXFATReader;
using TORTEZA.FileSystemItems;
using TORTEZA.FileSystemReader;
using Xunit;

namespace Tests
{
    public class ExFatReaderTests
    {
        /// <summary>
        /// Offset 0 selects the whole-volume image and any other offset the "-part" image, so the
        /// offset must match the image that holds it.
        /// </summary>
        private static IFileSystemReader Scan(string image, long offset, List<SysFile> files, List<SysFolder> folders = null)
        {
            VolumeImage volume = new VolumeImage("exfat", image + (offset == 0 ? ".E01" : "-part.E01"));
            return volume.Scan(new EXFATReaderFactory().CreateInstance(volume.Params(offset)), files, folders);
        }

        [Theory]
        [InlineData("exfat-4k", 0, 4096)]
        [InlineData("exfat-512", 1048576, 512)]
        public void ScanRaisesEveryFolderAndFileOnce(string image, long offset, int clusterSize)
        {
            List<SysFile> files = new List<SysFile>();
            List<SysFolder> folders = new List<SysFolder>();
            Scan(image, offset, files, folders);

            Assert.Equal(new[] { "Deeper", "Many", "Orphan", "Root-Folder", "Sub" }, folders.Select(folder => folder.Name).OrderBy(name => name));
            Assert.Equal(5, folders.Select(folder => folder.FolderID.FolderNodeNumber).Distinct().Count());
            // The Many folder's file count grows with cluster size. For 4096 it is 4096/96 + 2 =
            // 44; for 512 it is 512/96 + 2 = 7.
            int many = clusterSize / 96 + 2;
            // Eight files sit outside Many, and file node numbers are unique across all of them.
            Assert.Equal(8 + many, files.Count);
            Assert.Equal(8 + many, files.Select(file => file.FileID.FileNodeNumber).Distinct().Count());
            Assert.Equal(many, files.Count(file => file.Name.StartsWith("many ")));
            Assert.Contains(files, file => file.Name == "A long file name that takes three name entries.txt");

            SysFile deep = VolumeImage.Named(files, "deep.txt");
            SysFolder deeper = folders.Single(folder => folder.Name == "Deeper");
            // deep.txt's parent is Deeper, and Deeper's parent is Sub, matched by
            // FolderNodeNumber.
            Assert.Equal(deeper.FolderID.FolderNodeNumber, deep.FileID.ParentFolderID.FolderNodeNumber);
            Assert.Equal(folders.Single(folder => folder.Name == "Sub").FolderID.FolderNodeNumber, deeper.ParentFolderID);
            // FilePath is an array. Its one entry starts at the partition name, with no leading
            // backslash.
            Assert.Equal(new[] { @"Device0\Root-Folder\Sub\Deeper\deep.txt" }, deep.FilePath);
            Assert.Equal(16, deep.ActualSize);
            Assert.Equal(0, VolumeImage.Named(files, "empty.txt").ActualSize);
            Assert.Equal(new DateTime(2026, 5, 17, 10, 30, 8), deep.Created);
            // Deleted files are still raised, flagged by Deleted.
            Assert.True(VolumeImage.Named(files, "gone.txt").Deleted);
            Assert.False(VolumeImage.Named(files, "frag.bin").Deleted);
        }

        [Fact]
        public void GivesAFoldersObjectsTheRootFilesAndFileNodes()
        {
            List<SysFile> files = new List<SysFile>();
            List<SysFolder> folders = new List<SysFolder>();
            IFileSystemReader reader = Scan("exfat-512", 0, files, folders);
            object[] sub = reader.GetFolderObjects(folders.Single(folder => folder.Name == "Sub").FolderID);
            // Items come back mixed as SysFile or SysFolder, direct children only.
            Assert.Equal(new[] { "Deeper", "inner.bin" }, sub.Select(item => item is SysFile ? ((SysFile)item).Name : ((SysFolder)item).Name).OrderBy(name => name));
            // On the 512-byte image, Many holds 512/96 + 2 = 7 files.
            Assert.Equal(7, reader.GetFolderObjects(folders.Single(folder => folder.Name == "Many").FolderID).Length);
            // Root-level files only, including the deleted gone.txt, and no folders.
            Assert.Equal(new[] { "A long file name that takes three name entries.txt", "contig.bin", "empty.txt", "frag.bin", "gone.txt", "hello.txt" }, reader.GetRootDirectoryFiles().Select(file => file.Name).OrderBy(name => name, StringComparer.Ordinal));
            // Nodes come back in the order of the ids given.
            SysFile[] nodes = reader.ReadFileNodes(new[] { VolumeImage.Named(files, "deep.txt").FileID, VolumeImage.Named(files, "hello.txt").FileID });
            Assert.Equal(new[] { @"Device0\Root-Folder\Sub\Deeper\deep.txt", @"Device0\Root-Folder\hello.txt" }, nodes.Select(file => file.FilePath[0]));
        }

        [Theory]
        [InlineData("exfat-4k", 1048576, 4096)]
        [InlineData("exfat-512", 0, 512)]
        public void ReadsContiguousAndChainedFiles(string image, long offset, int clusterSize)
        {
            List<SysFile> files = new List<SysFile>();
            IFileSystemReader reader = Scan(image, offset, files);
            byte[] buffer;
            // Asks for 100 bytes, but only the file's 17 are returned.
            Assert.Equal(17, reader.Read(VolumeImage.Named(files, "hello.txt").FileID, out buffer, 0, 100));
            Assert.Equal("Hello from exFAT\n", Encoding.ASCII.GetString(buffer, 0, 17));
            // An empty file reads zero bytes.
            Assert.Equal(0, reader.Read(VolumeImage.Named(files, "empty.txt").FileID, out buffer, 0, 10));

            // Each row gives a name, a Pattern number and a size. contig.bin is 3 clusters plus
            // 100 bytes; frag.bin is 4 clusters minus 50 bytes.
            foreach (object[] file in new[] { new object[] { "contig.bin", 5, 3 * clusterSize + 100 }, new object[] { "frag.bin", 7, 4 * clusterSize - 50 } })
            {
                int size = (int)file[2];
                byte[] expected = VolumeImage.Pattern((int)file[1], size);
                FileID id = VolumeImage.Named(files, (string)file[0]).FileID;
                // The reads are the whole file; 20 bytes starting 7 before the first cluster
                // boundary; and one cluster's worth from 3 bytes into cluster 2, ending in cluster
                // 3. With 512-byte clusters that is 1027 up to 1539.
                foreach (int[] read in new[] { new[] { 0, size }, new[] { clusterSize - 7, 20 }, new[] { 2 * clusterSize + 3, clusterSize } })
                {
                    Assert.Equal(read[1], reader.Read(id, out buffer, read[0], read[1]));
                    Assert.Equal(expected.Skip(read[0]).Take(read[1]), buffer);
                }
            }
        }

        [Fact]
        public void SavesAByteExactCopy()
        {
            List<SysFile> files = new List<SysFile>();
            IFileSystemReader reader = Scan("exfat-4k", 1048576, files);
            string folder = StoreTests.NewWorkingFolder();
            foreach (object[] file in new[] { new object[] { "contig.bin", 5, 3 * 4096 + 100 }, new object[] { "frag.bin", 7, 4 * 4096 - 50 } })
            {
                // SaveFile takes the param as object. It writes m_objFile under
                // m_strTmpStoragePath by name and sets m_strSavedFilePath.
                SaveFileParam save = new SaveFileParam { m_objFile = VolumeImage.Named(files, (string)file[0]), m_strTmpStoragePath = folder };
                reader.SaveFile(save);
                Assert.Equal(Path.Combine(folder, (string)file[0]), save.m_strSavedFilePath);
                Assert.Equal(VolumeImage.Pattern((int)file[1], (int)file[2]), File.ReadAllBytes(save.m_strSavedFilePath));
            }
        }

        [Theory]
        [InlineData("exfat-4k.E01", 0, 4096)]
        [InlineData("exfat-512-part.E01", 1048576, 512)]
        public void FormattedScanRaisesEveryFolderAndFileOnce(string image, long offset, int clusterSize)
        {
            VolumeImage volume = new VolumeImage("exfat", image);
            FileSystemReaderParams parameters = volume.Params(offset);
            parameters.PartitionInfo.TotalSpace = 4 << 20;
            exFATReader reader = (exFATReader)new EXFATReaderFactory().CreateInstance(parameters);
            List<SysFile> files = new List<SysFile>();
            List<SysFolder> folders = new List<SysFolder>();
            reader.eGetBufferEvent += volume.GetBuffer;
            reader.eFileFoundEvent += files.Add;
            reader.eFolderFoundEvent += folders.Add;
            // Uses the same events as NormalScan, but paths are rooted at
            // \Device0()\Partition(exFAT) and the folder list differs.
            Assert.True(reader.FormattedScan(new FSReaderScanParams { ScanFilter = new SCAN_FILTER { ALL = true } }));

            string root = @"\Device0()\Partition(exFAT)";
            Assert.Equal(new[] { root, root + @"\Many", root + @"\Orphan-Folder", root + @"\Sub", root + @"\Sub\Deeper" }, folders.Select(folder => folder.FolderPath).OrderBy(path => path));
            // Here a file's FolderPath ends with its own name. Distinct paths therefore equal both
            // the expected count and files.Count, so each file is raised once.
            Assert.Equal(8 + clusterSize / 96 + 2, files.Select(file => file.FolderPath).Distinct().Count());
            Assert.Equal(files.Count, files.Select(file => file.FolderPath).Distinct().Count());
            Assert.Equal(root + @"\Sub\Deeper\deep.txt", VolumeImage.Named(files, "deep.txt").FolderPath);
            Assert.Equal(root + @"\Many\many 0.txt", VolumeImage.Named(files, "many 0.txt").FolderPath);
            Assert.Equal(root + @"\hello.txt", VolumeImage.Named(files, "hello.txt").FolderPath);
        }

        [Fact]
        public void ReportsAScanThatStopsOnABadTimestampAndSizesLargeClusters()
        {
            VolumeImage volume = new VolumeImage("exfat", "exfat-4k.E01");
            FileSystemReaderParams parameters = volume.Params(0);
            IFileSystemReader reader = new EXFATReaderFactory().CreateInstance(parameters);
            byte[] name = Encoding.Unicode.GetBytes("hello.txt");
            // hello.txt's file entry, two entries before its name, gets a creation time of 0 (month 0).
            reader.eGetBufferEvent += (out byte[] buffer, long at, long size) =>
            {
                int read = volume.GetBuffer(out buffer, at, size);
                // Steps through 32-byte entries from 64, so the entry two back always lies inside
                // the buffer. It matches 0xC1 entries whose bytes from +2 equal the UTF-16 name.
                for (int i = 64; i + 32 <= buffer.Length; i += 32)
                {
                    if (buffer[i] == 0xC1 && buffer.Skip(i + 2).Take(name.Length).SequenceEqual(name))
                    {
                        // i - 64 is the start of the entry two back, and its bytes 8 to 11 are
                        // zeroed.
                        Array.Clear(buffer, i - 64 + 8, 4);
                    }
                }
                return read;
            };
            Assert.False(reader.NormalScan(new FSReaderScanParams { ScanFilter = new SCAN_FILTER { ALL = true } }));

            // A shift of 8 is 256 sectors a cluster: 128 KiB with 512-byte sectors.
            parameters.BootSectorBlock[109] = 8;
            Assert.Equal(131072, ((exFATReader)new EXFATReaderFactory().CreateInstance(parameters)).BytesPerCluster);
        }

        [Fact]
        public void StopScanEndsTheScanForGood()
        {
            VolumeImage volume = new VolumeImage("exfat", "exfat-4k.E01");
            IFileSystemReader reader = new EXFATReaderFactory().CreateInstance(volume.Params(0));
            reader.eGetBufferEvent += volume.GetBuffer;
            List<SysFile> files = new List<SysFile>();
            List<SysFolder> folders = new List<SysFolder>();
            // Calls StopScan from the first file's handler.
            reader.eFileFoundEvent += file => { files.Add(file); reader.StopScan(); };
            reader.eFolderFoundEvent += folders.Add;
            reader.NormalScan(new FSReaderScanParams { ScanFilter = new SCAN_FILTER { ALL = true } });
            Assert.Single(files);
            // Browsing after StopScan must raise no further files.
            reader.GetFolderObjects(folders[0].FolderID);
            Assert.Single(files);
        }
    }
}
