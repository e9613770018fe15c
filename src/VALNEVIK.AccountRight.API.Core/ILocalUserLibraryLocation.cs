/*
 * Exposes, read-only, the location string of the local user library.
 */
namespace VALNEVIK.AccountRight.API.Core
{
    public interface ILocalUserLibraryLocation
    {
        string Location { get; }
    }
}
