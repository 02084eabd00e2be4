using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ExportModule.Classes;
using GalneVan.Tools;

namespace ExportModule
{
    /// <summary>
    /// The export report: a summary of each exported source with its success and fail counts, and
    /// the success and failed lists behind the count links. The results come on the command line,
    /// four arguments a source: source path, success count, fail count, destination path.
    /// </summary>
    public partial class ExportReport : Form
    {
        private readonly PresenterClass m_objPresenter;
        private readonly List<string[]> m_lstResults = new List<string[]>();

        public ExportReport()
            : this(Environment.GetCommandLineArgs().Skip(1).ToArray())
        {
        }

        public ExportReport(string[] p_strArgs)
        {
            InitializeComponent();
            m_objPresenter = new PresenterClass(this);
            for (int i = 0; i + 3 < p_strArgs.Length; i += 4)
            {
                m_lstResults.Add(new[] { p_strArgs[i], p_strArgs[i + 3] });
                m_objPresenter.AddResult(p_strArgs[i], int.Parse(p_strArgs[i + 1]), int.Parse(p_strArgs[i + 2]), p_strArgs[i + 3]);
            }
            ShowList(sysDataGridViewReport);
        }

        /// <summary>
        /// Shows one of the three lists; the summary has no way back.
        /// </summary>
        private void ShowList(DataGridView p_objGrid)
        {
            sysDataGridViewReport.Visible = p_objGrid == sysDataGridViewReport;
            sysDataGridViewSuccessPath.Visible = p_objGrid == sysDataGridViewSuccessPath;
            sysDataGridViewFailedPath.Visible = p_objGrid == sysDataGridViewFailedPath;
            btnBack.Visible = p_objGrid != sysDataGridViewReport;
        }

        private void sysDataGridViewReport_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || !(sysDataGridViewReport[e.ColumnIndex, e.RowIndex] is DataGridViewLinkCell))
                return;
            if (e.ColumnIndex == 1)
            {
                m_objPresenter.AddRowsTosysDataGridViewSuccess(e.RowIndex);
                ShowList(sysDataGridViewSuccessPath);
            }
            else if (e.ColumnIndex == 2)
            {
                m_objPresenter.CallForFailReportDataGrid(m_lstResults[e.RowIndex][0], m_lstResults[e.RowIndex][1]);
                ShowList(sysDataGridViewFailedPath);
            }
        }

        private void btnBack_Click(object sender, EventArgs e)
        {
            ShowList(sysDataGridViewReport);
        }

        private void btnExportCSV_Click(object sender, EventArgs e)
        {
            m_objPresenter.CSVExport();
        }

        private void ExportReport_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (SysUtil.ShowAlert(Common.COMPANY + " " + Common.ProductName, Common.ExportReportClose, Choice.YesNo, IconType.Question) == DialogResult.No)
                e.Cancel = true;
        }
    }
}
