// Stand-in for the AccountRight engine's library assemblies (VALNEVIK.Huxley.*), which can't be had here: they ship only with an AccountRight install.
using System;

namespace VALNEVIK.Huxley.Library.MetadataCache.Model
{
    /// <summary>
    /// The cached metadata of a company file in the library.
    /// </summary>
    public class CompanyFile
    {
        public Guid ApiId { get; set; }

        public string CompanyName { get; set; }

        /// <summary>
        /// Folder of the file relative to the library root ("" for the root itself).
        /// </summary>
        public string RelativeFilePath { get; set; }

        public string FileName { get; set; }

        public int MajorVersion { get; set; }

        public int MinorVersion { get; set; }

        /// <summary>
        /// A <c>VALNEVIK.Huxley.Library.API.CountryCode</c> value.
        /// </summary>
        public int ComplianceRegion { get; set; }

        public string ProductCode { get; set; }
    }
}
