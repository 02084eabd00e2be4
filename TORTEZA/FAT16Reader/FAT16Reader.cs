/*
 * Reads a FAT16 or FAT32 partition entirely through caller-supplied events. The boot sector gives
 * the geometry. NormalScan then walks the directory tree breadth-first, and Read and SaveFile pull
 * file data back out by following FAT cluster chains. Raw reads go through eGetBufferEvent at
 * absolute offsets, which are partition-relative positions plus PartitionOffset; finds are
 * reported through eFolderFoundEvent and eFileFoundEvent. Folders are keyed by the sector where
 * their first cluster starts, and files by the offset of their directory entry. All scan results
 * and geometry live in one FAT16AppVariables object, which the properties expose and Serialize and
 * DeSerialize save and restore whole.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using System.Collections;
using TORTEZA.FileSystemReader;
using TORTEZA.FileSystemItems;
using log4net;
using System.Runtime.Serialization.Formatters.Binary;
// The exFAT reader's helper and scan state were made for this reader and serve both.
using FAT16Helper = TORTEZA.EXFATReader.EXFATHelper;
using FAT16AppVariables = TORTEZA.EXFATReader.EXFATAppVariables;

namespace TORTEZA.FAT16Reader
{
    /// <summary>
    /// Serialize and DeSerialize write only the FAT16AppVariables instance, not this object, so the
    /// event handlers, helper, reader-detail list and recorded file names are not part of a saved
    /// snapshot.
    /// </summary>
    [Serializable]
    /// <summary>
    /// This class is reader class for FAT XX partition.
    /// It implement IFileSystem Reader interface to provide the file system independent interface to caller.
    /// </summary>
    public class FAT16Reader: IFileSystemReader
    {
        #region Public Members

        /// <summary>
        /// Event raised to provide the reading progress in percentage
        /// </summary>
        public event UpdatePercent eUpdatePercent;

        /// <summary>
        /// Event raised when a file is found
        /// </summary>
        public event DelFileFound eFileFoundEvent;

        /// <summary>
        /// Event raised when a folder is found
        /// </summary>
        public event DelFolderFound eFolderFoundEvent;

        /// <summary>
        /// Event raised to read a buffer from the underlying source
        /// </summary>
        public event DelGetBuffer eGetBufferEvent;

        /// <summary>
        /// Event raised to get the actual offset on the underlying source
        /// </summary>
        public event DelGetActualOffset eGetActualOffset;

        /// <summary>
        /// PartitionName
        /// </summary>
        public string PartitionName
        {
            // GetCorrectPath uses this as the first component of every path, and NormalScan uses
            // it for the Orphan folder path, so it needs to be set before scanning.
            get { return m_objAppVar.m_strPartitionName; }
            set { m_objAppVar.m_strPartitionName = value; }
        }

        /// <summary>
        /// Byte offset of the partition on the underlying source. It is added to partition-relative
        /// offsets before eGetBufferEvent or eGetActualOffset is raised, so a value of 0 makes
        /// partition-relative offsets absolute.
        /// </summary>
        public long PartitionOffset
        {
            get { return m_objAppVar.m_intPartitionOffset; }
            set { m_objAppVar.m_intPartitionOffset = value; }
        }
        /// <summary>
        /// BootSectorBlock
        /// </summary>
        public byte[] BootSectorBlock
        {
            // Must hold at least the first 48 bytes of the boot sector. ReadMetaData reads up to
            // offset 47 on FAT32, and RootDirSectors reads the root entry count at offset 17 every
            // time it is evaluated, so the block must stay assigned while the reader is used.
            get { return m_objAppVar.m_btBootSectorBlock; }
            set { m_objAppVar.m_btBootSectorBlock = value; }
        }

        /// <summary>
        /// ReaderID
        /// </summary>
        public string ReaderID
        {
            // The parameterized constructor fills this with a new GUID string; the default
            // constructor leaves it empty.
            get { return m_objAppVar.m_strReaderID; }
            set { m_objAppVar.m_strReaderID = value; }
        }

        /// <summary>
        /// Scan Filter
        /// </summary>
        public SCAN_FILTER ScanFilter
        {
            get
            {
                // Decides which files ReadNode keeps and which ones GetAllFiles reports again.
                // NormalScan overwrites it when it is given scan parameters.
                return m_objAppVar.m_stScanFilter;
            }
            set
            {
                m_objAppVar.m_stScanFilter = value;
            }
        }

        /// <summary>
        /// FileIDToFileObjMap
        /// </summary>
        public Dictionary<string, object> FileIDToFileObjMap
        {
            // Keys are FileNodeNumber values as decimal strings; values are SysFile or EDBFile
            // objects stored by AddFileInCollection, where the first object stored under a key
            // wins.
            get { return m_objAppVar.m_dictFileIDToFileObjMap; }
            set { m_objAppVar.m_dictFileIDToFileObjMap = value; }
        }

        /// <summary>
        /// FolderIDToFolderObjMap
        /// </summary>
        public Dictionary<int, SysFolder> FolderIDToFolderObjMap
        {
            // Keyed by a folder's node number cast to int. GetParentName walks this map upward to
            // build paths, so a folder's ancestors must be in it before the folder's path is set.
            get { return m_objAppVar.m_dictFolderIDToFolderObjMap; }
            set { m_objAppVar.m_dictFolderIDToFolderObjMap = value; }
        }

        /// <summary>
        /// Sub Directories queue
        /// </summary>
        public Queue<SysFolder> SubDirectories
        {
            // Folders waiting to be read. ReadNode enqueues every subfolder that is not marked
            // deleted, ProcessChildNodes dequeues and reads them, and a stop request clears the
            // queue.
            get { return m_objAppVar.m_objSubDirectories; }
            set { m_objAppVar.m_objSubDirectories = value; }
        }
        /// <summary>
        /// FolderToSubObjectsMap
        /// </summary>
        public Dictionary<long, List<object>> FolderToSubObjectsMap
        {
            // Child list per folder node number. AddObjectInCollection gives each stored folder
            // its own list, possibly empty, so GetFolderObjects can tell a known empty folder from
            // an unknown one.
            get { return m_objAppVar.m_dictFolderToSubObjectsMap; }
            set { m_objAppVar.m_dictFolderToSubObjectsMap = value; }
        }
        /// <summary>
        /// Bytes Per Sector
        /// </summary>
        public short BytesPerSector
        {
            // Read from boot sector offset 11. It divides offsets into node numbers and scales FAT
            // lookups, so it must come from a real boot sector before any scan; the default
            // constructor sets it to -1.
            get { return m_objAppVar.m_shrtBytesPerSector; }
            set { m_objAppVar.m_shrtBytesPerSector = value; }
        }

        /// <summary>
        /// Data exist in next cluster
        /// </summary>
        public bool DataExceedInNextCluster
        {
            // ReadNode sets this true just before it follows a directory into its next cluster and
            // false when a ReadNode call finishes. CalculateFolderInfo reads it to choose how a
            // folder's parent ID is set.
            get { return m_objAppVar.m_blDataExceedInNextCluster; }
            set { m_objAppVar.m_blDataExceedInNextCluster = value; }
        }

        /// <summary>
        /// Root Directory First Cluster Number
        /// </summary>
        public int RootDirFirstCluster
        {
            // ReadMetaData sets this only for FAT32, from boot sector offset 44. GetClusterOffset
            // maps cluster 0 to the fixed FAT16 root area.
            get { return m_objAppVar.m_intRootDirFirstCluster; }
            set { m_objAppVar.m_intRootDirFirstCluster = value; }
        }

        /// <summary>
        /// Sector Per FAT
        /// </summary>
        public int SectorsPerFAT
        {
            // FAT16 keeps this in the 16-bit field at offset 22; when that field is 0,
            // ReadMetaData takes the 32-bit FAT32 field at offset 36. Multiplied by NoOfFATs, it
            // gives the space before RootDirOffset.
            get { return m_objAppVar.m_intSectorsPerFAT; }
            set { m_objAppVar.m_intSectorsPerFAT = value; }
        }

        /// <summary>
        /// Number of FATs
        /// </summary>
        public byte NoOfFATs
        {
            // Count of FAT copies. Only the space they occupy matters for offsets; chain lookups
            // read the first copy.
            get { return m_objAppVar.m_btNoOfFATs; }
            set { m_objAppVar.m_btNoOfFATs = value; }
        }

        /// <summary>
        /// Total Reserved Setors
        /// </summary>
        public int NoOfReservedSectors
        {
            // Sectors before the first FAT. ReadClusterEntryFromFATTable starts every entry lookup
            // this many sectors into the partition.
            get { return m_objAppVar.m_intNoOfReservedSectors; }
            set { m_objAppVar.m_intNoOfReservedSectors = value; }
        }

        /// <summary>
        /// Number of Sector Per Cluster
        /// </summary>
        public byte SectorsPerCluster
        {
            // Stored as an int but returned as a byte. The boot sector field is one byte, so every
            // value ReadMetaData stores survives the cast.
            get { return (byte)m_objAppVar.m_intSectorsPerCluster; }
            set { m_objAppVar.m_intSectorsPerCluster = value; }
        }

        /// <summary>
        /// BytesPerCluster
        /// </summary>
        public int BytesPerCluster
        {
            // BytesPerSector times SectorsPerCluster, for example 512 × 4 = 2048. It is the unit
            // of every non-root directory read, chain step and run size in this reader.
            get { return m_objAppVar.m_intBytesPerCluster; }
            set { m_objAppVar.m_intBytesPerCluster = value; }
        }

        /// <summary>
        /// RootDirOffset property implemented
        /// </summary>
        public long RootDirOffset
        {
            // Partition-relative start of the area after the FATs: the fixed root directory on
            // FAT16, the first data cluster on FAT32. Example: 4 reserved sectors, 2 FATs of 256
            // sectors and 512-byte sectors give (4 + 512) × 512 = 264192.
            get { return m_objAppVar.m_lngRootDirOffset; }
            set { m_objAppVar.m_lngRootDirOffset = value; }
        }

        /// <summary>
        /// Starting MFT Offset property implemented
        /// </summary>
        public int MFTStartOffset
        {
            get { return m_objAppVar.m_intMFTStartOffset; }
            set { m_objAppVar.m_intMFTStartOffset = value; }
        }

        /// <summary>
        /// Total MFT entries
        /// </summary>
        public int TotalMFTEntries
        {
            get { return m_objAppVar.m_intTotalMFTEntries; }
            set { m_objAppVar.m_intTotalMFTEntries = value; }
        }

        /// <summary>
        /// No Of MFT entries
        /// </summary>
        public int NoOfMFTEntries
        {
            get { return m_objAppVar.m_intNoOfMFTEntries; }
            set { m_objAppVar.m_intNoOfMFTEntries = value; }
        }

        #endregion

        #region Private Members

        //Data members
        private FAT16AppVariables m_objAppVar;
        /// <summary>
        /// Helper obtained through GetInstance; this reader uses it for LogError and LogDebug.
        /// </summary>
        private FAT16Helper m_objHelper;
        /// <summary>
        /// Per-reader extension rules taken from the scan parameters, null until NormalScan
        /// receives some. The continuation ReadNode overload filters files by them, and SaveFile
        /// chooses file names by them.
        /// </summary>
        private List<ReaderDetails> m_lstReaderDetails = null;
        /// <summary>
        /// True while ProcessChildNodes is draining SubDirectories. A nested call sees it and
        /// returns at once, leaving newly queued folders to the drain already running.
        /// </summary>
        private bool m_blnIsProcessingChildNodes;
        /// <summary>
        /// Base names recorded by SaveFile for files whose extension is .E followed by a positive
        /// number. Every later file with such a base name, the recording file included, keeps its
        /// own name instead of a GUID.
        /// </summary>
        public List<string> m_objListFilename = null;
        #endregion

        #region Constructor

        /// <summary>
        /// .Ctor
        /// </summary>
        public FAT16Reader()
        {
            //Initialize members
            m_objHelper = FAT16Helper.GetInstance();
            // This constructor parses nothing. It leaves the sizes at -1 and the boot sector
            // unset, so state must be loaded, for example through DeSerialize, before offsets can
            // be computed.
            m_objAppVar = new FAT16AppVariables();
            BootSectorBlock = null;
            // -1 marks the sizes as not yet known. Nothing in this constructor replaces them.
            BytesPerSector = -1;
            BytesPerCluster = -1;
            FolderToSubObjectsMap = new Dictionary<long, List<object>>();
            FileIDToFileObjMap = new Dictionary<string, object>();
            FolderIDToFolderObjMap = new Dictionary<int, SysFolder>();
            ReaderID = string.Empty;
            m_objListFilename = new List<string>();
            // Clears any stop request so a scan started on this reader runs until it finishes or
            // StopScan is called.
            m_objAppVar.m_blStopScan = false;
        }

        /// <summary>
        /// .ctor
        /// This is overload constructor to create the file system reader by
        /// meta data of file system
        /// </summary>
        /// <param name="p_objFSReaderParams">p_objFSReaderParams</param>
        public FAT16Reader(FileSystemReaderParams p_objFSReaderParams)
        {
            //Initialize members
            m_objHelper = FAT16Helper.GetInstance();
            m_objAppVar = new FAT16AppVariables();
            BootSectorBlock = p_objFSReaderParams.BootSectorBlock;
            // ReadMetaData runs right after the new m_objAppVar receives the boot sector, because
            // it parses that block into the geometry fields. The maps created below do not depend
            // on it.
            ReadMetaData();
            
            FolderToSubObjectsMap = new Dictionary<long, List<object>>();
            FileIDToFileObjMap = new Dictionary<string, object>();
            FolderIDToFolderObjMap = new Dictionary<int, SysFolder>();
            // This constructor creates SubDirectories, which ReadNode enqueues into and
            // ProcessChildNodes drains.
            SubDirectories = new Queue<SysFolder>();
            m_objListFilename = new List<string>();

            // Without partition info PartitionOffset is not assigned here, so it keeps whatever
            // value the new FAT16AppVariables holds.
            if (p_objFSReaderParams.PartitionInfo != null)
                PartitionOffset = p_objFSReaderParams.PartitionInfo.Offset;
            PartitionName = p_objFSReaderParams.PartitionName;
            // Each reader gets a fresh GUID as its own ID. The ReaderID in the parameters is used
            // only for the placeholder partition below.
            ReaderID = Guid.NewGuid().ToString();
            m_objAppVar.m_blStopScan = false;
            if (p_objFSReaderParams.PartitionInfo != null)
                m_objAppVar.m_objPartition = p_objFSReaderParams.PartitionInfo;
            else
            {
                // Placeholder partition with ID 0. NormalScan uses PartitionIdOrOffset as the root
                // folder's parent, so a root scanned without partition info hangs under 0.
                m_objAppVar.m_objPartition = new PartitionInfo();
                m_objAppVar.m_objPartition.PartitionID = new PartitionId();
                m_objAppVar.m_objPartition.PartitionID.PartitionIdOrOffset = 0;
                m_objAppVar.m_objPartition.PartitionID.ReaderId = p_objFSReaderParams.ReaderID;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// This method is used to get all file from the root directory of the partition formatted with FAT File System
        /// This function doesn't perform the recurssive call and will return only root directory files and folders.
        /// </summary>
        /// <returns>List<SysFile>, root directory file list</returns>
        public List<SysFile> GetRootDirectoryFiles()
        {
            // Returns the files that sit directly in the root, taken from the child list the scan
            // built. It returns null rather than an empty list when no scan has run or no file
            // qualifies.
            List<SysFile> lstFiles = null;
            List<object> lstObjects = null;
            SysFile objFile = null;

            // The key is the one NormalScan gives the root folder: the sector where the root
            // starts. In the example FAT16 layout that is 264192 / 512 = 516.
            if (FolderToSubObjectsMap.TryGetValue(GetClusterOffset(RootDirFirstCluster) / BytesPerSector, out lstObjects))
            {
                foreach (object obj in lstObjects)
                {
                    // The exact-type test keeps only SysFile objects, so folders and EDBFile
                    // objects in the same list are left out.
                    if (obj != null && obj.GetType() == typeof(SysFile))
                    {
                        objFile = (SysFile)obj;
                        if (objFile != null)
                        {
                            // Names beginning with '$' are skipped, as are empty names.
                            if (!(string.IsNullOrEmpty(objFile.Name)) && !(objFile.Name.StartsWith("$")))
                            {
                                // The list is created only when the first file qualifies, which is
                                // why the result can be null.
                                if (lstFiles == null)
                                    lstFiles = new List<SysFile>();
                                lstFiles.Add(objFile);
                            }
                        }
                    }
                }
            }

            return lstFiles;
        }

        /// <summary>
        /// This method is used to perform the normal scan of the partition for FAT File system formatted partition.
        /// It creates the root directory node for recurssive call to scan next directories.
        /// </summary>
        /// <param name="p_objScanParams">parameters to scan</param>
        /// <returns>bool, if successful true else false</returns>
        public bool NormalScan(FSReaderScanParams p_objScanParams)
        {
            // Builds the root folder and a synthetic Orphan folder, registers and reports both,
            // then reads the root directory. ReadDirEntry keeps reading queued subfolders, so this
            // call returns only after the whole tree is walked or StopScan interrupts it. It
            // returns false if anything here throws.
            bool blnSuccess = false;
            try
            {
                //Set the scan filter
                if (p_objScanParams != null)
                {
                    // The filter and reader details stay on the reader and steer ReadNode and
                    // SaveFile later. With null parameters the previous values are kept.
                    ScanFilter = p_objScanParams.ScanFilter;
                    m_lstReaderDetails = p_objScanParams.ReaderDetails;
                }
                SysFolder objRootFolder = new SysFolder();
                // The root's name and path are fixed strings and are not read from the volume.
                // GetParentName later prepends "Root-Folder" to every path below it.
                objRootFolder.FolderPath = @"\Root-Folder";
                objRootFolder.Name = @"Root-Folder";
                objRootFolder.FolderType = SysFolderType.FOLDER;

                FAT16CommonStructures.FAT16FolderID objRootFolderID = new FAT16CommonStructures.FAT16FolderID();
                objRootFolderID.ClusterNo = RootDirFirstCluster;
                // The root's node number is the sector where the root starts. GetClusterOffset
                // maps cluster 0 (the FAT16 case) to RootDirOffset, and maps a FAT32 root cluster
                // to its place in the data area.
                objRootFolderID.FolderNodeNumber = GetClusterOffset(RootDirFirstCluster) / BytesPerSector;
                objRootFolder.FolderID = objRootFolderID;
                // The partition ID becomes the root's parent. Path building walks up from a folder
                // and stops at the first ID that is not a registered folder.
                objRootFolder.ParentFolderID = m_objAppVar.m_objPartition.PartitionID.PartitionIdOrOffset;

                //Add folder in collection
                AddObjectInCollection(objRootFolder);

                //call delegate to handle the folder found
                if (eFolderFoundEvent != null)
                    eFolderFoundEvent(objRootFolder);

                //Create orphan folder
                SysFolder objOrphanFolder = new SysFolder();
                if (FolderIDToFolderObjMap != null)
                {
                    // The indexer throws KeyNotFoundException if the root was not registered. The
                    // catch below then makes NormalScan return false.
                    int intFolderID = Convert.ToInt32(objRootFolderID.FolderNodeNumber);
                    SysFolder objRootUnderlying = FolderIDToFolderObjMap[intFolderID];
                    if (objRootUnderlying != null)
                        objOrphanFolder.FolderPath = PartitionName + @"\" + objRootUnderlying.Name + @"\" + @"Orphan";
                }

                objOrphanFolder.Name = @"Orphan";
                objOrphanFolder.FolderType = SysFolderType.FOLDER;

                FAT16CommonStructures.FAT16FolderID objOrphanFolderID = new FAT16CommonStructures.FAT16FolderID();
                objOrphanFolderID.ClusterNo = RootDirFirstCluster;
                // The orphan folder takes the fixed node number 12345 and the root as its parent,
                // so it appears in the root's child list. Its path is set directly here rather
                // than through SetPath.
                objOrphanFolderID.FolderNodeNumber = 12345;

                objOrphanFolder.FolderID = objOrphanFolderID;
                objOrphanFolder.ParentFolderID = objRootFolderID.FolderNodeNumber;
                //Add folder in collection
                AddObjectInCollection(objOrphanFolder);

                //call delegate to handle the folder found
                if (eFolderFoundEvent != null)
                    eFolderFoundEvent(objOrphanFolder);


                //Read the directory and recurssive call for sub directory 
                blnSuccess = ReadDirEntry((uint)RootDirFirstCluster, GetClusterOffset(RootDirFirstCluster));

            }
            catch (Exception ex)
            {
                // Reached by exceptions from building the two synthetic folders or from the walk.
                // Objects stored before the error stay in the maps.
                blnSuccess = false;
                m_objHelper.LogError(ex);
            }
            return blnSuccess;
        }

        /// <summary>
        /// This method is used to get the sysfile object from File ID.
        /// </summary>
        /// <param name="p_objFileIDs">File ID of the file to be read</param>
        /// <returns>SysFile, System File Object</returns>
        public SysFile[] ReadFileNodes(FileID[] p_objFileIDs)
        {
            // Returns an array parallel to the input: slot i holds the file whose FileNodeNumber
            // matches p_objFileIDs[i], or null when it is not in FileIDToFileObjMap. Null or empty
            // input returns null instead of an array.
            SysFile[] objFileNodes = null;
            int i = 0;
            if (p_objFileIDs != null && p_objFileIDs.Length != 0 && FileIDToFileObjMap != null)
            {
                objFileNodes = new SysFile[p_objFileIDs.Length];
                foreach (FileID objFileID in p_objFileIDs)
                {
                    // The map stores files under the decimal string of FileNodeNumber, so the
                    // lookup converts the key the same way.
                    if (FileIDToFileObjMap.ContainsKey(objFileID.FileNodeNumber.ToString()))
                        objFileNodes[i] = (SysFile)FileIDToFileObjMap[objFileID.FileNodeNumber.ToString()];
                    i++;
                }
            }
            return objFileNodes;
        }

        /// <summary>
        /// This method is used to stop the underlying scanning process.
        /// </summary>
        public void StopScan()
        {
            // Only sets the flag. A ReadNode loop notices it at the next directory entry, clears
            // the queue and the flag, and returns, so the stop is not immediate and a later scan
            // starts clean.
            if (m_objAppVar != null)
                m_objAppVar.m_blStopScan = true;
        }

        /// <summary>
        /// This method is used to get all the child objects of the given folder node.
        /// It takes the folder ID and returns the array of sub objects i.e. files or folders in the directory.
        /// </summary>
        /// <param name="p_objFolderID">Folder ID</param>
        /// <returns>array of object</returns>
        public object[] GetFolderObjects(FolderID p_objFolderID)
        {
            // Keys are folder node numbers. A folder the scan stored has at least an empty list
            // and yields an empty array, while an unknown ID yields null.
            object[] objChildNodes = null;
            List<object> lstObjChildNodes = null;
            if (p_objFolderID != null)
            {
                if (FolderToSubObjectsMap != null && FolderToSubObjectsMap.ContainsKey(p_objFolderID.FolderNodeNumber))
                {
                    lstObjChildNodes = FolderToSubObjectsMap[p_objFolderID.FolderNodeNumber];
                    if (lstObjChildNodes != null)
                        objChildNodes = lstObjChildNodes.ToArray();
                }
            }
            lstObjChildNodes = null;
            return objChildNodes;
        }

        /// <summary>
        /// This method is used to save the file from partition to disk
        /// FAT16 is little endian.
        /// </summary>
        /// <param name="p_objParam">parameter to save the file</param>
        /// <returns>bool, true if file save successfully</returns>
        public bool SaveFile(object p_objParam)
        {
            // Passes this reader's reader details, recorded base names, buffer event and helper to
            // the static overload. Base names recorded during this call stay in m_objListFilename
            // for later calls.
            return SaveFile(p_objParam, m_lstReaderDetails, m_objListFilename, eGetBufferEvent, m_objHelper);
        }

        /// <summary>
        /// Saves a file from its runs (Offsets and Sizes); the exFAT reader saves its files through it too.
        /// </summary>
        internal static bool SaveFile(object p_objParam, List<ReaderDetails> m_lstReaderDetails, List<string> m_objListFilename, DelGetBuffer eGetBufferEvent, FAT16Helper m_objHelper)
        {
            // Picks a target path under the temporary storage path, then copies the file's runs
            // into it through eGetBufferEvent. It returns true only when a new file was created
            // from a file with at least one offset. An existing target path, a missing offset list
            // or an exception gives false.
            string strFilePath = string.Empty;
            FileStream fs = null;
            long lngwritten = 0;
            int intReadBytesCount = 0;
            long lngDataRunSize = 0;
            bool blnSuccess = false;
            bool blnEFound = false;

            // A null parameter casts to null without error and is caught by the check below. An
            // object of any type other than SaveFileParam throws here, outside the try, so the
            // exception reaches the caller.
            SaveFileParam objParam = (SaveFileParam)p_objParam;
            if (p_objParam == null)
                return blnSuccess;

            try
            {
                // With reader details, the first item whose rules match decides the path. Without
                // them, only .edb, .pst, .ost and .stm files keep their names.
                if (m_lstReaderDetails != null && m_lstReaderDetails.Count > 0)
                {
                    foreach (var item in m_lstReaderDetails)
                    {
                        string strExt = Path.GetExtension(objParam.m_objFile.Name);

                        if (!string.IsNullOrEmpty(item.strFileExtension))
                        {
                            // A list such as "*.pst,*.ost" becomes [".PST", ".OST"]: uppercased
                            // and stripped of leading '*', so it compares with the uppercased
                            // output of Path.GetExtension.
                            var filter = item.strFileExtension.Split(',');
                            var lstExtensions = new List<string>();
                            foreach (var strPattern in filter)
                            {
                                lstExtensions.Add(strPattern.ToUpper().TrimStart('*'));
                            }
                            try
                            {
                                var ext = Path.GetExtension(objParam.m_objFile.Name);
                                // For an extension of .E plus digits, such as ".E01", the part
                                // after .E parses to 1 and the base name is recorded. ".E00" gives
                                // 0 and records nothing. ".EDB" leaves "DB", which fails to parse;
                                // the exception is swallowed and nothing is recorded.
                                if (ext.ToUpper().StartsWith(".E"))
                                {
                                    var strSegmentNumber = ext.ToUpper().Replace(".E", "");                                    
                                    // Convert.ToInt16 accepts values up to 32767. A larger number
                                    // throws and is ignored the same way as text that is not a
                                    // number.
                                    Int16 result = Convert.ToInt16(strSegmentNumber);

                                    if (result > 0)
                                        m_objListFilename.Add(Path.GetFileNameWithoutExtension(objParam.m_objFile.Name));
                                }
                            }
                            catch (Exception)
                            {

                            }

                            // Once a base name is recorded, every file with that base name keeps
                            // its own name, whatever its extension. This check runs before the
                            // current item's extension rules, so it wins over them.
                            var filename = Path.GetFileNameWithoutExtension(objParam.m_objFile.Name);
                            if (m_objListFilename != null && m_objListFilename.Contains(filename))
                            {
                                strFilePath = objParam.m_strTmpStoragePath + Path.DirectorySeparatorChar + objParam.m_objFile.Name;
                                if (File.Exists(strFilePath))
                                {
                                    // If the name is taken, a counter goes between the base name
                                    // and the extension. With a.E02 present, a1.E02 is tried, then
                                    // a2.E02, until a free name is found.
                                    int i = 1;
                                    var extension = Path.GetExtension(objParam.m_objFile.Name);
                                    var strBaseName = Path.GetFileNameWithoutExtension(objParam.m_objFile.Name);

                                    // Each candidate is checked on disk, so repeated saves of one
                                    // name yield name1, name2 and so on.
                                    while (File.Exists(objParam.m_strTmpStoragePath + Path.DirectorySeparatorChar + strBaseName + i + extension))
                                    { i++; }
                                    strFilePath = objParam.m_strTmpStoragePath + Path.DirectorySeparatorChar + strBaseName + i + extension;
                                }
                                // Setting blnEFound and breaking ends the search over reader
                                // details, so the first matching item decides the path.
                                blnEFound = true;
                                break;
                            }

                            // An item of type File sends a matching file straight into the
                            // temporary storage folder, with the same counter on a name clash.
                            if (!string.IsNullOrEmpty(strExt) && lstExtensions != null && lstExtensions.Contains(strExt.ToUpper()) && item.Ftype == FileType.File)
                            {
                                strFilePath = objParam.m_strTmpStoragePath + Path.DirectorySeparatorChar + objParam.m_objFile.Name;
                                if (File.Exists(strFilePath))
                                {
                                    int i = 1;
                                    var extension = Path.GetExtension(objParam.m_objFile.Name);
                                    var strBaseName = Path.GetFileNameWithoutExtension(objParam.m_objFile.Name);

                                    while (File.Exists(objParam.m_strTmpStoragePath + Path.DirectorySeparatorChar + strBaseName + i + extension))
                                    { i++; }
                                    strFilePath = objParam.m_strTmpStoragePath + Path.DirectorySeparatorChar + strBaseName + i + extension;
                                }
                                blnEFound = true;
                                break;
                            }

                            // An item of type Evidence sends a matching file into a subfolder
                            // named after that reader. The counter search here checks that
                            // subfolder, not the storage root.
                            if (!string.IsNullOrEmpty(strExt) && lstExtensions != null && lstExtensions.Contains(strExt.ToUpper()) && item.Ftype == FileType.Evidence)
                            {

                                // '/' is replaced by '_' so a reader name such as "Mail/PST"
                                // becomes the single folder name Mail_PST.
                                string spath = item.strReaderName.Replace('/', '_');

                                string folderpath = objParam.m_strTmpStoragePath + Path.DirectorySeparatorChar + spath;

                                // The subfolder is created on first use; later saves for the same
                                // reader reuse it.
                                if (!string.IsNullOrEmpty(folderpath) && !Directory.Exists(folderpath))
                                    Directory.CreateDirectory(folderpath);

                                strFilePath = objParam.m_strTmpStoragePath + Path.DirectorySeparatorChar + spath + Path.DirectorySeparatorChar + objParam.m_objFile.Name;

                                if (File.Exists(strFilePath))
                                {
                                    int i = 1;
                                    var extension = Path.GetExtension(objParam.m_objFile.Name);
                                    var strBaseName = Path.GetFileNameWithoutExtension(objParam.m_objFile.Name);

                                    while (File.Exists(folderpath + Path.DirectorySeparatorChar + strBaseName + i + extension))
                                    { i++; }
                                    strFilePath = folderpath + Path.DirectorySeparatorChar + strBaseName + i + extension;
                                }
                                blnEFound = true;
                                break;
                            }

                        }
                    }
                    // If the chosen path exists anyway, a GUID is appended to the base name:
                    // report.pst becomes report followed by the GUID and then .pst, in the same
                    // folder. When no rule matched, strFilePath is still empty and File.Exists
                    // returns false.
                    try
                    {
                        if (File.Exists(strFilePath))
                        {
                            string ext = Path.GetExtension(objParam.m_objFile.Name);
                            string filenm = Path.GetFileNameWithoutExtension(objParam.m_objFile.Name);
                            string folder = Path.GetDirectoryName(strFilePath);
                            string guidfname = System.Guid.NewGuid().ToString();
                            strFilePath = folder + Path.DirectorySeparatorChar + filenm + guidfname + ext;
                        }
                    }
                    catch (Exception ex)
                    {
                        // An error while building the GUID name is logged, and the path chosen
                        // before it is kept.
                        m_objHelper.LogError(ex);
                    }

                    // When no item matched, the file gets a fresh GUID as its name, keeping its
                    // original extension.
                    if (!blnEFound)
                    {
                        strFilePath = objParam.m_strTmpStoragePath + Path.DirectorySeparatorChar + System.Guid.NewGuid().ToString() + Path.GetExtension(objParam.m_objFile.Name);
                    }
                }

                else
                {
                    // Without reader details, names ending in .edb, .pst, .ost or .stm (compared
                    // case-insensitively) keep their names, with a counter on a clash. All other
                    // files get a GUID name.
                    if (!string.IsNullOrEmpty(objParam.m_objFile.Name) && (objParam.m_objFile.Name.EndsWith(".edb", StringComparison.OrdinalIgnoreCase) || objParam.m_objFile.Name.EndsWith(".pst", StringComparison.OrdinalIgnoreCase) || objParam.m_objFile.Name.EndsWith(".ost", StringComparison.OrdinalIgnoreCase) || objParam.m_objFile.Name.EndsWith(".stm", StringComparison.OrdinalIgnoreCase)))
                    {
                       
                        strFilePath = objParam.m_strTmpStoragePath + Path.DirectorySeparatorChar + objParam.m_objFile.Name;
                        if (File.Exists(strFilePath))
                        {
                            int i = 1;
                            var extension = Path.GetExtension(objParam.m_objFile.Name);
                            var filename = Path.GetFileNameWithoutExtension(objParam.m_objFile.Name);

                            while (File.Exists(objParam.m_strTmpStoragePath + Path.DirectorySeparatorChar + filename + i + extension))
                            { i++; }
                            strFilePath = objParam.m_strTmpStoragePath + Path.DirectorySeparatorChar + filename + i + extension;
                        }
                    }
                    else
                    {

                        strFilePath = objParam.m_strTmpStoragePath + Path.DirectorySeparatorChar + System.Guid.NewGuid().ToString() + Path.GetExtension(objParam.m_objFile.Name);
                    }
                }

                // Nothing is written over an existing file; in that case the method returns false
                // without reading anything.
                if (!File.Exists(strFilePath))
                {
                    //get buffer from chunck
                    if (objParam.m_objFile != null && objParam.m_objFile.Offsets != null && objParam.m_objFile.Offsets.Count > 0)
                    {
                        // Counters are reset for this file; lngwritten totals the bytes written
                        // over all runs.
                        lngwritten = 0;
                        lngDataRunSize = 0x1900000; //26214400 bytes
                        // Append mode on a path that was just checked to be absent creates the
                        // file.
                        fs = new FileStream(strFilePath, FileMode.Append, FileAccess.Write);

                        if (eGetBufferEvent != null)
                        {
                            long lngTotalExtractSize = 0;
                            int intIndex = 0;// offset index
                            // Sizes and Offsets are parallel lists: run i starts at Offsets[i], an
                            // absolute offset that already includes PartitionOffset, and is
                            // Sizes[i] bytes long. Without a buffer handler the file is created
                            // empty and still reported as saved.
                            foreach (long lngOffsetsize in objParam.m_objFile.Sizes)
                            {
                                lngTotalExtractSize = 0;
                                // The chunk size is reset for each run, because the last chunk of
                                // the previous run may have shrunk it.
                                lngDataRunSize = 0x1900000; //26214400 bytes
                                while (lngTotalExtractSize < lngOffsetsize)
                                {
                                    try
                                    {
                                        byte[] btBuffer = null;
                                        // The last chunk of a run is cut to what is left. A
                                        // 30,000,000-byte run is read as 26,214,400 bytes and then
                                        // 3,785,600 bytes.
                                        if (lngTotalExtractSize + lngDataRunSize > lngOffsetsize)
                                        {
                                            lngDataRunSize = lngOffsetsize - lngTotalExtractSize;
                                        }
                                        //read the chunk and write into file
                                        intReadBytesCount = eGetBufferEvent(out btBuffer, lngTotalExtractSize + objParam.m_objFile.Offsets[intIndex], lngDataRunSize);
                                        // A failed (-1) or empty read ends only the current run.
                                        // The outer loop goes on with the next run.
                                        if (-1 == intReadBytesCount || intReadBytesCount == 0)
                                        {
                                            break;
                                        }

                                        // The whole returned buffer is written, and the counters
                                        // advance by the count the handler reported.
                                        fs.Write(btBuffer, 0, btBuffer.Length);
                                        fs.Flush();
                                        lngwritten = lngwritten + intReadBytesCount;
                                        lngTotalExtractSize = lngTotalExtractSize + intReadBytesCount;
                                        btBuffer = null;

                                        // Reading of the current run stops once the output file
                                        // grows past SizeOnDisk, the cluster-rounded size
                                        // CalculateFileInfo set.
                                        if (fs.Length > objParam.m_objFile.SizeOnDisk)
                                        {
                                            break;
                                        }

                                    }
                                    catch
                                    {
                                        // An exception inside a chunk also ends only the current
                                        // run. The file written so far is kept, and the next run
                                        // starts.
                                        break;
                                    }
                                }
                                // Runs are taken in order, and intIndex pairs each size with its
                                // offset.
                                intIndex++;
                            }
                        }
                        // The stream is closed before the path is reported, so the file is
                        // complete on disk when the caller reads the path.
                        fs.Close();
                        fs = null;
                        // The saved path is reported back through the parameter object only on
                        // this path, together with true.
                        objParam.m_strSavedFilePath = strFilePath;
                        blnSuccess = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors in naming or copying are logged, and false is returned.
                m_objHelper.LogError(ex);
            }
            return blnSuccess;
        }

        /// <summary>
        /// Read the data based on file id from the offset passed.
        /// This function will read the data for the specified size from the specified
        /// offset of the file. If any exception occur the caller application needTO
        /// handle the same. This function raise the eGetBufferEvent event.
        /// FAT16 is little endian.
        /// </summary>
        /// <param name="p_objFileID">File ID</param>
        /// <param name="p_btBuffer">bytes of buffer read out parameter</param>
        /// <param name="p_lngOffset">Offset from which to read</param>
        /// <param name="p_intSize">Size of the data to be read from offset passed</param>
        /// <returns>if successful returns the bytes read othewise -1</returns>
        public int Read(FileID p_objFileID, out byte[] p_btBuffer, long p_lngOffset, int p_intSize)
        {
            // Reads p_intSize bytes at p_lngOffset within a file whose ID is the
            // partition-relative offset of its 32-byte directory entry. The entry gives the first
            // cluster and the file size, and the FAT chain is followed cluster by cluster. The
            // return value is the number of bytes copied, and only that many leading bytes of the
            // buffer are filled.
            int intBufferSize = 0;
            long lngFileId = 0;
            byte[] btBufferReadIn = null;
            int intReadObjectsCount = 0;
            MemoryStream ms = null;
            BinaryReader br = null;
            UInt16 startClusterHigh = 0;
            UInt16 startCluster = 0;
            UInt32 lngClusterNumber = 0;
            int intBufferDataRunSize = 0;
            byte[] btTempBuffer = null;
            p_btBuffer = null;
          
            try
            {
                // FileNodeNumber is the partition-relative offset of the file's directory entry,
                // as the six-argument CalculateFileInfo sets it.
                lngFileId = p_objFileID.FileNodeNumber;

                // The entry is read again from the source on every call; nothing the scan stored
                // about the file is used.
                if (eGetBufferEvent != null)
                    intReadObjectsCount = eGetBufferEvent(out btBufferReadIn, lngFileId + PartitionOffset, 32);

                //Fill in memory streams
                if (intReadObjectsCount > 0)
                {
                    ms = new MemoryStream(btBufferReadIn);
                    br = new BinaryReader(ms);

                    //Read the high word of the start cluster at offset 20
                    ms.Position = 20;
                    startClusterHigh = br.ReadUInt16();

                    //skip 4 bytes, reading skip unused bytes
                    ms.Position += 4;
                    // 20, plus the 2 bytes just read, plus 4 skipped, puts the reader at offset
                    // 26, the low word of the first cluster.
                    startCluster = br.ReadUInt16();
                    // The two words form the cluster number: high 0x0001 and low 0x0003 give
                    // 0x00010003, cluster 65539.
                    lngClusterNumber = ((UInt32)startClusterHigh << 16) | startCluster;
                    // Nothing is read past the file's size, at offset 28 of its entry.
                    long lngEnd = Math.Min(p_lngOffset + p_intSize, br.ReadUInt32());

                    // Follow the cluster chain; each cluster gives the part of the request it holds.
                    p_btBuffer = new byte[p_intSize];
                    // lngClusterStart is the file offset where the current cluster begins. Example
                    // with 2048-byte clusters, a 5000-byte file and a request of 4096 bytes at
                    // 3000: lngEnd = 5000; the first cluster (0–2047) is stepped over, the second
                    // copies 1096 bytes from in-cluster offset 952, and the third copies 904, so
                    // 2000 is returned.
                    for (long lngClusterStart = 0; lngClusterNumber != 0 && p_lngOffset + intBufferSize < lngEnd; lngClusterStart += BytesPerCluster)
                    {
                        long lngWanted = p_lngOffset + intBufferSize;
                        // Clusters lying wholly before the wanted position are only stepped over;
                        // nothing is read from them.
                        if (lngWanted < lngClusterStart + BytesPerCluster)
                        {
                            int intInCluster = (int)(lngWanted - lngClusterStart);
                            intBufferDataRunSize = (int)Math.Min(BytesPerCluster - intInCluster, lngEnd - lngWanted);
                            if (eGetBufferEvent != null)
                                intReadObjectsCount = eGetBufferEvent(out btTempBuffer, GetClusterOffset(lngClusterNumber) + intInCluster + PartitionOffset, intBufferDataRunSize);
                            // If the handler returns fewer bytes than requested, Array.Copy
                            // throws, and the catch keeps the count copied so far.
                            Array.Copy(btTempBuffer, 0, p_btBuffer, intBufferSize, intBufferDataRunSize);
                            intBufferSize += intBufferDataRunSize;
                        }
                        // The next cluster is looked up only while bytes remain, so no FAT read
                        // happens after the last needed cluster. An end-of-chain mark or a failed
                        // lookup gives 0 and ends the loop.
                        if (p_lngOffset + intBufferSize < lngEnd)
                            lngClusterNumber = CalculateNextClusterNumberFromFAT(ref lngClusterNumber);
                    }
                }
            }
            catch (Exception ex)
            {
                m_objHelper.LogError(ex);
            }
            finally
            {
                // The streams over the entry buffer are closed here whether or not reading
                // succeeded.
                btBufferReadIn = null;
                btTempBuffer = null;
                if (br != null)
                {
                    br.Close();
                    br = null;
                }
                if (ms != null)
                {
                    ms.Close();
                    ms = null;
                }
            }
            return intBufferSize;
        }

        /// <summary>
        /// This function returns back the metadata of the partition, partition info.
        /// FAT16 is little endian.
        /// </summary>
        /// <param name="p_btBootSector">bootsector data of FAT16 partition</param>
        /// <param name="p_lngRelativeOffset">relative partition offset to actual disk</param>
        /// <returns>returns PartitionInfo, partition meta data</returns>
        public PartitionInfo GetPartitionInfo(byte[] p_btBootSector, long p_lngRelativeOffset)
        {
            // Works only on the given bytes and offset; no reader state is read or changed.
            PartitionInfo retPartitionInfo = null;
            MemoryStream ms = null;
            BinaryReader br = null;
            UInt32 TotalSectors = 0;
            //Parse the fields from the boot sector
            ms = new MemoryStream(p_btBootSector);
            br = new BinaryReader(ms);
            retPartitionInfo = new PartitionInfo();
            // FAT32 has no fixed root area: its root entry count at 17 is 0.
            retPartitionInfo.FileSystemType = BitConverter.ToInt16(p_btBootSector, 17) == 0 ? FileSystemType.FAT32 : FileSystemType.FAT16;
            // The label is always the fixed text Partition0.
            retPartitionInfo.PartitionLabel = "Partition0";
            // Small volumes keep their sector count in the 16-bit field at 19, others at 32.
            ms.Position = 19;
            TotalSectors = br.ReadUInt16();
            if (TotalSectors == 0)
            {
                ms.Position = 32;
                TotalSectors = br.ReadUInt32();
            }
            // TotalSpace is the sector count times the bytes per sector at offset 11: 2,000,000
            // sectors of 512 bytes give 1,024,000,000. The long cast makes the product 64-bit.
            retPartitionInfo.TotalSpace = TotalSectors * (long)BitConverter.ToUInt16(p_btBootSector, 11);            
            retPartitionInfo.Offset = p_lngRelativeOffset;
            return retPartitionInfo;
        }

        public bool FormattedScan(FSReaderScanParams p_objScanParams)
        {
            // Returns false for any input without reading the partition.
            bool blnSuccess = false;
            return blnSuccess;
        }

        public void GetAllFiles()
        {
             // Raises eFileFoundEvent again for files already stored in FileIDToFileObjMap,
             // applying ScanFilter again. It reads nothing from the source, so a scan or
             // DeSerialize must come first.
             SysFile objFile = null;

             string strExt = null;
            

            if (FileIDToFileObjMap != null)
            {
                foreach (string strFileID in FileIDToFileObjMap.Keys)
                {
                    objFile = (SysFile)FileIDToFileObjMap[strFileID];
                    if (objFile != null)
                    {
                        // The extension is taken from the last dot, so "a.b.pst" gives ".pst".
                        // Names without a dot give null and are skipped even when ScanFilter.ALL
                        // is set.
                        strExt = objFile.Name.Contains(".") ? objFile.Name.Substring(objFile.Name.LastIndexOf(".")) : null;
                        if (!string.IsNullOrEmpty(strExt))
                        {
                            
                            if (ScanFilter.ALL)
                            {
                                //call delegate
                                if (eFileFoundEvent != null)                                    
                                        eFileFoundEvent(objFile);
                                
                                
                            }

                            else if (((ScanFilter.EDB && strExt.Equals(".edb", StringComparison.OrdinalIgnoreCase)) || (ScanFilter.OST && strExt.Equals(".ost", StringComparison.OrdinalIgnoreCase)) || (ScanFilter.PST && strExt.Equals(".pst", StringComparison.OrdinalIgnoreCase)) || (ScanFilter.BAT && strExt.Equals(".bat", StringComparison.OrdinalIgnoreCase)) || (ScanFilter.DBX && strExt.Equals(".dbx", StringComparison.OrdinalIgnoreCase)) || (ScanFilter.EML && strExt.Equals(".eml", StringComparison.OrdinalIgnoreCase)) || (ScanFilter.MSG && strExt.Equals(".msg", StringComparison.OrdinalIgnoreCase)) || (ScanFilter.NSF && strExt.Equals(".nsf", StringComparison.OrdinalIgnoreCase)) || (ScanFilter.OLM && strExt.Equals(".olm", StringComparison.OrdinalIgnoreCase))))
                            {
                                //call delegate
                                if (eFileFoundEvent != null)
                                    eFileFoundEvent(objFile);
                            }
                        }
                    }

                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// AddFileInCollection in file dictionary as well in parent directory dictionary
        /// </summary>
        /// <param name="p_objGenericFileObj"></param>
        /// <param name="p_objList"></param>
        /// <returns></returns>
        private List<object> AddFileInCollection(object p_objGenericFileObj, List<object> p_objList)
        {
            // Stores a SysFile or EDBFile in FileIDToFileObjMap and appends it to the child list
            // of each of its parent folder IDs; other object types are ignored. p_objList is the
            // list used for a parent that has none yet, and the method returns the last list it
            // touched.
            EDBFile objEdbFile = null;
            SysFile objFile = null;

            if (p_objGenericFileObj == null || p_objList == null)
                return p_objList;

            if (FileIDToFileObjMap == null)
                FileIDToFileObjMap = new Dictionary<string, object>();
            
            // GetType() compares exact types, so each object goes down at most one of the two
            // branches.
            if (p_objGenericFileObj.GetType() == typeof(SysFile))
            {
                objFile = (SysFile)p_objGenericFileObj;
                // Only the ID map is guarded against duplicates. Adding the same file a second
                // time still appends it to its parent's list again.
                if (!(FileIDToFileObjMap.ContainsKey(objFile.FileID.FileNodeNumber.ToString())))
                    FileIDToFileObjMap.Add(objFile.FileID.FileNodeNumber.ToString(), objFile);

                if (objFile.ParentFolderIDs != null)
                {
                    for (int intIndex = 0; intIndex < objFile.ParentFolderIDs.Count; intIndex++)
                    {
                        if (FolderToSubObjectsMap.ContainsKey(objFile.ParentFolderIDs[intIndex].FolderNodeNumber))
                        {
                            // An existing list is extended in place; storing it back under the
                            // same key changes nothing.
                            p_objList = FolderToSubObjectsMap[objFile.ParentFolderIDs[intIndex].FolderNodeNumber];
                            p_objList.Add(objFile);
                            FolderToSubObjectsMap[objFile.ParentFolderIDs[intIndex].FolderNodeNumber] = p_objList;
                        }
                        else
                        {
                            p_objList.Add(objFile);
                            FolderToSubObjectsMap.Add(objFile.ParentFolderIDs[intIndex].FolderNodeNumber, p_objList);
                        }
                    }
                }
            }
            else if (p_objGenericFileObj.GetType() == typeof(EDBFile))
            {
                objEdbFile = (EDBFile)p_objGenericFileObj;
                if (!(FileIDToFileObjMap.ContainsKey(objEdbFile.FileID.FileNodeNumber.ToString())))
                    FileIDToFileObjMap.Add(objEdbFile.FileID.FileNodeNumber.ToString(), objEdbFile);

                if (objEdbFile.ParentFolderIDs != null)
                {
                    for (int intIndex = 0; intIndex < objEdbFile.ParentFolderIDs.Count; intIndex++)
                    {
                        if (FolderToSubObjectsMap.ContainsKey(objEdbFile.ParentFolderIDs[intIndex].FolderNodeNumber))
                        {
                            p_objList = FolderToSubObjectsMap[objEdbFile.ParentFolderIDs[intIndex].FolderNodeNumber];
                            p_objList.Add(objEdbFile);
                            FolderToSubObjectsMap[objEdbFile.ParentFolderIDs[intIndex].FolderNodeNumber] = p_objList;
                        }
                        else
                        {
                            p_objList.Add(objEdbFile);
                            FolderToSubObjectsMap.Add(objEdbFile.ParentFolderIDs[intIndex].FolderNodeNumber, p_objList);
                        }
                    }
                }
            }
            return p_objList;
        }

        /// <summary>
        /// searches for cluster entry in FAT table doesnt return actual Entry, instead it has to be mutiplied 
        /// by 16 to arrive 
        /// </summary>
        /// <param name="p_FATEntryBuffer">byte an[] which represents the FAT entry in the first Partition,It is passed by reference</param>
        /// <param name="p_uiStartIndexForClusterNumber">An index which represents the starting Sector of Root Dir</param>
        /// <param name="p_iCLUSTERSIZE">It is nothig but the size of Cluster</param>
        /// <returns></returns>
        private bool ReadClusterEntryFromFATTable(out byte[] p_FATEntryBuffer,
                                                  ref uint p_uiStartIndexForClusterNumber,
                                                  int p_iCLUSTERSIZE)
        {
            // Reads p_iCLUSTERSIZE bytes (the size of one FAT entry) at the given byte index into
            // the first FAT. The caller has already multiplied the cluster number by the entry
            // size. In the example FAT16 layout, cluster 5 gives index 10, read at 4 × 512 + 10 =
            // 2058 plus PartitionOffset.
            long lngFATOffset = 0;
            int IntBytesToRead = 0;
            bool blnSUCCESS = false;

            p_FATEntryBuffer = null;

            try
            {
                lngFATOffset = ((long)NoOfReservedSectors * (long)BytesPerSector);
                IntBytesToRead = SectorsPerFAT;
                lngFATOffset += p_uiStartIndexForClusterNumber;
            }
            catch (Exception ex)
            {
                m_objHelper.LogError(ex);
            }

            if (eGetBufferEvent != null)
            {
                // Any nonzero count from the handler, including -1, counts as success, and 0
                // counts as failure. Without a handler the result is false.
                if (Convert.ToBoolean(eGetBufferEvent(out p_FATEntryBuffer, lngFATOffset + PartitionOffset, p_iCLUSTERSIZE)))
                {
                    blnSUCCESS = true;
                }

                else
                {
                    blnSUCCESS = false;
                }
            }
            return blnSUCCESS;
        }

        /// <summary>
        /// calucaltes next cluster and also clarifies back if it is last
        /// </summary>
        /// <param name="p_startClusterNumber">starting cluster number from which next cluster needs to be found out</param>
        /// <returns></returns>
        private UInt32 CalculateNextClusterNumberFromFAT(ref UInt32 p_startClusterNumber)
        {
            // Returns the FAT entry for the given cluster, which is the next cluster of its chain,
            // or 0 when the chain ends or the entry cannot be read. p_startClusterNumber is not
            // changed despite being passed by ref.
            byte[] FATEntryClusterNo = null;
            // FAT32 entries take 4 bytes, FAT16 entries 2.
            bool blnIsFAT32 = RootDirSectors == 0;
            // Byte index into the FAT: cluster 5 is at 10 on FAT16 and at 20 on FAT32.
            UInt32 uint32ClusterNo = p_startClusterNumber * (blnIsFAT32 ? 4u : 2u);
            byte[] btClsterNumber = new byte[blnIsFAT32 ? 4 : 2];

            int iCLUSTERSIZE = btClsterNumber.Length;
            UInt32 clusterNumber = 0;

            try
            {
                if (ReadClusterEntryFromFATTable(out FATEntryClusterNo, ref uint32ClusterNo, iCLUSTERSIZE))
                {
                    // FAT32 entries keep only their low 28 bits; the top 4 bits are masked off
                    // before the end-of-chain test.
                    clusterNumber = blnIsFAT32 ? BitConverter.ToUInt32(FATEntryClusterNo, 0) & 0x0FFFFFFF : BitConverter.ToUInt16(FATEntryClusterNo, 0);
                    // An end-of-chain mark gives 0.
                    if (clusterNumber >= (blnIsFAT32 ? 0x0FFFFFF8 : 0xFFF8))
                        clusterNumber = 0x0;
                }
                else
                {
                    // A failed read also returns 0, so callers treat it the same as the end of the
                    // chain.
                    m_objHelper.LogDebug("Error In CalCulateNextClusterNumberFromFAT");
                }
            }
            catch (Exception ex)
            {
                m_objHelper.LogError(ex);
            }
            return clusterNumber;
        }

        /// <summary>
        /// This method is used to read each info of node and call to update status
        /// if folder call recurssive call to read another dir
        /// have to do error checking
        /// </summary>
        /// <param name="p_lngOffset">p_lngOffset</param>
        /// <param name="p_lngOffsetForRootDirectory">p_lngOffsetForRootDirectory</param>
        /// <param name="p_uintStartClusterNumber">p_uintStartClusterNumber</param>
        /// <param name="p_lngOldParentID">p_lngOldParentID</param>
        /// <returns>bool, tru if successful in reading specified folder.</returns>
        private bool ReadNode(long p_lngOffset, long p_lngOffsetForRootDirectory, ref UInt32 p_uintStartClusterNumber, long p_lngOldParentID)
        {
            // Reads one directory: the fixed FAT16 root area in one piece, or the first cluster of
            // any other directory. Its 32-byte entries are walked in order. Long-name pieces
            // accumulate until the short entry they belong to. Folders are stored, reported and
            // queued, and files are built, filtered and reported. At the cluster end the
            // continuation overload reads the next cluster and receives the pending long name.
            // p_uintStartClusterNumber serves as the files' parent cluster until a '.' entry gives
            // the real one.
            bool retValue = false;
            GCHandle gcHandle;
            FAT16CommonStructures.FATShortEntry objShortFileEntry;
            FAT16CommonStructures.FATLongEntry objLongFileEntry;
            IntPtr bufferPointer;

            int intEntryStart = 0;
            int intReadSize = 0;
            byte[] btDirectoryBuffer = null;

            SysFile objFile = null;
            EDBFile objEdbFile = null;
            SysFolder objFolder = null;
            FAT16CommonStructures.FAT16FolderID objFolderID = null;
            bool blnHasLongFileEntry = false;
            string strLongFileName = null;
            string strFileName = null;
            int intClusterNo = 0;

            try
            {
                // Without a buffer handler nothing can be read, and the directory is reported as
                // not read.
                if (eGetBufferEvent == null) return retValue;

                // The parent ID defaults to the sector where this directory starts, the same key
                // its own folder received, for example 286720 / 512 = 560.
                if (p_lngOldParentID == 0)
                    p_lngOldParentID = p_lngOffset / BytesPerSector;

                // The fixed FAT16 root area is read whole; it has no cluster chain.
                bool blnIsFixedRoot = p_lngOffset == RootDirOffset && RootDirSectors > 0;
                // Example root area: 32 sectors × 512 bytes = 16384 bytes, holding 512 entries,
                // read in one call. Any other directory, including a FAT32 root, reads one
                // cluster.
                intReadSize = eGetBufferEvent(out btDirectoryBuffer, (p_lngOffset + PartitionOffset), blnIsFixedRoot ? RootDirSectors * BytesPerSector : BytesPerCluster);

                //if buffer is empty
                if (btDirectoryBuffer == null) return retValue;
                //if size of the buffer is zero
                if (btDirectoryBuffer.Length == 0) return retValue;

                // Taken together, the bit tests reject the buffer only when byte 11, the first
                // entry's attribute byte, is 0. An empty directory therefore ends here and the
                // method returns false.
                if ((btDirectoryBuffer[11] & 0x01) != 0x01 && (btDirectoryBuffer[11] & 0x02) != 0x02 && (btDirectoryBuffer[11] & 0x04) != 0x04 && (btDirectoryBuffer[11] & 0x08) != 0x08 && (btDirectoryBuffer[11] & 0x10) != 0x10 && (btDirectoryBuffer[11] & 0x20) != 0x20 && (btDirectoryBuffer[11] & 0x40) != 0x40 && (btDirectoryBuffer[11] & 0x80) != 0x80 && ((btDirectoryBuffer[11] & 0x0F) != 0x0F) && ((btDirectoryBuffer[11] & 0x12) != 0x12))
                    return retValue;

                // 0xFF at byte 11 also rejects the whole buffer.
                if (btDirectoryBuffer[11] == 0xFF)
                {
                    return retValue;
                }

                // intReadSize is the count the handler reported, so a short read shortens the
                // walk.
                while (intEntryStart < intReadSize)
                {
                    //if call to cancel the scan
                    if (m_objAppVar.m_blStopScan)
                    {
                        // The stop request is consumed here. The flag resets and the queue
                        // empties, so ProcessChildNodes finds nothing left, and true is returned
                        // as if the directory were complete.
                        m_objAppVar.m_blStopScan = false;
                        SubDirectories.Clear();
                        return true;
                    }

                    objFolder = null;
                    objFile = null;
                    // Marshal.Copy writes the current entry over the first 32 bytes of the same
                    // pinned buffer, and the structure is read from there. Those bytes held an
                    // entry that was already processed.
                    gcHandle = GCHandle.Alloc(btDirectoryBuffer, GCHandleType.Pinned);
                    objShortFileEntry = new FAT16CommonStructures.FATShortEntry();

                    bufferPointer = gcHandle.AddrOfPinnedObject();

                    Marshal.Copy(btDirectoryBuffer, intEntryStart, bufferPointer, 32); //Copy 32 bytes from btDirectoryBuffer + intEntryStart 
                    //Get It in a structure
                    objShortFileEntry = (FAT16CommonStructures.FATShortEntry)Marshal.PtrToStructure(bufferPointer, typeof(FAT16CommonStructures.FATShortEntry));

                    gcHandle.Free();

                    // An entry whose attribute, both cluster words and size are all zero is taken
                    // as the end of the directory; entries after it are not read.
                    if (objShortFileEntry.FileAttributes == 0 && objShortFileEntry.Location == 0 && objShortFileEntry.HighBit[0] == 0 && objShortFileEntry.HighBit[1] == 0 && objShortFileEntry.SizeOfFile == 0)
                    {
                        break;
                    }

                    // '.' names this directory itself. Its cluster word is the directory's own
                    // first cluster, which becomes the parent cluster for the files that follow
                    // and the starting point of the chain at the cluster end.
                    if (objShortFileEntry.FileName[0] == '.' && objShortFileEntry.FileName[1] != '.')
                    {
                        // The '.' folder object is never kept, because AddObjectInCollection skips
                        // folders named "."; it is built only so its cluster number can be read.
                        if (CalculateFolderInfo(out objFolder, intEntryStart + 32, (int)p_lngOffsetForRootDirectory, objShortFileEntry, ".", intClusterNo))
                            AddObjectInCollection(objFolder);
                        //reset the long name to resolve orphan folder issue
                        strLongFileName = string.Empty;
                        //seraching the current clusternumber in the folder entry
                        objFolderID = (FAT16CommonStructures.FAT16FolderID)objFolder.FolderID;
                        intClusterNo = objFolderID.ClusterNo;

                        intEntryStart += 32;
                    }
                    else if (objShortFileEntry.FileName[0] == '.' && objShortFileEntry.FileName[1] == '.')
                    {
                        // '..' is skipped; the parent is already known from p_lngOldParentID.
                        intEntryStart += 32;
                    }
                    else
                    {
                        // Volume label: attribute bit 0x08 set, on an entry that is not a
                        // long-name entry (0x0F).
                        if ((objShortFileEntry.FileAttributes & 0x08) == 0x08 && !(objShortFileEntry.FileAttributes == 0xF))
                        {
                            //It Is A Volume Label Attribute ,So Ignore it                             
                            objFolder = new SysFolder();
                            objFolderID = new FAT16CommonStructures.FAT16FolderID();
                            objFolder.Name = ".";
                            if (objShortFileEntry.CreateDate > 0)
                            {
                                objFolder.Created = DateTime.FromFileTime(objShortFileEntry.CreateDate);
                            }
                            if (objShortFileEntry.LastAccessDate > 0)
                            {
                                objFolder.LastAccess = DateTime.FromFileTime(objShortFileEntry.LastAccessDate);
                            }
                            if (objShortFileEntry.ModifyDate > 0)
                            {
                                objFolder.Modified = DateTime.FromFileTime(objShortFileEntry.ModifyDate);
                            }
                            // CalculateFolderInfo replaces objFolder through its out parameter, so
                            // the dates set above are not kept. In this overload the label is
                            // neither stored nor reported.
                            if (CalculateFolderInfo(out objFolder, intEntryStart + 32, (int)p_lngOffsetForRootDirectory, objShortFileEntry, ".", intClusterNo))
                            {
                            }
                        }

                        else if ((objShortFileEntry.FileAttributes & 0x10) == 0x10)
                        {
                            //It is a folder,handle it using SysFolder class
                            //if blnHasLongFileEntry is true, folder name will be saved in strLongFileName

                            if (blnHasLongFileEntry)
                            {
                                //Long file name
                                strFileName = string.Empty;
                                // A pending long name wins. If the long-name run produced nothing,
                                // the short name is used with no dot between name and extension.
                                if (!string.IsNullOrEmpty(strLongFileName))
                                {
                                    strFileName = strFileName.Trim();
                                    strFileName = strLongFileName;
                                }
                                else
                                {
                                    strFileName = Encoding.ASCII.GetString(StringToByteArray(BitConverter.ToString(objShortFileEntry.FileName, 0, 8).Replace("-", "")));
                                    strFileName = strFileName.Trim();
                                    strFileName += Encoding.ASCII.GetString(StringToByteArray(BitConverter.ToString(objShortFileEntry.FileExtension, 0, 3).Replace("-", "")));
                                }
                                strLongFileName = "";
                                // Cleared so a later entry without its own long-name run does not
                                // inherit this name.
                                blnHasLongFileEntry = false;
                            }
                            else
                            {
                                //is entry has file extension
                                if (!(objShortFileEntry.FileExtension[0] == ' ' && objShortFileEntry.FileExtension[1] == ' ') || (objShortFileEntry.FileExtension[2] != ' '))
                                {
                                    strFileName = Encoding.ASCII.GetString(StringToByteArray(BitConverter.ToString(objShortFileEntry.FileName, 0, 8).Replace("-", "")));
                                    
                                    strFileName = strFileName.Trim();
                                    strFileName += ".";
                                    strFileName += Encoding.ASCII.GetString(StringToByteArray(BitConverter.ToString(objShortFileEntry.FileExtension, 0, 3).Replace("-", "")));
                                    strLongFileName = strFileName;
                                }
                                else
                                {
                                    // Blank extension: "DOCS    " trimmed plus "   " gives "DOCS
                                    // ", and RemoveInvalidChars in CalculateFolderInfo trims that
                                    // to "DOCS".
                                    strFileName = Encoding.ASCII.GetString(StringToByteArray(BitConverter.ToString(objShortFileEntry.FileName, 0, 8).Replace("-", "")));
                                    strFileName = strFileName.Trim();
                                    strFileName += Encoding.ASCII.GetString(StringToByteArray(BitConverter.ToString(objShortFileEntry.FileExtension, 0, 3).Replace("-", "")));
                                }
                            }
                            // The node number becomes the sector of the folder's first cluster,
                            // and the parent becomes p_lngOldParentID, this directory's sector, so
                            // the child-list keys match what ProcessChildNodes and
                            // GetFolderObjects use. Folders whose name starts with 0xE5 are marked
                            // deleted and are stored but not queued, so their contents are not
                            // read.
                            if (CalculateFolderInfo(out objFolder, (int)(p_lngOffsetForRootDirectory + intEntryStart + 32), (int)p_lngOffsetForRootDirectory, objShortFileEntry, strFileName, p_lngOldParentID))
                            {
                                // Cleared after a stored folder so that a NAME.EXT kept above does
                                // not carry over to the next entry.
                                strLongFileName = string.Empty;
                                AddObjectInCollection(objFolder);
                                //call delegate
                                try
                                {
                                    // An exception from a handler is swallowed here, so the walk
                                    // continues with the next entry.
                                    if (eFolderFoundEvent != null)
                                        eFolderFoundEvent(objFolder);
                                }
                                catch (Exception)
                                {
                                }
                            }
                            //if folder is present entery is not marked as deleted, enque it for further recursive calls
                            if (!objFolder.Deleted)
                                SubDirectories.Enqueue(objFolder);
                        }

                        else if ((((objShortFileEntry.FileAttributes & 0x01) == 0x01) || ((objShortFileEntry.FileAttributes & 0x02) == 0x02) || ((objShortFileEntry.FileAttributes & 0x04) == 0x04) || ((objShortFileEntry.FileAttributes & 0x20) == 0x20)) &&
                                 ((objShortFileEntry.FileAttributes & 0x08) != 0x08) &&
                                 ((objShortFileEntry.FileAttributes & 0x10) != 0x10) &&
                                 (!(objShortFileEntry.FileAttributes == 0x0F)))
                        {
                            //It is a File Node,Handle it Appropriately                            
                            if (blnHasLongFileEntry)
                            {
                                //Long file name
                                strFileName = string.Empty;
                                // An entry counts as a file only if it has read-only, hidden,
                                // system or archive set and is not a label, folder or long-name
                                // entry. A named entry whose attribute byte is 0 matches no branch
                                // and is passed over.
                                if (!string.IsNullOrEmpty(strLongFileName))
                                {
                                    strFileName = strFileName.Trim();
                                    strFileName = strLongFileName;
                                }
                                else
                                {
                                    // Without a usable long name, a file gets NAME.EXT, with the
                                    // dot always added.
                                    strFileName = Encoding.ASCII.GetString(StringToByteArray(BitConverter.ToString(objShortFileEntry.FileName, 0, 8).Replace("-", "")));
                                    strFileName = strFileName.Trim();
                                    strFileName += ".";
                                    strFileName += Encoding.ASCII.GetString(StringToByteArray(BitConverter.ToString(objShortFileEntry.FileExtension, 0, 3).Replace("-", "")));
                                }
                                // Both are reset after use, because the long name belongs to this
                                // entry only.
                                strLongFileName = "";
                                blnHasLongFileEntry = false;
                            }
                            else
                            {
                                //InShortFileName
                                strFileName = Encoding.ASCII.GetString(StringToByteArray(BitConverter.ToString(objShortFileEntry.FileName, 0, 8).Replace("-", "")));
                                strFileName = strFileName.Trim();
                                strFileName += ".";
                                strFileName += Encoding.ASCII.GetString(StringToByteArray(BitConverter.ToString(objShortFileEntry.FileExtension, 0, 3).Replace("-", "")));

                            }
                            // A blank extension leaves a trailing dot: "MAKEFILE" + "." + "   "
                            // trims to "MAKEFILE.".
                            strFileName = strFileName.Trim();

                            // Before any '.' entry has been seen, as in the root, the caller's
                            // start cluster stands in as the parent cluster. Once set, it stays
                            // for the rest of this directory.
                            if (intClusterNo == 0)
                                intClusterNo = (int)p_uintStartClusterNumber;

                            // The file ID becomes p_lngOffset + intEntryStart, the
                            // partition-relative offset of this entry, which Read later uses to
                            // re-read the entry. The parent folder ID is the sector where
                            // intClusterNo starts.
                            if (CalculateFileInfo(out objFile, objShortFileEntry, p_lngOffsetForRootDirectory, p_lngOffset + intEntryStart, strFileName, intClusterNo))
                            {
                                // Cleared after the file is built, whatever the filter decides
                                // next.
                                strLongFileName = string.Empty;
                                if (objFile != null)
                                {

                                    // Without ScanFilter.ALL, only files whose last extension
                                    // matches an enabled flag are stored and reported; the others
                                    // are built and then dropped.
                                    if (!ScanFilter.ALL)
                                    {
                                        string strExt = null;
                                        if (!string.IsNullOrEmpty(objFile.Name) && objFile.Name.Contains("."))
                                        {
                                            strExt = objFile.Name.Substring(objFile.Name.LastIndexOf("."));

                                            if (!string.IsNullOrEmpty(strExt))
                                            {
                                                if ((ScanFilter.EDB && strExt.Equals(".edb", StringComparison.OrdinalIgnoreCase)) || (ScanFilter.OST && strExt.Equals(".ost", StringComparison.OrdinalIgnoreCase)) || (ScanFilter.PST && strExt.Equals(".pst", StringComparison.OrdinalIgnoreCase)) || (ScanFilter.BAT && strExt.Equals(".bat", StringComparison.OrdinalIgnoreCase)) || (ScanFilter.DBX && strExt.Equals(".dbx", StringComparison.OrdinalIgnoreCase)) || (ScanFilter.EML && strExt.Equals(".eml", StringComparison.OrdinalIgnoreCase)) || (ScanFilter.MSG && strExt.Equals(".msg", StringComparison.OrdinalIgnoreCase)) || (ScanFilter.NSF && strExt.Equals(".nsf", StringComparison.OrdinalIgnoreCase)) || (ScanFilter.OLM && strExt.Equals(".olm", StringComparison.OrdinalIgnoreCase)))
                                                {
                                                    // .edb files are wrapped in EDBFile before they are
                                                    // stored and reported, in both filter branches.
                                                    if (strExt.EndsWith("edb", StringComparison.OrdinalIgnoreCase))
                                                    {
                                                        objEdbFile = new EDBFile(objFile);
                                                        AddObjectInCollection(objEdbFile);

                                                        //call delegate
                                                        if (eFileFoundEvent != null)
                                                            eFileFoundEvent(objEdbFile);
                                                    }
                                                    else
                                                    {
                                                        AddObjectInCollection(objFile);
                                                        //call delegate
                                                        if (eFileFoundEvent != null)
                                                            eFileFoundEvent(objFile);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // With ScanFilter.ALL every file is stored and reported,
                                        // with the same .edb wrapping.
                                        if (objFile.Name.EndsWith("edb", StringComparison.OrdinalIgnoreCase))
                                        {
                                            objEdbFile = new EDBFile(objFile);
                                            AddObjectInCollection(objEdbFile);

                                            //call delegate
                                            if (eFileFoundEvent != null)
                                                eFileFoundEvent(objEdbFile);
                                        }
                                        else
                                        {
                                            AddObjectInCollection(objFile);
                                            //call delegate
                                            if (eFileFoundEvent != null)
                                                eFileFoundEvent(objFile);
                                        }
                                    }
                                }
                            }
                        }
                        else if ((objShortFileEntry.FileAttributes == 0x0F))
                        {
                            //Its The Long Entry.Copy into A Long Entry Object    
                            gcHandle = GCHandle.Alloc(btDirectoryBuffer, GCHandleType.Pinned);
                            // A long-name entry is copied into its own structure the same way as a
                            // short entry, from the same entry offset.
                            bufferPointer = gcHandle.AddrOfPinnedObject();
                            objLongFileEntry = new FAT16CommonStructures.FATLongEntry();
                            Marshal.Copy(btDirectoryBuffer, intEntryStart, bufferPointer, 32);
                            objLongFileEntry = (FAT16CommonStructures.FATLongEntry)Marshal.PtrToStructure(bufferPointer, typeof(FAT16CommonStructures.FATLongEntry));
                            gcHandle.Free();
                            // Marks that the next folder or file entry takes its name from
                            // strLongFileName.
                            blnHasLongFileEntry = true;
                            // BitConverter.ToString yields hex such as "41-00-42-00". With the
                            // dashes removed, the three pieces can be cut at the padding and
                            // joined as text before they are decoded.
                            string strFirstPart = BitConverter.ToString(objLongFileEntry.FileNameFirstPart).Replace("-", string.Empty);
                            string strSecondPart = BitConverter.ToString(objLongFileEntry.FileNameSecondPart).Replace("-", string.Empty);
                            string strThirdPart = BitConverter.ToString(objLongFileEntry.FileNameThirdPart).Replace("-", string.Empty);
                            //cut the padding at the end of each part
                            if (strFirstPart.EndsWith("ffff", StringComparison.OrdinalIgnoreCase))
                                strFirstPart = strFirstPart.Substring(0, strFirstPart.IndexOf("FFFF"));
                            if (strSecondPart.EndsWith("ffff", StringComparison.OrdinalIgnoreCase))
                                strSecondPart = strSecondPart.Substring(0, strSecondPart.IndexOf("FFFF"));
                            if (strThirdPart.EndsWith("ffff", StringComparison.OrdinalIgnoreCase))
                                strThirdPart = strThirdPart.Substring(0, strThirdPart.IndexOf("FFFF"));
                            // Encoding.Unicode decodes the bytes as little-endian UTF-16, and the
                            // \0 terminator is dropped.
                            string strTmp =
                                    Encoding.Unicode.GetString
                                    (StringToByteArray
                                    (strFirstPart + strSecondPart + strThirdPart)).Replace("\0", string.Empty);
                            
                            // Long-name entries are stored last piece first, directly before their
                            // short entry, so each new piece is prepended. For "Quarterly
                            // report.pst" the entry read first holds "ort.pst" and the next holds
                            // "Quarterly rep", which rebuilds the whole name.
                            strLongFileName = strTmp + strLongFileName;
                            strTmp = null;
                        }
                        // Every branch except '.' and '..' advances here and is followed by the
                        // cluster-end check; those two advance on their own and skip the check.
                        intEntryStart += 32;

                        // At the end of a cluster, but never in the fixed root area, the directory
                        // continues in the FAT successor of intClusterNo. The continuation
                        // overload receives the pending long-name pieces and this call's parent
                        // ID. Afterwards this loop ends, because intEntryStart is past
                        // intReadSize.
                        if (intEntryStart >= intReadSize && !blnIsFixedRoot)
                        {
                            // The continuation's ref parameter receives a copy, so intClusterNo
                            // here is never altered by it.
                            UInt32 uiTmpStartCluster = (UInt32)intClusterNo;
                            UInt32 uiNextCluster = CalculateNextClusterNumberFromFAT(ref uiTmpStartCluster);
                            Int64 lngTmpOffset = GetClusterOffset(uiNextCluster);
                            // Set before the nested read, so CalculateFolderInfo in that call uses
                            // the parent ID exactly as given.
                            DataExceedInNextCluster = true;
                            // 0 means the end of the chain or a failed FAT read; in that case the
                            // directory ends with this cluster.
                            if (uiNextCluster != 0)
                                ReadNode(lngTmpOffset, p_lngOffsetForRootDirectory, ref uiTmpStartCluster, uiNextCluster, p_lngOldParentID, strLongFileName);
                        }
                    }
                }
                // Cleared when the walk ends normally; a nested continuation call has already
                // cleared it once.
                DataExceedInNextCluster = false;
                retValue = true;
            }
            catch (Exception ex)
            {
                // Errors are logged and reported as false; objects stored before the error stay in
                // the maps.
                m_objHelper.LogError(ex);
            }
            finally
            {
                btDirectoryBuffer = null;
                objFile = null;
                objFolder = null;
                objFolderID = null;
                strFileName = null;
                strLongFileName = null;
            }
            return retValue;
        }

        /// <summary>
        /// This method is used to read each info of node and call to update status
        /// if folder call recurssive call to read another dir
        /// </summary>
        /// <param name="p_lngOffset">offset</param>
        /// <param name="p_lngOffsetForRootDirectory">Offset For Root Directory</param>
        /// <param name="p_uintStartClusterNumber">starting cluster number</param>
        /// <param name="p_uintCurrentClusterNumber">current cluster number</param>
        /// <param name="p_lngOldParentID"> Old parent ID</param>
        /// <param name="p_strPrevName">Previous name</param>
        /// <returns>bool, true if suceessfully read node</returns>
        private bool ReadNode(long p_lngOffset, long p_lngOffsetForRootDirectory,
            ref UInt32 p_uintStartClusterNumber, UInt32 p_uintCurrentClusterNumber, long p_lngOldParentID, string p_strPrevName)
        {
            // Reads one continuation cluster of a directory. It follows the first overload's entry
            // rules with three differences: the previous cluster's pending long name seeds this
            // one, volume labels are reported, and when ScanFilter.ALL is off and reader details
            // exist, their extension lists replace the ScanFilter flags. p_uintStartClusterNumber
            // stays the directory's first cluster and serves as the files' parent cluster;
            // p_uintCurrentClusterNumber drives the chain.
            bool retValue = false;
            GCHandle gcHandle;
            FAT16CommonStructures.FATShortEntry objShortFileEntry;
            FAT16CommonStructures.FATLongEntry objLongFileEntry;
            IntPtr bufferPointer;

            int intEntryStart = 0;
            int intReadSize = 0;
            byte[] btDirectoryBuffer = null;

            SysFile objFile = null;
            EDBFile objEdbFile = null;
            SysFolder objFolder = null;
            FAT16CommonStructures.FAT16FolderID objFolderID = null;
            // A long name begun in the previous cluster continues here: its pieces arrive in
            // p_strPrevName, so the first short entry of this cluster gets the full name.
            bool blnHasLongFileEntry = !string.IsNullOrEmpty(p_strPrevName);
            string strLongFileName = p_strPrevName;
            string strFileName = null;
            int intClusterNo = 0;

            try
            {
                if (eGetBufferEvent == null) return retValue;

                if (p_lngOldParentID == 0)
                    p_lngOldParentID = p_lngOffset / BytesPerSector;

                // Always reads one cluster. The fixed FAT16 root never reaches this overload,
                // because the first overload skips the cluster-end step for it.
                intReadSize = eGetBufferEvent(out btDirectoryBuffer, (p_lngOffset + PartitionOffset), BytesPerCluster);

                //if buffer is empty
                if (btDirectoryBuffer == null) return retValue;
                //if size of the buffer is zero
                if (btDirectoryBuffer.Length == 0) return retValue;

                // Rejects the cluster only when the first entry's attribute byte is 0; the next
                // check also rejects 0xFF.
                if ((btDirectoryBuffer[11] & 0x01) != 0x01 && (btDirectoryBuffer[11] & 0x02) != 0x02 && (btDirectoryBuffer[11] & 0x04) != 0x04 && (btDirectoryBuffer[11] & 0x08) != 0x08 && (btDirectoryBuffer[11] & 0x10) != 0x10 && (btDirectoryBuffer[11] & 0x20) != 0x20 && (btDirectoryBuffer[11] & 0x40) != 0x40 && (btDirectoryBuffer[11] & 0x80) != 0x80 && ((btDirectoryBuffer[11] & 0x0F) != 0x0F))
                    return retValue;

                if (btDirectoryBuffer[11] == 0xFF)
                {
                    return retValue;
                }

                while (intEntryStart < intReadSize)
                {
                    //if call to cancel the scan
                    if (m_objAppVar.m_blStopScan)
                    {
                        // Cancelling partway through a chain leaves the earlier clusters' objects
                        // stored, and true is returned through every level of the nested calls.
                        m_objAppVar.m_blStopScan = false;
                        SubDirectories.Clear();
                        return true;
                    }

                    objFolder = null;
                    objFile = null;
                    // Same in-place copy as in the first overload: the entry is moved to the
                    // buffer start and read from there.
                    gcHandle = GCHandle.Alloc(btDirectoryBuffer, GCHandleType.Pinned);
                    objShortFileEntry = new FAT16CommonStructures.FATShortEntry();

                    bufferPointer = gcHandle.AddrOfPinnedObject();

                    Marshal.Copy(btDirectoryBuffer, intEntryStart, bufferPointer, 32); //Copy 32 bytes from btDirectoryBuffer + intEntryStart 
                    //Get It in a structure
                    objShortFileEntry = (FAT16CommonStructures.FATShortEntry)Marshal.PtrToStructure(bufferPointer, typeof(FAT16CommonStructures.FATShortEntry));

                    gcHandle.Free();

                    // The all-zero entry ends the directory here as well, and no further cluster
                    // is read.
                    if (objShortFileEntry.FileAttributes == 0 && objShortFileEntry.Location == 0 && objShortFileEntry.HighBit[0] == 0 && objShortFileEntry.HighBit[1] == 0 && objShortFileEntry.SizeOfFile == 0)
                    {
                        break;
                    }

                    if (objShortFileEntry.FileName[0] == '.' && objShortFileEntry.FileName[1] != '.')
                    {
                        // A '.' entry sets intClusterNo; otherwise intClusterNo takes
                        // p_uintStartClusterNumber at the first file.
                        if (CalculateFolderInfo(out objFolder, intEntryStart + 32, (int)p_lngOffsetForRootDirectory, objShortFileEntry, ".", intClusterNo))
                            AddObjectInCollection(objFolder);

                        //seraching the current clusternumber in the folder entry
                        objFolderID = (FAT16CommonStructures.FAT16FolderID)objFolder.FolderID;
                        intClusterNo = objFolderID.ClusterNo;
                        intEntryStart += 32;
                    }
                    else if (objShortFileEntry.FileName[0] == '.' && objShortFileEntry.FileName[1] == '.')
                    {
                        intEntryStart += 32;
                    }
                    else
                    {
                        if ((objShortFileEntry.FileAttributes & 0x08) == 0x08 && !(objShortFileEntry.FileAttributes == 0xF))
                        {
                            //It Is A Volume Label Attribute ,So Ignore it                             
                            objFolder = new SysFolder();
                            objFolderID = new FAT16CommonStructures.FAT16FolderID();
                            objFolder.Name = ".";
                            if (objShortFileEntry.CreateDate > 0)
                            {
                                objFolder.Created = DateTime.FromFileTime(objShortFileEntry.CreateDate);
                            }
                            if (objShortFileEntry.LastAccessDate > 0)
                            {
                                objFolder.LastAccess = DateTime.FromFileTime(objShortFileEntry.LastAccessDate);
                            }
                            if (objShortFileEntry.ModifyDate > 0)
                            {
                                objFolder.Modified = DateTime.FromFileTime(objShortFileEntry.ModifyDate);
                            }
                            // Here the label is stored and reported. AddObjectInCollection drops
                            // folders named ".", so only event subscribers see it.
                            if (CalculateFolderInfo(out objFolder, intEntryStart + 32, (int)p_lngOffsetForRootDirectory, objShortFileEntry, ".", intClusterNo))
                            {
                                AddObjectInCollection(objFolder);
                                //call delegate
                                if (eFolderFoundEvent != null)
                                    eFolderFoundEvent(objFolder);
                            }
                        }

                        else if ((objShortFileEntry.FileAttributes & 0x10) == 0x10)
                        {
                            //It is a folder,handle it using SysFolder class
                            //if blnHasLongFileEntry is true, folder name will be saved in strLongFileName

                            if (blnHasLongFileEntry)
                            {
                                //Long file name
                                strFileName = string.Empty;
                                if (!string.IsNullOrEmpty(strLongFileName))
                                {
                                    strFileName = strFileName.Trim();
                                    strFileName = strLongFileName;
                                }
                                else
                                {
                                    strFileName = Encoding.ASCII.GetString(StringToByteArray(BitConverter.ToString(objShortFileEntry.FileName, 0, 8).Replace("-", "")));
                                    strFileName = strFileName.Trim();
                                    strFileName += Encoding.ASCII.GetString(StringToByteArray(BitConverter.ToString(objShortFileEntry.FileExtension, 0, 3).Replace("-", "")));
                                }
                                strLongFileName = "";
                                blnHasLongFileEntry = false;
                            }
                            else
                            {
                                //is entry has file extension
                                if (!(objShortFileEntry.FileExtension[0] == ' ' && objShortFileEntry.FileExtension[1] == ' ') || (objShortFileEntry.FileExtension[2] != ' '))
                                {
                                    strFileName = Encoding.ASCII.GetString(StringToByteArray(BitConverter.ToString(objShortFileEntry.FileName, 0, 8).Replace("-", "")));
                                    strFileName = strFileName.Trim();
                                    strFileName += ".";
                                    strFileName += Encoding.ASCII.GetString(StringToByteArray(BitConverter.ToString(objShortFileEntry.FileExtension, 0, 3).Replace("-", "")));
                                    strLongFileName = strFileName;
                                }
                                else
                                {
                                    strFileName = Encoding.ASCII.GetString(StringToByteArray(BitConverter.ToString(objShortFileEntry.FileName, 0, 8).Replace("-", "")));
                                    strFileName = strFileName.Trim();
                                    strFileName += Encoding.ASCII.GetString(StringToByteArray(BitConverter.ToString(objShortFileEntry.FileExtension, 0, 3).Replace("-", "")));
                                }
                            }

                            // Subfolders found in a continuation cluster get the same parent ID as
                            // those in the first cluster, since p_lngOldParentID is passed along
                            // unchanged.
                            if (CalculateFolderInfo(out objFolder, (int)(p_lngOffsetForRootDirectory + intEntryStart + 32), (int)p_lngOffsetForRootDirectory, objShortFileEntry, strFileName, p_lngOldParentID))
                            {
                                AddObjectInCollection(objFolder);
                                //call delegate
                                if (eFolderFoundEvent != null)
                                    eFolderFoundEvent(objFolder);
                            }
                            //if folder is present entery is not marked as deleted, enque it for further recursive calls
                            if (!objFolder.Deleted)
                                SubDirectories.Enqueue(objFolder);
                        }

                        else if ((((objShortFileEntry.FileAttributes & 0x01) == 0x01) || ((objShortFileEntry.FileAttributes & 0x02) == 0x02) || ((objShortFileEntry.FileAttributes & 0x04) == 0x04) || ((objShortFileEntry.FileAttributes & 0x20) == 0x20)) &&
                                 ((objShortFileEntry.FileAttributes & 0x08) != 0x08) &&
                                 ((objShortFileEntry.FileAttributes & 0x10) != 0x10) &&
                                 (!(objShortFileEntry.FileAttributes == 0x0F))) //if entry is volume or folder then it can not be a file, hence ignore it either way.
                        {
                            //It is a File Node,Handle it Appropriately                            
                            if (blnHasLongFileEntry)
                            {
                                //Long file name
                                strFileName = string.Empty;
                                if (!string.IsNullOrEmpty(strLongFileName))
                                {
                                    strFileName = strFileName.Trim();
                                    strFileName = strLongFileName;
                                }
                                else
                                {
                                    strFileName = Encoding.ASCII.GetString(StringToByteArray(BitConverter.ToString(objShortFileEntry.FileName, 0, 8).Replace("-", "")));
                                    strFileName = strFileName.Trim();
                                    strFileName += ".";
                                    strFileName += Encoding.ASCII.GetString(StringToByteArray(BitConverter.ToString(objShortFileEntry.FileExtension, 0, 3).Replace("-", "")));
                                }
                                strLongFileName = "";
                                blnHasLongFileEntry = false;
                            }
                            else
                            {
                                //InShortFileName
                                strFileName = Encoding.ASCII.GetString(StringToByteArray(BitConverter.ToString(objShortFileEntry.FileName, 0, 8).Replace("-", "")));
                                strFileName = strFileName.Trim();
                                strFileName += ".";
                                strFileName += Encoding.ASCII.GetString(StringToByteArray(BitConverter.ToString(objShortFileEntry.FileExtension, 0, 3).Replace("-", "")));

                            }
                            strFileName = strFileName.Trim();

                            // intClusterNo is 0 here unless a '.' entry was seen, so files take
                            // the directory's first cluster as their parent.
                            if (intClusterNo == 0)
                                intClusterNo = (int)p_uintStartClusterNumber;

                            // The entry offset p_lngOffset + intEntryStart is partition-relative,
                            // as in the first overload, so Read works for files in any cluster of
                            // the directory.
                            if (CalculateFileInfo(out objFile, objShortFileEntry, p_lngOffsetForRootDirectory, p_lngOffset + intEntryStart, strFileName, intClusterNo))
                            {

                                if (objFile != null)
                                {


                                    // With reader details present, every item whose list holds the
                                    // file's last extension stores and reports the file. A file
                                    // that matches several items is stored and reported once per
                                    // matching item.
                                    if (!ScanFilter.ALL && m_lstReaderDetails != null && m_lstReaderDetails.Count > 0)
                                    {
                                        string strExt = null;
                                        if (!string.IsNullOrEmpty(objFile.Name) && objFile.Name.Contains("."))
                                        {
                                            strExt = objFile.Name.Substring(objFile.Name.LastIndexOf("."));


                                            if (!string.IsNullOrEmpty(strExt))

                                            {
                                                foreach (var exts in m_lstReaderDetails)
                                                {

                                                    // strFileExtension is a list such as "*.pst,*.ost".
                                                    if (exts.strFileExtension != null && exts.strFileExtension.ToUpper().Replace("*", "").Split(',').Contains(strExt.ToUpper()))
                                                    {
                                                        if (strExt.EndsWith("edb", StringComparison.OrdinalIgnoreCase))
                                                        {
                                                            objEdbFile = new EDBFile(objFile);
                                                            AddObjectInCollection(objEdbFile);

                                                            //call delegate
                                                            if (eFileFoundEvent != null)
                                                                eFileFoundEvent(objEdbFile);
                                                        }
                                                        else
                                                        {
                                                            AddObjectInCollection(objFile);
                                                            //call delegate
                                                            if (eFileFoundEvent != null)
                                                                eFileFoundEvent(objFile);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Without reader details, the ScanFilter flags decide, as
                                        // in the first overload.
                                        if (!ScanFilter.ALL)
                                        {
                                            string strExt = null;
                                            if (!string.IsNullOrEmpty(objFile.Name) && objFile.Name.Contains("."))
                                            {
                                                strExt = objFile.Name.Substring(objFile.Name.LastIndexOf("."));

                                                if (!string.IsNullOrEmpty(strExt))
                                                {
                                                    if ((ScanFilter.EDB && strExt.Equals(".edb", StringComparison.OrdinalIgnoreCase)) || (ScanFilter.OST && strExt.Equals(".ost", StringComparison.OrdinalIgnoreCase)) || (ScanFilter.PST && strExt.Equals(".pst", StringComparison.OrdinalIgnoreCase)) || (ScanFilter.BAT && strExt.Equals(".bat", StringComparison.OrdinalIgnoreCase)) || (ScanFilter.DBX && strExt.Equals(".dbx", StringComparison.OrdinalIgnoreCase)) || (ScanFilter.EML && strExt.Equals(".eml", StringComparison.OrdinalIgnoreCase)) || (ScanFilter.MSG && strExt.Equals(".msg", StringComparison.OrdinalIgnoreCase)) || (ScanFilter.NSF && strExt.Equals(".nsf", StringComparison.OrdinalIgnoreCase)) || (ScanFilter.OLM && strExt.Equals(".olm", StringComparison.OrdinalIgnoreCase)))
                                                    {
                                                        if (strExt.EndsWith("edb", StringComparison.OrdinalIgnoreCase))
                                                        {
                                                            objEdbFile = new EDBFile(objFile);
                                                            AddObjectInCollection(objEdbFile);

                                                            //call delegate
                                                            if (eFileFoundEvent != null)
                                                                eFileFoundEvent(objEdbFile);
                                                        }
                                                        else
                                                        {
                                                            AddObjectInCollection(objFile);
                                                            //call delegate
                                                            if (eFileFoundEvent != null)
                                                                eFileFoundEvent(objFile);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // With ScanFilter.ALL every file is stored and
                                            // reported, .edb files as EDBFile.
                                            if (objFile.Name.EndsWith("edb", StringComparison.OrdinalIgnoreCase))
                                            {
                                                objEdbFile = new EDBFile(objFile);
                                                AddObjectInCollection(objEdbFile);

                                                //call delegate
                                                if (eFileFoundEvent != null)
                                                    eFileFoundEvent(objEdbFile);
                                            }
                                            else
                                            {
                                                AddObjectInCollection(objFile);
                                                //call delegate
                                                if (eFileFoundEvent != null)
                                                    eFileFoundEvent(objFile);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if ((objShortFileEntry.FileAttributes == 0x0F))
                        {
                            //Its The Long Entry.Copy into A Long Entry Object    
                            gcHandle = GCHandle.Alloc(btDirectoryBuffer, GCHandleType.Pinned);
                            bufferPointer = gcHandle.AddrOfPinnedObject();
                            // Long-name entry: the same structure copy as for short entries, from
                            // the same entry offset.
                            objLongFileEntry = new FAT16CommonStructures.FATLongEntry();
                            Marshal.Copy(btDirectoryBuffer, intEntryStart, bufferPointer, 32);
                            objLongFileEntry = (FAT16CommonStructures.FATLongEntry)Marshal.PtrToStructure(bufferPointer, typeof(FAT16CommonStructures.FATLongEntry));
                            gcHandle.Free();
                            blnHasLongFileEntry = true;
                            string strTmp =
                                    Encoding.Unicode.GetString
                                    (StringToByteArray
                                    (BitConverter.ToString(objLongFileEntry.FileNameFirstPart).Replace("-", string.Empty) +
                                     BitConverter.ToString(objLongFileEntry.FileNameSecondPart).Replace("-", string.Empty) +
                                     BitConverter.ToString(objLongFileEntry.FileNameThirdPart).Replace("-", string.Empty))).Replace("\0", string.Empty).Replace("\uFFFF", string.Empty);
                            // Pieces are prepended as in the first overload, after any pieces
                            // carried in from the previous cluster.
                            strLongFileName = strTmp + strLongFileName;
                            strTmp = null;
                        }
                        intEntryStart += 32;

                        // The boundary is the cluster size, since this overload always reads
                        // exactly one cluster.
                        if (intEntryStart >= BytesPerCluster)
                        {
                            // The chain continues from the cluster just read, and the directory's
                            // first cluster is handed on unchanged by ref.
                            UInt32 uiTmpStartCluster = p_uintCurrentClusterNumber;
                            UInt32 uiNextCluster = CalculateNextClusterNumberFromFAT(ref uiTmpStartCluster);
                            Int64 lngTmpOffset = GetClusterOffset(uiNextCluster);
                            // Set before the nested read, so folders found in the next cluster
                            // take the given parent ID.
                            DataExceedInNextCluster = true;
                            if (uiNextCluster != 0)
                                ReadNode(lngTmpOffset, p_lngOffsetForRootDirectory, ref p_uintStartClusterNumber, uiNextCluster, p_lngOldParentID, strLongFileName);
                        }
                    }
                }
                // Cleared when this cluster's walk ends; the caller clears it again afterwards.
                DataExceedInNextCluster = false;
                retValue = true;
            }
            catch (Exception ex)
            {
                m_objHelper.LogError(ex);
            }
            finally
            {
                btDirectoryBuffer = null;
                objFile = null;
                objFolder = null;
                objFolderID = null;
                strFileName = null;
                strLongFileName = null;
            }
            return retValue;
        }

        /// <summary>
        /// This method is used to read each info of node and call to update status
        /// if folder call recurssive call to read another dir
        /// </summary>
        /// <param name="p_lngOffset">offset</param>
        /// <param name="p_lngOffsetForRootDirectory">OffsetForRootDirectory</param>
        /// <param name="p_uiParentClstrNumber">Parent Cluster Number</param>
        /// <param name="p_lngParentID">p_lngParentID</param>
        /// <returns>bool, true if suceessfully read node</returns>
        private bool ReadNode(long p_lngOffset, long p_lngOffsetForRootDirectory, 
            UInt32 p_uiParentClstrNumber, long p_lngParentID)
        {
            // Reads one cluster of a directory, given its parent's cluster and parent ID. Its
            // validation is stricter than the first overload's, and it ends by draining
            // SubDirectories through ProcessChildNodes. Subfolders get p_lngParentID as their
            // parent, and files get it as their parent folder ID through the seven-argument
            // CalculateFileInfo. A chain continues through the first overload.
            bool retValue = false;
            GCHandle gcHandle;
            FAT16CommonStructures.FATShortEntry objShortFileEntry;
            FAT16CommonStructures.FATLongEntry objLongFileEntry;
            IntPtr bufferPointer;

            int intEntryStart = 0;
            int intReadSize = 0;
            byte[] btDirectoryBuffer = null;

            SysFile objFile = null;
            EDBFile objEdbFile = null;
            SysFolder objFolder = null;
            FAT16CommonStructures.FAT16FolderID objFolderID = null;
            bool blnHasLongFileEntry = false;
            string strLongFileName = null;
            string strFileName = null;
            // Starts as the parent's cluster and becomes this directory's own cluster once its '.'
            // entry is read.
            UInt32 uintClusterNo = p_uiParentClstrNumber;

            try
            {
                if (eGetBufferEvent == null) return retValue;

                if (p_lngParentID == 0)
                    p_lngParentID = p_lngOffset / BytesPerSector;

                intReadSize = eGetBufferEvent(out btDirectoryBuffer, (p_lngOffset + PartitionOffset), BytesPerCluster);

                //if buffer is empty
                if (btDirectoryBuffer == null) return retValue;
                //if size of the buffer is zero
                if (btDirectoryBuffer.Length == 0) return retValue;

                // Same bitwise test as in the other overloads: a first attribute byte of 0 rejects
                // the cluster.
                if ((btDirectoryBuffer[11] & 0x01) != 0x01 && (btDirectoryBuffer[11] & 0x02) != 0x02 && (btDirectoryBuffer[11] & 0x04) != 0x04 && (btDirectoryBuffer[11] & 0x08) != 0x08 && (btDirectoryBuffer[11] & 0x10) != 0x10 && (btDirectoryBuffer[11] & 0x20) != 0x20 && (btDirectoryBuffer[11] & 0x40) != 0x40 && (btDirectoryBuffer[11] & 0x80) != 0x80 && ((btDirectoryBuffer[11] & 0x0F) != 0x0F))
                    return retValue;

                if (btDirectoryBuffer[11] == 0xFF)
                {
                    return retValue;
                }

                // Stricter check: byte 11 must be exactly one of the listed single-bit values or
                // 0x0F. A first entry of 0x30 (folder plus archive) or 0x21 fails the check, and
                // the cluster is skipped.
                if (btDirectoryBuffer[11] != 0x01 && btDirectoryBuffer[11] != 0x02 && btDirectoryBuffer[11] != 0x04 && btDirectoryBuffer[11] != 0x08 && btDirectoryBuffer[11] != 0x10 && btDirectoryBuffer[11] != 0x20 && btDirectoryBuffer[11] != 0x40 && btDirectoryBuffer[11] != 0x80 && btDirectoryBuffer[11] != 0x0F)
                    return retValue;

                while (intEntryStart < intReadSize)
                {
                    //if call to cancel the scan
                    if (m_objAppVar.m_blStopScan)
                    {
                        m_objAppVar.m_blStopScan = false;
                        SubDirectories.Clear();
                        return true;
                    }

                    objFolder = null;
                    objFile = null;
                    gcHandle = GCHandle.Alloc(btDirectoryBuffer, GCHandleType.Pinned);
                    objShortFileEntry = new FAT16CommonStructures.FATShortEntry();

                    bufferPointer = gcHandle.AddrOfPinnedObject();

                    Marshal.Copy(btDirectoryBuffer, intEntryStart, bufferPointer, 32); //Copy 32 bytes from btDirectoryBuffer + intEntryStart 
                    //Get It in a structure
                    objShortFileEntry = (FAT16CommonStructures.FATShortEntry)Marshal.PtrToStructure(bufferPointer, typeof(FAT16CommonStructures.FATShortEntry));

                    gcHandle.Free();

                    if (objShortFileEntry.FileAttributes == 0 && objShortFileEntry.Location == 0 && objShortFileEntry.HighBit[0] == 0 && objShortFileEntry.HighBit[1] == 0 && objShortFileEntry.SizeOfFile == 0)
                    {
                        break;
                    }

                    if (objShortFileEntry.FileName[0] == '.' && objShortFileEntry.FileName[1] != '.')
                    {
                        // The parent's cluster is passed as the parent of the '.' folder. The
                        // folder object itself is dropped; only its cluster number is kept.
                        if (CalculateFolderInfo(out objFolder, intEntryStart + 32, (int)p_lngOffsetForRootDirectory, objShortFileEntry, ".", (long)uintClusterNo))
                            AddObjectInCollection(objFolder);
                        //Add the latest or actual parent cluster no. for the current folder
                        objFolderID = (FAT16CommonStructures.FAT16FolderID)objFolder.FolderID;
                        // From here on, the directory's own cluster is used for file parents, file
                        // IDs and the chain.
                        uintClusterNo = (UInt32)objFolderID.ClusterNo;

                        intEntryStart += 32;
                    }
                    else if (objShortFileEntry.FileName[0] == '.' && objShortFileEntry.FileName[1] == '.')
                    {
                        intEntryStart += 32;
                    }
                    else
                    {
                        if ((objShortFileEntry.FileAttributes & 0x08) == 0x08 && !(objShortFileEntry.FileAttributes == 0xF))
                        {
                            //It Is A Volume Label Attribute ,So Ignore it                             
                            objFolder = new SysFolder();
                            objFolderID = new FAT16CommonStructures.FAT16FolderID();
                            objFolder.Name = ".";
                            if (objShortFileEntry.CreateDate > 0)
                            {
                                objFolder.Created = DateTime.FromFileTime(objShortFileEntry.CreateDate);
                            }
                            if (objShortFileEntry.LastAccessDate > 0)
                            {
                                objFolder.LastAccess = DateTime.FromFileTime(objShortFileEntry.LastAccessDate);
                            }
                            if (objShortFileEntry.ModifyDate > 0)
                            {
                                objFolder.Modified = DateTime.FromFileTime(objShortFileEntry.ModifyDate);
                            }
                            // Labels are stored and reported as in the continuation overload; the
                            // name "." keeps them out of the maps.
                            if (CalculateFolderInfo(out objFolder, intEntryStart + 32, (int)p_lngOffsetForRootDirectory, objShortFileEntry, ".", (long)uintClusterNo))
                            {
                                AddObjectInCollection(objFolder);
                                //call delegate
                                if (eFolderFoundEvent != null)
                                    eFolderFoundEvent(objFolder);
                            }
                        }

                        else if ((objShortFileEntry.FileAttributes & 0x10) == 0x10)
                        {
                            //It is a folder,handle it using SysFolder class
                            //if blnHasLongFileEntry is true, folder name will be saved in strLongFileName

                            if (blnHasLongFileEntry)
                            {
                                //Long file name
                                strFileName = string.Empty;
                                if (!string.IsNullOrEmpty(strLongFileName))
                                {
                                    strFileName = strFileName.Trim();
                                    strFileName = strLongFileName;
                                }
                                else
                                {
                                    strFileName = Encoding.ASCII.GetString(StringToByteArray(BitConverter.ToString(objShortFileEntry.FileName, 0, 8).Replace("-", "")));
                                    strFileName = strFileName.Trim();
                                    strFileName += Encoding.ASCII.GetString(StringToByteArray(BitConverter.ToString(objShortFileEntry.FileExtension, 0, 3).Replace("-", "")));
                                }
                                strLongFileName = "";
                                blnHasLongFileEntry = false;
                            }
                            else
                            {
                                //is entry has file extension
                                if (!(objShortFileEntry.FileExtension[0] == ' ' && objShortFileEntry.FileExtension[1] == ' ') || (objShortFileEntry.FileExtension[2] != ' '))                        
                                {
                                    strFileName = Encoding.ASCII.GetString(StringToByteArray(BitConverter.ToString(objShortFileEntry.FileName, 0, 8).Replace("-", "")));
                                    strFileName = strFileName.Trim();
                                    strFileName += ".";
                                    strFileName += Encoding.ASCII.GetString(StringToByteArray(BitConverter.ToString(objShortFileEntry.FileExtension, 0, 3).Replace("-", "")));
                                    strLongFileName = strFileName;
                                }
                                else
                                {
                                    strFileName = Encoding.ASCII.GetString(StringToByteArray(BitConverter.ToString(objShortFileEntry.FileName, 0, 8).Replace("-", "")));
                                    strFileName = strFileName.Trim();
                                    strFileName += Encoding.ASCII.GetString(StringToByteArray(BitConverter.ToString(objShortFileEntry.FileExtension, 0, 3).Replace("-", "")));
                                }
                            }
                            // p_lngParentID becomes the subfolder's parent, whatever cluster the
                            // subfolder was found in.
                            if (CalculateFolderInfo(out objFolder, (int)(p_lngOffsetForRootDirectory + intEntryStart + 32), (int)p_lngOffsetForRootDirectory, objShortFileEntry, strFileName, p_lngParentID))
                            {
                                AddObjectInCollection(objFolder);
                                //call delegate
                                if (eFolderFoundEvent != null)
                                    eFolderFoundEvent(objFolder);
                            }
                            //if folder is present entery is not marked as deleted, enque it for further recursive calls
                            if (!objFolder.Deleted)
                                SubDirectories.Enqueue(objFolder);
                        }

                        else if ((((objShortFileEntry.FileAttributes & 0x01) == 0x01) || ((objShortFileEntry.FileAttributes & 0x02) == 0x02) || ((objShortFileEntry.FileAttributes & 0x04) == 0x04) || ((objShortFileEntry.FileAttributes & 0x20) == 0x20)) &&
                                 ((objShortFileEntry.FileAttributes & 0x08) != 0x08) &&
                                 ((objShortFileEntry.FileAttributes & 0x10) != 0x10) &&
                                 (!(objShortFileEntry.FileAttributes == 0x0F)))
                        {
                            //It is a File Node,Handle it Appropriately                            
                            if (blnHasLongFileEntry)
                            {
                                //Long file name
                                strFileName = string.Empty;
                                if (!string.IsNullOrEmpty(strLongFileName))
                                {
                                    strFileName = strFileName.Trim();
                                    strFileName = strLongFileName;
                                }
                                else
                                {
                                    strFileName = Encoding.ASCII.GetString(StringToByteArray(BitConverter.ToString(objShortFileEntry.FileName, 0, 8).Replace("-", "")));
                                    strFileName = strFileName.Trim();
                                    strFileName += ".";
                                    strFileName += Encoding.ASCII.GetString(StringToByteArray(BitConverter.ToString(objShortFileEntry.FileExtension, 0, 3).Replace("-", "")));
                                }
                                strLongFileName = "";
                                blnHasLongFileEntry = false;
                            }
                            else
                            {
                                //InShortFileName
                                strFileName = Encoding.ASCII.GetString(StringToByteArray(BitConverter.ToString(objShortFileEntry.FileName, 0, 8).Replace("-", "")));
                                strFileName = strFileName.Trim();
                                strFileName += ".";
                                strFileName += Encoding.ASCII.GetString(StringToByteArray(BitConverter.ToString(objShortFileEntry.FileExtension, 0, 3).Replace("-", "")));

                            }
                            strFileName = strFileName.Trim();
                            // File ID = entry index + root offset + cluster × BytesPerCluster.
                            // Entry index 64, root offset 264192, cluster 5 and 2048-byte clusters
                            // give 64 + 264192 + 10240 = 274496.
                            if (CalculateFileInfo(out objFile, objShortFileEntry, p_lngOffsetForRootDirectory, intEntryStart + p_lngOffsetForRootDirectory + uintClusterNo * BytesPerCluster, strFileName, (int)uintClusterNo, p_lngParentID))
                            {
                                if (objFile != null)
                                {
                                    // Filtering and .edb wrapping follow the ScanFilter flags
                                    // alone; reader details are not consulted in this overload.
                                    if (!ScanFilter.ALL)
                                    {
                                        string strExt = null;
                                        if (!string.IsNullOrEmpty(objFile.Name) && objFile.Name.Contains("."))
                                        {
                                            strExt = objFile.Name.Substring(objFile.Name.LastIndexOf("."));

                                            if (!string.IsNullOrEmpty(strExt))
                                            {
                                                if ((ScanFilter.EDB && strExt.Equals(".edb", StringComparison.OrdinalIgnoreCase)) || (ScanFilter.OST && strExt.Equals(".ost", StringComparison.OrdinalIgnoreCase)) || (ScanFilter.PST && strExt.Equals(".pst", StringComparison.OrdinalIgnoreCase)) || (ScanFilter.BAT && strExt.Equals(".bat", StringComparison.OrdinalIgnoreCase)) || (ScanFilter.DBX && strExt.Equals(".dbx", StringComparison.OrdinalIgnoreCase)) || (ScanFilter.EML && strExt.Equals(".eml", StringComparison.OrdinalIgnoreCase)) || (ScanFilter.MSG && strExt.Equals(".msg", StringComparison.OrdinalIgnoreCase)) || (ScanFilter.NSF && strExt.Equals(".nsf", StringComparison.OrdinalIgnoreCase)) || (ScanFilter.OLM && strExt.Equals(".olm", StringComparison.OrdinalIgnoreCase)))
                                                {
                                                    if (strExt.EndsWith("edb", StringComparison.OrdinalIgnoreCase))
                                                    {
                                                        objEdbFile = new EDBFile(objFile);
                                                        AddObjectInCollection(objEdbFile);

                                                        //call delegate
                                                        if (eFileFoundEvent != null)
                                                            eFileFoundEvent(objEdbFile);
                                                    }
                                                    else
                                                    {
                                                        AddObjectInCollection(objFile);
                                                        //call delegate
                                                        if (eFileFoundEvent != null)
                                                            eFileFoundEvent(objFile);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (objFile.Name.EndsWith("edb", StringComparison.OrdinalIgnoreCase))
                                        {
                                            objEdbFile = new EDBFile(objFile);
                                            AddObjectInCollection(objEdbFile);

                                            //call delegate
                                            if (eFileFoundEvent != null)
                                                eFileFoundEvent(objEdbFile);
                                        }
                                        else
                                        {
                                            AddObjectInCollection(objFile);
                                            //call delegate
                                            if (eFileFoundEvent != null)
                                                eFileFoundEvent(objFile);
                                        }
                                    }
                                }
                            }
                        }
                        else if ((objShortFileEntry.FileAttributes == 0x0F))
                        {
                            //Its The Long Entry.Copy into A Long Entry Object    
                            gcHandle = GCHandle.Alloc(btDirectoryBuffer, GCHandleType.Pinned);
                            bufferPointer = gcHandle.AddrOfPinnedObject();
                            objLongFileEntry = new FAT16CommonStructures.FATLongEntry();
                            Marshal.Copy(btDirectoryBuffer, intEntryStart, bufferPointer, 32);
                            objLongFileEntry = (FAT16CommonStructures.FATLongEntry)Marshal.PtrToStructure(bufferPointer, typeof(FAT16CommonStructures.FATLongEntry));
                            gcHandle.Free();
                            blnHasLongFileEntry = true;
                            string strTmp =
                                    Encoding.Unicode.GetString
                                    (StringToByteArray
                                    (BitConverter.ToString(objLongFileEntry.FileNameFirstPart).Replace("-", string.Empty) +
                                     BitConverter.ToString(objLongFileEntry.FileNameSecondPart).Replace("-", string.Empty) +
                                     BitConverter.ToString(objLongFileEntry.FileNameThirdPart).Replace("-", string.Empty))).Replace("\0", string.Empty).Replace("\uFFFF", string.Empty);
                            strLongFileName = strTmp + strLongFileName;
                            strTmp = null;
                        }
                        intEntryStart += 32;

                        // The successor of uintClusterNo is read through the first overload, with
                        // that successor as its start cluster and p_lngParentID as the parent.
                        if (intEntryStart >= BytesPerCluster)
                        {
                            UInt32 uiTmpStartCluster = uintClusterNo;
                            UInt32 uiNextCluster = CalculateNextClusterNumberFromFAT(ref uiTmpStartCluster);
                            Int64 lngTmpOffset = GetClusterOffset(uiNextCluster);
                            // Set before the nested read; the nested first overload clears it when
                            // it finishes.
                            DataExceedInNextCluster = true;
                            if (uiNextCluster != 0)
                                ReadNode(lngTmpOffset, p_lngOffsetForRootDirectory, ref uiNextCluster, p_lngParentID);
                        }
                    }
                }
                DataExceedInNextCluster = false;
                // Drains queued subfolders, unless a drain is already running further up the
                // stack. In that case this returns at once, and the outer drain picks up the new
                // folders.
                ProcessChildNodes();
                retValue = true;
            }
            catch (Exception ex)
            {
                m_objHelper.LogError(ex);
            }
            finally
            {
                btDirectoryBuffer = null;
                objFile = null;
                objFolder = null;
                objFolderID = null;
                strFileName = null;
                strLongFileName = null;
            }
            return retValue;
        }
        /// <summary>
        /// This method is used to read each info of node and call to update status
        /// if folder call recurssive call to read another dir
        /// </summary>
        /// <param name="p_lngOffset">offset</param>
        /// <param name="p_lngOffsetForRootDirectory">OffsetForRootDirectory</param>
        /// <param name="p_uiParentClstrNumber">Parent Cluster Number</param>
        /// <param name="p_uiCurrentClstrNumber">Current Cluster Number</param>
        /// <param name="p_lngParentID">Parent ID</param>
        /// <returns>bool, true if suceessfully read node</returns>
        private bool ReadNode(long p_lngOffset, long p_lngOffsetForRootDirectory,
            UInt32 p_uiParentClstrNumber, UInt32 p_uiCurrentClstrNumber, long p_lngParentID)
        {
            // Same as the third overload, except in two ways. Each file ID uses the current
            // cluster number passed in rather than the directory's own cluster. Stored folders,
            // labels included, have their parent replaced by the partition ID and their FolderID
            // given the partition's ID object.
            bool retValue = false;
            GCHandle gcHandle;
            FAT16CommonStructures.FATShortEntry objShortFileEntry;
            FAT16CommonStructures.FATLongEntry objLongFileEntry;
            IntPtr bufferPointer;

            int intEntryStart = 0;
            int intReadSize = 0;
            byte[] btDirectoryBuffer = null;

            SysFile objFile = null;
            EDBFile objEdbFile = null;
            SysFolder objFolder = null;
            FAT16CommonStructures.FAT16FolderID objFolderID = null;
            bool blnHasLongFileEntry = false;
            string strLongFileName = null;
            string strFileName = null;
            UInt32 uintClusterNo = p_uiParentClstrNumber;

            try
            {
                if (eGetBufferEvent == null) return retValue;

                if (p_lngParentID == 0)
                    p_lngParentID = p_lngOffset / BytesPerSector;

                intReadSize = eGetBufferEvent(out btDirectoryBuffer, (p_lngOffset + PartitionOffset), BytesPerCluster);

                //if buffer is empty
                if (btDirectoryBuffer == null) return retValue;
                //if size of the buffer is zero
                if (btDirectoryBuffer.Length == 0) return retValue;

                if ((btDirectoryBuffer[11] & 0x01) != 0x01 && (btDirectoryBuffer[11] & 0x02) != 0x02 && (btDirectoryBuffer[11] & 0x04) != 0x04 && (btDirectoryBuffer[11] & 0x08) != 0x08 && (btDirectoryBuffer[11] & 0x10) != 0x10 && (btDirectoryBuffer[11] & 0x20) != 0x20 && (btDirectoryBuffer[11] & 0x40) != 0x40 && (btDirectoryBuffer[11] & 0x80) != 0x80 && ((btDirectoryBuffer[11] & 0x0F) != 0x0F))
                    return retValue;

                if (btDirectoryBuffer[11] == 0xFF)
                {
                    return retValue;
                }

                // Same exact-value test as in the third overload.
                if (btDirectoryBuffer[11] != 0x01 && btDirectoryBuffer[11] != 0x02 && btDirectoryBuffer[11] != 0x04 && btDirectoryBuffer[11] != 0x08 && btDirectoryBuffer[11] != 0x10 && btDirectoryBuffer[11] != 0x20 && btDirectoryBuffer[11] != 0x40 && btDirectoryBuffer[11] != 0x80 && btDirectoryBuffer[11] != 0x0F)
                    return retValue;

                while (intEntryStart < intReadSize)
                {
                    //if call to cancel the scan
                    if (m_objAppVar.m_blStopScan)
                    {
                        m_objAppVar.m_blStopScan = false;
                        SubDirectories.Clear();
                        return true;
                    }

                    objFolder = null;
                    objFile = null;
                    gcHandle = GCHandle.Alloc(btDirectoryBuffer, GCHandleType.Pinned);
                    objShortFileEntry = new FAT16CommonStructures.FATShortEntry();

                    bufferPointer = gcHandle.AddrOfPinnedObject();

                    Marshal.Copy(btDirectoryBuffer, intEntryStart, bufferPointer, 32); //Copy 32 bytes from btDirectoryBuffer + intEntryStart 
                    //Get It in a structure
                    objShortFileEntry = (FAT16CommonStructures.FATShortEntry)Marshal.PtrToStructure(bufferPointer, typeof(FAT16CommonStructures.FATShortEntry));

                    gcHandle.Free();

                    if (objShortFileEntry.FileAttributes == 0 && objShortFileEntry.Location == 0 && objShortFileEntry.HighBit[0] == 0 && objShortFileEntry.HighBit[1] == 0 && objShortFileEntry.SizeOfFile == 0)
                    {
                        break;
                    }

                    if (objShortFileEntry.FileName[0] == '.' && objShortFileEntry.FileName[1] != '.')
                    {
                        if (CalculateFolderInfo(out objFolder, intEntryStart + 32, (int)p_lngOffsetForRootDirectory, objShortFileEntry, ".", (long)uintClusterNo))
                            AddObjectInCollection(objFolder);
                        //Add the cluster no. for the current folder
                        objFolderID = (FAT16CommonStructures.FAT16FolderID)objFolder.FolderID;
                        // The '.' entry's cluster replaces the parent's cluster for the rest of
                        // this cluster.
                        uintClusterNo = (UInt32)objFolderID.ClusterNo;

                        intEntryStart += 32;
                    }
                    else if (objShortFileEntry.FileName[0] == '.' && objShortFileEntry.FileName[1] == '.')
                    {
                        intEntryStart += 32;
                    }
                    else
                    {
                        if ((objShortFileEntry.FileAttributes & 0x08) == 0x08 && !(objShortFileEntry.FileAttributes == 0xF))
                        {
                            //It Is A Volume Label Attribute ,So Ignore it                             
                            objFolder = new SysFolder();
                            objFolderID = new FAT16CommonStructures.FAT16FolderID();
                            objFolder.Name = ".";
                            if (objShortFileEntry.CreateDate > 0)
                            {
                                objFolder.Created = DateTime.FromFileTime(objShortFileEntry.CreateDate);
                            }
                            if (objShortFileEntry.LastAccessDate > 0)
                            {
                                objFolder.LastAccess = DateTime.FromFileTime(objShortFileEntry.LastAccessDate);
                            }
                            if (objShortFileEntry.ModifyDate > 0)
                            {
                                objFolder.Modified = DateTime.FromFileTime(objShortFileEntry.ModifyDate);
                            }
                            if (CalculateFolderInfo(out objFolder, intEntryStart + 32, (int)p_lngOffsetForRootDirectory, objShortFileEntry, ".", (long)uintClusterNo))
                            {
                                // With a partition ID set, the label's parent becomes the
                                // partition itself. m_objPartition must not be null here.
                                if (m_objAppVar.m_objPartition.PartitionID != null)
                                {
                                    objFolder.ParentFolderID = m_objAppVar.m_objPartition.PartitionID.PartitionIdOrOffset;
                                    // FolderID.PartitionID is replaced too, tying the folder to
                                    // this partition.
                                    objFolder.FolderID.PartitionID = m_objAppVar.m_objPartition.PartitionID;
                                }

                                AddObjectInCollection(objFolder);
                                //call delegate
                                if (eFolderFoundEvent != null)
                                    eFolderFoundEvent(objFolder);
                            }
                        }

                        else if ((objShortFileEntry.FileAttributes & 0x10) == 0x10)
                        {
                            //It is a folder,handle it using SysFolder class
                            //if blnHasLongFileEntry is true, folder name will be saved in strLongFileName

                            if (blnHasLongFileEntry)
                            {
                                //Long file name
                                strFileName = string.Empty;
                                if (!string.IsNullOrEmpty(strLongFileName))
                                {
                                    strFileName = strFileName.Trim();
                                    strFileName = strLongFileName;
                                }
                                else
                                {
                                    strFileName = Encoding.ASCII.GetString(StringToByteArray(BitConverter.ToString(objShortFileEntry.FileName, 0, 8).Replace("-", "")));
                                    strFileName = strFileName.Trim();
                                    strFileName += Encoding.ASCII.GetString(StringToByteArray(BitConverter.ToString(objShortFileEntry.FileExtension, 0, 3).Replace("-", "")));
                                }
                                strLongFileName = "";
                                blnHasLongFileEntry = false;
                            }
                            else
                            {
                                //is entry has file extension
                                 if (!(objShortFileEntry.FileExtension[0] == ' ' && objShortFileEntry.FileExtension[1] == ' ') || (objShortFileEntry.FileExtension[2] != ' '))                        
                                {
                                    strFileName = Encoding.ASCII.GetString(StringToByteArray(BitConverter.ToString(objShortFileEntry.FileName, 0, 8).Replace("-", "")));
                                    strFileName = strFileName.Trim();
                                    strFileName += ".";
                                    strFileName += Encoding.ASCII.GetString(StringToByteArray(BitConverter.ToString(objShortFileEntry.FileExtension, 0, 3).Replace("-", "")));
                                    strLongFileName = strFileName;
                                }
                                else
                                {
                                    strFileName = Encoding.ASCII.GetString(StringToByteArray(BitConverter.ToString(objShortFileEntry.FileName, 0, 8).Replace("-", "")));
                                    strFileName = strFileName.Trim();
                                    strFileName += Encoding.ASCII.GetString(StringToByteArray(BitConverter.ToString(objShortFileEntry.FileExtension, 0, 3).Replace("-", "")));
                                }
                            }
                            if (CalculateFolderInfo(out objFolder, (int)(p_lngOffsetForRootDirectory + intEntryStart + 32), (int)p_lngOffsetForRootDirectory, objShortFileEntry, strFileName, p_lngParentID))
                            {
                                // The subfolder is hung directly under the partition ID, replacing
                                // the p_lngParentID set by CalculateFolderInfo. Its path was
                                // already built from that earlier parent.
                                if (m_objAppVar.m_objPartition.PartitionID != null)
                                {
                                    objFolder.ParentFolderID = m_objAppVar.m_objPartition.PartitionID.PartitionIdOrOffset;
                                    objFolder.FolderID.PartitionID = m_objAppVar.m_objPartition.PartitionID;
                                }

                                AddObjectInCollection(objFolder);
                                //call delegate
                                if (eFolderFoundEvent != null)
                                    eFolderFoundEvent(objFolder);
                            }
                            //if folder is present entery is not marked as deleted, enque it for further recursive calls
                            if (!objFolder.Deleted)
                                SubDirectories.Enqueue(objFolder);
                        }

                        else if ((((objShortFileEntry.FileAttributes & 0x01) == 0x01) || ((objShortFileEntry.FileAttributes & 0x02) == 0x02) || ((objShortFileEntry.FileAttributes & 0x04) == 0x04) || ((objShortFileEntry.FileAttributes & 0x20) == 0x20)) &&
                                 ((objShortFileEntry.FileAttributes & 0x08) != 0x08) &&
                                 ((objShortFileEntry.FileAttributes & 0x10) != 0x10) &&
                                 (!(objShortFileEntry.FileAttributes == 0x0F))) //if entry is volume or folder then it can not be a file, hence ignore it either way.
                        {
                            //It is a File Node,Handle it Appropriately                            
                            if (blnHasLongFileEntry)
                            {
                                //Long file name
                                strFileName = string.Empty;
                                if (!string.IsNullOrEmpty(strLongFileName))
                                {
                                    strFileName = strFileName.Trim();
                                    strFileName = strLongFileName;
                                }
                                else
                                {
                                    strFileName = Encoding.ASCII.GetString(StringToByteArray(BitConverter.ToString(objShortFileEntry.FileName, 0, 8).Replace("-", "")));
                                    strFileName = strFileName.Trim();
                                    strFileName += ".";
                                    strFileName += Encoding.ASCII.GetString(StringToByteArray(BitConverter.ToString(objShortFileEntry.FileExtension, 0, 3).Replace("-", "")));
                                }
                                strLongFileName = "";
                                blnHasLongFileEntry = false;
                            }
                            else
                            {
                                //InShortFileName
                                strFileName = Encoding.ASCII.GetString(StringToByteArray(BitConverter.ToString(objShortFileEntry.FileName, 0, 8).Replace("-", "")));
                                strFileName = strFileName.Trim();
                                strFileName += ".";
                                strFileName += Encoding.ASCII.GetString(StringToByteArray(BitConverter.ToString(objShortFileEntry.FileExtension, 0, 3).Replace("-", "")));

                            }
                            strFileName = strFileName.Trim();
                            // Here the file ID uses p_uiCurrentClstrNumber: entry index 64, root
                            // offset 264192, current cluster 7 and 2048-byte clusters give 64 +
                            // 264192 + 14336 = 278592.
                            if (CalculateFileInfo(out objFile, objShortFileEntry, p_lngOffsetForRootDirectory, intEntryStart + p_lngOffsetForRootDirectory + p_uiCurrentClstrNumber * BytesPerCluster, strFileName, (int)uintClusterNo, p_lngParentID))
                            {
                                //call delegate
                                if (objFile != null)
                                {
                                    // Filtering is the same as in the third overload: the
                                    // ScanFilter flags only.
                                    if (!ScanFilter.ALL)
                                    {
                                        string strExt = null;
                                        if (!string.IsNullOrEmpty(objFile.Name) && objFile.Name.Contains("."))
                                        {
                                            strExt = objFile.Name.Substring(objFile.Name.LastIndexOf("."));

                                            if (!string.IsNullOrEmpty(strExt))
                                            {
                                                if ((ScanFilter.EDB && strExt.Equals(".edb", StringComparison.OrdinalIgnoreCase)) || (ScanFilter.OST && strExt.Equals(".ost", StringComparison.OrdinalIgnoreCase)) || (ScanFilter.PST && strExt.Equals(".pst", StringComparison.OrdinalIgnoreCase)) || (ScanFilter.BAT && strExt.Equals(".bat", StringComparison.OrdinalIgnoreCase)) || (ScanFilter.DBX && strExt.Equals(".dbx", StringComparison.OrdinalIgnoreCase)) || (ScanFilter.EML && strExt.Equals(".eml", StringComparison.OrdinalIgnoreCase)) || (ScanFilter.MSG && strExt.Equals(".msg", StringComparison.OrdinalIgnoreCase)) || (ScanFilter.NSF && strExt.Equals(".nsf", StringComparison.OrdinalIgnoreCase)) || (ScanFilter.OLM && strExt.Equals(".olm", StringComparison.OrdinalIgnoreCase)))
                                                {
                                                    if (strExt.EndsWith("edb", StringComparison.OrdinalIgnoreCase))
                                                    {
                                                        objEdbFile = new EDBFile(objFile);
                                                        AddObjectInCollection(objEdbFile);

                                                        //call delegate
                                                        if (eFileFoundEvent != null)
                                                            eFileFoundEvent(objEdbFile);
                                                    }
                                                    else
                                                    {
                                                        AddObjectInCollection(objFile);
                                                        //call delegate
                                                        if (eFileFoundEvent != null)
                                                            eFileFoundEvent(objFile);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (objFile.Name.EndsWith("edb", StringComparison.OrdinalIgnoreCase))
                                        {
                                            objEdbFile = new EDBFile(objFile);
                                            AddObjectInCollection(objEdbFile);

                                            //call delegate
                                            if (eFileFoundEvent != null)
                                                eFileFoundEvent(objEdbFile);
                                        }
                                        else
                                        {
                                            AddObjectInCollection(objFile);
                                            //call delegate
                                            if (eFileFoundEvent != null)
                                                eFileFoundEvent(objFile);
                                        }
                                    }
                                }
                            }
                        }
                        else if ((objShortFileEntry.FileAttributes == 0x0F))
                        {
                            //Its The Long Entry.Copy into A Long Entry Object    
                            gcHandle = GCHandle.Alloc(btDirectoryBuffer, GCHandleType.Pinned);
                            bufferPointer = gcHandle.AddrOfPinnedObject();
                            objLongFileEntry = new FAT16CommonStructures.FATLongEntry();
                            Marshal.Copy(btDirectoryBuffer, intEntryStart, bufferPointer, 32);
                            objLongFileEntry = (FAT16CommonStructures.FATLongEntry)Marshal.PtrToStructure(bufferPointer, typeof(FAT16CommonStructures.FATLongEntry));
                            gcHandle.Free();
                            blnHasLongFileEntry = true;
                            string strTmp =
                                    Encoding.Unicode.GetString
                                    (StringToByteArray
                                    (BitConverter.ToString(objLongFileEntry.FileNameFirstPart).Replace("-", string.Empty) +
                                     BitConverter.ToString(objLongFileEntry.FileNameSecondPart).Replace("-", string.Empty) +
                                     BitConverter.ToString(objLongFileEntry.FileNameThirdPart).Replace("-", string.Empty))).Replace("\0", string.Empty).Replace("\uFFFF", string.Empty);
                            strLongFileName = strTmp + strLongFileName;
                            strTmp = null;
                        }
                        intEntryStart += 32;

                        if (intEntryStart >= BytesPerCluster)
                        {
                            // The chain continues from uintClusterNo through the first overload,
                            // as in the third overload.
                            UInt32 uiTmpStartCluster = uintClusterNo;
                            UInt32 uiNextCluster = CalculateNextClusterNumberFromFAT(ref uiTmpStartCluster);
                            Int64 lngTmpOffset = GetClusterOffset(uiNextCluster);
                            DataExceedInNextCluster = true;
                            if (uiNextCluster != 0)
                                ReadNode(lngTmpOffset, p_lngOffsetForRootDirectory, ref uiNextCluster, p_lngParentID);
                        }
                    }
                }
                DataExceedInNextCluster = false;
                ProcessChildNodes();
                retValue = true;
            }
            catch (Exception ex)
            {
                m_objHelper.LogError(ex);
            }
            finally
            {
                btDirectoryBuffer = null;
                objFile = null;
                objFolder = null;
                objFolderID = null;
                strFileName = null;
                strLongFileName = null;
            }
            return retValue;
        }

        /// <summary>
        /// This method is used to concatinate the cluster Number
        /// Because High Bit part of the cluster number doesnt exist always for FAT16
        /// </summary>
        /// <param name="p_HighByte">High Bit part of the cluster number</param>
        /// <param name="p_StartCluster">actual cluster number which might exceed 255</param>
        /// <returns>uint, actual cluster number</returns>
        private uint AddHigherByteToStartCluster(byte[] p_HighByte, UInt16 p_StartCluster)
        {
            // Joins the low word and the high bytes in little-endian order. Location 3 (bytes 03
            // 00) with HighBit {01, 02} gives the bytes 03 00 01 02, that is 0x02010003; HighBit
            // {01, 00} gives 0x00010003. BitConverter uses the machine's byte order, so the result
            // matches the on-disk value on little-endian machines.
            byte[] tempByte = null;
            UInt32 clusterNumber = 0;
            try
            {
                byte[] btArrStartCluster = BitConverter.GetBytes(p_StartCluster);
                tempByte = new byte[btArrStartCluster.Length + 2];
                for (int i = 0; i < btArrStartCluster.Length; i++)
                    tempByte[i] = btArrStartCluster[i];
                tempByte[btArrStartCluster.Length] = p_HighByte[0];
                if (p_HighByte[0] != 0x00 && p_HighByte[1] != 0x00)
                    tempByte[btArrStartCluster.Length + 1] = p_HighByte[1];
                else if (p_HighByte[0] != 0x00)
                    tempByte[btArrStartCluster.Length + 1] = 0;
                clusterNumber = System.BitConverter.ToUInt32(tempByte, 0);
            }
            catch (Exception ex)
            {
                m_objHelper.LogError(ex);
            }
            return clusterNumber;
        }

        /// <summary>
        /// to get folder information
        /// </summary>
        /// <param name="p_objFolder">SysFolder</param>
        /// <param name="p_intOffset">p_intOffset</param>
        /// <param name="p_offsetforRootDirectory">p_offsetforRootDirectory</param>
        /// <param name="p_objShortFileEntry">p_objShortFileEntry</param>
        /// <param name="p_strFolderName">p_strFolderName</param>
        /// <param name="p_lngParentClustorNo">p_lngParentClustorNo</param>
        /// <returns>bool, true if sucessful in getting folder infomation</returns>
        internal bool CalculateFolderInfo(out SysFolder p_objFolder, int p_intOffset, int p_offsetforRootDirectory, FAT16CommonStructures.FATShortEntry p_objShortFileEntry, string p_strFolderName, long p_lngParentClustorNo)
        {
            // Builds a SysFolder from a short entry: cluster number, node number, parent ID,
            // deleted flag, cleaned name, dates and path. With cluster 0, both parent and node
            // become the sector of p_offsetforRootDirectory. Otherwise the node becomes the sector
            // where the folder's first cluster starts.
            string strClusterNumber = string.Empty;
            FAT16CommonStructures.FAT16FolderID objFolderObject = null;
            bool blnSuccess = false;

            object objGeneric = null;
            // Used only for the node numbers of deleted folders below.
            Random rndClass = new Random();
            p_objFolder = null;

            try
            {
                p_objFolder = new SysFolder();
                // A nonzero high word means the cluster number needs both words. The string form
                // is parsed back into numbers below.
                if (p_objShortFileEntry.HighBit[0] != 0 || p_objShortFileEntry.HighBit[1] != 0)
                    strClusterNumber = AddHigherByteToStartCluster(p_objShortFileEntry.HighBit, p_objShortFileEntry.Location).ToString();
                else
                    strClusterNumber = Convert.ToUInt32(p_objShortFileEntry.Location).ToString();

                
                objFolderObject = new FAT16CommonStructures.FAT16FolderID();
                objFolderObject.ClusterNo = Convert.ToInt32(strClusterNumber);
                    
                // Example: p_offsetforRootDirectory 264192 with 512-byte sectors gives 516 for
                // both parent and node. The folder is then its own parent, which ends
                // GetParentName's walk.
                if (strClusterNumber.Equals("0"))
                {
                    p_objFolder.ParentFolderID = Convert.ToInt32(p_offsetforRootDirectory / BytesPerSector);
                    objFolderObject.FolderNodeNumber = Convert.ToUInt32(p_offsetforRootDirectory / BytesPerSector);
                }
                else
                {
                    // Both branches set the node to the first-cluster sector, for example cluster
                    // 5 → 286720 / 512 = 560. They differ only when p_lngParentClustorNo is 0,
                    // which the first branch replaces with the root's sector.
                    if (!DataExceedInNextCluster)
                    {
                        //Calculted the sector number containing the deleted extry
                        if (p_lngParentClustorNo != 0)
                            p_objFolder.ParentFolderID = p_lngParentClustorNo;
                        else
                            p_objFolder.ParentFolderID = Convert.ToInt32(p_offsetforRootDirectory / BytesPerSector);

                        objFolderObject.FolderNodeNumber = GetClusterOffset(Convert.ToUInt32(strClusterNumber)) / BytesPerSector;
                    }
                    else
                    {
                        p_objFolder.ParentFolderID = p_lngParentClustorNo;
                        objFolderObject.FolderNodeNumber = GetClusterOffset(Convert.ToUInt32(strClusterNumber)) / BytesPerSector;
                    }
                }
                // 0xE5 in the first name byte marks a deleted entry. Its node number is replaced
                // by the root sector plus (cluster − 1) × sectors per cluster plus an int from
                // Random.Next().
                if (p_objShortFileEntry.FileName[0] == 0xE5)
                {
                    p_objFolder.Deleted = true;

                    objFolderObject.FolderNodeNumber = ((Convert.ToUInt32(p_offsetforRootDirectory / BytesPerSector)) + ((Convert.ToUInt32(strClusterNumber) - 1)) * (SectorsPerCluster) + rndClass.Next());
                }
                else                
                    p_objFolder.Deleted = false;

                // RemoveInvalidChars also trims the trailing blanks that short names leave.
                p_strFolderName = RemoveInvalidChars(p_strFolderName);
                p_objFolder.FolderID = objFolderObject;
                p_objFolder.Name = p_strFolderName;
                // LastAccess has only a date in a short entry, so the time is passed as 0 and the
                // result falls at midnight.
                p_objFolder.LastAccess = GetDateTime(p_objShortFileEntry.LastAccessDate, 0);
                p_objFolder.Created = GetDateTime(p_objShortFileEntry.CreateDate, p_objShortFileEntry.CreateTime);
                p_objFolder.Modified = GetDateTime(p_objShortFileEntry.ModifyDate, p_objShortFileEntry.ModifyTime);
                
                objGeneric = p_objFolder;
                // SetPath runs when the folder is created, so the path includes only ancestors
                // already in FolderIDToFolderObjMap; the queue makes parents get read before their
                // children.
                SetPath(ref objGeneric);
                blnSuccess = true;
            }
            catch (Exception ex)
            {
                blnSuccess = false;
                m_objHelper.LogError(ex);
            }
            return blnSuccess;
        }

        /// <summary>
        /// to get folder information
        /// </summary>
        /// <param name="p_objFolder">SysFolder</param>
        /// <param name="p_intOffset">p_intOffset</param>
        /// <param name="p_offsetforRootDirectory">p_offsetforRootDirectory</param>
        /// <param name="p_objShortFileEntry">p_objShortFileEntry</param>
        /// <param name="p_strFolderName">p_strFolderName</param>
        /// <param name="p_lngParentClustorNo">p_lngParentClustorNo</param>
        /// <param name="p_lngParentId">Parent ID</param>
        /// <returns></returns>
        internal bool CalculateFolderInfo(out SysFolder p_objFolder, int p_intOffset, int p_offsetforRootDirectory, FAT16CommonStructures.FATShortEntry p_objShortFileEntry, string p_strFolderName, long p_lngParentClustorNo, long p_lngParentId)
        {
            // Variant that gives every folder with a nonzero cluster the random-based node number,
            // deleted or not, instead of its first-cluster sector. The number is the root sector
            // plus (cluster − 1) × sectors per cluster plus Random.Next(). Deleted entries only
            // get the flag.
            string strClusterNumber = string.Empty;
            FAT16CommonStructures.FAT16FolderID objFolderObject = null;
            bool blnSuccess = false;

            object objGeneric = null;
            Random rndClass = new Random();
            p_objFolder = null;

            try
            {
                p_objFolder = new SysFolder();
                if (p_objShortFileEntry.HighBit[0] != 0 || p_objShortFileEntry.HighBit[1] != 0)
                    strClusterNumber = AddHigherByteToStartCluster(p_objShortFileEntry.HighBit, p_objShortFileEntry.Location).ToString();
                else
                    strClusterNumber = Convert.ToUInt32(p_objShortFileEntry.Location).ToString();


                objFolderObject = new FAT16CommonStructures.FAT16FolderID();
                objFolderObject.ClusterNo = Convert.ToInt32(strClusterNumber);

                if (strClusterNumber.Equals("0"))
                {
                    p_objFolder.ParentFolderID = Convert.ToInt32(p_offsetforRootDirectory / BytesPerSector);
                    objFolderObject.FolderNodeNumber = Convert.ToUInt32(p_offsetforRootDirectory / BytesPerSector);
                }
                else
                {
                    if (!DataExceedInNextCluster)
                    {
                        //Calculted the sector number containing the deleted extry
                        if (p_lngParentClustorNo != 0)
                            p_objFolder.ParentFolderID = p_lngParentClustorNo;
                        else
                            p_objFolder.ParentFolderID = Convert.ToInt32(p_offsetforRootDirectory / BytesPerSector);

                        // Example: root sector 516, cluster 5 and 4 sectors per cluster give 516 +
                        // 16 + Random.Next().
                        objFolderObject.FolderNodeNumber = (Convert.ToUInt32(p_offsetforRootDirectory / BytesPerSector)) + ((Convert.ToUInt32(strClusterNumber) - 1) * (SectorsPerCluster)) + rndClass.Next();
                    }
                    else
                    {
                        p_objFolder.ParentFolderID = p_lngParentClustorNo;
                        objFolderObject.FolderNodeNumber = (Convert.ToUInt32(p_offsetforRootDirectory / BytesPerSector)) + ((Convert.ToUInt32(strClusterNumber) - 1) * (SectorsPerCluster)) + rndClass.Next();
                    }

                }
                if (p_objShortFileEntry.FileName[0] == 0xE5)
                {
                    p_objFolder.Deleted = true;
                }
                else
                    p_objFolder.Deleted = false;

                p_strFolderName = RemoveInvalidChars(p_strFolderName);
                p_objFolder.FolderID = objFolderObject;
                p_objFolder.Name = p_strFolderName;
                p_objFolder.LastAccess = GetDateTime(p_objShortFileEntry.LastAccessDate, 0);
                p_objFolder.Created = GetDateTime(p_objShortFileEntry.CreateDate, p_objShortFileEntry.CreateTime);
                p_objFolder.Modified = GetDateTime(p_objShortFileEntry.ModifyDate, p_objShortFileEntry.ModifyTime);

                objGeneric = p_objFolder;
                SetPath(ref objGeneric);
                blnSuccess = true;
            }
            catch (Exception ex)
            {
                blnSuccess = false;
                m_objHelper.LogError(ex);
            }
            return blnSuccess;
        }

        /// <summary>
        /// This method is used to convert the string value to clulster byte array value
        /// </summary>
        /// <param name="p_strhexString">string</param>
        /// <returns>converted byte array</returns>
        protected byte[] StringToByteArray(String p_strhexString)
        {
            // Turns a hex string into bytes, two characters at a time: "4142" gives {0x41, 0x42}.
            // Callers pass BitConverter.ToString output with the dashes removed, so the round trip
            // yields the original bytes. An odd length makes the last Substring throw.
            int intNoChars = p_strhexString.Length;

            byte[] bInteresArr = new byte[intNoChars / 2];

            for (int i = 0; i < intNoChars; i += 2)
                bInteresArr[i / 2] = Convert.ToByte(p_strhexString.Substring(i, 2), 16);

            return bInteresArr;
        }

        /// <summary>
        /// This method is used to get the DateTime from the packed date and time values
        /// read from FAT16 file systems
        /// </summary>
        /// <param name="p_uiDate">Date in unsigned int</param>
        /// <param name="p_uiTime">Time in unsigned int</param>
        /// <returns>DateTime</returns>
        protected DateTime GetDateTime(uint p_uiDate, uint p_uiTime)
        {
            // Unpacks FAT packed fields. Date bits 15–9 are years counted from 1980, bits 8–5 the
            // month and bits 4–0 the day; time bits 15–11 are hours, 10–5 minutes and 4–0 seconds
            // in 2-second steps. The shifts run on 32-bit values, and the casts to ushort drop the
            // high bits, which isolates each field.
            ushort intYear = 0;
            ushort intMonth = 0;
            ushort intDay = 0;
            ushort intHour = 0;
            ushort intMin = 0;
            ushort intSec = 0;
            DateTime rdDateTime;
            rdDateTime = new DateTime();
            try
            {
                // A zero date means no date and gives DateTime.MinValue; the time is ignored.
                if (p_uiDate == 0)
                {
                    return DateTime.MinValue;
                }
                /*Year Calculation */
                intYear = (ushort)(p_uiDate >> 9);
                intYear += 1980;

                /*Month Calculation */
                intMonth = (ushort)(p_uiDate << 7);
                // Shifting left 7 and keeping 16 bits puts bits 8–5 at the top; shifting right 12
                // leaves the month.
                intMonth >>= 12;

                /*Day Calculation */
                intDay = (ushort)(p_uiDate << 11);
                // Shifting left 11 keeps only bits 4–0, at the top; shifting right 11 brings them
                // back down.
                intDay >>= 11;


                /*Hours Calculation */
                intHour = (ushort)(p_uiTime >> 11);


                /*Minutes Calculation */
                intMin = (ushort)(p_uiTime << 5);
                // Shifting left 5 drops the hours; shifting right 10 leaves bits 10–5, the
                // minutes.
                intMin >>= 10;

                /*Seconds Calculation */
                intSec = (ushort)(p_uiTime << 11);
                intSec >>= 11;

                // Stored seconds are halved: time 0x7C2F gives hour 15, minute 33 and a stored 15,
                // doubled to 30, that is 15:33:30.
                intSec *= 2;

                // Out-of-range fields, such as month 0 or hour 24, make the constructor throw. The
                // error is logged, and the default DateTime is returned.
                rdDateTime = new DateTime(intYear, intMonth, intDay, intHour, intMin, intSec);
            }
            catch (Exception ex)
            {
                m_objHelper.LogError(ex);
            }
            return rdDateTime;
        }

        /// <summary>
        /// Calculates details of file such as sectors contaioning actual data of file
        /// file name etc.
        /// </summary>
        /// <param name="p_objFile">SysFile</param>
        /// <param name="p_objShortFileEntry">FAT16CommonStructures.FATShortEntry</param>
        /// <param name="p_lngOffsetForRootDirectory"> offset for RootDirectory</param>
        /// <param name="p_lngOffset">lngOffset</param>
        /// <param name="p_strFileName">Name of the file to be read from this offset</param>
        /// <param name="p_intParentClusterNo">parent cluster number</param>
        /// <returns>bool, true if sucessfully calculated file information</returns>
        private bool CalculateFileInfo(out SysFile p_objFile, FAT16CommonStructures.FATShortEntry p_objShortFileEntry, long p_lngOffsetForRootDirectory, long p_lngOffset, string p_strFileName, int p_intParentClusterNo)
        {
            // Builds a SysFile from a short entry and records where its data lies as runs. Offsets
            // holds the absolute start of each contiguous cluster range, and Sizes holds its
            // length; SaveFile reads them as parallel lists. The FAT chain is walked one cluster
            // per step until the steps cover the file size or the chain ends. The parent is the
            // sector where p_intParentClusterNo starts, the same kind of key as folder node
            // numbers.
            UInt32 uintClusterNumber = 0;
            FileID objFileID = null;
            FolderID objFolderID = null;
            bool blnSUCCESSCALCFILE = false;
            Int64 lngFileSizeToProcess = 0;
            Int64 lngRunSize = 0;
            ulong ulntempclusternumber = 0;
            object objGeneric = null;

            string strParentFolderName = null;

            long lngTmpOffset = 0;
            long lngUpdatedOffset = 0;

            p_objFile = null;
            try
            {
                //file id for actual file
                p_objFile = new SysFile();
                objFileID = new FileID();
                p_objFile.Attributes = (int)p_objShortFileEntry.FileAttributes;

                if (p_objShortFileEntry.HighBit[0] != 0 || p_objShortFileEntry.HighBit[1] != 0)
                {
                    //Append the low part and the high part of the cluster no and make it one.
                    uintClusterNumber = AddHigherByteToStartCluster(p_objShortFileEntry.HighBit, p_objShortFileEntry.Location);
                }
                else
                {
                    uintClusterNumber = Convert.ToUInt32(p_objShortFileEntry.Location);
                }
                p_strFileName = RemoveInvalidChars(p_strFileName);

                // The node number is the offset of the file's directory entry.
                objFileID.FileNodeNumber = p_lngOffset;

                //Extraxt Parent Folder Information For the File.
                if (p_objFile.ParentFolderIDs == null)
                    p_objFile.ParentFolderIDs = new List<FolderID>();

                //Calculted the sector number containing the deleted extry
                objFolderID = new FolderID();
                // Cluster 0 maps to the root area: in the example layout 264192 / 512 = 516, the
                // root's own node number.
                objFolderID.FolderNodeNumber = GetClusterOffset(p_intParentClusterNo) / BytesPerSector;

                objFolderID.PartitionID = m_objAppVar.m_objPartition.PartitionID;
                p_objFile.ParentFolderIDs.Add(objFolderID);

                if (p_objShortFileEntry.FileName[0] == 0xE5)
                    p_objFile.Deleted = true;
                else
                    p_objFile.Deleted = false;

                //Extract File Name and its Proper Attributes.
                p_objFile.Name = p_strFileName;
                p_objFile.LastAccess = GetDateTime(p_objShortFileEntry.LastAccessDate, 0);
                p_objFile.Modified = GetDateTime(p_objShortFileEntry.ModifyDate, p_objShortFileEntry.ModifyTime);
                p_objFile.Created = GetDateTime(p_objShortFileEntry.CreateDate, p_objShortFileEntry.CreateTime);
                p_objFile.ActualSize = p_objShortFileEntry.SizeOfFile;
                // Size on disk is the whole clusters plus one: 5000 bytes with 2048-byte clusters
                // gives 2 × 2048 + 2048 = 6144. An empty file gives 0.
                if (p_objShortFileEntry.SizeOfFile == 0)
                    p_objFile.SizeOnDisk = p_objShortFileEntry.SizeOfFile;
                else
                    p_objFile.SizeOnDisk = (p_objShortFileEntry.SizeOfFile / BytesPerCluster) * BytesPerCluster + BytesPerCluster;

                if (p_objFile.Offsets == null)
                    p_objFile.Offsets = new List<long>();

                if (p_objFile.Sizes == null)
                    p_objFile.Sizes = new List<long>();

                p_objFile.IsDataResident = false;

                // The first run starts at the file's first cluster. An empty file with cluster
                // word 0 gets the root area's offset here.
                lngTmpOffset = GetClusterOffset(uintClusterNumber) + PartitionOffset;
                

                // eGetActualOffset may translate the offset into another position on the source. A
                // positive answer replaces the computed offset; 0 or less keeps it.
                if (eGetActualOffset != null)
                    lngUpdatedOffset = eGetActualOffset(lngTmpOffset);

                if (lngUpdatedOffset > 0)
                    p_objFile.Offsets.Add(lngUpdatedOffset);
                else
                    p_objFile.Offsets.Add(lngTmpOffset);

                // Example: 5000 bytes on 2048-byte clusters, chain 10 → 11 → 20 → end. Step 1
                // finds 11, which is contiguous, and the run grows to 2048. Step 2 finds 20, a
                // jump, so Offsets gains cluster 20's offset and Sizes gains 4096. Step 3 reaches
                // the end and breaks. The closing line adds 5000 − 4096 = 904, giving Sizes {4096,
                // 904}.
                while (lngFileSizeToProcess < p_objShortFileEntry.SizeOfFile)
                {                    
                    ulntempclusternumber = uintClusterNumber;
                    ulong tempValueFromFAT = CalculateNextClusterNumberFromFAT(ref uintClusterNumber);

                    // A result of 0, from an end mark or a failed read, ends the walk; so does a
                    // cluster whose entry points to itself.
                    if ((tempValueFromFAT == 0xfffffff || tempValueFromFAT == 0x00) || uintClusterNumber == tempValueFromFAT)
                        break;

                    //Logic to find next logical cluster number
                    if (Convert.ToBoolean(tempValueFromFAT))
                    {
                        // The difference is unsigned, so a chain that goes backwards, such as 20 →
                        // 15, also counts as a jump and starts a new run.
                        if (tempValueFromFAT - ulntempclusternumber != 1)
                        {
                            lngTmpOffset = GetClusterOffset((long)tempValueFromFAT) + PartitionOffset;

                            if (eGetActualOffset != null)
                                lngUpdatedOffset = eGetActualOffset(lngTmpOffset);

                            if (lngUpdatedOffset > 0)
                                p_objFile.Offsets.Add(lngUpdatedOffset);
                            else
                                p_objFile.Offsets.Add(lngTmpOffset);

                            // The finished run covers the contiguous steps so far plus the cluster
                            // it started with: one contiguous step before the jump gives 2048 +
                            // 2048.
                            p_objFile.Sizes.Add(lngRunSize + BytesPerCluster);
                            lngRunSize = 0;
                            lngFileSizeToProcess += BytesPerCluster;
                            uintClusterNumber = (UInt32)tempValueFromFAT;
                        }
                        else
                        {
                            uintClusterNumber = (UInt32)tempValueFromFAT;
                            lngRunSize += BytesPerCluster;
                            lngFileSizeToProcess += BytesPerCluster;
                        }
                    }
                    else
                    {
                        uintClusterNumber = (UInt32)tempValueFromFAT;
                        lngRunSize += BytesPerCluster;
                        lngFileSizeToProcess += BytesPerCluster;
                    }
                }

                // The last run ends with the file.
                p_objFile.Sizes.Add(p_objShortFileEntry.SizeOfFile - p_objFile.Sizes.Sum());

                // The ID and the parent are attached only after the run walk. If an exception
                // happens in between, the out object lacks them and false is returned.
                p_objFile.FileID = objFileID;
                p_objFile.FileID.ParentFolderID = objFolderID;

                objGeneric = p_objFile;
                // SetPath prefixes the parent's chain of registered folder names, giving one path
                // per parent ID.
                SetPath(ref objGeneric);

                if (p_objFile.FilePath != null)
                {
                    if (p_objFile.ParentFolderNames == null)
                        p_objFile.ParentFolderNames = new List<string>();

                    // Each path yields the name of its immediate parent:
                    // "P1\Root-Folder\Mail\a.pst" gives "Mail".
                    foreach (string strPath in p_objFile.FilePath)
                    {
                        if (!(string.IsNullOrEmpty(strPath)))
                        {
                            strParentFolderName = strPath;
                            strParentFolderName = strParentFolderName.Substring(0, strParentFolderName.LastIndexOf('\\'));
                            strParentFolderName = strParentFolderName.Substring(strParentFolderName.LastIndexOf('\\') + 1);
                            p_objFile.ParentFolderNames.Add(strParentFolderName);
                            strParentFolderName = string.Empty;
                        }
                    }
                }

                //Return true
                blnSUCCESSCALCFILE = true;
            }
            catch (Exception ex)
            {
                blnSUCCESSCALCFILE = false;
                m_objHelper.LogError(ex);
            }

            return blnSUCCESSCALCFILE;
        }

        /// <summary>
        /// What cluster * bytesPerCluster + RootDirOffset exceeds a cluster's offset by: the data
        /// area starts after the root area, with cluster 2.
        /// </summary>
        public int GetAdjustingValue(int sectorsPerCluster, int bytesPerCluster)
        {
            // In the example layout with 2048-byte clusters and a 32-sector root area: 2 × 2048 −
            // 32 × 512 = −12288. Cluster 2 therefore lands at 264192 + 4096 + 12288 = 280576,
            // right after the root area. On FAT32 the root term is 0, and the value is 2 ×
            // BytesPerCluster.
            return 2 * bytesPerCluster - RootDirSectors * BytesPerSector;
        }

        /// <summary>
        /// Sectors of the fixed FAT16 root area, from the root entry count at 17; FAT32 has none.
        /// </summary>
        private int RootDirSectors
        {
            // 512 root entries × 32 bytes / 512 = 32 sectors. FAT32 stores 0 in this field and
            // gets 0, which is how ReadNode and CalculateNextClusterNumberFromFAT tell the two
            // formats apart.
            get { return BitConverter.ToInt16(BootSectorBlock, 17) * 32 / BytesPerSector; }
        }

        /// <summary>
        /// The partition-relative offset of a cluster; cluster 0 is the FAT16 root area.
        /// </summary>
        private long GetClusterOffset(long p_lngClusterNo)
        {
            // Partition-relative; callers add PartitionOffset. Expanded, the value is
            // RootDirOffset + RootDirSectors × BytesPerSector + (cluster − 2) × BytesPerCluster,
            // so cluster 5 in the example lies at 280576 + 3 × 2048 = 286720.
            if (p_lngClusterNo == 0)
                return RootDirOffset;
            return p_lngClusterNo * BytesPerCluster + RootDirOffset - GetAdjustingValue(SectorsPerCluster, BytesPerCluster);
        }

        /// <summary>
        /// Calculates details of file such as sectors contaioning actual data of file
        /// file name etc.
        /// </summary>
        /// <param name="p_objFile">SysFile</param>
        /// <param name="p_objShortFileEntry">FAT16CommonStructures.FATShortEntry</param>
        /// <param name="p_lngOffsetForRootDirectory"> offset for RootDirectory</param>
        /// <param name="p_lngOffset">lngOffset</param>
        /// <param name="p_strFileName">Name of the file to be read from this offset</param>
        /// <param name="p_intParentClusterNo">parent cluster number</param>
        /// <param name="p_lngParentId">Parent ID</param>
        /// <returns>bool, true if sucessfully calculated file information</returns>
        private bool CalculateFileInfo(out SysFile p_objFile, FAT16CommonStructures.FATShortEntry p_objShortFileEntry, long p_lngOffsetForRootDirectory, long p_lngOffset, string p_strFileName, int p_intParentClusterNo, long p_lngParentId)
        {
            // Variant used by the third and fourth ReadNode overloads. The parent folder ID is
            // p_lngParentId whenever the parent cluster is positive, and the last run is sized
            // differently. Offsets are computed inline with the same formula as GetClusterOffset,
            // but without its cluster-0 case.
            UInt32 uintClusterNumber = 0;
            FileID objFileID = null;
            FolderID objFolderID = null;
            bool blnSUCCESSCALCFILE = false;
            Int64 lngFileSizeToProcess = 0;
            Int64 lngRunSize = 0;
            ulong ulntempclusternumber = 0;
            object objGeneric = null;

            string strParentFolderName = null;

            long lngOffset1 = 0;
            long lngOffset2 = 0;

            p_objFile = null;
            try
            {
                //file id for actual file
                p_objFile = new SysFile();
                objFileID = new FileID();
                p_objFile.Attributes = (int)p_objShortFileEntry.FileAttributes;

                if (p_objShortFileEntry.HighBit[0] != 0 || p_objShortFileEntry.HighBit[1] != 0)
                {
                    //Append the low part and the high part of the cluster no and make it one.
                    uintClusterNumber = AddHigherByteToStartCluster(p_objShortFileEntry.HighBit, p_objShortFileEntry.Location);
                }
                else
                {
                    uintClusterNumber = Convert.ToUInt32(p_objShortFileEntry.Location);
                }
                p_strFileName = RemoveInvalidChars(p_strFileName);

                objFileID.FileNodeNumber = p_lngOffset;

                //Extraxt Parent Folder Information For the File.
                if (p_objFile.ParentFolderIDs == null)
                    p_objFile.ParentFolderIDs = new List<FolderID>();

                objFolderID = new FolderID();
                // A parent cluster of 0 or less falls back to the root's sector, for example 516.
                if (p_intParentClusterNo <= 0)
                    objFolderID.FolderNodeNumber = GetClusterOffset(p_intParentClusterNo) / BytesPerSector;
                else
                    objFolderID.FolderNodeNumber = p_lngParentId;
                
                objFolderID.PartitionID = m_objAppVar.m_objPartition.PartitionID;
                p_objFile.ParentFolderIDs.Add(objFolderID);

                if (p_objShortFileEntry.FileName[0] == 0xE5)
                    p_objFile.Deleted = true;
                else
                    p_objFile.Deleted = false;

                //Extract File Name and its Proper Attributes.
                p_objFile.Name = p_strFileName;
                p_objFile.LastAccess = GetDateTime(p_objShortFileEntry.LastAccessDate, 0);
                p_objFile.Modified = GetDateTime(p_objShortFileEntry.ModifyDate, p_objShortFileEntry.ModifyTime);
                p_objFile.Created = GetDateTime(p_objShortFileEntry.CreateDate, p_objShortFileEntry.CreateTime);
                p_objFile.ActualSize = p_objShortFileEntry.SizeOfFile;
                if (p_objShortFileEntry.SizeOfFile == 0)
                    p_objFile.SizeOnDisk = p_objShortFileEntry.SizeOfFile;
                else
                    p_objFile.SizeOnDisk = (p_objShortFileEntry.SizeOfFile / BytesPerCluster) * BytesPerCluster + BytesPerCluster;

                if (p_objFile.Offsets == null)
                    p_objFile.Offsets = new List<long>();

                if (p_objFile.Sizes == null)
                    p_objFile.Sizes = new List<long>();
                
                p_objFile.IsDataResident = false;

                // Example: cluster 5 gives 5 × 2048 + 264192 + PartitionOffset + 12288 = 286720 +
                // PartitionOffset.
                lngOffset1 = uintClusterNumber * BytesPerCluster + RootDirOffset + (PartitionOffset - GetAdjustingValue(SectorsPerCluster, BytesPerCluster));

                if (eGetActualOffset != null)
                    lngOffset2 = eGetActualOffset(lngOffset1);

                if (lngOffset2 > 0)
                    p_objFile.Offsets.Add(lngOffset2);
                else
                    p_objFile.Offsets.Add(lngOffset1);

                while (lngFileSizeToProcess < p_objShortFileEntry.SizeOfFile)
                {
                    ulntempclusternumber = uintClusterNumber;
                    ulong tempValueFromFAT = CalculateNextClusterNumberFromFAT(ref uintClusterNumber);

                    if ((tempValueFromFAT == 0xfffffff || tempValueFromFAT == 0x00) || uintClusterNumber == tempValueFromFAT)
                        break;

                    //Logic to find next logical cluster number
                    if (Convert.ToBoolean(tempValueFromFAT))
                    {
                        if (tempValueFromFAT - ulntempclusternumber != 1)
                        {
                            lngOffset1 = (long)tempValueFromFAT * BytesPerCluster + RootDirOffset + (PartitionOffset - GetAdjustingValue(SectorsPerCluster, BytesPerCluster));

                            if (eGetActualOffset != null)
                                lngOffset2 = eGetActualOffset(lngOffset1);

                            if (lngOffset2 > 0)
                                p_objFile.Offsets.Add(lngOffset2);
                            else
                                p_objFile.Offsets.Add(lngOffset1);
                            
                            p_objFile.Sizes.Add(lngRunSize + BytesPerCluster);
                            lngRunSize = 0;
                            lngFileSizeToProcess += BytesPerCluster;
                            uintClusterNumber = (UInt32)tempValueFromFAT;
                        }
                        else
                        {
                            uintClusterNumber = (UInt32)tempValueFromFAT;
                            lngRunSize += BytesPerCluster;
                            lngFileSizeToProcess += BytesPerCluster;
                        }
                    }
                    else
                    {
                        uintClusterNumber = (UInt32)tempValueFromFAT;
                        lngRunSize += BytesPerCluster;
                        lngFileSizeToProcess += BytesPerCluster;
                    }
                }

                // After a jump, the last run is the contiguous steps since the jump plus one
                // cluster. With no jump, the single run is the file size. For the 5000-byte
                // example with chain 10 → 11 → 20 this gives Sizes {4096, 2048}.
                if (p_objFile.Sizes.Count != 0)
                    p_objFile.Sizes.Add(lngRunSize + BytesPerCluster);
                else
                    p_objFile.Sizes.Add(p_objShortFileEntry.SizeOfFile);

                
                p_objFile.FileID = objFileID;
                p_objFile.FileID.ParentFolderID = objFolderID;

                objGeneric = p_objFile;
                SetPath(ref objGeneric);

                if (p_objFile.FilePath != null)
                {
                    if (p_objFile.ParentFolderNames == null)
                        p_objFile.ParentFolderNames = new List<string>();

                    foreach (string strPath in p_objFile.FilePath)
                    {
                        if (!(string.IsNullOrEmpty(strPath)))
                        {
                            strParentFolderName = strPath;
                            strParentFolderName = strParentFolderName.Substring(0, strParentFolderName.LastIndexOf('\\'));
                            strParentFolderName = strParentFolderName.Substring(strParentFolderName.LastIndexOf('\\') + 1);
                            p_objFile.ParentFolderNames.Add(strParentFolderName);
                            strParentFolderName = string.Empty;
                        }
                    }
                }

                //Return true
                blnSUCCESSCALCFILE = true;
            }
            catch (Exception ex)
            {
                blnSUCCESSCALCFILE = false;
                m_objHelper.LogError(ex);
            }

            return blnSUCCESSCALCFILE;
        }

        /// <summary>
        /// This method is used to process the child nodes
        /// </summary>
        /// <returns>bool, true if successful</returns>
        private bool ProcessChildNodes()
        {
            // Drains SubDirectories breadth-first. Each dequeued folder's node number is
            // multiplied back into a byte offset and read with ReadDirEntry, whose reads may queue
            // more folders. Returns false when nothing was read; a null queue entry ends the drain
            // early.
            bool retVal = false;
            SysFolder objFolder = null;
            long lngOffset = 0;
            long lngParentID = 0;
            FAT16CommonStructures.FAT16FolderID objFolderId = null;
            bool blnRetVal = true;
            UInt32 uiClusterNumber = 0;

            // The queue is drained here, one folder after another. A call made while it drains
            // returns at once, so the stack does not grow with each folder.
            if (SubDirectories.Count == 0 || m_blnIsProcessingChildNodes)
                return retVal;

            // The flag is cleared in finally, so an exception during a folder read does not block
            // later drains.
            m_blnIsProcessingChildNodes = true;
            try
            {
                while (SubDirectories.Count > 0)
                {
                    objFolder = (SysFolder)SubDirectories.Dequeue();
                    if (objFolder == null)
                        return retVal;

                    objFolderId = (FAT16CommonStructures.FAT16FolderID)objFolder.FolderID;
                    lngParentID = objFolder.ParentFolderID * BytesPerSector;
                    // Example: node 560 with 512-byte sectors gives offset 286720. The sector
                    // number also goes in as the start cluster, which ReadNode uses only as the
                    // files' fallback parent until the folder's '.' entry supplies the real
                    // cluster.
                    uiClusterNumber = (UInt32)objFolderId.FolderNodeNumber;
                    lngOffset = uiClusterNumber * BytesPerSector;
                    // A folder whose read fails is passed over, and the drain goes on.
                    blnRetVal = ReadDirEntry(uiClusterNumber, lngOffset);
                    retVal = true;
                }
            }
            finally
            {
                m_blnIsProcessingChildNodes = false;
            }

            return retVal;
        }

        /// <summary>
        /// This method is used to read the meta data from the boot sector
        /// </summary>
        private void ReadMetaData()
        {
            // Parses the BIOS parameter block at fixed offsets: 11 bytes per sector, 13 sectors
            // per cluster, 14 reserved sectors, 16 FAT count and 22 sectors per FAT. A missing or
            // empty block leaves every field as it was, and a parse error is logged with the
            // fields read so far kept.
            MemoryStream ms = null;
            BinaryReader br = null;
            try
            {
                if (BootSectorBlock != null && BootSectorBlock.Length != 0)
                {
                    ms = new MemoryStream(BootSectorBlock);
                    br = new BinaryReader(ms);

                    if (br != null && ms != null)
                    {
                        ms.Position = 11;
                        BytesPerSector = br.ReadInt16();
                        SectorsPerCluster = br.ReadByte();
                        NoOfReservedSectors = br.ReadInt16();
                        NoOfFATs = br.ReadByte();
                        // Skips the root entry count (17), the 16-bit sector count (19) and the
                        // media byte (21) to reach offset 22.
                        ms.Position += 5;
                        SectorsPerFAT = br.ReadInt16();
                        if (SectorsPerFAT == 0)
                        {
                            // FAT32: sectors per FAT at 36 and the root directory's first cluster
                            // at 44. On FAT16 the root is the fixed area, cluster 0 here.
                            ms.Position = 36;
                            SectorsPerFAT = br.ReadInt32();
                            ms.Position = 44;
                            RootDirFirstCluster = br.ReadInt32();
                        }

                        // Both derived values depend on all the fields above, so they are computed
                        // last, after the FAT32 fields have replaced the FAT16 ones.
                        BytesPerCluster = BytesPerSector * SectorsPerCluster;
                        RootDirOffset = (NoOfReservedSectors + (NoOfFATs * SectorsPerFAT)) * (long)BytesPerSector;
                    }
                }
            }
            catch (Exception ex)
            {
                m_objHelper.LogError(ex);
            }
            finally
            {
                if (br != null)
                {
                    br.Close();
                    br = null;
                }

                if (ms != null)
                {
                    ms.Close();
                    ms = null;
                }
            }
        }

        //Add Object to collection 
        private void AddObjectInCollection(object p_objReadObject)
        {
            // Stores a folder in FolderIDToFolderObjMap and in its parent's child list, and gives
            // it an empty child list of its own; anything else goes to AddFileInCollection. A null
            // argument throws inside the try and is only logged.
            SysFolder objFolder = null;
            List<object> lstSubNodes = null;
            try
            {
                lstSubNodes = new List<object>();
                if (FolderToSubObjectsMap == null)
                    FolderToSubObjectsMap = new Dictionary<long, List<object>>();

                if (p_objReadObject.GetType() == typeof(SysFolder))
                {
                    objFolder = (SysFolder)p_objReadObject;

                    //if the name of the folder is "." we dont add this folders. instead we keep the reference of this folder id as current folder id.
                    if (objFolder != null && !(string.IsNullOrEmpty(objFolder.Name)) && objFolder.Name.Equals("."))
                        return;

                    if (FolderIDToFolderObjMap == null)
                        FolderIDToFolderObjMap = new Dictionary<int, SysFolder>();

                    // The first folder stored under a node number wins. A later folder with the
                    // same number is still added to its parent's list.
                    if (objFolder.FolderID != null && !(FolderIDToFolderObjMap.ContainsKey((int)objFolder.FolderID.FolderNodeNumber)))
                        FolderIDToFolderObjMap[(int)objFolder.FolderID.FolderNodeNumber] = objFolder;
                    
                    if (FolderToSubObjectsMap == null)
                        FolderToSubObjectsMap = new Dictionary<long, List<object>>();
                    if (!FolderToSubObjectsMap.ContainsKey(objFolder.ParentFolderID))
                    {
                        lstSubNodes.Add(objFolder);
                        FolderToSubObjectsMap.Add(objFolder.ParentFolderID, lstSubNodes);
                    }
                    else
                    {
                        lstSubNodes = FolderToSubObjectsMap[objFolder.ParentFolderID];
                        lstSubNodes.Add(objFolder);
                        FolderToSubObjectsMap[objFolder.ParentFolderID] = lstSubNodes;
                    }
                    lstSubNodes = new List<object>();
                    // Creating the empty list here lets GetFolderObjects return an empty array,
                    // not null, for a folder with no children.
                    if (!FolderToSubObjectsMap.ContainsKey(objFolder.FolderID.FolderNodeNumber))
                        FolderToSubObjectsMap.Add(objFolder.FolderID.FolderNodeNumber, lstSubNodes);
                }
                else
                {
                    // The fresh list is used only if the file's parent has no list yet.
                    lstSubNodes = AddFileInCollection(p_objReadObject, lstSubNodes);
                }
            }
            catch (Exception ex)
            {
                m_objHelper.LogError(ex);
            }
            finally
            {
                objFolder = null;
                lstSubNodes = null;
            }
        }

        //set path of actual file and its folder from its parent
        private void SetPath(ref object p_objGeneric)
        {
            // Fills FilePath for a file, one entry per parent folder ID, or FolderPath for a
            // folder. The names of registered ancestors are prefixed first, then the partition
            // name. Example: folder Mail with parent 516, the root named Root-Folder, in partition
            // P1, gives "P1\Root-Folder\Mail".
            SysFile objFile = null;
            SysFolder objFolder = null;
            string strPath = null;
            try
            {
                if (!(p_objGeneric == null))
                {
                    if (p_objGeneric.GetType() == typeof(SysFile))
                    {
                        objFile = (SysFile)p_objGeneric;
                        // A file's path starts from its own name and grows leftwards with each
                        // ancestor.
                        strPath = objFile.Name;
                        if (objFile.FilePath == null)
                            objFile.FilePath = new List<string>();

                        if ((!(objFile.ParentFolderIDs == null)) && (objFile.ParentFolderIDs.Count > 0))
                        {
                            for (int i = 0; i < objFile.ParentFolderIDs.Count; i++)
                            {
                                GetParentName((int)objFile.ParentFolderIDs[i].FolderNodeNumber, ref strPath);
                                strPath = GetCorrectPath(strPath);
                                objFile.FilePath.Add(strPath);
                            }
                        }
                    }
                    else if (p_objGeneric.GetType() == typeof(SysFolder))
                    {
                        objFolder = (SysFolder)p_objGeneric;
                        strPath = objFolder.Name;
                        GetParentName((int)objFolder.ParentFolderID, ref strPath);
                        strPath = GetCorrectPath(strPath);
                        objFolder.FolderPath = strPath;
                    }
                }
            }
            catch (Exception ex)
            {
                m_objHelper.LogError(ex);
            }
        }

        //This function is used to serialize the Dictionary objects
        public bool Serialize(string p_filePath)
        {
            // Writes m_objAppVar, with all maps, geometry and partition data, using
            // BinaryFormatter. Returns false for an empty path or any error.
            Stream stream = null;
            try
            {
                BinaryFormatter bf = new BinaryFormatter();
                if (string.IsNullOrEmpty(p_filePath))
                    return false;
                // FileMode.Create replaces an existing file.
                stream = File.Open(p_filePath, FileMode.Create);
                bf.Serialize(stream, m_objAppVar);
                return true;
            }
            catch (Exception ex)
            {
                m_objHelper.LogError(ex);
                return false;
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }
        }

        /// <summary>
        /// This function is used to deserialize the Dictionary objects
        /// </summary>
        /// <param name="p_filePath">p_filePath</param>
        /// <returns>returns bool</returns>
        public bool DeSerialize(string p_filePath)
        {
            // Replaces m_objAppVar wholesale with the stored object, so every property backed by
            // it takes the saved value. Event handlers, reader details and recorded file names on
            // this object stay as they were.
            Stream stream = null;
            try
            {
                BinaryFormatter bf = new BinaryFormatter();
                if (string.IsNullOrEmpty(p_filePath))
                    return false;
                if (!File.Exists(p_filePath))
                    return false;
                stream = File.Open(p_filePath, FileMode.Open);
                // The cast throws if the file holds another type. The catch then returns false,
                // and the previous state is kept, because the assignment never happens.
                m_objAppVar = (FAT16AppVariables)bf.Deserialize(stream);
                return true;
            }
            catch (Exception ex)
            {
                m_objHelper.LogError(ex);
                return false;
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }
        }

        /// <summary>
        /// This method is used to form correct path which will be used in the UI
        /// </summary>
        /// <param name="p_strPath"></param>
        /// <returns></returns>
        private string GetCorrectPath(string p_strPath)
        {
            // Prefixes the partition name and strips a leading '.' component: ".\Docs" becomes
            // "P1\Docs", and ".\." alone becomes "P1\". A null path is returned unchanged.
            if (p_strPath != null)
            {
                if (p_strPath.Equals(@".\."))
                {
                    p_strPath = PartitionName + '\\';
                }
                else
                {
                    // Only the first component is removed: ".\a\b" becomes "a\b".
                    if (p_strPath.StartsWith("."))
                        p_strPath = p_strPath.Remove(0, p_strPath.IndexOf("\\") + 1);
                    p_strPath = PartitionName + '\\' + p_strPath;
                }
            }
            return p_strPath;
        }

        /// <summary>
        /// Gets Path of parent folder
        /// </summary>
        /// <param name="p_intParentID"></param>
        /// <param name="p_strName"></param>
        /// <returns></returns>
        private bool GetParentName(int p_intParentID, ref string p_strName)
        {
            // Walks up from p_intParentID through FolderIDToFolderObjMap, prepending each folder's
            // name and a backslash, until an ID is missing from the map. The built path comes back
            // through p_strName, and the returned bool stays false.
            bool blnSuccess = false;
            SysFolder objFolder = null;
            try
            {
                while (FolderIDToFolderObjMap != null && FolderIDToFolderObjMap.ContainsKey(p_intParentID))
                {
                    objFolder = FolderIDToFolderObjMap[p_intParentID];
                    if (objFolder != null)
                        p_strName = objFolder.Name + '\\' + p_strName;

                    // A folder listed as its own parent ends the walk instead of looping.
                    if (objFolder.ParentFolderID == p_intParentID)
                        break;
                    else
                        p_intParentID = (int)objFolder.ParentFolderID;
                }
            }
            catch (Exception ex)
            {
                m_objHelper.LogError(ex);
            }
            return blnSuccess;
        }

        /// <summary>
        /// This method is used to Decode the entire byte in two parts
        /// allocutin bytes and data clusters for data run
        /// </summary>
        /// <param name="p_bytDataRunInfo">byte, ata run bytes</param>
        /// <param name="p_allocClusterBytes">bytes allocation cluster byte parameter</param>
        /// <param name="p_dataClustersBytes">bytes data cluster bytes parameter</param>
        /// <returns>bool, true if sucessful</returns>
        private bool DecodeDataRunByte(byte p_bytDataRunInfo, out int p_allocClusterBytes, out int p_dataClustersBytes)
        {
            // Splits a run header byte into its nibbles: 0x31 gives 1 in p_allocClusterBytes (low
            // nibble) and 3 in p_dataClustersBytes (high nibble). Returns true only when the low
            // nibble is nonzero.
            bool blnDataExist = false;
            p_allocClusterBytes = 0;
            p_dataClustersBytes = 0;
            try
            {
                p_allocClusterBytes = p_bytDataRunInfo & 0x0F;
                p_dataClustersBytes = p_bytDataRunInfo & 0xF0;
                p_dataClustersBytes = p_dataClustersBytes >> 4;
                if (p_allocClusterBytes > 0)
                    blnDataExist = true;
            }
            catch (Exception ex)
            {
                m_objHelper.LogError(ex);
            }
            return blnDataExist;
        }

        /// <summary>
        /// This method is used to convert bytes read as parameter to unint64 value
        /// </summary>
        /// <param name="binRead">binread</param>
        /// <param name="p_ibytesToRead">number of bytes to read</param>
        /// <returns>converted ulong value</returns>
        private UInt64 ConvertToUlong(BinaryReader binRead, int p_ibytesToRead)
        {
            // Reads up to 8 little-endian bytes into a ulong and multiplies by 0x1000: one byte
            // 0x02 gives 2 × 4096 = 8192. More than 8 bytes makes copyBytes throw; that is logged,
            // and 0 is returned.
            UInt64 ulgTmp = 0;
            try
            {
                byte[] byt = new byte[8];
                byte[] temp = binRead.ReadBytes(p_ibytesToRead);
                copyBytes(byt, temp);
                ulgTmp = System.BitConverter.ToUInt64(byt, 0);
                ulgTmp = ulgTmp * 0x1000;
            }
            catch (Exception ex)
            {
                m_objHelper.LogError(ex);
            }
            return ulgTmp;
        }

        //Copies source into the start of dest
        private void copyBytes(byte[] dest, byte[] source)
        {
            // Runs from the last index down. dest must be at least as long as source, or the first
            // write throws.
            for (int intIndex = source.Length - 1; intIndex >= 0; intIndex--)
                dest[intIndex] = source[intIndex];
        }

        /// <summary>
        /// This method is used to read the directory entry structure known to us
        /// </summary>
        /// <param name="p_lngOffset">offset for directory</param>
        /// <returns>bool, true if successful</returns>
        private bool ReadDirEntry(long p_lngOffset)
        {
            // Reads the directory at p_lngOffset through the first ReadNode overload, with 2 as
            // the fallback start cluster and the offset's sector as the parent. Unlike the
            // overload below, it does not drain the queue afterwards.
            bool retVal = false;
            UInt32 uintStartClusterNumber = 0;
            long lngParentID = 0;
            uintStartClusterNumber = 2;
            lngParentID = p_lngOffset / BytesPerSector;
            retVal = ReadNode(p_lngOffset, RootDirOffset, ref uintStartClusterNumber, lngParentID);
            return retVal;

        }

        /// <summary>
        /// to read the directory entry
        /// </summary>
        /// <param name="p_uintStartClusterNO">Start Cluster No</param>
        /// <param name="p_lngOffset">File pffset to be used to read file</param>
        /// <returns>bool, true successful</returns>
        private bool ReadDirEntry(UInt32 p_uintStartClusterNO, long p_lngOffset)
        {
            // Used by NormalScan and ProcessChildNodes: reads one directory and then drains
            // SubDirectories, so starting from the root it ends up walking the whole tree. The
            // parent ID is the offset's sector, for example 286720 / 512 = 560.
            bool retVal = false;
            UInt32 uintStartClusterNumber = 0;
            long lngParentID = 0;
            uintStartClusterNumber = p_uintStartClusterNO;
            lngParentID = p_lngOffset / BytesPerSector;
            retVal = ReadNode(p_lngOffset, RootDirOffset, ref uintStartClusterNumber, lngParentID);
            // Inside a running drain this returns at once, and that drain handles the newly queued
            // folders.
            ProcessChildNodes();
            return retVal;
        }

        /// <summary>
        /// This method is used to read the directoty entry with cluster information
        /// </summary>
        /// <param name="p_lngOffset">file offset</param>
        /// <param name="p_uintClusterNo">cluster number of the file</param>
        /// <param name="p_lngParentID">parent folder metainformation.</param>
        /// <returns>bool, true if successful</returns>
        private bool ReadDirEntry(long p_lngOffset, UInt32 p_uintClusterNo, long p_lngParentID)
        {
            bool retVal = false;
            // Reads through the third ReadNode overload, which drains the queue itself.
            retVal = ReadNode(p_lngOffset, RootDirOffset, p_uintClusterNo, p_lngParentID);
            return retVal;
        }

        /// <summary>
        /// This method is used to read the directory entry which has been deleted in the iteration.
        /// </summary>
        /// <param name="p_lngOffset">file offset for deleted entry</param>
        /// <param name="p_uintParentClusterNo">Parent cluster number</param>
        /// <param name="p_uintCurClusterNo">current cluster number</param>
        /// <param name="p_lngParentID">Parent Id</param>
        /// <returns>true if deleted entry successfuul found and parsed.</returns>
        private bool ReadDirEntry(long p_lngOffset, UInt32 p_uintParentClusterNo, UInt32 p_uintCurClusterNo, long p_lngParentID)
        {
            bool retVal = false;
            // Reads through the fourth ReadNode overload, which hangs stored folders under the
            // partition ID.
            retVal = ReadNode(p_lngOffset, RootDirOffset, p_uintParentClusterNo, p_uintCurClusterNo, p_lngParentID);
            return retVal;

        }

        /// <summary>
        /// This method is used to replace the invalid charater with "_" for path operation
        /// </summary>
        /// <param name="p_inputStr">input path string</param>
        /// <returns>string, string path with replaced valid values</returns>
        internal string RemoveInvalidPathChars(string p_inputStr)
        {
            // Replaces each character that Path.GetInvalidPathChars lists with '_'. Unlike
            // RemoveInvalidChars, it keeps directory separators and does not trim. A null input is
            // returned as null, with the exception swallowed.
            try
            {
                char[] chrArryInvalidChars = System.IO.Path.GetInvalidPathChars();
                foreach (char chrTemp in chrArryInvalidChars)
                {
                    p_inputStr = p_inputStr.Replace(chrTemp, '_');
                }
            }
            catch (Exception)
            {
            }
            return p_inputStr;
        }

        /// <summary>
        /// This function removes the invalid characters from the file or folder name to read.
        /// </summary>
        /// <param name="p_inputStr"></param>
        /// <returns></returns>
        internal string RemoveInvalidChars(string p_inputStr)
        {
            // Replaces every character that Path.GetInvalidFileNameChars lists with '_', then
            // trims: "a/b " becomes "a_b". The character set depends on the platform. A null input
            // is logged and returned as null.
            try
            {
                char[] chrArryInvalidChars = System.IO.Path.GetInvalidFileNameChars();
                foreach (char chrTemp in chrArryInvalidChars)
                {
                    p_inputStr = p_inputStr.Replace(chrTemp, '_');
                }
                p_inputStr = p_inputStr.Trim();

            }
            catch (Exception ex)
            {
                m_objHelper.LogError(ex);
            }
            return p_inputStr;
        }
        #endregion
    }
}
