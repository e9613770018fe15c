/*
 * Finds the adapter assemblies to load for a product version when running from a build output
 * folder rather than an installation. It overrides only the assembly path lookup and passes the
 * log wrapper and registry helper through to the base helper.
 */
using System;
using System.IO;
using System.Linq;
using VALNEVIK.AccountRight.API.Core.Interfaces;

namespace VALNEVIK.AccountRight.API.Core.DiscoveryHelpers
{
    public class DeveloperAdapterDiscoveryHelper : LocalAdapterDiscoveryHelper
    {
        private const string AdapterAssembliesPattern = "VALNEVIK.AccountRight.API.Adapter*.dll";

        public DeveloperAdapterDiscoveryHelper(INLogWrapper nLogWrapper, ILocalAdapterDiscoveryRegistryHelper registryHelper)
            : base(nLogWrapper, registryHelper)
        {
        }

        /// <summary>
        /// The search covers only the application's base directory, not its subfolders. A file is
        /// kept only when its short name exactly equals a module name returned for the version; the
        /// comparison is ordinal and case-sensitive. With no match, the result is an empty array,
        /// not null.
        /// </summary>
        public override string[] GetInstalledAdapterAssembliesPaths(HuxleyDomainToken huxleyProductVersion)
        {
            var buildFolder = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);

            return buildFolder.EnumerateFiles(AdapterAssembliesPattern, SearchOption.TopDirectoryOnly)
                .Where(f => huxleyProductVersion.GetSupportedModules().Any(a => a == f.Name))
                .Select(f => f.FullName)
                .ToArray();
        }
    }
}
