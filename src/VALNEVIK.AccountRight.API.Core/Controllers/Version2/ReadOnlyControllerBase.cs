/*
 * Provides an abstract base for read-only Web API controllers. The constructor obtains a readable
 * proxy for the entity type from the domain manager. The single GET action authorises the request,
 * resolves the response format, then on a task asks the proxy for the entity and wraps the
 * serialized result with its media type and version stamp. Subclasses choose the id through
 * DefaultId and the proxy type through the second type argument.
 */
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using VALNEVIK.AccountRight.API.Core.Configuration;
using VALNEVIK.AccountRight.API.Core.Domain;
using VALNEVIK.AccountRight.API.Core.DomainMgmt;
using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;
using VALNEVIK.AccountRight.API.Core.Utilities.Diagnostics;
using VALNEVIK.AccountRight.API.Core.Utilities.Extensions;

namespace VALNEVIK.AccountRight.API.Core.Controllers.Version2
{
    public abstract class ReadOnlyControllerBase<TApiEntity, TControllerProxy> : BaseController
        where TApiEntity : class, IEntityUid, IUriEntity
        where TControllerProxy : ReadableControllerProxy<TApiEntity>
    {
        protected IApiRequestLogWriter RequestLogWriter;

        /// <summary>
        /// Typed as the interface, so Get and Dispose work with any proxy type the subclass
        /// chooses.
        /// </summary>
        protected IReadableControllerProxy ReadableProxy;

        private bool _disposed;
        
        /// <summary>
        /// Null unless overridden, so Get calls the proxy without an id; override to supply a fixed
        /// one.
        /// </summary>
        protected virtual string DefaultId() => null;

        protected ReadOnlyControllerBase(IApiConfiguration configuration, IApiRequestContext requestContext,
            IHuxleyDomainManager huxleyDomainManager, IApiRequestLogWriter requestLogWriter)
        {
            RequestLogWriter = requestLogWriter;

            // The explicit cast throws InvalidCastException if the unwrapped proxy does not
            // implement IReadableControllerProxy.
            ReadableProxy = (IReadableControllerProxy)huxleyDomainManager.Controller2ProxyAndUnwrap<TControllerProxy, TApiEntity>(requestContext);
        }

        // GET: api/{version}/<controller>
        [HttpGet]
        public virtual Task<HttpResponseMessage> Get([FromUri] bool generateUris = true)
        {
            // Authorisation and format resolution run synchronously, before any task is queued.
            Authorise(HttpMethod.Get.Method);

            var requestedFormat = RequestedEntityFormat();
            
            return Task.Factory.StartNew(() =>
            {
                using (new StopwatchProfiling(RequestLogWriter, $"ReadOnlyControllerBase::Get({typeof(TApiEntity).Name})"))
                {
                    // The proxy hands back a version stamp through the out parameter alongside the
                    // serialized body, and both go into the response.
                    var result = ReadableProxy.Get(Request.RequestUri, DefaultId(), generateUris, requestedFormat, out var versionStamp);

                    return CreateResponseMessage(result, GetMediaType(requestedFormat), versionStamp);
                }
            });
        }

        protected override void Dispose(bool disposing)
        {
            if (_disposed) return;

            if (disposing)
            {
                // The flag is set only on the disposing path, so a call with disposing false
                // leaves it unset and a later disposing call still releases the proxy.
                _disposed = true;
                ReadableProxy?.Dispose();
            }
        }
    }

    /// <summary>
    /// Shorthand for controllers that use the default ReadableControllerProxy for their entity
    /// type.
    /// </summary>
    public abstract class ReadOnlyControllerBase<TApiEntity> : ReadOnlyControllerBase<TApiEntity, ReadableControllerProxy<TApiEntity>>
        where TApiEntity : class, IEntityUid, IUriEntity
    {
        protected ReadOnlyControllerBase(IApiConfiguration configuration, IApiRequestContext requestContext, IHuxleyDomainManager huxleyDomainManager,
            IApiRequestLogWriter requestLogWriter)
            : base(configuration, requestContext, huxleyDomainManager, requestLogWriter)
        {
        }
    }
}
