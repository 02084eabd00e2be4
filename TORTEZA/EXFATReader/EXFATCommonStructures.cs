/*
 * Defines the shapes used while reading exFAT data. A directory entry record carries a name,
 * sequence numbers and disk position. A serializable folder ID adds a cluster number to the shared
 * FolderID type. A boot sector struct is laid out for marshalling from raw bytes. Only the struct
 * depends on InteropServices: its fixed-size arrays and declaration order fix where each field
 * lands in the byte block.
 */
using System.Runtime.InteropServices;

namespace TORTEZA.EXFATReader
{
	class EXFATCommonStructures
	{
		public EXFATCommonStructures()
		{
		}

		internal class DirectoryEntry
		{
			public string m_strName;
			public string m_strSeqNo;
			public string m_strParentSeqNo;
			public long m_lRootDIROffset;
			public uint m_uiRawSectorNo;
			public uint m_uiClusterNo;
			public long m_lStartOffsetInBytes;
			public bool m_bisDeleted;

			/// <summary>
			/// Strings start empty rather than null, so callers can compare or concatenate them
			/// without null checks; the numeric fields start at zero.
			/// </summary>
			public DirectoryEntry()
			{
				m_strName = "";
				m_strSeqNo = "";
				m_strParentSeqNo = "";
				m_lRootDIROffset = 0;
				m_uiRawSectorNo = 0;
				m_uiClusterNo = 0;
				m_lStartOffsetInBytes = 0;
				m_bisDeleted = false;
			}
		}

		[System.Serializable]
		internal class EXFATFolderID : TORTEZA.FileSystemItems.FolderID
		{
			private int m_intClusterNo;

			#region Properties

			public EXFATFolderID()
			{
			}

			public int ClusterNo
			{
				get { return m_intClusterNo; }

				set { m_intClusterNo = value; }
			}

			#endregion
		}

		/// <summary>
		/// With sequential layout, the fields map onto consecutive bytes in declaration order, so
		/// reordering or resizing any member shifts every later field. For example,
		/// ReservedSectorCount sits at offset 14, TotalSectors at 32 and RootDirectoryCluster at
		/// 48.
		/// </summary>
		[System.Serializable]
		public struct EXFAT_BOOT_SECTOR
		{
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
			public byte[] JumpInstruction;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
			public byte[] Signature;
			/// <summary>
			/// Kept as two raw bytes, so callers must combine them; read little-endian, the bytes
			/// 00 02 give 512.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
			public byte[] BytesPerSector;
			public byte SectorsPerCluster;
			public ushort ReservedSectorCount;
			public byte NumberOfFATS;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 15)]
			public byte[] Unused1;
			public uint TotalSectors;
			public uint SectorsPerFAT;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
			public byte[] Flags;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
			public byte[] Version;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
			public byte[] RootDirectoryCluster;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
			public byte[] FileSystemInfoSector;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
			public byte[] MirrorBootSector;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
			public byte[] ReservedSector;
			public byte BIOSDrive;
			public byte Unused2;
			public byte ExtBootSignature;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
			public byte[] VolumeSerial;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 11)]
			public byte[] VolumeLable;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
			public byte[] VolumeFileSystem;
		}
	}
}
