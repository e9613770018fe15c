/*
 * Given a product version token, finds the configuration file, the private bin path and the
 * installed adapter assemblies, and reports whether the token is valid.
 */
using VALNEVIK.AccountRight.API.Core.Interfaces;

namespace VALNEVIK.AccountRight.API.Core
{
    public interface IDiscoveryHelper
    {
        string ConfigurationFilePath(HuxleyDomainToken token);

        bool IsValid(HuxleyDomainToken token);

        string[] GetInstalledAdapterAssembliesPaths(HuxleyDomainToken token);

        string PrivateBinPath(HuxleyDomainToken token);
    }
}
