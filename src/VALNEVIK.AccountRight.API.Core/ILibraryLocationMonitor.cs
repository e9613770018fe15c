namespace VALNEVIK.AccountRight.API.Core
{
    /// <summary>
    /// Watches the registry value that holds the library location and calls back when it changes.
    /// </summary>
    public interface ILibraryLocationMonitor
    {
    }
}
