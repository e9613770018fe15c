// Stand-in for the AccountRight engine's library assemblies (VALNEVIK.Huxley.*), which can't be had here: they ship only with an AccountRight install.
using VALNEVIK.Huxley.Library.Utilities.Interfaces;

namespace VALNEVIK.Huxley.Library.Utilities
{
    public class LibraryFileSystem : ILibraryFileSystem
    {
    }
}
