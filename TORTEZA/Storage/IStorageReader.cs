/*
 * Describes a reader of a whole storage image that spans all its partitions. Scan walks each
 * partition and raises files, folders, partitions and progress through the events. The other
 * members browse, read, search and serialize what was found.
 */
using System.Collections.Generic;
using TORTEZA.FileSystemItems;
using TORTEZA.FileSystemReader;

namespace TORTEZA.Storage
{
    /// <summary>
    /// A reader of a storage image: its partitions, folders and files.
    /// </summary>
    public interface IStorageReader
    {
        string ReaderID { get; set; }
        string FilePath { get; set; }
        SysFile FileToPreview { get; set; }

        event FileFound eFileFound;
        event FolderFound eFolderFound;
        event UpdateProgress eUpdatePercent;
        event PartitionFound ePartitionFound;

        bool Scan(FSReaderScanParams p_objScanParams);
        void StopScan();
        int Read(FileID p_objFileID, out byte[] p_btBuffer, long p_lngOffset, int p_intSize);
        /// <summary>
        /// Has no file id: it reads from FileToPreview, which the caller sets first.
        /// </summary>
        int Read(out byte[] p_btBuffer, long p_lngOffset, int p_intSize);
        SysFile[] GetFiles(FileID[] p_objFileIDs);
        void Search(SearchReaderParams p_objSearchReaderParams);
        bool GetFolderFiles(FolderID p_objFolderID);
        List<SysFolder> GetSubFolders(FolderID p_objFolderID);
        PartitionInfo[] GetPartitions();
        void GetRootDirectoryFiles();
        void GetAllFiles();
        bool Serialize(string p_filePath);
    }
}
