/*
 * Opens registry keys under the local machine or current user hives by path.
 */
namespace VALNEVIK.AccountRight.API.Core
{
    public interface ILocalAdapterDiscoveryRegistryHelper
    {
        ILocalAdapterDiscoveryRegistryKey GetLocalMachineRegistryKey(string registryKeyPath);

        ILocalAdapterDiscoveryRegistryKey GetCurrentUserRegistryKey(string registryKeyPath);
    }
}
