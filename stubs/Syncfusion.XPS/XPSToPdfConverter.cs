// Stand-in for Syncfusion Essential PDF / XPS (Syncfusion.Pdf, Syncfusion.XPS), which can't be had here: it is a paid library.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using Syncfusion.Pdf;

namespace Syncfusion.XPS
{
    /// <summary>
    /// Turns an XPS package into a PDF document: one page per FixedPage, in document order, holding the text of its
    /// Glyphs elements at their places (Canvas and Glyphs RenderTransform matrices included) in Helvetica.
    /// </summary>
    public class XPSToPdfConverter
    {
        private const double PointsPerXpsUnit = 72.0 / 96.0;
        private const double DefaultPageWidth = 816;
        private const double DefaultPageHeight = 1056;

        public PdfDocument Convert(byte[] xpsBytes)
        {
            if (xpsBytes == null)
            {
                throw new ArgumentNullException("xpsBytes");
            }

            var document = new PdfDocument();
            using (var archive = new ZipArchive(new MemoryStream(xpsBytes), ZipArchiveMode.Read))
            {
                foreach (var pagePart in FindPages(archive))
                {
                    AddPage(document, LoadPart(archive, pagePart));
                }
            }

            return document;
        }

        private static void AddPage(PdfDocument document, XDocument fixedPage)
        {
            var root = fixedPage.Root;
            var width = ReadDouble(root, "Width", DefaultPageWidth);
            var height = ReadDouble(root, "Height", DefaultPageHeight);
            var runs = new List<PdfTextRun>();
            CollectText(root, Matrix.Identity, height, runs);
            document.AddPage(width * PointsPerXpsUnit, height * PointsPerXpsUnit, runs);
        }

        private static void CollectText(XElement element, Matrix transform, double pageHeight, List<PdfTextRun> runs)
        {
            var local = Matrix.Parse((string)element.Attribute("RenderTransform"));
            var current = local.Then(transform);

            if (element.Name.LocalName == "Glyphs")
            {
                var text = (string)element.Attribute("UnicodeString");
                if (!string.IsNullOrEmpty(text))
                {
                    if (text.StartsWith("{}", StringComparison.Ordinal))
                    {
                        text = text.Substring(2);
                    }

                    double x;
                    double y;
                    current.Apply(ReadDouble(element, "OriginX", 0), ReadDouble(element, "OriginY", 0), out x, out y);
                    var size = ReadDouble(element, "FontRenderingEmSize", 12) * current.Scale;
                    runs.Add(new PdfTextRun(
                        x * PointsPerXpsUnit,
                        (pageHeight - y) * PointsPerXpsUnit,
                        Math.Max(1, size * PointsPerXpsUnit),
                        text));
                }
            }

            foreach (var child in element.Elements())
            {
                CollectText(child, current, pageHeight, runs);
            }
        }

        /// <summary>
        /// The FixedPage parts in order: package relationship to the FixedDocumentSequence, its FixedDocuments,
        /// their PageContents; when the package doesn't say, every *.fpage part by name.
        /// </summary>
        private static List<string> FindPages(ZipArchive archive)
        {
            var pages = new List<string>();
            var rels = LoadPartOrNull(archive, "_rels/.rels");
            var sequence = rels == null
                ? null
                : rels.Root.Elements()
                    .Where(r => ((string)r.Attribute("Type") ?? string.Empty).EndsWith("/fixedrepresentation", StringComparison.OrdinalIgnoreCase))
                    .Select(r => ResolvePartName("/", (string)r.Attribute("Target")))
                    .FirstOrDefault();
            var sequenceDocument = sequence == null ? null : LoadPartOrNull(archive, sequence);

            if (sequenceDocument != null)
            {
                foreach (var documentReference in sequenceDocument.Root.Elements().Where(e => e.Name.LocalName == "DocumentReference"))
                {
                    var documentPart = ResolvePartName(sequence, (string)documentReference.Attribute("Source"));
                    var fixedDocument = LoadPartOrNull(archive, documentPart);
                    if (fixedDocument == null)
                    {
                        continue;
                    }

                    pages.AddRange(fixedDocument.Root.Elements()
                        .Where(e => e.Name.LocalName == "PageContent")
                        .Select(e => ResolvePartName(documentPart, (string)e.Attribute("Source")))
                        .Where(p => FindEntry(archive, p) != null));
                }
            }

            if (pages.Count == 0)
            {
                pages.AddRange(archive.Entries
                    .Where(e => e.FullName.EndsWith(".fpage", StringComparison.OrdinalIgnoreCase))
                    .Select(e => e.FullName)
                    .OrderBy(n => n.Length)
                    .ThenBy(n => n, StringComparer.OrdinalIgnoreCase));
            }

            return pages;
        }

        private static string ResolvePartName(string referencingPart, string target)
        {
            if (string.IsNullOrEmpty(target))
            {
                return null;
            }

            var segments = new List<string>();
            if (!target.StartsWith("/", StringComparison.Ordinal))
            {
                segments.AddRange(referencingPart.Split('/').Where(s => s.Length > 0));
                if (segments.Count > 0)
                {
                    segments.RemoveAt(segments.Count - 1);
                }
            }

            foreach (var segment in Uri.UnescapeDataString(target).Split('/').Where(s => s.Length > 0 && s != "."))
            {
                if (segment == "..")
                {
                    if (segments.Count > 0)
                    {
                        segments.RemoveAt(segments.Count - 1);
                    }
                }
                else
                {
                    segments.Add(segment);
                }
            }

            return string.Join("/", segments);
        }

        private static ZipArchiveEntry FindEntry(ZipArchive archive, string partName)
        {
            if (partName == null)
            {
                return null;
            }

            return archive.Entries.FirstOrDefault(e =>
                string.Equals(Uri.UnescapeDataString(e.FullName).TrimStart('/'), partName, StringComparison.OrdinalIgnoreCase));
        }

        private static XDocument LoadPart(ZipArchive archive, string partName)
        {
            var document = LoadPartOrNull(archive, partName);
            if (document == null)
            {
                throw new InvalidDataException(string.Format("The XPS package has no part '{0}'.", partName));
            }

            return document;
        }

        private static XDocument LoadPartOrNull(ZipArchive archive, string partName)
        {
            var entry = FindEntry(archive, partName);
            if (entry == null)
            {
                return null;
            }

            using (var stream = entry.Open())
            {
                return XDocument.Load(stream);
            }
        }

        private static double ReadDouble(XElement element, string attribute, double defaultValue)
        {
            double value;
            var text = (string)element.Attribute(attribute);
            return text != null && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value)
                ? value
                : defaultValue;
        }

        /// <summary>
        /// An affine transform "m11,m12,m21,m22,dx,dy" as XPS writes it.
        /// </summary>
        private struct Matrix
        {
            public static readonly Matrix Identity = new Matrix(1, 0, 0, 1, 0, 0);

            private readonly double _m11;
            private readonly double _m12;
            private readonly double _m21;
            private readonly double _m22;
            private readonly double _dx;
            private readonly double _dy;

            private Matrix(double m11, double m12, double m21, double m22, double dx, double dy)
            {
                _m11 = m11;
                _m12 = m12;
                _m21 = m21;
                _m22 = m22;
                _dx = dx;
                _dy = dy;
            }

            public double Scale
            {
                get { return Math.Sqrt(Math.Abs((_m11 * _m22) - (_m12 * _m21))); }
            }

            public static Matrix Parse(string text)
            {
                if (string.IsNullOrWhiteSpace(text))
                {
                    return Identity;
                }

                var values = text.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(v => double.Parse(v, NumberStyles.Float, CultureInfo.InvariantCulture))
                    .ToArray();
                return values.Length == 6
                    ? new Matrix(values[0], values[1], values[2], values[3], values[4], values[5])
                    : Identity;
            }

            /// <summary>
            /// This transform followed by <paramref name="outer"/>.
            /// </summary>
            public Matrix Then(Matrix outer)
            {
                return new Matrix(
                    (_m11 * outer._m11) + (_m12 * outer._m21),
                    (_m11 * outer._m12) + (_m12 * outer._m22),
                    (_m21 * outer._m11) + (_m22 * outer._m21),
                    (_m21 * outer._m12) + (_m22 * outer._m22),
                    (_dx * outer._m11) + (_dy * outer._m21) + outer._dx,
                    (_dx * outer._m12) + (_dy * outer._m22) + outer._dy);
            }

            public void Apply(double x, double y, out double resultX, out double resultY)
            {
                resultX = (_m11 * x) + (_m21 * y) + _dx;
                resultY = (_m12 * x) + (_m22 * y) + _dy;
            }
        }
    }
}
