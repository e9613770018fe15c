// Stand-in for the AccountRight engine's library assemblies (VALNEVIK.Huxley.*), which can't be had here: they ship only with an AccountRight install.
namespace VALNEVIK.Huxley.Library.Utilities.Interfaces
{
    /// <summary>
    /// File access within the library folder.
    /// </summary>
    public interface ILibraryFileSystem
    {
    }
}
