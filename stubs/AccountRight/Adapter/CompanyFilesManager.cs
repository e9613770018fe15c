// Stand-in for AccountRight's adapter assembly (VALNEVIK.AccountRight.API.Adapter.dll), which ships with an AccountRight install and can't be had here.
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VALNEVIK.AccountRight.API.Core.Interfaces;
using VALNEVIK.AccountRight.API.Core.Library;

namespace VALNEVIK.AccountRight.API.Adapter
{
    /// <summary>
    /// Opens a company file of the library by its id (Version1 API): the library root is the "LibraryRoot" value of
    /// the HuxleyServer registry key, else the local user's library folder.
    /// </summary>
    public class CompanyFilesManager : ICompanyFilesManager
    {
        private const string LibraryRootValueName = "LibraryRoot";

        public IApiCompanyFile CreateCompanyFileInstance(Guid companyFileId, string username, string password, Guid? myDotUserId)
        {
            var path = FindCompanyFile(GetLibraryRoot(), companyFileId);
            if (path == null)
            {
                throw new ResourceNotFoundException(ResourceNotFoundErrorCode.CompanyFileNotFound);
            }

            return ApiCompanyFile.Open(path, username, password);
        }

        private static string GetLibraryRoot()
        {
            var root = new NonAdminRegistrySettingsService().GetHuxleyServerRegValue(LibraryRootValueName, null);
            return string.IsNullOrWhiteSpace(root) || !Directory.Exists(root)
                ? new LocalUserLibraryLocation().Location
                : root;
        }

        private static string FindCompanyFile(string libraryRoot, Guid companyFileId)
        {
            if (!Directory.Exists(libraryRoot))
            {
                return null;
            }

            return Directory.EnumerateFiles(libraryRoot, "*.json", SearchOption.AllDirectories)
                .OrderBy(p => p, StringComparer.OrdinalIgnoreCase)
                .FirstOrDefault(p => ReadId(p) == companyFileId);
        }

        private static Guid? ReadId(string path)
        {
            try
            {
                Guid id;
                return Guid.TryParse((string)JObject.Parse(File.ReadAllText(path))["Id"] ?? string.Empty, out id) ? id : (Guid?)null;
            }
            catch (IOException)
            {
                return null;
            }
            catch (UnauthorizedAccessException)
            {
                return null;
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }
}
