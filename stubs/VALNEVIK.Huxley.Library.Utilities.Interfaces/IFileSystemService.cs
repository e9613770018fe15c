// Stand-in for the AccountRight engine's library assemblies (VALNEVIK.Huxley.*), which can't be had here: they ship only with an AccountRight install.
using System.IO;

namespace VALNEVIK.Huxley.Library.Utilities.Interfaces
{
    /// <summary>
    /// File system operations of the library services.
    /// </summary>
    public interface IFileSystemService
    {
        void CreateFolder(DirectoryInfo folder);
    }
}
