/*
 * A data transfer object that describes one company file as the repository lists it, with its
 * library location, product version and level, checkout details, country, data centre and
 * identifiers.
 */
using System;

namespace VALNEVIK.AccountRight.API.Core.Interfaces.DTOs
{
    public class CompanyFileEntity
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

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
