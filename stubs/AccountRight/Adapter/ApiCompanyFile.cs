// Stand-in for AccountRight's adapter assembly (VALNEVIK.AccountRight.API.Adapter.dll), which ships with an AccountRight install and can't be had here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Authentication;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VALNEVIK.AccountRight.API.Core.Interfaces;

namespace VALNEVIK.AccountRight.API.Adapter
{
    /// <summary>
    /// A company file opened by a user. The company file is one JSON file in the library:
    /// { "Id", "Name", "ProductVersion", "Country", "ProductLevel", "Users": [{ "Name", "Password", "Roles": [...] }],
    ///   "Records": { "&lt;resource&gt;": [ ... ] } }.
    /// </summary>
    public class ApiCompanyFile : IApiCompanyFile
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string ProductVersion { get; set; }

        public List<CompanyFileUser> Users { get; set; }

        /// <summary>
        /// The records of the example resources, by resource name.
        /// </summary>
        public Dictionary<string, JArray> Records { get; set; }

        /// <summary>
        /// The full path of the company file.
        /// </summary>
        [JsonIgnore]
        public string FilePath { get; private set; }

        /// <summary>
        /// The user who opened the company file.
        /// </summary>
        [JsonIgnore]
        public CompanyFileUser CurrentUser { get; private set; }

        [JsonIgnore]
        public bool IsOpen { get; private set; }

        [JsonIgnore]
        public IEnumerable<string> UserRoles
        {
            get { return CurrentUser == null ? Enumerable.Empty<string>() : CurrentUser.Roles ?? Enumerable.Empty<string>(); }
        }

        /// <summary>
        /// Reads the company file at <paramref name="path"/> and signs the user in.
        /// </summary>
        /// <exception cref="AuthenticationException">The company file has no such user, or the password is wrong.</exception>
        public static ApiCompanyFile Open(string path, string username, string password)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                throw new ArgumentException("The company file path is missing.", "path");
            }

            var companyFile = JsonConvert.DeserializeObject<ApiCompanyFile>(File.ReadAllText(path));
            if (companyFile == null)
            {
                throw new InvalidDataException(string.Format("'{0}' is not a company file.", path));
            }

            companyFile.FilePath = path;
            companyFile.CurrentUser = companyFile.FindUser(username, password);
            companyFile.IsOpen = true;
            return companyFile;
        }

        /// <summary>
        /// Writes <see cref="Records"/> back to the company file; its other contents are kept as they are.
        /// </summary>
        public void Save()
        {
            var file = JObject.Parse(File.ReadAllText(FilePath));
            file["Records"] = JObject.FromObject(Records ?? new Dictionary<string, JArray>());
            File.WriteAllText(FilePath, file.ToString());
        }

        public void Dispose()
        {
            IsOpen = false;
        }

        private CompanyFileUser FindUser(string username, string password)
        {
            var user = (Users ?? new List<CompanyFileUser>())
                .FirstOrDefault(u => string.Equals(u.Name, username, StringComparison.OrdinalIgnoreCase));

            if (string.IsNullOrEmpty(username) || user == null ||
                !string.Equals(user.Password ?? string.Empty, password ?? string.Empty, StringComparison.Ordinal))
            {
                throw new AuthenticationException("The user name or password is incorrect.");
            }

            return user;
        }
    }
}
