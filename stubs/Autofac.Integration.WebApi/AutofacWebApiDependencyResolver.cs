// Stand-in for Autofac.Integration.WebApi (Autofac.WebApi2), which can't be had here: the package registry here does not serve it.
using System;
using System.Collections.Generic;
using System.Web.Http.Dependencies;

namespace Autofac.Integration.WebApi
{
    /// <summary>
    /// Web API dependency resolver over an Autofac container. Each request gets its own child lifetime scope,
    /// tagged <see cref="ApiRequestTag"/>, in which per-request components live and which is disposed with the request.
    /// </summary>
    public class AutofacWebApiDependencyResolver : IDependencyResolver
    {
        public const string ApiRequestTag = "AutofacWebRequest";

        private readonly ILifetimeScope _container;
        private readonly AutofacWebApiDependencyScope _rootScope;

        public AutofacWebApiDependencyResolver(ILifetimeScope container)
        {
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }

            _container = container;
            // Autofac's resolver disposes this root scope, and with it the container, on Dispose;
            // this stub never does.
            _rootScope = new AutofacWebApiDependencyScope(container);
        }

        public IDependencyScope BeginScope()
        {
            return new AutofacWebApiDependencyScope(_container.BeginLifetimeScope(ApiRequestTag));
        }

        public object GetService(Type serviceType)
        {
            return _rootScope.GetService(serviceType);
        }

        public IEnumerable<object> GetServices(Type serviceType)
        {
            return _rootScope.GetServices(serviceType);
        }

        /// <summary>
        /// The container belongs to whoever built it: it is not disposed here.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
