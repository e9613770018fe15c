// Stand-in for the AccountRight engine's library assemblies (VALNEVIK.Huxley.*), which can't be had here: they ship only with an AccountRight install.
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.Library.MetadataCache.Model;
using VALNEVIK.Huxley.Library.Utilities.Interfaces;

namespace VALNEVIK.Huxley.Library.MetadataCache
{
    /// <summary>
    /// Lists the company files found in the library folder (and its subfolders) given by <see cref="ILibraryAccess"/>.
    /// The folder is read on every call, so files added or removed are seen at once.
    /// </summary>
    public class MetadataCacheService : IMetadataCacheService
    {
        private readonly ILibraryAccess _libraryAccess;

        public MetadataCacheService(ILibraryAccess libraryAccess)
        {
            if (libraryAccess == null)
            {
                throw new ArgumentNullException("libraryAccess");
            }

            _libraryAccess = libraryAccess;
        }

        public CompanyFile GetCompanyFileByApiId(Guid apiId)
        {
            return GetAllCompanyFiles().FirstOrDefault(c => c.ApiId == apiId);
        }

        public IEnumerable<CompanyFile> GetAllCompanyFiles()
        {
            return CompanyFileScanner.Scan(_libraryAccess.GetLibraryRoot(false));
        }
    }
}
