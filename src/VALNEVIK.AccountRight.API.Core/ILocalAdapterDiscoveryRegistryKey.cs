/*
 * A registry key that exposes an install location and reads a value by name.
 */
namespace VALNEVIK.AccountRight.API.Core
{
    public interface ILocalAdapterDiscoveryRegistryKey
    {
        string InstallLocation { get; }

        string GetValue(string keyName = null);
    }
}
