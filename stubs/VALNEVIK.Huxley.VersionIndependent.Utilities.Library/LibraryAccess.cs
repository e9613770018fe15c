// Stand-in for the AccountRight engine's library assemblies (VALNEVIK.Huxley.*), which can't be had here: they ship only with an AccountRight install.
using System;
using VALNEVIK.Huxley.Library.Utilities.Interfaces;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Registry;

namespace VALNEVIK.Huxley.VersionIndependent.Utilities.Library
{
    /// <summary>
    /// Finds the company file library from the "LibraryRoot" value of the HuxleyServer registry key.
    /// </summary>
    public class LibraryAccess : ILibraryAccess
    {
        public const string LibraryRootValueName = "LibraryRoot";

        private readonly IRegistrySettingsService _registrySettingsService;

        public LibraryAccess(ILogger logger,
            IFileSystemService fileSystemService,
            IFolderSetCreator folderSetCreator,
            IRegistrySettingsService registrySettingsService,
            ILibraryUtilities libraryUtilities)
        {
            if (registrySettingsService == null)
            {
                throw new ArgumentNullException("registrySettingsService");
            }

            _registrySettingsService = registrySettingsService;
        }

        /// <summary>
        /// The library root named in the registry; null when none is set.
        /// </summary>
        public string GetLibraryRoot(bool throwOnEmpty = true)
        {
            var root = _registrySettingsService.GetHuxleyServerRegValue(LibraryRootValueName, null);
            if (string.IsNullOrWhiteSpace(root))
            {
                return null;
            }

            return root.Trim();
        }
    }
}
