// Part of the ReportViewer stand-in: writes text lines as a minimal one-page PDF 1.4
// (Helvetica, one content stream). No layout beyond one line of text under another.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Microsoft.Reporting.WinForms
{
    internal static class PdfWriter
    {
        private const float Margin = 36;
        private const float FontSize = 10;
        private const float Leading = 12;

        // Width and height are in points. Characters outside Latin-1 become '?'; tabs become
        // four spaces, since Helvetica has no tab glyph.
        public static byte[] Write(float width, float height, IEnumerable<string> lines)
        {
            var content = new StringBuilder();
            content.Append("BT\n/F1 " + Number(FontSize) + " Tf\n" + Number(Leading) + " TL\n");
            content.Append(Number(Margin) + " " + Number(height - Margin - FontSize) + " Td\n");
            foreach (string line in lines)
            {
                content.Append("(" + Escape(line) + ") Tj\nT*\n");
            }
            content.Append("ET\n");

            var objects = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 " + Number(width) + " " + Number(height) + "]"
                    + " /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
                "<< /Length " + content.Length + " >>\nstream\n" + content + "endstream"
            };

            Encoding latin1 = Encoding.GetEncoding(28591);
            using (var stream = new MemoryStream())
            {
                var offsets = new List<long>();
                Append(stream, latin1, "%PDF-1.4\n%\u00e2\u00e3\u00cf\u00d3\n");
                for (int i = 0; i < objects.Length; i++)
                {
                    offsets.Add(stream.Position);
                    Append(stream, latin1, (i + 1) + " 0 obj\n" + objects[i] + "\nendobj\n");
                }
                long xref = stream.Position;
                var tail = new StringBuilder();
                tail.Append("xref\n0 " + (objects.Length + 1) + "\n0000000000 65535 f \n");
                foreach (long offset in offsets)
                {
                    tail.Append(offset.ToString("D10", CultureInfo.InvariantCulture) + " 00000 n \n");
                }
                tail.Append("trailer\n<< /Size " + (objects.Length + 1) + " /Root 1 0 R >>\n");
                tail.Append("startxref\n" + xref + "\n%%EOF\n");
                Append(stream, latin1, tail.ToString());
                return stream.ToArray();
            }
        }

        private static void Append(Stream stream, Encoding encoding, string text)
        {
            byte[] bytes = encoding.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }

        private static string Escape(string line)
        {
            var text = new StringBuilder();
            foreach (char c in line)
            {
                if (c == '(' || c == ')' || c == '\\')
                {
                    text.Append('\\').Append(c);
                }
                else if (c == '\t')
                {
                    text.Append("    ");
                }
                else if (c < ' ' || c > '\u00ff')
                {
                    text.Append('?');
                }
                else
                {
                    text.Append(c);
                }
            }
            return text.ToString();
        }

        private static string Number(float value)
        {
            return value.ToString("0.##", CultureInfo.InvariantCulture);
        }
    }
}
