using System.Runtime.Serialization;
using VALNEVIK.AccountRight.API.Core.Configuration;
using VALNEVIK.AccountRight.API.Core.DomainMgmt;
using VALNEVIK.AccountRight.API.Core.Domain;
using VALNEVIK.AccountRight.API.Core.Interfaces;
using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;
using VALNEVIK.AccountRight.API.Core.Utilities.Extensions;
namespace VALNEVIK.AccountRight.API.Core.Controllers.Version2
{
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
