// Stand-in for Microsoft ReportViewer's LocalReport and its helper types: only the members
// RALLAZO calls. The definition is only read for its page size; data is listed as text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Microsoft.Reporting.WinForms
{
    public delegate void SubreportProcessingEventHandler(object sender, SubreportProcessingEventArgs e);

    public class ReportDataSource
    {
        public string Name { get; set; }

        public object Value { get; set; }
    }

    public class ReportDataSourceCollection : Collection<ReportDataSource>
    {
    }

    /// <summary>
    /// Only DataSources exists in this stub; ReportViewer's event args also carry ReportPath,
    /// Parameters and DataSourceNames.
    /// </summary>
    public class SubreportProcessingEventArgs : EventArgs
    {
        public ReportDataSourceCollection DataSources { get; } = new ReportDataSourceCollection();
    }

    public class ReportPageSettings
    {
        internal ReportPageSettings(PaperSize paperSize)
        {
            PaperSize = paperSize;
        }

        public PaperSize PaperSize { get; }
    }

    /// <summary>
    /// Empty in this stub, whereas ReportViewer's Warning carries Message, Severity and Code.
    /// </summary>
    public class Warning
    {
    }

    public class LocalReport
    {
        private XDocument definition;
        private readonly List<string> subreports = new List<string>();

        public ReportDataSourceCollection DataSources { get; } = new ReportDataSourceCollection();

        public event SubreportProcessingEventHandler SubreportProcessing;

        public void LoadReportDefinition(Stream report)
        {
            definition = XDocument.Load(report);
        }

        // Only the name is kept: the subreport's layout is never drawn.
        public void LoadSubreportDefinition(string reportName, Stream report)
        {
            if (!subreports.Contains(reportName))
            {
                subreports.Add(reportName);
            }
        }

        // Paper size in hundredths of an inch from the definition's PageWidth and PageHeight;
        // 8.5in x 11in where they are missing.
        public ReportPageSettings GetDefaultPageSettings()
        {
            int width = Hundredths(FindValue("PageWidth"), 850);
            int height = Hundredths(FindValue("PageHeight"), 1100);
            return new ReportPageSettings(new PaperSize("Custom", width, height));
        }

        /// <summary>
        /// The stub ignores format and deviceInfo and always returns PDF, unlike ReportViewer,
        /// which renders the requested format such as Excel, Word or Image.
        /// </summary>
        public byte[] Render(string format, string deviceInfo, out string mimeType, out string encoding,
            out string fileNameExtension, out string[] streams, out Warning[] warnings)
        {
            PaperSize size = GetDefaultPageSettings().PaperSize;
            mimeType = "application/pdf";
            encoding = "";
            fileNameExtension = "pdf";
            streams = new string[0];
            warnings = new Warning[0];
            return PdfWriter.Write(size.Width * 72 / 100f, size.Height * 72 / 100f, TextLines());
        }

        /// <summary>
        /// ReportViewer raises SubreportProcessing by itself during rendering, once for each
        /// subreport instance and with ReportPath and Parameters filled in. Here the event is
        /// raised only when this method is called, once per loaded name, with empty args, and
        /// Render never calls it.
        /// </summary>
        internal void ProcessSubreports()
        {
            foreach (string name in subreports)
            {
                SubreportProcessing?.Invoke(this, new SubreportProcessingEventArgs());
            }
        }

        // A header line of field names, then one tab-separated line per row, for every data
        // source of the main report. Nothing is listed before a definition is loaded.
        internal string[] TextLines()
        {
            var lines = new List<string>();
            if (definition == null)
            {
                return lines.ToArray();
            }
            foreach (ReportDataSource source in DataSources)
            {
                if (lines.Count > 0)
                {
                    lines.Add("");
                }
                AddLines(lines, source.Value);
            }
            return lines.ToArray();
        }

        private static void AddLines(List<string> lines, object value)
        {
            if (value == null)
            {
                return;
            }
            if (value is DataTable table)
            {
                value = table.DefaultView;
            }
            if (value is string || !(value is IEnumerable))
            {
                value = new[] { value };
            }
            var items = ((IEnumerable)value).Cast<object>().ToList();
            string[] header = Header(value as DataView, items.FirstOrDefault());
            if (header.Length > 0)
            {
                lines.Add(string.Join("\t", header));
            }
            foreach (object item in items)
            {
                lines.Add(string.Join("\t", Values(item).Select(Text)));
            }
        }

        // Column names for data rows, property names for objects, none for simple values.
        private static string[] Header(DataView view, object first)
        {
            DataTable table = view?.Table ?? (first as DataRow)?.Table ?? (first as DataRowView)?.Row.Table;
            if (table != null)
            {
                return table.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray();
            }
            if (first == null || IsSimple(first.GetType()))
            {
                return new string[0];
            }
            return Properties(first.GetType()).Select(p => p.Name).ToArray();
        }

        private static IEnumerable<object> Values(object item)
        {
            if (item is DataRowView rowView)
            {
                return rowView.Row.ItemArray;
            }
            if (item is DataRow row)
            {
                return row.ItemArray;
            }
            if (item == null || IsSimple(item.GetType()))
            {
                return new[] { item };
            }
            return Properties(item.GetType()).Select(p => p.GetValue(item, null));
        }

        private static IEnumerable<PropertyInfo> Properties(Type type)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.GetIndexParameters().Length == 0);
        }

        private static bool IsSimple(Type type)
        {
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                || type == typeof(DateTime);
        }

        private static string Text(object value)
        {
            return value == null || value is DBNull ? "" : Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        private string FindValue(string name)
        {
            if (definition == null)
            {
                return null;
            }
            XElement element = definition.Descendants().FirstOrDefault(e => e.Name.LocalName == name);
            return element?.Value.Trim();
        }

        // "8.5in", "21cm", "210mm", "612pt" or "51pc" in hundredths of an inch.
        private static int Hundredths(string size, int fallback)
        {
            if (string.IsNullOrEmpty(size) || size.Length < 3)
            {
                return fallback;
            }
            string unit = size.Substring(size.Length - 2).ToLowerInvariant();
            double number;
            if (!double.TryParse(size.Substring(0, size.Length - 2).Trim(), NumberStyles.Float,
                CultureInfo.InvariantCulture, out number))
            {
                return fallback;
            }
            switch (unit)
            {
                case "in":
                    return (int)Math.Round(number * 100);
                case "cm":
                    return (int)Math.Round(number / 2.54 * 100);
                case "mm":
                    return (int)Math.Round(number / 25.4 * 100);
                case "pt":
                    return (int)Math.Round(number / 72 * 100);
                case "pc":
                    return (int)Math.Round(number / 6 * 100);
                default:
                    return fallback;
            }
        }
    }
}
