// Stand-in for the AccountRight engine's library assemblies (VALNEVIK.Huxley.*), which can't be had here: they ship only with an AccountRight install.
using System.IO;
using VALNEVIK.Huxley.Library.Utilities.Interfaces;

namespace VALNEVIK.Huxley.Library.Utilities
{
    public class FileSystemService : IFileSystemService
    {
        public void CreateFolder(DirectoryInfo folder)
        {
            folder.Create();
        }
    }
}
