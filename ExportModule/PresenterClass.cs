using log4net;
using log4net.Config;
using ExportModule.Properties;
using System;
using System.Windows.Forms;
using System.Data;
using ExportModule.Classes;
using System.Drawing;
using GalneVan.Tools;

namespace ExportModule
{
    /// <summary>
    /// This class is used
    /// to printing report and save logs in error file 
    /// </summary>
    public class PresenterClass
    {
        #region Variable  
        /// <summary>
        /// Used only as a label in log messages.
        /// </summary>
        private string m_strClassName;

        //Use for all datarow
        private DataTable m_ReportDataTable = null, m_SuccessDataTable = null, m_FailDataTable = null, m_objDataTable = null;
        private ExportReport m_objExportReport;
        private string m_strFolderPath;
        /// <summary>
        /// These counters are static, so every PresenterClass instance shares them. Both
        /// constructors reset them, so creating a second presenter restarts column setup and row
        /// indexing for all instances.
        /// </summary>
        private static int m_failReportCount, m_count, m_rowCount;

        /// <summary>
        /// The logger is static and is replaced each time a presenter is built. If GetLogger
        /// throws, the catch below calls Error on a null logger.
        /// </summary>
        private static ILog m_objLogFile;

        //Use for all datatable from csv
        internal DataTable m_ReportCSVDataTable = null, m_SuccessCSVDataTable = null, m_FailCSVDataTable = null;
        #endregion Variable


        #region DefaultCostructor
        /// <summary>
        /// THis is a default cunstructor of Presenter class
        /// </summary>
        public PresenterClass(ExportReport p_objExportReport)
        {
            // The class name is set before the try block so the catch can use it in its log
            // message.
            m_strClassName = "Presenter";
            string strFunctionName = "Default Constructor";
            try
            {
                // XmlConfigurator.Configure reads the log4net section from the application config.
                // It runs on every construction and reapplies the same configuration each time.
                m_objLogFile = LogManager.GetLogger("PresenterClass");
                XmlConfigurator.Configure();
                m_objExportReport = p_objExportReport;
                m_ReportDataTable = new DataTable();
                m_SuccessDataTable = new DataTable();
                m_FailDataTable = new DataTable();
                m_objDataTable = new DataTable();
                m_ReportCSVDataTable = new DataTable();
                m_SuccessCSVDataTable = new DataTable();
                m_FailCSVDataTable = new DataTable();
                // m_count and m_failReportCount start at 1, meaning "columns not built yet". They
                // are raised to 2 once the columns have been added.
                m_count = 1;
                m_failReportCount = 1;
                m_rowCount = 0;
            }
            catch (Exception exp)
            {
                m_objLogFile.Error("Class Name:" + m_strClassName + "Function Name:" + strFunctionName + exp);
            }
        }

        /// <summary>
        /// Type initializer. It sets the same starting values as the instance constructor, so the
        /// counters are valid before any instance exists.
        /// </summary>
        static PresenterClass()
        {
            m_failReportCount = 1;
            m_count = 1;
            m_rowCount = 0;
        }
        #endregion DefaultCostructor 

        #region PublicMethod

        /// <summary>
        /// This method is used to call addcolumnsToDataTable and Addrow methods
        /// and pass parameter ggo these function
        /// </summary>
        /// <param name="p_sourcePath"></param>
        /// <param name="p_successCount"></param>
        /// <param name="p_Failcount"></param>
        public void AddResult(string p_sourcePath, int p_successCount, int p_Failcount, string p_destinationPath)
        {
            // Called once per exported source. The first call builds the columns of all three
            // tables; each later call only adds rows.
            string strFunctionName = "AddResult";
            try
            {
                // Columns must exist before any NewRow call. Without this gate, later calls would
                // clear and rebuild the columns, and rows already added would no longer match
                // them.
                if (m_count == 1)
                {
                    AddColumnTosysDataGridViewReport();
                    AddColumnTosysDataGridViewSuccess();
                    AddColumnToDataTable();
                    m_count++;
                }
                // The path row must be added first. It takes the current m_rowCount as its index,
                // and that index then goes up by one.
                AddRowsToDataGrid(p_sourcePath, p_destinationPath);
                AddRowsTosysDataGridViewReport(p_sourcePath, p_successCount, p_Failcount);

            }
            catch (Exception exp)
            {
                m_objLogFile.Error("Class Name:" + m_strClassName + "Function Name:" + strFunctionName + exp);
            }
        }


        /// <summary>
        /// This method is called when double clicked on Cell
        /// This method would add column for failure report, its needs to be cleared
        /// </summary>
        /// <param name="p_strSourcePath"></param>
        /// <param name="p_strDestinationPath"></param>
        public void CallForFailReportDataGrid(string p_strSourcePath, string p_strDestinationPath)
        {
            // Called for each Fail Count link. Every call empties the fail tables, so the list
            // shows that source alone; the first call after a reset also builds their columns.
            string strFunctionName = "CallForFailReportDataGrid";
            try
            {
                // Rows are cleared before the columns are built, because
                // DataColumnCollection.Clear throws while the table still holds rows.
                m_FailDataTable.Rows.Clear();
                m_FailCSVDataTable.Rows.Clear();
                if (m_failReportCount == 1)
                {
                    AddColumnTosysDataGridViewFail();
                    m_failReportCount++;
                }
                AddRowsTosysDataGridViewFail(p_strSourcePath, p_strDestinationPath);
            }
            catch (Exception exp)
            {
                m_objLogFile.Error("Class Name:" + m_strClassName + "Function Name:" + strFunctionName + exp);
            }
        }

        /// <summary>
        /// This Method is called when export in csv button is clicked and call export in csv class
        /// to export data in CSV format.
        /// </summary>
        public void CSVExport()
        {
            // Saves the list the user is currently viewing. The Report grid is checked first, then
            // Success; anything else falls through to the failed list.
            string strFunctionName = "CSVExport";
            try
            {
                ExportInCsv objCSV = new ExportInCsv();
                if (m_objExportReport.sysDataGridViewReport.Visible)
                {
                    // The folder is asked for before the file name is built. If the dialog is
                    // cancelled, m_strFolderPath is null and nothing is saved.
                    LoadCSVSaveFolderPath();
                    // The date parts are not zero-padded. For example, day 5 of month 3 gives
                    // "5_3_<year>_Report.csv". Two exports of the same kind on the same day use
                    // the same file name.
                    string strSaveCSVFilePath = m_strFolderPath + "\\" + System.DateTime.Now.Day + "_" + System.DateTime.Now.Month + "_" + System.DateTime.Now.Year + "_Report.csv";
                    if (m_strFolderPath != null)
                        objCSV.CreateCSVfile(m_ReportCSVDataTable, strSaveCSVFilePath, true);
                }
                else if (m_objExportReport.sysDataGridViewSuccessPath.Visible)
                {
                    LoadCSVSaveFolderPath();
                    string strSaveCSVFilePath = m_strFolderPath + "\\" + System.DateTime.Now.Day + "_" + System.DateTime.Now.Month + "_" + System.DateTime.Now.Year + "_SuccessReport.csv";
                    if (m_strFolderPath != null)
                        objCSV.CreateCSVfile(m_SuccessCSVDataTable, strSaveCSVFilePath, true);
                }
                else
                {
                    LoadCSVSaveFolderPath();
                    string strSaveCSVFilePath = m_strFolderPath + "\\" + System.DateTime.Now.Day + "_" + System.DateTime.Now.Month + "_" + System.DateTime.Now.Year + "_FailReport.csv";
                    if (m_strFolderPath != null)
                        objCSV.CreateCSVfile(m_FailCSVDataTable, strSaveCSVFilePath, true);
                }
            }
            catch (Exception exp)
            {
                m_objLogFile.Error("Class Name:" + m_strClassName + "Function Name:" + strFunctionName + exp);
            }
        }
        #endregion PublicMethod

        #region PrivateMethod

        /// <summary>
        /// This method is called by CSV export 
        /// will get folder path where csv should be saved
        /// </summary>
        private void LoadCSVSaveFolderPath()
        {
            // Shows a folder picker and stores the chosen path in m_strFolderPath, or null when it
            // is cancelled. The confirmation alert appears before the file is written, and it
            // names only the folder.
            string strFunctionName = "LoadCSVSaveFolderPath";
            m_strFolderPath = null;
            try
            {
                using (FolderBrowserDialog folderBrowser = new FolderBrowserDialog())
                {
                    DialogResult showDialog = folderBrowser.ShowDialog();
                    if (showDialog == DialogResult.OK)
                    {
                        // Get Selected folder path
                        m_strFolderPath = folderBrowser.SelectedPath;

                        DialogResult objAlertMsg = SysUtil.ShowAlert(Common.COMPANY + " " + Common.ProductName, Common.SaveExportReport + m_strFolderPath + ".", Choice.OK, IconType.Information);

                        // The early return has no effect, because the method ends right after it
                        // either way.
                        if (objAlertMsg == DialogResult.OK)
                            return;
                    }
                }
            }
            catch (Exception exp)
            {
                m_objLogFile.Error("Class Name:" + m_strClassName + "Function Name:" + strFunctionName + exp);
            }
        }

        /// <summary>
        /// This method is called by data method, this method
        /// would add colommn to datatable object, so that further rowss could be added, which are 
        /// dispalyed on DataGridView
        /// </summary>
        public void AddColumnToDataTable()
        {
            // Schema of the path table: source, destination, and an int row index. The index
            // column is filled from the static m_rowCount.
            string strFunctionName = "AddColumnTosysDataTable";
            try
            {
                // Clearing the columns first means a repeated call replaces the schema instead of
                // adding duplicate column names, which would throw.
                m_objDataTable.Columns.Clear();
                m_objDataTable.Columns.Add("Source Path", typeof(string));
                m_objDataTable.Columns.Add("Destination Path", typeof(string));
                m_objDataTable.Columns.Add("Row Index", typeof(int));
            }
            catch (Exception exp)
            {
                m_objLogFile.Error("Class Name:" + m_strClassName + "Function Name:" + strFunctionName + exp);
            }
        }

        /// <summary>
        /// This method is called by data method, This method
        /// adds row to datatable, Which is later added to dataGridView for 
        /// success path
        /// </summary>
        public void AddRowsToDataGrid(string p_sourcePath, string p_destinationPath)
        {
            // The log label here names a different method, so log entries from this method show
            // that name.
            string strFunctionName = "AddRowsTosysDataGridViewReport";
            try
            {
                // Index positions 0, 1 and 2 depend on the column order set in
                // AddColumnToDataTable.
                DataRow DRow = m_objDataTable.NewRow();
                DRow[0] = p_sourcePath;
                DRow[1] = p_destinationPath;
                DRow[2] = m_rowCount;
                m_objDataTable.Rows.Add(DRow);
                // The counter is static and increases by one per added path, starting at 0. For
                // example, the third source added gets row index 2.
                m_rowCount++;
            }
            catch (Exception exp)
            {
                m_objLogFile.Error("Class Name:" + m_strClassName + "Function Name:" + strFunctionName + exp);
            }
        }

        /// <summary>
        /// This method is called by data method,
        /// this method would add columns and there dat to DataTable, which would later be 
        /// called by dataGridView object
        /// </summary>
        public void AddColumnTosysDataGridViewReport()
        {
            string strFunctionName = "AddColumnTosysDataGridViewReport";
            try
            {
                m_ReportDataTable.Columns.Clear();
                // The column names come from Common.ExtractReportCols. The grid-filling code looks
                // values up by these same names, so the two must stay identical.
                m_ReportDataTable.Columns.Add(Common.ExtractReportCols.SOURCE_PATH, typeof(string));
                m_ReportDataTable.Columns.Add(Common.ExtractReportCols.SUCCESS_CNT, typeof(int));
                m_ReportDataTable.Columns.Add(Common.ExtractReportCols.FAIL_CNT, typeof(int));

                // CSV Data
                m_ReportCSVDataTable.Columns.Clear();
                m_ReportCSVDataTable.Columns.Add(Common.ExtractReportCols.SOURCE_PATH, typeof(string));
                m_ReportCSVDataTable.Columns.Add(Common.ExtractReportCols.SUCCESS_CNT, typeof(int));
                m_ReportCSVDataTable.Columns.Add(Common.ExtractReportCols.FAIL_CNT, typeof(int));
            }
            catch (Exception exp)
            {
                m_objLogFile.Error("Class Name:" + m_strClassName + "Function Name:" + strFunctionName + exp);
            }
        }

        /// <summary>
        /// This method is called by data method,
        /// this method would add columns and there dat to DataTable, which would later be 
        /// called by dataGridView object
        /// </summary>
        public void AddColumnTosysDataGridViewSuccess()
        {
            string strFunctionName = "AddColumnTosysDataGridViewSuccess";
            try
            {
                // The success display table and its CSV copy share one two-column schema: source
                // path and destination path.
                m_SuccessDataTable.Columns.Clear();
                m_SuccessDataTable.Columns.Add(Common.ExtractReportCols.SOURCE_PATH, typeof(string));
                m_SuccessDataTable.Columns.Add(Common.ExtractReportCols.DESTINATION_PATH, typeof(string));

                // CSV Data
                m_SuccessCSVDataTable.Columns.Clear();
                m_SuccessCSVDataTable.Columns.Add(Common.ExtractReportCols.SOURCE_PATH, typeof(string));
                m_SuccessCSVDataTable.Columns.Add(Common.ExtractReportCols.DESTINATION_PATH, typeof(string));
            }
            catch (Exception exp)
            {
                m_objLogFile.Error("Class Name:" + m_strClassName + "Function Name:" + strFunctionName + exp);
            }
        }

        /// <summary>
        /// This method is called by CallForFailReportDataGrid method,
        /// this method would add columns and there dat to DataTable, which would later be 
        /// called by dataGridView object
        /// </summary>
        public void AddColumnTosysDataGridViewFail()
        {
            string strFunctionName = "AddColumnTosysDataGridViewFail";
            try
            {
                // Rebuilt only when m_failReportCount is 1, which is right after the rows have
                // been cleared in CallForFailReportDataGrid.
                m_FailDataTable.Columns.Clear();
                m_FailDataTable.Columns.Add(Common.ExtractReportCols.SOURCE_PATH, typeof(string));
                m_FailDataTable.Columns.Add(Common.ExtractReportCols.DESTINATION_PATH, typeof(string));

                // CSV Data
                m_FailCSVDataTable.Columns.Clear();
                m_FailCSVDataTable.Columns.Add(Common.ExtractReportCols.SOURCE_PATH, typeof(string));
                m_FailCSVDataTable.Columns.Add(Common.ExtractReportCols.DESTINATION_PATH, typeof(string));
            }
            catch (Exception exp)
            {
                m_objLogFile.Error("Class Name:" + m_strClassName + "Function Name:" + strFunctionName + exp);
            }
        }
        /// <summary>
        /// This method would be called after every addition of the files, this would 
        /// add a source path, success count and fail count to the datatable object, 
        /// which would be displayed on dataGridView control
        /// </summary>
        public void AddRowsTosysDataGridViewReport(string p_sourcePath, int p_successCount, int p_FailCount)
        {
            // Appends one source's summary to the report grid and keeps a full copy for the CSV
            // export.
            string strFunctionName = "AddRowsTosysDataGridViewReport";
            try
            {
                // The display table is emptied first, so the foreach below adds only the new row
                // to the grid. Rows already in the grid stay, and no row is added twice.
                m_ReportDataTable.Rows.Clear();
                DataRow DRow = m_ReportDataTable.NewRow();

                // CSV Data Table Objects
                DataRow CSVDRow = m_ReportCSVDataTable.NewRow();

                // Index positions 0, 1 and 2 depend on the column order set in
                // AddColumnTosysDataGridViewReport.
                DRow[0] = p_sourcePath;
                DRow[1] = p_successCount;
                DRow[2] = p_FailCount;

                // CSV Data Table Objects
                CSVDRow[0] = p_sourcePath;
                CSVDRow[1] = p_successCount;
                CSVDRow[2] = p_FailCount;

                m_ReportDataTable.Rows.Add(DRow);
                m_ReportCSVDataTable.Rows.Add(CSVDRow);

                // This condition always holds, because a row was added just above.
                if (m_ReportDataTable.Rows.Count > 0)
                {
                    foreach (DataRow row in m_ReportDataTable.Rows)
                    {
                        DataGridViewRow dataRow = new DataGridViewRow();
                        DataGridViewCell cell = new DataGridViewTextBoxCell { Value = row[Common.ExtractReportCols.SOURCE_PATH] };
                        dataRow.Cells.Add(cell);

                        // The counts go through string parsing so they can be passed as the long
                        // argument of AddCellCheckingCnt. The value comes from an int column, so
                        // parsing succeeds.
                        int intSuccessCnt = int.Parse(row[Common.ExtractReportCols.SUCCESS_CNT].ToString());
                        AddCellCheckingCnt(row[Common.ExtractReportCols.SUCCESS_CNT], dataRow, intSuccessCnt);

                        int intFailCnt = int.Parse(row[Common.ExtractReportCols.FAIL_CNT].ToString());
                        AddCellCheckingCnt(row[Common.ExtractReportCols.FAIL_CNT], dataRow, intFailCnt);

                        // The grid is filled cell by cell instead of through DataSource binding,
                        // so it can mix link cells and text cells in one column.
                        m_objExportReport.sysDataGridViewReport.Rows.Add(dataRow);
                    }
                }
                this.m_objExportReport.sysDataGridViewReport.Refresh();
            }
            catch (Exception exp)
            {
                m_objLogFile.Error("Class Name:" + m_strClassName + "Function Name:" + strFunctionName + exp);
            }
        }



        /// <summary>
        /// Adds a text cell when the count is zero, otherwise a link cell
        /// </summary>
        /// <param name="p_objValue"></param>
        /// <param name="p_RowData"></param>
        /// <param name="p_lItemCnt"></param>
        /// <returns></returns>
        private bool AddCellCheckingCnt(object p_objValue, DataGridViewRow p_RowData, long p_lItemCnt)
        {
            // Returns true once a cell has been added and false if adding it threw. The callers
            // here ignore the result.
            bool blnRetVal = false;
            DataGridViewLinkCell obj_LinkCell = null;
            DataGridViewCell obj_CellValue = null;
            try
            {
                // A zero count shows as plain text, so there is nothing to click. Any other count,
                // including a negative one, becomes a link that the form can react to.
                if (p_lItemCnt == 0)
                {
                    obj_CellValue = new DataGridViewTextBoxCell { Value = p_objValue };
                    p_RowData.Cells.Add(obj_CellValue);
                    blnRetVal = true;
                }
                else
                {
                    obj_LinkCell = new DataGridViewLinkCell { Value = p_objValue };
                    obj_LinkCell.ActiveLinkColor = Color.Blue;
                    p_RowData.Cells.Add(obj_LinkCell);
                    blnRetVal = true;
                }
            }
            catch (Exception exp)
            {
                m_objLogFile.Error("Class Name:" + m_strClassName + "Function Name:AddCellCheckingCnt" + exp);
            }

            return blnRetVal;
        }


        /// <summary>
        /// This method would fill the success dataGridView control with the 
        /// source path and destination path of every added file
        /// </summary>
        public void AddRowsTosysDataGridViewSuccess(int p_rowIndex)
        {
            // Rebuilds the whole success grid from every stored path row. The argument is not
            // read.
            string strFunctionName = "AddRowsTosysDataGridViewSuccess";
            try
            {
                // All three targets are emptied so that a repeated call does not duplicate rows in
                // the grid or in the CSV table.
                m_SuccessDataTable.Rows.Clear();
                m_SuccessCSVDataTable.Rows.Clear();
                m_objExportReport.sysDataGridViewSuccessPath.Rows.Clear();
                for (int i = 0; i < m_objDataTable.Rows.Count; i++)
                {
                    // Clearing the display table on each pass leaves it with one row, so the inner
                    // foreach adds only the current path to the grid. The CSV table keeps every
                    // row.
                    m_SuccessDataTable.Rows.Clear();
                    DataRow DRow = m_SuccessDataTable.NewRow();
                    DataRow CSVDRow = m_SuccessCSVDataTable.NewRow();
                    DRow[0] = m_objDataTable.Rows[i].ItemArray[0];
                    DRow[1] = m_objDataTable.Rows[i].ItemArray[1];

                    CSVDRow[0] = m_objDataTable.Rows[i].ItemArray[0];
                    CSVDRow[1] = m_objDataTable.Rows[i].ItemArray[1];

                    m_SuccessDataTable.Rows.Add(DRow);
                    m_SuccessCSVDataTable.Rows.Add(CSVDRow);
                    if (m_SuccessDataTable.Rows.Count > 0)
                    {
                        foreach (DataRow row in m_SuccessDataTable.Rows)
                        {
                            DataGridViewRow dataRow = new DataGridViewRow();
                            DataGridViewCell cell = new DataGridViewTextBoxCell { Value = row[Common.ExtractReportCols.SOURCE_PATH] };
                            dataRow.Cells.Add(cell);

                            // A count of 1 is passed so the destination is always shown as a link.
                            AddCellCheckingCnt(row[Common.ExtractReportCols.DESTINATION_PATH], dataRow, 1);

                            m_objExportReport.sysDataGridViewSuccessPath.Rows.Add(dataRow);
                        }
                    }
                    // Refresh runs once per path, inside the loop.
                    this.m_objExportReport.sysDataGridViewSuccessPath.Refresh();
                }
            }
            catch (Exception exp)
            {
                m_objLogFile.Error("Class Name:" + m_strClassName + "Function Name:" + strFunctionName + exp);
            }
        }

        /// <summary>
        /// This method is called by CallForFailReportDataGrid method,
        /// this method would dispaly the source path and destination 
        /// path of the file on the dataGridView control
        /// </summary>
        public void AddRowsTosysDataGridViewFail(string p_strSourcePath, string p_strDestinationPath)
        {
            // Rows are added to the table and the grid is rebound. Unlike the report and success
            // grids, this grid shows the table's contents directly.
            string strFunctionName = "AddRowsTosysDataGridViewFail";
            try
            {
                DataRow DRow = m_FailDataTable.NewRow();

                // CSV Data Table Variables
                DataRow CSVDRow = m_FailCSVDataTable.NewRow();

                DRow[0] = p_strSourcePath;
                DRow[1] = p_strDestinationPath;

                // CSV Data Table Variables
                CSVDRow[0] = p_strSourcePath;
                CSVDRow[1] = p_strDestinationPath;

                m_FailDataTable.Rows.Add(DRow);
                m_FailCSVDataTable.Rows.Add(CSVDRow);
                // The grid is bound to the display table itself. Assigning the DataSource again on
                // each call leaves the binding unchanged, and Refresh then redraws the newly added
                // row.
                m_objExportReport.sysDataGridViewFailedPath.DataSource = m_FailDataTable;
                this.m_objExportReport.sysDataGridViewFailedPath.Refresh();
            }
            catch (Exception exp)
            {
                m_objLogFile.Error("Class Name:" + m_strClassName + "Function Name:" + strFunctionName + exp);
            }
        }

        #endregion PrivateMethod

    }
}
