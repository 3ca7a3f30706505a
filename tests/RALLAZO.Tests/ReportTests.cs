/*
 * Exercises the report helpers against an embedded report definition and a two-row data list. One
 * test drives the modal report dialog through the Ui timer hook and inspects its viewer; the other
 * two export a ready viewer to PDF, either directly or through a save dialog. The shared Lines
 * list is both the main data set and what the subreport assertions compare by reference. Each
 * dialog test arms its Ui hook before making the blocking call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Microsoft.Reporting.WinForms;
using Xunit;

namespace RALLAZO.Tests
{
    public class ReportTests
    {
        public class Line
        {
            public string Item { get; set; }
            public int Qty { get; set; }
        }

        public class Note
        {
            public string Text { get; set; }
        }

        /// <summary>
        /// Static, so Viewer and the dialog test hand out the same instance; the Assert.Same checks
        /// on the subreport sources depend on that identity.
        /// </summary>
        static readonly List<Line> Lines = new List<Line> { new Line { Item = "apple", Qty = 3 }, new Line { Item = "pear", Qty = 7 } };

        // A viewer as a program sets one up for export: the embedded Report.rdlc (7.5in x 10in) and one data set.
        static ReportViewer Viewer()
        {
            var viewer = new ReportViewer();
            viewer.LocalReport.LoadReportDefinition(typeof(ReportTests).Assembly.GetManifestResourceStream("Report.rdlc"));
            // The data source name is the data set name the report definition binds to, and the
            // dialog test passes "Lines" to Reporter for the same reason.
            viewer.LocalReport.DataSources.Add(new ReportDataSource { Name = "Lines", Value = Lines });
            return viewer;
        }

        [Fact]
        public void Reporter_ShowsRowsAndSubreportDataInDialog()
        {
            var notes = new List<Note> { new Note { Text = "sub-note" } };
            string shown = null, title = null;
            int width = 0, height = 0;
            ReportDataSourceCollection subSources = null;
            // Armed before Reporter blocks in its modal dialog. It runs from a UI timer once a
            // WinTools.Modal form is visible, records the title, the shown text and the viewer
            // size, and hooks subreport processing. It then refreshes so the report is processed
            // again with the handler attached.
            Ui.OnDialog(f =>
            {
                title = f.Text;
                var viewer = f.Controls.OfType<ReportViewer>().Single();
                // The rendered rows are read from the viewer's first child control, and the
                // assertions expect each item and its quantity joined by a tab.
                shown = viewer.Controls[0].Text;
                width = viewer.Width;
                height = viewer.Height;
                viewer.LocalReport.SubreportProcessing += (s, e) => subSources = e.DataSources;
                viewer.RefreshReport();
            }, f => f is WinTools.Modal);

            // Blocks until the OnDialog callback above closes the dialog, so every captured value
            // is set by the time the assertions run.
            WinReport.Reporter(typeof(ReportTests).Assembly, Lines, "none", "Lines", "Report.rdlc", "Invoice", 2,
                "Report.rdlc", "Notes", notes, "NoteSet");

            Assert.Equal("Invoice", title);
            Assert.Contains("apple\t3", shown);
            Assert.Contains("pear\t7", shown);
            float dpi;
            using (var c = new Control()) dpi = WinTools.Media.GetScreenDpi(c);
            // The viewer is sized from the 7.5 in by 10 in page at screen DPI and capped at 1000
            // by 700 pixels. At 96 DPI that gives min(720, 1000) = 720 wide and min(960, 700) =
            // 700 high.
            Assert.Equal(Math.Min((int)(7.5f * dpi), 1000), width);
            Assert.Equal(Math.Min((int)(10f * dpi), 700), height);

            // The subreport handler hands the sub data and the main data to the subreport.
            Assert.Equal(new[] { "NoteSet", "Lines" }, subSources.Select(d => d.Name));
            Assert.Same(notes, ((BindingSource)subSources[0].Value).DataSource);
            Assert.Same(Lines, ((BindingSource)subSources[1].Value).DataSource);
        }

        [Fact]
        public void MakePDF_WritesRowsToFile()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pdf");
            new WinReport().MakePDF(Viewer(), path);
            // Code page 28591 maps every byte to one character, so the PDF's text runs can be
            // searched as plain strings.
            string pdf = Encoding.GetEncoding(28591).GetString(File.ReadAllBytes(path));
            File.Delete(path);
            Assert.StartsWith("%PDF", pdf);
            // The row is expected as one PDF string literal with the item and quantity separated
            // by spaces.
            Assert.Contains("(pear    7)", pdf);
        }

        [Fact]
        public void MakePDFInDialog_SavesToChosenFile()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pdf");
            // Armed before MakePDFInDialog blocks in its save dialog; the answer types path into
            // the dialog and clicks its accept button, so the PDF lands at path.
            Ui.AnswerFileDialog(path);
            new WinReport().MakePDFInDialog(Viewer());
            string pdf = Encoding.GetEncoding(28591).GetString(File.ReadAllBytes(path));
            File.Delete(path);
            Assert.StartsWith("%PDF", pdf);
            Assert.Contains("(apple    3)", pdf);
        }
    }
}
