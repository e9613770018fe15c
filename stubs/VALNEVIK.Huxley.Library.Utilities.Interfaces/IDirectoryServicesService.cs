// Stand-in for the AccountRight engine's library assemblies (VALNEVIK.Huxley.*), which can't be had here: they ship only with an AccountRight install.
namespace VALNEVIK.Huxley.Library.Utilities.Interfaces
{
    /// <summary>
    /// Directory (user and group) look-ups of the library services.
    /// </summary>
    public interface IDirectoryServicesService
    {
    }
}
