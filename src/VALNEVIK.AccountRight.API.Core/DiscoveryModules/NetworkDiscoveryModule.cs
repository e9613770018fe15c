using System.Configuration;
using Autofac;
using VALNEVIK.AccountRight.API.CompanyFileManager;
using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;
using VALNEVIK.AccountRight.API.Core.Library;
using VALNEVIK.Huxley.Library.API;

namespace VALNEVIK.AccountRight.API.Core.DiscoveryModules
{
    /// <summary>
    /// Registrations of an API installed beside an AccountRight Server: those of a local installation, with the
    /// company files served by the library service over the folder of the "NetworkLibraryPath" setting.
    /// </summary>
    public class NetworkDiscoveryModule : LocalDiscoveryModule
    {
        private const string NetworkLibraryPathKey = "NetworkLibraryPath";

        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);

            builder.Register(c => new LibraryService(ConfigurationManager.AppSettings[NetworkLibraryPathKey])).As<ILibraryService>().SingleInstance();
            builder.RegisterType<CompanyFileRepositoryLibraryService>().As<ICompanyFileRepository>();
        }
    }
}
