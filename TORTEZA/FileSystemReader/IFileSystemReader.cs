/*
 * Declares the contract each file-system reader meets, plus the delegates it uses. A reader asks
 * for raw image bytes through eGetBufferEvent, raises each file and folder it finds through
 * eFileFoundEvent and eFolderFoundEvent, and reports progress through eUpdatePercent.
 * IFileSystemReaderFactory builds a reader from FileSystemReaderParams, which carry the image
 * path, reader id, boot sector and PartitionInfo of one volume.
 */
using System.Collections.Generic;
using TORTEZA.FileSystemItems;

namespace TORTEZA.FileSystemReader
{
    /// <summary>
    /// Gives the bytes at an absolute image offset; returns how many were read.
    /// </summary>
    public delegate int DelGetBuffer(out byte[] p_btBuffer, long p_lngOffset, long p_lngSize);
    public delegate void DelFileFound(SysFile p_objFile);
    public delegate void DelFolderFound(SysFolder p_objFolder);
    public delegate long DelGetActualOffset(long p_lngOffset);
    public delegate void UpdatePercent(int p_intPercent);
    public delegate void UpdateProgress(int p_intPercent);
    public delegate void FileFound(SysFile p_objFile);
    public delegate void FolderFound(SysFolder p_objFolder);
    public delegate void PartitionFound(PartitionInfo p_objPartition);

    public interface IFileSystemReader
    {
        event DelFileFound eFileFoundEvent;
        event DelFolderFound eFolderFoundEvent;
        /// <summary>
        /// The exFAT tests subscribe this before scanning or browsing, and their handler serves
        /// every byte the reader reads from the volume.
        /// </summary>
        event DelGetBuffer eGetBufferEvent;
        event UpdatePercent eUpdatePercent;

        string ReaderID { get; }
        long PartitionOffset { get; }

        /// <summary>
        /// In the exFAT tests this returns false when the scan stops on a directory entry with a
        /// zeroed timestamp.
        /// </summary>
        bool NormalScan(FSReaderScanParams p_objScanParams);
        /// <summary>
        /// In the exFAT tests a stop also holds for later browsing: GetFolderObjects raises no more
        /// files afterwards.
        /// </summary>
        void StopScan();
        int Read(FileID p_objFileID, out byte[] p_btBuffer, long p_lngOffset, int p_intSize);
        SysFile[] ReadFileNodes(FileID[] p_objFileIDs);
        object[] GetFolderObjects(FolderID p_objFolderID);
        PartitionInfo GetPartitionInfo(byte[] p_btBootSector, long p_lngRelativeOffset);
        bool SaveFile(object p_objParam);
        List<SysFile> GetRootDirectoryFiles();
    }

    public abstract class IFileSystemReaderFactory
    {
        public abstract IFileSystemReader CreateInstance(FileSystemReaderParams p_objFileSystemReaderParams);
    }

    public class FileSystemReaderParams
    {
        public string DriveFilePath { get; set; }
        public string ReaderID { get; set; }
        public byte[] BootSectorBlock { get; set; }
        public PartitionInfo PartitionInfo { get; set; }

        /// <summary>
        /// The name E01Reader gives the partition ("Device0", …) in its PartitionInfo.
        /// </summary>
        public string PartitionName
        {
            // Null until a PartitionInfo is set, so reading it never throws.
            get { return PartitionInfo == null ? null : PartitionInfo.PartitionLabel; }
        }
    }
}
