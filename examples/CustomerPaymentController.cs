/*
 * Binds the CalculateDiscountsFees operation to POST; all request handling stays in
 * OperationController, which this class only parameterises with the request and response types.
 */
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using VALNEVIK.AccountRight.API.Core.Configuration;
using VALNEVIK.AccountRight.API.Core.Controllers.Version2;
using VALNEVIK.AccountRight.API.Core.DomainMgmt;
using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;
using VALNEVIK.AccountRight.API.Core.Utilities.Extensions;

namespace VALNEVIK.AccountRight.API.Examples
{
    /// <summary>
    /// POST /{cf}/Sale/CustomerPayment/CalculateDiscountsFees: the discount a payment of an invoice earns.
    /// </summary>
    public class CustomerPaymentController : OperationController<CalculateDiscountsFeesRequest, CalculateDiscountsFeesResponse>
    {
        /// <summary>
        /// Each dependency goes straight to the base constructor; the controller keeps no state of
        /// its own.
        /// </summary>
        public CustomerPaymentController(IApiConfiguration configuration, IApiRequestContext requestContext,
            IHuxleyDomainManager huxleyDomainManager, IApiRequestLogWriter requestLogWriter)
            : base(configuration, requestContext, huxleyDomainManager, requestLogWriter)
        {
        }

        /// <summary>
        /// The route names this operation as the action "CalculateDiscountsFees".
        /// </summary>
        [HttpPost]
        [ActionName("CalculateDiscountsFees")]
        public override Task<HttpResponseMessage> Post([FromUri] bool generateUris = true, [FromUri] bool returnBody = true)
        {
            // The override exists only to carry HttpPost and the action name; generateUris and
            // returnBody come from the query string, default to true and pass through unchanged.
            return base.Post(generateUris, returnBody);
        }
    }
}
