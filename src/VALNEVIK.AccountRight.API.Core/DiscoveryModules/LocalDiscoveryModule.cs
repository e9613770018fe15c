/*
 * Registers into an Autofac container the services used when the API runs as a local console. Load
 * calls RegisterAssemblies, which first calls the virtual RegisterDiscoveryHelper. It then
 * registers configuration, company file, file system, metadata and library services. The developer
 * subclass overrides only that first step, swapping in a different discovery helper and a debug
 * installation context. Every other registration stays the same.
 */
using Autofac;
using VALNEVIK.AccountRight.API.Core.Configuration;
using VALNEVIK.AccountRight.API.Core.DiscoveryHelpers;
using VALNEVIK.AccountRight.API.Core.Hosting;
using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;
using VALNEVIK.AccountRight.API.Core.Library;
using VALNEVIK.AccountRight.API.Core.Utilities.Auditor;
using VALNEVIK.AccountRight.API.Core.Utilities.Cache;
using VALNEVIK.AccountRight.API.CompanyFileManager;
using VALNEVIK.Huxley.Library.FileMetaData;
using VALNEVIK.Huxley.Library.MetadataCache.Modules;
using VALNEVIK.Huxley.Library.Utilities;
using VALNEVIK.Huxley.Library.Utilities.FileSystem;
using VALNEVIK.Huxley.Library.Utilities.Interfaces;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Library;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Registry;
using IEnvironment = VALNEVIK.Huxley.Library.Utilities.FileSystem.IEnvironment;

namespace VALNEVIK.AccountRight.API.Core.DiscoveryModules
{
    public class LocalDiscoveryModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            RegisterAssemblies(builder);
        }

        /// <summary>
        /// An override replaces this whole method, so it must itself register the registry helper,
        /// the library location monitor and the request context factory, as the developer module
        /// does.
        /// </summary>
        protected virtual void RegisterDiscoveryHelper(ContainerBuilder builder)
        {
            builder.RegisterType<LocalAdapterDiscoveryRegistryHelper>()
                .As<ILocalAdapterDiscoveryRegistryHelper>();

            builder.RegisterType<LocalAdapterDiscoveryHelper>()
                .As<IDiscoveryHelper>();

            builder.RegisterType<LibraryLocationMonitor>()
                .As<ILibraryLocationMonitor>();

            // The factory is created once when the module loads, and that same instance is handed
            // to every resolve.
            builder.RegisterInstance(new ApiRequestContextFactory(InstallationContext.LocalStandaloneConsole)).As<IApiRequestContextFactory>().SingleInstance();
        }

        private void RegisterAssemblies(ContainerBuilder builder)
        {
            RegisterDiscoveryHelper(builder);

            builder.RegisterType<LocalApiConfiguration>().As<IApiConfiguration>();
            builder.RegisterType<NullAuditorStrategy>().As<IAuditor>();

            // Registered as a single instance, so one repository is shared for the container's
            // lifetime.
            builder.RegisterType<CompanyFileRepositoryLocal>().As<ICompanyFileRepository>().SingleInstance();
            // GetInstance is called once at registration time, and the container hands out that
            // one cache object.
            builder.RegisterInstance(Cache<CompanyFileConnectionContext>.GetInstance()).As<ICache<CompanyFileConnectionContext>>();
            builder.RegisterType<NullLogWriter>().As<ILogger>();
            builder.RegisterType<DirectoryServicesService>().As<IDirectoryServicesService>();

            //Common Services
            builder.RegisterType<FileSystemService>().As<IFileSystemService>();
            builder.RegisterType<FolderSetCreator>().As<IFolderSetCreator>();
            // Registered as a single instance. Types here registered without SingleInstance get a
            // new object per resolve, which is Autofac's default.
            builder.RegisterType<LocalEnvironmentAdapter>().As<IEnvironment>().SingleInstance();
            builder.RegisterType<LibraryFileSystem>().As<ILibraryFileSystem>();
            
            // Pulls in the registrations declared by MetadataCacheModule.
            builder.RegisterModule<MetadataCacheModule>();
            builder.RegisterType<FileMetaDataService>().As<IFileMetaDataService>();
            builder.RegisterType<FileMetaDataProviderFactory>().As<IFileMetaDataProviderFactory>();
            builder.RegisterType<FileVersionProvider>().As<IFileVersionProvider>();
            builder.RegisterType<NonAdminRegistrySettingsService>().As<IRegistrySettingsService>();
            builder.RegisterType<LibraryUtilities>().As<ILibraryUtilities>();
            builder.RegisterType<NonAdminLibraryAccess>().As<ILibraryAccess>();
            builder.RegisterType<LocalUserLibraryLocation>().As<ILocalUserLibraryLocation>();
        }
    }

    /// <summary>
    /// Internal, since it has no access modifier. It reuses every base registration and changes
    /// only the discovery helper and the installation context.
    /// </summary>
    class DeveloperLocalDiscoveryModule : LocalDiscoveryModule
    {
        protected override void RegisterDiscoveryHelper(ContainerBuilder builder)
        {
            builder.RegisterType<LocalAdapterDiscoveryRegistryHelper>()
                .As<ILocalAdapterDiscoveryRegistryHelper>();

            builder.RegisterType<DeveloperAdapterDiscoveryHelper>()
                .As<IDiscoveryHelper>();

            builder.RegisterType<LibraryLocationMonitor>()
            .As<ILibraryLocationMonitor>();

            // LocalDebugConsole in place of LocalStandaloneConsole is the only change to the
            // request context.
            builder.RegisterInstance(new ApiRequestContextFactory(InstallationContext.LocalDebugConsole)).As<IApiRequestContextFactory>().SingleInstance();
        }
    }
}
