/*
 * Exercises the storage data-access class against real SQLite files. It covers creating and
 * reopening scan databases, inserting and deleting files, folders, partition info and data runs,
 * and queries by folder, page, type, name, date and flag. Database paths are relative to the
 * current directory, so each test first moves into a fresh folder through NewWorkingFolder and
 * reaches the store through DataAccessLayerClass.Instance(). Inserts are committed with
 * commitTransaction before anything is queried. NewStore builds the shared fixture under one
 * reader ID and partition 2048.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using StorageDAL;
using TORTEZA.FileSystemItems;
using Xunit;

namespace Tests
{
    public class StoreTests
    {
        /// <summary>
        /// Reader ID for every fixture item; lookups by reader use it.
        /// </summary>
        private const string Reader = "reader-1";
        /// <summary>
        /// Base time for all fixture timestamps; files shift it by their days argument.
        /// </summary>
        private static readonly DateTime Day = new DateTime(2020, 5, 17, 10, 30, 0);

        /// <summary>
        /// Makes a uniquely named temporary folder and sets it as the process's current directory,
        /// where the relative Storage path resolves; other test classes use it for scratch output
        /// too.
        /// </summary>
        internal static string NewWorkingFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            Directory.SetCurrentDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Builds the FolderID from the reader ID, partition "2048" and the node number, all as
        /// strings, so every fixture item shares one partition.
        /// </summary>
        private static FolderID Id(long node)
        {
            return new FolderID(Reader, "2048", node.ToString());
        }

        /// <summary>
        /// Each folder's path is the device path plus its own name, and all three of its times are
        /// Day.
        /// </summary>
        private static SysFolder Folder(long node, long parent, string name, bool deleted = false)
        {
            return new SysFolder { FolderID = Id(node), ParentFolderID = parent, Name = name, FolderPath = @"\img\Device0\" + name, Created = Day, Modified = Day, LastAccess = Day, Deleted = deleted };
        }

        /// <summary>
        /// ActualSize is node × 10, so node 201 gives 2010. Created, modified and accessed fall at
        /// Day plus days, days + 1 and days + 2, and FolderPath names the parent as f followed by
        /// its number.
        /// </summary>
        private static SysFile File(long node, long parent, string name, int attributes = 0, bool deleted = false, int days = 0)
        {
            return new SysFile
            {
                FileID = new FileID { FileNodeNumber = node, ParentFolderID = Id(parent) },
                Name = name, ShortName = name, FolderPath = @"\img\Device0\f" + parent, ActualSize = node * 10, SizeOnDisk = 4096,
                Attributes = attributes, Deleted = deleted, Created = Day.AddDays(days), Modified = Day.AddDays(days + 1), LastAccess = Day.AddDays(days + 2),
                IsDataResident = true
            };
        }

        // The root 5 with a.txt, hidden.sys and the deleted gone.jpg; Docs (10) with b.pst, c.ost, d.jpg;
        // Empty (11) with no files; the deleted folder Old (12).
        private static DataAccessLayerClass NewStore()
        {
            // A fresh working folder means Main_db does not exist yet and is created new.
            NewWorkingFolder();
            DataAccessLayerClass store = DataAccessLayerClass.Instance();
            // CreateDataBase returns true when it makes a new file.
            Assert.True(store.CreateDataBase(default(ScanType), "Main_db"));
            foreach (object item in new object[] {
                Folder(5, 5, "Root"), Folder(10, 5, "Docs"), Folder(11, 5, "Empty"), Folder(12, 5, "Old", deleted: true),
                File(100, 5, "a.txt"), File(101, 5, "hidden.sys", attributes: 2), File(102, 5, "gone.jpg", deleted: true),
                File(200, 10, "b.pst", days: 10), File(201, 10, "c.ost", days: 20), File(202, 10, "d.jpg", days: 30) })
            {
                store.Insert(item, null);
            }
            // Commits all ten fixture inserts before any test queries them.
            store.commitTransaction();
            return store;
        }

        /// <summary>
        /// Sorted names from the first table, so tests compare names regardless of the order the
        /// query returns them in.
        /// </summary>
        private static string[] Names(DataSet data)
        {
            return data.Tables[0].Rows.Cast<DataRow>().Select(row => (string)row["Name"]).OrderBy(name => name).ToArray();
        }

        [Fact]
        public void CreatesAndOpensAScanDatabase()
        {
            string folder = NewWorkingFolder();
            DataAccessLayerClass store = DataAccessLayerClass.Instance();
            Assert.True(store.CreateDataBase(default(ScanType), "Main_db"));
            // The named database is created as a file under Storage in the current directory.
            Assert.True(System.IO.File.Exists(Path.Combine(folder, "Storage", "Main_db")));
            // A newly created database has no rows for the reader.
            Assert.False(store.isReaderIDPresent(Reader));
            store.Insert(Folder(5, 5, "Root"), null);
            store.commitTransaction();

            // Creating it again returns false and keeps the existing data, as the check after it
            // shows.
            Assert.False(store.CreateDataBase(default(ScanType), "Main_db"));
            Assert.True(store.isReaderIDPresent(Reader));
            store.getDataBaseConnection("Main_db");
            Assert.True(store.isReaderIDPresent(Reader));
            Assert.False(store.isReaderIDPresent("another reader"));

            PartitionId partition = new PartitionId { PartitionIdOrOffset = 2048, ReaderId = Reader };
            // The partition database is a separate file, so switching to it hides the reader rows
            // stored in Main_db.
            Assert.True(store.CreateDataBase(partition, default(ScanType)));
            Assert.True(System.IO.File.Exists(Path.Combine(folder, "Storage", "2048_0.sqlite")));
            store.getDataBaseConnection(partition, default(ScanType));
            Assert.False(store.isReaderIDPresent(Reader));
        }

        [Fact]
        public void StoresItemsInBatchesAndDeletesThem()
        {
            DataAccessLayerClass store = NewStore();
            // 1200 inserts, nodes 1000 to 2199, all placed in Empty and written in a single
            // commit.
            for (long node = 1000; node < 2200; node++)
            {
                store.Insert(File(node, 11, "many" + node + ".dat"), null);
            }
            store.Insert(new PartitionInfo { PartitionID = new PartitionId { PartitionIdOrOffset = 2048, ReaderId = Reader }, BootSector = new byte[] { 0xEB, 0x52 }, PartitionLabel = "Device0", FileSystemType = FileSystemType.NTFS, TotalSpace = 99 }, null);
            store.commitTransaction();
            // 1206 is the 1200 new files plus the 6 fixture files; the partition row is not
            // counted as a file.
            Assert.Equal(1206, store.getAllFilesCountFromDatabase());
            Assert.Equal(1200, store.getItemCount(Id(11)));

            // After the commit, b.pst is gone from Docs and folder 11 from the folder list.
            store.Delete(File(200, 10, "b.pst"), null);
            store.Delete(Folder(11, 5, "Empty"), null);
            store.commitTransaction();
            Assert.Equal(new[] { "c.ost", "d.jpg" }, Names(store.getFolderFilesFromDataBase(Id(10))));
            Assert.DoesNotContain("Empty", Names(store.getAllFoldersFromDatabase()));
            Assert.Contains("Docs", Names(store.getAllFoldersFromDatabase()));

            // Opens Main_db on a second connection to read the PartitionInfo row exactly as it was
            // written.
            using (SQLiteCommand command = new SQLiteCommand("select PartitionLabel, BootSector, TotalSpace from PartitionInfo", new SQLiteConnection("Data Source=Storage/Main_db").OpenAndReturn()))
            using (SQLiteDataReader row = command.ExecuteReader())
            {
                Assert.True(row.Read());
                Assert.Equal("Device0", row.GetString(0));
                // The boot sector comes back from a text column rather than as a blob.
                Assert.Equal("61I=", row.GetString(1));
                Assert.Equal(99, row.GetInt64(2));
            }
        }

        [Fact]
        public void GivesBackFoldersAndFilesInTheColumnsE01ReaderReads()
        {
            DataAccessLayerClass store = NewStore();
            // This overload returns the columns in fixed positions, so the asserts below read them
            // by index; column 12 holds the name.
            DataRow file = store.getFolderFilesFromDataBase(Id(10), @"\img\Device0\Docs", "2048").Tables[0].Rows.Cast<DataRow>().Single(row => (string)row[12] == "c.ost");
            // ActualSize is node 201 × 10 = 2010.
            Assert.Equal(2010L, (Int64)file[0]);
            Assert.Equal(0, (Int32)file[1]);
            // c.ost was created at Day + 20, accessed at + 22 and modified at + 21, as columns 10
            // and 11 show.
            Assert.Equal(Day.AddDays(20), (DateTime)file[2]);
            Assert.False((Boolean)file[3]);
            // Node number, parent folder node and partition offset all come back as 64-bit
            // numbers.
            Assert.Equal(201L, (Int64)file[4]);
            Assert.Equal(10L, (Int64)file[5]);
            Assert.Equal(2048L, (Int64)file[6]);
            Assert.Equal(Reader, (String)file[7]);
            Assert.True((Boolean)file[9]);
            Assert.Equal(Day.AddDays(22), (DateTime)file[10]);
            Assert.Equal(Day.AddDays(21), (DateTime)file[11]);
            Assert.Equal("c.ost", (String)file[14]);
            Assert.Equal(4L, (Int64)file[15]);

            Assert.Equal(new[] { "hidden.sys" }, Names(store.getFileFromDataBase(new FileID { FileNodeNumber = 101, ParentFolderID = Id(5) })));
            // An empty folder gives a table with no rows, not null.
            Assert.Empty(Names(store.getFolderFilesFromDataBase(Id(11))));

            // Folder rows have their own column order; column 10 holds the name.
            DataRow folder = store.getAllFoldersFromDatabase(Reader).Tables[0].Rows.Cast<DataRow>().Single(row => (string)row[10] == "Docs");
            Assert.Equal(0, (Int32)folder[0]);
            Assert.Equal(Day, (DateTime)folder[1]);
            Assert.False((Boolean)folder[2]);
            Assert.Equal(10L, (Int64)folder[3]);
            Assert.Equal(5L, (Int64)folder[4]);
            Assert.Equal(2048L, (Int64)folder[5]);
            Assert.Equal(Reader, (String)folder[6]);
            Assert.Equal(@"\img\Device0\Docs", (String)folder[7]);
            Assert.Equal(Day, (DateTime)folder[9]);
            Assert.False((Boolean)folder[12]);
            // Node numbers of every folder, the deleted Old included.
            Assert.Equal(new long[] { 5, 10, 11, 12 }, store.getAllFoldersNodeNumberFromDatabase().Tables[0].Rows.Cast<DataRow>().Select(row => (long)row[0]).OrderBy(node => node));
        }

        [Fact]
        public void PagesThroughAFolderAndCountsIt()
        {
            DataAccessLayerClass store = NewStore();
            PartitionId partition = new PartitionId { PartitionIdOrOffset = 2048, ReaderId = Reader };
            // Paging takes a start and a count: 0,2 gives two of Docs' three files and 2,2 gives
            // the last one.
            Assert.Equal(2, store.getPageOfFilesForFolder(0, 2, Id(10)).Tables[0].Rows.Count);
            Assert.Single(store.getPageOfFilesForFolder(2, 2, Id(10), partition).Tables[0].Rows);
            Assert.Equal(new[] { "b.pst", "c.ost", "d.jpg" }, Names(store.getAllPageOfFilesForFolder(Id(10))));
            Assert.Equal(3, store.getItemCount(Id(10)));
            Assert.Equal(3, store.getItemCount(Id(10), partition));
            Assert.Equal(0, store.getItemCount(Id(11)));
            // A name search for 'st' over Docs counts b.pst and c.ost.
            SearchReaderParams search = new SearchReaderParams { FilterType = SearchFilterType.SearchByName, TextToSearch = "st", FoldersToSearch = new List<object> { Folder(10, 5, "Docs") } };
            Assert.Equal(2, store.getItemCount(search, partition));
        }

        [Fact]
        public void FindsFilesByMediaTypeAndExtension()
        {
            DataAccessLayerClass store = NewStore();
            Assert.Equal(new[] { "b.pst", "c.ost" }, Names(store.getFilesForSpecificMediaTypeFromDatabase(new[] { "pst", "ost" })));
            Assert.Equal(new[] { "d.jpg", "gone.jpg" }, Names(store.getFilesForSpecificMediaTypeFromDatabase("jpg", Reader)));
            Assert.Equal(new[] { "a.txt", "b.pst" }, Names(store.getPageOfFilesForSpecificMediaFileType(0, 5, new long[] { 100, 200 })));
            Assert.Equal(2, store.getFileCountForSelectedFileType(new List<long> { 100, 200, 999 }));
            Assert.Equal("pst,ost", store.getAllFileExtensions(new[] { "pst", "ost" }));
            Assert.Equal(6, store.getAllFilesForTreeeViewMediaFromDatabase().Tables[0].Rows.Count);
            Assert.Equal(6, store.getAllFilesCountFromDatabase());
        }

        [Fact]
        public void SearchesByNameAndDates()
        {
            DataAccessLayerClass store = NewStore();
            SearchReaderParams search = new SearchReaderParams { TextToSearch = "", FoldersToSearch = new List<object> { Folder(10, 5, "Docs"), Folder(5, 5, "Root") } };
            search.FilterType = SearchFilterType.SearchByName;
            // The trailing space does not stop 'st ' from matching b.pst and c.ost.
            search.TextToSearch = "st ";
            Assert.Equal(new[] { "b.pst", "c.ost" }, Names(store.getPageOfFilesForFolder(search)));
            search.TextToSearch = "nothing like it";
            Assert.Empty(Names(store.getPageOfFilesForFolder(search)));

            search.TextToSearch = "";
            // Only c.ost, created at + 20, lies in + 15 to + 25; b.pst at + 10 and d.jpg at + 30
            // fall outside. Its modified time, + 21, also falls inside.
            search.From = Day.AddDays(15);
            search.To = Day.AddDays(25);
            search.FilterType = SearchFilterType.SearchByCreated;
            Assert.Equal(new[] { "c.ost" }, Names(store.getPageOfFilesForFolder(search)));
            search.FilterType = SearchFilterType.SearchByModified;
            Assert.Equal(new[] { "c.ost" }, Names(store.getPageOfFilesForFolder(search)));
            // d.jpg was accessed at Day + 32, inside + 32 to + 33, and ' jp ' with its spaces
            // still matches its name.
            search.From = Day.AddDays(32);
            search.To = Day.AddDays(33);
            search.TextToSearch = " jp ";
            search.FilterType = SearchFilterType.SearchByAccessed;
            Assert.Equal(new[] { "d.jpg" }, Names(store.getPageOfFilesForFolder(search)));
            Assert.Equal(new[] { "d.jpg" }, Names(store.getPageOfFilesForFolder(0, 10, search)));
            Assert.Equal(1, store.getItemCount(search));
        }

        [Fact]
        public void StoresAScanAfterALoadedOne()
        {
            DataAccessLayerClass store = NewStore();
            Assert.True(store.isReaderIDPresent(Reader));
            // A second connection deletes a.txt outside the store, as another program might.
            using (SQLiteConnection other = new SQLiteConnection("Data Source=Storage/Main_db;Default Timeout=0").OpenAndReturn())
            using (SQLiteTransaction transaction = other.BeginTransaction())
            {
                new SQLiteCommand("delete from SysFile where Name = 'a.txt'", other, transaction).ExecuteNonQuery();
                transaction.Commit();
            }
            // Reopening the existing database returns false rather than recreating it.
            Assert.False(store.CreateDataBase(default(ScanType), "Main_db"));
            Assert.False(store.isReaderIDPresent("another reader"));
            store.Insert(File(300, 11, "later.txt"), null);
            store.commitTransaction();
            // 6 is the six fixture files less a.txt plus later.txt: the outside delete is seen and
            // the new insert lands.
            Assert.Equal(6, store.getAllFilesCountFromDatabase());
        }

        [Fact]
        public void FindsPathsAndNamesWithAnApostrophe()
        {
            DataAccessLayerClass store = NewStore();
            SysFolder bobs = Folder(13, 5, "Bob's Files");
            SysFile note = File(300, 13, "it's.txt");
            note.FolderPath = bobs.FolderPath;
            store.Insert(bobs, null);
            store.Insert(note, null);
            store.commitTransaction();
            // An apostrophe in the folder path and the file name does not break the queries; the
            // name comes back as its.txt.
            Assert.Equal(new[] { "its.txt" }, Names(store.getFolderFilesFromDataBase(Id(13), bobs.FolderPath, "2048")));
            Assert.Equal(new[] { "its.txt" }, Names(store.getFileFromDataBase(note.FileID, note.FolderPath)));
            Assert.Equal(new[] { "its.txt" }, Names(store.getFileFromDataBase(note.FileID, note.FolderPath, "2048")));
            SearchReaderParams search = new SearchReaderParams { FilterType = SearchFilterType.SearchByName, TextToSearch = "it's", FoldersToSearch = new List<object> { bobs } };
            Assert.Equal(new[] { "its.txt" }, Names(store.getPageOfFilesForFolder(search)));
        }

        [Fact]
        public void AnswersEmptyListsWithNothing()
        {
            DataAccessLayerClass store = NewStore();
            // Empty ID lists give 0 for counts and null for pages.
            Assert.Equal(0, store.getFileCountForSelectedFileType(new List<long>()));
            Assert.Equal(0, store.getFileCountForSelectedFileType(new List<KeyValuePair<string, long>>()));
            Assert.Null(store.getPageOfFilesForSpecificMediaFileType(0, 5, new List<long>()));
            Assert.Null(store.getPageOfFilesForSpecificMediaFileType(0, 5, new List<KeyValuePair<string, long>>()));
            SearchReaderParams search = new SearchReaderParams { FilterType = SearchFilterType.SearchByName, TextToSearch = "a", FoldersToSearch = new List<object>() };
            // A search with no folders gives null for the page and 0 for the count.
            Assert.Null(store.getPageOfFilesForFolder(0, 5, search));
            Assert.Equal(0, store.getItemCount(search));

            // A database that no longer opens answers nothing, as a failed query does.
            store.Stoptransaction();
            Directory.Delete("Storage", true);
            Assert.Null(store.getAllFoldersFromDatabase(Reader));
            Assert.Null(store.getFolderFilesFromDataBase(Id(10), @"\img\Device0\f10", "2048"));
        }

        [Fact]
        public void FindsRootsChildFoldersAndFolderItems()
        {
            DataAccessLayerClass store = NewStore();
            PartitionId partition = new PartitionId { PartitionIdOrOffset = 2048, ReaderId = Reader };
            // The partition's root is node 5, the folder that is its own parent.
            Assert.Equal(5, store.getRootFolder(partition, default(ScanType)));
            Assert.Equal(0, store.getRootFolderCrossFormatedPartition(partition, default(ScanType), 5));
            // Root itself appears among node 5's children, since its parent is 5.
            Assert.Equal(new[] { "Docs", "Empty", "Old", "Root" }, Names(store.getAllChildFolderItem(5)));
            Assert.Empty(Names(store.getAllChildFolderItem(11)));

            // updateFolderTable marks Docs as holding items, which is read back as IsContainsItem.
            store.updateFolderTable(10);
            store.InsertIntoFolderItem(10);
            // FolderItem keeps negative node numbers and returns entries in insertion order.
            store.InsertIntoFolderItem(-100);
            DataRow docs = store.getAllFoldersFromDatabase().Tables[0].Rows.Cast<DataRow>().Single(row => (string)row["Name"] == "Docs");
            Assert.True((bool)docs["IsContainsItem"]);
            Assert.Equal(new long[] { 10, -100 }, store.getAllFolderItemContent(Reader).Tables[0].Rows.Cast<DataRow>().Select(row => (long)row[0]));
        }

        [Fact]
        public void SeparatesDeletedHiddenAndKeptItems()
        {
            DataAccessLayerClass store = NewStore();
            // Deleted files can be filtered by reader; an unknown reader gives none.
            Assert.Equal(new[] { "gone.jpg" }, Names(store.getDeletedFilesFromDatabase()));
            Assert.Equal(new[] { "gone.jpg" }, Names(store.getDeletedFilesFromDatabase(Reader)));
            Assert.Empty(Names(store.getDeletedFilesFromDatabase("another reader")));
            // hidden.sys is the only file with attribute 2, the hidden flag.
            Assert.Equal(new[] { "hidden.sys" }, Names(store.getHiddenFilesFromDatabase(Reader)));
            Assert.Equal(new[] { "Old" }, Names(store.getDeletedFoldersFromDatabase()));
            // Five of the six files are not deleted.
            Assert.Equal(5, store.getNonDeletedFilesFromDatabase().Tables[0].Rows.Count);
            Assert.Equal(new[] { "Docs", "Empty", "Root" }, Names(store.getNonDeletedFoldersFromDatabase()));
        }

        [Fact]
        public void KeepsTheDataRunsOfAFile()
        {
            DataAccessLayerClass store = NewStore();
            SysFile file = File(300, 10, "runs.bin");
            file.IsDataResident = false;
            // Offsets holds the first run's byte start, while the runs themselves go into their
            // own table.
            file.Offsets = new List<long> { 40960 };
            file.VMReaderStream = new List<DataRunAttribute>
            {
                new DataRunAttribute { Index = 10, ClusterLength = 2 },
                new DataRunAttribute { Index = 20, ClusterLength = 3 },
                new DataRunAttribute { Index = 30, ClusterLength = 4 }
            };
            store.Insert(file, null);
            store.commitTransaction();

            DataRow row = store.getFileFromDataBase(file.FileID, file.FolderPath, "2048").Tables[0].Rows[0];
            // The file row keeps that first offset as DataRunAttributeStartIndex.
            Assert.Equal("40960", row["DataRunAttributeStartIndex"].ToString());
            // Runs are looked up by the file's CompleteId and come back in stored order.
            DataRow[] runs = store.getDataRunAttributesFromDataBase((string)row["CompleteId"]).Tables[0].Rows.Cast<DataRow>().ToArray();
            Assert.Equal(new long[] { 10, 20, 30 }, runs.Select(run => (long)run["StartIndex"]));
            // Each run links to its neighbours by start index, with −1 at both ends: the run at 20
            // has 10 before it and 30 after it.
            Assert.Equal(new long[] { -1, 10, 20 }, runs.Select(run => (long)run["PreviousIndex"]));
            Assert.Equal(new long[] { 20, 30, -1 }, runs.Select(run => (long)run["NextIndex"]));
            Assert.Equal(new long[] { 2, 3, 4 }, runs.Select(run => (long)run["ClusterLength"]));
            // An unknown ID gives an empty table, not null.
            Assert.Empty(store.getDataRunAttributesFromDataBase("no such file").Tables[0].Rows.Cast<DataRow>());
        }
    }
}
