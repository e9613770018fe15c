// Stand-in for the AccountRight engine's library assemblies (VALNEVIK.Huxley.*), which can't be had here: they ship only with an AccountRight install.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VALNEVIK.Huxley.Library.API;
using VALNEVIK.Huxley.Library.MetadataCache.Model;

namespace VALNEVIK.Huxley.Library.MetadataCache
{
    /// <summary>
    /// Reads the metadata of the company files (one JSON file each, "*.json") found in a library folder and its
    /// subfolders. A company file holds at least "Id" (its API id), "Name", "ProductVersion" ("2019.2"),
    /// "Country" ("AU", "NZ") and "ProductLevel"; files without a valid "Id" are not company files.
    /// </summary>
    internal static class CompanyFileScanner
    {
        public const string CompanyFilePattern = "*.json";

        public static List<CompanyFile> Scan(string libraryRoot)
        {
            var companyFiles = new List<CompanyFile>();
            if (string.IsNullOrWhiteSpace(libraryRoot) || !Directory.Exists(libraryRoot))
            {
                return companyFiles;
            }

            var root = Path.GetFullPath(libraryRoot).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            var paths = Directory.EnumerateFiles(root, CompanyFilePattern, SearchOption.AllDirectories)
                .OrderBy(p => p, StringComparer.OrdinalIgnoreCase);

            foreach (var path in paths)
            {
                var companyFile = Read(root, path);
                if (companyFile != null && companyFiles.All(c => c.ApiId != companyFile.ApiId))
                {
                    companyFiles.Add(companyFile);
                }
            }

            return companyFiles;
        }

        private static CompanyFile Read(string root, string path)
        {
            JObject json;
            try
            {
                json = JObject.Parse(File.ReadAllText(path));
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

            Guid apiId;
            if (!Guid.TryParse((string)json["Id"] ?? string.Empty, out apiId) || apiId == Guid.Empty)
            {
                return null;
            }

            int major;
            int minor;
            ParseVersion((string)json["ProductVersion"], out major, out minor);

            var folder = Path.GetDirectoryName(path) ?? root;
            var relativeFolder = folder.Length > root.Length ? folder.Substring(root.Length + 1) : string.Empty;

            return new CompanyFile
            {
                ApiId = apiId,
                CompanyName = (string)json["Name"],
                RelativeFilePath = relativeFolder,
                FileName = Path.GetFileName(path),
                MajorVersion = major,
                MinorVersion = minor,
                ComplianceRegion = (int)ParseCountry(json["Country"]),
                ProductCode = ParseProductLevel(json["ProductLevel"])
            };
        }

        private static void ParseVersion(string version, out int major, out int minor)
        {
            major = 0;
            minor = 0;
            if (string.IsNullOrWhiteSpace(version))
            {
                return;
            }

            var parts = version.Trim().Split('.');
            int.TryParse(parts[0], out major);
            if (parts.Length > 1)
            {
                int.TryParse(parts[1], out minor);
            }
        }

        private static CountryCode ParseCountry(JToken country)
        {
            if (country == null)
            {
                return CountryCode.Unknown;
            }

            CountryCode code;
            return Enum.TryParse((string)country, true, out code) && Enum.IsDefined(typeof(CountryCode), code)
                ? code
                : CountryCode.Unknown;
        }

        /// <summary>
        /// "ProductLevel" is an object holding a "Code".
        /// </summary>
        private static string ParseProductLevel(JToken productLevel)
        {
            if (productLevel == null || productLevel.Type == JTokenType.Null)
            {
                return null;
            }

            return (string)productLevel["Code"];
        }
    }
}
