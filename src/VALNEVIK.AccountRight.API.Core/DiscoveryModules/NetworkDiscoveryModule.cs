/*
 * Extends local discovery with a library service whose path comes from application configuration,
 * and a company file repository backed by that service.
 */
using System.Configuration;
using Autofac;
using VALNEVIK.AccountRight.API.CompanyFileManager;
using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;
using VALNEVIK.Huxley.Library.API;

namespace VALNEVIK.AccountRight.API.Core.DiscoveryModules
{
    public class NetworkDiscoveryModule : LocalDiscoveryModule
    {
        private const string NetworkLibraryPathKey = "NetworkLibraryPath";

        protected override void Load(ContainerBuilder builder)
        {
            // The base registrations run first. If the base also registers these services, the
            // ones below take effect, because Autofac resolves the last registration.
            base.Load(builder);

            // The lambda runs on first resolve, so the setting is read then. With the key missing,
            // a null path is passed.
            builder.Register(c => new LibraryService(ConfigurationManager.AppSettings[NetworkLibraryPathKey])).As<ILibraryService>().SingleInstance();
            builder.RegisterType<CompanyFileRepositoryLibraryService>().As<ICompanyFileRepository>();
        }
    }
}
