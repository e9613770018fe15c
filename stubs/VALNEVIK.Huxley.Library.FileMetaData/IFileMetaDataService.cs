// Stand-in for the AccountRight engine's library assemblies (VALNEVIK.Huxley.*), which can't be had here: they ship only with an AccountRight install.
namespace VALNEVIK.Huxley.Library.FileMetaData
{
    /// <summary>
    /// Reads the metadata stored in company files.
    /// </summary>
    public interface IFileMetaDataService
    {
    }
}
