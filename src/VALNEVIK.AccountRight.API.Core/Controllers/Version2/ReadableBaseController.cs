/*
 * Base Web API controller for read-only version 2 endpoints, handling GET by id and GET for a
 * paged collection. Each action authorises and reads the requested format on the calling thread.
 * It then runs the proxy call on a task inside a stopwatch profile that logs to RequestLogWriter.
 * The proxy is created lazily through the domain manager on first use, and only when the request
 * names a company file. Without one, any access fails with a validation error that shows the
 * expected URL shape.
 */
namespace VALNEVIK.AccountRight.API.Core.Controllers.Version2
{
    using System;
    using System.Runtime.Serialization;
    using System.Threading.Tasks;
    using System.Web.Http;

    using VALNEVIK.AccountRight.API.Core.Base;
    using VALNEVIK.AccountRight.API.Core.Configuration;
    using VALNEVIK.AccountRight.API.Core.Domain;
    using VALNEVIK.AccountRight.API.Core.DomainMgmt;
    using VALNEVIK.AccountRight.API.Core.Interfaces;
    using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;
    using VALNEVIK.AccountRight.API.Core.Utilities.Diagnostics;
    using VALNEVIK.AccountRight.API.Core.Utilities.Extensions;

    using ValidationException = Base.ValidationException;

    public class ReadableBaseController<TEntity, TProxy> : BaseController, ISerializable, IReadableBaseController
        where TEntity : class, IEntityUid, IUriEntity where TProxy : class, IReadableControllerProxy
    {
        protected readonly IApiConfiguration ApiConfiguration;

        /// <summary>
        /// Evaluated at most once, and a null result for a missing company file id is cached as
        /// well.
        /// </summary>
        private readonly Lazy<IReadableControllerProxy> _readableProxy;

        private bool _disposed;

        public IApiRequestLogWriter RequestLogWriter { get; set; }

        protected IReadableControllerProxy ReadableProxy
        {
            get
            {
                // After disposal a null proxy is returned instead of throwing, so Dispose can read
                // this property without raising the company-file error.
                if (!_disposed && _readableProxy.Value == null)
                {
                    // With a HomeName of "api", the reported path reads "/api/<company-file-id>/".
                    throw new ValidationException(
                        new[]
                        {
                            new ValidationResult(
                                ValidationErrorCodes.CompanyFileIdInvalid,
                                string.Format(
                                    "/{0}/<company-file-id>/",
                                    ApiConfiguration.HomeName),
                                Severity.Error)
                        });
                }

                return _readableProxy.Value;
            }
        }

        [ExcludeFromCoverage("Null Implementation")]
        protected ReadableBaseController(SerializationInfo info, StreamingContext context)
        {
        }

        [ExcludeFromCoverage("Null Implementation")]
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
        }

        public ReadableBaseController(
            IApiConfiguration configuration,
            IApiRequestContext requestContext,
            IHuxleyDomainManager huxleyDomainManager,
            IApiRequestLogWriter requestLogWriter)
        {
            RequestLogWriter = requestLogWriter;

            ApiConfiguration = configuration;

            _readableProxy =
                new Lazy<IReadableControllerProxy>(
                    () =>
                    {
                        // Guid.Empty means no company file id was supplied, and returning null
                        // leaves the error to the ReadableProxy getter.
                        if (requestContext.CompanyFileId == Guid.Empty)
                        {
                            return null;
                        }

                        return (IReadableControllerProxy)huxleyDomainManager.Controller2ProxyAndUnwrap<TProxy, TEntity>(requestContext);
                    });
        }

        [HttpGet]
        public virtual Task<System.Net.Http.HttpResponseMessage> Get(
            [FromUri]string id,
            [FromUri]bool generateUris = true)
        {
            // Authorisation and id checks run before the task starts, so their exceptions are
            // thrown from the action itself rather than from the returned task.
            Authorise("GET");
            ValidateIdentifier(id);

            var requestedFormat = RequestedEntityFormat();
            return
                Task.Factory.StartNew(
                    () =>
                    {
                        using (new StopwatchProfiling(RequestLogWriter, "ReadableBaseController::Get({0}, {1})".AsFormatString(typeof(TEntity).Name, id)))
                        {
                            DateTime? lastModified;
                            var content = ReadableProxy.Get(Request.RequestUri, id, generateUris, requestedFormat, out lastModified);
                            return CreateResponseMessage(content, GetMediaType(requestedFormat), lastModified);
                        }
                    });
        }

        protected static void ValidateIdentifier(string id)
        {
            Guid identifier;
            // Guid.TryParse also rejects null and empty strings. For example, id "abc" fails with
            // "'abc' is not a valid identifier".
            if (!Guid.TryParse(id, out identifier))
            {
                throw new ValidationException(new[] { new ValidationResult(ValidationErrorCodes.InvalidIdentifier, string.Empty, Severity.Error, "'{0}' is not a valid identifier".AsFormatString(id)) });
            }
        }

        /// <summary>
        /// Overridable paging limits passed to ApplyPaging, allowing 400 items per page by default
        /// and 1000 at most.
        /// </summary>
        protected virtual int DefaultPageSize
        {
            get { return 400; }
        }

        protected virtual int MaxPageSize
        {
            get { return 1000; }
        }

        public virtual Task<System.Net.Http.HttpResponseMessage> Get([FromUri]bool generateUris = true)
        {
            Authorise("GET");

            var requestedFormat = RequestedEntityFormat();
            return
                Task.Factory.StartNew(
                    () =>
                    {
                        using (new StopwatchProfiling(RequestLogWriter, "ReadableBaseController::Get({0})".AsFormatString(typeof(TEntity).Name)))
                        {
                            // Read before ApplyPaging is called, so the value reflects the request
                            // as it was received.
                            var isPagedRequest = Request.IsPagedRequest();
                            Request.ApplyPaging(DefaultPageSize, MaxPageSize);

                            var content = GetEntities(Request.RequestUri, isPagedRequest, generateUris, requestedFormat);
                            return CreateResponseMessage(content, GetMediaType(requestedFormat));
                        }
                    });
        }

        /// <summary>
        /// Hook that lets subclasses change how a collection is fetched; by default it calls the
        /// proxy's GetRange.
        /// </summary>
        protected virtual string GetEntities(Uri uri, bool isPaged, bool generateUris, EntityFormat entityFormat)
        {
            return ReadableProxy.GetRange(uri, isPaged, generateUris, entityFormat);
        }

        protected override void Dispose(bool disposing)
        {
            // Repeated calls do nothing once disposal has run.
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                // The flag is set before ReadableProxy is read, so the getter does not throw the
                // missing-company-file error during disposal. For a proxy that is not IDisposable,
                // the as-cast yields null.
                _disposed = true;
                (ReadableProxy as IDisposable).Do(p => p.Dispose());
            }
        }
    }
}
