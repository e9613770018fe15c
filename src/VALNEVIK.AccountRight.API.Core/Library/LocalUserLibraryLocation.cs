/*
 * Uses VALNEVIK\My AccountRight Files under the shared public Documents folder when that path
 * exists. Otherwise it returns the same path under the user's Documents folder, without checking
 * that it exists. The path is recomputed on every read.
 */
using System;
using System.IO;

namespace VALNEVIK.AccountRight.API.Core.Library
{
    public class LocalUserLibraryLocation : ILocalUserLibraryLocation
    {
        public string Location
        {
            get
            {
                var rootFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);
                string rootPath = AppendFolder(rootFolder);
                if (Directory.Exists(rootPath))
                {
                    return rootPath;
                }
                rootFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                return AppendFolder(rootFolder);
            }
        }

        private static string AppendFolder(string rootFolder)
        {
            return Path.Combine(rootFolder, @"VALNEVIK", @"My AccountRight Files");
        }
    }
}
