using VALNEVIK.AccountRight.API.Core.Interfaces;

namespace VALNEVIK.AccountRight.API.Core
{
    /// <summary>
    /// Finds the AccountRight installation that serves a product version and how to set up its AppDomain.
    /// </summary>
    public interface IDiscoveryHelper
    {
        string ConfigurationFilePath(HuxleyDomainToken token);

        bool IsValid(HuxleyDomainToken token);

        string[] GetInstalledAdapterAssembliesPaths(HuxleyDomainToken token);

        string PrivateBinPath(HuxleyDomainToken token);
    }
}
