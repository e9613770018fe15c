// Stand-in for Autofac.Integration.WebApi (Autofac.WebApi2), which can't be had here: the package registry here does not serve it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http.Dependencies;

namespace Autofac.Integration.WebApi
{
    /// <summary>
    /// Web API dependency scope over an Autofac lifetime scope. Unregistered services give null (or no services),
    /// as Web API expects; <see cref="IComponentContext"/> and <see cref="ILifetimeScope"/> give the scope itself.
    /// </summary>
    public class AutofacWebApiDependencyScope : IDependencyScope
    {
        private ILifetimeScope _lifetimeScope;

        public AutofacWebApiDependencyScope(ILifetimeScope lifetimeScope)
        {
            if (lifetimeScope == null)
            {
                throw new ArgumentNullException("lifetimeScope");
            }

            _lifetimeScope = lifetimeScope;
        }

        public object GetService(Type serviceType)
        {
            return _lifetimeScope.ResolveOptional(serviceType);
        }

        public IEnumerable<object> GetServices(Type serviceType)
        {
            var collectionType = typeof(IEnumerable<>).MakeGenericType(serviceType);
            return ((IEnumerable<object>)_lifetimeScope.Resolve(collectionType)).ToList();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && _lifetimeScope != null)
            {
                _lifetimeScope.Dispose();
                _lifetimeScope = null;
            }
        }
    }
}
