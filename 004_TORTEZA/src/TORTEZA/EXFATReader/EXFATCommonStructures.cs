using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace TORTEZA.EXFATReader
{
	class EXFATCommonStructures
	{
		[MethodImpl(MethodImplOptions.NoInlining)]

		public EXFATCommonStructures()
		{
		}

		/// <summary>
		/// Where a directory entry sits on disk and how it relates to its parent; every field
		/// starts empty or zero rather than null.
		/// </summary>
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

			[MethodImpl(MethodImplOptions.NoInlining)]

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

		/// <summary>
		/// Folder identity keyed by starting cluster number.
		/// </summary>
		[System.Serializable]
		internal class EXFATFolderID : TORTEZA.FileSystemItems.FolderID
		{
			private int m_intClusterNo;

			#region Properties

			[MethodImpl(MethodImplOptions.NoInlining)]

			public EXFATFolderID()
			{
			}

			public int ClusterNo
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return m_intClusterNo; }

				[MethodImpl(MethodImplOptions.NoInlining)]
				set { m_intClusterNo = value; }
			}

			#endregion
		}

		/// <summary>
		/// One 32-byte long-name directory entry; fields must stay in this order because the struct
		/// mirrors the on-disk layout.
		/// </summary>
		public struct EXFATLongEntry
		{
			/// <summary>
			/// Order of the long file name entry.
			/// </summary>
			public byte SequenceNumber;                             /* 1 byte */

			/// <summary>
			/// 5 characters of the long file name, memory copy.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
			public byte[] FileNameFirstPart;                       /* 10 bytes */

			public byte Attribute;                                 /* 1 byte */

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
			public byte[] Unused1;                                 /* 2 bytes */

			/// <summary>
			/// 6 character of the long file name, memory copy
			/// </summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
			public byte[] FileNameSecondPart;                      /* 12 bytes */

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
			public byte[] Unused2;                                  /* 2 bytes */

			/// <summary>
			/// 2 character of the long file name
			/// </summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
			public byte[] FileNameThirdPart;                       /* 4 bytes */

			/// <summary>
			/// Checksum that ties this long-name entry to its short entry.
			/// </summary>
			public byte SNFChecksum;                               /* 1 byte */

		}


		/// <summary>
		/// One 32-byte short directory entry; field order and sizes follow the on-disk bytes, so no
		/// field may be reordered or resized.
		/// </summary>
		public struct EXFATShortEntry
		{
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
			public byte[] FileName;								  /* 8 bytes */

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
			public byte[] FileExtension;                          /* 3 bytes */

			public byte FileAttributes;                           /* 1 byte  */

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
			public byte[] Reserved;                               /* 2 bytes */

			public ushort CreateTime;                             /* 2 bytes */

			public ushort CreateDate;                             /* 2 bytes */

			public ushort LastAccessDate;                         /* 2 bytes */

			/// <summary>
			/// High two bytes of the starting cluster; together with Location they form the full
			/// 32-bit cluster number.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
			public byte[] HighBit;                                /* 2 Bytes */

			public ushort ModifyTime;                             /* 2 bytes */

			public ushort ModifyDate;                             /* 2 bytes */

			public ushort Location;                               /* 2 bytes */

			public uint SizeOfFile;                               /* 4 bytes */
		}

		/// <summary>
		/// Boot sector layout read straight from raw bytes; offsets depend on every field size
		/// here, e.g. SectorsPerCluster sits at byte 3 + 8 + 2 = 13.
		/// </summary>
		[System.Serializable]
		public struct EXFAT_BOOT_SECTOR
		{
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
			public byte[] JumpInstruction;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
			public byte[] Signature;
			/// <summary>
			/// Kept as two raw bytes, not a ushort, so the value has to be put together from bytes
			/// by the reader.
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
			/// <summary>
			/// Four raw bytes holding the root directory's first cluster.
			/// </summary>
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
