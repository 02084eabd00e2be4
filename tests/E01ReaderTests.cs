/*
 * Runs E01Reader end to end on prepared E01 disk images. The cases are partition listing on MBR,
 * GPT and bare-volume images, a full scan that raises and stores every item once, and reloading
 * that scan from the SQLite store by reader id. They also cover browsing, reading, searching,
 * extraction during a scan, StopScan, and images that cannot open or lack a segment. Open calls
 * StoreTests.NewWorkingFolder before building the reader and wires eFileFound and eFolderFound to
 * the shared lists. The helpers File and Folder then pick single items out of those lists by name
 * and partition.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Text;
using StorageDAL;
using TORTEZA.E01Reader;
using TORTEZA.FileSystemItems;
using TORTEZA.FileSystemReader;
using Xunit;

namespace Tests
{
    public class E01ReaderTests
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so these lists start empty in every
        /// test.
        /// </summary>
        private readonly List<SysFile> files = new List<SysFile>();
        private readonly List<SysFolder> folders = new List<SysFolder>();

        private E01Reader Open(string folder, string name, string readerId = null)
        {
            StoreTests.NewWorkingFolder();
            E01Reader reader = new E01Reader(new FileSystemReaderParams { DriveFilePath = EwfImageTests.Data(folder, name) });
            // Without an id the reader keeps whatever ReaderID it starts with.
            if (readerId != null)
            {
                reader.ReaderID = readerId;
            }
            reader.eFileFound += files.Add;
            reader.eFolderFound += folders.Add;
            return reader;
        }

        /// <summary>
        /// Defaults to the five-partition MBR image, and fails the test at once if Scan returns
        /// false.
        /// </summary>
        private E01Reader Scanned(string folder = "disk", string name = "mbr.E01")
        {
            E01Reader reader = Open(folder, name);
            Assert.True(reader.Scan(new FSReaderScanParams { ScanFilter = new SCAN_FILTER { ALL = true } }));
            return reader;
        }

        /// <summary>
        /// Single throws when the name is absent or repeated under that partition. The prefix is
        /// fixed to mbr.E01, so this helper only works for that image.
        /// </summary>
        private SysFile File(string name, int partition)
        {
            return files.Single(file => file.Name == name && file.FolderPath.StartsWith(@"\mbr.E01\Device" + partition + @"\"));
        }

        private SysFolder Folder(string name, int partition)
        {
            return folders.Single(folder => folder.Name == name && folder.FolderPath.StartsWith(@"\mbr.E01\Device" + partition + @"\"));
        }

        [Fact]
        public void ListsThePartitionsBeforeAndAfterAScan()
        {
            // Each row gives a folder, an image name and the expected partition offsets in order.
            // The bare NTFS volume has a single partition at offset 0.
            foreach (object[] image in new[] {
                new object[] { "disk", "mbr.E01", new long[] { 1048576, 3145728, 15204352, 52953088, 58195968 } },
                new object[] { "disk", "gpt.E01", new long[] { 1048576, 3145728 } },
                new object[] { "disk", "linux-first.E01", new long[] { 2097152 } },
                new object[] { "ntfs", "ntfs.E01", new long[] { 0 } } })
            {
                E01Reader reader = Open((string)image[0], (string)image[1]);
                List<PartitionInfo> found = new List<PartitionInfo>();
                reader.ePartitionFound += found.Add;
                // GetPartitions works before any scan. It raises ePartitionFound for each
                // partition, labelled Device0, Device1 and so on by position.
                Assert.Equal((long[])image[2], reader.GetPartitions().Select(partition => partition.Offset));
                Assert.Equal(((long[])image[2]).Select((offset, i) => "Device" + i), found.Select(partition => partition.PartitionLabel));
                reader.Scan(new FSReaderScanParams { ScanFilter = new SCAN_FILTER { ALL = true } });
                // A scan must leave the partition list and its order unchanged.
                Assert.Equal((long[])image[2], reader.GetPartitions().Select(partition => partition.Offset));
            }
            // linux-first.E01 lists a single partition, so its files appear under Device0.
            Assert.Contains(files, file => file.Name == "small.txt" && file.FolderPath.StartsWith(@"\linux-first.E01\Device0\"));
        }

        [Fact]
        public void TellsABareFat32VolumeFromFat16()
        {
            // On a bare volume at offset 0 there is no partition type, so FAT32 and FAT16 can only
            // be told apart from the boot sector.
            Assert.Equal(FileSystemType.FAT32, Open("fat", "fat32.E01").GetPartitions().Single().FileSystemType);
            Assert.Equal(FileSystemType.FAT16, Open("fat", "fat16-4.E01").GetPartitions().Single().FileSystemType);
        }

        [Fact]
        public void ScanRaisesAndStoresEveryItemOnce()
        {
            List<int> percents = new List<int>();
            E01Reader reader = Open("disk", "mbr.E01");
            reader.eUpdatePercent += percents.Add;
            Assert.True(reader.Scan(new FSReaderScanParams { ScanFilter = new SCAN_FILTER { ALL = true } }));

            // One expected file count per partition, summed over the five partitions.
            Assert.Equal(22 + 196 + 196 + 52 + 22, files.Count);
            // The folder path plus the name is unique, so no file is raised twice, even across
            // partitions.
            Assert.Equal(files.Count, files.Select(file => file.FolderPath + "\\" + file.Name).Distinct().Count());
            Assert.Equal(folders.Count, folders.Select(folder => folder.FolderPath).Distinct().Count());
            for (int partition = 0; partition < 5; partition++)
            {
                string root = @"\mbr.E01\Device" + partition + @"\";
                // Ties each DeviceN prefix to the matching GetPartitions entry: the folder's
                // PartitionIdOrOffset must equal that partition's offset.
                Assert.Contains(folders, folder => folder.FolderPath.StartsWith(root) && folder.FolderID.PartitionID.PartitionIdOrOffset == reader.GetPartitions()[partition].Offset);
                SysFolder rootFolder = folders.First(folder => folder.FolderPath.StartsWith(root));
                // Every partition has exactly one Orphan folder, directly under the first folder
                // raised for it.
                Assert.Equal(rootFolder.FolderPath + @"\Orphan", Folder("Orphan", partition).FolderPath);
            }
            // No file refers to a folder that was never raised.
            Assert.All(files, file => Assert.Contains(folders, folder => folder.FolderPath == file.FolderPath));
            // The first Device3 is the image-level prefix. The second begins the path the exFAT
            // reader builds itself, as ExFatReaderTests shows.
            Assert.Equal(@"\mbr.E01\Device3\Device3\Root-Folder\Sub\Deeper", File("deep.txt", 3).FolderPath);
            // Progress never goes down and ends at exactly 100.
            Assert.Equal(percents.OrderBy(percent => percent), percents);
            Assert.Equal(100, percents.Last());

            // The scan also wrote its files to Main_db and recorded the reader id.
            // LoadsAnEarlierScanFromTheStore depends on both.
            DataAccessLayerClass store = DataAccessLayerClass.Instance();
            store.getDataBaseConnection("Main_db");
            Assert.Equal(files.Count, store.getAllFilesCountFromDatabase());
            Assert.True(store.isReaderIDPresent(reader.ReaderID));
        }

        [Fact]
        public void LoadsAnEarlierScanFromTheStore()
        {
            // Scanned keeps only the id; the stored rows are what the second reader sees.
            string readerId = Scanned().ReaderID;
            int count = files.Count, folderCount = folders.Count;
            // Builds the reader directly instead of calling Open, so the working folder holding
            // the stored scan is not replaced. Clearing the lists first makes the counts compare
            // with the first scan alone.
            Func<E01Reader> load = () =>
            {
                files.Clear();
                folders.Clear();
                E01Reader loaded = new E01Reader(new FileSystemReaderParams { DriveFilePath = EwfImageTests.Data("disk", "mbr.E01") });
                loaded.ReaderID = readerId;
                loaded.eFileFound += files.Add;
                loaded.eFolderFound += folders.Add;
                Assert.True(loaded.Scan(new FSReaderScanParams { ScanFilter = new SCAN_FILTER { ALL = true } }));
                return loaded;
            };
            E01Reader reader = load();
            Assert.Equal(count, files.Count);
            Assert.Equal(folderCount, folders.Count);

            byte[] buffer;
            // Each row gives a name, a partition and the expected text. Read returns the byte
            // count, and the bytes are compared as ASCII.
            foreach (object[] file in new[] { new object[] { "a.txt", 0, "Text in Docs\n" }, new object[] { "READONLY.TXT", 1, "Read-only text\n" }, new object[] { "hello.txt", 3, "Hello from exFAT\n" } })
            {
                string text = (string)file[2];
                Assert.Equal(text.Length, reader.Read(File((string)file[0], (int)file[1]).FileID, out buffer, 0, text.Length));
                Assert.Equal(text, Encoding.ASCII.GetString(buffer, 0, text.Length));
            }
            // Content read after loading from the store must still come from the image bytes.
            Assert.Equal(612, reader.Read(File("INNER.BIN", 2).FileID, out buffer, 0, 612));
            Assert.Equal(VolumeImage.Pattern(4, 612), buffer);

            // A folder row that does not load is skipped, and the folders after it still load.
            using (SQLiteConnection store = new SQLiteConnection("Data Source=Storage/Main_db").OpenAndReturn())
            {
                // Gives row 2 the FolderNodeNumber of row 1, so the two rows clash.
                new SQLiteCommand("update SysFolder set FolderNodeNumber = (select FolderNodeNumber from SysFolder where rowid = 1) where rowid = 2", store).ExecuteNonQuery();
            }
            load();
            Assert.Equal(folderCount, folders.Count);
            Assert.Contains(files, file => file.Name == "c.txt");
        }

        [Fact]
        public void BrowsesFoldersLiveAndFromTheStore()
        {
            E01Reader reader = Scanned();
            SysFolder docs = Folder("Docs", 1);
            files.Clear();
            // The id-only overload raises the folder's files through eFileFound and returns true.
            Assert.True(reader.GetFolderFiles(docs.FolderID));
            Assert.Equal(new[] { "A long file name.txt" }, files.Select(file => file.Name));
            files.Clear();
            // This overload also takes the folder path.
            Assert.True(reader.GetFolderFiles(Folder("Root-Folder2", 2).FolderID, Folder("Root-Folder2", 2).FolderPath));
            Assert.Equal(94, files.Count);
            Assert.Contains(files, file => file.Name == "root file 5 with a long name.txt");

            // GetSubFolders returns direct children only. Their order is not fixed, hence the
            // sort.
            Assert.Equal(new[] { "Docs", "Many", "Orphan" }, reader.GetSubFolders(Folder("Root-Folder1", 1).FolderID).Select(folder => folder.Name).OrderBy(name => name));
            Assert.Equal(new[] { "Deeper" }, reader.GetSubFolders(Folder("Sub", 3).FolderID).Select(folder => folder.Name));
            files.Clear();
            Assert.True(reader.GetFolderFiles(Folder("Orphan", 4).FolderID, Folder("Orphan", 4).FolderPath));
            Assert.Equal(new[] { "c.txt" }, files.Select(file => file.Name));

            files.Clear();
            // Raises exactly one file. Its FileID then feeds both GetFiles overloads.
            reader.GetFolderFiles(Folder("Deeper", 3).FolderID);
            SysFile deep = files.Single();
            Assert.Equal("deep.txt", reader.GetFiles(new[] { deep.FileID }).Single().Name);
            // This overload pairs each FileID with its folder path.
            Assert.Equal("deep.txt", reader.GetFiles(new List<KeyValuePair<FileID, string>> { new KeyValuePair<FileID, string>(deep.FileID, deep.FolderPath) }).Single().Name);

            files.Clear();
            // The list is cleared after the scan, so only files raised by GetRootDirectoryFiles
            // remain.
            E01Reader bare = Scanned("ntfs", "ntfs.E01");
            files.Clear();
            // Returns nothing; the root files arrive through eFileFound.
            bare.GetRootDirectoryFiles();
            Assert.Equal(new[] { "frag.bin", "gap1.bin", "gap2.bin", "gone.txt", "several.bin", "small.txt" }, files.Select(file => file.Name).OrderBy(name => name));
        }

        [Fact]
        public void ReadsFilesOnEveryPartition()
        {
            E01Reader reader = Scanned();
            byte[] buffer;
            // frag.bin differs in size on each partition, but each copy is a prefix of the same
            // Pattern(7, …) content.
            Assert.Equal(100000, reader.Read(File("frag.bin", 0).FileID, out buffer, 0, 100000));
            Assert.Equal(VolumeImage.Pattern(7, 100000), buffer);
            Assert.Equal(9940, reader.Read(File("FRAG.BIN", 1).FileID, out buffer, 0, 9940));
            Assert.Equal(VolumeImage.Pattern(7, 9940), buffer);
            Assert.Equal(2260, reader.Read(File("FRAG.BIN", 2).FileID, out buffer, 0, 2260));
            Assert.Equal(VolumeImage.Pattern(7, 2260), buffer);
            Assert.Equal(16334, reader.Read(File("frag.bin", 3).FileID, out buffer, 0, 16334));
            Assert.Equal(VolumeImage.Pattern(7, 16334), buffer);

            // Reading 100 bytes at offset 5000 must give bytes 5000 to 5099 of contig.bin's
            // pattern.
            reader.FileToPreview = File("contig.bin", 3);
            Assert.Equal(100, reader.Read(out buffer, 5000, 100));
            Assert.Equal(VolumeImage.Pattern(5, 5100).Skip(5000), buffer);
        }

        [Fact]
        public void SearchesByNameAndTimes()
        {
            E01Reader reader = Scanned();
            // Covers the exFAT Root-Folder and its direct subfolders, not Deeper.
            List<object> exfat = new List<object>(reader.GetSubFolders(Folder("Root-Folder", 3).FolderID)) { Folder("Root-Folder", 3) };
            SearchReaderParams search = new SearchReaderParams { FoldersToSearch = exfat, From = new DateTime(2026, 5, 17, 10, 0, 0), To = new DateTime(2026, 5, 17, 11, 0, 0) };
            // All three time filters must match the same three .bin files inside the one-hour
            // window.
            foreach (SearchFilterType filter in new[] { SearchFilterType.SearchByCreated, SearchFilterType.SearchByModified, SearchFilterType.SearchByAccessed })
            {
                files.Clear();
                search.FilterType = filter;
                search.TextToSearch = "bin";
                reader.Search(search);
                Assert.Equal(new[] { "contig.bin", "frag.bin", "inner.bin" }, files.Select(file => file.Name).OrderBy(name => name));
            }

            files.Clear();
            // The window moves a day later while SearchByAccessed is still set, so every file is
            // excluded.
            search.From = search.From.AddDays(1);
            search.To = search.To.AddDays(1);
            reader.Search(search);
            Assert.Empty(files);

            // Name search ignores case, and it also ignores the shifted time window still set on
            // the params.
            search.FilterType = SearchFilterType.SearchByName;
            search.TextToSearch = "HELLO";
            reader.Search(search);
            Assert.Equal(new[] { "hello.txt" }, files.Select(file => file.Name));
            files.Clear();
            search.TextToSearch = "no such name";
            reader.Search(search);
            Assert.Empty(files);
        }

        [Fact]
        public void ExtractsWhileScanning()
        {
            E01Reader reader = Open("disk", "mbr.E01");
            string folder = Path.Combine(Directory.GetCurrentDirectory(), "Extracted");
            // ScanOrSave with a *.bin,*.BIN reader detail saves matching files under
            // TmpStoragePath during the scan. Each saved path ends up in SavedFilePath.
            Assert.True(reader.Scan(new FSReaderScanParams { ScanMode = SCAN_MODE.ScanOrSave, TmpStoragePath = folder, ScanFilter = new SCAN_FILTER { ALL = true }, ReaderDetails = new List<ReaderDetails> { new ReaderDetails { strReaderName = "test", strFileExtension = "*.bin,*.BIN", Ftype = FileType.File } } }));
            SysFile frag = File("frag.bin", 0);
            Assert.StartsWith(folder, frag.SavedFilePath);
            Assert.Equal(VolumeImage.Pattern(7, 100000), System.IO.File.ReadAllBytes(frag.SavedFilePath));
            // Saved copies are byte-exact on the other partitions too.
            Assert.Equal(VolumeImage.Pattern(7, 16334), System.IO.File.ReadAllBytes(File("frag.bin", 3).SavedFilePath));
            Assert.Equal(VolumeImage.Pattern(7, 2260), System.IO.File.ReadAllBytes(File("FRAG.BIN", 2).SavedFilePath));
        }

        [Fact]
        public void StopScanStopsARunningScan()
        {
            E01Reader reader = Open("disk", "mbr.E01");
            // Runs after files.Add, which Open subscribed first. The test accepts one to three
            // files, so the stop need not take effect at the first file.
            reader.eFileFound += file => reader.StopScan();
            reader.Scan(new FSReaderScanParams { ScanFilter = new SCAN_FILTER { ALL = true } });
            Assert.InRange(files.Count, 1, 3);
        }

        [Fact]
        public void AnImageThatDoesNotOpenHasNothingToScan()
        {
            E01Reader reader = Open("disk", "no such image.E01");
            // An image that fails to open gives null, not an empty array. Scan then returns false
            // and raises nothing.
            Assert.Null(reader.GetPartitions());
            Assert.False(reader.Scan(new FSReaderScanParams { ScanFilter = new SCAN_FILTER { ALL = true } }));
            Assert.Empty(files);
        }

        [Fact]
        public void ReportsAMissingSegment()
        {
            // Only the first segment is copied into the new folder, so no .E02 sits beside it.
            string folder = StoreTests.NewWorkingFolder();
            System.IO.File.Copy(EwfImageTests.Data("disk", "mbr.E01"), Path.Combine(folder, "mbr.E01"));
            E01Reader reader = new E01Reader(new FileSystemReaderParams { DriveFilePath = Path.Combine(folder, "mbr.E01") });
            List<string> missing = null;
            // The handler receives full paths. It is raised even for a default FSReaderScanParams.
            reader.eMissingSegments += segments => missing = segments;
            reader.Scan(new FSReaderScanParams());
            Assert.Equal(new[] { Path.Combine(folder, "mbr.E02") }, missing);
        }
    }
}
