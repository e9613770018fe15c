// Stand-in for AccountRight's adapter assembly (VALNEVIK.AccountRight.API.Adapter.dll), which ships with an AccountRight install and can't be had here.
using System.Collections.Generic;
using System.IO;
using System.Web.Http.OData.Query;
using VALNEVIK.AccountRight.API.Core.Interfaces;
using VALNEVIK.AccountRight.API.Examples;

namespace VALNEVIK.AccountRight.API.Adapter
{
    /// <summary>
    /// The company of a company file, read from the file itself; there is one, whatever the id.
    /// </summary>
    public class CompanyRepository : IReadableRepository<IApiCompanyFile, Company, string>
    {
        public Company Get(IApiCompanyFile companyFile, string id)
        {
            var file = (ApiCompanyFile)companyFile;
            return new Company
            {
                UID = file.Id,
                Name = file.Name,
                ProductVersion = file.ProductVersion,
                LastModified = File.GetLastWriteTimeUtc(file.FilePath)
            };
        }

        public IEnumerable<Company> GetRange(IApiCompanyFile companyFile, ODataQueryOptions<Company> options)
        {
            return new[] { Get(companyFile, null) };
        }

        public IEnumerable<Company> GetRange(IApiCompanyFile companyFile, int top, int? skip, IDictionary<string, string> queryParameters)
        {
            return new[] { Get(companyFile, null) };
        }

        public IEnumerable<Company> GetRange(IApiCompanyFile companyFile, IDictionary<string, string> queryParameters, bool restrictUnscoped, bool userWantsOnlyUnscoped)
        {
            return new[] { Get(companyFile, null) };
        }
    }
}
