/*
 * Runs the FAT16 and FAT32 readers against prepared disk images loaded through VolumeImage and
 * checks what a scan finds and what later reads return. Scan picks the image file by offset and
 * the reader by the image name's prefix, then hands both to VolumeImage.Scan, which fills the
 * given lists. The FAT32 reader is held through the FAT16 reader's type, so one set of calls
 * covers both. Each image is expected to hold the same tree of five folders and 196 files, with
 * file sizes given in clusters, so the same asserts hold for every cluster size.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using TORTEZA.FAT16Reader;
using TORTEZA.FileSystemItems;
using Xunit;

namespace Tests
{
    public class FatReaderTests
    {
        /// <summary>
        /// An offset of 0 opens the whole-volume image, and any other offset opens the '-part'
        /// image whose partition starts there; tests that ignore folders leave that list null.
        /// </summary>
        private static FAT16Reader Scan(string image, long offset, List<SysFile> files, List<SysFolder> folders = null)
        {
            VolumeImage volume = new VolumeImage("fat", image + (offset == 0 ? ".E01" : "-part.E01"));
            return volume.Scan(image.StartsWith("fat32") ? new TORTEZA.FAT32Reader.FAT32Reader(volume.Params(offset)) : new FAT16Reader(volume.Params(offset)), files, folders);
        }

        /// <summary>
        /// Sorts names ordinally, so the order does not depend on culture and 'A long file
        /// name.txt' comes before 'Deep' by character code.
        /// </summary>
        private static string[] Names(object[] items)
        {
            return items.Select(item => item is SysFile ? ((SysFile)item).Name : ((SysFolder)item).Name).OrderBy(name => name, StringComparer.Ordinal).ToArray();
        }

        /// <summary>
        /// Cluster sizes are 2048 and 8192 bytes for the two FAT16 images and 512 for FAT32, and
        /// the FAT32 image is scanned both whole and as a partition at 1 MiB.
        /// </summary>
        [Theory]
        [InlineData("fat16-4", 0, 2048)]
        [InlineData("fat16-16", 1048576, 8192)]
        [InlineData("fat32", 0, 512)]
        [InlineData("fat32", 1048576, 512)]
        public void ScanRaisesEveryFolderAndFileOnce(string image, long offset, int clusterSize)
        {
            List<SysFile> files = new List<SysFile>();
            List<SysFolder> folders = new List<SysFolder>();
            Scan(image, offset, files, folders);

            Assert.Equal(new[] { "Deep", "Docs", "Many", "Orphan", "Root-Folder" }, folders.Select(folder => folder.Name).OrderBy(name => name));
            // Distinct node numbers show that no folder was raised twice.
            Assert.Equal(5, folders.Select(folder => folder.FolderID.FolderNodeNumber).Distinct().Count());
            Assert.Equal(196, files.Count);
            // Likewise for files: 196 found and 196 different node numbers.
            Assert.Equal(196, files.Select(file => file.FileID.FileNodeNumber).Distinct().Count());
            Assert.Contains(files, file => file.Name == "root file 89 with a long name.txt");
            // All 100 numbered entries must sit in Many, with paths built from the device, the
            // root folder, then each folder name in turn.
            Assert.Equal(100, files.Count(file => file.Name.StartsWith("entry number ") && file.FilePath[0] == @"Device0\Root-Folder\Many\" + file.Name));

            SysFile inner = VolumeImage.Named(files, "INNER.BIN");
            SysFolder deep = folders.Single(folder => folder.Name == "Deep");
            // A file's parent is a full FolderID while a folder's parent is a bare node number, so
            // the two links are compared in different ways.
            Assert.Equal(deep.FolderID.FolderNodeNumber, inner.FileID.ParentFolderID.FolderNodeNumber);
            Assert.Equal(folders.Single(folder => folder.Name == "Docs").FolderID.FolderNodeNumber, deep.ParentFolderID);
            Assert.Equal(new[] { @"Device0\Root-Folder\Docs\Deep\INNER.BIN" }, inner.FilePath);
            // INNER.BIN is one cluster plus 100 bytes, for example 2148 bytes on the 2048-byte
            // image, so its last cluster is only partly used.
            Assert.Equal(clusterSize + 100, inner.ActualSize);
            // FRAG.BIN is five clusters less 300 bytes: 5 × 512 − 300 = 2260 on the FAT32 image.
            Assert.Equal(5 * clusterSize - 300, VolumeImage.Named(files, "FRAG.BIN").ActualSize);
            Assert.InRange(inner.Created, DateTime.Now.AddYears(-5), DateTime.Now);
            // LastAccess is compared with a midnight value because FAT keeps only a date for the
            // last access.
            Assert.Equal(inner.Modified.Date, inner.LastAccess);
            // Matched by suffix because FAT marks a deleted entry by overwriting the first
            // character of its short name.
            Assert.True(files.Single(file => file.Name.EndsWith("ONE.TXT")).Deleted);
            Assert.False(VolumeImage.Named(files, "READONLY.TXT").Deleted);
        }

        [Theory]
        [InlineData("fat16-16", 0)]
        [InlineData("fat32", 1048576)]
        public void GivesAFoldersObjectsTheRootFilesAndFileNodes(string image, long offset)
        {
            List<SysFile> files = new List<SysFile>();
            List<SysFolder> folders = new List<SysFolder>();
            FAT16Reader reader = Scan(image, offset, files, folders);
            // Docs holds one long-named file and the folder Deep.
            Assert.Equal(new[] { "A long file name.txt", "Deep" }, Names(reader.GetFolderObjects(folders.Single(folder => folder.Name == "Docs").FolderID)));
            Assert.Equal(100, reader.GetFolderObjects(folders.Single(folder => folder.Name == "Many").FolderID).Length);
            // The root directory is expected to hold 94 files.
            List<SysFile> root = reader.GetRootDirectoryFiles();
            Assert.Equal(94, root.Count);
            Assert.Contains(root, file => file.Name == "READONLY.TXT");
            // ReadFileNodes returns files in the order their IDs were given.
            Assert.Equal(new[] { "INNER.BIN", "Y.BIN" }, reader.ReadFileNodes(new[] { VolumeImage.Named(files, "INNER.BIN").FileID, VolumeImage.Named(files, "Y.BIN").FileID }).Select(file => file.Name));
        }

        [Theory]
        [InlineData("fat16-4", 1048576, 2048)]
        [InlineData("fat16-16", 0, 8192)]
        [InlineData("fat32", 1048576, 512)]
        public void ReadsFileBytesAtAnyOffset(string image, long offset, int clusterSize)
        {
            List<SysFile> files = new List<SysFile>();
            FAT16Reader reader = Scan(image, offset, files);
            byte[] buffer;
            // Read returns the number of bytes read and fills an out buffer of that length, which
            // the text comparison confirms.
            Assert.Equal(15, reader.Read(VolumeImage.Named(files, "READONLY.TXT").FileID, out buffer, 0, 15));
            Assert.Equal("Read-only text\n", Encoding.ASCII.GetString(buffer));

            // FRAG.BIN: three clusters, then two after Y.BIN's.
            int size = 5 * clusterSize - 300;
            // Pattern(7, size) is the content FRAG.BIN was written with, so any slice of the file
            // can be checked against the same slice of it.
            byte[] frag = VolumeImage.Pattern(7, size);
            FileID id = VolumeImage.Named(files, "FRAG.BIN").FileID;
            // Each pair is a start and a length chosen to cross cluster and fragment edges. On
            // FAT32, 502 for 20 bytes crosses the first cluster boundary, and 1025 for 512 bytes
            // runs from the third cluster into the fourth, across the gap left by Y.BIN.
            foreach (int[] read in new[] { new[] { 0, size }, new[] { clusterSize - 10, 20 }, new[] { 10, 2 * clusterSize }, new[] { 3 * clusterSize + 5, clusterSize }, new[] { 2 * clusterSize + 1, clusterSize } })
            {
                Assert.Equal(read[1], reader.Read(id, out buffer, read[0], read[1]));
                Assert.Equal(frag.Skip(read[0]).Take(read[1]), buffer);
            }
            // A read past the end is cut short: 100 bytes asked for ten bytes before the end
            // returns 10, and only those are compared.
            Assert.Equal(10, reader.Read(id, out buffer, size - 10, 100));
            Assert.Equal(frag.Skip(size - 10), buffer.Take(10));
        }

        [Theory]
        [InlineData("fat16-4", 0, 2048)]
        [InlineData("fat32", 1048576, 512)]
        public void SavesAByteExactCopy(string image, long offset, int clusterSize)
        {
            List<SysFile> files = new List<SysFile>();
            FAT16Reader reader = Scan(image, offset, files);
            string folder = StoreTests.NewWorkingFolder();
            // The copy goes into the temporary storage path under the file's own name, and the
            // saved path is written back into the same parameter object.
            SaveFileParam save = new SaveFileParam { m_objFile = VolumeImage.Named(files, "FRAG.BIN"), m_strTmpStoragePath = folder };
            Assert.True(reader.SaveFile(save));
            Assert.Equal(Path.Combine(folder, "FRAG.BIN"), save.m_strSavedFilePath);
            Assert.Equal(VolumeImage.Pattern(7, 5 * clusterSize - 300), File.ReadAllBytes(save.m_strSavedFilePath));
            // A second copy takes the first free numbered name.
            Assert.True(reader.SaveFile(save));
            Assert.Equal(Path.Combine(folder, "FRAG1.BIN"), save.m_strSavedFilePath);
        }

        [Fact]
        public void ScansThousandsOfFolders()
        {
            List<SysFile> files = new List<SysFile>();
            List<SysFolder> folders = new List<SysFolder>();
            Exception failure = null;
            // A small stack: a scan whose stack grows with each folder runs out of it.
            Thread scan = new Thread(() => { try { Scan("fat16-dirs", 0, files, folders); } catch (Exception e) { failure = e; } }, 256 * 1024);
            // The exception is carried out through failure after Join, because one thrown on the
            // worker thread would not reach the test as a failure.
            scan.Start();
            scan.Join();
            Assert.Null(failure);
            // Every one of the 2042 folders must be raised, and a file under F39\D49 must still
            // get its full path.
            Assert.Equal(40 * 51 + 2, folders.Count);
            Assert.Equal(new[] { @"Device0\Root-Folder\F39\D49\DEEP.TXT" }, VolumeImage.Named(files, "DEEP.TXT").FilePath);
        }

        [Theory]
        [InlineData("fat16-16")]
        [InlineData("fat32")]
        public void StopScanEndsTheScan(string image)
        {
            VolumeImage volume = new VolumeImage("fat", image + ".E01");
            FAT16Reader reader = image == "fat32" ? new TORTEZA.FAT32Reader.FAT32Reader(volume.Params(0)) : new FAT16Reader(volume.Params(0));
            // Wired by hand rather than through VolumeImage.Scan, so the file handler can call
            // StopScan on this same reader.
            reader.eGetBufferEvent += volume.GetBuffer;
            List<SysFile> files = new List<SysFile>();
            // StopScan is called from inside the third file event, so exactly three files means no
            // further file was raised after the stop.
            reader.eFileFoundEvent += file => { files.Add(file); if (files.Count == 3) reader.StopScan(); };
            reader.NormalScan(new FSReaderScanParams { ScanFilter = new SCAN_FILTER { ALL = true } });
            Assert.Equal(3, files.Count);
        }

        [Theory]
        [InlineData("fat16-4")]
        [InlineData("fat32")]
        public void SerializedScanComesBack(string image)
        {
            List<SysFile> files = new List<SysFile>();
            FAT16Reader reader = Scan(image, 0, files);
            string path = Path.Combine(StoreTests.NewWorkingFolder(), "fat.bin");
            // The loaded reader is built with no parameters and no image, so the keys and root
            // list it gives must come from the saved file alone.
            Assert.True(reader.Serialize(path));
            FAT16Reader loaded = image == "fat32" ? new TORTEZA.FAT32Reader.FAT32Reader() : new FAT16Reader();
            Assert.True(loaded.DeSerialize(path));
            Assert.Equal(reader.FileIDToFileObjMap.Keys.OrderBy(key => key), loaded.FileIDToFileObjMap.Keys.OrderBy(key => key));
            Assert.Equal(94, loaded.GetRootDirectoryFiles().Count);
        }

        [Theory]
        [InlineData("fat16-4", 9)]
        [InlineData("fat32", 34)]
        public void GivesThePartitionSize(string image, long mebibytes)
        {
            VolumeImage volume = new VolumeImage("fat", image + ".E01");
            FAT16Reader reader = new FAT16Reader(volume.Params(0));
            // TotalSpace is in bytes: shifting by 20 multiplies by 1,048,576, so 9 gives
            // 9,437,184.
            Assert.Equal(mebibytes << 20, reader.GetPartitionInfo(volume.Params(0).BootSectorBlock, 0).TotalSpace);
        }
    }
}
