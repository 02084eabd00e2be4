/*
 * Gathers one reader's working state into a single serializable object of internal fields with no
 * methods, so any code holding it can read and update it directly. It holds raw boot sector bytes,
 * sector and cluster geometry, MFT offset and entry counts, maps from IDs to file and folder
 * objects, a scan filter, a stop flag and partition details.
 */
using System;
using System.Collections.Generic;
using TORTEZA.FileSystemItems;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

namespace TORTEZA.NTFSReader
{
    [Serializable]
    class NTFSAppVar
    {
        internal byte[] m_btBootSectorBlock;
        /// <summary>
        /// Each key maps to a list typed as object, so whoever reads an entry must cast it to the
        /// expected item type.
        /// </summary>
        internal Dictionary<long, List<object>> m_dictFolderToSubObjectsMap;

        internal short m_shrtBytesPerSector;
        internal long m_lngSectorsPerCluster;
        internal int m_intBytesPerCluster;
        internal int m_intNoOfMFTEntries;
        internal UInt32 m_intMFTStartOffset;
        internal int m_intTotalMFTEntries;

        //File management members
        internal Dictionary<string, object> m_dictFileIDToFileObjMap;
        internal Dictionary<int, SysFolder> m_dictFolderIDToFolderObjMap;

        internal SCAN_FILTER m_stScanFilter;
        

        internal string m_strReaderID;
        internal long m_intPartitionOffset;
        internal string m_strPartitionName;
        internal bool m_blStopScan;

        internal SysFile m_objMFTFile;



        internal PartitionInfo m_objPartition;
        internal List<ReaderDetails> m_lstReaderDetails;

        

    }
}
