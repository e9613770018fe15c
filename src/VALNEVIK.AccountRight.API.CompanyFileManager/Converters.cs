/*
 * Extension methods that map three kinds of source record into CompanyFileEntity: the library
 * service's info record, the metadata cache's model and the collaboration service's cloud display
 * info. All three share GetCountry, which recognises only Australia and New Zealand. The first two
 * return null for null input and never mark a file as checked out. The cloud mapping instead
 * throws on bad input and carries check-out, data-centre, launcher and serial-number details.
 */
using System;
using VALNEVIK.AccountRight.API.Core.Configuration;
using VALNEVIK.AccountRight.API.Core.Interfaces;
using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;
using VALNEVIK.Huxley.Library.API;
using VALNEVIK.Huxley.Library.MetadataCache.Model;
using VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts;
using System.IO;

namespace VALNEVIK.AccountRight.API.CompanyFileManager
{
    public static class Converters
    {
        public static CompanyFileEntity ConvertToCompanyFile(this CompanyFileInfo _this)
    {
        return _this == null
            ? null
            : new CompanyFileEntity
                                 {
                                     Id = _this.Id,
                                     Name = _this.CompanyName,
                                     LibraryPath = _this.Path,
                                     ProductVersion = _this.ProductVersion,
                                     Country = GetCountry(_this.Country),
                                     ProductLevel = new ProductLevel
                                                        {
                                                            Code = _this.ProductCode
                                                        },
                                     CheckedOutBy = null,
                                     CheckedOutDate = null
                                 };
    }

        /// <summary>
        /// LibraryPath joins relative path and file name, e.g. Acme and Acme.myox give
        /// Acme\Acme.myox; version 2014 and 3 gives ProductVersion "2014.3". ComplianceRegion is
        /// cast numerically to the library's CountryCode.
        /// </summary>
        public static CompanyFileEntity ConvertToCompanyFile(this CompanyFile _this)
    {
        return _this == null
            ? null
            : new CompanyFileEntity
                                 {
                                     Id = _this.ApiId,
                                     Name = _this.CompanyName,
                                     LibraryPath = Path.Combine(_this.RelativeFilePath, _this.FileName),
                                     ProductVersion = string.Format("{0}.{1}", _this.MajorVersion, _this.MinorVersion),
                                     Country = GetCountry((Huxley.Library.API.CountryCode)_this.ComplianceRegion),
                                     ProductLevel = new ProductLevel
                                                        {
                                                            Code = _this.ProductCode
                                                        },
                                     CheckedOutBy = null,
                                     CheckedOutDate = null
                                 };
    }

        /// <summary>
        /// Only AU and NZ map to named countries; any other value, including casts of unknown
        /// numbers, becomes UnknownCountryCode.
        /// </summary>
        private static Core.Interfaces.CountryCode GetCountry(Huxley.Library.API.CountryCode srvLibCountryCode)
    {
        switch (srvLibCountryCode)
        {
            case Huxley.Library.API.CountryCode.AU:
                return Core.Interfaces.CountryCode.Australia;
            case Huxley.Library.API.CountryCode.NZ:
                return Core.Interfaces.CountryCode.NewZealand;
            default:
                return Core.Interfaces.CountryCode.UnknownCountryCode;
        }
    }

        /// <summary>
        /// Throws on null input or a missing DataFileGuid; LibraryPath is filled with the company
        /// name, and check-out user and date are set only when IsCheckedOut is true.
        /// </summary>
        public static CompanyFileEntity ConvertToCompanyFile(this CloudFileDisplayInfo _this)
        {
            if (_this == null)
            {
                throw new ArgumentNullException();
            }

            if (_this.DataFileGuid == null)
            {
                throw new ArgumentException("DataFileGuid not found");
            }

            var companyFile = new CompanyFileEntity
            {
                Id = _this.DataFileGuid.Value,
                Name = _this.CompanyName,
                LibraryPath = _this.CompanyName,
                ProductVersion = _this.Version,
                CheckedOutBy = _this.IsCheckedOut ? _this.CheckInOutUser : null,
                CheckedOutDate = _this.IsCheckedOut ? GetCheckedOutDate(_this.CheckInOutDateTime) : null,
                ProductLevel = new ProductLevel { Code = _this.ProductLevel },
                DataCentreLocationCode = _this.DataCentreLocationCode,
                LauncherId = _this.Id,
                SerialNumber = _this.SerialNumber
            };

            // Without a region code, Country keeps its default value instead of passing through
            // GetCountry.
            if (_this.RegionCode.HasValue)
            {
                companyFile.Country = GetCountry((Huxley.Library.API.CountryCode)_this.RegionCode.Value);
            }

            return companyFile;
        }

        /// <summary>
        /// A null offset becomes a default DateTimeOffset whose DateTime is MinValue, so both null
        /// and MinValue give null; otherwise the offset's clock time is returned with the offset
        /// dropped.
        /// </summary>
        private static DateTime? GetCheckedOutDate(DateTimeOffset? offset)
        {
            DateTime? checkedOutDate = null;

            if (offset.GetValueOrDefault().DateTime != DateTime.MinValue)
            {
                checkedOutDate = offset.Value.DateTime;
            }

            return checkedOutDate;
        }
    }
}
