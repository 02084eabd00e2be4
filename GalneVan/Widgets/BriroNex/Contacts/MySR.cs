using System.Windows.Forms;

namespace GalneVan.Widgets.BriroNex.Contacts
{
    /// <summary>
    /// Remove Context Menu border
    /// </summary>
    public class MySR
      : ToolStripSystemRenderer
    {
        #region Constructors

        /// <summary>
        /// Derives from ToolStripSystemRenderer so items, background and separators keep the
        /// standard system drawing; only the border pass is overridden, and its empty body means no
        /// border is ever drawn.
        /// </summary>
        public MySR()
        {
        }

        #endregion

        #region Override Methods

        /// <summary>
        /// Draws no border around the tool strip.
        /// </summary>
        /// <param name="e">A ToolStripRenderEventArgs that contains the event data.</param>
        protected override void OnRenderToolStripBorder(
          ToolStripRenderEventArgs e)
        {
        }

        #endregion
    }
}
