using VALNEVIK.AccountRight.API.Core.Configuration;
using VALNEVIK.AccountRight.API.Core.Controllers.Version1;
using VALNEVIK.AccountRight.API.Core.DomainMgmt;
using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;

namespace VALNEVIK.AccountRight.API.Examples
{
    /// <summary>
    /// /{cf}/TaxCode/{id}: the Version1 resource of tax codes, with OData $filter, $orderby, $top and $skip.
    /// </summary>
    public class TaxCodeController : MutableBaseController<TaxCode>
    {
        public TaxCodeController(IApiConfiguration configuration, IApiRequestContext requestContext,
            IHuxleyDomainManager huxleyDomainManager)
            : base(configuration, requestContext, huxleyDomainManager)
        {
        }
    }
}
