// Stand-in for the AccountRight engine's library assemblies (VALNEVIK.Huxley.*), which can't be had here: they ship only with an AccountRight install.
using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using VALNEVIK.Huxley.Library.MetadataCache;
using VALNEVIK.Huxley.Library.MetadataCache.Model;

namespace VALNEVIK.Huxley.Library.API
{
    /// <summary>
    /// In-process library service over a library folder (the company files, one JSON file each, in the folder and
    /// its subfolders). Faults the way AccountRight Server's service does: an unknown company file gives a
    /// <see cref="FaultException"/> "The specified Company file could not be found", a missing library folder a
    /// <see cref="CommunicationException"/>.
    /// </summary>
    public class LibraryService : ILibraryService
    {
        public const string CompanyFileNotFoundReason = "The specified Company file could not be found";

        private readonly string _libraryFolder;

        public LibraryService(string libraryFolder)
        {
            if (string.IsNullOrWhiteSpace(libraryFolder))
            {
                throw new ArgumentNullException("libraryFolder");
            }

            _libraryFolder = libraryFolder;
        }

        public CompanyFileInfo GetCompanyFileInfoById(Guid companyFileId)
        {
            var companyFile = GetCompanyFilesInfo().FirstOrDefault(c => c.Id == companyFileId);
            if (companyFile == null)
            {
                throw new FaultException(CompanyFileNotFoundReason);
            }

            return companyFile;
        }

        public CompanyFileInfo[] GetCompanyFilesInfo()
        {
            return CompanyFileScanner.Scan(GetServerRootpath()).Select(ToCompanyFileInfo).ToArray();
        }

        public string GetServerRootpath()
        {
            if (!Directory.Exists(_libraryFolder))
            {
                throw new CommunicationException(string.Format("The library folder '{0}' can't be reached.", _libraryFolder));
            }

            return Path.GetFullPath(_libraryFolder);
        }

        private static CompanyFileInfo ToCompanyFileInfo(CompanyFile companyFile)
        {
            return new CompanyFileInfo
            {
                Id = companyFile.ApiId,
                CompanyName = companyFile.CompanyName,
                Path = Path.Combine(companyFile.RelativeFilePath, companyFile.FileName),
                ProductVersion = string.Format("{0}.{1}", companyFile.MajorVersion, companyFile.MinorVersion),
                Country = (CountryCode)companyFile.ComplianceRegion,
                ProductCode = companyFile.ProductCode
            };
        }
    }
}
