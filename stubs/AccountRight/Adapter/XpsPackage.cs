// Stand-in for AccountRight's adapter assembly (VALNEVIK.AccountRight.API.Adapter.dll), which ships with an AccountRight install and can't be had here.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;

namespace VALNEVIK.AccountRight.API.Adapter
{
    /// <summary>
    /// Writes the printed form of a record: an XPS package of one FixedPage holding a Glyphs element per line of text
    /// (AccountRight prints its forms the same way; the API turns the package into a PDF).
    /// </summary>
    public static class XpsPackage
    {
        private static readonly XNamespace Xps = "http://schemas.microsoft.com/xps/2005/06";
        private static readonly XNamespace ContentTypes = "http://schemas.openxmlformats.org/package/2006/content-types";
        private static readonly XNamespace Relationships = "http://schemas.openxmlformats.org/package/2006/relationships";

        public static byte[] FromLines(IEnumerable<string> lines)
        {
            var page = new XElement(Xps + "FixedPage",
                new XAttribute("Width", 816),
                new XAttribute("Height", 1056),
                new XAttribute(XNamespace.Xml + "lang", "en-AU"),
                lines.Select((line, i) => new XElement(Xps + "Glyphs",
                    new XAttribute("OriginX", 96),
                    new XAttribute("OriginY", (96 + (i * 28)).ToString(CultureInfo.InvariantCulture)),
                    new XAttribute("FontRenderingEmSize", i == 0 ? 20 : 14),
                    new XAttribute("Fill", "#FF000000"),
                    new XAttribute("UnicodeString", line.StartsWith("{") ? "{}" + line : line))));

            using (var output = new MemoryStream())
            {
                using (var zip = new ZipArchive(output, ZipArchiveMode.Create, true))
                {
                    AddPart(zip, "[Content_Types].xml", new XElement(ContentTypes + "Types",
                        ContentType("rels", "application/vnd.openxmlformats-package.relationships+xml"),
                        ContentType("fdseq", "application/vnd.ms-package.xps-fixeddocumentsequence+xml"),
                        ContentType("fdoc", "application/vnd.ms-package.xps-fixeddocument+xml"),
                        ContentType("fpage", "application/vnd.ms-package.xps-fixedpage+xml")));
                    AddPart(zip, "_rels/.rels", new XElement(Relationships + "Relationships",
                        new XElement(Relationships + "Relationship",
                            new XAttribute("Id", "R0"),
                            new XAttribute("Type", "http://schemas.microsoft.com/xps/2005/06/fixedrepresentation"),
                            new XAttribute("Target", "/FixedDocumentSequence.fdseq"))));
                    AddPart(zip, "FixedDocumentSequence.fdseq", new XElement(Xps + "FixedDocumentSequence",
                        new XElement(Xps + "DocumentReference", new XAttribute("Source", "/Documents/1/FixedDocument.fdoc"))));
                    AddPart(zip, "Documents/1/FixedDocument.fdoc", new XElement(Xps + "FixedDocument",
                        new XElement(Xps + "PageContent", new XAttribute("Source", "/Documents/1/Pages/1.fpage"))));
                    AddPart(zip, "Documents/1/Pages/1.fpage", page);
                }

                return output.ToArray();
            }
        }

        private static XElement ContentType(string extension, string contentType)
        {
            return new XElement(ContentTypes + "Default", new XAttribute("Extension", extension), new XAttribute("ContentType", contentType));
        }

        private static void AddPart(ZipArchive zip, string name, XElement root)
        {
            using (var stream = zip.CreateEntry(name).Open())
            {
                new XDocument(root).Save(stream);
            }
        }
    }
}
