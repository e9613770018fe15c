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
    /// Glyphs elements at their places in Helvetica.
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
            // Only the Glyphs text is kept, and paths, images and the XPS fonts are dropped,
            // unlike Syncfusion's converter, which renders the page's graphics into the PDF.
            CollectText(root, height, runs);
            document.AddPage(width * PointsPerXpsUnit, height * PointsPerXpsUnit, runs);
        }

        private static void CollectText(XElement element, double pageHeight, List<PdfTextRun> runs)
        {
            if (element.Name.LocalName == "Glyphs")
            {
                var text = (string)element.Attribute("UnicodeString");
                if (!string.IsNullOrEmpty(text))
                {
                    if (text.StartsWith("{}", StringComparison.Ordinal))
                    {
                        text = text.Substring(2);
                    }

                    var size = ReadDouble(element, "FontRenderingEmSize", 12);
                    runs.Add(new PdfTextRun(
                        ReadDouble(element, "OriginX", 0) * PointsPerXpsUnit,
                        (pageHeight - ReadDouble(element, "OriginY", 0)) * PointsPerXpsUnit,
                        Math.Max(1, size * PointsPerXpsUnit),
                        text));
                }
            }

            foreach (var child in element.Elements())
            {
                CollectText(child, pageHeight, runs);
            }
        }

        /// <summary>
        /// The FixedPage parts in order: package relationship to the FixedDocumentSequence, its FixedDocuments,
        /// their PageContents.
        /// </summary>
        private static List<string> FindPages(ZipArchive archive)
        {
            var pages = new List<string>();
            var rels = LoadPartOrNull(archive, "_rels/.rels");
            var sequence = rels == null
                ? null
                : rels.Root.Elements()
                    .Where(r => ((string)r.Attribute("Type") ?? string.Empty).EndsWith("/fixedrepresentation", StringComparison.OrdinalIgnoreCase))
                    .Select(r => ResolvePartName((string)r.Attribute("Target")))
                    .FirstOrDefault();
            var sequenceDocument = sequence == null ? null : LoadPartOrNull(archive, sequence);

            if (sequenceDocument != null)
            {
                foreach (var documentReference in sequenceDocument.Root.Elements().Where(e => e.Name.LocalName == "DocumentReference"))
                {
                    var documentPart = ResolvePartName((string)documentReference.Attribute("Source"));
                    var fixedDocument = LoadPartOrNull(archive, documentPart);
                    if (fixedDocument == null)
                    {
                        continue;
                    }

                    pages.AddRange(fixedDocument.Root.Elements()
                        .Where(e => e.Name.LocalName == "PageContent")
                        .Select(e => ResolvePartName((string)e.Attribute("Source")))
                        .Where(p => FindEntry(archive, p) != null));
                }
            }

            return pages;
        }

        private static string ResolvePartName(string target)
        {
            if (string.IsNullOrEmpty(target))
            {
                return null;
            }

            return Uri.UnescapeDataString(target).TrimStart('/');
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
    }
}
