/*
 * Groups the state of one exFAT reader into a single serializable object. It holds the boot sector
 * bytes, the sector, cluster and FAT geometry, the root directory location, maps from IDs to file
 * and folder objects, a folder queue, the scan filter and partition details. It has no behaviour
 * of its own. Its fields are internal, so code in the same assembly reads and writes them
 * directly.
 */
using TORTEZA.FileSystemItems;
using System.Collections.Generic;
using System;

namespace TORTEZA.EXFATReader
{
	[Serializable]
	internal class EXFATAppVariables
	{
		internal byte[] m_btBootSectorBlock;
		internal Dictionary<long, List<object>> m_dictFolderToSubObjectsMap;
		internal short m_shrtBytesPerSector;
		internal int m_intSectorsPerCluster;
		internal int m_intBytesPerCluster;
		internal int m_intNoOfReservedSectors;
		internal byte m_btNoOfFATs;
		internal int m_intSectorsPerFAT;
		internal int m_intRootDirFirstCluster;
		internal int m_intNoOfMFTEntries;
		internal int m_intMFTStartOffset;
		internal long m_lngRootDirOffset;
		internal int m_intTotalMFTEntries;
		internal Dictionary<string, object> m_dictFileIDToFileObjMap;
		internal Dictionary<int, SysFolder> m_dictFolderIDToFolderObjMap;
		internal bool m_blDataExceedInNextCluster;

		internal Queue<SysFolder> m_objSubDirectories;
		internal SCAN_FILTER m_stScanFilter;

		internal string m_strReaderID;
		/// <summary>
		/// Declared long despite its int prefix, so partition offsets beyond the int range still
		/// fit.
		/// </summary>
		internal long m_intPartitionOffset;
		internal string m_strPartitionName;
		internal bool m_blStopScan;
		internal PartitionInfo m_objPartition;

		public EXFATAppVariables()
		{
		}
}
}
