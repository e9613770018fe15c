// Stand-in for the AccountRight engine's library assemblies (VALNEVIK.Huxley.*), which can't be had here: they ship only with an AccountRight install.
namespace VALNEVIK.Huxley.Library.Utilities.FileSystem
{
    /// <summary>
    /// The machine facts the library services depend on.
    /// </summary>
    public interface IEnvironment
    {
    }
}
