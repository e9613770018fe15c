/*
 * Wraps an opened registry key and reads string values from it; InstallLocation is one named value
 * read this way.
 */
using Microsoft.Win32;

namespace VALNEVIK.AccountRight.API.Core.DiscoveryHelpers
{
    public class LocalAdapterDiscoveryRegistryKey : ILocalAdapterDiscoveryRegistryKey
    {
        private readonly RegistryKey _key;

        public LocalAdapterDiscoveryRegistryKey(RegistryKey key)
        {
            _key = key;
        }

        public string InstallLocation { get { return GetValue("InstallLocation"); } }

        public string GetValue(string keyName = null)
        {
            // A null name reads the key's default value. A missing value, or one of a non-string
            // type such as a DWORD, comes back as null.
            return _key.GetValue(keyName, null) as string;
        }
    }

}
