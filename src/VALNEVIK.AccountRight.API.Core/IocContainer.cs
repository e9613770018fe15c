/*
 * Builds the Autofac container for the API. GetContainerBuilder registers, in this order: the core
 * controller module, API controllers from assemblies already loaded, controllers from the
 * versioned DLLs found on disk, the caller's modules, the utilities module and the internal
 * services. GetContainerLifeTimeScope then lets a callback add registrations before building.
 * Autofac treats the last registration as a service's default, so later steps override earlier
 * ones, and the callback overrides them all.
 */
#region Using Directives

using System;
using System.Linq;
using System.Reflection;
using Autofac;
using Autofac.Core;
using Autofac.Integration.WebApi;
using VALNEVIK.AccountRight.API.Core.DomainMgmt;
using VALNEVIK.AccountRight.API.Core.Interfaces;
using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;
using VALNEVIK.AccountRight.API.Core.Security;
using VALNEVIK.AccountRight.API.Core.Utilities;
using VALNEVIK.AccountRight.API.Core.Utilities.Extensions;
using NLog;

#endregion

namespace VALNEVIK.AccountRight.API.Core
{
    /// <summary>
    /// Core Container implementation based on <see cref="ContainerBuilder"/>
    /// </summary>
    public class IocContainer
    {
        /// <summary>
        /// These are file names only. Each is looked up in the base directory and its bin
        /// subfolder, and any that cannot be found is skipped.
        /// </summary>
        private static readonly string[] ControllerAssemblies = 
        {
            "VALNEVIK.AccountRight.API.Version1.Controllers.dll",
            "VALNEVIK.AccountRight.API.Version2.Controllers.dll",
            "VALNEVIK.AccountRight.API.Version3.Controllers.dll"
        };

        /// <summary>
        /// Get <see cref="ILifetimeScope"/> instance.
        /// </summary>
        /// <param name="updateBuilder">The ContainerBuilder action.</param>
        /// <param name="discoveryModules">The autofac modules.</param>
        /// <returns>
        /// <see cref="ILifetimeScope"/> instance.
        /// </returns>
        public static ILifetimeScope GetContainerLifeTimeScope(System.Action<ContainerBuilder> updateBuilder, params IModule[] discoveryModules)
        {
            var builder = GetContainerBuilder(discoveryModules);
            if (updateBuilder != null)
            {
                updateBuilder(builder);
            }

            return builder.Build();
        }

        /// <summary>
        /// Get <see cref="ContainerBuilder"/> instance.
        /// </summary>
        /// <param name="discoveryModules">The autofac modules</param>
        /// <returns>
        /// <see cref="ContainerBuilder"/> instance.
        /// </returns>
        public static ContainerBuilder GetContainerBuilder(params IModule[] discoveryModules)
        {
            var builder = new ContainerBuilder();

            builder.RegisterModule(new CoreControllerModule());

            // Only assemblies loaded at this moment are scanned; RegisterControllerAssemblies
            // loads the versioned DLLs from disk itself.
            builder.RegisterApiControllers(AppDomain.CurrentDomain.GetAssemblies());

            RegisterControllerAssemblies(builder);

            if (discoveryModules != null)
            {
                foreach (var module in discoveryModules)
                {
                    builder.RegisterModule(module);
                }
            }

            builder.RegisterModule(new UtilitiesRegistrationModule());

            RegisterInternalDependencies(builder);

            return builder;
        }

        private static void RegisterControllerAssemblies(ContainerBuilder builder)
        {
            var controllerAssemblyPaths = ControllerAssemblies.Select(GetControllerAssemblyPath);
            // The query is lazy: paths are probed and assemblies loaded by LoadFrom only when
            // ToArray runs. A missing file is filtered out rather than causing a failure.
            var existingControllerAssemblies = controllerAssemblyPaths.Where(path => System.IO.File.Exists(path)).Select(Assembly.LoadFrom);

            builder.RegisterApiControllers(existingControllerAssemblies.ToArray());
        }

        /// <summary>
        /// Get the full path of any Controllers DLL that has been built.
        /// Search for matching controllers DLL in current folder and bin folder.
        /// </summary>
        /// <returns>Path name of controllers DLL file.</returns>
        private static string GetControllerAssemblyPath(string controllerAssemblyName)
        {
            // Example: with base directory C:\Site\ the probes are C:\Site\X.dll, then
            // C:\Site\bin\X.dll. If neither exists, the bare name is returned, and the caller's
            // File.Exists checks it relative to the current working directory.
            var controllerAssemblyPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, controllerAssemblyName);
            if (System.IO.File.Exists(controllerAssemblyPath))
            {
                return controllerAssemblyPath;
            }

            var controllerAssemblyBinPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bin", controllerAssemblyName);
            if (System.IO.File.Exists(controllerAssemblyBinPath))
            {
                return controllerAssemblyBinPath;
            }

            return controllerAssemblyName;
        }

        private static void RegisterInternalDependencies(ContainerBuilder builder)
        {
            RegisterLoggers(builder);

            // Both providers are keyed by AuthenticationMethod, so a consumer resolves the one for
            // a given method by key. A fresh instance is made per API request.
            builder.RegisterType<UriAuthenticationProvider>().Keyed<IAuthenticationProvider>(AuthenticationMethod.Query).InstancePerApiRequest();
            builder.RegisterType<BasicAuthenticationProvider>().Keyed<IAuthenticationProvider>(AuthenticationMethod.Basic).InstancePerApiRequest();

            // One domain manager is shared for the container's lifetime. PdfConverter below gets
            // Autofac's default of a new instance per dependency.
            builder.RegisterType<HuxleyDomainManager>().As<IHuxleyDomainManager>().SingleInstance();

            builder.RegisterType<PdfConverter>().As<IPdfConverter>();
        }

        private static void RegisterLoggers(ContainerBuilder builder)
        {
            // NLog's GetLogger with a logger type creates the logger as that type, which is why
            // the cast holds.
            var logger = (NLogWrapper)LogManager.GetLogger("NLogWrapper", typeof(NLogWrapper));
            builder.RegisterInstance(logger).As<INLogWrapper>();
            // The two SingleInstance registrations are separate, so ITraceWriter and
            // IServiceLogWriter resolve to two different HuxleyLogger singletons.
            builder.RegisterType<HuxleyLogger>().As<System.Web.Http.Tracing.ITraceWriter>().UsingConstructor(typeof(INLogWrapper)).SingleInstance();
            builder.RegisterType<HuxleyLogger>().As<IServiceLogWriter>().UsingConstructor(typeof(INLogWrapper)).SingleInstance();

            builder.Register(c => c.Resolve<IApiRequestContextFactory>().CreateRequestContext()).As<IApiRequestContext>().InstancePerApiRequest();

            // Without UsingConstructor, Autofac picks the HuxleyLogger constructor with the most
            // parameters it can resolve, and makes a new logger per request.
            builder.RegisterType<HuxleyLogger>().As<IApiRequestLogWriter>().InstancePerApiRequest();
        }
    }
}
