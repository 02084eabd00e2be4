/*
 * Tests the export report window by showing it with three groups of source path, success count,
 * fail count and destination, then clicking its grid links and buttons through Windows Forms
 * itself. A timer started in the constructor checks the open forms every 50 ms and answers
 * whatever dialog an action raised. Folder pickers get the working folder and folderAnswer.
 * Message boxes get answer and add one to alerts. Tests set those two fields before an action and
 * read alerts afterwards to count how many prompts it raised.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ExportModule;
using GalneVan.Widgets.BriroNex.Contacts;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Drives the real Export Report window under Xvfb; the dialogs it opens are answered as a
    /// user would: the folder chosen, then the message box's button.
    /// </summary>
    public class ExportReportTests : IDisposable
    {
        /// <summary>
        /// A Windows Forms timer ticks on the UI thread, so it runs only while a modal dialog pumps
        /// messages or Application.DoEvents runs; that is what lets a blocking ShowDialog call be
        /// answered.
        /// </summary>
        private readonly Timer answerer = new Timer { Interval = 50 };
        /// <summary>
        /// NewWorkingFolder also makes this folder the current directory, and the timer hands it to
        /// every folder picker as the chosen path.
        /// </summary>
        private readonly string folder = StoreTests.NewWorkingFolder();
        private readonly ExportReport report;
        /// <summary>
        /// Button pressed on any message box; ClosingAsksFirst switches it between No and Yes.
        /// </summary>
        private DialogResult answer = DialogResult.OK;
        /// <summary>
        /// Result given to folder pickers; ExportsTheListShowingAsCsv sets it to Cancel for one
        /// click to act as a dismissed picker.
        /// </summary>
        private DialogResult folderAnswer = DialogResult.OK;
        /// <summary>
        /// Count of message boxes answered, so a test can tell how many prompts an action raised.
        /// </summary>
        private int alerts;

        public ExportReportTests()
        {
            answerer.Tick += (sender, e) =>
            {
                // Iterates a copy, because setting DialogResult closes a form and changes
                // Application.OpenForms while it is being walked.
                foreach (Form form in new ArrayList(Application.OpenForms))
                {
                    // A form with a private instance field named owner is treated as a folder
                    // browser's window, and that field's value as the dialog whose path is set.
                    FieldInfo owner = form.GetType().GetField("owner", BindingFlags.NonPublic | BindingFlags.Instance);
                    if (owner != null)
                    {
                        ((FolderBrowserDialog)owner.GetValue(form)).SelectedPath = folder;
                        // Setting DialogResult on a modal form closes it and makes ShowDialog
                        // return this value.
                        form.DialogResult = folderAnswer;
                    }
                    else if (form.GetType().Name == "MessageBoxForm")
                    {
                        // Message boxes are recognised by their runtime type name; each one
                        // answered counts once.
                        alerts++;
                        form.DialogResult = answer;
                    }
                }
            };
            answerer.Start();
            // Twelve strings read as three groups of four: source, success count, fail count,
            // destination. The comma in the first path is there for the CSV test, which expects it
            // written as an underscore.
            report = new ExportReport(new[] { @"C:\Mail\a,1.pst", "12", "0", @"D:\Out\a", @"C:\Mail\b.ost", "5", "2", @"D:\Out\b", @"C:\Mail\c.pst", "0", "3", @"D:\Out\c" });
            // Show is non-modal, so DoEvents is needed to let the form load and lay out before a
            // test inspects it.
            report.Show();
            Application.DoEvents();
        }

        public void Dispose()
        {
            // Disposing the timer ends its polling so it cannot touch forms while the report is
            // torn down.
            answerer.Dispose();
            report.Dispose();
        }

        /// <summary>
        /// Calls the protected OnCellContentClick through reflection, which raises CellContentClick
        /// as a user's click on that cell would, with no mouse coordinates needed.
        /// </summary>
        private void Click(int column, int row)
        {
            typeof(DataGridView).GetMethod("OnCellContentClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(report.sysDataGridViewReport, new object[] { new DataGridViewCellEventArgs(column, row) });
            // Pumps messages so the visibility changes made by the click handler take effect
            // before the caller asserts.
            Application.DoEvents();
        }

        /// <summary>
        /// Flattens a grid into rows of cell strings in display order; every cell must hold a
        /// value, since ToString is called on each.
        /// </summary>
        private static string[][] Cells(DataGridView grid)
        {
            return grid.Rows.Cast<DataGridViewRow>().Select(row => row.Cells.Cast<DataGridViewCell>().Select(cell => cell.Value.ToString()).ToArray()).ToArray();
        }

        [Fact]
        public void ShowsTheSummaryWithLinksForCounts()
        {
            Assert.True(report.sysDataGridViewReport.Visible);
            // Only the first three fields of each group appear as summary rows; destinations stay
            // hidden here.
            Assert.Equal(new[] { new[] { @"C:\Mail\a,1.pst", "12", "0" }, new[] { @"C:\Mail\b.ost", "5", "2" }, new[] { @"C:\Mail\c.pst", "0", "3" } }, Cells(report.sysDataGridViewReport));
            // Nonzero counts are links and a zero count is plain text: row 0's fail count of 0 is
            // text, while row 1's fail count of 2 is a link.
            Assert.IsType<DataGridViewLinkCell>(report.sysDataGridViewReport[1, 0]);
            Assert.IsType<DataGridViewTextBoxCell>(report.sysDataGridViewReport[2, 0]);
            Assert.IsType<DataGridViewLinkCell>(report.sysDataGridViewReport[2, 1]);
        }

        [Fact]
        public void SuccessLinkShowsEverySourceWithItsDestination()
        {
            // Column 1 is the success count; clicking any row's success link lists every source
            // with its destination, not only that row's.
            Click(1, 1);
            Assert.True(report.sysDataGridViewSuccessPath.Visible);
            Assert.False(report.sysDataGridViewReport.Visible);
            Assert.Equal(new[] { new[] { @"C:\Mail\a,1.pst", @"D:\Out\a" }, new[] { @"C:\Mail\b.ost", @"D:\Out\b" }, new[] { @"C:\Mail\c.pst", @"D:\Out\c" } }, Cells(report.sysDataGridViewSuccessPath));
        }

        [Fact]
        public void FailLinkShowsThatSourceAndDestination()
        {
            // Row 0 has no failures and its cell is text, so this click must leave the summary
            // showing.
            Click(2, 0);
            Assert.True(report.sysDataGridViewReport.Visible);
            // Row 1 fails 2, so its link lists just that one source and destination.
            Click(2, 1);
            Assert.True(report.sysDataGridViewFailedPath.Visible);
            Assert.Equal(new[] { new[] { @"C:\Mail\b.ost", @"D:\Out\b" } }, Cells(report.sysDataGridViewFailedPath));
            // Back to report returns to the summary so that row 2's fail link can be clicked.
            report.Controls.OfType<Button>().Single(button => button.Text == "Back to report").PerformClick();
            // The same link is clicked twice, yet the failed grid must end with one row, not two.
            Click(2, 2);
            Click(2, 2);
            Assert.Equal(new[] { new[] { @"C:\Mail\c.pst", @"D:\Out\c" } }, Cells(report.sysDataGridViewFailedPath));
        }

        [Fact]
        public void ExportsTheListShowingAsCsv()
        {
            // Export names begin with day, month and year joined by underscores, without zero
            // padding.
            string day = DateTime.Now.Day + "_" + DateTime.Now.Month + "_" + DateTime.Now.Year;
            Button export = report.Controls.OfType<Button>().Single(button => button.Text == "Export in CSV");
            // Two exports to the same folder: the second must not overwrite the first and gets the
            // (0) suffix, and each raises one message box, hence alerts of 2.
            export.PerformClick();
            export.PerformClick();
            // The comma inside the first source path comes out as an underscore, keeping every
            // line at three fields.
            Assert.Equal(new[] { "Source Path,Success Count,Fail Count", @"C:\Mail\a_1.pst,12,0", @"C:\Mail\b.ost,5,2", @"C:\Mail\c.pst,0,3" }, File.ReadAllLines(Path.Combine(folder, day + "_Report.csv")));
            Assert.Equal(File.ReadAllLines(Path.Combine(folder, day + "_Report.csv")), File.ReadAllLines(Path.Combine(folder, day + "_Report(0).csv")));
            Assert.Equal(2, alerts);
            // A cancelled folder picker saves nothing.
            folderAnswer = DialogResult.Cancel;
            // With Cancel, no third file appears and no message box is shown.
            export.PerformClick();
            folderAnswer = DialogResult.OK;
            Assert.Equal(2, Directory.GetFiles(folder, "*.csv").Length);
            Assert.Equal(2, alerts);

            // Export writes whichever grid is showing; from the success list it produces
            // _SuccessReport.csv with source and destination columns.
            Click(1, 0);
            export.PerformClick();
            Assert.Equal(new[] { "Source Path,Destination Path", @"C:\Mail\a_1.pst,D:\Out\a", @"C:\Mail\b.ost,D:\Out\b", @"C:\Mail\c.pst,D:\Out\c" }, File.ReadAllLines(Path.Combine(folder, day + "_SuccessReport.csv")));
            report.Controls.OfType<Button>().Single(button => button.Text == "Back to report").PerformClick();
            // Row 2's fail list is opened and left before row 1's is opened, so the export must
            // use the list showing last.
            Click(2, 2);
            report.Controls.OfType<Button>().Single(button => button.Text == "Back to report").PerformClick();
            Click(2, 1);
            export.PerformClick();
            Assert.Equal(new[] { "Source Path,Destination Path", @"C:\Mail\b.ost,D:\Out\b" }, File.ReadAllLines(Path.Combine(folder, day + "_FailReport.csv")));
        }

        [Fact]
        public void ClosingAsksFirst()
        {
            // Answering No to the close prompt cancels the close: one prompt, and the form is
            // still alive and visible.
            answer = DialogResult.No;
            report.Close();
            Application.DoEvents();
            Assert.Equal(1, alerts);
            Assert.False(report.IsDisposed);
            Assert.True(report.Visible);
            // Answering Yes lets the close go through, and a non-modal form that was shown is
            // disposed once it closes.
            answer = DialogResult.Yes;
            report.Close();
            Application.DoEvents();
            Assert.Equal(2, alerts);
            Assert.True(report.IsDisposed);
        }

        [Fact]
        public void MySRDrawsNoBorder()
        {
            // The system renderer is the control case: it must mark at least one edge pixel, which
            // shows the check below can fail.
            foreach (ToolStripRenderer renderer in new ToolStripRenderer[] { new ToolStripSystemRenderer(), new MySR() })
            {
                Bitmap bitmap = new Bitmap(200, 30);
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(Color.White);
                    renderer.DrawToolStripBorder(new ToolStripRenderEventArgs(graphics, new ToolStrip { Size = new Size(200, 30) }));
                }
                // Samples the top row and the two bottom rows of a 200 by 30 strip, where a border
                // line would fall.
                IEnumerable<Color> edges = Enumerable.Range(0, 200).SelectMany(x => new[] { bitmap.GetPixel(x, 0), bitmap.GetPixel(x, 28), bitmap.GetPixel(x, 29) });
                // Expects all-white edges exactly when the renderer is MySR, and a marked edge
                // otherwise.
                Assert.Equal(renderer is MySR, edges.All(color => color.ToArgb() == Color.White.ToArgb()));
            }
        }
    }
}
