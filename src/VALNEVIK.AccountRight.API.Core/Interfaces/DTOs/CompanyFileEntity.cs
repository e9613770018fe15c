using System;

namespace VALNEVIK.AccountRight.API.Core.Interfaces.DTOs
{
    /// <summary>
    /// A company file of the library, as listed by GET /AccountRight/.
    /// </summary>
    public class CompanyFileEntity
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// The path of the company file, relative to the library root.
        /// </summary>
        public string LibraryPath { get; set; }

        public string ProductVersion { get; set; }

        public ProductLevel ProductLevel { get; set; }

        public DateTime? CheckedOutDate { get; set; }

        public string CheckedOutBy { get; set; }

        public Uri Uri { get; set; }

        public CountryCode Country { get; set; }

        public string DataCentreLocationCode { get; set; }

        public Guid? LauncherId { get; set; }

        public string SerialNumber { get; set; }
    }
}
