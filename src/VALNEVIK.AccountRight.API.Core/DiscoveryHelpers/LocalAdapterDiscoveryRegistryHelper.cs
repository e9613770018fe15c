/*
 * Opens registry keys under the local machine or current user hive and wraps a key that is found
 * for value reads. Both public lookups share one method. That method returns null when the key is
 * absent or opening it throws, and it logs success or failure either way.
 */
using VALNEVIK.AccountRight.API.Core.Utilities.Extensions;
using Microsoft.Win32;

namespace VALNEVIK.AccountRight.API.Core.DiscoveryHelpers
{
    public class LocalAdapterDiscoveryRegistryHelper : ILocalAdapterDiscoveryRegistryHelper
    {
        private readonly INLogWrapper _logWrapper;

        public LocalAdapterDiscoveryRegistryHelper(INLogWrapper logWrapper)
        {
            _logWrapper = logWrapper;
        }

        private void LogInfo(string format, params object[] args)
        {
            _logWrapper.Info(string.Format(format, args));
        }

        public ILocalAdapterDiscoveryRegistryKey GetLocalMachineRegistryKey(string registryKeyPath)
        {
            return GetRegistryKey(registryKeyPath, Registry.LocalMachine);
        }

        public ILocalAdapterDiscoveryRegistryKey GetCurrentUserRegistryKey(string registryKeyPath)
        {
            return GetRegistryKey(registryKeyPath, Registry.CurrentUser);
        }

        private ILocalAdapterDiscoveryRegistryKey GetRegistryKey(string registryKeyPath, RegistryKey regKey)
        {
            try
            {
                // OpenSubKey with only a path opens the key read-only and returns null when the
                // key does not exist.
                RegistryKey key = regKey.OpenSubKey(registryKeyPath);

                if (key != null)
                {
                    // RegistryKey.ToString gives the key's full name, so the log shows the
                    // resolved path.
                    LogInfo("SUCCEEDED Opening Registry Key {0} => Value {1}", registryKeyPath, key.Maybe(a => a.ToString(), "null"));
                    return new LocalAdapterDiscoveryRegistryKey(key);
                }

                LogInfo("FAILED Opening Registry Key Path {0}", registryKeyPath);
                return null;
            }
            catch
            {
                // Any exception is swallowed and reported the same way as a missing key, so
                // callers cannot tell the two cases apart.
                LogInfo("FAILED Opening Registry Key Path {0}", registryKeyPath);
                return null;
            }
        }
    }

}
