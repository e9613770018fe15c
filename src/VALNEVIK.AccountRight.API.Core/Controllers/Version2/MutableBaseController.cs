/*
 * Adds create, update and delete endpoints on top of the readable controller. Post and Put
 * authorise and read the request body as a string. They pass it through a profiled SaveOrUpdate
 * overload that builds an OperationContext. The private SaveOrUpdate then hands the body to the
 * mutable proxy and turns its serialized result into a response carrying a Location header. Delete
 * calls the proxy on a background task. MutableProxy is the base class's readable proxy viewed
 * through IMutableControllerProxy.
 */
using System;
using System.Net.Http;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Web.Http;
using VALNEVIK.AccountRight.API.Core.Configuration;
using VALNEVIK.AccountRight.API.Core.DomainMgmt;
using VALNEVIK.AccountRight.API.Core.Domain;
using VALNEVIK.AccountRight.API.Core.Interfaces;
using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;
using VALNEVIK.AccountRight.API.Core.Utilities.Diagnostics;
using VALNEVIK.AccountRight.API.Core.Utilities.Extensions;

namespace VALNEVIK.AccountRight.API.Core.Controllers.Version2
{
    public class MutableBaseController<TEntity, TProxy> : ReadableBaseController<TEntity, TProxy>, IMutableBaseController
        where TEntity : class, IUriEntity, IEntityUid
        where TProxy : class, IMutableControllerProxy
    {
        #region constructor
        [ExcludeFromCoverage("Null Implementation")]
        protected MutableBaseController(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public MutableBaseController(
            IApiConfiguration configuration,
            IApiRequestContext requestContext,
            IHuxleyDomainManager huxleyDomainManager,
            IApiRequestLogWriter requestLogWriter)
            : base(configuration, requestContext, huxleyDomainManager, requestLogWriter)
        {
        }
        #endregion

        #region properties
        protected IMutableControllerProxy MutableProxy
        {
            // The as cast gives null when the readable proxy does not implement
            // IMutableControllerProxy, and every mutating method here dereferences it.
            get { return ReadableProxy as IMutableControllerProxy; }
        }
        #endregion

        #region methods
        private HttpResponseMessage SaveOrUpdate(string instance, OperationContext operationContext, bool returnBody, bool generateUris)
        {
            var entityFormat = GetContentType();

            bool isCreated;

            Uri location;
            // The proxy reports through out parameters whether a new entity was created and where
            // it lives; both feed the response built below.
            var serializedEntity = MutableProxy.SaveOrUpdate(Request.RequestUri, instance, generateUris, entityFormat, operationContext, out isCreated, out location);

            var response = CreateResponseMessage(serializedEntity, GetMediaType(entityFormat), null, isCreated, returnBody);

            // Set after the response is built so the proxy-supplied URI becomes the Location
            // header; a null location leaves no Location header.
            response.Headers.Location = location;

            return response;
        }

        [HttpPost]
        public virtual async Task<HttpResponseMessage> Post([FromUri] bool warningsAsErrors = false, [FromUri] bool returnBody = false, [FromUri] bool generateUris = true)
        {
            Authorise("POST");
            // The body is read only after Authorise succeeds, so a rejected request never consumes
            // the content.
            var instance = await Request.Content.ReadAsStringAsync();
            return SaveOrUpdate(null, warningsAsErrors, returnBody, generateUris, instance, "POST");
        }

        [HttpPut]
        public virtual async Task<HttpResponseMessage> Put(string id, [FromUri] bool warningsAsErrors = false, [FromUri] bool returnBody = false, [FromUri] bool generateUris = true)
        {
            Authorise("PUT");

            ValidateIdentifier(id);
            var instance = await Request.Content.ReadAsStringAsync();
            return SaveOrUpdate(id, warningsAsErrors, returnBody, generateUris, instance, "PUT");
        }

        private HttpResponseMessage SaveOrUpdate(string id, bool warningsAsErrors, bool returnBody, bool generateUris, string instance, string operation)
        {
            // The label names the verb and entity type, for example
            // MutableBaseController::SaveOrUpdate(PUT:Customer). The timing covers the proxy call
            // and response building but not the body read.
            using (new StopwatchProfiling(RequestLogWriter, string.Format("MutableBaseController::SaveOrUpdate({0}:{1})", operation, typeof(TEntity).Name)))
            {
                // POST passes a null id, giving OperationContext.Id = null. PUT passes its route
                // id, which new Guid parses and which throws FormatException for text that is not
                // a GUID.
                return SaveOrUpdate(instance, new OperationContext { WarningsAsErrors = warningsAsErrors, HttpMethod = operation, Id = id == null ? default(Guid?) : new Guid(id) }, returnBody, generateUris);
            }
        }

        [HttpDelete]
        public virtual Task<HttpResponseMessage> Delete(string id, [FromUri] bool warningsAsErrors = false)
        {
            Authorise("DELETE");

            ValidateIdentifier(id);

            var task = Task.Factory.StartNew(() =>
            {
                // Unlike SaveOrUpdate, Delete hands the id to the proxy as a string and sets no
                // HttpMethod or Id on the OperationContext.
                MutableProxy.Delete(id, new OperationContext { WarningsAsErrors = warningsAsErrors });

                // A 200 with no body is returned whenever the proxy call completes; any exception
                // it throws faults the returned task instead.
                return new HttpResponseMessage(System.Net.HttpStatusCode.OK);
            });

            return task;
        }
        #endregion
    }

    /// <summary>
    /// Provides a VALNEVIK.AccountRight.API.Core.Controllers.Version2.MutableControllerProxy`1 service through a REST based Web API controller
    /// </summary>
    /// <typeparam name="TEntity">The entity type to manage</typeparam>
    public class MutableBaseController<TEntity> : MutableBaseController<TEntity, MutableControllerProxy<TEntity>>
        where TEntity : class, IUriEntity, IEntityUid
    {
        [ExcludeFromCoverage("Null Implementation")]
        protected MutableBaseController(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public MutableBaseController(IApiConfiguration configuration, IApiRequestContext requestContext, IHuxleyDomainManager huxleyDomainManager, IApiRequestLogWriter requestLogWriter)
            : base(configuration, requestContext, huxleyDomainManager, requestLogWriter)
        {
        }
    }
}
