// Stand-in for the AccountRight engine's library assemblies (VALNEVIK.Huxley.*), which can't be had here: they ship only with an AccountRight install.
namespace VALNEVIK.Huxley.Library.API
{
    /// <summary>
    /// Compliance region of a company file.
    /// </summary>
    public enum CountryCode
    {
        Unknown = 0,
        AU = 1,
        NZ = 2
    }
}
