// Stand-in for the AccountRight engine's library assemblies (VALNEVIK.Huxley.*), which can't be had here: they ship only with an AccountRight install.
namespace VALNEVIK.Huxley.Library.Utilities.Interfaces
{
    /// <summary>
    /// Gives the root folder of the company file library.
    /// </summary>
    public interface ILibraryAccess
    {
        string GetLibraryRoot(bool throwOnEmpty = true);
    }
}
