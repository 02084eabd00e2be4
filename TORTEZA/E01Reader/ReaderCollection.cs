/*
 * Holds three lists, two of long ids and one of SysFolder entries, which other code in the
 * assembly reads and fills directly through internal fields.
 */
#region Using

using System.Collections.Generic;
using TORTEZA.FileSystemItems;
using TORTEZA.FileSystemReader;

#endregion

namespace TORTEZA.E01Reader
{
    internal class ReaderCollection
    {
        internal List<long> m_lstRaisedIds;

        internal List<SysFolder> m_lstWaiting;

        internal List<long> m_lstWaitingIds;

        #region Constructor

        /// <summary>
        ///     Initializes a new instance of the <see cref="ReaderCollection" /> class.
        /// </summary>
        internal ReaderCollection()
        {
            // Each list starts empty rather than null, so callers can add to it or count it at
            // once.
            m_lstRaisedIds = new List<long>();
            m_lstWaiting = new List<SysFolder>();
            m_lstWaitingIds = new List<long>();
        }

        #endregion
    }
}
