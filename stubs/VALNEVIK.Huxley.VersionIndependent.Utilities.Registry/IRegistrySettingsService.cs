// Stand-in for the AccountRight engine's library assemblies (VALNEVIK.Huxley.*), which can't be had here: they ship only with an AccountRight install.
namespace VALNEVIK.Huxley.VersionIndependent.Utilities.Registry
{
    /// <summary>
    /// Reads the values under the HuxleyServer registry key.
    /// </summary>
    public interface IRegistrySettingsService
    {
        string GetHuxleyServerRegValue(string name, string defaultData, string version = null);
    }
}
