/*
 * Exposes an entity only as a document: it inherits GetDocument unchanged and overrides Get, Put,
 * Post and Delete so that each one rejects the request with HTTP 406 Not Acceptable.
 */
using System.Net;
using System.Net.Http;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Web.Http;
using VALNEVIK.AccountRight.API.Core.Configuration;
using VALNEVIK.AccountRight.API.Core.Domain;
using VALNEVIK.AccountRight.API.Core.DomainMgmt;
using VALNEVIK.AccountRight.API.Core.Interfaces;
using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;
using VALNEVIK.AccountRight.API.Core.Utilities.Extensions;

namespace VALNEVIK.AccountRight.API.Core.Controllers.Version2
{
    public class DocumentOnlyController<TEntity> : DocumentMutableBaseController<TEntity>
        where TEntity : class, IUriEntity, IEntityUid
    {
        #region constructor

        [ExcludeFromCoverage("Null Implementation")]
        protected DocumentOnlyController(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public DocumentOnlyController(
            IApiConfiguration configuration,
            IApiRequestContext requestContext,
            IHuxleyDomainManager huxleyDomainManager,
            IApiRequestLogWriter requestLogWriter,
            IPdfConverter pdfConverter)
            : base(configuration, requestContext, huxleyDomainManager, requestLogWriter, pdfConverter)
        {
        }
        #endregion

        #region methods

        [HttpGet]
        public override Task<HttpResponseMessage> Get(string id, bool generateUris = true)
        {
            // The exception is thrown synchronously rather than returned in a faulted task, and
            // Web API turns an HttpResponseException into a response with its status code. No
            // authorisation or identifier check runs before the rejection.
            throw new HttpResponseException(HttpStatusCode.NotAcceptable);
        }

        [HttpPut]
        public override Task<HttpResponseMessage> Put(string id, bool warningsAsErrors = false, bool returnBody = false, bool generateUris = true)
        {
            // The request body is never read and the flags are ignored, so updates are refused
            // whatever is sent.
            throw new HttpResponseException(HttpStatusCode.NotAcceptable);
        }

        [HttpPost]
        public override Task<HttpResponseMessage> Post(bool warningsAsErrors = false, bool returnBody = false, bool generateUris = true)
        {
            // Creation through POST is blocked in the same way, before any content is read.
            throw new HttpResponseException(HttpStatusCode.NotAcceptable);
        }

        [HttpDelete]
        public override Task<HttpResponseMessage> Delete(string id, bool warningsAsErrors = false)
        {
            // Deletion is refused too, so these entities cannot be removed through this
            // controller.
            throw new HttpResponseException(HttpStatusCode.NotAcceptable);
        }
        #endregion
    }
}
