// Stand-in for AccountRight's adapter assembly (VALNEVIK.AccountRight.API.Adapter.dll), which ships with an AccountRight install and can't be had here.
using Autofac;
using VALNEVIK.AccountRight.API.Core.Interfaces;
using VALNEVIK.AccountRight.API.Examples;

namespace VALNEVIK.AccountRight.API.Adapter
{
    /// <summary>
    /// Registers the services the program resolves inside a version AppDomain (see DomainInitialiser and
    /// HuxleyDomainManager): opening company files, the log writer, the licence check and the repositories of the
    /// example resources (examples/).
    /// </summary>
    public class AdapterModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<CompanyFileInstantiator>().As<ICompanyFileInstantiator>().SingleInstance();
            builder.RegisterType<CompanyFilesManager>().As<ICompanyFilesManager>().SingleInstance();
            builder.RegisterType<LogWriter>().As<ILogWriter>().SingleInstance();
            builder.RegisterType<CompanyFileLicenceRepository>().As<ICompanyFileLicenceRepository<IApiCompanyFile>>().SingleInstance();

            // The repositories of the example resources; each proxy gets its own (they keep the request context).
            builder.RegisterType<InvoiceRepository>().As<IRepository2<IApiCompanyFile, Invoice, string>>();
            builder.RegisterType<CompanyRepository>().As<IReadableRepository<IApiCompanyFile, Company, string>>();
            builder.RegisterType<TaxCodeRepository>().As<IRepository<IApiCompanyFile, TaxCode, string>>();
            builder.RegisterType<CalculateDiscountsFeesRepository>()
                .As<IOperationRepository<IApiCompanyFile, CalculateDiscountsFeesRequest, CalculateDiscountsFeesResponse>>();
        }
    }
}
