#region Using

using TORTEZA.FileSystemItems;
using TORTEZA.FileSystemReader;

#endregion

namespace TORTEZA.E01Reader
{
    /// <summary>
    ///     Contains common method of this class 
    /// </summary>
    internal class Common
    {
        #region Constructor

        /// <summary>
        ///     Initializes a new instance of the <see cref="Common" /> class.
        /// </summary>
        public Common()
        {
        }

        #endregion
    }
}
