using VALNEVIK.AccountRight.API.Core.Domain;
using VALNEVIK.AccountRight.API.Core.Interfaces;
using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;

namespace VALNEVIK.AccountRight.API.Core.DomainMgmt
{
    /// <summary>
    /// Hands out objects that are created for a request context, including controller and operation
    /// proxies and company file authentication and licence access. The two controller methods
    /// differ in the entity they accept: entities with string ids or entities identified by a Guid
    /// UID.
    /// </summary>
    public interface IHuxleyDomainManager
    {
        /// <summary>
        /// Returns object, so the caller must cast the result to the proxy type it needs.
        /// </summary>
        object ControllerProxyAndUnwrap<TProxy, TEntity>(IApiRequestContext requestContext)
            where TProxy : class, IControllerProxy
            where TEntity : IEntity<string>;

        object Controller2ProxyAndUnwrap<TProxy, TEntity>(IApiRequestContext requestContext)
            where TProxy : class, IControllerProxy
            where TEntity : IEntityUid;

        object OperationProxyAndUnwrap<TOperationProxy, TRequest, TResponse>(IApiRequestContext requestContext)
            where TOperationProxy : IControllerProxy
            where TRequest : class
            where TResponse : class;

        ICompanyFileAuthentication GetCompanyFileAuthentication(IApiRequestContext context);

        ICompanyFileLicenceProxy GetCompanyFileLicenceProxy(IApiRequestContext context);
    }
}
