/*
 * Reads an exFAT partition's boot sector and directory entries into SysFolder and SysFile objects
 * and announces them through events, while every disk read goes through eGetBufferEvent.
 * NormalScan starts at the root directory and follows FAT chains. Each subfolder it finds is
 * parked in the pending dictionaries until ProcessPendingFolders drains them. FormattedScan reads
 * the same tree, keyed by disk offsets and deduplicated by path, then TraverseRemainingBlock
 * sweeps the rest of the partition cluster by cluster for directory clusters and FILE0 signatures.
 * Both scans fill FolderToSubObjectsMap, FileIDToFileObjMap and FolderIDToFolderObjMap, which
 * GetFolderObjects, ReadFileNodes and Read answer from. A reader needs the constructor that parses
 * the boot sector, a buffer handler attached, and a scan before any query.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using log4net;
using PrinoVex.Storage.Core;
using TORTEZA.FileSystemItems;
using TORTEZA.FileSystemReader;

namespace TORTEZA.EXFATReader
{
    /// <summary>
    /// Implements IFileSystemReader for exFAT. Geometry and the result maps live in m_objAppVar
    /// behind the properties below, and the per-scan state lives in the underscore fields, which
    /// Reset empties at the start of each scan. The class holds no disk handle of its own. Data
    /// arrives only through eGetBufferEvent, so a handler must be attached before a scan or Read
    /// can see anything.
    /// </summary>
    [Serializable]
    public class exFATReader : IFileSystemReader
    {
        /// <summary>
        /// Backing store for nearly every public property: the geometry that ReadMetaData fills,
        /// the partition object and the maps the scans populate. Replacing this object drops all of
        /// those at once.
        /// </summary>
        private EXFATAppVariables m_objAppVar;

        /// <summary>
        /// Helper class variable..
        /// </summary>
        private EXFATHelper m_objHelper;

        /// <summary>
        /// Taken from the scan parameters in NormalScan and passed on to SaveFile. It stays null
        /// until a normal scan receives non-null parameters.
        /// </summary>
        private List<ReaderDetails> m_lstReaderDetails;

        /// <summary>
        /// Variable used to store all file names.
        /// This list will be used to report files for error handling while copying files.
        /// </summary>
        public List<string> m_objListFilename;

        /// <summary>
        /// Event handler for percentage update in ff scan or normal scan.
        /// </summary>
        public event UpdatePercent eUpdatePercent;

        /// <summary>
        /// Provides all the meta data of currently open partition.
        /// </summary>
        private PartitionInfo _currentPartitionInfo;

        /// <summary>
        /// Meta data read from the current parition boot sector.
        /// </summary>
        private exFATStructure.VolumeBootRecord? _volumeBootRecord;

        /// <summary>
        /// Maps a folder's node number to an inner dictionary. The inner dictionary holds the
        /// folder itself under that same key and the folder's files under their file node numbers,
        /// so a folder is fetched as _allFolders[n][n]. AddFile can also create an outer key, with
        /// no folder object in it, for a parent that has not been stored yet.
        /// </summary>
        private Dictionary<long, Dictionary<long, object>> _allFolders;

        /// <summary>
        /// Files that arrived while their parent was unknown and whose node number was already in
        /// _allFiles, keyed by that number.
        /// </summary>
        private Dictionary<long, SysFile> _allDuplicateFiles;

        /// <summary>
        /// Folders parked as pending whose node number was already a stored folder, keyed by that
        /// number.
        /// </summary>
        private Dictionary<long, SysFolder> _allDuplicateFolders;

        /// <summary>
        /// Holds sub folders which are available in already read directory cluster.
        /// </summary>
        private Dictionary<long, SysFolder> _allPendingFolders;

        /// <summary>
        /// Holds folder cluster number corresponding to nodenumber read from FAT table.
        /// </summary>
        private Dictionary<long, uint> _allPendingFolderClusters;

        /// <summary>
        /// Files held back by RaiseFileFoundEvent because their parent folder was not yet in
        /// _allFolders. The first arrival for each node number is kept.
        /// </summary>
        private Dictionary<long, SysFile> _allPendingFiles;

        /// <summary>
        /// Holds nodenumber of files read from Directory clusters.
        /// </summary>
        private HashSet<long> _allFiles;

        /// <summary>
        /// Partition-relative byte offsets of clusters already handled in a formatted scan;
        /// TraverseRemainingBlock skips any cluster whose offset is here. Reset does not clear it,
        /// so FormattedScan drops it itself before scanning.
        /// </summary>
        private HashSet<long> _allProcessedDiskOffsets;

        /// <summary>
        /// Pending-folder keys already read by ProcessPendingFoldersFormattedScan, so a folder
        /// queued twice is read once.
        /// </summary>
        private List<long> _allProcessedFolderNumbers;

        /// <summary>
        /// The same guard for ProcessPendingFolders in the normal scan. Contains on a List makes
        /// each check linear in the number of folders read so far.
        /// </summary>
        private List<long> _allProcessedFolderNodeNumbers;

        /// <summary>
        /// Clusters already read in the directory cluster chain currently being walked.
        /// </summary>
        private HashSet<uint> _visitedDirectoryClusters;

        /// <summary>
        /// The data length of each NoFatChain directory, by its first cluster.
        /// </summary>
        private Dictionary<uint, long> _contiguousDirectoryLengths = new Dictionary<uint, long>();

        /// <summary>
        /// Holds the file allocation table for currently open partition.
        /// </summary>
        private byte[] _fileAllocationTable;

        /// <summary>
        /// Holds the list of NTFS records
        /// </summary>
        private List<long>	m_lstStrayNTFSFiles;

        private int _count;

        private int _noNameFileIterator;

        /// <summary>
        /// Variable to hold the root directory offset.
        /// </summary>
        private long _rootDirectoryOffsetFormattedScan;

        /// <summary>
        /// Next number handed out when a folder or file node number clashes with one already
        /// stored, and for raw files in AssignParentFolderToFile. It starts at 1, and Reset puts it
        /// back to 1.
        /// </summary>
        private long _nodeIterator;

        /// <summary>
        /// NodeNumber that is assigned to the Root folder or entity.
        /// </summary>
        public const long RootFolderNodeNumberInexFAT = 0;

        /// <summary>
        /// Node number of the orphan folder in the formatted scan. ReadPathFormattedScan falls back
        /// to this folder whenever a parent is unknown, so the orphan must be stored before any
        /// such lookup.
        /// </summary>
        public const long OrphanFolderNodeNumber = -1;

        /// <summary>
        /// Set by StopScan, possibly from another thread. It is volatile, so every loop that polls
        /// it sees the change without a lock. Each scan entry point clears it before starting.
        /// </summary>
        private volatile bool _isStopScan;

        /// <summary>
        /// Variable that holds whether system files should be
        /// shown or not. True to make the system files to be shown.
        /// </summary>
        public const bool IsSystemFileShown  = true;

        /// <summary>
        /// Set by CreateRawFilesDirectory; FormattedScan clears it.
        /// </summary>
        private bool m_boolIsRawFilesNodeCreated;

        /// <summary>
        /// Variable to cache the partial name in  case of LFN traversal.
        /// </summary>
        private string _partialName;

        /// <summary>
        /// Relative directory for CSV reports.
        /// </summary>
        public static string AllCSVReportDirectoryPath  = @"Reports\";

        /// <summary>
        /// Paths already stored in the formatted scan. AddFolderFormattedScan and
        /// AddFileFormattedScan refuse any object whose computed FolderPath is already in this
        /// list. Because it is a List, each check walks every path stored so far.
        /// </summary>
        private List<string> RegisteredPath;

        /// <summary>
        /// Hold the list of VHD internal offsets.
        /// </summary>
        private List<long> m_VHDInternalData;


        /// <summary>
        /// IsClusterChainEnd treats this value and the second and fourth constants as a chain end
        /// by equality, and treats EndOfClusterChain3 as a threshold: any value above it also ends
        /// a chain.
        /// </summary>
        public const uint EndOfClusterChain1 = 0x00000000;
        public const uint EndOfClusterChain2 = 0x00000001;
        public const uint EndOfClusterChain3 = 0xFFFFFFEF;
        public const uint EndOfClusterChain4 = 0x0FFFFFFF;


        /// <summary>
        /// log4net logger for this type, used by AddFolderToPendingState and
        /// AddFolderFormattedScan. The other catch blocks log through m_objHelper instead.
        /// </summary>
        private static readonly ILog LoggerInstance = LogManager.GetLogger(typeof(exFATReader));
        public string PartitionName
        {
            get { return this.m_objAppVar.m_strPartitionName; }
            set { this.m_objAppVar.m_strPartitionName = value; }
        }

        /// <summary>
        /// Byte offset of the partition from the start of the device. Partition-relative offsets,
        /// such as the root directory's and the FAT's, are raised by this value before
        /// eGetBufferEvent is called.
        /// </summary>
        public long PartitionOffset
        {
            get { return this.m_objAppVar.m_intPartitionOffset; }
            set { this.m_objAppVar.m_intPartitionOffset = value; }
        }

        /// <summary>
        /// Raw boot sector bytes that ReadMetaData and ReadBootSector parse. The parameterised
        /// constructor sets this before parsing.
        /// </summary>
        public byte[] BootSectorBlock
        {
            get { return this.m_objAppVar.m_btBootSectorBlock; }
            set { this.m_objAppVar.m_btBootSectorBlock = value; }
        }

        /// <summary>
        /// Returns the ReaderID of an instance of exFATReader object.
        /// </summary>
        public string ReaderID
        {
            get { return this.m_objAppVar.m_strReaderID; }
            set { this.m_objAppVar.m_strReaderID = value; }
        }

        public SCAN_FILTER ScanFilter
        {
            get { return this.m_objAppVar.m_stScanFilter; }
            set { this.m_objAppVar.m_stScanFilter = value; }
        }

        /// <summary>
        /// Keys are file node numbers turned into strings. The first object stored under a key
        /// stays.
        /// </summary>
        public Dictionary<string, object> FileIDToFileObjMap
        {
            get { return this.m_objAppVar.m_dictFileIDToFileObjMap; }
            set { this.m_objAppVar.m_dictFileIDToFileObjMap = value; }
        }

        /// <summary>
        /// Keys are folder node numbers cast to int. The first folder stored under a key stays, and
        /// GetParentName climbs parents through this map.
        /// </summary>
        public Dictionary<int, SysFolder> FolderIDToFolderObjMap
        {
            get { return this.m_objAppVar.m_dictFolderIDToFolderObjMap; }
            set { this.m_objAppVar.m_dictFolderIDToFolderObjMap = value; }
        }

        public Queue<SysFolder> SubDirectories
        {
            get { return this.m_objAppVar.m_objSubDirectories; }
            set { this.m_objAppVar.m_objSubDirectories = value; }
        }

        /// <summary>
        /// Parent node number to the folders and files directly under it. Every indexed folder also
        /// gets its own entry, even an empty one.
        /// </summary>
        public Dictionary<long, List<object>> FolderToSubObjectsMap
        {
            get { return this.m_objAppVar.m_dictFolderToSubObjectsMap; }
            set { this.m_objAppVar.m_dictFolderToSubObjectsMap = value; }
        }

        /// <summary>
        /// ReadMetaData sets this to 1 shifted by the boot sector's exponent, so a stored 9 gives
        /// 512. It is -1 after the parameterless constructor, which parses no boot sector.
        /// </summary>
        public Int16 BytesPerSector
        {
            get { return this.m_objAppVar.m_shrtBytesPerSector; }
            set { this.m_objAppVar.m_shrtBytesPerSector = value; }
        }

        public bool DataExceedInNextCluster
        {
            get { return this.m_objAppVar.m_blDataExceedInNextCluster; }
            set { this.m_objAppVar.m_blDataExceedInNextCluster = value; }
        }

        /// <summary>
        /// Returns the first cluster of the root directory.
        /// </summary>
        public Int32 RootDirFirstCluster
        {
            get { return this.m_objAppVar.m_intRootDirFirstCluster; }
            set { this.m_objAppVar.m_intRootDirFirstCluster = value; }
        }

        public Int32 SectorsPerFAT
        {
            get { return this.m_objAppVar.m_intSectorsPerFAT; }
            set { this.m_objAppVar.m_intSectorsPerFAT = value; }
        }

        public Byte NoOfFATs
        {
            get { return this.m_objAppVar.m_btNoOfFATs; }
            set { this.m_objAppVar.m_btNoOfFATs = value; }
        }

        public Int32 NoOfReservedSectors
        {
            get { return this.m_objAppVar.m_intNoOfReservedSectors; }
            set { this.m_objAppVar.m_intNoOfReservedSectors = value; }
        }

        public Int32 SectorsPerCluster
        {
            get { return this.m_objAppVar.m_intSectorsPerCluster; }
            set { this.m_objAppVar.m_intSectorsPerCluster = value; }
        }

        /// <summary>
        /// BytesPerSector times SectorsPerCluster, for example 512 × 8 = 4096. It is the size of
        /// every directory read that follows a FAT chain and the step of TraverseRemainingBlock's
        /// cluster loop.
        /// </summary>
        public Int32 BytesPerCluster
        {
            get { return this.m_objAppVar.m_intBytesPerCluster; }
            set { this.m_objAppVar.m_intBytesPerCluster = value; }
        }

        /// <summary>
        /// Computed in ReadMetaData and used here only as a key. Divided by BytesPerSector it gives
        /// the root folder's node number in NormalScan, ReadRootDirectory and
        /// GetRootDirectoryFiles. The root directory itself is read at GetRootDirectoryDiskOffset.
        /// </summary>
        public Int64 RootDirOffset
        {
            get { return this.m_objAppVar.m_lngRootDirOffset; }
            set { this.m_objAppVar.m_lngRootDirOffset = value; }
        }

        public Int32 MFTStartOffset
        {
            get { return this.m_objAppVar.m_intMFTStartOffset; }
            set { this.m_objAppVar.m_intMFTStartOffset = value; }
        }

        public Int32 TotalMFTEntries
        {
            get { return this.m_objAppVar.m_intTotalMFTEntries; }
            set { this.m_objAppVar.m_intTotalMFTEntries = value; }
        }

        public Int32 NoOfMFTEntries
        {
            get { return this.m_objAppVar.m_intNoOfMFTEntries; }
            set { this.m_objAppVar.m_intNoOfMFTEntries = value; }
        }

        public PartitionInfo CurrentPartitionInfo
        {
            get
            {
                return _currentPartitionInfo;
            }
        }

        /// <summary>
        /// Returns the partition info fixed at construction; neither argument is read.
        /// </summary>
        public PartitionInfo GetPartitionInfo(byte[] p_btBootSector, long p_lngRelativeOffset)
        {
            return _currentPartitionInfo;
        }

        public event DelFileFound eFileFoundEvent;

        public event DelFolderFound eFolderFoundEvent;

        public event DelGetActualOffset eGetActualOffset;

        /// <summary>
        /// Handler that fills the out buffer from the given absolute byte offset and length. Its
        /// int result is used as the byte count in ProcessPendingFolders and Read, and as a success
        /// flag in ReadClusterEntryFromFATTable. With no handler attached, no data is read
        /// anywhere.
        /// </summary>
        public event DelGetBuffer eGetBufferEvent;

        /// <summary>
        /// Parameterless constructor: no boot sector is parsed, so _volumeBootRecord stays null.
        /// Any scan on this reader fails at the root lookup and returns false. SubDirectories is
        /// not assigned here.
        /// </summary>
        public exFATReader()
        {
            this.m_lstReaderDetails = null;
            this.m_objListFilename = null;

            this._currentPartitionInfo = null;
            this._volumeBootRecord = null;
            this._allFolders = null;
            this._allDuplicateFiles = null;
            this._allDuplicateFolders = null;
            this._allPendingFolders = null;
            this._allPendingFolderClusters = null;
            this._allPendingFiles = null;
            this._allFiles = null;
            this._allProcessedDiskOffsets = null;
            this._allProcessedFolderNumbers = null;
            this._allProcessedFolderNodeNumbers = null;
            this.m_lstStrayNTFSFiles = null;
            this.RegisteredPath = null;
            this.m_VHDInternalData = null;

            this._fileAllocationTable = null;
            this._count = 1;
            this._noNameFileIterator = 0;
            this._rootDirectoryOffsetFormattedScan = -1;
            this._nodeIterator = 1;

            this._isStopScan = false;
            this.m_boolIsRawFilesNodeCreated = false;
            this._partialName = string.Empty;

           
            // The shared helper that the catch blocks use for logging.
            this.m_objHelper = EXFATHelper.GetInstance();
            this.m_objAppVar = new EXFATAppVariables();
            this.BootSectorBlock = null;
            this.BytesPerSector = -1;
            this.BytesPerCluster = -1;
            this.FolderToSubObjectsMap = new Dictionary<long, List<object>>();
            this.FileIDToFileObjMap = new Dictionary<string, object>();
            this.FolderIDToFolderObjMap = new Dictionary<int, SysFolder>();
            this.ReaderID = string.Empty;
            this.m_objListFilename = new List<string>();
            this.m_objAppVar.m_blStopScan = false;
        }

        /// <summary>
        /// Builds a reader over one partition. The boot sector is stored and parsed first, then the
        /// partition identity is set up. Each instance gets a new GUID as its ReaderID.
        /// </summary>
        public exFATReader(FileSystemReaderParams p_objFSReaderParams)
        {
            this.m_lstReaderDetails = null;
            this.m_objListFilename = null;

            this._currentPartitionInfo = null;
            this._volumeBootRecord = null;
            this._allFolders = null;
            this._allDuplicateFiles = null;
            this._allDuplicateFolders = null;
            this._allPendingFolders = null;
            this._allPendingFolderClusters = null;
            this._allPendingFiles = null;
            this._allFiles = null;
            this._allProcessedDiskOffsets = null;
            this._allProcessedFolderNumbers = null;
            this._allProcessedFolderNodeNumbers = null;
            this.m_lstStrayNTFSFiles = null;
            this.RegisteredPath = null;
            this.m_VHDInternalData = null;

            this._fileAllocationTable = null;
            this._count = 1;
            this._noNameFileIterator = 0;
            this._rootDirectoryOffsetFormattedScan = -1;
            this._nodeIterator = 1;

            this._isStopScan = false;
            this.m_boolIsRawFilesNodeCreated = false;
            this._partialName = string.Empty;

           
            this.m_objHelper = EXFATHelper.GetInstance();
            this.m_objAppVar = new EXFATAppVariables();
            this.BootSectorBlock = p_objFSReaderParams.BootSectorBlock;
            // Must follow the BootSectorBlock assignment. Besides the geometry, this parses the
            // volume boot record that every disk-offset calculation depends on.
            this.ReadMetaData();
            this.FolderToSubObjectsMap = new Dictionary<long, List<object>>();
            this.FileIDToFileObjMap = new Dictionary<string, object>();
            this.FolderIDToFolderObjMap = new Dictionary<int, SysFolder>();
            this.SubDirectories = new Queue<SysFolder>();
            this.m_objListFilename = new List<string>();
            if (p_objFSReaderParams.PartitionInfo != null)
                this.PartitionOffset = p_objFSReaderParams.PartitionInfo.Offset;
            this.PartitionName = p_objFSReaderParams.PartitionName;
            this.ReaderID = Guid.NewGuid().ToString();
            this.m_objAppVar.m_blStopScan = false;
            // Without PartitionInfo a placeholder partition is built with id offset 0 and the
            // reader id from the parameters. The scans use this id as the root folder's parent and
            // in every FolderID they create.
            if (p_objFSReaderParams.PartitionInfo != null)
                this.m_objAppVar.m_objPartition = p_objFSReaderParams.PartitionInfo;
            else
            {
                this.m_objAppVar.m_objPartition = new PartitionInfo();
                this.m_objAppVar.m_objPartition.PartitionID = new PartitionId();
                this.m_objAppVar.m_objPartition.PartitionID.PartitionIdOrOffset = 0;
                this.m_objAppVar.m_objPartition.PartitionID.ReaderId = p_objFSReaderParams.ReaderID;
            }

            // _currentPartitionInfo and m_objAppVar.m_objPartition refer to one object.
            // CurrentPartitionInfo therefore reports the same partition whose Offset
            // GetDiskOffsetFrom adds.
            this._currentPartitionInfo = this.m_objAppVar.m_objPartition;
        }
        /// <summary>
        /// The finalizer only empties the scan collections through Reset.
        /// </summary>
        ~exFATReader()
        {
            Reset();
        }

        /// <summary>
        /// This function fills all the required meta
        /// data from a valid exFAT volume.
        /// </summary>
        private void ReadMetaData()
        {
            // Reads the geometry from fixed boot sector positions: 84 for sectors per FAT, 96 for
            // the root's first cluster, 108 and 109 for the two power-of-two exponents, and 110
            // for the FAT count. A null or empty block leaves every value untouched. Any
            // exception, for example a block too short for a read, is swallowed, and the values
            // set before it stay.
            MemoryStream objMemoryStream = null;
            BinaryReader objBinaryReader = null;
            try
            {
                if (null != BootSectorBlock && 0 != BootSectorBlock.Length)
                {
                    objMemoryStream = new MemoryStream(BootSectorBlock);
                    objBinaryReader = new BinaryReader(objMemoryStream);
                    if (objBinaryReader != null && objMemoryStream != null)
                    {
                        //  Sectors per FAT

                        objMemoryStream.Position = 84;
                        this.SectorsPerFAT = objBinaryReader.ReadInt32();

                        //  Root directory first cluster

                        objMemoryStream.Position = 96;
                        this.RootDirFirstCluster = objBinaryReader.ReadInt32();

                        //  Bytes per sector

                        objMemoryStream.Position = 108;
                        this.BytesPerSector = objBinaryReader.ReadByte();
                        // The stored byte is an exponent: 9 becomes 1 << 9 = 512. The reader now
                        // sits at 109, so the next ReadByte takes the sectors-per-cluster exponent
                        // without repositioning.
                        this.BytesPerSector = (Int16)(1 << this.BytesPerSector);
                        //  Sectors Per cluster:

                        this.SectorsPerCluster = objBinaryReader.ReadByte();
                        // Also an exponent: 3 gives 8 sectors per cluster, so BytesPerCluster
                        // below is 512 × 8 = 4096.
                        this.SectorsPerCluster = 1 << this.SectorsPerCluster;

                        //  Number Of Fats: 1 for a standard exFAT volume, 2 for a volume with TexFAT enabled.

                        objMemoryStream.Position = 110;
                        this.NoOfFATs = objBinaryReader.ReadByte();
                        this.NoOfFATs += 1;
                        //  BytesPerCluster Calculation
                        this.BytesPerCluster = (BytesPerSector * SectorsPerCluster);

                        // Uses NoOfReservedSectors as EXFATAppVariables holds it, since nothing
                        // here reads that value from the boot sector.
                        this.RootDirOffset = ((NoOfReservedSectors + (NoOfFATs * SectorsPerFAT)) * 512L);

                        // Parses the full volume boot record from the same block. Its cluster heap
                        // offset, FAT location and root cluster drive all later reads. If parsing
                        // throws, _volumeBootRecord stays null and every offset lookup returns
                        // false.
                        this.ReadBootSector(BootSectorBlock, out _volumeBootRecord);
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (objBinaryReader != null)
                {
                    objBinaryReader.Close();
                    objBinaryReader = null;
                }

                if (objMemoryStream != null)
                {
                    objMemoryStream.Close();
                    objMemoryStream = null;
                }
            }
        }


        /// <summary>
        /// Indexes a scanned object for the query methods. A folder is put in
        /// FolderIDToFolderObjMap under its node number, appended to its parent's child list in
        /// FolderToSubObjectsMap, and given an empty child list of its own. A file goes to
        /// AddFileInCollection. Exceptions are logged, not thrown.
        /// </summary>
        private void AddObjectInCollection(object p_objReadObject)
        {
            SysFolder objFolder = null;

            List<object> objList = null;
            try
            {
                objList = new List<object>();
                if (FolderToSubObjectsMap == null)
                    FolderToSubObjectsMap = new Dictionary<long, List<object>>();

                if (p_objReadObject.GetType() == typeof(SysFolder))
                {
                    objFolder = (SysFolder)p_objReadObject;
                    // A folder named "." is never indexed.
                    if (objFolder != null && !string.IsNullOrEmpty(objFolder.Name) && objFolder.Name.Equals("."))
                        return;

                    //Cache all folders with their IDs.
                    if (FolderIDToFolderObjMap == null)
                        FolderIDToFolderObjMap = new Dictionary<int, SysFolder>();

                    // The node number is cast to int for the key. A later folder with the same key
                    // is left out of this map but still joins its parent's child list.
                    if (objFolder.FolderID != null && (FolderIDToFolderObjMap.ContainsKey((int)objFolder.FolderID.FolderNodeNumber) == false))
                        FolderIDToFolderObjMap[(int)objFolder.FolderID.FolderNodeNumber] = objFolder;

                    //Create new node containing 'this' as their parent, so that we'll have faster processing.
                    if (FolderToSubObjectsMap == null)
                        FolderToSubObjectsMap = new Dictionary<long, List<object>>();

                    //Add current item in the parent collection.
                    if (FolderToSubObjectsMap.ContainsKey(objFolder.ParentFolderID) == false)
                    {
                        objList.Add(objFolder);
                        FolderToSubObjectsMap.Add(objFolder.ParentFolderID, objList);
                    }
                    else
                    {
                        objList = FolderToSubObjectsMap[objFolder.ParentFolderID];
                        objList.Add(objFolder);
                        FolderToSubObjectsMap[objFolder.ParentFolderID] = objList;
                    }

                    // A fresh list is needed here. objList may now be the parent's list, and
                    // reusing it would give the folder its parent's children.
                    objList = new List<object>();

                    // This empty entry lets GetFolderObjects return an empty array, not null, for
                    // a folder with no children. An entry that already exists, perhaps created
                    // earlier for a child, is kept.
                    if (!FolderToSubObjectsMap.ContainsKey(objFolder.FolderID.FolderNodeNumber))
                        FolderToSubObjectsMap.Add(objFolder.FolderID.FolderNodeNumber, objList);
                }
                else
                {
                    // For a file, objList is still the fresh empty list. AddFileInCollection uses
                    // it for a parent that has no entry yet.
                    objList = AddFileInCollection(p_objReadObject, objList);
                }
            }
            catch (Exception ex)
            {
                m_objHelper.LogError(ex);
            }
            finally
            {
                objFolder = null;
                objList = null;
            }
        }

        /// <summary>
        /// This function adds the given object into appropriate list based on the obj passed vide p_objList parameter.
        /// </summary>
        /// <param name="p_objGenericFileObj">Object reprepsenting either a File or Folder.</param>
        /// <param name="p_objList">List of objects corresponding to the Parent Folder ID of the object which we are dealing.</param>
        private List<object> AddFileInCollection(object p_objGenericFileObj, List<object> p_objList)
        {
            // Only the exact types SysFile and EDBFile are handled; any other object is ignored. A
            // file is stored in FileIDToFileObjMap under its node number as a string, first
            // arrival kept, then added to the child list of each of its ParentFolderIDs.
            EDBFile objEDBFile = null;
            SysFile objSysFile = null;
            if (p_objGenericFileObj == null || p_objList == null)
                return p_objList;
            if (FileIDToFileObjMap == null)
                FileIDToFileObjMap = new Dictionary<string, object>();

            if (p_objGenericFileObj.GetType() == typeof(SysFile))
            {
                objSysFile = (SysFile)p_objGenericFileObj;
                if (FileIDToFileObjMap.ContainsKey(objSysFile.FileID.FileNodeNumber.ToString()) == false)
                    FileIDToFileObjMap.Add(objSysFile.FileID.FileNodeNumber.ToString(), objSysFile);
                // With ParentFolderIDs null the file is registered by id only and appears in no
                // folder's child list. The formatted scan does not set this list.
                if (objSysFile.ParentFolderIDs != null)
                {
                    for (int indx = 0; indx < objSysFile.ParentFolderIDs.Count; indx++)
                    {
                        if (FolderToSubObjectsMap.ContainsKey(objSysFile.ParentFolderIDs[indx].FolderNodeNumber))
                        {
                            p_objList = FolderToSubObjectsMap[objSysFile.ParentFolderIDs[indx].FolderNodeNumber];
                            p_objList.Add(objSysFile);
                            FolderToSubObjectsMap[objSysFile.ParentFolderIDs[indx].FolderNodeNumber] = p_objList;
                        }
                        else
                        {
                            // A parent with no list yet receives p_objList itself. If several
                            // parents lack lists, they all end up with that same list object.
                            p_objList.Add(objSysFile);
                            FolderToSubObjectsMap.Add(objSysFile.ParentFolderIDs[indx].FolderNodeNumber, p_objList);
                        }
                    }
                }
            }
            else if (p_objGenericFileObj.GetType() == typeof(EDBFile))
            {
                objEDBFile = (EDBFile)p_objGenericFileObj;
                if (FileIDToFileObjMap.ContainsKey(objEDBFile.FileID.FileNodeNumber.ToString()) == false)
                    FileIDToFileObjMap.Add(objEDBFile.FileID.FileNodeNumber.ToString(), objEDBFile);
                if (objEDBFile.ParentFolderIDs != null)
                {
                    for (int i = 0; i < objEDBFile.ParentFolderIDs.Count; i++)
                    {
                        if (FolderToSubObjectsMap.ContainsKey(objEDBFile.ParentFolderIDs[i].FolderNodeNumber))
                        {
                            p_objList = FolderToSubObjectsMap[objEDBFile.ParentFolderIDs[i].FolderNodeNumber];
                            p_objList.Add(objEDBFile);
                            FolderToSubObjectsMap[objEDBFile.ParentFolderIDs[i].FolderNodeNumber] = p_objList;
                        }
                        else
                        {
                            p_objList.Add(objEDBFile);
                            FolderToSubObjectsMap.Add(objEDBFile.ParentFolderIDs[i].FolderNodeNumber, p_objList);
                        }
                    }
                }
            }
            return p_objList;
        }

        /// <summary>
        /// Walks the live directory tree. After Reset it creates a root folder and an orphan
        /// folder, reads the root directory's cluster chain, then drains the pending-folder queue
        /// that each read fills with subfolders. Returns false if the root cannot be located, if a
        /// FAT lookup at a buffer's end fails, or if reading throws; exceptions are logged.
        /// </summary>
        public bool NormalScan(FSReaderScanParams p_objScanParams)
        {
            _isStopScan = false;
            bool blnResult = true;
            // Reset leaves FolderIDToFolderObjMap, FileIDToFileObjMap and FolderToSubObjectsMap as
            // they are, so entries from an earlier scan remain.
            this.Reset();
            if (blnResult)
            {
                if (p_objScanParams != null)
                {
                    this.ScanFilter = p_objScanParams.ScanFilter;
                    m_lstReaderDetails = p_objScanParams.ReaderDetails;
                }
				// Root folder.
                SysFolder objSysFolder = new SysFolder();
                objSysFolder.FolderPath = @"\Root-Folder";
                objSysFolder.Name = "Root-Folder";
                objSysFolder.FolderType = SysFolderType.RootFolder;
                EXFATCommonStructures.EXFATFolderID objExFATFolderID = new EXFATCommonStructures.EXFATFolderID();
                objExFATFolderID.ClusterNo = RootDirFirstCluster;
                // ReadRootDirectory passes the same quotient as the parent of the root's entries.
                // That is how their files find this folder in _allFolders.
                objExFATFolderID.FolderNodeNumber = RootDirOffset / BytesPerSector;
                objSysFolder.FolderID = objExFATFolderID;
                // The parent is the partition id offset, not a folder node number.
                objSysFolder.ParentFolderID = m_objAppVar.m_objPartition.PartitionID.PartitionIdOrOffset;

                // Added first, as RaiseFolderFoundEvent does: AddFolder sets the path.
                this.AddFolder(objSysFolder, ref _allFolders);
                // AddFolder has already run SetPath before this indexing. On a first scan the map
                // is empty, so the root's path becomes PartitionName followed by \Root-Folder, for
                // example E\Root-Folder, replacing the FolderPath set above.
                AddObjectInCollection(objSysFolder);
                if (eFolderFoundEvent != null)
                    eFolderFoundEvent(objSysFolder);
				
				objSysFolder = new SysFolder();
                EXFATCommonStructures.EXFATFolderID objOrphanFolderID;
                if (FolderIDToFolderObjMap != null)
                {
                    // The root was indexed just above under this int key, so the indexer finds it.
                    // AddFolder below replaces this FolderPath through SetPath.
                    int intRootDirOffset = System.Convert.ToInt32(RootDirOffset / BytesPerSector);
                    SysFolder objParentFolder = this.FolderIDToFolderObjMap[intRootDirOffset];
                    if (objParentFolder != null)
                        objSysFolder.FolderPath = @"\" + objParentFolder.Name + @"\Orphan";
                }
                objSysFolder.Name = "Orphan";
                objSysFolder.FolderType = SysFolderType.RootFolder;

                objOrphanFolderID = new EXFATCommonStructures.EXFATFolderID();
                objOrphanFolderID.ClusterNo = RootDirFirstCluster;
                // The orphan folder's node number is the fixed 12345 that ReadPath also looks up.
                // Its parent is the root, so SetPath gives it, for example, E\Root-Folder\Orphan.
                objOrphanFolderID.FolderNodeNumber = 12345;
                objSysFolder.FolderID = objOrphanFolderID;
                objSysFolder.ParentFolderID = (RootDirOffset / BytesPerSector);

                this.AddFolder(objSysFolder, ref this._allFolders);
                AddObjectInCollection(objSysFolder);
                if (eFolderFoundEvent != null)
                    eFolderFoundEvent(objSysFolder);
                if (blnResult)
                {
                    try
                    {
                        // ReadRootDirectory queues every subfolder of the root.
                        // ProcessPendingFolders then keeps reading until that queue is empty,
                        // queueing grandchildren as it goes.
                        blnResult = ReadRootDirectory();
                        if (blnResult)
                            blnResult = this.ProcessPendingFolders(this._allPendingFolders, this._allPendingFolderClusters);
                    }
                    catch (Exception ex)
                    {
                        m_objHelper.LogError(ex);
                        blnResult = false;
                    }
                }
            }
            return blnResult;
        }
        /// <summary>
        /// Gives the root directory's byte offset from the partition start, not the device start.
        /// It is the cluster heap offset plus (root first cluster − 2) clusters. Example: a heap at
        /// 2048 sectors of 512 bytes, root cluster 5 and 4096-byte clusters give 1,048,576 + 3 ×
        /// 4096 = 1,060,864. Callers add PartitionOffset before reading. The cluster comes from
        /// _volumeBootRecord, while the null check is made on the argument.
        /// </summary>
        private bool GetRootDirectoryDiskOffset(exFATStructure.VolumeBootRecord? volumeBootRecord, out long rootDirectoryOffset)
        {
            bool blnResult = false;
            rootDirectoryOffset = -1;

            if (volumeBootRecord != null)
            {
                blnResult = this.GetClusterHeapOffsetInBytes(volumeBootRecord, out rootDirectoryOffset);
                if (blnResult)
                {
                    // The cluster heap's first cluster is cluster 2.
                    long lngRootDirectoryStartCluster = this._volumeBootRecord.Value.RootDirectoryFirstCluster - 2;

                    // A start cluster set in EXFATReader.Common replaces the boot sector's. It is
                    // used as given, without the − 2.
                    if (global::EXFATReader.Common.IsExFATRootDirectoryStartClusterSet)
                        lngRootDirectoryStartCluster = global::EXFATReader.Common.ExFATRootDirectoryStartCluster;

                    rootDirectoryOffset = rootDirectoryOffset + (lngRootDirectoryStartCluster * BytesPerCluster);
                }
            }
            return blnResult;
        }

        /// <summary>
        /// Raises a root folder whose node number and parent are both RootFolderNodeNumberInexFAT
        /// (0). RaiseFolderFoundEvent adds such a folder without needing a parent, and AddFolder
        /// renames it Partition(exFAT).
        /// </summary>
        private bool CreateRootFolder()
        {
            bool blnResult = true;

            // Creation of Root folder.
            SysFolder objSysFolder = new SysFolder();
            objSysFolder.Name = "Partition";
            objSysFolder.FolderPath = @"\" + PartitionName + @"\" + objSysFolder.Name + @"(exFAT)";
            objSysFolder.FolderType = SysFolderType.RootFolder;
            FolderID objFolderID = new FolderID(ReaderID, this.m_objAppVar.m_objPartition.PartitionID.PartitionIdOrOffset.ToString(), "0");
            objFolderID.FolderNodeNumber = exFATReader.RootFolderNodeNumberInexFAT;
            objSysFolder.FolderID = objFolderID;
            objSysFolder.ParentFolderID = exFATReader.RootFolderNodeNumberInexFAT;
            RaiseFolderFoundEvent(objSysFolder);
            return blnResult;
        }

        /// <summary>
        /// Raises the orphan folder under node number 12345 with node 0 as its parent, which lets
        /// it pass RaiseFolderFoundEvent's parent test at once.
        /// </summary>
        private bool CreateOrphanFolder()
        {
            bool blnResult = true;
            // Creation of orphan folder, which holds orphan files.
            SysFolder objSysFolder = new SysFolder();
            objSysFolder.Name = "Orphan-Folder";
            objSysFolder.FolderPath = @"\" + PartitionName + @"\" + objSysFolder.Name;
            objSysFolder.FolderType = SysFolderType.RootFolder;
            FolderID objFolderID = new FolderID(ReaderID, this.m_objAppVar.m_objPartition.PartitionID.PartitionIdOrOffset.ToString(), "12345");
            objFolderID.FolderNodeNumber = 12345;
            objSysFolder.FolderID = objFolderID;
            objSysFolder.ParentFolderID = exFATReader.RootFolderNodeNumberInexFAT;
            RaiseFolderFoundEvent(objSysFolder);
            return blnResult;
        }

        /// <summary>
        /// Adds a folder at once when it is node 0, its parent is node 0, or its parent is already
        /// in _allFolders. Otherwise the folder is parked in _allPendingFolders under its node
        /// number, and also recorded as a duplicate if that number is already a stored folder. Only
        /// added folders reach AddObjectInCollection and eFolderFoundEvent.
        /// </summary>
        private void RaiseFolderFoundEvent(SysFolder folder)
        {
            bool blnIsIndependant = false;
            bool blnIsDependent = false;
            bool blnIsDuplicate = false;

            if (folder != null)
            {
                if (_allFolders == null)
                    this._allFolders = new Dictionary<long, Dictionary<long, object>>();

                // In NormalScan, a folder whose parent is the root key passes because the root was
                // stored first. A folder whose parent has not been stored yet is parked.
                if ((folder.FolderID.FolderNodeNumber != RootFolderNodeNumberInexFAT) &&
                    (folder.ParentFolderID != RootFolderNodeNumberInexFAT) && !(_allFolders.ContainsKey(folder.ParentFolderID)))
                {
                    if (_allPendingFolders == null)
                        this._allPendingFolders = new Dictionary<long, SysFolder>();

                    blnIsDependent = true;
                    if (!this._allPendingFolders.ContainsKey(folder.FolderID.FolderNodeNumber))
                    {
                        this._allPendingFolders.Add(folder.FolderID.FolderNodeNumber, folder);
                    }
                    else
                        blnIsDependent = true;

                    if (this._allFolders.ContainsKey(folder.FolderID.FolderNodeNumber))
                    {
                        if (_allDuplicateFolders == null)
                            this._allDuplicateFolders = new Dictionary<long, SysFolder>();

                        this._allDuplicateFolders.Add(folder.FolderID.FolderNodeNumber, folder);
                        blnIsDuplicate = true;
                    }
                    return;
                }
                this.AddFolder(folder, ref this._allFolders);

                this.AddObjectInCollection(folder);
                if (eFolderFoundEvent != null)
                    eFolderFoundEvent(folder);
                blnIsIndependant = true;
            }
        }

        /// <summary>
        /// A file whose parent is node 0 or a folder already in _allFolders gets that parent
        /// appended to ParentFolderIDs, is stored by AddFile, indexed and announced. Otherwise it
        /// is kept in _allPendingFiles, first arrival per node number. If its number is already in
        /// _allFiles it is also recorded as a duplicate. Files kept back are not announced here.
        /// </summary>
        private void RaiseFileFoundEvent(SysFile file)
        {
            bool blnIsIndependant = false;
            bool blnIsDependent = false;
            bool blnIsDuplicate = false;

            if (file != null)
            {
                if (_allFiles == null)
                    this._allFiles = new HashSet<long>();

                // _allFolders must exist here. NormalScan creates it before any entry is read.
                if ((file.FileID.ParentFolderID.FolderNodeNumber == RootFolderNodeNumberInexFAT) || (this._allFolders.ContainsKey(file.FileID.ParentFolderID.FolderNodeNumber)))
                {
                    if (file.ParentFolderIDs == null)
                        file.ParentFolderIDs = new List<FolderID>();
                    // ParentFolderIDs gains one entry per call, and AddFile's SetPath then appends
                    // one path per entry. The two lists stay the same length, which ReadFileNodes
                    // relies on when it pairs them by index.
                    file.ParentFolderIDs.Add(file.FileID.ParentFolderID);
                    this.AddFile(file, ref this._allFiles);
                    blnIsDependent = true;

                    this.AddObjectInCollection(file);
                    if (eFileFoundEvent != null)
                        eFileFoundEvent(file);
                    return;
                }
                if (this._allPendingFiles == null)
                    this._allPendingFiles = new Dictionary<long, SysFile>();
                blnIsDependent = true;
                if (!this._allPendingFiles.ContainsKey(file.FileID.FileNodeNumber))
                {
                    this._allPendingFiles.Add(file.FileID.FileNodeNumber, file);
                }

                if (this._allFiles.Contains(file.FileID.FileNodeNumber))
                {
                    if (_allDuplicateFiles == null)
                        this._allDuplicateFiles = new Dictionary<long, SysFile>();

                    this._allDuplicateFiles.Add(file.FileID.FileNodeNumber, file);
                    blnIsDuplicate = true;

                }
                return;
            }
        }
        /// <summary>
        /// Builds a display path from _allFolders, using 0 as the root and 12345 as the fallback
        /// parent. It climbs parent links, prefixing each ancestor's name, until it reaches the
        /// root. If it reaches an ancestor whose parent is unknown, that ancestor's own FolderPath
        /// becomes the prefix. Returns true when a climb was needed.
        /// </summary>
        private bool ReadPath(object node)
        {
            bool forNext = false;

            if (node is SysFolder)
            {
                SysFolder objSysFolder = node as SysFolder;
                if (objSysFolder.PathSequence == null)
                    objSysFolder.PathSequence = new Dictionary<long, string>();

                if (objSysFolder.ParentFolderID == RootFolderNodeNumberInexFAT)
                {
                    if (objSysFolder.FolderID.FolderNodeNumber == RootFolderNodeNumberInexFAT)
                    {
                        objSysFolder.FolderPath = @"\" + this.PartitionName + @"\" + "Partition(exFAT)";
                    }
                    else
                    {
                        objSysFolder.FolderPath = @"\" + this.PartitionName + @"\" + "Partition(exFAT)" + @"\" + objSysFolder.Name;
                    }
                    objSysFolder.PathSequence.Add(objSysFolder.FolderID.FolderNodeNumber, objSysFolder.Name);

                    if (_allFolders.ContainsKey(objSysFolder.ParentFolderID))
                    {
                        objSysFolder.PathSequence.Add(objSysFolder.ParentFolderID, (_allFolders[objSysFolder.ParentFolderID][objSysFolder.ParentFolderID] as SysFolder).Name);
                    }
                }
                else
                {
                    forNext = true;
                    string strFile = "";
                    SysFolder objParentFolder = null;

                    if (_allFolders.ContainsKey(12345))
                    {
                        objParentFolder = _allFolders[12345][12345] as SysFolder; //ORPHAN
                    }

                    if (_allFolders.ContainsKey(objSysFolder.ParentFolderID))
                        objParentFolder = _allFolders[objSysFolder.ParentFolderID][objSysFolder.ParentFolderID] as SysFolder;

                    objSysFolder.PathSequence.Add(objSysFolder.FolderID.FolderNodeNumber, objSysFolder.Name);
                    // Example: for C under B under A under the root, strFile grows to \B, then
                    // \A\B, and the path ends \Partition(exFAT)\A\B\C. A stop request leaves the
                    // path unset.
                    while (forNext && objParentFolder != null)
                    {
                        if (_isStopScan)
                        {
                            break;
                        }

                        if (objParentFolder.FolderID.FolderNodeNumber == RootFolderNodeNumberInexFAT)
                        {
                            objSysFolder.FolderPath = @"\" + this.PartitionName + @"\" + "Partition(exFAT)" + strFile + @"\" + objSysFolder.Name;
                            objSysFolder.PathSequence.Add(objParentFolder.FolderID.FolderNodeNumber, objParentFolder.Name);
                            break;
                        }
                        strFile = @"\" + objParentFolder.Name + strFile;
                        objSysFolder.PathSequence.Add(objParentFolder.FolderID.FolderNodeNumber, objParentFolder.Name);

                        if (_allFolders.ContainsKey(objParentFolder.ParentFolderID))
                            objParentFolder = _allFolders[objParentFolder.ParentFolderID][objParentFolder.ParentFolderID] as SysFolder;
                        else
                        {
                            objSysFolder.FolderPath = @"\" + this.PartitionName + @"\" + objParentFolder.FolderPath + @"\" + objSysFolder.Name;
                            if (!objSysFolder.PathSequence.ContainsKey(objParentFolder.FolderID.FolderNodeNumber))
                                objSysFolder.PathSequence.Add(objParentFolder.FolderID.FolderNodeNumber, objParentFolder.Name);
                            break;
                        }
                    }
                    forNext = true;
                }
            }
            else if (node is SysFile)
            {
                SysFile objSysFile = node as SysFile;
                // The folder 12345 must already be in _allFolders, because it is fetched before
                // the real parent; the indexer throws otherwise.
                SysFolder objFolder = _allFolders[12345][12345] as SysFolder;

                if (_allFolders.ContainsKey(objSysFile.FileID.ParentFolderID.FolderNodeNumber))
                {
                    objFolder = _allFolders[objSysFile.FileID.ParentFolderID.FolderNodeNumber][objSysFile.FileID.ParentFolderID.FolderNodeNumber] as SysFolder;
                }

                if (objFolder.ParentFolderID == exFATReader.RootFolderNodeNumberInexFAT)
                {
                    if (objFolder.FolderID.FolderNodeNumber == RootFolderNodeNumberInexFAT)
                    {
                        objSysFile.FolderPath = @"\" + this.PartitionName + @"\" + "Partition(exFAT)" + @"\" + objSysFile.Name;
                    }
                    else
                    {
                        objSysFile.FolderPath = @"\" + this.PartitionName + @"\" + "Partition(exFAT)" + @"\" + objFolder.Name + @"\" +  objSysFile.Name;
                    }
                }
                else
                {
                    forNext = true;
                    string strFile = "";

                    SysFolder objParentFolder = _allFolders[12345][12345] as SysFolder;
                    if (_allFolders.ContainsKey(objFolder.ParentFolderID))
                        objParentFolder = _allFolders[objFolder.ParentFolderID][objFolder.ParentFolderID] as SysFolder;
                    while (forNext)
                    {
                        if (_isStopScan)
                        {
                            break;
                        }
                        if (objParentFolder.FolderID.FolderNodeNumber == RootFolderNodeNumberInexFAT)
                        {
                            objSysFile.FolderPath = @"\" + this.PartitionName + @"\" + "Partition(exFAT)" + strFile + @"\" + objFolder.Name + @"\" + objSysFile.Name;
                            break;
                        }

                        strFile = @"\" + objParentFolder.Name + strFile;

                        if (_allFolders.ContainsKey(objParentFolder.ParentFolderID))
                            objParentFolder = _allFolders[objParentFolder.ParentFolderID][objParentFolder.ParentFolderID] as SysFolder;
                        else
                        {
                            objFolder.FolderPath = @"\" + this.PartitionName + @"\" + objParentFolder.FolderPath + @"\" + objSysFile.Name;
                            break;
                        }
                    }
                    forNext = true;
                }
                // The computed FolderPath, which for a file holds the whole path including its
                // name, is appended to FilePath on every call.
                if (objSysFile.FilePath == null)
                    objSysFile.FilePath = new List<string>();
                objSysFile.FilePath.Add(objSysFile.FolderPath);
            }

            return forNext;
        }

        /// <summary>
        /// Builds paths from FolderIDToFolderObjMap. A file gets one path appended to FilePath per
        /// ParentFolderIDs entry, and a folder gets its FolderPath replaced. Each path is the name
        /// prefixed by GetParentName and then rooted at PartitionName by GetCorrectPath. Exceptions
        /// are logged.
        /// </summary>
        private void SetPath(ref object p_objGeneric)
        {
            SysFile objSysFile = null;
            SysFolder objSysFolder = null;
            string strFilePath = null;
            try
            {
                if (p_objGeneric != null)
                {
                    if (p_objGeneric.GetType() == typeof(SysFile))
                    {
                        objSysFile = (SysFile)p_objGeneric;
                        strFilePath = objSysFile.Name;
                        if (objSysFile.FilePath == null)
                            objSysFile.FilePath = new List<string>();
                        if (objSysFile.ParentFolderIDs != null && objSysFile.ParentFolderIDs.Count > 0)
                        {
                            for (int intNoFileID = 0; intNoFileID < objSysFile.ParentFolderIDs.Count; intNoFileID++)
                            {
                                GetParentName((int)objSysFile.ParentFolderIDs[intNoFileID].FolderNodeNumber, ref strFilePath);
                                strFilePath = this.GetCorrectPath(strFilePath);
                                objSysFile.FilePath.Add(strFilePath);
                            }
                        }
                    }
                    else if (p_objGeneric.GetType() == typeof(SysFolder))
                    {
                        objSysFolder = (SysFolder)p_objGeneric;
                        strFilePath = objSysFolder.Name;
                        GetParentName((int)objSysFolder.ParentFolderID, ref strFilePath);
                        strFilePath = GetCorrectPath(strFilePath);
                        objSysFolder.FolderPath = strFilePath;
                    }
                }
            }
            catch (Exception ex) { m_objHelper.LogError(ex); }
        }

        /// <summary>
        /// Climbs FolderIDToFolderObjMap from p_intParentID, prefixing each folder's name and a
        /// backslash. It stops when the id is not in the map or a folder names itself as its
        /// parent. Example: a.txt with parent 7 (Docs, whose parent is the root Root-Folder, whose
        /// parent is absent) gives Root-Folder\Docs\a.txt. The return value is false in every case;
        /// callers use only the ref string.
        /// </summary>
        private bool GetParentName(int p_intParentID, ref string p_strName)
        {
            bool blnResult = false;
            SysFolder objFolder = null;
            try
            {
                while (FolderIDToFolderObjMap != null && FolderIDToFolderObjMap.ContainsKey(p_intParentID))
                {
                    objFolder = FolderIDToFolderObjMap[p_intParentID];
                    if (objFolder != null)
                        p_strName = objFolder.Name + '\\' + p_strName;
                    //Get to the root of the current hierarchy.
                    if (objFolder.ParentFolderID != p_intParentID)
                        p_intParentID = (int)objFolder.ParentFolderID;
                    else
                        break;
                }
            }
            catch (Exception ex) { m_objHelper.LogError(ex); }
            return blnResult;
        }


        /// <summary>
        /// Roots a relative path at PartitionName. The exact path ".\." becomes PartitionName and a
        /// backslash. Any other path starting with a dot first loses everything up to its first
        /// backslash. Example with PartitionName E: ".\Docs\a.txt" becomes "E\Docs\a.txt". Null is
        /// returned unchanged.
        /// </summary>
        private string GetCorrectPath(string p_strPath)
        {
            if (p_strPath != null)
            {
                if (p_strPath.Equals(".\\."))
                {
                    p_strPath = PartitionName + '\\';
                }
                else
                {
                    if (p_strPath.StartsWith("."))//was a problem when path started from '.'
                        p_strPath = p_strPath.Remove(0, p_strPath.IndexOf("\\") + 1);
                    p_strPath = PartitionName + '\\' + p_strPath;
                }
            }
            return p_strPath;
        }

        /// <summary>
        /// Stores a folder in _allFolders under its node number after SetPath has set its path;
        /// node 0 is renamed Partition(exFAT) first. If the number is taken, the folder is
        /// renumbered from _nodeIterator until a free key is found, so a folder met twice is stored
        /// twice under different numbers. Callers pass ref _allFolders, so allFolders and
        /// _allFolders are the same dictionary, and a null one is created through the ref before
        /// _allFolders is used.
        /// </summary>
        private bool AddFolder(SysFolder folder, ref Dictionary<long, Dictionary<long, object>> allFolders)
        {
            bool blnResult = false;
            if (folder != null)
            {
                if (allFolders == null)
                    allFolders = new Dictionary<long, Dictionary<long, object>>();

                if (folder.FolderID.FolderNodeNumber == RootFolderNodeNumberInexFAT)
                    folder.Name = "Partition(exFAT)";
                try
                {
                    object objGenericFolder = folder;
                    this.SetPath(ref objGenericFolder);
                }
                catch (Exception)
                {
                    // ignore: the path may not be resolvable yet.
                }

                while (allFolders.ContainsKey(folder.FolderID.FolderNodeNumber))
                {
                    FolderID objFolderID = folder.FolderID;
                    objFolderID.FolderNodeNumber = _nodeIterator++;
                }

                if (_allFolders.ContainsKey(folder.FolderID.FolderNodeNumber) == false)
                    _allFolders.Add(folder.FolderID.FolderNodeNumber, null);

                if (allFolders[folder.FolderID.FolderNodeNumber] == null)
                    allFolders[folder.FolderID.FolderNodeNumber] = new Dictionary<long, object>();

                allFolders[folder.FolderID.FolderNodeNumber].Add(folder.FolderID.FolderNodeNumber, folder);
                blnResult = true;
            }
            return blnResult;
        }

        /// <summary>
        /// Files follow the same scheme. SetPath fills FilePath, and a clash in allFiles renumbers
        /// the file from _nodeIterator. The file then goes into the inner dictionary of its
        /// parent's entry in _allFolders, and its number joins _allFiles. _allFolders must already
        /// exist.
        /// </summary>
        private bool AddFile(SysFile file, ref HashSet<long> allFiles)
        {
            bool blnResult = false;
            if (file != null)
            {
                if (allFiles == null)
                    allFiles = new HashSet<long>();

                if (file.FilePath == null)
                    file.FilePath = new List<string>();

                try
                {
                    object objGenericFile = file;
                    this.SetPath(ref objGenericFile);
                }
                catch (Exception)
                {
                    // ignore: the path may not be resolvable yet.
                }
                while (allFiles.Contains(file.FileID.FileNodeNumber))
                {
                    FileID objFileID = file.FileID;
                    objFileID.FileNodeNumber = _nodeIterator++;
                }

                // A parent with no entry gets an outer key with an inner dictionary that holds no
                // folder object. A folder arriving later with that number is therefore renumbered
                // by AddFolder.
                if (_allFolders.ContainsKey(file.FileID.ParentFolderID.FolderNodeNumber) == false)
                    _allFolders.Add(file.FileID.ParentFolderID.FolderNodeNumber, null);

                if (_allFolders[file.FileID.ParentFolderID.FolderNodeNumber] == null)
                    _allFolders[file.FileID.ParentFolderID.FolderNodeNumber] = new Dictionary<long, object>();

                // Dictionary.Add throws if this parent already holds the same file number. The
                // renumbering above rules that out for numbers already in allFiles.
                _allFolders[file.FileID.ParentFolderID.FolderNodeNumber].Add(file.FileID.FileNodeNumber, file);

                _allFiles.Add(file.FileID.FileNodeNumber);
                blnResult = true;
            }
            return blnResult;
        }

        /// <summary>
        /// Queues a folder for reading by recording it and its first cluster under its node number.
        /// A key already present makes Dictionary.Add throw. The catch logs the exception and the
        /// folder name, and true is returned either way.
        /// </summary>
        private bool AddFolderToPendingState(SysFolder currentFolder, uint clusterNumber)
        {
            bool blnResult = true;
            try
            {
                if (this._allPendingFolders == null)
                    this._allPendingFolders = new Dictionary<long, SysFolder>();
                this._allPendingFolders.Add(currentFolder.FolderID.FolderNodeNumber, currentFolder);
                if (_allPendingFolderClusters == null)
                    this._allPendingFolderClusters = new Dictionary<long, uint>();
                this._allPendingFolderClusters.Add(currentFolder.FolderID.FolderNodeNumber, clusterNumber);
            }
            catch (Exception ex)
            {
                LoggerInstance.Error(ex);
                LoggerInstance.Error(currentFolder.Name);
            }
            return blnResult;
        }

        /// <summary>
        /// Reads only the root's first cluster, at the partition-relative root offset plus
        /// PartitionOffset; ReadAllEntries follows the FAT for the rest. The node number passed,
        /// RootDirOffset / BytesPerSector, matches the root folder that NormalScan stored.
        /// </summary>
        private bool ReadRootDirectory()
        {
            bool blnResult = false;
            long lngDiskOffset;
			
            blnResult = GetRootDirectoryDiskOffset(_volumeBootRecord, out lngDiskOffset);
            if (blnResult)
            {
                byte[] data = null;
                if (eGetBufferEvent != null)
                    eGetBufferEvent(out data,(lngDiskOffset + this.PartitionOffset), this.BytesPerCluster);
                // The read does not change blnResult. A handler that returns no data still leads
                // to ReadAllEntries, which does nothing with a null buffer and returns true.
                if (blnResult)
                {
                    blnResult = ReadAllEntries(ref data, (RootDirOffset / BytesPerSector), _volumeBootRecord.Value.RootDirectoryFirstCluster, false);
                }
            }
            return blnResult;
        }

        /// <summary>
        /// Drains the pending queue. Each pass takes the key at the last position of
        /// pendingFolders, removes it and its cluster, and reads that directory with
        /// ReadAllEntries, which may add more folders to the same dictionaries. A folder is read at
        /// most once, guarded by _allProcessedFolderNodeNumbers, and a chain-end cluster number
        /// skips the read. Returns the result of the last step.
        /// </summary>
        private bool ProcessPendingFolders(Dictionary<long, SysFolder> pendingFolders, Dictionary<long, uint> pendingFoldersCluster)
        {
            bool blnResult = true;
            SysFolder objSysFolder = null;
            long lngFolderNodeNumber = -1;
            uint uintClusterNumber = 0;

            int intI = 1;
            int intNoOfFolders = 1;
            if (pendingFolders != null && pendingFolders.Count > 0)
                intNoOfFolders = pendingFolders.Count + 1;
            int intPercentage = 0;

            while (pendingFolders != null && pendingFolders.Count > 0)
            {
                if (_isStopScan)
                    break;
                intI++;
                // The denominator is fixed at the starting count + 1 while the queue grows, so the
                // figure can pass 100. Values above 100 are not reported, and exactly 100 is shown
                // as 90. Example: 9 folders queued gives 10, and the first pass reports 20.
                intPercentage = (int)((intI * 100D) / intNoOfFolders);
                if (eUpdatePercent != null)
                {
                    if (intPercentage >= 0 && intPercentage <= 100)
                    {
                        if (intPercentage == 100)
                            intPercentage = 90;
                        eUpdatePercent(intPercentage);
                    }
                }

                lngFolderNodeNumber = pendingFolders.Keys.ElementAt(pendingFolders.Keys.Count - 1);

                if (pendingFolders.ContainsKey(lngFolderNodeNumber))
                {
                    objSysFolder = pendingFolders[lngFolderNodeNumber];
                    blnResult = pendingFolders.Remove(objSysFolder.FolderID.FolderNodeNumber);
                }

                if (pendingFoldersCluster != null && pendingFoldersCluster.Count > 0 && pendingFoldersCluster.ContainsKey(lngFolderNodeNumber))
                {
                    uintClusterNumber = pendingFoldersCluster[lngFolderNodeNumber];
                    blnResult = pendingFoldersCluster.Remove(lngFolderNodeNumber);
                }

                if (IsClusterChainEnd(uintClusterNumber) == false)
                {
                    if (_allProcessedFolderNodeNumbers == null)
                        _allProcessedFolderNodeNumbers = new List<long>();
                    if (_allProcessedFolderNodeNumbers.Contains(lngFolderNodeNumber) == false)
                    {
                        _allProcessedFolderNodeNumbers.Add(lngFolderNodeNumber);
                        long lngDiskOffset = -1;
                        // GetDiskOffsetFrom already includes the partition offset, so unlike the
                        // root read no PartitionOffset is added.
                        blnResult = GetDiskOffsetFrom(_volumeBootRecord, uintClusterNumber, out lngDiskOffset);
                        if (blnResult)
                        {
                            byte[] data = null;
                            int intReadBytes = 0;
                            // A contiguous directory is read whole; others follow the FAT.
                            long lngLength;
                            // A NoFatChain directory is fetched in one read, using the whole
                            // length recorded when its stream extension was parsed. Any other
                            // directory starts with one cluster, and ReadAllEntries follows the
                            // FAT from there.
                            if (!_contiguousDirectoryLengths.TryGetValue(uintClusterNumber, out lngLength))
                                lngLength = this.BytesPerCluster;
                            if (eGetBufferEvent != null)
                                intReadBytes = eGetBufferEvent(out data, lngDiskOffset, lngLength);
                            // Entries inherit the folder's Deleted flag, so everything read under
                            // a deleted folder is marked deleted.
                            blnResult = ReadAllEntries(ref data, lngFolderNodeNumber, uintClusterNumber, objSysFolder.Deleted);
                        }
                    }
                }
            }
            return blnResult;
        }

        /// <summary>
        /// Parses one buffer of 32-byte directory entries and follows the directory's FAT chain by
        /// recursing into the next cluster. An entry set (file entry, stream extension, name
        /// entries) is gathered in locals and becomes a SysFolder or SysFile once complete. The
        /// trailing parameters carry a half-finished set across a cluster boundary. Returns false
        /// only when a FAT or offset lookup at the buffer's end fails.
        /// </summary>
        private bool ReadAllEntries(ref byte[] buffer, long parentNodeNumber, uint currentClusterNumber, bool isDeleted = false, bool isOtherCluster = false, object previousNode = null, byte previousNameLength = 0, uint previousClusterAddressOfFirstDataBlock = 0, long previousDataLength = -1, string previousName = "")
        {
            bool blnResult = true;
            // A first call starts a fresh visited set. Recursive calls for later clusters keep it,
            // so a chain that loops back to a cluster already read stops there.
            if (!isOtherCluster || _visitedDirectoryClusters == null)
                _visitedDirectoryClusters = new HashSet<uint>();
            _visitedDirectoryClusters.Add(currentClusterNumber);
            if (buffer != null && buffer.Length != 0)
            {
                int intI = 0;
                object currentFile = previousNode;
                byte nameLength = previousNameLength;
                uint clusterAddressOfFirstDataBlock = previousClusterAddressOfFirstDataBlock;
                long dataLength = previousDataLength;
                string name = previousName;
                // A set begun in the previous cluster goes on here: its file entry, and its stream
                // extension once the name length is known.
                Byte btEntriesRead = (Byte)(currentFile == null ? 0 : (nameLength > 0 ? 3 : 1));

                // btEntriesRead bits: 1 means a file entry was read, 2 a stream extension, 4 a
                // complete name; 7 means the set is ready. Only whole 32-byte entries are read,
                // and a tail shorter than 32 bytes is ignored.
                while (intI + 32 <= buffer.Length)
                {
                    if (_isStopScan)
                        break;

                    #region ValidationMayFail
                    // 0x85 is an in-use file directory entry. 0x05 is the same type with the
                    // in-use bit (0x80) clear, and 0x40 and 0x41 below are likewise the unused
                    // forms of 0xC0 and 0xC1.
                    if (buffer[intI] == 0x85)
                    {
                        btEntriesRead |= 1;
                        // Replaces currentFile with a new SysFolder or SysFile, chosen by the
                        // directory attribute, and drops any set left unfinished.
                        InitializeFileDirectoryEntry(buffer, intI, parentNodeNumber, ref currentFile, isDeleted, currentClusterNumber);
                    }
                    else if (buffer[intI] == 0x05)
                    {
                        btEntriesRead |= 1;
                        InitializeFileDirectoryEntry(buffer, intI, parentNodeNumber, ref currentFile, true, currentClusterNumber);
                    }
                    else if (buffer[intI] == 0xC0 || buffer[intI] == 0x40)
                    {
                        btEntriesRead |= 2;
                        // Name length, first cluster and data length come from bytes 3, 20 and 24
                        // of the stream extension entry.
                        InitializeStreamExtensionDirectory(buffer, intI, out nameLength, out clusterAddressOfFirstDataBlock, out dataLength, true);
                        // Bit 1 of the flags is NoFatChain: the clusters follow each other and the FAT holds nothing for them.
                        bool blnNoFatChain = (buffer[intI + 1] & 0x02) == 0x02;
                        // For a file the byte runs are set now, while the flag byte is at hand.
                        // For a folder only a NoFatChain length is kept, so ProcessPendingFolders
                        // can read the directory whole.
                        if (currentFile is SysFile)
                            SetRuns(currentFile as SysFile, clusterAddressOfFirstDataBlock, dataLength, blnNoFatChain);
                        else if (blnNoFatChain)
                            _contiguousDirectoryLengths[clusterAddressOfFirstDataBlock] = dataLength;
                    }
                    else if (buffer[intI] == 0xC1 || buffer[intI] == 0x41)
                    {
                        // Each name entry carries up to 15 UTF-16 characters in its 30 bytes from
                        // offset 2. Null padding is stripped, so a 20-character name is complete
                        // after its second entry: 15 characters after the first, 20 after the
                        // second.
                        name += Encoding.Unicode.GetString(buffer, intI + 2, 30);
                        name = name.Replace("\0", String.Empty);
                        _partialName = name;
                        // The set ends with the name entry that completes the name.
                        if (nameLength > 0 && name.Length >= nameLength)
                            btEntriesRead |= 4;
                    }
                    #endregion
                    #region ValidationMustSucceed
                    if ((btEntriesRead & 7) == 7)
                    {
                        if (currentFile != null)
                        {
                            if (currentFile is SysFolder)
                            {
                                SysFolder objSysFolder = currentFile as SysFolder;
                                objSysFolder.ShortName = name;
                                objSysFolder.Name = name;
                                // In the normal scan a folder is renumbered by its first cluster,
                                // replacing the entry offset. That number is the key in
                                // _allFolders and in the pending queue, and it is also the parent
                                // number given to entries read from that cluster.
                                objSysFolder.FolderID.FolderNodeNumber = clusterAddressOfFirstDataBlock;
                                RaiseFolderFoundEvent(objSysFolder);

                                // Every completed folder is queued for reading, whether
                                // RaiseFolderFoundEvent stored it or parked it.
                                this.AddFolderToPendingState(objSysFolder, clusterAddressOfFirstDataBlock);
                            }
                            else if (currentFile is SysFile)
                            {
                                SysFile objSysFile = currentFile as SysFile;
                                objSysFile.ShortName = name;
                                objSysFile.Name = name;
                                // Size on disk rounds down to whole clusters and adds one cluster.
                                // With 4096-byte clusters, 10,000 bytes gives 2 × 4096 + 4096 =
                                // 12,288, and an exact 8192 also gives 12,288.
                                objSysFile.SizeOnDisk = (((dataLength / BytesPerCluster) * BytesPerCluster) + BytesPerCluster);
                                objSysFile.ActualSize = dataLength;
                                objSysFile.IsDataResident = false;

                                // ReaderStream holds the first cluster number. The byte runs that
                                // Read uses were already set by SetRuns.
                                objSysFile.ReaderStream = clusterAddressOfFirstDataBlock;
                                List<DataRunAttribute> dataRuns = null;
                                objSysFile.VMReaderStream = dataRuns;

                                //Raise File found event
                                RaiseFileFoundEvent(objSysFile);
                            }
                        }
                        currentFile = null;
                        nameLength = 0;
                        clusterAddressOfFirstDataBlock = 0;
                        dataLength = 0;
                        name = "";
                        btEntriesRead = 0;
                    }
                    #endregion

                    // A zero type byte marks the end of the directory, but only between sets.
                    // Inside an unfinished set it is stepped over.
                    if (buffer[intI] == 0 && btEntriesRead == 0)
                    {
                        break;
                    }

                    intI += 32;
                }

                // Reaching the buffer's end, rather than the end marker or a stop request, means
                // the directory may go on in the next cluster of the FAT chain.
                if (intI >= buffer.Length)
                {
                    uint uintNextClusterNumber = EndOfClusterChain4;
                    // If the FAT cannot be read, the next number stays UInt32.MaxValue, which
                    // IsClusterChainEnd counts as an end. False is then returned.
                    blnResult = ReadNextClusterFromFAT(currentClusterNumber, out uintNextClusterNumber);
                    if (!IsClusterChainEnd(uintNextClusterNumber) && !_visitedDirectoryClusters.Contains(uintNextClusterNumber))
                    {
                        long lngDiskOffset = -1;
                        blnResult = GetDiskOffsetFrom(_volumeBootRecord, uintNextClusterNumber, out lngDiskOffset);
                        if (blnResult)
                        {
                            // The buffer is replaced by the next cluster's data and the unfinished
                            // set is passed on. The recursive call's result is not used.
                            if (eGetBufferEvent != null)
                                eGetBufferEvent(out buffer, lngDiskOffset, this.BytesPerCluster);
                            if (blnResult)
                                ReadAllEntries(ref buffer, parentNodeNumber, uintNextClusterNumber, isDeleted, true, currentFile, nameLength, clusterAddressOfFirstDataBlock, dataLength, name);
                        }
                    }
                }
            }
            return blnResult;
        }

        /// <summary>
        /// Scans for a formatted volume. It reads the root tree as NormalScan does, but keyed by
        /// disk offsets and deduplicated by path. TraverseRemainingBlock then sweeps every later
        /// cluster of the partition. The result is the sweep's, or false when the root offset
        /// cannot be computed.
        /// </summary>
        public bool FormattedScan(FSReaderScanParams p_objScanParams)
        {
            // Reset does not clear the processed-offset set, so it is dropped here; the root read
            // creates a new one.
            _allProcessedDiskOffsets = null;
            m_boolIsRawFilesNodeCreated = false;
            _isStopScan = false;
            bool blnResult = false;
            this.Reset();

            blnResult = ReadRootDirectoryFormattedScan();
            if (blnResult)
            {
                blnResult = this.ProcessPendingFoldersFormattedScan(_allPendingFolders, _allPendingFolderClusters);
                // The queues are emptied after the root tree is read, so the sweep starts with
                // none and refills them for each directory cluster it finds.
                if (_allPendingFolders!= null)
                    _allPendingFolders.Clear();
                if(_allPendingFolderClusters != null)
                    _allPendingFolderClusters.Clear();
				
                // The pending read's result is overwritten here; FormattedScan reports only the
                // sweep's result.
                blnResult = TraverseRemainingBlock();
            }
            return blnResult;
        }

        /// <summary>
        /// Root for the formatted scan. Its node number and its parent are both the root
        /// directory's partition-relative offset, the value in _rootDirectoryOffsetFormattedScan
        /// that ReadPathFormattedScan compares against to detect the root.
        /// </summary>
        private bool CreateRootFolder(long folderNodeNumber)
        {
            bool blnResult = true;

            // Creation of Root folder.
            SysFolder objSysFolder = new SysFolder();
            objSysFolder.Name = "Partition";
            objSysFolder.FolderPath = @"\" + PartitionName + @"\" + objSysFolder.Name + @"(exFAT)";
            objSysFolder.FolderType = SysFolderType.RootFolder;
            FolderID objFolderID = new FolderID(ReaderID, this.m_objAppVar.m_objPartition.PartitionID.PartitionIdOrOffset.ToString(), (folderNodeNumber).ToString());
            objFolderID.FolderNodeNumber = folderNodeNumber;
            objSysFolder.FolderID = objFolderID;
            objSysFolder.ParentFolderID = folderNodeNumber;
            RaiseFolderFoundEventFormattedScan(objSysFolder);
            return blnResult;
        }

        /// <summary>
        /// The orphan folder (node −1) sits under the root offset passed in. ReadPathFormattedScan
        /// falls back to it for unknown parents, so it must be stored before the first such folder
        /// or file.
        /// </summary>
        private bool CreateOrphanFolder(long parentFolderNodeNumber)
        {
            bool blnResult = true;
            // Creation of orphan folder, which holds orphan files.
            SysFolder objSysFolder = new SysFolder();
            objSysFolder.Name = "Orphan-Folder";
            objSysFolder.FolderPath = @"\" + PartitionName + @"\" + objSysFolder.Name;
            objSysFolder.FolderType = SysFolderType.RootFolder;
            FolderID objFolderID = new FolderID(ReaderID, this.m_objAppVar.m_objPartition.PartitionID.PartitionIdOrOffset.ToString(), OrphanFolderNodeNumber.ToString());
            objFolderID.FolderNodeNumber = OrphanFolderNodeNumber;
            objSysFolder.FolderID = objFolderID;
            objSysFolder.ParentFolderID = parentFolderNodeNumber;
            RaiseFolderFoundEventFormattedScan(objSysFolder);
            return blnResult;
        }

        /// <summary>
        /// Raises a folder named Raw Files, marked deleted, with node number −2 directly under node
        /// 0 and a path built from the partition label, then marks the folder as created.
        /// </summary>
        private bool CreateRawFilesDirectory()
        {
            bool blnResult = true;
            // Raw Files folder.
            SysFolder objSysFolder = new SysFolder();
            objSysFolder.Deleted = true;
            objSysFolder.Name = "Raw Files";
            objSysFolder.FolderPath = @"\" + _currentPartitionInfo.PartitionLabel + @"\" + objSysFolder.Name;
            objSysFolder.FolderType = SysFolderType.RootFolder;
            FolderID objFolderID = new FolderID(ReaderID, this.m_objAppVar.m_objPartition.PartitionID.PartitionIdOrOffset.ToString(), (-2L).ToString());
            objFolderID.FolderNodeNumber = -2;
            objSysFolder.FolderID = objFolderID;
            objSysFolder.ParentFolderID = RootFolderNodeNumberInexFAT;
            RaiseFolderFoundEventFormattedScan(objSysFolder);
            m_boolIsRawFilesNodeCreated = true;
            return blnResult;
        }

        /// <summary>
        /// Gives a raw file a fresh identity: it is marked deleted, takes its node number from
        /// _nodeIterator, which then advances, and gets a parent FolderID made from the reader id,
        /// the partition id and the type id as a string.
        /// </summary>
        private void AssignParentFolderToFile(int p_intFileTypeID, SysFile f_objFileFromRaw)
        {
            long intParentFolderID = -1;
            intParentFolderID = p_intFileTypeID;
            f_objFileFromRaw.Deleted = true;
            f_objFileFromRaw.FileID = new FileID();
            f_objFileFromRaw.FileID.FileNodeNumber = _nodeIterator;
            f_objFileFromRaw.FileID.ParentFolderID = new FolderID(ReaderID, this.m_objAppVar.m_objPartition.PartitionID.PartitionIdOrOffset.ToString(), intParentFolderID.ToString());
            _nodeIterator++;
        }

        /// <summary>
        /// Formatted-scan counterpart of ReadPath. The root is the node equal to
        /// _rootDirectoryOffsetFormattedScan, the fallback parent is the orphan folder −1, and
        /// paths begin with the partition label and letter. It climbs parent links, prefixing
        /// names, until it reaches the root or an ancestor with no known parent, whose FolderPath
        /// then becomes the prefix.
        /// </summary>
        private bool ReadPathFormattedScan(object node)
        {
            bool forNext = false;

            if (node is SysFolder)
            {
                SysFolder objSysFolder = node as SysFolder;
                if (objSysFolder.PathSequence == null)
                    objSysFolder.PathSequence = new Dictionary<long, string>();

                if (objSysFolder.ParentFolderID == _rootDirectoryOffsetFormattedScan)
                {
                    if (objSysFolder.FolderID.FolderNodeNumber == this._rootDirectoryOffsetFormattedScan)
                    {
                        objSysFolder.FolderPath = @"\" + this._currentPartitionInfo.PartitionLabel + "(" + CurrentPartitionInfo.PartitionLetter + ")" + @"\" + "Partition(exFAT)";
                    }
                    else
                    {
                        objSysFolder.FolderPath = @"\" + this._currentPartitionInfo.PartitionLabel + "(" + CurrentPartitionInfo.PartitionLetter + ")" + @"\" + "Partition(exFAT)" + @"\" + objSysFolder.Name;
                    }
                    // This runs before the folder is stored. For the root itself, the parent is
                    // not yet in _allFolders, so only one PathSequence entry is added.
                    objSysFolder.PathSequence.Add(objSysFolder.FolderID.FolderNodeNumber, objSysFolder.Name);

                    if (_allFolders.ContainsKey(objSysFolder.ParentFolderID))
                    {
                        objSysFolder.PathSequence.Add(objSysFolder.ParentFolderID, (_allFolders[objSysFolder.ParentFolderID][objSysFolder.ParentFolderID] as SysFolder).Name);
                    }
                }
                else
                {
                    forNext = true;
                    string strFile = "";
                    // The orphan folder must already be in _allFolders; the indexer throws
                    // otherwise.
                    SysFolder objParentFolder = _allFolders[OrphanFolderNodeNumber][OrphanFolderNodeNumber] as SysFolder; //ORPHAN

                    if (_allFolders.ContainsKey(objSysFolder.ParentFolderID))
                        objParentFolder = _allFolders[objSysFolder.ParentFolderID][objSysFolder.ParentFolderID] as SysFolder;

                    objSysFolder.PathSequence.Add(objSysFolder.FolderID.FolderNodeNumber, objSysFolder.Name);
                    // Example: for C under B under A under the root, strFile becomes \B, then
                    // \A\B, and the path ends \Partition(exFAT)\A\B\C. A folder filed under the
                    // orphan folder ends \Orphan-Folder\C, because the orphan's parent is the
                    // root.
                    while (forNext)
                    {
                        if (_isStopScan)
                        {
                            break;
                        }

                        if (objParentFolder.FolderID.FolderNodeNumber == _rootDirectoryOffsetFormattedScan)
                        {
                            objSysFolder.FolderPath = @"\" + this._currentPartitionInfo.PartitionLabel + "(" + CurrentPartitionInfo.PartitionLetter + ")" + @"\" + "Partition(exFAT)" + strFile + @"\" + objSysFolder.Name;
                            objSysFolder.PathSequence.Add(objParentFolder.FolderID.FolderNodeNumber, objParentFolder.Name);
                            break;
                        }

                        strFile = @"\" + objParentFolder.Name + strFile;
                        objSysFolder.PathSequence.Add(objParentFolder.FolderID.FolderNodeNumber, objParentFolder.Name);
                        if (_allFolders.ContainsKey(objParentFolder.ParentFolderID))
                            objParentFolder = _allFolders[objParentFolder.ParentFolderID][objParentFolder.ParentFolderID] as SysFolder;
                        else
                        {
                            objSysFolder.FolderPath = @"\" + this._currentPartitionInfo.PartitionLabel + "(" + CurrentPartitionInfo.PartitionLetter + ")" + @"\" + objParentFolder.FolderPath + @"\" + objSysFolder.Name;
                            objSysFolder.PathSequence.Add(objParentFolder.FolderID.FolderNodeNumber, objParentFolder.Name);
                            break;
                        }
                    }
                    forNext = true;
                }
            }
            else if (node is SysFile)
            {
                SysFile objSysFile = node as SysFile;
                SysFolder objFolder = _allFolders[OrphanFolderNodeNumber][OrphanFolderNodeNumber] as SysFolder; //ORPHAN

                if (_allFolders.ContainsKey(objSysFile.FileID.ParentFolderID.FolderNodeNumber))
                {
                    objFolder = _allFolders[objSysFile.FileID.ParentFolderID.FolderNodeNumber][objSysFile.FileID.ParentFolderID.FolderNodeNumber] as SysFolder;
                }

                // A file in a direct child of the root gets
                // Label(Letter)\Partition(exFAT)\Folder\File. Files deeper down climb from the
                // folder's parent, as folders do.
                if (objFolder.ParentFolderID == this._rootDirectoryOffsetFormattedScan)
                {
                    if (objFolder.FolderID.FolderNodeNumber == this._rootDirectoryOffsetFormattedScan)
                    {
                        objSysFile.FolderPath = @"\" + this._currentPartitionInfo.PartitionLabel + "(" + CurrentPartitionInfo.PartitionLetter + ")" + @"\" + "Partition(exFAT)" + @"\" + objSysFile.Name;
                    }
                    else
                    {
                        objSysFile.FolderPath = @"\" + this._currentPartitionInfo.PartitionLabel + "(" + CurrentPartitionInfo.PartitionLetter + ")" + @"\" + "Partition(exFAT)" + @"\" + objFolder.Name + @"\" + objSysFile.Name;
                    }
                }
                else
                {
                    forNext = true;
                    string strFile = "";

                    SysFolder objParentFolder = _allFolders[OrphanFolderNodeNumber][OrphanFolderNodeNumber] as SysFolder; //Orphan Folder
                    if (_allFolders.ContainsKey(objFolder.ParentFolderID))
                        objParentFolder = _allFolders[objFolder.ParentFolderID][objFolder.ParentFolderID] as SysFolder;
                    while (forNext)
                    {
                        if (_isStopScan)
                        {
                            break;
                        }
                        if (objParentFolder.FolderID.FolderNodeNumber == _rootDirectoryOffsetFormattedScan)
                        {
                            objSysFile.FolderPath = @"\" + this._currentPartitionInfo.PartitionLabel + "(" + CurrentPartitionInfo.PartitionLetter + ")" + @"\" + "Partition(exFAT)" + strFile + @"\" + objFolder.Name + @"\" + objSysFile.Name;
                            break;
                        }

                        strFile = @"\" + objParentFolder.Name + strFile;

                        if (_allFolders.ContainsKey(objParentFolder.ParentFolderID))
                            objParentFolder = _allFolders[objParentFolder.ParentFolderID][objParentFolder.ParentFolderID] as SysFolder;
                        else
                        {
                            objFolder.FolderPath = @"\" + _currentPartitionInfo.PartitionLabel + "(" + CurrentPartitionInfo.PartitionLetter + ")" + @"\" + objParentFolder.FolderPath + @"\" + objSysFile.Name;
                            break;
                        }
                    }
                    forNext = true;
                }
                if (objSysFile.FilePath == null)
                    objSysFile.FilePath = new List<string>();
                objSysFile.FilePath.Add(objSysFile.FolderPath);
            }

            return forNext;
        } 

        /// <summary>
        /// Computes the folder's path first, then returns false if that path is already in
        /// RegisteredPath, so a directory met again during the sweep is not stored twice. Otherwise
        /// it renumbers on a key clash, stores the folder in _allFolders and registers its path.
        /// Exceptions are logged and give false.
        /// </summary>
        private bool AddFolderFormattedScan(SysFolder folder, ref Dictionary<long, Dictionary<long, object>> allFolders)
        {
            bool returnVal = false;
            try
            {
                if (folder != null)
                {
                    if (allFolders == null)
                        allFolders = new Dictionary<long, Dictionary<long, object>>();
                    // The root is renamed before its path is built, so the path ends in
                    // Partition(exFAT).
                    if (folder.FolderID.FolderNodeNumber == _rootDirectoryOffsetFormattedScan)
                        folder.Name = "Partition(exFAT)";
                    this.ReadPathFormattedScan(folder);

                    if (RegisteredPath != null && RegisteredPath.Count > 0)
                    {
                        foreach (string path in RegisteredPath)
                        {
                            if (string.Equals(path, folder.FolderPath))
                                return false;
                        }
                    }

                    while (allFolders.ContainsKey(folder.FolderID.FolderNodeNumber))
                    {
                        FolderID objFolderID = folder.FolderID;
                        objFolderID.FolderNodeNumber = _nodeIterator++;
                    }

                    if (_allFolders.ContainsKey(folder.FolderID.FolderNodeNumber) == false)
                        _allFolders.Add(folder.FolderID.FolderNodeNumber, null);

                    if (allFolders[folder.FolderID.FolderNodeNumber] == null)
                        allFolders[folder.FolderID.FolderNodeNumber] = new Dictionary<long, object>();

                    allFolders[folder.FolderID.FolderNodeNumber].Add(folder.FolderID.FolderNodeNumber, folder);

                    if (RegisteredPath == null)
                        RegisteredPath = new List<string>();

                    if (RegisteredPath != null)
                        RegisteredPath.Add(folder.FolderPath);

                    returnVal = true;
                }
            }
            catch (Exception ex)
            {
                LoggerInstance.Error(ex);
            }
            return returnVal;
        }

        /// <summary>
        /// Adds the folder at once when it is the root, a child of the root, or its parent is
        /// already stored. Otherwise the folder is parked in _allPendingFolders, and noted as a
        /// duplicate if its number is already stored. In the add branch, AddObjectInCollection and
        /// eFolderFoundEvent run whatever AddFolderFormattedScan returns.
        /// </summary>
        private void RaiseFolderFoundEventFormattedScan(SysFolder folder)
        {
            bool blnIsIndependant = false;
            bool blnIsDependent = false;
            bool blnIsDuplicate = false;

            if (folder != null)
            {
                if (_allFolders == null)
                    this._allFolders = new Dictionary<long, Dictionary<long, object>>();

                if (!((folder.FolderID.FolderNodeNumber != _rootDirectoryOffsetFormattedScan)
                    && (folder.ParentFolderID != _rootDirectoryOffsetFormattedScan)) || _allFolders.ContainsKey(folder.ParentFolderID))
                {
                    this.AddFolderFormattedScan(folder, ref this._allFolders);

                    this.AddObjectInCollection(folder);
                    if (eFolderFoundEvent != null)
                        eFolderFoundEvent(folder);
                    blnIsIndependant = true;
                    return;
                }

                if (_allPendingFolders == null)
                    this._allPendingFolders = new Dictionary<long, SysFolder>();

                blnIsDependent = true;
                if (!this._allPendingFolders.ContainsKey(folder.FolderID.FolderNodeNumber))
                {
                    this._allPendingFolders.Add(folder.FolderID.FolderNodeNumber, folder);
                }
                else
                    blnIsDependent = true;

                if (this._allFolders.ContainsKey(folder.FolderID.FolderNodeNumber))
                {
                    if (_allDuplicateFolders == null)
                        this._allDuplicateFolders = new Dictionary<long, SysFolder>();

                    this._allDuplicateFolders.Add(folder.FolderID.FolderNodeNumber, folder);
                    blnIsDuplicate = true;
                }
            }
        }


        /// <summary>
        /// Like AddFile, but with path deduplication. ReadPathFormattedScan computes the file's
        /// full path, and a path already in RegisteredPath makes this return false; the caller then
        /// neither indexes nor announces the file. No ParentFolderIDs are set here.
        /// </summary>
        private bool AddFileFormattedScan(SysFile file, ref HashSet<long> allFiles)
        {
            bool returnVal = false;
            if (file != null)
            {
                if (allFiles == null)
                    allFiles = new HashSet<long>();

                if (file.FilePath == null)
                    file.FilePath = new List<string>();

                this.ReadPathFormattedScan(file);

                if (RegisteredPath != null && RegisteredPath.Count > 0)
                {
                    foreach(string path in RegisteredPath)
                    {
                        if (string.Equals(path, file.FolderPath))
                            return false;
                    }
                }


                while (allFiles.Contains(file.FileID.FileNodeNumber))
                {
                    FileID objFileIDNew = file.FileID;
                    objFileIDNew.FileNodeNumber = _nodeIterator++;
                }

                if (_allFolders.ContainsKey(file.FileID.ParentFolderID.FolderNodeNumber) == false)
                    _allFolders.Add(file.FileID.ParentFolderID.FolderNodeNumber, null);

                if (_allFolders[file.FileID.ParentFolderID.FolderNodeNumber] == null)
                    _allFolders[file.FileID.ParentFolderID.FolderNodeNumber] = new Dictionary<long, object>();

                _allFolders[file.FileID.ParentFolderID.FolderNodeNumber].Add(file.FileID.FileNodeNumber, file);

                _allFiles.Add(file.FileID.FileNodeNumber);

                if (RegisteredPath == null)
                    RegisteredPath = new List<string>();

                if (RegisteredPath != null)
                    RegisteredPath.Add(file.FolderPath);
                returnVal = true;
            }
            return returnVal;
        }

        /// <summary>
        /// Reads the root's first cluster, marks its offset as processed and uses that offset as
        /// the root's node number. The root and orphan folders are created before any entry is
        /// parsed, because path building needs both. Returns false when the root offset cannot be
        /// computed.
        /// </summary>
        private bool ReadRootDirectoryFormattedScan()
        {
            bool blnResult = false;
            long lngDiskOffset;
            blnResult = GetRootDirectoryDiskOffset(_volumeBootRecord, out lngDiskOffset);
            if (blnResult)
            {
                byte[] data = null;
                if (eGetBufferEvent != null)
                    eGetBufferEvent(out data, (lngDiskOffset + PartitionOffset), this.BytesPerCluster);
                if (_allProcessedDiskOffsets == null)
                    _allProcessedDiskOffsets = new HashSet<long>();

                // The offset stored is relative to the partition, the same base
                // TraverseRemainingBlock uses, so the sweep skips the root's first cluster.
                if (!(_allProcessedDiskOffsets.Contains(lngDiskOffset)))
                    _allProcessedDiskOffsets.Add(lngDiskOffset);

                _rootDirectoryOffsetFormattedScan = lngDiskOffset;
                blnResult = CreateRootFolder(lngDiskOffset);
                if (blnResult)
                {
                    blnResult = CreateOrphanFolder(lngDiskOffset);
                    if (blnResult)
                    {
                        blnResult = ReadAllEntriesFormattedScan(ref data, lngDiskOffset, _volumeBootRecord.Value.RootDirectoryFirstCluster, false);
                    }
                }
            }
            return blnResult;
        }

        /// <summary>
        /// Same entry parsing and FAT-chain recursion as ReadAllEntries, with three differences.
        /// Folders keep the entry-offset node number from InitializeFileDirectoryEntry. Files get a
        /// single run from the first cluster instead of SetRuns. A failure on an 0x05 entry ends
        /// the buffer and returns true. Files are announced only when AddFileFormattedScan accepts
        /// them.
        /// </summary>
        private bool ReadAllEntriesFormattedScan(ref byte[] buffer, long parentNodeNumber, uint currentClusterNumber, bool isDeleted = false, bool isOtherCluster = false, object previousNode = null, byte previousNameLength = 0, uint previousClusterAddressOfFirstDataBlock = 0, long previousDataLength = -1, string previousName = "")
        {
            bool blnResult = true;
            if (!isOtherCluster || _visitedDirectoryClusters == null)
                _visitedDirectoryClusters = new HashSet<uint>();
            _visitedDirectoryClusters.Add(currentClusterNumber);
            if (buffer != null && buffer.Length != 0)
            {
                int intI = 0;
                object currentFile = previousNode;
                byte nameLength = previousNameLength;
                uint clusterAddressOfFirstDataBlock = previousClusterAddressOfFirstDataBlock;
                long dataLength = previousDataLength;
                string name = previousName;
                // A set begun in the previous cluster goes on here, as in ReadAllEntries.
                Byte btEntriesRead = (Byte)(currentFile == null ? 0 : (nameLength > 0 ? 3 : 1));

                while (intI + 32 <= buffer.Length)
                {
                    if (_isStopScan)
                        break;
                    if (buffer[intI] == 0x85)
                    {
                        btEntriesRead |= 1;
                        InitializeFileDirectoryEntry(buffer, intI, parentNodeNumber, ref currentFile, isDeleted, currentClusterNumber);
                    }
                    else if (buffer[intI] == 0x05)
                    {
                        btEntriesRead |= 1;
                        // A bad timestamp makes InitializeFileDirectoryEntry rethrow for a file.
                        // For an unused entry this ends the buffer's parsing, without following
                        // the chain. The 0x85 case above has no such catch, so there the exception
                        // reaches the caller.
                        try
                        {
                            InitializeFileDirectoryEntry(buffer, intI, parentNodeNumber, ref currentFile, true, currentClusterNumber);
                        }
                        catch (Exception)
                        {
                            return true;
                        }
                    }
                    else if (buffer[intI] == 0xC0 || buffer[intI] == 0x40)
                    {
                        btEntriesRead |= 2;
                        InitializeStreamExtensionDirectory(buffer, intI, out nameLength, out clusterAddressOfFirstDataBlock, out dataLength, true);
                        // A NoFatChain directory is read whole, as in ReadAllEntries.
                        if (currentFile is SysFolder && (buffer[intI + 1] & 0x02) == 0x02)
                            _contiguousDirectoryLengths[clusterAddressOfFirstDataBlock] = dataLength;
                    }
                    else if (buffer[intI] == 0xC1 || buffer[intI] == 0x41)
                    {
                        name += Encoding.Unicode.GetString(buffer, intI + 2, 30);
                        name = name.Replace("\0", String.Empty);

                        _partialName = name;
                        // The set ends with the name entry that completes the name.
                        if (nameLength > 0 && name.Length >= nameLength)
                            btEntriesRead |= 4;
                    }
                    if ((btEntriesRead & 7) == 7)
                    {
                        if (currentFile != null)
                        {
                            if (currentFile is SysFolder)
                            {
                                SysFolder objSysFolder = currentFile as SysFolder;
                                objSysFolder.ShortName = name;
                                objSysFolder.Name = name;
                                RaiseFolderFoundEventFormattedScan(objSysFolder);
                                // Folders are queued under their entry-offset node number.
                                // ProcessPendingFoldersFormattedScan then passes that number as
                                // the parent of the entries it reads for them.
                                this.AddFolderToPendingState(objSysFolder, clusterAddressOfFirstDataBlock);
                            }
                            else if (currentFile is SysFile)
                            {
                                SysFile objSysFile = currentFile as SysFile;
                                objSysFile.ShortName = name;
                                objSysFile.Name = name;
                                
                                objSysFile.SizeOnDisk = (((dataLength / BytesPerCluster) * BytesPerCluster)
                                    + BytesPerCluster);
                                objSysFile.ActualSize = dataLength;
                                objSysFile.Sizes = new List<long>() { dataLength };
                                objSysFile.IsDataResident = false;
                                objSysFile.ReaderStream = clusterAddressOfFirstDataBlock;

                                long lngDiskOffset;
                                // The file is given a single run: Offsets holds only the first
                                // cluster's absolute offset and Sizes the whole data length, so
                                // Read treats the data as contiguous.
                                GetDiskOffsetFrom(_volumeBootRecord, clusterAddressOfFirstDataBlock, out lngDiskOffset);
                                objSysFile.Offsets = new List<long>() { lngDiskOffset };

                                List<DataRunAttribute> dataRuns = null;
                                objSysFile.VMReaderStream = dataRuns;

                                if (this.AddFileFormattedScan(objSysFile, ref this._allFiles))
                                {
                                    this.AddObjectInCollection(objSysFile);
                                    if (eFileFoundEvent != null)
                                        eFileFoundEvent(objSysFile);
                                }
                            }
                        }
                        currentFile = null;
                        nameLength = 0;
                        clusterAddressOfFirstDataBlock = 0;
                        dataLength = 0;
                        name = "";
                        btEntriesRead = 0;
                    }

                    if (buffer[intI] == 0 && btEntriesRead == 0)
                    {
                        break;
                    }

                    intI += 32;
                }

                if (intI >= buffer.Length)
                {
                    uint uintNextClusterNumber = EndOfClusterChain4;
                    blnResult = ReadNextClusterFromFAT(currentClusterNumber, out uintNextClusterNumber);
                    if (!IsClusterChainEnd(uintNextClusterNumber) && !_visitedDirectoryClusters.Contains(uintNextClusterNumber))
                    {
                        long lngDiskOffset = -1;
                        blnResult = GetDiskOffsetFrom(_volumeBootRecord, uintNextClusterNumber, out lngDiskOffset);
                        if (blnResult)
                        {
                            if (eGetBufferEvent != null)
                                eGetBufferEvent(out buffer, lngDiskOffset, this.BytesPerCluster);
                            if (blnResult)
                                ReadAllEntriesFormattedScan(ref buffer, parentNodeNumber, uintNextClusterNumber, isDeleted, true, currentFile, nameLength, clusterAddressOfFirstDataBlock, dataLength, name);
                        }
                    }
                }
            }
            return blnResult;
        }

        /// <summary>
        /// Drains the pending queue from its first key. Each folder is read once, guarded by
        /// _allProcessedFolderNumbers, and each cluster it reads here is marked as processed so
        /// TraverseRemainingBlock skips it. The percentage is computed but not reported, and the
        /// cluster dictionary is cleared at the end.
        /// </summary>
        private bool ProcessPendingFoldersFormattedScan(Dictionary<long, SysFolder> pendingFolders, Dictionary<long, uint> pendingFoldersCluster)
        {
            bool blnResult = true;
            SysFolder objSysFolder = null;
            long lngFolderNodeNumber = -1;
            uint uintClusterNumber = 0;

            int intI = 1;
            int intNoOfFolders = 1;
            if (pendingFolders != null && pendingFolders.Count > 0)
                intNoOfFolders = pendingFolders.Count + 1;
            int intPercentage = 0;

            while (pendingFolders != null && pendingFolders.Count > 0)
            {
                if (_isStopScan)
                    break;

                intI++;
                intPercentage = (int)((intI * 100D) / intNoOfFolders);

                lngFolderNodeNumber = pendingFolders.Keys.ElementAt(0);

                if (pendingFolders.ContainsKey(lngFolderNodeNumber))
                {
                    objSysFolder = pendingFolders[lngFolderNodeNumber];
                    blnResult = pendingFolders.Remove(objSysFolder.FolderID.FolderNodeNumber);
                }

                if (pendingFoldersCluster != null && pendingFoldersCluster.Count > 0 && pendingFoldersCluster.ContainsKey(lngFolderNodeNumber))
                {
                    uintClusterNumber = pendingFoldersCluster[lngFolderNodeNumber];
                    blnResult = pendingFoldersCluster.Remove(lngFolderNodeNumber);
                }

                if (IsClusterChainEnd(uintClusterNumber) == false)
                {
                    if (_allProcessedFolderNumbers == null)
                        _allProcessedFolderNumbers = new List<long>();
                    if (_allProcessedFolderNumbers.Contains(lngFolderNodeNumber) == false)
                    {
                        _allProcessedFolderNumbers.Add(lngFolderNodeNumber);
                        long lngDiskOffset = -1;
                        blnResult = GetDiskOffsetFrom(_volumeBootRecord, uintClusterNumber, out lngDiskOffset);
                        if (blnResult)
                        {
                            byte[] data = null;
                            long lngLength;
                            if (!_contiguousDirectoryLengths.TryGetValue(uintClusterNumber, out lngLength))
                                lngLength = this.BytesPerCluster;

                            if (eGetBufferEvent != null)
                                eGetBufferEvent(out data, lngDiskOffset, lngLength);

                            // Offsets are stored relative to the partition. Example: a NoFatChain
                            // directory of 12,288 bytes with 4096-byte clusters marks three
                            // offsets, 0, 4096 and 8192 past its start, while a one-cluster read
                            // marks one. Later clusters of a FAT-chained directory are read inside
                            // ReadAllEntriesFormattedScan and are not marked here.
                            if (_allProcessedDiskOffsets == null)
                                _allProcessedDiskOffsets = new HashSet<long>();

                            // Processed offsets are kept from the partition's start, as the root's
                            // and the traversal's are; a contiguous directory marks each of its clusters.
                            for (long lngRead = 0; lngRead < lngLength; lngRead += this.BytesPerCluster)
                                _allProcessedDiskOffsets.Add(lngDiskOffset - this.PartitionOffset + lngRead);

                            blnResult = ReadAllEntriesFormattedScan(ref data, lngFolderNodeNumber, uintClusterNumber, objSysFolder.Deleted);
                        }
                    }
                }
            }
            if (pendingFoldersCluster != null)
                pendingFoldersCluster.Clear();
            return blnResult;
        }

        /// <summary>
        /// Sweeps the partition from the root directory's offset to TotalSpace less one sector, in
        /// reads of up to 32 MB, cluster by cluster. Each cluster not yet processed is marked and
        /// searched for FILE0 signatures. If it starts with a file entry, stream extension and name
        /// entry, it is parsed as a directory filed under the orphan folder with everything marked
        /// deleted, and its subfolders are then read.
        /// </summary>
        private bool TraverseRemainingBlock()
        {
            bool blnResult = false;

            int intBreakCounter = 0;
            long lngRootDirectoryOffset;

            // The flag is overwritten by the first read, so this value is returned only when the
            // loop never runs.
            blnResult = GetRootDirectoryDiskOffset(_volumeBootRecord, out lngRootDirectoryOffset);

            long lngRemainingOffset = lngRootDirectoryOffset;
            //	Here we take volume end offset which is given by user for the current partition
            // Like lngRemainingOffset, it counts from the partition's start.
            long lngEndRemainingOffset = _currentPartitionInfo.TotalSpace - this.BytesPerSector;

            // Read 32 MB per iteration.
            long numberOfBytesPerIteration = 33554432;

            int intPercentage = 0;
            if (eUpdatePercent != null)
                eUpdatePercent(intPercentage);

            while (lngRemainingOffset < lngEndRemainingOffset)// till within current partition
            {
                // The last piece may be shorter than 32 MB.
                numberOfBytesPerIteration = Math.Min(numberOfBytesPerIteration, lngEndRemainingOffset - lngRemainingOffset);
                if (_isStopScan)
                    break;

                byte[] buffer = null;
                try
                {
                    if (eGetBufferEvent != null)
                        eGetBufferEvent(out buffer, (lngRemainingOffset + this.PartitionOffset), numberOfBytesPerIteration);

                    if (buffer == null)
                        blnResult = false;
                    else
                        blnResult = true;
                }
                catch (Exception) { }

                if (buffer == null || buffer.Length == 0)
                    break;

                // Example: a full 32 MB read with 4096-byte clusters yields 8192 clusters. If the
                // final piece is not a whole number of clusters, its tail is not examined, though
                // the offset still advances past the whole buffer.
                int intByteCounter = 0;

                while (intByteCounter + this.BytesPerCluster <= buffer.Length)
                {
                    byte[] blockUnit = new byte[this.BytesPerCluster];
                    System.Array.Copy(buffer, intByteCounter, blockUnit, 0, this.BytesPerCluster);
                    // The set is never null here, because FormattedScan calls this method only
                    // after ReadRootDirectoryFormattedScan has created it.
                    if (!(_allProcessedDiskOffsets.Contains(lngRemainingOffset + intByteCounter)))
                    {
                        if (_allProcessedDiskOffsets == null)
                            _allProcessedDiskOffsets = new HashSet<long>();

                        if (!(_allProcessedDiskOffsets.Contains(lngRemainingOffset + intByteCounter)))
                            _allProcessedDiskOffsets.Add(lngRemainingOffset + intByteCounter);
                        else
                            break;

                        ExamineClusterForNTFSFiles(ref blockUnit, lngRemainingOffset + intByteCounter);

                        // Only a directory's read changes the result; other clusters are no failure.
                        if (IsDirectoryClusterFound(ref blockUnit))
                        {
                            // The cluster passed is the root's, so entry node numbers in this
                            // block are computed from the root cluster's offset plus the entry
                            // index. Clashes with stored numbers are settled by the renumbering in
                            // the formatted Add methods.
                            blnResult = ReadAllEntriesFormattedScan(ref blockUnit, OrphanFolderNodeNumber, _volumeBootRecord.Value.RootDirectoryFirstCluster, true);
                            if (blnResult)
                                blnResult = ProcessPendingFoldersFormattedScan(_allPendingFolders, _allPendingFolderClusters);
                            if (_allPendingFolders!=null)
                                _allPendingFolders.Clear();
                            if(_allPendingFolderClusters != null)
                                _allPendingFolderClusters.Clear();
                        }
                    }
                    intByteCounter += this.BytesPerCluster;
                }

                if (eUpdatePercent != null)
                {
                    // Both values count from the partition start. Example: 512 MB into a 2 GB span
                    // reports 25.
                    intPercentage = (int)((lngRemainingOffset * 100D) / lngEndRemainingOffset);
                    if (intPercentage >= 0 && intPercentage <= 100)
                    {
                        eUpdatePercent(intPercentage);
                    }
                }

                // Advances by the bytes actually returned, so a short read does not skip any
                // bytes.
                lngRemainingOffset += buffer.Length;
            }

            return blnResult;
        }




        /// <summary>
        /// Hands out the partition-relative FILE0 offsets collected by the sweep; the caller
        /// receives the list itself, not a copy. Returns false and null when nothing was found. The
        /// list is not cleared between scans.
        /// </summary>
        public bool ObtainStrayFileOffset(out List<long> p_lstStrayFilesOffset)
        {
            bool blnResult = false;
            p_lstStrayFilesOffset = null;

            if (this.m_lstStrayNTFSFiles != null && m_lstStrayNTFSFiles.Count > 0)
            {
                p_lstStrayFilesOffset = this.m_lstStrayNTFSFiles;
                blnResult = true;
            }

            return blnResult;
        }

        /// <summary>
        /// This function examines whether the given cluster contains FILE0 string.
        /// </summary>
        /// <param name="p_byteDataBuffer"></param>
        /// <param name="p_longOffset"></param>
        /// <returns></returns>
        internal bool ExamineClusterForNTFSFiles(ref byte[] p_byteDataBuffer, long p_longOffset)
        {
            // Tests every start position where all five bytes fit: with a 4096-byte cluster the
            // last start tested is 4091. A signature split across two clusters is not found, and
            // an offset already listed is not added again.
            bool blnResult = false;
            if (p_byteDataBuffer != null && p_byteDataBuffer.Length >= 4)
            {
                for (int intI = 0; intI < p_byteDataBuffer.Length; intI++)
                {
                    if (intI < p_byteDataBuffer.Length - 4)
                        if (p_byteDataBuffer[intI] == 0x46 && p_byteDataBuffer[intI +1] == 0x49 && p_byteDataBuffer[intI +2] == 0x4c && p_byteDataBuffer[intI +3] == 0x45
                            && p_byteDataBuffer[intI + 4] == 0x30)
                        {
                            blnResult = true;
                            if (m_lstStrayNTFSFiles == null)
                                m_lstStrayNTFSFiles = new List<long>();
                            if (m_lstStrayNTFSFiles.Contains(p_longOffset + intI) == false)
                                m_lstStrayNTFSFiles.Add(p_longOffset + intI);
                        }
                }
            }
            return blnResult;
        }

        #region FileHandling

        /// <summary>
        /// Samples the directory entry structure and if its Id is of directory or file, retrieves the attributes of
        /// the file or directory and stores it in the appropriate data structure.
        /// </summary>
        /// <remarks>If the directory entry is not valid, no action is taken.</remarks>
        private bool InitializeFileDirectoryEntry(byte[] buffer, int startIndex, long parentNodeNumber, ref object currentNode, bool isDeleted, uint currentClusterNumber)
        {
            // The node number is the entry's absolute disk offset: the offset of
            // currentClusterNumber plus startIndex. In a buffer read whole for a NoFatChain
            // directory, startIndex can run past the first cluster and still gives the right
            // offset, because those clusters are contiguous.
            bool blnResult = false;
            if (buffer != null && buffer.Length != 0 && (startIndex + 32 <= buffer.Length))
            {
                // The offset of the entry in the directory's cluster names the item.
                long lngNodeNumber;
                GetDiskOffsetFrom(_volumeBootRecord, currentClusterNumber, out lngNodeNumber);
                lngNodeNumber += startIndex;
                Int16 shrFileAttributes = BitConverter.ToInt16(buffer, startIndex + 4);
                UInt32 uintCreateDateTimeStamp = BitConverter.ToUInt32(buffer, startIndex + 8);
                UInt32 uintLastModifiedDateTimeStamp = BitConverter.ToUInt32(buffer, startIndex + 12);
                UInt32 uintLastAccessDateTimeStamp = BitConverter.ToUInt32(buffer, startIndex + 16);
                // The 10-millisecond byte is turned into whole seconds, so 150 × 10 / 1000 = 1 and
                // any value below 100 gives 0. It is added to the two-second field: a seconds
                // field of 15 with 150 here gives second 31.
                int intCreateMilisecond = ((buffer[startIndex + 20]) * 10) / 1000;
                int intModifyMilisecond = ((buffer[startIndex + 21]) * 10) / 1000;

                // Directory attribute.
                if ((shrFileAttributes & 0x10) == 0x10)
                {
                    currentNode = new SysFolder();
                    (currentNode as SysFolder).Deleted = isDeleted;

                    (currentNode as SysFolder).FolderID = new FolderID();
                    (currentNode as SysFolder).FolderID.FolderNodeNumber = lngNodeNumber;

                    (currentNode as SysFolder).FolderID.PartitionID = new PartitionId();
                    (currentNode as SysFolder).FolderID.PartitionID.PartitionIdOrOffset = m_objAppVar.m_objPartition.PartitionID.PartitionIdOrOffset;
                    (currentNode as SysFolder).FolderID.PartitionID.ReaderId = m_objAppVar.m_objPartition.PartitionID.ReaderId;
                    (currentNode as SysFolder).ParentFolderID = parentNodeNumber;
                    // Each timestamp packs the year from bit 25 up (added to 1980), then the
                    // month, day, hour and minute, and the seconds in two-second units in the low
                    // five bits. An impossible value, such as a zero month, makes DateTime throw.
                    // For a folder the exception is swallowed, and the dates set before it stay.
                    try
                    {
                        (currentNode as SysFolder).Created = new DateTime(((int)(((Int64)uintCreateDateTimeStamp) >> 25)) + 1980, ((int)(uintCreateDateTimeStamp & 31457280) >> 21), ((int)(uintCreateDateTimeStamp & 2031616) >> 16),
                                                                        ((int)(uintCreateDateTimeStamp & 63488) >> 11), ((int)(uintCreateDateTimeStamp & 2016) >> 5), (((int)(uintCreateDateTimeStamp & 31) * 2) + intCreateMilisecond));
                        (currentNode as SysFolder).Modified = new DateTime(((int)(((Int64)uintLastModifiedDateTimeStamp) >> 25)) + 1980, ((int)(uintLastModifiedDateTimeStamp & 31457280) >> 21), ((int)(uintLastModifiedDateTimeStamp & 2031616) >> 16),
                                                                        ((int)(uintLastModifiedDateTimeStamp & 63488) >> 11), ((int)(uintLastModifiedDateTimeStamp & 2016) >> 5), (((int)(uintLastModifiedDateTimeStamp & 31) * 2) + intModifyMilisecond));
                        (currentNode as SysFolder).LastAccess = new DateTime(((int)(((Int64)uintLastAccessDateTimeStamp) >> 25)) + 1980, ((int)(uintLastAccessDateTimeStamp & 31457280) >> 21), ((int)(uintLastAccessDateTimeStamp & 2031616) >> 16),
                                                                        ((int)(uintLastAccessDateTimeStamp & 63488) >> 11), ((int)(uintLastAccessDateTimeStamp & 2016) >> 5), ((int)(uintLastAccessDateTimeStamp & 31) * 2));
                    }
                    catch (Exception)
                    {

                    }
                }
                else
                {
                    currentNode = new SysFile();
                    (currentNode as SysFile).Deleted = isDeleted;

                    (currentNode as SysFile).FileID = new FileID();
                    (currentNode as SysFile).FileID.FileNodeNumber = lngNodeNumber;
                    (currentNode as SysFile).FileID.ParentFolderID = new FolderID();
                    (currentNode as SysFile).FileID.ParentFolderID.PartitionID = m_objAppVar.m_objPartition.PartitionID;
                    (currentNode as SysFile).FileID.ParentFolderID.FolderNodeNumber = parentNodeNumber;
                    // For a file the same exception is rethrown. ReadAllEntriesFormattedScan
                    // catches it only for 0x05 entries.
                    try
                    {
                        (currentNode as SysFile).Created = new DateTime(((int)(((Int64)uintCreateDateTimeStamp) >> 25)) + 1980, ((int)(uintCreateDateTimeStamp & 31457280) >> 21), ((int)(uintCreateDateTimeStamp & 2031616) >> 16),
                                                                        ((int)(uintCreateDateTimeStamp & 63488) >> 11), ((int)(uintCreateDateTimeStamp & 2016) >> 5), (((int)(uintCreateDateTimeStamp & 31) * 2) + intCreateMilisecond));
                        (currentNode as SysFile).Modified = new DateTime(((int)(((Int64)uintLastModifiedDateTimeStamp) >> 25)) + 1980, ((int)(uintLastModifiedDateTimeStamp & 31457280) >> 21), ((int)(uintLastModifiedDateTimeStamp & 2031616) >> 16),
                                                                        ((int)(uintLastModifiedDateTimeStamp & 63488) >> 11), ((int)(uintLastModifiedDateTimeStamp & 2016) >> 5), (((int)(uintLastModifiedDateTimeStamp & 31) * 2) + intModifyMilisecond));
                        (currentNode as SysFile).LastAccess = new DateTime(((int)(((Int64)uintLastAccessDateTimeStamp) >> 25)) + 1980, ((int)(uintLastAccessDateTimeStamp & 31457280) >> 21), ((int)(uintLastAccessDateTimeStamp & 2031616) >> 16),
                                                                        ((int)(uintLastAccessDateTimeStamp & 63488) >> 11), ((int)(uintLastAccessDateTimeStamp & 2016) >> 5), ((int)(uintLastAccessDateTimeStamp & 31) * 2));
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
            }

            return blnResult;
        }

        /// <summary>
        /// Samples the stream extension entry and predict the file size, file name length, start cluster number for the file.
        /// </summary>
        private bool InitializeStreamExtensionDirectory(byte[] buffer, int startIndex, out byte nameLength, out uint clusterAddressOfFirstDataBlock, out long dataLength, bool isDeleted = false)
        {
            // If the buffer is too short for a whole entry, the outputs stay 0, 0 and −1 and false
            // is returned.
            bool blnResult = false;

            nameLength = 0;
            clusterAddressOfFirstDataBlock = 0;
            dataLength = -1;

            if (buffer != null && buffer.Length != 0 && (startIndex + 32 <= buffer.Length))
            {
                nameLength = buffer[startIndex + 3];
                clusterAddressOfFirstDataBlock = BitConverter.ToUInt32(buffer, startIndex + 20);
                dataLength = BitConverter.ToInt64(buffer, startIndex + 24);
                blnResult = true;
            }
            return blnResult;
        }

        /// <summary>
        /// This function parses for the volume lable in the root directory.
        /// </summary>
        private bool GetVolumeLabel(byte[] buffer, out string volumeLabel)
        {
            // Scans 32-byte entries for a volume label entry (type 0x83) until the end marker.
            // Byte 1 is the character count, doubled to bytes for UTF-16, so a count of 5 reads 10
            // bytes from offset 2.
            bool blnResult = false;
            volumeLabel = null;
            if (buffer != null && buffer.Length != 0)
            {
                int intI = 0;
                while (intI < buffer.Length)
                {
                    if (_isStopScan)
                        break;

                    if (buffer[intI] == 0x00)//00000000- End of the directory.
                        break;
                    else if (buffer[intI] == 0x83)//10000011- An 11 - character volume lable.
                    {
                        int intNumberOfCharactersInVolumeLable = buffer[intI + 1] * 2;
                        volumeLabel = Encoding.Unicode.GetString(buffer, intI + 2, intNumberOfCharactersInVolumeLable);
                        blnResult = true;
                        break;
                    }

                    intI += 32;
                }
            }

            return blnResult;
        }

        private byte[] GetFileAllocationTable()
        {
            // Reads the whole FAT once and caches it. It starts FATOffset sectors past the
            // partition start and spans FATLength sectors. Example: FATOffset 128 and FATLength 64
            // with 512-byte sectors read 32,768 bytes at 65,536, which is 8192 four-byte entries.
            // Reset leaves the cache alone. If no data comes back, the cache stays null and the
            // next call tries again.
            bool blnResult = true;
            byte[] FAT = null;
            if (_fileAllocationTable != null)
                FAT = _fileAllocationTable;
            else
            {
                long lngDiskOffset = _volumeBootRecord.Value.FATOffset * (long)this.BytesPerSector;
                if (eGetBufferEvent != null)
                    eGetBufferEvent(out _fileAllocationTable, (lngDiskOffset + this.PartitionOffset), _volumeBootRecord.Value.FATLength * (long)this.BytesPerSector);
                if (blnResult)
                    FAT = _fileAllocationTable;
            }

            return FAT;
        }
        #endregion

        #region Platform fundamentals
        /// <summary>
        /// This function parses the boot sector block and fills all the meta data which is corresponding to volume boot record.
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="volumeBootRecord"></param>
        /// <returns></returns>
        private bool ReadBootSector(byte[] buffer, out exFATStructure.VolumeBootRecord? volumeBootRecord)
        {
            // Reads fields at fixed positions. After the 3-byte jump and the 8-byte name, the
            // index skips 53 bytes to 64, so PartitionOffset is read at 64, FATOffset at 80,
            // ClusterHeapOffset at 88, RootDirectoryFirstCluster at 96 and the exponents at 108
            // and 109. The JumpBoot read takes 4 bytes although the index moves 3. A buffer
            // shorter than 113 bytes throws, which ReadMetaData catches.
            bool blnResult = false;
            volumeBootRecord = null;
            bool blnIsCRCValidationPass = true;
            {
                exFATStructure.VolumeBootRecord objExFATBootSector = new exFATStructure.VolumeBootRecord();

                int intI = 0;
                objExFATBootSector.JumpBoot = BitConverter.ToUInt32(buffer, intI);
                intI += 3;
                objExFATBootSector.FileSystemName = BitConverter.ToUInt64(buffer, intI);
                intI += 8;
                intI += 53;
                objExFATBootSector.PartitionOffset = BitConverter.ToUInt64(buffer, intI);
                intI += 8;
                objExFATBootSector.VolumeLength = BitConverter.ToUInt64(buffer, intI);
                intI += 8;
                objExFATBootSector.FATOffset = BitConverter.ToUInt32(buffer, intI);
                intI += 4;
                objExFATBootSector.FATLength = BitConverter.ToUInt32(buffer, intI);
                intI += 4;
                objExFATBootSector.ClusterHeapOffset = BitConverter.ToUInt32(buffer, intI);
                intI += 4;
                objExFATBootSector.ClusterCount = BitConverter.ToUInt32(buffer, intI);
                intI += 4;
                objExFATBootSector.RootDirectoryFirstCluster = BitConverter.ToUInt32(buffer, intI);
                intI += 4;
                objExFATBootSector.VolumeSerialNumber = BitConverter.ToUInt32(buffer, intI);
                intI += 4;
                objExFATBootSector.FileSystemRevision = BitConverter.ToUInt16(buffer, intI);
                intI += 2;
                objExFATBootSector.VolumeFlags = BitConverter.ToUInt16(buffer, intI);
                intI += 2;
                objExFATBootSector.BytesPerSector = buffer[intI];
                intI += sizeof(Byte);
                objExFATBootSector.SectorsPerCluster = buffer[intI];
                intI += sizeof(Byte);
                objExFATBootSector.NumberOfFATS = buffer[intI];
                intI += sizeof(Byte);
                objExFATBootSector.DriveSelect = buffer[intI];
                intI += sizeof(Byte);
                objExFATBootSector.PercentageInUse = buffer[intI];
                intI += sizeof(Byte);
                volumeBootRecord = objExFATBootSector;
                blnResult = true;
            }

            return blnResult;
        }

        /// <summary>
        /// Calculates the number of bytes per sector of the current partition.
        /// </summary>
        /// <param name="volumeBootRecord"></param>
        /// <param name="bytesPerSector"></param>
        /// <returns></returns>
        private bool GetBytesPerSectorFrom(exFATStructure.VolumeBootRecord volumeBootRecord, out long bytesPerSector)
        {
            bool blnResult = false;
            bytesPerSector = -1;
            try
            {
                // Both geometry fields are stored as exponents of two: 9 gives 512 here, and 3
                // gives 8 sectors per cluster in the next method.
                bytesPerSector = (long)Math.Pow(2, volumeBootRecord.BytesPerSector);
                blnResult = true;
            }
            catch (Exception)
            {
                blnResult = false;
            }
            return blnResult;
        }

        /// <summary>
        /// Calculates the number of sectors per cluster of the current partition.
        /// </summary>
        private bool GetSectorPerClusterFrom(exFATStructure.VolumeBootRecord volumeBootRecord, out long sectorPerCluster)
        {
            bool blnResult = false;
            sectorPerCluster = -1;
            try
            {
                sectorPerCluster = (long)Math.Pow(2, volumeBootRecord.SectorsPerCluster);
                blnResult = true;
            }
            catch (Exception)
            {
                blnResult = false;
            }
            return blnResult;
        }

        /// <summary>
        /// Obtains the offset of the Cluster Heap from the start of the partition (in bytes).
        /// Cluster Heap is where the Data Regions of all clusters are stored contiguously.
        /// </summary>
        /// <param name="volumeBootRecord"></param>
        /// <param name="dataRegionStartOffset">Offset of the Cluster Heap from the start of the partition (in bytes).</param>
        /// <returns></returns>
        private bool GetClusterHeapOffsetInBytes(exFATStructure.VolumeBootRecord? volumeBootRecord, out long dataRegionStartOffset)
        {
            bool blnResult = false;
            dataRegionStartOffset = -1;
            if (volumeBootRecord != null)
            {
                // ClusterHeapOffset counts sectors. Example: 2048 × 512 = 1,048,576 bytes from the
                // partition start.
                dataRegionStartOffset = (long)volumeBootRecord.Value.ClusterHeapOffset * (long)this.BytesPerSector;
                blnResult = true;
            }
            return blnResult;
        }

        /// <summary>
        /// Obtains the absolute offset of the specified cluster.
        /// </summary>
        private bool GetDiskOffsetFrom(exFATStructure.VolumeBootRecord? volumeBootRecord, UInt32 startClusterNumber, out long diskOffset)
        {
            // Absolute offset of a cluster: heap offset + partition offset + (cluster − 2) ×
            // BytesPerCluster, because the heap's first cluster is number 2. Example: heap at
            // 1,048,576, partition at 1,048,576, cluster 10 and 4096-byte clusters give 2,097,152
            // + 32,768 = 2,129,920.
            bool btEntriesRead = false;
            diskOffset = -1;

            if (volumeBootRecord != null)
            {
                btEntriesRead = GetClusterHeapOffsetInBytes(volumeBootRecord, out diskOffset);
                if (btEntriesRead)
                    diskOffset += (this.m_objAppVar.m_objPartition.Offset + ((startClusterNumber - 2u) * this.BytesPerCluster));
            }
            return btEntriesRead;
        }
        #endregion

        /// <summary>
        /// This fucntions reads the Cluster Entry of the given ClusterNumber from the the File Allocation Table.
        /// </summary>
        /// <param name="startClusterNumber">Cluster number whose Cluster Entry is to be read from the File Allocation Table.</param>
        /// <param name="nextClusterNumber">Next cluster number in the cluster chain of the cluster.</param>
        /// <returns></returns>
        private bool ReadNextClusterFromFAT(uint startClusterNumber, out uint nextClusterNumber)
        {
            // Each FAT entry is 4 bytes, so cluster 5's successor is read from bytes 20 to 23. A
            // missing FAT, or a cluster past its end, returns false and leaves UInt32.MaxValue,
            // which counts as a chain end.
            bool blnResult = false;
            nextClusterNumber = UInt32.MaxValue;
            byte[] objFAT = GetFileAllocationTable();
            if (objFAT != null && objFAT.Length > 0)
            {
                long lngOffset = (long)startClusterNumber * sizeof(uint);
                if (objFAT.Length >= lngOffset + sizeof(uint))
                {
                    nextClusterNumber = BitConverter.ToUInt32(objFAT, (int)lngOffset);
                    blnResult = true;
                }
            }
            return blnResult;
        }

        /// <summary>
        /// Converts the clusters chain of a file to equivalent data runs.
        /// </summary>
        /// <param name="dataRuns"></param>
        private bool ConvertexFATFileClustersChainToDataRuns(SysFile currentFile, out List<DataRunAttribute> dataRuns)
        {
            // Builds one run per cluster by counting cluster numbers up from ReaderStream, without
            // consulting the FAT, so it describes contiguous data only. The last run is cut to the
            // bytes left: 10,000 bytes with 4096-byte clusters give runs of 4096, 4096 and 1808. A
            // zero size gives no runs and a null list.
            bool blnResult = true;
            dataRuns = null;
            long lngDataCovered = 0;
            uint uintClusterNumber = (uint)currentFile.ReaderStream;
            while (lngDataCovered < currentFile.ActualSize)
            {
                if (_isStopScan)
                    break;
                
                long lngClusterOffset = -1;
                GetDiskOffsetFrom(_volumeBootRecord, uintClusterNumber, out lngClusterOffset);

                lngDataCovered += BytesPerCluster;

                // Add the current cluster to data runs.
                DataRunAttribute dataRun = new DataRunAttribute();
                dataRun.VCNOffset = lngClusterOffset;
                dataRun.ClusterLength = BytesPerCluster;
                if (lngDataCovered > currentFile.ActualSize)
                {
                    long lngExceededBytes = lngDataCovered - currentFile.ActualSize;
                    if (lngExceededBytes > 0)
                    {
                        dataRun.ClusterLength -= lngExceededBytes;
                    }
                }
                if (dataRuns == null)
                    dataRuns = new List<DataRunAttribute>();
                dataRuns.Add(dataRun);

                uintClusterNumber++;

                if (!blnResult)
                    break;
            }
            return blnResult;
        }

        /// <summary>
        /// Predict whether the current cluster is end of cluster chain.
        /// </summary>
        private bool IsClusterChainEnd(uint nextClusterNumber)
        {
            // Examples: 0, 1 and 0x0FFFFFFF end a chain, as does anything from 0xFFFFFFF0 up,
            // including 0xFFFFFFFF. Every other value from 2 to 0xFFFFFFEF is followed.
            bool blnResult = false;
            if (nextClusterNumber == EndOfClusterChain1
                || nextClusterNumber == EndOfClusterChain2
                || nextClusterNumber > EndOfClusterChain3
                || nextClusterNumber == EndOfClusterChain4)
                blnResult = true;
            return blnResult;
        }
        #region Common functions
        /// <summary>
        /// Only the first three entries are tested: a file entry, in use or not, at 0, a stream
        /// extension at 32 and a name entry at 64. Buffers shorter than 96 bytes give false.
        /// </summary>
        private bool IsDirectoryClusterFound(ref byte[] buffer)
        {
            bool blnResult = false;
            if (buffer != null && buffer.Length >= 96)
            {
                int intI = 0;
                if ((buffer[intI] == 0x85 || buffer[intI] == 0x05) && (buffer[intI + 32] == 0xC0 || buffer[intI + 32] == 0x40) && (buffer[intI + 64] == 0xC1 || buffer[intI + 64] == 0x41))
                    blnResult = true;
            }
            return blnResult;
        }
        #endregion

        #region IFileSystemReader Members

        /// <summary>
        /// Returns the children stored under the folder's node number, folders and files together,
        /// as a new array on each call. A null id or an unknown number gives null.
        /// </summary>
        public object[] GetFolderObjects(FolderID p_objFolderID)
        {
            List<object> lstObjChildNodes = null;
            if (p_objFolderID != null && FolderToSubObjectsMap != null && FolderToSubObjectsMap.TryGetValue(p_objFolderID.FolderNodeNumber, out lstObjChildNodes))
                return lstObjChildNodes.ToArray();
            return null;
        }

        /// <summary>
        /// Files directly in the root of a normal scan, found under RootDirOffset / BytesPerSector.
        /// Returns null if the root has no entry.
        /// </summary>
        public List<SysFile> GetRootDirectoryFiles()
        {
            List<object> lstObjects = null;
            if (FolderToSubObjectsMap.TryGetValue(RootDirOffset / BytesPerSector, out lstObjects))
                return lstObjects.OfType<SysFile>().ToList();
            return null;
        }

        public bool SaveFile(object p_objParam)
        {
            // Saving is delegated to the FAT16 reader's static SaveFile, with this reader's
            // details, file-name list, buffer event and helper.
            return TORTEZA.FAT16Reader.FAT16Reader.SaveFile(p_objParam, m_lstReaderDetails, m_objListFilename, eGetBufferEvent, m_objHelper);
        }

        /// <summary>
        /// Sets a file's runs: one for a NoFatChain stream, else as many as the FAT chain has pieces.
        /// </summary>
        private void SetRuns(SysFile file, uint firstClusterNumber, long dataLength, bool noFatChain)
        {
            // Adjacent clusters merge into one run. Example: chain 10 → 11 → 20 with 4096-byte
            // clusters and 10,000 bytes gives a run of 8192 at cluster 10's offset and a run of
            // 1808 at cluster 20's. A zero length leaves one run of size 0. An unreadable FAT ends
            // the loop early, so the runs can total less than dataLength.
            long lngOffset;
            GetDiskOffsetFrom(_volumeBootRecord, firstClusterNumber, out lngOffset);
            file.Offsets = new List<long>() { lngOffset };
            file.Sizes = new List<long>() { 0 };
            uint uintClusterNumber = firstClusterNumber;
            for (long lngRemaining = dataLength; lngRemaining > 0 && !IsClusterChainEnd(uintClusterNumber); )
            {
                long lngRun = noFatChain ? lngRemaining : Math.Min(lngRemaining, BytesPerCluster);
                GetDiskOffsetFrom(_volumeBootRecord, uintClusterNumber, out lngOffset);
                // The first run starts at the first cluster's offset with size 0, so that cluster
                // always extends it rather than opening a new run.
                if (file.Offsets[file.Offsets.Count - 1] + file.Sizes[file.Sizes.Count - 1] != lngOffset)
                {
                    file.Offsets.Add(lngOffset);
                    file.Sizes.Add(0);
                }
                file.Sizes[file.Sizes.Count - 1] += lngRun;
                lngRemaining -= lngRun;
                if (!noFatChain)
                    ReadNextClusterFromFAT(uintClusterNumber, out uintClusterNumber);
            }
        }

        /// <summary>
        /// Empties the scan collections and resets the counters. FolderToSubObjectsMap,
        /// FileIDToFileObjMap, FolderIDToFolderObjMap, the cached FAT, _allProcessedDiskOffsets,
        /// _contiguousDirectoryLengths and the FILE0 offset list are left untouched.
        /// </summary>
        private void Reset()
        {
            if (_allFiles != null && _allFiles.Count > 0)
                _allFiles.Clear();
            if (_allFolders != null && _allFolders.Count > 0)
                _allFolders.Clear();
            if (_allPendingFiles != null && _allPendingFiles.Count > 0)
                _allPendingFiles.Clear();
            if (_allPendingFolders != null && _allPendingFolders.Count > 0)
                _allPendingFolders.Clear();
            if (_allDuplicateFiles != null && _allDuplicateFiles.Count > 0)
                _allDuplicateFiles.Clear();
            if (_allDuplicateFolders != null && _allDuplicateFolders.Count > 0)
                _allDuplicateFolders.Clear();
            if (_allPendingFolderClusters != null && _allPendingFolderClusters.Count > 0)
                _allPendingFolderClusters.Clear();
            if (_allProcessedFolderNumbers != null && _allProcessedFolderNumbers.Count > 0)
                _allProcessedFolderNumbers.Clear();
            if (_allProcessedFolderNodeNumbers != null && _allProcessedFolderNodeNumbers.Count > 0)
                _allProcessedFolderNodeNumbers.Clear();
            if (RegisteredPath != null && RegisteredPath.Count > 0)
                RegisteredPath.Clear();

            _count = 1;
            _nodeIterator = 1;
        }

        /// <summary>
        /// Only sets the flag. The entry readers, path builders and sweep loops check it and break,
        /// and whatever the scan found so far stays in place.
        /// </summary>
        public void StopScan()
        {
            _isStopScan = true;
        }

        /// <summary>
        /// Looks up each id by its node number string and rebuilds each of its paths from the
        /// ParentFolderIDs entry at the same index, through GetParentName and GetCorrectPath.
        /// Returns null as soon as one id is unknown, discarding the files already found.
        /// </summary>
        public SysFile[] ReadFileNodes(FileID[] p_objFileIDs)
        {
            SysFile[] objReturn = null;
            int intCounter = 0;
            string strPath = null;

            objReturn = new SysFile[p_objFileIDs.Length];

            foreach (FileID objFileID in p_objFileIDs)
            {
                if (FileIDToFileObjMap.ContainsKey(objFileID.FileNodeNumber.ToString()))
                {
                    SysFile objFile = (SysFile)FileIDToFileObjMap[objFileID.FileNodeNumber.ToString()];
                    objReturn[intCounter] = objFile;
                    for (int intReader = 0; intReader < objFile.FilePath.Count; intReader++)
                    {
                        strPath = objFile.Name;
                        GetParentName((int)objFile.ParentFolderIDs[intReader].FolderNodeNumber, ref strPath);
                        objFile.FilePath[intReader] = GetCorrectPath(strPath);
                    }
                }
                else return null;
                intCounter++;
            }
            return objReturn;
        }

        /// <summary>
        /// Maps a byte range of the file onto its runs in Offsets and Sizes and reads the part each
        /// run holds. Example: runs of 8192 at A and 4096 at B, offset 6000, size 4000: run 0 gives
        /// 2192 bytes from A + 6000 and run 1 gives 1808 from B, 4000 in all. Returns the bytes
        /// copied. Once the file is found the buffer has p_intSize bytes. Any exception, such as an
        /// unknown id or no handler, is logged and ends the read with the count so far.
        /// </summary>
        public int Read(FileID p_objFileID, out byte[] p_btBuffer, long p_lngOffset, int p_intSize)
        {
            int intReturn = 0;
            p_btBuffer = null;

            try
            {
                // Each run gives the part of the request it holds.
                SysFile objFile = (SysFile)FileIDToFileObjMap[p_objFileID.FileNodeNumber.ToString()];
                p_btBuffer = new byte[p_intSize];
                long lngRunStart = 0;
                for (int intRun = 0; intRun < objFile.Offsets.Count && intReturn < p_intSize; lngRunStart += objFile.Sizes[intRun++])
                {
                    long lngInRun = p_lngOffset + intReturn - lngRunStart;
                    // A run that lies wholly before the requested position is skipped; lngRunStart
                    // still advances by its size.
                    if (lngInRun >= objFile.Sizes[intRun])
                        continue;
                    byte[] btRun = null;
                    int intReadBytes = 0;
                    if (eGetBufferEvent != null)
                        intReadBytes = eGetBufferEvent(out btRun, objFile.Offsets[intRun] + lngInRun, Math.Min(p_intSize - intReturn, objFile.Sizes[intRun] - lngInRun));
                    Array.Copy(btRun, 0, p_btBuffer, intReturn, intReadBytes);
                    intReturn += intReadBytes;
                }
            }
            catch (Exception ex)
            {
                m_objHelper.LogError(ex);
            }
            return intReturn;
        }

        //This function calculates the next cluster no with respect to current cluster no,then returns it to the caller
        private uint CalculateNextClusterNumberFromFAT(ref uint p_startClusterNumber)
        {
            // Reads one 4-byte FAT entry straight from disk rather than from the cached table. The
            // entry index is cluster × 4, for example 28 for cluster 7. The bytes FF FF FF 0F
            // become 0, and anything else is returned as read. A failed read is logged and gives
            // 0.
            byte[] ReadBytes = null;
            uint uiFATEntryIndex = p_startClusterNumber * 4;

            byte[] FAT_ENTRY_ARRAY = new byte[4];
            int iCLUSTERSIZE = FAT_ENTRY_ARRAY.Length;
            uint uiNextClusterNumber = 0;
            try
            {
                if (ReadClusterEntryFromFATTable(out ReadBytes, ref uiFATEntryIndex, iCLUSTERSIZE))
                {

                    if (255 == ReadBytes[0] && 255 == ReadBytes[1] && 255 == ReadBytes[2] && 15 == ReadBytes[3])
                    {
                        uiNextClusterNumber = 0; // End of cluster chain.
                    }
                    else
                    {
                        FAT_ENTRY_ARRAY[0] = ReadBytes[0];
                        FAT_ENTRY_ARRAY[1] = ReadBytes[1];
                        FAT_ENTRY_ARRAY[2] = ReadBytes[2];
                        FAT_ENTRY_ARRAY[3] = ReadBytes[3];
                        uiNextClusterNumber = BitConverter.ToUInt32(FAT_ENTRY_ARRAY, 0);
                    }
                }
                else
                {
                    m_objHelper.LogDebug("Error In CalCulateNextClusterNumberFromFAT");
                }

            }
            catch (Exception ex)
            {
                m_objHelper.LogError(ex);
            }

            return uiNextClusterNumber;
        }



        /// <summary>
        /// Places the FAT after NoOfReservedSectors sectors and reads at reserved × BytesPerSector
        /// + index + PartitionOffset. The handler's int result is converted to bool, so any nonzero
        /// count counts as success. With no handler attached, the result is false.
        /// </summary>
        private bool ReadClusterEntryFromFATTable(out byte[] p_FATEntryBuffer, ref uint p_uiStartIndexForClusterNumber, int p_iCLUSTERSIZE)
        {
            long FATtableStartOfffset = 0;
            int iSECTORSPERFAT = 0;
            bool blnResult = false;
            p_FATEntryBuffer = null;
            try
            {
                FATtableStartOfffset = (long)NoOfReservedSectors * (long)BytesPerSector;
                iSECTORSPERFAT = SectorsPerFAT;
                FATtableStartOfffset = FATtableStartOfffset + p_uiStartIndexForClusterNumber;
            }
            catch (Exception ex)
            {
                m_objHelper.LogError(ex);
            }

            if (eGetBufferEvent != null)
            {
                if (Convert.ToBoolean(eGetBufferEvent(out p_FATEntryBuffer,FATtableStartOfffset + this.PartitionOffset , p_iCLUSTERSIZE)))
                {
                    blnResult = true;
                }
                else
                {
                    blnResult = false;
                }
            }
            return blnResult;
        }

        #endregion
    }

}
