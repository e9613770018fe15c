// Stand-in for Autofac.Integration.WebApi (Autofac.WebApi2), which can't be had here: the package registry here does not serve it.
using System;
using System.Linq;
using System.Reflection;
using System.Web.Http.Controllers;
using Autofac.Builder;
using Autofac.Features.Scanning;

namespace Autofac.Integration.WebApi
{
    /// <summary>
    /// Registration helpers for Web API controllers and per-request components.
    /// </summary>
    public static class RegistrationExtensions
    {
        /// <summary>
        /// Registers every concrete <see cref="IHttpController"/> of the assemblies whose name ends with
        /// "Controller", as itself, one instance per request.
        /// </summary>
        public static IRegistrationBuilder<object, ScanningActivatorData, DynamicRegistrationStyle> RegisterApiControllers(
            this ContainerBuilder builder, params Assembly[] controllerAssemblies)
        {
            if (builder == null)
            {
                throw new ArgumentNullException("builder");
            }

            var controllerTypes = (controllerAssemblies ?? new Assembly[0])
                .Where(a => a != null && !a.IsDynamic)
                .Distinct()
                .SelectMany(GetLoadableTypes)
                .Where(t => typeof(IHttpController).IsAssignableFrom(t)
                            && t.IsClass
                            && !t.IsAbstract
                            && t.Name.EndsWith("Controller", StringComparison.Ordinal))
                .ToArray();

            // Autofac's RegisterApiControllers keeps its default of a new controller per resolve;
            // this stub makes controllers one per request instead.
            return builder.RegisterTypes(controllerTypes)
                .InstancePerApiRequest();
        }

        /// <summary>
        /// The types of the assembly that can be loaded; types whose dependencies are missing are left out.
        /// </summary>
        private static Type[] GetLoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                return ex.Types.Where(t => t != null).ToArray();
            }
        }

        /// <summary>
        /// One instance per request: shared within the lifetime scope that
        /// <see cref="AutofacWebApiDependencyResolver"/> opens for each request (tagged
        /// <see cref="AutofacWebApiDependencyResolver.ApiRequestTag"/>).
        /// </summary>
        public static IRegistrationBuilder<TLimit, TActivatorData, TStyle> InstancePerApiRequest<TLimit, TActivatorData, TStyle>(
            this IRegistrationBuilder<TLimit, TActivatorData, TStyle> registration)
        {
            if (registration == null)
            {
                throw new ArgumentNullException("registration");
            }

            return registration.InstancePerMatchingLifetimeScope(AutofacWebApiDependencyResolver.ApiRequestTag);
        }
    }
}
