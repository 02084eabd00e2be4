using System;
using System.Collections.Generic;

namespace TORTEZA.FileSystemItems
{
    public enum SysFolderType
    {
        NONE,
        FOLDER,
        PARTITION,
        RootFolder
    }

    [Serializable]
    public class SysFolder
    {
        public int Attributes { get; set; }
        public DateTime Created { get; set; }
        public DateTime Modified { get; set; }
        public DateTime LastAccess { get; set; }
        public bool Deleted { get; set; }
        /// <summary>
        /// Its PartitionID carries the partition's byte offset in PartitionIdOrOffset.
        /// </summary>
        public FolderID FolderID { get; set; }
        /// <summary>
        /// The node number of the parent folder.
        /// </summary>
        public long ParentFolderID { get; set; }
        /// <summary>
        /// Starts with \&lt;image file name&gt;\Device&lt;n&gt;\.
        /// </summary>
        public string FolderPath { get; set; }
        public string Name { get; set; }
        public string ShortName { get; set; }
        public bool ContainItems { get; set; }
        public SysFolderType FolderType { get; set; }
        public Dictionary<long, string> PathSequence { get; set; }
    }

    /// <summary>
    /// Binary serialization needs ReaderStream and VMReaderStream to hold serializable objects or
    /// null.
    /// </summary>
    [Serializable]
    public class SysFile
    {
        public long ActualSize { get; set; }
        public int Attributes { get; set; }
        public DateTime Created { get; set; }
        public DateTime Modified { get; set; }
        public DateTime LastAccess { get; set; }
        public bool Deleted { get; set; }
        public FileID FileID { get; set; }
        public List<string> FilePath { get; set; }
        /// <summary>
        /// Equals the FolderPath of the SysFolder that contains the file.
        /// </summary>
        public string FolderPath { get; set; }
        public bool IsDataResident { get; set; }
        public string Name { get; set; }
        public string ShortName { get; set; }
        public List<long> Offsets { get; set; }
        public List<long> Sizes { get; set; }
        public List<FolderID> ParentFolderIDs { get; set; }
        public List<string> ParentFolderNames { get; set; }
        public object ReaderStream { get; set; }
        public object VMReaderStream { get; set; }
        public string SavedFilePath { get; set; }
        public long SizeOnDisk { get; set; }
    }

    /// <summary>
    /// A mailbox database file with the data runs of its streaming (.stm) file.
    /// </summary>
    [Serializable]
    public class EDBFile : SysFile
    {
        /// <summary>
        /// Copies every public SysFile property by reference. Lists such as Offsets and Sizes are
        /// shared with p_objFile, not cloned. A null p_objFile makes GetValue throw. The STM
        /// properties stay null.
        /// </summary>
        public EDBFile(SysFile p_objFile)
        {
            // Only SysFile's own properties are listed, so the STM properties are left for the
            // caller to set.
            foreach (System.Reflection.PropertyInfo property in typeof(SysFile).GetProperties())
            {
                property.SetValue(this, property.GetValue(p_objFile));
            }
        }

        public string STMPath { get; set; }
        public List<long> STMOffsets { get; set; }
        public List<long> STMSizes { get; set; }
    }

    [Serializable]
    public class DataRunAttribute
    {
        public long Index { get; set; }
        public long PreviousIndex { get; set; }
        public long NextIndex { get; set; }
        public long LogicalVCNOffsetInCluster { get; set; }
        public long VCNOffset { get; set; }
        public long LogicalClusterLength { get; set; }
        public long ClusterLength { get; set; }
        public int OffsetRealtiveToPreviousOperation { get; set; }
    }
}
