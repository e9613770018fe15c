// Stand-in for Syncfusion Essential PDF / XPS (Syncfusion.Pdf, Syncfusion.XPS), which can't be had here: it is a paid library.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Syncfusion.Pdf
{
    /// <summary>
    /// A PDF document of text pages (Helvetica), written as a plain PDF 1.4 file.
    /// </summary>
    public class PdfDocument
    {
        private static readonly Encoding Latin1 = Encoding.GetEncoding("ISO-8859-1");

        private readonly List<Page> _pages = new List<Page>();

        /// <summary>
        /// Whether a document keeps the bytes of its first save; the stand-in keeps none.
        /// </summary>
        public static bool EnableCache { get; set; }

        internal void AddPage(double width, double height, IEnumerable<PdfTextRun> runs)
        {
            _pages.Add(new Page(width, height, runs.ToList()));
        }

        /// <summary>
        /// Every save writes the file afresh from the page list, and the only content it can hold
        /// is the text runs in Helvetica, whereas Syncfusion's PdfDocument also draws images,
        /// shapes and other fonts.
        /// </summary>
        public void Save(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            var content = Write();
            stream.Write(content, 0, content.Length);
        }

        /// <summary>
        /// Closes the document; <paramref name="completely"/> also frees its pages.
        /// </summary>
        public void Close(bool completely)
        {
            if (completely)
            {
                // Close only empties the page list, so a later Save still works and writes a
                // document with no pages, whereas Syncfusion's Close(true) releases the document's
                // resources.
                _pages.Clear();
            }
        }

        private byte[] Write()
        {
            // Objects: 1 catalog, 2 page tree, 3 font, then a page and its content stream for each page.
            var objects = new List<string>
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                string.Format("<< /Type /Pages /Kids [{0}] /Count {1} >>",
                    string.Join(" ", _pages.Select((p, i) => string.Format("{0} 0 R", 4 + (2 * i)))), _pages.Count),
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>"
            };

            for (var i = 0; i < _pages.Count; i++)
            {
                var page = _pages[i];
                var stream = PageContent(page);
                objects.Add(string.Format(CultureInfo.InvariantCulture,
                    "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 {0:0.##} {1:0.##}] /Resources << /Font << /F1 3 0 R >> >> /Contents {2} 0 R >>",
                    page.Width, page.Height, 5 + (2 * i)));
                objects.Add(string.Format("<< /Length {0} >>\nstream\n{1}\nendstream", Latin1.GetByteCount(stream), stream));
            }

            using (var output = new MemoryStream())
            {
                WriteText(output, "%PDF-1.4\n");
                var offsets = new List<long>();
                for (var i = 0; i < objects.Count; i++)
                {
                    offsets.Add(output.Position);
                    WriteText(output, string.Format("{0} 0 obj\n{1}\nendobj\n", i + 1, objects[i]));
                }

                var xrefOffset = output.Position;
                var xref = new StringBuilder();
                xref.AppendFormat("xref\n0 {0}\n", objects.Count + 1);
                xref.Append("0000000000 65535 f \n");
                foreach (var offset in offsets)
                {
                    xref.AppendFormat("{0:0000000000} 00000 n \n", offset);
                }

                xref.AppendFormat("trailer\n<< /Size {0} /Root 1 0 R >>\nstartxref\n{1}\n%%EOF\n", objects.Count + 1, xrefOffset);
                WriteText(output, xref.ToString());
                return output.ToArray();
            }
        }

        private static string PageContent(Page page)
        {
            var content = new StringBuilder();
            foreach (var run in page.Runs)
            {
                content.AppendFormat(CultureInfo.InvariantCulture,
                    "BT /F1 {0:0.##} Tf 1 0 0 1 {1:0.##} {2:0.##} Tm ({3}) Tj ET\n",
                    run.FontSize, run.X, run.Y, Escape(run.Text));
            }

            return content.ToString().TrimEnd('\n');
        }

        /// <summary>
        /// Escapes a PDF literal string; characters outside Latin-1 become '?'.
        /// </summary>
        private static string Escape(string text)
        {
            var escaped = new StringBuilder();
            foreach (var c in text)
            {
                if (c == '\\' || c == '(' || c == ')')
                {
                    escaped.Append('\\').Append(c);
                }
                else if (c < ' ')
                {
                    escaped.Append(' ');
                }
                else
                {
                    escaped.Append(c > '\u00ff' ? '?' : c);
                }
            }

            return escaped.ToString();
        }

        private static void WriteText(Stream stream, string text)
        {
            var bytes = Latin1.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }

        private sealed class Page
        {
            public Page(double width, double height, List<PdfTextRun> runs)
            {
                Width = width;
                Height = height;
                Runs = runs;
            }

            public double Width { get; private set; }

            public double Height { get; private set; }

            public List<PdfTextRun> Runs { get; private set; }
        }
    }
}
