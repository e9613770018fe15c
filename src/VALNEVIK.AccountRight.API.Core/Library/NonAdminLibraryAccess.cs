/*
 * Library access whose root lookup falls back to a per-user folder when the root from the base
 * LibraryAccess is missing or not visible to the current user. It creates that folder when needed
 * and caches the answer for the life of the instance.
 */
using System.IO;
using VALNEVIK.Huxley.Library.Utilities;
using VALNEVIK.Huxley.Library.Utilities.Interfaces;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Library;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Registry;

namespace VALNEVIK.AccountRight.API.Core.Library
{
    public class NonAdminLibraryAccess : LibraryAccess, ILibraryAccess
    {
        private readonly IFileSystemService _fileSystemService;
        private readonly ILocalUserLibraryLocation _localUserLibraryLocation;

        /// <summary>
        /// Null until the first GetLibraryRoot call, and non-null after it.
        /// </summary>
        private string _rootFolder;

        public NonAdminLibraryAccess(ILogger logger, 
            IFileSystemService fileSystemService, 
            IFolderSetCreator folderSetCreator,
            IRegistrySettingsService registrySettingsService,
            ILocalUserLibraryLocation localUserLibraryLocation,
            ILibraryUtilities libraryUtilities) 
            : base(logger, fileSystemService, folderSetCreator, registrySettingsService, libraryUtilities)
        {
            _fileSystemService = fileSystemService;
            _localUserLibraryLocation = localUserLibraryLocation;
        }

        /// <summary>
        /// Hides the base method with new: a call through a LibraryAccess reference reaches the
        /// base version. Because the class re-lists ILibraryAccess, a matching interface member
        /// maps to this method instead. The base is called with throwOnEmpty false, and a null
        /// result takes the fallback below.
        /// </summary>
        public new string GetLibraryRoot(bool throwOnEmpty = true)
        {
            if (_rootFolder != null)
            {
                return _rootFolder;
            }

            var actualLibraryRoot = base.GetLibraryRoot(false);
            _rootFolder = actualLibraryRoot;
            // if this is a server machine, it may be possible for the root location to exist, but not be visible/accessible to the specific user, so we need to 
            // test it here using Directory.Exists again
            if (actualLibraryRoot == null || !Directory.Exists(actualLibraryRoot))
            {
                var backupLibraryRoot = _localUserLibraryLocation.Location;
                if (!Directory.Exists(backupLibraryRoot))
                {
                    // The folder is created only when absent; the path is then cached without
                    // being checked again.
                    _fileSystemService.CreateFolder(new DirectoryInfo(backupLibraryRoot));
                }

                _rootFolder = backupLibraryRoot;
            }
            return _rootFolder;
        }

       
    }
}
