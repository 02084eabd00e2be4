using System.Windows.Forms;

namespace ExportModule.Classes
{
    /// <summary>
    /// An empty class with only a constructor. It defines no members to map or look up resources.
    /// </summary>
    internal class ResourceMapper
    {
        #region DefaultConstructor
        /// <summary>
        /// Default Constructor for the ResourceMapper.
        /// </summary>
        public ResourceMapper()
        {
        }
        #endregion DefaultConstructor


    }
}
