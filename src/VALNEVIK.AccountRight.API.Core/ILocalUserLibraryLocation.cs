namespace VALNEVIK.AccountRight.API.Core
{
    /// <summary>
    /// The library folder of the current user.
    /// </summary>
    public interface ILocalUserLibraryLocation
    {
        string Location { get; }
    }
}
