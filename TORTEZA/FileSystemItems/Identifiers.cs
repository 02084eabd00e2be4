using System;

namespace TORTEZA.FileSystemItems
{
    /// <summary>
    /// A partition of a reader: its id or byte offset in the image, which is also its string form.
    /// </summary>
    [Serializable]
    public class PartitionId
    {
        public long PartitionIdOrOffset { get; set; }
        public string ReaderId { get; set; }

        public override string ToString()
        {
            return PartitionIdOrOffset.ToString();
        }
    }

    [Serializable]
    public class FolderID
    {
        public FolderID()
        {
        }

        public FolderID(string p_strReaderID, string p_strPartitionIdOrOffset, string p_strNodeNumber)
        {
            PartitionID = new PartitionId { ReaderId = p_strReaderID, PartitionIdOrOffset = long.Parse(p_strPartitionIdOrOffset) };
            FolderNodeNumber = long.Parse(p_strNodeNumber);
        }

        public long FolderNodeNumber { get; set; }
        public PartitionId PartitionID { get; set; }

        /// <summary>
        /// The reader of the folder's partition: the writers set PartitionID.ReaderId.
        /// </summary>
        public string ReaderID
        {
            get { return PartitionID == null ? null : PartitionID.ReaderId; }
        }
    }

    [Serializable]
    public class FileID
    {
        public long FileNodeNumber { get; set; }
        public FolderID ParentFolderID { get; set; }
    }
}
