/*
 * Lists the user's company files with their URIs, and for one file lists the resources allowed by
 * its product version, its country and the request's API version. Every lookup is scoped to the
 * request context's MyDotUserId, and every file URI comes from GetCompanyFileUri.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using VALNEVIK.AccountRight.API.Core.Interfaces;
using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;
using VALNEVIK.AccountRight.API.Core.Utilities.Extensions;

namespace VALNEVIK.AccountRight.API.Core.Controllers.Version0
{
    /// <summary>
    /// The company files of the library (route DefaultApi) and the resources available in one of them
    /// (route CompanyFileResources).
    /// </summary>
    public class CompanyFilesController : ApiController
    {
        private const string CompanyFileRouteName = "CompanyFileResources";

        private readonly ICompanyFileRepository _companyFileRepository;
        private readonly IApiRequestContext _requestContext;

        public CompanyFilesController(ICompanyFileRepository companyFileRepository, IApiRequestContext requestContext)
        {
            _companyFileRepository = companyFileRepository;
            _requestContext = requestContext;
        }

        public IEnumerable<CompanyFileEntity> Get()
        {
            // ToList materialises the files, so setting Uri changes the very objects returned
            // rather than a re-enumerated sequence.
            var companyFiles = _companyFileRepository.GetCompanyFiles(_requestContext.MyDotUserId).ToList();
            foreach (var companyFile in companyFiles)
            {
                companyFile.Uri = GetCompanyFileUri(companyFile);
            }

            return companyFiles;
        }

        public IEnumerable<CompanyFileResource> Get(Guid companyFileId)
        {
            var companyFile = _companyFileRepository.GetCompanyFileById(companyFileId, _requestContext.MyDotUserId);
            // A null from the repository becomes a not-found error instead of an empty list.
            if (companyFile == null)
            {
                throw new ResourceNotFoundException(ResourceNotFoundErrorCode.CompanyFileNotFound);
            }

            // The trailing '/' is trimmed because each ResourcePath is appended directly:
            // "{file}/" and "/Sale/Invoice" give "{file}/Sale/Invoice".
            var companyFileUri = GetCompanyFileUri(companyFile).AbsoluteUri.TrimEnd('/');
            // A request without an API version is treated as version 1.
            var apiVersion = Request.GetApiVersion() ?? 1;

            // ProductVersion must parse as a System.Version such as "1.2", or the Version
            // constructor throws; Name falls back to the path without its slashes.
            return VersionMapController
                .ResourceAvailabilitiesCheck(apiVersion, new Version(companyFile.ProductVersion), companyFile.Country)
                .Where(resource => resource.ShowInCompanyFileResourceList)
                .Select(resource => new CompanyFileResource
                {
                    Name = resource.Resource ?? resource.ResourcePath.Trim('/'),
                    Uri = new Uri(companyFileUri + resource.ResourcePath)
                })
                .ToList();
        }

        private Uri GetCompanyFileUri(CompanyFileEntity companyFile)
        {
            return new Uri(Url.RewriteUrlLink(_requestContext, CompanyFileRouteName,
                new { companyFileId = companyFile.Id }, companyFile.DataCentreLocationCode));
        }
    }
}
