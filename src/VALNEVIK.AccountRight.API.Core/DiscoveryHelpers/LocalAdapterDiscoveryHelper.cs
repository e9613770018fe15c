/*
 * Finds installed adapter DLLs for a product version token by collecting candidate install folders
 * from the registry and searching them. Folders come from two places: the default value of a
 * per-version application key, with local machine preferred over current user, and the
 * InstallLocation of the uninstall entries for the token's two installer GUIDs. The union of these
 * folders is searched recursively for adapter DLL names. Only files whose name appears in the
 * token's supported-module list are kept. All registry access goes through the injected registry
 * helper, and each step logs through the injected log wrapper.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using VALNEVIK.AccountRight.API.Core.Interfaces;
using VALNEVIK.AccountRight.API.Core.Utilities.Extensions;
using NLog;

namespace VALNEVIK.AccountRight.API.Core.DiscoveryHelpers
{
    public class LocalAdapterDiscoveryHelper : IDiscoveryHelper
    {
        private readonly INLogWrapper _nLogWrapper;
        private readonly ILocalAdapterDiscoveryRegistryHelper _registryHelper;

        public LocalAdapterDiscoveryHelper(INLogWrapper nLogWrapper, ILocalAdapterDiscoveryRegistryHelper registryHelper)
        {
            _nLogWrapper = nLogWrapper;
            _registryHelper = registryHelper;
        }

        /// <summary>
        /// Returns null for every token, so no separate configuration path is offered.
        /// </summary>
        public string ConfigurationFilePath(HuxleyDomainToken token)
        {
            //config file in same folder as exes
            return null;
        }

        /// <summary>
        /// A token is valid only when discovery finds at least one whitelisted adapter. Each call
        /// reruns the full registry and file search, and any exception that search logs is rethrown
        /// to this caller too.
        /// </summary>
        public bool IsValid(HuxleyDomainToken token)
        {
            return GetInstalledAdapterAssembliesPaths(token).Any();
        }

        public virtual string[] GetInstalledAdapterAssembliesPaths(HuxleyDomainToken huxleyProductVersion)
        {
            // ToArray inside the try forces every lazy step to run here, so exceptions from them
            // reach the catch blocks below instead of surfacing later at the caller. The lazy
            // steps are GUID iteration, registry reads and file enumeration.
            try
            {
                //Get the installation folder listed in registry (Note: No Network Installation Folder for AccountRightAPI)
                //Apparently only necessary for retrocompatibility with 32bit AR installs.
                IEnumerable<string> networkInstallationFolderPaths =
                    GetGuidsForHuxleyVersion(huxleyProductVersion)
                    .Select(GetNetworkInstallationFolderForVersion);

                IEnumerable<string> applicationRegistryPathsToInstallationFolders =
                    GetApplicationInstallationFolderForVersion(huxleyProductVersion);

                // Union drops duplicate folders, so an install listed by both the application key
                // and an uninstall entry is searched once. Repeated null entries also collapse to
                // one, which the folder search then skips.
                IEnumerable<string> unionOfInstallationFolderPaths =
                    applicationRegistryPathsToInstallationFolders
                    .Union(networkInstallationFolderPaths);

                //Get all the assemblies in these folders
                IEnumerable<FileInfo> adapterAssemblies = unionOfInstallationFolderPaths //Get installation folders for the version see function above
                     .SelectMany(GetAdapterPathsFromInstallationFolder) //Get any adapters from within these folders
                     .Where(f => huxleyProductVersion.GetSupportedModules().Any(a => a == f.Name)) //Only load whitelisted 
                     .ToArray();

                // A whitelisted DLL present in several subfolders gives one path per copy, since
                // nothing removes duplicates after the folder union. The whitelist check compares
                // the bare file name with ==, so its case must match exactly.
                return adapterAssemblies
                    .Select(f => f.FullName)
                    .ToArray();
            }
            catch (ReflectionTypeLoadException ex)
            {
                LogException(LogLevel.Error, ex.Message, ex);
                // A type-load failure carries its underlying causes in LoaderExceptions. Each one
                // is logged between separator lines before the original exception is rethrown.
                foreach (var loadedException in ex.LoaderExceptions)
                {
                    LogError("*********************************************************************************************************");
                    LogException(LogLevel.Error, loadedException.Message, loadedException);
                    LogError("*********************************************************************************************************");
                }
                throw;
            }
            catch (Exception ex)
            {
                LogException(LogLevel.Error, ex.Message, ex);
                throw;
            }
        }

        /// <summary>
        /// Returns null for every token; no private bin path is supplied.
        /// </summary>
        public string PrivateBinPath(HuxleyDomainToken token)
        {
            return null;
        }

        private void LogInfo(string format, params object[] args)
        {
            _nLogWrapper.Info(string.Format(format, args));
        }

        private void LogError(string format, params object[] args)
        {
            _nLogWrapper.Error(string.Format(format, args));
        }

        private void LogException(LogLevel level, string message, Exception ex)
        {
            _nLogWrapper.LogException(level, message, ex);
        }

        /// <summary>
        /// Get the installer guids for the specific version
        /// </summary>
        /// <param name="versionSpecifier"></param>
        /// <returns></returns>
        private IEnumerable<Guid> GetGuidsForHuxleyVersion(HuxleyDomainToken versionSpecifier)
        {
            //Get the Guid of the installer for the extension
            Tuple<Guid, Guid> installerIds = versionSpecifier.InstallerProductGuids();
            // As an iterator this runs only when enumerated, so InstallerProductGuids is called
            // and logged during the search itself. Exactly two GUIDs are produced, Item1 first.
            LogInfo("Yielding {0} for version {1}", installerIds.Item1, versionSpecifier);
            yield return installerIds.Item1;
            LogInfo("Yielding {0} for version {1}", installerIds.Item2, versionSpecifier);
            yield return installerIds.Item2;
        }

        /// <summary>
        /// The native uninstall path is tried first, and the Wow6432Node path only when that gives
        /// null. The tripled braces in the format leave literal braces around the GUID, giving a
        /// path ending in ...\Uninstall\{guid}.
        /// </summary>
        public string GetUninstallRegistryKey(Guid versionGuid)
        {
            return
                GetUninstallRegistryKey(
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{{{0}}}",
                    versionGuid) ??
                GetUninstallRegistryKey(
                    "SOFTWARE\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{{{0}}}",
                    versionGuid);
        }

        /// <summary>
        /// Reads the InstallLocation value of the key at the formatted path through the registry
        /// helper. A value that is absent or not a string gives null.
        /// </summary>
        private string GetUninstallRegistryKey(string registryKeyPath, Guid versionGuid)
        {
            string uninstallRegistryKeyPath = string.Format(registryKeyPath, versionGuid);
            return _registryHelper.GetLocalMachineRegistryKey(uninstallRegistryKeyPath)
                .Maybe(a => a.InstallLocation);
        }

        /// <summary>
        /// Get the installation folder using the guid to query the registry for the version
        /// </summary>
        /// <param name="versionGuid"></param>
        /// <returns></returns>
        private string GetNetworkInstallationFolderForVersion(Guid versionGuid)
        {
            var key = GetUninstallRegistryKey(versionGuid);

            // A null result is returned as is and stays in the folder list; the folder search
            // later skips it.
            if (key == null)
            {
                LogInfo("Install Path for Guid {0} was {1}", versionGuid, "null");
                return null;
            }

            LogInfo("Install Path for Guid {0} was {1}", versionGuid, key);
            return key;
        }

        /// <summary>
        /// Find all the different possible application registry paths
        /// </summary>
        /// <param name="versionSpecifier"></param>
        /// <returns></returns>
        private IEnumerable<string> GetApplicationInstallationFolderForVersion(HuxleyDomainToken versionSpecifier)
        {
            //Attempt to look for the install folders wherever they may be defined
            string clientRegistryKey =
                string.Format("Software\\VALNEVIK\\AccountRight Client\\{0}", versionSpecifier.GetVersionStringByToken());

            // Exactly one folder is yielded per token: the default value of the client key named
            // by the token's version string. It may be null when neither hive has that value.
            yield return GetApplicationInstallLocation(clientRegistryKey);
        }

        /// <summary>
        /// Both hives are read on every call and both lookups are logged. The local machine value
        /// wins, and the current user value is used only when that one is null.
        /// </summary>
        private string GetApplicationInstallLocation(string registryPath)
        {
            var lmi = _registryHelper.GetLocalMachineRegistryKey(registryPath)
                .Maybe(a => a.GetValue());

            string cui = _registryHelper.GetCurrentUserRegistryKey(registryPath)
                .Maybe(a => a.GetValue());

            return lmi ?? cui;
        }


        /// <summary>
        /// Searches an install folder for versioned adapters
        /// </summary>
        /// <param name="installationFolderPath"></param>
        /// <returns></returns>
        private IEnumerable<FileInfo> GetAdapterPathsFromInstallationFolder(string installationFolderPath)
        {
            // Null, empty or missing folders yield nothing instead of throwing, so unresolved
            // registry entries pass through the union without stopping the search.
            if (string.IsNullOrEmpty(installationFolderPath) || !Directory.Exists(installationFolderPath))
            {
                yield break;
            }

            LogInfo("Searching {0} ...", installationFolderPath);

            var installationFolder = new DirectoryInfo(installationFolderPath);
            // Both patterns search every subfolder, with versioned adapters listed first.
            // Enumeration is lazy, so files are found and logged only as the caller consumes them.
            IEnumerable<FileInfo> fileQuery =
                installationFolder.EnumerateFiles("VALNEVIK.AccountRight.API.Adapter.Version*.dll",
                    SearchOption.AllDirectories)
                    .Concat(
                        installationFolder.EnumerateFiles("VALNEVIK.AccountRight.API.Adapter.dll",
                            SearchOption.AllDirectories));

            foreach (var dll in fileQuery)
            {
                LogInfo("\tFound dll {0}", dll);
                yield return dll;
            }

            // Logged only after the caller has enumerated every file in this folder.
            LogInfo("... done!");
        }
    }
}
