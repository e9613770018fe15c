/*
 * Adds PDF document retrieval to the mutable entity controllers. GetDocument authorises a GET and
 * validates the identifier, then on a background task asks the proxy for an XPS document of the
 * entity and converts it to PDF bytes through the injected converter. The one-parameter subclass
 * fixes the proxy type to DocumentMutableControllerProxy<TEntity>, which is the type GetDocument
 * casts to.
 */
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
    public class DocumentMutableBaseController<TEntity, TProxy> : MutableBaseController<TEntity, TProxy>
        where TEntity : class, IUriEntity, IEntityUid
        where TProxy : class, IDocumentMutableControllerProxy
    {
        #region constructor
        [ExcludeFromCoverage("Null Implementation")]
        protected DocumentMutableBaseController(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public DocumentMutableBaseController(
            IApiConfiguration configuration,
            IApiRequestContext requestContext,
            IHuxleyDomainManager huxleyDomainManager,
            IApiRequestLogWriter requestLogWriter,
            IPdfConverter pdfConverter)
            : base(configuration, requestContext, huxleyDomainManager, requestLogWriter)
        {
            _pdfConverter = pdfConverter;
        }
        #endregion

        #region methods

        [NonAction, HttpGetDocument]
        public Task<byte[]> GetDocument(string id)
        {
            // Authorisation and identifier checks run on the calling thread before the task is
            // created, so their exceptions come straight out of the call instead of faulting the
            // returned task.
            Authorise("GET");

            ValidateIdentifier(id);

            var task = Task.Factory.StartNew(() =>
            {
                // The cast requires MutableProxy to be a DocumentMutableControllerProxy<TEntity>;
                // any other proxy type throws InvalidCastException inside the task, which faults
                // it.
                var xpsDocument = ((DocumentMutableControllerProxy<TEntity>)MutableProxy).GetDocument(id, Request.RequestUri);

                // Only the conversion is locked, not the proxy fetch, so several requests can
                // fetch their XPS documents at once while their conversions run one at a time.
                lock (_lockObject)
                {
                    return _pdfConverter.ConvertXpsToPdf(xpsDocument);
                }
            });

            return task;
        }
        #endregion

        #region fields

        /// <summary>
        /// A static field of a generic class exists once per closed type, so conversions are
        /// serialised only among controllers with the same TEntity and TProxy arguments.
        /// </summary>
        private static object _lockObject = new object();
        private readonly IPdfConverter _pdfConverter;
        #endregion

        #region properties
        protected IPdfConverter PdfConverter { get { return _pdfConverter; } }
        #endregion
    }

    public class DocumentMutableBaseController<TEntity> : DocumentMutableBaseController<TEntity, DocumentMutableControllerProxy<TEntity>>
        where TEntity : class, IUriEntity, IEntityUid
    {
        #region constructor
        [ExcludeFromCoverage("Null Implementation")]
        protected DocumentMutableBaseController(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public DocumentMutableBaseController(
            IApiConfiguration configuration,
            IApiRequestContext requestContext,
            IHuxleyDomainManager huxleyDomainManager,
            IApiRequestLogWriter requestLogWriter,
            IPdfConverter pdfConverter)
            : base(configuration, requestContext, huxleyDomainManager, requestLogWriter, pdfConverter)
        {
        }
        #endregion

    }
}
