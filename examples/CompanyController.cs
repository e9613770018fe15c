using VALNEVIK.AccountRight.API.Core.Configuration;
using VALNEVIK.AccountRight.API.Core.Controllers;
using VALNEVIK.AccountRight.API.Core.Controllers.Version2;
using VALNEVIK.AccountRight.API.Core.DomainMgmt;
using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;
using VALNEVIK.AccountRight.API.Core.Utilities.Extensions;

namespace VALNEVIK.AccountRight.API.Examples
{
    /// <summary>
    /// /{cf}/Company/: the company of the file, read-only; the claims policy of the "Company" resource decides who
    /// may read it.
    /// </summary>
    [AuthoriseResource("Company")]
    public class CompanyController : ReadOnlyControllerBase<Company>
    {
        public CompanyController(IApiConfiguration configuration, IApiRequestContext requestContext,
            IHuxleyDomainManager huxleyDomainManager, IApiRequestLogWriter requestLogWriter)
            : base(configuration, requestContext, huxleyDomainManager, requestLogWriter)
        {
        }
    }
}
