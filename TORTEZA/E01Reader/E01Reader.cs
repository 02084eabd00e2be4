using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Text;
using TORTEZA.FileSystemItems;
using TORTEZA.FileSystemReaderManager;
using TORTEZA.FileSystemReader;
using TORTEZA.Storage;
using QUABEVIK.Libewfcs;
using QUABEVIK.Libewfcs.StreamService;
using log4net;
using log4net.Config;
using File = System.IO.File;
using System.Reflection;
using System.Data;
using StorageDAL;
using System.Collections.Concurrent;

namespace TORTEZA.E01Reader
{
    /// <summary>
    /// Works in two modes. A set FileSystemReader means one reader for the whole image; the
    /// single-volume path also puts that reader in LstFileSystRedr. A null FileSystemReader means a
    /// partitioned image served only from LstFileSystRedr. During Scan, FileSystemReader is pointed
    /// at the reader in progress and restored afterwards, and the browsing methods check
    /// FileSystemReader first before falling back to the list.
    /// </summary>
    public class E01Reader : IStorageReader
    {
        #region Private Variables

        /// <summary>
        /// Cleared at the start of Scan and set again in its finally block and by StopScan. While
        /// it is set, the scan loop stops before the next reader, and RaiseFileFoundEvent and
        /// RaiseFolderFoundEvent skip their database inserts.
        /// </summary>
        private bool m_isStopScan;
        /// <summary>
        /// Obtained from DataAccessLayerClass.Instance() in Scan and null until then, so the
        /// methods that query or insert records depend on Scan having run first on this instance.
        /// </summary>
        public StorageDAL.DataAccessLayerClass m_DALInstance;
        /// <summary>
        /// Static, so it is shared by every E01Reader in the process. Scan adds this instance's
        /// ReaderID once, guarded by Contains, and nothing in this class removes entries.
        /// </summary>
        public static List<string> m_sqliteConnectionList = new List<string>();

        private string m_strReaderID;
        private string m_strFilePath;

        /// <summary>
        /// This variable holds the partition level 
        /// </summary>
        private string m_strPartitionLevel;

        /// <summary>
        /// The provider, the reader and the stream are built in that order, each wrapping the one
        /// before it; every byte this class reads from the image goes through ImageStream.
        /// </summary>
        private EWFSegmentFileStreamProvider m_objSegmentProvider;
        private EWFImageStream m_objImageStream;
        private EWFImageReader m_objImageReader;
        private IFileSystemReader m_objFileSystemReader;
        /// <summary>
        /// Filled alongside LstPartitions, so index i of each refers to the same partition; Search
        /// and GetFolderFiles rely on that pairing when they take a reader from the position of a
        /// partition in LstPartitions.
        /// </summary>
        private List<IFileSystemReader> m_lstFileSystRedr;

        /// <summary>
        /// key for dictionary : file system reader.
        /// </summary>
        private Dictionary<string, ReaderCollection> m_objReaderCollMap;
        /// <summary>
        /// Holds files whose parent folder had not been raised when they arrived, keyed by
        /// FileNodeNumber. A second file with the same node number makes Dictionary.Add throw,
        /// which the file handler logs. ProcessWaitingFiles sends the held files out after each
        /// reader, and Scan clears the collection before the next one.
        /// </summary>
        private Dictionary<long, SysFile> m_objWatingFileCollection;

        /// <summary>
        /// Assigned only by the parameterized constructor; an instance made with the default
        /// constructor has no logger.
        /// </summary>
        private ILog LogFile;

        #endregion Private Variables

        #region private
        /// <summary>
        /// Used by the Read overload that takes no FileID; it must be set before that overload is
        /// called.
        /// </summary>
        private SysFile m_objFileToPreview;
        /// <summary>
        /// Node numbers of folders already raised on the single-reader path of the handlers, used
        /// to decide whether a new folder or file can be raised now or must wait; the partitioned
        /// path keeps the same list per reader in ReaderCollection. Scan's finally block sets it to
        /// null.
        /// </summary>
        private List<long> m_lstRaisedIds;
        //Need to IO Operation in file system.
        private List<SysFolder> m_lstWaiting;
        /// <summary>
        /// Holds the FolderNodeNumber of every entry in m_lstWaiting, so a waiting folder can tell
        /// whether its parent is itself still waiting.
        /// </summary>
        private List<long> m_lstWaitingIds;
        /// <summary>
        /// Kept by Scan for the event handlers, which read ScanMode and TmpStoragePath from it
        /// while NormalScan runs.
        /// </summary>
        private FSReaderScanParams m_objScanParam;
        #endregion

        #region Constructors

        /// <summary>
        /// default constroctor
        /// </summary>
        public E01Reader()
        {
            // No image is opened here and no readers, partitions or lists are created; only the
            // counters, the flags and a new ReaderID are set.
            m_isStopScan = false;
            m_DALInstance = null;
            orphanCount = 0;
            waitingCount = 0;
            _isStopGetFolderObjects = false;

            FilePath = null;
            ImageReader = null;
            ImageStream = null;
            FileSystemReader = null;

            // A new GUID per instance. It is stamped on every PartitionId built here and is the
            // key Scan uses to ask the database whether this image was stored before.
            ReaderID = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Constructurr
        /// First prioritu is given to Partition Based File System Reader
        /// In case the reader based on partition is not found, try to identify the File System at offset 0
        /// </summary>
        /// <param name="p_objFSReaderParams"></param>
        public E01Reader(FileSystemReaderParams p_objFSReaderParams)
        {
            m_isStopScan = false;
            m_DALInstance = null;
            orphanCount = 0;
            waitingCount = 0;
            _isStopGetFolderObjects = false;

            // Named logger; XmlConfigurator.Configure on the next line loads the log4net settings
            // from the application configuration on each construction.
            LogFile = LogManager.GetLogger("E01 Reader");           
            XmlConfigurator.Configure();

            // The manager picks a file system reader from the boot sector block and partition info
            // placed in p_objFSReaderParams; it is asked once for offset 0, or once for each
            // partition the table walk finds.
            FileSystemReaderManager.FileSystemReaderManager objFSReaderManager = new FileSystemReaderManager.FileSystemReaderManager();

            //Very rare occurence, user might be rename the file extension
            FilePath = p_objFSReaderParams.DriveFilePath;
            // Rewrites the path with its own extension in upper case, so "C:\img\disk.e01" becomes
            // "C:\img\disk.E01". The path must contain a dot: with none, LastIndexOf returns -1
            // and Substring throws before UpdateExtension runs.
            FilePath = UpdateExtension(FilePath, FilePath.Substring(FilePath.LastIndexOf(".")));

            // If EWFImageReader throws, the exception is caught without logging and construction
            // goes on with ImageReader null.
            SegmentProvider = new EWFSegmentFileStreamProvider();
            try
            {
                ImageReader = new EWFImageReader(SegmentProvider, FilePath);
            }
            catch (Exception ex)
            {
            }
            
            // The stream is built here, after the try, whether or not the reader could be opened.
            ImageStream = new EWFImageStream(ImageReader);
            ReaderID = Guid.NewGuid().ToString();

            // The same ReaderID is placed in the params, so the manager is handed this image's id
            // along with each boot sector.
            p_objFSReaderParams.ReaderID = ReaderID;
            // The first 512 bytes of the freshly opened stream. The same block serves as the
            // offset-0 boot sector and, in the partition walk, as the MBR.
            p_objFSReaderParams.BootSectorBlock = GetBootSectorBlock(ImageStream);

            // BitConverter.ToString joins the bytes as dashed hex pairs, so bytes EB 52 give
            // "EB-52". Removing the dashes leaves "EB52", which makes the check below a search for
            // a byte run in hex text.
            string strBootSector = BitConverter.ToString(p_objFSReaderParams.BootSectorBlock).Replace("-", "");

            // When the sector holds this fixed byte run, the image is read as a partitioned disk
            // straight away; otherwise it is first tried as a single volume starting at offset 0.
            if (strBootSector.Contains("4D697373696E67206F7065726174696E672073797374656D"))
            {
                ReadAllPartitions(p_objFSReaderParams, objFSReaderManager);
            }

            else
            {
                try
                {
                    // With no partition table entry there is no offset to use as the id, so a
                    // random int fills PartitionIdOrOffset. Lookups in this mode go through
                    // FileSystemReader directly, so the value does not need to match a reader's
                    // PartitionOffset.
                    Random objRandom = new Random();
                    m_objWatingFileCollection = new Dictionary<long, SysFile>();
                    LstPartitions = new List<PartitionInfo>();

                    PartitionInfo tmpPartitionInfo = new PartitionInfo()
                    {
                        PartitionID = new PartitionId()
                        {
                            ReaderId = ReaderID,
                            PartitionIdOrOffset = objRandom.Next()//dummy in this case
                        },
                        PartitionLabel = "Device" + m_shrtDeviceCountr++
                    };

                    LstPartitions.Add(tmpPartitionInfo);

                    p_objFSReaderParams.PartitionInfo = tmpPartitionInfo;

                    // If the manager returns null, reading FileSystemReader.ReaderID below throws
                    // NullReferenceException. That sends control to the catch and so to the
                    // partition walk.
                    FileSystemReader = objFSReaderManager.GetFileSystemReader(p_objFSReaderParams);

                    m_objReaderCollMap = new Dictionary<string, ReaderCollection>();
                    ReaderCollection objRC = new ReaderCollection();
                    // One ReaderCollection per reader, keyed by the reader's ReaderID; it holds
                    // that reader's raised and waiting folder lists during Scan.
                    m_objReaderCollMap.Add(FileSystemReader.ReaderID, objRC);

                    LstFileSystRedr = new List<IFileSystemReader>();
                    LstFileSystRedr.Add(FileSystemReader);
                }
                catch (Exception ex)
                {
                    // Any failure of the single-volume attempt falls back to walking the partition
                    // tables, which rebuilds every collection from scratch.
                    ReadAllPartitions(p_objFSReaderParams, objFSReaderManager);
                }
            }

            // These are the lists for the single-reader path of the folder handler. They are
            // created after either branch.
            m_lstRaisedIds = new List<long>();
            m_lstWaiting = new List<SysFolder>();
            m_lstWaitingIds = new List<long>();

            objFSReaderManager = null;
            // Construction used the counter to number devices. Scan and the handlers count roots
            // from 0 again and use the counter as an index into LstPartitions.
            m_shrtDeviceCountr = 0;
            m_partitionCounter = 0;
        }

        /// <summary>
        /// Check for GPT signature
        /// This method is used to check whether the header has GPT partition(s)
        /// </summary>
        /// <param name="p_Byte"></param>
        /// <returns></returns>
        private bool CheckForGptHeader(byte[] p_Byte)
        {
            // Offset 450 is 446 plus 4, the type byte of the first partition entry, the same place
            // ReadMBR reads it from; 0xEE is the value ReadMBR handles as GPT. A block shorter
            // than 451 bytes makes ReadByte throw, which is logged and yields false.
            bool bReturn = false;
            MemoryStream objMemoryStream = null;
            BinaryReader objBinaryReader = null;
            try
            {
                objMemoryStream = new MemoryStream(p_Byte);
                objBinaryReader = new BinaryReader(objMemoryStream);
                objBinaryReader.BaseStream.Seek(450, SeekOrigin.Begin);
                byte btPartitionID = objBinaryReader.ReadByte();

                if (btPartitionID == 0xee)
                    bReturn = true;
            }
            catch (Exception Ex)
            {
                LogFile.Error(Ex.Message);
                LogFile.Error(Ex.StackTrace);
            }

            return bReturn;
        }

        private void ReadAllPartitions(FileSystemReaderParams p_objFSReaderParams, FileSystemReaderManager.FileSystemReaderManager p_objFSReaderManager)
        {
            // New collections drop whatever the single-volume attempt may have added before it
            // failed.
            LstPartitions = new List<PartitionInfo>();
            m_objReaderCollMap = new Dictionary<string, ReaderCollection>();
            m_objWatingFileCollection = new Dictionary<long, SysFile>();
            LstFileSystRedr = new List<IFileSystemReader>();
            // The offset-0 probe may have counted a device already.
            m_shrtDeviceCountr = 0;
            // Starts at the MBR with both offsets 0, because LBAs in the primary table are
            // absolute.
            ReadMBR(p_objFSReaderParams.BootSectorBlock, p_objFSReaderParams, p_objFSReaderManager, 0);
        }

        private void ReadMBR(byte[] p_btMBR, FileSystemReaderParams p_objFSReaderParams, FileSystemReaderManager.FileSystemReaderManager p_objFSReaderManager, long p_lngOffset, long p_lngExtendedOffset = 0)
        {
            // Reads one partition table. p_btMBR is the sector holding it, p_lngOffset is that
            // sector's byte position in the image, and p_lngExtendedOffset is the start of the
            // outermost extended partition, 0 while the primary MBR is read. Volumes that get a
            // reader are added to the shared collections, and extended entries recurse into the
            // next table.
            long lngOffset = 0;
            long lngTotalSpace = 0;
            // Four entries of 16 bytes each.
            byte[] btPartition = new byte[64];

            MemoryStream objMemoryStream = null;
            BinaryReader objBinaryReader = null;

            byte btFileSystemID;
            byte[] btReadSector = null;
            byte[] btDataBuffer = null;

            List<PartitionInfo> lstPI = null;

            // The entry table begins at byte 446 of the sector; only those 64 bytes are kept.
            objMemoryStream = new MemoryStream(p_btMBR);
            objMemoryStream.Seek(446, SeekOrigin.Begin);
            objMemoryStream.Read(btPartition, 0, 64);
            objMemoryStream.Flush();
            objMemoryStream.Close();

            objMemoryStream = new MemoryStream(btPartition);
            objBinaryReader = new BinaryReader(objMemoryStream);
            // Skips the status byte and the three start CHS bytes of entry 0, so the first read
            // below is its type byte.
            objMemoryStream.Seek(4, SeekOrigin.Begin);
            //For each partition entry
            for (int intIndex = 0; intIndex < 4; intIndex++)
            {
                PartitionInfo tmpPartitionInfo = new PartitionInfo();
                PartitionId tmpPartitionId = new PartitionId();

                IFileSystemReader objFSReader = null;

                btReadSector = new byte[512];

                btFileSystemID = objBinaryReader.ReadByte();
                // An empty type ends the whole table, not just this entry: the later entries are
                // not read, and control returns to the caller or out of a nested extended table.
                if (btFileSystemID == 0)
                {
                    return;
                }

                objMemoryStream.Seek(3, SeekOrigin.Current);    //In MBR, sector start is in a 4 byt lochgcal address
                // The start LBA counts sectors; multiplying by 512 gives bytes, so LBA 2048 gives
                // 1048576. The cast to long before the multiply keeps offsets above 2 GiB from
                // overflowing int.
                lngOffset = (long)objBinaryReader.ReadInt32() * 512;
                // Inside an extended partition the LBA is relative: a logical's to its own EBR, a
                // link to the next EBR's to the start of the extended partition.
                lngOffset += (btFileSystemID == 0x05 || btFileSystemID == 0x0F) && p_lngExtendedOffset != 0 ? p_lngExtendedOffset : p_lngOffset;   //this is very rare occurence, we might hit a valid extended partition
                                            //Partition id/offset value
                tmpPartitionId.PartitionIdOrOffset = lngOffset;
                tmpPartitionId.ReaderId = ReaderID;
                tmpPartitionInfo.PartitionID = tmpPartitionId;

                // The total is kept as a count of sectors: here TotalSpace is in sectors, while
                // GetGPTEntries stores bytes in it.
                lngTotalSpace = objBinaryReader.ReadInt32();    //Total sectors
                tmpPartitionInfo.Offset = lngOffset;
                tmpPartitionInfo.OffsetInSectors = lngOffset / 512;
                tmpPartitionInfo.TotalSpace = lngTotalSpace;

                // Skips the next entry's status byte and start CHS bytes, landing on its type
                // byte. Each pass moves 1 + 3 + 4 + 4 + 4 = 16 bytes, the size of one entry.
                objMemoryStream.Seek(4, SeekOrigin.Current);    //Total sectors
                //In this case there is no need to calculate actual offset from beginning of stream
                //Since the seek is already on beginning of the boot sector


                LogFile.Debug("File System Id found : " + btFileSystemID);

                // Only the FAT32, FAT32 LBA, NTFS and GPT cases set FileSystemType; the other
                // cases only log. For the non-extended ones, the reader lookup below is still
                // tried with the type left at its default.
                switch (btFileSystemID)
                {
                    //File in OSPreBoot or WINRE
                    case 0x01:
                        LogFile.Debug("File System detected : " + FileSystemType.FAT12);
                        break;
                    //Hidden FAT 16 due to Mode C BIOS
                    case 0x04:
                        LogFile.Debug("File System detected : " + FileSystemType.FAT16);
                        break;
                    //FAT32 Hard Drive
                    case 0x0B:
                        tmpPartitionInfo.FileSystemType = FileSystemType.FAT32;
                        LogFile.Debug("File System detected : " + FileSystemType.FAT32);
                        break;
                    //Hidden File Allocation Table 32-bit Hard Drive
                    case 0x0C:
                        tmpPartitionInfo.FileSystemType = FileSystemType.FAT32_LBA;
                        LogFile.Debug("File System detected : " + FileSystemType.FAT32_LBA);
                        break;
                    //Extended partition table
                    case 0x05:
                        // The extended table's first sector is read at the partition's start and
                        // parsed the same way. The volumes it describes are added before this loop
                        // moves on to the next primary entry.
                        btReadSector = new byte[512];
                        ImageStream.Seek(lngOffset, SeekOrigin.Begin);
                        ImageStream.Read(btReadSector, 0, 512);
                        // A primary extended entry at LBA 1000000 gives 512000000, which becomes
                        // both offsets of the nested call. In that EBR, a logical entry at LBA 63
                        // sits at 512000000 + 32256 = 512032256. A link entry at LBA 500000 sits
                        // at 512000000 + 256000000 = 768000000 and is read with the extended base
                        // still at 512000000.
                        ReadMBR(btReadSector, p_objFSReaderParams, p_objFSReaderManager, lngOffset, p_lngExtendedOffset == 0 ? lngOffset : p_lngExtendedOffset);
                        LogFile.Debug("File System detected : " + FileSystemType.EXTENDED);
                        break;
                    //Extended partition table (LBA)
                    case 0x0F:
                        btReadSector = new byte[512];
                        ImageStream.Seek(lngOffset, SeekOrigin.Begin);
                        ImageStream.Read(btReadSector, 0, 512);
                        ReadMBR(btReadSector, p_objFSReaderParams, p_objFSReaderManager, lngOffset, p_lngExtendedOffset == 0 ? lngOffset : p_lngExtendedOffset);
                        LogFile.Debug("File System detected : " + FileSystemType.EXTENDED_LBA);
                        break;
                    //File in FAT XP set-up
                    case 0x12:
                        LogFile.Debug("File System detected : " + FileSystemType.CONFIGURATION);
                        break;
                    //Diagnostic Partition
                    case 0x42:
                        LogFile.Debug("File System detected : " + FileSystemType.DIAGNOSTIC);
                        break;
                    //Used by NTFS and HPFS file systems
                    case 0x07:
                        tmpPartitionInfo.FileSystemType = FileSystemType.NTFS;
                        LogFile.Debug("File System detected : " + FileSystemType.NTFS);
                        break;
                    //GPT Partition with a logical offset
                    case 0xEE:
                        tmpPartitionInfo.FileSystemType = FileSystemType.GPT;
                        LogFile.Error("File System detected : " + FileSystemType.GPT);

                        // Reads the first 17408 bytes: the MBR, the GPT header and 16384 bytes of
                        // entries. GetGPTEntries walks these as up to 128 entries of 128 bytes
                        // starting at byte 1024, and 1024 + 128 × 128 = 17408.
                        ImageStream.Seek(0, SeekOrigin.Begin);
                        btDataBuffer = new byte[17408];
                        ImageStream.Read(btDataBuffer, 0, 17408);
                        lstPI = GetGPTEntries(btDataBuffer);
                        break;
                    default:
                        LogFile.Debug("No File System detected..!!");
                        break;
                }

                // When GPT entries were found they are used in place of this entry, which then
                // gets no reader of its own; each GPT partition gets its boot sector read and a
                // reader lookup.
                if (lstPI != null && lstPI.Count > 0)
                {
                    for (int intExt = 0; intExt < lstPI.Count; intExt++)
                    {
                        try
                        {
                            tmpPartitionInfo = lstPI[intExt];
                            // The label takes the current count, but the count only moves when a
                            // reader is found, so device numbers stay consecutive across skipped
                            // partitions. The GPT name read by GetGPTEntries is overwritten here.
                            tmpPartitionInfo.PartitionLabel = "Device" + m_shrtDeviceCountr;

                            p_objFSReaderParams.PartitionInfo = tmpPartitionInfo;
                            p_objFSReaderParams.BootSectorBlock = ReadBootSector(ref tmpPartitionInfo);

                            // A null reader means no reader suits the volume, and it is left out
                            // of all three collections. An exception for one partition is
                            // swallowed, and the loop goes on to the next.
                            objFSReader = p_objFSReaderManager.GetFileSystemReader(p_objFSReaderParams);
                            ReaderCollection objRC = new ReaderCollection();
                            if (objFSReader != null)
                            {
                                m_objReaderCollMap.Add(objFSReader.ReaderID, objRC);
                                LstFileSystRedr.Add(objFSReader);
                                // Partitions and readers share positions: only a partition with a
                                // reader is listed and numbered.
                                LstPartitions.Add(tmpPartitionInfo);
                                m_shrtDeviceCountr++;
                            }
                        }
                        catch (Exception ex)
                        { }
                    }
                }
                else
                {
                    // Extended entries were handled by the recursion above and are not volumes
                    // themselves.
                    if (btFileSystemID != 0x05 && btFileSystemID != 0x0F)
                    {
                        ImageStream.Seek(lngOffset, SeekOrigin.Begin);
                        ImageStream.Read(btReadSector, 0, 512);
                        tmpPartitionInfo.PartitionLabel = "Device" + m_shrtDeviceCountr;

                        p_objFSReaderParams.PartitionInfo = tmpPartitionInfo;
                        // The params get their own copy of the sector before the manager inspects
                        // it.
                        p_objFSReaderParams.BootSectorBlock = (byte[])btReadSector.Clone();

                        objFSReader = p_objFSReaderManager.GetFileSystemReader(p_objFSReaderParams);

                        ReaderCollection objRC = new ReaderCollection();
                        if (objFSReader != null)
                        {
                            m_objReaderCollMap.Add(objFSReader.ReaderID, objRC);
                            LstFileSystRedr.Add(objFSReader);
                            LstPartitions.Add(tmpPartitionInfo);
                            m_shrtDeviceCountr++;
                        }
                    }
                }
            }
        }

        #endregion Constructors

        #region Interface Methods

        /// <summary>
        /// Reads the data of the given file through the matching file system reader
        /// </summary>
        public int Read(FileID p_objFileID, out byte[] p_btBuffer, long p_lngOffset, int p_intSize)
        {
            // Reads through FileSystemReader when it is set; otherwise the file's partition offset
            // picks the reader from LstFileSystRedr. Returns the reader's count, or 0 with a null
            // buffer when there is no reader at all.
            int intReadDataSize = 0;
            p_btBuffer = null;

            if (FileSystemReader != null)
                intReadDataSize = FileSystemReader.Read(p_objFileID, out p_btBuffer, p_lngOffset, p_intSize);
            else if (LstFileSystRedr != null && LstFileSystRedr.Count > 0)
            {
                short shrtIndex = getIndexOfFileSystemReader(p_objFileID);
                intReadDataSize = LstFileSystRedr[shrtIndex].Read(p_objFileID, out p_btBuffer, p_lngOffset, p_intSize);
            }
            return intReadDataSize;
        }

        private short getIndexOfFileSystemReader(FileID p_objFileID)
        {
            // Matches the file's parent partition offset to each reader's PartitionOffset. With
            // readers at 1048576 and 105906176, a file whose parent id holds 105906176 gets index
            // 1. With no match, or when the access throws, index 0 is returned and the first
            // reader is used.
            short shrtIndex = 0;
            try
            {
                long lngOffset;
                long lngReaderOffset = p_objFileID.ParentFolderID.PartitionID.PartitionIdOrOffset;
                for (int i = 0; i < LstFileSystRedr.Count; i++)
                {
                    lngOffset = LstFileSystRedr[i].PartitionOffset;
                    if (lngReaderOffset == lngOffset)
                    {
                        shrtIndex = (short)i;
                        break;
                    }
                }
            }
            catch (Exception Ex)
            {
                LogFile.Error(Ex.Message);
                LogFile.Error(Ex.StackTrace);
            }
            return shrtIndex;
        }

        /// <summary>
        /// Reads the data of the file to preview through the matching file system reader
        /// </summary>
        public int Read(out byte[] p_btBuffer, long p_lngOffset, int p_intSize)
        {
            // Same dispatch as the FileID overload, applied to FileToPreview. A null FileToPreview
            // throws NullReferenceException, which is not caught here.
            int intReadDataSize = 0;
            p_btBuffer = null;
            if (FileSystemReader != null)
                intReadDataSize = FileSystemReader.Read(FileToPreview.FileID, out p_btBuffer, p_lngOffset, p_intSize);
            else if (LstFileSystRedr != null && LstFileSystRedr.Count > 0)
            {
                short shrtIndex = getIndexOfFileSystemReader(FileToPreview.FileID);
                intReadDataSize = LstFileSystRedr[shrtIndex].Read(FileToPreview.FileID, out p_btBuffer, p_lngOffset, p_intSize);
            }
            return intReadDataSize;
        }

        public SysFile[] GetFiles(FileID[] p_objFileIDs)
        {
            // Only the first ID chooses the reader, so all IDs are expected to lie in one
            // partition. In partitioned mode an empty array makes the [0] access throw.
            SysFile[] objFiles = null;
            if (FileSystemReader != null)
                objFiles = FileSystemReader.ReadFileNodes(p_objFileIDs);
            else if (LstFileSystRedr != null && LstFileSystRedr.Count > 0)
            {
                short shrtIndex = getIndexOfFileSystemReader(p_objFileIDs[0]);
                objFiles = LstFileSystRedr[shrtIndex].ReadFileNodes(p_objFileIDs);
            }
            return objFiles;
        }

        /// <summary>
        /// Search algorithm currently supports only "search by name", 
        /// The support to search by "name, created, modified and last access time" will be added in future
        /// It is highly recommended to pass the collection of object received from GetSubFolders method to this method
        /// </summary>
        /// <param name="p_objSearchReaderParams"></param>
        public void Search(SearchReaderParams p_objSearchReaderParams)
        {
            List<object> tmpFiles = null;
            object[] objFilesFolders = null;
            DateTime lastEntryTime = DateTime.MinValue;

            SysFile objSysFile = null;
            EDBFile objEDBFile = null;

            // Returns without searching unless the params and FoldersToSearch are present and From
            // is neither DateTime.MinValue nor DateTime.MaxValue. This holds for a name search
            // too, which never reads the dates.
            if (p_objSearchReaderParams == null || p_objSearchReaderParams.FoldersToSearch == null || p_objSearchReaderParams.From.Equals(DateTime.MinValue) || p_objSearchReaderParams.From.Equals(DateTime.MaxValue))
                return;

            try
            {
                tmpFiles = p_objSearchReaderParams.FoldersToSearch;

                // Each entry is cast to SysFolder. An entry of another type throws
                // InvalidCastException, which the outer handler catches, and that ends the whole
                // search.
                foreach (SysFolder objFolder in tmpFiles)
                {
                    try
                    {
                        if (FileSystemReader != null)
                            objFilesFolders = FileSystemReader.GetFolderObjects(objFolder.FolderID);
                        else if (LstFileSystRedr != null && LstFileSystRedr.Count > 0)
                        {
                            IFileSystemReader objTmpFSReader = null;
                            int intIndex = 0;
                            // The reader sits at the same position in LstFileSystRedr as the
                            // matching partition in LstPartitions. If no partition matches,
                            // objTmpFSReader stays null, the call below throws, and that folder is
                            // skipped after logging.
                            foreach (var item in LstPartitions)
                            {
                                if (item.PartitionID.PartitionIdOrOffset == objFolder.FolderID.PartitionID.PartitionIdOrOffset)
                                {
                                    objTmpFSReader = LstFileSystRedr[intIndex];
                                    break;
                                }
                                intIndex++;
                            }
                            //Selecting correct reader
                            objFilesFolders = objTmpFSReader.GetFolderObjects(objFolder.FolderID);
                        }

                        if (objFilesFolders != null && objFilesFolders.Length > 0)
                        {
                            foreach (var item in objFilesFolders)
                            {
                                //Verify search condition
                                try
                                {
                                    // The type comparison is exact, so an EDBFile never enters the
                                    // SysFile branch and is handled by its own branch below.
                                    // Results are only reported through eFileFound; nothing is
                                    // returned.
                                    if (item != null && item.GetType() == typeof(SysFile))
                                    {
                                        objSysFile = (SysFile)item;

                                        // A name search takes no date; the others take the
                                        // created, modified or last-access time.
                                        if (p_objSearchReaderParams.FilterType != SearchFilterType.SearchByName)
                                        {
                                            // The time tested follows FilterType. A file is kept
                                            // when From ≤ time ≤ To, with both ends inclusive.
                                            if (p_objSearchReaderParams.FilterType == SearchFilterType.SearchByCreated)
                                                lastEntryTime = objSysFile.Created;
                                            else if (p_objSearchReaderParams.FilterType == SearchFilterType.SearchByModified)
                                                lastEntryTime = objSysFile.Modified;
                                            else if (p_objSearchReaderParams.FilterType == SearchFilterType.SearchByAccessed)
                                                lastEntryTime = objSysFile.LastAccess;

                                            //This is possible only when search criteria are based on datetime
                                            if (lastEntryTime >= p_objSearchReaderParams.From && lastEntryTime <= p_objSearchReaderParams.To)
                                            {
                                                //Serach by TextToSearch , if it is empty then all files will return
                                                if (!string.IsNullOrEmpty(objSysFile.Name) && !string.IsNullOrEmpty(p_objSearchReaderParams.TextToSearch) && objSysFile.Name.ToLower().Contains(p_objSearchReaderParams.TextToSearch.ToLower()))
                                                {
                                                    if (eFileFound != null)
                                                        eFileFound(objSysFile);
                                                }
                                                else if (string.IsNullOrEmpty(p_objSearchReaderParams.TextToSearch))
                                                {
                                                    // With no search text, a date search reports every
                                                    // file in range.
                                                    if (eFileFound != null)
                                                        eFileFound(objSysFile);
                                                }
                                            }
                                        }
                                        else
                                        {    //Serach by TextToSearch , if it is empty then all files will return
                                            // Case-insensitive substring match, so the text
                                            // "Report" matches "annual_report.pdf". A name search
                                            // with empty text reports nothing, unlike the date
                                            // searches.
                                            if (!string.IsNullOrEmpty(objSysFile.Name) && !string.IsNullOrEmpty(p_objSearchReaderParams.TextToSearch) && objSysFile.Name.ToLower().Contains(p_objSearchReaderParams.TextToSearch.ToLower()))
                                            {
                                                if (eFileFound != null)
                                                    eFileFound(objSysFile);
                                            }
                                        }
                                    }
                                    else if (item != null && item.GetType() == typeof(EDBFile))
                                    {
                                        // Same rules as the SysFile branch, applied to EDBFile's
                                        // own Name and time fields.
                                        objEDBFile = (EDBFile)item;

                                        if (p_objSearchReaderParams.FilterType != SearchFilterType.SearchByName)
                                        {
                                            if (p_objSearchReaderParams.FilterType == SearchFilterType.SearchByCreated)
                                                lastEntryTime = objEDBFile.Created;
                                            else if (p_objSearchReaderParams.FilterType == SearchFilterType.SearchByModified)
                                                lastEntryTime = objEDBFile.Modified;
                                            else if (p_objSearchReaderParams.FilterType == SearchFilterType.SearchByAccessed)
                                                lastEntryTime = objEDBFile.LastAccess;

                                            //This is possible only when search criteria are based on datetime
                                            if (lastEntryTime >= p_objSearchReaderParams.From && lastEntryTime <= p_objSearchReaderParams.To)
                                            {
                                                //Serach by TextToSearch , if it is empty then all files will return
                                                if (!string.IsNullOrEmpty(objEDBFile.Name) && !string.IsNullOrEmpty(p_objSearchReaderParams.TextToSearch) && objEDBFile.Name.ToLower().Contains(p_objSearchReaderParams.TextToSearch.ToLower()))
                                                {
                                                    if (eFileFound != null)
                                                        eFileFound(objEDBFile);
                                                }
                                                else if (string.IsNullOrEmpty(p_objSearchReaderParams.TextToSearch))
                                                {
                                                    if (eFileFound != null)
                                                        eFileFound(objEDBFile);
                                                }
                                            }
                                        }
                                        else
                                        {    //Serach by TextToSearch , if it is empty then all files will return
                                            if (!string.IsNullOrEmpty(objEDBFile.Name) && !string.IsNullOrEmpty(p_objSearchReaderParams.TextToSearch) && objEDBFile.Name.ToLower().Contains(p_objSearchReaderParams.TextToSearch.ToLower()))
                                            {
                                                if (eFileFound != null)
                                                    eFileFound(objEDBFile);
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    this.LogFile.Error("Exception iterating File Collection..!!!");
                                    this.LogFile.Error(ex.Message);
                                    this.LogFile.Error(ex.StackTrace);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        this.LogFile.Error("Exception iterating Folder Collection..!!!");
                        this.LogFile.Error(ex.Message);
                        this.LogFile.Error(ex.StackTrace);
                    }
                }
            }
            catch (Exception ex)
            {
                LogFile.Error(ex.Message);
                LogFile.Error(ex.StackTrace);
            }
        }

        public bool GetFolderFiles(FolderID p_objFolderID)
        {
            // Reports the file objects of one folder through eFileFound and returns true; it
            // returns false only when an exception is caught. When no partition matches, nothing
            // is raised and true is still returned.
            object[] objFilesFolders = null;
            bool bReturn = false;
            SysFile objFile = null;
            try
            {
                if (FileSystemReader != null)
                {
                    objFilesFolders = FileSystemReader.GetFolderObjects(p_objFolderID);

                    foreach (var item in objFilesFolders)
                    {
                        if (item != null && (item.GetType() == typeof(SysFile) || item.GetType() == typeof(EDBFile)))
                        {
                            objFile = (SysFile)item;
                            if (eFileFound != null)
                                eFileFound(objFile);
                        }
                    }
                }
                else if (LstFileSystRedr != null && LstFileSystRedr.Count > 0)
                {
                    IFileSystemReader objTmpFSReader = null;
                    int intIndex = 0;
                    // Same position-based reader lookup as Search.
                    foreach (var item in LstPartitions)
                    {
                        if (item.PartitionID.PartitionIdOrOffset == p_objFolderID.PartitionID.PartitionIdOrOffset)
                        {
                            objTmpFSReader = LstFileSystRedr[intIndex];
                            break;
                        }
                        intIndex++;
                    }

                    if (objTmpFSReader != null)
                    {
                        objFilesFolders = objTmpFSReader.GetFolderObjects(p_objFolderID);

                        foreach (var item in objFilesFolders)
                        {
                            if (item != null && (item.GetType() == typeof(SysFile) || item.GetType() == typeof(EDBFile)))
                            {
                                objFile = (SysFile)item;
                                if (eFileFound != null)
                                    eFileFound(objFile);
                            }
                        }
                    }
                }

                bReturn = true;
            }
            catch (Exception ex)
            {
                LogFile.Error(ex.Message);
                LogFile.Error(ex.StackTrace);
            }
            return bReturn;
        }

        public List<SysFolder> GetSubFolders(FolderID p_objFolderID)
        {
            List<SysFolder> objReturnFolders = null;
            // The folder's partition has its own reader; a bare volume has only one.
            IFileSystemReader objTmpFSReader = FileSystemReader ?? LstFileSystRedr.FirstOrDefault(reader => reader.PartitionOffset == p_objFolderID.PartitionID.PartitionIdOrOffset);
            object[] objFilesFolders = objTmpFSReader == null ? null : objTmpFSReader.GetFolderObjects(p_objFolderID);
            if (objFilesFolders != null)
                objReturnFolders = objFilesFolders.OfType<SysFolder>().ToList();
            return objReturnFolders;
        }

        public bool Scan(FSReaderScanParams p_objScanParams)
        {
            // Either scans the image or, for an image already in the database, reloads it, then
            // commits once. Returns true when at least one reader's NormalScan succeeded or the
            // reload ran. Either way, the finally block restores FileSystemReader, drops the
            // single-reader lists, closes the image and sets m_isStopScan.
            bool bReturn = false;
            // The single reader of a bare volume, or null for a partitioned image: the loops
            // below point FileSystemReader at each reader and finally gives it back.
            IFileSystemReader objImageReader = FileSystemReader;

            if (ImageReader != null)
            {
                // Missing segment names are reported through eMissingSegments before anything is
                // read, and the scan still goes ahead.
                if (ImageReader.missingSegments.Count > 0)
                {
                    if (eMissingSegments != null)
                        eMissingSegments(ImageReader.missingSegments);
                }
            }

            try
            {
                m_isStopScan = false;
                m_objScanParam = p_objScanParams;
                // Device numbering restarts, so root folders raised in this scan take
                // LstPartitions[0], [1] and so on in reader order.
                m_shrtDeviceCountr = 0;

                // With no temporary path given, a "Tmp" folder next to the executing assembly is
                // used, such as "C:\App\Tmp", and created when absent. A given path is also
                // created if it does not exist.
                if (string.IsNullOrEmpty(p_objScanParams.TmpStoragePath))
                {
                    string strTmpPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    strTmpPath = strTmpPath + Path.DirectorySeparatorChar.ToString() + "Tmp";
                    if (!Directory.Exists(strTmpPath))
                        Directory.CreateDirectory(strTmpPath);
                    m_objScanParam.TmpStoragePath = strTmpPath;
                }

                if (!Directory.Exists(m_objScanParam.TmpStoragePath))
                    Directory.CreateDirectory(m_objScanParam.TmpStoragePath);

                // The previous Scan closes the image in its finally block, so it is reopened here
                // when needed.
                InitializeStream();
                // Index 0 makes the handlers use the first reader's ReaderCollection and the first
                // share of the progress range.
                m_i16ReadrIndex = 0;
                LogFile.Error("InitProc");

                // The database named "Main_db" is created for the scan type. The inserts the raise
                // methods make during the scan are committed by commitTransaction after the
                // readers finish.
                m_DALInstance = StorageDAL.DataAccessLayerClass.Instance();
                m_DALInstance.CreateDataBase(p_objScanParams.ScanType, "Main_db");

                if (!m_sqliteConnectionList.Contains(ReaderID))
                {
                    m_sqliteConnectionList.Add(ReaderID);
                }
                LogFile.Error("Test-1: Success");

                // A ReaderID already in the database means this image was stored before, so its
                // folders and files are reloaded rather than scanned. Since each constructor makes
                // a new GUID, this path is taken when a caller sets ReaderID to a stored value.
                if (!m_DALInstance.isReaderIDPresent(ReaderID))
                {
                    if (LstFileSystRedr != null && LstFileSystRedr.Count > 0)
                    {
                        foreach (IFileSystemReader objFSReader in LstFileSystRedr)
                        {
                            // FileSystemReader is pointed at the reader in progress so that
                            // SaveFile and the handlers act on it.
                            FileSystemReader = objFSReader;
                            // The stop check comes after FileSystemReader is set, so a stopped
                            // scan leaves it pointing at the next reader until the finally block
                            // restores it.
                            if (m_isStopScan)
                            {
                                break;
                            }

                            // Handlers are added on every Scan call, so a second Scan on the same
                            // instance would handle each event twice.
                            objFSReader.eGetBufferEvent += FileSystemReader_eGetBufferEvent;
                            objFSReader.eFileFoundEvent += FileSystemReader_eFileFoundEvent;
                            objFSReader.eFolderFoundEvent += FileSystemReader_eFolderFoundEvent;
                            objFSReader.eUpdatePercent += FileSystemReader_eUpdatePercent;

                            // The value is scaled into this partition's share of the whole scan.
                            FileSystemReader_eUpdatePercent(1);

                            // Once NormalScan returns true, folders still waiting for a parent are
                            // raised first and waiting files second. The orphan test in
                            // ProcessWaitingFiles therefore sees every folder that was raised.
                            if (objFSReader.NormalScan(p_objScanParams))
                            {
                                // The argument is the latest device index. While no root has been
                                // counted it is -1, and the overload returns at once without
                                // raising the waiting folders.
                                ProcessWaitingFldrs(m_shrtDeviceCountr - 1);
                                ProcessWaitingFiles();
                                bReturn = true;
                            }

                            // Per-reader state is reset before the next reader. The index moves
                            // the handlers to the next ReaderCollection and progress share, and
                            // the waiting files, the root id and the single-reader lists start
                            // empty.
                            m_i16ReadrIndex++;
                            m_objWatingFileCollection.Clear();
                            m_tmpRootFolderId = 0;
                            m_lstRaisedIds.Clear();
                            m_lstWaiting.Clear();
                            m_lstWaitingIds.Clear();
                            LogFile.Error("Orphan cnt : " + orphanCount);
                        }
                    }
                    else if (FileSystemReader != null)
                    {
                        // Used when the list is null or empty but FileSystemReader is set. The
                        // handlers choose between their two paths by whether the reader map is
                        // empty.
                        FileSystemReader.eGetBufferEvent += FileSystemReader_eGetBufferEvent;
                        FileSystemReader.eFileFoundEvent += FileSystemReader_eFileFoundEvent;
                        FileSystemReader.eFolderFoundEvent += FileSystemReader_eFolderFoundEvent;
                        FileSystemReader.eUpdatePercent += FileSystemReader_eUpdatePercent;

                        try
                        {
                            if (FileSystemReader.NormalScan(p_objScanParams))
                            {
                                ProcessWaitingFldrs();
                                ProcessWaitingFiles();
                                bReturn = true;
                            }
                        }
                        catch (Exception ex)
                        {
                        }
                    }

                    // Progress ends at 100 whether or not any reader succeeded.
                    if (eUpdatePercent != null)
                        eUpdatePercent(100);
                }
                else
                {
                    // Reload path: events are wired on every reader, which leaves FileSystemReader
                    // at the last one. readFoldersFromDataBase then switches it row by row.
                    if (LstFileSystRedr != null && LstFileSystRedr.Count > 0)
                    {
                        foreach (IFileSystemReader objFSReader in LstFileSystRedr)
                        {
                            objFSReader.eGetBufferEvent += FileSystemReader_eGetBufferEvent;
                            objFSReader.eFileFoundEvent += FileSystemReader_eFileFoundEvent;
                            objFSReader.eFolderFoundEvent += FileSystemReader_eFolderFoundEvent;
                            objFSReader.eUpdatePercent += FileSystemReader_eUpdatePercent;
                            FileSystemReader = objFSReader;
                        }

                        // Events are wired to every reader; each loaded entry goes into the maps
                        // of its partition's reader.
                        readFoldersFromDataBase();
                        bReturn = true;
                    }
                }

                // Committed once here, after the scan or the reload; an exception earlier in the
                // try skips the commit.
                m_DALInstance.commitTransaction();
                LogFile.Error("FinProc");
                LogFile.Error("File cnt : " + m_lngTotalFile);
                LogFile.Error("Folder cnt : " + m_lngTotalFldr);
            }
            catch (Exception Ex)
            {
                LogFile.Error(Ex.Message);
                LogFile.Error(Ex.StackTrace);
            }
            finally
            {
                FileSystemReader = objImageReader;
                // The instance-level raised and waiting lists are set to null after every scan;
                // only the constructor creates them.
                if (m_lstRaisedIds != null)
                {
                    m_lstRaisedIds.Clear();
                    m_lstRaisedIds = null;
                }

                if (m_lstWaiting != null)
                {
                    m_lstWaiting.Clear();
                    m_lstWaiting = null;
                }

                if (m_lstWaitingIds != null)
                {
                    m_lstWaitingIds.Clear();
                    m_lstWaitingIds = null;
                }

                // Closes the image stream and reader through their fields and leaves
                // SegmentProvider as it is. InitializeStream or the buffer handler reopen the
                // image when it is needed again.
                if (m_objImageStream != null)
                {
                    m_objImageStream.Close();
                    m_objImageStream = null;
                }

                if (m_objImageReader != null)
                {
                    m_objImageReader.Close();
                    m_objImageReader = null;
                }

                // Setting this flag after the scan stops RaiseFileFoundEvent and
                // RaiseFolderFoundEvent from inserting during later browsing.
                m_isStopScan = true;
            }

            return bReturn;
        }

        private void readFoldersFromDataBase()
        {
            try
            {
                // Rebuilds the folder tree from the stored rows of this ReaderID. Each row becomes
                // a SysFolder, reaches eFolderFound, enters its reader's folder map and then has
                // its files loaded. Columns are read by position, from 0 Attributes to 12
                // ContainItems, so the query's column order must stay as it is.
                DataSet ds = m_DALInstance.getAllFoldersFromDatabase(ReaderID);

                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    if (_isStopGetFolderObjects)
                    {
                        break;
                    }

                    // A row that does not load (a null column, a node number met again) is
                    // logged and skipped; the other folders still load.
                    try
                    {
                        SysFolder objFolder = new SysFolder();
                        objFolder.Attributes = (Int32)(row[0]);
                        objFolder.Created = (DateTime)(row[1]);
                        objFolder.Deleted = (Boolean)(row[2]);
                        objFolder.FolderID = new FolderID();
                        objFolder.FolderID.FolderNodeNumber = (Int64)(row[3]);
                        objFolder.ParentFolderID = (Int64)(row[4]);
                        objFolder.FolderID.PartitionID = new PartitionId();
                        objFolder.FolderID.PartitionID.PartitionIdOrOffset = (Int64)(row[5]);
                        objFolder.FolderID.PartitionID.ReaderId = (String)(row[6]);
                        objFolder.FolderPath = (String)(row[7]);
                        objFolder.LastAccess = (DateTime)(row[8]);
                        objFolder.Modified = (DateTime)(row[9]);
                        objFolder.Name = (String)(row[10]);
                        objFolder.ShortName = (String)(row[11]);
                        objFolder.ContainItems = (Boolean)(row[12]);
                        // The folder's partition has its own reader; a bare volume has only one.
                        FileSystemReader = LstFileSystRedr.FirstOrDefault(reader => reader.PartitionOffset == objFolder.FolderID.PartitionID.PartitionIdOrOffset) ?? FileSystemReader;

                        // The folder is raised before it enters the map, so root folders advance
                        // the device counter and raise ePartitionFound in row order.
                        FileSystemReader_eFolderFoundLoadScanEvent(objFolder);

                        // Folder node numbers are cast to int as keys, in the maps of the folder's reader.
                        if (FileSystemReader is TORTEZA.NTFSReader.NTFSReader)
                            (FileSystemReader as TORTEZA.NTFSReader.NTFSReader).FolderIDToFolderObjMap.Add((int)objFolder.FolderID.FolderNodeNumber, objFolder);
                        else if (FileSystemReader is TORTEZA.FAT32Reader.FAT32Reader)
                            (FileSystemReader as TORTEZA.FAT32Reader.FAT32Reader).FolderIDToFolderObjMap.Add((int)objFolder.FolderID.FolderNodeNumber, objFolder);
                        else if (FileSystemReader is TORTEZA.FAT16Reader.FAT16Reader)
                            (FileSystemReader as TORTEZA.FAT16Reader.FAT16Reader).FolderIDToFolderObjMap.Add((int)objFolder.FolderID.FolderNodeNumber, objFolder);
                        else if (FileSystemReader is TORTEZA.EXFATReader.exFATReader)
                            (FileSystemReader as TORTEZA.EXFATReader.exFATReader).FolderIDToFolderObjMap.Add((int)objFolder.FolderID.FolderNodeNumber, objFolder);

                        // Files are looked up by folder ID and path within the folder's partition,
                        // and they go into the same reader's file map.
                        readFilesFromDataBaseandUpdateFileIDToFileObjMap(objFolder.FolderID, objFolder.FolderPath);
                    }
                    catch (Exception ex)
                    {
                        LogFile.Error(ex.Message);
                        LogFile.Error(ex.StackTrace);
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        public bool readFilesFromDataBaseandUpdateFileIDToFileObjMap(FolderID p_objFolderID, string FolderPath)
        {
            // Loads a folder's stored files into the current FileSystemReader's file map and
            // raises each one through eFileFound, without a database insert. There is no per-row
            // catch, so the first bad row ends the loop and false is returned.
            bool bReturn = true;

            try
            {
                DataSet ds = this.m_DALInstance.getFolderFilesFromDataBase(p_objFolderID, FolderPath, p_objFolderID.PartitionID.PartitionIdOrOffset.ToString());

                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    if (this._isStopGetFolderObjects)
                    {
                        break;
                    }

                    SysFile objFile = new SysFile();
                    objFile.ActualSize = (Int64)(row[0]);
                    objFile.Attributes = (Int32)(row[1]);
                    objFile.Created = (DateTime)(row[2]);
                    objFile.Deleted = (Boolean)(row[3]);
                    objFile.FileID = new FileID();
                    objFile.FileID.FileNodeNumber = (Int64)(row[4]);
                    objFile.FileID.ParentFolderID = new FolderID();
                    objFile.FileID.ParentFolderID.FolderNodeNumber = (Int64)(row[5]);
                    objFile.FileID.ParentFolderID.PartitionID = new PartitionId();
                    objFile.FileID.ParentFolderID.PartitionID.PartitionIdOrOffset = (Int64)(row[6]);
                    objFile.FileID.ParentFolderID.PartitionID.ReaderId = (String)(row[7]);
                    objFile.FolderPath = (String)(row[8]);
                    objFile.IsDataResident = (Boolean)(row[9]);
                    objFile.LastAccess = (DateTime)(row[10]);
                    objFile.Modified = (DateTime)(row[11]);
                    objFile.Name = (String)(row[12]);
                    objFile.VMReaderStream = row[13];
                    objFile.ShortName = (String)(row[14]);
                    objFile.SizeOnDisk = (Int64)(row[15]);
                    objFile.ReaderStream = row[16];
                    // Only one data offset and one size are stored, so each list gets a single
                    // element. A null DataRunAttributeStartIndex converts to an empty string, and
                    // Int64.Parse then throws FormatException.
                    objFile.Offsets = new List<long>() { Int64.Parse(row["DataRunAttributeStartIndex"].ToString()) };
                    objFile.ParentFolderIDs = new List<FolderID>() { objFile.FileID.ParentFolderID };
                    objFile.FilePath = new List<string>() { FolderPath };
                    objFile.Sizes = new List<long>() { (Int64)(row[0]) };

                    // File keys are the node number as a string. A repeated node number makes Add
                    // throw and stops the folder's remaining rows.
                    if (FileSystemReader is TORTEZA.NTFSReader.NTFSReader)
                        (FileSystemReader as TORTEZA.NTFSReader.NTFSReader).FileIDToFileObjMap.Add(objFile.FileID.FileNodeNumber.ToString(), objFile);
                    else if (FileSystemReader is TORTEZA.FAT32Reader.FAT32Reader)
                        (FileSystemReader as TORTEZA.FAT32Reader.FAT32Reader).FileIDToFileObjMap.Add(objFile.FileID.FileNodeNumber.ToString(), objFile);
                    else if (FileSystemReader is TORTEZA.FAT16Reader.FAT16Reader)
                        (FileSystemReader as TORTEZA.FAT16Reader.FAT16Reader).FileIDToFileObjMap.Add(objFile.FileID.FileNodeNumber.ToString(), objFile);
                    else if (FileSystemReader is TORTEZA.EXFATReader.exFATReader)
                        (FileSystemReader as TORTEZA.EXFATReader.exFATReader).FileIDToFileObjMap.Add(objFile.FileID.FileNodeNumber.ToString(), objFile);

                    if (eFileFound != null)
                    {
                        eFileFound(objFile);
                    }
                }
            }
            catch (Exception ex)
            {
                LogFile.Error(ex.Message);
                LogFile.Error(ex.StackTrace);
                bReturn = false;
            }

            return bReturn;
        }

        private void FileSystemReader_ePartitionFoundEvent()
        {
            try
            {
                // Raises ePartitionFound once for each entry of LstPartitions, in list order;
                // GetPartitions calls it after building its result.
                if (LstPartitions != null && LstPartitions.Count > 0)
                {
                    for (int intIndex = 0; intIndex < LstPartitions.Count; intIndex++)
                    {
                        if (ePartitionFound != null)
                            ePartitionFound(LstPartitions[intIndex]);
                    }
                }
            }
            catch (Exception ex)
            {
                LogFile.Error(ex.Message);
                LogFile.Error(ex.StackTrace);
            }
        }

        private bool ProcessWaitingFldrs()
        {
            // Makes repeated passes over the instance-level waiting folders. A folder whose parent
            // is raised is raised. A folder whose parent is neither raised nor waiting is moved
            // under m_tmpRootFolderId and raised. The rest wait for a later pass, and a folder
            // raised earlier in a pass counts as raised for the folders after it.
            bool bReturn = false;
            int intDeferredCount = 0;

            if (m_lstWaiting == null || m_lstWaiting.Count == 0)
                return true;

            List<SysFolder> tmpLstProccessed = new List<SysFolder>();

            try
            {
                foreach (var val in m_lstWaiting)
                {
                    if (m_lstRaisedIds.Contains(val.ParentFolderID))
                    {
                        m_lstRaisedIds.Add(val.FolderID.FolderNodeNumber);
                        tmpLstProccessed.Add(val);
                        m_lngTotalFldr++;
                        if (eFolderFound != null)
                            eFolderFound(val);
                    }
                    else if (!m_lstWaitingIds.Contains(val.ParentFolderID))
                    {
                        val.ParentFolderID = m_tmpRootFolderId;
                        m_lstRaisedIds.Add(val.FolderID.FolderNodeNumber);
                        tmpLstProccessed.Add(val);
                        m_lngTotalFldr++;
                        if (eFolderFound != null)
                            eFolderFound(val);
                    }
                    else
                    {
                        intDeferredCount++;
                    }
                }

                // If every id still waiting was deferred, no pass can make progress, so all are
                // raised with their parents unchanged. Take A waiting on a raised parent, B on an
                // unknown one, C on D and D on C. The first pass raises A, moves B under the root
                // and defers two of four. The second pass defers both of the two left, so C and D
                // are raised here.
                if (intDeferredCount == m_lstWaitingIds.Count)
                {
                    foreach (var val in m_lstWaiting)
                    {
                        m_lstRaisedIds.Add(val.FolderID.FolderNodeNumber);
                        tmpLstProccessed.Add(val);
                        m_lngTotalFldr++;
                        if (eFolderFound != null)
                            eFolderFound(val);
                    }
                }

                //Remove all processed folders from waiting collection
                //This collection is used as reference to find valid ParentID
                foreach (var val in tmpLstProccessed)
                {
                    m_lstWaiting.Remove(val);

                    if (m_lstWaitingIds.Contains(val.FolderID.FolderNodeNumber))
                        m_lstWaitingIds.Remove(val.FolderID.FolderNodeNumber);
                }

                // Recurses until the waiting list is empty, each level handling what the earlier
                // passes left.
                if (m_lstWaiting.Count > 0)
                    ProcessWaitingFldrs();
                else
                    bReturn = true;
            }
            catch (Exception Ex)
            {
                LogFile.Error(Ex.Message);
                LogFile.Error(Ex.StackTrace);
            }
            finally
            {
                if (tmpLstProccessed != null)
                {
                    tmpLstProccessed.Clear();
                    tmpLstProccessed = null;
                }
            }

            return bReturn;
        }

        private bool ProcessWaitingFldrs(int p_intIndex)
        {
            // Same passes as the parameterless overload, on the lists of the ReaderCollection that
            // m_i16ReadrIndex picks. p_intIndex is only range-checked and passed to the nested
            // call. Folders are raised through RaiseFolderFoundEvent, so they can also be
            // inserted.
            bool bReturn = false;
            int intDeferredCount = 0;

            // -1, which Scan passes while no root has been counted, returns true without any work.
            if (p_intIndex < 0 || p_intIndex > LstFileSystRedr.Count)
                return true;

            List<SysFolder> tmpLstProccessed = new List<SysFolder>();
            ReaderCollection objRC = null;

            try
            {
                objRC = m_objReaderCollMap[LstFileSystRedr[m_i16ReadrIndex].ReaderID];
                foreach (var val in objRC.m_lstWaiting)
                {
                    // When no partition root has been counted, the first waiting folder becomes
                    // the partition node "Device0", taking the first partition's offset as parent
                    // and its id as partition. The counter then moves to 1, so no other folder
                    // takes this branch.
                    if (this.m_shrtDeviceCountr == 0)
                    {
                        val.Name = "Device" + this.m_shrtDeviceCountr;
                        val.FolderType = SysFolderType.PARTITION;
                        val.ParentFolderID = LstPartitions[this.m_shrtDeviceCountr].PartitionID.PartitionIdOrOffset;
                        val.FolderID.PartitionID = LstPartitions[this.m_shrtDeviceCountr].PartitionID;
                        this.m_shrtDeviceCountr++;
                    }

                    if (objRC.m_lstRaisedIds.Contains(val.ParentFolderID))
                    {
                        objRC.m_lstRaisedIds.Add(val.FolderID.FolderNodeNumber);
                        tmpLstProccessed.Add(val);
                        m_lngTotalFldr++;

                        RaiseFolderFoundEvent(val);
                    }
                    else if (!objRC.m_lstWaitingIds.Contains(val.ParentFolderID))
                    {
                        // A folder whose parent is neither raised nor waiting is attached to the
                        // latest root folder.
                        val.ParentFolderID = m_tmpRootFolderId;
                        objRC.m_lstRaisedIds.Add(val.FolderID.FolderNodeNumber);
                        tmpLstProccessed.Add(val);
                        m_lngTotalFldr++;

                        RaiseFolderFoundEvent(val);
                    }
                    else
                    {
                        intDeferredCount++;
                    }
                }

                // Same rule as in the other overload: when every waiting id was deferred, all
                // remaining folders are raised with their parents unchanged.
                if (intDeferredCount == objRC.m_lstWaitingIds.Count)
                {
                    foreach (var val in objRC.m_lstWaiting)
                    {
                        objRC.m_lstRaisedIds.Add(val.FolderID.FolderNodeNumber);
                        tmpLstProccessed.Add(val);
                        m_lngTotalFldr++;

                        RaiseFolderFoundEvent(val);
                    }
                }

                //Remove all processed folders from waiting collection
                //This collection is used as reference to find valid ParentID
                foreach (var val in tmpLstProccessed)
                {
                    objRC.m_lstWaiting.Remove(val);

                    if (objRC.m_lstWaitingIds.Contains(val.FolderID.FolderNodeNumber))
                        objRC.m_lstWaitingIds.Remove(val.FolderID.FolderNodeNumber);
                }

                if (objRC.m_lstWaiting.Count > 0)
                    ProcessWaitingFldrs(p_intIndex);
                else
                    bReturn = true;
            }
            catch (Exception Ex)
            {
                LogFile.Error(Ex.Message);
                LogFile.Error(Ex.StackTrace);
            }
            finally
            {
                if (tmpLstProccessed != null)
                {
                    tmpLstProccessed.Clear();
                    tmpLstProccessed = null;
                }
            }

            return bReturn;
        }

        /// <summary>
        /// This method is used to process the files for which parent folder might not be rised till the Scan
        /// </summary>
        private void ProcessWaitingFiles()
        {
            ReaderCollection objRC = null;
            try
            {
                // Uses the current reader's raised ids. A waiting file whose parent folder was
                // raised is raised as it is; any other is rewritten into the Orphan folder of its
                // partition and then raised. orphanCount is logged by Scan.
                objRC = m_objReaderCollMap[LstFileSystRedr[m_i16ReadrIndex].ReaderID];
                foreach (KeyValuePair<long, SysFile> itm in m_objWatingFileCollection)
                {
                    long lngParentNodeNumber = itm.Value.FileID.ParentFolderID.FolderNodeNumber;

                    // Counts every waiting file examined; orphanCount below counts only those
                    // without a raised parent.
                    waitingCount++;
                    if (objRC.m_lstRaisedIds.Contains(lngParentNodeNumber))
                    {
                        RaiseFileFoundEvent(itm.Value);
                        m_lngTotalFile++;
                    }
                    else
                    {
                        orphanCount++;
                        //Since Parent doesnt exist add it to orphan doc.
                        //Update path for thoes Files inside the Orphan 
                        SysFile tmpOrphanSysFile = itm.Value;
                        // The parent number is set in both places the file keeps it,
                        // ParentFolderIDs[0] and FileID.ParentFolderID, so either lookup finds the
                        // same parent.
                        tmpOrphanSysFile.ParentFolderIDs[0].FolderNodeNumber = 12345;
                        tmpOrphanSysFile.FileID.ParentFolderID.FolderNodeNumber = 12345;
                        string ImageFilePath = tmpOrphanSysFile.FilePath[0];
                        string[] listSuchObjects = ImageFilePath.Split('\\');
                        string newPath = null;
                        // "Orphan" is inserted after the root folder, the second path segment, as
                        // the Orphan folder's path has it. For example, "Device0\Root-Folder0\x.txt"
                        // becomes "\Device0\Root-Folder0\Orphan\x.txt".
                        for (int i = 0; i < listSuchObjects.Length; i++)
                        {
                            if (i == 1)
                                newPath = newPath + "\\" + listSuchObjects[i] + "\\Orphan";
                            else
                                newPath = newPath + "\\" + listSuchObjects[i];
                        }
                        tmpOrphanSysFile.FilePath[0] = newPath;
                        ImageFilePath = tmpOrphanSysFile.FilePath[0];
                        string strTemp = "\\" + Path.GetFileName(this.FilePath);//Dummy Root Element
                        // The image file name and partition label are prefixed, and the file name
                        // is dropped. This gives "\disk.E01\Device0\Device0\Root-Folder0\Orphan".
                        ImageFilePath = strTemp + "\\" + this.m_strPartitionLevel + ImageFilePath;
                        ImageFilePath = ImageFilePath.Remove(ImageFilePath.LastIndexOf("\\"), ImageFilePath.Length - ImageFilePath.LastIndexOf("\\"));
                        tmpOrphanSysFile.FolderPath = ImageFilePath;

                        RaiseFileFoundEvent(tmpOrphanSysFile);
                        m_lngTotalFile++;
                    }
                }
            }
            catch (Exception Ex)
            {
                LogFile.Error(Ex.Message);
                LogFile.Error(Ex.StackTrace);
            }
        }

        private void FileSystemReader_eUpdatePercent(int Percent)
        {
            // Maps a reader's own percentage into its share of the whole scan by integer division.
            // With 3 partitions, the second reader (index 1) reporting 50 gives (100 + 50) / 3 =
            // 50. With one partition the value passes through unchanged.
            if (LstPartitions != null && LstPartitions.Count > 0)
                Percent = (m_i16ReadrIndex * 100 + Percent) / LstPartitions.Count;

            if (eUpdatePercent != null)
                eUpdatePercent(Percent);
        }

        private void FileSystemReader_eFolderFoundLoadScanEvent(SysFolder objFolder)
        {
            try
            {
                // A stored folder named "." or containing "Root-Folder" starts a new partition.
                // ePartitionFound gets a new PartitionInfo labelled with the next device number
                // and carrying the id of LstPartitions at that index, and m_strPartitionLevel and
                // m_tmpRootFolderId follow it. More roots than partitions makes the index throw,
                // and the empty catch then skips the folder without raising it.
                if (objFolder.Name.Equals(".") || objFolder.Name.Contains("Root-Folder"))
                {
                    PartitionInfo tmpPartInfo = new PartitionInfo();
                    tmpPartInfo.PartitionLabel = "Device" + m_shrtDeviceCountr;
                    m_strPartitionLevel = tmpPartInfo.PartitionLabel;
                    tmpPartInfo.PartitionID = LstPartitions[m_shrtDeviceCountr].PartitionID;
                    if (ePartitionFound != null)
                        ePartitionFound(tmpPartInfo);
                    m_tmpRootFolderId = objFolder.FolderID.FolderNodeNumber;
                    m_shrtDeviceCountr++;
                }

                if (eFolderFound != null)
                {
                    eFolderFound(objFolder);
                }
            }
            catch (Exception ex)
            {
            }
        }

        private void FileSystemReader_eFolderFoundEvent(SysFolder objFolder)
        {
            //Futher revesions: Can be optimized, it records are 999999 and there are partition(s) , might consume memory
            //Add all folders into temp collection till we find valid PartitionID
            objFolder.FolderType = SysFolderType.NONE;

            try
            {
                if (m_objReaderCollMap != null && m_objReaderCollMap.Count > 0)
                {
                    ReaderCollection objRC = m_objReaderCollMap[LstFileSystRedr[m_i16ReadrIndex].ReaderID];


                    // A folder is handled now when it is ".", has "Root-Folder" in its name, or
                    // its parent is already raised; any other folder is rewritten and kept waiting
                    // below. A null Name makes the Contains call throw, so such a folder is logged
                    // and dropped.
                    if (!((String.IsNullOrEmpty(objFolder.Name) || !objFolder.Name.Equals(".")) && !(objFolder.Name.Contains("Root-Folder")) && (!objRC.m_lstRaisedIds.Contains(objFolder.ParentFolderID))) || (objFolder.Name.Equals("Root-Folder") && objFolder.ParentFolderID == LstPartitions[m_shrtDeviceCountr].PartitionID.PartitionIdOrOffset))
                    {
                        // A root opens the next partition: its label is "Device" plus the count,
                        // m_strPartitionLevel is set for the paths that follow, and
                        // m_tmpRootFolderId becomes the fallback parent for folders whose parent
                        // never shows up.
                        if ((!String.IsNullOrEmpty(objFolder.Name) && objFolder.Name.Equals(".")) || (objFolder.Name.Contains("Root-Folder")))
                        {
                            PartitionInfo tmpPartInfo = new PartitionInfo();
                            tmpPartInfo.PartitionLabel = "Device" + m_shrtDeviceCountr;
                            m_strPartitionLevel = tmpPartInfo.PartitionLabel;
                            tmpPartInfo.PartitionID = LstPartitions[m_shrtDeviceCountr].PartitionID;
                            if (ePartitionFound != null)
                                ePartitionFound(tmpPartInfo);
                            m_tmpRootFolderId = objFolder.FolderID.FolderNodeNumber;
                            m_shrtDeviceCountr++;
                        }
                        else if (!String.IsNullOrEmpty(objFolder.Name) && objFolder.Name.Equals("Root-Folder"))
                        {
                            PartitionInfo tmpPartInfo = new PartitionInfo();
                            tmpPartInfo.PartitionLabel = "Device" + m_shrtDeviceCountr;
                            m_strPartitionLevel = tmpPartInfo.PartitionLabel;
                            tmpPartInfo.PartitionID = LstPartitions[m_shrtDeviceCountr].PartitionID;
                            if (ePartitionFound != null)
                                ePartitionFound(tmpPartInfo);
                            m_tmpRootFolderId = objFolder.FolderID.FolderNodeNumber;
                            m_shrtDeviceCountr++;
                        }
                        // A node number already raised is not raised again.
                        if (!objRC.m_lstRaisedIds.Contains(objFolder.FolderID.FolderNodeNumber))
                        {
                            objRC.m_lstRaisedIds.Add(objFolder.FolderID.FolderNodeNumber);
                            // After a root, the counter is one past that partition's index. After
                            // Device1's root it is 2, so LstPartitions[1] is used.
                            objFolder.FolderID.PartitionID = LstPartitions[m_shrtDeviceCountr - 1].PartitionID;
                            m_lngTotalFldr++;


                            string strRootFolderName = "\\" + Path.GetFileName(this.FilePath);

                            //This line is used to resolve Default Root-Folder added by File Reader Helper class
                            if (objFolder.FolderPath.Equals("\\Root-Folder"))
                            {
                                objFolder.Name = "Root-Folder" + (m_shrtDeviceCountr - 1);
                                objFolder.FolderPath = m_strPartitionLevel + "\\Root-Folder" + (m_shrtDeviceCountr - 1);
                            }

                            // Paths are placed under the image name and the partition label, so
                            // "\Windows\System32" in Device1 of disk.E01 becomes
                            // "\disk.E01\Device1\Windows\System32". A default "\Root-Folder" with
                            // the counter at 2 becomes "Root-Folder1" with path
                            // "Device1\Root-Folder1", and finally
                            // "\disk.E01\Device1\Device1\Root-Folder1".
                            objFolder.FolderPath = m_strPartitionLevel + "\\" + objFolder.FolderPath.TrimStart('\\');
                            objFolder.FolderPath = strRootFolderName + "\\" + objFolder.FolderPath;


                            RaiseFolderFoundEvent(objFolder);
                        }
                    }
                    else
                    {
                        // A waiting folder's path is rewritten now, using the label of the
                        // partition in progress when the folder arrived.
                        string strRootFolderName = "\\" + Path.GetFileName(this.FilePath);
                        //This line is used to resolve Default Root-Folder added by File Reader Helper class
                        if (objFolder.FolderPath.Equals("\\Root-Folder"))
                        {
                            objFolder.Name = "Root-Folder" + (m_shrtDeviceCountr - 1);
                            objFolder.FolderPath = m_strPartitionLevel + "\\Root-Folder" + (m_shrtDeviceCountr - 1);
                        }

                        objFolder.FolderPath = m_strPartitionLevel + "\\" + objFolder.FolderPath.TrimStart('\\');
                        objFolder.FolderPath = strRootFolderName + "\\" + objFolder.FolderPath;
                        // Kept until ProcessWaitingFldrs runs after this reader's NormalScan.
                        objRC.m_lstWaiting.Add(objFolder);
                        objRC.m_lstWaitingIds.Add(objFolder.FolderID.FolderNodeNumber);
                    }
                }
                else if (FileSystemReader != null)
                {
                    // Same test as above, without the "Root-Folder" substring clause and using the
                    // instance-level lists. Folders raised on this path reach eFolderFound
                    // directly and are not inserted into the database.
                    if (!((String.IsNullOrEmpty(objFolder.Name) || !objFolder.Name.Equals(".")) && (!m_lstRaisedIds.Contains(objFolder.ParentFolderID))) || (objFolder.Name.Equals("Root-Folder") && objFolder.ParentFolderID == LstPartitions[m_shrtDeviceCountr].PartitionID.PartitionIdOrOffset))
                    {
                        if (!String.IsNullOrEmpty(objFolder.Name) && objFolder.Name.Equals("."))
                        {
                            PartitionInfo tmpPartInfo = new PartitionInfo();
                            tmpPartInfo.PartitionLabel = "Device" + m_shrtDeviceCountr;
                            m_strPartitionLevel = tmpPartInfo.PartitionLabel;
                            //The length of partition list does not exceed the memory//
                            tmpPartInfo.PartitionID = LstPartitions[m_shrtDeviceCountr].PartitionID;
                            if (ePartitionFound != null)
                                ePartitionFound(tmpPartInfo);
                            m_tmpRootFolderId = objFolder.FolderID.FolderNodeNumber;
                            m_shrtDeviceCountr++;
                        }
                        else if (!String.IsNullOrEmpty(objFolder.Name) && objFolder.Name.Equals("Root-Folder"))
                        {
                            PartitionInfo tmpPartInfo = new PartitionInfo();
                            tmpPartInfo.PartitionLabel = "Device" + m_shrtDeviceCountr;
                            m_strPartitionLevel = tmpPartInfo.PartitionLabel;
                            //The length of partition list does not exceed the memory//
                            tmpPartInfo.PartitionID = LstPartitions[m_shrtDeviceCountr].PartitionID;
                            if (ePartitionFound != null)
                                ePartitionFound(tmpPartInfo);
                            m_tmpRootFolderId = objFolder.FolderID.FolderNodeNumber;
                            m_shrtDeviceCountr++;
                        }
                        if (!m_lstRaisedIds.Contains(objFolder.FolderID.FolderNodeNumber))
                        {
                            m_lstRaisedIds.Add(objFolder.FolderID.FolderNodeNumber);
                            objFolder.FolderID.PartitionID = LstPartitions[m_shrtDeviceCountr - 1].PartitionID;
                            m_lngTotalFldr++;


                            string strRootFolderName = "\\" + Path.GetFileName(this.FilePath);

                            //This line is used to resolve Default Root-Folder added by File Reader Helper class
                            if (objFolder.FolderPath.Equals("\\Root-Folder"))
                            {
                                objFolder.Name = "Root-Folder" + (m_shrtDeviceCountr - 1);
                                objFolder.FolderPath = m_strPartitionLevel + "\\Root-Folder" + (m_shrtDeviceCountr - 1);
                            }

                            objFolder.FolderPath = m_strPartitionLevel + "\\" + objFolder.FolderPath.TrimStart('\\');
                            objFolder.FolderPath = strRootFolderName + "\\" + objFolder.FolderPath;

                            LogFile.Debug("Raising : " + objFolder.FolderPath);
                            if (eFolderFound != null)
                                eFolderFound(objFolder);
                        }
                    }
                    else
                    {
                        // Waiting folders on this path all take the first partition's id.
                        objFolder.FolderID.PartitionID = LstPartitions[0].PartitionID;
                        string strRootFolderName = "\\" + Path.GetFileName(this.FilePath);

                        //This line is used to resolve Default Root-Folder added by File Reader Helper class
                        if (objFolder.FolderPath.Equals("\\Root-Folder"))
                        {
                            objFolder.Name = "Root-Folder" + (m_shrtDeviceCountr - 1);
                            objFolder.FolderPath = m_strPartitionLevel + "\\Root-Folder" + (m_shrtDeviceCountr - 1);
                        }

                        objFolder.FolderPath = m_strPartitionLevel + "\\" + objFolder.FolderPath.TrimStart('\\');
                        objFolder.FolderPath = strRootFolderName + "\\" + objFolder.FolderPath;
                        m_lstWaiting.Add(objFolder);
                        m_lstWaitingIds.Add(objFolder.FolderID.FolderNodeNumber);
                    }
                }
            }
            catch (Exception Ex)
            {
                LogFile.Error(Ex.Message);
                LogFile.Error(Ex.StackTrace);
            }
        }

        private void FileSystemReader_eFileFoundEvent(SysFile objFile)
        {
            ReaderCollection objRC = null;
            try
            {
                // In ScanOrSave mode the file is first saved to the temporary path through the
                // current reader. The saved location is copied onto the file before it is raised
                // or kept waiting.
                if (m_objScanParam.ScanMode == SCAN_MODE.ScanOrSave)
                {
                    SaveFileParam objSaveFileParam = new SaveFileParam();
                    objSaveFileParam.m_objFile = objFile;
                    objSaveFileParam.m_strSavedFilePath = string.Empty;
                    SaveFile(objSaveFileParam);
                    objFile.SavedFilePath = objSaveFileParam.m_strSavedFilePath;
                }
                // The folder path is set before the parent test, so waiting files already have
                // their image-tree path when ProcessWaitingFiles handles them.
                SetFolderPath(objFile);

                if (m_objReaderCollMap != null && m_objReaderCollMap.Count > 0)
                {
                    objRC = m_objReaderCollMap[LstFileSystRedr[m_i16ReadrIndex].ReaderID];
                    // The parent is read from ParentFolderIDs[0], so that list must be filled.
                    // Files with a raised parent go straight out. The others wait, keyed by node
                    // number, and a repeated node number throws and is logged.
                    if (objRC.m_lstRaisedIds.Contains(objFile.ParentFolderIDs[0].FolderNodeNumber))
                    {
                        RaiseFileFoundEvent(objFile);
                        m_lngTotalFile++;
                    }
                    else
                    {
                        m_objWatingFileCollection.Add(objFile.FileID.FileNodeNumber, objFile);
                    }
                }
                else if (FileSystemReader != null)
                {
                    if (m_lstRaisedIds.Contains(objFile.ParentFolderIDs[0].FolderNodeNumber))
                    {
                        if (eFileFound != null)
                            eFileFound(objFile);


                        // This path inserts directly rather than through RaiseFileFoundEvent,
                        // so the stop flag is not checked here.
                        if (!m_DALInstance.m_isDataBaseExists)
                            m_DALInstance.Insert(objFile, null);
                        m_lngTotalFile++;
                    }
                    else
                    {
                        m_objWatingFileCollection.Add(objFile.FileID.FileNodeNumber, objFile);
                    }
                }
            }
            catch (Exception Ex)
            {
                LogFile.Error(Ex.Message);
                LogFile.Error(Ex.StackTrace);
            }
        }

        /// <summary>
        /// Puts the file's folder in the image tree: FilePath[0] "\Windows\notepad.exe" of Device0 in
        /// disk.E01 gives "\disk.E01\Device0\Windows", the form folders get too.
        /// </summary>
        private void SetFolderPath(SysFile objFile)
        {
            string tempPath = "\\" + Path.GetFileName(this.FilePath) + "\\" + m_strPartitionLevel + "\\" + objFile.FilePath[0].TrimStart('\\');
            // Everything from the last backslash on is removed, which drops the file name.
            // FilePath[0] was trimmed of leading backslashes first, so they do not double up after
            // the partition label.
            objFile.FolderPath = tempPath.Remove(tempPath.LastIndexOf("\\"));
        }

        internal void SaveFile(object p_objParam)
        {
            // Casting a null argument yields null, so the null check after the cast still works.
            SaveFileParam objSaveFileParam = (SaveFileParam)p_objParam;
            if (p_objParam == null)
                return;
            try
            {
                // Reads TmpStoragePath from m_objScanParam, so Scan must have stored the params
                // first.
                objSaveFileParam.m_strTmpStoragePath = m_objScanParam.TmpStoragePath;
                // During the partitioned scan FileSystemReader points at the reader in progress,
                // so the file is saved by the reader that found it.
                if (this.FileSystemReader != null)
                    this.FileSystemReader.SaveFile(objSaveFileParam);
                else
                    LstFileSystRedr[m_i16ReadrIndex].SaveFile(objSaveFileParam);
            }
            catch (Exception Ex)
            {
                LogFile.Error(Ex.Message);
                LogFile.Error(Ex.StackTrace);
            }
        }

        public PartitionInfo[] GetPartitions()
        {
            PartitionInfo[] objPartitions = null;
            PartitionInfo objPartition = null;
            byte[] btBootSector = null;

            long lngPostion = 0;
            long offSet = 0;

            // With a single reader, the partition info is rebuilt from the boot sector at offset
            // 0, and the stream position is restored afterwards. Otherwise an array of
            // LstPartitions is returned. Either way, ePartitionFound is then raised for each entry
            // of LstPartitions.
            if (FileSystemReader != null)
            {
                // A scan closes the image; it is opened again here.
                InitializeStream();
                //Seek the partitions accrodingly
                lngPostion = ImageStream.Position;
                ImageStream.Seek(0, SeekOrigin.Begin);
                //read the block and get the partition information
                btBootSector = GetBootSectorBlock(ImageStream);
                // offSet stays 0, because the single volume starts at the beginning of the image.
                objPartition = FileSystemReader.GetPartitionInfo(btBootSector, offSet);

                objPartitions = new PartitionInfo[1];
                objPartitions[0] = objPartition;
                //Move back to previous position
                ImageStream.Position = lngPostion;
            }
            else if (LstPartitions != null && LstPartitions.Count > 0)
                objPartitions = LstPartitions.ToArray();

            FileSystemReader_ePartitionFoundEvent();
            return objPartitions;
        }

        private int FileSystemReader_eGetBufferEvent(out byte[] btBuffer, long lngOffset, long lngSize)
        {
            int intReadDataSize = 0;
            btBuffer = null;
            try
            {
                // Serves the readers' requests for raw image bytes. The buffer is allocated at the
                // requested size first, so a request past the end returns -1 with a zero-filled
                // buffer, and an exception returns 0 after logging.
                btBuffer = new byte[lngSize];
                // The image may have been closed by Scan, so it is reopened here on demand with a
                // new provider and reader.
                if (ImageStream == null)
                {
                    SegmentProvider = new EWFSegmentFileStreamProvider();
                    ImageReader = new EWFImageReader(SegmentProvider, FilePath);
                    ImageStream = new EWFImageStream(ImageReader);
                }

                // lngSize is cast to int for Read. The count that Read returns is passed back and
                // may be less than requested.
                if (lngOffset < ImageStream.Length)
                {
                    ImageStream.Seek(lngOffset, SeekOrigin.Begin);
                    intReadDataSize = ImageStream.Read(btBuffer, 0, (int)lngSize);
                }
                else
                    intReadDataSize = -1;
            }
            catch (IOException ex)
            {
                LogFile.Error("Exception in accessing file..!!!");
                LogFile.Error(ex.Message);
                LogFile.Error(ex.StackTrace);
            }
            catch (Exception ex)
            {
                LogFile.Error(ex.Message);
                LogFile.Error(ex.StackTrace);
            }

            return intReadDataSize;
        }

        #region Root Files and Stream

        public void GetRootDirectoryFiles()
        {
            List<SysFile> tmpFiles = null;
            // Only the single-reader mode is served; in partitioned mode nothing is raised.
            if (FileSystemReader != null)
            {
                tmpFiles = FileSystemReader.GetRootDirectoryFiles();

                if (tmpFiles != null && eFileFound != null)
                {
                    foreach (SysFile item in tmpFiles)
                    {
                        if (item != null)
                            eFileFound(item);
                    }
                }
            }
        }

        private byte[] GetBootSectorBlock(EWFImageStream p_objStream)
        {
            byte[] btReturn = null;

            try
            {
                if (p_objStream != null)
                {
                    btReturn = new byte[512]; //Boot Record Size = 512
                    // Reads at the stream's current position without seeking, so callers must
                    // place the stream first. Bytes that Read does not fill stay zero.
                    p_objStream.Read(btReturn, 0, 512);
                }
            }
            catch (Exception Ex)
            {
                LogFile.Error(Ex.Message);
                LogFile.Error(Ex.StackTrace);
            }

            return btReturn;
        }

        internal static string UpdateExtension(string p_strFileName, string p_strExt)
        {
            if (!string.IsNullOrEmpty(p_strFileName) && p_strFileName.Contains("."))
            {
                // "disk.e01" with ".e01" gives "disk" + ".E01". A name without a dot, or an empty
                // name, comes back unchanged.
                string tmp = p_strFileName.Substring(0, p_strFileName.LastIndexOf("."));
                tmp += p_strExt.ToUpper();
                p_strFileName = tmp;
            }

            return p_strFileName;
        }

        private void CloseStream()
        {
            // Closes in the reverse order of construction (stream, reader, provider) and clears
            // each reference, so InitializeStream builds them all again.
            if (ImageStream != null)
            {
                ImageStream.Close();
                ImageStream = null;
            }

            if (ImageReader != null)
            {
                ImageReader.Close();
                ImageReader = null;
            }

            if (SegmentProvider != null)
            {
                SegmentProvider.Close();
                SegmentProvider = null;
            }
        }

        private void InitializeStream()
        {
            // Rebuilds all three when the stream is null, with a new provider even if the old one
            // is still set.
            if (ImageStream == null)
            {
                SegmentProvider = new EWFSegmentFileStreamProvider();
                ImageReader = new EWFImageReader(SegmentProvider, FilePath);
                ImageStream = new EWFImageStream(ImageReader);
            }
        }

        #endregion Root Files and Stream

        #endregion Interface Methods

        #region Properties

        public string ReaderID
        {
            get { return m_strReaderID; }
            set { m_strReaderID = value; }
        }

        public string FilePath
        {
            get { return m_strFilePath; }
            set { m_strFilePath = value; }
        }

        public EWFImageStream ImageStream
        {
            get { return m_objImageStream; }
            set { m_objImageStream = value; }
        }

        public EWFSegmentFileStreamProvider SegmentProvider
        {
            get { return m_objSegmentProvider; }
            set { m_objSegmentProvider = value; }
        }

        public EWFImageReader ImageReader
        {
            get { return m_objImageReader; }
            set { m_objImageReader = value; }
        }

        /// <summary>
        /// Non-null for a single-volume image, and during Scan and its reload for the reader in
        /// progress. The browsing methods try it before LstFileSystRedr.
        /// </summary>
        public IFileSystemReader FileSystemReader
        {
            get { return m_objFileSystemReader; }
            set { m_objFileSystemReader = value; }
        }

        public List<IFileSystemReader> LstFileSystRedr
        {
            get { return m_lstFileSystRedr; }
            set { m_lstFileSystRedr = value; }
        }

        public SysFile FileToPreview
        {
            get { return m_objFileToPreview; }
            set { m_objFileToPreview = value; }
        }

        /// <summary>
        /// In the partition walk only partitions that got a reader are added, so positions match
        /// LstFileSystRedr; the single-volume path holds one entry with a random id.
        /// </summary>
        public List<PartitionInfo> LstPartitions
        {
            get { return m_lstPartitions; }
            set { m_lstPartitions = value; }
        }

        #endregion Properties

        #region Private Variables

        /// <summary>
        ///this variable is used to store folderId of Root folder ex: -5 in NTFS file format
        /// </summary>
        private long m_tmpRootFolderId;

        /// <summary>
        /// used to store Folder count
        /// </summary>
        private int m_intTmpFldrNo;

        /// <summary>
        /// Used as Index, to access current FSReader
        /// </summary>
        private short m_i16ReadrIndex;

        /// <summary>
        /// Signifies Partition Counter
        /// </summary>
        private short m_shrtDeviceCountr;

        /// <summary>
        /// Represents the partition counter
        /// </summary>
        private short m_partitionCounter;
        /// <summary>
        /// total files processed
        /// </summary>
        private long m_lngTotalFile;
        /// <summary>
        /// total folders processed
        /// </summary>
        private long m_lngTotalFldr;
        //Contains partition objects
        private List<PartitionInfo> m_lstPartitions;


        /// <summary>
        /// Counts files moved under Orphan. Only the constructors reset it, so it accumulates over
        /// scans; Scan logs it.
        /// </summary>
        private int orphanCount;
        private int waitingCount;

        /// <summary>
        /// Cleared by GetFiles and GetFolderFiles(FolderID, string) before they start; the database
        /// row loops stop when it is set.
        /// </summary>
        private bool _isStopGetFolderObjects;

        #endregion Private Variables

        #region Events

        /// <summary>
        /// NonSerialized on the event's field keeps the delegate list out of binary serialization
        /// of this object; the same holds for each event below.
        /// </summary>
        [field: NonSerialized]
        public event FileFound eFileFound;

        [field: NonSerialized]
        public event FolderFound eFolderFound;

        [field: NonSerialized]
        public event UpdateProgress eUpdatePercent;

        [field: NonSerialized]
        public event PartitionFound ePartitionFound;

        /// <summary>
        /// Raised by Scan with ImageReader.missingSegments when that list is not empty.
        /// </summary>
        public delegate void MissingSegments(List<string> missingSegments);
        [field: NonSerialized]
        public event MissingSegments eMissingSegments;

        #endregion Events

        #region placeholder methods

        public void GetAllFiles()
        {
            //Place holder
        }

        public bool Serialize(string p_filePath)
        {
            //Place holder
            return false;
        }

        public void StopScan()
        {
            // Forwards the stop to the current reader, which during a partitioned scan is the one
            // running. The flag then ends the loop before the next reader and suppresses inserts.
            if (this.FileSystemReader != null)
                this.FileSystemReader.StopScan();


            m_isStopScan = true;
        }

        #endregion placeholder methods

        #region NTFS EWF GPT specific Methods
        #region GPT specific

        private List<PartitionInfo> GetGPTEntries(byte[] dataBuffer)
        {
            List<PartitionInfo> lstPartitionInfo = null;

            try
            {
                // A buffer shorter than 17408 bytes, or one without the header signature, gives no
                // entries, and null is returned.
                if (dataBuffer != null && dataBuffer.Length >= 17408)
                {
                    if (IsGPTHeaderFound(dataBuffer))
                    {
                        // Entries start at byte 1024, the third 512-byte sector. Each is 128
                        // bytes: two 16-byte GUIDs, then first LBA, last LBA and flags of 8 bytes
                        // each, then a 72-byte name.
                        int index = 1024;
                        int partitionCountLimit = 128;
                        int partitionCount = 0;

                        // At most 128 entries are read, stopping early at the first entry whose
                        // type GUID is all zeros.
                        while (index < dataBuffer.Length && partitionCount < partitionCountLimit)
                        {
                            if (!IsValidGPTPartition(dataBuffer, index))
                            {
                                break;
                            }

                            index += 32;    //Skip 32 bytes Partition Type GUID, Partition Unique GUID

                            //Set the actual offset of partition from the image stream
                            PartitionInfo objPartition = new PartitionInfo();
                            // The first LBA counts sectors; times 512 it gives the byte offset.
                            // That offset also serves as the partition id, so later lookups can
                            // match it to a reader's PartitionOffset.
                            objPartition.OffsetInSectors = BitConverter.ToInt64(dataBuffer, index);
                            index += 8;

                            objPartition.Offset = objPartition.OffsetInSectors * 512;
                            //Since we already know the offset so just create and assign the object of type PartitionId
                            objPartition.PartitionID = new PartitionId();
                            objPartition.PartitionID.ReaderId = ReaderID;
                            objPartition.PartitionID.PartitionIdOrOffset = objPartition.Offset;

                            // The last LBA is inclusive, so first 2048 and last 206847 give
                            // 105906176 - 1048576 = 104857600 bytes.
                            long lastOffset = (BitConverter.ToInt64(dataBuffer, index) + 1) * 512;
                            objPartition.TotalSpace = lastOffset - objPartition.Offset;
                            index += 8;

                            index += 8; // skip attribute flags

                            byte[] labelBytes = new byte[72];
                            Array.Copy(dataBuffer, index, labelBytes, 0, 72);
                            // The name is UTF-16 little-endian, 36 characters long, and its NUL
                            // padding is removed. ReadMBR later replaces this label with a
                            // "Device" number.
                            objPartition.PartitionLabel = Encoding.Unicode.GetString(labelBytes);
                            objPartition.PartitionLabel = objPartition.PartitionLabel.Replace("\0", string.Empty);

                            if (lstPartitionInfo == null)
                                lstPartitionInfo = new List<PartitionInfo>();
                            lstPartitionInfo.Add(objPartition);

                            index += 72;
                            partitionCount++;
                        }
                    }
                }

                //Read Boot Sector to find If the device is a cloned image of a drive or not.
                //returns with actual File System Type NTFS or FAT32
                if (lstPartitionInfo != null && lstPartitionInfo.Count > 0)
                {
                    List<PartitionInfo> tmpLstPartitionInfo = new List<PartitionInfo>();

                    // Each partition's first sector is read. Only partitions whose boot sector
                    // shows the NTFS or FAT32 signature are kept, so the others get no reader.
                    for (int i = 0; i < lstPartitionInfo.Count; i++)
                    {
                        PartitionInfo objPart = lstPartitionInfo[i];
                        ReadBootSector(ref objPart);

                        if (objPart.FileSystemType == FileSystemType.NTFS || objPart.FileSystemType == FileSystemType.FAT32)
                        {
                            tmpLstPartitionInfo.Add(objPart);
                        }
                    }

                    lstPartitionInfo = tmpLstPartitionInfo;
                }

            }
            catch (Exception Ex)
            {
                LogFile.Error(Ex.Message);
                LogFile.Error(Ex.StackTrace);
            }

            return lstPartitionInfo;
        }

        private byte[] ReadBootSector(ref PartitionInfo partitionInfo)
        {
            // Reads the 512-byte sector at the partition's offset and sets FileSystemType when a
            // signature is recognised, leaving it unchanged otherwise. The sector is returned
            // either way, with unfilled bytes left zero if reading fails.
            long offset = partitionInfo.Offset;
            byte[] dataBuffer = new byte[512];

            try
            {
                this.ImageStream.Seek(offset, SeekOrigin.Begin);
                this.ImageStream.Read(dataBuffer, 0, 512);
                FileSystemType? fileSystemType = GetFileSystemType(dataBuffer);

                if (fileSystemType.HasValue)
                    partitionInfo.FileSystemType = fileSystemType.Value;
            }
            catch (Exception Ex)
            {
                LogFile.Error(Ex.Message);
                LogFile.Error(Ex.StackTrace);
            }

            return dataBuffer;
        }

        private FileSystemType? GetFileSystemType(byte[] dataBuffer)
        {
            FileSystemType? fileSystemType = null;

            // NTFS is tested before FAT32, so a sector matching both counts as NTFS.
            if (IsNTFSSignatureFound(dataBuffer))
                fileSystemType = FileSystemType.NTFS;
            else if (IsFAT32SignatureFound(dataBuffer))
                fileSystemType = FileSystemType.FAT32;

            return fileSystemType;
        }

        private bool IsNTFSSignatureFound(byte[] dataBuffer)
        {
            bool isNTFSSignatureFound = false;

            //bytes 3 to 6 represents signature of NTFS volume
            if ((dataBuffer[3] == 0x4E) &&
                (dataBuffer[3 + 1] == 0x54) &&
                (dataBuffer[3 + 2] == 0x46) &&
                (dataBuffer[3 + 3] == 0x53))
            {
                isNTFSSignatureFound = true;
            }
            return isNTFSSignatureFound;
        }

        private bool IsFAT32SignatureFound(byte[] dataBuffer)
        {
            bool isFAT32SignatureFound = false;
            //bytes 82 to 86 represents signature of FAT32 volume
            if ((dataBuffer[82] == 0x46) &&
            (dataBuffer[82 + 1] == 0x41) &&
            (dataBuffer[82 + 2] == 0x54) &&
            (dataBuffer[82 + 3] == 0x33) &&
            (dataBuffer[82 + 4] == 0x32))
            {
                isFAT32SignatureFound = true;
            }
            return isFAT32SignatureFound;
        }

        private bool IsGPTHeaderFound(byte[] dataBuffer)
        {
            bool isGPTHeaderFound = false;

            // Compares the eight bytes that begin the second sector with a fixed signature.
            if ((dataBuffer[512] == 0x45) &&
            (dataBuffer[513] == 0x46) &&
            (dataBuffer[514] == 0x49) &&
            (dataBuffer[515] == 0x20) &&
            (dataBuffer[516] == 0x50) &&
            (dataBuffer[517] == 0x41) &&
            (dataBuffer[518] == 0x52) &&
            (dataBuffer[519] == 0x54))
            {
                isGPTHeaderFound = true;
            }

            return isGPTHeaderFound;
        }

        private bool IsValidGPTPartition(byte[] dataBuffer, int startIndex)
        {
            bool isValidGPTPartion = true;

            // An all-zero type GUID marks an unused entry and ends the walk in GetGPTEntries.
            if ((dataBuffer[startIndex] == 0) && (dataBuffer[startIndex + 1] == 0) &&
            (dataBuffer[startIndex + 2] == 0) && (dataBuffer[startIndex + 3] == 0) &&
            (dataBuffer[startIndex + 4] == 0) && (dataBuffer[startIndex + 5] == 0) &&
            (dataBuffer[startIndex + 6] == 0) && (dataBuffer[startIndex + 7] == 0) &&
            (dataBuffer[startIndex + 8] == 0) && (dataBuffer[startIndex + 9] == 0) &&
            (dataBuffer[startIndex + 10] == 0) && (dataBuffer[startIndex + 11] == 0) &&
            (dataBuffer[startIndex + 12] == 0) && (dataBuffer[startIndex + 13] == 0) &&
            (dataBuffer[startIndex + 14] == 0) && (dataBuffer[startIndex + 15] == 0))
            {
                isValidGPTPartion = false;
            }
            return isValidGPTPartion;
        }
        #endregion

        #region GetFiles

        /// <summary>
        /// This method is modified for EO1 Reader implementation, Optimized for both Fast and Load Scan Files
        /// </summary>
        /// <param name="p_listFileIDsPath">List of Key-Value pairs combining FileID and FilePath object</param>
        /// <returns></returns>
        public SysFile[] GetFiles(List<KeyValuePair<FileID, string>> p_listFileIDsPath)
        {
            // Resets the stop flag, then looks up each pair in the database by ID and folder path.
            // Files not found are skipped, the order follows the input, and null is returned for
            // empty input or when nothing is found.
            this._isStopGetFolderObjects = false;
            List<SysFile> lstFiles = null;
            if (p_listFileIDsPath != null && p_listFileIDsPath.Count > 0)
            {
                lstFiles = new List<SysFile>();

                foreach (var pair in p_listFileIDsPath)
                {
                    if (this._isStopGetFolderObjects)
                    {
                        break;
                    }
                    SysFile objSysFile = GetFile(pair.Key, pair.Value);
                    if (objSysFile != null)
                        lstFiles.Add(objSysFile);
                }

                if (lstFiles != null && lstFiles.Count > 0)
                    return lstFiles.ToArray();
            }

            return null;
        }

        private SysFile GetFile(FileID p_objFileID)
        {
            DataSet ds = null;
            SysFile objFile = null;
            try//in file reader helper class
            {
                if (p_objFileID != null)
                {

                    ds = this.m_DALInstance.getFileFromDataBase(p_objFileID);

                    // If several rows match, each overwrites the same object and the last row
                    // wins; no rows gives null. Before Scan sets m_DALInstance the call throws,
                    // and null is returned after logging.
                    foreach (DataRow row in ds.Tables[0].Rows)
                    {
                        if (this._isStopGetFolderObjects)
                        {
                            break;
                        }
                        if (objFile == null)
                            objFile = new SysFile();

                        objFile.ActualSize = (Int64)(row[0]);
                        objFile.Attributes = (Int32)(row[1]);
                        objFile.Created = (DateTime)(row[2]);
                        objFile.Deleted = (Boolean)(row[3]);
                        objFile.FileID = new FileID();
                        objFile.FileID.FileNodeNumber = (Int64)(row[4]);
                        objFile.FileID.ParentFolderID = new FolderID();
                        objFile.FileID.ParentFolderID.FolderNodeNumber = (Int64)(row[5]);
                        objFile.FileID.ParentFolderID.PartitionID = new PartitionId();
                        objFile.FileID.ParentFolderID.PartitionID.PartitionIdOrOffset = (Int64)(row[6]);
                        objFile.FileID.ParentFolderID.PartitionID.ReaderId = (String)(row[7]);
                        objFile.FolderPath = (String)(row[8]);
                        objFile.IsDataResident = (Boolean)(row[9]);
                        objFile.LastAccess = (DateTime)(row[10]);
                        objFile.Modified = (DateTime)(row[11]);
                        objFile.Name = (String)(row[12]);
                        objFile.VMReaderStream = row[13];
                        objFile.ShortName = (String)(row[14]);
                        objFile.SizeOnDisk = (Int64)(row[15]);
                        objFile.ReaderStream = row[16];
                    }

                }
            }
            catch (Exception ex)
            {
                this.LogFile.Error(ex.Message);
            }
            return objFile;
        }

        private SysFile GetFile(FileID p_objFileID, string FolderPath)
        {
            DataSet ds = null;
            SysFile objFile = null;
            try//in file reader helper class
            {
                if (p_objFileID != null)
                {
                    // Same mapping as the FileID-only overload, narrowed by the folder path.
                    ds = this.m_DALInstance.getFileFromDataBase(p_objFileID, FolderPath);

                    foreach (DataRow row in ds.Tables[0].Rows)
                    {
                        if (this._isStopGetFolderObjects)
                        {
                            break;
                        }
                        if (objFile == null)
                            objFile = new SysFile();

                        objFile.ActualSize = (Int64)(row[0]);
                        objFile.Attributes = (Int32)(row[1]);
                        objFile.Created = (DateTime)(row[2]);
                        objFile.Deleted = (Boolean)(row[3]);
                        objFile.FileID = new FileID();
                        objFile.FileID.FileNodeNumber = (Int64)(row[4]);
                        objFile.FileID.ParentFolderID = new FolderID();
                        objFile.FileID.ParentFolderID.FolderNodeNumber = (Int64)(row[5]);
                        objFile.FileID.ParentFolderID.PartitionID = new PartitionId();
                        objFile.FileID.ParentFolderID.PartitionID.PartitionIdOrOffset = (Int64)(row[6]);
                        objFile.FileID.ParentFolderID.PartitionID.ReaderId = (String)(row[7]);
                        objFile.FolderPath = (String)(row[8]);
                        objFile.IsDataResident = (Boolean)(row[9]);
                        objFile.LastAccess = (DateTime)(row[10]);
                        objFile.Modified = (DateTime)(row[11]);
                        objFile.Name = (String)(row[12]);
                        objFile.VMReaderStream = row[13];
                        objFile.ShortName = (String)(row[14]);
                        objFile.SizeOnDisk = (Int64)(row[15]);
                        objFile.ReaderStream = row[16];
                    }

                }
            }
            catch (Exception ex)
            {
                this.LogFile.Error(ex.Message);
                this.LogFile.Error(ex.StackTrace);
            }
            return objFile;
        }

        #endregion GetFiles

        #region FolderFiles

        public bool GetFolderFiles(FolderID p_objFolderID, string FolderPath)
        {
            bool bReturn = true;
            // Reports a folder's stored files through RaiseFileFoundEvent; after a finished scan
            // m_isStopScan is set, so nothing is inserted again. bReturn stays true even when the
            // query throws, and the error only reaches the log.
            this._isStopGetFolderObjects = false;

            try
            {

                DataSet ds = this.m_DALInstance.getFolderFilesFromDataBase(p_objFolderID, FolderPath, p_objFolderID.PartitionID.PartitionIdOrOffset.ToString());

                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    if (this._isStopGetFolderObjects)
                    {
                        break;
                    }
                    SysFile objFile = new SysFile();
                    objFile.ActualSize = (Int64)(row[0]);
                    objFile.Attributes = (Int32)(row[1]);
                    objFile.Created = (DateTime)(row[2]);
                    objFile.Deleted = (Boolean)(row[3]);
                    objFile.FileID = new FileID();
                    objFile.FileID.FileNodeNumber = (Int64)(row[4]);
                    objFile.FileID.ParentFolderID = new FolderID();
                    objFile.FileID.ParentFolderID.FolderNodeNumber = (Int64)(row[5]);
                    objFile.FileID.ParentFolderID.PartitionID = new PartitionId();
                    objFile.FileID.ParentFolderID.PartitionID.PartitionIdOrOffset = (Int64)(row[6]);
                    objFile.FileID.ParentFolderID.PartitionID.ReaderId = (String)(row[7]);
                    objFile.FolderPath = (String)(row[8]);
                    objFile.IsDataResident = (Boolean)(row[9]);
                    objFile.LastAccess = (DateTime)(row[10]);
                    objFile.Modified = (DateTime)(row[11]);
                    objFile.Name = (String)(row[12]);
                    objFile.VMReaderStream = row[13];
                    objFile.ShortName = (String)(row[14]);
                    objFile.SizeOnDisk = (Int64)(row[15]);
                    objFile.ReaderStream = row[16];

                    RaiseFileFoundEvent(objFile);

                }


            }
            catch (Exception ex)
            {
                this.LogFile.Error(ex.Message);
                this.LogFile.Error(ex.StackTrace);
            }

            return bReturn;
        }

        public DataSet getFolderFilesFromDataBase(FolderID p_objFolderID, string folderpath)
        {
            // Passes the partition offset as a string, the form the data access layer takes.
            return this.m_DALInstance.getFolderFilesFromDataBase(p_objFolderID, folderpath, p_objFolderID.PartitionID.PartitionIdOrOffset.ToString());
        }

        #endregion FolderFiles

        internal void RaiseFileFoundEvent(SysFile p_objSysFile)
        {
            // The insert happens only when a handler is attached, m_isDataBaseExists is false and
            // the scan has not been stopped; with no eFileFound subscriber, nothing is stored.
            if (eFileFound != null)
            {
                eFileFound(p_objSysFile);
                if (!m_DALInstance.m_isDataBaseExists)
                    if (!m_isStopScan)
                        m_DALInstance.Insert(p_objSysFile, null);
            }
        }

        internal void RaiseFolderFoundEvent(SysFolder p_objSysFolder)
        {
            // Same rule for folders: with no eFolderFound subscriber, no folder is inserted.
            if (eFolderFound != null)
            {
                eFolderFound(p_objSysFolder);
                if (!m_DALInstance.m_isDataBaseExists)
                    if (!m_isStopScan)
                        m_DALInstance.Insert(p_objSysFolder, null);
            }
        }
        #endregion NTFS EWF GPT specific Methods
    }
}
