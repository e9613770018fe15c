namespace VALNEVIK.AccountRight.API.Core
{
    /// <summary>
    /// Opens the registry keys that describe the local AccountRight installations.
    /// </summary>
    public interface ILocalAdapterDiscoveryRegistryHelper
    {
        ILocalAdapterDiscoveryRegistryKey GetLocalMachineRegistryKey(string registryKeyPath);

        ILocalAdapterDiscoveryRegistryKey GetCurrentUserRegistryKey(string registryKeyPath);
    }
}
