/*
 * Member-less interface, so implementing it only tags a type.
 */
namespace VALNEVIK.AccountRight.API.Core.Interfaces
{
    public interface IDataChangedConflictException
    {
    }
}
