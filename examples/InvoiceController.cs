using VALNEVIK.AccountRight.API.Core;
using VALNEVIK.AccountRight.API.Core.Configuration;
using VALNEVIK.AccountRight.API.Core.Controllers.Version2;
using VALNEVIK.AccountRight.API.Core.DomainMgmt;
using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;
using VALNEVIK.AccountRight.API.Core.Utilities.Extensions;

namespace VALNEVIK.AccountRight.API.Examples
{
    /// <summary>
    /// /{cf}/Sale/Invoice/{id}: list, get, post, put and delete invoices, and print one as a PDF
    /// (Accept: application/pdf or ?format=pdf).
    /// </summary>
    public class InvoiceController : DocumentMutableBaseController<Invoice>
    {
        public InvoiceController(IApiConfiguration configuration, IApiRequestContext requestContext,
            IHuxleyDomainManager huxleyDomainManager, IApiRequestLogWriter requestLogWriter, IPdfConverter pdfConverter)
            : base(configuration, requestContext, huxleyDomainManager, requestLogWriter, pdfConverter)
        {
        }
    }
}
