using VALNEVIK.AccountRight.API.Core.Domain;
using VALNEVIK.AccountRight.API.Core.Interfaces;
using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;

namespace VALNEVIK.AccountRight.API.Core.DomainMgmt
{
    /// <summary>
    /// Creates the proxies that serve a request inside the AppDomain of the company file's product version.
    /// </summary>
    public interface IHuxleyDomainManager
    {
        /// <summary>
        /// Creates the Version 1 proxy of an entity; the result is a remoting proxy of <typeparamref name="TProxy"/>.
        /// </summary>
        object ControllerProxyAndUnwrap<TProxy, TEntity>(IApiRequestContext requestContext)
            where TProxy : class, IControllerProxy
            where TEntity : IEntity<string>;

        /// <summary>
        /// Creates the Version 2 proxy of an entity; the result is a remoting proxy of <typeparamref name="TProxy"/>.
        /// </summary>
        object Controller2ProxyAndUnwrap<TProxy, TEntity>(IApiRequestContext requestContext)
            where TProxy : class, IControllerProxy
            where TEntity : IEntityUid;

        /// <summary>
        /// Creates the proxy of an operation; the result is a remoting proxy of <typeparamref name="TOperationProxy"/>.
        /// </summary>
        object OperationProxyAndUnwrap<TOperationProxy, TRequest, TResponse>(IApiRequestContext requestContext)
            where TOperationProxy : IControllerProxy
            where TRequest : class
            where TResponse : class;

        ICompanyFileAuthentication GetCompanyFileAuthentication(IApiRequestContext context);

        ICompanyFileLicenceProxy GetCompanyFileLicenceProxy(IApiRequestContext context);
    }
}
