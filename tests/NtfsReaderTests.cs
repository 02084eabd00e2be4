/*
 * Runs the NTFS reader over prepared images and checks its scan results, lookups, reads, saving,
 * stopping and serialization. Scan builds a reader for the whole image or the '-part' image at an
 * offset, gives it the image's GetBuffer as its source of bytes, and routes found files and
 * folders into the caller's lists. It can also record progress percents, then it runs a full scan.
 * Later asserts use the reader it returns for reads and lookups. Folder node 66 is Docs on the
 * main image, so tests address it by number.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using TORTEZA.FileSystemItems;
using TORTEZA.NTFSReader;
using Xunit;

namespace Tests
{
    public class NtfsReaderTests
    {
        /// <summary>
        /// An offset of 0 opens name plus '.E01', any other opens name plus '-part.E01'; the name
        /// parameter lets a test pick a different image. The scan must report success or the
        /// calling test fails here.
        /// </summary>
        private static NTFSReader Scan(long partitionOffset, List<SysFile> files, List<SysFolder> folders, List<int> percents = null, string name = "ntfs")
        {
            VolumeImage image = new VolumeImage("ntfs", name + (partitionOffset == 0 ? ".E01" : "-part.E01"));
            NTFSReader reader = new NTFSReader(image.Params(partitionOffset));
            reader.eGetBufferEvent += image.GetBuffer;
            // Each found item is added straight to the caller's list, so an item raised twice
            // would show up in the counts.
            reader.eFileFoundEvent += files.Add;
            reader.eFolderFoundEvent += folders.Add;
            if (percents != null)
            {
                reader.eUpdatePercent += percents.Add;
            }
            Assert.True(reader.NormalScan(new FSReaderScanParams { ScanFilter = new SCAN_FILTER { ALL = true } }));
            return reader;
        }

        [Fact]
        public void ScanRaisesEveryFolderAndFileOnce()
        {
            List<SysFile> files = new List<SysFile>();
            List<SysFolder> folders = new List<SysFolder>();
            List<int> percents = new List<int>();
            Scan(0, files, folders, percents);

            // One entry per node number means no folder or file was raised twice.
            Assert.Equal(folders.Count, folders.Select(folder => folder.FolderID.FolderNodeNumber).Distinct().Count());
            Assert.Equal(files.Count, files.Select(file => file.FileID.FileNodeNumber).Distinct().Count());
            // Ordinal order puts '$Extend' first and uppercase names before lowercase.
            Assert.Equal(new[] { "$Extend", "Docs", "Inner", "OldDir", "Orphan", "Root-Folder" }, folders.Select(folder => folder.Name).OrderBy(name => name, StringComparer.Ordinal));
            // System files, whose names start with '$', are left out of this list, though $MFT is
            // then checked to be among them.
            Assert.Equal(new[] { "a.txt", "b.bin", "c.txt", "frag.bin", "gap1.bin", "gap2.bin", "gone.txt", "several.bin", "small.txt" }, files.Where(file => !file.Name.StartsWith("$")).Select(file => file.Name).OrderBy(name => name));
            Assert.Contains(files, file => file.Name == "$MFT");

            SysFolder inner = folders.Single(folder => folder.Name == "Inner");
            // Node 66 is Docs, the parent of Inner.
            Assert.Equal(66, inner.ParentFolderID);
            Assert.Equal(@"Device0\Root-Folder\Docs\Inner", inner.FolderPath);
            Assert.True(folders.Single(folder => folder.Name == "OldDir").Deleted);
            Assert.False(inner.Deleted);

            SysFile b = VolumeImage.Named(files, "b.bin");
            // 3000 bytes need three 1024-byte clusters, so 3072 bytes on disk.
            Assert.Equal(3000, b.ActualSize);
            Assert.Equal(3072, b.SizeOnDisk);
            Assert.Equal(66, b.FileID.ParentFolderID.FolderNodeNumber);
            Assert.Equal(new[] { @"Device0\Root-Folder\Docs\b.bin" }, b.FilePath);
            Assert.InRange(b.Created, DateTime.Now.AddYears(-5), DateTime.Now);
            Assert.True(b.Modified >= b.Created);
            Assert.True(VolumeImage.Named(files, "gone.txt").Deleted);
            Assert.False(VolumeImage.Named(files, "small.txt").Deleted);
            // small.txt keeps its data inside its MFT record rather than in clusters.
            Assert.True(VolumeImage.Named(files, "small.txt").IsDataResident);
            Assert.Equal(3, VolumeImage.Named(files, "frag.bin").Offsets.Count);

            // Percents must end at 100 and rise strictly: the sorted, distinct list equals the raw
            // list only when each value is above the one before.
            Assert.Equal(100, percents.Last());
            Assert.Equal(percents.OrderBy(percent => percent).Distinct(), percents);
        }

        [Fact]
        public void GivesAFoldersObjectsTheRootFilesAndFileNodes()
        {
            List<SysFile> files = new List<SysFile>();
            NTFSReader reader = Scan(0, files, new List<SysFolder>());
            // A FolderID with only its node number set is enough to look up Docs.
            FolderID docs = new FolderID { FolderNodeNumber = 66 };
            Assert.Equal(new[] { "Inner", "a.txt", "b.bin" }, reader.GetFolderObjects(docs).Select(item => item is SysFile ? ((SysFile)item).Name : ((SysFolder)item).Name).OrderBy(name => name, StringComparer.Ordinal));
            // An unknown folder gives null rather than an empty array; ReadFileNodes below does
            // the same for an unknown file.
            Assert.Null(reader.GetFolderObjects(new FolderID { FolderNodeNumber = 999 }));
            // Root directory files are only those directly in the root, not those in Docs or
            // Inner.
            Assert.Equal(new[] { "frag.bin", "gap1.bin", "gap2.bin", "gone.txt", "several.bin", "small.txt" }, reader.GetRootDirectoryFiles().Select(file => file.Name).OrderBy(name => name));

            SysFile[] nodes = reader.ReadFileNodes(new[] { VolumeImage.Named(files, "c.txt").FileID, VolumeImage.Named(files, "small.txt").FileID });
            Assert.Equal(new[] { "c.txt", "small.txt" }, nodes.Select(file => file.Name));
            Assert.Null(reader.ReadFileNodes(new[] { new FileID { FileNodeNumber = 999 } }));
        }

        [Theory]
        [InlineData(0)]
        [InlineData(1048576)]
        public void ReadsFileBytesAtAnyOffset(long partitionOffset)
        {
            List<SysFile> files = new List<SysFile>();
            NTFSReader reader = Scan(partitionOffset, files, new List<SysFolder>());
            byte[] buffer;
            Assert.Equal(20, reader.Read(VolumeImage.Named(files, "small.txt").FileID, out buffer, 0, 20));
            Assert.Equal("Small resident file\n", Encoding.ASCII.GetString(buffer));
            // Reads from resident data honour the offset: 8 bytes from offset 6 of 'Small resident
            // file\n' give 'resident'.
            Assert.Equal(8, reader.Read(VolumeImage.Named(files, "small.txt").FileID, out buffer, 6, 8));
            Assert.Equal("resident", Encoding.ASCII.GetString(buffer));
            Assert.Equal(10000, reader.Read(VolumeImage.Named(files, "several.bin").FileID, out buffer, 0, 10000));
            Assert.Equal(VolumeImage.Pattern(1, 10000), buffer);

            // frag.bin: runs of 30, 39 and 29 clusters of 1024 bytes.
            byte[] frag = VolumeImage.Pattern(7, 100000);
            FileID fragId = VolumeImage.Named(files, "frag.bin").FileID;
            // Start and length pairs across run edges: the runs end at 30,720 and 70,656 bytes (30
            // and 69 clusters). So 29000 for 3000 crosses the first edge, and 31000 for 50000
            // covers the whole second run and enters the third.
            foreach (int[] read in new[] { new[] { 0, 100000 }, new[] { 29000, 3000 }, new[] { 75000, 5000 }, new[] { 31000, 50000 }, new[] { 40000, 10 } })
            {
                Assert.Equal(read[1], reader.Read(fragId, out buffer, read[0], read[1]));
                Assert.Equal(frag.Skip(read[0]).Take(read[1]), buffer);
            }
            // A read past the end returns only the 10 bytes that are left, and the rest of the
            // buffer is not compared.
            Assert.Equal(10, reader.Read(fragId, out buffer, 99990, 100));
            Assert.Equal(frag.Skip(99990), buffer.Take(10));
            // An unknown file reads zero bytes.
            Assert.Equal(0, reader.Read(new FileID { FileNodeNumber = 999 }, out buffer, 0, 10));
        }

        [Fact]
        public void FindsPathsThroughAFragmentedMft()
        {
            List<SysFile> files = new List<SysFile>();
            List<SysFolder> folders = new List<SysFolder>();
            // ntfs-frag is opened as a partition at 1 MiB, and no percent list is passed ahead of
            // the image name.
            NTFSReader reader = Scan(1048576, files, folders, null, "ntfs-frag");
            // /Late's record lies past the $MFT's first run.
            Assert.Equal(@"Device0\Root-Folder\Late", folders.Single(folder => folder.Name == "Late").FolderPath);
            Assert.Equal(new[] { @"Device0\Root-Folder\Late\late.txt" }, VolumeImage.Named(files, "late.txt").FilePath);
            Assert.Equal(300, files.Count(file => file.FilePath[0].StartsWith(@"Device0\Root-Folder\Many\f")));
            byte[] buffer;
            // Reading late.txt's bytes, and not only its path, shows that its record was located
            // and its data mapped.
            Assert.Equal(10, reader.Read(VolumeImage.Named(files, "late.txt").FileID, out buffer, 0, 10));
            Assert.Equal("Late text\n", Encoding.ASCII.GetString(buffer));
        }

        [Fact]
        public void SavesAByteExactCopy()
        {
            VolumeImage image = new VolumeImage("ntfs", "ntfs-part.E01");
            NTFSReader reader = new NTFSReader(image.Params(1048576));
            reader.eGetBufferEvent += image.GetBuffer;
            List<SysFile> files = new List<SysFile>();
            reader.eFileFoundEvent += files.Add;
            List<ReaderDetails> details = new List<ReaderDetails> { new ReaderDetails { strReaderName = "test", strFileExtension = "*.bin,*.txt", Ftype = FileType.File } };
            // This scan runs in ScanOrSave mode with a reader entry naming the .bin and .txt
            // extensions; the two files are then saved one by one.
            Assert.True(reader.NormalScan(new FSReaderScanParams { ScanMode = SCAN_MODE.ScanOrSave, ScanFilter = new SCAN_FILTER { ALL = true }, ReaderDetails = details }));

            string folder = StoreTests.NewWorkingFolder();
            foreach (string name in new[] { "frag.bin", "small.txt" })
            {
                SaveFileParam save = new SaveFileParam { m_objFile = VolumeImage.Named(files, name), m_strTmpStoragePath = folder };
                // The return value of SaveFile is not checked; the saved path and the file
                // contents are.
                reader.SaveFile(save);
                Assert.Equal(Path.Combine(folder, name), save.m_strSavedFilePath);
            }
            // Both the fragmented, non-resident file and the resident one must be copied byte for
            // byte.
            Assert.Equal(VolumeImage.Pattern(7, 100000), File.ReadAllBytes(Path.Combine(folder, "frag.bin")));
            Assert.Equal("Small resident file\n", File.ReadAllText(Path.Combine(folder, "small.txt")));
        }

        [Fact]
        public void StopScanEndsTheScan()
        {
            VolumeImage image = new VolumeImage("ntfs", "ntfs.E01");
            NTFSReader reader = new NTFSReader(image.Params(0));
            reader.eGetBufferEvent += image.GetBuffer;
            List<SysFile> files = new List<SysFile>();
            // StopScan is called on the very first file.
            reader.eFileFoundEvent += file => { files.Add(file); reader.StopScan(); };
            Assert.True(reader.NormalScan(new FSReaderScanParams { ScanFilter = new SCAN_FILTER { ALL = true } }));
            // One or two files are allowed, so one further event may still arrive after the stop.
            Assert.InRange(files.Count, 1, 2);
        }

        [Fact]
        public void SerializedScanComesBack()
        {
            List<SysFile> files = new List<SysFile>();
            NTFSReader reader = Scan(0, files, new List<SysFolder>());
            string path = Path.Combine(StoreTests.NewWorkingFolder(), "ntfs.bin");
            Assert.True(reader.Serialize(path));

            // The loaded reader has no image, so its maps and Docs' contents must come from the
            // saved file alone.
            NTFSReader loaded = new NTFSReader();
            Assert.True(loaded.DeSerialize(path));
            Assert.Equal(reader.FileIDToFileObjMap.Keys.OrderBy(key => key), loaded.FileIDToFileObjMap.Keys.OrderBy(key => key));
            Assert.Equal(reader.FolderIDToFolderObjMap.Keys.OrderBy(key => key), loaded.FolderIDToFolderObjMap.Keys.OrderBy(key => key));
            Assert.Equal(new[] { "Inner", "a.txt", "b.bin" }, loaded.GetFolderObjects(new FolderID { FolderNodeNumber = 66 }).Select(item => item is SysFile ? ((SysFile)item).Name : ((SysFolder)item).Name).OrderBy(name => name, StringComparer.Ordinal));
        }
    }
}
