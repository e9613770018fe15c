/*
 * Fixes the proxy type of the readable controller to ReadableControllerProxy for the entity, so
 * subclasses name only the entity type and pass their dependencies through.
 */
using System.Runtime.Serialization;
using VALNEVIK.AccountRight.API.Core.Base;
using VALNEVIK.AccountRight.API.Core.Configuration;
using VALNEVIK.AccountRight.API.Core.Domain;
using VALNEVIK.AccountRight.API.Core.DomainMgmt;
using VALNEVIK.AccountRight.API.Core.Interfaces;
using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;
using VALNEVIK.AccountRight.API.Core.Utilities.Extensions;

namespace VALNEVIK.AccountRight.API.Core.Controllers.Version2
{
    public class ReadableBaseController<TEntity> : ReadableBaseController<TEntity, ReadableControllerProxy<TEntity>>
        where TEntity : class, IEntityUid, IUriEntity
    {
        /// <summary>
        /// Serialization constructor; it forwards the info and context to the base and sets no
        /// state of its own.
        /// </summary>
        [ExcludeFromCoverage("Null Implementation")]
        protected ReadableBaseController(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Passes configuration, request context, domain manager and log writer straight to the
        /// base, with no extra setup.
        /// </summary>
        public ReadableBaseController(IApiConfiguration configuration, IApiRequestContext requestContext, IHuxleyDomainManager huxleyDomainManager,
            IApiRequestLogWriter requestLogWriter)
            : base(configuration, requestContext, huxleyDomainManager, requestLogWriter)
        {
        }
    }
}
