// Stand-in for Microsoft ReportViewer (WinForms): only the members RALLAZO calls.
// No RDLC rendering engine: the viewer shows the main data source's rows as plain text.
using System.Windows.Forms;

namespace Microsoft.Reporting.WinForms
{
    public enum DisplayMode
    {
        Normal,
        PrintLayout
    }

    public enum ZoomMode
    {
        Percent
    }

    public enum ProcessingMode
    {
        Local
    }

    // Own class instead of System.Drawing.Printing.PrinterSettings: under Mono, setting
    // PrinterName there throws when no such printer is installed. Nothing is printed.
    public class PrinterSettings
    {
        public string PrinterName { get; set; }

        public short Copies { get; set; } = 1;
    }

    public class ReportViewer : UserControl
    {
        private readonly TextBox text;

        public ReportViewer()
        {
            text = new TextBox();
            text.Multiline = true;
            text.ReadOnly = true;
            text.WordWrap = false;
            text.ScrollBars = ScrollBars.Both;
            text.Dock = DockStyle.Fill;
            Controls.Add(text);
        }

        public LocalReport LocalReport { get; } = new LocalReport();

        public ProcessingMode ProcessingMode { get; set; }

        public PrinterSettings PrinterSettings { get; } = new PrinterSettings();

        public DisplayMode DisplayMode { get; private set; }

        public ZoomMode ZoomMode { get; set; }

        public int ZoomPercent { get; set; } = 100;

        public void SetDisplayMode(DisplayMode mode)
        {
            DisplayMode = mode;
        }

        // Lets the handlers fill the subreports' data, then shows the main data as text.
        public void RefreshReport()
        {
            LocalReport.ProcessSubreports();
            text.Lines = LocalReport.TextLines();
        }
    }
}
