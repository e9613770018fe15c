/*
 * Supplies environment values from System.Environment for the container's IEnvironment
 * registration. The metadata cache base is the current user's roaming application data folder, and
 * the processor count is passed straight through.
 */
using System;
using VALNEVIK.Huxley.Library.Utilities.FileSystem;
using Environment = System.Environment;
using IEnvironment = VALNEVIK.Huxley.Library.Utilities.FileSystem.IEnvironment;

namespace VALNEVIK.AccountRight.API.Core.DiscoveryModules
{
    public class LocalEnvironmentAdapter : IEnvironment
    {
        public string GetMetadataCacheBaseFolder()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        }

        public int ProcessorCount { get { return Environment.ProcessorCount; } }
    }
}
