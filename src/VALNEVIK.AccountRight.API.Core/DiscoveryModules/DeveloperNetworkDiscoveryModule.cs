/*
 * Swaps the development helpers into the network discovery setup. It registers the local registry
 * helper and the developer discovery helper behind their interfaces, adds the library location
 * monitor, and pins every request context to development network mode.
 */
using Autofac;
using VALNEVIK.AccountRight.API.Core.DiscoveryHelpers;
using VALNEVIK.AccountRight.API.Core.Hosting;
using VALNEVIK.AccountRight.API.Core.Library;

namespace VALNEVIK.AccountRight.API.Core.DiscoveryModules
{
    public class DeveloperNetworkDiscoveryModule : NetworkDiscoveryModule
    {
        protected override void RegisterDiscoveryHelper(ContainerBuilder builder)
        {
            builder.RegisterType<LocalAdapterDiscoveryRegistryHelper>()
                .As<ILocalAdapterDiscoveryRegistryHelper>();

            builder.RegisterType<DeveloperAdapterDiscoveryHelper>()
                .As<IDiscoveryHelper>();

            builder.RegisterType<LibraryLocationMonitor>()
                .As<ILibraryLocationMonitor>();

            // One factory instance is shared, so every request context it creates reports
            // DevelopmentNetworkMode.
            builder.RegisterInstance(new ApiRequestContextFactory(InstallationContext.DevelopmentNetworkMode)).As<IApiRequestContextFactory>().SingleInstance();
        }
    }
}
