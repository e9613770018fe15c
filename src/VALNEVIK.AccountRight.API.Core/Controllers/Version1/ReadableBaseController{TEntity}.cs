/*
 * Fixes the proxy type to ReadableControllerProxy<TEntity>, so a read-only version 1 controller
 * only has to name its entity type.
 */
namespace VALNEVIK.AccountRight.API.Core.Controllers.Version1
{
    using System.Runtime.Serialization;

    using VALNEVIK.AccountRight.API.Core.Configuration;
    using VALNEVIK.AccountRight.API.Core.Domain;
    using VALNEVIK.AccountRight.API.Core.DomainMgmt;
    using VALNEVIK.AccountRight.API.Core.Interfaces;
    using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;

    public abstract class ReadableBaseController<TEntity> : ReadableBaseController<TEntity, ReadableControllerProxy<TEntity>>
        where TEntity : class, IEntity<string>, IUriEntity
    {
        /// <summary>
        /// Serialization constructor that restores nothing beyond what the base restores.
        /// </summary>
        [ExcludeFromCoverage("Null Implementation")]
        protected ReadableBaseController(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Configuration, request context and domain manager are handed to the base unchanged.
        /// </summary>
        protected ReadableBaseController(
            IApiConfiguration configuration,
            IApiRequestContext requestContext,
            IHuxleyDomainManager huxleyDomainManager)
            : base(configuration, requestContext, huxleyDomainManager)
        {
        }
    }
}
