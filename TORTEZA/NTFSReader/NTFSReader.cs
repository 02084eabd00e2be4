/*
 * Reads an NTFS volume through caller-supplied events and turns its MFT records into SysFile,
 * EDBFile and SysFolder objects. The constructor takes the geometry from the boot sector.
 * NormalScan then locates the MFT, parses record 0 and reads the other 1024-byte records, either
 * along the $MFT's runs or as one block, passing each record through ReadFileNode, ReadRecords and
 * the attribute readers. Parsed objects go into three maps (by file node, by folder node and by
 * parent folder) and are announced by events. Read and SaveFile later fetch file contents by the
 * stored Offsets and Sizes runs, and Serialize and DeSerialize persist the NTFSAppVar that holds
 * all state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Collections;
using TORTEZA.FileSystemReader;
using TORTEZA.FileSystemItems;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using log4net;
using log4net.Config;
using System.Diagnostics;

namespace TORTEZA.NTFSReader
{
    #region NTFSReader

    /// <summary>
    /// Implements IFileSystemReader. Every property below reads or writes a field of m_objAppVar,
    /// so all scan results and geometry live in that one NTFSAppVar. That object is what Serialize
    /// writes and what DeSerialize replaces.
    /// </summary>
    [Serializable]
    public class NTFSReader : IFileSystemReader
    {
        /// <summary>
        /// Shared by all instances and assigned once in the static constructor. Every catch block
        /// in the class writes its message and stack trace here.
        /// </summary>
        internal static ILog LogFile;

        #region Attribute Types

        /// <summary>
        /// Attribute type 0x10, standard information. ReadStandardFileInfo and
        /// ReadStandardFolderInfo take the created, modified and last-access times from it.
        /// </summary>
        private const int STANDARD_INFO = 0x10;
        /// <summary>
        /// Attribute type 0x20, attribute list. It points at extension records that hold further
        /// attributes of a file. Only the file branches of ReadRecords and ReadAttributes follow
        /// it.
        /// </summary>
        private const int ATTRIB_LIST = 0x20;
        /// <summary>
        /// Attribute type 0x30, file name. It gives the parent folder's record number, the flags
        /// that tell folders from files, and the name with its namespace byte.
        /// </summary>
        private const int FILE_NAME = 0x30;
        /// <summary>
        /// Attribute type 0x80, data. ReadDataInfo reads its run list, or the position of its
        /// resident content, into the file's Offsets and Sizes.
        /// </summary>
        private const int DATA = 0x80;

        #endregion

        #region Events

        /// <summary>
        /// Raised with each SysFile or EDBFile that passes the scan filter, from RaiseFileEvent,
        /// ApplyFilter and GetAllFiles.
        /// </summary>
        public event DelFileFound eFileFoundEvent;
        /// <summary>
        /// Raised for the synthetic Root-Folder and Orphan folders and for every parsed folder
        /// whose name is not ".".
        /// </summary>
        public event DelFolderFound eFolderFoundEvent;
        /// <summary>
        /// The only way bytes are read. It is called as (out buffer, absolute offset, length) and
        /// returns the count read; 0 and -1 end the calling loops. Without a handler, NormalScan
        /// does nothing but run CheckEDBFiles.
        /// </summary>
        public event DelGetBuffer eGetBufferEvent;
        /// <summary>
        /// Given an absolute run start computed by ReadDataInfo. A positive result is stored in
        /// place of that start; any other result keeps the computed value.
        /// </summary>
        public event DelGetActualOffset eGetActualOffset;
        /// <summary>
        /// Receives scan progress from 0 to 100. NormalScan raises it only when the value grows.
        /// </summary>
        public event UpdatePercent eUpdatePercent;

        #endregion

        #region Properties

        /// <summary>
        /// Raw boot sector. ReadMetaData takes the sector and cluster sizes from it, and NormalScan
        /// takes the MFT cluster number at 0x30. GetPartitionInfo reads its own boot sector
        /// argument instead.
        /// </summary>
        public byte[] BootSectorBlock {
            get { return m_objAppVar.m_btBootSectorBlock; }
            set { m_objAppVar.m_btBootSectorBlock = value; }
        }

        /// <summary>
        /// Used as the first path element. GetCorrectPath puts it in front of every file and folder
        /// path, and NormalScan puts it in front of the Orphan folder path.
        /// </summary>
        public String PartitionName {
            get { return m_objAppVar.m_strPartitionName; }
            set { m_objAppVar.m_strPartitionName = value; }
        }
        /// <summary>
        /// Empty after the parameterless constructor; a fresh GUID string after the
        /// FileSystemReaderParams constructor.
        /// </summary>
        public String ReaderID {
            get { return m_objAppVar.m_strReaderID; }
            set { m_objAppVar.m_strReaderID = value; }
        }
        /// <summary>
        /// Its ALL flag makes ReadRecords store and raise every file. Otherwise ApplyFilter keeps
        /// only files whose extension matches ReaderDetails or one of the per-format flags.
        /// </summary>
        public SCAN_FILTER ScanFilter {
            get { return m_objAppVar.m_stScanFilter; }
            set { m_objAppVar.m_stScanFilter = value; }
        }

        /// <summary>
        /// Files keyed by FileNodeNumber written as a decimal string; values are SysFile or
        /// EDBFile. AddFileInCollection keeps the first object stored under a key, so a later
        /// object with the same key is not stored.
        /// </summary>
        public Dictionary<string, object> FileIDToFileObjMap {
            get { return m_objAppVar.m_dictFileIDToFileObjMap; }
            set { m_objAppVar.m_dictFileIDToFileObjMap = value; }
        }
        /// <summary>
        /// Children of each folder, keyed by the parent's node number. The lists mix SysFile,
        /// EDBFile and SysFolder objects. Key 5 holds the root's children, and a file with several
        /// parent ids appears in several lists.
        /// </summary>
        public Dictionary<long, List<Object>> FolderToSubObjectsMap {
            get { return m_objAppVar.m_dictFolderToSubObjectsMap; }
            set { m_objAppVar.m_dictFolderToSubObjectsMap = value; }
        }
        /// <summary>
        /// Folders keyed by node number cast to int; the first folder stored under a number is
        /// kept. SetPath reads key 5 directly, so the root folder must be added before any record
        /// is parsed.
        /// </summary>
        public Dictionary<int, SysFolder> FolderIDToFolderObjMap {
            get { return m_objAppVar.m_dictFolderIDToFolderObjMap; }
            set { m_objAppVar.m_dictFolderIDToFolderObjMap = value; }
        }

        // Metadata
        public Int16 BytesPerSector {
            get { return m_objAppVar.m_shrtBytesPerSector; }
            set { m_objAppVar.m_shrtBytesPerSector = value; }
        }
        /// <summary>
        /// Filled by ReadMetaData with eight bytes read from boot-sector offset 13. It therefore
        /// matches the one-byte sectors-per-cluster count only while the seven bytes after that
        /// count are zero.
        /// </summary>
        public Int64 SectorsPerCluster {
            get { return m_objAppVar.m_lngSectorsPerCluster; }
            set { m_objAppVar.m_lngSectorsPerCluster = value; }
        }
        /// <summary>
        /// BytesPerSector times SectorsPerCluster, for example 512 × 8 = 4096. Run-list lengths and
        /// offsets are counted in clusters and multiplied by this value. It is -1 until
        /// ReadMetaData runs.
        /// </summary>
        public Int32 BytesPerCluster {
            get { return m_objAppVar.m_intBytesPerCluster; }
            set { m_objAppVar.m_intBytesPerCluster = value; }
        }
        /// <summary>
        /// Byte offset of the MFT from the partition start: the boot sector's MFT cluster number
        /// times BytesPerCluster. GetMFTRecordOffset falls back on it while the $MFT runs are
        /// unknown.
        /// </summary>
        public UInt32 MFTStartOffset {
            get { return m_objAppVar.m_intMFTStartOffset; }
            set { m_objAppVar.m_intMFTStartOffset = value; }
        }
        /// <summary>
        /// Number of 1024-byte MFT records used by the sequential scan. If it is 0 when the $MFT
        /// record is parsed, ReadRecords sets it to the $MFT's SizeOnDisk divided by 1024.
        /// </summary>
        public Int32 TotalMFTEntries {
            get { return m_objAppVar.m_intTotalMFTEntries; }
            set { m_objAppVar.m_intTotalMFTEntries = value; }
        }
        public Int32 NoOfMFTEntries {
            get { return m_objAppVar.m_intNoOfMFTEntries; }
            set { m_objAppVar.m_intNoOfMFTEntries = value; }
        }
        /// <summary>
        /// Absolute position of the partition, added to volume-relative positions before they reach
        /// eGetBufferEvent. Offsets stored in SysFile objects already include it.
        /// </summary>
        public Int64 PartitionOffset {
            get { return m_objAppVar.m_intPartitionOffset; }
            set { m_objAppVar.m_intPartitionOffset = value; }
        }
        /// <summary>
        /// Each entry gives a comma-separated extension list such as "*.pst,*.ost", a file or
        /// folder type and a name. Used by ApplyFilter, GetAllFiles and the naming rules of
        /// SaveFile.
        /// </summary>
        public List<ReaderDetails> ReaderDetails {
            get { return m_objAppVar.m_lstReaderDetails; }
            set { m_objAppVar.m_lstReaderDetails = value; }
        }
        #endregion

        #region Public Methods

        #region Constructor

        /// <summary>
        /// Runs once per process before any instance exists, so LogFile is set for every later
        /// constructor and catch block.
        /// </summary>
        static NTFSReader()
        {
            LogFile = LogManager.GetLogger("NTFS Reader");
        }

        /// <summary>
        /// Builds an empty reader: the maps are empty, ReaderID is empty and the geometry stays -1
        /// because no boot sector is parsed here. NormalScan reads BootSectorBlock and
        /// BytesPerCluster, so with this constructor those must be assigned before a scan, or the
        /// state loaded through DeSerialize.
        /// </summary>
        public NTFSReader()
        {
            Savecount = 0;
            OffsetNullFailCount = 0;
            catchBlockFail = 0;
            m_objListFilename = null;
            lstSaveFile = null;
            // Must exist before any property below is assigned, because each property writes into
            // it.
            m_objAppVar = new NTFSAppVar();
            this.BootSectorBlock = null;
            this.BytesPerSector = -1;
            this.BytesPerCluster = -1;
            this.SectorsPerCluster = -1;
            this.FolderToSubObjectsMap = new Dictionary<long, List<Object>>();
            this.FileIDToFileObjMap = new Dictionary<string, object>();
            this.FolderIDToFolderObjMap = new Dictionary<int, SysFolder>();
            this.ReaderID = String.Empty;
            m_objAppVar.m_blStopScan = false;
            m_objListFilename = new List<string>();
            // Loads the log4net settings from the application configuration file.
            XmlConfigurator.Configure();
        }
        /// <summary>
        /// Builds a reader ready for NormalScan. It parses the boot sector from the parameters,
        /// creates fresh maps and a GUID ReaderID, and records the partition whose id every folder
        /// id will carry.
        /// </summary>
        public NTFSReader(FileSystemReaderParams p_objFSReaderParams)
        {
            Savecount = 0;
            OffsetNullFailCount = 0;
            catchBlockFail = 0;
            m_objListFilename = null;
            lstSaveFile = null;
            XmlConfigurator.Configure();
            // Created before BootSectorBlock is assigned and before ReadMetaData runs, because
            // both go through m_objAppVar. In the reverse order they would meet a null
            // m_objAppVar.
            m_objAppVar = new NTFSAppVar();
            m_objAppVar.m_blStopScan = false;
            this.BootSectorBlock = p_objFSReaderParams.BootSectorBlock;
            // Fills BytesPerSector, SectorsPerCluster and BytesPerCluster from the boot sector
            // just stored. A null or empty block leaves them unchanged.
            ReadMetaData();

            lstSaveFile = new List<string>();
            this.FolderToSubObjectsMap = new Dictionary<long, List<Object>>();
            this.FolderIDToFolderObjMap = new Dictionary<int, SysFolder>();
            this.FileIDToFileObjMap = new Dictionary<string, object>();
            m_objListFilename = new List<string>();
            // Each reader gets its own id, so two readers over the same image still differ.
            this.ReaderID = Guid.NewGuid().ToString();
            // PartitionOffset is assigned only when PartitionInfo is given.
            if (p_objFSReaderParams.PartitionInfo != null)
                this.PartitionOffset = p_objFSReaderParams.PartitionInfo.Offset;
            this.PartitionName = p_objFSReaderParams.PartitionName;
            if (p_objFSReaderParams.PartitionInfo != null)
                m_objAppVar.m_objPartition = p_objFSReaderParams.PartitionInfo;
            else
            {
                // Without partition data, a placeholder PartitionInfo is made with offset id 0 and
                // the caller's ReaderID. ReadFileNode, ReadFileNameInfo and NormalScan read
                // m_objPartition.PartitionID for every folder id, so it must not be null.
                m_objAppVar.m_objPartition = new PartitionInfo();
                m_objAppVar.m_objPartition.PartitionID = new PartitionId();
                m_objAppVar.m_objPartition.PartitionID.PartitionIdOrOffset = 0;
                m_objAppVar.m_objPartition.PartitionID.ReaderId = p_objFSReaderParams.ReaderID;
            }
        }
        #endregion

        #region StopScan
        /// <summary>
        /// Sets the flag that NormalScan checks before each record. The scan stops at the next
        /// check and clears the flag, so the next scan runs in full.
        /// </summary>
        public void StopScan()
        {
            if (m_objAppVar != null)
                m_objAppVar.m_blStopScan = true;
        }
        #endregion

        #region GetRootDirectoryFiles

        /// <summary>
        /// Returns the files directly under the root (node 5) from a completed scan. It leaves out
        /// unnamed entries and names that start with "$", which are the NTFS metadata files.
        /// Returns null, not an empty list, when the root is unknown or holds no such file.
        /// </summary>
        public List<SysFile> GetRootDirectoryFiles()
        {
            List<SysFile> objListOfFilesFolders = null;
            List<Object> objListCandidate = null;
            SysFile objFileEvidenceInfoCandidate = null;

            // look up the objects of the root folder
            if (FolderToSubObjectsMap.TryGetValue(5, out objListCandidate))
            {
                foreach (Object objReadObjectIterator in objListCandidate)
                {
                    // GetType is compared exactly, so EDBFile objects and folders in the root list
                    // are not returned.
                    if (objReadObjectIterator != null && objReadObjectIterator.GetType() == typeof(SysFile))
                    {
                        objFileEvidenceInfoCandidate = ((SysFile)objReadObjectIterator);

                        if (objFileEvidenceInfoCandidate != null && !String.IsNullOrEmpty(objFileEvidenceInfoCandidate.Name) && !objFileEvidenceInfoCandidate.Name.StartsWith("$"))
                        {
                            if (objListOfFilesFolders == null) objListOfFilesFolders = new List<SysFile>();
                            objListOfFilesFolders.Add(objFileEvidenceInfoCandidate);
                        }
                    }
                }
            }

            return objListOfFilesFolders;
        }

        #endregion

        #region NormalScan

        /// <summary>
        /// Main scan. It reads the $MFT location from the boot sector, creates the Root-Folder and
        /// Orphan folders, parses record 0, reads the remaining records and finishes with
        /// CheckEDBFiles. It returns true unless an exception escapes. Records that fail to read or
        /// parse are skipped, so true does not mean every record was read.
        /// </summary>
        public bool NormalScan(FSReaderScanParams p_objScanParams)
        {
            #region Local Variable Declaration.

            bool blRetValue = false;
            BinaryReader binRead = null;
            MemoryStream memStream = null;
            byte[] bytBuffer = null;
            UInt32 intRelativeOffset = 0;
            int iActualBytesRead = 0;
            UInt32 intAbsoluteOffset = 0;
            int iCurrentProgress = 0;
            // Counts records in the sequential scan; in the run-based scan it indexes the $MFT's
            // Offsets list.
            int iCntrFiles = 1;

            #endregion

            try
            {
                if (eGetBufferEvent != null)
                {
                    #region Initialize

                    // A null parameter keeps the filter and reader details already set.
                    if (p_objScanParams != null)
                    {
                        this.ScanFilter = p_objScanParams.ScanFilter;
                        this.ReaderDetails = p_objScanParams.ReaderDetails;
                    }
                    // A null BootSectorBlock throws here, and NormalScan logs the exception and
                    // returns false.
                    memStream = new MemoryStream(BootSectorBlock);
                    binRead = new BinaryReader(memStream);

                    // Go to $MFT cluster number
                    memStream.Position = 0x30;
                    // Low 32 bits of the MFT's starting cluster number, which the boot sector
                    // stores as a 64-bit value at 0x30.
                    intRelativeOffset = binRead.ReadUInt32();
                    intAbsoluteOffset = intRelativeOffset;

                    // Converts the cluster number to a byte offset within the partition, in UInt32
                    // arithmetic. For example, cluster 4 with 4096-byte clusters gives 16384.
                    intRelativeOffset = intRelativeOffset * (UInt32)BytesPerCluster;
                    intAbsoluteOffset = intRelativeOffset;
                    MFTStartOffset = intRelativeOffset;

                    // read $MFT file which is the first file in MFT table
                    iActualBytesRead = eGetBufferEvent(out bytBuffer, intRelativeOffset + PartitionOffset, 1024);
                    #region Creation of Root-Folder and Orphan
                    // Root-Folder stands for the volume root, record 5. It is stored before any
                    // record is parsed because SetPath looks up key 5 for every path. Its parent
                    // id is the partition's id, which places it above everything else.
                    SysFolder objRootFolder = new SysFolder();
                    objRootFolder.FolderPath = @"\Root-Folder";
                    objRootFolder.Name = @"Root-Folder";
                    objRootFolder.FolderType = SysFolderType.PARTITION;
                    FolderID objRootFID = new FolderID();
                    objRootFID.FolderNodeNumber = 5;
                    objRootFID.PartitionID = m_objAppVar.m_objPartition.PartitionID;
                    objRootFolder.FolderID = objRootFID;
                    objRootFolder.ParentFolderID = m_objAppVar.m_objPartition.PartitionID.PartitionIdOrOffset;
                    AddObjectInCollection(objRootFolder);
                    if (eFolderFoundEvent != null)
                        eFolderFoundEvent(objRootFolder);

                    // Orphan is a synthetic folder under the root. Its path is set only when the
                    // root is found in FolderIDToFolderObjMap, where AddObjectInCollection has
                    // just stored it unless it threw.
                    SysFolder objOrphanFolder = new SysFolder();
                    FolderID objOrphanFID;
                    if (FolderIDToFolderObjMap != null)
                    {
                        if (FolderIDToFolderObjMap.ContainsKey(5))
                        {
                            SysFolder objRootFolderKey = FolderIDToFolderObjMap[5];
                            if (objRootFolderKey != null)
                                objOrphanFolder.FolderPath = PartitionName + @"\" + objRootFolderKey.Name + @"\Orphan";
                        }
                    }
                    objOrphanFolder.Name = "Orphan";
                    objOrphanFolder.FolderType = SysFolderType.PARTITION;
                    objOrphanFID = new FolderID();
                    objOrphanFID.FolderNodeNumber = 12345;
                    objOrphanFID.PartitionID = m_objAppVar.m_objPartition.PartitionID;
                    objOrphanFolder.FolderID = objOrphanFID;
                    objOrphanFolder.ParentFolderID = 5;
                    AddObjectInCollection(objOrphanFolder);
                    if (eFolderFoundEvent != null)
                        eFolderFoundEvent(objOrphanFolder);
                   
                  #endregion
                    // Puts the two sector-end bytes back from the update sequence array before
                    // ReadFileNode parses record 0.
                    UpdateSequenceBytes(ref bytBuffer);

                    /* Get MFT info and then read each file node in MFT */
                    ReadFileNode(bytBuffer, intRelativeOffset + PartitionOffset);

                    #endregion

                    #region Modified MFT File Scan
                    // Parsing record 0 sets m_objMFTFile through ReadRecords when the record is
                    // named $MFT. With it, records are read along the $MFT's own runs, which
                    // follows a fragmented MFT. Without it, the else branch reads records back to
                    // back from MFTStartOffset.
                    if(m_objAppVar.m_objMFTFile != null)
                    {
                        // Record 0 is read again with run 0 and skipped as a second $MFT.
                        // lngBytesPassed counts the bytes passed across all runs, for progress.
                        long lngBytesPassed = 1024;
                        long lngReadSize = 0;
                        iCntrFiles = 0;
                        long lngRunOffset = 0;

                        // The $MFT's Sizes and Offsets are parallel lists: each run's length in
                        // bytes and its absolute start.
                        foreach (long lngRunSize in m_objAppVar.m_objMFTFile.Sizes)
                        {
                            lngRunOffset = 0;
                            // Each run is read in 1024-byte records.
                            lngReadSize = 1024;

                            // StopScan ends the pass at the next record.
                            while (lngRunOffset < lngRunSize && !m_objAppVar.m_blStopScan)
                            {
                                try
                                {
                                    // A run whose length is not a multiple of 1024 ends with a
                                    // shorter read. That read counts toward progress but is not
                                    // parsed, because only full 1024-byte reads are checked for a
                                    // record.
                                    if ((lngRunOffset + lngReadSize) > lngRunSize)
                                        lngReadSize = lngRunSize - lngRunOffset;

                                    // Offsets already include PartitionOffset, so the position
                                    // goes to eGetBufferEvent unchanged and also to ReadFileNode
                                    // as the record's absolute offset.
                                    iActualBytesRead = eGetBufferEvent(out bytBuffer, lngRunOffset + m_objAppVar.m_objMFTFile.Offsets[iCntrFiles], lngReadSize);

                                    if (iActualBytesRead == 1024)
                                    {
                                        // Only the four-byte FILE signature is checked here; the
                                        // sequential path below also requires the fifth byte to be
                                        // '0'.
                                        if (bytBuffer != null
                                            && bytBuffer.Length > 5
                                            && bytBuffer[0] == 'F'
                                            && bytBuffer[1] == 'I'
                                            && bytBuffer[2] == 'L'
                                            && bytBuffer[3] == 'E')
                                        {
                                            /* Update of File node buffer.. Modify with positions at the end of Every 512 bytes.*/
                                            UpdateSequenceBytes(ref bytBuffer);

                                            /* Get MFT info and then read each file node in MFT | Offsets Modified Correct Offset*/
                                            ReadFileNode(bytBuffer, lngRunOffset + m_objAppVar.m_objMFTFile.Offsets[iCntrFiles]);
                                        }

                                        // Progress is the share of $MFT bytes passed. For example,
                                        // 512 KB into a 2 MB $MFT gives 25. Only increases are
                                        // reported, and the last record gives 100.
                                        int iProgress = (int)Math.Min(100, (lngBytesPassed * 100) / m_objAppVar.m_objMFTFile.ActualSize);
                                        if (eUpdatePercent != null && iProgress > iCurrentProgress)
                                        {
                                            eUpdatePercent(iProgress);
                                            iCurrentProgress = iProgress;
                                        }
                                    }

                                    // A read of 0 ends this run only; the foreach moves on to the
                                    // next run.
                                    if (iActualBytesRead == 0)
                                    {
                                        LogFile.Error("Actual bytes read found 0...!!");
                                        break;
                                    }
                                    // -1 also ends this run, without a log entry.
                                    if (-1 == iActualBytesRead)
                                        break;

                                    // Positions move by the bytes actually read, so a short read
                                    // is followed directly by the bytes after it.
                                    lngBytesPassed += iActualBytesRead;
                                    lngRunOffset += iActualBytesRead;
                                    bytBuffer = null;
                                }
                                catch
                                {
                                    // Any exception while reading or parsing ends the current run;
                                    // later runs are still read.
                                    break;
                                }
                            }
                            // Moves to the next run's start in Offsets, keeping it in step with
                            // the Sizes being iterated.
                            iCntrFiles++;
                        }
                        // The stop flag is cleared so that a later scan runs.
                        m_objAppVar.m_blStopScan = false;
                    }
                    #endregion
                    #region Actual MFT File Scan
                    else if (TotalMFTEntries > 0)
                    {
                        // Record 0 has already been read, so the sequential scan starts at record
                        // 1 and adds 1024 to the MFT offset per record. With TotalMFTEntries 1000
                        // it reads records 1 to 999, and the last progress value is 1000 × 100 /
                        // 1000 = 100.
                        iCntrFiles = 1;
                        while (iCntrFiles < TotalMFTEntries)
                        {
                            // if stop scan is true, roll back
                            if (m_objAppVar.m_blStopScan)
                            {
                                // The flag is cleared so that a later scan is not stopped at its
                                // first record.
                                m_objAppVar.m_blStopScan = false;
                                break;
                            }
                            // intAbsoluteOffset is relative to the partition; PartitionOffset is
                            // added at the read.
                            intAbsoluteOffset = intAbsoluteOffset + 1024;

                            iActualBytesRead = eGetBufferEvent(out bytBuffer, intAbsoluteOffset + PartitionOffset, 1024);
                            // Every record read counts toward the limit, FILE record or not.
                            iCntrFiles++;

                            if (iActualBytesRead == 1024)
                            {
                                // A record is parsed only when the full 1024 bytes came back and
                                // start with FILE0. Anything else is skipped but still counted.
                                if (bytBuffer != null
                                    && bytBuffer.Length > 5
                                    && bytBuffer[0] == 'F'
                                    && bytBuffer[1] == 'I'
                                    && bytBuffer[2] == 'L'
                                    && bytBuffer[3] == 'E'
                                    && bytBuffer[4] == '0')
                                {
                                    /* Update of File node buffer.. */
                                    UpdateSequenceBytes(ref bytBuffer);

                                    /* Get MFT info and then read each file node in MFT */
                                    if (ReadFileNode(bytBuffer, intAbsoluteOffset + PartitionOffset))
                                    {
                                        int iProgress = 0;

                                        // Progress is reported only for records that ReadFileNode
                                        // parsed. For example, record counter 250 of 1000 gives
                                        // 25.
                                        iProgress = (int)((iCntrFiles * 100) / TotalMFTEntries);
                                        if (eUpdatePercent != null)
                                        {
                                            if (iProgress > iCurrentProgress)
                                            {
                                                eUpdatePercent(iProgress);
                                                iCurrentProgress = iProgress;
                                            }
                                        }
                                    }
                                }
                            }

                            // A failed read stops the sequential scan, unlike the run-based scan,
                            // which moves on to the next run.
                            if (0 == iActualBytesRead || -1 == iActualBytesRead)
                            {
                                LogFile.Error("Actual bytes read found 0...!!");
                                break;
                            }
                        }
                    }
                    #endregion
                }
                // Runs after either scan path, also when eGetBufferEvent is not set or the scan
                // was stopped. It links each EDBFile to a matching file in its folder.
                CheckEDBFiles();
                blRetValue = true;
            }
            catch (System.Exception ex)
            {
                // Any exception escaping the scan gives false; objects already stored and
                // announced stay in the maps.
                blRetValue = false;
                LogFile.Error(ex.Message);
                LogFile.Error(ex.StackTrace);
            }
            finally
            {
                if (binRead != null)
                {
                    binRead.Close();
                    binRead = null;
                }

                if (memStream != null)
                {
                    memStream.Close();
                    memStream = null;
                }

                bytBuffer = null;
            }

            return blRetValue;
        }
        #endregion

        #region Serialize

        /// <summary>
        /// Writes the whole m_objAppVar (geometry, partition and the three maps) with
        /// BinaryFormatter, overwriting any file at the path. Returns false for an empty path or
        /// any exception, which is logged. The stream is closed in every case.
        /// </summary>
        public bool Serialize(string p_filePath)
        {
            Stream stream = null;
            try
            {
                // write the scan data to file
                BinaryFormatter bFormatter = new BinaryFormatter();
                if (String.IsNullOrEmpty(p_filePath))
                    return false;
                stream = File.Open(p_filePath, FileMode.Create);
                bFormatter.Serialize(stream, m_objAppVar);
                return true;
            }
            catch (System.Exception ex)
            {
                LogFile.Error(ex.Message);
                LogFile.Error(ex.StackTrace.ToString());
                return false;
            }
            finally
            {
                if(stream != null)
                    stream.Close();
            }
        }

        #endregion
     
        #region DeSerialize

        /// <summary>
        /// Replaces m_objAppVar with the object stored at the path, using AppVarBinder to limit
        /// which types may be created. An empty path or a missing file gives false without logging.
        /// On any failure the current state is kept, because m_objAppVar is assigned only after
        /// Deserialize returns.
        /// </summary>
        public bool DeSerialize(String p_filePath)
        {
            Stream stream = null;
            try
            {
                // read the scan data from file
                BinaryFormatter bFormaterator = new BinaryFormatter();
                // Set before Deserialize, so every type name in the stream passes through
                // AppVarBinder.BindToType.
                bFormaterator.Binder = new AppVarBinder();
                if (String.IsNullOrEmpty(p_filePath))
                    return false;
                if (!File.Exists(p_filePath))
                    return false;
                stream = File.Open(p_filePath, FileMode.Open);
                // The cast throws if the stored root object is not an NTFSAppVar; the catch turns
                // this into false.
                m_objAppVar = (NTFSAppVar)bFormaterator.Deserialize(stream);
                return true;
            }
            catch (System.Exception ex)
            {
                LogFile.Error(ex.Message);
                LogFile.Error(ex.StackTrace.ToString());
                return false;
            }
            finally
            {
                if(stream != null)
                    stream.Close();
            }
        }

        #endregion

        #region ReadFileNodes

        /// <summary>
        /// Looks up each id in FileIDToFileObjMap and rebuilds every entry of the file's FilePath
        /// from the stored folder objects rather than from disk. One unknown id makes the whole
        /// result null. The rebuilt paths overwrite FilePath on the stored objects and, unlike
        /// SetPath's, have no PartitionName in front.
        /// </summary>
        public SysFile[] ReadFileNodes(FileID[] p_objFileIDs)
        {
            SysFile[] objArySysFiles = null;
            int intArrayIndex = 0;
            string strAbsPath = null;

            objArySysFiles = new SysFile[p_objFileIDs.Length];

            foreach (FileID objFileID in p_objFileIDs)
            {
                if (FileIDToFileObjMap.ContainsKey(objFileID.FileNodeNumber.ToString()))
                {
                    SysFile objFileBuf = (SysFile)(FileIDToFileObjMap[objFileID.FileNodeNumber.ToString()]);
                    objArySysFiles[intArrayIndex] = objFileBuf;

                    // FilePath and ParentFolderIDs are indexed together: SetPath adds one path per
                    // parent id, in the same order.
                    for (int iCounter = 0; iCounter < objFileBuf.FilePath.Count; iCounter++)
                    {
                        strAbsPath = objFileBuf.Name;
                        int iParentID = (int)objFileBuf.ParentFolderIDs[iCounter].FolderNodeNumber;
                        // The first parent must be in FolderIDToFolderObjMap. Otherwise the
                        // indexer throws, and with no catch in this method the exception reaches
                        // the caller.
                        SysFolder objTmpFolder = FolderIDToFolderObjMap[(int)objFileBuf.ParentFolderIDs[iCounter].FolderNodeNumber];
                        // Walks up through the parents, prepending each folder name, until a
                        // folder is its own parent or a parent is not stored. For example, a.pst
                        // under folder 40 "Mail", whose parent is 5 "Root-Folder", whose parent is
                        // the unstored partition id 0, gives Root-Folder\Mail\a.pst.
                        while (FolderIDToFolderObjMap != null && FolderIDToFolderObjMap.ContainsKey(iParentID))
                        {
                            objTmpFolder = FolderIDToFolderObjMap[iParentID];
                            if (objTmpFolder != null)
                                strAbsPath = objTmpFolder.Name + '\\' + strAbsPath;

                            // A folder that is its own parent ends the walk, so such a folder does
                            // not loop forever.
                            if (objTmpFolder.ParentFolderID == iParentID)
                                break;
                            else
                                iParentID = (int)objTmpFolder.ParentFolderID;
                        }

                        objFileBuf.FilePath[iCounter] = strAbsPath;
                    }
                }
                else
                {
                    return null;
                }
                intArrayIndex++;
            }

            return objArySysFiles;
        }

        #endregion

        #region GetFolderObjects
        /// <summary>
        /// Returns a copy of a folder's children as an array. Returns null when the id is null or
        /// when neither the folder nor any child of it was ever stored, because storing either one
        /// creates the entry.
        /// </summary>
        public object[] GetFolderObjects(FolderID p_objFolderID)
        {
            object[] ret_value = null;

            List<Object> lstTmpObjects = null;
            if (p_objFolderID != null && FolderToSubObjectsMap != null && FolderToSubObjectsMap.ContainsKey(p_objFolderID.FolderNodeNumber))
            {
                lstTmpObjects = FolderToSubObjectsMap[p_objFolderID.FolderNodeNumber];
                ret_value = lstTmpObjects.ToArray();
            }

            return ret_value;

        }
        #endregion

        #region SaveFile
        public int Savecount;
        /// <summary>
        /// Base names, without extension, that SaveFile recorded from numbered .E extensions. A
        /// later file with one of these base names keeps its own name in the temporary storage
        /// folder.
        /// </summary>
        public List<string> m_objListFilename;
        public List<string> lstSaveFile;
        public int OffsetNullFailCount;
        public int catchBlockFail;
        /// <summary>
        /// Copies one file's contents, run by run through eGetBufferEvent, into a new file under
        /// m_strTmpStoragePath and records that path in m_strSavedFilePath. The destination name is
        /// chosen first: with ReaderDetails, by base-name, extension and reader-type rules; without
        /// them, mail and database extensions keep their names and other files get a GUID name. It
        /// always returns false, so success shows only through m_strSavedFilePath.
        /// </summary>
        public bool SaveFile(object p_objParam)
        {
            string strModifiedPath = null;
            FileStream fs = null;

            byte[] bytBuffer = null;
            int intRetBytes = 0;
            // The cast comes before the null test. A null object casts without error, and the
            // method then returns false before the try, so m_objDone is not set for it.
            SaveFileParam objParamRead = (SaveFileParam)p_objParam;
            long intActualArraySize = 0;
            // Reads are made in chunks of 1024 × 25600 = 26,214,400 bytes.
            long intActualBufferSize = 1024 * 25600;
            
            Boolean blCopyFilesUnderReaders = false;

            if (p_objParam == null)
                return false;

           
            try
            {
                // Set the destination path and file name
                string strFileName = Path.GetFileName(objParamRead.m_objFile.Name);
                // Readers are tried in order, and the first rule that matches chooses the path and
                // leaves the loop.
                if (ReaderDetails != null && ReaderDetails.Count > 0)
                {
                    try
                    {
                        foreach (ReaderDetails objRdr in ReaderDetails)
                        {
                            string strExtension = System.IO.Path.GetExtension(objParamRead.m_objFile.Name);
                            if (!String.IsNullOrEmpty(objRdr.strFileExtension))
                            {
                                // Extension lists are split on commas and upper-cased with leading
                                // '*' removed, so "*.pst,*.ost" becomes ".PST" and ".OST". Spaces
                                // after commas are kept.
                                string[] strExtensions = objRdr.strFileExtension.Split(',');
                                List<string> strExtlist = new List<string>();

                                foreach (string part in strExtensions)
                                {
                                    strExtlist.Add(part.ToUpper().TrimStart('*'));
                                }
                                try
                                {
                                    string strFileExetnsionForSave = System.IO.Path.GetExtension(objParamRead.m_objFile.Name);
                                    // An extension of .E followed by a number above 0 records the
                                    // base name. ".E02" gives 2 and is recorded; ".E00" gives 0
                                    // and is not; ".EDB" fails Convert.ToInt16, and the empty
                                    // catch skips it.
                                    if (strFileExetnsionForSave.ToUpper().StartsWith(".E"))
                                    {
                                        string strFileExetnsion = strFileExetnsionForSave.ToUpper().Replace(".E", "");
                                        short number = Convert.ToInt16(strFileExetnsion);
                                        if (number > 0)
                                            m_objListFilename.Add(System.IO.Path.GetFileNameWithoutExtension(objParamRead.m_objFile.Name));
                                    }
                                }
                                catch (Exception)
                                {
                                }
                                string strFileNameWthOutExtension = System.IO.Path.GetFileNameWithoutExtension(objParamRead.m_objFile.Name);
                                // A recorded base name keeps the original file name; when that
                                // name is taken, a numbered variant is used.
                                if (m_objListFilename != null && m_objListFilename.Contains(strFileNameWthOutExtension))
                                {
                                    strModifiedPath = objParamRead.m_strTmpStoragePath + Path.DirectorySeparatorChar + strFileName;

                                    if (File.Exists(strModifiedPath))
                                    {
                                        int iCnt = 1;

                                        string strFileExt = System.IO.Path.GetExtension(objParamRead.m_objFile.Name);
                                        string strOnlyFileName = System.IO.Path.GetFileNameWithoutExtension(objParamRead.m_objFile.Name);
                                        string fileExists = null;

                                        // Tries the base name followed by 1, 2 and so on before
                                        // the extension, until File.Exists finds no such file.
                                        do
                                        {
                                            fileExists = objParamRead.m_strTmpStoragePath + Path.DirectorySeparatorChar + strOnlyFileName + iCnt++ + strFileExt;
                                        }
                                        while (File.Exists(fileExists));

                                        strModifiedPath = objParamRead.m_strTmpStoragePath + Path.DirectorySeparatorChar + strOnlyFileName + iCnt + strFileExt;
                                    }
                                    blCopyFilesUnderReaders = true;
                                    break;
                                }
                                else if (!String.IsNullOrEmpty(strExtension) && strExtlist != null && strExtlist.Contains(strExtension.ToUpper()) && objRdr.Ftype == FileType.File)
                                {
                                    // An extension match with a File-type reader puts the file
                                    // straight into the storage folder under its own name. A clash
                                    // on a .E01 file also records its base name.
                                    strModifiedPath = objParamRead.m_strTmpStoragePath + Path.DirectorySeparatorChar + strFileName;

                                    if (File.Exists(strModifiedPath))
                                    {
                                        int iCnt = 1;
                                        // Assign an alternative name for file

                                        string strFileExt = System.IO.Path.GetExtension(objParamRead.m_objFile.Name);
                                        string strOnlyFileName = System.IO.Path.GetFileNameWithoutExtension(objParamRead.m_objFile.Name);
                                        if (strExtension.ToUpper() == ".E01")
                                            m_objListFilename.Add(strOnlyFileName);
                                        string fileExists = null;

                                        do
                                        {
                                            fileExists = objParamRead.m_strTmpStoragePath + Path.DirectorySeparatorChar + strOnlyFileName + iCnt++ + strFileExt;
                                        }
                                        while (File.Exists(fileExists));

                                        strModifiedPath = objParamRead.m_strTmpStoragePath + Path.DirectorySeparatorChar + strOnlyFileName + iCnt + strFileExt;
                                    }
                                    blCopyFilesUnderReaders = true;
                                    break;
                                }
                                else if (!String.IsNullOrEmpty(strExtension) && strExtlist != null && strExtlist.Contains(strExtension.ToUpper()) && objRdr.Ftype == FileType.Folder)
                                {
                                    blCopyFilesUnderReaders = true;
                                    // Folder-type readers get a subfolder named after the reader,
                                    // with '/' turned into '_', created on first use.
                                    string str_strReaderName = (objRdr.strReaderName.Replace('/', '_'));
                                    strModifiedPath = objParamRead.m_strTmpStoragePath + Path.DirectorySeparatorChar + str_strReaderName + Path.DirectorySeparatorChar + strFileName;

                                    string strPathWithReader = objParamRead.m_strTmpStoragePath + Path.DirectorySeparatorChar + str_strReaderName;

                                    if (!String.IsNullOrEmpty(strPathWithReader) && !System.IO.Directory.Exists(strPathWithReader))
                                        Directory.CreateDirectory(strPathWithReader);

                                    if (File.Exists(strModifiedPath))
                                    {
                                        int iCnt = 1;
                                        String strFileExt = Path.GetExtension(objParamRead.m_objFile.Name);
                                        String strOnlyFileName = Path.GetFileNameWithoutExtension(objParamRead.m_objFile.Name);
                                        string fileExists1 = null;

                                        do
                                        {
                                            fileExists1 = strPathWithReader + Path.DirectorySeparatorChar + strOnlyFileName + iCnt++ + strFileExt;
                                        }
                                        while (File.Exists(fileExists1));

                                        strModifiedPath = strPathWithReader + Path.DirectorySeparatorChar + strOnlyFileName + iCnt + strFileExt;
                                    }
                                    break;
                                }


                            }
                        }
                        try
                        {

                            // Last guard against overwriting: if the chosen path still exists, a
                            // new GUID is inserted between the base name and the extension.
                            // File.Exists returns false for a null path, so when no path was
                            // chosen nothing changes here.
                            if (File.Exists(strModifiedPath))
                            {
                                string strFileExt = Path.GetExtension(objParamRead.m_objFile.Name);
                                string strOnlyFileName = System.IO.Path.GetFileNameWithoutExtension(objParamRead.m_objFile.Name);

                                string strDirectoryName = Path.GetDirectoryName(strModifiedPath);

                                string guidString = Guid.NewGuid().ToString();
                                strModifiedPath = strDirectoryName + Path.DirectorySeparatorChar + strOnlyFileName + guidString + strFileExt;
                            }
                        }
                        catch (Exception exp)
                        {
                            LogFile.Error("catch block");
                            LogFile.Error(exp.Message);
                            LogFile.Error(exp.StackTrace);
                        }
                        // No reader rule matched, so the file is stored under a new GUID plus its
                        // original extension.
                        if (blCopyFilesUnderReaders == false)
                        {
                            strModifiedPath = objParamRead.m_strTmpStoragePath + Path.DirectorySeparatorChar + System.Guid.NewGuid().ToString() + System.IO.Path.GetExtension(objParamRead.m_objFile.Name);
                        }
                    }
                    catch (Exception exp)
                    {
                        LogFile.Error("iellegal path");
                        LogFile.Error(exp.Message);
                        LogFile.Error(exp.StackTrace);

                    }

                }
                else
                {
                    // Without ReaderDetails, .edb, .pst, .ost and .stm files keep their names,
                    // numbered on a clash; every other file gets a GUID name.
                    if ((!String.IsNullOrEmpty(objParamRead.m_objFile.Name) &&
                      (
                      (objParamRead.m_objFile.Name.EndsWith(".edb", StringComparison.OrdinalIgnoreCase))
                      || (objParamRead.m_objFile.Name.EndsWith(".pst", StringComparison.OrdinalIgnoreCase))
                      || (objParamRead.m_objFile.Name.EndsWith(".ost", StringComparison.OrdinalIgnoreCase))
                      || (objParamRead.m_objFile.Name.EndsWith(".stm", StringComparison.OrdinalIgnoreCase))
                      )))
                    {
                        strModifiedPath = objParamRead.m_strTmpStoragePath + Path.DirectorySeparatorChar + strFileName;

                        if (File.Exists(strModifiedPath))
                        {
                            int i = 1;

                            string strFileExt = Path.GetExtension(objParamRead.m_objFile.Name);
                            string strOnlyFileName = Path.GetFileNameWithoutExtension(objParamRead.m_objFile.Name);
                            string fileExists = null;

                            do
                            {
                                fileExists = objParamRead.m_strTmpStoragePath + Path.DirectorySeparatorChar + strOnlyFileName + i++ + strFileExt;
                            }
                            while (File.Exists(fileExists));

                            strModifiedPath = objParamRead.m_strTmpStoragePath + Path.DirectorySeparatorChar + strOnlyFileName + i + strFileExt;
                        }
                    }
                    else
                    {
                        strModifiedPath = objParamRead.m_strTmpStoragePath + Path.DirectorySeparatorChar + System.Guid.NewGuid().ToString() + System.IO.Path.GetExtension(objParamRead.m_objFile.Name);
                    }
                }


                // if the file does not exist, write the data
                if (!File.Exists(strModifiedPath))
                {
                    // Nothing is written when the target exists or the file has no runs;
                    // m_strSavedFilePath then stays unset.
                    if (objParamRead.m_objFile != null && objParamRead.m_objFile.Offsets != null && objParamRead.m_objFile.Offsets.Count > 0)
                    {
                        intActualArraySize = 0;
                        intActualBufferSize = 1024 * 25600;
                        
                        
                        // Append mode creates the file, which the check above shows does not exist
                        // yet.
                        fs = new FileStream(strModifiedPath, FileMode.Append, System.IO.FileAccess.Write);
                        if (eGetBufferEvent != null)
                        {
                            long lngReadSize = 0;
                            int FileCount = 0;
                            // Sizes and Offsets are parallel run lists; FileCount picks the
                            // Offsets entry for the current Sizes entry.
                            foreach (long lngRunSize in objParamRead.m_objFile.Sizes)
                            {
                                intActualArraySize = 0;
                                intActualBufferSize = 1024 * 25600;
                                while (intActualArraySize < lngRunSize)
                                {
                                    try
                                    {
                                        // Shortens the last chunk of a run. With a 30,000,000-byte
                                        // run, the second read asks for 30,000,000 − 26,214,400 =
                                        // 3,785,600 bytes.
                                        if ((intActualArraySize + intActualBufferSize) > lngRunSize)
                                            intActualBufferSize = lngRunSize - intActualArraySize;
                                        intRetBytes = eGetBufferEvent(out bytBuffer, intActualArraySize + objParamRead.m_objFile.Offsets[FileCount], intActualBufferSize);
                                        // A failed read ends the current run; the next run is
                                        // still read.
                                        if (-1 == intRetBytes || 0 == intRetBytes)
                                            break;

                                        // Writes the whole returned buffer, so the buffer's length
                                        // is taken as the number of bytes read.
                                        fs.Write(bytBuffer, 0, bytBuffer.Length);
                                        lngReadSize += intRetBytes;
                                        intActualArraySize += intRetBytes;
                                        bytBuffer = null;
                                        // Ends the current run's loop once the output is longer
                                        // than SizeOnDisk.
                                        if (fs.Length > objParamRead.m_objFile.SizeOnDisk)
                                            break;
                                    }
                                    catch
                                    {
                                        break;
                                    }
                                }
                                FileCount++;
                            }
                        }
                        fs.Close();
                        fs = null;
                        // Set only on this path, after the output has been closed.
                        objParamRead.m_strSavedFilePath = strModifiedPath;
                    }
                }
            }
            catch (Exception exp)
            {
                LogFile.Error(exp.Message);
                LogFile.Error(exp.StackTrace);
            }
            finally
            {

                // Set in finally, so it is signalled even after an exception, provided the
                // parameter was not null.
                if (objParamRead.m_objDone != null)
                    objParamRead.m_objDone.Set();


                bytBuffer = null;
            }
            // Always false, whether or not the copy succeeded.
            return false;
        }
        #endregion

        #region Read
        /// <summary>
        /// Returns up to p_intSize bytes of a stored file from logical position p_lngOffset, using
        /// its Offsets and Sizes runs, and returns how many bytes it gave. An unknown id returns 0.
        /// </summary>
        public int Read(FileID p_objFileID, out byte[] p_btBuffer, Int64 p_lngOffset, Int32 p_intSize)
        {
            int iActualBytesRead = 0;
            Int64 intOffset = 0;
            object objReadInterfaceObject = null;
            byte[] btTmpBuffer = null;
            MemoryStream memStream = null;
            BinaryReader binRead = null;
            SysFile objFile = null;

            Int64 intRunningFileSizeToCheckWithOffsetRequired = 0;
            int intReadBytesCount = 0;

            // Cleared first, so an unknown id or a failure leaves the caller with null unless a
            // read stored a buffer.
            p_btBuffer = null;
            try
            {
                #region BUffer Initialization

                if (FileIDToFileObjMap != null && FileIDToFileObjMap.ContainsKey(p_objFileID.FileNodeNumber.ToString()))
                    FileIDToFileObjMap.TryGetValue(p_objFileID.FileNodeNumber.ToString(), out objReadInterfaceObject);

                #endregion

                #region Read File

                objFile = (SysFile)objReadInterfaceObject;
                // Reads of an EDBFile that would end past SizeOnDisk are refused and return 0.
                if (objFile != null && objFile.Offsets != null && objFile.Sizes != null && !(objFile is EDBFile && (p_lngOffset + p_intSize) > objFile.SizeOnDisk))
                {
                    // Resident content lies inside an MFT record, so the whole 1024-byte record is
                    // read and fixed up, and the wanted bytes are copied out of it.
                    if (objFile.IsDataResident && objFile.Offsets.Count == 1)
                    {
                        // The offset is absolute; records are 1024-byte blocks of the volume.
                        long lngInRecord = (objFile.Offsets[0] - PartitionOffset) % 1024;
                        // For example, content at absolute 1,069,152 with PartitionOffset
                        // 1,048,576 lies 20,576 bytes into the volume. That is 96 bytes into
                        // record 20, so the record read starts at 1,069,056.
                        if (eGetBufferEvent != null)
                            eGetBufferEvent(out btTmpBuffer, objFile.Offsets[0] - lngInRecord, 1024);

                        // The content can cross byte 510 of the record, where the sector-end bytes
                        // must be restored first.
                        UpdateSequenceBytes(ref btTmpBuffer);

                        p_btBuffer = new byte[p_intSize];
                        // The bytes given are clamped to what the file holds past p_lngOffset.
                        // ActualSize 300, offset 250 and size 100 give 50, while the buffer stays
                        // 100 bytes long.
                        iActualBytesRead = (int)Math.Max(0, Math.Min(p_intSize, objFile.ActualSize - p_lngOffset));
                        if (iActualBytesRead > 0)
                            Array.Copy(btTmpBuffer, lngInRecord + p_lngOffset, p_btBuffer, 0, iActualBytesRead);
                    }
                    else
                    {
                        // Walks the runs, adding each run's part of the request until p_intSize
                        // bytes are gathered or the runs end.
                        for (int intCounter = 0; intCounter < objFile.Offsets.Count; intCounter++)
                        {
                            #region Chpater..

                            try
                            {
                                // Runs with a negative size are skipped and not counted in the
                                // running end.
                                if (objFile.Sizes[intCounter] < 0)
                                    continue;

                                // Running end of the runs seen so far, compared with the next
                                // byte wanted to find the run that holds it.
                                intRunningFileSizeToCheckWithOffsetRequired = intRunningFileSizeToCheckWithOffsetRequired + objFile.Sizes[intCounter];
                                #region First

                                // Example with runs of 4096 and 8192 bytes: offset 4000, size 200
                                // takes 96 bytes from run 0 at 4000, then 104 from the start of
                                // run 1, and returns 200. Offset 5000, size 2000 fits in run 1
                                // alone, 904 bytes in, so it goes straight to the caller's buffer.
                                if (p_lngOffset + intReadBytesCount < intRunningFileSizeToCheckWithOffsetRequired)
                                {
                                    // The next byte wanted lies this far into the run.
                                    long lngInRun = p_lngOffset + intReadBytesCount - (intRunningFileSizeToCheckWithOffsetRequired - objFile.Sizes[intCounter]);
                                    intOffset = objFile.Offsets[intCounter] + lngInRun;
                                    long lngToRead = Math.Min(p_intSize - intReadBytesCount, objFile.Sizes[intCounter] - lngInRun);

                                    // A request that fits in one run is read straight into the
                                    // caller's buffer.
                                    if (lngToRead == p_intSize)
                                    {
                                        // In this case p_btBuffer is the buffer that
                                        // eGetBufferEvent returned.
                                        if (eGetBufferEvent != null)
                                            iActualBytesRead = eGetBufferEvent(out p_btBuffer, intOffset, p_intSize);
                                    }
                                    else
                                    {
                                        if (p_btBuffer == null)
                                            p_btBuffer = new byte[p_intSize];

                                        // Otherwise each run adds what it holds of the request.
                                        if (eGetBufferEvent != null)
                                            iActualBytesRead = eGetBufferEvent(out btTmpBuffer, intOffset, lngToRead);

                                        // Copies the bytes returned into the caller's buffer,
                                        // after those already gathered.
                                        Array.Copy(btTmpBuffer, 0, p_btBuffer, intReadBytesCount, iActualBytesRead);
                                    }

                                    intReadBytesCount = intReadBytesCount + iActualBytesRead;
                                }

                                // Returns as soon as the request is filled, so later runs are not
                                // read.
                                if (intReadBytesCount == p_intSize)
                                    return intReadBytesCount;

                                #endregion
                            }
                            catch (Exception exp)
                            {
                                // A failing run is logged, and the loop goes on with the next one.
                                LogFile.Error("In loop... Count : " + intCounter);
                                LogFile.Error(exp.Message);
                                LogFile.Error(exp.StackTrace);
                            }

                            #endregion
                        }
                        // A read past the end gives the bytes the file has.
                        iActualBytesRead = intReadBytesCount;
                    }
                }
                #endregion
            }
            catch(Exception exp)
            {
                LogFile.Error(exp.Message);
                LogFile.Error(exp.StackTrace);
            }
            finally
            {
                objFile = null;

                if (binRead != null) { binRead.Close(); binRead = null; }
                if (memStream != null) { memStream.Close(); memStream = null; }
            }
            return iActualBytesRead;
        }
        #endregion

        #region FormattedScan

        /// <summary>
        /// Returns false without reading anything.
        /// </summary>
        public bool FormattedScan(FSReaderScanParams p_objScanParams)
        {
            bool blRetValue = false;
            return blRetValue;
        }
        #endregion

        #region Get Partition Info
        /// <summary>
        /// Builds a PartitionInfo from a boot sector: total sectors, a 64-bit value at offset 40,
        /// times this reader's BytesPerSector, not a value from p_btBootSector. For example,
        /// 2,097,152 sectors of 512 bytes give 1,073,741,824. The label is always "Partition0", and
        /// the offset is the value passed in.
        /// </summary>
        public PartitionInfo GetPartitionInfo(byte[] p_btBootSector, long p_lngRelativeOffset)
        {
            PartitionInfo objRetValue = null;
            MemoryStream memStream = null;
            BinaryReader binRead = null;
            UInt64 intTotalSpace = 0;

            memStream = new MemoryStream(p_btBootSector);
            binRead = new BinaryReader(memStream);
            objRetValue = new PartitionInfo();
            objRetValue.FileSystemType = FileSystemType.NTFS;
            objRetValue.PartitionLabel = "Partition0";

            memStream.Position = 40;
            intTotalSpace = binRead.ReadUInt64();
            objRetValue.TotalSpace = (long)intTotalSpace * BytesPerSector;
            objRetValue.Offset = p_lngRelativeOffset;

            return objRetValue;

        }
        #endregion

        #region GetAllFiles
        /// <summary>
        /// Raises eFileFoundEvent again for stored files, choosing them by the extension after the
        /// last dot. With ALL, every file with an extension is raised. Otherwise ReaderDetails
        /// decide when present, and a file is raised once per matching reader; the per-format
        /// ScanFilter flags apply only without ReaderDetails. Files without a dot are never raised
        /// here.
        /// </summary>
        public void GetAllFiles()
        {
            SysFile objTmpFile = null;
            string strTmpFileExtension = null;

            if (FileIDToFileObjMap != null)
            {
                foreach (string strFileNodeNumber in FileIDToFileObjMap.Keys)
                {
                    objTmpFile = (SysFile)FileIDToFileObjMap[strFileNodeNumber];
                    if (objTmpFile != null)
                    {
                        // The extension is everything from the last dot, so "a.b.pst" gives
                        // ".pst".
                        if (!String.IsNullOrEmpty(objTmpFile.Name) && objTmpFile.Name.Contains("."))
                            strTmpFileExtension = objTmpFile.Name.Substring(objTmpFile.Name.LastIndexOf("."));
                        else
                            strTmpFileExtension = null;

                        if (!String.IsNullOrEmpty(strTmpFileExtension))
                        {
                            #region Select Files
                            if (ScanFilter.ALL)
                            {
                                if (eFileFoundEvent != null)
                                    eFileFoundEvent(objTmpFile);
                            }
                            else if (ReaderDetails != null && ReaderDetails.Count > 0)
                            {
                                foreach (ReaderDetails objRdr in ReaderDetails)
                                {
                                    // The reader's list is upper-cased with every '*' removed and
                                    // split on commas, so "*.pst,*.ost" matches ".PST" and ".OST"
                                    // exactly.
                                    if (objRdr.strFileExtension != null && objRdr.strFileExtension.ToUpper().Replace("*", "").Split(',').Contains(strTmpFileExtension.ToUpper()))
                                    {
                                        if (eFileFoundEvent != null)
                                            eFileFoundEvent(objTmpFile);
                                    }
                                } 
                            }
                            else
                            {
                                if (
                                       (ScanFilter.EDB && strTmpFileExtension.Equals(".edb", StringComparison.OrdinalIgnoreCase))
                                    || (ScanFilter.OST && strTmpFileExtension.Equals(".ost", StringComparison.OrdinalIgnoreCase))
                                    || (ScanFilter.PST && strTmpFileExtension.Equals(".pst", StringComparison.OrdinalIgnoreCase))
                                    || (ScanFilter.BAT && strTmpFileExtension.Equals(".bat", StringComparison.OrdinalIgnoreCase))
                                    || (ScanFilter.DBX && strTmpFileExtension.Equals(".dbx", StringComparison.OrdinalIgnoreCase))
                                    || (ScanFilter.EML && strTmpFileExtension.Equals(".eml", StringComparison.OrdinalIgnoreCase))
                                    || (ScanFilter.MSG && strTmpFileExtension.Equals(".msg", StringComparison.OrdinalIgnoreCase))
                                    || (ScanFilter.NSF && strTmpFileExtension.Equals(".nsf", StringComparison.OrdinalIgnoreCase))
                                    || (ScanFilter.OLM && strTmpFileExtension.Equals(".olm", StringComparison.OrdinalIgnoreCase))
                                    )
                                {
                                    if (eFileFoundEvent != null)
                                        eFileFoundEvent(objTmpFile);
                                }
                            }
                           
                         
                            #endregion
                        }
                    }
                }
            }
        }
        #endregion

        #endregion

        #region Private Fields

        /// <summary>
        /// Holds every piece of scan state. The properties forward to it, Serialize writes it, and
        /// DeSerialize swaps it for a loaded one.
        /// </summary>
        private NTFSAppVar m_objAppVar;

        #endregion

        #region AppVarBinder

        /// <summary>
        /// Restricts deserialized types to System, System.Collections, System.Collections.Generic
        /// and TORTEZA.* namespaces. Arrays and generic type arguments are checked recursively,
        /// and delegates are always refused. Anything else throws SerializationException, which
        /// DeSerialize turns into false.
        /// </summary>
        private sealed class AppVarBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // With throwOnError false, an unknown type gives null, which is refused below with
                // the same exception as a disallowed type.
                Type objType = Type.GetType(typeName + ", " + assemblyName, false);
                if (objType == null || !IsAllowedType(objType))
                    throw new SerializationException("Type is not allowed: " + typeName);
                return objType;
            }

            private static bool IsAllowedType(Type p_objType)
            {
                // An array is judged by its element type, so an array follows the rule for the
                // type it holds.
                if (p_objType.IsArray)
                    return IsAllowedType(p_objType.GetElementType());

                // Delegates, and the holder type the formatter uses to serialize them, are refused
                // before any namespace check, even though they live in System.
                if (typeof(Delegate).IsAssignableFrom(p_objType) || p_objType.FullName == "System.DelegateSerializationHolder")
                    return false;

                // Every generic argument must pass, as well as the generic type itself.
                // Dictionary<string, List<object>> passes only because Dictionary, string, List
                // and object all sit in allowed namespaces.
                if (p_objType.IsGenericType)
                {
                    foreach (Type objArgument in p_objType.GetGenericArguments())
                    {
                        if (!IsAllowedType(objArgument))
                            return false;
                    }
                }

                // Types without a namespace compare as an empty string and are refused. System is
                // allowed only as an exact name, so System.IO or System.Reflection types fail.
                string strNamespace = p_objType.Namespace ?? String.Empty;
                return strNamespace == "System"
                    || strNamespace == "System.Collections"
                    || strNamespace == "System.Collections.Generic"
                    || strNamespace.StartsWith("TORTEZA.", StringComparison.Ordinal);
            }
        }

        #endregion

        #region Private Methods

        #region CheckEDBFiles

        /// <summary>
        /// Visits every folder's child list and, for each exact EDBFile, lets UpdateEDBFile look
        /// for a companion file in the same list. Any exception ends the pass silently.
        /// </summary>
        private void CheckEDBFiles()
        {
            List<Object> objListOfFilesFolders = null;
            EDBFile objEDBFile = null;

            if (FolderToSubObjectsMap == null)
                return;

            try
            {
                foreach (long lngFolderKey in FolderToSubObjectsMap.Keys)
                {
                    // get the list of files and folders in parent folder
                    objListOfFilesFolders = FolderToSubObjectsMap[lngFolderKey];
                    if (objListOfFilesFolders != null)
                    {
                        foreach (object readObject in objListOfFilesFolders)
                        {
                            if (readObject != null && (readObject.GetType() == typeof(EDBFile)))
                            {
                                objEDBFile = (EDBFile)readObject;
                                UpdateEDBFile(ref objEDBFile, objListOfFilesFolders);
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }
        #endregion

        #region UpdateEDBFile

        /// <summary>
        /// Gives an EDBFile the run lists and .stm path of the first exact SysFile in the same
        /// folder whose name contains the EDB's name without its extension. For "priv1.edb" the
        /// base is "priv1", so "priv1.stm" matches, and so would an earlier entry such as
        /// "priv1.log". EDB names without a dot are left alone.
        /// </summary>
        private void UpdateEDBFile(ref EDBFile p_objEDBFile, List<Object> p_objListOfFilesFolders)
        {
            string strWithoutExtension = null;
            SysFile objSysFile = null;

            if (p_objEDBFile == null || p_objListOfFilesFolders == null || String.IsNullOrEmpty(p_objEDBFile.Name))
                return;

            if (String.IsNullOrEmpty(p_objEDBFile.Name) || !p_objEDBFile.Name.Contains("."))
                return;

            try
            {
                strWithoutExtension = p_objEDBFile.Name.Substring(0, p_objEDBFile.Name.LastIndexOf("."));

                foreach (Object readObject in p_objListOfFilesFolders)
                {
                    if (readObject != null && (readObject.GetType() == typeof(SysFile)))
                    {
                        objSysFile = (SysFile)readObject;

                        if (objSysFile != null && !String.IsNullOrEmpty(objSysFile.Name) && objSysFile.Name.Contains(strWithoutExtension))
                        {
                            // update EDBFile properties here
                            foreach (string name in objSysFile.FilePath)
                            {
                                // STMPath becomes the last entry of the match's FilePath that ends
                                // in .stm, compared case-sensitively. If none does, STMPath keeps
                                // its value.
                                if (name.EndsWith(".stm"))
                                    p_objEDBFile.STMPath = name;
                            }

                            // The EDBFile gets references to the matched SysFile's own lists, not
                            // copies.
                            p_objEDBFile.STMOffsets = objSysFile.Offsets;
                            p_objEDBFile.STMSizes = objSysFile.Sizes;
                            break;
                        }
                    }
                }
            }
            catch
            {
            }
        }
        #endregion

        #region calNegDataRunOffset

        /// <summary>
        /// Turns the raw bytes of a negative run-list offset into its magnitude: the value is
        /// negated in two's complement and masked to the field's width. A one-byte 0xF0 read as 240
        /// gives (~240 + 1) masked with 0xFF = 16, so the run starts 16 clusters back.
        /// </summary>
        private UInt64 calNegDataRunOffset(byte[] p_bOffset, UInt64 p_ulOffset)
        {
            try
            {
                Byte[] bMask = { 0, 0, 0, 0, 0, 0, 0, 0 };
                // convert Offset to two's complement
                p_ulOffset = ~p_ulOffset + 1;

                // mask the unwanted bits so get only the relative offset
                for (int i = 0; i < p_bOffset.Length; i++)
                {
                    bMask[i] = 0xFF;
                }

                p_ulOffset = p_ulOffset & BitConverter.ToUInt64(bMask, 0);
            }
            catch (System.Exception exp1)
            {
                LogFile.Error(exp1.Message);
                LogFile.Error(exp1.StackTrace);
            }
            return p_ulOffset;
        }
        #endregion

        #region Read Meta Data
        /// <summary>
        /// Reads sector and cluster sizes from the boot sector: a 16-bit bytes-per-sector at offset
        /// 11, then eight bytes from offset 13 as sectors per cluster. A block too short throws and
        /// is logged, leaving the values not yet read as they were.
        /// </summary>
        private void ReadMetaData()
        {
            /* for reading everything in MetaData */
            MemoryStream memStream = null;
            BinaryReader binRead = null;
            try
            {
                if (BootSectorBlock != null)
                {
                    if (BootSectorBlock.Length != 0)
                    {
                        memStream = new MemoryStream(BootSectorBlock);

                        binRead = new BinaryReader(memStream);
                        if (binRead != null && memStream != null)
                        {
                            // reading bytes per sector and sectors per cluster
                            memStream.Position = 11;
                            this.BytesPerSector = binRead.ReadInt16();
                            this.SectorsPerCluster = binRead.ReadInt64();
                            // The Int64 product is cast to int: 512 bytes × 8 sectors = 4096.
                            this.BytesPerCluster = (int)(this.BytesPerSector * this.SectorsPerCluster);
                        }
                    }
                }
            }
            catch (System.Exception exp)
            {
                LogFile.Error(exp.Message);
                LogFile.Error(exp.StackTrace); 
            }
            finally
            {
                if (binRead != null)
                {
                    binRead.Close();
                    binRead = null;
                }
                if (memStream != null)
                {
                    memStream.Close();
                    memStream = null;
                }
            }
        }

        #endregion

        #region Read File Node

        /// <summary>
        /// Parses one 1024-byte MFT record already fixed up by UpdateSequenceBytes. It finds the
        /// first file name attribute to tell folder from file, creates the object with the record
        /// number from offset 44, and hands the record to ReadRecords. Records without a file name
        /// attribute, such as extension records, return false; they are read only through another
        /// record's attribute list.
        /// </summary>
        private bool ReadFileNode(byte[] p_btBuffer, Int64 p_lngCurrentFileOffset)
        {
            MemoryStream memStream = null;
            BinaryReader binRead = null;
            SysFile objFile = null;
            FileID objFileID = null;
            SysFolder objFolder = null;
            FolderID objFolderID = null;

            UInt16 usFOaLA = 0;
            Boolean blIsFolder = false;
            int intAttribType = 0;
            int intAttribLength = 0;
            UInt32 uiAttribFlags = 0;
            object absObject = null;
            bool retVal = false;

            try
            {
                // memory stream for a buffer
                memStream = new MemoryStream(p_btBuffer);

                binRead = new BinaryReader(memStream);

                // goto First Attribute Offset
                memStream.Position = 20;
                // Offset 20 of the record header holds the offset of the first attribute, for
                // example 56.
                usFOaLA = binRead.ReadUInt16();

                #region Jump to the first attribute according to the first attribute address
                // A first-attribute offset past the buffer means a damaged record, which is
                // skipped.
                if ((long)usFOaLA < memStream.Length)
                    memStream.Position = (long)usFOaLA;
                else
                    return retVal;
                #endregion

                #region Find the file name attribute of the record
                /* walk the attributes of the record until the file name attribute is reached */
                if (memStream.Position + 4 < memStream.Length)
                {
                    // Each attribute starts with a 32-bit type and a 32-bit length. The loop stops
                    // on the first file name attribute, or on type -1 (the end marker) or 0.
                    while ((intAttribType = binRead.ReadInt32()) != FILE_NAME)
                    {
                        if ((intAttribType == -1)
                        || (intAttribType == 0))
                        {
                            break;
                        }

                        if (memStream.Position + 4 < memStream.Length)
                            intAttribLength = binRead.ReadInt32();
                        else
                            return retVal;
                        // Steps back over the type and length just read, then skips the
                        // attribute's full length to reach the next attribute.
                        memStream.Position = memStream.Position - 8;
                        
                        // A length that is zero, negative or not below the buffer size would loop
                        // or leave the buffer, so the record is dropped.
                        if (intAttribLength > 0 && intAttribLength < memStream.Length)
                            memStream.Seek(intAttribLength, SeekOrigin.Current); 
                        else
                            return retVal;
                    }
                }
                #endregion

                // Reaching the end marker or a zero type means the record has no file name, so it
                // is not parsed.
                if ((-1 == intAttribType) || (intAttribType == 0))
                {
                    return retVal;
                }

                // Steps back over the type so the position is the start of the file name
                // attribute.
                memStream.Position = memStream.Position - 4;

                Int64 intAttribPostion = memStream.Position;

                #region Flag for Folder / File
                // 80 bytes in is the flags field of the file name content when the resident header
                // is 24 bytes long: 24 plus 56 into the content.
                memStream.Seek(80, SeekOrigin.Current);
                uiAttribFlags = binRead.ReadUInt32();

                // Only the 0x10000000 bit decides. Set means folder; anything else leaves
                // blIsFolder false, and the record is read as a file.
                if ((uiAttribFlags & 0x10000000) == 0x10000000)
                    blIsFolder = true;
                else if ((uiAttribFlags & 0x20) == 0x20)
                    blIsFolder = false;

                // Offset 44 of the record header holds the record's own number, used as the node
                // number.
                memStream.Seek(44, SeekOrigin.Begin);

                #endregion

                #region File Read
                if (blIsFolder == false)
                {
                    objFile = new SysFile();
                    objFileID = new FileID();
                    objFileID.FileNodeNumber = binRead.ReadInt32();
                    objFile.FileID = objFileID;
                    // Back to the first attribute, where ReadRecords begins its walk.
                    memStream.Position = usFOaLA;
                    objFile.Attributes = (int)uiAttribFlags;
                    absObject = objFile;
                }
                #endregion
                #region Folder Read
                else
                {
                    objFolder = new SysFolder();
                    objFolderID = new FolderID();
                    objFolderID.FolderNodeNumber = binRead.ReadInt32();
                    // Folders get the partition id at creation; ReadRecords assigns it again after
                    // storing.
                    objFolderID.PartitionID = m_objAppVar.m_objPartition.PartitionID;
                    objFolder.FolderID = objFolderID;
                    memStream.Position = usFOaLA;
                    absObject = objFolder;
                }
                #endregion

                if (ReadRecords(binRead, ref absObject, p_lngCurrentFileOffset))
                    retVal = true;
            }
            catch (System.Exception exp)
            {
                LogFile.Error(exp.Message);
                LogFile.Error(exp.StackTrace);
            }
            finally
            {
                if (binRead != null)
                {
                    binRead.Close();
                    binRead = null;
                }
                if (memStream != null)
                {
                    memStream.Close();
                    memStream = null;
                }
                objFile = null;
                objFileID = null;
                objFolder = null;
                objFolderID = null;
                absObject = null;
            }
            return retVal;
        }

        #endregion

        #region ReadAttribListEntry 
        /// <summary>
        /// Reads an attribute list's entries and groups their attribute types by the record that
        /// holds them, leaving out entries that point at the record itself (p_ActualUniqueRecID).
        /// Entries naming record 900 for data and then file name give {900: [0x80, 0x30]}. The
        /// dictionary is always created, so after an exception it holds the entries read so far.
        /// </summary>
        private void ReadAttribListEntry(byte[] bytArrAttribList, out Dictionary<UInt32, ArrayList> p_dictInodeToAttribTypList, UInt32 p_ActualUniqueRecID)
        {
            MemoryStream mStrmAttribList = null;
            BinaryReader brArrAttribList = null;
            p_dictInodeToAttribTypList = new Dictionary<UInt32, ArrayList>();

            try
            {
                mStrmAttribList = new MemoryStream(bytArrAttribList);
                brArrAttribList = new BinaryReader(mStrmAttribList);

                while (true)
                {
                    // Stops when fewer than 0x20 bytes remain, the size taken for the shortest
                    // entry.
                    if ((mStrmAttribList.Position + 0x20) > mStrmAttribList.Length)
                        break;
                    Int64 intStartPos = mStrmAttribList.Position;
                    NTFSCommonStructures.ATTRIB_LIST_ENTRY objAttribListEntry = new NTFSCommonStructures.ATTRIB_LIST_ENTRY();
                    objAttribListEntry.dwType = brArrAttribList.ReadUInt32();
                    objAttribListEntry.wLen = brArrAttribList.ReadUInt16();
                    objAttribListEntry.bytNameLen = brArrAttribList.ReadByte();
                    objAttribListEntry.bytOffSetToName = brArrAttribList.ReadByte();
                    objAttribListEntry.ulVCN = brArrAttribList.ReadUInt64();
                    // Entry offset 16 is the start of the 8-byte reference to the record that
                    // holds the attribute: a 48-bit record number, of which the low 32 bits are
                    // kept, then the sequence number.
                    objAttribListEntry.uiUniqueRecID = brArrAttribList.ReadUInt32();
                    
                    // Entries for attributes held in the base record are not collected, because
                    // ReadRecords reads those attributes from that record directly.
                    if (p_ActualUniqueRecID != objAttribListEntry.uiUniqueRecID)
                    {

                        ArrayList arrAttribType = null;
                        if (p_dictInodeToAttribTypList.TryGetValue(objAttribListEntry.uiUniqueRecID, out arrAttribType))
                        {
                            arrAttribType.Add(objAttribListEntry.dwType);
                        }
                        else
                        {
                            arrAttribType = new ArrayList();
                            arrAttribType.Add(objAttribListEntry.dwType);

                            p_dictInodeToAttribTypList.Add(objAttribListEntry.uiUniqueRecID, arrAttribType);
                        }
                    }

                    // move to next attibute entry: the entry's length from its start, named or
                    // not; an entry is never shorter than 0x20 bytes.
                    mStrmAttribList.Position = intStartPos + Math.Max((int)objAttribListEntry.wLen, 0x20);
                }
            }
            catch (System.Exception exp)
            {
                LogFile.Error(exp.Message);
                LogFile.Error(exp.StackTrace);
            }
            finally
            {
                if (mStrmAttribList != null)
                {
                    mStrmAttribList.Close();
                    mStrmAttribList = null;
                }
                if (brArrAttribList != null)
                {
                    brArrAttribList.Close();
                    brArrAttribList = null;
                }
            }
        }
        #endregion

        #region CopyFieldsFrmAttribList 
        /// <summary>
        /// Reads each record named in the list into a new SysFile through ReadRecords, starting the
        /// walk at byte 0 of the record. The new objects are not returned to the caller.
        /// </summary>
        private void CopyFieldsFrmAttribList(Dictionary<UInt32, ArrayList> dictInodeToAttribTypList)
        {
            MemoryStream mStrmRec = null;
            BinaryReader brArrRec = null;

            byte[] bytMftDescriptor = null;
            SysFile objFile = null;
            Object absObject = null;

            try
            {

                foreach (KeyValuePair<UInt32, ArrayList> keyPair in dictInodeToAttribTypList)
                {
                    if (eGetBufferEvent != null)
                        eGetBufferEvent(out bytMftDescriptor, GetMFTRecordOffset(keyPair.Key), 1024);

                    mStrmRec = new MemoryStream(bytMftDescriptor);
                    brArrRec = new BinaryReader(mStrmRec);
                    objFile = new SysFile();
                    absObject = objFile;

                    ReadRecords(brArrRec, ref absObject, GetMFTRecordOffset(keyPair.Key));

                }


            }
            catch (System.Exception exp)
            {
                LogFile.Error(exp.Message);
                LogFile.Error(exp.StackTrace);
            }
        }
        #endregion

        #region CopyFieldsFrmAttribList 
        /// <summary>
        /// Reads each extension record listed in the attribute list into the same SysFile. A
        /// record's byte position comes from GetMFTRecordOffset.
        /// </summary>
        private void CopyFieldsFrmAttribList(Dictionary<UInt32, ArrayList> dictInodeToAttribTypList, ref SysFile p_objFile)
        {
            MemoryStream mStrmRec = null;
            BinaryReader brArrRec = null;

            byte[] bytMftDescriptor = null;
            Object absObject = null;

            try
            {
                foreach (KeyValuePair<UInt32, ArrayList> keyPair in dictInodeToAttribTypList)
                {
                    try
                    {
                        if (eGetBufferEvent != null)
                            eGetBufferEvent(out bytMftDescriptor, GetMFTRecordOffset(keyPair.Key), 1024);

                        mStrmRec = new MemoryStream(bytMftDescriptor);
                        brArrRec = new BinaryReader(mStrmRec);
                        absObject = p_objFile;
                       
                        // Offset 0x14 of each extension record gives its first attribute, so the
                        // walk starts where the attributes do.
                        brArrRec.BaseStream.Position = 0x14;
                        UInt16 ulOffsetToAttrib = brArrRec.ReadUInt16();
                        brArrRec.BaseStream.Position = ulOffsetToAttrib;
                        // ReadAttributes adds to the same SysFile without storing it or raising
                        // events. ReadDataInfo acts only while both sizes are 0, so the first data
                        // attribute found sets the runs.
                        ReadAttributes(brArrRec, ref absObject, GetMFTRecordOffset(keyPair.Key));
                    }
                    catch (System.Exception exp1)
                    {
                        LogFile.Error("Error while processing attributes...");
                        LogFile.Error(exp1.Message);
                        LogFile.Error(exp1.StackTrace);
                    }
                    finally
                    {
                        if (mStrmRec != null)
                        {
                            mStrmRec.Close();
                            mStrmRec = null;
                        }
                        if (brArrRec != null)
                        {
                            brArrRec.Close();
                            brArrRec = null;
                        }
                    }
                }
            }
            catch (System.Exception exp)
            {
                LogFile.Error(exp.Message);
                LogFile.Error(exp.StackTrace);
            }
            finally
            {
                if (mStrmRec != null)
                {
                    mStrmRec.Close();
                    mStrmRec = null; 
                }
                if (brArrRec != null)
                {
                    brArrRec.Close();
                    brArrRec = null;
                }
            }
        }
        #endregion

        #region CopyFieldsFrmAttribList
        /// <summary>
        /// Works like the file version, but for folders. Each extension record is walked from the
        /// fixed offset 56 and through ReadRecords, whose folder branch stores the folder and
        /// raises eFolderFoundEvent again.
        /// </summary>
        private void CopyFieldsFrmAttribList(Dictionary<UInt32, ArrayList> dictInodeToAttribTypList, ref SysFolder p_objFolder)
        {
            MemoryStream mStrmRec = null;
            BinaryReader brArrRec = null;

            byte[] bytMftDescriptor = null;
            Object absObject = null;


            try
            {
                foreach (KeyValuePair<UInt32, ArrayList> keyPair in dictInodeToAttribTypList)
                {
                    if (eGetBufferEvent != null)
                        eGetBufferEvent(out bytMftDescriptor, GetMFTRecordOffset(keyPair.Key), 1024);

                    mStrmRec = new MemoryStream(bytMftDescriptor);
                    brArrRec = new BinaryReader(mStrmRec);
                    absObject = p_objFolder;
                    brArrRec.BaseStream.Position = 56;

                    ReadRecords(brArrRec, ref absObject, GetMFTRecordOffset(keyPair.Key));
                }


            }
            catch (System.Exception exp)
            {
                LogFile.Error(exp.Message);
                LogFile.Error(exp.StackTrace);
            }
        }
        #endregion

        #region Read Records 

        /// <summary>
        /// Walks the attributes from the reader's position, fills the given SysFile or SysFolder,
        /// then stores it. A file gets its deleted flag, record number, attribute list, times,
        /// names and runs, then the $MFT check, paths, filtering, storing and events. A folder gets
        /// its times and name, then path, storing and eFolderFoundEvent. Returns true unless an
        /// exception escapes; any other object type returns true without work.
        /// </summary>
        private bool ReadRecords(BinaryReader p_objReader, ref Object p_objGeneric, long p_lngCurrentFileOffset)
        {
            bool blRetValue = false;
            int intAttribType = 0;
            int intAttribLength = 0;
            BinaryReader brArrRec = null;
            SysFile objFile = null;
            EDBFile objEDBFile = null;
            SysFolder objFolder = null;
            DateTime datetime = DateTime.MinValue;
            Int64 Position = 0;
            String strExtension = null;
            int attributes = 0;
            Int64 startPosition = 0;
            FolderID ParentFolderID = null;
            UInt32 AttribID = 0;

            if (p_objReader != null && p_objGeneric != null)
            {
                #region GetSomething
                try
                {
                    brArrRec = p_objReader;

                    #region GettingFile

                    if (p_objGeneric.GetType() == typeof(SysFile))
                    {
                        objFile = (SysFile)p_objGeneric;
                        startPosition = p_objReader.BaseStream.Position;
                        // Record header offset 22 holds the record flags. Bit 0x01 set means the
                        // record is in use, so a clear bit marks the file deleted.
                        p_objReader.BaseStream.Seek(22, SeekOrigin.Begin);
                        attributes = p_objReader.ReadInt16();
                        if (Convert.ToBoolean(attributes & 0x01))
                            objFile.Deleted = false;
                        else
                            objFile.Deleted = true;
                        // 22 + 2 + 20 = 44, the record's own number. ReadAttribListEntry uses it
                        // to skip list entries that point back at this record.
                        p_objReader.BaseStream.Seek(20, SeekOrigin.Current);
                        AttribID = p_objReader.ReadUInt32();
                        p_objReader.BaseStream.Position = startPosition;

                        // Type -1 is the end marker after the last attribute.
                        while (!(-1 == (intAttribType = brArrRec.ReadInt32()))) // if the item is file its end of the attribute
                        {
                            intAttribLength = brArrRec.ReadInt32();

                            // Lengths above 1024 or not positive cannot fit in a record, so they
                            // end the walk.
                            if (intAttribLength > 1024 || !(intAttribLength > 0))
                            {
                                break;
                            }

                            // Start of the next attribute: this attribute's start (8 bytes back)
                            // plus its length. Because the reader seeks there after each case, a
                            // handler may leave it anywhere inside the attribute.
                            Position = brArrRec.BaseStream.Position - 8 + intAttribLength;

                            switch (intAttribType)
                            {
                                case ATTRIB_LIST: // Composite Attribute
                                    {
                                        try
                                        {
                                            // 16 bytes past the type and length is offset 24 from
                                            // the attribute start, where resident content begins
                                            // for an attribute without a name. The list content is
                                            // the attribute's length minus those 24 bytes.
                                            brArrRec.BaseStream.Position = brArrRec.BaseStream.Position + 16;
                                            byte[] bytArrAttribList = brArrRec.ReadBytes(intAttribLength - 24);

                                            Dictionary<uint, ArrayList> dictInodeToAttribTypList;
                                            ReadAttribListEntry(bytArrAttribList, out dictInodeToAttribTypList, AttribID);

                                            CopyFieldsFrmAttribList(dictInodeToAttribTypList, ref objFile);
                                        }
                                        catch (System.Exception exp)
                                        {
                                            LogFile.Error("Exception while reading attrib list...");
                                            LogFile.Error(exp.Message);
                                            LogFile.Error(exp.Message);
                                        }
                                         
                                        break;
                                    }
                                case STANDARD_INFO:
                                    {
                                        ReadStandardFileInfo(brArrRec, ref objFile);
                                        break;
                                    }
                                case FILE_NAME:
                                    {
                                        ReadFileNameInfo(brArrRec, ref objFile, ref ParentFolderID);
                                        break;
                                    }
                                case DATA:
                                    {
                                        ReadDataInfo(p_lngCurrentFileOffset, brArrRec, ref objFile);
                                        break;
                                    }
                            }
                            // move to next attribute according to the position given
                            brArrRec.BaseStream.Seek(Position, SeekOrigin.Begin);
                        }
                        #region Update TotalMFTEntries if it is actomatically not available
                        // The first $MFT record gives the record count when the boot sector gave
                        // none: SizeOnDisk 262,144 gives 256. The cast binds before the division.
                        if (objFile != null && !String.IsNullOrEmpty(objFile.Name) && objFile.Name.Equals("$MFT") && objFile.SizeOnDisk > 0 && TotalMFTEntries == 0)
                        {
                            TotalMFTEntries = (int)objFile.SizeOnDisk / 1024;
                        }
                        #endregion
                        // The $MFT is stored only once. When m_objMFTFile is already set, as when
                        // the run-based scan reads record 0 again, the record is dropped here and
                        // false is returned.
                        if (objFile != null && !String.IsNullOrEmpty(objFile.Name) && objFile.Name.Equals("$MFT") && m_objAppVar.m_objMFTFile != null)
                            return blRetValue;
                        
                        // Paths are built before filtering, so FilePath is complete when
                        // eFileFoundEvent fires.
                        SetPath(ref p_objGeneric);
                        #region Formatted & selected File Scan
                        if (objFile != null)
                        {
                            if (!ScanFilter.ALL)
                            {
                                ApplyFilter(objFile, ref objEDBFile, ref strExtension);
                            }
                            else
                            {
                                // With ALL, a node number of 0, which the $MFT record has, is
                                // replaced by 64 random bits from a new GUID before storing.
                                if(objFile.FileID.FileNodeNumber == 0)
                                {
                                    objFile.FileID.FileNodeNumber =  BitConverter.ToInt64(Guid.NewGuid().ToByteArray(), 0);
                                }
                                objEDBFile = RaiseFileEvent(objFile, objEDBFile);
                            }
                        }
                        #endregion
                        #region Detect MFT File
                        // Set after the $MFT has been stored and announced; NormalScan then reads
                        // the rest of the MFT along its runs.
                        if (objFile != null && !String.IsNullOrEmpty(objFile.Name) && objFile.Name.Equals("$MFT"))
                            m_objAppVar.m_objMFTFile = objFile;
                        #endregion
                    }
                    #endregion

                    #region GettingFolder
                    else if (p_objGeneric.GetType() == typeof(SysFolder))
                    {
                        objFolder = (SysFolder)p_objGeneric;
                        startPosition = p_objReader.BaseStream.Position;
                        p_objReader.BaseStream.Seek(22, SeekOrigin.Begin);
                        attributes = p_objReader.ReadInt16();
                        // Same in-use test as for files.
                        if (Convert.ToBoolean(attributes & 0x01))
                            objFolder.Deleted = false;
                        else
                            objFolder.Deleted = true;
                        p_objReader.BaseStream.Position = startPosition;

                        while (-1 != (intAttribType = brArrRec.ReadInt32())) // if the item is folder then its an END_MARKER
                        {
                            intAttribLength = brArrRec.ReadInt32();

                            if (intAttribLength > 1024 || !(intAttribLength > 0))
                            {
                                break;
                            }

                            Position = brArrRec.BaseStream.Position - 8 + intAttribLength;

                            switch (intAttribType)
                            {
                                case STANDARD_INFO:
                                    {
                                        ReadStandardFolderInfo(brArrRec, ref objFolder);
                                        break;
                                    }
                                case FILE_NAME:
                                    {
                                        ReadFolderNameInfo(brArrRec, ref objFolder);
                                        break;
                                    }

                            }
                            // move to next attribute according to the position given
                            brArrRec.BaseStream.Seek(Position, SeekOrigin.Begin);

                        }

                        // A folder's path is built before the folder is stored. Its name must be
                        // set by then, or SetPath names it Dummy plus its node number.
                        SetPath(ref p_objGeneric);
                        AddObjectInCollection(objFolder);
                        // The partition id is set again after storing; ReadFileNode already gave
                        // the same value.
                        if (m_objAppVar.m_objPartition.PartitionID != null)
                        {
                            objFolder.FolderID.PartitionID = m_objAppVar.m_objPartition.PartitionID;
                        }
                        // The root record, named ".", is neither stored (AddObjectInCollection
                        // skips it) nor announced; the synthetic Root-Folder stands in for it.
                        if (objFolder.Name != ".")
                        {
                            if (eFolderFoundEvent != null)
                                eFolderFoundEvent(objFolder);
                        }
                    }
                    #endregion
                    blRetValue = true;
                }
                catch (System.Exception exp)
                {
                    blRetValue = false;
                    LogFile.Error(exp.Message);
                    LogFile.Error(exp.StackTrace);
                }
                finally
                {
                    objFile = null;
                    objFolder = null;
                }
                #endregion

            }
            return blRetValue;
        }

        #endregion

        #region ReadAttributes
        /// <summary>
        /// The same attribute walk as ReadRecords, used for extension records reached through an
        /// attribute list. It fills the given object but does no $MFT handling, path building,
        /// filtering, storing or event raising. In the file branch, an exception in one attribute
        /// is caught and the walk goes on with the next read.
        /// </summary>
        private bool ReadAttributes(BinaryReader p_objReader, ref Object p_objGeneric, long p_lngCurrentFileOffset)
        {
            bool blRetValue = false;
            int intAttribType = 0;
            int intAttribLength = 0;
            BinaryReader brArrRec = null;
            SysFile objFile = null;
            SysFolder objFolder = null;
            DateTime datetime = DateTime.MinValue;
            Int64 Position = 0;
            int attributes = 0;
            Int64 startPosition = 0;
            UInt32 uiAttribID = 0;
            FolderID ParentFolderID = null;
            if (p_objReader != null && p_objGeneric != null)
            {
                #region GetSomething
                try
                {
                    // source buffer reader
                    brArrRec = p_objReader;

                    #region GettingFile

                    if (p_objGeneric.GetType() == typeof(SysFile))
                    {
                        objFile = (SysFile)p_objGeneric;
                        startPosition = p_objReader.BaseStream.Position;
                        p_objReader.BaseStream.Seek(22, SeekOrigin.Begin);
                        attributes = p_objReader.ReadInt16();
                        if (Convert.ToBoolean(attributes & 0x01))
                            objFile.Deleted = false;
                        else
                            objFile.Deleted = true;
                        p_objReader.BaseStream.Seek(20, SeekOrigin.Current);
                        // The value at record offset 44, this extension record's own number.
                        uiAttribID = p_objReader.ReadUInt32();
                        p_objReader.BaseStream.Position = startPosition;

                        while (!(-1 == (intAttribType = brArrRec.ReadInt32()))) // if the item is file its end of the attribute
                        {
                            try
                            {
                                intAttribLength = brArrRec.ReadInt32();

                                if (intAttribLength > 1024 || !(intAttribLength > 0))
                                {
                                    break;
                                }

                                Position = brArrRec.BaseStream.Position - 8 + intAttribLength;

                                switch (intAttribType)
                                {
                                    case ATTRIB_LIST: // Composite Attribute
                                        {
                                            try
                                            {
                                                brArrRec.BaseStream.Position = brArrRec.BaseStream.Position + 16;
                                                byte[] bytArrAttribList = brArrRec.ReadBytes(intAttribLength - 24);

                                                Dictionary<uint, ArrayList> dictInodeToAttribTypList;
                                                // An attribute list inside an extension record is
                                                // followed too, through CopyFieldsFrmAttribList
                                                // again.
                                                ReadAttribListEntry(bytArrAttribList, out dictInodeToAttribTypList, uiAttribID);

                                                CopyFieldsFrmAttribList(dictInodeToAttribTypList, ref objFile);
                                            }
                                            catch (System.Exception exp)
                                            {
                                                LogFile.Error("Exception while reading attrib list...");
                                                LogFile.Error(exp.Message);
                                                LogFile.Error(exp.Message);
                                            }
                                            break;
                                        }
                                    case STANDARD_INFO:
                                        {
                                            ReadStandardFileInfo(brArrRec, ref objFile);
                                            break;
                                        }
                                    case FILE_NAME:
                                        {
                                            ReadFileNameInfo(brArrRec, ref objFile, ref ParentFolderID);
                                            break;
                                        }
                                    case DATA:
                                        {
                                            ReadDataInfo(p_lngCurrentFileOffset, brArrRec, ref objFile);
                                            break;
                                        }
                                }
                                // move to next attribute according to the position given
                                brArrRec.BaseStream.Seek(Position, SeekOrigin.Begin);
                            }
                            catch(Exception)
                            {
                                continue;
                            }
                        }

                    }
                    #endregion

                    #region GettingFolder
                    else if (p_objGeneric.GetType() == typeof(SysFolder))
                    {
                        objFolder = (SysFolder)p_objGeneric;
                        startPosition = p_objReader.BaseStream.Position;
                        p_objReader.BaseStream.Seek(22, SeekOrigin.Begin);
                        attributes = p_objReader.ReadInt16();
                        if (Convert.ToBoolean(attributes & 0x01))
                            objFolder.Deleted = false;
                        else
                            objFolder.Deleted = true;
                        p_objReader.BaseStream.Position = startPosition;

                        while (!(-1 == (intAttribType = brArrRec.ReadInt32()))) // if the item is folder then its an END_MARKER
                        {
                            intAttribLength = brArrRec.ReadInt32();

                            if (intAttribLength > 1024 || !(intAttribLength > 0))
                            {
                                break;
                            }

                            Position = brArrRec.BaseStream.Position - 8 + intAttribLength;

                            switch (intAttribType)
                            {
                                case STANDARD_INFO:
                                    {
                                        ReadStandardFolderInfo(brArrRec, ref objFolder);
                                        break;
                                    }
                                case FILE_NAME:
                                    {
                                        ReadFolderNameInfo(brArrRec, ref objFolder);
                                        break;
                                    }

                            }
                            // move to next attribute according to the position given
                            brArrRec.BaseStream.Seek(Position, SeekOrigin.Begin);

                        }
                    }
                    #endregion
                    blRetValue = true;
                }
                catch (System.Exception exp)
                {
                    blRetValue = false;
                    LogFile.Error(exp.Message);
                    LogFile.Error(exp.StackTrace);
                }
                finally
                {
                    objFile = null;
                    objFolder = null;
                }
                #endregion

            }
            return blRetValue;
        }

        #endregion

        #region ReadFileInfo

        /// <summary>
        /// Reads a file name attribute into a folder: parent record number and name. The reader
        /// enters just past the type and length, and 16 more bytes reach the content at attribute
        /// offset 24, taking the attribute as resident and unnamed. Namespaces 0, 1 and 3 set Name
        /// and namespace 2 sets ShortName, so a later attribute overwrites an earlier one of the
        /// same kind.
        /// </summary>
        private void ReadFolderNameInfo(BinaryReader p_objReader, ref SysFolder p_objFolder)
        {
            short shrtNameLen = 0;
            short shrNmaeSpace = 0;
            Encoding encodingType = null;
            byte[] btName = null;

            try
            {
                p_objReader.BaseStream.Position = p_objReader.BaseStream.Position + 16;

                // Low 32 bits of the parent reference; the upper bytes, holding the sequence
                // number, are skipped.
                p_objFolder.ParentFolderID = p_objReader.ReadInt32();

                // From content offset 4 to 64, where the one-byte name length in characters and
                // the one-byte namespace follow.
                p_objReader.BaseStream.Position = p_objReader.BaseStream.Position + 60;

                shrtNameLen = (short)p_objReader.ReadByte();

                shrNmaeSpace = (short)p_objReader.ReadByte();

                // Names are UTF-16, two bytes per character, so a length of 5 reads 10 bytes.
                shrtNameLen = (short)(shrtNameLen * 2);

                encodingType = Encoding.Unicode;

                switch (shrNmaeSpace)
                {
                    case 0x00:
                    case 0x01:
                    case 0x03:
                        {
                            btName = p_objReader.ReadBytes(shrtNameLen);
                            // Null characters become spaces and invalid path characters become
                            // underscores, so the name can be used in paths.
                            p_objFolder.Name = encodingType.GetString(btName).Replace("\0", " ");
                            p_objFolder.Name = removeInvalidPathChars(p_objFolder.Name);
                            break;
                        }
                    case 0x02:
                        {
                            btName = p_objReader.ReadBytes(shrtNameLen);

                            p_objFolder.ShortName = encodingType.GetString(btName).Replace("\0", " ");
                            p_objFolder.ShortName = removeInvalidPathChars(p_objFolder.ShortName);
                            break;
                        }

                }

            }
            catch (System.Exception exp)
            {
                LogFile.Error(exp.Message);
                LogFile.Error(exp.StackTrace);
            }

        }

        #endregion

        #region ReadStandardFolderInfo

        /// <summary>
        /// Reads three timestamps from the standard information content at attribute offset 24:
        /// creation at content offset 0, modification at 8, and, after skipping the change time at
        /// 16, last access at 24. FromFileTime converts to local time. An out-of-range value throws
        /// and leaves the remaining fields unset.
        /// </summary>
        private static void ReadStandardFolderInfo(BinaryReader p_objReader, ref SysFolder p_objFolder)
        {
            DateTime datetime = DateTime.MinValue;
            try
            {
                p_objReader.BaseStream.Position = p_objReader.BaseStream.Position + 16;

                datetime = DateTime.FromFileTime(p_objReader.ReadInt64());
                p_objFolder.Created = datetime;

                datetime = DateTime.FromFileTime(p_objReader.ReadInt64());
                p_objFolder.Modified = datetime;

                p_objReader.BaseStream.Position = p_objReader.BaseStream.Position + 8;

                datetime = DateTime.FromFileTime(p_objReader.ReadInt64());
                p_objFolder.LastAccess = datetime;

            }
            catch (System.Exception exp)
            {
                LogFile.Error(exp.Message);
                LogFile.Error(exp.StackTrace);
            }
        }
        #endregion

        #region RaiseFileEvent
        /// <summary>
        /// Used when ScanFilter.ALL is set. A name ending in "edb" in any case, with or without a
        /// dot, is wrapped in a new EDBFile, which is stored and announced instead of the SysFile;
        /// any other file is stored and announced as it is. Returns the new EDBFile, or
        /// p_objEDBFile unchanged.
        /// </summary>
        private EDBFile RaiseFileEvent(SysFile p_objFile, EDBFile p_objEDBFile)
        {
            if (p_objFile.Name.EndsWith("edb", StringComparison.OrdinalIgnoreCase))
            {
                p_objEDBFile = new EDBFile(p_objFile);
                AddObjectInCollection(p_objEDBFile);
                if (eFileFoundEvent != null)
                    eFileFoundEvent(p_objEDBFile);
            }
            else
            {
                AddObjectInCollection(p_objFile);
                if (eFileFoundEvent != null)
                    eFileFoundEvent(p_objFile);
            }
            return p_objEDBFile;
        }
        #endregion

        #region ApplyFilter
        /// <summary>
        /// Stores and announces a file only when its extension, taken from the last dot, matches.
        /// With ReaderDetails the match is checked per reader, so a file matching two readers is
        /// added to its parent lists and announced twice. Without them, the ScanFilter flag for the
        /// extension decides. Files without a dot are never kept, and the extension is returned
        /// through p_strExtension.
        /// </summary>
        private void ApplyFilter(SysFile p_objFile, ref EDBFile p_objEDBFile, ref string p_strExtension)
        {
            try
            {
                if (!String.IsNullOrEmpty(p_objFile.Name) && p_objFile.Name.Contains("."))
                {
                    p_strExtension = p_objFile.Name.Substring(p_objFile.Name.LastIndexOf("."));

                    if (!String.IsNullOrEmpty(p_strExtension))
                    {
                        if (ReaderDetails != null && ReaderDetails.Count > 0)
                        {
                            foreach (ReaderDetails objRdr in  ReaderDetails)
                            {
                                if (objRdr.strFileExtension != null && objRdr.strFileExtension.ToUpper().Replace("*", "").Split(',').Contains(p_strExtension.ToUpper()))
                                {
                                    if (p_strExtension.EndsWith("edb", StringComparison.OrdinalIgnoreCase))
                                    {
                                        p_objEDBFile = new EDBFile(p_objFile);
                                        AddObjectInCollection(p_objEDBFile);
                                        if (eFileFoundEvent != null)
                                            eFileFoundEvent(p_objEDBFile);
                                    }
                                    else
                                    {
                                        AddObjectInCollection(p_objFile);
                                        if (eFileFoundEvent != null)
                                            eFileFoundEvent(p_objFile);
                                    }
                                }
                            } 
                        }
                        else
                        {
                            if (
                                   (ScanFilter.EDB && p_strExtension.Equals(".edb", StringComparison.OrdinalIgnoreCase))
                                || (ScanFilter.OST && p_strExtension.Equals(".ost", StringComparison.OrdinalIgnoreCase))
                                || (ScanFilter.PST && p_strExtension.Equals(".pst", StringComparison.OrdinalIgnoreCase))
                                || (ScanFilter.BAT && p_strExtension.Equals(".bat", StringComparison.OrdinalIgnoreCase))
                                || (ScanFilter.DBX && p_strExtension.Equals(".dbx", StringComparison.OrdinalIgnoreCase))
                                || (ScanFilter.EML && p_strExtension.Equals(".eml", StringComparison.OrdinalIgnoreCase))
                                || (ScanFilter.MSG && p_strExtension.Equals(".msg", StringComparison.OrdinalIgnoreCase))
                                || (ScanFilter.NSF && p_strExtension.Equals(".nsf", StringComparison.OrdinalIgnoreCase))
                                || (ScanFilter.OLM && p_strExtension.Equals(".olm", StringComparison.OrdinalIgnoreCase))
                                )
                            {
                                if (p_strExtension.EndsWith("edb", StringComparison.OrdinalIgnoreCase))
                                {
                                    p_objEDBFile = new EDBFile(p_objFile);
                                    AddObjectInCollection(p_objEDBFile);
                                    if (eFileFoundEvent != null)
                                        eFileFoundEvent(p_objEDBFile);
                                }
                                else
                                {
                                    AddObjectInCollection(p_objFile);
                                    if (eFileFoundEvent != null)
                                        eFileFoundEvent(p_objFile);
                                }
                            }
                        }
                    }
                }

            }
            catch(Exception exp)
            {
                LogFile.Error(exp.Message);
                LogFile.Error(exp.StackTrace);
            }

            return;
        }
        #endregion

        #region ReadDataInfo

        /// <summary>
        /// Reads a little-endian run-list offset of dataClustersBytes bytes and returns it in
        /// bytes. A top byte above 127 marks it negative: p_bIsNegative is set and the magnitude
        /// returned, so 0xF0 with 4096-byte clusters gives 16 × 4096 = 65,536. Otherwise the bytes
        /// are zero-extended, and 0x10 0x00 also gives 65,536. Zero bytes give 0, not negative.
        /// </summary>
        private ulong ConvertClusterNoToUlong(BinaryReader binReader, int dataClustersBytes, ref bool p_bIsNegative, int p_iClusterSz)
        {
            ulong value = 0;
            
            p_bIsNegative = false;
            try
            {
                if (dataClustersBytes > 0)
                {
                    byte[] dataOffsetHexBytes = binReader.ReadBytes(dataClustersBytes);
                    if (dataOffsetHexBytes[dataClustersBytes - 1] > 127)
                    {
                        // negative value:
                        p_bIsNegative = true;
                        byte[] dataOffsetHexBytesNeg = null;

                        // Fields longer than eight bytes keep their own length, but ToUInt64 reads
                        // only the first eight bytes.
                        if(dataOffsetHexBytes.Length > 8)
                            dataOffsetHexBytesNeg = new byte[dataOffsetHexBytes.Length];
                        else
                            dataOffsetHexBytesNeg = new byte[8];

                        for (int iCounter = 0; iCounter < dataOffsetHexBytes.Length; iCounter++)
                            dataOffsetHexBytesNeg[iCounter] = dataOffsetHexBytes[iCounter];

                        value = BitConverter.ToUInt64(dataOffsetHexBytesNeg, 0);
                        value = calNegDataRunOffset(dataOffsetHexBytes, value, p_iClusterSz);
                    }
                    else
                    {
                        byte[] dataOffsetHexBytes8Bits = null;

                        if (dataOffsetHexBytes.Length < 8)
                            dataOffsetHexBytes8Bits = new byte[8];
                        else
                            dataOffsetHexBytes8Bits = new byte[dataOffsetHexBytes.Length];

                        copyBytes(dataOffsetHexBytes8Bits, dataOffsetHexBytes);

                        //value in clusters
                        value = BitConverter.ToUInt64(dataOffsetHexBytes8Bits, 0);
                        //convert to bytes
                        value *= (ulong)p_iClusterSz;
                    }
                }
            }
            catch(Exception)
            {
            }
            return value;
        }

        /// <summary>
        /// Works like the two-argument calNegDataRunOffset, then multiplies the cluster magnitude
        /// by p_iClsterSz to give bytes.
        /// </summary>
        private ulong calNegDataRunOffset(byte[] p_bOffset, UInt64 p_ulOffset, int p_iClsterSz)
        {

            try
            {
                Byte[] bMask = new Byte[8];
             
                // convert Offset to two's complement
                p_ulOffset = ~p_ulOffset + 1;

                // mask the unwanted bits so get only the relative offset
                for( int i = 0; i < p_bOffset.Length; i++ )
                {   
                    bMask[i] = 0xFF;
                }
                
                p_ulOffset = p_ulOffset & BitConverter.ToUInt64(bMask, 0);

                p_ulOffset *= (ulong)p_iClsterSz;
            }
            catch(Exception)
            {
            }
            return p_ulOffset;
        }

        /// <summary>
        /// Fills a file's run lists from its data attribute, but only while SizeOnDisk and
        /// ActualSize are both 0, so the first data attribute read wins. The reader enters at
        /// attribute offset 8, the non-resident flag. Non-resident data gives one absolute offset
        /// and one byte length per run. Resident data gives a single offset into the MFT record,
        /// which Read handles.
        /// </summary>
        private void ReadDataInfo(Int64 p_lngCurrentFileOffset, BinaryReader p_objReader, ref SysFile p_objFile)
        {
            byte dataStorageByte = 0;
            int allocClusterBytes = 0;
            int dataClustersBytes = 0;

            ulong chunkLength = 0;
            ulong startClusterOfChunk = 0;
            ulong clusterNumAllocate = 0;
            Byte bDummy = 0;
            byte[] btOffsetBytes = null;
            int intPos = 0;

            Int64 currentPos = 0;
            Int64 absFilePosFrmFragment = 0;
            Int64 intBytesRemainingForNextFragement = 0;

            try
            {
                if (p_objFile.SizeOnDisk == 0 && p_objFile.ActualSize == 0)
                {
                    // At attribute offset 8, a value of 1 means the content lives in clusters
                    // described by a run list; any other value is handled as resident.
                    bDummy = p_objReader.ReadByte();
                    if (0x01 == bDummy)
                    {
                        p_objFile.IsDataResident = false;
                        // From offset 9, 23 bytes on is offset 32, the low byte of the run list's
                        // offset within the attribute.
                        p_objReader.BaseStream.Seek(23, SeekOrigin.Current);


                        bDummy = p_objReader.ReadByte();
                        // Moves to attribute offset (run-list offset − 24). With the run list at
                        // 64 that is 33 + 64 − 57 = 40, the allocated size, which is followed by
                        // the real size at 48.
                        p_objReader.BaseStream.Seek(bDummy - 57, SeekOrigin.Current);
                        p_objFile.SizeOnDisk = p_objReader.ReadInt64(); // SizeOnDisk
                        p_objFile.ActualSize = p_objReader.ReadInt64(); // ActualSize
                        // Run sizes are trimmed against this value so that the last run ends at
                        // the file's real end.
                        intBytesRemainingForNextFragement = p_objFile.ActualSize;
                        // Skips the 8-byte size at 56 to reach 64, which is taken as the first run
                        // header.
                        p_objReader.BaseStream.Seek(0x08, SeekOrigin.Current);

                        p_objFile.Offsets = new List<Int64>();
                        p_objFile.Sizes = new List<Int64>();

                        dataStorageByte = p_objReader.ReadByte(); // reading one byte
                        // In a run header, the low nibble is the byte count of the run length and
                        // the high nibble is the byte count of the offset. For example, 0x31 means
                        // one length byte and three offset bytes.
                        allocClusterBytes = dataStorageByte & 0x0f;
                        dataClustersBytes = dataStorageByte & 0xf0;
                        dataClustersBytes = dataClustersBytes >> 4;

                        clusterNumAllocate = 0;

                        // read the next datarun chunk which does not begin with 0x00. 
                        // 0x00 signifies EOF of data attribute of the file
                        while (DecodeDataRunByte(dataStorageByte, out allocClusterBytes, out dataClustersBytes))
                        {
                            #region Get the correct offset

                            // length of the fragment in bytes
                            chunkLength = ConvertToUlong(p_objReader, allocClusterBytes);

                            // relative start of the fragment in bytes
                            startClusterOfChunk = ConvertToUlong(p_objReader, dataClustersBytes, ref btOffsetBytes);

                            // Run offsets are relative to the previous run's start cluster. The
                            // value came back in bytes, so it is divided by BytesPerCluster to get
                            // clusters. A set top bit in the raw field means backwards, and
                            // calNegDataRunOffset gives the distance to subtract. An offset field
                            // of zero bytes leaves the cluster unchanged.
                            if (btOffsetBytes != null && btOffsetBytes.Length != 0 && btOffsetBytes[btOffsetBytes.Length - 1] > 127)
                            {
                                startClusterOfChunk = startClusterOfChunk / (ulong)BytesPerCluster;
                                startClusterOfChunk = calNegDataRunOffset(btOffsetBytes, startClusterOfChunk);
                                clusterNumAllocate = clusterNumAllocate - startClusterOfChunk;
                            }
                            else
                                clusterNumAllocate = clusterNumAllocate + startClusterOfChunk / (ulong)BytesPerCluster;

                            // Example: header 0x31, length byte 0x20 and offset bytes 00 10 00
                            // with 4096-byte clusters give 32 clusters = 131,072 bytes starting at
                            // cluster 4096. That is 16,777,216 bytes into the partition, plus
                            // PartitionOffset. A following run with offset byte 0xF0 starts 16
                            // clusters earlier, at cluster 4080.
                            absFilePosFrmFragment = (Int64)clusterNumAllocate * BytesPerCluster + PartitionOffset;

                            if (eGetActualOffset != null)
                                currentPos = eGetActualOffset(absFilePosFrmFragment);

                            // eGetActualOffset can move the computed start; only a positive answer
                            // replaces it.
                            if (currentPos > 0)
                                p_objFile.Offsets.Add(currentPos);
                            else
                                p_objFile.Offsets.Add(absFilePosFrmFragment);

                            // The final run is cut to the bytes still owed. With ActualSize
                            // 100,000 and a 131,072-byte run, the stored size is 100,000. The
                            // remainder shrinks only when a whole run is taken.
                            if (intBytesRemainingForNextFragement < (Int64)chunkLength)
                                p_objFile.Sizes.Add(intBytesRemainingForNextFragement);
                            else
                            {
                                p_objFile.Sizes.Add((Int64)chunkLength);
                                intBytesRemainingForNextFragement = intBytesRemainingForNextFragement - (Int64)chunkLength;
                            }

                            // get next chunk info tokeep moving provided its not another free sector afterwards
                            dataStorageByte = p_objReader.ReadByte();

                            // A header byte above 127 is not taken as a run here. Its run fields
                            // are skipped when its decoded length nibble is zero, and the next
                            // byte is read in its place; otherwise it ends the run list.
                            while (dataStorageByte > 127)
                            {
                                #region Handles Delataion of Fragmented chunks..
                                // For 0x8F this gives 0x10, whose length nibble is zero, so one
                                // offset byte is skipped and the next header read. For 0x81 it
                                // gives 0x02, which ends the list.
                                Byte bytByte = (Byte)(dataStorageByte - 127);
                                int bytAllocClusterBytes = 0;
                                int bytDataClustersBytes = 0;
                                bool blRetVal = DecodeDataRunByte(bytByte, out bytAllocClusterBytes, out bytDataClustersBytes);

                                if (!blRetVal)
                                {
                                    p_objReader.BaseStream.Position = p_objReader.BaseStream.Position + bytAllocClusterBytes + bytDataClustersBytes;
                                    dataStorageByte = p_objReader.ReadByte();
                                }
                                else
                                    dataStorageByte = 0;
                                #endregion
                            }
                            // A zero header marks the end of the run list.
                            if (dataStorageByte == 0)
                            {
                                break;
                            }
                        }
                        #endregion
                    }
                    else
                    {
                        p_objFile.IsDataResident = true;
                        // From offset 9, 7 bytes on is attribute offset 16, the 32-bit length of
                        // the resident content.
                        p_objReader.BaseStream.Seek(7, SeekOrigin.Current);
                        if(p_objFile.Sizes == null)
                            p_objFile.Sizes = new List<long>();
                        if(p_objFile.Offsets == null)
                            p_objFile.Offsets = new List<long>();

                        intPos = p_objReader.ReadInt32();

                        p_objFile.Sizes.Add(intPos);

                        p_objFile.ActualSize = intPos;
                        // A resident file is given one cluster as its size on disk.
                        p_objFile.SizeOnDisk = BytesPerCluster;
                        // Content is taken to start at attribute offset 24: the reader is at 20
                        // after the length, plus 4. Adding the record's absolute position gives an
                        // absolute disk offset, which Read later rounds down to its 1024-byte record.
                        p_objFile.Offsets.Add(p_lngCurrentFileOffset + p_objReader.BaseStream.Position + 4);
                    }
                }

            }
            catch (System.Exception exp)
            {
                LogFile.Error(exp.Message);
                LogFile.Error(exp.StackTrace);
            }
        }

        #endregion

        #region ReadFileNameInfo 
        /// <summary>
        /// Uses the same layout as ReadFolderNameInfo, for files. The parent reference becomes a
        /// FolderID with this partition's id and is stored as the file's latest parent. It is added
        /// to ParentFolderIDs unless a parent with that node number is already listed, so a file
        /// linked from two folders collects both. Requires p_objFile.FileID to be set, which
        /// ReadFileNode does.
        /// </summary>
        private void ReadFileNameInfo(BinaryReader p_objReader, ref SysFile p_objFile, ref FolderID p_objFolderID)
        {
            short shrtNameLen = 0;
            short shrNmaeSpace = 0;
            Encoding encodingType = null;
            byte[] btName = null;

            try
            {
                p_objReader.BaseStream.Position = p_objReader.BaseStream.Position + 16;
                
                if (p_objFile.ParentFolderIDs == null)
                    p_objFile.ParentFolderIDs = new List<FolderID>(); 

                p_objFolderID = new FolderID();
                p_objFolderID.FolderNodeNumber = p_objReader.ReadInt32();
                p_objFolderID.PartitionID = m_objAppVar.m_objPartition.PartitionID;

                p_objFile.FileID.ParentFolderID = p_objFolderID;
                if (!CheckParentFolderExists(ref p_objFile, p_objFolderID))
                    p_objFile.ParentFolderIDs.Add((FolderID)p_objFolderID);

                p_objReader.BaseStream.Position = p_objReader.BaseStream.Position + 60;

                shrtNameLen = (short)p_objReader.ReadByte();

                shrNmaeSpace = (short)p_objReader.ReadByte();

                shrtNameLen = (short)(shrtNameLen * 2);

                encodingType = Encoding.Unicode;

                switch (shrNmaeSpace)
                {
                    case 0x00:
                    case 0x01:
                    case 0x03:
                        {
                            btName = p_objReader.ReadBytes(shrtNameLen);
                            p_objFile.Name = encodingType.GetString(btName).Replace("\0", " ");
                            p_objFile.Name = removeInvalidPathChars(p_objFile.Name);
                            break;
                        }
                    case 0x02:
                        {
                            // its short name
                            btName = p_objReader.ReadBytes(shrtNameLen);

                            p_objFile.ShortName = encodingType.GetString(btName).Replace("\0", " ");
                            p_objFile.ShortName = removeInvalidPathChars(p_objFile.ShortName);
                            break;
                        }

                }

            }
            catch (System.Exception exp)
            {
                LogFile.Error(exp.Message);
                LogFile.Error(exp.StackTrace);
            }

        }

        #endregion

        #region ReadStandardFileInfo

        /// <summary>
        /// Reads the same fields as ReadStandardFolderInfo, for a file.
        /// </summary>
        private static void ReadStandardFileInfo(BinaryReader p_objReader, ref SysFile p_objFile)
        {
            DateTime datetime = DateTime.MinValue;
            try
            {
                p_objReader.BaseStream.Position = p_objReader.BaseStream.Position + 16;

                datetime = DateTime.FromFileTime(p_objReader.ReadInt64());
                p_objFile.Created = datetime;

                datetime = DateTime.FromFileTime(p_objReader.ReadInt64());
                p_objFile.Modified = datetime;

                p_objReader.BaseStream.Position = p_objReader.BaseStream.Position + 8;

                datetime = DateTime.FromFileTime(p_objReader.ReadInt64());
                p_objFile.LastAccess = datetime;

            }
            catch (System.Exception exp)
            {
                LogFile.Error(exp.Message);
                LogFile.Error(exp.StackTrace);
            }
        }
        #endregion
        #region AddObjectInCollection

        /// <summary>
        /// Stores a parsed object in the maps. A folder is registered by node number (the first one
        /// is kept) and appended to its parent's child list. It also gets an empty child list of
        /// its own, unless its children already created one. The root "." is skipped. Any other
        /// object goes to AddFileInCollection with a fresh list, and exceptions are logged.
        /// </summary>
        private void AddObjectInCollection(Object p_objReadObject)
        {
            SysFolder objFolder = null;
            List<Object> objList = null;

            try
            {
                #region Sample
                // A fresh list, used only if the parent has no list yet.
                objList = new List<Object>();

                if (FolderToSubObjectsMap == null)
                    FolderToSubObjectsMap = new Dictionary<long, List<object>>();
                
                if (p_objReadObject.GetType() == typeof(SysFolder))
                {
                    objFolder = (SysFolder)p_objReadObject;

                    if (objFolder != null && !String.IsNullOrEmpty(objFolder.Name) && objFolder.Name.Equals("."))
                        return;

                    if (FolderIDToFolderObjMap == null)
                        FolderIDToFolderObjMap = new Dictionary<int, SysFolder>();

                    // A second folder with the same node number is not stored in this map, but it
                    // is still added to its parent's list below.
                    if (objFolder.FolderID != null && !FolderIDToFolderObjMap.ContainsKey((int)objFolder.FolderID.FolderNodeNumber))
                        FolderIDToFolderObjMap[(int)objFolder.FolderID.FolderNodeNumber] = objFolder;

                    if (FolderToSubObjectsMap == null)
                        FolderToSubObjectsMap = new Dictionary<long, List<object>>();

                    if (!FolderToSubObjectsMap.ContainsKey(objFolder.ParentFolderID))
                    {
                        objList.Add(objFolder);
                        FolderToSubObjectsMap.Add(objFolder.ParentFolderID, objList);
                    }
                    else
                        FolderToSubObjectsMap[objFolder.ParentFolderID].Add(objFolder);
                    // A child stored before its folder has already created this entry, so the
                    // entry is kept rather than replaced.
                    if(!FolderToSubObjectsMap.ContainsKey(objFolder.FolderID.FolderNodeNumber))
                        FolderToSubObjectsMap.Add(objFolder.FolderID.FolderNodeNumber, new List<Object>());
                }
                else
                {
                    objList = AddFileInCollection(p_objReadObject, objList);
                }
                #endregion
            }
            catch(Exception exp)
            {
                LogFile.Error(exp.Message);
                LogFile.Error(exp.StackTrace);
            }
            finally
            {
                objFolder = null;
                objList = null;
            }
        }
        #endregion

        #region AddFileInCollection

        /// <summary>
        /// Registers a SysFile or EDBFile. It goes into FileIDToFileObjMap under the decimal node
        /// number (the first one is kept), then once into the child list of each parent id. For a
        /// parent with no list yet, p_objList itself is stored as that parent's list. Other types
        /// are ignored. Returns the list used last.
        /// </summary>
        private List<Object> AddFileInCollection(Object p_objGenericFileObj, List<Object> p_objList)
        {
            EDBFile objEDBFile = null;
            SysFile objFile = null;

            if (p_objGenericFileObj == null || p_objList == null)
                return p_objList;

            if (FileIDToFileObjMap == null)
                FileIDToFileObjMap = new Dictionary<string, object>();
            // The type tests are exact, so EDBFile is handled in its own branch.
            if (p_objGenericFileObj.GetType() == typeof(SysFile))
            {
                objFile = (SysFile)p_objGenericFileObj;
                if (!FileIDToFileObjMap.ContainsKey(objFile.FileID.FileNodeNumber.ToString()))
                    FileIDToFileObjMap.Add(objFile.FileID.FileNodeNumber.ToString(), objFile);
                
               if (objFile.ParentFolderIDs != null)
               {
                   for (int i = 0; i < objFile.ParentFolderIDs.Count; i++)
                   {
                       if (FolderToSubObjectsMap.ContainsKey(objFile.ParentFolderIDs[i].FolderNodeNumber))
                       {
                           p_objList = FolderToSubObjectsMap[objFile.ParentFolderIDs[i].FolderNodeNumber];
                           p_objList.Add(objFile);
                           FolderToSubObjectsMap[objFile.ParentFolderIDs[i].FolderNodeNumber] = p_objList;
                       }
                       else
                       {
                           p_objList.Add(objFile);
                           FolderToSubObjectsMap.Add(objFile.ParentFolderIDs[i].FolderNodeNumber, p_objList);
                       }
                   }
               }
            }
            else if (p_objGenericFileObj.GetType() == typeof(EDBFile))
            {
                objEDBFile = (EDBFile)p_objGenericFileObj;
                if (!FileIDToFileObjMap.ContainsKey(objEDBFile.FileID.FileNodeNumber.ToString()))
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
        #endregion

        #region SetPath
        /// <summary>
        /// Builds display paths. A file gets one path per parent id: its name, with ancestors
        /// prepended from disk by GetParentName, PartitionName added by GetCorrectPath, and the
        /// root folder's name inserted after the first backslash. With PartitionName "P1", a.pst in
        /// folder 40 "Mail" under the root becomes P1\Root-Folder\Mail\a.pst. A folder gets one
        /// such path in FolderPath.
        /// </summary>
        private void SetPath(ref Object p_objGeneric)
        {
            SysFile objTmpFile = null;
            SysFolder objFolder = null;
            string strTmpPath = null;
            try
            {
                if (p_objGeneric != null)
                {
                    if (p_objGeneric.GetType() == typeof(SysFile))
                    {
                        objTmpFile = (SysFile)p_objGeneric;
                        strTmpPath = objTmpFile.Name;

                        // Created on first use; paths are appended to it.
                        if (objTmpFile.FilePath == null)
                            objTmpFile.FilePath = new List<string>();

                        if (objTmpFile.ParentFolderIDs != null && objTmpFile.ParentFolderIDs.Count > 0)
                        {
                            for (int i = 0; i < objTmpFile.ParentFolderIDs.Count; i++)
                            {
                                GetParentName((int)objTmpFile.ParentFolderIDs[i].FolderNodeNumber, ref strTmpPath);
                                strTmpPath = GetCorrectPath(strTmpPath);
                                if (FolderIDToFolderObjMap != null)
                                {
                                    // Needs key 5 in FolderIDToFolderObjMap, where NormalScan
                                    // stores the Root-Folder before parsing. Without that key the
                                    // indexer throws, and the catch leaves the path unset.
                                    SysFolder objFolderIdTemp = FolderIDToFolderObjMap[5];
                                    if (objFolderIdTemp != null)
                                        strTmpPath = strTmpPath.Insert(strTmpPath.IndexOf('\\') + 1, objFolderIdTemp.Name + '\\');
                                }
                                objTmpFile.FilePath.Add(strTmpPath);
                            }
                        }

                    }
                    else if (p_objGeneric.GetType() == typeof(SysFolder))
                    {
                        objFolder = (SysFolder)p_objGeneric;
                        // A folder with no name is called Dummy followed by its node number, for
                        // example Dummy812.
                        if (objFolder.Name == null)// For DummyFolders whose name is null
                            objFolder.Name = "Dummy" + objFolder.FolderID.FolderNodeNumber.ToString();

                        strTmpPath = objFolder.Name;
                        GetParentName((int)objFolder.ParentFolderID, ref strTmpPath);
                        strTmpPath = GetCorrectPath(strTmpPath);
                        if (FolderIDToFolderObjMap != null)
                        {
                            SysFolder objFolderIdTemp = FolderIDToFolderObjMap[5];
                            if (objFolderIdTemp != null)
                                strTmpPath = strTmpPath.Insert(strTmpPath.IndexOf('\\') + 1, objFolderIdTemp.Name + '\\');
                        }
                        objFolder.FolderPath = strTmpPath;
                    }

                }

            }
            catch(Exception exp)
            {
                LogFile.Error(exp.Message);
                LogFile.Error(exp.StackTrace);
            }
        }
        #endregion

        #region GetCorrectPath
        /// <summary>
        /// Puts PartitionName in front of a path from GetParentName. A path starting with "." loses
        /// everything up to its first backslash, so with PartitionName "P1", .\Mail\a.pst becomes
        /// P1\Mail\a.pst and .\. becomes P1\. A null path is returned unchanged.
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
                    if (p_strPath.StartsWith("."))
                        p_strPath = p_strPath.Remove(0, p_strPath.IndexOf("\\") + 1);

                    p_strPath = PartitionName + '\\' + p_strPath;
                }
            }
            return p_strPath;
        }
        #endregion

        #region GetParentName

        /// <summary>
        /// The absolute offset of an MFT record. Once record 0 is read, the $MFT's own runs place
        /// it, so a fragmented MFT is followed; before that the MFT is taken as one block.
        /// </summary>
        private long GetMFTRecordOffset(long p_lngRecordNumber)
        {
            // Record n starts n × 1024 bytes into the MFT; the loop finds the run that holds that
            // byte.
            long lngPosition = p_lngRecordNumber * 1024;
            SysFile objMFTFile = m_objAppVar.m_objMFTFile;
            if (objMFTFile != null && objMFTFile.Offsets != null && objMFTFile.Sizes != null)
            {
                for (int i = 0; i < objMFTFile.Offsets.Count && i < objMFTFile.Sizes.Count; i++)
                {
                    // For runs of 65,536 and 131,072 bytes, record 100 starts 102,400 bytes in.
                    // That is past the first run and 36,864 bytes into the second, so the result
                    // is Offsets[1] + 36,864.
                    if (lngPosition < objMFTFile.Sizes[i])
                        return objMFTFile.Offsets[i] + lngPosition;
                    lngPosition -= objMFTFile.Sizes[i];
                }
            }
            // Before record 0 has set m_objMFTFile, or past the end of its runs, the MFT is
            // treated as one contiguous block from MFTStartOffset.
            return p_lngRecordNumber * 1024 + MFTStartOffset + PartitionOffset;
        }

        /// <summary>
        /// Prepends the names of the folder p_intParentID and its ancestors to p_strName, reading
        /// each parent's MFT record straight from disk. It recurses until a folder named "." (the
        /// root) or one whose parent is itself. Each record is found by GetMFTRecordOffset.
        /// Returns true if at least one name was added.
        /// </summary>
        private bool GetParentName(int p_intParentID, ref string p_strName)
        {
            long iOffSet = 0;
            int iActualBytes = 0;
            byte[] bytMFTDescriptor = null;
            bool blRetVal = false;
            MemoryStream memStream = null;
            BinaryReader binRead = null;
            int attritype = 0;
            int attribLength = 0;

            // This info is to get filename For File/Folder
            short nameLen = 0; // in unicode
            short nameSpace = 0; // 0x01 for win32 and 0x02 for dos
            Encoding enUni = null;
            string fileName = null;
            int attributes = 0;
            int intNameType = 0;
            int attribID = 0;
            try
            {
                iOffSet = GetMFTRecordOffset(p_intParentID);

                iActualBytes = eGetBufferEvent(out bytMFTDescriptor, iOffSet, 1024);

                // Nothing is added when the read returns no bytes.
                if (iActualBytes > 0)
                {
                    memStream = new MemoryStream(bytMFTDescriptor);
                    binRead = new BinaryReader(memStream);

                    // Record header offset 44 holds the record's own number; a negative value
                    // stops the walk.
                    memStream.Position = 44;
                    attribID = binRead.ReadInt32();
                    if(attribID < 0)
                        return false;

                    // From 48, 8 more bytes reach 56, where the first attribute is taken to start;
                    // the offset stored at 20 is not read.
                    memStream.Position = memStream.Position + 8; // jum to the end marker of the Headers
                    while (true)
                    {
                        try
                        {

                            // Stops when fewer than 8 bytes remain for a type and a length.
                            if (memStream.Position + 8 > memStream.Length)
                            {
                                break;
                            }
                            attritype = binRead.ReadInt32();
                            if (-1 == attritype)
                            {
                                break;
                            }
                            attribLength = binRead.ReadInt32();

                            // not FILE_NAME, skip to the next attribute
                            if (attritype != FILE_NAME)
                            {
                                // Other attributes are skipped by their length from their start; a
                                // bad length ends the walk with false.
                                memStream.Position = memStream.Position - 8;

                                if (attribLength > 0 && attribLength < memStream.Length)
                                    memStream.Seek(attribLength, SeekOrigin.Current);
                                else
                                    return false;
                            }
                            else
                            {
                                // From attribute offset 8, 16 bytes reach the content at 24. Its
                                // first 4 bytes are the low part of the parent's record number.
                                memStream.Position = memStream.Position + 16; // jump to the parent reference
                                intNameType = binRead.ReadInt32(); // parent record number
                                // A parent equal to the record asked for marks the root, which
                                // lists itself as its parent. Nothing is added and the walk ends.
                                if(intNameType == p_intParentID)
                                {
                                    break;
                                }
                                // From content offset 4, 52 bytes reach content offset 56, the
                                // flags.
                                memStream.Position = memStream.Position + 52; // jump to the flags
                                attributes = binRead.ReadInt32();
                                // Only names whose flags carry 0x10000000, the same test
                                // ReadFileNode uses for folders, are prepended. For any other
                                // name, the seek below skips to the next attribute.
                                if ((attributes & 0x10000000) == 0x10000000)
                                {
                                    // From content offset 60, 4 more bytes reach 64: the name
                                    // length in characters, then the namespace.
                                    memStream.Position = memStream.Position + 4; // Jump to Unicode Name Length

                                    nameLen = (short)binRead.ReadByte(); // get the unicode length
                                    nameSpace = (short)binRead.ReadByte();
                                    switch (nameSpace)
                                    {
                                        case 0x01:
                                        case 0x00:
                                            {
                                                enUni = Encoding.Unicode;
                                                nameLen = (short)(nameLen * 2);
                                                fileName = enUni.GetString(binRead.ReadBytes(nameLen));
                                                p_strName = fileName + '\\' + p_strName;
                                                blRetVal = true;
                                                // "." is the root's name, so prepending stops there.
                                                if (fileName.Equals("."))
                                                    return blRetVal;
                                                // Recurses to the parent unless the parent is the
                                                // record itself; each level reads one more record
                                                // from disk.
                                                if (intNameType != attribID)
                                                    GetParentName(intNameType, ref  p_strName);
                                                break;
                                            }
                                        case 0x03:
                                            {
                                                enUni = Encoding.Unicode;
                                                nameLen = (short)(nameLen * 2);
                                                fileName = enUni.GetString(binRead.ReadBytes(nameLen));
                                                p_strName = fileName + '\\' + p_strName;
                                                blRetVal = true;
                                                if (fileName.Equals("."))
                                                    return blRetVal;
                                                if (intNameType != attribID)
                                                    GetParentName(intNameType, ref  p_strName);
                                                break;
                                            }
                                        default:
                                            {
                                                // short name, look for the next file name attribute
                                                memStream.Seek(attribLength - 90, SeekOrigin.Current);
                                                // A DOS short name (namespace 2) is skipped from
                                                // content offset 66 to the attribute's end, and the
                                                // next file name attribute is tried.
                                                continue;
                                            }
                                    }
                                    break;
                                }
                                // Skips from the end of the flags, at attribute offset 84, to the
                                // attribute's end.
                                memStream.Seek(attribLength - 84, SeekOrigin.Current);
                            }
                        }
                        catch(Exception exp)
                        {
                            // An exception inside the loop is logged, and the loop runs again from
                            // the current position.
                            LogFile.Error("In loop...");
                            LogFile.Error(exp.Message);
                            LogFile.Error(exp.StackTrace);
                        }
                    }
                }
            }
            catch (System.Exception exp)
            {
                LogFile.Error(exp.Message);
                LogFile.Error(exp.StackTrace);
            }
            return blRetVal;
        }
        #endregion

        #region Convert to Ulong

        /// <summary>
        /// Splits a run header: 0x31 gives 1 length byte and 3 offset bytes. Returns true only when
        /// the length byte count is above 0, so header 0x00, the end of a run list, gives false.
        /// </summary>
        private bool DecodeDataRunByte(byte p_bytDataRunInfo, out int p_allocClusterBytes, out int p_dataClustersBytes)
        {
            bool blRetValue = false;

            p_allocClusterBytes = 0;
            p_dataClustersBytes = 0;
            try
            {
                p_allocClusterBytes = p_bytDataRunInfo & 0x0f;
                p_dataClustersBytes = p_bytDataRunInfo & 0xf0;
                p_dataClustersBytes = p_dataClustersBytes >> 4;

                if (p_allocClusterBytes > 0)
                    blRetValue = true;
            }
            catch (System.Exception exp)
            {
                LogFile.Error(exp.Message);
                LogFile.Error(exp.StackTrace);
            }

            return blRetValue;
        }

        /// <summary>
        /// Reads p_ibytesToRead little-endian bytes, zero-extends them to 64 bits and multiplies by
        /// BytesPerCluster. One byte 0x20 with 4096-byte clusters gives 131,072. Zero bytes give 0;
        /// beyond eight bytes, only the first eight are used.
        /// </summary>
        private ulong ConvertToUlong(BinaryReader binRead, int p_ibytesToRead)
        {
            ulong ulTmp = 0;
            try
            {
                byte[] btTmpByte = new byte[8];

                byte[] dataOffsetHexBytes = binRead.ReadBytes(p_ibytesToRead);
                copyBytes(btTmpByte, dataOffsetHexBytes);

                ulTmp = BitConverter.ToUInt64(btTmpByte, 0);
                ulTmp = ulTmp * (ulong)BytesPerCluster; // cluster in bytes
            }
            catch (System.Exception exp)
            {
                LogFile.Error(exp.Message);
                LogFile.Error(exp.StackTrace);
            }

            return ulTmp;
        }

        /// <summary>
        /// Works like the method above and also hands back the raw bytes, so ReadDataInfo can test
        /// the top bit for a negative offset.
        /// </summary>
        private ulong ConvertToUlong(BinaryReader binRead, int p_ibytesToRead, ref byte[] p_btOffsetBytes)
        {
            ulong ulTmp = 0;
            try
            {
                byte[] btTmpByte = new byte[8];

                byte[] dataOffsetHexBytes = binRead.ReadBytes(p_ibytesToRead);
                copyBytes(btTmpByte, dataOffsetHexBytes);

                ulTmp = BitConverter.ToUInt64(btTmpByte, 0);
                ulTmp = ulTmp * (ulong)BytesPerCluster; // cluster in bytes
                p_btOffsetBytes = dataOffsetHexBytes;
            }
            catch (System.Exception exp)
            {
                LogFile.Error(exp.Message);
                LogFile.Error(exp.StackTrace);
            }

            return ulTmp;
        }

        /// <summary>
        /// Copies source[i] to dest[i] for every i inside dest, keeping the byte order. Bytes of
        /// dest past the end of source keep their values, which are zeros in a new array.
        /// </summary>
        private void copyBytes(byte[] dest, byte[] source)
        {
            try
            {
                if (source != null)
                {
                    for (int i = source.Length - 1; i >= 0; i--)
                    {
                        if (i < dest.Length)
                            dest[i] = source[i];
                    }
                }
            }
            catch (System.Exception exp)
            {
                LogFile.Error(exp.Message);
                LogFile.Error(exp.StackTrace);
            }
        }
        #endregion

        #region Update Sequence Bytes
        /// <summary>
        /// Undoes a FILE record's update sequence in place. The header gives the array's offset at
        /// 4 and its count at 6. The array's first 2 bytes are the sequence number; the next
        /// entries are each 512-byte sector's original last two bytes, written back to bytes
        /// 510–511 and 1022–1023. A second entry of zero is not written, and bad header values
        /// cause a return without changes.
        /// </summary>
        private void UpdateSequenceBytes(ref byte[] p_btFile0Blk)
        {
            /* here we are going to update the buffer that we read to make it standard FILE0 block*/
            BinaryReader brBuffer = null;
            MemoryStream memBuffer = null;
            Int16 shrOffsetForUpdSeqNum = 0;
            Int16 shrNoOfUpdSeqNum = 0;
            byte bt0 = 0;
            byte bt1 = 0;

            if (p_btFile0Blk == null)
                return;

            if (p_btFile0Blk.Length == 0)
                return;
            try
            {
                memBuffer = new MemoryStream(p_btFile0Blk);
                brBuffer = new BinaryReader(memBuffer);

                memBuffer.Seek(4, SeekOrigin.Begin);
                shrOffsetForUpdSeqNum = brBuffer.ReadInt16();
                shrNoOfUpdSeqNum = brBuffer.ReadInt16();


                // Requires an offset inside the buffer and a count from 1 to the buffer length.
                if (!(shrOffsetForUpdSeqNum > 0 && shrOffsetForUpdSeqNum <= p_btFile0Blk.Length && shrNoOfUpdSeqNum > 0) || shrNoOfUpdSeqNum > p_btFile0Blk.Length)
                    return;

                shrNoOfUpdSeqNum = (short)(shrNoOfUpdSeqNum * 2); /* Array size to 2 bytes */

                // Adding 2 skips the sequence number itself and reaches the saved bytes of the
                // first sector.
                memBuffer.Seek(shrOffsetForUpdSeqNum + 2, SeekOrigin.Begin);

                // bt0 and bt1 should be instead of sequence bytes
                bt0 = brBuffer.ReadByte();
                bt1 = brBuffer.ReadByte();

                // The Update Sequence Bytes belongs in these  positions 
                p_btFile0Blk[0x1fe] = bt0;
                p_btFile0Blk[0x1ff] = bt1;

                // Read next area where sequence bytes are present for second sector
                bt0 = brBuffer.ReadByte();
                bt1 = brBuffer.ReadByte();

                // if the buffer does not contain the second 512 byte sector free with 0's...
                if (bt0 != 0 || bt1 != 0)
                {
                    p_btFile0Blk[0x3fe] = bt0;
                    p_btFile0Blk[0x3ff] = bt1;
                }
            }
            catch (System.Exception exp)
            {
                LogFile.Error(exp.Message);
                LogFile.Error(exp.StackTrace);
            }
        }
        #endregion

        #region CheckParentFolderExists
        /// <summary>
        /// True when p_objFile already lists a parent with the same node number; partition ids are
        /// not compared. Null or empty input gives false.
        /// </summary>
        private bool CheckParentFolderExists(ref SysFile p_objFile, FolderID p_objFolderID)
        {
            bool blRetVal = false;
            FolderID objTempID = null;

            // is there is no itemsd to check, the folder is not there
            if (p_objFile == null || p_objFolderID == null || p_objFile.ParentFolderIDs == null || p_objFile.ParentFolderIDs.Count == 0)
                return blRetVal;

            // loop thru' and look for folder ids and confirm its there
            for (int i = 0; i < p_objFile.ParentFolderIDs.Count; i++)
            {
                objTempID = p_objFile.ParentFolderIDs[i];

                // if id number matches, retrun true
                if (objTempID.FolderNodeNumber == p_objFolderID.FolderNodeNumber)
                {
                    blRetVal = true;
                    break;
                }

            }
            return blRetVal;
        }
        #endregion

        #region removeInvalidPathChars

        /// <summary>
        /// Replaces each character from Path.GetInvalidPathChars with '_'. A null input throws
        /// inside, and the empty catch returns it as null.
        /// </summary>
        internal String removeInvalidPathChars(String p_inputStr)
        {
            try
            {
                char[] invalidPathChars = Path.GetInvalidPathChars();

                foreach (char invPath in invalidPathChars)
                {
                    p_inputStr = p_inputStr.Replace(invPath, '_');
                }
            }
            catch (System.Exception)
            {
            }

            return p_inputStr;
        }
        #endregion
        #endregion
    }

    #endregion
}
