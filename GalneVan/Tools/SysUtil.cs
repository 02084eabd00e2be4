using System.Windows.Forms;

namespace GalneVan.Tools
{
    /// <summary>
    /// The buttons an alert offers.
    /// </summary>
    public enum Choice
    {
        OK,
        YesNo
    }

    /// <summary>
    /// The icon an alert shows.
    /// </summary>
    public enum IconType
    {
        Information,
        Question
    }

    /// <summary>
    /// Alerts shown as message boxes.
    /// </summary>
    public static class SysUtil
    {
        /// <returns>the button the user chose</returns>
        public static DialogResult ShowAlert(string p_strTitle, string p_strMessage, Choice p_enmChoice, IconType p_enmIconType)
        {
            return MessageBox.Show(p_strMessage, p_strTitle,
                p_enmChoice == Choice.YesNo ? MessageBoxButtons.YesNo : MessageBoxButtons.OK,
                p_enmIconType == IconType.Question ? MessageBoxIcon.Question : MessageBoxIcon.Information);
        }
    }
}
