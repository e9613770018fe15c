/*
 * A marker service with no members, used as a registration target.
 */
namespace VALNEVIK.AccountRight.API.Core
{
    public interface ILibraryLocationMonitor
    {
    }
}
