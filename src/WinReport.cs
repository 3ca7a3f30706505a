/*
 * Shows RDLC reports embedded as assembly resources in a modal window and exports rendered reports
 * to PDF. Reporter loads the main definition and an optional subreport definition from manifest
 * resource streams, binds the list of report objects to the named dataset, sizes the viewer from
 * the report's default paper size converted to pixels at the screen's DPI and capped by max_width
 * and max_height, then blocks in ShowDialog. Subreport data is supplied on demand through the
 * SubreportProcessing event. The PDF helpers render a viewer's local report to bytes and write
 * them to a file picked in a save dialog or to a given path.
 */
using Microsoft.Reporting.WinForms;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System;
using static RALLAZO.WinTools;

namespace RALLAZO
{

    public class WinReport
    {
        /// <summary>
        /// The subreport definition is loaded only when sub_name is non-null and its data is wired
        /// only when sub_data is non-null, so a working subreport needs both, along with sub_path
        /// and sub_dataset.
        /// </summary>
        public static void Reporter<ReportType,SubReportType  >(
            System.Reflection.Assembly assembly,
            List<ReportType> report_data,
            string printer_name,
            string dataset,
            string report_path,
            string title,
            short copies,
            string sub_path,
            string sub_name,
            List<SubReportType> sub_data = null,
            string sub_dataset = null,
            DisplayMode display_mode = DisplayMode.PrintLayout,
            int max_width = 1000,
            int max_height = 700,
            int zoom_percent = 75
            
            )
        {
            ReportViewer viewer = new ReportViewer();
            using Stream stream = assembly.GetManifestResourceStream(report_path);
            // GetManifestResourceStream expects the full resource name, normally the default
            // namespace plus folder and file name, and returns null when no resource has that
            // name.
            viewer.LocalReport.LoadReportDefinition(stream);

            if (sub_name != null)
            {
                using Stream subs_stream = assembly.GetManifestResourceStream(sub_path);
                viewer.LocalReport.LoadSubreportDefinition(sub_name, subs_stream);
            }   

            BindingSource details_bind = new BindingSource();
            details_bind.DataSource = report_data;
            ReportDataSource reportDataSource1 = new ReportDataSource();
            reportDataSource1.Name = dataset;
            reportDataSource1.Value = details_bind;
            viewer.LocalReport.DataSources.Clear();
            viewer.LocalReport.DataSources.Add(reportDataSource1);
            viewer.ProcessingMode = ProcessingMode.Local;

            if (sub_data != null)
                viewer.LocalReport.SubreportProcessing += delegate (object s, SubreportProcessingEventArgs e)
                {
                    // Every subreport request gets both the subreport dataset and the main
                    // dataset, so a subreport can bind to either name.
                    MySubreportEventHandler(s, e, sub_dataset, sub_data, reportDataSource1);
                };

            // The size comes back in inches and is converted to pixels at the viewer's DPI; the
            // pixel values are then capped, e.g. a pixel height of 1,056 becomes 700 with the
            // default max_height.
            var size = GetLocalReportRdlcSize(viewer);
            float DeviceDpi = WinTools.Media.GetScreenDpi(viewer);
            int Width = RALLAZO.Convertor.InchToPixel(size.Width, DeviceDpi);
            int Height = RALLAZO.Convertor.InchToPixel(size.Height, DeviceDpi);
            Width = Math.Min(Width, max_width);
            Height = Math.Min(Height, max_height);

            viewer.Width = Width;
            viewer.Height = Height;

            viewer.PrinterSettings.PrinterName = printer_name;
            viewer.PrinterSettings.Copies = copies;
            viewer.AutoScroll = true;
            viewer.SetDisplayMode(display_mode);
            viewer.ZoomMode = ZoomMode.Percent;
            viewer.ZoomPercent = zoom_percent;

            using WinTools.Modal dialog = new WinTools.Modal(viewer, title, Width, Height, Color.Yellow);
            dialog.BackColor = Color.Blue;
            dialog.AutoScroll = true;
            // RefreshReport runs before ShowDialog so rendering starts as the window opens;
            // ShowDialog then blocks until the user closes it, and the using declaration disposes
            // the dialog afterwards.
            viewer.RefreshReport();
            dialog.ShowDialog();
        }
        private static void MySubreportEventHandler<SubReportType>(object sender, SubreportProcessingEventArgs e,string dataset, List<SubReportType> sub_data, ReportDataSource rds)
        {


            BindingSource bind = new BindingSource();
            bind.DataSource = sub_data;
            ReportDataSource r = new ReportDataSource();
            r.Name = dataset;
            r.Value = bind;
            e.DataSources.Add(r);
            e.DataSources.Add(rds);

        }
        /// <summary>
        /// Renders the whole report to PDF before asking for a path, so a cancelled save dialog
        /// discards the rendered bytes.
        /// </summary>
        public void MakePDFInDialog(ReportViewer reportViewer1)
        {
            Warning[] warnings;
            string[] streamids;
            string mimeType;
            string encoding;
            string filenameExtension;
            byte[] bytes = reportViewer1.LocalReport.Render(
               "PDF", null, out mimeType, out encoding, out filenameExtension,
               out streamids, out warnings);

            using SaveFileDialog saveFileDialog1 = new SaveFileDialog();

            saveFileDialog1.Filter = "*PDF files (*.pdf)|*.pdf";
            saveFileDialog1.FilterIndex = 2;
            saveFileDialog1.RestoreDirectory = true;
            saveFileDialog1.FileName = "";

            if (saveFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                FileStream stream1 = new FileStream(saveFileDialog1.FileName, FileMode.Create);
                stream1.Write(bytes, 0, bytes.Length);
                stream1.Close();
            }

        }
        /// <summary>
        /// FileMode.Create truncates an existing file, so fullFileName is overwritten without
        /// asking.
        /// </summary>
        public void MakePDF(ReportViewer reportViewer1, string fullFileName)
        {
            Warning[] warnings;
            string[] streamids;
            string mimeType;
            string encoding;
            string filenameExtension;
            byte[] bytes = reportViewer1.LocalReport.Render(
               "PDF", null, out mimeType, out encoding, out filenameExtension,
               out streamids, out warnings);

     
            FileStream stream1 = new FileStream(fullFileName, FileMode.Create);
            stream1.Write(bytes, 0, bytes.Length);
            stream1.Close();
           

        }

        /// <summary>
        /// PaperSize is stored in hundredths of an inch, so dividing by 100 gives inches, e.g. 827
        /// by 1169 becomes 8.27 by 11.69. The result reflects the report's default page settings,
        /// not the viewer's current size.
        /// </summary>
        public static SizeF GetLocalReportRdlcSize(Microsoft.Reporting.WinForms.ReportViewer report_viewer)
        {
            SizeF res = new SizeF();
            Microsoft.Reporting.WinForms.ReportPageSettings rd_set = report_viewer.LocalReport.GetDefaultPageSettings();
            float Width = rd_set.PaperSize.Width / 100F;
            float Height = rd_set.PaperSize.Height / 100F;
            res.Width = Width;
            res.Height = Height;
            return res;
        }
    }
}
