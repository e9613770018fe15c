// Stand-in for the AccountRight engine's library assemblies (VALNEVIK.Huxley.*), which can't be had here: they ship only with an AccountRight install.
using System;

namespace VALNEVIK.Huxley.Library.API
{
    /// <summary>
    /// A company file as described by the library service.
    /// </summary>
    public class CompanyFileInfo
    {
        public Guid Id { get; set; }

        public string CompanyName { get; set; }

        /// <summary>
        /// Path of the file relative to the library root.
        /// </summary>
        public string Path { get; set; }

        public string ProductVersion { get; set; }

        public CountryCode Country { get; set; }

        public string ProductCode { get; set; }
    }
}
