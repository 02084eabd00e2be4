/*
 * Shared text values: alert title parts, user messages, the app language and the report column
 * names, which the presenter uses both to build its DataTable columns and to read cells back by
 * name.
 */
namespace ExportModule.Classes
{
    public class Common
    {

        public static string COMPANY = "PrinoVex";
        public static string ProductName = "";
        public static string INITIAL_ACTION = "";
        public static string APPTITLE = "";
        public static string AboutUS = "";
        public static string APPVERSION = "";
        public static string ExportReportClose = "Are you sure you want to close the export report window?";
        /// <summary>
        /// The presenter appends the chosen folder path and a period, so the alert names the folder
        /// rather than the file.
        /// </summary>
        public static string SaveExportReport = "Export report saved at: ";

        #region Language setting related varables

        public class Strings
        {
            /// <summary>
            /// Holds application language name
            /// </summary>
            public static string AppLanguage = "en-US";
                                                
        }

        /// <summary>
        /// Renaming a value here changes both the grid and CSV column names and the cell lookup
        /// keys together.
        /// </summary>
        public static class ExtractReportCols
        {
            public const string SOURCE_PATH = "Source Path";
            public const string SUCCESS_CNT = "Success Count";
            public const string FAIL_CNT = "Fail Count";
            public const string DESTINATION_PATH = "Destination Path";
        }
        #endregion
    }
}
