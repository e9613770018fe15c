// Stand-in for AccountRight's adapter assembly (VALNEVIK.AccountRight.API.Adapter.dll), which ships with an AccountRight install and can't be had here.
using Autofac;
using VALNEVIK.AccountRight.API.Core.Interfaces;

namespace VALNEVIK.AccountRight.API.Adapter
{
    /// <summary>
    /// Registers the services the program resolves inside a version AppDomain (see DomainInitialiser and
    /// HuxleyDomainManager): opening company files, the log writer and the licence check.
    /// </summary>
    public class AdapterModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<CompanyFileInstantiator>().As<ICompanyFileInstantiator>().SingleInstance();
            builder.RegisterType<CompanyFilesManager>().As<ICompanyFilesManager>().SingleInstance();
            builder.RegisterType<LogWriter>().As<ILogWriter>().SingleInstance();
            builder.RegisterType<CompanyFileLicenceRepository>().As<ICompanyFileLicenceRepository<IApiCompanyFile>>().SingleInstance();
        }
    }
}
