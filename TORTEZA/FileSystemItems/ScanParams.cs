using System;
using System.Collections.Generic;
using System.Threading;

namespace TORTEZA.FileSystemItems
{
    public enum ScanType
    {
    }

    public enum SCAN_MODE
    {
        ScanOnly,
        /// <summary>
        /// Files that match a ReaderDetails pattern are also written under TmpStoragePath, and
        /// SysFile.SavedFilePath points at the copy.
        /// </summary>
        ScanOrSave
    }

    public enum FileType
    {
        File,
        Folder,
        Evidence
    }

    /// <summary>
    /// Which kinds of mail files a scan looks for.
    /// </summary>
    [Serializable]
    public struct SCAN_FILTER
    {
        public bool ALL, EDB, OST, PST, BAT, DBX, EML, MSG, NSF, OLM;
    }

    [Serializable]
    public class ReaderDetails
    {
        public string strReaderName;
        /// <summary>
        /// A comma-separated list of *.ext patterns.
        /// </summary>
        public string strFileExtension;
        public FileType Ftype;
    }

    public class FSReaderScanParams
    {
        public string TmpStoragePath { get; set; }
        public ScanType ScanType { get; set; }
        public SCAN_MODE ScanMode { get; set; }
        public SCAN_FILTER ScanFilter { get; set; }
        public List<ReaderDetails> ReaderDetails { get; set; }
    }

    public class SaveFileParam
    {
        public SysFile m_objFile;
        public string m_strSavedFilePath;
        public string m_strTmpStoragePath;
        public EventWaitHandle m_objDone;
    }

    public enum SearchFilterType
    {
        /// <summary>
        /// Matches TextToSearch as a case-insensitive part of the name, so "HELLO" finds hello.txt.
        /// From and To are not applied.
        /// </summary>
        SearchByName,
        SearchByCreated,
        SearchByModified,
        SearchByAccessed
    }

    public class SearchReaderParams
    {
        public SearchFilterType FilterType { get; set; }
        /// <summary>
        /// Holds SysFolder objects, one for each folder to cover.
        /// </summary>
        public List<object> FoldersToSearch { get; set; }
        /// <summary>
        /// From and To bound the time filters only.
        /// </summary>
        public DateTime From { get; set; }
        public DateTime To { get; set; }
        /// <summary>
        /// Also narrows the time filters: with "bin", only names containing it are returned.
        /// </summary>
        public string TextToSearch { get; set; }
    }
}
