/*
 * Declares an attribute list entry as a nested class that only carries fields: type, length, name
 * length and offset, a 64-bit VCN and a record ID, with no parsing logic.
 */
using System;
using TORTEZA.FileSystemItems;

namespace TORTEZA.NTFSReader
{
    class NTFSCommonStructures
    {
        internal class ATTRIB_LIST_ENTRY
        {
            internal UInt32 dwType;
            internal UInt16 wLen;
            internal byte bytNameLen;
            internal byte bytOffSetToName;
            internal UInt64 ulVCN;
            internal UInt32 uiUniqueRecID;
        }
    }
}
