using System;
using System.Runtime.InteropServices;
using TORTEZA.FileSystemItems;

namespace TORTEZA.FAT16Reader
{
	class FAT16CommonStructures
	{
		/// <summary>
		/// Folder identity keyed by starting cluster number.
		/// </summary>
		[Serializable]
		internal class FAT16FolderID : FolderID
		{
			public int ClusterNo { get; set; }
		}

		/// <summary>
		/// One 32-byte long-name directory entry; fields must stay in this order because the struct
		/// mirrors the on-disk layout.
		/// </summary>
		public struct FATLongEntry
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
		public struct FATShortEntry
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
	}
}
