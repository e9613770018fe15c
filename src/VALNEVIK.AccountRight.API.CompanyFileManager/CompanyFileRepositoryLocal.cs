/*
 * Serves the same company-file repository contract from local sources: entities come from a
 * metadata cache looked up by API id, and the library root comes from ILibraryAccess.
 * CreateAndValidate resolves a file's full path and builds a connection context from it, throwing
 * ResourceNotFoundException when the id is unknown. Unlike the library-service variant, no
 * exception mapping wraps the cache or library calls, so their exceptions reach the caller as
 * thrown. The dependencies are stored as given, and the myDotUserId arguments are not used.
 */
using VALNEVIK.Huxley.Library.MetadataCache;
using VALNEVIK.AccountRight.API.Core.Configuration;
using VALNEVIK.AccountRight.API.Core.Domain.Exceptions;
using VALNEVIK.AccountRight.API.Core.Interfaces;
using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;
using VALNEVIK.Huxley.Library.Utilities.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VALNEVIK.Huxley.Library.MetadataCache.Model;

namespace VALNEVIK.AccountRight.API.CompanyFileManager
{
    public class CompanyFileRepositoryLocal : ICompanyFileRepository
    {
        private readonly IMetadataCacheService _metadataCacheService;
        private readonly ILibraryAccess _libraryAccess;

        public CompanyFileRepositoryLocal(IMetadataCacheService metadataCacheService, ILibraryAccess libraryAccess)
        {
            _metadataCacheService = metadataCacheService;
            _libraryAccess = libraryAccess;
        }

        #region Public Methods

        /// <summary>
        /// Returns an array that is already converted, so every record is converted once, at call
        /// time, rather than on each enumeration.
        /// </summary>
        public IEnumerable<CompanyFileEntity> GetCompanyFiles(Guid? myDotUserId = default(Guid?))
        {
            return GetCompanyFiles();
        }

        /// <summary>
        /// Returns null when the cache has no file with this API id.
        /// </summary>
        public CompanyFileEntity GetCompanyFileById(Guid companyFileId, Guid? myDotUserId = default(Guid?))
        {
            return GetLibraryCompanyFileById(companyFileId);
        }

        #endregion

        #region ICompanyFileRepository Implementation

        /// <summary>
        /// IsCloudMode is false and DatabaseName holds the same full path that is quoted into the
        /// connection string.
        /// </summary>
        public CompanyFileConnectionContext CreateAndValidate(Guid companyFileId, string username, string password, Guid? myDotUserId = default(Guid?))
        {
            string fullPath = null;
            string productVersion = null;
            GetCompanyFileFullPath(companyFileId, out fullPath, out productVersion);

            return new CompanyFileConnectionContext
            {
                IsCloudMode = false,
                CompanyFileId = companyFileId,
                ConnectionString = this.GetConnectionString(fullPath),
                DatabaseName = fullPath,
                Username = username,
                Password = password,
                ProductVersion = productVersion
            };
        }

        #endregion

        /// <summary>
        /// Quoting keeps a path with spaces as one Data Source value, e.g. "C:\Lib\My Co.myox".
        /// </summary>
        private string GetConnectionString(string filePath)
        {
            return string.Format("Data Source={0};max database size=4000;enlist=true", "\"" + filePath + "\"");
        }

        /// <summary>
        /// Maintain implementation is void as Huxley's implementation was null
        /// </summary>
        public void MaintainCompanyFile(CompanyFileConnectionContext ctx)
        {
        }

        private CompanyFileEntity GetLibraryCompanyFileById(Guid companyFileId)
        {
            // The converter also returns null for null, so a null result here means the cache has
            // no file with that id.
            CompanyFile companyFile = _metadataCacheService.GetCompanyFileByApiId(companyFileId);

            return companyFile == null ? null : companyFile.ConvertToCompanyFile();
        }

        private CompanyFileEntity[] GetCompanyFiles()
        {
            // ToArray forces every conversion now, so callers get a fixed snapshot of the cache.
            return _metadataCacheService.GetAllCompanyFiles().Select(x => x.ConvertToCompanyFile()).ToArray();
        }

        /// <summary>
        /// The not-found check runs before the library root is read, so an unknown id never touches
        /// library access.
        /// </summary>
        private void GetCompanyFileFullPath(Guid companyFileId, out string fullPath, out string productVersion)
        {
            productVersion = null;

            CompanyFileEntity companyFile = GetLibraryCompanyFileById(companyFileId);

            if (companyFile == null)
            {
                throw new ResourceNotFoundException(ResourceNotFoundErrorCode.CompanyFileNotFound);
            }

            // Here we check first if the data file guid is valid, otherwise we throw the company not found exception
            string libRoot = _libraryAccess.GetLibraryRoot(true);
            // Path.Combine ignores the root when the second part starts with a backslash, so
            // \Acme\Acme.myox must become Acme\Acme.myox to yield <root>\Acme\Acme.myox.
            string companyFileLibraryPath = companyFile.LibraryPath.TrimStart('\\');
            productVersion = companyFile.ProductVersion;

            fullPath = Path.Combine(libRoot, companyFileLibraryPath);
        }
    }
}
